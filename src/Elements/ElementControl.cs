using System;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Registration;
using System.Xml;

namespace ZalmeMex.Elements
{
    public class ElementControl : ElementControlBase, IElementNameGroupSubGroupWithDefault, ILinkableToEquipment, IHelp
    {
        private Features.Strings.IStrPtr _helpPtr;

        /// <summary>
        /// The help text as a translatable text (IHelp).
        /// </summary>
        Features.Strings.IStrPtr IHelp.Help { get { return ElementStrPtr.Of(Help, ref _helpPtr); } }


        public delegate SomeEnum.SetValueCode AFunction( string value );

        /// <summary>
        /// The function of a control, under the name the newer callers use.
        /// </summary>
        public delegate SomeEnum.SetValueCode ControlFunction(string value);

        /// <summary>
        /// Whether the control may run in the low priority thread (the newer managers set it: the
        /// records' saving, the CAN bootloader, and not the Ethernet firmware upgrade, which takes
        /// long); this version runs every control where it is asked.
        /// </summary>
        public bool RunInLowPriorityThread { get; set; }

        public delegate string GetArgument();

        public delegate string[] GetArrayOfAvailableArguments();

        readonly AFunction _myFunction = null;

        public GetArgument MyGetArgument       = null;
        public GetArrayOfAvailableArguments MyGetArrayOfAvailableArguments = null;
        public bool Arguments;

        /// <summary>
        /// Offered to the Modbus slave of the equipment.
        /// </summary>
        public bool AccessibleFromModbus;

        /// <summary>
        /// How the control's argument is given as a Modbus register.
        /// </summary>
        public Features.ModbusAgent.ModbusConversion TheModbusConversion = Features.ModbusAgent.ModbusConversion.NotSupported;

        /// <summary>
        /// The page that helps to give the argument, offered beside the control on the web page.
        /// </summary>
        public WebSrv.Content.HtmlV2.HtmlV2Wizards.WizardInfo Wizard;
        public SomeEnum.LicOptions RequLic         = SomeEnum.LicOptions.No;
        public SomeEnum.ECType MyECType           = SomeEnum.ECType.Standard;
        /// <summary>
        /// MyECType, under the name the newer callers use.
        /// </summary>
        public SomeEnum.ECType MyEcType { get { return MyECType; } set { MyECType = value; } }
        protected string _help                   = "";

        public string NameDef { get; set; }
        public string GroupDef { get; set; }
        public string SubGroupDef { get; set; }

#region IElementGroupSubGroup Members

        public string Help
        {
            get
            {
                // Readers get a placeholder for empty help, but AddXmlText reads the field
                // directly, so the placeholder never reaches the XML.
                if (_help == "")
                {
                    return "No information";
                }
                else
                {
                    return _help;
                }
            }
            set { _help = value; }
        }

#endregion

        public void InitControl(uint anid, string aName,
            string agroup, string asubgroup,
            string ahelp, bool arguments)
        {
            // The Def values keep the construction-time name and grouping so the Reset methods can
            // restore them after remote renames.
            NameDef = aName;
            Group = agroup;
            GroupDef = agroup;
            Subgroup = asubgroup;
            SubGroupDef = asubgroup;
            Help = ahelp;
            Arguments = arguments;
        }

        public ElementControl(Equipment equ, uint anid, string aName,
            string agroup, string asubgroup,
            AFunction afunction,
            string ahelp, bool arguments,
            GetArgument myGetArg)
            : base(anid, aName)
        {
            InitControl(anid, aName, agroup, asubgroup, ahelp, arguments);
            _myFunction = afunction;
            MyGetArgument = myGetArg;
            LinkWithEquipment(equ);
        }


        #region the forms of the newer linkable collections
        // A collection of Collections/ (LinkableCollection) gives its texts as translatable ones. The control goes
        // into the collection, which links it.

