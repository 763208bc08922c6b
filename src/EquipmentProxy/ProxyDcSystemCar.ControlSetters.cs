/*
 * Turns string values into battery-test commands and flag changes for a DC system proxy, and
 * reports each outcome as a SetValueCode. FctApplicationIsOk and FctApplicationIsNotOk set
 * ApplicationOk. Every battery-test and rescue-branch handler checks that flag first, so it must
 * be true before a test can be started or forced. The option strings returned by
 * BatteryTestOptions are the strings that StartBatTest and ForceBattTest accept. In those two
 * handlers "1" selects all batteries, while in the per-battery handlers "1" only acts as the
 * trigger.
 */
using System;
using ZalmeMex.Elements;

namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// This return a generalList of possible battery test option.
        /// </summary>
        public string[] BatteryTestOptions()
        {
            // A new array is built on each call, so a caller that changes it does not affect later
            // calls. These entries must match the literals compared in StartBatTest and
            // ForceBattTest exactly; if one side is renamed, that option returns InvalidData.
            string[] result = new string[]
                                  {
                                      "String 1",
                                      "String 2"
                                  };

            return result;
        }

        #region implementation

        /// <summary>
        /// Values are compared with ordinal, case-sensitive string equality, so "string 1" or null
        /// falls through to InvalidData. For example, "String 2" with ApplicationOk true calls
        /// CmdStartBattTest(Bat2), which returns CommandExecuted if that call returns true.
        /// </summary>
        private SomeEnum.SetValueCode StartBatTest(string val)
        {
            // are we allowed
            if (!ApplicationOk)
            {
                // The gate is checked before the value, so while ApplicationOk is false even an
                // unrecognised value returns CommandCanceled rather than InvalidData.
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            // Here "1" selects BatAll. In StartBattTest1 and StartBattTest2 the same value only
            // means "start" for one fixed battery.
            if (val == "1")
            {
                if (CmdStartBattTest(BatTestOptions.BatAll))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            if (val == "String 1")
            {
                if (CmdStartBattTest(BatTestOptions.Bat1))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            if (val == "String 2")
            {
                if (CmdStartBattTest(BatTestOptions.Bat2))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            return SomeEnum.SetValueCode.InvalidData;
        }

        /// <summary>
        /// Accepts the same three values as StartBatTest with the same results, but issues
        /// CmdForceBattTest instead of CmdStartBattTest.
        /// </summary>
        private SomeEnum.SetValueCode ForceBattTest(string val)
        {
            // are we allowed
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            if (val == "1")
            {
                // The result of CmdForceBattTest is checked here, so this method reports
                // CommandCanceled when the test is not started, like ForceBatTest1 and
                // ForceBatTest2.
                if (CmdForceBattTest(BatTestOptions.BatAll))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            if (val == "String 1")
            {
                if (CmdForceBattTest(BatTestOptions.Bat1))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            if (val == "String 2")
            {
                if (CmdForceBattTest(BatTestOptions.Bat2))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            return SomeEnum.SetValueCode.InvalidData;
        }

        /// <summary>
        /// Execute the BattTest of Bat 1 of the corresponding element
        /// </summary>
        private SomeEnum.SetValueCode StartBattTest1(string val)
        {
            // are we allowed to start the test
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            // Only "1" issues the command. Any other value, including "0" or an option name such
            // as "String 1", returns InvalidData and no command is sent.
            if (val == "1")
            {
                if (CmdStartBattTest(BatTestOptions.Bat1))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }


            return SomeEnum.SetValueCode.InvalidData;
        }

        /// <summary>
        /// Execute the BattTest of Bat 2 of the corresponding element
        /// </summary>
        private SomeEnum.SetValueCode StartBattTest2(string val)
        {
            // are we allowed to start the test
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            // Identical to StartBattTest1 except that the target is Bat2.
            if (val == "1")
            {
                if (CmdStartBattTest(BatTestOptions.Bat2))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }


            return SomeEnum.SetValueCode.InvalidData;
        }

        /// <summary>
        /// Force a battTest of Bat 1 of the corresponding element
        /// </summary>
        private SomeEnum.SetValueCode ForceBatTest1(string val)
        {
            // Uses the same gate as the start handlers, checked before the value.
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            if (val == "1")
            {
                // A false result from CmdForceBattTest is reported as CommandCanceled, just as a
                // blocked gate is, so callers cannot tell the two apart.
                if (CmdForceBattTest(BatTestOptions.Bat1))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }


            return SomeEnum.SetValueCode.InvalidData;
        }

        /// <summary>
        /// Force a battTest of Bat 2 of the corresponding element
        /// </summary>
        private SomeEnum.SetValueCode ForceBatTest2(string val)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            if (val == "1")
            {
                if (CmdForceBattTest(BatTestOptions.Bat2))
                {
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.CommandCanceled;
            }


            return SomeEnum.SetValueCode.InvalidData;
        }



        // generate application is Ok
        private SomeEnum.SetValueCode FctApplicationIsOk(string value)
        {
            // see if we have a 1
            if (value == "1")
            {
                // ApplicationOk is the shared flag that every battery-test and rescue-branch
                // handler in this class reads before acting.
                ApplicationOk = true;
                return SomeEnum.SetValueCode.Ok;
            }

            // "0" clears the flag, so this handler can both set and clear it, and it returns Ok in
            // both cases.
            if (value == "0")
            {
                ApplicationOk = false;
                return SomeEnum.SetValueCode.Ok;
            }
            // Any other value, null included, leaves ApplicationOk unchanged.
            return SomeEnum.SetValueCode.InvalidData;
        }

        /// <summary>
        /// generate application is Not Ok
        /// </summary>
        private SomeEnum.SetValueCode FctApplicationIsNotOk(string value)
        {
            // see if we have a 1
            if (value == "1")
            {
                // Here "1" clears the flag, which is the opposite of what "1" means in
                // FctApplicationIsOk. "0" is rejected and never sets the flag to true.
                ApplicationOk = false;
                return SomeEnum.SetValueCode.Ok;
            }

            return SomeEnum.SetValueCode.InvalidData;
        }

        /// <summary>
        /// Rescue branch disconnection Allowed
        /// </summary>
        private SomeEnum.SetValueCode FctRescueBranchDisconnectionAllowed(string value)
        {
            // The rescue-branch flag can only change while ApplicationOk is true. Otherwise the
            // field keeps its previous value and the caller gets CommandCanceled.
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            // see if we have a 1
            if (value == "1")
            {
                // Only "1" sets the field. "0" is rejected, so clearing it needs
                // FctRescueBranchDisconnectionNotAllowed.
                _rescueBranchDisconnectionAllowed = true;
                return SomeEnum.SetValueCode.Ok;
            }

            return SomeEnum.SetValueCode.InvalidData;
        }

        /// <summary>
        /// Rescue branch disconnection not Allowed
        /// </summary>
        private SomeEnum.SetValueCode FctRescueBranchDisconnectionNotAllowed(string value)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            // see if we have a 1
            if (value == "1")
            {
                // Only FctRescueBranchDisconnectionAllowed can set the flag back to true, and only
                // under the same gate.
                _rescueBranchDisconnectionAllowed = false;
                return SomeEnum.SetValueCode.Ok;
            }

            return SomeEnum.SetValueCode.InvalidData;
        }

        #endregion
    }
}
