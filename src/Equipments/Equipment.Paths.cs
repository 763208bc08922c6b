/*
 * Resolves slash-separated REST paths, dotted short names and "@(...)" expressions to equipment in
 * a parent/child tree, and serves GET and PUT requests on their element tables. It also switches
 * alarms with delay counters, numbers and gathers events, clears events, and builds relay
 * bitmasks. GetValue and SetValue start at the global site and call DecodePath, which descends
 * child by child on tag and id and fills an EquTypeIdTxt; the caller then checks permissions on
 * the resolved equipment and looks up the element by id. Alarm evaluation goes from
 * ProcessAlarmState to SetAlarm or ClearAlarm, and each state change adds an event whose id comes
 * from GetUniqueEventId.
 */
using System;
using System.Collections.Generic;
using System.Text;

using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Helpers;
using System.Xml.XPath;

using SeverityType = ZalmeMex.Elements.SomeEnum.SeverityType;
using EventType = ZalmeMex.Elements.SomeEnum.EventType;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;

namespace ZalmeMex.Equipments
{
	/// <summary>
	/// Base abstract class for all equipments.
	/// </summary>
	public abstract partial class Equipment : IDevice
	{
		/// <summary>
		/// Result holder that DecodePath and DecodeNextId fill in. AnEqu is the resolved equipment.
		/// Atype is the section keyword, or "equipment" while an equipment's own tag and id have
		/// just been consumed. Anid is the element id, or -1 for a "group" path with no id.
		/// TxtAfterid is the segment after the id, or the group name.
		/// </summary>
		public class EquTypeIdTxt
		{
			public Equipment AnEqu;
			public string Atype="";
			public int Anid;
			public string TxtAfterid="";
		}

		public class StringWriterUtf8 : System.IO.StringWriter
		{
			public StringWriterUtf8(StringBuilder sb) : base(sb)
			{
			}
			public StringWriterUtf8()
			{
			}
			/// <summary>
			/// Reports UTF-8 instead of the UTF-16 that StringWriter reports by default, so writers
			/// that read Encoding, such as XmlWriter, declare utf-8 in their output.
			/// </summary>
			public override Encoding Encoding
			{
				get { return Encoding.UTF8; }
			}
		}



		/// <summary>
		/// Keeps aList as the newest-first top maxsize events over this equipment and, recursively,
		/// all sub-equipment. Entries already in the list take part in the ranking. While the list
		/// is short, each event is appended; once full, an event only replaces the last, oldest
		/// entry when it is newer. Example with maxsize 2 and times 5, 9, 7: the list becomes [5],
		/// then [9,5], then 7 &gt; 5 gives [9,7].
		/// </summary>
		public void GetLastEvents(ref List<EquipmentElementEvent> aList, int maxsize)
		{
			// The initial sort makes the list's last element the oldest before the first
			// comparison.
			aList.Sort(
				delegate(EquipmentElementEvent ee1, EquipmentElementEvent ee2)
				{
					return ee2.ElementEvent.Time.CompareTo(ee1.ElementEvent.Time);
				});

			foreach (uint i in TableEvent.ListOfKeys)
			{
				if (aList.Count < maxsize)
				{
					aList.Add(new EquipmentElementEvent(this, TableEvent[i]));
				}
				else
				{
					if (aList[aList.Count - 1].ElementEvent.Time < TableEvent[i].Time)
					{
						aList[aList.Count - 1] = new EquipmentElementEvent(this, TableEvent[i]);
					}
				}

				// The list is sorted again after each insert so that index Count-1 stays the
				// oldest entry for the next comparison.
				aList.Sort(
					delegate(EquipmentElementEvent ee1, EquipmentElementEvent ee2)
					{
						return ee2.ElementEvent.Time.CompareTo(ee1.ElementEvent.Time);
					});
			}

			foreach(Equipment e in ListOfSubEquipment)
			{
				e.GetLastEvents(ref aList, maxsize);
			}
		}

        /// <summary>
        /// The lock on TableEvent covers the clear, the reset of both post flags and, when
        /// saveAfter is true, the site-wide reduce and synchronous save. Any other code that locks
        /// TableEvent waits until the save finishes.
        /// </summary>
        public void ClearMyEvents(bool saveAfter)
        {
            lock (TableEvent)
            {
                TableEvent.Clear();

                // Nothing new is left to post once the table is empty, so both pending-post flags
                // are dropped.
                NewEventsToPostToPrimary = false;
                NewEventsToPostToSecondary = false;
                if (saveAfter)
                {
                    CompasMonitoringGlobals.Site.ReduceEventListToMinAndAddToListToAppendRecursive();
                    CompasMonitoringGlobals.XMLGenerator.ForceEventsSaveSync(true);
                }
            }
        }

		/// <summary>
		/// Passes false so that no per-node save happens during the walk; the caller is expected to
		/// save once afterwards.
		/// </summary>
		public void RecursiveClearEvents()
		{
			this.ClearMyEvents(false);
			for (int index = 0; index < this.ListOfSubEquipment.Count; index++)
			{
				this.ListOfSubEquipment[index].RecursiveClearEvents();
			}
		}

