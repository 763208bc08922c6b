using ZalmeMex.Features.Inventory;
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Inventory
{
    /// <summary>
    /// Inventory information of an equipment as devices.xml keeps it: its index, its tag, its id
    /// under its parent and the index of its parent.
    /// </summary>
    public class DeviceInfoEquipment : DeviceInfo
    {
        static public string Prefix = "Equ";
        public string Tag;
        public uint Id;

        public DeviceInfoEquipment()
        {
            TypePrefix = Prefix;
        }

        public override bool SaveSpecificInfoToXMLNode(IDevice idev, XmlWriter xmlwriter)
        {
            xmlwriter.WriteStartElement(Prefix);
            AddAttribute(xmlwriter, "Index", Index.ToString(CompasStaticVars.TheCultureInfo));
            AddAttribute(xmlwriter, "Tag", Tag);
            AddAttribute(xmlwriter, "Id", Id.ToString(CompasStaticVars.TheCultureInfo));
            AddAttribute(xmlwriter, "ParentIndex", ParentIndex.ToString(CompasStaticVars.TheCultureInfo));
            AddAttribute(xmlwriter, "Status", SomeEnum.DevStatusToString(idev.DevStatus));
            xmlwriter.WriteEndElement();
            return true;
        }

        /// <summary>
        /// Index, Tag and Id are required; ParentIndex is optional and keeps its value when absent.
        /// </summary>
        public override bool LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
        {
            string indexStr = xmlReader.GetAttribute("Index");
            Tag = xmlReader.GetAttribute("Tag");
            string parentIndexStr = xmlReader.GetAttribute("ParentIndex");
            string idStr = xmlReader.GetAttribute("Id");

            if (indexStr == null || Tag == null || idStr == null) return false;
            if (!SomeFunctions.TryParseAndWriteUInt(indexStr, ref Index, 1, 10000)) return false;
            if (parentIndexStr != null && !SomeFunctions.TryParseAndWriteUInt(parentIndexStr, ref ParentIndex, 0, 10000)) return false;
            if (!SomeFunctions.TryParseAndWriteUInt(idStr, ref Id, 1, 10000)) return false;
            return true;
        }
    }
}
