/*
 * Emulates a UCC MCCU as an ADIO10 MCU extension node. The constructor creates the node from the
 * CAN manager and a default emulated device descriptor, publishes it as the base class's CAN node
 * and stamps its standard entry with fixed software reference, part number and name strings.
 */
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

namespace ZalmeMex.Features.Emulation.Nodes
{
    /// <summary>
    /// Emulate a UCC MCCU
    /// </summary>
    public class EmulatedUccMcu : EmulatedNode
    {
        #region attributes
        public NodeExtensionAdio10Mcu MyNode;
        #endregion

        #region CONSTRUCTOR
        public EmulatedUccMcu(CompasGlobals compasGlobals, UInt32 id)
            : base(compasGlobals, id)
        {

            this.MyNode = new NodeExtensionAdio10Mcu(this.CanOpenMgr, CanBus.DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            this.MyCanOpenNode = this.MyNode;

            // Unlike the other emulated nodes here, this identity comes from three literal strings
            // rather than a product entry.
            this.MyNode.TheObjDictStdLandatraEntry.EmulateInfo("SOFT 000099 01", "4004 110 XXXXX", "UCC MCCU");
        }
        #endregion

        #region UCC Emulation

        #region EmulateValues
        public void RefreshValues()
        {
        }
        #endregion



        #endregion
    }


}
