/*
 * Entry exposing its value as a signed integer, beside text forms.
 */
namespace ZalmeMex.Entry
{
	public interface IEntryInt : IEntry
	{
		int Value { get; }
	}
}
