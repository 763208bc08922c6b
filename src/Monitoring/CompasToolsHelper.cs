/*
 * Runs a one-shot tool command from the command line, currently only a bootload over the first CAN
 * channel, and returns an exit code of 0 for success or -1 for failure. It switches global state
 * to tools mode and sets the local folder before creating the monitoring instance. It then starts
 * the registered features and launches the bootload. Progress is polled once per second, and the
 * features are stopped when the bootload ends.
 */
using ZalmeMex.Features.Files;
using System;

namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// Start the compas monitoring specifically for tools functions (ex: system for upgrading products)
    /// </summary>
    public static class CompasToolsHelper
    {
        public static int Start(OsPlatform.IOsPlatform platform, string[] args, string baseFolder)
        {
            Console.WriteLine("STARTING COMPAS TOOLS");

            // Both globals are set before CompasMonitoring is constructed, so the constructor
            // already sees tools mode and the overridden folder.
            CompasGlobals.FeatureMode = CompasGlobals.EFeatureMode.Tools;
            FileMgr.OverrideLocalFolder = baseFolder;
            var monitoring = new CompasMonitoring(platform, new CoreFeaturesOptions());

            var compasGlobals = monitoring.CompasGlobals;

            // Expects at least three arguments: args[1] is the tool switch and args[2] the
            // bootloader command, while args[0] is not read. A null args array throws here.
            if (args.Length < 3)
            {
                Console.WriteLine("Invalid tools command");
                return -1;
            }

            if (args[1] == "-bootloader")
            {
                Console.WriteLine("Starting bootloader with command: " + args[2]);
                compasGlobals.FeatureMgr.StartRegisteredFeatures();
                System.Threading.Thread.Sleep(3000);

                // The bootload targets the first CANOpen entry of channel 0. Any result other than
                // CommandExecuting means it did not start, and the application is stopped before
                // returning.
                var retv = compasGlobals.CANChannels[0].m_Bootloader.StartBootloadFromString(args[2], compasGlobals.CANChannels[0].m_CANOpens[0]);
                if (retv != Elements.SomeEnum.SetValueCode.CommandExecuting)
                {
                    Console.WriteLine("ERROR " + retv.ToString());
                    monitoring.StopApplication();
                    return -1;
                }

                //wait for bootloader task completion
                while (compasGlobals.CANChannels[0].m_Bootloader.IsActive)
                {
                    Console.WriteLine(compasGlobals.CANChannels[0].m_Bootloader.GetProgressInfo());
                    System.Threading.Thread.Sleep(1000);
                }

                // Features are stopped as soon as the bootloader is no longer active, whatever the
                // outcome.
                compasGlobals.FeatureMgr.StopRegisteredFeatures();

                // Once the bootloader stops being active, a cancelled or failed bootload (state
                // 99) prints ERROR and returns -1; any other end prints SUCCESS.
                if (compasGlobals.CANChannels[0].m_Bootloader.State == 99)
                {
                    Console.WriteLine("ERROR bootload failed");
                    return -1;
                }
                Console.WriteLine("SUCCESS");

                return 0;
            }
            else
            {
                Console.WriteLine("Invalid tools command");
                return -1;
            }
        }
    }
}
