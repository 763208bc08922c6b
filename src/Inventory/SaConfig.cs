/*
 * Parses and formats a node reference written as Parent(NodeID): "BUS(12)" gives ParentString
 * "BUS" and NodeID 12, and GetString writes it back in that form.
 */
using System;

namespace ZalmeMex.Inventory
{
    public class SaConfig
    {
        public uint NodeID = 0;
        public string ParentString = "";

        public static SaConfig GetSaConfigFromInput(string input)
        {
            SaConfig ret = new SaConfig();
            // Returns null rather than a partly filled object when parsing fails.
            if (ret.LoadFromString(input))
            {
                return ret;
            }
            return null;
        }

        public bool LoadFromString(string thestring)
        {
            if (thestring == "")
            {                
                return false;
            }
            try
            {
                // A missing bracket, a non-numeric id or null input makes a call here throw; the
                // catch returns false and leaves both fields unchanged.
                string parentString = thestring.Substring(0, thestring.IndexOf('('));
                string nodeID = thestring.Substring(thestring.IndexOf('(') + 1, thestring.IndexOf(')') - thestring.IndexOf('(') - 1);
                uint nodeidVal = UInt32.Parse(nodeID);
                NodeID = nodeidVal;
                ParentString = parentString;
                return true;
            }
            catch
            {
                return false;
            }
        }
        public string GetString()
        {
            return String.Format("{0}({1})", ParentString, NodeID);
        }
    }

}
