/*
 * Emulates a 2600 W rectifier as a CANopen node. The constructor wraps a NodeRectifierCar built
 * from default emulated device info, registers it as MyCanOpenNode and gives it identity info and
 * a starting output current of 8. RefreshValues then writes fixed readings into the object
 * dictionary. Maximum current, output power and output current are derived from the public Dcload
 * and OutputVoltage fields, so changes to those fields take effect on the next refresh.
 */
using System.Collections.Generic;

using ZalmeMex.Monitoring;

using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;

using ZalmeMex.Inventory;
using ZalmeMex.Models;

namespace ZalmeMex.Emulation.Nodes
{
    public class Emulated2600W: EmulatedNode
    {

        public NodeRectifierCar MyNode;

        public int Dcload;
        public int OutputVoltage;

        public Emulated2600W(
            CompasGlobals compasMonitoringGlobals,
            CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes,
            uint id
        )
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
        {

            Dcload = 50;
            OutputVoltage = 54;


            MyNode = new NodeRectifierCar(CompasMonitoringGlobals, localCANOpen, DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.RectCAR2648TN);
            
            // This current is only a starting value; the first RefreshValues call replaces it with
            // 8.5 × Dcload / OutputVoltage, which is about 7.87 with the defaults.
            MyNode.OdIout.EmulValue(8);
        }

        





        public void RefreshValues()
        {

       

            MyNode.OdEnergy.EmulValue(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // 2600f forces float division, so the default 54 V gives about 48.15. An OutputVoltage
            // of 0 yields infinity rather than an exception.
            MyNode.OdImax.EmulValue(2600f/OutputVoltage);
            MyNode.OdPmax.EmulValue(2600);
            // With the default Dcload of 50 this gives 8.5 × 50 = 425.
            MyNode.OdPout.EmulValue(8.5f*Dcload);
            MyNode.OdPrating.EmulValue(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.EmulValue(55);
            MyNode.OdThermalAging.EmulValue(4567);
            MyNode.OdTmax.EmulValue(71);
            MyNode.OdVout.EmulValue(OutputVoltage);
            MyNode.OdVin.EmulValue(234);
            MyNode.OdIout.EmulValue(8.5f * Dcload/OutputVoltage);
        }



    }
}
