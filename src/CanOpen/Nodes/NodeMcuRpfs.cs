/*
 * Represents a controller node, recognised by a node id from 101 to 110 and its product software,
 * that exposes bus voltage, fan tray status, alarm values, a relay vector and heartbeat and reset
 * entries. The constructor marks the node as sending one message at a time and then creates all
 * entries in InitOd. The fan helpers and FanState interpret the fan tray status value.
 */
using System.Runtime.CompilerServices;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;


namespace ZalmeMex.CanOpen.Nodes
{
    public class NodeMcuRpfs : CanOpenNode
    {

        public OdEntFloat CoVbus;
        public OdEntUInt CoFanTrayStatus;
        public OdEntUInt CoModuleMinorAlarms;
        public OdEntUInt CoModuleMajorAlarms;

        public OdEntUInt CoResetCompas;
        public OdEntUInt CoHeartbeatCompas;
        public OdEntUInt CoCompasHeartbeatTimeOut;
        public OdEntUInt CoCompasHeartbeatTimeOutCounter;
        public OdEntUInt CoVectorRelays;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            // Accepts node ids 101 to 110 inclusive: 100 is rejected, while 110 goes on to the
            // product check.
            if (anode.MyNodeId <= 100 || anode.MyNodeId > 110)
                return false; //Not the standard nodeId
            return
                anode.IsMatchingSoftwareOfProduct(PellaNors.MCUSP0173);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeMcuRpfs(CompasGlobals compasMonitoringGlobals ,CANOpen localCANOpen, DeviceInfoCanOpenNode deviceInfo)
            : base(compasMonitoringGlobals ,localCANOpen, deviceInfo)
        {
            OneMessageAtTheTime = true;
            MyCanOpenNodeType = CanOpenNodeType.McuRpfs;
            NodeFullyCreated = true;
            // Entries are created after NodeFullyCreated is set; InitOd is public and replaces
            // every entry field if called again.
            InitOd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitOd()
        {
            CoVbus = new OdEntFloat(this, "VBus", 0x2001, 1, 2, 2000, SomeDelegates.FloatDivideBy100FromUint16);
            CoFanTrayStatus = new OdEntUInt(this, "FanTrayStatus", 0x2001, 6, 2, 2000, SomeDelegates.OdUIntDelegateNothing);
            CoModuleMinorAlarms = new OdEntUInt(this, "MinorAlarms", 0x2005, 4, 1, 2000, SomeDelegates.OdUIntDelegateNothing);
            CoModuleMajorAlarms = new OdEntUInt(this, "MajorAlarms", 0x2005, 5, 1, 2000, SomeDelegates.OdUIntDelegateNothing);

            CoVectorRelays = new OdEntUInt(this, "VectRelays", 0x2006, 1, 1, 5000, SomeDelegates.OdUIntDelegateNothing);

            CoResetCompas = new OdEntUInt(this, "FctResetCompas", 0x2021, 1, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoHeartbeatCompas = new OdEntUInt(this, "FctHearBeat", 0x2021, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoCompasHeartbeatTimeOut = new OdEntUInt(this, "CfgHBTimeOut", 0x2021, 3, 2, 0, SomeDelegates.OdUIntDelegateNothing);
            CoCompasHeartbeatTimeOutCounter = new OdEntUInt(this, "CfgHBTimeOutCtr", 0x2021, 4, 2, 0, SomeDelegates.OdUIntDelegateNothing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OneFanFailure()
        {
            // Status 2, which FanState labels "Minor Alarm".
            return (CoFanTrayStatus.Value == 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MoreThanOneFanFailure()
        {
            // Status 1 ("Missing") or 3 ("Major Alarm"); status 0 and values above 3 make both
            // helpers false.
            return (CoFanTrayStatus.Value == 1) || (CoFanTrayStatus.Value == 3);
        }


        public string FanState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                switch (CoFanTrayStatus.Value)
                {
                    case 0:
                        return "OK";
                    case 1:
                        return "Missing";
                    case 2:
                        return "Minor Alarm";
                    case 3:
                        return "Major Alarm";
                    default:
                        return "unknown";
                }
            }
        }
    }
}
