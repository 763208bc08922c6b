/*
 * Emulates an MCU with at most 4 rectifiers. The public constructor builds a NodeMcu, picks one of
 * two device infos by NimhMode, seeds the bus-voltage setting and digital inputs, then calls
 * RefreshValues. RefreshValues derives counts, currents, bit masks and alarm state from
 * NumberOfRect, Dcload, Batload and ACFailure. It sends the alarm vector and DC modes as simulated
 * PDO messages through EmulatePdo2 and EmulatePdo1. The protected constructors create no node and
 * leave all setup to derived classes.
 */
using System.Collections.Generic;
using ZalmeMex.Can;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Emulation.Nodes
{
    public class EmulatedMcu0348 : EmulatedNode
    {
        public NodeMcu MyNode;

        public int Dcload;
        public int Batload;
        public uint NumberOfRect;

        /// <summary>
        /// When true, RefreshValues reports every present rectifier as AC-failed and the battery as
        /// carrying the load.
        /// </summary>
        public bool ACFailure;

        public EmulatedMcu0348(CompasGlobals compasMonitoringGlobals, uint id, bool NimhMode)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 55;
            Batload = 10;
            NumberOfRect = 4;

            MyNode = new NodeMcu(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));

            MyCanOpenNode = MyNode;
            if (NimhMode)
            {
                MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.MCU0348M4NG);
            }
            else
            {
                MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.MCU0348M4);
            }
            // RefreshValues divides every current by this bus-voltage setting, so it must be set
            // before the RefreshValues call at the end.
            MyNode.CoConfVbusFloat25.EmulValue(54f);
            MyNode.CoDigitalInputs.EmulValue(0x70000);
            MyNode.CoConfSoftSpecificId.EmulValue(0);

            RefreshValues();
        }

        /// <summary>
        /// For the MCUs built on this one: they make their node and set its first values.
        /// </summary>
        protected EmulatedMcu0348(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
        }

        /// <summary>
        /// This constructor passes a given CANOpen instance and node table to the base constructor.
        /// Like the other protected constructor, it creates no node.
        /// </summary>
        protected EmulatedMcu0348(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
        {
        }

        /// <summary>
        /// The method is virtual so that derived MCUs can replace the value set. It returns without
        /// writing anything while Enabled is false.
        /// </summary>
        public virtual void RefreshValues()
        {
            if (!Enabled)
            {
                return;
            }
            MyNode.CoNumberRectMax.EmulValue(4);
            MyNode.CoNumberRectPresent.EmulValue(NumberOfRect);
            // NumberOfRect is assumed to be at most 4, because a larger value wraps this unsigned
            // subtraction.
            MyNode.CoNumberRectAbsent.EmulValue(4 - NumberOfRect);
            if (ACFailure)
            {
                MyNode.CoNumberRectActive.EmulValue(0);
                MyNode.CoNumberRectAcFail.EmulValue(NumberOfRect);
                MyNode.CoIRectifiers.EmulValue(0f);
                // With the defaults, the battery carries the whole load: -55 × 8.5 / 54 × 4 ≈
                // -34.6.
                MyNode.CoIBat.EmulValue(-Dcload * 8.5f / MyNode.CoConfVbusFloat25.Value * NumberOfRect);
                MyNode.CoVbus.EmulValue(49.0f);
                // Only bit 5 (value 32) is set during AC failure. The PDO carries the stored Value
                // read back, not the literal.
                MyNode.CoAlarmStateVector.EmulValue((1 << 5));
                EmulatePdo2(MyNode.CoAlarmStateVector.Value);
                MyNode.CodcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Psu);
                MyNode.CoPreviousDcMode.EmulValue((uint)NodeMcu.OmcDefinitions.DcMode.Float);
                // The modes are written first and then read back, so the PDO matches the
                // dictionary. During a failure the current mode is Psu and the previous mode is
                // Float, the reverse of the normal case.
                EmulatePdo1((byte)MyNode.CodcMode.Value, (byte)MyNode.CoPreviousDcMode.Value);
            }
            else
            {
                MyNode.CoNumberRectActive.EmulValue(NumberOfRect);
                MyNode.CoNumberRectAcFail.EmulValue(0);
                // Rectifier current covers both the load and the battery charge: (55 + 10) × 8.5 /
                // 54 × 4 ≈ 40.9 with the defaults. The battery share below is 10 × 8.5 / 54 × 4 ≈
                // 6.3.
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

            MyNode.CoTempBat.EmulValue(25);

            uint val = 0;
            // Builds a mask with the lowest NumberOfRect bits set: 4 gives 0b1111 = 15, and 0
            // gives 0.
            for (var i = 0; i < NumberOfRect; i++)
            {
                val += (uint)(1 << i);
            }
            MyNode.CoRectPresent.EmulValue(val);
            MyNode.CoRectDcFail.EmulValue(0);
            MyNode.CoRectOvt.EmulValue(0);
            if (ACFailure)
            {
                // The same mask marks every present rectifier as AC-failed.
                MyNode.CoRectAcFail.EmulValue(val);
            }
            else
            {
                MyNode.CoRectAcFail.EmulValue(0);
            }
            MyNode.CoRectRemoteOff.EmulValue(0);
        }

        /// <summary>
        /// Sends two bytes under identifier 0x180 + NodeID, which is CANopen's default for the
        /// first transmit PDO (for example 0x185 for node 5). The message is queued on _CANOpen as
        /// a simulated received message.
        /// </summary>
        public void EmulatePdo1(byte value1, byte value2)
        {
            CanMsg newCanMessage = new CanMsg();

            newCanMessage.Id = 0x180 + NodeID;
            newCanMessage.Data[0] = value1;
            newCanMessage.Data[1] = value2;
            newCanMessage.Length = 2;
            _CANOpen.AddSimulatedReceivedMsg(newCanMessage);
        }

        /// <summary>
        /// Sends the 32-bit value as four bytes, least significant first, under 0x280 + NodeID. For
        /// example, the alarm value 32 becomes 20 00 00 00 in hex.
        /// </summary>
        public void EmulatePdo2(uint value)
        {
            CanMsg newCanMessage = new CanMsg();

            newCanMessage.Id = 0x280 + NodeID;
            newCanMessage.Data[0] = (byte)(value & 0xFF);
            newCanMessage.Data[1] = (byte)((value >> 8) & 0xFF);
            newCanMessage.Data[2] = (byte)((value >> 16) & 0xFF);
            newCanMessage.Data[3] = (byte)((value >> 24) & 0xFF);
            newCanMessage.Length = 4;
            _CANOpen.AddSimulatedReceivedMsg(newCanMessage);
        }
    }
}
