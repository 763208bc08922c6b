/*
 * Serializes one equipment level, and through recursion its sub-equipment, in several forms. It
 * writes and reads XML node trees filtered by path and table flags, and applies events and data
 * records read from XML to the tables. It builds CSV exports of recorded data, either as text or
 * appended to a file under the flash records directory. It also prints fixed-width telnet listings
 * and builds tree, alarm and event views for a web page. The XML writer and reader walk
 * ListOfSubEquipment and match children by relative path, tag name and id. The CSV writers take
 * one array per data element that has a record and line the arrays up on their newest values.
 */
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Telnet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Equipments
{
    using CStr = ZalmeMex.Strings.CStr;
	/// <summary>
	/// This Class is used for every recursive level on the polling structure of any given Compas system(from the core equipment downwards).
	/// 
	/// Each equipment level contains:
	/// - A standard info object that provides a small set of basic information
	/// - A list of sub-equipment as children of the current level
	/// - An instance for each type of information on the equipment(CollectionOfElements<T>):
	///		TableDescription to provides basic information on the equipment
	///		TableAlarm for every alarms flagged by the system handling the equipment
	///		TableData for descriptor of every piece of data of the equipment
	///		TableEvent that should contain a list of every event raised by the equipment
	///		TableConfig for every equipment related configurable options
	///		TableControl for specifics control actions that can be taken on the equipment
	/// 
	/// This Class provides a large set of methods used to exploit data in every part of Compas.
	/// </summary>
	public abstract partial class Equipment : IDevice
	{
		/// <summary>
		/// Writes this equipment's XML element when the path selects it; otherwise it routes the
		/// request down to the child the path names. Level sets how many generations below the
		/// selected node are written. Level 0 writes only this node, and level 1 adds its children
		/// but not their children. writeEndElement only decides whether a level-0 node is closed,
		/// so a caller can leave that element open and add more content. Nodes written by the
		/// recursion at 167 are always closed.
		/// </summary>
		public void XmlWriterAddNodeInfo(
			string path,
			XmlTextWriter	xmlWriter,
			int	level,
			bool getDescription,
			bool getAlarm,
			bool getEvent,
			bool getData,
			bool getDataRecord,
			bool getConfig,
			bool getControl,
			bool getUnactiveAlarm,
			int getOnlyEventToPost,
			int theAuthid,
			bool help,
			bool fix,
			bool getLicInfo,
			bool writeEndElement,
			ElementDataRecord.RecordResolutionsToGet resolutions)
		{
			int a, l, k;

			// The node is selected by an empty path, by "/" plus its own tag name, or by its exact
			// relative path.
			if (path == "" || path == "/" + StdInfo.TagName || path == GetRelPath())
			{
				xmlWriter.WriteStartElement(StdInfo.TagName);

				xmlWriter.WriteStartAttribute("id");
				xmlWriter.WriteString(Id.ToString(CompasStaticVars.TheCultureInfo));
				xmlWriter.WriteEndAttribute();

				xmlWriter.WriteStartAttribute("status");
				xmlWriter.WriteString(SomeEnum.StatusToString(Status));
				xmlWriter.WriteEndAttribute();

				// Severity attributes appear only for a non-normal status, so a consumer can treat
				// their absence as Normal.
				if (Status != SomeEnum.Status.Normal)
				{
					xmlWriter.WriteStartAttribute("severity_type");
					xmlWriter.WriteString(SomeEnum.SeverityTypeToString(MyAlarmSeverityType));
					xmlWriter.WriteEndAttribute();

					xmlWriter.WriteStartAttribute("severity_level");
					xmlWriter.WriteString(MyAlarmSeverityLevel.ToString(CompasStaticVars.TheCultureInfo));
					xmlWriter.WriteEndAttribute();
				}

				// Only the "site" element carries a local timestamp, in sortable "s" format, for
				// example 2000-01-31T13:05:09.
				if (StdInfo.TagName == "site")
				{
					xmlWriter.WriteStartAttribute("datetime");
					xmlWriter.WriteString(DateTime.Now.ToString("s"));
					xmlWriter.WriteEndAttribute();
				}

				// The identity attributes above are written whatever the authorisation; only the
				// tables below depend on read permission.
				if (IsReadAllowed(theAuthid) == true)
				{
					// getOnlyEventToPost 0 applies no filter. A value of 1 writes tables only when
					// NewEventsToPostToPrimary is set, and 2 only when NewEventsToPostToSecondary
					// is set. Any other value writes no tables at all.
					if (getOnlyEventToPost == 0 || (getOnlyEventToPost == 1 && NewEventsToPostToPrimary == true) || (getOnlyEventToPost == 2 && NewEventsToPostToSecondary == true))
					{
						if (TableDescription != null)
						{
							if (getDescription == true)
							{
								//.....writing equipment table description
								AddXmlDescriptionTable(xmlWriter, help, getLicInfo);
							}
						}

						if (TableAlarm != null)
						{
							if (getAlarm == true)
							{
								//.....writing equipment table alarm
								AddXmlAlarmTable(xmlWriter, getUnactiveAlarm, help, fix);
							}
						}

						if (TableEvent != null)
						{
							if (getEvent == true)
							{
								//.....writing equipment table event
								AddXmlEventTable(xmlWriter, getOnlyEventToPost);
							}
						}

						if (TableData != null)
						{
							if (getData == true)
							{
								//.....writing equipment table data
								AddXmlDataTable(xmlWriter, help, getLicInfo);
							}
						}

						// Data records hang off the data elements, so this table is also guarded
						// by TableData rather than a table of its own.
						if (TableData != null)
						{
							if (getDataRecord == true)
							{
								//.....writing equipment table data Record
								AddXmlDataRecordTable(xmlWriter, resolutions);
							}
						}

						if (TableConfig != null)
						{
							if (getConfig == true)
							{
								//.....writing equipment table configuration
								AddXmlConfigTable(xmlWriter, help, getLicInfo);
							}
						}

						if (TableControl != null)
						{
							if (getControl == true)
							{
								//.....writing equipment table control
								AddXmlControlTable(xmlWriter, help, getLicInfo);
							}
						}
					}
				}

				// The recursion ends here. Children are written with level - 1, so the depth
				// counts down until it drops below 1.
				if (level < 1)
				{
					if (writeEndElement == true)
					{
						xmlWriter.WriteEndElement();
					}
					return;

				}

				for (a = 0; a < ListOfSubEquipment.Count; a++)
				{
					// The lock is taken around each child's write in turn, not across the whole
					// loop.
					lock (ListOfSubEquipment)
					{
						ListOfSubEquipment[a].XmlWriterAddNodeInfo("", 
							xmlWriter, 
							level - 1, 
							getDescription, 
							getAlarm, getEvent, 
							getData, 
							getDataRecord, 
							getConfig, 
							getControl, 
							getUnactiveAlarm, 
							getOnlyEventToPost,
							theAuthid,
							help,
							fix,
							getLicInfo,
							true,
							resolutions);
					}
				}

				xmlWriter.WriteEndElement();
			}
			else
			{
				// Strips this node's relative path and hands the remainder to the first child that
				// matches. A child is first matched by its relative path, then by "/" plus its tag
				// name. The first match wins and returns.
				if(path.StartsWith(GetRelPath()))
				{
					path = path.Remove(0, GetRelPath().Length);

					for (l = 0; l < ListOfSubEquipment.Count; l++)
					{
						if(SomeFunctions.CheckIfPathStartsWith(path, ListOfSubEquipment[l].GetRelPath()))
						{
							ListOfSubEquipment[l].XmlWriterAddNodeInfo(
								path,
								xmlWriter,
								level,
								getDescription,
								getAlarm,
								getEvent,
								getData,
								getDataRecord,
								getConfig,
								getControl,
								getUnactiveAlarm,
								getOnlyEventToPost,
								theAuthid,
								help,
								fix,
								getLicInfo,
								writeEndElement,
								resolutions);
							return;
						}
					}
					for (k = 0; k < ListOfSubEquipment.Count; k++)
					{
						// A tag-only match passes the path on unchanged; the child then qualifies
						// it with its own id at 253.
						if (path.StartsWith("/" + ListOfSubEquipment[k].StdInfo.TagName))
						{
							ListOfSubEquipment[k].XmlWriterAddNodeInfo(
								path,
								xmlWriter,
								level,
								getDescription,
								getAlarm,
								getEvent,
								getData,
								getDataRecord,
								getConfig,
								getControl,
								getUnactiveAlarm,
								getOnlyEventToPost,
								theAuthid,
								help,
								fix,
								getLicInfo,
								writeEndElement,
								resolutions);
							return;
						}
					}
				}

				// A path naming this node by tag but not by id gets the id inserted after the tag,
				// then the method runs again. For example, with tag "rack" and Id 3, "/rack/slot"
				// becomes "/rack/3/slot".
				if(path.StartsWith("/" + StdInfo.TagName))
				{
					// Add the id in this.StdInfo.TagName
					path = path.Insert(StdInfo.TagName.Length + 1, "/" + Id.ToString(CompasStaticVars.TheCultureInfo));
					XmlWriterAddNodeInfo(
						path,
						xmlWriter,
						level,
						getDescription,
						getAlarm,
						getEvent,
						getData,
						getDataRecord,
						getConfig,
						getControl,
						getUnactiveAlarm,
						getOnlyEventToPost,
						theAuthid,
						help,
						fix,
						getLicInfo,
						writeEndElement,
						resolutions);
				}
				else
				{
					// A path that matches nothing here falls back to writing this node as if it
					// had been selected.
					XmlWriterAddNodeInfo("",
						xmlWriter,
						level,
						getDescription,
						getAlarm,
						getEvent,
						getData,
						getDataRecord,
						getConfig,
						getControl,
						getUnactiveAlarm,
						getOnlyEventToPost,
						theAuthid,
						help,
						fix,
						getLicInfo,
						writeEndElement,
						resolutions);
				}
			}
		}


		///////////////////////////////////////////////////////////////////////////////
		//
		// SetFromXMLReaderEquipmentLoop
		// 
		///////////////////////////////////////////////////////////////////////////////
		public void SetFromXMLReaderEquipmentLoop(XmlReader xmlReader, bool events, bool dataRecord, bool recursive, int theAuthid, bool logchangesallowed)
		{
			// Expects the reader to be on this equipment's start element, and consumes content
			// until that element's end tag. Among the direct children, event_table adds events and
			// data_record_table loads records. Any other element not ending in "_table" is treated
			// as sub-equipment and matched by tag and id.
			string equName;
			int equDepth;
			int i;

			equName = xmlReader.Name;
			// Direct children of this element sit one level deeper than it, so only elements at
			// exactly this depth are acted on.
			equDepth = xmlReader.Depth + 1;

			while (xmlReader.Read())
			{
				// The loop ends at the first end tag carrying this element's name.
				if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == equName)
				{
					return;
				}

				if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Depth == equDepth)
				{
					if (xmlReader.Name == "event_table")
					{
						if (events == true && IsWriteAllowed(theAuthid) == true)
						{
							// The subtree reader is limited to the table element, so reading it
							// through also moves the outer reader past that table.
							XmlReader subReader = xmlReader.ReadSubtree();
							while (subReader.Read())
							{
								if (subReader.NodeType == XmlNodeType.Element)
								{
									if (subReader.Name == "event")
									{
										string rId = subReader.GetAttribute("id");
										string rDatetime = subReader.GetAttribute("datetime");
										string rType = subReader.GetAttribute("severity_type");
										string rTypeLevel = subReader.GetAttribute("severity_level");

										// An event lacking any of id, datetime, severity_type or
										// severity_level is ignored.
										if (rId != null && rDatetime != null && rType != null && rTypeLevel != null)
										{
											uint eventId = 0;
											// The event id is parsed with bounds 0 to int.MaxValue
											// into eventId, which starts at 0.
											SomeFunctions.TryParseAndWriteUInt(rId, ref eventId, 0, int.MaxValue);

											// DateTime.Parse throws a FormatException on an
											// unparseable datetime, and that exception leaves this
											// method.
											DateTime eventTime = DateTime.Parse(rDatetime);
											SomeEnum.SeverityType severityType = SomeEnum.ParseSeverityType(rType);
											int severityLevel = SomeEnum.ParseSeverityLevel(rTypeLevel);

											string rEventType = subReader.GetAttribute("type");
											string rAlarmId = subReader.GetAttribute("alarm_id");

											// There are three event forms. With both type and
											// alarm_id, the event is built from the stored alarm
											// and dropped if that alarm id is unknown. With no
											// type, it is built from the element text with the
											// parsed severity. With a type but no alarm_id, the
											// type is added to the text form.
											if (rEventType != null && rAlarmId != null)
											{
												SomeEnum.EventType eventType = SomeEnum.StringToEventType(rEventType);

												uint alarmId = 0;
												SomeFunctions.TryParseAndWriteUInt(rAlarmId, ref alarmId, 0, uint.MaxValue);

												if (TableAlarm.Contains(alarmId))
												{
													TableEvent.Add(new ElementEvent(eventId, TableAlarm[alarmId], eventType, eventTime));
												}
											}
											else if (rEventType == null)
											{
												// ReadString takes the text content of the event
												// element as the event's name.
												TableEvent.Add(new ElementEvent(eventId, subReader.ReadString(), severityType, severityLevel, eventTime));
											}
											else
											{
												SomeEnum.EventType eventType = SomeEnum.StringToEventType(rEventType);
												TableEvent.Add(new ElementEvent(eventId, subReader.ReadString(), severityType, severityLevel, eventType, eventTime));
											}
										}
									}
								}
							}
						}
					}
					else if (xmlReader.Name == "data_record_table")
					{

						if (dataRecord == true && IsWriteAllowed(theAuthid) == true)
						{
							XmlReader subReader = xmlReader.ReadSubtree();
							while (subReader.Read())
							{
								if (subReader.NodeType == XmlNodeType.Element)
								{
									if (subReader.Name == "data_record")
									{
										string rId = subReader.GetAttribute("id");
										if (rId != null)
										{
											// uint.Parse throws on an id that is not a
											// non-negative integer.
											uint dataRecordId = uint.Parse(rId);
											if (TableData.Contains(dataRecordId))
											{
												ElementData theData = TableData[dataRecordId];

												// Only data elements that already have a record
												// object receive the loaded values; other ids are
												// skipped.
												if (theData.TheElementDataRecord != null)
												{
													// The record is loaded from a subtree of subReader,
													// which is positioned on the data_record node.
													theData.TheElementDataRecord.LoadFromXml(subReader.ReadSubtree());
												}
											}
										}
									}
								}
							}
						}
					}
					else if (xmlReader.Name.EndsWith("_table"))
					{
						xmlReader.ReadSubtree();
					}
					else
					{
						// With recursion on, a child element is applied to the first sub-equipment
						// whose tag and invariant-culture id both match, and setting i to Count
						// stops the search. With recursion off, the first sub-equipment element
						// ends the load, so any tables after it at this level are not read.
						if (recursive == true)
						{
							for (i = 0; i < ListOfSubEquipment.Count; i++)
							{
								if (xmlReader.Name == ListOfSubEquipment[i].StdInfo.TagName)
								{
									string rId = xmlReader.GetAttribute("id");
									if (rId == ListOfSubEquipment[i].Id.ToString(CompasStaticVars.TheCultureInfo))
									{
										ListOfSubEquipment[i].SetFromXMLReaderEquipmentLoop(xmlReader, events, dataRecord, recursive, theAuthid, logchangesallowed);
										i = ListOfSubEquipment.Count;
									}
								}
							}
						}
						else
						{
							return;
						}
					}
				}
			}
		}

		///////////////////////////////////////////////////////////////////////////////
		//
		// GetCSVFile
		// 
		///////////////////////////////////////////////////////////////////////////////
		public StringBuilder GetCSVFile(string period, string type)
		{
			// Builds CSV text with a header "Datetime;name1;name2;…" followed by one row per
			// sample, using semicolons and CRLF. Columns are aligned on their newest value, so a
			// shorter array leaves empty cells at the top. The period selects the day, hour or
			// minute arrays. The type "min" or "max" selects those variants, and any other type
			// selects the plain array. An unrecognised period uses the seconds array.
			StringBuilder strBldg = new StringBuilder("");
			DateTime[] dateArray = null;
			List<float[]> dataArray = new List<float[]>();
			List<string> dataName = new List<string>();
			DateTime now = DateTime.Now;

			//get data array
			switch (period)
			{
				// The date column comes from these arrays for the three named periods; for any
				// other period dateArray stays null.
				case "day":
					dateArray = GetCompleteDateTimeArrayDay();
					break;
				case "hour":
					dateArray = GetCompleteDateTimeArrayHour();
					break;
				case "minute":
					dateArray = GetCompleteDateTimeArrayMinute();
					break;
			}

			for (int i = 0; i < TableData.Count; i++)
			{
				if (TableData[i].TheElementDataRecord != null)
				{
					if (period == "day")
					{
						if (type == "min")
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastDaysMin());
						else if (type == "max")
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastDaysMax());
						else
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastDays());
					}
					else if (period == "hour")
					{
						if (type == "min")
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastHoursMin());
						else if (type == "max")
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastHoursMax());
						else
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastHours());
					}
					else if (period == "minute")
					{
						if (type == "min")
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastMinutesMin());
						else if (type == "max")
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastMinutesMax());
						else
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastMinutes());
					}
					else
					{
						dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastSeconds());
					}

					dataName.Add(TableData[i].Name);
				}
			}

			// int.MinValue marks "no arrays". It survives only when no data element has a record,
			// which produces the "No Record Available" text.
			int maxArrayLength = int.MinValue;
			for (int i = 0; i < dataArray.Count; i++)
			{
				if (dataArray[i].Length > maxArrayLength)
				{
					maxArrayLength = dataArray[i].Length;
				}
			}

			if (maxArrayLength != int.MinValue)
			{
				strBldg.Append("Datetime");
				for (int i = 0; i < dataArray.Count; i++)
				{
					strBldg.Append(";" + dataName[i]);
				}
				strBldg.Append("\r\n");

				for (int j = 0; j < maxArrayLength; j++)
				{
					if (period == "day")
					{
						if (dateArray != null)
						{
							strBldg.Append(dateArray[j].ToString("yyyy'-'MM'-'dd"));
						}
					}
					else if (period == "hour")
					{
						if (dateArray != null)
						{
							strBldg.Append(dateArray[j].ToString("yyyy'-'MM'-'dd'T'HH':00'"));
						}
					}
					else if (period == "minute")
					{
						if (dateArray != null)
						{
							strBldg.Append(dateArray[j].ToString("yyyy'-'MM'-'dd'T'HH':'mm"));
						}
					}
					else
					{
						// Seconds rows are stamped backwards from now: row j is now minus
						// (maxArrayLength - j) seconds. With 60 samples, the first row is 60 s ago
						// and the last is 1 s ago.
						strBldg.Append(now.AddSeconds(-(maxArrayLength - j)).ToString("s"));
					}

					for (int i = 0; i < dataArray.Count; i++)
					{

						// The offset right-aligns shorter arrays. With lengths 5 and 3, the second
						// array has offset 2, so rows 0 and 1 are empty for it and row 2 shows its
						// element 0.
						int offset = maxArrayLength - dataArray[i].Length;

						if (j >= offset)
						{
							strBldg.Append(";" + dataArray[i][j - offset].ToString("F2", CompasStaticVars.TheNumberFormat));
						}
						else
						{
							strBldg.Append(";");
						}

					}

					strBldg.Append("\r\n");
				}
			}
			else
			{
				strBldg.Append("No Record Available");
			}
			return strBldg;
		}

		/// <summary>
		/// Appends recent samples to FlashPath\records\filename and stamps each row from the
		/// current time. If the column set changed, it rewrites the file with the new header
		/// instead of appending. Once the line count exceeds linesToKeep plus lineSwapSize, the
		/// oldest rows after the header are trimmed.
		/// </summary>
		public void SaveCSVRecordsFile(string filename, string period, string type, int linesToKeep, int lineSwapSize)
		{

			DateTime tempDate = new DateTime(0);
			int countLine = 0;

			string header = "";

			StreamWriter sw = null;
			string path = CompasStaticVars.FlashPath + "\\records\\";

			//create directory if not exist
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			// countLine starts out as the number of existing lines, header included. The last
			// line's timestamp is recovered from its first field, and rows are skipped only
			// once that timestamp has been read.
			if (File.Exists(path + filename))
			{
				StreamReader sr = new StreamReader(path + filename);
				// An empty file gives a null header, so the counting loop does not run and
				// countLine stays 0.
				header = sr.ReadLine();

				String line = header;
				String lastLine = "";
				while (line != null)
				{
					lastLine = line;
					line = sr.ReadLine();
					countLine++;
				}
				sr.Close();

				// When a timestamp cannot be read, tempDate stays DateTime(0). A failed TryParse
				// also yields DateTime.MinValue, which is the same value. Either way every
				// computed row is written.
				if (lastLine != "")
				{
					if (lastLine.IndexOf("Z;") != -1)
					{
						try
						{
							tempDate = DateTime.Parse(lastLine.Substring(0, lastLine.IndexOf('Z')));
						}
						catch (Exception ex)
						{
							CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
						}
					}
					else if (lastLine.IndexOf(';') != -1)
					{
						DateTime.TryParse(lastLine.Substring(0, lastLine.IndexOf(';')), out tempDate);
					}
				}
			}

			//get data array
			List<float[]> dataArray = new List<float[]>();
			List<string> dataName = new List<string>();
			DateTime now = DateTime.Now;

			for (int i = 0; i < TableData.Count; i++)
			{
				if (TableData[i].TheElementDataRecord != null)
				{
					switch (period)
					{
						case "day":
							switch (type)
							{
								case "min":
									dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastDaysMin());
									break;
								case "max":
									dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastDaysMax());
									break;
								default:
									dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastDays());
									break;
							}
							break;

						case "hour":
							switch (type)
							{
								case "min":
									dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastHoursMin());
									break;
								case "max":
									dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastHoursMax());
									break;
								default:
									dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastHours());
									break;
							}
							break;

						case "minute":
							switch (type)
							{
								case "min":
									dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastMinutesMin());
									break;
								case "max":
									dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastMinutesMax());
									break;
								default:
									dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastMinutes());
									break;
							}
							break;

						default:
							dataArray.Add(TableData[i].TheElementDataRecord.GetArrayLastSeconds());
							break;
					}

					dataName.Add(TableData[i].Name);
				}
			}

			//init max length
			int maxArrayLength = int.MaxValue;
			for (int i = 0; i < dataArray.Count; i++)
			{
				if (dataArray[i].Length < maxArrayLength)
				{
					maxArrayLength = dataArray[i].Length;
				}
			}

			if (maxArrayLength != int.MaxValue)
			{
				StringBuilder strb = null;

				string csvHeader = "";//header value
				csvHeader += "Datetime";

				for (int i = 0; i < dataArray.Count; i++)
				{
					csvHeader += ";" + dataName[i];
				}

				//if file don't exist or have different header, create a new one, else, just append
				if (csvHeader != header)
				{
					sw = new StreamWriter(path + filename, false);

					sw.WriteLine(csvHeader);
				}
				else
				{
					sw = new StreamWriter(path + filename, true);
				}

				//write in file
				for (int j = 0; j < maxArrayLength; j++)
				{
					DateTime recordTime;
					switch (period)
					{
						case "day":
							recordTime = now.AddDays(-(maxArrayLength - j));
							recordTime = recordTime.AddSeconds(-recordTime.Second);
							recordTime = recordTime.AddMinutes(-recordTime.Minute);
							recordTime = recordTime.AddHours(-recordTime.Hour);
							break;
						case "hour":
							recordTime = now.AddHours(-(maxArrayLength - j));
							recordTime = recordTime.AddSeconds(-recordTime.Second);
							recordTime = recordTime.AddMinutes(-recordTime.Minute);
							break;
						case "minute":
							recordTime = now.AddMinutes(-(maxArrayLength - j));
							recordTime = recordTime.AddSeconds(-recordTime.Second);
							break;
						default:
							recordTime = now.AddSeconds(-(maxArrayLength - j));
							break;
					}

					// Rows no later than one second past the last stored timestamp are skipped, to
					// avoid duplicates on re-export.
					if (tempDate == new DateTime(0) || tempDate.AddSeconds(1) < recordTime)
					{

						strb = new StringBuilder("");
						strb.Append(recordTime.ToString("s"));

						for (int i = 0; i < dataArray.Count; i++)
						{
							// The index j + Length - maxArrayLength takes each array's newest
							// maxArrayLength values. With lengths 5 and 3, max is 3, so the first
							// array uses indices 2 to 4 and the second uses 0 to 2.
							strb.Append(";" + dataArray[i][j + dataArray[i].Length - maxArrayLength].ToString("F2", CompasStaticVars.TheNumberFormat));
						}
						countLine++;
						sw.WriteLine(strb);
					}
				}
			}

			if (sw != null)
			{
				sw.Close();
			}

			//swap
			if (countLine > linesToKeep + lineSwapSize)
			{
				int count = 0;
				using (StreamReader rd = new StreamReader(path + filename))
				using (StreamWriter sr = new StreamWriter(path + "temprecord.csv"))
				{
					string line;
					while ((line = rd.ReadLine()) != null)
					{
						if (count == 0 || count > lineSwapSize)
						{
							sr.WriteLine(line);
						}
						count++;
					}
				}
				File.Delete(path + filename);
				File.Move(path + "temprecord.csv", path + filename);
			}
		}


		///////////////////////////////////////////////////////////////////////////////
		//
		// OutputTableDescription
		// 
		///////////////////////////////////////////////////////////////////////////////
		public void OutputTableDescription(TelnetConnection theCon)
		{
			// Prints one fixed-width line per description with its licence check result. PadRight
			// does not shorten longer values, so an overlong name pushes the later columns to the
			// right.
			foreach (ElementDescription anEle in TableDescription)
			{
				theCon.Writer.WriteLine(
					anEle.Id.ToString(CompasStaticVars.TheCultureInfo).PadRight(4) +
					anEle.Name.PadRight(35) +
					anEle.GetIfLicenceIsOk(CompasMonitoringGlobals.MyLicense).PadRight(35));
			}
		}

		public void OutputTableAlarm(TelnetConnection theCon)
		{
			// The heading widths match the row widths below: 4, 35, 7 and 5 characters.
			theCon.Writer.WriteLine("id".PadRight(4) + "Alarm Name".PadRight(35) + "Severity".PadRight(7) + "Is Active".PadRight(5));

			foreach (ElementAlarm anEle in TableAlarm)
			{
				theCon.Writer.WriteLine(
					anEle.Id.ToString(CompasStaticVars.TheCultureInfo).PadRight(4) +
					anEle.Name.PadRight(35) +
					anEle.SeverityType.ToString().PadRight(7) +
					anEle.IsOn.ToString(CompasStaticVars.TheCultureInfo).PadRight(5));
			}
		}

		public void OutputTableData(TelnetConnection theCon)
		{
			foreach (ElementData anEle in TableData)
			{
				theCon.Writer.WriteLine(
					anEle.Id.ToString(CompasStaticVars.TheCultureInfo).PadRight(4) +
					anEle.Name.PadRight(40) +
					anEle.GetIfLicenceIsOk(CompasMonitoringGlobals.MyLicense).PadRight(10));
			}
		}

		public void OutputTableConfiguration(TelnetConnection theCon)
		{
			foreach (ElementConfig anEle in TableConfig)
			{
				theCon.Writer.WriteLine(
					anEle.Id.ToString(CompasStaticVars.TheCultureInfo).PadRight(4) +
					anEle.Name.PadRight(40) +
					anEle.Get().PadRight(35));
			}
		}

		public void OutputTableEvent(TelnetConnection theCon)
		{
			// Events are listed in ListOfKeys order, each looked up by key, showing time, severity
			// type and name.
			foreach (uint anEle in TableEvent.ListOfKeys)
			{
				theCon.Writer.WriteLine(
					TableEvent[anEle].Time.ToString("s").PadRight(15) +
					SomeEnum.SeverityTypeToString(TableEvent[anEle].TheEventSeverityType).PadRight(10) +
					TableEvent[anEle].Name.PadRight(45));

			}
		}

		#region My Tree View Creation
		/// <summary>
		/// Adds this equipment to an XML tree. An equipment with children becomes a parentNode
		/// holding its children's nodes, and a leaf becomes a childNode. Both carry href,
		/// translated name with the id, and a colour taken from the alarm severity. newElement is
		/// built in every case, but it is attached only for a leaf.
		/// </summary>
		public void AppendDojoMyTreeView(ref XmlElement rootElement, XmlDocument xmldoc, string lang)
		{
			string equipPath = ParentPath + GetRelPath();
			string color;
			switch (MyAlarmSeverityType)
			{
				// Critical and Major share the same red, Minor is orange, Warning is blue, and any
				// other severity has no highlight.
				case SeverityType.Critical:
					color = "#FF6666";
					break;
				case SeverityType.Major:
					color = "#FF6666";
					break;
				case SeverityType.Minor:
					color = "#FFA500";
					break;
				case SeverityType.Warning:
					color = "#6495ED";
					break;
				default:
					color = "transparent";
					break;
			}

			XmlElement newElement = xmldoc.CreateElement("", "childNode", "");
			newElement.SetAttribute("href", equipPath);
			newElement.SetAttribute("name", CStr.Translate(StdInfo.DisplayName, lang) + " (" + Id.ToString(CompasStaticVars.TheCultureInfo) + ")");
			newElement.SetAttribute("color", color);
			if (this.ListOfSubEquipment.Count > 0)
			{
				XmlElement parentElement = xmldoc.CreateElement("", "parentNode", "");
				parentElement.SetAttribute("href", equipPath);
				parentElement.SetAttribute("name", CStr.Translate(StdInfo.DisplayName, lang) + " (" + Id.ToString(CompasStaticVars.TheCultureInfo) + ")");
				parentElement.SetAttribute("color", color);

				for (int isub = 0; isub < this.ListOfSubEquipment.Count; isub++)
				{
					this.ListOfSubEquipment[isub].AppendDojoMyTreeView(ref parentElement, xmldoc, lang);
				}
				rootElement.AppendChild(parentElement);
			}
			else
			{
				rootElement.AppendChild(newElement);
			}
		}

		/// <summary>
		/// Append a JSON-version of MyTreeView
		/// </summary>
		public void AppendJSONMyTreeView(ref StringBuilder json, string lang)
		{
			string equipPath = ParentPath + GetRelPath();

			string notif;
			switch (MyAlarmSeverityType)
			{
				case SeverityType.Critical:
					notif = "Critical";
					break;
				case SeverityType.Major:
					notif = "Major";
					break;
				case SeverityType.Minor:
					notif = "Minor";
					break;
				case SeverityType.Warning:
					notif = "Warning";
					break;
				default:
					notif = "None";
					break;
			}

			// Emits a JavaScript-style object with unquoted keys id, label and notification.
			// Children go in an array separated by ",\n", with no comma after the last child, and
			// a leaf is closed directly. Separating sibling top-level nodes is left to the caller.
			json.Append("\t{id: \"" + equipPath + "\", label: \"" + CStr.Translate(StdInfo.DisplayName, lang) + " (" + Id.ToString(CompasStaticVars.TheCultureInfo) + ")\", notification: \"" + notif + "\"");
			if (this.ListOfSubEquipment.Count > 0)
			{
				json.Append(", children: [\n");
				for (int isub = 0; isub < this.ListOfSubEquipment.Count; isub++)
				{
					json.Append("\t");
					this.ListOfSubEquipment[isub].AppendJSONMyTreeView(ref json, lang);
					if (isub < this.ListOfSubEquipment.Count - 1)
						json.Append(",\n");
				}
				json.Append("]}");
			}
			else
			{
				json.Append("}");
			}
		}
		#endregion

		/// <summary>
		/// Wraps the alarm grid built by DojoGenerator in a box inside a 16-column container. The
		/// grid is 16 units wide in config mode and 12 otherwise. An empty alarm table appends only
		/// the translated message, without the container.
		/// </summary>
		public void AppendHtmlMyAlarmsDojo(ref StringBuilder html, bool configMode, bool onlyActive, string lang)
		{
			int length = 12;
			if (configMode)
			{
				length = 16;
			}

			StringBuilder temp = new StringBuilder("<div class=\"grid_" + length + "\">");
			if (this.TableAlarm.Count == 0)
			{
				html.Append(CStr.Translate("No configuration to display", lang));
				return;
			}
			html.Append("<div id=\"content\" class=\"container_16\">");
			AppendBox(CStr.Translate("Alarms", lang), ref temp, CompasMonitoringGlobals.DojoGenerator.GetAlarmConfiguration(this.TableAlarm, StdInfo.Shortname, this.ParentPath + GetRelPath(), configMode, onlyActive, lang));
			temp.Append("</div>");
			html.Append(temp);
			html.Append("</div>");
		}

		/// <summary>
		/// Builds the same kind of page for the event table with a fixed 10-unit grid; here the
		/// container div is opened before the empty-table check.
		/// </summary>
		public void AppendHtmlMyEventsDojo(ref StringBuilder html, bool configMode, string lang)
		{
			StringBuilder temp = new StringBuilder("<div class=\"grid_10\">");
			html.Append("<div id=\"content\" class=\"container_16\">");
			if (this.TableEvent.Count == 0)
			{
				html.Append(CStr.Translate("No configuration to display", lang));
				return;
			}
			AppendBox(CStr.Translate("Events", lang), ref temp, CompasMonitoringGlobals.DojoGenerator.GetTableEvent(this.TableEvent, this.ParentPath + GetRelPath(), configMode, lang));
			temp.Append("</div>");
			html.Append(temp);
			html.Append("</div>");
		}
	}

}
