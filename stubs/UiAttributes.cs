// Stand-in for the outside UI library Keysight.Ccl.Api.UI, which cannot be had here: the three
// attributes that name FourierTransform.WindowShape's values for SCPI commands and the GUI. Nothing
// here reads the names, so the stand-ins take them and keep nothing.
using System;

namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// Name of a value in a SCPI command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ScpiNameAttribute : Attribute
    {
        public ScpiNameAttribute(string name)
        {
        }
    }

    /// <summary>
    /// Other name of a value that a SCPI command also accepts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ScpiNameAliasAttribute : Attribute
    {
        public ScpiNameAliasAttribute(string name)
        {
        }
    }

    /// <summary>
    /// Name of a value shown in the GUI.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GuiNameAttribute : Attribute
    {
        public GuiNameAttribute(string name)
        {
        }
    }
}
