/*
 * Entry that parses a string into its IConvertible type, writes the result through the ref
 * parameter and returns a bool.
 */
using System;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	public interface IEntryConvertible<T> : IEntryEnum<T>, IEntry where T : IConvertible
	{
		bool Convert(string value, ref T converted);
	}
}
