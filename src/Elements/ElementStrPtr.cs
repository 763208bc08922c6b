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
	}
}
