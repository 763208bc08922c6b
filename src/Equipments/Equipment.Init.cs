/*
 * Sets up and runs the per-equipment side of a monitored equipment tree: construction and
 * registration in the global device inventory, standard configuration elements, event tables, and
 * alarm-based status. InitEquipment, called from both constructors, links the equipment to its
 * parent and the shared globals and derives its index, level, paths and SNMP OID from the parent.
 * Events enter through AddEvent, which feeds the equipment's table, the global append list, traps
 * and the post and mail flags. The recursive methods walk ListOfSubEquipment depth-first, so
 * parents are set up before their children, while children are counted and trimmed before their
 * parent. Status comes from the alarm table and, optionally, from the children's already computed
 * severities.
 */
namespace ZalmeMex.Equipments
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Xml.XPath;
	using ZalmeMex.Elements;
	using ZalmeMex.Entry;
	using ZalmeMex.Equipments.Parts;
	using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
	using ZalmeMex.Monitoring;
	using DeviceInfoEquipment = ZalmeMex.EquipmentBase.DeviceInfoEquipment;

	public abstract partial class Equipment :
		          IDevice
	{
		/// <summary>
		/// Each ElementConfig gets a getter lambda, a setter delegate, a description and a default
		/// text, so the config value reads and writes the field it wraps directly.
		/// </summary>
		public void AddStandardEquipmentConfig()
		{
			// The flag array's length sets which user numbers are accepted; GetNumbers and
			// SetNumbers convert between the array and a comma-separated list.
			new ElementConfig(this, 521, "Read Access User Numbers", "Allowed Users", string.Empty, SomeEnum.Unit.None, () => GetNumbers(AllowedReadUsers), delegate(string value)
			{
				SetNumbers(value, ref AllowedReadUsers);
				return SomeEnum.SetValueCode.Ok;
			}, "The list of the user numbers which have read access to this equipment. The user numbers are coma separated. The accepted user id are 1,2,3,4 and 5. Ex: 1,3,4", "(" + GetNumbers(AllowedReadUsers) + ")");
			new ElementConfig(this, 522, "Write Access User Numbers", "Allowed Users", string.Empty, SomeEnum.Unit.None, () => GetNumbers(AllowedWriteUsers), delegate(string value)
			{
				SetNumbers(value, ref AllowedWriteUsers);
				return SomeEnum.SetValueCode.Ok;
			}, "The list of the user numbers which have write access to this equipment. This means that these users can modify the configuration element, the alarm settings and use the control elements. The user numbers are coma separated.  The accepted user ids are 1,2,3,4 and 5. Ex: 1,3,4", "(" + GetNumbers(AllowedWriteUsers) + ")");
			// The bounded length set here is the limit that
			// ReduceEventListToMinAndAddToListToAppendRecursive trims each event table to.
			new ElementConfig(this, 601, "Event Table Length", "Event", string.Empty, SomeEnum.Unit.None, () => _tableEventMaxLength.ToString(CompasStaticVars.TheCultureInfo), delegate(string value)
			{
				SomeFunctions.TryParseAndWriteUInt(value, ref _tableEventMaxLength, 10, 4000);
				return SomeEnum.SetValueCode.Ok;
			}, "The maximum length of the table. The value must be comprised between 10 and 4000", SomeFunctions.Range(10, 4000, _tableEventMaxLength));
			// The trap and XML post settings are only created on equipment whose tag is "site".
			if (StdInfo.TagName == "site") {
				new ElementConfig(this, 611, "SNMP Trap Targets IP", "Event", string.Empty, SomeEnum.Unit.None, () => TrapTargetIPs, delegate(string value)
				{
					// "inherit" is stored as it is; any other value must be a comma list in which
					// every part passes CheckIP, and one bad part rejects the whole value with
					// BadArgument, leaving the old targets in place.
					var array = value.Split(',');
					var flag = true;
					if (value != "inherit")
					{
						for (var i = 0; i < array.Length; i++)
						{
							if (!SomeFunctions.CheckIP(array[i]))
							{
								flag = false;
							}
						}
					}

					if (flag || value == "inherit")
					{
						TrapTargetIPs = value;
						return SomeEnum.SetValueCode.Ok;
					}

					return SomeEnum.SetValueCode.BadArgument;
				}, "One or multiple target IP to send traps, coma separated. Ex: 203.0.113.1, 203.0.113.45", "192.168.45.1");
				new ElementConfig(this, 612, "Minimal Event Severity For Traps", "Event", string.Empty, SomeEnum.Unit.None, () => ZalmeMex.Elements.SomeEnum.SeverityTypeToString(MinimalSeverityForTraps), delegate(string value)
				{
					// The parsed severity is the threshold AddEvent compares each new event
					// against before sending a trap.
					MinimalSeverityForTraps = ZalmeMex.Elements.SomeEnum.ParseSeverityType(value);
					return SomeEnum.SetValueCode.Ok;
				}, SomeEnum.ECType.SevType, "This is the minimal severity of the event to send a SNMP trap", "(" + ZalmeMex.Elements.SomeEnum.SeverityTypeToString(MinimalSeverityForTraps) + ")");
				if (StdInfo.TagName == "site") {
					// These settings write straight to the shared XmlEventPoster, so they are
					// global values rather than per-equipment ones.
					new ElementConfig(this, 651, "XML Events Primary Post URL", "Event", string.Empty, SomeEnum.Unit.None, () => CompasMonitoringGlobals.XmlEventPoster.PostTargetUrlPrimary, delegate(string value)
					{
						// An absolute well-formed URI, an empty string or "inherit" is stored; any
						// other value leaves the URL unchanged, and the setter still returns Ok.
						if (Uri.IsWellFormedUriString(value, UriKind.Absolute) || value == string.Empty || value == "inherit")
						{
							CompasMonitoringGlobals.XmlEventPoster.PostTargetUrlPrimary = value;
						}

						return SomeEnum.SetValueCode.Ok;
					}, "This is the first URL at which the events related to this equipment must be posted. The XML ETSI standard is used in the posted data content.", string.Empty);
					new ElementConfig(this, 652, "XML Events Primary Post Login", "Event", string.Empty, SomeEnum.Unit.None, () => CompasMonitoringGlobals.XmlEventPoster.PostLoginPrimary, delegate(string value)
					{
						CompasMonitoringGlobals.XmlEventPoster.PostLoginPrimary = value;
						return SomeEnum.SetValueCode.Ok;
					}, "The login which must be used when posting events to the primary server", string.Empty);
					new ElementConfig(this, 653, "XML Events Primary Post Password", "Event", string.Empty, SomeEnum.Unit.None, () => CompasMonitoringGlobals.XmlEventPoster.PostPasswordPrimary, delegate(string value)
					{
						CompasMonitoringGlobals.XmlEventPoster.PostPasswordPrimary = value;
						return SomeEnum.SetValueCode.Ok;
					}, "The password which must be used when posting events to the primary server", string.Empty);
					new ElementConfig(this, 661, "XML Events Secondary Post URL", "Event", string.Empty, SomeEnum.Unit.None, () => CompasMonitoringGlobals.XmlEventPoster.PostTargetUrlSecondary, delegate(string value)
					{
						if (Uri.IsWellFormedUriString(value, UriKind.Absolute) || value == string.Empty || value == "inherit")
						{
							CompasMonitoringGlobals.XmlEventPoster.PostTargetUrlSecondary = value;
						}

						return SomeEnum.SetValueCode.Ok;
					}, "This is the second URL at which the events related to this equipment must be posted. The XML ETSI standard is used in the posted data content. This allows having redundancy with the management server.", string.Empty);
					new ElementConfig(this, 662, "XML Events Secondary Post Login", "Event", string.Empty, SomeEnum.Unit.None, () => CompasMonitoringGlobals.XmlEventPoster.PostLoginSecondary, delegate(string value)
					{
						CompasMonitoringGlobals.XmlEventPoster.PostLoginSecondary = value;
						return SomeEnum.SetValueCode.Ok;
					}, "The login which must be used when posting events to the secondary server", string.Empty);
					new ElementConfig(this, 663, "XML Events Secondary Post Password", "Event", string.Empty, SomeEnum.Unit.None, () => CompasMonitoringGlobals.XmlEventPoster.PostPasswordSecondary, delegate(string value)
					{
						CompasMonitoringGlobals.XmlEventPoster.PostPasswordSecondary = value;
						return SomeEnum.SetValueCode.Ok;
					}, "The password which must be used when posting events to the secondary server", string.Empty);
				}
			}

			new ElementConfig(this, 901, "Number Of PLC Data", "PLC", string.Empty, SomeEnum.Unit.None, () => PlcDataNum.ToString(CompasStaticVars.TheCultureInfo), delegate(string value)
			{
				// When the parse-and-write call reports success, PLC data 1 through PlcDataNum are
				// added; for example "3" adds data 1, 2 and 3.
				if (SomeFunctions.TryParseAndWriteUInt(value, ref PlcDataNum, 0, 20))
				{
					for (uint i = 1; i <= PlcDataNum; i++)
					{
						AddStandardEquipmentPlcDataWithConfig(i);
					}
				}

				return SomeEnum.SetValueCode.Ok;
			}, "The number of PLC data. Every equipment can manage up to 20 user programmable data. Data elements are automatically added in the data table. Configuration parameters are added to set the PLC Data Name and the PLC Data Mathematical calculation. In order to use these functionalities, you need a license with the 'PLC' module", "(0)", SomeEnum.LicOptions.Plc);
			new ElementConfig(this, 902, "Number Of PLC Alarm", "PLC", string.Empty, SomeEnum.Unit.None, () => PlcAlarmNum.ToString(CompasStaticVars.TheCultureInfo), delegate(string value)
			{
				// Works the same way as the PLC data count: "2" adds PLC alarms 1 and 2.
				if (SomeFunctions.TryParseAndWriteUInt(value, ref PlcAlarmNum, 0, 20))
				{
					for (var i = 1; i <= PlcAlarmNum; i++)
					{
						AddStandardEquipmentPlcAlarmWithConfig((uint)i);
					}
				}

				return SomeEnum.SetValueCode.Ok;
			}, "The number of PLC alarm. Every equipment can manage up to 20 user programmable alarms. Alarm elements are automatically added in the alarm table. The alarm parameters are added to set the PLC Alarm Name and the PLC Alarm Boolean condition. In order to use these functionalities, you need a licence with the 'PLC' module", "(0)", SomeEnum.LicOptions.Plc);
		}

		/// <summary>
		/// Each true flag at index i is listed as i+1, with commas only between entries, so
		/// [true,false,true,true,false] gives "1,3,4" and an all-false array gives an empty string.
		/// </summary>
		public string GetNumbers(bool[] thebools)
		{
			var theString = string.Empty;
			var isFirst = true;
			for (var i = 0; i < thebools.Length; i++)
			{
				if (thebools[i])
				{
					if (!isFirst)
					{
						theString += ",";
					}

					theString += (i + 1).ToString(CompasStaticVars.TheCultureInfo);
					isFirst = false;
				}
			}

			return theString;
		}

		/// <summary>
		/// The inverse of GetNumbers, filling the array that is passed in. For a five-flag array,
		/// "1,3,9" sets flags 1 and 3 and ignores 9.
		/// </summary>
		public void SetNumbers(string value, ref bool[] thebools)
		{
			// An empty value returns before any flag is cleared, so the previous set of users
			// stays in place.
			if (value == string.Empty)
			{
				return;
			}

			var splitStrings = value.Split(',');
			// All flags are cleared first, so the parsed list replaces the old set rather than
			// adding to it.
			for (var i = 0; i < thebools.Length; i++)
			{
				thebools[i] = false;
			}

			for (var i = 0; i < splitStrings.Length; i++)
			{
				var num = -1;
				try
				{
					// A part that fails to parse is logged and keeps num at -1, so the range check
					// below skips it.
					num = int.Parse(splitStrings[i], CompasStaticVars.TheNumberFormat);
				}
				catch(Exception e)
				{
					CompasMonitoringGlobals.Debug.AddToListExceptions(e);
				}

				if (num >= 1 && num <= thebools.Length)
				{
					thebools[num - 1] = true;
				}
			}
		}

		public void AddEvent(ElementEvent newevent)
		{
			// Id 0 means "unassigned" (37 callers pass 0, as the newer version takes it): the next free id.
			if (newevent.Id == 0)
				newevent.Id = GetUniqueEventId();
			// An event whose id is already in the table is dropped without queuing, trap or flags.
			if (TableEvent.Contains(newevent.Id))
			{
				return;
			}

			// TableEvent is locked before ListEventsToAppend, the same nesting used in
			// ReduceEventListToMinAndAddToListToAppendRecursive.
			lock (TableEvent)
			{
				TableEvent.Add(newevent);
				lock (CompasMonitoringGlobals.ListEventsToAppend)
				{
					CompasMonitoringGlobals.ListEventsToAppend.Add(new EventToAppend(GetAbolutePath(), newevent));
				}

				// A trap needs both a severity at or above MinimalSeverityForTraps and trap
				// sending enabled on this equipment.
				if (newevent.TheEventSeverityType >= MinimalSeverityForTraps && EquipmentSendTraps)
				{
					SendEventTrap(newevent);
				}

				if (EquipmentPostXML)
				{
					// Both servers are flagged, so each one gets the new event on its own
					// schedule; HasNewEventToPost... reads these flags.
					NewEventsToPostToPrimary = true;
					NewEventsToPostToSecondary = true;

					// The summary mail is only asked for here; the mailer clears the flag once sent.
					if (newevent.TheEventSeverityType >= CompasMonitoringGlobals.MailerInfo.MinimalSeverityForMail)
					{
						CompasMonitoringGlobals.MailerInfo.NeedToSendMail = true;
					}
				}
			}
		}

		/// <summary>
		/// Returns true as soon as any equipment in the subtree has a pending primary post and has
		/// XML posting enabled; the search stops at the first match.
		/// </summary>
		public bool HasNewEventToPostToPrimaryRecursive()
		{
			if (NewEventsToPostToPrimary && EquipmentPostXML)
			{
				return true;
			}

			foreach (var child in ListOfSubEquipment)
			{
				if (child.HasNewEventToPostToPrimaryRecursive())
				{
					return true;
				}
			}

			return false;
		}

		public bool HasNewEventToPostToSecondaryRecursive()
		{
			if (NewEventsToPostToSecondary && EquipmentPostXML)
			{
				return true;
			}

			foreach (var child in ListOfSubEquipment)
			{
				if (child.HasNewEventToPostToSecondaryRecursive())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Adds the subtree's table limits to mintotal and its current event counts to sizetotal;
		/// callers supply the starting values, which are not reset. A parent with limit 100 and 30
		/// events and one child with limit 50 and 60 events add 150 and 90.
		/// </summary>
		public void CountEquipmentEventsRecursive(ref int mintotal, ref int sizetotal)
		{
			foreach (var child in ListOfSubEquipment)
			{
				child.CountEquipmentEventsRecursive(ref mintotal, ref sizetotal);
			}

			{
				mintotal += (int)_tableEventMaxLength;
				sizetotal += TableEvent.Count;
			}
		}

		/// <summary>
		/// Children are handled first, then this table is trimmed to its limit and every remaining
		/// event is queued again in the global append list.
		/// </summary>
		public void ReduceEventListToMinAndAddToListToAppendRecursive()
		{
			foreach (var child in ListOfSubEquipment)
			{
				child.ReduceEventListToMinAndAddToListToAppendRecursive();
			}

			lock (TableEvent)
			{
				if (TableEvent.Count > (int)_tableEventMaxLength)
				{
					// For example, 4005 events with a limit of 4000 gives 5 removed from the front
					// of the table.
					var totoräs = TableEvent.Count - (int)_tableEventMaxLength;
					TableEvent.RemoveNFirst(totoräs);
				}

				lock (CompasMonitoringGlobals.ListEventsToAppend)
				{
					foreach (var someevent in TableEvent)
					{
						CompasMonitoringGlobals.ListEventsToAppend.Add(new EventToAppend(GetAbolutePath(), someevent));
					}
				}
			}
		}

		/// <summary>
		/// Recurses to the root first, so the nodes are written from the root down to this
		/// equipment.
		/// </summary>
		public void AddParentOpeningTags(XmlTextWriter xmlTextWriter)
		{
			if (ParentEquipment != null)
			{
				ParentEquipment.AddParentOpeningTags(xmlTextWriter);
			}

			XmlWriterAddNodeInfo(string.Empty, xmlTextWriter, 0, false, false, false, false, false, false, false, false, 0, 0, false, false, false, false, null);
		}

		public byte[] ConvertXmlDocumentToByte(XmlDocument adoc)
		{
			// Writes the document as indented UTF-8 into memory, rewinds the stream and reads the
			// whole buffer back as the result.
			var memory = new MemoryStream();
			var w = new XmlTextWriter(memory, Encoding.UTF8);
			w.Formatting = Formatting.Indented;
			adoc.WriteTo(w);
			w.Flush();
			memory.Position = 0;
			var reader = new byte[memory.Length];
			var tr = new BinaryReader(memory);
			tr.Read(reader, 0, reader.Length);
			return reader;
		}

		/// <summary>
		/// Returns the backing list itself, so additions through it, as in AddSubEquipment, change
		/// this equipment's children.
		/// </summary>
		public List<Equipment> ListOfSubEquipment
		{
			get { return _listOfSubEquipment; }
		}

		public DeviceInfo Info { get; set; }

		public void InitEquipment(CompasGlobals compasMonitoringGlobals, Equipment myParent, EquStdInfo equInfo, uint anid, uint equUid)
		{
			// The globals, parent and Info have to be set before anything else, since the index
			// and parent index below come from them.
			CompasMonitoringGlobals = compasMonitoringGlobals;
			Id = anid;
			ParentEquipment = myParent;
			StdInfo = equInfo;

			Info = new DeviceInfoEquipment();
			((Info as DeviceInfoEquipment)).Tag = equInfo.TagName;
			((Info as DeviceInfoEquipment)).Id = Id;

			// A child inherits IsFake from its parent, so equipment under a fake parent is also
			// fake and is not registered further down.
			if (myParent != null)
			{
				((Info as DeviceInfoEquipment)).ParentIndex = myParent.Info.Index;
				IsFake = myParent.IsFake;
			}

			// A uid of 0 asks the device inventory for a new index of this type; any other value
			// is kept, which lets a rebuilt equipment keep its old index.
			if(equUid == 0)
			{
				Info.Index = CompasMonitoringGlobals.Devices.GetTypedUid(Info.TypePrefix);
			}
			else
			{
				Info.Index = equUid;
			}

			var alreadyExistingEquipment = compasMonitoringGlobals.Devices.GetEquipmentByIndex(myParent, equInfo.TagName, anid);
			// If an equipment with the same parent, tag and id already exists, setup stops here,
			// before the tables, paths, registration and parts are assigned.
			if (alreadyExistingEquipment != null)
			{
				return;
			}

			TableDescription = new CollectionOfElements<ElementDescription>();
			TableAlarm = new CollectionOfElements<ElementAlarm>();
			TableData = new CollectionOfElements<ElementData>();
			TableConfig = new CollectionOfElements<ElementConfig>();
			TableControl = new CollectionOfElements<ElementControl>();

			if (ParentEquipment == null)
			{
				MyLevel = 0;
				ParentPath = string.Empty;
				ParentXPath = string.Empty;
				SNMPRelOid = string.Empty;
			}
			else
			{
				// The paths and SNMP OID are built from the parent's. Under a root with an empty
				// OID, a type OID of 5 and id 2 give "5.2.", and a child of that with type 7 and
				// id 1 gives "5.2.7.1.".
				MyLevel = ParentEquipment.MyLevel + 1;
				ParentPath = ParentEquipment.GetAbolutePath();
				ParentXPath = ParentEquipment.GetAboluteXPath();
				SNMPRelOid = ParentEquipment.SNMPRelOid + StdInfo.SNMPRelOid.ToString(CompasStaticVars.TheCultureInfo) + "." + Id.ToString(CompasStaticVars.TheCultureInfo) + ".";
			}

			TableDataRecords = CompasMonitoringGlobals.ElementDataRecords;

			CompasMonitoringGlobals.StructureNeedRefresh = true;

			if (!IsFake)
			{
				// Only equipment that is not fake is added to the inventory, replacing any entry
				// that is already there.
				CompasMonitoringGlobals.Devices.AddOrReplaceWithRealEquipment(this);
			}

			// The parts collection sees the shared parts only through IsThisPartForMeFilter.
			m_Parts = new PartsCollectionEquipment(CompasMonitoringGlobals.Parts, IsThisPartForMeFilter);
		}

		/// <summary>
		/// The child is added before the refresh and the change notification, so both of them see
		/// the new list.
		/// </summary>
		public void AddSubEquipment(Equipment subequ)
		{
			ListOfSubEquipment.Add(subequ);
			RefreshSubElements(false);
			ExecuteOnSubEquipmentListChanged();
		}

		protected Equipment(Equipment myParent, EquStdInfo equInfo,uint anid, uint equUid)
		{
			// Takes the globals from the parent, so this constructor needs a parent that is not
			// null.
			InitEquipment(myParent.CompasMonitoringGlobals,myParent,equInfo, anid, equUid);
		}

		protected Equipment(CompasGlobals compasMonitoringGlobals, Equipment myParent, EquStdInfo equInfo, uint anid, uint equUid)
		{
			InitEquipment(compasMonitoringGlobals, myParent, equInfo, anid, equUid);
		}
		
		/// <summary>
		/// Returns the existing equipment for this parent, tag and id, or creates one with uid 0 so
		/// that a new index is given.
		/// </summary>
		public static Equipment CreateOrGetEqu(CompasGlobals compasGlobal, Equipment parent, EquStdInfo equInfo, uint anID, uint equUid)
		{
			var prev = parent.CompasMonitoringGlobals.Devices.GetEquipmentByIndex(parent, equInfo.TagName, anID);
				
			if(prev==null)
					prev = EquStdInfo.GetTypedEquipmentOfType(compasGlobal, equInfo.TagName, parent, anID, 0);
			
			return prev;
		}

		public static Equipment CreateOrGetEqu(CompasGlobals compasGlobal, DeviceInfoEquipment die)
		{
			// The parent is looked up by ParentIndex; if it is not in DicoEquipments, the
			// equipment is created with a null parent, and the stored index is reused.
			var prev = compasGlobal.Devices.GetEquipmentByIndex(die.ParentIndex, die.Tag, die.Id);

			if (prev == null)
			{
				Equipment parent = null;
				if (compasGlobal.Devices.DicoEquipments.ContainsKey(die.ParentIndex))
				{
					parent = compasGlobal.Devices.DicoEquipments[die.ParentIndex];
				}

				prev = EquStdInfo.GetTypedEquipmentOfType(compasGlobal, die.Tag, parent, die.Id, die.Index);
			}

			return prev;
		}

		public static Equipment FindEquipmentInDeviceInventory(CompasGlobals compasGlobal, Equipment parent, EquStdInfo equInfo, uint anID, uint equUid)
		{
			// Under a fake parent this returns null without looking anything up.
			if(parent != null && parent.IsFake) 
			{
				return null;
			}

			Equipment prev = compasGlobal.Devices.GetEquipmentByIndex(parent, equInfo.TagName, anID);
			
			// An inventory entry that is not among the parent's children is removed and replaced
			// by a new equipment that takes over the old index. When nothing is found, null is
			// returned.
			if(prev != null && parent != null && !parent.ListOfSubEquipment.Contains(prev))
			{
				compasGlobal.Devices.Remove(prev);
				var newEquipment = EquStdInfo.GetTypedEquipmentOfType(compasGlobal, equInfo.TagName, parent, anID, prev.Info.Index);
				prev = newEquipment;
			}
			
			return prev;
		}

		public void UpdateAlarmTableAndStatus()
		{
			foreach (var someAlarm in TableAlarm)
			{
				try
				{
					// Each alarm is processed in its own try, so an exception is logged and the
					// remaining alarms are still processed before the status update.
					ProcessAlarmState(someAlarm);
				}
				catch(Exception e)
				{
					CompasMonitoringGlobals.Debug.AddToListExceptions(e);
				}
			}
					
			UpdateEquSeverityAndStatus();
		}

		public void UpdateEquSeverityAndStatus()
		{
			// MyDeviceSeverity keeps only this equipment's own severity, while the MyAlarm...
			// values below may be raised by the children.
			MyAlarmSeverityType = Alarms.GetHighestAlarmSeverityType(TableAlarm);
			MyAlarmSeverityLevel = Alarms.GetHighestAlarmSeverityLevel(TableAlarm);
			MyDeviceSeverity = MyAlarmSeverityType;
			MyDeviceSeverityWithoutAcked = GetHighestNotAcknowledgedAlarmSeverityType();
			MyAlarmSeverityTypeWithoutAcked = MyDeviceSeverityWithoutAcked;

			// The children's values are read as they stand, so the children must be updated first
			// for the parent to reflect them. Only children in Alarms status count.
			if(IncludeSeverityOfChilds)
			{
				foreach (var alequ in ListOfSubEquipment)
				{
					if (alequ.Status == SomeEnum.Status.Alarms)
					{
						if (alequ.MyAlarmSeverityType > MyAlarmSeverityType)
						{
							MyAlarmSeverityType = alequ.MyAlarmSeverityType;
						}

						if (alequ.MyAlarmSeverityLevel > MyAlarmSeverityLevel)
						{
							MyAlarmSeverityLevel = alequ.MyAlarmSeverityLevel;
						}

						if (alequ.MyAlarmSeverityTypeWithoutAcked > MyAlarmSeverityTypeWithoutAcked)
						{
							MyAlarmSeverityTypeWithoutAcked = alequ.MyAlarmSeverityTypeWithoutAcked;
						}
					}
				}
			}

			// Absent wins over any alarm; otherwise any severity other than None, including one
			// taken from a child, gives Alarms.
			if (!Present)
			{
				Status = SomeEnum.Status.Absent;
			}
			else
			{
				if (MyAlarmSeverityType != SomeEnum.SeverityType.None)
				{
					Status = SomeEnum.Status.Alarms;
				}
				else
				{
					Status = SomeEnum.Status.Normal;
				}
			}
		}

		/// <summary>
		/// A null dictionary is left as null. Otherwise the reference is replaced with a new
		/// dictionary of the children whose type is T or derives from it, keyed by Id.
		/// </summary>
		public void UpdateDicoOfType<T>(ref Dictionary<uint, T> dicoToUpdate)
		{
			if (dicoToUpdate == null)
			{
				return;
			}

			dicoToUpdate = new Dictionary<uint, T>();
			foreach (var mychild in ListOfSubEquipment)
			{
				try
				{
					var t = typeof(T);
					if (mychild.GetType() == t || mychild.GetType().IsSubclassOf(t))
					{
						// A repeated Id makes Add throw; the catch swallows it, so the first child
						// with that Id is kept.
						dicoToUpdate.Add(mychild.Id, (T)(object)mychild);
					}
				}
				catch(Exception e)
				{
				    GC.KeepAlive(e);
				}
			}
		}

		/// <summary>
		/// Returns the smallest id from 1 upward that is not a key, so keys {1,2,4} give 3 and an
		/// empty dictionary gives 1.
		/// </summary>
		public static uint GetFreeTypedEquipmentIDInCollection<T>(Dictionary<uint, T> dico)
		{
			uint il = 1;
			while (dico.ContainsKey(il))
			{
				il++;
			}

			return il;
		}
	}

}
