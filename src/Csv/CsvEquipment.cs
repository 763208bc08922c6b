/*
 * Turns an equipment's recorded history into semicolon-separated text, with one column per table
 * entry that has a data record. GetCsvFile builds the whole table in memory at day, hour, minute
 * or (for any other period) second resolution, taking the min, max or plain series as asked. It
 * takes its row timestamps from whichever record holds the longest timestamp array.
 * SaveCsvRecordsFile writes the same kind of table to a file under the records directory. It
 * appends only rows later than the file's last timestamp and computes their timestamps from the
 * cached current time, then trims the oldest rows in blocks once the file grows past a limit.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Csv
{
    /// <summary>
    /// Class handling records
    /// </summary>
    public static class CsvEquipment
    {
        #region Methods

        /// <summary>
        /// Scans every TableData entry with a non-null record and keeps the one whose day timestamp
        /// array is longest. The first such record seeds the choice, and a later one replaces it
        /// only when strictly longer, so on a tie the earliest entry wins: for lengths 3, 5, 5 the
        /// second entry is chosen. Returns that record's day timestamps, or null when no entry has
        /// a record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DateTime[] GetCompleteDateTimeArrayDay(Equipment equ)
        {
            Elements.ElementDataRecord completeTimeEdr = null;
            int length = 0;

            for (int i = 0; i < equ.TableData.Count; i++)
            {
                if (equ.TableData[i].TheElementDataRecord != null)
                {
                    if (completeTimeEdr == null)
                    {
                        completeTimeEdr = equ.TableData[i].TheElementDataRecord;
                        length = completeTimeEdr.GetArrayDateTimeDaysLength();
                    }

                    if (equ.TableData[i].TheElementDataRecord.GetArrayDateTimeDaysLength() > length)
                    {
                        completeTimeEdr = equ.TableData[i].TheElementDataRecord;
                        length = completeTimeEdr.GetArrayDateTimeDaysLength();
                    }
                }
            }

            if (completeTimeEdr == null)
                return null;
            return completeTimeEdr.GetArrayDateTimeDays();
        }

        /// <summary>
        /// Same selection as the day variant, comparing hour timestamp array lengths and returning
        /// the hour timestamps, or null when no entry has a record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DateTime[] GetCompleteDateTimeArrayHour(Equipment equ)
        {
            Elements.ElementDataRecord completeTimeEdr = null;
            int length = 0;

            for (int i = 0; i < equ.TableData.Count; i++)
            {
                if (equ.TableData[i].TheElementDataRecord != null)
                {
                    if (completeTimeEdr == null)
                    {
                        completeTimeEdr = equ.TableData[i].TheElementDataRecord;
                        length = completeTimeEdr.GetArrayDateTimeHoursLength();
                    }

                    if (equ.TableData[i].TheElementDataRecord.GetArrayDateTimeHoursLength() > length)
                    {
                        completeTimeEdr = equ.TableData[i].TheElementDataRecord;
                        length = completeTimeEdr.GetArrayDateTimeHoursLength();
                    }
                }
            }

            if (completeTimeEdr == null)
                return null;
            return completeTimeEdr.GetArrayDateTimeHours();
        }

        /// <summary>
        /// Same selection as the day variant over minute timestamp arrays; returns null when no
        /// entry has a record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DateTime[] GetCompleteDateTimeArrayMinute(Equipment equ)
        {
            Elements.ElementDataRecord completeTimeEdr = null;
            int length = 0;

            for (int i = 0; i < equ.TableData.Count; i++)
            {
                if (equ.TableData[i].TheElementDataRecord != null)
                {
                    if (completeTimeEdr == null)
                    {
                        completeTimeEdr = equ.TableData[i].TheElementDataRecord;
                        length = completeTimeEdr.GetArrayDateTimeMinutesLength();
                    }

                    if (equ.TableData[i].TheElementDataRecord.GetArrayDateTimeMinutesLength() > length)
                    {
                        completeTimeEdr = equ.TableData[i].TheElementDataRecord;
                        length = completeTimeEdr.GetArrayDateTimeMinutesLength();
                    }
                }
            }

            if (completeTimeEdr != null)
                return completeTimeEdr.GetArrayDateTimeMinutes();
            return null;
        }

        /// <summary>
        /// Return a CSV file in a string builder
        /// </summary>
        /// <param name="equ"> </param>
        /// <param name="period"> </param>
        /// <param name="type"> </param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder GetCsvFile(Equipment equ, string period, string type)
        {
            // Columns are gathered first, then rows are written, with the longest series setting
            // the row count. Shorter series are right-aligned so all columns end on the same
            // newest row. Period and type are matched as exact, case-sensitive strings, and each
            // row ends with CRLF.
            StringBuilder res = new StringBuilder("");

            // Stays null for the seconds period or any unrecognized period; those rows get
            // timestamps computed from now instead.
            DateTime[] dateTimeArray = null;
            List<float[]> fLists = new List<float[]>();
            List<string> nameList = new List<string>();

            DateTime now = CompasStaticVars.CachedNow;

            switch (period)
            {
                case "day":
                    dateTimeArray = GetCompleteDateTimeArrayDay(equ);
                    break;
                case "hour":
                    dateTimeArray = GetCompleteDateTimeArrayHour(equ);
                    break;
                case "minute":
                    dateTimeArray = GetCompleteDateTimeArrayMinute(equ);
                    break;
            }

            // fLists and nameList are filled in step, so index i refers to the same entry in both;
            // entries without a record are skipped and get no column.
            for (int i = 0; i < equ.TableData.Count; i++)
            {
                if (equ.TableData[i].TheElementDataRecord != null)
                {
                    if (period == "day")
                    {
                        if (type == "min")
                        {
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastDaysMin());
                        }
                        else if (type == "max")
                        {
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastDaysMax());
                        }
                        else
                        {
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastDays());
                        }
                    }
                    else if (period == "hour")
                    {
                        if (type == "min")
                        {
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastHoursMin());
                        }
                        else if (type == "max")
                        {
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastHoursMax());
                        }
                        else
                        {
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastHours());
                        }
                    }
                    else if (period == "minute")
                    {
                        if (type == "min")
                        {
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastMinutesMin());
                        }
                        else if (type == "max")
                        {
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastMinutesMax());
                        }
                        else
                        {
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastMinutes());
                        }
                    }
                    else
                    {
                        // Any period other than day, hour or minute falls back to the per-second
                        // series, and type is ignored here.
                        fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastSeconds());
                    }
                    nameList.Add(equ.TableData[i].NamePtr.Str);
                }
            }

            // max becomes the longest series length. It stays int.MinValue only when no entry had
            // a record, which selects the NoRecordAvailable branch. If records exist but every
            // array is empty, max is 0 and only the header is written.
            int max = int.MinValue;
            for (int i = 0; i < fLists.Count; i++)
            {
                if (fLists[i].Length > max)
                {
                    max = fLists[i].Length;
                }
            }

            if (max != int.MinValue)
            {
                res.Append("Datetime");
                for (int i = 0; i < fLists.Count; i++)
                {
                    res.Append(";" + nameList[i]);
                }
                res.Append("\r\n");

                for (int j = 0; j < max; j++)
                {
                    if (period == "day")
                    {
                        // When no timestamp array was found, the row starts directly with the
                        // first separator, leaving the Datetime cell empty.
                        if (dateTimeArray != null)
                        {
                            res.Append(dateTimeArray[j].ToString("yyyy'-'MM'-'dd"));
                        }
                    }
                    else if (period == "hour")
                    {
                        if (dateTimeArray != null)
                        {
                            res.Append(dateTimeArray[j].ToString("yyyy'-'MM'-'dd'T'HH':00'"));
                        }
                    }
                    else if (period == "minute")
                    {
                        if (dateTimeArray != null)
                        {
                            res.Append(dateTimeArray[j].ToString("yyyy'-'MM'-'dd'T'HH':'mm"));
                        }
                    }
                    else
                    {
                        // Seconds rows count back from now: with max = 3 the rows are stamped
                        // now-3s, now-2s and now-1s, in sortable ISO 8601 form without a fraction.
                        res.Append(now.AddSeconds(-(max - j)).ToString("s", CompasStaticVars.TheCultureInfo));
                    }

                    for (int i = 0; i < fLists.Count; i++)
                    {
                        // toObtain is how many leading rows this shorter series must leave blank.
                        // With max = 5 and a series of length 3, toObtain = 2: rows 0 and 1 get an
                        // empty cell, row 2 reads element 0 and row 4 reads element 2.
                        int toObtain = max - fLists[i].Length;
                        if (j >= toObtain)
                        {
                            res.Append(";" + fLists[i][j - toObtain].ToString("F2", CompasStaticVars.TheNumberFormat));
                        }
                        else
                            res.Append(";");
                    }
                    res.Append("\r\n");
                }
            }
            else
            {
                // No header is written in this case; the result holds only the NoRecordAvailable
                // text.
                res.Append(Strings.CStr.Gen.NoRecordAvailable);
            }

            return res;
        }


        /// <summary>
        /// Unlike GetCsvFile, the row count here is the shortest series length, and timestamps come
        /// from the cached current time rather than from stored timestamp arrays. count tracks how
        /// many lines the file holds after writing, header included, and drives the trimming at the
        /// end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveCsvRecordsFile(Equipment equ, string filename, string period, string type, int linesToKeep, int lineSwapSize)
        {
            // Tick 0 means there is no usable last timestamp, so every computed row is written.
            DateTime lastDateTime = new DateTime(0);
            int count = 0;
            string firstLine = "";
            // The records directory is created on demand so the StreamWriter below can open the
            // file.
            string dirPath = equ.CompasMonitoringGlobals.GetFullPath("\\records\\");

            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            //Reading file last line to check if it's equal to the last datetime
            if (File.Exists(dirPath + filename))
            {
                // line starts as the empty string, not null, so the loop runs at least once, and
                // each pass shifts the previously read line into lastLineInFile. For a file
                // holding a header and two rows, count ends at 3 and lastLineInFile holds the
                // second row. With only a header, count is 1 and lastLineInFile stays empty.
                string line = firstLine;
                string lastLineInFile = "";
                using (StreamReader sr = new StreamReader(dirPath + filename))
                {
                    // The header is kept so it can be compared with the header this call would
                    // write.
                    firstLine = sr.ReadLine();
                    while (line != null)
                    {
                        lastLineInFile = line;
                        line = sr.ReadLine();
                        count++;
                    }
                }
                // An empty value means the last data row is empty or absent, so lastDateTime stays
                // at tick 0.
                if (lastLineInFile != "")
                {
                    // The last timestamp is parsed only if the row contains ";". On a parse
                    // failure the exception is logged and lastDateTime stays at tick 0, which
                    // means all rows are written.
                    if (lastLineInFile.IndexOf(';') != -1)
                    {
                        try
                        {
                            lastDateTime = DateTime.Parse(lastLineInFile.Substring(0, lastLineInFile.IndexOf(';')));
                        }
                        catch (Exception ex)
                        {
                            equ.CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                        }
                    }
                }
            }

            // Columns are chosen as in GetCsvFile: period selects the series resolution, type
            // selects the min, max or plain series, and entries without a record get no column.
            List<float[]> fLists = new List<float[]>();
            List<string> nameList = new List<string>();

            DateTime now = CompasStaticVars.CachedNow;

            for (int i = 0; i < equ.TableData.Count; i++)
            {
                if (equ.TableData[i].TheElementDataRecord != null)
                {
                    switch (period)
                    {
                        case "day":
                            switch (type)
                            {
                                case "min":
                                    fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastDaysMin());
                                    break;
                                case "max":
                                    fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastDaysMax());
                                    break;
                                default:
                                    fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastDays());
                                    break;
                            }
                            break;
                        case "hour":
                            switch (type)
                            {
                                case "min":
                                    fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastHoursMin());
                                    break;
                                case "max":
                                    fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastHoursMax());
                                    break;
                                default:
                                    fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastHours());
                                    break;
                            }
                            break;
                        case "minute":
                            switch (type)
                            {
                                case "min":
                                    fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastMinutesMin());
                                    break;
                                case "max":
                                    fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastMinutesMax());
                                    break;
                                default:
                                    fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastMinutes());
                                    break;
                            }
                            break;
                        default:
                            // Any other period, including null, writes per-second series and
                            // ignores type.
                            fLists.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastSeconds());
                            break;
                    }
                    nameList.Add(equ.TableData[i].NamePtr.Str);
                }
            }

            //Finding the size of the shortest float array
            int max = int.MaxValue;
            for (int i = 0; i < fLists.Count; i++)
            {
                if (fLists[i].Length < max)
                {
                    max = fLists[i].Length;
                }
            }

            // int.MaxValue remains only when no entry had a record. Nothing is written then, but
            // the trim check below still runs on the line count read from the existing file.
            if (max != int.MaxValue)
            {
                string line1 = "";
                line1 += "Datetime";
                for (int i = 0; i < fLists.Count; i++)
                {
                    line1 += ";" + nameList[i];
                }


                // The file is appended to only when its header matches the current column list;
                // otherwise it is truncated and restarted, so a change in columns discards earlier
                // rows. A missing file leaves firstLine empty and so starts fresh. The encoding
                // writes UTF-8 without a byte order mark.
                using (StreamWriter sw = new StreamWriter(dirPath + filename, line1 == firstLine, new UTF8Encoding(false)))
                {
                    if (line1 != firstLine)
                    {
                        // After a restart the line count begins at 1, for the new header.
                        count = 1;
                        sw.WriteLine(line1);
                    }

                    //Writing records
                    for (int j = 0; j < max; j++)
                    {
                        DateTime dateTime;

                        // Rows step back from now in units of the period and are truncated to the
                        // start of that unit, so the last row is one unit before now. With now at
                        // 14:37:25, period hour and max = 3, the rows are 11:00:00, 12:00:00 and
                        // 13:00:00. Only seconds, minutes and hours are removed, so any sub-second
                        // part remains, but the "s" format below does not print it.
                        switch (period)
                        {
                            case "day":
                                dateTime = now.AddDays(-(max - j));
                                dateTime = dateTime.AddSeconds(-dateTime.Second);
                                dateTime = dateTime.AddMinutes(-dateTime.Minute);
                                dateTime = dateTime.AddHours(-dateTime.Hour);
                                break;
                            case "hour":
                                dateTime = now.AddHours(-(max - j));
                                dateTime = dateTime.AddSeconds(-dateTime.Second);
                                dateTime = dateTime.AddMinutes(-dateTime.Minute);
                                break;
                            case "minute":
                                dateTime = now.AddMinutes(-(max - j));
                                dateTime = dateTime.AddSeconds(-dateTime.Second);
                                break;
                            default:
                                dateTime = now.AddSeconds(-(max - j));
                                break;
                        }

                        // A row is written only when it lies more than one second after the file's
                        // last timestamp, so rerunning within the same unit appends nothing new.
                        // With a last row at 13:00:00, an hourly row at 13:00:00 is skipped and
                        // one at 14:00:00 is written.
                        if (lastDateTime == new DateTime(0) || lastDateTime.AddSeconds(1) < dateTime) //Writing only incomplete records
                        {
                            StringBuilder line = new StringBuilder("");
                            line.Append(dateTime.ToString("s", CompasStaticVars.TheCultureInfo));
                            for (int i = 0; i < fLists.Count; i++)
                            {
                                // Each array is read from its last max entries, so every column
                                // aligns with the most recent timestamps.
                                line.Append(";" + fLists[i][fLists[i].Length - max + j].ToString("F2", CompasStaticVars.TheNumberFormat));
                            }
                            count++;
                            sw.WriteLine(line);
                        }
                    }
                }
            }

            //Deletion of the lines if > lineswapsize + linestokeep
            if (count > linesToKeep + lineSwapSize)
            {
                count = 0;
                using (StreamReader sr = new StreamReader(dirPath + filename))
                {
                    using (StreamWriter sw = new StreamWriter(dirPath + "temprecord.csv", false, new UTF8Encoding(false)))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (count == 0 || count > lineSwapSize)
                            {
                                sw.WriteLine(line);
                            }
                            count++;
                        }
                    }
                }
                // The original is deleted before the move because File.Move with two arguments
                // does not overwrite an existing target.
                File.Delete(dirPath + filename);
                File.Move(dirPath + "temprecord.csv", dirPath + filename);
            }
        }
        #endregion
    }
}
