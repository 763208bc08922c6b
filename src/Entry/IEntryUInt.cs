/*
 * Entry exposing its value as an unsigned integer, beside text forms.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryUInt : IEntry
	{
		uint Value { get; }
	}
}
