/*
 * Builds the control table of a DC system proxy and holds the handlers those controls call.
 * InitTableControl registers numbered element controls on BindedEqu, picking which ones from the
 * proxy options and the MCU model; each control runs an inline delegate or one of the private
 * handlers, which parse a string argument and return a SetValueCode. The battery-test and
 * rescue-branch handlers first check ApplicationOk, a gate held in a counter that controls 201 and
 * 202 load or clear, and that is bypassed when the timeout setting is -1. The bus alarm helpers
 * choose between the MCU alarm vector and the standard checks, and low-voltage alarms are muted
 * during and after a battery test.
 */
#region Using required directives

using System;
using System.Windows.Forms;

using ZalmeMex.Products;
using ZalmeMex.Elements;
using ZalmeMex.Abstractions;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using CStr = ZalmeMex.CStr;
using ZalmeMex.Devices;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;
using ZalmeMex.Entry;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;

#endregion

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    public partial class ProxyDcSystemRectCar : EquipmentProxy.ProxyDcSystemRect
    {
        #region Private Methods

        /// <summary>
        /// Supplies the argument choices for the start and force battery-test controls when two
        /// battery strings are managed. The texts must match the literals that StartBatTest and
        /// ForceBattTest compare against, or a picked choice falls through to InvalidData.
        /// </summary>
        private string[] BatteryTestOptions()
        {
            string[] options = { "String 1", "String 2" };
            return options;
        }
        /// <summary>
        /// Maps the control argument to a test target: "1" tests all strings, "String 1" and
        /// "String 2" test one string each, and anything else, null included, gives InvalidData.
        /// The gate is checked before the argument, so a bad argument while the gate is closed
        /// returns CommandCanceled rather than InvalidData.
        /// </summary>
        private SetValueCode StartBatTest(string val)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            if (val == "1")
            {
                // The result of CmdStartBattTest decides between CommandExecuted and
                // CommandCanceled, so a refused start is reported to the caller as a canceled
                // command.
                if (CmdStartBattTest(BatTestOptions.BatAll))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            if (val == "String 1")
            {
                if (CmdStartBattTest(BatTestOptions.Bat1))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            if (val == "String 2")
            {
                if (CmdStartBattTest(BatTestOptions.Bat2))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            return SetValueCode.InvalidData;
        }

        /// <summary>
        /// As in StartBatTest, the result of CmdForceBattTest decides between CommandExecuted
        /// and CommandCanceled.
        /// </summary>
        private SetValueCode ForceBattTest(string val)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            // Uses the same argument mapping as StartBatTest: "1" forces the test on all strings,
            // and the two string names force it on one string.
            if (val == "1")
            {
                if (CmdForceBattTest(BatTestOptions.BatAll))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            if (val == "String 1")
            {
                if (CmdForceBattTest(BatTestOptions.Bat1))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            if (val == "String 2")
            {
                if (CmdForceBattTest(BatTestOptions.Bat2))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            return SetValueCode.InvalidData;
        }

        /// <summary>
        /// Per-string variant bound to control 47. Only "1" is accepted, and the target is fixed to
        /// the first string (Bat1), so the argument only confirms the request.
        /// </summary>
        private SetValueCode StartBattTest1(string val)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            if (val == "1")
            {
                if (CmdStartBattTest(BatTestOptions.Bat1))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            return SetValueCode.InvalidData;
        }
        /// <summary>
        /// Same as StartBattTest1 but fixed to the second string (Bat2); bound to control 48.
        /// </summary>
        private SetValueCode StartBattTest2(string val)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            if (val == "1")
            {
                if (CmdStartBattTest(BatTestOptions.Bat2))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            return SetValueCode.InvalidData;
        }
        /// <summary>
        /// Force counterpart of StartBattTest1, fixed to Bat1 and bound to control 49; any argument
        /// other than "1" gives InvalidData.
        /// </summary>
        private SetValueCode ForceBatTest1(string val)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            if (val == "1")
            {
                if (CmdForceBattTest(BatTestOptions.Bat1))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            return SetValueCode.InvalidData;
        }
        /// <summary>
        /// Force counterpart of StartBattTest2, fixed to Bat2 and bound to control 50.
        /// </summary>
        private SetValueCode ForceBatTest2(string val)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            if (val == "1")
            {
                if (CmdForceBattTest(BatTestOptions.Bat2))
                    return SetValueCode.CommandExecuted;
                return SetValueCode.CommandCanceled;
            }
            return SetValueCode.InvalidData;
        }
        /// <summary>
        /// Unlike the battery-test handlers, the argument is ignored; only the gate and the result
        /// of CmdStartBattImpedanceTest decide the outcome.
        /// </summary>
        public SetValueCode StartBattImpedanceTest(string val)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            if (CmdStartBattImpedanceTest())
            {
                // An information event with no severity is added only when the command succeeds,
                // so a canceled request leaves no event behind.
                MyDcSystem.AddEvent(ElementEvent.NewInformation(CStr.CStrDcSys.BatteryImpedanceTestRequested, CStr.CStrGeneric.Battery, CStr.CStrGeneric.StateOfHealth, SomeEnum.SeverityType.None));
                return SetValueCode.CommandExecuted;
            }
            return SetValueCode.CommandCanceled;
        }
        public SetValueCode ForceBattImpedanceTest(string val)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            // Same flow as StartBattImpedanceTest, and it logs the same requested event, so a
            // forced request cannot be told apart from a started one by the event alone.
            if (CmdForceBattImpedanceTest())
            {
                MyDcSystem.AddEvent(ElementEvent.NewInformation(CStr.CStrDcSys.BatteryImpedanceTestRequested, CStr.CStrGeneric.Battery, CStr.CStrGeneric.StateOfHealth, SomeEnum.SeverityType.None));
                return SetValueCode.CommandExecuted;
            }
            return SetValueCode.CommandCanceled;
        }
        /// <summary>
        /// Handler of control 201. "1" opens the gate and reloads its counter from the timeout
        /// setting; "0" closes it. Both return Ok, not CommandExecuted, and this handler itself is
        /// not gated, so it can always reopen the gate.
        /// </summary>
        private SetValueCode FctApplicationIsOk(string value)
        {
            switch (value)
            {
                case "1":
                    ApplicationOk = true;
                    return SetValueCode.Ok;
                case "0":
                    ApplicationOk = false;
                    return SetValueCode.Ok;
                default:
                    return SetValueCode.InvalidData;
            }
        }
        /// <summary>
        /// Handler of control 202. Only "1" is accepted and it closes the gate; after that, every
        /// gated handler returns CommandCanceled until control 201 is sent with "1".
        /// </summary>
        private SetValueCode FctApplicationIsNotOk(string value)
        {
            switch (value)
            {
                case "1":
                    ApplicationOk = false;
                    return SetValueCode.Ok;
                default:
                    return SetValueCode.InvalidData;
            }
        }
        /// <summary>
        /// Gated setter for the rescue-branch flag. Only "1" is accepted and it only sets the flag;
        /// clearing it goes through FctRescueBranchDisconnectionNotAllowed.
        /// </summary>
        private SetValueCode FctRescueBranchDisconnectionAllowed(string value)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            switch (value)
            {
                case "1":
                    _rescueBranchDisconnectionAllowed = true;
                    return SetValueCode.Ok;
                default:
                    return SetValueCode.InvalidData;
            }
        }

        /// <summary>
        /// Mirror of the previous handler: "1" clears the rescue-branch flag, and a closed gate
        /// cancels the request.
        /// </summary>
        private SetValueCode FctRescueBranchDisconnectionNotAllowed(string value)
        {
            if (!ApplicationOk)
            {
                return SetValueCode.CommandCanceled;
            }
            switch (value)
            {
                case "1":
                    _rescueBranchDisconnectionAllowed = false;
                    return SetValueCode.Ok;
                default:
                    return SetValueCode.InvalidData;
            }
        }

        /// <summary>
        /// Not gated by ApplicationOk. "1" writes 1 to the Modbus reset counter object of the MCU
        /// master node.
        /// </summary>
        private SetValueCode FctStopMcuModbusMonitor(string value)
        {
            switch (value)
            {
                case "1":
                    // Both the master node and its object dictionary must exist; when either is
                    // null the request returns InvalidData instead of failing on a null reference.
                    if (MyNodeMcuMaster != null && MyNodeMcuMaster.CalnoraOd != null)
                    {
                        MyNodeMcuMaster.CalnoraOd.OdCalnoraModbusResetCounter.Write(1u);
                        return SetValueCode.Ok;
                    }
                    return SetValueCode.InvalidData;
                default:
                    return SetValueCode.InvalidData;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers every control of this proxy. The first argument of each ElementControl call is
        /// the control number, and the numbers are grouped by range: battery and LVD controls below
        /// 51, configuration at 51 and 55, the counter at 61, relays at 111 to 114, and
        /// model-specific controls from 200. All battery controls need McuManageBattery.
        /// </summary>
        public override void InitTableControl()
        {
            if (_proxyOptions.McuManageBattery)
            {
                // The delegate calls BackToBaseMode and reports CommandExecuted without checking
                // any result; the same pattern holds for the other inline delegates in this
                // method.
                EcoBackToFloat = BindedEqu.ElementControl(1U, ZalmeMex.CStr.CStrGeneric.BackToFloat, ZalmeMex.CStr.CStrGeneric.Battery, ZalmeMex.CStr.CStrGeneric.Float, delegate(string @string)
                {
                    this.MyDcSystem.BackToBaseMode();
                    return SetValueCode.CommandExecuted;
                }, "The dc system must go back in floating mode.", null);
                EcoStartBattTest = BindedEqu.ElementControl(2U, ZalmeMex.CStr.CStrGeneric.StartBatteryTest, ZalmeMex.CStr.CStrGeneric.Battery, ZalmeMex.CStr.CStrGeneric.Test, new ElementControl.ControlFunction(StartBatTest), "The dc system must start a battery test.", null);
                // RequLic makes the control depend on the battery license, as for the other test
                // and boost controls below.
                EcoStartBattTest.RequLic = ZalmeMex.Features.License.LicInfo.Battery;
                // With two strings, the control gets a default argument of "String 1" and a list
                // of choices, so StartBatTest receives a string name instead of "1".
                if (_proxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
                {
                    EcoStartBattTest.MyGetArgument = InternalStr.New("String 1");
                    EcoStartBattTest.MyGetArrayOfAvailableArguments = BatteryTestOptions;
                }
                EcoForceBattTest = BindedEqu.ElementControl(3U, ZalmeMex.CStr.CStrDcSys.ForceBatteryTest, ZalmeMex.CStr.CStrGeneric.Battery, ZalmeMex.CStr.CStrGeneric.Test, new ElementControl.ControlFunction(ForceBattTest), "The dc system must force a battery test.", null);
                EcoForceBattTest.RequLic = ZalmeMex.Features.License.LicInfo.Battery;
                if (_proxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
                {
                    EcoForceBattTest.MyGetArgument = InternalStr.New("String 1");
                    EcoForceBattTest.MyGetArrayOfAvailableArguments = BatteryTestOptions;
                }
                // The boost control exists only when the MCU can manage boost, so
                // EcoStartBoostMode stays unset otherwise.
                if (_proxyOptions.McuCanManageBoost)
                {
                    EcoStartBoostMode = BindedEqu.ElementControl(4U, ZalmeMex.CStr.CStrDcSys.StartBoostMode, ZalmeMex.CStr.CStrGeneric.Battery, ZalmeMex.CStr.CStrGeneric.Boost, delegate(string @string)
                    {
                        this.MyDcSystem.StartBoostMode();
                        return SetValueCode.CommandExecuted;
                    }, "The dc system must go in boost mode.", null);
                    EcoStartBoostMode.RequLic = ZalmeMex.Features.License.LicInfo.Battery;
                }
                // Controls 11 and 12 are kept in fields, unlike control 21 below, whose return
                // value is discarded.
                this._ecoOpenTheLvd = BindedEqu.ElementControl(11U, ZalmeMex.CStr.CStrGeneric.Open, ZalmeMex.CStr.CStrGeneric.LowVoltageDisconnect, null, delegate(string @string)
                {
                    this.MyBattery.OpenLvd();
                    return SetValueCode.CommandExecuted;
                }, "Try to open the LVD. It could not work if the LVD is electronic, and the request will be canceled after 15 sec.", null);
                this._ecoCloseTheLvd = BindedEqu.ElementControl(12U, ZalmeMex.CStr.CStrGeneric.Close, ZalmeMex.CStr.CStrGeneric.LowVoltageDisconnect, null, delegate(string @string)
                {
                    this.MyBattery.CloseLvd();
                    return SetValueCode.CommandExecuted;
                }, "The LVD must be closed", null);
                BindedEqu.ElementControl(21U, ZalmeMex.CStr.CStrDcSys.CorrectBatteryCurrentOffset, ZalmeMex.CStr.CStrGeneric.Battery, ZalmeMex.CStr.CStrGeneric.CalibrationOffset, delegate(string @string)
                {
                    this.MyDcSystem.CorrectBatteryCurrentOffset();
                    return SetValueCode.CommandExecuted;
                }, "", null);
                // Current-integration reset is offered only on the Adio12Mcu model; the null check
                // comes first, so a proxy with no known model skips it.
                if (McuModel != null && McuModel.IsIn(new CompatibleProduct[] { ZalmeMex.Products.CompatibleProducts.Adio12Mcu }))
                {
                    BindedEqu.ElementControl(31u, ZalmeMex.CStr.CStrDcSys.ResetBatteryCurrentIntegration, ZalmeMex.CStr.CStrGeneric.Battery, null, delegate(string @string)
				{
                    this.MyBattery.ResetCurrentIntegration();
                    return SetValueCode.CommandExecuted;
                }, "Reset the integration of the battery current.", null);
                }
                // Clears the stored result of the last battery test through MyDcSystem; it is
                // gated only by the battery license.
                this._ecoResetLastBatTestState = BindedEqu.ElementControl(41U, ZalmeMex.CStr.CStrDcSys.ResetLastBatteryTestState, ZalmeMex.CStr.CStrGeneric.Battery, ZalmeMex.CStr.CStrGeneric.Test, delegate(string @string)
                {
                    this.MyDcSystem.ResetLastBatteryTestState();
                    return SetValueCode.CommandExecuted;
                }, "Reset the state of the last battery test. If an alarm 'Battery Last Test Failed' is set, the alarm will be cleared.", (ZalmeMex.Entry.EntBase)null);
                this._ecoResetLastBatTestState.RequLic = ZalmeMex.Features.License.LicInfo.Battery;
                // Controls 47 to 50 are added only for two strings; each label is built from a
                // format string with the string number 1 or 2, and each handler is fixed to one
                // string.
                if (_proxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
                {
                    EcoStartBattTest1 = BindedEqu.ElementControl(47U, StrPtrWithParams.New(CStr.CStrDcSys.StartBatteryStringXTest, 1), CStr.CStrGeneric.Battery, null, new ElementControl.ControlFunction(StartBattTest1), "The dc system must start a battery test.", null);
                    EcoStartBattTest1.RequLic = ZalmeMex.Features.License.LicInfo.Battery;
                    EcoStartBattTest2 = BindedEqu.ElementControl(48U, StrPtrWithParams.New(CStr.CStrDcSys.StartBatteryStringXTest, 2), CStr.CStrGeneric.Battery, null, new ElementControl.ControlFunction(StartBattTest2), "The dc system must start a battery test.", null);
                    EcoStartBattTest2.RequLic = ZalmeMex.Features.License.LicInfo.Battery;
                    EcoForceBattTest1 = BindedEqu.ElementControl(49U, StrPtrWithParams.New(CStr.CStrDcSys.ForceBatteryStringXTest, 1), CStr.CStrGeneric.Battery, null, new ElementControl.ControlFunction(ForceBatTest1), "The dc system must start a battery test.", null);
                    EcoForceBattTest1.RequLic = ZalmeMex.Features.License.LicInfo.Battery;
                    EcoForceBattTest2 = BindedEqu.ElementControl(50U, StrPtrWithParams.New(CStr.CStrDcSys.ForceBatteryStringXTest, 2), CStr.CStrGeneric.Battery, null, new ElementControl.ControlFunction(ForceBatTest2), "The dc system must start a battery test.", null);
                    EcoForceBattTest2.RequLic = ZalmeMex.Features.License.LicInfo.Battery;
                }
            }
            // Registered whether or not the MCU manages the battery, so saving configuration is
            // always offered.
            this._ecoSaveConfigurationInMCU = BindedEqu.ElementControl(51u, CStr.CStrDcSys.SaveConfigurationInMCU, CStr.CStrSite.Save, null, (string @string) =>
            {
                MyDcSystem.SaveConfiguration();
                return SetValueCode.CommandExecuted;
            }, "Save configuration parameters in the MCU micro-controller. If Compas is not present, the system will be correctly managed.", null);
            // The entry passed last exposes DefaultConfigurationId as the value shown with control
            // 55; the action itself takes no argument.
            BindedEqu.ElementControl(55U, CStr.CStrDcSys.SetMCUSpecificConfigurationId, CStr.CStrGeneric.Advanced, CStr.CStrGeneric.Factory, delegate(string @string)
            {
                this.MyDcSystem.SetMCUSpecificConfigurationId();
                return SetValueCode.CommandExecuted;
            }, "This control allows to reconfigure the MCU to support specific hardware configuration, with embedded distribution for example", new EntUintDelegate(new EntUintDelegate.ReadUintDelegate(delegate()
            {
                return (uint)this._proxyOptions.DefaultConfigurationId;
            })));
            // Counter control 61 exists only when the MCU has a fourth counter input; its label
            // uses input number 4, while the set and read paths use DC input index 0.
            if (_proxyOptions.McuHasCounter4)
            {
                this._ecoSetCounterValue = BindedEqu.ElementControl(61u, StrPtrWithParams.New(CStr.CStrDcSys.SetDigitalInputXCounterValue, 4), CStr.CStrGeneric.DigitalInput, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 4), delegate(string @string)
                {
                    this.MyDcSystem.SetCounterValue(0, EntUInt.New(ZalmeMex.Elements.Attrib.EditableElementInAdvancedMode, 0U, "Set Value").Read());
                    return SetValueCode.CommandExecuted;
                }, "Set Counter Value", new EntUintDelegate(new EntUintDelegate.ReadUintDelegate(delegate()
                {
                    // The read delegate returns the counter of DC input 0 when
                    // IsCounterModeEnabled is not null, and 0 otherwise.
                    DcInput dcInput = this.MyDcSystem.GetDcInput(0);
                    if (dcInput.IsCounterModeEnabled != null)
                    {
                        return dcInput.Counter;
                    }
                    return 0u;
                })));
            }
            // Relay controls 111 to 114 map relay numbers 1 to 4 onto DryRelays indexes 0 to 3.
            // They reach the relays through the EqMgr singleton instead of this proxy, return Ok
            // rather than CommandExecuted, and share Ent5 as their entry.
            this._ecoGeneratePulseForXSecondsOnDryAlarm1 = BindedEqu.ElementControl(111u, CStr.CStrGeneric.InvertStateForXSeconds, CStr.CStrGeneric.Relay, CStr.CStrSensAct.Relay1, (ZalmeMex.Elements.ElementControl.ControlFunction)((string @string) =>
            {
                EqMgr.Instance.MyDcSystemRect.DryRelays[0].Write(false);
                return SetValueCode.Ok;
            }), "Generate Pulse on relay 1", Ent5);
            this._ecoGeneratePulseForXSecondsOnDryAlarm2 = BindedEqu.ElementControl(112u, CStr.CStrGeneric.InvertStateForXSeconds, CStr.CStrGeneric.Relay, CStr.CStrSensAct.Relay2, (ZalmeMex.Elements.ElementControl.ControlFunction)((string @string) =>
            {
                EqMgr.Instance.MyDcSystemRect.DryRelays[1].Write(false);
                return SetValueCode.Ok;
            }), "Generate Pulse on relay 2", Ent5);
            this._ecoGeneratePulseForXSecondsOnDryAlarm3 = BindedEqu.ElementControl(113u, CStr.CStrGeneric.InvertStateForXSeconds, CStr.CStrGeneric.Relay, CStr.CStrSensAct.Relay3, (ZalmeMex.Elements.ElementControl.ControlFunction)((string @string) =>
            {
                EqMgr.Instance.MyDcSystemRect.DryRelays[2].Write(false);
                return SetValueCode.Ok;
            }), "Generate Pulse on relay 3", Ent5);
            this._ecoGeneratePulseForXSecondsOnDryAlarm4 = BindedEqu.ElementControl(114u, CStr.CStrGeneric.InvertStateForXSeconds, CStr.CStrGeneric.Relay, CStr.CStrSensAct.Relay4, (ZalmeMex.Elements.ElementControl.ControlFunction)((string @string) =>
            {
                EqMgr.Instance.MyDcSystemRect.DryRelays[3].Write(false);
                return SetValueCode.Ok;
            }), "Generate Pulse on relay 4", Ent5);

            // Model-specific controls: Adio12Mcu gets multi-string control 200, and Mcu300Vdc gets
            // the application controls 201 to 205. Here the model is compared with ==, while the
            // check above uses IsIn.
            if (this.McuModel == CompatibleProducts.Adio12Mcu)
            {
                ElementControl elementControl = BindedEqu.ElementControl(200U, CStr.CStrDcSys.EnableMultiStringManagement, CStr.CStrGeneric.Battery, null, (ZalmeMex.Elements.ElementControl.ControlFunction)((string @string) =>
                {
                    // Passes 1 to EnableMultiStringManagement; the Read delegate supplies the
                    // boolean value shown with the control.
                    this.MyDcSystem.EnableMultiStringManagement(1);
                    return SetValueCode.CommandExecuted;
                }), "This control allows to reconfigure the MCU to support specific hardware configuration, with embedded distribution for example", new ZalmeMex.Entry.EntBoolDelegate(new ZalmeMex.Entry.EntBoolDelegate.ReadBooleanDelegate(Read)));
                elementControl.RequLic = ZalmeMex.Features.License.LicInfo.Battery;
            }
            else if (McuModel == CompatibleProducts.Mcu300Vdc)
            {
                // Controls 201 and 202 drive the ApplicationOk gate that the battery-test and
                // rescue-branch handlers check first.
                BindedEqu.ElementControl(201U, CStr.CStrGeneric.StateOk, CStr.CStrGeneric.Specific, CStr.CStrGeneric.Application, new ZalmeMex.Elements.ElementControl.ControlFunction(FctApplicationIsOk), "Used by the application as heartbeat", null);
                BindedEqu.ElementControl(202U, CStr.CStrGeneric.StateNotOk, CStr.CStrGeneric.Specific, CStr.CStrGeneric.Application, new ZalmeMex.Elements.ElementControl.ControlFunction(FctApplicationIsNotOk), "Used by the application to disable any control command on the dc system", null);
                BindedEqu.ElementControl(203U, CStr.CStrGeneric.DisconnectionAllowed, CStr.CStrGeneric.Specific, CStr.CStrGeneric.RescueBranch, new ZalmeMex.Elements.ElementControl.ControlFunction(FctRescueBranchDisconnectionAllowed), "Used to allow Rescue Branch Disconnection", null);
                BindedEqu.ElementControl(204U, CStr.CStrGeneric.DisconnectionNotAllowed, CStr.CStrGeneric.Specific, CStr.CStrGeneric.RescueBranch, new ZalmeMex.Elements.ElementControl.ControlFunction(FctRescueBranchDisconnectionNotAllowed), "Used to allow Rescue Branch Disconnection", null);

                // The label is an internal string rather than a shared CStr entry.
                BindedEqu.ElementControl(205U, InternalStr.New("Stop MCU Modbus Monitor"), CStr.CStrGeneric.Specific, CStr.CStrGeneric.Application, new ZalmeMex.Elements.ElementControl.ControlFunction(FctStopMcuModbusMonitor), "Used to allow Rescue Branch Disconnection", null);
            }
            // Standard equipment controls are added last, after all proxy-specific numbers are
            // registered.
            MyDcSystem.AddStandardEquipmentControl();
        }

        #endregion

        #region Privates Methods
        /// <summary>
        /// Gate that the command handlers check first. A timeout setting of -1 turns the gate off:
        /// the getter always returns true and the setter pins the counter to 1. Otherwise the gate
        /// is open while the counter is nonzero.
        /// </summary>
        bool ApplicationOk
        {
            get
            {
                if (_applicationCounterTimeout.Value == -1)
                    return true;
                return _counterApplicationOk != 0;
            }
            set
            {
                if (_applicationCounterTimeout.Value == -1)
                {
                    _counterApplicationOk = 1;
                    return;
                }
                // Opening loads the counter from the timeout, with 0 mapped to 1 so that a zero
                // timeout still opens the gate. For example, a timeout of 30 sets the counter to
                // 30, a timeout of 0 sets it to 1, and false sets it to 0.
                if (value)
                {
                    if (_applicationCounterTimeout.Value == 0)
                        _counterApplicationOk = 1;
                    else
                        _counterApplicationOk = (uint)_applicationCounterTimeout.Value;
                    return;
                }
                _counterApplicationOk = 0;
            }
        }

        /// <summary>
        /// True when low bus voltage alarms must be muted because of a battery test. The setting is
        /// in minutes, and a value within 0.001 of zero turns muting off completely.
        /// </summary>
        bool ConditionToDisableBusLowVoltageAlarms
        {
            get
            {
                float valueInMin = DcSysConfiguration.MyConfigTestBat.DisableAlarmLowVoltageDuringTestAndForMinutesAfter.Value;
                if (Math.Abs(valueInMin) < 0.001f)
                {
                    return false;
                }
                // During the test itself the alarms are always muted, whatever time has passed.
                if (MyDcMode.Value == EDcOperatingMode.Test)
                {
                    return true;
                }
                // After a test, muting lasts while the time since the mode change is below the
                // setting times 60. For example, a setting of 10 gives 600 seconds: at 450 seconds
                // the alarm is muted, and at 700 seconds it is not.
                return (MyPreviousDcMode.Value == EDcOperatingMode.Test && (TimeSinceLastModeChangeInSeconds < valueInMin * 60));
            }
        }

        /// <summary>
        /// Extra-low bus alarm. Muting during a test takes priority; with an MCU the state is read
        /// from index 1 of _alarmVector, otherwise the standard check decides.
        /// </summary>
        bool CustAlarmDcBusExtraLow()
        {
            if (ConditionToDisableBusLowVoltageAlarms)
            {
                return false;
            }
            if (_proxyOptions.ModeWithMcu)
            {
                return AlarmVector(1, _alarmVector);
            }
            return StdAlarmDcBusExtraLow();
        }
        /// <summary>
        /// Same as the extra-low alarm, but with index 2 of the alarm vector.
        /// </summary>
        bool CustAlarmDcBusLow()
        {
            if (ConditionToDisableBusLowVoltageAlarms)
            {
                return false;
            }
            if (_proxyOptions.ModeWithMcu)
            {
                return AlarmVector(2, _alarmVector);
            }
            return StdAlarmDcBusLow();
        }
        /// <summary>
        /// The high and extra-high alarms are never muted by a battery test; they use indexes 3 and
        /// 4 with an MCU.
        /// </summary>
        bool CustAlarmDcBusHigh()
        {
            if (_proxyOptions.ModeWithMcu)
            {
                return AlarmVector(3, _alarmVector);
            }
            return StdAlarmDcBusHigh();
        }
        bool CustAlarmDcBusExtraHigh()
        {
            if (_proxyOptions.ModeWithMcu)
            {
                return AlarmVector(4, _alarmVector);
            }
            return StdAlarmDcBusExtraHigh();
        }
        /// <summary>
        /// LVD open alarm. On the Mcu1848M6 and Mcu1X6 models only MustOpenLvd counts; other models
        /// also raise it from index 17 of the alarm vector.
        /// </summary>
        bool LvdOpenAlarm()
        {
            try
            {
                if (McuModel == CompatibleProducts.Mcu1848M6 || McuModel == CompatibleProducts.Mcu1X6)
                {
                    return this.MyBattery.MustOpenLvd;
                }
                return AlarmVector(17, this._alarmVector) || this.MyBattery.MustOpenLvd;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as no alarm, so a failure while reading the
                // state never raises the LVD alarm.
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                return false;
            }
        }

        #endregion
    }
}
