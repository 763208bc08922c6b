using ZalmeMex.Inventory;

namespace ZalmeMex.Features.Inventory
{
    /// <summary>
    /// The inventory information of an Ethernet device (EthDevMgr's devices, configured as
    /// "TYPE(ip:port,linked equipment,specific info)"): its address and port, the short path of the
    /// equipment it is linked to and a device specific information (the Modbus address of a device
    /// behind a gateway).
    /// </summary>
    public class DeviceInfoEth : DeviceInfo
    {
        public static string Prefix = "eth";

        public string IpAddress;

        public uint Port;

        public string SpecificExtraInfo;

        private string _linkedEquExtraInfo;

        public DeviceInfoEth()
        {
            TypePrefix = Prefix;
        }

        public DeviceInfoEth(string ipAddress, uint port, string type, string subType, string specificExtraInfo)
            : this()
        {
            IpAddress = ipAddress;
            Port = port;
            Type = type;
            SubType = subType;
            SpecificExtraInfo = specificExtraInfo;
        }

        /// <summary>
        /// The short path of the linked equipment ("dc1"); it also gives EquPath while that is empty.
        /// </summary>
        public string LinkedEquExtraInfo
        {
            get { return _linkedEquExtraInfo; }
            set
            {
                _linkedEquExtraInfo = value;
                if (!string.IsNullOrEmpty(_linkedEquExtraInfo) && string.IsNullOrEmpty(EquPath))
                {
                    EquPath = DeviceInventory.ConvertShortPathToFullPath(_linkedEquExtraInfo);
                }
            }
        }

        /// <summary>
        /// The device in the form of the Ethernet configuration string, e.g. "INVIEW_GW(192.0.2.5:80)"
        /// or "PM9C(192.0.2.6:502,dc1,3)".
        /// </summary>
        public string ToConfigString()
        {
            string additionnalParameters = "";
            if (!string.IsNullOrEmpty(LinkedEquExtraInfo) || !string.IsNullOrEmpty(SpecificExtraInfo))
            {
                additionnalParameters = "," + LinkedEquExtraInfo;
            }
            if (!string.IsNullOrEmpty(SpecificExtraInfo))
            {
                additionnalParameters += "," + SpecificExtraInfo;
            }
            return Type + "(" + IpAddress + ":" + Port + additionnalParameters + ")";
        }
    }
}
