/*
 * Holds one control's id, name, group, subgroup, disabled flag and a free string value, and writes
 * them out as a "control" XML element. The plain string properties are the stored state. The
 * NamePtr, GroupPtr and SubgroupPtr wrappers read from them and write back into them, so either
 * form can change a text. Get and Set read and store StringValue as is. AddXMLText emits the
 * element only while Disabled is false and leaves out an empty group or subgroup.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace ZalmeMex.Elements
{
    public class ElementControlBase : IElementNameGroupSubGroup, IElementId
    {
        /// <summary>
        /// Cached wrappers for the three texts. Each getter passes its field by ref to
        /// ElementStrPtr.Of together with the current text, so the field can be filled or replaced
        /// there.
        /// </summary>
        private Features.Strings.IStrPtr _namePtr, _groupPtr, _subgroupPtr;

        /// <summary>
        /// The name, group and subgroup as translatable texts; setting one sets the text.
        /// </summary>
        public Features.Strings.IStrPtr NamePtr { get { return ElementStrPtr.Of(Name, ref _namePtr); } set { _namePtr = value; Name = value == null ? null : value.Str; } }
        /// <summary>
        /// As with NamePtr, assigning null stores null both in the wrapper field and in the plain
        /// text.
        /// </summary>
        public Features.Strings.IStrPtr GroupPtr { get { return ElementStrPtr.Of(Group, ref _groupPtr); } set { _groupPtr = value; Group = value == null ? null : value.Str; } }
        public Features.Strings.IStrPtr SubgroupPtr { get { return ElementStrPtr.Of(Subgroup, ref _subgroupPtr); } set { _subgroupPtr = value; Subgroup = value == null ? null : value.Str; } }

        /// <summary>
        /// Group, subgroup and name joined by spaces (an empty group or subgroup is left out).
        /// </summary>
        public string GroupSubgroupNameConcat
        {
            get { return ElementStrPtr.GroupSubgroupName(Group, Subgroup, Name); }
        }

        #region Fields

        #region IDescribableElement
        //IDescribableElement
        private uint _id;
        private string _name;
        private bool _disabled;

        #endregion

        #region IDescribableSubGroup

        //IDescribableSubGroup
        private string _stringValue;
        private string _group;
        private string _subgroup;

        #endregion

        #endregion

        #region Props

        #region IDescribableElement
        //IDescribableElement
        public string ElementName
        {
            // The same word AddXMLText uses as the element name.
            get { return "control"; }
        }

        public uint Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool Disabled
        {
            get { return _disabled; }
            set { _disabled = value; }
        }

        public string GroupNameConcat
        {
            // Plain concatenation without the empty check of GroupSubgroupNameConcat: Group "A"
            // and Name "B" give "A B", while an empty Group gives " B".
            get { return Group + " " + Name; }
        }
        #endregion

        #region IDescribableSubGroup

        //IDescribableSubGroup
        public string StringValue
        {
            get { return _stringValue; }
            set { _stringValue = value; }
        }

        public string Group
        {
            get { return _group; }
            set { _group = value; }
        }

        public string Subgroup
        {
            get { return _subgroup; }
            set { _subgroup = value; }
        }

        #endregion

        #endregion

        #region Ctor

        /// <summary>
        /// Group, Subgroup and StringValue stay null until set.
        /// </summary>
        public ElementControlBase(uint anid, string aName)
        {
            Id = anid;
            Name = aName;
        }
        #endregion

        #region IElementValueString Members
        //IElementValueString
        public string Get()
        {
            return StringValue;
        }

        public SomeEnum.SetValueCode Set(string str)
        {
            StringValue = str;
            // Any string, including null, is stored and Ok is returned, with no parsing or range
            // check.
            return SomeEnum.SetValueCode.Ok;
        }
        #endregion

        public void AddXMLText(XmlWriter xmlWriter)
        {
            // A disabled control produces no output, not even an empty element.
            if (Disabled)
            {
                return;
            }

            xmlWriter.WriteStartElement("control");

            xmlWriter.WriteStartAttribute("id");
            // The id is formatted with CompasStaticVars.TheCultureInfo rather than the thread's
            // culture.
            xmlWriter.WriteString(Id.ToString(Monitoring.CompasStaticVars.TheCultureInfo));
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("name");
            xmlWriter.WriteString(Name);
            xmlWriter.WriteEndAttribute();

            // Group is written only when an invariant comparison finds it differs from "", so a
            // control with Group "" gets no group attribute. Subgroup below follows the same rule.
            if (string.Compare(Group, "", StringComparison.InvariantCulture) != 0)
            {
                xmlWriter.WriteStartAttribute("group");
                xmlWriter.WriteString(Group);
                xmlWriter.WriteEndAttribute();
            }

            if (string.Compare(Subgroup, "", StringComparison.InvariantCulture) != 0)
            {
                xmlWriter.WriteStartAttribute("subgroup");
                xmlWriter.WriteString(Subgroup);
                xmlWriter.WriteEndAttribute();
            }

            xmlWriter.WriteEndElement();
        }
    }
}
