// Stand-in for the outside UI library Keysight.Ccl.Api.UI, which cannot be had here: the three
// attributes that name FourierTransform.WindowShape's values for SCPI commands and the GUI.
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
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Other name of a value that a SCPI command also accepts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ScpiNameAliasAttribute : Attribute
    {
        public ScpiNameAliasAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Name of a value shown in the GUI.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GuiNameAttribute : Attribute
    {
        public GuiNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
