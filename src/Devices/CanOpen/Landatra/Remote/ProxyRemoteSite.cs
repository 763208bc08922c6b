/*
 * Presents one remote site of a power feeding system as an equipment with alarm, data,
 * description, config and control tables. The Init methods build the elements, whose getters and
 * predicates read public measurement fields and the AlarmVector bit field, which this class only
 * reads. The alarm predicates decode different bits depending on the applied RemoteType.
 * RefreshSlow polls the feeding system proxy, switches RemoteMonitoringAvailable and rebuilds
 * every table on each change, then calls RefreshElements. RefreshElements adopts NewRemoteType by
 * enabling, disabling or adding elements, and it needs the element fields that InitTableAlarm,
 * InitTableData and InitTableConfig set.
 */
using System;
using System.Collections.Generic;

using ZalmeMex.Devices.CanOpen.Telletia;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;

using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;

namespace ZalmeMex.Devices.CanOpen.Landatra.Remote
{
	/// <summary>
	/// The constructor is private, so instances come only from BindeWithRemoteSite, which also
	/// links the new proxy into its RemoteSite.
	/// </summary>
	public class ProxyRemoteSite : ProxyRemoteSiteGeneric
	{
		#region Public members
		/// <summary>
		/// Gates which alarm, data and config elements the Init methods build. RefreshSlow sets it
		/// from the feeding system's monitored-site list and rebuilds all tables whenever it
		/// changes.
		/// </summary>
		public bool RemoteMonitoringAvailable = false;

		/// <summary>
		/// In the converter branch of InitTableAlarm all six digital-input alarms are created. In
		/// the CSM branch only these first two are reassigned, with major and minor alarm meanings.
		/// </summary>
		internal ElementAlarm Ea25DigitalInput1;
		internal ElementAlarm Ea26DigitalInput2;
		ElementAlarm _ea27DigitalInput3;
		ElementAlarm _ea28DigitalInput4;
		ElementAlarm _ea29DigitalInput5;
		ElementAlarm _ea30DigitalInput6;
		#endregion

		#region Private members

		ElementAlarm _ea01OneUpConverterFailure;
		ElementAlarm _ea02MoreThanOneUpConverterFailure;
		ElementAlarm _ea03OneFanFailure;
		ElementAlarm _ea04MultipleFanFailure;

		ElementAlarm _ea08OneConverterOvt;
		ElementAlarm _ea09Output1Off;
		ElementAlarm _ea10Output2Off;

		ElementAlarm _ea21MajorAlarm;
		ElementAlarm _ea22MinorAlarm;

		/// <summary>
		/// False means RefreshElements must run again even if the reported type has not changed.
		/// InitTableAlarm and the HasMultipleMonitoring setter clear it, and only the end of
		/// RefreshElements sets it.
		/// </summary>
		bool _detectionTypeDone = false;


		/// <summary>
		/// RemoteType is the applied type that every predicate and InitTableData switch on.
		/// NewRemoteType is the reported one, and RefreshElements copies it into RemoteType only
		/// after it has reconfigured the elements.
		/// </summary>
		public uint RemoteType;
		public uint NewRemoteType;
		public int InputVoltage;
		public int InputCommonModeVoltage;
		public float OutputVoltage;
		public float Temperature;
		public float TemperatureHotSpot;
		public int IconicSoftwareVersion;
		public int IconicHardwareRevision;
		public float InputCurrent;

		public float OutputPower2 = 0.0f;
		public float Temperature2 = 0.0f;

		/// <summary>
		/// Backing bit field for AlarmVector. Each alarm predicate tests particular bits of it, and
		/// which bits depends on RemoteType.
		/// </summary>
		uint _alarmVector;
		bool _hasMultipleMonitoring;

		/// <summary>
		/// Per-line status codes indexed from zero, while callers number lines from one.
		/// GetLineStateString turns a code into text.
		/// </summary>
		public byte[] LineStatus;

		/// <summary>
		/// Wrapped by data element 1, which is always built, and data element 5, which is built
		/// only when RemoteType is at least 100.
		/// </summary>
		public EntUInt NumberOfConfiguredPowerLine = new EntUInt(0);
		public EntFloat InputPower = new EntFloat("F1");

		ElementData _ed12InputVoltage;
		ElementData _ed13InputCommonModeVoltage;
		ElementData _ed14OutputVoltageVoltage;
		
		ElementData _ed16OutputPower;

		ElementData _ed15Temperature;
		ElementData _ed19TemperatureHotSpot;

		ElementData _ed17OutputPower1;
		ElementData _ed18OutputPower2;

		ElementData _ed20InputCurrent;
		ElementData _ed21NumberOfDeclared;

		ElementDescription _ed51SoftwareReference;
		ElementDescription _ed52HardwareRevision;

		/// <summary>
		/// Filled only when an Iconic type is applied, with 8 or 16 entries.
		/// </summary>
		ElementData[] _edLineStatus;

		/// <summary>
		/// Parameterised digital-input labels shared by each digital-input alarm and its name
		/// config element, so both appear under the same input.
		/// </summary>
		readonly StrPtrWithParams _di1 = StrPtrWithParams.New(CStrSensAct.DigitalInputX, 1);
		readonly StrPtrWithParams _di2 = StrPtrWithParams.New(CStrSensAct.DigitalInputX, 2);
		readonly StrPtrWithParams _di3 = StrPtrWithParams.New(CStrSensAct.DigitalInputX, 3);
		readonly StrPtrWithParams _di4 = StrPtrWithParams.New(CStrSensAct.DigitalInputX, 4);
		readonly StrPtrWithParams _di5 = StrPtrWithParams.New(CStrSensAct.DigitalInputX, 5);
		readonly StrPtrWithParams _di6 = StrPtrWithParams.New(CStrSensAct.DigitalInputX, 6);

		/// <summary>
		/// Filled by InitTableConfig only in the converter branch. RefreshElements dereferences all
		/// six entries when it disables them.
		/// </summary>
		ElementConfig[] ecDigInNames = new ElementConfig[6];

		/// <summary>
		/// Names for the split power elements created when a CuAllInOneC20Pairs140V site has
		/// multiple monitoring.
		/// </summary>
		public static readonly IStrPtr StrOutputPower1 = (InternalStr.New("Output Power 1"));
		public static readonly IStrPtr StrOutputPower2 = (InternalStr.New("Output Power 2"));
		#endregion

