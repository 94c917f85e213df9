namespace Talrarel.Globals.Math
{
    /// <summary>
    /// Converts pressure to depth by integrating the hydrostatic equation with the in-situ density
    /// of each sample and the WGS84 normal gravity at the latitude and altitude.
    /// </summary>
    public static class Wgs84PressureToDepthWithDensity
    {
        /// <summary>
        /// Pressures are in dbar and ordered shallow to deep; the result is the depth in metres of
        /// each pressure, integrated from zero pressure.
        /// </summary>
        public static double[] PerformCalculation(double[] conductivity, double[] temperature, double[] pressure, double latitude, double altitude)
        {
            // Somigliana's formula for the WGS84 ellipsoid, less the free-air gradient above it.
            double sin2 = System.Math.Pow(System.Math.Sin(latitude * System.Math.PI / 180.0), 2);
            double gravity = 9.7803253359 * (1 + 0.00193185265241 * sin2) / System.Math.Sqrt(1 - 0.00669437999013 * sin2) - 3.086e-6 * altitude;

            double[] depth = new double[pressure.Length];
            double previousPressure = 0;
            double previousDensity = 0;
            for (int i = 0; i < pressure.Length; i++)
            {
                double salinity = ConductivityToSalinity.GetSal78(conductivity[i], temperature[i], pressure[i]);
                double density = SpecificVolumeAnomaly.CalculateWaterDensity(salinity, temperature[i], pressure[i]);
                // The first step, from the surface, has only this sample's density.
                double meanDensity = (i == 0) ? density : (previousDensity + density) / 2;

                // 1 dbar is 1e4 Pa.
                depth[i] = ((i == 0) ? 0 : depth[i - 1]) + (pressure[i] - previousPressure) * 1e4 / (meanDensity * gravity);
                previousPressure = pressure[i];
                previousDensity = density;
            }
            return depth;
        }
    }
}
