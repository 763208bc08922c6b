/*
 * Describes one SNMP endpoint of the inventory: address, port (161 by default), communities and
 * index. It reads those values from an XML element and writes them back under the "EthSnmp"
 * element name.
 */
using System;
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public class DeviceInfoSnmp : DeviceInfo
    {
        static public string Prefix = "EthSnmp";
        public string IpAddress = "";
        public uint Port = 161;
        public string ReadCommunity = "public";
        public string WriteCommunity = "public";
        public uint EquIndex;

        public DeviceInfoSnmp()
        {
            TypePrefix = Prefix;
        }

        public DeviceInfoSnmp(uint index, string ip, uint port, string type, string subtype, string readCommunity, string writeCommunity)
        {
            Index = index;
            IpAddress = ip;
            Port = port;
            Type = type;
            SubType = subtype;
            ReadCommunity = readCommunity;
            WriteCommunity = writeCommunity;
            TypePrefix = Prefix;
        }

        public override bool LoadSpecificInfoFromXmlNode(XmlReader xmlReader)
        {
            try
            {
                LoadStdElements(xmlReader);

                // XmlReader.GetAttribute returns null for a missing attribute, so IpAddress and
                // ReadCommunity become null when absent.
                IpAddress = xmlReader.GetAttribute("IpAddress");
                string aPort = xmlReader.GetAttribute("Port");
                // Port keeps its current value, 161 by default, unless the attribute is present;
                // the parse is bounded to 1–65535.
                if (!string.IsNullOrEmpty(aPort))
                    SomeFunctions.TryParseAndWriteUInt(aPort, ref Port, 1, 65535);

                ReadCommunity = xmlReader.GetAttribute("ReadCommunity");
                return true;
            }
            catch
            {
                // Any exception while reading makes the load report false.
                return false;
            }
        }

        /// <summary>
        /// Writes IpAddress, Port and ReadCommunity, the same three attributes the loader reads,
        /// inside an element named by TypePrefix.
        /// </summary>
        public override bool SaveSpecificInfoToXmlNode(IDevice idev, XmlWriter xmlwriter)
        {
            xmlwriter.WriteStartElement(TypePrefix);

            SaveStdElements(idev, xmlwriter);

            AddAttribute(xmlwriter, "IpAddress", IpAddress);
            AddAttribute(xmlwriter, "Port", Port.ToString(""));
            AddAttribute(xmlwriter, "ReadCommunity", ReadCommunity);
            xmlwriter.WriteEndElement();
            return true;
        }
    }
}
