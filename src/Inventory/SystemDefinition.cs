/*
 * Holds the manual DC system configurations and the SA configurations that decide where each SA
 * node is placed in the equipment tree. GetConfig joins both lists into one semicolon-separated
 * string. LoadFromString parses such a string back and replaces both lists only when parsing
 * completes without an exception. GetEquipmentToLinkWith first looks for the node id among the DC
 * configs' SaIds and returns that DC system. Otherwise it takes the node's SaConfig and reads its
 * underscore-separated parent path to choose the parent and id of a SensorsAndActuators.
 */
using System;
using System.Collections.Generic;
using System.Text;

using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;

namespace ZalmeMex.Inventory
{
    /// <summary>
    /// Define the system in terms of SA nodeIds and DCsystem. 
    /// Used to build the Compas tree of equipments.
    /// </summary>
    public class SystemDefinition
    {
        // The Site to Link with
       
        public CompasGlobals CompasMonitoringGlobals;

        public List<DCSystemCANManualConfig> DCSystCordex;

        /// <summary>
        /// The manual DC system configurations under the name the Cordex proxy reads them by.
        /// </summary>
        public List<DCSystemCANManualConfig> DcSystManualConfigs
        {
            // The field is read on each call, so after LoadFromString this returns the new list,
            // not the one held before.
            get { return DCSystCordex; }
        }
        public List<SaConfig> SaConfigs;

        public SystemDefinition(CompasGlobals compasMonitoringGlobals)
        {
            DCSystCordex = new List<DCSystemCANManualConfig>();
            SaConfigs = new List<SaConfig>();
            CompasMonitoringGlobals = compasMonitoringGlobals;
        }

