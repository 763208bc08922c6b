/*
 * Emulates an MCU with Adio12Mcu device info. The constructor builds a NodeMcu and runs InitOd
 * once the device info is set. It then writes the bus-voltage setting, digital inputs and
 * soft-specific ID, and calls RefreshValues, which has no body. EmulatePdo1 and EmulatePdo2 build
 * two- and four-byte PDO frames and queue them on _CANOpen as simulated received messages.
 */
using ZalmeMex.Can;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Emulation.Nodes
{
    public class EmulatedMcuAdio12 : EmulatedNode
    {
        public NodeMcu MyNode;

        public EmulatedMcuAdio12(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            MyNode = new NodeMcu(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));

            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.Adio12Mcu);
            // InitOd runs after EmulateInfo and before the EmulValue calls below, so those writes
            // come after it.
            MyNode.InitOd();
            MyNode.CoConfVbusFloat25.EmulValue(54f);
            MyNode.CoDigitalInputs.EmulValue(0x70000);
            MyNode.CoConfSoftSpecificId.EmulValue(0);

            RefreshValues();
        }

        /// <summary>
        /// The body is empty, so a call leaves every entry as the constructor wrote it.
        /// </summary>
        public void RefreshValues()
        {
        }

        /// <summary>
        /// Sends two bytes under 0x180 + NodeID, which is CANopen's default identifier for the
        /// first transmit PDO (for example 0x183 for node 3).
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
        /// Sends four bytes, least significant first, under 0x280 + NodeID. For example, 0x01020304
        /// goes out as 04 03 02 01.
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
