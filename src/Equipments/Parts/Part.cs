/*
 * Abstract base for an equipment part that builds its own five element tables and adds them to or
 * removes them from an Equipment. A subclass gives the start index through SetStartPointOfElements
 * and fills the tables in the five Create methods, which AddElementsToEquipment runs in a fixed
 * order. Identity lives in Info, which in this class is only ever a DeviceInfoPart: Id,
 * ParentIndex, Tag and TypePrefix all go through it. The main constructor picks a free Index from
 * the global parts collection when given zero.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Monitoring;


namespace ZalmeMex.Equipments.Parts
{
    public abstract class Part : IDevice
    {
        private CollectionOfElements<ElementDescription> m_TableDescription;
        /// <summary>
        /// Each table getter creates its collection on first read, so callers never get null, while
        /// the backing field stays null until the property is touched.
        /// </summary>
        public CollectionOfElements<ElementDescription> TableDescription { get { if (m_TableDescription == null) m_TableDescription = new CollectionOfElements<ElementDescription>(); return m_TableDescription; } }

        private CollectionOfElements<ElementAlarm> m_TableAlarm;
        public CollectionOfElements<ElementAlarm> TableAlarm { get { if (m_TableAlarm == null) m_TableAlarm = new CollectionOfElements<ElementAlarm>(); return m_TableAlarm; } }

        private CollectionOfElements<ElementData> m_TableData;
        public CollectionOfElements<ElementData> TableData { get { if (m_TableData == null) m_TableData = new CollectionOfElements<ElementData>(); return m_TableData; } }

        private CollectionOfElements<ElementConfig> m_TableConfig;
        public CollectionOfElements<ElementConfig> TableConfig { get { if (m_TableConfig == null) m_TableConfig = new CollectionOfElements<ElementConfig>(); return m_TableConfig; } }

        private CollectionOfElements<ElementControl> m_TableControl;
        public CollectionOfElements<ElementControl> TableControl { get { if (m_TableControl == null) m_TableControl = new CollectionOfElements<ElementControl>(); return m_TableControl; } }

        protected uint m_ElementIndexStartPoint; //should be set outside part constructor depending of pos of part in equipment ,also number of modules
        public abstract void SetStartPointOfElements(PartElementsRange customElementsRange);
        protected uint m_MaxElementCount = 10;

        protected abstract void CreateDescriptionElements(Equipment equ);
        protected abstract void CreateDataElements(Equipment equ);
        protected abstract void CreateAlarmTable(Equipment equ);
        protected abstract void CreateConfigTable(Equipment equ);
        protected abstract void CreateControlTable(Equipment equ);

        /// <summary>
        /// Id is kept on the DeviceInfoPart behind Info, not on the part, so replacing Info also
        /// replaces the Id.
        /// </summary>
        public uint Id
        {
            get
            {
                return (this.Info as DeviceInfoPart).Id;
            }
            set
            {
                (this.Info as DeviceInfoPart).Id = value;
            }
        }


        private Dictionary<string, Entry.IEntry> m_Entries;
        /// <summary>
        /// Created empty on first read; nothing in this class adds entries.
        /// </summary>
        public Dictionary<string, Entry.IEntry> Entries
        {
            get
            {
                if (m_Entries == null)
                    m_Entries = new Dictionary<string, Entry.IEntry>();


                return m_Entries;
            }
        }


        private DeviceInfo m_Info;
        public DeviceInfo Info
        {
            get
            {
                // A blank DeviceInfoPart is made on first read, so Id, ParentIndex and Tag can be
                // used before any setter runs.
                if (m_Info == null)
                    m_Info = new DeviceInfoPart();

                return m_Info;
            }
            set
            {
                // The given reference is not stored: a new DeviceInfoPart is built from value cast
                // to DeviceInfoPart, and that cast gives null for any other DeviceInfo type.
                m_Info = new DeviceInfoPart(value as DeviceInfoPart);
            }
        }

        public uint ParentIndex { get { return Info.ParentIndex; } set { Info.ParentIndex = value; } }


        private CompasGlobals m_CompasMonitoringGlobals;
        public CompasGlobals CompasMonitoringGlobals { get { return m_CompasMonitoringGlobals; } }

        public PartInformation PartInfo { get; private set; }

        public bool IsLinkedToSubCollectionInEquipment { get; set; }

        /// <summary>
        /// Order matters: SetInfo fills PartInfo, TypePrefix and Tag, then InitializeId sets
        /// Info.Index. With uniquePartId 0 that step reads CompasMonitoringGlobals, so the globals
        /// must already be assigned and non-null.
        /// </summary>
        public Part(CompasGlobals compasMonitoring, PartInformation partInfo, uint uniquePartId) { this.m_CompasMonitoringGlobals = compasMonitoring; this.PartInfo = partInfo; SetInfo(partInfo); InitializeId(uniquePartId); }
        /// <summary>
        /// This path assigns no globals and no Index: CompasMonitoringGlobals stays null, and only
        /// prefix, tag and ParentIndex are set.
        /// </summary>
        public Part(PartInformation partInfo, uint parentId)
        {
            //only use for partbus
            PartInfo = partInfo;
            Info.TypePrefix = PartInfo.TagName;
            (Info as DeviceInfoPart).Tag = PartInfo.TagName;
            ParentIndex = parentId;
        }

        /// <summary>
        /// The part type's TagName goes into both TypePrefix and Tag, so parts of one type share
        /// the prefix that CollectionDevices matches in FindeIDevice and GetMyChildrenByTypePrefix.
        /// </summary>
        private void SetInfo(PartInformation partInfo)
        {
            this.PartInfo = partInfo;
            this.Info.TypePrefix = this.PartInfo.TagName;
            (Info as DeviceInfoPart).Tag = this.PartInfo.TagName;
        }

        //should called when part added by equipment
        private void InitializeId(uint uniquePartId)
        {
            // Zero means no id was given, so a free id is taken from all parts held by the
            // globals; any other value is used as given.
            if (uniquePartId == 0)
            {
                Info.Index = PartsCollection.GetAvailableUniqueIdInCollection(this.CompasMonitoringGlobals.Parts.GetAll());
            }
            else
            {
                Info.Index = uniquePartId;
            }
        }

        /// <summary>
        /// The start point is set before the tables are built, so Create methods that read
        /// m_ElementIndexStartPoint see this range's value. The one-argument overload keeps
        /// whatever start point was set earlier.
        /// </summary>
        public void AddElementsToEquipment(Equipment equipment, PartElementsRange customElementsRange)
        {
            SetStartPointOfElements(customElementsRange);
            AddElementsToEquipment(equipment);
        }

        public void AddElementsToEquipment(Equipment equipment)
        {
            InitializeTables(equipment);
        }

        public void RemoveElementsFromEquipment(Equipment equipment)
        {
            // Reads the backing fields rather than the properties, so tables never created are
            // skipped instead of being made empty just to loop over them.
            if (m_TableAlarm != null)
                foreach (ElementAlarm ea in m_TableAlarm)
                {
                    equipment.TableAlarm.Remove(ea);
                }
            if (m_TableConfig != null)
                foreach (ElementConfig ec in m_TableConfig)
                {
                    equipment.TableConfig.Remove(ec);
                }
            if (m_TableControl != null)
                foreach (ElementControl ec in m_TableControl)
                {
                    equipment.TableControl.Remove(ec);
                }
            if (m_TableData != null)
                foreach (ElementData ed in m_TableData)
                {
                    equipment.TableData.Remove(ed);
                }
            if (m_TableDescription != null)
                foreach (ElementDescription ed in m_TableDescription)
                {
                    equipment.TableDescription.Remove(ed);
                }
        }

        private void InitializeTables(Equipment equ)
        {
            // Only the description table is emptied here. The Create calls then run in the order
            // description, data, alarm, config, control.
            TableDescription.Clear();

            CreateDescriptionElements(equ);
            CreateDataElements(equ);
            CreateAlarmTable(equ);
            CreateConfigTable(equ);
            CreateControlTable(equ);
        }

        public DevStatus DevStatus { get; private set; }

        public bool IsAvailable { get; private set; }

        public Equipment EquipmentSimpleLink { get; set; }


        public void RefreshSlow()
        {
        }

        public void AutoCreateEquipmentTables(Equipment equipment)
        {
        }

        public bool EqualTo(IDevice idev)
        {
            return true;
        }
    }
}
