/*
 * Time zone choices, and a clock contract that gives UTC time, local time and a tick count.
 */
using System;

namespace ZalmeMex.Features.Time
{
	public enum ETimeZone
	{
		Invalid,
		Undefined,
		Local,
		Utc
	}

	public interface IDateTimeProvider
	{
		DateTime UtcNow { get; }

		DateTime LocalNow { get; }

		int TickCount { get; }
	}
}
