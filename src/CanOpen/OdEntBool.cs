/*
 * Presents an entry's raw value as a boolean: any nonzero value reads true, and assigning a value
 * sends 1 or 0 through WriteDirectly.
 */
namespace ZalmeMex.CanOpen
{
    using ZalmeMex.CanOpen.Nodes;
    using ZalmeMex.Monitoring;

    public class OdEntBool : OdEnt, ZalmeMex.Entry.IEntryBool
    {
        public OdEntBool(CanOpenNode aCONode, string key, ushort anIndex, byte aSubIndex, byte alength,
            int aRefreshTimeMilliseconds)
            : base(aCONode, key, anIndex, aSubIndex, alength, aRefreshTimeMilliseconds)
        {
        }

        public bool Value
        {
            get { return CoEntValue != 0; }
            // Because WriteDirectly stores the value once the request is accepted, a read right
            // after a set returns the new value; a refused request leaves the old one in place.
            set
            {
                if (value)
                {
                    WriteDirectly(1);
                }
                else
                {
                    WriteDirectly(0);
                }
            }
        }

        public override string GetString { get { return Value.ToString(CompasStaticVars.TheCultureInfo); } }
        public override object GetObject { get { return Value; } }
    }
}
