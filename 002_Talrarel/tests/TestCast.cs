using System.Collections.Generic;

namespace Talrarel.Tests
{
    /// <summary>
    /// A made-up raw cast at 5 samples per second: 3 s still at the surface (10.13 dbar absolute),
    /// down at 0.75 dbar/s to the bottom, then up at 0.5 dbar/s. The water cools 0.6 degrees per
    /// dbar and the up cast reads upOffset degrees cooler than the down cast.
    /// </summary>
    internal class TestCast
    {
        public const double SamplesPerSecond = 5;
        public int[] SampleNumbers;
        public double[] Conductivity, Temperature, Pressure, HousingTemperature;

        public TestCast(double bottom, double upOffset)
        {
            var pressure = new List<double>();
            for (int i = 0; i < 15; i++)
            {
                pressure.Add(0);
            }
            int steps = (int)System.Math.Round(bottom / 0.15);
            for (int i = 1; i <= steps; i++)
            {
                pressure.Add(0.15 * i);
            }
            for (double p = pressure[pressure.Count - 1] - 0.1; p > 0.05; p -= 0.1)
            {
                pressure.Add(p);
            }
            pressure.Add(0);

            int count = pressure.Count;
            SampleNumbers = new int[count];
            Conductivity = new double[count];
            Temperature = new double[count];
            Pressure = new double[count];
            HousingTemperature = new double[count];
            for (int i = 0; i < count; i++)
            {
                SampleNumbers[i] = i + 1;
                Temperature[i] = 18 - 0.6 * pressure[i] - (i >= 15 + steps ? upOffset : 0);
                Conductivity[i] = 42914 + 930 * (Temperature[i] - 15);
                Pressure[i] = 10.13 + pressure[i];
                HousingTemperature[i] = 20;
            }
        }
    }
}
