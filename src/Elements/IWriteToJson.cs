namespace ZalmeMex.Elements
{
	/// <summary>
	/// An element that writes itself in the JSON answers of the web server (ElementNameGroupSubgroup.AppendJson).
	/// </summary>
	public interface IWriteToJson
	{
	}
}
