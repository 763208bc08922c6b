using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;

namespace ZalmeMex.Features.IoMgr
{
	public interface IIoMode
	{
		Equipment Equ { get; }

		string Name { get; }

		uint Id { get; }
	}
}
