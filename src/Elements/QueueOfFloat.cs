/*
 * Extends the queue of floats with two summaries, each taken under the base class's Locker. One
 * copies the samples into a queue of time-stamped entries. The other gives the average, minimum
 * and maximum of the newest part of the queue for a time the caller supplies.
 */
using System;
using ZalmeMex;
using ZalmeMex.Elements;

namespace ZalmeMex.Elements
{
    public class QueueOfFloat : QueueSafe<float>
    {
        public QueueOfFloat(int size) : base(size)
        {
        }

        /// <summary>
        /// The samples as time-stamped averages (minimum and maximum the sample itself): the queue holds one
        /// sample a second and no time of its own, so the newest is dated the current second (TimeMgr.CachedNow,
        /// UTC) and each older one a second before.
        /// </summary>
        public QueueOfDateAvMinMax ToQueueOfDateAvMinMax()
        {
            float[] values;
            // The copy is taken under the lock so that the loop below runs on a fixed snapshot.
            lock (Locker)
            {
                values = ToArray();
            }
            var result = new QueueOfDateAvMinMax(values.Length);
            DateTime now = Features.Time.TimeMgr.CachedNow;
            // Drops the part of a second, so 12:00:05.7 becomes 12:00:05; with three values the
            // entries are dated 12:00:03, 12:00:04 and 12:00:05.
            DateTime newest = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, now.Kind);
            for (int i = 0; i < values.Length; i++)
            {
                result.Enqueue(new DateAvMinMax
                {
                    Time = newest.AddSeconds(i - (values.Length - 1)),
                    Average = values[i],
                    Min = values[i],
                    Max = values[i]
                });
            }
            return result;
        }

        /// <summary>
        /// Scans the queue once and uses only its last size items; dt is copied into Time and not
        /// used for selecting items.
        /// </summary>
        public DateAvMinMax GetDateMinMaxAv(DateTime dt, int size )
        {
            DateAvMinMax dateAvMinMax = new DateAvMinMax {  Time = dt };
            float currentmax = float.MinValue;
            float currentmin=float.MaxValue ;
            int distanceIndex = 0;

            lock (Locker)
            {
                if (Count == 0)
                {
                    // When the queue is empty the result has only Time set.
                    return dateAvMinMax;
                }

                int avgcount = 0;
                float avgSum = 0;

                foreach (var objValue in this)
                {

                    var value = (float)objValue;
                    // With Count 5 and size 3, indexes 2, 3 and 4 are used, which are the last
                    // three in enumeration order; a size of Count or more uses every item.
                    if (distanceIndex >= (Count - size))
                    {
                        if (currentmax < value)
                        {
                            currentmax = value;
                        }

                        if (currentmin > value)
                        {
                            currentmin = value;
                        }

                        avgSum += value;
                        avgcount++;
                    }
                     
                    distanceIndex++;

                }

                // When size is zero or less no item is used, so Average is 0/0 (NaN), Max stays at
                // float.MinValue and Min at float.MaxValue.
                dateAvMinMax.Average = avgSum / avgcount;
                dateAvMinMax.Max = currentmax;
                dateAvMinMax.Min = currentmin;

                return dateAvMinMax;
            }

        }
    }
}
