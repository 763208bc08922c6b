/*
 * Sets up an emulated remote power feeding system. The constructor creates one EmulatedCentral per
 * requested central, numbered downward from 100. RefreshEmulation is polled and does nothing until
 * the site's energy system, its remote power feeding system and up-converter entries 1 to the
 * central count, each with a ProxyIxdefen, are present. It then calls
 * CentralInitAndCreateRelations for each central and sets _initok, so the configuration runs only
 * once. The shelf type chosen at construction decides whether fixed slot strings or rack-to-site
 * relations are written.
 */
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Emulation.Common;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Features.Emulation.Xcp;
using ZalmeMex.Features.Emulation.Xcp.TelecomPowerSystem;
using Datalib.UnitsFormula;
using ZalmeMex.Equipments;
using ZalmeMex.Devices.CanOpen.Landatra.Remote;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedSystemRemotePowerFeeding : EmulatedSystem
    {
        #region Identification

        /// <summary>
        /// Number of centrals created by the constructor, and of up-converter entries, keyed 1 to
        /// this value, that RefreshEmulation waits for and configures.
        /// </summary>
        readonly uint _nbrOfCem03;
        /// <summary>
        /// Shelf type passed to each EmulatedCentral and written to the system proxy. Cp053 selects
        /// the fixed slot-string configuration, and any other value selects the rack-to-site
        /// relations.
        /// </summary>
        readonly ProxyRemotePowerFeedingSystemLandatra.UpConvShelfType _shelfType;
        readonly OtherParam _otherParam;

        /// <summary>
        /// Selects how the first site number of each central is spaced in RefreshEmulation.
        /// </summary>
        public enum OtherParam
        {
            None,
            /// <summary>
            /// Gives each central a block of four consecutive sites (1, 5, 9, ...) instead of the
            /// default step of ten (10, 20, 30, ...).
            /// </summary>
            TwentyRack80Remote
        }

        #endregion Identification

        #region SimulatorOrEmulatorFunctions
        /// <summary>
        /// Constructor.
        /// </summary>
        public EmulatedSystemRemotePowerFeeding(CompasGlobals compasGlobals, uint nbrOfCem03, ProxyRemotePowerFeedingSystemLandatra.UpConvShelfType shelfType, OtherParam otherParam) : base(compasGlobals)
        {
            _otherParam = otherParam;
            _shelfType = shelfType;
            _nbrOfCem03 = nbrOfCem03;


            // Preparation of the 100 down to 1 central
            for (uint i = 0; i < _nbrOfCem03; i++)
            {
                // With a count of 3 this creates centrals 100, 99 and 98. The instances are not
                // kept by this class.
                new EmulatedCentral(CompasGlobals, 100 - i, _shelfType, _otherParam);
            }
        }

        /// <summary>
        /// Set once every central has been configured; after that RefreshEmulation returns at once.
        /// </summary>
        bool _initok;

        public override void RefreshEmulation()
        {
            if (_initok) return;

            // If site is still empty we stop the init.
            if (CompasGlobals.Site.EnergySystem1 == null) return;
            if (CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1 == null) return;

            // Fill a quick local var to get Central instance.
            RemotePowerFeedingSystem rpfs = CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1;

            // we verify that all Central are instanced and ready in the simulator. Else we stop the init.
            for (uint i = 1; i <= _nbrOfCem03; i++)
            {
                // Every central from 1 to _nbrOfCem03 must exist and have its ProxyIxdefen before any
                // relation is written. A single missing one delays the whole init to a later
                // refresh, so no central is ever half configured.
                if (!rpfs.DicoUpConverterSystem.ContainsKey(i)) return;
                if (rpfs.DicoUpConverterSystem[i].ProxyIxdefen == null) return;
            }
            
            //We define the relation for all the central.
            for (uint i = 0; i < _nbrOfCem03; i++)
            {
                // For the second central (i = 1) the first site is 5 with TwentyRack80Remote and
                // 20 otherwise.
                if(_otherParam == OtherParam.TwentyRack80Remote)
                {
                    CentralInitAndCreateRelations(1 + i, 1 + 4 * i);
                }
                else
                {
                    CentralInitAndCreateRelations(1 + i, 10 + 10 * i);
                }
            }

            // With a central count of zero both loops are skipped, so the flag is set as soon as
            // the remote power feeding system exists.
            _initok = true;
        }



        /// <summary>
        /// Configures up-converter id. It expects the site chain and
        /// DicoUpConverterSystem[id].ProxyIxdefen to exist, as RefreshEmulation checks first;
        /// otherwise a null dereference or KeyNotFoundException follows. startSite is used only for
        /// shelves other than Cp053.
        /// </summary>
        public void CentralInitAndCreateRelations(uint id, uint startSite)
        {
            // The refresh and the shelf type write act on the whole system and are repeated for
            // every central configured. The cast throws InvalidCastException if the proxy is of
            // another type.
            CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.RefreshSlow();

            ((ProxyRemotePowerFeedingSystemLandatra)CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.Proxy).ShelfType.Value = _shelfType;

            // Cp053 shelves receive the same fixed strings in slots 1 to 9 for every central,
            // whatever startSite is.
            if (_shelfType == ProxyRemotePowerFeedingSystemLandatra.UpConvShelfType.Cp053)
            {
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.EcSlotX[1].Set("COMPAS");//not used normaly
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.EcSlotX[2].Set("1,1,1,1");//not used normaly
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.EcSlotX[3].Set("1,1,1,1");//not used normaly
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.EcSlotX[4].Set("1,2,3,0");
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.EcSlotX[5].Set("2,2,2,2");
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.EcSlotX[6].Set("2,2,2,2");
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.EcSlotX[7].Set("0,0,0,0");//empty module
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.EcSlotX[8].Set("3,3,3,3");
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.EcSlotX[9].Set("3,3,3,3");
            }
            else
            {
                // Row 3 maps its four columns to four consecutive sites; with startSite 10 they
                // are 10, 11, 12 and 13.
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[3, 0] = startSite;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[3, 1] = startSite + 1;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[3, 2] = startSite + 2;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[3, 3] = startSite + 3;

                // Rows 2, 4 and 5 each map all four columns to a single site: startSite, startSite
                // + 1 and startSite + 2, which is 10, 11 and 12 in the example.
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[2, 0] = startSite;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[2, 1] = startSite;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[2, 2] = startSite;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[2, 3] = startSite;

                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[4, 0] = startSite + 1;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[4, 1] = startSite + 1;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[4, 2] = startSite + 1;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[4, 3] = startSite + 1;

                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[5, 0] = startSite + 2;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[5, 1] = startSite + 2;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[5, 2] = startSite + 2;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelation[5, 3] = startSite + 2;

                // Row 9 is set through its string form, four comma-separated copies of startSite +
                // 3, giving "13,13,13,13" for startSite 10.
                string s1, s;
                s1 = (startSite + 3).ToString();
                s = s1 + "," + s1 + "," + s1 + "," + s1;
                CompasGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoUpConverterSystem[id].ProxyIxdefen.RackSiteRelationSetString(9, s);
            }
        }
        #endregion SimulatorOrEmulatorFunctions
    }
}
