/*
 * Device contracts for the inventory. A device exposes its info, entries keyed by string, a slow
 * refresh, its availability and status, and a settable link to its equipment. A subtype adds
 * serial number, software version and default reference strings.
 */
using System.Collections.Generic;
using ZalmeMex.Collections;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Feature;
using ZalmeMex.Inventory;

namespace ZalmeMex.Features.Inventory
{
	/// <summary>
	/// EqualTo compares devices by identity rather than by reference.
	/// </summary>
	public interface IDevice
	{
		DeviceInfo Info { get; }

		/// <summary>
		/// Being a Dictionary, each key maps to one entry; Add with an existing key throws, while
		/// the indexer replaces the entry.
		/// </summary>
		Dictionary<string, IEntry> Entries { get; }

		void RefreshSlow();

		Equipments.Equipment EquipmentSimpleLink { get; set; }

		bool IsAvailable { get; }

		DevStatus DevStatus { get; }

		bool EqualTo(IDevice idev);
	}
	public interface IDeviceWithSerialAndSoft : IDevice
	{
		IEntryString SerialNumber { get; }

		IEntryString SoftwareVersion { get; }

		IEntryString SysDefaultReference { get; }
	}
}
