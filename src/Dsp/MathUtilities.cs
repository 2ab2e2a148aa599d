/*
 * Numeric helpers for signal-processing code. They cover power and decibel conversions, tolerant
 * comparison, extrema, means, RMS and variance. They work over plain arrays, interleaved I/Q
 * arrays (real part at an even index, imaginary part next), ArraySegmentEx segments and
 * NativeArray buffers. Several IList<T> and ArraySegmentEx<T> overloads test the runtime type and
 * forward to array overloads, adding InnerLowerBound to segment positions. The phase helpers fit
 * together: CreatePhaseVec gives angles, unwrapVec removes 2*pi jumps, leastSqMethod fits a line
 * and averagePhase averages the residual to a line. VectorAverage folds a new trace into a running
 * result in place, and DecimateKeepMaxMin shrinks a trace to min/max pairs. All members are static
 * and there are no fields, so calls share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Agilent.Common.MemoryManager;
using Keysight.NativeMemory.Arrays;

namespace Agilent.SA.Dsp
{
    public class MathUtilities
    {
        /// <summary>
        /// Selects the per-point update rule in VectorAverage. Scalar blends values linearly, Rms
        /// blends their squares and takes the root, and Maximum and Minimum keep the running
        /// extreme. Scalar is pinned to 0, so the others are 1, 2 and 3.
        /// </summary>
        public enum VectorAverageType { 
            Scalar=0, 
            Rms,
            Maximum, 
            Minimum
            };

        public static double Square(double val)
        {
            return val * val;
        }

        public static float Square(float val)
        {
            return val * val;
        }

        /// <summary>
        /// Squared magnitude of a complex value, with no square root taken: 3 + 4i gives 25, not 5.
        /// </summary>
        public static double Power(double realPart, double imagPart)
        {
            return Square(realPart) + Square(imagPart);
        }

        /// <summary>
        /// Same as the double overload but computed entirely in float.
        /// </summary>
        public static float Power(float realPart, float imagPart)
        {
            return Square(realPart) + Square(imagPart);
        }

        /// <summary>
        /// Multiplies x by itself |y| times, then takes the reciprocal for a negative exponent:
        /// Pow(2, -3) builds 8 and returns 0.125. y = 0 returns 1 for any x. x = 0 with a negative
        /// y gives 1/0, which is positive infinity in double arithmetic. Cost grows linearly with
        /// |y|.
        /// </summary>
        public static double Pow(double x, int y)
        {
            double ret = 1;
            for (int i = 0; i < Math.Abs(y); i++)
            {
                ret *= x;
            }
            return (y < 0) ? 1 / ret : ret;
        }

        /// <summary>
        /// Searches the whole array. For an empty array stopIndex becomes -1 and the loop is
        /// skipped, so reading index 0 throws IndexOutOfRangeException.
        /// </summary>
        public static double MinOrMax(double[] src)
        {
            return MinOrMax<double>(src, 0, src.Length - 1);
        }

        /// <summary>
        /// Returns the element of largest magnitude with its sign kept, over startIndex to
        /// stopIndex inclusive: {-5, 3} gives -5. Only a double[] or float[] at run time is
        /// searched; any other IList, including ArraySegmentEx, returns 0. Ties keep the earliest
        /// element, and if every value is zero the element at startIndex is returned.
        /// </summary>
        public static double MinOrMax<T>(IList<T> src, int startIndex, int stopIndex)
        {
            double ret=0;
            // GetType gives the exact runtime type, so a null src throws NullReferenceException
            // here.
            Type t = src.GetType();

            if (t == typeof(double[]))
            {
                double[] array = src as double[];
                double absMax = 0;
                int indx = startIndex;
                for (int i = startIndex; i <= stopIndex; i++)
                {
                    double absValue = Math.Abs(array[i]);
                    if (absValue > absMax)
                    {
                        absMax = absValue;
                        indx = i;
                    }
                }
                // indx starts at startIndex, so it names a real position whenever the range holds
                // at least one element.
                ret = array[indx];
            }
            else if (t == typeof(float[]))
            {
                float[] array = src as float[];
                float absMax = 0;
                int indx = startIndex;
                for (int i = startIndex; i <= stopIndex; i++)
                {
                    float absValue = Math.Abs(array[i]);
                    if (absValue > absMax)
                    {
                        absMax = absValue;
                        indx = i;
                    }
                }
                ret = array[indx];
            }
            return ret;
        }

        public static double AbsMax(double[] src)
        {
            return AbsMax<double>(src, 0, src.Length - 1);
        }

        /// <summary>
        /// Same search as MinOrMax, but returns the magnitude itself: {-5, 3} gives 5. The running
        /// maximum starts at 0, so an empty range or an unsupported runtime type returns 0. A
        /// float[] result is widened to double.
        /// </summary>
        public static double AbsMax<T>(IList<T> src, int startIndex, int stopIndex)
        {
            double ret = 0;
            Type t = src.GetType();

            if (t == typeof(double[]))
            {
                double[] array = src as double[];
                double absMax = 0;
                for (int i = startIndex; i <= stopIndex; i++)
                {
                    double absValue = Math.Abs(array[i]);
                    if (absValue > absMax)
                    {
                        absMax = absValue;
                    }
                }
                ret = absMax;
            }
            else if (t == typeof(float[]))
            {
                float[] array = src as float[];
                float absMax = 0;
                for (int i = startIndex; i <= stopIndex; i++)
                {
                    float absValue = Math.Abs(array[i]);
                    if (absValue > absMax)
                    {
                        absMax = absValue;
                    }
                }
                ret = absMax;
            }
            return ret;
        }

        public static double[] CopyArrayToDoubleArray(Array src)
        {
            ArrayList arrayList = new ArrayList();
            int len = src.Length;
            for (int i = 0; i < len; i++)
            {
                arrayList.Add(Convert.ToDouble(src.GetValue(i)));
            }

            return (double[])arrayList.ToArray(typeof(double));
        }

        /// <summary>
        /// Converts each src element to dstType with Convert.ChangeType and stores it at startIndex
        /// + i. The length check runs before any write, so a too-short dst is left untouched. For
        /// example, a src of 4 with startIndex 3 needs 7 slots and throws for a dst of 6.
        /// </summary>
        public static void CopyArrayToArray(Array src, Array dst, Type dstType, int startIndex)
        {
            if (src.Length + startIndex > dst.Length)
            {
                throw new ArgumentException("dst length is too short", "dst");
            }
            for (int i = 0; i < src.Length; i++)
            {
                dst.SetValue(Convert.ChangeType(src.GetValue(i), dstType), i + startIndex);
            }
        }

        public static void CopyArrayToArray(Array src, Array dst, Type dstType)
        {
            MathUtilities.CopyArrayToArray(src, dst, dstType, 0);
        }

        /// <summary>
        /// Fills only the segment's visible Length, starting at its InnerLowerBound in the inner
        /// array.
        /// </summary>
        public static void Memset<T>(ArraySegmentEx<T> array, T elem)
        {
            MathUtilities.Memset<T>(array.InnerArray(), elem, array.Length, array.InnerLowerBound);
        }

        /// <summary>
        /// Fills length slots from offset by doubling. It writes one element, then repeatedly
        /// copies the filled prefix right after itself, and one last copy fills the rest. For
        /// length 5: slot 0 is set, a copy of 1 gives 2 filled, a copy of 2 gives 4, and the final
        /// copy moves 1 more.
        /// </summary>
        public static void Memset<T>(T[] array, T elem, int length, int offset = 0)
        {
            // Returning here keeps array[offset] from being written when nothing is to be filled.
            if (length == 0) return;

            array[offset] = elem;
            int copyLength = 1;
            for (; copyLength <= length / 2; copyLength *= 2)
            {
                Array.Copy(array, offset, array, offset + copyLength, copyLength);
            }
            // The loop stops once copyLength exceeds length / 2, so the remainder length -
            // copyLength is below copyLength and its source range is already filled. For length 4
            // the remainder is 0.
            Array.Copy(array, offset, array, offset + copyLength, length - copyLength);
        }

        /// <summary>
        /// Power ratio to decibels: 100 gives 20 dB. Math.Log10 gives negative infinity for 0 and
        /// NaN for a negative input.
        /// </summary>
        public static double LinearPowerToDb(double linear)
        {
            return 10 * Math.Log10(linear);
        }

        /// <summary>
        /// Computed in double, then narrowed to float.
        /// </summary>
        public static float LinearPowerToDb(float linear)
        {
            return Convert.ToSingle(10 * Math.Log10(linear));
        }

        /// <summary>
        /// Uses 20 * log10, so 10 gives 20 here, while LinearPowerToDb gives 10.
        /// </summary>
        public static double LinearPowerToDbc(double linear)
        {
            return 20 * Math.Log10(linear);
        }

        /// <summary>
        /// Inverse of LinearPowerToDb, 10^(db/10): -10 dB gives 0.1 and 3 dB gives about 1.995.
        /// </summary>
        public static double DbToLinear(double db)
        {
            return Math.Pow(10, db * 0.1);
        }

        /// <summary>
        /// Relative comparison: y must lie within x ± r, where r is toleranceRatio times the
        /// smaller of |x| and |y|. With the default 0.0001, 1000 and 1000.05 match since r = 0.1.
        /// When either value is 0, r is 0 and only exact equality passes, so 0 and 1e-300 differ.
        /// Any NaN makes both comparisons false.
        /// </summary>
        public static bool Equals(double x, double y, double toleranceRatio=0.0001)
        {
            double absX = x < 0 ? -x : x;
            double absY = y < 0 ? -y : y;
            double absMin = absX < absY ? absX : absY;

            double r=absMin* toleranceRatio;
            return y >= (x - r) && y <= (x + r);
        }

        /// <summary>
        /// Same rule as the double overload, in float arithmetic.
        /// </summary>
        public static bool Equals(float x, float y, float toleranceRatio=0.0001f)
        {
            float absX = x < 0 ? -x : x;
            float absY = y < 0 ? -y : y;
            float absMin = absX < absY ? absX : absY;

            float r = absMin * toleranceRatio;
            return y >= (x - r) && y <= (x + r);
        }

        /// <summary>
        /// Index-free form; the index found is discarded.
        /// </summary>
        public static double Max<T>(T[] src)
        {
            int index;
            return MathUtilities.Max(src, out index);               
        }

        /// <summary>
        /// Scans all of src.
        /// </summary>
        public static double Max<T>(T[] src, out int maxIndex)
        {
            return MathUtilities.Max(src, src.Length, out maxIndex);
        }

        public static double Max<T>(T[] src, int length, out int maxIndex)
        {
            double max = double.MinValue;
            int maxIndex1 = -1;
            for (int i = 0; i < length; i++)
            {
                double v = Convert.ToDouble(src[i]);
                if (max < v)
                {
                    max = v;
                    maxIndex1 = i;
                }
            }

            maxIndex = maxIndex1;
            return max;
        }

        /// <summary>
        /// Returns double.MaxValue for an empty array.
        /// </summary>
        public static double Min(double[] src)
        {
            double ret = double.MaxValue;
            for (int i = 0; i < src.Length; i++)
            {
                if (ret > src[i])
                {
                    ret = src[i];
                }
            }
            return ret;
        }

        /// <summary>
        /// An empty array returns 0 rather than dividing by zero.
        /// </summary>
        public static double Mean(double[] src)
        {
            double total = 0;
            int len = src.Length;
            for (int i = 0; i < src.Length; i++)
            {
                total += src[i];
            }
            return len > 0 ? total / len : 0;
        }

        /// <summary>
        /// Passes the element count, not the pair count.
        /// </summary>
        public static double MagSqrMax<T>(T[] src)
        {
            return MagSqrMax<T>(src, src.Length);
        }

        /// <summary>
        /// Reads src as interleaved I/Q pairs and returns the largest squared magnitude among the
        /// first length / 2 pairs. For {3, 4, 1, 1} the pairs give 25 and 2, so the result is 25.
        /// An odd length ignores the final element, and an empty range returns 0.
        /// </summary>
        public static double MagSqrMax<T>(T[] src, int length)
        {
            double max = 0;
            int len2 = length / 2;
            for (int i = 0; i < len2; i++)
            {
                double real = Convert.ToDouble(src[2 * i]);
                double imag = Convert.ToDouble(src[2 * i + 1]);
                double val = real * real + imag * imag;
                if (max < val)
                {
                    max = val;
                }
            }
            return max;
        }

        /// <summary>
        /// Square root of the largest squared magnitude over all pairs: {3, 4, 1, 1} gives 5.
        /// </summary>
        public static double MagMax<T>(T[] src)
        {
            return Math.Sqrt(MagSqrMax<T>(src));
        }

        /// <summary>
        /// Covers every complete I/Q pair. The range overload counts offset and length in pairs.
        /// </summary>
        public static double MagMin(double[] src)
        {
            return MathUtilities.MagMin(src, 0, src.Length / 2);
        }

        /// <summary>
        /// Mean magnitude over every complete I/Q pair.
        /// </summary>
        public static double MagMean(double[] src)
        {
            return MathUtilities.MagMean(src, 0, src.Length / 2);
        }

        public static double MagMean(float[] src)
        {
            return MathUtilities.MagMean(src, 0, src.Length / 2);
        }

        // Averaged in LINEAR
        public static double Rms(double[] src, bool isComplex)
        {
            // For complex input, each pair adds |z|^2 and the sum is divided by the pair count:
            // {3, 4, 0, 0} gives sqrt(25 / 2) ≈ 3.536. An empty array returns 0.
            double ret = 0;
            int len;
            if (isComplex)
            {
                len = src.Length / 2;
                for (int i = 0; i < len; i++)
                {
                    ret += src[2 * i] * src[2 * i] + src[2 * i + 1] * src[2 * i + 1];
                }
            }
            else
            {
                len = src.Length;
                for (int i = 0; i < len; i++)
                {
                    ret += src[i] * src[i];
                }
            }
            return len <= 0 ? 0 : Math.Sqrt(ret / len);
        }

        /// <summary>
        /// Returns the population variance (sum of squared deviations divided by the count), with
        /// no square root taken. Complex input uses the pair magnitudes around MagMean; real input
        /// uses the values around Mean. For real {1, 3}: mean 2, deviations ±1, result 1. An empty
        /// array returns 0.
        /// </summary>
        public static double SDevMag(double[] src, bool isComplex)
        {
            int len;
            double mean;
            double variance = 0;
            double temp;
            if (isComplex)
            {
                len = src.Length / 2;
                mean = MagMean(src);
                for (int i = 0; i < len; i++)
                {
                    temp = Math.Sqrt(src[2 * i] * src[2 * i] + src[2 * i + 1] * src[2 * i + 1]) - mean;
                    variance += temp * temp;
                }
            }
            else
            {
                len = src.Length;
                mean = Mean(src);
                for (int i = 0; i < len; i++)
                {
                    temp = src[i] - mean;
                    variance += temp * temp;
                }
            }
            if (len > 0)
            {
                variance /= len;
            }
            else
            {
                variance = 0;
            }
            return variance;
        }

        /// <summary>
        /// Whole-array form of the dB-domain mean.
        /// </summary>
        public static double DBMean(double[] src)
        {
            return DBMean(src, 0, src.Length);
        }

        public static double DBMean(float[] src)
        {
            return DBMean(src, 0, src.Length);
        }

        public static double Max<T>(T[] src, int offset, int length)
        {
            double max = double.MinValue;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                var val = Convert.ToDouble(src[i]);
                if (max < val)
                {
                    max = val;
                }
            }
            return max;
        }

        /// <summary>
        /// Uses the whole segment.
        /// </summary>
        public static double Max<T>(ArraySegmentEx<T> src)
        {
            return MathUtilities.Max<T>(src, src.Length);
        }

        /// <summary>
        /// Picks the inner array by the segment's exact runtime type and scans length elements from
        /// InnerLowerBound, so length counts from the segment start. Segments of other element
        /// types throw ArgumentException.
        /// </summary>
        public static double Max<T>(ArraySegmentEx<T> src, int length)
        {
            if(src.GetType()==typeof(ArraySegmentEx<double>))
            {
                double[] v = src.InnerArray() as double[];
                return MathUtilities.Max<double>(v, src.InnerLowerBound, length);
            }
            else if(src.GetType()==typeof(ArraySegmentEx<float>))
            {
                float[] v = src.InnerArray() as float[];
                return MathUtilities.Max<float>(v, src.InnerLowerBound, length);
            }
            throw new ArgumentException("MathUtilities.Max(ArraySegmentEx<T> src): " + src.GetType() + " is not supported");
        }

        /// <summary>
        /// Uses Count, the full list.
        /// </summary>
        public static double Max<T>(IList<T> src)
        {
            return MathUtilities.Max<T>(src, src.Count);
        }

        /// <summary>
        /// Accepts exactly four runtime types: double[], float[], ArraySegmentEx&lt;double&gt; and
        /// ArraySegmentEx&lt;float&gt;. It scans the first length elements; any other list type
        /// throws ArgumentException.
        /// </summary>
        public static double Max<T>(IList<T> src, int length)
        {
            if (src.GetType() == typeof(double[]))
            {
                return Max<double>(src as double[], 0, length);
            }
            else if (src.GetType() == typeof(float[]))
            {
                return Max<float>(src as float[], 0, length);
            }
            else if (src.GetType() == typeof(ArraySegmentEx<double>))
            {
                return Max<double>(src as ArraySegmentEx<double>, length);
            }
            else if (src.GetType() == typeof(ArraySegmentEx<float>))
            {
                return Max<float>(src as ArraySegmentEx<float>, length);
            }
            throw new ArgumentException("MathUtilities.Max(IList src): " + src.GetType() + " is not supported");
        }

        /// <summary>
        /// Smallest value in src[offset .. offset + length - 1]; an empty range returns
        /// double.MaxValue.
        /// </summary>
        public static double Min(double[] src, int offset, int length)
        {
            double min = double.MaxValue;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                if (min > src[i])
                {
                    min = src[i];
                }
            }
            return min;
        }

        /// <summary>
        /// Finds both extremes in one pass and reports indices as positions in src itself, not
        /// relative to offset. Ties keep the first occurrence. An empty range leaves both indices
        /// at -1, minValue at double.MaxValue and maxValue at double.MinValue.
        /// </summary>
        public static void MinMax(double[] src, int offset, int length, out double minValue, out int minIndex, out double maxValue, out int maxIndex)
        {
            minValue = double.MaxValue;
            maxValue = double.MinValue;
            minIndex = -1;
            maxIndex = -1;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                // The two tests are separate, not if/else, so the first sample updates both
                // extremes and a one-element range sets both to that element.
                if (minValue > src[i])
                {
                    minValue = src[i];
                    minIndex = i;
                }

                if (maxValue < src[i])
                {
                    maxValue = src[i];
                    maxIndex = i;
                }
            }
        }

        /// <summary>
        /// Checks offset and length against the segment's visible Length, then scans the inner
        /// array. The returned indices come from the array overload, so they are inner-array
        /// positions (InnerLowerBound + offset + k), not offsets within the segment.
        /// </summary>
        public static void MinMax(ArraySegmentEx<double> src, int offset, int length, out double minValue, out int minIndex, out double maxValue, out int maxIndex)
        {
            if (offset < 0 || length < 0)
            {
                throw new ArgumentOutOfRangeException("MathUtilities.MinMax(): offset(" + offset + ") < 0 or length(" + length + ") < 0");
            }
            if (offset + length > src.Length)
            {
                throw new ArgumentOutOfRangeException("MathUtilities.MinMax(): offset(" + offset + ") + length(" + length + ") > src.Length(" + src.Length + ")");
            }
            MinMax(src.InnerArray(), src.InnerLowerBound + offset, length, out minValue, out minIndex, out maxValue, out maxIndex);
        }
        // Averaged in DB
        public static double DBMean(double[] src, int offset, int length)
        {
            // Converts each dB value to linear power 10^(v/10), averages those, and converts back.
            // For {0, 10}: (1 + 10) / 2 = 5.5, about 7.40 dB rather than 5. An empty range leaves
            // the total at 0, and Math.Log10(0) makes the result negative infinity.
            double total = 0;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                total += Math.Pow(10, src[i] / 10);
            }

            if (length > 0)
            {
                total /= length;
            }
            else
            {
                total = 0;
            }

            double db = 10 * Math.Log10(total);
            return db;
        }

        // Averaged in DB
        public static double DBMean(float[] src, int offset, int length)
        {
            // Dividing by 10.0 promotes each float to double before the power, so the sum is built
            // in double.
            double total = 0;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                total += Math.Pow(10, src[i] / 10.0);
            }

            if (length > 0)
            {
                total /= length;
            }
            else
            {
                total = 0;
            }

            double db = 10 * Math.Log10(total);
            return db;
        }

        /// <summary>
        /// An empty range returns 0.
        /// </summary>
        public static double Mean(double[] src, int offset, int length)
        {
            double total = 0;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                total += src[i];
            }
            return length > 0 ? total / length : 0;
        }


        public static double Mean<T>(T[] src, int offset, int length)
        {
            double total = 0;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                total += Convert.ToDouble(src[i]);
            }
            return length > 0 ? total / length : 0;
        }

        /// <summary>
        /// Range checks use the segment's visible Length. offset is relative to the segment and is
        /// moved onto the inner array by adding InnerLowerBound.
        /// </summary>
        public static double Mean<T>(ArraySegmentEx<T> src, int offset, int length)
        {
            if (offset < 0 || length < 0)
            {
                throw new ArgumentOutOfRangeException("MathUtilities.Mean<T>(): offset(" + offset + ") < 0 or length(" + length + ") < 0");
            }
            if (offset + length > src.Length)
            {
                throw new ArgumentOutOfRangeException("MathUtilities.Mean<T>(): offset(" + offset + ") + length(" + length + ") > src.Length(" + src.Length + ")");
            }
            return MathUtilities.Mean<T>(src.InnerArray(), src.InnerLowerBound + offset, length);
        }

        /// <summary>
        /// offset and length count I/Q pairs, not elements: offset 1 with length 2 reads elements 2
        /// to 5. Squared magnitudes are compared and one square root is taken at the end. An empty
        /// range returns 0.
        /// </summary>
        public static double MagMax(double[] src, int offset, int length)
        {
            double max = 0;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                double val = src[2 * i] * src[2 * i] + src[2 * i + 1] * src[2 * i + 1];
                if (max < val)
                {
                    max = val;
                }
            }
            return Math.Sqrt(max);
        }

        /// <summary>
        /// The squares and their sum are float expressions, widened to double for the comparison.
        /// </summary>
        public static double MagMax(float[] src, int offset, int length)
        {
            double max = 0;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                double val = src[2 * i] * src[2 * i] + src[2 * i + 1] * src[2 * i + 1];
                if (max < val)
                {
                    max = val;
                }
            }
            return Math.Sqrt(max);
        }

        /// <summary>
        /// Whole-segment form; length counts elements.
        /// </summary>
        public static double MagSqrMax<T>(ArraySegmentEx<T> src)
        {
            return MathUtilities.MagSqrMax<T>(src, src.Length);
        }


        /// <summary>
        /// Reads through the segment indexer, so positions are relative to the segment. length
        /// counts elements and must be even; otherwise ArgumentException is thrown before any read.
        /// </summary>
        public static double MagSqrMax<T>(ArraySegmentEx<T> src, int length)
        {
            if (length % 2 != 0)
            {
                throw new ArgumentException("MathUtilities.MagSqrMax<T>(ArraySegmentEx<T> src): The length of src IQ array (I,Q,I,Q,...) is an odd number(" + src.Length + ").");
            }
            int len2 = length / 2;
            double max = 0;
            for (int i = 0; i < len2; i++)
            {
                double real = Convert.ToDouble(src[2 * i]);
                double imag = Convert.ToDouble(src[2 * i + 1]);
                double val = real * real + imag * imag;
                if (max < val)
                {
                    max = val;
                }            
            }
            return max;
        }


        /// <summary>
        /// Uses Count, the full element count.
        /// </summary>
        public static double MagSqrMax<T>(IList<T> src)
        {
            return MathUtilities.MagSqrMax<T>(src, src.Count);
        }

        /// <summary>
        /// Dispatches on the exact runtime type to the array or segment overload. For arrays an odd
        /// length drops the last element, while segments reject it. Other list types throw
        /// ArgumentException.
        /// </summary>
        public static double MagSqrMax<T>(IList<T> src, int length)
        {
            if (src.GetType() == typeof(double[]))
            {
                return MathUtilities.MagSqrMax<double>(src as double[], length);
            }
            else if (src.GetType() == typeof(float[]))
            {
                return MathUtilities.MagSqrMax<float>(src as float[], length);
            }
            else if (src.GetType() == typeof(ArraySegmentEx<double>))
            {
                return MathUtilities.MagSqrMax<double>(src as ArraySegmentEx<double>, length);
            }
            else if (src.GetType() == typeof(ArraySegmentEx<float>))
            {
                return MathUtilities.MagSqrMax<float>(src as ArraySegmentEx<float>, length);
            }
            throw new ArgumentException("MathUtilities.MagSqrMax(IList src): " + src.GetType() + " is not supported");
        }

        /// <summary>
        /// Square root of the IList dispatcher's result.
        /// </summary>
        public static double MagMax<T>(IList<T> src)
        {
            return Math.Sqrt(MathUtilities.MagSqrMax<T>(src));
        }

        /// <summary>
        /// offset and length count pairs. An empty range leaves the minimum at double.MaxValue, so
        /// the result is its root, about 1.34e154, not 0.
        /// </summary>
        public static double MagMin(double[] src, int offset, int length)
        {
            double min = double.MaxValue;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                double val = src[2 * i] * src[2 * i] + src[2 * i + 1] * src[2 * i + 1];
                if (min > val)
                {
                    min = val;
                }
            }
            return Math.Sqrt(min);
        }

        /// <summary>
        /// offset and length count pairs. Each magnitude is rooted before summing, so this is the
        /// mean of |z|, not an RMS. An empty range returns 0.
        /// </summary>
        public static double MagMean(double[] src, int offset, int length)
        {
            double total = 0;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                double val = Math.Sqrt(src[2 * i] * src[2 * i] + src[2 * i + 1] * src[2 * i + 1]);
                total += val;
            }
            return length > 0 ? total / length : 0;
        }

        /// <summary>
        /// Float overload; the squares are summed in float before the root.
        /// </summary>
        public static double MagMean(float[] src, int offset, int length)
        {
            double total = 0;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                double val = Math.Sqrt(src[2 * i] * src[2 * i] + src[2 * i + 1] * src[2 * i + 1]);
                total += val;
            }
            return length > 0 ? total / length : 0;
        }

        // Averaged in LINEAR
        public static double Rms(double[] src, bool isComplex, int offset, int length)
        {
            // In complex mode, offset and length count pairs and the divisor is the pair count; in
            // real mode they count elements. A length of zero or less returns 0.
            double ret = 0;
            int end = offset + length;
            if (isComplex)
            {
                for (int i = offset; i < end; i++)
                {
                    ret += src[2 * i] * src[2 * i] + src[2 * i + 1] * src[2 * i + 1];
                }
            }
            else
            {
                for (int i = offset; i < end; i++)
                {
                    ret += src[i] * src[i];
                }
            }
            return length <= 0 ? 0 : Math.Sqrt(ret / length);
        }

        /// <summary>
        /// Same population variance as the whole-array SDevMag, taken over a range. In complex
        /// mode, offset and length count pairs.
        /// </summary>
        public static double SDevMag(double[] src, bool isComplex, int offset, int length)
        {
            double mean;
            double variance = 0;
            double temp;
            int end = offset + length;
            if (isComplex)
            {
                mean = MagMean(src, offset, length);
                for (int i = offset; i < end; i++)
                {
                    temp = Math.Sqrt(src[2 * i] * src[2 * i] + src[2 * i + 1] * src[2 * i + 1]) - mean;
                    variance += temp * temp;
                }
            }
            else
            {
                mean = Mean(src, offset, length);
                for (int i = offset; i < end; i++)
                {
                    temp = src[i] - mean;
                    variance += temp * temp;
                }
            }
            if (length > 0)
            {
                variance /= length;
            }
            else
            {
                variance = 0;
            }
            return variance;
        }

        /// <summary>
        /// Returns Math.Atan2(Q, I) in radians, within -pi to pi, for length pairs starting at pair
        /// offset. The result array is indexed from 0. A sample with both parts zero gets 0. When
        /// src holds fewer than 2 * (offset + length) elements, null is returned instead of
        /// throwing.
        /// </summary>
        public static double[] CreatePhaseVec(double[] src, int offset, int length)
        {
            if (src.Length < (offset * 2 + length * 2))
            {
                return null;
            }

            int end = offset + length;
            double[] phaseVec = new double[length];
            for (int i = offset; i < end; i++)
            {
                if (src[i * 2 + 1] != 0 || src[i * 2] != 0)
                {
                    phaseVec[i - offset] = Math.Atan2(src[i * 2 + 1], src[i * 2]);
                }
                else
                {
                    phaseVec[i - offset] = 0;
                }
            }
            return phaseVec;
        }

        /// <summary>
        /// Removes 2*pi jumps in place. Each sample is compared with the previous sample after that
        /// sample was corrected. A step larger than pi in either direction is reduced modulo 2*pi
        /// and, if still beyond +/-pi, moved by 2*pi, so the corrected phase can run past +/-pi.
        /// </summary>
        public static void unwrapVec(ref double[] phaseVec)
        {
            // The previous phase starts at 0, so the first sample is also compared with 0. A first
            // value of 4 rad gives a step of 4, which becomes 4 - 2*pi ≈ -2.283.
            double phNon = 0;
            double phN;
            double phDelta;

            for (int n = 0; n < phaseVec.Length; n++)
            {
                phN = phaseVec[n];
                phDelta = phN - phNon;
                if ((phDelta > Math.PI) || (phDelta < -Math.PI))
                {
                    // C# % keeps the sign of the dividend, so the step lands strictly within ±2*pi
                    // before the correction. For example, previous 3.0 and next -3.0 give a step
                    // of -6.0, which stays -6.0 here and then becomes about 0.283. The sample is
                    // stored as about 3.283.
                    phDelta = phDelta % (2 * Math.PI);
                    if (phDelta > Math.PI)
                        phDelta = phDelta - (2 * Math.PI);
                    else if (phDelta < -Math.PI)
                        phDelta = phDelta + (2 * Math.PI);
                    phN = phNon + phDelta;
                    phaseVec[n] = phN;
                }
                // Samples left unchanged also become the reference for the next step, so each
                // comparison uses the already-unwrapped previous value.
                phNon = phN;
            }
        }

        /// <summary>
        /// Averages phaseVec[i] - (phaseSlope * i + phaseVec[phaseRefPoint]) over i from offset to
        /// offset + length - 1. Because i is the absolute index, the reference line takes the value
        /// at phaseRefPoint as its value at index 0. A length of 0 gives 0/0, which is NaN.
        /// </summary>
        public static double averagePhase(double[] phaseVec, int offset, int length, double phaseSlope, int phaseRefPoint)
        {
            double phRef = phaseVec[phaseRefPoint];
            double phAvg = 0;
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                phAvg += (phaseVec[i] - (phaseSlope * i + phRef));
            }

            phAvg /= length;

            return phAvg;
        }

        /// <summary>
        /// Fits inVec[n] ≈ intercept + slope * n for n = 0 .. N - 1 with the closed-form
        /// least-squares solution, built from the sums of n, n squared, the data, and n times the
        /// data. For {1, 3, 5}: t1 = 3, t2 = 5, d1 = 9, d2 = 13, so slope = (39 - 27) / (15 - 9) =
        /// 2 and intercept = (45 - 39) / 6 = 1. With fewer than two points the denominator is 0 and
        /// both results are NaN.
        /// </summary>
        public static void leastSqMethod(double[] inVec, out double intercept, out double slope)
        {
            int N = inVec.Length;

            double t1 = 0;
            double t2 = 0;
            double d1 = 0;
            double d2 = 0;
            for (int n = 0; n < N; n++)
            {
                t1 += n;
                t2 += n * n;
                d1 += inVec[n];
                d2 += n * inVec[n];
            }
            slope = (N * d2 - t1 * d1) / (N * t2 - t1 * t1);
            intercept = (t2 * d1 - d2 * t1) / (N * t2 - t1 * t1);
        }

        /// <summary>
        /// Position of the first largest value. An empty array returns 0, the same as a match at
        /// index 0.
        /// </summary>
        public static int MaxIndex(double[] input)
        {
            double max = double.MinValue;
            int size = input.Length;
            int index = 0;
            for (int i = 0; i < size; i++)
            {
                if (input[i] > max)
                {
                    max = input[i];
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// The foreach casts each item to double, so only boxed double values work; a boxed int
        /// throws InvalidCastException. Unlike the array overload, an empty sequence returns -1.
        /// </summary>
        public static int MaxIndex(IEnumerable input)
        {
            double max = double.MinValue;
            int index = -1;
            int n = 0;

            foreach (double val in input)
            {
                if (val > max)
                {
                    max = val;
                    index = n;
                }
                n++;
            }

            return index;
        }

        /// <summary>
        /// Position of the first smallest value; an empty array returns 0.
        /// </summary>
        public static int MinIndex(double[] input)
        {
            double min = double.MaxValue;
            int size = input.Length;
            int index = 0;
            for (int i = 0; i < size; i++)
            {
                if (input[i] < min)
                {
                    min = input[i];
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Same casting rule as MaxIndex(IEnumerable); an empty sequence returns -1.
        /// </summary>
        public static int MinIndex(IEnumerable input)
        {
            double min = double.MaxValue;
            int index = -1;
            int n = 0;

            foreach (double val in input)
            {
                if (val < min)
                {
                    min = val;
                    index = n;
                }
                n++;
            }

            return index;
        }

        /// <summary>
        /// Position of the first largest magnitude: {-7, 5} gives 0. An empty array returns 0.
        /// </summary>
        public static int MaxIndexAbs(double[] input)
        {
            double max = double.MinValue;
            int size = input.Length;
            int index = 0;
            for (int i = 0; i < size; i++)
            {
                if (Math.Abs(input[i]) > max)
                {
                    max = Math.Abs(input[i]);
                    index = i;
                }
            }

            return index;
        }

        /// <summary>
        /// Position of the first smallest magnitude; an empty array returns 0.
        /// </summary>
        public static int MinIndexAbs(double[] input)
        {
            double min = double.MaxValue;
            int size = input.Length;
            int index = 0;
            for (int i = 0; i < size; i++)
            {
                if (Math.Abs(input[i]) < min)
                {
                    min = Math.Abs(input[i]);
                    index = i;
                }
            }

            return index;
        }

        /// <summary>
        /// Position of the largest value strictly below refValue: {1, 4, 2} with 3 gives 2. When no
        /// value is below refValue it returns 0, which looks the same as a match at index 0.
        /// </summary>
        public static int NextLowerIndex(double[] input, double refValue)
        {
            int N = input.Length;
            double dist = double.NegativeInfinity;
            int index = 0;

            for (int n = 0; n < N; n++)
            {
                if (input[n] < refValue && input[n] > dist)
                {
                    dist = input[n];
                    index = n;
                }
            }

            return index;
        }

        /// <summary>
        /// Position of the smallest value strictly above refValue: {1, 4, 2, 5} with 3 gives 1.
        /// When none qualifies it returns 0.
        /// </summary>
        public static int NextHigherIndex(double[] input, double refValue)
        {
            int N = input.Length;
            double dist = double.PositiveInfinity;
            int index = 0;

            for (int n = 0; n < N; n++)
            {
                if (input[n] > refValue && input[n] < dist)
                {
                    dist = input[n];
                    index = n;
                }
            }

            return index;
        }

        /// <summary>
        /// Compares magnitudes with |refValue|: {-5, 2, -3} with -4 gives 2, since 3 is the largest
        /// magnitude under 4. Returns 0 when none qualifies.
        /// </summary>
        public static int NextLowerIndexAbs(double[] input, double refValue)
        {
            double refVal = System.Math.Abs(refValue);
            int N = input.Length;
            double dist = double.NegativeInfinity;
            int index = 0;

            double val;
            for (int n = 0; n < N; n++)
            {
                val = System.Math.Abs(input[n]);
                if (val < refVal && val > dist)
                {
                    dist = val;
                    index = n;
                }
            }

            return index;
        }

        /// <summary>
        /// Position of the smallest magnitude strictly above |refValue|; returns 0 when none
        /// qualifies.
        /// </summary>
        public static int NextHigherIndexAbs(double[] input, double refValue)
        {
            double refVal = System.Math.Abs(refValue);
            int N = input.Length;
            double dist = double.PositiveInfinity;
            int index = 0;

            double val;
            for (int n = 0; n < N; n++)
            {
                val = System.Math.Abs(input[n]);
                if (val > refVal && val < dist)
                {
                    dist = val;
                    index = n;
                }
            }

            return index;
        }

        /// <summary>
        /// Returns the position of the largest value among input[0 .. currentIndex - 1], not the
        /// adjacent index: {2, 7, 1, 9} with 3 gives 1. Ties keep the first, and a currentIndex of
        /// 0 or less is returned unchanged.
        /// </summary>
        public static int NextLeftIndex(double[] input, int currentIndex)
        {
            int N = currentIndex;
            int rt = currentIndex;
            double dist = double.NegativeInfinity;
            for (int n = 0; n < N; n++)
            {
                if (input[n] > dist)
                {
                    dist = input[n];
                    rt = n;
                }
            }
            return rt;
        }

        /// <summary>
        /// Position of the largest value after currentIndex; ties keep the first. At or past the
        /// last element nothing is scanned and currentIndex is returned.
        /// </summary>
        public static int NextRightIndex(double[] input, int currentIndex)
        {
            int N = input.Length;
            int rt = currentIndex;
            double dist = double.NegativeInfinity;
            for (int n = currentIndex + 1; n < N; n++)
            {
                if (input[n] > dist)
                {
                    dist = input[n];
                    rt = n;
                }
            }
            return rt;
        }

        /// <summary>
        /// Like NextLeftIndex, but compares magnitudes.
        /// </summary>
        public static int NextLeftIndexAbs(double[] input, int currentIndex)
        {
            int N = currentIndex;
            int rt = currentIndex;
            double dist = double.NegativeInfinity;
            for (int n = 0; n < N; n++)
            {
                if (System.Math.Abs(input[n]) > dist)
                {
                    dist = System.Math.Abs(input[n]);
                    rt = n;
                }
            }
            return rt;
        }

        /// <summary>
        /// Like NextRightIndex, but compares magnitudes.
        /// </summary>
        public static int NextRightIndexAbs(double[] input, int currentIndex)
        {
            int N = input.Length;
            int rt = currentIndex;
            double dist = double.NegativeInfinity;
            for (int n = currentIndex + 1; n < N; n++)
            {
                if (System.Math.Abs(input[n]) > dist)
                {
                    dist = System.Math.Abs(input[n]);
                    rt = n;
                }
            }
            return rt;
        }


        /// <summary>
        /// Copies length samples starting at sample offset into dst from index 0. In complex mode,
        /// offset and length count pairs: offset 1 with length 2 copies src[2..5] into dst[0..3].
        /// </summary>
        public static void CopyVector(double[] src, double[] dst, int offset, int length, bool isComplex)
        {
            if (isComplex)
            {
                for (int i = 0; i < length; i++)
                {
                    dst[2 * i] = src[2 * (offset + i)];
                    dst[2 * i + 1] = src[2 * (offset + i) + 1];
                }
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    dst[i] = src[offset + i];
                }
            }
        }


        /// <summary>
        /// Uses the full input length and index 0 in both arrays.
        /// </summary>
        public static void VectorAverage(double[] input, double[] averaged, int averageCount, VectorAverageType averageType)
        {
            VectorAverage(input, averaged, 0, 0, input.Length, averageCount, averageType);
        }


        /// <summary>
        /// Starts at index 0 in both arrays.
        /// </summary>
        public static void VectorAverage(double[] input, double[] averaged, int length, int averageCount, VectorAverageType averageType)
        {
            VectorAverage(input, averaged, 0, 0, length, averageCount, averageType);
        }

        /// <summary>
        /// Runs over the input segment's Length, starting at each segment's InnerLowerBound in its
        /// inner array.
        /// </summary>
        public static void VectorAverage<T>(ArraySegmentEx<T> input, ArraySegmentEx<T> averaged, int averageCount, VectorAverageType averageType)
        {
            VectorAverage<T>(input.InnerArray(), averaged.InnerArray(), input.InnerLowerBound, averaged.InnerLowerBound, input.Length, averageCount, averageType);
        }

        /// <summary>
        /// length replaces the input segment's Length; both segments start at their
        /// InnerLowerBound.
        /// </summary>
        public static void VectorAverage<T>(ArraySegmentEx<T> input, ArraySegmentEx<T> averaged, int length, int averageCount, VectorAverageType averageType)
        {
            VectorAverage<T>(input.InnerArray(), averaged.InnerArray(), input.InnerLowerBound, averaged.InnerLowerBound, length, averageCount, averageType);
        }

        /// <summary>
        /// Start indices are relative to each segment and are shifted onto the inner arrays by
        /// InnerLowerBound.
        /// </summary>
        public static void VectorAverage<T>(ArraySegmentEx<T> input, ArraySegmentEx<T> averaged,
                                            int inputStartIndex, int averagedStartIndex, int length, int averageCount, VectorAverageType averageType)
        {
            VectorAverage<T>(input.InnerArray(), averaged.InnerArray(), input.InnerLowerBound+ inputStartIndex, averaged.InnerLowerBound + averagedStartIndex, length, averageCount, averageType);
        }

        /// <summary>
        /// Dispatches on typeof(T) to the float[] or double[] overload, which also checks
        /// averageCount. For any other T no element is written, and the check at the end still
        /// throws ArgumentOutOfRangeException when averageCount is zero or less.
        /// </summary>
        public static void VectorAverage<T>(T[] input, T[] averaged, 
                        int inputStartIndex, int averagedStartIndex, int length, int averageCount, VectorAverageType averageType)
        {
            if(typeof(T) == typeof(float))
            {
                VectorAverage(input as float[], averaged as float[], inputStartIndex, averagedStartIndex, length, averageCount, averageType);
            }
            else if(typeof(T) == typeof(double))
            {
                VectorAverage(input as double[], averaged as double[], inputStartIndex, averagedStartIndex, length, averageCount, averageType);
            }


            if (averageCount <= 0)
            {
                throw new ArgumentOutOfRangeException("averageCount", "MathUtilities.VectorAverage(): averageCount <= 0");
            }
        }

        /// <summary>
        /// Whole buffer, index 0 in both.
        /// </summary>
        public static unsafe void VectorAverage(NativeArray<float> input, NativeArray<float> averaged, int averageCount, VectorAverageType averageType)
        {
            VectorAverage(input, averaged, 0, 0, input.Length, averageCount,  averageType);
        }

        /// <summary>
        /// Whole buffer, index 0 in both.
        /// </summary>
        public static unsafe void VectorAverage(NativeArray<double> input, NativeArray<double> averaged, int averageCount, VectorAverageType averageType)
        {
            VectorAverage(input, averaged, 0, 0, input.Length, averageCount, averageType);
        }

        /// <summary>
        /// averageCount is the number of traces the result stands for, counting this one. A count
        /// of 1 copies input over averaged and discards what was there; higher counts blend the new
        /// trace into averaged in place. Pointer indexing has no bounds checks, so both index
        /// ranges must lie inside their buffers.
        /// </summary>
        public static unsafe void VectorAverage(NativeArray<float> input, NativeArray<float> averaged,
                                                int inputStartIndex, int averagedStartIndex, int length, int averageCount, VectorAverageType averageType)
        {
            if (averageCount <= 0)
            {
                throw new ArgumentOutOfRangeException("averageCount", "MathUtilities.VectorAverage(): averageCount <= 0");
            }

            if (averageCount == 1)
            {
                NativeArray.CopyTo(input, averaged, inputStartIndex, averagedStartIndex, length);
                return;
            }

            float* srcAverg = input.AsPointer();
            float* dst = averaged.AsPointer();

            switch (averageType)
            {
                // Weighted update ((n - 1) * old + x) / n, which is a running mean when n rises by
                // one per call. For example: 4, then 8 with n = 2 gives 6, then 0 with n = 3 gives
                // (12 + 0) / 3 = 4, the mean of 4, 8 and 0.
                case VectorAverageType.Scalar:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        dst[idxAvg] = ((averageCount - 1) * dst[idxAvg] + srcAverg[i]) / averageCount;
                    }
                    break;
                // Blends squares and takes the root: old 3 and new 4 with n = 2 give sqrt((9 + 16)
                // / 2) ≈ 3.536. The root is taken in double and narrowed back to float.
                case VectorAverageType.Rms:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        double prevSq = dst[idxAvg] * dst[idxAvg];
                        double curSq = srcAverg[i] * srcAverg[i];
                        double result = Math.Sqrt(((averageCount - 1) * prevSq + curSq) / averageCount);
                        dst[idxAvg] = (float)result;
                    }
                    break;
                // Keeps the larger of the held value and the new sample at each point.
                case VectorAverageType.Maximum:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        dst[idxAvg] = Math.Max(srcAverg[i], dst[idxAvg]);
                    }
                    break;
                // Keeps the smaller value at each point. A value outside the four enum members
                // matches no case and leaves averaged unchanged.
                case VectorAverageType.Minimum:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        dst[idxAvg] = Math.Min(srcAverg[i], dst[idxAvg]);
                    }
                    break;
            };

        }

        /// <summary>
        /// Same update rules as the float NativeArray overload, stored in double.
        /// </summary>
        public static unsafe void VectorAverage(NativeArray<double> input, NativeArray<double> averaged,
                                                int inputStartIndex, int averagedStartIndex, int length, int averageCount, VectorAverageType averageType)
        {
            if (averageCount <= 0)
            {
                throw new ArgumentOutOfRangeException("averageCount", "MathUtilities.VectorAverage(): averageCount <= 0");
            }

            if (averageCount == 1)
            {
                NativeArray.CopyTo(input, averaged, inputStartIndex, averagedStartIndex, length);
                return;
            }

            double* srcAverg = input.AsPointer();
            double* dst = averaged.AsPointer();

            switch (averageType)
            {
                case VectorAverageType.Scalar:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        dst[idxAvg] = ((averageCount - 1) * dst[idxAvg] + srcAverg[i]) / averageCount;
                    }
                    break;
                case VectorAverageType.Rms:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        double prevSq = dst[idxAvg] * dst[idxAvg];
                        double curSq = srcAverg[i] * srcAverg[i];
                        double result = Math.Sqrt(((averageCount - 1) * prevSq + curSq) / averageCount);
                        dst[idxAvg] = result;
                    }
                    break;
                case VectorAverageType.Maximum:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        dst[idxAvg] = Math.Max(srcAverg[i], dst[idxAvg]);
                    }
                    break;
                case VectorAverageType.Minimum:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        dst[idxAvg] = Math.Min(srcAverg[i], dst[idxAvg]);
                    }
                    break;
            };

        }

        /// <summary>
        /// Managed float[] form of the same rules. A count of 1 copies with Array.Copy, so averaged
        /// must have room from averagedStartIndex.
        /// </summary>
        public static void VectorAverage(float[] input, float[] averaged,
                int inputStartIndex, int averagedStartIndex, int length, int averageCount, VectorAverageType averageType)
        {
            if (averageCount <= 0)
            {
                throw new ArgumentOutOfRangeException("averageCount", "MathUtilities.VectorAverage(): averageCount <= 0");
            }

            if (averageCount == 1)
            {
                Array.Copy(input, inputStartIndex,averaged,averagedStartIndex,length);
                return;
            }

            switch (averageType)
            {
                case VectorAverageType.Scalar:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        averaged[idxAvg] = ((averageCount - 1) *averaged[idxAvg] + input[i]) / averageCount;
                    }
                    break;
                case VectorAverageType.Rms:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        double prevSq = averaged[idxAvg] * averaged[idxAvg];
                        double curSq = input[i] * input[i];
                        double result = Math.Sqrt(((averageCount - 1) * prevSq + curSq) / averageCount);
                        averaged[idxAvg] = (float)result;
                    }
                    break;
                case VectorAverageType.Maximum:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        averaged[idxAvg] = Math.Max(input[i], averaged[idxAvg]);
                    }
                    break;
                case VectorAverageType.Minimum:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        averaged[idxAvg] = Math.Min(input[i], averaged[idxAvg]);
                    }
                    break;
            };
        }

        /// <summary>
        /// Unlike the other overloads, there is no early copy for averageCount 1. Scalar then
        /// reduces to (0 * old + x) / 1, which yields x for any finite old value, and the other
        /// cases copy input explicitly.
        /// </summary>
        public static void VectorAverage(double[] input, double[] averaged, 
                        int inputStartIndex, int averagedStartIndex, int length, int averageCount, VectorAverageType averageType)
        {
            if (averageCount <= 0)
            {
                throw new ArgumentOutOfRangeException("averageCount", "MathUtilities.VectorAverage(): averageCount <= 0");
            }

            switch (averageType)
            {
                case VectorAverageType.Scalar:
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex+ length; i++, idxAvg++)
                    {
                        averaged[idxAvg] = ((averageCount - 1) * averaged[idxAvg] + input[i]) / averageCount;
                    }
                    break;
                case VectorAverageType.Rms:
                    if (averageCount == 1)
                    {
                        for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                        {
                            averaged[idxAvg] = input[i];
                        }
                        break;
                    }

                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex+ length; i++, idxAvg++)
                    {
                        double prevSq = averaged[idxAvg] * averaged[idxAvg];
                        double curSq = input[i] * input[i];
                        double result = Math.Sqrt(((averageCount - 1) * prevSq + curSq) / averageCount);
                        averaged[idxAvg] = result;
                    }
                    break;
                case VectorAverageType.Maximum:
                    if (averageCount == 1)
                    {
                        for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                        {
                            averaged[idxAvg] = input[i];
                        }
                        break;
                    }

                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        averaged[idxAvg] = Math.Max(input[i], averaged[idxAvg]);
                    }
                    break;
                case VectorAverageType.Minimum:
                    if (averageCount == 1)
                    {
                        for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                        {
                            averaged[idxAvg] = input[i];
                        }
                        break;
                    }
                    for (int i = inputStartIndex, idxAvg = averagedStartIndex; i < inputStartIndex + length; i++, idxAvg++)
                    {
                        averaged[idxAvg] = Math.Min(input[i], averaged[idxAvg]);
                    }
                    break;
            };
        }

        /// <summary>
        /// The t = 0 and |2 * alpha * t| = 1 cases are returned directly as their limits, because
        /// the general formula would be 0/0 there.
        /// </summary>
        public static double sinc(double t, double alpha)
        {
            if (t == 0)
            {
                return 1;
            }
            else if (Math.Abs(2 * alpha * t) == 1)
            {
                // At |2*alpha*t| = 1 the cosine factor and its denominator both reach 0, and the
                // limit of their ratio is pi/4. For example, alpha 1 with t 0.5 gives pi/4 *
                // sin(pi/2) / (pi/2) = 0.5. The comparison is exact, so values merely near 1 take
                // the general formula.
                return Math.PI / 4 * Math.Sin(Math.PI * t) / (Math.PI * t);
            }
            else
            {
                // sin(pi*t)/(pi*t) times cos(alpha*pi*t)/(1 - (2*alpha*t)^2), the raised-cosine
                // pulse shape. Alpha 0 reduces it to the plain normalized sinc.
                double sinc = Math.Sin(Math.PI * t) / (Math.PI * t) * Math.Cos(alpha * Math.PI * t) / (1 - 2 * alpha * t * (2 * alpha * t));
                return sinc;
            }
        }

        /// <summary>
        /// 0.5 * ln((1 + x) / (1 - x)), defined for |x| &lt; 1: 0.5 gives 0.5 * ln 3 ≈ 0.549. An
        /// input of 1 gives positive infinity, and |x| &gt; 1 gives NaN.
        /// </summary>
        public static double Atanh(double val)
        {
            return 0.5 * System.Math.Log((1 + val) / (1 - val));
        }

        /// <summary>
        /// LINQ Max, which throws InvalidOperationException for an empty array.
        /// </summary>
        public static int Max(int[] src)
        {
            return src.Max();
        }

        /// <summary>
        /// LINQ Min, which throws InvalidOperationException for an empty array.
        /// </summary>
        public static int Min(int[] src)
        {
            return src.Min();
        }

        /// <summary>
        /// Shrinks inputLength samples to outputLength values. It cuts the input into outputLength
        /// / 2 consecutive bins and writes each bin's minimum and maximum in the order they occur
        /// in the input. Returns the count written, or 0 for any rejected argument instead of
        /// throwing. decimationFactor reports input samples per output value.
        /// </summary>
        public static int DecimateKeepMaxMin(float[] input, int inputOffset, int inputLength, float[] output, int outputOffset, int outputLength, out double decimationFactor)
        {
            decimationFactor = 0;

            if (input == null) return 0;
            if (output == null) return 0;
            // inputOffset must index a real element, so an empty input array is rejected even with
            // a zero length.
            if (0 > inputOffset || inputOffset >= input.Length) return 0;
            if (0 > outputOffset || outputOffset >= output.Length) return 0;
            if (0 > inputLength || inputOffset + inputLength > input.Length) return 0;
            if (0 > outputLength || outputOffset + outputLength > output.Length) return 0;

            // When the input already fits, it is copied unchanged with factor 1 and the return is
            // inputLength. That can be below outputLength; the rest of output is not written.
            if (inputLength <= outputLength)
            {
                decimationFactor = 1;
                Array.Copy(input, inputOffset, output, outputOffset, inputLength);
                return inputLength;
            }

            // Values are written in min/max pairs, so outputLength must be even and at least 2.
            if (outputLength < 2 || outputLength % 2 != 0)
            {
                return 0;
            }

            decimationFactor = ((double)inputLength) / outputLength;

            int inputEnd = inputOffset + inputLength;
            int outputHalfLen = outputLength / 2;

            int idxStart = inputOffset;

            for (int i = 0; i < outputHalfLen; i++)
            {
                // Bin i ends at the rounded-up position inputOffset + 2 * factor * (i + 1). With 7
                // inputs and 4 outputs the factor is 1.75, so the bins are [0, 4) and [4, 7). With
                // 10 and 4 the factor is 2.5 and the bins are [0, 5) and [5, 10).
                double doubIdxEnd = inputOffset + decimationFactor * 2 * (i + 1);

                double frac = doubIdxEnd - (int)doubIdxEnd;

                // A fraction under 1e-8 is treated as rounding error and dropped, so an end such
                // as 5.000000001 becomes 5 instead of 6 after Ceiling.
                if (frac > 0 && frac < 0.00000001)
                {
                    doubIdxEnd = (int)doubIdxEnd;
                }

                int idxEnd = (int)System.Math.Ceiling(doubIdxEnd);
                // Clamping keeps the last bin from reading past the input range.
                if (idxEnd > inputEnd)
                {
                    idxEnd = inputEnd;
                }
                // A bin with fewer than 2 samples ends the call with 0. By then earlier bins have
                // already been written to output, and decimationFactor is still set.
                if (idxEnd - idxStart < 2)
                {
                    return 0;
                }
                int idxMax = idxStart;
                int idxMin = idxStart;

                float max = input[idxMax];
                float min = input[idxMin];

                // else-if is enough: a value above the running maximum cannot also be below the
                // running minimum, since both start at the same sample.
                for (int j = idxStart + 1; j < idxEnd; j++)
                {
                    float temp = input[j];
                    if (max < temp)
                    {
                        max = temp;
                        idxMax = j;
                    }
                    else if (min > temp)
                    {
                        min = temp;
                        idxMin = j;
                    }
                }

                // The extreme found earlier is written first. When both indices stay at idxStart,
                // as with all values equal, the else branch writes the same value twice.
                if (idxMin < idxMax)
                {
                    output[outputOffset + 2 * i] = min;
                    output[outputOffset + 2 * i + 1] = max;
                }
                else
                {
                    output[outputOffset + 2 * i] = max;
                    output[outputOffset + 2 * i + 1] = min;
                }
                // The next bin starts where this one ended, so bins are contiguous and no sample
                // is read twice.
                idxStart = idxEnd;
            }

            return outputLength;
        }

        /// <summary>
        /// Native-memory form of the same algorithm, with extra rejections for disposed or null
        /// buffers and for zero lengths.
        /// </summary>
        public static unsafe int DecimateKeepMaxMin(NativeArray<float> input, int inputOffset, int inputLength, NativeArray<float> output, int outputOffset, int outputLength, out double decimationFactor)
        {
            decimationFactor = 0;

            if (input == null) return 0;
            if (output == null) return 0;
            if (input.IsDisposed || input.AsPointer() == null) return 0;
            if (output.IsDisposed || output.AsPointer() == null) return 0;
            // A zero inputLength returns here with decimationFactor still 0, rather than reaching
            // the copy path that would set it to 1.
            if (inputLength == 0 || input.Length == 0) return 0;
            if (0 > inputOffset || inputOffset >= input.Length) return 0;
            if (0 > outputOffset || outputOffset >= output.Length) return 0;
            if (0 > inputLength || inputOffset + inputLength > input.Length) return 0;
            if (0 > outputLength || outputOffset + outputLength > output.Length) return 0;

            if (inputLength <= outputLength)
            {
                decimationFactor = 1;
                NativeArray.CopyTo(input, output, inputOffset, outputOffset, inputLength);
                return inputLength;
            }

            if (outputLength < 2 || outputLength % 2 != 0)
            {
                return 0;
            }

            decimationFactor = ((double)inputLength) / outputLength;

            int inputEnd = inputOffset + inputLength;
            int outputHalfLen = outputLength / 2;

            int idxStart = inputOffset;

            for (int i = 0; i < outputHalfLen; i++)
            {
                double doubIdxEnd = inputOffset + decimationFactor * 2 * (i + 1);

                double frac = doubIdxEnd - (int)doubIdxEnd;

                if (frac > 0 && frac < 0.00000001)
                {
                    doubIdxEnd = (int)doubIdxEnd;
                }

                int idxEnd = (int)System.Math.Ceiling(doubIdxEnd);
                if (idxEnd > inputEnd)
                {
                    idxEnd = inputEnd;
                }
                if (idxEnd - idxStart < 2)
                {
                    return 0;
                }

                int idxMax = idxStart;
                int idxMin = idxStart;

                float* inputArray = input.AsPointer();
                float* outputArray = output.AsPointer();

                float max = inputArray[idxMax];
                float min = inputArray[idxMin];
                for (int j = idxStart + 1; j < idxEnd; j++)
                {
                    float temp = inputArray[j];
                    if (max < temp)
                    {
                        max = temp;
                        idxMax = j;
                    }
                    else if (min > temp)
                    {
                        min = temp;
                        idxMin = j;
                    }
                }

                if (idxMin < idxMax)
                {
                    outputArray[outputOffset + 2 * i] = min;
                    outputArray[outputOffset + 2 * i + 1] = max;
                }
                else
                {
                    outputArray[outputOffset + 2 * i] = max;
                    outputArray[outputOffset + 2 * i + 1] = min;
                }
                idxStart = idxEnd;
            }

            return outputLength;
        }

        /// <summary>
        /// Evaluates the line through (x1, y1) and (x2, y2) at queryX, extrapolating outside [x1,
        /// x2]: (0, 10) and (10, 30) at 2.5 give 15. Equal x1 and x2 divide by zero, giving
        /// infinity or NaN.
        /// </summary>
        public static double LinearInterpolation(double x1, double x2, double y1, double y2, double queryX)
        {
            double xDiff = x2 - x1;
            double yDiff = y2 - y1;

            double queryY = (queryX - x1) / xDiff * yDiff + y1;

            return queryY;
        }

        /// <summary>
        /// Same line with the spans passed directly, xRange = x2 - x1 and yRange = y2 - y1; a zero
        /// xRange gives infinity or NaN.
        /// </summary>
        public static double LinearInterpolation2(double x1, double xRange, double y1, double yRange, double queryX)
        {
            double queryY = (queryX - x1) / xRange * yRange + y1;
            return queryY;
        }

        /// <summary>
        /// Float form, computed in float.
        /// </summary>
        public static float LinearInterpolation(float x1, float x2, float y1, float y2, float queryX)
        {
            float xDiff = x2 - x1;
            float yDiff = y2 - y1;

            float queryY = (queryX - x1) / xDiff * yDiff + y1;
            return queryY;
        }

        /// <summary>
        /// Float form of LinearInterpolation2.
        /// </summary>
        public static float LinearInterpolation2(float x1, float xRange, float y1, float yRange, float queryX)
        {
            float queryY = (queryX - x1) / xRange * yRange + y1;
            return queryY;
        }
    }
}
