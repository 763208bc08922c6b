/*
 * Builds an emulated multi-channel system. Channel 0 is set to use different device and node ids
 * and gets three rectifiers plus two MCU extension nodes. Channel 1 then gets up to three
 * rectifiers, provided that channel exists.
 */
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
using ZalmeMex.Can;
using ZalmeMex.Monitoring;
using ZalmeMex.Emulation.Nodes;
using EmulatedCordex4Kw = ZalmeMex.Features.Emulation.Nodes.EmulatedCordex4Kw;

namespace ZalmeMex.Emulation.System
{
	public class EmulatedSystemCordexMultiChannel: EmulatedSystem
	{
		public EmulatedSystemCordexMultiChannel (CompasGlobals compasMonitoringGlobals): base (compasMonitoringGlobals)
		{
			_compasMonitoringGlobals.CANChannels [0].SameChannelAndNodeID = LogicalCANChannel.UseDifferentDeviceAndNodeID;
			AddEmulatedNodeWithCONodeToFirstCANChannel (3,111,112);
			AddEmulatedRectifiersWithCONodeToCANChannel(1,3);
		}
		
		
		
		public void AddEmulatedNodeWithCONodeToFirstCANChannel (int numberOfRectifiers, uint extensionOneID, uint extensionTwoID)
		{
			if( CanOpenList.Count>0 )
			{
				for (uint i=1; i<=numberOfRectifiers; i++) {
					// The rectifier id is the channel's driver id times 1000 plus its number, so
					// driver 2 gives 2001 to 2003.
					new EmulatedCordex4Kw (_compasMonitoringGlobals, CanOpenList [0].CANDriverID * 1000 + i);
				}
				new EmulatedUccMcu(_compasMonitoringGlobals, CanOpenList[0], ListOfCanOpenNodes, extensionOneID);
				new EmulatedUccMcu(_compasMonitoringGlobals, CanOpenList[0], ListOfCanOpenNodes, extensionTwoID);
			}
		}
		
		public void AddEmulatedRectifiersWithCONodeToCANChannel(uint channel,uint numberOfRectifiers)
		{
			// channels count from 0
			if (CanOpenList.Count>channel) {
				for (uint i=1; i<=numberOfRectifiers; i++) {
					//check if exist
					ListOfNodesKey k = new ListOfNodesKey(channel,i);

					// A rectifier whose (channel, number) key is already in the node list is
					// skipped, so calling this twice adds no duplicates.
					if (!ListOfCanOpenNodes.ContainsKey(k))
						new EmulatedCordex4Kw(_compasMonitoringGlobals, CanOpenList[(int)channel].CANDriverID * 1000 + i);
				}
			}
		}


	}
}
