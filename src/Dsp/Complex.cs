namespace Agilent.SA.Dsp
{

    /// <summary>
    /// Complex value laid out as two consecutive doubles, real part first, so that a Complex
    /// array can be read as I,Q interleaved doubles.
    /// </summary>
    public struct Complex
    {
        /// <summary>
        /// Real part (I).
        /// </summary>
        public double Real;

        /// <summary>
        /// Imaginary part (Q).
        /// </summary>
        public double Imaginary;
    }
}
