using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated MCU 6x2600W controller (up to six rectifiers); readings follow Dcload, Batload,
    /// NumberOfRect and AcFailure on each RefreshValues. Controllers 102 and 103 are the slaves of a
    /// three-controller system (DC mode 4).
    /// </summary>
    public class EmulatedMcu3048 : EmulatedNode
    {
        public NodeMcu MyNode;

        public int Dcload;
        public int Batload;
        public uint NumberOfRect;

        public bool AcFailure;

        public EmulatedMcu3048(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 55;
            Batload = 10;
            NumberOfRect = 6;

            MyNode = new NodeMcu(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo("SOFT 000070 03", "9413 062 65001", "MCU 6x2600W");
            MyNode.CoConfVbusFloat25.EmulValue(54f);
            MyNode.CoDigitalInputs.EmulValue(0);

            RefreshValues();
        }

        public void RefreshValues()
        {
            MyNode.CoNumberRectMax.EmulValue(6);
            MyNode.CoNumberRectPresent.EmulValue(NumberOfRect);
            MyNode.CoNumberRectAbsent.EmulValue(6 - NumberOfRect);
            if (AcFailure)
            {
                MyNode.CoNumberRectActive.EmulValue(0);
                MyNode.CoNumberRectAcFail.EmulValue(NumberOfRect);
                MyNode.CoIRectifiers.EmulValue(0f);
                MyNode.CoIBat.EmulValue(-Dcload * 8.5f / MyNode.CoConfVbusFloat25.Value * NumberOfRect);
                MyNode.CoVbus.EmulValue(49f);
                MyNode.CoAlarmStateVector.EmulValue(0x20);
                EmulatePdo2(MyNode.CoAlarmStateVector.Value);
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
                EmulatePdo2(MyNode.CoAlarmStateVector.Value);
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
            MyNode.CoTempBat.EmulValue(25f);

            uint numRect = 0;
            for (int i = 0; i < NumberOfRect; i++)
            {
                numRect += (uint)1 << i;
            }
            MyNode.CoRectPresent.EmulValue(numRect);
            MyNode.CoRectDcFail.EmulValue(0);
            MyNode.CoRectOvt.EmulValue(0);
            MyNode.CoRectAcFail.EmulValue(AcFailure ? numRect : 0);
            MyNode.CoRectRemoteOff.EmulValue(0);

            // The two slave controllers each give their own battery current.
            if (MyNode.MyNodeId == 102 || MyNode.MyNodeId == 103)
            {
                MyNode.CodcMode.EmulValue(4);
                MyNode.CoIBat.EmulValue(MyNode.MyNodeId == 102 ? 21f : 25f);
            }
        }

        private void EmulatePdo1(byte value1, byte value2)
        {
            CanMsg msg1 = new CanMsg();
            msg1.Id = 0x180 + NodeID;
            msg1.Data[0] = value1;
            msg1.Data[1] = value2;
            msg1.Length = 2;
            _CANOpen.AddSimulatedReceivedMsg(msg1);
        }

        private void EmulatePdo2(uint value)
        {
            CanMsg msg2 = new CanMsg();
            msg2.Id = 0x280 + NodeID;
            msg2.Data[0] = (byte)(value & 0xFF);
            msg2.Data[1] = (byte)((value >> 8) & 0xFF);
            msg2.Data[2] = (byte)((value >> 16) & 0xFF);
            msg2.Data[3] = (byte)((value >> 24) & 0xFF);
            msg2.Length = 4;
            _CANOpen.AddSimulatedReceivedMsg(msg2);
        }
    }
}
