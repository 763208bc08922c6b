using System;

namespace ZalmeMex.Features.Time
{
	/// <summary>
	/// The clock of the machine: the framework's UTC and local time and the tick count.
	/// </summary>
	public class DateTimeProviderStd : IDateTimeProvider
	{
		public DateTime UtcNow
		{
			get { return DateTime.UtcNow; }
		}

		public DateTime LocalNow
		{
			get { return DateTime.Now; }
		}

		public int TickCount
		{
			get { return Environment.TickCount; }
		}
	}
}
