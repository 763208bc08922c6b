/*
 * Emulates a Cordex converter. The constructor builds a NodeConverterCordex from random LSS device
 * info marked as emulated, and fixes its product code, name, software version and serial text.
 * RefreshValues writes fixed output readings and a random status word.
 */
using ZalmeMex.Devices.CanOpen.Telletia;
using ZalmeMex.Features.CanBus;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using System;

namespace ZalmeMex.Features.Emulation.Nodes
{
	public class EmulatedConverterCordex : EmulatedNode
	{
		public EmulatedConverterCordex(CompasGlobals compasGlobals, uint nodeId) : base(compasGlobals, nodeId)
		{
			DeviceInfoCanNode deviceInfoCanNode = LssConverterCordex.GetRandomDeviceInfo(base.CANDriverId, base.NodeId, 33U);
			deviceInfoCanNode.Emulated = true;
			this._myNode = new NodeConverterCordex(this.CanOpenMgr, deviceInfoCanNode);
			base.MyCanOpenNode = this._myNode;
			this._myNode.TheObjDictStdDeviceEntry.OdProductCode.EmulValue(deviceInfoCanNode.LssInfo.ProductId);
			this._myNode.DeviceName.EmulValue("CXDF 48-24");
			this._myNode.SoftwareVersion.EmulValue("1.666");
			this._myNode.TextSerialNumber.EmulValue("N123456/0939");
		}

		public void RefreshValues()
		{
			this._myNode.OutputCurrent.Update(10.1f);
			this._myNode.OutputVoltage.Update(27f);
			Random random = new Random();
			NodeConverterCordex myNode = this._myNode;
			// Random.Next excludes its upper bound, so the draw is 0 to 65534. Node 3 drawing 1000
			// gives status 3000, and a draw of 0 gives status 0.
			uint value = this._myNode.MyNodeId * (uint)random.Next(0, 65535);
			myNode.OdStatus.EmulValue(value);
		}

		private readonly NodeConverterCordex _myNode;
	}
}
