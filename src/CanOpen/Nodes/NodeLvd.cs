/*
 * Models a CANopen node recognised by its software string and node ID, which exposes VBus, VBat,
 * IBat and Status reads and a battery configuration entry that ApplyNewBatConfig writes.
 */
using ZalmeMex.Inventory;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using ZalmeMex.Monitoring;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
    public class NodeLvd : CanOpenNode
    {
        // NodeIsOfMyType focuses on software and not product
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            bool res;
            // Both checks must hold: the software string prefix and a node ID from 121 to 124
            // inclusive, so 120 is excluded.
            res = anode.SwInfo.StartsWith("SOFT 000093") && anode.MyNodeId>120 && anode.MyNodeId <=124;
            return (res);
        }
        public OdEntFloat CoVbus;
        public OdEntFloat CoVbat;
        public OdEntFloat CoIbat;
        public OdEntUInt CoSetBatteryConfig;
        public OdEntUInt CoStatus;
        public NodeLvd(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic) :base(compasMonitoringGlobals,localCANOpen, dic)
        {
            NodeFullyCreated = true;
            MyCanOpenNodeType = CanOpenNodeType.LVDs;

            // VBus, VBat and IBat share index 0x2002 at subindexes 2, 3 and 4; IBat uses a
            // different conversion delegate from the other two.
            CoVbus = new OdEntFloat(this, "VBus", 0x2002, 2,2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
            CoVbat = new OdEntFloat(this, "VBat", 0x2002, 3, 2,5000, SomeDelegates.FloatDivideBy100FromUint16);
            CoIbat = new OdEntFloat(this, "IBat", 0x2002, 4,  2, 5000, SomeDelegates.FloatFromSint16DivBy10);
            CoStatus = new OdEntUInt(this, "Status", 0x2000, 1, 2, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoSetBatteryConfig = new OdEntUInt(this, "SetType", 0x2008, 2,1,0, SomeDelegates.OdUIntDelegateNothing);
        }

        /// <summary>
        /// Maps the caller's choice 0, 1 or 2 to the written values 0, 2 or 3 and returns the Write
        /// result; any other input writes nothing and returns false.
        /// </summary>
        public bool ApplyNewBatConfig(int conf)
        {
            if (conf == 0) return CoSetBatteryConfig.Write(0);
            if (conf == 1) return CoSetBatteryConfig.Write(2);
            if (conf == 2) return CoSetBatteryConfig.Write(3);
            return false;
        }
    }
}
