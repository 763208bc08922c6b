using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated SAM0948 extension of a CAPTIN FA system: fixed cabinet readings and a badge
    /// access request on demand.
    /// </summary>
    public class EmulatedExtensionSam : EmulatedNode
    {
        public NodeExtensionSam MyNode;

        /// <summary>
        /// Set to keep a digital input value given from elsewhere; otherwise each refresh sets
        /// the ten inputs.
        /// </summary>
        public bool NoGpiRefresh;

        public EmulatedExtensionSam(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            MyNode = new NodeExtensionSam(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.Sam0948);
        }

        public void RefreshValues()
        {
            MyNode.OdRelHumidity.EmulValue(55f);
            MyNode.OdTempCab.EmulValue(42f);
            MyNode.OdTiltX.EmulValue(5f);
            MyNode.OdTiltY.EmulValue(3f);
            if (!NoGpiRefresh)
            {
                MyNode.OdGpi.EmulValue(1023);
            }
        }

        /// <summary>
        /// A badge uid read by badge reader 1, announced by the node's first transmit PDO
        /// (0x180 plus node id).
        /// </summary>
        public void EmulateAccessRequest(uint uid)
        {
            MyNode.OdUid1.EmulValue(uid);
            CanMsg canMsg = new CanMsg();
            canMsg.Id = 0x180 + NodeID;
            canMsg.Length = 7;
            canMsg.Data[0] = 0;
            canMsg.Data[1] = 36;
            canMsg.Data[2] = 4;
            _CANOpen.AddSimulatedReceivedMsg(canMsg);
        }
    }
}
