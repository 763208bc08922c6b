/*
 * Holds one named data element: an id with a text value, plus an optional group, subgroup and
 * record configuration. It writes the element as a "data" XML element. The value is read and
 * written through Get and Set. The name parts can also be reached as translatable text pointers,
 * whose setters copy the pointer's text into the plain fields. AddXmlText serialises whatever the
 * fields hold at the time of the call.
 */
using System;
using System.Xml;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Elements
{
    public class ElementDataBase : IElementNameGroupSubGroup, IElementId
    {
        /// <summary>
        /// One pointer cache per name part; each Ptr getter passes the current text and this field
        /// by ref to ElementStrPtr.Of.
        /// </summary>
        private Features.Strings.IStrPtr _namePtr, _groupPtr, _subgroupPtr;

        /// <summary>
        /// The name, group and subgroup as translatable texts; setting one sets the text.
        /// </summary>
        public Features.Strings.IStrPtr NamePtr { get { return ElementStrPtr.Of(Name, ref _namePtr); } set { _namePtr = value; Name = value == null ? null : value.Str; } }
        public Features.Strings.IStrPtr GroupPtr { get { return ElementStrPtr.Of(Group, ref _groupPtr); } set { _groupPtr = value; Group = value == null ? null : value.Str; } }
        public Features.Strings.IStrPtr SubgroupPtr { get { return ElementStrPtr.Of(Subgroup, ref _subgroupPtr); } set { _subgroupPtr = value; Subgroup = value == null ? null : value.Str; } }

        /// <summary>
        /// Group, subgroup and name joined by spaces (an empty group or subgroup is left out).
        /// </summary>
        public string GroupSubgroupNameConcat
        {
            get { return ElementStrPtr.GroupSubgroupName(Group, Subgroup, Name); }
        }

        /// <summary>
        /// The fixed tag name, the same one AddXmlText opens the element with.
        /// </summary>
        public string ElementName
        {
            get { return "data"; }
        }
        /// <summary>
        /// Starts as "" from the constructor; AddXmlText writes it as record_conf only when it is
        /// non-empty.
        /// </summary>
        public string RecordConf;
        public ElementDataRecord TheElementDataRecord;
        private UInt32 _id;
        private string _name;
        private string _value;
        private string _group;
        private string _subgroup;
        public string Group { get { return _group; } set { _group = value; } }
        public string Subgroup { get { return _subgroup; } set { _subgroup = value; } }
        public UInt32 Id { get { return _id; } set { _id = value; } }
        public String Name { get { return _name; } set { _name = value; } }
        /// <summary>
        /// The name the user gives the element (its Name).
        /// </summary>
        public String CustomName { get { return Name; } set { Name = value; } }
        public String StringValue { get { return _value; } set { _value = value; } }
        /// <summary>
        /// Unlike GroupSubgroupNameConcat, it always inserts the space, so a null Group with Name
        /// "x" gives " x".
        /// </summary>
        public String GroupNameConcat { get { return (Group + " " + Name); } }

        /// <summary>
        /// Group, subgroup, value and the pointer caches stay null until set, and Disabled starts
        /// false.
        /// </summary>
        public ElementDataBase(uint anid, string aName)
        {
            RecordConf = "";
            Id = anid;
            Name = aName;
        }

        public string Get()
        {
            return StringValue;
        }

        /// <summary>
        /// Accepts any text, null included, and always reports Ok; no format or range check is made
        /// here.
        /// </summary>
        public SomeEnum.SetValueCode Set(string str)
        {
            StringValue = str;
            return SomeEnum.SetValueCode.Ok;
        }

        private bool _disabled;
        public bool Disabled { get { return _disabled; } set { _disabled = value; } }

        public void AddXmlText(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("data");
            xmlWriter.WriteStartAttribute("id");
            // The id is written in the program's culture. The name is always written, even when
            // null, while group, subgroup and record_conf are left out when null or empty.
            xmlWriter.WriteString(this.Id.ToString(CompasStaticVars.TheCultureInfo));
            xmlWriter.WriteEndAttribute();
            xmlWriter.WriteStartAttribute("name");
            xmlWriter.WriteString(this.Name);
            xmlWriter.WriteEndAttribute();
            if (!String.IsNullOrEmpty(this.Group))
            {
                xmlWriter.WriteStartAttribute("group");
                xmlWriter.WriteString(this.Group);
                xmlWriter.WriteEndAttribute();
            }
            if (!String.IsNullOrEmpty(this.Subgroup))
            {
                xmlWriter.WriteStartAttribute("subgroup");
                xmlWriter.WriteString(this.Subgroup);
                xmlWriter.WriteEndAttribute();
            }
            if (!String.IsNullOrEmpty(this.RecordConf))
            {
                xmlWriter.WriteStartAttribute("record_conf");
                xmlWriter.WriteString(this.RecordConf);
                xmlWriter.WriteEndAttribute();
            }
            // The value becomes the element's text content and comes after all attributes, since
            // XmlWriter cannot add attributes once content has started.
            xmlWriter.WriteString(this.StringValue);
            xmlWriter.WriteEndElement();
        }
    }
}
