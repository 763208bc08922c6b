/*
 * Emulates a 4 kW Cordex rectifier. It makes random LSS device info for this node's driver and id,
 * marks it emulated and wraps it in a NodeRectifierCordex registered as this node's CANopen node.
 * It then copies the LSS product id into the standard product code entry, so both report the same
 * product. Only the identity is set; no readings are written.
 */
using ZalmeMex.Devices.CanOpen.Telletia;
using ZalmeMex.Features.CanBus;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen.Nodes; // the running nodes
using DeviceInfoCanNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
	public class EmulatedCordex4Kw : EmulatedNode
	{
		public EmulatedCordex4Kw(CompasGlobals compasGlobals, uint nodeId) : base(compasGlobals, nodeId)
		{
			DeviceInfoCanNode deviceInfoCanNode = LssCordex.GetRandomDeviceInfo(base.CANDriverId, base.NodeId, 36U);
			deviceInfoCanNode.Emulated = true;
			this._myNode = new NodeRectifierCordex(this.CompasGlobals, this.CanOpenMgr, deviceInfoCanNode);
			base.MyCanOpenNode = this._myNode;
			this._myNode.TheObjDictStdDeviceEntry.OdProductCode.EmulValue(deviceInfoCanNode.LssInfo.ProductId);
			this._myNode.OdManufacturerDeviceName.EmulValue("Cordex 4KW");
		}

		private readonly NodeRectifierCordex _myNode;
	}
}
