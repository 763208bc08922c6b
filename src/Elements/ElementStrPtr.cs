using ZalmeMex.Features.Strings;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// The name, group or subgroup of an element as a translatable text.
	/// </summary>
	internal static class ElementStrPtr
	{
		/// <summary>
		/// The text pointer of the given text: the cached one while the text is unchanged, else the
		/// known string of that text (or a new internal one), which becomes the cached one.
		/// </summary>
		public static IStrPtr Of(string text, ref IStrPtr cache)
		{
			cache = StrPtr.GetUpdatedIfDifferent(text, cache);
			return cache ?? CStr.CStrApi.Empty;
		}

		/// <summary>
		/// Group, subgroup and name joined by spaces; an empty group or subgroup is left out with its space.
		/// </summary>
		public static string GroupSubgroupName(string group, string subgroup, string name)
		{
			string grp = string.IsNullOrEmpty(group) ? "" : group + " ";
			string sub = string.IsNullOrEmpty(subgroup) ? "" : subgroup + " ";
			return grp + sub + name;
		}
	}
}
