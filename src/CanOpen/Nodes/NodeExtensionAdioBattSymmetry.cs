using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// The battery-symmetry ADIO extension, as its emulation (Features.Emulation.Nodes.EmulatedNodeExtensionAdioBattSymmetry)
    /// makes it. No file gives its object dictionary, so it holds only the standard entries of every node.
    /// </summary>
    public class NodeExtensionAdioBattSymmetry : CanOpenNode
    {
        public NodeExtensionAdioBattSymmetry(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
        }
    }
}
