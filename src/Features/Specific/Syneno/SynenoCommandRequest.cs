/*
 * Holds the power commands of one Syneno command request: the constructor parses them from a
 * CommandRequest XML document, MergeWith folds a newly parsed request into a long-lived one kept
 * sorted by Start then End, and GetPlanAt picks the command in force at a given time. One private
 * lock object guards the list in GetCopyArray, MergeWith and GetPlanAt, so readers see either the
 * state before or after a whole merge. GetResponse builds the XML acknowledgement from Ean,
 * UnitName and Valid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.Specific.Syneno
{
    public class SynenoCommandRequest : List<SynenoCommandDetail>
    {
        public string Ean;
        public string UnitName;
        public bool Valid;
        /// <summary>
        /// Created in both constructors; every list access in the locked methods goes through it.
        /// </summary>
        object lockObj;

        /// <summary>
        /// Returns a new array holding the same detail objects, so later Power or RequestTime
        /// updates from MergeWith are still visible through it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SynenoCommandDetail[] GetCopyArray()
        {
            lock (lockObj)
            {
                return ToArray();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MergeWith(SynenoCommandRequest newCommandRequest)
        {
            // These fields are replaced by the incoming values, even when the incoming request
            // lacks them.
            UnitName = newCommandRequest.UnitName;
            Ean = newCommandRequest.Ean;
            // Insert new commands getted, update old command if already exist

            lock (lockObj)
            {
                // To keep a limited amount of values in this list
                DateTime limitKeepHistory = TimeMgr.CachedNow.AddHours(-48);
                // Walks backwards so RemoveAt does not shift entries that have not been checked
                // yet; entries whose End is more than 48 hours before the cached now are dropped.
                for (int cpt = Count - 1; cpt >= 0; cpt--)
                {
                    if (this[cpt].End < limitKeepHistory)
                    {
                        RemoveAt(cpt);
                    }
                }

                foreach (SynenoCommandDetail detail in newCommandRequest)
                {
                    int cptPlaceToAdd = 0;
                    bool stopProcess = false;
                    // Finds where the new detail goes so the list stays ordered by Start, then by
                    // End. On an empty list the loop never runs and the detail goes at index 0.
                    // Example: list [10:00-11:00, 12:00-13:00], new 12:00-12:30: index 0 has an
                    // earlier Start, so the place becomes 1; index 1 has the same Start and a
                    // later End, so the detail goes at 1, ahead of 12:00-13:00.
                    for (int cpt = 0; cpt < Count; cpt++)
                    {
                        if (this[cpt].Start > detail.Start)
                        {
                            cptPlaceToAdd = cpt;
                            break;
                        }
                        else if (this[cpt].Start == detail.Start)
                        {
                            // if equal: if time stamp is renvoyed without changed, just redefine
                            if (detail.End == this[cpt].End)
                            {
                                // Same Start and End counts as the same command sent again, so it
                                // is updated in place and no duplicate is added.
                                this[cpt].Power = detail.Power;
                                this[cpt].RequestTime = detail.RequestTime;
                                stopProcess = true;
                                break;
                            }
                            else if (detail.End < this[cpt].End)
                            {
                                cptPlaceToAdd = cpt;
                                break;
                            }
                            else
                            {
                                // When the next entry also shares this Start, the scan goes on so
                                // the detail lands after every same-Start entry with a smaller
                                // End.
                                if (Count != cpt + 1 && this[cpt + 1].Start == detail.Start)
                                {
                                    continue;
                                }
                                else
                                {
                                    cptPlaceToAdd = cpt + 1;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Every existing entry that starts earlier pushes the place one
                            // further; if all start earlier, the detail is appended at Count.
                            cptPlaceToAdd = cpt + 1;
                            continue;
                        }
                    }

                    if (!stopProcess)
                    {
                        Insert(cptPlaceToAdd, detail);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no command covers the time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SynenoCommandDetail GetPlanAt(DateTime dateTime)
        {
            lock (lockObj)
            {
                SynenoCommandDetail planToReturn = null;
                foreach (SynenoCommandDetail plan in this)
                {
                    // The interval is half-open: a command ending exactly at dateTime does not
                    // apply, so back-to-back commands never both match.
                    if (plan.Start <= dateTime && plan.End > dateTime)
                    {
                        if (planToReturn == null || planToReturn.RequestTime <= plan.RequestTime) // May receive two planes, one in contradiction with the other, in this case use the last one
                        {
                            planToReturn = plan;
                        }
                    }
                }
                return planToReturn;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SynenoCommandRequest()
        {
            lockObj = new object();
        }

        /// <summary>
        /// All details built here get the same RequestTime, the cached now at parse time, which
        /// GetPlanAt later uses to choose among overlapping commands.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SynenoCommandRequest(XmlReader xmlReader)
        {
            lockObj = new object();
            DateTime dateTimeNow = TimeMgr.CachedNow;
            // A null reader yields an empty request with Valid left false.
            if (xmlReader == null)
            {
                return;
            }

            // Skips an XML declaration node, then MoveToContent positions the reader on the root
            // element.
            xmlReader.Read();
            if (xmlReader.Name.ToLower() == "xml")
            {
                xmlReader.Read();
            }
            xmlReader.MoveToContent();

            // Any other root element leaves the list empty, but Valid is still set to true below.
            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "CommandRequest")
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.Name == "EAN")
                    {
                        string data = xmlReader.ReadString();
                        Ean = data;
                    }
                    else if (xmlReader.Name == "unitName")
                    {
                        string data = xmlReader.ReadString();
                        UnitName = data;
                    }
                    else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "CommandDetail")
                    {
                        // ReadSubtree confines the inner loop to this CommandDetail, so its Power,
                        // Start and End are not taken from a neighbouring detail.
                        XmlReader commandDetailElement = xmlReader.ReadSubtree();
                        string power = "";
                        string start = "";
                        string end = "";
                        string data;
                        while (commandDetailElement.Read())
                        {
                            // The text is read for every node, but only Power, Start and End
                            // children are kept; the last occurrence of each wins.
                            data = commandDetailElement.ReadString();
                            if (commandDetailElement.Name == "Power")
                            {
                                power = data;
                            }
                            else if (commandDetailElement.Name == "Start")
                            {
                                start = data;
                            }
                            else if (commandDetailElement.Name == "End")
                            {
                                end = data;
                            }
                        }

                        // Starts at 0 before the helper tries to parse the Power text.
                        int powerInt = 0;
                        SomeFunctions.TryParseAndWriteInt(power, ref powerInt, true, int.MinValue, int.MaxValue);
                        // Start and end time stamps are UTC
                        // Do not use DateTimeStyles.AdjustToUniversal, because tested, messing with the time where DST has changed
                        //http://stackoverflow.com/questions/8732972/why-cant-datetime-tryparse-recognize-a-valid-utc-datetime-string-in-shortdatefor
                        DateTime startInt = DateTime.Parse(start, StringMgr.TheCultureInfo);
                        // A missing or malformed Start or End throws FormatException and aborts
                        // the whole request.
                        DateTime endInt = DateTime.Parse(end, StringMgr.TheCultureInfo);
                        // Details whose Start is not strictly before End are dropped without
                        // error.
                        if (startInt < endInt)
                        {
                            SynenoCommandDetail detail = new SynenoCommandDetail(startInt, endInt, powerInt, dateTimeNow);
                            Add(detail);
                        }
                    }
                }
            }

            Valid = true; // here was a test but this test broke all and dit not permit to receive valid command request. Caution when working on XML reading..
        }

        /// <summary>
        /// Valid is written as lowercase true or false; Ean and UnitName are escaped so XML special
        /// characters in them cannot break the response.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetResponse()
        {
            string response = "<CommandResponse>" +
                "<EAN>" + SecurityElement.Escape(Ean) + "</EAN>" +
                "<unitName>" + SecurityElement.Escape(UnitName) + "</unitName>" +
                "<commandsProcessed>" + Valid.ToString(StringMgr.TheCultureInfo).ToLower() + "</commandsProcessed>" +
                "</CommandResponse>";
            return response;
        }
    }

    /// <summary>
    /// Plain mutable record; MergeWith rewrites Power and RequestTime on an existing instance when
    /// the same Start and End arrive again.
    /// </summary>
    public class SynenoCommandDetail
    {
        public int Power;
        public DateTime Start;
        public DateTime End;
        public DateTime RequestTime;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SynenoCommandDetail(DateTime start, DateTime end, int power, DateTime requestTime)
        {
            Power = power;
            Start = start;
            End = end;
            RequestTime = requestTime;
        }
    }
}
