/*
 * Checks MathUtilities with xunit facts that feed small hand-made inputs to its static helpers and
 * compare the results with values worked out by hand. Inputs arrive as managed arrays, IList and
 * IEnumerable views, ArraySegmentEx windows or NativeArray buffers. The two private helpers move
 * data between managed arrays and native memory, so the same expectations can be checked on each
 * overload. The facts share no state.
 */
using System;
using System.Collections.Generic;
using Agilent.Common.MemoryManager;
using Keysight.NativeMemory.Arrays;
using Xunit;
using static Agilent.SA.Dsp.Tests.FourierTransformTests;
using Average = Agilent.SA.Dsp.MathUtilities.VectorAverageType;

namespace Agilent.SA.Dsp.Tests
{
    public class MathUtilitiesTests
    {
        /// <summary>
        /// Allocates a native array of the same length and copies the values in through a span over
        /// its pointer; callers own the result and dispose it with using.
        /// </summary>
        private static unsafe NativeArray<T> Native<T>(params T[] values) where T : unmanaged
        {
            NativeArray<T> array = new NativeArray<T>(values.Length);
            new Span<T>(values).CopyTo(new Span<T>(array.AsPointer(), values.Length));
            return array;
        }

        /// <summary>
        /// Copies the native contents into a new managed array so Assert.Equal can compare them
        /// item by item.
        /// </summary>
        private static unsafe T[] Managed<T>(NativeArray<T> array) where T : unmanaged
        {
            return new Span<T>(array.AsPointer(), array.Length).ToArray();
        }

        [Fact]
        public void ScalarHelpers()
        {
            Assert.Equal(9.0, MathUtilities.Square(-3.0));
            Assert.Equal(2.25f, MathUtilities.Square(1.5f));
            // 25 equals 3² + (−4)².
            Assert.Equal(25.0, MathUtilities.Power(3.0, -4.0));
            // An integer exponent keeps the sign of a negative base: (−2)³ = −8.
            Assert.Equal(-8.0, MathUtilities.Pow(-2.0, 3));
            // A gap of 0.005 at 100 counts as equal and one of 0.02 does not, yet 1e-300 is not
            // equal to 0, so the tolerance is not a fixed absolute margin.
            Assert.True(MathUtilities.Equals(100.0, 100.005));
            Assert.False(MathUtilities.Equals(100.0, 100.02));
            Assert.False(MathUtilities.Equals(0.0, 1e-300));
            Assert.True(MathUtilities.Equals(-100f, -100.005f));
            Assert.Equal(1.0, MathUtilities.sinc(0, 0.3));
            // sin(π·0.5)/(π·0.5) = 2/π; with a second argument of 1 the same x gives 0.5, while x
            // = 0 gives 1 either way.
            Assert.Equal(2 / Math.PI, MathUtilities.sinc(0.5, 0), 12);
            Assert.Equal(0.5, MathUtilities.sinc(0.5, 1), 12);
            // atanh(x) = ½·ln((1 + x)/(1 − x)), so 0.5 gives ½·ln 3.
            Assert.Equal(0.5 * Math.Log(3), MathUtilities.Atanh(0.5), 12);
            // Between (0, 2) and (10, 4), x = 5 lies halfway and gives 3; the float call at x = 20
            // shows that points past the second one are extrapolated, giving 6.
            Assert.Equal(3.0, MathUtilities.LinearInterpolation(0.0, 10.0, 2.0, 4.0, 5.0));
            Assert.Equal(6.0f, MathUtilities.LinearInterpolation(0f, 10f, 2f, 4f, 20f));
            Assert.Equal(3.0, MathUtilities.LinearInterpolation2(0.0, 10.0, 2.0, 2.0, 5.0));
        }

        [Fact]
        public void PowerUnits()
        {
            // Linear power uses 10·log10, so 100 gives 20 dB; the dBc variant gives −20 for 0.1,
            // which matches 20·log10.
            Assert.Equal(20.0, MathUtilities.LinearPowerToDb(100.0), 12);
            Assert.Equal(-10f, MathUtilities.LinearPowerToDb(0.1f), 5);
            Assert.Equal(-20.0, MathUtilities.LinearPowerToDbc(0.1), 12);
            Assert.Equal(0.1, MathUtilities.DbToLinear(-10.0), 12);
            // The mean is taken in linear power: 0 dB and 10 dB are 1 and 10, which average to
            // 5.5, about 7.4 dB rather than 5 dB.
            Assert.Equal(10 * Math.Log10(5.5), MathUtilities.DBMean(new[] { 0.0, 10.0 }), 12);
            Assert.Equal(10 * Math.Log10(5.5), MathUtilities.DBMean(new[] { 0f, 10f }), 6);
        }

