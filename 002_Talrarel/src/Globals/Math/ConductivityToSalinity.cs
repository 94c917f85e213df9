using System;

namespace Talrarel.Globals.Math
{
    /// <summary>
    /// PSS-78 practical salinity from conductivity, temperature and pressure.
    /// </summary>
    public static class ConductivityToSalinity
    {
        /// <summary>
        /// Salinity polynomial in the square root of the conductivity ratio, with a temperature
        /// correction in XT = T - 15.
        /// </summary>
        private static double SAL(double XR, double XT)
        {
            return ((((2.7081*XR - 7.0261)*XR + 14.0941)*XR + 25.3851)*XR - 0.1692)*XR + 0.0080 +
                    XT/(1 + 0.0162*XT)*(((((-0.0144*XR + 0.0636)*XR - 0.0375)*XR - 0.0066)*XR - 0.0056)*XR +
                                        0.0005);
        }

        /// <summary>
        /// Derivative of SAL with respect to XR; it is never called here.
        /// </summary>
        private static double DSAL(double XR, double XT)
        {
            return ((((13.5405*XR - 28.1044)*XR + 42.2823)*XR + 50.7702)*XR - 0.1692 +
                    XT/(1 + 0.0162*XT)*((((-0.072*XR + 0.2544)*XR - 0.1125)*XR - 0.0132)*XR - 0.0056));
        }

        /// <summary>
        /// rt, the temperature ratio term for seawater at S=35.
        /// </summary>
        private static double RT35(double XT)
        {
            return ((((1.0031e-009*XT - 6.9698e-007)*XT + 0.0001104259)*XT + 0.0200564)*XT + 0.6766097);
        }

        /// <summary>
        /// Pressure correction polynomial; it is 0 at zero pressure.
        /// </summary>
        private static double C(double XP)
        {
            return (((3.989e-015*XP) - 6.37e-010)*XP + (0.00002070))*XP;
        }

        private static double B(double XT)
        {
            return ((0.0004464*XT + 0.03426)*XT + 1);
        }

        private static double A(double XT)
        {
            return (-0.003107*XT + 0.4215);
        }

        private static double SAL78(double CND, double T, double P)
        {
            // Subroutine Sal78
            double tCND = CND;

            double S = 0;
            // Divides by the conductivity of standard seawater (S=35, 15 °C) in µS/cm to get the
            // ratio R, so 42914 gives R=1.
            tCND = tCND/42914.0;

            /* computes salinity from conductivity ratio.
            S = SAL78(X,T,P)
            X=C(S,T,0)/C(35,15,0), T is in deg C, P is in bars
            S is in PSS-78.  valid for -2<T<35, 0<S<40, 0<P<5000
            */

            if (tCND <= .0005)
            {
                return S;
            }
            double C1 = T - 15.0;
            double X = tCND;
            //This x value could imply missing pressures and an invalid answer
            //  in this case, the pressure should be kept in bars.

            double RT = X / (RT35(T) * (1 + C(P) / (B(T) + A(T) * X))); //CONVERT X to XP
            // Abs keeps a negative ratio from producing NaN.
            RT = System.Math.Sqrt(System.Math.Abs(RT));

            S = SAL(RT, C1);
            return S;
        }

        /// <summary>
        /// Converts conductivity to salinity using PSS-78,
        /// based on a Matlab conversion of the original Fortran subroutine.
        /// </summary>
        /// <param name="conductivityInMicroSiemensPerCentimeter">The conductivity to be converted.</param>
        /// <param name="temperatureInCelsius">The temperature convert with. If using the IPTS-68 temperature (from DVX2) it must be converted to ITS-90 first.</param>
        /// <param name="pressureInDecibars">The pressure to convert with. In the TALRAREL API currently pressureInDecibars would be stored in Pressure in MeterPerSecond.</param>
        /// <returns></returns>
        public static double GetSal78(double conductivityInMicroSiemensPerCentimeter, double temperatureInCelsius, double pressureInDecibars)
        {
            // Converts ITS-90 temperature to IPTS-68 with the factor 1.00024 before applying
            // PSS-78 coefficients.
            return SAL78(conductivityInMicroSiemensPerCentimeter, temperatureInCelsius * 1.00024, pressureInDecibars);
        }
    }
}