        public ElementControl(Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup,
            AFunction afunction, string ahelp, bool arguments, GetArgument myGetArg)
            : this((LinkableElements)owner, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), afunction, ahelp, arguments, myGetArg)
        {
        }
        #endregion
        /// <summary>
        /// The element's kind and id as the pages show it ("CT12").
        /// </summary>
        public string SuffixId { get { return Features.Strings.InternalStr.Ct.Str + Id.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

        /// <summary>
        /// Shown in the dashboard of its equipment.
        /// </summary>
        public bool InDashboardDefault { get; set; }

        public bool InDashboard
        {
            get { return InDashboardDefault; }
        }
        /// <summary>
        /// The equipment the element was last linked with; null before.
        /// </summary>
        public Equipment Equip { get; private set; }

        public void LinkWithEquipment(Equipment equ)
        {
            if (equ == null) return;
            Equip = equ;
            // Registration replaces any existing entry, then the saved name and grouping, if any,
            // overwrite the defaults.
            equ.TableControl.AddOrReplace(this);
            LoadFromEquConfig(equ);
        }

        /// <summary>
        /// Takes the element out of the equipment it was last linked with; its stored settings stay in the
        /// equipment's configuration (for a later link) unless removeInEquConfig is set.
        /// </summary>
        public void UnLinkFromEquipment(bool removeInEquConfig)
        {
            if (Equip == null) return;
            if (removeInEquConfig) UnLinkFromEquipment(Equip);
            else Equip.TableControl.RemoveIfExist(this);
        }

        public void UnLinkFromEquipment(Equipment equ)
        {
            if (equ == null) return;
            equ.TableControl.RemoveIfExist(this);
            // Unlinking also drops the saved config entry, so a later relink starts from the
            // construction defaults.
            equ.EquipmentConfig.TableControlBase.RemoveIfExist(Id);
        }

        /// <summary>
        /// This overload only adds the control to the given collection; it neither registers with
        /// equipment nor restores saved config.
        /// </summary>
        public ElementControl(LinkableElements linkableElements, uint anid, string aName,
            string agroup, string asubgroup,
            AFunction afunction,
            string ahelp, bool arguments,
            GetArgument myGetArg)
            : base(anid, aName)
        {
            InitControl(anid, aName, agroup, asubgroup, ahelp, arguments);
            _myFunction = afunction;
            MyGetArgument = myGetArg;
            linkableElements.Add(this);
        }

        /// <summary>
        /// A control named by translatable texts and linked with no equipment yet (a linkable collection adds and
        /// links it); when myGetArg is given, the control takes an argument, read from that entry.
        /// </summary>
        public ElementControl(uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup,
            ControlFunction afunction, string ahelp, Entry.IEntry myGetArg)
            : base(anid, ElementData.Text(aName))
        {
            InitControl(anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), ahelp, myGetArg != null);
            if (afunction != null) _myFunction = new AFunction(afunction);
            if (myGetArg != null) MyGetArgument = () => myGetArg.ValueString;
        }

        /// <summary>
        /// A control named by translatable texts and linked with no equipment yet, in the form of the constructors
        /// above (its argument read through myGetArg).
        /// </summary>
        public ElementControl(uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup,
            AFunction afunction, string ahelp, bool arguments, GetArgument myGetArg)
            : base(anid, ElementData.Text(aName))
        {
            InitControl(anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), ahelp, arguments);
            _myFunction = afunction;
            MyGetArgument = myGetArg;
        }

        /// <summary>
        /// A control that takes no argument.
        /// </summary>
        public ElementControl(Equipment equ, uint anid, string aName,
            string agroup, string asubgroup,
            AFunction afunction,
            string ahelp)
            : this(equ, anid, aName, agroup, asubgroup, afunction, ahelp, false, null)
        {
        }

        /// <summary>
        /// A control that takes no argument, only added to the given collection.
        /// </summary>
        public ElementControl(LinkableElements linkableElements, uint anid, string aName,
            string agroup, string asubgroup,
            AFunction afunction,
            string ahelp)
            : this(linkableElements, anid, aName, agroup, asubgroup, afunction, ahelp, false, null)
        {
        }

        public void LoadFromEquConfig(Equipment equ)
        {
            // With no saved entry for this Id the construction values stay in place.
            if (equ.EquipmentConfig.TableControlBase.Contains(Id))
            {
                ElementControlBase eb = equ.EquipmentConfig.TableControlBase[Id];
                LoadFromElementControlBase(eb, equ.CompasMonitoringGlobals.MyLicense);
            }
        }

        /// <summary>
        /// RequLic is assigned only after the chained constructor has already registered the
        /// control and restored its saved config, so nothing in that path can see the licence
        /// requirement.
        /// </summary>
        public ElementControl(Equipment equ, uint anid, string aName,
                              string agroup, string asubgroup,
                              AFunction afunction,
                              string ahelp, bool arguments,
                              GetArgument myGetArg,
                              SomeEnum.LicOptions alic)
            : this(equ, anid, aName, agroup, asubgroup, afunction, ahelp, arguments, myGetArg)
        {
            RequLic = alic;
        }