        [Fact]
        public void TraceStatistics()
        {
            double[] trace = { 1, -5, 3, 2 };
            Assert.Equal(3.0, MathUtilities.Max(trace, out int maxIndex));
            Assert.Equal(2, maxIndex);
            Assert.Equal(-5.0, MathUtilities.Min(trace));
            // (1 − 5 + 3 + 2)/4 = 0.25.
            Assert.Equal(0.25, MathUtilities.Mean(trace));
            MathUtilities.MinMax(trace, 0, 4, out double min, out int minAt, out double max, out int maxAt);
            Assert.Equal((-5.0, 1, 3.0, 2), (min, minAt, max, maxAt));
            // −5 is returned over 3; it is the extreme with the larger magnitude, and its sign is
            // kept.
            Assert.Equal(-5.0, MathUtilities.MinOrMax(trace));
            Assert.Equal(5.0, MathUtilities.AbsMax(trace));
            // (1 + 25 + 9 + 4)/4 = 39/4 before the root; with true, 3 and 4 give 5 = √(9 + 16).
            Assert.Equal(Math.Sqrt(39.0 / 4), MathUtilities.Rms(trace, false), 12);
            Assert.Equal(5.0, MathUtilities.Rms(new double[] { 3, 4 }, true), 12);
            // Around the mean 0.25 the squared deviations sum to 0.5625 + 27.5625 + 7.5625 +
            // 3.0625 = 38.75; the sum is divided by 4 and no root is taken.
            Assert.Equal(38.75 / 4, MathUtilities.SDevMag(trace, false), 12);
            Assert.Equal(3.0, MathUtilities.Max((IList<float>)new float[] { 1, -5, 3 }));
            // Offset 1 and count 2 see only {1, 2}, so the 9s at both ends are ignored.
            Assert.Equal(2.0, MathUtilities.Max(new ArraySegmentEx<double>(new double[] { 9, 1, 2, 9 }, 1, 2)));
        }

        [Fact]
        public void SegmentOverloadsStayOnTheSegmentsOwnPart()
        {
            double[] inner = { 9, -9, 1, 2, -3, 9 };
            // The window is {1, 2, −3}; the 9s and −9 outside it would change every result if they
            // were read.
            ArraySegmentEx<double> segment = new ArraySegmentEx<double>(inner, 2, 3);
            Assert.Equal(2.0, MathUtilities.Max<double>((IList<double>)segment));
            // Start and count are relative to the window: its first two items, 1 and 2, average
            // 1.5.
            Assert.Equal(1.5, MathUtilities.Mean(segment, 0, 2));
            MathUtilities.MinMax(segment, 0, 3, out double min, out int minAt, out double max, out int maxAt);
            // The values come from the window, but the indices are those of the inner array: −3
            // sits at 4 and 2 at 3, not at 2 and 1.
            Assert.Equal((-3.0, 4, 2.0, 3), (min, minAt, max, maxAt));
            // The two-item window {1, 2} is one I/Q pair: 1² + 2² = 5.
            Assert.Equal(5.0, MathUtilities.MagSqrMax<double>((IList<double>)new ArraySegmentEx<double>(inner, 2, 2)));
            // Start 2 plus count 2 runs past the window's three items.
            Assert.Throws<ArgumentOutOfRangeException>(() => MathUtilities.Mean(segment, 2, 2));
            Assert.Throws<ArgumentOutOfRangeException>(() => MathUtilities.MinMax(segment, -1, 1, out min, out minAt, out max, out maxAt));
            // Three items cannot form whole I/Q pairs.
            Assert.Throws<ArgumentException>(() => MathUtilities.MagSqrMax(segment));
            Assert.Throws<ArgumentException>(() => MathUtilities.Max(new List<double> { 1 }));
        }

