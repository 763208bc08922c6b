/*
 * Temperature link over an IEntryFloatR; IoMgr files it in its temperature list, whose default
 * choice is Custom, and prints it in degC.
 */
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class TempLk : IoModeLk<IEntryFloatR>
    {
        public static string Battery = "Battery";
        public static string Ambient = "Ambient";
        public static string Custom = "Custom";


        public TempLk(Equipment equ, string name, uint id) : base(equ, name, id)
        {
        }
    }
}
