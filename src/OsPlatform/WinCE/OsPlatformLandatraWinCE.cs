/*
 * Windows CE implementation of the platform interface, covering hardware and BSP detection,
 * Ethernet settings, time zone and NTP settings, a registry dump and OS image flashing.
 * DetectPlatformDetailsAndUpdateStaticVars reads board data through the first CAN driver and then
 * resolves the Ethernet chip name. The network methods later use that name to build registry paths
 * under \Comm and to rebind the adapter. Most setters go through RegistryHelper, which reports
 * whether a value changed, and the registry is saved only when one did. An OS upgrade is checked
 * on the caller's thread, then run on a background thread guarded by an interlocked busy flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Network;
using ZalmeMex.Features.OsAccount;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Threads;
using ZalmeMex.Helpers;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ZalmeMex.OperatingSystem;
using Microsoft.Win32;
using FileVersionInfo = ZalmeMex.Features.Files.FileVersionInfo;


namespace ZalmeMex.OsPlatform.WinCE
{
    /// <summary>
    /// Implementation of <see cref="IOsPlatform"/> for the WinCE platform
    /// </summary>
    public class OsPlatformLandatraWinCE : IOsPlatform
    {
        /// <summary>
        /// Adapter names matched in GetMyAdaptersInfo. Whichever one is found becomes
        /// PlatformMgr.EthChipName, which forms the \Comm registry path and the ndisconfig rebind
        /// argument.
        /// </summary>
        public const string Dm90001 = "DM90001";
        public const string Ax887961 = "AX887961";
        public const string Enet2 = "ENET2";

        /// <summary>
        /// Created on first read of Logger, so every method that logs shares one "OS" log.
        /// </summary>
        private CircularLog _logger;

        /// <summary>
        /// Set once in the constructor. Only the first Ethernet interface is reported as present.
        /// </summary>
        private readonly PlatformFeatures _platformFeatures;

/// <summary>
/// _lastValueStatus
/// </summary>
        private bool _lastValueStatus;

/// <summary>
/// Hardware part number string
/// </summary>
        private readonly EntString _hardwarePn;
/// <summary>
/// Hardware serial string
/// </summary>
        private readonly EntString _hardwareSerial;

        /// <summary>
        /// Native board query. DetectPlatformDetailsAndUpdateStaticVars reads bits 4 to 7 of the
        /// result to choose the controller hardware.
        /// </summary>
        [DllImport("minenor_libscpp.dll", EntryPoint = "getHardwareTypeAndRev")]
        public static extern int getHardwareTypeAndRev();

        /// <summary>
        /// Stays -1 until DetectPlatformDetailsAndUpdateStaticVars runs in Cf mode. CpuInfoString
        /// maps it to a name, so -1 reads as "Unknown".
        /// </summary>
        public int CpuType;

        /// <summary>
        /// Set to -1 by the constructor. Detection overwrites it, and with no readable driver the
        /// value becomes 0. CpuInfoString appends ",NoInt" only when it is exactly 1.
        /// </summary>
        public int HasNoInterrupt;

        /// <summary>
        /// Holds the last NTP refresh process, so NtpForceRefresh can refuse to start another while
        /// this one is still running.
        /// </summary>
        private Process _sntpProc;

        /// <summary>
        /// Called twice in GetMyAdaptersInfo: first with a zero pointer so it writes the needed
        /// buffer size into pOutBufLen, then with a buffer of that size.
        /// </summary>
        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", SetLastError = true)]
        static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref Int32 pOutBufLen);

        /// <summary>
        /// Static cache filled by the first TimeZoneGetList call and shared by all instances. Later
        /// changes to the registry are not read again.
        /// </summary>
        private static List<string> _timeZoneIds;


        /// <summary>
        /// The first two entries of the adapter linked list. _myEthernet points at whichever of
        /// them has one of the known chip names.
        /// </summary>
        private IpAdapterInfo _myAdapter1;
        private IpAdapterInfo _myAdapter2;
        private IpAdapterInfo _myEthernet;


/// <summary>
/// _fileOsToUdpate
/// </summary>
        private string _fileOsToUdpate;

/// <summary>
/// _fileOsToUdpateInTemp
/// </summary>
        private string _fileOsToUdpateInTemp;
/// <summary>
/// _filenameOsToUpdate
/// </summary>
        private string _filenameOsToUpdate;

        /// <summary>
        /// 0 when idle and 1 while an upgrade is being validated or run. StartOsUpgrade sets it
        /// with CompareExchange, and every exit path of StartOsUpgrade and ThreadUpdateOs sets it
        /// back to 0.
        /// </summary>
        private int _osUpgradeBusy;

        /// <summary>
        /// Created lazily by SetHttps the first time a nonzero HTTPS port is requested, then kept
        /// for all later calls.
        /// </summary>
        private WinStunnel _winStunnel;

        /// <summary>
        /// Gives access to the MinenorGlobals.
        /// </summary>
        public CompasGlobals MinenorGlobals { get; set; }

        /// <summary>
        /// Created on first access and not before, so methods called before any logging still get a
        /// working log.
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

        /// <summary>
        /// This platform has no firewall support, so a shared placeholder firewall object is
        /// returned.
        /// </summary>
        public OsFirewall OsFirewall
        {
            get { return OsFirewallNotAvailable.FakeOsFirewall; }
        }

        /// <summary>
        /// Starts as an empty string in the constructor. Nothing in this class fills it in.
        /// </summary>
        public IEntryString HardwarePn
        {
            get
            {
                return _hardwarePn;
            }
        }

        public IEntryString HardwareSerial
        {
            get
            {
                return _hardwareSerial;
            }
        }

/// <summary>
/// BaseFlashPath
/// </summary>
        public string BaseFlashPath
        {
            // Uses "\NOR Flash" when that directory exists and falls back to "\FlashDisk"
            // otherwise. The check runs on every read.
            get { return Directory.Exists("\\NOR Flash") ? "\\NOR Flash" : "\\FlashDisk"; }
        }
/// <summary>
/// SdCardBasePath
/// </summary>
        public string SdCardBasePath
        {
            // No SD card path is offered on this platform, so callers must handle null.
            get { return null; }
        }
/// <summary>
/// SerialRs485Path
/// </summary>
        public string SerialRs485Path
        {
            get { return "COM2"; }
        }

        /// <summary>
        /// Builds a three-bit LED byte. Bit 0 flips on every call, bit 1 is the major red LED and
        /// bit 2 is the minor yellow LED. For example, with major on and minor off, a call starting
        /// with _lastValueStatus true gives 2 + 1 = 3, and the next call gives 2.
        /// </summary>
        public void SetLedsMajorMinorStatus(LedsConfig ledsConfig)
        {
            byte value = 0;
            if (ledsConfig.MajorRedOn)
            {
                value += 2;
            }
            if (ledsConfig.MinorYellowOn)
            {
                value += 4;
            }
            if (_lastValueStatus)
            {
                value++;
            }
            // Toggled after use, so bit 0 alternates between successive calls. _lastValueStatus
            // starts true, so the first call sets it.
            _lastValueStatus = !_lastValueStatus;
            // The byte is sent only through the first CAN driver. The cast throws
            // InvalidCastException if that driver is not a CanDriverPhyMcp2515. With no drivers,
            // nothing is sent, but the toggle above has still happened.
            if (CanDriversPhy.Count > 0)
            {
                ((CanDriverPhyMcp2515) CanDriversPhy[0]).SetLedsMajorMinorStatus(value);
            }
        }

        /// <summary>
        /// Set the relays
        /// </summary>
        /// <param name="relays">The relays to set</param>
        public void SetRelays(bool[] relays)
        {

        }

        /// <summary>
        /// Plays or stops a sound by activating or deactivating the buzzer.
        /// </summary>
        /// <param name="beepOn"></param>
        public void UpdateBuzzer(bool beepOn)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        public OsPlatformLandatraWinCE(List<ICanDriverPhy> canDrivers)
        {
           
            // Fixed capability set for this board: no Wi-Fi access point, no buzzer, and Ethernet
            // on the first interface only.
            _platformFeatures = new PlatformFeatures
                                    {
                                        ApWifi = false,
                                        Buzzer = false,
                                        Ethernet0 = true,
                                        Ethernet1 = false
                                    };

            // Starting at true makes the first SetLedsMajorMinorStatus call set bit 0.
            _lastValueStatus = true;

            _hardwarePn = new EntString("");
            _hardwareSerial = new EntString("");
            
            // -1 marks "not yet detected" until DetectPlatformDetailsAndUpdateStaticVars
            // overwrites both values.
            CpuType = -1;
            HasNoInterrupt = -1;

            // Upgrade paths start empty. StartOsUpgrade fills two of them, and ThreadUpdateOs
            // fills the temp copy.
            _fileOsToUdpate = "";
            _fileOsToUdpateInTemp = "";
            _filenameOsToUpdate = "";

            // The list is kept by reference, not copied. SetLedsMajorMinorStatus uses its first
            // element, and detection reads the first CAN driver through
            // PlatformMgr.OsPlatformInterface.
            CanDriversPhy = canDrivers;
        }

        public PlatformFeatures PlatformFeatures
        {
            get { return _platformFeatures; }
        }

        public List<ICanDriverPhy> CanDriversPhy { get; private set; }

        /// <summary>
        /// Runs only in Cf mode. It fills CpuType, HasNoInterrupt, PlatformMgr.Hardware and
        /// PlatformMgr.BspVersion, then detects the Ethernet chip. In any other mode nothing is
        /// changed.
        /// </summary>
        public void DetectPlatformDetailsAndUpdateStaticVars(CompasGlobals minenorGlobals)
        {
            // Locals default to "unknown" values. If the driver cannot be read, BSP major 0
            // produces "UNKNOWN" and hardware type -1 leaves CpuType at -1.
            Int32 _bspMajor = 0;
            Int32 _bspMajorMinor = 0;
            Int32 _bspMajorMinorFull = 0;
            int _hardwareType = -1;
            int _hasNoInterrupt = 0;


            if (PlatformMgr.CompasMode == CompasMode.Cf)
            {
                try
                {
                    // Indexing an empty driver list throws, and the catch below logs it. The "as"
                    // cast gives null for a different driver type, so the board queries are then
                    // skipped.
                    CanDriverPhyMcp2515 can0 = PlatformMgr.OsPlatformInterface.CanDriversPhy[0] as CanDriverPhyMcp2515;
                    if (can0 != null)
                    {
                        can0.OsGetBspVersionInfoWithKernel(ref _bspMajor, ref _bspMajorMinor, ref _bspMajorMinorFull);
                        can0.OsGetBoardInfo(ref _hardwareType, ref _hasNoInterrupt);
                    }

                    HasNoInterrupt = _hasNoInterrupt;
                    CpuType = _hardwareType;
                    int hardwareInfo = getHardwareTypeAndRev();
                    // Uses bits 4 to 7 only. For example, hardwareInfo 0x35 gives (0x35 >> 4) &
                    // 0xF = 3, which selects Ucc. 0x05 gives 0, which selects MCU.
                    switch ((hardwareInfo >> 4) & 0xF)
                    {
                        case 0: //In Mcu dual, number 4 bloc:
                            PlatformMgr.Hardware = ControllerHardware.MCU;
                            break;
                        case 3: //In Ucc dual, number 5 bloc:
                            PlatformMgr.Hardware = ControllerHardware.Ucc;
                            break;
                        case 4: //In Ucc dual, number 3 bloc:
                            PlatformMgr.Hardware = ControllerHardware.EvaluationBoard;
                            break;
                        default:
                            PlatformMgr.Hardware = ControllerHardware.Unknown;
                            break;
                    }
                }
                catch (Exception e)
                {
                    // A failure is logged and detection continues. The BSP string below is built
                    // from whatever values were read before the exception.
                    Logger.Exception(e);
                }
                String bspVersion = String.Empty;
                // Majors 1 and 3 share one format, and only 3 adds the "VF" prefix. For example,
                // major 3, minor 1 and full 0x00010002 give "VF" + "1" + "." + "2" + ".1" =
                // "VF1.2.1". ThreadUpdateOs compares BspVersion against strings of this form.
                switch (_bspMajor)
                {
                    case 1: //Should be PXA
                    case 3://Should be baseline
                        if (_bspMajor == 3)
                        {
                            bspVersion = "VF";
                        }

                        bspVersion = bspVersion + _bspMajorMinor.ToString(StringMgr.TheCultureInfo) + ".";
                        bspVersion += (_bspMajorMinorFull & 0xFFFF).ToString(StringMgr.TheCultureInfo);
                        // The upper 16 bits of the full value are added as a third part only when
                        // nonzero. Major 1, minor 5 and full 3 give just "5.3".
                        if (_bspMajorMinorFull >> 16 != 0)
                        {
                            bspVersion = bspVersion + "." + (_bspMajorMinorFull >> 16).ToString(StringMgr.TheCultureInfo);
                        }
                        break;
                    default:
                        bspVersion = "UNKNOWN";
                        break;
                }

                PlatformMgr.BspVersion = bspVersion;
                minenorGlobals.LogMgr.Logger.NoticeAccurate("BSP: " + PlatformMgr.BspVersion);
                
                minenorGlobals.LogMgr.Logger.Notice("Detecting Ethernet Platform");
                // Must run after the steps above. It sets PlatformMgr.EthChipName, which the
                // network registry methods and UpdateLan depend on.
                DetectEthernetHardware();
            }
            
           
        }

        /// <summary>
        /// Maps the adapter name to a board, ignoring letter case. Names starting with "AX" mean
        /// Pxa300 and names starting with "ENET" mean Vf50. Anything else, including the Dm90001
        /// default used when no adapter was found, means Pxa270.
        /// </summary>
        private void DetectEthernetHardware()
        {
            

            if (EthernetChip.StartsWith("AX", StringComparison.InvariantCultureIgnoreCase))
            {
                PlatformMgr.TheSomBoard = SomBoard.Pxa300;
                PlatformMgr.EthChipName = Ax887961;
            }
            else if (EthernetChip.StartsWith("ENET", StringComparison.InvariantCultureIgnoreCase))
            {
                PlatformMgr.TheSomBoard = SomBoard.Vf50;
                PlatformMgr.EthChipName = Enet2;
            }
            else
            {
                PlatformMgr.TheSomBoard = SomBoard.Pxa270;
                PlatformMgr.EthChipName = Dm90001;
            }

        }

        public void ProcessEnvironmentChecks(CompasGlobals minenorGlobals)
        {
            WinCeStartup.StartUpAutoCorrect(minenorGlobals);
        }
        
        public void EventConfigurationXmlParsed(CompasGlobals minenorGlobals)
        {

        }


        /// <summary>
        /// Delegates directly to WinceApi.HardReset. No state in this class is saved first.
        /// </summary>
        public void HardResetOrReboot()
        {
            WinceApi.HardReset();
        }
        

        public void SetMemoryConfig()
        {
            WinceApi.SetProgramMemory(Logger);
        }

        /// <summary>
        /// Maps the CpuType codes set by detection to chip names. HasNoInterrupt equal to 1 adds a
        /// suffix, for example 8 with 1 gives "PXA300,NoInt". ThreadUpdateOs chooses its update
        /// tool by the "PXA" or "VF5" prefix of this string.
        /// </summary>
        public string CpuInfoString
        {
            get
            {
                string result = "";
                switch (CpuType)
                {
                    case 2:
                        result += "PXA320";
                        break;
                    case 8:
                        result += "PXA300";
                        break;
                    case 9:
                        result += "PXA310";
                        break;
                    case 17:
                        result += "PXA270";
                        break;
                    case 0x500000:
                        result += "VF50";
                        break;
                    default:
                        result += "Unknown";
                        break;
                }

                if (HasNoInterrupt == 1)
                {
                    result += ",NoInt";
                }

                return result;
            }
        }
        


        /// <summary>
        /// Copies the four version parts from the CE version reader into the shared type. Returns
        /// null when no version information is available for the file.
        /// </summary>
        public FileVersionInfo GetVersionInfo(string file)
        {
            WinceApi.CfFileVersionInfo version = WinceApi.CfFileVersionInfo.GetVersionInfo(file);
            if (version != null)
            {
                return new FileVersionInfo
                                      {
                                          FileBuildPart = version.FileBuildPart,
                                          FileMajorPart = version.FileMajorPart,
                                          FileMinorPart = version.FileMinorPart,
                                          FilePrivatePart = version.FilePrivatePart
                                      };   
            }
            return null;
        }

        public float StorageGetFreeDiskSpaceInMegabyte(string directory)
        {
            return WinceApi.GetFreeDiskSpaceInMegabyte(directory);
        }

        public bool MustRebootBecauseTimeZoneChanged { get; private set; }

        /// <summary>
        /// Always reports success. Whether the underlying call worked is not checked.
        /// </summary>
        public bool TimeSetLocal(DateTime aDateTime)
        {
            WinceApiTime.SetLocalTime(aDateTime);
            return true;
        }

        public bool TimeSetUtc(DateTime aDateTime)
        {
            WinceApiTime.SetUtcTime(aDateTime);
            return true;
        }

        /// <summary>
        /// Returns the \Time Zones subkey whose "Display" value equals the given name, with or
        /// without a trailing NUL character. Registry strings here can carry that NUL. Returns an
        /// empty string when the key or no match is found.
        /// </summary>
        private static string GetSubRegEntryFromName(string name)
        {
            string nameToSearch = name + "\0";
            string result = string.Empty;
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"\Time Zones", false))
            {
                if (reg != null)
                {
                    String[] subKeys = reg.GetSubKeyNames();
                    for (int i = 0; i < subKeys.Length; i++)
                    {
                        RegistryKey subKey = reg.OpenSubKey(subKeys[i]);
                        if (subKey != null)
                        {
                            // ToString on the value throws if a subkey has no "Display" value.
                            // That exception is not caught here.
                            String displayName = subKey.GetValue("Display").ToString();
                            if (displayName == name || displayName == nameToSearch)
                            {
                                result = subKeys[i];
                                break;
                            }
                        }
                    }
                    reg.Close();
                }
            }
            return result;
        }


        /// <summary>
        /// Writes the matching subkey name into \Time Zones\Default. The registry is saved and a
        /// reboot is flagged only when the value actually changed. Returns true even when the zone
        /// was already the default, and false only when the name is unknown.
        /// </summary>
        public bool TimeZoneSetIfNameExist(string name)
        {
            string subkeyToSet = GetSubRegEntryFromName(name);
            if (!string.IsNullOrEmpty(subkeyToSet))
            {
                bool changeWasMade = false;
                RegistryHelper.UpdateRegisteryIfNecessary(@"\Time Zones", "Default", subkeyToSet, RegistryValueKind.String, ref changeWasMade);
                if (changeWasMade)
                {
                    RegistryHelper.SaveRegistry(Logger, "WriteTimeZoneInRegistryIfNameExist");
                    MustRebootBecauseTimeZoneChanged = true;
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Starts the service host to refresh NTP and waits up to 5 seconds for it. Returns false
        /// without doing anything while an earlier refresh process is still running.
        /// </summary>
        public bool NtpForceRefresh(bool inBackground)
        {
            if (_sntpProc == null || _sntpProc.HasExited)
            {
                _sntpProc = new Process { StartInfo = { FileName = "\\Windows\\services.exe", Arguments = "refresh NTP0:" } };
                _sntpProc.Start();
                _sntpProc.WaitForExit(5000);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Timesvc\Server may be a single string or a multi-string value, so both forms are tried.
        /// Any other type, a missing value or a missing key returns null.
        /// </summary>
        public string[] NtpGetServers()
        {
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"\Services\Timesvc", false))
            {
                if (reg != null)
                {
                    object regValue = reg.GetValue("Server"); // can be multiple items ",".
                    string value = regValue as string;
                    if (value != null)
                    {
                        return new[] {value};
                    }
                    string[] values = regValue as string[];
                    if (values != null)
                    {
                        return values;
                    }
                    reg.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// A comma in the input switches to a multi-string value. For example, "a,b" is stored as
        /// ["a", "b"] of kind MultiString, while "a" stays a plain String. Always returns true.
        /// </summary>
        public bool NtpSetServers(string newServersCsv)
        {
            bool mustWriteMultiValue = newServersCsv.Split(',').Length > 1;
            bool changeWasMade = false;
            RegistryHelper.UpdateRegisteryIfNecessary(@"\Services\Timesvc", "Server",
                mustWriteMultiValue ? (object)newServersCsv.Split(',') : newServersCsv,
                mustWriteMultiValue ? RegistryValueKind.MultiString : RegistryValueKind.String, ref changeWasMade);
            if (changeWasMade)
            {
                RegistryHelper.SaveRegistry(Logger, "SetRegistrySNTPServer");
            }
            return true;
        }


        /// <summary>
        /// Returns the cached list if one exists. Otherwise it reads every \Time Zones "Display"
        /// value, cut at the first NUL. If the key is missing, an empty list is cached and returned
        /// from then on.
        /// </summary>
        public List<string> TimeZoneGetList()
        {
            if (_timeZoneIds != null)
            {
                return _timeZoneIds;
            }
            _timeZoneIds = new List<string>();
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"\Time Zones", false))
            {
                if (reg != null)
                {
                    String[] subkeys = reg.GetSubKeyNames();
                    for (int i = 0; i < subkeys.Length; i++)
                    {
                        RegistryKey subkey = reg.OpenSubKey(subkeys[i]);
                        if (subkey != null)
                        {
                            string wantedValue = subkey.GetValue("Display").ToString();
                            int firstZeroCharPosition = wantedValue.IndexOf("\0", StringComparison.Ordinal);
                            if (firstZeroCharPosition != -1)
                            {
                                wantedValue = wantedValue.Substring(0, firstZeroCharPosition);
                            }
                            _timeZoneIds.Add(wantedValue);
                        }
                    }
                }
            }
            return _timeZoneIds;
        }

        /// <summary>
        /// Follows the Default value to its subkey and returns that zone's display name without the
        /// trailing NUL. Any registry error is logged and yields the empty string.
        /// </summary>
        public string TimeZoneGetActual()
        {
            string result = "";
            try
            {
                using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"\Time Zones", false))
                {
                    if (reg != null)
                    {
                        string defaultString = (string) reg.GetValue("Default");
                        RegistryKey subKey = reg.OpenSubKey(defaultString);
                        if (subKey != null)
                        {
                            result = (string) subKey.GetValue("Display");
                            int firstZeroCharPosition = result.IndexOf("\0", StringComparison.Ordinal);
                            if (firstZeroCharPosition != -1)
                            {
                                result = result.Substring(0, firstZeroCharPosition);
                            }
                        }
                        reg.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Exception(exception);
                return result;
            }
            return result;
        }


        /// <summary>
        /// The registry holds the interval in milliseconds, and integer division turns it into
        /// whole hours. For example, 86400000 gives "24" and 5400000 gives "1". A missing key or
        /// value returns "NOT AVAILABLE".
        /// </summary>
        public string NtpGetTimeRefresh()
        {
            string result = "NOT AVAILABLE";
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"\Services\Timesvc", false))
            {
                if (reg != null && reg.GetValue("refresh") != null)
                {
                    result = (uint.Parse(reg.GetValue("refresh").ToString())/1000/60/60).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    reg.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Same conversion as NtpGetTimeRefresh, applied to the recovery interval value.
        /// </summary>
        public string NtpGetTimeRefreshRecovery()
        {
            string result = "NOT AVAILABLE";
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"\Services\Timesvc", false))
            {
                if (reg != null && reg.GetValue("recoveryrefresh") != null)
                {
                    result = (uint.Parse(reg.GetValue("recoveryrefresh").ToString()) / 1000 / 60 / 60).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    reg.Close();
                }
            }
            return result;
        }
        
        /// <summary>
        /// The interval is stored in milliseconds as a DWord. The registry is saved only if the
        /// value changed. Always returns true.
        /// </summary>
        public bool NtpSetTimeRefresh(uint timeRefreshInMs)
        {
            bool changeWasMade = false;
            RegistryHelper.UpdateRegisteryIfNecessary(@"\Services\Timesvc", "refresh", (int)timeRefreshInMs, RegistryValueKind.DWord, ref changeWasMade);
            if (changeWasMade)
            {
                RegistryHelper.SaveRegistry(Logger, "SetRegistryTimeRefresh");
            }
            return true;
        }

        public bool NtpSetTimeRefreshRecovery(uint timeRecoveryRefreshInMs)
        {
            bool changeWasMade = false;
            RegistryHelper.UpdateRegisteryIfNecessary(@"\Services\Timesvc", "recoveryrefresh", (int)timeRecoveryRefreshInMs, RegistryValueKind.DWord, ref changeWasMade);
            if (changeWasMade)
            {
                RegistryHelper.SaveRegistry(Logger, "SetRegistryTimeRecoveryRefresh");
            }
            return true;
        }


        /// <summary>
        /// Does nothing when not running on CE. Otherwise it reads the adapter list and keeps only
        /// its first two entries. If both have a known chip name, the second wins. If neither does,
        /// _myEthernet keeps any earlier value.
        /// </summary>
        private void GetMyAdaptersInfo()
        {
            int adptSize = 0;
            IntPtr adapterInfo = IntPtr.Zero;

            if (!PlatformMgr.IsRunningOnCf)
                return;
            try
            {
                // Size probe: with a zero pointer, the call only writes the needed buffer size
                // into adptSize. The second call fills the buffer, and 0 means success.
                int result = GetAdaptersInfo(adapterInfo, ref adptSize);
                adapterInfo = CustomMarshal.AllocHLocal((uint)adptSize);
                result = GetAdaptersInfo(adapterInfo, ref adptSize);
                if (result == 0)
                {
                    if (adapterInfo != IntPtr.Zero)
                    {
                        _myAdapter1 = new IpAdapterInfo(adapterInfo);
                        if (_myAdapter1.AdapterName == Dm90001 || _myAdapter1.AdapterName == Ax887961 || _myAdapter1.AdapterName == Enet2)
                        {
                            _myEthernet = _myAdapter1;
                        }
                        if (_myAdapter1.Next != IntPtr.Zero)
                        {
                            _myAdapter2 = new IpAdapterInfo(_myAdapter1.Next);
                            if (_myAdapter2.AdapterName == Dm90001 || _myAdapter2.AdapterName == Ax887961 || _myAdapter2.AdapterName == Enet2)
                            {
                                _myEthernet = _myAdapter2;
                            }
                        }
                    }
                }
            }
            finally
            {
                // The buffer is freed on every path, including failures. The IpAdapterInfo objects
                // were already built from it before this point.
                CustomMarshal.FreeHLocal(adapterInfo);
            }
        }

        /// <summary>
        /// Queries the adapters lazily on first use. Falls back to Dm90001 when no known adapter is
        /// found, and DetectEthernetHardware then picks Pxa270.
        /// </summary>
        private string EthernetChip
        {
            get
            {
                if (_myEthernet == null)
                {
                    GetMyAdaptersInfo();
                }
                if (_myEthernet != null)
                {
                    return _myEthernet.AdapterName;
                }
                return Dm90001;
            }
        }

        /// <summary>
        /// Re-reads the adapters on every call and copies the 6 MAC bytes, the primary IPv4 address
        /// and mask, and the second address when one exists. Leaves networkConfig unchanged if no
        /// known adapter is present.
        /// </summary>
        public void EthernetRefreshInfos(NetworkConfig networkConfig)
        {
            GetMyAdaptersInfo();
            if (_myEthernet == null)
            {
                return;
            }
            for (int i = 0; i < 6; i++)
            {
                networkConfig.NetworkInterfaceInfoPrimary.MacBytes[i] = _myEthernet.Address[i];
            }

            networkConfig.NetworkInterfaceInfoPrimary.Ipv4Address = _myEthernet.CurrentIpAddress.IpAddress.String;
            networkConfig.NetworkInterfaceInfoPrimary.Ipv4Mask = _myEthernet.CurrentIpAddress.IpMask.String;
            if (_myEthernet.CurrentIpAddress2 != null)
            {
                networkConfig.NetworkInterfaceInfoPrimary.Ipv4Address2 = _myEthernet.CurrentIpAddress2.IpAddress.String;
                networkConfig.NetworkInterfaceInfoPrimary.Ipv4Mask2 = _myEthernet.CurrentIpAddress2.IpMask.String;
            }
        }

        public void EthernetRefreshStatistics(NetworkConfig networkConfig)
        {
            
        }

        ///<summary>
        ///Applies network settings. 
        ///</summary>
        public void ApplyNetworkConfig(NetworkConfig networkConfig)
        {
            // Collects a change flag from whichever path runs, so the registry is saved at most
            // once.
            bool changesWasEffectuated = false;

            if (networkConfig.WantedDhcpEnabled.Value)
            {
                SetDhcp(ref changesWasEffectuated, networkConfig);
            }
            else
            {
                SetStaticIp(ref changesWasEffectuated, networkConfig);
            }
           
            if (changesWasEffectuated)
            {
                RegistryHelper.SaveRegistry(Logger, "ApplyChangesLAN");
            }
            // Rebinds the adapter on every call, even when nothing in the registry changed.
            UpdateLan();
        }

       

        /// <summary>
        /// Asks ndisconfig to rebind the detected chip so it reloads its TcpIp registry settings.
        /// The process is started without waiting for it to finish.
        /// </summary>
        private void UpdateLan()
        {
            Logger.Notice("adapter rebind " + PlatformMgr.EthChipName);
            Process.Start(@"\windows\ndisconfig.exe", "adapter rebind " + PlatformMgr.EthChipName);            
        }
        


        /// <summary>
        /// Dumps the \Comm registry tree as indented text. A failure to open it is logged and
        /// leaves strB as it was.
        /// </summary>
        public void AppendInternalSystemConfiguration(StringBuilder strB)
        {
            try
            {
                
                using (RegistryKey currentKey = Registry.LocalMachine.OpenSubKey(@"\Comm", false))
                {
                    ListSubKeys(currentKey, strB, 0);
                }
            }
            catch (Exception exception)
            {
                Logger.Exception(exception);
            }
        }



        /// <summary>
        /// Recursive dump. Each key's name is indented 3 spaces per level. Each child's values are
        /// printed at the parent's indent, just before the recursion prints that child's name one
        /// level deeper. A missing value prints "NO_ENTRY", and an error in one subkey is logged
        /// without stopping the others.
        /// </summary>
        private void ListSubKeys(RegistryKey root, StringBuilder strB, int level)
        {
            if (root == null)
            {
                return;
            }
            strB.Append(string.Empty.PadLeft(level * 3) + root.Name + "\r\n");
            foreach (string keyName in root.GetSubKeyNames())
            {
                try
                {
                    using (RegistryKey key = root.OpenSubKey(keyName, false))
                    {
                        if (key == null)
                        {
                            continue;
                        }
                        foreach (string valueName in key.GetValueNames())
                        {
                            strB.Append(string.Empty.PadLeft(level * 3) + " #" + valueName + " : " + key.GetValue(valueName, "NO_ENTRY") + "\r\n");
                        }
                        ListSubKeys(key, strB, level + 1);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Exception(exception);
                }
            }
        }
        

        /// <summary>
        /// Writes static TCP/IP settings under \Comm\&lt;EthChipName&gt;\Parms\TcpIp and turns DHCP
        /// off. Every write updates only values that differ and adds to the caller's change flag.
        /// Does nothing when not running on CE or when the key is missing.
        /// </summary>
        private void SetStaticIp(ref bool changeWasMade, NetworkConfig nc)
        {
            if (!PlatformMgr.IsRunningOnCf)
                return;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"\Comm\" + PlatformMgr.EthChipName + @"\Parms\TcpIp", true))
            {
                if (key != null)
                {
                    RegistryHelper.UpdateKeyIfNecessary(key, "DefaultGateway", nc.EntWantedGateway.Value, RegistryValueKind.String, ref changeWasMade);
                    if (nc.EnableSecondIp.Value)
                    {
                        // With a second address, mask and address become multi-strings with the
                        // second entry first and the primary entry after it.
                        RegistryHelper.UpdateKeyIfNecessary(key, "SubNetmask", new[] { nc.SecondWantedSubNetMask, nc.EntWantedSubNetMask.Value }, RegistryValueKind.MultiString, ref changeWasMade);
                        RegistryHelper.UpdateKeyIfNecessary(key, "IpAddress", new[] { nc.SecondWantedIpAddress, nc.EntWantedIpAddress.Value }, RegistryValueKind.MultiString, ref changeWasMade);
                    }
                    else
                    {
                        RegistryHelper.UpdateKeyIfNecessary(key, "SubNetmask", nc.EntWantedSubNetMask.Value, RegistryValueKind.String, ref changeWasMade);
                        RegistryHelper.UpdateKeyIfNecessary(key, "IpAddress", nc.EntWantedIpAddress.Value, RegistryValueKind.String, ref changeWasMade);
                    }
                    // Only the first wanted DNS server is written.
                    RegistryHelper.UpdateKeyIfNecessary(key, "DNS", nc.EntWantedDns1.Value, RegistryValueKind.String, ref changeWasMade);

                    RegistryHelper.UpdateKeyIfNecessary(key, "EnableDHCP", 0, RegistryValueKind.DWord, ref changeWasMade);
                    RegistryHelper.UpdateKeyIfNecessary(key, "MTU", nc.MtuAsInt, RegistryValueKind.DWord, ref changeWasMade);
                    key.Close();
                }
            }
        }

        private void SetDhcp(ref bool changeWasMade, NetworkConfig nc)
        {
            if (PlatformMgr.CompasMode != CompasMode.Cf && PlatformMgr.CompasMode != CompasMode.CfEmulator)
                return;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"\Comm\" + PlatformMgr.EthChipName + @"\Parms\TcpIp", true))
            {
                if (key != null)
                {
                    RegistryHelper.UpdateKeyIfNecessary(key, "EnableDHCP", 1, RegistryValueKind.DWord, ref changeWasMade);
                    RegistryHelper.UpdateKeyIfNecessary(key, "SubNetmask", "0.0.0.0", RegistryValueKind.String, ref changeWasMade);
                    RegistryHelper.UpdateKeyIfNecessary(key, "IpAddress", "0.0.0.0", RegistryValueKind.String, ref changeWasMade);
                    RegistryHelper.UpdateKeyIfNecessary(key, "MTU", nc.MtuAsInt, RegistryValueKind.DWord, ref changeWasMade);
                }
            }
        }

        /// <summary>
        /// Writes link speed and duplex for the detected chip. Skipped on the Vf50 board and when
        /// not running on CE.
        /// </summary>
        public void UpdateSpeedDuplexConfig(NetworkConfig.NetworkMode networkMode)
        {
            if (PlatformMgr.IsRunningOnCf && PlatformMgr.TheSomBoard != SomBoard.Vf50)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"\Comm\" + PlatformMgr.EthChipName + @"\Parms", true))
                {
                    if (key == null)
                        return;

                    int netSpeed;
                    int netDuplex;
                    switch (networkMode)
                    {
                        case NetworkConfig.NetworkMode.Full100M:
                            netSpeed = 100;
                            netDuplex = 1;
                            break;

                        case NetworkConfig.NetworkMode.Full10M:
                            netSpeed = 10;
                            netDuplex = 1;
                            break;

                        case NetworkConfig.NetworkMode.Half100M:
                            netSpeed = 100;
                            netDuplex = 0;
                            break;

                        case NetworkConfig.NetworkMode.Half10M:
                            netSpeed = 10;
                            netDuplex = 0;
                            break;

                        // Auto is marked by duplex -1. The speed set here is not used, because
                        // Auto deletes both values below instead of writing them.
                        default: //Auto
                            netSpeed = 100;
                            netDuplex = -1;
                            break;
                    }

                    bool changeWasMade = false;
                    
                    if (netDuplex != -1)
                    {
                        RegistryHelper.UpdateKeyIfNecessary(key, "Speed", netSpeed, RegistryValueKind.DWord, ref changeWasMade);
                        RegistryHelper.UpdateKeyIfNecessary(key, "Duplex", netDuplex, RegistryValueKind.DWord, ref changeWasMade);
                    }
                    else
                    {
                        // DeleteValue throws when the value is absent, so changeWasMade is set
                        // only when a value really existed and was removed.
                        try
                        {
                            key.DeleteValue("Speed");
                            changeWasMade = true;
                        }
                        catch (Exception)
                        {
                            
                        }
                        try
                        {
                            key.DeleteValue("Duplex");
                            changeWasMade = true;
                        }
                        catch (Exception)
                        {
                           
                        }
                    }
                   
                    key.Close();
                    if (changeWasMade)
                    {
                        RegistryHelper.SaveRegistry(Logger, "UpdateSpeedDuplexConfig");
                    }
                }
            }
        }


        

        /// <summary>
        /// Checks the image path on the caller's thread, then starts ThreadUpdateOs in the
        /// background and returns CommandExecuting at once. The final result is reported later
        /// through site events.
        /// </summary>
        public SetValueCode StartOsUpgrade(string osImagePath)
        {
            //check if file exist
            if (!File.Exists(osImagePath))
            {
                Logger.Error("File does not exist: " + osImagePath);
                return SetValueCode.BadArgument.WithInfo("File Does Not Exist");
            }

            // These fields are read later by the background thread. A second call is refused
            // until that thread has finished.
            if (Interlocked.CompareExchange(ref _osUpgradeBusy, 1, 0) != 0)
            {
                Logger.Error("Os Upgrade Already In Progress");
                return SetValueCode.BadArgument.WithInfo("Os Upgrade Already In Progress");
            }
            _fileOsToUdpate = osImagePath;

            _filenameOsToUpdate = Path.GetFileName(_fileOsToUdpate);
            if (_filenameOsToUpdate == null)
            {
                Interlocked.Exchange(ref _osUpgradeBusy, 0);
                return SetValueCode.BadArgument.WithInfo("File Does Not Exist");
            }


            // Only .bin and .img images are accepted, with letter case ignored.
            bool isCorrectBinary =_filenameOsToUpdate.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase) || 
            _filenameOsToUpdate.EndsWith(".img", StringComparison.InvariantCultureIgnoreCase);
            if (!isCorrectBinary)
            {
                Logger.Error("Os File Upgrade Invalid Extension: " + _filenameOsToUpdate);
                Interlocked.Exchange(ref _osUpgradeBusy, 0);
                return SetValueCode.BadArgument.WithInfo("Os File Upgrade Invalid Extension: " + _filenameOsToUpdate);

            }

            // The file name must contain "vf50" on a Vf50 board and "pxa" on any other board, with
            // case ignored. For example, "minenor_os_vf50.bin" passes on Vf50 but fails on a PXA
            // board.
            bool isCorrectPlatform =
            _filenameOsToUpdate.IndexOf(PlatformMgr.TheSomBoard == SomBoard.Vf50 ? "vf50" : "pxa", StringComparison.InvariantCultureIgnoreCase) >  0;
            if (!isCorrectPlatform)
            {
                Logger.Error("Os File Upgrade Invalid Platform: " + _filenameOsToUpdate);
                Interlocked.Exchange(ref _osUpgradeBusy, 0);
                return SetValueCode.BadArgument.WithInfo("Os File Upgrade Invalid Platform: " + _filenameOsToUpdate);
            }

            Thread update = CompasThreads.CreateThread(ThreadUpdateOs, ThreadPriority.Normal, "UpdateOs");
            update.Start();
            return SetValueCode.CommandExecuting.WithInfo("The image is being installed in a background task.");
        }


        /// <summary>
        /// Runs the flash. It copies the image to \Temp, chooses the tool and its arguments, waits
        /// for file writes to finish, runs the tool, and reports the outcome as site events. Flash
        /// usage is disabled for the whole run and always re-enabled at the end.
        /// </summary>
        private void ThreadUpdateOs()
        {
            if (File.Exists(_fileOsToUdpate) == false)
            {
                Interlocked.Exchange(ref _osUpgradeBusy, 0);
                return;
            }

            Site site = MinenorGlobals.Site;
            var process = new Process();
            try
            {
                Logger.Notice("Disable Flash Usage");
                MinenorGlobals.FileMgr.DisableFlashUsageForNow = true;
                // PXA boards use an UpdateTool.exe extracted from the embedded archive into \Temp
                // on first use. Other boards use the system update.exe.
                if (CpuInfoString.StartsWith("PXA"))
                {
                    const string updateFileName = @"\Temp\UpdateTool.exe";
                    if (!File.Exists(updateFileName))
                    {
                        CompressionHelper.ExtractFilesToFolder("ZalmeMex.EmbeddedResources.BinariesZipped.zip", new List<string> { "UpdateTool.exe" },
                                                               @"\Temp", true);
                    }
                    process.StartInfo.FileName = updateFileName;
                }
                else
                {
                    process.StartInfo.FileName = @"\windows\update.exe";    
                }
                
                _fileOsToUdpateInTemp = @"\Temp\" + _filenameOsToUpdate;

                // The tool is given the copy in \Temp, and the original file is kept until a
                // successful flash.
                File.Copy(_fileOsToUdpate, _fileOsToUdpateInTemp, true);

                var argumentForOsUpdate = "/u " + _fileOsToUdpateInTemp;
                if (CpuInfoString.StartsWith("VF5") && PlatformMgr.BspVersion != "VF1.2.1" && PlatformMgr.BspVersion != "VF1.3")
                {
                    if (_fileOsToUdpate.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase))
                    {
                        argumentForOsUpdate = "/u os,bin," + _fileOsToUdpateInTemp;
                    }
                    else if (_fileOsToUdpate.EndsWith(".img", StringComparison.InvariantCultureIgnoreCase))
                    {
                        argumentForOsUpdate = "/u bootloader,raw,"+ _fileOsToUdpateInTemp;
                    }
                    else
                    {
                        site.AddEvent(
                               ElementEvent.NewInformation(new StrPtrEventName(CStr.CStrSite.BinaryFlashError,
                                                                                    InternalStr.New(_filenameOsToUpdate)),
                                                                CStr.CStrGeneric.Controller, null, SeverityType.None));
                        MinenorGlobals.FileMgr.DisableFlashUsageForNow = false;
                        Interlocked.Exchange(ref _osUpgradeBusy, 0);
                        return;
                    }
                }

                Logger.Notice("Os upgrade command starting with arguments: " + argumentForOsUpdate);
                // After a fixed 5-second pause, the thread polls every second until the XML
                // generator has finished writing. This keeps the flash from starting while files
                // are still being saved.
                Thread.Sleep(5000);

                while (MinenorGlobals.XmlGenerator.IsBusyWritingFiles)
                {
                    Logger.Notice(@"Still Busy saving files");
                    Thread.Sleep(1000);
                }

                process.StartInfo.Arguments = argumentForOsUpdate;
                site.AddEvent(
                        ElementEvent.NewInformation(new StrPtrEventName(CStr.CStrSite.BinaryFlashStarted,
                                                                             InternalStr.New(_filenameOsToUpdate)),
                                                         CStr.CStrGeneric.Controller, null, SeverityType.None));
                // The reboot is requested before the tool runs, so it stays requested whatever the
                // exit code turns out to be.
                MinenorGlobals.RebootMgr.MustReboot = true;
                
                process.Start();
                process.WaitForExit();
                
                Logger.Notice("Os upgrade command exit code: " + process.ExitCode);

                // Exit code 1 is treated as success. A second "/cu" call of update.exe is then
                // started without waiting for it. Any other code reports a flash error and keeps
                // both files.
                if (process.ExitCode == 1)
                {
                    process = new Process { StartInfo = { FileName = @"\windows\update.exe", Arguments = "/cu" } };
                    process.Start();


                    site.AddEvent(
                        ElementEvent.NewInformation(new StrPtrEventName(CStr.CStrSite.BinaryFlashSuccess,
                                                                        InternalStr.New(_filenameOsToUpdate)),
                                                    CStr.CStrGeneric.Controller, null, SeverityType.None));
                    
                    // Both the temp copy and the original are removed. One site event reports
                    // whether the deletion worked.
                    try
                    {
                        File.Delete(_fileOsToUdpateInTemp);
                        File.Delete(_fileOsToUdpate);
                        site.AddEvent(
                            ElementEvent.NewInformation(
                                new StrPtrEventName(CStr.CStrSite.BinaryFileDeleted,
                                                    InternalStr.New(_filenameOsToUpdate)), CStr.CStrGeneric.Controller, null, SeverityType.None));
                    }
                    catch
                    {
                        site.AddEvent(
                            ElementEvent.NewInformation(
                                new StrPtrEventName(CStr.CStrSite.BinaryFileCouldNotBeDeleted,
                                                    InternalStr.New(_filenameOsToUpdate)), CStr.CStrGeneric.Controller, null, SeverityType.None));
                    }
                }
                else
                {
                    site.AddEvent(
                        ElementEvent.NewInformation(new StrPtrEventName(CStr.CStrSite.BinaryFlashError,
                                                                        InternalStr.New(_filenameOsToUpdate)),
                                                    CStr.CStrGeneric.Controller, null, SeverityType.None));
                }
            }
            catch (Exception exception)
            {
                Logger.Exception(exception);
                site.AddEvent(
                    ElementEvent.NewInformation(new StrPtrEventName(CStr.CStrSite.BinaryFlashError,
                                                                    InternalStr.New(_filenameOsToUpdate)), CStr.CStrGeneric.Controller, null, SeverityType.None));
            }
            // Reached after both success and caught exceptions, so flash usage and the busy flag
            // are always restored here.
            MinenorGlobals.FileMgr.DisableFlashUsageForNow = false;
            Logger.Notice("Enable Flash Usage");
            Interlocked.Exchange(ref _osUpgradeBusy, 0);
        }



        /// <summary>
        /// Creates the tunnel only when a nonzero HTTPS port is requested. Once created, it gets
        /// every later call, including port 0, so its CheckState can react to the change. Always
        /// returns true.
        /// </summary>
        public bool SetHttps(uint portHttps, uint portHttp, string certificate, TlsVersion minTlsVersion)
        {
            if (portHttps != 0 && _winStunnel == null)
            {
                _winStunnel = new WinStunnel(MinenorGlobals);
            }
            if (_winStunnel != null)
            {
                _winStunnel.CheckState(portHttps, portHttp, certificate, minTlsVersion);
            }
            return true;
        }


        /// <summary>
        /// This platform provides no CPU usage figure and always reports 0. Frequency and
        /// temperature below report NaN.
        /// </summary>
        public float GetCpuUsage()
        {
            return 0;
        }
        public float GetCpuFrequency()
        {
            return Single.NaN;
        }

        public float GetCpuTemperature()
        {
            return Single.NaN;
        }
        

        /// <summary>
        /// No watchdog is handled here, so the call always reports success.
        /// </summary>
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
            // The prefix check ignores letter case, but the extension check does not. For example,
            // "minenor_os_1.bin" passes and "MINENOR_OS_1.BIN" fails.
            return (fname.ToUpper().StartsWith("MINENOR_OS") || fname.ToUpper().StartsWith("MINENOR_EBOOT")) &&
                   (fname.EndsWith(".bin") || fname.EndsWith(".img"));
        }


        public SetValueCode GenericOsCommandExecutionCt300(string command)
        {
            return SetValueCode.BadArgument;
        }
        
        public void CommitFileSystem(bool forceClearCache)
        {
            
        }

        /// <summary>
        /// Among the features asked about, only TLS version configuration is reported as supported.
        /// </summary>
        public bool HasOsFeature(ESupportedOsFeature supportedOsFeature)
        {
            switch (supportedOsFeature)
            {
                case ESupportedOsFeature.CanMakeCoffe:
                    return false;
                case ESupportedOsFeature.HttpsTlsVersionConfiguration:
                    return true;
                default:
                    return false;
            }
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
        /// Returns null rather than an empty dictionary, so callers must check for null.
        /// </summary>
        public Dictionary<string, IOsAccount> GetOsAccounts()
        {
            return null;
        }

        public StringBuilder JournalCtl(int lastLines)
        {
            return null;
        }

        public void OnAllFeaturesStarted()
        {

        }

        public float GetInternalStorageMemoryHealth()
        {
            return Single.NaN;
        }

        /// <summary>
        /// SetLength shortens the file or extends it to the given length. Any failure, such as a
        /// missing file, is logged and returns false.
        /// </summary>
        public bool Truncate(string filePath, long length)
        {
            try
            {
                using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Write))
                {
                    stream.SetLength(length);
                    stream.Close();
                    return true;
                }
            }
            catch (Exception exception)
            {
                Logger.Error("Failed Running truncate on " + filePath + " with length " + length);
                Logger.Exception(exception);
                return false;
            }
        }
    }
}
