using System;
using System.Collections.Generic;
using ZalmeMex.Features.Strings;
using StringMgr = ZalmeMex.Monitoring.CompasStaticVars; // the running version keeps the culture there

namespace ZalmeMex.Features.CanOpen
{
    /// <summary>
    /// These are the notations for setting up the CAN setup manually (in the node dropdown)
    /// for DC Systems
    /// 
    /// Here is an EXAMPLE with a single DC System with the ID 1
    /// Note: it is exactly the same as the slaves of this DC system will be enumerated automatically by the system

    /// Critical: the config is taken from the 'user' field of the Router device in MGUI, and is entered
    /// into the 'node' field in the manual config window of CAN setup
    /// 
    /// es1_dc1(1-(LPC00-LPC10,LPC20-LPC30)
    /// 
    /// 
    /// dc1 = DC System 2 (id='1')
    /// (1 = rectifier start ID)
    /// LPC00-LPC10 and LPC20-LPC30 SAs for this DC System are loaded ==> you need to predefine the LPC10 and LPC20 as being rectifiers, and not terminals
    /// 
    /// WATCHOUT: this notation supports ONLY having slaves defined at the DC System level. so no more explicit predefinition of the inverters, Controller terminal and
    /// battery terminal, which will be enumerated automatically (I believe this is because we can't define that many different notations based on the different setups
    /// of off-grid/inverters/controllers etc.)
    /// 
    /// Meaning what you will need to do is one of these: (I hope it is 'future conform'???)
    /// 1) NOT define a DC System at all, and only define the slaves. The system will then be automatically created, and the inverters/controller/battery terminal will be
    /// enumerated automatically
    /// 2) define a DC System with a rectifier start ID. The notation for this is simply: "es1_dc1(1-0)"
    /// 
    /// 
    /// 
    /// this is for DC Systems, expanded by the inverter IDs (so inv systems controlled by this DC System)
    /// if you're defining inverters BOTH with DC notation and capacity notation in the inverter CAN setup:
    /// the DC notation will "OVERWRITE" the capacity notation and the inverters will be in the same system as defined by dc notation
    /// if you ONLY define any of them, this works exactly as it always has
    /// 
    /// ---------
    /// only define inverters to DC
    /// es1_inv4,es1_inv5
    /// create a DC system from scratch:
    /// es1_dc1(es1_inv4,es1_inv5)
    /// add a dcdc:
    /// es1_dc1(es1_inv4,es1_inv5,es1_dcdc1)
    /// just define the dcdc:
    /// es1_dc1(es1_dcdc1)
    /// 1 inverter:
    /// es1_dc1(es1_inv4)
    /// various combinations:
    /// es1_dc1(es1_inv4,1) //inverter+ID1
    /// es1_dc1(es1_inv5,es1_dcdc1,1) //dcdc+inverter+ID1
    /// es1_dc1(es1_dcdc1,1) //dcdc+ID1 <-- for just only this, you DO NEED to specify the rectifier ID so it is correct (i.e. write es1_dc1(es1_dcdc1,0) for no SAs)
    ///
    /// HOW this will work:
    /// a) both inverter AND DC notation in inverter CAN setup: take inverters, and create the single DC system with it, nothing special
    /// b) both inverter AND DC notation but in this order: "es1_inv1,es1_dc1(...)": CAN_DC is overwritten by the CAN_DC data
    /// c) only inverter notation in inverter CAN setup: determine if this is an isolated inv system, or part of a DC system (inverter, capacity notation)
    /// d) only DC notation: use the data of the notation
    /// </summary>
    public class DCSystemCANManualConfig
    {
        public uint DCSystemId;

        /// <summary>
        /// Start ID of the rectifier enumeration specified in the notation
        /// </summary>
        public uint RectStartId;
        /// <summary>
        /// End ID of the rectifier enumeration specified in the notation
        /// </summary>
        public uint RectEndId = 0;


        /// <summary>
        /// Special IDs belonging to rectifiers specified in the notation
        /// (not in the enumeration)
        /// </summary>
        public List<uint> SaIds;

        /// <summary>
        /// Not null if inverters are specified
        /// </summary>
        public uint BindedInverterSystem1;
        /// <summary>
        /// Not null if there are 2 defined inv system
        /// </summary>
        public uint BindedInverterSystem2;
        public uint BindedDcDcSystem1;

