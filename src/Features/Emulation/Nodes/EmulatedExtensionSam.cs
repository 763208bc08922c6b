/*
 * Emulates a SAM extension. The constructor builds the node with the Sam0948 identity.
 * RefreshValues writes fixed environment readings and the GPI state, and applies any changed RS485
 * setting. EmulateAccessRequest stores a uid and queues a matching PDO frame in the CANopen
 * manager, as if the device had sent it.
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
	public class EmulatedExtensionSam : EmulatedNode
	{
		public EmulatedExtensionSam(CompasGlobals compasGlobals, uint id) : base(compasGlobals, id)
		{
			this.MyNode = new NodeExtensionSam(this.CompasGlobals, this.CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
			this.MyCanOpenNode = this.MyNode;
			this.MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.Sam0948);
		}

		public void RefreshValues()
		{
			this.MyNode.OdRelHumidity.Update(55f);
			this.MyNode.OdTempCab.Update(42f);
			this.MyNode.OdTiltX.Update(5f);
			this.MyNode.OdTiltY.Update(3f);
			// When set, a GPI value written by the caller survives refreshes instead of being
			// overwritten each time.
			if (!this.NoGpiRefresh)
			{
				this.MyNode.OdGpi.EmulValue(1023U);
			}
			// Applies the RS485 configuration only when it differs from the last one applied, then
			// records it so that later refreshes skip it until it changes again.
			if (this.MyNode.LastconfigRs485 != this.MyNode.ConfigRs485.Value)
			{
				this.MyNode.UpdateRs485Configuration(this.MyNode.ConfigRs485.Value);
				this.MyNode.LastconfigRs485 = this.MyNode.ConfigRs485.Value;
			}
		}

		public void EmulateAccessRequest(uint uid)
		{
			this.MyNode.OdUid1.EmulValue(uid);
			// 384 (0x180) plus the node id is the CANopen TPDO1 identifier, so this 7-byte frame
			// is queued as received from this node. The uid object is written before the frame is
			// queued.
			CanMsg canMsg = CanMsg.CreateFactory(384U + this.NodeId, 7);
			canMsg.Data[0] = 0;
			canMsg.Data[1] = 36;
			canMsg.Data[2] = 4;
			canMsg.Data[3] = 0;
			canMsg.Data[4] = 0;
			canMsg.Data[5] = 0;
			canMsg.Data[6] = 0;
			this.CanOpenMgr.AddSimulatedReceivedMsg(canMsg);
		}

		public NodeExtensionSam MyNode;

		/// <summary>
		/// Off by default, so every refresh writes the GPI value.
		/// </summary>
		public bool NoGpiRefresh;
	}
}
