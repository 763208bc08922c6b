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
    /// Emulated DC system of MCU 1x6 controllers on the first CANopen bus: controller ids 100 +
    /// dcId on, rectifiers in the block of six ids of the system.
    /// </summary>
    public class EmulatedSystemMCU1x6 : EmulatedSystem
    {
        private readonly EmulatedMcu1X6[] _monitoring;
        private readonly Emulated2600W[] _rect2600W;
        private readonly uint _rectQt;
        private readonly uint _mcuQt;

        public EmulatedSystemMCU1x6(CompasGlobals compasMonitoringGlobals, uint dcId, PellaNorRectifier productRectifier, uint numberOfMCU, uint numberOfRect)
            : base(compasMonitoringGlobals)
        {
            _mcuQt = numberOfMCU;
            _rectQt = numberOfRect;
            if ((dcId < 1) || (dcId > 4))
            {
                throw new Exception("Impossible configuration");
            }
            CANOpen canOpen = CompasMonitoringGlobals.CANChannels[0].CANOpenChannels[0];
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes = CompasMonitoringGlobals.CANChannels[0].EmulationOfNodes.ListOfNodes;
            _monitoring = new EmulatedMcu1X6[_mcuQt];
            for (uint ii = 0; ii < _mcuQt; ii++)
            {
                _monitoring[ii] = new EmulatedMcu1X6(CompasMonitoringGlobals, canOpen, listOfNodes, 100u + dcId + ii);
                if (ReferenceEquals(productRectifier, PellaNors.RectCAR1024TP))
                {
                    _monitoring[ii].MyNode.CoDigitalInputs.EmulValue(0x2000);
                }
            }

            // These rectifiers are not nodes of their own: the first controller gives their
            // output currents.
            if (ReferenceEquals(productRectifier, PellaNors.RectCAR1848TN1A) || ReferenceEquals(productRectifier, PellaNors.RectCAR1024TP))
            {
                _monitoring[0].MyNode.CoRectIout1.EmulValue(5.0f);
                _monitoring[0].MyNode.CoRectIout2.EmulValue(5.0f);
                _monitoring[0].MyNode.CoRectIout3.EmulValue(5.0f);
                return;
            }

            if (ReferenceEquals(productRectifier, PellaNors.RectCAR2648TN))
            {
                _rect2600W = new Emulated2600W[_rectQt];
                for (uint ii = 0; ii < _rectQt; ii++)
                    _rect2600W[ii] = new Emulated2600W(CompasMonitoringGlobals, canOpen, listOfNodes, 1u + ii + ((dcId - 1) * 6));
                return;
            }

            throw new Exception("Impossible configuration");
        }
    }
}
