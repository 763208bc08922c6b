/*
 * Emulated CAN node backed by a NodeRpfsAlmedexV0, whose identity entry is filled with the
 * AdioFoscV1 info. Each emulation pass writes the fixed status values 5 to 8 into the first four
 * FOS entries.
 */
#region USE

using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

#endregion

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedRpfsAlmedexV0 : EmulatedNode
    {
        public NodeRpfsAlmedexV0 MyNode;

        public EmulatedRpfsAlmedexV0(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new NodeRpfsAlmedexV0(compasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioFoscV1);
        }

        public override void EmulateValues()
        {
            // Needs at least four FOS entries on the node.
            MyNode.FosOdEntries[0].OdFoscStatus.EmulValue(5u);
            MyNode.FosOdEntries[1].OdFoscStatus.EmulValue(6u);
            MyNode.FosOdEntries[2].OdFoscStatus.EmulValue(7u);
            MyNode.FosOdEntries[3].OdFoscStatus.EmulValue(8u);
        }
    }
}
