using System.Collections.Generic;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// The samples of a record in time order, keeping the smallest and largest of their averages as they are added.
	/// </summary>
	public class SmartFloatList : List<DateAvMinMax>
	{
		public float MinVal = float.MaxValue;

		public float MaxVal = float.MinValue;

		public SmartFloatList(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Adds a sample at the end and widens the minimum and maximum to its average.
		/// </summary>
		public void AddS(DateAvMinMax sample)
		{
			Add(sample);
			if (sample.Average < MinVal) MinVal = sample.Average;
			if (sample.Average > MaxVal) MaxVal = sample.Average;
		}
	}
}
