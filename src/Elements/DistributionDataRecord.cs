using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ZalmeMex.Elements
{
    /// <summary>
    /// How often a data element's values fell in each band of Step width (the site API's "distribution"
    /// chart of a record, records.json?period=distribution).
    /// </summary>
    public class DistributionDataRecord
    {
        private readonly SortedDictionary<long, uint> _countByBand = new SortedDictionary<long, uint>();

        /// <summary>
        /// The width of a band (at least 1).
        /// </summary>
        public uint Step { get; private set; }

        public DistributionDataRecord(uint step)
        {
            Step = step == 0 ? 1 : step;
        }

        /// <summary>
        /// Writes the bands as a JSON array of [band start, count] pairs, in band order.
        /// </summary>
        public void AppendJsonKeyPairArray(StringBuilder sb)
        {
            sb.Append("[");
            lock (_countByBand)
            {
                bool first = true;
                foreach (KeyValuePair<long, uint> band in _countByBand)
                {
                    if (!first) sb.Append(",");
                    first = false;
                    sb.Append("[" + band.Key.ToString(CultureInfo.InvariantCulture) + "," + band.Value.ToString(CultureInfo.InvariantCulture) + "]");
                }
            }
            sb.Append("]");
        }
    }
}