        /// <summary>
        /// Clears the whole subtree first, then marks the flat events file for recreation and
        /// starts one asynchronous save for all of it.
        /// </summary>
        public void ClearMyEventsAndChildEvents()
        {
            RecursiveClearEvents();

            CompasMonitoringGlobals.MustRecreateEventsFlatFile = true;
            CompasMonitoringGlobals.XMLGenerator.ForceEventsSaveAsync();
        }
				
		/// <summary>
		/// Manual set or clear of an alarm.
		/// </summary>
		/// <param name="state">The new state.</param>
		/// <param name="anAlarm">The alarm on which to act.</param>
		public void ForceAlarmState(bool state, ElementAlarm anAlarm)
		{
			// Goes through the same delay counters as ProcessAlarmState. A single call therefore
			// changes IsOn only when the relevant counter has already reached its delay, and
			// otherwise just advances that counter.
			if(state == true)
				SetAlarm(anAlarm);
			else
				ClearAlarm(anAlarm);
		}

		/// <summary>
		/// Switch the state of the alarm following an alarm computation result.
		/// </summary>
		/// <param name="anAlarm">The alarm being computed.</param>
		public void ProcessAlarmState(ElementAlarm anAlarm)
		{
			// With no activation rules the alarm's state and counters are left untouched.
			if (anAlarm.MyActivationRules == null)
				return;

			// For a disabled alarm the rules are not evaluated, because of short-circuiting, and
			// the alarm is driven towards cleared.
			if ((anAlarm.SeverityType != SeverityType.Disabled) &&
				anAlarm.MyActivationRules())
			{
				SetAlarm(anAlarm);
			}
			else
			{
				ClearAlarm(anAlarm);
			}
		}

		/// <summary>
		/// Set an alarm (with counter for delays).
		/// </summary>
		/// <param name="anAlarm">The alarm to activate.</param>
		private void SetAlarm(ElementAlarm anAlarm)
		{
			// The alarm is set only after DelaySet+1 consecutive set calls. For example, with
			// DelaySet 2 the counter goes 0→1 and 1→2 on the first two calls, and the third call
			// sees 2 >= 2 and sets the alarm. A set call on an alarm that is already on changes
			// nothing but the clear counter.
			if (anAlarm.IsOn==false)
			{
				if (anAlarm.DelaySetCounter >= anAlarm.DelaySet)
				{
					anAlarm.DelaySetCounter = 0;

					// switch the flag
					anAlarm.IsOn = true;
					// DateTime(0) marks that the active alarm has no stop time yet.
					anAlarm.StopTime = new DateTime(0);
					anAlarm.StartTime = DateTime.Now;

					// Event
					AddEvent(new ElementEvent(GetUniqueEventId(), anAlarm, EventType.AlarmSet));
				}
				else
					anAlarm.DelaySetCounter++;
			}
			
			// Any set call restarts a pending clear countdown, so only uninterrupted clear calls
			// can switch the alarm off.
			anAlarm.DelayClearCounter = 0;
		}


		/// <summary>
		/// Clear an alarm (with counter for delays).
		/// </summary>
		/// <param name="anAlarm">The alarm to clear.</param>
		private void ClearAlarm(ElementAlarm anAlarm)
		{
			// Mirrors SetAlarm. It needs DelayClear+1 consecutive clear calls while the alarm is
			// on, and the StartTime of the alarm is kept.
			if (anAlarm.IsOn == true)
			{
				if (anAlarm.DelayClearCounter >= anAlarm.DelayClear)
				{
					anAlarm.DelayClearCounter = 0;

					// switch the flag
					anAlarm.IsOn = false;
					anAlarm.StopTime = DateTime.Now;

					// Event
					AddEvent(new ElementEvent(GetUniqueEventId(), anAlarm, EventType.AlarmClear));
				}
				else
					anAlarm.DelayClearCounter++;
			}
			
			// Any clear call restarts a pending set countdown.
			anAlarm.DelaySetCounter = 0;
		}


		/// <summary>
		/// Used to assign a unique id to a new event.
		/// </summary>
		/// <remarks>Assumes that the last event in the collection is also the one with largest Id.</remarks>
		/// <returns>A unique new unused id.</returns>
		public uint GetUniqueEventId()
		{
			// Returns 1 for an empty table; otherwise returns the Id of the element at position
			// Count-1 plus one, for example 8 when that element's Id is 7.
			if (TableEvent.Count == 0)
				return 1;

			return TableEvent[TableEvent.Count-1].Id + 1;
		}



		/// <summary>
		/// Make a vector of bit from relays activated by the alarms on this equipment.
		/// </summary>
		/// <param name="numberOfRelay">The number of relay in the binary output module.</param>
		/// <returns>The vector of bits in the format for the driver.s</returns>
		/// 
		public uint GetRelayVector(uint numberOfRelay)
		{
			uint res = 0;
			foreach (ElementAlarm alarm in TableAlarm)
			{
				if (alarm.IsOn && alarm.RelayNumber>0 && alarm.RelayNumber<=numberOfRelay && alarm.RelayNumber<=32)
				{
					res = res | (uint)(1<<(alarm.RelayNumber-1));
				}
			}
			return res;
		}

		
		/// <summary>
		/// Get the equipment short name in the part path.
		/// </summary>
		public string GetRelShortName()
		{
			// The trailing underscore separates segments when names are concatenated. Shortname
			// "dc" with Id 2 gives "dc2_", which "dc12_" does not start with, so prefix matches in
			// GetSubEquipmentByShort cannot confuse ids 1 and 12.
			return StdInfo.Shortname + this.Id.ToString(CompasStaticVars.TheCultureInfo) + "_";
		}


