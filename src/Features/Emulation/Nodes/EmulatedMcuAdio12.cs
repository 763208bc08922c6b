/*
 * Emulates an Adio12 MCU node. The constructor builds and identifies the NodeMcu, initialises its
 * dictionary, and seeds the bus voltage, digital inputs and specific id once. RefreshValues writes
 * nothing, so these values stay as seeded. The public PDO helpers are not called in this class;
 * callers can use them to inject frames through CompasGlobals.CanMgr.
 */
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedMcuAdio12 : EmulatedNode
    {
        
        public NodeMcu MyNode;

        public EmulatedMcuAdio12(CompasGlobals compasGlobals, uint id): base(compasGlobals,id)
        {
            MyNode = new NodeMcu(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.Adio12Mcu);


            MyNode.InitOd();
            MyNode.CoConfVbusFloat25.Update(54);
            
            MyNode.CoDigitalInputs.EmulValue(0x70000);
            MyNode.CoConfSoftSpecificId.EmulValue(0);
            //Rect present

            RefreshValues();

        }

        public void RefreshValues()
        {
            

        }

        
        /// <summary>
        /// Two-byte frame on 0x180 + NodeId carrying the given bytes in order.
        /// </summary>
        public void EmulatePdo1(byte value1 , byte value2)
        {
            CanMsg msg1 = CanMsg.CreateFactory();
            msg1.Id = 0x180 + NodeId;
            msg1.Data[0] = value1;
            msg1.Data[1] = value2;
            msg1.Length = 2;

            CompasGlobals.CanMgr.AddSimulatedReceivedMsg(msg1);    
        }

        /// <summary>
        /// Four bytes, least significant first, on 0x280 + NodeId.
        /// </summary>
        public void EmulatePdo2(uint value)
        {

            CanMsg msg2 = CanMsg.CreateFactory();
            msg2.Id = 0x280 + NodeId;
            msg2.Data[0] = (byte)(value & 0xFF);
            msg2.Data[1] = (byte)((value>>8) & 0xFF);
            msg2.Data[2] = (byte)((value>>16) & 0xFF);
            msg2.Data[3] = (byte)((value>>24) & 0xFF);
            msg2.Length = 4;

            CompasGlobals.CanMgr.AddSimulatedReceivedMsg(msg2);    

        }
    }
}
