/*
 * Builds the DC system's alarm table by creating one ElementAlarm per monitored condition, each
 * bound to BindedEqu with an alarm index, a display name, one or two category strings, a default
 * severity, a specific severity default value, an activation rule delegate and optional
 * description and Fixing text. Alarms 1 to 11 go through Bind helpers, and the rest are built
 * inline. Which alarms exist depends on ProxyOptions flags (ModeWithMcu, McuManageBattery,
 * AmbientTemperature, HumiditySensor, NumberOfDigitalInput, SupportRescueBranch) and on McuModel.
 * The order of steps matters: digital input alarms are created first and only then renamed for
 * some MCU models and application software ids, so the renaming always writes to alarms built
 * earlier in the same call.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using AlphaModels = ZalmeMex.Models;
using PellaNors = ZalmeMex.Models.PellaNors;



using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using System.Runtime.CompilerServices;
using System.Collections;
using ZalmeMex.Devices;
using System.Drawing.Printing;
using ZalmeMex.Elements;
using static ZalmeMex.Entry.EntryDelegates;
using ZalmeMex.EquipmentProxy;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        #region Alarm
        /// <summary>
        /// NoInlining stops the JIT from folding this method into its caller, so it keeps its own
        /// frame in the call chain listed below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        // Stack trace is : for performance mesurement
        // 1) IDcSystem.SetAllAlarms()
        // 2) InitTableAlarm()
        public override void InitTableAlarm()    // function setting the alarm names and severity levels of all possible monitored equipments
        {
            // The four DC bus level alarms are bound before any option or model check, each
            // through its Bind helper with the matching Cust argument, so this method asks for
            // them in every configuration.
            BindEa01DcBusExtraLow(CustAlarmDcBusExtraLow);
            BindEa02DcBusLow(CustAlarmDcBusLow);	// Go to CustAlarmDcBusLow to define customer specific alarm
            BindEa03DcBusHigh(CustAlarmDcBusHigh);	// Go to CustAlarmDcBusHigh to define customer specific alarm
            BindEa04DcBusExtraHigh(CustAlarmDcBusExtraHigh);	// Go to CustAlarmDcBusExtraHigh to define customer specific alarm

            // Alarm 5 is bound without any condition, like alarms 1 to 4, and is given the any
            // argument as it stands.
            BindEa05DcBusVoltageSenseFailure(any);

            // Mains alarms 6 to 8 are requested only when ModeWithMcu is true; when it is false,
            // none of the mains alarms 6 to 9 are bound by this method.
            if (ProxyOptions.ModeWithMcu)
            {
                BindEa06MainsFailure(this.ea06MainsFailure);

                BindE07MainsPartialFailure(this.e07MainsPartialFailure);

                BindE08MainsLow(this.e08MainsLow);

                // Mains-high (alarm 9) needs a second condition: MCU mode must be on and the model
                // must be one of these three. Any other model in MCU mode gets alarms 6 to 8 but
                // not 9.
                if (McuModel == PellaNors.MCU30110M6     ||
                    McuModel == PellaNors.MCU3096        || 
                    McuModel == PellaNors.MCU3048M6)
                {
                    BindE09MainsHigh(this.e09mainshigh);
                }
            }

            // Rectifier failure alarms 10 and 11 are bound with no argument and no option check,
            // so they are requested for every configuration.
            Bind10OneRectifierFailure();

            BindEa11MoreThanOneRectifierFailure();

            // Alarm 12 is built inline as a Major alarm with specific default 1, and
            // NumberOfRectifierMissingRule decides when it is active. The object initializer sets
            // Fixing after the constructor has run, so any Fixing value the constructor sets is
            // replaced.
            Ea12MissingRectifiers = new ElementAlarm(BindedEqu,
                equAlarmIndex: ALARM12MissingRectifiers,
                niceName: CStrDcSys.MissingRectifiers,
                CStrEquipments.Rectifiers,
                SeverityType.Major,
                specificSeverityDefaultValue: 1,
                activationRule: NumberOfRectifierMissingRule,
                moreDescription: $"There is not enough rectifier " +
                                 $"according to the configuration parameter : 'Minimal Number Of Rectifier'")
            {
                Fixing = "Check all rectifiers are present"
            };

            // Battery alarms 13, 14, 17, 18, 19 and 20 are created only when McuManageBattery is
            // true. This method creates nothing for indices 15 and 16, so index numbers in the
            // table are not continuous.
            if (ProxyOptions.McuManageBattery)
            {
                // Unlike alarm 12, this call passes a second category string (BatteryTest) between
                // the first category and the severity. The two categories together place the alarm
                // under Battery and then under the battery test.
                Ea13BatteryLastTestFailed = new ElementAlarm(BindedEqu,
                        equAlarmIndex: ALARM13BatteryLastTestFailed,
                        niceName: CStrDcSys.BatteryLastTestFailed,
                        CStrEquipments.Battery,
                        CStrDcSys.BatteryTest,
                        SeverityType.Minor,
                        specificSeverityDefaultValue: 3,
                        activationRule: BatteryLastTestFailedRule,
                        moreDescription: $"The last battery test did not succeed and was not cancelled. " +
                                         $"Maybe the battery should be replaced. Check inside the dc system data " +
                                         $"for more information about the last test.")
                {
                    Fixing = "Check battery"
                };

                // The explicit null fills the second category slot, and hysteresisPercentage is
                // passed as 10. This is the first alarm in the method built with a non-default
                // hysteresis argument.
                Ea14BatteryOnDischarge
                    = new ElementAlarm(BindedEqu,
                        equAlarmIndex: ALARM14BatteryOnDischarge,
                        niceName: CStrDcSys.BatteryOnDischarge,
                        CStrEquipments.Battery,
                        null,
                        SeverityType.Minor,
                        specificSeverityDefaultValue: 3,
                        activationRule: BatteryOnDischargeRule,
                        moreDescription: "The battery is discharging. This means that the load is too high for the installed rectifiers. " +
                                         "This alarm is inactive when the system in AC Failure or during a battery test. There is an hysteresis " +
                                         "corresponding to battery parameter 'Is discharging current hysteresis'.",
                        hysteresisPercentage: 10)
                {
                    Fixing = "Check battery and load"
                };

                // The LVD alarm is filed under the Lvd category instead of Battery. It is Major
                // with specific default 3, whereas the other battery-managed alarms created here
                // are Minor.
                Ea17LvdOpened = new ElementAlarm(BindedEqu,
                        equAlarmIndex: ALARM17BatteryLVDisOpened,
                        niceName: CStrDcSys.BatteryLvdRelayOpen,
                        CStrDcSys.Lvd,
                        SeverityType.Major,
                        specificSeverityDefaultValue: 3,
                        activationRule: BatteryLVDOpenedRule,
                        moreDescription: "The battery Low Voltage Disconnector is open. On Systems without LVD_Status signal, " +
                                         "like MCU 1848 or MCU 1x6, the alarm is present only if the signal LVD_COM asks to open the LVD")
                {
                    Fixing = "Charge battery or replace it"
                };

                // The high and low battery temperature alarms share the Battery/Temperature
                // category pair, Minor severity and specific default 3. They differ only in index,
                // name and rule (BattTempHighRule and BattTempLowRule).
                Ea18BatteryTemperatureHigh = new ElementAlarm(BindedEqu,
                equAlarmIndex: ALARM18BatteryTempTooHigh,
                niceName: CStrDcSys.BatteryTemperatureTooHigh,
                CStrEquipments.Battery,
                CStrSensAct.Temperature,
                SeverityType.Minor,
                specificSeverityDefaultValue: 3,
                activationRule: BattTempHighRule,
                moreDescription: "The temperature of the battery is too high and is " +
                                 "greater than -600 units." +
                                 "  There is an hysteresis corresponding to battery parameter " +
                                 "'Temperature hysteresis'.")
                {
                    Fixing = "Check battery temperature"
                };

                // This is the low-temperature counterpart of alarm 18. Whether it fires is decided
                // only by BattTempLowRule; the limits quoted in the description are text and are
                // not checked here.
                Ea19BatteryTemperatureLow = new ElementAlarm(BindedEqu,
                equAlarmIndex: ALARM19BatteryTempTooLow,
                niceName: CStrDcSys.BatteryTemperatureTooLow,
                CStrEquipments.Battery,
                CStrSensAct.Temperature,
                SeverityType.Minor,
                specificSeverityDefaultValue: 3,
                activationRule: BattTempLowRule,
                moreDescription: "The temperature of the battery is too low and is " +
                                 "greater than -600 units." +
                                 "  There is an hysteresis corresponding to battery parameter " +
                                 "'Temperature hysteresis'.")
                {
                    Fixing = "Check battery temperature"
                };

                // The sensor-failure alarm completes the battery temperature group in the same
                // Battery/Temperature categories. It is created in the same McuManageBattery
                // block, so the three temperature alarms exist or are missing together.
                Ea20BatteryTemperatureSensorFailure
                    = new ElementAlarm(BindedEqu,
                    equAlarmIndex: ALARM20BatteryTempSenseFail,
                    niceName: CStrDcSys.BatteryTemperatureSensorFail,
                    CStrEquipments.Battery,
                    CStrSensAct.Temperature,
                    SeverityType.Minor,
                    specificSeverityDefaultValue: 3,
                    activationRule: BattTempSensorFailRule,
                    moreDescription: "The battery temperature sensor (NTC) value is inferior to -500 units " +
                                     "or superior to 300 units meaning that it is not connected or defective.")
                {
                    Fixing = "Check battery sensor"
                };
            }

            // Ambient temperature alarms 21 to 23 are created only when the AmbientTemperature
            // option is set. All three use the Sensors/Temperature categories, Minor severity and
            // specific default 0.
            if (ProxyOptions.AmbientTemperature)
            {
                // Alarm 21 has no object initializer, so Fixing is not set here for it, unlike
                // alarms 22 and 23. Its rule is the AmbientTemperatureHighAlarm delegate on this
                // instance.
                Ea21AmbientTemperatureHigh = new ElementAlarm(BindedEqu,
                        equAlarmIndex: ALARM21AmbientTempTooHigh,
                        niceName: CStrDcSys.AmbientTemperatureTooHigh,
                        CStrSensAct.Sensors,
                        CStrSensAct.Temperature,
                        SeverityType.Minor,
                        specificSeverityDefaultValue: 0,
                        activationRule: this.AmbientTemperatureHighAlarm,
                        moreDescription: "The ambient temperature is too high and is " +
                                         "greater than -600 units." +
                                         "  There is an hysteresis corresponding to parameter " +
                                         "'Ambient temperature hysteresis'." +
                                         "  This alarm is only activated on MCU master types " +
                                         "30110, 3096, 30125, 0024, 0948, 0548, 0348, 0948 " +
                                         "and 3048M6.");

                // The low ambient alarm mirrors alarm 21 and uses AmbientTemperatureLowAlarm as
                // its rule. Here Fixing is set through the initializer.
                Ea22AmbientTemperatureLow = new ElementAlarm(BindedEqu,
                        equAlarmIndex: ALARM22AmbientTempTooLow,
                        niceName: CStrDcSys.AmbientTemperatureTooLow,
                        CStrSensAct.Sensors,
                        CStrSensAct.Temperature,
                        SeverityType.Minor,
                        specificSeverityDefaultValue: 0,
                        activationRule: this.AmbientTemperatureLowAlarm,
                        moreDescription: "The ambient temperature is too low and is " +
                                         "greater than -600 units." +
                                         "  There is an hysteresis corresponding to parameter " +
                                         "'Ambient temperature hysteresis'." +
                                         "  This alarm is only activated on MCU master types " +
                                         "30110, 3096, 30125, 0024, 0948, 0548, 0348, 0948 " +
                                         "and 3048M6.")
                {
                    Fixing = "Check ambient temperature"
                };

                // The ambient sensor-failure alarm uses AmbientTemperatureSenseError as its
                // activation rule. Its categories match alarms 21 and 22.
                Ea23AmbientTemperatureSensorFailure
                    = new ElementAlarm(BindedEqu,
                        equAlarmIndex: ALARM23AmbientTempSenseFail,
                        niceName: CStrDcSys.AmbientTemperatureSensorFail,
                        CStrSensAct.Sensors,
                        CStrSensAct.Temperature,
                        SeverityType.Minor,
                        specificSeverityDefaultValue: 0,
                        activationRule: this.AmbientTemperatureSenseError,
                        moreDescription: "The ambiant temperature sensor (NTC) value is " +
                                         "inferior to -500 units meaning that it is " +
                                         "not connected or defective.")
                {
                    Fixing = "Check ambient sensor"
                };
            }

            // Humidity alarm 24 exists only when HumiditySensor is set. It is Major with specific
            // default 0 and is filed under Sensors/Humidity, and no Fixing text is given.
            if (ProxyOptions.HumiditySensor)
            {
                Ea24HumidityOutOfRange = new ElementAlarm(BindedEqu,
                        equAlarmIndex: ALARM24HumidityOutOfRange,
                        niceName: CStrDcSys.HumidityOutOfRange,
                        CStrSensAct.Sensors,
                        CStrDcSys.Humidity,
                        SeverityType.Major,
                        specificSeverityDefaultValue: 0,
                        activationRule: this.HumidityRelAlarm,
                        moreDescription: "The humidity is not comprised between a lower limit, " +
                                         "corresponding to configuration parameter " +
                                         "'Humidity Low', and a upper limit, corresponding to " +
                                         "configuration parameter 'Humidity High'." +
                                         "  There is an hysteresis corresponding to configuration parameter " +
                                         "'Humidity Hysteresis'."
                                         + "  This alarm is only active in MCU master types 0548.");
            }

            {
                {
                    #region 25

                    // The alarm for digital input n (index 24 + n) is created only when
                    // NumberOfDigitalInput is greater than n - 1. For example, a value of 3
                    // creates alarms 25, 26 and 27 and leaves 28 to 35 unassigned by this method.
                    if (ProxyOptions.NumberOfDigitalInput > 0)
                    {
                        // Inputs 1 and 2 start with breaker-open names. From input 3 onward,
                        // alarms use the generic numbered DigitalInputX label.
                        IStrPtr d1niceName = CStrDcSys.DistributionBreakerOpen;
                        IStrPtr d1typeInfo = CStrSensAct.DigitalInputs;
                        // On MCU300Vdc, input 1 is relabelled as LVD 1 open through WithParams(1),
                        // replacing the distribution breaker name chosen just above.
                        if (McuModel == PellaNors.MCU300Vdc)
                        {
                            d1niceName = CStrDcSys.LvdxOpen.WithParams(1);
                        }

                        // The arguments here are positional: index, name, category, severity
                        // Major, specific default 1 and the digital1alarm rule. The description
                        // says the rule compares the input with the configured alarm value.
                        Ea25DigitalInput1 = new ElementAlarm(BindedEqu,
                            ALARM25DigitalInput1, d1niceName, d1typeInfo,
                            SeverityType.Major, 1, this.digital1alarm,
                            moreDescription: "This alarm is related to digital input 1.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                        {
                            Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                        };
                    }

#endregion

#region 26

                    {
                        #region 26

                        // Input 2 requires at least two configured digital inputs. Its alarm is
                        // Minor with specific default 2, unlike input 1, which is Major with
                        // specific default 1.
                        if (ProxyOptions.NumberOfDigitalInput > 1)
                        {
                            // The battery breaker name is the default for input 2, and MCU300Vdc
                            // replaces it below with LVD 2 open.
                            IStrPtr d2niceName = CStrDcSys.BatteryBreakerOpen;
                            IStrPtr d2typeInfo = CStrSensAct.DigitalInputs;
                            if (McuModel == PellaNors.MCU300Vdc)
                            {
                                // WithParams(2) fills the LVD number, so alarms 25 and 26 on
                                // MCU300Vdc read as LVD 1 and LVD 2.
                                d2niceName = CStrDcSys.LvdxOpen.WithParams(2);
                            }

                            // Input 2's alarm uses the digital2alarm rule and the same generic
                            // Fixing text as the other digital inputs.
                            Ea26DigitalInput2 = new ElementAlarm(BindedEqu,
                                ALARM26DigitalInput2, d2niceName, d2typeInfo,
                                SeverityType.Minor, 2, this.digital2alarm,
                                moreDescription: "This alarm is related to digital input 2.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };
                        }

#endregion

#region 27

                        // From input 3 onward, each alarm starts as SeverityType.Disabled with
                        // specific default 0. It stays inactive in severity until something else
                        // changes its SeverityType.
                        if (ProxyOptions.NumberOfDigitalInput > 2)
                        {
                            // The name comes from DigitalInputX.WithParams(3), so the label
                            // carries the input number and not a function.
                            Ea27DigitalInput3 = new ElementAlarm(BindedEqu,
                                ALARM27DigitalInput3, CStrSensAct.DigitalInputX.WithParams(3), CStrSensAct.DigitalInputs,
                                SeverityType.Disabled, 0, this.digital3alarm,
                                moreDescription: "This alarm is related to digital input 3.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };
                        }

#endregion

#region 28

                        // Input 4 is created only when more than three digital inputs are
                        // configured, and its rule is digital4alarm.
                        if (ProxyOptions.NumberOfDigitalInput > 3)
                        {
                            Ea28DigitalInput4 = new ElementAlarm(BindedEqu,
                                ALARM28DigitalInput4, CStrSensAct.DigitalInputX.WithParams(4), CStrSensAct.DigitalInputs,
                                SeverityType.Disabled, 0,
                                this.digital4alarm,
                                moreDescription: "This alarm is related to digital input 4.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };
                        }

#endregion

#region 29

                        // Input 5 follows the same Disabled, specific default 0 pattern, with the
                        // digital5alarm rule.
                        if (ProxyOptions.NumberOfDigitalInput > 4)
                        {
                            Ea29DigitalInput5 = new ElementAlarm(BindedEqu,
                                ALARM29DigitalInput5, CStrSensAct.DigitalInputX.WithParams(5), CStrSensAct.DigitalInputs,
                                SeverityType.Disabled, 0, digital5alarm,
                                moreDescription: "This alarm is related to digital input 5.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };
                        }

#endregion

#region 30

                        // Input 6 needs NumberOfDigitalInput above 5. Because of that, the MCU1X6
                        // block inside can rely on both Ea29 and Ea30 having been built in this
                        // call.
                        if (ProxyOptions.NumberOfDigitalInput > 5)
                        {
                            Ea30DigitalInput6 = new ElementAlarm(BindedEqu,
                                ALARM30DigitalInput6, CStrSensAct.DigitalInputX.WithParams(6), CStrSensAct.DigitalInputs,
                                SeverityType.Disabled, 0, digital6alarm,
                                moreDescription: "This alarm is related to digital input 6.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };

                            // On MCU1X6, inputs 5 and 6 are set to Disabled again after
                            // construction. Any future change to their constructor severity is
                            // therefore overridden on this model.
                            if (McuModel == PellaNors.MCU1X6)
                            {
                                Ea29DigitalInput5.SeverityType = SeverityType.Disabled;
                                Ea30DigitalInput6.SeverityType = SeverityType.Disabled;
                            }
                        }

#endregion

#region 31


                        // Input 7 uses named arguments for the index, name, specific default and
                        // rule. Its values follow the same pattern as inputs 3 to 6.
                        if (ProxyOptions.NumberOfDigitalInput > 6)
                        {
                            Ea31DigitalInput7 = new ElementAlarm(BindedEqu, 
                                    equAlarmIndex: ALARM31DigitalInput7, 
                                    niceName: CStrSensAct.DigitalInputX.WithParams(7), 
                                    CStrSensAct.DigitalInputs, 
                                    SeverityType.Disabled, 
                                    specificSeverityDefaultValue: 0, 
                                    activationRule: digital7alarm, 
                                    moreDescription: "This alarm is related to digital input 7.  This alarm is " +
                                                     "activated if digital input value is different to configuration " +
                                                     "parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };
                        }

#endregion

#region 32

                        // Input 8 needs NumberOfDigitalInput above 7, which also guarantees that
                        // input 7's alarm was built just above.
                        if (ProxyOptions.NumberOfDigitalInput > 7)
                        {
                            Ea32DigitalInput8 = new ElementAlarm(BindedEqu,
                                ALARM32DigitalInput8, CStrSensAct.DigitalInputX.WithParams(8), 
                                CStrSensAct.DigitalInputs,
                                SeverityType.Disabled, 0,
                                digital8alarm,
                                moreDescription: "This alarm is related to digital input 8.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };

                            // On MCU1X6, inputs 7 and 8 are forced to Disabled after both exist,
                            // in the same way as inputs 5 and 6 above.
                            if (McuModel == PellaNors.MCU1X6)
                            {
                                this.Ea31DigitalInput7.SeverityType = SeverityType.Disabled;
                                this.Ea32DigitalInput8.SeverityType = SeverityType.Disabled;
                            }
                        }

#endregion

#region 33

                        // Input 9 is created only when more than eight inputs are configured, and
                        // the digital9alarm rule drives it.
                        if (ProxyOptions.NumberOfDigitalInput > 8)
                        {
                            Ea33DigitalInput9 = new ElementAlarm(BindedEqu,
                                equAlarmIndex: ALARM33DigitalInput9, 
                                niceName: CStrSensAct.DigitalInputX.WithParams(9), 
                                CStrSensAct.DigitalInputs, 
                                SeverityType.Disabled, 
                                specificSeverityDefaultValue: 0, 
                                activationRule: this.digital9alarm, 
                                moreDescription: "This alarm is related to digital input 9.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };
                        }

#endregion

#region 34

                        // Input 10 needs NumberOfDigitalInput above 9 and uses the digital10alarm
                        // rule.
                        if (ProxyOptions.NumberOfDigitalInput > 9)
                        {
                            Ea34DigitalInput10 = new ElementAlarm(BindedEqu,
                                equAlarmIndex: ALARM34DigitalInput10, 
                                niceName: CStrSensAct.DigitalInputX.WithParams(10), 
                                CStrSensAct.DigitalInputs,
                                SeverityType.Disabled, 
                                specificSeverityDefaultValue: 0, 
                                activationRule: this.digital10alarm, 
                                moreDescription: "This alarm is related to digital input 10.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };
                        }

#endregion

#region 35

                        // Input 11 is the last digital input alarm (index 35) and needs
                        // NumberOfDigitalInput above 10.
                        if (ProxyOptions.NumberOfDigitalInput > 10)
                        {
                            Ea35DigitalInput11 = new ElementAlarm(BindedEqu, 
                                equAlarmIndex: ALARM35DigitalInput11, 
                                niceName: CStrSensAct.DigitalInputX.WithParams(11), 
                                CStrSensAct.DigitalInputs, 
                                SeverityType.Disabled, 
                                specificSeverityDefaultValue: 0, 
                                activationRule: digital11alarm, 
                                moreDescription: "This alarm is related to digital input 11.  This alarm is activated if digital input value is different to configuration parameter 'Digital Input Alarm Value'")
                            {
                                Fixing = "!!This alarm is specific to the system configuration!! -> check the corresponding entry"
                            };
                        }

#endregion

#region Ventilation

                        // On the two 0948M4 models running the ventilation control application,
                        // labels shift down by one. The alarm for input 2 is shown as input 1, and
                        // so on up to input 11 shown as input 10; input 1's alarm keeps its
                        // breaker name. These writes dereference Ea26 to Ea35, which this method
                        // assigns only when NumberOfDigitalInput is above 10 for Ea35.
                        if (McuModel == PellaNors.MCU0948M4   || 
                            McuModel == PellaNors.MCU0948M4Ng )
                        {
                            // Valid is tested first, and && skips the Value comparison when it is
                            // false. Renaming therefore happens only when a specific software id
                            // has been received and it matches VentilationControl cast to byte.
                            if (MyNodeMcuMaster.CoConfSoftSpecificId.Valid == true 
                                && 
                                MyNodeMcuMaster.CoConfSoftSpecificId.Value == (byte)ApplicationSoftMcu.VentilationControl)
                            {
                                Ea26DigitalInput2.NamePtr = CStrSensAct.DigitalInputX.WithParams(1);
                                Ea27DigitalInput3.NamePtr = CStrSensAct.DigitalInputX.WithParams(2);
                                Ea28DigitalInput4.NamePtr = CStrSensAct.DigitalInputX.WithParams(3);
                                Ea29DigitalInput5.NamePtr = CStrSensAct.DigitalInputX.WithParams(4);
                                Ea30DigitalInput6.NamePtr = CStrSensAct.DigitalInputX.WithParams(5);
                                Ea31DigitalInput7.NamePtr = CStrSensAct.DigitalInputX.WithParams(6);
                                Ea32DigitalInput8.NamePtr = CStrSensAct.DigitalInputX.WithParams(7);
                                Ea33DigitalInput9.NamePtr = CStrSensAct.DigitalInputX.WithParams(8);
                                Ea34DigitalInput10.NamePtr = CStrSensAct.DigitalInputX.WithParams(9);
                                Ea35DigitalInput11.NamePtr = CStrSensAct.DigitalInputX.WithParams(10);
                            }
                        }

#endregion

                        // With the AddOn application on 0948M4, only inputs 3 to 6 are relabelled
                        // as inputs 1 to 4, and alarms 25 and 26 keep their breaker names. Because
                        // the id can hold only one value, at most one of the two 0948 blocks
                        // renames anything.
                        if (McuModel == PellaNors.MCU0948M4   ||
                            McuModel == PellaNors.MCU0948M4Ng)
                        {
                            if (MyNodeMcuMaster.CoConfSoftSpecificId.Valid == true 
                                && 
                                MyNodeMcuMaster.CoConfSoftSpecificId.Value == (byte)ApplicationSoftMcu.AddOn)
                            {
                                Ea27DigitalInput3.NamePtr = CStrSensAct.DigitalInputX.WithParams(1);
                                Ea28DigitalInput4.NamePtr = CStrSensAct.DigitalInputX.WithParams(2);
                                Ea29DigitalInput5.NamePtr = CStrSensAct.DigitalInputX.WithParams(3);
                                Ea30DigitalInput6.NamePtr = CStrSensAct.DigitalInputX.WithParams(4);
                            }
                        }

                        // On 0348M4, the ventilation application gets the same four-label shift
                        // (inputs 3 to 6 shown as 1 to 4) that 0948M4 uses for AddOn.
                        if (McuModel == PellaNors.MCU0348M4   ||
                            McuModel == PellaNors.MCU0348M4Ng )
                        {
                            if (MyNodeMcuMaster.CoConfSoftSpecificId.Valid == true 
                                && 
                                MyNodeMcuMaster.CoConfSoftSpecificId.Value == (byte)ApplicationSoftMcu.VentilationControl)
                            {
                                Ea27DigitalInput3.NamePtr = CStrSensAct.DigitalInputX.WithParams(1);
                                Ea28DigitalInput4.NamePtr = CStrSensAct.DigitalInputX.WithParams(2);
                                Ea29DigitalInput5.NamePtr = CStrSensAct.DigitalInputX.WithParams(3);
                                Ea30DigitalInput6.NamePtr = CStrSensAct.DigitalInputX.WithParams(4);
                            }
                        }

                        // On 0348M4 with AddOn, the full shift of inputs 2 to 11 to labels 1 to 10
                        // is applied. This is the mapping that 0948M4 uses for ventilation, so the
                        // two applications swap mappings between the model families.
                        if (McuModel == PellaNors.MCU0348M4  ||
                            McuModel == PellaNors.MCU0348M4Ng)
                        {
                            if (MyNodeMcuMaster.CoConfSoftSpecificId.Valid == true 
                                && 
                                MyNodeMcuMaster.CoConfSoftSpecificId.Value == (byte)ApplicationSoftMcu.AddOn)
                            {
                                Ea26DigitalInput2.NamePtr = CStrSensAct.DigitalInputX.WithParams(1);
                                Ea27DigitalInput3.NamePtr = CStrSensAct.DigitalInputX.WithParams(2);
                                Ea28DigitalInput4.NamePtr = CStrSensAct.DigitalInputX.WithParams(3);
                                Ea29DigitalInput5.NamePtr = CStrSensAct.DigitalInputX.WithParams(4);
                                Ea30DigitalInput6.NamePtr = CStrSensAct.DigitalInputX.WithParams(5);
                                Ea31DigitalInput7.NamePtr = CStrSensAct.DigitalInputX.WithParams(6);
                                Ea32DigitalInput8.NamePtr = CStrSensAct.DigitalInputX.WithParams(7);
                                Ea33DigitalInput9.NamePtr = CStrSensAct.DigitalInputX.WithParams(8);
                                Ea34DigitalInput10.NamePtr = CStrSensAct.DigitalInputX.WithParams(9);
                                Ea35DigitalInput11.NamePtr = CStrSensAct.DigitalInputX.WithParams(10);
                            }
                        }

                        // MCU300Vdc adds battery-disconnected alarms 41 and 42 for batteries 1 and
                        // 2. Both start Disabled with specific default 0 and no description or
                        // Fixing. They do not depend on NumberOfDigitalInput, although they sit in
                        // the same block.
                        if (McuModel == PellaNors.MCU300Vdc)
                        {
                            Ea41Batt1Disc = new ElementAlarm(BindedEqu,
                              ALARM41BatteryDisconnected,
                              CStrDcSys.BatteryXDisconnected.WithParams(1), CStrEquipments.Battery,
                              SeverityType.Disabled, 0,
                              this.batt1disconnected);

                            Ea42Batt2Disc = new ElementAlarm(BindedEqu,
                              ALARM42BatteryDisconnected,
                              CStrDcSys.BatteryXDisconnected.WithParams(2), CStrEquipments.Battery,
                              SeverityType.Disabled, 0,
                              this.batt2disconnected);
                        }

                        // Rescue branch alarms 55, 56, 60 and 61 are created only when
                        // SupportRescueBranch is set. All four are filed under the
                        // RescueBranchRectifiers category.
                        if (ProxyOptions.SupportRescueBranch)
                        {
                            // Alarm 55 is Minor with specific default 4, and its rule is
                            // ea55DcInputFailure. The initializer that sets Fixing follows the
                            // closing parenthesis of the constructor call.
                            Ea55DcInputFailure = new ElementAlarm(BindedEqu,
                                equAlarmIndex: ALARM55RescueBranchSource, 
                                niceName: CStrDcSys.RescueBranchFailure, 
                                CStrDcSys.RescueBranchRectifiers, 
                                SeverityType.Minor, 
                                specificSeverityDefaultValue: 4, 
                                activationRule: this.ea55DcInputFailure, 
                                moreDescription: "The number of active rectifiers is equal to 0 and the number of rectifiers "  +
                                                 "in AC failure is greater than 0.")
                                                 {Fixing = "Check AC IN connections"};

                            // Alarm 56 passes null as its second category so that
                            // hysteresisPercentage 10 can follow. This matches the argument shape
                            // of the battery discharge alarm.
                            Ea56DcInputPartialFailure = new ElementAlarm(BindedEqu,
                                equAlarmIndex: ALARM56RescueBranchPart,
                                niceName: CStrDcSys.RescueBranchPartialFailure,
                                CStrDcSys.RescueBranchRectifiers,
                                null,
                                SeverityType.Minor,
                                specificSeverityDefaultValue: 4,
                                activationRule: this.ea56DcInputPartialFailure,
                                moreDescription: "The number of active rectifiers is greater than 0 and "  +
                                                 "the number of rectifiers in AC failure is greater than 0.  " +
                                                 "Some rectifiers are in AC Failure. It may be caused by an open breaker, " +
                                                 "a real phase failure, or by a rectifier failure.",
                                hysteresisPercentage: 10)
                                {Fixing = "Check AC IN power feeding, AC IN breaker or the rectifier"};

                            // Alarm 60 covers a single rescue branch rectifier failure: Minor,
                            // specific default 2, with a smaller hysteresis of 5 than the other
                            // rescue branch alarms.
                            ElementAlarm oneRescueBranchRectifierFailure = new ElementAlarm(BindedEqu,
                                equAlarmIndex: ALARM60RescueBranchOneRectFail,
                                niceName: CStrDcSys.OneRescueBranchRectifierFailure,
                                CStrDcSys.RescueBranchRectifiers,
                                null,
                                SeverityType.Minor,
                                specificSeverityDefaultValue: 2,
                                activationRule: this.ea60OneRescueBranchRectifierFailure,
                                moreDescription: "One dc-powered rectifier must be replaced or is not powered correctly. The DC fail alarm of the " +
                                                 "rectifier is set. The number of rectifier with DC Failure is higher than 0, there is no input failure, " +
                                                 "and the 'More Than One Rectifier Failure alarm is not set.'",
                                hysteresisPercentage: 5)
                                {Fixing = "Check rectifiers"};

                            // Alarm 61 is the Major counterpart of alarm 60, for more than one
                            // failed rescue branch rectifier, with specific default 1 and
                            // hysteresis 10.
                            ElementAlarm moreThanOneRescueBranchRectifierFailure = new ElementAlarm(BindedEqu,
                                equAlarmIndex: ALARM61RescueBranchMoreOneRectFail,
                                niceName: CStrDcSys.MoreThanOneRescueBranchRectifierFailure,
                                CStrDcSys.RescueBranchRectifiers,
                                null,
                                SeverityType.Major,
                                specificSeverityDefaultValue: 1,
                                activationRule: this.ea61MoreThanOneRescueBranchRectifierFailure, 
                                moreDescription: "There is no input failure and number of rescue branch rectifier failures is greater than 1.",
                                hysteresisPercentage: 10){Fixing = "Check rectifiers"};

                            // Only MCU300Vdc systems with rescue branch support get alarms 201 to
                            // 205. Their indices are written as literal numbers instead of ALARM
                            // constants, so the numbering above 200 is set directly in this block.
                            if (McuModel == PellaNors.MCU300Vdc)
                            {
                                // Alarm 201 passes both hysteresisPercentage and
                                // delayTimeTcyclesBeforeActivating as 0, so no delay is given here
                                // before activation. It is filed under the Specificc and
                                // ApplicationState categories.
                                ElementAlarm applicationNotOk = new ElementAlarm(BindedEqu,
                                    equAlarmIndex: 201,
                                    niceName: CStrDcSys.ApplicationNotOk,
                                    CStrDcSys.Specificc,
                                    CStrDcSys.ApplicationState,
                                    SeverityType.Major,
                                    specificSeverityDefaultValue: 1,
                                    activationRule: this.ea201ApplicationNotOk,
                                    moreDescription: "Application is not ok - no Heartbeat",
                                    hysteresisPercentage: 0, delayTimeTcyclesBeforeActivating: 0){Fixing = "Sent Hearbeat"};

                                // Alarm 202 uses the same zero hysteresis and zero delay and is
                                // Major with specific default 1. Its rule is
                                // ea202RescueBranchDisconnectionAllowed.
                                new ElementAlarm(BindedEqu,
                                    equAlarmIndex: 202,
                                    niceName: CStrDcSys.RescueBranchDisconnectionAllowed,
                                    CStrDcSys.Specificc,
                                    CStrDcSys.RescueBranchDisconnection,
                                    SeverityType.Major,
                                    specificSeverityDefaultValue: 1,
                                    activationRule: this.ea202RescueBranchDisconnectionAllowed,
                                    moreDescription: "Rescue Branch Disconnection Allowed",
                                    hysteresisPercentage: 0, delayTimeTcyclesBeforeActivating: 0);

                                // Alarm 203 follows the same pattern under the Specificc and
                                // Internal categories, with the ea203InternalNotOk rule.
                                new ElementAlarm(BindedEqu,
                                    equAlarmIndex: 203,
                                    niceName: CStrDcSys.InternalNotOk,
                                    CStrDcSys.Specificc,
                                    CStrDcSys.Internal,
                                    SeverityType.Major,
                                    specificSeverityDefaultValue: 1,
                                    activationRule: this.ea203InternalNotOk,
                                    moreDescription: "Internal Not Ok",
                                    hysteresisPercentage: 0, delayTimeTcyclesBeforeActivating: 0);

                                // Alarms 204 and 205 report battery string test failures. They use
                                // the same Battery/BatteryTest category pair, Minor severity and
                                // specific default 3 as alarm 13, with the string number supplied
                                // by WithParams.
                                ElementAlarm batteryString1TestFailed = new ElementAlarm(BindedEqu,
                                    equAlarmIndex: 204,
                                    niceName: CStrDcSys.BatteryStringXTestFailed.WithParams(1),
                                    CStrEquipments.Battery,
                                    CStrDcSys.BatteryTest,
                                    SeverityType.Minor,
                                    specificSeverityDefaultValue: 3,
                                    activationRule: this.ea204BatteryString1TestFailed,
                                    moreDescription: "The last battery string 1 test did not succeed and was not cancelled. Maybe the battery should be replaced.")
                                    {Fixing = "Check battery"};

                                // String 2 differs from string 1 only in its index, its WithParams
                                // argument and the ea205BatteryString2TestFailed rule.
                                ElementAlarm batteryString2TestFailed = new ElementAlarm(BindedEqu,
                                    equAlarmIndex: 205,
                                    niceName: CStrDcSys.BatteryStringXTestFailed.WithParams(2),
                                    CStrEquipments.Battery,
                                    CStrDcSys.BatteryTest,
                                    SeverityType.Minor,
                                    specificSeverityDefaultValue: 3,
                                    activationRule: this.ea205BatteryString2TestFailed,
                                    moreDescription: "The last battery string 2 test did not succeed and was not cancelled. Maybe the battery should be replaced.")
                                    {Fixing = "Check battery"};
                            }
                        }
                    }
#endregion
                }
            }
        }
        #endregion 
    }
}
