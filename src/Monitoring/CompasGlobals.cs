using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ZalmeMex.Authentication;
using ZalmeMex.Can;
using ZalmeMex.Elements;
using ZalmeMex.Emulation.Site;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Platform;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Inventory.Physical;
using ZalmeMex.Modbus.Device;
using ZalmeMex.PLC;
using ZalmeMex.Registration;
using ZalmeMex.SnmpDevices;
using ZalmeMex.SnmpLib;
using ZalmeMex.TimeLib;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// Contains threads, devices, Equipments, statistic data, parameters... All the stuff needed to be static in the application.
    /// </summary>
    public class CompasGlobals
    {
        /// <summary>
        /// Created on first read, not in the constructor, and passed this object.
        /// </summary>
        private CxcHpThreads _threads;

        public CxcHpThreads Threads
        {
            get
            {
                if (_threads == null)
                {
                    _threads = new CxcHpThreads(this);
                }
                return (_threads);
            }
            
        }

        /// <summary>
        /// list of devices in usage
        /// </summary>
        public DeviceInventory Devices;

        ZalmeMex.Equipments.Parts.PartsCollectionGlobal m_Parts;

        /// <summary>
        /// Created on first read rather than in the constructor.
        /// </summary>
        public ZalmeMex.Equipments.Parts.PartsCollectionGlobal Parts
        {
            get
            {
                if (m_Parts == null)
                {
                    m_Parts = new ZalmeMex.Equipments.Parts.PartsCollectionGlobal();
                }
                return (m_Parts);
            }            
        }

        ZalmeMex.Inventory.Physical.PhysicalInventory m_Physical;
        /// <summary>
        /// Created on first read and passed this object.
        /// </summary>
        public ZalmeMex.Inventory.Physical.PhysicalInventory Physical
        {
            get
            {
                if (m_Physical == null)
                {
                    m_Physical = new ZalmeMex.Inventory.Physical.PhysicalInventory(this);
                }
                return (m_Physical);
            }
        }

       /// <summary>
        /// contains the messages needing a log
        /// </summary>
        public CompasDebug Debug;
        public CompasStoredStates CompasStoredStates;
        public ZalmeMex.TimeLib.Time Time;
        public ZalmeMex.WebSrv.Content.DojoGenerator DojoGenerator;  
        public ZalmeMex.WebSrv.Content.HtmlGenerator HtmlGenerator;  
        public ZalmeMex.WebSrv.Content.XmlGenerator XMLGenerator;
        public ZalmeMex.WebSrv.Content.TxtGenerator TxtGenerator;  
 
        public ZalmeMex.SnmpLib.Snmp Snmp;
        public ZalmeMex.Telnet.ServerTelnetD TelnetServer;
        public ZalmeMex.Features.Mqtt.CompasMqttBroker CompasMqttBroker;
        public ZalmeMex.OperatingSystem.NetConnection NetConnection;
        public ZalmeMex.Features.Mqtt.CompasMqtt CompasMqtt;
        /// <summary>
        /// The second MQTT link of the newer version (the PMS and the Features event poster publish
        /// on it too); nothing of this version makes one, so it stays null.
        /// </summary>
        public ZalmeMex.Features.Mqtt.CompasMqtt CompasMqtt2;
        /// <summary>
        /// The power management system's manager (its features and plugins) that the PMS features (the Syneno
        /// power planning) register with; nothing of this version makes one, so it stays null.
        /// </summary>
        public ZalmeMex.Features.Pms.PmsMgr PmsMgr;
        /// <summary>
        /// The Cydazo rectifier manager (CoreFeaturesOptions.CydazoMgr); nothing of this version makes one, so it
        /// stays null.
        /// </summary>
        public ZalmeMex.Features.Cydazo.CydazoMgr CydazoMgr;
        /// <summary>
        /// The dispatchers of extended (non CANopen) CAN frames, one per physical channel in the newer CAN
        /// manager; nothing of this version makes one, so the list stays empty.
        /// </summary>
        public readonly List<ZalmeMex.Features.CanBus.CanExtendedMgr> CanExtendedMgr = new List<ZalmeMex.Features.CanBus.CanExtendedMgr>();
        /// <summary>
        /// The middle version's controller helper (Monitoring/ControllerHelper: firmware flash, saves, LED output,
        /// self-test); nothing of this version makes one, so it stays null.
        /// </summary>
        public ControllerHelper ControllerHelper;
        /// <summary>
        /// The middle version's LED setting that ControllerHelper.SetLedAndStatus reads; nothing of this version
        /// sets it, so it stays Error, which shows the overall alarm severity as Global does.
        /// </summary>
        public SomeEnum.LedBehaviour LedBehaviour;
        public ZalmeMex.Features.Network.NetworkConfig NetworkConfig;
        public List<LogicalCANChannel> CANChannels;
        /// <summary>
        /// The logical CAN channel (the first of CANChannels, the only one ConfigureLogicalCANChannels makes), or
        /// null before the channels are made.
        /// </summary>
        public LogicalCANChannel CANChannel
        {
            get { return CANChannels != null && CANChannels.Count > 0 ? CANChannels[0] : null; }
        }
        public List<PhysicalCANChannel> PhysicalCANChannels;
        public Authenticator Authenticator;
        public XmlEventPoster XmlEventPoster;
        public ZalmeMex.Mailer.MailerInfo MailerInfo;
        public Manual Manual;
        public MyLicence MyLicense;
        /// <summary>
        /// The logs by subject of the Features files (LogMgr.Logger, LogStringsExceptions ...).
        /// </summary>
        public ZalmeMex.Features.Log.LogMgr LogMgr;
        public ZalmeMex.Features.Authentication.AuthenticationMgr AuthenticationMgr;
        /// <summary>
        /// Which core features the Features files make, and a few of their switches.
        /// </summary>
        public CoreFeaturesOptions CoreOptions = new CoreFeaturesOptions();
        /// <summary>
        /// The web routes of the Features files (CompasFeature.AddRoute, HttpReq).
        /// </summary>
        public ZalmeMex.Features.Content.ContentMgr ContentMgr;
        /// <summary>
        /// When set, the folder where uploaded files are written instead of the user upload folder
        /// (HttpReqParserFactoryExtension.GetUploadRandomFileName).
        /// </summary>
        public string TempFolderOverride;
        public WebServer Webserver;
        public WaitTicks WaitTicks;
        public SiteEmulation SiteEmulator;
        /// <summary>
        /// The schedulers of the Features files: each ScheduledFunctions adds itself to
        /// SchedulerList; ScheduledFunctions is the default one, ScheduledFunctionsSlow the slow one.
        /// </summary>
        public List<ZalmeMex.Features.Scheduler.ScheduledFunctions> SchedulerList = new List<ZalmeMex.Features.Scheduler.ScheduledFunctions>();
        public ZalmeMex.Features.Scheduler.ScheduledFunctions ScheduledFunctions;
        public ZalmeMex.Features.Scheduler.ScheduledFunctions ScheduledFunctionsSlow;
        public ZalmeMex.Features.Cybersecurity.CyberSecurityMgr CyberSecurityMgr;
        public ZalmeMex.Features.Terminal.TerminalMgr TerminalMgr;
        public ZalmeMex.Features.Files.FileMgr FileMgr;
        public ZalmeMex.Features.Configuration.ConfigurationMgr ConfigurationMgr;
        public ZalmeMex.Features.Feature.FeatureMgr FeatureMgr;
        /// <summary>
        /// The RS485 bus of the controller's own port and what the buses share (their devices, the
        /// device creation), when something makes them (nothing of the start does).
        /// </summary>
        public ZalmeMex.Features.SerialBus.SerialMgr SerialMgr;
        public ZalmeMex.Features.SerialBus.SerialMgrShared SerialMgrShared;
        public ZalmeMex.Features.Platform.PlatformMgr PlatformMgr;
        public ZalmeMex.Features.Time.TimeMgr TimeMgr;
        public ZalmeMex.Features.Reboot.RebootMgr RebootMgr;
        public ZalmeMex.Features.Records.DataRecorder DataRecorder;
        public ZalmeMex.Features.TrustStore.TrustStoreMgr TrustStoreMgr;
        public ZalmeMex.Features.Leds.Leds Leds;
        public ZalmeMex.Features.Buzzer.BuzzerMgr BuzzerMgr;
        /// <summary>
        /// The files that POST requests bring (TrustStoreMgr's certificate upload).
        /// </summary>
        public ZalmeMex.Features.WebSrv.WebPostApi WebPostApi = new ZalmeMex.Features.WebSrv.WebPostApi();
        /// <summary>
        /// Gives the change log that the controller's change log page shows (Features/Html
        /// IndexSubPageControllerChangelog); while null, the page says none is available.
        /// </summary>
        public Func<ZalmeMex.ChangeLog.Changelog> GetChangelogDelegate;
        /// <summary>
        /// The Lua scripts, when something makes them (nothing of the start does).
        /// </summary>
        public ZalmeMex.Lua.CompasLuaScripts LuaScripting;

        /// <summary>
        /// The XML generator and the web server under the names the Features files read them.
        /// </summary>
        public ZalmeMex.WebSrv.Content.XmlGenerator XmlGenerator
        {
            get { return XMLGenerator; }
        }

        public WebServer WebServer
        {
            get { return Webserver; }
        }

        /// <summary>
        /// What the program runs as: the monitoring itself, or one of its tools (CompasToolsHelper:
        /// the products' bootloader), which shows no start-up banner.
        /// </summary>
        public enum EFeatureMode
        {
            Monitoring,
            Tools
        }

        public static EFeatureMode FeatureMode = EFeatureMode.Monitoring;
        /// <summary>
        /// Initialised here, so it is never null before the constructor runs.
        /// </summary>
        public List<EventToAppend> ListEventsToAppend = new List<EventToAppend>();
        public List<string> ListOfStatesToAppend = new List<string>();
        /// <summary>
        /// Stays "UNKNOWN" until assigned elsewhere.
        /// </summary>
        public String BspVersion = "UNKNOWN";
        
        public bool ConfigurationMustBeSaved;

        /// <summary>
        /// TCP port of the Modbus slave (502 is the standard Modbus TCP port).
        /// </summary>
        public int ModbusPort = 502;

        /// <summary>
        /// TickCount when launching the application (used to calculate threads refreshing).
        /// </summary>
        public Int32 TickLoopThreadRedreshStart = System.Environment.TickCount;               
        public Int32 TickLoopThreadRedresh;        
        public Int32 TickTemp;
        public Int32 TickAskCANOpenRefresh ;                
        public Int32 TickCheckNodes;
        public Int32 TickSlowRefresh;
        public Int32 TickRecordsLastShiftSeconds;
        public Int32 TickRecordsLastShiftMinutes;
        public Int32 TickRecordsLastShiftHours;
        public Int32 TickRecordsLastShiftDays;
        public Int32 TickSendPostEvents; 
        
        public Int32 TickStartMax;  
        public int  TickDelayMax = 30000;                      // used on start to wait all Lon Nodes are in Rate
        public Int32 TickLoopThreadRedreshMax; 
        
        public Int32 TickAskCANOpenRefreshMax;                        
        public Int32 TickCheckNodesMax;
        public Int32 TickSlowRefreshMax; 
        public Int32 TickRecordsLastShiftSecondsMax ;
        public Int32 TickRecordsLastShiftMinutesMax ;
        public Int32 TickRecordsLastShiftHoursMax ;
        public Int32 TickRecordsLastShiftDaysMax ;
        public Int32 TickSendPostEventsMax  ;

        public int AutoArchivePeriodInHour;
        public int AutoArchivePeriodInHourCounter; // counter incremented, reset when archive occurs

        public bool MustStartNewInventory;

        public ZalmeMex.SnmpDevices.SnmpTrapMgr SnmpTrapManager;       //manager of the SnmpTrap
        public bool MustDeleteOldFileEvents = false;

        public bool MustRecreateEventsFlatFile = false;

        //Variable for Events sending
        public bool EventPostActivated =  true;       // true: must be sent if available - false: can't be sent

        public bool StructureNeedRefresh;   
        public string DefaultAdminPassword = "<default-admin-password>";
        public bool WebSecurityEnabled = true;
     
        public Site Site;
        public readonly EquipmentConfig SiteConfig;
        public List<ElementDataRecord> ElementDataRecords; // list of data records
        public ModbusTcpSlave TheModbusSlave;
        /// <summary>
        /// new DateTime(0) equals DateTime.MinValue, so until assigned this is earlier than any
        /// real shift time.
        /// </summary>
        public DateTime RecordsLastShiftSeconds = new DateTime(0);
        public DateTime RecordsLastShiftMinutes = new DateTime(0);
        public DateTime RecordsLastShiftHours = new DateTime(0);
        public DateTime RecordsLastShiftDays = new DateTime(0);

        private List<PlcVariable> _tablePlcVariable;

        public List<PlcVariable> TablePlcVariable
        {
            get { return _tablePlcVariable; }
            set { _tablePlcVariable = value; }
        }


        
        /// <summary>
        /// CompasGlobals constructor
        /// </summary>
        public CompasGlobals(List<ZalmeMex.Features.CanBus.ICanDriverPhy> possibleCANDrivers)
        {
            // SiteConfig is readonly, so it can only be assigned here, and it is built before the
            // other members.
            SiteConfig = new EquipmentConfig(this, null, EquStdInfo.InfoSite, 1);
            Devices = new DeviceInventory(this);
            Debug = new CompasDebug(this);
            LogMgr = new ZalmeMex.Features.Log.LogMgr();
            Time = new ZalmeMex.TimeLib.Time(this);
            // Physical CAN channels are discovered first because the logical channels are
            // configured from that list.
            PhysicalCANChannels = PhysicalCANChannel.DiscoverPhysicalCANChannels(this, possibleCANDrivers);
            CANChannels = LogicalCANChannel.ConfigureLogicalCANChannels(this, PhysicalCANChannels);
            Snmp = new ZalmeMex.SnmpLib.Snmp(this);
            SnmpTrapManager = new ZalmeMex.SnmpDevices.SnmpTrapMgr(this);
            TelnetServer = new ZalmeMex.Telnet.ServerTelnetD(this);
            CompasMqttBroker = new ZalmeMex.Features.Mqtt.CompasMqttBroker(this);
            NetConnection = new ZalmeMex.OperatingSystem.NetConnection(this);
            CompasMqtt = new ZalmeMex.Features.Mqtt.CompasMqtt(this);
            Authenticator = new Authenticator(this);
            XmlEventPoster = new XmlEventPoster(this);
            MailerInfo = new ZalmeMex.Mailer.MailerInfo(this);
            MyLicense = new ZalmeMex.Registration.MyLicence(this);
            Webserver = new ZalmeMex.WebSrv.WebServer(this);
            NetworkConfig = new ZalmeMex.Features.Network.NetworkConfig(this);
            WaitTicks = new WaitTicks();
            CompasStoredStates = new CompasStoredStates(this);
            ElementDataRecords = new List<ElementDataRecord>();

          

            // Every content generator and the manual are created after Webserver, and each one
            // calls its own set-up right after creation.
            HtmlGenerator = new ZalmeMex.WebSrv.Content.HtmlGenerator(this);
            HtmlGenerator.SetUpWebServer();
            DojoGenerator = new ZalmeMex.WebSrv.Content.DojoGenerator(this);
            DojoGenerator.SetUpWebServer();
            XMLGenerator = new ZalmeMex.WebSrv.Content.XmlGenerator(this);
            XMLGenerator.SetUpWebServer();
            TxtGenerator = new ZalmeMex.WebSrv.Content.TxtGenerator(this);
            TxtGenerator.SetUpWebServer();
            Manual = new Manual(this);
            Manual.SetUpWebserver();

            // The PLC variable table starts empty. The public setter can later replace it,
            // including with null.
            TablePlcVariable = new List<PlcVariable>();
        }

        
        /// <summary>
        /// Goes to node in XML doc; node name corresopnds to xpath; ex:evnt/alarms ou dino['@id=1']/dino['@id=2']; USING CULTUREINFO ENGLISH (US)
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="xpath"></param>
        /// <returns>XmlReader</returns>
        public XmlReader GetXMLReaderAndGoToXpath(String filepath, String xpath)
        {
            // Returns null when the file is absent, when any segment is not found, or on an
            // exception. Otherwise the caller receives an open reader positioned on the last
            // matched element and must close it.
            XmlReader xreader = null;
            try
            {
                if (System.IO.File.Exists(filepath))
                {         
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Fragment conformance lets the reader accept a file with more than one
                    // top-level element.
                    settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                    settings.IgnoreWhitespace = true;
                    settings.IgnoreComments = true;
                    settings.CloseInput = true; // the reader closes the file it was given
                    xreader = XmlReader.Create(System.IO.File.OpenRead(filepath), settings);

                    // A leading slash is dropped, so "/evnt/alarms" and "evnt/alarms" both split
                    // into ["evnt", "alarms"].
                    if (xpath.StartsWith("/"))
                        xpath = xpath.Substring(1);
                    
                    String[] xpathTab = xpath.Split('/');
                    // An empty path, or just "/", returns the reader before the first node without
                    // moving it.
                    if (xpathTab[0] == "")
                        return xreader;
                    
                    for (int i = 0; i < xpathTab.Length;i++ )
                    {
                        Int32 id = -1;
                        String elementName = xpathTab[i];
                        // A segment may carry an id filter in the form name[@id=N]. For
                        // "dino[@id=12]", Pos is 4, the text after "[@id=" is "12]", the last
                        // character is cut to leave "12", and the element name becomes "dino".
                        Int32 Pos = xpathTab[i].IndexOf("[@id=");
                        if ((Pos != -1) && xpathTab[i].EndsWith("]"))
                        {
                            String idFound = xpathTab[i].Substring(Pos + "[@id=".Length);
                            idFound = idFound.Substring(0, idFound.Length - 1);
                            SomeFunctions.TryParseAndWriteInt(idFound, ref id, false, 0,Int32.MaxValue);
                            elementName = xpathTab[i].Substring(0, Pos);
                        }

                        bool found = false;
                        while (!found)
                        {
                            // ReadToFollowing searches forward in document order, not only among
                            // the children of the previous match. A later segment can therefore
                            // match an element outside the one found before it.
                            if (xreader.ReadToFollowing(elementName) == false)
                            {
                                xreader.Close();
                                return null;
                            }

                            if (id != -1)
                            {
                                String att = xreader.GetAttribute("id");
                                // The id attribute is compared as text against the id formatted
                                // with the shared culture, so an attribute written as "012" does
                                // not match id 12. A non-matching element is skipped and the
                                // search moves on to the next element with the same name.
                                if (att == id.ToString(CompasStaticVars.TheCultureInfo))
                                    found = true;
                                // A "site" segment with an id filter is taken at its first
                                // occurrence, whatever its id attribute holds.
                                if (elementName == "site") // always OK because site is very friable !!!!
                                    found = true;
                            }
                            else
                                found = true;                        
                        }                          
                    }
                }
                return xreader;
            }
            catch (System.Exception e)
            {
                if (xreader != null)
                    xreader.Close();
                Debug.AddToListExceptions(e);
                return null;
            }
        }


        /// <summary>
        /// Full path of a file or folder of the flash folder; subPath starts with a separator
        /// (ex: "\\records\\" gives FlashPath + "\\records\\").
        /// </summary>
        public String GetFullPath(String subPath)
        {
            return CompasStaticVars.FlashPath + subPath;
        }

        /// <summary>
        /// The folder of the user's own web files (the custom pages), made when missing.
        /// </summary>
        public String FlashPathUserWebsite
        {
            get
            {
                String path = GetFullPathUser("\\website");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The folder of the user's certificates (the HTTPS server's .pem files), made when missing.
        /// </summary>
        public String FlashPathUserCertificate
        {
            get
            {
                String path = GetFullPathUser("\\certificate");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The system folder of the flash folder (drivers and tools of the controller), made when
        /// missing.
        /// </summary>
        public String FlashPathSystem
        {
            get
            {
                String path = GetFullPath("\\system");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Full path of a file or folder of the user flash folder; subPath starts with a
        /// separator (ex: "\\firmware\\" gives FlashPath + "\\user\\firmware\\").
        /// </summary>
        public String GetFullPathUser(String subPath)
        {
            return CompasStaticVars.FlashPath + "\\user" + subPath;
        }

        /// <summary>
        /// returns the configuration file path. Settles for the first configuration file in FLASH\\Factory if not present in FLASH\\user
        /// </summary>
        /// <returns>the configuration file path (ex: D:Compas\\Flash\\User\\configuration_B250.xml) if found, or an empty string</returns>
        public String GetXMLConfigurationFilePath()
        {
            // The User copy always takes precedence over any Factory file. An empty string means
            // no file was found or the folder listing failed.
            String path = CompasStaticVars.FlashPath + "\\User\\configuration.xml";
            try
            {
                if (System.IO.File.Exists(path))
                    return path;
                else
                {
                    if (System.IO.Directory.Exists(CompasStaticVars.FlashPath + "\\Factory"))
                    {
                        try
                        {
                            // The Factory fallback returns the first file whose full path contains
                            // "configuration" and ends with ".xml". Both tests are case-sensitive,
                            // and Directory.GetFiles gives no ordering guarantee, so the choice
                            // among several candidates is not fixed.
                            String[] list = System.IO.Directory.GetFiles(CompasStaticVars.FlashPath + "\\Factory");
                            for (int i = 0; i < list.Length; i++)
                            {
                                if (list[i].IndexOf("configuration") != -1)
                                    if (list[i].EndsWith(".xml"))
                                        return list[i];
                            }
                            return "";
                        }
                        catch
                        {
                            return "";
                        }
                    }
                    return "";
                }
            }
            catch (System.Exception e)
            {
                Debug.AddToListExceptions(e);
                return "";
            }
        }


        /// <summary>
        /// returns the custom element file path. Settles for the first custom element file in FLASH\\Factory if not present in FLASH\\user
        /// </summary>
        /// <returns>the custom element file path (ex: D:Compas\\Flash\\User\\custom_element_B250.xml) if found, or an empty string</returns>
        public String GetXMLCustomElementsFilePath()
        {
            String path = CompasStaticVars.FlashPath + "\\User\\custom_elements.xml";
            try
            {
                if (System.IO.File.Exists(path))
                    return path;
                else
                {
                    if (System.IO.Directory.Exists(CompasStaticVars.FlashPath + "\\Factory"))
                    {
                        try
                        {
                            // Same rule as the configuration lookup: the first path containing
                            // "custom_elements" and ending with ".xml", tested case-sensitively
                            // and in the order GetFiles returns.
                            String[] list = System.IO.Directory.GetFiles(CompasStaticVars.FlashPath + "\\Factory");
                            for (int i = 0; i < list.Length;i++ )
                            {
                                if (list[i].IndexOf("custom_elements") != -1)
                                    if (list[i].EndsWith(".xml"))
                                        return list[i];                                    
                            }
                            return "";
                        }
                        catch
                        {
                            return "";
                        }
                    }
                    return "";
                }
            }
            catch (System.Exception e)
            {
                Debug.AddToListExceptions(e);
                return "";
            }
        }

        /// <summary>
        /// Returns an empty string when the file is absent but null on an exception, so callers
        /// must handle both.
        /// </summary>
        public String GetFilePathEventsFlat()
        {
            String pathf = CompasStaticVars.FlashPath + "\\User\\events_flat.xml";
            try
            {
                if (System.IO.File.Exists(pathf))
                    return pathf;
                
                return "";
            }
            catch (System.Exception e)
            {
                Debug.AddToListExceptions(e);
                return null;
            }
        }

        /// <summary>
        /// Returns an empty string when the file is absent but null on an exception, so callers
        /// must handle both.
        /// </summary>
        public String GetFilePathEventsOld()
        {
            String patho = CompasStaticVars.FlashPath + "\\User\\events.xml";
            try
            {
                if (System.IO.File.Exists(patho))
                    return patho;

                return "";
            }
            catch (System.Exception e)
            {
                Debug.AddToListExceptions(e);
                return null;
            }
        }


        /// <summary>
        /// returns the DataRecords file path (ex: c:\COMPAS_FLASH\User\data_records.xml)
        /// </summary>
        /// <returns>The DataRecords file path (ex: c:\COMPAS_FLASH\User\data_records.xml). Null if an exception occurs.</returns>
        public String GetXMLDocDataRecordsUserFilePath()
        {
            // No Factory fallback here; only the User folder is checked.
            String pathf = CompasStaticVars.FlashPath + "\\User\\data_records.xml";
            try
            {
                if (System.IO.File.Exists(pathf))
                    return pathf;
                return "";
            }
            catch (System.Exception e)
            {
                Debug.AddToListExceptions(e);
                return null;
            }
        }


        /// <summary>
        /// set up the CompasStaticVars.FlashPath variable (ex: "\\FlashDisk";"D:\\COMPAS_FLASH";"\\NOR Flash")
        /// </summary>
        public void UpdateFlashPath()
        {
            // FlashPath must be set before any of the file path lookups run, since they all build
            // on it. On the compact framework no folders are created; "\\FlashDisk" is chosen
            // whenever "\\NOR Flash" is absent.
            if (CompasStaticVars.IsRunningOnCf)
            {
                if (System.IO.Directory.Exists("\\NOR Flash"))
                    CompasStaticVars.FlashPath = "\\NOR Flash";
                else
                    CompasStaticVars.FlashPath = "\\FlashDisk";
            }
            else
            {
                // PC, emulator and unit-test modes use a fixed folder on drive C and create it
                // with its user, factory and user\firmware subfolders. The parent is created
                // before each child.
                if (CompasStaticVars.CompasMode == CompasMode.Pc ||
                    CompasStaticVars.CompasMode == CompasMode.PcEmulator ||
                    CompasStaticVars.CompasMode == CompasMode.UnitTest)
                {
                    if (!System.IO.Directory.Exists("c:\\COMPAS_FLASH"))
                        System.IO.Directory.CreateDirectory("c:\\COMPAS_FLASH");

                    if (!System.IO.Directory.Exists("c:\\COMPAS_FLASH\\user"))
                        System.IO.Directory.CreateDirectory("c:\\COMPAS_FLASH\\user");

                    if (!System.IO.Directory.Exists("c:\\COMPAS_FLASH\\factory"))
                        System.IO.Directory.CreateDirectory("c:\\COMPAS_FLASH\\factory");

                    if (!System.IO.Directory.Exists("c:\\COMPAS_FLASH\\user\\firmware"))
                        System.IO.Directory.CreateDirectory("c:\\COMPAS_FLASH\\user\\firmware");

                    CompasStaticVars.FlashPath = "c:\\COMPAS_FLASH";
                }
                else
                {
                    // Any other desktop mode uses "..", which resolves against the current working
                    // directory, so the storage location moves with the launch folder.
                    CompasStaticVars.FlashPath = "..";

                    if (!System.IO.Directory.Exists(CompasStaticVars.FlashPath))
                        System.IO.Directory.CreateDirectory(CompasStaticVars.FlashPath);

                    if (!System.IO.Directory.Exists(CompasStaticVars.FlashPath + "\\user"))
                        System.IO.Directory.CreateDirectory(CompasStaticVars.FlashPath + "\\user");

                    if (!System.IO.Directory.Exists(CompasStaticVars.FlashPath + "\\factory"))
                        System.IO.Directory.CreateDirectory(CompasStaticVars.FlashPath + "\\factory");

                    if (!System.IO.Directory.Exists(CompasStaticVars.FlashPath + "\\user\\firmware"))
                        System.IO.Directory.CreateDirectory(CompasStaticVars.FlashPath + "\\user\\firmware");
                }
            }
        }

        /// <summary>
        /// number of data records sizes added (seconds)
        /// </summary>
        /// <returns>number of data records sizes added (seconds)</returns>
        public int GetSizeRecordsSeconds()
        {
            // Returns zero for an empty list. The sum uses unchecked int arithmetic by default, so
            // it wraps instead of throwing on overflow.
            int size = 0;

            for (int i = 0; i < ElementDataRecords.Count; i++)
                size += ElementDataRecords[i].SizeLastSeconds;

            return size;
        }

        /// <summary>
        /// number of data records sizes added (minutes)
        /// </summary>
        /// <returns>number of data records sizes added (minutes)</returns>
        public int GetSizeRecordsMinutes()
        {
            // Returns zero for an empty list. The sum is unchecked int arithmetic.
            int size = 0;

            for (int i = 0; i < ElementDataRecords.Count; i++)
                size += ElementDataRecords[i].SizeLastMinutes;

            return size;
        }

        /// <summary>
        /// number of data records sizes added (hours)
        /// </summary>
        /// <returns>number of data records sizes added (hours)</returns>
        public int GetSizeRecordsHours()
        {
            // Returns zero for an empty list. The sum is unchecked int arithmetic.
            int size = 0;

            for (int i = 0; i < ElementDataRecords.Count; i++)
                size += ElementDataRecords[i].SizeLastHours;

            return size;
        }

        /// <summary>
        /// number of data records sizes added (days)
        /// </summary>
        /// <returns>number of data records sizes added (days)</returns>
        public int GetSizeRecordsDays()
        {
            // Returns zero for an empty list. The sum is unchecked int arithmetic.
            int size = 0;

            for (int i = 0; i < ElementDataRecords.Count; i++)
                size += ElementDataRecords[i].SizeLastDays;
            return size;
        }
    }
}
