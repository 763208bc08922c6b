using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Can
{
    /// <summary>
    /// Keeps the node dictionary of a logical CAN channel in step with the node added/removed
    /// events of its CANOpen buses. Nodes are keyed by bus and node id (bus 1, node 5 gives 1005;
    /// on bus 0 the key is the node id), the "Channel ID" the CAN bus node lists show; a second
    /// dictionary, when given, is kept in step too.
    /// </summary>
    public class NodeEventHandler<TNode, TArgs>
        where TNode : CanOpenNode
        where TArgs : NodeEventArgs<TNode>
    {
        private readonly CompasGlobals _compasMonitoringGlobals;
        private readonly Dictionary<uint, CanOpenNode> _dicoCanOpenNode;
        private readonly Dictionary<uint, CanOpenNode> _otherDicoCanOpenNode;
        private readonly int _channelID;

        public NodeEventHandler(CompasGlobals compasMonitoringGlobals, Dictionary<uint, CanOpenNode> dicoCanOpenNode, int channelID, Dictionary<uint, CanOpenNode> otherDicoCanOpenNode)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
            _dicoCanOpenNode = dicoCanOpenNode;
            _channelID = channelID;
            _otherDicoCanOpenNode = otherDicoCanOpenNode;
        }

        public void NodeAddedEventHandler(object sender, EventArgs e)
        {
            TArgs args = e as TArgs;
            if (args == null || args.m_Node == null)
                return;
            Add(_dicoCanOpenNode, args.m_Node);
            Add(_otherDicoCanOpenNode, args.m_Node);
        }

        public void NodeRemovedEventHandler(object sender, EventArgs e)
        {
            TArgs args = e as TArgs;
            if (args == null || args.m_Node == null)
                return;
            Remove(_dicoCanOpenNode, args.m_Node);
            Remove(_otherDicoCanOpenNode, args.m_Node);
        }

        private static void Add(Dictionary<uint, CanOpenNode> dico, TNode node)
        {
            if (dico == null)
                return;
            lock (dico)
            {
                // The first node of a key stays.
                uint key = Key(node);
                if (!dico.ContainsKey(key))
                    dico.Add(key, node);
            }
        }

        private static void Remove(Dictionary<uint, CanOpenNode> dico, TNode node)
        {
            if (dico == null)
                return;
            lock (dico)
            {
                CanOpenNode known;
                uint key = Key(node);
                if (dico.TryGetValue(key, out known) && ReferenceEquals(known, node))
                    dico.Remove(key);
            }
        }

        private static uint Key(TNode node)
        {
            return node.CANOpen == null ? node.MyNodeId : node.CANOpen.CANDriverID * 1000 + node.MyNodeId;
        }
    }
}
