using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Emulation.Nodes
{
	/// <summary>
	/// Emulated LVD node showing the identity of a compatible product.
	/// </summary>
	public class EmulatedDos300104 : EmulatedNode
	{
		public EmulatedDos300104(CompasGlobals compasGlobals, uint id) : base(compasGlobals, id)
		{
			this.MyNode = new NodeLvd(this.CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
			this.MyCanOpenNode = this.MyNode;
			this.MyNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.Dis3001O4Fb1B);
		}

		public NodeLvd MyNode;
	}
}
