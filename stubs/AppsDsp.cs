// Stand-in for the native DSP library Agilent.SA.AppsDsp, which cannot be had here: a managed
// replacement of the routines that FourierTransform calls, computing each result for real as
// ../shared/DSP-STAND-IN.md describes. Its FFTs hand on to MathNet.Numerics.
using System;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Agilent.SA.AppsDsp.Types;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace Agilent.SA.AppsDsp.Types
{
    /// <summary>
    /// Data handed to the DSP routines: Points values (I,Q pairs when Complex is 1) at Data.
    /// </summary>
    public unsafe struct DspInput
    {
        public double Delta;
        public int Points;
        public int Complex;
        public double* Data;

        // A result buffer of the library's own, freed by dsp_destroy.
        internal double* Own;
    }
}

namespace Agilent.SA.AppsDsp
{
    /// <summary>
    /// The DSP routines. Each returns 0 when done and a negative value, changing nothing, when
    /// it refuses its input.
    /// </summary>
    public static unsafe class Api
    {
        private const int Done = 0;
        private const int Refused = -1;

        public static int dspi_window2(ref DspInput input, int winType, int flags, int length)
        {
            // Flags: 0x10 swap the halves, 0x20 no swap (one of the two), 0x02 fixed scale.
            double[] window = Window(winType, length);
            if (!Valid(input) || window == null || length != input.Points || (flags & ~0x32) != 0 || (flags & 0x30) == 0 || (flags & 0x30) == 0x30)
            {
                return Refused;
            }

            // Without fixed scale the window is divided by its mean.
            double scale = ((flags & 0x02) != 0) ? 1.0 : length / window.Sum();
            int width = Width(input);
            for (int i = 0; i < length; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    input.Data[i * width + j] *= window[i] * scale;
                }
            }
            return ((flags & 0x10) != 0) ? dspi_swap_halves(ref input) : Done;
        }

        public static int dsp_window_enbw(ref double enbw, int winType, int length)
        {
            double[] window = Window(winType, length);
            if (window == null)
            {
                return Refused;
            }

            double sum = window.Sum();
            enbw = length * window.Sum(w => w * w) / (sum * sum);
            return Done;
        }

        public static int dspi_fft(ref DspInput input, int dir)
        {
            return BitOperations.IsPow2(input.Points) ? dspi_dft(ref input, dir) : Refused;
        }

