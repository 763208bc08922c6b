/*
 * Builds an emulated DC system monitored by MCU3048 nodes with 2600W rectifiers. Only the
 * CAR2648TN rectifier product is accepted, and a dcId outside 1 to 4 throws.
 */
using System;

using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;
using ZalmeMex.Models;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedSystemMCU3048 : EmulatedSystem
    {
        private readonly EmulatedMcu3048[] _monitoring;
        private readonly Emulated2600W[] _rect2600W;
        private readonly uint _rectQt;
        private readonly uint _mcuQt;

        public EmulatedSystemMCU3048(CompasGlobals compasGlobals, uint dcId, PellaNorRectifier productRectifier, uint numberOfMCU, uint numberOfRect)
            : base(compasGlobals)
        {
            _mcuQt = numberOfMCU;
            _rectQt = numberOfRect;
            if ((dcId < 1) || (dcId > 4))
            {
                throw new Exception("Impossible configuration");
            }
            _monitoring = new EmulatedMcu3048[_mcuQt];
            for (uint ii = 0; ii < _mcuQt; ii++)
                _monitoring[ii] = new EmulatedMcu3048(CompasGlobals, 100u + dcId + ii);

            if (productRectifier == PellaNors.RectCAR2648TN)
            {
                _rect2600W = new Emulated2600W[_rectQt];
                for (uint ii = 0; ii < _rectQt; ii++)
                    _rect2600W[ii] = new Emulated2600W(CompasGlobals,
                        1u + ii + ((dcId - 1) * 6));
                return;
            }

            throw new Exception("Impossible configuration");
        }
    }
}
