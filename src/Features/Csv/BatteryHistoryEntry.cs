/*
 * One battery test record stored as a semicolon-separated CSV row, with the header order, the
 * value order and the LoadValues indices all matching the same eight fields.
 */
using System;
using ZalmeMex.Features.Strings;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeFunctions;

namespace ZalmeMex.Features.Csv
{
    public class BatteryHistoryEntry : ICsv
    {
        public uint Id;
        public DateTime StartTime;
        public DateTime EndTime;
        public string FileName;
        public string Type;
        public string Result;
        public float DischargedAh;
        public float EndVoltage;

        public string[] GetHeaders()
        {
            return new []{"Id", "StartTime", "EndTime", "FileName", "Type", "Result", "DischargedAh", "EndVoltage"};
        }

        public string[] GetValues()
        {
            // Times use the format yyyyMMddTHHmmss, with T written literally, which LoadValues
            // parses back; floats use two decimals in StringMgr.TheCultureInfo, e.g. 12.3 becomes
            // 12.30 with that culture's separator.
            return new[] {Id.ToString(), StartTime.ToString("yyyyMMddTHHmmss"), EndTime.ToString("yyyyMMddTHHmmss"), FileName, Type, Result, DischargedAh.ToString("F2", StringMgr.TheCultureInfo), EndVoltage.ToString("F2", StringMgr.TheCultureInfo) };
        }

        public void LoadValues(string[] values)
        {
            // Rows with fewer than eight fields are ignored and leave the entry at its defaults;
            // fields past the eighth are not read.
            if (values.Length < 8)
                return;
            
            // Each numeric and date field is parsed through a SomeFunctions helper, using the same
            // date format that GetValues writes.
            SomeFunctions.TryParseAndWriteUInt(values[0], ref Id);
            SomeFunctions.TryParseAndWriteDateTime(values[1], ref StartTime, "yyyyMMddTHHmmss");
            SomeFunctions.TryParseAndWriteDateTime(values[2], ref EndTime, "yyyyMMddTHHmmss");
            FileName = values[3];
            Type = values[4];
            Result = values[5];
            SomeFunctions.TryParseAndWriteFloat(values[6], ref DischargedAh);
            SomeFunctions.TryParseAndWriteFloat(values[7], ref EndVoltage);
        }

        public BatteryHistoryEntry()
        {
        }

        public BatteryHistoryEntry(uint id, DateTime startTime, DateTime endTime, string fileName, string ttype,
            BatteryTestState result, float dischargedAh, float endVoltage)
        {
            Id = id;
            StartTime = startTime;
            EndTime = endTime;
            FileName = fileName;
            Type = ttype;
            // The test state is stored in its string form, so Result holds text rather than the
            // enum value.
            Result = BatteryTestStateToString(result);
            DischargedAh = dischargedAh;
            EndVoltage = endVoltage;
        }
    }
}
