using ZalmeMex.Equipments;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// An element that a linkable collection joins to the tables of an equipment, and takes out of
	/// them again (with or without its stored settings).
	/// </summary>
	public interface ILinkableToEquipment : IElementId
	{
		/// <summary>
		/// The equipment the element was last linked with; null before.
		/// </summary>
		Equipment Equip { get; }

		void LinkWithEquipment(Equipment equ);

		void UnLinkFromEquipment(bool removeInEquConfig);
	}
}
