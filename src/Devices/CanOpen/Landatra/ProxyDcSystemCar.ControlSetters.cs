/*
 * Handles string-valued set commands for a DC system proxy that can form X/Y-cars, turning each
 * value into a battery-test start or force, an ApplicationOk change, or a rescue-branch permission
 * change, and reporting the outcome as a SetValueCode. Every battery-test and rescue-branch
 * handler first checks the shared ApplicationOk flag and returns CommandCanceled while it is
 * false, so FctApplicationIsOk must be written with "1" before any of them can act. The two
 * ApplicationOk handlers are not gated, since they are the only way here to change that flag.
 * Battery-test handlers map the value to a BatTestOptions member and translate the boolean result
 * of CmdStartBattTest or CmdForceBattTest into CommandExecuted or CommandCanceled.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    /// <summary> Proxy for Direct Current system/component -  specifically for system devices allowing formation of X/Y-cars </summary>
    public partial class ProxyDcSystemCar : EquipmentProxy.ProxyDcSystem
    {
        // ============================================================================================ //
        // ====================================== Battery Test Options ---------------------------------//
        // ============================================================================================ //
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] BatteryTestOptions()
        {
            // These labels must match the literals compared in StartBatTest and ForceBattTest
            // exactly; renaming one here without changing those comparisons makes that choice
            // return InvalidData.
            return new[] { "String 1", "String 2" };
        }

        // ============================================================================================ //
        // ====================================== Method commands ---------------------------------------//
        // ============================================================================================ //


        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode StartBatTest(string val)
        {
            // The gate runs before the value is looked at, so while ApplicationOk is false even a
            // malformed value such as "x" yields CommandCanceled rather than InvalidData.
            if (!ApplicationOk)
                return Elements.SomeEnum.SetValueCode.CommandCanceled;

            // Comparison is ordinal and case-sensitive, and a null value matches none of the
            // branches and ends in InvalidData without throwing.
            if (val == "1")
            {
                return CmdStartBattTest(BatTestOptions.BatAll) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            else if (val == "String 1")
            {
                return CmdStartBattTest(BatTestOptions.Bat1) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            else if (val == "String 2")
            {
                return CmdStartBattTest(BatTestOptions.Bat2) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            else
            {
                // Any other text, for example "string 1" in lower case or "2", reaches this branch
                // and no test command is sent.
                return Elements.SomeEnum.SetValueCode.InvalidData;
            }
        }

        /// <summary>
        /// Uses the same value-to-option mapping as StartBatTest, but calls CmdForceBattTest
        /// instead, so both methods must be kept in step when options are added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode ForceBattTest(string val)
        {
            if (!ApplicationOk)
                return Elements.SomeEnum.SetValueCode.CommandCanceled;

            if (val == "1")
            {
                // As in StartBatTest, the result of CmdForceBattTest decides between
                // CommandExecuted and CommandCanceled.
                return CmdForceBattTest(BatTestOptions.BatAll) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;

            }
            else if (val == "String 1")
            {
                return CmdForceBattTest(BatTestOptions.Bat1) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            else if (val == "String 2")
            {
                return CmdForceBattTest(BatTestOptions.Bat2) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            else
            {
                // Unrecognised values are rejected here before any call to CmdForceBattTest.
                return Elements.SomeEnum.SetValueCode.InvalidData;
            }
        }
        /// <summary>
        /// The target is fixed to Bat1, so the value only acts as a trigger: "1" starts the test
        /// and every other value, including "0", returns InvalidData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode StartBattTest1(string val)
        {
            if (!ApplicationOk)
                return Elements.SomeEnum.SetValueCode.CommandCanceled;

            if (val == "1")
            {
                return CmdStartBattTest(BatTestOptions.Bat1) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            else
            {
                return Elements.SomeEnum.SetValueCode.InvalidData;
            }
        }
        /// <summary>
        /// Same trigger pattern as StartBattTest1, but fixed to Bat2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode StartBattTest2(string val)
        {
            if (!ApplicationOk)
                return Elements.SomeEnum.SetValueCode.CommandCanceled;

            if (val == "1")
            {
                return CmdStartBattTest(BatTestOptions.Bat2) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            else
            {
                return Elements.SomeEnum.SetValueCode.InvalidData;
            }
        }

        /// <summary>
        /// Force counterpart of StartBattTest1, fixed to Bat1 and triggered only by "1".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode ForceBatTest1(string val)
        {
            if (!ApplicationOk)
                return Elements.SomeEnum.SetValueCode.CommandCanceled;

            if (val == "1")
            {
                return CmdForceBattTest(BatTestOptions.Bat1) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            else
            {
                return Elements.SomeEnum.SetValueCode.InvalidData;
            }
        }
        /// <summary>
        /// Force counterpart of StartBattTest2, fixed to Bat2 and triggered only by "1".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode ForceBatTest2(string val)
        {
            if (!ApplicationOk)
                return Elements.SomeEnum.SetValueCode.CommandCanceled;

            if (val == "1")
            {
                return CmdForceBattTest(BatTestOptions.Bat2) ? Elements.SomeEnum.SetValueCode.CommandExecuted : Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            else
            {
                return Elements.SomeEnum.SetValueCode.InvalidData;
            }
        }


        // ============================================================================================ //
        // ====================================== Method set value function ------------------------------//
        // ============================================================================================ //

        /// <summary> Write to ApplicationOk information </summary>
        /// <param name="value">
        /// 0: no application controls the proxy, 
        /// 1: application is plugged in, controls the proxy and guarantees its function
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode FctApplicationIsOk(string value)
        {
            // Only "1" and "0" are accepted; on success this returns Ok rather than
            // CommandExecuted, because it only changes state and sends nothing.
            switch(value)
            {
                case "1": ApplicationOk = true; break;
                case "0": ApplicationOk = false; break;
                default: return Elements.SomeEnum.SetValueCode.InvalidData;
            }
            return Elements.SomeEnum.SetValueCode.Ok;
        }
        /// <summary>
        /// Only "1" is accepted, and it clears the flag; writing "0" here returns InvalidData and
        /// does not set ApplicationOk to true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode FctApplicationIsNotOk(string value)
        {
            if (value == "1")
            {
                ApplicationOk = false;
                return Elements.SomeEnum.SetValueCode.Ok;
            }
            else
            {
                return Elements.SomeEnum.SetValueCode.InvalidData;
            }
        }


        /// <summary>
        /// Gated like the test commands; "1" sets the permission, and any other value, including
        /// "0", is rejected, so clearing it needs FctRescueBranchDisconnectionNotAllowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode FctRescueBranchDisconnectionAllowed(string value)
        {
            if (!ApplicationOk)
                return Elements.SomeEnum.SetValueCode.CommandCanceled;

            if (value == "1")
            {
                _rescueBranchDisconnectionAllowed = true;
                return Elements.SomeEnum.SetValueCode.Ok;
            }
            return Elements.SomeEnum.SetValueCode.InvalidData;
        }
        
        /// <summary>
        /// Counterpart of FctRescueBranchDisconnectionAllowed: "1" clears
        /// _rescueBranchDisconnectionAllowed, and the call is refused with CommandCanceled while
        /// ApplicationOk is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Elements.SomeEnum.SetValueCode FctRescueBranchDisconnectionNotAllowed(string value)
        {
            if (!ApplicationOk)
                return Elements.SomeEnum.SetValueCode.CommandCanceled;

            if (value == "1")
            {
                _rescueBranchDisconnectionAllowed = false;
                return Elements.SomeEnum.SetValueCode.Ok;
            }
            return Elements.SomeEnum.SetValueCode.InvalidData;
        }
    }
}
