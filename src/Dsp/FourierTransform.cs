using System;
using System.Runtime.InteropServices;
using Keysight.Ccl.Api.UI;

namespace Agilent.SA.Dsp
{

    /// <summary>
    /// This class gives functions related to Fourier transform.
    /// </summary>
    public class FourierTransform
    {

        /// <summary>
        /// Window type
        /// </summary>
        public enum WindowShape
        {
            /// <summary>
            /// Rectangular
            /// </summary>
            [ScpiName("UNIForm")]    // This is name required for a scpi command
            [GuiName("Uniform")]     // The name for GUI
            Rectangular = 0,

            /// <summary>
            /// Triangular
            /// </summary>
            Triangular = 1,

            /// <summary>
            /// Hann
            /// </summary>
            [ScpiName("HANNing")]
            [GuiName("Hanning")]
            Hann = 2,

            /// <summary>
            /// Hamming
            /// </summary>
            [ScpiName("HAMMing")]
            [GuiName("Hamming")]
            Hamming = 3,

            /// <summary>
            /// Blackman
            /// </summary>
            [ScpiName("BLACkman")]
            [GuiName("Blackman")]
            Blackman = 4,

            /// <summary>
            /// Blackman-Harris 3 term
            /// </summary>
            BlackmanHarris3 = 5,

            /// <summary>
            /// Blackman-Harris 4 term
            /// </summary>
            [ScpiName("BH4T")]
            [ScpiNameAlias("BH4TAP")]
            [GuiName("BlackmanHarris")]
            BlackmanHarris4 = 6,

            /// <summary>
            /// Gaussian top
            /// </summary>
            GausTop = 7,

            /// <summary>
            /// Flat-4
            /// </summary>
            Flat4 = 8,

            /// <summary>
            /// Flat top
            /// </summary>
            [ScpiName("FLATtop")]
            [GuiName("FlatTop")]
            FlatTop = 9,

            /// <summary>
            /// Flat-6
            /// </summary>
            Flat6 = 10,

            /// <summary>
            /// Flat-7
            /// </summary>
            Flat7 = 11,

            /// <summary>
            /// P50-1
            /// </summary>
            P501 = 12,

            /// <summary>
            /// P60-1
            /// </summary>
            P601 = 13,

            /// <summary>
            /// Kaiser-Bessel 70 dB
            /// </summary>
            [ScpiName("KB70")]          // Shortened version of KaiserBessel70(80,90,100,110,120)
            [GuiName("KaiserBessel70")]
            KaiserBessel_70 = 14,

            /// <summary>
            /// Kaiser-Bessel 80 dB
            /// </summary>
            KaiserBessel_80 = 15,

            /// <summary>
            /// Kaiser-Bessel 90 dB
            /// </summary>
            [ScpiName("KB90")]
            [GuiName("KaiserBessel90")]
            KaiserBessel_90 = 16,

            /// <summary>
            /// Kaiser-Bessel 100 dB
            /// </summary>
            KaiserBessel_100 = 17,

            /// <summary>
            /// Kaiser-Bessel 110 dB
            /// </summary>
            [ScpiName("KB110")]
            [GuiName("KaiserBessel110")]
            KaiserBessel_110 = 18,

            /// <summary>
            /// Kaiser-Bessel 120 dB
            /// </summary>
            KaiserBessel_120 = 19,

            /// <summary>
            /// Gaussian 60 dB
            /// </summary>
            Gaussian_60 = 20,

            /// <summary>
            /// Gaussian 70 dB
            /// </summary>
            [ScpiName("GAUSsian")]
            [GuiName("Gaussian")]
            Gaussian_70 = 21,

            /// <summary>
            /// Gaussian 80 dB
            /// </summary>
            Gaussian_80 = 22,

            /// <summary>
            /// Sinc
            /// </summary>
            Sinc = 23,

            /// <summary>
            /// Tukey, 25 % cosine tapering
            /// </summary>
            Tukey25 = 24,

        };

        public enum ZeroPadPosition
        {
            /// <summary>
            /// Ends
            /// </summary>
            Ends = 0,

            /// <summary>
            /// Left 
            /// </summary>
            Left = 1,

            /// <summary>
            /// Right
            /// </summary>
            Right = 2,

            /// <summary>
            /// Mid
            /// </summary>
            Mid = 3,

        };

        public enum ZeroPadScale
        {
            /// <summary>
            /// No scale
            /// </summary>
            NoScale = 0,

            /// <summary>
            /// OutInRatio
            /// </summary>
            OutInRatio = 1,


            /// <summary>
            /// SqrtOutIn
            /// </summary>
            SqrtOutIn = 2,

        };

