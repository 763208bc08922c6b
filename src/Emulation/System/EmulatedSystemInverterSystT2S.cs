using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Monitoring;
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;

namespace ZalmeMex.Emulation.System
{
    /// <summary>
    /// Emulated inverter system: one T2S shelf of numberOfModule modules on node nodeid.
    /// </summary>
    public class EmulatedSystemInverterSystT2S : EmulatedSystem
    {
        public EmulatedT2S InverterSysT2S;

        public EmulatedSystemInverterSystT2S(CompasGlobals compasMonitoringGlobals, uint nodeid, int numberOfModule)
            : base(compasMonitoringGlobals)
        {
            InverterSysT2S = new EmulatedT2S(CompasMonitoringGlobals, nodeid, numberOfModule);
        }

        /// <summary>
        /// The shelf's values are refreshed with the emulated systems.
        /// </summary>
        public override void RefreshEmulation()
        {
            InverterSysT2S.EmulateValues();
        }
    }
}
