/*
 * Builds an emulated Cordex system in its constructor by creating a set of Adio10 nodes with
 * consecutive ids and a set of Cordex 4Kw rectifiers whose ids carry a bus number. All nodes are
 * kept in private arrays sized from the counts passed in.
 */
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedSystemCordex : EmulatedSystem
    {
        private readonly EmulatedAdio10[] _emulatedUccMCU;
        private readonly EmulatedCordex4Kw[] _rectCordex;
        private readonly uint _rectQt;
        private readonly uint _uccMcuQt;

        public EmulatedSystemCordex(CompasGlobals compasGlobals,
            uint numberOfUccMCU, uint numberOfRect, uint busIdForRects, uint idFistAdio10)
            : base(compasGlobals)
        {
            _uccMcuQt = numberOfUccMCU;
            _rectQt = numberOfRect;
            _emulatedUccMCU = new EmulatedAdio10[_uccMcuQt];
            
            // Adio10 ids count up from idFistAdio10: 10 with three nodes gives 10, 11 and 12.
            for (uint ii = 0; ii < _uccMcuQt; ii++)
                _emulatedUccMCU[ii] = new EmulatedAdio10(CompasGlobals, idFistAdio10 + ii);
            _rectCordex = new EmulatedCordex4Kw[_rectQt];
            for (uint ii = 0; ii < _rectQt; ii++)
                _rectCordex[ii] = new EmulatedCordex4Kw(CompasGlobals,
                    1u + ii + (busIdForRects*1000u));
        }
    }
}
