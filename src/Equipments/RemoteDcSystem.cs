/*
 * A remote DC system under an EnergySystem, tracking two kinds of children in dictionaries keyed
 * by uint: the inherited sensors-and-actuators dictionary and its own RemoteSite dictionary.
 * ExecuteOnSubEquipmentListChanged refreshes both from the sub-equipment list, and
 * CreateOrGetFromDeviceInventory reuses or creates the instance.
 */
using System.Collections.Generic;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;

using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
	public partial class RemoteDcSystem : Equipment
	{
		/*** membres ***/
		public Dictionary<uint, RemoteSite> DicoRemoteSite;

		public RemoteDcSystem(EnergySystem parent, uint anId, uint equUid)
			: base(parent, EquStdInfo.InfoRemoDcSystem, anId, equUid)
		{
			// The sensors-and-actuators dictionary is declared in the base but only created here,
			// so the refresh below has an instance to work on.
			DicoOfSensorsAndActuators = new Dictionary<uint, SensorsAndActuators>();
			DicoRemoteSite = new Dictionary<uint, RemoteSite>();
		}

		public override void ExecuteOnSubEquipmentListChanged()
		{
			// Sensors and actuators are refreshed first, then remote sites; each call takes its
			// field by ref so the helper can replace it.
			UpdateDicoOfType<SensorsAndActuators>(ref DicoOfSensorsAndActuators);
			UpdateDicoOfType<RemoteSite>(ref DicoRemoteSite);
		}

		public static RemoteDcSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anId, uint equUid)
		{
			RemoteDcSystem result = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoRemoDcSystem, anId, equUid) as RemoteDcSystem;

			if (result == null)
			{
				// A parent that is not an EnergySystem is passed to the constructor as null.
				EnergySystem theEnergySystem = parent as EnergySystem;
				result = new RemoteDcSystem(theEnergySystem, anId, equUid);
				
			}
			return result;
			}
	}
}
