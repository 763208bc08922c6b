using System;
using System.IO;
using Xunit;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The scheduled tasks of CxcHpThreads from the program's start (site 1): the records shift, the slow refresh
    /// takes a request for a new inventory, and the automatic save appends the new events to events_flat.xml.
    /// </summary>
    [Collection("Program")]
    public class ScheduledTasksJobTests
    {
        [Fact]
        public void TheScheduledTasksShiftTheRecordsRefreshAndSaveTheEvents()
        {
            var eventsFile = CompasStaticVars.FlashPath + @"\User\events_flat.xml";
            CompasGlobals globals = null;
            long lengthBefore = 0;
            Func<string> saved = () =>
            {
                if (!File.Exists(eventsFile)) return "";
                using (var stream = new FileStream(eventsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Position = Math.Min(lengthBefore, stream.Length);
                    return new StreamReader(stream).ReadToEnd();
                }
            };

            StartedProgram.Run(g =>
            {
                globals = g;
                eventsFile = CompasStaticVars.FlashPath + @"\User\events_flat.xml";
                lengthBefore = File.Exists(eventsFile) ? new FileInfo(eventsFile).Length : 0;
                g.MustStartNewInventory = true;
            }, () => !globals.MustStartNewInventory && saved().Contains("Comp@s Monitoring Started"));

            Assert.True((DateTime.Now - globals.RecordsLastShiftSeconds).TotalSeconds < 10);
            Assert.False(globals.MustStartNewInventory);
            Assert.Contains("Comp@s Monitoring Started", saved());
        }
    }
}
