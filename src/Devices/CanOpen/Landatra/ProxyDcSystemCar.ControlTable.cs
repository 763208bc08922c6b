/*
 * Builds the command table of the CAN-open DC system proxy and supplies the DC bus voltage alarm
 * hooks. InitTableControl registers ElementControl objects, each with a numeric id, name, group,
 * description and an availability predicate or handler. Which controls exist depends on
 * ProxyOptions flags and on the MCU model, and the standard equipment controls are always added
 * last. The ApplicationOk property keeps a counter that turns an application heartbeat into a
 * true/false state. The four CustAlarmDcBus methods read each alarm either from the MCU alarm
 * vector or from the standard computation. The two low-voltage alarms can be held off during a
 * battery test and for a set time after it.
 */
using System;
using ZalmeMex.Features.License;
using ZalmeMex.Elements;

using ZalmeMex.EquipmentBase;
using ZalmeMex.Models;
using ZalmeMex.Entry;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Strings;
using ZalmeMex.CanOpen;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// Creates the controls in a fixed order. Ids are grouped by purpose: 1 to 4 mode and test,
        /// 11 and 12 LVD, 21 to 55 battery and configuration, 61 counter, 111 to 114 relay pulses,
        /// and 200 to 204 model-specific controls. After creation, a few controls have their type
        /// and argument delegates changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void InitTableControl()
        {
            // Without MCU battery management the controls of this block (1 to 114) are not
            // created; the MCU-specific and standard controls below are.
            if (ProxyOptions.McuManageBattery)
            {

            // The inline delegate is the availability predicate. This command can only be issued
            // while the proxy is connected and APower works in slave mode. Most MCU commands below
            // reuse this same three-part check.
            EcoBackToFloat = new ElementControl(BindedEqu, 1, CStrDcSys.BackToFloat, CStrGeneral.System, null,
                delegate
                {
                    return FCondition(CStrNoCondition.CondNone) && Connected && APower.WorkInSlave;
                },
                 "The dc system must go back in floating mode.")
            { AccessibleFromModbus = true };

            // Instead of an inline predicate, the handler is the named method StartBatTest. The
            // trailing false and null mean no value getter, unlike ids 55 and 61, which pass true
            // and a getter. LicInfo.Battery ties the control to the battery license.
            EcoStartBattTest = new ElementControl(BindedEqu, 2, CStrDcSys.StartBatteryTest, CStrGeneral.System, null,
                StartBatTest,
                "The dc system must start a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };

            // With two battery strings sharing one shunt, a plain start is not enough. The control
            // becomes a Custom type that carries an argument. Its current value comes from
            // TestConfig, and the allowed choices come from BatteryTestOptions.
            if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
            {
                EcoStartBattTest.MyEcType = SomeEnum.EcType.Custom;
                EcoStartBattTest.Arguments = true;
                EcoStartBattTest.MyGetArgument = delegate { return TestConfig; };
                EcoStartBattTest.MyGetArrayOfAvailableArguments = delegate { return BatteryTestOptions(); };
            }

            EcoForceBattTest = new ElementControl(BindedEqu, 3, CStrDcSys.ForceBatteryTest, CStrGeneral.System, null,
                 ForceBattTest,
                  "The dc system must force a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };

            // The forced test gets the same argument setup as the normal start, so both commands
            // offer the same test configurations.
            if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
            {
                EcoForceBattTest.MyEcType = SomeEnum.EcType.Custom;
                EcoForceBattTest.Arguments = true;
                EcoForceBattTest.MyGetArgument = delegate { return TestConfig; };
                EcoForceBattTest.MyGetArrayOfAvailableArguments = delegate { return BatteryTestOptions(); };
            }

            // Boost exists only when the MCU supports it. It can be used only from the floating
            // state, once the last battery test has ended, in slave mode and with the battery
            // license. The license is checked inside the predicate and also passed as the license
            // argument.
            if (ProxyOptions.McuCanManageBoost)
            {
                EcoStartBoostMode = new ElementControl(BindedEqu, 4, CStrDcSys.StartBoostMode, CStrGeneral.System, null,
                 delegate
                 {
                     return FCondition(CStrMessage.Floating) && APower.BattTestEnded && APower.WorkInSlave && FCondition(LicInfo.Battery);
                 },
                  "The dc system must go in boost mode.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };

            }

            // The handle is kept in a field, unlike some controls below that are only held in
            // locals. It is filed under the LVD group, which also holds id 12.
            _ecoOpenTheLvd = new ElementControl(BindedEqu, 11, CStrDcSys.OpenTheLvd, CStrDcSys.Lvd, null,
                delegate
                {
                    return FCondition(CStrNoCondition.CondNone) && Connected && APower.WorkInSlave;
                },
                 "Try to open the LVD. It could not work if the LVD is electronic, and the request will be canceled after 15 sec.")
            { AccessibleFromModbus = true };

            // The close command uses the same connected and slave-mode check as the open command.
            // Either command can be offered whenever the link is up, whatever the current LVD
            // state.
            _ecoCloseTheLvd = new ElementControl(BindedEqu, 12, CStrDcSys.CloseTheLvd, CStrDcSys.Lvd, null,
                delegate
                {
                    return FCondition(CStrNoCondition.CondNone) && Connected && APower.WorkInSlave;
                },
                 "The LVD must be closed")
            { AccessibleFromModbus = true };

            // This predicate checks only the no-condition flag. It does not require Connected or
            // slave mode, so it is looser than the LVD and mode commands above.
            ElementControl ecoCorrectBatteryCurrentOffset = new ElementControl(BindedEqu, 21, CStrDcSys.CorrectBatteryCurrentOffset, CStrEquipments.Battery, null,
                 delegate
                 {
                     return FCondition(CStrNoCondition.CondNone);
                 },
                  "") { AccessibleFromModbus = true };

            // The null check comes before IsIn, so an unknown MCU model simply skips control 31
            // instead of calling IsIn on null.
            if (McuModel != null)
            {
                if (McuModel.IsIn(PellaNors.Adio12Mcu))
                {
                    // Id 31 is created only for the Adio12 MCU family, as matched by IsIn.
                    ElementControl ecoResetBatteryCurrentIntegration = new ElementControl(BindedEqu, 31, CStrDcSys.ResetBatteryCurrentIntegration, CStrEquipments.Battery, null,
                     delegate
                     {
                         return FCondition(CStrNoCondition.CondNone);
                     },
                      "Reset the integration of the battery current.") { AccessibleFromModbus = true };
                }
            }

            // Resetting only makes sense when there is a result to clear. The predicate needs the
            // battery license, a test configuration in standby, and a last result other than
            // Unknown. For example, right after start-up with result Unknown, the control is not
            // available.
            _ecoResetLastBatTestState = new ElementControl(BindedEqu, 41, CStrDcSys.ResetLastBatteryTestState, CStrEquipments.Battery, null,
                delegate
                {
                    return FCondition(LicInfo.Battery) && APower.ConfigTestBat.IsStandBy() && APower.ConfigTestBat.Result.ResultTest != DcSysModels.ResultTest.Unknown;
                },
                 "Reset the state of the last battery test. If an alarm 'Battery Last Test Failed' is set, the alarm will be cleared.", false, null, LicInfo.Battery)
            { AccessibleFromModbus = true };

            // Per-string test commands, ids 47 to 50, exist only in the two-string configuration.
            // The string number (1 or 2) is passed to StrPtrWithParams.New so that one text
            // template yields both names.
            if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
            {
                EcoStartBattTest1 = new ElementControl(BindedEqu, 47, StrPtrWithParams.New(CStrDcSys.StartBatteryStringXTest, 1), CStrEquipments.Battery, null,
                     StartBattTest1,
                      "The dc system must start a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };

                EcoStartBattTest2 = new ElementControl(BindedEqu, 48, StrPtrWithParams.New(CStrDcSys.StartBatteryStringXTest, 2), CStrEquipments.Battery, null,
                     StartBattTest2,
                      "The dc system must start a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };

                EcoForceBattTest1 = new ElementControl(BindedEqu, 49, StrPtrWithParams.New(CStrDcSys.ForceBatteryStringXTest, 1), CStrEquipments.Battery, null,
                     ForceBatTest1,
                      "The dc system must start a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };

                EcoForceBattTest2 = new ElementControl(BindedEqu, 50, StrPtrWithParams.New(CStrDcSys.ForceBatteryStringXTest, 2), CStrEquipments.Battery, null,
                     ForceBatTest2,
                      "The dc system must start a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };
            }

            // Saving is filed under the Save group and uses the usual connected and slave-mode
            // predicate.
            _ecoSaveConfigurationInMCU = new ElementControl(BindedEqu, 51, CStrDcSys.SaveConfigurationInMCU, CStrSite.Save, null,
                delegate
                {
                    return FCondition(CStrNoCondition.CondNone) && Connected && APower.WorkInSlave;
                },
                 "Save configuration parameters in the MCU micro-controller. If Compas is not present, the system will be correctly managed.")
            { AccessibleFromModbus = true };

            // This control is filed under Advanced and Factory and exposes a value. The true flag
            // pairs with a getter that returns the current McuSpecificConfigurationId. It is kept
            // off Modbus.
            ElementControl ecoSetMcuSpecificConfigurationId = new ElementControl(BindedEqu, 55, CStrDcSys.SetMCUSpecificConfigurationId,
                CStrGeneral.Advanced, CStrDcSys.Factory,
                 delegate
                 {
                     return FCondition(CStrNoCondition.CondNone) && Connected && APower.WorkInSlave;
                 },
                  "This control allows to reconfigure the MCU to support specific hardware configuration, with embedded distribution for example", true,
                  delegate
                  {
                      return McuData.McuSpecificConfigurationId;
                  })
            { AccessibleFromModbus = false };

            // The counter control exists only when the MCU has counter 4. Its name, subgroup and
            // getter all refer to digital input 4 and AlarmDryContact4Counter.
            if (ProxyOptions.McuHasCounter4)
            {
                _ecoSetCounterValue = new ElementControl(BindedEqu, 61,
                                                         StrPtrWithParams.New(CStrDcSys.SetDigitalInputXCounterValue, 4),
                                                         CStrSensAct.DigitalInputs,
                                                         StrPtrWithParams.New(CStrSensAct.DigitalInputX, 4),
                                                         delegate
                                                         {
                                                             return FCondition(CStrNoCondition.CondNone);
                                                         },
                                                         "Set Counter Value", true,
                                                         delegate
                                                         {
                                                             return McuData.AlarmDryContact4Counter;
                                                         })
                { AccessibleFromModbus = false };
            }

            // Ids 111 to 114 follow one pattern for relays 1 to 4. The relay number fills the name
            // template, and the getter returns that relay's pulse duration cast to int, which
            // drops any fraction.
            _ecoGeneratePulseForXSecondsOnDryAlarm1 = new ElementControl(BindedEqu, 111,
                                                    StrPtrWithParams.New(CStrSensAct.InvertRelayYStateForXSeconds, 1),
                                                    CStrSensAct.Relays,
                                                    CStrSensAct.Relay1,
                                                    delegate
                                                    {
                                                        return FCondition(CStrNoCondition.CondNone);
                                                    },
                                                    "Generate Pulse on relay 1", true,
                                                         delegate
                                                         {
                                                             return (int)McuData.GeneratePulseOnRelay1Duration;
                                                         })
            { AccessibleFromModbus = false };

            // Relay 2 variant. Apart from the relay number, the id, the subgroup and the duration
            // field, it matches id 111.
            _ecoGeneratePulseForXSecondsOnDryAlarm2 = new ElementControl(BindedEqu, 112,
                                                    StrPtrWithParams.New(CStrSensAct.InvertRelayYStateForXSeconds, 2),
                                                    CStrSensAct.Relays,
                                                    CStrSensAct.Relay2,
                                                    delegate
                                                    {
                                                        return FCondition(CStrNoCondition.CondNone);
                                                    },
                                                    "Generate Pulse on relay 2", true,
                                                         delegate
                                                         {
                                                             return (int)McuData.GeneratePulseOnRelay2Duration;
                                                         })
            { AccessibleFromModbus = false };

            // Relay 3 variant, with id 113 and GeneratePulseOnRelay3Duration.
            _ecoGeneratePulseForXSecondsOnDryAlarm3 = new ElementControl(BindedEqu, 113,
                                                    StrPtrWithParams.New(CStrSensAct.InvertRelayYStateForXSeconds, 3),
                                                    CStrSensAct.Relays,
                                                    CStrSensAct.Relay3,
                                                    delegate
                                                    {
                                                        return FCondition(CStrNoCondition.CondNone);
                                                    },
                                                    "Generate Pulse on relay 3", true,
                                                         delegate
                                                         {
                                                             return (int)McuData.GeneratePulseOnRelay3Duration;
                                                         })
            { AccessibleFromModbus = false };

            // Relay 4 closes the relay block. It is the last control that depends on
            // McuManageBattery.
            _ecoGeneratePulseForXSecondsOnDryAlarm4 = new ElementControl(BindedEqu, 114,
                                                    StrPtrWithParams.New(CStrSensAct.InvertRelayYStateForXSeconds, 4),
                                                    CStrSensAct.Relays,
                                                    CStrSensAct.Relay4,
                                                    delegate
                                                    {
                                                        return FCondition(CStrNoCondition.CondNone);
                                                    },
                                                    "Generate Pulse on relay 4", true,
                                                         delegate
                                                         {
                                                             return (int)McuData.GeneratePulseOnRelay4Duration;
                                                         })
            { AccessibleFromModbus = false };
            }

            // This check sits outside the McuManageBattery block, so it runs in every
            // configuration. It compares with ==, while id 31 uses IsIn, so only an exact model
            // match gets id 200.
            if (McuModel == PellaNors.Adio12Mcu)
            {
                // Multi-string management needs the battery license twice: inside the predicate
                // and as the final license argument. Its getter reports the current
                // EnableMultiStringManagement value.
                ElementControl ecoEnableMultiStringManagement = new ElementControl(BindedEqu, 200, CStrDcSys.EnableMultiStringManagement, CStrEquipments.Battery, null,
                 delegate
                 {
                     return FCondition(CStrNoCondition.CondNone) && Connected && APower.WorkInSlave && FCondition(LicInfo.Battery);
                 },
                  "This control allows to reconfigure the MCU to support specific hardware configuration, with embedded distribution for example", true,
                  delegate
                  {
                      return McuData.EnableMultiStringManagement;
                  },
                   LicInfo.Battery)
                { AccessibleFromModbus = false };
            }
            else if (McuModel == PellaNors.MCU300Vdc)
            {
                // On the 300 Vdc MCU, ids 201 to 204 form two on/off pairs. 201 and 202 report
                // application state through FctApplicationIsOk and FctApplicationIsNotOk. 203 and
                // 204 allow or forbid rescue branch disconnection. All four are open to Modbus.
                ElementControl ecoApplicationIsOk = new ElementControl(BindedEqu, 201, CStrDcSys.ApplicationOk, CStrDcSys.Specificc, CStrDcSys.ApplicationState,
                 FctApplicationIsOk,
                  "Used by the application as heartbeat", false, null) { AccessibleFromModbus = true };

                ElementControl ecoApplicationIsNotOk = new ElementControl(BindedEqu, 202, CStrDcSys.ApplicationNotOk, CStrDcSys.Specificc, CStrDcSys.ApplicationState,
                 FctApplicationIsNotOk,
                  "Used by the application to disable any control command on the dc system", false, null) { AccessibleFromModbus = true };

                ElementControl ecoRescueBranchDisconnectionAllowed = new ElementControl(BindedEqu, 203, CStrDcSys.RescueBranchDisconnectionAllowed, CStrDcSys.Specificc, CStrDcSys.RescueBranchDisconnection,
                 FctRescueBranchDisconnectionAllowed,
                  "Used to allow Rescue Branch Disconnection", false, null) { AccessibleFromModbus = true };

                ElementControl ecoRescueBranchDisconnectionNotAllowed = new ElementControl(BindedEqu, 204, CStrDcSys.RescueBranchDisconnectionNotAllowed, CStrDcSys.Specificc, CStrDcSys.RescueBranchDisconnection,
                 FctRescueBranchDisconnectionNotAllowed,
                  "Used to allow Rescue Branch Disconnection", false, null) { AccessibleFromModbus = true };

            }

            // Standard controls are added after all model-specific ones, whatever the options or
            // the MCU model.
            MyDcSystem.AddStandardEquipmentControl();
        }

        /// <summary>
        /// A timeout of -1 turns supervision off: the getter always returns true, and the setter
        /// keeps the counter at 1. Otherwise, setting true loads the counter and setting false
        /// clears it. The getter returns true while the counter is non-zero.
        /// </summary>
        private bool ApplicationOk
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (_applicationCounterTimeout.Value == -1)
                {
                    return true;
                }
                else
                {
                    return _counterApplicationOk != 0;
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (_applicationCounterTimeout.Value == -1)
                {
                    _counterApplicationOk = 1;
                }
                else if (value)
                {
                    // A zero timeout still loads 1, so a true setting is kept. For example, a
                    // timeout of 30 loads 30, and a timeout of 0 loads 1. Both read back as true
                    // until the counter reaches 0.
                    if (_applicationCounterTimeout.Value == 0)
                    {
                        _counterApplicationOk = 1;
                    }
                    else
                    {
                        _counterApplicationOk = (uint)_applicationCounterTimeout.Value;
                    }
                }
                else
                {
                    _counterApplicationOk = 0;
                }
            }
        }

        /// <summary>
        /// Returns true while the DC bus low-voltage alarms must be held off. The configured value
        /// is in minutes, and a value within 0.001 of zero turns the hold-off off entirely.
        /// </summary>
        private bool ConditionToDisableBusLowVoltageAlarms
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                float DisableAlarmLowVoltageDuringTestAndForMinutesAfter = DcSysModel.MyConfigTestBat.DisableAlarmLowVoltageDuringTestAndForMinutesAfter.Value;

                if (Math.Abs(DisableAlarmLowVoltageDuringTestAndForMinutesAfter) < 0.001f)
                {
                    return false;
                }
                else if (MyDcMode == SomeEnum.DCMode.BatteryTest)
                {
                    return true;
                }
                else if (MyPreviousDcMode == SomeEnum.DCMode.BatteryTest)
                {
                    return TimeSinceLastModeChangeInSeconds < DisableAlarmLowVoltageDuringTestAndForMinutesAfter * 60f;
                }

                return false;
            }
        }

        /// <summary>
        /// The hold-off check comes before the source choice, so it applies both to the MCU alarm
        /// vector and to the standard calculation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CustAlarmDcBusExtraLow()
        {
            if (ConditionToDisableBusLowVoltageAlarms)
            {
                return false;
            }

            // With an MCU, the alarm is entry 1 of the MCU alarm vector. Without one, the standard
            // extra-low computation is used.
            if (ProxyOptions.ModeWithMcu)
            {
                return AlarmVector(1, _alarmVector);
            }
            else
            {
                return StdAlarmDcBusExtraLow();
            }
        }

        /// <summary>
        /// Same pattern as the extra-low alarm, reading entry 2 of the alarm vector. It is held off
        /// under the same battery test condition.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CustAlarmDcBusLow()
        {
            if (ConditionToDisableBusLowVoltageAlarms)
            {
                return false;
            }

            if (ProxyOptions.ModeWithMcu)
            {
                return AlarmVector(2, _alarmVector);
            }
            else
            {
                return StdAlarmDcBusLow();
            }
        }

        /// <summary>
        /// The high alarms have no hold-off, so overvoltage is reported even during a battery test.
        /// This one reads entry 3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CustAlarmDcBusHigh()
        {
            if (ProxyOptions.ModeWithMcu)
            {
                return AlarmVector(3, _alarmVector);
            }
            else
            {
                return StdAlarmDcBusHigh();
            }
        }

        /// <summary>
        /// The extra-high alarm reads entry 4 in MCU mode and otherwise falls back to
        /// StdAlarmDcBusExtraHigh.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CustAlarmDcBusExtraHigh()
        {
            if (ProxyOptions.ModeWithMcu)
            {
                return AlarmVector(4, _alarmVector);
            }
            else
            {
                return StdAlarmDcBusExtraHigh();
            }
        }
    }
}
