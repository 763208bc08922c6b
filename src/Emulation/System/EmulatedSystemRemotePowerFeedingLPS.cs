/*
 * Emulates a remote power feeding installation of Lps36 nodes spread over racks, plus optional
 * Adio7 nodes, and writes rack-to-site relations into the monitoring model once that model is
 * ready. The constructor only creates the nodes. RefreshEmulation does nothing until
 * EnergySystem1, its RemotePowerFeedingSystem and a ProxyLps36 exist for every rack from 1 to
 * NbreOfRack. It then calls CentralInitAndCreateRelations once per rack, sets each Adio7 GPI and
 * latches _initok, so later calls return at once. Until that point, every refresh retries the
 * checks.
 */
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Features.Emulation.Nodes;
using EmulatedLps36 = ZalmeMex.Features.Emulation.Nodes.EmulatedLps36;
using ZalmeMex.Monitoring;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Emulation.System
{
    public class EmulatedSystemRemotePowerFeedingLPS : EmulatedSystem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmulatedSystemRemotePowerFeedingLPS(CompasGlobals compasMonitoringGlobals, uint nbrOfRack, uint numOfAdio7, uint firstCanNodeId) : base(compasMonitoringGlobals)
        {
            // This default is replaced two lines later: NbreOfRack ends as nbrOfRack capped at 9,
            // so 0 stays 0 and 12 becomes 9.
            NbreOfRack = 1;

            // Liste de Lps36
            _lpss = new List<EmulatedLps36>();
            _adio7S = new List<EmulatedAdio7>();

            NbreOfRack = Math.Min(9u, nbrOfRack);

            // The bound uses the uncapped nbrOfRack, with nine positions per rack. With one rack,
            // positions 1 to 9 minus 5 and 7 leave seven nodes. With two racks, 10, 14 and 15 are
            // also skipped, giving 13 nodes.
            for (uint i = 1; i <= nbrOfRack*9; i++)
            {
                // On prend pas les positions 5ieme et 7ieme si possible rack standard
                if (i % 5 != 0 && i % 7 != 0)
                {
                    _lpss.Add(new EmulatedLps36(compasMonitoringGlobals, i, firstCanNodeId));
                }
            }

            for (uint i = 0; i < numOfAdio7; i++)
            {
                // Adio7 ids are assigned in order as 111, 112, and so on.
                _adio7S.Add(new EmulatedAdio7(compasMonitoringGlobals, 111 + i));
            }
            if (numOfAdio7 > 0)
            {
                // The definition string is fixed and names only ids 111 and 112, whatever
                // numOfAdio7 is.
                CompasMonitoringGlobals.Site.ProxyS.EcNodeDefinition.Set("es1_rpfs1_sa1(111);es1_rpfs1_sa2(112)");
            }
        }

        public uint NbreOfRack;
        private readonly List<EmulatedLps36> _lpss;
        private readonly List<EmulatedAdio7> _adio7S;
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
                    var system =
                        CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem;

                    // Any rack missing from DicoUpConverterSystem or lacking a proxy aborts the
                    // whole pass with nothing written, so relations are only created once all
                    // racks are ready together. When NbreOfRack is 0, both loops are skipped and
                    // init completes as soon as the system exists.
                    for (uint i = 1; i <= NbreOfRack; i++)
                    {
                        if (!system.DicoUpConverterSystem.ContainsKey(i))
                        {
                            return;
                        }
                        if (system.DicoUpConverterSystem[i].ProxyLps36 == null)
                        {
                            return;
                        }
                    }

                    for (uint k = 0; k < NbreOfRack; k++)
                    {
                        // The rack id and its first site are the same number, so rack 2 starts its
                        // relations at site 2.
                        CentralInitAndCreateRelations(1 + k, 1 + k);
                    }

                    foreach (var adio in _adio7S)
                    {
                        adio.MyNode.OdGpi.EmulValue(0x123456);
                    }

                    _initok = true;
                }
            }
        }

        /// <summary>
        /// Calls RefreshSlow, then writes a fixed pattern into the RackSiteRelation table of rack
        /// id, with every value offset from startSite. This assumes the proxy for id exists, which
        /// RefreshEmulation checks first. First index 3 gets four consecutive sites, and 0 and 2
        /// get startSite everywhere. Index 4 gets startSite + 1, index 5 gets startSite + 2, and 8
        /// is set through a string. Indexes 1, 6 and 7 are not written. With startSite 2, index 3
        /// becomes 2, 3, 4, 5, and index 8 gets "5,5,5,5".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CentralInitAndCreateRelations(uint id, uint startSite)
        {
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.RefreshSlow();

            //Attention les positions sont à l'envers des numeros (position 3=>0
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[3, 0] = startSite;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[3, 1] = startSite + 1;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[3, 2] = startSite + 2;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[3, 3] = startSite + 3;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[0, 0] = startSite;

            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[0, 1] = startSite;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[0, 2] = startSite;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[0, 3] = startSite;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[2, 0] = startSite;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[2, 1] = startSite;

            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[2, 2] = startSite;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[2, 3] = startSite;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[4, 0] = startSite + 1;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[4, 1] = startSite + 1;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[4, 2] = startSite + 1;

            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[4, 3] = startSite + 1;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[5, 0] = startSite + 2;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[5, 1] = startSite + 2;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[5, 2] = startSite + 2;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelation[5, 3] = startSite + 2;

            // Index 8 is set from four comma-separated copies of startSite + 3 rather than cell by
            // cell.
            var s = (startSite + 3).ToString();
            var sb = s + "," + s + "," + s + "," + s;
            CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.DicoUpConverterSystem[id].ProxyLps36.RackSiteRelationSetString(8, sb);
        }
    }
}
