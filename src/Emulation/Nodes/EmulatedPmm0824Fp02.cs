/*
 * Emulates a 24-volt rectifier node with PMM0824FP02 device info. The constructor builds a
 * NodeRectifierCar and seeds its output voltage. While Enabled is true, RefreshValues recomputes
 * the node's entries from Dcload and OutputVoltage.
 */
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Emulation.Nodes
{
    public class EmulatedPmm0824Fp02 : EmulatedNode
    {
        public NodeRectifierCar MyNode;

        public int Dcload;
        public int OutputVoltage;

        public EmulatedPmm0824Fp02(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 24;

            MyNode = new NodeRectifierCar(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));

            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.RectPMM0824FP02);
            // Only the output voltage is seeded here; the other entries are first written by
            // RefreshValues.
            MyNode.OdVout.EmulValue(24);
        }

        public void RefreshValues()
        {
            if (!Enabled)
            {
                
                return;
            }
            MyNode.OdEnergy.EmulValue(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // 850 / 24 gives a maximum current of about 35.4, using the same 850 written to
            // OdPmax.
            MyNode.OdImax.EmulValue(850f / OutputVoltage);
            MyNode.OdPmax.EmulValue(850);
            MyNode.OdPout.EmulValue(8.5f * Dcload);
            MyNode.OdPrating.EmulValue(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.EmulValue(55);
            MyNode.OdThermalAging.EmulValue(4567);
            MyNode.OdVout.EmulValue(OutputVoltage);
            MyNode.OdVin.EmulValue(234);
            // Output current is the output power over the voltage: 8.5 × 50 = 425, and 425 / 24 ≈
            // 17.7.
            MyNode.OdIout.EmulValue(8.5f * Dcload / OutputVoltage);
        }
    }
}
