/*
 * A load attached to a DcSystem. Besides the base equipment, it keeps a typed reference to that
 * parent and exposes a proxy, a current value and a breaker state. CreateOrGetFromDeviceInventory
 * reuses or creates it.
 */
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;

using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
   public partial class Load : Equipment
    {
        /*** membres ***/
        public	DcSystem	MyDcSystem;

        public IProxyLoad ProxyLoad;

        public	EntFloat		Current;
		public EntBool		 	BreakerOk	;

		public Load(uint anId, DcSystem parent, uint equUid)
			: base(parent, EquStdInfo.InfoLoad, anId, equUid)
		{
			// Keeps the parent with its DcSystem type, saving callers a cast from the base parent.
			MyDcSystem = parent;
		}

		public static Load CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId, uint equUid)
		{
			
			Load result = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoLoad, anId, equUid) as Load;

			if (result == null)
			{
				// A non-DcSystem parent becomes null here; note that the constructor takes the id
				// before the parent.
				DcSystem theDCCSystem = parent as DcSystem;
				result = new Load(anId, theDCCSystem , equUid);
			}
			return( result );
		}

	}
}
