/*
 * Emulates an MCU controller node on the CAN bus. The constructor builds a NodeMcu object
 * dictionary, stamps it with one of three product identities and seeds its configuration before
 * the first refresh. RefreshValues derives rectifier counts, bitmasks, currents, bus voltage,
 * alarm and DC-mode values from the public fields. It also pushes the alarm vector and the mode
 * pair as simulated PDO frames into the CAN manager's receive path. Callers change Dcload,
 * Batload, NumberOfRect, NumberOfRectMax or ACFailure and then call EmulateValues or
 * RefreshValues; nothing is republished until then.
 */
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes; // the running nodes
using CanOpenMgr = ZalmeMex.CanOpen.CANOpen; // the node's bus
using DeviceInfoCanNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedMcu0948 : EmulatedNode
    {
        
        /// <summary>
        /// Object dictionary of the emulated node. InitMcu also stores it as the base class's
        /// MyCanOpenNode, so both refer to the same instance.
        /// </summary>
        private NodeMcu _myNode;
        /// <summary>
        /// Load figures that feed the current formulas in RefreshValues; the constructor starts
        /// them at 55 and 10.
        /// </summary>
        public int Dcload, Batload;

        public uint NumberOfRect;
        public uint NumberOfRectMax;
        /// <summary>
        /// Selects the AC-failure branch of RefreshValues: no active rectifiers, every present one
        /// flagged as AC-failed, a negative battery current and DC mode 3.
        /// </summary>
        public bool ACFailure;

        /// <summary>
        /// numRect and maxNumRect become NumberOfRect and NumberOfRectMax, and specificId is
        /// written to the node's specific-id entry.
        /// </summary>
        public EmulatedMcu0948(CompasGlobals compasGlobals, uint id, uint numRect, uint maxNumRect, uint specificId, 
            AlternateMcu alternate = AlternateMcu.Default): base(compasGlobals,id)
        {
            Dcload = 55;
            Batload = 10;

            InitMcu(CanOpenMgr,numRect,maxNumRect,specificId,alternate);
        }

        private void InitMcu(CanOpenMgr localCanOpenMgr, uint numRect, uint maxNumRect, uint specificNodeId, AlternateMcu alternate)
        {
            _myNode = new NodeMcu(CompasGlobals, localCanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = _myNode;

            // The alternate chooses which product identity the node reports; any value other than
            // Nimh or Mcu0x48 falls back to the default identity.
            if (alternate == AlternateMcu.Nimh)
            {
                _myNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.MCU0948M4NG);
            }
            else if (alternate == AlternateMcu.Mcu0x48)
            {
                _myNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.MCU0X48);
            }
            else
            {
                _myNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.MCU0948M4);
            }


            _myNode.InitOd();

            // Must be set before RefreshValues, because it is the divisor in the current formulas
            // and the bus voltage reported while AC is present.
            _myNode.CoConfVbusFloat25.Update(54);
            
            if(alternate == AlternateMcu.Mcu0x48)
                _myNode.CoDigitalInputs.EmulValue(0x71000);
            else
                _myNode.CoDigitalInputs.EmulValue(0x70000);

            // Written after the variant's value, so with a six-rectifier maximum this is the last
            // digital-input value written, whatever the alternate.
            if(maxNumRect == 6)
                _myNode.CoDigitalInputs.EmulValue(0x30000); //to 6 rectifier
            
            
            _myNode.CoConfSoftSpecificId.EmulValue(specificNodeId);
            //Rect present

            NumberOfRect = numRect;
            // Both counts are assigned before RefreshValues, which reads them. NumberOfRect is
            // expected not to exceed NumberOfRectMax, since the absent count is their unsigned
            // difference.
            NumberOfRectMax = maxNumRect;
            RefreshValues();
        }

        /// <summary>
        /// Periodic hook from the EmulatedNode base; it only reruns RefreshValues.
        /// </summary>
        public override void EmulateValues() {

            RefreshValues();
            
        }

        public void RefreshValues()
        {
            // While the node is disabled nothing is written or sent, and that includes the refresh
            // at the end of construction.
            if (!Enabled) return;
            
            _myNode.CoNumberRectMax.EmulValue(NumberOfRectMax);
            _myNode.CoNumberRectPresent.EmulValue(NumberOfRect);
            _myNode.CoNumberRectAbsent.EmulValue(NumberOfRectMax-NumberOfRect);

            //Actives
            if (ACFailure)
            {
                _myNode.CoNumberRectActive.EmulValue(0);
                _myNode.CoNumberRectAcFail.EmulValue(NumberOfRect);

                _myNode.CoIRectifiers.Update(0);
                // With 54 V and four rectifiers: -55 * 8.5 / 54 * 4 ≈ -34.6.
                _myNode.CoIBat.Update(-Dcload*8.5f/_myNode.CoConfVbusFloat25.Value*NumberOfRect);
                _myNode.CoVbus.Update(49);
                _myNode.CoAlarmStateVector.EmulValue(0x20); //Set ACUV Bus alarm

                // The PDO is built from the value just stored in the entry, so the frame and the
                // dictionary agree.
                EmulatePdo2(_myNode.CoAlarmStateVector.Value);
                
                _myNode.CodcMode.EmulValue((byte)3);
                _myNode.CoPreviousDcMode.EmulValue((byte)0);
                EmulatePdo1((byte)_myNode.CodcMode.Value,(byte)_myNode.CoPreviousDcMode.Value);
            }
            else
            {
                _myNode.CoNumberRectActive.EmulValue(NumberOfRect);
                _myNode.CoNumberRectAcFail.EmulValue(0);

                // With the defaults, 54 V and four rectifiers: (55 + 10) * 8.5 / 54 * 4 ≈ 40.9.
                // The battery line then gives 10 * 8.5 / 54 * 4 ≈ 6.3.
                _myNode.CoIRectifiers.Update((Dcload+Batload)*8.5f/_myNode.CoConfVbusFloat25.Value*NumberOfRect);
                _myNode.CoIBat.Update(Batload*8.5f/_myNode.CoConfVbusFloat25.Value*NumberOfRect);
                _myNode.CoVbus.Update(_myNode.CoConfVbusFloat25.Value);
                _myNode.CoAlarmStateVector.EmulValue(0);
                EmulatePdo2(_myNode.CoAlarmStateVector.Value);
                
                _myNode.CodcMode.EmulValue((byte)0);
                _myNode.CoPreviousDcMode.EmulValue((byte)3);
                EmulatePdo1((byte)_myNode.CodcMode.Value,(byte)_myNode.CoPreviousDcMode.Value);
            }
            
            _myNode.CoNumberRectRemoteOff.EmulValue(0);
            _myNode.CoNumberRectDcFail.EmulValue(0);
            _myNode.CoNumberRectOvt.EmulValue(0);

            _myNode.CoMinutesSinceLastAcFailBegin.EmulValue(10);
            _myNode.CoMinutesSinceLastAcFailEnd.EmulValue(10);
 
             _myNode.CoBatteryTestState.EmulValue(0);
             _myNode.CoBatteryChargeCapacity.Update(100);
             _myNode.CoCalculatedMinutesAutonomy.EmulValue(90);
             _myNode.CoActualBatteryCurrentIntegrationAs.EmulValue(200);
             _myNode.CoTempBat.Update(25);

            //Rect
            uint numRect = 0 ;
            // Builds a mask with one bit per present rectifier, filled from the lowest bit up:
            // four rectifiers give 0b1111 (15), zero gives 0.
            for (int i = 0; i < NumberOfRect; i++)
            {
                numRect += (uint) 1 << i;
            }
            _myNode.CoRectPresent.EmulValue(numRect);
             _myNode.CoRectDcFail.EmulValue(0);
             _myNode.CoRectOvt.EmulValue(0);
             if (ACFailure)
             {
                // Under AC failure the AC-fail mask equals the presence mask.
                _myNode.CoRectAcFail.EmulValue(numRect);

             }
             else
             {
                
                _myNode.CoRectAcFail.EmulValue(0);

             }
             
             _myNode.CoRectRemoteOff.EmulValue(0);
             
             
        }


        
        /// <summary>
        /// Sends the current and previous DC mode as a two-byte frame with id 0x180 + NodeId, the
        /// CANopen default id of the node's first transmit PDO. AddSimulatedReceivedMsg makes the
        /// frame appear as if it were received from the bus.
        /// </summary>
        private void EmulatePdo1(byte value1 , byte value2)
        {
            CanMsg msg1 = CanMsg.CreateFactory();
            msg1.Id = 0x180 + NodeId;
            msg1.Data[0] = value1;
            msg1.Data[1] = value2;
            msg1.Length = 2;

            CanOpenMgr.AddSimulatedReceivedMsg(msg1);    
        }

        /// <summary>
        /// Packs the 32-bit value little-endian into four bytes under 0x280 + NodeId, the default
        /// id of the second transmit PDO; 0x20 becomes 20 00 00 00.
        /// </summary>
        private void EmulatePdo2(uint value)
        {

            CanMsg msg2 = CanMsg.CreateFactory();
            msg2.Id = 0x280 + NodeId;
            msg2.Data[0] = (byte)(value & 0xFF);
            msg2.Data[1] = (byte)((value>>8) & 0xFF);
            msg2.Data[2] = (byte)((value>>16) & 0xFF);
            msg2.Data[3] = (byte)((value>>24) & 0xFF);
            msg2.Length = 4;

            CanOpenMgr.AddSimulatedReceivedMsg(msg2);    

        }

        /// <summary>
        /// Product variant passed to the constructor; Mcu0x48 also changes the digital-input value
        /// written in InitMcu.
        /// </summary>
        public enum AlternateMcu
        {
            Default = 0,
            Nimh,
            Mcu0x48
        }
        
    }
}
