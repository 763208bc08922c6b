using System;
using System.Xml;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;
using ZalmeMex.Registration;
using ZalmeMex.Features.ModbusAgent;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Elements
{
    public class ElementData : ElementDataBase, IElementNameGroupSubGroupWithDefault, ILinkableToEquipment, IEntry, IHelp
    {
        private Features.Strings.IStrPtr _helpPtr;

        /// <summary>
        /// The help text as a translatable text (IHelp).
        /// </summary>
        Features.Strings.IStrPtr IHelp.Help { get { return ElementStrPtr.Of(Help, ref _helpPtr); } }


        public string NameDef { get; set; }
        public string GroupDef { get; set; }
        public string SubGroupDef { get; set; }

        public string GroupNameConcat
        {
            // The result always contains the separating space, so an empty group gives a leading
            // space. For example, group "Pump" and name "Speed" give "Pump Speed".
            get { return Group + " " + Name; }
        }

        private MyGetStringDelegate _getString;
        private MyGetObjectDelegate _getObject;
        public delegate string MyGetStringDelegate();

        public delegate object MyGetObjectDelegate();

        public IEntry TheIdata;

        protected string _help;

        public string Help
        {
            get
            {
                // Only an empty string is replaced with "No information"; a null help is returned
                // as null.
                if (_help == "") return "No information";
                return _help;
            }
            set { _help = value; }
        }

        public SomeEnum.Unit Unit;

        /// <summary>
        /// The kind of measure, for the charts (one of <see cref="InternalDataTypes"/>); null for none.
        /// </summary>
        public IStrPtr DataType;

        /// <summary>
        /// The page that helps to read this value, offered beside it on the web page.
        /// </summary>
        public WebSrv.Content.HtmlV2.HtmlV2Wizards.WizardInfo Wizard;

        /// <summary>
        /// Given by the owner that keeps the value itself, to set it again from its saved text (a
        /// setting's setter form: it answers whether the text was taken).
        /// Nothing of this version saves the state of a data, so it is never called.
        /// </summary>
        public ElementConfig.MySetDelegate FctInitState;

        /// <summary>
        /// How the value is given as a Modbus register.
        /// </summary>
        public ModbusConversion TheModbusConversion = ModbusConversion.NotSupported;

        /// <summary>
        /// Shown in the dashboard of its equipment.
        /// </summary>
        public bool InDashboardDefault { get; set; }

        public bool InDashboard
        {
            get { return InDashboardDefault; }
            set { InDashboardDefault = value; }
        }
        public SomeEnum.LicOptions RequLic;
        private bool _recordActiveDef;

        public void UpdateRecordConf(string recordConf)
        {
            // An empty string leaves the current configuration unchanged. This matters because
            // CopyToElementDataBase stores "" when there is no record.
            if (recordConf == "") return;
            RecordConf = recordConf;
            if (TheElementDataRecord != null)
            {
                TheElementDataRecord.UpdateParamWithConfString(RecordConf);
            }
        }

        /// <summary>
        /// If the stored entry has no name, group or subgroup at all, it is treated as new and
        /// takes this element's values. Otherwise only its non-empty values override the element's,
        /// and only then is its record configuration applied.
        /// </summary>
        public void LoadFromElementDataBase(ElementDataBase eb)
        {
            if (eb.Group == null && eb.Subgroup == null && eb.Name == null)
            {
                eb.Name = Name;
                eb.Group = Group;
                eb.Subgroup = Subgroup;
            }
            else
            {
                if (!String.IsNullOrEmpty(eb.Name)) Name = eb.Name;
                if (!String.IsNullOrEmpty(eb.Group)) Group = eb.Group;
                if (!String.IsNullOrEmpty(eb.Subgroup)) Subgroup = eb.Subgroup;

                UpdateRecordConf(eb.RecordConf);
            }
            // A stored record replaces the element's record only when one exists, so a null in the
            // stored entry never clears the element's record.
            if (eb.TheElementDataRecord != null)
                TheElementDataRecord = eb.TheElementDataRecord;
        }

        public void CopyToElementDataBase(ElementDataBase eab)
        {
            eab.Name = Name;
            eab.Group = Group;
            eab.Subgroup = Subgroup;
            eab.TheElementDataRecord = TheElementDataRecord;
            if (TheElementDataRecord != null)
                eab.RecordConf = TheElementDataRecord.GetRecordConfString();
            else
                eab.RecordConf = "";
        }

        public void InitElementData(uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, bool recordActive, string ahelp)
        {
            // The *Def copies are what the ResetDefault methods restore after names are changed at
            // run time.
            NameDef = aName;
            Group = agroup;
            GroupDef = agroup;
            Subgroup = asubgroup;
            SubGroupDef = asubgroup;
            Unit = aunit;
            TheModbusConversion = EquipmentModbusSlave.GetDefaultConversion(aunit);
            _getString = getstringd;
            _getObject = getobjectd;
            Help = ahelp;
            _recordActiveDef = recordActive;
        }

        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, bool recordActive, string ahelp)
            : base(anid, aName)
        {
            // The defaults and the record flag must be set before LinkWithEquipment, because
            // LoadFromEquConfig reads _recordActiveDef and the current name, group and subgroup.
            InitElementData(anid, aName, agroup, asubgroup, aunit, getstringd, getobjectd, recordActive, ahelp);
            LinkWithEquipment(equ);
        }

        /// <summary>
        /// Without help; without the record flag the data is not recorded.
        /// </summary>
        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, bool recordActive)
            : this(equ, anid, aName, agroup, asubgroup, aunit, getstringd, getobjectd, recordActive, "")
        {
        }

        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd)
            : this(equ, anid, aName, agroup, asubgroup, aunit, getstringd, getobjectd, false, "")
        {
        }

        public ElementData(LinkableElements linkableElements, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, bool recordActive, string ahelp)
            : base(anid, aName)
        {
            InitElementData(anid, aName, agroup, asubgroup, aunit, getstringd, getobjectd, recordActive, ahelp);
            linkableElements.Add(this);
        }

        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, IEntry idata, bool recordActiveDef, string ahelp)
            : base(anid, aName)
        {
            TheIdata = idata;
            _getObject = (() => TheIdata.Obj);
            InitElementData(anid, aName, agroup, asubgroup, aunit, null, _getObject, recordActiveDef, ahelp);
            LinkWithEquipment(equ);
        }

        public ElementData(LinkableElements linkableElements, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, IEntry idata, bool recordActiveDef, string ahelp)
            : base(anid, aName)
        {
            TheIdata = idata;
            _getObject = (() => TheIdata.Obj);
            InitElementData(anid, aName, agroup, asubgroup, aunit, null, _getObject, recordActiveDef, ahelp);
            linkableElements.Add(this);
        }

        /// <summary>
        /// Recording is on from the start for every mode but DisabledByDefault.
        /// </summary>
        static bool IsRecordActive(RecordMode recordMode)
        {
            return recordMode != RecordMode.DisabledByDefault;
        }

        /// <summary>
        /// Records this data by default (as RecordMode.EnabledByDefault would), for a data made with recording
        /// disabled and not yet linked with its equipment: the record is made when the element links. Returns
        /// the data.
        /// </summary>
        public ElementData EnableRecords()
        {
            _recordActiveDef = true;
            return this;
        }

        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, RecordMode recordMode, string ahelp)
            : this(equ, anid, aName, agroup, asubgroup, aunit, getstringd, getobjectd, IsRecordActive(recordMode), ahelp)
        {
        }

        public ElementData(LinkableElements linkableElements, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, RecordMode recordMode, string ahelp)
            : this(linkableElements, anid, aName, agroup, asubgroup, aunit, getstringd, getobjectd, IsRecordActive(recordMode), ahelp)
        {
        }

        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, IEntry idata, RecordMode recordMode, string ahelp)
            : this(equ, anid, aName, agroup, asubgroup, aunit, idata, IsRecordActive(recordMode), ahelp)
        {
        }

        public ElementData(LinkableElements linkableElements, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, IEntry idata, RecordMode recordMode, string ahelp)
            : this(linkableElements, anid, aName, agroup, asubgroup, aunit, idata, IsRecordActive(recordMode), ahelp)
        {
        }

        /// <summary>
        /// A data named by translatable texts and linked with no equipment yet (a linkable collection adds and links
        /// it); its value is read from the entry.
        /// </summary>
        public ElementData(uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup, SomeEnum.Unit aunit, IEntry idata, RecordMode recordMode, string ahelp)
            : base(anid, Text(aName))
        {
            TheIdata = idata;
            _getObject = (() => TheIdata.Obj);
            InitElementData(anid, Text(aName), Text(agroup), Text(asubgroup), aunit, null, _getObject, IsRecordActive(recordMode), ahelp);
        }

        /// <summary>
        /// The text of a name, group or subgroup given as a string pointer; none gives null.
        /// </summary>
        internal static string Text(IStrPtr str)
        {
            return str == null ? null : str.Str;
        }

        internal static string Text(string str)
        {
            return str;
        }

        /// <summary>
        /// The unit of the elements for a unit given as a <see cref="Elements.Unit"/>; a unit the
        /// elements do not know shows as no unit.
        /// </summary>
        internal static SomeEnum.Unit ToSomeEnumUnit(Elements.Unit unit)
        {
            return unit;
        }

        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, Elements.Unit aunit, IEntry idata, RecordMode recordMode, string ahelp = "")
            : this(equ, anid, Text(aName), Text(agroup), Text(asubgroup), ToSomeEnumUnit(aunit), idata, IsRecordActive(recordMode), ahelp)
        {
        }

        public ElementData(LinkableElements linkableElements, uint anid, string aName, string agroup, string asubgroup, Elements.Unit aunit, IEntry idata, RecordMode recordMode, string ahelp = "")
            : this(linkableElements, anid, Text(aName), Text(agroup), Text(asubgroup), ToSomeEnumUnit(aunit), idata, IsRecordActive(recordMode), ahelp)
        {
        }

        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, Elements.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, RecordMode recordMode, string ahelp = "")
            : this(equ, anid, Text(aName), Text(agroup), Text(asubgroup), ToSomeEnumUnit(aunit), getstringd, getobjectd, IsRecordActive(recordMode), ahelp)
        {
        }

        public ElementData(LinkableElements linkableElements, uint anid, string aName, string agroup, string asubgroup, Elements.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, RecordMode recordMode, string ahelp = "")
            : this(linkableElements, anid, Text(aName), Text(agroup), Text(asubgroup), ToSomeEnumUnit(aunit), getstringd, getobjectd, IsRecordActive(recordMode), ahelp)
        {
        }





        /// <summary>
        /// Set for an element that the user may rename (a PLC data, a relay or an input that the user names).
        /// </summary>
        public bool AllowRenaming;

        public ElementData SetAllowRenaming()
        {
            AllowRenaming = true;
            return this;
        }


        #region the forms without help, with translatable texts
        // A form with eight arguments (no help) is chosen over the built string form with an optional help, so these
        // take the calls whose texts are IStrPtr without changing the others' meaning.

        public ElementData(LinkableElements linkableElements, uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup, Elements.Unit aunit, IEntry idata, RecordMode recordMode)
            : this(linkableElements, anid, Text(aName), Text(agroup), Text(asubgroup), ToSomeEnumUnit(aunit), idata, recordMode, "")
        {
        }

        public ElementData(LinkableElements linkableElements, uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup, SomeEnum.Unit aunit, IEntry idata, RecordMode recordMode)
            : this(linkableElements, anid, Text(aName), Text(agroup), Text(asubgroup), aunit, idata, recordMode, "")
        {
        }

        public ElementData(Equipment equ, uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup, Elements.Unit aunit, IEntry idata, RecordMode recordMode)
            : this(equ, anid, Text(aName), Text(agroup), Text(asubgroup), ToSomeEnumUnit(aunit), idata, recordMode, "")
        {
        }

        public ElementData(Equipment equ, uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup, SomeEnum.Unit aunit, IEntry idata, RecordMode recordMode)
            : this(equ, anid, Text(aName), Text(agroup), Text(asubgroup), aunit, idata, recordMode, "")
        {
        }
        #endregion

        #region the forms of the newer linkable collections
        // A collection of Collections/ (LinkableCollection) gives its texts as translatable ones; where no group and
        // subgroup are given, the collection's own apply. The element goes into the collection, which links it.

        public ElementData(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, RecordMode recordMode, string ahelp)
            : this((LinkableElements)owner, anid, Text(aName), Text(agroup), Text(asubgroup), aunit, getstringd, getobjectd, recordMode, ahelp)
        {
        }

        public ElementData(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, Elements.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, RecordMode recordMode, string ahelp)
            : this(owner, anid, aName, agroup, asubgroup, ToSomeEnumUnit(aunit), getstringd, getobjectd, recordMode, ahelp)
        {
        }

        public ElementData(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, SomeEnum.Unit aunit, IEntry idata, RecordMode recordMode, string ahelp)
            : this((LinkableElements)owner, anid, Text(aName), Text(agroup), Text(asubgroup), aunit, idata, recordMode, ahelp)
        {
        }

        public ElementData(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, Elements.Unit aunit, IEntry idata, RecordMode recordMode, string ahelp)
            : this(owner, anid, aName, agroup, asubgroup, ToSomeEnumUnit(aunit), idata, recordMode, ahelp)
        {
        }

        public ElementData(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, RecordMode recordMode, string ahelp)
            : this(owner, anid, aName, owner.Group, owner.Subgroup, aunit, getstringd, getobjectd, recordMode, ahelp)
        {
        }

        public ElementData(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Elements.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, RecordMode recordMode, string ahelp)
            : this(owner, anid, aName, owner.Group, owner.Subgroup, ToSomeEnumUnit(aunit), getstringd, getobjectd, recordMode, ahelp)
        {
        }

        public ElementData(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, SomeEnum.Unit aunit, IEntry idata, RecordMode recordMode, string ahelp = "")
            : this(owner, anid, aName, owner.Group, owner.Subgroup, aunit, idata, recordMode, ahelp)
        {
        }

        public ElementData(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Elements.Unit aunit, IEntry idata, RecordMode recordMode, string ahelp = "")
            : this(owner, anid, aName, owner.Group, owner.Subgroup, ToSomeEnumUnit(aunit), idata, recordMode, ahelp)
        {
        }
        #endregion
        /// <summary>
        /// The element's kind and id as the pages show it ("DA12").
        /// </summary>
        public string SuffixId { get { return InternalStr.Da.Str + Id.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

        /// <summary>
        /// The value has no unit to show (a number, a text, a state ...).
        /// </summary>
        public bool HasNoUnit { get { return SomeEnum.UnitToString(Unit) == ""; } }

        /// <summary>
        /// The value followed by its unit, when it has one.
        /// </summary>
        public string GetStringWithUnit()
        {
            return HasNoUnit ? GetString() : GetString() + " " + SomeEnum.UnitToString(Unit);
        }

        /// <summary>
        /// As GetIfLicenceIsOk, followed by the unit when the value is shown.
        /// </summary>
        public string GetIfLicenceIsOkWithUnit(MyLicence myLicense)
        {
            if (RequLic != SomeEnum.LicOptions.None && !myLicense.HasOption(RequLic)) return GetIfLicenceIsOk(myLicense);
            return GetStringWithUnit();
        }

        /// <summary>
        /// The same with the licence of the equipment the data is linked with (none linked: no check).
        /// </summary>
        public string GetIfLicenceIsOkWithUnit()
        {
            return Equip == null ? GetStringWithUnit() : GetIfLicenceIsOkWithUnit(Equip.CompasMonitoringGlobals.MyLicense);
        }

        /// <summary>
        /// Group, subgroup and name translated, joined by " - " (an empty group or subgroup is left out).
        /// </summary>
        public string GroupSubgroupNameConcatTranslatedForWeb(string lang)
        {
            string grp = string.IsNullOrEmpty(Group) ? "" : GroupPtr.Translate(lang) + " - ";
            string sub = string.IsNullOrEmpty(Subgroup) ? "" : SubgroupPtr.Translate(lang) + " - ";
            return grp + sub + NamePtr.Translate(lang);
        }
        /// <summary>
        /// The equipment the element was last linked with; null before.
        /// </summary>
        public Equipment Equip { get; private set; }

        public void LinkWithEquipment(Equipment equ)
        {
            if (equ == null) return;
            Equip = equ;
            equ.TableData.AddOrReplace(this);
            LoadFromEquConfig(equ);
        }

        /// <summary>
        /// Removes the element from the live table and from the stored configuration, so a later
        /// link builds a fresh entry from the current names.
        /// </summary>
        /// <summary>
        /// Takes the element out of the equipment it was last linked with; its stored settings stay in the
        /// equipment's configuration (for a later link) unless removeInEquConfig is set.
        /// </summary>
        public void UnLinkFromEquipment(bool removeInEquConfig)
        {
            if (Equip == null) return;
            if (removeInEquConfig) UnLinkFromEquipment(Equip);
            else Equip.TableData.RemoveIfExist(this);
        }

        public void UnLinkFromEquipment(Equipment equ)
        {
            if (equ == null) return;
            equ.TableData.RemoveIfExist(this);
            equ.EquipmentConfig.TableDataBase.RemoveIfExist(Id);
        }

        public void LoadFromEquConfig(Equipment equ)
        {
            ElementDataBase eData;
            if (equ.EquipmentConfig.TableDataBase.Contains(Id))
            {
                eData = equ.EquipmentConfig.TableDataBase[Id];
                LoadFromElementDataBase(eData);
            }
            else
            {
                eData = new ElementDataBase(Id, Name);
                CopyToElementDataBase(eData);
                equ.EquipmentConfig.TableDataBase.Add(eData);
            }

            // The record default decides whether the stored entry keeps a record. When it is
            // false, any record already held in the configuration is dropped.
            if (_recordActiveDef)
            {
                if (eData.TheElementDataRecord == null) eData.TheElementDataRecord = new ElementDataRecord(eData, equ.CompasMonitoringGlobals.ElementDataRecords);
                eData.TheElementDataRecord.RelatedData = this;
            }
            else
            {
                eData.TheElementDataRecord = null;
            }

            // The record must be attached before the configuration string is applied, or
            // UpdateRecordConf would have no record to update.
            TheElementDataRecord = eData.TheElementDataRecord;
            UpdateRecordConf(eData.RecordConf);
        }

        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, bool recordActive, string ahelp, SomeEnum.LicOptions alic)
            : this(equ, anid, aName, agroup, asubgroup, aunit, getstringd, getobjectd, recordActive, ahelp)
        {
            // RequLic is set only after the chained constructor has linked the element. Other
            // constructors leave it at its default value.
            RequLic = alic;
        }

        /// <summary>
        /// With a record mode and the licence given as a Registration.LicInfo (SomeEnum.LicOptionsOf).
        /// </summary>
        public ElementData(Equipment equ, uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, MyGetStringDelegate getstringd, MyGetObjectDelegate getobjectd, RecordMode recordMode, string ahelp, LicInfo lic)
            : this(equ, anid, aName, agroup, asubgroup, aunit, getstringd, getobjectd, IsRecordActive(recordMode), ahelp, SomeEnum.LicOptionsOf(lic))
        {
        }

        /// <summary>
        /// An empty subElement is read the same way as "value". For an unknown key, NotFound is
        /// returned and value is left as it was.
        /// </summary>
        public SomeEnum.SetValueCode RestGet(string subElement, ref string value, MyLicence lic)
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
                case "unit":
                    value = SomeEnum.UnitToString(Unit);
                    break;
                case "value":
                case "":
                    value = GetIfLicenceIsOk(lic);
                    break;
                default:
                    return SomeEnum.SetValueCode.NotFound;
            }
            return SomeEnum.SetValueCode.Ok;
        }

        /// <summary>
        /// Only name, group and subgroup can be written. The value itself is read-only, and any
        /// other key gives NotFound.
        /// </summary>
        public SomeEnum.SetValueCode RestPut(string subElement, string value, Equipment equ)
        {
            SomeEnum.SetValueCode res = SomeEnum.SetValueCode.NotFound;
            switch (subElement)
            {
                case "name":
                    Name = value;
                    res = SomeEnum.SetValueCode.Ok;
                    break;
                case "group":
                    Group = value;
                    res = SomeEnum.SetValueCode.Ok;
                    break;
                case "subgroup":
                    Subgroup = value;
                    res = SomeEnum.SetValueCode.Ok;
                    break;
                case "value":
                case "":
                    return SomeEnum.SetValueCode.ReadOnlyVariable;
            }
            return res;
        }


        public void ResetDefaultNameGroupSubGroup()
        {
            ResetDefaultName();
            ResetDefaultGroup();
            ResetDefaultSubGroup();
        }

        // IElementNameGroupSubGroupWithDefault 

        public void ResetDefaultName() { Name = NameDef; }
        public void ResetDefaultGroup() { Group = GroupDef; }
        public void ResetDefaultSubGroup() { Subgroup = SubGroupDef; }

        public string GetString()
        {
            // A value from TheIdata takes precedence over the delegate.
            if (TheIdata != null) return TheIdata.ValueString;
            else if (_getString != null) return _getString();
            else return "Not Available";
        }

        /// <summary>
        /// The value a PLC expression reads: the object of the data, or its text where it has none.
        /// </summary>
        public object GetObjectForPlcAsFloatOrString()
        {
            return GetObject() ?? GetString();
        }

        public object GetObject()
        {
            if (TheIdata != null)
            {
                object o = TheIdata.Obj;
                // Only Single, UInt32 and Int32 are returned, each as a boxed Single, and any
                // other type gives null. Large UInt32 values lose precision, for example 16777217
                // becomes 16777216.
                if (o is Single)
                {
                    return (Single)o;
                }
                if (o is UInt32)
                {
                   return (Single)(UInt32)o;
                }
                if (o is Int32)
                {
                    return (Single)(Int32)o;
                }
                return null;
            }
            if (_getObject != null) return _getObject();
            return null;
        }

        public string GetIfLicenceIsOk(MyLicence myLicense)
        {
            // With LicOptions.None no licence check is made. Otherwise a missing option hides the
            // value behind "Not Available".
            if (RequLic != SomeEnum.LicOptions.None)
            {
                if (!myLicense.HasOption(RequLic)) return "Not Available";
            }
            return GetString();
        }

        public void AddXMLText(XmlWriter xmlWriter, bool gethelp, bool getLicInfo)
        {
            // A disabled element writes nothing, not even an empty data element.
            if (Disabled) return;

            xmlWriter.WriteStartElement("data");
            xmlWriter.WriteStartAttribute("id"); xmlWriter.WriteString(Id.ToString(CompasStaticVars.TheCultureInfo)); xmlWriter.WriteEndAttribute();
            xmlWriter.WriteStartAttribute("name"); xmlWriter.WriteString(Name); xmlWriter.WriteEndAttribute();
            // Empty group, subgroup, unit and help are omitted rather than written as empty
            // attributes.
            if (Group != "") { xmlWriter.WriteStartAttribute("group"); xmlWriter.WriteString(Group); xmlWriter.WriteEndAttribute(); }
            if (Subgroup != "") { xmlWriter.WriteStartAttribute("subgroup"); xmlWriter.WriteString(Subgroup); xmlWriter.WriteEndAttribute(); }
            if (Unit != SomeEnum.Unit.None) { xmlWriter.WriteStartAttribute("unit"); xmlWriter.WriteString(SomeEnum.UnitToString(Unit)); xmlWriter.WriteEndAttribute(); }
            if (TheElementDataRecord != null) { xmlWriter.WriteStartAttribute("record_conf"); xmlWriter.WriteString(TheElementDataRecord.GetRecordConfString()); xmlWriter.WriteEndAttribute(); }
            if (_help != null)
            {
                if (gethelp && _help != "") { xmlWriter.WriteStartAttribute("help"); xmlWriter.WriteString(_help); xmlWriter.WriteEndAttribute(); }
            }
            // The licence attribute is written whenever it is requested, even when RequLic is
            // None.
            if (getLicInfo) { xmlWriter.WriteStartAttribute("license"); xmlWriter.WriteString(SomeEnum.LicOptionsToString(RequLic)); xmlWriter.WriteEndAttribute(); }
            xmlWriter.WriteString(GetString());
            xmlWriter.WriteEndElement();
        }

        public String Key
        {
            get
            {
                // For example, Id 12 gives the key "data12".
                return "data" + Id;
            }
        }

        public String ValueString
        {
            get
            {
                return this.GetString();
            }
        }

        public object Obj
        {
            get
            {
                return this.GetObject();
            }
        }

        public EEntState EntState
        {
            get { return TheIdata != null ? TheIdata.EntState : EEntState.Valid; }
        }
    }
}
