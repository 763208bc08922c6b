/*
 * Contract for elements that carry a settable set of default name, group and subgroup strings.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Elements
{
	public interface IElementWithDefaultValues
	{
		DefaultNameGroupSubgroupSubgroup2 DefaultStrings { get; set; }
	}
}