		#region Public methods
		ProxyRemoteSite(RemoteSite rs)
			: base(rs)
		{
			// Registers this proxy on the site so the site can reach it. The site is also marked
			// to remove itself automatically when absent.
			MyRemoteSite.ProxyRs = this;
			MyRemoteSite.AutoRemoveIfAbsent = true;

			//VERY IMPORTANT : LPS IS IN TYPE 100, so don't forge it !
			if (MyRemoteSite.MyRemotePowerFeedingSystem.Proxy is ProxyRemotePowerFeedingSystemLps)
			{
				// Any data table built while RemoteType is 100 takes the total-power branch of
				// InitTableData (element 5) instead of element 2.
				RemoteType = 100;
			}

			// Fake position data is generated only in emulation mode.
			if (PlatformMgr.IsEmulationMode)
			{
				InitEmulation();
			}
		}

		public static ProxyRemoteSite BindeWithRemoteSite(RemoteSite rs)
		{
			return new ProxyRemoteSite(rs);
		}

		/// <summary>
		/// Some default value are initialized with random number to get more realistic settings (for test only)
		/// </summary>
		void InitEmulation()
		{
			// When the description table already has entries, nothing is changed.
			if (BindedEqu.EquipmentConfig.TableDescriptionBase.Count > 0)
			{
				return;
			}

			var rmdn = new Random();

			// Next(-30, 30) returns -30 to 29. After dividing by 1000, the offset is -0.030 to
			// 0.029. For example, 17 becomes 0.017.
			int randomValueDecM = rmdn.Next(-30, 30);
			// Converting to float before dividing avoids integer division, which would turn 17 /
			// 1000 into 0.
			float randomLatitude = randomValueDecM;
			randomLatitude = randomLatitude / 1000;

			int randomValueDecP = rmdn.Next(-30, 30);
			float randomLongitude = randomValueDecP;
			randomLongitude = randomLongitude / 1000;

			// The emulated site sits at a small random offset from the top-level site's GPS
			// position.
			float latitude = CompasGlobals.SiteMgr.TheDescriptionUser.TheGpsPosition.Latitude.Value + randomLatitude;
			float longitude = CompasGlobals.SiteMgr.TheDescriptionUser.TheGpsPosition.Longitude.Value + randomLongitude;

			TheDescriptionUser.TheGpsPosition.Latitude.Value = latitude;
			TheDescriptionUser.TheGpsPosition.Longitude.Value = longitude;

			// The address is taken whole from the top-level site.
			TheDescriptionUser.TheAddress = CompasGlobals.SiteMgr.TheDescriptionUser.TheAddress;
		}

		/// <summary>
		/// Initialise the table of configuration.
		/// </summary>
		public override void InitTableDescription()
		{
			CopyPartOfAddressFromSite();

			TableDescription.Clear();

			AddRemSiteDescription();

			// Descriptions 50 and 51 are created disabled, and only the Iconic branch of
			// RefreshElements enables them. Their lambdas format the version fields each time they
			// are read, so later updates to those fields show up.
			_ed51SoftwareReference = new ElementDescription(BindedEqu, 50, CStrGeneric.SoftwareReference, CStrGeneric.RemoteDcSystem, null, () => "SOFT 001020 " + IconicSoftwareVersion.ToString("00")) { Disabled = true };
			_ed52HardwareRevision = new ElementDescription(BindedEqu, 51, CStrGeneric.HardwareRevision, CStrGeneric.RemoteDcSystem, null, () => (IconicHardwareRevision.ToString(System.Globalization.CultureInfo.InvariantCulture))) { Disabled = true };
		}

		/// <summary>
		/// In C# the shift binds tighter than &amp;, so AlarmVector &amp; 1 &lt;&lt; 12 tests bit
		/// 12. For example, a vector of 0x1000 returns true for the listed types, and every other
		/// type returns false.
		/// </summary>
		private bool OneDownConverterOvt()
		{
			switch (RemoteType)
			{
				case (uint)AlarmType.CuModule120W:
				case (uint)AlarmType.CuModuleIp68W120W:
				case (uint)AlarmType.CuModule60W190V:
				case (uint)AlarmType.Cu140W54VCU:
				case (uint)AlarmType.CuModuleIp68W120W2WirePairs:
				case (uint)AlarmType.CuAllInOneC24Pairs210V:
				case (uint)AlarmType.CuAllInOneC20Pairs140V:
				case (uint)AlarmType.IconicC8Pairs350V:
				case (uint)AlarmType.IconicC16Pairs210V:
					return ((AlarmVector & 1 << 12) != 0);
			}
			return false;
		}

		/// <summary>
		/// The sub-rack types add bits 0, 1 and 2 and alarm only when exactly one is set. A vector
		/// of 0b001 gives sum 1 and returns true, while 0b101 gives 2 and returns false. The module
		/// types test bit 10 instead.
		/// </summary>
		private bool OneDownConverterFailure()
		{
			switch (RemoteType)
			{
				case (uint)AlarmType.CuSR3x120W:
					var keysum1 = (AlarmVector & 1 << 0) + ((AlarmVector >> 1) & 1 << 0) + ((AlarmVector >> 2) & 1 << 0);
					return (keysum1 == 1);
				case (uint)AlarmType.CuModule60W:
				case (uint)AlarmType.CuModule120W:
				case (uint)AlarmType.CuModuleIp68W120W:
				case (uint)AlarmType.CuModule60W190V:
				case (uint)AlarmType.Cu140W54VCU:
				case (uint)AlarmType.CuModuleIp68W120W2WirePairs:
				case (uint)AlarmType.CuAllInOneC24Pairs210V:
				case (uint)AlarmType.CuAllInOneC20Pairs140V:
					return ((AlarmVector & 1 << 10) != 0);
				case (uint)AlarmType.CuSR3x500W:
					var keysum3 = (AlarmVector & 1 << 0) + ((AlarmVector >> 1) & 1 << 0) + ((AlarmVector >> 2) & 1 << 0);
					return (keysum3 == 1);
				default:
					return false;
			}
		}

		/// <summary>
		/// Uses the same bit sum as OneDownConverterFailure but alarms on two or more set bits, so
		/// at most one of the two alarms fires. CuModule60W uses its own bit 11.
		/// </summary>
		private bool MoreThanOneDownConverterFailure()
		{
			switch (RemoteType)
			{
				case (uint)AlarmType.CuSR3x120W:
					var keysum1 = (AlarmVector & 1 << 0) + ((AlarmVector >> 1) & 1 << 0) + ((AlarmVector >> 2) & 1 << 0);
					return (keysum1 > 1);
				case (uint)AlarmType.CuModule60W:
					return ((AlarmVector & 1 << 11) != 0);
				case (uint)AlarmType.CuSR3x500W:
					var keysum3 = (AlarmVector & 1 << 0) + ((AlarmVector >> 1) & 1 << 0) + ((AlarmVector >> 2) & 1 << 0);
					return (keysum3 > 1);
				default:
					return false;
			}
		}

