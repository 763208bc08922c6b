using System;
using System.IO;
using ZalmeMex.Monitoring;

namespace ZalmeMex.OperatingSystem
{
    /// <summary>
    /// Calls into the operating system of the controller (memory division, free space, reset).
    /// Here they run on the operating system the program is started on.
    /// </summary>
    public static class WinceApi
    {
        /// <summary>
        /// The controller shares its RAM between storage and programs and gives the programs
        /// their part at start. A desktop operating system has no such division: nothing to set.
        /// </summary>
        public static void SetProgramMemory()
        {
        }

        /// <summary>
        /// Free space, in megabytes, of the drive that holds the flash folder
        /// (CompasStaticVars.FlashPath): the drive whose root is the longest start of its full path.
        /// </summary>
        public static float GetFreeDiskSpaceInMegabyte()
        {
            string path = Path.GetFullPath(CompasStaticVars.FlashPath);
            DriveInfo best = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string root = drive.RootDirectory.FullName;
                if (drive.IsReady && path.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                    (best == null || root.Length > best.RootDirectory.FullName.Length))
                {
                    best = drive;
                }
            }
            if (best == null)
            {
                return 0;
            }
            return best.AvailableFreeSpace / (1024f * 1024f);
        }

        /// <summary>
        /// Resets the controller's hardware. A PC has no such reset: the program keeps running.
        /// </summary>
        public static void HardReset()
        {
        }
    }
}
