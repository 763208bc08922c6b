/*
 * Emulates a 300-volt MCU. The constructor builds a NodeMcu, creates the CALNORA dictionary and
 * two configuration entries on it, and writes the battery and shunt configuration. It then calls
 * RefreshValues, which rewrites the bus voltage, rectifier current, temperatures and CALNORA
 * readings.
 */
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Emulation.Nodes
{
    public class EmulatedMcu30300 : EmulatedNode
    {
        public NodeMcu MyNode;

        public int Dcload;
        public int Batload;
        public uint NumberOfRect;

        public bool AcFailure;

        public EmulatedMcu30300(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 55;
            Batload = 10;
            NumberOfRect = 3;

            MyNode = new NodeMcu(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));

            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.MCU300Vdc);
            // 300 is both the reported bus voltage and the divisor for the rectifier current in
            // RefreshValues.
            MyNode.CoConfVbusFloat25.EmulValue(300f);
            MyNode.CoDigitalInputs.EmulValue(0);
            MyNode.CoConfSoftSpecificId.EmulValue(0);

            // The CALNORA entries and these two configuration entries are created here, so they exist
            // before the EmulValue calls below and in RefreshValues.
            MyNode.CalnoraOd = new NodeMcu.CalnoraOD(MyCanOpenNode);
            MyNode.CoConfVbusLvdDisconnectDelay = new CanOpen.OdEntUInt(MyCanOpenNode, "CfVLvdDelay", 0x2021, 11, 4, 20000, CanOpen.SomeDelegates.OdUIntDelegateNothing);
            MyNode.CoConfNumberOfString = new CanOpen.OdEntUInt(MyCanOpenNode, "CfgNumberOfString", 0x2023, 11, 1, 20000, CanOpen.SomeDelegates.OdUIntDelegateNothing);


            MyNode.CoConfBatIChargeLim.EmulValue(0.86f);
            MyNode.CoConfBatCapacity.EmulValue(6f);
            MyNode.CoConfBatTempLow.EmulValue(0);
            MyNode.CoConfBatTempHigh.EmulValue(50);
            MyNode.CoConfBatTempHysteresis.EmulValue(2);
            MyNode.CoConfBatIsDischargingCurrent.EmulValue(0.15f);
            MyNode.CoConfBatIsDischargingCurrentHyst.EmulValue(0.15f);
            MyNode.CoConfConfShuntCurrentMax1.EmulValue(10f);
            MyNode.CoConfConfShuntOffset.EmulValue(0f);
            MyNode.CoConfNumberOfString.EmulValue(2);

            RefreshValues();
        }

        /// <summary>
        /// Writes the same values on every call and checks no Enabled flag. Only Dcload, Batload
        /// and NumberOfRect change the result.
        /// </summary>
        public void RefreshValues()
        {
            MyNode.CoVbus.EmulValue(300f);
            // With the defaults, the rectifier current is (55 + 10) × 8.5 / 300 × 3 ≈ 5.53.
            MyNode.CoIRectifiers.EmulValue((Dcload + Batload) * 8.5f / MyNode.CoConfVbusFloat25.Value * NumberOfRect);
            MyNode.CodcMode.EmulValue(0);
            MyNode.CoTempAmb.EmulValue(12f);
            MyNode.CoTempBat.EmulValue(22);

            // These writes depend on the constructor having assigned CalnoraOd and
            // CoConfVbusLvdDisconnectDelay before calling this method.
            MyNode.CalnoraOd.OdVsymFiltered.EmulValue(0);
            MyNode.CalnoraOd.OdV241Filtered.EmulValue(2400);
            MyNode.CalnoraOd.OdRectifierCanVbusSetpoint.EmulValue(30000.0f);
            MyNode.CalnoraOd.OdBattInfo.EmulValue(1);
            // The delay entry created in the constructor first gets a value here, and it is reset
            // to 1 on every refresh.
            MyNode.CoConfVbusLvdDisconnectDelay.EmulValue(1);


        }
    }
}
