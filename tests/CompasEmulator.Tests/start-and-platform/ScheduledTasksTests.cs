/*
 * Checks CxcHpThreads.CheckProcessDataRecords on a CompasGlobals built without its constructor.
 * Every last-shift time is set one day and one hour back, so one call must move the shift times to
 * now and count one hour towards the automatic archive. The static CompasMode is switched to
 * PcEmulator for the call and restored in finally. The collection attribute keeps this test from
 * running at the same time as the other tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    [Collection("CompasStaticVars")]
    public class ScheduledTasksTests
    {
        [Fact]
        public void AnHourChangeShiftsTheRecordsAndCountsTowardsTheAutomaticArchive()
        {
            var oldMode = CompasStaticVars.CompasMode;
            CompasStaticVars.CompasMode = CompasMode.PcEmulator; // the daily save is skipped in the emulator
            try
            {
                // GetUninitializedObject skips the constructor, so every field starts at its
                // default and only the ones set below hold values.
                var globals = (CompasGlobals)FormatterServices.GetUninitializedObject(typeof(CompasGlobals));
                globals.Debug = new CompasDebug(globals);
                globals.ElementDataRecords = new List<ElementDataRecord>();
                // One day and one hour back makes both the hour and the day differ from now: at
                // 14:20 on the 5th this gives 13:20 on the 4th.
                var lastShift = DateTime.Now.AddHours(-1).AddDays(-1);
                globals.RecordsLastShiftSeconds = lastShift;
                globals.RecordsLastShiftMinutes = lastShift;
                globals.RecordsLastShiftHours = lastShift;
                globals.RecordsLastShiftDays = lastShift;
                globals.AutoArchivePeriodInHour = 0; // 0 turns the archive off

                new CxcHpThreads(globals).CheckProcessDataRecords();

                Assert.True((DateTime.Now - globals.RecordsLastShiftSeconds).TotalSeconds < 5);
                Assert.Equal(DateTime.Now.Hour, globals.RecordsLastShiftHours.Hour);
                Assert.Equal(DateTime.Now.Day, globals.RecordsLastShiftDays.Day);
                // The counter goes from its default 0 to 1 for the one hour that changed, even
                // though the archive itself is off.
                Assert.Equal(1, globals.AutoArchivePeriodInHourCounter);
            }
            finally
            {
                // Restored even when an assertion fails, so later tests see the mode they started
                // with.
                CompasStaticVars.CompasMode = oldMode;
            }
        }
    }
}
