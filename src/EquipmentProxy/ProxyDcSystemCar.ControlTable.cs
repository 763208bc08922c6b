/*
 * Builds the table of remote controls that a DC system car proxy exposes, and provides the
 * heartbeat flag and DC bus voltage alarm checks those controls and alarms rely on.
 * InitTableControl creates EC objects, each with an integer code, label strings, a set callback, a
 * description and sometimes a getter and a license option. Which controls exist depends on
 * ProxyOptions flags and on McuModel. ApplyPredefinedBatteryConfiguration only acts while
 * ApplicationOk reads true. The four bus checks either read the MCU alarm vector or compare the
 * output voltage against configured thresholds with hysteresis.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.Strings;
using CS = ZalmeMex.Strings.CStr;
using EC = ZalmeMex.Elements.ElementControl;
using ES = ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.EquipmentProxy
{
	public partial class ProxyDcSystemCar:ProxyDcSystem
	{
		#region PublicThread


	    /// <summary>
	    /// Runs in three stages: the block under McuManageBattery, then two blocks keyed on the
	    /// exact McuModel that run whatever McuManageBattery is, and finally the standard equipment
	    /// controls. Codes passed to EC are unique across all branches (1–4, 11–12, 21, 31, 41,
	    /// 47–51, 55, 61, 111–114, 200–204).
	    /// </summary>
	    [MethodImpl(MethodImplOptions.NoInlining)]
		public override void InitTableControl()
		{
            // Without MCU battery management the remote commands in this block are not created.
            if (ProxyOptions.McuManageBattery)
            
            {
                /// backtofloat
                ECO_BackToFloat = new EC(BindedEqu, 1, CS.DcSyst.BackToFloat,
                                        CS.Gen.System, null, SetBackToFloat, 
                                        "The dc system must go back in floating mode.", false, null) {AccessibleFromModbus = true};
                /// StartBattTest
                ECO_StartBattTest = new EC(BindedEqu, 2, CS.DcSyst.StartBatteryTest,
                                          CS.Gen.System, null, StartBatTest,
                                          "The dc system must start a battery test.", false, null, LicInfo.Battery)
                                        {AccessibleFromModbus = true};

                // With two battery strings, the plain start-test control becomes a Custom control
                // that takes an argument. GetStringName1 supplies the argument and
                // BatteryTestOptions lists the allowed values.
                if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt )
                {
		            ECO_StartBattTest.MyEcType = ES.ECType.Custom;
		            ECO_StartBattTest.Arguments = true;
		            ECO_StartBattTest.MyGetArgument = GetStringName1;
                    ECO_StartBattTest.MyGetArrayOfAvailableArguments = BatteryTestOptions;
                }
                /// ForceBattTest
		        ECO_ForceBattTest = new EC(BindedEqu, 3, CS.DcSyst.ForceBatteryTest,
		                                  CS.Gen.System, null, ForceBattTest,
		                                  "The dc system must force a battery test.", false, null, LicInfo.Battery)
		                                {AccessibleFromModbus = true};
    
                // Same conversion for the force-test control, but its argument comes from
                // GetStringName2.
                if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
                {
                    ECO_ForceBattTest.MyEcType = ES.ECType.Custom;
                    ECO_ForceBattTest.Arguments = true;
                    ECO_ForceBattTest.MyGetArgument = GetStringName2;
                    ECO_ForceBattTest.MyGetArrayOfAvailableArguments = BatteryTestOptions;
                }
                /// StartBoost
                if (ProxyOptions.McuCanManageBoost)
                    ECO_StartBoostMode = new EC(BindedEqu, 4, CS.DcSyst.StartBoostMode,
                                              CS.Gen.System, null, SetStartBoost,
                                              "The dc system must go in boost mode.", false, null, LicInfo.Battery)
                                            {AccessibleFromModbus = true};

                
                /// OpenTheLVD
                ECO_OpenTheLVD = new EC(BindedEqu, 11, CS.DcSyst.OpenTheLVD, CS.DcSyst.LVD, null,
                                       SetOpenLvd,
                                       "Try to open the LVD. It could not work if the LVD is electronic, and the request will be canceled after 15 sec.",
                                       false, null) {AccessibleFromModbus = true};
                
                /// CloseTheLVD
                ECO_CloseTheLVD = new EC(BindedEqu, 12, CS.DcSyst.CloseTheLVD, CS.DcSyst.LVD,
                                        null, SetRearmLvd, "The LVD must be closed", false, null)
                                      {AccessibleFromModbus = true};
                
                /// CorrectBatteryCurrentOffset
                EC Ec;
                // This result lives only in the local Ec, which later assignments overwrite. This
                // method keeps no field for this control or for codes 31, 55 and 200–204.
                Ec = new EC(BindedEqu, 21, CS.DcSyst.CorrectBatteryCurrentOffset, CS.DcSyst.Battery, null, SetCorrectIbatOffset, "", false, null);
                Ec.AccessibleFromModbus = true;
                // The null check must come first because IsIn is called on McuModel. Only models
                // that IsIn reports as Adio12Mcu get the battery current integration reset (code
                // 31).
                if (McuModel != null && McuModel.IsIn(PellaNors.Adio12Mcu))
                {
                    /// ResetCrg_BatteryCurrentIntegration
                    Ec = new EC(BindedEqu, 31, CS.DcSyst.ResetBatteryCurrentIntegration, CS.DcSyst.Battery, null, SetResetBatCurrentIntegration, "Reset the integration of the battery current.", false, null);
                    Ec.AccessibleFromModbus = true;
                }
                /// ResetLastBatTestState
                ECO_ResetLastBatTestState = new EC(BindedEqu, 41,CS.DcSyst.ResetLastBatteryTestState,
                    CS.DcSyst.Battery, null, SetResetLastBatTestState, "Reset the state of the last battery test. If an alarm 'Battery Last Test Failed' is set, the alarm will be cleared.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };

                // Per-string start and force controls (codes 47–50) exist only with the two-string
                // option. Their labels come from StrPtrWithParams.New, which fills the string
                // index 1 or 2 into a shared text.
                if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
                {
                    ECO_StartBattTest1 = new EC(BindedEqu, 47, StrPtrWithParams.New(CS.DcSyst.StartBatteryStringXTest, 1), CS.DcSyst.Battery, null, StartBattTest1, "The dc system must start a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };
                    ECO_StartBattTest2 = new EC(BindedEqu, 48, StrPtrWithParams.New(CS.DcSyst.StartBatteryStringXTest, 2), CS.DcSyst.Battery, null, StartBattTest2, "The dc system must start a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };
                    ECO_ForceBattTest1 = new EC(BindedEqu, 49, StrPtrWithParams.New(CS.DcSyst.ForceBatteryStringXTest, 1), CS.DcSyst.Battery, null, ForceBatTest1, "The dc system must start a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };
                    ECO_ForceBattTest2 = new EC(BindedEqu, 50, StrPtrWithParams.New(CS.DcSyst.ForceBatteryStringXTest, 2), CS.DcSyst.Battery, null, ForceBatTest2, "The dc system must start a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };
                }
                // The save-configuration control is always present when McuManageBattery is on and
                // is grouped under CS._site.Save.
                ECO_SaveConfigurationInMCU = new EC(BindedEqu, 51, CS.DcSyst.SaveConfigurationInMCU, CS._site.Save, null, SetSaveConfig, "Save configuration parameters in the MCU microcontroller. If comp@s is not present, the system will be correctly managed.", false, null) { AccessibleFromModbus = true };
                
                /// SetMCUSpecificConfigurationId Control
                Ec = new EC(BindedEqu, 55, CS.DcSyst.SetMCUSpecificConfigurationId, CS.Gen.Advanced, CS.DcSyst.Factory, SetSoftSpecificId, "This control allows to reconfigure the MCU to support specific hardware configuration, with embedded distribution for example", true, GetSoftSpecificId );
                Ec.AccessibleFromModbus = false;
                // The counter control for digital input 4 is only built when the MCU reports that
                // counter. Otherwise ECO_SetCounterValue is left unassigned here.
                if (ProxyOptions.McuHasCounter4)
                    ECO_SetCounterValue = new EC(BindedEqu, 61, StrPtrWithParams.New(CS.DcSyst.SetDigitalInputXCounterValue, 4), CS.Sensact.DigitalInputs, CS.Sensact.DigitalInput4, SetCounterDig4, "Set Counter Value", true, GetCounterDig4 ) { AccessibleFromModbus = false };

							
				// Relays 1 to 4 each get a pulse control (codes 111–114) whose label is built from
				// the relay index. Each relay has its own setter and getter pair, and none of them
				// is reachable from Modbus.
				ECO_GeneratePulseForXSecondsOnDryAlarm1 = new EC ( BindedEqu , 111
													, StrPtrWithParams.New( CS.Sensact.InvertRelayYStateForXSeconds , 1 )
													, CS.Sensact.Relays
													, CS.Sensact.Relay1
													, SetCounterPulse1
													, "Generate Pulse on relay 1"
													, true 
													, GetCounterPulse1 ) { AccessibleFromModbus = false } ;

				ECO_GeneratePulseForXSecondsOnDryAlarm2 = new EC ( BindedEqu , 112
													, StrPtrWithParams.New( CS.Sensact.InvertRelayYStateForXSeconds , 2 )
													, CS.Sensact.Relays
													, CS.Sensact.Relay2
													, SetEsa13PulseCounterRelay2
													, "Generate Pulse on relay 2"
													, true 
													, GetEsa13PulseCounterRelay2Default ) { AccessibleFromModbus = false } ;
	
				ECO_GeneratePulseForXSecondsOnDryAlarm3 = new EC ( BindedEqu , 113
													, StrPtrWithParams.New( CS.Sensact.InvertRelayYStateForXSeconds , 3 )
													, CS.Sensact.Relays
													, CS.Sensact.Relay3
													, SetEsa14PulseCounterRelay3
													, "Generate Pulse on relay 3"
													, true 
													, GetEsa14PulseCounterRelay3Default ) { AccessibleFromModbus = false } ;

				ECO_GeneratePulseForXSecondsOnDryAlarm4 = new EC ( BindedEqu , 114
													, StrPtrWithParams.New( CS.Sensact.InvertRelayYStateForXSeconds , 4 )
													, CS.Sensact.Relays
													, CS.Sensact.Relay4
													, SetEsa15PulseCounterRelay4
													, "Generate Pulse on relay 4"
													, true 
													, GetEsa15PulseCounterRelay4Default ) { AccessibleFromModbus = false } ;

            }

			// This uses == rather than IsIn, so it matches only when McuModel equals Adio12Mcu
			// exactly. It runs regardless of McuManageBattery.
			if ( McuModel == PellaNors.Adio12Mcu )
            {
                EC Ec;
                Ec = new EC(BindedEqu, 200, CS.DcSyst.EnableMultiStringManagement, CS.DcSyst.Battery, null, SetEsa16OptionMultiplesStrings, "This control allows to reconfigure the MCU to support specific hardware configuration, with embedded distribution for example", true, GetEsa16OptionMultiplesStrings, LicInfo.Battery) { AccessibleFromModbus = false };
            }
			// MCU300Vdc gets application-state and rescue-branch controls (codes 201–204). All
			// four are Modbus-accessible and take no getter.
			if ( McuModel == PellaNors.MCU300Vdc )
            {
                EC Ec;
                Ec = new EC(BindedEqu, 201, CS.Specific.ApplicationOk, CS.Specific.Specificc, CS.Specific.ApplicationState, FctApplicationIsOk, "Used by the application as heartbeat", false, null) { AccessibleFromModbus = true };
                Ec = new EC(BindedEqu, 202, CS.Specific.ApplicationNotOk, CS.Specific.Specificc, CS.Specific.ApplicationState, FctApplicationIsNotOk, "Used by the application to disable any control command on the dc system", false, null) { AccessibleFromModbus = true };
                Ec = new EC(BindedEqu, 203, CS.Specific.RescueBranchDisconnectionAllowed, CS.Specific.Specificc, CS.Specific.RescueBranchDisconnection, FctRescueBranchDisconnectionAllowed, "Used to allow Rescue Branch Disconnection", false, null) { AccessibleFromModbus = true };
                Ec = new EC(BindedEqu, 204, CS.Specific.RescueBranchDisconnectionNotAllowed, CS.Specific.Specificc, CS.Specific.RescueBranchDisconnection, FctRescueBranchDisconnectionNotAllowed, "Used to allow Rescue Branch Disconnection", false, null) { AccessibleFromModbus = true };
            }
			
			// Standard controls are added last, after all model-specific ones.
			MyDcSystem.AddStandardEquipmentControl();

		}
	    /// <summary>
	    /// The result is CommandCanceled when ApplicationOk is false or there is no LVD node. It is
	    /// BadArgument when the value is rejected or anything throws. CommandExecuted is returned
	    /// only when both the configuration store and the LVD node accept the change.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.NoInlining)]
		private ES.SetValueCode ApplyPredefinedBatteryConfiguration(string value)
		{
		    if (!ApplicationOk) return ES.SetValueCode.CommandCanceled;

		    try
		    {
		        //asking nodelvm and receiving a response
		        if (MyNodeLvd == null) return ES.SetValueCode.CommandCanceled;
		        // The string is validated and stored first. Only an OK return lets the derived
		        // code reach the node.
		        if (TheBatteryPredefinedConfigurations.ApplyNewConfig(value) == BatteryPredefinedConfigurations.ReturnCode.OK)
		        {

		            // The code sent to the node is read back from the store after ApplyNewConfig
		            // succeeded, not parsed from the value.
		            int lbncode = TheBatteryPredefinedConfigurations.NewCompasRequestedConfig;
		            if (MyNodeLvd.ApplyNewBatConfig(lbncode))
		            {
		                return ES.SetValueCode.CommandExecuted;
		            }
		            return ES.SetValueCode.CommandCanceled;
		        }
		        return ES.SetValueCode.BadArgument;
		    }
		    catch
		    {
		        // Any exception, including one from the node call, is reported as BadArgument
		        // rather than propagated.
		        return ES.SetValueCode.BadArgument;
		    }
		}
		/// <summary>
		/// A heartbeat flag backed by _counterApplicationOk and governed by
		/// _applicationCounterTimeout. A timeout of -1 disables it, so the getter always returns
		/// true and the setter only forces the counter to 1. Otherwise, setting true loads the
		/// counter with the timeout and setting false zeroes it. The getter is true while the
		/// counter is nonzero.
		/// </summary>
		public bool ApplicationOk
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_applicationCounterTimeout.Value == -1)
                {
                    _counterApplicationOk = 1; //always ok
                    return;
                }
                if (value)
                {
                    // A timeout of 0 still loads 1, so setting true reads back as ok. For example,
                    // a timeout of 30 loads 30, and a timeout of 0 loads 1.
                    if (_applicationCounterTimeout.Value == 0) _counterApplicationOk = 1;
                    else _counterApplicationOk = (uint)_applicationCounterTimeout.Value;
                }
                else _counterApplicationOk = 0;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_applicationCounterTimeout.Value == -1)
                {
                    return true;
                }
                return _counterApplicationOk != 0;
            }
        }

		#endregion


        #region functions
        /// <summary>
        /// In MCU mode the result is entry 1 of _alarmVector as read by AlarmVector. Otherwise it
        /// compares the output voltage with ExtraLow and adds ExtraLowHyst while the alarm is
        /// already on. For example, with ExtraLow 44 and hysteresis 1, the alarm turns on below 44
        /// and stays on until the voltage reaches 45.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DcBusExtraLow()
        {
            if (ProxyOptions.ModeWithMcu)
            {
                return AlarmVector(1, _alarmVector);
            }
	        float x = _sysModel.MyConfigVbus.ExtraLow;
	        // Raising the threshold while the alarm is on stops it from toggling around a single
	        // value.
	        if (Ea01DcBusExtraLow.IsOn) x += _sysModel.MyConfigVbus.ExtraLowHyst; 
            return TheOutput.Voltage < x;
        }

        /// <summary>
        /// Same pattern as DcBusExtraLow, using entry 2 and the Low threshold. With Low 46 and
        /// LowHyst 1, a voltage of 46.5 returns true only while Ea02DcBusLow is already on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DcBusLow()
        {
            if (ProxyOptions.ModeWithMcu)
            {
                return AlarmVector(2, _alarmVector);
            }
	        float x = _sysModel.MyConfigVbus.Low;
	        if (Ea02DcBusLow.IsOn) x += _sysModel.MyConfigVbus.LowHyst; 
            return TheOutput.Voltage < x;
        }

        /// <summary>
        /// Uses entry 3 in MCU mode. For over-voltage the hysteresis is subtracted instead of
        /// added: with High 56 and HighHyst 1, the alarm turns on above 56 and clears only at 55 or
        /// below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DcBusHigh()
        {
            if (ProxyOptions.ModeWithMcu)
            {
                return AlarmVector(3, _alarmVector);
            }
	        float x = _sysModel.MyConfigVbus.High;
	        if (Ea03DcBusHigh.IsOn)	x -= _sysModel.MyConfigVbus.HighHyst; 
            return TheOutput.Voltage > x;
        }

        /// <summary>
        /// Uses entry 4 in MCU mode. Otherwise it compares against ExtraHigh, lowered by
        /// ExtraHighHyst while Ea04DcBusExtraHigh is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DcBusExtraHigh()
        {
            if (ProxyOptions.ModeWithMcu)
            {
                return AlarmVector(4, _alarmVector);
            }
	        float x = _sysModel.MyConfigVbus.ExtraHigh;
	        if (Ea04DcBusExtraHigh.IsOn) x -= _sysModel.MyConfigVbus.ExtraHighHyst; 
            return TheOutput.Voltage > x;
        }

        #endregion
    }
}
