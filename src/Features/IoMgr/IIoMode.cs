/*
 * An I/O mode identified by name and numeric id, tied to an equipment.
 */
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;

namespace ZalmeMex.Features.IoMgr
{
	public interface IIoMode
	{
		Equipment Equ { get; }

		string Name { get; }

		uint Id { get; }
	}
}
