/*
 * Maps a remote DC power-feeding system onto an Almedex V2 CAN node. It keeps MaxSmartIsolator
 * remote-site configurations, each with a node-output equipment count and a trunk string naming
 * the sites wired to its two trunk outputs, and turns them into remote-site equipment and
 * LinkableAlmedexV2 links. Config changes flow from the entries' callbacks through
 * OnConfigMaxRemSiteChange and OnConfigRemSiteChange, which create or remove remote sites and
 * recompute each site's physical id, but only after LinkWithNodeAlmedex has attached a node and
 * sized LinkableFoscs. RefreshSlow then matches node entries to sites by physical id, updates
 * presence and refreshes per-branch counts. UpdateStateDpu switches the root's second output with
 * the controller state. AutoConfigure rebuilds the configuration from the physical ids the node
 * has seen, treating them as a binary tree where id p has children 2p and 2p+1.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.ElementControl;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Platform;





namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyRemoteDcSystemAlmedexV2 : ProxyEquipment
    {
        /// <summary>
        /// Set only by LinkWithNodeAlmedex; while it is null, OnConfigRemSiteChange does nothing
        /// and AutoConfigure returns CommandCanceled, so configuration edits made earlier only take
        /// effect at link time.
        /// </summary>
        NodeRpfsAlmedexV2 _nodeAlmedex = null;

        RemoteDcSystem _remoteDcSystem;



        /// <summary>
        /// Sizes the site-configuration array in the constructor, so changing it affects only
        /// proxies built afterwards; index 0 is the root and the rest are remote sites.
        /// </summary>
        public static uint MaxSmartIsolator = 15;

        /// <summary>
        /// Indexed by site id, with 0 for the root; each entry's Id equals its index, which
        /// RefreshCounts and GetRootTrunkChilds rely on to find the matching LinkableFoscs slot.
        /// </summary>
        RemoteSiteConfigV2[] _remoteSiteConfigsV2;

        /// <summary>
        /// Number of configured remote sites, which also bounds the site ids accepted in trunk
        /// strings; changing it runs OnConfigMaxRemSiteChange.
        /// </summary>
        public EntUintCfWithOnChange EntNumberOfRemoteSite;

        public DelOnChange OnActionOrConfigChangeDelegate = null; // Called each time a change on configuration or behavior is made

        public NodeRpfsAlmedexV2 NodeAlmedex { get { return _nodeAlmedex; } }


        /// <summary>
        /// Forwards to the external delegate only once construction has finished, so default values
        /// and emulation setup applied in the constructor are not reported as changes.
        /// </summary>
        public void OnActionOrConfigChange()
        {
            if (OnActionOrConfigChangeDelegate != null && _initDone == true)
                OnActionOrConfigChangeDelegate();
        }

        bool _initDone = false;

        public partial class RemoteSiteConfigV2
        {
            /// <summary>
            /// Holds a string such as "3,U" naming the site indexes on the two trunk outputs;
            /// ValidateConfigString vets each new value and fills TrunkConnections from it.
            /// </summary>
            public EntStringCfWithTriggerAndValidation TrunkConfig;
            public EntUintCfWithOnChange NodeConfig;

            ProxyRemoteDcSystemAlmedexV2 _proxy;

            /// <summary>
            /// Stays 0 until the recursive calculation places the site in the tree; RefreshSlow
            /// uses it as the key into the node's entries, and RefreshCounts treats values above 1
            /// as non-root sites.
            /// </summary>
            public UInt32 CalculatedPhysicalId = 0;

            /// <summary>
            /// Index of this config in the proxy's array and of its slot in LinkableFoscs.
            /// </summary>
            public UInt32 Id;

            /// <summary>
            /// Entries are site indexes in the proxy's array, not physical ids; GetRootTrunk0Or1
            /// uses them directly to index LinkableFoscs.
            /// </summary>
            public UInt32[] TrunkConnections; // position 0 : first child, position 1: second child. 0 : not connected

            /// <summary>
            /// Has a private setter; RefreshCounts and GetRootTrunkChilds use it to split sites
            /// between the two root trunk outputs.
            /// </summary>
            public Boolean IsOnSecondaryRootBranch { get; private set; }

            


            /// <summary>
            /// Creates a site with no trunk connections. A NodeConfig change goes straight to the
            /// proxy's external notification, while a trunk change recomputes the site tree through
            /// OnChangeTrunk. The 0, 0, 2 arguments match the maximum of 2 stated in its UI help
            /// text.
            /// </summary>
            public RemoteSiteConfigV2(ProxyRemoteDcSystemAlmedexV2 proxy, UInt32 id)
            {
                TrunkConnections = new UInt32[2];
                _proxy = proxy;
                Id = id;
                NodeConfig = new EntUintCfWithOnChange(0, 0, 2, _proxy.OnActionOrConfigChange);
                TrunkConfig = new EntStringCfWithTriggerAndValidation("U,U", OnChangeTrunk, ValidateConfigString);
            }

            /// <summary>
            /// Any accepted trunk edit re-runs the proxy's site creation and physical-id
            /// calculation.
            /// </summary>
            public void OnChangeTrunk()
            {
                _proxy.OnConfigRemSiteChange();
            }


            /// <summary>
            /// Accepts "U,U", or two comma-separated fields that are each "U" or a number parsed
            /// with bounds 1 and the current site count. Both fields go into a scratch array first,
            /// so a bad second field leaves TrunkConnections unchanged. Example: "2,U" gives [2,0].
            /// </summary>
            SomeEnum.SetValueCode ValidateConfigString(string val)
            {
                // Matched before splitting, so the all-unconnected case clears both slots
                // directly.
                if (val == "U,U")
                {
                    TrunkConnections[0] = 0;
                    TrunkConnections[1] = 0;
                    return SomeEnum.SetValueCode.Ok;
                }

                // Any other field count, such as "1" or "1,2,3", is rejected.
                string[] elements = val.Split(',');

                if (elements.Length != 2)
                    return SomeEnum.SetValueCode.BadArgument;

                UInt32[] trunkConnections = new UInt32[2];

                for (UInt32 i = 0; i < 2; i++)
                {
                    // A "U" field leaves its slot at 0, meaning not connected.
                    if (elements[i] != "U")
                    {
                        UInt32 tmpVal = 0;
                        if (SomeFunctions.TryParseAndWriteUInt(elements[i], ref tmpVal, 1, _proxy.EntNumberOfRemoteSite.Value) == false)
                            return SomeEnum.SetValueCode.BadArgument;
                        else
                            trunkConnections[i] = tmpVal;
                    }
                }

                TrunkConnections[0] = trunkConnections[0]; // Double assignation, to trigger change only if valid
                TrunkConnections[1] = trunkConnections[1];

                return SomeEnum.SetValueCode.Ok;
            }
        }
        /// <summary>
        /// One link object per site index, sized in LinkWithNodeAlmedex. Slot 0 is the root, linked
        /// to the system equipment; other slots are filled as remote sites are created and set to
        /// null when they are removed.
        /// </summary>
        public LinkableAlmedexV2[] LinkableFoscs;

        /// <summary>
        /// Created at the end of LinkWithNodeAlmedex.
        /// </summary>
        public NodeRpfsAlmedexV2.LinkableFoscCalibration LinkableFoscCalibration;

        /// <summary>
        /// Returned by both description methods.
        /// </summary>
        public string SpokeName = "Spoke";

        /// <summary>
        /// Private; instances come from BindWithRemotePowerFeedingSystem. EntNumberOfRemoteSite is
        /// created before the site configs because trunk validation reads it, and the emulation
        /// setup needs the configs to exist.
        /// </summary>
        ProxyRemoteDcSystemAlmedexV2(RemoteDcSystem rem)
            : base(rem)
        {
            _remoteSiteConfigsV2 = new RemoteSiteConfigV2[MaxSmartIsolator];
            

            _remoteDcSystem = rem;
            _remoteDcSystem.AutoRemoveIfAbsent = false; // FIX, ne pas supprimer automatiquement de l'inventaire après la non détection de la connexion, Le almedex doit être supprimé manuellement dans l'inventaire

            
            // Starts at 0 sites; the 10 matches the 'Maximum 10' help text in InitTableConfig.
            EntNumberOfRemoteSite = new EntUintCfWithOnChange(0, 0, 10, OnConfigMaxRemSiteChange);

            for (UInt32 i = 0; i < _remoteSiteConfigsV2.Length; i++)
            {
                _remoteSiteConfigsV2[i] = new RemoteSiteConfigV2(this, i);
            }

            // In emulation, fixed topologies are applied at construction; any
            // OnConfigRemSiteChange call this triggers stops early because no node is linked yet.
            if (PlatformMgr.IsEmulationMode)
                AutoConfigureForEmulation();

            BindedEqu.InitTableAll();

            // Enables the external change delegate from here on.
            _initDone = true;
        }

        /// <summary>
        /// Builds demo topologies keyed on the equipment id. Id 2 gives a chain of 10 sites: root
        /// trunk "1,U", site 1 "2,U" and so on up to site 9 "10,U", with site 10 "U,U" and each
        /// non-root site having one node-output equipment. Id 3 gives root "1,2" and site 1 "3,U",
        /// while sites 2 and 3 have nothing on their trunks. In both cases the site count is set
        /// first so that trunk strings naming those sites pass validation.
        /// </summary>
        private void AutoConfigureForEmulation()
        {
            //Emulation
            if (BindedEqu.Id == 2) // Spokes
            {
                EntNumberOfRemoteSite.Value = 10 ;
                for (int i = 0; i < _remoteSiteConfigsV2.Length; i++)
                {
                    // Only indexes 0 to 10 are touched; higher configs keep their defaults.
                    if (i <= 10)
                    {
                        if (i != 0) _remoteSiteConfigsV2[i].NodeConfig.Value = 1;

                        if (i < 10) _remoteSiteConfigsV2[i].TrunkConfig.SetFromString((i + 1) + ",U");
                        else _remoteSiteConfigsV2[i].TrunkConfig.Value = "U,U";
                    }
                }
            }
            else
                if (BindedEqu.Id == 3) // MultiSite branch
                {
                    EntNumberOfRemoteSite.Value = 3;

                    for (int i = 0; i < _remoteSiteConfigsV2.Length; i++)
                    {
                        if (i == 0)
                        {
                            _remoteSiteConfigsV2[i].NodeConfig.Value = 0;// 2 equipements branchés,;
                            _remoteSiteConfigsV2[i].TrunkConfig.SetFromString("1,2");
                        }
                        else if (i == 1)
                        {
                            _remoteSiteConfigsV2[i].NodeConfig.Value = 1;
                            _remoteSiteConfigsV2[i].TrunkConfig.SetFromString("3,U");
                        }
                        else if (i == 2)
                        {
                            _remoteSiteConfigsV2[i].NodeConfig.Value = 1;
                            _remoteSiteConfigsV2[i].TrunkConfig.Value = "U,U";
                        }
                        else if (i == 3)
                        {
                            _remoteSiteConfigsV2[i].NodeConfig.Value = 2;
                            _remoteSiteConfigsV2[i].TrunkConfig.Value = "U,U";
                        }
                        else
                        {
                            _remoteSiteConfigsV2[i].NodeConfig.Value = 0;
                            _remoteSiteConfigsV2[i].TrunkConfig.Value = "U,U";
                        }
                    }
                }
        }

        // Spoke root
        public uint GetEmulatedPhyIdOkWithConfig(int id)
        {
            // Returns the physical id computed for the site at this index, or 0 if it is not
            // placed in the tree.
            return _remoteSiteConfigsV2[id].CalculatedPhysicalId;
        }

        /// <summary>
        /// Picks one of four fixed state codes from the config alone. Sites with any trunk
        /// connection get one code when NodeConfig is above 0 and another otherwise.
        /// Unconnected-trunk sites up to the site count get a code chosen by whether NodeConfig is
        /// 0, and sites beyond the count get 0. Example: in the id 3 layout, site 1 ("3,U",
        /// NodeConfig 1) takes the first branch and site 3 ("U,U", NodeConfig 2) the last.
        /// </summary>
        public uint GetEmulatedStateOkWithConfig(int id)
        {
            uint val = 0;

            if (_remoteSiteConfigsV2[id].TrunkConfig.Value != "U,U")
            {
                if (_remoteSiteConfigsV2[id].NodeConfig.Value > 0)
                    val = 0x180140;
                else
                    val = 0x100161;


            }
            else
                if (id <= EntNumberOfRemoteSite.Value)
                {
                    if (_remoteSiteConfigsV2[id].NodeConfig.Value == 0)
                        val = 0x101;
                    else
                        val = 0x80121;
                }

            return val;
        }


        public override string DescriptionReference()
        {
            return SpokeName;
        }

        public override string MyShortDescription()
        {
            return SpokeName;
        }

        /// <summary>
        /// Handler for the discovery control; the argument is ignored. It reads the physical ids
        /// the node has entries for, sorts them and uses each sorted position as the site index.
        /// Each site's trunk pair comes from the positions of ids 2p and 2p+1. Example: ids
        /// {1,2,3,4} give 3 sites, root "1,2", site 1 "3,U", and sites 2 and 3 "U,U".
        /// </summary>
        SomeEnum.SetValueCode AutoConfigure(string val)
        {
            // Notifies before the node check, so the delegate runs even when the command is
            // canceled.
            OnActionOrConfigChange();

            List<uint> phyIds = new List<uint>();

            if (_nodeAlmedex == null)
                return SomeEnum.SetValueCode.CommandCanceled;

            // Keys are copied under the dictionary's lock so the sorting and string building below
            // work on a snapshot.
            lock (NodeAlmedex.FoscOdEntriesByPhysicalId)
            {
                Dictionary<uint, NodeRpfsAlmedexV2.FoscOdEntries>.KeyCollection valNodes = NodeAlmedex.FoscOdEntriesByPhysicalId.Keys;
                foreach (uint node in valNodes)
                    phyIds.Add(node);
            }

            // Sorting puts id 1 first, where the root must be, and keeps parents before children
            // since 2p and 2p+1 exceed p.
            phyIds.Sort();

            string str = "";
            // The loop body always returns, so it runs once; first tracks whether a comma is
            // needed.
            for (bool first = true; ; )
            {
                foreach (uint nodeId in phyIds)
                {
                    if (!first)
                        str += ",";
                    else
                        first = false;

                    str += nodeId.ToString();
                }

                CompasGlobals.LogMgr.LogRd.Notice("Autoconfigure Remote Dc System " + BindedEqu.Id + " with Physical Ids: " + str);


                // Set before the trunk strings so that site indexes up to Count - 1 pass their
                // validation.
                EntNumberOfRemoteSite.SetFromString((phyIds.Count - 1).ToString());

                for (int i = 0; i < phyIds.Count; i++)
                {
                    if (i == 0 && phyIds[i] != 1) // Init node needed
                    {
                        return SomeEnum.SetValueCode.CommandError; // Probably it was connected on Otdr or not completly connected on Spoke init
                    }


                    uint idLeftTrunk = 0, idRightTrunk = 0;
                    // Positions of the children, with 2p in the first trunk slot and 2p+1 in the
                    // second; a missing child stays 0 and is written as U. Position 0 can't be a
                    // child since it holds id 1.
                    int rightTrunk = phyIds.IndexOf(phyIds[i] * 2);

                    if (rightTrunk != -1)
                    {
                        idRightTrunk = (uint)rightTrunk;
                    }

                    int leftTrunk = phyIds.IndexOf((phyIds[i] * 2) + 1);

                    if (leftTrunk != -1)
                    {
                        idLeftTrunk = (uint)leftTrunk;
                    }

                    string trunkStr = (idRightTrunk == 0 ? "U" : idRightTrunk.ToString()) + "," + (idLeftTrunk == 0 ? "U" : idLeftTrunk.ToString());

                    // Each accepted string triggers OnChangeTrunk, so site creation and physical
                    // ids are recomputed after every site.
                    _remoteSiteConfigsV2[i].TrunkConfig.SetFromString(trunkStr);

                    if (i > 0)
                    {
                        _remoteSiteConfigsV2[i].NodeConfig.Value = 1; // because spoke remote site always have 1 child
                    }
                }

                // Flags the new configuration for saving.
                CompasGlobals.ConfigurationMustBeSaved = true;

                return SomeEnum.SetValueCode.CommandExecuted;
            }
        }


        /// <summary>
        /// Brings remote-site equipment in line with the site count and recomputes physical ids.
        /// Sites 1 to count that don't exist are created, bound to a generic proxy and given a
        /// LinkableAlmedexV2 in their slot. Existing sites above the count are unlinked, their slot
        /// is cleared and the site is force-removed, unless it is already marked for removal.
        /// </summary>
        void OnConfigRemSiteChange()
        {
            if (_nodeAlmedex == null)
                return;

            OnActionOrConfigChange();


            // First create remote sites if needed
            for (Int32 i = 1; i < _remoteSiteConfigsV2.Length + 1; i++)
            {
                // The loop bound includes the array length because site ids start at 1; the count
                // check limits creation to 1 to count.
                if (EntNumberOfRemoteSite.Value >= i && _remoteDcSystem.DicoRemoteSite.ContainsKey((UInt32)i) == false)
                {
                    RemoteSite rs = RemoteSite.CreateOrGetFromDeviceInventory(CompasGlobals, _remoteDcSystem, (UInt32)i, 0);

                    ProxyRemoteSiteGeneric proxyRem = ProxyRemoteSiteGeneric.BindeWithRemoteSiteGeneric(rs);

                    proxyRem.AddRemSiteDescription();

                    LinkableAlmedexV2 lfid = new LinkableAlmedexV2(BindedEqu.CompasMonitoringGlobals, (UInt32)i, this, _remoteSiteConfigsV2[i]);
                    // LinkableFoscs is sized from the node's entry count in LinkWithNodeAlmedex, so
                    // that count must exceed every site index used here.
                    LinkableFoscs[i] = lfid;

                    lfid.InitAndGetCollection(null, 0).LinkWithEquipment(rs);
                }
                else
                    if (EntNumberOfRemoteSite.Value < i && _remoteDcSystem.DicoRemoteSite.ContainsKey((UInt32)i))
                    {
                        RemoteSite rs = _remoteDcSystem.DicoRemoteSite[(UInt32)i];

                        if (rs.MustBeRemoved == false)
                        {
                            LinkableFoscs[i].UnlinkWithEquipment(false);
                            LinkableFoscs[i] = null;
                            rs.ForceRemoval();// Can be ommited because user cannot manually add Remote site
                        }
                    }
            }

            // Second, recalculate Phyisical Ids
            for (int i = 0; i < _remoteSiteConfigsV2.Length; i++)
                _remoteSiteConfigsV2[i].CalculatedPhysicalId = 0;

            // Ids are cleared first so that sites no longer reachable from the root end at 0; the
            // recursion then starts at the root.
            _remoteSiteConfigsV2[0].RecursiveCalculateChildPhysicalIds(_remoteSiteConfigsV2, 0, false, 0, false);
        }

        /// <summary>
        /// Applies the site count to the UI and to the configs: the root and sites 1 to count stay
        /// editable, while higher ones are disabled and their trunk reset to U,U. Site creation and
        /// ids are then recomputed. The UI arrays are null until InitTableConfig, so before that
        /// only the configs change.
        /// </summary>
        void OnConfigMaxRemSiteChange()
        {
            // Disable/Enable Entries for unusable remote site
            for (int i = 0; i < _remoteSiteConfigsV2.Length; i++)
            {
                Boolean disable = i > EntNumberOfRemoteSite.Value;

                if (remoteSiteConfigTrunkString != null && remoteSiteConfigTrunkString[i] != null)
                    remoteSiteConfigTrunkString[i].Disabled = disable;

                if (disable == true)
                    if (_remoteSiteConfigsV2[i].TrunkConfig.ValueString != "U,U")
                        _remoteSiteConfigsV2[i].TrunkConfig.SetFromString("U,U");



                if (remoteSiteConfigNode != null && remoteSiteConfigNode[i] != null)
                    remoteSiteConfigNode[i].Disabled = disable;


            }


            OnConfigRemSiteChange();
        }

        /// <summary>
        /// Used when the system already has remote sites at link time. It gives each existing site
        /// a new LinkableAlmedexV2 in the slot matching its key and links it, before
        /// OnConfigRemSiteChange runs.
        /// </summary>
        private void ForceRebindRemoteSites()
        {
            foreach (KeyValuePair<uint, RemoteSite> kv in _remoteDcSystem.DicoRemoteSite)
            {
                LinkableAlmedexV2 lfid = new LinkableAlmedexV2(BindedEqu.CompasMonitoringGlobals, (UInt32)kv.Key, this, _remoteSiteConfigsV2[kv.Key]);
                LinkableFoscs[kv.Key] = lfid;


                lfid.InitAndGetCollection(null, 0).LinkWithEquipment(kv.Value);
            }

            return;
        }


        


        /// <summary>
        /// Last controller state seen by UpdateStateDpu or set by SetDetectedInitialState;
        /// RefreshSlow resets it to Unknown when the node is unavailable.
        /// </summary>
        public EStateDpu StateDpu
        {
            get { return _lastEState; }
        }

        /// <summary>
        /// Seeds the state without the output switching that UpdateStateDpu does on a transition.
        /// </summary>
        public void SetDetectedInitialState(EStateDpu stateDpu)
        {
            _lastEState = stateDpu;
        }

        /// <summary>
        /// Reacts to controller state and voltage-step reports. Moving from Disconnected or Unknown
        /// to Startup, Operating or Service turns the root's second output on; moving from those to
        /// Disconnected turns it off and clears the voltage counters. While Disconnected, an output
        /// still reported enabled is turned off on every call. A new voltage counter value is acted
        /// on only after the delay count reaches 5; discovery then restarts if the root reports an
        /// enumeration failure.
        /// </summary>
        public void UpdateStateDpu(EStateDpu eStateDpu, UInt32 voltageIncreaseCounter)
        {
            
            // Nothing runs before LinkWithNodeAlmedex has created the array, since slot 0 is used
            // below.
            if (LinkableFoscs == null || LinkableFoscs.Length < 1)
                return;

            if (_lastEState != eStateDpu)
            {
                // Other transitions, such as Startup to Operating, only update the stored state.
                if (_lastEState == EStateDpu.Disconnected || _lastEState == EStateDpu.Unknown)
                {
                    if ((eStateDpu == EStateDpu.Startup || eStateDpu == EStateDpu.Operating || eStateDpu == EStateDpu.Service))
                    {
                        _lastEState = eStateDpu;

                        CompasGlobals.PmsMgr.Logger.Notice(BindedEqu.GetCompleteShortName(true) + ": AutoStarting Output Trunk");

                        LinkableFoscs[0].SetOutput2On("2");
                    }
                }
                else
                    if (_lastEState == EStateDpu.Startup || _lastEState == EStateDpu.Operating || _lastEState == EStateDpu.Service)
                    {
                        if (eStateDpu == EStateDpu.Disconnected)
                        {
                            CompasGlobals.PmsMgr.Logger.Notice(BindedEqu.GetCompleteShortName(true) + ": AutoStopping Output Trunk");

                            LinkableFoscs[0].SetOutput2Off("2");
                        }
                    }


                // Resetting both values means that after reconnection any non-zero counter is
                // treated as a new step and waited for again.
                if (eStateDpu == EStateDpu.Disconnected)
                {
                    _lastVoltageIncreaseCounter = 0;
                    _lastVoltageIncreasedDuration= 0;
                }


                _lastEState = eStateDpu;
            }

            // Runs even when the state didn't change, which catches an output left on while the
            // controller stays Disconnected.
            if(eStateDpu == EStateDpu.Disconnected) 
                if(LinkableFoscs[0].SubOdAlmedexEntries.Outputs[1].EntEnabled.Value == true)
                {
                    CompasGlobals.PmsMgr.Logger.Notice(BindedEqu.GetCompleteShortName(true) + ": AutoStopping Output Trunk - Controller must have been restarted");

                    LinkableFoscs[0].SetOutput2Off("2");
                }
                

            // Trace: the counter changes from 0 to 1 with delay 0; the next five calls raise the
            // delay to 5, and the sixth records 1 and checks discovery. The delay isn't reset if
            // the counter changes again in the meantime.
            if (voltageIncreaseCounter != _lastVoltageIncreaseCounter)
            {
                if (_lastVoltageIncreasedDuration >= 5) // Wait 5 secondes after each voltage increase for single trunk configuration
                {
                    CompasGlobals.PmsMgr.Logger.Notice(BindedEqu.GetCompleteShortName(true) + ": Init complete discovery step " + voltageIncreaseCounter);

                    _lastVoltageIncreasedDuration = 0;
                    _lastVoltageIncreaseCounter = voltageIncreaseCounter;

                    if (LinkableFoscs != null && LinkableFoscs.Length > 0)
                        if (LinkableFoscs[0].DiscoveryEnumFailure() == true)
                        {
                            CompasGlobals.PmsMgr.Logger.Notice(BindedEqu.GetCompleteShortName(true) + ": ReStarting Discovery");

                            CompleteDiscovery("1"); // Voltages have been increased and the discovery didn't start before current action. => Restart it
                        }
                        else
                            CompasGlobals.PmsMgr.Logger.Notice(BindedEqu.GetCompleteShortName(true) + ": Discovery Not Required");
                }
                else
                {
                    _lastVoltageIncreasedDuration++;
                    CompasGlobals.PmsMgr.Logger.Notice(BindedEqu.GetCompleteShortName(true) + ": Delay after voltage increase " + _lastVoltageIncreasedDuration);
                }   
            }


            

           
        }

        /// <summary>
        /// Voltage counter value already acted on, and the number of calls waited since it changed.
        /// </summary>
        UInt32 _lastVoltageIncreaseCounter = 0;
        UInt32 _lastVoltageIncreasedDuration = 0;

        /// <summary>
        /// Starts Disconnected so the first report of a running state triggers the output
        /// auto-start.
        /// </summary>
        EStateDpu _lastEState = EStateDpu.Disconnected;

        /// <summary>
        /// Periodic refresh. It prunes the node's entries and feeds each site link the node entries
        /// for its physical id, or null when absent. Links flagged for remap are relinked. It then
        /// updates presence of the system and each remote site, runs auto-restart checks while the
        /// controller is running, and recomputes the branch counts.
        /// </summary>
        public override void RefreshSlow()
        {
            bool available = true;

            if (_nodeAlmedex != null)
                _nodeAlmedex.FoscOdEntriesByPhysicalIdClean();

            // LinkableFoscs is non-null only after LinkWithNodeAlmedex, which sets the node first,
            // so NodeAlmedex is usable here and in the presence loop below. With no root link,
            // availability stays true.
            if (LinkableFoscs != null && LinkableFoscs.Length > 0 && LinkableFoscs[0] != null)
            {
                available = NodeAlmedex.IsAvailable && LinkableFoscs[0].IsAvailableAndUpdateVars();
                // Forcing Unknown makes the next running-state report in UpdateStateDpu count as a
                // transition and turn the output back on.
                if (!available)
                    _lastEState = EStateDpu.Unknown;

                // Walks every config index, so LinkableFoscs needs at least as many slots as there
                // are configs.
                for (int i = 0; i < _remoteSiteConfigsV2.Length; i++)
                {
                    if (LinkableFoscs[i] != null)
                    {
                        if (NodeAlmedex.FoscOdEntriesByPhysicalId.ContainsKey(_remoteSiteConfigsV2[i].CalculatedPhysicalId))
                        {
                            NodeRpfsAlmedexV2.FoscOdEntries almedex = NodeAlmedex.FoscOdEntriesByPhysicalId[_remoteSiteConfigsV2[i].CalculatedPhysicalId];

                            LinkableFoscs[i].UpdateFoscEntries(almedex);
                        }
                        else
                            LinkableFoscs[i].UpdateFoscEntries(null);

                        if (LinkableFoscs[i].NeedRemap == true)
                        {
                            // Only the root, relinked to the system equipment, or a site that
                            // still exists is relinked; otherwise the remap flag stays set.
                            if (_remoteDcSystem.DicoRemoteSite.ContainsKey((UInt32)i) || i == 0)
                            {
                                CompasGlobals.LogMgr.LogRd.Notice("Remapping Remote Site" + i + " of Remote Dc System " + BindedEqu.Id);
                                LinkableFoscs[i].UnlinkWithEquipment(false);

                                if (i == 0)
                                    LinkableFoscs[i].InitAndGetCollection(null, 0).LinkWithEquipment(BindedEqu);
                                else
                                    LinkableFoscs[i].InitAndGetCollection(null, 0).LinkWithEquipment(_remoteDcSystem.DicoRemoteSite[(uint)i]);

                                LinkableFoscs[i].NeedRemap = false;
                            }
                        }
                    }
                }
            }

            BindedEqu.Present = available;


            if (StateDpu == EStateDpu.Startup || StateDpu == EStateDpu.Operating || StateDpu == EStateDpu.Service)
            {
                if (available)
                    if (LinkableFoscs != null && LinkableFoscs.Length > 0)
                        LinkableFoscs[0].CheckAutoRestartTrunk(CompasGlobals.PmsMgr.Logger);
            }

            foreach (KeyValuePair<uint, RemoteSite> kv in _remoteDcSystem.DicoRemoteSite)
            {
                if (LinkableFoscs != null && LinkableFoscs[kv.Key] != null)
                {
                    // Presence needs both the node and the site's link to be available.
                    kv.Value.Present = NodeAlmedex.IsAvailable && LinkableFoscs[kv.Key].IsAvailableAndUpdateVars();

                    if (kv.Value.Present)
                        if (StateDpu == EStateDpu.Startup || StateDpu == EStateDpu.Operating || StateDpu == EStateDpu.Service)
                            LinkableFoscs[kv.Key].CheckAutoRestartTrunk(CompasGlobals.PmsMgr.Logger);        
                }
            }

            RefreshCounts();
        }

        public override string DefaultSchematicViewHtml()
        {
            return "view_remote_dc_system_almedexV2.html";
        }

        /// <summary>
        /// The only way to construct the proxy.
        /// </summary>
        public static ProxyRemoteDcSystemAlmedexV2 BindWithRemotePowerFeedingSystem(RemoteDcSystem rem)
        {
            return new ProxyRemoteDcSystemAlmedexV2(rem);
        }





        /// <summary>
        /// Attaches the CAN node and builds the links, and always returns true. The node is stored
        /// first so that OnConfigRemSiteChange at the end does its work. LinkableFoscs is sized
        /// from the node's entry count before any slot is filled. The root link comes before
        /// rebinding existing sites, and site creation then fills slots for sites still missing.
        /// </summary>
        public bool LinkWithNodeAlmedex(NodeRpfsAlmedexV2 nodeRpfsAlmedex)
        {
            _nodeAlmedex = nodeRpfsAlmedex;

            _nodeAlmedex.EquipmentSimpleLink = BindedEqu;
            BindedEqu.Present = true;

            new LinkableIxdefenStdCanOpenNodeDesc(_nodeAlmedex).InitAndGetCollection(BindedEqu.CollectionOfLinkable, 1, 0, 0, 0, 0).LinkWithEquipment(BindedEqu);

            LinkableFoscs = new LinkableAlmedexV2[_nodeAlmedex.FosOdEntries.Length];

            LinkableAlmedexV2 lfid = new LinkableAlmedexV2(BindedEqu.CompasMonitoringGlobals, 0, this, _remoteSiteConfigsV2[0]);
            LinkableFoscs[0] = lfid;

            lfid.InitAndGetCollection(null, 0).LinkWithEquipment(BindedEqu);


            if (_remoteDcSystem.DicoRemoteSite.Count > 0)
                ForceRebindRemoteSites();

            OnConfigRemSiteChange();

            LinkableFoscCalibration = new NodeRpfsAlmedexV2.LinkableFoscCalibration(nodeRpfsAlmedex);

            return true;
        }

        

        public override void InitTableDescription()
        {
        }

        /// <summary>
        /// Per-site UI elements, indexed like the configs; they are null until InitTableConfig,
        /// which OnConfigMaxRemSiteChange checks for. The root has no node element.
        /// </summary>
        ElementConfig[] remoteSiteConfigTrunkString;
        ElementConfig[] remoteSiteConfigNode;

        /// <summary>
        /// Registers config elements: the site count with id 1, then for site i a node-count
        /// element with id i*10+11 (sites above 0 only) and a trunk element with id i*10+12.
        /// Example: site 3 uses 41 and 42, while the root uses only 12. It ends by applying the
        /// current site count to the new elements.
        /// </summary>
        public override void InitTableConfig()
        {
            remoteSiteConfigTrunkString = new ElementConfig[_remoteSiteConfigsV2.Length];
            remoteSiteConfigNode = new ElementConfig[_remoteSiteConfigsV2.Length];

            ElementConfig ec;

            UInt32 i;
            IStrPtr strPtr;

            ec = new ElementConfig(BindedEqu, 1, InternalStr.New("Number of Remote Sites"), CStrGeneric.Global, null, Unit.NoneString, EntNumberOfRemoteSite, "Maximum 10");

            // Changing the count enables or disables other elements, so it is marked as affecting
            // them.
            ec.ImpactOtherElements = true;

            for (i = 0; i < _remoteSiteConfigsV2.Length; i++)
            {
                strPtr = i == 0 ? (IStrPtr)InternalStr.New("Root") : InternalStr.New("Remote Site " + i);

                if (i > 0)
                    remoteSiteConfigNode[i]
                        = new ElementConfig(BindedEqu, i * 10 + 11, InternalStr.New("Node Output Connected Equipment Count"), CStrGeneric.Global, strPtr,
                            Unit.NoneNumber, _remoteSiteConfigsV2[i].NodeConfig, "The number of equipment connected to the remote site node output (maximum 2)");

                remoteSiteConfigTrunkString[i]
                = new ElementConfig(BindedEqu, i * 10 + 12, InternalStr.New("Trunk Output Connected Equipment Couple"), CStrGeneric.Global, strPtr,
                        Unit.NoneString, _remoteSiteConfigsV2[i].TrunkConfig, "A comma-separated list of the identifiers of the remote sites connected to the remote site trunk output or 'U' (in first and/or second position) in case a single or no remote site is connected");
            }

            OnConfigMaxRemSiteChange();
        }


        /// <summary>
        /// Registers control 1, which runs AutoConfigure.
        /// </summary>
        public override void InitTableControl()
        {

            BindedEqu.ElementControl(1, InternalStr.New("Start Automatic Remote Site Discovery"), CStrGeneric.Global, null, AutoConfigure, "Automatically configures the number of remote sites and individual remote site node output connected equipment counts and trunk output connected equipment couples", null);


        }

        /// <summary>
        /// Requests a rediscovery by writing 1 to the root entry's re-enumeration object and
        /// returns CommandExecuting; without a node or that object it returns CommandCanceled. The
        /// argument is ignored.
        /// </summary>
        public SomeEnum.SetValueCode CompleteDiscovery(string val)
        {
            if (_nodeAlmedex != null && _nodeAlmedex.FosOdEntries != null && _nodeAlmedex.FosOdEntries.Length > 0)
                if (_nodeAlmedex.FosOdEntries[0].OdDoReReenumLowV != null)
                {
                    _nodeAlmedex.FosOdEntries[0].OdDoReReenumLowV.Write(1);
                    return SomeEnum.SetValueCode.CommandExecuting;
                }


            return SomeEnum.SetValueCode.CommandCanceled;
        }

        #region Schematic

        /// <summary>
        /// Returns the link of the site on root trunk slot id (0 or 1), or null when that slot is
        /// not connected or no links exist yet.
        /// </summary>
        public LinkableAlmedexV2 GetRootTrunk0Or1(int id)
        {
            uint ix = _remoteSiteConfigsV2[0].TrunkConnections[id];

            if (ix != 0 && LinkableFoscs != null)
                return LinkableFoscs[ix];
            else
                return null;
        }
        /// <summary>
        /// Per-root-branch counts published by RefreshCounts, with index 0 for the primary branch
        /// and 1 for the secondary.
        /// </summary>
        public EntUInt[] EntRootTrunksCountConfigured = new EntUInt[] { new EntUInt(0), new EntUInt(0) };
        public EntUInt[] EntRootTrunksCountOk = new EntUInt[] { new EntUInt(0), new EntUInt(0) };
        public EntUInt[] EntRootTrunksCountError = new EntUInt[] { new EntUInt(0), new EntUInt(0) };
        public EntUInt[] EntRootTrunksCountWarning = new EntUInt[] { new EntUInt(0), new EntUInt(0) };
        public EntUInt[] EntRootTrunksCountNotPresent = new EntUInt[] { new EntUInt(0), new EntUInt(0) };


        /// <summary>
        /// Counts placed non-root sites (physical id above 1) per root branch. A site with a link
        /// goes into exactly one bucket, in this priority: not ready or not connected, error on the
        /// node or either output, warning on either output, otherwise ok. Sites without a link
        /// count only as configured. Totals are built locally and written to the entries in one
        /// pass.
        /// </summary>
        void RefreshCounts()
        {
            uint[] EntRootTrunk0Configured = new uint[2];
            uint[] EntRootTrunkOk = new uint[2];
            uint[] EntRootTrunkError = new uint[2];
            uint[] EntRootTrunkWarning = new uint[2];
            uint[] entRootTrunkNotPresent = new uint[2];



            foreach (RemoteSiteConfigV2 config in _remoteSiteConfigsV2)
            {
                int ix = config.IsOnSecondaryRootBranch ? 1 : 0;
                if (config.CalculatedPhysicalId > 1)
                {
                    EntRootTrunk0Configured[ix]++;

                    LinkableAlmedexV2 node = LinkableFoscs[config.Id];


                    if (node != null)
                    {

                        if (node.EntNodeState.Value == LinkableAlmedexV2.GlobalNodeState.NotReadyOrNotConnected)
                        {
                            entRootTrunkNotPresent[ix]++;
                        }
                        else
                            if (node.EntNodeState.Value == LinkableAlmedexV2.GlobalNodeState.Error || node.SubOdAlmedexEntries.Outputs[0].EntGlobalState.Value == NodeRpfsAlmedexV2.FoscOdEntries.OutputState.Error || node.SubOdAlmedexEntries.Outputs[1].EntGlobalState.Value == NodeRpfsAlmedexV2.FoscOdEntries.OutputState.Error)
                            {
                                EntRootTrunkError[ix]++;
                            }
                            else
                                if (node.SubOdAlmedexEntries.Outputs[0].EntGlobalState.Value == NodeRpfsAlmedexV2.FoscOdEntries.OutputState.Warning || node.SubOdAlmedexEntries.Outputs[1].EntGlobalState.Value == NodeRpfsAlmedexV2.FoscOdEntries.OutputState.Warning)
                                {
                                    EntRootTrunkWarning[ix]++;
                                }
                                else
                                {
                                    EntRootTrunkOk[ix]++;
                                }

                    }
                }
            }

            for (int i = 0; i < 2; i++)
            {
                EntRootTrunksCountConfigured[i].Value = EntRootTrunk0Configured[i];
                EntRootTrunksCountOk[i].Value = EntRootTrunkOk[i];
                EntRootTrunksCountWarning[i].Value = EntRootTrunkWarning[i];
                EntRootTrunksCountError[i].Value = EntRootTrunkError[i];
                EntRootTrunksCountNotPresent[i].Value = entRootTrunkNotPresent[i];
            }
        }

        #endregion

        /// <summary>
        /// Returns the links of placed sites (physical id not 0) on the chosen root branch. Unlike
        /// RefreshCounts it doesn't exclude id 1, and entries are null for sites whose slot is
        /// empty.
        /// </summary>
        public List<LinkableAlmedexV2> GetRootTrunkChilds(Boolean forSecondary)
        {
            List<LinkableAlmedexV2> listLinkableAlmedex = new List<LinkableAlmedexV2>();

            

            foreach (RemoteSiteConfigV2 config in _remoteSiteConfigsV2)
            {
                if (config.IsOnSecondaryRootBranch == forSecondary && config.CalculatedPhysicalId != 0)
                {
                    listLinkableAlmedex.Add(LinkableFoscs[config.Id]);
                }
            }

            return listLinkableAlmedex;
        }
    }
}
