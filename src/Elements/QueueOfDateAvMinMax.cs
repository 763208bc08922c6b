using System;
using System.Collections.Generic;

namespace ZalmeMex.Elements
{
    /// <summary>
    /// Fixed-capacity queue of time-stamped average/min/max samples; the array getters and the
    /// window summary read under the base Locker so they see one consistent snapshot.
    /// </summary>
    public class QueueOfDateAvMinMax : QueueSafe<DateAvMinMax>
    {
        /// <summary>
        /// Create a Queueof DatePlot with a maximum size.
        /// </summary>
        /// <param name="size">max size of the queue</param>
        public QueueOfDateAvMinMax(int size) : base(size) { }

        /// <summary>
        /// Try to load DatePlot to the queue.
        /// </summary>
        /// <param name="dts">DateTime list to be loaded</param>
        /// <param name="avs">Average values to be loaded</param>
        /// <param name="mins">Min values to be loaded</param>
        /// <param name="maxs">Max values to be loaded</param>
        public void TryLoad(List<DateTime> dts, List<float> avs, List<float> mins, List<float> maxs)
        {
            //clear the queue
            Clear();

            //test that every list is of the same size
            int size = dts.Count;
            // Mismatched list lengths leave the queue empty, because the Clear above has already
            // run; no partial load is ever made.
            if (avs.Count != size || mins.Count != size || maxs.Count != size)
                return;

            //add elements 
            for (int i = 0; i < size; i++)
            {
                DateAvMinMax dat = new DateAvMinMax();
                dat.Time = dts[i];
                dat.Average = avs[i];
                dat.Min = mins[i];
                dat.Max = maxs[i];
                Enqueue(dat);
            }
        }

        /// <summary>
        /// The samples of the queue as a chart's copy (dates kept as DateTime, with their minimum and maximum); with
        /// lastMax, only the newest lastMax samples.
        /// </summary>
        public DateValMinMaxOptimisedCopy AsOptimisedCopy(int? lastMax = null)
        {
            lock (Locker)
            {
                int skip = lastMax.HasValue && lastMax.Value < Count ? Count - lastMax.Value : 0;
                var copy = new DateValMinMaxOptimisedCopy(Count - skip, true, false);
                foreach (DateAvMinMax dat in this)
                {
                    if (skip > 0) { skip--; continue; }
                    copy.Values.AddS(dat);
                }
                return copy;
            }
        }

        /// <summary>
        /// Get a DateTime array from the queue
        /// </summary>
        public DateTime[] ArrayDateTime
        {
            get
            {
                DateTime[] ts;
                lock (Locker)
                {
                    // The array is sized and filled under the same lock, so a concurrent Enqueue
                    // cannot make the foreach write past Count.
                    ts = new DateTime[Count];
                    int i = 0;
                    foreach (DateAvMinMax dat in this)
                    {
                        ts[i] = dat.Time;
                        i++;
                    }
                    return ts;
                }
            }
        }

        /// <summary>
        /// Get average values from the queue
        /// </summary>
        public float[] AverageArray
        {
            get
            {
                float[] ts;
                lock (Locker)
                {
                    ts = new float[Count];
                    int i = 0;
                    foreach (DateAvMinMax dat in this)
                    {
                        ts[i] = dat.Average;
                        i++;
                    }
                    return ts;
                }
            }
        }

        /// <summary>
        /// Get max values from the queue
        /// </summary>
        public float[] MaxArray
        {
            get
            {
                float[] ts;
                lock (Locker)
                {
                    ts = new float[Count];
                    int i = 0;
                    foreach (DateAvMinMax dat in this)
                    {
                        ts[i] = dat.Max;
                        i++;
                    }
                    return ts;
                }
            }
        }

        /// <summary>
        /// Get min values from the queue
        /// </summary>
        public float[] MinArray
        {
            get
            {
                float[] ts;
                lock (Locker)
                {
                    ts = new float[Count];
                    int i = 0;
                    foreach (DateAvMinMax dat in this)
                    {
                        ts[i] = dat.Min;
                        i++;
                    }
                    return ts;
                }
            }
        }

        /// <summary>
        /// Get a DateAvMinMax containing the last size values of the queue.
        /// </summary>
        /// <param name="dt">DateTime</param>
        /// <param name="size">Size of piece for last values</param>
        /// <returns>DateAvMinMax for the last part of the queue (all the values of the queue if the size of the queue is inferior to the size required> .</returns>
        public DateAvMinMax GetDateAvMinMaxForLast(DateTime dt, int size)
        {
            //temporary variables of this monthly data plot
            DateAvMinMax mmt = new DateAvMinMax();
            mmt.Time = dt;
            //min is a big number
            float min = Single.MaxValue;
            //max is a small number
            float max = Single.MinValue;
            //average is sum
            float average = 0;
            int computedCount = 0;
            int index = 0; //test nb off first elems to be excluded.

            // The window is the newest size entries: with Count 10 and size 3, indexes 7, 8 and 9
            // are taken. A size of Count or more takes every entry.
            lock (Locker)
            {
                // An empty queue returns a sample carrying only the given time, with Min, Max and
                // Average left at their defaults.
                if (Count > 0)
                {
                    foreach (DateAvMinMax dps in this)
                    {
                        if (index >= Count - size)
                        {
                            if (min > dps.Min) min = dps.Min;
                            if (max < dps.Max) max = dps.Max;
                            average += dps.Average;
                            computedCount++;
                        }
                        index++;
                    }

                    //set values to the temporary variable
                    mmt.Min = min;
                    mmt.Max = max;
                    // With size zero or negative no entry is summed, computedCount stays 0 and
                    // this gives NaN, while Min and Max keep Single.MaxValue and Single.MinValue.
                    mmt.Average = average / computedCount;
                }
                return mmt;
            }
        }
    }
}
