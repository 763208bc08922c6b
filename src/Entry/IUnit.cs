/*
 * Contract for objects that expose the Unit in which their value is expressed.
 */
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	public interface IUnit
	{
		Unit Unit { get; }
	}
}
