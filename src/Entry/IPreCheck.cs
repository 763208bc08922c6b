/*
 * Contract that exposes a check run against a proposed new value and returns a SetValueCode.
 */
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Entry
{
	public interface IPreCheck<T>
	{
		DelPreCheck<T> Precheck { get; }
	}
}
