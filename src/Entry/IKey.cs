/*
 * Contract for objects identified by a key held as an IStrPtr.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	public interface IKey
	{
		IStrPtr Key { get; }
	}
}
