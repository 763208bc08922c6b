/*
 * Entry exposing its value as a boolean, beside text and object.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryBool : IEntry
	{
		bool Value { get; }
	}
}
