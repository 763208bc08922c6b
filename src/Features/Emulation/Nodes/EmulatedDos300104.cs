/*
 * Emulates an LVD node by building a NodeLvd from this node's default emulated device info,
 * registering it as the CANopen node and loading the DIS3001O4FB1B identity into its standard
 * entry.
 */
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes; // the running nodes
using DeviceInfoCanNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
	public class EmulatedDos300104 : EmulatedNode
	{
		public EmulatedDos300104(CompasGlobals compasGlobals, uint id) : base(compasGlobals, id)
		{
			this.MyNode = new NodeLvd(this.CompasGlobals, this.CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
			this.MyCanOpenNode = this.MyNode;
			this.MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.DIS3001O4FB1B);
		}

		/// <summary>
		/// Public so that callers can write further emulated values.
		/// </summary>
		public NodeLvd MyNode;
	}
}
