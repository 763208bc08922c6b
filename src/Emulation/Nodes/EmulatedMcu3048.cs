using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated MCU 6x2600W controller (up to six rectifiers): the MCU0348's readings, which follow
    /// Dcload, Batload, NumberOfRect and ACFailure on each RefreshValues. Controllers 102 and 103 are
    /// the slaves of a three-controller system (DC mode 4).
    /// </summary>
    public class EmulatedMcu3048 : EmulatedMcu0348
    {
        public EmulatedMcu3048(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 55;
            Batload = 10;
            NumberOfRect = 6;

            MyNode = new NodeMcu(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo("SOFT 000070 03", "9413 062 65001", "MCU 6x2600W");
            MyNode.CoConfVbusFloat25.EmulValue(54f);
            MyNode.CoDigitalInputs.EmulValue(0);

            RefreshValues();
        }

        public override void RefreshValues()
        {
            base.RefreshValues();
            MyNode.CoNumberRectMax.EmulValue(6);
            MyNode.CoNumberRectAbsent.EmulValue(6 - NumberOfRect);

            // The two slave controllers each give their own battery current.
            if (MyNode.MyNodeId == 102 || MyNode.MyNodeId == 103)
            {
                MyNode.CodcMode.EmulValue(4);
                MyNode.CoIBat.EmulValue(MyNode.MyNodeId == 102 ? 21f : 25f);
            }
        }
    }
}
