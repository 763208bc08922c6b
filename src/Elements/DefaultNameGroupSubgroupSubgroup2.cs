using System.Collections.Generic;
using System.Text;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// The name, group, subgroup and second subgroup an element is given by the code, kept so that
	/// a renamed element can go back to them. Every set made is remembered, so the texts in use
	/// can be listed.
	/// </summary>
	public class DefaultNameGroupSubgroupSubgroup2
	{
		private static readonly List<DefaultNameGroupSubgroupSubgroup2> AllDefaults = new List<DefaultNameGroupSubgroupSubgroup2>();

		public readonly IStrPtr NameDef;
		public readonly IStrPtr GroupDef;
		public readonly IStrPtr SubGroupDef;
		public readonly IStrPtr SubGroup2Def;

		public DefaultNameGroupSubgroupSubgroup2(IStrPtr nameDef, IStrPtr groupDef, IStrPtr subGroupDef, IStrPtr subGroup2Def)
		{
			NameDef = nameDef ?? CStr.CStrApi.Empty;
			GroupDef = groupDef ?? CStr.CStrApi.Empty;
			SubGroupDef = subGroupDef ?? CStr.CStrApi.Empty;
			SubGroup2Def = subGroup2Def ?? CStr.CStrApi.Empty;
			lock (AllDefaults)
			{
				AllDefaults.Add(this);
			}
		}

		/// <summary>
		/// Appends each default text in use once, one per line, as CSV.
		/// </summary>
		public static void AppendAllUsedDefaultStringsAsCsv(ref StringBuilder strB)
		{
			var seen = new HashSet<string>();
			lock (AllDefaults)
			{
				foreach (var def in AllDefaults)
				{
					foreach (var str in new[] { def.NameDef, def.GroupDef, def.SubGroupDef, def.SubGroup2Def })
					{
						if (string.IsNullOrEmpty(str.Str) || !seen.Add(str.Str)) continue;
						strB.Append(StrPtr.EscapeCsv(str.Str) + "\r\n");
					}
				}
			}
		}
	}
}
