/*
 * Unsigned integer entry that also carries a key for device tables.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryUIntK : IEntryUInt, IEntryK, IEntry, IKey
	{
	}
}
