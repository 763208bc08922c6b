/*
 * Holds one element's id, name, group, subgroup, disabled flag and free text, and writes them out
 * as a "description" XML element. The three Ptr properties sit on top of the plain string
 * properties. Setting one stores the pointer and copies its Str into the matching string. Reading
 * one passes the current string and the cached field by reference to ElementStrPtr.Of.
 */
using ZalmeMex.Monitoring;
using System.Runtime.CompilerServices;
using System.Xml;

namespace ZalmeMex.Elements
{
	public class ElementDescriptionBase : IElementNameGroupSubGroup, IElementId
	{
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
		/// Written as the text content of the element by AddXmlText, after all the attributes.
		/// </summary>
		public string StringValue;

		private uint _id;

		private string _name;

		private string _group;

		private string _subgroup;

		private bool _disabled;

		public string ElementName
		{
			get
			{
				return "description";
			}
		}

		public uint Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public string Group {
			get
			{
				return _group;
			}
			set
			{
				_group = value;
			}
		}

		public string Subgroup {
			get
			{
				return _subgroup;
			}
			set
			{
				_subgroup = value;
			}
		}

		public string GroupNameConcat
		{
			get
			{
				// A space is always inserted, so a null or empty Group gives a leading space:
				// Group null and Name "Fan" yield " Fan".
				return string.Concat(Group, " ", Name);
			}
		}

		public ElementDescriptionBase(uint anid, string aName)
		{
			Id = anid;
			Name = aName;
		}

		public ElementDescriptionBase()
		{
		}

		public bool Disabled
		{
			get
			{
				return _disabled;
			}
			set
			{
				_disabled = value;
			}
		}

		public void AddXmlText(XmlWriter xmlwriter)
		{
			xmlwriter.WriteStartElement("description");
			xmlwriter.WriteStartAttribute("id");
			// Formats with the shared culture rather than the thread culture, so the id text does
			// not change with the machine's locale.
			xmlwriter.WriteString(Id.ToString(CompasStaticVars.TheCultureInfo));
			xmlwriter.WriteEndAttribute();
			xmlwriter.WriteStartAttribute("name");
			xmlwriter.WriteString(Name);
			xmlwriter.WriteEndAttribute();
			// The group attribute is left out only when Group is exactly the empty string. The
			// subgroup test below works the same way.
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
			// Must come after every attribute, because writing content closes the start tag and no
			// attribute can follow it.
			xmlwriter.WriteString(StringValue);
			xmlwriter.WriteEndElement();
		}
	}
}
