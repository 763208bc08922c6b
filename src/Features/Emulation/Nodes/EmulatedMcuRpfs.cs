/*
 * Emulates an MCU RPFS node on the CAN bus. The constructor builds the node, stamps its standard
 * entry with the McuSp0173 product identity and seeds the bus voltage. Each EmulateValues call
 * made while enabled rewrites that voltage to 53.9 and picks the fan tray status from a counter.
 */
using System;
using ZalmeMex.Communication.Emulator;
using ZalmeMex.Monitoring;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Devices.CanOpen.Landatra.Remote;
using ZalmeMex.Products;
using ZalmeMex.Devices.CanOpen.Landatra.Adio;
using ZalmeMex.Models.Products;

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedMcuRpfs : EmulatedNode
    {
        NodeMcuRpfs _myNode;

#region EmulatedMcuRpfs
        public EmulatedMcuRpfs(CompasGlobals compasGlobals, UInt32 id)
            : base(compasGlobals, id)
        {
            _myNode = new NodeMcuRpfs(CanOpenMgr, CanBus.DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            this.MyCanOpenNode = _myNode;

            this._myNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.McuSp0173);
            this._myNode.CoVbus.Update(53.9f);
        }

        #endregion

        #region EmulateValues
        int _i;

        override public void EmulateValues()
        {
            if (Enabled == false)
                return;

            this._myNode.CoVbus.Update(53.9f);


            // Counter values below 60 report fan tray status 1; values of 60 and above report 0.
            if (_i < 60)
                this._myNode.CoFanTrayStatus.EmulValue(1);
            else
                this._myNode.CoFanTrayStatus.EmulValue(0);

        }
#endregion



    }
}
