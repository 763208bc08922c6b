using System.Collections.Generic;
using ZalmeMex.Collections;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Feature;

namespace ZalmeMex.Features.Inventory
{
	/// <summary>
	/// EqualTo compares devices by identity rather than by reference; IdForSorting gives a stable
	/// order.
	/// </summary>
	public interface IDevice
	{
		DeviceInfo Info { get; }

		CollectionIEntry<IEntryK> Entries { get; }

		List<LinkableElements> CollectionOfLinkable { get; }

		void RefreshSlow();

		EquipmentBase.Equipment EquipmentSimpleLink { get; set; }

		bool IsAvailable { get; }

		DevStatus DevStatus { get; }

		bool EqualTo(IDevice idev);

		uint IdForSorting { get; }
	}
	public interface IDeviceWithSerialAndSoft : IDevice
	{
		IEntryString SerialNumber { get; }

		IEntryString SoftwareVersion { get; }

		IEntryString SysDefaultReference { get; }
	}
}
