using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// Saved configuration of one equipment and of the equipments below it, kept by path
    /// ("/site/1/energy_system/1/dc_system/1"): the description, alarm, data, config and control
    /// bases that configuration.xml and data_records.xml hold, and the events of events_flat.xml.
    /// The site's one (CompasGlobals.SiteConfig) is the root of the tree; an equipment finds its
    /// own with GetOrCreateEquipmentConfig(its absolute path).
    /// </summary>
    public class EquipmentConfig
    {
        public readonly CompasGlobals CompasMonitoringGlobals;
        public readonly EquipmentConfig ParentConfig;
        public readonly EquStdInfo StdInfo;
        public readonly uint Id;

        public CollectionOfElements<ElementDescriptionBase> TableDescriptionBase;
        public CollectionOfElements<ElementAlarmBase> TableAlarmBase;
        public CollectionOfElements<ElementDataBase> TableDataBase;
        public CollectionOfElements<ElementConfigBase> TableConfigBase;
        public CollectionOfElements<ElementControlBase> TableControlBase;
        public CollectionOfElements<ElementEvent> TableEventBase;

        public readonly List<EquipmentConfig> ListOfSubEquipmentConfig;

        public EquipmentConfig(CompasGlobals compasGlobals, EquipmentConfig parentConfig, EquStdInfo stdInfo, uint id)
        {
            CompasMonitoringGlobals = compasGlobals;
            ParentConfig = parentConfig;
            StdInfo = stdInfo;
            Id = id;
            TableDescriptionBase = new CollectionOfElements<ElementDescriptionBase>();
            TableAlarmBase = new CollectionOfElements<ElementAlarmBase>();
            TableDataBase = new CollectionOfElements<ElementDataBase>();
            TableConfigBase = new CollectionOfElements<ElementConfigBase>();
            TableControlBase = new CollectionOfElements<ElementControlBase>();
            TableEventBase = new CollectionOfElements<ElementEvent>();
            ListOfSubEquipmentConfig = new List<EquipmentConfig>();
        }

        /// <summary>
        /// Equipments whose type is not saved (inverters, rectifiers) keep nothing between starts.
        /// </summary>
        public bool MustSaveAndLoadConfig
        {
            get { return StdInfo == null || StdInfo.MustSaveAndLoadConfig; }
        }

        public string TagName
        {
            get { return StdInfo == null ? "" : StdInfo.TagName; }
        }

        public string GetRelPath()
        {
            return "/" + TagName + "/" + Id.ToString(CompasStaticVars.TheCultureInfo);
        }

        public string GetAbsolutePath()
        {
            return (ParentConfig == null ? "" : ParentConfig.GetAbsolutePath()) + GetRelPath();
        }

        /// <summary>
        /// Finds the configuration under a path, making the missing levels. The path is either
        /// absolute (it starts with this configuration's own "/tag/id") or relative to this one
        /// ("/energy_system/1"). Returns null for a path that is not made of "/tag/id" pairs of
        /// known equipment types.
        /// </summary>
        public EquipmentConfig GetOrCreateEquipmentConfig(string path)
        {
            if (path == null)
                return null;
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length % 2 != 0)
                return null;

            int start = 0;
            if (parts.Length >= 2 && parts[0] == TagName && parts[1] == Id.ToString(CompasStaticVars.TheCultureInfo))
                start = 2;

            EquipmentConfig current = this;
            for (int i = start; i < parts.Length; i += 2)
            {
                uint id = 0;
                if (!UInt32.TryParse(parts[i + 1], System.Globalization.NumberStyles.None, CompasStaticVars.TheCultureInfo, out id))
                    return null;
                current = current.GetOrCreateSubEquipmentConfig(parts[i], id);
                if (current == null)
                    return null;
            }
            return current;
        }

        public EquipmentConfig GetOrCreateSubEquipmentConfig(string tagName, uint id)
        {
            lock (ListOfSubEquipmentConfig)
            {
                foreach (EquipmentConfig sub in ListOfSubEquipmentConfig)
                {
                    if (sub.TagName == tagName && sub.Id == id)
                        return sub;
                }
                EquStdInfo info = EquStdInfo.GetEquStdInfoOfType(tagName);
                if (info == null)
                    return null;
                EquipmentConfig newSub = new EquipmentConfig(CompasMonitoringGlobals, this, info, id);
                ListOfSubEquipmentConfig.Add(newSub);
                return newSub;
            }
        }

        /// <summary>
        /// Events of this equipment, the latest first, at most max of them.
        /// </summary>
        public List<ElementEvent> GetLastEventsDesc(uint max)
        {
            List<ElementEvent> events = new List<ElementEvent>();
            lock (TableEventBase)
            {
                foreach (ElementEvent ev in TableEventBase)
                    events.Add(ev);
            }
            events.Sort((a, b) => b.Time.CompareTo(a.Time));
            if (events.Count > max)
                events.RemoveRange((int)max, events.Count - (int)max);
            return events;
        }

        #region XML WRITE
        /// <summary>
        /// Writes this configuration and every one below it, as read back by
        /// SetFromXmlReaderEquipmentLoop (configuration.xml).
        /// </summary>
        public void XmlWriterAddEquipmentConfigInfo(XmlWriter xmlWriter)
        {
            XmlWriterAddEquipmentConfigInfo(xmlWriter, null);
        }

        /// <summary>
        /// Same as XmlWriterAddEquipmentConfigInfo(xmlWriter); where etsiInfo asks to hide secrets
        /// (HideSecret), the value of a secret setting is left out.
        /// </summary>
        public void XmlWriterAddEquipmentConfigInfo(XmlWriter xmlWriter, ZalmeMex.Features.Xml.EtsiXmlInfo etsiInfo)
        {
            bool hideSecret = etsiInfo != null && etsiInfo.HideSecret;
            if (!MustSaveAndLoadConfig)
                return;

            xmlWriter.WriteStartElement(TagName);
            xmlWriter.WriteStartAttribute("id");
            xmlWriter.WriteString(Id.ToString(CompasStaticVars.TheCultureInfo));
            xmlWriter.WriteEndAttribute();

            foreach (ElementDescriptionBase edb in TableDescriptionBase)
                edb.AddXmlText(xmlWriter);
            foreach (ElementAlarmBase eab in TableAlarmBase)
                eab.AddXMLText(xmlWriter);
            foreach (ElementDataBase edb in TableDataBase)
                edb.AddXmlText(xmlWriter);
            foreach (ElementConfigBase ecb in TableConfigBase)
                ecb.AddXMLText(xmlWriter, hideSecret);
            foreach (ElementControlBase ecb in TableControlBase)
                ecb.AddXMLText(xmlWriter);

            lock (ListOfSubEquipmentConfig)
            {
                foreach (EquipmentConfig sub in ListOfSubEquipmentConfig)
                    sub.XmlWriterAddEquipmentConfigInfo(xmlWriter, etsiInfo);
            }

            xmlWriter.WriteEndElement();
        }
        #endregion

        #region XML READ
        /// <summary>
        /// Opens an XML file and places the reader on its first "site" element; null when the
        /// path is empty, the file is missing or holds no site.
        /// </summary>
        public static XmlReader GetXmlReaderAtSiteLevel(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return null;
            XmlReader reader = XmlReader.Create(File.OpenRead(filePath), GetReaderSettings());
            if (!reader.ReadToFollowing(EquStdInfo.InfoSite.TagName))
            {
                reader.Close();
                return null;
            }
            return reader;
        }

        /// <summary>
        /// Reader over XML text, placed as CompasGlobals.GetXMLReaderAndGoToXpath places one over a
        /// file: before the first node for "" or "/", else on the last element of the path. A leading
        /// byte order mark (a posted file saved as the program saves its XML) is skipped as a file reader skips it.
        /// </summary>
        public static XmlReader GetXmlReaderAndGoToXpath(StringBuilder xmlText, string xpath)
        {
            XmlReader reader = XmlReader.Create(new StringReader(xmlText.ToString().TrimStart('\uFEFF')), GetReaderSettings());
            if (xpath.StartsWith("/"))
                xpath = xpath.Substring(1);
            if (xpath == "")
                return reader;
            foreach (string name in xpath.Split('/'))
            {
                if (!reader.ReadToFollowing(name))
                {
                    reader.Close();
                    return null;
                }
            }
            return reader;
        }

        static XmlReaderSettings GetReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.CloseInput = true; // the reader closes the file it was given
            return settings;
        }

        /// <summary>
        /// Reads the element the reader stands on (or the first element after it) into this
        /// configuration: its description, alarm, data, data record, config, control and event
        /// children, and, when recursive, the equipments below it into their own configurations.
        /// A null reader leaves everything as it was.
        /// </summary>
        public void SetFromXmlReaderEquipmentLoop(XmlReader xmlReader, bool recursive)
        {
            if (xmlReader == null)
                return;
            if (xmlReader.NodeType != XmlNodeType.Element && xmlReader.MoveToContent() != XmlNodeType.Element)
                return;
            if (xmlReader.IsEmptyElement)
                return;

            int depth = xmlReader.Depth;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Depth == depth)
                    break;
                if (xmlReader.NodeType != XmlNodeType.Element)
                    continue;

                // The tables (description_table, data_record_table...) only wrap their elements.
                if (xmlReader.Name.EndsWith("_table"))
                    continue;

                uint id = 0;
                string idText = xmlReader.GetAttribute("id");
                if (idText == null || !UInt32.TryParse(idText, System.Globalization.NumberStyles.None, CompasStaticVars.TheCultureInfo, out id))
                {
                    SkipElement(xmlReader);
                    continue;
                }

                switch (xmlReader.Name)
                {
                    case "description":
                        ReadDescription(xmlReader, id);
                        break;
                    case "alarm":
                        ReadAlarm(xmlReader, id);
                        break;
                    case "data":
                        ReadData(xmlReader, id);
                        break;
                    case "data_record":
                        ReadDataRecord(xmlReader, id);
                        break;
                    case "config":
                        ReadConfig(xmlReader, id);
                        break;
                    case "control":
                        ReadControl(xmlReader, id);
                        break;
                    case "event":
                        ElementEvent ev = ReadEvent(xmlReader, id);
                        if (ev != null)
                            AddEventBase(ev);
                        break;
                    default:
                        EquipmentConfig sub = recursive ? GetOrCreateSubEquipmentConfig(xmlReader.Name, id) : null;
                        if (sub == null || xmlReader.IsEmptyElement)
                        {
                            SkipElement(xmlReader);
                        }
                        else
                        {
                            using (XmlReader subReader = xmlReader.ReadSubtree())
                            {
                                subReader.Read();
                                sub.SetFromXmlReaderEquipmentLoop(subReader, true);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Leaves the reader on the end of the element it stands on, so that the next Read goes to
        /// the following sibling.
        /// </summary>
        static void SkipElement(XmlReader xmlReader)
        {
            if (xmlReader.IsEmptyElement)
                return;
            using (XmlReader subReader = xmlReader.ReadSubtree())
            {
                while (subReader.Read())
                {
                }
            }
        }

        static string AttributeOrEmpty(XmlReader xmlReader, string name)
        {
            string value = xmlReader.GetAttribute(name);
            return value ?? "";
        }

        /// <summary>
        /// The base element of this id (added with make when the table lacks it), its name, group and subgroup
        /// read from the element's attributes.
        /// </summary>
        static T ReadNameGroupSubgroup<T>(CollectionOfElements<T> table, uint id, Func<uint, T> make, XmlReader xmlReader)
            where T : IElementId, IElementNameGroupSubGroup
        {
            if (!table.Contains(id))
                table.Add(make(id));
            T element = table[id];
            element.Name = AttributeOrEmpty(xmlReader, "name");
            element.Group = AttributeOrEmpty(xmlReader, "group");
            element.Subgroup = AttributeOrEmpty(xmlReader, "subgroup");
            return element;
        }

        void ReadDescription(XmlReader xmlReader, uint id)
        {
            ElementDescriptionBase edb = ReadNameGroupSubgroup(TableDescriptionBase, id, i => new ElementDescriptionBase(i, ""), xmlReader);
            edb.StringValue = xmlReader.ReadString();
        }

        void ReadAlarm(XmlReader xmlReader, uint id)
        {
            ElementAlarmBase eab = ReadNameGroupSubgroup(TableAlarmBase, id, i => new ElementAlarmBase(i, ""), xmlReader);
            string value = xmlReader.GetAttribute("severity_type");
            if (value != null)
                eab.SetSeverityType(value);
            value = xmlReader.GetAttribute("severity_level");
            if (value != null)
                eab.SetSeverityLevel(value);
            value = xmlReader.GetAttribute("set_delay");
            if (value != null)
                eab.SetSetDelay(value);
            value = xmlReader.GetAttribute("clear_delay");
            if (value != null)
                eab.SetClearDelay(value);
            value = xmlReader.GetAttribute("relay_number");
            if (value != null)
                eab.SetRelayNumber(value);
            SkipElement(xmlReader);
        }

        void ReadData(XmlReader xmlReader, uint id)
        {
            ElementDataBase edb = ReadNameGroupSubgroup(TableDataBase, id, i => new ElementDataBase(i, ""), xmlReader);
            string recordConf = xmlReader.GetAttribute("record_conf");
            if (recordConf != null)
                edb.RecordConf = recordConf;
            edb.StringValue = xmlReader.ReadString();
        }

        /// <summary>
        /// A data record of data_records.xml refills the history of the data of the same id.
        /// </summary>
        void ReadDataRecord(XmlReader xmlReader, uint id)
        {
            if (!TableDataBase.Contains(id))
            {
                ElementDataBase newBase = new ElementDataBase(id, AttributeOrEmpty(xmlReader, "name"));
                newBase.Group = AttributeOrEmpty(xmlReader, "group");
                newBase.Subgroup = AttributeOrEmpty(xmlReader, "subgroup");
                TableDataBase.Add(newBase);
            }
            ElementDataBase edb = TableDataBase[id];
            if (edb.TheElementDataRecord == null)
                edb.TheElementDataRecord = new ElementDataRecord(edb, CompasMonitoringGlobals.ElementDataRecords);
            if (xmlReader.IsEmptyElement)
                return;
            using (XmlReader subReader = xmlReader.ReadSubtree())
            {
                subReader.Read();
                edb.TheElementDataRecord.LoadFromXml(subReader);
            }
        }

        void ReadConfig(XmlReader xmlReader, uint id)
        {
            ElementConfigBase ecb = ReadNameGroupSubgroup(TableConfigBase, id, i => new ElementConfigBase(i, ""), xmlReader);
            ecb.stringValue = xmlReader.ReadString();
        }

        void ReadControl(XmlReader xmlReader, uint id)
        {
            ElementControlBase ecb = ReadNameGroupSubgroup(TableControlBase, id, i => new ElementControlBase(i, ""), xmlReader);
            ecb.StringValue = xmlReader.ReadString();
        }

        /// <summary>
        /// An event element as XmlGenerator.GetEventMemoryStream writes it: id, datetime,
        /// severity_type, severity_level and type attributes, the event name as text.
        /// </summary>
        static ElementEvent ReadEvent(XmlReader xmlReader, uint id)
        {
            SomeEnum.SeverityType severityType = SomeEnum.ParseSeverityType(AttributeOrEmpty(xmlReader, "severity_type"));
            SomeEnum.EventType eventType = SomeEnum.StringToEventType(AttributeOrEmpty(xmlReader, "type"));
            string dateText = xmlReader.GetAttribute("datetime");
            string name = xmlReader.ReadString();
            ElementEvent ev = new ElementEvent(id, name, severityType, eventType);
            DateTime time;
            if (dateText != null && DateTime.TryParseExact(dateText, "s", CompasStaticVars.TheCultureInfo, System.Globalization.DateTimeStyles.None, out time))
                ev.Time = time;
            return ev;
        }

        void AddEventBase(ElementEvent ev)
        {
            lock (TableEventBase)
            {
                if (!TableEventBase.Contains(ev.Id))
                    TableEventBase.Add(ev);
            }
        }

        /// <summary>
        /// Reads events_flat.xml: one event element a line, each naming the equipment it belongs
        /// to by its path. Returns false when a line could not be read; the events read before and
        /// after it are kept.
        /// </summary>
        public bool SetEventFromXmlReaderFlat(XmlReader xmlReader)
        {
            if (xmlReader == null)
                return true;
            bool allRead = true;
            while (true)
            {
                try
                {
                    if (!xmlReader.Read())
                        break;
                    if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != "event")
                        continue;
                    string path = xmlReader.GetAttribute("path");
                    uint id = 0;
                    if (!UInt32.TryParse(xmlReader.GetAttribute("id"), System.Globalization.NumberStyles.None, CompasStaticVars.TheCultureInfo, out id))
                    {
                        allRead = false;
                        continue;
                    }
                    EquipmentConfig equipmentConfig = GetOrCreateEquipmentConfig(path ?? "");
                    ElementEvent ev = ReadEvent(xmlReader, id);
                    if (equipmentConfig == null)
                    {
                        allRead = false;
                        continue;
                    }
                    equipmentConfig.AddEventBase(ev);
                }
                catch (XmlException)
                {
                    return false;
                }
            }
            return allRead;
        }
        #endregion

        #region STARTUP
        /// <summary>
        /// Reads configuration.xml, then the events (events_flat.xml, else the old events.xml),
        /// then data_records.xml into the site configuration. Each step logs its own failure, so a
        /// bad file never stops the others from loading.
        /// </summary>
        public static void LoadAllFilesAtStartup(CompasGlobals compasGlobals)
        {
            LoadConfiguration(compasGlobals);
            LoadEvents(compasGlobals);
            LoadRecords(compasGlobals);
        }

        static void LoadConfiguration(CompasGlobals compasGlobals)
        {
            string xmlPath = "";
            try
            {
                xmlPath = compasGlobals.GetXMLConfigurationFilePath();
                using (XmlReader xmlReaderConfig = GetXmlReaderAtSiteLevel(xmlPath))
                {
                    compasGlobals.SiteConfig.SetFromXmlReaderEquipmentLoop(xmlReaderConfig, true);
                    compasGlobals.Debug.AddToListDebug("configuration.xml loaded: " + xmlPath);
                }
            }
            catch (Exception e)
            {
                compasGlobals.Debug.AddToListExceptions(e);
                compasGlobals.Debug.AddToListDebug(xmlPath);
            }
        }

        /// <summary>
        /// The flat events file takes priority over the old one: if a flat file exists, the old
        /// one is only flagged for deletion and never parsed.
        /// </summary>
        static void LoadEvents(CompasGlobals compasGlobals)
        {
            try
            {
                string eventFilePathOld = compasGlobals.GetFilePathEventsOld();
                string eventFilePathFlat = compasGlobals.GetFilePathEventsFlat();

                if (!string.IsNullOrEmpty(eventFilePathFlat))
                {
                    long size = new FileInfo(eventFilePathFlat).Length;
                    // Files of 3 MB or more are deleted instead of parsed.
                    if (size < 1024 * 3072)
                    {
                        using (XmlReader xmlReaderEvents = compasGlobals.GetXMLReaderAndGoToXpath(eventFilePathFlat, ""))
                        {
                            if (!compasGlobals.SiteConfig.SetEventFromXmlReaderFlat(xmlReaderEvents))
                            {
                                compasGlobals.Debug.AddToListDebug("events_flat.xml partially corrupted, will be rewritten: " + eventFilePathFlat);
                                compasGlobals.MustRecreateEventsFlatFile = true;
                            }
                            else
                                compasGlobals.Debug.AddToListDebug("events_flat.xml loaded: " + eventFilePathFlat);
                        }
                    }
                    else
                    {
                        compasGlobals.Debug.AddToListDebug("Deleting events_flat.xml");
                        File.Delete(eventFilePathFlat);
                    }

                    if (!string.IsNullOrEmpty(eventFilePathOld))
                        compasGlobals.MustDeleteOldFileEvents = true;
                }
                else if (!string.IsNullOrEmpty(eventFilePathOld))
                {
                    using (XmlReader xmlReaderEvents = GetXmlReaderAtSiteLevel(eventFilePathOld))
                    {
                        compasGlobals.MustRecreateEventsFlatFile = true;
                        compasGlobals.MustDeleteOldFileEvents = true;
                        compasGlobals.SiteConfig.SetFromXmlReaderEquipmentLoop(xmlReaderEvents, true);
                        compasGlobals.Debug.AddToListDebug("events.xml loaded: " + eventFilePathOld);
                    }
                }
            }
            catch (Exception e)
            {
                compasGlobals.Debug.AddToListExceptions(e);
            }
        }

        static void LoadRecords(CompasGlobals compasGlobals)
        {
            try
            {
                using (XmlReader xmlReaderRecords = GetXmlReaderAtSiteLevel(compasGlobals.GetXMLDocDataRecordsUserFilePath()))
                {
                    compasGlobals.SiteConfig.SetFromXmlReaderEquipmentLoop(xmlReaderRecords, true);
                    compasGlobals.Debug.AddToListDebug("data_records.xml loaded");
                }
            }
            catch (Exception e)
            {
                compasGlobals.Debug.AddToListExceptions(e);
            }
        }
        #endregion
    }
}
