/*
 * Turns a queue of timestamped samples into semicolon-separated text lists that are inserted raw
 * into XML: timestamps go into DateTimes, and values into Average, Min and Max. A caller
 * constructs it with an algorithm and time zone, calls a GenerateXmlInnerTexts overload, then
 * reads the public builders. Each call resets and reuses those builders. The Optimised algorithm
 * formats floats through Ryu into a 40-character native buffer that this instance owns and
 * releases in Dispose or the finalizer.
 */
using System;
using System.Text;
using ZalmeMex.Entry;
using ZalmeMex.Features.Platform;
using ZalmeMex.CustLibs.Ryu;
using ZalmeMex.Features.Strings;
using ZalmeMex.Optimization;

namespace ZalmeMex.Elements
{
    public sealed class FastWriterForDateAvMinMax : IDisposable
    {
        /// <summary>
        /// Decimal count parsed from an "F" format, used only by the Ryu path.
        /// </summary>
        uint _decimals;
        private readonly NativeArrayChar _result;
        public StringBuilder Average;
        public StringBuilder Min;
        public StringBuilder Max;
        public StringBuilder DateTimes;
        public Features.Time.ETimeZone ETimeZone = Features.Time.ETimeZone.Utc;
        private string _floatFormat = "F0";
        public enum AlgoToString { Optimised, ToString }
        public AlgoToString Algo;
        private int _index;

        private void Reset(int count)
        {
            // Estimates about 9 characters per sample, so 100 samples reserve 900.
            int initValue = count * 9;
            if (Average == null)
            {
                Average = new StringBuilder(initValue);
            }
            else
            {
                // Setting Length to 0 empties the builder but keeps its capacity for reuse across
                // calls.
                Average.Length = 0;
            }
            if (Min == null)
            {
                Min = new StringBuilder(initValue);
            }
            else
            {
                Min.Length = 0;
            }
            if (Max == null)
            {
                Max = new StringBuilder(initValue);
            }
            else
            {
                Max.Length = 0;
            }
            if (DateTimes == null)
            {
                DateTimes = new StringBuilder(DateTimeOptimized.GetStrbCsvSizeFor(initValue, ETimeZone, false));
            }
            else
            {
                DateTimes.Length = 0;
            }
        }

        public FastWriterForDateAvMinMax(AlgoToString algoToString, Features.Time.ETimeZone eTimeZone)
        {
            Algo = algoToString;
            if (algoToString == AlgoToString.Optimised)
            {
                // The native buffer exists only for Optimised. With ToString, _result stays null,
                // which Dispose checks.
                _result = new NativeArrayChar(new char[40]);
            }
            ETimeZone = eTimeZone;
        }
        public void GenerateXmlInnerTexts(QueueOfDateAvMinMax fs, string format, DateTime? earliestRecord, DateTime? latestRecord)
        {
            // Only a two-character "F" format is applied. "F2" sets _floatFormat to "F2" and
            // _decimals to 2, while any other format keeps the values from earlier calls.
            if (format.StartsWith("F") && format.Length == 2)
            {
                _floatFormat = format;
                SomeFunctions.TryParseAndWriteUInt(_floatFormat.Substring(1), ref _decimals, 0u, 9u);
            }
            // Sized for every queued sample, even though the time window may skip some of them.
            Reset(fs.Count);
            bool semicolon = false;
            foreach (var h in fs)
            {
                // The window excludes the earliest bound and includes the latest: a sample exactly
                // at earliestRecord is skipped, and one exactly at latestRecord is kept.
                if (earliestRecord != null && h.Time <= earliestRecord)
                    continue;
                if (latestRecord != null && h.Time > latestRecord)
                    continue;
                Append(h.Min, Min, semicolon);
                Append(h.Max, Max, semicolon);
                Append(h.Average, Average, semicolon);
                // A separator is written before every entry after the first written one. Skipped
                // samples add nothing, so all lists stay aligned entry by entry.
                if (semicolon)
                {
                    DateTimes.Append(';');
                }
                // Aggregated samples are stamped to the minute, while the raw-value overload below
                // uses seconds.
                DateTimeOptimized.AppendKindUtcToIso(h.Time, DateTimes, ETimeZone, DateTimeOptimized.EIsoAccuracy.Minute);
                if (!semicolon) semicolon = true;
            }
        }

        public void GenerateXmlInnerTexts(QueueOfDateVal fs, string format, DateTime? earliestRecord, DateTime? latestRecord)
        {
            if (format.StartsWith("F") && format.Length == 2)
            {
                _floatFormat = format;
                SomeFunctions.TryParseAndWriteUInt(_floatFormat.Substring(1), ref _decimals, 0u, 9u);
            }
            Reset(fs.Count);
            bool semicolon = false;
            foreach (var h in fs)
            {
                if (earliestRecord != null && h.Time <= earliestRecord)
                    continue;
                if (latestRecord != null && h.Time > latestRecord)
                    continue;
                // Raw values go into Average only. Min and Max stay empty after Reset.
                Append(h.Value, Average, semicolon);
                if (semicolon)
                {
                    DateTimes.Append(';');
                }
                DateTimeOptimized.AppendKindUtcToIso(h.Time, DateTimes, ETimeZone, DateTimeOptimized.EIsoAccuracy.Second);
                if (!semicolon) semicolon = true;
            }
        }
        private unsafe void Append(float f, StringBuilder sb, bool addSemiColonBefore)
        {
            // NaN, both infinities and the float extremes are all written as the text NaN instead
            // of a number.
            if (float.IsNaN(f) || float.IsInfinity(f) || f == float.MaxValue || f == float.MinValue)
            {
                if (addSemiColonBefore)
                {
                    sb.Append(";NaN");
                }
                else
                {
                    sb.Append("NaN");
                }
                return;
            }
            try
            {
                if (addSemiColonBefore)
                {
                    sb.Append(';');
                }
                if (Algo == AlgoToString.ToString)
                {
                    sb.Append(f.ToString(_floatFormat));
                }
                else
                {
                    // Ryu writes characters into the native buffer and returns how many. Only
                    // those are copied into the builder.
                    int lenToWrite = Ryu.FloatToCharsWithDecimalFormatIfRelevant(f, _result, _decimals);
                    for (int i = 0; i < lenToWrite; i++)
                    {
                        sb.Append(_result.Ptr[i]);
                    }
                }
            }
            catch (Exception)
            {
                if (addSemiColonBefore)
                {
                    sb.Append(";NaN");
                }
                else
                {
                    sb.Append("NaN");
                }
            }
        }
        /// <summary>
        /// Runs only if Dispose was never called, so the native buffer is still released.
        /// </summary>
        ~FastWriterForDateAvMinMax()
        {
            if (!_disposed)
            {
                Dispose();
            }
        }
        private bool _disposed;
        public void Dispose()
        {
            if (_result != null)
            {
                _result.Dispose();
            }
            _disposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
