/*
 * Bounds exposed as untyped objects; IRange adds an untyped default value on top of them.
 */
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	public interface IMinMax
	{
		object MinObj { get; }

		object MaxObj { get; }
	}

	public interface IRange : IMinMax
	{
		object DefaultValueObj { get; }
	}

}
