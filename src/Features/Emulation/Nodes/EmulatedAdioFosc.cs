/*
 * Stands in for a CANopen node of kind PellaNors.AdioFosc. The constructor builds its
 * NodeExtensionFosc with default emulated device info and sets its identity entry. EmulateValues
 * writes fixed statuses into four of its Fosc entries.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Devices.CanOpen.Telletia;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Monitoring;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes; // the running nodes
using DeviceInfoCanOpenNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedAdioFosc : EmulatedNode
    {
        public NodeExtensionFosc MyNode;

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmulatedAdioFosc(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {

            MyNode = new NodeExtensionFosc(compasGlobals, CanOpenMgr, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));

            // Assigned after creation so the base class's MyCanOpenNode refers to this same node.
            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioFosc);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void EmulateValues()
        {
            // Entries 0 to 3 each get a distinct status, 5 through 8, so the list must hold at
            // least four entries.
            MyNode.foscOdEntries[0].OdFoscStatus.EmulValue(5);
            MyNode.foscOdEntries[1].OdFoscStatus.EmulValue(6);
            MyNode.foscOdEntries[2].OdFoscStatus.EmulValue(7);
            MyNode.foscOdEntries[3].OdFoscStatus.EmulValue(8);
        }
    }
}
