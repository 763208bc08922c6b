/*
 * Emulates a BattSymmetry extension node. The constructor creates the node from the shared
 * globals, the CAN manager and a default emulated device descriptor, publishes it as the base
 * class's CAN node and fills its identity from the AdioBattSym product entry. No periodic value
 * update is defined here.
 */
using System;

using ZalmeMex.Monitoring;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Emulation.Site;
using static ZalmeMex.Models.LssDevs;
using System.Security.Cryptography;
using ZalmeMex.Features.Emulation;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes;
using DeviceInfoCanOpenNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
    /// <summary>
    /// Emule un noeud de BattSymmétry
    /// </summary>
    public class EmulatedNodeExtensionAdioBattSymmetry : EmulatedNode
    {
        #region attributs
        public NodeExtensionAdioBattSymmetry MyNode;
        #endregion


#region EmulatedNode
        /// <summary>
        /// Create an emulated node (BattSymmetry extension)
        /// </summary>
        /// <param name="compasGlobals">compas globals</param>
        /// <param name="id">node id</param>
        public EmulatedNodeExtensionAdioBattSymmetry(CompasGlobals compasGlobals, UInt32 id)
            : base(compasGlobals, id)
        {

            this.MyNode = new NodeExtensionAdioBattSymmetry(this.CompasGlobals, this.CanOpenMgr, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
            // MyNode and MyCanOpenNode now refer to the same object, so either one reaches the
            // emulated entries.
            this.MyCanOpenNode = this.MyNode;

            this.MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioBattSym);
        }
#endregion


    }

}
