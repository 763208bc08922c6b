/*
 * Base class for elements identified by a numeric id and described by name, group, subgroup and
 * second-subgroup string pointers. The Key property is cached and built from the subclass suffix
 * plus the id, and setting Id clears that cache. JSON output always writes the id and the
 * English-translated name, and adds group and subgroup only when grouping is requested. Subclasses
 * supply the element name, the suffix and the XML writing.
 */
using System.Text;
using System.Xml;
using ZalmeMex.Entry;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Strings;
using ZalmeMex.WebSrv;
using ZalmeMex.WebSrv.Content;

namespace ZalmeMex.Elements
{
    public abstract class ElementNameGroupSubGroup : CountObject, IElementId, IElementNameGroupSubGroup, IWriteToJson, IWriteToXml
    {
        /// <summary>
        /// These start as the shared empty pointer. The constructor also falls back to it for a
        /// null group or subgroup, but stores the name exactly as passed.
        /// </summary>
        protected IStrPtr _namePtr = CStr.Gen.Empty, _groupPtr = CStr.Gen.Empty, _subgroupPtr = CStr.Gen.Empty, _subgroup2Ptr = CStr.Gen.Empty;

        private uint _id;
        private IStrPtr _key;

        public uint Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // Clearing the cached key makes Key rebuild from the new id on its next read, so a
                // stale key never survives an id change.
                _key = null;
            }
        }

        public abstract IStrPtr ElementName{get;}
        public abstract InternalStr ElementSuffix { get; }
        private DefaultNameGroupSubgroupSubgroup2 _defaultStrings;

        public DefaultNameGroupSubgroupSubgroup2 DefaultStrings
        {
            get { return _defaultStrings; }
            set { _defaultStrings = value; }
        }

        public string SuffixId
        {
            // Example: a suffix "E" with id 12 gives "E12". The invariant culture keeps the digits
            // the same whatever the thread culture is.
            get { return ElementSuffix.Str + Id.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        }

        public virtual IStrPtr NamePtr
        {
            get { return _namePtr; }
            set { _namePtr = value; }
        }

        private bool _disabled;

        public bool Disabled
        {
            get { return _disabled; }
            set { _disabled = value; }
        }

        public string GroupNameConcat
        {
            get { return GroupPtr.Str  + " " + NamePtr.Str; }
        }

        private string _stringValue;
        public string StringValue
        {
            get
            {
                return _stringValue;
            }
            set { _stringValue = value; }
        }

        public abstract void AddXMLText(XmlWriter xmlWriter, EtsiXmlInfo ei);

        public virtual IStrPtr GroupPtr
        {
            get { return _groupPtr; }
            set { _groupPtr = value; }
        }
        public virtual IStrPtr SubgroupPtr
        {
            get { return _subgroupPtr; }
            set { _subgroupPtr = value; }
        }

        public virtual IStrPtr Subgroup2Ptr
        {
            get { return _subgroup2Ptr; }
            set { _subgroup2Ptr = value; }
        }

        protected ElementNameGroupSubGroup(uint id, IStrPtr aname,
            IStrPtr agroup, IStrPtr asubgroup)
        {
            Id = id;
            _namePtr = aname;
            _groupPtr = agroup ?? CStr.Gen.Empty;
            // Subgroup2 is not a constructor argument and keeps its empty default until assigned.
            _subgroupPtr = asubgroup ?? CStr.Gen.Empty;
        }

        public IStrPtr Key
        {
            get
            {
                // The key is built on first read and then reused until the Id setter resets it.
                return _key ?? (_key = InternalStr.New(SuffixId));
            }
        }

        public static void SetDisabledIfNotNull(ElementNameGroupSubGroup ed, bool disabled)
        {
            if (ed != null)
                ed.Disabled = disabled;
        }

        public void AppendJsonBaseElem(StringBuilder str, InfoForResponseGeneration info)
        {
            JsonGenerator.Js(str, "id", Id);
            str.Append(", ");

            JsonGenerator.Js(str, "name", NamePtr.Translate("EN"));

            // A null GroupBy also passes this test, because only the exact empty string skips
            // group and subgroup.
            if (info.GroupBy != "")
            {
                str.Append(", ");
                JsonGenerator.Js(str, "group", GroupPtr.Translate("EN"));
                str.Append(", ");
                JsonGenerator.Js(str, "subGroup", SubgroupPtr.Translate("EN"));
            }
        }

        public virtual void AppendJson(StringBuilder str, InfoForResponseGeneration info)
        {
            // Overrides can wrap or extend the base fields written between these braces.
            str.Append("{");
            AppendJsonBaseElem(str, info);
            str.Append("}");
        }
    }
}
