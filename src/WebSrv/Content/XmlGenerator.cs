/*
 * Serves the device's monitoring state over its web server as XML, and keeps event, configuration
 * and record files on flash. The request handlers registered in SetUpWebServer call
 * GetSiteXmlMemoryStream, GetConfigurationXmlMemoryStream, GetXmlTextWriterDevices and
 * BuildXMLforChart, which write into a MemoryStream or XmlDocument from the shared CompasGlobals.
 * Events take a separate path: SaveFilesIfNecessary calls SaveEvents, which drains the shared
 * ListEventsToAppend through GetEventMemoryStream and appends the result to a flat file or
 * rewrites it. _forceSaveEvents and _forceFullRewrite let other threads ask for that save, and
 * _eventsNotWritten holds drained events until a write succeeds. Record snapshots go through
 * SaveRecords, either inline or on a background thread guarded by _isSavingRecords.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using ZalmeMex.OperatingSystem;
using ZalmeMex.Features.Files;
using ZalmeMex.WebSrv;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Models;
using System.Diagnostics;
using System.Threading;

namespace ZalmeMex.WebSrv.Content
{
    using CStr = ZalmeMex.Strings.CStr;

    public class XmlGenerator
    {
        /// <summary>
        /// Shared program state that every generator and save method reads from and writes to: the
        /// site tree, event queue, flags, network settings and debug log.
        /// </summary>
        private readonly CompasGlobals _compasMonitoringGlobals;
        /// <summary>
        /// Counts SaveFilesIfNecessary calls; events are saved on each tenth call unless a save is
        /// forced.
        /// </summary>
        private int _counter;
        /// <summary>
        /// Set by ForceEventsSaveSync or ForceEventsSaveAsync and cleared by SaveFilesIfNecessary
        /// once it has run SaveEvents; ForceEventsSaveSync waits on this flag.
        /// </summary>
        private bool _forceSaveEvents;
        /// <summary>
        /// Asks CountAndReduceEvents to reduce the event lists and recreate the flat file even when
        /// the 200-event threshold is not met; that method clears it again.
        /// </summary>
        private bool _forceFullRewrite;
        /// <summary>
        /// True while a record save runs, so SaveRecords refuses to start a second one.
        /// </summary>
        private bool _isSavingRecords;
        /// <summary>
        /// Result of the last SaveRecordsThread run; SaveRecords returns it when it saves inline.
        /// </summary>
        private bool _savedSuccesful;
        /// <summary>
        /// File name suffix handed from SaveRecords to SaveRecordsThread, because the thread method
        /// takes no arguments.
        /// </summary>
        private string _saverecordsTextToAdd;
        /// <summary>
        /// Events drained from the shared queue whose write to flash has not yet succeeded;
        /// GetEventMemoryStream writes them again ahead of new events and SaveEvents clears them
        /// after a successful write.
        /// </summary>
        private readonly List<EventToAppend> _eventsNotWritten = new List<EventToAppend>();

        /// <summary>
        /// The settings of the XML written for the Features files (PmsPowerPlanning's health check),
        /// as the Features XmlGenerator has them.
        /// </summary>
        public static readonly XmlWriterSettings DefaultXmlWriterSettings = new XmlWriterSettings
        {
            CloseOutput = false,
            Encoding = new UTF8Encoding(false),
            Indent = true,
        };

        /// <summary>
        /// Starts with an empty records suffix, so a SaveRecordsThread run before any SaveRecords
        /// call writes data_records.xml.
        /// </summary>
        public XmlGenerator(CompasGlobals compasMonitoringGlobals)
        {
            _saverecordsTextToAdd = "";
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }

        /// <summary>
        /// Builds the inventory document: one inventory root holding the device entries followed by
        /// the chassis entries. The stream is returned closed; callers read it with ToArray.
        /// </summary>
        public MemoryStream GetXmlTextWriterDevices()
        {
            var ms = new MemoryStream();

            var xmlwr = new XmlTextWriter(ms, System.Text.Encoding.UTF8) {Formatting = Formatting.Indented};

            xmlwr.WriteStartDocument(true);
            xmlwr.WriteStartElement("inventory");
            _compasMonitoringGlobals.Devices.AddXmlOfDevices(xmlwr);
            _compasMonitoringGlobals.Physical.AddXmlOfChassis(xmlwr);
            xmlwr.WriteEndElement();
            xmlwr.WriteEndDocument();
            xmlwr.Flush();
            xmlwr.Close();

            return ms;
        }

        /// <summary>
        /// The style sheets the Features files may ask for with the site's XML; this writer links
        /// none.
        /// </summary>
        public enum EXmlStyleSheet
        {
            None
        }

        /// <summary>
        /// The site tree as an EtsiXmlInfo of the Features files describes it (path, depth, the
        /// sections and the record resolutions), for the admin's view.
        /// </summary>
        public MemoryStream GetSiteXmlMemoryStream(ZalmeMex.Features.Xml.EtsiXmlInfo ei, EXmlStyleSheet styleSheet)
        {
            // Forwards the request's flags, passing 0 as the id, false for the XLS and append
            // options, and the request's record resolutions.
            return GetSiteXmlMemoryStream(ei.Path, ei.Level, ei.GetDescription, ei.GetAlarm, ei.GetEvent, ei.GetData, ei.GetDataRecord, ei.GetConfiguration,
                ei.GetControl, ei.GetAlarmUnactive, ei.GetOnlyEventToSend, 0, ei.GetHelp, ei.GetFix, ei.GetLicInfo, false, false, ei.Resolutions);
        }

        /// <summary>
        /// Writes the site subtree under path, down level levels, including only the sections whose
        /// flags are set. The returned MemoryStream is closed by the writer, and
        /// MemoryStream.ToArray still returns its bytes.
        /// </summary>
        public MemoryStream GetSiteXmlMemoryStream(string path, int level, bool getDescription, bool getAlarm, bool getEvent, bool getData, bool getDataRecord, bool getConfig,
            bool getControl, bool getUnactiveAlarm,  int getOnlyEventToPost, int theAutid, bool help, bool fix, bool getLic, bool xlsFormat, bool canAppend, ElementDataRecord.RecordResolutionsToGet resolutions)
        {
            var startTicks = Environment.TickCount;

            var ms = new MemoryStream();

            var xmlwr = new XmlTextWriter(ms, System.Text.Encoding.UTF8) {Formatting = Formatting.Indented};

            xmlwr.WriteStartDocument(true);

            // For spreadsheet output, the document links the same XSLT transform at several
            // locations, the last one built from the configured network address, so a viewer can
            // find it by any of them.
            if (xlsFormat)
            {
                xmlwr.WriteProcessingInstruction("xml-stylesheet", "href=\"ES202336_ToXLS.xslt\" type=\"text/xsl\"");
                xmlwr.WriteProcessingInstruction("xml-stylesheet", "href=\"http://127.0.0.1/ES202336_ToXLS.xslt\" type=\"text/xsl\"");
                xmlwr.WriteProcessingInstruction("xml-stylesheet", "href=\"http://127.0.0.1:8080/ES202336_ToXLS.xslt\" type=\"text/xsl\"");
                xmlwr.WriteProcessingInstruction("xml-stylesheet", "href=\"http://127.0.0.1:82/ES202336_ToXLS.xslt\" type=\"text/xsl\"");
                xmlwr.WriteProcessingInstruction("xml-stylesheet", "href=\"http://" + _compasMonitoringGlobals.NetworkConfig.EntWantedIpAddress.Value + "/ES202336_ToXLS.xslt\" type=\"text/xsl\"");
            }
            // The site tree writes all node content; this method adds only the XML declaration,
            // the optional stylesheet links and the document end.
            _compasMonitoringGlobals.Site.XmlWriterAddNodeInfo(path, xmlwr, level, getDescription, getAlarm, getEvent, getData, getDataRecord, getConfig,
            getControl, getUnactiveAlarm, getOnlyEventToPost, theAutid, help, fix, getLic, true, resolutions);

            xmlwr.WriteEndDocument();
            xmlwr.Flush();
            xmlwr.Close();

            var span = Environment.TickCount - startTicks;
            GC.KeepAlive(span);

            return ms;
        }

        public MemoryStream GetConfigurationXmlMemoryStream()
        {
            // The configuration without secret hiding, since a null EtsiXmlInfo asks for no
            // HideSecret.
            return GetConfigurationXmlMemoryStream(null);
        }

        /// <summary>
        /// The configuration as GetConfigurationXmlMemoryStream() writes it; where etsiInfo asks
        /// to hide secrets (HideSecret), the value of a secret setting is left out.
        /// </summary>
        public MemoryStream GetConfigurationXmlMemoryStream(ZalmeMex.Features.Xml.EtsiXmlInfo etsiInfo)
        {
            var startTicks = Environment.TickCount;

            var ms = new MemoryStream();

            var xmlwr = new XmlTextWriter(ms, System.Text.Encoding.UTF8) {Formatting = Formatting.Indented};
            xmlwr.WriteStartDocument(true);
            // The site's equipment configuration is updated before SiteConfig writes it, so the
            // written values follow the update.
            _compasMonitoringGlobals.Site.UpdateEquipmentConfigInfoRecursive();
            _compasMonitoringGlobals.SiteConfig.XmlWriterAddEquipmentConfigInfo(xmlwr, etsiInfo);
            xmlwr.WriteEndDocument();
            xmlwr.Flush();
            xmlwr.Close();

            var span = Environment.TickCount - startTicks;
            GC.KeepAlive(span);

            return ms;
        }	
		
        /// <summary>
        /// Drains the shared event queue and writes each event as one line holding an event
        /// element. The lines have no root element, so the stream is a fragment meant for appending
        /// to events_flat.xml. Only path and Name are escaped; the other attributes are numbers, a
        /// sortable date and enum text.
        /// </summary>
        public MemoryStream GetEventMemoryStream()
        {
            var ms = new MemoryStream();

            var writer = new StreamWriter(ms, System.Text.Encoding.UTF8);

            // Events taken earlier whose write did not complete are written again first.
            var toAppendCopy = new List<EventToAppend>(_eventsNotWritten);
            // The shared queue is locked only while it is copied and cleared, so producers adding
            // events are held back for that short time and no event is both copied and left in the
            // queue.
            lock (_compasMonitoringGlobals.ListEventsToAppend)
            {
                foreach (var e in _compasMonitoringGlobals.ListEventsToAppend)
                {
                    toAppendCopy.Add(e);
                }
                _compasMonitoringGlobals.ListEventsToAppend.Clear();
            }
            // After this, _eventsNotWritten holds every event about to be written; if the file
            // write in SaveEvents throws, they stay and are written again on the next call before
            // newer events.
            _eventsNotWritten.Clear();
            _eventsNotWritten.AddRange(toAppendCopy);
            foreach (var e in toAppendCopy)
            {
                var builder = new StringBuilder();
                builder.Append("<event ");
                builder.Append("path=\"" + ReplaceWithXmlEscapeCharacters(e._path) + "\" ");
                builder.Append("id=\"" + e._elementEvent.Id.ToString(CompasStaticVars.TheCultureInfo) + "\" ");
                // The "s" format gives a sortable local time such as 2000-01-31T08:05:00 with no
                // time zone.
                builder.Append("datetime=\"" + e._elementEvent.Time.ToString("s") + "\" ");

                // An event tied to an alarm takes severity from the alarm and also carries
                // alarm_id; a plain event uses its own severity fields and has no alarm_id.
                if (e._elementEvent.TheAlarm != null)
                {
                    builder.Append("severity_type=\"" + SomeEnum.SeverityTypeToString(e._elementEvent.TheAlarm.SeverityType) + "\" ");
                    builder.Append("severity_level=\"" + e._elementEvent.TheAlarm.SeverityLevel.ToString(CompasStaticVars.TheCultureInfo) + "\" ");
                    builder.Append("type=\"" + SomeEnum.EventTypeToString(e._elementEvent.EventType) + "\" ");
                    builder.Append("alarm_id=\"" + e._elementEvent.TheAlarm.Id + "\"");

                }
                else
                {
                    builder.Append("severity_type=\"" + SomeEnum.SeverityTypeToString(e._elementEvent.TheEventSeverityType) + "\" ");
                    builder.Append("severity_level=\"" + e._elementEvent.TheEventSeverityLevel.ToString(CompasStaticVars.TheCultureInfo) + "\" ");
                    builder.Append("type=\"" + SomeEnum.EventTypeToString(e._elementEvent.EventType) + "\"");
                }
                builder.Append(">" + ReplaceWithXmlEscapeCharacters(e._elementEvent.Name));
                builder.Append("</event>");

                writer.WriteLine(builder.ToString());
            }
            writer.Flush();
            writer.Close();

            return ms;
        }

        /// <summary>
        /// Escapes the five XML special characters for use in attribute values and text built by
        /// string concatenation. The ampersand is replaced first, otherwise the ampersands of the
        /// entities added next would be escaped again. Example: a&lt;b&amp;c becomes
        /// a&amp;lt;b&amp;amp;c.
        /// </summary>
        internal static string ReplaceWithXmlEscapeCharacters(string inputString)
        {
            var outputString = inputString;

            outputString = outputString.Replace("&", "&amp;");
            outputString = outputString.Replace("'", "&apos;");
            outputString = outputString.Replace("\"", "&quot;");
            outputString = outputString.Replace("<", "&lt;");
            outputString = outputString.Replace(">", "&gt;");

            return outputString;
        }

        /// <summary>
        /// Writes the whole stream content, whatever its Position, into fileName, creating the file
        /// or truncating an existing one. ToArray works on the closed streams the generators
        /// return.
        /// </summary>
        public void SaveMemoryStream(MemoryStream ms, string fileName)
        {
            Byte[] bt = ms.ToArray();
            var fs = new FileStream(fileName, FileMode.Create);
            fs.Write(bt, 0, bt.Length);
            fs.Flush();
            fs.Close();
        }

        /// <summary>
        /// Same as SaveMemoryStream, but FileMode.Append adds the bytes after the file's current
        /// end and creates the file if it does not exist.
        /// </summary>
        public void AppendMemoryStream(MemoryStream ms, string fileName)
        {
            Byte[] bt = ms.ToArray();
            var fs = new FileStream(fileName, FileMode.Append);
            fs.Write(bt, 0, bt.Length);
            fs.Flush();
            fs.Close();
        }

        /// <summary>
        /// Writes the full configuration, without secret hiding, to User\configuration.xml on
        /// flash. Only the file write is inside the try: a write failure is logged and returns
        /// false, while an exception while building the XML goes to the caller.
        /// </summary>
        public bool SaveConfiguration()
        {
            MemoryStream memory = null;
            memory = _compasMonitoringGlobals.XMLGenerator.GetConfigurationXmlMemoryStream();
            try
            {
                SaveMemoryStream(memory, CompasStaticVars.FlashPath + @"\User\configuration.xml");
                return true;
            }
            catch (Exception ex)
            {
                _compasMonitoringGlobals.Debug.AddToListExceptions(ex);
                return false;
            }
        }

        /// <summary>
        /// Counts active and old events across the site. When active events exceed old ones by more
        /// than 200 after the first three minutes of uptime, or a full rewrite was forced, it
        /// reduces the lists, queues the kept events for appending and marks the flat file for
        /// recreation. Example: 50 old and 251 active meets the threshold, since 251 &gt; 250. It
        /// returns true in every case.
        /// </summary>
        public bool CountAndReduceEvents()
        {
            var numberOfEventsActive = 0;
            var numberOfOldEvents = 0;

            _compasMonitoringGlobals.Site.CountEquipmentEventsRecursive(ref numberOfOldEvents, ref numberOfEventsActive);

            if (((numberOfEventsActive > numberOfOldEvents + 200) && (_compasMonitoringGlobals.Time.GetUptime().TotalMinutes > 3)) || _forceFullRewrite)
            {
                // Cleared before the reduction, so one forced rewrite triggers one reduction.
                _forceFullRewrite = false;
                _compasMonitoringGlobals.Site.ReduceEventListToMinAndAddToListToAppendRecursive();
                _compasMonitoringGlobals.MustRecreateEventsFlatFile = true;
            }
            return true;
        }

        /// <summary>
        /// True while SaveFilesIfNecessary runs, and set back to false on success or after an
        /// exception.
        /// </summary>
        public bool SavingFiles { get; private set; }

        /// <summary>
        /// Blocks the caller, polling every 50 ms, until SaveFilesIfNecessary on another thread has
        /// run SaveEvents and cleared the flag. With forceFullRewrite the flat file is also rebuilt
        /// from the reduced event lists.
        /// </summary>
        public void ForceEventsSaveSync(bool forceFullRewrite)
        {
            if (forceFullRewrite) _forceFullRewrite = true;

            _forceSaveEvents = true;
            while (_forceSaveEvents)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Only sets the flag; the events are saved on the next SaveFilesIfNecessary call.
        /// </summary>
        public void ForceEventsSaveAsync()
        {
            _forceSaveEvents = true;
        }



        /// <summary>
        /// Saves events on every tenth call or at once when a save was forced. Exceptions are
        /// logged, and the force flag is cleared on both paths so a thread waiting in
        /// ForceEventsSaveSync is released.
        /// </summary>
        public void SaveFilesIfNecessary()
        {
            try
            {
                SavingFiles = true;
                _counter++;

                if ((_counter%10 == 0) || _forceSaveEvents)
                {
                    if (_compasMonitoringGlobals.ListEventsToAppend.Count >= 0 || _forceFullRewrite) SaveEvents();

                    // Cleared only after SaveEvents returns, which is what ForceEventsSaveSync
                    // waits for.
                    _forceSaveEvents = false;
                }

                SavingFiles = false;
            }
            catch (Exception ex)
            {
                SavingFiles = false;
                _forceSaveEvents = false;
                _compasMonitoringGlobals.Debug.AddToListExceptions(ex);
            }
        }

        /// <summary>
        /// Order matters here: CountAndReduceEvents runs first so the reduced events it queues are
        /// part of the stream drained next, and the recreate flag it may set picks between
        /// appending and a full rewrite.
        /// </summary>
        private void SaveEvents()
        {
            try
            {
                CountAndReduceEvents();

                MemoryStream memory = GetEventMemoryStream();

                string fileName;

                // Normally the new event lines are appended to events_flat.xml. On recreation the
                // stream, which then also holds the queued reduced events, replaces the whole
                // file.
                if (_compasMonitoringGlobals.MustRecreateEventsFlatFile == false)
                {
                    fileName = CompasStaticVars.FlashPath + @"\User\events_flat.xml";
                    AppendMemoryStream(memory, fileName);
                }
                else
                {
                    // The new content goes to a separate .sav file first; if that write throws,
                    // the existing events_flat.xml is not deleted or replaced.
                    fileName = CompasStaticVars.FlashPath + @"\User\events_flat.sav.xml";
                    SaveMemoryStream(memory, fileName);

                    if (File.Exists(CompasStaticVars.FlashPath + @"\User\events_flat.sav.xml"))
                    {
                        if (File.Exists(CompasStaticVars.FlashPath + @"\User\events_flat.xml"))
                            File.Delete(CompasStaticVars.FlashPath + @"\User\events_flat.xml");

                        File.Move(CompasStaticVars.FlashPath + @"\User\events_flat.sav.xml",
                                     CompasStaticVars.FlashPath + @"\User\events_flat.xml");
                    }

                    // Cleared only after the replacement, so if any step throws, the next save
                    // tries the full rewrite again.
                    _compasMonitoringGlobals.MustRecreateEventsFlatFile = false;
                }

                // The taken events are now on flash, so they are no longer kept for another try.
                _eventsNotWritten.Clear();

                // The older events.xml is deleted once, when the flag asks for it, and the flag is
                // then cleared.
                if (_compasMonitoringGlobals.MustDeleteOldFileEvents == true && File.Exists(CompasStaticVars.FlashPath + @"\User\events.xml"))
                {
                    File.Delete(CompasStaticVars.FlashPath + @"\User\events.xml");
                    _compasMonitoringGlobals.MustDeleteOldFileEvents = false;
                }
            }
            catch (Exception ex)
            {
                _compasMonitoringGlobals.Debug.AddToListExceptions(ex);
            }

        }

        /// <summary>
        /// Saves a timestamped copy of the data records on a background thread. It returns false
        /// when under 10 MB of flash is free or when preparing the save throws, and true once the
        /// save thread has started, before the file is written.
        /// </summary>
        public bool ArchiveRecords()
        {
            try
            {
                if (WinceApi.GetFreeDiskSpaceInMegabyte() < 10)
                    return false;

                // The automatic archive hour counter restarts whenever an archive is started here.
                _compasMonitoringGlobals.AutoArchivePeriodInHourCounter = 0;

                // The timestamp suffix gives each archive its own file name.
                SaveRecords("_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"), true);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the data records to data_records plus addTextToSave plus .xml. Returns false at
        /// once if a save is already running. With inSeparatedThread it starts the save at
        /// below-normal priority and returns true before the file exists; otherwise it runs the
        /// save here and returns whether it succeeded.
        /// </summary>
        public bool SaveRecords(string addTextToSave, bool inSeparatedThread)
        {
            if (_isSavingRecords) return false;

            // Stored in a field because SaveRecordsThread takes no arguments; it must be set
            // before the thread starts.
            _saverecordsTextToAdd = addTextToSave;

            if (inSeparatedThread)
            {
                var thread = new Thread(SaveRecordsThread) {Priority = ThreadPriority.BelowNormal};
                // Set before Start so a second call made while the thread starts up is already
                // refused.
                _isSavingRecords = true;
                thread.Start();
                return true;
            }
            _isSavingRecords = true;
            SaveRecordsThread();
            _isSavingRecords = false;

            return _savedSuccesful;
        }

        /// <summary>
        /// Builds the site XML from the root, five levels deep, with only data records and the
        /// second resolution turned off, then writes it to flash. Example: an empty suffix writes
        /// User\data_records.xml. Both success and failure clear _isSavingRecords, and an exception
        /// is logged with _savedSuccesful false.
        /// </summary>
        public void SaveRecordsThread()
        {
            _savedSuccesful = false;
            _isSavingRecords = true;

            MemoryStream memory = null;

            try
            {
                _compasMonitoringGlobals.Debug.AddToListDebug("Saving Records");
                memory = _compasMonitoringGlobals.XMLGenerator.GetSiteXmlMemoryStream("", 5, false, false, false, false, true, false, false, false, 0, 0, false, false, false, false, false, new ElementDataRecord.RecordResolutionsToGet() { Second = false });

                SaveMemoryStream(memory, CompasStaticVars.FlashPath + @"\User\data_records" + _saverecordsTextToAdd + ".xml");
                _savedSuccesful = true;

                
                _isSavingRecords = false;
                _compasMonitoringGlobals.Debug.AddToListDebug("Records Saved");
                
            }
            catch (Exception ex)
            {
                _compasMonitoringGlobals.Debug.AddToListExceptions(ex);
                _savedSuccesful = false;
                _isSavingRecords = false;
            }
        }

        /// <summary>
        /// Builds the chart description for one data record at the period in tempHash, second by
        /// default. Without a record at path, or for an unknown period, only the XML declaration is
        /// returned; a chart element is added only when there are at least two values.
        /// </summary>
        public XmlDocument BuildXMLforChart(string path, Hashtable tempHash, string lang)
        {
            var mydoc = new XmlDocument();

            XmlDeclaration xmldecl;
            xmldecl = mydoc.CreateXmlDeclaration("1.0", null, null);
            xmldecl.Encoding = "UTF-8";
            mydoc.AppendChild(xmldecl);

            var period = "second";

            if (tempHash["period"] != null) period = tempHash["period"].ToString();

            var eDataRecord = _compasMonitoringGlobals.Site.GetElementDataRecord(path);

            if (eDataRecord == null) return mydoc;

            DateTime[] arrayDateTime = null;
            Single[] arrayValues = null;
            Single[] arrayValuesMax = null;
            Single[] arrayValuesMin = null;

            if (period == "second")
            {
                // Seconds come without timestamps or max/min arrays, so for this period the chart
                // has only the Average row and the 500-value cut below does not apply.
                arrayValues = eDataRecord.TheElementDataRecord.GetArrayLastSeconds();
            }
            else if (period == "minute")
            {
                arrayDateTime = eDataRecord.TheElementDataRecord.GetArrayDateTimeMinutes();
                arrayValues = eDataRecord.TheElementDataRecord.GetArrayLastMinutes();
                arrayValuesMax = eDataRecord.TheElementDataRecord.GetArrayLastMinutesMax();
                arrayValuesMin = eDataRecord.TheElementDataRecord.GetArrayLastMinutesMin();
            }
            else if (period == "hour")
            {
                arrayDateTime = eDataRecord.TheElementDataRecord.GetArrayDateTimeHours();
                arrayValues = eDataRecord.TheElementDataRecord.GetArrayLastHours();
                arrayValuesMax = eDataRecord.TheElementDataRecord.GetArrayLastHoursMax();
                arrayValuesMin = eDataRecord.TheElementDataRecord.GetArrayLastHoursMin();
            }
            else if (period == "day")
            {
                arrayDateTime = eDataRecord.TheElementDataRecord.GetArrayDateTimeDays();
                arrayValues = eDataRecord.TheElementDataRecord.GetArrayLastDays();
                arrayValuesMax = eDataRecord.TheElementDataRecord.GetArrayLastDaysMax();
                arrayValuesMin = eDataRecord.TheElementDataRecord.GetArrayLastDaysMin();
            }

            // Only the newest 500 points are kept, for the values and for their min and max.
            // Example: 1440 minute values are copied from index 940 onward. The min and max arrays
            // are set whenever timestamps are, so they are present here.
            if (arrayDateTime != null && arrayDateTime.Length > 500)
            {
                var tempdate = new DateTime[500];
                Array.Copy(arrayDateTime, arrayDateTime.Length - 500, tempdate, 0, 500);
                arrayDateTime = tempdate;

                var tempvalue = new Single[500];
                Array.Copy(arrayValues, arrayValues.Length - 500, tempvalue, 0, 500);
                arrayValues = tempvalue;
                tempvalue = new Single[500];
                Array.Copy(arrayValuesMin, arrayValuesMin.Length - 500, tempvalue, 0, 500);
                arrayValuesMin = tempvalue;
                tempvalue = new Single[500];
                Array.Copy(arrayValuesMax, arrayValuesMax.Length - 500, tempvalue, 0, 500);
                arrayValuesMax = tempvalue;
            }

            String head = eDataRecord.Name;

            if (arrayValues != null && arrayValues.Length > 1)
            {
                XmlElement ch = mydoc.CreateElement("", "chart", "");
                mydoc.AppendChild(ch);

                XmlElement e1 = mydoc.CreateElement("", "axis_category", "");
                e1.SetAttribute("size", "10");
                e1.SetAttribute("color", "000000");
                e1.SetAttribute("alpha", "100");
                e1.SetAttribute("font", "arial");
                e1.SetAttribute("bold", "false");

                // One tenth of the value count, written as the category axis skip; 500 values give
                // 50.
                var skip = arrayValues.Length / 10;
                e1.SetAttribute("skip", skip.ToString(CompasStaticVars.TheCultureInfo));
                e1.SetAttribute("orientation", "horizontal");
                ch.AppendChild(e1);

                // 1.2 Axis ticks
                XmlElement e2 = mydoc.CreateElement("", "axis_ticks", "");
                e2.SetAttribute("value_ticks", "true");
                e2.SetAttribute("category_ticks", "true");
                e2.SetAttribute("major_thickness", "2");
                e2.SetAttribute("minor_thickness", "1");
                e2.SetAttribute("minor_count", "1");
                e2.SetAttribute("major_color", "000000");
                e2.SetAttribute("minor_color", "222222");
                e2.SetAttribute("position", "outside");
                ch.AppendChild(e2);

                // 1.3 Axis Value
                XmlElement e3 = mydoc.CreateElement("", "axis_value", "");
                e3.SetAttribute("steps", "10");
                e3.SetAttribute("decimals", "0");
                e3.SetAttribute("font", "arial");
                e3.SetAttribute("bold", "true");
                e3.SetAttribute("size", "10");
                e3.SetAttribute("color", "000000");
                e3.SetAttribute("alpha", "100");
                e3.SetAttribute("separator", "");
                e3.SetAttribute("show_min", "true");
                ch.AppendChild(e3);

                XmlElement e4 = mydoc.CreateElement("", "chart_border", "");
                e4.SetAttribute("color", "000000");
                e4.SetAttribute("top_thickness", "1");
                e4.SetAttribute("bottom_thickness", "1");
                e4.SetAttribute("left_thickness", "1");
                e4.SetAttribute("right_thickness", "1");
                ch.AppendChild(e4);

                XmlElement e5 = mydoc.CreateElement("", "chart_data", "");
                ch.AppendChild(e5);

                XmlElement e5A = mydoc.CreateElement("", "row", "");
                e5.AppendChild(e5A);

                // The label row starts with an empty null cell, matching the leading name cell in
                // each data row.
                XmlElement e5ANull = mydoc.CreateElement("", "null", "");
                e5A.AppendChild(e5ANull);

                // Counts down, so the label index Length - i runs from 0 upward and labels follow
                // the oldest-first order of the values. Seconds are labelled by age: 60 values
                // give S-60 first and S-1 last.
                for (int i = arrayValues.Length; i > 0; i--)
                {
                    XmlElement e5AElem = mydoc.CreateElement("", "string", "");
                    var textDateTime = "";

                    if (period == "second")
                        textDateTime = "S-" + i.ToString(CompasStaticVars.TheCultureInfo);
                    else if (period == "minute")
                    {
                        // Each time label is read by the same index as its value, which holds
                        // because the timestamp and value arrays were cut to the same 500 entries
                        // above.
                        if (arrayDateTime != null) textDateTime = arrayDateTime[arrayValues.Length - i].ToString("HH:mm");
                    }
                    else if (period == "hour" || i == 1)
                    {
                        if (arrayDateTime != null) textDateTime = arrayDateTime[arrayValues.Length - i].ToString("HH:00");
                    }
                    else if (period == "day" || i == 1)
                    {
                        if (arrayDateTime != null) textDateTime = arrayDateTime[arrayValues.Length - i].ToString("dd/MM/yy");
                    }

                    e5AElem.InnerText = textDateTime;
                    e5A.AppendChild(e5AElem);
                }

                XmlElement e5B = mydoc.CreateElement("", "row", "");
                e5.AppendChild(e5B);

                XmlElement e5BString = mydoc.CreateElement("", "string", "");
                // The row name is translated for the request's language; the numbers use the fixed
                // number format with two decimals.
                e5BString.InnerText = CStr.Translate("Average", lang);
                e5B.AppendChild(e5BString);

                for (int i = 0; i < arrayValues.Length; i++)
                {
                    XmlElement e5BNumber = mydoc.CreateElement("", "number", "");
                    e5BNumber.InnerText = arrayValues[i].ToString("F2", CompasStaticVars.TheNumberFormat);
                    e5B.AppendChild(e5BNumber);
                }

                // Max and min rows are added only for minute, hour and day, the periods that fill
                // these arrays.
                if (arrayValuesMax != null)
                {
                    XmlElement e5BMax = mydoc.CreateElement("", "row_max", "");
                    e5.AppendChild(e5BMax);

                    XmlElement e5BStringMax = mydoc.CreateElement("", "string", "");
                    e5BStringMax.InnerText = CStr.Translate("Maximum", lang);
                    e5BMax.AppendChild(e5BStringMax);

                    for (int i = 0; i < arrayValuesMax.Length; i++)
                    {
                        XmlElement e5BNumberMax = mydoc.CreateElement("", "number", "");
                        e5BNumberMax.InnerText = arrayValuesMax[i].ToString("F2", CompasStaticVars.TheNumberFormat);
                        e5BMax.AppendChild(e5BNumberMax);
                    }
                }

                if (arrayValuesMin != null)
                {
                    XmlElement e5BMin = mydoc.CreateElement("", "row_min", "");
                    e5.AppendChild(e5BMin);

                    XmlElement e5BStringMin = mydoc.CreateElement("", "string", "");
                    e5BStringMin.InnerText = CStr.Translate("Minimum", lang);
                    e5BMin.AppendChild(e5BStringMin);

                    for (int i = 0; i < arrayValuesMin.Length; i++)
                    {
                        XmlElement e5BNumberMin = mydoc.CreateElement("", "number", "");
                        e5BNumberMin.InnerText = arrayValuesMin[i].ToString("F2", CompasStaticVars.TheNumberFormat);
                        e5BMin.AppendChild(e5BNumberMin);
                    }
                }

                XmlElement e6 = mydoc.CreateElement("", "chart_grid_h", "");
                e6.SetAttribute("alpha", "10");
                e6.SetAttribute("color", "000000");
                e6.SetAttribute("thickness", "1");
                e6.SetAttribute("type", "solid");
                ch.AppendChild(e6);

                XmlElement e7 = mydoc.CreateElement("", "chart_pref", "");
                e7.SetAttribute("line_thickness", "2");
                e7.SetAttribute("point_shape", "none");
                e7.SetAttribute("fill_shape", "false");
                ch.AppendChild(e7);

                XmlElement e8 = mydoc.CreateElement("", "chart_rect", "");
                e8.SetAttribute("x", "40");
                e8.SetAttribute("y", "50");
                e8.SetAttribute("width", "450");
                e8.SetAttribute("height", "200");
                e8.SetAttribute("positive_color", "000000");
                e8.SetAttribute("positive_alpha", "30");
                e8.SetAttribute("negative_color", "ff0000");
                e8.SetAttribute("negative_alpha", "10");
                ch.AppendChild(e8);

                XmlElement e9 = mydoc.CreateElement("", "chart_value", "");
                e9.SetAttribute("position", "cursor");
                e9.SetAttribute("size", "12");
                e9.SetAttribute("color", "ffffff");
                e9.SetAttribute("alpha", "75");
                ch.AppendChild(e9);

                XmlElement e10 = mydoc.CreateElement("", "chart_type", "");
                e10.InnerText = "Line";
                ch.AppendChild(e10);

                XmlElement e12 = mydoc.CreateElement("", "series_color", "");
                XmlElement e12A = mydoc.CreateElement("", "color", "");
                e12A.InnerText = "ffca32";
                e12.AppendChild(e12A);
                ch.AppendChild(e12);

                XmlElement e13 = mydoc.CreateElement("", "legend_rect", "");
                e13.SetAttribute("fill_alpha", "0");
                e13.SetAttribute("Y", "25");
                e13.SetAttribute("width", "400");
                ch.AppendChild(e13);

                XmlElement e14 = mydoc.CreateElement("", "draw", "");
                ch.AppendChild(e14);

                XmlElement e14A = mydoc.CreateElement("", "text", "");
                e14A.SetAttribute("color", "004b8c");
                e14A.SetAttribute("alpha", "100");
                e14A.SetAttribute("font", "special_font");
                e14A.SetAttribute("rotation", "0");
                e14A.SetAttribute("bold", "true");
                e14A.SetAttribute("size", "20");
                e14A.SetAttribute("x", "0");
                e14A.SetAttribute("y", "0");
                e14A.SetAttribute("width", "500");
                e14A.SetAttribute("height", "150");
                e14A.SetAttribute("h_align", "center");
                e14A.SetAttribute("v_align", "center");
                // The chart title is the translated record name followed by the translated period
                // in parentheses.
                e14A.InnerText = CStr.Translate(head, lang) + " (" + CStr.Translate(period, lang) + ")";
                e14.AppendChild(e14A);

                // 5.0 Update data fromServer
                var e15 = mydoc.CreateElement("", "live_update", "");
                var ran = new Random();
                // The chart reloads from the same chart_data.xml with the same path, period and
                // language. The random id from 0 to 99 varies the address between builds.
                e15.SetAttribute("url", "chart_data.xml?path=" + path + "&period=" + period + "&lang=" + lang + "&id=" + ran.Next(100).ToString(CompasStaticVars.TheCultureInfo));
                e15.SetAttribute("delay", "4");

                // Refresh interval in seconds per period: 4 for seconds, 60 for minutes, 3600 for
                // hours and 14400 for days.
                var refresh = 4;
                if (period == "hour")
                    refresh = 3600;
                else if (period == "minute")
                    refresh = 60;
                else if (period == "day")
                    refresh = 60*60*4;

                e15.SetAttribute("refresh", refresh.ToString());

                ch.AppendChild(e15);
            }

            return mydoc;
        }

        /// <summary>
        /// Overrides theref only when key is present in the request: the text false in any letter
        /// case gives false, and any other value gives true. An absent key leaves the current value
        /// unchanged.
        /// </summary>
        private void SetTrueFalse(string key, ref Hashtable ahash, ref bool theref)
        {
            if (ahash[key] == null) return;
            if (ahash[key].ToString().ToLower() == "false") theref = false;
            else theref = true;
        }

        /// <summary>
        /// Registers the virtual XML files served by the web server. Each handler builds its
        /// document when a request arrives, and twelve of the names share the one handler
        /// xmlFromInfo.
        /// </summary>
        public void SetUpWebServer()
        {
            var ws = _compasMonitoringGlobals.Webserver;

            ws.AddVirtualFileMemStream("files.xml", delegate(InfoForResponseGeneration info)
            {
                return RemoteFileManager.GetXmlFiles(_compasMonitoringGlobals);
            });

            // No EtsiXmlInfo is passed here, so this endpoint asks for no HideSecret.
            ws.AddVirtualFileMemStream("configuration.xml",
            info => GetConfigurationXmlMemoryStream());

            ws.AddVirtualFileMemStream("devices.xml",
                    delegate
                    {
                        return _compasMonitoringGlobals.XMLGenerator.GetXmlTextWriterDevices();
                    });

            ws.AddVirtualFileXmlDoc("chart_data.xml", delegate(InfoForResponseGeneration info)
            {
                // A request with no path shows a fixed default data record at second resolution.
                // The period is set to second, in place of any period the request gave.
                if (info.Hash["path"] == null)
                {
                    // Added to the request's own hash, so the chart builder and its live update
                    // address see this path as if the request had given it.
                    info.Hash.Add("path", "/site/1/data_record_table/32");
                    info.Hash["period"] = "second";
                }
                return _compasMonitoringGlobals.XMLGenerator.BuildXMLforChart(info.Hash["path"].ToString(), info.Hash, info.Lang);
            });

            ws.AddVirtualFileXmlDoc("chart_efficiency.xml", delegate(InfoForResponseGeneration info)
            {
                return RectifierModel.BuildXMLforChart(info.Hash, info.Lang);
            });

            // Decides which site sections to write from the asked file name and the query. Values
            // are applied in layers: defaults, then a preset per file name, then notable clearing
            // the seven section flags, then each query key overriding its flag. Example:
            // alarm.xml?event=true writes both alarms and events.
            WebServer.MemoryStreamFromInfoDelegate xmlFromInfo =
                delegate(InfoForResponseGeneration info)
                {
                    // Defaults, used by site.xml and the system files: ten levels with
                    // description, alarms, inactive alarms, events, data and configuration on,
                    // data records and control off.
                    var level = 10;
                    var getDescription = true;
                    var getAlarm = true;
                    var getEvent = true;
                    var getData = true;
                    var getDataRecord = false;
                    var getConfig = true;
                    var getUnactiveAlarm = true;
                    var getControl = false;

                    var help = false;
                    var fix = false;
                    var notable = false;

                    var geteventonlypost = 0;

                    var path = "";

                    // Minute and second record resolutions start off; hour and day keep the
                    // defaults of RecordResolutionsToGet unless the query sets them.
                    var resolutions = new ElementDataRecord.RecordResolutionsToGet { Minute = false, Second = false };

                    if (info.Hash.Contains("level"))
                        try
                        {
                            // A level that does not parse is logged and the default of 10 is kept.
                            level = int.Parse(info.Hash["level"].ToString());
                        }
                        catch (Exception ex)
                        {
                            _compasMonitoringGlobals.Debug.AddToListExceptions(ex);
                        }

                    // Each section file turns on only its own section. The inactive alarm flag is
                    // not part of these presets.
                    if (info.AskedFile == "description.xml")
                    {
                        getDescription = true;
                        getAlarm = false;
                        getEvent = false;
                        getData = false;
                        getDataRecord = false;
                        getConfig = false;
                        getControl = false;
                    }
                    else if (info.AskedFile == "alarm.xml")
                    {
                        getDescription = false;
                        getAlarm = true;
                        getEvent = false;
                        getData = false;
                        getDataRecord = false;
                        getConfig = false;
                        getControl = false;
                    }
                    else if (info.AskedFile == "event.xml")
                    {
                        getDescription = false;
                        getAlarm = false;
                        getEvent = true;
                        getData = false;
                        getDataRecord = false;
                        getConfig = false;
                        getControl = false;
                    }
                    else if (info.AskedFile == "data.xml")
                    {
                        getDescription = false;
                        getAlarm = false;
                        getEvent = false;
                        getData = true;
                        getDataRecord = false;
                        getConfig = false;
                        getControl = false;
                    }
                    else if (info.AskedFile == "data_record.xml")
                    {
                        getDescription = false;
                        getAlarm = false;
                        getEvent = false;
                        getData = false;
                        getDataRecord = true;
                        getConfig = false;
                        getControl = false;
                    }
                    else if (info.AskedFile == "config.xml")
                    {
                        getDescription = false;
                        getAlarm = false;
                        getEvent = false;
                        getData = false;
                        getDataRecord = false;
                        getConfig = true;
                        getControl = false;
                    }
                    else if (info.AskedFile == "control.xml")
                    {
                        getDescription = false;
                        getAlarm = false;
                        getEvent = false;
                        getData = false;
                        getDataRecord = false;
                        getConfig = false;
                        getControl = true;
                    }

                    SetTrueFalse("notable", ref info.Hash, ref notable);

                    // notable turns all seven section flags off, so a query can then turn on just
                    // the sections it names.
                    if (notable)
                    {
                        getDescription = false;
                        getAlarm = false;
                        getEvent = false;
                        getData = false;
                        getDataRecord = false;
                        getConfig = false;
                        getControl = false;
                    }

                    // Both spellings of a key set the same flag; the later one wins when both are
                    // given.
                    SetTrueFalse("description", ref info.Hash, ref getDescription);
                    SetTrueFalse("description_table", ref info.Hash, ref getDescription);

                    SetTrueFalse("alarm", ref info.Hash, ref getAlarm);
                    SetTrueFalse("alarm_table", ref info.Hash, ref getAlarm);
                    SetTrueFalse("alarm_unactive", ref info.Hash, ref getUnactiveAlarm);

                    SetTrueFalse("event", ref info.Hash, ref getEvent);
                    SetTrueFalse("event_table", ref info.Hash, ref getEvent);

                    SetTrueFalse("data", ref info.Hash, ref getData);
                    SetTrueFalse("data_table", ref info.Hash, ref getData);

                    SetTrueFalse("data_record", ref info.Hash, ref getDataRecord);
                    SetTrueFalse("data_record_table", ref info.Hash, ref getDataRecord);

                    SetTrueFalse("config", ref info.Hash, ref getConfig);
                    SetTrueFalse("configuration", ref info.Hash, ref getConfig);
                    SetTrueFalse("config_table", ref info.Hash, ref getConfig);
                    SetTrueFalse("configuration_table", ref info.Hash, ref getConfig);

                    SetTrueFalse("control", ref info.Hash, ref getControl);
                    SetTrueFalse("control_table", ref info.Hash, ref getControl);

                    SetTrueFalse("help", ref info.Hash, ref help);
                    SetTrueFalse("fix", ref info.Hash, ref fix);

                    SetTrueFalse("second", ref info.Hash, ref resolutions.Second);
                    SetTrueFalse("minute", ref info.Hash, ref resolutions.Minute);
                    SetTrueFalse("hour", ref info.Hash, ref resolutions.Hour);
                    SetTrueFalse("day", ref info.Hash, ref resolutions.Day);

                    // newEvents is passed through the shared integer parser with the bounds 0 and
                    // 100; geteventonlypost stays 0 without it.
                    if (info.Hash.ContainsKey("newEvents"))
                        SomeFunctions.TryParseAndWriteInt(info.Hash["newEvents"].ToString(),
                            ref geteventonlypost, false, 0, 100);

                    if (info.Hash.ContainsKey("path"))
                        path = (string) info.Hash["path"];

                    // An explicit path in the query wins. Otherwise the system files map to fixed
                    // site paths, and all other file names use the empty path.
                    var finalpath = "";

                    if (path != "")
                        finalpath = path;
                    else if (info.AskedFile == "energy_system.xml")
                        finalpath = "/site/energy_system";
                    else if (info.AskedFile == "dc_system.xml" || info.AskedFile == "dc_system1.xml")
                        finalpath = "/site/energy_system/1/dc_system/1/";
                    else if (info.AskedFile == "dc_system2.xml")
                        finalpath = "/site/energy_system/1/dc_system/2/";

                    // The license section and append mode are always off here, and the spreadsheet
                    // format comes from the request.
                    var memory =
                        _compasMonitoringGlobals.XMLGenerator.GetSiteXmlMemoryStream(finalpath, level,
                            getDescription,
                            getAlarm,
                            getEvent,
                            getData,
                            getDataRecord,
                            getConfig,
                            getControl,
                            getUnactiveAlarm,
                            geteventonlypost,
                            info.AuthID,
                            help, fix, false,
                            info.formatIsXls,
                            false,
                            resolutions
                            );
                    return memory;
                };

            ws.AddVirtualFileMemStream("site.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("energy_system.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("dc_system.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("dc_system1.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("dc_system2.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("description.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("alarm.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("event.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("data.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("data_record.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("config.xml", xmlFromInfo);
            ws.AddVirtualFileMemStream("control.xml", xmlFromInfo);
        }
    }
}