		/// <summary>
		/// CuSR3x120W adds bits 9 and 10. CuSR3x500W reports bit 10 only while bit 9 is clear. For
		/// example, bits 9 and 10 both set give false here and true in MoreThanOneFanFailure.
		/// </summary>
		private bool OneFanFailure()
		{
			switch (RemoteType)
			{
				case (uint)AlarmType.CuSR3x120W:
					var keysum1 = ((AlarmVector >> 9) & 1 << 0) + ((AlarmVector >> 10) & 1 << 0);
					return (keysum1 == 1);
				case (uint)AlarmType.CuModule60W:
					return (false);
				case (uint)AlarmType.CuSR3x500W:
					var keysum3 = (AlarmVector >> 10) & 1 << 0;
					return (keysum3 == 1) && (!MoreThanOneFanFailure());
				default:
					return false;
			}
		}
		/// <summary>
		/// For CuSR3x500W, bit 9 alone decides the multiple-fan alarm, whatever bit 10 holds.
		/// </summary>
		private bool MoreThanOneFanFailure()
		{
			switch (RemoteType)
			{
				case (uint)AlarmType.CuSR3x120W:
					var keysum1 = ((AlarmVector >> 9) & 1 << 0) + ((AlarmVector >> 10) & 1 << 0);
					return (keysum1 > 1);
				case (uint)AlarmType.CuModule60W:
					return (false);
				case (uint)AlarmType.CuSR3x500W:
					var keysum3 = (AlarmVector >> 9) & 1 << 0;
					return (keysum3 == 1);
				default:
					return false;
			}
		}

		private bool OutputRelay1Alarm()
		{
			switch (RemoteType)
			{
				// The sense is inverted for CuSR3x120W: the alarm fires when bit 18 is clear. For
				// CuSR3x500W it fires when bit 14 is set.
				case (uint)AlarmType.CuSR3x120W:
					var keysum1 = (AlarmVector >> 18) & 1 << 0;
					return (keysum1 != 1);
				case (uint)AlarmType.CuModule60W:
					return (false);
				case (uint)AlarmType.CuSR3x500W:
					var keysum3 = (AlarmVector >> 14) & 1 << 0;
					return (keysum3 == 1);
				default:
					return false;
			}
		}

		/// <summary>
		/// Only CuSR3x500W can raise this alarm, from bit 11. This is why RefreshElements disables
		/// Output 2 Off for CuSR3x120W.
		/// </summary>
		private bool OutputRelay2Alarm()
		{
			switch (RemoteType)
			{
				case (uint)AlarmType.CuSR3x120W:
					return (false);
				case (uint)AlarmType.CuModule60W:
					return (false);
				case (uint)AlarmType.CuSR3x500W:
					var keysum3 = (AlarmVector >> 11) & 1 << 0;
					return (keysum3 == 1);
				default:
					return false;
			}
		}

		public bool PossiblePowerFeedReduced()
		{
			// The LANDATRA feeding system is checked first and LPS second. Any other feeding-system
			// proxy gives false.
			var proxyLandatra = MyRemoteSite.MyRemotePowerFeedingSystem.Proxy as ProxyRemotePowerFeedingSystemLandatra;
			if (proxyLandatra != null)
			{
				// Only the presence of this site's id in the proxy's dictionary matters; the
				// stored value is ignored.
				return proxyLandatra.ListOfPoweredSiteIdWithPossibleFeedProblem.ContainsKey(MyRemoteSite.Id);
			}

			var proxyLps = MyRemoteSite.MyRemotePowerFeedingSystem.Proxy as ProxyRemotePowerFeedingSystemLps;
			return proxyLps != null && proxyLps.ListOfPoweredSiteIdWithPossibleFeedProblem.ContainsKey(MyRemoteSite.Id);
		}


