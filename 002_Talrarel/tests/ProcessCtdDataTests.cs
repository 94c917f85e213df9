/*
 * Calls the exported entry point the way a native host would and checks its results against the
 * managed steps it combines. SampleProcessing supplies the binned conductivity, temperature and
 * pressure, and GetSal78 and GetSvelInMetersPerSecond are applied per bin. Run fixes latitude 45
 * and altitude 0, and allocates the five outputs in the order depth, sound speed, conductivity,
 * temperature, salinity.
 */
using Talrarel.CtdProcessing;
using Talrarel.Globals.Math;
using Talrarel.Globals.Processing;
using Xunit;

namespace Talrarel.Tests
{
    public class ProcessCtdDataTests
    {
        private static int Run(TestCast cast, int allocatedBins, out int bins, out double[][] outputs)
        {
            outputs = new double[5][];
            for (int i = 0; i < 5; i++)
            {
                outputs[i] = new double[allocatedBins];
            }
            return UnmanagedExports.ProcessCtdData(cast.SampleNumbers.Length, allocatedBins, 45, 0, TestCast.SamplesPerSecond,
                                                   cast.SampleNumbers, cast.Conductivity, cast.Temperature, cast.Pressure, cast.HousingTemperature,
                                                   out bins, outputs[0], outputs[1], outputs[2], outputs[3], outputs[4]);
        }

        [Fact]
        public void ProcessesACastIntoBinsWithDepthSoundSpeedAndSalinity()
        {
            var cast = new TestCast(3, 0);
            int bins;
            double[][] outputs;

            Assert.Equal(0, Run(cast, 20, out bins, out outputs));

            // 3 dbar gives bins centred at 0.15, 0.45, ... 2.85 and a last one at 3.0.
            Assert.Equal(11, bins);
            double[] depth = outputs[0], soundSpeed = outputs[1], conductivity = outputs[2], temperature = outputs[3], salinity = outputs[4];
            double[] dc, dt, dp, uc, ut, up, pressure, bc, bt;
            // Processing the same cast directly gives the bin pressures that salinity and sound
            // speed are recomputed from. The exact equalities below hold only if the export
            // computes from the same bins.
            SampleProcessing.ProcessSamples(45, 0, TestCast.SamplesPerSecond, cast.SampleNumbers, cast.Conductivity, cast.Temperature, cast.Pressure,
                                            cast.HousingTemperature, out dc, out dt, out dp, out uc, out ut, out up, out bc, out bt, out pressure);
            Assert.InRange(depth[0], 0.14, 0.16);
            for (int i = 0; i < bins; i++)
            {
                // The first and last steps are skipped: the first starts at the surface, and the
                // last bin sits at 3.0 dbar, only 0.15 dbar past the 2.85 centre. Only the inner
                // 0.3 dbar steps, about 0.3 m each, are checked.
                if (i > 0 && i < bins - 1)
                {
                    Assert.InRange(depth[i] - depth[i - 1], 0.29, 0.31);
                }
                Assert.Equal(bc[i], conductivity[i]);
                Assert.Equal(bt[i], temperature[i]);
                Assert.Equal(ConductivityToSalinity.GetSal78(bc[i], bt[i], pressure[i]), salinity[i]);
                Assert.Equal(SpeedOfSound.GetSvelInMetersPerSecond(salinity[i], bt[i], pressure[i]), soundSpeed[i]);
            }
        }

        [Fact]
        public void ReportsErrorCodes()
        {
            int bins;
            double[][] outputs;

            // An input array shorter than numberOfSamples.
            var cast = new TestCast(3, 0);
            cast.HousingTemperature = new double[cast.SampleNumbers.Length - 1];
            Assert.Equal(-1, Run(cast, 20, out bins, out outputs));

            // Too few samples, and a cast that never reaches 0.5 dbar.
            cast = new TestCast(3, 0);
            cast.SampleNumbers = new int[4];
            cast.Conductivity = cast.Temperature = cast.Pressure = cast.HousingTemperature = new double[4];
            // Four samples give -3, the same code as a shallow cast. TestCast(0.3, 0) descends in
            // just two steps, to 0.15 and 0.3 dbar.
            Assert.Equal(-3, Run(cast, 20, out bins, out outputs));
            Assert.Equal(-3, Run(new TestCast(0.3, 0), 20, out bins, out outputs));

            // Outputs too small: the count needed still comes back.
            Assert.Equal(-4, Run(new TestCast(3, 0), 5, out bins, out outputs));
            Assert.Equal(11, bins);
        }
    }
}
