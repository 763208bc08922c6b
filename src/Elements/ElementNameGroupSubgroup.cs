/*
 * Abstract base for elements that have a numeric id and a name, group and subgroup held as shared
 * string pointers. It builds display strings and a cached key from the suffix and id, and gives
 * subclasses helpers that write these fields as JSON fragments and XML attributes. View level and
 * advanced level follow one rule: a stored 0 or 1 follows the defaults InDashboardDefault and
 * IsAdvanced, while any other value is an explicit override that the default setters leave alone.
 * The constructor swaps a null group or subgroup for CStrApi.Empty. It also increments the usage
 * counters of the pointers it was given.
 */
using ZalmeMex.Entry;
using ZalmeMex.Features.Json;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.Xml;
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using ZalmeMex.CStr;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Elements
{
    public abstract class ElementNameGroupSubgroup : CountObject, IElementNameGroupSubGroup, IElementId, IWriteToJson, IWriteToXml
    {
        /// <summary>
        /// Public field that no member shown here reads or writes.
        /// </summary>
        public int ScriptId;

        public bool AllowRenaming;
        /// <summary>
        /// A value of 0 or 1 mirrors InDashboardDefault, and any other value is an explicit
        /// override. InDashboard is true only when this is greater than zero, so a negative
        /// override hides the element.
        /// </summary>
        public int OverrideViewLevel;
        /// <summary>
        /// Same rule as OverrideViewLevel, but it pairs with IsAdvanced and IsAdvancedWithOverride.
        /// </summary>
        public int OverrideAdvancedLevel;
        private bool _inDashboardDefault;
        private bool _isAdvanced;
        private uint _id;
        private IStrPtr _namePtr;
        private IStrPtr _groupPtr;
        private IStrPtr _subgroupPtr;
        private IStrPtr _subgroup2Ptr;
        private IStrPtr _key;
        private CreatedBy _isCreatedBy;
        private DefaultNameGroupSubgroupSubgroup2 _defaultStrings;
        private bool _disabled;
        private string _stringValue;

        public abstract IStrPtr ElementName { get; }
        public abstract InternalStr ElementSuffix { get; }

        public CreatedBy IsCreatedBy { get { return _isCreatedBy; } set { _isCreatedBy = value; } }

        public abstract void AddXmlText(XmlWriter writer, EtsiXmlInfo etsiInfo);

        /// <summary>
        /// Parses a view level from text. If parsing fails it returns InvalidData and leaves
        /// OverrideViewLevel unchanged.
        /// </summary>
        protected SomeEnum.SetValueCode SetViewLevel(string value)
        {
            int newValue = 0;
            if (SomeFunctions.TryParseAndWriteInt(value, ref newValue, true, -1, 10))
            {
                // An input of 0 or 1 can't be stored as given: it resets to the default. With
                // InDashboardDefault true, "0" stores 1, while "5" stores 5 as an override.
                if (newValue == 0 || newValue == 1) OverrideViewLevel = _inDashboardDefault ? 1 : 0; else OverrideViewLevel = newValue;
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.InvalidData;
        }
        protected SomeEnum.SetValueCode SetAdvancedLevel(string value)
        {
            int newValue = 0;
            if (SomeFunctions.TryParseAndWriteInt(value, ref newValue, true, -1, 2))
            {
                // Same mapping as SetViewLevel. With IsAdvanced false, "1" stores 0.
                if (newValue == 0 || newValue == 1) OverrideAdvancedLevel = _isAdvanced ? 1 : 0; else OverrideAdvancedLevel = newValue;
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.InvalidData;
        }

        /// <summary>
        /// Applies only override values. A config value of 0 or 1 keeps the current level, so the
        /// default-driven value set through InDashboardDefault stays in place.
        /// </summary>
        protected void UpdateViewLevelFromBaseConfig(int configViewLevel)
        {
            if (configViewLevel != 0 && configViewLevel != 1)
            {
                OverrideViewLevel = configViewLevel;
            }
        }
        protected void UpdateIsAdvancedFromBaseConfig(int configIsAdvanced)
        {
            if (configIsAdvanced != 0 && configIsAdvanced != 1)
            {
                OverrideAdvancedLevel = configIsAdvanced;
            }
        }

        public bool InDashboard { get { return OverrideViewLevel > 0; } }
        public bool InDashboardDefault
        {
            get { return _inDashboardDefault; }
            set
            {
                _inDashboardDefault = value;
                // The level follows the new default only while it still holds a default value. An
                // override such as 3 stays in place when the default flips.
                if (OverrideViewLevel == 0 || OverrideViewLevel == 1) OverrideViewLevel = value ? 1 : 0;
            }
        }
        public bool IsAdvancedWithOverride { get { return OverrideAdvancedLevel > 0; } }
        public bool IsAdvanced
        {
            get { return _isAdvanced; }
            set
            {
                _isAdvanced = value;
                if (OverrideAdvancedLevel == 0 || OverrideAdvancedLevel == 1) OverrideAdvancedLevel = value ? 1 : 0;
            }
        }

        public uint Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // Clears the cached key so that Key rebuilds it from the new id on its next read.
                _key = null;
            }
        }

        public DefaultNameGroupSubgroupSubgroup2 DefaultStrings
        {
            get { return _defaultStrings; }
            set { _defaultStrings = value; }
        }

        /// <summary>
        /// The suffix text is followed by the id in invariant-culture digits. For example, id 12
        /// appends "12" after the suffix.
        /// </summary>
        public string SuffixId { get { return ElementSuffix.Str + Id.ToString(CultureInfo.InvariantCulture); } }

        public IStrPtr NamePtr
        {
            get { return _namePtr; }
            set { _namePtr = value; }
        }

        public bool Disabled
        {
            get { return _disabled; }
            set { _disabled = value; }
        }

        public string GroupSubgroupNameConcat
        {
            get
            {
                // An empty group or subgroup is dropped together with its trailing space. Group
                // "Pump", an empty subgroup and name "Speed" give "Pump Speed".
                string grp = string.IsNullOrEmpty(GroupPtr.Str) ? "" : GroupPtr.Str + " ";
                String sub = string.IsNullOrEmpty(SubgroupPtr.Str) ? "" : SubgroupPtr.Str + " ";
                String nam = NamePtr.Str;
                return grp + sub + nam;
            }
        }
        public string GroupSubgroupNameConcatWithSlash
        {
            get
            {
                string grp = string.IsNullOrEmpty(GroupPtr.Str) ? "" : GroupPtr.Str + " / ";
                String sub = string.IsNullOrEmpty(SubgroupPtr.Str) ? "" : SubgroupPtr.Str + " / ";
                String nam = NamePtr.Str;
                return grp + sub + nam;
            }
        }
        public string GroupSubgroupNameConcatTranslatedForWeb(string lang)
        {
            // Emptiness is tested on the untranslated Str, but the translated text is what gets
            // written. Parts are joined with " - " here, where the other builders use a space or "
            // / ".
            string grp = string.IsNullOrEmpty(GroupPtr.Str) ? "" : GroupPtr.Translate(lang) + " - ";
            String sub = string.IsNullOrEmpty(SubgroupPtr.Str) ? "" : SubgroupPtr.Translate(lang) + " - ";
            String nam = NamePtr.Translate(lang);
            return grp + sub + nam;
        }

        public string StringValue
        {
            get { return _stringValue; }
            set { _stringValue = value; }
        }
        public IStrPtr GroupPtr
        {
            get { return _groupPtr; }
            set { _groupPtr = value; }
        }
        public IStrPtr SubgroupPtr
        {
            get { return _subgroupPtr; }
            set { _subgroupPtr = value; }
        }
        public IStrPtr Subgroup2Ptr
        {
            get { return _subgroup2Ptr; }
            set { _subgroup2Ptr = value; }
        }

        protected ElementNameGroupSubgroup(uint id, IStrPtr aname, IStrPtr agroup, IStrPtr asubgroup)
        {
            // The second subgroup isn't a constructor parameter, so it starts as the shared empty
            // pointer.
            _subgroup2Ptr = CStrApi.Empty;
            // Goes through the Id property so that the cached key also starts cleared.
            Id = id;
            _namePtr = aname;
            _groupPtr = agroup ?? CStrApi.Empty;
            _subgroupPtr = asubgroup ?? CStrApi.Empty;

            // In emulation mode, names containing a parenthesis for these four element kinds are
            // only reported on the console. The object is still built.
            if (PlatformMgr.IsEmulationMode)
            {
                if (this is ElementData || this is ElementConfig || this is ElementControl || this is ElementDescription)
                {
                    if (_namePtr.Str.IndexOf("(", StringComparison.Ordinal) != -1 || _namePtr.Str.IndexOf(")", StringComparison.Ordinal) != -1)
                    {
                        Console.WriteLine("Invalid Name: " + _namePtr.Str);
                    }
                }
            }
            // Counters are incremented only for arguments that aren't null. A substituted
            // CStrApi.Empty isn't counted.
            if (aname != null) aname.IncrementUsageCounter();
            if (agroup != null) agroup.IncrementUsageCounter();
            if (asubgroup != null) asubgroup.IncrementUsageCounter();
        }
        /// <summary>
        /// Builds the key from SuffixId on first read and caches it until Id is set again. A change
        /// in ElementSuffix alone doesn't refresh it.
        /// </summary>
        public IStrPtr Key { get { return _key ?? (_key = InternalStr.New(SuffixId)); } }
        public static void SetDisabledIfNotNull(ElementNameGroupSubgroup ed, bool disabled)
        {
            if (ed != null) ed.Disabled = disabled;
        }
        protected void AddXmlAttributeIdNameGroupSubgroup(XmlWriter writer)
        {
            writer.WriteStartAttribute("id");
            // The id is formatted with CompasStaticVars.TheCultureInfo here, while SuffixId uses
            // the invariant culture.
            writer.WriteString(Id.ToString(CompasStaticVars.TheCultureInfo));
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("name");
            writer.WriteString(NamePtr.Str);
            writer.WriteEndAttribute();
            // The test is by reference. An attribute is omitted only for the shared CStrApi.Empty
            // instance, and any other pointer with empty text still writes an empty attribute.
            if (!ReferenceEquals(GroupPtr, CStrApi.Empty))
            {
                writer.WriteStartAttribute("group");
                writer.WriteString(GroupPtr.Str);
                writer.WriteEndAttribute();
            }
            if (!ReferenceEquals(SubgroupPtr, CStrApi.Empty))
            {
                writer.WriteStartAttribute("subgroup");
                writer.WriteString(SubgroupPtr.Str);
                writer.WriteEndAttribute();
            }
        }

        //              Json

        protected void AppendJsonBaseElem(StringBuilder str, RequestInfo requestInfo)
        {
            // Writes fields with no braces. Every field after the id is prefixed with ", ", so the
            // caller provides the enclosing object.
            JsonSiteApi.Js(str, "id", Id);
            // Group and subgroup go into the element only when the request asks for no grouping.
            // Other grouping modes leave them out.
            if (requestInfo.Grouping == RequestInfo.EElemGrouping.None)
            {
                str.Append(", ");
                JsonSiteApi.Js(str, "group", GroupPtr.Translate(requestInfo.Lang));
                str.Append(", ");
                JsonSiteApi.Js(str, "subGroup", SubgroupPtr.Translate(requestInfo.Lang));

            }
            str.Append(", ");
            JsonSiteApi.Js(str, "name", NamePtr.Translate(requestInfo.Lang));
            // Rename details are added only when the request asks for them.
            if (requestInfo.Rename) AppendJsonRename(str);
        }
        protected void AppendJsonUnitIfAny(StringBuilder str, Unit unit)
        {
            // Unit fields are written only for a non-null unit that actually has a unit.
            if (unit != null && !unit.HasNoUnit())
            {
                str.Append(", ");
                JsonSiteApi.Js(str, "unit", unit.Name.Str);
                str.Append(", ");
                JsonSiteApi.Js(str, "unitSymbol", unit.Abreviation);
            }
        }
        protected void AppendJsonModbusInfo(StringBuilder str, ICanSupportModbus elem)
        {
            // Nothing is written for elements whose Modbus conversion is NotSupported. The Modbus
            // value is emitted as an int.
            if (elem.TheModbusConversion != Features.ModbusAgent.ModbusConversion.NotSupported)
            {
                str.Append(", ");
                JsonSiteApi.Js(str, "modbusAddress", elem.ModbusInfoAddress());
                str.Append(", ");
                JsonSiteApi.Js(str, "modbusConversion", elem.ModbusInfoConversion());
                str.Append(", ");
                JsonSiteApi.Js(str, "modbusValue", (int)elem.ModbusValue);
            }
        }
        protected void AppendJsonHelp(StringBuilder str, IStrPtr help)
        {
            if (help != null)
            {
                str.Append(", ");
                JsonSiteApi.Js(str, "help", help.Str);
            }
        }
        protected void AppendViewLevel(StringBuilder str)
        {
            str.Append(", ");
            JsonSiteApi.Js(str, "viewLevel", OverrideViewLevel);
        }
        protected void AppendAdvancedLevel(StringBuilder str)
        {
            str.Append(", ");
            JsonSiteApi.Js(str, "advancedLevel", OverrideAdvancedLevel);
        }
        protected void AppendJsonRename(StringBuilder str)
        {
            // An element is renameable if its own flag or the global flag is set. The default
            // texts are emitted only in that case, so DefaultStrings must be assigned for such
            // elements.
            bool allowRenamingGlobalAndElement = AllowRenaming || StrPtr.AllowGlobalRenaming;
            str.Append(", ");
            JsonSiteApi.Js(str, "renameable", allowRenamingGlobalAndElement);
            if (allowRenamingGlobalAndElement)
            {
                str.Append(", ");
                JsonSiteApi.Js(str, "defaultName", DefaultStrings.NameDef.Str);
                str.Append(", ");
                JsonSiteApi.Js(str, "defaultGroup", DefaultStrings.GroupDef.Str);
                str.Append(", ");
                JsonSiteApi.Js(str, "defaultSubGroup", DefaultStrings.SubGroupDef.Str);
            }
        }
        //     END Json
        //  TO BE OVERRIDED
        public virtual void AppendJson(StringBuilder str, RequestInfo requestInfo)
        {
            // Default form: an object holding only the base fields. Subclasses override this to
            // add their own fields inside the braces.
            str.Append("{");
            AppendJsonBaseElem(str, requestInfo);
            str.Append("}");
        }

        //    the texts of the name, group and subgroup (the running element model reads them as strings)
        string IElementNameGroupSubGroup.ElementName { get { return ElementName.Str; } }
        string IElementNameGroupSubGroup.GroupNameConcat { get { return GroupSubgroupNameConcat; } }
        /// <summary>
        /// A null value becomes an empty string. These interface setters replace the pointer
        /// without calling IncrementUsageCounter.
        /// </summary>
        string IElementNameGroupSubGroup.Group { get { return GroupPtr.Str; } set { GroupPtr = InternalStr.New(value ?? ""); } }
        string IElementNameGroupSubGroup.Subgroup { get { return SubgroupPtr.Str; } set { SubgroupPtr = InternalStr.New(value ?? ""); } }
        string IElementId.Name { get { return NamePtr.Str; } set { NamePtr = InternalStr.New(value ?? ""); } }

        //    Xml
        protected void AddXmlAttributeViewLevel(XmlWriter writer, EtsiXmlInfo.EViewlevelInfo info)
        {
            // No writes nothing, and All always writes the attribute. Any other option writes it
            // only for an override value: level 1 is omitted, level 3 is written.
            if (info == EtsiXmlInfo.EViewlevelInfo.No) return;
            if (info == EtsiXmlInfo.EViewlevelInfo.All || (OverrideViewLevel != 0 && OverrideViewLevel != 1))
            {
                writer.WriteStartAttribute("view_level");
                writer.WriteString(OverrideViewLevel.ToString());
                writer.WriteEndAttribute();
            }
        }
        protected void AddXmlAttributeAdvancedLevel(XmlWriter writer, EtsiXmlInfo.EAdvancedlevelInfo info)
        {
            if (info == EtsiXmlInfo.EAdvancedlevelInfo.No) return;
            // Same selection rule as the view level attribute, applied to OverrideAdvancedLevel.
            if (info == EtsiXmlInfo.EAdvancedlevelInfo.All || (OverrideAdvancedLevel != 0 && OverrideAdvancedLevel != 1))
            {
                writer.WriteStartAttribute("advanced_level");
                writer.WriteString(OverrideAdvancedLevel.ToString());
                writer.WriteEndAttribute();
            }
        }
    }
}
