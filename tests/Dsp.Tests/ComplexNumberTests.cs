/*
 * Checks ComplexNumber's magnitude and part accessors on single values and on arrays, and its
 * conversions between Complex arrays and interleaved I,Q doubles. Values are built with
 * FourierTransformTests.C, reached through the static using.
 */
using System;
using Xunit;
using static Agilent.SA.Dsp.Tests.FourierTransformTests;

namespace Agilent.SA.Dsp.Tests
{
    public class ComplexNumberTests
    {
        [Fact]
        public void MagnitudesOfValuesAndArrays()
        {
            // A 3-4-5 triangle gives magnitude 5 and squared magnitude 25, whatever the signs of
            // the parts.
            Assert.Equal(5.0, ComplexNumber.GetMagnitude(C(3, -4)));
            Assert.Equal(25.0, ComplexNumber.GetMagSquare(C(-3, 4)));
            Assert.Equal(new[] { 5.0, 1.0 }, ComplexNumber.GetMagnitude(new[] { C(3, 4), C(0, -1) }));
            Assert.Equal(new[] { 25.0, 1.0 }, ComplexNumber.GetMagSquare(new[] { C(3, 4), C(0, -1) }));
        }

        [Fact]
        public void PartsAndInterleavedIQLayout()
        {
            Complex[] values = { C(1, 2), C(3, 4) };
            Assert.Equal(new[] { 1.0, 3.0 }, ComplexNumber.GetRealPart(values));
            Assert.Equal(new[] { 2.0, 4.0 }, ComplexNumber.GetImagPart(values));
            // Each Complex becomes its real part followed by its imaginary part, so {1+2i, 3+4i}
            // flattens to 1,2,3,4, and both conversions back must restore the same pairs.
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, ComplexNumber.ConvComplexToDoubleArray(values));
            Assert.Equal(values, ComplexNumber.ConvDoubleToComplexArray(new[] { 1.0, 2.0, 3.0, 4.0 }));
            Complex[] target = new Complex[2];
            ComplexNumber.ConvDoubleToComplexArray(target, new[] { 1.0, 2.0, 3.0, 4.0 });
            Assert.Equal(values, target);
        }

        [Fact]
        public void IQConversionRefusesOddLengthAndWrongTarget()
        {
            Assert.Throws<ArgumentException>(() => ComplexNumber.ConvDoubleToComplexArray(new[] { 1.0, 2.0, 3.0 }));
            // Three doubles cannot form I,Q pairs, and four doubles make two pairs that do not fit
            // a one-element target. target[0] still holding 9+9i shows that a refused conversion
            // writes nothing.
            Complex[] target = { C(9, 9) };
            Assert.Throws<ArgumentException>(() => ComplexNumber.ConvDoubleToComplexArray(target, new[] { 1.0, 2.0, 3.0 }));
            Assert.Throws<ArgumentException>(() => ComplexNumber.ConvDoubleToComplexArray(target, new[] { 1.0, 2.0, 3.0, 4.0 }));
            Assert.Equal(C(9, 9), target[0]);
        }
    }
}