		/// <summary>
		/// Initialise table of alarms.
		/// </summary>
		public override void InitTableAlarm()
		{
			// Clearing the flag makes the next RefreshSlow re-apply the type to the new elements.
			// Without monitoring, the table is left empty.
			TableAlarm.Clear();
			_detectionTypeDone = false;

			// Types below CsmDCPowerSupplyMonitoring are converter units whose alarms come from
			// AlarmVector bits.
			if (RemoteMonitoringAvailable && (RemoteType < (uint)AlarmType.CsmDCPowerSupplyMonitoring))
			{
				#region ALARMS (> 0 and <100)
				{
					// Alarm ids 1 to 30 identify the elements. Cached predicates rely on the
					// AlarmVector setter and RefreshElements calling InvalidateAlarmCache when
					// their inputs change.
					_ea01OneUpConverterFailure = new ElementAlarm(BindedEqu, 1, CStrRemote.OneDownConverterFailure, CStrRemote.Converters, null, SeverityType.Minor, 0, OneDownConverterFailure, "", 10)
						{ CachedMode = true };
				}
				{
					_ea02MoreThanOneUpConverterFailure = new ElementAlarm(BindedEqu, 2, CStrRemote.MoreThanOneDownConverterFailure, CStrRemote.Converters, null, SeverityType.Major, 0, MoreThanOneDownConverterFailure, "", 10)
						{ CachedMode = true };
				}
				{
					_ea03OneFanFailure = new ElementAlarm(BindedEqu, 3, CStrRemote.OneFanFailure, CStrRemote.Converters, null, SeverityType.Minor, 0, OneFanFailure, "", 30)
						{ CachedMode = true };
				}
				{
					_ea04MultipleFanFailure = new ElementAlarm(BindedEqu, 4, CStrRemote.MoreThanOneFanFailure, CStrRemote.Converters, null, SeverityType.Major, 0, MoreThanOneFanFailure, "", 30)
						{ CachedMode = true };
				}

				{
					// Alarm 5 is kept in no field, so RefreshElements never toggles it, and it
					// sets no CachedMode. Its predicate reads the feeding system's list, not
					// AlarmVector.
					new ElementAlarm(BindedEqu, 5, CStrRemote.PossiblePowerFeedReduced, CStrRemote.Converters, SeverityType.Warning, 0, PossiblePowerFeedReduced);
				}

				{
					_ea08OneConverterOvt = new ElementAlarm(BindedEqu, 8, CStrRemote.OneDownConverterOvt, CStrRemote.Converters, null, SeverityType.Minor, 0, OneDownConverterOvt, "", 10)
						{ CachedMode = true };
				}

				{
					_ea09Output1Off = new ElementAlarm(BindedEqu, 9, StrPtrWithParams.New(CStrRemote.OutputXOff, 1), CStrRemote.Outputs, SeverityType.Major, 0, OutputRelay1Alarm)
						{ CachedMode = true };
				}

				{
					_ea10Output2Off = new ElementAlarm(BindedEqu, 10, StrPtrWithParams.New(CStrRemote.OutputXOff, 2), CStrRemote.Outputs, SeverityType.Major, 0, OutputRelay2Alarm)
						{ CachedMode = true };
				}
				#endregion
				#region COMMUNICATION
				{
					// Raised from bit 24 of AlarmVector.
					var ea15 = new ElementAlarm(BindedEqu, 15, CStrGeneric.CommunicationFailure, CStrRemote.Communication, SeverityType.Major, 0, CommunicationFailure);
					ea15.CachedMode = true;
				}
				#endregion
				#region ICONIC SPECIFIQUE
				{
					// Alarms 21 and 22 are created disabled and are enabled only when an Iconic
					// type is applied.
					_ea21MajorAlarm = new ElementAlarm(BindedEqu, 21, CStrGeneric.MajorAlarm, CStrRemote.Converters, null, SeverityType.Major, 0, IconicMajorAlarm, "Major Alarm On Domwn Converter")
						{ CachedMode = true, Disabled=true };
				}
				{
					_ea22MinorAlarm = new ElementAlarm(BindedEqu, 22, CStrGeneric.MinorAlarm, CStrRemote.Converters, null, SeverityType.Minor, 0, IconicMinorAlarm, "Minor Alarm On Domwn Converter")
						{ CachedMode = true, Disabled = true };
				}
				#endregion
				#region DIGITAL INPUTS
				{
					{
						// Inputs 1 to 3 raise major alarms and inputs 4 to 6 raise minor ones.
						// Each alarm's predicate tests its own bit through DiginAlarm.
						Ea25DigitalInput1 = new ElementAlarm(BindedEqu, 25, StrPtrWithParams.New(CStrSensAct.DigitalInputX, 1), CStrGeneric.DigitalInput, _di1, SeverityType.Major, 0, DiginAlarm1, "This alarm is related to digital input 1")
							{ CachedMode = true };
						Ea26DigitalInput2 = new ElementAlarm(BindedEqu, 26, StrPtrWithParams.New(CStrSensAct.DigitalInputX, 2), CStrGeneric.DigitalInput, _di2, SeverityType.Major, 0, DiginAlarm2, "This alarm is related to digital input 2")
							{ CachedMode = true };
						_ea27DigitalInput3 = new ElementAlarm(BindedEqu, 27, StrPtrWithParams.New(CStrSensAct.DigitalInputX, 3), CStrGeneric.DigitalInput, _di3, SeverityType.Major, 0, DiginAlarm3, "This alarm is related to digital input 3")
							{ CachedMode = true };
						_ea28DigitalInput4 = new ElementAlarm(BindedEqu, 28, StrPtrWithParams.New(CStrSensAct.DigitalInputX, 4), CStrGeneric.DigitalInput, _di4, SeverityType.Minor, 0, DiginAlarm4, "This alarm is related to digital input 4")
							{ CachedMode = true };
						_ea29DigitalInput5 = new ElementAlarm(BindedEqu, 29, StrPtrWithParams.New(CStrSensAct.DigitalInputX, 5), CStrGeneric.DigitalInput, _di5, SeverityType.Minor, 0, DiginAlarm5, "This alarm is related to digital input 5")
							{ CachedMode = true };
						_ea30DigitalInput6 = new ElementAlarm(BindedEqu, 30, StrPtrWithParams.New(CStrSensAct.DigitalInputX, 6), CStrGeneric.DigitalInput, _di6, SeverityType.Minor, 0, DiginAlarm6, "This alarm is related to digital input 6")
							{ CachedMode = true };
					}
				}
				#endregion
		
			}
			else if (RemoteMonitoringAvailable && (RemoteType >= (uint)AlarmType.CsmDCPowerSupplyMonitoring))
			{ //ALARM OF ADIO FOR A REMOTE_SITE OF TYPE CSM46 OF LPS SYSTEM
				// alarm about both digital inputs of the CSM46
				Ea25DigitalInput1 = new ElementAlarm(BindedEqu, 25, CStrGeneric.MajorAlarm, CStrRemote.Converters, null, SeverityType.Major, 0, DiginAlarmMajorForLps, "This alarm is related to linked digital input of ADIO 7")
				{ CachedMode = false };
				// For CSM-type sites, ids 25 and 26 become the major and minor alarms of the first
				// two linked inputs in the feeding system's dictionary. Caching is off for both.
				Ea26DigitalInput2 = new ElementAlarm(BindedEqu, 26, CStrGeneric.MinorAlarm, CStrRemote.Converters, null, SeverityType.Minor, 0, DiginMinorForLps, "This alarm is related to linked digital input of ADIO 7")
				{ CachedMode = false };
			}
		}

		public uint AlarmVector
		{
			set
			{
				// An equal write does nothing. Only a real change invalidates the cached alarm
				// results, and that happens before the new value is stored.
				if (_alarmVector != value)
				{
					BindedEqu.InvalidateAlarmCache();
					_alarmVector = value;
				}
			}
			get
			{
				return _alarmVector;
			}
		}

		public bool HasMultipleMonitoring
		{
			set
			{
				// A change clears the detection flag and reconfigures at once. This switches
				// CuAllInOneC20Pairs140V between its single-output and split-output layouts.
				if (_hasMultipleMonitoring != value )
				{
					_hasMultipleMonitoring = value;

					//Remove caching forcing the type of RPFS
					_detectionTypeDone = false;

					//Refresh Typewith new type configured
					RefreshElements();
				}				
			}
			get
			{
				return _hasMultipleMonitoring;
			}
		}

		public string GetLineStateString(uint line)
		{
			if (LineStatus == null)
			{
				return "ERROR";
			}

			if (line > 16)
			{
				return "ERROR2";
			}

			switch (LineStatus[line - 1])
			{
				case 1:
					return ("OK");
				case 0:
					return ("NOT OK");
				case 2:
					return ("FAULT");
				case 3:
					return ("HIGH-Z");
				default:
					return("ERROR");
			}
		}

		public bool CommunicationFailure()
		{
			// Bit 24 carries communication failure for every remote type.
			return (AlarmVector & (1 << 24)) != 0;
		}

		/// <summary>
		/// These parameterless wrappers let each digital-input alarm take a predicate delegate with
		/// a fixed input number.
		/// </summary>
		public bool DiginAlarm1()
		{
			return DiginAlarm(1);
		} 
		public bool DiginAlarm2()
		{
			return DiginAlarm(2);
		} 
		public bool DiginAlarm3()
		{
			return DiginAlarm(3);
		} 
		public bool DiginAlarm4()
		{
			return DiginAlarm(4);
		} 
		public bool DiginAlarm5()
		{
			return DiginAlarm(5);
		} 
		public bool DiginAlarm6()
		{
			return DiginAlarm(6);
		} 

