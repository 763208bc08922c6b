using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;

namespace ZalmeMex.Emulation.System
{
    /// <summary>
    /// Emulated DC system of MCU 6x2600W controllers (ids 100 + dcId on) and CAR2648 rectifiers
    /// (ids 1 + 6 * (dcId - 1) on) on the first CANopen bus.
    /// </summary>
    public class EmulatedSystemMCU3048 : EmulatedSystem
    {
        private readonly EmulatedMcu3048[] _monitoring;
        private readonly Emulated2600W[] _rect2600W;
        private readonly uint _rectQt;
        private readonly uint _mcuQt;

        public EmulatedSystemMCU3048(CompasGlobals compasMonitoringGlobals, uint dcId, PellaNorRectifier productRectifier, uint numberOfMCU, uint numberOfRect)
            : base(compasMonitoringGlobals)
        {
            _mcuQt = numberOfMCU;
            _rectQt = numberOfRect;
            if ((dcId < 1) || (dcId > 4))
            {
                throw new Exception("Impossible configuration");
            }
            _monitoring = new EmulatedMcu3048[_mcuQt];
            for (uint ii = 0; ii < _mcuQt; ii++)
                _monitoring[ii] = new EmulatedMcu3048(CompasMonitoringGlobals, 100u + dcId + ii);

            if (ReferenceEquals(productRectifier, PellaNors.RectCAR2648TN))
            {
                CANOpen canOpen = CompasMonitoringGlobals.CANChannels[0].CANOpenChannels[0];
                Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes = CompasMonitoringGlobals.CANChannels[0].EmulationOfNodes.ListOfNodes;
                _rect2600W = new Emulated2600W[_rectQt];
                for (uint ii = 0; ii < _rectQt; ii++)
                    _rect2600W[ii] = new Emulated2600W(CompasMonitoringGlobals, canOpen, listOfNodes, 1u + ii + ((dcId - 1) * 6));
                return;
            }

            throw new Exception("Impossible configuration");
        }
    }
}
