/*
 * Builds an emulated DPC system whose constructor creates a set of Adio10 nodes with ids counting
 * up from idFistAdio10.
 */
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedSystemDpc : EmulatedSystem
    {
        private readonly EmulatedAdio10[] _emulatedUccMCU;

        private uint _rectQt;
        private uint _uccMcuQt;

        public EmulatedSystemDpc(CompasGlobals compasGlobals, uint numberOfUccMCU, uint numberOfRect, uint idFistAdio10)
            : base(compasGlobals)
        {
            _uccMcuQt = numberOfUccMCU;
            _rectQt = numberOfRect;
            // The array length is numberOfUccMCU, so a count of zero gives an empty array and
            // creates no nodes.
            _emulatedUccMCU = new EmulatedAdio10[_uccMcuQt];
            for (uint ii = 0; ii < _uccMcuQt; ii++)
                _emulatedUccMCU[ii] = new EmulatedAdio10(CompasGlobals, idFistAdio10 + ii);
        }
    }
}
