using System.Windows.Forms;

using ZalmeMex;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// A StringBattery
    /// </summary>
    public partial class BatteryString : Equipment
    {
        public BatteryString(uint anID, DcSystem dcSystem, uint equUid)
            : base(dcSystem, EquStdInfo.InfoBattery, anID, equUid)
        {
            MyDcSystem = dcSystem;
        }

        /// <summary>
        /// The battery string BELONG to a DCSystem
        /// </summary>
        public DcSystem MyDcSystem = null;

        public ZalmeMex.EquipmentProxy.ProxyBatteryString ProxyBs;

        /// <summary>
        /// The smart-battery proxy of the string (ProxyBatteryStringV1 or ProxyBatteryStringNg sets
        /// itself here); null when it has none.
        /// </summary>
        public ZalmeMex.EquipmentProxy.IProxyBattery ProxyBat;

        /// <summary>
        /// Returns the battery string already in the device inventory, or builds a new one. A
        /// parent that is not a DCSystem is passed to the constructor as null.
        /// </summary>
        public static BatteryString CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            BatteryString result = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoBattery, anID, equUid) as BatteryString;
            if (result == null)
            {
                DcSystem dcsysParent = parent as DcSystem;
                result = new BatteryString(anID, dcsysParent, equUid);
            }
            return result;
        }

        /// <summary>
        /// As above; with bindProxy the battery string gets its ProxyBatteryString (the battery
        /// tables, capacity and current the DC system proxies read) when it has none yet.
        /// </summary>
        public static BatteryString CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid, bool bindProxy)
        {
            BatteryString result = CreateOrGetFromDeviceInventory(compasGlobal, parent, anID, equUid);
            if (bindProxy && result.ProxyBs == null)
            {
                new ZalmeMex.EquipmentProxy.ProxyBatteryString(result);
            }
            return result;
        }
    }
}
