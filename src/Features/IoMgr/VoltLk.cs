/*
 * Voltage link over an IEntryFloatR; IoMgr files it in its voltage list, whose default choice is
 * Custom, and prints its value followed by V.
 */
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class VoltLk : IoModeLk<IEntryFloatR>
    {
        public static string Custom = "Custom";
        public static string Battery = "Battery";
        public static string Load = "Load";
        public static string BatteryMidPoint = "BatteryMidPoint";


        public VoltLk(Equipment equ, string name, uint id) : base(equ, name, id)
        {
        }
    }
}
