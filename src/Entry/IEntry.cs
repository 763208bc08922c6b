namespace ZalmeMex.Entry
{
	/// <summary>
	/// A value that can be shown as text, read as an object and that tells whether it is valid.
	/// </summary>
	public interface IEntry
	{
		string ValueString { get; }

		object Obj { get; }

		EEntState EntState { get; }
	}
}
