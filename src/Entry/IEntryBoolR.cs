/*
 * Boolean entry whose value can be set directly or copied from another boolean entry.
 */
using ZalmeMex.Features.CanBus;

namespace ZalmeMex.Entry
{
	public interface IEntryBoolR : IEntryBool, IEntry
	{
		void Update(bool value);

		void UpdateFrom(IEntryBool entry);
	}
}
