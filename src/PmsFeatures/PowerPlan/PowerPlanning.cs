/*
 * Keeps a list of power plan entries for one unit and answers which entry applies at a given UTC
 * instant. A plan is built either from a CommandRequest XML document, where every detail gets the
 * same request time, or from a single setpoint request with a defaulted start and end. MergeWith
 * folds a newly built plan into a longer-lived one, pruning old entries and updating exact
 * time-slot matches in place. The copy, merge and lookup methods touch the list only under one
 * private lock, while the constructors fill it without the lock. GetResponse reports the
 * identifiers and whether XML parsing completed.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.ModbusAgent;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Features.Json;
using ZalmeMex.Features.License;
using ZalmeMex.Optimization;
using ZalmeMex.Entry;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.PmsFeatures.PowerPlan
{
    public class PowerPlanning : List<PowerPlanEntry>
    {
        public string Ean;
        public string UnitName;
        /// <summary>
        /// Set only by the XML constructor; the setpoint constructor leaves it false, and
        /// GetResponse reports it as commandsProcessed.
        /// </summary>
        public bool Valid;
        /// <summary>
        /// Guards the list in GetCopyArray, MergeWith and GetPlanAt; inherited List methods called
        /// directly from outside take no lock.
        /// </summary>
        private readonly object _lockObj = new object();

        /// <summary>
        /// Returns a snapshot taken under the lock, so callers can iterate it while merges go on.
        /// </summary>
        public PowerPlanEntry[] GetCopyArray()
        {
            PowerPlanEntry[] rv;
            lock (_lockObj)
            {
                rv = ToArray();
            }
            return rv;
        }

        /// <summary>
        /// New entries are inserted by reference; an entry whose Start and End both equal an
        /// existing one only copies its Power and RequestTime into that existing entry.
        /// </summary>
        public void MergeWith(PowerPlanning newCommandRequest)
        {
            UnitName = newCommandRequest.UnitName;
            Ean = newCommandRequest.Ean;
            lock (_lockObj)
            {
                // Drops every entry that ended more than 48 hours before now, so the list does not
                // grow without bound.
                DateTime borderUtc = CompasStaticVars.CachedNow.ToUniversalTime().AddHours(-48);
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (this[i].End < borderUtc)
                    {
                        RemoveAt(i);
                    }
                }
                // The insertion point keeps entries ordered by Start, then End, provided the list
                // already is; e.g. existing (10:00-11:00),(11:00-12:00) plus new (11:00-11:30)
                // gets index 1 after the first entry, then index 1 again at the equal-Start entry
                // with a later End, so it lands between them.
                foreach (var planEntry in newCommandRequest)
                {
                    int index = 0;
                    for (int i = 0; i < Count; i++)
                    {
                        if (this[i].Start > planEntry.Start)
                        {
                            index = i;
                            break;
                        }
                        else if (this[i].Start == planEntry.Start)
                        {
                            if (planEntry.End == this[i].End)
                            {
                                this[i].Power = planEntry.Power;
                                this[i].RequestTime = planEntry.RequestTime;
                                index = -1;
                                break;
                            }
                            else if (planEntry.End < this[i].End)
                            {
                                index = i;
                                break;
                            }
                            else
                            {
                                // The new entry ends later, so move past any further entries with
                                // the same Start before choosing the slot after them.
                                if (Count != i + 1 && this[i + 1].Start == planEntry.Start)
                                {
                                    continue;
                                }
                            }
                            index = i + 1;
                            break;
                        }
                        // The existing entry starts earlier; the slot after it is the candidate,
                        // and if no later entry stops the loop it becomes the append position.
                        index = i + 1;
                    }
                    // -1 marks an in-place update, so nothing is inserted.
                    if (index != -1)
                    {
                        Insert(index, planEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Among entries covering the instant (Start inclusive, End exclusive), returns the one
        /// with the latest RequestTime; on a tie the later one in the list wins because of &lt;=,
        /// and null comes back when none covers it.
        /// </summary>
        public PowerPlanEntry GetPlanAt(DateTime dateTimeUtc)
        {
            lock (_lockObj)
            {
                PowerPlanEntry rv = null;
                foreach (var planEntry in this)
                {
                    if (planEntry.Start <= dateTimeUtc && planEntry.End > dateTimeUtc)
                    {
                        if ((rv == null)||(rv.RequestTime <= planEntry.RequestTime))
                        {
                            rv = planEntry;
                        }
                    }
                }
                return rv;
            }
        }

        public PowerPlanning()
        {
        }

        /// <summary>
        /// A null reader leaves the plan empty and Valid false.
        /// </summary>
        public PowerPlanning(XmlReader xmlReader)
        {
            DateTime cachedNowUtc = CompasStaticVars.CachedNow.ToUniversalTime();
            if (xmlReader == null)
            {
                return;
            }
            xmlReader.Read();
            // Skips the XML declaration node if the document starts with one.
            if (xmlReader.Name.ToLower() == "xml")
            {
                xmlReader.Read();
            }
            xmlReader.MoveToContent();
            if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "CommandRequest"))
            {
                // EAN and unitName may appear anywhere inside the request; each CommandDetail
                // becomes at most one entry.
                while (xmlReader.Read())
                {
                    if (xmlReader.Name == "EAN")
                    {
                        var value = xmlReader.ReadString();
                        Ean = value;
                    }
                    else if (xmlReader.Name == "unitName")
                    {
                        var value = xmlReader.ReadString();
                        UnitName = value;
                    }
                    else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "CommandDetail")
                    {
                        var xmlReaderSub = xmlReader.ReadSubtree();
                        string power = "";
                        string start = "";
                        string end = "";
                        // Each node's text is read and kept only when the current name is Power,
                        // Start or End; a repeated tag overwrites the earlier value.
                        while (xmlReaderSub.Read())
                        {
                            string value = xmlReaderSub.ReadString();
                            if (xmlReaderSub.Name == "Power")
                            {
                                power = value;
                            }
                            else if (xmlReaderSub.Name == "Start")
                            {
                                start = value;
                            }
                            else if (xmlReaderSub.Name == "End")
                            {
                                end = value;
                            }
                        }
                        // powerInt starts at 0 and is written only by the parse helper.
                        int powerInt = 0;
                        SomeFunctions.TryParseAndWriteInt(power, ref powerInt, true, int.MinValue, int.MaxValue);
                        DateTime startUtc = DateTimeOptimized.ParseToUtcUnknownExactFormat(start);
                        DateTime endUtc = DateTimeOptimized.ParseToUtcUnknownExactFormat(end);
                        // Details with an empty or reversed time span are dropped without notice.
                        if (startUtc < endUtc)
                        {
                            var powerPlanEntry = new PowerPlanEntry(startUtc, endUtc, powerInt, cachedNowUtc);
                            Add(powerPlanEntry);
                        }
                    }
                }
            }
            // Reached for any non-null reader that did not throw, also when the root element was
            // not CommandRequest.
            Valid = true;
        }

        /// <summary>
        /// commandsProcessed is Valid as lowercase true or false; EAN and unitName are XML-escaped.
        /// </summary>
        public string GetResponse()
        {
            return "<CommandResponse><EAN>" + SecurityElement.Escape(Ean) +
                   "</EAN><unitName>" + SecurityElement.Escape(UnitName) +
                   "</unitName><commandsProcessed>" + Valid.ToString(CompasStaticVars.TheCultureInfo).ToLower() + "</commandsProcessed></CommandResponse>";
        }

        /// <summary>
        /// A missing start defaults to receivedTime and a missing end to start plus 62 minutes,
        /// e.g. received at 10:00 with neither given yields 10:00-11:02; RequestTime is
        /// receivedTime and Valid stays false.
        /// </summary>
        public PowerPlanning(PowerPlanSetpointReq setPoint, DateTime receivedTime)
        {
            Ean = setPoint.ean;
            UnitName = setPoint.unitName;
            DateTime startUtc;
            if (!string.IsNullOrEmpty(setPoint.start))
            {
                startUtc = DateTimeOptimized.ParseToUtcUnknownExactFormat(setPoint.start);
            }
            else
            {
                startUtc = receivedTime;
            }
            DateTime endUtc;
            if (!string.IsNullOrEmpty(setPoint.end))
            {
                endUtc = DateTimeOptimized.ParseToUtcUnknownExactFormat(setPoint.end);
            }
            else
            {
                endUtc = startUtc.AddMinutes(62);
            }
            PowerPlanEntry powerPlanEntry = new PowerPlanEntry(startUtc, endUtc, setPoint.power_kw, receivedTime);
            Add(powerPlanEntry);
        }
    }
}
