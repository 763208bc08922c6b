using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated CEM03 central of a remote power feeding rack: fixed input voltage and temperature,
    /// alarm slots and the four remote sites it feeds. Central 95 feeds two remote sites of type 13.
    /// </summary>
    public class EmulatedCentral : EmulatedNode
    {
        public NodeCentral MyNode;

        public EmulatedCentral(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
        {
            MyNode = new NodeCentral(CompasMonitoringGlobals, localCANOpen, DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo("SOFT 000 02201", "9413 044 89421", "CEM03");
            MyNode.COTensionEntree.EmulValue(54.2f);
            MyNode.COTemperature.EmulValue(42);

            MyNode.COTemperatureRemote1.EmulValue(21);
            MyNode.COTemperatureRemote2.EmulValue(-5);
            MyNode.COTemperatureRemote3.EmulValue(23);
            MyNode.COTemperatureRemote4.EmulValue(24);
            MyNode.COAlarmSlot0.EmulValue(0U);
            MyNode.COAlarmSlot1To4.EmulValue(17170688U);
            MyNode.COAlarmSlot5To8.EmulValue(16843009U);
            MyNode.COAlarmSlot9To12.EmulValue(393217U);
            MyNode.COAlarmSlot13To16.EmulValue(16777216U);
            MyNode.COTypeRemote1.EmulValue(8U);
            MyNode.COTypeRemote2.EmulValue(2U);
            MyNode.COTypeRemote3.EmulValue(4U);
            MyNode.COTypeRemote4.EmulValue(1U);
            if (MyNode.MyNodeId == 95U)
            {
                MyNode.COTypeRemote1.EmulValue(13U);
                MyNode.COTypeRemote2.EmulValue(13U);
            }
            MyNode.COTensionEntreeRemote1.EmulValue(51456U);
            MyNode.COTensionEntreeRemote2.EmulValue(51712U);
            MyNode.COTensionEntreeRemote3.EmulValue(51968U);
            MyNode.COTensionEntreeRemote4.EmulValue(52224U);
        }
    }
}
