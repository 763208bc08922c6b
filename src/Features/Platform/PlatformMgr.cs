/*
 * Exposes host-platform facts and health figures to the rest of the program through static state:
 * run mode, controller hardware, board and version strings, and memory and CPU readings.
 * InitFeature uses OsPlatformInterface to discover CAN channels, set up the firewall and memory,
 * and register periodic jobs. One of those jobs is RefreshPlatformKpi, which writes the Ent*
 * values. The Bind* methods then publish those values, and version strings read lazily from the
 * entry assembly, as numbered data, description and alarm elements on an equipment.
 * OsPlatformInterface must be assigned before InitFeature and the Bind* methods run, since they
 * call it without a null check.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using PhysicalCANChannel = ZalmeMex.Can.PhysicalCANChannel;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Monitoring;
using ZalmeMex.OsPlatform;
using ZalmeMex.OperatingSystem;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Elements;
using System.Reflection;
using System.Net.NetworkInformation;
namespace ZalmeMex.Features.Platform
{
	public class PlatformMgr : CompasFeature
	{
		/// <summary>
		/// Starts as Undefined, so every Is* mode property below reads false until a mode is
		/// assigned.
		/// </summary>
		public static CompasMode CompasMode = CompasMode.Undefined;
		public static bool CompasIsVirtual = false;
		public static bool LoadedSite = false; //Loaded site done from platform
		public static string CompasExeFile = "Compas.exe";

		public static IOsPlatform OsPlatformInterface = null;
		public static ControllerHardware Hardware = ControllerHardware.Unknown;
		/// <summary>
		/// The delegate calls HardwareString on each read, so it reflects Hardware as it is later
		/// updated, not its value at type initialization.
		/// </summary>
		public static readonly EntStringDelegate EntHardwareString = new EntStringDelegate(() => HardwareString);
        
		public static SomBoard TheSomBoard = SomBoard.Unknown;

		/// <summary>
		/// These defaults stay visible in the description elements until platform detection or
		/// other code replaces them.
		/// </summary>
		public static string EthChipName = "UNKNOWN";
		public static string BspVersion = "UNKNOWN";
		public static string BspDate = null;
        public static string StarterRevision = "-";
		public static string FtpServerFactoryRevision = "-";
		public static string FtpServerUserRevision = "-";
		public static string CompasFactoryRevision = "-";
		public static string CompasUserRevision = "-";

		public static EntFloatF2 EntMemoryUsedByCompasInKo = new EntFloatF2();
		public static EntFloatF2 EntCpuUsage = new EntFloatF2();
		public static EntFloat EntCpuFrequency = new EntFloat("F0");
		public static EntFloatF2 EntCpuTemperature = new EntFloatF2();

		/// <summary>
		/// The cached tick is moved 10000 ms into the past so the first RefreshPlatformKpi call
		/// already sees its 800 ms interval as elapsed.
		/// </summary>
		private static int _lastTickUpdate = TimeMgr.CachedTickCount - 10000; //To make sure to refresh now
		/// <summary>
		/// Serializes refreshes, so the tick check and the KPI writes happen as one step even if
		/// more than one caller refreshes at once.
		/// </summary>
		private static readonly object _lockRefreshKpi = new object();

		/// <summary>
		/// Kept only so GetLastMinuteMemoryUsageAverage can reach element 31's record after
		/// BindDa31To37 has run.
		/// </summary>
		private ElementData _ed31MemoryUsage;

        public override string FeatureDescription()
        {
            return "Abstraction layer of the monitoring Hardware and OS. Provide the way to support various platform.";
        }

        public static string HardwareString
		{
			get { return GetHardwareName(Hardware); }
		}

		/// <summary>
		/// Any value without a case, including ControllerHardware.Unknown, falls through the switch
		/// to "Unknown".
		/// </summary>
		public static string GetHardwareName(ControllerHardware hardware)
		{
			switch (hardware)
			{
				case ControllerHardware.MCU:
					return "MCU";
				case ControllerHardware.Ucc:
					return "UCC";
				case ControllerHardware.EvaluationBoard:
					return "EVB";
				case ControllerHardware.InviewS:
					return "Inview S";
				case ControllerHardware.InviewSSlot:
					return "Inview S Slot";
				case ControllerHardware.InviewXC:
					return "Inview XC";
				case ControllerHardware.InviewXCMIL:
					return "Inview XC MIL";
				case ControllerHardware.InviewXPLUS:
					return "Inview X+";
				case ControllerHardware.InviewX:
					return "Inview X";
				case ControllerHardware.Utl:
					return "UTL";
				case ControllerHardware.Orison:
					return "Orison";
                case ControllerHardware.Jema:
                    return "Jema";
                case ControllerHardware.Raspberry:
				    return "Raspberry";
                    
			}

			return "Unknown";
		}

		/// <summary>
		/// True for both emulator modes, whether emulating on CF or on a PC.
		/// </summary>
		public static bool IsEmulationMode
		{
			get
			{
				if (CompasMode == CompasMode.CfEmulator || CompasMode == CompasMode.PcEmulator) return true;
				return false;
			}
		}

		/// <summary>
		/// CfEmulator counts as CF here, so in that mode it is true at the same time as
		/// IsEmulationMode.
		/// </summary>
		public static bool IsRunningOnCf
		{
			get
			{
				if (CompasMode == CompasMode.Cf || CompasMode == CompasMode.CfEmulator) return true;
				return false;
			}
		}


		public static bool IsRunningOnLinux
		{
			get
			{
				if (CompasMode == CompasMode.Linux) return true;
				return false;
			}
		}

		/// <summary>
		/// Covers the six Inview variants; it decides whether BindDe91To115 publishes the platform
		/// build date.
		/// </summary>
		public static bool IsRunningOnInview
		{
			get
			{
				return Hardware == ControllerHardware.InviewS ||
				       Hardware == ControllerHardware.InviewSSlot ||
				       Hardware == ControllerHardware.InviewX ||
				       Hardware == ControllerHardware.InviewXPLUS ||
				       Hardware == ControllerHardware.InviewXC ||
				       Hardware == ControllerHardware.InviewXCMIL;
			}
		}

		public PlatformMgr(CompasGlobals compasGlobals) : base(compasGlobals, "Platform Manager") { }

		/// <summary>
		/// Scheduled every 1000 ms, but readings are taken only when at least 800 ms have passed
		/// since the last update. For example, with the last update at tick 5000, a call at 5700
		/// does nothing and a call at 6000 refreshes and stores 6000.
		/// </summary>
		private void RefreshPlatformKpi()
		{

			lock (_lockRefreshKpi)
			{
				if (TimeMgr.CachedTimeIsUp(_lastTickUpdate, 800))
				{
					_lastTickUpdate = TimeMgr.CachedTickCount; 
					// Managed heap bytes divided by 1000, without forcing a collection. For
					// example, 2,500,000 bytes is shown as 2500.
					EntMemoryUsedByCompasInKo.Value = GC.GetTotalMemory(false) / 1000f;
					// On CF only memory is refreshed, and the CPU values keep whatever they last
					// held.
					if (!IsRunningOnCf)
					{
						EntCpuUsage.Value = OsPlatformInterface.GetCpuUsage();
						EntCpuTemperature.Value = OsPlatformInterface.GetCpuTemperature();
						EntCpuFrequency.Value = OsPlatformInterface.GetCpuFrequency();
					}
				}
			}
		}

		/// <summary>
		/// Set to true in InitFeature for every hardware except MCU and UCC, including Unknown.
		/// Otherwise it keeps its default of false.
		/// </summary>
		public static bool SupportGenericRelays { get; private set; }

		/// <summary>
		/// Called every five minutes on the slow scheduler, and only on Linux.
		/// </summary>
		private void GcCollect()
		{
			GC.Collect();
		}

		protected override void InitFeature()
		{


			Logger.NoticeAccurate("Detecting Can Drivers");
			// The channel list is stored in CompasGlobals. ResetWatchdogDuringStartupIfRelevant
			// later sends on its first entry.
			List<PhysicalCANChannel> channels = PhysicalCANChannel.DiscoverPhysicalCANChannels(CompasGlobals, OsPlatformInterface.CanDriversPhy);
			CompasGlobals.PhysicalCANChannels = channels;

			CompasGlobals.LogMgr.Logger.NoticeAccurate("Detecting board and versions");
		    // The Hardware checks at the end of this method read the static after this call has
		    // run.
		    OsPlatformInterface.DetectPlatformDetailsAndUpdateStaticVars(CompasGlobals);
            
            // Init is skipped if it has already run. Otherwise the firewall is set up with the
            // primary Ethernet interface in the first list and an empty second list.
            if (!OsPlatformInterface.OsFirewall.InitDone)
		         OsPlatformInterface.OsFirewall.Init(CompasGlobals.CyberSecurityMgr.Logger,
                 new List<string>() { CompasGlobals.NetworkConfig.NetworkInterfaceEthPrimaryName }, new List<string>());

            CompasGlobals.LogMgr.Logger.NoticeAccurate("Setting Program Memory");
			OsPlatformInterface.SetMemoryConfig();

			// The 1000 ms schedule sits just above RefreshPlatformKpi's own 800 ms gate, so each
			// scheduled call normally refreshes.
			CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Update Platform KPI", RefreshPlatformKpi, 1000);

			if (IsRunningOnLinux)
			{
			    // Five seconds between clears (5 * 1000 ms), Linux only.
			    CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Clear Watchdog", ClearWatchdog, 5 * 1000);
                CompasGlobals.ScheduledFunctionsSlow.RegisterScheduledFunction("Force GC", GcCollect, 5 * 60 * 1000);
			}

		    // The virtual file's content is produced by the platform interface's
		    // AppendInternalSystemConfiguration.
		    AddVirtualFileSimple("platform_config.txt", OsPlatformInterface.AppendInternalSystemConfiguration);

		    // LED support flags are switched on here only for UCC; other hardware keeps what
		    // platform detection set.
		    if (Hardware == ControllerHardware.Ucc)
		    {
		        OsPlatformInterface.PlatformFeatures.Leds = true;
		        OsPlatformInterface.PlatformFeatures.GreenLed = true;
		    }
            
		    if (Hardware != ControllerHardware.MCU && Hardware != ControllerHardware.Ucc)
		    {
                SupportGenericRelays = true;
            }
		}

		private void ClearWatchdog()
		{
			OsPlatformInterface.ClearWatchdog();
		}

		/// <summary>
		/// Binds data elements 31 to 34 for memory, CPU, free flash and storage health. Element 35
		/// is bound only on CF.
		/// </summary>
		public void BindDa31To37(Equipment bindedEqu)
		{
			_ed31MemoryUsage = new ElementData(bindedEqu, 31, CStrSite.MonitoringMemoryUsed, CStrGeneric.Controller, CStrSite.OperatingSystemInfo,
				Unit.KiloByte, EntMemoryUsedByCompasInKo,
				RecordMode.EnabledByDefault, "This is actual amount of RAM memory used by the application.");

			new ElementData(bindedEqu, 32, CStrSite.CpuPercentageUsage, CStrGeneric.Controller, CStrSite.OperatingSystemInfo,
				Unit.Percent, EntCpuUsage,
				RecordMode.EnabledByDefault, "This is actual percentage of CPU used");


			new ElementData(bindedEqu, 33, CStrSite.FreeFlashMemorySpace, CStrGeneric.Controller, CStrSite.OperatingSystemInfo,
						Unit.MegaByte, delegate
						{
							// Free space is measured on the path CompasGlobals.GetFullPath("")
							// returns; this text delegate formats it with two decimals.
							return OsPlatformInterface.StorageGetFreeDiskSpaceInMegabyte(CompasGlobals.GetFullPath("")).ToString("F2", StringMgr.TheNumberFormat);
						}, delegate
						{
							// The numeric delegate repeats the same query, so both forms read the
							// current free space on each call.
							return OsPlatformInterface.StorageGetFreeDiskSpaceInMegabyte(CompasGlobals.GetFullPath(""));
						}, RecordMode.DisabledByDefault,
						"This is free flash memory available on the Compas card, in Megabytes");
			try
			{
				// The health probe runs once at bind time. If it returns NaN, element 34 is never
				// created.
				if (!float.IsNaN(OsPlatformInterface.GetInternalStorageMemoryHealth()))
				{
					EntFloatDel e = new EntFloatDel(delegate
					{
						// A health fraction is scaled to a percentage. For example, 0.87 becomes
						// 87.00 with the "F2" format.
						return (float)(OsPlatformInterface.GetInternalStorageMemoryHealth() * 100.0d);
					}, "F2");
					new ElementData(bindedEqu, 34, CStrSite.StorageMemoryHealth, CStrGeneric.Controller, CStrSite.OperatingSystemInfo,
						Unit.Percent, e,
						RecordMode.DisabledByDefault, "Storage memory health. Device should be replaced when value is below 10%");
				}
			}
			catch (Exception e)
			{
				// An exception from the health probe is only logged, so the CF-only element 35
				// below is still bound.
				Logger.Exception(e);
			}

			if (IsRunningOnCf)
			{
				FtpServerManager.BindDa35(bindedEqu, CompasGlobals);
			}
		}


		/// <summary>
		/// Returns -1 when element 31 has not been bound, has no record, or its last-minutes array
		/// is empty. Otherwise it returns the array's first entry.
		/// </summary>
		public float GetLastMinuteMemoryUsageAverage()
		{
			if (_ed31MemoryUsage == null || _ed31MemoryUsage.TheElementDataRecord == null || _ed31MemoryUsage.TheElementDataRecord.GetArrayLastMinutes().Length < 1)
				return -1;

			return _ed31MemoryUsage.TheElementDataRecord.GetArrayLastMinutes()[0];
		}

		private static Version _compasVersion;

		/// <summary>
		/// Read once from the entry assembly's name and cached for all later calls.
		/// </summary>
		public static Version CompasAssemblyVersion
		{
			get
			{
				if (_compasVersion == null)
				{
					_compasVersion = Assembly.GetEntryAssembly().GetName().Version;
				}
				return _compasVersion;
			}
		}
        private static string _compasAssemblyInformationalVersionAttribute;

		public static string CompasAssemblyInformationalVersionAttribute
		{
			get
			{
                try
                {
                    if (_compasAssemblyInformationalVersionAttribute == null)
                    {
               
                            _compasAssemblyInformationalVersionAttribute = "";
                       
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
				if (_compasAssemblyInformationalVersionAttribute == null)
				{
					_compasAssemblyInformationalVersionAttribute = "NA";
				}
                if (_compasAssemblyInformationalVersionAttribute == "")
				{
					_compasAssemblyInformationalVersionAttribute = EntCompasAssemblyVersion.Value;
				}
				return _compasAssemblyInformationalVersionAttribute;
			}
		}

		public static EntStringDelegate EntCompasAssemblyInformationalVersionAttribute = new EntStringDelegate(() => CompasAssemblyInformationalVersionAttribute);

		private static EntString _entCompasAssemblyVersion = new EntString("");

		/// <summary>
		/// Fills the shared EntString from CompasAssemblyVersion only while its value is empty,
		/// then returns the same instance each time.
		/// </summary>
		public static EntString EntCompasAssemblyVersion
		{
			get
			{
				if (_entCompasAssemblyVersion.Value == "")
				{
					_entCompasAssemblyVersion.Value = CompasAssemblyVersion.ToString();
				}
				return _entCompasAssemblyVersion;
			}
		}

		/// <summary>
		/// Binds description elements 90 to 111. The ed variable is reused only to mark elements
		/// 90, 91 and 94 as shown on the dashboard by default.
		/// </summary>
		public static void BindDe91To115(Equipment bindedEqu)
		{
			ElementDescription ed;
			// Element 90 is added only when the informational version is not "NA".
			if (EntCompasAssemblyInformationalVersionAttribute.Value != "NA")
			{
				ed = new ElementDescription(bindedEqu, 90,
						CStrSite.RunningCompasInformationalVersion,
						CStrGeneric.Controller, CStrGeneric.Software, EntCompasAssemblyInformationalVersionAttribute,
						"The software revision of Compas (read only)");
				ed.InDashboardDefault = true;
			}
		    ed = new ElementDescription(bindedEqu, 91,
								CStrSite.RunningCompasVersion,
								CStrGeneric.Controller, CStrGeneric.Software, EntCompasAssemblyVersion,
						"The software revision of Compas (read only)");
            ed.InDashboardDefault = true;


            // Elements given a delegate read the static string at display time, so later changes
            // to BspVersion and the revision fields still show.
            new ElementDescription(bindedEqu, 92,
						CStrSite.PlatformVersion,
						CStrGeneric.Controller, CStrGeneric.Software, delegate { return BspVersion; },
						"The platform version including operating system");

			new ElementDescription(bindedEqu, 93,
						CStrSite.Cpu,
						CStrGeneric.Controller, CStrGeneric.Hardware, delegate { return OsPlatformInterface.CpuInfoString; },
						"Information about the CPU");

			ed = new ElementDescription(bindedEqu, 94,
						CStrSite.Platform,
						CStrGeneric.Controller, CStrGeneric.Hardware, EntHardwareString,
						"Information about the hardware system containing Compas");
			ed.InDashboardDefault = true;

			// Part number and serial number elements are created only when the platform reports a
			// non-empty value at bind time.
			if (OsPlatformInterface != null && OsPlatformInterface.HardwarePn.Value != "")
				new ElementDescription(bindedEqu, 95,
						CStrGeneric.PartNumber,
						CStrGeneric.Controller, CStrGeneric.Hardware, OsPlatformInterface.HardwarePn,
						"");

			if (OsPlatformInterface != null && OsPlatformInterface.HardwareSerial.Value != "")
				new ElementDescription(bindedEqu, 96,
						CStrGeneric.SerialNumber,
						CStrGeneric.Controller, CStrGeneric.Hardware, OsPlatformInterface.HardwareSerial,
						"");

			// The build date needs a BspDate value and Inview hardware; on any other hardware
			// element 97 is not created.
			if (OsPlatformInterface != null && BspDate != null && IsRunningOnInview)
				new ElementDescription(bindedEqu, 97,
						CStrSite.PlatformBuildDate,
						CStrGeneric.Controller, CStrGeneric.Software, delegate { return BspDate; },
						"The platform build date");

			// Element 100 and elements 110 and 111 below are bound only when running on CF,
			// including the CF emulator.
			if (IsRunningOnCf)
			{
				new ElementDescription(bindedEqu, 100,
						CStrSite.StarterRevision,
						CStrGeneric.Controller, CStrGeneric.Software, delegate { return StarterRevision; },
						"Information about the starter component of Compas");
			}


			new ElementDescription(bindedEqu, 105,
						CStrSite.FactoryCompasVersion,
						CStrGeneric.Controller, CStrGeneric.Software, delegate { return CompasFactoryRevision; },
						"Information about the revision of Compas in Factory folder");

			new ElementDescription(bindedEqu, 106,
						CStrSite.UserCompasVersion,
						CStrGeneric.Controller, CStrGeneric.Software, delegate { return CompasUserRevision; },
						"Information about the revision of Compas in user folder");

			if (IsRunningOnCf)
			{
				new ElementDescription(bindedEqu, 110,
							CStrSite.FtpServerFactoryRevision,
							CStrGeneric.Controller, CStrGeneric.Software, delegate { return FtpServerFactoryRevision; },
							"Information about the revision of Ftp Server in Factory folder");

				new ElementDescription(bindedEqu, 111,
							CStrSite.FtpServerUserRevision,
							CStrGeneric.Controller, CStrGeneric.Software, delegate { return FtpServerUserRevision; },
							"Information about the revision of Ftp Server in User folder");
			}
		}

		public void BindEa110MissingSdCard(Equipment bindedEqu)
		{
			// Alarm 110 is raised with major severity, and SdCardMissing is passed as its
			// condition.
			new ElementAlarm(bindedEqu, 110, CStrGeneric.Failure, CStrGeneric.Controller, InternalStr.New("SD Card"),
				SomeEnum.SeverityType.Major, SdCardMissing, StrPtr.NewHelp("Sd Card is missing or failing, but required for logging"));
		}

		public  bool SdCardMissing()
		{
			// True only when the platform reports no SD card base path.
			return OsPlatformInterface.SdCardBasePath == null;
		}

		protected override void OnAllFeaturesStarted()
		{
			// The call is forwarded to the platform interface once all features have started, and
			// skipped if no interface is set.
			if (OsPlatformInterface != null)
				OsPlatformInterface.OnAllFeaturesStarted();
		}


        /// <summary>
        /// This is a dirty hack because at C code some controllers are not watchdog capable
        /// e.g. MCU with not watchdog capable hardware - at C level we set it LED(3) onto green until we reach
        /// a certain point of compas load where e.g. MCU has opened and watchdog at compasepr has been set to "true"
        /// 
        /// If we don't reset this frequent and e.g. WEB Side is altering things a lot, then controllers might reset randomly just because it takes too long to reset promptly
        /// Please note that controllers of type MCU must be explicitly reset because MCU is always watchdog capable
        /// a cleaner soulutions would be to have a param in c code that indicates compas has been loaded and someone sequentially
        /// sets it to decieded by compas watchdog behavior
        /// 
        /// </summary>
        public void ResetWatchdogDuringStartupIfRelevant()
	    {
	        // For MCU the reset is a CAN message sent on the first physical channel, so at least
	        // one channel must have been found in InitFeature. With an empty list, indexing [0]
	        // throws.
	        if (Hardware == ControllerHardware.MCU)
	        {
                Logger.Notice("Sending CAN msg to reset watchdog on " + Hardware);
	            CanMsg sendData = CanOpenMsg.SdoRequestWriteExpedited(0x65, 0x2041, 0x02, 0x01, 0x01);
	            // The message goes on the priority send queue, not the normal one.
	            CompasGlobals.PhysicalCANChannels[0].AddToPrioritySendMessageQueue(sendData);
	        }
            else if (IsRunningOnCf && Hardware == ControllerHardware.Ucc ) {
                Logger.Notice("Force reset watchdog on " + Hardware);
                // Only StatusGreenOn is set in the new LedsConfig; every other field keeps its
                // default value.
                OsPlatformInterface.SetLedsMajorMinorStatus(new LedsConfig { StatusGreenOn = true });
                // on UCC we explicitly do not set watchdog to off at c level
                // we will do it here right at start before startup to 
                // so that we give compas chance to start
                // compas will change this behavior automatically to the default safe behavior
            }	        
	    }
	}
}
