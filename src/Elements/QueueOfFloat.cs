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
                    return dateAvMinMax;
                }

                int avgcount = 0;
                float avgSum = 0;

                foreach (var objValue in this)
                {

                    var value = (float)objValue;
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

                dateAvMinMax.Average = avgSum / avgcount;
                dateAvMinMax.Max = currentmax;
                dateAvMinMax.Min = currentmin;

                return dateAvMinMax;
            }

        }
    }
}
