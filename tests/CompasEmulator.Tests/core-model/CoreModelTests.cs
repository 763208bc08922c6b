/*
 * Unit tests of core model pieces, run in the test process without starting the program: setting
 * parsing, measurement validity, translation loading, counting objects across threads, SQL LIKE
 * matching and TIME text. The translation test points the process-wide CompasStaticVars.FlashPath
 * at a temporary folder of its own and puts the old value back afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.ExpressionEvaluation.STInterpreter;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The collection keeps these tests from running in parallel with the other tests of the same
    /// collection, which share CompasStaticVars.
    /// </summary>
    [Collection("CompasStaticVars")]
    public class CoreModelTests
    {
        [Fact]
        public void SettingTakesAValidValueAndRefusesAnInvalidOne()
        {
            // The setting starts at false, so the first set shows a real change.
            var setting = new EntBoolCf(false);

            Assert.Equal(SomeEnum.SetValueCode.Ok, setting.SetFromString("TRUE"));
            Assert.True(setting.Value);

            Assert.Equal(SomeEnum.SetValueCode.InvalidData, setting.SetFromString("maybe"));
            // The refused text leaves the earlier true in place rather than resetting the value.
            Assert.True(setting.Value);
        }

        [Fact]
        public void MeasurementIsValidOnlyWithinItsRefreshTime()
        {
            var measurement = new EntFloatR(null, "VBUS", "F1");
            // A measurement that was never updated is not valid.
            Assert.False(measurement.Valid);

            measurement.Update(53.5f);
            Assert.True(measurement.Valid);
            Assert.Equal(53.5f, measurement.Value);

            // The last update lies one period plus a second back: the reading is stale.
            measurement.LastUpdateTime = CompasStaticVars.CachedTickCount - measurement.ValidityPeriodMs - 1000;
            Assert.False(measurement.Valid);

            // A null source marks the measurement Invalid.
            measurement.UpdateFrom(null);
            Assert.Equal(EEntState.Invalid, measurement.EntState);
        }

        [Fact]
        public void TranslationsLoadFromTheCsvFilesOfTheTranslationFolderEachInItsLanguage()
        {
            // A unique folder per run keeps files from other runs out of the load.
            var flash = Path.Combine(Path.GetTempPath(), "core-model-" + Guid.NewGuid().ToString("N"));
            var folder = flash + "\\user\\translation";
            // Saved so the finally block can restore it for the tests that follow.
            var savedFlash = CompasStaticVars.FlashPath;
            Directory.CreateDirectory(folder);
            try
            {
                // The #LANGUAGE and #LANG header lines name each file's language; fr.csv and
                // de.csv both open with them.
                File.WriteAllText(Path.Combine(folder, "fr.csv"),
                    "#LANGUAGE;Francais\n#LANG;FR\nSensors And Actuators;Capteurs et actionneurs\n", Encoding.UTF8);
                File.WriteAllText(Path.Combine(folder, "notes.csv"),
                    "Sensors And Actuators;Sensoren\n#LANG;XX\n", Encoding.UTF8);
                File.WriteAllText(Path.Combine(folder, "de.csv"),
                    "#LANGUAGE;Deutsch\n#LANG;DE\nSensors And Actuators;Sensoren und Aktoren\n", Encoding.UTF8);
                CompasStaticVars.FlashPath = flash;

                // Empties the dictionary before LoadDico reads the folder.
                CStr.CreateEmptyDico();
                CStr.LoadDico();

                Assert.Equal("Capteurs et actionneurs", CStr.Translate("Sensors And Actuators", "FR"));
                Assert.Equal("Sensoren und Aktoren", CStr.Translate("Sensors And Actuators", "DE"));
                // A text with no entry comes back unchanged.
                Assert.Equal("Tilt X Alarm", CStr.Translate("Tilt X Alarm", "FR"));
                // No file gives EN, so the source text is returned.
                Assert.Equal("Sensors And Actuators", CStr.Translate("Sensors And Actuators", "EN"));
                // notes.csv, without the header lines first, gives no language.
                Assert.Equal("Sensors And Actuators", CStr.Translate("Sensors And Actuators", "XX"));
            }
            finally
            {
                CompasStaticVars.FlashPath = savedFlash;
                Directory.Delete(folder, true);
                // Deleting the translation folder leaves the flash root and its user folder
                // behind; this removes them.
                if (Directory.Exists(flash)) Directory.Delete(flash, true);
            }
        }

        // CountObject tallies the objects of each class; objects made on several threads at once are all counted.
        [Fact]
        public void ObjectsMadeOnSeveralThreadsAtOnceAreAllCounted()
        {
            // Each thread fills its own array, so no two threads write to the same slot.
            var made = new Counted[4][];
            var threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                made[t] = new Counted[50000];
                for (int i = 0; i < made[t].Length; i++) made[t][i] = new Counted();
            })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            // 4 threads of 50000 objects each give 200000; only this test makes Counted objects.
            Assert.Equal(200000, CountObject.GetCount<Counted>());
            // Keeps the 200000 objects reachable until the count has been read.
            GC.KeepAlive(made);
        }

        /// <summary>
        /// A class of the test's own, so no other code's objects enter its tally.
        /// </summary>
        private class Counted : CountObject { }

        // The web's name filter (name_pattern, SQL LIKE): a pattern without % does not match a longer name.
        [Fact]
        public void LikePatternMatchesNoNameLongerThanItself()
        {
            // Without %, the pattern must match the whole name, and "Rectifier 11" has one more
            // character.
            Assert.False(SqlLikeStringUtilities.SqlLike("Rectifier 1", "Rectifier 11"));
            // % takes "Rectifier 1" and the pattern's 1 matches the last character.
            Assert.True(SqlLikeStringUtilities.SqlLike("%1", "Rectifier 11"));
        }

        /// <summary>
        /// In "%aab" against "aaab", % must take one "a" so that "aab" still matches what is left.
        /// </summary>
        [Theory]
        [InlineData("%ab", "aab", true)]
        [InlineData("%aab", "aaab", true)]
        [InlineData("%_b", "ab", true)]
        [InlineData("%[0-9]", "Rectifier 1", true)]
        [InlineData("%[0-9]", "Rectifier A", false)]
        public void LikePatternAfterAPercentMatchesLikeSql(string pattern, string name, bool matches)
        {
            Assert.Equal(matches, SqlLikeStringUtilities.SqlLike(pattern, name));
        }

        /// <summary>
        /// 4000 ms is whole seconds and shows as t#4s; 1050 keeps three digits, ".050".
        /// </summary>
        [Theory]
        [InlineData(4005u, "t#4.005s")]
        [InlineData(1050u, "t#1.050s")]
        [InlineData(4000u, "t#4s")]
        public void TimeTextShowsAndReadsBackTheSameMilliseconds(uint milliseconds, string text)
        {
            var written = "";
            TIME.GetTimeFromUInt32(milliseconds, ref written);
            Assert.Equal(text, written);

            uint read = 0;
            // Reading the written text back must give the same milliseconds.
            Assert.True(TIME.GetUInt32FromTimeString(written, ref read));
            Assert.Equal(milliseconds, read);
        }
    }
}
