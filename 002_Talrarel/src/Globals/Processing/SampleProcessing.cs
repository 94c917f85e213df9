/*
 * Runs the full cast pipeline on raw sample arrays: linear pressure correction, conductivity
 * filtering, then depth binning with down/up blending. Each stage's outputs feed the next stage.
 * The inputs are wrapped in one-based MatlabArray copies, and the results come back as plain
 * arrays. Rejections and exceptions are reported as false, with the outputs left null.
 */
using System;

namespace Talrarel.Globals.Processing
{
    public class SampleProcessing
    {
        public static bool ProcessSamples(double latitude, double altitude, double samplesPerSecond, int[] rawSampleNumber, double[] rawConductivity, double[] rawTemperature, double[] rawPressure,
                                      double[] rawHousingTemperature, out double[] downConductivity, out double[] downTemperature, out double[] downPressure, out double[] upConductivity,
                                      out double[] upTemperature, out double[] upPressure, out double[] processedConductivity, out double[] processedTemperature, out double[] processedPressure)
        {
            //initialise to bad values in case of problems
            downConductivity = null;
            downTemperature = null;
            downPressure = null;

            upConductivity = null;
            upTemperature = null;
            upPressure = null;

            processedConductivity = null;
            processedTemperature = null;
            processedPressure = null;

            try
            {
                //ctdprocessing2_short.m line20
                // Set Parameters
                if ((rawSampleNumber.Length) < 5)
                {
                    return false;
                }

                const double WaterMovementMinimum = 0.025;
                const double BinSize = 0.3;
                const double LowPassFilterDepthMinimum = 0.15;
                const double UpCastMinimumDepth = 0.5;
                // Sample interval in seconds: 5 samples per second gives 0.2.
                double dt = 1/samplesPerSecond;

                var Conductivity = new MatlabArray<double>(rawConductivity);
                var Temperature = new MatlabArray<double>(rawTemperature);
                var Pressure = new MatlabArray<double>(rawPressure);
                var Diag_HousingTemp = new MatlabArray<double>(rawHousingTemperature);

                //Pressure correction
                MatlabArray<double> CorrectedPressure;
                double MaximumDepth;
                int MaximumDepthSample;
                MatlabArray<double> dpdt;
                PressureCorrectionLinear.PerformCalculation(Pressure, dt, WaterMovementMinimum, out CorrectedPressure, out MaximumDepth, out MaximumDepthSample, out dpdt);
                // A cast whose corrected maximum depth stays below 0.5 is rejected as too shallow
                // to bin.
                if (MaximumDepth < UpCastMinimumDepth)
                {
                    return false;
                }

                //filter ctd data
                var FilteredConductivity = FilterCtdData.PerformCalculation(Conductivity, CorrectedPressure, LowPassFilterDepthMinimum, MaximumDepthSample);


                // Only conductivity passes through the outlier filter; temperature is binned as
                // measured.
                MatlabArray<double> pBin;
                MatlabArray<double> Tbin;
                MatlabArray<double> Cbin;
                MatlabArray<double> Tdown;
                MatlabArray<double> Cdown;
                MatlabArray<double> Tup;
                MatlabArray<double> Cup;

                //bin ctd data
                BinCtdData.PerformCalculation(CorrectedPressure, Temperature, FilteredConductivity, Diag_HousingTemp, MaximumDepth, MaximumDepthSample, BinSize,
                                          WaterMovementMinimum, dpdt, out pBin, out Tbin, out Cbin, out Tdown, out Cdown, out Tup, out Cup);

                // The three pressure outputs are separate copies of the same bin centres, so the
                // down, up and blended profiles share one depth axis.
                downConductivity = Cdown.ToArray();
                downTemperature = Tdown.ToArray();
                downPressure = pBin.ToArray();
                upConductivity = Cup.ToArray();
                upTemperature = Tup.ToArray();
                upPressure = pBin.ToArray();
                processedConductivity = Cbin.ToArray();
                processedTemperature = Tbin.ToArray();
                processedPressure = pBin.ToArray();

                return true;
            }
            catch (Exception)
            {
                // Any exception from a stage becomes false, which the native export reports as its
                // not-enough-samples code.
                return false;
            }
        }
    }
}
