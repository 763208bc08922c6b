/*
 * Emulates one LPS36 converter. Its CAN node id is the logical id shifted by canOffset, while the
 * logical id alone drives the serial text and the shelf and slot position. The constructor builds
 * the node from random LSS device info on driver 0. It then writes the identity, four output
 * currents and voltages, faults on channels 1 and 3, the temperatures and the input voltage.
 */
using ZalmeMex.Devices.CanOpen.Telletia;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Strings;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen.Nodes; // the running nodes
using DeviceInfoCanNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
	public class EmulatedLps36 : EmulatedNode
	{
		/// <summary>
		/// The base receives the shifted id, so base.NodeId below is id + canOffset.
		/// </summary>
		public EmulatedLps36(CompasGlobals compasGlobals, uint id, uint canOffset) : base(compasGlobals, id + canOffset)
		{
			DeviceInfoCanNode deviceInfoCanNode = LssConverterLps36.GetRandomDeviceInfo(0U, base.NodeId, 42U);
			deviceInfoCanNode.Emulated = true;
			this.MyNode = new NodeLps36(this.CompasGlobals, this.CanOpenMgr, deviceInfoCanNode);
			base.MyCanOpenNode = this.MyNode;
			this.MyNode.TheObjDictStdDeviceEntry.OdProductCode.EmulValue(deviceInfoCanNode.LssInfo.ProductId);
			this.MyNode.OdManufacturerSoftwareVersion.EmulValue("9.1222");
			// The id is padded to four digits, so id 7 gives "T000178/0007".
			this.MyNode.TextSerialNumber.EmulValue("T000178/" + id.ToString("0000", StringMgr.TheCultureInfo));
			this.MyNode.OutputCurrents[0].Update(180f);
			this.MyNode.OutputCurrents[1].Update(190f);
			this.MyNode.OutputCurrents[2].Update(175f);
			this.MyNode.OutputCurrents[3].Update(200f);
			this.MyNode.OutputVoltages[0].Update(380f);
			this.MyNode.OutputVoltages[1].Update(381f);
			this.MyNode.OutputVoltages[2].Update(379f);
			this.MyNode.OutputVoltages[3].Update(378f);
			this.MyNode.OdChannelFault[1].EmulValue(5U);
			this.MyNode.OdChannelFault[3].EmulValue(5U);
			this.MyNode.AmbiantTemperature.Update(44.4f);
			this.MyNode.HeatsinkTemperature.Update(43.2f);
			this.MyNode.InputVoltage.Update(54.2f);
			// Nine slots per shelf, counting from 1. Id 9 gives shelf 1 slot 9, because a
			// remainder of 0 maps to 9. Id 10 gives shelf 2 slot 1.
			this.MyNode.OdShelfId.EmulValue((id - 1U) / 9U + 1U);
			uint num = id % 9U;
			if (num == 0U)
			{
				num = 9U;
			}
			this.MyNode.OdSlotId.EmulValue(num);
		}

		public NodeLps36 MyNode;
	}
}
