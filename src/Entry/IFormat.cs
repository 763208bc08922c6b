/*
 * Contract for objects that expose a read-only format string.
 */
namespace ZalmeMex.Entry
{
	public interface IFormat
	{
		string Format { get; }
	}
}
