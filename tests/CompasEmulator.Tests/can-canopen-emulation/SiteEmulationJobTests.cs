using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using ZalmeMex.OsPlatform.Windows;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The site emulation jobs from the program's start: LIST prints the catalogue and takes a choice; site 1's emulated
    /// MCU is discovered and keeps sending heartbeats on the emulated CAN bus.
    /// Same collection as every test that starts the program (ports, static state).
    /// </summary>
    [Collection("Program")]
    public class SiteEmulationJobTests
    {
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void ListPrintsTheCatalogueAndTakesTheChoice()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompasEmulator.exe");
            var work = Path.Combine(Path.GetTempPath(), "compas-list-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + FreePort() + " " + FreePort() + " LIST")
            {
                WorkingDirectory = work,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            var output = new StringBuilder();
            using (var p = Process.Start(psi))
            {
                p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                p.BeginOutputReadLine();
                var sw = Stopwatch.StartNew();
                while (sw.Elapsed < TimeSpan.FromSeconds(60))
                {
                    lock (output) if (output.ToString().Contains("Please enter your choice")) break;
                    Thread.Sleep(100);
                }
                p.StandardInput.WriteLine("0");
                while (sw.Elapsed < TimeSpan.FromSeconds(90))
                {
                    lock (output) if (output.ToString().Contains("Press Enter To Stop Application")) break;
                    Thread.Sleep(100);
                }
                p.StandardInput.WriteLine();
                if (!p.WaitForExit(20000)) p.Kill();
            }
            try { Directory.Delete(work, true); } catch (IOException) { } // files the stopping program still writes

            var text = output.ToString();
            Assert.Contains("List of available site emulation:", text);
            Assert.Contains("1   - " + "1x CAPTIN FA/BW 850W".PadRight(30) + " - MCU0948 + 4xCAR0948 + SAM0948", text);
            Assert.Contains("53  - ", text);
            Assert.DoesNotContain("Invalid System Number", text);
            Assert.Contains("Press Enter To Stop Application", text);
        }

        [Fact]
        public void Site1NodesStayAvailableOnTheirHeartbeats()
        {
            var drivers = new List<ICanDriverPhy> { new CanDriverEmulated(0), new CanDriverEmulated(1) };
            CompasStaticVars.CompasMode = CompasMode.PcEmulator;
            var monitoring = new CompasMonitoring(new OsPlatformComputer(drivers));
            monitoring.StartApplication(new[] { FreePort().ToString(), FreePort().ToString(), "1" });
            try
            {
                var devices = monitoring.CompasMonitoringGlobals.Devices;
                Func<NodeMcu> mcu = () => { lock (devices.DicoCanOpenNode) return devices.DicoCanOpenNode.Values.OfType<NodeMcu>().FirstOrDefault(); };
                var sw = Stopwatch.StartNew();
                while (mcu() == null && sw.Elapsed < TimeSpan.FromSeconds(90))
                    Thread.Sleep(500);
                Assert.NotNull(mcu());
                // Each heartbeat (0x700 + id, CANOpen.DecodeCANOpenMsg) restarts the node's heartbeat wait and measures the
                // interval since the last one; without heartbeats the wait runs out.
                sw.Restart();
                while (mcu().MsBetweenHeartBeat == 0 && sw.Elapsed < TimeSpan.FromSeconds(30))
                    Thread.Sleep(500);
                Assert.True(mcu().MsBetweenHeartBeat > 0);
                Assert.False(mcu().HeartBeatTimeOut);
                Assert.True(mcu().IsAvailable);
            }
            finally
            {
                monitoring.StopApplication();
            }
        }

    }
}
