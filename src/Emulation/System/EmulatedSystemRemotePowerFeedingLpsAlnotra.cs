/*
 * Emulates a small remote power feeding setup: a controller node at 0x65 and three Lps36 nodes at
 * positions 1 to 3. On refresh, it waits until the monitoring model has a ProxyLps36 for
 * up-converter 1. It then writes that converter's rack-site relations once and latches _initok.
 */
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
using ZalmeMex.Emulation.Nodes;
using EmulatedLps36 = ZalmeMex.Features.Emulation.Nodes.EmulatedLps36;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Emulation.System
{
    public class EmulatedSystemRemotePowerFeedingLpsAlnotra : EmulatedSystem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmulatedSystemRemotePowerFeedingLpsAlnotra(CompasGlobals compasMonitoringGlobals) : base(compasMonitoringGlobals)
        {
            new EmulatedMcuRpfs(CompasMonitoringGlobals, 0x65);
            new EmulatedLps36(CompasMonitoringGlobals, 1, 0);
            new EmulatedLps36(CompasMonitoringGlobals, 2, 0);
            new EmulatedLps36(CompasMonitoringGlobals, 3, 0);
        }

        /// <summary>
        /// This stays false until the relations are written, so each refresh retries until the
        /// model is ready; after that, refreshes return at once.
        /// </summary>
        private bool _initok;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshEmulation()
        {
            if (_initok)
            {
                return;
            }

            if (CompasMonitoringGlobals.Site.EnergySystem1 != null)
            {
                if (CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem != null)
                {
                    RemotePowerFeedingSystem system =
                        CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem;

                    // Only entry 1 is awaited; the readiness of other positions is not checked.
                    if (!system.DicoUpConverterSystem.ContainsKey(1))
                    {
                        return;
                    }
                    if (system.DicoUpConverterSystem[1].ProxyLps36 == null)
                    {
                        return;
                    }

                    CentralInitAndCreateRelations(1);
                    _initok = true;
                }
            }
        }

        /// <summary>
        /// Calls RefreshSlow, then writes the same list "1,2,3,4" into indexes 0, 1 and 2 of
        /// up-converter 1's relation table. This assumes entry 1 and its proxy exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CentralInitAndCreateRelations(uint startSite)
        {
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.RefreshSlow();

            string s = "1,2,3,4";

            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[1]
                .ProxyLps36.RackSiteRelationSetString(0, s);
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[1]
                .ProxyLps36.RackSiteRelationSetString(1, s);
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[1]
                .ProxyLps36.RackSiteRelationSetString(2, s);
        }
    }
}
