/*
 * Defines the named licence options as static instances and registers each one by its lower-case
 * name in the shared LicInfos dictionary as it is created. IncludeAlso links a pack to the options
 * it grants. LicenseMgr looks up names from licence strings in LicInfos and follows IncludeAlso
 * recursively to build its extended list, so a single pack name such as premium switches on every
 * option reachable from it. Static fields are initialised in textual order, and the dictionary,
 * the registering constructor and every IncludeAlso reference depend on that order. An implicit
 * conversion maps an instance onto the element-side licence option enum by matching names.
 */
using System.Collections.Generic;


namespace ZalmeMex.Features.License
{
    public class LicInfo
    {


        /// <summary>
        /// Must stay above every static LicInfo field. Static initialisers run in textual order, so
        /// if this came later it would still be null when the registering constructor calls Add on
        /// it, and type initialisation would fail. Keys are the Name strings exactly as written,
        /// and LicenseMgr lower-cases its input before looking them up, so only lower-case names
        /// can ever be found.
        /// </summary>
        public static readonly Dictionary<string, LicInfo> LicInfos = new Dictionary<string, LicInfo>();

        /// <summary>
        /// Key in LicInfos and the token matched in licence option strings. It is also the text
        /// compared against the enum's string forms in the conversion below.
        /// </summary>
        public string Name;
        public string Info;
        public bool Hidden;
        public bool IsPack;
        /// <summary>
        /// Options granted together with this one; null means none. Entries must be fields declared
        /// earlier in the class: a later field is still null while this initialiser runs, and the
        /// null entry would fail when LicenseMgr reads its IncludeAlso. Referring only to earlier
        /// fields also keeps the graph free of cycles, which the recursion in
        /// LicenseMgr.AddLicIfNotExist needs in order to end.
        /// </summary>
        public List<LicInfo> IncludeAlso;

        /// <summary>
        /// This constructor does not register the instance, so it cannot be found by name in
        /// LicInfos.
        /// </summary>
        /// <summary>
        /// The licence option of the elements (SomeEnum.LicOptions) of the same name, where a
        /// Features licence is given to an element; a licence with no option of its name throws, so
        /// no element loses the licence it asks for. An option that this version's licences do not
        /// know is never held (MyLicence.HasOption).
        /// </summary>
        public static implicit operator ZalmeMex.Elements.SomeEnum.LicOptions(LicInfo lic)
        {
            // Re-enumerates the enum on every conversion and returns the first value whose string
            // form equals Name exactly, with a case-sensitive comparison; for example, Plc
            // converts only if some value's string form is "plc".
            foreach (ZalmeMex.Elements.SomeEnum.LicOptions option in System.Enum.GetValues(typeof(ZalmeMex.Elements.SomeEnum.LicOptions)))
            {
                if (ZalmeMex.Elements.SomeEnum.LicOptionsToString(option) == lic.Name)
                    return option;
            }
            throw new System.ArgumentException("No licence option for the licence " + lic.Name);
        }

        /// <summary>
        /// Leaves IsPack false and IncludeAlso null. LicenseMgr compares LicInfo objects by
        /// reference through List.Contains and ==, so an object built here never counts as held,
        /// even when its Name equals a registered one.
        /// </summary>
        public LicInfo(string name, string info, bool hidden)
        {
            Name = name;
            Info = info;
            Hidden = hidden;
        }
        /// <summary>
        /// Registers the instance under Name before any object initializer runs. IncludeAlso, set
        /// by the initializer afterwards, is still seen through the dictionary entry because it is
        /// this same instance. Dictionary.Add throws on a duplicate name, which would make the
        /// whole class fail to initialise.
        /// </summary>
        public LicInfo(Dictionary<string, LicInfo> licInfos, string name, string info, bool hidden, bool isPack)
        {
            Name = name;
            Info = info;
            Hidden = hidden;
            IsPack = isPack;
            licInfos.Add(Name, this);
        }

