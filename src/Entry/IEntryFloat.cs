/*
 * Entry exposing its value as a float, beside text and object.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryFloat : IEntry
	{
		float Value { get; }
	}
}
