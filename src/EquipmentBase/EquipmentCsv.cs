/*
 * Turns an equipment's recorded element data into semicolon-separated text. GetCsvFileV2 builds a
 * whole CSV in memory from one or more equipments: a header of column names, then one row per
 * timestamp returned by DataRecorder's consolidation, with cells formatted per element.
 * SaveCsvRecordsFile instead appends the latest day, hour, minute or second values of one
 * equipment to a file in the records folder. It skips rows the file already holds and drops old
 * rows once the file grows past a limit. The three GetCompleteDateTimeArray helpers pick the
 * record with the longest timestamp array at one resolution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Records;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Optimization;


namespace ZalmeMex.EquipmentBase
{
	public static class EquipmentCsv
	{
		/// <summary>
		/// Scans every element of the equipment that has a record and keeps the one whose day
		/// timestamp array is longest. With equal lengths the first one found wins, because the
		/// test is a strict greater-than. Returns that record's day timestamps, or null when no
		/// element has a record.
		/// </summary>
		private static DateTime[] GetCompleteDateTimeArrayDay(Equipment equ)
		{
			ElementDataRecord elt = null;
			int anArrayLength = 0;

			for (int i = 0; i < equ.TableData.Count; i++)
			{
				if (equ.TableData[i].TheElementDataRecord != null)
				{
					// The first record found seeds the candidate, so records whose arrays all have
					// length zero still yield timestamps instead of null.
					if (elt == null)
					{
						elt = equ.TableData[i].TheElementDataRecord;
						anArrayLength = elt.GetArrayDateTimeDaysLength();
					}
					if (equ.TableData[i].TheElementDataRecord.GetArrayDateTimeDaysLength() > anArrayLength)
					{
						elt = equ.TableData[i].TheElementDataRecord;
						anArrayLength = elt.GetArrayDateTimeDaysLength();
					}
				}
			}
			if (elt == null)
			{
				return null;
			}
			else
			{
				return elt.GetArrayDateTimeDays();
			}
		}

		/// <summary>
		/// Same selection as the day variant, by hour array length: with records of 24 and 48
		/// hours, the 48-hour record's timestamps are returned.
		/// </summary>
		private static DateTime[] GetCompleteDateTimeArrayHour(Equipment equ)
		{
			ElementDataRecord elt = null;
			int anArrayLength = 0;

			for (int i = 0; i < equ.TableData.Count; i++)
			{
				if (equ.TableData[i].TheElementDataRecord != null)
				{
					if (elt == null)
					{
						elt = equ.TableData[i].TheElementDataRecord;
						anArrayLength = elt.GetArrayDateTimeHoursLength();
					}
					if (equ.TableData[i].TheElementDataRecord.GetArrayDateTimeHoursLength() > anArrayLength)
					{
						elt = equ.TableData[i].TheElementDataRecord;
						anArrayLength = elt.GetArrayDateTimeHoursLength();
					}
				}
			}
			if (elt == null)
			{
				return null;
			}
			else
			{
				return elt.GetArrayDateTimeHours();
			}
		}

		/// <summary>
		/// Same selection by minute array length, again null when no element has a record.
		/// </summary>
		private static DateTime[] GetCompleteDateTimeArrayMinute(Equipment equ)
		{
			ElementDataRecord elt = null;
			int anArrayLength = 0;

			for (int i = 0; i < equ.TableData.Count; i++)
			{
				if (equ.TableData[i].TheElementDataRecord != null)
				{
					if (elt == null)
					{
						elt = equ.TableData[i].TheElementDataRecord;
						anArrayLength = elt.GetArrayDateTimeMinutesLength();
					}
					if (equ.TableData[i].TheElementDataRecord.GetArrayDateTimeMinutesLength() > anArrayLength)
					{
						elt = equ.TableData[i].TheElementDataRecord;
						anArrayLength = elt.GetArrayDateTimeMinutesLength();
					}
				}
			}
			if (elt != null)
			{
				return elt.GetArrayDateTimeMinutes();
			}
			return null;
		}

		/// <summary>
		/// Chooses how GetCsvFileV2 names each column: by element Id, by the concatenated group and
		/// subgroup name, or by the element name.
		/// </summary>
		public enum EheaderCsv
		{
			NameOnly,
			GroupSubgroupName,
			Id
		}

		/// <summary>
		/// Only enabled elements with a record become columns, and rec and formatList grow in step
		/// with the header, so column j of every row holds rec[j] formatted with formatList[j]. The
		/// full DateTime range and groupByInterval are passed straight to the consolidation.
		/// </summary>
		public static StringBuilder GetCsvFileV2(List<Equipment> equs, DateTimeOptimized.EResolution resolution, DataRecorder.ERecType type, EheaderCsv headerCsv, ETimeZone eTimeZone, uint groupByInterval)
		{
			StringBuilder csvFile = new StringBuilder();
			List<string> formatList = new List<string>();

			csvFile.Append("Datetime");
			List<ElementDataRecord> rec = new List<ElementDataRecord>();
			string nameSite = "";
			foreach(Equipment equ in equs)
			{
				// With several equipments each column name is prefixed, e.g. short path P and
				// element Temp give s_P|Temp, so same-named elements of different equipments stay
				// apart; a single equipment keeps bare names.
				if (equs.Count > 1)
				{
					nameSite = "s_" + equ.GetEquShortPathWithoutSite() + "|";
				}

				for (int i = 0; i < equ.TableData.Count; i++)
				{
					if (!equ.TableData[i].Disabled && equ.TableData[i].TheElementDataRecord != null)
					{
						rec.Add(equ.TableData[i].TheElementDataRecord);

						string nameElt = "";
						if (headerCsv == EheaderCsv.Id)
						{
							nameElt = equ.TableData[i].Id.ToString();
						}
						else if (headerCsv == EheaderCsv.GroupSubgroupName)
						{
							nameElt = equ.TableData[i].GroupSubgroupNameConcat;
						}
						else
						{
							nameElt = equ.TableData[i].NamePtr.Str;
						}

						if (!string.IsNullOrEmpty(nameSite))
						{
							nameElt = nameSite + nameElt;
						}

						// Collect the format of available data
						formatList.Add(equ.TableData[i].TheElementDataRecord.GetFormat());
						// Fill the csv header
						csvFile.Append(";" + nameElt);
					}
				}
			}
			csvFile.Append("\r\n");

			// The consolidation takes one record type per record in rec order, and every record
			// gets the same requested type.
			List<DataRecorder.ERecType> rts = new List<DataRecorder.ERecType>(rec.Count);
			for (int i = 0; i < rec.Count; i++)
			{
				rts.Add(type);
			}
			// Each entry becomes one row: a timestamp key and one float per record, in the same
			// order as rec and the header.
			Dictionary<DateTime, float[]> dictCsv = DataRecorder.ConsolidateRecordsAndGroupByInterval(rec, resolution, rts, DateTime.MinValue, DateTime.MaxValue, groupByInterval);

			// Second resolution prints timestamps to the second; every other resolution prints
			// them to the minute.
			DateTimeOptimized.EIsoAccuracy acc = resolution == DateTimeOptimized.EResolution.Second ? DateTimeOptimized.EIsoAccuracy.Second : DateTimeOptimized.EIsoAccuracy.Minute;
			// Fill the csv content
			foreach (KeyValuePair<DateTime, float[]> kvp in dictCsv)
			{
				DateTimeOptimized.AppendKindUtcToIso(kvp.Key, csvFile, eTimeZone, acc);

				for(int j=0; j< kvp.Value.Length; j++)
				{
					csvFile.Append(";");// One separator every time
					// A NaN leaves the cell empty while its separator is still written, so later
					// columns keep their place: values a, NaN, b give time;a;;b.
					if (!float.IsNaN(kvp.Value[j]))
					{
						csvFile.Append(kvp.Value[j].ToString(formatList[j], StringMgr.TheNumberFormat));
					}
				}
				csvFile.Append("\r\n"); // next line
			}

			return csvFile;
		}

		/// <summary>
		/// Appends recent record values of one equipment to filename in the records folder. period
		/// picks day, hour or minute arrays; any other value picks seconds and ignores type. type
		/// picks min, max or, for any other value, the plain arrays.
		/// </summary>
		public static void SaveCsvRecordsFile(Equipment equ, string filename, string period, string type, int linesToKeep, int lineSwapSize)
		{
			DateTime lastDateTimeDataInFile = new DateTime(0);

			int lineTotalOfFiles = 0;
			// If the file already exist, load last datetime in it !
			string line = "";
			// The folder is created on first use so the StreamWriter below can open the file.
			string path = equ.CompasMonitoringGlobals.FileMgr.GetFullPath(@"\records\");
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			// Reads the existing file once: line keeps its first line (the header), lastline keeps
			// its last line, and lineTotalOfFiles counts the lines. A header-only file leaves
			// lastline empty, so no date is parsed.
			if (File.Exists(path + filename))
			{
				string oldline = line;
				string lastline = "";
				using (StreamReader file = new StreamReader(path + filename))
				{
					line = file.ReadLine();
					while (oldline != null)
					{
						lastline = oldline;
						oldline = file.ReadLine();
						lineTotalOfFiles++;
					}
				}
				if (lastline != "")
				{
					// A row with a "Z;" marker is parsed up to the first 'Z', any other row up to
					// the first ';', as the last date written. On a parse failure the date stays at
					// zero and every row is written.
					if(lastline.IndexOf("Z;",StringComparison.Ordinal )!= -1)
					{
						try
						{
							lastDateTimeDataInFile = DateTime.Parse(lastline.Substring(0, lastline.IndexOf('Z')));
						}
						catch (Exception ex)
						{
					  		equ.CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
						}
					}
					else if (lastline.IndexOf(';') != -1)
					{
						try
						{
							lastDateTimeDataInFile = DateTime.Parse(lastline.Substring(0, lastline.IndexOf(';')), StringMgr.TheCultureInfo);
						}
						catch (Exception ex)
						{
							equ.CompasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
						}
					}
				}
			}

			List<float[]> myArrayFloat = new List<float[]>();
			List<string> myHeaders = new List<string>();
			List<string> myFormat = new List<string>();
			// One clock value dates every row of this call, so the rows stay evenly spaced.
			DateTime now = TimeMgr.CachedNow;

			for (int i = 0; i < equ.TableData.Count; i++)
			{
				if (equ.TableData[i].TheElementDataRecord != null)
				{
					switch (period)
					{
						case "day":
							if (type == "min")
							{
								myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastDaysMin());
							}
							else if (type == "max")
							{
								myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastDaysMax());
							}
							else
							{
								myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastDays());
							}
							break;
						case "hour":
							if (type == "min")
							{
								myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastHoursMin());
							}
							else if (type == "max")
							{
								myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastHoursMax());
							}
							else
							{
								myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastHours());
							}
							break;
						case "minute":
							if (type == "min")
							{
								myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastMinutesMin());
							}
							else if (type == "max")
							{
								myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastMinutesMax());
							}
							else
							{
								myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastMinutes());
							}
							break;
						default:
							myArrayFloat.Add(equ.TableData[i].TheElementDataRecord.GetArrayLastSeconds());
							break;
					}
					myHeaders.Add(equ.TableData[i].NamePtr.Str);
					myFormat.Add(equ.TableData[i].TheElementDataRecord.GetFormat());
				}
			}

			// Evaluate the smallest array
			int smallestArray = int.MaxValue;

			// Rows are limited to the shortest array. If no element has a record, smallestArray
			// stays int.MaxValue and no file is written. If an array is empty, only the header can
			// be written.
			for (int j = 0; j < myArrayFloat.Count; j++)
			{
				if (myArrayFloat[j].Length < smallestArray)
				{
					smallestArray = myArrayFloat[j].Length;
				}
			}

			if (smallestArray != int.MaxValue)
			{
				string headerString = "";
				headerString += "Datetime";
				for (int i = 0; i < myArrayFloat.Count; i++)
				{
					headerString = headerString + ";" + myHeaders[i];
				}

				// The file is appended only when its first line equals the header built now.
				// Otherwise (a new file, or changed columns) it is overwritten, the line count
				// restarts at 1 and the header is written first.
				using (StreamWriter file = new StreamWriter(path + filename, append: headerString == line, encoding: new UTF8Encoding(false)))
				{
					if (headerString != line)
					{
						lineTotalOfFiles = 1;
						file.WriteLine(headerString);
					}
					// Row j is dated smallestArray - j units before now and truncated to that
					// unit: with 3 rows, period hour and now 14:25:10, the rows are 11:00:00,
					// 12:00:00 and 13:00:00.
					for (int j = 0; j < smallestArray; j++)
					{
						DateTime currDate;
						switch (period)
						{
							case "day":
								currDate = now.AddDays(-(smallestArray - j));
								// Time has to be 00H00 00S
								currDate = currDate.AddSeconds(-currDate.Second);
								currDate = currDate.AddMinutes(-currDate.Minute);
								currDate = currDate.AddHours(-currDate.Hour);

								break;
							case "hour":
								currDate = now.AddHours(-(smallestArray - j));
								// Set time to hthh
								currDate = currDate.AddSeconds(-currDate.Second);
								currDate = currDate.AddMinutes(-currDate.Minute);
								break;
							case "minute":
								currDate = now.AddMinutes(-(smallestArray - j));
								// Set time to hthh
								currDate = currDate.AddSeconds(-currDate.Second);
								break;
							default:
								currDate = now.AddSeconds(-(smallestArray - j));
								break;
						}
						// Only rows more than one second later than the file's last date are
						// written, so a second run within the same period adds no duplicates; a
						// zero date writes every row.
						if (lastDateTimeDataInFile == new DateTime(0) || lastDateTimeDataInFile.AddSeconds(1) < currDate)
						{
							StringBuilder fileline = new StringBuilder("");
							fileline.Append(currDate.ToString("s", StringMgr.TheCultureInfo));
							for (int i = 0; i < myArrayFloat.Count; i++)
							{
								// Arrays are aligned at their ends: with lengths 5 and 3 there are
								// 3 rows, and row 0 reads index 2 of the first array and index 0
								// of the second.
								fileline.Append(";" + myArrayFloat[i][myArrayFloat[i].Length - smallestArray + j].ToString(myFormat[i], StringMgr.TheNumberFormat));
							}
							lineTotalOfFiles++;
							file.WriteLine(fileline);
						}
					}
				}
			}

			// Limit the csv file to maxLines:
			// If more lines written than maxLines + lineSwapSize
			// swap => Create a new file record from the file created lines (last maxLines lines)
			// Write the backup file first line to the new file
			// Write the backup file except the first lineSwapSize lines
			// Delete the old file
			// Move the created file to the old file
			if (lineTotalOfFiles > ((linesToKeep + lineSwapSize)))
			{
				int swapTemoin = 0;
				using (StreamReader file = new StreamReader(path + filename))
				{
					using (StreamWriter fileTemp = new StreamWriter(path + "temprecord.csv", false, new UTF8Encoding(false)))
					{
						while ((line = file.ReadLine()) != null)
						{
							if (swapTemoin == 0 || swapTemoin > lineSwapSize)
							{
								fileTemp.WriteLine(line);
							}
							swapTemoin++;// nb de lignes
						}
					}
				}
				// The old file is deleted first because File.Move throws when the destination
				// already exists.
				File.Delete(path + filename);
				File.Move(path + "temprecord.csv", path + filename);
			}
		}
	}
}
