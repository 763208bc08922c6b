/*
 * Keeps a moving average of the newest float readings. Update pushes each reading into a queue
 * capped at the filter size, and Value averages a snapshot of that queue. Both sides lock the
 * queue, so updates and reads may come from different threads.
 */
using System.Collections.Generic;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Entry
{
    public class EntFloatRFiltered : EntFloatR,
                                     IFormat
    {
        /// <summary>
        /// Holds the newest readings, oldest at the front, and also serves as the lock object.
        /// </summary>
        readonly Queue<float> queue;

        readonly int _filterSize;

        public EntFloatRFiltered(IDevice dev, string uid, string format, int filterSize) : base(dev, uid, format)
        {
            queue = new Queue<float>();
            _filterSize = filterSize;
        }

        public override void Update(float value)
        {
            lock (queue)
            {
                queue.Enqueue(value);
                // Drops the oldest reading once the count exceeds the size. With size 3, readings
                // 1,2,3,4 leave 2,3,4. A size of 0 or less leaves the queue empty after every
                // update.
                if (queue.Count > _filterSize)
                {
                    queue.Dequeue();
                }
            }
        }

        public override float Value
        {
            get
            {
                float[] array;
                lock (queue)
                {
                    // The snapshot is copied under the lock so the summing below runs without
                    // holding it.
                    array = queue.ToArray();
                }

                float avg = 0.0f;
                foreach (float item in array)
                {
                    avg += item;
                }

                // Mean of the snapshot, so 2,3,4 gives 3. With no readings this is 0f/0, which is
                // NaN.
                return avg / array.Length;
            }
        }
    }
}
