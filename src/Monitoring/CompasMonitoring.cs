/*
 * Owns the shared CompasGlobals and runs the start and stop sequences of the monitoring
 * application. The constructors build the globals from a list of CAN drivers, either given
 * directly or taken from a platform, and can set core feature options afterwards. StartApplication
 * runs a fixed sequence: BSP version, memory, flash files, RTC, hardware detection, users,
 * license, translations and inventory. It then reads ports and the site emulation choice from the
 * arguments, prints console banners, and starts the server and worker threads. StopApplication
 * stops threads and servers, and InitJobRefresh logs the cold-start event and resets the record
 * shift timers.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Features.Platform;
using ZalmeMex.OperatingSystem;
using ZalmeMex.OsPlatform;
using ZalmeMex.Strings;

namespace ZalmeMex.Monitoring
{
public class CompasMonitoring
{
    /// <summary>
    /// Every member here reads this field, and the CompasGlobals property returns the same object.
    /// </summary>
    public CompasGlobals CompasMonitoringGlobals;


    public CompasMonitoring(List<ZalmeMex.Features.CanBus.ICanDriverPhy> possibleCanDrivers)
    {
        // The other constructors chain here, so the globals exist once any constructor returns.
        CompasMonitoringGlobals = new CompasGlobals(possibleCanDrivers);
    }

    /// <summary>
    /// The platform gives the CAN drivers it holds.
    /// </summary>
    public CompasMonitoring(IOsPlatform osPlatform)
        : this(osPlatform.CanDriversPhy)
    {
    }

    /// <summary>
    /// The platform gives the CAN drivers it holds; the options say which core features the
    /// Features files make (CompasGlobals.CoreOptions).
    /// </summary>
    public CompasMonitoring(IOsPlatform osPlatform, CoreFeaturesOptions coreFeaturesOptions)
        : this(osPlatform)
    {
        // Set only after the chained constructors have built the globals; the options are not
        // passed to the CompasGlobals constructor.
        CompasMonitoringGlobals.CoreOptions = coreFeaturesOptions;
    }

    /// <summary>
    /// The globals under the name the Features files read them.
    /// </summary>
    public CompasGlobals CompasGlobals
    {
        // Same object as the CompasMonitoringGlobals field, under a second name.
        get { return CompasMonitoringGlobals; }
    }

    /// <summary>
    /// An extension (another product's features) makes and registers its own features on the
    /// globals.
    /// </summary>
    public void AddFeatures(ZalmeMex.Features.Feature.ICompasFeatureExtender extender)
    {
        // The extender gets the same globals object the application runs on.
        extender.InitFeatures(CompasMonitoringGlobals);
    }

    public void StartApplication(string[] args )
    {
        // An exception that no inner block catches ends startup here. It is written to the console
        // and the remaining steps are skipped, and threads already started are not stopped.
        try
        {
            int os = 0;
            int major = 0;
            int minor = 0;

            CompasMonitoringGlobals.Debug.AddToListDebug("Starting Application");
            // The BSP query runs only in Cf mode and uses the first physical CAN channel. Any
            // failure, including an empty channel collection, is swallowed.
            if (CompasStaticVars.CompasMode == CompasMode.Cf)
            {
                try
                {
                    CompasMonitoringGlobals.PhysicalCANChannels[0].OsGetBspVersionInfoWithKernel(ref os, ref major, ref minor);
                }
                catch
                {
                }
            }

            string Bspstr = "";

            // Only os equal to 1 gives a version string. The low 16 bits of minor are the minor
            // number, and the high 16 bits add a B suffix when nonzero: major 5 with minor
            // 0x00020003 gives "5.3B2".
            if (os != 1) Bspstr = "UNKNOWN";
            else
            {
                Bspstr = Bspstr + major.ToString(CompasStaticVars.TheCultureInfo) + ".";
                Bspstr = Bspstr + (minor & 0xffff).ToString(CompasStaticVars.TheCultureInfo);
                if ((minor >> 16) != 0) Bspstr = Bspstr + "B" + (minor >> 16).ToString(CompasStaticVars.TheCultureInfo);
            }

            // Holds UNKNOWN in every mode other than Cf, and also in Cf when the query fails
            // before os becomes 1.
            CompasMonitoringGlobals.BspVersion = Bspstr;

            // setting free memory
            CompasMonitoringGlobals.Debug.AddToListDebug("Setting Program Memory");
            WinceApi.SetProgramMemory();


            // Detecting Flash Folder
            CompasMonitoringGlobals.Debug.AddToListDebug("Detecting Flash Folder");
            CompasMonitoringGlobals.UpdateFlashPath();

            // Loading Flash Files
            CompasMonitoringGlobals.Debug.AddToListDebug("Loading Flash Files");
            ZalmeMex.Equipments.EquipmentConfig.LoadAllFilesAtStartup(CompasMonitoringGlobals);


            // Check RTC
            CompasMonitoringGlobals.Debug.AddToListDebug("Checking RTC");
            CompasMonitoringGlobals.Time.CorrectRtcBugIfNecessary();

            // Detecting Ethernet Chip
            CompasMonitoringGlobals.Debug.AddToListDebug("Detecting Hardware Platform");
            // The hardware platform is inferred from the Ethernet chip name. A name starting with
            // "AX" selects the first PXA value and chip name, and any other name selects the
            // second.
            if (CompasMonitoringGlobals.NetConnection.EthernetChip.StartsWith("AX"))
            {
                CompasStaticVars.ThePXA = CompasStaticVars.PXA.PXA300;
                CompasStaticVars.EthChipName = "AX887961";
            }
            else
            {
                CompasStaticVars.ThePXA = CompasStaticVars.PXA.PXA270;
                CompasStaticVars.EthChipName = "DM90001";
            }

            // init users
            CompasMonitoringGlobals.Debug.AddToListDebug("Initialising Default Users");
            CompasMonitoringGlobals.Authenticator.Init();

            // Loading License
            CompasMonitoringGlobals.Debug.AddToListDebug("Loading License");
            CompasMonitoringGlobals.MyLicense.UpdateLicence();

            // Language
            CompasMonitoringGlobals.Debug.AddToListDebug("Creating Translation Dictionnary");
            Strings.CStr.CreateEmptyDico();
            CompasMonitoringGlobals.Debug.AddToListDebug("Loading Translation Dictionnary");
            Strings.CStr.LoadDico();

            // Inventory
            CompasMonitoringGlobals.Debug.AddToListDebug("Loading Inventory");
            CompasMonitoringGlobals.Devices.LoadInventory();

            CompasMonitoringGlobals.Debug.AddToListDebug("Managing Unlinked Nodes");
            CompasMonitoringGlobals.Devices.ManageUnlinkNodes(false);

            // Physical Inventory
            if (CompasMonitoringGlobals.MyLicense.HasOption(ZalmeMex.Elements.SomeEnum.LicOptions.UnderDev))
            {
                CompasMonitoringGlobals.Debug.AddToListDebug("Loading Physical Inventory");
                CompasMonitoringGlobals.Physical.LoadInventory();
            }

            // Start Decode Can
            CompasMonitoringGlobals.Debug.AddToListDebug("Starting Thread DecodeCanMsg");
            // CAN message decoding starts before the servers, site emulation and device discovery.
            CompasMonitoringGlobals.Threads.ThreadDecodeCanMsg.Start();

            // Final Touch !
            if (CompasStaticVars.CompasMode == CompasMode.PcEmulator)
            {
                Console.WriteLine("*** COMP@S : THE FENDAZO MONITORING SYSTEM ***\r\n\r\n");

                Console.WriteLine("Comp@s Emulator is starting...");
                Console.WriteLine("To stop the emulator, just close this console window");
                Console.WriteLine("\r\n");
            }
            else if (CompasStaticVars.CompasMode == CompasMode.Pc)
            {
                Console.WriteLine("*** COMP@S : THE FENDAZO MONITORING SYSTEM ***\r\n\r\n");

                Console.WriteLine("Comp@s PC is starting...");
                Console.WriteLine("To stop the monitoring application, just close this console window");
                Console.WriteLine("\r\n");
            }


            // Stays 0 unless a system number is read from args or the console, and is then passed
            // to InitId as 0.
            uint siteEmulationId = 0;
            if (CompasStaticVars.CompasMode == CompasMode.PcEmulator)
            {
                CompasMonitoringGlobals.Debug.AddToListDebug("Creating Site Emulator");
                // The site emulator exists only in PcEmulator mode. It is created before the
                // arguments are read, so the LIST choice below can print its list.
                CompasMonitoringGlobals.SiteEmulator = new ZalmeMex.Emulation.Site.SiteEmulation(CompasMonitoringGlobals);
            }

            // Arguments by position: web server port, then SNMP agent port, then either LIST or a
            // site emulation number; "8080 1161 3" sets both ports and system 3. A value that
            // fails to parse is logged, and the earlier value is kept, so a port keeps what the
            // server object already held.
            if (args != null)
            {
                if (args.Length > 0)
                {
                    uint portvalue = 0;

                    try
                    {
                        portvalue = uint.Parse(args[0]);
                        CompasMonitoringGlobals.Webserver.Port = (int)portvalue;
                    }
                    catch (Exception ex)
                    {
                        CompasMonitoringGlobals.Debug.AddToListExceptions(ex);

                        Console.WriteLine("Wrong Argument, Web Server starting on port 80");
                    }

                    if (args.Length > 1)
                    {
                        try
                        {
                            portvalue = uint.Parse(args[1]);
                            CompasMonitoringGlobals.Snmp.AgentPort = (int)portvalue;
                        }
                        catch (Exception ex)
                        {
                            CompasMonitoringGlobals.Debug.AddToListExceptions(ex);

                            Console.WriteLine("Wrong Argument, SNMP Agent starting on port 161");
                        }
                    }
                }

                // This check sits outside the args.Length > 0 block but inside the null check, so
                // a null args skips all parsing, leaving both ports unchanged and the system at 0.
                if (args.Length > 2)
                {
                    // With LIST the user types the number on the console. Without a site emulator
                    // nothing is listed, but the prompt still appears.
                    if (args[2] == "LIST")
                    {
                        if (CompasMonitoringGlobals.SiteEmulator != null)
                            CompasMonitoringGlobals.SiteEmulator.DisplayListOfAvailableSiteEmulations();
                        Console.WriteLine("\r\n");
                        Console.WriteLine("Please enter your choice : ");
                        string userInput = Console.ReadLine();
                        try
                        {
                            // A non-numeric or negative entry throws; the exception is logged and
                            // system 0 is kept.
                            siteEmulationId = uint.Parse(userInput);
                        }
                        catch (Exception ex)
                        {
                            CompasMonitoringGlobals.Debug.AddToListExceptions(ex);

                            Console.WriteLine("Wrong Argument, Invalid System Number - starting default system");
                            // default Site
                        }
                    }
                    else
                    {
                        try
                        {
                            siteEmulationId = uint.Parse(args[2]);
                        }
                        catch (Exception ex)
                        {
                            CompasMonitoringGlobals.Debug.AddToListExceptions(ex);

                            Console.WriteLine("Wrong Argument, Invalid System Number");
                            // default Site
                        }
                    }
                }
            }

            if (CompasStaticVars.CompasMode == CompasMode.PcEmulator)
            {
                CompasMonitoringGlobals.Debug.AddToListDebug("Initializing Emulation");
                // Runs only in PcEmulator mode, with the number chosen above or 0.
                if (CompasMonitoringGlobals.SiteEmulator != null)
                    CompasMonitoringGlobals.SiteEmulator.InitId(siteEmulationId);
            }

            // Both emulator modes print a testing banner, Pc mode prints a connecting banner with
            // the same port details, and Cf mode prints nothing.
            if (CompasStaticVars.CompasMode == CompasMode.PcEmulator || CompasStaticVars.CompasMode == CompasMode.CfEmulator)
            {
                Console.WriteLine("\r\n");
                Console.WriteLine("\r\n");
                Console.WriteLine("TESTING WEB INTERFACE");

                // Port 80 is the HTTP default, so the URL omits it; any other port is appended.
                if (CompasMonitoringGlobals.Webserver.Port == 80)
                    Console.WriteLine("* Url: http://127.0.0.1");
                else
                    Console.WriteLine("* Url http://127.0.0.1:" + CompasMonitoringGlobals.Webserver.Port.ToString(CompasStaticVars.TheCultureInfo));

                Console.WriteLine("* Default login:     admin");
                Console.WriteLine("* Default password:  compas");
                
                Console.WriteLine("\r\n");
                Console.WriteLine("TESTING SNMP agent");

                Console.WriteLine("* Address: 127.0.0.1  (port is " + CompasMonitoringGlobals.Snmp.AgentPort.ToString(CompasStaticVars.TheCultureInfo) + ")");
                Console.WriteLine("* Read Community  :  admin:compas");
                Console.WriteLine("* Write Community :  admin:compas");

                Console.WriteLine("\r\n");
                Console.WriteLine("THIS EMULATOR IS THE PROPERTY OF FENDAZO");
                Console.WriteLine("PLEASE DO NOT DISTRIBUTE IT WITHOUT AUTORIZATION");
            }
            else if (CompasStaticVars.CompasMode == CompasMode.Pc)
            {
                Console.WriteLine("CONNECTING WEB INTERFACE");

                if (CompasMonitoringGlobals.Webserver.Port == 80)
                    Console.WriteLine("* Url: http://127.0.0.1");
                else
                    Console.WriteLine("* Url http://127.0.0.1:" + CompasMonitoringGlobals.Webserver.Port.ToString(CompasStaticVars.TheCultureInfo));

                Console.WriteLine("--- You can use also your hostname or your network ip.");
                Console.WriteLine("--- If the firewall is open you can access from other network computers \r\r");

                Console.WriteLine("* Default login:     admin");
                Console.WriteLine("* Default password:  compas");

                Console.WriteLine("\r\n");
                Console.WriteLine("TESTING SNMP agent");

                Console.WriteLine("* Address: 127.0.0.1  (port is " + CompasMonitoringGlobals.Snmp.AgentPort.ToString(CompasStaticVars.TheCultureInfo) + ")");
                Console.WriteLine("* Read Community  :  admin:compas");
                Console.WriteLine("* Write Community :  admin:compas");

                Console.WriteLine("\r\n");
                Console.WriteLine("THIS MONITORING APPLICATION IS THE PROPERTY OF FENDAZO");
                Console.WriteLine("FENDAZO IS MEMBER OF THE EVLALIX");
                Console.WriteLine("PLEASE DO NOT DISTRIBUTE IT WITHOUT AUTORIZATION");
            }

            // Run Web Server Thread
            CompasMonitoringGlobals.Debug.AddToListDebug("Starting Web Server");
            // Unlike the SNMP start just below, a failure here reaches the outer catch and skips
            // every later step.
            CompasMonitoringGlobals.Threads.ThreadWebServer.Start();
            
            // Run Snmp Server Thread
            try
            {
                // Wrapped on its own, so an SNMP agent failure is logged and startup goes on.
                CompasMonitoringGlobals.Debug.AddToListDebug("Starting Snmp Agent");
                CompasMonitoringGlobals.Threads.ThreadSnmpAgent.Start();
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
            }

            // Run Modbus Slave Thread
            if (CompasMonitoringGlobals.MyLicense.HasOption(ZalmeMex.Elements.SomeEnum.LicOptions.Modbus) || CompasStaticVars.CompasMode == CompasMode.PcEmulator)
            {
                CompasMonitoringGlobals.Debug.AddToListDebug("Starting Modbus Slave Agent");
                CompasMonitoringGlobals.Threads.ThreadModbusSlave.Start();
            }

            // Run Modbus Master Thread
            CompasMonitoringGlobals.Debug.AddToListDebug("Starting Modbus Master Agent");
            CompasMonitoringGlobals.Threads.ThreadModbusMaster.Start();

            // Run Telnet Server Thread
            CompasMonitoringGlobals.Debug.AddToListDebug("Starting Telnet Server");
            CompasMonitoringGlobals.Threads.ThreadTelnetServer.Start();

            // Run Mqtt Broker
            CompasMonitoringGlobals.Debug.AddToListDebug("Starting Mqtt Broker");
            CompasMonitoringGlobals.CompasMqttBroker.InitIfnot();

            // Sending SNMP Cold Trap
            CompasMonitoringGlobals.Debug.AddToListDebug("Sending SNMP Cold Trap");
            CompasMonitoringGlobals.Snmp.SendTrapColdStart();
             
            // Init Job and RecordsRefreshCounter   

            CompasMonitoringGlobals.Debug.AddToListDebug("Init Job Refresh Variables");
            // Logs the start event and sets the record timers before the scheduled-task thread
            // starts.
            InitJobRefresh();

            // start process of scheduled tasks
            CompasMonitoringGlobals.Debug.AddToListDebug("Start Task 'ProcessScheduled'");
            CompasMonitoringGlobals.Threads.ThreadProcessScheduledTasks.Start();
            
            if (CompasMonitoringGlobals.Site.EquNodeEmulator != null)
            {
                CompasMonitoringGlobals.Site.EquNodeEmulator.InitTableAll();
            }

            CompasMonitoringGlobals.Debug.AddToListDebug("Start Task 'Can Device Discovery'");
            CompasMonitoringGlobals.Threads.StartCanDeviceDiscovery();

            // starting Thread Xml
            CompasMonitoringGlobals.Debug.AddToListDebug("Start Task 'Xml Posting'");
            CompasMonitoringGlobals.Threads.ThreadXmlPosting.Start();

            CompasMonitoringGlobals.Debug.AddToListDebug("Start Task 'Email Sending'");
            CompasMonitoringGlobals.Threads.ThreadSendEmails.Start();

            CompasMonitoringGlobals.Debug.AddToListDebug("Start Task 'One Wire Device Polling'");
            CompasMonitoringGlobals.Threads.ThreadOneWireDevice.Start();

            CompasMonitoringGlobals.Debug.AddToListDebug("Start Task 'MQTT'");
            CompasMonitoringGlobals.Threads.ThreadMqtt.Start();

            CompasMonitoringGlobals.Debug.AddToListDebug("Start Task 'Automatic Save Events'");
            CompasMonitoringGlobals.Threads.ThreadAutomaticSaveFiles.Start();


            // Logged only when every step above ran without an exception reaching the outer catch.
            CompasMonitoringGlobals.Debug.AddToListDebug("Application succesfully started");
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    public void StopApplication()
    {
        // Threads are stopped first. Then the Modbus slave loop flag is cleared and each server is
        // stopped, and the Modbus slave object is disposed last, only if one exists.
        CompasMonitoringGlobals.Threads.StopAllThreads();

        CompasMonitoringGlobals.Threads.KeepRunningModbusSlave = false;

        CompasMonitoringGlobals.Webserver.Terminate();
        CompasMonitoringGlobals.Snmp.Stop();
        CompasMonitoringGlobals.CompasMqtt.Stop();
        CompasMonitoringGlobals.TelnetServer.Stop();
        CompasMonitoringGlobals.CompasMqttBroker.Stop();

        if (CompasMonitoringGlobals.TheModbusSlave != null)
            CompasMonitoringGlobals.TheModbusSlave.Dispose();
    }

    public void InitJobRefresh()
    {
        // Init the jobs counters
        CompasMonitoringGlobals.Site.AddEvent(new ZalmeMex.Elements.ElementEvent(CompasMonitoringGlobals.Site.GetUniqueEventId(), "Comp@s Monitoring Started", ZalmeMex.Elements.SomeEnum.SeverityType.Major, ZalmeMex.Elements.SomeEnum.EventType.ColdStart));

        // All four record shift times start 10 seconds ahead of now. Each reads DateTime.Now
        // separately, so they can differ by a few ticks.
        CompasMonitoringGlobals.RecordsLastShiftSeconds = DateTime.Now.AddSeconds(10);
        CompasMonitoringGlobals.RecordsLastShiftMinutes = DateTime.Now.AddSeconds(10);
        CompasMonitoringGlobals.RecordsLastShiftHours = DateTime.Now.AddSeconds(10);
        CompasMonitoringGlobals.RecordsLastShiftDays = DateTime.Now.AddSeconds(10);

        // Environment.TickCount is milliseconds since system start as an int, and it wraps to
        // negative after about 24.9 days.
        CompasMonitoringGlobals.TickStartMax = Environment.TickCount;
    }
}
}
