using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.CanOpen
{
    /// <summary>
    /// Ordered list of OdEnts that can be tied to or released from one CanOpenNode as a group.
    /// </summary>
    public class OdEntCollection : List<OdEnt>
    {
        /// <summary>
        /// Links every entry with the given node, whatever node it was created with.
        /// </summary>
        public void LinkWithNode(CanOpenNode node)
        {
            foreach (OdEnt odEnt in this)
            {
                odEnt.LinkWithCoNode(node);
            }
        }

        public void UnlinkEntries()
        {
            foreach (OdEnt odEnt in this)
            {
                odEnt.UnLinkWithCoNode();
            }
        }
    }
}