        /// <summary>
        /// LicenseMgr.UpdateLicence also adds this on its own whenever no licence key file loads.
        /// </summary>
        public static readonly LicInfo Basic = new LicInfo(LicInfos, "basic", "Basic License", false, false);
        /// <summary>
        /// Granting battery puts battery in LicenseMgr's direct list and both battery and basic in
        /// the extended list.
        /// </summary>
        public static readonly LicInfo Battery = new LicInfo(LicInfos, "battery", "Battery Support License", false, false)  { IncludeAlso = new List<LicInfo>() { Basic } };
        public static readonly LicInfo Plc = new LicInfo(LicInfos, "plc", "PLC Support License", false, false);
        public static readonly LicInfo Record = new LicInfo(LicInfos, "record", "Data Recording", false, false);
        public static readonly LicInfo Scripting = new LicInfo(LicInfos, "scripting", "Scripting", false, false);
        public static readonly LicInfo CustomWeb = new LicInfo(LicInfos, "custom_web", "Custom Webpages", false, false);
        public static readonly LicInfo Modbus = new LicInfo(LicInfos, "modbus", "Modbus License - Enable the modbus interface over Ethernet", false, false);
        public static readonly LicInfo Metering = new LicInfo(LicInfos, "metering", "Metering License - Support for RS485 and Ethernet Modbus Energy Meters (See compatibility List in User Guide)", false, false);
        /// <summary>
        /// An empty Info shows as an empty cell in the HTML summary and an empty string in the JSON
        /// summary.
        /// </summary>
        public static readonly LicInfo Cybersecurity = new LicInfo(LicInfos, "cybersecurity", "", false, false);
        public static readonly LicInfo MmiWrite = new LicInfo(LicInfos, "mmiwrite", "", false, false);
        public static readonly LicInfo Iot = new LicInfo(LicInfos, "iot", "", false, false);
        public static readonly LicInfo Https = new LicInfo(LicInfos, "https", "", false, false);
        public static readonly LicInfo Mail = new LicInfo(LicInfos, "mail", "", false, false);
        /// <summary>
        /// Declared before Inview and Premium, which both list it in their IncludeAlso.
        /// </summary>
        public static readonly LicInfo DevicesGardera = new LicInfo(LicInfos, "devices_gardera", "", true, false);

        public static readonly LicInfo Drawing = new LicInfo(LicInfos, "drawing", "Drawing License", true, false);
        public static readonly LicInfo Debug = new LicInfo(LicInfos, "debug", "Debug License", true, false);
        public static readonly LicInfo UnderDev = new LicInfo(LicInfos, "underdev", "Underdev License", true, false);
        public static readonly LicInfo Advanced = new LicInfo(LicInfos, "advanced", "Advanced License", true, false);



        /// <summary>
        /// LicenseMgr.AddOptionForEmulatorMode adds this when running in an emulator. It is one of
        /// the two options that LicenseMgr.MustBeFullyDisabled reports while it is not held.
        /// </summary>
        public static readonly LicInfo Emulator = new LicInfo(LicInfos, "emulator", "Emulator Features", false, true);
        public static readonly LicInfo TestHp = new LicInfo(LicInfos, "testhp", "Test Hp License", true, false);

        /// <summary>
        /// Asset is itself included by Professional, Tornenia, Gold, Demo, Galrotec, Calnora and
        /// Utl, so each of those also reaches Plc, Record and Mail through it.
        /// </summary>
        public static readonly LicInfo Asset = new LicInfo(LicInfos, "asset", "Asset License", false, false)
        { IncludeAlso = new List<LicInfo>() { Basic, Plc, Record, Mail, MmiWrite } };

        public static readonly LicInfo Wifi = new LicInfo(LicInfos, "wifi", "Allow Wifi", false, false);
        public static readonly LicInfo MultiDir = new LicInfo(LicInfos, "multidir", "Allow Multidirectionality features", false, false);

        public static readonly LicInfo AdvBatteryMgmt = new LicInfo(LicInfos, "advbatterymgmt", "Advanced Battery Management Pack", false, true);
        
        public static readonly LicInfo Inview = new LicInfo(LicInfos, "inview", "Inview Standard", false, true)
        { IncludeAlso = new List<LicInfo>() { Basic, Battery, DevicesGardera, Modbus, Iot, Https, Mail} };
        
        
        public static readonly LicInfo OperationPack = new LicInfo(LicInfos, "operation", "Operation Pack", false, true)
        { IncludeAlso = new List<LicInfo>() { Record, MmiWrite, Cybersecurity, Plc, Wifi } };

        public static readonly LicInfo EquipmentPackGardera = new LicInfo(LicInfos, "equipment", "Equipment Pack", false, true)
        { IncludeAlso = new List<LicInfo>() { Metering, AdvBatteryMgmt } };

        /// <summary>
        /// Through EquipmentPackGardera this also grants metering and advbatterymgmt.
        /// </summary>
        public static readonly LicInfo RemoteDcDistribution = new LicInfo(LicInfos, "remotedcdistribution", "Allow Solutions with Smart Isolators", false, true)
        { IncludeAlso = new List<LicInfo>() { Plc, EquipmentPackGardera } };


