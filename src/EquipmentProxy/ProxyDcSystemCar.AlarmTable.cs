/*
 * Builds the DC system proxy's alarm table. InitTableAlarm creates one ElementAlarm per supported
 * condition and assigns most of them to members. Each alarm is bound to BindedEqu and given a
 * numeric id, name and group strings, a severity, an integer, an evaluator method passed as a
 * delegate, a user-facing description and usually a Fixing hint. ProxyOptions flags, the
 * configured digital input count and McuModel decide which alarms exist, so the set differs
 * between installations. Digital input alarms are created first and then renamed for some MCU
 * models, which makes that order of steps binding.
 */
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using ZalmeMex.Entry;
using System.Runtime.CompilerServices;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
	using CStr = ZalmeMex.Strings.CStr;

	public partial class ProxyDcSystemCar:ProxyDcSystem
    {
        #region InitTableAlarm
        /// <summary>
        /// Initialisation tables of alarms
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void InitTableAlarm()
		{
			// Bus voltage alarms 1 to 5 are created before any option check, so every
			// configuration has them. Ids 1 and 4 are Major with integer 1, while ids 2 and 3 are
			// Minor with integer 2. Each alarm takes its own integer, and ElementAlarm receives
			// that value as given.
			Ea01DcBusExtraLow = new ElementAlarm(BindedEqu, 1, CStr.DcSyst.DCBusExtraLow, CStr.DcSyst.DCBus, SomeEnum.SeverityType.Major, 1, DcBusExtraLow,
			                                     "The bus voltage is extra low. The alarm is set when the bus voltage is lower than the configuration parameter 'DC Bus Voltage Extra Low'. There is an hysteresis on the alarm : 'DC Bus Voltage Extra Low Hysteresis'. The alarm is not activated when DC mode is 'Battery Test'"){Fixing = "Check rectifiers configuration, check if batteries are present"};
			Ea02DcBusLow = new ElementAlarm(BindedEqu, 2, CStr.DcSyst.DCBusLow, CStr.DcSyst.DCBus, SomeEnum.SeverityType.Minor, 2, DcBusLow,
			                                "The bus voltage is low. The alarm is set when the bus voltage is lower than the configuration parameter 'DC Bus Voltage Low'. There is an hysteresis on the alarm : 'DC Bus Voltage Low Hysteresis'"){Fixing = "Check rectifiers configuration, check if batteries are present"};
			Ea03DcBusHigh = new ElementAlarm(BindedEqu, 3, CStr.DcSyst.DCBusHigh, CStr.DcSyst.DCBus, SomeEnum.SeverityType.Minor, 2, DcBusHigh,
			                                 "The bus voltage is high. The alarm is set when the bus voltage is higher than the configuration parameter 'DC Bus Voltage High'. There is an hysterisis on the alarm : 'DC Bus Voltage High Hysteresis'"){Fixing = "Check rectifiers configuration, check if batteries are present"};
			Ea04DcBusExtraHigh = new ElementAlarm(BindedEqu, 4, CStr.DcSyst.DCBusExtraHigh, CStr.DcSyst.DCBus, SomeEnum.SeverityType.Major, 1, DcBusExtraHigh,
			                                      "The bus voltage is extra high. The alarm is set when the bus voltage is higher than the configuration parameter 'DC Bus Voltage Extra High'. There is an hysterisis on the alarm : 'DC Bus Voltage Extra High Hysteresis'"){Fixing = "Check rectifiers configuration, check if batteries are present"};
			// Unlike ids 1 to 4, this call passes a null argument after the CStr.DcSyst.DCBus
			// group and a trailing integer 5. That makes it a longer ElementAlarm signature than
			// the one used just above.
			Ea05BusVoltageSenseFailure = new ElementAlarm(BindedEqu, 5, CStr.DcSyst.DCBusVoltageSenseFailure, CStr.DcSyst.DCBus, null, SomeEnum.SeverityType.Major, 1, IsEa05GroundFault,
                                                          "The DC bus voltage sense is defective. The DC bus voltage is unconnected or unconfigured.", 5){Fixing = "Check MCU sensor connected to DC bus"};
			
			// Mains alarms 6 to 9 are assigned only when ProxyOptions.ModeWithMcu is set. Without
			// it, this method leaves those members untouched.
			if (ProxyOptions.ModeWithMcu)
			{
				Ea06MainsFailure = new ElementAlarm(BindedEqu, 6, CStr.DcSyst.MainsFailure, CStr.DcSyst.ACBus, SomeEnum.SeverityType.Minor, 4, IsEa06MainsFailure,
				                                    "The number of active rectifiers is equal to 0 and the number of rectifiers in AC failure is greater than 0."){Fixing = "Check AC IN connections"};
				
				// Ids 7 and 8 use the longer signature with a null argument and a trailing 10, the
				// same form used by the rectifier failure alarms further down.
				Ea07PartialMainsFailure = new ElementAlarm(BindedEqu, 7, CStr.DcSyst.MainsPartialFailure, CStr.DcSyst.ACBus, null, SomeEnum.SeverityType.Minor, 4, IsEa07OneRectifierFailure,
				                                           "The number of active rectifiers is greater than 0 and the number of rectifiers in AC failure is greater than 0.  Some rectifiers are in AC Failure. It may be caused by an open breaker, a real phase failure, or by a rectifier failure.", 10){Fixing = "Check AC IN power feeding, AC IN breaker or the rectifier"};
				Ea08MainsLow = new ElementAlarm(BindedEqu, 8, CStr.DcSyst.MainsLow, CStr.DcSyst.ACBus, null, SomeEnum.SeverityType.Auxiliary, 4, IsEa08MainsLow,
				                                "The main voltage is low on one or more phases.  No rectifier is in AC failure.  If MCU master type is 30110, 3096 or 3048M6, an hysteresis _phase123Hysteresis is added to the voltage lower limit", 10){Fixing = "Check AC IN"};
				
				// The mains high alarm is added only for the three MCU models tested here. For any
				// other model, Ea09MainsHigh is not assigned by this method, even when ModeWithMcu
				// is set.
				if (McuModel == PellaNors.MCU30110M6 || McuModel == PellaNors.MCU3096 || McuModel == PellaNors.MCU3048M6)
				{
					Ea09MainsHigh = new ElementAlarm(BindedEqu, 9, CStr.DcSyst.MainsHigh, CStr.DcSyst.ACBus, null, SomeEnum.SeverityType.Auxiliary, 4, IsEa09MainsHigh,
					                                 "The main voltage is low on one or more phases.  No rectifier is in AC failure.  The alarm is only active if MCU master type is 30110, 3096 or 3048M6.  Therefore, an hysteresis _phase123Hysteresis is substracted to the voltage lower limit.", 10){Fixing = "Check AC IN"};
				}
			}
			
			// Rectifier alarms 10 to 12 are created unconditionally. The delegate passed here,
			// IsEa11MoreThanOneRectifierFailure, is the method this alarm is bound to. The field
			// name and the delegate name carry different numbers, so follow the delegate itself
			// when tracing when this alarm fires.
			Ea10OneRectifierFailure = new ElementAlarm(BindedEqu, 10, CStr.DcSyst.OneRectifierFailure, CStr.DcSyst.Rectifiers, null, SomeEnum.SeverityType.Minor, 2, IsEa11MoreThanOneRectifierFailure,
			                                           "One rectifier must be replaced or is not powered correctly. The DC fail alarm of the rectifier is set. The number of rectifier with DC Failure is higher than 0, there is no mains failure, and the 'More Than One Rectifier Failure alarm is not set.'", 5){Fixing = "Check rectifiers"};
			
			Ea11MoreThanOneRectifierFailure = new ElementAlarm(BindedEqu, 11, CStr.DcSyst.MoreThanOneRectifierFailure, CStr.DcSyst.Rectifiers, null, SomeEnum.SeverityType.Major, 1, IsEa12MoreThanOneFailuresOn16Rects,
			                                                   "There is no mains failure and number of rectifier failures is greater than 1.", 10){Fixing = "Check rectifiers"};
			
			// Id 12 uses the shorter signature without the null argument or trailing integer, as
			// ids 1 to 4 do.
			Ea12MissingRectifiers = new ElementAlarm(BindedEqu, 12, CStr.DcSyst.MissingRectifiers, CStr.DcSyst.Rectifiers, SomeEnum.SeverityType.Major, 1, IsEa13TooFewRectifiersPresent,
                                                     "There is not enough rectifier according to the configuration parameter : 'Minimal Number Of Rectifier'") {Fixing = "Chek all rectifiers are present"};
			
			// Battery alarms are created only when ProxyOptions.McuManageBattery is set. The ids
			// go 13, 14, 17, 18, 19, 20, so no alarm with id 15 or 16 is built here. Ids are
			// passed explicitly and are not derived from the order of the calls.
			if (ProxyOptions.McuManageBattery)
			{
				// Id 13 passes CStr.DcSyst.BatteryTest in the position where most other alarms
				// pass null.
				Ea13BatteryLastTestFailed = new ElementAlarm(BindedEqu, 13, CStr.DcSyst.BatteryLastTestFailed, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.SeverityType.Minor, 3, IsEa14BatteryTestFailed,
				                                             "The last battery test did not succeed and was not cancelled. Maybe the battery should be replaced. Check inside the dc system data for more information about the last test.") {Fixing = "Check battery"};
				Ea14BatteryOnDischarge = new ElementAlarm(BindedEqu, 14, CStr.DcSyst.BatteryOnDischarge, CStr.DcSyst.Battery, null, SomeEnum.SeverityType.Minor, 3, IsEa15BankReplacementNeeded,
				                                          "The battery is discharging. This means that the load is too high for the installed rectifiers. This alarm is inactive when the system in AC Failure or during a battery test. There is an hysteresis corresponding to battery parameter 'Is discharging current hysteresis'.", 10) {Fixing = "Check battery and load"};
				// Id 17 is grouped under CStr.DcSyst.LVD rather than Battery, and it uses the
				// shorter signature.
				Ea17LvdOpened = new ElementAlarm(BindedEqu, 17, CStr.DcSyst.BatteryLvdRelayOpen, CStr.DcSyst.LVD, SomeEnum.SeverityType.Major, 3, IsEa16BatteryOpenCircuit,
				                                 "The battery Low Voltage Disconnector is open. On Systems without LVD_Status signal, like MCU 1848 or MCU 1x6, the alarm is present only if the signal LVD_COM asks to open the LVD") {Fixing = "Charge battery or replace it"};
				// Ids 18 to 20 all use group Battery with CStr.Sensact.Temperature as the extra
				// string, Minor severity and integer 3.
				Ea18BatteryTemperatureHigh = new ElementAlarm(BindedEqu, 18, CStr.DcSyst.BatteryTemperatureTooHigh, CStr.DcSyst.Battery, CStr.Sensact.Temperature, SomeEnum.SeverityType.Minor, 3, IsEa17BatteryCurrentLimitation,
				                                              "The temperature of the battery is too high and is greater than -600 units.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.") {Fixing = "Check battery temperature"};
				Ea19BatteryTemperatureLow = new ElementAlarm(BindedEqu, 19, CStr.DcSyst.BatteryTemperatureTooLow, CStr.DcSyst.Battery, CStr.Sensact.Temperature, SomeEnum.SeverityType.Minor, 3, IsEa18BatteryShortCircuit,
				                                             "The temperature of the battery is too low and is greater than -600 units.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.") {Fixing = "Check battery temperature"};
				Ea20BatteryTemperatureSensorFailure = new ElementAlarm(BindedEqu, 20, CStr.DcSyst.BatteryTemperatureSensorFail, CStr.DcSyst.Battery, CStr.Sensact.Temperature, SomeEnum.SeverityType.Minor, 3, IsEa20HighBatteryVoltage,
				                                                       "The battery temperature sensor (NTC) value is inferior to -500 units or superior to 300 units meaning that it is not connected or defective.") {Fixing = "Check battery sensor"};
			}
			
			// Ambient temperature alarms 21 to 23 need ProxyOptions.AmbientTemperature. They
			// belong to the Sensors group and pass integer 0 after the severity. Id 21 sets no
			// Fixing text, while ids 22 and 23 do.
			if (ProxyOptions.AmbientTemperature)
			{
				Ea21AmbientTemperatureHigh = new ElementAlarm(BindedEqu, 21, CStr.DcSyst.AmbientTemperatureTooHigh, CStr.Sensact.Sensors, CStr.Sensact.Temperature, SomeEnum.SeverityType.Minor, 0, AmbientTemperatureHighAlarm,
				                                              "The ambient temperature is too high and is greater than -600 units.  There is an hysteresis corresponding to parameter 'Ambiant temperature hysteresis'.  This alarm is only activated on MCU master types 30110, 3096, 30125, 0024, 0948, 0548, 0348, 0948 and 3048M6.");
				Ea22AmbientTemperatureLow = new ElementAlarm(BindedEqu, 22, CStr.DcSyst.AmbientTemperatureTooLow, CStr.Sensact.Sensors, CStr.Sensact.Temperature, SomeEnum.SeverityType.Minor, 0, AmbientTemperatureLowAlarm,
				                                             "The ambient temperature is too low and is greater than -600 units.  There is an hysteresis corresponding to parameter 'Ambiant temperature hysteresis'.  This alarm is only activated on MCU master types 30110, 3096, 30125, 0024, 0948, 0548, 0348, 0948 and 3048M6." ){Fixing ="Check ambient temperature"};
				Ea23AmbientTemperatureSensorFailure = new ElementAlarm(BindedEqu, 23, CStr.DcSyst.AmbientTemperatureSensorFail, CStr.Sensact.Sensors, CStr.Sensact.Temperature, SomeEnum.SeverityType.Minor, 0, AmbientTemperatureSenseError,
				                                                       "The ambiant temperature sensor (NTC) value is inferior to -500 units meaning that it is not connected or defective.") {Fixing = "Check ambient sensor"};
			}
			
			// The humidity alarm, id 24, exists only when ProxyOptions.HumiditySensor is set. It
			// is Major with integer 0.
			if (ProxyOptions.HumiditySensor)
			{
				Ea24HumidityOutOfRange = new ElementAlarm(BindedEqu, 24, CStr.DcSyst.HumidityOutOfRange, CStr.Sensact.Sensors, CStr.DcSyst.Humidity, SomeEnum.SeverityType.Major, 0, HumidityRelAlarm,
				                                          "The humidity is not comprised between a lower limit, corresponding to configuration parameter 'Humidity Low', and a upper limit, corresponding to configuration parameter 'Humidity High'.  There is an hysteresis corresponding to configuration parameter 'Humidity Hysteresis'.  This alarm is only active in MCU master types 0548.");
			}
			
			{
				// Digital input alarms form a cascade on ProxyOptions.NumberOfDigitalInput: a
				// count of N creates inputs 1 to N, and the last check caps this at 11. For
				// example, a count of 3 creates ids 25, 26 and 27 and leaves ids 28 to 35
				// unassigned. A count of zero or less creates none.
				if (ProxyOptions.NumberOfDigitalInput > 0)
				{
					// Input 1 defaults to the distribution breaker name. On MCU300Vdc it becomes
					// CStr.DcSyst.LVDXOpen with parameter 1.
					IStrPtr Ea25AlarmNamePtr = CStr.DcSyst.DistributionBreakerOpen;

					if (McuModel==PellaNors.MCU300Vdc)
						Ea25AlarmNamePtr = StrPtrWithParams.New(CStr.DcSyst.LVDXOpen, 1);
					
					// The name is passed as the string Ea25AlarmNamePtr.Str, which is evaluated at
					// construction time. None of the NamePtr assignments further down touch input
					// 1.
					Ea25DigitalInput1 = new ElementAlarm(BindedEqu, 25, Ea25AlarmNamePtr.Str, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Major, 1, IsEa26BatteryCurrentUnbalance,
					                                     "This alarm is related to digital input 1.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
				}



				{
					// Input 2 follows the same pattern as input 1: the battery breaker name by
					// default, and LVDXOpen with parameter 2 on MCU300Vdc. Its group variable
					// always holds CStr.Sensact.DigitalInputs.
					if (ProxyOptions.NumberOfDigitalInput > 1)
					{
						IStrPtr Ea26AlarmNamePtr = CStr.DcSyst.BatteryBreakerOpen;
						IStrPtr Ea26AlarmGroupPtr = CStr.Sensact.DigitalInputs;

						if (McuModel==PellaNors.MCU300Vdc)
							Ea26AlarmNamePtr = StrPtrWithParams.New(CStr.DcSyst.LVDXOpen, 2) ;
						
						// Input 2 is created Minor with integer 2, while inputs 3 to 11 are
						// created with severity Disabled and integer 0.
						Ea26DigitalInput2 = new ElementAlarm(BindedEqu, 26, Ea26AlarmNamePtr.Str, Ea26AlarmGroupPtr.Str, SomeEnum.SeverityType.Minor, 2, IsEa27TwoStringsOutOfService,
						                                     "This alarm is related to digital input 2.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
					}
					
					// Inputs 3 to 11 take fixed DigitalInputN names from CStr.Sensact. The
					// model-specific blocks after the cascade may overwrite these names.
					if (ProxyOptions.NumberOfDigitalInput > 2)
						Ea27DigitalInput3 = new ElementAlarm(BindedEqu, 27, CStr.Sensact.DigitalInput3, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Disabled, 0, IsEa28MoreThanTwoStringsOutOfService,
						                                     "This alarm is related to digital input 3.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
					
					if (ProxyOptions.NumberOfDigitalInput > 3)
						Ea28DigitalInput4 = new ElementAlarm(BindedEqu, 28, CStr.Sensact.DigitalInput4, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Disabled, 0, IsEa29MoreThanThreeStringsOutOfService,
						                                     "This alarm is related to digital input 4.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
					
					if (ProxyOptions.NumberOfDigitalInput > 4)
						Ea29DigitalInput5 = new ElementAlarm(BindedEqu, 29, CStr.Sensact.DigitalInput5, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Disabled, 0, IsEa30BatteryUnsafe,
						                                     "This alarm is related to digital input 5.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;

					// Inputs 6 and 8 sit in their own blocks because each of them also adjusts a
					// pair of severities for MCU_1X6 once the pair has been created.
					if (ProxyOptions.NumberOfDigitalInput > 5)
					{
						Ea30DigitalInput6 = new ElementAlarm(BindedEqu, 30, CStr.Sensact.DigitalInput6, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Disabled, 0, IsEa33AllRectifiersOff,
							                                 "This alarm is related to digital input 6.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
						
						// On MCU_1X6, the severities of inputs 5 and 6 are set to Disabled after
						// construction. Ea29DigitalInput5 has been assigned at this point because
						// a count above 5 also passed the check above 4.
						if (McuModel==PellaNors.MCU_1X6)
						{
							Ea29DigitalInput5.SeverityType = SomeEnum.SeverityType.Disabled;
							Ea30DigitalInput6.SeverityType = SomeEnum.SeverityType.Disabled;
						}
					}
					
					if (ProxyOptions.NumberOfDigitalInput > 6)
						Ea31DigitalInput7 = new ElementAlarm(BindedEqu, 31, CStr.Sensact.DigitalInput7, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Disabled, 0, IsEa34MainsOff,
						                                     "This alarm is related to digital input 7.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
					
					if (ProxyOptions.NumberOfDigitalInput > 7)
					{
						Ea32DigitalInput8 = new ElementAlarm(BindedEqu, 32, CStr.Sensact.DigitalInput8, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Disabled, 0, IsEa35TheDoorIsOpen,
                                                             "This alarm is related to digital input 8.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
						
						// Same handling for inputs 7 and 8. Ea31DigitalInput7 has been assigned
						// here because a count above 7 also passed the check above 6.
						if (McuModel==PellaNors.MCU_1X6)
						{
							Ea31DigitalInput7.SeverityType = SomeEnum.SeverityType.Disabled;
							Ea32DigitalInput8.SeverityType = SomeEnum.SeverityType.Disabled;
						}
					}

					if (ProxyOptions.NumberOfDigitalInput > 8)
						Ea33DigitalInput9 = new ElementAlarm(BindedEqu, 33, CStr.Sensact.DigitalInput9, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Disabled, 0, IsEa37Input9IsNc,
						                                     "This alarm is related to digital input 9.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
					
					if (ProxyOptions.NumberOfDigitalInput > 9)
						Ea34DigitalInput10 = new ElementAlarm(BindedEqu, 34, CStr.Sensact.DigitalInput10, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Disabled, 0, IsEa38Input10IsNc,
						                                      "This alarm is related to digital input 10.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
					
					if (ProxyOptions.NumberOfDigitalInput > 10)
						Ea35DigitalInput11 = new ElementAlarm(BindedEqu, 35, CStr.Sensact.DigitalInput11, CStr.Sensact.DigitalInputs, SomeEnum.SeverityType.Disabled, 0, IsEa39Input11IsNc,
						                                      "This alarm is related to digital input 11.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'"){Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"} ;
					
					// For MCU0948M4 or MCU0948M4NG with specific id 1, inputs 2 to 11 are
					// relabelled DigitalInput1 to DigitalInput10, shifting each name down by one.
					// Only NamePtr changes here. These lines run after the cascade, so they
					// override the constructor names. They dereference Ea26 through Ea35, which
					// the cascade assigns only when NumberOfDigitalInput is above 10.
					if (McuModel == PellaNors.MCU0948M4 || McuModel == PellaNors.MCU0948M4NG)
					{
						// Value is compared only when Valid is true, so an invalid id leaves the
						// constructor names in place.
						if (MyNodeMcuMaster.CoConfSoftSpecificId.Valid && MyNodeMcuMaster.CoConfSoftSpecificId.Value==1)
						{
							Ea26DigitalInput2.NamePtr = CStr.Sensact.DigitalInput1;
							Ea27DigitalInput3.NamePtr = CStr.Sensact.DigitalInput2;
							Ea28DigitalInput4.NamePtr = CStr.Sensact.DigitalInput3;
							Ea29DigitalInput5.NamePtr = CStr.Sensact.DigitalInput4;
							Ea30DigitalInput6.NamePtr = CStr.Sensact.DigitalInput5;
							Ea31DigitalInput7.NamePtr = CStr.Sensact.DigitalInput6;
							Ea32DigitalInput8.NamePtr = CStr.Sensact.DigitalInput7;
							Ea33DigitalInput9.NamePtr = CStr.Sensact.DigitalInput8;
							Ea34DigitalInput10.NamePtr = CStr.Sensact.DigitalInput9;
							Ea35DigitalInput11.NamePtr = CStr.Sensact.DigitalInput10;
						}
					}

					// With specific id 2 on the same models, only inputs 3 to 6 are relabelled, as
					// DigitalInput1 to DigitalInput4. For example, Ea27DigitalInput3 (id 27) then
					// shows DigitalInput1. Since the id cannot be both 1 and 2, at most one of the
					// two 0948 blocks applies. This block dereferences Ea27 through Ea30, which
					// need a count above 5.
					if (McuModel == PellaNors.MCU0948M4 || McuModel == PellaNors.MCU0948M4NG)
					{
						if (MyNodeMcuMaster.CoConfSoftSpecificId.Valid && MyNodeMcuMaster.CoConfSoftSpecificId.Value==2)
						{
							Ea27DigitalInput3.NamePtr = CStr.Sensact.DigitalInput1;
							Ea28DigitalInput4.NamePtr = CStr.Sensact.DigitalInput2;
							Ea29DigitalInput5.NamePtr = CStr.Sensact.DigitalInput3;
							Ea30DigitalInput6.NamePtr = CStr.Sensact.DigitalInput4;
						}
					}
					
					// The MCU0348M4 models use the 0948 mappings with the ids swapped. Here id 1
					// relabels inputs 3 to 6 as DigitalInput1 to DigitalInput4, and id 2 shifts
					// inputs 2 to 11 down by one.
					if (McuModel == PellaNors.MCU0348M4 || McuModel == PellaNors.MCU0348M4NG)
					{
						if (MyNodeMcuMaster.CoConfSoftSpecificId.Valid && MyNodeMcuMaster.CoConfSoftSpecificId.Value == 1)
						{
							Ea27DigitalInput3.NamePtr = CStr.Sensact.DigitalInput1;
							Ea28DigitalInput4.NamePtr = CStr.Sensact.DigitalInput2;
							Ea29DigitalInput5.NamePtr = CStr.Sensact.DigitalInput3;
							Ea30DigitalInput6.NamePtr = CStr.Sensact.DigitalInput4;
						}
					}
					
					if (McuModel == PellaNors.MCU0348M4 || McuModel == PellaNors.MCU0348M4NG)
					{
						if (MyNodeMcuMaster.CoConfSoftSpecificId.Valid && MyNodeMcuMaster.CoConfSoftSpecificId.Value==2)
						{
							Ea26DigitalInput2.NamePtr = CStr.Sensact.DigitalInput1;
							Ea27DigitalInput3.NamePtr = CStr.Sensact.DigitalInput2;
							Ea28DigitalInput4.NamePtr = CStr.Sensact.DigitalInput3;
							Ea29DigitalInput5.NamePtr = CStr.Sensact.DigitalInput4;
							Ea30DigitalInput6.NamePtr = CStr.Sensact.DigitalInput5;
							Ea31DigitalInput7.NamePtr = CStr.Sensact.DigitalInput6;
							Ea32DigitalInput8.NamePtr = CStr.Sensact.DigitalInput7;
							Ea33DigitalInput9.NamePtr = CStr.Sensact.DigitalInput8;
							Ea34DigitalInput10.NamePtr = CStr.Sensact.DigitalInput9;
							Ea35DigitalInput11.NamePtr = CStr.Sensact.DigitalInput10;
						}
					}

					// On MCU300Vdc, two battery disconnection alarms, ids 41 and 42, are created
					// Disabled with integer 0 and empty descriptions. Their names are the
					// StrPtrWithParams values themselves, parameterised with 1 and 2, rather than
					// a resolved Str as used for input 1.
					if (McuModel==PellaNors.MCU300Vdc)
					{
						Ea41Batt1Disc = new ElementAlarm(BindedEqu, 41, StrPtrWithParams.New(CStr.DcSyst.BatteryXDisconnected, 1), CStr.DcSyst.Battery, SomeEnum.SeverityType.Disabled, 0, IsEa41Battery1Disconnected,"");
						Ea42Batt2Disc = new ElementAlarm(BindedEqu, 42, StrPtrWithParams.New(CStr.DcSyst.BatteryXDisconnected, 2), CStr.DcSyst.Battery, SomeEnum.SeverityType.Disabled, 0, IsEa42Battery2Disconnected,"");
					}
					// This block sits inside the digital input section but depends only on
					// ProxyOptions.SupportRescueBranch, not on the input count. Alarms 55, 56, 60
					// and 61 match alarms 6, 7, 10 and 11 in severity, integer, null argument and
					// trailing value, but use the RescueBranchRectifiers group.
					if (ProxyOptions.SupportRescueBranch){
						Ea55DcInputFailure = new ElementAlarm(BindedEqu,55,CStr.DcSyst.RescueBranchFailure,CStr.DcSyst.RescueBranchRectifiers,SomeEnum.SeverityType.Minor,4,IsEa55DcInputFailure,
					                                     "The number of active rectifiers is equal to 0 and the number of rectifiers in AC failure is greater than 0."){Fixing = "Check AC IN connections"};
				
						Ea56DcInputPartialFailure = new ElementAlarm(BindedEqu,56,CStr.DcSyst.RescueBranchPartialFailure,CStr.DcSyst.RescueBranchRectifiers,null,SomeEnum.SeverityType.Minor,4,IsOneDcPoweredRectifierFailure,
					                                           "The number of active rectifiers is greater than 0 and the number of rectifiers in AC failure is greater than 0.  Some rectifiers are in AC Failure. It may be caused by an open breaker, a real phase failure, or by a rectifier failure.", 10){Fixing = "Check AC IN power feeding, AC IN breaker or the rectifier"};
						// Id 60 takes the same argument shape as alarm 10: Minor, integer 2, null,
						// trailing 5.
						var myAlarm60 = new ElementAlarm(BindedEqu,60, CStr.DcSyst.OneRescueBranchRectifierFailure, CStr.DcSyst.RescueBranchRectifiers, null, SomeEnum.SeverityType.Minor, 2, IsEa61MoreThanOneDcPoweredRectifierFailure,
					                                         "One dc-powered rectifier must be replaced or is not powered correctly. The DC fail alarm of the rectifier is set. The number of rectifier with DC Failure is higher than 0, there is no input failure, and the 'More Than One Rectifier Failure alarm is not set.'", 5){Fixing = "Check rectifiers"};
						Ea61MoreThanOneDcPoweredRectifierFailure = new ElementAlarm(BindedEqu, 61, CStr.DcSyst.MoreThanOneRescueBranchRectifierFailure, CStr.DcSyst.RescueBranchRectifiers, null, SomeEnum.SeverityType.Major, 1, IsEa62MoreThanOneFailuresIfEight,
					                                                   "There is no input failure and number of rescue branch rectifier failures is greater than 1.", 10){Fixing = "Check rectifiers"};
						// Alarms 201 to 205 need both SupportRescueBranch and MCU300Vdc, because
						// this check is nested inside the rescue branch block.
						if(McuModel==PellaNors.MCU300Vdc){
							// Ids 201 to 203 belong to the CStr.Specific.Specificc group and pass
							// two trailing zeros, a signature used nowhere else in this method.
							// Only id 201 sets a Fixing text.
							var myAlarm201 = new ElementAlarm(BindedEqu, 201, CStr.Specific.ApplicationNotOk, CStr.Specific.Specificc, CStr.Specific.ApplicationState, SomeEnum.SeverityType.Major, 1, IsProxyNoDataReceived,
						   "Application is not ok - no Heartbeat",0,0) {Fixing = "Sent Hearbeat"};
							var myAlarm202= new ElementAlarm(BindedEqu, 202, CStr.Specific.RescueBranchDisconnectionAllowed, CStr.Specific.Specificc, CStr.Specific.RescueBranchDisconnection, SomeEnum.SeverityType.Major, 1, IsRescueBranchDisconnectionAllowed,
						  "Rescue Branch Disconnection Allowed",0,0);
							var myAlarm203 = new ElementAlarm(BindedEqu, 203, CStr.Specific.InternalNotOk, CStr.Specific.Specificc, CStr.Specific.Internal, SomeEnum.SeverityType.Major, 1 , IsProxyDataNotSynchronized,
					                                      "Internal Not Ok",0,0);
							// Ids 204 and 205 are per-string battery test alarms named from
							// BatteryStringXTestFailed with parameters 1 and 2. They use the same
							// Battery group, BatteryTest string, Minor severity and integer 3 as
							// alarm 13.
							var myAlarm204  = new ElementAlarm(BindedEqu, 204, StrPtrWithParams.New(CStr.DcSyst.BatteryStringXTestFailed, 1), CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.SeverityType.Minor, 3, IsBatteryTest1Failed,
							                                  "The last battery string 1 test did not succeed and was not cancelled. Maybe the battery should be replaced."){Fixing = "Check battery"};
							var myAlarm205 = new ElementAlarm(BindedEqu, 205, StrPtrWithParams.New(CStr.DcSyst.BatteryStringXTestFailed, 2), CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.SeverityType.Minor, 3, IsBatteryTest2Failed,
							                                  "The last battery string 2 test did not succeed and was not cancelled. Maybe the battery should be replaced."){Fixing = "Check battery"};
						}
					}
				}
			}
		}
        #endregion InitTableAlarm
	}
}
