/*
 * Wraps a remote power feeding system built from LPS up-converter systems, and merges what each
 * up-converter's LPS proxy reports into system-wide views. RefreshSlow is the periodic driver. It
 * first rebuilds the counted site dictionaries and failure totals from every up-converter. It then
 * calls RefreshRemoteSitesDico to find every site named in a rack slot, creating missing sites and
 * clearing Present on the ones no longer seen. Finally it sums power lines and input power per
 * remote site and refreshes digital input bindings. Linking a CANopen node finds or creates the
 * up-converter for its shelf and passes the node to that up-converter's proxy.
 */
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.EquipmentBase;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;


using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Devices.CanOpen.Landatra.Remote;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Devices.CanOpen.Telletia
{
    /// <summary>
    /// A wrapper to an "RemotePowerFeedingSystem" equipment.
    /// </summary>
    public class ProxyRemotePowerFeedingSystemLps : ProxyEquipment
    {
        /// <summary>
        /// List of LPS 0x35 slot with power and downconverter connected
        /// </summary>
        public Dictionary<uint, int> ListOfMonitoredSites;

        /// <summary>
        /// Maps a site id to the number of up-converters that report it as powered, rebuilt on each
        /// RefreshSlow.
        /// </summary>
        public Dictionary<uint, int> ListOfPoweredSiteId;        
        /// <summary>
        /// Maps a site id to the number of rack slots, across all up-converters, whose
        /// RackSiteRelation entry names it.
        /// </summary>
        public Dictionary<uint, int> ListOfAllSites;
        /// <summary>
        /// Maps a site id to the number of up-converters that list it as powered with a possible
        /// feed problem.
        /// </summary>
        public Dictionary<uint, int> ListOfPoweredSiteIdWithPossibleFeedProblem;
        /// <summary>
        /// Sum over all up-converters of their own failure counts, replaced as a whole at the end
        /// of RefreshSlow.
        /// </summary>
        public uint NumberOfUpConverterFailure;
        public uint NumberOfSlotWithFailure;

        public override string DefaultSchematicViewHtml()
        {
            // IsAlnotra becomes true only in LinkWithMcuRpfs, so the 3-slot rack view is chosen
            // once an MCU node has been linked.
            if (IsAlnotra)
                return "view_remote_power_feeding_system_lps36_rack_3_slots.html";
            else return "view_remote_power_feeding_system_lps36.html";
        }

        readonly RemotePowerFeedingSystem _remotePowerFeeding;

        public GlobalConfigLps GlConfigLps;
        /// <summary>
        /// The constructor is private, so instances come only from
        /// BindWithRemotePowerFeedingSystem.
        /// </summary>
        private ProxyRemotePowerFeedingSystemLps(RemotePowerFeedingSystem rem)
            : base(rem)
        {
            ListOfMonitoredSites = new Dictionary<uint, int>();
            ListOfPoweredSiteId = new Dictionary<uint, int>();
            ListOfAllSites = new Dictionary<uint, int>();
            ListOfPoweredSiteIdWithPossibleFeedProblem = new Dictionary<uint, int>();
            _remotePowerFeeding = rem;

            // GlConfigLps must exist before InitTableConfig runs, because that method reads its
            // fields; keep this line ahead of InitTableAll.
            GlConfigLps = new GlobalConfigLps(BindedEqu);

            BindedEqu.InitTableAll();
        }

        /// <summary>
        /// shall instantiate and Proxy and do the binding
        /// </summary>
        /// <param name="rpfs"></param>
        /// <returns></returns>
        public static ProxyRemotePowerFeedingSystemLps BindWithRemotePowerFeedingSystem(RemotePowerFeedingSystem rpfs)
        {
            ProxyRemotePowerFeedingSystemLps p = new ProxyRemotePowerFeedingSystemLps(rpfs);

            return p;
        }
        public void RefreshRemoteSitesDico()
        {
            // Counts are zeroed, not cleared, before counting; keys still at zero after the scan
            // are removed below.
            ProxyUpConverterSystemLandatra.ResetDicoValues(ref ListOfAllSites);
            
            foreach (UpConverterSystem uc in _remotePowerFeeding.DicoUpConverterSystem.Values)
            {
                if (uc.ProxyLps36 != null)
                {
                    for (int r=0;r<9;r++)
                    {
                        for (int s = 0; s < 4; s++)
                        {
                            // Each up-converter proxy offers a 9 by 4 grid, so up to 36 slots are
                            // checked, and a zero entry means no site is assigned to that slot.
                            uint siteId = uc.ProxyLps36.RackSiteRelation[r,s];

                            if (siteId != 0)
                            {
                                if (ListOfAllSites.ContainsKey(siteId) == false)
                                {
                                    // A site is counted once per slot. For example, a site named
                                    // in two slots of one up-converter and one slot of another
                                    // ends with a count of 3.
                                    ListOfAllSites.Add(siteId, 1);

                                    // A site id seen for the first time in this scan but unknown
                                    // to the system gets a RemoteSite created and bound to its
                                    // proxy.
                                    if (_remotePowerFeeding.DicoRemoteSite.ContainsKey(siteId) == false)
                                    {
                                        RemoteSite site = RemoteSite.CreateOrGetFromDeviceInventory(this.CompasGlobals, _remotePowerFeeding, siteId, 0);
                                        ProxyRemoteSite.BindeWithRemoteSite(site);
                                    }
                                }
                                else
                                {
                                    ListOfAllSites[siteId] = ListOfAllSites[siteId] + 1;
                                }
                            }
                        }
                    }
                }
            }
            ProxyUpConverterSystemLandatra.CleanDicoIfZero(ref ListOfAllSites);

            // Sites dropped from ListOfAllSites are marked absent. Nothing in this method sets
            // Present back to true.
            foreach (uint siteId in _remotePowerFeeding.DicoRemoteSite.Keys)
            {
                if (ListOfAllSites.ContainsKey(siteId) == false)
                {
                    _remotePowerFeeding.DicoRemoteSite[siteId].Present = false;
                }
            }
        }

        public override void InitTableDescription()
        {
            TableDescription.Clear();
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2, "LPS");
        }
        public override void InitTableAlarm()
        {
        }

        public override void InitTableData()
        {
        }

        public override void InitTableConfig()
        {
            ElementConfig adr;

            // Config registers 0x0A to 0x0D carry the four input voltage thresholds in volts, and
            // 0x15 carries the low current threshold in milliamperes. Each is tied to the matching
            // GlConfigLps entry.
            adr = new ElementConfig(BindedEqu, 0x0A, CStrRemote.VinHighShutdown, CStrGeneric.DCInput, null, Unit.Volt, GlConfigLps.VinHighShutdown, "");
            adr = new ElementConfig(BindedEqu, 0x0b, CStrRemote.VinHighRestart, CStrGeneric.DCInput, null, Unit.Volt, GlConfigLps.VinHighRestart, "");
            adr = new ElementConfig(BindedEqu, 0x0c, CStrRemote.VinLowShutdown, CStrGeneric.DCInput, null, Unit.Volt, GlConfigLps.VinLowShutdown, "");
            adr = new ElementConfig(BindedEqu, 0x0d, CStrRemote.VinLowRestart, CStrGeneric.DCInput, null, Unit.Volt, GlConfigLps.VinLowRestart, "");
            adr = new ElementConfig(BindedEqu, 0x15, CStrRemote.LowCurrentThreshold, CStrGeneric.General, null, Unit.MilliAmpere, GlConfigLps.LowCurrentThreshold, "");

            BindedEqu.AddStandardEquipmentConfig();
        }

        public override void InitTableControl()
        {
        }

        public class GlobalConfigLps
        {
            /// <summary>
            /// Each voltage entry has a default and a range of 30 to 90 and is shown with two
            /// decimals. The defaults give a 3 V gap on both sides: shutdown at 65 and restart at
            /// 62 on the high side, shutdown at 37 and restart at 40 on the low side.
            /// </summary>
            public GlobalConfigLps(Equipment bindedEqu)
            {
                VinHighShutdown = new EntFloatKCf(bindedEqu, "VinHighShutdown", 65, 30, 90, "F2");
                VinHighRestart = new EntFloatKCf(bindedEqu, "VinHighRestart", 62, 30, 90, "F2");
                VinLowShutdown = new EntFloatKCf(bindedEqu, "VinLowShutdown", 37, 30, 90, "F2");
                VinLowRestart = new EntFloatKCf(bindedEqu, "VinLowRestart", 40, 30, 90, "F2");
                // The low current threshold defaults to 0 and is limited to 0 to 2000.
                LowCurrentThreshold = new EntUintCfK(bindedEqu, "LowCurrentThreshold", 0, 0, 2000);
            }
            public EntFloatKCf VinHighShutdown;
            public EntFloatKCf VinHighRestart;
            public EntFloatKCf VinLowShutdown;
            public EntFloatKCf VinLowRestart;
            public EntUintCfK LowCurrentThreshold;

        }

        public bool LinkWithNodeLps(NodeLps36 node)
        {
            // The node needs both a valid shelf id and a valid slot id before it is linked. Only
            // the shelf id is used here; the slot is left to the up-converter proxy.
            if (node.OdShelfId.Valid == false)
                return false;
            if (node.OdSlotId.Valid == false)
                return false;

            uint shelfId = node.OdShelfId.Value;
            // The node's link to this equipment is set before the up-converter proxy is asked to
            // link, so it stays set even when that call returns false.
            node.EquipmentSimpleLink = this.BindedEqu as IEquipmentSimpleLink;

            UpConverterSystem uc = UpConverterSystem.CreateOrGetFromDeviceInventory(this.CompasGlobals, _remotePowerFeeding, shelfId, 0);
            if (uc.ProxyLps36.LinkWithNodeLps(node) == true)
                return true;

            return false;

        }


        public bool IsAlnotra=false;
        public bool LinkWithMcuRpfs(ZalmeMex.Devices.CanOpen.Landatra.Remote.NodeMcuRpfs node)
        {
            // Any MCU link switches DefaultSchematicViewHtml to the 3-slot rack view for the rest
            // of this object's life.
            IsAlnotra=true;

            // The shelf is found by subtracting 100 from the node id, so node 103 maps to shelf 3.
            uint shelfId = node.MyNodeId-100;
            node.EquipmentSimpleLink = this.BindedEqu as IEquipmentSimpleLink;

            UpConverterSystem uc = UpConverterSystem.CreateOrGetFromDeviceInventory(this.CompasGlobals, _remotePowerFeeding, shelfId, 0);
            if (uc.ProxyLps36.LinkWithMcuRpfs(node) == true)
                return true;

            return false;

        }


    


        int _tickLastFullRefresh=0;
        public override void RefreshSlow()
        {
            if (_tickLastFullRefresh != 0)
            {
                foreach (UpConverterSystem aCur in _remotePowerFeeding.DicoUpConverterSystem.Values)
                {
                    if (aCur.ProxyLps36 != null)
                    {
                        if (((int)(aCur.ProxyLps36.TickLastFullRefresh - _tickLastFullRefresh)) >= 0)
                            break;
                    }
                }
            }
            // Records when this refresh started. The aggregation below always runs in full.
            _tickLastFullRefresh = TimeMgr.CachedTickCount;

            // Failure totals are built in locals and assigned only after the loop, so the public
            // fields never hold a partial sum.
            uint currentNbOfFailure = 0;
            uint currentNbOfSlotWithFailure = 0;

            ProxyUpConverterSystemLandatra.ResetDicoValues(ref ListOfPoweredSiteId);
            ProxyUpConverterSystemLandatra.ResetDicoValues(ref ListOfMonitoredSites);
            ProxyUpConverterSystemLandatra.ResetDicoValues(ref ListOfPoweredSiteIdWithPossibleFeedProblem);

            foreach (UpConverterSystem uc in _remotePowerFeeding.DicoUpConverterSystem.Values)
            {
                if (uc.ProxyLps36 == null) continue;
                foreach (uint siteId in uc.ProxyLps36.ListOfPoweredSiteId.Keys)
                {
                    if (ListOfPoweredSiteId.ContainsKey(siteId) == false)
                    {
                        // In each merged dictionary, a site's count is the number of up-converters
                        // that list it in their matching dictionary.
                        ListOfPoweredSiteId.Add(siteId, 1);
                    }
                    else
                    {
                        ListOfPoweredSiteId[siteId] = ListOfPoweredSiteId[siteId] + 1;
                    }
                }

                foreach (uint siteId in uc.ProxyLps36.ListOfMonitoredSiteId.Keys)
                {
                    if (ListOfMonitoredSites.ContainsKey(siteId) == false)
                    {
                        ListOfMonitoredSites.Add(siteId, 1);
                    }
                    else
                    {
                        ListOfMonitoredSites[siteId] = ListOfMonitoredSites[siteId] + 1;
                    }
                }

                foreach (uint siteId in uc.ProxyLps36.ListOfPoweredSiteIdWithPossibleFeedProblem.Keys)
                {                    
                    if (ListOfPoweredSiteIdWithPossibleFeedProblem.ContainsKey(siteId) == false)
                    {
                        ListOfPoweredSiteIdWithPossibleFeedProblem.Add(siteId, 1);
                    }
                    else
                    {
                        ListOfPoweredSiteIdWithPossibleFeedProblem[siteId] = ListOfPoweredSiteIdWithPossibleFeedProblem[siteId] + 1;
                    }
                }

                currentNbOfFailure += uc.ProxyLps36.NumberOfUpConverterFailure;
                currentNbOfSlotWithFailure += uc.ProxyLps36.NumberOfSlotWithFailure;
                
            }

            ProxyUpConverterSystemLandatra.CleanDicoIfZero(ref ListOfPoweredSiteId);
            ProxyUpConverterSystemLandatra.CleanDicoIfZero(ref ListOfMonitoredSites);
            ProxyUpConverterSystemLandatra.CleanDicoIfZero(ref ListOfPoweredSiteIdWithPossibleFeedProblem);

            NumberOfUpConverterFailure = currentNbOfFailure;
            NumberOfSlotWithFailure = currentNbOfSlotWithFailure;

            // Sites are rebuilt here, after the aggregates, so the per-site loop below also covers
            // sites created by this call.
            RefreshRemoteSitesDico();

            foreach (RemoteSite site in this._remotePowerFeeding.DicoRemoteSite.Values)
            {
                uint powerLine = 0;
                float inputPower = 0;
                
                // Each site's lines and power are summed over every up-converter. For example, 2
                // lines at 10.5 on one and 1 line at 4 on another give 3 lines and 14.5. The cost
                // grows with sites times up-converters.
                foreach (UpConverterSystem uc in this._remotePowerFeeding.DicoUpConverterSystem.Values)
                {
                    if (uc.ProxyLps36 == null) continue;
                    ProxyUpConverterSystemLps36.RemInfo rInfo=uc.ProxyLps36.GetNumberOfPowerLineConnectedToSiteId(site.Id);
                    powerLine += rInfo.NumberOfLine;
                    inputPower += rInfo.Power;
                }
                site.ProxyRs.NumberOfConfiguredPowerLine.Value = powerLine;
                site.ProxyRs.InputPower.Value = inputPower;
            }

            // Digital input bindings are refreshed last, after site power data and the Present
            // flags have been updated.
            _remotePowerFeeding.RefreshDigitalInputsBindingsForLps();
        }
    }
}
