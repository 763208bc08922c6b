/*
 * Reads the program's command-line arguments at feature start-up and turns them into settings: web
 * server port, SNMP agent port, selected site emulation and an optional flash path. On a PC it
 * also prints a one-time console banner and, through ShowStartUpMessageIfPc, the local web and
 * SNMP access details. InitFeature runs the decoding, so SetArgs has to be called before the
 * feature is initialised for the arguments to be used. Its behaviour is chosen by
 * PlatformMgr.CompasMode: Cpx skips argument decoding entirely and emulator modes get extra
 * logging and output.
 */
using System;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Threads;
using ZalmeMex.OsPlatform;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Terminal
{
    /// <summary>
    /// Feature that decodes start-up arguments and writes the console messages shown when the
    /// application runs on a PC or in emulation.
    /// </summary>
    public class TerminalMgr : CompasFeature
    {
        /// <summary>
        /// Static, so the banner guard below is shared by every instance in the process.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// Set once the banner has been printed; it is never reset, so the banner appears at most
        /// once per process.
        /// </summary>
        private static bool _infoShown;

        #region Feature Base Class

        public override string FeatureDescription()
        {
            return "Manage terminal command line arguments and information display when starting the application (used only in debug mode or emulation)";
        }

        #endregion

        public TerminalMgr(CompasGlobals compasGlobals)
            : base(compasGlobals, "Terminal Manager")
        {
        }

        #region Args

        /// <summary>
        /// Stays null until SetArgs is called; the decoder treats null as "no arguments".
        /// </summary>
        private string[] _args;

        public string[] Args
        {
            get { return _args; }
            private set { _args = value; }
        }

        /// <summary>
        /// Only stores the array; arguments set after InitFeature has run are not decoded.
        /// </summary>
        public void SetArgs(string[] args)
        {
            Args = args;
        }

        #endregion

        #region SiteEmulationId

        /// <summary>
        /// Left at 0 unless the third argument or the interactive choice supplies a number; Cpx
        /// mode forces 0.
        /// </summary>
        private uint _selectedEmulationId;

        public uint SelectedEmulationId
        {
            get { return _selectedEmulationId; }
            set { _selectedEmulationId = value; }
        }

        /// <summary>
        /// Stays null unless the fourth argument has the FlashPath='...' form.
        /// </summary>
        private string _flashPathInArgs;

        public string FlashPathInArgs
        {
            get { return _flashPathInArgs; }
            private set { _flashPathInArgs = value; }
        }
        #endregion

        public void SetEmulationId(uint id)
        {
            SelectedEmulationId = id;
        }

        protected override void InitFeature()
        {
            DecodeArgsAndAskUserIfNecessary();
        }

        private static void WriteStartupInfoOnConsole()
        {
            // The check and the set happen together under the lock, so two concurrent callers
            // cannot both pass; the printing itself runs outside the lock.
            lock (lockObj)
            {
                if (_infoShown)
                    return;
                _infoShown = true;
            }

            Console.WriteLine("*** COMPAS : THE NORTHBRIDGE LABS MONITORING SYSTEM ***\r\n\r\n");
            Console.WriteLine("COMPAS on PC is starting...");
            Console.WriteLine("To stop Compas, just close this console window");
            Console.WriteLine("\r\n");
        }

        /// <summary>
        /// Expected argument layout is [webPort] [snmpPort] [emulationId or LIST]
        /// [FlashPath='...']. Example: "8080 1161 3 FlashPath='dir'" gives web port 8080, agent
        /// port 1161, emulation 3 and flash path "dir".
        /// </summary>
        private void DecodeArgsAndAskUserIfNecessary()
        {
            // Returns before the arguments are read, so on Cpx none of them take effect.
            if (PlatformMgr.CompasMode == CompasMode.Cpx)
            {
                // No choice on cpx
                CompasGlobals.TerminalMgr.SetEmulationId(0);
                return;
            }

            if (PlatformMgr.CompasMode == CompasMode.Pc || PlatformMgr.CompasMode == CompasMode.PcEmulator)
            {
                // Tools feature mode suppresses the banner even on a PC.
                if (CompasGlobals.FeatureMode != CompasGlobals.EFeatureMode.Tools)
                {
                    WriteStartupInfoOnConsole();
                }
            }

            if (PlatformMgr.CompasMode == CompasMode.PcEmulator || PlatformMgr.CompasMode == CompasMode.CfEmulator)
            {
                CompasGlobals.LogMgr.Logger.Notice("Creating Site Emulator");
            }

            if (Args != null)
            {
                if (Args.Length > 0)
                {
                    // A first argument starting with "-" stops all decoding, so later positional
                    // arguments are ignored as well.
                    if (Args[0].StartsWith("-"))
                        return;

                    try
                    {
                        // uint.Parse throws on text, a minus sign or a value above uint.MaxValue;
                        // the catch logs it and leaves the port as it was.
                        uint port = uint.Parse(Args[0]);
                        CompasGlobals.Webserver.Port = (int)port;
                    }
                    catch (Exception ex)
                    {
                        CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                        Console.WriteLine("Wrong Argument, Web Server starting on port 80");
                    }

                    if (Args.Length > 1)
                    {
                        // Snmp port
                        try
                        {
                            uint port = uint.Parse(Args[1]);
                            CompasGlobals.Snmp.AgentPort = (int)port;
                        }
                        catch (Exception ex)
                        {
                            CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                            Console.WriteLine("Wrong Argument, SNMP Agent starting on port 161");
                        }
                    }
                }

                // Tested outside the Length > 0 block, but any length above 2 is also above 0, so
                // this is reached only when the first argument was decoded.
                if (Args.Length > 2)
                {
                    // The exact string "LIST" switches to an interactive choice instead of reading
                    // a number.
                    if (Args[2] == "LIST")
                    {
                        if (CompasGlobals.SiteEmulator != null)
                        {
                            CompasGlobals.SiteEmulator.DisplayListOfAvailableSiteEmulations();
                        }
                        Console.WriteLine("\r\n");
                        Console.WriteLine("Please enter your choice : ");

                        // ReadLine returns null when input has ended; throwing turns that into the
                        // same path as an unparsable answer, leaving the id unchanged.
                        string id = Console.ReadLine();

                        try
                        {
                            if (id == null)
                            {
                                throw new InvalidOperationException();
                            }
                            SelectedEmulationId = uint.Parse(id);
                        }
                        catch (Exception ex)
                        {
                            CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                            Console.WriteLine("Wrong Argument, Invalid System Number - starting default system");
                        }
                    }
                    else
                    {
                        try
                        {
                            SelectedEmulationId = uint.Parse(Args[2]);
                        }
                        catch (Exception ex)
                        {
                            CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                            Console.WriteLine("Wrong Argument, Invalid System Number");
                        }
                    }
                }
                if (Args.Length > 3)
                {
                    // Both the prefix and a closing quote must be present; any other fourth
                    // argument is ignored.
                    if (Args[3].StartsWith("FlashPath='") && Args[3].EndsWith("'"))
                    {
                        string flashPath = Args[3].Substring("FlashPath='".Length);
                        // Drops the closing quote: "FlashPath='dir'" leaves "dir'" after the
                        // prefix, then "dir".
                        flashPath = flashPath.Remove(flashPath.Length - 1, 1);
                        FlashPathInArgs = flashPath;
                    }
                }
            }
        }

        /// <summary>
        /// Shortens to at most length characters; shorter strings are returned as they are.
        /// </summary>
        private static string Truncate(string source, int length)
        {
            if (source.Length > length)
            {
                source = source.Substring(0, length);
            }
            return source;
        }

        /// <summary>
        /// Writes nothing in Cpx or any mode without a case here. In mass emulation it prints one
        /// table row per emulation; otherwise a block with the local web address, SNMP port and
        /// default credentials.
        /// </summary>
        public void ShowStartUpMessageIfPc()
        {
            switch (PlatformMgr.CompasMode)
            {
                case CompasMode.PcEmulator:
                case CompasMode.CfEmulator:
                    if (CompasThreadsForMassEmulation.MassEmulationMode)
                    {
                        // Uses the emulator's current EmulationId as the index into its info
                        // collection.
                        string name = CompasGlobals.SiteEmulator.SiteEmulationInfos[CompasGlobals.SiteEmulator.EmulationId].Name;
                        string url = "http://127.0.0.1:" + CompasGlobals.Webserver.Port.ToString(StringMgr.TheCultureInfo);

                        // Columns of 5, 60 and 20 characters; the name is cut to 58 so at least
                        // two spaces always separate it from the address, e.g. a 70-character name
                        // keeps its first 58 characters plus 2 padding spaces.
                        Console.WriteLine(
                            CompasGlobals.SiteEmulator.EmulationId.ToString().PadRight(5) +
                            Truncate(name, 58).PadRight(60) +
                            url.PadRight(20));
                    }
                    else
                    {
                        Console.WriteLine("\r\n");
                        Console.WriteLine("\r\n");
                        Console.WriteLine("TESTING WEB INTERFACE");
                        // Port 80 is the default HTTP port, so it is left out of the displayed
                        // address.
                        if (CompasGlobals.Webserver.Port == 80)
                        {
                            Console.WriteLine("* Url: http://127.0.0.1");
                        }
                        else
                        {
                            Console.WriteLine("* Url http://127.0.0.1:" + CompasGlobals.Webserver.Port.ToString(StringMgr.TheCultureInfo));
                        }

                        Console.WriteLine("* Default login:     " + AuthenticationMgr.DefaultAdmin);
                        Console.WriteLine("* Default password:  " + AuthenticationMgr.DefaultAdminPassword);

                        Console.WriteLine("\r\n");

                        Console.WriteLine("TESTING SNMP agent");
                        Console.WriteLine("* Address: 127.0.0.1  (port is " + CompasGlobals.Snmp.AgentPort.ToString(StringMgr.TheCultureInfo) + ")");
                        Console.WriteLine("* Read Community  :  " + AuthenticationMgr.DefaultAdmin + ":" + AuthenticationMgr.DefaultAdminPassword);
                        Console.WriteLine("* Write Community :  " + AuthenticationMgr.DefaultAdmin + ":" + AuthenticationMgr.DefaultAdminPassword);

                        Console.WriteLine("\r\n");

                        Console.WriteLine("THIS EMULATOR APPLICATION IS THE PROPERTY OF NORTHBRIDGE LABS");
                        Console.WriteLine("NORTHBRIDGE LABS IS MEMBER OF THE ELROTRO GROUP");
                        Console.WriteLine("PLEASE DO NOT DISTRIBUTE IT WITHOUT AUTHORIZATION");
                    }
                    break;
                // Same details as the emulator block, plus a note that the server is reachable
                // from the network.
                case CompasMode.Pc:
                    Console.WriteLine("CONNECTING WEB INTERFACE");
                    if (CompasGlobals.Webserver.Port == 80)
                    {
                        Console.WriteLine("* Url: http://127.0.0.1");
                    }
                    else
                    {
                        Console.WriteLine("* Url http://127.0.0.1:" + CompasGlobals.Webserver.Port.ToString(StringMgr.TheCultureInfo));
                    }

                    Console.WriteLine("--- You can use also your hostname or your network ip.");
                    Console.WriteLine("--- If the firewall is open you can access from other network computers " + "\r" + "\r");
                    Console.WriteLine("* Default login:     " + AuthenticationMgr.DefaultAdmin);
                    Console.WriteLine("* Default password:  " + AuthenticationMgr.DefaultAdminPassword);

                    Console.WriteLine("\r\n");

                    Console.WriteLine("TESTING SNMP agent");
                    Console.WriteLine("* Address: 127.0.0.1  (port is " + CompasGlobals.Snmp.AgentPort.ToString(StringMgr.TheCultureInfo) + ")");
                    Console.WriteLine("* Read Community  :  " + AuthenticationMgr.DefaultAdmin + ":" + AuthenticationMgr.DefaultAdminPassword);
                    Console.WriteLine("* Write Community :  " + AuthenticationMgr.DefaultAdmin + ":" + AuthenticationMgr.DefaultAdminPassword);
                    Console.WriteLine("\r\n");

                    Console.WriteLine("THIS MONITORING APPLICATION IS THE PROPERTY OF NORTHBRIDGE LABS");
                    Console.WriteLine("NORTHBRIDGE LABS IS MEMBER OF THE ELROTRO GROUP");
                    Console.WriteLine("PLEASE DO NOT DISTRIBUTE IT WITHOUT AUTHORIZATION");
                    break;
            }
        }
    }
}
