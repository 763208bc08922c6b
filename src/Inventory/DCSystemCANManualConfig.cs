/*
 * Converts a DC system's CAN settings to and from a text form such as es1_dc1(1-2,3,4), which
 * holds the DC system ID, a start-end range of rectifier IDs and optional extra SA IDs. GetConfig
 * writes that form from the public fields. SetConfig, and GetDcSystemAlphaCANConfigFromInput which
 * wraps it, read it back into those fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Inventory
{
    public class DCSystemCANManualConfig
    {
        public uint DCSystemID;
        public uint RectEndID;

        public uint RectStartID;

        /// <summary>
        /// Extra IDs written after the range; when null, GetConfig writes only the range.
        /// </summary>
        public List<uint> SaIds;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetConfig()
        {
            var otherSaIds = "";
            if (SaIds != null)
                foreach (var saId in SaIds)
                {
                    otherSaIds += ",";
                    otherSaIds += saId.ToString(CompasStaticVars.TheCultureInfo);
                }
            // E.g. DCSystemID 1, range 1-2 and SaIds [3,4] give es1_dc1(1-2,3,4).
            return "es" + "1" + "_dc" + DCSystemID + "(" + RectStartID + "-" + RectEndID + otherSaIds + ")";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DCSystemCANManualConfig GetDcSystemAlphaCANConfigFromInput(string input)
        {
            var toSend = new DCSystemCANManualConfig();
            // Returns null on any rejected input, so callers must check the result.
            if (toSend.SetConfig(input))
                return toSend;
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetConfig(string config)
        {
            //es1_dc1(1-2,3,4,5,6)
            try
            {
                // Text that lacks the prefix or contains sa returns false without touching the
                // fields; a null config throws and is caught below.
                if (config.StartsWith("es" + "1" + "_dc") && config.IndexOf("sa", StringComparison.Ordinal) == -1)
                {
                    // For es1_dc12(3-7) the prefix is 6 chars and ( is at index 8, so this takes
                    // the 2 chars 12.
                    var idDc = config.Substring(("es" + "1" + "_dc").Length, config.IndexOf('(')-("es" + "1" + "_dc").Length);
                    var idDCOut = uint.Parse(idDc);
                    
                    var startIDdc = config.Substring(config.IndexOf('(') + 1, config.IndexOf('-') - config.IndexOf('(') - 1);
                    var startIDout = uint.Parse(startIDdc);


                    string secondId;
                    string otherSaIds;

                    // Without a comma, SaIds keeps whatever value it already had.
                    if (config.IndexOf(',') != -1)
                    {
                        secondId = config.Substring(config.IndexOf('-') + 1, config.IndexOf(',') - config.IndexOf('-') - 1);
                        otherSaIds = config.Substring(config.IndexOf(',') + 1, config.IndexOf(')') - 1 - config.IndexOf(','));
                        var secondIds = otherSaIds.Split(',');
                        var toreturn = new List<uint>(); 
                        for (uint i = 0; i < secondIds.Length; i++)
                        {
                            // A 0 entry is skipped, so es1_dc1(1-2,0,5) yields SaIds [5].
                            if (secondIds[i] != "0")
                            {
                                toreturn.Add(uint.Parse(secondIds[i]));
                            }
                        }
                        SaIds = toreturn;
                    }
                    else
                    {
                        secondId = config.Substring(config.IndexOf('-') + 1, config.IndexOf(')') - config.IndexOf('-') - 1);

                    }
                    var secondIndex = uint.Parse(secondId);
                    DCSystemID = idDCOut;
                    RectStartID = startIDout;
                    RectEndID = secondIndex;
                    return true;
                }
                return false;
            }
            catch
            {
                // Malformed numbers or missing brackets or dashes make Substring or uint.Parse
                // throw, and all such input ends here as false.
                return false;
            }
        }
    }
}
