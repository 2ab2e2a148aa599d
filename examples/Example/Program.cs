using System;
using Agilent.SA.Dsp;

// A 64-point complex tone of amplitude 1 at bin 5, windowed with FlatTop (not fixed scale, so the
// tone keeps its amplitude) and transformed; the peak bin gives the tone's frequency and amplitude.
const int points = 64;
Complex[] tone = new Complex[points];
for (int n = 0; n < points; n++)
{
    tone[n].Real = Math.Cos(2 * Math.PI * 5 * n / points);
    tone[n].Imaginary = Math.Sin(2 * Math.PI * 5 * n / points);
}

Complex[] windowed = FourierTransform.Windowing(tone, true, (int)FourierTransform.WindowShape.FlatTop, false, false);
double[] magnitude = ComplexNumber.GetMagnitude(FourierTransform.FFT(windowed, true));
int peak = MathUtilities.MaxIndex(magnitude);

Console.WriteLine("peak bin: " + peak);
Console.WriteLine("amplitude: " + (magnitude[peak] / points).ToString("F4"));
Console.WriteLine("FlatTop ENBW: " + FourierTransform.GetWindowENBW(FourierTransform.WindowShape.FlatTop, points).ToString("F4") + " bins");
