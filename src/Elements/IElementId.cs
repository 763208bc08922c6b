namespace ZalmeMex.Elements
{
	/// <summary>
	/// An element found by its id in the tables of its equipment.
	/// </summary>
	public interface IElementId
	{
		uint Id { get; set; }

		string Name { get; set; }
	}
}
