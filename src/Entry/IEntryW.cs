using ZalmeMex.Elements;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// An entry that can be written from text; the returned code tells whether the value was taken.
	/// </summary>
	public interface IEntryW : IEntry
	{
		SomeEnum.SetValueCode SetFromString(string value);
	}
}
