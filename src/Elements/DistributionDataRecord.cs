using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// How often a record's values fell in each bar of width Step: the data of the site API's "distribution"
	/// chart (bars centred on their keys).
	/// </summary>
	public class DistributionDataRecord
	{
		/// <summary>
		/// The width of a bar, in the unit of the record.
		/// </summary>
		public uint Step = 1;

		/// <summary>
		/// The count of values of each bar, by the bar's value.
		/// </summary>
		public readonly SortedList<int, uint> Counts = new SortedList<int, uint>();

		/// <summary>
		/// Appends the bars as a JSON list of [value, count] pairs.
		/// </summary>
		public void AppendJsonKeyPairArray(StringBuilder sb)
		{
			sb.Append("[");
			bool first = true;
			foreach (KeyValuePair<int, uint> bar in Counts)
			{
				if (!first) sb.Append(",");
				sb.Append("[" + bar.Key.ToString(CultureInfo.InvariantCulture) + "," + bar.Value.ToString(CultureInfo.InvariantCulture) + "]");
				first = false;
			}
			sb.Append("]");
		}
	}
}
