using System;

namespace Agilent.SA.Dsp
{

    /// <summary>
    /// This class provides services related to complex numbers.
    /// </summary>
    public class ComplexNumber
    {

        /// <summary>
        /// Gets the magnitude of given complex value.
        /// </summary>
        public static double GetMagnitude(Complex c)
        {
            // The magnitude is taken as sqrt(re² + im²) directly, with no rescaling. A component
            // above about 1e154 overflows to infinity when squared.
            return Math.Sqrt(MathUtilities.Square(c.Real) + MathUtilities.Square(c.Imaginary));
        }

        /// <summary>
        /// Gets the vector of magnitude from the given complex array.
        /// </summary>
        public static double[] GetMagnitude(Complex[] array)
        {
            double[] magnitudeArray = new double[array.Length];
            for (int i = 0; i < magnitudeArray.Length; i++)
            {
                magnitudeArray[i] = ComplexNumber.GetMagnitude(array[i]);
            }
            return magnitudeArray;
        }

        /// <summary>
        /// Gets the magnitude square of given complex value.
        /// </summary>
        public static double GetMagSquare(Complex c)
        {
            // Skips the square root, so for 3+4i this returns 25 where GetMagnitude returns 5. Use
            // it when comparing or summing power.
            return MathUtilities.Square(c.Real) + MathUtilities.Square(c.Imaginary);
        }

        /// <summary>
        /// Gets the vector of magnitude square from the given complex array.
        /// </summary>
        public static double[] GetMagSquare(Complex[] array)
        {
            double[] magnitudeArray = new double[array.Length];
            for (int i = 0; i < magnitudeArray.Length; i++)
            {
                magnitudeArray[i] = MathUtilities.Square(array[i].Real) + MathUtilities.Square(array[i].Imaginary);
            }
            return magnitudeArray;
        }

        /// <summary>
        /// Gets the vector of real part from the given complex array.
        /// </summary>
        public static double[] GetRealPart(Complex[] array)
        {
            double[] realPart = new double[array.Length];
            for (int i = 0; i < realPart.Length; i++)
            {
                realPart[i] = array[i].Real;
            }
            return realPart;
        }

        /// <summary>
        /// Gets the vector of imaginary part from the given complex array.
        /// </summary>
        public static double[] GetImagPart(Complex[] array)
        {
            double[] imgPart = new double[array.Length];
            for (int i = 0; i < imgPart.Length; i++)
            {
                imgPart[i] = array[i].Imaginary;
            }

            return imgPart;
        }


        /// <summary>
        /// Converts to the double array from the Complex array.
        /// </summary>
        public static double[] ConvComplexToDoubleArray(Complex[] array)
        {
            // Output is interleaved as I,Q: element i goes to slots 2i and 2i+1, so 3 complex
            // values give 6 doubles. This is the layout ConvDoubleToComplexArray and the I,Q
            // overloads in FourierTransform expect.
            double[] newArray = new double[array.Length * 2];
            for (int i = 0; i < array.Length; i++)
            {
                newArray[i * 2] = array[i].Real;
                newArray[i * 2 + 1] = array[i].Imaginary;
            }

            return newArray;
        }

        /// <summary>
        /// Converts to the complex array from the double array.
        /// </summary>
        /// <param name="iQArray">Double array containing I,Q interleaved.</param>
        /// <returns>Complex array</returns>
        public static Complex[] ConvDoubleToComplexArray(double[] iQArray)
        {
            if (iQArray.Length % 2 != 0)
            {
                throw new System.ArgumentException("Length must be an even number", "iQArray");
            }

            Complex[] newArray = new Complex[iQArray.Length / 2]; // Half the length of the double array
            for (int i = 0; i < newArray.Length; i++)
            {
                // Complex is assigned by field through the array element, which only works because
                // Complex is a value type stored in the array.
                newArray[i].Real = iQArray[i * 2];
                newArray[i].Imaginary = iQArray[i * 2 + 1];
            }

            return newArray;
        }

        /// <summary>
        /// Converts to the complex array from the double array.
        /// </summary>
        /// <param name="array">Complex array</param>
        /// <param name="iQArray">Double array containing I,Q interleaved.</param>
        public static void ConvDoubleToComplexArray(Complex[] array, double[] iQArray)
        {
            if (iQArray.Length % 2 != 0)
            {
                throw new System.ArgumentException("Length must be an even number", "iQArray");
            }

            // The target must be exactly half the double count, since the array is filled in place
            // and never resized. Both checks run before any element is written, so a rejected call
            // leaves array untouched.
            if (array.Length != iQArray.Length / 2)
            {
                throw new System.ArgumentException("length of array must be the half of the length of iQArray", "iQArray");
            }

            for (int i = 0; i < array.Length; i++)
            {
                array[i].Real = iQArray[i * 2];
                array[i].Imaginary = iQArray[i * 2 + 1];
            }

        }

    }
}
