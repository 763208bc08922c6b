/*
 * Entry whose read-only value can be any IConvertible type, enums included.
 */
using System;

namespace ZalmeMex.Entry
{
	public interface IEntryEnum<T> : IEntry where T : IConvertible
	{
		T Value { get; }
	}
}
