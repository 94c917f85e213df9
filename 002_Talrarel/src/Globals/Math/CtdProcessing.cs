/*
 * Two seawater formulas driven by salinity, temperature and pressure in decibars. SpeedOfSound
 * evaluates nested polynomials in temperature and pressure to give sound velocity.
 * SpecificVolumeAnomaly computes a specific volume anomaly and a sigma density value: first at one
 * atmosphere and then, at nonzero pressure, with a compressibility correction. Both divide the
 * incoming pressure by ten and take the square root of the absolute salinity, so a negative
 * salinity does not raise an error.
 */
using System;

namespace Talrarel.Globals.Math
{
    public static class SpeedOfSound
    {
        /// <summary>
        /// Temperature is multiplied by 1.00024, the well-known ITS-90 to IPTS-68 factor. GetSal78
        /// applies the same factor, so callers pass one temperature to both.
        /// </summary>
        public static double GetSvelInMetersPerSecond(double salinityInPss78, double temperatureInCelsius, double pressureInDecibars)
        {
            return SVEL(salinityInPss78, temperatureInCelsius * 1.00024, pressureInDecibars);
        }

        private static double SVEL(double S, double T, double P0)
        {
            double A, B, C, D, E, F, G, H;

            // Converts decibars to bars: 100 dbar gives P = 10.
            double P = P0 / 10;

            double SQRTS = System.Math.Sqrt(System.Math.Abs(S));

            H = 0.001727 - 0.0000079836 * P;
            B = 0.000073637 + 0.0000001794500 * T;
            A = -0.01922 - 0.0000442 * T;
            // F must be formed here, before A and B are reused below for other polynomials. Each
            // of A through D is reassigned in turn, so the order of these statements matters.
            F = A + B * P;

            D = (-3.389e-13 * T + 6.649e-12) * T + 1.1e-10;
            C = ((0.0000000000079880 * T - 0.00000000016002) * T + 0.0000000091041) * T - 0.00000039064;
            B = ((((-0.00000000020122 * T) + 0.000000010507000) * T - 0.000000064885) * T - 0.00001258) * T +
         0.000094742;
            A = ((((-0.000000032100 * T) + 0.0000020060000) * T + 0.000071640) * T - 0.012620) * T + 1.389;
            // E is the coefficient that is linear in salinity.
            E = ((D * P + C) * P + B) * P + A;

            D = (-2.3643e-12 * T + 3.8504e-10) * T - 9.7729e-09;
            C = (((1.0405000000000000e-12 * T - 2.5335000000000001e-10) * T + 2.5974E-08) * T - 1.7107000000000001e-06) *
         T + 3.1260000000000000e-05;
            B = (((-6.1185000000000004e-10 * T + 1.3621e-07) * T - 8.1788000000e-06) * T + 0.00068982) * T + 0.153563;
            A = ((((3.1464e-09 * T - 1.4780000000000001e-06) * T + 0.00033420000) * T - 0.058085200) * T + 5.03711) * T +
         1402.388;
            // G is the velocity at zero salinity.
            G = ((D * P + C) * P + B) * P + A;

            // Expands to G + E·S + F·S^1.5 + H·S².
            return G + (E + F * SQRTS + H * S) * S;
        }
    }

    public static class SpecificVolumeAnomaly
    {
        /// <summary>
        /// SVAN function
        /// </summary>
        public static double CalculateSpecificVolumeAnomaly(double salinity, double temperature, double pressure)
        {
            double specificVolumeAnomaly, sigmat;
            CalculateSpecificVolumeAnomalyAndSigma(salinity, temperature, pressure, out specificVolumeAnomaly, out sigmat);
            return specificVolumeAnomaly;
        }

        /// <summary>
        /// Sigma function
        /// </summary>
        public static double CalculateWaterDensity(double salinity, double temperature, double pressure)
        {
            double specificVolumeAnomaly, sigmat;
            CalculateSpecificVolumeAnomalyAndSigma(salinity, temperature, pressure, out specificVolumeAnomaly, out sigmat);
            // Density is sigma plus 1000, so a sigma of 25.0 gives 1025.0.
            return sigmat + 1000.0;
        }

        /// <summary>
        /// SIGMA function
        /// </summary>
        public static void CalculateSpecificVolumeAnomalyAndSigma(double S, double T, double P0, out double svan, out double SIGMA)
        {
            // V350P is used through its reciprocal V35P below. Adding c to F1 gives sigma at zero
            // pressure.
            double V350P = 1028.10630;
            double SVA = 0.00048314;

            double c = 28.106331;

            double P = P0 / 10;

            double SQRTS = System.Math.Sqrt(System.Math.Abs(S));

            double A = (((((6.53633200000000e-9 * T - 1.12008300000000e-6) * T + 1.00168500000000e-4) * T - 9.09529000000000e-3) * T + 6.79395200000000e-2) * T - 28.2637370000000);

            double B = ((((5.38750000000000e-9 * T - 8.24670000000000e-7) * T + 7.64380000000000e-5) * T - 4.08990000000000e-3) * T + 8.24493000000000e-1);

            double C = (-1.65460000000000e-6 * T + 1.02270000000000e-4) * T - 5.72466000000000e-3;

            double F1 = (SVA * S + C * SQRTS + B) * S + A;
            double V35P = 1.0e0 / V350P;
            double svan1 = -F1 * V35P / (V350P + F1);
            SIGMA = F1 + c;
            // The anomaly is scaled by 1e8 for output. Both outputs are already final here when
            // the pressure is zero.
            svan = svan1 * 100000000.0;

            // Only a pressure of exactly zero returns the one-atmosphere values. Any other
            // pressure goes on to the compressibility terms, which overwrite both outputs.
            if (P == 0.0)
            {
                return;
            }

            double F2 = (9.16970000000000E-10 * T + 2.08160000000000E-8) * T - 9.93480000000000E-7;
            double F3 = (5.27870000000000E-8 * T - 0.00000612293000000) * T + 3.47718000000000E-5;

            double K = F3 + F2 * S;

            double E = 0.000191075;

            double D = (-1.60780000000000E-6 * T - 1.09810000000000E-5) * T + 0.0022838;

            double C1 = ((-0.000000577905000000 * T + 1.16092000000000E-4) * T + 1.43713000000000E-3) * T - 0.119497500;

            double A1 = (E * SQRTS + D) * S + C1;

            double B1 = (-0.00053009 * T + 0.0164830000) * T + 0.0794400000;

            double AA = ((-0.0000616700 * T + 0.0109987000000) * T - 0.6034590000) * T + 54.6746000;

            double AB = (((-5.1552880E-5 * T + 0.01360477) * T - 2.327105E00) * T + 148.42060) * T - 1930.060000;

            double V35L = (B1 * SQRTS + AA) * S + AB;

            double V2 = (K * P + A1) * P + V35L;

            // C2 is built from P in bars. The ratio V1 = P / C2 feeds both the anomaly and sigma.
            double C2 = ((5.03217E-5 * P) + 3.3594060E00) * P + 2.158227E04;

            double V1 = (P / C2);

            double CC = 1.0E0 - V1;
            double svan2 = svan1 * CC + (V35P + svan1) * P * V2 / (C2 * (C2 + V2));
            svan = svan2 * 100000000.0;

            double V32P = V35P * CC;
            double CC1 = V1 / V32P;
            double CC2 = svan2 / (V32P * (V32P + svan2));
            SIGMA = c + CC1 - CC2;
        }
    }
}