        /// <summary>
        /// Bandwidth of each window type, normalized by the RBW.
        /// </summary>
        public static double[] WindowBw3dB = new double[]
          {  
                0.88589299,
                1.27566732,
                1.44058256,
                1.30298200,
                1.64368166,
                1.61882814,
                1.91546492,
                2.09492213,
                3.38641583,
                3.77073198,
                4.17247483,
                4.48344294,
                4.11994791,
                4.44574189,
                1.70932308,
                1.81024342,
                1.90492598,
                1.99442932,
                2.07954164,
                2.16086826,
                1.68229776,
                1.84091912,
                1.99654136,
                1.25148354,
                1.00741283
          };


        /// <summary>
        /// Gets the vector of window of given length calculated by the formula.
        /// </summary>
        /// <param name="winType">Window type ID</param>
        /// <param name="length">Length of the window</param>
        /// <returns>Vector of window value</returns>
        public static double[] CreateWindowVecotor(WindowShape winType, int length)
        {
            double[] array = new double[length];
            double theta = 0.0;
            // The step is π divided by floor(length/2), so theta reaches 2π about halfway along
            // the vector. For length 8 the step is π/4. A length of 0 or 1 divides by zero and
            // gives an infinite step.
            double delta = Math.PI / (Math.Floor((double)length / 2.0));
            for (int i = 0; i < length; i++)
            {
                // Only Hamming is computed. Every other shape leaves the array at 0.0.
                if (winType == WindowShape.Hamming)
                {
                    array[i] = 0.54 - 0.46 * Math.Cos(theta);
                }
                theta += delta;
            }
            return array;
        }

        /// <summary>
        /// Generates the vector of window of given length.
        /// </summary>
        /// <param name="winType">Window type.</param>
        /// <param name="length">Length of the window.</param>
        /// <returns>Window vector</returns>
        public static double[] CreateWindowVector(WindowShape winType, int length)
        {
            return CreateWindowVector((int)winType, length);
        }

        /// <summary>
        /// Generates the vecotr of window of given length.
        /// </summary>
        /// <param name="winType">Window type ID.</param>
        /// <param name="length">Length of the window.</param>
        /// <returns>Window vector.</returns>
        public static double[] CreateWindowVector(int winType, int length)
        {
            // Window IDs 0 through 24 match the WindowShape values and the entries of WindowBw3dB.
            if ((winType < 0) || (winType > 24))
            {
                throw new ArgumentException("Undefined window type.", "winType");
            }

            // Prepare and initialize the dummy input array with 1.0.
            double[] array = new double[length];

            for (int i = 0; i < array.Length; i++)
            {
                // Windowing an all-ones input returns the window coefficients themselves.
                array[i] = 1.0;
            }

            // Use Windowing method.
            return Windowing(array, false, winType, false, true);
        }

        /// <summary>
        /// Creates PSA Gaussian window.
        /// </summary>
        /// <param name="length">Output window length.</param>
        /// <param name="alpha">Gaussian distribution parameter alpha.</param>
        /// <param name="scale">Scaling factor. Usually the max chosen value among the set.</param>
        /// <param name="dftEven">Correct for DFT window</param>
        /// <returns>PSA Gaussian window</returns>
        public static double[] CreatePsaGaussWindowVector(int length, double alpha, double scale, bool dftEven)
        {

            double[] win = new double[length];
            // The Gaussian exponent grows by this step per sample away from the center. It is
            // scaled by 1/length, so the shape is the same whatever the length.
            double factor = alpha * Math.Sqrt(2) / win.Length;  // PSA Gaussian filter shape usually contact to RBW directly by this factor.
            int oddFlag = length % 2;
            // The flag named even is true when length is odd.
            bool even = (oddFlag == 1) ? true : false;
            // One center sample is placed at the peak when an odd length is not in DFT-even form,
            // or when an even length is. Otherwise the two middle samples sit half a step from the
            // center.
            bool correct = (even && (!dftEven) || ((!even) && dftEven)) ? true : false;

            double localFactor;
            int postID, preID;
            if (correct)  // Correct with one point. Must be set the scaling at the center.
            {
                // Corrected path: the center sample takes the full scale, and the fill starts one
                // step out on each side. With length 5 the center is index 2, and indices 1 and 3
                // get exp(-factor²).
                preID = (even) ? (length - 1) / 2 : length / 2;
                win[preID] = scale;
                postID = preID - 1;
                localFactor = factor; //Factor is changed.
            }
            else
            {
                // Uncorrected path: the first samples sit half a step from the center. With length
                // 4, indices 1 and 2 get exp(-(factor/2)²).
                preID = (even) ? (length - 1) / 2 : length / 2 - 1;
                postID = preID;
                localFactor = factor / 2.0; //Factor is changed.
            }
            double lastValue = 0.0;
            int symetricID = preID + 1;
            while (postID >= 0)
            {
                lastValue = scale * Math.Exp(-localFactor * localFactor);
                win[postID] = lastValue;
                // Mirrors each value to the right half. The bounds check covers the final step,
                // where the right side can run past the end.
                if (symetricID < length)
                {
                    win[symetricID] = lastValue;
                }
                postID--;
                symetricID++;
                localFactor += factor;
            }

            return win;
        }

