/*
 * Entry exposing its value as a string, beside text and object.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryString : IEntry
	{
		string Value { get; }
	}
}
