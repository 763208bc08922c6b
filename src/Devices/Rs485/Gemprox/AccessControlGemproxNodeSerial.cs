/*
 * Models an RS485 badge reader that also drives a door lock. RequestAccess takes each badge uid
 * and checks it against an in-memory list of allowed uids, then either opens a timed unlock window
 * or counts a refusal. The unlock window is a tick deadline read by the "Door Has To Be Unlocked"
 * alarm, and the relay config named by a path pointer is rewritten to an expression referencing
 * that alarm. RefreshDataCalledEverySecond keeps the uid list in step with a user file, resets
 * stale refusal counts and resolves the relay and door-return pointers into live elements. The
 * alarm, data, config and control entries registered by CreateTables all read and write these same
 * fields.
 */
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Inventory;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;
using ZalmeMex.CStr;

namespace ZalmeMex.Devices.Rs485.Gemprox
{
	/// <summary>
	/// C# model for the Gemprox card reader.
	/// Green light mean authorized, red light mean denied access.
	/// </summary>
	public class AccessControlGemproxNodeSerial : SerialDevice, IManageMyIntegration
	{
		#region Members

		/// <summary>
		/// Driver fetched for the serial manager in the constructor; this reader registers with it
		/// there and unregisters in UnRegisterFromAllDrivers.
		/// </summary>
		readonly GemplusBlockProtocolOverSerial _driver;
		/// <summary>
		/// Name of the allowed-uid file, resolved against the user folder; while it is empty, no
		/// file sync, no refusal timeout and no periodic relay check run.
		/// </summary>
		private readonly EntStringCf _allowedUidAccess;
		/// <summary>
		/// Length of the unlock window in seconds, default 5, accepted by config in the range 0 to
		/// 1000.
		/// </summary>
		private int _autoCloseAccessTime = 5;
		/// <summary>
		/// The "Too many try" alarm is on only when the refusal count is strictly above this, so 0
		/// raises it on the first refusal.
		/// </summary>
		private int _numberOfFailedAccessBeforeAlarm;
		/// <summary>
		/// Refusals since the last grant; cleared by a grant, a manual unlock, the reset control,
		/// or more than 5 minutes without a badge read.
		/// </summary>
		private int _numberOfFailedAccessSinceLastSuccess;

		/// <summary>
		/// Relay config element resolved from the _doorConfig path; null until that path resolves
		/// and again after the pointer is changed.
		/// </summary>
		private ElementConfig _doorControlConfig;
		/// <summary>
		/// Door return-state alarm resolved from the _doorAlarm path; DoorBlockedOpen measures how
		/// long it has been on.
		/// </summary>
		private ElementAlarm _doorReturnAlarm;
		/// <summary>
		/// Starts at uint.MaxValue, so the data entry shows that value until the first badge is
		/// read.
		/// </summary>
		private uint _lastBadgeIdRead = uint.MaxValue;
		private readonly EntDateTime _entLastBadgeReadTimeUtc;
		/// <summary>
		/// Reader error score kept between 0 and 15 by AddErrorToReader and RemoveErrorToReader.
		/// </summary>
		private int _numberOfReadingError;
		/// <summary>
		/// Set to 2 on each badge read and to 255 by the identify control; public, so code outside
		/// this class can read it.
		/// </summary>
		public byte BeepTime;
		public byte RedTime;
		public byte GreenTime;
		/// <summary>
		/// Seconds the door may stay open before "Door Blocked Open"; the default is 0, and -1
		/// turns the check off.
		/// </summary>
		private int _maxDoorOpenTime;
		private readonly EntStringCf _doorConfig;
		private readonly EntStringCf _doorAlarm;
		private ElementAlarm _doorHasToBeUnlocked;
		/// <summary>
		/// Deadline of the unlock window in ticks: the door has to be unlocked while the cached
		/// tick count is below it.
		/// </summary>
		private int _tickUntilClose;
		#endregion

