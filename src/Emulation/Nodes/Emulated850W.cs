using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated 850 W rectifier of a CAPTIN FA system; its readings follow Dcload and
    /// OutputVoltage on each RefreshValues.
    /// </summary>
    public class Emulated850W : EmulatedNode
    {
        public NodeRectifierCar MyNode;

        public int Dcload;
        public int OutputVoltage;

        public Emulated850W(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;

            MyNode = new NodeRectifierCar(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.RectCAR0948TN);
            MyNode.OdIout.EmulValue(8);
        }

        public void RefreshValues()
        {
            if (!Enabled)
            {
                return;
            }
            MyNode.OdEnergy.EmulValue(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // Maximum current is the rated power over the output voltage.
            MyNode.OdImax.EmulValue(850f / OutputVoltage);
            MyNode.OdPmax.EmulValue(850);
            MyNode.OdPout.EmulValue(8.5f * Dcload);
            MyNode.OdPrating.EmulValue(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.EmulValue(55);
            MyNode.OdThermalAging.EmulValue(4567);
            MyNode.OdVout.EmulValue(OutputVoltage);
            MyNode.OdVin.EmulValue(234);
            MyNode.OdIout.EmulValue(8.5f * Dcload / OutputVoltage);
        }
    }
}
