/*
 * Emulates a six-rectifier MCU node whose identity strings are given directly. RefreshValues
 * writes rectifier counts against a maximum of six, the AC-failure or normal currents, and alarm
 * and DC-mode entries with matching simulated PDOs. It also writes a presence bitmask. Last, it
 * applies overrides for node ids 102 and 103, replacing the DC mode and battery current already
 * written. Callers change the public fields and call RefreshValues to republish.
 */
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;
using ZalmeMex.CanOpen.Nodes; // the running nodes
using DeviceInfoCanNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedMcu3048 : EmulatedNode
    {
        
        public NodeMcu MyNode;
        public int Dcload, Batload;

        public uint NumberOfRect;
        public bool AcFailure;

        public EmulatedMcu3048(CompasGlobals compasGlobals, uint id): base(compasGlobals,id)
        {
            Dcload = 55;
            Batload = 10;
            // Defaults to six, which fills the fixed maximum.
            NumberOfRect = 6;

            MyNode = new NodeMcu(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;

            // Software, part and description strings are passed directly rather than through a
            // product constant.
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo("SOFT 000070 03","9413 062 65001",
                "MCU 6x2600W");


            MyNode.CoConfVbusFloat25.Update(54);
            
            MyNode.CoDigitalInputs.EmulValue(0x0);
            //Rect present

            RefreshValues();

        }

        public void RefreshValues()
        {
            MyNode.CoNumberRectMax.EmulValue(6);
            MyNode.CoNumberRectPresent.EmulValue(NumberOfRect);
            MyNode.CoNumberRectAbsent.EmulValue(6-NumberOfRect);

            //Actives
            if (AcFailure)
            {
                MyNode.CoNumberRectActive.EmulValue(0);
                MyNode.CoNumberRectAcFail.EmulValue(NumberOfRect);

                MyNode.CoIRectifiers.Update(0);
                // With the defaults, 54 V and six rectifiers: -55 * 8.5 / 54 * 6 ≈ -51.9.
                MyNode.CoIBat.Update(-Dcload*8.5f/MyNode.CoConfVbusFloat25.Value*NumberOfRect);
                MyNode.CoVbus.Update(49);
                MyNode.CoAlarmStateVector.EmulValue(0x20); //Set ACUV Bus alarm
                EmulatePdo2(MyNode.CoAlarmStateVector.Value);
                
                MyNode.CodcMode.EmulValue((byte)3);
                MyNode.CoPreviousDcMode.EmulValue((byte)0);
                EmulatePdo1((byte)MyNode.CodcMode.Value,(byte)MyNode.CoPreviousDcMode.Value);
            }
            else
            {
                MyNode.CoNumberRectActive.EmulValue(NumberOfRect);
                MyNode.CoNumberRectAcFail.EmulValue(0);

                // With the defaults: (55 + 10) * 8.5 / 54 * 6 ≈ 61.4, and the battery line gives
                // 10 * 8.5 / 54 * 6 ≈ 9.4.
                MyNode.CoIRectifiers.Update((Dcload+Batload)*8.5f/MyNode.CoConfVbusFloat25.Value*NumberOfRect);
                MyNode.CoIBat.Update(Batload*8.5f/MyNode.CoConfVbusFloat25.Value*NumberOfRect);
                MyNode.CoVbus.Update(MyNode.CoConfVbusFloat25.Value);
                MyNode.CoAlarmStateVector.EmulValue(0);
                EmulatePdo2(MyNode.CoAlarmStateVector.Value);
                
                MyNode.CodcMode.EmulValue((byte)0);
                MyNode.CoPreviousDcMode.EmulValue((byte)3);
                EmulatePdo1((byte)MyNode.CodcMode.Value,(byte)MyNode.CoPreviousDcMode.Value);
            }
            
            
            MyNode.CoNumberRectRemoteOff.EmulValue(0);
            MyNode.CoNumberRectDcFail.EmulValue(0);
            MyNode.CoNumberRectOvt.EmulValue(0);

            MyNode.CoMinutesSinceLastAcFailBegin.EmulValue(10);
            MyNode.CoMinutesSinceLastAcFailEnd.EmulValue(10);
 
             MyNode.CoBatteryTestState.EmulValue(0);
             MyNode.CoBatteryChargeCapacity.Update(100);
             MyNode.CoCalculatedMinutesAutonomy.EmulValue(90);
             MyNode.CoActualBatteryCurrentIntegrationAs.EmulValue(200);
             MyNode.CoTempBat.Update(25);
             
             //Rect
             uint numRect = 0 ;
            // Six rectifiers give the mask 0x3F.
            for (int i = 0; i < NumberOfRect; i++)
            {
                numRect += (uint) 1 << i;
            }
            MyNode.CoRectPresent.EmulValue(numRect);
             MyNode.CoRectDcFail.EmulValue(0);
             MyNode.CoRectOvt.EmulValue(0);
             if (AcFailure)
             {
                MyNode.CoRectAcFail.EmulValue(numRect);

             }
             else
             {
                
                MyNode.CoRectAcFail.EmulValue(0);

             }
             
             MyNode.CoRectRemoteOff.EmulValue(0);
             
             //MCU multiple
             if (MyNode.MyNodeId == 102)
             {
                 MyNode.CodcMode.EmulValue(4);
                 MyNode.CoIBat.Update(21);
                 // Repeats the counts written at the top with the same values.
                 MyNode.CoNumberRectMax.EmulValue(6);
                 MyNode.CoNumberRectPresent.EmulValue(NumberOfRect);
                 MyNode.CoNumberRectAbsent.EmulValue(6-NumberOfRect);
                 MyNode.CoNumberRectRemoteOff.EmulValue(0);
                 MyNode.CoNumberRectDcFail.EmulValue(0);
                 MyNode.CoNumberRectOvt.EmulValue(0);
             }
             else if (MyNode.MyNodeId == 103)
             {
                 MyNode.CodcMode.EmulValue(4);
                 MyNode.CoIBat.Update(25);
                 MyNode.CoNumberRectMax.EmulValue(6);
                 MyNode.CoNumberRectPresent.EmulValue(NumberOfRect);
                 MyNode.CoNumberRectAbsent.EmulValue(6-NumberOfRect);
                 MyNode.CoNumberRectRemoteOff.EmulValue(0);
                 MyNode.CoNumberRectDcFail.EmulValue(0);
                 MyNode.CoNumberRectOvt.EmulValue(0);
             }
             
             
        }

        
        /// <summary>
        /// First transmit PDO frame (0x180 + NodeId) carrying the current and then the previous DC
        /// mode, injected as a received frame.
        /// </summary>
        private void EmulatePdo1(byte value1 , byte value2)
        {
            CanMsg msg1 = CanMsg.CreateFactory(0x180 + NodeId, 2);
            msg1.Data[0] = value1;
            msg1.Data[1] = value2;
            msg1.Length = 2;

            CanOpenMgr.AddSimulatedReceivedMsg(msg1);    
        }

        /// <summary>
        /// Second transmit PDO frame: the alarm vector little-endian, with its length of 4 taken
        /// from the factory call.
        /// </summary>
        private void EmulatePdo2(uint value)
        {

            CanMsg msg2 = CanMsg.CreateFactory(0x280 + NodeId, 4);
            msg2.Data[0] = (byte)(value & 0xFF);
            msg2.Data[1] = (byte)((value>>8) & 0xFF);
            msg2.Data[2] = (byte)((value>>16) & 0xFF);
            msg2.Data[3] = (byte)((value>>24) & 0xFF);

            CanOpenMgr.AddSimulatedReceivedMsg(msg2);    

        }
    }
}
