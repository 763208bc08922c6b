/*
 * Writes an equipment tree as XML for a request described by EtsiXmlInfo. XmlWriterAddNodeInfo is
 * the entry point: it walks the tree following ei.Path to the equipment the path designates. There
 * it writes one element with status attributes and, if the user may read it, the tables chosen by
 * the Get flags, each through a private helper. ei is shared and changed along the way: Path is
 * consumed during the descent. In an event sending mode the event helper clears per-event and
 * per-equipment pending flags after writing, so a later call in that mode skips what was already
 * written.
 */
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Xml;
using ZalmeMex.Optimization;


namespace ZalmeMex.EquipmentBase
{
	internal static class EquipmentXml
	{
		static void AddXmlDescriptionTable(Equipment equ, XmlWriter xmlWriter, EtsiXmlInfo ei)
		{
			xmlWriter.WriteStartElement("description_table");
			foreach (ElementDescription tdes in equ.TableDescription)
			{
				tdes.AddXmlText(xmlWriter, ei);
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// With GetAlarmUnactive every alarm is written; otherwise only alarms whose IsOn is true
		/// are written.
		/// </summary>
		private static void AddXmlAlarmTable(Equipment equ, XmlWriter xmlWriter, EtsiXmlInfo ei)
		{
			xmlWriter.WriteStartElement("alarm_table");
			for (int ta = 0; ta < equ.TableAlarm.Count; ta++)
			{
				if (ei.GetAlarmUnactive == true)
				{
					equ.TableAlarm[ta].AddXmlText(xmlWriter, ei);
				}
				else
				{
					if (equ.TableAlarm[ta].IsOn == true)
					{
						equ.TableAlarm[ta].AddXmlText(xmlWriter, ei);
					}
				}
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// GetOnlyEventToSend selects the events: 0 writes all, 1 and 2 those pending for the
		/// primary or secondary post, and 10 and 11 those pending for the first or second MQTT
		/// send. Any other value writes none. A selected event's pending flag is cleared before the
		/// event is written.
		/// </summary>
		private static void AddXmlEventTable(Equipment equ, XmlWriter xmlWriter, EtsiXmlInfo ei)
		{
			xmlWriter.WriteStartElement("event_table");
			ElementEvent[] elts;
			// Only the taking of the cached copy is locked; the events are then read outside the
			// lock.
			lock (equ.TableEvent)
			{
				elts = equ.TableEvent.ItemsCopyCached;
			}
			foreach (ElementEvent tev in elts)
			{
				if (ei.GetOnlyEventToSend == 0 ||
					(ei.GetOnlyEventToSend == 1 && tev.MustBePostedToPrimary) ||
					(ei.GetOnlyEventToSend == 2 && tev.MustBePostedToSecondary) ||
					(ei.GetOnlyEventToSend == 10 && tev.MustBeSentByMqtt1) ||
					(ei.GetOnlyEventToSend == 11 && tev.MustBeSentByMqtt2)
					)
				{
					if (ei.GetOnlyEventToSend == 1 && tev.MustBePostedToPrimary)
					{
						tev.MustBePostedToPrimary = false;
					}
					if (ei.GetOnlyEventToSend == 2 && tev.MustBePostedToSecondary)
					{
						tev.MustBePostedToSecondary = false;
					}
					if (ei.GetOnlyEventToSend == 10 && tev.MustBeSentByMqtt1)
					{
						tev.MustBeSentByMqtt1 = false;
					}
					if (ei.GetOnlyEventToSend == 11 && tev.MustBeSentByMqtt2)
					{
						tev.MustBeSentByMqtt2 = false;
					}
					tev.AddXmlText(xmlWriter, ei);
				}
			}

			// Reset the flag  if all event were sent
			if (ei.GetOnlyEventToSend == 1)
			{
				// With this flag false, XmlWriterAddNodeInfo skips all of this equipment's tables
				// in mode 1. Mode 0 and unknown modes leave every flag as it was.
				equ.NewEventsToPostToPrimary = false;
			}
			else if (ei.GetOnlyEventToSend == 2)
			{
				equ.NewEventsToPostToSecondary = false;
			}
			else if (ei.GetOnlyEventToSend == 10)
			{
				equ.NewEventsToSendByMqtt1 = false;
			}
			else if (ei.GetOnlyEventToSend == 11)
			{
				equ.NewEventsToSendByMqtt2 = false;
			}
			xmlWriter.WriteEndElement();
		}

		private static void AddXmlDataTable(Equipment equ, XmlWriter xmlWriter, EtsiXmlInfo ei)
		{
			xmlWriter.WriteStartElement("data_table");

			// A filter list with a data key suppresses the rows, but the empty data_table element
			// is still written.
			if (ei.ElementFilters.Count <= 0 || !ei.ElementFilters.ContainsKey("data"))
			{
				for (int td = 0; td < equ.TableData.Count; td++)
				{
					equ.TableData[td].AddXmlText(xmlWriter, ei);
				}
			}
			xmlWriter.WriteEndElement();
		}

		private static void AddXmlDataRecordTable(Equipment equ, XmlWriter xmlWriter, EtsiXmlInfo ei)
		{
			// Without Resolutions no data_record_table element is written at all.
			var recordResolutionsToGet = ei.Resolutions;
			if (recordResolutionsToGet == null)
			{
				return;
			}
			xmlWriter.WriteStartElement("data_record_table");

			// One writer serves every record and is disposed after the last one.
			using (FastWriterForDateAvMinMax fastWriter = new FastWriterForDateAvMinMax(recordResolutionsToGet.WriterAlgo, ei.ETimeZone))
			{
				for (int td = 0; td < equ.TableData.Count; td++)
				{
					if (!equ.TableData[td].Disabled
						&& equ.TableData[td].TheElementDataRecord != null)
					{
						// A null id list means every enabled element with a record; otherwise only
						// the listed Ids are written.
						if (recordResolutionsToGet.DataRecordIds== null || recordResolutionsToGet.DataRecordIds.Contains(equ.TableData[td].Id))
						{
							equ.TableData[td].TheElementDataRecord.AddXmlTextV2(xmlWriter, recordResolutionsToGet, fastWriter);
						}
					}
				}
			}
			xmlWriter.WriteEndElement();
		}

		private static void AddXmlConfigTable(Equipment equ, XmlWriter xmlWriter, EtsiXmlInfo ei)
		{
			xmlWriter.WriteStartElement("config_table");
			for (int tc = 0; tc < equ.TableConfig.Count; tc++)
			{
				equ.TableConfig[tc].AddXmlText(xmlWriter, ei);
			}
			xmlWriter.WriteEndElement();
		}

		private static void AddXmlControlTable(Equipment equ, XmlWriter xmlWriter, EtsiXmlInfo ei)
		{
			xmlWriter.WriteStartElement("control_table");
			for (int tc = 0; tc < equ.TableControl.Count; tc++)
			{
				equ.TableControl[tc].AddXmlText(xmlWriter, ei);
			}
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// level bounds the recursion: each step to a child or to a rewritten path passes level -
		/// 1, and below 1 no children are written. writeEndElement matters only at that depth
		/// limit; when children are written, the element is closed here in any case.
		/// </summary>
		public static void XmlWriterAddNodeInfo(EtsiXmlInfo ei, Equipment equ, XmlWriter xmlWriter, bool writeEndElement, int level)
		{
			if (string.IsNullOrEmpty(ei.Path) ||
				ei.Path == "/" + equ.StdInfo.TagName ||
				ei.Path == "/" + equ.StdInfo.TagName + "/*" ||
				ei.Path == equ.GetRelPath()
				)
			{
				xmlWriter.WriteStartElement(equ.StdInfo.TagName);

				xmlWriter.WriteStartAttribute("id");
				xmlWriter.WriteString(equ.Id.ToString(StringMgr.TheCultureInfo));
				xmlWriter.WriteEndAttribute();

				xmlWriter.WriteStartAttribute("status");
				xmlWriter.WriteString(SomeEnum.StatusToString(equ.Status).Str);
				xmlWriter.WriteEndAttribute();

				// Severity attributes are added only when the status is not Ok.
				if (equ.Status != Status.Ok)
				{
					xmlWriter.WriteStartAttribute("severity_type");
					xmlWriter.WriteString(SomeEnum.SeverityTypeToString(equ.MyAlarmSeverityType).Str);
					xmlWriter.WriteEndAttribute();

					xmlWriter.WriteStartAttribute("severity_level");
					xmlWriter.WriteString(equ.MyAlarmSeverityLevel.ToString(StringMgr.TheCultureInfo));
					xmlWriter.WriteEndAttribute();
				}

				// If equipment is site, Add current datetime to know the local time for response for client.
				if (equ.StdInfo.TagName == "site")
				{
					xmlWriter.WriteStartAttribute("datetime");
					xmlWriter.WriteString(DateTimeOptimized.ToStringKindUtcToIso(TimeMgr.CachedNow, ZalmeMex.Features.Time.ETimeZone.Local ));
					xmlWriter.WriteEndAttribute();
				}

				// Add url to access to the site schematics if it exist
				string crestronSchematicUrl;
				if (ei.GetSchematicUrl)
				{
					crestronSchematicUrl = ZalmeMex.Features.Html.HtmlV2Site.GetUrlForIframeSchematic(equ);
					xmlWriter.WriteStartAttribute("schematic_url");
					xmlWriter.WriteString(crestronSchematicUrl ?? "");
					xmlWriter.WriteEndAttribute();
				}

				// A null EquType allows every type. Tables are written only for allowed types and
				// only if the user may read the equipment; the element and its attributes are
				// written either way.
				if (ei.EquType == null || ei.EquType.Contains(equ.StdInfo.TagName))
				{
					// Very important : users security !!!
					if (equ.IsReadAllowed(ei.User))
					{
						// In sending modes every table is skipped, not only events, unless the
						// equipment has new events pending for that destination.
						if (ei.GetOnlyEventToSend == 0 ||
								(ei.GetOnlyEventToSend == 1 && equ.NewEventsToPostToPrimary) ||
								(ei.GetOnlyEventToSend == 2 && equ.NewEventsToPostToSecondary) ||
								(ei.GetOnlyEventToSend == 10 && equ.NewEventsToSendByMqtt1) ||
								(ei.GetOnlyEventToSend == 11 && equ.NewEventsToSendByMqtt2)
						  )
						{
							if (ei.GetDescription)
							{
								AddXmlDescriptionTable(equ, xmlWriter, ei);
							}
							if (ei.GetAlarm)
							{
								AddXmlAlarmTable(equ, xmlWriter, ei);
							}
							if (ei.GetEvent)
							{
								AddXmlEventTable(equ, xmlWriter, ei);
							}
							if (ei.GetData == true)
							{
								AddXmlDataTable(equ, xmlWriter, ei);
							}
							if (ei.GetDataRecord == true)
							{
								AddXmlDataRecordTable(equ, xmlWriter, ei);
							}
							if (ei.GetConfiguration)
							{
								AddXmlConfigTable(equ, xmlWriter, ei);
							}
							if (ei.GetControl)
							{
								AddXmlControlTable(equ, xmlWriter, ei);
							}
						}
					}
				}

				if (level < 1)
				{
					if (writeEndElement)
					{
						xmlWriter.WriteEndElement();
					}
					return;
				}
				// The path has led here, so the children are written with none.
				ei.Path = "";
				// ListOfSubEquipment is array so thread-safe enufh
				Equipment[] subs = equ.ListOfSubEquipment.ItemsCopyCached;
				foreach (Equipment eq in subs)
				{
							XmlWriterAddNodeInfo(ei, eq, xmlWriter, true, level - 1);

				}
				xmlWriter.WriteEndElement();
			}
			else
			{
				// The path goes below this equipment: its relative path is stripped, and the visit
				// passes to the child whose relative path starts the remainder, or else to the
				// first child whose tag starts it.
				if (ei.Path.StartsWith(equ.GetRelPath()))
				{
					ei.Path = ei.Path.Remove(0, equ.GetRelPath().Length);
					for (int e = 0; e < equ.ListOfSubEquipment.Count; e++)
					{
						if (SomeFunctions.CheckIfPathStartsWith(ei.Path, equ.ListOfSubEquipment[e].GetRelPath()))
						{
							XmlWriterAddNodeInfo(ei, equ.ListOfSubEquipment[e], xmlWriter, writeEndElement, level - 1);
							return;
						}
					}
					for (int e = 0; e < equ.ListOfSubEquipment.Count; e++)
					{
						if (ei.Path.StartsWith("/" + equ.ListOfSubEquipment[e].StdInfo.TagName))
						{
							XmlWriterAddNodeInfo(ei, equ.ListOfSubEquipment[e], xmlWriter, writeEndElement, level - 1);
							return;
						}
					}
				}
				if (ei.Path.StartsWith("/" + equ.StdInfo.TagName))
				{
					// A path that starts with this tag gets the Id inserted after it, e.g. /site/x
					// with Id 3 becomes /site/3/x, and the same equipment is tried again.
					ei.Path = ei.Path.Insert(equ.StdInfo.TagName.Length + 1, "/" + equ.Id.ToString(StringMgr.TheCultureInfo));
					XmlWriterAddNodeInfo(ei, equ, xmlWriter, writeEndElement, level - 1);
					return;
				}
				// An unmatched path is dropped, so the retry writes this equipment as if the
				// request had no path.
				ei.Path = "";
				XmlWriterAddNodeInfo(ei, equ, xmlWriter, writeEndElement, level - 1);
			}
		}
	}
}
