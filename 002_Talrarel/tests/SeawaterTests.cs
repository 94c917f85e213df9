using Talrarel.Globals.Math;
using Xunit;

namespace Talrarel.Tests
{
    /// <summary>
    /// Check values from UNESCO technical paper 44 (S=40, T=40 degrees IPTS-68, P=10000 dbar).
    /// </summary>
    public class SeawaterTests
    {
        // GetSal78 and GetSvelInMetersPerSecond take ITS-90 and scale it to IPTS-68.
        private const double CheckTemperatureIts90 = 40 / 1.00024;

        [Fact]
        public void EquationsMatchPublishedCheckValues()
        {
            Assert.Equal(40.0000, ConductivityToSalinity.GetSal78(1.888091 * 42914, CheckTemperatureIts90, 10000), 4);
            Assert.Equal(1731.995, SpeedOfSound.GetSvelInMetersPerSecond(40, CheckTemperatureIts90, 10000), 3);

            double svan, sigma;
            SpecificVolumeAnomaly.CalculateSpecificVolumeAnomalyAndSigma(40, 40, 10000, out svan, out sigma);
            // The published values come from single precision arithmetic.
            Assert.Equal(981.3021, svan, 3);
            Assert.Equal(59.82037, sigma, 5);
        }

        [Fact]
        public void DepthOfFreshWaterAtFourDegrees()
        {
            double[] depth = Wgs84PressureToDepthWithDensity.PerformCalculation(new double[] { 0, 0 }, new double[] { 4, 4 }, new double[] { 5, 10 }, 45, 0);

            Assert.Equal(5.1, depth[0], 1);
            Assert.Equal(10.2, depth[1], 1);
        }
    }
}
