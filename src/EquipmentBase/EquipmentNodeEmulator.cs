/*
 * Returns the node emulator already in the device inventory for this parent, id and uid. If none
 * is found, it builds a new one whose site is the parent cast as Site, which is null when the
 * parent is another kind.
 */
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentBase
{
public partial class EquipmentNodeEmulator : Equipment
{
	public static EquipmentNodeEmulator CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId,uint equUid)
	{
		EquipmentNodeEmulator equNodeEmulator = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoNodeEmulator, anId,equUid) as EquipmentNodeEmulator;
		if (equNodeEmulator == null)
		{
			Site site = parent as Site;
			equNodeEmulator = new EquipmentNodeEmulator(site, anId,equUid);
		}
		return equNodeEmulator;
	}
}
}
