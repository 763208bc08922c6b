using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Monitoring;
using ZalmeMex.Optimization;




namespace ZalmeMex.Elements
{
    /// <summary>
    /// This structure allows a pair Date, value to used for eg charting
    /// </summary>
    public class DateValMinMaxOptimisedCopy
    {

        public List<uint> DatesAsTick;

        public SmartFloatList Values;

        private bool _hasMinMax;

        /// <summary>
        /// Dates come from the first and last entries, so the series is assumed to be in time
        /// order. Values takes precedence; DatesAsTick is used only when Values is null or empty.
        /// </summary>
        public ChartInfo GetChartInfo()
        {
            ChartInfo ci = new ChartInfo();
            if (Values != null && Values.Count > 0)
            {
                ci.MinDate = Values[0].Time;
                ci.MaxDate = Values[Values.Count - 1].Time;
            }
            else
                if (DatesAsTick != null && DatesAsTick.Count > 0)
                {
                    // Ticks are stored as uint and turned into dates through
                    // DateTimeOptimized.FromTimeStamp1970.
                    ci.MinDate = DatesAsTick[0].FromTimeStamp1970();
                    ci.MaxDate = DatesAsTick[DatesAsTick.Count - 1].FromTimeStamp1970();
                }
            // With no data in either list, MinDate and MaxDate keep ChartInfo's defaults.
            return ci;
        }

        public float MinOffAll
        {
            get
            {
                // If Values is null, the result stays float.MaxValue, so callers must treat that
                // as "no minimum".
                float ret = float.MaxValue;
                if (Values != null)
                    if (Values.MinVal < ret)
                        ret = Values.MinVal;
                return ret;
            }
        }

        public float MaxOffAll
        {
            get
            {
                // If Values is null, the result stays float.MinValue, which callers must treat as
                // "no maximum".
                float ret = float.MinValue;
                if (Values != null)
                    if (Values.MaxVal > ret)
                        ret = Values.MaxVal;
                return ret;
            }
        }

        public bool HasMinMax
        {
            get { return _hasMinMax; }
            private set { _hasMinMax = value; }
        }

        public DateValMinMaxOptimisedCopy(int sizeInit, bool hasMinMax, bool dateTimeAsTick1970)
        {
            HasMinMax = hasMinMax;

            Values = new SmartFloatList(sizeInit);
            // DatesAsTick is created only when dates are kept as 1970-based ticks; otherwise it
            // stays null.
            if (dateTimeAsTick1970)
            {
                DatesAsTick = new List<uint>(sizeInit);
            }
            Values = new SmartFloatList(sizeInit);
        }

        /// <summary>
        /// A copy whose dates stay with its values (no 1970-based ticks).
        /// </summary>
        public DateValMinMaxOptimisedCopy(int sizeInit, bool hasMinMax) : this(sizeInit, hasMinMax, false)
        {
        }

        private static readonly long Ticks1970 = new DateTime(1970, 1, 1, 0, 0, 0).Ticks;

        /// <summary>
        /// Appends the points of Values as a JSON list of [milliseconds since 1970, average] pairs (comma
        /// separated, the value written with the given number format); a min or max builder that is given gets
        /// the [time, min] or [time, max] pairs the same way.
        /// </summary>
        public void AppendJson(StringBuilder sb, string format, StringBuilder min, StringBuilder max)
        {
            if (Values == null) return;
            for (int k = 0; k < Values.Count; k++)
            {
                DateAvMinMax point = Values[k];
                string time = ((point.Time.Ticks - Ticks1970) / 10000).ToString(CompasStaticVars.TheCultureInfo);
                if (k != 0) sb.Append(",");
                sb.Append("[" + time + "," + point.Average.ToString(format, CompasStaticVars.TheNumberFormat) + "]");
                if (min != null)
                {
                    if (k != 0) min.Append(",");
                    min.Append("[" + time + "," + point.Min.ToString(format, CompasStaticVars.TheNumberFormat) + "]");
                }
                if (max != null)
                {
                    if (k != 0) max.Append(",");
                    max.Append("[" + time + "," + point.Max.ToString(format, CompasStaticVars.TheNumberFormat) + "]");
                }
            }
        }

        /// <summary>
        /// The count comes from Values whenever it is non-null, even if DatesAsTick holds more
        /// entries.
        /// </summary>
        public int Size
        {
            get
            {
                if (Values != null)
                    return Values.Count;
                else
                    if (DatesAsTick != null)
                        return DatesAsTick.Count;
                    else return 0;
            }
        }

    }
}