        /// <summary>
        /// The same with the licence given as a Registration.LicInfo (SomeEnum.LicOptionsOf).
        /// </summary>
        public ElementControl(Equipment equ, uint anid, string aName,
                              string agroup, string asubgroup,
                              AFunction afunction,
                              string ahelp, bool arguments,
                              GetArgument myGetArg,
                              LicInfo lic)
            : this(equ, anid, aName, agroup, asubgroup, afunction, ahelp, arguments, myGetArg, SomeEnum.LicOptionsOf(lic))
        {
        }

        /// <summary>
        /// Restores all three values captured at construction, undoing any remote put or loaded
        /// config.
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

#region Rest

        public SomeEnum.SetValueCode ExecuteIfLicenceIsOk(string astring, MyLicence myLicense)
        {
            // A control built without an action reports ReadOnlyVariable, before any licence
            // check.
            if (_myFunction == null) return SomeEnum.SetValueCode.ReadOnlyVariable;
            // LicOptions.No means no licence is needed; any other option must be held by the
            // licence or NeedLicense is returned without running the action.
            if (RequLic != SomeEnum.LicOptions.No)
            {
                if (myLicense.HasOption(RequLic))
                    return _myFunction(astring);
                else
                    return SomeEnum.SetValueCode.NeedLicense;
            }
            else
                return _myFunction(astring);
        }

        /// <summary>
        /// Runs the control for a write received by Modbus, under the licence of the equipment.
        /// </summary>
        public SomeEnum.SetValueCode SetModbus(string value, Equipment equ)
        {
            return ExecuteIfLicenceIsOk(value, equ.CompasMonitoringGlobals.MyLicense);
        }

        public SomeEnum.SetValueCode RestGet(string subElement,
                                                     ref string value, MyLicence lic)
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
                // An empty sub-element means the value itself; a control has no readable value, so
                // a get yields an empty string with Ok.
                case "":
                    value = "";
                    break;
                default:
                    return SomeEnum.SetValueCode.NotFound;
            }
            return SomeEnum.SetValueCode.Ok;
        }

        public SomeEnum.SetValueCode RestPut(
            string subElement, string value, Equipment equ)
        {
            // Unknown sub-elements fall through and return NotFound.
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
                    // Putting to "value" or to the bare element runs the action with the put
                    // string as its argument, through the licence check of the linked equipment.
                    return ExecuteIfLicenceIsOk(value, equ.CompasMonitoringGlobals.MyLicense);
                default:
                    break;
            }
            return res;
        }

        #endregion

        public void LoadFromElementControlBase(ElementControlBase eb, MyLicence lic)
        {
            Name = eb.Name;
            // The saved name is always applied, even when empty, but an empty or null saved group
            // or subgroup keeps the current value, usually the construction default.
            if (!String.IsNullOrEmpty(eb.Group)) Group = eb.Group;
            if (!String.IsNullOrEmpty(eb.Subgroup)) Subgroup = eb.Subgroup;
        }

        public void CopyToElementControlBase(ElementControlBase eab)
        {
            eab.Name = Name;
            eab.Group = Group;
            eab.Subgroup = Subgroup;
        }

        public void AddXmlText(XmlWriter xmlWriter, bool gethelp, bool getLicInfo)
        {
            // A disabled control writes no element at all, not even an empty one.
            if (Disabled) return;
            xmlWriter.WriteStartElement("control");
            xmlWriter.WriteStartAttribute("id");
            xmlWriter.WriteString(Id.ToString(CompasStaticVars.TheCultureInfo));
            xmlWriter.WriteEndAttribute();
            xmlWriter.WriteStartAttribute("name");
            xmlWriter.WriteString(Name);
            xmlWriter.WriteEndAttribute();
            // Empty group and subgroup are left out rather than written as empty attributes.
            if (Group != "")
            {
                xmlWriter.WriteStartAttribute("group");
                xmlWriter.WriteString(Group);
                xmlWriter.WriteEndAttribute();
            }
            if (Subgroup != "")
            {
                xmlWriter.WriteStartAttribute("subgroup");
                xmlWriter.WriteString(Subgroup);
                xmlWriter.WriteEndAttribute();
            }
            if (_help != null)
                if (gethelp && _help != "")
                {
                    xmlWriter.WriteStartAttribute("help");
                    xmlWriter.WriteString(_help);
                    xmlWriter.WriteEndAttribute();
                }
            if (getLicInfo)
            {
                // The license attribute is written whenever asked for, including when no option is
                // required.
                xmlWriter.WriteStartAttribute("license");
                xmlWriter.WriteString(SomeEnum.LicOptionsToString(RequLic));
                xmlWriter.WriteEndAttribute();
            }
            xmlWriter.WriteEndElement();
        }
    }
}
