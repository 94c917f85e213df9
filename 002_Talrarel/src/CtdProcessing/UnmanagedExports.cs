/*
 * Converts raw profiler samples into depth-binned profiles through one entry point that native
 * code can call. It checks array lengths, then passes the raw arrays to
 * SampleProcessing.ProcessSamples for pressure correction, filtering and binning. It converts each
 * bin's pressure to depth with Wgs84PressureToDepthWithDensity and derives salinity and sound
 * velocity for each bin. The results are copied into output arrays owned by the caller. Every
 * outcome comes back as an integer status code rather than an exception, so the caller must check
 * the return value before reading numberOfProcessedBins or the outputs.
 */
using System.Runtime.InteropServices;
using RGiesecke.DllExport;
using Talrarel.Globals;
using Talrarel.Globals.Math;
using Talrarel.Globals.Processing;

namespace Talrarel.CtdProcessing
{
    internal static class UnmanagedExports
    {
        /// <summary>
        /// Status codes returned to the native caller: zero means success and every failure code is
        /// negative.
        /// </summary>
        private const int ResultOk = 0;
        private const int ResultErrorInParameters = -1;
        private const int ResultException = -2;
        private const int ResultNotEnoughSamples = -3;
        private const int ResultOutputArraysTooSmall = -4;

        /// <summary>
        /// SizeParamIndex sizes the input arrays by numberOfSamples and the output arrays by
        /// numberOfAllocatedBins. The outputs are marshalled In/Out so that values written here
        /// reach the caller's buffers.
        /// </summary>
        [DllExport("ProcessCtdData")]
        public static int ProcessCtdData(int numberOfSamples, int numberOfAllocatedBins,
                                     double latitude, double altitude, double samplesPerSecond,
                                     [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] int[] sampleNumbers,
                                     [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] double[] rawConductivity,
                                     [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] double[] rawTemperature,
                                     [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] double[] rawPressure,
                                     [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] double[] rawHousingTemperature,
                                     out int numberOfProcessedBins,
                                     [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] processedDepth,
                                     [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] processedSoundVelocity,
                                     [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] processedConductivity,
                                     [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] processedTemperature,
                                     [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] processedSalinity)
        {
            // Zeroed first so that the parameter-check and not-enough-samples returns report no
            // bins. When the outputs are too small, this value instead carries the number of bins
            // produced, which tells the caller how large the output arrays must be.
            numberOfProcessedBins = 0;

            if (numberOfSamples != sampleNumbers.Length || numberOfSamples != rawConductivity.Length || numberOfSamples != rawPressure.Length ||
                numberOfSamples != rawTemperature.Length || numberOfSamples != rawHousingTemperature.Length ||
                numberOfAllocatedBins != processedDepth.Length || numberOfAllocatedBins != processedSoundVelocity.Length)
            {
                // Mismatched lengths are rejected before any processing, so nothing has been
                // written to the outputs.
                return ResultErrorInParameters;
            }

            try
            {
                double[] downConductivity, downTemperature, downPressure, upConductivity, upTemperature, upPressure;
                double[] binnedConductivity, binnedTemperature, binnedPressure;
                if (!SampleProcessing.ProcessSamples(latitude, altitude, samplesPerSecond, sampleNumbers, rawConductivity, rawTemperature, rawPressure,
                                                     rawHousingTemperature, out downConductivity, out downTemperature, out downPressure,
                                                     out upConductivity, out upTemperature, out upPressure,
                                                     out binnedConductivity, out binnedTemperature, out binnedPressure))
                {
                    return ResultNotEnoughSamples;
                }

                numberOfProcessedBins = binnedConductivity.Length;

                if (numberOfAllocatedBins < numberOfProcessedBins)
                {
                    return ResultOutputArraysTooSmall;
                }

                // Depth is derived from each bin's pressure together with its conductivity,
                // temperature, latitude and altitude. It is indexed bin for bin with the other
                // binned arrays.
                double[] depth = Wgs84PressureToDepthWithDensity.PerformCalculation(binnedConductivity, binnedTemperature, binnedPressure, latitude, altitude);

                for (int i = 0; i < numberOfProcessedBins; i++)
                {
                    // Salinity is computed first because the sound-velocity call below needs it as
                    // input. Both calls use the same bin's temperature and pressure.
                    double salinity = ConductivityToSalinity.GetSal78(binnedConductivity[i], binnedTemperature[i], binnedPressure[i]);

                    processedDepth[i] = depth[i];
                    processedConductivity[i] = binnedConductivity[i];
                    processedTemperature[i] = binnedTemperature[i];
                    processedSoundVelocity[i] = SpeedOfSound.GetSvelInMetersPerSecond(salinity, binnedTemperature[i], binnedPressure[i]);
                    processedSalinity[i] = salinity;
                }

                return ResultOk;
            }
            catch
            {
                // Any exception during processing or in the output loop becomes -2, and the
                // outputs may already be partly written by then.
                return ResultException;
            }
        }
    }
}
