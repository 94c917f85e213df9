/*
 * Runs SampleProcessing.ProcessSamples directly on TestCast data and checks the binned outputs.
 * The tests cover the bin centres, how the down and up casts are blended into one profile, and
 * that missing conductivity is filled. They also check that a recording ending right after its
 * deepest sample still keeps the bottom bin. Process asserts that the call succeeds and hands back
 * only the outputs the tests use.
 */
using System.Linq;
using Talrarel.Globals.Processing;
using Xunit;

namespace Talrarel.Tests
{
    public class SampleProcessingTests
    {
        private static void Process(TestCast cast, out double[] downTemperature, out double[] upTemperature,
                                    out double[] conductivity, out double[] temperature, out double[] pressure)
        {
            double[] dc, dp, uc, up;
            Assert.True(SampleProcessing.ProcessSamples(45, 0, TestCast.SamplesPerSecond, cast.SampleNumbers, cast.Conductivity, cast.Temperature,
                                                        cast.Pressure, cast.HousingTemperature, out dc, out downTemperature, out dp, out uc,
                                                        out upTemperature, out up, out conductivity, out temperature, out pressure));
        }

        [Fact]
        public void BinCentresStepByBinSizeAndEndAtTheDeepestPressure()
        {
            double[] dt, ut, c, t, pressure;
            Process(new TestCast(3, 0), out dt, out ut, out c, out t, out pressure);

            // Rounding to 6 places absorbs the floating-point error of summed 0.15 steps. Centres
            // run 0.15 + 0.3k up to 2.85, then the deepest pressure, 3.0, forms its own last bin.
            Assert.Equal(new[] { 0.15, 0.45, 0.75, 1.05, 1.35, 1.65, 1.95, 2.25, 2.55, 2.85, 3.0 }, pressure.Select(p => System.Math.Round(p, 6)));
        }

        [Fact]
        public void BlendedProfileFollowsUpCastAtTopAndDownCastAtBottom()
        {
            double[] downTemperature, upTemperature, c, temperature, p;
            // A 0.5 degree up-cast offset separates the two casts by more than the 3-place
            // tolerance. The 9-place equalities then show which cast the blend follows at each
            // end.
            Process(new TestCast(3.15, 0.5), out downTemperature, out upTemperature, out c, out temperature, out p);

            int last = temperature.Length - 1;
            Assert.NotEqual(downTemperature[0], upTemperature[0], 3);
            Assert.Equal(upTemperature[0], temperature[0], 9);
            Assert.NotEqual(downTemperature[last], upTemperature[last], 3);
            Assert.Equal(downTemperature[last], temperature[last], 9);
        }

        [Fact]
        public void MissingConductivityTakesItsNeighboursValue()
        {
            var cast = new TestCast(3, 0);
            // Sample 21 is at 0.9 dbar on the way down, sample 40 at 2.5 dbar on the way up.
            cast.Conductivity[20] = double.NaN;
            cast.Conductivity[39] = double.NaN;
            double[] dt, ut, conductivity, t, p;
            Process(cast, out dt, out ut, out conductivity, out t, out p);

            Assert.DoesNotContain(conductivity, double.IsNaN);
        }

        [Fact]
        public void CastWhoseRecordingEndsRightAfterTheDeepestSample()
        {
            // Down to 3 dbar in samples 16 to 35, then one sample back at the surface, so the
            // deepest sample is the second to last.
            var cast = new TestCast(3, 0);
            System.Array.Resize(ref cast.SampleNumbers, 36);
            System.Array.Resize(ref cast.Conductivity, 36);
            System.Array.Resize(ref cast.Temperature, 36);
            System.Array.Resize(ref cast.Pressure, 36);
            System.Array.Resize(ref cast.HousingTemperature, 36);
            // Index 35 would have been the first up-cast sample; it is overwritten with the first
            // sample's surface readings, so index 34, at 3.0 dbar, is the deepest.
            cast.SampleNumbers[35] = 36;
            cast.Conductivity[35] = cast.Conductivity[0];
            cast.Temperature[35] = cast.Temperature[0];
            cast.Pressure[35] = cast.Pressure[0];
            cast.HousingTemperature[35] = 20;
            double[] dt, ut, conductivity, t, pressure;
            Process(cast, out dt, out ut, out conductivity, out t, out pressure);

            Assert.Equal(3.0, pressure[pressure.Length - 1], 6);
        }
    }
}
