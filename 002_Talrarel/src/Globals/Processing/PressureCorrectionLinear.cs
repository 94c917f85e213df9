namespace Talrarel.Globals.Processing
{
    /// <summary>
    /// Removes a drift that is linear in time by fitting a line through the first and last samples,
    /// so both end samples become 0.
    /// </summary>
    internal static class PressureCorrectionLinear
    {
        // CORRECT FOR BAROMETRIC PRESSURE OFFSET and WATER SURFACE...
        internal static void PerformCalculation(MatlabArray<double> Pressure, double dt, double MinimumVelocity, out MatlabArray<double> CorrectedPressure, out double MaximumDepth, out int MaxDepthSample, out MatlabArray<double> dpdt)
        {
            double P1 = Pressure[1];
            double P2 = Pressure[Pressure.Length];
            CorrectedPressure = new MatlabArray<double>(Pressure.Length);

            int Nscans = Pressure.Length;
            // Slope per second across the cast, for example 0.2 dbar of drift over 101 samples at
            // 5 Hz, that is 100 intervals or 20 s, gives 0.01 dbar/s.
            double dPdT = (P2 - P1) / ((Nscans - 1) * dt);
            MaximumDepth = 0;
            MaxDepthSample = 0;
            dpdt = new MatlabArray<double>(Nscans);
            // The first sample has no predecessor, so its rate is 0 and it can never be chosen as
            // the deepest point.
            dpdt[1] = 0;

            for (int i = 1; i <= Nscans; i++)
            {
                double Pc = dPdT * ((i - 1) * dt) + P1;
                CorrectedPressure[i] = Pressure[i] - Pc;
                if (i > 1)
                {
                    dpdt[i] = (CorrectedPressure[i] - CorrectedPressure[i - 1]) / dt;
                }
                // The maximum counts only while descending faster than twice the minimum velocity,
                // so slow drift or a pause at the bottom does not set the turnaround. It stays 0
                // if no sample qualifies.
                if (CorrectedPressure[i] > MaximumDepth && dpdt[i] > MinimumVelocity * 2)
                {
                    MaximumDepth = CorrectedPressure[i];
                    MaxDepthSample = i;
                }
            }
        }
    }
}
