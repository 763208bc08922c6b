using System;
using System.IO;
using System.Threading;
using Xunit;
using ZalmeMex.Features.Time;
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

        [Fact]
        public void TheScheduledTasksKeepTheCachedTimeOfTheFeaturesClassesCurrent()
        {
            // The Features classes (the Ethernet SNMP entries' polling periods ...) measure time on TimeMgr's cached tick count.
            int first = 0;
            Func<bool> current = () => TimeMgr.CachedTickCount != first && Math.Abs(Environment.TickCount - TimeMgr.CachedTickCount) < 1000;
            bool wasCurrent = false;
            StartedProgram.Run(g => { Thread.Sleep(1000); first = TimeMgr.CachedTickCount; }, () => wasCurrent = current());
            Assert.True(wasCurrent);
        }
    }
}
