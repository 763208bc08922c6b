/*
 * Writes an equipment tree as XML, first walking `ei.Path` down to the requested branch and then
 * writing that equipment and its sub-equipment. `XmlWriterAddNodeInfo` is the only entry point.
 * While navigating it rewrites `ei.Path`, stripping matched prefixes, inserting ids or clearing
 * the path, and recurses until the path matches the current equipment. Once matched, it writes the
 * element with its attributes and whichever tables the `ei` flags request, then clears the path so
 * every child matches directly. Event output in modes 1, 2 and 10 consumes the per-event and
 * per-equipment "to send" flags, so writing it changes equipment state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Xml;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Xml
{
    internal static class EquipmentXml
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddXmlDescriptionTable(Equipment equ, XmlTextWriter xmlWriter, EtsiXmlInfo ei)
        {
            // Emits every description entry, with no filtering at this level.
            xmlWriter.WriteStartElement("description_table");
            foreach (ElementDescription description in equ.TableDescription)
            {
                description.AddXmlText(xmlWriter, ei);
            }
            xmlWriter.WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddXmlAlarmTable(Equipment equ, XmlTextWriter xmlWriter, EtsiXmlInfo ei)
        {
            xmlWriter.WriteStartElement("alarm_table");
            // With `GetAlarmUnactive` set, every alarm is written; otherwise only alarms whose
            // `IsOn` is true are written.
            for (int alarmId = 0; alarmId < equ.TableAlarm.Count; alarmId++)
            {
                if (ei.GetAlarmUnactive)
                {
                    equ.TableAlarm[alarmId].AddXmlText(xmlWriter, ei);
                }
                else if (equ.TableAlarm[alarmId].IsOn)
                {
                    equ.TableAlarm[alarmId].AddXmlText(xmlWriter, ei);
                }
            }
            xmlWriter.WriteEndElement();
        }


        [SuppressMessage("ReSharper", "InvertIf")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddXmlEventTable(Equipment equ, XmlTextWriter xmlWriter, EtsiXmlInfo ei)
        {
            xmlWriter.WriteStartElement("event_table");
            // The lock covers selection, flag clearing and the equipment-level reset together, so
            // these happen as one pass over the table.
            lock (equ.TableEvent)
            {
                for (int eventId = 0; eventId < equ.TableEvent.Count; eventId++)
                {
                    // Mode 0 writes every event. Modes 1, 2 and 10 write only events flagged for
                    // the primary target, the secondary target or MQTT. Any other mode writes an
                    // empty table and clears nothing.
                    if ((ei.GetOnlyEventToSend == 0) ||
                        ((ei.GetOnlyEventToSend == 1) && equ.TableEvent[eventId].MustBePostedToPrimary) ||
                        ((ei.GetOnlyEventToSend == 2) && equ.TableEvent[eventId].MustBePostedToSecondary) ||
                        ((ei.GetOnlyEventToSend == 10) && equ.TableEvent[eventId].MustBeSentByMqtt))
                    {
                        // Writing an event in a sending mode clears its flag, so the next request
                        // in the same mode skips it.
                        if (ei.GetOnlyEventToSend == 1 &&
                            equ.TableEvent[eventId].MustBePostedToPrimary)
                        {
                            equ.TableEvent[eventId].MustBePostedToPrimary = false;
                        }

                        if (ei.GetOnlyEventToSend == 2 &&
                            equ.TableEvent[eventId].MustBePostedToSecondary)
                        {
                            equ.TableEvent[eventId].MustBePostedToSecondary = false;
                        }

                        if (ei.GetOnlyEventToSend == 10 &&
                            equ.TableEvent[eventId].MustBeSentByMqtt)
                        {
                            equ.TableEvent[eventId].MustBeSentByMqtt = false;
                        }

                        // Events receive a null `EtsiXmlInfo`, unlike the other tables.
                        equ.TableEvent[eventId].AddXmlText(xmlWriter, null);
                    }
                }

                // Resets the equipment-level "new events" flag for the mode, which
                // `XmlWriterAddNodeInfo` checks before writing any table of this equipment.
                if (ei.GetOnlyEventToSend == 1)
                {
                    equ.NewEventsToPostToPrimary = false;
                }
                else if (ei.GetOnlyEventToSend == 2)
                {
                    equ.NewEventsToPostToSecondary = false;
                }
                else if (ei.GetOnlyEventToSend == 10)
                {
                    equ.NewEventsToSendByMqtt = false;
                }
            }
            xmlWriter.WriteEndElement();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddXmlDataTable(Equipment equ, XmlTextWriter xmlWriter, EtsiXmlInfo ei)
        {
            xmlWriter.WriteStartElement("data_table");

            // The rows are written only when no filter is registered under "data". When one is
            // present, the "data_table" element is still emitted, but empty.
            if (ei.ElementFilters.Count <= 0 || !ei.ElementFilters.ContainsKey("data"))
            {
                for (int dataId = 0; dataId < equ.TableData.Count; dataId++)
                {
                    equ.TableData[dataId].AddXmlText(xmlWriter, ei);
                }
            }

            xmlWriter.WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddXmlDataRecordTable(Equipment equ, XmlTextWriter xmlWriter, EtsiXmlInfo ei)
        {
            ElementDataRecord.RecordResolutionsToGet res = ei.Resolutions;
            // Without requested resolutions, no "data_record_table" element is written at all,
            // unlike the other tables, which always emit their element.
            if (null == res)
            {
                return;
            }

            xmlWriter.WriteStartElement("data_record_table");
            for (int i = 0; i < equ.TableData.Count; i++)
            {
                // Only data items that carry a record contribute. A null `DataRecordIds` means
                // every such item is written, otherwise only the listed ids.
                if (null == equ.TableData[i].TheElementDataRecord)
                {
                    continue;
                }

                if (res.DataRecordIds != null && 
                    !res.DataRecordIds.Contains(equ.TableData[i].Id))
                {
                    continue;
                }

                equ.TableData[i].TheElementDataRecord.AddXmlTextV2(xmlWriter, res);
            }
            xmlWriter.WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddXmlConfigTable(Equipment equ, XmlTextWriter xmlWriter, EtsiXmlInfo ei)
        {
            xmlWriter.WriteStartElement("config_table");
            for (int configId = 0; configId < equ.TableConfig.Count; configId++)
            {
                // Emits every configuration entry, with no filtering at this level.
                equ.TableConfig[configId].AddXmlText(xmlWriter, ei);
            }
            xmlWriter.WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddXmlControlTable(Equipment equ, XmlTextWriter xmlWriter, EtsiXmlInfo ei)
        {
            xmlWriter.WriteStartElement("control_table");
            for (int controlId = 0; controlId < equ.TableControl.Count; controlId++)
            {
                // Emits every control entry, with no filtering at this level.
                equ.TableControl[controlId].AddXmlText(xmlWriter, ei);
            }
            xmlWriter.WriteEndElement();
        }

        [SuppressMessage("ReSharper", "InvertIf"), SuppressMessage("ReSharper", "ForCanBeConvertedToForeach"), MethodImpl(MethodImplOptions.NoInlining)]
        public static void XmlWriterAddNodeInfo(EtsiXmlInfo ei, Equipment equ, XmlTextWriter xmlWriter, bool writeEndElement, int level)
        {
            if (string.IsNullOrEmpty(ei.Path) || 
                ei.Path == "/" + equ.StdInfo.TagName || 
                ei.Path == "/" + equ.StdInfo.TagName + "/*" ||
                ei.Path == equ.GetRelPath())
            {
                // on est sur la branche qui nous intéresse, on commence à écrire le XML
                xmlWriter.WriteStartElement(equ.StdInfo.TagName);
                xmlWriter.WriteStartAttribute("id");
                // The id and status attributes are written for every matched equipment. Severity
                // is added only when it is configured, and a datetime only for the "site" tag.
                xmlWriter.WriteString(equ.Id.ToString(CompasStaticVars.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("status");
                xmlWriter.WriteString(SomeEnum.StatusToString(equ.Status).Str);
                xmlWriter.WriteEndAttribute();

                if (equ.Status != Status.NotConfigured)
                {
                    xmlWriter.WriteStartAttribute("severity_type");
                    xmlWriter.WriteString(SomeEnum.SeverityTypeToString(equ.MyAlarmSeverityType).Str);
                    xmlWriter.WriteEndAttribute();

                    xmlWriter.WriteStartAttribute("severity_level");
                    xmlWriter.WriteString(equ.MyAlarmSeverityLevel.ToString(CompasStaticVars.TheCultureInfo));
                    xmlWriter.WriteEndAttribute();
                }

                if (equ.StdInfo.TagName == "site")
                {
                    xmlWriter.WriteStartAttribute("datetime"); // le datetime est obligatoire dans le KC
                    xmlWriter.WriteString(CompasStaticVars.CachedNow.ToString("s", CompasStaticVars.TheCultureInfo));
                    xmlWriter.WriteEndAttribute();
                }

                // The type filter and the read permission gate only the tables; in both cases the
                // element and its children are still written.
                if (ei.EquType != null && !ei.EquType.Contains(equ.StdInfo.TagName))
                {
                    // le filtre sur le type n'autorise pas gardera équipement,
                    // on écrit juste les enfants
                }
                else
                {
                    // ok, on contrôle les Ids d'authentification
                    if (!equ.IsReadAllowed(ei.AuthId))
                    {
                        // la lecture n'est pas autorisée pour gardera équipement,
                        // on écrit juste les enfants
                    }
                    else
                    {

                        // In sending modes 1, 2 and 10, tables are written only for equipment
                        // flagged with new events for that target. Mode 0 writes them
                        // unconditionally, and any other mode writes none.
                        if (ei.GetOnlyEventToSend == 0 || 
                            (
                                ei.GetOnlyEventToSend == 1 && equ.NewEventsToPostToPrimary ||
                                ei.GetOnlyEventToSend == 2 && equ.NewEventsToPostToSecondary ||
                                ei.GetOnlyEventToSend == 10 && equ.NewEventsToSendByMqtt
                            )
                        )
                        {
                            // ecrit le detail de l'équipement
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
                            if (ei.GetData)
                            {
                                AddXmlDataTable(equ, xmlWriter, ei);
                            }
                            if (ei.GetDataRecord)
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

                // Level 0 or below stops the descent. The element is closed only if the caller
                // asked for it, so a caller passing false must close it.
                if (level < 1)
                {
                    if (writeEndElement)
                    {
                        xmlWriter.WriteEndElement();
                    }
                    return;
                } // if min level

                // fills subequipment info, recursively; the path has led here, so the children
                // are written with none
                ei.Path = "";
                // Children are always closed by their own call, and each gets one level less. The
                // list is locked around each child's recursive write.
                for (int i = 0; i < equ.ListOfSubEquipment.Count; i++)
                {
                    lock (equ.ListOfSubEquipment)
                    {
                        XmlWriterAddNodeInfo(ei, equ.ListOfSubEquipment[i], xmlWriter, true, level - 1);
                    }
                }

                xmlWriter.WriteEndElement();
                return;
            }

            // Navigation: strip this equipment's relative path, then descend into the first child
            // whose relative path starts the remainder, or failing that, whose tag does.
            if (ei.Path.StartsWith(equ.GetRelPath()))
            {
                ei.Path = ei.Path.Remove(0, equ.GetRelPath().Length);

                int i;
                for (i = 0; i < equ.ListOfSubEquipment.Count; i++)
                {
                    if (!SomeFunctions.CheckIfPathStartsWith(ei.Path, equ.ListOfSubEquipment[i].GetRelPath()))
                    {
                        continue;
                    }

                    // The level is decremented on navigation steps too, so it bounds the total
                    // recursion depth from the first call, not just the depth below the matched
                    // equipment.
                    XmlWriterAddNodeInfo(ei, equ.ListOfSubEquipment[i], xmlWriter, writeEndElement, level - 1);
                    return;
                }

                for (i = 0; i < equ.ListOfSubEquipment.Count; i++)
                {
                    if (!ei.Path.StartsWith("/" + equ.ListOfSubEquipment[i].StdInfo.TagName))
                    {
                        continue;
                    }

                    XmlWriterAddNodeInfo(ei, equ.ListOfSubEquipment[i], xmlWriter, writeEndElement, level - 1);
                    return;
                }
            }

            // If no child matched, a path beginning with this tag gets this equipment's id
            // inserted after the tag. Example: tag "site", id 3 and "/site/alarm" become
            // "/site/3/alarm" before the retry on the same equipment.
            if (ei.Path.StartsWith("/" + equ.StdInfo.TagName))
            {
                ei.Path = ei.Path.Insert(equ.StdInfo.TagName.Length + 1, "/" + equ.Id.ToString(CompasStaticVars.TheCultureInfo));
                XmlWriterAddNodeInfo(ei, equ, xmlWriter, writeEndElement, level - 1);
            }
            else
            {
                // Any other path is dropped, so the retry matches the first test and writes this
                // whole equipment.
                ei.Path = "";
                XmlWriterAddNodeInfo(ei, equ, xmlWriter, writeEndElement, level - 1);
            }
        }
    }
}
