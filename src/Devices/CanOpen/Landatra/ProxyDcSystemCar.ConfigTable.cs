/*
 * Builds the configuration table of a DC system proxy. InitTableConfig creates one ElementConfig
 * per configuration entry, each tied to BindedEqu and numbered by its CF number, and which entries
 * exist depends on the ProxyOptions flags and on McuModel. Most numeric entries pair a getter that
 * returns a DcSysModel field's InterOfCf with a setter that writes that field's UserWanted and
 * then calls its Control. String and choice entries go through the model's OutForCfGet and
 * InForCfSet pair instead, while PLC-style entries hand an existing field or member straight to
 * the constructor. Some entries are built by Bind… and Ec… helper methods called from here, and
 * the method ends by calling MyDcSystem.AddStandardEquipmentConfig and then adding the event table
 * length entry, CF 602.
 */
using System;
using System.Windows.Forms;
using ZalmeMex.Devices;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features;
using ZalmeMex.Features.Files;
using ZalmeMex.EquipmentProxy;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        #region Private methods
        /// <summary>
        /// Creates the configuration entries in ascending CF order, checking each group's option
        /// flags as it goes. NoInlining stops the JIT from inlining this method into its caller, so
        /// it keeps its own stack frame. Each call builds new ElementConfig objects and overwrites
        /// the _ec… and Ec… fields it assigns. Many entries are created without being assigned, and
        /// this method never refers to those objects again. A field whose group is switched off is
        /// not touched here, so it keeps whatever value it held before the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void InitTableConfig()
        {
            #region 01..09 Bus Voltage Configuration Table
            // CF 01 is only added when the proxy runs with an MCU or in full CAN mode. With both
            // flags false, the bus voltage table starts at CF 02.
            if (ProxyOptions.ModeWithMcu || ProxyOptions.ModeFullCan)
            {
                BindCf01DcBusVotageAt25();
            }

            // CF 02 to CF 09 are bound in every mode, one helper per CF number, in ascending
            // order.
            BindCf02DcBusVoltageExtraLow();
            BindCf03DcBusVoltageExtraLowHyst();
            BindCf04DcBusVoltageLow();
            BindCf05DcBusVoltageLowHyst();
            BindCf06DcBusVoltageHigh();
            BindCf07DcBusVoltageHighHyst();
            BindCf08DcBusVoltageExtraHigh();
            BindCf09DcBusVoltageExtraHighHyst();
            #endregion

            #region 10..19 Voltage disconnection table
            // The two LVD entries, CF 10 and CF 11, exist only when the MCU manages the battery.
            // When it does not, _ecLvdDisconnectVoltage and _ecLvdDisconnectDelay are not assigned
            // by this method.
            if (ProxyOptions.McuManageBattery)
            {
                // Standard numeric entry. The getter sets ec to OK and returns the field's
                // InterOfCf, and the setter stores the value in UserWanted and then runs Control.
                // Both delegates read DcSysModel when they are invoked, so they follow whatever
                // DcSysModel refers to at that moment. SomeFunctions.Range, by contrast, is called
                // only once, here, from the Min, Max and current model objects.
                this._ecLvdDisconnectVoltage = new ElementConfig(BindedEqu, 10, CStr.CStrDcSys.LvdDisconnectVoltage, CStr.CStrDcSys.Lvd, null, SomeEnum.Unit.V, delegate(ref ErrCode ec)
                {
                    #region InterParser
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigVbus.LvdDisconnectVoltage.InterOfCf;
                    #endregion
                }, delegate(float value)
                {
                    #region InterParser
                    string sError;
                    // UserWanted is written before Control runs, so Control works on this request
                    // and not on the previous one.
                    DcSysModel.MyConfigVbus.LvdDisconnectVoltage.UserWanted = value;
                    DcSysModel.MyConfigVbus.LvdDisconnectVoltage.Control(out sError);
                    // True is returned whatever Control puts in sError. The message is never read,
                    // so the caller gets no sign from this setter that a value was refused.
                    return true;
                    #endregion
                }, "The dc bus voltage under which the battery must be disconnected of the bus. This allows preserving the battery life. The load will be unpowered. This value has to be lower than the Battery test end voltage (CF70)", SomeFunctions.Range(DcSysModel.MyConfigVbusMin.LvdDisconnectVoltage, DcSysModel.MyConfigVbusMax.LvdDisconnectVoltage, DcSysModel.MyConfigVbus.LvdDisconnectVoltage));
                
                // CF 11 is stored as whole seconds in LvdDisconnectDelaySeconds, while the table
                // exchanges a float.
                this._ecLvdDisconnectDelay = new ElementConfig(BindedEqu, 11, CStr.CStrDcSys.LvdDisconnectDelay, CStr.CStrDcSys.Lvd, null, SomeEnum.Unit.Second, delegate(ref ErrCode ec)
                {
                    #region InterParser
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds.InterOfCf;
                    #endregion
                }, delegate(float value)
                {
                    #region InterParser
                    string sError;
                    // Adding 0.9 before the truncating cast rounds up any fraction of 0.1 or more.
                    // For example, 2.2 gives 3.1 and then 3, while 2.05 gives 2.95 and then 2.
                    DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds.UserWanted = (int)(value + 0.9f);
                    DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds.Control(out sError);
                    return true;
                    #endregion
                }, "The delay in second before disconnecting the battery if the dc bus voltage is under the configured disconnected voltage. This avoids disconnection during a low bus transient.", SomeFunctions.Range(DcSysModel.MyConfigVbusMin.LvdDisconnectDelaySeconds, DcSysModel.MyConfigVbusMax.LvdDisconnectDelaySeconds, DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds));
            }
            #endregion

            #region 15..19 Battery type table
            // CF 15 needs both battery management and NiMh support. If either flag is false,
            // EcBatteryType is not assigned here.
            if (ProxyOptions.McuManageBattery && ProxyOptions.McuSupportNiMh)
            {
                // The getter passes ec by ref to OutForCfGet, so the error code comes from the
                // model and is not set to OK here. The range argument is null because the accepted
                // values come from the choice list below.
                this.EcBatteryType = new ElementConfig(BindedEqu, 15, CStr.CStrBattery.BatteryType, CStr.CStrEquipments.Battery, null, SomeEnum.Unit.None, delegate(ref ErrCode ec)
                {
                    #region InterParser
                    return DcSysModel.MyConfigBattery.BatteryChemistry.OutForCfGet(ref ec);
                    #endregion
                }, delegate(string value)
                {
                    string stre;
                    // Unlike the numeric setters, this one returns InForCfSet's own result, so a
                    // refused string reaches the caller as false. The message in stre is dropped.
                    return DcSysModel.MyConfigBattery.BatteryChemistry.InForCfSet(value, out stre);
                }, "Type of the battery", null, LicInfo.Battery)
                    {
                        // These assignments in the object initializer run only after the
                        // ElementConfig constructor has returned. Code inside the constructor
                        // therefore sees neither GetArrayOfChoices nor ImpactOtherElements.
                        GetArrayOfChoices = delegate(ref ErrCode ec)
                        {
                            #region GetDelegate

                            // The choice list is built again on every call through
                            // ArraysOfChoices.BatteryType, with ec passed through.
                            return ArraysOfChoices.BatteryType(ref ec);

                            #endregion
                        },
                        ImpactOtherElements = true
                    };
            }
            #endregion

            #region 20..29 Temperature configuration table
            // CF 21 to CF 23 are bound by helpers, and only when the MCU manages the battery.
            if (ProxyOptions.McuManageBattery)
            {
                Ec21TemperatureCompensationSlope();
                Ec22MaximumPositiveTemperatureCompensation();
                Ec23MaximumNegativeTemperatureCompensation();
            }
            #endregion

            #region 25..30 Rectifier related table
            
            // The rectifier entries from CF 25 to CF 27 are created in every configuration, with
            // no option flag checked.
            Ec25MinimalNumberOfPresentRectifiers();

            // CF 26 is a string entry whose range argument is an empty string.
            this._ecRectifierModel = new ElementConfig(BindedEqu, 26, CStr.CStrDcSys.RectifierModel, CStr.CStrEquipments.Rectifiers, null, SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
            {
                #region Delegate
                // Setting OK first gives ec a defined value even if OutForCfGet leaves it
                // unchanged.
                ec = ErrCode.OK;
                return DcSysModel.MyConfigRectifier.RectifierType.OutForCfGet(ref ec);
                #endregion
            }, delegate(string value)
            {
                #region Delegate
                string stre;
                return DcSysModel.MyConfigRectifier.RectifierType.InForCfSet(value, out stre);
                #endregion
            }, "The rectifier model", "");

            // CF 27 passes ListForcedRectifierIdToString as a method group, so that method serves
            // directly as the getter. The setter forwards the text to
            // ListForcedRectifierIdFromString and returns its result. Per the help text, an input
            // of "1,3" names rectifiers 1 and 3.
            this._ecForcedRemoteOffRectifiers = new ElementConfig(BindedEqu, 27, CStr.CStrDcSys.ForcedRemoteOffRectifers, CStr.CStrEquipments.Rectifiers, CStr.CStrGeneric.RemoteOff, SomeEnum.Unit.NoneString, ListForcedRectifierIdToString, delegate(string val)
            {
                #region Delegate
                return ListForcedRectifierIdFromString(val);
                #endregion
            }, "A list of rectifier which are forced in remote off. The id of the rectifier must be coma separated. Ex: 1,3 will maintain rectifier 1 and 3 off.", "");

            // CF 28 and CF 29 exist only in full CAN mode. Outside that mode,
            // _ecRectifierRangeCANNodeIDs and _ecRectifierDeclaredPresentCANNodeIDs are not
            // assigned here.
            if (ProxyOptions.ModeFullCan)
            {
                // CF 28 converts the rectifier CAN node ID range to and from text with
                // ListCANNodeIDRectifierToString and ListCANNodeIDRectifierFromString. Its help
                // text and range are both empty strings.
                _ecRectifierRangeCANNodeIDs = new ElementConfig(BindedEqu, 28, CStr.CStrDcSys.RectifierCANNodeIDsRange, CStr.CStrEquipments.Rectifiers, null, SomeEnum.Unit.NoneString,
                    delegate(ref ErrCode ec)
                    {
                        ec = ErrCode.OK;
                        // ec is set to OK before the list is built, so this getter never reports
                        // an error itself.
                        return ListCANNodeIDRectifierToString();
                    },
                    delegate(string value)
                    {
                        return ListCANNodeIDRectifierFromString(value);
                    },
                    "",
                    "");

                // CF 29 reads and writes RectifierNodeIds through the model's string conversion
                // pair. Its getter does not set ec; ec is passed by ref to OutForCfGet instead.
                _ecRectifierDeclaredPresentCANNodeIDs = new ElementConfig(BindedEqu, 29, CStr.CStrDcSys.RectifierIdsDeclared, CStr.CStrEquipments.Rectifiers, null, SomeEnum.Unit.NoneString,
                    delegate(ref ErrCode ec)
                    {
                        #region Delegate

                        return DcSysModel.MyConfigRectifier.RectifierNodeIds.OutForCfGet(ref ec);

                        #endregion
                    },
                    delegate(string val)
                    {
                        #region Delegate

                        string sError;

                        // The result of InForCfSet is returned, so a refused node ID list yields
                        // false. The text in sError is discarded.
                        return DcSysModel.MyConfigRectifier.RectifierNodeIds.InForCfSet(val, out sError);

                        #endregion
                    },
                    "",
                    "");
            }
            #endregion

            #region 30..49 Battery configuration table
            // CF 31 to CF 39 exist only when the MCU manages the battery. CF 31 and CF 32 are kept
            // in the EcBatteryChargeCurrentLimit and EcBatteryStringCapacity members, and the rest
            // are bound by helpers.
            if (ProxyOptions.McuManageBattery)
            {
                // ChLim1 is the charge current limit of the first battery string. The help text's
                // rule of capacity divided by 10 gives 10 A for a 100 Ah string. Nothing here
                // enforces that rule; the only bound passed is the ChLim1 range.
                this.EcBatteryChargeCurrentLimit = new ElementConfig(BindedEqu, 31, CStr.CStrDcSys.BatteryChargeCurrentLimit, CStr.CStrEquipments.Battery, CStr.CStrDcSys.BatteryChargeParameters, SomeEnum.Unit.A, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigBattery.ChLim1.InterOfCf;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate
                    string sError;
                    DcSysModel.MyConfigBattery.ChLim1.UserWanted = val;
                    DcSysModel.MyConfigBattery.ChLim1.Control(out sError);
                    return true;
                    #endregion
                }, "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.", SomeFunctions.Range(DcSysModel.MyConfigBatteryMin.ChLim1, DcSysModel.MyConfigBatteryMax.ChLim1, DcSysModel.MyConfigBattery.ChLim1));

                // CF 32 exposes the first string's Capacity in Ah through the standard InterOfCf
                // and UserWanted/Control pair.
                this.EcBatteryStringCapacity = new ElementConfig(BindedEqu, 32, CStr.CStrDcSys.BatteryStringCapacity, CStr.CStrEquipments.Battery, null, SomeEnum.Unit.Ah, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigBattery.Capacity.InterOfCf;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate
                    string sError;
                    DcSysModel.MyConfigBattery.Capacity.UserWanted = val;
                    DcSysModel.MyConfigBattery.Capacity.Control(out sError);
                    return true;
                    #endregion
                }, "The battery capacity in Ah.", SomeFunctions.Range(DcSysModel.MyConfigBatteryMin.Capacity, DcSysModel.MyConfigBatteryMax.Capacity, DcSysModel.MyConfigBattery.Capacity));

                // Helpers bind CF 33 to CF 39 in ascending order, still inside the battery
                // management condition.
                Ec33BatteryTemperatureLow();
                Ec34BatteryTemperatureHigh();
                Ec35BatteryTemperatureHysteresis();
                
                Ec36MinimalCurrentForDischargingAlarm();
                Ec37CurrentHysteresisForDischargingAlarm();
                
                Ec38PeukertNumber();
                Ec39MaxDepthOfDischargeForAutonomyEstimation();
            }
            #endregion

            #region 40 manage the number of battery string
            // CF 40 depends only on SupportMultipleString, not on McuManageBattery.
            if (ProxyOptions.SupportMultipleString)
            {
                this._ecNumberOfBatteryString = new ElementConfig(BindedEqu, 40, CStr.CStrDcSys.NumberOfBatteryString, CStr.CStrEquipments.Battery, null, SomeEnum.Unit.NoneNumber,
                    delegate(ref ErrCode ec)
                    {
                        #region Delegate
                        ec = ErrCode.OK;
                        return DcSysModel.MyConfigBattery.NumberOfBatteryString.InterOfCf;
                        #endregion
                    },
                    delegate(float value)
                    {
                        #region Delegate
                        // Adding 0.5 before the cast rounds to the nearest whole count for
                        // positive input. For example, 2.5 gives 3 and 2.4 gives 2. The range
                        // argument is the literal text "1-3 or 0-2", not a computed range.
                        DcSysModel.MyConfigBattery.NumberOfBatteryString.UserWanted = (int)(value + 0.5f);
                        string error;
                        DcSysModel.MyConfigBattery.NumberOfBatteryString.Control(out error);
                        return true;
                        #endregion
                    },
                    "The Number of Battery String in the system",
                    "1-3 or 0-2");
            }
            #endregion

            #region 41 manage the shunt range

            // CF 41 exists only when the shunt range can be configured. It is listed under the
            // current sensors and Shunt1 labels even though its value lives in MyConfigBattery.
            if (ProxyOptions.ShuntRangeIsConfigurable)
            {
                this._ecShuntRatingAt60Mv = new ElementConfig(BindedEqu, 41, CStr.CStrDcSys.ShuntRatingAt60Mv, CStr.CStrSensAct.CurrentSensors, CStr.CStrSensAct.Shunt1, SomeEnum.Unit.A,
                    delegate(ref ErrCode ec)
                    {
                        #region Delegate
                        ec = ErrCode.OK;
                        return DcSysModel.MyConfigBattery.ShuntRatingAt60Mv.InterOfCf;
                        #endregion
                    },
                    delegate(float value)
                    {
                        #region Delegate
                        string message;
                        DcSysModel.MyConfigBattery.ShuntRatingAt60Mv.UserWanted = value;
                        DcSysModel.MyConfigBattery.ShuntRatingAt60Mv.Control(out message);
                        return true;
                        #endregion
                    },
                    "The rating of the battery shunt at 60mV.",
                    SomeFunctions.Range(DcSysModel.MyConfigBatteryMin.ShuntRatingAt60Mv, DcSysModel.MyConfigBatteryMax.ShuntRatingAt60Mv, DcSysModel.MyConfigBattery.ShuntRatingAt60Mv));
            }
            #endregion

            #region 42..47 Battery configuration table for MCU3048
            // CF 42 to CF 47 depend only on the MCU model being MCU3048M6. No battery or
            // multiple-string option flag is checked for this group.
            if (McuModel == PellaNors.MCU3048M6)
            {
                // StrPtrWithParams.New numbers the labels with 2 for the second string. CF 45 to
                // CF 47 repeat the same three entries with 3.
                this._ecBatteryChargeCurrentLimit2 = new ElementConfig(BindedEqu, 42,
                    StrPtrWithParams.New(CStr.CStrDcSys.BatteryXChargeCurrentLimit, 2),
                    StrPtrWithParams.New(CStr.CStrEquipments.Battery, 2),
                    null, SomeEnum.Unit.A, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    // ChLim2 holds the second string's limit, while the range passed below is
                    // built from the ChLim1 objects.
                    return DcSysModel.MyConfigBattery.ChLim2.InterOfCf;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate
                    string sError;
                    DcSysModel.MyConfigBattery.ChLim2.UserWanted = val;
                    DcSysModel.MyConfigBattery.ChLim2.Control(out sError);
                    return true;
                    #endregion
                }, "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.", SomeFunctions.Range(DcSysModel.MyConfigBatteryMin.ChLim1, DcSysModel.MyConfigBatteryMax.ChLim1, DcSysModel.MyConfigBattery.ChLim1));

                // CF 43 reads and writes Capacity2, and its range is built from the Capacity
                // objects.
                this._ecBatteryStringCapacity2 = new ElementConfig(BindedEqu, 43,
                    StrPtrWithParams.New(CStr.CStrDcSys.BatteryXStringCapacity, 2),
                    StrPtrWithParams.New(CStr.CStrEquipments.Battery, 2),
                    null, SomeEnum.Unit.Ah, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigBattery.Capacity2.InterOfCf;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate
                    string sError;
                    DcSysModel.MyConfigBattery.Capacity2.UserWanted = val;
                    DcSysModel.MyConfigBattery.Capacity2.Control(out sError);
                    return true;
                    #endregion
                }, "The battery capacity in Ah.", SomeFunctions.Range(DcSysModel.MyConfigBatteryMin.Capacity, DcSysModel.MyConfigBatteryMax.Capacity, DcSysModel.MyConfigBattery.Capacity));

                // CF 44 reuses the unnumbered ShuntRatingAt60Mv label. Only the battery group
                // label, numbered 2, separates it from CF 41.
                this._ecShuntMCU2RatingAt60Mv = new ElementConfig(BindedEqu, 44, CStr.CStrDcSys.ShuntRatingAt60Mv, StrPtrWithParams.New(CStr.CStrEquipments.Battery, 2), null, SomeEnum.Unit.A,
                    delegate(ref ErrCode ec)
                    {
                        #region Delegate
                        ec = ErrCode.OK;
                        return DcSysModel.MyConfigBattery.ShuntRatingAt60Mv2.InterOfCf;
                        #endregion
                    },
                    delegate(float value)
                    {
                        #region Delegate
                        string message;
                        DcSysModel.MyConfigBattery.ShuntRatingAt60Mv2.UserWanted = value;
                        DcSysModel.MyConfigBattery.ShuntRatingAt60Mv2.Control(out message);
                        return true;
                        #endregion
                    },
                    "The rating of the battery shunt at 60mV.",
                    SomeFunctions.Range(DcSysModel.MyConfigBatteryMin.ShuntRatingAt60Mv, DcSysModel.MyConfigBatteryMax.ShuntRatingAt60Mv, DcSysModel.MyConfigBattery.ShuntRatingAt60Mv));
                #region For third battery string on MCU3048
                // The third string's entries mirror CF 42 to CF 44, reading and writing ChLim3,
                // Capacity3 and ShuntRatingAt60Mv3.
                this._ecBatteryChargeCurrentLimit3 = new ElementConfig(BindedEqu, 45,
                    StrPtrWithParams.New(CStr.CStrDcSys.BatteryXChargeCurrentLimit, 3),
                    StrPtrWithParams.New(CStr.CStrEquipments.Battery, 3),
                    null, SomeEnum.Unit.A, delegate(ref ErrCode ec)
                    {
                        #region Delegate
                        ec = ErrCode.OK;
                        return DcSysModel.MyConfigBattery.ChLim3.InterOfCf;
                        #endregion
                    }, delegate(float val)
                    {
                        #region Delegate
                        string sError;
                        DcSysModel.MyConfigBattery.ChLim3.UserWanted = val;
                        DcSysModel.MyConfigBattery.ChLim3.Control(out sError);
                        return true;
                        #endregion
                    }, "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.", SomeFunctions.Range(DcSysModel.MyConfigBatteryMin.ChLim1, DcSysModel.MyConfigBatteryMax.ChLim1, DcSysModel.MyConfigBattery.ChLim1));

                // CF 46 reads and writes Capacity3, with a range built from the Capacity objects.
                this._ecBatteryStringCapacity3 = new ElementConfig(BindedEqu, 46,
                    StrPtrWithParams.New(CStr.CStrDcSys.BatteryXStringCapacity, 3),
                    StrPtrWithParams.New(CStr.CStrEquipments.Battery, 3),
                    null, SomeEnum.Unit.Ah, delegate(ref ErrCode ec)
                    {
                        #region Delegate
                        ec = ErrCode.OK;
                        return DcSysModel.MyConfigBattery.Capacity3.InterOfCf;
                        #endregion
                    }, delegate(float val)
                    {
                        #region Delegate
                        string sError;
                        DcSysModel.MyConfigBattery.Capacity3.UserWanted = val;
                        DcSysModel.MyConfigBattery.Capacity3.Control(out sError);
                        return true;
                        #endregion
                    }, "The battery capacity in Ah.", SomeFunctions.Range(DcSysModel.MyConfigBatteryMin.Capacity, DcSysModel.MyConfigBatteryMax.Capacity, DcSysModel.MyConfigBattery.Capacity));

                // CF 47 reads and writes ShuntRatingAt60Mv3, labelled with battery 3.
                this._ecShuntMCU3RatingAt60Mv = new ElementConfig(BindedEqu, 47, CStr.CStrDcSys.ShuntRatingAt60Mv, StrPtrWithParams.New(CStr.CStrEquipments.Battery, 3), null, SomeEnum.Unit.A,
                    delegate(ref ErrCode ec)
                    {
                        #region Delegate
                        ec = ErrCode.OK;
                        return DcSysModel.MyConfigBattery.ShuntRatingAt60Mv3.InterOfCf;
                        #endregion
                    },
                    delegate(float value)
                    {
                        #region Delegate
                        string message;
                        DcSysModel.MyConfigBattery.ShuntRatingAt60Mv3.UserWanted = value;
                        DcSysModel.MyConfigBattery.ShuntRatingAt60Mv3.Control(out message);
                        return true;
                        #endregion
                    },
                    "The rating of the battery shunt at 60mV.",
                    SomeFunctions.Range(DcSysModel.MyConfigBatteryMin.ShuntRatingAt60Mv, DcSysModel.MyConfigBatteryMax.ShuntRatingAt60Mv, DcSysModel.MyConfigBattery.ShuntRatingAt60Mv));
                #endregion
            }
            #endregion

            #region CF51..59
            #region Battery boost table

            // The boost entries, CF 51 to CF 55, exist only when the MCU can manage boost. Each
            // one carries LicInfo.Battery.
            if (ProxyOptions.McuCanManageBoost)
            {
                this._ecBoostAutomatic = new ElementConfig(BindedEqu, 51, CStr.CStrDcSys.BoostAutomatic, CStr.CStrEquipments.Battery, CStr.CStrDcSys.Boost, SomeEnum.Unit.NoneBool, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigBoost.EnableAutoEqualize.InterOfCf;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate

                    string sError;
                    // The cast truncates toward zero with no 0.5 added. For example, 1.0 gives 1
                    // and 0.99 gives 0.
                    DcSysModel.MyConfigBoost.EnableAutoEqualize.UserWanted = (int)val;
                    DcSysModel.MyConfigBoost.EnableAutoEqualize.Control(out sError);
                    return true;

                    #endregion
                },
                    "The boost mode must be automatically after the fact that during a mains failure, the bus voltage went under the configured 'Boost Activation Low Voltage'. This allows charging the battery faster.",
                    SomeFunctions.Range(DcSysModel.MyConfigBoostMin.EnableAutoEqualize, DcSysModel.MyConfigBoostMax.EnableAutoEqualize, DcSysModel.MyConfigBoost.EnableAutoEqualize),
                    LicInfo.Battery)
                {
                    // The choice list comes from ArraysOfChoices.Boolean and is attached after the
                    // constructor has run.
                    GetArrayOfChoices = delegate(ref ErrCode ec)
                    {
                        return ArraysOfChoices.Boolean(ref ec);
                    }
                };
                
                // CF 52 maps to ArmingLowVoltage, the bus level below which boost can be armed,
                // using the standard numeric pattern.
                this._ecBoostActivationLowVoltage = new ElementConfig(BindedEqu, 52, CStr.CStrDcSys.BoostActivationLowVoltage, CStr.CStrEquipments.Battery, CStr.CStrDcSys.Boost, SomeEnum.Unit.V, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigBoost.ArmingLowVoltage.InterOfCf;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate

                    string sError;
                    DcSysModel.MyConfigBoost.ArmingLowVoltage.UserWanted = val;
                    DcSysModel.MyConfigBoost.ArmingLowVoltage.Control(out sError);
                    return true;

                    #endregion
                }, "The voltage under which the boost mode can be activated.", SomeFunctions.Range(DcSysModel.MyConfigBoostMin.ArmingLowVoltage, DcSysModel.MyConfigBoostMax.ArmingLowVoltage, DcSysModel.MyConfigBoost.ArmingLowVoltage), LicInfo.Battery);
                // CF 53 maps to EqualizeVoltage, the voltage at which boost ends and the system
                // returns to floating.
                this._ecBoostTerminationVoltage = new ElementConfig(BindedEqu, 53, CStr.CStrDcSys.BoostTerminationVoltage, CStr.CStrEquipments.Battery, CStr.CStrDcSys.Boost, SomeEnum.Unit.V, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigBoost.EqualizeVoltage.InterOfCf;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate

                    string sError;
                    DcSysModel.MyConfigBoost.EqualizeVoltage.UserWanted = val;
                    DcSysModel.MyConfigBoost.EqualizeVoltage.Control(out sError);
                    return true;

                    #endregion
                }, "The voltage over which the system must go back to floating mode.", SomeFunctions.Range(DcSysModel.MyConfigBoostMin.EqualizeVoltage, DcSysModel.MyConfigBoostMax.EqualizeVoltage, DcSysModel.MyConfigBoost.EqualizeVoltage), LicInfo.Battery);

                // CF 54 maps to TerminationCurrentThreshold, the charging current below which
                // boost ends.
                this._ecBoostTerminationCurrent = new ElementConfig(BindedEqu, 54, CStr.CStrDcSys.BoostTerminationCurrent, CStr.CStrEquipments.Battery, CStr.CStrDcSys.Boost, SomeEnum.Unit.A, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigBoost.TerminationCurrentThreshold.InterOfCf;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate

                    string sError;
                    DcSysModel.MyConfigBoost.TerminationCurrentThreshold.UserWanted = val;
                    DcSysModel.MyConfigBoost.TerminationCurrentThreshold.Control(out sError);
                    return true;

                    #endregion
                }, "The battery charging current under which the system must go back to floating mode.", SomeFunctions.Range(DcSysModel.MyConfigBoostMin.TerminationCurrentThreshold, DcSysModel.MyConfigBoostMax.TerminationCurrentThreshold, DcSysModel.MyConfigBoost.TerminationCurrentThreshold), LicInfo.Battery);
                // CF 55 maps to TerminationTime, in minutes. The float is stored as it is, with no
                // rounding.
                this._ecBoostTerminationTime = new ElementConfig(BindedEqu, 55, CStr.CStrDcSys.BoostTerminationTime, CStr.CStrEquipments.Battery, CStr.CStrDcSys.Boost, SomeEnum.Unit.Minute, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    return DcSysModel.MyConfigBoost.TerminationTime.InterOfCf;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate

                    string sError;
                    DcSysModel.MyConfigBoost.TerminationTime.UserWanted = val;
                    DcSysModel.MyConfigBoost.TerminationTime.Control(out sError);
                    return true;

                    #endregion
                }, "The time in minute after which the system must go back in floating mode.", SomeFunctions.Range(DcSysModel.MyConfigBoostMin.TerminationTime, DcSysModel.MyConfigBoostMax.TerminationTime, DcSysModel.MyConfigBoost.TerminationTime), LicInfo.Battery);
            }
            
            #endregion 
            #endregion

           
            #region 61..69 Rescue Branch configuration table

            // The rescue branch entry, CF 61, needs both full CAN mode and rescue branch support.
            // The object is not stored in any field.
            if (ProxyOptions.ModeFullCan && ProxyOptions.SupportRescueBranch)
            {
                // RESCUE BRANCH
                // CF 61
                new ElementConfig(BindedEqu, 61, CStr.CStrDcSys.RescueBranchRectifierIdsDeclared, CStr.CStrDcSys.RescueBranchRectifiers, null, SomeEnum.Unit.NoneString,
                    delegate(ref ErrCode ec)
                    {
                        #region Delegate

                        // This getter mirrors CF 29 but reads RectifierNodeIdsRb, and it leaves ec
                        // to OutForCfGet.
                        return DcSysModel.MyConfigRectifier.RectifierNodeIdsRb.OutForCfGet(ref ec);

                        #endregion
                    },
                    delegate(string val)
                    {
                        #region Delegate

                        string sError;

                        // The result of InForCfSet is returned, so a refused list is reported as
                        // false.
                        return DcSysModel.MyConfigRectifier.RectifierNodeIdsRb.InForCfSet(val, out sError);

                        #endregion
                    },
                    "",
                    "");
            }


            #region Battery Management
            // CF 69 to CF 78 are bound by helpers in ascending order when the MCU manages the
            // battery. CF 70 is the test end voltage that the help text of CF 10 refers to.
            if (ProxyOptions.McuManageBattery)
            {
                Ec69BatteryTestType();
                Ec70BatteryTestEndVoltage();
                Ec71BatteryTestDischargeRatio();
                Ec72BatteryTestInterval();
                Ec73BatteryTestDischargeCurrent();
                Ec74BatteryTestMinimalDischargeCurrent();
                Ec75BatteryTestTimeOut();
                Ec76BatteryTestRequiredMinutesWithoutMainsFailure();
                Ec77BatteryTestScheduler();
                Ec78BatteryDisableBusLowAlarms();
            }
            #endregion

            #endregion

            #region CF 83 Energy Smart Policy
            
            // CF 83 needs both an MCU and the smart energy option. It passes
            // this._smartRectOffCondition straight to the constructor in place of a getter and
            // setter pair, under LicInfo.Asset.
            if (ProxyOptions.ModeWithMcu && ProxyOptions.AllowSmartEnergy)
            {
                #region 83 a boolean condition to manage the rect off by boolean condition
                new ElementConfig(
                    BindedEqu, 83, 
                    CStr.CStrDcSys.SmartEnergyBooleanCondition,
                    CStr.CStrDcSys.SmartEnergy,
                    null, SomeEnum.Unit.NoneString, this._smartRectOffCondition,
                    "This is the boolean condition which allows or not to automatically optimize the number of rectifier in remote off.", LicInfo.Asset);
                #endregion
            }

            #endregion

            #region CF 86 Battery LVD node ids

            // CF 86 needs battery management on any MCU model other than MCU300Vdc.
            if (ProxyOptions.McuManageBattery && McuModel != PellaNors.MCU300Vdc)
            {
                // GetLvdNodeIdString and SetLvdNodeIdString are passed as method groups, and the
                // range comes from SomeFunctions.TrueFalseRange(false), with LicInfo.Basic.
                new ElementConfig(BindedEqu, 86, CStr.CStrDcSys.BatteryLvdNodeId, CStr.CStrDcSys.Lvd, null, SomeEnum.Unit.NoneString, GetLvdNodeIdString, SetLvdNodeIdString,
                    "This is a list of the node id of the Smart Electronic LVDs, coma separated", SomeFunctions.TrueFalseRange(false), LicInfo.Basic);
            }

            #endregion

            #region CF 91..110 Digital Input configuration table

            // Digital input n gets a name entry at CF 89+2n and a normally-closed entry at CF
            // 90+2n, for n from 1 to 10. The checks are cumulative, so NumberOfDigitalInput = 3
            // creates CF 91 to CF 96 only, and 0 creates none.
            if (ProxyOptions.NumberOfDigitalInput >= 1)
            {
                // The getter reads NamePtr.Str on each call and leaves ec as the caller passed it.
                // The setter assigns the text and returns true. The last argument is the name as
                // it stands when this method runs.
                new ElementConfig(
                    BindedEqu,
                    91, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 1),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 1), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea25DigitalInput1.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea25DigitalInput1.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 1", Ea25DigitalInput1.NamePtr.Str);

                // The normally-closed flag passes the _input1IsNC field itself, in place of a
                // getter and setter pair.
                new ElementConfig(
                    BindedEqu,
                    92,
                    CStr.CStrSensAct.DigitalInput1NormallyClosed,
                    CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 1), SomeEnum.Unit.NoneBool, this._input1IsNC, "True/False value defining if the digital input 1 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            // Input 2 uses CF 93 and CF 94 and is bound to Ea26DigitalInput2 and _input2IsNC.
            if (ProxyOptions.NumberOfDigitalInput >= 2)
            {
                new ElementConfig(
                    BindedEqu,
                    93, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 2),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 2), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea26DigitalInput2.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea26DigitalInput2.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 2", Ea26DigitalInput2.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    94, CStr.CStrSensAct.DigitalInput2NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 2), SomeEnum.Unit.NoneBool, this._input2IsNC, "True/False value defining if the digital input 2 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }
            // Input 3 uses CF 95 and CF 96 and is bound to Ea27DigitalInput3 and _input3IsNC.
            if (ProxyOptions.NumberOfDigitalInput >= 3)
            {
                new ElementConfig(
                    BindedEqu,
                    95, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 3),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 3), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea27DigitalInput3.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea27DigitalInput3.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 3", Ea27DigitalInput3.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    96,
                    CStr.CStrSensAct.DigitalInput3NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 3), SomeEnum.Unit.NoneBool, this._input3IsNC, "True/False value defining if the digital input 3 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }
            // Input 4 uses CF 97 and CF 98 and is bound to Ea28DigitalInput4 and _input4IsNC.
            if (ProxyOptions.NumberOfDigitalInput >= 4)
            {
                new ElementConfig(
                    BindedEqu,
                    97, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 4),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 4), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea28DigitalInput4.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea28DigitalInput4.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 4", Ea28DigitalInput4.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    98,
                    CStr.CStrSensAct.DigitalInput4NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 4), SomeEnum.Unit.NoneBool, this._input4IsNC, "True/False value defining if the digital input 4 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            // Input 5 uses CF 99 and CF 100 and is bound to Ea29DigitalInput5 and _input5IsNC.
            if (ProxyOptions.NumberOfDigitalInput >= 5)
            {
                new ElementConfig(
                    BindedEqu,
                    99, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 5),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 5), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea29DigitalInput5.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea29DigitalInput5.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 5", Ea29DigitalInput5.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    100,
                    CStr.CStrSensAct.DigitalInput5NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 5), SomeEnum.Unit.NoneBool, this._input5IsNC, "True/False value defining if the digital input 5 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }
            // Input 6 uses CF 101 and CF 102 and is bound to Ea30DigitalInput6 and _input6IsNC.
            if (ProxyOptions.NumberOfDigitalInput >= 6)
            {
                new ElementConfig(
                    BindedEqu,
                    101, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 6),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 6), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea30DigitalInput6.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea30DigitalInput6.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 6", Ea30DigitalInput6.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    102,
                    CStr.CStrSensAct.DigitalInput6NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 6), SomeEnum.Unit.NoneBool, this._input6IsNC, "True/False value defining if the digital input 6 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            // Input 7 uses CF 103 and CF 104 and is bound to Ea31DigitalInput7 and _input7IsNC.
            if (ProxyOptions.NumberOfDigitalInput >= 7)
            {
                new ElementConfig(
                    BindedEqu,
                    103, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 7),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 7), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea31DigitalInput7.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea31DigitalInput7.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 7", Ea31DigitalInput7.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    104,
                    CStr.CStrSensAct.DigitalInput7NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 7), SomeEnum.Unit.NoneBool, this._input7IsNC, "True/False value defining if the digital input 7 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }
            // Input 8 uses CF 105 and CF 106 and is bound to Ea32DigitalInput8 and _input8IsNC.
            if (ProxyOptions.NumberOfDigitalInput >= 8)
            {
                new ElementConfig(
                    BindedEqu,
                    105, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 8),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 8), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea32DigitalInput8.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea32DigitalInput8.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 8", Ea32DigitalInput8.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    106,
                    CStr.CStrSensAct.DigitalInput8NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 8), SomeEnum.Unit.NoneBool, this._input8IsNC, "True/False value defining if the digital input 8 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            // Input 9 uses CF 107 and CF 108 and is bound to Ea33DigitalInput9 and _input9IsNC.
            if (ProxyOptions.NumberOfDigitalInput >= 9)
            {
                new ElementConfig(
                    BindedEqu,
                    107, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 9),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 9), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea33DigitalInput9.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea33DigitalInput9.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 9", Ea33DigitalInput9.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    108,
                    CStr.CStrSensAct.DigitalInput9NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 9), SomeEnum.Unit.NoneBool, this._input9IsNC, "True/False value defining if the digital input 9 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            // Input 10 uses CF 109 and CF 110, which ends the CF 91 to CF 110 block.
            if (ProxyOptions.NumberOfDigitalInput >= 10)
            {
                new ElementConfig(
                    BindedEqu,
                    109, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 10),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 10), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea34DigitalInput10.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea34DigitalInput10.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 10", Ea34DigitalInput10.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    110,
                    CStr.CStrSensAct.DigitalInput10NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 10), SomeEnum.Unit.NoneBool, this._input10IsNC, "True/False value defining if the digital input 10 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            #endregion

            #region CF 111..119 Relay configuration table

            // Relay n gets CF 110+n, and the checks are cumulative. For example, NumberOfRelays =
            // 2 creates CF 111 and CF 112 only. Each entry passes its EvalDryAlarm member directly
            // and carries LicInfo.Plc.
            if (ProxyOptions.NumberOfRelays >= 1)
            {
                new ElementConfig(
                    BindedEqu, 111,
                    StrPtrWithParams.New(CStr.CStrDcSys.DryAlarmXAlternativeBooleanCondition, 1),
                    CStr.CStrSensAct.Relays,
                    CStr.CStrSensAct.Relay1, SomeEnum.Unit.NoneString, EvalDryAlarm1, "Another Boolean condition to activate the dry alarm relay 1. The way to define boolean condition is detailed in the PLC chapter.", LicInfo.Plc);
            }

            // Relay 2 uses CF 112 and is bound to EvalDryAlarm2.
            if (ProxyOptions.NumberOfRelays >= 2)
            {
                new ElementConfig(
                    BindedEqu, 112,
                    StrPtrWithParams.New(CStr.CStrDcSys.DryAlarmXAlternativeBooleanCondition, 2),
                    CStr.CStrSensAct.Relays,
                    CStr.CStrSensAct.Relay2, SomeEnum.Unit.NoneString, EvalDryAlarm2, "Another Boolean condition to activate the dry alarm relay 2. The way to define boolean condition is detailed in the PLC chapter.", LicInfo.Plc);
            }

            // Relay 3 uses CF 113 and is bound to EvalDryAlarm3.
            if (ProxyOptions.NumberOfRelays >= 3)
            {
                new ElementConfig(
                    BindedEqu, 113,
                    StrPtrWithParams.New(CStr.CStrDcSys.DryAlarmXAlternativeBooleanCondition, 3),
                    CStr.CStrSensAct.Relays,
                    CStr.CStrSensAct.Relay3, SomeEnum.Unit.NoneString, EvalDryAlarm3, "Another Boolean condition to activate the dry alarm relay 3. The way to define boolean condition is detailed in the PLC chapter.", LicInfo.Plc);
            }

            // Relay 4 uses CF 114 and is bound to EvalDryAlarm4.
            if (ProxyOptions.NumberOfRelays >= 4)
            {
                new ElementConfig(
                    BindedEqu, 114,
                    StrPtrWithParams.New(CStr.CStrDcSys.DryAlarmXAlternativeBooleanCondition, 4),
                    CStr.CStrSensAct.Relays,
                    CStr.CStrSensAct.Relay4, SomeEnum.Unit.NoneString, EvalDryAlarm4, "Another Boolean condition to activate the dry alarm relay 4. The way to define boolean condition is detailed in the PLC chapter.", LicInfo.Plc);
            }
            #endregion

            #region CF 121..122 Digital Input configuration table

            // Input 11 leaves the CF 89+2n pattern and uses CF 121 and CF 122, after the relay
            // block. It follows the same name and normally-closed pair as inputs 1 to 10.
            if (ProxyOptions.NumberOfDigitalInput >= 11)
            {
                new ElementConfig(
                    BindedEqu,
                    121, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputXName, 11),
                    CStr.CStrSensAct.DigitalInputs,
                    StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 11), SomeEnum.Unit.NoneString, delegate(ref ErrCode ec)
                    {
                        return Ea35DigitalInput11.NamePtr.Str;
                    }, delegate(string val)
                    {
                        Ea35DigitalInput11.NamePtr.Str = val;
                        return true;
                    }, "The name of the digital input 11", Ea35DigitalInput11.NamePtr.Str);

                new ElementConfig(
                    BindedEqu,
                    122,
                    CStr.CStrSensAct.DigitalInput11NormallyClosed, CStr.CStrSensAct.DigitalInputs, StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 11), SomeEnum.Unit.NoneBool, this._input11IsNC, "True/False value defining if the digital input 11 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }
            #endregion

            #region CF 131..139 ambient temperature and humidity configuration table

            // The ambient temperature entries, CF 131 to CF 133, have no computed range; each
            // passes an empty string.
            if (ProxyOptions.AmbientTemperature)
            {
                new ElementConfig(BindedEqu, 131, CStr.CStrDcSys.AmbientTemperatureLow, CStr.CStrSensAct.Sensors, CStr.CStrSensAct.Temperature, SomeEnum.Unit.DegC, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    // AmbientTemperatureAlarm is checked on every call rather than once here, so
                    // the entry starts working as soon as the alarm object exists.
                    if (AmbientTemperatureAlarm != null)
                    {
                        return AmbientTemperatureAlarm.TemperatureLow;
                    }
                    // Without an alarm object, the getter reports ERROR and returns 0.0, so a
                    // caller has to check ec before trusting the value.
                    ec = ErrCode.ERROR;
                    return 0.0f;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate
                    if (AmbientTemperatureAlarm != null)
                    {
                        string sError;
                        // The value is rounded to a whole degree by adding 0.5 and truncating
                        // toward zero. For example, 21.5 gives 22, and -3.7 gives -3.2 and then
                        // -3.
                        AmbientTemperatureAlarm.TemperatureLow = (int)(val + 0.5f);
                        AmbientTemperatureAlarm.Control(out sError);
                        return true;
                    }
                    else
                    {
                        // Without an alarm object the write is refused with false, and nothing is
                        // stored.
                        return false;
                    }
                    #endregion
                }, "The temperature under which the alarm 'Ambient Temperature Too Low' must be set.", "");

                // CF 132 writes TemperatureHigh with the same null checks and rounding as CF 131.
                new ElementConfig(BindedEqu, 132, CStr.CStrDcSys.AmbientTemperatureHigh, CStr.CStrSensAct.Sensors, CStr.CStrSensAct.Temperature, SomeEnum.Unit.DegC, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    if (AmbientTemperatureAlarm != null)
                    {
                        return AmbientTemperatureAlarm.TemperatureHigh;
                    }
                    ec = ErrCode.ERROR;
                    return 0.0f;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate
                    if (AmbientTemperatureAlarm != null)
                    {
                        string sError;
                        AmbientTemperatureAlarm.TemperatureHigh = (int)(val + 0.5f);
                        AmbientTemperatureAlarm.Control(out sError);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                    #endregion
                }, "The temperature under which the alarm 'Ambient Temperature Too Low' must be set.", "");

                // CF 133 writes the shared Hysteresis of the ambient alarm with the same null
                // handling and rounding.
                new ElementConfig(BindedEqu, 133, CStr.CStrDcSys.AmbientTemperatureHysteresis, CStr.CStrSensAct.Sensors, CStr.CStrSensAct.Temperature, SomeEnum.Unit.DegC, delegate(ref ErrCode ec)
                {
                    #region Delegate
                    ec = ErrCode.OK;
                    if (AmbientTemperatureAlarm != null)
                    {
                        return AmbientTemperatureAlarm.Hysteresis;
                    }
                    ec = ErrCode.ERROR;
                    return 0.0f;
                    #endregion
                }, delegate(float val)
                {
                    #region Delegate
                    if (AmbientTemperatureAlarm != null)
                    {
                        string sError;
                        AmbientTemperatureAlarm.Hysteresis = (int)(val + 0.5f);
                        AmbientTemperatureAlarm.Control(out sError);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                    #endregion
                }, "The hysteresis on the 'Battery Temperature Too High' and 'Battery Temperature Too Low' alarms.", "");
            }
            // The humidity entries, CF 135 and CF 136, depend on the humidity sensor option. Their
            // ranges are fixed from 0 to 100 percent, with _maxHumidity and _minHumidity as the
            // current values when this method runs.
            if (ProxyOptions.HumiditySensor)
            {
                new ElementConfig(BindedEqu, 135, CStr.CStrSensAct.CabinetHumidityHigh, CStr.CStrSensAct.Sensors, CStr.CStrSensAct.HumiditySensor, SomeEnum.Unit.Percent, delegate(ref ErrCode ec)
                    {
                        #region Delegate

                        ec = ErrCode.OK;
                        if (HumiditySensor != null)
                        {
                            // AlarmThresholdMax is cast to float because the table exchanges
                            // floats.
                            return (float) HumiditySensor.AlarmThresholdMax;
                        }

                        // A missing sensor gives ERROR with 0.0, as the temperature entries do.
                        ec = ErrCode.ERROR;
                        return 0.0f;

                        #endregion
                    }, delegate(float val)
                    {
                        #region Delegate

                        if (HumiditySensor != null)
                        {
                            string sError;

                            // Rounds to a whole percent. For example, 55.5 gives 56 and 55.4 gives
                            // 55.
                            HumiditySensor.AlarmThresholdMax = (int) (val + 0.5f);
                            HumiditySensor.Control(out sError);
                            return true;
                        }

                        return false;

                        #endregion
                    }, "The relative humidity over which the cabinet humidity is too high",
                    SomeFunctions.Range(0, 100, _maxHumidity));


                // CF 136 mirrors CF 135 on AlarmThresholdMin.
                new ElementConfig(BindedEqu, 136, CStr.CStrSensAct.CabinetHumidityLow, CStr.CStrSensAct.Sensors, CStr.CStrSensAct.HumiditySensor, SomeEnum.Unit.Percent, delegate(ref ErrCode ec)
                    {
                        #region Delegate

                        ec = ErrCode.OK;
                        if (HumiditySensor != null)
                        {
                            return (float) HumiditySensor.AlarmThresholdMin;
                        }

                        ec = ErrCode.ERROR;
                        return 0.0f;

                        #endregion
                    }, delegate(float val)
                    {
                        #region Delegate

                        if (HumiditySensor != null)
                        {
                            string sError;

                            // Rounds to a whole percent the same way as CF 135 before Control
                            // runs.
                            HumiditySensor.AlarmThresholdMin = (int) (val + 0.5f);
                            HumiditySensor.Control(out sError);
                            return true;
                        }

                        return false;

                        #endregion
                    }, "The relative humidity over which the cabinet humidity is too low",
                    SomeFunctions.Range(0, 100, _minHumidity));
            }
            #endregion

            #region CF 141..150 ac phase monitoring
            // The AC phase entries, CF 141 to CF 146, exist only when phases are monitored. CF 141
            // to CF 143 are bound by helpers.
            if (ProxyOptions.MonitorPhases)
            {
                BindCf141AcVoltageLow();
                BindCf142AcVoltageHigh();
                BindCf143AcVoltageHysteris();

                // CF 144 to CF 146 pass each phase's expression member directly. Per the help
                // text, an empty expression means the rectifiers supply the phase value.
                new ElementConfig(BindedEqu, 144, StrPtrWithParams.New(CStr.CStrDcSys.ACPhaseXplc, 1),
                    CStr.CStrDcSys.ACBus, null, SomeEnum.Unit.NoneString, this._evalAcPhase1Voltage, "This is the mathematical expression of the calculation of AC phase 1. If empty, the rectifiers are used. The syntax for writing mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");
                new ElementConfig(BindedEqu, 145, StrPtrWithParams.New(CStr.CStrDcSys.ACPhaseXplc, 2),
                    CStr.CStrDcSys.ACBus, null, SomeEnum.Unit.NoneString, this._evalAcPhase2Voltage, "This is the mathematical expression of the calculation of AC phase 2. If empty, the rectifiers are used. The syntax for writing mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");
                new ElementConfig(BindedEqu, 146, StrPtrWithParams.New(CStr.CStrDcSys.ACPhaseXplc, 3),
                    CStr.CStrDcSys.ACBus, null, SomeEnum.Unit.NoneString, this._evalAcPhase3Voltage, "This is the mathematical expression of the calculation of AC phase 3. If empty, the rectifiers are used. The syntax for writing mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");
            }
            #endregion

            #region PLDs

            // CF 151 exists only when the system has a PLD, and it passes EvalPld1 directly.
            if(ProxyOptions.HasPld)
            {
                new ElementConfig(BindedEqu, 151, CStr.CStrDcSys.PldCondition,
                    CStr.CStrDcSys.Pld, null, SomeEnum.Unit.NoneString, this.EvalPld1, "The PLC conditon to enable the PLD command");
            }
                
            #endregion
            
            #region CF161..

            // CF 161 is created in every configuration and passes EvalRemoteOffCondition as its
            // boolean condition.
            new ElementConfig(BindedEqu, 161, CStr.CStrDcSys.ForcedRemoteOffBooleanCondition,
                CStr.CStrEquipments.Rectifiers, CStr.CStrGeneric.RemoteOff, SomeEnum.Unit.NoneString, this.EvalRemoteOffCondition, "The boolean PLC conditon to enable the forced remote off");

            // CF 201 exists only on MCU300Vdc, with labels built by InternalStr.New instead of
            // CStr entries. Per its help text, 0 disables the timeout.
            if (McuModel == PellaNors.MCU300Vdc)
            {
                new ElementConfig(BindedEqu, 201, InternalStr.New("Application Timeout"),
                    InternalStr.New("Specific"),
                    InternalStr.New("Application State"), SomeEnum.Unit.second, this._applicationCounterTimeout,
                    "If Set to 0, disabled the application timeout, otherwise, after x second, it is not allowed to use control elements");
            }

            #endregion

            // The standard equipment entries are added after every CF of this table up to CF 201
            // and before CF 602.
            MyDcSystem.AddStandardEquipmentConfig();

            // CF 602 is added in every configuration. Its getter reads
            // TableEventMaxLengthByRectifier from MyDcSystem, not from DcSysModel.
            new ElementConfig(BindedEqu, 602, CStr.CStrGeneral.EventTableLengthByRectifier,
                CStr.CStrGeneral.Generic, CStr.CStrGeneral.Events, SomeEnum.Unit.NoneNumber, delegate(ref ErrCode ec)
                {
                    #region Delegate

                    ec = ErrCode.OK;

                    return MyDcSystem.TableEventMaxLengthByRectifier;

                    #endregion
                }, delegate(float val)
                {
                    #region Delegate

                    // The value is truncated and written straight to MyDcSystem with no Control
                    // step, so 10.9 is stored as 10. The bounds of 10 to 4000 exist here only in
                    // the range argument, computed once when this method runs.
                    MyDcSystem.TableEventMaxLengthByRectifier = (int) val;

                    return true;

                    #endregion
                }, "The maximum length of the table. The value must be comprised between 10 and 4000",
                SomeFunctions.Range(10, 4000, MyDcSystem.TableEventMaxLengthByRectifier));

        }
        #endregion
    }
}
