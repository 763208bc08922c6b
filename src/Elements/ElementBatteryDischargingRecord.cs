/*
 * Captures a battery test. The constructor copies the per-minute battery current, bus voltage and
 * temperature since a start time out of three ElementDataRecord histories into arrays ordered
 * oldest to newest. GetDischargedAh and GetFinalVoltage read those arrays. SaveAsCSV writes them
 * to FlashPath\records under a name that encodes the DC id and the start time. GetHTMLRecords
 * lists those files back for one DC id, parsing the start time out of each name. If the start lies
 * more than 20 hours back, the constructor returns early and leaves the arrays null.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using System.IO;

namespace ZalmeMex.Elements
{
    using CStr = ZalmeMex.Strings.CStr;
    class ElementBatteryDischargingRecord
	{
        public float[] LastMinutesIbat; // to be replaced by point on the curve
        public float[] LastMinutesVbus; // to be replaced by point on the curve
        public float[] LastMinutesTemp; // to be replaced by point on the curve
        /// <summary>
        /// Also forms the time part of the file name in SaveAsCSV.
        /// </summary>
        public DateTime StartTime;
        // Data Members
        private readonly int _totalMinutes;

        public ElementBatteryDischargingRecord(
            ElementDataRecord currentRecord,
            ElementDataRecord vbusRecord,
            ElementDataRecord tempRecord,
            DateTime startTime)
        {
            StartTime = new DateTime(0);
            try
            {
                StartTime = startTime;
                TimeSpan ptime = DateTime.Now - StartTime;
                // Whole minutes since the start, truncated. For example, a start 90.5 minutes ago
                // gives 90, and the arrays then hold 91 entries.
                _totalMinutes = (int)ptime.TotalMinutes;
                // Over 1200 minutes (20 hours), the constructor returns with the arrays never
                // assigned.
                if (_totalMinutes > 60*20)
                    return;

                // Collect data !!! CURRENT NOT COMPENSATED FOR T° AND PEUKERT !!!! 
                float[] loadAmpsDataPSTime = currentRecord.GetArrayLastMinutes();
                float[] vbusDataPSTime = vbusRecord.GetArrayLastMinutes();
                float[] tempDataPSTime = tempRecord.GetArrayLastMinutes();

                LastMinutesIbat = new float[_totalMinutes+1];
                LastMinutesVbus = new float[_totalMinutes+1];
                LastMinutesTemp = new float[_totalMinutes+1];

                // i counts back from the newest sample. For example, with _totalMinutes 2 and a
                // five-entry history h, indices 2, 1 and 0 get h[4], h[3] and h[2]. A history
                // shorter than the span leaves the oldest slots at 0.
                for (int i = 0; i <= _totalMinutes; i++)
                {
                    if (loadAmpsDataPSTime.Length > i)
                        if (loadAmpsDataPSTime.Length != 0)
                            LastMinutesIbat[_totalMinutes - i] = (loadAmpsDataPSTime[loadAmpsDataPSTime.Length - i - 1]);

                    if (vbusDataPSTime.Length > i)
                        if (vbusDataPSTime.Length != 0)
                            LastMinutesVbus[_totalMinutes - i] = (vbusDataPSTime[vbusDataPSTime.Length - i - 1]);

                    if (tempDataPSTime.Length > i)
                        if (tempDataPSTime.Length != 0)
                            LastMinutesTemp[_totalMinutes - i] = (tempDataPSTime[tempDataPSTime.Length - i - 1]);
                }
              

            }
            catch (Exception ex)
            {
                // empty arrays would need to check for index errors
            }
        }

        /// <summary>
        /// Each entry is a current held for one minute, so the sum is in ampere-minutes and
        /// dividing by 60 gives ampere-hours. For example, three minutes at -30 A give -90 / 60 =
        /// -1.5 Ah. The sign follows the recorded current.
        /// </summary>
        public float GetDischargedAh()
        {
            float retval = 0.0f;
            for(int i=0;i<LastMinutesIbat.Length; i++)
            {
                retval += LastMinutesIbat[i];
            }

            return (retval/60.0f);
        }

        public float GetFinalVoltage()
        {
            // The last index holds the newest minute.
            return LastMinutesVbus[LastMinutesVbus.Length-1];
        }

        /// <summary>
        /// Writes one semicolon-separated row per minute, oldest first. Values use one decimal in
        /// the current thread culture. Rows stop at the shorter of the current and voltage arrays.
        /// Any failure is swallowed, so the caller gets no sign that nothing was written.
        /// </summary>
        public void SaveAsCSV(uint dcID)
        {
            try
            {
                StringBuilder strB = new StringBuilder("");
                strB.Append("IBat;VBus;Temp\r\n");

                int i;
                for (i = 0; i < LastMinutesIbat.Length && i < LastMinutesVbus.Length; i++)
                {
                    strB.Append(LastMinutesIbat[i].ToString("F1") + ";" + LastMinutesVbus[i].ToString("F1") + ";" + LastMinutesTemp[i].ToString("F1") + "\r\n");
                }

                // Name layout is Battery_Test_Record_dc<id>_<start as yyyyMMddTHHmmss>.csv.
                // GetHTMLRecords depends on this exact layout to filter by DC id and to recover
                // the start time.
                string filename = "Battery_Test_Record_dc" + dcID.ToString(CompasStaticVars.TheCultureInfo) + "_" + StartTime.ToString("yyyyMMddTHHmmss") + ".csv";

            

                if (!Directory.Exists(CompasStaticVars.FlashPath + "\\records"))
                {
                    Directory.CreateDirectory(CompasStaticVars.FlashPath + "\\records");
                }

                filename = CompasStaticVars.FlashPath + "\\records\\" + filename;

                Write2File(strB.ToString(), filename);
            }
            catch { }
        }

        /// <summary>
        /// Returns every file in the records folder, whatever its name, or null when the folder
        /// does not exist.
        /// </summary>
        public static string[] GetAvailableLogs()
        {
            string filename = CompasStaticVars.FlashPath + "\\records";
            if (Directory.Exists(filename))
                return Directory.GetFiles(filename);

            return null;
        }

        /// <summary>
        /// Returns an empty builder, with no table at all, when the records folder is missing.
        /// Otherwise it returns headers translated into lang plus one row per matching file.
        /// </summary>
        public static StringBuilder GetHTMLRecords(uint dcID, string lang)
        {
            StringBuilder retval = new StringBuilder();


            string[] files = GetAvailableLogs();

            if(files != null)
            {
                retval.Append(@"<table class=""centered-table"">");
                retval.Append(@"<tr>");
                retval.Append(@"<th class=""line_name"">" + CStr.Translate("Battery Record Info", lang) + "</th>");
                retval.Append(@"<th class=""line_name"">" + CStr.Translate("Download", lang) + "</th>");
                retval.Append(@"</tr>");
                
                for (int i = 0; i < files.Length; i++ )
                {
                    try
                    {
                        string value = files[i];
                        // Drops everything up to the last backslash and removes ".csv", leaving
                        // the bare file name.
                        value = value.Remove(0, value.LastIndexOf('\\') + 1);
                        value = value.Replace(".csv", "");

                        // The trailing underscore keeps dc1 from matching files of dc12.
                        string match = "Battery_Test_Record_dc" + dcID.ToString(CompasStaticVars.TheCultureInfo) + "_";

                        if (!value.StartsWith(match))
                            continue;

                        DateTime dtDCTestStarted = new DateTime();
                      
                        string datetime = String.Empty;
                        datetime = value.Remove(0, match.Length);
                        // ParseExact throws when the remainder is not exactly in yyyyMMddTHHmmss
                        // form; the catch below then skips only that file's row.
                        dtDCTestStarted = DateTime.ParseExact(datetime, "yyyyMMddTHHmmss",
                                                              null);

                        retval.Append(@"<tr>");
                        retval.Append(@"<th class=""cell_left"">" + dtDCTestStarted.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
                        // Relative link to records/<name>.csv, the folder SaveAsCSV writes to.
                        retval.Append(@"<th class=""cell_left"">" + @"<a href=""records/" + value + ".csv" + @""">" + "Download CSV" + "</a></th>");
                        retval.Append(@"</tr>");
                    }
                    catch { }


                }
                retval.Append(@"</table>");
            }

            return retval ;
        }

        private void Write2File(string msg, string filePath)
        {
            try
            {
                // append is false, so an existing file with the same name is overwritten. Any
                // error is swallowed.
                StreamWriter sw = new StreamWriter(filePath, false);

                sw.WriteLine(msg);
                sw.Close();
            }
            catch
            {
            }
        }


        public static XmlDocument BuildXMLforChart(
            Hashtable tempHash,
            string lang)
        {
            
            // Returns null whatever the arguments are.
            return null;
        }
    }
}
