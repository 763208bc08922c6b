/*
 * Holds an equipment's tag, id and index and moves them to and from one XML element named by
 * Prefix. Saving writes Index, Tag, Id, ParentIndex and the device's status as attributes. Loading
 * reads them back, requires Index, Tag and Id, checks their ranges and reports any failure as
 * false.
 */
using System;

using System.Xml;

using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.EquipmentBase
{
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

			xmlwriter.WriteStartAttribute("Index");
			xmlwriter.WriteString(Index.ToString());
			xmlwriter.WriteEndAttribute();

			AddAttribute(xmlwriter, "Tag", Tag);
			AddAttribute(xmlwriter, "Id", Id.ToString());
			AddAttribute(xmlwriter, "ParentIndex", ParentIndex.ToString());
			// Status is only written; LoadSpecificInfoFromXMLNode never reads it back.
			AddAttribute(xmlwriter, "Status", SomeEnum.DevStatusToString(idev.DevStatus));
			
			xmlwriter.WriteEndElement();
			return true;
		}

		public override bool LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
		{
			string indexStr = xmlReader.GetAttribute("Index");
			// Tag is assigned before any check, so a load that returns false may still have
			// replaced it.
			Tag = xmlReader.GetAttribute("Tag");
			string parentIndexStr = xmlReader.GetAttribute("ParentIndex");
			string idStr = xmlReader.GetAttribute("Id");

			if (indexStr == null || Tag == null || idStr == null)	return false;
			uint indexUint = 0;
			// Index must parse within 1 to 10000.
			if (!SomeFunctions.TryParseAndWriteUInt(indexStr, ref indexUint, 1, 10000)) return false;
			Index = indexUint;
			// ParentIndex is optional and keeps its current value when absent; when present it may
			// be 0, unlike Index and Id, which must be 1 to 10000.
			if (parentIndexStr != null && !SomeFunctions.TryParseAndWriteUInt(parentIndexStr, ref ParentIndex, 0, 10000)) return false;
			if (!SomeFunctions.TryParseAndWriteUInt(idStr, ref Id, 1, 10000)) return false;
			return true;
		}

		public string ToStringSummary()
		{
			// For Tag "P" and Id 3 this gives Key followed by "(P-3)".
			return Key + "(" + Tag + "-" + Id + ")";
		}

	}
}
