/*
 * Holds the name, hardware reference and short and long descriptions of a hardware version. Each
 * field takes the constructor argument exactly as passed, null included.
 */
namespace ZalmeMex.Models
{
    public class PellaNorOtherHwVersion
    {
        public string Name;
        public string HardwareReference;
        public string ShortDescription;
        public string LongDescription;

        public PellaNorOtherHwVersion(string name, string hwref, string shortDescr, string longDescr)
        {
            Name = "";
            ShortDescription = "";
            LongDescription = "";
            Name = name;
            HardwareReference = hwref;
            ShortDescription = shortDescr;
            LongDescription = longDescr;
        }
    }
}
