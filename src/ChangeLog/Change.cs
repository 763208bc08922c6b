using System;
using System.Collections.Generic;

namespace ZalmeMex.ChangeLog
{
	/// <summary>
	/// Kind of one entry of the change log.
	/// </summary>
	public enum ChangeType
	{
		NewFeature,
		Improvement,
		BugFix
	}

	/// <summary>
	/// One released version: its software reference (may be empty), its number and its release
	/// date. Comment names a distinct release of the same software; it is set after construction.
	/// </summary>
	public class VersionInfo
	{
		public readonly string Reference;
		public readonly string Version;
		public readonly DateTime Date;
		public string Comment = "";

		public VersionInfo(string reference, string version, DateTime date)
		{
			Reference = reference;
			Version = version;
			Date = date;
		}
	}

	/// <summary>
	/// One entry of the change log; it adds itself to the list it is given, so creating it is
	/// enough to record it.
	/// </summary>
	public class Change
	{
		public readonly VersionInfo Version;
		public readonly ChangeType Type;
		public readonly string Text;

		public Change(List<Change> listOfChanges, VersionInfo version, ChangeType type, string text)
		{
			Version = version;
			Type = type;
			Text = text;
			listOfChanges.Add(this);
		}
	}
}