        public static int dspi_dft(ref DspInput input, int dir)
        {
            if (!Valid(input) || input.Complex != 1 || (dir != 0 && dir != 1))
            {
                return Refused;
            }

            System.Numerics.Complex[] samples = new System.Numerics.Complex[input.Points];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = new System.Numerics.Complex(input.Data[2 * i], input.Data[2 * i + 1]);
            }
            if (dir == 0)
            {
                Fourier.Forward(samples, FourierOptions.Matlab);
            }
            else
            {
                Fourier.Inverse(samples, FourierOptions.Matlab);
            }
            for (int i = 0; i < samples.Length; i++)
            {
                input.Data[2 * i] = samples[i].Real;
                input.Data[2 * i + 1] = samples[i].Imaginary;
            }
            return Done;
        }

        public static int dspi_rfft(ref DspInput input)
        {
            return BitOperations.IsPow2(input.Points) ? dspi_rdft(ref input) : Refused;
        }

        /// <summary>
        /// Leaves the bins 0..Points/2 in a buffer of its own, with Points and Complex unchanged,
        /// until dspi_orecon tells how many of them are read.
        /// </summary>
        public static int dspi_rdft(ref DspInput input)
        {
            if (!Valid(input) || input.Complex != 0)
            {
                return Refused;
            }

            System.Numerics.Complex[] samples = new System.Numerics.Complex[input.Points];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = new System.Numerics.Complex(input.Data[i], 0.0);
            }
            Fourier.Forward(samples, FourierOptions.Matlab);

            double* bins = Allocate(2 * (input.Points / 2 + 1));
            for (int k = 0; k <= input.Points / 2; k++)
            {
                bins[2 * k] = samples[k].Real;
                bins[2 * k + 1] = samples[k].Imaginary;
            }
            Adopt(ref input, bins);
            return Done;
        }

        public static int dspi_orecon(ref DspInput input, bool full)
        {
            // Only the result of dspi_rfft or dspi_rdft is taken.
            if (input.Data == null || input.Data != input.Own || input.Complex != 0 || input.Points < 1)
            {
                return Refused;
            }

            int points = input.Points;
            input.Points = (points + 1) / 2 + ((full && points % 2 == 0) ? 1 : 0);
            input.Complex = 1;
            return Done;
        }

        public static int dspi_scale(ref DspInput input, double scale)
        {
            if (!Valid(input))
            {
                return Refused;
            }

            for (int i = 0, count = input.Points * Width(input); i < count; i++)
            {
                input.Data[i] *= scale;
            }
            return Done;
        }

        public static int dspi_swap_halves(ref DspInput input)
        {
            if (!Valid(input))
            {
                return Refused;
            }

            int width = Width(input);
            int points = input.Points;
            double[] copy = new double[points * width];
            Marshal.Copy(new IntPtr(input.Data), copy, 0, copy.Length);
            for (int i = 0; i < points; i++)
            {
                int from = (i + (points + 1) / 2) % points;
                for (int j = 0; j < width; j++)
                {
                    input.Data[i * width + j] = copy[from * width + j];
                }
            }
            return Done;
        }

        public static int dspi_zpad2(ref DspInput input, int newLength, int flags)
        {
            // Position, bits 8-9: 0x000 right, 0x200 left, 0x100 ends, 0x300 mid.
            // Scale, bits 0-1: 0x0 newLength/Points, 0x1 its square root, 0x2 none.
            if (!Valid(input) || input.Complex != 1 || newLength < input.Points || (flags & ~0x303) != 0 || (flags & 0x3) == 0x3)
            {
                return Refused;
            }

            int points = input.Points;
            int pad = newLength - points;
            int position = flags & 0x300;
            int lead = (position == 0x200) ? pad : (position == 0x100) ? pad / 2 : 0;
            int split = (position == 0x300) ? (points + 1) / 2 : points;
            double ratio = (double)newLength / points;
            double scale = ((flags & 0x3) == 0x2) ? 1.0 : ((flags & 0x3) == 0x1) ? Math.Sqrt(ratio) : ratio;

            double* padded = Allocate(2 * newLength);
            for (int i = 0; i < points; i++)
            {
                int to = i + lead + ((i >= split) ? pad : 0);
                padded[2 * to] = input.Data[2 * i] * scale;
                padded[2 * to + 1] = input.Data[2 * i + 1] * scale;
            }
            Adopt(ref input, padded);
            input.Points = newLength;
            return Done;
        }

        public static int dspi_phase(ref DspInput input)
        {
            if (!Valid(input) || input.Complex != 1)
            {
                return Refused;
            }

            for (int i = 0; i < input.Points; i++)
            {
                input.Data[i] = Math.Atan2(input.Data[2 * i + 1], input.Data[2 * i]);
            }
            input.Complex = 0;
            return Done;
        }

        public static int dspi_unwrap(ref DspInput input)
        {
            return dspi_unwrap_wnd(ref input, 1);
        }

        /// <summary>
        /// Moves each phase by the multiple of 2π that brings it within π of the mean of the up
        /// to winLen unwrapped phases before it.
        /// </summary>
        public static int dspi_unwrap_wnd(ref DspInput input, int winLen)
        {
            if (!Valid(input) || input.Complex != 0 || winLen < 1)
            {
                return Refused;
            }

            for (int i = 1; i < input.Points; i++)
            {
                int first = Math.Max(0, i - winLen);
                double reference = 0.0;
                for (int j = first; j < i; j++)
                {
                    reference += input.Data[j];
                }
                reference /= i - first;
                input.Data[i] -= 2 * Math.PI * Math.Round((input.Data[i] - reference) / (2 * Math.PI));
            }
            return Done;
        }

        public static int dsp_destroy(ref DspInput input)
        {
            if (input.Own != null)
            {
                if (input.Data == input.Own)
                {
                    input.Data = null;
                }
                NativeMemory.Free(input.Own);
                input.Own = null;
            }
            return Done;
        }

        private static bool Valid(DspInput input)
        {
            return input.Data != null && input.Points >= 1 && (input.Complex == 0 || input.Complex == 1);
        }

        private static int Width(DspInput input)
        {
            return (input.Complex == 1) ? 2 : 1;
        }

        private static double* Allocate(int count)
        {
            return (double*)NativeMemory.AllocZeroed((nuint)count, sizeof(double));
        }

        // Points Data at a buffer of the library's own, freeing the one it held before.
        private static void Adopt(ref DspInput input, double* buffer)
        {
            double* old = input.Own;
            input.Data = buffer;
            input.Own = buffer;
            if (old != null)
            {
                NativeMemory.Free(old);
            }
        }

        /// <summary>
        /// The window winType (0..24) of length points, null for any other.
        /// Point i sits at x = (i − c)/c with c = floor(length/2): symmetric for an odd length,
        /// periodic for an even one.
        /// </summary>
        private static double[] Window(int winType, int length)
        {
            if (winType < 0 || winType > 24 || length < 1)
            {
                return null;
            }

            double[] window = new double[length];
            int c = length / 2;
            for (int i = 0; i < length; i++)
            {
                window[i] = Shape(winType, (c == 0) ? 0.0 : (double)(i - c) / c);
            }
            return window;
        }

        private static double Shape(int winType, double x)
        {
            switch (winType)
            {
                case 0:
                    return 1.0;
                case 1:
                    return 1.0 - Math.Abs(x);
                case 7:
                    return Gauss(3.9519, x);    // GausTop: a Gaussian of its 3 dB width.
                case 20:
                    return Gauss(3.1569, x);
                case 21:
                    return Gauss(3.4670, x);
                case 22:
                    return Gauss(3.7648, x);
                case 23:
                    return (x == 0.0) ? 1.0 : Math.Sin(Math.PI * x) / (Math.PI * x);
                case 24:
                    return (Math.Abs(x) <= 0.75) ? 1.0 : (1.0 + Math.Cos(Math.PI * (Math.Abs(x) - 0.75) / 0.25)) / 2.0;
            }

            if (winType >= 14 && winType <= 19)
            {
                // Kaiser-Bessel of 70, 80, .. 120 dB side lobes.
                double beta = 0.12438 * (70 + 10 * (winType - 14) + 6.3);
                return SpecialFunctions.BesselI0(beta * Math.Sqrt(1.0 - x * x)) / SpecialFunctions.BesselI0(beta);
            }

            double[] terms = CosineSum(winType);
            double value = 0.0;
            double peak = 0.0;
            for (int k = 0; k < terms.Length; k++)
            {
                value += terms[k] * Math.Cos(Math.PI * k * x);
                peak += terms[k];
            }
            return value / peak;
        }

        private static double Gauss(double alpha, double x)
        {
            return Math.Exp(-(alpha * x) * (alpha * x) / 2.0);
        }

        private static double[] CosineSum(int winType)
        {
            switch (winType)
            {
                case 2:
                    return new double[] { 0.5, 0.5 };
                case 3:
                    return new double[] { 0.54, 0.46 };
                case 4:
                    return new double[] { 0.42, 0.5, 0.08 };
                case 5:
                    return new double[] { 0.4243801, 0.4973406, 0.0782793 };
                case 6:
                    return new double[] { 0.355768, 0.487396, 0.144232, 0.012604 };
                case 8:
                    return new double[] { 1, 1.90796, 1.07349, 0.18199 };
                case 9:
                    return new double[] { 1, 1.9383379, 1.3045202, 0.4028270, 0.0350665 };
                case 10:
                case 12:    // P501: the nearest published flat top in 3 dB width.
                    return new double[] { 1, 1.9575375, 1.4780705, 0.6367431, 0.1228389, 0.0066288 };
                default:    // Flat7, and P601 as its nearest published flat top.
                    return new double[] { 1, 1.96760033, 1.57983607, 0.81123644, 0.22583558, 0.02773848, 0.00090360 };
            }
        }
    }
}
