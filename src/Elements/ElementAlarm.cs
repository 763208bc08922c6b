using System;
using System.Xml;
using System.Windows.Forms;

using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Elements
{
    /// <summary>
    /// An alarm that can be bind to exact one equipment
    /// </summary>
    public class ElementAlarm : ElementAlarmBase, IElementNameGroupSubGroupWithDefault, ILinkableToEquipment, IElementNameGroupSubGroup, IElementId, IHelp
    {
        private Features.Strings.IStrPtr _helpPtr;

        /// <summary>
        /// The help text as a translatable text (IHelp).
        /// </summary>
        Features.Strings.IStrPtr IHelp.Help { get { return ElementStrPtr.Of(Help, ref _helpPtr); } }


        /// <summary>
        /// This class only stores the rule; it never invokes it.
        /// </summary>
        public delegate bool ActivationRules();

        // Special alarm that is used for computing alarm summary
        public static uint AlarmSummaryId;

        /// <summary>
        /// Help explaining the alarm
        /// </summary>
        public string Help;

        /// <summary>
        /// Fixing action to do if the alarm happen
        /// </summary>
        public string Fixing;

        public ActivationRules MyActivationRules;
        /// <summary>
        /// The time at which the alarm start is ON
        /// </summary>
        public DateTime StartTime;
        /// <summary>
        /// The time at which the alarm stop is ON
        /// </summary>
        public DateTime StopTime;
        /// <summary>
        /// The time at which the alarm was acknowledged; DateTime0 while it is not (nothing of this
        /// version acknowledges an alarm, so it stays DateTime0).
        /// </summary>
        public DateTime AcknowledgementTime = DateTime0;
        public static readonly DateTime DateTime0 = new DateTime(0);
        /// <summary>
        /// Is the alarm ON
        /// </summary>
        public bool IsOn;

        /// <summary>
        /// The state of the alarm (IsOn), as the newer DC system proxies read it.
        /// </summary>
        public bool ActualState
        {
            get { return IsOn; }
        }

        /// <summary>
        /// The alarm keeps its state from its last refresh (IsOn) in any case; set by the callers
        /// that ask for it.
        /// </summary>
        public bool CachedMode { get; set; }

        /// <summary>
        /// The live state of the alarm, as the callers of the newer form read it.
        /// </summary>
        public AlarmLiveState MyAlarmLiveState
        {
            get { return new AlarmLiveState(this); }
        }

        public struct AlarmLiveState
        {
            private readonly ElementAlarm _alarm;

            public AlarmLiveState(ElementAlarm alarm)
            {
                _alarm = alarm;
            }

            /// <summary>
            /// Is the alarm ON.
            /// </summary>
            public bool AlarmValue()
            {
                return _alarm.IsOn;
            }
        }
        public int DelaySetCounter;
        public int DelayClearCounter;

        #region IElementNameGroupSubGroupWithDefault Members

        private string nameDef;
        private string groupDef;
        private string subgroupDef;

        /// <summary>
        /// The Def values are captured by InitAlarm and restored by the ResetDefault methods. They
        /// undo names and groups changed through REST or loaded from equipment configuration.
        /// </summary>
        public string NameDef
        {
            get
            {
                return this.nameDef;
            }
            set
            {
                nameDef = value;
            }
        }

        public string GroupDef
        {
            get
            {
                return groupDef;
            }
            set
            {
                groupDef = value;
            }
        }

        public string SubGroupDef
        {
            get
            {
                return subgroupDef;
            }
            set
            {
                subgroupDef = value;
            }
        }
        #endregion IElementNameGroupSubGroupWithDefault  Members


        /// <summary>
        /// The alarm Id must already be set, because the stored configuration is looked up by it. A
        /// null equipment, or one with no entry for this Id, leaves the alarm unchanged.
        /// </summary>
        public void LoadFromEquConfig(Equipment equ)
        {
            if (equ == null)
                return;
            if (equ.EquipmentConfig.TableAlarmBase.Contains(this.Id))
            {
                ElementAlarmBase data = equ.EquipmentConfig.TableAlarmBase[this.Id];
                this.LoadFromAlarmBase(data);
            }
        }

        /// <summary>
        /// general init function
        /// </summary>
        /// <param name="anId"></param>
        /// <param name="aName"></param>
        /// <param name="aSeverityType"></param>
        /// <param name="aSeverityLevel"></param>
        /// <param name="relayNumber"></param>
        /// <param name="tempMyActivationRules"></param>
        /// <param name="ahelp"></param>
        public void InitAlarm(uint anId, string aName, string group, SomeEnum.SeverityType aSeverityType, int aSeverityLevel, int relayNumber, ActivationRules tempMyActivationRules, string ahelp)
        {
            // This sets both the current and the default name and group. Subgroup always starts
            // empty, and IsOn starts false. Delays are not touched here.
            Name = aName;
            NameDef = aName;
            SeverityType = aSeverityType;
            SeverityLevel = aSeverityLevel;
            Id = anId;
            IsOn = false;
            RelayNumber = relayNumber;
            MyActivationRules = tempMyActivationRules;
            Help = ahelp;
            Group = group;
            GroupDef = group;
            Subgroup = "";
            SubGroupDef = Subgroup;
        }

        /// <summary>
        /// Add that alarm to an equipment, and also if available : 
        ///   - put a reference of the configuration config of the alarm inside elementconfig
        /// </summary>
        /// <param name="equ"></param>
        /// <summary>
        /// Set for an element that the user may rename (a PLC alarm, a relay or an input that the user names).
        /// </summary>
        public bool AllowRenaming;

        public ElementAlarm SetAllowRenaming()
        {
            AllowRenaming = true;
            return this;
        }


        #region the forms of the newer linkable collections
        // A collection of Collections/ (LinkableCollection) gives its texts as translatable ones, and the severity
        // level (not a relay: these alarms drive none); where no group and subgroup are given, the collection's own
        // apply. The alarm goes into the collection, which links it.

        public ElementAlarm(Collections.LinkableCollection owner, uint anID, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr group, Features.Strings.IStrPtr subgroup, SomeEnum.SeverityType aSeverityType, int aSeverityLevel, ActivationRules tempMyActivationRules, string ahelp)
            : this(anID, ElementData.Text(aName), ElementData.Text(group), ElementData.Text(subgroup), aSeverityType, 0, tempMyActivationRules, ahelp)
        {
            SeverityLevel = aSeverityLevel;
            owner.Add(this);
        }

        public ElementAlarm(Collections.LinkableCollection owner, uint anID, Features.Strings.IStrPtr aName, SomeEnum.SeverityType aSeverityType, int aSeverityLevel, ActivationRules tempMyActivationRules, string ahelp)
            : this(owner, anID, aName, owner.Group, owner.Subgroup, aSeverityType, aSeverityLevel, tempMyActivationRules, ahelp)
        {
        }

        /// <summary>
        /// The elements that tell of this alarm's cause (its input's name, the measure it watches), shown beside it.
        /// </summary>
        public readonly System.Collections.Generic.List<IElementNameGroupSubGroup> LinkedElements = new System.Collections.Generic.List<IElementNameGroupSubGroup>();

        public void LinkWithElement(IElementNameGroupSubGroup element)
        {
            if (element != null && !LinkedElements.Contains(element)) LinkedElements.Add(element);
        }

        /// <summary>
        /// Whether the element is one of those this alarm was linked with (LinkWithElement).
        /// </summary>
        public bool IsLinkedWithElement(IElementNameGroupSubGroup element)
        {
            return LinkedElements.Contains(element);
        }
        #endregion
        /// <summary>
        /// The element's kind and id as the pages show it ("AL12").
        /// </summary>
        public string SuffixId { get { return InternalStr.Al.Str + Id.ToString(System.Globalization.CultureInfo.InvariantCulture); } }
        /// <summary>
        /// The equipment the element was last linked with; null before.
        /// </summary>
        public Equipment Equip { get; private set; }

        public void LinkWithEquipment(Equipment equ)
        {
            if (equ != null)
            {
                Equip = equ;
                // LoadFromEquConfig runs after the add, so values stored in the equipment
                // configuration override those given to the constructor.
                equ.TableAlarm.AddOrReplace(this);

                LoadFromEquConfig(equ);
            }
        }

        /// <summary>
        /// Takes the element out of the equipment it was last linked with; its stored settings stay in the
        /// equipment's configuration (for a later link) unless removeInEquConfig is set.
        /// </summary>
        public void UnLinkFromEquipment(bool removeInEquConfig)
        {
            if (Equip == null) return;
            if (removeInEquConfig) UnLinkFromEquipment(Equip);
            else Equip.TableAlarm.RemoveIfExist(this);
        }

        public void UnLinkFromEquipment(Equipment equ)
        {
            if (equ != null)
            {
                equ.TableAlarm.RemoveIfExist(this);
                // This also drops the stored configuration for this Id, so a later relink starts
                // from the constructor values.
                equ.EquipmentConfig.TableAlarmBase.RemoveIfExist(this.Id);
            }
        }


        /// <summary>
        /// Init an internal alarm : to be used only in an equipment
        /// </summary>
        /// <param name="equ">Equipment to which we want to add that alarm</param>
        /// <param name="anID">the ID of the alarm</param>
        /// <param name="aName">the name</param>
        /// <param name="aSeverityType">the severity type</param>
        /// <param name="aSeverityLevel">the severity level</param>
        /// <param name="relayNumber">the associated relay : only one is possible</param>
        /// <param name="tempMyActivationRules">the rule used to activate the alarm</param>
        /// <param name="ahelp">the help</param>
        public ElementAlarm(Equipment equ, uint anID, string aName, SomeEnum.SeverityType aSeverityType, int aSeverityLevel, int relayNumber, ActivationRules tempMyActivationRules, string ahelp)
        {
            // DateTime(0) marks an alarm that has never started. AddXMLText writes no times for an
            // inactive alarm still at this value.
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);

            InitAlarm(anID, aName, "", aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            LinkWithEquipment(equ);
        }

        /// <summary>
        /// Init an internal alarm without help.
        /// </summary>
        public ElementAlarm(Equipment equ, uint anID, string aName, SomeEnum.SeverityType aSeverityType, int aSeverityLevel, int relayNumber, ActivationRules tempMyActivationRules)
            : this(equ, anID, aName, aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, "")
        {
        }


        /// <summary>
        /// Init an internal alarm : to be used only in an equipment
        /// </summary>
        /// <param name="equ">Equipment to which we want to add that alarm</param>
        /// <param name="anID">the ID of the alarm</param>
        /// <param name="aName">the name</param>
        /// <param name="aSeverityType">the severity type</param>
        /// <param name="aSeverityLevel">the severity level</param>
        /// <param name="relayNumber">the associated relay : only one is possible</param>
        /// <param name="tempMyActivationRules">the rule used to activate the alarm</param>
        /// <param name="ahelp">the help</param>
        /// <param name="setDelay">the delay for setting the alarm</param>
        public ElementAlarm(Equipment equ, uint anID, string aName, SomeEnum.SeverityType aSeverityType, int aSeverityLevel, int relayNumber, ActivationRules tempMyActivationRules, string ahelp, int setDelay)
        {
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);

            InitAlarm(anID, aName, "", aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            // DelaySet is assigned before LinkWithEquipment so that a set delay stored in the
            // equipment configuration still wins over this argument.
            this.DelaySet = setDelay;
            LinkWithEquipment(equ);
        }

        /// <summary>
        /// Init an alarm without defining the level
        /// </summary>
        /// <param name="equ">Equipment to which we want to add that alarm</param>
        /// <param name="anID">the ID of the alarm</param>
        /// <param name="aName">the name</param>
        /// <param name="aSeverityType">the severity type</param>
        /// <param name="relayNumber">the associated relay : only one is possible</param>
        /// <param name="tempMyActivationRules">the rule used to activate the alarm</param>
        /// <param name="ahelp">the help</param>
        public ElementAlarm(Equipment equ, uint anID, string aName, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp)
        {
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);
            // The level is derived from the type, not passed by the caller.
            int aSeverityLevel = SomeFunctions.DefaultConvertSeverityTypeToLevel(aSeverityType);
            InitAlarm(anID, aName, "", aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            LinkWithEquipment(equ);
        }

        /// <summary>
        /// Init an alarm without defining the level
        /// </summary>
        /// <param name="equ">Equipment to which we want to add that alarm</param>
        /// <param name="anID">the ID of the alarm</param>
        /// <param name="aName">the name</param>
        /// <param name="aSeverityType">the severity type</param>
        /// <param name="relayNumber">the associated relay : only one is possible</param>
        /// <param name="tempMyActivationRules">the rule used to activate the alarm</param>
        /// <param name="ahelp">the help</param>
        /// <param name="setDelay">the delay for setting the alarm</param>
        public ElementAlarm(Equipment equ, uint anID, string aName, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp, int setDelay)
        {
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);
            int aSeverityLevel = SomeFunctions.DefaultConvertSeverityTypeToLevel(aSeverityType);
            InitAlarm(anID, aName, "", aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            this.DelaySet = setDelay;
            LinkWithEquipment(equ);
        }

        /// <summary>
        /// Init an alarm without defining the level
        /// </summary>
        /// <param name="equ">Equipment to which we want to add that alarm</param>
        /// <param name="anID">the ID of the alarm</param>
        /// <param name="aName">the name</param>
        /// <param name="aSeverityType">the severity type</param>
        /// <param name="relayNumber">the associated relay : only one is possible</param>
        /// <param name="tempMyActivationRules">the rule used to activate the alarm</param>
        /// <param name="ahelp">the help</param>
        /// <param name="setDelay">the delay for setting the alarm</param>
        /// <param name="clearDelay">the delay for clearing the alarm</param>
        public ElementAlarm(Equipment equ, uint anID, string aName, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp, int setDelay, int clearDelay)
        {
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);
            int aSeverityLevel = SomeFunctions.DefaultConvertSeverityTypeToLevel(aSeverityType);
            InitAlarm(anID, aName, "", aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            this.DelaySet = setDelay;
            // Both delays are assigned before linking, so stored configuration can override either
            // one.
            this.DelayClear = clearDelay;
            LinkWithEquipment(equ);
        }

        /// <summary>
        /// Init an alarm without defining the level and parent
        /// </summary>
        /// <param name="linkable">The collection to which we want to add the newly created alarm</param>
        /// <param name="anID">the ID of the alarm</param>
        /// <param name="aName">the name</param>
        /// <param name="aSeverityType">the severity type</param>
        /// <param name="relayNumber">the associated relay : only one is possible</param>
        /// <param name="tempMyActivationRules">the rule used to activate the alarm</param>
        /// <param name="ahelp">the help</param>
        public ElementAlarm(LinkableElements linkable, uint anID, string aName, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp)
        {
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);
            int aSeverityLevel = SomeFunctions.DefaultConvertSeverityTypeToLevel(aSeverityType);
            InitAlarm(anID, aName, "", aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            // Unlike the equipment constructors, this one loads no stored configuration. A null
            // linkable throws NullReferenceException.
            linkable.Add(this);
        }

        /// <summary>
        /// Init an internal alarm : to be used only in an equipment
        /// </summary>
        /// <param name="equ">Equipment to which we want to add that alarm</param>
        /// <param name="anID">the ID of the alarm</param>
        /// <param name="aName">the name</param>
        /// <param name="aSeverityType">the severity type</param>
        /// <param name="relayNumber">the associated relay : only one is possible</param>
        /// <param name="tempMyActivationRules">the rule used to activate the alarm</param>
        /// <param name="ahelp">the help</param>
        public ElementAlarm(Equipment equ, uint anID, string aName, string group, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp)
        {
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);

            int aSeverityLevel = SomeFunctions.DefaultConvertSeverityTypeToLevel(aSeverityType);
            InitAlarm(anID, aName, group, aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            LinkWithEquipment(equ);
        }


        /// <summary>
        /// Init an internal alarm : to be used only in an equipment
        /// </summary>
        /// <param name="equ">Equipment to which we want to add that alarm</param>
        /// <param name="anID">the ID of the alarm</param>
        /// <param name="aName">the name</param>
        /// <param name="aSeverityType">the severity type</param>
        /// <param name="relayNumber">the associated relay : only one is possible</param>
        /// <param name="tempMyActivationRules">the rule used to activate the alarm</param>
        /// <param name="ahelp">the help</param>
        /// <param name="setDelay">the delay for setting the alarm</param>
        public ElementAlarm(Equipment equ, uint anID, string aName, string group, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp, int setDelay)
        {
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);
            int aSeverityLevel = SomeFunctions.DefaultConvertSeverityTypeToLevel(aSeverityType);
            InitAlarm(anID, aName, group, aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            this.DelaySet = setDelay;
            LinkWithEquipment(equ);
        }

        /// <summary>
        /// Init an alarm without defining the level and parent
        /// </summary>
        /// <param name="linkable">The collection to which we want to add the newly created alarm</param>
        /// <param name="anID">the ID of the alarm</param>
        /// <param name="aName">the name</param>
        /// <param name="aSeverityType">the severity type</param>
        /// <param name="relayNumber">the associated relay : only one is possible</param>
        /// <param name="tempMyActivationRules">the rule used to activate the alarm</param>
        /// <param name="ahelp">the help</param>
        public ElementAlarm(LinkableElements linkable, uint anID, string aName, string group, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp)
        {
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);
            int aSeverityLevel = SomeFunctions.DefaultConvertSeverityTypeToLevel(aSeverityType);
            InitAlarm(anID, aName, group, aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            linkable.Add(this);
        }




        /// <summary>
        /// Alarm of an equipment with a subgroup: the subgroup is set before the stored
        /// configuration of the alarm is loaded.
        /// </summary>
        public ElementAlarm(Equipment equ, uint anID, string aName, string group, string subgroup, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp)
            : this(anID, aName, group, subgroup, aSeverityType, relayNumber, tempMyActivationRules, ahelp)
        {
            LinkWithEquipment(equ);
        }

        /// <summary>
        /// Alarm of an equipment with a subgroup and its set (and clear) delays: the delays are set
        /// before the stored configuration of the alarm is loaded, so it can override them.
        /// </summary>
        public ElementAlarm(Equipment equ, uint anID, string aName, string group, string subgroup, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp, int setDelay, int clearDelay)
            : this(anID, aName, group, subgroup, aSeverityType, relayNumber, tempMyActivationRules, ahelp)
        {
            this.DelaySet = setDelay;
            this.DelayClear = clearDelay;
            LinkWithEquipment(equ);
        }

        public ElementAlarm(Equipment equ, uint anID, string aName, string group, string subgroup, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp, int setDelay)
            : this(anID, aName, group, subgroup, aSeverityType, relayNumber, tempMyActivationRules, ahelp)
        {
            this.DelaySet = setDelay;
            LinkWithEquipment(equ);
        }

        public ElementAlarm(LinkableElements linkable, uint anID, string aName, string group, string subgroup, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp)
            : this(anID, aName, group, subgroup, aSeverityType, relayNumber, tempMyActivationRules, ahelp)
        {
            linkable.Add(this);
        }

        /// <summary>
        /// An alarm named by translatable texts, with no relay, linked with no equipment yet (a linkable collection
        /// adds and links it).
        /// </summary>
        public ElementAlarm(uint anID, IStrPtr aName, IStrPtr group, IStrPtr subgroup, SomeEnum.SeverityType aSeverityType, Entry.EntryDelegates.ActivationRules tempMyActivationRules, string ahelp)
            : this(anID, ElementData.Text(aName), ElementData.Text(group), ElementData.Text(subgroup), aSeverityType, 0,
                   tempMyActivationRules == null ? null : new ActivationRules(tempMyActivationRules), ahelp)
        {
        }

        /// <summary>
        /// An alarm of an equipment named by translatable texts, its help too, with no relay.
        /// </summary>
        public ElementAlarm(Equipment equ, uint anID, IStrPtr aName, IStrPtr group, IStrPtr subgroup, SomeEnum.SeverityType aSeverityType, Entry.EntryDelegates.ActivationRules tempMyActivationRules, IStrPtr ahelp)
            : this(anID, aName, group, subgroup, aSeverityType, tempMyActivationRules, ElementData.Text(ahelp))
        {
            LinkWithEquipment(equ);
        }

        /// <summary>
        /// The alarm with a subgroup, not linked yet (the constructors above link it).
        /// </summary>
        private ElementAlarm(uint anID, string aName, string group, string subgroup, SomeEnum.SeverityType aSeverityType, int relayNumber, ActivationRules tempMyActivationRules, string ahelp)
        {
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);
            int aSeverityLevel = SomeFunctions.DefaultConvertSeverityTypeToLevel(aSeverityType);
            InitAlarm(anID, aName, group, aSeverityType, aSeverityLevel, relayNumber, tempMyActivationRules, ahelp);
            Subgroup = subgroup ?? "";
            SubGroupDef = Subgroup;
        }

        /// <summary>
        /// Method used to insert an alarm inside an alarm collection
        /// </summary>
        /// <param name="col">the alarm collection where to insert</param>
        public void AddToCollection(CollectionOfElements<ElementAlarm> col)
        {
            // A null collection is ignored.
            if (col != null)
            {
                col.Add(this);
            }
        }

        /// <summary>
        /// Group and subgroup are replaced only by non-empty values, so empty stored values keep
        /// the current ones. Name is always copied, even when empty. eb must not be null.
        /// </summary>
        public void LoadFromAlarmBase(ElementAlarmBase eb)
        {
            this.Name = eb.Name;
            if (!string.IsNullOrEmpty(eb.Group))
                this.Group = eb.Group;
            if (!string.IsNullOrEmpty(eb.Subgroup))
                this.Subgroup = eb.Subgroup;
            this.RelayNumber = eb.RelayNumber;
            this.DelayClear = eb.DelayClear;
            this.DelaySet = eb.DelaySet;
            this.SeverityLevel = eb.SeverityLevel;
            this.SeverityType = eb.SeverityType;
        }
        /// <summary>
        /// Everything is copied, including empty group and subgroup, which LoadFromAlarmBase then
        /// ignores on the way back. Id, IsOn, Help and Fixing are not copied.
        /// </summary>
        public void CopyToElementAlarmBase(ElementAlarmBase eab)
        {
            eab.Name = this.Name;
            eab.Group = this.Group;
            eab.Subgroup = this.Subgroup;
            eab.RelayNumber = this.RelayNumber;
            eab.DelayClear = this.DelayClear;
            eab.DelaySet = this.DelaySet;
            eab.SeverityLevel = this.SeverityLevel;
            eab.SeverityType = this.SeverityType;
        }

        public void ResetDefaultNameGroupSubGroup()
        {
            ResetDefaultName();
            ResetDefaultGroup();
            ResetDefaultSubGroup();
        }

        public void ResetDefaultName()
        {
            Name = this.NameDef;
        }

        public void ResetDefaultGroup()
        {
            Group = this.GroupDef;
            // Group and subgroup are normalised from null to "", but Name may become null if
            // NameDef is null.
            if (Group == null)
                Group = "";
        }

        public void ResetDefaultSubGroup()
        {
            Subgroup = this.SubGroupDef;
            if (Subgroup == null)
                Subgroup = "";
        }

        #region REST
        /// <summary>
        /// "active", "value" and an empty key all return IsOn. Boolean formatting ignores the
        /// culture and gives "True"/"False", unlike the lowercase values in the XML. An unknown key
        /// returns NotFound and leaves value unchanged.
        /// </summary>
        public SomeEnum.SetValueCode RestGet(string subElement, ref string value)
        {
            switch (subElement)
            {
                case "name":
                    value = Name;
                    break;
                case "group":
                    value = Group;
                    break;
                case "subgroup":
                    value = Subgroup;
                    break;
                case "severity_type":
                    value = SomeEnum.SeverityTypeToString(SeverityType);
                    break;
                case "severity_level":
                    value = SeverityLevel.ToString(CompasStaticVars.TheCultureInfo);
                    break;
                case "relay_number":
                    value = RelayNumber.ToString(CompasStaticVars.TheCultureInfo);
                    break;
                case "set_delay":
                    value = DelaySet.ToString(CompasStaticVars.TheCultureInfo);
                    break;
                case "clear_delay":
                    value = DelayClear.ToString(CompasStaticVars.TheCultureInfo);
                    break;
                case "active":
                case "value":
                case "":
                    value = IsOn.ToString(CompasStaticVars.TheCultureInfo);
                    break;
                default:
                    return SomeEnum.SetValueCode.NotFound;
            }
            return SomeEnum.SetValueCode.Ok;
        }

        /// <summary>
        /// Name, group and subgroup are stored as given, with no check. The other keys go through
        /// setters that return their own code. "active" and unknown keys return NotFound, so IsOn
        /// cannot be written here.
        /// </summary>
        public SomeEnum.SetValueCode RestPut(string subElement, string value)
        {
            SomeEnum.SetValueCode result = SomeEnum.SetValueCode.NotFound;

            switch (subElement)
            {
                case "name":
                    this.Name = value;
                    result = SomeEnum.SetValueCode.Ok;
                    break;
                case "group":
                    this.Group = value;
                    result = SomeEnum.SetValueCode.Ok;
                    break;
                case "subgroup":
                    this.Subgroup = value;
                    result = SomeEnum.SetValueCode.Ok;
                    break;
                case "severity_type":
                    result = this.SetSeverityType(value);
                    break;
                case "severity_level":
                    result = this.SetSeverityLevel(value);
                    break;
                case "relay_number":
                    result = this.SetRelayNumber(value);
                    break;
                case "set_delay":
                    result = this.SetSetDelay(value);
                    break;
                case "clear_delay":
                    result = this.SetClearDelay(value);
                    break;
            }
            return result;
        }


        /// <summary>
        /// A disabled alarm writes no element at all. Group, subgroup, help and fix are written
        /// only when non-empty, and help and fix also need their flag.
        /// </summary>
        public void AddXMLText(XmlWriter xmlwriter, bool gethelp, bool getfix)
        {
            if (Disabled)
            {
                return;
            }

            xmlwriter.WriteStartElement("alarm");

            xmlwriter.WriteStartAttribute("id");
            xmlwriter.WriteString(this.Id.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("active");
            if (this.IsOn)
            {
                xmlwriter.WriteString("true");
            }
            else
            {
                xmlwriter.WriteString("false");
            }
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("name");
            xmlwriter.WriteString(this.Name);
            xmlwriter.WriteEndAttribute();

            if (!string.IsNullOrEmpty(this.Group))
            {
                xmlwriter.WriteStartAttribute("group");
                xmlwriter.WriteString(this.Group);
                xmlwriter.WriteEndAttribute();
            }

            if (!string.IsNullOrEmpty(this.Subgroup))
            {
                xmlwriter.WriteStartAttribute("subgroup");
                xmlwriter.WriteString(this.Subgroup);
                xmlwriter.WriteEndAttribute();
            }

            xmlwriter.WriteStartAttribute("severity_type");
            xmlwriter.WriteString(SomeEnum.SeverityTypeToString(this.SeverityType));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("severity_level");
            xmlwriter.WriteString(this.SeverityLevel.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();

            // An active alarm gets only start_time. An inactive one gets start_time and stop_time
            // only if it has ever started, as judged by the DateTime(0) marker. Times use the "s"
            // sortable pattern, which carries no time zone.
            if (this.IsOn)
            {
                xmlwriter.WriteStartAttribute("start_time");
                xmlwriter.WriteString(this.StartTime.ToString("s"));
                xmlwriter.WriteEndAttribute();
            }
            else
            {
                if (this.StartTime != new DateTime(0))
                {
                    xmlwriter.WriteStartAttribute("start_time");
                    xmlwriter.WriteString(this.StartTime.ToString("s"));
                    xmlwriter.WriteEndAttribute();

                    xmlwriter.WriteStartAttribute("stop_time");
                    xmlwriter.WriteString(this.StopTime.ToString("s"));
                    xmlwriter.WriteEndAttribute();
                }
            }

            xmlwriter.WriteStartAttribute("set_delay");
            xmlwriter.WriteString(this.DelaySet.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("clear_delay");
            xmlwriter.WriteString(this.DelayClear.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();

            xmlwriter.WriteStartAttribute("relay_number");
            xmlwriter.WriteString(this.RelayNumber.ToString(CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();


            if (this.Help != null)
            {
                if (gethelp && Help != "")
                {
                    xmlwriter.WriteStartAttribute("help");
                    xmlwriter.WriteString(this.Help);
                    xmlwriter.WriteEndAttribute();
                }
            }

            if (this.Fixing != null)
            {
                if (getfix && Fixing != "")
                {
                    xmlwriter.WriteStartAttribute("fix");
                    xmlwriter.WriteString(this.Fixing);
                    xmlwriter.WriteEndAttribute();
                }
            }
            xmlwriter.WriteEndElement();
        }
        #endregion
    }
}
