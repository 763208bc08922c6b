/*
 * Checks the controller's startup, network, serial, USB and component-version settings and
 * corrects them where they differ. Registry fixes go through RegistryHelper, which reports through
 * a ref flag whether anything changed. Components that must be replaced are queued by adding one
 * entry to each of three parallel lists passed by ref: file name, destination file name and
 * destination folder. Every method that queues a file adds to all three lists together, so the
 * same index describes one copy. Each method returns true when it changed or queued something,
 * meaning a copy or restart is needed; the version checks also post a warning event to the site.
 */
namespace ZalmeMex.Monitoring;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using ZalmeMex.Helpers;
using ZalmeMex.Elements;
using ZalmeMex.OneWire;
using ZalmeMex.Strings;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;

internal class CompasAutoCorrect
{
    /// <summary>
    /// Checks the rtc bug.
    /// </summary>
    /// <param name="compasMonitoringGlobals">The compas monitoring globals.</param>
    /// <param name="listFileName">Name of the list file.</param>
    /// <param name="listDestinationFileName">Name of the list destination file.</param>
    /// <param name="listFolderDestinationName">Name of the list folder destination.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CheckRtcBug(ZalmeMex.Monitoring.CompasGlobals compasMonitoringGlobals,
        ref List<string> listFileName, ref List<string> listDestinationFileName, ref List<string> listFolderDestinationName)
    {

        // RTC handling only applies in Cf mode; every other mode returns false at once, with no
        // registry access and nothing queued.
        if (CompasStaticVars.CompasMode != CompasMode.Cf) return false;
        try
        {
            const string pathRtcsync = "\\Windows\\rtcsync.exe";
            var rtcsyncFileInfo = new FileVersionInfo2(compasMonitoringGlobals, pathRtcsync);
            // Prefers the rtcsync.exe under \Windows when FileVersionInfo2 reports it as usable.
            // Otherwise it falls back to RTCSync.exe under the application path, which is the copy
            // that may need to be installed.
            var pRtcsync = rtcsyncFileInfo.Isok ? pathRtcsync : compasMonitoringGlobals.GetFullPath("\\RTCSync.exe");
            var updated = false;
            // Makes the "Launch48" value under \init point at the chosen executable; updated
            // becomes true only if the stored value had to be rewritten.
            RegistryHelper.UpdateRegisteryIfNecessary("\\init", "Launch48", pRtcsync, RegistryValueKind.String, ref updated);
            // A correction is reported either when the registry changed or when the chosen
            // executable is missing, so a lost file is reinstalled even if the registry was
            // already correct.
            if (updated || !File.Exists(pRtcsync))
            {
                // Only the application's own RTCSync.exe is queued for copying. The \Windows path
                // contains "Windows" (an ordinal, case-sensitive match), so that copy is never
                // queued.
                if (pRtcsync.IndexOf("Windows", System.StringComparison.Ordinal) == -1)
                {
                    //update the RTCSync.exe
                    listFileName.Add("RTCSync.exe");
                    listDestinationFileName.Add("RTCSync.exe");
                    listFolderDestinationName.Add(compasMonitoringGlobals.GetFullPath(""));
                }
                //update the registry..
                compasMonitoringGlobals.Site.AddEvent(new ElementEvent(0,
                    StrPtrWithParams.New(CStr._site.UpdateXComponent, "RTC driver"), CStr._site.Others, null, SomeEnum.SeverityType.Warning, SomeEnum.EventType.Information));
                compasMonitoringGlobals.Debug.DebugStrings.AddString("Registry corrected in order to use " + pRtcsync);
                return true;
            }
            compasMonitoringGlobals.Debug.DebugStrings.AddString(pRtcsync + " is used for RTC");
            return false;
        }
        catch (Exception exc)
        {
            compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(exc);
            return false;
        }
    }

    /// <summary>
    /// Corrects the BSP3 phy disabled.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CorrectBsp3PhyDisabled()
    {
        var updated = false;
        // Sets LinkProbeInterval to 0 under the Parms key of the Ethernet chip named in
        // CompasStaticVars. The return value tells whether the stored value differed.
        RegistryHelper.UpdateRegisteryIfNecessary("\\Comm\\" + CompasStaticVars.EthChipName + "\\Parms", "LinkProbeInterval", 0, RegistryValueKind.DWord, ref updated);
        return updated;
    }

    /// <summary>
    /// Disables the ip v6 vf50.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool DisableIpV6Vf50()
    {
        var updated = false;
        // Limits the AFD "Stacks" value to "tcpstk" and reports whether it had to be rewritten.
        RegistryHelper.UpdateRegisteryIfNecessary("\\Comm\\AFD", "Stacks", "tcpstk", RegistryValueKind.String, ref updated);

        return updated;
    }
    /// <summary>
    /// Installs the one wire.
    /// </summary>
    /// <param name="compasMonitoringGlobals">The compas monitoring globals.</param>
    /// <param name="listFileName">Name of the list file.</param>
    /// <param name="listDestinationFileName">Name of the list destination file.</param>
    /// <param name="listFolderDestinationName">Name of the list folder destination.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool InstallOneWire(CompasGlobals compasMonitoringGlobals, ref List<string> listFileName, ref List<string> listDestinationFileName, ref List<string> listFolderDestinationName)
    {
        // The result of the driver registry install is combined with a file check, so ftdiser.dll
        // is queued either after a registry change or whenever it is missing from FlashPathSystem.
        var install = OneWireController.InstallRegistryDriver();
        if (install || !File.Exists(compasMonitoringGlobals.FlashPathSystem + "\\ftdiser.dll"))
        {
            listFileName.Add("ftdiser.dll");
            listDestinationFileName.Add("ftdiser.dll");
            listFolderDestinationName.Add(compasMonitoringGlobals.FlashPathSystem);
            return true;
        }

        return false;


    }

    /// <summary>
    /// Checks the FTP version.
    /// </summary>
    /// <param name="compasMonitoringGlobals">The compas monitoring globals.</param>
    /// <param name="minimumVersion">The minimum version.</param>
    /// <param name="listFileName">Name of the list file.</param>
    /// <param name="listDestinationFileName">Name of the list destination file.</param>
    /// <param name="listFolderDestinationName">Name of the list folder destination.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CheckFtpVersion(CompasGlobals compasMonitoringGlobals, int[] minimumVersion, ref List<string> listFileName, ref List<string> listDestinationFileName, ref List<string> listFolderDestinationName)
    {
        // A user revision of "-" means none is set, so the factory revision is compared instead.
        var ftpServerVerParts = (CompasStaticVars.FTPServerUserRevision == "-" ? CompasStaticVars.FTPServerFactoryRevision : CompasStaticVars.FTPServerUserRevision).Split('.');

        var updateNeeded = false;
        // The revision must have exactly four dot-separated parts; any other shape forces the
        // update.
        if (ftpServerVerParts.Length == 4)
        {
            var fm0 = 0;
            var fm1 = 0;
            SomeFunctions.TryParseAndWriteInt(ftpServerVerParts[0], ref fm0);
            SomeFunctions.TryParseAndWriteInt(ftpServerVerParts[1], ref fm1);
            if (fm0 < minimumVersion[0] || (fm0 <= minimumVersion[0] && fm1 < minimumVersion[1]))
                updateNeeded = true;
        }
        else
            updateNeeded = true;
        if (updateNeeded)
        {
            listFileName.Add("Compas_FtpServer.exe");
            listDestinationFileName.Add("Compas_FtpServer.exe");
            // The FTP server is copied into the user path, unlike the starter, which goes under
            // \AutoRun.
            listFolderDestinationName.Add(compasMonitoringGlobals.GetFullPathUser(""));
            compasMonitoringGlobals.Site.AddEvent(new ElementEvent(0,
                StrPtrWithParams.New(CStr._site.UpdateXComponent, "FTP Component"), CStr._site.Others, null, SomeEnum.SeverityType.Warning, SomeEnum.EventType.Information));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks the starter version.
    /// </summary>
    /// <param name="compasMonitoringGlobals">The compas monitoring globals.</param>
    /// <param name="minimumVersion">The minimum version.</param>
    /// <param name="listFileName">Name of the list file.</param>
    /// <param name="listDestinationFileName">Name of the list destination file.</param>
    /// <param name="listFolderDestinationName">Name of the list folder destination.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CheckStarterVersion(CompasGlobals compasMonitoringGlobals, int[] minimumVersion, ref List<string> listFileName, ref List<string> listDestinationFileName, ref List<string> listFolderDestinationName)
    {
        const string currentElem = "\\AutoRun\\Compas_Starter.exe";

        //c_i compte le temps encour pour le bloquage lock si starter de aide est en train de run
        var updateNeeded = false;
        // The starter revision comes from PlatformMgr and is compared with the same four-part,
        // major/minor rule as the FTP server.
        var ftpStarterVerParts = PlatformMgr.StarterRevision.Split('.');

        if (ftpStarterVerParts.Length == 4)
        {

            var fm0 = 0;
            var fm1 = 0;
            SomeFunctions.TryParseAndWriteInt(ftpStarterVerParts[0], ref fm0);
            SomeFunctions.TryParseAndWriteInt(ftpStarterVerParts[1], ref fm1);
            if (fm0 < minimumVersion[0] || (fm0 <= minimumVersion[0] && fm1 < minimumVersion[1]))
                updateNeeded = true;
        }
        else
            updateNeeded = true;
        if (updateNeeded)
        {
            #region Compas_Starter needs update
            listFileName.Add("Compas_Starter.exe");
            listDestinationFileName.Add("Compas_Starter.exe");
            listFolderDestinationName.Add(compasMonitoringGlobals.GetFullPath("\\AutoRun"));
            compasMonitoringGlobals.Site.AddEvent(new ElementEvent(0,
                StrPtrWithParams.New(CStr._site.UpdateXComponent, "Starter Component"), CStr._site.Others, null, SomeEnum.SeverityType.Warning, SomeEnum.EventType.Information));

            // Counts the waits for a running starter to exit.
            int c_i = 0;
            // The process path is resolved once and then polled up to 15 times at 2 s intervals,
            // so this blocks for at most about 30 s. It returns true whether or not the process
            // has stopped by then.
            for (var processName = compasMonitoringGlobals.GetFullPath(currentElem);
                ThreadsHelper.ProcessIsRunning(processName) && c_i < 15;
                c_i++)
            {
                compasMonitoringGlobals.Debug.DebugStrings.AddString("Compas_Starter.exe still running, Waiting (" + c_i + "/15)...");
                Thread.Sleep(2000);
            }
            return true;
            #endregion
        }
        return false;
    }

    /// <summary>
    /// Checks the registry configuration for RS 485 devices.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CheckRegistryConfigForRs485()
    {
        var vf50 = CompasStaticVars.ThePXA == CompasStaticVars.PXA.VF50;
        var restartRequired = false;

        // On non-MCU hardware the RS-485 port is configured; on MCU hardware only VF50 is touched,
        // and an MCU that is not VF50 returns false with no change.
        if (PlatformMgr.Hardware != ControllerHardware.MCU)
        {
            // VF50 uses UARTB for RS-485 and other processors use Serial2. The RTS polarity value
            // name differs between them as well.
            var subKeyPath = vf50 ? "\\Drivers\\BuiltIn\\UARTB" : "\\Drivers\\BuiltIn\\Serial2";
            using (var stkComRs485 = Registry.LocalMachine.OpenSubKey(subKeyPath, true))
            {
                // If the port key does not exist, its per-key settings are skipped, but on VF50
                // UARTA is still updated below.
                if (stkComRs485 != null)
                {
                    var keyName = CompasStaticVars.ThePXA == CompasStaticVars.PXA.VF50 ? "RTSPol" : "RTS_Pol";
                    // RTS polarity is written as 0 only on VF50 running BSP "VF1.2.1"; every other
                    // combination gets 1.
                    RegistryHelper.UpdateKeyIfNecessary(stkComRs485, keyName,
                        CompasStaticVars.ThePXA == CompasStaticVars.PXA.VF50 && CompasStaticVars.BspVersion == "VF1.2.1" ? 0 : 1
                        , RegistryValueKind.DWord, ref restartRequired);
                    RegistryHelper.UpdateKeyIfNecessary(stkComRs485, "RTSToggleAlwaysOn", 1, RegistryValueKind.DWord, ref restartRequired);

                    if (vf50)
                        RegistryHelper.UpdateKeyIfNecessary(stkComRs485, "Dll", "vybrid_serial.dll", RegistryValueKind.String, ref restartRequired);

                    stkComRs485.Close();
                }
            }

            if (vf50)
                RegistryHelper.UpdateRegisteryIfNecessary("\\Drivers\\BuiltIn\\UARTA", "Dll", "vybrid_serial.dll", RegistryValueKind.String, ref restartRequired);
        }
        else if (vf50)
        {
            // On MCU hardware with VF50, all three UART keys are pointed at "_vybrid_serial.dll"
            // instead of "vybrid_serial.dll".
            RegistryHelper.UpdateRegisteryIfNecessary("\\Drivers\\BuiltIn\\UARTA", "Dll", "_vybrid_serial.dll", RegistryValueKind.String, ref restartRequired);
            RegistryHelper.UpdateRegisteryIfNecessary("\\Drivers\\BuiltIn\\UARTB", "Dll", "_vybrid_serial.dll", RegistryValueKind.String, ref restartRequired);
            RegistryHelper.UpdateRegisteryIfNecessary("\\Drivers\\BuiltIn\\UARTC", "Dll", "_vybrid_serial.dll", RegistryValueKind.String, ref restartRequired);
        }
        // restartRequired is passed to every registry update in this method, so the result
        // reflects the changes they reported.
        return restartRequired;
    }

    /// <summary>
    /// Checks the registry configuration for us bv f50.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CheckRegistryConfigForUSbVF50()
    {
        var restartRequired = false;
        // BSP "VF1.2.1" gets HighSpeed 0 on the USB function and both host controllers; any other
        // BSP version gets 1.
        var is121 = CompasStaticVars.BspVersion == "VF1.2.1";
        RegistryHelper.UpdateRegisteryIfNecessary("\\Drivers\\BuiltIn\\UFN", "HighSpeed", is121 ? 0 : 1, RegistryValueKind.DWord, ref restartRequired);
        RegistryHelper.UpdateRegisteryIfNecessary("\\Drivers\\BuiltIn\\HCD_HSH1", "HighSpeed", is121 ? 0 : 1, RegistryValueKind.DWord, ref restartRequired);
        RegistryHelper.UpdateRegisteryIfNecessary("\\Drivers\\BuiltIn\\HCD_HSH2", "HighSpeed", is121 ? 0 : 1, RegistryValueKind.DWord, ref restartRequired);
        return restartRequired;
    }
}
