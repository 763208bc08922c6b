/*
 * A string held as an entry that can be formatted, translated to a given language, and counted
 * each time it is used.
 */
using System;
using ZalmeMex.Entry;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.Strings
{
	public interface IStrPtr : IFormattable, IEntry
	{
		string Str { get; }

		string Translate(string lang);

		void IncrementUsageCounter();
	}
}
