/*
 * Emulates an MCU node by wrapping a NodeMcuRpfs. The constructor seeds its identity data and a
 * 53.9 bus voltage, and EmulateValues, while Enabled, reapplies that voltage and sets the fan tray
 * status.
 */
using Compas = ZalmeMex;
using ZalmeMex.Features.Emulation.Nodes;
namespace ZalmeMex.Emulation.Nodes
{
    using Compas.CanOpen.Nodes;
    using Compas.Inventory;
    using Compas.Models;
    using Compas.Monitoring;

    public class EmulatedMcuRpfs : EmulatedNode
    {
        public NodeMcuRpfs MyNode;
        private int _i;

        public EmulatedMcuRpfs(CompasGlobals compasMonitoringGlobals, uint id) : base(compasMonitoringGlobals, id)
        {
            MyNode = new NodeMcuRpfs(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo((PellaNor)PellaNors.MCUSP0173);
            MyNode.CoVbus.EmulValue(53.9f);
            EmulateValues();
        }

        public override void EmulateValues()
        {
            if (!Enabled)
                return;

            MyNode.CoVbus.EmulValue(53.9f);

            // The fan tray status is 1 while _i is below 60 and 0 from 60 up. Since _i starts at
            // 0, the constructor's call reports 1.
            if (_i < 60) MyNode.CoFanTrayStatus.EmulValue(1);
            else MyNode.CoFanTrayStatus.EmulValue(0);
        }
    }
}
