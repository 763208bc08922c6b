/*
 * Emulates an MCU0548 DC controller. Its loads, rectifier counts and AC failure flag are public
 * fields that a caller can change, and each EmulateValues call recomputes every reading from them.
 * The constructor sets loads of 55 and 10 and four of four rectifiers, and loads the MCU0548M4
 * identity and the float bus voltage. Unlike the 0348 variant, its constructor writes no readings,
 * and its PDO frames go to CanOpenMgr.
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
	public class EmulatedMcu0548 : EmulatedNode
	{
		public EmulatedMcu0548(CompasGlobals compasGlobals, uint id) : base(compasGlobals, id)
		{
			this.Dcload = 55;
			this.Batload = 10;
			this.NumberOfRect = 4U;
			this.NumberOfRectMax = 4U;
			this._myNode = new NodeMcu(this.CompasGlobals, this.CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
			this.MyCanOpenNode = this._myNode;
			this._myNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.MCU0548M4);
			this._myNode.CoConfVbusFloat25.Update(54f);
			this._myNode.CoConfSoftSpecificId.EmulValue(0U);
		}

		/// <summary>
		/// Overrides the base hook so that each emulation pass reruns RefreshValues.
		/// </summary>
		public override void EmulateValues()
		{
			this.RefreshValues();
		}

		public void RefreshValues()
		{
			if (!base.Enabled)
			{
				return;
			}
			// NumberOfRect must not exceed NumberOfRectMax, because the absent count is an
			// unsigned subtraction: 3 present of 4 gives 1 absent.
			this._myNode.CoNumberRectMax.EmulValue(this.NumberOfRectMax);
			this._myNode.CoNumberRectPresent.EmulValue(this.NumberOfRect);
			this._myNode.CoNumberRectAbsent.EmulValue(this.NumberOfRectMax - this.NumberOfRect);
			if (this.ACFailure)
			{
				this._myNode.CoNumberRectActive.EmulValue(0U);
				this._myNode.CoNumberRectAcFail.EmulValue(this.NumberOfRect);
				this._myNode.CoIRectifiers.Update(0f);
				// The battery carries the DC load here. With two rectifiers: -55 × 8.5 / 54 × 2 ≈
				// -17.3.
				this._myNode.CoIBat.Update((float)(-(float)this.Dcload) * 8.5f / this._myNode.CoConfVbusFloat25.Value * this.NumberOfRect);
				this._myNode.CoVbus.Update(49f);
				this._myNode.CoAlarmStateVector.EmulValue(32U);
				this.EmulatePdo2(this._myNode.CoAlarmStateVector.Value);
				this._myNode.CodcMode.EmulValue(3U);
				this._myNode.CoPreviousDcMode.EmulValue(0U);
				this.EmulatePdo1((byte)this._myNode.CodcMode.Value, (byte)this._myNode.CoPreviousDcMode.Value);
			}
			else
			{
				this._myNode.CoNumberRectActive.EmulValue(this.NumberOfRect);
				this._myNode.CoNumberRectAcFail.EmulValue(0U);
				// With two rectifiers: (55 + 10) × 8.5 / 54 × 2 ≈ 20.5 for the rectifiers, and 10
				// × 8.5 / 54 × 2 ≈ 3.1 for the battery below.
				this._myNode.CoIRectifiers.Update(((float)this.Dcload + (float)this.Batload) * 8.5f / this._myNode.CoConfVbusFloat25.Value * this.NumberOfRect);
				this._myNode.CoIBat.Update((float)this.Batload * 8.5f / this._myNode.CoConfVbusFloat25.Value * this.NumberOfRect);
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
			// One bit per rectifier starting at bit 0, so three rectifiers give 1 + 2 + 4 = 7.
			for (int i = 0; i < (int)this.NumberOfRect; i++)
			{
				num += 1U << i;
			}
			this._myNode.CoRectPresent.EmulValue(num);
			this._myNode.CoRectDcFail.EmulValue(0U);
			this._myNode.CoRectOvt.EmulValue(0U);
			if (this.ACFailure)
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
			// The TPDO1 identifier (0x180 plus the node id), carrying the current and the previous
			// DC mode.
			canMsg.Id = 384U + this.NodeId;
			canMsg.Data[0] = value1;
			canMsg.Data[1] = value2;
			canMsg.Length = 2;
			this.CanOpenMgr.AddSimulatedReceivedMsg(canMsg);
		}

		private void EmulatePdo2(uint value)
		{
			CanMsg canMsg = CanMsg.CreateFactory();
			// The TPDO2 identifier (0x280 plus the node id). The value is sent low byte first.
			canMsg.Id = 640U + this.NodeId;
			canMsg.Data[0] = (byte)(value & 255U);
			canMsg.Data[1] = (byte)((value >> 8) & 255U);
			canMsg.Data[2] = (byte)((value >> 16) & 255U);
			canMsg.Data[3] = (byte)((value >> 24) & 255U);
			canMsg.Length = 4;
			this.CanOpenMgr.AddSimulatedReceivedMsg(canMsg);
		}

		public int Dcload;

		public int Batload;

		public uint NumberOfRect;

		public uint NumberOfRectMax;

		public bool ACFailure;

		/// <summary>
		/// Public, so callers can reach the emulated objects directly.
		/// </summary>
		public NodeMcu _myNode;
	}
}
