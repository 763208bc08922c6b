using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Monitoring;
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;

namespace ZalmeMex.Emulation.System
{
    /// <summary>
    /// Emulated Cordex DC system on the first CANopen bus: the rectifiers on node ids 1 on, the
    /// UCC MCUs on ids 111 on.
    /// </summary>
    public class EmulatedSystemCordex : EmulatedSystem
    {
        private readonly EmulatedUccMcu[] _emulatedUccMcu;

        public EmulatedSystemCordex(CompasGlobals compasMonitoringGlobals, uint numberOfUccMCU, uint numberOfRect)
            : base(compasMonitoringGlobals)
        {
            CANOpen canOpen = CompasMonitoringGlobals.CANChannels[0].CANOpenChannels[0];
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes = CompasMonitoringGlobals.CANChannels[0].EmulationOfNodes.ListOfNodes;
            _emulatedUccMcu = new EmulatedUccMcu[numberOfUccMCU];
            for (uint ii = 0; ii < numberOfUccMCU; ii++)
                _emulatedUccMcu[ii] = new EmulatedUccMcu(CompasMonitoringGlobals, canOpen, listOfNodes, 111u + ii);
            CompasMonitoringGlobals.CANChannels[0].EmulationOfNodes.AddEmulatedRectifiersWithCONodeToCANChannel(0, numberOfRect);
        }
    }
}
