/*
 * A logger system placed directly under a Site. CreateOrGetFromDeviceInventory returns the
 * inventory entry of this type if there is one, and otherwise builds a new instance carrying the
 * fixed logger standard info.
 */
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
    public partial class LoggerSystem : Equipment
    {
        /*** membres ***/
        public LoggerSystem(CompasGlobals compasGlobal, Site parent, uint anId, uint equUid)
            : base(compasGlobal, parent, EquStdInfo.InfoLoggerSystem, anId, equUid)
        {
        }

        public static LoggerSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId, uint equUid)
        {
            // The as cast makes a found equipment of another type count as absent.
            LoggerSystem result = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoLoggerSystem, anId, equUid) as LoggerSystem;

            if (result == null)
            {
                // Unlike the as casts used elsewhere, this explicit cast throws if a non-null
                // parent is not a Site.
                result = new LoggerSystem(compasGlobal, (Site)parent, anId, equUid);
            }
            return result;
        }
    }
}