        /// <summary>
        /// Rebuilds the notation text; SA IDs are appended as a comma-prefixed list in every form.
        /// </summary>
        public string GetConfig()
        {
            string rets = "";
            if(SaIds != null)
            {
                foreach(uint a in SaIds)
                {
                    rets += ",";
                    rets += a.ToString(StringMgr.TheCultureInfo);
                }
            }

            // A zero inverter ID selects the enumeration form, e.g. "es1_dc1(1-0)".
            if(BindedInverterSystem1 == 0)
            {
                string debugNotationEnumType = "es1_dc" + DCSystemId + "(" + RectStartId + "-" + RectEndId + rets + ")";
                return debugNotationEnumType;
            }
            else 
            if(BindedInverterSystem2 == 0)
            {
                string debugNotationInvType = "es1_dc" + DCSystemId + "(es1_inv" + BindedInverterSystem1 + rets + ")";
                return debugNotationInvType;
            }
            else 
            {
                string debugNotationInvType = "es1_dc" + DCSystemId + "(es1_inv" + BindedInverterSystem1 
                    + ",es1_inv" + BindedInverterSystem2 
                    + rets 
                    + ")";
                return debugNotationInvType;
            }

        }
        /// <summary>
        /// Will return information about a system DC enumerated in the config
        /// </summary>
        /// <param name="input">one line of the config</param>
        /// <returns></returns>
        public static DCSystemCANManualConfig GetDcSystemAlphaCANConfigFromInput(string input)
        {
            // Returns null when SetConfig rejects the text, so the caller never gets a half-parsed
            // object.
            DCSystemCANManualConfig ret = new DCSystemCANManualConfig();
            if(ret.SetConfig(input))
            {
                return ret;
            }
            else
            {
            return null;//return null if not one of the above
            }
        }

        /// <summary>
        /// Fills this object from the notation and returns false on any parse error. Fields set
        /// before the error keep their new values.
        /// </summary>
        public bool SetConfig(string config)//updates this
        {
            try
            {
                if (config.StartsWith("es1_dc"))
                {
                    //we currently don't support mixing custom and ENUM notation
                    if (config.IndexOf("sa", StringComparison.Ordinal) != -1) return false;

                    // The system ID is the text between "es1_dc" and the first '(' and must parse
                    // as unsigned.
                    string systemidsubstring = config.Substring("es1_dc".Length, config.IndexOf('(') - "es1_dc".Length);
                    uint systemid = uint.Parse(systemidsubstring);
                    DCSystemId = systemid;
                    string innersubstring = config.Substring(config.IndexOf('(') + 1);

                    //inverters or DC-DC
                    if ((innersubstring.StartsWith("es1_inv") || innersubstring.StartsWith("es1_dcdc")) && innersubstring.EndsWith(")"))
                    {
                        //bind inv1,...SAids                        
                        string[] sp1 = (innersubstring.Substring(0, innersubstring.Length - 1)).Split(new char[] { ',' });

                        if (sp1[0].StartsWith("es1_dcdc"))
                        {
                            BindedDcDcSystem1 = uint.Parse(sp1[0].Substring("es1_dcdc".Length));
                        }
                        else
                        {
                            string sInv1 = sp1[0].Substring("es1_inv".Length);
                            BindedInverterSystem1 = uint.Parse(sInv1);
                        }

                        if (sp1.Length > 1)
                        {
                            List<uint> saiddle = new List<uint>();
                            for (uint k = 1; k < sp1.Length; k++)
                            {
                                // A second inverter is only taken from position 1.
                                if (k == 1 && sp1[1].StartsWith("es1_inv"))
                                {
                                    string sInv2 = sp1[k].Substring("es1_inv".Length);
                                    BindedInverterSystem2 = uint.Parse(sInv2);
                                }
                                else
                                if ((k == 1 || k == 2) && sp1[k].StartsWith("es1_dcdc"))
                                {
                                    string dcdcid = sp1[k].Substring("es1_dcdc".Length);
                                    BindedDcDcSystem1 = uint.Parse(dcdcid);
                                }
                                else
                                    //put it in the re-list
                                    if (sp1[k] != "0")
                                    {
                                        saiddle.Add(uint.Parse(sp1[k]));
                                    }
                            }

                            SaIds = saiddle;
                        }

                        return true;
                    }

                    //ENUM
                    // es1_dc1(1- (LPC00-LPC10) ,LPC20-LPC30) => "1-" => 1
                    string sstart = config.Substring(config.IndexOf('(') + 1, config.IndexOf('-') - config.IndexOf('(')  - 1);
                    uint startid = uint.Parse(sstart);

                    string send;
                    if (config.IndexOf(',') != -1)
                    {
                        //with SA's after
                        //any SAs are located between top , and top ) / so between inner , and !!!LAST!!! )
                        send = config.Substring(config.IndexOf('-') + 1, config.IndexOf(',') - config.IndexOf('-') - 1);
                        string ssas = config.Substring(config.IndexOf(',') + 1, config.IndexOf(')') - 1 - config.IndexOf(','));
                        string[] splsas = ssas.Split(new char[] { ',' });
                        List<uint> saids = new List<uint>();
                        for (uint k = 0; k < splsas.Length; k++)
                        {
                            // Zero entries are dropped, so an explicit "0" yields an empty SA
                            // list.
                            if (splsas[k] != "0")
                                saids.Add(uint.Parse(splsas[k]));
                        }
                        SaIds = saids;
                    }
                    else
                    {
                        // Without SAs, the end is the text up to the first ')'; "es1_dc1(1-0)"
                        // gives end 0.
                        send = config.Substring(config.IndexOf('-') + 1, config.IndexOf(')') - config.IndexOf('-')  - 1);
                    }
                    uint endid = uint.Parse(send);

                    // Start and end are only stored after both have parsed.
                    RectStartId = startid;
                    RectEndId = endid;

                    return true;
                                                        
                }
                else return false;
            }
            catch
            {
                return false;
            }
        }

    }
}
