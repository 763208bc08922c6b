/*
 * Log entry contract with level, time, text and memory size; an entry appends itself to a
 * StringBuilder in a chosen time zone.
 */
using System;
using System.Text;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.Log
{
	public interface ILogEntry
	{
		LogEntryLevel Level { get; }

		DateTime DateTime { get; }

		string StringContent { get; }

		int MemoryBytes { get; }

		void AppendToStrB(StringBuilder text, ETimeZone eTimeZone);
	}

	/// <summary>
	/// Err is 3 through Debug at 7, and Disabled is -1, below every other level.
	/// </summary>
	public enum LogEntryLevel
	{
		Disabled = -1,
		Err = 3,
		Warning = 4,
		Notice = 5,
		Info = 6,
		Debug = 7
	}
}
