using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using ZalmeMex.OsPlatform.Windows;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Starts the program in this process as Program.cs does (emulator mode, two emulated CAN drivers, site 1 or the one given, free
    /// web and SNMP ports), lets the test act on it, waits (at most 40 s) until the test's condition holds, and stops it,
    /// giving back the CompasStaticVars.CompasMode it found. For the tests of the collection "Program".
    /// </summary>
    static class StartedProgram
    {
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static int _running;
        static CompasMode _modeBefore;

        /// <summary>
        /// Starts the program with the site emulation given, after beforeStart (if any) has set its globals (ports...);
        /// stop it with Stop.
        /// </summary>
        public static CompasMonitoring Start(string site, Action<CompasGlobals> beforeStart = null)
        {
            var drivers = new List<ICanDriverPhy> { new CanDriverEmulated(0), new CanDriverEmulated(1) };
            if (_running++ == 0)
                _modeBefore = CompasStaticVars.CompasMode;
            CompasStaticVars.CompasMode = CompasMode.PcEmulator;
            var monitoring = new CompasMonitoring(new OsPlatformComputer(drivers));
            if (beforeStart != null)
                beforeStart(monitoring.CompasMonitoringGlobals);
            monitoring.StartApplication(new[] { FreePort().ToString(), FreePort().ToString(), site });
            return monitoring;
        }

        /// <summary>Stops a program Start started; the last one stopped gives CompasStaticVars.CompasMode back.</summary>
        public static void Stop(CompasMonitoring monitoring)
        {
            try
            {
                monitoring.StopApplication();
            }
            finally
            {
                if (--_running == 0)
                    CompasStaticVars.CompasMode = _modeBefore;
            }
        }

        public static void Run(Action<CompasGlobals> act, Func<bool> done, string site = "1")
        {
            var monitoring = Start(site);
            try
            {
                act(monitoring.CompasMonitoringGlobals);
                var sw = Stopwatch.StartNew();
                while (!done() && sw.Elapsed < TimeSpan.FromSeconds(40))
                    Thread.Sleep(200);
            }
            finally
            {
                Stop(monitoring);
            }
        }
    }
}
