/*
 * Cleans a conductivity series in two passes: a sliding-window outlier replacement, then filling
 * of shallow or NaN samples from a neighbouring sample. The window pass compares raw values with
 * the mean and population standard deviation of the raw values around them. The fill pass works
 * outward from the deepest sample, so each filled value comes from the neighbour nearer to that
 * sample. The result is a new array, and the input is left unchanged.
 */
using System;

namespace Talrarel.Globals.Processing
{
    internal static class FilterCtdData
    {
        public static MatlabArray<double> PerformCalculation(MatlabArray<double> Conductivity, MatlabArray<double> CorrectedPressure, double MinimumDepth, int MaximumDepthSample)
        {
            //ctdprocessing2_short.m line 117
            // Filter conductivity reversals
            var NumberOfSamples = CorrectedPressure.Length;
            var FilteredConductivity = Conductivity.Clone();
            const int WindowSize = 5;
            const int WindowSizeSigmaMultiplier = 3;
            for (int j = 1; j <= NumberOfSamples; j++)
            {
                int m1;

                //window boundaries for stdv and mean calculations
                if (j < (int)System.Math.Round(((double)WindowSize / 2), MidpointRounding.AwayFromZero) + 1)
                {
                    m1 = 1;
                }
                else
                {
                    m1 = (int)System.Math.Round(j - ((double)WindowSize / 2), MidpointRounding.AwayFromZero);
                }
                int m2;
                if (j > (int)System.Math.Round(NumberOfSamples - ((double)WindowSize / 2), MidpointRounding.AwayFromZero) - 1)
                {
                    m2 = NumberOfSamples;
                }
                else
                {
                    m2 = (int)System.Math.Round(j + ((double)WindowSize / 2), MidpointRounding.AwayFromZero);
                }

                double cond_mean = 0;
                int i;

                for (i = m1; i <= m2; i++)
                    cond_mean = cond_mean + Conductivity[i];
                cond_mean = cond_mean / (m2 - m1 + 1);

                double cond_var = 0;
                for (int k = m1; k <= m2; k++)
                    cond_var = cond_var + System.Math.Pow((Conductivity[k] - cond_mean), 2);
                // Population standard deviation of the raw values in the window.
                cond_var = System.Math.Sqrt(cond_var / (m2 - m1 + 1));

                //Go through samples in window
                for (int k = m1; k <= m2; k++)
                {
                    // A raw sample more than three standard deviations from its window mean is
                    // replaced by that mean. Overlapping windows can rewrite the same sample, and
                    // the last window that flags it decides the value.
                    if (System.Math.Abs(Conductivity[k] - cond_mean) > cond_var * WindowSizeSigmaMultiplier)
                        FilteredConductivity[k] = cond_mean;
                }
            }

            //low pass filter
            for (int j = MaximumDepthSample - 1; j >= 1; j--)
            {
                // Working back from the deepest sample, a sample that is shallower than
                // MinimumDepth or has NaN conductivity copies the already-filled value of the next
                // sample toward the deepest one. A run of such samples therefore all take the
                // first good value.
                if (CorrectedPressure[j] < MinimumDepth || Double.IsNaN(Conductivity[j]))
                {
                    FilteredConductivity[j] = FilteredConductivity[j + 1];
                }
            }

            for (int j = MaximumDepthSample; j <= NumberOfSamples; j++)
            {
                // From the deepest sample onward, flagged samples copy the previous sample
                // instead.
                if (CorrectedPressure[j] < MinimumDepth || Double.IsNaN(Conductivity[j]))
                {
                    FilteredConductivity[j] = FilteredConductivity[j - 1];
                }
            }

            return FilteredConductivity;
        }
    }
}
