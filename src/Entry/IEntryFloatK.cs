/*
 * Float entry that also carries a key, for device entry tables.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryFloatK : IEntryFloat, IEntryK, IEntry, IKey
	{
	}
}
