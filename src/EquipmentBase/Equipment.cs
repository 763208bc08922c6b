/*
 * Models one node of a monitored equipment tree. Each node keeps tables of description, alarm,
 * data, config and control elements, an event table held in its EquipmentConfig, and a list of
 * child equipment. A periodic pass from StartRecursiveRefreshslow walks the tree children first.
 * At each node it forwards to the proxy, stores changed data states, evaluates alarms through
 * delay counters and merges the children's severities into this node's status. Alarm transitions
 * become events through AddEvent, which numbers and trims the event table and raises trap, mail,
 * posting and XML-append work. Slash-separated "/tag/id" paths identify nodes: GetEquipment,
 * DecodePath and the GetValue/SetValue entry points resolve them from the site root, and per-user
 * read and write checks gate access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Configuration;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Snmp;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using static ZalmeMex.Elements.SomeEnum;
using static ZalmeMex.Elements.SomeFunctions;

namespace ZalmeMex.EquipmentBase
{
    /// <summary>
    /// Abstract base for every equipment type in the tree. A parent owns its children through
    /// ListOfSubEquipment, and most operations recurse through that list. Construction goes through
    /// InitEquipment, which registers the node with the site manager unless an equipment with the
    /// same parent, tag and id is already known.
    /// </summary>
    public abstract class Equipment : CountObject, IDevice
    {
        #region Members

        /// <summary>
        /// Created on demand by AddStandardEquipmentConfigPlcOnly when still null; its entries back
        /// config elements 901 and 902.
        /// </summary>
        public EquPlcInfo PlcInfo;
        /// <summary>
        /// Null for the root. It drives path and SNMP OID building, the level count, inheritance of
        /// IsFake, security delegation and trap-target inheritance.
        /// </summary>
        public Equipment ParentEquipment;
        /// <summary>
        /// When non-null, RefreshSlow forwards to it, InitTableAll asks it to refill every element
        /// table, and GetValue reads its description reference. With no proxy, InitTableAll does
        /// nothing.
        /// </summary>
        public ProxyEquipment Proxy;
        public EquStdInfo StdInfo;
        /// <summary>
        /// Built in InitEquipment as the parent's OID + StdInfo.SNMPRelOid + "." + Id + ".". For
        /// example, under a root with "" and with SNMPRelOid 3 and Id 2, it becomes "3.2."; a child
        /// of that with SNMPRelOid 5 and Id 1 gets "3.2.5.1.".
        /// </summary>
        public string SnmpRelOid = "";
        /// <summary>
        /// Shared manager hub. It is assigned first in InitEquipment because almost every later
        /// step, including the Id setter's error logging, reaches through it.
        /// </summary>
        public CompasGlobals CompasMonitoringGlobals;

        /// <summary>
        /// Exposed through CollectionOfLinkable; nothing in this class adds to it.
        /// </summary>
        private readonly List<LinkableElements> _collectionOfLinkable = new List<LinkableElements>();

        #region MODBUS

        /// <summary>
        /// A non-zero value takes priority over the id derived from StdInfo in ModbusId.
        /// </summary>
        private EntUintCfWithOnChange _customModbusId;
        /// <summary>
        /// Inherit defers to StdInfo.DisplayInDashboard. Any other value is compared against
        /// OverrideTrue only, so every non-inherit value except OverrideTrue means false.
        /// </summary>
        public EDisplayInDashboard DisplayInDashboardOverride;

        /// <summary>
        /// The number of seconds since startup
        /// </summary>
        private uint _refreshSlowCounter;

        /// <summary>
        /// The datastore used for Modbus functionality
        /// </summary>
        private DataStore _modbusDataStore;

        public bool DisplayInDashboard
        {
            get
            {
                // Example: with the override left at Inherit and StdInfo saying true, the result
                // is true. Set to OverrideTrue, it is true whatever StdInfo says.
                return DisplayInDashboardOverride == EDisplayInDashboard.Inherit
                           ? StdInfo.DisplayInDashboard
                           : (DisplayInDashboardOverride == EDisplayInDashboard.OverrideTrue);
            }
        }

        /// <summary>
        /// Called once per slow pass by RecursiveRefreshSlow, after all children have been
        /// refreshed. A proxy exception is logged and swallowed, so the counter and the data-state
        /// check still run on that pass.
        /// </summary>
        public void RefreshSlow()
        {
            if (Proxy != null)
            {
                try
                {
                    Proxy.RefreshSlow();
                }
                catch (Exception ex)
                {
                    CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                }
            }

            // Counts calls, not time, and is never reset; EquipmentIsValid compares against it.
            _refreshSlowCounter++;
            CheckForDataStates();
        }

        public List<LinkableElements> CollectionOfLinkable
        {
            get { return _collectionOfLinkable; }
        }

        /// <summary>
        /// Becomes true on the 21st RefreshSlow call, once the counter exceeds 20, and stays true.
        /// </summary>
        public bool EquipmentIsValid
        {
            get { return _refreshSlowCounter > 20; }
        }

        /// <summary>
        /// The datastore used by Modbus
        /// </summary>
        public DataStore ModbusDataStore
        {
            // The store is built on the first read and the same instance is returned afterwards.
            get { return _modbusDataStore ?? (_modbusDataStore = DataStoreFactory.CreateDefaultDataStore()); }
        }

        /// <summary>
        /// Maps the exact runtime type to a sort rank. Because GetType() is compared with ==, a
        /// subclass of a listed type does not match its base type's entry and falls through to 99
        /// unless it is listed itself.
        /// </summary>
        private uint GetEquipmentOrder()
        {
            Type t = GetType();
            if (t == typeof(Site))
                return 1;
            if (t == typeof(EnergySystem))
                return 2;
            if (t == typeof(LoggerSystem))
                return 3;
            if (t == typeof(EvseSystem))
                return 4;
            if (t == typeof(ConverterSystem))
                return 10;
            if (t == typeof(InverterSystem))
                return 11;
            if (t == typeof(DcSystem))
                return 12;
            if (t == typeof(DCSystemConverter))
                return 13;
            if (t == typeof(RemotePowerFeedingSystem))
                return 14;
            if (t == typeof(RemoteDcSystem))
                return 15;
            if (t == typeof(SolarPowerSystem))
                return 21;
            if (t == typeof(DieselBackupGeneratorSystem))
                return 22;
            if (t == typeof(WindPowerSystem))
                return 23;
            if (t == typeof(FuelCellSystem))
                return 24;
            if (t == typeof(AirConditioningSystem))
                return 25;
            if (t == typeof(AcUpSystem))
                return 26;
            if (t == typeof(AcDistributionPowerSystem))
                return 27;
            if (t == typeof(UpConverterSystem))
                return 31;
            if (t == typeof(RemoteSite))
                return 32;
            if (t == typeof(SensorsAndActuators))
                return 33;
            if (t == typeof(EvseEqu))
                return 37;
            if (t == typeof(BatteryString))
                return 41;
            if (t == typeof(Inverter))
                return 42;
            if (t == typeof(Rectifier))
                return 43;
            // Generic equipment takes its rank from StdInfo instead of a fixed number, so
            // different generic kinds can sort apart.
            if (t == typeof(EquipmentGeneric))
                return StdInfo.GetUniqueEquTypeId();
            // Any type not listed ends up here.
            return 99;
        }

        /// <summary>
        /// A custom id wins when set. Otherwise the id is ModbusFirstId + (Id - 1) while Id is
        /// within ModbusEquMax; for example, first id 10 and Id 3 give 12. With no mapping, 0 is
        /// returned. The byte cast keeps only the low 8 bits in C#'s default unchecked context, so
        /// the sum has to stay below 256 to come out unchanged.
        /// </summary>
        public byte ModbusId
        {
            get
            {
                if (_customModbusId != null && _customModbusId.Value != 0)
                    return (byte) _customModbusId.Value;
                //Otherwise use StdInfo
                if (StdInfo.ModbusFirstId > 0 && Id <= StdInfo.ModbusEquMax)
                    return (byte) (StdInfo.ModbusFirstId + (Id - 1));
                return 0;
            }
        }

        /// <summary>
        /// The rank is multiplied by 1000 and Id added, so a Rectifier (rank 43) with Id 7 sorts as
        /// 43007. Types stay grouped only while Id is below 1000.
        /// </summary>
        public uint IdForSorting
        {
            get { return GetEquipmentOrder()*1000 + Id; }
        }

        #endregion

        #region EquipmentCollection

        /// <summary>
        /// Child equipment. Some recursive walks iterate the ItemsCopyCached snapshot and others
        /// enumerate the live collection.
        /// </summary>
        public readonly DeviceCollection<Equipment> ListOfSubEquipment = new DeviceCollection<Equipment>();

        #endregion

        #region Equipment Config

        /// <summary>
        /// Cache for the EquipmentConfig property. DeleteRelatedEquipmentConfig drops it so the
        /// next read looks the config up again by absolute path.
        /// </summary>
        private EquipmentConfig _equipmentConfig;
        /// <summary>
        /// Copied from the parent in InitEquipment, so a whole subtree under a fake node is fake.
        /// Fake nodes never load configuration and are skipped by FindEquipmentInDeviceInventory.
        /// </summary>
        public bool IsFake;

        /// <summary>
        /// Only clears the cache; the site configuration entry itself is left in place.
        /// </summary>
        public void DeleteRelatedEquipmentConfig()
        {
            _equipmentConfig = null;
        }

        /// <summary>
        /// The lookup key is GetAbsolutePath(), so Id and parent must be final before the first
        /// read. A config fetched under an old path stays cached until DeleteRelatedEquipmentConfig
        /// is called.
        /// </summary>
        public EquipmentConfig EquipmentConfig
        {
            get
            {
                if (IsFake)
                {
                    // Every read for a fake node builds a new config, so nothing written into it,
                    // events included, is seen by the next read.
                    return new EquipmentConfig(CompasMonitoringGlobals, null, null, 0);
                }
                // The first successful lookup is cached; a null result from the site configuration
                // throws instead of being cached.
                if (_equipmentConfig == null)
                {
                    EquipmentConfig t =
                        CompasMonitoringGlobals.ConfigurationMgr.SiteConfig.GetOrCreateEquipmentConfig(GetAbsolutePath());
                    if (t != null)
                    {
                        _equipmentConfig = t;
                    }
                    else
                    {
                        throw (new Exception("Unable to create EquipmentConfig"));
                    }
                }
                return _equipmentConfig;
            }
        }

        #endregion

        #region Linkables

        /// <summary>
        /// The element links itself; this method only hands over the equipment.
        /// </summary>
        public void Add(ILinkableToEquipment elem)
        {
            elem.LinkWithEquipment(this);
        }

        private IdKeyedCollectionOfLinkableElements<ElementDescription> _tableDescription;

        public IdKeyedCollectionOfLinkableElements<ElementDescription> TableDescription
        {
            get { return _tableDescription; }
            private set { _tableDescription = value; }
        }

        private IdKeyedCollectionOfLinkableElements<ElementAlarm> _tableAlarm;

        public IdKeyedCollectionOfLinkableElements<ElementAlarm> TableAlarm
        {
            get { return _tableAlarm; }
            private set { _tableAlarm = value; }
        }

        private IdKeyedCollectionOfLinkableElements<ElementData> _tableData;

        public IdKeyedCollectionOfLinkableElements<ElementData> TableData
        {
            get { return _tableData; }
            private set { _tableData = value; }
        }

        /// <summary>
        /// Events are held by the EquipmentConfig rather than by the equipment, so each read goes
        /// through the config property and its lazy lookup.
        /// </summary>
        public IdKeyedCollectionOfElements<ElementEvent> TableEvent
        {
            get { return EquipmentConfig.TableEventBase; }
        }

        /// <summary>
        /// Delegates to the config's own descending query; max limits the number of events
        /// returned.
        /// </summary>
        public IdKeyedCollectionOfElements<ElementEvent> GetLastEvents(uint max)
        {
            return EquipmentConfig.GetLastEventsDesc(max);
        }

        private IdKeyedCollectionOfLinkableElements<ElementConfig> _tableConfig;

        public IdKeyedCollectionOfLinkableElements<ElementConfig> TableConfig
        {
            get { return _tableConfig; }
            private set { _tableConfig = value; }
        }


        private IdKeyedCollectionOfLinkableElements<ElementControl> _tableControl;

        public IdKeyedCollectionOfLinkableElements<ElementControl> TableControl
        {
            get { return _tableControl; }
            private set { _tableControl = value; }
        }


        /// <summary>
        /// Walks TableData by position and keeps elements that are enabled and have a data record
        /// attached; an empty table gives an empty list.
        /// </summary>
        public List<ElementData> GetAllElementDataWithRecords()
        {
            List<ElementData> ted = new List<ElementData>();
            for (int j = 0; j < TableData.Count; j++)
            {
                if (!TableData[j].Disabled)
                {
                    if (TableData[j].TheElementDataRecord != null)
                    {
                        ted.Add(TableData[j]);
                    }
                }
            }
            return ted;
        }

        #endregion

        #region Id conform to XML standard

        /// <summary>
        /// Path of the parent, such as "/site/1" for a direct child of site 1, or "" for the root.
        /// </summary>
        private string _parentPath;

        public string ParentPath
        {
            get { return _parentPath; }
            // Writing a new parent path also drops the cached absolute path, so GetAbsolutePath
            // rebuilds it with the current Id. RefreshIDs relies on this when Id changes.
            private set
            {
                _parentPath = value;
                _absolutePath = null;
            }
        }


        private string _parentXPath;

        private string ParentXPath
        {
            get { return _parentXPath; }
            set { _parentXPath = value; }
        }

        /// <summary>
        /// Same text as GetAbsolutePath but recomputed on every read instead of cached.
        /// </summary>
        public string FullPath
        {
            get { return ParentPath + GetRelPath(); }
        }

        #endregion

        #region Status and Alarm Management

        /// <summary>
        /// Stays Unknown until the first alarm evaluation sets Absent, Alarms or Normal.
        /// </summary>
        private Status _status = Status.Unknown;

        /// <summary>
        /// Highest severity of this node's active alarms, raised by children that are in Alarms
        /// status when IncludeSeverityOfChilds is set. It is republished after each alarm pass.
        /// </summary>
        public SeverityType MyAlarmSeverityType;
        public SeverityType MyAlarmSeverityTypeWithoutAcked;
        public int MyAlarmSeverityLevel;

        /// <summary>
        /// The setter acts only on a real change. Moving to Absent with AutoRemoveIfAbsent set
        /// marks the node for removal, but only while the XML inventory is not yet loaded.
        /// </summary>
        public Status Status
        {
            get { return _status; }
            set
            {
                if (value != _status)
                {
                    _status = value;
                    // MustBeRemoved cascades to all descendants and flags the parent, whose next
                    // RefreshSubElements does the actual removal.
                    if (_status == Status.Absent && AutoRemoveIfAbsent)
                    {
                        if (!CompasMonitoringGlobals.InventoryMgr.XmlInventoryLoaded)
                        {
                            MustBeRemoved = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only Absent maps to a distinct device status; Unknown, Normal and Alarms all report Ok.
        /// </summary>
        public DevStatus DevStatus
        {
            get
            {
                if (Status == Status.Absent)
                    return DevStatus.Absent;
                return DevStatus.Ok;
            }
        }

        private int _myAlarmMajorCriticalCount;

        public int MyAlarmMajorCriticalCount
        {
            get { return _myAlarmMajorCriticalCount; }
            private set { _myAlarmMajorCriticalCount = value; }
        }

        private int _myAlarmMinorCount;

        public int MyAlarmMinorCount
        {
            get { return _myAlarmMinorCount; }
            private set { _myAlarmMinorCount = value; }
        }

        private int _myAlarmWarningCount;

        public int MyAlarmWarningCount
        {
            get { return _myAlarmWarningCount; }
            private set { _myAlarmWarningCount = value; }
        }

        #endregion

        #region Inventory

        /// <summary>
        /// Set by InitTableAll after the proxy has refilled the tables.
        /// </summary>
        internal bool InitTablesDone;
        private bool _needRefreshSub;

        /// <summary>
        /// Setting true also raises a site-wide flag. StartRecursiveRefreshslow clears that flag
        /// after a full pass, and RecursiveRefreshSlow uses this node flag to run
        /// RefreshSubElements.
        /// </summary>
        public bool NeedRefreshSub
        {
            get { return _needRefreshSub; }
            set
            {
                // Only true is propagated; clearing this node does not clear the site-wide flag.
                if (value == true)
                {
                    CompasMonitoringGlobals.SiteMgr.SomeEquipmentMustBeRemovedBeforeAddingNew = true;
                }

                _needRefreshSub = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Default capacity of this node's event table. Config element 601 writes it within 10 to
        /// 4000.
        /// </summary>
        private uint _tableEventMaxLength = 100;

        /// <summary>
        /// Events whose severity ordinal is at or above this value are sent as traps, if traps are
        /// enabled. Config element 612 sets it on the site node.
        /// </summary>
        private SeverityType _minimalSeverityForTraps;
        /// <summary>
        /// Subclasses can clear this to stop traps from this node alone; events are still recorded
        /// and appended.
        /// </summary>
        protected bool EquipmentSendTraps = true;
        protected bool EquipmentPostXml = true;

        /// <summary>
        /// A Rectifier attached to a DC system reports the DC system's per-rectifier capacity
        /// instead of its own. The setter still writes the own field, which is not read while that
        /// link exists.
        /// </summary>
        public uint TableEventMaxLength
        {
            get
            {
                // The type test and the as-cast both guard the same case; a Rectifier without a DC
                // system falls back to the own field.
                if (this is Rectifier)
                {
                    Rectifier rect = this as Rectifier;
                    if (rect != null && rect.MyDcSystem != null)
                    {
                        return rect.MyDcSystem.TableEventMaxLengthByRectifier;
                    }
                }
                return _tableEventMaxLength;
            }
            set { _tableEventMaxLength = value; }
        }

        #endregion

        #region IDeviceImplementations

        /// <summary>
        /// Default answer for the device interface is false; subclasses may override.
        /// </summary>
        public virtual bool NotifyRemovalOfIDevice(IDevice devNew)
        {
            return false;
        }

        /// <summary>
        /// Returns the parent, or null for the root. The setter ignores any value.
        /// </summary>
        public Equipment EquipmentSimpleLink
        {
            get
            {
                if (ParentEquipment != null)
                {
                    return ParentEquipment;
                }
                return null;
            }
            set { }
        }

        public bool IsAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// Always false, so no two equipment instances compare equal through IDevice.
        /// </summary>
        public bool EqualTo(IDevice idev)
        {
            return false;
        }

        #endregion

        #region Entries

        // remove equipment if absent from inventory
        public bool AutoRemoveIfAbsent;

        /// <summary>
        /// One list reused for every read of Entries.
        /// </summary>
        private readonly CollectionIEntry<IEntryK> _entries = new CollectionIEntry<IEntryK>();

        /// <summary>
        /// Each read rebuilds the shared list, so an instance kept by one caller changes when
        /// anyone reads Entries again. It holds data, then description, then config elements;
        /// alarms, controls and events are not included.
        /// </summary>
        public CollectionIEntry<IEntryK> Entries
        {
            get
            {
                UpdateEntries();
                return _entries;
            }
        }

        /// <summary>
        /// Clears first, then refills. An exception is logged and rethrown, which can leave the
        /// list partly filled.
        /// </summary>
        private void UpdateEntries()
        {
            try
            {
                _entries.Clear();

                foreach (ElementData ed in TableData)
                {
                    _entries.Add(ed);
                }
                foreach (ElementDescription ed in TableDescription)
                {
                    _entries.Add(ed);
                }
                foreach (ElementConfig ed in TableConfig)
                {
                    _entries.Add(ed);
                }
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                throw;
            }
        }

        #endregion

        #region Static functions

        /// <summary>
        /// Depth in the tree: the root is 0 and each child is its parent + 1. It bounds
        /// GetRelayVectorRecursive, and ClearMyEventsAndChildEvents checks it for 0.
        /// </summary>
        public int MyLevel;

        /// <summary>
        /// When false, the next alarm pass and SetMustBeRemovedIfAbsentRecursive force Status to
        /// Absent.
        /// </summary>
        public bool Present = true;

        #endregion

        #region Private

        private uint _id;

        /// <summary>
        /// Entry d stands for user number d+1. By default all five users may read.
        /// </summary>
        private bool[] _allowedReadUsers = new bool[] { true, true, true, true, true };
        /// <summary>
        /// No user has write access until config element 522 is set, apart from the Admin level,
        /// which IsWriteAllowed lets through.
        /// </summary>
        private bool[] _allowedWriteUsers = new bool[5];
        /// <summary>
        /// When set, both access checks use the parent's answer instead of these arrays, so the
        /// node must have a parent.
        /// </summary>
        protected bool SeeParentForSecurity;

        #endregion

        #region Events

        /// <summary>
        /// Raised by OnSubEquipmentChange after the subclass hook.
        /// </summary>
        public readonly CountableEventHandler RaiseSubEquipmentChanged = new CountableEventHandler();

        #endregion

        #region Installer help

        /// <summary>
        /// The text "undefined" is the marker AddStandardEquipmentDescriptionReference uses to
        /// detect a reference that was never set.
        /// </summary>
        public EntStringCf CustomerDescription = new EntStringCf("undefined");
        public EntStringCf CustomerReference = new EntStringCf("undefined");

        #endregion

        #region Imp
        public ListOfIds DataRecordIdsToDisplayInDashboard = new ListOfIds();

        #region report

        /// <summary>
        /// Assigned in InitEquipment to the recorder's single collection, so every equipment shares
        /// the same instance.
        /// </summary>
        public CachedCollection<ElementDataRecord> TableDataRecords;

        #endregion

        #endregion

        #endregion

        #region Properties

        public void AddStandardEquipmentControl()
        {
            AddStandardEquipmentControl(500);
        }


        /// <summary>
        /// Creates six control elements at fixed offsets. With the default start of 500 their ids
        /// are 501, 502, 511, 512, 521 and 522.
        /// </summary>
        public void AddStandardEquipmentControl(uint startId)
        {
            // The written value is ignored: any write clears this node's events and then saves
            // synchronously.
            ElementControl(startId + 01, CStrGeneric.ClearMyEvents, CStrGeneric.Generic, CStrGeneric.Events,
                              delegate
                                  {
                                      ClearMyEvents(true);
                                      return SetValueCode.CommandExecuted;
                                  }, "By writing '1' to this control element, all the events of this equipment will be cleared.", null);
            ElementControl(startId + 02, CStrGeneric.ClearAllEvents, CStrGeneric.Generic, CStrGeneric.Events,
                              delegate
                                  {
                                      ClearMyEventsAndChildEvents();
                                      return SetValueCode.CommandExecuted;
                                  }, "By writing '1' to this control element, all the events of this equipment and all the events of all the sub-equipments will be cleared.", null);
            // The text written to the control becomes the event name.
            ElementControl(startId + 11, CStrGeneric.AddEvent, CStrGeneric.Generic, CStrGeneric.Events,
                              AddStandardEquipmentControlTestEvent, "This control element adds an event of severity none. The event name is the text written to this control element",
                              CStrGeneric.TestEvent);
            ElementControl(startId + 12, CStrGeneric.AddMajorEvent, CStrGeneric.Generic, CStrGeneric.Events,
                              AddStandardEquipmentTestMajorEvent, "This control element adds an event of severity major. The event name is the text written to this control element",
                              CStrGeneric.TestMajorEvent);

            // Covers only this node; the +22 variant also walks the children.
            ElementControl(startId + 21, CStrGeneric.ResetDefaultNameGroupsSubgroups, CStrGeneric.Generic, CStrGeneric.Renaming,
                              delegate
                                  {
                                      ResetDefaultNamesGroupsSubgroups();
                                      return SetValueCode.CommandExecuted;
                                  }, "This control element resets all the element Names, Groups and Subgroups to default values for this equipment", null);
            ElementControl(startId + 22, CStrGeneric.ResetDefaultNameGroupsSubgroupsRecursive, CStrGeneric.Generic, CStrGeneric.Renaming,
                              delegate
                                  {
                                      ResetDefaultNamesGroupsSubgroupsRecursive();
                                      return SetValueCode.CommandExecuted;
                                  }, "This control element resets all the element Names, Groups and Subgroups to default values for this equipment and all sub equipments", null);
        }

        /// <summary>
        /// Builds the element and links it to this equipment straight away; the caller does not
        /// need to add it anywhere.
        /// </summary>
        public ElementControl ElementControl(uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup,
                                             ElementControl.ControlFunction afunction, string ahelp, IEntry myGetArg)
        {
            ElementControl ec = new ElementControl(anid, aName, agroup, asubgroup, afunction, ahelp, myGetArg);
            ec.LinkWithEquipment(this);
            return ec;
        }


        /// <summary>
        /// Resets the five element tables. Events keep their names.
        /// </summary>
        private void ResetDefaultNamesGroupsSubgroups()
        {
            foreach (ElementDescription elem in TableDescription)
            {
                elem.ResetDefaultNameGroupSubGroup();
            }
            foreach (ElementAlarm elem in TableAlarm)
            {
                elem.ResetDefaultNameGroupSubgroup();
            }
            foreach (ElementData elem in TableData)
            {
                elem.ResetDefaultNameGroupSubGroup();
            }
            foreach (ElementConfig elem in TableConfig)
            {
                elem.ResetDefaultNameGroupSubGroup();
            }
            foreach (ElementControl elem in TableControl)
            {
                elem.ResetDefaultNameGroupSubGroup();
            }
        }

        /// <summary>
        /// Children are walked from the ItemsCopyCached snapshot, so a change to the list during
        /// the reset does not break the iteration.
        /// </summary>
        private void ResetDefaultNamesGroupsSubgroupsRecursive()
        {
            ResetDefaultNamesGroupsSubgroups();
            Equipment[] equ = ListOfSubEquipment.ItemsCopyCached;
            foreach (Equipment eq in equ)
            {
                eq.ResetDefaultNamesGroupsSubgroupsRecursive();
            }
        }

        /// <summary>
        /// Does nothing if the equipment is not a direct child. Otherwise it detaches the child,
        /// tells the inventory, flags a refresh, runs change handlers and asks the IO manager to
        /// clean up, in that order.
        /// </summary>
        public void RemoveSubEquipment(Equipment theEqu)
        {
            if (ListOfSubEquipment.Contains(theEqu))
            {
                ListOfSubEquipment.Remove(theEqu);
                CompasMonitoringGlobals.InventoryMgr.NotifyInventoryOfEquipmentRemoval(theEqu);
                NeedRefreshSub = true;
                OnSubEquipmentChange();
                CompasMonitoringGlobals.IoMgr.CleanIos();
            }
        }

        /// <summary>
        /// Override point run before the RaiseSubEquipmentChanged subscribers.
        /// </summary>
        protected virtual void ExecuteOnSubEquipmentListChanged()
        {
        }

        /// <summary>
        /// The subclass hook runs first, so subscribers see any state it updates.
        /// </summary>
        public void OnSubEquipmentChange()
        {
            ExecuteOnSubEquipmentListChanged();
            RaiseSubEquipmentChanged.Raise();
        }

        //remove equipment if absent from inventory
        private bool _mustBeRemoved = false;

        /// <summary>
        /// Setting either value flags the parent for a refresh. Setting true also cascades to every
        /// descendant. The node stays in the tree until its parent runs CheckSubEquipmentToRemove.
        /// </summary>
        public bool MustBeRemoved
        {
            get { return _mustBeRemoved; }
            private set
            {
                _mustBeRemoved = value;
                // The parent's NeedRefreshSub also raises the site-wide flag.
                if (ParentEquipment != null)
                {
                    ParentEquipment.NeedRefreshSub = true;
                }
                // Children are marked directly, without the status check, so a present child of a
                // removed node goes too.
                if (value)
                {
                    RemoveEquipmentFromLinks();
                    foreach (Equipment equipment in ListOfSubEquipment)
                    {
                        equipment.MustBeRemoved = true;
                    }
                }
            }
        }


        /// <summary>
        /// Marked children are collected first and removed afterwards, because removing while
        /// enumerating ListOfSubEquipment would change the collection under the loop.
        /// </summary>
        private void CheckSubEquipmentToRemove()
        {
            List<Equipment> equipmentsToBeRemoved = new List<Equipment>();
            foreach (Equipment eq in ListOfSubEquipment)
            {
                if (eq.MustBeRemoved)
                {
                    equipmentsToBeRemoved.Add(eq);
                }
            }
            //remove different equipment types if necessary
            lock (CompasMonitoringGlobals.EquCanBeDeleted)
            {
                // Runs under the shared EquCanBeDeleted lock, the same one
                // ReduceEventListToMinAndAddToListToAppendRecursive takes, so removals and event
                // reduction do not interleave. C# locks are reentrant, so a nested take by the
                // same thread does not block.
                for (int i = 0; i < equipmentsToBeRemoved.Count; i++)
                {
                    NeedRefreshSub = true;
                    RemoveSubEquipment(equipmentsToBeRemoved[i]);
                }
            }
        }

        /// <summary>
        /// Depth-first, children before the node itself. Not Present forces Absent, and any node
        /// that is Absent ends up marked for removal, which also marks its whole subtree.
        /// </summary>
        public void SetMustBeRemovedIfAbsentRecursive()
        {
            foreach (Equipment e in ListOfSubEquipment)
            {
                e.SetMustBeRemovedIfAbsentRecursive();
            }

            // Going through the Status setter may already mark the node when AutoRemoveIfAbsent
            // applies; the next check marks it anyway.
            if (!Present && Status != Status.Absent)
            {
                Status = Status.Absent;
            }
            if (Status == Status.Absent)
            {
                MustBeRemoved = true;
            }
        }

        public void ForceRemoval()
        {
            MustBeRemoved = true;
        }

        #endregion

        /// <summary>
        /// Changing the id recomputes the parent paths of this node and its whole subtree.
        /// InitEquipment sets Id before ParentEquipment, so that first call treats the node as a
        /// root, and InitEquipment assigns the real paths itself afterwards.
        /// </summary>
        public uint Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RefreshIDs();
            }
        }

        /// <summary>
        /// Updates only ParentPath and ParentXPath. Because the ParentPath setter drops the cached
        /// absolute path, this node's own path picks up the new Id, and each child then rebuilds
        /// its parent path from it.
        /// </summary>
        private void RefreshIDs()
        {
            ParentPath = ParentEquipment == null ? String.Empty : ParentEquipment.GetAbsolutePath();
            ParentXPath = ParentEquipment == null ? String.Empty : ParentEquipment.GetAboluteXPath();
            try
            {
                // An exception from a child is logged and ends the loop, so later children keep
                // their old paths.
                foreach (Equipment e in ListOfSubEquipment)
                {
                    e.RefreshIDs();
                }
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
            }
        }

        /// <summary>
        /// Adds a severity None event sourced from the controller, named by the written text.
        /// </summary>
        private SetValueCode AddStandardEquipmentControlTestEvent(string value)
        {
            AddEvent(ElementEvent.NewInformation(InternalStr.New(value), CStrGeneric.Controller, null,
                                                 SeverityType.None));
            return SetValueCode.CommandExecuted;
        }

        private SetValueCode AddStandardEquipmentTestMajorEvent(string value)
        {
            AddEvent(ElementEvent.NewInformation(InternalStr.New(value), CStrGeneric.Controller, null,
                                                 SeverityType.Major));
            return SetValueCode.CommandExecuted;
        }

        public void AddStandardEquipmentDescriptionReference(uint descriptionId, uint referenceId, string defReference)
        {
            AddStandardEquipmentDescriptionReference(descriptionId, referenceId, defReference, 0);
        }

        private ElementDescription _edCustRef;
        private ElementDescription _edCustDesc;

        /// <summary>
        /// An id of 0 skips that element. The reference element gets the default text only when the
        /// stored reference is still "undefined" and the default is non-empty; "R1" would replace
        /// "undefined", while any other stored text is kept.
        /// </summary>
        public void AddStandardEquipmentDescriptionReference(uint descriptionId, uint referenceId, string defReference,
                                                             uint customModbusId)
        {
            if (descriptionId != 0)
            {
                _edCustDesc = new ElementDescription(this, descriptionId, CStrGeneric.Description,
                                                     CStrGeneric.Description, CStrGeneric.CustomDescription,
                                                     CustomerDescription, "A free text zone to write a system description") { InDashboardDefault = true };
            }
            if (referenceId != 0)
            {
                _edCustRef = new ElementDescription(this, referenceId, CStrGeneric.Reference, CStrGeneric.Description,
                                                     CStrGeneric.CustomDescription, CustomerReference,
                                                    "A free text zone to write the customer reference of the system") { InDashboardDefault = true };
                // Values loaded from configuration are assumed to arrive before this point, so a
                // stored reference is not overwritten by the default.
                if (CustomerReference.Value=="undefined")
                {
                    if (defReference!="")
                    {
                        CustomerReference.Value = defReference;
                    }
                }
            }
        }

        /// <summary>
        /// Registers the common config elements. Ids 521 and 522 appear only with per-equipment
        /// authentication and without the licence option. Id 601 always appears. Ids 611, 612 and
        /// 651 to 663 appear only on the node whose tag is "site". The PLC elements come last.
        /// </summary>
        public void AddStandardEquipmentConfig()
        {
            // Both conditions are checked here, once, when the elements are created; later licence
            // changes do not add or remove them.
            if (AuthenticationMgr.WithAuthCustomPerEqu && !CompasMonitoringGlobals.MyLicense.HasOption(LicInfo.Syneno))
            {
                ElementConfig ecAllowedRead = new ElementConfig(this, 521, CStrGeneric.ReadAccessUserNumbers,
                                                                CStrGeneric.Generic,
                                                                CStrGeneric.AllowedUsers, Unit.None,
                                                                delegate { return GetNumbers(_allowedReadUsers); },
                                                                delegate(string value)
                                                                    {
                                                                        SetNumbers(value, ref _allowedReadUsers);
                                                                        return SetValueCode.Ok;
                                                                    },
                                                                "The list of the user numbers which have read access to this equipment. The user numbers are coma separated. The accepted user id are 1,2,3,4 and 5. Ex: 1,3,4",
                                                                "(" + GetNumbers(_allowedReadUsers) + ")");
                ElementConfig ecAllowedWrite = new ElementConfig(this, 522, CStrGeneric.WriteAccessUserNumbers,
                                                                 CStrGeneric.Generic,
                                                                 CStrGeneric.AllowedUsers, Unit.None,
                                                                 delegate { return GetNumbers(_allowedWriteUsers); },
                                                                 delegate(string value)
                                                                     {
                                                                         SetNumbers(value, ref _allowedWriteUsers);
                                                                         return SetValueCode.Ok;
                                                                     },
                                                                 "The list of the user numbers which have write access to this equipment. This means that these users can modify the configuration element, the alarm settings and use the control elements. The user numbers are coma separated.  The accepted user ids are 1,2,3,4 and 5. Ex: 1,3,4",
                                                                 "(" + GetNumbers(_allowedWriteUsers) + ")");
            }

            // The getter formats with the shared culture and always reads TableEventMaxLength,
            // which gives a linked Rectifier's DC-system value.
            ElementConfig ecTableLength = new ElementConfig(this, 601, CStrGeneric.EventTableLength,
                                                            CStrGeneric.Generic,
                                                            CStrGeneric.Events, Unit.None, delegate
                                                                                               {
                                                                                                   return
                                                                                                       TableEventMaxLength.
                                                                                                           ToString(StringMgr.TheCultureInfo);
                                                                                               },
                                                            delegate(string value)
                                                                {
                                                                    // The value is bounded to 10 to 4000 by the parse
                                                                    // helper.
                                                                    TryParseAndWriteUInt(value, ref _tableEventMaxLength,
                                                                                         10, 4000);
                                                                    // Trimming right away shrinks the event table to a
                                                                    // newly reduced length without waiting for the next
                                                                    // event.
                                                                    CleanEvents();
                                                                    return SetValueCode.Ok;
                                                                }, "The maximum length of the table. The value must be comprised between 10 and 4000",
                                                            Range(10, 4000, TableEventMaxLength));

            // SNMP traps
            if (StdInfo.TagName == "site")
            {
                // Trap targets are kept in TrapTargetIPs. Descendants that keep "inherit" resolve
                // to this value through TrapTargetIPsMod.
                ElementConfig ecTargetSnmpTraps = new ElementConfig(this, 611, CStrGeneric.TrapTargetsIp,
                                                                    CStrSite.SNMPAgent,
                                                                    CStrGeneric.Global, Unit.None, delegate { return TrapTargetIPs; },
                                                                    delegate(string value)
                                                                        {
                                                                            // Each comma-separated part must pass CheckIp; one
                                                                            // failing part rejects the whole value.
                                                                            string[] ipAddr = value.Split(new[] {','});

                                                                            bool goodIP = true;

                                                                            // "inherit" skips the IP check, since it is a
                                                                            // keyword and not an address list.
                                                                            if (value != "inherit")
                                                                            {
                                                                                for (int i = 0; i < ipAddr.Length; i++)
                                                                                {
                                                                                    if (!CheckIp(ipAddr[i]))
                                                                                    {
                                                                                        goodIP = false;
                                                                                    }
                                                                                }
                                                                            }

                                                                            if (goodIP || value == "inherit")
                                                                            {
                                                                                TrapTargetIPs = value;
                                                                                return (SetValueCode.Ok);
                                                                            }
                                                                            // On rejection the stored targets stay as they were.
                                                                            return (SetValueCode.BadArgument);
                                                                        }, "One or multiple target IP to send traps, coma separated. Ex: 203.0.113.1, 203.0.113.45",
                                                                    "192.168.45.1");

                ElementConfig ecMinumalSeverity = new ElementConfig(this, 612, CStrGeneric.MinimalEventSeverityForSending,
                                                                    CStrSite.SNMPAgent,
                                                                    CStrGeneric.Traps, Unit.None,
                                                                    delegate
                                                                        {
                                                                            return
                                                                                SeverityTypeToString(_minimalSeverityForTraps).
                                                                                    Str;
                                                                        },
                                                                    delegate(string value)
                                                                        {
                                                                            // The parsed severity is stored as is; its ordinal
                                                                            // is compared with each event's in AddEvent.
                                                                            _minimalSeverityForTraps =
                                                                              ParseSeverityType(value);

                                                                            return (SetValueCode.Ok);
                                                                        }, "This is the minimal severity of the event to send a SNMP trap", "(" + SeverityTypeToString(_minimalSeverityForTraps) + ")");
                // Lets the user interface offer the severity names as a fixed choice list.
                ecMinumalSeverity.GetArrayOfChoices = ArraysOfChoices.Severity;

            }

            // XML event posting
            if (StdInfo.TagName == "site")
            {
                // These six settings are stored on the shared XmlEventPoster, not on the
                // equipment, so they act globally even though they are shown under the site node.
                new ElementConfig(this, 651, CStrGeneric.PrimaryPostUrl, CStrSite.Xml, CStrSite.EventPosting, Unit.None,
                                  delegate { return CompasMonitoringGlobals.XmlEventPoster.PostTargetUrlPrimary; },
                                  delegate(string value)
                                      {
                                          // Input is trimmed. It is accepted if it is an absolute,
                                          // well-formed URI, empty, or "inherit"; the empty check
                                          // is needed because an empty string is not a well-formed
                                          // absolute URI.
                                          value = value.Trim();

                                          if (Uri.IsWellFormedUriString(value, UriKind.Absolute) || String.IsNullOrEmpty(value) || value == "inherit")
                                          {
                                              CompasMonitoringGlobals.XmlEventPoster.PostTargetUrlPrimary = value;
                                          }
                                          // The result is Ok whether or not the value was
                                          // accepted; a rejected URL leaves the stored one
                                          // unchanged.
                                          return (SetValueCode.Ok);
                                      }, "This is the first URL at which the events related to this equipment must be posted. The XML ETSI standard is used in the posted data content.", "");

                new ElementConfig(this, 652, CStrGeneric.PrimaryPostLogin, CStrSite.Xml, CStrSite.EventPosting,
                                  Unit.None, delegate { return CompasMonitoringGlobals.XmlEventPoster.PostLogOnPrimary; },
                                  delegate(string value)
                                      {
                                          CompasMonitoringGlobals.XmlEventPoster.PostLogOnPrimary = value;
                                          return (SetValueCode.Ok);
                                      }, "The login which must be used when posting events to the primary server", "");

                new ElementConfig(this, 653, CStrGeneric.PrimaryPostPassword, CStrSite.Xml, CStrSite.EventPosting,
                                  Unit.None,
                                  delegate { return CompasMonitoringGlobals.XmlEventPoster.PostPasswordPrimary; },
                                  delegate(string value)
                                      {
                                          CompasMonitoringGlobals.XmlEventPoster.PostPasswordPrimary = value;
                                          return (SetValueCode.Ok);
                                      }, "The password which must be used when posting events to the primary server", "");

                new ElementConfig(this, 661, CStrGeneric.SecondaryPostUrl, CStrSite.Xml, CStrSite.EventPosting, Unit.None,
                                  delegate { return CompasMonitoringGlobals.XmlEventPoster.PostTargetUrlSecondary; },
                                  delegate(string value)
                                      {
                                          value = value.Trim();

                                          if (Uri.IsWellFormedUriString(value, UriKind.Absolute) || String.IsNullOrEmpty(value) || value == "inherit")
                                          {
                                              CompasMonitoringGlobals.XmlEventPoster.PostTargetUrlSecondary = value;
                                          }
                                          return (SetValueCode.Ok);
                                      }, "This is the second URL at which the events related to this equipment must be posted. The XML ETSI standard is used in the posted data content. This allows having redundancy with the management server.", "");

                new ElementConfig(this, 662, CStrGeneric.SecondaryPostLogin, CStrSite.Xml, CStrSite.EventPosting,
                                  Unit.None, delegate { return CompasMonitoringGlobals.XmlEventPoster.PostLogOnSecondary; },
                                  delegate(string value)
                                      {
                                          CompasMonitoringGlobals.XmlEventPoster.PostLogOnSecondary = value;
                                          return (SetValueCode.Ok);
                                      }, "The login which must be used when posting events to the secondary server", "");

                new ElementConfig(this, 663, CStrGeneric.SecondaryPostPassword, CStrSite.Xml, CStrSite.EventPosting,
                                  Unit.None,
                                  delegate { return CompasMonitoringGlobals.XmlEventPoster.PostPasswordSecondary; },
                                  delegate(string value)
                                      {
                                          CompasMonitoringGlobals.
                                              XmlEventPoster.PostPasswordSecondary = value;
                                          return (SetValueCode.Ok);
                                      }, "The password which must be used when posting events to the secondary server", "");
            }
            AddStandardEquipmentConfigPlcOnly();
        }

        /// <summary>
        /// Also called alone by equipment that wants only the PLC elements.
        /// </summary>
        public void AddStandardEquipmentConfigPlcOnly()
        {
            // PlcInfo is reused when one already exists, so calling this twice keeps the same PLC
            // entries.
            if (PlcInfo == null)
            {
                PlcInfo = new EquPlcInfo(this);
            }
            ElementConfig ecPlcDataNum = new ElementConfig(this, 901, CStrGeneric.NumberOfCustomData, CStrGeneric.Plc,
                                                           CStrGeneric.Global, Unit.None, PlcInfo.EntPlcDataNum,
                                                           "The number of PLC data. Every equipment can manage up to 30 user programmable data. Data elements are automatically added in the data table. Configuration parameters are added to set the PLC Data Name and the PLC Data Mathematical calculation. In order to use these functionalities, you need a license with the 'PLC' module",
                                                           LicInfo.Plc);
            // Marks that changing the count affects other elements, since data and alarm elements
            // are added for each PLC entry.
            ecPlcDataNum.ImpactOtherElements = true;
            ElementConfig ecPlcAlarmNum = new ElementConfig(this, 902, CStrGeneric.NumberOfCustomAlarm, CStrGeneric.Plc,
                                                            CStrGeneric.Global, Unit.None, PlcInfo.EntPlcAlarmNum,
                                                            "The number of PLC alarm. Every equipment can manage up to 30 user programmable alarms. Alarm elements are automatically added in the alarm table. The alarm parameters are added to set the PLC Alarm Name and the PLC Alarm Boolean condition. In order to use these functionalities, you need a licence with the 'PLC' module",
                                                            LicInfo.Plc);
            ecPlcAlarmNum.ImpactOtherElements = true;
        }

        /// <summary>
        /// Lists 1-based positions of true entries, comma separated. For example, true, false,
        /// true, true, false gives "1,3,4"; all false gives "".
        /// </summary>
        private static String GetNumbers(bool[] thebools)
        {
            string res = "";
            bool first = true;
            for (int d = 0; d < thebools.Length; d++)
            {
                if (thebools[d])
                {
                    if (!first) res = res + ",";
                    res += (d + 1).ToString(StringMgr.TheCultureInfo);
                    first = false;
                }
            }
            return res;
        }

        /// <summary>
        /// Replaces the whole set: null or empty input leaves the array untouched, otherwise every
        /// entry is cleared and each valid number is set again.
        /// </summary>
        private void SetNumbers(string value, ref bool[] thebools)
        {
            // An empty string therefore cannot clear the list; a value with no valid number, such
            // as "0", does.
            if (String.IsNullOrEmpty(value)) return;
            string[] anArray;
            anArray = value.Split(new[] { ',' });
            for (int d = 0; d < thebools.Length; d++)
            {
                thebools[d] = false;
            }
            // Example: "1, 3,9" sets entries 0 and 2; 9 is out of range and ignored. Int32.Parse's
            // default integer style accepts the surrounding spaces.
            for (int d = 0; d < anArray.Length; d++)
            {
                int theV = -1;
                try
                {
                    // theV stays -1 when parsing fails, and the range check below then ignores
                    // that token.
                    theV = Int32.Parse(anArray[d], StringMgr.TheNumberFormat);
                }
                catch (Exception ex)
                {
                    CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                }
                // Bounds come from the array length, so only 1 to 5 are accepted for these
                // five-entry arrays.
                if ((theV >= 1) && (theV <= thebools.Length))
                {
                    thebools[theV - 1] = true;
                }
            }
        }

        /// <summary>
        /// Numbers a new event one past the Id of the entry at the table's last position, or 1 for
        /// an empty table. If that entry has Id 41, the new event gets 42; after a clear, numbering
        /// restarts at 1.
        /// </summary>
        private uint GetUniqueEventId()
        {
            if (TableEvent.Count == 0)
            {
                return 1;
            }
            return TableEvent[TableEvent.Count - 1].Id + 1;
        }

        #region Standard event generation

        /// <summary>
        /// Public entry point for events with no linked elements.
        /// </summary>
        public void AddEvent(ElementEvent newEvent)
        {
            AddEvent(newEvent, null);
        }

        /// <summary>
        /// Inside the lock it assigns an Id, rejects duplicates, assigns a startup-unique id,
        /// appends and trims. Outside the lock it decides about traps, mail and posting flags, and
        /// queues the event for the XML generator.
        /// </summary>
        private void AddEvent(ElementEvent newEvent, ReadOnlyCollection<ElementNameGroupSubgroup> linkedElements)
        {
            // Locks the event table itself, the same object CleanEvents and
            // ReduceEventListToMinAndAddToListToAppendRecursive lock, so numbering and appending
            // are not interleaved with trimming.
            lock (TableEvent)
            {
                // Events that arrive with a non-zero Id keep it.
                if (newEvent.Id == 0)
                {
                    newEvent.Id = GetUniqueEventId();
                }

                // A duplicate Id leaves silently: no trap, no mail flag, no posting flag and no
                // XML append happen for it.
                if (TableEvent.Contains(newEvent.Id))
                {
                    return;
                }
                // The startup-unique id comes from the global counter and is what
                // GetLastEventsSortedDesc filters and orders by.
                if (newEvent.UniqueIdSinceStartup == 0)
                {
                    newEvent.UniqueIdSinceStartup = CompasMonitoringGlobals.GetUniqueEventId();
                }

                TableEvent.Add(newEvent);

                // Trimming right after the append keeps the table within TableEventMaxLength.
                CleanEvents();
            }

            // Severities are compared by enum ordinal, so an event with the same ordinal as the
            // minimum is sent.
            if (((int)newEvent.TheEventSeverityType >= (int)_minimalSeverityForTraps) && EquipmentSendTraps)
            {
                EquipmentSnmp.SendEventTrap(this, newEvent, linkedElements);
            }

            if (EquipmentPostXml)
            {
                // Only raises the mail flag and never clears it; it stays raised until cleared
                // elsewhere.
                if (!CompasMonitoringGlobals.MailMgr.NeedToSendMail
                    && ((int)newEvent.TheEventSeverityType >= (int)CompasMonitoringGlobals.MailMgr.MinimalSeverityForMail))
                {
                    CompasMonitoringGlobals.MailMgr.NeedToSendMail = true;
                }
            }

            // Each posting and MQTT target gets its own flag, so each channel can track its
            // backlog on its own.
            if (EquipmentPostXml)
            {
                NewEventsToPostToPrimary = true;
                NewEventsToPostToSecondary = true;
                NewEventsToSendByMqtt1 = true;
                NewEventsToSendByMqtt2 = true;
            }

            // The XML append happens even when EquipmentPostXml is false.
            CompasMonitoringGlobals.XmlGenerator.AddEventToAppend(new EventToAppend(GetAbsolutePath(), newEvent));
        }

        /// <summary>
        /// Depth-first search that stops at the first node with the flag set. A node with
        /// EquipmentPostXml cleared never counts, but its children are still searched. The three
        /// siblings below do the same for the other channels.
        /// </summary>
        public bool HasNewEventToPostToPrimaryRecursive()
        {
            if (NewEventsToPostToPrimary && EquipmentPostXml)
            {
                return true;
            }
            foreach (Equipment equ in ListOfSubEquipment)
            {
                if (equ.HasNewEventToPostToPrimaryRecursive())
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasNewEventToPostToSecondaryRecursive()
        {
            if (NewEventsToPostToSecondary && EquipmentPostXml)
            {
                return true;
            }
            foreach (Equipment equ in ListOfSubEquipment)
            {
                if (equ.HasNewEventToPostToSecondaryRecursive())
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasNewEventToPostToMqtt1Recursive()
        {
            if (NewEventsToSendByMqtt1 && EquipmentPostXml)
            {
                return true;
            }
            foreach (Equipment equ in ListOfSubEquipment)
            {
                if (equ.HasNewEventToPostToMqtt1Recursive())
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasNewEventToPostToMqtt2Recursive()
        {
            if (NewEventsToSendByMqtt2 && EquipmentPostXml)
            {
                return true;
            }
            foreach (Equipment equ in ListOfSubEquipment)
            {
                if (equ.HasNewEventToPostToMqtt2Recursive())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raised by AddEvent and InitTableAll and cleared by ClearMyEvents.
        /// </summary>
        public bool NewEventsToPostToPrimary;
        public bool NewEventsToPostToSecondary;
        public bool NewEventsToSendByMail = false;
        public bool NewEventsToSendByMqtt1 = false;
        public bool NewEventsToSendByMqtt2 = false;
        /// <summary>
        /// Counts events dropped since the last reduction: trimmed ones one by one, cleared ones in
        /// bulk. ReduceEventListToMinAndAddToListToAppendRecursive resets it.
        /// </summary>
        public int RemovedEventsForFlashWrite;

        /// <summary>
        /// Adds up over the subtree the configured capacities, the current event counts and the
        /// removed counts. Two nodes with capacities 100 and 50 holding 30 and 10 events add 150 to
        /// mintotal and 40 to sizetotal.
        /// </summary>
        public void CountEquipmentEventsRecursive(ref int mintotal, ref int sizetotal, ref int removedTotal)
        {
            Equipment[] equipments = ListOfSubEquipment.ItemsCopyCached;
            foreach (Equipment equ in equipments)
            {
                equ.CountEquipmentEventsRecursive(ref mintotal, ref sizetotal, ref removedTotal);
            }
            mintotal += (int)TableEventMaxLength;
            sizetotal += TableEvent.Count;
            removedTotal += RemovedEventsForFlashWrite;
        }

        /// <summary>
        /// Drops entries from index 0, the front of the table, until Count is at most the capacity.
        /// 105 events with a capacity of 100 lose five entries and add 5 to
        /// RemovedEventsForFlashWrite.
        /// </summary>
        public void CleanEvents()
        {
            lock (TableEvent)
            {
                // The capacity is read once, so a concurrent change does not alter the bound
                // during this trim.
                uint maxLength = TableEventMaxLength;

                while (TableEvent.Count > maxLength)
                {
                    TableEvent.RemoveAt(0);
                    RemovedEventsForFlashWrite++;
                }
            }
        }

        /// <summary>
        /// Children are handled first, then this node is trimmed and every remaining event is
        /// queued again for the XML generator, after which the removed count starts over from zero.
        /// </summary>
        public void ReduceEventListToMinAndAddToListToAppendRecursive()
        {
            // The outer lock holds off sub-equipment removal for the whole subtree; the recursive
            // calls take it again on the same thread, which a reentrant lock allows.
            lock (CompasMonitoringGlobals.EquCanBeDeleted)
            {
                foreach (Equipment equ in ListOfSubEquipment)
                {
                    equ.ReduceEventListToMinAndAddToListToAppendRecursive();
                }

                CleanEvents();
                lock (TableEvent)
                {
                    foreach (ElementEvent element in TableEvent)
                    {
                        CompasMonitoringGlobals.XmlGenerator.AddEventToAppend(new EventToAppend(GetAbsolutePath(), element));
                    }
                    RemovedEventsForFlashWrite = 0;
                }
            }
        }

        #endregion

        #region Equipment configuration

        /// <summary>
        /// Looks only at direct children and matches both tag and id.
        /// </summary>
        public bool ListOfSubEquipmentContains(string tag, uint id)
        {
            foreach (Equipment equipment in ListOfSubEquipment)
            {
                if (equipment.StdInfo.TagName == tag && equipment.Id == id)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region IDevice

        public DeviceInfo Info { get; private set; }



        #endregion

        #region Constructors

        /// <summary>
        /// The order matters. Globals come first, because the Id setter logs through them. Id is
        /// set while the parent is still null. The DeviceInfo is built before the duplicate check.
        /// If an equipment with the same parent, tag and id is already registered, the method
        /// returns early, leaving the element tables null and this instance unregistered.
        /// </summary>
        void InitEquipment(CompasGlobals compasMonitoringGlobals, Equipment myParent, EquStdInfo equInfo, uint anid,
                           uint equUid)
        {
            CompasMonitoringGlobals = compasMonitoringGlobals;
            Id = anid;
            ParentEquipment = myParent;
            StdInfo = equInfo;
            // Counts one more user of the shared display name.
            StdInfo.DisplayName.IncrementUsageCounter();
            Info = new DeviceInfoEquipment
                       {
                           Tag = equInfo.TagName,
                           Id = Id
                       };
            // The child records its parent's inventory index and inherits the fake flag.
            if (myParent != null)
            {
                (Info as DeviceInfoEquipment).ParentIndex = myParent.Info.Index;
                IsFake = myParent.IsFake;
            }
            Info.Index = equUid;
            // The requested index, 0 from CreateOrGetEqu or a kept index from the replacement
            // paths, goes to the inventory manager for assignment.
            CompasMonitoringGlobals.InventoryMgr.AssignDeviceIndex(Info);

            // The early return is why other methods check the tables for null before using them.
            if (compasMonitoringGlobals.SiteMgr.GetEquipmentByIndex(myParent, equInfo.TagName, anid) != null)
            {
                return;
            }

            // Tables are created only for an instance that will be registered.
            TableDescription = new IdKeyedCollectionOfLinkableElements<ElementDescription>();
            TableAlarm = new IdKeyedCollectionOfLinkableElements<ElementAlarm>();
            TableData = new IdKeyedCollectionOfLinkableElements<ElementData>();
            TableConfig = new IdKeyedCollectionOfLinkableElements<ElementConfig>();
            TableControl = new IdKeyedCollectionOfLinkableElements<ElementControl>();

            if (ParentEquipment == null)
            {
                MyLevel = 0;
                ParentPath = "";
                ParentXPath = "";
                SnmpRelOid = "";
            }
            else
            {
                MyLevel = ParentEquipment.MyLevel + 1;
                ParentPath = ParentEquipment.GetAbsolutePath();
                ParentXPath = ParentEquipment.GetAboluteXPath();
                // Example: parent OID "3.2.", SNMPRelOid 5 and Id 1 give "3.2.5.1.". The shared
                // culture keeps digit formatting fixed.
                SnmpRelOid = ParentEquipment.SnmpRelOid + Convert.ToString(StdInfo.SNMPRelOid, StringMgr.TheCultureInfo) +
                             "." + Convert.ToString(Id, StringMgr.TheCultureInfo) + ".";
            }
            // Every equipment points at the recorder's single collection.
            TableDataRecords = CompasMonitoringGlobals.DataRecorder.ElementDataRecords;
            // Registration comes last, after paths and tables are in place.
            CompasMonitoringGlobals.SiteMgr.AddOrReplaceWithRealEquipment(this);
        }

        /// <summary>
        /// Adding runs RefreshSubElements, which also purges children already marked for removal
        /// and clears NeedRefreshSub, before the change notification.
        /// </summary>
        public void AddSubEquipment(Equipment subequ)
        {
            ListOfSubEquipment.Add(subequ);
            RefreshSubElements(false);
            OnSubEquipmentChange();
        }

        /// <summary>
        /// Takes the globals from the parent, so the parent must not be null here; roots use the
        /// other constructor.
        /// </summary>
        protected Equipment(Equipment myParent, EquStdInfo equInfo, uint anid, uint equUid)
        {
            InitEquipment(myParent.CompasMonitoringGlobals, myParent, equInfo, anid, equUid);
        }

        protected Equipment(CompasGlobals compasMonitoringGlobals, Equipment myParent, EquStdInfo equInfo, uint anid,
                            uint equUid)
        {
            InitEquipment(compasMonitoringGlobals, myParent, equInfo, anid, equUid);
        }

        /// <summary>
        /// Returns the registered equipment for this parent, tag and id if one exists, otherwise
        /// builds a typed one with index 0. The lookup goes through the parent's globals, so parent
        /// must not be null, and equUid is not used.
        /// </summary>
        public static Equipment CreateOrGetEqu(CompasGlobals compasGlobal, Equipment parent, EquStdInfo equInfo,
                                               uint anId, uint equUid)
        {
            Equipment equ = parent.CompasMonitoringGlobals.SiteMgr.GetEquipmentByIndex(parent, equInfo.TagName, anId);
            if (equ == null)
            {
                equ = EquStdInfo.GetTypedEquipmentOfType(compasGlobal, equInfo.TagName, parent, anId, 0);
            }
            return (equ);
        }

        /// <summary>
        /// Resolves the parent from the inventory's equipment dictionary by index. An unknown
        /// parent index gives a null parent, and the new equipment is then built as a root.
        /// </summary>
        public static Equipment CreateOrGetEqu(CompasGlobals compasGlobal, DeviceInfoEquipment die)
        {
            Equipment equ=compasGlobal.SiteMgr.GetEquipmentByIndex(die.ParentIndex, die.Tag, die.Id);
            if (equ == null)
            {
                Equipment parent = null;
                // Contains is checked first so a missing index yields null instead of an exception
                // from the indexer.
                if (compasGlobal.SiteMgr.DicoEquipments.Contains(die.ParentIndex))
                {
                    parent = compasGlobal.SiteMgr.DicoEquipments[die.ParentIndex];
                }
                equ = EquStdInfo.GetTypedEquipmentOfType(compasGlobal, die.Tag, parent, die.Id, die.Index);
            }
            return (equ);
        }

        /// <summary>
        /// Returns null under a fake parent. An equipment that is registered but is not actually a
        /// child of the given parent is removed from the inventory and rebuilt under that parent,
        /// keeping its old index. With a null parent the lookup result is returned unchanged.
        /// </summary>
        public static Equipment FindEquipmentInDeviceInventory(CompasGlobals compasGlobal, Equipment parent, EquStdInfo equInfo,
                                               uint anId, uint equUid)
        {
            if (parent != null && parent.IsFake)
            {
                return null;
            }
            Equipment equ = compasGlobal.SiteMgr.GetEquipmentByIndex(parent, equInfo.TagName, anId);

            // This mismatch happens when the registry still holds an entry whose parent no longer
            // lists it.
            if ((equ != null) && (parent!=null) && (!parent.ListOfSubEquipment.Contains(equ)))
            {
                compasGlobal.InventoryMgr.RemoveDev(equ,"FindEquInDevInventoryAndReplace");
                // Reusing equ.Info.Index keeps the inventory index stable across the rebuild.
                Equipment nE= EquStdInfo.GetTypedEquipmentOfType(compasGlobal, equInfo.TagName, parent, anId, equ.Info.Index);
                equ = nE;
            }
            return (equ);

        }

        #endregion

        #region extended properties

        /// <summary>
        /// Counts of active alarms, published by UpdateAlarmTableAndStatus. With
        /// IncludeSeverityOfChilds they cover the whole subtree, since each child's totals already
        /// include its own children.
        /// </summary>
        public uint AlarmCountMajorOrCritical
        {
            get { return _alarmCountMajorOrCritical; }
            private set { _alarmCountMajorOrCritical = value; }
        }

        public uint AlarmCountMinor
        {
            get { return _alarmCountMinor; }
            private set { _alarmCountMinor = value; }
        }

        public uint AlarmCountWarning
        {
            get { return _alarmCountWarning; }
            private set { _alarmCountWarning = value; }
        }

        #endregion

        #region Alarm computations

        /// <summary>
        /// Scratch accumulators shared by ProcessAlarmState, SetAlarm and ClearAlarm during one
        /// pass. ForceAlarmState also writes them, but the next pass resets them at its start, so
        /// only the values gathered during a pass are published.
        /// </summary>
        private SeverityType _tempSeverityType;
        private SeverityType _tempSeverityTypeWithoutAcked;
        private int _tempSeverityLevel;
        private uint _tempCounterMajorCritical;
        private uint _tempCounterMinor;
        private uint _tempCounterWarning;

        /// <summary>
        /// Severity from this node's own alarms only, before the children are merged in.
        /// </summary>
        public SeverityType MyDeviceSeverity;
        public SeverityType MyDeviceSeverityWithoutAcked;

        /// <summary>
        /// Subclasses can clear this to keep child alarms out of this node's severity, counts and
        /// status.
        /// </summary>
        protected bool IncludeSeverityOfChilds = true;

        /// <summary>
        /// Resets the scratch values and evaluates every own alarm, logging failures per alarm. It
        /// then publishes the own-only severity, merges the children, publishes the totals and
        /// derives Status. Children must be evaluated first, which RecursiveRefreshSlow ensures.
        /// </summary>
        private void UpdateAlarmTableAndStatus()
        {
            _tempSeverityType = SeverityType.None;
            _tempSeverityTypeWithoutAcked = SeverityType.None;
            _tempSeverityLevel = 0;
            _tempCounterMajorCritical = 0;
            _tempCounterMinor = 0;
            _tempCounterWarning = 0;

            // Walks the ItemsCopyCached snapshot of the alarm table, and one failing alarm does
            // not stop the rest.
            foreach (ElementAlarm elem in TableAlarm.ItemsCopyCached)
            {
                try
                {
                    ProcessAlarmState(elem);
                }
                catch (Exception ex)
                {
                    CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                }
            }
            // Captured before the merge, so these two fields never include children.
            MyDeviceSeverity = _tempSeverityType;
            MyDeviceSeverityWithoutAcked = _tempSeverityTypeWithoutAcked;

            // Example: own alarms peak at Minor and a child in Alarms status reports Major with 2
            // major-or-critical alarms. The node then publishes Major, and its count is its own
            // count plus 2.
            if (IncludeSeverityOfChilds)
            {
                foreach (Equipment equ in ListOfSubEquipment)
                {
                    // Severity and level come only from children in Alarms status, but counts are
                    // summed from every child whatever its status.
                    if (equ.Status == Status.Alarms)
                    {
                        if (equ.MyAlarmSeverityType > _tempSeverityType)
                        {
                            _tempSeverityType = equ.MyAlarmSeverityType;
                        }
                        if (equ.MyAlarmSeverityTypeWithoutAcked > _tempSeverityTypeWithoutAcked)
                        {
                            _tempSeverityTypeWithoutAcked = equ.MyAlarmSeverityTypeWithoutAcked;
                        }
                        if (equ.MyAlarmSeverityLevel > _tempSeverityLevel)
                        {
                            _tempSeverityLevel = equ.MyAlarmSeverityLevel;
                        }
                    }
                    // Unsigned sums of the children's already published totals.
                    _tempCounterMajorCritical += equ.AlarmCountMajorOrCritical;
                    _tempCounterMinor += equ.AlarmCountMinor;
                    _tempCounterWarning += equ.AlarmCountWarning;
                }
            }

            MyAlarmSeverityLevel = _tempSeverityLevel;
            MyAlarmSeverityType = _tempSeverityType;
            MyAlarmSeverityTypeWithoutAcked = _tempSeverityTypeWithoutAcked;
            AlarmCountMajorOrCritical = _tempCounterMajorCritical;
            AlarmCountMinor = _tempCounterMinor;
            AlarmCountWarning = _tempCounterWarning;

            // Absence overrides alarms. Going through the Status setter may trigger auto-removal.
            if (!Present)
            {
                Status = Status.Absent;
            }
            else if (MyAlarmSeverityType != SeverityType.None)
            {
                // Any severity other than None counts as Alarms, including an acknowledged one,
                // since the acked-inclusive severity is checked.
                Status = Status.Alarms;
            }
            else
            {
                Status = Status.Normal;
            }
        }

        #endregion

        private uint _alarmCountMajorOrCritical;
        private uint _alarmCountMinor;
        private uint _alarmCountWarning;

        #region Updates of sub equipment dictionaries

        /// <summary>
        /// Starts non-null; UpdateDicoOfType refuses to rebuild a null dictionary.
        /// </summary>
        public Dictionary<uint, SensorsAndActuators> DicoOfSensorsAndActuators = new Dictionary<uint, SensorsAndActuators>();

        /// <summary>
        /// Replaces the caller's dictionary with a new one holding the direct children whose
        /// runtime type is T or derives from T, keyed by Id. A null dictionary is left null. Since
        /// IsSubclassOf covers classes only, an interface T matches nothing.
        /// </summary>
        protected void UpdateDicoOfType<T>(ref Dictionary<uint, T> dicoToUpdate)
        {
            if (dicoToUpdate == null)
            {
                return;
            }

            // A new instance is assigned, so other holders of the old dictionary keep the old
            // contents.
            dicoToUpdate = new Dictionary<uint, T>();

            foreach (Equipment equ in ListOfSubEquipment)
            {
                try
                {
                    Type t = typeof(T);

                    if (equ.GetType() == t || equ.GetType().IsSubclassOf(t))
                    {
                        // A duplicate Id makes Add throw; the catch below skips that child, so the
                        // first child with that id is kept.
                        dicoToUpdate.Add(equ.Id, (T)(object)equ);
                    }
                }
                catch (Exception ex)
                {
                    // Keeps the exception referenced; nothing else is done with it.
                    GC.KeepAlive(ex);
                }
            }
        }

        /// <summary>
        /// Returns the smallest unused key starting at 1: keys {1, 2, 4} give 3, and an empty
        /// dictionary gives 1.
        /// </summary>
        public static uint GetFreeTypedEquipmentIdInCollection<T>(Dictionary<uint, T> dico)
        {
            uint val = 1;
            while (dico.ContainsKey(val))
            {
                val++;
            }
            return val;
        }

        #endregion

        #region Event filtering

        /// <summary>
        /// Merges this subtree's events into aList, kept newest first with at most maxsize entries
        /// once full. Example with maxsize 2 and times 10, 30, 20: [10], then [30, 10], then 20
        /// replaces 10, giving [30, 20]. A list passed in already longer than maxsize is not
        /// shortened.
        /// </summary>
        public void GetLastEvents(ref List<EquipmentElementEvent> aList, int maxsize)
        {
            // Sorting first makes the last entry the oldest, which the replacement test compares
            // against.
            aList.Sort(delegate(EquipmentElementEvent ee1, EquipmentElementEvent ee2)
                           {
                               return ee2.ElementEvent.Time.CompareTo(ee1.ElementEvent.Time);
                           });
            foreach (uint aKey in TableEvent.ListOfKeysCached)
            {
                // While the list has room, every event is appended whatever its age.
                if (aList.Count < maxsize)
                {
                    aList.Add(new EquipmentElementEvent(this, TableEvent[aKey]));
                }
                else if (aList[aList.Count - 1].ElementEvent.Time < TableEvent[aKey].Time)
                {
                    // A full list swaps out its oldest entry only for a newer event.
                    aList[aList.Count - 1] = new EquipmentElementEvent(this, TableEvent[aKey]);
                }
                // Sorting after each step keeps the last entry the oldest for the next comparison.
                aList.Sort(delegate(EquipmentElementEvent ee1, EquipmentElementEvent ee2)
                               {
                                   return ee2.ElementEvent.Time.CompareTo(ee1.ElementEvent.Time);
                               });
            }
            // Children are merged into the same list, so the result spans the whole subtree.
            foreach (Equipment equSub in ListOfSubEquipment)
            {
                equSub.GetLastEvents(ref aList, maxsize);
            }
        }

        /// <summary>
        /// Gathers the events of this subtree whose startup-unique id lies in the inclusive range,
        /// then rebuilds the dictionary with keys added in descending order.
        /// </summary>
        public Dictionary<uint, EquipmentElementEvent> GetLastEventsSortedDesc(uint fromGlobalId, uint toGlobalId)
        {
            Dictionary<uint, EquipmentElementEvent> dicoEvents = new Dictionary<uint, EquipmentElementEvent>();
            GetLastEventsV2(ref dicoEvents, fromGlobalId, toGlobalId);
            List<uint> keys = new List<uint>(dicoEvents.Keys);
            // The descending order is carried only by the insertion order into the new dictionary.
            keys.Sort(delegate(uint x, uint y) { return y.CompareTo(x); });
            Dictionary<uint, EquipmentElementEvent> sortedDico = new Dictionary<uint, EquipmentElementEvent>();
            foreach (uint aKey in keys)
            {
                sortedDico.Add(aKey, dicoEvents[aKey]);
            }
            return sortedDico;
        }

        /// <summary>
        /// Range bounds are inclusive; events are read from a snapshot of the table, and children
        /// are searched after this node.
        /// </summary>
        private void GetLastEventsV2(ref Dictionary<uint, EquipmentElementEvent> dicoEvents, uint fromToGlobalId, uint toGlobalId)
        {
            foreach (ElementEvent ev in TableEvent.ItemsCopyCached)
            {
                if (ev.UniqueIdSinceStartup >= fromToGlobalId && ev.UniqueIdSinceStartup <= toGlobalId)
                {
                    dicoEvents.Add(ev.UniqueIdSinceStartup, new EquipmentElementEvent(this, ev));
                }
            }
            foreach (Equipment equSub in ListOfSubEquipment)
            {
                equSub.GetLastEventsV2(ref dicoEvents, fromToGlobalId, toGlobalId);
            }
        }

        /// <summary>
        /// Counts the cleared events as removed, empties the table, lowers the four posting flags
        /// and, if asked, forces the flat events file to be rebuilt and saved synchronously.
        /// </summary>
        private void ClearMyEvents(bool saveAfter)
        {
            // The count is taken before the lock, so it reflects the table size just before
            // clearing.
            RemovedEventsForFlashWrite += TableEvent.Count;
            lock (TableEvent)
            {
                TableEvent.Clear();
            }
            NewEventsToPostToPrimary = false;
            NewEventsToPostToSecondary = false;
            NewEventsToSendByMqtt1 = false;
            NewEventsToSendByMqtt2 = false;
            // The recursive clear passes false and saves once at the end instead of once per node.
            if (saveAfter)
            {
                CompasMonitoringGlobals.XmlGenerator.MustRecreateEventsFlatFile = true;
               CompasMonitoringGlobals.XmlGenerator.ForceEventsSaveSync(true);
            }
        }

        /// <summary>
        /// Clears this node and every descendant without saving; the caller saves once.
        /// </summary>
        private void RecursiveClearEvents()
        {
            ClearMyEvents(false);
            for (int i = 0; i < ListOfSubEquipment.Count; i++)
            {
                ListOfSubEquipment[i].RecursiveClearEvents();
            }
        }

        /// <summary>
        /// After the recursive clear the flat file is rebuilt and saved asynchronously.
        /// </summary>
        public void ClearMyEventsAndChildEvents()
        {
            RecursiveClearEvents();
            CompasMonitoringGlobals.XmlGenerator.MustRecreateEventsFlatFile = true;
                CompasMonitoringGlobals.XmlGenerator.ForceEventsSaveAsync();
            // Only a clear started at the root resets the global event counter, since clearing a
            // subtree leaves other nodes' ids in place.
            if (MyLevel==0)
                CompasMonitoringGlobals.ResetUniqueEventId();
        }

        #endregion

        #region FORCE ALARM

        /// <summary>
        /// Skips the checks ProcessAlarmState makes, such as live state, disabled flag and Disabled
        /// severity, but the delay counters still apply, so with a non-zero delay one call may only
        /// advance a counter.
        /// </summary>
        public void ForceAlarmState(bool state, ElementAlarm anAlarm)
        {
            if (state)
            {
                SetAlarm(anAlarm);
            }
            else
            {
                ClearAlarm(anAlarm);
            }
        }

        /// <summary>
        /// Alarms with no live-state source are left untouched: their counters are not reset and
        /// they do not add to severities or counts.
        /// </summary>
        private void ProcessAlarmState(ElementAlarm anAlarm)
        {
            // Leaves before any counter is touched.
            if (anAlarm.MyAlarmLiveState == null)
            {
                return;
            }

            // Set needs the alarm enabled, a severity other than Disabled and a true condition;
            // anything else goes down the clear path.
            if ((!anAlarm.Disabled) && (anAlarm.SeverityType != SeverityType.Disabled) && anAlarm.ActualState)
            {
                SetAlarm(anAlarm);
            }
            else
            {
                ClearAlarm(anAlarm);
            }
        }

        /// <summary>
        /// Turns the alarm on only after its set delay. With DelaySet 3 the counter reads 0, 1, 2,
        /// 3 on consecutive true passes, and the alarm turns on at the fourth; with DelaySet 0 it
        /// turns on at the first. While on, it feeds the scratch severities and counts.
        /// </summary>
        private void SetAlarm(ElementAlarm anAlarm)
        {
            if (!anAlarm.IsOn)
            {
                // On turning on, the stop and acknowledgement times are reset and the start time
                // is stamped, then an AlarmSet event carrying the linked elements is added.
                if (anAlarm.DelaySetCounter >= anAlarm.DelaySet)
                {
                    anAlarm.DelaySetCounter = 0;
                    anAlarm.IsOn = true;
                    anAlarm.StopTime = ElementAlarm.DateTime0;
                    anAlarm.StartTime = TimeMgr.CachedNow;
                    anAlarm.AcknowledgementTime = ElementAlarm.DateTime0;
                    // On the turn-on pass only the two severity types are raised; the severity
                    // level is taken on later passes while the alarm stays on.
                    if (anAlarm.SeverityType > _tempSeverityType)
                    {
                        _tempSeverityType = anAlarm.SeverityType;
                    }
                    if (anAlarm.SeverityType > _tempSeverityTypeWithoutAcked)
                    {
                        _tempSeverityTypeWithoutAcked = anAlarm.SeverityType;
                    }
                    AddEvent(ElementEvent.ElementEventFromAlarm(anAlarm, EventType.AlarmSet), anAlarm.LinkedElements);
                }
                else
                {
                    // Still below the delay: only the counter moves.
                    anAlarm.DelaySetCounter++;
                }
            }
            else
            {
                // The set counter keeps climbing while the alarm is on; ClearAlarm resets it.
                anAlarm.DelaySetCounter++;
                if (anAlarm.SeverityType > _tempSeverityType)
                {
                    _tempSeverityType = anAlarm.SeverityType;
                }
                // Acknowledged alarms still count toward the plain severity but not toward the
                // without-acked one.
                if (!anAlarm.IsAcked)
                {
                    if (anAlarm.SeverityType > _tempSeverityTypeWithoutAcked)
                    {
                        _tempSeverityTypeWithoutAcked = anAlarm.SeverityType;
                    }
                }
                if (anAlarm.SeverityLevel > _tempSeverityLevel)
                {
                    _tempSeverityLevel = anAlarm.SeverityLevel;
                }
            }

            // Every alarm that is on, including one switched on just now, is counted by severity.
            // Severities other than the four listed are not counted.
            if (anAlarm.IsOn)
            {
                switch (anAlarm.SeverityType)
                {
                    case SeverityType.Major:
                    case SeverityType.Critical:
                        _tempCounterMajorCritical++;
                        break;
                    case SeverityType.Minor:
                        _tempCounterMinor++;
                        break;
                    case SeverityType.Warning:
                        _tempCounterWarning++;
                        break;
                    default:
                        break;
                }
            }
            // Any set-path pass restarts the clear delay, so clearing needs consecutive false
            // passes.
            anAlarm.DelayClearCounter = 0;
        }

        /// <summary>
        /// Mirrors SetAlarm. With DelayClear 2 the alarm turns off on the third consecutive false
        /// pass and adds an AlarmClear event; the set counter restarts so a new set needs its full
        /// delay again.
        /// </summary>
        private void ClearAlarm(ElementAlarm anAlarm)
        {
            if (anAlarm.IsOn)
            {
                // While off, only the set counter is reset.
                if (anAlarm.DelayClearCounter >= anAlarm.DelayClear)
                {
                    anAlarm.DelayClearCounter = 0;
                    anAlarm.IsOn = false;
                    anAlarm.StopTime = TimeMgr.CachedNow;
                    AddEvent(ElementEvent.ElementEventFromAlarm(anAlarm, EventType.AlarmClear), anAlarm.LinkedElements);
                }
                else
                {
                    anAlarm.DelayClearCounter++;
                }
            }
            // Any clear-path pass restarts the set delay.
            anAlarm.DelaySetCounter = 0;
        }

        /// <summary>
        /// Holds the alarm table's own lock while each alarm drops its cache.
        /// </summary>
        public void InvalidateAlarmCache()
        {
            lock (TableAlarm)
            {
                foreach (ElementAlarm elem in TableAlarm)
                {
                    elem.InvalidateCache();
                }
            }
        }

        #endregion

        #region Output management

        #region relay vector


        /// <summary>
        /// ORs the relay bits of this node and of descendants down to level maxLevel. With the root
        /// at 0 and maxLevel 1, the root and its children count and grandchildren do not.
        /// </summary>
        public void GetRelayVectorRecursive(uint numberOfRelay, ref uint actualValue, uint maxLevel)
        {
            actualValue |= GetRelayVector(numberOfRelay);

            // A node at maxLevel still adds its own bits but does not descend.
            if (maxLevel > MyLevel)
            {
                foreach (Equipment equ in ListOfSubEquipment)
                {
                    equ.GetRelayVectorRecursive(numberOfRelay, ref actualValue, maxLevel);
                }
            }
        }

        /// <summary>
        /// Sets bit n-1 for each active alarm on relay n. Relays 1 and 3 active give 5 (binary
        /// 101).
        /// </summary>
        public uint GetRelayVector(uint numberOfRelay)
        {
            uint result = 0;

            foreach (ElementAlarm elem in TableAlarm.ItemsCopyCached)
            {
                if (elem.IsOn)
                {
                    // Relay 0 means no relay; numbers above numberOfRelay or above 32 are ignored,
                    // and the 32 bound keeps the shift within a uint.
                    if ((elem.RelayNumber > 0) && (elem.RelayNumber <= numberOfRelay) && (elem.RelayNumber <= 32))
                    {
                        result |= ((uint)1) << (int)(elem.RelayNumber - 1);
                    }
                }
            }

            return result;
        }

        #endregion

        #endregion

        #region Paths

        /// <summary>
        /// Short name plus Id plus "_", for example "ab3_" for short name "ab" and Id 3. The
        /// trailing underscore keeps "ab1_" from matching as a prefix of "ab12_" in
        /// GetSubEquipmentByShort.
        /// </summary>
        public string GetRelShortName()
        {
            return (StdInfo.Shortname + Convert.ToString(Id, StringMgr.TheCultureInfo) + "_");
        }

        /// <summary>
        /// The site omits its id, giving just "shortname_", or "" when skipSite is set; every other
        /// node gets shortname + Id + "_".
        /// </summary>
        private string GetRelShortNameNoIdForSite(bool skipSite)
        {
            if (StdInfo.TagName == "site")
            {
                if (skipSite)
                {
                    return "";
                }
                return (StdInfo.Shortname + "_");
            }

            return (StdInfo.Shortname + Convert.ToString(Id, StringMgr.TheCultureInfo) + "_");
        }

        /// <summary>
        /// Concatenates from the root down. With a site short name "s" and a child "es" with Id 1,
        /// the child gives "s_es1_", or "es1_" with skipSite.
        /// </summary>
        public string GetCompleteShortName(bool skipSite)
        {
            if (ParentEquipment != null)
            {
                return ParentEquipment.GetCompleteShortName(skipSite) + GetRelShortNameNoIdForSite(skipSite);
            }

            return GetRelShortNameNoIdForSite(skipSite);
        }

        /// <summary>
        /// Like GetCompleteShortName(true) for the parent followed by this node's short name and
        /// Id, without a trailing underscore. A root returns only its short name.
        /// </summary>
        public string GetEquShortPathWithoutSite()
        {
            if (ParentEquipment != null)
            {
                return ParentEquipment.GetCompleteShortName(true) + StdInfo.Shortname +
                       Convert.ToString(Id, StringMgr.TheCultureInfo);
            }

            return StdInfo.Shortname;
        }

        /// <summary>
        /// For example "/dc/2" for tag "dc" and Id 2.
        /// </summary>
        public string GetRelPath()
        {
            return "/" + StdInfo.TagName + "/" + Convert.ToString(Id, StringMgr.TheCultureInfo);
        }

        private string GetRelXPath()
        {
            return "/" + StdInfo.TagName + "[@id=" + Convert.ToString(Id, StringMgr.TheCultureInfo) + "]";
        }

        private string _absolutePath;

        /// <summary>
        /// Cached after the first call; the ParentPath setter clears the cache so Id or parent
        /// changes are seen.
        /// </summary>
        public string GetAbsolutePath()
        {
            if (_absolutePath == null)
            {
                _absolutePath = ParentPath + GetRelPath();
            }
            return _absolutePath;
        }

        private string GetAboluteXPath()
        {
            return ParentXPath + GetRelXPath();
        }

        /// <summary>
        /// Resolves a chained short name. It matches itself with or without the trailing "_"; if
        /// the query starts with its own short name, it strips that and hands the rest to the first
        /// child whose short name starts it.
        /// </summary>
        public Equipment GetSubEquipmentByShort(String ashort)
        {
            String relShortName = GetRelShortName();
            if (ashort == relShortName)
            {
                return this;
            }
            // Lets callers omit the final underscore: "ab3" matches a node whose short name is
            // "ab3_".
            if ((ashort + "_") == relShortName)
            {
                return this;
            }


            // Compares only the first relShortName.Length characters, an ordinal prefix test.
            if (String.Compare(ashort, 0, relShortName, 0, relShortName.Length) == 0)
            {
                // Example: at "es1_", the query "es1_dc2_" becomes "dc2_" and is matched by child
                // "dc2_", whose call returns itself.
                ashort = ashort.Remove(0, GetRelShortName().Length);

                for (int i = 0; i < ListOfSubEquipment.Count; i++)
                {
                    // Accepts the child's short name either with or without the trailing
                    // underscore on the query side.
                    if (String.Compare(ashort, 0, ListOfSubEquipment[i].GetRelShortName(), 0,
                                       ListOfSubEquipment[i].GetRelShortName().Length) == 0 ||
                        String.Compare(ashort + "_", 0, ListOfSubEquipment[i].GetRelShortName(), 0,
                                       ListOfSubEquipment[i].GetRelShortName().Length) == 0)
                    {
                        return ListOfSubEquipment[i].GetSubEquipmentByShort(ashort);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Lenient resolver. An empty path, "/tag" or "/tag/id" gives this node. A path starting
        /// with this node's own path is stripped and matched against children, first by full child
        /// path and then by child tag alone. A "/tag..." path without an id gets this node's id
        /// inserted and is tried again. Otherwise the children are searched directly.
        /// </summary>
        public Equipment GetEquipment(string path)
        {
            // A null or empty path returns this node, so callers from the root get the root.
            if (String.IsNullOrEmpty(path) || path == ("/" + StdInfo.TagName) || path == GetRelPath())
            {
                return this;
            }

            // After stripping, a tag-only match takes the first child with that tag whatever its
            // id.
            if (CheckIfPathStartsWith(path, GetRelPath()))
            {
                path = path.Remove(0, GetRelPath().Length);

                for (int i = 0; i < ListOfSubEquipment.Count; i++)
                {
                    if (CheckIfPathStartsWith(path, ListOfSubEquipment[i].GetRelPath()))
                    {
                        return ListOfSubEquipment[i].GetEquipment(path);
                    }
                }
                // Runs only when no child path matched.
                for (int j = 0; j < ListOfSubEquipment.Count; j++)
                {
                    if (path.StartsWith("/" + ListOfSubEquipment[j].StdInfo.TagName))
                    {
                        return ListOfSubEquipment[j].GetEquipment(path);
                    }
                }
            }
            // Example: on site Id 1, "/site/es/2" becomes "/site/1/es/2" and is resolved again.
            if (path.StartsWith("/" + StdInfo.TagName))
            {
                // The insert position is just past "/" + tag.
                path = path.Insert(StdInfo.TagName.Length + 1, "/" + Id.ToString(StringMgr.TheCultureInfo));
                return (GetEquipment(path));
            }
            // Paths not rooted at this node are tried against the children, so a relative child
            // path also works.
            for (int i = 0; i < ListOfSubEquipment.Count; i++)
            {
                if (CheckIfPathStartsWith(path, ListOfSubEquipment[i].GetRelPath()))
                {
                    return ListOfSubEquipment[i].GetEquipment(path);
                }
            }
            for (int j = 0; j < ListOfSubEquipment.Count; j++)
            {
                if (path.StartsWith("/" + ListOfSubEquipment[j].StdInfo.TagName))
                {
                    return ListOfSubEquipment[j].GetEquipment(path);
                }
            }

            return null;
        }

        /// <summary>
        /// The SuperUser level always reads. Otherwise the answer comes from the parent when
        /// SeeParentForSecurity is set, or from the read array for user ids 1 to 5. Other ids are
        /// refused.
        /// </summary>
        public bool IsReadAllowed(UserInfo user)
        {
            if (user.AuthLevel == AuthenticationLevel.SuperUser)
            {
                return true;
            }
            // Delegation can chain up to the first ancestor that does not delegate.
            if (SeeParentForSecurity)
            {
                return ParentEquipment.IsReadAllowed(user);
            }
            else
            {
                // User id 3 reads entry 2. The range check comes before the array access so
                // out-of-range ids are refused rather than throwing.
                return (user.Id > 0) && (user.Id < 6) && _allowedReadUsers[user.Id - 1];
            }
        }

        /// <summary>
        /// The Admin level always writes; the remaining rules mirror IsReadAllowed with the write
        /// array.
        /// </summary>
        public bool IsWriteAllowed(UserInfo user)
        {
            if (user.AuthLevel == AuthenticationLevel.Admin)
            {
                return true;
            }
            if (SeeParentForSecurity)
            {
                return ParentEquipment.IsWriteAllowed(user);
            }
            else
            {
                // With the default array, every id from 1 to 5 is refused.
                return (user.Id > 0) && (user.Id < 6) && _allowedWriteUsers[user.Id - 1];
            }
        }

        /// <summary>
        /// ElementDataRecord?<table>[element_id][record_id]
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public ElementData GetElementDataRecord(string path)
        {
            // Resolves "<own path>/data_record_table/<id>" or "<own path>/drec/<id>" to a data
            // element of this node; segments after the id are ignored. Other suffixes are passed
            // to the child whose "path/" starts the remainder.
            if (path == null)
            {
                return (null);
            }

            // The remainder is kept relative, so a child call must match its own path at the start
            // of it.
            if (CheckIfPathStartsWith(path, GetRelPath()))
            {
                string shortpath = path.Substring(GetRelPath().Length);
                if (String.IsNullOrEmpty(shortpath))
                {
                    return (null);
                }
                // The element is looked up in TableData; its record is not checked here.
                if (shortpath.StartsWith("/data_record_table"))
                {
                    string remaining=shortpath.Substring(("/data_record_table/").Length);
                    // Example: "/drec/15/value" keeps "15".
                    if (remaining.IndexOf('/')!=-1)
                    {
                        remaining = remaining.Substring(0, remaining.IndexOf('/'));
                    }
                    try
                    {
                        // A non-numeric id is logged and gives null.
                        return (TableData.GetByKeyNullIfNotFound(UInt32.Parse(remaining)));
                    }
                    catch (Exception ex)
                    {
                        CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                        return null;
                    }
                }
                else if (shortpath.StartsWith("/drec"))
                {
                    string remaining = shortpath.Substring(("/drec/").Length);
                    if (remaining.IndexOf('/') != -1)
                    {
                        remaining = remaining.Substring(0, remaining.IndexOf('/'));
                    }
                    try
                    {
                        return (TableData.GetByKeyNullIfNotFound(UInt32.Parse(remaining)));
                    }
                    catch (Exception ex)
                    {
                        CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                        return null;
                    }
                }
                else
                {
                    // The added "/" keeps a child "/dc/1" from matching a path under "/dc/12".
                    for (int i = 0; i < ListOfSubEquipment.Count; i++)
                    {
                        if (shortpath.StartsWith(ListOfSubEquipment[i].GetRelPath() + "/"))
                        {
                            return (ListOfSubEquipment[i].GetElementDataRecord(shortpath));
                        }
                    }
                    return (null);
                }
            }

            return (null);
        }

        /// <summary>
        /// equ.Id\<tableType>\<tableId>
        /// </summary>
        /// <param name="patharray"></param>
        /// <param name="equApiTarget"></param>
        /// <returns></returns>
        private bool DecodeNextId(ref string[] patharray, ref EquApi.Target equApiTarget)
        {
            // patharray[0] is the table name. patharray[1] can be "groups" (id 0, property
            // "groups"), a view word with the id at index 2, or "group" with a group name at index
            // 2 and the id at index 3; otherwise index 1 is the id. Example: ["alarm", "12",
            // "state"] gives id 12 and property "state"; ["data", "summary", "5"] gives id 5.
            if (patharray.Length > 1)
            {
                uint ivalue = 0;
                int targetIndex = 1;
                // "groups" ends decoding without an id.
                if (patharray[1] == "groups")
                {

                    equApiTarget.TargetId = 0;
                    equApiTarget.TargetProperty = patharray[1];
                    return true;
                }
                // These view words are skipped, so the id is read from the next segment.
                if (patharray[1] == "description" || patharray[1] == "event" || patharray[1] == "alarm" || patharray[1] == "data" ||
                    patharray[1] == "config" || patharray[1] == "control" || patharray[1] == "summary" || patharray[1] == "advanced" || patharray[1] == "home" ||
                    patharray[1] == "files")
                {
                    targetIndex = 2;
                }
                else if (patharray[1] == "group")
                {
                    // For "group" the group name goes into TargetProperty, and a missing or empty
                    // id gives -1.
                    int arraySize = patharray.GetLength(0);
                    equApiTarget.TargetProperty = patharray[2];
                    targetIndex = 3;
                    // A segment exists but is empty when the path ended with a trailing "/".
                    if (arraySize < targetIndex + 1 || (patharray[targetIndex] != null && String.IsNullOrEmpty(patharray[targetIndex])))
                    {
                        equApiTarget.TargetId = -1;
                        return true;
                    }
                }
                
                // Ids must lie within 0 to 100000; anything else fails decoding.
                if (TryParseAndWriteUInt(patharray[targetIndex], ref ivalue, 0, 100000))
                {
                    equApiTarget.TargetId = (int)ivalue;
                    // The segment after the id, if present, names the property to read.
                    if (patharray.Length > targetIndex+1)
                    {
                        equApiTarget.TargetProperty = patharray[targetIndex+1];
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Strips this node's own path if present, returns this node on an exact match, and
        /// otherwise descends into the first child, scanning from the last, whose path starts the
        /// remainder. The prefix test has no separator check.
        /// </summary>
        public Equipment GetEquipmentByExactPath(string path)
        {
            string start = GetRelPath();
            if (path.StartsWith(start))
            {
                path = path.Substring(start.Length);
                if (String.IsNullOrEmpty(path))
                {
                    return this;
                }
            }

            // The scan runs from the last child to the first.
            for (int i = ListOfSubEquipment.Count() - 1; i >= 0; i--)
            {
                if (path.StartsWith(ListOfSubEquipment[i].GetRelPath()))
                {
                    return ListOfSubEquipment[i].GetEquipmentByExactPath(path);
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive descent over path segments that fills equApiTarget and reports success.
        /// Example "/site/1/dc/2/alarm/5": the leading empty segment is skipped, "site" with "1"
        /// matches the site and marks the target "equipment", the "dc" segment reaches the child
        /// through the else branch, "dc" with "2" matches it, and "alarm", "5" set the type and id.
        /// </summary>
        public bool DecodePath(string[] patharray, EquApi.Target equApiTarget)
        {
            if (patharray.Length > 0)
            {
                // The empty first segment comes from splitting a path that starts with "/".
                if (String.IsNullOrEmpty(patharray[0]))
                {
                    string[] tempPath = new string[patharray.Length - 1];
                    Array.Copy(patharray, 1, tempPath, 0, tempPath.Length);
                    return DecodePath(tempPath, equApiTarget);
                }
                // The first six table names accept both the "_table" form and the short form and
                // hand off to DecodeNextId for the id.
                if (patharray[0] == "description_table" || patharray[0] == "description")
                {
                    equApiTarget.TargetType = "description";
                    equApiTarget.TargetEqu = this;
                    return (DecodeNextId(ref patharray, ref equApiTarget));
                }
                else if (patharray[0] == "alarm_table" || patharray[0] == "alarm")
                {
                    equApiTarget.TargetType = "alarm";
                    equApiTarget.TargetEqu = this;
                    return (DecodeNextId(ref patharray, ref equApiTarget));
                }
                else if (patharray[0] == "data_table" || patharray[0] == "data")
                {
                    equApiTarget.TargetType = "data";
                    equApiTarget.TargetEqu = this;
                    return (DecodeNextId(ref patharray, ref equApiTarget));
                }
                else if (patharray[0] == "data_record_table" || patharray[0] == "data_record")
                {
                    equApiTarget.TargetType = "data_record";
                    equApiTarget.TargetEqu = this;
                    return (DecodeNextId(ref patharray, ref equApiTarget));
                }
                else if (patharray[0] == "config_table" || patharray[0] == "config")
                {
                    equApiTarget.TargetType = "config";
                    equApiTarget.TargetEqu = this;
                    return (DecodeNextId(ref patharray, ref equApiTarget));
                }
                else if (patharray[0] == "event_table" || patharray[0] == "event")
                {
                    equApiTarget.TargetType = "event";
                    equApiTarget.TargetEqu = this;
                    return (DecodeNextId(ref patharray, ref equApiTarget));
                }
                else if (patharray[0] == "control_table" || patharray[0] == "control")
                {
                    equApiTarget.TargetType = "control";
                    equApiTarget.TargetEqu = this;
                    return (DecodeNextId(ref patharray, ref equApiTarget));
                }
                else if (patharray[0] == "status")
                {
                    equApiTarget.TargetEqu = this;
                    equApiTarget.TargetType = "status";
                    return true;
                }
                else if (patharray[0] == "reference")
                {
                    equApiTarget.TargetEqu = this;
                    equApiTarget.TargetType = "reference";
                    return true;
                }
                else if (patharray[0] == "severity_type")
                {
                    equApiTarget.TargetEqu = this;
                    equApiTarget.TargetType = "severity_type";
                    return true;
                }
                else if (patharray[0] == "severity_level")
                {
                    equApiTarget.TargetEqu = this;
                    equApiTarget.TargetType = "severity_level";
                    return true;
                }
                else if (patharray[0] == StdInfo.TagName && equApiTarget.TargetType != "equipment")
                {
                    // When the segment equals this node's tag, the next one is its id. A numeric
                    // id that differs fails outright without trying siblings. A non-numeric
                    // segment is tried as a property of this node, then against children of that
                    // tag.
                    if (patharray.Length > 1)
                    {
                        uint idv = 0;

                        // Any uint is accepted here; the equality test does the filtering.
                        if (TryParseAndWriteUInt(patharray[1], ref idv, 0, UInt32.MaxValue))
                        {
                            // TargetType "equipment" marks that this node's tag and id have been
                            // consumed, and the guard above it then keeps a following segment with
                            // the same tag from being read as this node again.
                            if (Id == idv)
                            {
                                string[] tempPath = new string[patharray.Length - 2];
                                Array.Copy(patharray, 2, tempPath, 0, tempPath.Length);
                                // With no segments left, the target is this equipment with type
                                // "equipment".
                                equApiTarget.TargetType = "equipment";
                                return DecodePath(tempPath, equApiTarget);
                            }
                            return false;
                        }
                        // The tag segment is dropped and the remainder is tried on this node
                        // first.
                        string[] tempPath2 = new string[patharray.Length - 1];
                        Array.Copy(patharray, 1, tempPath2, 0, tempPath2.Length);
                        if (DecodePath(tempPath2, equApiTarget))
                        {
                            return true;
                        }
                        // The child search reads tempPath2[0], so it needs at least one remaining
                        // segment.
                        for (int i = 0; i < ListOfSubEquipment.Count; i++)
                        {
                            if (ListOfSubEquipment[i].StdInfo.TagName == tempPath2[0])
                            {
                                if (ListOfSubEquipment[i].DecodePath(tempPath2, equApiTarget))
                                {
                                    return true;
                                }
                            }
                        }
                        return false;
                    }
                    return false;
                }
                else
                {
                    // The type is cleared before handing the same segments to children with a
                    // matching tag, so the child's tag branch is not blocked by the "equipment"
                    // marker.
                    equApiTarget.TargetType = "";
                    for (int i = 0; i < ListOfSubEquipment.Count; i++)
                    {
                        if (ListOfSubEquipment[i].StdInfo.TagName == patharray[0])
                        {
                            if (ListOfSubEquipment[i].DecodePath(patharray, equApiTarget))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Decodes from the site root, not from this node, so any equipment can answer for the
        /// whole site. It checks read access on the resolved equipment and dispatches on the target
        /// type. Unknown, missing or disabled targets give NotFound, and so does any exception.
        /// </summary>
        public SetValueCode GetValue(string path, ref string value, UserInfo user)
        {
            try
            {
                EquApi.Target equApiTarget = new EquApi.Target();

                // UrlDecode also turns "%2F" into "/" and "+" into a space before splitting, so
                // encoded slashes act as separators.
                path = HttpUtility.UrlDecode(path);

                // The return value is ignored; success is judged by whether TargetEqu was set.
                CompasMonitoringGlobals.Site.DecodePath(path.Split('/'), equApiTarget);

                if (equApiTarget.TargetEqu == null) return SetValueCode.NotFound;

                // Access is checked on the resolved equipment, so its own SeeParentForSecurity
                // setting applies.
                if (!equApiTarget.TargetEqu.IsReadAllowed(user)) return SetValueCode.AccessDenied;



                // Types the decoder can produce without a case here, "event" and "equipment", end
                // in NotFound.
                switch (equApiTarget.TargetType)
                {
                    case "description":
                        ElementDescription ed =
                            equApiTarget.TargetEqu.TableDescription.GetByKeyNullIfNotFound((uint)equApiTarget.TargetId);
                        if (ed == null || ed.Disabled)
                            break;
                        return ed.RestGet(equApiTarget.TargetProperty, ref value, CompasMonitoringGlobals.MyLicense);
                    case "alarm":
                        ElementAlarm ea =
                            equApiTarget.TargetEqu.TableAlarm.GetByKeyNullIfNotFound((uint)equApiTarget.TargetId);
                        if (ea == null || ea.Disabled)
                            break;
                        return ea.RestGet(equApiTarget.TargetProperty, ref value);
                    case "data":
                        ElementData edata =
                            equApiTarget.TargetEqu.TableData.GetByKeyNullIfNotFound((uint)equApiTarget.TargetId);
                        if (edata == null || edata.Disabled)
                            break;
                        return edata.RestGet(equApiTarget.TargetProperty, ref value, CompasMonitoringGlobals.MyLicense);
                    case "data_record":
                        ElementData edataRecord =
                            equApiTarget.TargetEqu.TableData.GetByKeyNullIfNotFound((uint)equApiTarget.TargetId);
                        // A data element with no record attached is treated as not found.
                        if (edataRecord == null || edataRecord.Disabled || edataRecord.TheElementDataRecord == null)
                            break;
                        return edataRecord.TheElementDataRecord.RestGet(equApiTarget.TargetProperty, ref value);
                    case "config":
                        ElementConfig ec =
                            equApiTarget.TargetEqu.TableConfig.GetByKeyNullIfNotFound((uint)equApiTarget.TargetId);
                        if (ec == null || ec.Disabled)
                            break;
                        return ec.RestGet(equApiTarget.TargetProperty, ref value);
                    case "control":
                        ElementControl ect =
                            equApiTarget.TargetEqu.TableControl.GetByKeyNullIfNotFound((uint)equApiTarget.TargetId);
                        if (ect == null || ect.Disabled)
                            break;
                        return ect.RestGet(equApiTarget.TargetProperty, ref value, CompasMonitoringGlobals.MyLicense);
                    // The status and severity values are turned into their text form.
                    case "status":
                        value = StatusToString(equApiTarget.TargetEqu.Status).Str;
                        return SetValueCode.Ok;                    
                    case "severity_type":
                        value = SeverityTypeToString(equApiTarget.TargetEqu.MyAlarmSeverityType).Str;
                        return SetValueCode.Ok;
                    case "severity_level":
                        value = equApiTarget.TargetEqu.MyAlarmSeverityLevel.ToString(StringMgr.TheCultureInfo);
                        return SetValueCode.Ok;
                    // The value is empty when there is no proxy or the proxy gives no reference.
                    case "reference":
                        ProxyEquipment pep = equApiTarget.TargetEqu.Proxy;
                        value = "";
                        if (pep != null)
                        {
                            string aname = pep.DescriptionReference();
                            if (!String.IsNullOrEmpty(aname))
                            {
                                value = aname;
                            }
                        }
                        return SetValueCode.Ok;
                }
                return SetValueCode.NotFound;
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                return SetValueCode.NotFound;
            }
        }

        /// <summary>
        /// Sets a live value by path from the site root, without an access check. Alarms whose live
        /// state is an AlarmStateValue become true unless |value| &lt; 0.1. Data elements backed by
        /// EntFloatK take the float. Everything else gives CommandCanceled.
        /// </summary>
        public SetValueCode SetNumber(string path, float value)
        {
            EquApi.Target equApiTarget = new EquApi.Target();

            // Unlike GetValue, the path is not URL-decoded.
            CompasMonitoringGlobals.Site.DecodePath(path.Split('/'), equApiTarget);
            if (equApiTarget.TargetEqu == null)
                return SetValueCode.NotFound;
            try
            {
                switch (equApiTarget.TargetType)
                {
                    case "alarm":
                        {
                            ElementAlarm ea =
                                equApiTarget.TargetEqu.TableAlarm.GetByKeyNullIfNotFound((uint)equApiTarget.TargetId);
                            // An unknown alarm id makes ea null; the exception lands in the catch
                            // and gives CommandError.
                            AlarmStateValue al = ea.MyAlarmLiveState as AlarmStateValue;
                            if (al != null)
                            {
                                // Example: 0.05 gives false and 0.5 gives true; negative values
                                // use their magnitude.
                                if (Math.Abs(value) < 0.1)
                                {
                                    al.Value = false;
                                }
                                else
                                {
                                    al.Value = true;
                                }
                                return SetValueCode.Ok;
                            }
                            break;
                        }
                    case "data":
                        {
                            ElementData ed =
                                equApiTarget.TargetEqu.TableData.GetByKeyNullIfNotFound((uint)equApiTarget.TargetId);
                            // Only float-backed data can be written; other data types fall through
                            // to CommandCanceled.
                            EntFloatK ef = ed.TheIdata as EntFloatK;
                            if (ef != null)
                            {
                                ef.Value = value;
                                return SetValueCode.Ok;
                            }
                            break;
                        }
                }
            }
            catch (Exception)
            {
                return SetValueCode.CommandError;
            }

            // Reached for supported types whose element is not writable this way, and for any
            // other target type.
            return SetValueCode.CommandCanceled;
        }

        /// <summary>
        /// Parsing, access checks and execution are left to EquApi.SetRequest, built from the site
        /// root. Exceptions are logged and reported as NotFound.
        /// </summary>
        public SetValueCode SetValue(string path, string value, RequestInfo requestInfo)
        {
            try
            {
                EquApi.SetRequest setRequest = EquApi.SetRequest.FromApiPath(CompasMonitoringGlobals.Site, path, value);
                setRequest.HttpRequestInfo = requestInfo;
                return setRequest.Execute(CompasMonitoringGlobals);
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                return SetValueCode.NotFound;
            }
        }

        /// <summary>
        /// Uses a target already decoded; unlike the path overload, exceptions are not caught here.
        /// </summary>
        public SetValueCode SetValue(string value, RequestInfo requestInfo, EquApi.Target target)
        {
            EquApi.SetRequest setRequest = EquApi.SetRequest.FromEquApiTarget(target);
            setRequest.WantedValue = value;
            setRequest.HttpRequestInfo = requestInfo;
            return setRequest.Execute(CompasMonitoringGlobals);
        }


        /// <summary>
        /// Resolves an expression such as "@(dc2_control15)" to a control element. The text before
        /// the first "control" picks the equipment: empty means this node, "dc..." is searched
        /// under the first energy system with "es1_" in front, and "sa..." under the site with
        /// "s&lt;siteId&gt;_" in front. The number after it must be within 1 to 5000.
        /// </summary>
        public ElementControl GetElementControlFromEvalExpression(string key)
        {
            uint val = 0;
            ElementControl foundEC = null;

            // Both wrappers must be present; otherwise the key is used as given.
            if (key.StartsWith("@(") && key.EndsWith(")"))
            {
                // Drops the two leading and one trailing characters: "@(x)" has length 4 and
                // becomes "x".
                key = key.Substring(2, key.Length - 1 - 2);
            }

            try
            {
                // The first occurrence is used, so an equipment prefix containing "control" would
                // split there.
                int alPos = key.IndexOf("control", StringComparison.Ordinal);
                if (alPos != -1)
                {
                    string keyOfEqu = key.Substring(0, alPos);


                    Equipment theEqu = null;


                    // Any prefix other than empty, "dc..." or "sa..." leaves no equipment and
                    // yields null.
                    if (String.IsNullOrEmpty(keyOfEqu))
                    {
                        theEqu = this;
                    }
                    else if (keyOfEqu.StartsWith("dc"))
                    {
                        // Example: prefix "dc2_" searches "es1_dc2_" from the energy system, which
                        // hands "dc2_" to its child.
                        theEqu = CompasMonitoringGlobals.Site.EnergySystem1.GetSubEquipmentByShort("es1_" + keyOfEqu);
                    }
                    else if (keyOfEqu.StartsWith("sa"))
                    {
                        // Example: site Id 1 and prefix "sa3_" search "s1_sa3_" from the site.
                        theEqu =
                            CompasMonitoringGlobals.Site.GetSubEquipmentByShort("s" +
                                                                                CompasMonitoringGlobals.Site.Id.
                                                                                    ToString(StringMgr.TheCultureInfo) +
                                                                                "_" + keyOfEqu);
                    }

                    // The number must fill the rest of the key after the word, within 1 to 5000.
                    if (TryParseAndWriteUInt(key.Substring(alPos + "control".Length), ref val, 1, 5000))
                    {
                        if (theEqu != null)
                        {
                            foundEC = theEqu.TableControl.GetByKeyNullIfNotFound(val);
                        }
                    }
                }
                return foundEC;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same resolution rules as GetElementControlFromEvalExpression, but splitting on the word
        /// "data" and reading TableData.
        /// </summary>
        public ElementData GetElementDataFromEvalExpression(string key)
        {
            uint val = 0;
            ElementData foundED = null;

            if (key.StartsWith("@(") && key.EndsWith(")"))
            {
                key = key.Substring(2, key.Length - 1 - 2);
            }

            try
            {
                // The first "data" in the key is used as the split point, so an equipment prefix
                // containing "data" would break the split.
                int alPos = key.IndexOf("data", StringComparison.Ordinal);
                if (alPos != -1)
                {
                    string keyOfEqu = key.Substring(0, alPos);

                    Equipment theEqu = null;


                    if (String.IsNullOrEmpty(keyOfEqu))
                    {
                        theEqu = this;
                    }
                    else if (keyOfEqu.StartsWith("dc"))
                    {
                        theEqu = CompasMonitoringGlobals.Site.EnergySystem1.GetSubEquipmentByShort("es1_" + keyOfEqu);
                    }
                    else if (keyOfEqu.StartsWith("sa"))
                    {
                        theEqu =
                            CompasMonitoringGlobals.Site.GetSubEquipmentByShort("s" +
                                                                                CompasMonitoringGlobals.Site.Id.
                                                                                    ToString(StringMgr.TheCultureInfo) +
                                                                                "_" + keyOfEqu);
                    }

                    // The equipment is checked before the parse here; the result is the same
                    // either way.
                    if (theEqu != null && TryParseAndWriteUInt(key.Substring(alPos + "data".Length), ref val, 1, 5000))
                    {
                        foundED = theEqu.TableData.GetByKeyNullIfNotFound(val);
                    }
                }
                return foundED;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Data states

        /// <summary>
        /// For each data element with an init-state function, it compares the current value text
        /// with the last stored one. On change it stores the value under "&lt;absolute
        /// path&gt;/data/&lt;id&gt;", for example "/site/1/dc/2/data/7", passes the rewrite flag
        /// and then clears it.
        /// </summary>
        private void CheckForDataStates()
        {
            // The try covers the whole loop, so one failing element stops the rest of this pass;
            // the next RefreshSlow tries again.
            try
            {
                foreach (ElementData ed in TableData.ItemsCopyCached)
                {
                    // Elements without an init-state function are never stored.
                    if (ed.FctInitState != null)
                    {
                        string value = ed.GetString();
                        object obj = ed.GetObjectAsIt();
                        // Boxed integers are rewritten with plain ToString() in place of
                        // GetString(), so the stored text is the bare number.
                        if (obj is uint)
                        {
                            value = obj.ToString();
                        }
                        else if (obj is int)
                        {
                            value = obj.ToString();
                        }
                        // Storing only on change keeps each unchanged value from being written
                        // again on every pass.
                        if (value != ed.LastStoredValue)
                        {
                            // Passing ForceStateRewrite lets one write go through even if the
                            // state store sees no change.
                            CompasMonitoringGlobals.StoredStates.AddOrUpdateState(
                                InternalStr.New(GetAbsolutePath() + "/data/" + ed.Id), value, TimeMgr.CachedNow, true,
                                ed.ForceStateRewrite);
                            ed.LastStoredValue = value;
                            ed.ForceStateRewrite = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
            }
        }

        #endregion

        public void AddStandardConnectedAssetLinks()
        {
        }

        public void RemoveEquipmentFromLinks()
        {
        }

        /// <summary>
        /// Applies all categories of a stored configuration with the internal-operation user,
        /// optionally to the whole subtree. Fake nodes are skipped, and failures are logged.
        /// </summary>
        public void LoadEquipmentConfiguration(EquipmentConfig startEquipmentConfig, bool recursive)
        {
            // A fake node's config is rebuilt empty on every access, so there is nothing stored to
            // load.
            if (IsFake)
            {
                return;
            }
            try
            {
                int tt1 = TimeMgr.CachedTickCount;
                // Description, alarm, config, data, data-record and control categories are all
                // enabled.
                UpdateConfigurationFromBase(startEquipmentConfig, true, true, true, true, true, recursive,
                                            AuthenticationMgr.UserInternalOperation);
                int tt2 = TimeMgr.CachedTickCount;
                int tt3 = tt2 - tt1;
                GC.KeepAlive(tt3);
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
            }
        }

        /// <summary>
        /// Each stored entry is applied only if this node has a live element with that id; stored
        /// entries without one are ignored. The other UpdateXFromBase methods follow the same rule.
        /// </summary>
        private void UpdateDataFromBase(EquipmentConfig equipmentConfig)
        {
            // Iterates the stored table, not the live one, so live elements without a stored entry
            // keep their current values.
            foreach (ElementDataBase tBase in equipmentConfig.TableDataBase)
            {
                if (TableData.Contains(tBase.Id))
                {
                    TableData[tBase.Id].LoadFromElementDataBase(tBase);
                }
            }
        }

        private void UpdateDescriptionFromBase(EquipmentConfig equipmentConfig)
        {
            foreach (ElementDescriptionBase tBase in equipmentConfig.TableDescriptionBase)
            {
                if (TableDescription.Contains(tBase.Id))
                {
                    TableDescription[tBase.Id].LoadFromElementDescriptionBase(tBase, CompasMonitoringGlobals.MyLicense);
                }
            }
        }

        private void UpdateAlarmFromBase(EquipmentConfig equipmentConfig)
        {
            foreach (ElementAlarmBase tBase in equipmentConfig.TableAlarmBase)
            {
                if (TableAlarm.Contains(tBase.Id))
                {
                    TableAlarm[tBase.Id].LoadFromAlarmBase(tBase);
                }
            }
        }

        /// <summary>
        /// The id range is inclusive, and 0 for either bound means every stored entry.
        /// </summary>
        private void UpdateConfigFromBase(EquipmentConfig equipmentConfig, uint fromId, uint toId)
        {
            foreach (ElementConfigBase tBase in equipmentConfig.TableConfigBase)
            {
                // Example: 900 and 999 would apply only stored config entries numbered 900 to 999,
                // such as the PLC counts 901 and 902.
                if (fromId == 0 || toId == 0 || (tBase.Id >= fromId && tBase.Id <= toId))
                {
                    if (TableConfig.Contains(tBase.Id))
                    {
                        TableConfig[tBase.Id].LoadFromElementConfigBase(tBase, CompasMonitoringGlobals.MyLicense);
                    }
                }
            }
        }

        private void UpdateControlFromBase(EquipmentConfig equipmentConfig)
        {
            foreach (ElementControlBase tBase in equipmentConfig.TableControlBase)
            {
                if (TableControl.Contains(tBase.Id))
                {
                    TableControl[tBase.Id].LoadFromElementControlBase(tBase, CompasMonitoringGlobals.MyLicense);
                }
            }
        }

        /// <summary>
        /// Applies the chosen categories in a fixed order: config, description, alarm, data, then
        /// controls. Each needs write permission for the user. With recursion, each child gets the
        /// sub-config found under its relative path inside the given config, so the config tree
        /// mirrors the equipment tree.
        /// </summary>
        private void UpdateConfigurationFromBase(EquipmentConfig startEquipmentConfig, bool description, bool alarm,
                                                 bool configuration, bool data, bool dataRecord, bool recursive,
                                                 UserInfo user)
        {
            // Config values load before descriptions and alarms, so settings that add or change
            // other elements are in effect before those are applied.
            if (configuration && IsWriteAllowed(user))
            {
                UpdateConfigFromBase(startEquipmentConfig, 0, 0);
            }
            if (description && IsWriteAllowed(user))
            {
                UpdateDescriptionFromBase(startEquipmentConfig);
            }
            if (alarm && IsWriteAllowed(user))
            {
                UpdateAlarmFromBase(startEquipmentConfig);
            }
            if (data && IsWriteAllowed(user))
            {
                UpdateDataFromBase(startEquipmentConfig);
            }
            if (dataRecord)
            {
                IsWriteAllowed(user);
            }
            // Controls follow the configuration flag and load after everything else.
            if (configuration && IsWriteAllowed(user))
            {
                UpdateControlFromBase(startEquipmentConfig);
            }
            // Children always recurse further, since true is passed down.
            if (recursive)
            {
                for (int i = 0; i < ListOfSubEquipment.Count; i++)
                {
                    // GetOrCreateEquipmentConfig builds a missing child config instead of skipping
                    // the child.
                    ListOfSubEquipment[i].UpdateConfigurationFromBase(
                        startEquipmentConfig.GetOrCreateEquipmentConfig(ListOfSubEquipment[i].GetRelPath()),
                        description, alarm, configuration, data, dataRecord, true, user);
                }
            }
        }

        #region UI
        /// <summary>
        /// Groups and subgroups of this node's five element tables only; the recursive variant
        /// below includes the subtree.
        /// </summary>
        public Dictionary<IStrPtr, List<IStrPtr>> UiGroupsAndSubGroupsForComboboxStringsPtr(bool sortAscending)
        {
            Dictionary<IStrPtr, List<IStrPtr>> grSub = new Dictionary<IStrPtr, List<IStrPtr>>();
            AddUiGroupsAndSubGroupsForComboboxToDicoPtr(grSub, false);
            if (sortAscending)
            {
                grSub = SortGroupSubgroupDictionnary(grSub);
            }
            return grSub;
        }

        /// <summary>
        /// Returns a new dictionary with groups added in ascending text order. Each subgroup list
        /// is sorted in place, so the input dictionary's lists are reordered too. String.Compare
        /// without options is culture-sensitive.
        /// </summary>
        public static Dictionary<IStrPtr, List<IStrPtr>> SortGroupSubgroupDictionnary(
            Dictionary<IStrPtr, List<IStrPtr>> dico)
        {
            List<IStrPtr> groupsList = new List<IStrPtr>();

            foreach (IStrPtr aKey in dico.Keys)
            {
                groupsList.Add(aKey);
            }

            groupsList.Sort(
                delegate(IStrPtr x, IStrPtr y) { return String.Compare(x.Str, y.Str); });

            Dictionary<IStrPtr, List<IStrPtr>> sortedDico = new Dictionary<IStrPtr, List<IStrPtr>>();

            foreach (IStrPtr aKey in groupsList)
            {
                sortedDico.Add(aKey, dico[aKey]);
                // The group order is carried only by the insertion order into the new dictionary.
                sortedDico[aKey].Sort(
                    delegate(IStrPtr x, IStrPtr y) { return String.Compare(x.Str, y.Str); });
            }
            return sortedDico;
        }

        /// <summary>
        /// Each table adds its groups and subgroups into the shared dictionary; with recursion
        /// every descendant adds into the same one.
        /// </summary>
        private void AddUiGroupsAndSubGroupsForComboboxToDicoPtr(Dictionary<IStrPtr, List<IStrPtr>> dico, bool recursive)
        {
            TableDescription.AddGroupAndSubGroups(dico);
            TableAlarm.AddGroupAndSubGroups(dico);
            TableData.AddGroupAndSubGroups(dico);
            TableConfig.AddGroupAndSubGroups(dico);
            TableControl.AddGroupAndSubGroups(dico);

            if (recursive)
            {
                foreach (Equipment equ in ListOfSubEquipment)
                {
                    equ.AddUiGroupsAndSubGroupsForComboboxToDicoPtr(dico, true);
                }
            }
        }

        /// <summary>
        /// Appends the subtree in pre-order, excluding this node: children A (with child A1) and B
        /// give A, A1, B.
        /// </summary>
        public void AppendSubEquipmentToListOrderedLikeTree(List<Equipment> list)
        {
            foreach (Equipment sub in ListOfSubEquipment)
            {
                list.Add(sub);
                sub.AppendSubEquipmentToListOrderedLikeTree(list);
            }
        }


        /// <summary>
        /// Same as UiGroupsAndSubGroupsForComboboxStringsPtr but gathers from the whole subtree.
        /// </summary>
        public Dictionary<IStrPtr, List<IStrPtr>> UiGroupsAndSubGroupsForComboboxStringsRecursivePtr(bool sortAscending)
        {
            Dictionary<IStrPtr, List<IStrPtr>> grSub = new Dictionary<IStrPtr, List<IStrPtr>>();
            AddUiGroupsAndSubGroupsForComboboxToDicoPtr(grSub, true);
            if (sortAscending)
            {
                grSub = SortGroupSubgroupDictionnary(grSub);
            }
            return grSub;
        }
        #endregion

        /// <summary>
        /// "inherit" means use the nearest ancestor's setting; only the site node exposes it for
        /// editing.
        /// </summary>
        public string TrapTargetIPs = "inherit";

        /// <summary>
        /// Climbs while the value is "inherit". A root that also holds "inherit" returns "inherit"
        /// itself.
        /// </summary>
        public string TrapTargetIPsMod
        {
            get
            {
                if (TrapTargetIPs == "inherit" && ParentEquipment != null)
                {
                    return ParentEquipment.TrapTargetIPsMod;
                }
                return TrapTargetIPs;
            }
        }

        #region Alarm computation

        /// <summary>
        /// Entry point of the periodic pass. It is skipped entirely while device discovery runs,
        /// and it clears the site-wide removal flag only after a pass has finished.
        /// </summary>
        public void StartRecursiveRefreshslow()
        {
            try
            {
                // During discovery nothing is refreshed, and the site-wide flag stays up until a
                // later pass runs.
                if (!CompasMonitoringGlobals.CanOpenMgr.IsDiscoveringDevices())
                {
                    // For the first 5 seconds of uptime alarms are not evaluated; the rest of the
                    // pass still runs.
                    bool alarmUpdate = TimeMgr.GetUpTime().TotalSeconds > 5;
                    RecursiveRefreshSlow(alarmUpdate);
                    // Cleared after the pass, during which every node marked with NeedRefreshSub
                    // has had its children purged.
                    CompasMonitoringGlobals.SiteMgr.SomeEquipmentMustBeRemovedBeforeAddingNew = false;
                }
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
            }
        }

        /// <summary>
        /// Children first, from a snapshot, so that when this node merges alarms it reads children
        /// that are already up to date and removals during the pass do not disturb the loop.
        /// </summary>
        private void RecursiveRefreshSlow(bool updateAlarmStatus)
        {
            try
            {
                var equList = ListOfSubEquipment.ItemsCopyCached;
                foreach (Equipment equ in equList)
                {
                    equ.RecursiveRefreshSlow(updateAlarmStatus);
                }
                RefreshSlow();
                // Alarm evaluation follows RefreshSlow, so it runs after the proxy refresh of the
                // same pass.
                if (updateAlarmStatus)
                {
                    UpdateAlarmTableAndStatus();
                }
                // Pending removals are handled last, after this node's children have had their
                // pass.
                if (NeedRefreshSub)
                {
                    RefreshSubElements(false);
                }
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
            }
        }

        /// <summary>
        /// Acknowledges every alarm that is on and not yet acknowledged, children first when
        /// recursive; alarms that are off are left alone. Errors are logged.
        /// </summary>
        public void AckAllActiveAlarm(bool recursive)
        {
            try
            {
                if (recursive)
                {
                    foreach (Equipment equ in ListOfSubEquipment.ItemsCopyCached)
                    {
                        equ.AckAllActiveAlarm(true);
                    }
                }

                foreach (ElementAlarm elem in TableAlarm.ItemsCopyCached)
                {
                    // Already acknowledged alarms are skipped, so repeated calls do not
                    // acknowledge them again.
                    if (elem.IsOn && !elem.IsAcked)
                    {
                        elem.SetAcknowledge(true);
                    }
                }
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
            }
        }

        /// <summary>
        /// Purges children marked for removal and then lowers NeedRefreshSub. The removals raise
        /// the flag again on the way, so the flag must be cleared after them.
        /// </summary>
        private void RefreshSubElements(bool recursive)
        {
            CheckSubEquipmentToRemove();

            // Only this node's flag is lowered; the site-wide flag is handled by
            // StartRecursiveRefreshslow.
            NeedRefreshSub = false;

            if (recursive)
            {
                foreach (Equipment equ in ListOfSubEquipment)
                {
                    equ.RefreshSubElements(true);
                }
            }
        }

        #endregion

        #region Data reset
        /// <summary>
        /// Only with a proxy: each table is emptied and then refilled by the proxy, in order, then
        /// the linkables. Afterwards all four posting flags are raised so every channel resends,
        /// and InitTablesDone is set.
        /// </summary>
        public void InitTableAll()
        {
            // Without a proxy the tables and flags are left as they are.
            if (Proxy != null)
            {
                if (TableDescription != null)
                {
                    TableDescription.Clear();
                }
                Proxy.InitTableDescription();

                if (TableAlarm != null)
                {
                    TableAlarm.Clear();
                }
                Proxy.InitTableAlarm();

                if (TableData != null)
                {
                    TableData.Clear();
                }
                Proxy.InitTableData();

                if (TableConfig != null)
                {
                    TableConfig.Clear();
                }
                Proxy.InitTableConfig();

                if (TableControl != null)
                {
                    TableControl.Clear();
                }
                Proxy.InitTableControl();
                Proxy.InitTableLinkables();


                // Does nothing here.
                CorrectEventsStringPtrs();

                // Raising every channel flag makes the posting checks report pending work after
                // the rebuild.
                NewEventsToPostToPrimary = true;
                NewEventsToPostToSecondary = true;
                NewEventsToSendByMqtt1 = true;
                NewEventsToSendByMqtt2 = true;
                InitTablesDone = true;
            }
        }

        public void CorrectEventsStringPtrs()
        {
        }

        /// <summary>
        /// Unlinks every element of the five tables without removing it from the stored
        /// configuration. Each loop iterates the ListOfKeysCached snapshot rather than the live
        /// table.
        /// </summary>
        public void UnlinkAllElements()
        {
            if (TableDescription != null)
            {
                // A null table is skipped, as on equipment whose InitEquipment stopped early.
                foreach (uint aKey in TableDescription.ListOfKeysCached)
                {
                    TableDescription[aKey].UnLinkFromEquipment(false);
                }
            }
            if (TableAlarm != null)
            {
                foreach (uint aKey in TableAlarm.ListOfKeysCached)
                {
                    TableAlarm[aKey].UnLinkFromEquipment(false);
                }
            }
            if (TableData != null)
            {
                foreach (uint aKey in TableData.ListOfKeysCached)
                {
                    TableData[aKey].UnLinkFromEquipment(false);
                }
            }
            if (TableConfig != null)
            {
                foreach (uint aKey in TableConfig.ListOfKeysCached)
                {
                    TableConfig[aKey].UnLinkFromEquipment(false);
                }
            }
            if (TableControl != null)
            {
                foreach (uint aKey in TableControl.ListOfKeysCached)
                {
                    TableControl[aKey].UnLinkFromEquipment(false);
                }
            }
        }

        /// <summary>
        /// Unlinks only elements created through the MQTT API by the given script id, optionally
        /// removing them from the stored configuration and optionally across the subtree.
        /// </summary>
        public void UnlinkAllScriptedElements(int scriptId, bool removeFromConfig, bool recursive)
        {
            if (TableDescription != null)
            {
                foreach (uint aKey in TableDescription.ListOfKeysCached)
                {
                    ElementDescription ed = TableDescription[aKey];
                    // Both conditions are needed: elements from other sources or other scripts
                    // stay linked.
                    if (ed.IsCreatedBy == CreatedBy.MqttApi && ed.ScriptId == scriptId)
                    {
                        ed.UnLinkFromEquipment(removeFromConfig);
                    }
                }
            }
            if (TableAlarm != null)
            {
                foreach (uint aKey in TableAlarm.ListOfKeysCached)
                {
                    ElementAlarm ea = TableAlarm[aKey];
                    if (ea.IsCreatedBy == CreatedBy.MqttApi && ea.ScriptId == scriptId)
                    {
                        ea.UnLinkFromEquipment(removeFromConfig);
                    }
                }
            }
            if (TableData != null)
            {
                foreach (uint aKey in TableData.ListOfKeysCached)
                {
                    ElementData ed = TableData[aKey];
                    if (ed.IsCreatedBy == CreatedBy.MqttApi && ed.ScriptId == scriptId)
                    {
                        ed.UnLinkFromEquipment(removeFromConfig);
                    }
                }
            }
            if (TableConfig != null)
            {
                foreach (uint aKey in TableConfig.ListOfKeysCached)
                {
                    ElementConfig ec = TableConfig[aKey];
                    if (ec.IsCreatedBy == CreatedBy.MqttApi && ec.ScriptId == scriptId)
                    {
                        ec.UnLinkFromEquipment(removeFromConfig);
                    }
                }
            }
            if (TableControl != null)
            {
                foreach (uint aKey in TableControl.ListOfKeysCached)
                {
                    ElementControl ec = TableControl[aKey];
                    if (ec.IsCreatedBy == CreatedBy.MqttApi && ec.ScriptId == scriptId)
                    {
                        ec.UnLinkFromEquipment(removeFromConfig);
                    }
                }
            }

            // Children are handled after this node when recursing.
            if (recursive)
            {
                foreach (Equipment equ in ListOfSubEquipment)
                {
                    equ.UnlinkAllScriptedElements(scriptId, removeFromConfig, true);
                }
            }
        }



        #endregion

        /// <summary>
        /// Splits an equipment path of the form "/parent.../tag/id" into its parent path, tag and
        /// numeric id.
        /// </summary>
        public class InfoFromEquPath
        {
            public string EquPath;
            public string ParentPath = "";
            public uint EquId;
            public bool Valid = true;
            public string EquTag;

            /// <summary>
            /// Example: "/a/1/b/2" gives EquId 2, EquTag "b" and ParentPath "/a/1"; "/b/2" gives
            /// ParentPath "". Fewer than three parts, or a last part that is not a uint of at least
            /// 1, sets Valid to false and leaves the later fields unset.
            /// </summary>
            public InfoFromEquPath(string equPath)
            {
                EquPath = equPath;
                // The leading "/" yields an empty first part, which the ParentPath loop skips by
                // starting at index 1.
                string[] parts = EquPath.Split(new[] { '/' });
                if (parts.Length < 3)
                {
                    Valid = false;
                    return;
                }
                // An id of 0 is rejected by the lower bound of 1.
                if (!TryParseAndWriteUInt(parts[parts.Length - 1], ref EquId, 1, UInt32.MaxValue))
                {
                    Valid = false;
                    return;
                }
                EquTag = parts[parts.Length - 2];
                // Rebuilds the parent path from the parts between the leading empty part and the
                // last two.
                for (int i = 1; i < parts.Length - 2; i++)
                {
                    ParentPath = ParentPath + "/" + parts[i];
                }
            }
        }

    }
}
