using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated Cordex 4 kW rectifier: an LSS node with a random serial number that gives only its
    /// product code and name.
    /// </summary>
    public class EmulatedCordex4kW : EmulatedNode
    {
        private readonly NodeRectifierCordex _myNode;

        public EmulatedCordex4kW(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint nodeID)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, nodeID)
        {
            _myNode = Init();
        }

        /// <summary>
        /// The id combines driver and node (2005 is node 5 on CAN driver 2), as the emulated systems of
        /// Features.Emulation give it.
        /// </summary>
        public EmulatedCordex4kW(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            _myNode = Init();
        }

        private NodeRectifierCordex Init()
        {
            var deviceInfoCanOpenNode = LssCordex.GetRandomDeviceInfo(_CANOpen.CANDriverID, nodeID, 0x24);
            deviceInfoCanOpenNode.Emulated = true;
            var _myNode = new NodeRectifierCordex(CompasMonitoringGlobals, _CANOpen, deviceInfoCanOpenNode);
            MyCanOpenNode = _myNode;
            _myNode.TheObjDictStdDeviceEntry.OdProductCode.EmulValue(deviceInfoCanOpenNode.LssInfo.ProductId);
            _myNode.OdManufacturerDeviceName.EmulValue("Cordex 4KW");
            return _myNode;
        }
    }
}
