/*
 * Builds an emulated up converter central. It creates a NodeCentral for this emulated node, gives
 * it fixed identity strings and fills its CANopen objects with canned readings, so monitoring code
 * sees a populated central. Both constructors run the base constructor first, which supplies
 * CompasGlobals, CanOpenMgr and the node id. Each then calls EmulateCentral, which chooses the
 * remote values from the shelf type and, for the default shelf, also from the extra option and the
 * node id.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Emulation.System;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Emulation.Nodes
{
	public class EmulatedCentral : EmulatedNode
	{
		/// <summary>
		/// Runs the base constructor with only the globals and the id, then fills the node for the
		/// requested shelf type and option.
		/// </summary>
		public EmulatedCentral(CompasGlobals compasGlobals, uint id, UpConvShelfType shelfType, EmulatedSystemRemotePowerFeeding.OtherParam otherParam) : base(compasGlobals, id)
		{
			this.EmulateCentral(shelfType, otherParam);
		}

		/// <summary>
		/// A central of the default shelf on the given bus and in the given list of nodes, under its node id:
		/// the manual pages' fake up converter system (PellaNor.GetFakeEquipment) makes one on no bus.
		/// </summary>
		public EmulatedCentral(CompasGlobals compasGlobals, CANOpen localCANOpen, Dictionary<ZalmeMex.Emulation.ListOfNodesKey, EmulatedNode> listOfNodes, uint id) : base(compasGlobals, localCANOpen, listOfNodes, id)
		{
			this.EmulateCentral(UpConvShelfType.Default, EmulatedSystemRemotePowerFeeding.OtherParam.None);
		}

		/// <summary>
		/// Called once from each constructor, after the base has set CanOpenMgr, and this is where
		/// MyNode is assigned. The input voltage and the temperature are set for every shelf type.
		/// </summary>
		private void EmulateCentral(UpConvShelfType shelfType, EmulatedSystemRemotePowerFeeding.OtherParam otherParam)
		{
			this.MyNode = new NodeCentral(this.CompasGlobals, this.CanOpenMgr, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
			this.MyCanOpenNode = this.MyNode;
			this.MyNode.TheObjDictStdLandatraEntry.EmulateInfo("SOFT 000 02201", "9413 044 89421", "CEM03");
			this._shelfType = shelfType;
			this.MyNode.COTensionEntree.Update(54.2f);
			this.MyNode.COTemperature.EmulValue(42U);
			// Only the Default and CP053 shelves get remote values. Any other shelf type returns
			// with just the local readings set above.
			if (shelfType == UpConvShelfType.Default)
			{
				this.MyNode.COTemperatureRemote1.EmulValue(21);
				this.MyNode.COTemperatureRemote2.EmulValue(-5);
				this.MyNode.COTemperatureRemote3.EmulValue(23);
				this.MyNode.COTemperatureRemote4.EmulValue(24);
				this.MyNode.COAlarmSlot0.EmulValue(0U);
				this.MyNode.COAlarmSlot1To4.EmulValue(17170688U);
				this.MyNode.COAlarmSlot5To8.EmulValue(16843009U);
				this.MyNode.COAlarmSlot9To12.EmulValue(393217U);
				this.MyNode.COAlarmSlot13To16.EmulValue(16777216U);
				// TwentyRack80Remote gives all four remotes type 5. Any other option gives them
				// the mixed types 8, 2, 4 and 1.
				if (otherParam == EmulatedSystemRemotePowerFeeding.OtherParam.TwentyRack80Remote)
				{
					this.MyNode.COTypeRemote1.EmulValue(5U);
					this.MyNode.COTypeRemote2.EmulValue(5U);
					this.MyNode.COTypeRemote3.EmulValue(5U);
					this.MyNode.COTypeRemote4.EmulValue(5U);
				}
				else
				{
					this.MyNode.COTypeRemote1.EmulValue(8U);
					this.MyNode.COTypeRemote2.EmulValue(2U);
					this.MyNode.COTypeRemote3.EmulValue(4U);
					this.MyNode.COTypeRemote4.EmulValue(1U);
				}
				// This runs after the option choice, so it wins: node 95 ends with type 13 on
				// remotes 1 and 2 whatever the option, while remotes 3 and 4 keep the values set
				// above.
				if (this.MyNode.MyNodeId == 95U)
				{
					this.MyNode.COTypeRemote1.EmulValue(13U);
					this.MyNode.COTypeRemote2.EmulValue(13U);
				}
				this.MyNode.COTensionEntreeRemote1.EmulValue(51456U);
				this.MyNode.COTensionEntreeRemote2.EmulValue(51712U);
				this.MyNode.COTensionEntreeRemote3.EmulValue(51968U);
				this.MyNode.COTensionEntreeRemote4.EmulValue(52224U);
				return;
			}
			else
			{
				// Reads the field stored above, which here equals the shelfType argument.
				if (this._shelfType != UpConvShelfType.CP053)
				{
					return;
				}
				// Unlike the Default branch, this branch also sets the remote output voltages, and
				// it gives remote 4 zero for every reading.
				this.MyNode.COTemperatureRemote1.EmulValue(21);
				this.MyNode.COTemperatureRemote2.EmulValue(12);
				this.MyNode.COTemperatureRemote3.EmulValue(30);
				this.MyNode.COTemperatureRemote4.EmulValue(0);
				this.MyNode.COAlarmSlot0.EmulValue(0U);
				this.MyNode.COAlarmSlot1To4.EmulValue(16842752U);
				this.MyNode.COAlarmSlot5To8.EmulValue(65798U);
				this.MyNode.COAlarmSlot9To12.EmulValue(258U);
				this.MyNode.COAlarmSlot13To16.EmulValue(16777216U);
				this.MyNode.COTypeRemote1.EmulValue(14U);
				this.MyNode.COTypeRemote2.EmulValue(14U);
				this.MyNode.COTypeRemote3.EmulValue(14U);
				this.MyNode.COTypeRemote4.EmulValue(0U);
				this.MyNode.COTensionEntreeRemote1.EmulValue(13825U);
				this.MyNode.COTensionEntreeRemote2.EmulValue(15105U);
				this.MyNode.COTensionEntreeRemote3.EmulValue(14337U);
				this.MyNode.COTensionEntreeRemote4.EmulValue(0U);
				this.MyNode.COTensionSortieRemote1.EmulValue(45313U);
				this.MyNode.COTensionSortieRemote2.EmulValue(4U);
				this.MyNode.COTensionSortieRemote3.EmulValue(3U);
				this.MyNode.COTensionSortieRemote4.EmulValue(0U);
				return;
			}
		}

		/// <summary>
		/// Public so that callers can read or change the emulated objects after construction.
		/// </summary>
		public NodeCentral MyNode;

		/// <summary>
		/// Kept from the constructor. In this file it is read only to choose the CP053 branch.
		/// </summary>
		private UpConvShelfType _shelfType;
	}
}
