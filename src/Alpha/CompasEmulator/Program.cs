/*
 * Runs the monitoring application as a PC emulator. It sets a process-wide server certificate
 * check, marks the mode as emulator and builds a computer platform over two emulated CAN drivers.
 * It then starts monitoring with the given or default arguments and stops it once Enter is
 * pressed.
 */
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using ZalmeMex.OsPlatform.Windows;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;



namespace Alpha.CompasEmulator
{
    public static class CompasPcEmulator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool AcceptAllCertifications(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a server certificate only when SSL reports no policy errors, so any name or
            // chain error rejects the connection.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        static CompasMonitoring _compasMonitoring;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Main(string[] args)
        {
            // for pc emulator:
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(AcceptAllCertifications);
            CompasStaticVars.CompasMode = CompasMode.PcEmulator;

            // Emulated drivers stand in for CAN hardware, constructed with 0 and 1.
            var canDrivers = new List<ICanDriverPhy> { new CanDriverEmulated(0), new CanDriverEmulated(1) };
            _compasMonitoring = new CompasMonitoring(new OsPlatformComputer(canDrivers));

            // With no arguments, the defaults "8080", "161" and "LIST" are passed on instead.
            if (args == null || args.Length == 0)
            {
                args = new string[] { "8080", "161", "LIST" };
            }

            _compasMonitoring.StartApplication(args);


            Console.WriteLine("\r\n");
            Console.WriteLine("\r\n");
            Console.WriteLine("Press Enter To Stop Application");
            // Blocks the main thread, keeping monitoring running until Enter is pressed.
            Console.ReadLine();
            Console.WriteLine("Stopping Application...");
            _compasMonitoring.StopApplication();
            Console.WriteLine("...");

        }

    }
}
