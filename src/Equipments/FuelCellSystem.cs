/*
 * A fuel cell system attached to an EnergySystem parent. CreateOrGetFromDeviceInventory returns an
 * inventory entry of this type when one exists and otherwise constructs a new one with the fixed
 * fuel cell standard info.
 */
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
    public partial class FuelCellSystem : Equipment
    {
        /*** membres ***/
        public FuelCellSystem(EnergySystem parent, uint anId, uint equUid)
            : base(parent, EquStdInfo.InfoFuelCellSystem, anId, equUid)
        {
        }

        public static FuelCellSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId, uint equUid)
        {
            // Null here covers both a missing entry and an entry of another type.
            FuelCellSystem result = FindEquipmentInDeviceInventory(compasGlobal,parent, EquStdInfo.InfoFuelCellSystem, anId, equUid) as FuelCellSystem;

            if (result == null)
            {
                // Uses as rather than a cast, so a parent that is not an EnergySystem reaches the
                // constructor as null instead of throwing.
                EnergySystem theEnergySystem = parent as EnergySystem;
                result = new FuelCellSystem(theEnergySystem, anId, equUid);
            }
            return result;
        }
    }
}
