
/*
 * Float entry whose value can be set directly or copied from another float entry.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryFloatR : IEntryFloat, IEntryK, IEntry, IKey, IRefresh
	{
		void Update(float avalue);

		void UpdateFrom(IEntryFloat f);
	}
}