		/// <summary>
		/// A reader at its RS485 address: it registers with the bus's Gemplus block protocol driver,
		/// which polls it (GetFirstAddressForAll); the file of allowed uids and the two pointers to
		/// the lock relay and its return state start empty, set by its configuration.
		/// </summary>
		public AccessControlGemproxNodeSerial(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
			: base(deviceInfo, compasMonitoringGlobals)
		{
			_allowedUidAccess = new EntStringCf("");
			_doorConfig = new EntStringCf("");
			_doorAlarm = new EntStringCf("");
			_entLastBadgeReadTimeUtc = new EntDateTime();
			_driver = GemplusBlockProtocolOverSerial.GetGemplusBlockProtocolDriver(compasMonitoringGlobals.SerialMgr);
			// From here the driver knows this reader; UnRegisterFromAllDrivers reverses it.
			_driver.RegisterMyAccessControl(this);
		}

		/// <summary>
		/// Removes this reader from the driver it registered with in the constructor, then returns
		/// true unconditionally.
		/// </summary>
		public override bool UnRegisterFromAllDrivers()
		{
			_driver.UnRegisterMyAccessControl(this);
			return true;
		}

		/// <summary>
		/// Alarms come first because AddToAlarmTable assigns _doorHasToBeUnlocked, whose Id
		/// CheckDoorRelayConfig puts into the relay expression.
		/// </summary>
		public override void CreateTables()
		{
			AddToAlarmTable();
			AddToDataTable();
			AddToConfigTable();
			AddToControlTable();
		}

		/// <summary>
		/// Each control maps a key to a handler in the Controls region; the card add and remove
		/// controls take the uid as their text value.
		/// </summary>
		private void AddToControlTable()
		{
			LinkableElements.ElementControl(10, InternalStr.New("Reset Number of failed try"), InternalStr.New("Reader"),
				null, ResetNumberOfFailedTry, 
				"Reset all refused read", null);
			LinkableElements.ElementControl(50, InternalStr.New("Identify the reader by long beep"), InternalStr.New("Advanced functions"),
				null, BeepALittleCtl, "Identify the reader by make it beep", null);
			LinkableElements.ElementControl(20, InternalStr.New("Unlock the door"), InternalStr.New("Door"),
				null, UnlockDoorCtl, "Force the door to be unlocked", null);
			LinkableElements.ElementControl(21, InternalStr.New("Lock the door"), InternalStr.New("Door"),
				null, LockDoorCtl, "Force the door to be locked", null);
			LinkableElements.ElementControl(1, InternalStr.New("Add authorized card"), InternalStr.New("Access"),
				null, CompleteAuthorizedCard, "Put here a new authorized card", CStrApi.Empty);
			LinkableElements.ElementControl(2, InternalStr.New("Remove an authorized card"), InternalStr.New("Access"),
				null, RemoveAuthorizedCard, "Remove a badge reader card", CStrApi.Empty);
		}

		/// <summary>
		/// Each entry pairs a getter and a setter from the Config region; the two pointer entries
		/// hold equipment paths that RefreshDataCalledEverySecond resolves later.
		/// </summary>
		private void AddToConfigTable()
		{
			new ElementConfig(LinkableElements, 10, InternalStr.New("FileName With Allowed uid"),
				CStrSensAct.BadgeReader, null, Unit.NoneString, GetFilePathAllowedUid, SetFilePathAllowedUid, 
				"File that contains all allowed uid, separated by coma: 309839744,309839744");
			new ElementConfig(LinkableElements, 11, InternalStr.New("Timeout For Locking The Door"),
				CStrSensAct.AccessControl, null, Unit.Second, GetTimeAutoCloseAccessSeconds, SetTimeAutoCloseAccessSeconds,
				"Time in second after which the electronic lock 1 must be automatically locked again",
				SomeFunctions.Range(0, 1000, _autoCloseAccessTime));
			new ElementConfig(LinkableElements, 20, InternalStr.New("Max Number Of Access Denied During The Last 5 Minutes Before Alarm"),
				CStrSensAct.BadgeReader, null, Unit.None, GetMaxFailedBeforeAlarm, SetMaxFailedBeforeAlarm, 
				"Number of try before triggering alarm during the 5 last minutes", 
				SomeFunctions.Range(0, 1000, _numberOfFailedAccessBeforeAlarm));
			new ElementConfig(LinkableElements, 30, InternalStr.New("Pointer To The Lock Control Relay"),
				CStrSensAct.AccessControl, null, Unit.None, GetPointerDoor, SetPointerDoor,
				"Pointer to the config element of the relay used for locking the door (plc like): "+
				"exemple (/site/1/sensors_actuators/1/config/131) ");
			new ElementConfig(LinkableElements, 31, InternalStr.New("Pointer To The Return State Of The Lock"),
				CStrSensAct.LockControl, null, Unit.None, GetPointerAlarm, SetPointerAlarm,
				"Give the path to the alarm, exemple : /site/1/sensors_actuators/2/alarm/77");
			new ElementConfig(LinkableElements, 32, InternalStr.New("Timeout On Door Opened Before Alarm"),
				CStrSensAct.AccessControl, null, Unit.Second, GetMaximumOpenDoor, SetMaximumOpenDoor,
				"Give the maximal number of second that the door can be let open by technician. "+
				"After that the alarm \"Door blocked open\" will be triggered");
		}

		private void AddToAlarmTable()
		{
			// The lock relay follows this alarm once CheckDoorRelayConfig has written the
			// expression that names it into the relay config.
			_doorHasToBeUnlocked = new ElementAlarm(LinkableElements, 10, 
				InternalStr.New("Door Has To Be Unlocked"), CStrSensAct.AccessControl, SomeEnum.SeverityType.Warning,
				0, DoorHasToBeUnlocked, "This alarm is active when the door has to be unlocked");
			// Zero clear and set delays make this alarm, and with it the linked relay, follow the
			// unlock deadline with no added delay.
			_doorHasToBeUnlocked.SetClearDelay("0");
			_doorHasToBeUnlocked.SetSetDelay("0");
			new ElementAlarm(LinkableElements, 11,
				InternalStr.New("Door Control Failure"), CStrSensAct.AccessControl, SomeEnum.SeverityType.Major,
				0, DoorControlBlocked, "The equipment that control the door is not available. Please check sensors and actuator or config");
			new ElementAlarm(LinkableElements, 12,
				InternalStr.New("Door Blocked Open"), CStrSensAct.AccessControl, SomeEnum.SeverityType.Major,
				0, DoorBlockedOpen, "This Alarm is active when the door is open more second than configured");
			new ElementAlarm(LinkableElements, 21,
				InternalStr.New("Too many try"), CStrSensAct.BadgeReader, SomeEnum.SeverityType.Minor,
				0, HasTooManyTry, "This alarm is active when there is too many failed try during the last 5 minutes");
			new ElementAlarm(LinkableElements, 20,
				InternalStr.New("Reader Error"), CStrSensAct.BadgeReader, SomeEnum.SeverityType.Major,
				0, ReaderGotMoreError, "There is an error with the card Reader, More than 10 errors (count is +1 if full succes -1 if fail)");
		}

		private void AddToDataTable()
		{
			new ElementData(LinkableElements, 10, CStrSensAct.LastUidBadgeReader, CStrSensAct.BadgeReader, null, Unit.NoneString,
				GetLastBadgeId, GetLastBadgeIdObj, RecordMode.DisabledByDefault, "The last uid value read by the badge reader");
			new ElementData(LinkableElements, 11, CStrSensAct.LastTimeBadgeReader, CStrSensAct.BadgeReader, null, Unit.NoneTime,
				_entLastBadgeReadTimeUtc, RecordMode.DisabledByDefault, "The date and time at which the badge reader has been used");
			new ElementData(LinkableElements, 12, InternalStr.New("Number of refused access since last success"), CStrSensAct.BadgeReader, null, Unit.NoneTime,
				GetNumberOfFailedSinceLastSuccess, GetNumberOfFailedSinceLastSuccessObj, RecordMode.DisabledByDefault,
				"This field is resetted when there is 5 minutes of inactivity");
		    new ElementData(LinkableElements, 14, InternalStr.New("List of Autorized Id"), CStrSensAct.BadgeReader, null, Unit.NoneTime,
		        GetListOfAuthorizedId, GetListOfAuthorizedIdObj, RecordMode.DisabledByDefault,
		        "This is the list of all authorized card which are stored inside a file");
		}

		/// <summary>
		/// With a threshold of 3 the alarm comes on at the fourth refusal and stays on until the
		/// count is cleared.
		/// </summary>
		private bool HasTooManyTry() { return _numberOfFailedAccessSinceLastSuccess > _numberOfFailedAccessBeforeAlarm; }

		/// <summary>
		/// Used as the alarm condition: it is true while the deadline is still ahead of the cached
		/// tick count.
		/// </summary>
		private bool DoorHasToBeUnlocked()
		{
			if (_tickUntilClose > TimeMgr.CachedTickCount)
				return true;
			// Once the window has passed, the deadline is pulled up to the current tick.
			_tickUntilClose = TimeMgr.CachedTickCount;
			return false;
		}

		private void UnlockDoor()
		{
			// With the default 5 seconds, the deadline lands 5000 ticks after now; an earlier
			// window is replaced, not extended, and a manual unlock also clears the refusal count.
			_tickUntilClose = TimeMgr.CachedTickCount + _autoCloseAccessTime*1000;
			_numberOfFailedAccessSinceLastSuccess = 0;
		}

		/// <summary>
		/// Setting the deadline one tick in the past makes the next evaluation of
		/// DoorHasToBeUnlocked return false and cuts short any running window.
		/// </summary>
		private void LockDoor() { _tickUntilClose = TimeMgr.CachedTickCount -1; }

		/// <summary>
		/// Records the uid and read time for the data entries and sets a short beep, then decides
		/// against the in-memory list alone.
		/// </summary>
		public void RequestAccess(uint uid)
		{
			_lastBadgeIdRead = uid;
			_entLastBadgeReadTimeUtc.Value = TimeMgr.CachedNow;
			BeepTime = 2;
			// A uid written into the file on disk is honoured only after the next periodic reload
			// has put it into this list.
			if (_listOfAutorizedId.Contains(uid))
			{
				UnlockDoor();
				GreenTime = 100;
				_numberOfFailedAccessSinceLastSuccess = 0;
				EquipmentSimpleLink.AddEvent(ElementEvent.NewInformation(
					InternalStr.New("Acces Granted for uid:" + uid.ToString(StringMgr.TheNumberFormat)), null, null));
			}
			else
			{
				// A refusal actively locks the door, so an unknown badge ends any unlock window
				// that a good badge opened just before.
				LockDoor();
				_numberOfFailedAccessSinceLastSuccess++;
				RedTime = 100;
				EquipmentSimpleLink.AddEvent(ElementEvent.NewInformation(
					InternalStr.New("Acces Refused for uid:" + uid.ToString(StringMgr.TheNumberFormat)), null, null));
			}
		}

		/// <summary>
		/// Because of the cap at 15, successes bring the score back down quickly: after 20 errors
		/// the score is 15, and 5 removals bring it to 10, which clears "Reader Error".
		/// </summary>
		public void AddErrorToReader()
		{
			if (_numberOfReadingError < 15) _numberOfReadingError++;
		}

		public void RemoveErrorToReader()
		{
			if (_numberOfReadingError > 0) _numberOfReadingError--;
		}

		/// <summary>
		/// Count of refresh calls, used to run the file and relay checks on every sixth call.
		/// </summary>
		private int _counter;
		/// <summary>
		/// Write time of the uid file as last recorded here; a different current time means the
		/// file changed outside this class.
		/// </summary>
		private DateTime _lastWriteTimeUtc;
	    private readonly List<uint> _listOfAutorizedId;

		/// <summary>
		/// File sync, the refusal timeout and the relay check run on calls 0, 6, 12 and so on, and
		/// only when a file name is set; the pointer resolution below runs on each call until it
		/// succeeds.
		/// </summary>
		public override void RefreshDataCalledEverySecond()
		{
			if (_counter % 6 == 0)
			{
				if (!string.IsNullOrEmpty(_allowedUidAccess.ValueString))
				{
					// A missing file is recreated from the in-memory list, so deleting the file
					// does not drop the current authorizations.
					if (!File.Exists(FileAllowedUidAccess()))
					{
						UidFileFullRewrite();
					}
					else
					{
						// Any difference triggers a full reload, not only a newer time; each write
						// made by this class records its own time first, so it is not read back.
						if (File.GetLastWriteTime(FileAllowedUidAccess()) != _lastWriteTimeUtc)
							UidFileFullRead();
					}
					// The refusal count starts over once the last badge read is more than 5
					// minutes old.
					if ((TimeMgr.CachedNow - _entLastBadgeReadTimeUtc.Value).TotalMinutes > 5)
					{
						_numberOfFailedAccessSinceLastSuccess = 0;
					}
					// Writes the relay expression again if the relay config has been changed in
					// the meantime.
					CheckDoorRelayConfig();
				}
			}
			// Runs until the relay pointer resolves: "/site/1/sensors_actuators/1/config/131"
			// splits into the equipment path "/site/1/sensors_actuators/1" and the config key 131.
			if (!string.IsNullOrEmpty(_doorConfig.ValueString) && _doorControlConfig == null)
			{
				int index = _doorConfig.ValueString.IndexOf("/config/", StringComparison.InvariantCulture);
				// An index above 0 ensures there is an equipment path in front of "/config/".
				if (index > 0)
				{
					// "/config/" is 8 characters long, so this allows at most 4 characters after
					// it, which is why keys above 9999 never fit.
					if (_doorConfig.ValueString.Length < index + 13)
					{
						string path = _doorConfig.ValueString.Substring(0, index);
						uint tempUint = 0;
						SomeFunctions.TryParseAndWriteUInt(_doorConfig.ValueString.Substring(index + 8), ref tempUint, 0, 9999);
						Equipment equip = CompasMonitoringGlobals.Site.GetEquipmentByExactPath(path);
						// A key of 0, which is also the starting value of tempUint, leads to no
						// lookup.
						if (equip != null && tempUint != 0)
						{
							ElementConfig conf = equip.TableConfig.GetByKeyNullIfNotFound(tempUint);
							if (conf != null)
							{
								_doorControlConfig = conf;
								// Writes the relay expression as soon as the pointer resolves,
								// without waiting for the next sixth call.
								CheckDoorRelayConfig();
							}
						}
					}
				}
			}
			// Same scheme for the door return alarm: "/site/1/sensors_actuators/2/alarm/77" gives
			// the path "/site/1/sensors_actuators/2" and the key 77, and since "/alarm/" is 7
			// characters long, the key can again have at most 4 characters.
			if (!string.IsNullOrEmpty(_doorAlarm.ValueString) && _doorReturnAlarm == null)
			{
				int index = _doorAlarm.ValueString.IndexOf("/alarm/", StringComparison.InvariantCulture);
				if (index > 0)
				{
					if (_doorAlarm.ValueString.Length < index + 12)
					{
						string path = _doorAlarm.ValueString.Substring(0, index);
						uint tempUint = 0;
						SomeFunctions.TryParseAndWriteUInt(_doorAlarm.ValueString.Substring(index + 7), ref tempUint, 0, 9999);
						Equipment equip = CompasMonitoringGlobals.Site.GetEquipmentByExactPath(path);
						if (equip != null && tempUint != 0)
						{
							ElementAlarm alarm = equip.TableAlarm.GetByKeyNullIfNotFound(tempUint);
							if (alarm != null)
							{
								_doorReturnAlarm = alarm;
							}
						}
					}
				}
			}

			_counter++;
		}
		/// <summary>
		/// Points the relay at this equipment's "Door Has To Be Unlocked" alarm; equipment 3 with
		/// alarm id 10 gives "@(sa3_alarm10)". Set is called only when the value differs.
		/// </summary>
		private void CheckDoorRelayConfig()
		{
			if (_doorControlConfig == null)
				return;
			string target = "@(sa" + EquipmentSimpleLink.Id + "_alarm" + _doorHasToBeUnlocked.Id + ")";
			if (_doorControlConfig.ValueString != target)
			{
				_doorControlConfig.Set(target);
			}
		}

		/// <summary>
		/// Writes the list as "12,34,56" with no trailing comma, or an empty file for an empty
		/// list, as UTF-8 without a byte order mark. It then records the write time so the next
		/// periodic check does not reload the file.
		/// </summary>
		private void UidFileFullRewrite()
		{
			StringBuilder result = new StringBuilder();
			foreach (uint uid in _listOfAutorizedId)
			{
				result.Append(uid);
				result.Append(",");
			}
			if (result.Length > 0)
				result.Remove(result.Length - 1, 1); //Delete the last comma
			File.Delete(FileAllowedUidAccess());
			using (StreamWriter textWriter = new StreamWriter(FileAllowedUidAccess(), false, new UTF8Encoding(false)))
			{
				textWriter.Write(result.ToString());
			}
			_lastWriteTimeUtc = File.GetLastWriteTime(FileAllowedUidAccess());
		}

		/// <summary>
		/// The configured name gets a leading backslash and is resolved against the user folder by
		/// the file manager.
		/// </summary>
		private string FileAllowedUidAccess()
		{
			return CompasMonitoringGlobals.FileMgr.GetFullPathUser("\\" + _allowedUidAccess.ValueString);
		}

		/// <summary>
		/// Replaces the list with each comma-separated part that parses as a uint; parts that fail,
		/// such as the single empty part of an empty file, are skipped.
		/// </summary>
		private void UidFileFullRead()
		{
            string[] parts;
		    using (StreamReader sr = new StreamReader(FileAllowedUidAccess()))
		    {
                parts = sr.ReadToEnd().Split(',');
            }
            // The clear comes after the read, so if reading throws, the previous list is kept.
            _listOfAutorizedId.Clear();//Clear any previously read
			if (parts.Length!=0)
			{
				foreach (string part in parts)
				{
					uint tmpUid = 0;
					if (SomeFunctions.TryParseAndWriteUInt(part, ref tmpUid, 0, uint.MaxValue))
					{
						_listOfAutorizedId.Add(tmpUid);
					}
					// Recorded for each part inside the loop; the value kept is the file's current
					// write time.
					_lastWriteTimeUtc = File.GetLastWriteTime(FileAllowedUidAccess());
				}
			}
		}

		/// <summary>
		/// The caller must add the uid to the list before calling. A count of 1 then means the file
		/// held no uid yet, so no leading comma is written; with [5, 7] plus 9 the count is 3 and
		/// ",9" is appended.
		/// </summary>
		private void UidFileAppend(uint uid)
		{
			using (StreamWriter textWriter = File.AppendText(FileAllowedUidAccess()))
			{
				if (_listOfAutorizedId.Count != 1)
				{
					textWriter.Write(",");
				}
				textWriter.Write(uid);
			}
			_lastWriteTimeUtc = File.GetLastWriteTime(FileAllowedUidAccess());
		}

		#region Implementation

		#region IManageMyIntegration Members

		/// <summary>
		/// Finds a free sensors-and-actuators id, then creates or fetches the equipment at that id
		/// plus 110. This reader is linked through a new proxy only when that equipment has no
		/// proxy; otherwise false is returned.
		/// </summary>
		public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
		{
			uint equipId = Equipment.GetFreeTypedEquipmentIDInCollection<SensorsAndActuators>(inventoryMgr.Site.DicoOfSensorsAndActuators);
			// create a device (sensor and actuator)
			SensorsAndActuators devSa = SensorsAndActuators.CreateOrGetFromDeviceInventory(
				inventoryMgr.CompasGlobalsLink, inventoryMgr.Site,equipId + 110,0);
			if (devSa.Proxy == null)
			{
				// link them to their representative
				ProxySensorsAndActuators pdev = ProxySensorsAndActuators.BindWithSensorsAndActuators(devSa);
				pdev.LinkWithNode(this);
				return true; //Integration Was OK
			}
			return false;
		}

		/// <summary>
		/// Reports success without doing any work.
		/// </summary>
		public override bool ManageRemoval()
		{
			return true;
		}

		#endregion

		#region Controls

		private SomeEnum.SetValueCode ResetNumberOfFailedTry(string value)
		{
			_numberOfFailedAccessSinceLastSuccess = 0;
			return SomeEnum.SetValueCode.CommandExecuted;
		}

		/// <summary>
		/// Sets the beep to its byte maximum of 255, against 2 for a badge read, and reports the
		/// command as still executing.
		/// </summary>
		private SomeEnum.SetValueCode BeepALittleCtl(string value)
		{
			BeepTime = 255;
			return SomeEnum.SetValueCode.CommandExecuting;
		}

		private SomeEnum.SetValueCode UnlockDoorCtl(string value)
		{
			UnlockDoor();
			return SomeEnum.SetValueCode.CommandExecuted;
		}

		private SomeEnum.SetValueCode LockDoorCtl(string value)
		{
			LockDoor();
			return SomeEnum.SetValueCode.CommandExecuted;
		}

		/// <summary>
		/// Parses the uid from the control value, adds it to the list and appends it to the file;
		/// there is no Contains check, so the same uid can be added twice.
		/// </summary>
		private SomeEnum.SetValueCode CompleteAuthorizedCard(string value)
		{
			uint tmpUid = 0;
			if (SomeFunctions.TryParseAndWriteUInt(value, ref tmpUid, 0, uint.MaxValue))
			{
				_listOfAutorizedId.Add(tmpUid);
				UidFileAppend(tmpUid);
				return SomeEnum.SetValueCode.Ok;
			}
			return SomeEnum.SetValueCode.BadArgument;
		}

		/// <summary>
		/// Only a uid already in the list is accepted; a parse failure or an unknown uid returns
		/// BadArgument. List.Remove drops only the first occurrence, and the file is then fully
		/// rewritten.
		/// </summary>
		private SomeEnum.SetValueCode RemoveAuthorizedCard(string value)
		{
			uint tmpUid = 0;
			if (SomeFunctions.TryParseAndWriteUInt(value, ref tmpUid, 0, uint.MaxValue))
			{
				if (_listOfAutorizedId.Contains(tmpUid))
				{
					_listOfAutorizedId.Remove(tmpUid);
					UidFileFullRewrite(); //Too much hassle to erase by rewriting bunch of char
					return SomeEnum.SetValueCode.Ok;
				}
			}
			return SomeEnum.SetValueCode.BadArgument;
		}

		#endregion

		#region Config

		private string GetFilePathAllowedUid()
		{
			return _allowedUidAccess.ToString();
		}
		/// <summary>
		/// A new file name is not read at once; the next periodic check loads that file, or creates
		/// it from the current list if it does not exist.
		/// </summary>
		private SomeEnum.SetValueCode SetFilePathAllowedUid(string value)
		{
			return _allowedUidAccess.SetFromString(value);
		}

		private string GetTimeAutoCloseAccessSeconds()
		{
			return _autoCloseAccessTime.ToString(StringMgr.TheCultureInfo);
		}
		/// <summary>
		/// Returns Ok whatever the parse outcome; the accepted range is 0 to 1000.
		/// </summary>
		private SomeEnum.SetValueCode SetTimeAutoCloseAccessSeconds(string value)
		{
			SomeFunctions.TryParseAndWriteInt(value, ref _autoCloseAccessTime, false, 0, 1000);
			return SomeEnum.SetValueCode.Ok;
		}

		private string GetMaxFailedBeforeAlarm()
		{
			return _numberOfFailedAccessBeforeAlarm.ToString(StringMgr.TheCultureInfo);
		}
		private SomeEnum.SetValueCode SetMaxFailedBeforeAlarm(string value)
		{
			SomeFunctions.TryParseAndWriteInt(value, ref _numberOfFailedAccessBeforeAlarm, false, 0, 1000);
			return SomeEnum.SetValueCode.Ok;
		}

		private string GetPointerDoor()
		{
			return _doorConfig.ToString();
		}

		/// <summary>
		/// Dropping the resolved element makes the next refresh parse the new path; an empty path
		/// leaves the relay unresolved, which keeps "Door Control Failure" on.
		/// </summary>
		private SomeEnum.SetValueCode SetPointerDoor(string value)
		{
			_doorControlConfig = null;
			return _doorConfig.SetFromString(value);
		}

		private string GetPointerAlarm()
		{
			return _doorAlarm.ToString();
		}

		/// <summary>
		/// Dropping the resolved alarm forces a new lookup; with an empty path, DoorBlockedOpen
		/// stays false.
		/// </summary>
		private SomeEnum.SetValueCode SetPointerAlarm(string value)
		{
			_doorReturnAlarm = null;
			return _doorAlarm.SetFromString(value);
		}

		private string GetMaximumOpenDoor()
		{
			return _maxDoorOpenTime.ToString(StringMgr.TheNumberFormat);
		}

		/// <summary>
		/// Accepts -1 to 1000 and stores the value only when parsing succeeds; -1 turns the
		/// door-open check off.
		/// </summary>
		private SomeEnum.SetValueCode SetMaximumOpenDoor(string value)
		{
			int temp = -5;
			if (SomeFunctions.TryParseAndWriteInt(value, ref temp, true, -1, 1000))
			{
				_maxDoorOpenTime = temp;
				return SomeEnum.SetValueCode.Ok;
			}
			return SomeEnum.SetValueCode.BadArgument;
		}
		#endregion

		#region Alarms

		/// <summary>
		/// On while the relay pointer is unresolved, or while the resolved element has no equipment
		/// or that equipment is unavailable.
		/// </summary>
		private bool DoorControlBlocked()
		{
			return _doorControlConfig == null || _doorControlConfig.Equip == null || !_doorControlConfig.Equip.IsAvailable;
		}

		/// <summary>
		/// With a limit of 30 seconds and the return alarm on for 31 seconds, this returns true; a
		/// limit of 0 raises it as soon as the return alarm has been on for any time at all.
		/// </summary>
		private bool DoorBlockedOpen()
		{
			if (_maxDoorOpenTime >= 0 && _doorReturnAlarm!=null)
			{
				if (_doorReturnAlarm.IsOn)
				{
					if ((TimeMgr.CachedNow - _doorReturnAlarm.StartTime).TotalSeconds > _maxDoorOpenTime)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Strictly above 10, so it comes on at 11 and goes off again once removals bring the score
		/// to 10 or below.
		/// </summary>
		private bool ReaderGotMoreError()
		{
			return _numberOfReadingError > 10;
		}

		#endregion

		#region Data

		private string GetLastBadgeId()
		{
			return _lastBadgeIdRead.ToString(StringMgr.TheCultureInfo);
		}

		private object GetLastBadgeIdObj()
		{
			return _lastBadgeIdRead;
		}

		private string GetNumberOfFailedSinceLastSuccess()
		{
			return _numberOfFailedAccessSinceLastSuccess.ToString(StringMgr.TheNumberFormat);
		}

		private object GetNumberOfFailedSinceLastSuccessObj()
		{
			return _numberOfFailedAccessSinceLastSuccess;
		}

		/// <summary>
		/// Joins the uids the same way as UidFileFullRewrite and gives an empty string for an empty
		/// list.
		/// </summary>
		private string GetListOfAuthorizedId()
		{
			StringBuilder result = new StringBuilder();
			if (_listOfAutorizedId.Count > 0)
			{
				foreach (uint uid in _listOfAutorizedId)
				{
					result.Append(uid);
					result.Append(",");
				}
				result.Remove(result.Length - 1, 1); //Delete the last comma
			}
			return result.ToString();
		}

		/// <summary>
		/// Returns the list object itself, so a consumer sees any later additions and removals.
		/// </summary>
		private object GetListOfAuthorizedIdObj()
		{
			return _listOfAutorizedId;
		}

		#endregion

		#endregion
	}
}
