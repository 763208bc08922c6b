using System;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Snmp;
using ZalmeMex.Features.Strings;
using ConvEntString;
using global::Compas.PublicLibs.Main;

namespace ZalmeMex.Entry
{
	public interface IEntryDateTime : IEntry
	{
		DateTime Value { get; }
	}
}
