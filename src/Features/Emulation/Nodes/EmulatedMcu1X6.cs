/*
 * Emulates a four-rectifier MCU node. The constructor builds and identifies a NodeMcu, seeds the
 * configured bus voltage, digital inputs and specific id, and runs RefreshValues once.
 * RefreshValues turns NumberOfRect, the loads and ACFailure into counts, a presence bitmask,
 * currents, alarm and DC-mode entries. It then emits the alarm vector and the mode pair as
 * simulated PDOs through CompasGlobals.CanMgr. The refresh has no enabled check, so it writes and
 * sends every time it is called.
 */
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedMcu1X6 : EmulatedNode
    {
        
        /// <summary>
        /// Public, so callers can edit dictionary entries directly; it is also stored as the base
        /// MyCanOpenNode.
        /// </summary>
        public NodeMcu MyNode;
        public int Dcload, Batload;

        /// <summary>
        /// Present-rectifier count, 4 by default. It is expected to stay between 0 and 4, the fixed
        /// maximum used for the absent count.
        /// </summary>
        public uint NumberOfRect;
        public bool ACFailure;

        public EmulatedMcu1X6(CompasGlobals compasGlobals, uint id): base(compasGlobals,id)
        {
            Dcload = 55;
            Batload = 10;
            NumberOfRect = 4;

            MyNode = new NodeMcu(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.Mcu1X6);


            // Set before the first RefreshValues because it is the divisor of the current
            // formulas.
            MyNode.CoConfVbusFloat25.Update(54);
            
            MyNode.CoDigitalInputs.EmulValue(0x0);
            MyNode.CoConfSoftSpecificId.EmulValue(1);
            //Rect present

            RefreshValues();

        }

        public void RefreshValues()
        {
            // The maximum here is the constant 4, not a field.
            MyNode.CoNumberRectMax.EmulValue(4);
            MyNode.CoNumberRectPresent.EmulValue(NumberOfRect);
            MyNode.CoNumberRectAbsent.EmulValue(4-NumberOfRect);

            //Actives
            if (ACFailure)
            {
                MyNode.CoNumberRectActive.EmulValue(0);
                MyNode.CoNumberRectAcFail.EmulValue(NumberOfRect);

                MyNode.CoIRectifiers.Update(0);
                // With the defaults, 54 V and four rectifiers: -55 * 8.5 / 54 * 4 ≈ -34.6.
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

                // With the defaults: (55 + 10) * 8.5 / 54 * 4 ≈ 40.9, and the battery line gives ≈
                // 6.3.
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
            // Presence bitmask with one bit per rectifier; the default 4 gives 0xF.
            for (int i = 0; i < NumberOfRect; i++)
            {
                numRect += (uint) 1 << i;
            }
            MyNode.CoRectPresent.EmulValue(numRect);
             MyNode.CoRectDcFail.EmulValue(0);
             MyNode.CoRectOvt.EmulValue(0);
             if (ACFailure)
             {
                MyNode.CoRectAcFail.EmulValue(numRect);

             }
             else
             {
                
                MyNode.CoRectAcFail.EmulValue(0);

             }
             
             MyNode.CoRectRemoteOff.EmulValue(0);
             
             
        }

        
        /// <summary>
        /// Uses the same frame layout as the first and second transmit PDOs (0x180 or 0x280 +
        /// NodeId), injected through CompasGlobals.CanMgr as received frames.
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
        /// Splits the alarm vector little-endian over four bytes; the failure value 0x20 lands in
        /// byte 0.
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
