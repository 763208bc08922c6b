/*
 * An Evse equipment fixed to the Evse standard info, obtained through
 * CreateOrGetFromDeviceInventory, which reuses a matching inventory entry or else builds a new
 * instance.
 */
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;

using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
	public partial class EvseEqu : Equipment
	{
		/*** membres ***/

		public EvseEqu(Equipment parent, uint anId, uint equUid)
			: base(parent, EquStdInfo.InfoEvse, anId, equUid)
		{
		}
		
		/// <summary>
		/// Returns false for every device passed, without examining it.
		/// </summary>
		public override bool NotifyRemovalOfIDevice(IDevice devNew)
		{
			return(false);
		}

		public static EvseEqu CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId, uint equUid)
		{
			
			// The as cast yields null both when nothing is found and when the found equipment is
			// not an EvseEqu; either case builds a new one.
			EvseEqu result = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoEvse, anId, equUid) as EvseEqu;

			if (result == null)
			{
				result = new EvseEqu(parent, anId, equUid);
		
			}
			
			return result;
		}
	}
}
