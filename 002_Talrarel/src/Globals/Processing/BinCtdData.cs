/*
 * Turns one cast of filtered pressure, temperature and conductivity samples into depth bins, then
 * blends the down and up casts into a single profile. Samples are assigned to bins by pressure and
 * weighted by their absolute rate of pressure change. They are split into down-cast and up-cast
 * sums according to whether they come before or after the deepest sample. Empty bins are marked
 * -999 and then filled from neighbouring bins. Smoothed weights then mix the two casts, favouring
 * the up cast near the surface and the down cast near the bottom. All arrays use MatlabArray's
 * 1-based indexing.
 */
using System;

namespace Talrarel.Globals.Processing
{
    public static class BinCtdData
    {
        /// <summary>
        /// Bins the down and up cast data by depth and blends them into one profile.
        /// </summary>
        public static void PerformCalculation(MatlabArray<double> FilteredPressure, MatlabArray<double> FilteredTemperature, MatlabArray<double> FilteredConductivity, MatlabArray<double> Diag_HousingTemp, 
            double MaximumDepth, int MaximumDepthSample, double BinStep, double MinimumVelocity, MatlabArray<double> dpdt, out MatlabArray<double> Bin, out MatlabArray<double> Tbin, out MatlabArray<double> Cbin, out MatlabArray<double> DownTemperature, out MatlabArray<double> DownConductivity,
            out MatlabArray<double> UpTemperature, out MatlabArray<double> UpConductivity)
        {
            int NumberOfSamples = FilteredPressure.Length;
            // There is one bin per BinStep up to MaximumDepth, plus one. For depth 10 and step 0.3
            // this gives floor(33.3) + 1 = 34 bins. BinmaxVal = 0.3 × 34 − 0.15 = 10.05, which is
            // at least 9.85, so the last bin is centred at the maximum depth, 10.
            int NumberOfBins = (int)System.Math.Floor(MaximumDepth / BinStep) + 1;
            double BinmaxVal = BinStep * NumberOfBins - BinStep / 2;
            double Binmax = BinmaxVal;
            if (BinmaxVal >= MaximumDepth - BinStep / 2)
            {
                Binmax = MaximumDepth;
            }
            else
            {
                NumberOfBins++;
                Binmax = MaximumDepth;
            }
            
            var BinAbove = new MatlabArray<double>(NumberOfBins);
            Bin = new MatlabArray<double>(NumberOfBins);
            // Bin i has its upper edge at i × BinStep and its centre half a step above that edge,
            // so bin 1 is centred at 0.15 with its edge at 0.3. The centre of the last bin is
            // replaced by Binmax.
            for (int i = 1; i <= NumberOfBins - 1; i++)
            {
                BinAbove[i] = i * BinStep;
                Bin[i] = BinAbove[i] - BinStep / 2;
            }
            BinAbove[NumberOfBins] = NumberOfBins * BinStep;
            Bin[NumberOfBins] = Binmax;

            //DOWN CAST ARRAYS
            var CountTd = new MatlabArray<double>(NumberOfBins);

            DownConductivity = new MatlabArray<double>(NumberOfBins);
            DownTemperature = new MatlabArray<double>(NumberOfBins);

            // Hd and Hm hold the down-cast housing-temperature sum and sample count for each bin;
            // Hu and Hm2 hold the same for the up cast.
            var Hd = new MatlabArray<double>(NumberOfBins);
            var Hm = new MatlabArray<double>(NumberOfBins);

            int cntZeroDown = 0;

            //UP CAST ARRAYS
            var CountTu = new MatlabArray<double>(NumberOfBins);

            UpConductivity = new MatlabArray<double>(NumberOfBins);
            UpTemperature = new MatlabArray<double>(NumberOfBins);

            var Hu = new MatlabArray<double>(NumberOfBins);
            var Hm2 = new MatlabArray<double>(NumberOfBins);

            int cntZeroUp = 0;

            for (int l = 1; l <= NumberOfSamples; l++)
            {
                // Samples whose pressure is marked -999 go into no bin.
                if (FilteredPressure[l] != -999)
                {
                    int j = 1;
                    int exitWhileLoop = 0;
                    // Steps up to the first bin whose upper edge reaches the sample's pressure,
                    // stopping at the last bin. A pressure of 0.4 with step 0.3 stops at j = 2,
                    // whose edge is 0.6.
                    while (j < NumberOfBins && BinAbove[j] < FilteredPressure[l] && exitWhileLoop == 0)
                    {
                        if (j < NumberOfBins)
                        {
                            j++;
                        }
                        else
                        {
                            exitWhileLoop = 1;
                        }
                    }
                    if (j >= 1)
                    {
                        j = j - 1;
                        // After stepping back one, jupper is the bin that holds the sample: the
                        // example above lands in bin 2, which covers 0.3 to 0.6. Pressures beyond
                        // the last edge land in the last bin.
                        int jupper = j + 1;
                        if (jupper >= NumberOfBins)
                        {
                            jupper = NumberOfBins;
                        }
                        // The absolute pressure rate is the sample's weight, so faster samples
                        // count for more. Samples no faster than MinimumVelocity are skipped.
                        double dZdt = System.Math.Abs(dpdt[l]);
                        double dZdtu = System.Math.Abs(dpdt[l]);
                        // Down cast: samples up to and including the deepest sample, moving faster
                        // than MinimumVelocity and at a pressure of at least 0.05.
                        if (l <= MaximumDepthSample && dZdt > MinimumVelocity && FilteredPressure[l] >= .05)
                        {
                            /*CONDUCTIVITY, TEMPERATURE AND HOUSING TEMP AVERAGING */

                            //% Down Profile
                            CountTd[jupper] = CountTd[jupper] + dZdt;
                            DownConductivity[jupper] = DownConductivity[jupper] + FilteredConductivity[l] * dZdt;
                            DownTemperature[jupper] = DownTemperature[jupper] + FilteredTemperature[l] * dZdt;
                            Hd[jupper] = Hd[jupper] + Diag_HousingTemp[l];
                            Hm[jupper] = Hm[jupper] + 1;
                        }
                        else if (l > MaximumDepthSample && dZdtu > MinimumVelocity && ((FilteredPressure[l] - FilteredPressure[MaximumDepthSample]) < 0.5) && FilteredPressure[l] >= 0.05)
                        {
                            //% Up Profile
                            CountTu[jupper] = CountTu[jupper] + dZdtu;
                            // Up cast: later samples under the same speed and 0.05 limits,
                            // accepted only while their pressure exceeds the deepest sample's
                            // pressure by less than 0.5.
                            UpConductivity[jupper] = UpConductivity[jupper] + FilteredConductivity[l] * dZdtu;
                            UpTemperature[jupper] = UpTemperature[jupper] + FilteredTemperature[l] * dZdtu;
                            Hu[jupper] = Hu[jupper] + Diag_HousingTemp[l];
                            Hm2[jupper] = Hm2[jupper] + 1;
                        }
                    }
                }
            }

            // Converts the weighted sums into weighted means. Conductivities 40 and 42 with
            // weights 0.1 and 0.3 give (4 + 12.6) / 0.4 = 41.5. Bins that received no samples get
            // -999.
            for (int j = 1; j <= NumberOfBins; j++)
            {
                if (Hm[j] == 0)
                {
                    /*DOWN CAST BINNING */
                    cntZeroDown++;
                    DownConductivity[j] = -999;
                    DownTemperature[j] = -999;
                    Hd[j] = Hd[j] / Hm[j];
                }
                else
                {
                    DownConductivity[j] = DownConductivity[j] / CountTd[j];
                    DownTemperature[j] = DownTemperature[j] / CountTd[j];
                    Hd[j] = Hd[j] / Hm[j];
                }

                if (Hm2[j] == 0)
                {
                    /*UP CAST BINNING */

                    cntZeroUp++;
                    UpConductivity[j] = -999;
                    UpTemperature[j] = -999;
                    Hu[j] = Hu[j] / Hm2[j];
                }
                else
                {
                    UpConductivity[j] = UpConductivity[j] / CountTu[j];
                    UpTemperature[j] = UpTemperature[j] / CountTu[j];
                    Hu[j] = Hu[j] / Hm2[j];
                }
            }

            /* Interpolates missing values */
            if (DownTemperature[1] == -999)
            {
                // An empty first bin copies the nearest filled bin below it. If every bin is
                // empty, the search stops at the last bin and -999 remains.
                int j = 1;
                int exitloop = 0;
                while ( DownTemperature[j] == -999 && exitloop == 0)
                {
                    if (j < NumberOfBins)
                    {
                        j++;
                    }
                    else
                    {
                        exitloop = 1;
                    }
                }
                DownTemperature[1] = DownTemperature[j];
                DownConductivity[1] = DownConductivity[j];
            }
            if (DownTemperature[NumberOfBins] == -999)
            {
                // An empty last bin copies the nearest filled bin above it.
                int j = NumberOfBins;
                int exitloop = 0;
                while (DownTemperature[j] == -999 && exitloop == 0)
                {
                    if (j > 1)
                    {
                        j--;
                    }
                    else
                    {
                        exitloop = 1;
                    }
                }
                DownTemperature[NumberOfBins] = DownTemperature[j];
                DownConductivity[NumberOfBins] = DownConductivity[j];
            }
            // Each interior gap becomes the mean of the bin above, already filled by this loop,
            // and the next filled bin below. Three empty bins between 10 and 14 are filled as 12,
            // 13 and 13.5.
            for (int j = 2; j <= NumberOfBins - 1; j++)
            {
                if (DownTemperature[j] == -999)
                {
                    int jup = j;
                    int exitloop = 0;
                    while (DownTemperature[jup] == -999 && exitloop == 0)
                    {
                        if (jup < NumberOfBins)
                        {
                            jup++;
                        }
                        else
                        {
                            exitloop = 1;
                        }
                    }
                    DownTemperature[j] = (DownTemperature[j - 1] + DownTemperature[jup]) / 2;
                    DownConductivity[j] = (DownConductivity[j - 1] + DownConductivity[jup]) / 2;
                }
            }

            if (UpTemperature[1] == -999)
            {
                // The first up-cast bin is filled the same way as the first down-cast bin.
                int j = 1;
                int exitloop = 0;
                while ((UpTemperature[j] == -999) && exitloop == 0)
                {
                    if (j < NumberOfBins)
                    {
                        j++;
                    }
                    else
                    {
                        exitloop = 1;
                    }
                }
                UpTemperature[1] = UpTemperature[j];
                UpConductivity[1] = UpConductivity[j];
            }
            if (UpTemperature[NumberOfBins] > DownTemperature[NumberOfBins] || UpTemperature[NumberOfBins] == -999)
            {
                // The last up-cast bin takes the nearest filled down-cast value when it is empty
                // or warmer than the down cast at that bin.
                int j = NumberOfBins;
                int exitloop = 0;
                while ((DownTemperature[j] == -999) && exitloop == 0)
                {
                    if (j > 1)
                    {
                        j--;
                    }
                    else
                    {
                        exitloop = 1;
                    }
                }
                UpTemperature[NumberOfBins] = DownTemperature[j];
                UpConductivity[NumberOfBins] = DownConductivity[j];
            }
            if (UpTemperature[NumberOfBins - 1] > DownTemperature[NumberOfBins - 1] || UpTemperature[NumberOfBins - 1] == -999)
            {
                // The same replacement is applied to the second-to-last up-cast bin.
                int j = NumberOfBins - 1;
                int exitloop = 0;
                while ((DownTemperature[j] == -999) && exitloop == 0)
                {
                    if (j > 1)
                    {
                        j--;
                    }
                    else
                    {
                        exitloop = 1;
                    }
                }
                UpTemperature[NumberOfBins - 1] = DownTemperature[j];
                UpConductivity[NumberOfBins - 1] = DownConductivity[j];
            }
            for (int j = 2; j <= NumberOfBins - 1; j++)
            {
                if (UpTemperature[j] == -999)
                {
                    // Any remaining interior up-cast gaps are filled with the same running
                    // midpoint used for the down cast.
                    int jup = j;
                    int exitloop = 0;
                    while ((UpTemperature[jup] == -999) && exitloop == 0)
                    {
                        if (jup < NumberOfBins)
                        {
                            jup++;
                        }
                        else
                        {
                            exitloop = 1;
                        }
                    }
                    UpTemperature[j] = (UpTemperature[j - 1] + UpTemperature[jup]) / 2;
                    UpConductivity[j] = (UpConductivity[j - 1] + UpConductivity[jup]) / 2;
                }
            }

            var Sc = new MatlabArray<double>(NumberOfBins);
            var Str = new MatlabArray<double>(NumberOfBins);
            var Sw = new MatlabArray<double>(NumberOfBins, 1);

            //Hold differences in K so as to not do calculation multiple time
            var TkDdiff = new MatlabArray<double>(NumberOfBins);
            var TkUdiff = new MatlabArray<double>(NumberOfBins);
            // Absolute temperature change per unit depth to the next bin, or to the previous bin
            // for the last one. Temperatures 10.0 and 9.7 at centres 0.45 and 0.75 give 0.3 / 0.3
            // = 1.0.
            for (int j = 1; j <= NumberOfBins; j++)
            {
                if (j < NumberOfBins)
                {
                    TkDdiff[j] = System.Math.Abs(DownTemperature[j + 1] - DownTemperature[j]) / (Bin[j + 1] - Bin[j]);
                    TkUdiff[j] = System.Math.Abs(UpTemperature[j + 1] - UpTemperature[j]) / (Bin[j + 1] - Bin[j]);
                }
                if (j == NumberOfBins)
                {
                    TkDdiff[j] = System.Math.Abs(DownTemperature[j - 1] - DownTemperature[j]) / (Bin[j] - Bin[j - 1]);
                    TkUdiff[j] = System.Math.Abs(UpTemperature[j - 1] - UpTemperature[j]) / (Bin[j] - Bin[j - 1]);
                }
            }

              //TEMPERATURE GRAIDENT   : DTK - Parameter used to estimate Temperature Gradient
            var DTk = new MatlabArray<double>(NumberOfBins);
            var DTku = new MatlabArray<double>(NumberOfBins);
            // The end bins average their two nearest gradients, and interior bins below average
            // three.
            DTk[1] = (TkDdiff[1] + TkDdiff[2]) / 2;
            DTku[1] = (TkUdiff[1] + TkUdiff[2]) / 2;
            DTk[NumberOfBins] = (TkDdiff[NumberOfBins] + TkDdiff[NumberOfBins - 1]) / 2;
            DTku[NumberOfBins] = (TkUdiff[NumberOfBins] + TkUdiff[NumberOfBins - 1]) / 2;
            // Bins centred within 2 of the surface get a down-cast weight Str that grows as
            // (Bin/2)², so a centre of 0.45 gives about 0.05. Where the smoothed up-cast gradient
            // is below 0.25, the bin uses half the deeper bin's weight instead, which is why this
            // loop runs from the bottom up.
            int minimumDepth = 2;
            for (int j = NumberOfBins - 1; j >= 2; j--)
            {
                DTk[j] = (TkDdiff[j - 1] + TkDdiff[j] + TkDdiff[j + 1]) / 3;
                DTku[j] = (TkUdiff[j - 1] + TkUdiff[j] + TkUdiff[j + 1]) / 3;
                if (Bin[j] <= minimumDepth)
                {
                    Str[j] = System.Math.Pow(Bin[j] / minimumDepth, 2);
                    if (DTku[j] < 0.25)
                        Str[j] = Str[j + 1] * 0.5;
                }
                else
                {
                    Str[j] = 1;
                }
                // Bins deeper than 90% of the maximum depth start with zero up-cast weight, and
                // shallower bins start at 1, before the smoothing below.
                if (Bin[j] > 0.9 * MaximumDepth)
                {
                    Sw[j] = 0;
                    Sc[j] = 1;
                }
                else
                {
                    Sw[j] = 1;
                }
            }
            Str[1] = 0;
            // Three-point running averages smooth both weights. Each average uses the
            // already-smoothed value of the bin above, so the smoothing carries downward.
            for (int j = 2; j <= NumberOfBins - 1; j++)
            {
                Sc[j] = (Sc[j - 1] + Str[j] + Str[j + 1]) / 3;
                Sw[j] = (Sw[j - 1] + Sw[j] + Sw[j + 1]) / 3;
            }

            // Fixed end weights: the surface bin uses only the up cast. The bottom bin uses only
            // the down cast once the cast is deeper than 2.
            Sc[NumberOfBins] = 1;
            Sc[1] = 0;
            Sw[1] = 1;

            if (MaximumDepth > minimumDepth)
            {
                Sw[NumberOfBins] = 0;
            }

            Tbin = new MatlabArray<double>(NumberOfBins);
            Cbin = new MatlabArray<double>(NumberOfBins);

            // Weight-normalised mix of the two casts: down 10 and up 12 with Sc 0.25 and Sw 0.75
            // give (2.5 + 9) / 1 = 11.5.
            for (int j = 1; j <= NumberOfBins; j++)
            {
                Tbin[j] = (DownTemperature[j] * Sc[j] + UpTemperature[j] * Sw[j]) / (Sc[j] + Sw[j]);
                Cbin[j] = (DownConductivity[j] * Sc[j] + UpConductivity[j] * Sw[j]) / (Sc[j] + Sw[j]);
            }
        }
    }
}