        /// <summary>
        /// Returns the first config, in list order, whose SaIds holds the node id, and puts that
        /// position in numEx; SaIds {40,41} with nodeid 41 gives numEx 1. When nothing matches it
        /// returns null and numEx is left unchanged.
        /// </summary>
        public DCSystemCANManualConfig GetDCConfigWithSaNodeId(uint nodeid, ref uint numEx)
        {
            foreach (DCSystemCANManualConfig mydcSystconfig in DCSystCordex)
            {
                // A config with no SaIds is skipped instead of throwing.
                if (mydcSystconfig.SaIds == null)
                    continue;
                for (int i = 0; i < mydcSystconfig.SaIds.Count; i++)
                {
                    if (mydcSystconfig.SaIds[i] == nodeid)
                    {
                        numEx = (uint)i;
                        return mydcSystconfig;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first SaConfig with this node id, or null.
        /// </summary>
        public SaConfig GetSAConfig(uint nodeid)
        {
            foreach (SaConfig sac in SaConfigs)
            {
                if (sac.NodeID == nodeid)
                {
                    return sac;
                }
            }
            return null;
        }

        /// <summary>
        /// DC configs come first, then SA configs, joined by ';' with nothing at the end; two
        /// entries A and B give "A;B", and two empty lists give an empty string.
        /// </summary>
        public string GetConfig()
        {
            List<string> StrList = new List<string>();
            for (int i = 0; i < DCSystCordex.Count; i++)
            {
                StrList.Add(DCSystCordex[i].GetConfig());
            }
            for (int i = 0; i < SaConfigs.Count; i++)
            {
                StrList.Add(SaConfigs[i].GetString());
            }
            string str = "";
            for (int i = 0; i < StrList.Count; i++)
            {
                if (i > 0)
                {
                    str += ";";
                }
                str += StrList[i];
            }
            return str;
        }

        public bool LoadFromString(string thestring)
        {
            try
            {
                // The parse builds new lists, so the current ones stay untouched if an exception
                // is caught.
                List<DCSystemCANManualConfig> dcSystCordex = new List<DCSystemCANManualConfig>();
                List<SaConfig> saConfigs = new List<SaConfig>();

                string[] strings = thestring.Split(';');
                for (int i=0;i<strings.Length;i++)
                {
                    // Each piece is tried as a DC config first and only on null as an SA config; a
                    // piece that neither parser accepts is dropped.
                    DCSystemCANManualConfig dcsc = DCSystemCANManualConfig.GetDcSystemAlphaCANConfigFromInput(strings[i]);
                    if (dcsc!=null)
                    {
                        dcSystCordex.Add(dcsc);
                    }
                    else
                    {
                        SaConfig sac = SaConfig.GetSaConfigFromInput(strings[i]);
                        if (sac!=null)
                        {
                            saConfigs.Add(sac);
                        }
                    }
                }
                DCSystCordex = dcSystCordex;
                SaConfigs = saConfigs;
                return true;
            }
            catch
            {
                // Any exception, including a null input reaching Split, ends here with false and
                // leaves both lists as they were.
                return false;
            }
        }

        /// <summary>
        /// Unlike GetSAConfig, the loop keeps going, so the last SaConfig with this node id wins;
        /// the result is empty when none matches.
        /// </summary>
        public string GetParentPathOfSa(uint nodeid)
        {
            string parentstring = "";
            foreach (SaConfig sac in SaConfigs)
            {
                if (sac.NodeID==nodeid)
                {
                    parentstring = sac.ParentString;
                }
            }
            return parentstring;
        }

        /// <summary>
        /// The DC config check comes first, so a node listed there links with its DC system even if
        /// it also has an SaConfig. numEx is not used here.
        /// </summary>
        public Equipment GetEquipmentToLinkWith(uint nodeid)
        {
            uint numEx=0;
            DCSystemCANManualConfig dcsconfig = GetDCConfigWithSaNodeId(nodeid,  ref numEx);
            if (dcsconfig!=null)
            {
                DcSystem dcsys = DcSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals,CompasMonitoringGlobals.Site.EnergySystem1, dcsconfig.DCSystemID, 0);
                return dcsys;
            }

            SaConfig saconfig = GetSAConfig(nodeid);
            if (saconfig!=null)
            {
                string parentstring = saconfig.ParentString;
                Equipment newParent = CompasMonitoringGlobals.Site;
                // These defaults are kept unless the path overrides them: the site as parent and
                // the node id less 110, so node 125 gives id 15.
                uint newId = nodeid - 110;

                // A path such as "es_dc3_sa5" splits into {"es","dc3","sa5"}; an empty path keeps
                // the defaults.
                string[] levels = parentstring.Split('_');
                if (levels.Length > 0 && levels[0] != "")
                {
                    // Get the sa in the site (typically that means SA101, with ID AIT Id=84)
                    if (levels[0].StartsWith("sa"))
                    {
                        // A non-numeric suffix keeps the defaults.
                        uint SaId;
                        // "sa12" gives id 12 under the site, but only when the site has no SA with
                        // that id yet; otherwise the defaults stay.
                        if (uint.TryParse(levels[0].Substring(("sa").Length), out SaId) &&
                            !CompasMonitoringGlobals.Site.DicoOfSensorsAndActuators.ContainsKey(SaId)
                            )
                        {
                            newParent = CompasMonitoringGlobals.Site;
                            newId = SaId;
                        }
                    }
                    // Get the sa in the energy system (typically SA102 with id 128 in the energy system part)
                    else if (levels[0].StartsWith("es") && levels.Length > 1)
                    {
                        if (levels[1].StartsWith("sa"))
                        {
                            uint SaId;
                            if (uint.TryParse(levels[1].Substring(("sa").Length), out SaId) &&
                                !CompasMonitoringGlobals.Site.EnergySystem1.DicoOfSensorsAndActuators.ContainsKey(SaId)
                                )
                            {
                                newParent = CompasMonitoringGlobals.Site.EnergySystem1;
                                newId = SaId;
                            }
                        }
                        //Get the sa in the dcsystem 
                        else if (levels[1].StartsWith("dc") && levels.Length > 2)
                        {
                            // This suffix uses Parse rather than TryParse, so a non-numeric dc
                            // suffix throws out of this method.
                            uint DCid = uint.Parse(levels[1].Substring("dc".Length));

                            if (levels[2].StartsWith("sa"))
                            {
                                uint SaId;
                                bool saParsed = uint.TryParse(levels[2].Substring(("sa").Length), out SaId);

                                // The DC system is asked for before the dictionary lookup below,
                                // even when the sa suffix did not parse.
                                if (!CompasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems.ContainsKey(DCid))
                                {
                                    Equipments.DcSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site.EnergySystem1, DCid, 0);
                                }
                                if (saParsed &&
                                    !CompasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems[DCid].DicoOfSensorsAndActuators.ContainsKey(SaId))
                                {
                                    newParent = CompasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems[DCid];
                                    newId = SaId;
                                }
                            }
                        }
                    }
                }
                if (newParent!=null)
                {
                    // The SA equipment under the chosen parent with the chosen id is what the node
                    // links with.
                    SensorsAndActuators sa =  SensorsAndActuators.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals,newParent, newId, 0);
                    return sa;
                }
            }
            // Reached when the node id is in no DC config's SaIds and has no SaConfig.
            return null;
        }
    }
}
