using ZalmeMex.Features.Strings;
using StringMgr = ZalmeMex.Monitoring.CompasStaticVars; // the running version keeps the culture there

namespace ZalmeMex.Features.CanOpen.Lss
{
    public class LssDeviceInfo
    {
        public readonly byte DriverId; // read by the input params for compass
        public readonly byte NodeId;  // read by the input params for compass

        public uint VendorId;
        public uint ProductId;
        /// <summary>
        ///  If this value is split into groups of 8 bits each, it denotes the
        /// major revision number, the minor revision number, the build number
        /// and the custom specific revision number, respectively.
        /// </summary>
        public uint RevisionNumber;

        public uint SerialNumber;

        public uint AdditionalInformation; // read by the input params for compass

        /// <summary>
        /// The phase a device is cabled on, which the inventory (DeviceInfoCanOpenNode) keeps in
        /// the additional information.
        /// </summary>
        public uint Phase
        {
            get { return AdditionalInformation; }
            set { AdditionalInformation = value; }
        }

        public bool ReallyConfigured;

        public LssDeviceInfo(byte driverId, uint vendorId, uint productId, uint revisionNumber, uint serialNumber, byte nodeId, uint additionalInformation)
        {
            this.DriverId = driverId;
            this.VendorId = vendorId;
            this.ProductId = productId;
            this.RevisionNumber = revisionNumber;
            this.SerialNumber = serialNumber;
            this.NodeId = nodeId;
            this.AdditionalInformation = additionalInformation;
        }

        /// <summary>
        /// Without a driver id (driver 0), as the LSS device models make their emulated devices.
        /// </summary>
        public LssDeviceInfo(uint vendorId, uint productId, uint revisionNumber, uint serialNumber, byte nodeId, uint additionalInformation)
            : this(0, vendorId, productId, revisionNumber, serialNumber, nodeId, additionalInformation)
        {
        }

        /// <summary>
        /// The first field combines driver and node as DriverId * 1000 + NodeId, e.g. driver 2,
        /// node 5 gives 2005; GetLssDeviceInfo reverses this.
        /// </summary>
        public string GetLssDeviceStringInfo()
        {
            return "("
                + ((DriverId * 1000) + NodeId).ToString(StringMgr.TheCultureInfo) + ","
                + VendorId.ToString(StringMgr.TheCultureInfo) + ","
                + ProductId.ToString(StringMgr.TheCultureInfo) + ","
                + RevisionNumber.ToString(StringMgr.TheCultureInfo) + ","
                + SerialNumber.ToString(StringMgr.TheCultureInfo) + ","
                + AdditionalInformation.ToString(StringMgr.TheCultureInfo)
                + ")";
        }


        
        /// <summary>
        /// Returns null on parsing error
        /// </summary>
        /// <param name="loadText"></param>
        /// <returns></returns>
        public static LssDeviceInfo GetLssDeviceInfo(string loadText)
        {
            try
            {
                // Parentheses are removed anywhere in the text, not only at the ends.
                loadText = loadText.Replace("(", "").Replace(")", "");
                string[] loadedConfig = loadText.Split(new char[] { ',' });
                // Five fields are required; the sixth (additional information) is optional and
                // defaults to 0.
                if (loadedConfig.Length >= 5)
                {
                    uint longId = uint.Parse(loadedConfig[0]);

                    uint vendorId = uint.Parse(loadedConfig[1]);
                    uint productId = uint.Parse(loadedConfig[2]);
                    uint revId =  uint.Parse(loadedConfig[3]);
                    uint serialNb = uint.Parse(loadedConfig[4]);
                    uint addInfo = 0;
                    if(loadedConfig.Length > 5)
                    {
                        addInfo = uint.Parse(loadedConfig[5]);
                    }
                    // Splits the combined ID back, e.g. 2005 gives driver 2, node 5; the byte
                    // casts keep only the low 8 bits.
                    return new LssDeviceInfo((byte)(longId / 1000), vendorId, productId, revId, serialNb, (byte)(longId % 1000), addInfo);
                }
                else return null;
            }
            catch
            {
                // Any parse or overflow error returns null instead of throwing.
                return null;
            }

        }
    }
}
