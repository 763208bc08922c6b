namespace ZalmeMex.Elements
{
	/// <summary>
	/// An element that writes itself in the XML answers of the web server (ElementNameGroupSubgroup.AddXmlText).
	/// </summary>
	public interface IWriteToXml
	{
	}
}
