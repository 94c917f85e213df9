/*
 * Parses a CSV cast into a sample-number column and four value columns, then passes them to
 * UnmanagedExports.ProcessCtdData along with the latitude, altitude and sample rate from the
 * command line. It prints the bins the call fills. The caller allocates the five output arrays,
 * and the bin count comes back through the out parameter, so only that many entries of each array
 * are printed. A nonzero result is printed and ends the program with exit code 1.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Talrarel.CtdProcessing;

namespace Talrarel.Example
{
    /// <summary>
    /// Plays the native host's part: reads a cast from a CSV file, calls ProcessCtdData with
    /// caller-allocated outputs and prints one line per bin.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The cast file and the three numbers after it are all required; any other count
            // prints the usage and exits with 1.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: Talrarel.Example <cast.csv> <latitude> <altitude> <samples per second>");
                return 1;
            }

            // Header line, then: sample number, conductivity (uS/cm), temperature (C), pressure
            // (dbar), housing temperature (C).
            string[][] rows = File.ReadAllLines(args[0]).Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToArray();
            int[] sampleNumbers = rows.Select(r => int.Parse(r[0], CultureInfo.InvariantCulture)).ToArray();
            double[][] columns = new double[4][];
            for (int c = 0; c < 4; c++)
            {
                // columns[c] holds CSV field c+1, so the order is conductivity, temperature,
                // pressure, housing temperature, which is the argument order used below. Invariant
                // culture expects '.' decimals, because a comma would already have split the
                // field.
                columns[c] = rows.Select(r => double.Parse(r[c + 1], CultureInfo.InvariantCulture)).ToArray();
            }

            // A native caller sizes the outputs itself; one bin per sample is ample.
            int allocatedBins = rows.Length;
            double[] depth = new double[allocatedBins];
            double[] soundVelocity = new double[allocatedBins];
            double[] conductivity = new double[allocatedBins];
            double[] temperature = new double[allocatedBins];
            double[] salinity = new double[allocatedBins];
            int bins;

            int result = UnmanagedExports.ProcessCtdData(rows.Length, allocatedBins,
                                                         double.Parse(args[1], CultureInfo.InvariantCulture),
                                                         double.Parse(args[2], CultureInfo.InvariantCulture),
                                                         double.Parse(args[3], CultureInfo.InvariantCulture),
                                                         sampleNumbers, columns[0], columns[1], columns[2], columns[3],
                                                         out bins, depth, soundVelocity, conductivity, temperature, salinity);
            Console.WriteLine("result {0}", result);
            if (result != 0)
            {
                return 1;
            }

            Console.WriteLine("depth (m), sound speed (m/s), conductivity (uS/cm), temperature (C), salinity");
            // Only the first bins entries are read, since the arrays were sized for one bin per
            // sample and may be longer.
            for (int i = 0; i < bins; i++)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:F3}, {1:F2}, {2:F1}, {3:F3}, {4:F3}",
                                                depth[i], soundVelocity[i], conductivity[i], temperature[i], salinity[i]));
            }
            return 0;
        }
    }
}
