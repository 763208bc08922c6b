using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedSystemInverterSystT2S : EmulatedSystem
    {
        public EmulatedT2S InverterSysT2S;

        /// <summary>
        /// numberOfModule is handed straight to EmulatedT2S; no range check happens here.
        /// </summary>
        public EmulatedSystemInverterSystT2S(CompasGlobals compasGlobals, uint nodeid, int numberOfModule)
            : base(compasGlobals)
        {

            InverterSysT2S = new EmulatedT2S(CompasGlobals, nodeid, numberOfModule);

        }

        /// <summary>
        /// The shelf's values are refreshed with the emulated systems (nothing else of the running emulation
        /// calls the node's EmulateValues).
        /// </summary>
        public override void RefreshEmulation()
        {
            InverterSysT2S.EmulateValues();
        }
    }
}
