/*
 * Digital-input link over an IEntryBool. The static strings are names its instances are built
 * with, and they become config keys through ToConfigString.
 */
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class DiLk : IoModeLk<IEntryBool>
    {
        public static string Custom = "Custom";
        public static string ManualByPass = "ManualByPass";

        public static string LvdState = "LvdState";
        public static string BatteryBreaker = "BatteryBreaker";
        public static string LoadBreaker = "LoadBreaker";
        public static string LoadFuse = "LoadFuse";
        public static string BatteryDisableCharge = "BatteryDisableCharge";

        public static string BatteryFuse = "BatteryFuse";

        public static string AuxPsu = "AuxPsu";

        public static string DefectCounter = "DefectCounter";


        public DiLk(Equipment equ, string name, uint id) : base(equ, name, id)
        {
        }

        /// <summary>
        /// True only when a selector owns this link and that selector's boolean entry currently
        /// reads true; an unlinked link gives false without touching Entry.
        /// </summary>
        public bool IsLinkedAndActive()
        {
            return IsLinked && EntIoMode != null && EntIoMode.Entry.Value == true;
        }
    }
}
