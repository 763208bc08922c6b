using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated MCU30110M6 controller of a 110 V DC system with its four 3000 W 110 V rectifiers
    /// (ids 1 + 6 * (dcId - 1) on, dcId being the controller id less 100).
    /// </summary>
    public class EmulatedMcu30110 : EmulatedNode
    {
        private readonly NodeMcu MyNode;

        private readonly Emulated3000W110V[] rect30110W;
        private readonly uint DcId;
        public int Dcload;

        private readonly uint _numberOfRect;
        private readonly bool _acFailure;

        public EmulatedMcu30110(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
        {
            Dcload = 798;
            _numberOfRect = 4;

            MyNode = new NodeMcu(CompasMonitoringGlobals, localCANOpen, DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.MCU30110M6);
            MyNode.CoConfVbusFloat25.EmulValue(110f);
            MyNode.CoDigitalInputs.EmulValue(0);
            MyNode.CoConfSoftSpecificId.EmulValue(1);

            DcId = id - 100;
            rect30110W = new Emulated3000W110V[_numberOfRect];
            for (uint i = 0; i < _numberOfRect; i++)
            {
                rect30110W[i] = new Emulated3000W110V(compasMonitoringGlobals, 1 + i + ((DcId - 1) * 6));
            }
            _acFailure = false;

            RefreshValues();
        }

        public void RefreshValues()
        {
            MyNode.CoNumberRectMax.EmulValue(6);
            MyNode.CoNumberRectPresent.EmulValue(_numberOfRect);
            MyNode.CoNumberRectAbsent.EmulValue(6 - _numberOfRect);
            if (_acFailure)
            {
                MyNode.CoNumberRectActive.EmulValue(0);
                MyNode.CoNumberRectAcFail.EmulValue(_numberOfRect);
                MyNode.CoIRectifiers.EmulValue(0f);
                MyNode.CoIBat.EmulValue(-Dcload * 8.5f / MyNode.CoConfVbusFloat25.Value * _numberOfRect);
                MyNode.CoVbus.EmulValue(100f);
                MyNode.CoAlarmStateVector.EmulValue(0x20);
                EmulatePdo2(MyNode.CoAlarmStateVector.Value);
                MyNode.CodcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Psu);
                MyNode.CoPreviousDcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Float);
                EmulatePdo1((byte)MyNode.CodcMode.Value, (byte)MyNode.CoPreviousDcMode.Value);
            }
            else
            {
                MyNode.CoNumberRectActive.EmulValue(_numberOfRect);
                MyNode.CoNumberRectAcFail.EmulValue(0);
                MyNode.CoIRectifiers.EmulValue((Dcload + 10) * 8.5f / MyNode.CoConfVbusFloat25.Value * _numberOfRect);
                MyNode.CoIBat.EmulValue(85 / MyNode.CoConfVbusFloat25.Value * _numberOfRect);
                MyNode.CoVbus.EmulValue(MyNode.CoConfVbusFloat25.Value);
                MyNode.CoAlarmStateVector.EmulValue(0);
                EmulatePdo2(MyNode.CoAlarmStateVector.Value);
                MyNode.CodcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Float);
                MyNode.CoPreviousDcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Psu);
                EmulatePdo1((byte)MyNode.CodcMode.Value, (byte)MyNode.CoPreviousDcMode.Value);

                for (uint i = 0; i < _numberOfRect; i++)
                {
                    rect30110W[i].RefreshValues();
                }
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
            for (int i = 0; i < _numberOfRect; i++)
            {
                numRect += (uint)1 << i;
            }
            MyNode.CoRectPresent.EmulValue(numRect);
            MyNode.CoRectDcFail.EmulValue(0);
            MyNode.CoRectOvt.EmulValue(0);
            MyNode.CoRectAcFail.EmulValue(_acFailure ? numRect : 0);
            MyNode.CoRectRemoteOff.EmulValue(0);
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
