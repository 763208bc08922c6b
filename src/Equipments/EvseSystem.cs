/*
 * The top level of the Evse tree, attached to a Site and holding its EvseGroup children in a
 * dictionary keyed by uint. Instances come from CreateOrGetFromDeviceInventory, which reuses an
 * inventory match or builds a new system. When the sub-equipment list changes, the dictionary is
 * rebuilt to match it.
 */
using System.Collections.Generic;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;


namespace ZalmeMex.Equipments
{
    public partial class EvseSystem : Equipment
    {
        /*** membres ***/

        public Dictionary<uint, EvseGroup> DicoOfEvseGroups;

        public EvseSystem(CompasGlobals compasGlobal, Site parent, uint anId, uint equUid)
            : base(compasGlobal, parent, EquStdInfo.InfoEvseSystem, anId, equUid)
        {
            // Created empty here and filled only through ExecuteOnSubEquipmentListChanged.
            DicoOfEvseGroups = new Dictionary<uint, EvseGroup>();
        }

        public static EvseSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId, uint equUid)
        {
            EvseSystem result = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoEvseSystem, anId, equUid) as EvseSystem;

            if ( result == null )
            {
                // Requires a Site parent; any other non-null type makes the cast throw
                // InvalidCastException.
                result = new EvseSystem(compasGlobal, (Site)parent, anId, equUid);
            }
            return result;
        }

        public override void ExecuteOnSubEquipmentListChanged()
        {
            // By ref, so the helper may swap in a new dictionary instance.
            UpdateDicoOfType<EvseGroup>(ref DicoOfEvseGroups);
        }
    }
}
