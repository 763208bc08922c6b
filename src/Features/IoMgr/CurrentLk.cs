/*
 * Current-measurement link over an IEntryFloatR; IoMgr files it in its current list, whose default
 * choice is Custom.
 */
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class CurrentLk : IoModeLk<IEntryFloatR>
    {
        public static string Battery = "Battery";
        public static string Load = "Load";
        public static string Custom = "Custom";


        public CurrentLk(Equipment equ, string name, uint id) : base(equ, name, id)
        {
        }
    }
}
