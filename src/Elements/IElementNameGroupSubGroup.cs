namespace ZalmeMex.Elements
{
	/// <summary>
	/// An element shown under a group and a subgroup; ElementName names its kind ("data", "alarm"...).
	/// </summary>
	public interface IElementNameGroupSubGroup
	{
		string ElementName { get; }

		string GroupNameConcat { get; }

		bool Disabled { get; set; }

		string Group { get; set; }

		string Subgroup { get; set; }
	}
}
