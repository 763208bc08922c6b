/*
 * Boolean entry configured with a default state, an invert flag and a timed invert setting.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryBoolWithWantedValue : IEntryBool, IEntry
	{
		uint InvertStateForXms { get; set; }

		bool InvertState { get; set; }

		bool DefaultState { get; set; }
	}
}
