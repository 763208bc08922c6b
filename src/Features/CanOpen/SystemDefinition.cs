/*
 * Maps CAN node ids to DC system and sensor/actuator equipment from a text definition.
 * LoadFromString splits the text on ';' and turns each entry into either a DCSystemCANManualConfig
 * or an SaConfig. It replaces both lists only when every entry parses, and GetConfig joins them
 * back the same way. The lookup methods scan those lists in order and return the first match or
 * null. GetEquipmentToLinkWith combines them: an SA id listed in a DC config links to that DC
 * system. Otherwise an SaConfig's underscore-separated parent path decides under which equipment a
 * sensors-and-actuators item is created or fetched.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentBase;

namespace ZalmeMex.Features.CanOpen
{
    /// <summary>
    /// Associate the different DCSystems/Alpha CAN reference (Sa ou Rectifier CAN ids) to a DC system
    /// </summary>
    public class SystemDefinition
    {
        // The system definition is a list of DC systems with each:
        // - a Name, a DC number? The DC to which they are linked?
        // - each DC system have a list of qty(2..9) of CAN id left included (for sa) right included (for rec)

        public CompasGlobals CompasMonitoringGlobals;
        /// <summary>
        /// Both lists are replaced as whole objects by a successful LoadFromString, so a reference
        /// taken before a reload keeps the old entries.
        /// </summary>
        public List<DCSystemCANManualConfig> DcSystManualConfigs;
        public List<SaConfig> SaConfigs;

        /// <summary>
        /// Both lists start empty, so every lookup returns null and GetConfig returns an empty
        /// string until LoadFromString succeeds.
        /// </summary>
        public SystemDefinition(CompasGlobals compasMonitoringGlobals)
        {
            DcSystManualConfigs = new List<DCSystemCANManualConfig>();
            SaConfigs = new List<SaConfig>();

            this.CompasMonitoringGlobals = compasMonitoringGlobals;
        }

        /// <summary>
        /// Get DcSystemAlphaCANConfig which contains the sa with the nodeid contained
        /// </summary>
        public DCSystemCANManualConfig GetDcConfigWithSaNodeId(uint nodeid, ref uint numEx)
        {
            // Stops at the first config in list order whose SaIds holds nodeid, and numEx receives
            // the position within that list. For example, SaIds [105,107] with nodeid 107 gives
            // numEx 1. When nothing matches, numEx keeps the value the caller passed.
            foreach (DCSystemCANManualConfig dccfg in DcSystManualConfigs)
            {
                // A config with no SaIds list is skipped, and later DC systems are still checked
                // for this node id.
                if (dccfg.SaIds == null)
                    continue;

                for (int i = 0; i < dccfg.SaIds.Count; i++)
                {
                    if (dccfg.SaIds[i] == nodeid)
                    {
                        numEx = (uint)i;
                        return dccfg;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get DcSystemAlphaCANConfig which contains the rectifier with the nodeid contained
        /// </summary>
        public DCSystemCANManualConfig GetDcConfigWithRectifierId(uint nodeid)
        {
            // A config matches only if its SaIds is null, empty or starts with an id below 105,
            // and nodeid lies in the inclusive range RectStartId..RectEndId. For example, range
            // 10..20 with SaIds [2] matches nodeid 20, but the same range with SaIds [106] never
            // matches. The first match in list order wins.
            foreach (DCSystemCANManualConfig dccfg in DcSystManualConfigs)
            {
                if ((dccfg.SaIds == null || dccfg.SaIds.Count == 0 || dccfg.SaIds[0] < 105) && dccfg.RectStartId <= nodeid && dccfg.RectEndId >= nodeid)
                {
                    return dccfg;
                }
            }

            return null;
        }

        /// <summary>
        /// Get SaConfig which contains the sa with the nodeid contained
        /// </summary>
        public SaConfig GetSaConfig(uint nodeid)
        {
            // Returns the first SaConfig with this NodeId, so later duplicates are never returned
            // here.
            foreach (SaConfig saconfig in SaConfigs)
            {
                if (saconfig.NodeId == nodeid)
                {
                    return saconfig;
                }
            }
            return null;
        }

        public string GetConfig()
        {
            List<string> add = new List<string>();
            int i;
            string toret;

            // All DC configs are written before any SA config, and the pieces are joined with ';',
            // which is the separator LoadFromString splits on. Entries A, B and C give "A;B;C",
            // and no entries give "".
            for (i = 0; i < DcSystManualConfigs.Count; i++)
            {
                add.Add(DcSystManualConfigs[i].GetConfig());
            }

            for (i = 0; i < SaConfigs.Count; i++)
            {
                add.Add(SaConfigs[i].GetString());
            }

            toret = "";
            for (i = 0; i < add.Count; i++)
            {
                if (i > 0)
                    toret += ";";
                toret += add[i];
            }
            return toret;
        }

        /// <summary>
        /// Set the List of DCSystems from a string like "[[1,2..9],[105..106,107,109..119]]" if the format is not the right one, will just not change anything and return false
        /// </summary>
        public bool LoadFromString(string thestring)
        {
            // Any exception, including one from a null input or from the entry parsers, is
            // reported as false before the lists are replaced.
            try
            {
                List<DCSystemCANManualConfig> dcadd = new List<DCSystemCANManualConfig>();
                List<SaConfig> saconfadd = new List<SaConfig>();


                // Each entry is tried as a DC config first and as an SA config only if that
                // returns null. An entry accepted by neither is not added.
                string[] L_spl = thestring.Split(';');
                for (int iii = 0; iii < L_spl.Length; iii++)
                {
                    DCSystemCANManualConfig theDc = DCSystemCANManualConfig.GetDcSystemAlphaCANConfigFromInput(L_spl[iii]);
                    if (theDc != null)
                    {
                        dcadd.Add(theDc);
                        continue;
                    }
                    else
                    {
                        SaConfig asa = SaConfig.GetSaConfigFromInput(L_spl[iii]);
                        if (asa != null)
                        {
                            saconfadd.Add(asa);
                            continue;
                        }
                    }
                }

                // Rejected entries make the counts fall short; three entries with one unparsable
                // give 2 != 3. The whole load is then refused, so old and new entries are never
                // mixed.
                if (dcadd.Count + saconfadd.Count != L_spl.Length)
                    return false;

                DcSystManualConfigs = dcadd;
                SaConfigs = saconfadd;
                CompasMonitoringGlobals.InventoryMgr.SystemNodeDefinitionHasChanged = true;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string GetParentPathOfSa(uint nodeid)
        {
            String toret = "";

            // Unlike GetSaConfig, this loop does not stop at a match. With duplicate NodeIds the
            // last ParentString is returned, and no match gives "".
            foreach (SaConfig saconfig in SaConfigs)
            {
                if (saconfig.NodeId == nodeid)
                {
                    toret = saconfig.ParentString;
                }
            }
            return toret;
        }

        public Equipment GetEquipmentToLinkWith(uint nodeid)
        {
            uint dummy = 0;
            // A DC config listing this SA id takes precedence over an SaConfig with the same node
            // id. The position written to dummy is discarded.
            DCSystemCANManualConfig dcmc = GetDcConfigWithSaNodeId(nodeid, ref dummy);
            if (dcmc != null)
            {
                return DcSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site.EnergySystem1, dcmc.DCSystemId);
            }
            SaConfig smc = GetSaConfig(nodeid);
            if (smc != null)
            {
                // string of the parent
                string parentstr = smc.ParentString;

                // parse it
                Equipment computedparent = CompasMonitoringGlobals.Site;
                // This is the default number; nodeid 115 gives 5. It stays, with the site as
                // parent, when the parent path is empty or no branch below replaces it.
                uint eqnumber = nodeid - 110;

                // ParentString is read as '_'-separated levels: "saN", "es_saN", "es_dcM_saN" or
                // "es_rpfsM_saN".
                string[] splitparentstring = parentstr.Split('_');
                if (splitparentstring.Length > 0 && splitparentstring[0] != "")
                {
                    if ((splitparentstring[0]).StartsWith("sa"))
                    {
                        // A non-numeric suffix keeps the default nodeid-110 number and the site
                        // parent.
                        uint saeqnumber;
                        bool saparsed = uint.TryParse((splitparentstring[0]).Substring("sa".Length), out saeqnumber);
                        // The sa number replaces the default only if the site has no item with
                        // that number yet. Otherwise the site parent and the nodeid-110 number
                        // stay.
                        if (saparsed && CompasMonitoringGlobals.Site.DicoOfSensorsAndActuators.ContainsKey(saeqnumber) == false) // Else, it would not need to create
                        {
                            computedparent = CompasMonitoringGlobals.Site;
                            eqnumber = saeqnumber;
                        }
                    }
                    else if ((splitparentstring[0]).StartsWith("es"))
                    {
                        if (splitparentstring.Length > 1)
                        {
                            if ((splitparentstring[1]).StartsWith("sa"))
                            {
                                uint saeqnumber;
                                bool saparsed = uint.TryParse((splitparentstring[1]).Substring("sa".Length), out saeqnumber);
                                if (saparsed && CompasMonitoringGlobals.Site.EnergySystem1.DicoOfSensorsAndActuators.ContainsKey(saeqnumber) == false) // Else, it would not need to create
                                {
                                    computedparent = CompasMonitoringGlobals.Site.EnergySystem1;
                                    eqnumber = saeqnumber;
                                }
                            }
                            else if ((splitparentstring[1]).StartsWith("dc"))
                            {
                                if (splitparentstring.Length > 2)
                                {
                                    // uint.Parse throws on a non-numeric dc suffix, and that
                                    // exception is not caught here, unlike the TryParse used for
                                    // sa suffixes.
                                    uint dceqnumber = uint.Parse((splitparentstring[1]).Substring("dc".Length));
                                    if ((splitparentstring[2]).StartsWith("sa"))
                                    {
                                        uint saeqnumber;
                                        bool saparsed = uint.TryParse((splitparentstring[2]).Substring("sa".Length), out saeqnumber);
                                        // DC system M is created or fetched first, so the indexer
                                        // below finds it. For example, "es_dc2_sa3" with nodeid
                                        // 115 gives parent DC system 2 and number 3. If that DC
                                        // system already holds item 3, the site and number 5 are
                                        // used instead.
                                        if (CompasMonitoringGlobals.Site.EnergySystem1.DicoDcSystems.ContainsKey(dceqnumber) == false)
                                        {
                                            DcSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site.EnergySystem1, dceqnumber);
                                        }
                                        if (saparsed && CompasMonitoringGlobals.Site.EnergySystem1.DicoDcSystems[dceqnumber].DicoOfSensorsAndActuators.ContainsKey(saeqnumber) == false) // Else, it would not need to create
                                        {
                                            computedparent = CompasMonitoringGlobals.Site.EnergySystem1.DicoDcSystems[dceqnumber];
                                            eqnumber = saeqnumber;
                                        }
                                    }

                                }
                            }
                            else if ((splitparentstring[1]).StartsWith("rpfs"))
                            {
                                if (splitparentstring.Length > 2)
                                {
                                    uint dceqnumber = uint.Parse((splitparentstring[1]).Substring("rpfs".Length));
                                    if ((splitparentstring[2]).StartsWith("sa"))
                                    {
                                        uint saeqnumber;
                                        bool saparsed = uint.TryParse((splitparentstring[2]).Substring("sa".Length), out saeqnumber);

                                        // The remote power feeding system with key 1 is created or
                                        // fetched, and MyRemotePowerFeedingSystem1 becomes the
                                        // parent.
                                        if (CompasMonitoringGlobals.Site.EnergySystem1.DicoRemotePowerFeedingSystem.ContainsKey(1) == false)// Else, it would not need to create
                                        {
                                            RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site.EnergySystem1, 1);
                                        }
                                        if (saparsed && CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1.DicoOfSensorsAndActuators.ContainsKey(saeqnumber) == false) // Else, it would not need to create
                                        {
                                            computedparent = CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem1;
                                            eqnumber = saeqnumber;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }


                if (computedparent != null)
                {
                    // The item is created or fetched under the chosen parent with the chosen
                    // number. A node id found in neither list returns null.
                    SensorsAndActuators thedc = SensorsAndActuators.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, computedparent, eqnumber);
                    return thedc;
                }
            }
            return null;
        }
    }


}
