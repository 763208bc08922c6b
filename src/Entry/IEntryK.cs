namespace ZalmeMex.Entry
{
	/// <summary>
	/// An entry with a key, kept in the entries of its device.
	/// </summary>
	public interface IEntryK : IEntry, IKey
	{
	}
}
