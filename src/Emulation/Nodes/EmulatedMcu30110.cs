using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated MCU30110M6 controller of a 110 V DC system with its four 3000 W 110 V rectifiers
    /// (ids 1 + 6 * (dcId - 1) on, dcId being the controller id less 100): the MCU0348's readings
    /// for up to six rectifiers.
    /// </summary>
    public class EmulatedMcu30110 : EmulatedMcu0348
    {
        private readonly Emulated3000W110V[] rect30110W;
        private readonly uint DcId;

        public EmulatedMcu30110(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
            Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
            : base(compasMonitoringGlobals, localCANOpen, listOfNodes, id)
        {
            Dcload = 798;
            Batload = 10;
            NumberOfRect = 4;

            MyNode = new NodeMcu(CompasMonitoringGlobals, localCANOpen, DeviceInfoCanOpenNode.IXDEFENDefaultEmulated(id));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.MCU30110M6);
            MyNode.CoConfVbusFloat25.EmulValue(110f);
            MyNode.CoDigitalInputs.EmulValue(0);
            MyNode.CoConfSoftSpecificId.EmulValue(1);

            DcId = id - 100;
            rect30110W = new Emulated3000W110V[NumberOfRect];
            for (uint i = 0; i < NumberOfRect; i++)
            {
                rect30110W[i] = new Emulated3000W110V(compasMonitoringGlobals, 1 + i + ((DcId - 1) * 6));
            }

            RefreshValues();
        }

        public override void RefreshValues()
        {
            base.RefreshValues();
            MyNode.CoNumberRectMax.EmulValue(6);
            MyNode.CoNumberRectAbsent.EmulValue(6 - NumberOfRect);
            if (ACFailure)
            {
                MyNode.CoVbus.EmulValue(100f);
            }
            else
            {
                for (uint i = 0; i < NumberOfRect; i++)
                {
                    rect30110W[i].RefreshValues();
                }
            }
        }
    }
}
