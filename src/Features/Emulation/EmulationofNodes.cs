/*
 * Keeps the emulated CAN nodes, keyed by CAN driver id times 1000 plus node id, and acts as their
 * entry point. In emulation mode, InitFeature schedules SimulateHeartbeat. SimulateHeartbeat
 * injects a heartbeat frame for each enabled node into the CAN manager's simulated receive path
 * and resets that node's heartbeat timeout. Decode sends incoming SDO frames to the matching
 * enabled node. Get and Set read and write object-dictionary values directly. EmulateLssDiscovery
 * hands LSS-assigned nodes on driver 0 to the CANopen manager.
 */
using System.Collections.Generic;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.CanOpen;

namespace ZalmeMex.Features.Emulation
{
    public class EmulationOfNodes : CompasFeature
    {
        // globals readonly

        //key: CanDriverId * 1000 + node id
        public readonly Dictionary<uint, EmulatedNode> EmulatedNodes;

        //  methods

        // overridden

        public override string FeatureDescription()
        {
            return "Can Device emulation for development";
        }

        public EmulationOfNodes(CompasGlobals compasGlobals) : base(compasGlobals, "Can Emulation")
        {
            EmulatedNodes = new Dictionary<uint, EmulatedNode>();
        }

        protected override void InitFeature()
        {
            //feed emulated heartbeats in
            if (PlatformMgr.IsEmulationMode)
            {
                // Registered only in emulation mode, with 1000 as the scheduler's period argument.
                // Outside emulation mode no heartbeats are injected.
                CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Emulate CanOpen Heartbeats",
                                                                           SimulateHeartbeat, 1000);
            }
        }

        //public methods

        public bool RemoveCanNodeFromEmulation(uint key)
        {
            // Returns false when the key is absent, so callers can tell a no-op apart from a
            // removal.
            if (EmulatedNodes.ContainsKey(key))
            {
                EmulatedNodes.Remove(key);
                return true;
            }
            return false;
        }

        public bool SetEnableTo(uint key, bool enable)
        {
            if (EmulatedNodes.ContainsKey(key))
            {
                EmulatedNodes[key].Enabled = enable;
                return true;
            }
            return false;
        }

        public bool IsEnabled(uint key)
        {
            // An unknown key reads as disabled instead of throwing.
            return (EmulatedNodes.ContainsKey(key) && EmulatedNodes[key].Enabled);
        }

        public void EmulateLssDiscovery()
        {
            foreach (var val in EmulatedNodes.Values)
            {
                // Only nodes on driver 0 whose device info is LSS-assigned are passed on. Nodes on
                // other drivers are skipped even if they are LSS-assigned.
                if (val.MyCanOpenNode.InfoCo.Assignment == DeviceInfoCanNode.EAssignment.LSS && val.CANDriverId == 0)
                {
                    CompasGlobals.CanOpenMgr.AddNodeLss(val.MyCanOpenNode.InfoCo);
                }
            }
        }

        //non public methods

        private void SimulateHeartbeat()
        {
            foreach (var val in EmulatedNodes.Values)
            {
                if (val.Enabled)
                {
                    // 0x700 plus the node id is the CANopen heartbeat identifier, so node 5
                    // produces 0x705. The frame carries 8 zero bytes and enters as if it had been
                    // received from the bus.
                    var msgHeartbeat = CanMsg.CreateFactory(0x700 + val.NodeId, 0, new byte[8], 0);
                    CompasGlobals.CanMgr.AddSimulatedReceivedMsg(msgHeartbeat);
                    // Alongside the injected frame, the node model's own heartbeat timeout is also
                    // reset directly.
                    val.MyCanOpenNode.ResetHeartBeatTimeOut();
                }
            }
        }

        /// <summary>
        /// Only SDO traffic reaches emulated nodes; all other messages are ignored. The CanOpen
        /// message is freed on every path, including the early returns for unknown or disabled nodes.
        /// </summary>
        public void Decode(CanMsg aCaNmsg, uint canDriverId)
        {
            var coMsg = CanOpenMsg.FactoryCreate(aCaNmsg);
            if (coMsg.IsSdo())
            {
                //private key is canDriverId*1000+nodeid
                var nodeId = canDriverId*1000 + (uint) coMsg.NodeId;
                if (!EmulatedNodes.ContainsKey(nodeId))
                {
                    coMsg.FreeRessource();
                    return;
                }
                if (!EmulatedNodes[nodeId].Enabled)
                {
                    coMsg.FreeRessource();
                    return;
                }
                EmulatedNodes[nodeId].ProcessSdoMsg(coMsg);
            }
            //Messages are no longer needed 
            coMsg.FreeRessource();
        }

        /// <summary>
        /// An unknown node key and an unknown entry both yield 0, so a 0 result can't be told apart
        /// from a stored 0.
        /// </summary>
        public uint Get(uint nodeId, int indexSubIndex)
        {
            if (!EmulatedNodes.ContainsKey(nodeId))
                return 0;
            var node = EmulatedNodes[nodeId];
            if (node.MyCanOpenNode.EntriesGlobalDico.ContainsKey(indexSubIndex))
            {
                return node.MyCanOpenNode.EntriesGlobalDico[indexSubIndex].CoEntValue;
            }
            return 0;
        }

        /// <summary>
        /// Writes the entry's stored value directly, with no SDO traffic. Returns false when either
        /// the node key or the entry is missing.
        /// </summary>
        public bool Set(uint nodeId, int indexSubIndex, uint value)
        {
            if (!EmulatedNodes.ContainsKey(nodeId))
                return false;
            var node = EmulatedNodes[nodeId];
            if (node.MyCanOpenNode.EntriesGlobalDico.ContainsKey(indexSubIndex))
            {
                node.MyCanOpenNode.EntriesGlobalDico[indexSubIndex].CoEntValue = value;
                return true;
            }
            return false;
        }
    }
}
