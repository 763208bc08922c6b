using System;
using System.Globalization;


namespace ZalmeMex.Monitoring
{
    public static class CompasStaticVars
    {
        public static CompasMode CompasMode = CompasMode.Cf;
        public static CultureInfo TheCultureInfo;
        public static NumberFormatInfo TheNumberFormat;
        /// <summary>
        /// Gets a value indicating whether is emulating can.
        /// </summary>
        /// <value><c>true</c> if is emulating can; otherwise, <c>false</c>.</value>
        /// <summary cref="CompasStaticVars">
        /// Class containg static variables used to define various constants used throughout Compas.
        /// This is where the only differences between the Compas Application and the PC Emulator can be specified.
        /// </summary>
        public static bool IsEmulatingCan
        {
            get
            {
                // Only the two emulator modes emulate CAN, so the default Cf mode uses real
                // hardware.
                if (CompasMode == CompasMode.CfEmulator || CompasMode == CompasMode.PcEmulator)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// These variables define the name of various aspects of the compas environment.
        /// The Strings here need to match exactly.
        /// </summary>
        public enum PXA
        {
            PXA270, PXA300
        }
        public static PXA ThePXA = PXA.PXA300;
        public static string EthChipName = "DM90001";

        public static String FlashPath = "\\FlashDisk";
        public static String DefaultWebFolder = "Compas/";

        public static bool IsRunningOnCf
        {
            get
            {
                // CfEmulator counts both as running on the compact platform and as emulating CAN.
                if ((CompasMode == CompasMode.Cf) || (CompasMode == CompasMode.CfEmulator))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        static CompasStaticVars()
        {
            TheCultureInfo = new CultureInfo("en-us");
            // This is the culture's own format object, so changes here also apply when formatting
            // with TheCultureInfo.
            TheNumberFormat = TheCultureInfo.NumberFormat;
            // Forces a period separator even when the user's regional settings override the en-US
            // defaults.
            TheNumberFormat.NumberDecimalSeparator = ".";


        }
    }

}