		/// <summary>
		/// Get the relative path of the equipment compared to its parent.
		/// </summary>
		/// <returns>/[equipment tag name]/[equipment instance id]</returns>
		/// 
		public string GetRelPath()
		{
			// For example, tag "x" and Id 3 give "/x/3".
			return "/" + this.StdInfo.TagName + "/" + this.Id.ToString(CompasStaticVars.TheCultureInfo);
		}

		public string GetRelXPath()
		{
			return "/" + this.StdInfo.TagName + "[@id=" + this.Id.ToString(CompasStaticVars.TheCultureInfo) + "]";
		}

		/// <summary>
		/// Get the absolute path to this equipment.
		/// </summary>
		/// <returns>The complete path to this equipment from sites down.</returns>
		public string GetAbolutePath()
		{
			// ParentPath is prepended as is, so it must not end with a slash for the result to be
			// well formed.
			return ParentPath + GetRelPath();
		}

		/// <summary>
		/// Same concatenation as GetAbolutePath, using ParentXPath and the bracketed id form.
		/// </summary>
		public string GetAboluteXPath()
		{
			return ParentXPath + GetRelXPath();
		}

		/// <summary>
		/// Find the equipment belonging to this one or this one itself using
		/// the part of path contained in a part.
		/// </summary>
		/// <param name="ashort">The part path.</param>
		/// <returns>The equipment it found matching.</returns>
		public Equipment GetSubEquipmentByShort(string ashort)
		{
			// *** Are we the equipment you are looking for ?
			if(ashort == this.GetRelShortName())
				return this;

			// *** if no search and assume we have a child, at least our child name should be matched in path
			// if not, search is not for us/start of string will not match what is seek
			if(ashort.StartsWith(this.GetRelShortName()))
			{
				// *** remove the header part of this final sub equipment path
				ashort = ashort.Remove(0, this.GetRelShortName().Length);

				// *** Look if we have one sub equipment in the path
				for (int index = 0; index < ListOfSubEquipment.Count; index++)
				{
					// The remainder is handed down whole, and the child strips its own name in
					// turn. Example: "es1_dc2_" on an equipment named "es1_" becomes "dc2_", which
					// exactly matches a child named "dc2_". The first matching child wins, and a
					// null from it is not followed by a try of the other children.
					if (ashort.StartsWith(this.ListOfSubEquipment[index].GetRelShortName()))
					{
						return this.ListOfSubEquipment[index].GetSubEquipmentByShort(ashort);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Find an equipment matching a full path, use for in web requests.
		/// </summary>
		/// <param name="path">The full path to the equipment.</param>
		/// <returns>The equipment it found matching.</returns>
		public Equipment GetEquipment(string path)
		{
			// Three forms name this equipment directly: an empty path, "/tag" without an id, and
			// "/tag/id".
			if (path == "" || path == ("/" + this.StdInfo.TagName)||path == GetRelPath())
				return this;

			// When the path starts with this equipment's own segment, that segment is removed and
			// the rest is handed to a child. A child is matched first on its full "/tag/id" and
			// only then on its tag alone; in the tag-only case the child inserts its own id when
			// it recurses.
			if (SomeFunctions.CheckIfPathStartsWith(path, GetRelPath()))
			{
				path = path.Remove(0, GetRelPath().Length);

				for (int index = 0; index < this.ListOfSubEquipment.Count; index++)
				{
					if (SomeFunctions.CheckIfPathStartsWith(path, this.ListOfSubEquipment[index].GetRelPath()))
					{
						return this.ListOfSubEquipment[index].GetEquipment(path);
					}
				}

				for (int i = 0; i < this.ListOfSubEquipment.Count; i++)
				{
					if (path.StartsWith("/" + this.ListOfSubEquipment[i].StdInfo.TagName))
					{
						return this.ListOfSubEquipment[i].GetEquipment(path);
					}
				}
			}

			// A path that starts with this tag but has no matching id gets this Id inserted after
			// the tag and is resolved again. With tag "x" and Id 1, "/x/y" becomes "/x/1/y".
			if(path.StartsWith("/" + this.StdInfo.TagName))
			{
				path = path.Insert(this.StdInfo.TagName.Length + 1, "/" + Id.ToString(CompasStaticVars.TheCultureInfo));
				return GetEquipment(path);
			}

			// Paths that do not start with this equipment's segment are tried directly against the
			// children, first on their full "/tag/id" and then on their tag alone.
			for (int i = 0; i < this.ListOfSubEquipment.Count; i++)
			{
				if (SomeFunctions.CheckIfPathStartsWith(path, this.ListOfSubEquipment[i].GetRelPath()))
				{
					return this.ListOfSubEquipment[i].GetEquipment(path);
				}
			}

			for (int i = 0; i < this.ListOfSubEquipment.Count; i++)
			{
				if (path.StartsWith("/" + this.ListOfSubEquipment[i].StdInfo.TagName))
				{
					return this.ListOfSubEquipment[i].GetEquipment(path);
				}
			}

			return null;
		}


		/// <summary>
		/// Look at security to see if id the user is found in allowed list.
		/// </summary>
		/// <param name="id">The id in list (0 for backdoor).</param>
		/// <returns>True if allowed.</returns>
		public bool IsReadAllowed(int id)
		{
			// Id 0 is accepted before the parent-delegation check, so it is allowed at every
			// level.
			if (id == 0)
				return true;

			// With SeeParentForSecurity set, the decision is taken from the nearest ancestor that
			// has its own list.
			if (this.SeeParentForSecurity)
				return ParentEquipment.IsReadAllowed(id);

			// Ids 1 to 5 map to indexes 0 to 4; for example, id 3 reads AllowedReadUsers[2].
			// Negative ids and ids of 6 or more are denied.
			return ((id > 0) && (id < 6) && AllowedReadUsers[id - 1]);
		}

		/// <summary>
		/// Look at security to see if id the user is found in allowed list.
		/// </summary>
		/// <param name="id">The id in list (0 for backdoor).</param>
		/// <returns>True if allowed.</returns>
		public bool IsWriteAllowed(int id)
		{
			// Same rules as IsReadAllowed, applied to AllowedWriteUsers.
			if (id == 0)
				return true;

			if (this.SeeParentForSecurity)
				return ParentEquipment.IsWriteAllowed(id);

			return (id > 0) && (id < 6) && AllowedWriteUsers[id - 1];
		}


		public ElementData GetElementDataRecord(string path)
		{
			if (!SomeFunctions.CheckIfPathStartsWith(path, GetRelPath()))
				return null;

			// The path is made relative by removing this equipment's "/tag/id" prefix. An empty
			// remainder means the path names the equipment itself, not a record.
			string subPath = path.Substring(GetRelPath().Length);
			if (subPath == "")
				return null;

			if (subPath.StartsWith("/data_record_table"))
			{
				// Takes the id segment up to the next slash. For example,
				// "/data_record_table/7/value" gives "7", which is looked up in TableData.
				string idText = subPath.Substring("/data_record_table/".Length);
				if (idText.IndexOf('/') != -1)
					idText = idText.Substring(0, idText.IndexOf('/'));

				// A non-numeric id makes uint.Parse throw; the exception is logged and the method
				// returns null.
				try
				{
					return TableData.GetByKeyNullIfNotFound(uint.Parse(idText));
				}
				catch (Exception ex)
				{
					CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
					return null;
				}
			}

			// Otherwise the relative path is passed to the first child whose "/tag/id" it starts
			// with, and that child strips its own prefix in turn.
			for (int index = 0; index < this.ListOfSubEquipment.Count; index++)
			{
				if (SomeFunctions.CheckIfPathStartsWith(subPath, this.ListOfSubEquipment[index].GetRelPath()))
				{
					return this.ListOfSubEquipment[index].GetElementDataRecord(subPath);
				}
			}
			return null;
		}

		public bool DecodeNextId(ref string[] patharray, ref EquTypeIdTxt anEquTypeIdTxt)
		{
			// patharray[0] is the section keyword, already consumed by DecodePath; the id, or a
			// section-specific marker, starts at index 1.
			if (patharray.Length <= 1)
				return false;

			uint id = 0;
			int index = 1;

			// "groups" takes no id: Anid becomes 0 and the keyword itself is kept as the trailing
			// text.
			if (patharray[1] == "groups")
			{
				anEquTypeIdTxt.Anid = 0;
				anEquTypeIdTxt.TxtAfterid = patharray[1];
				return true;
			}
			else if (patharray[1] == "description" ||
					patharray[1] == "event"	||
					patharray[1] == "alarm"	||
					patharray[1] == "data" ||
					patharray[1] == "config" ||
					patharray[1] == "control" ||
					patharray[1] == "summary" ||
					patharray[1] == "advanced" ||
					patharray[1] == "home" ||
					patharray[1] == "files")
			{
				// A repeated section word shifts the id one place. Example:
				// ["data","data","7","value"] gives Anid 7 and TxtAfterid "value".
				index = 2;
			}
			else if (patharray[1] == "group")
			{
				// For "group", the next segment is the group name and the id follows it. When the
				// id is missing or empty, Anid is -1 and the group name stays in TxtAfterid.
				var lenFull = patharray.GetLength(0);
				anEquTypeIdTxt.TxtAfterid = patharray[2];
				index = 3;
				if (index > (lenFull -1) || patharray[index] != null && patharray[index] == "")
				{
					anEquTypeIdTxt.Anid = -1;
					return true;
				}
			}

			// Example: ["alarm","4","state"] gives Anid 4 and TxtAfterid "state". For "group"
			// paths the group name is replaced by the segment after the id when one exists. A
			// non-numeric id, or one outside the 0 to 100000 bounds, gives false.
			if (SomeFunctions.TryParseAndWriteUInt(patharray[index], ref id, 0, 100000) == true)
			{
				anEquTypeIdTxt.Anid = (int)id;
				if (patharray.Length > (index + 1))
					anEquTypeIdTxt.TxtAfterid = patharray[index + 1];
				return true;
			}
			else
			{
				return false;
			}

		}

		public bool DecodePath(string[] patharray, EquTypeIdTxt anEquTypeIdTxt)
		{
			if (patharray.Length <= 0)
				return false;

			// Splitting "/a/b" on '/' produces a leading empty segment; empty segments are dropped
			// one at a time before any keyword is matched.
			if (patharray[0] == "")
			{
				var tmp = new string[patharray.Length - 1];
				Array.Copy(patharray, 1, tmp, 0, tmp.Length);
				return DecodePath(tmp, anEquTypeIdTxt);
			}
			else
			{
				// Each section keyword, with or without the "_table" suffix, binds the current
				// equipment and parses an id. "status", "home" and the two severity keywords take
				// no id and succeed at once.
				if (patharray[0] == "description_table" ||
					patharray[0] == "description")
				{
					anEquTypeIdTxt.Atype = "description";
					anEquTypeIdTxt.AnEqu = this;
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "alarm_table" ||
						patharray[0] == "alarm")
				{
					anEquTypeIdTxt.Atype = "alarm";
					anEquTypeIdTxt.AnEqu = this;
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "data_table" ||
						patharray[0] == "data")
				{
					anEquTypeIdTxt.Atype = "data";
					anEquTypeIdTxt.AnEqu = this;
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "data_record_table" ||
						patharray[0] == "data_record")
				{
					anEquTypeIdTxt.Atype = "data_record";
					anEquTypeIdTxt.AnEqu = this;
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "config_table" ||
						patharray[0] == "config")
				{
					anEquTypeIdTxt.Atype = "config";
					anEquTypeIdTxt.AnEqu = this;
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "event_table" ||
						patharray[0] == "event")
				{
					anEquTypeIdTxt.Atype = "event";
					anEquTypeIdTxt.AnEqu = this;
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "control_table" ||
						patharray[0] == "control")
				{
					anEquTypeIdTxt.Atype = "control";
					anEquTypeIdTxt.AnEqu = this;
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "status")
				{
					anEquTypeIdTxt.AnEqu = this;
					anEquTypeIdTxt.Atype = "status";
					return true;
				}
				else if (patharray[0] == "summary_table" ||
						patharray[0] == "summary")
				{
					anEquTypeIdTxt.AnEqu = this;
					anEquTypeIdTxt.Atype = "summary";
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "files_table" ||
						patharray[0] == "files")
				{
					anEquTypeIdTxt.AnEqu = this;
					anEquTypeIdTxt.Atype = "files";
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "advanced_table" ||
						patharray[0] == "advanced")
				{
					anEquTypeIdTxt.AnEqu = this;
					anEquTypeIdTxt.Atype = "advanced";
					return DecodeNextId(ref patharray, ref anEquTypeIdTxt);
				}
				else if (patharray[0] == "home_table" ||
							patharray[0] == "home")
				{
					anEquTypeIdTxt.AnEqu = this;
					anEquTypeIdTxt.Atype = "home";
					return true;
				}
				else if (patharray[0] == "severity_type")
				{
					anEquTypeIdTxt.AnEqu = this;
					anEquTypeIdTxt.Atype = "severity_type";
					return true;
				}
				else if (patharray[0] == "severity_level")
				{
					anEquTypeIdTxt.AnEqu = this;
					anEquTypeIdTxt.Atype = "severity_level";
					return true;
				}
				else
				{
					// The "equipment" check stops this equipment's tag from being matched twice in
					// a row, so after its own "tag/id" pair a repeated tag is looked for among the
					// children. Example: ["A","1","B","2","data","5","value"] on an equipment with
					// tag A and Id 1 continues with ["B","2","data","5","value"] on the child
					// tagged B whose Id is 2.
					if (patharray[0] == this.StdInfo.TagName && anEquTypeIdTxt.Atype != "equipment")
					{
						if (patharray.Length > 1)
						{
							uint id = 0;

							if (SomeFunctions.TryParseAndWriteUInt(patharray[1], ref id, 0, uint.MaxValue) == true)
							{
								// A numeric segment that is not this Id gives false, so the
								// caller's loop moves on to the next sibling with the same tag.
								if (this.Id == id)
								{
									var tmp = new string[patharray.Length - 2];
									Array.Copy(patharray, 2, tmp, 0, tmp.Length);
									anEquTypeIdTxt.Atype = "equipment";
									return DecodePath(tmp, anEquTypeIdTxt);
								}
								else
								{
									return false;
								}
							}
							// A non-numeric segment after the tag means the id was left out. The
							// remainder is decoded on this equipment first, then on each child
							// whose tag equals its first segment.
							var tml = new string[patharray.Length - 1];
							Array.Copy(patharray, 1, tml, 0, tml.Length);

							if (DecodePath(tml, anEquTypeIdTxt) == true)
							{
								return true;
							}
							for (int x = 0; x < this.ListOfSubEquipment.Count; x++)
							{
								if (this.ListOfSubEquipment[x].StdInfo.TagName == tml[0])
								{
									if (this.ListOfSubEquipment[x].DecodePath(tml, anEquTypeIdTxt) == true)
									{
										return true;
									}
								}
							}
							return false;
						}
						else
						{
							return false;
						}
					}
					else
					{
						// The marker is reset so that the child can match its own tag. Children
						// are tried in order and the first successful decode wins.
						anEquTypeIdTxt.Atype = "";
						for (int x = 0; x < this.ListOfSubEquipment.Count; x++)
						{
							if (this.ListOfSubEquipment[x].StdInfo.TagName == patharray[0])
							{
								if (this.ListOfSubEquipment[x].DecodePath(patharray, anEquTypeIdTxt) == true)
								{
									return true;
								}
							}
						}
						return false;
					}
				}
			}
		}

		
		/// <summary>
		/// Web Rest GET request for xml and html.
		/// </summary>
		/// <param name="path">The url minus the regular path and the query.</param>
		/// <param name="value">The returned data in xml or html.</param>
		/// <returns>Http code.</returns>
		public SetValueCode GetValue(string path, ref string value, int authId)
		{

            try
            {
                EquTypeIdTxt anEquTypeIdTxt = new EquTypeIdTxt();
                // The path is URL-decoded before splitting, so an encoded "%2F" becomes a
                // separator.
                path = System.Web.HttpUtility.UrlDecode(path);

                // Decoding always starts at the site root, whatever equipment this method is
                // called on. Only AnEqu is checked afterwards; the boolean result is not used.
                CompasMonitoringGlobals.Site.DecodePath(path.Split('/'), anEquTypeIdTxt);

                if (anEquTypeIdTxt.AnEqu == null)
                    return SetValueCode.NotFound;

                if (!anEquTypeIdTxt.AnEqu.IsReadAllowed(authId))
                    return SetValueCode.AccessDenied;

                switch (anEquTypeIdTxt.Atype)
                {
                    case "description":
                        // Anid is cast to uint, so the -1 of a "group" path becomes 4294967295 and
                        // is looked up as such.
                        ElementDescription ed = anEquTypeIdTxt.AnEqu.TableDescription.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (ed != null)
                            return ed.RestGet(anEquTypeIdTxt.TxtAfterid, ref value,CompasMonitoringGlobals.MyLicense);
                        break;
                    case "alarm":
                        ElementAlarm ea = anEquTypeIdTxt.AnEqu.TableAlarm.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (ea != null)
                            return ea.RestGet(anEquTypeIdTxt.TxtAfterid, ref value);
                        break;
                    case "data":
                        ElementData da = anEquTypeIdTxt.AnEqu.TableData.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (da != null)
                            return da.RestGet(anEquTypeIdTxt.TxtAfterid, ref value,CompasMonitoringGlobals.MyLicense);
                        break;
                    // A data_record path uses the data element's id and succeeds only when that
                    // element has a record attached.
                    case "data_record":
                        ElementData d = anEquTypeIdTxt.AnEqu.TableData.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if ((d != null) && (d.TheElementDataRecord != null))
                            return d.TheElementDataRecord.RestGet(anEquTypeIdTxt.TxtAfterid, ref value);
                        break;
                    case "config":
                        ElementConfig fc = anEquTypeIdTxt.AnEqu.TableConfig.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (fc != null)
                            return fc.RestGet(anEquTypeIdTxt.TxtAfterid, ref value);
                        break;
                    case "control":
                        ElementControl ec = anEquTypeIdTxt.AnEqu.TableControl.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (ec != null)
                            return ec.RestGet(anEquTypeIdTxt.TxtAfterid, ref value,CompasMonitoringGlobals.MyLicense);
                        break;
                    // Sections such as status and the severity values read from the equipment
                    // itself, not from an element table; sections that have no case here return
                    // NotFound.
                    case "status":
                        value = SomeEnum.StatusToString(anEquTypeIdTxt.AnEqu.Status);
                        return SetValueCode.Ok;
                    case "severity_type":
                        value = SomeEnum.SeverityTypeToString(anEquTypeIdTxt.AnEqu.MyAlarmSeverityType);
                        return SetValueCode.Ok;
                    case "severity_level":
                        value = ((int)anEquTypeIdTxt.AnEqu.MyAlarmSeverityLevel).ToString(CompasStaticVars.TheCultureInfo);
                        return SetValueCode.Ok;
                }
                return SetValueCode.NotFound;
            }
            catch (Exception ex)
            {
				// Any exception during decoding or lookup is logged and reported as NotFound, not
				// as an error code.
				CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
				return SetValueCode.NotFound;
            }
		}




		/// <summary>
		/// Web Rest PUT request, send data to a machine and get back a status.
		/// </summary>
		/// <param name="path">The url minus the regular path and the query.</param>
		/// <param name="value">The data sent.</param>
		/// <returns>HTTP code.</returns>
		public SetValueCode SetValue(string path, string value, int authId)
		{
            try
            {
                EquTypeIdTxt anEquTypeIdTxt = new EquTypeIdTxt();
                // Resolution is the same as in GetValue, except that write permission is checked.
                // Status, severity, data_record and the other read-only sections fall through to
                // NotFound.
                path = System.Web.HttpUtility.UrlDecode(path);

                CompasMonitoringGlobals.Site.DecodePath(path.Split('/'), anEquTypeIdTxt);
                if (anEquTypeIdTxt.AnEqu == null)
                    return SetValueCode.NotFound;

                if (!anEquTypeIdTxt.AnEqu.IsWriteAllowed(authId))
                    return SetValueCode.AccessDenied;

                switch (anEquTypeIdTxt.Atype)
                {
                    case "description":
                        ElementDescription ed = anEquTypeIdTxt.AnEqu.TableDescription.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (ed != null)
                            return ed.RestPut(anEquTypeIdTxt.TxtAfterid, value,anEquTypeIdTxt.AnEqu);
                        break;
                    case "alarm":
                        // Unlike the other RestPut calls, the alarm one is not given the owning
                        // equipment.
                        ElementAlarm ea = anEquTypeIdTxt.AnEqu.TableAlarm.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (ea != null)
                            return ea.RestPut(anEquTypeIdTxt.TxtAfterid,value);
                        break;
                    case "data":
                        ElementData da = anEquTypeIdTxt.AnEqu.TableData.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (da != null)
                            return da.RestPut(anEquTypeIdTxt.TxtAfterid,value,anEquTypeIdTxt.AnEqu);
                        break;
                    case "config":
                        ElementConfig fc = anEquTypeIdTxt.AnEqu.TableConfig.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (fc != null)
                            return fc.RestPut(anEquTypeIdTxt.TxtAfterid,value,anEquTypeIdTxt.AnEqu);
                        break;
                    case "control":
                        ElementControl ec = anEquTypeIdTxt.AnEqu.TableControl.GetByKeyNullIfNotFound((uint)anEquTypeIdTxt.Anid);
                        if (ec != null)
                            return ec.RestPut(anEquTypeIdTxt.TxtAfterid,value,anEquTypeIdTxt.AnEqu);
                        break;
                }
            }
            catch (Exception ex)
            {
				CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
				return SetValueCode.NotFound;
            }
			return SetValueCode.NotFound;
		}


		/// <summary>
		/// The input must be non-empty, since Substring(0, 1) throws on an empty string; only the
		/// first character changes case.
		/// </summary>
		private string TurnFirstToUpper(string input)
		{
			var firstLetter = input.Substring(0, 1);

			return firstLetter.ToUpper() + input.Remove(0, 1);
		}

		private string TurnFirstToLower(string input)
		{
			var firstLetter = input.Substring(0, 1);

			return firstLetter.ToLower() + input.Remove(0, 1);
		}

		/// <summary>
		/// Returns the day timestamps of whichever data record has the longest day array, so that
		/// it can serve as the common time axis. Example: lengths 3, 5, 5 pick the first record of
		/// length 5, because only a strictly longer array replaces the current choice. Returns null
		/// when no data element has a record.
		/// </summary>
		private DateTime[] GetCompleteDateTimeArrayDay()
		{
			ElementDataRecord temp = null;
			int len = 0;
			for (int i = 0; i < TableData.Count; i++)
			{
				if (TableData[i].TheElementDataRecord != null)
				{
					if (temp == null)
					{
						temp = TableData[i].TheElementDataRecord;
						len = temp.GetArrayDateTimeDaysLength();
					}

					if (TableData[i].TheElementDataRecord.GetArrayDateTimeDaysLength() > len)
					{
						temp = TableData[i].TheElementDataRecord;
						len = temp.GetArrayDateTimeDaysLength();
					}
				}
			}

			if (temp == null)
				return null;
			return temp.GetArrayDateTimeDays();
		}

		/// <summary>
		/// Same selection as the day version, applied to the hour arrays.
		/// </summary>
		private DateTime[] GetCompleteDateTimeArrayHour()
		{
			ElementDataRecord temp = null;
			int len = 0;
			for (int i = 0; i < TableData.Count; i++)
			{
				if (TableData[i].TheElementDataRecord != null)
				{
					if (temp == null)
					{
						temp = TableData[i].TheElementDataRecord;
						len = temp.GetArrayDateTimeHoursLength();
					}

					if (TableData[i].TheElementDataRecord.GetArrayDateTimeHoursLength() > len)
					{
						temp = TableData[i].TheElementDataRecord;
						len = temp.GetArrayDateTimeHoursLength();
					}
				}
			}
			if (temp == null)
				return null;
			return temp.GetArrayDateTimeHours();
		}

		/// <summary>
		/// Same selection as the day version, applied to the minute arrays.
		/// </summary>
		private DateTime[] GetCompleteDateTimeArrayMinute()
		{
			ElementDataRecord temp = null;
			int len = 0;
			for (int i = 0; i < TableData.Count; i++)
			{
				if (TableData[i].TheElementDataRecord != null)
				{
					if (temp == null)
					{
						temp = TableData[i].TheElementDataRecord;
						len = temp.GetArrayDateTimeMinutesLength();
					}

					if (TableData[i].TheElementDataRecord.GetArrayDateTimeMinutesLength() > len)
					{
						temp = TableData[i].TheElementDataRecord;
						len = temp.GetArrayDateTimeMinutesLength();
					}
				}
			}
			if (temp == null)
				return null;
			return temp.GetArrayDateTimeMinutes();
		}


		/// <summary>
		/// Resolves a control reference. "@(dc2_control4)" is unwrapped to "dc2_control4"; the text
		/// before "control" selects the equipment and the digits after it give the id, with bounds
		/// 1 and 5000.
		/// </summary>
		public ElementControl GetElementControlFromEvalExpression(string key)
		{
			uint id = 0;
			ElementControl ret = null;

			// Substring(2, Length - 3) removes the two-character "@(" and the closing ")".
			if (key.StartsWith("@(") && key.EndsWith(")"))
				key = key.Substring(2, key.Length - 1 - 2);

			try
			{
				int controlIndex = key.IndexOf("control");

				if (controlIndex != -1)
				{
					string shortPath = "";
					if (controlIndex != -1)
					{
						shortPath = key.Substring(0, controlIndex);
					}

					Equipment anEqu = null;
					// An empty prefix, as in "control12", means this equipment.
					if (shortPath == "")
					{
						anEqu = this;
					}
					else if (shortPath.StartsWith("dc"))
					{
						// A "dc" prefix is searched under EnergySystem1, with "es1_" in front to
						// match that equipment's own short name.
						anEqu = CompasMonitoringGlobals.Site.EnergySystem1.GetSubEquipmentByShort("es1_" + shortPath);
					}
					else if (shortPath.StartsWith("sa"))
					{
						// An "sa" prefix is searched from the site, with "s", the site Id and "_"
						// in front. Any other prefix leaves anEqu null, and null is returned.
						anEqu = CompasMonitoringGlobals.Site.GetSubEquipmentByShort("s" + CompasMonitoringGlobals.Site.Id.ToString(CompasStaticVars.TheCultureInfo) + "_" + shortPath);
					}

					if ((controlIndex != -1) &&
						(SomeFunctions.TryParseAndWriteUInt(key.Substring(controlIndex + "control".Length), ref id, 1, 5000) == true)
						&& anEqu != null)
					{
						ret = anEqu.TableControl.GetByKeyNullIfNotFound(id);
					}
				}
				return ret;
			}
			catch (Exception)
			{
				return null;
			}
		}


		/// <summary>
		/// Same resolution as GetElementControlFromEvalExpression, keyed on the first occurrence of
		/// "data" and looking up TableData.
		/// </summary>
		public ElementData GetElementDataFromEvalExpression(string key)
		{
			uint id = 0;
			ElementData ret = null;

			if (key.StartsWith("@(") && key.EndsWith(")"))
				key = key.Substring(2, key.Length - 1 - 2);
			
			try
			{
				int dataIndex = key.IndexOf("data");

				if (dataIndex != -1)
				{
					string shortPath = "";
					if (dataIndex != -1)
					{
						shortPath = key.Substring(0, dataIndex);
					}

					Equipment anEqu = null;
					if (shortPath == "")
					{
						anEqu = this;
					}
					else if (shortPath.StartsWith("dc"))
					{
						anEqu = CompasMonitoringGlobals.Site.EnergySystem1.GetSubEquipmentByShort("es1_" + shortPath);
					}
					else if (shortPath.StartsWith("sa"))
					{
						anEqu = CompasMonitoringGlobals.Site.GetSubEquipmentByShort("s" + CompasMonitoringGlobals.Site.Id.ToString(CompasStaticVars.TheCultureInfo) + "_" + shortPath);
					}

					if (anEqu != null && dataIndex != -1 && SomeFunctions.TryParseAndWriteUInt(key.Substring(dataIndex + "data".Length), ref id, 1, 5000) == true)
					{
						ret = anEqu.TableData.GetByKeyNullIfNotFound(id);
					}
				}
				return ret;
			}
			catch (Exception)
			{
				return null;
			}
		}


		/// <summary>
		/// Automatically create the tables used by a sub-equement in another equipment.
		/// </summary>
		/// <param name="equipment">The equipment on which the needed tables are created.</param>
		public void AutoCreateEquipmentTables(Equipment equipment)
		{
		}


		// ********************
		// ** Drivers and libs common helpers.

		#region For the driver library
		public Equipment EquipmentSimpleLink
		{
			// Returns ParentEquipment, which is null at the root.
			get
			{
				if (this.ParentEquipment != null)
					return this.ParentEquipment;
				else
					return null;
			}

			// The assigned value is not stored; the setter only keeps Info reachable.
			set 
			{
				GC.KeepAlive(Info);
			}
		}


		public bool IsAvailable
		{
			get { return true; }
		}

		public bool EqualTo(IDevice idev)
		{
			return false;
		}

		public Parts.PartsCollectionEquipment Parts
		{
			get { return m_Parts; }
		}

		public Parts.PartElementsRange CustomPartElementsIdRange
		{
			get { return m_CustomPartElementsIdRange; }
		}

		/// <summary>
		/// This filter has a side effect. A part whose ParentIndex equals this equipment's
		/// Info.Index has its elements added here within CustomPartElementsIdRange before true is
		/// returned. Calling it twice on the same part adds them twice.
		/// </summary>
		private bool IsThisPartForMeFilter(Parts.Part part)
		{
			if (part.ParentIndex == Info.Index)
			{
				part.AddElementsToEquipment(this, CustomPartElementsIdRange);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Searches direct children only, without recursion, and returns the first with a matching
		/// Id, or null.
		/// </summary>
		public Equipment FindSubEquipmentWithId(uint id)
		{
			foreach (Equipment eq in ListOfSubEquipment)
				if (eq.Id == id)
					return eq;
			return null;
		}

		#endregion



	}
}
