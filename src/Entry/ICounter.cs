/*
 * Contract for objects that expose a read-only unsigned counter.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
	public interface ICounter
	{
		uint Counter { get; }
	}
}
