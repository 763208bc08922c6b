
/*
 * Keyed entry that exposes a read-only signed integer value.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryIntK : IEntryK, IEntry, IKey
	{
		int Value { get; }
	}
}
