/*
 * Registers on an equipment one user-defined PLC data element or PLC alarm for a 1-based slot,
 * each with configuration elements for its name and its expression. Both methods follow the same
 * steps: drop slots above MaxPlcByEqu, return if the slot's element id is already in the
 * equipment's table, build one slot-numbered label, create the element with an ExpressionEvalEqu
 * as its value source, then add the two config elements. The same evaluator instance is handed to
 * the element and to its expression config.
 */
using System;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentBase
{
    /// <summary>
    /// This class allow the definition of  standards equipment data, alarms and logs which can be used with PLC(PC-Logic-Controller) functionality
    /// </summary>
    public static class EquipmentPlc
    {
        /// <summary>
        /// Highest slot accepted; slots 1 to 30 give data ids 351 to 380 and alarm ids 101 to 130.
        /// </summary>
        public const int MaxPlcByEqu = 30;
        public static void AddStandardEquipmentPlcDataWithConfig(Equipment equ, uint i)
        {
            if (i > MaxPlcByEqu)
                return;

            var evalD1 = new ExpressionEvalEqu (equ);

            // Slot 3 checks id 353; an existing id means this slot was already added, so a
            // repeated call creates nothing.
            if( equ.TableData.Contains(351u + (i-1)) )
                return;

            var pp = StrPtrWithParams.New(CStrGeneric.DataX, i);

            var edPlc1 = new ElementData(equ, 351u + (i-1), pp, CStrGeneric.Plc, pp, Unit.plc, evalD1.GetStringFromEval, () => { return evalD1.GetFloatFromEval ();}, RecordMode.DisabledByDefault, "This is a PLC data defined by the user. The data is defined by the 'PLC Data Name' and the 'PLC Data Mathematical Expression' configuration elements.").SetAllowRenaming();

            // Config ids step by 10 per slot: slot 3 gets 1321 for the name and 1322 for the
            // expression. The setter swaps the element's NamePtr and reports Ok for any string.
            new ElementConfig(equ, 1301 + (i-1)*10, CStrGeneric.Name, CStrGeneric.Plc, pp, Unit.NoneString, () => { return edPlc1.NamePtr.Str; }, (string value) => {  edPlc1.NamePtr = StrPtr.GetUpdatedIfDifferent(value, edPlc1.NamePtr); return SomeEnum.SetValueCode.Ok; }, "This is the name of the user defined PLC Data", "");
            new ElementConfig(equ, 1302 + (i-1)*10, CStrGeneric.MathematicalExpression, CStrGeneric.Plc, pp, Unit.NoneString, evalD1, "This is the mathematical expression of the data. The syntax for writing mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");
        }

        public static void AddStandardEquipmentPlcAlarmWithConfig(Equipment equ, uint i)
        {
            if (i > MaxPlcByEqu)
                return;

            var evalD1 = new ExpressionEvalEqu(equ);

            // Slot 3 checks alarm id 103, and its configs become 1021 and 1022; an existing id
            // makes the call a no-op.
            if (equ.TableAlarm.Contains(101u + (i - 1)))
                return;

            var pp = StrPtrWithParams.New(CStrGeneric.AlarmX, i);

            // The alarm state is the boolean result of the shared evaluator.
            var newEa = new ElementAlarm(equ, 101u + (i - 1), pp, CStrGeneric.Plc, pp, SomeEnum.SeverityType.None, 0, evalD1.GetBoolFromEval, "This is a PLC alarm defined by the user. The alarm is defined by the 'PLC Alarm Name' and the 'PLC Alarm Boolean Condition' configuration elements.") { Fixing = "!!This alarm is specific to the system configuration!! -> check the specified condition" }.SetAllowRenaming();

            new ElementConfig(equ, 1001 + (i - 1)*10, CStrGeneric.Name, CStrGeneric.Plc, pp, Unit.None, () => { return newEa.NamePtr.Str; }, (string value) => { newEa.NamePtr = StrPtr.GetUpdatedIfDifferent(value, newEa.NamePtr); return SomeEnum.SetValueCode.Ok; }, "This is the name of the user defined PLC Alarm", "");
            new ElementConfig(equ, 1002 + (i - 1)*10, CStrGeneric.BooleanExpression, CStrGeneric.Plc, pp, Unit.None, evalD1, "This is the boolean expression of the alarm. When the expression calculation is true, the alarm is set (after the alarm set delay). When the expression calculation is false, the alarm is cleared (after the clear delay). The syntax for writing boolean expression isdescribed in the PLC chapter");
        }
    }
}
