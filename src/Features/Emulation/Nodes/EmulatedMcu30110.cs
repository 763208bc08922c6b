/*
 * Emulates a 110 V MCU node that also owns a set of emulated 3000 W rectifier nodes. The
 * constructor identifies the node, seeds its 110 V configuration and creates one Emulated3000W110V
 * per rectifier, with ids in a six-wide block derived from the MCU id. It then runs RefreshValues,
 * which writes counts against a fixed maximum of six, along with currents, alarm and DC-mode
 * entries. RefreshValues also sends the alarm vector and mode pair as simulated PDOs and refreshes
 * each child rectifier in the branch where AC is present. The rectifier count and failure flag are
 * fixed at construction; only Dcload can change afterwards.
 */
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes; // the running nodes
using ZalmeMex.Emulation.Nodes; // the running emulated rectifiers (Emulated3000W110V)
using DeviceInfoCanNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedMcu30110 : EmulatedNode
    {
        
        private NodeMcu MyNode;

        /// <summary>
        /// Child rectifier emulators, one per present rectifier. RefreshValues indexes them up to
        /// _numberOfRect, which equals the array length.
        /// </summary>
        private Emulated3000W110V[] rect30110W;
        private uint DcId;
        /// <summary>
        /// Public load figure, and the only input a caller can change between refreshes.
        /// </summary>
        public int Dcload;

        private uint _numberOfRect;
        private readonly bool _acFailure;

        public EmulatedMcu30110(CompasGlobals compasGlobals, uint id, uint numberOfRect): base(compasGlobals,id)
        {
            DcId = 1;

            Dcload = 798;

            _numberOfRect = 4;
            _numberOfRect = numberOfRect;

            MyNode = new NodeMcu(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.MCU30110M6);


            MyNode.CoConfVbusFloat25.Update(110);
            
            MyNode.CoDigitalInputs.EmulValue(0x0);
            MyNode.CoConfSoftSpecificId.EmulValue(1);
            //Rect present

            rect30110W = new Emulated3000W110V[_numberOfRect];

            // Maps the MCU id to a one-based block number: id 101 gives block 1, id 102 gives
            // block 2.
            DcId = id - 100;

            for (uint i = 0; i < _numberOfRect; i++)
            {
                    // Each block reserves six rectifier ids: block 1 uses 1 to 6 and block 2
                    // starts at 7. MCU 102 with three rectifiers therefore creates ids 7, 8 and 9.
                    rect30110W[i] = new Emulated3000W110V(compasGlobals, 1 + i + ((DcId-1) * 6));
            }

            _acFailure = false;
            
            RefreshValues();
        }

        public void RefreshValues()
        {
            // Six is the fixed maximum here; numberOfRect is expected not to exceed six.
            MyNode.CoNumberRectMax.EmulValue(6);
            MyNode.CoNumberRectPresent.EmulValue(_numberOfRect);
            MyNode.CoNumberRectAbsent.EmulValue(6-_numberOfRect);

            //Actives
            if (_acFailure)
            {
                MyNode.CoNumberRectActive.EmulValue(0);
                MyNode.CoNumberRectAcFail.EmulValue(_numberOfRect);

                MyNode.CoIRectifiers.Update(0);
                MyNode.CoIBat.Update(-Dcload*8.5f/MyNode.CoConfVbusFloat25.Value*_numberOfRect);
                MyNode.CoVbus.Update(100);
                MyNode.CoAlarmStateVector.EmulValue(0x20); //Set ACUV Bus alarm
                EmulatePdo2(MyNode.CoAlarmStateVector.Value);
                
                MyNode.CodcMode.EmulValue((byte)3);
                MyNode.CoPreviousDcMode.EmulValue((byte)0);
                EmulatePdo1((byte)MyNode.CodcMode.Value,(byte)MyNode.CoPreviousDcMode.Value);
            }
            else
            {
                MyNode.CoNumberRectActive.EmulValue(_numberOfRect);
                MyNode.CoNumberRectAcFail.EmulValue(0);

                // With 110 V and four rectifiers: (798 + 10) * 8.5 / 110 * 4 ≈ 249.7.
                MyNode.CoIRectifiers.Update((Dcload+10)*8.5f/MyNode.CoConfVbusFloat25.Value*_numberOfRect);
                // 85 / 110 * 4 ≈ 3.1 with four rectifiers.
                MyNode.CoIBat.Update(85/MyNode.CoConfVbusFloat25.Value*_numberOfRect);
                MyNode.CoVbus.Update(MyNode.CoConfVbusFloat25.Value);
                MyNode.CoAlarmStateVector.EmulValue(0);
                EmulatePdo2(MyNode.CoAlarmStateVector.Value);
                
                MyNode.CodcMode.EmulValue((byte)0);
                MyNode.CoPreviousDcMode.EmulValue((byte)3);
                EmulatePdo1((byte)MyNode.CodcMode.Value,(byte)MyNode.CoPreviousDcMode.Value);

                // Child rectifiers are refreshed after the MCU's own PDOs are sent, and only in
                // this branch.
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
             MyNode.CoBatteryChargeCapacity.Update(100);
             MyNode.CoCalculatedMinutesAutonomy.EmulValue(90);
             MyNode.CoActualBatteryCurrentIntegrationAs.EmulValue(200);
             MyNode.CoTempBat.Update(25);

            //Rect
            uint numRect = 0 ;
            for (int i = 0; i < _numberOfRect; i++)
            {
                numRect += (uint) 1 << i;
            }
            MyNode.CoRectPresent.EmulValue(numRect);
             MyNode.CoRectDcFail.EmulValue(0);
             MyNode.CoRectOvt.EmulValue(0);
             // The AC-fail mask mirrors the presence mask under failure and is zero otherwise.
             MyNode.CoRectAcFail.EmulValue(_acFailure?numRect:0);
             
             MyNode.CoRectRemoteOff.EmulValue(0);
             
             
        }
        
        /// <summary>
        /// Uses the CreateFactory overload that takes the id and length, so Length is not set
        /// separately. The frame carries the first transmit PDO id.
        /// </summary>
        private void EmulatePdo1(byte value1 , byte value2)
        {
            CanMsg msg1 = CanMsg.CreateFactory(0x180 + NodeId, 2);
            msg1.Data[0] = value1;
            msg1.Data[1] = value2;
            CanOpenMgr.AddSimulatedReceivedMsg(msg1);    
        }

        /// <summary>
        /// Four-byte little-endian alarm vector on the second transmit PDO id (0x280 + NodeId).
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
