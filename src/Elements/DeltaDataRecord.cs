/*
 * Keeps a deadband-filtered history of one element's values. NewValue queues a point in RAM only
 * when it is the first or has moved at least the delta away from the last one kept.
 * ManageFlashWrite, called repeatedly, flushes that queue as 8-byte records to a binary file about
 * every sixteen calls. The file is cut back to the newest flashSize records once it grows past 1.3
 * times that size. The readers (optimised copy for charts, XML, CSV) walk the file first and then
 * the RAM queue, since the queue always holds the newer points; _lockFile guards the file and the
 * queue object guards the queue.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using ZalmeMex.CustLibs.Ryu;
using ZalmeMex.Features.Time;
using ZalmeMex.Optimization;

#endregion

// ReSharper disable LocalVariableHidesMember

// ReSharper disable InconsistentNaming
using ZalmeMex.Helpers;

namespace ZalmeMex.Elements
{
    public class DeltaDataRecord : CountObject
    {
        /// <summary>
        /// Element this history belongs to; its equipment supplies the file name and folder, and
        /// its Id and format feed the exports.
        /// </summary>
        private readonly ElementData _relatedData;
        /// <summary>
        /// Number of records the file is trimmed back to, and the base for sizing export buffers.
        /// </summary>
        private int _flashSize;
        /// <summary>
        /// Half-width of the deadband: a value strictly within this distance of _lastValue is
        /// dropped.
        /// </summary>
        private float _delta;
        /// <summary>
        /// Points accepted by NewValue but not yet written to the file; they are newer than any
        /// point in the file.
        /// </summary>
        private readonly QueueOfDateVal _lastRecordsRam;
        private readonly object _lockFile = new object();
        private static readonly long Ticks1970 = new DateTime(1970, 1, 1, 0, 0, 0).Ticks;
        /// <summary>
        /// NaN until the first value is kept, so that first value always passes the deadband test.
        /// </summary>
        private float _lastValue = float.NaN;
        /// <summary>
        /// Calls to ManageFlashWrite since the last flush.
        /// </summary>
        private int _counter;

        /// <summary>
        /// Records held in total, file plus RAM.
        /// </summary>
        public uint ActualSize
        {
            get
            {
                if (!File.Exists(FilePath)) return (uint) _lastRecordsRam.Count;
                {
                    FileInfo fi = new FileInfo(FilePath);
                    // Each record takes 8 bytes, so the byte length divided by 8 gives the record
                    // count; a partial trailing record is not counted.
                    return (uint) (fi.Length/8) + (uint) _lastRecordsRam.Count;
                }
            }
        }

        private uint ActualFileSize
        {
            get
            {
                if (!File.Exists(FilePath)) return 0;
                {
                    FileInfo fi = new FileInfo(FilePath);
                    return (uint) (fi.Length/8);
                }
            }
        }

        /// <summary>
        /// Deletes the file and empties the RAM queue; when there is no file, the RAM queue is left
        /// as it is.
        /// </summary>
        public void ClearAll()
        {
            if (File.Exists(FilePath))
            {
                lock (_lockFile)
                {
                    File.Delete(FilePath);
                    _lastRecordsRam.Clear();
                }
            }
        }

        /// <summary>
        /// Builds a chart copy holding at most the last lastMax file records, followed by every RAM
        /// record, in time order.
        /// </summary>
        public DateValMinMaxOptimisedCopy AsOptimisedCopy(uint lastMax)
        {
            DateValMinMaxOptimisedCopy copy = new DateValMinMaxOptimisedCopy(100, false, false);

            if (File.Exists(FilePath))
            {
                lock (_lockFile)
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(FilePath, FileMode.Open)))
                    {
                        long clength = reader.BaseStream.Length;
                        byte[] buffer = new byte[51200];
                        // Starts lastMax records before the end, or at 0 when the file is shorter:
                        // with 100 records (800 bytes) and lastMax 30, reading starts at byte 560.
                        uint start = (uint) Math.Max(0L, clength - lastMax * 8);
                        reader.BaseStream.Seek(start, SeekOrigin.Begin);

                        int read;
                        // 51200 is a multiple of 8, so every chunk except the last holds only
                        // whole records.
                        while ((read = reader.Read(buffer, 0, 51200)) > 0)
                        {
                            for (int i = 0; i < read; i += 8)
                            {
                                // Record layout: a 4-byte timestamp counted from 1970, then a
                                // 4-byte float value.
                                uint uint32 = BitConverter.ToUInt32(buffer, i);
                                DateTime time = uint32.FromTimeStamp1970();
                                float float32 = BitConverter.ToSingle(buffer, 4 + i);
                                copy.Values.AddS(new DateAvMinMax
                                {
                                    Average = float32,
                                    Time = time
                                });
                            }
                        }
                        reader.Close();
                    }
                }
            }

            // RAM points come after the file points, which keeps the copy in time order.
            lock (_lastRecordsRam)
            {
                if (_lastRecordsRam.Count > 0)
                {
                    foreach (DateVal record in _lastRecordsRam)
                    {
                        copy.Values.AddS(new DateAvMinMax
                        {
                            Average = record.Value,
                            Time = record.Time
                        });
                    }
                }
            }
            return copy;
        }

        /// <summary>
        /// Appends the newest lastMax records (file, then RAM) as the JSON points of a chart ([milliseconds since
        /// 1970, value], two decimals) and gives their span: first and last dates, smallest and largest values.
        /// </summary>
        public ChartInfo AppendToStringBuilderJsonAndGetInfo(StringBuilder strB, uint lastMax)
        {
            DateValMinMaxOptimisedCopy copy = AsOptimisedCopy(lastMax);
            copy.AppendJson(strB, "F2", null, null);
            ChartInfo info = copy.GetChartInfo();
            // Minimum and maximum are only set from the copy when it has points; otherwise
            // GetChartInfo's values stand.
            if (copy.Size > 0)
            {
                info.MinValue = copy.MinOffAll;
                info.MaxValue = copy.MaxOffAll;
            }
            return info;
        }

        /// <summary>
        /// Writes two parallel semicolon-separated lists, times in delta_datetime and values in
        /// delta, so the n-th time belongs to the n-th value.
        /// </summary>
        public unsafe void AppendToXml(XmlWriter xmlwriter, DateTime? from, uint max, string format, ETimeZone timeZone)
        {
            // Value decimals: two by default, or the digit from a format such as "F3", which gives
            // 3; 0 and 9 are passed to the parser as bounds.
            uint digits = 2;
            if (format.StartsWith("F") && format.Length == 2)
            {
                SomeFunctions.TryParseAndWriteUInt(format.Substring(1), ref digits, 0, 9);
            }

            // Capacities are estimates from _flashSize, about nine characters per value, to limit
            // regrowth.
            StringBuilder strbTimes = new StringBuilder(DateTimeOptimized.GetStrbCsvSizeFor(_flashSize, timeZone, true));
            StringBuilder strbValues = new StringBuilder(_flashSize * 9);
            bool first = true;
            uint count = 0;

            // A 40-character native buffer reused by Ryu to format each float; its pointer is why
            // the method is unsafe.
            using (var dest = new NativeArrayChar(new char[40]))
            {
                if (File.Exists(FilePath))
                {
                    lock (_lockFile)
                    {
                        using (BinaryReader reader = new BinaryReader(File.Open(FilePath, FileMode.Open)))
                        {
                            long clength = reader.BaseStream.Length;

                            while (reader.BaseStream.Position < clength)
                            {
                                // max caps the total across file and RAM; records skipped by the
                                // from filter do not count toward it.
                                if (count >= max) break;

                                byte[] list = reader.ReadBytes(51200);

                                for (int i = 0; i < list.Length; i += 8)
                                {
                                    if (count >= max) break;

                                    uint uint32 = BitConverter.ToUInt32(list, i);
                                    DateTime time = uint32.FromTimeStamp1970();
                                    // Only records strictly after from are kept; a record at
                                    // exactly from is skipped.
                                    if (from.HasValue && !(time > from)) continue;

                                    float float32 = BitConverter.ToSingle(list, 4 + i);

                                    // The separator goes before every item but the first, in both
                                    // lists, so they stay aligned.
                                    if (!first)
                                    {
                                        strbTimes.Append(';');
                                        strbValues.Append(';');
                                    }

                                    DateTimeOptimized.AppendKindUtcToIso(time, strbTimes, timeZone, DateTimeOptimized.EIsoAccuracy.Second);

                                    int length = Ryu.FloatToCharsWithDecimalFormatIfRelevant(float32, dest, digits);
                                    for (int index = 0; index < length; index++)
                                    {
                                        strbValues.Append(dest.Ptr[index]);
                                    }

                                    count++;
                                    first = false;
                                }
                            }
                            reader.Close();
                        }
                    }
                }

                // RAM points are newer than the file, so they follow it; they are exported even
                // when no file exists.
                lock (_lastRecordsRam)
                {
                    foreach (DateVal record in _lastRecordsRam)
                    {
                        if (count >= max) break;
                        if (from.HasValue && !(record.Time > from)) continue;

                        if (!first)
                        {
                            strbTimes.Append(";");
                            strbValues.Append(";");
                        }

                        DateTimeOptimized.AppendKindUtcToIso(record.Time, strbTimes, timeZone, DateTimeOptimized.EIsoAccuracy.Second);

                        int length = Ryu.FloatToCharsWithDecimalFormatIfRelevant(record.Value, dest, digits);
                        for (int i = 0; i < length; i++)
                        {
                            strbValues.Append(dest.Ptr[i]);
                        }

                        count++;
                        first = false;
                    }
                }
            }

            xmlwriter.WriteStartElement("delta_datetime");
            xmlwriter.WriteString(strbTimes.ToString());
            xmlwriter.WriteEndElement();
            xmlwriter.WriteStartElement("delta");
            xmlwriter.WriteString(strbValues.ToString());
            xmlwriter.WriteEndElement();
        }

        private string _shortName = "";

        public DeltaDataRecord(ElementData relatedData, float delta, int flashSize)
        {
            _relatedData = relatedData;
            _lastRecordsRam = new QueueOfDateVal(10);
            _delta = delta;
            _flashSize = flashSize;
        }

        public void ReInitParams(float delta, int flashSize)
        {
            _delta = delta;
            _flashSize = flashSize;
        }

        /// <summary>
        /// Drops NaN and infinite values, then the deadband test: with last value 10 and delta 0.5,
        /// 10.3 is dropped while 10.5 and 9.5 are kept, as the bounds are strict.
        /// </summary>
        public void NewValue(DateTime now, float value)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
            {
                return;
            }

            if (value > _lastValue - _delta && value < _lastValue + _delta && !float.IsNaN(_lastValue)) return;
            lock (_lastRecordsRam)
            {
                _lastRecordsRam.Enqueue(new DateVal
                {
                    Time = now,
                    Value = value
                });
                // The kept value becomes the new centre of the deadband, so slow drift is recorded
                // once it adds up to delta.
                _lastValue = value;
            }
        }

        /// <summary>
        /// Flushes the RAM queue on the sixteenth call or later; with an empty queue the counter
        /// keeps growing and the flush happens on the next call that finds data.
        /// </summary>
        public void ManageFlashWrite()
        {
            _counter++;

            if (_counter > 15 && _lastRecordsRam.Count > 0)
            {
                AppendInBinaryFile();
                _counter = 0;
            }
        }

        /// <summary>
        /// Built once on first use from the equipment's complete short name, "data" and the element
        /// Id, then cached.
        /// </summary>
        public string ShortName
        {
            get
            {
                if (string.IsNullOrEmpty(_shortName)) _shortName = _relatedData.Equip.GetCompleteShortName() + "data" + _relatedData.Id;
                return _shortName;
            }
        }

        private string _filePath = "";

        /// <summary>
        /// Computed once and cached: the records folder from the file manager plus ShortName and
        /// "_delta.rec".
        /// </summary>
        public string FilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_filePath))
                {
                    string[] fileNames = Directory.GetFiles(_relatedData.Equip.CompasMonitoringGlobals.FileMgr.GetFullPath(@"\records\"));

                    _filePath = _relatedData.Equip.CompasMonitoringGlobals.FileMgr.GetFullPath(@"\records\" + ShortName + "_delta.rec");
                }
                return _filePath;
            }
        }

        private static readonly UTF8Encoding Encoding = new UTF8Encoding(false);

        /// <summary>
        /// Moves every RAM point into the file, then trims the file if it has grown too large.
        /// </summary>
        private void AppendInBinaryFile()
        {
            // Without related data or equipment it returns before draining, so the RAM points stay
            // queued.
            if (_relatedData == null || _relatedData.Equip == null) return;

            List<DateVal> temp = new List<DateVal>();
                                              
            // Drains under the queue lock into a local list, so NewValue is not held up by the
            // file write that follows.
            lock (_lastRecordsRam)
            {
                while (_lastRecordsRam.Count > 0)
                {
                    temp.Add(_lastRecordsRam.Dequeue());
                }
            }
            lock (_lockFile)
            {
                uint tail;
                // Append mode creates the file when it does not exist.
                using (FileStream ms = new FileStream(FilePath, FileMode.Append))
                {
                    using (BinaryWriter writer = new BinaryWriter(ms, Encoding))
                    {
                        foreach (DateVal val in temp)
                        {
                            writer.Write(val.Time.ToTimeStamp1970());
                            writer.Write(val.Value);
                        }

                        // File length in bytes after the append, used to decide trimming.
                        tail = (uint)ms.Length;
                    }
                }
                if (tail % 8 != 0) GC.KeepAlive((object)tail);

                // Trims only past 1.3 times the target, so rewrites are rare instead of happening
                // on every flush.
                if (tail > _flashSize * 8 * 1.3)
                {
                    // Bytes to skip so the newest _flashSize records remain: with _flashSize 1000,
                    // a 10408-byte file passes the 10400-byte threshold and 2408 bytes are
                    // skipped, leaving 8000 bytes.
                    uint dist = tail - (uint)(_flashSize * 8);
                    if (File.Exists(FilePath))
                    {
                        // The file is renamed and its tail copied back under the original name,
                        // then the temporary copy is deleted.
                        File.Move(FilePath, FilePath + ".tmp");

                        using (var readStream = File.OpenRead(FilePath + ".tmp"))
                        using (var writeStream = File.OpenWrite(FilePath))
                        {
                            Byte[] buffer = new Byte[1024];
                            readStream.Seek(dist, SeekOrigin.Begin);
                            int len;
                            // Copies until Read returns 0; that last pass writes zero bytes.
                            do
                            {
                                len = readStream.Read(buffer, 0, 1024);
                                writeStream.Write(buffer, 0, len);
                            } while (len != 0);
                        }

                        if (File.Exists(FilePath + ".tmp"))
                        {
                            File.Delete(FilePath + ".tmp");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports every record, file first then RAM, one "time;value" line each with CRLF endings
        /// and no limit; the decimals come from the element's format as in AppendToXml.
        /// </summary>
        public unsafe StringBuilder GetCsvRecordsAsStringBuilder(ETimeZone timeZone)
        {
            uint digits = 2;
            string format = _relatedData.TheElementDataRecord.GetFormat();
            if (format.StartsWith("F") && format.Length == 2)
            {
                SomeFunctions.TryParseAndWriteUInt(format.Substring(1), ref digits, 0, 9);
            }

            StringBuilder strb = new StringBuilder();

            using (var dest = new NativeArrayChar(new char[40]))
            {
                if (File.Exists(FilePath))
                {
                    lock (_lockFile)
                    {
                        using (BinaryReader reader = new BinaryReader(File.Open(FilePath, FileMode.Open)))
                        {
                            // To get the total size
                            long clength = reader.BaseStream.Length;

                            while (reader.BaseStream.Position < clength)
                            {
                                // To read by blocks of 51200 bytes
                                byte[] list = reader.ReadBytes(51200);

                                for (int i = 0; i < list.Length; i += 8)
                                {
                                    // To read time U32
                                    uint uint32 = BitConverter.ToUInt32(list, i);

                                    DateTimeOptimized.AppendKindUtcToIso(uint32.FromTimeStamp1970(), strb, timeZone, DateTimeOptimized.EIsoAccuracy.Second);

                                    strb.Append(';');

                                    // To read value of float
                                    // Convert current byte by 4 bytes (float)
                                    float float32 = BitConverter.ToSingle(list, 4 + i);

                                    int length = Ryu.FloatToCharsWithDecimalFormatIfRelevant(float32, dest, digits);

                                    for (int index = 0; index < length; index++)
                                    {
                                        strb.Append(dest.Ptr[index]);
                                    }

                                    strb.Append("\r\n");
                                }
                            }
                            reader.Close();
                        }
                    }
                }

                lock (_lastRecordsRam)
                {
                    foreach (DateVal record in _lastRecordsRam)
                    {
                        DateTimeOptimized.AppendKindUtcToIso(record.Time, strb, timeZone, DateTimeOptimized.EIsoAccuracy.Second);
                        strb.Append(';');
                        int length = Ryu.FloatToCharsWithDecimalFormatIfRelevant(record.Value, dest, digits);
                        for (int i = 0; i < length; i++)
                        {
                            strb.Append(dest.Ptr[i]);
                        }

                        strb.Append("\r\n");
                    }
                }
            }
            return strb;
        }

        /// <summary>
        /// One line per record that has a delta history: element Id and name, RAM queue count and
        /// file record count.
        /// </summary>
        public static void AppendDebugInfo(StringBuilder strb, ElementDataRecord[] dataRecords)
        {
            // Any exception is swallowed so debug output never throws; lines already appended are
            // kept.
            try
            {
                foreach (var edr in dataRecords)
                {
                    var ddr = edr.DeltaDataRecord;
                    if (ddr != null)
                    {
                        strb.Append(edr.RelatedData.Id + edr.RelatedData.NamePtr.Str);
                        strb.Append(" - RAM:" + ddr._lastRecordsRam.Count + " - FLASH: " + ddr.ActualFileSize + "\r\n");
                    }
                }
            } catch (Exception)
            {
               
            }
        }

    }
}
