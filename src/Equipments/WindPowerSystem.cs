/*
 * A wind power system under an EnergySystem. CreateOrGetFromDeviceInventory returns an existing
 * inventory entry of this type when found and otherwise builds a new instance with the fixed wind
 * power standard info.
 */
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
    public partial class WindPowerSystem : Equipment
    {
        /*** membres ***/
        public WindPowerSystem(EnergySystem parent, uint anId, uint equUid)
            : base(parent, EquStdInfo.InfoWindPowerSystem, anId, equUid)
        {
        }

        public static	WindPowerSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId, uint equUid)
        {
            // Null when nothing matches or when the match is not a WindPowerSystem.
            WindPowerSystem result = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoWindPowerSystem, anId, equUid) as WindPowerSystem;

            if (result == null)
            {
                // Not being an EnergySystem turns the parent into null rather than raising an
                // exception.
                EnergySystem theEnergySystem = parent as EnergySystem;
                result = new WindPowerSystem(theEnergySystem, anId, equUid);
            }
            return result;
        }

			
    }
}
