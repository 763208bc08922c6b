/*
 * Digital-output link over an IEntryBoolWithWantedValue. IoMgr builds the Global*, Any* and
 * GlobalRelay instances with no equipment and drives their entries' InvertState from site alarm
 * state.
 */
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;

namespace ZalmeMex.Features.IoMgr
{
    public class DoLk : IoModeLk<IEntryBoolWithWantedValue>
    {
        public static string Lvd = "Lvd";
        public static string LvdLatchOpen = "LvdLatchOpen";
        public static string LvdLatchClose = "LvdLatchClose";

        public static string Custom = "Custom";
        public static string GlobalMajor = "GlobalMajor";
        public static string GlobalMinor = "GlobalMinor";
        public static string GlobalWarning = "GlobalWarning";
        public static string GlobalRelay = "GlobalRelay";

        public static string AnyMajor = "AnyMajor";
        public static string AnyMinor = "AnyMinor";
        public static string AnyWarning = "AnyWarning";

        public DoLk(Equipment equ, string name, uint id) : base(equ, name, id)
        {
        }
    }
}
