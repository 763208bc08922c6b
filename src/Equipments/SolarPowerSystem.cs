/*
 * A solar power system under an EnergySystem, keeping its Converter and Inverter children in two
 * uint-keyed dictionaries. CreateOrGetFromDeviceInventory reuses an inventory entry of this type
 * or builds a new one. ExecuteOnSubEquipmentListChanged refreshes each dictionary separately while
 * holding a lock on it.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
	public partial class SolarPowerSystem : Equipment
	{
		/*** membres ***/
		public Dictionary<uint, Converter> DicoOfConverters;
		public Dictionary<uint, Inverter> DicoOfInverters;

		public SolarPowerSystem(EnergySystem parent, uint anId, uint equUid)
			: base(parent, EquStdInfo.InfoSolarPowerSystem, anId, equUid)
		{
			// Both dictionaries start empty and are filled only by the refresh below.
			DicoOfConverters = new Dictionary<uint, Converter>();
			DicoOfInverters = new Dictionary<uint, Inverter>();
		}


		public static SolarPowerSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId, uint equUid)
		{
			SolarPowerSystem result = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoSolarPowerSystem, anId, equUid) as SolarPowerSystem;

			if (result == null)
			{
				EnergySystem theEnergySystem = parent as EnergySystem;
				// A parent of another type arrives as null, since as does not throw.
				result = new SolarPowerSystem(theEnergySystem, anId, equUid 	);
			}
			return result;
		}
		public override void ExecuteOnSubEquipmentListChanged()
		{
			// Locks the object the field refers to at entry, so other code locking the same
			// dictionary waits until the converter refresh is done; the inverters get their own
			// lock next, so the two are never held together.
			lock (DicoOfConverters)
				UpdateDicoOfType<Converter>(ref DicoOfConverters);
			lock(DicoOfInverters)
				UpdateDicoOfType<Inverter>(ref DicoOfInverters);
		}
	}
}
