/*
 * At startup on the compact framework, runs a series of device checks and applies the corrections
 * they report. The OS major version decides which checks run. The RTC, FTP and starter checks fill
 * three shared lists by ref, and those lists later steer the extraction of an embedded archive.
 * Each check's result decides whether the registry is saved, the network configuration is applied,
 * binaries are extracted, a warning event is added and a reboot is requested.
 */
#region

using System;
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Platform;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;

#endregion

namespace ZalmeMex.OsPlatform.WinCE {
    public static class WinCeStartup {
        /// <summary>
        /// Does the start up of the autocorrect by envoiromentalization.
        /// </summary>
        /// <param name="compasMonitoringGlobals">compassMonitoringGlobals</param>
        public static void StartUpAutoCorrect(CompasGlobals compasMonitoringGlobals) {            
            // Returns at once off the compact framework, so on other platforms no check, registry
            // save or extraction takes place.
            if (!PlatformMgr.IsRunningOnCf) return;
            try {
                // These lists start empty and are filled by ref by the RTC, FTP and starter
                // checks. They are only read when they are passed to the extraction below, which
                // uses them to decide which files, folders and licenses it handles.
                List<string> filesToDelete = new List<string>();
                List<string> folderToDelete = new List<string>();
                List<string> licenseToDelete = new List<string>();
                bool correctRtc = false;
                bool correctLinkProbeTime = false;
                bool correctIpV6 = false;
                bool correctUsbConfig = false;
                // A major version below 6 runs the RTC and Ethernet link-probe checks, and 6 or
                // higher runs the IPv6 and USB checks. For example, on major version 5 the IPv6
                // and USB flags stay false.
                if (Environment.OSVersion.Version.Major < 6) {
                    correctRtc = CompasAutoCorrect.CheckRtcBug(compasMonitoringGlobals, ref filesToDelete, ref folderToDelete,
                                                            ref licenseToDelete);
                    compasMonitoringGlobals.LogMgr.Logger.NoticeAccurate("Checking RTC(" + correctRtc + ")");
                    correctLinkProbeTime = CompasAutoCorrect.CorrectBsp3PhyDisabled();
                    compasMonitoringGlobals.LogMgr.Logger.NoticeAccurate("Checking Ethernet linkProbeTime(" + correctLinkProbeTime + ")");
                } else {
                    correctIpV6 = CompasAutoCorrect.DisableIpV6Vf50();
                    compasMonitoringGlobals.LogMgr.Logger.NoticeAccurate("Checking IPV6 Disabled(" + correctIpV6 + ")");
                    correctUsbConfig = CompasAutoCorrect.CheckRegistryConfigForUSbVF50();
                    compasMonitoringGlobals.LogMgr.Logger.NoticeAccurate("Checking USB flag(" + correctUsbConfig + ")");
                }
                bool correctRunWait = false;
                // The RS485, FTP and starter checks run whatever the OS version is.
                bool correctRegistryConfigForRs485 = CompasAutoCorrect.CheckRegistryConfigForRs485();
                compasMonitoringGlobals.LogMgr.Logger.NoticeAccurate("Checking RS485 registry(" + correctRegistryConfigForRs485 + ")");
                bool correctFtpBinary = CompasAutoCorrect.CheckFtpVersion(compasMonitoringGlobals,
                                                                       new int[] {2, 32}, ref
                                                                                                           filesToDelete,
                                                                       ref folderToDelete, ref licenseToDelete);
                compasMonitoringGlobals.LogMgr.Logger.NoticeAccurate("Checking FTP Server(" + correctFtpBinary + ")");
                bool correctStarterBinary = CompasAutoCorrect.CheckStarterVersion(compasMonitoringGlobals,
                                                                               new int[] {2, 26},
                                                                               ref filesToDelete,
                                                                               ref folderToDelete, ref licenseToDelete);

                compasMonitoringGlobals.LogMgr.Logger.NoticeAccurate("Checking Starter(" + correctStarterBinary + ")");
                // The registry is saved only when a flag from a registry-type check is set. A
                // correction that touches only the FTP or starter binary skips this save.
                if (correctRtc || correctRunWait || correctLinkProbeTime || correctIpV6 || correctUsbConfig || correctRegistryConfigForRs485) {
                    RegistryHelper.SaveRegistry(compasMonitoringGlobals.LogMgr.Logger, "AutoStartCorrection");
                }
                // The network configuration is reapplied only for the link-probe and IPv6
                // corrections.
                if (correctLinkProbeTime || correctIpV6) {
                    compasMonitoringGlobals.NetworkConfig.ApplyChanges();
                }
                // extract the new files
                if (correctRtc || correctRunWait || correctStarterBinary || correctFtpBinary) {
                    // Extraction needs more than 3 MB free on the storage of the file manager's
                    // root path. With exactly 3 MB it falls to the not-enough-space event, so
                    // nothing is extracted and no reboot is flagged.
                    if (
                        PlatformMgr.OsPlatformInterface.StorageGetFreeDiskSpaceInMegabyte(compasMonitoringGlobals.FileMgr.GetFullPath(""))
                        > 3) {
                        CompressionHelper.ExtractFilesToFolderAndRenameIt("ZalmeMex.EmbeddedResources.BinariesZipped.zip", filesToDelete,
                                                                          folderToDelete, licenseToDelete, true);
                        // A warning event is added and a reboot is requested after the RTC,
                        // starter or FTP correction.
                        if (correctRtc || correctStarterBinary || correctFtpBinary) {
                            compasMonitoringGlobals.Site.AddEvent(ElementEvent.NewInformation(CStrSite.AllComponentsUpdated,
                                                                                             CStrSite.Others, null,
                                                                                             SomeEnum.SeverityType.Warning));
                            compasMonitoringGlobals.RebootMgr.MustReboot = true;
                        }
                        // Component revisions are detected again after the starter or FTP binary
                        // has been replaced from the archive.
                        if (correctStarterBinary || correctFtpBinary) {
                            compasMonitoringGlobals.FileMgr.DetectSoftwareRevisionOfComponents();
                        }
                    } else {
                        compasMonitoringGlobals.Site.AddEvent(ElementEvent.NewInformation(CStrSite.NotEnoughSpaceToUpdate,
                                                                                         CStrSite.Others, null,
                                                                                         SomeEnum.SeverityType.Warning));
                    }
                }                
            } catch (Exception exc) {
                // The exception is logged and then rethrown, so the caller still sees the failure.
                // Corrections made before the throw, such as a saved registry, stay in place.
                compasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(exc);
                throw;
            }
        }
    }
}
