using System;
using System.Globalization;
using ZalmeMex.Features.Platform;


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
        /// Same test as IsEmulatingCan, under the name the web pages and Modbus devices read.
        /// </summary>
        public static bool IsEmulationMode
        {
            get { return IsEmulatingCan; }
        }

        /// <summary>
        /// Revisions of the controller's FTP server (user copy, factory copy), as PlatformMgr holds
        /// them: "-" where none is installed, as on the PC.
        /// </summary>
        public static string FTPServerUserRevision
        {
            get { return PlatformMgr.FtpServerUserRevision; }
        }

        public static string FTPServerFactoryRevision
        {
            get { return PlatformMgr.FtpServerFactoryRevision; }
        }

        /// <summary>
        /// Tick count and local time as the rest of the program reads them. This version runs no
        /// refresh loop of its own, so each read takes the current value.
        /// </summary>
        public static int CachedTickCount
        {
            get { return Environment.TickCount; }
        }

        public static DateTime CachedNow
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// The unsigned cast keeps the elapsed time right across the wrap of the tick count.
        /// </summary>
        public static bool CachedTimeIsUp(int startTick, int millisecond)
        {
            UInt32 timeElapsed = (UInt32)(CachedTickCount - startTick);
            return timeElapsed >= millisecond;
        }

        /// <summary>
        /// Nothing is held between reads (see CachedTickCount), so there is nothing to refresh.
        /// </summary>
        public static void RefreshCachedEnvironment()
        {
        }

        /// <summary>
        /// These variables define the name of various aspects of the compas environment.
        /// The Strings here need to match exactly.
        /// </summary>
        public enum PXA
        {
            PXA270, PXA300, VF50
        }
        public static PXA ThePXA = PXA.PXA300;
        public static string EthChipName = "DM90001";

        /// <summary>
        /// Version of the platform (operating system) the program runs on, as the platform
        /// reports it.
        /// </summary>
        public static string BspVersion = "UNKNOWN";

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
