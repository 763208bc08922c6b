/*
 * Runs a badge-reader door controller: each uid presented to RequestAccess is checked against an
 * in-memory list of authorized ids, and a match opens a timed unlock window while a miss closes it
 * and counts a refusal. The list is mirrored in a comma-separated file under the flash certificate
 * folder, which the add/remove controls write and which RefreshData re-reads whenever its write
 * time changes. RefreshData also resolves two configured path pointers, one to the lock relay's
 * config element and one to the door-state alarm, and keeps the relay config pointed at this
 * device's "Door Has To Be Unlocked" alarm. The alarm, data, config and control elements built in
 * CreateTables expose the state kept in the shared fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Serial
{
	/// <summary>
	/// Device whose state is shared between the element delegates registered in CreateTables, the
	/// periodic RefreshData pass and the calls made by the Gemplus driver.
	/// </summary>
	public class AccessControlGemproxNodeSerial : SerialDevice
	{
		/// <summary>
		/// Used here only to unregister this device from the driver.
		/// </summary>
		readonly GemplusBlockProtocolOverSerial _driver;
		readonly EntStringCf _allowedUidAccess;
		int _autoCloseAccessTime;
		int _numberOfFailedAccessBeforeAlarm, _numberOfFailedAccessSinceLastSuccess;
		ElementConfig _doorControlConfig;
		ElementAlarm _doorReturnAlarm;
		/// <summary>
		/// Last badge read, stored whether or not it was accepted.
		/// </summary>
		uint _lastBadgeIDRead;
		DateTime _lastBadgeReadTime;
		int _numberOfReadingError;

		public byte BeepTime, RedTime, GreenTime;

		int _maxDoorOpenTime; //maximum number of second that the door (special technical access) can be left open

		readonly EntStringCf _doorConfig, _doorAlarm;
		ElementAlarm _doorHasToBeUnlocked;
		/// <summary>
		/// Tick at which the unlock window ends; the door counts as "to be unlocked" while the
		/// cached tick count is below it.
		/// </summary>
		int _tickUntilClose;
		readonly List<uint> _listOfAutorizedId;
		/// <summary>
		/// Write time recorded after each read or write of the uid file; a different time on disk
		/// means the file changed and triggers a full re-read.
		/// </summary>
		DateTime _lastWriteTimeUtc;
		/// <summary>
		/// Refresh counter; the file check, inactivity reset and relay check run only when it is a
		/// multiple of 6, including the very first refresh.
		/// </summary>
		int _counter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Boolean UnRegisterFromAllDrivers()
		{
			_driver.UnRegisterMyAccessControl(this);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CreateTables()
		{
			AddToAlarmTable();
			AddToDataTable();
			AddToConfigTable();
			AddToControlTable();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddToControlTable()
		{
			// Zeroing the count clears the "Too many try" alarm, since that alarm compares this
			// count to the threshold.
			new ElementControl(LinkableElements, 10, new StrPtr("Reset Number of failed try"), new StrPtr("Reader"), null, delegate { _numberOfFailedAccessSinceLastSuccess = 0;
                                                                                                                                      return SetValueCode.CommandExecuted; }, "Reset all refused read");

			new ElementControl(LinkableElements, 50, new StrPtr("Identify the reader by long beep"), new StrPtr("Advanced functions"), null, delegate { BeepTime = 255;
				                                                                                                                                         return SetValueCode.CommandExecuting; }, "Identify the reader by make him beep", false, () => "");

			new ElementControl(LinkableElements, 20, new StrPtr("Unlock the door"), new StrPtr("Door"), null, delegate { UnlockDoor(); return SetValueCode.CommandExecuted; },
							   "Force the door to be unlocked", false, () => "");

			new ElementControl(LinkableElements, 21, new StrPtr("Lock the door"), new StrPtr("Door"), null, delegate { LockDoor(); return SetValueCode.CommandExecuted; },
							   "Force the door to be locked", false, () => "");

			// The uid is added even if already present, so repeated adds leave duplicates in both
			// the list and the file.
			new ElementControl(LinkableElements, 1, StrPtr.New("Add authorized card"), StrPtr.New("Access"), null,
							   delegate(String value)
							   {
								   uint uidc;
								   if(SomeFunctions.TryParseAndWriteUInt(value, out uidc, 0, uint.MaxValue))
								   {
									   _listOfAutorizedId.Add(uidc);
									   // Append runs after the Add, so the list count tells
									   // UidFileAppend whether a separator is needed.
									   UidFileAppend(uidc);
									   return SetValueCode.Ok;
								   }
								   return SetValueCode.BadArgument;

							   }, "Put here a new autorized card", true, () => "");

			new ElementControl(LinkableElements, 2, StrPtr.New("Remove an authorized card"), StrPtr.New("Access"), null,
							   delegate(string value)
							   {
								   uint uidc;
								   // List.Remove drops only the first match, so a uid added twice
								   // stays authorized after one removal; the whole file is then
								   // rewritten from the list.
								   if(SomeFunctions.TryParseAndWriteUInt(value, out uidc, 0, uint.MaxValue) && _listOfAutorizedId.Contains(uidc))
								   {
									   _listOfAutorizedId.Remove(uidc);
									   UidFileFullRewrite();
									   return SetValueCode.Ok;
								   }
								   return SetValueCode.BadArgument;

							   }, "Remove a badge reader card", true, () => "");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddToConfigTable()
		{
			new ElementConfig(LinkableElements, 10,
			                  StrPtr.New("FileName With Allowed uid"), CStr.Sensact.BadgeReader, null, Unit.NoneString, delegate { return _allowedUidAccess.ToString(); },
			                  delegate(String value) { return _allowedUidAccess.SetFromString(value); }, "File that contains all allowed uid, separated by coma: 309839744,309839744");

			new ElementConfig(LinkableElements, 11,
							  StrPtr.New("Timeout For Locking The Door"), CStr.Sensact.AccessControl, null, Unit.second, delegate { return _autoCloseAccessTime.ToString(CompasStaticVars.TheCultureInfo); },
							  delegate(String value)
							  {
								  // The parse result is ignored and Ok is always returned; the
								  // value is kept within 0 to 1000 seconds.
								  SomeFunctions.TryParseAndWriteInt(value, out _autoCloseAccessTime, false, 0, 1000);
								  return SetValueCode.Ok;
							  }, "Time in second after which the electronic lock 1 must be automatically locked again", SomeFunctions.Range(0, 1000, _autoCloseAccessTime));

			new ElementConfig(LinkableElements, 20,
							  StrPtr.New("Max Number Of Access Denied During The Last 5 Minutes Before Alarm"), CStr.Sensact.BadgeReader, null, Unit.None, delegate { return _numberOfFailedAccessBeforeAlarm.ToString(CompasStaticVars.TheCultureInfo); },
							  delegate(String value)
							  {
								  SomeFunctions.TryParseAndWriteInt(value, out _numberOfFailedAccessBeforeAlarm, false, 0, 1000);
								  return SetValueCode.Ok;
							  }, "Number of try before triggering alarm during the 5 last minutes", SomeFunctions.Range(0, 1000, _numberOfFailedAccessBeforeAlarm));

			new ElementConfig(LinkableElements, 30,
			                  StrPtr.New("Pointer To The Lock Control Relay"), CStr.Sensact.AccessControl, null, Unit.None, delegate { return _doorConfig.ToString(); },
			                  delegate(String value)
			                  {
				                  // Clearing the cached element makes the next RefreshData resolve
				                  // the new path.
				                  _doorControlConfig = null;
				                  return _doorConfig.SetFromString(value);
			                  }, "Pointer to the config element of the relay used for locking the door (plc like): exemple (/site/1/sensors_actuators/1/config/131) ");

			new ElementConfig(LinkableElements, 31,
			                  StrPtr.New("Pointer To The Return State Of The Lock"), CStr.Sensact.LockControl, null, Unit.None, delegate { return _doorAlarm.ToString(); },
			                  delegate(String value)
			                  {
				                  // Same as the relay pointer: the next refresh re-resolves the
				                  // alarm from the new path.
				                  _doorReturnAlarm = null;
				                  return _doorAlarm.SetFromString(value);
			                  },
			                  "Give the path to the alarm, exemple : /site/1/sensors_actuators/2/alarm/77");

			new ElementConfig(LinkableElements, 32,
							  StrPtr.New("Timeout On Door Opened Before Alarm"), CStr.Sensact.AccessControl, null, Unit.second, delegate { return _maxDoorOpenTime.ToString(CompasStaticVars.TheNumberFormat); },
							  delegate(String value)
							  {
								  var tempInt = -5;
								  // Accepts -1 to 1000; a negative value disables the "Door
								  // Blocked Open" alarm.
								  if(SomeFunctions.TryParseAndWriteInt(value, out tempInt, true, -1, 1000))
								  {
									  _maxDoorOpenTime = tempInt;
									  return SetValueCode.Ok;
								  }
								  return SetValueCode.BadArgument;
							  },
							  "Give the maximal number of second that the door can be let open by technician. After that the alarm \"Door blocked open\" will be triggered");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddToAlarmTable()
		{
			_doorHasToBeUnlocked = new ElementAlarm(LinkableElements, 10, StrPtr.New("Door Has To Be Unlocked"), CStr.Sensact.AccessControl, SeverityType.Warning, 0,
							   DoorHasToBeUnlocked, "This alarm is active when the door has to be unlocked");
			// Zero delays let the alarm follow the unlock window exactly, since the relay config
			// is bound to this alarm.
			_doorHasToBeUnlocked.SetClearDelay("0");
			_doorHasToBeUnlocked.SetSetDelay("0");

			// Active whenever the relay pointer is unresolved, its equipment is missing or it is
			// unavailable.
			new ElementAlarm(LinkableElements, 11, StrPtr.New("Door Control Failure"), CStr.Sensact.AccessControl,SeverityType.Major,0,
			                 delegate { return _doorControlConfig == null || _doorControlConfig.Equip == null || !_doorControlConfig.Equip.IsAvailable; },
			                 "The equipment that control the door is not available. Please check sensors and actuator or config");

			new ElementAlarm(LinkableElements, 12, StrPtr.New("Door Blocked Open"), CStr.Sensact.AccessControl, SeverityType.Major, 0,
			                 delegate
			                 {
				                 if (_maxDoorOpenTime < 0 || _doorReturnAlarm==null) return false;
								 // Example: with a limit of 60 s, the alarm fires once the
								 // door-state alarm has been on for 61 s.
								 if (_doorReturnAlarm.IsOn && (CompasStaticVars.CachedNow - _doorReturnAlarm.StartTime).TotalSeconds > _maxDoorOpenTime) return true;
				                 return false;
			                 },
			                 "This Alarm is active when the door is open more second than configured");

			new ElementAlarm(LinkableElements, 21, StrPtr.New("Too many try"), CStr.Sensact.BadgeReader, SeverityType.Minor, 0, HasTooManyTry,
							 "This alarm is active when there is too many failed try during the last 5 minutes");

			// The counter is capped at 15 by AddErrorToReader, so after a run of failures five
			// successful reads bring it back to 10 and clear the alarm.
			new ElementAlarm(LinkableElements, 20, StrPtr.New("Reader Error"), CStr.Sensact.BadgeReader, SeverityType.Major, 0, delegate { return _numberOfReadingError > 10; },
							 "There is an error with the card Reader, More than 10 errors (count is +1 if full succes -1 if fail)");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddToDataTable()
		{
			new ElementData(LinkableElements, 10, CStr.Sensact.LastUidBadgeReader, CStr.Sensact.BadgeReader, null, Unit.NoneString,delegate { return _lastBadgeIDRead.ToString(CompasStaticVars.TheCultureInfo); },
			                delegate { return _lastBadgeIDRead; }, RecordMode.DisabledByDefault, "The last uid value read by the badge reader");

			new ElementData(LinkableElements, 11, CStr.Sensact.LastTimeBadgeReader, CStr.Sensact.BadgeReader,
			                null, Unit.NoneTime, delegate { return _lastBadgeReadTime.ToString("s", CompasStaticVars.TheCultureInfo); },
			                delegate { return _lastBadgeReadTime; }, RecordMode.DisabledByDefault, "The date and time at which the badge reader has been used");

			new ElementData(LinkableElements, 12, StrPtr.New("Number of refused access since last success"), CStr.Sensact.BadgeReader,
							null, Unit.NoneTime, delegate { return _numberOfFailedAccessSinceLastSuccess.ToString(CompasStaticVars.TheNumberFormat); },
							delegate { return _numberOfFailedAccessSinceLastSuccess; }, RecordMode.DisabledByDefault, "This field is resetted when there is 5 minutes of inactivity");

			new ElementData(LinkableElements, 14, StrPtr.New("List of Autorized Id"), CStr.Sensact.BadgeReader, null, Unit.NoneTime,
							delegate
							{
								var sb = new StringBuilder();
								// The trailing comma is trimmed, so the list 5,7 reads "5,7" and
								// an empty list gives an empty string.
								if (_listOfAutorizedId.Count > 0)
								{
									foreach (uint uItemUid in _listOfAutorizedId)
									{
										sb.Append(uItemUid);
										sb.Append(",");
									}
									sb.Remove(sb.Length - 1, 1);
								}
								return sb.ToString();
							},
							delegate { return _listOfAutorizedId; }, RecordMode.DisabledByDefault, "This is the list of all authorized card which are stored inside a file");
		
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool HasTooManyTry()
		{
			// Strictly greater: with a threshold of 3 the alarm rises on the fourth refusal
			// without a success in between.
			return _numberOfFailedAccessSinceLastSuccess > _numberOfFailedAccessBeforeAlarm;
		}
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool DoorHasToBeUnlocked()
		{
			// Still inside the unlock window.
			if (_tickUntilClose > CompasStaticVars.CachedTickCount) return true;
			// Once expired, the end tick is pulled up to the current tick, so a later LockDoor or
			// UnlockDoor starts from a recent value.
			_tickUntilClose = CompasStaticVars.CachedTickCount;
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UnlockDoor()
		{
			// Seconds are converted to ticks by multiplying by 1000; with a timeout of 5 s the
			// window ends 5000 ticks after the current cached tick.
			_tickUntilClose = CompasStaticVars.CachedTickCount + _autoCloseAccessTime * 1000;
			_numberOfFailedAccessSinceLastSuccess = 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LockDoor()
		{
			// One tick in the past, so the next alarm evaluation reports the window as ended.
			_tickUntilClose = CompasStaticVars.CachedTickCount - 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RequestAccess(uint uid)
		{
			_lastBadgeIDRead = uid;
			_lastBadgeReadTime = CompasStaticVars.CachedNow;
			// Every read beeps; a grant lights green and a refusal red, both with the value 100.
			BeepTime = 2;
			if (_listOfAutorizedId.Contains(uid))
			{
				UnlockDoor();
				GreenTime = 100;
				_numberOfFailedAccessSinceLastSuccess = 0;
				EquipmentSimpleLink.AddEvent(new ElementEvent(0,StrPtr.New("Acces Granted for uid:" + uid.ToString(CompasStaticVars.TheNumberFormat)),SeverityType.None,0,CompasStaticVars.CachedNow));
			}
			else
			{
				// A refused badge also ends any unlock window that is still running.
				LockDoor();
				_numberOfFailedAccessSinceLastSuccess++;
				RedTime = 100;
				EquipmentSimpleLink.AddEvent(new ElementEvent(0, StrPtr.New("Acces Refused for uid:" + uid.ToString(CompasStaticVars.TheNumberFormat)), SeverityType.None, 0, CompasStaticVars.CachedNow));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddErrorToReader()
		{
			// Capped at 15 so that the error count can always drop back under the alarm threshold
			// of 10.
			if (_numberOfReadingError < 15) _numberOfReadingError++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveErrorToReader()
		{
			if (_numberOfReadingError > 0) _numberOfReadingError--;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RefreshData()
		{
			if (_counter % 6 == 0 && !string.IsNullOrEmpty(_allowedUidAccess.ValueString))
			{
				// A missing file is recreated from the list in memory, while a changed write time
				// reloads the list from the file. On the first refresh the recorded time is still
				// the default, so an existing file is loaded.
				if (!File.Exists(CompasMonitoringGlobals.FlashPathUserCertificate + @"\" + _allowedUidAccess.ValueString))
					UidFileFullRewrite();
				else if (File.GetLastWriteTime(CompasMonitoringGlobals.FlashPathUserCertificate + @"\" + _allowedUidAccess.ValueString) != _lastWriteTimeUtc)
					UidFileFullRead();

				// Refusals are forgotten when no badge has been read for more than 5 minutes; this
				// check runs only every sixth refresh.
				if ((CompasStaticVars.CachedNow - _lastBadgeReadTime).TotalMinutes > 5) _numberOfFailedAccessSinceLastSuccess = 0;

				// Puts the relay config back to the expected binding if it was changed elsewhere.
				CheckDoorRelayConfig();
			}

			if (!string.IsNullOrEmpty(_doorConfig.ValueString) && _doorControlConfig==null)
			{
				int index = _doorConfig.ValueString.IndexOf("/config/", StringComparison.InvariantCulture);
				// The path must have a parent part before "/config/" and at most 4 characters
				// after it. For example "/site/1/sensors_actuators/1/config/131" gives the parent
				// "/site/1/sensors_actuators/1" and the id 131.
				if(index > 0 && _doorConfig.ValueString.Length < index + 13)
				{
					string parentName = _doorConfig.ValueString.Substring(0, index);
					uint id = 0;
					SomeFunctions.TryParseAndWriteUInt(_doorConfig.ValueString.Substring(index+8), out id,0,9999);
					Equipment parent = CompasMonitoringGlobals.Site.GetEquipmentByExactPath(parentName);
					// An id of 0 or a parse failure leaves the pointer unresolved, so the
					// resolution is retried on the next refresh.
					if (parent !=null && id !=0)
					{
						var tempConfig = (ElementConfig)parent.TableConfig.GetByKeyNullIfNotFound(id);
						if (tempConfig != null)
						{
							_doorControlConfig = tempConfig;
							// The relay is bound as soon as it is found, without waiting for the
							// sixth refresh.
							CheckDoorRelayConfig();
						}
					}
				}
			}
			if (!string.IsNullOrEmpty(_doorAlarm.ValueString) && _doorReturnAlarm == null)
			{
				int index = _doorAlarm.ValueString.IndexOf("/alarm/", StringComparison.InvariantCulture);
				// The same rule as for the relay: "/alarm/" is 7 characters and is followed by at
				// most 4 id characters. "/site/1/sensors_actuators/2/alarm/77" gives the id 77.
				if (index > 0 && _doorAlarm.ValueString.Length < index + 12)
				{
					string parentName = _doorAlarm.ValueString.Substring(0, index);
					uint id = 0;
					SomeFunctions.TryParseAndWriteUInt(_doorAlarm.ValueString.Substring(index + 7), out id, 0, 9999);
					Equipment parent = CompasMonitoringGlobals.Site.GetEquipmentByExactPath(parentName);
					if (parent != null && id != 0)
					{
						var tempConfig2 = (ElementAlarm)parent.TableAlarm.GetByKeyNullIfNotFound(id);
						if (tempConfig2 != null) _doorReturnAlarm = tempConfig2;
					}
				}
			}
			_counter++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CheckDoorRelayConfig()
		{
			if (_doorControlConfig == null) return;
			// Builds the binding string from this equipment's link id and the id of the "Door Has
			// To Be Unlocked" alarm.
			string target = "@(sa" + EquipmentSimpleLink.Id + "_alarm" + _doorHasToBeUnlocked.Id + ")";
			// The relay is written only when its value differs, so repeated checks do not reset it
			// each time.
			if (_doorControlConfig.ValueString != target)_doorControlConfig.Set(target);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void UidFileFullRewrite()
		{
			var sb = new StringBuilder();
			foreach (uint uItemUid in _listOfAutorizedId)
			{
				sb.Append(uItemUid);
				sb.Append(",");
			}
			if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);

			// The file is deleted and written fresh as UTF-8 without a byte order mark, and its
			// new write time is recorded so the next refresh does not re-read it.
			File.Delete(CompasMonitoringGlobals.FlashPathUserCertificate + @"\" + _allowedUidAccess.ValueString);
			using (var objWrite = new StreamWriter(CompasMonitoringGlobals.FlashPathUserCertificate + @"\" + _allowedUidAccess.ValueString, false, new UTF8Encoding(false)))
				objWrite.Write(sb.ToString());
			_lastWriteTimeUtc = File.GetLastWriteTime(CompasMonitoringGlobals.FlashPathUserCertificate + @"\" + _allowedUidAccess.ValueString);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void UidFileFullRead()
		{
			string[] tempSplit;
			using (var objWrite = new StreamReader(CompasMonitoringGlobals.FlashPathUserCertificate + @"\" + _allowedUidAccess.ValueString))
				tempSplit = objWrite.ReadToEnd().Split(',');
			// The list is replaced by the file's contents. Entries that fail to parse as uint are
			// skipped, so stray spaces or empty items are dropped.
			_listOfAutorizedId.Clear();
			if (tempSplit.Length == 0) return;
			foreach (string sItemUid in tempSplit)
			{
				uint uidRead = 0;
				if (SomeFunctions.TryParseAndWriteUInt(sItemUid, out uidRead, 0, uint.MaxValue)) _listOfAutorizedId.Add(uidRead);
				_lastWriteTimeUtc = File.GetLastWriteTime(CompasMonitoringGlobals.FlashPathUserCertificate + @"\" + _allowedUidAccess.ValueString);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void UidFileAppend(uint uid)
		{
			using (var textWriter = File.AppendText(CompasMonitoringGlobals.FlashPathUserCertificate + @"\" + _allowedUidAccess.ValueString))
			{
				// A comma separator is written except when the new uid is the only entry in the
				// list, so the file keeps the form "a,b,c".
				if(_listOfAutorizedId.Count != 1) textWriter.Write(",");
				textWriter.Write(uid);
			}
			// Recording the write time stops the append from triggering a full re-read on the next
			// check.
			_lastWriteTimeUtc = File.GetLastWriteTime(CompasMonitoringGlobals.FlashPathUserCertificate + @"\" + _allowedUidAccess.ValueString);
		}

	}
}
