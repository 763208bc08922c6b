using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated MCU0948 controller of a CAPTIN FA system: the MCU0348's readings (they follow
    /// Dcload, Batload and ACFailure on each RefreshValues) for a capacity of NumberOfRectMax rectifiers.
    /// </summary>
    public class EmulatedMcu0948 : EmulatedMcu0348
    {
        public uint NumberOfRectMax;

        /// <summary>
        /// The MCU reads its rectifier capacity (4, or 6) from its digital inputs and its specific
        /// node id setting from specificId. This version's catalogue has no NiMH variant of the
        /// MCU0948, so nimh selects nothing.
        /// </summary>
        public EmulatedMcu0948(CompasGlobals compasMonitoringGlobals, uint id, uint numRect, uint maxNumRect, uint specificId, bool nimh)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 55;
            Batload = 10;
            NumberOfRect = numRect;
            NumberOfRectMax = maxNumRect;

            MyNode = new NodeMcu(CompasMonitoringGlobals, _CANOpen, DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.MCU0948M4);

            MyNode.CoConfVbusFloat25.EmulValue(54f);
            MyNode.CoDigitalInputs.EmulValue(0x70000);
            // Six rectifiers are told by other digital inputs.
            if (maxNumRect == 6)
                MyNode.CoDigitalInputs.EmulValue(0x30000);
            MyNode.CoConfSoftSpecificId.EmulValue(specificId);

            RefreshValues();
        }

        public override void EmulateValues()
        {
            RefreshValues();
        }

        public override void RefreshValues()
        {
            base.RefreshValues();
            if (Enabled)
            {
                MyNode.CoNumberRectMax.EmulValue(NumberOfRectMax);
                MyNode.CoNumberRectAbsent.EmulValue(NumberOfRectMax - NumberOfRect);
            }
        }
    }
}