        [Fact]
        public void IQMagnitudeStatistics()
        {
            // The pairs (3, 4), (0, 1) and (0, −2) have magnitudes 5, 1 and 2, so the mean is 8/3.
            double[] iq = { 3, 4, 0, 1, 0, -2 };
            Assert.Equal(25.0, MathUtilities.MagSqrMax(iq));
            Assert.Equal(5.0, MathUtilities.MagMax(iq));
            Assert.Equal(1.0, MathUtilities.MagMin(iq));
            Assert.Equal(8.0 / 3, MathUtilities.MagMean(iq), 12);
            Assert.Equal(8.0 / 3, MathUtilities.MagMean(new float[] { 3, 4, 0, 1, 0, -2 }), 6);
        }

        [Fact]
        public void IndexSearch()
        {
            double[] trace = { -4, 3, -7, 9, 2 };
            Assert.Equal(3, MathUtilities.MaxIndex(trace));
            Assert.Equal(2, MathUtilities.MinIndex(trace));
            Assert.Equal(3, MathUtilities.MaxIndex((System.Collections.IEnumerable)new List<double>(trace)));
            Assert.Equal(2, MathUtilities.MinIndex((System.Collections.IEnumerable)new List<double>(trace)));
            Assert.Equal(3, MathUtilities.MaxIndexAbs(trace));
            Assert.Equal(4, MathUtilities.MinIndexAbs(trace));
            // Here the second argument acts as a value: the largest value below 3 is 2, at index
            // 4, and the smallest above 2 is 3, at index 1; by magnitude, 7 is the largest below 8
            // and 3 the smallest above 2.5.
            Assert.Equal(4, MathUtilities.NextLowerIndex(trace, 3));
            Assert.Equal(1, MathUtilities.NextHigherIndex(trace, 2));
            Assert.Equal(2, MathUtilities.NextLowerIndexAbs(trace, -8));
            Assert.Equal(1, MathUtilities.NextHigherIndexAbs(trace, 2.5));
            // Here the second argument is a position: left of index 3 the largest value is 3, at
            // index 1, and right of index 0 it is 9, at index 3; by magnitude, −7 leads left of
            // index 3 and 2 is all that lies right of it.
            Assert.Equal(1, MathUtilities.NextLeftIndex(trace, 3));
            Assert.Equal(3, MathUtilities.NextRightIndex(trace, 0));
            Assert.Equal(2, MathUtilities.NextLeftIndexAbs(trace, 3));
            Assert.Equal(4, MathUtilities.NextRightIndexAbs(trace, 3));
        }

        [Fact]
        public void PhaseLineAnalysis()
        {
            // The pairs (1,0), (0,1), (−1,0) and (0,0) have phases 0, π/2, π and 0; start 1 skips
            // the first pair, and (0,0) gives 0.
            AssertClose(new[] { Math.PI / 2, Math.PI, 0 }, MathUtilities.CreatePhaseVec(new double[] { 1, 0, 0, 1, -1, 0, 0, 0 }, 1, 3));
            // A single pair has nothing at start 1, so null comes back.
            Assert.Null(MathUtilities.CreatePhaseVec(new double[] { 1, 0 }, 1, 1));
            // 4 − 2π drops from 3 by more than π, so 2π is added back to it and to the value after
            // it.
            double[] phases = { 0, 1, 2, 3, 4 - 2 * Math.PI, 3.9 - 2 * Math.PI };
            MathUtilities.unwrapVec(ref phases);
            AssertClose(new[] { 0, 1, 2, 3, 4, 3.9 }, phases);
            Assert.Equal(1.0 / 3, MathUtilities.averagePhase(new double[] { 0, 1, 2, 4 }, 1, 3, 1.0, 0), 12);
            // With x taken as 0, 1 and 2, the points lie on y = 1 + 2x.
            MathUtilities.leastSqMethod(new double[] { 1, 3, 5 }, out double intercept, out double slope);
            Assert.Equal((1.0, 2.0), (intercept, slope));
        }