        /// <summary>
        /// Through EquipmentPackGardera this reaches Metering and AdvBatteryMgmt; through
        /// OperationPack it reaches Record, MmiWrite, Cybersecurity, Plc and Wifi.
        /// </summary>
        public static readonly LicInfo PowerManagement = new LicInfo(LicInfos, "powermanagement", 
            "Conditioning Energy System configuration power management enabled features", false, true)
        { IncludeAlso = new List<LicInfo>() { Plc, EquipmentPackGardera, OperationPack, MultiDir} };

        /// <summary>
        /// PowerManagement repeats OperationPack and EquipmentPackGardera, which are also listed
        /// here. LicenseMgr adds each option once, but its recursion walks those subtrees again.
        /// </summary>
        public static readonly LicInfo CustomizationPack = new LicInfo(LicInfos, "customization", "customization Pack", false, true)
        { IncludeAlso = new List<LicInfo>() { Scripting, CustomWeb, OperationPack, EquipmentPackGardera, PowerManagement, MultiDir } };

        public static readonly LicInfo Professional = new LicInfo(LicInfos, "professional", "Professional License", false, true)
        { IncludeAlso = new List<LicInfo>() { Basic, Battery, Asset, MmiWrite } };

        /// <summary>
        /// Granting premium puts only premium in the direct list. The extended list gains
        /// Professional and, through it, Basic, Battery, Asset and MmiWrite; through Asset it gains
        /// Plc, Record and Mail. It also gains Metering, Modbus, Cybersecurity, Iot,
        /// EquipmentPackGardera with its Metering and AdvBatteryMgmt, DevicesGardera and Https.
        /// </summary>
        public static readonly LicInfo Premium = new LicInfo(LicInfos, "premium", "Premium License", false, true)
        {
            IncludeAlso = new List<LicInfo>()
                {Professional, Metering, Modbus, Cybersecurity, Iot, EquipmentPackGardera,  DevicesGardera, Https }
        };

        /// <summary>
        /// Reaches the whole Premium tree traced above, plus Scripting and CustomWeb.
        /// </summary>
        public static readonly LicInfo Ultimate = new LicInfo(LicInfos, "ultimate", "Ultimate License", false, true)
        {
            IncludeAlso = new List<LicInfo>()
                {Premium, Scripting, CustomWeb}
        };


        /// <summary>
        /// Reaches everything that Ultimate reaches.
        /// </summary>
        public static readonly LicInfo Beldatia = new LicInfo(LicInfos, "beldatia", "Specific to Beldatia", true, false)
        { IncludeAlso = new List<LicInfo>() { Ultimate } };
        
        public static readonly LicInfo Tornenia = new LicInfo(LicInfos, "tornenia", "Specific to TORNENIA", true, false)
        { IncludeAlso = new List<LicInfo>() { Basic, Battery, Asset, MmiWrite } };
        
        public static readonly LicInfo Gold = new LicInfo(LicInfos, "gold", "Specific to PXA270", true, false)
        { IncludeAlso = new List<LicInfo>() { Basic, Battery, Asset } };
        
        public static readonly LicInfo Demo = new LicInfo(LicInfos, "demo", "Demo License", true, false)
        { IncludeAlso = new List<LicInfo>() { Battery, Asset } };

        public static readonly LicInfo Galrotec = new LicInfo(LicInfos, "galrotec", "Specific to Galrotec", true, false)
        { IncludeAlso = new List<LicInfo>() { Basic, Battery, Asset } };
        
        public static readonly LicInfo Calnora = new LicInfo(LicInfos, "calnora", "Specific to CALNORA", true, false)
        { IncludeAlso = new List<LicInfo>() { Basic, Battery, Asset, MmiWrite } };
        
        /// <summary>
        /// Premium already reaches Professional; LicenseMgr skips options that are already present,
        /// so listing both only repeats the walk.
        /// </summary>
        public static readonly LicInfo Syneno = new LicInfo(LicInfos, "syneno", "Specific to syneno", true, false)
        { IncludeAlso = new List<LicInfo>() { Professional, Premium } };
        

        /// <summary>
        /// Among these entries only Asset has its own IncludeAlso, which adds Mail to the extended
        /// list.
        /// </summary>
        public static readonly LicInfo Utl = new LicInfo(LicInfos, "utl", "Specific to Galrotec UTL", false, true)
        {
            IncludeAlso = new List<LicInfo>()
                {Basic, Asset, Iot , MmiWrite, Cybersecurity, Https, Modbus, Record, Plc, Scripting, CustomWeb}
        };
    }
}
