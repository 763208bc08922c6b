using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated MCU0948 controller of a CAPTIN FA system: counts of present, active and failed
    /// rectifiers, bus voltage and currents, which follow Dcload, Batload and ACFailure on each
    /// RefreshValues.
    /// </summary>
    public class EmulatedMcu0948 : EmulatedNode
    {
        public NodeMcu MyNode;

        public int Dcload;
        public int Batload;
        public uint NumberOfRect;
        public uint NumberOfRectMax;

        public bool ACFailure;

        /// <summary>
        /// The MCU reads its rectifier capacity (4, or 6) from its digital inputs and its specific
        /// node id setting from specificId. This version's catalogue has no NiMH variant of the
        /// MCU0948, so nimh selects nothing.
        /// </summary>
        public EmulatedMcu0948(CompasGlobals compasMonitoringGlobals, uint id, uint numRect, uint maxNumRect, uint specificId, bool nimh)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 55;
            Batload = 10;
            NumberOfRect = numRect;
            NumberOfRectMax = maxNumRect;

            MyNode = new NodeMcu(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.MCU0948M4);

            MyNode.CoConfVbusFloat25.EmulValue(54f);
            MyNode.CoDigitalInputs.EmulValue(0x70000);
            // Six rectifiers are told by other digital inputs.
            if (maxNumRect == 6)
                MyNode.CoDigitalInputs.EmulValue(0x30000);
            MyNode.CoConfSoftSpecificId.EmulValue(specificId);

            RefreshValues();
        }

        public override void EmulateValues()
        {
            RefreshValues();
        }

        public void RefreshValues()
        {
            if (!Enabled)
            {
                return;
            }
            MyNode.CoNumberRectMax.EmulValue(NumberOfRectMax);
            MyNode.CoNumberRectPresent.EmulValue(NumberOfRect);
            MyNode.CoNumberRectAbsent.EmulValue(NumberOfRectMax - NumberOfRect);
            // On mains failure no rectifier is active, the battery carries the DC load and the
            // bus voltage drops to 49 V.
            if (ACFailure)
            {
                MyNode.CoNumberRectActive.EmulValue(0);
                MyNode.CoNumberRectAcFail.EmulValue(NumberOfRect);
                MyNode.CoIRectifiers.EmulValue(0f);
                MyNode.CoIBat.EmulValue(-Dcload * 8.5f / MyNode.CoConfVbusFloat25.Value * NumberOfRect);
                MyNode.CoVbus.EmulValue(49.0f);
                MyNode.CoAlarmStateVector.EmulValue((1 << 5));
                EmulatePdo2((uint)MyNode.CoAlarmStateVector.Value);
                MyNode.CodcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Psu);
                MyNode.CoPreviousDcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Float);
                EmulatePdo1((byte)MyNode.CodcMode.Value, (byte)MyNode.CoPreviousDcMode.Value);
            }
            else
            {
                MyNode.CoNumberRectActive.EmulValue(NumberOfRect);
                MyNode.CoNumberRectAcFail.EmulValue(0);
                MyNode.CoIRectifiers.EmulValue((Dcload + Batload) * 8.5f / MyNode.CoConfVbusFloat25.Value * NumberOfRect);
                MyNode.CoIBat.EmulValue(Batload * 8.5f / MyNode.CoConfVbusFloat25.Value * NumberOfRect);
                MyNode.CoVbus.EmulValue(MyNode.CoConfVbusFloat25.Value);
                MyNode.CoAlarmStateVector.EmulValue(0);
                EmulatePdo2((uint)MyNode.CoAlarmStateVector.Value);
                MyNode.CodcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Float);
                MyNode.CoPreviousDcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Psu);
                EmulatePdo1((byte)MyNode.CodcMode.Value, (byte)MyNode.CoPreviousDcMode.Value);
            }

            MyNode.CoNumberRectRemoteOff.EmulValue(0);
            MyNode.CoNumberRectDcFail.EmulValue(0);
            MyNode.CoNumberRectOvt.EmulValue(0);

            MyNode.CoMinutesSinceLastAcFailBegin.EmulValue(10);
            MyNode.CoMinutesSinceLastAcFailEnd.EmulValue(10);

            MyNode.CoBatteryTestState.EmulValue(0);
            MyNode.CoBatteryChargeCapacity.EmulValue(100f);
            MyNode.CoCalculatedMinutesAutonomy.EmulValue(90);
            MyNode.CoActualBatteryCurrentIntegrationAs.EmulValue(200);
            MyNode.CoTempBat.EmulValue(25);

            // One bit per present rectifier from bit 0 up: 4 rectifiers give 15.
            uint val = 0;
            for (var i = 0; i < NumberOfRect; i++)
            {
                val += (uint)(1 << i);
            }
            MyNode.CoRectPresent.EmulValue(val);
            MyNode.CoRectDcFail.EmulValue(0);
            MyNode.CoRectOvt.EmulValue(0);
            if (ACFailure)
            {
                MyNode.CoRectAcFail.EmulValue(val);
            }
            else
            {
                MyNode.CoRectAcFail.EmulValue(0);
            }
            MyNode.CoRectRemoteOff.EmulValue(0);
        }

        /// <summary>
        /// Current and previous DC mode, as the node's first transmit PDO (0x180 plus node id).
        /// </summary>
        public void EmulatePdo1(byte value1, byte value2)
        {
            CanMsg newCanMessage = new CanMsg();
            newCanMessage.Id = (uint)(0x180 + NodeID);
            newCanMessage.Data[0] = value1;
            newCanMessage.Data[1] = value2;
            newCanMessage.Length = 2;
            _CANOpen.AddSimulatedReceivedMsg(newCanMessage);
        }

        /// <summary>
        /// The alarm vector, least significant byte first, as the second transmit PDO (0x280 plus
        /// node id).
        /// </summary>
        public void EmulatePdo2(uint value)
        {
            CanMsg newCanMessage = new CanMsg();
            newCanMessage.Id = (uint)(0x280 + NodeID);
            newCanMessage.Data[0] = (byte)(value & 0xFF);
            newCanMessage.Data[1] = (byte)((value >> 8) & 0xFF);
            newCanMessage.Data[2] = (byte)((value >> 16) & 0xFF);
            newCanMessage.Data[3] = (byte)((value >> 24) & 0xFF);
            newCanMessage.Length = 4;
            _CANOpen.AddSimulatedReceivedMsg(newCanMessage);
        }
    }
}
