/*
 * Emulates a 300 V MCU node with battery and SCA configuration. The constructor identifies the
 * node, then replaces the CalnoraOd dictionary and two configuration entries with new objects
 * bound to this node. It seeds the battery and shunt settings and calls RefreshValues.
 * RefreshValues writes fixed bus, temperature and Calnora readings plus a rectifier current
 * derived from the loads; unlike the other refreshes it sends no PDOs.
 */
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedMcu30300 : EmulatedNode
    {
        
        public NodeMcu MyNode;
        public int Dcload, Batload;

        public uint NumberOfRect;
        public bool AcFailure;

        public EmulatedMcu30300(CompasGlobals compasGlobals, uint id): base(compasGlobals,id)
        {
            Dcload = 55;
            Batload = 10;
            NumberOfRect = 3;

            MyNode = new NodeMcu(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.Mcu300Vdc);


            MyNode.CoConfVbusFloat25.Update(300);
            
            MyNode.CoDigitalInputs.EmulValue(0x0);
            MyNode.CoConfSoftSpecificId.EmulValue(0);
            
#region ParamsSca
            //SCA Params
            MyNode.CalnoraOd = new NodeMcu.CalnoraObjDico(MyCanOpenNode);
            // These entries must exist before the EmulValue calls below and before RefreshValues,
            // which write to them; they use index 0x2021 and 0x2023, sub-index 0x0B.
            MyNode.CoConfVbusLvdDisconnectDelay = new OdEntUInt
                (MyCanOpenNode, "CfVLvdDelay", 0x2021, 0x0B, 4, 20000, SomeDelegates.OdUIntDelegateNothing);
            MyNode.CoConfNumberOfString = new OdEntUInt
                (MyCanOpenNode, "CfgNumberOfString", 0x2023, 0x0B,1,20000, SomeDelegates.OdUIntDelegateNothing);
#endregion            
            

            // Battery, temperature and shunt settings are written once here, and RefreshValues
            // does not touch them.
            MyNode.CoConfBatIChargeLim.Update(0.86f);
            MyNode.CoConfBatCapacity.Update(6);
            MyNode.CoConfBatTempLow.Update(0);
            MyNode.CoConfBatTempHigh.Update(50);
            MyNode.CoConfBatTempHysteresis.Update(2);
            MyNode.CoConfBatIsDischargingCurrent.Update(0.15f);
            MyNode.CoConfBatIsDischargingCurrentHyst.Update(0.15f);
            MyNode.CoConfConfShuntCurrentMax1.Update(10);
            MyNode.CoConfConfShuntOffset.Update(0);

            MyNode.CoConfNumberOfString.EmulValue(2);
            RefreshValues();

        }

        public void RefreshValues()
        {
            // The bus voltage is the constant 300 and does not follow the configured value.
            MyNode.CoVbus.Update(300);
            // With the defaults: (55 + 10) * 8.5 / 300 * 3 ≈ 5.5.
            MyNode.CoIRectifiers.Update((Dcload+Batload)*8.5f/MyNode.CoConfVbusFloat25.Value*NumberOfRect);
            MyNode.CodcMode.EmulValue((byte)0);
            MyNode.CoTempAmb.Update(12);
            MyNode.CoTempBat.Update(22);

            MyNode.CalnoraOd.OdVsymFiltered.Update(0);
            MyNode.CalnoraOd.OdV241Filtered.Update(2400);
            MyNode.CalnoraOd.OdRectifierCanVbusSetpoint.Update(30000);
            MyNode.CalnoraOd.OdBattInfo.EmulValue(1);

            MyNode.CoConfVbusLvdDisconnectDelay.EmulValue(1);
        }
    }
}
