/*
 * Emulates one node: it builds a NodeRpfsAlmedex from emulated, statically addressed device info
 * and hands it to the base as MyCanOpenNode. It fills in emulated identity data, and EmulateValues
 * sets fixed status values on the first four FosOdEntries.
 */
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Emulation.Nodes
{
  public class EmulatedRpfsAlmedex : EmulatedNode
  {
    public NodeRpfsAlmedex MyNode;

    public EmulatedRpfsAlmedex(CompasGlobals compasGlobals, uint id)
      : base(compasGlobals, id)
    {
      MyNode = new NodeRpfsAlmedex(compasGlobals, CanOpenMgr, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
      // The base works through MyCanOpenNode, so it must refer to the same node object.
      MyCanOpenNode = MyNode;

      MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioFoscV2);
    }

    public override void EmulateValues()
    {
      MyNode.FosOdEntries[0].OdFoscStatus.EmulValue(5);
      MyNode.FosOdEntries[1].OdFoscStatus.EmulValue(6);
      MyNode.FosOdEntries[2].OdFoscStatus.EmulValue(7);
      MyNode.FosOdEntries[3].OdFoscStatus.EmulValue(8);
    }
  }
}
