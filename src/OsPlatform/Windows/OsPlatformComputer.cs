/*
 * Adapts the program's platform interface to an ordinary Windows PC, where most board-level
 * hardware is absent. Real Windows services are used only for a few things: performance counters
 * for CPU load and temperature, the local and UTC clock, file version data, file truncation and an
 * exit signal that stops all threads. Most other members return fixed values or do nothing, so
 * callers get neutral answers instead of hardware access. CompasGlobals must be assigned before
 * EthernetRefreshInfos runs in PC modes, before SetHttps creates its tunnel and before an exit
 * event can log and stop threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Network;
using ZalmeMex.Features.OsAccount;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using Alpha.CompasPc.PeakCan;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;

namespace ZalmeMex.OsPlatform.Windows
{
    public class OsPlatformComputer : IOsPlatform
    {
        /// <summary>
        /// Static, so one processor-load counter is shared by every instance. It is null when
        /// registration failed, and GetCpuUsage then reports 0.
        /// </summary>
        private static PerformanceCounter _cpuCounter;
        /// <summary>
        /// Shared thermal-zone counter. It is null when it could not be created, or after a failed
        /// read in GetCpuTemperature.
        /// </summary>
        private static PerformanceCounter _cpuTemp;
        /// <summary>
        /// Backing field for the lazily created Logger. It is separate from _circularLog, which
        /// SetCircularDebug sets.
        /// </summary>
        private CircularLog _logger;

        private readonly WinExitSignal _winExitSignal;
        private readonly PlatformFeatures _platformFeatures;
        private readonly EntString _hardwarePn;
        private readonly EntString _hardwareSerial;
        private CircularLog _circularLog;
        private string _fileOsToUdpate = "";
        private string _filenameOsToUpdate = "";
        private WinStunnel _winStunnel;
        /// <summary>
        /// Initialised to -1 but not read by GetCpuFrequency, which always returns NaN.
        /// </summary>
        private static float? _cpuFreq = -1;
        private Dictionary<string, IOsAccount> _osAccounts;
        /// <summary>
        /// A static lock guarding the per-instance _osAccounts. All instances therefore serialise
        /// their first account build on the same object.
        /// </summary>
        private static object _locker = new object();

        public CompasGlobals CompasGlobals { get; set; }

        public OsFirewall OsFirewall
        {
            get { return OsFirewallNotAvailable.FakeOsFirewall; }
        }

        /// <summary>
        /// Creates both counters once per process. A rate counter's first NextValue gives no real
        /// reading, so each counter is primed here and the first real poll returns a meaningful
        /// value. Each counter fails on its own: it is disposed, set to null and reported on the
        /// console, and the other counter is not affected.
        /// </summary>
        static OsPlatformComputer()
        {
            try
            {
                _cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                _cpuCounter.NextValue();
            }
            catch (Exception)
            {
                if (_cpuCounter != null)
                {
                    _cpuCounter.Dispose();
                }
                _cpuCounter = null;
                Console.WriteLine("Could not register CPU Processor Usage, cpu usage won't be available");
            }
            try
            {
                _cpuTemp = new PerformanceCounter("Thermal Zone Information", "Temperature", "\\_TZ.THM0");
                _cpuTemp.NextValue();
            }
            catch (Exception)
            {
                if (_cpuTemp != null)
                {
                    _cpuTemp.Dispose();
                }
                _cpuTemp = null;
                Console.WriteLine("Could not register CPU Temperature Usage, cpu usage won't be available");
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards. The check is not locked, so two first
        /// accesses at the same moment could each create a log.
        /// </summary>
        public CircularLog Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new CircularLog("OS", 200);
                }
                return _logger;
            }
        }

        public IEntryString HardwarePn
        {
            get { return _hardwarePn; }
        }

        public IEntryString HardwareSerial
        {
            get { return _hardwareSerial; }
        }

        /// <summary>
        /// Fixes the feature flags and hardware identity strings for a PC build. It also publishes
        /// the OS version string as the BSP version.
        /// </summary>
        public OsPlatformComputer(List<ICanDriverPhy> canDrivers)
        {
            _platformFeatures = new PlatformFeatures
                {
                    ApWifi = false,
                    Buzzer = true,
                    Ethernet0 = true,
                    Ethernet1 = false,
                    TouchScreen = true,
                    RedudantPowerSupply = false,
                };
            _hardwarePn = new EntString("Computer");
            _hardwareSerial = new EntString("NotEmulated");

            // If the exit hook cannot be created, the failure is only printed and _winExitSignal
            // stays null. The process then runs without a shutdown callback.
            try
            {
                _winExitSignal = new WinExitSignal();
                _winExitSignal.Exit += EventExit;
            }
            catch (Exception)
            {
                Console.WriteLine("Cannot register exit event: I guess you like Apple ... ");
            }

            CompasStaticVars.BspVersion = Environment.OSVersion.VersionString;
            CanDriversPhy = canDrivers;
        }

        /// <summary>
        /// Runs on the exit signal. If no globals are attached yet, it only prints the message.
        /// Otherwise it brackets StopAllThreads with debug entries, so the log shows whether the
        /// stop returned.
        /// </summary>
        private void EventExit(object o, EventArgs args)
        {
            Console.WriteLine("COMPAS TERMINATION SIGNAL RECEIVED");
            if (CompasGlobals != null)
            {
                CompasGlobals.Debug.AddToListDebug("Compas " + Assembly.GetExecutingAssembly().GetName().Version + " is stopping");
                CompasGlobals.Threads.StopAllThreads();
                CompasGlobals.Debug.AddToListDebug("Compas " + Assembly.GetExecutingAssembly().GetName().Version + " has stopped");
            }
        }

        #region IBsp Members

        public PlatformFeatures PlatformFeatures
        {
            get { return _platformFeatures; }
        }

        /// <summary>
        /// The directory holding the running assembly, always ending in a separator. For example,
        /// an assembly at C:\app\x.dll gives "C:\app\".
        /// </summary>
        public string BaseFlashPath
        {
            get
            {
                var baseFlash = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
                return baseFlash;
            }
        }

        public string SdCardBasePath
        {
            get { return null; }
        }

        public string SerialRs485Path
        {
            get { return "COM7"; }
        }

        public void SetLedsMajorMinorStatus(LedsConfig ledsConfig)
        {
        }

        public void SetRelays(bool[] relays)
        {
        }

        public void UpdateBuzzer(bool buzOn)
        {
        }

        public void SetCircularDebug(CircularLog circularLog)
        {
            _circularLog = circularLog;
        }

        public List<ICanDriverPhy> CanDriversPhy { get; private set; }

        public void DetectPlatformDetailsAndUpdateStaticVars(CompasGlobals compasGlobals)
        {
        }

        public void ProcessEnvironmentChecks(CompasGlobals compasGlobals)
        {
        }

        public void EventConfigurationXmlParsed(CompasGlobals compasGlobals)
        {
        }

        public void HardResetOrReboot()
        {
        }

        public void SetMemoryConfig()
        {
        }

        public string CpuInfoString
        {
            get { return "x86 Compatible"; }
        }

        /// <summary>
        /// Copies the four numeric version parts from the Windows file version resource into the
        /// program's own type. A missing file makes the system call throw, and the exception is not
        /// caught here.
        /// </summary>
        public ZalmeMex.Features.Files.FileVersionInfo GetVersionInfo(string file)
        {
            var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);
            var verInfoC = new ZalmeMex.Features.Files.FileVersionInfo
                {
                    FileBuildPart = versionInfo.FileBuildPart,
                    FileMajorPart = versionInfo.FileMajorPart,
                    FileMinorPart = versionInfo.FileMinorPart,
                    FilePrivatePart = versionInfo.FilePrivatePart
                };

            return verInfoC;
        }

        public float StorageGetFreeDiskSpaceInMegabyte(string directory)
        {
            return 1000;
        }

        public bool MustRebootBecauseTimeZoneChanged
        {
            get { return false; }
        }

        /// <summary>
        /// The return value is true whatever the Win32 call did, because its result is not
        /// inspected.
        /// </summary>
        public bool TimeSetLocal(DateTime aDateTime)
        {
            Win32ApiTime.SetLocalTime(aDateTime);
            return true;
        }

        public bool TimeSetUtc(DateTime aDateTime)
        {
            Win32ApiTime.SetUtcTime(aDateTime);
            return true;
        }

        public bool TimeZoneSetIfNameExist(string name)
        {
            return false;
        }

        public bool NtpForceRefresh(bool inBackground)
        {
            return true;
        }

        public string[] NtpGetServers()
        {
            return null;
        }

        public bool NtpSetServers(string newServersCsv)
        {
            return true;
        }

        public List<string> TimeZoneGetList()
        {
            var timeZones = new List<string>();
            return timeZones;
        }

        public string TimeZoneGetActual()
        {
            return "Europe/Brussels";
        }

        public string NtpGetTimeRefresh()
        {
            return "NOT AVAILABLE";
        }

        public string NtpGetTimeRefreshRecovery()
        {
            return "NOT AVAILABLE";
        }

        public bool NtpSetTimeRefresh(uint timeRefreshInMs)
        {
            return true;
        }

        public bool NtpSetTimeRefreshRecovery(uint timeRefreshInMs)
        {
            return true;
        }

        /// <summary>
        /// Fills in a loopback address and mask. In the two PC modes it also builds a MAC address
        /// from the emulator's unique id.
        /// </summary>
        public void EthernetRefreshInfos(NetworkConfig networkConfig)
        {
            networkConfig.NetworkInterfaceInfoPrimary.Ipv4Address = "127.0.0.1";
            networkConfig.NetworkInterfaceInfoPrimary.Ipv4Mask = "255.255.255.0";
            if (CompasStaticVars.CompasMode == CompasMode.PcEmulator || CompasStaticVars.CompasMode == CompasMode.Pc)
            {
                //just to have unique MAC for vf emu
                var uniqueId = (int)CompasGlobals.SiteEmulator.UniqueIdForEmulation;
                // The first two MAC bytes are a fixed pair that depends on FromArmada. The last
                // four are the id's bytes from most to least significant. For example, id
                // 0x01020304 gives bytes 2 to 5 of 1, 2, 3, 4.
                networkConfig.NetworkInterfaceInfoPrimary.MacBytes[0] = 171;
                networkConfig.NetworkInterfaceInfoPrimary.MacBytes[1] = 205;
                if (!CompasGlobals.SiteEmulator.FromArmada)
                {
                    networkConfig.NetworkInterfaceInfoPrimary.MacBytes[0] = 188;
                    networkConfig.NetworkInterfaceInfoPrimary.MacBytes[1] = 222;
                }
                networkConfig.NetworkInterfaceInfoPrimary.MacBytes[2] = (byte) (uniqueId >> 24);
                networkConfig.NetworkInterfaceInfoPrimary.MacBytes[3] = (byte) (uniqueId >> 16);
                networkConfig.NetworkInterfaceInfoPrimary.MacBytes[4] = (byte) (uniqueId >> 8);
                networkConfig.NetworkInterfaceInfoPrimary.MacBytes[5] = (byte) (uniqueId >> 0);
            }
        }

        public void EthernetRefreshStatistics(NetworkConfig networkConfig)
        {
        }

        public void ApplyNetworkConfig(NetworkConfig networkConfig)
        {
        }

        public void UpdateSpeedDuplexConfig(NetworkConfig.NetworkMode networkMode)
        {
        }

        public void AppendInternalSystemConfiguration(StringBuilder strB)
        {
        }

        /// <summary>
        /// Checks run in order: the file must exist, its name must end in .bin or .img (any case),
        /// and the name must contain vf50. Each failure is logged and returned as InvalidData with
        /// the reason. Passing all checks returns CommandExecuting and keeps the path in the
        /// fields.
        /// </summary>
        public SetValueCode StartOsUpgrade(string osImagePath)
        {
            if (!File.Exists(osImagePath))
            {
                Logger.Error("File does not exist: " + osImagePath);
                return SetValueCode.InvalidData.WithInfo("File does not exist: " + osImagePath);
            }

            _fileOsToUdpate = osImagePath;
            _filenameOsToUpdate = Path.GetFileName(_fileOsToUdpate);
            if (_filenameOsToUpdate == null)
            {
                return SetValueCode.InvalidData.WithInfo("File does not exist: " + osImagePath);
            }
            bool isBinExt = _filenameOsToUpdate.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase) || _filenameOsToUpdate.EndsWith(".img", StringComparison.InvariantCultureIgnoreCase);
            if (!isBinExt)
            {
                Logger.Error("Os File Upgrade Invalid Extension: " + _filenameOsToUpdate);
                return SetValueCode.InvalidData.WithInfo("Os File Upgrade Invalid Extension: " + _filenameOsToUpdate);
            }

            // IndexOf must be greater than 0, so the token has to follow at least one character.
            // "x_vf50.img" passes, but "vf50.img" gives index 0 and is rejected.
            bool containsVf = _filenameOsToUpdate.IndexOf("vf50", StringComparison.InvariantCultureIgnoreCase) > 0;
            if (!containsVf)
            {
                Logger.Error("Os File Upgrade Invalid Platform: " + _filenameOsToUpdate);
                return SetValueCode.InvalidData.WithInfo("Os File Upgrade Invalid Platform: " + _filenameOsToUpdate);
            }
            return SetValueCode.CommandExecuting.WithInfo("The image is being installed in a background task.");
        }

        /// <summary>
        /// The tunnel helper is created only when an HTTPS port is requested. Once it exists, every
        /// later call reaches CheckState, including calls with port 0, so it can react to HTTPS
        /// being turned off.
        /// </summary>
        public bool SetHttps(uint portHttps, uint portHttp, string certificate, TlsVersion minTlsVersion)
        {
            if (portHttps != 0 && _winStunnel == null)
            {
                _winStunnel = new WinStunnel(CompasGlobals);
            }
            if (_winStunnel != null)
            {
                _winStunnel.CheckState(portHttps, portHttp, certificate, minTlsVersion);
            }
            return true;
        }

        /// <summary>
        /// The counter gives the load since its previous NextValue call. Calling this more often
        /// shortens the sampled interval.
        /// </summary>
        public float GetCpuUsage()
        {
            if (_cpuCounter == null)
            {
                return 0f;
            }
            return _cpuCounter.NextValue();
        }

        public float GetCpuFrequency()
        {
            return Single.NaN;
        }

        /// <summary>
        /// The thermal zone reports Kelvin, which is converted to Celsius. After the first failed
        /// read the counter is dropped: that call returns NaN and every later call returns 0.
        /// </summary>
        public float GetCpuTemperature()
        {
            if (_cpuTemp == null)
            {
                return 0f;
            }
            try
            {
                var nVal = _cpuTemp.NextValue();
                return Unit.ConvertToCelsiusFrom(nVal, Unit.TemperatureUnit.Kelvin);
            }
            catch
            {
                _cpuTemp = null;
                return Single.NaN;
            }
        }

        public bool ClearWatchdog()
        {
            return true;
        }

        public bool ServiceStartStop(string serviceName, bool start)
        {
            return false;
        }

        public bool FileIsValidForOsUpgrade(string fname)
        {
            return false;
        }

        public SetValueCode GenericOsCommandExecutionCt300(string command)
        {
            return SetValueCode.BadArgument;
        }

        public void CommitFileSystem(bool forceClearCache)
        {
        }

        /// <summary>
        /// FileMode.Open throws if the file is missing, and exceptions propagate. SetLength both
        /// shrinks and extends the file, so true means only that no exception occurred.
        /// </summary>
        public bool Truncate(string filePath, long length)
        {
            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Write))
            {
                fs.SetLength(length);
                fs.Close();
                return true;
            }
        }

        /// <summary>
        /// Only HttpsTlsVersionConfiguration is reported as supported. Every other value, including
        /// ones not listed, gives false.
        /// </summary>
        public bool HasOsFeature(ESupportedOsFeature supportedOsFeature)
        {
            switch (supportedOsFeature)
            {
                case ESupportedOsFeature.CanMakeCoffe:
                    return false;
                case ESupportedOsFeature.HttpsTlsVersionConfiguration:
                    return true;
            }
            return false;
        }

        public LimitedProcess GetLimitedProcess(ProcessStartInfo processStartInfo)
        {
            return new LimitedProcess(processStartInfo);
        }

        public bool SetUserContainerLimits(OsContainerLimits limitations)
        {
            return false;
        }

        /// <summary>
        /// The two fake accounts are built once, under the lock, and only in emulation mode.
        /// Outside it the field is returned as it is, which is null unless an emulation-mode call
        /// already built it.
        /// </summary>
        public Dictionary<string, IOsAccount> GetOsAccounts()
        {
            if (CompasStaticVars.IsEmulationMode)
            {
                lock (_locker)
                {
                    if (_osAccounts == null)
                    {
                        _osAccounts = new Dictionary<string, IOsAccount>
                        {
                            {"compas_user", new FakeOsAccount("compas_user")},
                            {"root", new FakeOsAccount("root")}
                        };
                    }
                }
            }
            return _osAccounts;
        }

        public StringBuilder JournalCtl(int lastLines)
        {
            var sb = new StringBuilder();
            sb.Append("Not Supported");
            return sb;
        }

        public void OnAllFeaturesStarted()
        {
        }

        public float GetInternalStorageMemoryHealth()
        {
            return Single.NaN;
        }

        #endregion
    }
}
