using System;
using System.Text;
using Xunit;
using ZalmeMex.ExpressionEvaluation.STInterpreter;
using ZalmeMex.Features.Time;
using ZalmeMex.Optimization;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The record export writes times through DateTimeOptimized (flash stamps from 1970, ISO text in
    /// the CSV and XML); the Structured Text interpreter reads its program through STExtractor.
    /// </summary>
    public class RecordTimesAndStTextTests
    {
        [Fact]
        public void RecordTimeWrittenInUtcKeepsItsAccuracyAndItsFlashStampReadsBack()
        {
            var time = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);

            var minute = new StringBuilder();
            DateTimeOptimized.AppendKindUtcToIso(time, minute, ETimeZone.Utc, DateTimeOptimized.EIsoAccuracy.Minute);
            Assert.Equal("2024-01-02T03:04Z", minute.ToString());
            Assert.Equal("2024-01-02T03:04:05Z", time.ToStringKindUtcToIso(ETimeZone.Utc));

            uint stamp = time.ToTimeStamp1970();
            Assert.Equal(1704164645u, stamp);
            Assert.Equal(time, stamp.FromTimeStamp1970());
        }

        [Fact]
        public void LocalRecordTimeIsTheUtcTimeShownInTheLocalZone()
        {
            var utc = new DateTime(2022, 12, 20, 23, 7, 0, DateTimeKind.Utc);
            var local = utc.ToLocalTime();

            Assert.Equal(local.ToString("yyyy-MM-ddTHH:mm:ss"), utc.ToStringKindUtcToIso(ETimeZone.Local));
            Assert.Equal(utc, DateTimeOptimized.ParseDtOptimizedToUtc(local.ToString("yyyy-MM-ddTHH:mm")));
        }

        [Fact]
        public void StructuredTextIsCutIntoWordsWithTheirLinesAndCommentsSkipped()
        {
            var extractor = new STExtractor("FUNCTION_BLOCK PRG (* main\nblock *) VAR_INPUT\nx : UINT := 5; // five\ny");
            extractor.DisplayNonPrintStrings = false;

            var words = new System.Collections.Generic.List<string>();
            var lines = new System.Collections.Generic.List<uint>();
            while (extractor.Read())
            {
                words.Add(extractor.Word);
                lines.Add(extractor.LineNumber);
            }

            Assert.Equal(new[] { "FUNCTION_BLOCK", "PRG", "VAR_INPUT", "x", ":", "UINT", ":=", "5", ";", "y" }, words);
            Assert.Equal(new uint[] { 1, 1, 2, 3, 3, 3, 3, 3, 3, 4 }, lines);
            Assert.Equal("", extractor.Word);
            Assert.Same(STKeyword.VarInputBlock, STKeyword.GetKeywordOfType(words[2]));
        }
    }
}
