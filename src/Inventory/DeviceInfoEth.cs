/*
 * Describes Ethernet-connected inventory devices in two variants, Modbus over IP and SNMP. Each
 * holds an address, port, type, subtype and an optional equipment index. Each variant saves its
 * settings as attributes of one XML element named after its TypePrefix and loads them back from a
 * reader on such an element. Only Index is required on load. GetCorrespondingDevice then picks a
 * concrete device class from the Type string and returns null for types it does not know. The SNMP
 * variant also carries read and write community strings.
 */
using System;

using System.Xml;


using ZalmeMex.Equipments;

using ZalmeMex.Elements;

using ZalmeMex.EthernetDevices;
using ZalmeMex.EthernetDevices.SunSpec;

using ZalmeMex.SnmpDevices;
using ZalmeMex.Monitoring;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Inventory
{
    /// <summary>
    /// Modbus-over-IP settings. Port defaults to 502, the standard Modbus TCP port, and TypePrefix
    /// becomes "EthModbus", the element name used on save.
    /// </summary>
    public class DeviceInfoEthModbus : DeviceInfo
    {
        public static string Prefix = "EthModbus";

        public string IpAddress;
        public uint Port;
        public string Type;
        public string SubType;

        /// <summary>
        /// 0 means no equipment index. Save writes 0 as an empty attribute, and load parses only a
        /// non-empty one, with a lower bound of 1, so 0 survives a save and reload.
        /// </summary>
        public uint EquIndex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeviceInfoEthModbus()
            : base()
        {
            IpAddress = "";
            Port = 502;
            TypePrefix = Prefix;
        }

        /// <summary>
        /// Two entries count as the same endpoint when IpAddress, Type, SubType and Port are equal;
        /// Index and EquIndex are not compared, so entries with different indices can still match.
        /// A null argument gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsTheSame(DeviceInfoEthModbus a)
        {
            if (a == null)
                return false;

            if (this.IpAddress != a.IpAddress)
                return false;

            if (this.Type != a.Type)
                return false;

            if (this.SubType != a.SubType)
                return false;

            if (this.Port != a.Port)
                return false;

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeviceInfoEthModbus(uint index, string ip, uint port, string type, string subtype)
            : base()
        {
            IpAddress = "";
            Port = 502;

            // Index belongs to DeviceInfo. Every argument is stored as given, so a null ip or type
            // stays null.
            Index = index;

            IpAddress = ip;
            Port = port;
            Type = type;
            SubType = subtype;

            TypePrefix = Prefix;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
        {
            // Any exception from the reader is turned into a false result. Fields assigned before
            // the exception keep their new values.
            try
            {
                string valueStr = xmlReader.GetAttribute("Index");

                if (string.IsNullOrEmpty(valueStr) == true)
                    return false;

                // Index is the only required attribute. If it is absent, empty, or rejected by
                // TryParseAndWriteUInt with bounds 1 to uint.MaxValue, the load fails before any
                // other field is read.
                if (SomeFunctions.TryParseAndWriteUInt(valueStr, ref this.Index, 1, uint.MaxValue) == false)
                    return false;

                valueStr = xmlReader.GetAttribute("EquIndex");

                if (string.IsNullOrEmpty(valueStr) == false)
                {
                    // The parse result is ignored here, so a rejected EquIndex does not fail the
                    // load.
                    SomeFunctions.TryParseAndWriteUInt(valueStr, ref this.EquIndex, 1, uint.MaxValue);
                }

                // XmlReader.GetAttribute returns null for an absent attribute, so IpAddress, Type
                // and SubType become null rather than keeping their defaults.
                this.IpAddress = xmlReader.GetAttribute("IpAddress");

                valueStr = xmlReader.GetAttribute("Port");

                if (string.IsNullOrEmpty(valueStr) == false)
                {
                    // Port is bounded to 1 to ushort.MaxValue (65535). A missing Port keeps its
                    // current value, which is 502 after the parameterless constructor.
                    SomeFunctions.TryParseAndWriteUInt(valueStr, ref this.Port, 1, ushort.MaxValue);
                }

                this.Type = xmlReader.GetAttribute("Type");
                this.SubType = xmlReader.GetAttribute("SubType");

                return true;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool SaveSpecificInfoToXMLNode(IDevice idev, System.Xml.XmlWriter xmlwriter)
        {
            // Writes one element with one attribute per setting, plus Status taken from idev, so
            // idev must not be null.
            xmlwriter.WriteStartElement(TypePrefix);

            // index
            xmlwriter.WriteStartAttribute("Index");
            xmlwriter.WriteString(this.Index.ToString());
            xmlwriter.WriteEndAttribute();

            if (EquIndex != 0)
                AddAttribute(xmlwriter, "EquIndex", this.EquIndex.ToString());
            else
                AddAttribute(xmlwriter, "EquIndex", "");

            AddAttribute(xmlwriter, "IpAddress", this.IpAddress);
            AddAttribute(xmlwriter, "Port", this.Port.ToString());
            AddAttribute(xmlwriter, "Type", this.Type);
            AddAttribute(xmlwriter, "SubType", this.SubType);

            // Status is written for the device's current state but is not read back on load.
            AddAttribute(xmlwriter, "Status", SomeEnum.DevStatusToString(idev.DevStatus));

            xmlwriter.WriteEndElement();

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EthernetModbusDevice GetCorrespondingDevice(CompasGlobals compasMonitoringGlobals)
        {
            // Type is compared case-sensitively. Only "AXS" and "ION" map to a device; any other
            // value, including null, gives null.
            if (Type == "AXS")
            {
                return new OutbackAxs(this);
            }
            else if (Type == "ION")
            {
                return new EthernetSchneiderIon(this);
            }

            return null;
        }
    }

    /// <summary>
    /// SNMP settings. Port defaults to 161, the standard SNMP agent port, both community strings
    /// default to "public", and TypePrefix becomes "EthSnmp".
    /// </summary>
    public class DeviceInfoSnmp : DeviceInfo
    {
        public static string Prefix = "EthSnmp";

        public string IpAddress;
        public uint Port;
        public string ReadCommunity;
        public string WriteCommunity;
        public string Type;
        public string SubType;

        public uint EquIndex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeviceInfoSnmp()
            : base()
        {
            IpAddress = "";
            Port = 161;
            ReadCommunity = "public";
            WriteCommunity = "public";

            TypePrefix = Prefix;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeviceInfoSnmp(uint index, string ip, uint port, string type, string subtype, string readCommunity, string writeCommunity)
            : base()
        {
            IpAddress = "";
            Port = 161;
            ReadCommunity = "public";
            WriteCommunity = "public";

            Index = index;
            IpAddress = ip;
            Port = port;
            Type = type;
            SubType = subtype;
            ReadCommunity = readCommunity;
            WriteCommunity = writeCommunity;

            TypePrefix = Prefix;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
        {
            try
            {
                string valueStr = xmlReader.GetAttribute("Index");

                if (string.IsNullOrEmpty(valueStr) == true)
                    return false;

                if (SomeFunctions.TryParseAndWriteUInt(valueStr, ref this.Index, 1, uint.MaxValue) == false)
                    return false;

                valueStr = xmlReader.GetAttribute("EquIndex");

                if (string.IsNullOrEmpty(valueStr) == false)
                {
                    SomeFunctions.TryParseAndWriteUInt(valueStr, ref this.EquIndex, 1, uint.MaxValue);
                }

                this.IpAddress = xmlReader.GetAttribute("IpAddress");

                valueStr = xmlReader.GetAttribute("Port");

                if (string.IsNullOrEmpty(valueStr) == false)
                {
                    SomeFunctions.TryParseAndWriteUInt(valueStr, ref this.Port, 1, ushort.MaxValue);
                }

                // ReadCommunity becomes null when the attribute is absent. WriteCommunity is not
                // among the attributes these load and save methods handle, so after a load it
                // keeps the value set by the constructor.
                this.ReadCommunity = xmlReader.GetAttribute("ReadCommunity");

                this.Type = xmlReader.GetAttribute("Type");
                this.SubType = xmlReader.GetAttribute("SubType");

                return true;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool SaveSpecificInfoToXMLNode(IDevice idev, System.Xml.XmlWriter xmlwriter)
        {
            xmlwriter.WriteStartElement(TypePrefix);

            // index
            xmlwriter.WriteStartAttribute("Index");
            xmlwriter.WriteString(this.Index.ToString());
            xmlwriter.WriteEndAttribute();

            if (EquIndex != 0)
                AddAttribute(xmlwriter, "EquIndex", this.EquIndex.ToString());
            else
                AddAttribute(xmlwriter, "EquIndex", "");

            AddAttribute(xmlwriter, "IpAddress", this.IpAddress);
            AddAttribute(xmlwriter, "Port", this.Port.ToString());
            // Only ReadCommunity of the two community strings appears in the saved element.
            AddAttribute(xmlwriter, "ReadCommunity", this.ReadCommunity);
            AddAttribute(xmlwriter, "Type", this.Type);
            AddAttribute(xmlwriter, "SubType", this.SubType);

            AddAttribute(xmlwriter, "Status", SomeEnum.DevStatusToString(idev.DevStatus));
            
            xmlwriter.WriteEndElement();

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SnmpDevice GetCorrespondingDevice(CompasGlobals compasMonitoringGlobals)
        {
            // The Type string selects one of four SNMP device classes, each built from the globals
            // and this info. Comparison is case-sensitive, and any other value returns null.
            if (Type == "CXC_DC")
            {
                return new SnmpDeviceCXCForDCSystem(compasMonitoringGlobals, this);
            }
            else if (Type == "CXC_SITE")
            {
                return new SnmpDeviceCXCForSite(compasMonitoringGlobals, this);
            }
            else if (Type == "CXC_INVERTER")
            {
                return new SnmpDeviceCXCForInverterSystem(compasMonitoringGlobals, this);
            }
            else if (Type == "GENERIC")
            {
                return new GenericSnmpDevice(compasMonitoringGlobals, this);
            }
            else
                return null;
        }
    }
}
