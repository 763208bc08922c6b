/*
 * A group of Evse equipments under an EvseSystem, holding its EvseEqu children in a dictionary
 * keyed by uint. CreateOrGetFromDeviceInventory reuses a matching inventory entry or constructs a
 * new group. ExecuteOnSubEquipmentListChanged resyncs the dictionary from the sub-equipment list.
 */
using System.Collections.Generic;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;


namespace ZalmeMex.Equipments
{
	public partial class EvseGroup : Equipment
	{
		/*** membres ***/
		public Dictionary<uint, EvseEqu>	DicoOfEvseEqus;

		public EvseGroup(CompasGlobals compasGlobal, EvseSystem parent, uint anId, uint equUid)
			: base(compasGlobal, parent, EquStdInfo.InfoEvseGroup, anId, equUid)
		{
			DicoOfEvseEqus = new Dictionary<uint, EvseEqu>();
		}


		public static EvseGroup CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId, uint equUid)
		{
			EvseGroup result = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoEvseGroup, anId, equUid) as EvseGroup;

			if ( result == null )
			{
				// The explicit cast throws InvalidCastException when a non-null parent is not an
				// EvseSystem.
				result = new EvseGroup(compasGlobal, (EvseSystem)parent, anId, equUid);
			
			}
			return result;
		}

		public override void ExecuteOnSubEquipmentListChanged()
		{
			// Passed by ref so the base helper can refill or replace the dictionary field itself.
			UpdateDicoOfType<EvseEqu>(ref DicoOfEvseEqus);
		}
	}
}
