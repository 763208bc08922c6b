/*
 * Event arguments that carry the node, typed as T, that an event concerns.
 */
using System;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.CanOpen
{
	public class NodeEventArgs<T> : EventArgs
		where T : CanOpenNode
	{
		public T m_Node;
		public NodeEventArgs(T node)
		{   
			m_Node = node;
		}
	}
}
