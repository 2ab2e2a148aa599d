/*
 * Exercises FourierTransform's windows, transforms, scaling, swapping, zero padding, phase and
 * unwrapping against values worked out by hand or from closed forms. Results are compared element
 * by element through AssertClose, to 9 decimal places unless a test asks for fewer. Complex
 * results are flattened to interleaved I,Q doubles, so both the Complex and the double overloads
 * of each routine meet the same check.
 */
using System;
using System.Linq;
using Xunit;
using Shape = Agilent.SA.Dsp.FourierTransform.WindowShape;

namespace Agilent.SA.Dsp.Tests
{
    public class FourierTransformTests
    {
        /// <summary>
        /// Builds a Complex whose imaginary part is 0 unless given; it is internal so that
        /// ComplexNumberTests can use it.
        /// </summary>
        internal static Complex C(double real, double imaginary = 0.0)
        {
            return new Complex { Real = real, Imaginary = imaginary };
        }

        /// <summary>
        /// Lengths are compared first, so a result of the wrong length fails on that assert rather
        /// than by indexing past its end; precision counts decimal places.
        /// </summary>
        internal static void AssertClose(double[] expected, double[] actual, int precision = 9)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i], actual[i], precision);
            }
        }

        private static void AssertClose(Complex[] expected, Complex[] actual, int precision = 9)
        {
            AssertClose(ComplexNumber.ConvComplexToDoubleArray(expected), ComplexNumber.ConvComplexToDoubleArray(actual), precision);
        }

        [Fact]
        public void WindowVectorsFollowTheShapeAndRefuseUnknownIds()
        {
            // The expected values follow a periodic Hamming window with its peak at i = 4: i = 0
            // gives 0.54 − 0.46 = 0.08, and i = 4 gives 0.54 + 0.46 = 1.
            double[] hamming = Enumerable.Range(0, 8).Select(i => 0.54 - 0.46 * Math.Cos(Math.PI * i / 4)).ToArray();
            AssertClose(hamming, FourierTransform.CreateWindowVecotor(Shape.Hamming, 8));
            AssertClose(hamming, FourierTransform.CreateWindowVector(Shape.Hamming, 8));
            // Hann of length 4 is 0.5 − 0.5·cos(πi/2), giving 0, 0.5, 1, 0.5.
            AssertClose(new[] { 0.0, 0.5, 1.0, 0.5 }, FourierTransform.CreateWindowVector((int)Shape.Hann, 4));
            // Shape ids run from 0 to 24, so 25 and −1 must be refused by each entry point that
            // takes an id.
            Assert.Throws<ArgumentException>(() => FourierTransform.CreateWindowVector(25, 8));
            Assert.Throws<ArgumentException>(() => FourierTransform.Windowing(new double[4], false, -1, false, true));
            Assert.Throws<ArgumentException>(() => FourierTransform.Windowing(new Complex[4], true, 25, false, true));
            Assert.Throws<ArgumentException>(() => FourierTransform.GetWindowENBW(25, 8));
        }

        /// <summary>
        /// Yields every WindowShape value, so a shape added to the enum is tested without a new
        /// case.
        /// </summary>
        public static TheoryData<Shape> AllShapes()
        {
            TheoryData<Shape> shapes = new TheoryData<Shape>();
            foreach (Shape shape in Enum.GetValues(typeof(Shape)))
            {
                shapes.Add(shape);
            }
            return shapes;
        }

        [Theory]
        [MemberData(nameof(AllShapes))]
        public void EachWindowHasTheTabulated3dBWidth(Shape shape)
        {
            // Half-power width of the window's spectrum, read off a 16 times zero-padded FFT.
            const int length = 1024, zoom = 16;
            double[] window = FourierTransform.CreateWindowVector(shape, length);
            // Padding on the right without scaling keeps the window's values. The spectrum is then
            // sampled 16 times as finely as in bins of the 1024-point window.
            Complex[] padded = FourierTransform.ZeroPadding(window.Select(w => C(w)).ToArray(), length * zoom,
                FourierTransform.ZeroPadPosition.Right, FourierTransform.ZeroPadScale.NoScale);
            double[] power = ComplexNumber.GetMagSquare(FourierTransform.FFT(padded, true));
            double half = power[0] / 2;
            int k = 0;
            // The peak is power[0], the DC bin. k walks out to the last bin at or above half of
            // that peak, and interpolation between bins k and k+1 finds where the power crosses
            // half. For example, power[k] = 0.6 and power[k+1] = 0.4 with a peak of 1 put the edge
            // at k + 0.5.
            while (power[k + 1] >= half)
            {
                k++;
            }
            double edge = k + (power[k] - half) / (power[k] - power[k + 1]);
            // The crossing covers one side only, so 2·edge is the full width in padded bins.
            // Dividing by zoom gives unpadded bins, which must match the shape's WindowBw3dB entry
            // within 1.1 %.
            Assert.InRange(2 * edge / zoom / FourierTransform.WindowBw3dB[(int)shape], 0.989, 1.011);
        }

        [Fact]
        public void PsaGaussWindowPutsItsPeakByLengthAndDftForm()
        {
            // The expected values follow 2·exp(−x²), with x stepping √2/5 per point for length 5
            // and √2/4 for length 4. An odd length, or the last flag true, puts the peak value 2
            // on a sample. An even length with false centres the peak between points 1 and 2.
            double f5 = Math.Sqrt(2) / 5, f4 = Math.Sqrt(2) / 4;
            Func<double, double> g = x => 2 * Math.Exp(-x * x);
            AssertClose(new[] { g(2 * f5), g(f5), 2, g(f5), g(2 * f5) }, FourierTransform.CreatePsaGaussWindowVector(5, 1.0, 2.0, false));
            AssertClose(new[] { g(1.5 * f4), g(0.5 * f4), g(0.5 * f4), g(1.5 * f4) }, FourierTransform.CreatePsaGaussWindowVector(4, 1.0, 2.0, false));
            AssertClose(new[] { g(2 * f4), g(f4), 2, g(f4) }, FourierTransform.CreatePsaGaussWindowVector(4, 1.0, 2.0, true));
        }

        [Fact]
        public void WindowingMultipliesByTheWindowOrByItOverItsMean()
        {
            Complex[] ones = { C(1, 1), C(1, 1), C(1, 1), C(1, 1) };
            // With the last argument true, ones times Hann give the window itself. With it false,
            // the window is divided by its mean of 0.5, which doubles every value.
            AssertClose(new[] { C(0, 0), C(0.5, 0.5), C(1, 1), C(0.5, 0.5) }, FourierTransform.Windowing(ones, true, (int)Shape.Hann, false, true));
            AssertClose(new[] { C(0, 0), C(1, 1), C(2, 2), C(1, 1) }, FourierTransform.Windowing(ones, true, (int)Shape.Hann, false, false));
        }

        [Fact]
        public void WindowingOfDoublesTakesIQPairsAndSwapsOnRequest()
        {
            // With the second argument true, eight doubles are four I,Q pairs, each taking one
            // Hann value. With it false, four reals take one value each, and the swap flag rotates
            // 0, 0.5, 1, 0.5 to 1, 0.5, 0, 0.5.
            AssertClose(new[] { 0, 0, 0.5, 0.5, 1, 1, 0.5, 0.5 },
                FourierTransform.Windowing(new double[] { 1, 1, 1, 1, 1, 1, 1, 1 }, true, (int)Shape.Hann, false, true));
            AssertClose(new[] { 1, 0.5, 0, 0.5 }, FourierTransform.Windowing(new double[] { 1, 1, 1, 1 }, false, (int)Shape.Hann, true, true));
        }

        [Fact]
        public void WindowEnbwIsTheNoiseBandwidthInBins()
        {
            // ENBW in bins is N·Σw²/(Σw)². For a periodic Hann, Σw = N/2 and Σw² = 3N/8, giving
            // 1.5. The rectangular window gives exactly 1 at any length, checked here at an odd 7.
            Assert.Equal(1.5, FourierTransform.GetWindowENBW(Shape.Hann, 1024), 12);
            Assert.Equal(1.0, FourierTransform.GetWindowENBW((int)Shape.Rectangular, 7), 12);
        }

        [Fact]
        public void FftTransformsAndInvertsAnyLength()
        {
            Complex[] points = { C(1), C(2), C(3), C(4), C(5) };
            // Five points is not a power of two. The spectrum of 1..5 is 15 at DC and −2.5 ±
            // i·2.5·cot(πk/5) elsewhere. With 1e-6 passed in, start is 0 and stop is 1/1e-6 = 1e6.
            Complex[] spectrum = FourierTransform.FFT(points, true, 1e-6, out double start, out double stop);
            double s1 = 2.5 / Math.Tan(Math.PI / 5), s2 = 2.5 / Math.Tan(2 * Math.PI / 5);
            AssertClose(new[] { C(15), C(-2.5, s1), C(-2.5, s2), C(-2.5, -s2), C(-2.5, -s1) }, spectrum);
            Assert.Equal(0.0, start);
            Assert.Equal(1e6, stop, 6);
            // The inverse must return the original points, so the forward/inverse pair carries the
            // 1/N scale between them.
            AssertClose(points, FourierTransform.FFT(spectrum, false));

            // 8 I,Q points: a tone at bin 3 of amplitude 1 puts 8 into that bin alone.
            double[] tone = Enumerable.Range(0, 16).Select(i => (i % 2 == 0 ? Math.Cos(3 * Math.PI * (i / 2) / 4) : Math.Sin(3 * Math.PI * (i / 2) / 4))).ToArray();
            double[] bins = FourierTransform.FFT(tone, true);
            // Bin 3's real part sits at double index 2·3 = 6. Every other double, including bin
            // 3's imaginary part, must be 0.
            double[] expected = new double[16];
            expected[6] = 8;
            AssertClose(expected, bins);
            AssertClose(tone, FourierTransform.FFT(bins, false));
        }

        [Fact]
        public void TransformsRefuseNullAndEmptyInput()
        {
            // Null input gives ArgumentNullException and an empty array gives ArgumentException,
            // for the Complex overload, the double overload and RFFT alike.
            Assert.Throws<ArgumentNullException>(() => FourierTransform.FFT((Complex[])null, true));
            Assert.Throws<ArgumentException>(() => FourierTransform.FFT(new Complex[0], true));
            Assert.Throws<ArgumentNullException>(() => FourierTransform.FFT((double[])null, false));
            Assert.Throws<ArgumentException>(() => FourierTransform.FFT(new double[0], false));
            Assert.Throws<ArgumentException>(() => FourierTransform.RFFT(new double[0]));
        }

        [Fact]
        public void RfftGivesTheBinsBelowNyquist()
        {
            // The results keep the bins below Nyquist. {1,2,3,4} gives 10 and −2+2i, and its
            // Nyquist bin 1−2+3−4 = −2 is not returned. {1,2,3} gives 6 and −1.5+i·√3/2.
            AssertClose(new[] { C(10), C(-2, 2) }, FourierTransform.RFFT(new double[] { 1, 2, 3, 4 }));
            AssertClose(new[] { C(6), C(-1.5, Math.Sqrt(3) / 2) }, FourierTransform.RFFT(new double[] { 1, 2, 3 }));
        }

        [Fact]
        public void ScalingMultipliesEveryValue()
        {
            AssertClose(new[] { C(3, 6), C(-3, 0) }, FourierTransform.Scaling(new[] { C(1, 2), C(-1, 0) }, 3.0));
            AssertClose(new double[] { 0.5, 1, 1.5, 2 }, FourierTransform.Scaling(new double[] { 1, 2, 3, 4 }, 0.5));
        }

        [Fact]
        public void SwapHalvesIsFftShift()
        {
            // For 5 points the element at (5+1)/2 = 3, value 4, moves to the front. The double
            // overload moves whole I,Q pairs, so (3,30) leads.
            AssertClose(new[] { C(4), C(5), C(1), C(2), C(3) }, FourierTransform.SwapHalves(new[] { C(1), C(2), C(3), C(4), C(5) }));
            AssertClose(new double[] { 3, 30, 4, 40, 1, 10, 2, 20 }, FourierTransform.SwapHalves(new double[] { 1, 10, 2, 20, 3, 30, 4, 40 }));
        }

        [Fact]
        public void ZeroPaddingInTheMiddleKeepsTheEnds()
        {
            Complex a = C(1, 2), b = C(3, 4), c = C(5, 6);
            // Mid padding keeps the first two points at the front and c at the end, with the three
            // zeros between.
            AssertClose(new[] { a, b, C(0), C(0), C(0), c },
                FourierTransform.ZeroPadding(new[] { a, b, c }, 6, FourierTransform.ZeroPadPosition.Mid, FourierTransform.ZeroPadScale.NoScale));
        }

        [Theory]
        [InlineData(FourierTransform.ZeroPadPosition.Right, FourierTransform.ZeroPadScale.NoScale, new double[] { 1, 2, 3, 0, 0, 0 })]
        [InlineData(FourierTransform.ZeroPadPosition.Left, FourierTransform.ZeroPadScale.NoScale, new double[] { 0, 0, 0, 1, 2, 3 })]
        [InlineData(FourierTransform.ZeroPadPosition.Ends, FourierTransform.ZeroPadScale.NoScale, new double[] { 0, 1, 2, 3, 0, 0 })]
        [InlineData(FourierTransform.ZeroPadPosition.Mid, FourierTransform.ZeroPadScale.OutInRatio, new double[] { 2, 4, 0, 0, 0, 6 })]
        [InlineData(FourierTransform.ZeroPadPosition.Right, FourierTransform.ZeroPadScale.SqrtOutIn, new double[] { 1.4142135623730951, 2.8284271247461903, 4.2426406871192848, 0, 0, 0 })]
        public void ZeroPaddingPlacesAndScalesTheData(FourierTransform.ZeroPadPosition position, FourierTransform.ZeroPadScale scale, double[] expectedReals)
        {
            // The input is the pairs (1,−1), (2,−2), (3,−3), so each expected real r stands for
            // the pair (r,−r). OutInRatio scales by 6/3 = 2 and SqrtOutIn by √2, while Ends puts
            // one zero before the data and two after.
            double[] padded = FourierTransform.ZeroPadding(new double[] { 1, -1, 2, -2, 3, -3 }, 6, position, scale);
            AssertClose(expectedReals.SelectMany(r => new[] { r, -r }).ToArray(), padded);
        }

        [Fact]
        public void PhaseIsTheAngleOfEachPair()
        {
            // Each pair (re, im) gives atan2(im, re): (0,1) gives π/2, (1,−1) gives −π/4, and
            // −1+0i gives π. An odd count of doubles leaves an incomplete pair and is refused.
            AssertClose(new[] { Math.PI / 2, -Math.PI / 4 }, FourierTransform.Phase(new double[] { 0, 1, 1, -1 }));
            AssertClose(new[] { Math.PI }, FourierTransform.Phase(new[] { C(-1, 0) }));
            Assert.Throws<ArgumentException>(() => FourierTransform.Phase(new double[] { 0, 1, 1 }));
        }

        [Fact]
        public void UnwrapRemovesJumpsAgainstThePointBeforeOrTheWindowMean()
        {
            // From 3, the value 6−2π ≈ −0.28 jumps by more than π, so 2π is added back to give 6.
            // With a window of 2, the reference is the mean 1.5 of 0 and 3, and −0.28 lies within
            // π of it, so nothing changes.
            double[] wrapped = { 0, 3, 6 - 2 * Math.PI };
            AssertClose(new double[] { 0, 3, 6 }, FourierTransform.Unwrap(wrapped));
            AssertClose(wrapped, FourierTransform.Unwrap(wrapped, 2));
        }
    }
}
