/*
 * Builds the configuration table of the DC rectifier system proxy. InitTableConfig creates
 * numbered ElementConfig entries, each giving a label, group, unit, description and sometimes a
 * license. An entry is bound either to a value in DcSysConfiguration or to a getter and setter
 * pair that reads and writes the MCU master, the DC system or fields of this proxy. Which entries
 * exist depends on the flags in _proxyOptions and on McuModel, so the table changes with the
 * hardware setup. MyDcSystem adds the shared standard entries near the end, after all
 * model-specific ones and before the event table length.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.PLC;
using ZalmeMex.Xml;
using ZalmeMex.Products;
using ZalmeMex.Entry;
using ZalmeMex.Features;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.License;
using ZalmeMex.Elements;


namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
	/// <summary>
	/// This enhanced proxy has an other equipment config table.
	/// This equipment configuration is around battery monitoring
	/// And mcu embedded functions
	/// </summary>
	public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
	{
		/// <summary>
		/// Fills the table in mostly ascending entry-number order, with two exceptions: digital
		/// input 11 (121 and 122) comes after the relays (111 to 114), and the standard entries
		/// come before 602. The entry number appears to match the CF reference used in the
		/// descriptions; for example, the LVD voltage text refers to CF70, which
		/// Ec70BatteryTestEndVoltage creates. Entries are only created when their option is set, so
		/// no other code should assume a given number exists on every setup.
		/// </summary>
		public override void InitTableConfig()
		{
			//------------- CF MCU CONFIGURATION ------------
			if (_proxyOptions.ModeWithMcu || _proxyOptions.ModeFullCan)
			{
				// CF01 is the only bus voltage entry that needs MCU mode or full CAN mode. CF02 to
				// CF09 below are bound on every setup.
				this.BindCf01DcBusVotageAt25();
			}

			// CF02 to CF09 come in pairs: the extra low, low, high and extra high bus voltage
			// thresholds, each followed by its hysteresis.
			this.BindCf02DcBusVoltageExtraLow();
			this.BindCf03DcBusVoltageExtraLowHyst();
			this.BindCf04DcBusVoltageLow();
			this.BindCf05DcBusVoltageLowHyst();
			this.BindCf06DcBusVoltageHigh();
			this.BindCf07DcBusVoltageHighHyst();
			this.BindCf08DcBusVoltageExtraHigh();
			this.BindCf09DcBusVoltageExtraHighHyst();

			// Everything in this block depends on the MCU managing the battery: LVD entries 10 and
			// 11, topology 14, the optional battery type 15, and temperature compensation 21 to
			// 23.
			if (_proxyOptions.McuManageBattery)
			{
				// Entries 10 and 11 are bound straight to values in DcSysConfiguration.Vbus
				// instead of delegates. They are kept in fields so other members of the class can
				// reach them.
				this._ecLvdDisconnectVoltage = new ElementConfig(this.BindedEqu, 10, CStrGeneric.Voltage, CStrGeneric.LowVoltageDisconnect, null, Unit.Volt, DcSysConfiguration.Vbus.LvdDisconnectVoltage, "The dc bus voltage under which the battery must be disconnected of the bus. This allows preserving the battery life. The load will be un-powered. This value has to be lower than the Battery test end voltage (CF70)");
				this._ecLvdDisconnectDelay = new ElementConfig(this.BindedEqu, 11, CStrGeneric.OpeningDelay, CStrGeneric.LowVoltageDisconnect, null, Unit.Second, DcSysConfiguration.Vbus.LvdDisconnectDelaySeconds, "The delay in second before disconnecting the battery if the dc bus voltage is under the configured disconnected voltage. This avoids disconnection during a low bus transient.");

				this.BindeCf14SystemTopology();

				// The battery type entry only exists when the MCU supports NiMh. On other setups,
				// no code should read EcBatteryType expecting entry 15.
				if (_proxyOptions.McuSupportNiMh)
				{
					this.EcBatteryType = new ElementConfig(this.BindedEqu, 15, CStrGeneric.Type, CStrGeneric.Battery, null, Unit.NoneString, delegate
					{
						// Reads the battery technology choice directly from the MCU master's
						// extender. That value becomes the displayed string.
						return MyMcuMaster.EquipmentExtender.ConfCf3BatteryTechType.Value;
					}, delegate(string value)
					{
						// Enum.Parse is case-sensitive and also accepts a numeric string. A name
						// that matches no ChoiceType member throws ArgumentException, and null
						// throws ArgumentNullException, so nothing is written to the MCU in either
						// case.
						MyMcuMaster.EquipmentExtender.ConfCf3BatteryTechType.Value = (MyMcuMaster.EquipmentExtender.ConfCf3BatteryTechType.ChoiceType)Enum.Parse(typeof(MyMcuMaster.EquipmentExtender.ConfCf3BatteryTechType.ChoiceType), value);
					}, "Type of the battery", null, LicInfo.Battery)
					{
						// The offered choices come from ArraysOfChoices.BatteryType.
						// ImpactOtherElements marks this entry as one whose change affects other
						// entries.
						GetArrayOfChoices = ArraysOfChoices.BatteryType,
						ImpactOtherElements = true
					};
				}

				this.Ec21TemperatureCompensationSlope();
				this.Ec22MaximumPositiveTemperatureCompensation();
				this.Ec23MaximumNegativeTemperatureCompensation();
			}

			// Entry 25, the minimal number of present rectifiers, is created on every setup,
			// whatever the MCU and battery flags.
			this.Ec25MinimalNumberOfPresentRectifiers();

			//------------- ADVANTYS CONFIGURATION ------------

			this._ecRectifierModel = new ElementConfig(this.BindedEqu, 26, CStrGeneric.Model, CStrGeneric.Converters, null, Unit.NoneString, delegate
			{
				// The rectifier model is read from and written to
				// EquipmentExtender.RectifierConfig unchanged. The last argument below gives an
				// empty string as the range or default text.
				return EquipmentExtender.RectifierConfig;
			}, delegate(string stringValue)
			{
				EquipmentExtender.RectifierConfig = stringValue;
			}, "The rectifier model", "");


			this._ecForcedRemoteOffRectifiers = new ElementConfig(this.BindedEqu, 27, CStrDcSys.ForcedRemoteOffRectifers, CStrGeneric.Converters, CStrGeneric.RemoteOff, Unit.NoneString, delegate
			{
				// Reading and writing use different objects: the displayed list comes from this
				// proxy's ListForcedRectifierIdToString, but the setter sends the text to
				// MyDcSystem, which parses the comma-separated ids. For example, "1,3" keeps
				// rectifiers 1 and 3 in remote off.
				return this.ListForcedRectifierIdToString();
			}, delegate(string sValue)
			{
				MyDcSystem.SetForcedRemoteOffRectifiersText(sValue);
			},
			"A list of rectifier which are forced in remote off. The id of the rectifier must be coma separated. Ex: 1,3 will maintain rectifier 1 and 3 off.", "");

			// Only full CAN mode needs the CAN node id settings: entry 28 for the rectifier node
			// id range, and the declared present node ids set up by
			// InitEcRectifierDeclaredPresentCANNodeIDs.
			if (_proxyOptions.ModeFullCan)
			{
				this._ecRectifierRangeCANNodeIDs = new ElementConfig(this.BindedEqu, 28, CStrDcSys.RectifierCANNodeIDsRange, CStrGeneric.Converters, null, Unit.NoneString, delegate
				{
					// The getter formats RectifierRangeCANNodeIDs with ToString, while the setter
					// assigns the raw string back to the same member.
					return RectifierRangeCANNodeIDs.ToString();
				},
				delegate(string sValue)
				{
					RectifierRangeCANNodeIDs = sValue;
				}, "", "");

				this.InitEcRectifierDeclaredPresentCANNodeIDs();


			}

			//------------- BATTERY MONITORING ------------
			if (_proxyOptions.McuManageBattery)
			{
				// Entries 31 and 32 describe the first battery string: its charge current limit
				// and its capacity. They are bound to BatteryCfg.ChLim1 and BatteryCfg.Capacity
				// and stored in public members.
				this.EcBatteryChargeCurrentLimit = new ElementConfig(this.BindedEqu, 31, CStrGeneric.CurrentLimit, CStrGeneric.Battery, CStrGeneric.Charge, Unit.Ampere, DcSysConfiguration.BatteryCfg.ChLim1, "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.");
				this.EcBatteryStringCapacity = new ElementConfig(this.BindedEqu, 32, CStrGeneric.StringCapacity, CStrGeneric.Battery, null, Unit.AmpereHour, DcSysConfiguration.BatteryCfg.Capacity, "The battery capacity in Ah.");

				// Entries 33 to 39 complete the battery monitoring settings: temperature
				// thresholds and hysteresis, discharge alarm current and hysteresis, the Peukert
				// number, and depth of discharge for the autonomy estimate.
				this.Ec33BatteryTemperatureLow();
				this.Ec34BatteryTemperatureHigh();
				this.Ec35BatteryTemperatureHysteresis();
				this.Ec36MinimalCurrentForDischargingAlarm();
				this.Ec37CurrentHysteresisForDischargingAlarm();
				this.Ec38PeukertNumber();
				this.Ec39MaxDepthOfDischargeForAutonomyEstimation();
			}

			// The string count entry depends only on SupportMultipleString, not on
			// McuManageBattery. So it can appear even when the battery monitoring block above is
			// skipped.
			if (_proxyOptions.SupportMultipleString)
			{
				this._ecNumberOfBatteryString = new ElementConfig(this.BindedEqu, 40, CStrGeneric.NumberOfString, CStrGeneric.Battery, null, Unit.NoneNumber, delegate
				{
					// Reads the count as text through GetStringValue, and the setter assigns the
					// raw string to Value. Any conversion or range check happens inside
					// TxtStringConfNumber.
					return MyMcuMaster.EquipmentExtender.TxtStringConfNumber.GetStringValue();
				}, delegate(string value)
				{
					MyMcuMaster.EquipmentExtender.TxtStringConfNumber.Value = value;
				}, "The Number of Battery String in the system", "1-3 or 0-2");
			}

			if (_proxyOptions.ShuntRangeIsConfigurable)
			{
				// Entry 41 is labelled as current sensor 1 in the current sensor group. It is
				// bound to BatteryCfg.ShuntRatingAt60Mv.
				this._ecShuntRatingAt60Mv = new ElementConfig(this.BindedEqu, 41, CStrDcSys.ShuntRatingAt60Mv, CStrSensAct.CurrentSensors, CStrSensAct.CurrentSensorX.New(1), Unit.Ampere, DcSysConfiguration.BatteryCfg.ShuntRatingAt60Mv, "The rating of the battery shunt at 60mV.");
			}

			// Entries 42 to 47, for strings 2 and 3, depend only on the MCU model being Mcu3048M6.
			// They do not check McuManageBattery or SupportMultipleString. Each string gets a
			// charge limit, a capacity and a shunt rating, grouped under Battery 2 or Battery 3.
			if (this.McuModel == CompatibleProducts.Mcu3048M6)
			{
				this._ecBatteryChargeCurrentLimit2 = new ElementConfig(this.BindedEqu, 42, CStrDcSys.BatteryXChargeCurrentLimit.New(2), CStrGeneric.Battery.New(2), null, Unit.Ampere, DcSysConfiguration.BatteryCfg.ChLim2, "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.");
				this._ecBatteryStringCapacity2 = new ElementConfig(this.BindedEqu, 43, CStrDcSys.BatteryXStringCapacity.New(2), CStrGeneric.Battery.New(2), null, Unit.AmpereHour, DcSysConfiguration.BatteryCfg.Capacity2, "The battery capacity in Ah.");
				this._ecShuntMCU2RatingAt60Mv = new ElementConfig(this.BindedEqu, 44, CStrDcSys.ShuntRatingAt60Mv, CStrGeneric.Battery.New(2), null, Unit.Ampere, DcSysConfiguration.BatteryCfg.Shunt2RatingAt60Mv, "The rating of the battery shunt at 60mV.");

				this._ecBatteryChargeCurrentLimit3 = new ElementConfig(this.BindedEqu, 45, CStrDcSys.BatteryXChargeCurrentLimit.New(3), CStrGeneric.Battery.New(3), null, Unit.Ampere, DcSysConfiguration.BatteryCfg.ChLim3, "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.");
				this._ecBatteryStringCapacity3 = new ElementConfig(this.BindedEqu, 46, CStrDcSys.BatteryXStringCapacity.New(3), CStrGeneric.Battery.New(3), null, Unit.AmpereHour, DcSysConfiguration.BatteryCfg.Capacity3,"The battery capacity in Ah.");
				this._ecShuntMCU3RatingAt60Mv = new ElementConfig(this.BindedEqu, 47, CStrDcSys.ShuntRatingAt60Mv, CStrGeneric.Battery.New(3), null, Unit.Ampere, DcSysConfiguration.BatteryCfg.Shunt3RatingAt60Mv, "The rating of the battery shunt at 60mV.");
			}

			//------------- BOOST MODE CONFIGURATION ------------
			if (_proxyOptions.McuCanManageBoost)
			{
				_ecBoostAutomatic = new ElementConfig(this.BindedEqu, 51, CStrGeneric.Automatic, CStrGeneric.Battery, CStrGeneric.Boost, Unit.NoneBool,
					DcSysConfiguration.MyConfigBoost.EnableAutoEqualize,
					"The boost mode must be automatically after the fact that during a mains failure, the bus voltage went under the configured 'Boost Activation Low Voltage'. This allows charging the battery faster.", LicInfo.Battery);

				this._ecBoostActivationLowVoltage = new ElementConfig(this.BindedEqu, 52, CStrGeneric.ActivationLowVoltage, CStrGeneric.Battery, CStrGeneric.Boost, Unit.Volt,
					DcSysConfiguration.MyConfigBoost.ArmingLowVoltage,
					"The voltage under which the boost mode can be activated.", LicInfo.Battery);

				this._ecBoostTerminationVoltage = new ElementConfig(this.BindedEqu, 53, CStrGeneric.TerminationVoltage, CStrGeneric.Battery, CStrGeneric.Boost, Unit.Volt,
					DcSysConfiguration.MyConfigBoost.EqualizeVoltage,
					"The voltage over which the system must go back to floating mode.", LicInfo.Battery);

				this._ecBoostTerminationCurrent = new ElementConfig(this.BindedEqu, 54, CStrGeneric.TerminationCurrent, CStrGeneric.Battery, CStrGeneric.Boost, Unit.Ampere,
					DcSysConfiguration.MyConfigBoost.TerminationCurrentThreshold,
					"The battery charging current under which the system must go back to floating mode.", LicInfo.Battery);

				this._ecBoostTerminationTime = new ElementConfig(this.BindedEqu, 55, CStrGeneric.TerminationTime, CStrGeneric.Battery, CStrGeneric.Boost, Unit.Minute,
					DcSysConfiguration.MyConfigBoost.TerminationTime,
					"The time in minute after which the system must go back in floating mode.", LicInfo.Battery);
			}


			// The rescue branch module ids need both full CAN mode and rescue branch support. The
			// entry is not stored, and its value lives in
			// MyDcSystem.MyCanMasterRescueBranch.ConfRescueModuleIdsDeclared.
			if (_proxyOptions.ModeFullCan && _proxyOptions.SupportRescueBranch)
			{
				new ElementConfig(this.BindedEqu, 61, CStrDcSys.RescueBranchModuleIdsDeclared, CStrDcSys.RescueBranchModules, null, Unit.NoneString, delegate
				{
					return MyDcSystem.MyCanMasterRescueBranch.ConfRescueModuleIdsDeclared;
				},
				delegate(string s)
				{
					MyDcSystem.MyCanMasterRescueBranch.ConfRescueModuleIdsDeclared = s;
				}, "", "");
			}

			if (_proxyOptions.McuManageBattery)
			{
				// The battery test entries 69 to 78 follow in number order. Entry 79 is
				// conditional, as shown below.
				this.Ec69BatteryTestType();
				this.Ec70BatteryTestEndVoltage();
				this.Ec71BatteryTestDischargeRatio();
				this.Ec72BatteryTestInterval();
				this.Ec73BatteryTestDischargeCurrent();
				this.Ec74BatteryTestMinimalDischargeCurrent();
				this.Ec75BatteryTestTimeOut();
				this.Ec76BatteryTestRequiredMinutesWithoutMainsFailure();
				this.Ec77BatteryTestScheduler();
				this.Ec78BatteryDisableBusLowAlarms();
				// Entry 79 is only created when the MCU master node exposes
				// CoConfigBatTestDischargeCurrentMinTimeout. Without this null check, Ec79 would
				// be bound to an object that does not exist.
				if (MyNodeMcuMaster.CoConfigBatTestDischargeCurrentMinTimeout != null)
                {
                    this.Ec79BatteryTestMinimalDischargeCurrent();

                }
			}

			// -------------- SMART ENERGY ON MODULES AND MCU ------------------
			if (_proxyOptions.ModeWithMcu && _proxyOptions.AllowSmartEnergy)
			{
				new ElementConfig(this.BindedEqu, 83, CStrDcSys.SmartEnergyBooleanCondition, CStrGeneric.Converters, CStrDcSys.SmartEnergy, Unit.NoneString, _smartRectOffCondition, "This is the boolean condition which allows or not to automatically optimize the number of rectifier in remote off.", LicInfo.Asset);
			}

			// The smart LVD node id list is offered when the MCU manages the battery, except on
			// the Mcu300Vdc model. Reading and writing go through GetLvdNodeIdString and
			// SetLvdNodeIdString.
			if (this._proxyOptions.McuManageBattery && this.McuModel != CompatibleProducts.Mcu300Vdc)
			{
				new ElementConfig(BindedEqu, 86, CStrDcSys.BatteryLvdNodeId, CStrGeneric.LowVoltageDisconnect, null, Unit.NoneString, GetLvdNodeIdString, SetLvdNodeIdString, "This is a list of the node id of the Smart Electronic LVDs, coma separated", SomeFunctions.TrueFalseRange(false), LicInfo.Basic);
			}

			// ------------------------ DIGITAL INPUTS GPIOs --------------

			if (_proxyOptions.NumberOfDigitalInput >= 1)
			{
				// The name entry reads and writes through the alarm's own GetNameString and
				// SetNameString. The alarm's current NamePtr.Str is passed as the last argument.
				new ElementConfig(this.BindedEqu, 91, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(1), Unit.NoneString,
											   Ea25DigitalInput1.GetNameString, Ea25DigitalInput1.SetNameString, "The name of the digital input 1", Ea25DigitalInput1.NamePtr.Str);

				// The normally closed flag is stored in the local field _input1IsNC, not in the
				// alarm object.
				new ElementConfig(this.BindedEqu, 92, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(1), Unit.NoneBool, _input1IsNC, "True/False value defining if the digital input 1 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			if (this._proxyOptions.NumberOfDigitalInput >= 2)
			{
				new ElementConfig(this.BindedEqu, 93, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(2), Unit.NoneString,
								Ea26DigitalInput2.GetNameString, Ea26DigitalInput2.SetNameString, "The name of the digital input 2", Ea26DigitalInput2.NamePtr.Str);
				new ElementConfig(this.BindedEqu, 94, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(2), Unit.NoneBool, this._input2IsNC, "True/False value defining if the digital input 2 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			if (this._proxyOptions.NumberOfDigitalInput >= 3)
			{
				new ElementConfig(this.BindedEqu, 95, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(3), Unit.NoneString,
								Ea27DigitalInput3.GetNameString, Ea27DigitalInput3.SetNameString, "The name of the digital input 3", Ea27DigitalInput3.NamePtr.Str);
                new ElementConfig(this.BindedEqu, 96, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(3), Unit.NoneBool, this._input3IsNC, "True/False value defining if the digital input 3 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			if (this._proxyOptions.NumberOfDigitalInput >= 4)
			{
				new ElementConfig(this.BindedEqu, 97, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(4), Unit.NoneString,
								Ea28DigitalInput4.GetNameString, Ea28DigitalInput4.SetNameString, "The name of the digital input 4", Ea28DigitalInput4.NamePtr.Str);
                new ElementConfig(this.BindedEqu, 98, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(4), Unit.NoneBool, this._input4IsNC, "True/False value defining if the digital input 4 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			if (this._proxyOptions.NumberOfDigitalInput >= 5)
			{
				new ElementConfig(this.BindedEqu, 99, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(5), Unit.NoneString,
								Ea29DigitalInput5.GetNameString, Ea29DigitalInput5.SetNameString, "The name of the digital input 5", Ea29DigitalInput5.NamePtr.Str);
                new ElementConfig(this.BindedEqu, 100, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(5), Unit.NoneBool, this._input5IsNC, "True/False value defining if the digital input 5 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			if (this._proxyOptions.NumberOfDigitalInput >= 6)
			{
				new ElementConfig(this.BindedEqu, 101, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(6), Unit.NoneString,
								Ea30DigitalInput6.GetNameString, Ea30DigitalInput6.SetNameString, "The name of the digital input 6", Ea30DigitalInput6.NamePtr.Str);
				new ElementConfig(this.BindedEqu, 102, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(6), Unit.NoneBool, this._input6IsNC, "True/False value defining if the digital input 6 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			if (this._proxyOptions.NumberOfDigitalInput >= 7)
			{
				new ElementConfig(this.BindedEqu, 103, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(7), Unit.NoneString,
								Ea31DigitalInput7.GetNameString, Ea31DigitalInput7.SetNameString, "The name of the digital input 7", Ea31DigitalInput7.NamePtr.Str);
                new ElementConfig(this.BindedEqu, 104, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(7), Unit.NoneBool, this._input7IsNC, "True/False value defining if the digital input 7 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			if (this._proxyOptions.NumberOfDigitalInput >= 8)
			{
				new ElementConfig(this.BindedEqu, 105, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(8), Unit.NoneString,
								Ea32DigitalInput8.GetNameString, Ea32DigitalInput8.SetNameString, "The name of the digital input 8", Ea32DigitalInput8.NamePtr.Str);
				new ElementConfig(this.BindedEqu, 106, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(8), Unit.NoneBool, this._input8IsNC, "True/False value defining if the digital input 8 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			if (this._proxyOptions.NumberOfDigitalInput >= 9)
			{
				new ElementConfig(this.BindedEqu, 107, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(9), Unit.NoneString,
								Ea33DigitalInput9.GetNameString, Ea33DigitalInput9.SetNameString, "The name of the digital input 9", Ea33DigitalInput9.NamePtr.Str);
				new ElementConfig(this.BindedEqu, 108, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(9), Unit.NoneBool, this._input9IsNC, "True/False value defining if the digital input 9 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			if (this._proxyOptions.NumberOfDigitalInput >= 10)
			{
				// Input 10 is the last one in the regular numbering. Its entries 109 and 110 sit
				// directly before the relay entries that start at 111.
				new ElementConfig(this.BindedEqu, 109, CStrGeneric.AlarmName, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(10), Unit.NoneString,
								Ea34DigitalInput10.GetNameString, Ea34DigitalInput10.SetNameString, "The name of the digital input 10", Ea34DigitalInput10.NamePtr.Str);

                new ElementConfig(this.BindedEqu, 110, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(10), Unit.NoneBool, this._input10IsNC, "True/False value defining if the digital input 10 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			// ------------------ DRY ALARM RELAYS -----------------
			if (this._proxyOptions.NumberOfRelays >= 1)
			{
				new ElementConfig(this.BindedEqu, 111, CStrGeneric.AlternativeBooleanCondition, CStrGeneric.Relay, CStrSensAct.Relay1, Unit.NoneString,
					this.EvalDryAlarm1, "Another Boolean condition to activate the dry alarm relay 1. The way to define boolean condition is detailed in the PLC chapter.", LicInfo.Plc);
			}

			if (this._proxyOptions.NumberOfRelays >= 2)
			{
				new ElementConfig(this.BindedEqu, 112, CStrGeneric.AlternativeBooleanCondition, CStrGeneric.Relay, CStrSensAct.Relay2, Unit.NoneString,
					this.EvalDryAlarm2, "Another Boolean condition to activate the dry alarm relay 2. The way to define boolean condition is detailed in the PLC chapter.", LicInfo.Plc);
			}

			if (this._proxyOptions.NumberOfRelays >= 3)
			{
				new ElementConfig(this.BindedEqu, 113, CStrGeneric.AlternativeBooleanCondition, CStrGeneric.Relay, CStrSensAct.Relay3, Unit.NoneString,
					this.EvalDryAlarm3, "Another Boolean condition to activate the dry alarm relay 3. The way to define boolean condition is detailed in the PLC chapter.", LicInfo.Plc);
			}

			if (this._proxyOptions.NumberOfRelays >= 4)
			{
				new ElementConfig(this.BindedEqu, 114, CStrGeneric.AlternativeBooleanCondition, CStrGeneric.Relay, CStrSensAct.Relay4, Unit.NoneString,
					this.EvalDryAlarm4, "Another Boolean condition to activate the dry alarm relay 4. The way to define boolean condition is detailed in the PLC chapter.", LicInfo.Plc);
			}

			// Input 11 breaks the 89 + 2n pattern and uses 121 and 122. Its name entry is labelled
			// CStrGeneric.Name rather than AlarmName. No input above 11 is configured here, so
			// larger NumberOfDigitalInput values add nothing more.
			if (this._proxyOptions.NumberOfDigitalInput >= 11)
			{
				new ElementConfig(this.BindedEqu, 121, CStrGeneric.Name, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(11), Unit.NoneString,
								Ea35DigitalInput11.GetNameString, Ea35DigitalInput11.SetNameString, "The name of the digital input 11", Ea35DigitalInput11.NamePtr.Str);

				new ElementConfig(this.BindedEqu, 122, CStrGeneric.NormallyClosed, CStrGeneric.DigitalInput, CStrSensAct.DigitalInputX.New(11), Unit.NoneBool, this._input11IsNC, "True/False value defining if the digital input 11 is normally closed. If this digital input is not in this default state, the related alarm is set.");
			}

			// ----------------- TEMPERATURE AND HUMIDITY ----------------
			if (_proxyOptions.McuHasAmbientTemperature)
			{
				// Entries 131 to 133 hold the ambient temperature low threshold, high threshold
				// and hysteresis. They are bound to the _temperatureAmbientConf fields.
				new ElementConfig(this.BindedEqu, 131, CStrDcSys.AmbientTemperatureLow, CStrSensAct.Sensors, CStrGeneric.Temperature, Unit.DegreeCelsius, _temperatureAmbientConfLow, "The temperature under which the alarm 'Ambient Temperature Too Low' must be set.");
				new ElementConfig(this.BindedEqu, 132, CStrDcSys.AmbientTemperatureHigh, CStrSensAct.Sensors, CStrGeneric.Temperature, Unit.DegreeCelsius, _temperatureAmbientConfHigh, "The temperature under which the alarm 'Ambient Temperature Too Low' must be set.");
				new ElementConfig(this.BindedEqu, 133, CStrDcSys.AmbientTemperatureHysteresis, CStrSensAct.Sensors, CStrGeneric.Temperature, Unit.DegreeCelsius, _temperatureAmbientConfHysteresis, "The hysteresis on the 'Battery Temperature Too High' and 'Battery Temperature Too Low' alarms.");				
			}

			if (this._proxyOptions.HumiditySensor)
			{
                // The humidity thresholds are limited to 0 to 100 percent. The high threshold uses
                // _maxHumidity as its third range argument, and the low threshold below uses
                // _minHumidity.
                new ElementConfig(this.BindedEqu, 135, CStrGeneric.AlarmHighThreshold, CStrSensAct.Sensors, CStrGeneric.Humidity,
                    Unit.Percent, this.GetEcHumidityHigh, this.SetEcHumidityHigh, "The relative humidity over which the cabinet humidity is too high", SomeFunctions.Range(0, 100, _maxHumidity));
                new ElementConfig(this.BindedEqu, 136, CStrGeneric.AlarmLowThreshold, CStrSensAct.Sensors, CStrGeneric.Humidity,
                    Unit.Percent, this.GetEcHumidityLow, this.SetEcHumidityLow, "The relative humidity over which the cabinet humidity is too low", SomeFunctions.Range(0, 100, _minHumidity));
			}

			// ----------------- AC MATH -------------
			if (_proxyOptions.MonitorPhases)
			{
				// With phase monitoring, entries 141 to 143 hold the AC voltage low, high and
				// hysteresis thresholds. Entries 144 to 146 then hold one expression per phase.
				BindCf141AcVoltageLow();
				BindCf142AcVoltageHigh();
				BindCf143AcVoltageHysteris();

				// Each phase expression is stored in its own _evalAcPhaseNVoltage field.
				new ElementConfig(this.BindedEqu, 144, CStrGeneric.MathematicalExpression, CStrGeneric.ACInputs, CStrGeneric.PhaseX.New(1), Unit.NoneString, _evalAcPhase1Voltage, "This is the mathematical expression of the calculation of AC phase 1. If empty, the rectifiers are used. The syntax for writing mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");
				new ElementConfig(this.BindedEqu, 145, CStrGeneric.MathematicalExpression, CStrGeneric.ACInputs, CStrGeneric.PhaseX.New(2), Unit.NoneString, _evalAcPhase2Voltage, "This is the mathematical expression of the calculation of AC phase 2. If empty, the rectifiers are used. The syntax for writing mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");
				new ElementConfig(this.BindedEqu, 146, CStrGeneric.MathematicalExpression, CStrGeneric.ACInputs, CStrGeneric.PhaseX.New(3), Unit.NoneString, _evalAcPhase3Voltage, "This is the mathematical expression of the calculation of AC phase 3. If empty, the rectifiers are used. The syntax for writing mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");

			}

			// ----------------- PLD COMMAND -------------------- //
			if (_proxyOptions.HasPld)
			{
				// Entry 151 only exists when a PLD is present. It binds the PLD enable condition
				// to EvalPld1.
				new ElementConfig(this.BindedEqu, 151, CStrDcSys.PldCondition, CStrDcSys.Pld, null, Unit.NoneString, this.EvalPld1, "The PLC conditon to enable the PLD command");
			}

			// Entry 161, the forced remote off condition, is created on every setup. It is bound
			// to EvalRemoteOffCondition, separately from the fixed id list in entry 27.
			new ElementConfig(this.BindedEqu, 161, CStrDcSys.ForcedRemoteOffModulesBooleanCondition, CStrGeneric.Converters, CStrGeneric.RemoteOff, Unit.NoneString, this.EvalRemoteOffCondition, "The boolean PLC conditon to enable the forced remote off");


			if (this.McuModel == CompatibleProducts.Mcu300Vdc)
			{
				// The application timeout is specific to Mcu300Vdc. Its labels are built with
				// InternalStr.New instead of the shared string constants, and the value is in
				// _applicationCounterTimeout, in seconds.
				new ElementConfig(BindedEqu, 201, InternalStr.New("Application Timeout"), InternalStr.New("Specific"), InternalStr.New("Application State"), Unit.Second, _applicationCounterTimeout, "If Set to 0, disabled the application timeout, otherwise, after x second, it is not allowed to use control elements");
			}

			// Standard stuff ...
			this.MyDcSystem.AddStandardEquipmentConfig();

			// Entry 602 reads its value from MyDcSystem.GetTableLengthEc and passes input to
			// SetTableLength. The accepted range is 10 to 4000, with
			// TableEventMaxLengthByRectifier as the third range argument.
			new ElementConfig(BindedEqu, 602, CStrGeneric.EventTableLengthByRectifier, CStrGeneric.Generic, CStrGeneric.Events, Unit.NoneNumber,
			delegate()
			{
				return MyDcSystem.GetTableLengthEc();
			}, delegate(string stringValue)
			{
				MyDcSystem.SetTableLength(stringValue);
			},
			"The maximum length of the table. The value must be comprised between 10 and 4000", SomeFunctions.Range(10, 4000, MyDcSystem.TableEventMaxLengthByRectifier));


		}
	}
}
