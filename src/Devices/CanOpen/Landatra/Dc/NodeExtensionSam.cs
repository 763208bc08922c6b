/*
 * Runs one CANopen extension node that reports cabinet status, access-control bits, digital I/O,
 * temperature, humidity, tilt and a vandalism score, and drives two electronic locks plus a relay
 * output. Status arrives through TPDO1 in Tpdo1Handler, which can trigger a badge UID read whose
 * completion reaches OnRefreshedUID and the unlock path. RefreshSlow is the periodic driver: it
 * re-asserts lock state, relocks after the auto-close timers, pushes door masks and lock
 * configuration to the node, applies RS485 configuration changes and advances Modbus polling. As
 * IModbusDriver it carries Modbus traffic over SDO writes to the 0x2023 entries, with replies on
 * TPDO2. Reads form a queue-driven state machine whose progress lives in _isBusy,
 * _currentReadRegistry and _numberOfRegisterLeftForThisRow. The hysteresis alarm rules read alarm
 * fields that AddToAlarmTable assigns during BindWithSensorsAndActuators.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using static ZalmeMex.Entry.EntryDelegates;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.License;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using ZalmeMex.CStr;
using ZalmeMex.TimeLib;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    /// <summary>
    /// Combines the node extension with the IModbusDriver role, so the same instance answers
    /// CANopen TPDOs and serves Modbus devices registered in _dicoModbusDevices.
    /// </summary>
    public sealed class NodeExtensionSam : NodeExtension, IModbusDriver
	{

        #region ConfigurExtTornenia

        /// <summary>
        /// Group the configuration parameter for the SAM state of health.
        /// </summary>
        struct ConfigurExtTornenia
        {
            /// <summary>
            /// Threshold values are in the units the config table shows for them: degrees Celsius
            /// for temperature, percent for humidity and degrees for tilt. Each hysteresis value
            /// only widens the band in which an alarm that is already on stays on.
            /// </summary>
            public EntFloatKCf MaxTemperature;
            public EntFloatKCf MinTemperature;
            public EntFloatKCf TemperatureHysteresis;
            public EntFloatKCf MaxHumidity;
            public EntFloatKCf MinHumidity;
            public EntFloatKCf HumidityHysteresis;
            public EntFloatKCf MaxTiltX;
            public EntFloatKCf MaxTiltY;
            public EntFloatKCf TiltHysteresis;
            public EntUintCfK MaxScoreVandalism;
        };

        #endregion
        /// <summary>
        /// This is a struct field, so the constructor's assignments such as
        /// this._theconfig.MaxHumidity = ... write straight into this stored copy.
        /// </summary>
        private ConfigurExtTornenia _theconfig;
		/// <summary>
		/// True from UnlockAccess1 until LockAccess1. RefreshLockState releases lock 1 while it is
		/// set, and RefreshSlow relocks once _access1Ticks has run out.
		/// </summary>
		private bool _mustOpenAccess1 = false;
        private bool _mustOpenAccess2 = false;
        /// <summary>
        /// Holds the time of the most recent badge UID read. It is set in OnRefreshedUID and shown
        /// as data element 42.
        /// </summary>
        private EntDateTime _entLastBrRequestUtc = new EntDateTime();
        /// <summary>
        /// Stays null until the first unlock. RefreshSlow reads it only when _mustOpenAccess1 is
        /// true, and UnlockAccess1 always sets that flag together with a new timer.
        /// </summary>
        private WaitForTicks _access1Ticks = null;
        private WaitForTicks _access2Ticks = null;
        /// <summary>
        /// UID lists separated by ';' or ','. An empty list lets any badge read unlock the matching
        /// access.
        /// </summary>
        private readonly EntStringCf _allowedUidAccess1;
        private readonly EntStringCf _allowedUidAccess2;
        /// <summary>
        /// RefreshSlow compares ConfigRs485 with LastconfigRs485, so any change to ConfigRs485 is
        /// applied on the next cycle through UpdateRs485Configuration.
        /// </summary>
        public EntStringCf ConfigRs485;
        public string LastconfigRs485;
        /// <summary>
        /// Running maximum of OdTempCab, raised in RefreshSlow and starting from -50.
        /// </summary>
        private float _maxReachedTemp = -50f;
        /// <summary>
        /// Ten inputs, one per bit 0..9 of OdGpi. Each entry reads true when its bit is clear, as
        /// the constructor's lambda shows.
        /// </summary>
        public readonly EntBoolCfDelegateK[] DigitalInputsEntries = new EntBoolCfDelegateK[10];
        /// <summary>
        /// Stays null until BindWithSensorsAndActuators. The relay step in RefreshSlow is wrapped
        /// in try/catch, so it simply does nothing before binding.
        /// </summary>
        private ExpressionEvalEqu _evalRelay1Energized = null;

        #region generic tags

        #region LOCAL PROPERTIES
        /// <summary>
        /// Status byte flags: mask 0x04 gives the water alarm and mask 0x10 gives the vandalism
        /// alarm.
        /// </summary>
        private bool StatusWaterAlarm => SomeFunctions.ByteToBool(OdStatus.Value & 0x00000004); 
        private bool StatusVandalismAlarm => SomeFunctions.ByteToBool(OdStatus.Value & 0x00000010);
        /// <summary>
        /// Access byte flags: 0x02 lock open, 0x04 lock enabled, 0x10 reader failed, 0x20 access
        /// request. Enabled is reported only while the lock is not open, so OdAccess1 = 0x06 gives
        /// open true and enabled false.
        /// </summary>
        private bool Access1Lock1Open => SomeFunctions.ByteToBool(OdAccess1.Value & 0x00000002);
        private bool Access1Lock1Enabled => !Access1Lock1Open && SomeFunctions.ByteToBool(OdAccess1.Value & 0x00000004);
        private bool Access1Reader1Failed => SomeFunctions.ByteToBool(OdAccess1.Value & 0x00000010);
        private bool Access1Access1Request => SomeFunctions.ByteToBool(OdAccess1.Value & 0x00000020);
        private bool Access2Lock2Open => SomeFunctions.ByteToBool(OdAccess2.Value & 0x00000002);
        private bool Access2Lock2Enabled => !Access2Lock2Open && SomeFunctions.ByteToBool(OdAccess2.Value & 0x00000004);
        #endregion

        #region Object dictionary entries

        /// <summary>
        /// Object dictionary entries, each created in the constructor with an index and sub-index.
        /// OdStatus, OdAccess1, OdAccess2, OdGpi and OdGpo are also overwritten from TPDO1 through
        /// CoEntValue.
        /// </summary>
        public OdEntUInt OdStatus;
        public OdEntUInt OdAccess1;
        public OdEntUInt OdUid1;
        public OdEntUInt OdAccess2;
        public OdEntUInt OdGpi;
        public OdEntUInt OdGpo;
        public OdEntUInt OdAccessGpiMask1;
        public OdEntUInt OdAccessGpiValue1;
        public OdEntUInt OdAccessGpiMask2;
        public OdEntUInt OdAccessGpiValue2;
        public OdEntUInt OdLockConfig;
        public OdEntUInt OdWriteLockConfig;
        public OdEntFloat OdTempCab;
        public OdEntFloat OdTiltX;
        public OdEntFloat OdTiltY;
        public OdEntFloat OdRelHumidity;
        public OdEntUInt OdAssertLock;
        public OdEntUInt OdCalibrationTilt0;
        public OdEntUInt OdAshock;
        public OdEntUInt OdAshockmax;
        public OdEntUInt OdBadgeReaderError;
        public OdEntUInt OdModbusControlRegister;
        /// <summary>
        /// Modbus tunnel entries at index 0x2023. Sub-index 1 carries read requests, 3 the write
        /// trigger word, and 4 and 5 up to four words of write data.
        /// </summary>
        public OdEntUInt OdMobdus1;
        public OdEntUInt OdMobdus2;
        public OdEntUInt OdMobdus3;
        public OdEntUInt OdMobdus4;
        public OdEntUInt OdMobdus5;

        #endregion
        /// <summary>
        /// Digital wet contacts
        /// </summary>
        public LinkableDigitalInput[] DigInputs;
        /// <summary>
        /// The vector for DI which are part of the access control 1
        /// </summary>
        private ushort _access1Doors = 0x0340;
        /// <summary>
        /// The vector for DI which are part of the access control 2
        /// </summary>
        private ushort _access2Doors = 0x0080;

        #region ACCESS CONTROL CONFIGURATION TAGS
        /// <summary>
        /// The two Enabled flags are built with RefreshLockState as their callback. The others are
        /// read each time RefreshLockState or RefreshSlow runs.
        /// </summary>
        private EntBoolCf _accessControl1Enabled;
        private EntBoolCf _accessControl2Enabled;
        private EntBoolCf _accessControl1DisabledIfBr1Failure;
        private EntBoolCf _accessControl2DisabledIfBr1Failure;
        private EntBoolCf _accessControl1EnergizedWhenLocked;
        private EntBoolCf _accessControl2EnergizedWhenLocked;
        private EntBoolCf _accessControl1DisabledIfXMLPostFailure;
        private EntBoolCf _accessControl2DisabledIfXMLPostFailure;
        /// <summary>
        /// Auto-close delay in seconds. The setters limit it to 0..7200 and UnlockAccess converts
        /// it into a WaitForTicks.
        /// </summary>
        public uint AutoCloseAccess1Time = 30;
        public uint AutoCloseAccess2Time = 30;
        #endregion
        /// <summary>
        /// Labels for access controls 1 and 2, reused by events, alarms, data, config and control
        /// elements.
        /// </summary>
        private readonly StrPtrWithParams _strAccesControl1 = StrPtrWithParams.New(CStrSensAct.AccessControlX, 1);
        private readonly StrPtrWithParams _strAccesControl2 = StrPtrWithParams.New(CStrSensAct.AccessControlX, 2);
        /// <summary>
        /// The first lock re-assertion happens one second after creation. RefreshSlow then replaces
        /// this timer with a 30-second one.
        /// </summary>
        private WaitForTicks _waitTicksRefreshLockState = new WaitForTicks(TimeSpan.FromSeconds(1));
        private ElementAlarm _tiltXAlarm;
        private ElementAlarm _tiltYAlarm;
        private ElementAlarm _tempHigh;
        private ElementAlarm _tempLow;
        private ElementAlarm _humHigh;
        private ElementAlarm _humLow;
        /// <summary>
        /// Kept so AddToConfigTable can set Disabled on the EnergizedWhenLocked settings according
        /// to the firmware check.
        /// </summary>
        private ElementConfig _ecAccessControl1EnergizedWhenLocked;
        private ElementConfig _ecAccessControl2EnergizedWhenLocked;

        #region RS485 Tags
        /// <summary>
        /// Read state: registers still to fetch for _currentReadRegistry, with the bytes gathered
        /// so far in _rs485TemporyData.
        /// </summary>
        private int _numberOfRegisterLeftForThisRow;
        private ModbusUShortRegEntry _currentReadRegistry;
        private byte[] _rs485TemporyData;
        /// <summary>
        /// One busy flag serves both reads and writes. It is cleared by replies, by write timeouts,
        /// or by IsDriverBusy after 3000 ticks with neither a request nor a reply.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Tick stamps taken from TimeMgr.CachedTickCount. They drive the 3000-tick busy expiry,
        /// the 15000-tick read timeout and the 500-tick write timeout.
        /// </summary>
        private int _lastTimeRead;
        private int _lastTimeAskRead;
        private byte _lastDeviceAddressWrite;
        private ushort _lastDeviceRegisterWrite;
        private bool _isLastWriteOk;
        private bool _getResponseFromWriting;
        /// <summary>
        /// Starts true, so the "nothing to do" test in AskNecessaryRefreshs depends only on the
        /// queue and the row counter.
        /// </summary>
        private bool _getResponseFromRead = true;
        private int _lastTimeAskWrite;
        /// <summary>
        /// Locked by ManageModbus and AskNecessaryRefreshs while they fill or drain it.
        /// </summary>
        private readonly Queue<ModbusUShortRegEntry> _queueRegisterToRead = new Queue<ModbusUShortRegEntry>();
        private readonly List<IModbusDevice> _dicoModbusDevices = new List<IModbusDevice>();
        /// <summary>
        /// When true, requests and TPDOs are logged and SetRawValue gets CompasGlobals as an extra
        /// argument.
        /// </summary>
        private bool DebugModbus = true;
        /// <summary>
        /// Counts error replies in TpdoReadHandlerForRead and stops at 2.
        /// </summary>
        private int _timeoutCounter;

        #endregion
        #endregion

        #region EVENT HANDLERS

        #region byte events
        /// <summary>
        /// Executed when a new badge UID has been read
        /// </summary>
        void OnRefreshedUID()
		{
            // Raises an information event carrying the UID as text, but only when the node is
            // linked to equipment.
            if (EquipmentSimpleLink != null)
            {
                EquipmentSimpleLink.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrSensAct.AccessRequestBadgeReader1, InternalStr.New(OdUid1.Value.ToString(StringMgr.TheCultureInfo))), CStrSensAct.BadgeReader, null, SeverityType.Major));
            }
            // Stamps every badge read, whether or not it unlocks anything.
            _entLastBrRequestUtc.Value = TimeMgr.CachedNow;
			// Split never returns an empty array, even for "", so whether the list is filled is
			// decided by the empty-string check alone. An empty list unlocks access 1
			// unconditionally.
			string[] uids = _allowedUidAccess1.Value.Split(';', ',');
			if (_allowedUidAccess1.Value != "" && uids.Length > 0)
			{
				for (int i = 0; i < uids.Length; i++)
				{
					uint uid = 0;
					// uint.Parse accepts surrounding spaces, so "100; 200" parses both values.
					// Entries such as "abc" or ones above uint.MaxValue throw and are skipped.
					try
					{
						uid = uint.Parse(uids[i]);
					}
					catch (Exception)
					{
						continue;
					}
					// The first matching entry unlocks and ends the search. For the list
					// "100;abc;200" and a read UID of 200, entries 100 and abc are passed over and
					// 200 unlocks.
					if (uid == OdUid1.Value)
					{
						UnlockAccess1();
						break;
					}
				}
			}
			else
			{
				UnlockAccess1();
			}

            // Runs the same matching for access 2 against the list _allowedUidAccess2, compared
            // with the UID in OdUid1.
            uids = _allowedUidAccess2.Value.Split(';', ',');
            if (_allowedUidAccess2.Value != "" && uids.Length > 0)
            {
                for (int i = 0; i < uids.Length; i++)
                {
                    uint uid = 0;
                    try
                    {
                        uid = uint.Parse(uids[i]);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (uid == OdUid1.Value)
                    {
                        UnlockAccess2();
                        break;
                    }
                }
            }
            else
            {
                UnlockAccess2();
            }

        }
        /// <summary>
        /// Attached in the constructor as OnReadFinished of OdBadgeReaderError. It takes no action
        /// when that read completes.
        /// </summary>
        void OnRefreshBadgeReaderError()
        {
        }

        /// <summary>
        /// Handle the status TPDO of the module
        /// </summary>
        private void Tpdo1Handler(byte[] thedata, byte len)
        {
            // TPDO1 payload is seven bytes: status, access 1, access 2, then GPI and GPO as
            // little-endian 16-bit words. Frames of any other length are ignored.
            if (len == 7)
            {
                OdStatus.CoEntValue = thedata[0];
                OdAccess1.CoEntValue = thedata[1];
                OdAccess2.CoEntValue = thedata[2];
                // Low byte first: bytes 0x34 then 0x12 give 0x1234.
                OdGpi.CoEntValue = thedata[3] + ((uint)thedata[4] << 8);
                OdGpo.CoEntValue = thedata[5] + ((uint)thedata[6] << 8);
                // An access request starts an SDO read of the UID. Its completion calls
                // OnRefreshedUID.
                if (Access1Access1Request)
                {
                    OdUid1.AskRefresh();
                }
                if (Access1Reader1Failed)
                {
                    OdBadgeReaderError.AskRefresh();
                }
            }
        }
        #endregion

        #region CONFIG Active rules
        /// <summary>
        /// Trips above MaxTemperature and stays on while above MaxTemperature minus the hysteresis.
        /// Readings of 200 or more never count. With Max 50 and Hyst 1: 50.5 trips, 49.5 keeps it
        /// on, 48.9 clears it.
        /// </summary>
        private bool ActiveRuleHighTempThreshold()
		{
			if (OdTempCab.Value > _theconfig.MaxTemperature.Value && OdTempCab.Value < 200f)
			{
				return true;
			}
			if (_tempHigh.IsOn && OdTempCab.Value > _theconfig.MaxTemperature.Value - _theconfig.TemperatureHysteresis.Value && OdTempCab.Value < 200f)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Mirror of the high rule. With Min -5 and Hyst 1, -5.5 trips, -4.5 keeps it on and -3.9
		/// clears it.
		/// </summary>
		private bool ActiveRuleLowTempThreshold()
		{
			if (OdTempCab.Value < _theconfig.MinTemperature.Value)
			{
				return true;
			}
			if (_tempLow.IsOn && OdTempCab.Value < _theconfig.MinTemperature.Value + _theconfig.TemperatureHysteresis.Value)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Flags values outside -60..200. Exactly 200 raises neither this alarm nor the high alarm,
		/// because both comparisons are strict.
		/// </summary>
		private bool ActiveRuleTempError()
		{
			return OdTempCab.Value < -60f || OdTempCab.Value > 200f;
		}
		/// <summary>
		/// Same hysteresis scheme as temperature. With Max 80 and Hyst 2: 81 trips, 79 keeps it on,
		/// 77.5 clears it.
		/// </summary>
		private bool ActiveRuleHighRhThreshold()
		{
			if (OdRelHumidity.Value > _theconfig.MaxHumidity.Value)
			{
				return true;
			}
			if (_humHigh.IsOn && OdRelHumidity.Value > _theconfig.MaxHumidity.Value - _theconfig.HumidityHysteresis.Value)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// With Min 0 the first test can only trip on a negative reading. An alarm already on stays
		/// on below Min plus the hysteresis.
		/// </summary>
		private bool ActiveRuleLowRhThreshold()
		{
			if (OdRelHumidity.Value < _theconfig.MinHumidity.Value)
			{
				return true;
			}
			if (_humLow.IsOn && OdRelHumidity.Value < _theconfig.MinHumidity.Value + _theconfig.HumidityHysteresis.Value)
			{
				return true;
			}
			return false;
		}
		private bool ActiveRuleWaterDetection()
		{
			return StatusWaterAlarm;
		}
		/// <summary>
		/// Uses the absolute tilt, so both directions count. With Max 10 and Hyst 2: -11 trips, 8.5
		/// keeps it on, 7.9 clears it.
		/// </summary>
		private bool ActiveRuleHighTiltXThreshold()
		{
			if (Math.Abs(OdTiltX.Value) > _theconfig.MaxTiltX.Value)
			{
				return true;
			}
			if (_tiltXAlarm.IsOn && Math.Abs(OdTiltX.Value) > _theconfig.MaxTiltX.Value - _theconfig.TiltHysteresis.Value)
			{
				return true;
			}
			return false;
		}
		private bool ActiveRuleHighTiltYThreshold()
		{
			if (Math.Abs(OdTiltY.Value) > _theconfig.MaxTiltY.Value)
			{
				return true;
			}
			if (_tiltYAlarm.IsOn && Math.Abs(OdTiltY.Value) > _theconfig.MaxTiltY.Value - _theconfig.TiltHysteresis.Value)
			{
				return true;
			}
			return false;
		}
		private bool ActiveRuleVandalism()
		{
			return StatusVandalismAlarm;
		}
		/// <summary>
		/// Reads only the reader-failure bit of access 1. RefreshLockState checks the same bit for
		/// both locks.
		/// </summary>
		private bool ActiveRuleBadgeReaderFailure()
		{
			return Access1Reader1Failed;
		}
		private bool ActiveRuleAccessControl1Disabled()
		{
			return !_accessControl1Enabled.Value;
		}
		private bool ActiveRuleLockOpened()
		{
			return Access1Lock1Open;
		}
		private bool ActiveRuleLockDisabled()
		{
			return !Access1Lock1Enabled;
		}
        private bool ActiveRuleAccessControl2Disabled()
        {
            return !_accessControl2Enabled.Value;
        }
        private bool ActiveRuleLockOpened2()
        {
            return Access2Lock2Open;
        }
        private bool ActiveRuleLockDisabled2()
        {
            return !Access2Lock2Enabled;
        }

        #endregion

        /// <summary>
        /// Each lock state has a string getter and an object getter, so one ElementData in
        /// AddToDataTable can show the value as text or as a bool.
        /// </summary>
        private string MyGetLock1Open()
		{
			return Access1Lock1Open.ToString(StringMgr.TheCultureInfo);
		}
        private object MyGetObjLock1Open()
        {
            return Access1Lock1Open;
        }


        private string MyGetLock1Enabled()
		{
			return Access1Lock1Enabled.ToString(StringMgr.TheCultureInfo);
		}
        private object MyGetObjLock1Enabled()
        {
            return Access1Lock1Enabled;
        }
        private string MyGetLock2Open()
        {
            return Access2Lock2Open.ToString(StringMgr.TheCultureInfo);
        }
        private object MyGetObjLock2Open()
        {
            return Access2Lock2Open;
        }

        private string MyGetLock2Enabled()
        {
            return Access2Lock2Enabled.ToString(StringMgr.TheCultureInfo);
        }
        private object MyGetObjLock2Enabled()
        {
            return Access2Lock2Enabled;
        }

        /// <summary>
        /// Get the time that the electronic lock mus be opened for 
        /// </summary>
        /// <returns></returns>
        private string MyGetAutoCloseTime1()
		{
			return AutoCloseAccess1Time.ToString(StringMgr.TheCultureInfo);
		}
		/// <summary>
		/// Set the time that the electronic lock mus be opened for
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private SetValueCode MySetAutoCloseTime1(string value)
		{
			// Accepts only 0..7200. Anything else returns InvalidData.
			return SomeFunctions.TryParseAndWriteUInt(value, ref this.AutoCloseAccess1Time, 0u, 7200u) ? SetValueCode.Ok : SetValueCode.InvalidData;
		}
		/// <summary>
		/// Get the digital inputs which are door contacts of the access control 1
		/// </summary>
		/// <returns></returns>
		private string MyGetAccessControl1Doors()
		{
			return BitDoorsToString(_access1Doors);
		}
		/// <summary>
		/// Set the digital inputs which are door contacts of the access control 1
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private SetValueCode MySetAccessControl1Doors(string value)
		{
			// Always answers Ok. StringToBitDoors decides the resulting mask, and text it cannot
			// parse simply sets no bits.
			StringToBitDoors(value, ref _access1Doors);
			return SetValueCode.Ok;
		}

        /// <summary>
        /// Get the time that the electronic lock mus be opened for 
        /// </summary>
        /// <returns></returns>
        private string MyGetAutoCloseTime2()
        {
            return AutoCloseAccess2Time.ToString(StringMgr.TheCultureInfo);
        }
        /// <summary>
        /// Set the time that the electronic lock mus be opened for
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private SetValueCode MySetAutoCloseTime2(string value)
        {
            return SomeFunctions.TryParseAndWriteUInt(value, ref this.AutoCloseAccess2Time, 0u, 7200u) ? SetValueCode.Ok : SetValueCode.InvalidData;
        }
        /// <summary>
        /// Get the digital inputs which are door contacts of the access control 2
        /// </summary>
        /// <returns></returns>
        private string MyGetAccessControl2Doors()
        {
            return BitDoorsToString(_access2Doors);
        }
        /// <summary>
        /// Set the digital inputs which are door contacts of the access control 2
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private SetValueCode MySetAccessControl2Doors(string value)
        {
            StringToBitDoors(value, ref _access2Doors);
            return SetValueCode.Ok;
        }

        #region Rules security
        string MyGetRs485Configurationn()
        {
            return ConfigRs485.ValueString;
        }

        /// <summary>
        /// Characters 12-13 of SwInfo hold the version field. The length test comes first so the
        /// Substring calls are only reached on strings of at least 14 characters. A field that is
        /// neither "RD" nor numeric makes ushort.Parse throw out of this setter.
        /// </summary>
        SetValueCode MySetRs485Configurationn(string value)
        {
            string swversion = SwInfo.ValueString.Length >= 14 ? SwInfo.ValueString.Substring(12, 2) : "";
            if (SwInfo.ValueString.Length < 14 || 
                PlatformMgr.IsEmulationMode ||
                ((SwInfo.ValueString.Substring(0, 11) == "SOFT 000136" && (swversion == "RD" || (ushort.Parse(swversion)) > 4)) ||
                             SwInfo.ValueString.Substring(0, 11) == "SOFT 000003" && (swversion == "RD" || (ushort.Parse(swversion)) > 4)))
            {
                // The new text is picked up by RefreshSlow's change check and then applied through
                // UpdateRs485Configuration.
                ConfigRs485.SetFromString(value);
                return SetValueCode.CommandExecuted;
            }
            else
            {
                // A rejected request clears the configuration. On the next RefreshSlow this
                // removes every RS485 device.
                ConfigRs485.SetFromString("");
                return SetValueCode.CommandCanceled;
            }
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The vector of the digital inputs configured as normally closed
        /// </summary>
        private ushort DiginNormallyClosedVector
        {
            // Reads DigInputs, whose entries are created in BindWithSensorsAndActuators. Bit i is
            // set when input i+1 is normally closed, so inputs 1 and 4 give 0x0009.
            get
            {
                ushort result = 0;
                for (int i = 0; i < DigInputs.Length; i++)
                {
                    if (DigInputs[i].NormallyClosed.Value == true)
                    {
                        result += (ushort)(1 << i);
                    }
                }
                return result;
            }
        }

        #endregion

        /// <summary>
        /// Convert a vector of bit into a String
        /// i.e. 0000000000101000 -> "4,6"
        /// </summary>
        string BitDoorsToString(ushort a)
        {
            // Walks the 16 bits from the least significant one, turning bit i into i+1. 0x0340
            // gives "7,9,10" and 0 gives "".
            string result = "";
            for (int i = 0; i < 16; i++)
            {
                if (a % 2 == 1)
                {
                    if (result != "")
                    {
                        result += ",";
                    }
                    result += (i + 1).ToString(StringMgr.TheCultureInfo);
                }
                a = (ushort)(a / (ushort)2);
            }
            return result;
        }

        /// <summary>
        /// Convert a string into a vector of bit
        /// i.e. "4,6" -> 0000000000101000 
        /// </summary>
        public void StringToBitDoors(string astring, ref ushort a)
        {
            // A null string leaves the mask as it is. An empty string splits into one empty entry,
            // adds no bit and stores 0.
            if (astring != null)
            {
                if (string.IsNullOrEmpty(astring))
                {
                    a = 0;
                }
                // Each entry goes through TryParseAndWriteUInt with range 1..10. Only a non-zero
                // result sets bit value-1, so "4,6" gives 8 + 32 = 0x0028.
                string[] strs = astring.Split(',');
                int result = 0;
                for (int i = 0; i < strs.Length; i++)
                {
                    uint outv = 0;
                    SomeFunctions.TryParseAndWriteUInt(strs[i], ref outv, 1, 10);
                    if (outv != 0)
                    {
                        result += 1 << ((int)outv - 1);
                    }
                }
                a = (ushort)result;
            }
        }

        #region UnlockAccess1 / LockAccess1
        /// <summary>
        /// Arms the auto-close timer from the current AutoCloseAccess1Time. The later
        /// RefreshLockState call sends the release to the node at once instead of waiting for the
        /// 30-second cycle.
        /// </summary>
        private void UnlockAccess1()
		{
			_mustOpenAccess1 = true;
            _access1Ticks = new WaitForTicks(new TimeSpan(0, 0, (int)AutoCloseAccess1Time));
			if (EquipmentSimpleLink != null)
			{
				EquipmentSimpleLink.AddEvent(ElementEvent.NewInformation(CStrSensAct.ElectronicLockDisabled, CStrSensAct.AccessControl, _strAccesControl1, SeverityType.None));
			}
			RefreshLockState();
		}
		/// <summary>
		/// Clears the flag before RefreshLockState, so the written value re-asserts lock 1 unless
		/// another condition still holds it released.
		/// </summary>
		private void LockAccess1()
		{
			_mustOpenAccess1 = false;
			RefreshLockState();
			if (EquipmentSimpleLink != null)
			{
				EquipmentSimpleLink.AddEvent(ElementEvent.NewInformation(CStrSensAct.ElectronicLockEnabled, CStrSensAct.AccessControl, _strAccesControl1, SeverityType.None));
			}
		}
        #endregion

        #region UnlockAccess2 / LockAccess2
        /// <summary>
        /// Same sequence as UnlockAccess1, but for lock 2, using _access2Ticks and
        /// AutoCloseAccess2Time.
        /// </summary>
        private void UnlockAccess2()
        {
            _mustOpenAccess2 = true;
            _access2Ticks = new WaitForTicks(new TimeSpan(0, 0, (int)AutoCloseAccess2Time));
            if (EquipmentSimpleLink != null)
            {
                EquipmentSimpleLink.AddEvent(ElementEvent.NewInformation(CStrSensAct.ElectronicLockDisabled, CStrSensAct.AccessControl, _strAccesControl2, SeverityType.None));
            }
            RefreshLockState();
        }
        private void LockAccess2()
        {
            _mustOpenAccess2 = false;
            RefreshLockState();
            if (EquipmentSimpleLink != null)
            {
                EquipmentSimpleLink.AddEvent(ElementEvent.NewInformation(CStrSensAct.ElectronicLockEnabled, CStrSensAct.AccessControl, _strAccesControl2, SeverityType.None));
            }
        }
        #endregion

        /// <summary>
        /// The state of the electronic lock order has changed or must be refreshed
        /// </summary>
        void RefreshLockState()
		{
			// Starts from 3, meaning both locks asserted (bit 0 for lock 1, bit 1 for lock 2), and
			// subtracts a lock's bit when any release condition holds. With access 1 opened by a
			// badge and access 2 enabled with no failures, 3 - 1 = 2 is written.
			byte val = 3;
			if (_mustOpenAccess1
				|| !_accessControl1Enabled.Value
				|| (_accessControl1DisabledIfBr1Failure.Value && Access1Reader1Failed) // test badge reader failure
                || (_accessControl1DisabledIfXMLPostFailure.Value && CompasGlobals.XmlEventPoster.HeartbeatPostFailure) // test xml heart beat
                )
            {
				val -= 1; // disable lock 1
			}

            // Lock 2 also tests Access1Reader1Failed, the only badge reader failure bit this class
            // reads.
            if (_mustOpenAccess2
                || !_accessControl2Enabled.Value
                || (_accessControl2DisabledIfBr1Failure.Value && Access1Reader1Failed) // test badge reader failure
                || (_accessControl2DisabledIfXMLPostFailure.Value && CompasGlobals.XmlEventPoster.HeartbeatPostFailure) // test xml heart beat
                )
            {
                val -= 2; // disable lock 2
            }
            // Written on every call, not only when the value changes. The 30-second cycle in
            // RefreshSlow depends on this to re-assert the state.
            OdAssertLock.Write(val);
		}



		#region SetAsNew
		/// <summary>
		/// Allocates one DigInputs slot per entry in DigitalInputsEntries, each null until binding.
		/// It also drops the alarm and expression references so they are rebuilt by
		/// BindWithSensorsAndActuators.
		/// </summary>
		protected override void SetAsNew()
		{
			DigInputs = new LinkableDigitalInput[DigitalInputsEntries.Length];
			_evalRelay1Energized = null;
			_tiltXAlarm = null;
			_tiltYAlarm = null;
			_tempHigh = null;
			_tempLow = null;
			_humHigh = null;
			_humLow = null;
		}
        #endregion

        #region NodeExtensionSam constructor
        /// <summary>
        /// Create a new NodeExtensionSam based on the communication layer and the device info canNode
        /// </summary>
        /// <param name="localCanOpenMgr"></param>
        /// <param name="dic"></param>
        public NodeExtensionSam(CanOpenMgr localCanOpenMgr, DeviceInfoCanNode dic) : base(localCanOpenMgr, dic)
        {
            this.SetAsNew();
            this.MyCanOpenNodeType = CanOpenNodeType.Extensions;
            this.NodeFullyCreated = true;

            #region Initilise config variable
            // Both access controls start disabled, so both locks are released until configuration
            // enables them. Changes to these two flags call RefreshLockState.
            _accessControl1Enabled = new EntBoolCf(false, RefreshLockState);
            _accessControl2Enabled = new EntBoolCf(false, RefreshLockState);
            _accessControl1DisabledIfBr1Failure = new EntBoolCf(true);
            _accessControl2DisabledIfBr1Failure = new EntBoolCf(true);
            _accessControl1EnergizedWhenLocked = new EntBoolCf(true);
            _accessControl2EnergizedWhenLocked = new EntBoolCf(true);
            _accessControl1DisabledIfXMLPostFailure = new EntBoolCf(false);
            _accessControl2DisabledIfXMLPostFailure = new EntBoolCf(false);
            _allowedUidAccess1 = new EntStringCf("");
            _allowedUidAccess2 = new EntStringCf("");
            #endregion

            #region local subconfigurator group
            // Each threshold gets a key, a default, a minimum, a maximum and a display format.
            // MaxTemperature, for example, defaults to 50 within -50..100.
            this._theconfig.MaxHumidity = new EntFloatKCf(this, "HMax", 80f, 0f, 100f, "F2");
            this._theconfig.MinHumidity = new EntFloatKCf(this, "HMin", 0f, 0f, 100f, "F2");
            this._theconfig.HumidityHysteresis = new EntFloatKCf(this, "HHyst", 2f, 0f, 50f, "F2");
            this._theconfig.MaxTemperature = new EntFloatKCf(this, "T1Max", 50f, -50f, 100f, "F2");
            this._theconfig.MinTemperature = new EntFloatKCf(this, "T1Min", -5f, -50f, 100f, "F2");
            this._theconfig.TemperatureHysteresis = new EntFloatKCf(this, "THyst", 1f, 0f, 20f, "F2");
            this._theconfig.MaxTiltX = new EntFloatKCf(this, "TiltXMax", 10f, 0f, 90f, "F2");
            this._theconfig.MaxTiltY = new EntFloatKCf(this, "TiltXMin", 10f, 0f, 90f, "F2");
            this._theconfig.TiltHysteresis = new EntFloatKCf(this, "TiltHyst", 2f, 0f, 45f, "F2");
            this._theconfig.MaxScoreVandalism = new EntUintCfK(this, "MaxVand", 500u, 0u, 65535u);
            #endregion

            #region  Instantiate the OD.

            this.OdStatus = new OdEntUInt(this, "Status", 0x2000, 1, DataSize.Byte, 2000, SomeDelegates.OdUIntDelegateNothing);
            this.OdAccess1 = new OdEntUInt(this, "Acc1Status", 0x2000, 2, DataSize.Byte, 2000, SomeDelegates.OdUIntDelegateNothing);
            // Completing an SDO read of the last UID runs OnRefreshedUID. Tpdo1Handler starts that
            // read when it sees an access request.
            this.OdUid1 = new OdEntUInt(this, "BRLastUid", 0x2000, 3, DataSize.UInt, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdUid1.OnReadFinished = OnRefreshedUID;
            this.OdAccess2 = new OdEntUInt(this, "Acc2Status", 0x2000, 4, DataSize.Byte, 2000, SomeDelegates.OdUIntDelegateNothing);
            this.OdGpi = new OdEntUInt(this, "DI", 0x2000, 6, DataSize.UShort, 2000, SomeDelegates.OdUIntDelegateNothing);
            // mask is declared inside the loop body, so each lambda captures its own bit instead
            // of a shared loop variable.
            for (uint i = 0; i < DigitalInputsEntries.Length; i++)
            {
                uint mask = 1u << (int)i;
                var digitalEntry = new EntBoolCfDelegateK(this, "DI" + i + 1, () => SomeFunctions.ByteToBool((OdGpi.Value & mask)) == false, null);
                DigitalInputsEntries[i] = digitalEntry;
            }

            this.OdGpo = new OdEntUInt(this, "DO", 0x2000, 7, DataSize.UShort, 10000, SomeDelegates.OdUIntDelegateNothing);
            this.OdAccessGpiMask1 = new OdEntUInt(this, "", 0x2000, 8, DataSize.UShort, 10000, SomeDelegates.OdUIntDelegateNothing);
            this.OdAccessGpiValue1 = new OdEntUInt(this, "", 0x2000, 9, DataSize.UShort, 10000, SomeDelegates.OdUIntDelegateNothing);
            this.OdAccessGpiMask2 = new OdEntUInt(this, "", 0x2000, 10, DataSize.UShort, 10000, SomeDelegates.OdUIntDelegateNothing);
            this.OdAccessGpiValue2 = new OdEntUInt(this, "", 0x2000, 11, DataSize.UShort, 10000, SomeDelegates.OdUIntDelegateNothing);
            this.OdLockConfig = new OdEntUInt(this, "LockCfg", 0x2000, 12, DataSize.Byte, 10000, SomeDelegates.OdUIntDelegateNothing);
            // Raw register scaling, going by the delegate names: temperature is signed 16-bit
            // divided by 100, so raw 2400 reads 24.00. Tilt is signed 16-bit divided by 10.
            // Humidity is unsigned 16-bit divided by 10.
            this.OdTempCab = new OdEntFloat(this, "T1", 0x2002, 2, DataSize.UShort, 2000, SomeDelegates.FloatDivideBy100FromSint16);
            this.OdTiltX = new OdEntFloat(this, "TiltX", 0x2002, 6, DataSize.UShort, 2000, SomeDelegates.FloatFromSint16DivBy10);
            this.OdTiltY = new OdEntFloat(this, "TiltY", 0x2002, 7, DataSize.UShort, 2000, SomeDelegates.FloatFromSint16DivBy10);
            this.OdRelHumidity = new OdEntFloat(this, "H1", 0x2002, 9, DataSize.UShort, 2000, SomeDelegates.FloatDivideBy10FromUint16);
            this.OdAshock = new OdEntUInt(this, "", 0x2002, 10, DataSize.UInt, 2000, SomeDelegates.OdUIntDelegateNothing);
            this.OdAssertLock = new OdEntUInt(this, "", 0x2008, 2, DataSize.Byte, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdCalibrationTilt0 = new OdEntUInt(this, "", 0x2008, 4, DataSize.Byte, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdWriteLockConfig = new OdEntUInt(this, "WrLockCfg", 0x2008, 6, DataSize.Byte, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdAshockmax = new OdEntUInt(this, "", 0x2022, 19, DataSize.UShort, 20000, SomeDelegates.OdUIntDelegateNothing);
            this.OdMobdus1 = new OdEntUInt(this, "Modbus1", 0x2023, 1, DataSize.UInt, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdMobdus2 = new OdEntUInt(this, "Modbus2", 0x2023, 2, DataSize.UInt, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdMobdus3 = new OdEntUInt(this, "Modbus3", 0x2023, 3, DataSize.UInt, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdMobdus4 = new OdEntUInt(this, "Modbus4", 0x2023, 4, DataSize.UInt, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdMobdus5 = new OdEntUInt(this, "Modbus5", 0x2023, 5, DataSize.UInt, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdBadgeReaderError = new OdEntUInt(this, "", 0x200E, 34, DataSize.Byte, 0, SomeDelegates.OdUIntDelegateNothing);
            this.OdBadgeReaderError.OnReadFinished = OnRefreshBadgeReaderError;
            this.OdModbusControlRegister = new OdEntUInt(this, "CoSamRS485", 0x2320, 1, DataSize.UInt, 0, SomeDelegates.OdUIntDelegateNothing);
            // TPDO1 carries status to Tpdo1Handler, and TPDO2 carries Modbus replies to
            // Rs485TpdoHandler.
            this.Tpdo1 = new TpdoEnt(this, 1, 0);
            this.Tpdo1.OnReceivedPdo = new TpdoEnt.OnReceivedPdoDelegate(Tpdo1Handler);
            this.ConfigRs485 = new EntStringCf("");
            this.LastconfigRs485 = "";
            this.Tpdo2 = new TpdoEnt(this, 2, 0);
            this.Tpdo2.OnReceivedPdo = new TpdoEnt.OnReceivedPdoDelegate(this.Rs485TpdoHandler);

            #endregion

        }
        #endregion

		#region RefreshSlow
		/// <summary>
		/// Steps run in this order: lock re-assertion, auto-relock, temperature peak, pushing
		/// masks, lock configuration, RS485 reconfiguration, Modbus polling, then the relay output.
		/// </summary>
		public override void RefreshSlow()
		{
			if (_waitTicksRefreshLockState.TimeIsUp)
			{
				// After the first one-second wait, the lock state is re-sent every 30 seconds
				// whatever has changed.
				_waitTicksRefreshLockState = new WaitForTicks(TimeSpan.FromSeconds(30));
				RefreshLockState();
			}
			// The flag is checked before the timer, so a null _access1Ticks is never read.
			if (_mustOpenAccess1 && _access1Ticks.TimeIsUp)
			{
				LockAccess1();
			}

            if (_mustOpenAccess2 && _access2Ticks.TimeIsUp)
            {
                LockAccess2();
            }

            if (OdTempCab.Value > _maxReachedTemp)
			{
				_maxReachedTemp = OdTempCab.Value;
			}

            // Sends to the node the vandalism limit, the door-input masks and the expected idle
            // value of each door input. The expected value is the normally closed vector limited
            // to that access's doors: doors 0x0340 with inputs 1 and 7 normally closed give 0x0041
            // & 0x0340 = 0x0040.
            CheckAndUpdateIfNecessary(_theconfig.MaxScoreVandalism.Value, OdAshockmax);
			CheckAndUpdateIfNecessary((uint)_access1Doors, OdAccessGpiMask1);
            CheckAndUpdateIfNecessary((uint)_access2Doors, OdAccessGpiMask2);
            CheckAndUpdateIfNecessary((uint)DiginNormallyClosedVector & (uint)this._access1Doors, OdAccessGpiValue1);
            CheckAndUpdateIfNecessary((uint)DiginNormallyClosedVector & (uint)this._access2Doors, OdAccessGpiValue2);



            uint val;
			// Bit 0 (value 1) asks for lock 1 energized when locked and bit 4 (value 16) for lock
			// 2, so both true gives 0x11. After a write the entry is invalidated, so no new write
			// happens until a fresh value has been read back. Emulation mode never writes.
			if (OdLockConfig.Valid == true)
			{
                val = 0;
                if (_accessControl1EnergizedWhenLocked.Value)
                {
                    val += 1;
                }
                if (_accessControl2EnergizedWhenLocked.Value)
                {
                    val += 16;
                }
                if (OdLockConfig.Value != val && !PlatformMgr.IsEmulationMode)
				{
					OdWriteLockConfig.Write(val);
					OdLockConfig.AskRefreshSoonerAndInvalidate();
					CanOpenMgr.Logger.Notice("SAM: Changing Lock Configuration to 0x" + val.ToString("X"));
				}
			}

			// Applied once per change. LastconfigRs485 is updated after UpdateRs485Configuration
			// has run.
			if (LastconfigRs485!= ConfigRs485.Value)
			{
				UpdateRs485Configuration(ConfigRs485.Value);
				LastconfigRs485 = ConfigRs485.Value;
			}

			ManageModbus();

            // A true relay expression sets bit 0 of OdGpo. Any exception, including the null
            // expression before binding, skips the output update for this cycle.
            val = 0;
			try
			{
                if (_evalRelay1Energized.GetBoolFromEval())
                {
                    val++;
                }
                CheckAndUpdateIfNecessary(val, OdGpo);
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region ManageModbus
		/// <summary>
		/// Does nothing while a request is outstanding. Otherwise it refills the queue once it is
		/// empty and sends the next read.
		/// </summary>
		private void ManageModbus()
		{
			if (IsDriverBusy())
				return;

			lock (_queueRegisterToRead)
			{
				if (_queueRegisterToRead.Count == 0)
				{
					var added = CreateReadQueue();
					if (DebugModbus)
						CompasGlobals.LogMgr.LogRd.Debug("Added to queue: " + added);
				}
			}
			AskNecessaryRefreshs();
		}
        #endregion

        #region BindWithSensorsAndActuators / AddTo<Tables>
        public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
		{
			// The relay expression starts as "False" so RefreshSlow has something to evaluate. The
			// tables are added before the digital inputs are linked.
			_evalRelay1Energized = new ExpressionEvalEqu(equipment, "False");
			this.AddDaltaliaStandardDescriptionTable(equipment);
			AddToDataTable(equipment);
			AddToAlarmTable(equipment);
			AddToConfigTable(equipment);
			AddToControlTable(equipment);

			for (uint i = 0; i < DigitalInputsEntries.Length; i++)
			{
				// Inputs are numbered from 1 and labelled D1..D10. Each wraps the matching entry
				// of DigitalInputsEntries.
				DigInputs[i] = new LinkableDigitalInput(
					i + 1,
					CStrGeneric.DigitalInput,
					InternalStr.New("D" + (i + 1)),
					DigitalInputsEntries[i]);
				DigInputs[i].InitAndGetCollection(this.CollectionOfLinkable, 0, 71u + i, 71u + i, 71u + i * 2u, 0u).LinkWithEquipment(equipment);
			}
		}

		/// <summary>
		/// Add alarms to the alarm table of the bindedEqu
		/// </summary>
		/// <param name="equ"></param>
		public void AddToAlarmTable(Equipment equ)
		{
			// Alarms 1, 2, 11, 12, 31 and 32 are stored because their own rules read IsOn to apply
			// hysteresis. The rest are only registered with the equipment.
			this._tempHigh = new ElementAlarm(equ, 1u, CStrGeneric.TooHigh, CStrSensAct.Sensors, CStrGeneric.AmbientTemperature, 
				SeverityType.Major, 0, ActiveRuleHighTempThreshold, "The temperature of the cabinet is too high.");
			this._tempLow = new ElementAlarm(equ, 2u, CStrGeneric.TooLow, CStrSensAct.Sensors, CStrGeneric.AmbientTemperature, 
				SeverityType.Major, 0, ActiveRuleLowTempThreshold, "The temperature of the cabinet is too low.");
			new ElementAlarm(equ, 3u, CStrGeneric.SensorFailure, CStrSensAct.Sensors, CStrGeneric.AmbientTemperature, 
				SeverityType.Minor, 0, ActiveRuleTempError, "The cabinet temperature sense is defect.");
			this._humHigh = new ElementAlarm(equ, 11u, CStrGeneric.TooHigh, CStrSensAct.Sensors, CStrGeneric.Humidity, 
				SeverityType.Major, 0, ActiveRuleHighRhThreshold, "The cabinet humidity is too high");
			this._humLow = new ElementAlarm(equ, 12u, CStrGeneric.TooLow, CStrSensAct.Sensors, CStrGeneric.Humidity, 
				SeverityType.Major, 0, ActiveRuleLowRhThreshold, "The cabinet humidity is too low");
			new ElementAlarm(equ, 21u, CStrSensAct.DetectionAlarm, CStrSensAct.Sensors, CStrSensAct.Water, 
				SeverityType.Major, 0, ActiveRuleWaterDetection, "Water is detected by the water sensor.");
			this._tiltXAlarm = new ElementAlarm(equ, 31u, CStrSensAct.TiltXAlarm, CStrSensAct.Sensors, CStrGeneric.Motion,
				SeverityType.Major, 0, ActiveRuleHighTiltXThreshold, "The X-tilt absolute value is too high");
			this._tiltYAlarm = new ElementAlarm(equ, 32u, CStrSensAct.TiltYAlarm, CStrSensAct.Sensors, CStrGeneric.Motion,
				SeverityType.Major, 0, ActiveRuleHighTiltYThreshold, "The Y-tilt absolute value is too high");
			new ElementAlarm(equ, 41u, CStrSensAct.VandalismAlarm, CStrSensAct.Sensors, CStrGeneric.Motion, 
				SeverityType.Major, 0, ActiveRuleVandalism, "The vandalism score is too high");
			new ElementAlarm(equ, 51u, CStrGeneric.CommunicationFailure, CStrSensAct.AccessControl, CStrSensAct.BadgeReader, 
				SeverityType.Major, 0, ActiveRuleBadgeReaderFailure, "The badge reader is defect or not connected");
			new ElementAlarm(equ, 61u, CStrGeneric.Disabled, CStrSensAct.AccessControl, _strAccesControl1, 
				SeverityType.Disabled, 0, ActiveRuleAccessControl1Disabled, "The access Control 1 is disabled");
			new ElementAlarm(equ, 62u, CStrSensAct.LockOpened, CStrSensAct.AccessControl, _strAccesControl1, 
				SeverityType.Disabled, 0, ActiveRuleLockOpened, "The lock 1 is opened");
			new ElementAlarm(equ, 63u, CStrSensAct.LockDisabled, CStrSensAct.AccessControl, _strAccesControl1, 
				SeverityType.Disabled, 0, ActiveRuleLockDisabled, "The lock 1 is disabled");
            new ElementAlarm(equ, 65u, CStrGeneric.Disabled, CStrSensAct.AccessControl, _strAccesControl2,
                SeverityType.Disabled, 0, ActiveRuleAccessControl2Disabled, "The acces Control 2 is disabled");
            new ElementAlarm(equ, 66u, CStrSensAct.LockOpened, CStrSensAct.AccessControl, _strAccesControl2,
                SeverityType.Disabled, 0, ActiveRuleLockOpened2, "The lock 2 is opened");
            new ElementAlarm(equ, 67u, CStrSensAct.LockDisabled, CStrSensAct.AccessControl, _strAccesControl2,
                SeverityType.Disabled, 0, ActiveRuleLockDisabled2, "The lock 2 is disabled");
        }

		/// <summary>
		/// Add Data to the data tables of the bindedEqu
		/// </summary>
		/// <param name="bindedEqu"></param>
		public void AddToDataTable(Equipment bindedEqu)
		{
			// Temperature, humidity and both tilts are recorded by default and shown on the
			// dashboard. The badge and lock values are not recorded by default.
			ElementData e = new ElementData(bindedEqu, 1u, CStrGeneric.AmbientTemperature, CStrSensAct.Sensors, null, Unit.DegreeCelsius, this.OdTempCab, RecordMode.EnabledByDefault, "The temperature in the cabinet");
			e.InDashboardDefault = true;
            ElementData e1 = new ElementData(bindedEqu, 11u, CStrSensAct.RelativeHumidity, CStrSensAct.Sensors, null, Unit.Percent, this.OdRelHumidity, RecordMode.EnabledByDefault, "The relative humidity in the cabinet");
			e1.InDashboardDefault = true;
            ElementData e2 = new ElementData(bindedEqu, 21u, CStrSensAct.TiltX, CStrSensAct.Sensors, null, Unit.Degree, this.OdTiltX, RecordMode.EnabledByDefault, "The tilt-X value");
			e2.InDashboardDefault = true;
            ElementData e3 = new ElementData(bindedEqu, 22u, CStrSensAct.TiltY, CStrSensAct.Sensors, null, Unit.Degree, this.OdTiltY, RecordMode.EnabledByDefault, "The tilt-Y value");
			e3.InDashboardDefault = true;
            new ElementData(bindedEqu, 31u, CStrSensAct.VandalismScore, CStrSensAct.Sensors, null, Unit.NoneNumber, this.OdAshock, RecordMode.EnabledByDefault, "The vandalism score. This depends of the cabinet acceleration over time.");
			new ElementData(bindedEqu, 41u, CStrSensAct.LastUidBadgeReader, CStrSensAct.BadgeReader, null, Unit.NoneString, this.OdUid1, RecordMode.DisabledByDefault, "The last uid value read by the badge reader");
			new ElementData(bindedEqu, 42u, CStrSensAct.LastTimeBadgeReader, CStrSensAct.BadgeReader, null, Unit.NoneTime, this._entLastBrRequestUtc, RecordMode.DisabledByDefault, "The date and time at which the badge reader has been used");
            // The lock values come from the getter pairs, since they are decoded from OdAccess1
            // and OdAccess2 bits and have no entry of their own.
            ElementData e4 = new ElementData(bindedEqu, 52u, CStrSensAct.LockOpen, CStrSensAct.AccessControl, _strAccesControl1, Unit.NoneBool, MyGetLock1Open, MyGetObjLock1Open, RecordMode.DisabledByDefault, "The lock 1 is mechanically closed");
			e4.InDashboardDefault = true;
            new ElementData(bindedEqu, 53u, CStrSensAct.LockEnabled, CStrSensAct.AccessControl, _strAccesControl1, Unit.NoneBool, MyGetLock1Enabled, MyGetObjLock1Enabled, RecordMode.DisabledByDefault, "The access control 1 is enabling the electronic lock 1");
            ElementData e5 = new ElementData(bindedEqu, 62u, CStrSensAct.LockOpen, CStrSensAct.AccessControl, _strAccesControl2, Unit.NoneBool, MyGetLock2Open, MyGetObjLock2Open, RecordMode.DisabledByDefault, "The lock 2 is mechanically closed");
            e5.InDashboardDefault = true;
            new ElementData(bindedEqu, 63u, CStrSensAct.LockEnabled, CStrSensAct.AccessControl, _strAccesControl2, Unit.NoneBool, MyGetLock2Enabled, MyGetObjLock2Enabled, RecordMode.DisabledByDefault, "The access control 2 is enabling the electronic lock 2");
        }

		/// <summary>
		/// Add configuration to the config tables of the bindedEqu
		/// </summary>
		/// <param name="bindedEqu"></param>
		public void AddToConfigTable(Equipment bindedEqu)
		{
			// Config IDs match the related alarm IDs (1..3 temperature, 11..13 humidity, 21..23
			// tilt, 31 vandalism). Access 1 uses 41..47 and access 2 uses 51..57.
			new ElementConfig(bindedEqu, 1u, CStrGeneric.AlarmHighThreshold, CStrSensAct.Sensors, CStrGeneric.AmbientTemperature, Unit.DegreeCelsius, this._theconfig.MaxTemperature, "The temperature over which the cabinet temperature is too high");
			new ElementConfig(bindedEqu, 2u, CStrGeneric.AlarmLowThreshold, CStrSensAct.Sensors, CStrGeneric.AmbientTemperature, Unit.DegreeCelsius, this._theconfig.MinTemperature, "The temperature under which the cabinet temperature is too low");
			new ElementConfig(bindedEqu, 3u, CStrGeneric.AlarmHysteresis, CStrSensAct.Sensors, CStrGeneric.AmbientTemperature, Unit.DegreeCelsius, this._theconfig.TemperatureHysteresis, "The hysteresis on the temperature alarm");
			new ElementConfig(bindedEqu, 11u, CStrGeneric.AlarmHighThreshold, CStrSensAct.Sensors, CStrGeneric.Humidity, Unit.Percent, this._theconfig.MaxHumidity, "The relative humidity over which the cabinet humidity is too high");
			new ElementConfig(bindedEqu, 12u, CStrGeneric.AlarmLowThreshold, CStrSensAct.Sensors, CStrGeneric.Humidity, Unit.Percent, this._theconfig.MinHumidity, "The relative humidity over which the cabinet humidity is too low");
			new ElementConfig(bindedEqu, 13u, CStrGeneric.AlarmHysteresis, CStrSensAct.Sensors, CStrGeneric.Humidity, Unit.Percent, this._theconfig.HumidityHysteresis, "The hysteresis on the humidty alarms, in percent");
			new ElementConfig(bindedEqu, 21u, CStrSensAct.TiltXAlarmThreshold, CStrSensAct.Sensors, CStrGeneric.Motion, Unit.Degree, this._theconfig.MaxTiltX, "The maximum absolute tilt-X value allowed for the cabinet");
			new ElementConfig(bindedEqu, 22u, CStrSensAct.TiltYAlarmThreshold, CStrSensAct.Sensors, CStrGeneric.Motion, Unit.Degree, this._theconfig.MaxTiltY, "The maximum absolute tilt-Y value allowed for the cabinet");
			new ElementConfig(bindedEqu, 23u, CStrSensAct.TiltAlarmHysteresis, CStrSensAct.Sensors, CStrGeneric.Motion, Unit.Degree, this._theconfig.TiltHysteresis, "The hysteresis on tilt X/Y alarms");
			new ElementConfig(bindedEqu, 31u, CStrSensAct.VandalismDetectionThreshold, CStrSensAct.Sensors, CStrGeneric.Motion, Unit.NoneNumber, this._theconfig.MaxScoreVandalism, "The maximum vandalism score allowed for the cabinet.");
			new ElementConfig(bindedEqu, 41u, CStrGeneric.Enabled, CStrSensAct.AccessControl, _strAccesControl1, Unit.NoneBool, this._accessControl1Enabled, "The access control 1 is enabled. The electronic lock 1 must be managed.");
			new ElementConfig(bindedEqu, 42u, CStrSensAct.AuthorizedUid, CStrSensAct.AccessControl, _strAccesControl1, Unit.NoneString, this._allowedUidAccess1, "Coma separated list of the UID allowed to disable the electronic lock 1");
			// The AutoClose settings use string getter/setter pairs with a 0..7200 range, since
			// they are plain uint fields rather than config entries.
			new ElementConfig(bindedEqu, 43u, CStrSensAct.AutoCloseTime, CStrSensAct.AccessControl, _strAccesControl1, 
                Unit.Second, MyGetAutoCloseTime1, MySetAutoCloseTime1, "Time in second after which the electronic lock 1 must be automatically locked again", 
                SomeFunctions.Range(0, 7200, this.AutoCloseAccess1Time));
			new ElementConfig(bindedEqu, 44u, CStrSensAct.DisabledIfBadgeReaderFailure, CStrSensAct.AccessControl, _strAccesControl1, Unit.NoneBool, this._accessControl1DisabledIfBr1Failure, "The electronic lock 1 must be disabled if the 'Badge reader failure' alarm is set.");
			new ElementConfig(bindedEqu, 45u, CStrSensAct.DoorsInputs, CStrSensAct.AccessControl, _strAccesControl1, 
                Unit.NoneString, MyGetAccessControl1Doors, MySetAccessControl1Doors, "This is the coma separated list of the digital inputs which are door contacts related to the access control 1", 
                "(" + this.BitDoorsToString(_access1Doors) + ")");
            new ElementConfig(bindedEqu, 46u, CStrSensAct.DisabledIfXmlHeartBeatFailure, CStrSensAct.AccessControl, _strAccesControl1, Unit.NoneBool, this._accessControl1DisabledIfXMLPostFailure, "The electronic lock 1 must be disabled if the XML HeartBeat Post Failure is set");
			this._ecAccessControl1EnergizedWhenLocked = new ElementConfig(bindedEqu, 47u, CStrSensAct.EnergizedWhenLocked, CStrSensAct.AccessControl, _strAccesControl1, Unit.NoneBool, this._accessControl1EnergizedWhenLocked, "True if Lock DRV have to be enabled when locked (Default Behavior)");
            new ElementConfig(bindedEqu, 51u, CStrGeneric.Enabled, CStrSensAct.AccessControl, _strAccesControl2, Unit.NoneBool, this._accessControl2Enabled, "The access control 2 is enabled. The electronic lock 2 must be managed.");
            new ElementConfig(bindedEqu, 52u, CStrSensAct.AuthorizedUid, CStrSensAct.AccessControl, _strAccesControl2, Unit.NoneString, this._allowedUidAccess2, "Coma separated list of the UID allowed to disable the electronic lock 2");
            new ElementConfig(bindedEqu, 53u, CStrSensAct.AutoCloseTime, CStrSensAct.AccessControl, _strAccesControl2,
                Unit.Second, MyGetAutoCloseTime2, MySetAutoCloseTime2, "Time in second after which the electronic lock 2 must be automatically locked again",
                SomeFunctions.Range(0, 7200, this.AutoCloseAccess2Time));
            new ElementConfig(bindedEqu, 54u, CStrSensAct.DisabledIfBadgeReaderFailure, CStrSensAct.AccessControl, _strAccesControl2, Unit.NoneBool, this._accessControl2DisabledIfBr1Failure, "The electronic lock 1 must be disabled if the 'Badge reader failure' alarm is set.");
            new ElementConfig(bindedEqu, 55u, CStrSensAct.DoorsInputs, CStrSensAct.AccessControl, _strAccesControl2,
                Unit.NoneString, MyGetAccessControl2Doors, MySetAccessControl2Doors, "This is the coma separated list of the digital inputs which are door contacts related to the access control 2",
                "(" + this.BitDoorsToString(_access2Doors) + ")");
            new ElementConfig(bindedEqu, 56u, CStrSensAct.DisabledIfXmlHeartBeatFailure, CStrSensAct.AccessControl, _strAccesControl2, Unit.NoneBool, this._accessControl2DisabledIfXMLPostFailure, "The electronic lock 2 must be disabled if the XML HeartBeat Post Failure is set");
            this._ecAccessControl2EnergizedWhenLocked = new ElementConfig(bindedEqu, 57u, CStrSensAct.EnergizedWhenLocked, CStrSensAct.AccessControl, _strAccesControl2, Unit.NoneBool, this._accessControl2EnergizedWhenLocked, "True if Lock DRV have to be enabled when locked (Default Behavior)");
            new ElementConfig(bindedEqu, 121u, CStrGeneric.BooleanExpression, CStrGeneric.Relay, CStrSensAct.Relay1, Unit.NoneString, this._evalRelay1Energized, "PLC Boolean condition to energize the relay 1");
			// The RS485 setting carries the LicInfo.Metering license argument and goes through
			// MySetRs485Configurationn's firmware check.
			new ElementConfig(bindedEqu, 150u, CStrGeneric.Rs485Configuration, CStrGeneric.Rs485Configuration, CStrGeneric.Rs485ModbusDevice, Unit.NoneString, MyGetRs485Configurationn, MySetRs485Configurationn,
				"The list of connected RS485 node. The device need to be supported.","", LicInfo.Metering);



            // EnergizedWhenLocked can only be edited in emulation mode or when the SwInfo prefix
            // matches and the version field is "XX", "RD" or above a limit (5 for the first
            // prefix, 6 for the second). A field of "06" enables it for the first prefix but not
            // for the second. Any exception disables it, such as SwInfo shorter than 11 characters
            // or a non-numeric field.
            try
            {
                string swversion = SwInfo.ValueString.Length >= 14 ? SwInfo.ValueString.Substring(12, 2) : "";

                
                if (PlatformMgr.IsEmulationMode ||
                    ((SwInfo.ValueString.Substring(0, 11) == "SOFT 000136" && (swversion == "XX" || swversion == "RD" || ((ushort.Parse(swversion)) > 5))) ||
                         SwInfo.ValueString.Substring(0, 11) == "SOFT 000003" && (swversion == "XX" || swversion == "RD" || ((ushort.Parse(swversion)) > 6))))
                {
                    this._ecAccessControl1EnergizedWhenLocked.Disabled = false;
                    this._ecAccessControl2EnergizedWhenLocked.Disabled = false;
                }
                else
                {
                    this._ecAccessControl1EnergizedWhenLocked.Disabled = true;
                    this._ecAccessControl2EnergizedWhenLocked.Disabled = true;
                }
            }
            catch
            {
                this._ecAccessControl1EnergizedWhenLocked.Disabled = true;
                this._ecAccessControl2EnergizedWhenLocked.Disabled = true;
            }
		}

		/// <summary>
		/// Add available controls on this device
		/// </summary>
		/// <param name="equ"></param>
		public void AddToControlTable(Equipment equ)
		{
			// Unlock controls use IDs 1 and 2 and lock controls 11 and 12. Each calls the same
			// methods as badge reads and timeouts, so events and lock writes happen the same way.
			equ.ElementControl(1, CStrSensAct.UnlockDoor, CStrSensAct.AccessControl, _strAccesControl1, delegate
			{
				UnlockAccess1();
				return SetValueCode.CommandExecuted;
			}, "Electronic lock 1 must be disabled", null);
			equ.ElementControl(2, CStrSensAct.UnlockDoor, CStrSensAct.AccessControl, _strAccesControl2, delegate
			{
				UnlockAccess2();
				return SetValueCode.CommandExecuted;
			}, "Electronic lock 2 must be disabled", null);
			equ.ElementControl(11, CStrSensAct.LockDoor, CStrSensAct.AccessControl, _strAccesControl1, delegate
			{
				LockAccess1();
				return SetValueCode.CommandExecuted;
			}, "Electronic lock 1 must be enabled", null);
            equ.ElementControl(12, CStrSensAct.LockDoor, CStrSensAct.AccessControl, _strAccesControl2, delegate
			{
				LockAccess2();
				return SetValueCode.CommandExecuted;
			}, "Electronic lock 2 must be enabled", null);
            equ.ElementControl(31, CStrSensAct.AutoCalibrateTiltZero, CStrSensAct.Calibration, null, delegate
			{
				// Writes 1 to the calibration entry. This asks the node to take the current tilt
				// as zero.
				OdCalibrationTilt0.Write(1u);
				return SetValueCode.CommandExecuted;
			}, "The tilt-X and tilt-Y must be calibrated to 0 with the actual tilt.", null);
		}

		#endregion

		#region Modbus RS485
		/// <summary>
		/// Allow to create Modbus equipment directly in driver before any POST command from web client.
		/// </summary>
		/// <param name="config"></param>
		public void ForceRs485Config(string config)
		{
			// Only stores the text. Devices are created on the next RefreshSlow when it sees the
			// change, and no firmware check applies here.
			ConfigRs485.SetFromString(config);
		}

		public List<IModbusDevice> ListModbusDevices => _dicoModbusDevices;

	    /// <summary>
	    /// Ignores a device already in the list and returns this driver, so calls can be chained.
	    /// </summary>
	    public IModbusDriver AddModbusDeviceToDriver(IModbusDevice modbusDeviceToAdd)
	    {
	        if (!_dicoModbusDevices.Contains(modbusDeviceToAdd))
	            _dicoModbusDevices.Add(modbusDeviceToAdd);

            return this;
	    }

	    public void RemoveModbusDeviceFromDriver(IModbusDevice modbusDeviceToRemove)
	    {
	        if (_dicoModbusDevices.Contains(modbusDeviceToRemove))
	            _dicoModbusDevices.Remove(modbusDeviceToRemove);
	    }

	    /// <summary>
		/// Check if an API is still busy with an command.
		/// </summary>
		/// <returns></returns>
		public bool IsDriverBusy()
		{
			// A stuck busy flag is released once both the last read request and the last read
			// reply are more than 3000 ticks old.
			if (!_isBusy) return false;
			if (TimeMgr.CachedTickCount - _lastTimeAskRead > 3000 && TimeMgr.CachedTickCount - _lastTimeRead > 3000)
			{
				_isBusy = false;
			}
			return _isBusy;
		}

		/// <summary>
		/// Give the communication protocol used by the Modbus interface.
		/// </summary>
		/// <returns></returns>
		public string GetTypeOfCommunication()
		{
			return "Sam";
		}

		/// <summary>
		/// Force refresh of all modbus equipment devices.
		/// </summary>
		public void ForceNecessaryRefresh()
		{
			AskNecessaryRefresh();
		}

		public override bool ManageRemoval()
		{
			// An empty configuration makes UpdateRs485Configuration remove every device it
			// created. Removal is always accepted.
			if (!string.IsNullOrEmpty(ConfigRs485.Value))
			{
				UpdateRs485Configuration("");
			}
			return true;
		}

		/// <summary>
		/// Write a single register
		/// </summary>
		public bool WriteSingleRegister(byte slaveAddress, ushort startAddress, ushort data)
		{

			// Blocks the caller. Waiting for the driver to be free and waiting for the reply share
			// one 500-tick budget counted from _lastTimeAskWrite, with 2 ms sleeps.
			if (CanOpenMgr == null)
				return false;
			_lastTimeAskWrite = TimeMgr.CachedTickCount;
			while (IsDriverBusy())
			{
				if (TimeMgr.CachedTickCount - _lastTimeAskWrite > 500)
					return false;
				System.Threading.Thread.Sleep(2);
			}
			_isBusy = true;
			// Swaps the register's bytes into the low 16 bits: 0x1234, whose GetBytes gives 0x34,
			// 0x12, becomes 0x3412.
			uint val = BitConverter.GetBytes(data)[1];
			val = ((uint)BitConverter.GetBytes(data)[0] << 8) | val;
			val = val | 0;
			OdMobdus4.Write(val);

			// Trigger word: slave in bits 0-7, address high byte in 8-15, low byte in 16-23,
			// register count in 24-31. Slave 5 and address 0x0102 give 0x01020105.
			val = slaveAddress;
			val = ((uint)BitConverter.GetBytes(startAddress)[1] << 8) | val;
			val = ((uint)BitConverter.GetBytes(startAddress)[0] << 16) | val;
			val = 0x1000000 | val;

			_lastDeviceAddressWrite = slaveAddress;
			_lastDeviceRegisterWrite = startAddress;
			// Resets the reply flags before the trigger write, so a 4-byte TPDO2 reply handled by
			// TpdoReadHandlerForWrite is what ends the wait.
			_isLastWriteOk = false;
			_getResponseFromWriting = false;
			OdMobdus3.Write(val); // Trigger

			// waiting response
			while (!_getResponseFromWriting)
			{
				if (TimeMgr.CachedTickCount - _lastTimeAskWrite > 500)
				{
					_isBusy = false;
					return false;
				}
				System.Threading.Thread.Sleep(2);
			}

			_isBusy = false;
			return _isLastWriteOk;
		}

		/// <summary>
		/// Write an array of register
		/// </summary>
		public bool WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
		{
			if (CanOpenMgr == null)
				return false;

			// Up to four words fit: two in OdMobdus4 and two in OdMobdus5. More throws, one word
			// goes through WriteSingleRegister, and an empty array throws at data[0].
			if (data.Length > 4)
				throw new Exception("Max Writing of 4 Datas at the time with ModbusOverSam");

			if (data.Length == 1)
				return WriteSingleRegister(slaveAddress, startAddress, data[0]);

			_lastTimeAskWrite = TimeMgr.CachedTickCount;
			while (IsDriverBusy())
			{
				if (TimeMgr.CachedTickCount - _lastTimeAskWrite > 500)
					return false;
				System.Threading.Thread.Sleep(2);
			}
			_isBusy = true;

			// Word 0 goes in the low half and word 1 in the high half, each with its bytes swapped
			// as in WriteSingleRegister.
			uint val = BitConverter.GetBytes(data[0])[1];
			val = ((uint)BitConverter.GetBytes(data[0])[0] << 8) | val;

			val = ((uint)BitConverter.GetBytes(data[1])[1] << 16) | val;
			val = ((uint)BitConverter.GetBytes(data[1])[0] << 24) | val;

			OdMobdus4.Write(val);

			// OdMobdus5 is written only when a third word exists. With exactly three words its
			// high half stays 0.
			if (data.Length > 2)
			{
				val = BitConverter.GetBytes(data[2])[1];
				val = ((uint)BitConverter.GetBytes(data[2])[0] << 8) | val;
				if (data.Length > 3)
				{
					val = ((uint)BitConverter.GetBytes(data[3])[1] << 16) | val;
					val = ((uint)BitConverter.GetBytes(data[3])[0] << 24) | val;
				}
				else
					val = val | 0;

				OdMobdus5.Write(val);
			}

			val = slaveAddress;
			val = ((uint)BitConverter.GetBytes(startAddress)[1] << 8) | val;
			val = ((uint)BitConverter.GetBytes(startAddress)[0] << 16) | val;

			// The word count goes in the top byte, so three words to slave 5 at address 0x0102
			// give 0x03020105.
			val = (uint)(data.Length << 24) | val;
			_lastDeviceAddressWrite = slaveAddress;
			_lastDeviceRegisterWrite = startAddress;
			_isLastWriteOk = false;
			_getResponseFromWriting = false;
			OdMobdus3.Write(val); // Trigger

			// waiting response
			while (!_getResponseFromWriting)
			{
				if (TimeMgr.CachedTickCount - _lastTimeAskWrite > 500)
				{
					_isBusy = false;
					return false;
				}
				System.Threading.Thread.Sleep(2);
			}

			_isBusy = false;
			return _isLastWriteOk;
		}

		/// <summary>
		/// Both read methods return an empty array whatever the arguments. Register values for this
		/// driver arrive through the queue in AskNecessaryRefreshs and TpdoReadHandlerForRead.
		/// </summary>
		public ushort[] ReadMultipleHolidngRegisters(byte slaveAddress, ushort startAddress, ushort size)
		{
			return new ushort[0];
		}

		public ushort[] ReadMultipleInputRegisters(byte slaveAddress, ushort startAddress, ushort size)
		{
			return new ushort[0];
		}

		/// <summary>
		/// Returns an empty array for any slave address.
		/// </summary>
		public byte[] ReportServerId(byte slaveAddress)
		{
			return new byte[0];
		}

		/// <summary>
		/// Sends at most one SDO read request per call and leaves _isBusy set until
		/// TpdoReadHandlerForRead or the IsDriverBusy expiry clears it. Each entry is read in
		/// chunks of two registers.
		/// </summary>
		private void AskNecessaryRefreshs()
		{
			if (_isBusy)
				return;
			_isBusy = true;
			if (DebugModbus)
				CompasGlobals.LogMgr.LogRd.Debug("AskNecessaryRefresh");

			// Idle when the queue is empty and no row is partly read. The busy flag is released
			// again here.
			if (_queueRegisterToRead.Count == 0 && _getResponseFromRead && _numberOfRegisterLeftForThisRow <= 0)
			{
				CompasGlobals.LogMgr.LogRd.Debug("AskNecessaryRefresh - Nothing to do");
				_isBusy = false;
				return;
			}

			// Without a current entry there is no row to continue, so the counter is reset and the
			// next step dequeues.
			if (_currentReadRegistry == null)
				_numberOfRegisterLeftForThisRow = 0;
			lock (_queueRegisterToRead)
			{
				// Management of timeout on modbus - not managed by peripheral.
				if (TimeMgr.CachedTickCount - _lastTimeAskRead < 15000 && TimeMgr.CachedTickCount - _lastTimeRead > 15000 && _numberOfRegisterLeftForThisRow > 0)
				{
					CompasGlobals.LogMgr.LogRd.Error("SAM - Modbus Timeout");
					_getResponseFromRead = true;

					var device = _dicoModbusDevices.Find(d => d.DeviceAddress == _currentReadRegistry.ModbusTable.DeviceAddress);
					if (device != null)
						device.LastReadTimeOut = true;
					_numberOfRegisterLeftForThisRow = 0;
					if (_currentReadRegistry != null)
					{
						var lastDevAddr = _currentReadRegistry.ModbusTable.DeviceAddress;
						// Dequeues until an entry from another device turns up. If the queue runs
						// out first, the call ends idle and sends nothing.
						while (_currentReadRegistry.ModbusTable.DeviceAddress == lastDevAddr)
						{
							if (_queueRegisterToRead.Count == 0)
							{
								_isBusy = false;
								return;
							}
							_currentReadRegistry = _queueRegisterToRead.Dequeue();
						}
					}
					if (_currentReadRegistry != null)
					{
						_numberOfRegisterLeftForThisRow = _currentReadRegistry.SizeWords;
					}
					_rs485TemporyData = new byte[_numberOfRegisterLeftForThisRow * 2];
				}

				// Starts a new row with a buffer of two bytes per register. An entry of 6 words
				// gets 12 bytes.
				if (_numberOfRegisterLeftForThisRow <= 0)
				{
					_currentReadRegistry = _queueRegisterToRead.Dequeue();
					_numberOfRegisterLeftForThisRow = _currentReadRegistry.SizeWords;
					_rs485TemporyData = new byte[_numberOfRegisterLeftForThisRow * 2];
				}

				AskRs485ModbusRead(_currentReadRegistry);

				// Each request resets the device's request tick and stamps _lastTimeAskRead, which
				// the busy and timeout checks use.
				ListModbusDevices.Find(d => d.DeviceAddress == _currentReadRegistry.ModbusTable.DeviceAddress).ResetTickLastRequest();
				_lastTimeAskRead = TimeMgr.CachedTickCount;
			}
		}

		/// <summary>
		/// Queues every entry of every registered device whose time since its last update has
		/// reached its refresh period. It returns how many entries were queued.
		/// </summary>
		private int CreateReadQueue()
		{
			int result = 0;

			lock (_dicoModbusDevices)
			{
				foreach (IModbusDevice o in _dicoModbusDevices)
				{
					foreach (ModbusUShortRegEntry ent in o.AllEntries.Values)
					{
						if (ent.TimeMsSinceLastUpdate >= ent.RefreshTimeMs)
						{
							_queueRegisterToRead.Enqueue(ent);
							result++;
						}
					}
				}
			}
			return result;
		}

		private void AskRs485ModbusRead(ModbusUShortRegEntry register)
		{
			if (CanOpenMgr == null)
				return;
			// Offset of the next chunk inside the entry: SizeWords 6 with 4 left asks for word 2.
			var datas = register.GetBytesRegisterAddress((ushort)(register.SizeWords - _numberOfRegisterLeftForThisRow));
			// Request word: device address in bits 0-7, the register bytes in bits 8-23 (datas[1]
			// lower, datas[0] upper) and 0xFF in the top byte.
			uint val = register.ModbusTable.DeviceAddress;

			val = ((uint)datas[1] << 8) | val;
			val = ((uint)datas[0] << 16) | val;
			val = 0xFF000000 | val;
			if (DebugModbus)
				CompasGlobals.LogMgr.LogRd.Debug("SDODwn:" + MyNodeId + "-0x023-0x1 : " + String.Format("{0:X8} ", val));
			OdMobdus1.Write(val);
		}

		/// <summary>
		/// TPDO2 length selects the reply type: 4 bytes answer a write and 8 bytes carry read data.
		/// Other lengths are ignored.
		/// </summary>
		private void Rs485TpdoHandler(byte[] datas, byte length)
		{
			switch (length)
			{
				case 4:
					TpdoReadHandlerForWrite(datas);
					break;
				case 8:
					TpdoReadHandlerForRead(datas);
					break;
				default:
					break;
			}
		}

		private void TpdoReadHandlerForWrite(byte[] datas)
		{
			DebugMsg("TPDOReadHandlerForWrite: 0x", datas);

			// Any 4-byte reply ends the write wait. It counts as success only with 0xDD first, the
			// expected slave second and the expected register as a big-endian word in bytes 2-3.
			if (datas[0] != 0xDD || datas[1] != _lastDeviceAddressWrite ||
				datas[3] + (datas[2] << 8) != _lastDeviceRegisterWrite)
			{
				_getResponseFromWriting = true;
				_isLastWriteOk = false;
				return;
			}
			_getResponseFromWriting = true;
			_isLastWriteOk = true;
		}

		private void DebugMsg(string txt, byte[] datas)
		{
			if (!DebugModbus)
				return;

			string result = "";
			for (int i = 0; i < datas.Length; i++)
			{
				result += String.Format("{0:X2} ", datas[i]);
			}
			CompasGlobals.LogMgr.LogRd.Debug(txt + result);
		}

		/// <summary>
		/// Reply layout: byte 0 status (0 means data), byte 1 device address, bytes 2-3 register
		/// number as big-endian, bytes 4-7 up to two registers.
		/// </summary>
		private void TpdoReadHandlerForRead(byte[] datas)
		{
			_lastTimeRead = TimeMgr.CachedTickCount;
			DebugMsg("TPDOReadHandlerForRead: 0x", datas);

			// A non-zero status is logged, and 0xEE is logged as a timeout. No data is stored and
			// the row counter is left as it is.
			if (datas[0] != 0)
			{
				if (datas[0] == 0xEE)
				{
					CompasGlobals.LogMgr.LogRd.Error("Modbus Timeout response with 0xEE");
				}
				string result = "";
				for (int i = 0; i < datas.Length; i++)
				{
					result += String.Format("{0:X2} ", datas[i]);
				}
				CompasGlobals.LogMgr.LogRd.Error("RS485 Modbus Error: 0x " + result);
				if (_timeoutCounter < 2)
					_timeoutCounter++;
			}
			else if (datas[1] != _currentReadRegistry.ModbusTable.DeviceAddress)
			{
				CompasGlobals.LogMgr.LogRd.Error("Wrong device " + datas[1]);
			}
			else
			{
				if (_currentReadRegistry == null) _numberOfRegisterLeftForThisRow = 0;

				#region Check timestamp of tpdo's ...
				if (_rs485TemporyData != null)
				{
					// The reply must answer the chunk in progress. Register 100, size 6 and 4 left
					// expect register 102. A mismatch copies nothing, so the next request asks for
					// the same chunk again.
					int msgCounter = (datas[2] << 8) + datas[3];
					int calculCouter = _currentReadRegistry.RegisterAddress +
									   _currentReadRegistry.SizeWords - _numberOfRegisterLeftForThisRow;
					if (calculCouter != msgCounter)
					{
						if(DebugModbus)
							CanOpenMgr.Logger.Error("Error in message order - or missing tpdo " + calculCouter + "/" + msgCounter);
					}
					else
					{
						// Copies at most two registers into the buffer at their word offset. With
						// 1 left, only 2 bytes are copied and the counter drops to -1, which
						// finishes the row.
						int numberRegisterCopy = _numberOfRegisterLeftForThisRow > 2 ? 2 : _numberOfRegisterLeftForThisRow;
						Array.Copy(datas, 4, _rs485TemporyData, (_currentReadRegistry.SizeWords - _numberOfRegisterLeftForThisRow) * 2, numberRegisterCopy * 2);
						_numberOfRegisterLeftForThisRow -= 2;
					}

					if (_numberOfRegisterLeftForThisRow <= 0)
					{
						// Updating the device watch dog.
						IModbusDevice device = _dicoModbusDevices.Find(d => d.DeviceAddress == _currentReadRegistry.ModbusTable.DeviceAddress);
						device?.ResetTickLastReceveid();

						// The whole buffer is reversed before SetRawValue, so bytes A B C D are
						// passed as D C B A.
						Array.Reverse(_rs485TemporyData);
						if (DebugModbus)
							_currentReadRegistry.SetRawValue(_rs485TemporyData, datas[0], CompasGlobals);
						else
							_currentReadRegistry.SetRawValue(_rs485TemporyData, datas[0]);
						_rs485TemporyData = null;
					}
				}
				#endregion
			}
			// Every 8-byte reply, good or bad, frees the driver and at once sends the next
			// request. Reads therefore chain from the TPDO handler and don't wait for RefreshSlow.
			_getResponseFromRead = true;
			_isBusy = false;
			AskNecessaryRefreshs();
		}

		#endregion



		#region UpdateRs485Configuration
		/// <summary>
		/// Expects entries like "type(address)" separated by ';', for example "A(10);B(12)".
		/// Parsing stops at the first entry without '('. An empty string therefore parses nothing
		/// and leads to every device being removed.
		/// </summary>
		public void UpdateRs485Configuration(string newconfig)
		{
			string[] vs = newconfig.Split(';'); // adress(10);
			List<byte> tempUsedAddress = new List<byte>();
			try
			{
				for (int i = 0; i < vs.Length; i++)
				{
					var pos = vs[i].IndexOf('(');
					if (pos == -1)
					{
						break;
					}
					var extType = vs[i].Substring(0, pos);
					var extAddrStr = vs[i].Substring(vs[i].IndexOf('(') + 1);
					extAddrStr = extAddrStr.Substring(0, extAddrStr.IndexOf(')'));
					// byte.Parse throws on a missing ')' or on values such as 300. The catch below
					// then ends the whole update, skipping the removal step.
					byte extAddr = byte.Parse(extAddrStr);
					DeviceInfoRs485 info = new DeviceInfoRs485(0, extAddr, extType, "");
					var dev = info.GetCorrespondingDevice(CompasGlobals, this) as SerialModbusDevice;
					if (dev != null)
					{
						bool isCompasScan = false;
						foreach (IDevice d in CompasGlobals.InventoryMgr.AllDevicesCopy)
						{
							// Keys are compared as object references, so only the same key
							// instance counts as already known to the inventory.
							if ((object) d.Info.Key ==(object) dev.Info.Key)
								isCompasScan = true;
						}
						// A device created here is added to the driver list and to the inventory.
						// One already in the inventory is still counted as in use through
						// tempUsedAddress.
						if (!isCompasScan)
						{
                            _dicoModbusDevices.Add(dev);
							CompasGlobals.InventoryMgr.ManageNewDevice(dev);
						}
						tempUsedAddress.Add(extAddr);
					}
					else
					{
						CanOpenMgr.Logger.Error("Unsupported Modbus Device type :" + extType);
					}
				}
				// Every driver device whose address the new configuration no longer lists is
				// unregistered from all drivers, dropped from the list and removed from the
				// inventory.
				var removedDevList = _dicoModbusDevices.FindAll(d => tempUsedAddress.Contains(d.DeviceAddress) == false);
				foreach (IDevice dev in removedDevList)
				{
					((IModbusDevice)dev).UnRegisterFromAllDrivers();
                    _dicoModbusDevices.Remove((IModbusDevice) dev);
					CompasGlobals.InventoryMgr.RemoveDev(dev, "SamMgr");
				}


			}
			catch (Exception e)
			{
				GC.KeepAlive(e);
				// fonctionnal defect sw ... unexpected errors
			}
		}
		#endregion

		#region DriverKey
		public string DriverKey()
		{
			// Builds the key from the node ID, so each SAM node gets its own driver key.
			return "SAM-" + MyNodeId;
		}
		#endregion

	}
}
