using ZalmeMex.Features.Inventory;
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.ModbusDevice;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Inventory
{
    /// <summary>
    /// Inventory information of a Modbus device on the RS485 bus: its address, its type (as the
    /// RS485 configuration names it, e.g. "PM9C(3)") and the index of the equipment it is linked to.
    /// </summary>
    public class DeviceInfoRs485 : DeviceInfo
    {
        private static class Rs485InfoParam
        {
            public const string Index = "Index";
            public const string EquIndex = "EquIndex";
            public const string Address = "Address";
            public const string Type = "Type";
            public const string ExtraInfo = "ExtraInfo";
            public const string Status = "Status";
        }

        public static string Prefix = "Rs485";

        public byte Rs485Address;
        public string Type;
        public string ExtraInfo;
        public uint EquIndex;

        public DeviceInfoRs485()
        {
            Type = "";
            ExtraInfo = "";
            TypePrefix = Prefix;
        }

        public DeviceInfoRs485(byte rs485Address, string type, string extraInfo)
            : this()
        {
            Rs485Address = rs485Address;
            Type = type;
            ExtraInfo = extraInfo;
        }

        public override bool LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
        {
            string strIndex = xmlReader.GetAttribute(Rs485InfoParam.Index);
            if (string.IsNullOrEmpty(strIndex)) return false;
            if (!SomeFunctions.TryParseAndWriteUInt(strIndex, ref Index, 1, uint.MaxValue)) return false;

            string strEquIndex = xmlReader.GetAttribute(Rs485InfoParam.EquIndex);
            if (!string.IsNullOrEmpty(strEquIndex))
                SomeFunctions.TryParseAndWriteUInt(strEquIndex, ref EquIndex, 1, uint.MaxValue);

            uint address = 0;
            if (!SomeFunctions.TryParseAndWriteUInt(xmlReader.GetAttribute(Rs485InfoParam.Address), ref address, 0, 255)) return false;
            Rs485Address = (byte)address;
            Type = xmlReader.GetAttribute(Rs485InfoParam.Type) ?? "";
            ExtraInfo = xmlReader.GetAttribute(Rs485InfoParam.ExtraInfo) ?? "";
            return true;
        }

        public override bool SaveSpecificInfoToXMLNode(IDevice idev, XmlWriter xmlwriter)
        {
            xmlwriter.WriteStartElement(TypePrefix);
            AddAttribute(xmlwriter, Rs485InfoParam.Index, Index.ToString(CompasStaticVars.TheCultureInfo));
            AddAttribute(xmlwriter, Rs485InfoParam.EquIndex, EquIndex != 0 ? EquIndex.ToString(CompasStaticVars.TheCultureInfo) : "");
            AddAttribute(xmlwriter, Rs485InfoParam.Address, Rs485Address.ToString(CompasStaticVars.TheCultureInfo));
            AddAttribute(xmlwriter, Rs485InfoParam.Type, Type);
            AddAttribute(xmlwriter, Rs485InfoParam.ExtraInfo, ExtraInfo);
            AddAttribute(xmlwriter, Rs485InfoParam.Status, SomeEnum.DevStatusToString(idev.DevStatus));
            xmlwriter.WriteEndElement();
            return true;
        }

        /// <summary>
        /// The Modbus device of this type at this address; null for a type this version does not
        /// know (the inventory then logs it as unsupported).
        /// </summary>
        public Rs485ModbusDevice GetCorrespondingDevice(CompasGlobals compasMonitoringGlobals)
        {
            if (Type == "PM9C")
                return new ModbusDevicePm9C(this, compasMonitoringGlobals);
            if (Type == "IEM3150")
                return new ModbusDeviceIem3150(this, compasMonitoringGlobals);
            return null;
        }
    }
}
