/*
 * Emulates a 54-volt rectifier node with ECOR0348 device info. The constructor builds a
 * NodeRectifierCar and seeds its output current with 8. While Enabled is true, RefreshValues
 * recomputes the node's entries from Dcload and OutputVoltage.
 */
using ZalmeMex.Can;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    public class Emulated300W : EmulatedNode
    {
        public NodeRectifierCar MyNode;

        public int Dcload;
        public int OutputVoltage;
        
        public Emulated300W(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;

            MyNode = new NodeRectifierCar(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));

            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.RectECOR0348);
            MyNode.OdIout.EmulValue(8);

        }

        public void RefreshValues()
        {
            // While the node is disabled, every entry keeps its last written value.
            if (!Enabled)
            {
                return;
            }
            MyNode.OdEnergy.EmulValue(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // 300 / 54 gives a maximum current of about 5.56 at the default voltage.
            MyNode.OdImax.EmulValue(300f / OutputVoltage);
            MyNode.OdPmax.EmulValue(850);
            MyNode.OdPout.EmulValue(8.5f * Dcload);
            MyNode.OdPrating.EmulValue(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.EmulValue(55);
            MyNode.OdThermalAging.EmulValue(4567);
            MyNode.OdVout.EmulValue(OutputVoltage);
            MyNode.OdVin.EmulValue(234);
            // This is the OdPout power divided by the voltage, so 425 / 54 ≈ 7.87 with the
            // defaults.
            MyNode.OdIout.EmulValue(8.5f * Dcload / OutputVoltage);
        }
    }
}