        [Fact]
        public void CopyAndFill()
        {
            Assert.Equal(new[] { 1.0, 2.0 }, MathUtilities.CopyArrayToDoubleArray(new[] { 1, 2 }));
            double[] dst = new double[4];
            // The last argument is the target offset, so the two values land at indices 2 and 3.
            MathUtilities.CopyArrayToArray(new[] { 1, 2 }, dst, typeof(double), 2);
            Assert.Equal(new[] { 0.0, 0, 1, 2 }, dst);
            double[] part = new double[4];
            // With true, start 1 and count 2 are read as I/Q pairs and four values from index 2
            // are copied; with false they count single items, so 2 and 3 are copied and 5 and 6
            // remain from before.
            MathUtilities.CopyVector(new double[] { 1, 2, 3, 4, 5, 6 }, part, 1, 2, true);
            Assert.Equal(new[] { 3.0, 4, 5, 6 }, part);
            MathUtilities.CopyVector(new double[] { 1, 2, 3 }, part, 1, 2, false);
            Assert.Equal(new[] { 2.0, 3, 5, 6 }, part);
            int[] filled = new int[12];
            // Fills value 7 for a count of 10 from index 1, leaving both ends untouched.
            MathUtilities.Memset(filled, 7, 10, 1);
            Assert.Equal(new[] { 0, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 0 }, filled);
            // The segment overload fills only its window, indices 2 to 4.
            MathUtilities.Memset(new ArraySegmentEx<int>(filled, 2, 3), 1);
            Assert.Equal(new[] { 0, 7, 1, 1, 1, 7, 7, 7, 7, 7, 7, 0 }, filled);
        }

        [Fact]
        public void CopyArrayToArrayRefusesATooShortTargetBeforeWriting()
        {
            double[] dst = new double[4];
            // Offset 3 plus two values needs five items; the check fails before anything is
            // written, so dst stays all zero.
            Assert.Throws<ArgumentException>(() => MathUtilities.CopyArrayToArray(new[] { 1, 2 }, dst, typeof(double), 3));
            Assert.Equal(new double[4], dst);
        }

        [Fact]
        public void VectorAverageFoldsTheNewTraceIn()
        {
            // With a previous average of 3, a new value of 6 and count 2: scalar (3·1 + 6)/2 =
            // 4.5, RMS √((9 + 36)/2), and the maximum and minimum give 6 and 3.
            foreach ((Average type, double expected) in new[] { (Average.Scalar, 4.5), (Average.Rms, Math.Sqrt(22.5)), (Average.Maximum, 6.0), (Average.Minimum, 3.0) })
            {
                double[] averaged = { 3 };
                MathUtilities.VectorAverage(new double[] { 6 }, averaged, 2, type);
                Assert.Equal(expected, averaged[0], 12);
            }
        }

        [Fact]
        public void VectorAverageFirstTraceReplacesStaleValues()
        {
            // Count 1 marks the first trace, which must overwrite the old contents; otherwise
            // maximum would keep 100 and minimum −100.
            foreach (Average type in new[] { Average.Rms, Average.Maximum, Average.Minimum })
            {
                double[] averaged = { 100 };
                MathUtilities.VectorAverage(new double[] { 6 }, averaged, 1, type);
                Assert.Equal(6.0, averaged[0]);
                float[] averagedF = { 100 };
                // The arguments after the arrays are input offset, output offset, length and
                // count.
                MathUtilities.VectorAverage(new float[] { 6 }, averagedF, 0, 0, 1, 1, type);
                Assert.Equal(6f, averagedF[0]);
            }
            using NativeArray<float> input = Native(6f), averagedN = Native(-100f);
            MathUtilities.VectorAverage(input, averagedN, 1, Average.Minimum);
            Assert.Equal(new[] { 6f }, Managed(averagedN));
        }

        [Fact]
        public void VectorAverageOverloadsLandOnTheirOwnPartAndPrecision()
        {
            float[] averagedF = { 0, 4 };
            // Input offset 0 feeds output offset 1: (4·2 + 10)/3 = 6, and item 0 stays 0.
            MathUtilities.VectorAverage<float>(new float[] { 10, 0 }, averagedF, 0, 1, 1, 3, Average.Scalar);
            Assert.Equal(new[] { 0f, 6f }, averagedF);

            double[] inner = { 1, 3, 1 };
            // The input window holds 5 and the averaged window is inner[1]; the maximum of 3 and 5
            // writes 5 there and leaves both 1s alone.
            MathUtilities.VectorAverage(new ArraySegmentEx<double>(new double[] { 6, 6, 5 }, 2, 1), new ArraySegmentEx<double>(inner, 1, 1), 2, Average.Maximum);
            Assert.Equal(new double[] { 1, 5, 1 }, inner);

            using NativeArray<double> input = Native(0.0, 6.0), averaged = Native(3.0, 0.0);
            // Input 6 at offset 1 meets the averaged 3 at offset 0 with count 2; item 1 is left at
            // 0.
            MathUtilities.VectorAverage(input, averaged, 1, 0, 1, 2, Average.Rms);
            Assert.Equal(new[] { Math.Sqrt(22.5), 0.0 }, Managed(averaged));

            using NativeArray<float> inputF = Native(10f), averagedN = Native(4f);
            MathUtilities.VectorAverage(inputF, averagedN, 3, Average.Scalar);
            Assert.Equal(new[] { 6f }, Managed(averagedN));
        }

