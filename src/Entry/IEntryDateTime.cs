/*
 * Entry that exposes a read-only DateTime value.
 */
using System;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Snmp;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	public interface IEntryDateTime : IEntry
	{
		DateTime Value { get; }
	}
}
