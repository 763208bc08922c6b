/*
 * Thread-safe queue of time/value samples built on QueueSafe. Snapshots and aggregates are
 * computed while holding Locker, so the contents don't change during iteration. It converts to an
 * average-only QueueOfDateAvMinMax, extracts arrays, and computes min, max and average, or a sum,
 * over the newest entries. It also writes the samples as two raw XML elements through a
 * FastWriterForDateAvMinMax.
 */
using System;
using System.Xml;
using ZalmeMex.Features.Strings;
using ZalmeMex.Optimization;

namespace ZalmeMex.Elements
{
    public class QueueOfDateVal : QueueSafe<DateVal>
    {
        public QueueOfDateVal(int size)
            : base(size)
        { }
        public QueueOfDateAvMinMax ToQueueOfDateAvMinMax()
        {
            QueueOfDateAvMinMax q;
            lock (Locker)
            {
                q = new QueueOfDateAvMinMax(Count);
                foreach (DateVal h in this)
                {
                    // Only Time and Average are copied from each sample. Min and Max stay at
                    // whatever DateAvMinMax starts with.
                    q.Enqueue(new DateAvMinMax
                    {
                        Time = h.Time,
                        Average = h.Value
                    });
                }
            }
            return q;
        }
        public DateTime[] ArrayDateTime
        {
            get
            {
                DateTime[] time;
                lock (Locker)
                {
                    // Sized while holding the lock, so the array length matches the number of
                    // entries copied.
                    time = new DateTime[Count];
                    uint j = 0;
                    foreach (DateVal h in this)
                    {
                        time[j] = h.Time;
                        j++;
                    }
                }
                return time;
            }
        }
        public float[] ValArray
        {
            get
            {
                float[] vals;
                lock (Locker)
                {
                    vals = new float[Count];
                    uint j = 0;
                    foreach (DateVal h in this)
                    {
                        vals[j] = h.Value;
                        j++;
                    }
                }
                return vals;
            }
        }
        public DateAvMinMax GetDateAvMinMaxForLast(DateTime from, int size)
        {
            // The result carries the from time, not the time of any sample.
            DateAvMinMax val = ElementDataRecord.FactoryDateAvMinMax();
            val.Time = from;
            float max = float.MinValue;
            float min = float.MaxValue;
            bool used = false;
            int i = 0;
            lock (Locker)
            {
                if (Count == 0)
                {
                    val.Average = float.NaN;
                    val.Max = float.NaN;
                    val.Min = float.NaN;
                    return val;
                }
                int count = 0;
                float tot = 0f;
                foreach (DateVal h in this)
                {
                    // i >= Count - size keeps only the newest size entries. With Count 10 and size
                    // 3, indices 7 to 9 qualify, and a size at or above Count covers all of them.
                    // Entries must also be at or after from and not NaN.
                    if (i >= (Count - size) && h.Time >= from && !float.IsNaN(h.Value))
                    {
                        if (max < h.Value) max = h.Value;
                        if (min > h.Value) min = h.Value;
                        tot += h.Value;
                        count++;

                        used = true;
                    }
                    i++;
                }
                if (used)
                {
                    val.Average = tot / count;
                    val.Max = max;
                    val.Min = min;
                }
                else
                {
                    val.Average = float.NaN;
                    val.Max = float.NaN;
                    val.Min = float.NaN;
                }
            }
            return val;
        }
        /// <summary>
        /// Sums the newest size values. NaN values aren't skipped, so a single NaN makes the sum
        /// NaN. An empty queue gives 0.
        /// </summary>
        public float GetSumOfLast(int size)
        {
            int i = 0;
            lock (Locker)
            {
                if (Count == 0)
                {
                    return 0;
                }
                float total = 0;
                foreach (DateVal h in this)
                {
                    if (i >= (Count - size))
                    {
                        total += h.Value;
                    }
                    i++;
                }
                return total;
            }
        }
        public void AppendEtsiXmlLastSeconds(XmlWriter xmlwriter, string format, DateTime? earliestRecord, DateTime? latestRecord,
            FastWriterForDateAvMinMax fw)
        {
            // Count is read before the lock is taken. An empty queue writes no elements at all.
            if (Count == 0) return;
            string name = "last_seconds";
            lock (Locker)
            {
                // The lock covers only text generation. The builders are read afterwards, and they
                // end up in "last_seconds_datetime" and "last_seconds" unescaped through WriteRaw.
                fw.GenerateXmlInnerTexts(this, format, earliestRecord, latestRecord);
            }
            xmlwriter.WriteStartElement(name + "_datetime");
            xmlwriter.WriteRaw(fw.DateTimes.ToString());
            xmlwriter.WriteEndElement();
            xmlwriter.WriteStartElement(name);
            xmlwriter.WriteRaw(fw.Average.ToString());
            xmlwriter.WriteEndElement();
        }
    }
}
