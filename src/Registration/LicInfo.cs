/*
 * Defines a fixed catalogue of license kinds as static instances, each with a key name, a
 * description, a hidden flag and an optional list of other licenses it also grants. Static field
 * initializers run top to bottom, so the registry dictionary exists before any license is built.
 * Each license then registers itself under its name. Each IncludeAlso list can only name licenses
 * declared above it, because any field declared later is still null at that moment.
 */
using System.Collections.Generic;

namespace ZalmeMex.Registration
{
    public class LicInfo
    {
        /// <summary>
        /// Registry keyed by each license's name, filled by the four-argument constructor during
        /// static initialization. It uses the default comparer, so lookups are case-sensitive.
        /// </summary>
        public static Dictionary<string, LicInfo> LicInfos = new Dictionary<string, LicInfo>();

        public static LicInfo Basic = new LicInfo(LicInfos, "basic", "Basic License", false);
        public static LicInfo Battery = new LicInfo(LicInfos, "battery", "Battery Support License", false);
        public static LicInfo Plc = new LicInfo(LicInfos, "plc", "PLC Support License", false);

        /// <summary>
        /// The object initializer sets IncludeAlso after the constructor has already registered
        /// this instance. The dictionary entry still sees the list, since it holds the same object.
        /// </summary>
        public static LicInfo Asset = new LicInfo(LicInfos, "asset", "Asset License", false)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Plc }
        };
        
        public static LicInfo Modbus = new LicInfo(LicInfos, "modbus", "Modbus License - Enable the modbus interface over Ethernet", false);
        public static LicInfo Metering = new LicInfo(LicInfos, "metering", "Metering License - Support for RS485 and Ethernet Modbus Energy Meters (See compatibility List in User Guide)", false);
        public static LicInfo Drawing = new LicInfo(LicInfos, "drawing", "Drawing License", true);
        public static LicInfo Debug = new LicInfo(LicInfos, "debug", "Debug License", true);
        public static LicInfo UnderDev = new LicInfo(LicInfos, "underdev", "Underdev License", true);
        public static LicInfo TestHp = new LicInfo(LicInfos, "testhp", "Test Hp License", true);
        public static LicInfo Standard = new LicInfo(LicInfos, "standard", "Standard License", false)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Basic }
        };

        /// <summary>
        /// The inclusion links form a chain: Ultimate lists Premium, Premium lists Professional,
        /// Professional lists Standard, and Standard lists Basic. Whether a grant reaches further
        /// than one level depends on how callers walk these lists.
        /// </summary>
        public static LicInfo Professional = new LicInfo(LicInfos, "professional", "Professional License", false)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Standard, LicInfo.Battery, LicInfo.Asset }
        };

        public static LicInfo Premium = new LicInfo(LicInfos, "premium", "Premium License", false)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Professional, LicInfo.Metering, Modbus }
        };

        public static LicInfo Ultimate = new LicInfo(LicInfos, "ultimate", "Ultimate License", false)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Premium }
        };

        public static LicInfo Beldatia = new LicInfo(LicInfos, "beldatia", "Specific to Beldatia", true)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Ultimate }
        };

        public static LicInfo Tornenia = new LicInfo(LicInfos, "tornenia", "Specific to TORNENIA", true)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Battery, LicInfo.Asset }
        };

        public static LicInfo Gold = new LicInfo(LicInfos, "gold", "Specific to PXA270", true)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Battery, LicInfo.Asset }
        };

        public static LicInfo Demo = new LicInfo(LicInfos, "demo", "Demo License", true)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Battery, LicInfo.Asset }
        };

        public static LicInfo Galrotec = new LicInfo(LicInfos, "galrotec", "Specific to Galrotec", true)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Battery, LicInfo.Asset }
        };

        public static LicInfo Calnora = new LicInfo(LicInfos, "calnora", "Specific to CALNORA", true)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Battery, LicInfo.Asset }
        };

        public static LicInfo Syneno = new LicInfo(LicInfos, "syneno", "Specific to syneno", true)
        {
            IncludeAlso = new List<LicInfo>() { LicInfo.Professional }
        };

        public string Name;
        public string Info;
        public bool Hidden;
        /// <summary>
        /// Stays null for licenses declared without an initializer, such as Basic or Modbus.
        /// Readers must handle null as well as a list.
        /// </summary>
        public List<LicInfo> IncludeAlso;

        /// <summary>
        /// Builds an instance that is not added to LicInfos, so a lookup by name will not find it.
        /// </summary>
        public LicInfo(string name, string info, bool hidden)
        {
            this.Name = name;
            this.Info = info;
            this.Hidden = hidden;
        }

        public LicInfo(Dictionary<string, LicInfo> licInfos, string name, string info, bool hidden)
        {
            this.Name = name;
            this.Info = info;
            this.Hidden = hidden;
            // Dictionary.Add throws on a duplicate name, which would make the whole class fail to
            // initialize.
            licInfos.Add(this.Name, this);
        }
    }
}
