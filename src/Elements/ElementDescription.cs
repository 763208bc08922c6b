/*
 * Describes one text-valued element of an equipment, with its id, name, group, subgroup and help.
 * Its value is not stored here but read and written through a pair of delegates. Construction
 * fills the current and default texts, then either links the element with an equipment or adds it
 * to a linkable collection. Linking loads any settings stored under its id in the equipment's
 * configuration and registers it in the equipment's description table. Writes pass a licence
 * option check, and the logged path also records an event and flags the configuration for saving;
 * the same state is exported as a "description" XML element and exposed as an entry keyed by id.
 */
using System;
using System.Xml;

using ZalmeMex;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Registration;
using SomeEnum = ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Elements
{

    public class ElementDescription : ElementDescriptionBase, IElementNameGroupSubGroupWithDefault, ILinkableToEquipment, IEntry, IElementId, IElementNameGroupSubGroup, IHelp
    {
        /// <summary>
        /// Holds the translatable form of the help text; it is handed by reference to
        /// ElementStrPtr.Of each time IHelp.Help is read.
        /// </summary>
        private Features.Strings.IStrPtr _helpPtr;

        /// <summary>
        /// The help text as a translatable text (IHelp).
        /// </summary>
        Features.Strings.IStrPtr IHelp.Help { get { return ElementStrPtr.Of(Help, ref _helpPtr); } }


        /// <summary>
        /// Reads the element's current value as text; it is called on every read, so the value
        /// always reflects its source.
        /// </summary>
        public delegate string MyGetDelegate();
        /// <summary>
        /// Applies a text value and reports the outcome; only SetValueCode.Ok counts as a
        /// successful change in SetLogged.
        /// </summary>
        public delegate SomeEnum.SetValueCode MySetDelegate(string astring);
        
        public ElementDescription.MyGetDelegate Get;
        /// <summary>
        /// A null setter makes the element read-only: Writable is false and SetIfLicenceIsOk
        /// answers ReadOnlyVariable.
        /// </summary>
        public ElementDescription.MySetDelegate Set;

        /// <summary>
        /// The licence option needed to read or write the value; None means no licence is checked
        /// and the licence argument is not consulted.
        /// </summary>
        public SomeEnum.LicOptions RequLic;

        /// <summary>
        /// Shown in the dashboard of its equipment.
        /// </summary>
        public bool InDashboardDefault { get; set; }

        /// <summary>
        /// Shares its storage with InDashboardDefault, so setting either one changes both.
        /// </summary>
        public bool InDashboard
        {
            get { return InDashboardDefault; }
            set { InDashboardDefault = value; }
        }
        /// <summary>
        /// The raw help text; XML output uses it directly, so an empty help writes no help
        /// attribute rather than the Help property's fallback text.
        /// </summary>
        protected string _help;
        
        /// <summary>
        /// The texts given at construction, kept so the ResetDefault methods can restore them after
        /// a rename through RestPut or a load from configuration.
        /// </summary>
        private string _NameDef;
        private string _GroupDef;
        private string _SubGroupDef;

        public string NameDef { set => _NameDef = value; get => _NameDef; }
        public string GroupDef { set => _GroupDef = value; get => _GroupDef; }
        public string SubGroupDef { set => _SubGroupDef = value; get => _SubGroupDef; }
        /// <summary>
        /// An empty help reads as "No information"; any other value, including null, is returned
        /// unchanged.
        /// </summary>
        public string Help { get => _help != "" ? _help : "No information"; set { _help = value; } }

        /// <summary>
        /// Returns ReadOnlyVariable when there is no setter, NeedLicense when a required option is
        /// missing, and otherwise whatever the setter returns.
        /// </summary>
        public SomeEnum.SetValueCode SetIfLicenceIsOk(string astring, MyLicence myLicense)
        {
            if (Set == null) return SomeEnum.SetValueCode.ReadOnlyVariable;
            return (RequLic == SomeEnum.LicOptions.None) 
                ? Set(astring) 
                : myLicense.HasOption(RequLic) ? Set(astring) : SomeEnum.SetValueCode.NeedLicense;
        }

        /// <summary>
        /// Makes the same licence choice as SetIfLicenceIsOk, but a permitted write goes through
        /// SetLogged so it is recorded on the equipment.
        /// </summary>
        public SomeEnum.SetValueCode SetIfLicenceIsOkAndLog(string astring, Equipment anEqu, MyLicence myLicense)
        {
            return (RequLic == SomeEnum.LicOptions.None)
                ? SetLogged(astring, anEqu)
                : myLicense.HasOption(RequLic) ? SetLogged(astring, anEqu) : SomeEnum.SetValueCode.NeedLicense;
        }

        public SomeEnum.SetValueCode SetLogged(string astring, Equipment anEqu)
        {
            // The value is read before the write so that the event can show the old value next to
            // the new one.
            var previousValue = Get();
            var set = Set(astring);
            if (SomeEnum.SetValueCode.Ok == set)
            {
                // The value is read again after the write, because the getter may return the value
                // in a different form from the input text.
                var newValue = Get();
                if (ElementConfig.LogConfigurationChanges)
                    anEqu.AddEvent(new ElementEvent(
                                              anEqu.GetUniqueEventId(),
                                              "Description Changed: " + Name + " (" + Id.ToString(CompasStaticVars.TheCultureInfo) + "): " + previousValue + " -> " + newValue,
                                              SomeEnum.SeverityType.None));
                // Every successful write marks the configuration for saving, whether or not the
                // change was logged; a failed write changes neither.
                anEqu.CompasMonitoringGlobals.ConfigurationMustBeSaved = true;
            }
            return set;
        }

        /// <summary>
        /// "value" and the empty string both give the licence-checked value, e.g. "Need License"
        /// when the option is missing. Any other key returns NotFound and leaves the value argument
        /// as it was.
        /// </summary>
        public SomeEnum.SetValueCode RestGet(String subElement, ref String value, MyLicence lic)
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
        /// The name, group and subgroup are set directly, with no licence check, event or save
        /// flag. The value goes through the licence check and SetLogged, using the equipment's own
        /// licence; unknown keys give NotFound.
        /// </summary>
        public SomeEnum.SetValueCode RestPut(string subElement, string value, Equipment equ)
        {
            SomeEnum.SetValueCode error = SomeEnum.SetValueCode.NotFound;
            switch (subElement)
            {
                case "name":
                    Name = value;
                    error = SomeEnum.SetValueCode.Ok;
                    break;
                case "group":
                    Group = value;
                    error = SomeEnum.SetValueCode.Ok;
                    break;
                case "subgroup":
                    Subgroup = value;
                    error = SomeEnum.SetValueCode.Ok;
                    break;
                case "value":
                case "":
                    return SetIfLicenceIsOkAndLog(value, equ, equ.CompasMonitoringGlobals.MyLicense);
            }
            return error;
        }

        public void CopyToElementDescriptionBase(ElementDescriptionBase edb)
        {
            edb.Name = Name;
            edb.Group = Group;
            edb.Subgroup = Subgroup;
            // The value is stored as the getter's text, so a later LoadFromElementDescriptionBase
            // hands that same text back to the setter.
            edb.StringValue = Get();
        }

        public void LoadFromElementDescriptionBase(ElementDescriptionBase edb, MyLicence lic)
        {
            // The name is always taken, even when empty, while an empty group or subgroup keeps
            // the current one.
            Name = edb.Name;
            if (!String.IsNullOrEmpty(edb.Group)) Group = edb.Group;
            if (!String.IsNullOrEmpty(edb.Subgroup)) Subgroup = edb.Subgroup;
            // The outcome code is ignored, so a read-only element or a missing licence simply
            // leaves the value unchanged.
            SetIfLicenceIsOk(edb.StringValue, lic);
        }

        public void LoadFromEquConfig(Equipment equ)
        {
            // Stored settings are looked up by Id, so Id must be set before this call; an element
            // with no stored entry keeps its constructed texts.
            if (equ.EquipmentConfig.TableDescriptionBase.Contains(Id))
            {
                ElementDescriptionBase edb = equ.EquipmentConfig.TableDescriptionBase[Id];
                LoadFromElementDescriptionBase(edb, equ.CompasMonitoringGlobals.MyLicense);
            }
        }

        /// <summary>
        /// Sets the current and default texts to the same values; the help is written to the field
        /// directly, bypassing the Help setter.
        /// </summary>
        public void InitDescription(uint anid, string aName, string agroup, string asubgroup, ElementDescription.MyGetDelegate gd, ElementDescription.MySetDelegate sd, string ahelp)
        {
            Id = anid;
            Name = aName;
            NameDef = aName;
            Group = agroup;
            GroupDef = agroup;
            Subgroup = asubgroup;
            SubGroupDef = asubgroup;
            Get = gd;
            Set = sd;
            _help = ahelp;
        }

        /// <summary>
        /// Initialisation must come first, because linking looks up the stored settings by Id and
        /// then overlays them on the texts just set.
        /// </summary>
        public ElementDescription(Equipment equ, uint anid, string aName, string agroup, string asubgroup, ElementDescription.MyGetDelegate gd, ElementDescription.MySetDelegate sd, string ahelp)
        {
            InitDescription(anid, aName, agroup, asubgroup, gd, sd, ahelp);
            LinkWithEquipment(equ);
        }

        
        /// <summary>
        /// The element is only added to the collection here; which equipment it ends up in is left
        /// to the collection.
        /// </summary>
        public ElementDescription(LinkableElements linkableElements, uint anid, string aName, string agroup, string asubgroup, ElementDescription.MyGetDelegate gd, ElementDescription.MySetDelegate sd, string ahelp)
        {
            InitDescription(anid, aName, agroup, asubgroup, gd, sd, ahelp);
            linkableElements.Add(this);
        }

        /// <summary>
        /// The value is read from the entry's ValueString and no setter is given, so the element is
        /// read-only. The texts pass through ElementData.Text.
        /// </summary>
        public ElementDescription(Equipment equ, uint anid, string aName, string agroup, string asubgroup, IEntry entry, string ahelp = "")
            : this(equ, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), () => entry.ValueString, null, ahelp)
        {
        }

        /// <summary>
        /// With the licence given as a Registration.LicInfo (SomeEnum.LicOptionsOf).
        /// </summary>
        public ElementDescription(Equipment equ, uint anid, string aName, string agroup, string asubgroup, IEntry entry, string ahelp, LicInfo lic)
            : this(equ, anid, aName, agroup, asubgroup, entry, ahelp)
        {
            // The licence is assigned after the chained constructor has linked and loaded, so it
            // applies to later reads and writes.
            RequLic = SomeEnum.LicOptionsOf(lic);
        }

        public ElementDescription(LinkableElements linkableElements, uint anid, string aName, string agroup, string asubgroup, IEntry entry, string ahelp = "")
            : this(linkableElements, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), () => entry.ValueString, null, ahelp)
        {
        }

        public ElementDescription(Equipment equ, uint anid, string aName, string agroup, string asubgroup, ElementDescription.MyGetDelegate gd, string ahelp = "")
            : this(equ, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), gd, null, ahelp)
        {
        }

        public ElementDescription(LinkableElements linkableElements, uint anid, string aName, string agroup, string asubgroup, ElementDescription.MyGetDelegate gd, string ahelp = "")
            : this(linkableElements, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), gd, null, ahelp)
        {
        }


        #region the forms of the newer linkable collections
        // A collection of Collections/ (LinkableCollection) gives its texts as translatable ones; where no group and
        // subgroup are given, the collection's own apply. The element goes into the collection, which links it.

        public ElementDescription(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, ElementDescription.MyGetDelegate gd, ElementDescription.MySetDelegate sd, string ahelp)
            : this((LinkableElements)owner, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), gd, sd, ahelp)
        {
        }

        /// <summary>
        /// The translatable texts are turned into plain text by ElementData.Text before reaching
        /// the collection constructor.
        /// </summary>
        public ElementDescription(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, IEntry entry, string ahelp)
            : this((LinkableElements)owner, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), entry, ahelp)
        {
        }

        /// <summary>
        /// Takes the group and subgroup from the owning collection, as the region note describes.
        /// </summary>
        public ElementDescription(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, IEntry entry, string ahelp)
            : this((LinkableElements)owner, anid, ElementData.Text(aName), ElementData.Text(owner.Group), ElementData.Text(owner.Subgroup), entry, ahelp)
        {
        }

        public ElementDescription(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, ElementDescription.MyGetDelegate gd, ElementDescription.MySetDelegate sd, string ahelp)
            : this(owner, anid, aName, owner.Group, owner.Subgroup, gd, sd, ahelp)
        {
        }

        public ElementDescription(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, ElementDescription.MyGetDelegate gd, string ahelp)
            : this(owner, anid, aName, owner.Group, owner.Subgroup, gd, null, ahelp)
        {
        }

        /// <summary>
        /// The unit the value is given in (none by default).
        /// </summary>
        public SomeEnum.Unit Unit;

        /// <summary>
        /// The values the description may be set to, offered as a list where the description is edited; none gives a
        /// free text.
        /// </summary>
        public ElementControl.GetArrayOfAvailableArguments MyGetArrayOfAvailableArguments;
        #endregion
        /// <summary>
        /// The element's kind and id as the pages show it ("DE12").
        /// </summary>
        public string SuffixId { get { return InternalStr.De.Str + Id.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

        /// <summary>
        /// The description can be set (it has a setter).
        /// </summary>
        public bool Writable { get { return Set != null; } }

        /// <summary>
        /// As GetIfLicenceIsOk, followed by the unit when the description has one.
        /// </summary>
        public string GetIfLicenceIsOkWithUnit(MyLicence myLicense)
        {
            string unit = SomeEnum.UnitToString(Unit);
            string value = GetIfLicenceIsOk(myLicense);
            // The unit is added only when it is non-empty and the licence allows reading, so a
            // "Need License" answer never carries a unit. For example, a value "12" with unit text
            // u gives "12 u".
            return unit == "" || (RequLic != SomeEnum.LicOptions.None && !myLicense.HasOption(RequLic)) ? value : value + " " + unit;
        }
        /// <summary>
        /// The equipment the element was last linked with; null before.
        /// </summary>
        public Equipment Equip { get; private set; }

        public void LinkWithEquipment(Equipment equ)
        {
            // A null equipment is ignored, leaving Equip and all tables unchanged.
            if (equ != null)
            {
                Equip = equ;
                // Stored settings are loaded before the element is registered, so it enters the
                // table with its configured texts and value.
                LoadFromEquConfig(equ);
                // AddOrReplace means linking again, or linking another element with the same
                // identity, replaces the entry instead of adding a second one.
                equ.TableDescription.AddOrReplace(this);
            }
        }

        /// <summary>
        /// Takes the element out of the equipment it was last linked with; its stored settings stay in the
        /// equipment's configuration (for a later link) unless removeInEquConfig is set.
        /// </summary>
        public void UnLinkFromEquipment(bool removeInEquConfig)
        {
            // An element that was never linked has nothing to remove; Equip keeps its reference
            // after unlinking.
            if (Equip == null) return;
            if (removeInEquConfig) UnLinkFromEquipment(Equip);
            else Equip.TableDescription.RemoveIfExist(this);
        }

        /// <summary>
        /// Removes both the live entry and the stored settings under this Id, so a later link
        /// starts from the constructed texts.
        /// </summary>
        public void UnLinkFromEquipment(Equipment equ)
        {
            if (equ != null)
            {
                equ.TableDescription.RemoveIfExist(this);
                equ.EquipmentConfig.TableDescriptionBase.RemoveIfExist(this.Id);
            }
        }

        /// <summary>
        /// A null collection is ignored.
        /// </summary>
        public void AddToCollection(CollectionOfElements<ElementDescription> col)
        {
            if (col != null)
            {
                col.Add(this);
            }
        }

        public ElementDescription(Equipment equ, uint anid, string aName, string agroup, string asubgroup, ElementDescription.MyGetDelegate gd, ElementDescription.MySetDelegate sd, string ahelp, SomeEnum.LicOptions alic)
            : this(equ,anid,aName,agroup,asubgroup,gd,sd,ahelp)
        {
            // The licence is assigned after the chained constructor has linked the element and
            // loaded its stored value.
            RequLic = alic;
        }

        /// <summary>
        /// The same with the licence given as a Registration.LicInfo (SomeEnum.LicOptionsOf).
        /// </summary>
        public ElementDescription(Equipment equ, uint anid, string aName, string agroup, string asubgroup, ElementDescription.MyGetDelegate gd, ElementDescription.MySetDelegate sd, string ahelp, LicInfo lic)
            : this(equ, anid, aName, agroup, asubgroup, gd, sd, ahelp, SomeEnum.LicOptionsOf(lic))
        {
        }

        /// <summary>
        /// Restores all three texts from the values kept by InitDescription; the value itself is
        /// not touched.
        /// </summary>
        public void ResetDefaultNameGroupSubGroup()
        {
            ResetDefaultName();
            ResetDefaultGroup();
            ResetDefaultSubGroup();
        }

        public void ResetDefaultName()
        {
            Name = NameDef;
        }

        public void ResetDefaultGroup()
        {
            Group = GroupDef;
        }

        public void ResetDefaultSubGroup()
        {
            Subgroup = SubGroupDef;
        }


        public String GetIfLicenceIsOk(MyLicence myLicense)
        {
            try
            {
                // A missing getter and any exception from the getter or the licence check both
                // yield "ERROR" instead of propagating.
                if (Get == null)
                {
                    return "ERROR";
                }
                else
                {
                    // The licence is consulted only when RequLic is not None; without the option
                    // the text "Need License" replaces the value.
                    return (RequLic == SomeEnum.LicOptions.None) ? Get() : myLicense.HasOption(RequLic) ? Get() : "Need License";
                }
            }
            catch (Exception)
            {
                return "ERROR";
            }

        }



        /// <summary>
        /// Builds a node such as &lt;description id="12" name="..."&gt;value&lt;/description&gt;.
        /// Group and subgroup are omitted when empty, and help appears only when requested and
        /// non-empty.
        /// </summary>
        public XmlElement GetXML(XmlDocument xmldoc, bool gethelp, bool getLicInfo, MyLicence myLicense)
        {
            XmlElement answer = xmldoc.CreateElement("", "description", "");
            answer.InnerText = GetIfLicenceIsOk(myLicense);
            answer.SetAttribute("id", Id.ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
            answer.SetAttribute("name", Name);
            if (Group != "")
            {
                answer.SetAttribute("group", Group);
            }
            if (Subgroup != "")
            {
                answer.SetAttribute("subgroup", Subgroup);
            }
            
            if ( _help != null && gethelp && _help!="") answer.SetAttribute("help", _help);
            // When requested, the licence attribute is written for every element, including those
            // with no licence requirement.
            if (getLicInfo) answer.SetAttribute("license", SomeEnum.LicOptionsToString(RequLic));

            return answer;
        }

        public void AddXMLText(XmlWriter xmlwriter, bool gethelp, bool getLicInfo, MyLicence myLicense)
        {
            // Unlike GetXML, a disabled element writes nothing at all.
            if (Disabled) return;
            xmlwriter.WriteStartElement("description");
            // All attributes are written before the text content, since an XmlWriter cannot add
            // attributes to an element once its content has started.
            xmlwriter.WriteStartAttribute("id");
            xmlwriter.WriteString(Id.ToString(ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo));
            xmlwriter.WriteEndAttribute();
            xmlwriter.WriteStartAttribute("name");
            xmlwriter.WriteString(Name);
            xmlwriter.WriteEndAttribute();
            if (Group != "")
            {
                xmlwriter.WriteStartAttribute("group");
                xmlwriter.WriteString(Group);
                xmlwriter.WriteEndAttribute();
            }
            if (Subgroup != "")
            {
                xmlwriter.WriteStartAttribute("subgroup");
                xmlwriter.WriteString(Subgroup);
                xmlwriter.WriteEndAttribute();
            }

            if (_help != null && gethelp && _help != "")
            {
                xmlwriter.WriteStartAttribute("help");
                xmlwriter.WriteString(_help);
                xmlwriter.WriteEndAttribute();
            }

            if (getLicInfo)
            {
                xmlwriter.WriteStartAttribute("license");
                xmlwriter.WriteString(SomeEnum.LicOptionsToString(RequLic));
                xmlwriter.WriteEndAttribute();
            }

            // The value is written last, as the element's text, using the same licence check as
            // GetXML.
            xmlwriter.WriteString(GetIfLicenceIsOk(myLicense));

            xmlwriter.WriteEndElement();

        }

        /// <summary>
        /// Makes the entry key from the id, e.g. Id 12 gives "descr12".
        /// </summary>
        public string Key { get => "descr" + this.Id; }

        /// <summary>
        /// Calls the getter directly, without the licence check or error handling of
        /// GetIfLicenceIsOk.
        /// </summary>
        public string ValueString { get => Get(); }

        public object Obj { get => Get(); }

        /// <summary>
        /// Every description reports itself as a valid entry.
        /// </summary>
        public EEntState EntState { get => EEntState.Valid; }
    }


}
