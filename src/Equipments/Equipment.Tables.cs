/*
 * Part of the Equipment class that keeps its element tables (description, alarm, data, config,
 * control) and walks its tree of sub-equipments. The proxy fills the tables through InitTableAll,
 * while the event table and event history come from an EquipmentConfig fetched lazily from the
 * site config. Slow refreshes and alarm updates run depth first, children before parent, and are
 * skipped while device discovery is running. Removal is two-step: an Absent status or an explicit
 * flag sets MustBeRemoved, which spreads to children and flags the parent's NeedRefreshSub, and
 * the parent's RefreshSubElements later drops the flagged children and re-sorts the list.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Devices;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments.Parts;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments {
    public abstract partial class Equipment: IDevice {

        /// <summary>
        /// Without a proxy this does nothing, so equipment with no proxy keeps whatever values its
        /// tables already hold.
        /// </summary>
        public void RefreshSlow() {
            if (Proxy != null)
            {
                Proxy.RefreshSlow();
            }
        }
        public EquipmentConfig EquipmentConfig {
            get
            {
                // Fake equipment gets a new, uncached config on every read, so events added
                // through one read are not seen by the next.
                if (IsFake)
                    return new EquipmentConfig(this.CompasMonitoringGlobals, null, null, 0);
                
                // The lookup result is cached after the first success and never fetched again; a
                // null result throws, so TableEvent and GetLastEvents can throw too.
                if(_equipmentConfig == null) {
                    var eqCfg = this.CompasMonitoringGlobals.SiteConfig.GetOrCreateEquipmentConfig(GetAbolutePath());
                    if(eqCfg != null) {
                        _equipmentConfig = eqCfg;
                    }
                    else {
                        throw new Exception("Unable to create EquipmentConfig");
                    }
                }
                return _equipmentConfig;
            }
        }
        /// <summary>
        /// These five tables are filled by the proxy in InitTableAll; events are not stored here
        /// but in EquipmentConfig.
        /// </summary>
        private CollectionOfElements<ElementDescription> _tableDescription;
        private CollectionOfElements<ElementAlarm> _tableAlarm;
        private CollectionOfElements<ElementData> _tableData;
        private CollectionOfElements<ElementConfig> _tableConfig;
        private CollectionOfElements<ElementControl> _tableControl;
        private string _parentPath;
        private string _parentXPath;
        public CollectionOfElements<ElementDescription> TableDescription 
        { 
            get { return _tableDescription;  }
            set { _tableDescription = value; }
        }
        public CollectionOfElements<ElementAlarm> TableAlarm 
        { 
            get { return _tableAlarm;  }
            set { _tableAlarm = value; }
        }
        public CollectionOfElements<ElementData> TableData 
        { 
            get { return _tableData;  }
            set { _tableData = value; }
        }
        /// <summary>
        /// Unlike the other tables this one has no setter, because it belongs to the
        /// EquipmentConfig rather than to this object.
        /// </summary>
        public CollectionOfElements<ElementEvent> TableEvent 
        { 
            get { return EquipmentConfig.TableEventBase;  }
        }
        public List<ElementEvent> GetLastEvents(uint max) {
            return EquipmentConfig.GetLastEventsDesc(max);
        }
        public CollectionOfElements<ElementConfig> TableConfig 
        { 
            get { return _tableConfig;  }
            set { _tableConfig = value; }
        }
        public CollectionOfElements<ElementControl> TableControl 
        { 
            get { return _tableControl;  }
            set { _tableControl = value; }
        }
        public string ParentPath
        { 
            get { return _parentPath;  }
            set { _parentPath = value; }
        }
        public string ParentXPath 
        { 
            get { return _parentXPath;  }
            set { _parentXPath = value; }
        }

        public Elements.SomeEnum.Status Status { 
            get { return _status; }
            // Only a real change acts. Moving to Absent with AutoRemoveIfAbsent set raises
            // MustBeRemoved, and a later return to another status does not clear it.
            set {
                if(value != _status) {
                    _status = value;
                    if(_status == Elements.SomeEnum.Status.Absent && AutoRemoveIfAbsent)
                        MustBeRemoved = true;
                }
            }
        }
        public Elements.SomeEnum.DevStatus DevStatus {
            // Only two outcomes: Absent maps to Absent and every other status, whatever it is,
            // maps to Ok.
            get {
                if(Status == Elements.SomeEnum.Status.Absent)
                    return Elements.SomeEnum.DevStatus.Absent;
                return Elements.SomeEnum.DevStatus.Ok;
            }
        }
        /// <summary>
        /// Default hooks report that the device was not handled; subclasses override them to react
        /// to devices appearing or leaving.
        /// </summary>
        public virtual bool NotifyNewIDevice(IDevice devNew) {
            return false;
        }
        public virtual bool NotifyRemovalOfIDevice(IDevice devNew) {
            return false;
        }
        public Dictionary<string, IEntry> Entries {
            get {
                // The dictionary is rebuilt on each read, so a caller using it several times
                // should keep the returned reference rather than read Entries again.
                UpdateEntries();
                return _entries;
            }
        }
        /// <summary>
        /// Data, description and config keys share one dictionary, so a key repeated across these
        /// tables makes Add throw. A new dictionary is made on every read of Entries, so that two
        /// threads reading them at once (two requests of /entries.txt, for one) never fill or walk
        /// the same one; the tables are walked on their cached copies, as a proxy may add elements
        /// to them meanwhile.
        /// </summary>
        public void UpdateEntries() {
            var entries = new Dictionary<string, IEntry>();
            // TableData, TableDescription and TableConfig must all be set before Entries is read;
            // a null table throws NullReferenceException here.
            foreach(ElementData data in TableData.ItemsCopyCached) {
                entries.Add(data.Key, data);
            }
            foreach(ElementDescription desc in this.TableDescription.ItemsCopyCached) {
                entries.Add(desc.Key, desc);
            }
            foreach(ElementConfig conf in this.TableConfig.ItemsCopyCached) {
                entries.Add(conf.Key, conf);
            }
            // The dictionary is published only after it is full, so a reader of _entries sees
            // either the previous set or the complete new one.
            this._entries = entries;
        }

        public string TrapTargetIPsMod {
            get {
                // "inherit" is resolved by walking up the parents. Example: child "inherit",
                // parent "inherit", grandparent "L" gives "L"; a root equipment set to "inherit"
                // returns the literal "inherit".
                if(this.TrapTargetIPs == "inherit") {
                    if(this.ParentEquipment != null) {
                        return this.ParentEquipment.TrapTargetIPsMod;
                    }
                }
                return this.TrapTargetIPs;
            }
        }
        public void RecursiveRefreshSlow() {
            try {
                // While the first CAN channel is discovering devices, the whole subtree is skipped
                // for this pass.
                if(!CompasMonitoringGlobals.CANChannels[0].IsDiscoveringDevices()) {
                    foreach(Equipment eqpt in ListOfSubEquipment) {
                        // The child updates its own alarms and status at the end of its pass (once
                        // a pass: the set/clear delays count passes), before this equipment does.
                        eqpt.RecursiveRefreshSlow();
                        // A child whose list was changed during its own pass has it pruned and
                        // re-sorted right away, before this equipment refreshes.
                        if(eqpt.NeedRefreshSub)
                            eqpt.RefreshSubElements(false);
                    }
                    RefreshSlow();
                    // Example: at an uptime of 3 s only RefreshSlow runs; from just past 5 s on,
                    // alarms and status are updated as well.
                    if(CompasMonitoringGlobals.Time.GetUptime().TotalSeconds > 5) {     // don't call UpdateAlarmTableAndStatus before the first refreshslow of all has been made
                        UpdateAlarmTableAndStatus();
                    }
                    if(NeedRefreshSub)
                        RefreshSubElements(false);
                }
            }
            catch(Exception ex) {
                // An exception ends this equipment's pass: remaining children, its own refresh and
                // alarm update are skipped until the next pass.
                CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
            }
        }
        /// <summary>
        /// Same walk as RecursiveRefreshSlow but without RefreshSlow and without the uptime gate,
        /// so alarms are recomputed from current values only.
        /// </summary>
        public void RecursiveUpdateAlarmTableAndStatus() {
            try {
                if(!CompasMonitoringGlobals.CANChannels[0].IsDiscoveringDevices()) {
                    foreach(Equipment eqpt in ListOfSubEquipment) {
                        eqpt.RecursiveUpdateAlarmTableAndStatus();
                        if(eqpt.NeedRefreshSub)
                            eqpt.RefreshSubElements(false);
                    }
                    UpdateAlarmTableAndStatus();
                    if(NeedRefreshSub)
                        RefreshSubElements(false);
                }
            }
            catch(Exception ex) {
                CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
            }
        }
        public void RefreshSubElements(bool recursive) {
            // Flagged children are removed before sorting, so the sorter never sees them; removing
            // sets NeedRefreshSub, and clearing it afterwards keeps that from forcing another
            // pass.
            CheckSubEquipmentToRemove();
            ListOfSubEquipment.Sort(new MyEquipmentSorter());
            NeedRefreshSub = false;
            if(recursive) {
                // Recursion walks the already pruned list, so removed children are not visited.
                foreach(Equipment eqpt in ListOfSubEquipment) {
                    eqpt.RefreshSubElements(true);
                }
            }
        }
        public void InitTableAll() 
        {
            // Create 5 tables
            
            if(Proxy != null) {
                // Each table is cleared just before the proxy's matching Init call, so calling
                // InitTableAll again rebuilds the tables instead of stacking elements on the old
                // ones.
                if(TableDescription != null)   TableDescription.Clear();
                Proxy.InitTableDescription();
                if(TableAlarm != null)         TableAlarm.Clear();
                Proxy.InitTableAlarm();
                if(TableData != null)          TableData.Clear();
                Proxy.InitTableData();
                if(TableConfig != null)        TableConfig.Clear();
                Proxy.InitTableConfig();
                if(TableControl != null)       TableControl.Clear();
                Proxy.InitTableControl();
                // Must come after every Init call, since it walks the filled tables; it needs
                // description, data, config and control tables to be non-null.
                AutoDisableUnderDevFeatures();
                // Both flags are raised so that events are posted again to the primary and
                // secondary targets after a rebuild.
                this.NewEventsToPostToPrimary = true;
                this.NewEventsToPostToSecondary = true;
            }
        }
        public void ClearAllTable() {
            if(TableDescription != null)   TableDescription.Clear();
            if(TableAlarm != null)         TableAlarm.Clear();
            if(TableData != null)          TableData.Clear();
            if(TableConfig != null)        TableConfig.Clear();
            if(TableControl != null)       TableControl.Clear();
        }
        public void AutoDisableUnderDevFeatures() {
            var hasUnderDevLicense = CompasMonitoringGlobals.MyLicense.HasOption(SomeEnum.LicOptions.UnderDev);
            // Elements are only ever disabled here, never re-enabled; the alarm table is not
            // checked.
            if(!hasUnderDevLicense) {
                foreach(ElementDescription elt in TableDescription) {
                    if(elt.RequLic == SomeEnum.LicOptions.UnderDev) elt.Disabled = true;
                }
                foreach(ElementData elt in TableData) {
                    if(elt.RequLic == SomeEnum.LicOptions.UnderDev) elt.Disabled = true;
                }
                foreach(ElementConfig elt in TableConfig) {
                    if(elt.RequLic == SomeEnum.LicOptions.UnderDev) elt.Disabled = true;
                }
                foreach(ElementControl elt in TableControl) {
                    if(elt.RequLic == SomeEnum.LicOptions.UnderDev) elt.Disabled = true;
                }
            }
        }

        public uint Id {
            get { return _id; }
            // Changing the id recomputes the stored paths of every descendant.
            set { _id = value; RefreshIDs(); }
        }
        protected void RefreshIDs() {
            try {
                for(int i = 0; i < this.ListOfSubEquipment.Count; i++) {
                    // Each child's parent path is this equipment's parent path plus its relative
                    // path. Example: ParentPath "" and GetRelPath "/a" give the child "/a"; the
                    // grandchild then gets "/a" plus the child's relative path.
                    ListOfSubEquipment[i].ParentPath = ParentPath + GetRelPath();
                    ListOfSubEquipment[i].ParentXPath = ParentXPath + GetRelXPath();
                    ListOfSubEquipment[i].RefreshIDs();
                }
            }
            catch(Exception ex) {
                // An exception stops the walk and is logged; children not yet reached keep their
                // old paths.
                CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
            }
        }

        public string ObjectToString( object o ) {
            // null gives "Error"; double and float use TheCultureInfo so their decimal separator
            // does not follow the machine's culture, while other types use their own ToString.
            if(o == null)
                return "Error";
            if(o is double)
                return ((double) o).ToString(CompasStaticVars.TheCultureInfo);
            if(o is float)
                return ((float) o).ToString(CompasStaticVars.TheCultureInfo);
            return o.ToString();
        }

        public void AddStandardEquipmentControl() {
            // The created elements are not kept here; passing this to each constructor is what
            // ties them to this equipment. Ids 501 to 522 are fixed, so another element of the
            // control table must not reuse them.
            new ElementControl(this, 501, "Clear My Events", "Event", "", (string a) => { ClearMyEvents(true); return SomeEnum.SetValueCode.CommandExecuted; }, "By writing '1' to this control element, all the events of this equipment will be cleared.",     false, null);
            new ElementControl(this, 502, "Clear All Events", "Event", "", (string a) => { this.ClearMyEventsAndChildEvents(); return SomeEnum.SetValueCode.CommandExecuted; }, "By writing '1' to this control element, all the events of this equipment and all the events of all the sub-equipments will be cleared.", false, null);
            // The written text becomes the event name; the getter supplies a default text to show
            // for this control.
            new ElementControl(this, 511, "Add Event", "Event", "", (string value) => { this.AddEvent(new ElementEvent(GetUniqueEventId(), value, Elements.SomeEnum.SeverityType.None)); return SomeEnum.SetValueCode.CommandExecuted; }, "This control element adds an event of severity none. The event name is the text written to this control element",  true, () => { return "Test Event";} );
            new ElementControl(this, 512, "Add Major Event", "Event", "", (string value) => { this.AddEvent(new ElementEvent(GetUniqueEventId(), value, Elements.SomeEnum.SeverityType.Major)); return SomeEnum.SetValueCode.CommandExecuted; }, "This control element adds an event of severity major. The event name is the text written to this control element", true, () => { return "Test Major Event";} );
            new ElementControl(this, 521, "Reset Default Names And Groups", "Advanced", "", (string a) => { this.ResetDefaultNamesGroupsSubgroups(); return SomeEnum.SetValueCode.CommandExecuted; }, "This control element resets all the element Names, Groups and Subgroups to default values for this equipment", false, null);
            new ElementControl(this, 522, "Reset Default Names And Groups Recursive", "Advanced", "", (string a) => { this.ResetDefaultNamesGroupsSubgroupsRecursive(); return SomeEnum.SetValueCode.CommandExecuted; }, "This control element resets all the element Names, Groups and Subgroups to default values for this equipment and all sub equipments", false, null);
        }
        public void ResetDefaultNamesGroupsSubgroups() {
            foreach(ElementDescription elt in TableDescription) elt.ResetDefaultNameGroupSubGroup();
            foreach(ElementAlarm elt in TableAlarm) elt.ResetDefaultNameGroupSubGroup();
            foreach(ElementData elt in TableData) elt.ResetDefaultNameGroupSubGroup();
            foreach(ElementConfig elt in TableConfig) elt.ResetDefaultNameGroupSubGroup();
            foreach(ElementControl elt in TableControl) elt.ResetDefaultNameGroupSubGroup();
        }
        public void ResetDefaultNamesGroupsSubgroupsRecursive()
        {
            ResetDefaultNamesGroupsSubgroups();
            // Only this list is locked while recursing; each child locks its own list, so locks
            // are taken top-down.
            lock(ListOfSubEquipment) {
                foreach(Equipment sub in ListOfSubEquipment) {
                    sub.ResetDefaultNamesGroupsSubgroupsRecursive();
                }
            }
        }
        public void ResetDefaultGroups() {
            // Only description elements get their group reset; the other tables are walked without
            // any change.
            foreach(ElementDescription element in TableDescription) element.ResetDefaultGroup();
            foreach(ElementAlarm   element in TableAlarm)           { }
            foreach(ElementData    element in TableData)            { }
            foreach(ElementConfig  element in TableConfig)          { }
            foreach(ElementControl element in TableControl)         { }
        }

        /// <summary>
        /// This function manages removal of this sub equipment. It directly removes it from the list of
        /// sub equipments of this equipment, notifies the inventory of the removal, marks the sub equipments
        /// for refresh and removes the parts of the removed equipment
        /// </summary>
        public void RemoveSubEquipment(Equipment theEqu) {
            // Removing equipment that is not in the list does nothing, so calling this twice for
            // the same child is harmless.
            if(ListOfSubEquipment.Contains(theEqu)) {
                ListOfSubEquipment.Remove(theEqu);
                CompasMonitoringGlobals.Devices.NotifyInventoryOfEquipmentRemoval(theEqu);
                NeedRefreshSub = true;
                ExecuteOnSubEquipmentListChanged();
                // Parts are removed only when there are some.
                if(theEqu.m_Parts.Count > 0)
                    theEqu.m_Parts.RemoveAll();
            }
        }
        public virtual void ExecuteOnSubEquipmentListChanged() {
        }
        public bool MustBeRemoved {
            // Any assignment, true or false, flags the parent for refresh and forces true onto
            // every child, so setting false clears this equipment only.
            get { return _mustBeRemoved; }
            set { 
                _mustBeRemoved = value;
                if(ParentEquipment != null) {
                    ParentEquipment.NeedRefreshSub = true;
                }
                foreach(Equipment eqpt in ListOfSubEquipment) {
                    eqpt.MustBeRemoved = true;
                }
            }
        }
        public void CheckSubEquipmentToRemove() {
            // Flagged children are collected first and removed afterwards, because removing from
            // ListOfSubEquipment while the foreach walks it would throw InvalidOperationException.
            List<Equipment> toDelete = new List<Equipment>();
            foreach(Equipment Eqpt in ListOfSubEquipment) {
                if(Eqpt.MustBeRemoved)
                    toDelete.Add(Eqpt);
            }
            for(int i = 0; i < toDelete.Count; i++) {
                NeedRefreshSub = true;
                RemoveSubEquipment(toDelete[i]);
            }
        }
        public void SetMustBeRemovedIfAbsentRecursive() {
            foreach(Equipment eqpt in ListOfSubEquipment) {
                // Children are handled first, so a whole absent subtree is flagged from the bottom
                // up.
                eqpt.SetMustBeRemovedIfAbsentRecursive();
            }
            if(!Present && this.Status != SomeEnum.Status.Absent) {
                // Going through the Status setter may already set MustBeRemoved when
                // AutoRemoveIfAbsent is true.
                Status = SomeEnum.Status.Absent;
            }
            // Unlike the Status setter, this flags any absent equipment for removal whatever
            // AutoRemoveIfAbsent holds.
            if(Status == SomeEnum.Status.Absent) {
                MustBeRemoved = true;
            }
        }
        public void AddStandardEquipmentDescriptionReference(uint descriptionId, uint referenceId) {
            // An id of zero skips that element, so a caller can add only the description or only
            // the reference.
            if(descriptionId != 0) {
                new ElementDescription(this, descriptionId, "Description", "Description", "", () => { return CustomerDescription;  }, (string value) => { CustomerDescription = value; return SomeEnum.SetValueCode.Ok; }, "A free text zone to write a system description");
            }
            if(referenceId != 0) {
                new ElementDescription(this, referenceId, "Reference", "Description", "", () => { return CustomerReference;  }, (string value) => { CustomerReference = value; return SomeEnum.SetValueCode.Ok; }, "A free text zone to write the customer reference of the system");
            }
        }

        public void AddStandardEquipmentAlarm() {
        }

        public void AddStandardEquipmentData() {
        }
    }
}