        /// <summary>
        /// Windowing the given data array.
        /// The length of the given data array must be wider than the data array which you want to get window results.
        /// </summary>
        /// <param name="array">Data array to window process.</param>
        /// <param name="complex">IQ data or not</param>
        /// <param name="winType">Window type.</param>
        /// <param name="swap">Swap result or not.</param>
        /// <param name="fixedScale">Fixed scale or not.</param>
        /// <returns>Windowed data.</returns>
        public static double[] Windowing(double[] array, bool complex, int winType, bool swap, bool fixedScale)
        {
            if ((winType < 0) || (winType > 24))
            {
                throw new ArgumentException("Undefined window type.", "winType");
            }

            // Clone tha input vector.
            double[] windowing = (double[])array.Clone();
            int length = array.Length;

            // Prepare and register data.
            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            input.Delta = 1.0;
            // For I,Q data the point count is the number of complex pairs, while length is still
            // the full double count.
            input.Points = (complex) ? length / 2 : length;
            input.Complex = (complex) ? 1 : 0;

            double[] retArray;
            unsafe
            {
                fixed (double* ptr = windowing)
                {
                    input.Data = ptr;
                    // The data pointer is only valid inside this fixed block, so the result must
                    // be copied out before the block ends.
                    int dspErr = Agilent.SA.AppsDsp.Api.dspi_window2(ref input, winType, GetWindowingFlag(swap, fixedScale), input.Points);
                    if (dspErr < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.Windowing: Backus Dsp failed...");
                    }

                    // Interpret output.
                    retArray = new double[length];
                    // Copies from input.Data, not from windowing. The native routine may swap in
                    // its own buffer, and dsp_destroy below releases it.
                    Marshal.Copy(new IntPtr(input.Data), retArray, 0, retArray.Length);
                }
            }
            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                // Frees the native resources held by input. A failed call frees them before it throws.
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        /// <summary>
        /// Windows the given data array.
        /// </summary>
        /// <param name="array">Data array to window process.</param>
        /// <param name="complex">IQ data or not</param>
        /// <param name="winType">Window type.</param>
        /// <param name="swap">Swap result or not.</param>
        /// <param name="fixedScale">Fixed scale or not.</param>
        /// <returns>Windowed data.</returns>
        public static Complex[] Windowing(Complex[] array, bool complex, int winType, bool swap, bool fixedScale)
        {
            if ((winType < 0) || (winType > 24))
            {
                throw new ArgumentException("Undefined window type.", "winType");
            }

            // Clone tha input vector.
            Complex[] windowing = (Complex[])array.Clone();
            int length = array.Length;

            // Prepare and register data.
            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            input.Delta = 1.0;
            input.Points = length;
            input.Complex = 1;

            // Prepare and initialize the output array.
            Complex[] retArray = new Complex[length];

            unsafe
            {
                // The output buffer is pinned along with the input so that raw doubles can be
                // written into the Complex elements.
                fixed (Complex* inputPtr = windowing, outputPtr = retArray)
                {
                    input.Data = (double*)inputPtr;
                    int dspErr = Agilent.SA.AppsDsp.Api.dspi_window2(ref input, winType, GetWindowingFlag(swap, fixedScale), length);
                    if (dspErr < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.Windowing: Backus Dsp failed...");
                    }

                    // Copy data to the output array.
                    double* inputdPtr = input.Data;
                    double* outdPtr = (double*)outputPtr;
                    // Copies 2 doubles per Complex, real then imaginary. This relies on Complex
                    // being laid out as two consecutive doubles.
                    for (int pos = 0, dValueLength = retArray.Length * 2; pos < dValueLength; pos++)
                    {
                        *outdPtr++ = *inputdPtr++;
                    }
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }

            return retArray;
        }

        /// <summary>
        /// Gets the flag of Dsp windowing process.
        /// </summary>
        /// <param name="swap">SW</param>
        /// <param name="fixedScale">Valid of fixed scale</param>
        /// <returns></returns>
        private static int GetWindowingFlag(bool swap, bool fixedScale)
        {

            int retInt = 0;

            if (swap)  // Swap computation result.
            {
                // Exactly one of the swap bits, 0x10 or 0x20, is always set. The fixed-scale bit
                // 0x02 is added on top, so swap with fixed scale gives 0x12.
                retInt += 0b_0001_0000;
            }
            else
            {
                retInt += 0b_0010_0000;
            }

            if (fixedScale)
            {
                retInt += 0b_0000_0010;  // From "Fixed scale" window definitionsq
            }

            return retInt;
        }

        /// <summary>
        /// Gets the equivalent noise bandwidth(ENBW) value to normalized frequency. (Normalized by RBW)
        /// </summary>
        /// <param name="winType">Window type</param>
        /// <param name="length">Length of window vector</param>
        /// <returns>Range bandwidth normalized by RBW</returns>
        public static double GetWindowENBW(WindowShape winType, int length)
        {
            return GetWindowENBW((int)winType, length);
        }

        /// <summary>
        /// Gets the equivalent noise bandwidth(ENBW) value to normalized frequency. (Normalized by RBW)
        /// </summary>
        /// <param name="winType">Window type ID</param>
        /// <param name="length">Length of window vector</param>
        /// <returns>Range bandwidth normalized by RBW</returns>
        public static double GetWindowENBW(int winType, int length)
        {
            if ((winType < 0) || (winType > 24))
            {
                throw new ArgumentException("Undefined window type.", "winType");
            }

            double outENBW = 0;
            // The result is written into outENBW through ref. It stays 0 unless the call sets it.
            int dspErr = Agilent.SA.AppsDsp.Api.dsp_window_enbw(ref outENBW, winType, length);
            if (dspErr < 0)
            {
                throw new Exception("Dsp.GetWindowENBW: Backus Dsp failed...");
            }
            return outENBW;
        }

        /// <summary>
        /// Executes Fast Fourier Transform(FFT) for the given data.
        /// The given array must be Complex.
        /// </summary>
        /// <param name="array">Array of Complex</param>
        /// <param name="forward">True for forward FFT, False for inverse FFT</param>
        /// <returns>Fourier transformed data</returns>
        public static Complex[] FFT(Complex[] array, bool forward)
        {
            double startPoint;
            double stopPoint;
            return FFT(array, forward, 1.0, out startPoint, out stopPoint);
        }

        /// <summary>
        /// Executes Fast Fourier Transform(FFT) for the given data.
        /// The given array must be Complex.
        /// </summary>
        /// <param name="array">Array of Complex</param>
        /// <param name="forward">True for forward FFT, False for inverse FFT</param>
        /// <param name="unitInterval">Unit interval</param>
        /// <param name="startPoint">Start point of time axis</param>
        /// <param name="stopPoint">Stop point of time axis</param>
        /// <returns>Fourier transformed data</returns>
        public static Complex[] FFT(Complex[] array, bool forward, double unitInterval, out double startPoint, out double stopPoint)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "arry");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            int length = array.Length;
            Complex[] tempArray = (Complex[])array.Clone();

            input.Delta = unitInterval;       // Original data interval in seconds
            input.Points = length;
            input.Complex = 1;  // 1 = Complex data, 0 = Real data

            // We can calculate Nlog2N algorism for the limited sample points. (2n)
            int n = (int)Math.Ceiling(Math.Log(length, 2.0));
            int minPoints = (int)Math.Pow(2.0, n);

            int err = 0;
            Complex[] retArray = new Complex[length];
            int forwardFlag;
            if (forward)
            {
                // Note the inversion: 0 selects the forward transform and 1 the inverse.
                forwardFlag = 0;
            }
            else
            {
                forwardFlag = 1;
            }

            unsafe
            {
                fixed (Complex* inputPtr = tempArray, outputPtr = retArray)
                {
                    input.Data = (double*)inputPtr;

                    // The radix-2 FFT is used only when length is already a power of two. Any
                    // other length uses the general DFT, and no padding is done.
                    if (length == minPoints)
                    {
                        err = Agilent.SA.AppsDsp.Api.dspi_fft(ref input, forwardFlag);
                    }
                    else
                    {
                        err = Agilent.SA.AppsDsp.Api.dspi_dft(ref input, forwardFlag);
                    }
                    if (err < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.FFT: Backus Dsp failed...");
                    }

                    // Calculate x-axis range of output data.
                    startPoint = 0.0;
                    // The frequency axis spans 0 up to the sample rate, 1/unitInterval. With 1 µs
                    // samples, stopPoint is 1e6. A unitInterval of 0 gives infinity.
                    stopPoint = 1.0 / unitInterval;

                    // Copy double array to complex array.
                    double* inputdPtr = input.Data;
                    double* outdPtr = (double*)outputPtr;
                    for (int pos = length * 2, index = 0; index < pos; index++)
                    {
                        *outdPtr++ = *inputdPtr++;
                    }
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        /// <summary>
        /// Executes Fast Fourier Transform(FFT) for the given data.
        /// The given array must contain I and Q interleaved.
        /// </summary>
        /// <param name="iQArray">Double array erepresnt complex interleaved I,Q</param>
        /// <param name="forward">True for forward FFT, False for inverse FFT</param>
        /// <returns>FFT transformed data</returns>
        public static double[] FFT(double[] iQArray, bool forward)
        {
            double startPoint;
            double stopPoint;
            return FFT(iQArray, forward, 1.0, out startPoint, out stopPoint);
        }

        /// <summary>
        /// Executes Fast Fourier Transform(FFT) for the given data.
        /// The given array must contain I and Q interleaved.
        /// </summary>
        /// <param name="iQArray">Double array erepresnt complex interleaved I,Q</param>
        /// <param name="forward">True for forward FFT, False for inverse FFT</param>
        /// <param name="unitInterval">Unit interval</param>
        /// <param name="startPoint">Start point of time axis</param>
        /// <param name="stopPoint">Stop point of time axis</param>
        /// <returns>FFT transformed data</returns>
        public static double[] FFT(double[] iQArray, bool forward, double unitInterval, out double startPoint, out double stopPoint)
        {
            if (iQArray == null)
            {
                throw new ArgumentNullException("array");
            }

            if (iQArray.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "arry");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            // The count of I,Q pairs. An odd input length drops the last double.
            int length = iQArray.Length / 2;
            double[] tempArray = (double[])iQArray.Clone();

            input.Delta = unitInterval;       // Original data interval in seconds
            input.Points = length;
            input.Complex = 1;  // 1 = Complex data, 0 = Real data

            // We can calculate Nlog2N algorism for the limited sample points. (2n)
            int n = (int)Math.Ceiling(Math.Log(length, 2.0));
            int minPoints = (int)Math.Pow(2.0, n);


            int err = 0;
            int forwardFlag;
            if (forward)
            {
                forwardFlag = 0;
            }
            else
            {
                forwardFlag = 1;
            }

            // Prepare and initialize the output array.
            double[] retArray = null;

            unsafe
            {
                fixed (double* inputPtr = tempArray)
                {
                    input.Data = inputPtr;

                    if (length == minPoints)
                    {
                        err = Agilent.SA.AppsDsp.Api.dspi_fft(ref input, forwardFlag);
                    }
                    else
                    {
                        err = Agilent.SA.AppsDsp.Api.dspi_dft(ref input, forwardFlag);
                    }
                    if (err < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.FFT: Backus Dsp failed...");
                    }

                    // Calculate x-axis range of output data.
                    startPoint = 0.0;
                    stopPoint = 1.0 / unitInterval;

                    // Interpret output
                    retArray = new double[input.Points * 2];
                    Marshal.Copy(new IntPtr(input.Data), retArray, 0, retArray.Length);
                }
            }
            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        /// <summary>
        /// Executes Real Fast Fourier Transform(RFFT) for the given data.
        /// The given array is double type and the returned array is Complex.
        /// </summary>
        /// <param name="array">Double array of real number</param>
        /// <returns>RFFT transformed data</returns>
        public static Complex[] RFFT(double[] array)
        {
            double startPoint;
            double stopPoint;
            return RFFT(array, 1.0, out startPoint, out stopPoint);
        }

        /// <summary>
        /// Executes Real Fast Fourier Transform(RFFT) for the given data.
        /// The given array is double type and the returned array is Complex.
        /// </summary>
        /// <param name="array">Double array of real number</param>
        /// <param name="unitInterval">Unit interval</param>
        /// <param name="startPoint">Start point of time axis</param>
        /// <param name="stopPoint">Stop point of time axis</param>
        /// <returns>RFFT transformed data</returns>
        public static Complex[] RFFT(double[] array, double unitInterval, out double startPoint, out double stopPoint)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "arry");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            int length = array.Length;
            double[] tempArray = (double[])array.Clone();

            // Delta is fixed at 1.0 here, while unitInterval is used only to compute stopPoint.
            input.Delta = 1.0;       // Original data interval in seconds
            input.Points = length;
            input.Complex = 0;  // 1 = Complex data, 0 = Real data

            // We can calculate Nlog2N algorism for the limited sample points. (2n)
            int n = (int)Math.Ceiling(Math.Log(length, 2.0));
            int minPoints = (int)Math.Pow(2.0, n);


            Complex[] retArray;

            unsafe
            {
                fixed (double* inputPtr = tempArray)
                {
                    input.Data = inputPtr;

                    if (length == minPoints)
                    {
                        if (Agilent.SA.AppsDsp.Api.dspi_rfft(ref input) < 0)
                        {
                            Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                            throw new Exception("Dsp.RFFT: Backus Dsp failed...");
                        }
                    }
                    else
                    {
                        if (Agilent.SA.AppsDsp.Api.dspi_rdft(ref input) < 0)
                        {
                            Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                            throw new Exception("Dsp.RFFT: Backus Dsp failed...");
                        }
                    }
                    // Rebuilds the packed output of the real transform into complex bins. Points
                    // afterwards gives the number of complex values to read.
                    if (Agilent.SA.AppsDsp.Api.dspi_orecon(ref input, false) < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.RFFT: Backus Dsp failed...");
                    }

                    // Calculate x-axis range of output data.
                    startPoint = 0.0;
                    stopPoint = 1.0 / unitInterval;

                    // Convert 
                    retArray = new Complex[input.Points];  // Half of after Dspi_Orecon.
                    for (int i = 0; i < retArray.Length; i++)
                    {
                        // Reads straight from the native buffer, so it must run before
                        // dsp_destroy.
                        retArray[i].Real = input.Data[2 * i];
                        retArray[i].Imaginary = input.Data[2 * i + 1];
                    }
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }

            return retArray;
        }

        /// <summary>
        /// Scales up/down the complex array by the given scaling factor.
        /// </summary>
        /// <param name="array">Complex array</param>
        /// <param name="scale">Scaling factor</param>
        /// <returns></returns>
        public static Complex[] Scaling(Complex[] array, double scale)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "arry");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            Complex[] temp = (Complex[])array.Clone();

            input.Delta = 1.0;
            input.Points = temp.Length;
            input.Complex = 1;

            // Prepare and initialize the output array.
            Complex[] retArray = new Complex[temp.Length];


            unsafe
            {
                fixed (Complex* aPtr = temp, outPtr = retArray)
                {
                    input.Data = (double*)aPtr;

                    if (Agilent.SA.AppsDsp.Api.dspi_scale(ref input, scale) < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.Scaling: Backus Dsp failed...");
                    }

                    // Copy double array to complex array.
                    double* indPtr = input.Data;
                    double* outdPtr = (double*)outPtr;
                    for (int pos = retArray.Length * 2, index = 0; index < pos; index++)
                    {
                        *outdPtr++ = *indPtr++;
                    }
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        /// <summary>
        /// Scales up/down the double array by the given scaling factor.
        /// </summary>
        /// <param name="array">Double array</param>
        /// <param name="scale">Scaling factor</param>
        /// <returns>Scaled data</returns>
        public static double[] Scaling(double[] array, double scale)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "arry");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            double[] tempArray = (double[])array.Clone();

            input.Delta = 1.0;
            // The doubles are treated as I,Q pairs, and with an odd length the last value is not
            // scaled or returned.
            input.Points = tempArray.Length / 2;
            input.Complex = 1;

            // Prepare and initialize the output array.
            double[] retArray;

            unsafe
            {
                fixed (double* aPtr = tempArray)
                {
                    input.Data = aPtr;

                    if (Agilent.SA.AppsDsp.Api.dspi_scale(ref input, scale) < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.Scaling: Backus Dsp failed...");
                    }

                    // Interpret output.
                    retArray = new double[input.Points * 2];
                    Marshal.Copy(new IntPtr(input.Data), retArray, 0, retArray.Length);
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }

            return retArray;
        }

        /// <summary>
        /// Swaps first and last halves of the given Complex array.
        /// Same as the Matlab's fftshift function.
        /// </summary>
        /// <param name="array">Complex array</param>
        /// <returns>Swapped data.</returns>
        public static Complex[] SwapHalves(Complex[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "arry");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            Complex[] tempArray = (Complex[])array.Clone();

            input.Delta = 1.0;
            input.Points = tempArray.Length;
            input.Complex = 1;

            // Prepare and initialize the output array.
            Complex[] retArray = new Complex[tempArray.Length];
            unsafe
            {
                fixed (Complex* aPtr = tempArray, outPtr = retArray)
                {
                    input.Data = (double*)aPtr;

                    if (Agilent.SA.AppsDsp.Api.dspi_swap_halves(ref input) < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.SwapHalves: Backus Dsp failed...");
                    }

                    // Copy double array to complex array.
                    double* indPtr = input.Data;
                    double* outdPtr = (double*)outPtr;
                    for (int pos = retArray.Length * 2, index = 0; index < pos; index++)
                    {
                        *outdPtr++ = *indPtr++;
                    }
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        /// <summary>
        /// Swaps the first and last halves of the given array.
        /// Same as the Matlab's field swap function.
        /// </summary>
        /// <param name="iQArray">double array</param>
        /// <returns>Swapped data</returns>
        public static double[] SwapHalves(double[] iQArray)
        {
            if (iQArray == null)
            {
                throw new ArgumentNullException("array");
            }

            if (iQArray.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "arry");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            double[] tempArray = (double[])iQArray.Clone();

            input.Delta = 1.0;
            input.Points = tempArray.Length / 2;
            input.Complex = 1;  // 1 = Complex data, 0 = Real data

            // Prepare and initialize the output array.
            double[] retArray;

            unsafe
            {
                fixed (double* aPtr = tempArray)
                {
                    input.Data = aPtr;

                    if (Agilent.SA.AppsDsp.Api.dspi_swap_halves(ref input) < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.SwapHalves: Backus Dsp failed...");
                    }

                    // Interpret output.
                    retArray = new double[input.Points * 2];
                    Marshal.Copy(new IntPtr(input.Data), retArray, 0, retArray.Length);
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        /// <summary>
        /// Sets zeros to ends of the given complex array.
        /// </summary>
        /// <param name="array">Complex array</param>
        /// <param name="newLength">New Length</param>
        /// <param name="pos">Ends</param>
        /// <param name="scale">Scale</param>
        /// <returns>Zero padded array</returns>
        public static Complex[] ZeroPadding(Complex[] array, int newLength, ZeroPadPosition pos, ZeroPadScale scale)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "arry");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            Complex[] tempArray = (Complex[])array.Clone();

            input.Delta = 1.0;
            input.Points = tempArray.Length;
            input.Complex = 1;

            // Prepare and initialize the output array.
            Complex[] retArray = new Complex[newLength];

            unsafe
            {
                fixed (Complex* aPtr = tempArray, outPtr = retArray)
                {
                    input.Data = (double*)aPtr;

                    if (Agilent.SA.AppsDsp.Api.dspi_zpad2(ref input, newLength, GetZeroPaddingFlas(pos, scale)) < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.ZeroPadding: Backus Dsp failed...");
                    }

                    // Copy double array to complex array.
                    double* indPtr = input.Data;
                    double* outdPtr = (double*)outPtr;
                    for (int index = 0, newDValueLength = newLength * 2; index < newDValueLength; index++)
                    {
                        *outdPtr++ = *indPtr++;
                    }
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        /// <summary>
        /// Sets zeros to ends of the given double array.
        /// </summary>
        /// <param name="iQArray">I,Q interleaved array</param>
        /// <param name="newLength">New length</param>
        /// <param name="pos">Ends</param>
        /// <param name="scale">Scale</param>
        /// <returns>Zero padded array</returns>
        public static double[] ZeroPadding(double[] iQArray, int newLength, ZeroPadPosition pos, ZeroPadScale scale)
        {
            if (iQArray == null)
            {
                throw new ArgumentNullException("array");
            }

            if (iQArray.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "arry");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            double[] tempArray = (double[])iQArray.Clone();

            input.Delta = 1.0;
            input.Points = tempArray.Length / 2;
            input.Complex = 1;  // 1 = Complex data, 0 = Real data

            // Prepare and initialize the output array.
            double[] retArray;

            unsafe
            {
                fixed (double* aPtr = tempArray)
                {
                    input.Data = aPtr;

                    if (Agilent.SA.AppsDsp.Api.dspi_zpad2(ref input, newLength, GetZeroPaddingFlas(pos, scale)) < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.ZeroPadding: Backus Dsp failed...");
                    }

                    // Interpret output.
                    retArray = new double[newLength * 2];
                    Marshal.Copy(new IntPtr(input.Data), retArray, 0, retArray.Length);
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        private static int GetZeroPaddingFlas(ZeroPadPosition pos, ZeroPadScale scale)
        {
            int retInt = 0;

            switch (pos)
            {
                // Position sets bits 8 and 9: Ends 0x100, Left 0x200, Mid 0x300, and Right adds
                // nothing. Scale sets bits 0 and 1: NoScale 0x2, SqrtOutIn 0x1, and OutInRatio
                // adds nothing. So Mid with NoScale gives 0x302.
                case ZeroPadPosition.Ends:
                    retInt += 0b_0001_0000_0000;
                    break;

                case ZeroPadPosition.Left:
                    retInt += 0b_0010_0000_0000;
                    break;

                case ZeroPadPosition.Mid:
                    retInt += 0b_0011_0000_0000;
                    break;

                case ZeroPadPosition.Right:
                    // This is default.
                    break;
            }

            switch (scale)
            {
                case ZeroPadScale.NoScale:
                    retInt += 0b_0010;
                    break;

                case ZeroPadScale.OutInRatio:
                    // This is default.
                    break;

                case ZeroPadScale.SqrtOutIn:
                    retInt += 0b_0001;
                    break;
            }
            return retInt;
        }

        /// <summary>
        /// Converts to phase from the given array.
        /// </summary>
        /// <param name="array">double array composed with I,Q interleaved.</param>
        /// <returns>Phase values.</returns>
        public static double[] Phase(double[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "array");
            }

            // Each phase value needs a whole I,Q pair.
            if (array.Length % 2 == 1)
            {
                throw new ArgumentException("Input vector length must be even number!", "array");
            }

            double[] tempArray = (double[])array.Clone();
            int length = array.Length;

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            input.Delta = 1.0;
            input.Points = length / 2;
            input.Complex = 1;

            double[] retArray;

            unsafe
            {
                fixed (double* aPtr = tempArray)
                {
                    input.Data = aPtr;
                    int dspErr = Agilent.SA.AppsDsp.Api.dspi_phase(ref input);
                    if (dspErr < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.Phase: Backus Dsp failed...");
                    }
                    else
                    {
                        // One phase value per I,Q pair.
                        retArray = new double[length / 2];
                        Marshal.Copy(new IntPtr(input.Data), retArray, 0, retArray.Length);
                    }
                }
            }
            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        /// <summary>
        /// Converts to phase from the given array.
        /// </summary>
        /// <param name="array">Complex array.</param>
        /// <returns>Phase values.</returns>
        public static double[] Phase(Complex[] array)
        {
            // A null array throws NullReferenceException here instead of the ArgumentNullException
            // thrown by the double[] overload.
            double[] newArray = ComplexNumber.ConvComplexToDoubleArray(array); // Converts to the double array from the Complex array.
            return FourierTransform.Phase(newArray);
        }

        /// <summary>
        /// Unwraps continuous phase of the wrapped data simply.
        /// </summary>
        /// <param name="array">Data array (real)</param>
        /// <returns>Unwrapped data</returns>
        public static double[] Unwrap(double[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "array");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            double[] tempArray = (double[])array.Clone();

            input.Delta = 1.0;
            input.Points = tempArray.Length;
            // Phase values are real, so Points counts every element.
            input.Complex = 0;

            double[] retArray;

            unsafe
            {
                fixed (double* aPtr = tempArray)
                {
                    input.Data = aPtr;

                    if (Agilent.SA.AppsDsp.Api.dspi_unwrap(ref input) < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.Unwrap: Backus Dsp failed...");
                    }

                    // Conver to double [] from double*
                    retArray = new double[input.Points];
                    Marshal.Copy(new IntPtr(input.Data), retArray, 0, retArray.Length);
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

        /// <summary>
        /// Unwraps continuous phase of the wrapped data with windowing.
        /// </summary>
        /// <param name="array">Data array (real)</param>
        /// <returns>Unwrapped data</returns>
        public static double[] Unwrap(double[] array, int winLen)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                throw new ArgumentException("Input parameter is empty!", "array");
            }

            Agilent.SA.AppsDsp.Types.DspInput input = new Agilent.SA.AppsDsp.Types.DspInput();
            double[] tempArray = (double[])array.Clone();

            input.Delta = 1.0;
            input.Points = tempArray.Length;
            input.Complex = 0;

            double[] retArray;

            unsafe
            {
                fixed (double* aPtr = tempArray)
                {
                    input.Data = aPtr;

                    if (Agilent.SA.AppsDsp.Api.dspi_unwrap_wnd(ref input, winLen) < 0)
                    {
                        Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
                        throw new Exception("Dsp.Unwrap: Backus Dsp failed...");
                    }

                    // Conver to double *
                    retArray = new double[input.Points];
                    Marshal.Copy(new IntPtr(input.Data), retArray, 0, retArray.Length);
                }
            }

            // Release memory required for Dsp.
            unsafe  // for PXI
            {
                Agilent.SA.AppsDsp.Api.dsp_destroy(ref input);
            }
            return retArray;
        }

    }

}
