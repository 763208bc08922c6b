/*
 * Emulates an MCU0348-family DC controller with four rectifiers. The constructor picks the product
 * identity from the alternate kind and sets the float bus voltage, digital inputs and specific id.
 * It then calls RefreshValues once. There, the load fields and the AC failure flag drive the
 * derived currents, counts and rectifier bit masks. The DC mode and the alarm vector are also sent
 * as simulated PDO frames through CompasGlobals.CanMgr, so listeners see them as bus traffic.
 */
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Devices.CanOpen.Node;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Emulation.Nodes
{
	public class EmulatedMcu0348 : EmulatedNode
	{
		public EmulatedMcu0348(CompasGlobals compasGlobals, uint id, EmulatedMcu0948.AlternateMcu alternate, uint specificId) : base(compasGlobals, id)
		{
			// Loads and rectifier count used by the current formulas. All are set before
			// RefreshValues reads them.
			this._dcload = 55;
			this._batload = 10;
			this._numberOfRect = 4U;
			this._myNode = new NodeMcu(this.CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
			base.MyCanOpenNode = this._myNode;
			// Nimh and Mcu0x48 select their own products. Any other value falls back to Mcu0348M4.
			if (alternate == EmulatedMcu0948.AlternateMcu.Nimh)
			{
				this._myNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.Mcu0348M4Ng);
			}
			else if (alternate == EmulatedMcu0948.AlternateMcu.Mcu0x48)
			{
				this._myNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.Mcu0X48);
			}
			else
			{
				this._myNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.Mcu0348M4);
			}
			// Must be set before RefreshValues runs, because its current formulas divide by this
			// value.
			this._myNode.CoConfVbusFloat25.Update(54f);
			this._myNode.CoDigitalInputs.EmulValue(458752U);
			this._myNode.CoConfSoftSpecificId.EmulValue(specificId);
			this.RefreshValues();
		}

		private void RefreshValues()
		{
			// When the node is disabled nothing is written, not even the rectifier counts.
			if (!base.Enabled)
			{
				return;
			}
			this._myNode.CoNumberRectMax.EmulValue(4U);
			this._myNode.CoNumberRectPresent.EmulValue(this._numberOfRect);
			this._myNode.CoNumberRectAbsent.EmulValue(4U - this._numberOfRect);
			if (this._acFailure)
			{
				this._myNode.CoNumberRectActive.EmulValue(0U);
				this._myNode.CoNumberRectAcFail.EmulValue(this._numberOfRect);
				this._myNode.CoIRectifiers.Update(0f);
				// Negative in this branch and evaluated left to right. With the defaults: -55 ×
				// 8.5 / 54 × 4 ≈ -34.6.
				this._myNode.CoIBat.Update((float)(-(float)this._dcload) * 8.5f / this._myNode.CoConfVbusFloat25.Value * this._numberOfRect);
				this._myNode.CoVbus.Update(49f);
				this._myNode.CoAlarmStateVector.EmulValue(32U);
				// The alarm vector and the modes are sent as PDOs right after they are set, so the
				// frames carry the values just stored.
				this.EmulatePdo2(this._myNode.CoAlarmStateVector.Value);
				this._myNode.CodcMode.EmulValue(3U);
				this._myNode.CoPreviousDcMode.EmulValue(0U);
				this.EmulatePdo1((byte)this._myNode.CodcMode.Value, (byte)this._myNode.CoPreviousDcMode.Value);
			}
			else
			{
				this._myNode.CoNumberRectActive.EmulValue(this._numberOfRect);
				this._myNode.CoNumberRectAcFail.EmulValue(0U);
				// Rectifier current sums both loads: (55 + 10) × 8.5 / 54 × 4 ≈ 40.9. Battery
				// current uses only its own load: 10 × 8.5 / 54 × 4 ≈ 6.3.
				this._myNode.CoIRectifiers.Update(((float)this._dcload + (float)this._batload) * 8.5f / this._myNode.CoConfVbusFloat25.Value * this._numberOfRect);
				this._myNode.CoIBat.Update((float)this._batload * 8.5f / this._myNode.CoConfVbusFloat25.Value * this._numberOfRect);
				this._myNode.CoVbus.Update(this._myNode.CoConfVbusFloat25.Value);
				this._myNode.CoAlarmStateVector.EmulValue(0U);
				this.EmulatePdo2(this._myNode.CoAlarmStateVector.Value);
				this._myNode.CodcMode.EmulValue(0U);
				this._myNode.CoPreviousDcMode.EmulValue(3U);
				this.EmulatePdo1((byte)this._myNode.CodcMode.Value, (byte)this._myNode.CoPreviousDcMode.Value);
			}
			this._myNode.CoNumberRectRemoteOff.EmulValue(0U);
			this._myNode.CoNumberRectDcFail.EmulValue(0U);
			this._myNode.CoNumberRectOvt.EmulValue(0U);
			this._myNode.CoMinutesSinceLastAcFailBegin.EmulValue(10U);
			this._myNode.CoMinutesSinceLastAcFailEnd.EmulValue(10U);
			this._myNode.CoBatteryTestState.EmulValue(0U);
			this._myNode.CoBatteryChargeCapacity.Update(100f);
			this._myNode.CoCalculatedMinutesAutonomy.EmulValue(90U);
			this._myNode.CoActualBatteryCurrentIntegrationAs.EmulValue(200);
			this._myNode.CoTempBat.Update(25f);
			uint num = 0U;
			// Sets one bit per rectifier starting at bit 0, so four rectifiers give 1 + 2 + 4 + 8
			// = 15. The same mask marks every rectifier as AC-failed when the flag is set.
			for (int i = 0; i < (int)this._numberOfRect; i++)
			{
				num += 1U << i;
			}
			this._myNode.CoRectPresent.EmulValue(num);
			this._myNode.CoRectDcFail.EmulValue(0U);
			this._myNode.CoRectOvt.EmulValue(0U);
			if (this._acFailure)
			{
				this._myNode.CoRectAcFail.EmulValue(num);
			}
			else
			{
				this._myNode.CoRectAcFail.EmulValue(0U);
			}
			this._myNode.CoRectRemoteOff.EmulValue(0U);
		}

		private void EmulatePdo1(byte value1, byte value2)
		{
			CanMsg canMsg = CanMsg.CreateFactory();
			// 384 (0x180) plus the node id is the CANopen TPDO1 identifier. The two bytes are the
			// current and the previous DC mode.
			canMsg.Id = 384U + this.NodeId;
			canMsg.Data[0] = value1;
			canMsg.Data[1] = value2;
			canMsg.Length = 2;
			this.CompasGlobals.CanMgr.AddSimulatedReceivedMsg(canMsg);
		}

		private void EmulatePdo2(uint value)
		{
			CanMsg canMsg = CanMsg.CreateFactory();
			// 640 (0x280) plus the node id is TPDO2. The 32-bit value goes out low byte first, so
			// 32 becomes the bytes 32, 0, 0, 0.
			canMsg.Id = 640U + this.NodeId;
			canMsg.Data[0] = (byte)(value & 255U);
			canMsg.Data[1] = (byte)((value >> 8) & 255U);
			canMsg.Data[2] = (byte)((value >> 16) & 255U);
			canMsg.Data[3] = (byte)((value >> 24) & 255U);
			canMsg.Length = 4;
			this.CompasGlobals.CanMgr.AddSimulatedReceivedMsg(canMsg);
		}

		private ZalmeMex.Devices.CanOpen.Landatra.Dc.NodeMcu _myNode;

		private int _dcload;

		private int _batload;

		private uint _numberOfRect;

		private bool _acFailure;
	}
}
