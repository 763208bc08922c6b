/*
 * Builds the XML documents the device serves or stores: site data records, the configuration, the
 * inventory, per-product manuals and a CAN interface status block, each written into an in-memory
 * stream with the shared writer settings. Events queued by other threads through AddEventToAppend
 * are turned by SaveFilesIfNecessary, on every tenth call or on request, into one-line event
 * elements, which are either appended to the flat events file or, after the site's event lists are
 * reduced, used to rewrite it through a temporary file. Data records are archived with a
 * timestamped name, either inline or on a below-normal-priority thread, and the busy flags stop
 * overlapping writes. RegisterContent exposes several of these documents as virtual files of the
 * content manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Threads;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ZalmeMex.Optimization;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Xml
{
    /// <summary>
    /// Creates the XML subfile contents.
    /// </summary>
    public class XmlGenerator : CompasFeature, IGenerateContent
    {
        /// <summary>
        /// Chooses whether GetSiteXmlMemoryStream adds xml-stylesheet processing instructions; None
        /// writes plain XML.
        /// </summary>
        public enum EXmlStyleSheet
        {
            None,
            ForWebXls,
        }

        /// <summary>
        /// If true, the old file will be deleted.
        /// This bool is a trigger, that is to be set after the first boot
        /// after the update.
        /// </summary>
        public bool MustDeleteOldFileEvents;

        /// <summary>
        /// If true, the event file is rewritten fully instead of appended.
        /// </summary>
        public bool MustRecreateEventsFlatFile;
        /// <summary>
        /// Queue of events waiting to be written to the flat events file. It is filled from other
        /// threads, so every read, copy or clear of it takes a lock on the list itself.
        /// </summary>
        private readonly List<EventToAppend> _listEventsToAppend = new List<EventToAppend>();
        /// <summary>
        /// Shared by every generator here. CloseOutput is false, so disposing an XmlWriter leaves
        /// the target MemoryStream open and returnable; the encoding writes UTF-8 without a byte
        /// order mark.
        /// </summary>
        public static readonly XmlWriterSettings DefaultXmlWriterSettings = new XmlWriterSettings
        {
            CloseOutput = false,
            Encoding = new UTF8Encoding(false),
            Indent = true,
        };

        public XmlGenerator(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals, "Xml Generator", null)
        {
        }

        public override string FeatureDescription()
        {
            return "XML content generator";
        }

        /// <summary>
        /// Only queues the event; nothing reaches the disk until SaveEvents drains the queue
        /// through GetEventMemoryStream.
        /// </summary>
        public void AddEventToAppend(EventToAppend eventToAppend)
        {
            lock (_listEventsToAppend)
            {
                _listEventsToAppend.Add(eventToAppend);
            }
        }

        /// <summary>
        /// Writes one InterfaceStatus element holding a child per physical CAN channel, named from
        /// the driver id (for example "CanBus-0"), whose attributes carry the send, receive and
        /// error-flag counters formatted with the shared culture. With no channels the element is
        /// written empty. The caller must already have an element or document open on the writer.
        /// </summary>
        public void AppendInterfaceStatus(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("InterfaceStatus"); //2
            foreach (PhysicalCANChannel pcc in CompasGlobals.CanMgr.PhysicalCANChannels)
            {
                xmlWriter.WriteStartElement("CanBus-" + pcc.CanDriverId);//3
                xmlWriter.WriteStartAttribute("SentByDriver");
                xmlWriter.WriteString(pcc.TheEflgCounter.SentCounterDriver.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("SentByCompas");
                xmlWriter.WriteString(pcc.SentCounterCompas.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("ReceivedByDriver");
                xmlWriter.WriteString(pcc.TheEflgCounter.ReceivedCounterDriver.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("ReceivedByCompas");
                xmlWriter.WriteString(pcc.ReceivedCounterCompas.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Rx1Ovr");
                xmlWriter.WriteString(pcc.TheEflgCounter.Rx1Ovr.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Rx0Ovr");
                xmlWriter.WriteString(pcc.TheEflgCounter.Rx0Ovr.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Txb0");
                xmlWriter.WriteString(pcc.TheEflgCounter.Txb0.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Txep");
                xmlWriter.WriteString(pcc.TheEflgCounter.Txep.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Rxep");
                xmlWriter.WriteString(pcc.TheEflgCounter.Rxep.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Txwar");
                xmlWriter.WriteString(pcc.TheEflgCounter.Txwar.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Rxwar");
                xmlWriter.WriteString(pcc.TheEflgCounter.Rxwar.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute("Ewarn");
                xmlWriter.WriteString(pcc.TheEflgCounter.Ewarn.ToString(StringMgr.TheCultureInfo));
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteEndElement(); //3
            }

            xmlWriter.WriteEndElement(); // 2
        }

        /// <summary>
        /// Writes the inventory element into a fresh MemoryStream. The stream is left positioned at
        /// its end, so a reader must rewind it; ToArray is unaffected.
        /// </summary>
        public MemoryStream GetXmlTextWriterInventory() 
        {
            MemoryStream ms = new MemoryStream();
            using (XmlWriter xmlWriter = XmlWriter.Create(ms, DefaultXmlWriterSettings))
            {
                xmlWriter.WriteStartDocument(true);
                CompasGlobals.InventoryMgr.AddInventoryElement(xmlWriter, true);
                xmlWriter.WriteEndDocument();
                xmlWriter.Flush();
                xmlWriter.Close();
            }
            return ms;
        }

        /// <summary>
        /// Fills a MemoryStream with the site tree as seen through the EtsiXmlInfo filter, down to
        /// ei.Level. When data records are requested, the recorder's last processed time is
        /// snapshotted for the asked resolutions before the site is walked.
        /// </summary>
        public MemoryStream GetSiteXmlMemoryStream(EtsiXmlInfo ei, EXmlStyleSheet styleSheet)
        {
            int askedTick = TimeMgr.CachedTickCount;

            MemoryStream ms = new MemoryStream();//Important not to use using(...) since we want to send it afterwards(webserver), and the using would dispose the stream...
            using (XmlWriter xmlWriter = XmlWriter.Create(ms, DefaultXmlWriterSettings))
            {
                xmlWriter.WriteStartDocument(true);
                // The ForWebXls style emits several alternative stylesheet locations for the same
                // XSLT, the last built from the configured network address and web server port.
                if (styleSheet == EXmlStyleSheet.ForWebXls)
                {
                    xmlWriter.WriteProcessingInstruction("xml-stylesheet", "href=\"ES202336_ToXLS.xslt\" type=\"text/xsl\"");
                    xmlWriter.WriteProcessingInstruction("xml-stylesheet", "href=\"http://127.0.0.1/ES202336_ToXLS.xslt\" type=\"text/xsl\"");
                    xmlWriter.WriteProcessingInstruction("xml-stylesheet", "href=\"http://127.0.0.1:8080/ES202336_ToXLS.xslt\" type=\"text/xsl\"");
                    xmlWriter.WriteProcessingInstruction("xml-stylesheet", "href=\"http://127.0.0.1:82/ES202336_ToXLS.xslt\" type=\"text/xsl\"");
                    xmlWriter.WriteProcessingInstruction("xml-stylesheet", "href=\"http://" + CompasGlobals.NetworkConfig.EntWantedIpAddress.Value + ":" + CompasGlobals.WebServer.EntPort.Value + "/ES202336_ToXLS.xslt\" type=\"text/xsl\"");
                }

                if (ei.GetDataRecord)
                {
                    CompasGlobals.DataRecorder.SnapshotLastProcessedDateTime(ei.Resolutions);
                }

                EquipmentXml.XmlWriterAddNodeInfo(ei, CompasGlobals.Site, xmlWriter, true, ei.Level);

                xmlWriter.WriteEndDocument();
                xmlWriter.Flush();
            }

            // Elapsed ticks for the build; the value is only passed to GC.KeepAlive.
            int us2 = (TimeMgr.CachedTickCount - askedTick);
            GC.KeepAlive(us2);

            return ms;
        }

        /// <summary>
        /// Gets the configuration xml memory stream.
        /// </summary>
        /// <returns></returns>
        private MemoryStream GetConfigurationXmlMemoryStream(bool clean)
        {

            // Passing a null EtsiXmlInfo writes the configuration without a filter object.
            return GetConfigurationXmlMemoryStream(clean, null);
        }

        /// <summary>
        /// The equipment configuration tree is refreshed from the live site before it is written,
        /// so the output reflects the current state; clean is passed through to that refresh.
        /// </summary>
        public MemoryStream GetConfigurationXmlMemoryStream(bool clean, EtsiXmlInfo etsiInfo)
        {
            int askedTick = TimeMgr.CachedTickCount;

            MemoryStream ms = new MemoryStream();//Important not to use using(...) since we want to send it afterwards(webserver), and the using would dispose the stream...
            using (XmlWriter xmlWriter = XmlWriter.Create(ms, DefaultXmlWriterSettings))
            {
                xmlWriter.WriteStartDocument(true);

                CompasGlobals.Site.EquipmentConfig.UpdateEquipmentConfigInfoRecursive(CompasGlobals.Site, clean);

                CompasGlobals.ConfigurationMgr.SiteConfig.XmlWriterAddEquipmentConfigInfo(xmlWriter, etsiInfo);

                xmlWriter.WriteEndDocument();
                xmlWriter.Flush();
                xmlWriter.Close();
            }

            int us = (TimeMgr.CachedTickCount - askedTick);
            GC.KeepAlive(us);

            return ms;
        }


        /// <summary>
        /// Create the event file in memory
        /// </summary>
        /// <returns></returns>
        private MemoryStream GetEventMemoryStream()
        {
            // The StreamWriter's using block closes msFile when it ends, so the returned stream is
            // already closed; callers can still use ToArray on it, which is how AppendMemoryStream
            // and SaveMemoryStream read it.
            MemoryStream msFile = new MemoryStream();
            using (StreamWriter swFile = new StreamWriter(msFile, new UTF8Encoding(false)))
            {
                // The queue is copied and cleared under the lock, so formatting and file writing
                // run without holding it, and events queued meanwhile wait for the next save.
                List<EventToAppend> listEventsToAppend = new List<EventToAppend>();

                lock (_listEventsToAppend)
                {
                    foreach (EventToAppend ev in _listEventsToAppend)
                    {
                        listEventsToAppend.Add(ev);
                    }
                    _listEventsToAppend.Clear();
                }

                // On a full rewrite the events are ordered by their id since startup, so the new
                // file lists them in creation order.
                if (MustRecreateEventsFlatFile)
                {
                    listEventsToAppend.Sort(delegate(EventToAppend a, EventToAppend b) { return a.ElementEvent.UniqueIdSinceStartup.CompareTo(b.ElementEvent.UniqueIdSinceStartup); });
                }

                foreach (EventToAppend eventToAppend in listEventsToAppend)
                {
                    // Each event becomes one line such as <event path="..." id="3" datetime="..."
                    // severity_type="..." severity_level="2" type="..." >name</event>; path,
                    // group, subgroup and name are escaped by ReplaceWithXmlEscapeCharacters.
                    StringBuilder flatOneEventText = new StringBuilder();
                    flatOneEventText.Append("<event");
                    flatOneEventText.Append(" path=\"" + ReplaceWithXmlEscapeCharacters(eventToAppend.Path) + "\"");
                    flatOneEventText.Append(" id=\"" + eventToAppend.ElementEvent.Id.ToString(StringMgr.TheCultureInfo) + "\"");
                    flatOneEventText.Append(" datetime=\"" + DateTimeOptimized.ToStringKindUtcToIso(eventToAppend.ElementEvent.Time, ETimeZone.Utc) + "\"");
                    flatOneEventText.Append(" severity_type=\"" + SomeEnum.SeverityTypeToString(eventToAppend.ElementEvent.TheEventSeverityType) + "\"");
                    flatOneEventText.Append(" severity_level=\"" + eventToAppend.ElementEvent.TheEventSeverityLevel.ToString(StringMgr.TheCultureInfo) + "\"");
                    flatOneEventText.Append(" type=\"" + SomeEnum.EventTypeToString(eventToAppend.ElementEvent.EventType) + "\" ");

                    UInt32 alarmId = eventToAppend.ElementEvent.AlarmId;
                    // An alarm id of zero means no alarm and the attribute is left out; group and
                    // subgroup are likewise written only when not the empty string handle.
                    if (alarmId != 0)
                    {
                        flatOneEventText.Append(" alarm_id=\"" + alarmId + "\"");
                    }

                    if (eventToAppend.ElementEvent.GroupPtr != CStrApi.Empty)
                    {
                        flatOneEventText.Append(" group=\"" + ReplaceWithXmlEscapeCharacters(eventToAppend.ElementEvent.GroupPtr.Str) + "\"");
                    }

                    if (eventToAppend.ElementEvent.SubgroupPtr != CStrApi.Empty)
                    {
                        flatOneEventText.Append(" subgroup=\"" + ReplaceWithXmlEscapeCharacters(eventToAppend.ElementEvent.SubgroupPtr.Str) + "\"");
                    }

                    // Newlines in the name become spaces, so each event takes exactly one line of
                    // the flat file.
                    flatOneEventText.Append(">" + ReplaceWithXmlEscapeCharacters(eventToAppend.ElementEvent.NamePtr.Str).Replace("\n", " "));
                    flatOneEventText.Append("</event>");
                    swFile.WriteLine(flatOneEventText.ToString());
                }
                swFile.Flush();
            }

            return msFile;
        }

        /// <summary>
        /// Replaces the illegal characters.
        /// </summary>
        internal static string ReplaceWithXmlEscapeCharacters(string inputString)
        {
            // A null input throws at the first Replace. Example: a<b & 'c' becomes a&lt;b &amp;
            // &apos;c&apos;.
            string s = inputString;
            // The ampersand must be replaced first, or the entities added below would be escaped a
            // second time. For example, "<" becomes "&lt;" and not "&amp;lt;".
            s = s.Replace("&", "&amp;");
            s = s.Replace("'", "&apos;");
            s = s.Replace("\"", "&quot;");
            s = s.Replace("<", "&lt;");
            s = s.Replace(">", "&gt;");

            return s;
        }
        

        /// <summary>
        /// Saves a memory stream as a file 
        /// </summary>
        public void SaveMemoryStream(MemoryStream ms, string fileName)
        {
            // Copies the whole buffer regardless of the stream position. FileMode.Create truncates
            // an existing file, so the file holds exactly these bytes; the file system commit runs
            // after the file is closed.
            byte[] fileBytes = ms.ToArray();
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                stream.Write(fileBytes, 0, fileBytes.Length);
                stream.Flush();
            }

            PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
        }

        /// <summary>
        /// Appends a memory stream to a file 
        /// </summary>
        private void AppendMemoryStream(MemoryStream ms, string fileName)
        {
            // Same as SaveMemoryStream but with FileMode.Append, which creates the file if absent
            // and adds the bytes at its end.
            byte[] fileBytes = ms.ToArray();
            using (FileStream stream = new FileStream(fileName, FileMode.Append))
            {
                stream.Write(fileBytes, 0, fileBytes.Length);
                stream.Flush();
            }

            PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
        }

        /// <summary>
        /// Saves the configuration.
        /// </summary>
        public bool SaveConfiguration(bool clean)
        {
            // Writes the current configuration to configuration.xml in the user path; any failure
            // while saving is logged and reported as false instead of thrown.
            using (MemoryStream sitexml = CompasGlobals.XmlGenerator.GetConfigurationXmlMemoryStream(clean))
            {
                try
                {
                    SaveMemoryStream(sitexml, CompasGlobals.FileMgr.GetFullPathUser(@"\configuration.xml"));
                    return true;
                }
                catch (Exception e)
                {
                    CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Decides whether the flat events file must be rebuilt: either more than 250 events
        /// qualify for cleaning and the system has been up for over three minutes, or a full
        /// rewrite was forced. In both cases the pending queue is cleared before the recursive
        /// reduce call, so the queue holds only what that call adds, and MustRecreateEventsFlatFile
        /// tells SaveEvents to replace the file.
        /// </summary>
        private void CountAndReduceEvents()
        {
            int eventCountForCleaning = 0;
            int totalEventCount = 0;
            int equipmentCount = 0;

            // With no site loaded nothing is counted and a forced rewrite stays pending for a
            // later call.
            if (CompasGlobals.SiteMgr.Site == null)
            {
                return;
            }

            CompasGlobals.SiteMgr.Site.CountEquipmentEventsRecursive(ref equipmentCount, ref totalEventCount, ref eventCountForCleaning);

            if (eventCountForCleaning > 250)
            {
                var upTime = TimeMgr.GetUpTime();
                if (upTime.TotalMinutes > 3)
                {
                    // Clearing the force flag here keeps the block below from reducing and
                    // requeueing a second time in the same pass.
                    _forceFullRewrite = false;
                    lock (_listEventsToAppend)
                    {
                        _listEventsToAppend.Clear();
                    }

                    CompasGlobals.SiteMgr.Site.ReduceEventListToMinAndAddToListToAppendRecursive();
                    MustRecreateEventsFlatFile = true;
                }
            }

            if (_forceFullRewrite)
            {
                _forceFullRewrite = false;
                lock (_listEventsToAppend)
                {
                    _listEventsToAppend.Clear();
                }

                CompasGlobals.SiteMgr.Site.ReduceEventListToMinAndAddToListToAppendRecursive();
                MustRecreateEventsFlatFile = true;
            }
        }

        /// <summary>
        /// Re-entry guard for SaveFilesIfNecessary; also reported through IsBusyWritingFiles.
        /// </summary>
        private bool _savingFiles;

        /// <summary>
        /// Call count of SaveFilesIfNecessary, used to space states saves (every 5th call) and
        /// events saves (every 10th).
        /// </summary>
        private int _counter;
        private bool _forceSaveEvents;
        private bool _forceFullRewrite;

        /// <summary>
        /// Blocks, polling every 50 ms, until SaveFilesIfNecessary has run the events save and
        /// cleared _forceSaveEvents; it returns only when another thread calls
        /// SaveFilesIfNecessary.
        /// </summary>
        public void ForceEventsSaveSync(bool forceFullRewrite)
        {
            if (forceFullRewrite)
            {
                _forceFullRewrite = true;
            }

            _forceSaveEvents = true;
            while (_forceSaveEvents)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Only raises the flag; the save happens on the next SaveFilesIfNecessary call.
        /// </summary>
        public void ForceEventsSaveAsync()
        {
            _forceSaveEvents = true;
        }

        /// <summary>
        /// True while events or states are being saved or while a records save is in progress,
        /// inline or threaded.
        /// </summary>
        public bool IsBusyWritingFiles
        {
            get
            {
                return _savingFiles || _isSavingRecords;
            }
        }

        /// <summary>
        /// Saving XML
        /// </summary>
        public void SaveFilesIfNecessary()
        {
            // A call made while a previous one is still running returns at once without counting.
            if (_savingFiles)
            {
                return;
            }

            try
            {
                _savingFiles = true;

                // Example: calls 5, 10, 15 and 20 check the stored states, while calls 10 and 20,
                // or any call with a forced save pending, also save the events.
                _counter++;
                if (_counter%5 == 0)
                {
                    if (CompasGlobals.StoredStates.StatesNeedsToBeAppenend)
                    {
                        CompasGlobals.StoredStates.SaveStates();
                    }
                 }

                if ((_counter%10) == 0 || _forceSaveEvents)
                {
                    // SaveEvents runs with the queue locked, so AddEventToAppend callers wait
                    // until the events file is written; the nested locks inside taken by the same
                    // thread do not deadlock.
                    lock (_listEventsToAppend)
                    {
                        if (_listEventsToAppend.Count >= 0 || _forceFullRewrite)
                        {
                            SaveEvents();
                        }
                    }

                    // Clearing the flag is what releases a thread waiting in ForceEventsSaveSync.
                    _forceSaveEvents = false;
                }

                _savingFiles = false;
            }
            catch(Exception e)
            {
                // Both flags are reset on failure so later calls and waiting threads are not
                // blocked.
                _savingFiles = false;
                _forceSaveEvents = false;
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            }

        }

        /// <summary>
        /// Get an XmlReader string to a past to a specific XPATH string (supported: //parent/child[@id=x]/otherchild to jump to the child context
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public XmlReader GetXmlReaderAndGoToXpath(string filepath, string xpath)
        {
            // Opens the file and moves the reader forward element by element along the path.
            // Example: /site/site[@id=6]/device loses its leading slash, splits into site,
            // site[@id=6] and device, and the second part gives nodeName site with id 6. The
            // returned reader sits on the last matched element; null is returned when a step is
            // not found or an exception occurs, and the reader itself is null when the file does
            // not exist.
            XmlReader reader = null;

            try
            {
                if (File.Exists(filepath))
                {
                    // Fragment conformance lets the reader open files without requiring a single
                    // well-formed document.
                    var xmlReaderSettings = new XmlReaderSettings
                    {
                        ConformanceLevel = ConformanceLevel.Fragment,
                        IgnoreWhitespace = true,
                        IgnoreComments = true
                    };
                    reader = XmlReader.Create(filepath, xmlReaderSettings);

                    //supported xpath to jump to the wanted context ex: site/site[@id=6]/device/module[@id=2]
                    if (xpath.StartsWith("/"))
                    {
                        xpath = xpath.Substring(1);

                    }

                    var splitting = xpath.Split('/');
                    // An empty path, or one that was only a slash, returns the reader at the start
                    // of the file.
                    if (string.IsNullOrEmpty(splitting[0]))
                    {
                        return reader;
                    }

                    for (int i = 0; i < splitting.Length; i++)
                    {
                        int id = -1;
                        var nodeName = splitting[i];
                        int idStartingIndex = splitting[i].IndexOf("[@id=", StringComparison.Ordinal);
                        // An id filter is recognised only when the segment contains [@id= and ends
                        // with ]; the text between them is handed to TryParseAndWriteInt to fill
                        // id.
                        if (idStartingIndex != -1 && splitting[i].EndsWith("]"))
                        {
                            string idString = splitting[i].Substring(idStartingIndex + ("[@id=").Length);
                            idString = idString.Substring(0, idString.Length - 1);
                            idString.TryParseAndWriteInt(ref id, false);
                            nodeName = splitting[i].Substring(0, idStartingIndex);
                        }

                        bool wanted = false;
                        while (!wanted)
                        {
                            // ReadToFollowing only moves forward, so each segment is searched
                            // after the previous match in document order, not strictly among its
                            // children.
                            if (!reader.ReadToFollowing(nodeName))
                            {
                                reader.Close();
                                return null; //not found
                            }

                            if (id != -1)
                            {
                                //id specified check the id
                                var thisId = reader.GetAttribute("id");
                                if (thisId == id.ToString(StringMgr.TheCultureInfo))
                                {
                                    wanted = true;
                                }

                                // For site elements any match is accepted once an id is given,
                                // whatever the id attribute holds.
                                if (nodeName == "site")
                                {
                                    //we do not expect the Site nodes to have an id but to get around an xmlschema limitation, they are... (Do not ignore) 
                                    wanted = true;
                                }
                            }
                            else
                            {
                                wanted = true;
                            }
                        }
                    }
                }

                return reader;
            }
            catch (Exception e)
            {
                if (reader != null)
                {
                    reader.Close();
                }
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
                return null;
            }
        }

        /// <summary>
        /// Saves only the events.
        /// </summary>
        private void SaveEvents()
        {
            try
            {
                // Reducing first decides whether the stream built next is appended or written as a
                // whole new file.
                CountAndReduceEvents();

                using (MemoryStream events = GetEventMemoryStream())
                {
                    string storagePath;

                    if (MustRecreateEventsFlatFile == false)
                    {
                        storagePath = CompasGlobals.FileMgr.GetFullPathUser(@"\events_flat.xml");
                        AppendMemoryStream(events, storagePath);
                    }
                    else
                    {
                        // A rebuild is written to events_flat.sav.xml first and only then moved
                        // over events_flat.xml, so the old file is removed only after the new
                        // content is fully on disk.
                        storagePath = CompasGlobals.FileMgr.GetFullPathUser(@"\events_flat.sav.xml");
                        SaveMemoryStream(events, storagePath);

                        if (File.Exists(CompasGlobals.FileMgr.GetFullPathUser(@"\events_flat.sav.xml")))
                        {
                            if (File.Exists(CompasGlobals.FileMgr.GetFullPathUser(@"\events_flat.xml")))
                            {
                                File.Delete(CompasGlobals.FileMgr.GetFullPathUser(@"\events_flat.xml"));
                            }
                            File.Move(CompasGlobals.FileMgr.GetFullPathUser(@"\events_flat.sav.xml"), CompasGlobals.FileMgr.GetFullPathUser(@"\events_flat.xml"));
                            PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
                        }

                        // The recreate flag is cleared only after the rebuild is done; if an
                        // exception occurs earlier, the next save tries the full rewrite again.
                        MustRecreateEventsFlatFile = false;
                    }


                    if (MustDeleteOldFileEvents)
                    {
                        // The flag stays set until the old events.xml is actually found and
                        // deleted.
                        if (File.Exists(CompasGlobals.FileMgr.GetFullPathUser(@"\events.xml")))
                        {
                            File.Delete(CompasGlobals.FileMgr.GetFullPathUser(@"\events.xml"));
                            MustDeleteOldFileEvents = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            }
        }


        /// <summary>
        /// Archives the records. 
        /// </summary>
        /// <param name="inNewThread"></param>
        /// <param name="onAlarms">Whether the archive is triggered by an Alarm. If responding to Alarms, we limit the number of records stored in data_records for instance</param>
        public bool ArchiveRecords(bool inNewThread, bool onAlarms)
        {
            // Returns true only when a records save was started or completed; low disk space or
            // any exception gives false, and the exception is swallowed.
            try
            {
                if (onAlarms)
                {
                    // Alarm archives go into the data_records subfolder, which is kept at 99 files
                    // before the new archive is added.
                    string pathString = CompasGlobals.FileMgr.GetFullPathUser(@"\data_records");
                    
                    // Create root Dir of records if it doesn't exist
                    if(!Directory.Exists(pathString))
                    {
                        Directory.CreateDirectory(pathString);
                    }
                    else 
                    // Manage record size if directory already exists
                    {
                        // Get files in the records directory
                        DirectoryInfo dirInfo = new DirectoryInfo(pathString);
                        FileInfo[] files = dirInfo.GetFiles();
                        // If it reaches its limit, we delete oldest file
                        if(files.Length >= 100)
                        {
                            // Order list in an ascending way, oldest first
                            FileInfo[] orderedInfoFilesList = files;
                            // orderedInfoFilesList is the same array as files, so sorting it puts
                            // files in creation order, oldest first.
                            Array.Sort(orderedInfoFilesList, delegate(FileInfo f1, FileInfo f2)
                            {
                                return f1.CreationTime.CompareTo(f2.CreationTime);
                            });

                            // Delete files which reach the limit
                            for (int i = 0; i <= files.Length-100; i++)
                            {
                                files[i].Delete();
                            }
                            
                        }
                    }
                }

                // Below 10 MB of free space the archive is skipped.
                if (PlatformMgr.OsPlatformInterface.StorageGetFreeDiskSpaceInMegabyte(CompasGlobals.FileMgr.GetFullPath("")) < 10)// /// To make sure we do not run out of space, we will stop writing here below 10Mb.
                {
                    return false;
                }

                CompasGlobals.DataRecorder.ResetAutoArchiveCounter();
                // The suffix is a timestamp, giving names such as
                // data_records_2000-01-31_12-00-00.xml.
                SaveRecords("_" + TimeMgr.CachedNow.ToString("yyyy-MM-dd_HH-mm-ss"), inNewThread, onAlarms);
                return true;
            }
            catch (Exception)
            {
                //Not a big deal...
            }

            return false;

        }

        /// <summary>
        /// Busy flag for the records save; set before a worker thread starts and cleared by
        /// SaveRecordsThread.
        /// </summary>
        private bool _isSavingRecords;
        /// <summary>
        /// Result of the last records save, returned by SaveRecords when it runs inline.
        /// </summary>
        private bool _savedSuccesful;
        /// <summary>
        /// Suffix added to the records file name, handed from SaveRecords to SaveRecordsThread
        /// through this field.
        /// </summary>
        private string _saverecordsTextToAdd = "";

        /// <summary>
        /// Writes the records file.
        /// </summary>
        /// <param name="addTextToSave"></param>
        /// <param name="inSeparatedThread"></param>
        /// <param name="onAlarms">Whether the archive is triggered by an Alarm. If responding to Alarms, we limit the number of records stored in data_records for instance</param>
        /// <returns></returns>
        public bool SaveRecords(string addTextToSave, bool inSeparatedThread, bool onAlarms)
        {
            // While a save is running, a new request is refused with false and the running one is
            // left alone.
            if (_isSavingRecords)
            {
                return false;
            }

            _saverecordsTextToAdd = addTextToSave;
            // In thread mode the busy flag is set before the thread starts so that a call arriving
            // right after is refused; the method returns true without knowing whether the save
            // will succeed.
            if (inSeparatedThread)
            {
                Thread thread = CompasThreads.CreateThread(delegate
                {
                    SaveRecordsThread(onAlarms);
                }, ThreadPriority.BelowNormal, "SaveRecordsThread");
                _isSavingRecords = true;
                thread.Start();

                return true;
            }
            // Inline mode runs the same body on the calling thread and returns its result.
            _isSavingRecords = true;
            SaveRecordsThread(onAlarms);
            _isSavingRecords = false;
            return _savedSuccesful;
        }

        /// <summary>
        /// Reflects only the records save, not the event or state saves.
        /// </summary>
        public bool IsSavingRecords
        {
            get
            {
                return _isSavingRecords;
            }
        }

        /// <summary>
        /// Saving records to flash thread
        /// </summary>
        /// <param name="onAlarms">If responding to Alarms, we limit the number of records stored in data_records for instance</param>
        private void SaveRecordsThread(bool onAlarms)
        {
            // Both flags are reset at the start.
            _savedSuccesful = false;
            _isSavingRecords = true;


            try
            {
                CompasGlobals.LogMgr.Logger.NoticeAccurate("Saving Records in priority " + Thread.CurrentThread.Priority);

                // Alarm saves and default saves use different EtsiXmlInfo filters for the records
                // document.
                using (MemoryStream recordsms = CompasGlobals.XmlGenerator.GetSiteXmlMemoryStream(onAlarms ? EtsiXmlInfo.SaveDataRecordOnAlarms : EtsiXmlInfo.SaveDataRecordDefault, EXmlStyleSheet.None))
                {
                    // Example: an alarm save with suffix _X writes
                    // \data_records\data_records_X.xml under the user path; a default save writes
                    // \data_records_X.xml.
                    string path = onAlarms ? @"\data_records" : "";

                    CompasGlobals.LogMgr.Logger.NoticeAccurate("Xml Records Generated - Saving to Flash");
                    SaveMemoryStream(recordsms, CompasGlobals.FileMgr.GetFullPathUser(path+@"\data_records" + _saverecordsTextToAdd + ".xml"));
                }
                 {
                    // Reached only when the stream was built and written without an exception; the
                    // catch below resets the flags on any failure.
                    _savedSuccesful = true;
                    _isSavingRecords = false;
                    CompasGlobals.LogMgr.Logger.Notice("Records Saved");
                }
            }
            catch (Exception e)
            {
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
                _savedSuccesful = false;
                _isSavingRecords = false;
            }
        }


        /// <summary>
        /// Registers the virtual files served by the content manager: files.xml, configuration.xml,
        /// inventory.xml and one manual per compatible product. Each delegate builds its stream at
        /// request time.
        /// </summary>
        public void RegisterContent()
        {
            AddVirtualFile("files.xml", info => RemoteFileManager.GetXmlFiles(CompasGlobals));
            {
                var route = AddVirtualFile("configuration.xml", info =>
                {
                    // Whether secrets are hidden in the served configuration follows the password
                    // recovery option, set on the request info before the document is built.
                    info.HideSecret = CompasGlobals.CoreOptions.IsPasswordRecoveryDisabled;
                    return GetConfigurationXmlMemoryStream(false, info.EtsiXmlInfo);
                });
              
                // Writing WebAPI configuration
                route.WithInfo(() => WebSrv.RouteInfo.OperationObjectInfo.Init("Files", "Get the running configuration, as it would be saved when using save configuration.xml", "").
                                     AddResponse(System.Net.HttpStatusCode.OK, "application/xml", new WebSrv.RouteInfo.SoObject("Etsi XML", "", null), "").
                                     AddResponseUnauthorizedHtml());
            }
            AddVirtualFile("inventory.xml", info => GetXmlTextWriterInventory());

            // One delegate serves all manuals; GetXmlmanual picks the product from the requested
            // file name.
            Features.Content.ContentMgr.MemoryStreamFromInfoDelegate xmlmanual = info => GetXmlmanual(info.AskedFile);
            foreach (CompatibleProduct p in CompatibleProducts.List)
            {
                CompasGlobals.ContentMgr.AddVirtualFileMemStream("manual_" + p.NameWithUnderScoreNoDot + ".xml", xmlmanual);
            }
        }

        /// <summary>
        /// Gets the xmlmanual.
        /// </summary>
        /// <returns></returns>
        private MemoryStream GetXmlmanual(string askedfile)
        {
            // The product is found by a name contained in the asked file name; when none matches,
            // null is returned instead of a stream.
            CompatibleProduct product = CompatibleProducts.GetProductFromNameContains(askedfile);
            if (product != null)
            {
                Equipment someProduct = product.GetFakeEquipment();

                MemoryStream ms = new MemoryStream();
                using (XmlWriter xmlWriter = XmlWriter.Create(ms, DefaultXmlWriterSettings))
                {
                    xmlWriter.WriteStartDocument(true);
                    xmlWriter.WriteProcessingInstruction("xml-stylesheet", "href=\"manual.xslt\" type=\"text/xsl\"");

                     // The product's element is left open so the sample equipment's node info is
                     // written inside it; WriteEndElement then closes it.
                     product.WriteXmlKeepOpenElement(xmlWriter);
                    if (someProduct != null)
                    {
                        EquipmentXml.XmlWriterAddNodeInfo(EtsiXmlInfo.EquManualDef, someProduct, xmlWriter, true, EtsiXmlInfo.EquManualDef.Level);
                    }
                    xmlWriter.WriteEndElement();

                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
                return ms;
            }

            return null;
        }
    }
}
