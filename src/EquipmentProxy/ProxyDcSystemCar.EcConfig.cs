/*
 * Builds the configuration table of a DC system proxy. InitTableConfig creates one ElementConfig
 * per settable parameter, each bound to BindedEqu with a numeric id, a label, a group and
 * subgroup, a unit, a read/write accessor pair or one backing object, a help text and usually an
 * allowed range. Which elements are built depends on ProxyOptions flags and on McuModel, checked
 * block by block, so the same code yields different tables for different hardware. Most ranges are
 * read, at the moment this method runs, from three parallel _sysModel objects: a Min model, a Max
 * model and a current one. Some elements are kept in _ec fields and others are only constructed;
 * ids ascend in creation order, with the standard equipment entries and id 602 last.
 */
using System;
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.Strings;
using static ZalmeMex.WebSrv.Content.HtmlV2.HtmlV2Wizards;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        #region InitTable
        /// <summary>
        /// NoInlining stops the JIT from merging InitTableConfig into its callers. The method
        /// therefore always runs as a real call and shows up as its own frame in stack traces and
        /// profiles, whatever the caller looks like.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableConfig()
        {
            // Id 1 is built in MCU mode or in full-CAN mode. If neither flag is set, this method
            // never assigns _ecDCBusVotageAt25, and the field keeps whatever it held before the
            // call. The range arguments follow the pattern used for most elements below: the Min
            // model field, then the Max model field, then the current model field. Here all three
            // are named Float25.
            if (ProxyOptions.ModeWithMcu || ProxyOptions.ModeFullCan)
            {
                // The three text arguments after the id are the label, the group and the subgroup.
                // Id 1 passes null as its subgroup, while ids 2 to 9 below all pass
                // CStr.Sensact.AlarmParameters, so id 1 is filed directly under the DCBus group.
                this._ecDCBusVotageAt25 = new ElementConfig(BindedEqu, 1, CStr.DcSyst.DCBusFloatVoltageat25DegC, CStr.DcSyst.DCBus, null, SomeEnum.Unit.Volt,
                                                            GetVbusFloat25,
                                                            SetVbusFloat25, "The floating dc bus voltage of the system at 25 Celsius degree",
                                                           SomeFunctions.Range(_sysModel.MyConfigVbusMin.Float25, _sysModel.MyConfigVbusMax.Float25, _sysModel.MyConfigVbus.Float25));
            }
            // Ids 2 to 9 are built in every configuration, as four threshold/hysteresis pairs.
            // Each threshold sits at an even id (2 extra low, 4 low, 6 high, 8 extra high) and its
            // hysteresis follows at the next odd id. Each element takes its bounds from the
            // same-named field of MyConfigVbusMin, MyConfigVbusMax and MyConfigVbus. For example,
            // id 4 reads the three Low fields and id 5 reads the three LowHyst fields.
            this._ecDCBusVoltageExtraLow = new ElementConfig(BindedEqu, 2, CStr.DcSyst.DCBusVoltageExtraLow, CStr.DcSyst.DCBus, CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt,
                                                             GetVbusExtraLow,
                                                             SetVbusExtraLow,
                                                         "The bus voltage under which the alarm 'DC Bus Voltage Extra Low' is set.",
                                                         SomeFunctions.Range(_sysModel.MyConfigVbusMin.ExtraLow, _sysModel.MyConfigVbusMax.ExtraLow, _sysModel.MyConfigVbus.ExtraLow));
            // A hysteresis has its own accessor pair and its own range fields (ExtraLowHyst here),
            // separate from those of its threshold. Its limits can therefore be set in the models
            // independently of the threshold it goes with.
            this._ecDCBusVoltageExtraLowHyst = new ElementConfig(BindedEqu, 3, CStr.DcSyst.DCBusVoltageExtraLowHysteresis, CStr.DcSyst.DCBus, CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt,
                                                                   GetVbusExtraLowHyst,
                                                                   SetVbusExtraLowHyst,
                                                               "The voltage hysteresis on the alarm 'DC Bus Voltage Extra Low'.",
                                                               SomeFunctions.Range(_sysModel.MyConfigVbusMin.ExtraLowHyst, _sysModel.MyConfigVbusMax.ExtraLowHyst, _sysModel.MyConfigVbus.ExtraLowHyst));
            // Only the id, the label, the accessor names and the range field names change between
            // these eight constructions. Nothing in this method checks that they agree, so when
            // adding or editing a threshold, keep all four on the same name.
            this._ecDCBusVoltageLow = new ElementConfig(BindedEqu, 4, CStr.DcSyst.DCBusVoltageLow, CStr.DcSyst.DCBus, CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt,
                                                        GetVbusLow,
                                                        SetVbusLow,
                                                    "The bus voltage under which the alarm 'DC Bus Voltage Low' is set.",
                                                    SomeFunctions.Range(_sysModel.MyConfigVbusMin.Low, _sysModel.MyConfigVbusMax.Low, _sysModel.MyConfigVbus.Low));
            // Id 5 pairs with id 4: GetVbusLowHyst/SetVbusLowHyst and the LowHyst fields, in the
            // same DCBus group and AlarmParameters subgroup as the low threshold.
            this._ecDCBusVoltageLowHyst = new ElementConfig(BindedEqu, 5, CStr.DcSyst.DCBusVoltageLowHysteresis, CStr.DcSyst.DCBus, CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt,
                                                              GetVbusLowHyst,
                                                              SetVbusLowHyst,
                                                          "The voltage hysteresis on the alarm 'DC Bus Voltage Low",
                                                          SomeFunctions.Range(_sysModel.MyConfigVbusMin.LowHyst, _sysModel.MyConfigVbusMax.LowHyst, _sysModel.MyConfigVbus.LowHyst));
            // The high side mirrors the low side: id 6 uses the High fields and id 7 the HighHyst
            // fields of the three Vbus models.
            this._ecDCBusVoltageHigh = new ElementConfig(BindedEqu, 6, CStr.DcSyst.DCBusVoltageHigh, CStr.DcSyst.DCBus, CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt,
                                                         GetVbusHigh,
                                                         SetVbusHigh,
                                                     "The bus voltage over which the alarm 'DC Bus Voltage High' is set.",
                                                     SomeFunctions.Range(_sysModel.MyConfigVbusMin.High, _sysModel.MyConfigVbusMax.High, _sysModel.MyConfigVbus.High));
            this._ecDCBusVoltageHighHyst = new ElementConfig(BindedEqu, 7, CStr.DcSyst.DCBusVoltageHighHysteresis, CStr.DcSyst.DCBus, CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt,
                                                               GetVbusHighHyst,
                                                               SetVbusHighHyst,
                                                           "The voltage hysteresis on the alarm 'DC Bus Voltage High",
                                                           SomeFunctions.Range(_sysModel.MyConfigVbusMin.HighHyst, _sysModel.MyConfigVbusMax.HighHyst, _sysModel.MyConfigVbus.HighHyst));
            // Id 8 reads the ExtraHigh fields and id 9 the ExtraHighHyst fields, completing the
            // four pairs. Every element from id 2 to id 9 uses SomeEnum.Unit.Volt.
            this._ecDCBusVoltageExtraHigh = new ElementConfig(BindedEqu, 8, CStr.DcSyst.DCBusVoltageExtraHigh, CStr.DcSyst.DCBus, CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt,
                                                              GetVbusExtraHigh,
                                                              SetVbusExtraHigh,
                                                          "The bus voltage over which the alarm 'DC Bus Voltage Extra High' is set.",
                                                          SomeFunctions.Range(_sysModel.MyConfigVbusMin.ExtraHigh, _sysModel.MyConfigVbusMax.ExtraHigh, _sysModel.MyConfigVbus.ExtraHigh));
            this._ecDCBusVoltageExtraHighHyst = new ElementConfig(BindedEqu, 9, CStr.DcSyst.DCBusVoltageExtraHighHysteresis, CStr.DcSyst.DCBus, CStr.Sensact.AlarmParameters, SomeEnum.Unit.Volt,
                                                                    GetVbusExtraHighHyst,
                                                                    SetVbusExtraHighHyst,
                                                                "The voltage hysteresis on the alarm 'DC Bus Voltage Extra High",
                                                                SomeFunctions.Range(_sysModel.MyConfigVbusMin.ExtraHighHyst, _sysModel.MyConfigVbusMax.ExtraHighHyst, _sysModel.MyConfigVbus.ExtraHighHyst));
            // First of four McuManageBattery checks. This block covers ids 10 to 23; the others
            // cover ids 31 to 39, ids 69 to 77, and id 86 together with a model check. When the
            // flag is off, this method assigns none of the LVD, temperature compensation, string 1
            // charge or battery test fields.
            if (ProxyOptions.McuManageBattery)
            {
                // Id 10 is placed in the LVD group with no subgroup. Its bounds come from the
                // LVDDisconnectVoltage fields of the same three Vbus models that bound the bus
                // alarms above, so the LVD limits and the bus alarm limits are configured side by
                // side in those models.
                this._ecLVDDisconnectVoltage = new ElementConfig(BindedEqu, 10, CStr.DcSyst.LVDDisconnectVoltage, CStr.DcSyst.LVD, null, SomeEnum.Unit.Volt,
                                                                   GetLvdDisconnectVoltage,
                                                                   SetLvdDisconnectVoltage,
                                                               "The dc bus voltage under which the battery must be disconnected of the bus. This allows preserving the battery life. The load will be unpowered. This value has to be lower than the Battery test end voltage (CF70)",
                                                               SomeFunctions.Range(_sysModel.MyConfigVbusMin.LVDDisconnectVoltage, _sysModel.MyConfigVbusMax.LVDDisconnectVoltage, _sysModel.MyConfigVbus.LVDDisconnectVoltage));
                // The delay's bounds are also kept in the Vbus models, under
                // LVDDisconnectDelaySeconds, and its unit is SomeEnum.Unit.second. Ids 10 and 11
                // are the only elements assigned to fields in the LVD group; id 86 in the same
                // group is not stored.
                this._ecLVDDisconnectDelay = new ElementConfig(BindedEqu, 11, CStr.DcSyst.LVDDisconnectDelay, CStr.DcSyst.LVD, null, SomeEnum.Unit.second,
                                                                 GetLvdDisconnectDelaySeconds,
                                                                 SetLvdDisconnectDelaySeconds,
                                                             "The delay in second before disconnecting the battery if the dc bus voltage is under the configured disconnected voltage. This avoids disconnection during a low bus transient.",
                                                             SomeFunctions.Range(_sysModel.MyConfigVbusMin.LVDDisconnectDelaySeconds, _sysModel.MyConfigVbusMax.LVDDisconnectDelaySeconds, _sysModel.MyConfigVbus.LVDDisconnectDelaySeconds));

                // Battery type (id 15) needs both McuManageBattery and McuSupportNiMh. The
                // instance is not kept in a field. Its range argument is null, and the allowed
                // values are given by ArraysOfChoices.BatteryType instead.
                if (ProxyOptions.McuSupportNiMh)
                {

                    // LicInfo.Battery is passed as an extra trailing constructor argument. The
                    // boost and battery test elements use the same form, while other elements set
                    // a license through the RequLic initializer.
                    new ElementConfig(BindedEqu, 15, CStr.Batt.BatteryType, CStr.DcSyst.Battery, null, SomeEnum.Unit.None,
                                                                GetBatteryType,
                                                                SetBatteryType,
                                                              "Type of the battery", null, LicInfo.Battery)
                                                              {
                                                                  // Both properties are object initializer
                                                                  // assignments. They take effect only after the
                                                                  // ElementConfig constructor has returned, so
                                                                  // anything that constructor does with the new
                                                                  // element sees their earlier values.
                                                                  GetArrayOfChoices = ArraysOfChoices.BatteryType,
                                                                  ImpactOtherElements = true,
                                                              };

                }

                // Ids 21 to 23 share the Battery group and the TemperatureCompensation subgroup.
                // They take their bounds from the three MyConfigTempCompensation models rather
                // than from the Vbus models. The slope uses Unit.mVpDeg, while the two limits that
                // follow use Unit.Volt.
                this._ecTemperatureCompensationSlope = new ElementConfig(BindedEqu, 21, CStr.DcSyst.TemperatureCompensationSlope, CStr.DcSyst.Battery, CStr.DcSyst.TemperatureCompensation,
                                                                           SomeEnum.Unit.mVpDeg,
                                                                           GetTempCompensationSlope,
                                                                           SetTempCompensationSlope,
                                                                         "The slope of the battery temperature compensation in mv/degree. For a 48V system, -72mV/degree is often used.",
                                                                         SomeFunctions.Range(_sysModel.MyConfigTempCompensationMin.Slope, _sysModel.MyConfigTempCompensationMax.Slope, _sysModel.MyConfigTempCompensation.Slope));
                // The positive and negative compensation limits are separate elements with
                // separate accessors and separate range fields, so each is bounded on its own.
                this._ecMaximumPositiveTemperatureCompensation = new ElementConfig(BindedEqu, 22, CStr.DcSyst.MaximumPositiveTemperatureCompensation, CStr.DcSyst.Battery,
                                                                                     CStr.DcSyst.TemperatureCompensation,
                                                                                     SomeEnum.Unit.Volt,
                                                                                     GetMaxPositiveTempCompensation,
                                                                                     SetMaxPositiveTempCompensation,
                                                                                 "The maximal allowed positive compensation.",
                                                                                 SomeFunctions.Range(_sysModel.MyConfigTempCompensationMin.MaxPositiveTempCompensation, _sysModel.MyConfigTempCompensationMax.MaxPositiveTempCompensation, _sysModel.MyConfigTempCompensation.MaxPositiveTempCompensation));
                // Id 23 differs from id 22 only in its label, its accessors and its
                // MaxNegativeTempCompensation range fields. Whatever sign the value carries is set
                // by those model fields, not by this code.
                this._ecMaximumNegativeTemperatureCompensation = new ElementConfig(BindedEqu, 23, CStr.DcSyst.MaximumNegativeTemperatureCompensation, CStr.DcSyst.Battery,
                                                                                     CStr.DcSyst.TemperatureCompensation,
                                                                                     SomeEnum.Unit.Volt,
                                                                                     GetMaxNegativeTempCompensation,
                                                                                     SetMaxNegativeTempCompensation,
                                                                                 "The maximal allowed negative compensation.",
                                                                                 SomeFunctions.Range(_sysModel.MyConfigTempCompensationMin.MaxNegativeTempCompensation, _sysModel.MyConfigTempCompensationMax.MaxNegativeTempCompensation, _sysModel.MyConfigTempCompensation.MaxNegativeTempCompensation));
            }

            // Id 25 is built in every configuration. Its range is written in the code as Range(0,
            // 100, 0): 0 to 100 rectifiers, with 0 as the third argument. It does not read
            // _sysModel, so changing the models has no effect on its bounds.
            this._ecMinimalNumberOfPresentRectifiers = new ElementConfig(BindedEqu, 25, CStr.DcSyst.MinimalNumberOfPresentRectifiers, CStr.DcSyst.Rectifiers,
                                                                              CStr.Sensact.AlarmParameters,
                                                                              SomeEnum.Unit.NoneNumber,
                                                                              GetMinimalNumberOfRectifiers,
                                                                              SetMinimalNumberOfRectifiers,
                                                                              "The minimal number of rectifier which must be present. If there is less present rectifiers, the alarm 'Missing Rectifiers' is set.",
                                                                              SomeFunctions.Range(0, 100, 0));
            // The rectifier model is a NoneString element. An empty string is passed in the range
            // position, where the numeric elements pass a SomeFunctions.Range result.
            this._ecRectifierModel = new ElementConfig(BindedEqu, 26, CStr.DcSyst.RectifierModel, CStr.DcSyst.Rectifiers, null,
                                                     SomeEnum.Unit.NoneString,
                                                     GetRectifierModelDefinedConfig,
                                                     SetRectifierModelDefinedConfig, "The rectifier model", "");

            // Id 27 is read through ListForcedRectifierIdToString and written through
            // SetForcedRectifierIds. Like id 26, it is a NoneString element with an empty string
            // in the range position. It sits in the RemoteOff subgroup, which it shares with id
            // 161.
            this._ecForcedRemoteOffRectifiers = new ElementConfig(BindedEqu, 27, CStr.DcSyst.ForcedRemoteOffRectifers, CStr.DcSyst.Rectifiers, CStr.DcSyst.RemoteOff,
                                                     SomeEnum.Unit.NoneString,
                                                     ListForcedRectifierIdToString,
                                                     SetForcedRectifierIds, "A list of rectifier which are forced in remote off. The id of the rectifier must be coma separated. Ex: 1,3 will maintain rectifier 1 and 3 off.", "");


            // Ids 28 and 29 are built only in full-CAN mode, and both pass empty help and range
            // strings. In MCU-only mode this method leaves the two fields as they were.
            if (ProxyOptions.ModeFullCan)
            {
                this._ecRectifierRangeCANNodeIDs = new ElementConfig(BindedEqu, 28, CStr.DcSyst.RectifierCANNodeIDsRange, CStr.DcSyst.Rectifiers, null,
                                                                       SomeEnum.Unit.NoneString,
                                                                       GetRectifierNodeIdRange,
                                                                       SetRectifierNodeIdRange,
                                                                     "", "");
                this._ecRectifierDeclaredPresentCANNodeIDs = new ElementConfig(BindedEqu, 29, CStr.DcSyst.RectifierIdsDeclared, CStr.DcSyst.Rectifiers, null,
                                                                                 SomeEnum.Unit.NoneString,
                                                                                 GetDeclaredRectifiers,
                                                                                 SetDeclaredRectifiers, "", "");
            }

            // Second McuManageBattery block, ids 31 to 39. It holds the string 1 charge limit and
            // capacity, the battery temperature and discharge alarm settings, and the two autonomy
            // parameters.
            if (ProxyOptions.McuManageBattery)
            {
                // The charge limit uses Unit.DcAmps and the BatteryChargeParameters subgroup, with
                // bounds from the ChLim1 fields of the three Battery models. The string 2 and 3
                // limits further down pass null as their subgroup instead.
                this._ecBatteryChargeCurrentLimit = new ElementConfig(BindedEqu, 31, CStr.DcSyst.BatteryChargeCurrentLimit, CStr.DcSyst.Battery, CStr.DcSyst.BatteryChargeParameters, SomeEnum.Unit.DcAmps,
                                                                        GetBatteryChargeLimit1,
                                                                        SetBatteryChargeLimit1,
                                                                      "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.",
                                                                      SomeFunctions.Range(_sysModel.MyConfigBatteryMin.ChLim1, _sysModel.MyConfigBatteryMax.ChLim1, _sysModel.MyConfigBattery.ChLim1));
                // Capacity is stored in whole Ah. The range comes from the Battery Min and
                // Max models.
                this._ecBatteryStringCapacity = new ElementConfig(BindedEqu, 32, CStr.DcSyst.BatteryStringCapacity, CStr.DcSyst.Battery, null, SomeEnum.Unit.Ah,
                                                                    GetBatteryCapacity,
                                                                    SetBatteryCapacity,
                                                                  "The battery capacity in Ah.",
                                                                  SomeFunctions.Range(_sysModel.MyConfigBatteryMin.Capacity, _sysModel.MyConfigBatteryMax.Capacity, _sysModel.MyConfigBattery.Capacity)
                                                                  );
                // Ids 33 to 35 are a low and a high temperature threshold sharing one hysteresis
                // element (id 35). The bus voltage alarms above work differently: there, each
                // threshold has a hysteresis of its own.
                this._ecBatteryTemperatureLow = new ElementConfig(BindedEqu, 33, CStr.DcSyst.BatteryTemperatureLow, CStr.DcSyst.Battery, CStr.Sensact.AlarmParameters, SomeEnum.Unit.DegreeCelcius,
                                                                    GetBatteryTempLow,
                                                                    SetBatteryTempLow,
                                                                  "The temperature under which the alarm 'Battery Temperature Too Low' must be set.",
                                                                  SomeFunctions.Range(_sysModel.MyConfigBatteryMin.TempLow, _sysModel.MyConfigBatteryMax.TempLow, _sysModel.MyConfigBattery.TempLow)
                                                                  );
                // The high threshold reads the TempHigh fields and the shared hysteresis reads
                // TempHysteresis. All three elements use Unit.DegreeCelcius and the
                // AlarmParameters subgroup.
                this._ecBatteryTemperatureHigh = new ElementConfig(BindedEqu, 34, CStr.DcSyst.BatteryTemperatureHigh, CStr.DcSyst.Battery, CStr.Sensact.AlarmParameters, SomeEnum.Unit.DegreeCelcius,
                                                                     GetBatteryTempHigh,
                                                                     SetBatteryTempHigh,
                                                                   "The temperature over which the alarm 'Battery Temperature Too High' must be set.",
                                                                   SomeFunctions.Range(_sysModel.MyConfigBatteryMin.TempHigh, _sysModel.MyConfigBatteryMax.TempHigh, _sysModel.MyConfigBattery.TempHigh)
                                                                   );
                this._ecBatteryTemperatureHysteresis = new ElementConfig(BindedEqu, 35, CStr.DcSyst.BatteryTemperatureHysteresis, CStr.DcSyst.Battery, CStr.Sensact.AlarmParameters, SomeEnum.Unit.DegreeCelcius,
                                                                           GetBatteryTempHysteresis,
                                                                           SetBatteryTempHysteresis,
                                                                         "The hysteresis on the 'Battery Temperature Too High' and 'Battery Temperature Too Low' alarms.",
                                                                         SomeFunctions.Range(_sysModel.MyConfigBatteryMin.TempHysteresis, _sysModel.MyConfigBatteryMax.TempHysteresis, _sysModel.MyConfigBattery.TempHysteresis)
                                                                         );
                // Ids 36 and 37 are a current threshold and its hysteresis. Both use DcAmps and
                // are bounded by the IsDischargingCurrent and IsDischargingCurrentHyst fields of
                // the Battery models.
                this._ecMinimalCurrentForDischargingAlarm = new ElementConfig(BindedEqu, 36, CStr.DcSyst.MinimalCurrentForDischargingAlarm, CStr.DcSyst.Battery, CStr.Sensact.AlarmParameters, SomeEnum.Unit.DcAmps,
                                                                                GetIsDischargingCurrent,
                                                                                SetIsDischargingCurrent,
                                                                              "The minimal discharging current to set the 'Battery On Discharge' alarm.",
                                                                              SomeFunctions.Range(_sysModel.MyConfigBatteryMin.IsDischargingCurrent, _sysModel.MyConfigBatteryMax.IsDischargingCurrent, _sysModel.MyConfigBattery.IsDischargingCurrent)
                                                                              );
                this._ecCurrentHysteresisForDischargingAlarm = new ElementConfig(BindedEqu, 37, CStr.DcSyst.CurrentHysteresisForDischargingAlarm, CStr.DcSyst.Battery, CStr.Sensact.AlarmParameters, SomeEnum.Unit.DcAmps,
                                                                                   GetIsDischargingCurrentHyst,
                                                                                   SetIsDischargingCurrentHyst,
                                                                                 "The hysteresis on the 'Battery On Discharge' alarm.",
                                                                                 SomeFunctions.Range(_sysModel.MyConfigBatteryMin.IsDischargingCurrentHyst, _sysModel.MyConfigBatteryMax.IsDischargingCurrentHyst, _sysModel.MyConfigBattery.IsDischargingCurrentHyst)
                                                                                 );
                // The Peukert range is written in the code as 1 to 2. Only the third argument
                // comes from the model, MyConfigBattery.PeukertNumber; the Min and Max models are
                // not read. Worked through the help text's formula (ln t2 - ln t1)/(ln i1 - ln
                // i2): with t1 = 1 h at i1 = 20 A and t2 = 2 h at i2 = 10 A, both differences are
                // ln 2, which gives exactly 1.
                this._ecPeukertNumber = new ElementConfig(BindedEqu, 38, CStr.DcSyst.PeukertNumber, CStr.DcSyst.Battery, CStr.DcSyst.Autonomy, SomeEnum.Unit.NoneString,
                                                                    GetPeukertNumber,
                                                                    SetPeukertNumber, @"The Peukert number relates to the internal resistance of a battery and provides an indication of the excpected capacity. The ideal number is 1. This value can be calculated with the formula: (ln(t2)-ln(t1))/(ln(i1)-ln(i2)) where tx is the autonomy in hours at a constant discharge current of ix Amps. Often, we use t1 = 1h and t2 = 10h",
                                                                 SomeFunctions.Range(1, 2, _sysModel.MyConfigBattery.PeukertNumber));
                // The wizard text reads Equip and Id from the element just built, so this
                // assignment must come after its constructor. It concatenates "onclick=", the
                // element's Equip.FullPath, "/config_table/" and the Id. With an Id of 38 the text
                // would end in "/config_table/38".
                this._ecPeukertNumber.Wizard = new WizardInfo(WizardPages.PeukertCalculation, "onclick=" + this._ecPeukertNumber.Equip.FullPath + "/config_table/" + _ecPeukertNumber.Id);

                // Max depth of discharge (id 39) is not kept in a field. Its range is written in
                // the code as 10 to 100, and the third argument is
                // MyConfigBattery.MaxDepthOfDischarge. It shares the Autonomy subgroup with the
                // Peukert number.
                new ElementConfig(BindedEqu, 39, CStr.DcSyst.MaxDepthOfDischargeForAutonomyEstimation, CStr.DcSyst.Battery, CStr.DcSyst.Autonomy, SomeEnum.Unit.NoneNumber,
                    GetMaxDepthOfDischarge,
                    SetMaxDepthOfDischarge, @"It is generally recommended to discharge maximum 60% of the battery capacity to enhance battery lifetime. By default, 100% is used for autonomy calculation. This parameter can also be used to take into account the age of the battery",
                                                                             SomeFunctions.Range(10, 100, _sysModel.MyConfigBattery.MaxDepthOfDischarge));
            }

            // Id 40 depends only on SupportMultipleString, not on McuManageBattery or the MCU
            // model. It passes the literal text "1-3 or 0-2" in the range position instead of a
            // SomeFunctions.Range result.
            if (ProxyOptions.SupportMultipleString)
            {
                this._ecNumberOfBatteryString = new ElementConfig(BindedEqu, 40, CStr.DcSyst.NumberOfBatteryString, CStr.DcSyst.Battery, null, SomeEnum.Unit.NoneNumber,
                                                                    GetNumberOfBatteryStrings,
                                                                    SetNumberOfBatteryStrings,
                                                                  "The Number of Battery String in the system",
                                                                  "1-3 or 0-2");
            }

            // Id 41 is placed in the CurrentSensors group and the Shunt1 subgroup, not under
            // Battery. It is built only when ShuntRangeIsConfigurable, with bounds from the
            // ShuntRatingAt60mV fields of the Battery models.
            if (ProxyOptions.ShuntRangeIsConfigurable)
            {
                this._ecShuntRatingAt60mV = new ElementConfig(BindedEqu, 41, CStr.DcSyst.ShuntRatingAt60mV, CStr.Sensact.CurrentSensors, CStr.Sensact.Shunt1, SomeEnum.Unit.DcAmps,
                                                                    GetShuntRating,
                                                                    SetShuntRating,
                                                                  "The rating of the battery shunt at 60mV.",
                                                                  SomeFunctions.Range(_sysModel.MyConfigBatteryMin.ShuntRatingAt60mV, _sysModel.MyConfigBatteryMax.ShuntRatingAt60mV, _sysModel.MyConfigBattery.ShuntRatingAt60mV)
                                                                  );
            }

            // Ids 42 to 47 depend on the MCU model alone, not on McuManageBattery,
            // SupportMultipleString or ShuntRangeIsConfigurable. Their group labels come from
            // StrPtrWithParams.New(CStr.DcSyst.Battery, n) with n = 2 or 3, and their subgroup is
            // null.
            if ((this.McuModel == PellaNors.MCU3048M6))
            {
                // Each string has its own charge limit field, ChLim2 or ChLim3, within the bounds of
                // string 1's.
                this._ecBatteryChargeCurrentLimit2 = new ElementConfig(BindedEqu, 42, CStr.DcSyst.Battery2ChargeCurrentLimit, StrPtrWithParams.New(CStr.DcSyst.Battery, 2), null, SomeEnum.Unit.DcAmps,
                                                                        GetBatteryChargeLimit2,
                                                                        SetBatteryChargeLimit2,
                                                                      "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.",
                                                                      SomeFunctions.Range(_sysModel.MyConfigBatteryMin.ChLim1, _sysModel.MyConfigBatteryMax.ChLim1, _sysModel.MyConfigBattery.ChLim1));
                // Capacity for string 2 uses the same three Capacity fields as id 32, including
                // the third argument. Strings 1 and 2 are therefore offered the same current value
                // from MyConfigBattery.
                this._ecBatteryStringCapacity2 = new ElementConfig(BindedEqu, 43, CStr.DcSyst.Battery2StringCapacity, StrPtrWithParams.New(CStr.DcSyst.Battery, 2), null, SomeEnum.Unit.Ah,
                                                                     GetBatteryCapacity2,
                                                                     SetBatteryCapacity2,
                                                                   "The battery capacity in Ah.",
                                                                   SomeFunctions.Range(_sysModel.MyConfigBatteryMin.Capacity, _sysModel.MyConfigBatteryMax.Capacity, _sysModel.MyConfigBattery.Capacity));


                // Ids 44 and 47 reuse id 41's ShuntRatingAt60mV label and its range fields. They
                // are told apart only by their group (Battery 2 or Battery 3) and by their
                // accessors, GetShunt2Rating/SetShunt2Rating and GetShunt3Rating/SetShunt3Rating.
                this._ecShuntMCU2RatingAt60mV = new ElementConfig(BindedEqu, 44, CStr.DcSyst.ShuntRatingAt60mV, StrPtrWithParams.New(CStr.DcSyst.Battery, 2), null, SomeEnum.Unit.DcAmps,
                                                                    GetShunt2Rating,
                                                                    SetShunt2Rating,
                                                                  "The rating of the battery shunt at 60mV.",
                                                                  SomeFunctions.Range(_sysModel.MyConfigBatteryMin.ShuntRatingAt60mV, _sysModel.MyConfigBatteryMax.ShuntRatingAt60mV, _sysModel.MyConfigBattery.ShuntRatingAt60mV));
                // String 3 repeats the string 2 layout with ids 45 to 47, the Battery3 labels and
                // the accessors ending in 3. Its range fields are the same as those of string 2.
                this._ecBatteryChargeCurrentLimit3 = new ElementConfig(BindedEqu, 45, CStr.DcSyst.Battery3ChargeCurrentLimit, StrPtrWithParams.New(CStr.DcSyst.Battery, 3), null, SomeEnum.Unit.DcAmps,
                                                                         GetBatteryChargeLimit3,
                                                                         SetBatteryChargeLimit3,
                                                                       "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.",
                                                                       SomeFunctions.Range(_sysModel.MyConfigBatteryMin.ChLim1, _sysModel.MyConfigBatteryMax.ChLim1, _sysModel.MyConfigBattery.ChLim1));
                this._ecBatteryStringCapacity3 = new ElementConfig(BindedEqu, 46, CStr.DcSyst.Battery3StringCapacity, StrPtrWithParams.New(CStr.DcSyst.Battery, 3), null, SomeEnum.Unit.Ah,
                                                                     GetBatteryCapacity3,
                                                                     SetBatteryCapacity3,
                                                                   "The battery capacity in Ah.",
                                                                   SomeFunctions.Range(_sysModel.MyConfigBatteryMin.Capacity, _sysModel.MyConfigBatteryMax.Capacity, _sysModel.MyConfigBattery.Capacity));

                this._ecShuntMCU3RatingAt60mV = new ElementConfig(BindedEqu, 47, CStr.DcSyst.ShuntRatingAt60mV, StrPtrWithParams.New(CStr.DcSyst.Battery, 3), null, SomeEnum.Unit.DcAmps,
                                                                    GetShunt3Rating,
                                                                    SetShunt3Rating,
                                                                  "The rating of the battery shunt at 60mV.",
                                                                  SomeFunctions.Range(_sysModel.MyConfigBatteryMin.ShuntRatingAt60mV, _sysModel.MyConfigBatteryMax.ShuntRatingAt60mV, _sysModel.MyConfigBattery.ShuntRatingAt60mV));
            }

            // Boost ids 51 to 55 are built only when McuCanManageBoost is set. Each passes
            // LicInfo.Battery as a trailing argument and uses the Battery group and Boost
            // subgroup, bounded by the MyConfigBoostMin, MyConfigBoostMax and MyConfigBoost
            // models.
            if (ProxyOptions.McuCanManageBoost)
            {
                // The boost-automatic element is read and written through
                // GetEnableAutoEqualize/SetEnableAutoEqualize and bounded by the
                // EnableAutoEqualize fields. Its choices, ArraysOfChoices.Boolean, are set in the
                // initializer after construction.
                this._ecBoostAutomatic = new ElementConfig(BindedEqu, 51, CStr.DcSyst.BoostAutomatic, CStr.DcSyst.Battery, CStr._enum.Boost, SomeEnum.Unit.NoneBool,
                                                             GetEnableAutoEqualize,
                                                             SetEnableAutoEqualize,
                                                          "The boost mode must be automatically after the fact that during a mains failure, the bus voltage went under the configured 'Boost Activation Low Voltage'. This allows charging the battery faster.",
                                                          SomeFunctions.Range(_sysModel.MyConfigBoostMin.EnableAutoEqualize, _sysModel.MyConfigBoostMax.EnableAutoEqualize, _sysModel.MyConfigBoost.EnableAutoEqualize), LicInfo.Battery)
                {
                    GetArrayOfChoices = ArraysOfChoices.Boolean
                };

                // Boost activation low voltage uses the ArmingLowVoltage accessors and range
                // fields. Search under that name when tracing it into the model.
                this._ecBoostActivationLowVoltage = new ElementConfig(BindedEqu, 52, CStr.DcSyst.BoostActivationLowVoltage, CStr.DcSyst.Battery, CStr._enum.Boost, SomeEnum.Unit.Volt,
                                                                        GetBoostArmingLowVoltage,
                                                                        SetBoostArmingLowVoltage,
                                                                      "The voltage under which the boost mode can be activated.",
                                                                      SomeFunctions.Range(_sysModel.MyConfigBoostMin.ArmingLowVoltage, _sysModel.MyConfigBoostMax.ArmingLowVoltage, _sysModel.MyConfigBoost.ArmingLowVoltage), LicInfo.Battery);
                // Boost termination voltage uses the EqualizeVoltage accessors and range fields,
                // so its model field is found under that name rather than under a name containing
                // Termination.
                this._ecBoostTerminationVoltage = new ElementConfig(BindedEqu, 53, CStr.DcSyst.BoostTerminationVoltage, CStr.DcSyst.Battery, CStr._enum.Boost, SomeEnum.Unit.Volt,
                                                                      GetEqualizeVoltage,
                                                                      SetEqualizeVoltage,
                                                                    "The voltage over which the system must go back to floating mode.",
                                                                    SomeFunctions.Range(_sysModel.MyConfigBoostMin.EqualizeVoltage, _sysModel.MyConfigBoostMax.EqualizeVoltage, _sysModel.MyConfigBoost.EqualizeVoltage), LicInfo.Battery);
                // Termination current uses the TerminationCurrentThreshold accessors and fields,
                // in DcAmps. Termination time (id 55) uses TerminationTime, in minutes.
                this._ecBoostTerminationCurrent = new ElementConfig(BindedEqu, 54, CStr.DcSyst.BoostTerminationCurrent, CStr.DcSyst.Battery, CStr._enum.Boost, SomeEnum.Unit.DcAmps,
                                                                      GetTerminationCurrentThreshold,
                                                                      SetTerminationCurrentThreshold,
                                                                    "The battery charging current under which the system must go back to floating mode.",
                                                                    SomeFunctions.Range(_sysModel.MyConfigBoostMin.TerminationCurrentThreshold, _sysModel.MyConfigBoostMax.TerminationCurrentThreshold, _sysModel.MyConfigBoost.TerminationCurrentThreshold), LicInfo.Battery);
                this._ecBoostTerminationTime = new ElementConfig(BindedEqu, 55, CStr.DcSyst.BoostTerminationTime, CStr.DcSyst.Battery, CStr._enum.Boost, SomeEnum.Unit.minute,
                                                                   GetTerminationTime,
                                                                   SetTerminationTime,
                                                                 "The time in minute after which the system must go back in floating mode.",
                                                                 SomeFunctions.Range(_sysModel.MyConfigBoostMin.TerminationTime, _sysModel.MyConfigBoostMax.TerminationTime, _sysModel.MyConfigBoost.TerminationTime), LicInfo.Battery);
            }
            //******* Rescue branch *******
            if (ProxyOptions.ModeFullCan && ProxyOptions.SupportRescueBranch)
            {

                // Id 61 needs both full-CAN mode and SupportRescueBranch. It is not kept in a
                // field and, like ids 28 and 29, it passes empty help and range strings.
                new ElementConfig(BindedEqu, 61, CStr.DcSyst.RescueBranchRectifierIdsDeclared, CStr.DcSyst.RescueBranchRectifiers, null,
                                                                                  SomeEnum.Unit.NoneString,
                                                                                  GetDeclaredRescueBranchRectifiers,
                                                                                  SetDeclaredRescueBranchRectifiers, "", "");
            }

            // Third McuManageBattery block: battery test settings, ids 69 to 77, all in the
            // BatteryTest subgroup. Every one except the cron rule at id 77 passes
            // LicInfo.Battery. Where a range is given, it is bounded by the MyConfigTestBatMin,
            // MyConfigTestBatMax and MyConfigTestBat models.
            if (ProxyOptions.McuManageBattery)
            {
                // The test type's range argument is null. Its values come from
                // ArraysOfChoices.BatteryTestType, assigned in the object initializer.
                this._ecBatteryTestType = new ElementConfig(BindedEqu, 69, CStr.DcSyst.BatteryTestType, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.None,
                                                              GetTestType,
                                                              SetTestType,
                                                            "Type of the battery test: <br> Capacity based: The battery must give the requested capacity before falling lower than a value <br>Time Based: The battery must sustain a defined load during a defined time.", null, LicInfo.Battery)
                {
                    GetArrayOfChoices = ArraysOfChoices.BatteryTestType
                };


                // The help texts of ids 10 and 70 state that the end voltage should stay above the
                // LVD disconnect voltage; the end voltage's setter (SetTestEndVoltage) takes it as its
                // lower bound.
                this._ecBatteryTestEndVoltage = new ElementConfig(BindedEqu, 70, CStr.DcSyst.BatteryTestEndVoltage, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.Volt,
                                                                    GetTestEndVoltage,
                                                                    SetTestEndVoltage,
                                                                  "The voltage at which any battery test must be stopped. This value has to be higher than the LVD Disconnect voltage (CF10)",
                                                                  SomeFunctions.Range(_sysModel.MyConfigTestBatMin.EndVoltage,
                                                                                               _sysModel.MyConfigTestBatMax.EndVoltage,
                                                                                               _sysModel.MyConfigTestBat.EndVoltage),
                    LicInfo.Battery);
                // The discharge ratio is a percentage bounded by the DischargeRatioCapacity
                // fields. Following the help text's own example, 30 on a 100 Ah string means 30 Ah
                // discharged during the test.
                this._ecBatteryTestDischargeRatio = new ElementConfig(BindedEqu, 71, CStr.DcSyst.BatteryTestDischargeRatio, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest,
                                                                        SomeEnum.Unit.percent,
                                                                        GetTestDischargeRatioCapacity,
                                                                        SetTestDischargeRatioCapacity,
                                                                      "The ratio of the battery capacity to discharge. If 30 is set, 30% of the battery will be discharged during the test",
                                                                      SomeFunctions.Range(_sysModel.MyConfigTestBatMin.DischargeRatioCapacity,
                                                                                                   _sysModel.MyConfigTestBatMax.DischargeRatioCapacity,
                                                                                                   _sysModel.MyConfigTestBat.DischargeRatioCapacity),
                    LicInfo.Battery);
                // The interval is in days and bounded by the DaysPeriod fields. The help text
                // gives 0 a special meaning, so the lowest value the table offers is
                // MyConfigTestBatMin.DaysPeriod.
                this._ecBatteryTestInterval = new ElementConfig(BindedEqu, 72, CStr.DcSyst.BatteryTestInterval, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.days,
                                                                  GetTestDaysPeriod,
                                                                  SetTestDaysPeriod,
                                                                "The number of days between two automatically started battery test. If this parameter is set to 0, the battery test is not started automatically. The user can remotely or locally start or force this test.",
                                                                SomeFunctions.Range(_sysModel.MyConfigTestBatMin.DaysPeriod,
                                                                                             _sysModel.MyConfigTestBatMax.DaysPeriod,
                                                                                             _sysModel.MyConfigTestBat.DaysPeriod),
                    LicInfo.Battery);
                // Ids 73 and 74 both use DcAmps: the requested discharge current and the minimal
                // current below which a test stops. They are bounded by the DischargeCurrent and
                // DischargeCurrentMin fields respectively.
                this._ecBatteryTestDischargeCurrent = new ElementConfig(BindedEqu, 73, CStr.DcSyst.BatteryTestDischargeCurrent, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest,
                                                                          SomeEnum.Unit.DcAmps,
                                                                          GetTestDischargeCurrent,
                                                                          SetTestDischargeCurrent,
                                                                        "The current at which the battery must be discharged during a battery test. The monitoring regulates the bus voltage in order to satisfy this condition. The load current must be of course higher than this parameter.",
                                                                        SomeFunctions.Range(_sysModel.MyConfigTestBatMin.DischargeCurrent,
                                                                                                     _sysModel.MyConfigTestBatMax.DischargeCurrent,
                                                                                                     _sysModel.MyConfigTestBat.DischargeCurrent),
                    LicInfo.Battery);

                this._ecBatteryTestMinimalDischargeCurrent = new ElementConfig(BindedEqu, 74, CStr.DcSyst.BatteryTestMinimalDischargeCurrent, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest,
                                                                                 SomeEnum.Unit.DcAmps,
                                                                                 GetTestDischargeCurrentMin,
                                                                                 SetTestDischargeCurrentMin,
                                                                               "The battery current under which the battery test must be stopped because the load is too low.",
                                                                               SomeFunctions.Range(_sysModel.MyConfigTestBatMin.DischargeCurrentMin,
                                                                                                            _sysModel.MyConfigTestBatMax.DischargeCurrentMin,
                                                                                                            _sysModel.MyConfigTestBat.DischargeCurrentMin), LicInfo.Battery);
                // The timeout is in minutes. Its label is BatteryTestDuration, while its accessors
                // and range fields are named TimeOutInMinutes.
                this._ecBatteryTestTimeOut = new ElementConfig(BindedEqu, 75, CStr.DcSyst.BatteryTestDuration, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SomeEnum.Unit.minute,
                                                                 GetTestTimeOutInMinutes,
                                                                 SetTestTimeOutInMinutes,
                                                               "The timeout in minute after which the battery test must be stopped.",
                                                               SomeFunctions.Range(_sysModel.MyConfigTestBatMin.TimeOutInMinutes,
                                                                                            _sysModel.MyConfigTestBatMax.TimeOutInMinutes,
                                                                                            _sysModel.MyConfigTestBat.TimeOutInMinutes),
                    LicInfo.Battery);

                // Id 76 is labelled BatteryTestRequestedMinutesWithoutMainsFailure. Its accessors
                // are named OnlyAfterNoAcFail and its range fields OnlyAfterNoACfailMinutes, all
                // for the same value in minutes.
                this._ecBatteryTestRequiredMinutesWithoutMainsFailure = new ElementConfig(BindedEqu, 76, CStr.DcSyst.BatteryTestRequestedMinutesWithoutMainsFailure, CStr.DcSyst.Battery,
                                                                                            CStr.DcSyst.BatteryTest,
                                                                                            SomeEnum.Unit.minute,
                                                                                            GetTestOnlyAfterNoAcFailMinutes,
                                                                                            SetTestOnlyAfterNoAcFailMinutes,
                                                                                          "The minimal time in minute without mains failure in order to allow a battery start. This parameter is not taken into account when the battery test is forced.",
                                                                                          SomeFunctions.Range(
                                                                                                  _sysModel.
                                                                                                      MyConfigTestBatMin.
                                                                                                      OnlyAfterNoACfailMinutes,
                                                                                                  _sysModel.
                                                                                                      MyConfigTestBatMax.
                                                                                                      OnlyAfterNoACfailMinutes,
                                                                                                  _sysModel.
                                                                                                      MyConfigTestBat.
                                                                                                      OnlyAfterNoACfailMinutes), LicInfo.Battery
                                                                                              );

                // The cron rule is a NoneString element with empty help and range strings and no
                // license argument.
                this._ecBatteryTestScheduler = new ElementConfig(BindedEqu, 77, CStr.DcSyst.BatteryTestSchedulerCronRule, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest,
                                                                   SomeEnum.Unit.NoneString,
                                                                   GetTestCronRule,
                                                                   SetTestCronRule,
                                                                 "", ""
                                                                 );
                // Like the Peukert wizard, this line reads the element's Id and must follow its
                // construction. It uses the key "cron_element=" and builds the path from
                // MyDcSystem.ParentPath, GetRelPath() and "/config_table/config/". The Peukert
                // link at id 38 instead uses the element's Equip.FullPath and "/config_table/".
                this._ecBatteryTestScheduler.Wizard = new WizardInfo(WizardPages.CronRuleWizard, "cron_element=" + MyDcSystem.ParentPath + MyDcSystem.GetRelPath() + "/config_table/config/" + _ecBatteryTestScheduler.Id);
            }

            // Smart energy (id 83) needs both ModeWithMcu and AllowSmartEnergy. It uses the
            // single-object overload: _smartRectOffCondition replaces the getter/setter pair and
            // there is no range. Its license is set through the RequLic initializer rather than as
            // a constructor argument.
            if (ProxyOptions.ModeWithMcu)
            {
                if (ProxyOptions.AllowSmartEnergy)
                {
                    new ElementConfig(BindedEqu, 83, CStr.DcSyst.SmartEnergyBooleanCondition, CStr.DcSyst.SmartEnergy, null, SomeEnum.Unit.NoneString,
                                                                _smartRectOffCondition,
                                                                 "This is the boolean condition which allows or not to automatically optimize the number of rectifier in remote off.") { RequLic = LicInfo.Asset };
                }
            }

            // Fourth McuManageBattery check, further limited to MCU models other than MCU300Vdc.
            // The MCU300Vdc case is the one that later gets id 201.
            if (ProxyOptions.McuManageBattery && (McuModel != PellaNors.MCU300Vdc))
            {
                // The LVD node id list is a NoneString element in the LVD group. Its range
                // position holds SomeFunctions.TrueFalseRange(false), and it is the only element
                // in this method passed LicInfo.Basic.
                new ElementConfig(BindedEqu, 86, CStr.DcSyst.BatteryLVDNodeId, CStr.DcSyst.LVD, null, SomeEnum.Unit.NoneString,
                                                                        GetLvdNodeIdString,
                                                                        SetLvdNodeIdString,
                                                                        "This is a list of the node id of the Smart Electronic LVDs, coma separated",
                                                                        SomeFunctions.TrueFalseRange(false), LicInfo.Basic);
            }

            // The digital input checks are cumulative: with NumberOfDigitalInput = 3, the blocks
            // for inputs 1, 2 and 3 run and ids 91 to 96 are built. For n from 1 to 10, input n
            // gets a name element at id 89 + 2n and a normally-closed flag at id 90 + 2n.
            if (ProxyOptions.NumberOfDigitalInput >= 1)
            {
                // The last argument is Ea25DigitalInput1.NamePtr.Str, read when this constructor
                // runs. If Ea25DigitalInput1 or its NamePtr is null at that point, the call throws
                // a NullReferenceException.
                new ElementConfig(BindedEqu, 91, CStr.Sensact.DigitalInput1Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput1,
                                                 SomeEnum.Unit.NoneString,
                                                 GetDigitalInput1Name,
                                                 SetDigitalInput1Name, "The name of the digital input 1", Ea25DigitalInput1.NamePtr.Str);


                // The normally-closed flag uses the single-object overload with _input1IsNC and no
                // range. Each input n has its own _inputnIsNC field and its own Ea element
                // supplying the name text.
                new ElementConfig(BindedEqu, 92, CStr.Sensact.DigitalInput1NormallyClosed, CStr.Sensact.DigitalInputs,
                                                         CStr.Sensact.DigitalInput1,
                                                         SomeEnum.Unit.NoneBool,
                                                         _input1IsNC, "True/False value defining if the digital input 1 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            if (ProxyOptions.NumberOfDigitalInput >= 2)
            {
                // Input 2: 89 + 4 = 93 for the name, taken from Ea26DigitalInput2, and 94 for the
                // flag backed by _input2IsNC.
                new ElementConfig(BindedEqu, 93, CStr.Sensact.DigitalInput2Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput2,
                                                 SomeEnum.Unit.NoneString,
                                                 GetDigitalInput2Name,
                                                 SetDigitalInput2Name, "The name of the digital input 2", Ea26DigitalInput2.NamePtr.Str);


                new ElementConfig(BindedEqu, 94, CStr.Sensact.DigitalInput2NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput2,
                                                         SomeEnum.Unit.NoneBool,
                                                         _input2IsNC, "True/False value defining if the digital input 2 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            if (ProxyOptions.NumberOfDigitalInput >= 3)
            {
                // Input 3: 89 + 6 = 95 for the name, from Ea27DigitalInput3, and 96 for the flag
                // from _input3IsNC.
                new ElementConfig(BindedEqu, 95, CStr.Sensact.DigitalInput3Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput3,
                                                 SomeEnum.Unit.NoneString,
                                                 GetDigitalInput3Name,
                                                 SetDigitalInput3Name, "The name of the digital input 3", Ea27DigitalInput3.NamePtr.Str);

                new ElementConfig(BindedEqu, 96, CStr.Sensact.DigitalInput3NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput3,
                                                         SomeEnum.Unit.NoneBool,
                                                         _input3IsNC, "True/False value defining if the digital input 3 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            if (ProxyOptions.NumberOfDigitalInput >= 4)
            {
                // Input 4: 89 + 8 = 97 for the name, from Ea28DigitalInput4, and 98 for the flag
                // from _input4IsNC.
                new ElementConfig(BindedEqu, 97, CStr.Sensact.DigitalInput4Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput4,
                                                 SomeEnum.Unit.NoneString,
                                                 GetDigitalInput4Name,
                                                 SetDigitalInput4Name, "The name of the digital input 4", Ea28DigitalInput4.NamePtr.Str);


                new ElementConfig(BindedEqu, 98, CStr.Sensact.DigitalInput4NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput4,
                                                         SomeEnum.Unit.NoneBool,
                                                         _input4IsNC, "True/False value defining if the digital input 4 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            if (ProxyOptions.NumberOfDigitalInput >= 5)
            {
                // Input 5: 89 + 10 = 99 for the name, from Ea29DigitalInput5, and 100 for the flag
                // from _input5IsNC.
                new ElementConfig(BindedEqu, 99, CStr.Sensact.DigitalInput5Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput5,
                                                 SomeEnum.Unit.NoneString,
                                                 GetDigitalInput5Name,
                                                 SetDigitalInput5Name, "The name of the digital input 5", Ea29DigitalInput5.NamePtr.Str);

                new ElementConfig(BindedEqu, 100, CStr.Sensact.DigitalInput5NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput5,
                                                         SomeEnum.Unit.NoneBool,
                                                         _input5IsNC, "True/False value defining if the digital input 5 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            if (ProxyOptions.NumberOfDigitalInput >= 6)
            {
                // Input 6: 89 + 12 = 101 for the name, from Ea30DigitalInput6, and 102 for the
                // flag from _input6IsNC.
                new ElementConfig(BindedEqu, 101, CStr.Sensact.DigitalInput6Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput6,
                                                 SomeEnum.Unit.NoneString,
                                                 GetDigitalInput6Name,
                                                 SetDigitalInput6Name
                                               , "The name of the digital input 6", Ea30DigitalInput6.NamePtr.Str);

                new ElementConfig(BindedEqu, 102, CStr.Sensact.DigitalInput6NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput6,
                                                         SomeEnum.Unit.NoneBool,
                                                         _input6IsNC, "True/False value defining if the digital input 6 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            if (ProxyOptions.NumberOfDigitalInput >= 7)
            {
                // Input 7: 89 + 14 = 103 for the name, from Ea31DigitalInput7, and 104 for the
                // flag from _input7IsNC.
                new ElementConfig(BindedEqu, 103, CStr.Sensact.DigitalInput7Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput7,
                                                 SomeEnum.Unit.NoneString,
                                                 GetDigitalInput7Name,
                                                 SetDigitalInput7Name, "The name of the digital input 7", Ea31DigitalInput7.NamePtr.Str);

                new ElementConfig(BindedEqu, 104, CStr.Sensact.DigitalInput7NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput7,
                                                         SomeEnum.Unit.NoneBool,
                                                         _input7IsNC, "True/False value defining if the digital input 7 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            if (ProxyOptions.NumberOfDigitalInput >= 8)
            {
                // Input 8: 89 + 16 = 105 for the name, from Ea32DigitalInput8, and 106 for the
                // flag from _input8IsNC.
                new ElementConfig(BindedEqu, 105, CStr.Sensact.DigitalInput8Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput8,
                                                 SomeEnum.Unit.NoneString,
                                                 GetDigitalInput8Name,
                                                 SetDigitalInput8Name, "The name of the digital input 8", Ea32DigitalInput8.NamePtr.Str);

                new ElementConfig(BindedEqu, 106, CStr.Sensact.DigitalInput8NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput8,
                                                         SomeEnum.Unit.NoneBool,
                                                         _input8IsNC, "True/False value defining if the digital input 8 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            if (ProxyOptions.NumberOfDigitalInput >= 9)
            {
                // Input 9: 89 + 18 = 107 for the name, from Ea33DigitalInput9, and 108 for the
                // flag from _input9IsNC.
                new ElementConfig(BindedEqu, 107, CStr.Sensact.DigitalInput9Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput9,
                                                 SomeEnum.Unit.NoneString,
                                                 GetDigitalInput9Name,
                                                 SetDigitalInput9Name, "The name of the digital input 9", Ea33DigitalInput9.NamePtr.Str);

                new ElementConfig(BindedEqu, 108, CStr.Sensact.DigitalInput9NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput9,
                                                         SomeEnum.Unit.NoneBool,
                                                         _input9IsNC, "True/False value defining if the digital input 9 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            if (ProxyOptions.NumberOfDigitalInput >= 10)
            {
                // Input 10 ends the regular block at ids 109 and 110, with its name from
                // Ea34DigitalInput10. Ids 111 to 114 go to the relays that follow.
                new ElementConfig(BindedEqu, 109, CStr.Sensact.DigitalInput10Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput10,
                                                  SomeEnum.Unit.NoneString,
                                                  GetDigitalInput10Name,
                                                  SetDigitalInput10Name, "The name of the digital input 10", Ea34DigitalInput10.NamePtr.Str);

                new ElementConfig(BindedEqu, 110, CStr.Sensact.DigitalInput10NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput10,
                                                          SomeEnum.Unit.NoneBool,
                                                          _input10IsNC, "True/False value defining if the digital input 10 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            // The relay checks are cumulative as well: relay n gets id 110 + n, so NumberOfRelays
            // = 2 builds ids 111 and 112. Each relay passes its EvalDryAlarmn object through the
            // single-object overload and requires LicInfo.Plc via RequLic.
            if (ProxyOptions.NumberOfRelays >= 1)
            {
                new ElementConfig(BindedEqu, 111, CStr.DcSyst.DryAlarm1AlternativeBooleanCondition, CStr.Sensact.Relays, CStr.Sensact.Relay1,
                                                                        SomeEnum.Unit.NoneString,
                                                                        EvalDryAlarm1, "Another Boolean condition to activate the dry alarm relay 1. The way to define boolean condition is detailed in the PLC chapter.") { RequLic = LicInfo.Plc };
            }

            // Relay 2 is id 112, backed by EvalDryAlarm2, in the Relays group with the Relay2
            // subgroup.
            if (ProxyOptions.NumberOfRelays >= 2)
            {
                new ElementConfig(BindedEqu, 112, CStr.DcSyst.DryAlarm2AlternativeBooleanCondition, CStr.Sensact.Relays, CStr.Sensact.Relay2,
                                                                        SomeEnum.Unit.NoneString,
                                                                        EvalDryAlarm2, "Another Boolean condition to activate the dry alarm relay 2. The way to define boolean condition is detailed in the PLC chapter.") { RequLic = LicInfo.Plc };
            }

            // Relay 3 is id 113, backed by EvalDryAlarm3. Relay 4 follows at id 114.
            if (ProxyOptions.NumberOfRelays >= 3)
            {
                new ElementConfig(BindedEqu, 113, CStr.DcSyst.DryAlarm3AlternativeBooleanCondition, CStr.Sensact.Relays, CStr.Sensact.Relay3,
                                                                        SomeEnum.Unit.NoneString,
                                                                        EvalDryAlarm3, "Another Boolean condition to activate the dry alarm relay 3. The way to define boolean condition is detailed in the PLC chapter.") { RequLic = LicInfo.Plc };
            }

            if (ProxyOptions.NumberOfRelays >= 4)
            {
                new ElementConfig(BindedEqu, 114, CStr.DcSyst.DryAlarm4AlternativeBooleanCondition, CStr.Sensact.Relays, CStr.Sensact.Relay4,
                                                                        SomeEnum.Unit.NoneString,
                                                                        EvalDryAlarm4, "Another Boolean condition to activate the dry alarm relay 4. The way to define boolean condition is detailed in the PLC chapter.") { RequLic = LicInfo.Plc };
            }

            // Input 11 does not follow the 89 + 2n pattern. That pattern would give ids 111 and
            // 112, which relays 1 and 2 already use, so input 11 takes ids 121 and 122. Its name
            // comes from Ea35DigitalInput11, and it is checked after the relays so that ids keep
            // ascending.
            if (ProxyOptions.NumberOfDigitalInput >= 11)
            {
                new ElementConfig(BindedEqu, 121, CStr.Sensact.DigitalInput11Name, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput11,
                                                  SomeEnum.Unit.NoneString,
                                                  GetDigitalInput11Name,
                                                  SetDigitalInput11Name, "The name of the digital input 11", Ea35DigitalInput11.NamePtr.Str);

                new ElementConfig(BindedEqu, 122, CStr.Sensact.DigitalInput11NormallyClosed, CStr.Sensact.DigitalInputs, CStr.Sensact.DigitalInput11,
                                                          SomeEnum.Unit.NoneBool,
                                                          _input11IsNC, "True/False value defining if the digital input 11 is normally closed. If this digital input is not in this default state, the related alarm is set.");
            }

            // Ambient temperature ids 131 to 133 pass an empty string in the range position,
            // unlike the battery temperature settings, which are bounded by model fields. The
            // hysteresis setter is named SetTemperatureAmbientConfHysteresis, while its getter is
            // GetAmbientTemperatureHysteresis.
            if (ProxyOptions.AmbientTemperature)
            {
                new ElementConfig(BindedEqu, 131, CStr.DcSyst.AmbientTemperatureLow, CStr.Sensact.Sensors, CStr.Sensact.Temperature,
                                                                        SomeEnum.Unit.DegreeCelcius,
                                                                        GetAmbientTemperatureLow,
                                                                        SetAmbientTemperatureLow,
                                                                      "The temperature under which the alarm 'Ambiant Temperature Too Low' must be set.", "");

                new ElementConfig(BindedEqu, 132, CStr.DcSyst.AmbientTemperatureHigh, CStr.Sensact.Sensors, CStr.Sensact.Temperature,
                                                                         SomeEnum.Unit.DegreeCelcius,
                                                                         GetAmbientTemperatureHigh,
                                                                         SetAmbientTemperatureHigh,
                                                                       "The temperature under which the alarm 'Ambiant Temperature Too Low' must be set.", "");
                new ElementConfig(BindedEqu, 133, CStr.DcSyst.AmbientTemperatureHysteresis, CStr.Sensact.Sensors,
                                                                      CStr.Sensact.Temperature,
                                                                      SomeEnum.Unit.DegreeCelcius,
                                                                      GetAmbientTemperatureHysteresis,
                                                                      SetTemperatureAmbientConfHysteresis,
                                                                    "The hysteresis on the 'Battery Temperature Too High' and 'Battery Temperature Too Low' alarms.", "");
            }

            // The humidity limits are written in the code as 0 to 100 percent. The third argument
            // is taken from _maxHumidity for id 135 and from _minHumidity for id 136, at the
            // moment this method runs.
            if (ProxyOptions.HumiditySensor)
            {
                new ElementConfig(BindedEqu, 135, CStr.Sensact.CabinetHumidityHigh, CStr.Sensact.Sensors, CStr.Sensact.HumiditySensor,
                                                                         SomeEnum.Unit.percent,
                                                                         GetMaxHumidity,
                                                                         SetMaxHumidity,
                                                                       "The relative humidity over which the cabinet humidity is too high",
                                                                       SomeFunctions.Range(0, 100, _maxHumidity));

                new ElementConfig(BindedEqu, 136, CStr.Sensact.CabinetHumidityLow, CStr.Sensact.Sensors, CStr.Sensact.HumiditySensor,
                                                                       SomeEnum.Unit.percent,
                                                                       GetMinHumidity,
                                                                       SetMinHumidity,
                                                                     "The relative humidity over which the cabinet humidity is too low",
                                                                      SomeFunctions.Range(0, 100, _minHumidity));
            }

            // Mains ids 141 to 143 use the single-object overload. They are backed by the
            // _phase123 fields, a single set of limits shared by all three phases.
            if (ProxyOptions.MonitorPhases)
            {
                new ElementConfig(BindedEqu, 141, CStr.DcSyst.ACVoltageLow, CStr.DcSyst.Mains, null,
                                                                  SomeEnum.Unit.Volt,
                                                                  _phase123LowLimit, "The AC voltage under which the alarm AC Low is set.");
                new ElementConfig(BindedEqu, 142, CStr.DcSyst.ACVoltageHigh, CStr.DcSyst.Mains, null,
                                                                  SomeEnum.Unit.Volt,
                                                                  _phase123HighLimit, "The AC voltage over which the alarm AC High is set.");
                new ElementConfig(BindedEqu, 143, CStr.DcSyst.ACVoltageHysteris, CStr.DcSyst.Mains, null,
                                                                  SomeEnum.Unit.Volt,
                                                                  _phase123Hysteresis, "The AC voltage hysteresis on alarms AC High and AC Low.");
                // Ids 144 to 146 hold one expression per phase. They are labelled by
                // StrPtrWithParams.New(CStr.DcSyst.ACPhaseXPLC, n) with n = 1, 2, 3, placed in the
                // ACBus group and backed by _evalAcPhasenVoltage.
                new ElementConfig(BindedEqu, 144, StrPtrWithParams.New(CStr.DcSyst.ACPhaseXPLC, 1), CStr.DcSyst.ACBus, null,
                                                                  SomeEnum.Unit.NoneString,
                                                                  _evalAcPhase1Voltage, "This is the mathematical expression of the calculation of AC phase 1. If empty, the rectifiers are used. The syntax for writting mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");
                new ElementConfig(BindedEqu, 145, StrPtrWithParams.New(CStr.DcSyst.ACPhaseXPLC, 2), CStr.DcSyst.ACBus, null,
                                                                  SomeEnum.Unit.NoneString,
                                                                  _evalAcPhase2Voltage, "This is the mathematical expression of the calculation of AC phase 2. If empty, the rectifiers are used. The syntax for writting mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");
                new ElementConfig(BindedEqu, 146, StrPtrWithParams.New(CStr.DcSyst.ACPhaseXPLC, 3), CStr.DcSyst.ACBus, null,
                                                                  SomeEnum.Unit.NoneString,
                                                                  _evalAcPhase3Voltage, "This is the mathematical expression of the calculation of AC phase 3. If empty, the rectifiers are used. The syntax for writting mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");
            }

            // The PLD condition (id 151) is built only when HasPLD is set. It is backed by
            // EvalPld1 through the single-object overload.
            if (ProxyOptions.HasPLD)
            {
                new ElementConfig(BindedEqu, 151, CStr.DcSyst.PldCondition, CStr.DcSyst.Pld, null,
                                                                 SomeEnum.Unit.NoneString,
                                                                 EvalPld1,
                                                                 "The PLC conditon to enable the PLD command");
            }

            // Id 161 is built in every configuration, like ids 2 to 9 and 25 to 27. It shares the
            // Rectifiers group and the RemoteOff subgroup with id 27.
            new ElementConfig(BindedEqu, 161, CStr.DcSyst.ForcedRemoteOffBooleanCondition, CStr.DcSyst.Rectifiers, CStr.DcSyst.RemoteOff, SomeEnum.Unit.NoneString,
                                                         EvalRemoteOffCondition,
                                                         "The boolean PLC conditon to enable the forced remote off");

            // Only MCU300Vdc systems get id 201. Its label, group and subgroup are built with
            // StrPtr.New from literal text instead of CStr entries. It is backed by
            // _applicationCounterTimeout, in seconds.
            if ((McuModel) == (PellaNors.MCU300Vdc))
            {
                new ElementConfig(BindedEqu, 201, StrPtr.New("Application Timeout"), StrPtr.New("Specific"), StrPtr.New("Application State"), SomeEnum.Unit.second, 
                                                         _applicationCounterTimeout,
                                                         "If Set to 0, disabled the application timeout, otherwise, ater x second, it is not allowed to use control elements");
            }

            // Every system-specific element is built before this call and id 602 after it. Moving
            // an element across this line changes its place relative to the standard entries.
            MyDcSystem.AddStandardEquipmentConfig();

            // The event table length is bounded by Range(10, 4000, …), matching the limits in its
            // help text. The third argument is read from MyDcSystem.TableEventMaxLengthByRectifier
            // when this line runs.
            new ElementConfig(BindedEqu, 602, CStr.Gen.EventTableLengthByRectifier, CStr.Gen.Generic, CStr.Gen.Events, SomeEnum.Unit.NoneNumber,
                                         GetTableEventMaxLengthByRectifier,
                                         SetTableEventMaxLengthByRectifier,
                                       "The maximum length of the table. The value must be comprised between 10 and 4000",
                                       SomeFunctions.Range(10, 4000, this.MyDcSystem.TableEventMaxLengthByRectifier));
        }
        #endregion
    }
}
