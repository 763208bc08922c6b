/*
 * Declares what each platform must supply to the monitoring: its CAN drivers, firewall and
 * hardware identity entries, logging, storage paths and free space, clock, time zone and NTP
 * settings, network setup, CPU figures, watchdog, file system commit and OS upgrade. Callers reach
 * it through PlatformMgr.OsPlatformInterface, so one implementation serves the whole program.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Entry;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace ZalmeMex.OsPlatform
{
    /// <summary>
    /// The platform layer under the monitoring: the CAN drivers of the board, its storage, clock
    /// and CPU, and the board's own start-up steps. OsPlatformComputer implements it for a PC and
    /// OsPlatformLandatraWinCE for the WinCE controller.
    /// </summary>
    public interface IOsPlatform
    {
        List<ICanDriverPhy> CanDriversPhy { get; }

        OsFirewall OsFirewall { get; }

        PlatformFeatures PlatformFeatures { get; }

        IEntryString HardwarePn { get; }

        IEntryString HardwareSerial { get; }

        void SetLedsMajorMinorStatus(LedsConfig ledsConfig);

        CircularLog Logger { get; }

        void SetCircularDebug(CircularLog circularLog);

        /// <summary>
        /// FileVersionInfo2 calls this only when the file exists, counts a null result as unread,
        /// and logs any exception it throws.
        /// </summary>
        ZalmeMex.Features.Files.FileVersionInfo GetVersionInfo(string file);

        string BaseFlashPath { get; }

        string SdCardBasePath { get; }

        string CpuInfoString { get; }

        bool MustRebootBecauseTimeZoneChanged { get; }

        void UpdateBuzzer(bool buzOn);

        void DetectPlatformDetailsAndUpdateStaticVars(CompasGlobals compasGlobals);

        void ProcessEnvironmentChecks(CompasGlobals compasGlobals);

        void EventConfigurationXmlParsed(CompasGlobals compasGlobals);

        void HardResetOrReboot();

        void SetMemoryConfig();

        /// <summary>
        /// Takes the directory to measure, unlike WinceApi.GetFreeDiskSpaceInMegabyte, which always
        /// measures the drive of the flash folder.
        /// </summary>
        float StorageGetFreeDiskSpaceInMegabyte(string directory);

        /// <summary>
        /// The outcome comes back as a SetValueCode, not a bool, so the caller can tell apart more
        /// than success and failure.
        /// </summary>
        ZalmeMex.Elements.SomeEnum.SetValueCode StartOsUpgrade(string osImagePath);

        /// <summary>
        /// Two setters for one clock: pass the time to TimeSetLocal or TimeSetUtc according to the
        /// zone it is written in.
        /// </summary>
        bool TimeSetLocal(DateTime aDateTime);

        bool TimeSetUtc(DateTime aDateTime);

        bool TimeZoneSetIfNameExist(string name);

        List<string> TimeZoneGetList();

        string TimeZoneGetActual();

        bool NtpForceRefresh(bool inBackground);

        string[] NtpGetServers();

        bool NtpSetServers(string newServersCsv);

        string NtpGetTimeRefresh();

        string NtpGetTimeRefreshRecovery();

        /// <summary>
        /// The refresh periods go in as milliseconds but come back from the getters as text.
        /// </summary>
        bool NtpSetTimeRefresh(uint timeRefreshInMs);

        bool NtpSetTimeRefreshRecovery(uint timeRefreshInMs);

        void EthernetRefreshInfos(ZalmeMex.Features.Network.NetworkConfig networkConfig);

        void EthernetRefreshStatistics(ZalmeMex.Features.Network.NetworkConfig networkConfig);

        void ApplyNetworkConfig(ZalmeMex.Features.Network.NetworkConfig networkConfig);

        void UpdateSpeedDuplexConfig(ZalmeMex.Features.Network.NetworkConfig.NetworkMode networkMode);

        void AppendInternalSystemConfiguration(StringBuilder strB);

        float GetCpuUsage();

        float GetCpuFrequency();

        float GetCpuTemperature();

        bool ClearWatchdog();

        bool FileIsValidForOsUpgrade(string fname);

        void CommitFileSystem(bool forceClearCache);

        bool Truncate(string filePath, long length);

        void OnAllFeaturesStarted();

        float GetInternalStorageMemoryHealth();
    }
}
