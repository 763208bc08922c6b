/*
 * Keeps the DC system's configuration in step with its MCU master node over CANopen, and manages
 * the rectifiers once per cycle. SynchronizeConfigWithMCUMaster compares each local setting with
 * the matching MCU object dictionary entry through CheckAndUpdateIfNecessary. It combines every
 * per-item result into _allConfigIsSavedInMcu. TryToUpdateRectifierModel and
 * GetRectModelFromStringConfig set TheRectifierModel, either by autodetecting it from the
 * connected rectifiers or by matching the configured text. SmartMonitoring uses that model, the
 * measured output power, two streak counters and two cool-down timers to switch at most one
 * rectifier per call. SetOneRectifierOff chooses a phase and a random rectifier on it, and adds
 * that rectifier to ListAutomaticRectifierOffId.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Devices.CanOpen.Landatra.Adio;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Features;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Time;
using ZalmeMex.Models;
using Action = System.Action;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    /// <summary>
	///   La classe qui sait comment transformer les paramètres des sources de l'équipement en paramètres communs que l'on peut afficher en mode standard.
	/// </summary>
    public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
    {
        #region synchronisation SI/ETA

        #region ConfigurationEta

        /// <summary>
        /// Sychronize the configuration with the ETA simulator if possible
        /// </summary>
        private void SynchronizeConfigWithMCUMaster()
        {
            // Without an MCU there is nothing to push. The method returns before the last line, so
            // _allConfigIsSavedInMcu keeps whatever value an earlier call left in it.
            if (!_proxyOptions.ModeWithMcu)
            {
                return;
            }

            // Feature probing runs only when the node raises NeedSupportedFeatureUpdate. An SDO
            // abort recorded on the min-discharge-timeout object disables the matching command.
            // The flag is cleared whether or not anything was disabled, so this block stays idle
            // until the node raises it again.
            if (MyNodeMcuMaster.NeedSupportedFeatureUpdate)
            {
                // just disable the command OD if not supported
                if ((MyNodeMcuMaster.CoConfigBatTestDischargeCurrentMinTimeout != null) && (MyNodeMcuMaster.CoConfigBatTestDischargeCurrentMinTimeout.SdoAbortErrorCode != 0) && (EcBatteryTestMinimalDischargeCurrentTimeout != null))
                {
                    EcBatteryTestMinimalDischargeCurrentTimeout.Disabled = true;
                }
                MyNodeMcuMaster.NeedSupportedFeatureUpdate = false;
                
            }

            // Starts true and can only be lowered. Every check below still runs after an earlier
            // one fails, so each differing item gets its write attempt in the same pass.
            var allConfigIsSavedIntMcu = true;

            #region DcBus

            // A true result from CheckAndUpdateIfNecessary is treated as "already matches on the
            // MCU", and false as "not yet confirmed". The DC bus thresholds go in the order
            // extra-low, low, high, extra-high, each followed by its hysteresis.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.Float25.Value, MyNodeMcuMaster.CoConfVbusFloat25))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.ExtraLow.Value, MyNodeMcuMaster.CoConfVbusExtraLow))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.ExtraLowHyst.Value, MyNodeMcuMaster.CoConfVbusExtraLowHyst))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.Low.Value, MyNodeMcuMaster.CoConfVbusLow))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.LowHyst.Value, MyNodeMcuMaster.CoConfVbusLowHyst))
            {
                allConfigIsSavedIntMcu = false;
            }


            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.High.Value, MyNodeMcuMaster.CoConfVbusHigh))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.HighHyst.Value, MyNodeMcuMaster.CoConfVbusHighHyst))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.ExtraHigh.Value, MyNodeMcuMaster.CoConfVbusExtraHigh))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.ExtraHighHyst.Value, MyNodeMcuMaster.CoConfVbusExtraHighHyst))
            {
                allConfigIsSavedIntMcu = false;
            }


            // The low-voltage disconnect threshold is checked unconditionally. The delay that
            // follows is guarded by a null check on its MCU object.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.LvdDisconnectVoltage.Value, MyNodeMcuMaster.CoConfVbusLvdDisconnectVoltage))
            {
                allConfigIsSavedIntMcu = false;
            }


            // in seconds
            if (MyNodeMcuMaster.CoConfVbusLvdDisconnectDelay != null && !CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.Vbus.LvdDisconnectDelaySeconds.Value, MyNodeMcuMaster.CoConfVbusLvdDisconnectDelay))
            {
                // Reached only when the delay object exists and still differs. A null delay object
                // is skipped without lowering the flag.
                allConfigIsSavedIntMcu = false;
            }

            #endregion DcBus

            #region TempCompensation

            // in millivolt par cellule
            if (!MyNodeMcuMaster.CoConfTempCompensationSlope.CheckAndUpdateIfNecessary(DcSysConfiguration.TempCompensation.Slope.Value))
            {
                // The slope goes through the object's own CheckAndUpdateIfNecessary rather than
                // the static CanOpenNode helper. A false result lowers the flag in the same way.
                allConfigIsSavedIntMcu = false;
            }

            // The positive and negative compensation caps are separate MCU objects, both checked
            // right after the slope.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.TempCompensation.MaxPositiveTempCompensation.Value, MyNodeMcuMaster.CoConfTempCompensationMaxPositiveTempCompensation))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.TempCompensation.MaxNegativeTempCompensation.Value, MyNodeMcuMaster.CoConfTempCompensationMaxNegativeTempCompensation))
            {
                allConfigIsSavedIntMcu = false;
            }

            #endregion TempCompensation

            #region Battery

            // in Ampere
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.BatteryCfg.ChLim1.Value, MyNodeMcuMaster.CoConfBatIChargeLim))
            {
                // Only ChLim1 is mapped to the MCU charge current limit in this method.
                allConfigIsSavedIntMcu = false;
            }

            // in Ah
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.BatteryCfg.Capacity.Value, MyNodeMcuMaster.CoConfBatCapacity))
            {
                // Reached when the capacity differs. The same capacity value also feeds the NiMH
                // topping and trickle current formulas further down.
                allConfigIsSavedIntMcu = false;
            }

            // in celsius
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.BatteryCfg.TempLow.Value, MyNodeMcuMaster.CoConfBatTempLow))
            {
                allConfigIsSavedIntMcu = false;
            }

            // in celsius
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.BatteryCfg.TempHigh.Value, MyNodeMcuMaster.CoConfBatTempHigh))
            {
                allConfigIsSavedIntMcu = false;
            }

            // in celsius
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.BatteryCfg.TempHysteresis.Value, MyNodeMcuMaster.CoConfBatTempHysteresis))
            {
                allConfigIsSavedIntMcu = false;
            }

            // in Ampere
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.BatteryCfg.IsDischargingCurrent.Value, MyNodeMcuMaster.CoConfBatIsDischargingCurrent))
            {
                allConfigIsSavedIntMcu = false;
            }

            // in Ampere
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.BatteryCfg.IsDischargingCurrentHyst.Value, MyNodeMcuMaster.CoConfBatIsDischargingCurrentHyst))
            {
                allConfigIsSavedIntMcu = false;
            }

            #region McuCanCalculateSoh

            // Nombre de string de la batterie, par défault est 1
            if ((MyNodeMcuMaster.CoConfNumberOfString != null) && !CanOpenNode.CheckAndUpdateIfNecessary(MyBattery.NumberOfString, MyNodeMcuMaster.CoConfNumberOfString))
            {
                // The string count comes from MyBattery instead of DcSysConfiguration. The check
                // is skipped entirely when the MCU has no such object.
                allConfigIsSavedIntMcu = false;
            }

            // in Ampere
            if (_proxyOptions.ShuntRangeIsConfigurable)
            {
                // Runs only when the proxy options declare the shunt range configurable. Otherwise
                // the MCU value is neither compared nor written and cannot lower the flag.
                if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.BatteryCfg.ShuntRatingAt60Mv.Value, MyNodeMcuMaster.CoConfConfShuntCurrentMax1))
                {
                    allConfigIsSavedIntMcu = false;
                }
            }

            #endregion McuCanCalculateSoh

            #endregion Battery

            #region McuSupportNiMh

            // Three conditions must hold together: the NiMH option is on, a linked NiMH
            // configuration exists, and the MCU exposes the NiMH object group. If any is missing,
            // no NiMH parameter is checked and EnableAlarm is left as it was.
            if (_proxyOptions.McuSupportNiMh && _linkableNiMh != null &&
                MyNodeMcuMaster.NiMhOd != null)
            {
                // battery type
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary((uint)DcSysConfiguration.MyBatteryType,
                        MyNodeMcuMaster.NiMhOd.OdBatType))
                {
                    // Reached when the battery type, sent as its numeric value cast to uint, still
                    // differs.
                    allConfigIsSavedIntMcu = false;
                }

                // CC stop threshold SOC (for fast charging) = 95%
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary((float)95.0,
                        MyNodeMcuMaster.NiMhOd.OdFastChargeCapTrig))
                {
                    // The fast-charge trigger is a fixed 95 written as a float literal, so the
                    // float form of the helper is used whatever the configuration holds.
                    allConfigIsSavedIntMcu = false;
                }

                // dT/dT during fast charging
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.DTdt.Value,
                        MyNodeMcuMaster.NiMhOd.OdFastChargeDTdt))
                {
                    // Reached when the dT/dt value from the linked NiMH configuration still
                    // differs on the MCU.
                    allConfigIsSavedIntMcu = false;
                }

                // dI/dT during fast charging
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.PlusDI.Value,
                        MyNodeMcuMaster.NiMhOd.OdFastChargeDI))
                {
                    allConfigIsSavedIntMcu = false;
                }

                // overcharge during fast charging
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.OverchargeCounter.Value,
                        MyNodeMcuMaster.NiMhOd.OdFastChargeOverCharge))
                {
                    // Reached when the overcharge counter value still differs on the MCU.
                    allConfigIsSavedIntMcu = false;
                }

                // current during topping
                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)((1000f * DcSysConfiguration.BatteryCfg.Capacity.Value) / _linkableNiMh.ToppingCurrent.Value),
                        MyNodeMcuMaster.NiMhOd.OdToppingCurrent))
                {
                    // The topping current is sent as 1000 × capacity ÷ ToppingCurrent, truncated
                    // to uint. For example, 100 Ah with ToppingCurrent 20 gives 1000 × 100 / 20 =
                    // 5000.
                    allConfigIsSavedIntMcu = false;
                }

                // topping pulse period
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.ToppingPulsePeriod.Value,
                        MyNodeMcuMaster.NiMhOd.OdToppingPeriod))
                {
                    allConfigIsSavedIntMcu = false;
                }

                // maximum advised topping time
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary(
                        (uint) (_linkableNiMh.ToppingTime.Value*60),
                        MyNodeMcuMaster.NiMhOd.OdToppingTime))
                {
                    // The topping time is multiplied by 60 before the uint cast, so a ToppingTime
                    // of 90 reaches the MCU as 5400.
                    allConfigIsSavedIntMcu = false;
                }

                // current during trickle charging
                // trickle current
                if (!CanOpenNode.CheckAndUpdateIfNecessary(
                        (uint)((1000f * DcSysConfiguration.BatteryCfg.Capacity.Value) / _linkableNiMh.TrickleCurrentT30.Value),
                        MyNodeMcuMaster.NiMhOd.OdTrickleCurrent0))
                {
                    allConfigIsSavedIntMcu = false;
                }

                // Each trickle band uses the same formula as the topping current: 1000 × capacity
                // ÷ the band's divisor, truncated to uint. A 100 Ah battery with divisor 40 gives
                // 2500. OdTrickleCurrent0 to OdTrickleCurrent4 follow T30, 30T40, 40T50, 50T60 and
                // T60 in that order.
                if (!CanOpenNode.CheckAndUpdateIfNecessary(
                        (uint)((1000f * DcSysConfiguration.BatteryCfg.Capacity.Value) / _linkableNiMh.TrickleCurrent30T40.Value),
                        MyNodeMcuMaster.NiMhOd.OdTrickleCurrent1))
                {
                    allConfigIsSavedIntMcu = false;
                }

                if (!CanOpenNode.CheckAndUpdateIfNecessary(
                        (uint)((1000f * DcSysConfiguration.BatteryCfg.Capacity.Value) / _linkableNiMh.TrickleCurrent40T50.Value),
                        MyNodeMcuMaster.NiMhOd.OdTrickleCurrent2))
                {
                    allConfigIsSavedIntMcu = false;
                }

                if (!CanOpenNode.CheckAndUpdateIfNecessary(
                        (uint)((1000f * DcSysConfiguration.BatteryCfg.Capacity.Value) / _linkableNiMh.TrickleCurrent50T60.Value),
                        MyNodeMcuMaster.NiMhOd.OdTrickleCurrent3))
                {
                    allConfigIsSavedIntMcu = false;
                }

                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint) ((1000f*DcSysConfiguration.BatteryCfg.Capacity.Value)/
                                                           _linkableNiMh.TrickleCurrentT60.Value),
                    MyNodeMcuMaster.NiMhOd.OdTrickleCurrent4))
                {
                    allConfigIsSavedIntMcu = false;
                }

                // trickle pulse period
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.TricklePulsePeriod.Value,
                        MyNodeMcuMaster.NiMhOd.OdTricklePeriod))
                {
                    allConfigIsSavedIntMcu = false;
                }

                // NTC grid activation and sensitiviy configuration
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.GetNtcConfig(),
                        MyNodeMcuMaster.NiMhOd.OdNtcConfig))
                {
                    // The NTC settings are combined into one value by GetNtcConfig and checked as
                    // a single object.
                    allConfigIsSavedIntMcu = false;
                }

                // select the ADIO15 to be used for NTC
                if (
                    !CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.AdioId,
                        MyNodeMcuMaster.NiMhOd.OdConfigRemoteNtcId))
                {
                    // AdioId is written to the MCU before the block below checks that node, so the
                    // MCU selection follows the configuration even when the node is absent.
                    allConfigIsSavedIntMcu = false;
                }

                //Check if temperature sensor is valid
                if (_linkableNiMh.AdioId != 0)
                {
                    // For a non-zero id, the alarm is cleared only when all of these hold: the
                    // node is registered, it is available, it is a NodeExtensionAdioDin17, and its
                    // status has neither of its two low bits set. An unknown id or a wrong node
                    // type raises the alarm.
                    if (CompasGlobals.CanMgr.DicoCanOpenNode.Contains(_linkableNiMh.AdioId))
                    {
                        if (CompasGlobals.CanMgr.DicoCanOpenNode[_linkableNiMh.AdioId].IsAvailable &&
                            CompasGlobals.CanMgr.DicoCanOpenNode[_linkableNiMh.AdioId] is NodeExtensionAdioDin17)
                        {
                            var myAdio = (NodeExtensionAdioDin17) CompasGlobals.CanMgr.DicoCanOpenNode[_linkableNiMh.AdioId];

                            // Bits 0 and 1 are tested together. A status of 0x1, 0x2 or 0x3
                            // enables the alarm, while 0x4 alone does not.
                            if ((myAdio.OdStatus.Value & 0x3) != 0)
                            {
                                _linkableNiMh.EnableAlarm = true;
                            }
                            else
                            {
                                _linkableNiMh.EnableAlarm = false;
                            }

                            // Number of sensors
                            uint ntcUsed = 0;
                            // Builds a mask with one set bit per sensor, from the lowest bit up.
                            // For AdioNumberOfNtc = 3 the loop gives 1, 3, then 7, so 7 is
                            // written. Zero sensors give 0.
                            for (int i = 0; i < _linkableNiMh.AdioNumberOfNtc; i++)
                            {
                                ntcUsed = (ntcUsed << 1) + 1;
                            }
                            // These two writes go to the ADIO node itself, not to the MCU, but
                            // their results still lower the MCU saved flag.
                            if (!CanOpenNode.CheckAndUpdateIfNecessary(ntcUsed, myAdio.OdNtcUsed))
                            {
                                allConfigIsSavedIntMcu = false;
                            }
                            uint ntcMandatory = ntcUsed;
                            // When partial sensor failure is allowed, no sensor is mandatory.
                            // Otherwise every used sensor is, so with three sensors OdNtcMandatory
                            // is either 0 or 7.
                            if (_linkableNiMh.EntAdioNtcPartialFailureAllowed.Value)
                            {
                                ntcMandatory = 0;
                            }
                            if (!CanOpenNode.CheckAndUpdateIfNecessary(ntcMandatory, myAdio.OdNtcMandatory))
                            {
                                allConfigIsSavedIntMcu = false;
                            }
                        }
                        else
                        {
                            // The node is registered but is unavailable or of another type, so the
                            // sensors cannot be trusted and the alarm is raised.
                            _linkableNiMh.EnableAlarm = true;
                        }
                    }
                    else
                    {
                        // The id is not in the CAN manager's node dictionary at all, which also
                        // raises the alarm.
                        _linkableNiMh.EnableAlarm = true;
                    }
                }
                else
                {
                    // An AdioId of 0 means no remote sensor node is selected, so the alarm is
                    // cleared.
                    _linkableNiMh.EnableAlarm = false;
                }
            }

            #endregion McuSupportNiMh

            #region McuCanManageBoost

            if (_proxyOptions.McuCanManageBoost)
            {
                // The boost settings are synchronised only when the MCU manages boost itself.
                // Automatic equalize uses the object's own check method, and the four settings
                // after it use the static helper.
                if (!MyNodeMcuMaster.CoConfBoostBoostAutomatic.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigBoost.EnableAutoEqualize.Value))
                {
                    allConfigIsSavedIntMcu = false;
                }

                // threshold low Battery voltage
                if (!CanOpenNode.CheckAndUpdateIfNecessary((float)DcSysConfiguration.MyConfigBoost.ArmingLowVoltage.Value, MyNodeMcuMaster.CoConfBoostActivationLowVoltage))
                {
                    // The arming voltage is cast to float before the comparison, so the float form
                    // of the helper is used.
                    allConfigIsSavedIntMcu = false;
                }

                // termination value
                if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigBoost.EqualizeVoltage.Value, MyNodeMcuMaster.CoConfBoostTerminationVoltage))
                {
                    allConfigIsSavedIntMcu = false;
                }

                // charge current termination treshold value
                if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigBoost.TerminationCurrentThreshold.Value, MyNodeMcuMaster.CoConfBoostTerminationCurrent))
                {
                    allConfigIsSavedIntMcu = false;
                }

                // charge termination on time
                if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigBoost.TerminationTime.Value, MyNodeMcuMaster.CoConfBoostTerminationTime))
                {
                    allConfigIsSavedIntMcu = false;
                }
            }

            #endregion McuCanManageBoost

            #region TestBattery

            // Value to stop batteryTest in Volt
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigTestBat.EndVoltage.Value, MyNodeMcuMaster.CoConfigBatTestEndVoltage))
            {
                allConfigIsSavedIntMcu = false;
            }

            // Capacity percentage to discharge value
            if (
                !CanOpenNode.CheckAndUpdateIfNecessary(
                    DcSysConfiguration.MyConfigTestBat.TestType.Value == ConfigTestBat.BatteryTestType.Time
                        ? 100
                        : DcSysConfiguration.MyConfigTestBat.DischargeRatioCapacity.Value, MyNodeMcuMaster.CoConfigBatTestDischargeRatioCapacity))
            {
                // The value compared is 100 when TestType is Time and DischargeRatioCapacity
                // otherwise. In Time mode, changing the ratio never causes a write.
                allConfigIsSavedIntMcu = false;
            }

            // Time period between two battery tests in days
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigTestBat.DaysPeriod.Value, MyNodeMcuMaster.CoConfigBatTestDaysPeriod))
            {
                allConfigIsSavedIntMcu = false;
            }

            // Start battery test discharge current
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigTestBat.DischargeCurrent.Value, MyNodeMcuMaster.CoConfigBatTestDischargeCurrent))
            {
                allConfigIsSavedIntMcu = false;
            }

            // Ongoing test test discharge current
            if (
                !CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigTestBat.DischargeCurrentMin.Value,
                    MyNodeMcuMaster.CoConfigBatTestDischargeCurrentMin))
            {
                allConfigIsSavedIntMcu = false;
            }

            // Test maximum Duration
            if (
                !CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigTestBat.TimeOutInMinutes.Value,
                    MyNodeMcuMaster.CoConfigBatTestTimeOut))
            {
                allConfigIsSavedIntMcu = false;
            }


            // Reached only after the no-AC-fail delay has been checked, like every other test
            // setting in this region.
            if (
                !CanOpenNode.CheckAndUpdateIfNecessary(DcSysConfiguration.MyConfigTestBat.OnlyAfterNoACfailMinutes.Value,
                    MyNodeMcuMaster.CoConfigBatTestOnlyAfterNoAcFailMinutes))
            {
                allConfigIsSavedIntMcu = false;
            }

            // Pushed only when the object exists and no SDO abort is recorded on it. The same
            // abort code disables the command at the top of the method, so an unsupported timeout
            // never lowers the saved flag.
            if (MyNodeMcuMaster.CoConfigBatTestDischargeCurrentMinTimeout != null)
            {
                if ((MyNodeMcuMaster.CoConfigBatTestDischargeCurrentMinTimeout.SdoAbortErrorCode == 0))
                {
                    // supported
                    if (
                        !CanOpenNode.CheckAndUpdateIfNecessary(
                            DcSysConfiguration.MyConfigTestBat.DischargeCurrentMinTimeoutSecond.Value,
                            MyNodeMcuMaster.CoConfigBatTestDischargeCurrentMinTimeout))
                    {
                        allConfigIsSavedIntMcu = false;
                    }
                }
            }

            #endregion TestBattery

            #region NonCrossingMcu

            // The normally-closed state of the digital inputs is sent as one value,
            // VectorInputsIsNc.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(VectorInputsIsNc, MyNodeMcuMaster.CoConfigDigitalInputsAlarmValue))
            {
                allConfigIsSavedIntMcu = false;
            }

            // Reached when the minimal rectifier count still differs. That count comes from this
            // proxy's configuration, not from DcSysConfiguration.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(ConfMinimalNumberOfRectifiers, MyNodeMcuMaster.CoConfigMinimalNumberOfRectifiers))
            {
                allConfigIsSavedIntMcu = false;
            }

            #endregion NonCrossingMcu

            #region TempAmbient

            // The ambient temperature limits come from the proxy's own fields. They are checked in
            // the order low, high, hysteresis.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_temperatureAmbientConfLow.Value, MyNodeMcuMaster.CoConfigAmbTempLow))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(_temperatureAmbientConfHigh.Value, MyNodeMcuMaster.CoConfigAmbTempHigh))
            {
                allConfigIsSavedIntMcu = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(_temperatureAmbientConfHysteresis.Value, MyNodeMcuMaster.CoConfigAmbTempHysteresis))
            {
                allConfigIsSavedIntMcu = false;
            }

            #endregion TempAmbient

            #region SetPointRange

            // Both ends of the set-point range must exist on the MCU, otherwise neither is
            // checked. The ids are read from MyDcSystem, which is where
            // SetRectifierNodeIdRangeFromString stores them.
            if (MyNodeMcuMaster.CoVSetPointFrom != null && MyNodeMcuMaster.CoVSetPointTo != null)
            {
                // dc node id command to change the Dc individual node Id OD command
                uint firstRectNodeId = MyDcSystem.FirstRectNodeId;
                // The ids are sent as they are stored, with no check here that the first id is
                // below the last.
                uint lastRectNodeId = MyDcSystem.LastRectNodeId;

                // change the configuration
                if (!CanOpenNode.CheckAndUpdateIfNecessary(firstRectNodeId, MyNodeMcuMaster.CoVSetPointFrom))
                {
                    allConfigIsSavedIntMcu = false;
                }

                if (!CanOpenNode.CheckAndUpdateIfNecessary(lastRectNodeId, MyNodeMcuMaster.CoVSetPointTo))
                {
                    allConfigIsSavedIntMcu = false;
                }
            }

            #endregion SetPointRange

            #region RelayAlarm

            // dc bus extra low alarm
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl01DcBusExtraLow, Ea01DcBusExtraLow))
            {
                // Each relay entry pairs an MCU relay object with the matching local alarm.
                // WriteAlarmRelayIfPossibleAndNecessary returns false while that entry is still to
                // be written. The relays covered are 01 to 08, 10 to 14, 17 to 23 and 25 to 32.
                allConfigIsSavedIntMcu = false;
            }

            // dc bus low alarm
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl02DcBusLow, Ea02DcBusLow))
            {
                allConfigIsSavedIntMcu = false;
            }

            // dc bus high alarm
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl03DcBusHigh, Ea03DcBusHigh))
            {
                allConfigIsSavedIntMcu = false;
            }

            // dc bus extra high alarm
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl04DcBusExtraHigh, Ea04DcBusExtraHigh))
            {
                allConfigIsSavedIntMcu = false;
            }

            // dc bus sense failure alarm
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl05BusVoltageSenseFailure, Ea05BusVoltageSenseFailure))
            {
                allConfigIsSavedIntMcu = false;
            }

            // MainsFailure
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl06MainsFailure, Ea06MainsFailure))
            {
                allConfigIsSavedIntMcu = false;
            }

            // PartialMainsFailure
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl07PartialMainsFailure, Ea07PartialMainsFailure))
            {
                allConfigIsSavedIntMcu = false;
            }

            // MainsLow
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl08MainsLow, Ea08MainsLow))
            {
                allConfigIsSavedIntMcu = false;
            }

            // OneRectifierFailure
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl10OneRectifierFailure, Ea10OneRectifierFailure))
            {
                allConfigIsSavedIntMcu = false;
            }

            // RectifierFailure
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl11MoreThanOneRectifierFailure, Ea11MoreThanOneRectifierFailure))
            {
                allConfigIsSavedIntMcu = false;
            }

            // RectifiersMissing
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl12MissingRectifiers, Ea12MissingRectifiers))
            {
                allConfigIsSavedIntMcu = false;
            }

            // LastBatTestFailed
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl13LastBatTestFailed, Ea13BatteryLastTestFailed))
            {
                allConfigIsSavedIntMcu = false;
            }

            // BatteryOnDicharge
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl14BatteryOnDischarge, Ea14BatteryOnDischarge))
            {
                allConfigIsSavedIntMcu = false;
            }

            // Lvd opened
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl17LvdOpened, Ea17LvdOpened))
            {
                allConfigIsSavedIntMcu = false;
            }

            // BatteryTemperatureHigh
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl18BatTempTooHigh, Ea18BatteryTemperatureHigh))
            {
                allConfigIsSavedIntMcu = false;
            }

            // BatteryTemperatureLow
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl19BatTempTooLow, Ea19BatteryTemperatureLow))
            {
                allConfigIsSavedIntMcu = false;
            }

            // BatteryTemperatureSensorFailure
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl20BattTempSensorFailure, Ea20BatteryTemperatureSensorFailure))
            {
                allConfigIsSavedIntMcu = false;
            }

            // AmbientTemperatureHigh
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl21AmbTempTooHigh, Ea21AmbientTemperatureHigh))
            {
                allConfigIsSavedIntMcu = false;
            }

            // AmbientTemperatureLow
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl22AmbTempTooLow, Ea22AmbientTemperatureLow))
            {
                allConfigIsSavedIntMcu = false;
            }

            // AmbientTemperatureSensorFailure
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl23AmbTempSensorFailure, Ea23AmbientTemperatureSensorFailure))
            {
                allConfigIsSavedIntMcu = false;
            }

            // DigitalInput1
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl25DigIn1, Ea25DigitalInput1))
            {
                allConfigIsSavedIntMcu = false;
            }

            // DigitalInput2
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl26DigIn2, Ea26DigitalInput2))
            {
                allConfigIsSavedIntMcu = false;
            }

            // DigitalInput3
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl27DigIn3, Ea27DigitalInput3))
            {
                allConfigIsSavedIntMcu = false;
            }

            // DigitalInput4
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl28DigIn4, Ea28DigitalInput4))
            {
                allConfigIsSavedIntMcu = false;
            }

            // DigitalInput5
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl29DigIn5, Ea29DigitalInput5))
            {
                allConfigIsSavedIntMcu = false;
            }

            // DigitalInput6
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl30DigIn6, Ea30DigitalInput6))
            {
                allConfigIsSavedIntMcu = false;
            }

            // DigitalInput7
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl31DigIn7, Ea31DigitalInput7))
            {
                allConfigIsSavedIntMcu = false;
            }

            // DigitalInput8
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl32DigIn8, Ea32DigitalInput8))
            {
                allConfigIsSavedIntMcu = false;
            }

            #endregion RelayAlarm

            // This method sets the field once, at the end of a full pass. Its value therefore
            // reflects every item checked in that pass.
            _allConfigIsSavedInMcu = allConfigIsSavedIntMcu;
        }

        #endregion ConfigurationEta

        #endregion

        /// <summary>
        /// Cette méthode est appelée toutes le secondes
        /// </summary>
        private void TryToUpdateRectifierModel()
        {
            // The exact text AUTODETECT switches between scanning the connected rectifiers and
            // resolving the model from the configured text. Every path through this method clears
            // _needToDetectRectifierModel.
            if (RectifierModelDefinedConfig == "AUTODETECT")
            {
                // Auto detect rectifier model connected
                RectifierModel rectModelTemp = null;
                // Rectifiers whose model is still null are skipped, so one detected rectifier is
                // enough to fix the model.
                foreach (Rectifier rect in DicoOfRectifiers.Values)
                {
                    // The cast expects each rectifier's proxy to be a ProxyRectifierCar. Any other
                    // type throws InvalidCastException.
                    var model = ((ProxyRectifierCar) rect.Proxy).MyRectifierModel;
                    if (model != null)
                    {
                        // The first non-null model found becomes the candidate. Each later model
                        // is compared against it.
                        if (rectModelTemp == null)
                        {
                            rectModelTemp = model;
                        }
                        else if (rectModelTemp != model)
                        {
                            // multiple type of rectifier
                            // the function SetRectModelFromStringConfig will be called at the next itération
                            TheRectifierModel = null;
                            // When the rectifiers report different models, the model is cleared
                            // and the scan stops early.
                            _needToDetectRectifierModel = false;
                            return;
                        }
                        // else good type found return
                    }
                }

                // If no rectifier reports a model, TheRectifierModel keeps its previous value
                // instead of being set to null.
                if (rectModelTemp != null)
                {
                    TheRectifierModel = rectModelTemp;
                }
                _needToDetectRectifierModel = false;
            }
            else
            {
                // A configured name is resolved again on each call. A name that matches no known
                // model yields null.
                TheRectifierModel = GetRectModelFromStringConfig();
                _needToDetectRectifierModel = false;
            }
        }

        /// <summary>
        /// Get the Rectifier model manually defined datamodel containing the rectifer model control parameters 
        /// </summary>
        /// <returns></returns>
        public RectifierModel GetRectModelFromStringConfig()
        {
            // No need to search if set to AUTODETECT
            if (RectifierModelDefinedConfig == "AUTODETECT")
            {
                // GetRectModelFromStringConfig never picks a model in autodetect mode.
                // TryToUpdateRectifierModel handles that case itself.
                return null;
            }

            // old BSB reader was containging "BSB ASA-B56-S A" "BSB ASA-B54-S A" etc - "BSB ASA-B54-S" is contained by the first one! Be carefull
            foreach (RectifierModel model in RectifierModel.ListOfRectifierModels.Values)
            {
                // Ordinal substring test of each model name inside the configured text. The first
                // match in dictionary enumeration order is returned, so when the text contains
                // several model names, that order decides the result.
                if (RectifierModelDefinedConfig.IndexOf(model.Name,StringComparison.Ordinal) != -1)
                {
                    // Match !
                    return model;
                }
            }
            // No model name appears in the configured text.
            return null;
        }


        /// <summary>
        /// Called when the range of Node Ids for the rectifiers is changed by the user
        /// </summary>
        /// <param name="value"></param>
        public bool SetRectifierNodeIdRangeFromString(string value)
        {
            // 1-80 ex
            string[] coupleIdMinMax = value.Split(new [] { '-' });
            // These defaults only receive the parsed values. MyDcSystem changes only when every
            // check below passes.
            uint newFirstRectNodeId = 1;
            uint newLastRectNodeId = 80;
            // Exactly one '-' is required. "5-40" splits into two parts, while "5" or "5-40-60"
            // fails. "-5" gives an empty first part, which the parse is expected to reject.
            if (coupleIdMinMax.Length == 2)
            {
                // Both parts are parsed before either result is checked. Each parse is given the
                // bounds 1 and 100.
                bool firstOk = SomeFunctions.TryParseAndWriteUInt(coupleIdMinMax[0],ref newFirstRectNodeId, 1, 100);
                bool lastOk = SomeFunctions.TryParseAndWriteUInt(coupleIdMinMax[1], ref newLastRectNodeId, 1, 100);
                if (firstOk)
                {
                    if (lastOk)
                    {
                        // The first id must be strictly below the last. "10-10" and "40-5" are
                        // rejected and leave the stored range unchanged.
                        if (newFirstRectNodeId < newLastRectNodeId)
                        {
                            // The set-point range block of SynchronizeConfigWithMCUMaster picks up
                            // the stored range on its next pass.
                            MyDcSystem.FirstRectNodeId = newFirstRectNodeId;
                            MyDcSystem.LastRectNodeId = newLastRectNodeId;
                            return true;
                        }
                        // cannot affect new value range
                        return false;
                    }
                }
                // Reached when the first or the last part failed to parse.
                return false;
            }
            // Reached when the text did not split into exactly two parts.
            return false;
        }
        #region Will return a list of next battery tests DateTime for any number of days requested

        /// <summary>
        /// This method is able to return a list of DateTime of the next battery automatic tests
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public List<DateTime> GetNextBatteryTestScheduledDateTime(uint number)
        {
            // Delegates entirely to the battery test configuration. This proxy adds no filtering
            // of its own.
            return DcSysConfiguration.MyConfigTestBat.GetNextBatTestDateTime(number);
        }

        #endregion

        #region SmartMonitoring

        /// <summary>
        /// Runs one step of automatic rectifier shedding. It switches at most one rectifier off or
        /// on per call, and each action needs a streak of qualifying calls plus an expired
        /// cool-down timer.
        /// </summary>
        private void SmartMonitoring()
        {
			// Every id matched by the predicate bgw is removed from ListAutomaticRectifierOffId
			// before any decision is made.
			ListAutomaticRectifierOffId.RemoveAll(bgw);
			
            if (TheRectifierModel != null)
            {
                // The model's optimal count for the present output power and number of present
                // rectifiers. Below, it only matters as a value that must be under the active
                // count before switching off.
                _numberRectEfficiencyOptimised = TheRectifierModel.GetOptimalNumberOfRect(MyDcOutput.Power.Value,
                    NumberRectPresent.Value);
                // Calculate _smartRectOn from function
                try
                {
                    // The condition comes from a configured expression. Any exception while
                    // evaluating it is logged and treated as false, which leads to
                    // SetNoRectifierOff below.
                    _smartRectOn = _smartRectOffCondition.GetBoolFromEval();
                }
                catch (Exception e)
                {
                    CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
                    _smartRectOn = false;
                }
            }
            else
            {
                // Without a model there is no nominal power to reason with, so smart mode is off
                // and the optimal count reads 0.
                _smartRectOn = false;
                _numberRectEfficiencyOptimised = 0;
            }

            if (_smartRectOn && TheRectifierModel != null)
            {
                // Local copies let rescue-mode rectifiers be subtracted without changing
                // NumberRectActive or its previous value.
                uint numberRect = NumberRectActive.Value;
                uint numberRectPrevious = NumberRectActivePrevious.Value;
                // Delete rescue rectifiers from consideration
                foreach (uint rectId in DicoOfRectifiers.Keys)
                {
                    // A rectifier in rescue mode is removed from both the current and the previous
                    // count, so it never weighs in the off/on decision.
                    NodeRectifierCar rect = ProxyCarOf(DicoOfRectifiers[rectId]).MyCANRectifier;
                    if (rect != null && rect.MyState.ModeRescue)
                    {
                        numberRect--;
                        numberRectPrevious--;
                    }
                }

                // Spare capacity equals active rectifiers × nominal power minus measured output.
                // For example, 6 active at 2000 W with 7000 W of output gives 12000 − 7000 = 5000
                // W.
                float powerDelta = numberRect*TheRectifierModel.NominalPower - MyDcOutput.Power.Value;
                // root of the reset issue on smart rect
                if (NumberRectPresentPrevious.Value != NumberRectPresent.Value || numberRect != numberRectPrevious)
                {
                    // reinit the counters after a rectifier detection or timeout without fulfilled condition
                    _counterSetoff = 0;
                    _counterSeton = 0;
                }

                // Switching off needs spare capacity above 1.30 × nominal, more than one active
                // rectifier, and an optimal count below the active count. At 2000 W the threshold
                // is 2600 W, so the 5000 W example qualifies when the optimum is under 6.
                if (powerDelta > TheRectifierModel.NominalPower*1.30 && numberRect > 1
                    && _numberRectEfficiencyOptimised < numberRect)
                {
                    // Too many rectifier on switch OFF 1
                    _counterSetoff++;
                    _counterSeton = 0;
                    // Acts on the sixth consecutive qualifying call or later, and only once
                    // _waitToSetOff has expired. It then arms a 10 s cool-down and returns at
                    // once.
                    if (_waitToSetOff.TimeIsUp && _counterSetoff > 5)
                    {
                        SetOneRectifierOff();
                        _counterSetoff = 0;
                        // switch OFF
                        _waitToSetOff = new WaitForTicks(TimeSpan.FromSeconds(10));
                        return;
                    }
                }
                else if (powerDelta < TheRectifierModel.NominalPower*0.10)
                {
                    // Not enough rectifier on anymore
                    _counterSetoff = 0;
                    // Switching on follows when spare capacity falls below 10 % of nominal, which
                    // is 200 W at 2000 W. It needs more than four consecutive calls and an expired
                    // _waitToSetOn, then arms a 4 s cool-down.
                    _counterSeton++;
                    if (_waitToSetOn.TimeIsUp && _counterSeton > 4)
                    {
                        SetOneRectifierOn();
                        _counterSeton = 0;
                        // switch ON
                        _waitToSetOn = new WaitForTicks(TimeSpan.FromSeconds(4));
                        return;
                    }
                }
                else
                {
                    // do nothing battery is loaded
                    _counterSetoff = 0;
                    // Spare capacity between 10 % and 130 % of nominal is a dead band. It resets
                    // both counters, so only an unbroken streak can trigger a switch.
                    _counterSeton = 0;
                }
            }
            else
            {
                // smart rect abv don't do anything
                SetNoRectifierOff();
            }
        }

        /// <summary>
        /// Switch off one more rectifiers on each phases as much as possible 
        /// </summary>
        private void SetOneRectifierOff()
        {
            // Equal number phase 1, phase2 and phase
            int numberRectPhase1 = 0;
            int numberRectPhase2 = 0;
            int numberRectPhase3 = 0;

            // Counts the rectifiers on each phase that are present and not already switched off.
            // Any phase number other than 1 or 2 is counted under phase 3.
            foreach (uint rectId in DicoOfRectifiers.Keys)
            {
                ProxyRectifierCar myrectProxy = ProxyCarOf(DicoOfRectifiers[rectId]);
                switch (myrectProxy.PhaseNumber)
                {
                    case 1:
                        if (DicoOfRectifiers[rectId].Present && !ListAutomaticRectifierOffId.Contains(rectId))
                        {
                            numberRectPhase1++;
                        }
                        break;
                    case 2:
                        if (DicoOfRectifiers[rectId].Present && !ListAutomaticRectifierOffId.Contains(rectId))
                        {
                            numberRectPhase2++;
                        }
                        break;
                    default:
                        if (DicoOfRectifiers[rectId].Present && !ListAutomaticRectifierOffId.Contains(rectId))
                        {
                            numberRectPhase3++;
                        }
                        break;
                }
            }

            int phaseTargeted;
            // Picks the phase with the most candidates. On a tie, phase 2 wins over phase 1, and
            // phase 3 wins only when strictly larger. Counts 3, 3, 2 give phase 2; 4, 2, 4 give
            // phase 1; 2, 2, 2 give phase 2.
            if (numberRectPhase1 > numberRectPhase2)
            {
                if (numberRectPhase3 > numberRectPhase1)
                {
                    phaseTargeted = 3;
                }
                else
                {
                    phaseTargeted = 1;
                }
            }
            else
            {
                if (numberRectPhase3 > numberRectPhase2)
                {
                    phaseTargeted = 3;
                }
                else
                {
                    phaseTargeted = 2;
                }
            }

            uint rectIdOff = 0;
            // Collects the candidates on the chosen phase using the same present and not-yet-off
            // rules as the count above.
            var ListRectWithSamePhaseNumber = new List<uint>();
            foreach (uint rectId in DicoOfRectifiers.Keys)
            {
                if (DicoOfRectifiers[rectId].Present && !ListAutomaticRectifierOffId.Contains(rectId) &&
                    ProxyCarOf(DicoOfRectifiers[rectId]).PhaseNumber == phaseTargeted)
                {
                    ListRectWithSamePhaseNumber.Add(rectId);
                }
            }
            // An empty candidate list leaves the off list unchanged, so the call then does
            // nothing.
            if (ListRectWithSamePhaseNumber.Count > 0)
            {
                // Randomize rectifier off 
                rectIdOff = ListRectWithSamePhaseNumber[_rand.Next(ListRectWithSamePhaseNumber.Count)];
                // The random pick spreads switch-offs across the rectifiers of the chosen phase.
                // The list is sorted again after each addition, so ids stay in ascending order.
                ListAutomaticRectifierOffId.Add(rectIdOff);
                ListAutomaticRectifierOffId.Sort();
            }
        }

        #endregion
    }
}
