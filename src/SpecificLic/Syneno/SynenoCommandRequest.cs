/*
 * Keeps a list of power commands parsed from a CommandRequest XML document, together with its EAN
 * and unit name. MergeWith folds a newer request into this one, keeping entries ordered by Start
 * and then End. GetPlanAt finds the command active at a given moment. GetResponse builds the XML
 * reply that reports Valid back to the sender. Copying, merging and lookup all lock on lockObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZalmeMex.Monitoring;

namespace ZalmeMex.SpecificLic.Syneno
{
    public class SynenoCommandRequest : List<SynenoCommandDetail>
    {
        public string Ean;
        public string UnitName;
        public bool Valid = false;
        private object lockObj = new object();

        public SynenoCommandDetail[] GetCopyArray()
        {
            lock (lockObj)
            {
                // Returns a snapshot taken under the lock, so the caller can iterate it while
                // merges change the list.
                return this.ToArray();
            }
        }

        public void MergeWith(SynenoCommandRequest newCommandRequest)
        {
            // EAN and unit name always take the newer request's values, even when that request
            // holds no details.
            UnitName = newCommandRequest.UnitName;
            Ean = newCommandRequest.Ean;
            lock (lockObj)
            {

                // Drops entries whose End is more than 48 hours before the cached current time.
                // The loop runs backwards so RemoveAt does not shift entries not yet visited.
                DateTime limit = CompasStaticVars.CachedNow.AddHours(-48);
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (this[i].End < limit)
                    {
                        this.RemoveAt(i);
                    }
                }

                foreach (SynenoCommandDetail edet in newCommandRequest)
                {
                    // Scans in order to find the slot for the new entry. Example: with windows
                    // starting at 08:00 and 10:00, a 09:30 entry sets the slot to 1 after the
                    // first and breaks at the second, landing between them. An entry later than
                    // all of them ends at Count, and an empty list gives 0.
                    int insertmemonr = 0;
                    for (int i = 0; i < this.Count; i++)
                    {
                        if (this[i].Start > edet.Start)
                        {
                            insertmemonr = i;
                            break;
                        }
                        else if (this[i].Start == edet.Start)
                        {
                            // An identical window is updated in place with the new power and
                            // request time, and -1 stops the insert so no duplicate appears.
                            if (edet.End == this[i].End)
                            {
                                this[i].Power = edet.Power;
                                this[i].RequestTime = edet.RequestTime;
                                insertmemonr = -1;
                                break;
                            }
                            else if (edet.End < this[i].End)
                            {
                                insertmemonr = i;
                                break;
                            }
                            else
                            {
                                // A longer entry with the same Start goes after this one, unless
                                // the next entry shares that Start too. In that case the scan
                                // continues, so entries with equal starts stay ordered by End.
                                if (Count == i + 1 || this[i + 1].Start != edet.Start)
                                {
                                    insertmemonr = i + 1;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            insertmemonr = i + 1;
                        }
                    }
                    if (insertmemonr != -1)
                    {
                        this.Insert(insertmemonr, edet);
                    }
                }
            }
        }

        public SynenoCommandDetail GetPlanAt(DateTime dateTime)
        {
            lock (lockObj)
            {
                // The window is half open, so a command ending at 10:00 does not cover 10:00
                // itself. Among matches the latest RequestTime wins, and on a tie the later one in
                // the list wins. Null means no command covers the moment.
                SynenoCommandDetail ret = null;
                foreach (SynenoCommandDetail edet in this)
                {
                    if (edet.Start <= dateTime && edet.End > dateTime)
                    {
                        if (ret == null || ret.RequestTime <= edet.RequestTime)
                        {
                            ret = edet;
                        }
                    }
                }
                return ret;
            }
        }
        public SynenoCommandRequest()
        {
            lockObj = new object();
        }
        public SynenoCommandRequest(XmlReader xmlReader)
        {
            lockObj = new object();
            // One timestamp is taken before parsing and becomes the RequestTime of every detail in
            // this request.
            DateTime start = CompasStaticVars.CachedNow;
            if (xmlReader == null)
            {
                //valid=false bydefault  
                return;
            }
            //Make sure our reader should point to the first node after the decleration
            xmlReader.Read();
            // Skips the declaration node when present; MoveToContent then moves to the root
            // element.
            if (xmlReader.Name.ToLower() == "xml")
            {
                //read to main config
                xmlReader.Read();
            }
            xmlReader.MoveToContent();

            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "CommandRequest")
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.Name == "EAN")
                    {
                        string ban = xmlReader.ReadString();
                        Ean = ban;
                    }
                    else if (xmlReader.Name == "unitName")
                    {
                        string bunit = xmlReader.ReadString();
                        UnitName = bunit;
                    }
                    else if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "CommandDetail")
                    {
                        // The text of each node in the CommandDetail subtree is stored by node
                        // name into suri, suen or suse, giving the Power, Start and End strings.
                        XmlReader subtree = xmlReader.ReadSubtree();
                        string suri = "";
                        string suen = "";
                        string suse = "";
                        while (subtree.Read())
                        {
                            string us = subtree.ReadString();
                            if (subtree.Name == "Power")
                            {
                                {
                                    suri = us;
                                }

                            }
                            else if (subtree.Name == "Start")
                            {

                                {
                                    suen = us;
                                }

                            }
                            else if (subtree.Name == "End")
                            {

                                {
                                    suse = us;
                                }

                            }

                        }

                        int iri = 0;
                        ZalmeMex.Elements.SomeFunctions.TryParseAndWriteInt(suri, ref iri, true, int.MinValue, int.MaxValue);
                        // Start and End are parsed with the shared culture. A parse failure throws
                        // out of the constructor.
                        DateTime dten = DateTime.Parse(suen, CompasStaticVars.TheCultureInfo);
                        DateTime dtse = DateTime.Parse(suse, CompasStaticVars.TheCultureInfo);
                        // A detail is kept only when Start is strictly before End; empty or
                        // reversed windows are dropped without error.
                        if (dten < dtse)
                        {
                            SynenoCommandDetail edet = new SynenoCommandDetail(dten, dtse, iri, start);
                            this.Add(edet);
                        }
                    }
                }

            }
            // Reached whenever the reader is not null and parsing does not throw, whatever the
            // root element was; a null reader leaves Valid false.
            Valid = true;

        }
        public string GetResponse()
        {
            // EAN and unit name are escaped for XML, and Valid is written in lowercase, so the
            // reply carries true or false.
            return "<CommandResponse><EAN>" + System.Security.SecurityElement.Escape(Ean) + "</EAN><unitName>" + System.Security.SecurityElement.Escape(UnitName) + "</unitName><commandsProcessed>" + this.Valid.ToString(CompasStaticVars.TheCultureInfo).ToLower() + "</commandsProcessed></CommandResponse>";
        }
    }
}
