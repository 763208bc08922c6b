using ZalmeMex.Equipments;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// An element whose name, group and subgroup can be renamed and reset to their defaults, and
	/// that joins or leaves the tables of an equipment.
	/// </summary>
	public interface IElementNameGroupSubGroupWithDefault : IElementNameGroupSubGroup, IElementId, ILinkableToEquipment
	{
		string NameDef { get; set; }

		string GroupDef { get; set; }

		string SubGroupDef { get; set; }

		/// <summary>
		/// The group and subgroup as translatable texts (a linkable collection sets those of its elements).
		/// </summary>
		new Features.Strings.IStrPtr GroupPtr { get; set; }

		new Features.Strings.IStrPtr SubgroupPtr { get; set; }

		void ResetDefaultName();

		void ResetDefaultGroup();

		void ResetDefaultSubGroup();

		void ResetDefaultNameGroupSubGroup();

		void UnLinkFromEquipment(Equipment equ);
	}
}
