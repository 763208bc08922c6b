/*
 * Writes a physical inventory's chassis to XML and rebuilds the inventory from a devices file.
 * AddXmlOfChassis stores the caller's writer in a field and emits one element per chassis, so the
 * private writing helpers depend on it having run first. LoadInventory streams the file, parses
 * each chassis element with LoadSpecificInfoFromXMLNode and adds each result to the inventory.
 */
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace ZalmeMex.Inventory.Physical
{
	public class XmlGeneratorPhysicalInventory
	{
		/// <summary>
		/// Set only by AddXmlOfChassis; SaveSpecificInfoToXMLNode and AddAttribute write through
		/// it.
		/// </summary>
		private XmlWriter m_XmlWriter;

		private PhysicalInventory m_PhysicalInventory;

		public XmlGeneratorPhysicalInventory(PhysicalInventory physicalInventory)
		{
			m_PhysicalInventory = physicalInventory;
		}

		public void AddXmlOfChassis(XmlWriter xmlwriter)
		{
			m_XmlWriter = xmlwriter;
			xmlwriter.WriteStartElement("PhysicalTable");
			foreach (Chassis wch in m_PhysicalInventory.Collection.GetAll())
			{
				SaveSpecificInfoToXMLNode(wch);
			}
			xmlwriter.WriteEndElement();
		}

		public void LoadInventory()
		{
			// The path is the flash root plus a fixed relative part; if the file is missing, the
			// inventory is left unchanged.
			string wFilePath = CompasStaticVars.FlashPath + "\\User\\devices.xml";
			try
			{
				if (!File.Exists(wFilePath))
				{
					return;
				}
				XmlReaderSettings wsTg = new XmlReaderSettings();
				// Fragment conformance lets the file hold several top-level elements.
				wsTg.ConformanceLevel = ConformanceLevel.Fragment;
				wsTg.IgnoreWhitespace = true;
				wsTg.IgnoreComments = true;
				wsTg.CloseInput = true;
				XmlReader wfr = XmlReader.Create(System.IO.File.OpenRead(wFilePath), wsTg);
				// Each match positions the reader on a chassis element so its attributes can be
				// read; the loop ends when no further element is found.
				while (wfr.ReadToFollowing(ChassisInformation.Prefix))
				{
					ChassisInformation wsi = LoadSpecificInfoFromXMLNode(wfr);
					m_PhysicalInventory.Add(wsi);
				}
				wfr.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		public ChassisInformation LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
		{
			string wType = xmlReader.GetAttribute("Index");
			string wTag = xmlReader.GetAttribute("Tag");
			string wParentId = xmlReader.GetAttribute("ParentIndex");
			string wId = xmlReader.GetAttribute("Id");
			// ParentIndex is optional and defaults to 0; the other three attributes are required.
			if (wType == null || wTag == null || wId == null)
			{
				throw new ApplicationException("Error parsing inventory xml file.");
			}
			uint iType = 0u;
			if (!SomeFunctions.TryParseAndWriteUInt(wType, ref iType, 0u, 10000u))
			{
				throw new ApplicationException("Error parsing inventory xml file.");
			}
			uint iParentId = 0u;
			if (wParentId != null && !SomeFunctions.TryParseAndWriteUInt(wParentId, ref iParentId, 0u, 10000u))
			{
				throw new ApplicationException("Error parsing inventory xml file.");
			}
			uint iId = 0u;
			// Id uses a lower bound of 1, while Index and ParentIndex accept 0.
			if (!SomeFunctions.TryParseAndWriteUInt(wId, ref iId, 1u, 10000u))
			{
				throw new ApplicationException("Error parsing inventory xml file.");
			}
			// The parse ignores case, so a Tag in any casing matches the enum name; an unknown
			// name makes Enum.Parse throw.
			object parsedEnumObj = Enum.Parse(typeof(ChassisInformation.ChassisType), wTag, true);
			if (parsedEnumObj.GetType() != typeof(ChassisInformation.ChassisType))
			{
				throw new ApplicationException("Error parsing inventory xml file.");
			}
			ChassisInformation.ChassisType parsedEnum = (ChassisInformation.ChassisType)parsedEnumObj;
			return new ChassisInformation(parsedEnum, iId, iType, iParentId);
		}

		private void SaveSpecificInfoToXMLNode(Chassis chassis)
		{
			m_XmlWriter.WriteStartElement(ChassisInformation.Prefix);
			// The "Id" attribute takes Info.Index and "Index" takes Info.Id, and the loader reads
			// them back under the same attribute names.
			AddAttribute("Id", chassis.Info.Index.ToString());
			AddAttribute("Index", chassis.Info.Id.ToString());
			AddAttribute("ParentIndex", chassis.Info.ParentId.ToString());
			AddAttribute("Tag", chassis.Info.StrType);
			if (chassis.Slots != null)
			{
				AddAttribute("SlotCount", chassis.Slots.Count.ToString());
				// Slot attributes are named slot1 through slotN, reading Slots[1] up to
				// Slots[Count].
				for (int i = 1; i <= chassis.Slots.Count; i++)
				{
					AddAttribute("slot" + i, chassis.Slots[i].SlottedItemId.ToString());
				}
			}
			m_XmlWriter.WriteEndElement();
		}

		private void AddAttribute(string key, string value)
		{
			m_XmlWriter.WriteStartAttribute(key);
			m_XmlWriter.WriteString(value);
			m_XmlWriter.WriteEndAttribute();
		}
	}
}
