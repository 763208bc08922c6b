using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Can
{
    /// <summary>
    /// Keeps the node dictionary of a logical CAN channel in step with the node added/removed
    /// events of its CANOpen buses. Nodes are keyed by node id; a second dictionary, when given,
    /// is kept in step too.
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
                // The first node of an id stays: a node of the same id on another bus is not
                // taken.
                if (!dico.ContainsKey(node.MyNodeId))
                    dico.Add(node.MyNodeId, node);
            }
        }

        private static void Remove(Dictionary<uint, CanOpenNode> dico, TNode node)
        {
            if (dico == null)
                return;
            lock (dico)
            {
                CanOpenNode known;
                if (dico.TryGetValue(node.MyNodeId, out known) && ReferenceEquals(known, node))
                    dico.Remove(node.MyNodeId);
            }
        }
    }
}
