using System;

namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// The steps of the start-up as they pass, each with the time since the process started, on
    /// the console.
    /// </summary>
    public static class StartupMonitor
    {
        private static readonly DateTime ProcessStart = System.Diagnostics.Process.GetCurrentProcess().StartTime;

        public static void Log(string step)
        {
            Console.WriteLine("[startup " + (int)(DateTime.Now - ProcessStart).TotalMilliseconds + " ms] " + step);
        }
    }
}
