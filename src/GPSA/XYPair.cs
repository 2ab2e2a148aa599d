using System;
using System.Collections;
using System.Collections.Generic;

namespace Agilent.SA.GPSA
{
    /// <summary>
    /// Two dimensional data.
    /// </summary>
    public class XYPair : System.IComparable, System.IComparable<XYPair>
    {
        /// <summary>
        /// Index number of this point in the whole data.
        /// </summary>
        public int index;

        /// <summary>
        /// X value.
        /// </summary>
        public double X;

        /// <summary>
        /// Y value.
        /// </summary>
        public double Y;

        /// <summary>
        /// Sploope value.
        /// Number of lower points subtracted from the number of higher points divided by the number of total points compared with this Y.
        /// </summary>
        public int Z;

        /// <summary>
        /// Valid flag.
        /// </summary>
        public bool Valid;

        /// <summary>
        /// Constructor.
        /// </summary>
        public XYPair()
        {
        }

        /// <summary>
        /// Constructor for given X and Y.
        /// </summary>
        public XYPair(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Way to compare each object along IComparable. This is used when sort a list.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Throws InvalidCastException when obj is not an XYPair, and NullReferenceException
            // when obj is null, because the cast is not checked. Only Y is compared, so pairs with
            // equal Y and different X count as equal.
            XYPair o = (XYPair)obj;
            return this.Y.CompareTo(o.Y);
        }

        /// <summary>
        /// Way to compare each object along IComparable&lt;XYPair&gt;. This is used when sort a list.
        /// </summary>
        public int CompareTo(XYPair other)
        {
            // Orders by Y alone, the same way as the non-generic overload, so both sort paths
            // agree. Double.CompareTo puts NaN below every other value.
            return this.Y.CompareTo(other.Y);
        }

        /// <summary>
        /// Instance used as a comparer for sorting by Y value.
        /// </summary>
        public class SortByY : System.Collections.IComparer, System.Collections.Generic.IComparer<XYPair>
        {
            /// <summary>
            /// Implementation of IComparer.
            /// </summary>
            public int Compare(object a, object b)
            {
                return Compare((XYPair)a, (XYPair)b);
            }

            /// <summary>
            /// Implementation of IComparer&lt;XYPair&gt;
            /// </summary>
            public int Compare(XYPair x, XYPair y)
            {
                // A null on either side compares as equal to anything rather than throwing. That
                // is not a consistent ordering, so a list holding nulls can come out in an
                // arbitrary order.
                if ((x != null) && (y != null))
                {
                    // Unlike Double.CompareTo, a NaN here fails both tests and returns 0, so a NaN
                    // compares equal to every value.
                    if (x.Y < y.Y) return -1;
                    else if (x.Y > y.Y) return 1;
                    else return 0;
                }
                else return 0;
            }
        }

        /// <summary>
        /// Instance used as a comparer for sorting by X value.
        /// </summary>
        public class SortByX : System.Collections.IComparer, System.Collections.Generic.IComparer<XYPair>
        {
            /// <summary>
            /// Implementation of IComparer.
            /// </summary>
            public int Compare(object a, object b)
            {
                return Compare((XYPair)a, (XYPair)b);
            }

            /// <summary>
            /// Implementation of IComparer&lt;XYPair&gt;
            /// </summary>
            public int Compare(XYPair x, XYPair y)
            {
                // Nulls compare as equal to everything, and a NaN X compares equal to every value,
                // the same as in SortByY.
                if ((x != null) && (y != null))
                {
                    if (x.X < y.X) return -1;
                    else if (x.X > y.X) return 1;
                    else return 0;
                }
                else return 0;
            }
        }

    }
}