        [Fact]
        public void VectorAverageRefusesACountBelowOne()
        {
            // Counts of 0 and −1 are rejected on every overload.
            Assert.Throws<ArgumentOutOfRangeException>(() => MathUtilities.VectorAverage(new double[1], new double[1], 0, Average.Scalar));
            Assert.Throws<ArgumentOutOfRangeException>(() => MathUtilities.VectorAverage(new float[1], new float[1], 0, 0, 1, -1, Average.Rms));
            Assert.Throws<ArgumentOutOfRangeException>(() => MathUtilities.VectorAverage<int>(new int[1], new int[1], 0, 0, 1, 0, Average.Scalar));
            using NativeArray<double> native = new NativeArray<double>(1);
            Assert.Throws<ArgumentOutOfRangeException>(() => MathUtilities.VectorAverage(native, native, 0, Average.Maximum));
        }

        [Fact]
        public void DecimationKeepsEachBucketsMinAndMaxInOrder()
        {
            float[] trace = { 1, 5, 2, 0, 1, 3, 9, 3 };
            float[] output = new float[4];
            // The 8 points in 4 outputs form two buckets of four: {1, 5, 2, 0} gives 5 then 0, and
            // {1, 3, 9, 3} gives 1 then 9, in the order they occur; the factor is 8/4 = 2.
            Assert.Equal(4, MathUtilities.DecimateKeepMaxMin(trace, 0, 8, output, 0, 4, out double factor));
            Assert.Equal(new[] { 5f, 0, 1, 9 }, output);
            Assert.Equal(2.0, factor);

            using NativeArray<float> input = Native(trace), nativeOutput = new NativeArray<float>(4);
            Assert.Equal(4, MathUtilities.DecimateKeepMaxMin(input, 0, 8, nativeOutput, 0, 4, out factor));
            Assert.Equal(new[] { 5f, 0, 1, 9 }, Managed(nativeOutput));

            float[] offsetOutput = new float[6];
            // Output offset 2 shifts the four values to indices 2 to 5.
            Assert.Equal(4, MathUtilities.DecimateKeepMaxMin(trace, 0, 8, offsetOutput, 2, 4, out factor));
            Assert.Equal(new[] { 0f, 0, 5, 0, 1, 9 }, offsetOutput);
            using NativeArray<float> nativeOffsetOutput = new NativeArray<float>(6);
            Assert.Equal(4, MathUtilities.DecimateKeepMaxMin(input, 0, 8, nativeOffsetOutput, 2, 4, out factor));
            Assert.Equal(new[] { 0f, 0, 5, 0, 1, 9 }, Managed(nativeOffsetOutput));
        }

        [Fact]
        public void DecimationCopiesShortTracesAndRefusesOddOrMissingOutput()
        {
            float[] output = new float[5];
            // Three points fit in four slots, so they are copied unchanged at offset 1 with factor
            // 1.
            Assert.Equal(3, MathUtilities.DecimateKeepMaxMin(new float[] { 1, 2, 3 }, 0, 3, output, 1, 4, out double factor));
            Assert.Equal(new[] { 0f, 1, 2, 3, 0 }, output);
            Assert.Equal(1.0, factor);
            // An odd output count of 3 yields 0, as does the null output below.
            Assert.Equal(0, MathUtilities.DecimateKeepMaxMin(new float[8], 0, 8, output, 0, 3, out factor));

            using NativeArray<float> input = Native(1f, 2f, 3f), nativeOutput = new NativeArray<float>(2);
            // Input offset 1 and count 2 fit the two slots, so {2, 3} is copied.
            Assert.Equal(2, MathUtilities.DecimateKeepMaxMin(input, 1, 2, nativeOutput, 0, 2, out factor));
            Assert.Equal(new[] { 2f, 3f }, Managed(nativeOutput));
            Assert.Equal(0, MathUtilities.DecimateKeepMaxMin(input, 0, 3, null, 0, 2, out factor));
        }
    }
}
