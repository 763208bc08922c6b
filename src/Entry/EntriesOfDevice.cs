using System.Collections.Generic;

using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// The keyed entries register in the Entries of their device, which the devices of the
	/// inventory keep by the text of the key (Dictionary&lt;string, IEntry&gt;).
	/// </summary>
	public static class EntriesOfDevice
	{
		public static bool Contains (this Dictionary<string, IEntry> entries, IStrPtr key)
		{
			return entries.ContainsKey (key.Str);
		}

		public static bool Remove (this Dictionary<string, IEntry> entries, IStrPtr key)
		{
			return entries.Remove (key.Str);
		}

		public static void Add (this Dictionary<string, IEntry> entries, IEntryK entry)
		{
			entries.Add (entry.Key.Str, entry);
		}
	}
}
