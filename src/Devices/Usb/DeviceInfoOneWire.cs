/*
 * Device info for one-wire controllers; their keys always start with the fixed one_wire prefix.
 */
using ZalmeMex.Elements;
using ZalmeMex.Inventory;

namespace ZalmeMex.Devices.Usb
{
    public class DeviceInfoOneWire : DeviceInfo
    {
        public static string Prefix = "one_wire";

        public override string TypePrefix
        {
            get
            {
                return Prefix;
            }
        }
    }
}