		public bool DiginAlarm(int num)
		{
			// Inputs map to bits 8 down to 3: input 1 is bit 8 and input 6 is bit 3. For example,
			// a vector of 0x100 alarms input 1 only. The range check short-circuits, so a number
			// outside 1 to 6 returns false before any shift is evaluated.
			return (num > 0) && (num <= 6)
			&& (((int)AlarmVector >> 3) & 1 << (6 - num)) == (1 << (6 - num));
		}

		public bool IconicMajorAlarm()
		{
			// Bit 17 is the major alarm and bit 16 the minor alarm, both read directly from
			// AlarmVector.
			return (((AlarmVector >> 17) & 1) == 1);
		}

		public bool IconicMinorAlarm()
		{
			return (((AlarmVector >> 16) & 1) == 1);
		}


		public bool DiginAlarmMajorForLps()
		{
			// The dictionary maps a site id to its linked inputs. The major alarm uses the first
			// entry, and a missing key or an empty list gives false.
			var dico = MyRemoteSite.MyRemotePowerFeedingSystem.DicoOfLinkForAdditionalDigitalInputs;

			if (dico.ContainsKey(MyRemoteSite.Id))
			{
				List<LinkableDigitalInputForRpfs> listLinkableDigitalInputForRpfs = dico[MyRemoteSite.Id];
				if (listLinkableDigitalInputForRpfs.Count > 0)
				{
					return listLinkableDigitalInputForRpfs[0].InAlarm();
				}
			}
			return false;
		}

		public bool DiginMinorForLps()
		{
			var dico = MyRemoteSite.MyRemotePowerFeedingSystem.DicoOfLinkForAdditionalDigitalInputs;

			if (dico.ContainsKey(MyRemoteSite.Id))
			{
				List<LinkableDigitalInputForRpfs> listLinkableDigitalInputForRpfs = dico[MyRemoteSite.Id];
				// The minor alarm needs at least two linked inputs and uses the second.
				if (listLinkableDigitalInputForRpfs.Count > 1)
				{
					return listLinkableDigitalInputForRpfs[1].InAlarm();
				}
			}
			return false;
		}

		/// <summary>
		/// Supplies the displayed text of data element 11. Unlisted values fall to the default
		/// text.
		/// </summary>
		public string GetRemoteTypeString()
		{
			switch (RemoteType)
			{
				case (uint)AlarmType.CuSR3x120W:
					return "Sub-rack 3x120W";
				case (uint)AlarmType.CuModule60W:
					return "Module(s) 60W";
				case (uint)AlarmType.CuSR3x500W:
					return "Sub-rack 3x500W/600W";
				case (uint)AlarmType.CuModule120W:
					return "Module 120W";
				case (uint)AlarmType.CuModuleIp68W120W:
					return "IP68-120W";
				case (uint)AlarmType.CuModule60W190V:
					return "Module 60W/190V";
				case (uint)AlarmType.Cu140W54VCU:
					return "140W -54V";
				case (uint)AlarmType.CuAllInOneVer01:
					return "All in One - ver01";
				case (uint)AlarmType.CuAllInOne250W:
					return "All in One - 250W";
				case (uint)AlarmType.CuAllInOne300W:
					return "All in One - 300W";
				case (uint)AlarmType.CuModuleIp68W120W2WirePairs:
					return "IP68-120W-Pigtails";

				case (uint)AlarmType.CuAllInOneC24Pairs210V:
					return "All In One - 210V 24 pairs";
				case (uint)AlarmType.CuAllInOneC20Pairs140V:
					return "All In One - 140V 20 pairs";

				case (uint)AlarmType.IconicC8Pairs350V:
					return "Iconic - 8 Pairs - 350V";
				case (uint)AlarmType.IconicC16Pairs210V:
					return "Iconic - 16 Pairs - 210V";
				case (uint)AlarmType.CsmDCPowerSupplyMonitoring:
					return "CSM46";
				default:
					return "Unkown";
			}
		}
		#endregion

		#region internal converters

		/// <summary>
		/// Initialise the table of elements.
		/// </summary>
		public override void InitTableData()
		{
			// Element 1 is always built. Elements 5 and 2 depend on whether the applied RemoteType
			// is at least 100, and elements 11 to 21 need monitoring.
			TableData.Clear();

			#region DATA (> 0 and <100)
			{
				new ElementData(BindedEqu, 1, CStrRemote.NumberofConfiguredPowerLines, CStrRemote.Lines, null, Unit.NoneNumber, NumberOfConfiguredPowerLine);
			}
			if (RemoteType >= 100)
			{
				new ElementData(BindedEqu, 5, CStrRemote.TotalPowerTransmission, CStrRemote.Lines, null, Unit.Watt, InputPower,RecordMode.EnabledByDefault, "");
			}
				

			if (RemoteType < 100)
			{
				new ElementData(BindedEqu, 2, CStrRemote.LineConfiguredforMonitoring, CStrRemote.Lines, null, Unit.NoneNumber, () => RemoteMonitoringAvailable.ToString(StringMgr.TheCultureInfo), () => RemoteMonitoringAvailable);
			}
			{
				if (RemoteMonitoringAvailable)
				{
					new ElementData(BindedEqu, 11, CStrRemote.RemoteType, CStrGeneric.RemoteDcSystem, null, Unit.NoneNumber, GetRemoteTypeString, () => RemoteType);
					// Elements 12 to 21 exist only for converter types below 100. RefreshElements
					// returns early while _ed12InputVoltage is null.
					if (RemoteType < 100)
					{
						_ed12InputVoltage = new ElementData(BindedEqu, 12, CStrGeneric.Voltage, CStrGeneric.DCInput, null, Unit.Volt, () => InputVoltage.ToString("F0"), () => InputVoltage);
						_ed13InputCommonModeVoltage = new ElementData(BindedEqu, 13, CStrGeneric.CommonModeVoltage, CStrGeneric.DCInput, null, Unit.Volt, () => InputCommonModeVoltage.ToString("F0"), () => InputCommonModeVoltage, RecordMode.DisabledByDefault, "Input Common Mode Voltage with respect to ground");
						_ed14OutputVoltageVoltage = new ElementData(BindedEqu, 14, CStrGeneric.Voltage, CStrGeneric.DCOutput, null, Unit.Volt, () => OutputVoltage.ToString("F1",StringMgr.TheNumberFormat), () => OutputVoltage);
						_ed15Temperature = new ElementData(BindedEqu, 15, CStrGeneric.Temperature, CStrGeneric.RemoteDcSystem, null, Unit.DegreeCelsius, () => Temperature.ToString("F0"), () => Temperature, RecordMode.EnabledByDefault, "");
						_ed16OutputPower = new ElementData(BindedEqu, 16, CStrGeneric.Power, CStrGeneric.DCOutput, null, Unit.Watt, () => OutputVoltage.ToString("F1", StringMgr.TheNumberFormat), () => OutputVoltage, RecordMode.EnabledByDefault, "");
						// Elements 19 and 20 start disabled. Only the Iconic branch of
						// RefreshElements enables them.
						_ed19TemperatureHotSpot = new ElementData(BindedEqu, 19, CStrSensAct.HotspotTemperature, CStrGeneric.RemoteDcSystem, null, Unit.DegreeCelsius, () => TemperatureHotSpot.ToString("F0"), () => TemperatureHotSpot, RecordMode.EnabledByDefault, "") { Disabled = true };
						_ed20InputCurrent = new ElementData(BindedEqu, 20, CStrGeneric.Current, CStrGeneric.DCInput, null, Unit.MilliAmpere, () => InputCurrent.ToString("F0"), () => InputCurrent) { Disabled = true };
						_ed21NumberOfDeclared = new ElementData(BindedEqu, 21, CStrRemote.NumberOfDeclaredDownConverters, CStrGeneric.RemoteDcSystem, null, Unit.NoneNumber, () => (NumberOfDeclaredDownConverters.ToString(StringMgr.TheCultureInfo)), () => (NumberOfDeclaredDownConverters));
					}
				}
			}
			
			#endregion

		}
		#endregion

