/*
 * Runs the external compas_https.exe as a TLS listener on WebHttpsPort that forwards to the local
 * web server's port. A worker thread writes the config file, starts the process, waits for it to
 * exit and restarts it, for as long as the port is non-zero. Port changes go through OnChangeHttps
 * to CheckState, which starts the thread or kills the process. The worker thread sets _procHttps,
 * and CheckState and Dispose act on it from other threads without a lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using ZalmeMex.Entry;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Platform;

namespace ZalmeMex.WebSrv
{
    #region Public Classes

    public class HttpsServer:IDisposable
    {
        #region Public Fields

        /// <summary>
        /// Built with OnChangeHttps as its callback. A value of 0 means the listener should not
        /// run.
        /// </summary>
        public EntUintCfWithTrigger WebHttpsPort;
        private readonly CompasGlobals _compasGlobals;

        public Thread ThreadHttps;

        private Process _procHttps;
        /// <summary>
        /// Starts as "\\Compas". In PC emulator mode, Https replaces it with a full path when the
        /// executable is not found there.
        /// </summary>
        public string RunningFolder;

        #endregion Public Fields

        #region Public Methods
        public void OnChangeHttps()
        {
            CheckState();
        }

        /// <summary>
        /// A non-zero port starts the worker thread when none runs, else kills the process so that
        /// the worker loop restarts it on the new port. Port 0 kills the running process, and the
        /// worker loop then reads 0 and stops instead of restarting it.
        /// </summary>
        public void CheckState()
        {
            if (WebHttpsPort.Value != 0)
            {
                // A new thread is created only when none exists or the previous one has ended, and
                // it runs at below-normal priority.
                if (ThreadHttps == null || !ThreadHttps.IsAlive)
                {
                    ThreadHttps = new Thread(Https) { Priority = ThreadPriority.BelowNormal };
                    ThreadHttps.Start();
                }
                else if (_procHttps != null)
                {
                    try
                    {
                        // The worker loop restarts the process with a freshly written config.
                        _procHttps.Kill();
                    }
                    catch
                    {
                        //ignored
                    }
                }
            }
            else
            {
                try
                {
                    if (ThreadHttps != null)
                    {
                        // If the thread exists but has not started the process yet, _procHttps is
                        // null, and the resulting exception is swallowed.
                        _procHttps.Kill();
                        _procHttps.Close();
                    }
                }
                catch
                {
                   //ignored  
                }
            }
        }


        public HttpsServer(CompasGlobals compasMonitoringGlobals)
        {
            RunningFolder = "\\Compas";
            _compasGlobals = compasMonitoringGlobals;
            // The port starts at 0, so nothing runs until it is set to a non-zero value.
            WebHttpsPort = new EntUintCfWithTrigger(null, "", (uint) 0, (uint) 0, (uint) 1000, OnChangeHttps);
        }
        #endregion Public Methods

        /// <summary>
        /// The start arguments in Https build this same path separately, so the two must stay in
        /// step.
        /// </summary>
        public string ConfigFile
        {
            get { return RunningFolder + "\\compas_https.conf"; }
        }

        #region Public Methods
        public void WriteConfigFile()
        {
            try
            {
                if (File.Exists(ConfigFile))
                {
                    File.Delete(ConfigFile);
                }
                using (StreamWriter sw = File.CreateText(ConfigFile))
                {
                    sw.WriteLine("cert = " + RunningFolder + "\\compas.pem");
                    sw.WriteLine("debug = 1");
                    sw.WriteLine("output = https.log");
                    sw.WriteLine("socket = l:TCP_NODELAY=1");
                    sw.WriteLine("socket = r:TCP_NODELAY=1");
                    sw.WriteLine("options = ALL");
                    sw.WriteLine("options = NO_SSLv2");
                    sw.WriteLine("options = NO_SSLv3");
                    sw.WriteLine("");
                    sw.WriteLine("[https]");
                    sw.WriteLine("accept  = " + WebHttpsPort.Value);
                    sw.WriteLine("connect = 127.0.0.1:" + _compasGlobals.Webserver.Port);
                    sw.WriteLine("TIMEOUTclose = 0");
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                _compasGlobals.Debug.DebugStringsExceptions.AddException(ex); 
            }
        }

        public void Dispose()
        {
            // CloseMainWindow only sends a close request. The process is not killed, and the
            // worker loop is left running.
            if (_procHttps != null)
            {
                try
                {
                    _procHttps.CloseMainWindow();
                }catch(Exception){}
            }

        }

        /// <summary>
        /// Setup runs only when the executable is not already in RunningFolder. The config file
        /// is rewritten before each start so that it follows the current ports.
        /// </summary>
        public void Https()
        {

            // Setup runs against whatever RunningFolder holds on entry. In PC emulator mode it is
            // switched to the full path just below.
            if (!File.Exists(RunningFolder + "\\compas_https.exe"))
            {
                if (CompasStaticVars.CompasMode == CompasMode.PcEmulator)
                {
                    RunningFolder = _compasGlobals.GetFullPath(""); 
                }

                if (!Directory.Exists(RunningFolder))
                {
                    Directory.CreateDirectory(RunningFolder);
                }

                if (CompasStaticVars.CompasMode == CompasMode.Cf)
                {
                    // The four files are extracted only in Cf mode. In other modes the executable
                    // and certificate must already be in the folder.
                    Features.Files.Compression.ExtractFilesToFolder(@"ZalmeMex.EmbeddedResources.BinariesZipped.zip",
                                              new List<string>
                                                  {
                                                      "libeay32.dll",
                                                      "ssleay32.dll",
                                                      "compas_https.exe",
                                                      "compas.pem"
                                                  },
                                              RunningFolder, true);
                }

                // A .pem from the user certificate folder replaces compas.pem. Which one is
                // copied, when there are several, depends on the order that Directory.GetFiles
                // returns.
                string[] pems = Directory.GetFiles(_compasGlobals.FlashPathUserCertificate,"*.pem");
                if(pems.Length > 0)
                {
                    File.Copy(pems[0],RunningFolder + "\\compas.pem",true);
                }
            }

            // The config path is quoted so that a folder containing spaces still reaches the
            // process as one argument.
            ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    Arguments = "\"" + RunningFolder + "\\compas_https.conf\"",
                    FileName = RunningFolder + "\\compas_https.exe"
                };

            while (WebHttpsPort.Value != 0)
            {
                try
                {

                    _compasGlobals.Debug.DebugStrings.AddString("Starting Https Server");
                    WriteConfigFile();
                    _procHttps = Process.Start(startInfo);

                    // This blocks until the process exits, usually because CheckState killed it
                    // after a port change.
                    _procHttps.WaitForExit();

                    // A port of 0 after exit ends the thread. Otherwise the exit code is logged
                    // and the process is restarted after 500 ms.
                    if (WebHttpsPort.Value == 0)
                    {
                        break;
                    }

                    int codeExit = _procHttps.ExitCode;
                    Thread.Sleep(500);
                    _compasGlobals.Debug.DebugStrings.AddString("Restarting Https Server (" + codeExit + ")");

                }
                catch (Exception ex)
                {
                    _compasGlobals.Debug.DebugStringsExceptions.AddException(ex); 
                    // The pause keeps a start that keeps failing from spinning the loop at full
                    // speed.
                    Thread.Sleep(500);
                }
            }
        }

        #endregion Public Methods
    }

    #endregion Public Classes
}
