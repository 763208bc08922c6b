/*
 * Builds an emulated DC system monitored by MCU1X6 nodes and picks its rectifier setup from the
 * rectifier product. For CAR1848TN1A and CAR1024TP the rectifiers are shown only as output
 * currents set on the first MCU, while CAR2648TN creates separate 2600W rectifier nodes. Any other
 * product throws.
 */
using System;

using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;
using ZalmeMex.Models;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedSystemMCU1X6 : EmulatedSystem
    {
        private readonly EmulatedMcu1X6[] _monitoring;
        private readonly Emulated2600W[] _rect2600W;
        private readonly uint _rectQt;
        private readonly uint _mcuQt;

        public EmulatedSystemMCU1X6(CompasGlobals compasGlobals, uint dcId, PellaNorRectifier productRectifier, uint numberOfMCU, uint numberOfRect)
            : base(compasGlobals)
        {
            _mcuQt = numberOfMCU;
            _rectQt = numberOfRect;
            // dcId must be 1 to 4, because it offsets both the MCU ids and the block of rectifier
            // ids.
            if ((dcId < 1)||(dcId > 4))
            {
                throw new Exception("Impossible configuration");
            }
            _monitoring = new EmulatedMcu1X6[_mcuQt];
            for (uint ii = 0; ii < _mcuQt; ii++)
            {
                // MCU ids are 100 plus dcId plus the index, so dcId 2 with two MCUs gives 102 and
                // 103. Each MCU is attached to the first CANopen bus and the node list kept by the
                // base class.
                _monitoring[ii] =
                    new EmulatedMcu1X6(CompasGlobals, CanOpenList[0], ListOfCanOpenNodes, 100u + dcId + ii);
                if (productRectifier == PellaNors.RectCAR1024TP)
                {
                    _monitoring[ii].MyNode.CoDigitalInputs.EmulValue(0x2000);
                }
            }

            if ((productRectifier == PellaNors.RectCAR1848TN1A)||(productRectifier == PellaNors.RectCAR1024TP))
            {
                // This uses element 0, so numberOfMCU must be at least 1 here.
                _monitoring[0].MyNode.CoRectIout1.Update(5.0f);
                _monitoring[0].MyNode.CoRectIout2.Update(5.0f);
                _monitoring[0].MyNode.CoRectIout3.Update(5.0f);
                return;
            }

            if (productRectifier == PellaNors.RectCAR2648TN)
            {
                _rect2600W = new Emulated2600W[_rectQt];
                // Each dcId owns a block of six rectifier ids: dcId 3 gives 13, 14 and so on.
                for (uint ii = 0; ii < _rectQt; ii++)
                    _rect2600W[ii] = new Emulated2600W(CompasGlobals,
                        1u + ii + ((dcId - 1) * 6));
                return;
            }

            throw new Exception("Impossible configuration");
        }
    }
}
