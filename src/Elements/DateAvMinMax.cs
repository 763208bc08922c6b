using System;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// One record sample: the time it stands for, with the average, minimum and maximum of the
	/// values seen over its period.
	/// </summary>
	public struct DateAvMinMax
	{
		public DateTime Time;

		public float Average;

		public float Min;

		public float Max;
	}
}
