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

		/// <summary>
		/// The name, group and subgroup as translatable texts.
		/// </summary>
		Features.Strings.IStrPtr NamePtr { get; }

		Features.Strings.IStrPtr GroupPtr { get; }

		Features.Strings.IStrPtr SubgroupPtr { get; }

		/// <summary>
		/// Group, subgroup and name joined by spaces (an empty group or subgroup is left out).
		/// </summary>
		string GroupSubgroupNameConcat { get; }
	}
}
