/*
 * Pushes the DC system configuration to the MCU master node over CANopen, and chooses which
 * rectifiers are switched off automatically. SynchronizeConfigWithMCUMaster runs a long series of
 * model-value and object-dictionary pairs, stores in _allConfigIsSavedInMcu whether every pair
 * succeeded, and sets the NiMH alarm flag from an ADIO extension node's status.
 * TryToUpdateRectifierModel sets TheRectifierModel, either by checking that every rectifier
 * reports the same model or by matching the configured string. SmartMonitoring depends on that
 * model: without one, no rectifier is switched off automatically. With a model and the smart
 * condition true, it counts consecutive passes with too much or too little power reserve and, once
 * a hold-off timer has run out, calls SetOneRectifierOff or SetOneRectifierOn.
 */
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// Each entry's result is folded into one local flag, and the flag is written to the field
        /// only at the end, so it reflects the whole pass.
        /// </summary>
        public void SynchronizeConfigWithMCUMaster()
        {
            // Without an MCU nothing is checked, and _allConfigIsSavedInMcu keeps its previous
            // value.
            if (!ProxyOptions.ModeWithMcu) return;

            // DC system configuration

            bool allConfigIsSaved = true;

            // Each call runs whatever the earlier ones returned. A false return only clears
            // allConfigIsSaved, so one failing entry does not stop the later entries from being
            // attempted.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.Float25, MyNodeMcuMaster.CoConfVbusFloat25)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.ExtraLow, MyNodeMcuMaster.CoConfVbusExtraLow)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.ExtraLowHyst, MyNodeMcuMaster.CoConfVbusExtraLowHyst)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.Low, MyNodeMcuMaster.CoConfVbusLow)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.LowHyst, MyNodeMcuMaster.CoConfVbusLowHyst)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.High, MyNodeMcuMaster.CoConfVbusHigh)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.HighHyst, MyNodeMcuMaster.CoConfVbusHighHyst)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.ExtraHigh, MyNodeMcuMaster.CoConfVbusExtraHigh)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.ExtraHighHyst, MyNodeMcuMaster.CoConfVbusExtraHighHyst)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.LVDDisconnectVoltage, MyNodeMcuMaster.CoConfVbusLvdDisconnectVoltage)) allConfigIsSaved = false;
            // This entry can be null on the MCU object. The && stops before the call in that case,
            // so a null entry is skipped and does not count as unsaved.
            if ((MyNodeMcuMaster.CoConfVbusLvdDisconnectDelay != null) && (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigVbus.LVDDisconnectDelaySeconds, MyNodeMcuMaster.CoConfVbusLvdDisconnectDelay))) allConfigIsSaved = false;

            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTempCompensation.Slope, MyNodeMcuMaster.CoConfTempCompensationSlope)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTempCompensation.MaxPositiveTempCompensation, MyNodeMcuMaster.CoConfTempCompensationMaxPositiveTempCompensation)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTempCompensation.MaxNegativeTempCompensation, MyNodeMcuMaster.CoConfTempCompensationMaxNegativeTempCompensation)) allConfigIsSaved = false;

            // Battery configuration

            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.ChLim1, MyNodeMcuMaster.CoConfBatIChargeLim)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.Capacity, MyNodeMcuMaster.CoConfBatCapacity)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.TempLow, MyNodeMcuMaster.CoConfBatTempLow)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.TempHigh, MyNodeMcuMaster.CoConfBatTempHigh)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.TempHysteresis, MyNodeMcuMaster.CoConfBatTempHysteresis)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.IsDischargingCurrent, MyNodeMcuMaster.CoConfBatIsDischargingCurrent)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.IsDischargingCurrentHyst, MyNodeMcuMaster.CoConfBatIsDischargingCurrentHyst)) allConfigIsSaved = false;
            // Like the delay entry, this one is optional. Its value comes from TheBatteryVar
            // rather than from the system model.
            if ((MyNodeMcuMaster.CoConfNumberOfString != null) && (!CanOpenNode.CheckAndUpdateIfNecessary(TheBatteryVar.NumberOfString, MyNodeMcuMaster.CoConfNumberOfString))) allConfigIsSaved = false;
            // When the shunt range is not configurable, this entry is never checked and cannot
            // clear the flag.
            if (ProxyOptions.ShuntRangeIsConfigurable)
            {
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.ShuntRatingAt60mV, MyNodeMcuMaster.CoConfConfShuntCurrentMax1)
                    ) allConfigIsSaved = false;
            }

            #region NI-MH
            // All three conditions must hold before any NiMH entry is checked. If one fails, the
            // whole block is skipped and linkableNiMh.EnableAlarm keeps its previous value.
            if (ProxyOptions.McuSupportNiMh)
            {
                if (linkableNiMh != null)
                {
                    if (MyNodeMcuMaster.NiMhOD != null)
                    {
                        // NI-MH / system configuration

                        if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(int)(_sysModel.MyBatteryType), MyNodeMcuMaster.NiMhOD.OdBatType)) allConfigIsSaved = false;

                        // NI-MH / Quick Charge

                        if (!CanOpenNode.CheckAndUpdateIfNecessary(95f, MyNodeMcuMaster.NiMhOD.OdFastChargeCapTrig)) allConfigIsSaved = false;
                        // The linkable NiMH settings are wrappers, so their Value is passed rather
                        // than the wrapper itself.
                        if (!CanOpenNode.CheckAndUpdateIfNecessary(linkableNiMh.DTdt.Value, MyNodeMcuMaster.NiMhOD.OdFastChargeDTdt)) allConfigIsSaved = false;
                        if (!CanOpenNode.CheckAndUpdateIfNecessary(linkableNiMh.PlusDI.Value, MyNodeMcuMaster.NiMhOD.OdFastChargeDI)) allConfigIsSaved = false;
                        if (!CanOpenNode.CheckAndUpdateIfNecessary(linkableNiMh.OverchargeCounter.Value, MyNodeMcuMaster.NiMhOD.OdFastChargeOverCharge)) allConfigIsSaved = false;

                        // NI-MH / Topping Charge

                        if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * _sysModel.MyConfigBattery.Capacity / linkableNiMh.ToppingCurrent.Value), MyNodeMcuMaster.NiMhOD.OdToppingCurrent)) allConfigIsSaved = false;
                        // The topping current just above is derived as 1000 × Capacity /
                        // ToppingCurrent and truncated to uint. For example, a capacity of 100 and
                        // a value of 20 give 5000.
                        if (!CanOpenNode.CheckAndUpdateIfNecessary(linkableNiMh.ToppingPulsePeriod.Value, MyNodeMcuMaster.NiMhOD.OdToppingPeriod)) allConfigIsSaved = false;
                        // The topping time is scaled by 60 and truncated to uint, so 2.5 gives 150
                        // and 2.51 gives 150 as well.
                        if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(linkableNiMh.ToppingTime.Value * 60f), MyNodeMcuMaster.NiMhOD.OdToppingTime)) allConfigIsSaved = false;

                        // NI-MH / Trickle

                        if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * _sysModel.MyConfigBattery.Capacity / linkableNiMh.TrickleCurrentT30.Value), MyNodeMcuMaster.NiMhOD.OdTrickleCurrent0)) allConfigIsSaved = false;
                        // Each trickle band uses the same 1000 × Capacity / value formula as the
                        // topping current, with its own configured value per band.
                        if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * _sysModel.MyConfigBattery.Capacity / linkableNiMh.TrickleCurrent30T40.Value), MyNodeMcuMaster.NiMhOD.OdTrickleCurrent1)) allConfigIsSaved = false;
                        if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * _sysModel.MyConfigBattery.Capacity / linkableNiMh.TrickleCurrent40T50.Value), MyNodeMcuMaster.NiMhOD.OdTrickleCurrent2)) allConfigIsSaved = false;
                        if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * _sysModel.MyConfigBattery.Capacity / linkableNiMh.TrickleCurrent50T60.Value), MyNodeMcuMaster.NiMhOD.OdTrickleCurrent3)) allConfigIsSaved = false;
                        if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * _sysModel.MyConfigBattery.Capacity / linkableNiMh.TrickleCurrentT60.Value), MyNodeMcuMaster.NiMhOD.OdTrickleCurrent4)) allConfigIsSaved = false;
                        if (!CanOpenNode.CheckAndUpdateIfNecessary(linkableNiMh.TricklePulsePeriod.Value, MyNodeMcuMaster.NiMhOD.OdTricklePeriod)) allConfigIsSaved = false;

                        // NI-MH / NTC

                        if (!CanOpenNode.CheckAndUpdateIfNecessary(linkableNiMh.GetNtcConfig(), MyNodeMcuMaster.NiMhOD.OdNtcConfig)) allConfigIsSaved = false;
                        // The ADIO id is sent to the MCU as-is, including zero, before the id is
                        // tested below.
                        if (!CanOpenNode.CheckAndUpdateIfNecessary(linkableNiMh.AdioId, MyNodeMcuMaster.NiMhOD.OdConfigRemoteNtcId)) allConfigIsSaved = false;

                        // A zero id means no ADIO is linked, and the alarm is then disabled. A
                        // non-zero id must resolve to a usable node, or the alarm is forced on.
                        if (linkableNiMh.AdioId != 0)
                        {
                            // If the id is not in the CANopen node dictionary, the alarm is
                            // enabled and no NTC mask is written.
                            if (CompasMonitoringGlobals.Devices.DicoCanOpenNode.ContainsKey(linkableNiMh.AdioId))
                            {
                                // The node must be both available and a NodeExtensionAdioDin17.
                                // Otherwise the else branch below enables the alarm.
                                if ((CompasMonitoringGlobals.Devices.DicoCanOpenNode[linkableNiMh.AdioId].IsAvailable) && (CompasMonitoringGlobals.Devices.DicoCanOpenNode[linkableNiMh.AdioId] is NodeExtensionAdioDin17))
                                {
                                    NodeExtensionAdioDin17 adio = (NodeExtensionAdioDin17)(CompasMonitoringGlobals.Devices.DicoCanOpenNode[linkableNiMh.AdioId]);
                                    // Only the two lowest status bits decide the alarm. A status
                                    // of 0x06 masks to 2, which turns the alarm on, while 0x04
                                    // masks to 0, which turns it off.
                                    switch (adio.OdStatus.Value & 0x00000003)
                                    {
                                    // Only a masked status of zero disables the alarm.
                                    case 0:
                                        linkableNiMh.EnableAlarm = false;
                                        break;

                                    // Status 1 enables the alarm, just like 2 and 3 below.
                                    case 1:
                                        linkableNiMh.EnableAlarm = true;
                                        break;

                                    case 2:
                                    case 3:
                                        linkableNiMh.EnableAlarm = true;
                                        break;
                                    }

                                    // number of Ntc used depend on adio config
                                    uint numberOfNtcUsed = 0;
                                    // Builds a mask with the lowest AdioNumberOfNtc bits set. A
                                    // count of 3 gives binary 111, which is 7, and a count of 0
                                    // leaves the mask at 0.
                                    for (int a = 0; a < linkableNiMh.AdioNumberOfNtc; a++)
                                    {
                                        numberOfNtcUsed = (numberOfNtcUsed << 1) + 1;
                                    }
                                    // These two writes target the ADIO node rather than the MCU,
                                    // yet a failure still clears the same saved flag.
                                    if (!CanOpenNode.CheckAndUpdateIfNecessary(numberOfNtcUsed, adio.OdNtcUsed)) allConfigIsSaved = false;

                                    // mandatory ntc is all ntc unless partial failure is allowed
                                    var mandatoryNtcUsed = numberOfNtcUsed;
                                    // When partial NTC failure is allowed, the mandatory mask is
                                    // 0. Otherwise it equals the used mask, for example 7 for
                                    // three NTCs.
                                    if (linkableNiMh.EntAdioNtcPartialFailureAllowed.Value) mandatoryNtcUsed = 0;
                                    if (!CanOpenNode.CheckAndUpdateIfNecessary(mandatoryNtcUsed, adio.OdNtcMandatory)) allConfigIsSaved = false;
                                }
                                else
                                {
                                    // Failure in Adio configuration, we don't want no stimation
                                    linkableNiMh.EnableAlarm = true;
                                }
                            }
                            else
                            {
                                // An unknown ADIO id forces the alarm on.
                                linkableNiMh.EnableAlarm = true;
                            }
                        }
                        else
                        {
                            // Only reached when AdioId is zero.
                            linkableNiMh.EnableAlarm = false;
                        }
                    }
                }
            }

            #endregion NI-MH

            #region Boost
            // Boost settings are checked only when the MCU manages boost. Otherwise they cannot
            // affect the saved flag.
            if (ProxyOptions.McuCanManageBoost)
            {
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBoost.EnableAutoEqualize, MyNodeMcuMaster.CoConfBoostBoostAutomatic)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBoost.ArmingLowVoltage, MyNodeMcuMaster.CoConfBoostActivationLowVoltage)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBoost.EqualizeVoltage, MyNodeMcuMaster.CoConfBoostTerminationVoltage)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBoost.TerminationCurrentThreshold, MyNodeMcuMaster.CoConfBoostTerminationCurrent)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBoost.TerminationTime, MyNodeMcuMaster.CoConfBoostTerminationTime)) allConfigIsSaved = false;
            }

            #endregion Boost

            // Battery Test configuration
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTestBat.EndVoltage, MyNodeMcuMaster.CoConfigBatTestEndVoltage)) allConfigIsSaved = false;
            // For time-based battery tests the discharge ratio sent is fixed at 100. Any other
            // test type sends the configured DischargeRatioCapacity.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTestBat.TestType == Elements.SomeEnum.BatteryTestType.Time ? 100f : _sysModel.MyConfigTestBat.DischargeRatioCapacity, MyNodeMcuMaster.CoConfigBatTestDischargeRatioCapacity)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTestBat.DaysPeriod, MyNodeMcuMaster.CoConfigBatTestDaysPeriod)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTestBat.DischargeCurrent, MyNodeMcuMaster.CoConfigBatTestDischargeCurrent)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTestBat.DischargeCurrentMin, MyNodeMcuMaster.CoConfigBatTestDischargeCurrentMin)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTestBat.TimeOutInMinutes, MyNodeMcuMaster.CoConfigBatTestTimeOut)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes, MyNodeMcuMaster.CoConfigBatTestOnlyAfterNoAcFailMinutes)) allConfigIsSaved = false;

            // Input alarm configuration

            if (!CanOpenNode.CheckAndUpdateIfNecessary(VectorInputsIsNc, MyNodeMcuMaster.CoConfigDigitalInputsAlarmValue)) allConfigIsSaved = false;

            // Rectifier configuration

            if (!CanOpenNode.CheckAndUpdateIfNecessary(_confMinimalNumberOfRectifiers, MyNodeMcuMaster.CoConfigMinimalNumberOfRectifiers)) allConfigIsSaved = false;

            // Temperature ambient sensor configuration

            if (!CanOpenNode.CheckAndUpdateIfNecessary(_temperatureAmbientConfLow, MyNodeMcuMaster.CoConfigAmbTempLow)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_temperatureAmbientConfHigh, MyNodeMcuMaster.CoConfigAmbTempHigh)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_temperatureAmbientConfHysteresis, MyNodeMcuMaster.CoConfigAmbTempHysteresis)) allConfigIsSaved = false;

            #region Emergency relays

            // Each MCU relay entry is paired with its alarm setting, and the boolean result is
            // folded into the same flag as the configuration entries above.
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl01DcBusExtraLow, Ea01DcBusExtraLow)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl02DcBusLow, Ea02DcBusLow)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl03DcBusHigh, Ea03DcBusHigh)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl04DcBusExtraHigh, Ea04DcBusExtraHigh)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl05BusVoltageSenseFailure, Ea05BusVoltageSenseFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl06MainsFailure, Ea06MainsFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl07PartialMainsFailure, Ea07PartialMainsFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl08MainsLow, Ea08MainsLow)) allConfigIsSaved = false;

            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl10OneRectifierFailure, Ea10OneRectifierFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl11MoreThanOneRectifierFailure, Ea11MoreThanOneRectifierFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl12MissingRectifiers, Ea12MissingRectifiers)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl13LastBatTestFailed, Ea13BatteryLastTestFailed)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl14BatteryOnDischarge, Ea14BatteryOnDischarge)) allConfigIsSaved = false;

            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl17LvdOpened, Ea17LvdOpened)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl18BatTempTooHigh, Ea18BatteryTemperatureHigh)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl19BatTempTooLow, Ea19BatteryTemperatureLow)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl20BattTempSensorFailure, Ea20BatteryTemperatureSensorFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl21AmbTempTooHigh, Ea21AmbientTemperatureHigh)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl22AmbTempTooLow, Ea22AmbientTemperatureLow)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl23AmbTempSensorFailure, Ea23AmbientTemperatureSensorFailure)) allConfigIsSaved = false;

            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl25DigIn1, Ea25DigitalInput1)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl26DigIn2, Ea26DigitalInput2)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl27DigIn3, Ea27DigitalInput3)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl28DigIn4, Ea28DigitalInput4)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl29DigIn5, Ea29DigitalInput5)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl30DigIn6, Ea30DigitalInput6)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl31DigIn7, Ea31DigitalInput7)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl32DigIn8, Ea32DigitalInput8)) allConfigIsSaved = false;
            #endregion Emergency relays

            // This is the only write to the field in this method. It happens after every entry,
            // relay and ADIO write has been attempted.
            _allConfigIsSavedInMcu = allConfigIsSaved;
        }

        /// <summary>
        /// Every path ends with NeedToDetectRectifierModel set to false, whether a model was found
        /// or not.
        /// </summary>
        public void TryToUpdateRectifierModel()
        {
            // Auto Detect
            if (RectifierModelDefinedConfig == "AUTODETECT")
            {
                // In auto-detect mode, rectifiers that report no model are ignored. The first
                // model found becomes the reference that the others are compared against.
                Models.RectifierModel rectifierModel = null;
                foreach (Equipments.Rectifier rectifier in DicoOfRectifiers.Values)
                {
                    // The model reported by each rectifier's proxy is read on every call, so the
                    // result follows the rectifiers currently in the dictionary.
                    Models.RectifierModel tempModel = rectifier.ProxyRectifierCar.MyRectifierModel;
                    if (tempModel != null)
                    {
                        // The first non-null model becomes the reference. Any later one that
                        // differs under != ends the search.
                        if (rectifierModel == null) rectifierModel = tempModel;
                        else if (rectifierModel != tempModel)
                        {
                            // Mixed models leave no usable model, so SmartMonitoring will then
                            // switch no rectifier off automatically.
                            TheRectifierModel = null;
                            NeedToDetectRectifierModel = false;
                            return;
                        }
                    }
                }
                // If no rectifier reports a model, TheRectifierModel becomes null.
                TheRectifierModel = rectifierModel;
                NeedToDetectRectifierModel = false;
            }
            // forced
            else
            {
                // In forced mode the model comes from the configured string and does not depend on
                // what the rectifiers report.
                TheRectifierModel = GetRectModelFromStringConfig();
                NeedToDetectRectifierModel = false;
            }
        }

        /// <summary>
        /// Returns the first model in ListOfRectifierModels.Values whose Name occurs anywhere in
        /// the configured string, using ordinal, case-sensitive comparison. If several names occur,
        /// the dictionary's enumeration order decides which is returned.
        /// </summary>
        public Models.RectifierModel GetRectModelFromStringConfig()
        {
            // AUTODETECT never names a model, so it returns null here without searching.
            if (RectifierModelDefinedConfig == "AUTODETECT") return null;
            foreach (Models.RectifierModel model in Models.RectifierModel.ListOfRectifierModels.Values)
            {
                if (RectifierModelDefinedConfig.IndexOf(model.Name, System.StringComparison.Ordinal) != -1) return (model);
            }
            // A string that contains no known model name also gives null.
            return null;
        }

        /// <summary>
        /// Accepts exactly one dash between two numbers, each parsed with the bounds 1 and 100.
        /// Start must be strictly below stop: "5-40" stores 5 and 40, while "40-5", "7-7", "7" and
        /// "1-2-3" return false and leave MyDcSystem unchanged.
        /// </summary>
        public bool SetRectifierNodeIdRangeFromString(string value)
        {
            // A null value throws here, because Split is called on it.
            string[] segments = value.Split('-');
            // These defaults are only working values for the parser. They never reach MyDcSystem
            // on their own, because storing requires both parses to succeed.
            uint start = 1;
            uint stop = 80;
            if (segments.Length == 2)
            {
                var go1 = Elements.SomeFunctions.TryParseAndWriteUInt(segments[0], ref start, 1, 100);
                var go2 = Elements.SomeFunctions.TryParseAndWriteUInt(segments[1], ref stop, 1, 100);
                if (go1 && go2)
                {
                    // Equal bounds are rejected, so a range always covers at least two node ids.
                    if (start < stop)
                    {
                        MyDcSystem.FirstRectNodeId = start;
                        MyDcSystem.LastRectNodeId = stop;
                        return true;
                    }
                    else return false;
                }
                else return false;
            }
            return false;
        }

        /// <summary>
        /// Delegates to the battery test configuration, which takes the requested count of future
        /// dates.
        /// </summary>
        public System.Collections.Generic.List<System.DateTime> GetNextBatteryTestScheduledDateTime(uint number)
        {
            return (_sysModel.MyConfigTestBat.GetNextBatTestDateTime(number));
        }

        #region -------- Méthodes correspondant aux modes -------

        /// <summary>
        /// Runs one pass of the automatic rectifier on/off decision. Its counters and timers carry
        /// state from one call to the next, so the thresholds act as a debounce over several
        /// passes.
        /// </summary>
        private void SmartMonitoring()
        {
            // Ids of rectifiers no longer in the dictionary are pruned, so stale ids do not stay
            // counted as switched off or block a later switch-off.
            ListAutomaticRectifierOffId.RemoveAll(id => !DicoOfRectifiers.ContainsKey(id));

            if (TheRectifierModel != null)
            {
                // The optimal count depends on the current output power and the number of
                // rectifiers present. It is computed only when a model is known.
                _numberRectEfficiencyOptimised = TheRectifierModel.GetOptimalNumberOfRect(TheOutput.Power, _numberRectPresent);

                // An exception while evaluating the condition is logged and treated as false, so a
                // failing expression disables smart mode for this pass instead of propagating.
                try
                {
                    _smartRectOn = _smartRectOffCondition.GetBoolFromEval();
                }
                catch (System.Exception e)
                {
                    CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(e);
                    _smartRectOn = false;
                }
            }
            else
            {
                // Without a model, both the smart flag and the optimal count are reset, and the
                // else branch at the end calls SetNoRectifierOff.
                _smartRectOn = false;
                _numberRectEfficiencyOptimised = 0;
            }

            if (_smartRectOn && (TheRectifierModel != null))
            {
                // Local copies are taken so that discounting rescue-mode rectifiers does not alter
                // the stored counts, which are compared again on later passes.
                uint curRectNb = _numberRectActive;
                uint curRectPrev = _numberRectActivePrevious;

                // les rectifieurs en mode sauvetage ne sont pas comptabilisés
                foreach (uint rectId in DicoOfRectifiers.Keys)
                {
                    // Each rectifier in rescue mode lowers both the current and the previous
                    // active count by one, so the comparison below is not disturbed by them.
                    if (DicoOfRectifiers[rectId].ProxyRectifierCar.MyCANRectifier.MyState.ModeRescue)
                    {
                        curRectNb -= 1;
                        curRectPrev -= 1;
                    }
                }

                // The reserve is the power the active, non-rescue rectifiers could deliver minus
                // the actual output. For example, 4 × 2000 − 3500 gives 4500.
                var powerReserve = (curRectNb * TheRectifierModel.NominalPower) - TheOutput.Power;

                // A change in the present or active count since the previous pass restarts both
                // debounce counters.
                if ((_numberRectPresentPrevious != _numberRectPresent) || (curRectNb != curRectPrev))
                {
                    _counterSetoff = 0;
                    _counterSeton = 0;
                }
                // Switching one off needs a reserve above 1.3 × nominal, at least two active
                // rectifiers and an optimum below the current count. With a nominal of 2000, a
                // reserve of 4500 exceeds 2600 and passes the first test.
                if ((powerReserve > (TheRectifierModel.NominalPower * 1.3)) && (curRectNb > 1) && (_numberRectEfficiencyOptimised < curRectNb))
                {
                    _counterSetoff += 1;
                    _counterSeton = 0;
                    // The switch-off happens on the sixth consecutive qualifying pass, and only
                    // after the previous 10-second hold-off has run out. The counter then
                    // restarts.
                    if (_waitToSetOff.TimeIsUp && (_counterSetoff > 5))
                    {
                        SetOneRectifierOff();
                        _counterSetoff = 0;
                        // A new timer is created at each switch-off, so switch-offs are at least
                        // 10 seconds apart.
                        _waitToSetOff = new ZalmeMex.TimeLib.WaitForTicks(System.TimeSpan.FromSeconds(10));
                    }
                }
                else if ((powerReserve < (TheRectifierModel.NominalPower * 0.1)))
                {
                    // A reserve below 0.1 × nominal, for example under 200 with a nominal of 2000,
                    // counts toward switching one rectifier back on.
                    _counterSetoff = 0;
                    _counterSeton += 1;
                    // The switch-on happens on the fifth consecutive low-reserve pass, with a
                    // shorter hold-off of 4 seconds between switch-ons.
                    if (_waitToSetOn.TimeIsUp && (_counterSeton > 4))
                    {
                        SetOneRectifierOn();
                        _counterSeton = 0;
                        _waitToSetOn = new ZalmeMex.TimeLib.WaitForTicks(System.TimeSpan.FromSeconds(4));
                    }
                }
                else
                {
                    // A reserve between the two thresholds resets both counters, so only
                    // uninterrupted runs of passes can trigger a change.
                    _counterSetoff = 0;
                    _counterSeton = 0;
                }
            }
            // si pas de SmartRect ou modèle non connu, plus aucun rectifieur n'est éteint automatiquement
            else
            {
                SetNoRectifierOff();
            }
        }

        /// <summary>
        /// Adds one rectifier id to ListAutomaticRectifierOffId, choosing among rectifiers that are
        /// present and not already in the list.
        /// </summary>
        private void SetOneRectifierOff()
        {
            int phase1 = 0;
            int phase2 = 0;
            int phase3 = 0;
            foreach (uint id in DicoOfRectifiers.Keys)
            {
                // Rectifiers on phase 1 and phase 2 are counted separately, and any other phase
                // number is counted as phase 3.
                if (DicoOfRectifiers[id].ProxyRectifierCar.PhaseNumber == 1)
                {
                    if ((DicoOfRectifiers[id].Present) && (!ListAutomaticRectifierOffId.Contains(id))) phase1 += 1;
                }
                else if (DicoOfRectifiers[id].ProxyRectifierCar.PhaseNumber == 2)
                {
                    if ((DicoOfRectifiers[id].Present) && (!ListAutomaticRectifierOffId.Contains(id))) phase2 += 1;
                }
                else
                {
                    if ((DicoOfRectifiers[id].Present) && (!ListAutomaticRectifierOffId.Contains(id))) phase3 += 1;
                }
            }

            // Phase 1 is chosen only if it strictly beats phase 2, and phase 3 only if it strictly
            // beats the winner of those two. Counts 2,2,2 give phase 2, while 3,1,3 give phase 1.
            int phaseOption = 0;
            if (phase1 > phase2)
            {
                if (phase3 > phase1) phaseOption = 3;
                else phaseOption = 1;
            }
            else
            {
                if (phase3 > phase2) phaseOption = 3;
                else phaseOption = 2;
            }

            var numberListId = new System.Collections.Generic.List<uint>();
            foreach (uint id in DicoOfRectifiers.Keys)
            {
                // Candidates must be present, not already switched off and on the chosen phase
                // number. If none qualify, the list stays empty and nothing is switched off.
                if (((DicoOfRectifiers[id].Present)) && (!ListAutomaticRectifierOffId.Contains(id)) && (DicoOfRectifiers[id].ProxyRectifierCar.PhaseNumber == phaseOption))
                {
                    numberListId.Add(id);
                }
            }
            if (numberListId.Count > 0)
            {
                // The id is picked at random among the candidates. The list is then sorted, so it
                // stays in ascending id order.
                var idRect = numberListId[_rand.Next(numberListId.Count)];
                ListAutomaticRectifierOffId.Add(idRect);
                ListAutomaticRectifierOffId.Sort();
            }
        }

        #endregion
    }
}
