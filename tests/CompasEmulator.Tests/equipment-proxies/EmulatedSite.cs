using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using ZalmeMex.OsPlatform.Windows;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The program started in this process on one emulated site, as SiteEmulationJobTests starts it (two emulated CAN
    /// drivers, PcEmulator mode, StartApplication with a web port, an SNMP port and the site number), in a working folder
    /// of its own so that no inventory of an earlier start is loaded. Stopped (StopApplication) on Dispose.
    /// </summary>
    public class EmulatedSite : IDisposable
    {
        public readonly CompasMonitoring Monitoring;
        private readonly string _savedFolder;
        private readonly string _folder;

        public EmulatedSite(string site)
        {
            _savedFolder = Directory.GetCurrentDirectory();
            _folder = Path.Combine(Path.GetTempPath(), "compas-proxies-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            Directory.SetCurrentDirectory(_folder);
            var drivers = new List<ICanDriverPhy> { new CanDriverEmulated(0), new CanDriverEmulated(1) };
            CompasStaticVars.CompasMode = CompasMode.PcEmulator;
            Monitoring = new CompasMonitoring(new OsPlatformComputer(drivers));
            Monitoring.StartApplication(new[] { FreePort().ToString(), FreePort().ToString(), site });
        }

        public CompasGlobals Globals
        {
            get { return Monitoring.CompasMonitoringGlobals; }
        }

        /// <summary>
        /// The first equipment of type T the inventory holds, once it has a data table (its proxy filled it); null
        /// after the time limit.
        /// </summary>
        public T Equipment<T>(int seconds = 90) where T : Equipment
        {
            T found = null;
            Until(() =>
            {
                lock (Globals.Devices.DicoEquipments)
                {
                    found = Globals.Devices.DicoEquipments.Values.OfType<T>().FirstOrDefault(e => e.TableData.Count > 0);
                }
                return found != null;
            }, seconds);
            return found;
        }

        /// <summary>
        /// Waits until the condition holds (checked every 250 ms) or the time runs out; returns the condition's last value.
        /// </summary>
        public static bool Until(Func<bool> condition, int seconds)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                bool ok;
                try
                {
                    ok = condition();
                }
                catch (InvalidOperationException)
                {
                    ok = false; // a table changed while it was read
                }
                if (ok || sw.Elapsed > TimeSpan.FromSeconds(seconds)) return ok;
                Thread.Sleep(250);
            }
        }

        public static string Data(Equipment equ, uint id)
        {
            return equ.TableData.GetByKeyNullIfNotFound(id).ValueString;
        }

        public static string Description(Equipment equ, uint id)
        {
            return equ.TableDescription.GetByKeyNullIfNotFound(id).Get();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            Monitoring.StopApplication();
            Directory.SetCurrentDirectory(_savedFolder);
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
