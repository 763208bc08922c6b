/*
 * Creates the standard CANopen identity entries (vendor id, product code, revision and serial
 * number at 0x1018 subindices 1 to 4, 4 bytes each) and the heartbeat entry (0x1017, 2 bytes) for
 * a node, each refreshed every 3600000 ms (one hour) and using the pass-through converter.
 */
using ZalmeMex.CanOpen;

namespace ZalmeMex.CanOpen.Nodes
{
	public class ObjDictStdDeviceEntry
	{
		public OdEntUInt OdVendorId;
		public OdEntUInt OdProductCode;
		public OdEntUInt OdRevisionNumber;
		public OdEntUInt OdSerialNumber;
		public OdEntUInt OdHeartBeat;

		/// <summary>
		/// The fields stay null until this runs for the owning node.
		/// </summary>
		public void InitOdFor(CanOpenNode node) {
			OdVendorId = new OdEntUInt(node, "VendorId", 0x1018, 1, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
			OdProductCode = new OdEntUInt(node, "ProductCode", 0x1018, 2, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
			OdRevisionNumber = new OdEntUInt(node, "RevNbr", 0x1018, 3, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
			OdSerialNumber = new OdEntUInt(node, "SerialNbr", 0x1018, 4, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
			OdHeartBeat = new OdEntUInt(node, "HeartBeat", 0x1017, 0, 2, 3600000, SomeDelegates.OdUIntDelegateNothing);
		}
	}
}
