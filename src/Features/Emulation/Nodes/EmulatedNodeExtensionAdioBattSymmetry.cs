using System;

using ZalmeMex.Communication.Emulator;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Devices.CanOpen.Landatra.Hmi;
using ZalmeMex.Features.Emulation.Site;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Devices.CanOpen;
using ZalmeMex.Models.Products;
using ZalmeMex.Features.Path.Fact;
using System.Security.Cryptography;
using ZalmeMex.Features.Emulation;
using ZalmeMex.Devices.CanOpen.Landatra.Adio;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Devices.CanOpen.Landatra.Remote;
using ZalmeMex.Products;

namespace ZalmeMex.Features.Emulation.Nodes
{
    /// <summary>
    /// Emule un noeud de BattSymmétry
    /// </summary>
    public class EmulatedNodeExtensionAdioBattSymmetry : EmulatedNode
    {
        #region attributs
        /// <summary>
        /// The emulated CANopen node; it is also the base MyCanOpenNode, so both point to the same
        /// object.
        /// </summary>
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

            // The node must exist before its object dictionary can be filled with product
            // information below.
            this.MyNode = new NodeExtensionAdioBattSymmetry(this.CanOpenMgr, CanBus.DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            this.MyCanOpenNode = this.MyNode;

            // Identity data is set once here; this class has no periodic value emulation.
            this.MyNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.AdioBattSym);
        }
#endregion


    }

}
