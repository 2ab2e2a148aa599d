/*
 * Checks that XYPair's own ordering sorts by Y, that the nested SortByX and SortByY comparers each
 * sort by their axis, and how comparisons treat equal and null items.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.SA.GPSA;
using Xunit;

namespace Agilent.SA.Dsp.Tests
{
    public class XYPairTests
    {
        [Fact]
        public void PairsSortByYOwnOrderOrByEitherComparer()
        {
            List<XYPair> pairs = new List<XYPair> { new XYPair(1, 30), new XYPair(3, 10), new XYPair(2, 20) };
            pairs.Sort();
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, pairs.Select(p => p.Y));
            pairs.Sort(new XYPair.SortByX());
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, pairs.Select(p => p.X));
            pairs.Sort(new XYPair.SortByY());
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, pairs.Select(p => p.Y));
        }

        [Fact]
        public void ComparersTakeEqualAndNullItemsAsEqual()
        {
            XYPair a = new XYPair(1, 5), b = new XYPair(2, 5);
            // Equal Y values compare as 0 even though the X values differ.
            Assert.Equal(0, a.CompareTo((object)b));
            Assert.Equal(0, new XYPair.SortByY().Compare(a, b));
            // X of 1 against 2 gives −1, and a null on either side compares equal.
            Assert.Equal(-1, new XYPair.SortByX().Compare((object)a, b));
            Assert.Equal(0, new XYPair.SortByY().Compare(a, null));
            Assert.Equal(0, new XYPair.SortByX().Compare(null, b));
        }
    }
}
