/*
 * Emulates one rectifier node. The constructor builds a NodeRectifierCar on the shared _CANOpen,
 * gives it RectCAR30300TP device info and seeds its output current with 8. RefreshValues then
 * rewrites the node's entries from the Dcload and OutputVoltage fields, so changes to those fields
 * appear only after the next RefreshValues call.
 */
using ZalmeMex.Can;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    public class Emulated3000W300V : EmulatedNode
    {
        public NodeRectifierCar MyNode;

        public int Dcload;
        public int OutputVoltage;

        public Emulated3000W300V(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 300;

            MyNode = new NodeRectifierCar(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));

            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.RectCAR30300TP);
            MyNode.OdIout.EmulValue(8);

        }

        public void RefreshValues()
        {
            MyNode.OdEnergy.EmulValue(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // Maximum current is 2600 divided by the voltage, which is about 8.67 at the default
            // 300.
            MyNode.OdImax.EmulValue(2600f / OutputVoltage);
            MyNode.OdPmax.EmulValue(3000);
            MyNode.OdPout.EmulValue(8.5f * Dcload);
            MyNode.OdPrating.EmulValue(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.EmulValue(55);
            MyNode.OdThermalAging.EmulValue(4567);
            // OdTmax can be null on this node, so it is written only when present.
            if (MyNode.OdTmax != null)
            {
                MyNode.OdTmax.EmulValue(71);
            }
            MyNode.OdVout.EmulValue(OutputVoltage);
            MyNode.OdVin.EmulValue(234);
            // Output current is the output power over the voltage: 8.5 × 50 = 425, and 425 / 300 ≈
            // 1.42.
            MyNode.OdIout.EmulValue(8.5f * Dcload / OutputVoltage);

            // Only nodes with an ID above 12 get these flags, and they are set before
            // GetValForEmulation packs them into OdCarStatus.
            if (MyNode.MyNodeId > 12)
            {
                MyNode.MyState.ModeDcDc = true;
                MyNode.MyState.ModeDetected = true;
                MyNode.OdCarStatus.Value = MyNode.MyState.GetValForEmulation();
            }
        }
    }
}
