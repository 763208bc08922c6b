using System.Collections.Generic;
using CanOpenNode = ZalmeMex.CanOpen.Nodes.CanOpenNode; // the running nodes and entries (the newer ones of Features.CanOpen are repeats)
using OdEnt = ZalmeMex.CanOpen.OdEnt;

namespace ZalmeMex.Features.CanOpen.OdEntries
{
    /// <summary>
    /// Ordered list of OdEnts that can be tied to or released from one CanOpenNode as a group.
    /// </summary>
    public class OdEntCollection : List<OdEnt>
    {
        /// <summary>
        ///     This (only) method corrects the OdEnts' NodeIds, which
        ///     might be deviant from the parent CanOpenNode's.
        /// </summary>
        public void LinkWithNode(CanOpenNode node)
        {
            foreach (OdEnt odEnt in this)
            {
                odEnt.LinkWithCoNode(node);
            }
        }

        /// <summary>
        /// Reverses LinkWithNode for every entry; on an empty collection nothing happens.
        /// </summary>
        public void UnlinkEntries()
        {
            foreach (OdEnt odEnt in this)
            {
                odEnt.UnLinkWithCoNode();
            }
        }
    }
}
