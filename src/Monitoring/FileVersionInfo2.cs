using System;
using System.IO;
using ZalmeMex.Features.Platform;

namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// The version information of a file as the platform reads it (CompasAutoCorrect checks a
    /// driver with it): Isok when the file exists and its version could be read.
    /// </summary>
    internal class FileVersionInfo2
    {
        public readonly bool Isok;
        public readonly ZalmeMex.Features.Files.FileVersionInfo VersionInfo;

        public FileVersionInfo2(CompasGlobals compasMonitoringGlobals, string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    VersionInfo = PlatformMgr.OsPlatformInterface.GetVersionInfo(path);
                    Isok = VersionInfo != null;
                }
            }
            catch (Exception exc)
            {
                compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(exc);
            }
        }
    }
}
