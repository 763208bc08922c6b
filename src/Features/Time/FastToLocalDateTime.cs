using System;

namespace ZalmeMex.Features.Time
{
	/// <summary>
	/// The conversions to local time rest on the time zone the framework has cached; Reset drops
	/// it, so that they take the zone the system has now.
	/// </summary>
	public static class FastToLocalDateTime
	{
		public static void Reset()
		{
			TimeZoneInfo.ClearCachedData();
		}
	}
}
