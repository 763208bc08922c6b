/*
 * One battery sample (time, current, voltage, temperature) written as a CSV row, each number with
 * one decimal in StringMgr.TheCultureInfo.
 */
using System;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.Csv
{
    public class BatteryLogEntry : ICsv
    {
        public DateTime DateTime;
        public float Ibat;
        public float Vbat;
        public float Temperature;

        public BatteryLogEntry(DateTime dateTime, float ibat, float vbat, float temperature)
        {
            DateTime = dateTime;
            Ibat = ibat;
            Vbat = vbat;
            Temperature = temperature;
        }

        public BatteryLogEntry()
        {
        }


        public string[] GetHeaders()
        {
            return new[] { "DateTime", "IBat", "VBus", "Temp" };
        }

        public string[] GetValues()
        {
            return new[] { DateTime.ToString("yyyyMMddTHHmmss"), Ibat.ToString("F1", StringMgr.TheCultureInfo), Vbat.ToString("F1", StringMgr.TheCultureInfo), Temperature.ToString("F1", StringMgr.TheCultureInfo) };
        }

        /// <summary>
        /// The body is empty, so rows read back through LoadValues leave every field at its default
        /// value.
        /// </summary>
        public void LoadValues(string[] values)
        {
            
        }
    }
}
