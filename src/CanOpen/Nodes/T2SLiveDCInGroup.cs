/*
 * Builds the object-dictionary entries for one DC input group (numbered 1 to 8) of a T2S node, all
 * under index 0x2400 plus the group number, and shows the current and power entries as data-table
 * elements. The constructor creates the entries. AddToDataTable then creates the elements.
 * SetDisableAttributesOnDataTableEntries does nothing until AddToDataTable has run; after that it
 * keeps the elements' disabled flag and the entries' link to the node in step.
 */
using System.Globalization;

using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using OdEntCollection = ZalmeMex.Features.CanOpen.OdEntries.OdEntCollection;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
	public class T2SLiveDCInGroup : OdEntCollection
	{
		private readonly NodeT2S _nodeT2S;
		private readonly ushort _index;
		/// <summary>
		/// Set only when the constructor accepts the group number.
		/// </summary>
		private readonly ushort _id;  // group num 1, 2...8
		public OdEntUInt OdLiveDCGroup01LPinDC;
		public OdEntFloat OdLiveDCGroup01WIinDC;
		/// <summary>
		/// The group's DC input voltage, as the emulated T2S (Features.Emulation.Nodes.EmulatedT2S) sets it.
		/// No file gives its place in the group's record, so it stays off the node's dictionary: it is not
		/// added to the group, never linked, and holds only the value set locally.
		/// </summary>
		public OdEntFloat OdLiveDCGroup01WVinDC;
		private ElementData EdInputCurrent, EdInputPower;

		public T2SLiveDCInGroup(NodeT2S nodeT2S, ushort id)
		{
			// An id outside 1..8 returns at once: the fields keep their defaults (entries null,
			// _index 0) and nothing is added to the collection.
			if (id < 1 || id > 8) return;
			// For example, group 3 gives index 0x2403.
			_index = (ushort) (0x2400 + id);
			_nodeT2S = nodeT2S;
			_id = id;
			string idStr = id.ToString(CultureInfo.InvariantCulture);

			OdLiveDCGroup01LPinDC = new OdEntUInt(null, "DcNbInvOk" + idStr, _index, 4, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
			Add(OdLiveDCGroup01LPinDC);
			OdLiveDCGroup01WIinDC = new OdEntFloat(null, "DcWIIn" + idStr, _index, 5, 2, 10000, SomeDelegates.FloatDivideBy10FromUint16);
			Add(OdLiveDCGroup01WIinDC);
			OdLiveDCGroup01WVinDC = new OdEntFloat(null, "DcWVIn" + idStr, _index, 0, 2, 0, SomeDelegates.FloatDivideBy10FromUint16);
		}

		public void SetDisableAttributesOnDataTableEntries(bool dis)
		{
			// Any exception thrown here, including from linking or unlinking, is swallowed.
			try
			{
				// A null EdInputCurrent means AddToDataTable has not run yet, so there is nothing
				// to disable.
				if (EdInputCurrent == null) return;
				EdInputCurrent.Disabled = dis;
				EdInputPower.Disabled = dis;

				// The link state of the current entry stands for the group. Action is taken only
				// when it disagrees with the request: disabling a linked group unlinks it, and
				// enabling an unlinked group links it to the node.
				if (dis == OdLiveDCGroup01WIinDC.IsLinked)
				{
					if (dis)
						UnlinkEntries();
					else
						LinkWithNode(_nodeT2S);
				}
			}
			catch
			{}
		}

		public void AddToDataTable(Equipment equ, string groupToAdd, uint startID)
		{
			// The two elements take consecutive IDs, startID and startID + 1.
			uint currentID = startID;
			// Current is shown with two decimals, while power below is shown as a plain integer in
			// the configured culture.
			EdInputCurrent = new ElementData(equ, currentID++, "Input Current", groupToAdd, "",
					SomeEnum.Unit.Ampere, () => (OdLiveDCGroup01WIinDC.Value.ToString("F2", CompasStaticVars.TheNumberFormat)),
					() => (OdLiveDCGroup01WIinDC.Value), false, "DC input current value in amperes group " + _id, SomeEnum.LicOptions.Basic);
			EdInputPower = new ElementData(equ, currentID++, "Input Power", groupToAdd, "",
					SomeEnum.Unit.Watt, () => (OdLiveDCGroup01LPinDC.Value.ToString(CompasStaticVars.TheCultureInfo)),
					() => (OdLiveDCGroup01LPinDC.Value), false, "DC input power value in watts group " + _id, SomeEnum.LicOptions.Basic);
		}
	}
}