		private uint NumberOfDeclaredDownConverters
		{
			get
			{
				// CuAllInOneC20Pairs140V always reports 2. Every other type counts the set bits
				// among 19, 20 and 21; for example, bits 19 and 21 give 2.
				if (RemoteType == (uint)AlarmType.CuAllInOneC20Pairs140V)
				{
					//2 is a special case
					return 2;
				}

				uint numberOfDeclared = ((AlarmVector >> 19) & 1) +
									((AlarmVector >> 20) & 1) +
									((AlarmVector >> 21) & 1);
				return numberOfDeclared;
			}
		}

		#region control
		/// <summary>
		/// Initialise the table of control.
		/// </summary>
		public override void InitTableConfig()
		{
			// Config ids 91 to 101, odd numbers only, rename the six digital-input alarms. The
			// getter reads the current name, and the setter swaps NamePtr through
			// GetUpdatedIfDifferent and always returns Ok. The alarm fields must already exist,
			// which InitTableAlarm provides under the same condition.
			TableConfig.Clear();

			if (RemoteMonitoringAvailable && (RemoteType < (uint)AlarmType.CsmDCPowerSupplyMonitoring))
			{
				ecDigInNames[0] = new ElementConfig(BindedEqu, 91, CStrGeneric.Name, CStrGeneric.DigitalInput, _di1, Unit.NoneString, () => Ea25DigitalInput1.NamePtr.Str, value =>
				{
					Ea25DigitalInput1.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea25DigitalInput1.NamePtr);
					return (SetValueCode.Ok);
				}, "The name of the digital input 1", Ea25DigitalInput1.NamePtr.Str);
				ecDigInNames[1] = new ElementConfig(BindedEqu, 93, CStrGeneric.Name, CStrGeneric.DigitalInput, _di2, Unit.NoneString, () => Ea26DigitalInput2.NamePtr.Str, value =>
				{
					Ea26DigitalInput2.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea26DigitalInput2.NamePtr);
					return (SetValueCode.Ok);
				}, "The name of the digital input 2", Ea26DigitalInput2.NamePtr.Str);
				ecDigInNames[2] = new ElementConfig(BindedEqu, 95, CStrGeneric.Name, CStrGeneric.DigitalInput, _di3, Unit.NoneString, () => _ea27DigitalInput3.NamePtr.Str, value =>
				{
					_ea27DigitalInput3.NamePtr = StrPtr.GetUpdatedIfDifferent(value, _ea27DigitalInput3.NamePtr);
					return (SetValueCode.Ok);
				}, "The name of the digital input 3", _ea27DigitalInput3.NamePtr.Str);
				ecDigInNames[3] = new ElementConfig(BindedEqu, 97, CStrGeneric.Name, CStrGeneric.DigitalInput, _di4, Unit.NoneString, () => _ea28DigitalInput4.NamePtr.Str, value =>
				{
					_ea28DigitalInput4.NamePtr = StrPtr.GetUpdatedIfDifferent(value, _ea28DigitalInput4.NamePtr);
					return (SetValueCode.Ok);
				}, "The name of the digital input 4", _ea28DigitalInput4.NamePtr.Str);
				ecDigInNames[4] = new ElementConfig(BindedEqu, 99, CStrGeneric.Name, CStrGeneric.DigitalInput, _di5, Unit.NoneString, () => _ea29DigitalInput5.NamePtr.Str, value =>
				{
					_ea29DigitalInput5.NamePtr = StrPtr.GetUpdatedIfDifferent(value, _ea29DigitalInput5.NamePtr);
					return (SetValueCode.Ok);
				}, "The name of the digital input 5", _ea29DigitalInput5.NamePtr.Str);
				ecDigInNames[5] = new ElementConfig(BindedEqu, 101, CStrGeneric.Name, CStrGeneric.DigitalInput, _di6, Unit.NoneString, () => _ea30DigitalInput6.NamePtr.Str, value =>
				{
					_ea30DigitalInput6.NamePtr = StrPtr.GetUpdatedIfDifferent(value, _ea30DigitalInput6.NamePtr);
					return (SetValueCode.Ok);
				}, "The name of the digital input 6", _ea30DigitalInput6.NamePtr.Str);
			}
		}

		/// <summary>
		/// Initialise the table of actions.
		/// </summary>
		public override void InitTableControl()
		{
			// Control 11 copies the address from the top-level site when written, then the site
			// adds its standard controls.
			BindedEqu.ElementControl(11, CStrGeneric.CopyAddressFromTopSiteLevel, CStrSite.Address, null, (a => { CopyPartOfAddressFromSite(); return SetValueCode.CommandExecuted; }), "Writing a '1' to this control element will copy the Address " + "from the Site level, except the Street Name");

			MyRemoteSite.AddStandardEquipmentControl();
		}
		#endregion

		/// <summary>
		/// Refresh all elements that have to be updated on a regular basis(not very often) 
		/// </summary>
		public override void RefreshSlow()
		{
			// For LANDATRA, monitoring is switched both on and off and the tables are rebuilt on each
			// transition. For LPS, it is only ever switched on here.
			if (MyRemoteSite.MyRemotePowerFeedingSystem.Proxy is ProxyRemotePowerFeedingSystemLandatra)
			{
				// Monitoring follows whether this site's id is listed by the LANDATRA proxy. Each
				// change of state rebuilds every table of the site.
				if (((ProxyRemotePowerFeedingSystemLandatra)MyRemoteSite.MyRemotePowerFeedingSystem.Proxy).ListOfMonitoredSites.ContainsKey(MyRemoteSite.Id))
				{
					if (!RemoteMonitoringAvailable)
					{
						RemoteMonitoringAvailable = true;
						MyRemoteSite.InitTableAll();
					}
				}
				else
				{
					if (RemoteMonitoringAvailable)
					{
						RemoteMonitoringAvailable = false;
						MyRemoteSite.InitTableAll();
					}
				}
			}
			else if (MyRemoteSite.MyRemotePowerFeedingSystem.Proxy is ProxyRemotePowerFeedingSystemLps)
			{
				// Under LPS the flag can only become true here, because there is no else branch
				// that turns it off.
				if (((ProxyRemotePowerFeedingSystemLps)MyRemoteSite.MyRemotePowerFeedingSystem.Proxy).ListOfMonitoredSites.ContainsKey(MyRemoteSite.Id))
				{
					if (!RemoteMonitoringAvailable)
					{
						RemoteMonitoringAvailable = true;
						MyRemoteSite.InitTableAll();
					}
				}
			}

			// A type reported by the device, or the type again after the tables are rebuilt, is
			// applied only through RefreshElements, which also rebuilds which elements are enabled.
			if (NewRemoteType != RemoteType || !_detectionTypeDone)
			{
				RefreshElements();
			}
		}

		public void RefreshElements()
		{
			// This runs when the reported type differs from the applied one, or when
			// HasMultipleMonitoring or a rebuild of the tables cleared the detection flag.
			if (RemoteType != NewRemoteType || !_detectionTypeDone)
			{
				// Clearing the flag first means an early return leaves it false with RemoteType
				// unchanged, so the next RefreshSlow tries again.
				_detectionTypeDone = false;

				// CSM types skip all element toggling and only adopt the type below.
				if (NewRemoteType < (uint)AlarmType.CsmDCPowerSupplyMonitoring)
				{
					//ICONIC ONLY !
					if (_ed12InputVoltage == null || _ea03OneFanFailure == null || _ea04MultipleFanFailure == null || _ea09Output1Off == null || _ea10Output2Off == null ||_ea02MoreThanOneUpConverterFailure == null)
					{
						// Returns when the converter elements were never built, for example
						// because monitoring was off when the tables were built.
						return;
					}

					// Module, All-in-one and Iconic types have no fan or relay alarms. Only the
					// sub-racks and unlisted types reach the else branch.
					if (NewRemoteType == (uint)AlarmType.CuModule60W || NewRemoteType == (uint)AlarmType.CuModule120W || NewRemoteType == (uint)AlarmType.CuModuleIp68W120W || NewRemoteType == (uint)AlarmType.CuModule60W190V || NewRemoteType == (uint)AlarmType.Cu140W54VCU || NewRemoteType == (uint)AlarmType.CuAllInOneVer01 || NewRemoteType == (uint)AlarmType.CuAllInOne250W || NewRemoteType == (uint)AlarmType.CuAllInOne300W || NewRemoteType == (uint)AlarmType.CuModuleIp68W120W2WirePairs || NewRemoteType == (uint)AlarmType.CuAllInOneC24Pairs210V || NewRemoteType == (uint)AlarmType.CuAllInOneC20Pairs140V || NewRemoteType == (uint)AlarmType.IconicC8Pairs350V || NewRemoteType == (uint)AlarmType.IconicC16Pairs210V)
					{
						_ea03OneFanFailure.Disabled = true;
						_ea04MultipleFanFailure.Disabled = true;
						if (_ea09Output1Off != null)
						{
							_ea09Output1Off.Disabled = true;
						}
						if (_ea10Output2Off != null)
						{
							_ea10Output2Off.Disabled = true;
						}

						// This matches every type in the previous list except CuModule60W.
						// CuModule60W keeps its digital inputs and alarm 2 but loses the
						// over-temperature alarm.
						if ((NewRemoteType == (uint)AlarmType.CuModule120W) ||
							(NewRemoteType == (uint)AlarmType.CuModuleIp68W120W) ||
							(NewRemoteType == (uint)AlarmType.CuModule60W190V) ||
							(NewRemoteType == (uint)AlarmType.Cu140W54VCU) ||
							(NewRemoteType == (uint)AlarmType.CuAllInOneVer01) ||
							(NewRemoteType == (uint)AlarmType.CuAllInOne250W) ||
							(NewRemoteType == (uint)AlarmType.CuAllInOne300W) ||
							(NewRemoteType == (uint)AlarmType.CuModuleIp68W120W2WirePairs) ||
							(NewRemoteType == (uint)AlarmType.CuAllInOneC24Pairs210V) ||
							(NewRemoteType == (uint)AlarmType.CuAllInOneC20Pairs140V) ||
							(NewRemoteType == (uint)AlarmType.IconicC8Pairs350V) ||
							(NewRemoteType == (uint)AlarmType.IconicC16Pairs210V))
						{
							if (_ea02MoreThanOneUpConverterFailure != null)
							{
								_ea02MoreThanOneUpConverterFailure.Disabled = true;
							}
							Ea25DigitalInput1.Disabled = true;
							Ea26DigitalInput2.Disabled = true;
							_ea27DigitalInput3.Disabled = true;
							_ea28DigitalInput4.Disabled = true;
							_ea29DigitalInput5.Disabled = true;
							_ea30DigitalInput6.Disabled = true;

							// Each entry of ecDigInNames is dereferenced here, so InitTableConfig
							// must have filled the array.
							for (int i = 0; i < 6; i++)
							{
								ecDigInNames[i].Disabled = true;
							}

							_ed12InputVoltage.Disabled = true;
							_ed13InputCommonModeVoltage.Disabled = true;
							if (_ea08OneConverterOvt != null)
							{
								_ea08OneConverterOvt.Disabled = false;
							}
						}
						else
						{
							if (_ea08OneConverterOvt != null)
								_ea08OneConverterOvt.Disabled = true;
						}
					}
					else
					{
						if (_ea08OneConverterOvt != null)
							_ea08OneConverterOvt.Disabled = true;


						// Sub-racks and unlisted types get the fan, relay, converter and
						// digital-input alarms back, plus the input voltages.
						_ea03OneFanFailure.Disabled = false;
						_ea04MultipleFanFailure.Disabled = false;
						if (_ea09Output1Off != null)
						{
							_ea09Output1Off.Disabled = false;
						}
						if (_ea02MoreThanOneUpConverterFailure != null)
						{
							_ea02MoreThanOneUpConverterFailure.Disabled = false;
						}
						Ea25DigitalInput1.Disabled = false;
						Ea26DigitalInput2.Disabled = false;
						_ea27DigitalInput3.Disabled = false;
						_ea28DigitalInput4.Disabled = false;
						_ea29DigitalInput5.Disabled = false;
						_ea30DigitalInput6.Disabled = false;
						_ed12InputVoltage.Disabled = false;
						_ed13InputCommonModeVoltage.Disabled = false;

						// OutputRelay2Alarm never fires for CuSR3x120W, so its Output 2 Off alarm
						// stays hidden.
						if (NewRemoteType == (uint)AlarmType.CuSR3x120W)
						{
							_ea10Output2Off.Disabled = true;
						}
						else
						{
							_ea10Output2Off.Disabled = false;
						}


					}

					// A CuAllInOneC20Pairs140V without multiple monitoring is laid out like the
					// other All-in-one units: it shows power and temperature but hides output
					// voltage, the declared count and the split outputs.
					if (NewRemoteType == (uint)AlarmType.CuAllInOneVer01 || NewRemoteType == (uint)AlarmType.CuAllInOne250W || NewRemoteType == (uint)AlarmType.CuAllInOne300W || NewRemoteType == (uint)AlarmType.CuAllInOneC24Pairs210V || (NewRemoteType == (uint)AlarmType.CuAllInOneC20Pairs140V && !HasMultipleMonitoring))
					{
						if (_ed16OutputPower != null)
						{
							_ed16OutputPower.Disabled = false;
						}

						_ed14OutputVoltageVoltage.Disabled = true;
						_ed21NumberOfDeclared.Disabled = true;
						_ed15Temperature.Disabled = false;
						OutputPower2 = 0.0f;

						if (_ed17OutputPower1 != null)
						{
							_ed17OutputPower1.Disabled = true;
						}

						if (_ed18OutputPower2 != null)
						{
							_ed18OutputPower2.Disabled = true;
						}
					}
					else if (
							NewRemoteType == (uint)AlarmType.IconicC8Pairs350V ||
							NewRemoteType == (uint)AlarmType.IconicC16Pairs210V)
					{
						_ed16OutputPower.Disabled = false;
						// On Iconic units element 16 keeps its id but is renamed to input power.
						_ed16OutputPower.NamePtr = CStrGeneric.InputPower;
						_ed14OutputVoltageVoltage.Disabled = true;
						_ed12InputVoltage.Disabled = false;
						_ed21NumberOfDeclared.Disabled = true;
						OutputPower2 = 0.0f;

						if (_ed17OutputPower1 != null)
						{
							_ed17OutputPower1.Disabled = true;
						}

						if (_ed18OutputPower2 != null)
						{
							_ed18OutputPower2.Disabled = true;
						}

						_ed15Temperature.Disabled = false;
						_ed20InputCurrent.Disabled = false;
						_ed19TemperatureHotSpot.Disabled = false;

						//Define the number of line status
						int numberOfLineStatus = 8;
						if (NewRemoteType == (uint)AlarmType.IconicC16Pairs210V)
						{
							numberOfLineStatus = 16;
						}
						_edLineStatus = new ElementData[numberOfLineStatus];

						for (uint line = 0; line < numberOfLineStatus; line++)
						{
							// A C# for-loop variable is one variable shared across iterations, so
							// each lambda needs its own copy l to keep its line number.
							uint l = line + 1;
							_edLineStatus[line] = new ElementData(BindedEqu, (uint)(100 + l), StrPtrWithParams.New(CStrRemote.LineXStatus, l), CStrRemote.Lines, null, Unit.NoneNumber, () => (GetLineStateString(l)), () => ((uint)LineStatus[l - 1]), RecordMode.DisabledByDefault, "Line Status");
						}

						_ed51SoftwareReference.Disabled = false;
						_ed52HardwareRevision.Disabled = false;

						_ea21MajorAlarm.Disabled = false;
						_ea22MinorAlarm.Disabled = false;

						// Iconic units report converter trouble through alarms 8, 21 and 22
						// instead of alarms 1 and 2.
						_ea01OneUpConverterFailure.Disabled = true;
						_ea02MoreThanOneUpConverterFailure.Disabled = true;
						_ea08OneConverterOvt.Disabled = false;
					}
					else if ((NewRemoteType == (uint)AlarmType.CuAllInOneC20Pairs140V) && (HasMultipleMonitoring))
					{
						_ed16OutputPower.Disabled = false;
						_ed14OutputVoltageVoltage.Disabled = true;
						_ed21NumberOfDeclared.Disabled = true;

						_ed15Temperature.Disabled = true;

						// The split-output elements are created only once, guarded by
						// _ed17OutputPower1. Element 16 is then replaced by one showing the sum;
						// for example, 40.0 and 35.5 display as 75.5.
						if (_ed17OutputPower1 == null)
						{
							_ed16OutputPower = new ElementData(BindedEqu, 16, StrOutputPower1, CStrGeneric.RemoteDcSystem, null, Unit.Watt, () => (OutputVoltage + OutputPower2).ToString("F1", StringMgr.TheNumberFormat), () => (OutputVoltage + OutputPower2), RecordMode.EnabledByDefault, "");
							_ed17OutputPower1 = new ElementData(BindedEqu, 31, StrOutputPower1, CStrGeneric.RemoteDcSystem, null, Unit.Watt, () => OutputVoltage.ToString("F1", StringMgr.TheNumberFormat), () => OutputVoltage);
							_ed18OutputPower2 = new ElementData(BindedEqu, 32, StrOutputPower2, CStrGeneric.RemoteDcSystem, null, Unit.Watt, () => OutputPower2.ToString("F1", StringMgr.TheNumberFormat), () => OutputPower2);
							new ElementData(BindedEqu, 36, StrPtrWithParams.New(CStrSensAct.TemperatureX, 1), CStrGeneric.RemoteDcSystem, null, Unit.DegreeCelsius, () => Temperature.ToString("F0"), () => Temperature);
							new ElementData(BindedEqu, 37, StrPtrWithParams.New(CStrSensAct.TemperatureX, 2), CStrGeneric.RemoteDcSystem, null, Unit.DegreeCelsius, () => Temperature2.ToString("F0"), () => Temperature2);
						}
					}
					else
					{
						// Every type not matched above hides power and shows output voltage and
						// the declared converter count.
						_ed16OutputPower.Disabled = true;
						_ed14OutputVoltageVoltage.Disabled = false;
						_ed21NumberOfDeclared.Disabled = false;
					}
				}
				// The type is adopted only after the elements match it. Invalidating the cache
				// then makes every cached predicate re-run against the new RemoteType.
				_detectionTypeDone = true;
				RemoteType = NewRemoteType;
				BindedEqu.InvalidateAlarmCache();
			}
		}
	}
}
