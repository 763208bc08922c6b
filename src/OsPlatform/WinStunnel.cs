/*
 * Runs an external TLS process that accepts connections on the HTTPS port and forwards them to the
 * local HTTP port on 127.0.0.1. CheckState records the settings and starts a background thread
 * running Https. That thread prepares the files and config, then launches the process and
 * relaunches it after each exit while the HTTPS port stays non-zero. A settings change takes
 * effect by rewriting the config through WriteConfigFileAndCertif and killing the process, so the
 * loop restarts it. A zero port, set by CheckState or Dispose, ends the loop, and the fields are
 * read by both the caller's thread and the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.OsPlatform
{
	internal class WinStunnel : IDisposable
	{
		private uint _httpPort;
		private uint _httpsPort;
		private string _certPath;
		private TlsVersion _minTlsVersion;
        public Thread ThreadHttps;
        /// <summary>
        /// Holds the most recently launched process so CheckState and Dispose can kill it from
        /// another thread; it is not reset after the process exits.
        /// </summary>
        private Process _procHttps;
        private readonly CompasGlobals _compasGlobals;
        /// <summary>
        /// Starts as \Compas and becomes the flash path in PcEmulator mode when the executable is
        /// absent; every file path in this class is built from it.
        /// </summary>
        private string _runningFolder;

        public WinStunnel(CompasGlobals compasGlobals)
        {
            _httpPort = 80;
            _httpsPort = 443;
            _certPath = "";
            _runningFolder = @"\Compas";
            _compasGlobals = compasGlobals;
        }

        /// <summary>
        /// A zero HTTPS port means stop. A non-zero call starts the worker thread when none runs;
        /// otherwise it rewrites the settings and kills the process so the loop restarts it with them.
        /// </summary>
        public void CheckState(uint httpsPort, uint httpPort, string certPath, TlsVersion minTlsVersion)
        {
            _httpsPort = httpsPort;
            _httpPort = httpPort;
            _certPath = certPath;
            _minTlsVersion = minTlsVersion;
            if (_httpsPort != 0)
            {
                if (ThreadHttps == null || !ThreadHttps.IsAlive)
                {
                    // The thread mostly blocks waiting on the child process, so below-normal
                    // priority keeps it out of the way of other work.
                    ThreadHttps = new Thread(Https) { Priority = ThreadPriority.BelowNormal, Name = "Https" };
                    ThreadHttps.Start();
                }
                else
                {
                    try
                    {
                        // Rewrite first, then kill, so that the loop in Https restarts the process
                        // 500 ms later and the new process reads the new config file.
                        WriteConfigFileAndCertif();
                        if (_procHttps != null)
                            _procHttps.Kill();
                    }
                    catch (Exception ex)
                    {
                        _compasGlobals.Debug.AddToListExceptions(ex);
                    }
                }
            }
            else
            {
                try
                {
                    // A kill happens only if a worker thread was started; the loop then sees the
                    // zero port once the process exits and stops.
                    if ((ThreadHttps != null) && (_procHttps != null))
                        _procHttps.Kill();
                }
                catch (Exception ex)
                {
                    _compasGlobals.Debug.AddToListExceptions(ex);
                }
            }
        }

        private void Https()
        {
            try
            {
                // Files are prepared only when the executable is missing from the folder, and only
                // Pc mode extracts the four files from the embedded zip.
                if (!File.Exists(_runningFolder + @"\compas_https.exe"))
                {
                    if (CompasStaticVars.CompasMode == CompasMode.PcEmulator)
                        _runningFolder = CompasStaticVars.FlashPath;
                    if (!Directory.Exists(_runningFolder))
                        Directory.CreateDirectory(_runningFolder);
                    if (CompasStaticVars.CompasMode == CompasMode.Pc)
                        CompressionHelper.ExtractFilesToFolder("ZalmeMex.EmbeddedResources.BinariesZipped.zip", new List<string> {"libeay32.dll", "ssleay32.dll", "compas_https.exe", "compas.pem"}, _runningFolder, true);
                }
                WriteConfigFileAndCertif();
            }
            catch (Exception ex)
            {
                _compasGlobals.Debug.AddToListExceptions(ex);
            }
            // In Pc mode the files and config are prepared but no process is launched, so the
            // thread ends here.
            if(CompasStaticVars.CompasMode == CompasMode.Pc)
                return;
            // The config path is wrapped in quotes so a folder containing spaces still reaches the
            // executable as one argument.
            var info = new ProcessStartInfo {Arguments = "\"" + _runningFolder + @"\compas_https.conf" + "\"", FileName = _runningFolder + @"\compas_https.exe"};
            while (_httpsPort != 0)
            {
                try
                {
                    _compasGlobals.Debug.AddToListDebug("Starting Https Server");
                    // A missing executable ends the loop instead of retrying.
                    if (!File.Exists(_runningFolder + @"\compas_https.exe"))
                        break;
                    _procHttps = Process.Start(info);
                    if (_procHttps != null)
                    {
                        _compasGlobals.Debug.AddToListDebug("Started Https Server");
                        // Blocks this worker thread until the process exits on its own or is
                        // killed by CheckState or Dispose.
                        _procHttps.WaitForExit();
                        var exitCode = _procHttps.ExitCode;
                        _compasGlobals.Debug.AddToListDebug("Https Server exited with code " + exitCode);
                        if (_httpsPort == 0)
                        {
                            _compasGlobals.Debug.AddToListDebug("Https Server not restarting as port = 0");
                            break;
                        }
                        // This 500 ms pause, and the one after an exception, keeps a process that
                        // fails at once from being relaunched in a tight loop.
                        Thread.Sleep(500);
                        _compasGlobals.Debug.AddToListDebug("Restarting Https Server (" + exitCode + ")");
                    }
                }
                catch(Exception ex)
                {
                    _compasGlobals.Debug.AddToListExceptions(ex);
                    Thread.Sleep(500);
                }
            }
        }

	    private string ConfigFile {
            get { return _runningFolder + @"\compas_https.conf"; }
        }

        private void WriteConfigFileAndCertif()
        {
            try
            {
                // An empty certificate path keeps the compas.pem already in the folder, such as
                // one extracted from the zip.
                if (!string.IsNullOrEmpty(_certPath))
                    File.Copy(_certPath, _runningFolder + @"\compas.pem", true);
                // The old file is removed and a fresh one written, so no setting from an earlier
                // call carries over.
                if (File.Exists(ConfigFile))
                    File.Delete(ConfigFile);
                using (var streamWriter = File.CreateText(ConfigFile))
                {
                    streamWriter.WriteLine("cert = " + _runningFolder + @"\compas.pem");
                    streamWriter.WriteLine("debug = 1");
                    streamWriter.WriteLine("output = https.log");
                    // Every protocol older than the minimum version passed to CheckState is
                    // switched off.
                    if (_minTlsVersion > TlsVersion.SSLv2)
                        streamWriter.WriteLine("options = NO_SSLv2");
                    if (_minTlsVersion > TlsVersion.SSLv3)
                        streamWriter.WriteLine("options = NO_SSLv3");
                    if (_minTlsVersion > TlsVersion.TLS_1_0)
                        streamWriter.WriteLine("options = NO_TLSv1");
                    if (_minTlsVersion > TlsVersion.TLS_1_1)
                        streamWriter.WriteLine("options = NO_TLSv1.1");
                    streamWriter.WriteLine("");
                    streamWriter.WriteLine("[https]");
                    // The service listens on the HTTPS port and connects to the HTTP port on
                    // loopback, so the local web server gets the decrypted traffic.
                    streamWriter.WriteLine("accept  = " + _httpsPort);
                    streamWriter.WriteLine("connect = 127.0.0.1:" + _httpPort);
                    streamWriter.WriteLine("TIMEOUTclose = 0");
                    streamWriter.Close();
                }
            }
            catch (Exception ex)
            {
                _compasGlobals.Debug.AddToListExceptions(ex);
            }
        }

        public void Dispose()
        {
            // A zero HTTPS port stops the loop in Https, which then exits after this kill; any
            // error is ignored during dispose.
            _httpsPort = 0;
            if (_procHttps != null)
                try
                {
                    _procHttps.Kill();
                }
                catch (Exception)
                {
                }
        }
    }
}
