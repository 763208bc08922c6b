using System;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// The span of a chart's series: its first and last dates and its smallest and largest values. With no point
	/// the span is empty (MinDate after MaxDate, MinValue above MaxValue), so it widens no other span.
	/// </summary>
	public class ChartInfo
	{
		public DateTime MinDate = DateTime.MaxValue;

		public DateTime MaxDate = DateTime.MinValue;

		public float MinValue = float.MaxValue;

		public float MaxValue = float.MinValue;
	}
}
