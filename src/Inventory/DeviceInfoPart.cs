/*
 * Inventory record of a device part, adding a tag, path and id to the base DeviceInfo, saved to
 * and loaded from a "Part" XML element. Saving writes the index, tag, id, parent index and the
 * device's current status. Loading reads back the index, tag, id and parent index with range
 * checks.
 */
using ZalmeMex.Features.Inventory;
using System;
using ZalmeMex.Elements;
using System.Xml;

namespace ZalmeMex.Inventory
{
    public class DeviceInfoPart : DeviceInfo
    {
        /// <summary>
        /// Used both as the TypePrefix of each instance and as the XML element name.
        /// </summary>
        static public string Prefix = "Part";

        public string Tag;
        public string Path;
        public UInt32 Id;

        public DeviceInfoPart()
        {
            TypePrefix = Prefix;
        }

        public DeviceInfoPart(DeviceInfoPart newInfoToCopy)
            : base(newInfoToCopy)
        {
            Tag = newInfoToCopy.Tag;
            Path = newInfoToCopy.Path;
            Id = newInfoToCopy.Id;
        }

        public override bool SaveSpecificInfoToXMLNode(IDevice idev, XmlWriter xmlwriter)
        {  
			xmlwriter.WriteStartElement(Prefix);

			// Path is not written here, so it is not carried through a save and load.
			AddAttribute(xmlwriter, "Index", Index.ToString());
			AddAttribute(xmlwriter, "Tag", Tag);
			AddAttribute(xmlwriter, "Id", Id.ToString());
			AddAttribute(xmlwriter, "ParentIndex", ParentIndex.ToString());
			AddAttribute(xmlwriter, "Status", Elements.SomeEnum.DevStatusToString(idev.DevStatus));
			xmlwriter.WriteEndElement();
            

            return true;
        }

        public override bool LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
        {
            String indx = xmlReader.GetAttribute("Index");
           
            Tag = xmlReader.GetAttribute("Tag");
            String parindx = xmlReader.GetAttribute("ParentIndex");
            String idpart = xmlReader.GetAttribute("Id");
            // Index, Tag and Id are required; ParentIndex may be absent, and then the field keeps
            // its value.
            if (indx == null || Tag == null || idpart == null)
                return false;

            // Each field is written as soon as it passes, so a later failure returns false with
            // earlier fields already changed. Index and Id must be 1..10000, and ParentIndex
            // 0..10000.
            if (!SomeFunctions.TryParseAndWriteUInt(indx, ref Index, 1, 10000))
                return false;
            if ((parindx != null) && !SomeFunctions.TryParseAndWriteUInt(parindx, ref ParentIndex, 0, 10000))
                return false;
            if (!SomeFunctions.TryParseAndWriteUInt(idpart, ref Id, 1, 10000))
                return false;
            
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            DeviceInfoPart other = obj as DeviceInfoPart;
            if (other == null) return false;
            // Base equality is checked first, then the three own fields, Path included.
            if (!base.Equals(obj)) return false;
            if (this.Tag != other.Tag) return false;
            if (this.Path != other.Path) return false;
            if (this.Id != other.Id) return false;
            return true;
        }

        public static bool operator ==(DeviceInfoPart left, DeviceInfoPart right)
        {
            // Two nulls are equal; a null and a non-null are not.
            if (ReferenceEquals(left, null)) return ReferenceEquals(right, null);
            return left.Equals(right);
        }

        public static bool operator !=(DeviceInfoPart left, DeviceInfoPart right)
        {
            return !(left == right);
        }
    }
}
