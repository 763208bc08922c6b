/*
 * Builds the node-emulator equipment and pairs it with its proxy, whose base constructor sets
 * itself as the equipment's Proxy. The factory reuses an emulator found in the device inventory
 * and builds a new one only when none of that type is found.
 */
using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen;
using ZalmeMex.Elements;
using ZalmeMex.Emulation;
using ZalmeMex.Inventory;
using ZalmeMex.Emulation.Nodes;


namespace ZalmeMex.Equipments
{
    public partial class EquipmentNodeEmulator : Equipment
    {
        public EquipmentNodeEmulator(Site site, uint anID, uint equUid)
            : base(site, EquStdInfo.InfoNodeEmulator, anID, equUid)
        {
            // The result is not kept here; the proxy is reached through the equipment's Proxy.
            new ZalmeMex.EquipmentProxy.ProxyNodeEmulator(this);
        }




        public static EquipmentNodeEmulator CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            EquipmentNodeEmulator forReturn;

            forReturn = Equipment.FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoNodeEmulator, anID, equUid) as EquipmentNodeEmulator;
            if (forReturn == null)
            {
                Site aSite = parent as Site;
                forReturn = new EquipmentNodeEmulator(aSite, anID, equUid);
            }

            return forReturn;

        }



    }

}
