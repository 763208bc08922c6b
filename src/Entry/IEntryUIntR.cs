/*
 * Keyed unsigned integer entry whose value is set through Update.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryUIntR : IEntryUIntK, IEntryUInt, IEntryK, IEntry, IKey, IRefresh
	{
		void Update(uint val);
	}
}
