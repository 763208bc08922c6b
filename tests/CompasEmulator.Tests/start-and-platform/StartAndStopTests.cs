using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace CompasEmulator.Tests
{
    // Starts the program itself (mono CompasEmulator.exe): one program at a time on this machine (the Modbus slave
    // binds port 502), so these tests share a collection with any other test that starts it.
    [Collection("Program")]
    public class StartAndStopTests
    {
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static string Exe()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(dir, "CompasEmulator.exe");
        }

        /// <summary>Starts the program with the arguments, writes the lines to its console, waits for
        /// `until` in its output, presses Enter and returns all it printed.</summary>
        static string Run(string args, string input, string until)
        {
            var work = Path.Combine(Path.GetTempPath(), "compas-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            var psi = new ProcessStartInfo("mono", "\"" + Exe() + "\" " + args)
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
                if (input != null) p.StandardInput.WriteLine(input);
                var sw = Stopwatch.StartNew();
                while (sw.Elapsed < TimeSpan.FromSeconds(90))
                {
                    lock (output) if (output.ToString().Contains(until)) break;
                    Thread.Sleep(200);
                }
                Thread.Sleep(2000); // the threads start after the banner
                p.StandardInput.WriteLine();
                bool exited = p.WaitForExit(20000);
                if (!exited) p.Kill();
                lock (output) output.AppendLine(exited ? "EXITED" : "KILLED");
            }
            try { Directory.Delete(work, true); } catch (IOException) { } // files the stopping program still writes
            return output.ToString();
        }

        [Fact]
        public void StartsWithItsArgumentsPrintsTheBannerAndStopsOnEnter()
        {
            int web = FreePort(), snmp = FreePort();
            var text = Run(web + " " + snmp + " 1", null, "Press Enter To Stop Application");
            Assert.Contains("Comp@s Emulator is starting...", text);
            Assert.Contains("* Url http://127.0.0.1:" + web, text);
            Assert.Contains("(port is " + snmp + ")", text);
            Assert.Contains("Stopping Application...", text);
            Assert.Contains("EXITED", text);
        }

        [Fact]
        public void ListAsksForTheSiteAndAWrongChoiceFallsBackToTheDefaultSite()
        {
            int web = FreePort(), snmp = FreePort();
            var text = Run(web + " " + snmp + " LIST", "not-a-number", "Press Enter To Stop Application");
            Assert.Contains("Please enter your choice : ", text);
            Assert.Contains("Wrong Argument, Invalid System Number - starting default system", text);
            Assert.Contains("EXITED", text);
        }
    }
}
