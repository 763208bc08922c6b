/*
 * Pushes the DC-system configuration held in DcSysModel and other proxy fields to the
 * object-dictionary entries of the MCU master node. It then records in _allConfigIsSavedInMcu
 * whether every one of those checks succeeded. It also resolves TheRectifierModel, either from the
 * configured model string or from a model shared by all rectifiers, and parses the rectifier
 * node-id range. The smart-monitoring part compares spare rectifier power with that model's
 * nominal power. Using counters and wait timers, it decides whether to add one rectifier to
 * ListAutomaticRectifierOffId, choosing from the most populated phase. SmartMonitoring can only
 * count or shed rectifiers once TheRectifierModel has been resolved; while it is null, it calls
 * SetNoRectifierOff instead.
 */
using System;
using ZalmeMex.Elements;
using System.Collections.Generic;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentBase;
using System.Windows.Forms;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    /// <summary>
    /// Spécialisation pour le système DC du groupe redresseur de type CAR
    /// </summary>
    public partial class ProxyDcSystemCar : EquipmentProxy.ProxyDcSystem
    {
        /// <summary>
        /// Synchronise les paramètres avec le maitre MCU
        /// </summary>
        public void SynchronizeConfigWithMCUMaster()
        {
            // Without an MCU, the method returns before touching anything, so
            // _allConfigIsSavedInMcu keeps whatever value it had from an earlier run.
            if (!ProxyOptions.ModeWithMcu) return;

            // The flag starts true and is only ever cleared. Every check below still runs after a
            // failure, so one rejected entry does not stop the remaining entries from being
            // attempted.
            bool allConfigIsSaved = true;
            // Each call pairs a local configuration value with its MCU object-dictionary entry. A
            // false return from any call clears allConfigIsSaved.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.Float25, MyNodeMcuMaster.CoConfVbusFloat25)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.ExtraLow, MyNodeMcuMaster.CoConfVbusExtraLow)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.ExtraLowHyst, MyNodeMcuMaster.CoConfVbusExtraLowHyst)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.Low, MyNodeMcuMaster.CoConfVbusLow)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.LowHyst, MyNodeMcuMaster.CoConfVbusLowHyst)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.High, MyNodeMcuMaster.CoConfVbusHigh)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.HighHyst, MyNodeMcuMaster.CoConfVbusHighHyst)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.ExtraHigh, MyNodeMcuMaster.CoConfVbusExtraHigh)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.ExtraHighHyst, MyNodeMcuMaster.CoConfVbusExtraHighHyst)) allConfigIsSaved = false;

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.LvdDisconnectVoltage, MyNodeMcuMaster.CoConfVbusLvdDisconnectVoltage)) allConfigIsSaved = false;
            // When the MCU exposes no disconnect-delay entry, the entry is skipped entirely and
            // cannot clear the flag. The same pattern guards the number of strings further down.
            if (MyNodeMcuMaster.CoConfVbusLvdDisconnectDelay!=null && !CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds, MyNodeMcuMaster.CoConfVbusLvdDisconnectDelay)) allConfigIsSaved = false;

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTempCompensation.Slope, MyNodeMcuMaster.CoConfTempCompensationSlope)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTempCompensation.MaxPositiveTempCompensation, MyNodeMcuMaster.CoConfTempCompensationMaxPositiveTempCompensation)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTempCompensation.MaxNegativeTempCompensation, MyNodeMcuMaster.CoConfTempCompensationMaxNegativeTempCompensation)) allConfigIsSaved = false;

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.ChLim1, MyNodeMcuMaster.CoConfBatIChargeLim)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.Capacity, MyNodeMcuMaster.CoConfBatCapacity)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.TempLow, MyNodeMcuMaster.CoConfBatTempLow)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.TempHigh, MyNodeMcuMaster.CoConfBatTempHigh)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.TempHysteresis, MyNodeMcuMaster.CoConfBatTempHysteresis)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.IsDischargingCurrent, MyNodeMcuMaster.CoConfBatIsDischargingCurrent)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.IsDischargingCurrentHyst, MyNodeMcuMaster.CoConfBatIsDischargingCurrentHyst)) allConfigIsSaved = false;

            // The string count is read from MyBattery, not from DcSysModel.MyConfigBattery like
            // the other battery settings.
            if (MyNodeMcuMaster.CoConfNumberOfString != null && !CanOpenNode.CheckAndUpdateIfNecessary(MyBattery.NumberOfString, MyNodeMcuMaster.CoConfNumberOfString)) allConfigIsSaved = false;

            // The shunt rating is only synchronised when the shunt range is configurable.
            // Otherwise this entry never affects the flag.
            if (ProxyOptions.ShuntRangeIsConfigurable && !CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.ShuntRatingAt60Mv, MyNodeMcuMaster.CoConfConfShuntCurrentMax1)) allConfigIsSaved = false;

            // The NiMh block needs all three conditions: the MCU supports NiMh, a linkable NiMh
            // object exists, and the master node exposes the NiMh object dictionary. If any of
            // them fails, EnableAlarm is left untouched as well.
            if (ProxyOptions.McuSupportNiMh &&_linkableNiMh != null && MyNodeMcuMaster.NiMhOd != null)
            {
                // The battery-type enum is sent as its underlying numeric value, cast to uint.
                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)DcSysModel.MyBatteryType, MyNodeMcuMaster.NiMhOd.OdBatType)) allConfigIsSaved = false;
                // A fixed constant 95 is written here instead of a value taken from the
                // configuration.
                if (!CanOpenNode.CheckAndUpdateIfNecessary(95f, MyNodeMcuMaster.NiMhOd.OdFastChargeCapTrig)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.DTdt.Value, MyNodeMcuMaster.NiMhOd.OdFastChargeDTdt)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.PlusDI.Value, MyNodeMcuMaster.NiMhOd.OdFastChargeDI)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.OverchargeCounter.Value, MyNodeMcuMaster.NiMhOd.OdFastChargeOverCharge)) allConfigIsSaved = false;

                // The topping current is converted into a ratio of capacity. For example, with
                // Capacity 100 and ToppingCurrent 20, 1000 * 100 / 20 = 5000 is written, truncated
                // to uint.
                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * DcSysModel.MyConfigBattery.Capacity / _linkableNiMh.ToppingCurrent.Value), MyNodeMcuMaster.NiMhOd.OdToppingCurrent)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.ToppingPulsePeriod.Value, MyNodeMcuMaster.NiMhOd.OdToppingPeriod)) allConfigIsSaved = false;
                // The topping time is multiplied by 60 before truncation to uint, so a value of 2
                // is written as 120.
                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(_linkableNiMh.ToppingTime.Value * 60f), MyNodeMcuMaster.NiMhOd.OdToppingTime)) allConfigIsSaved = false;


                // The five trickle currents use the same 1000 * Capacity / current conversion as
                // the topping current. Each temperature band maps in order to its own entry,
                // numbered 0 to 4.
                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * DcSysModel.MyConfigBattery.Capacity / _linkableNiMh.TrickleCurrentT30.Value), MyNodeMcuMaster.NiMhOd.OdTrickleCurrent0)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * DcSysModel.MyConfigBattery.Capacity / _linkableNiMh.TrickleCurrent30T40.Value), MyNodeMcuMaster.NiMhOd.OdTrickleCurrent1)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * DcSysModel.MyConfigBattery.Capacity / _linkableNiMh.TrickleCurrent40T50.Value), MyNodeMcuMaster.NiMhOd.OdTrickleCurrent2)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * DcSysModel.MyConfigBattery.Capacity / _linkableNiMh.TrickleCurrent50T60.Value), MyNodeMcuMaster.NiMhOd.OdTrickleCurrent3)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary((uint)(1000f * DcSysModel.MyConfigBattery.Capacity / _linkableNiMh.TrickleCurrentT60.Value), MyNodeMcuMaster.NiMhOd.OdTrickleCurrent4)) allConfigIsSaved = false;


                if (!CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.TricklePulsePeriod.Value, MyNodeMcuMaster.NiMhOd.OdTricklePeriod)) allConfigIsSaved = false;


                // The NTC configuration and the id of the remote ADIO node are both synchronised
                // before that node is inspected below.
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.GetNtcConfig(), MyNodeMcuMaster.NiMhOd.OdNtcConfig)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(_linkableNiMh.AdioId, MyNodeMcuMaster.NiMhOd.OdConfigRemoteNtcId)) allConfigIsSaved = false;

                // An AdioId of 0 means no remote NTC node is configured, and the alarm is then
                // disabled.
                if (_linkableNiMh.AdioId != 0)
                {
                    // If a non-zero id is absent from the CAN manager's node dictionary, the alarm
                    // is enabled.
                    if (CompasGlobals.CanMgr.DicoCanOpenNode.Contains(_linkableNiMh.AdioId))
                    {
                        // The node's NTC entries are only written when it is available and is a
                        // NodeExtensionAdioDin17. Any other case enables the alarm without writing
                        // to the node.
                        if (CompasGlobals.CanMgr.DicoCanOpenNode[_linkableNiMh.AdioId].IsAvailable && CompasGlobals.CanMgr.DicoCanOpenNode[_linkableNiMh.AdioId] is NodeExtensionAdioDin17)
                        {
                            NodeExtensionAdioDin17 n = (NodeExtensionAdioDin17)CompasGlobals.CanMgr.DicoCanOpenNode[_linkableNiMh.AdioId];
                            // The alarm is enabled when either of the two lowest bits of the
                            // node's status is set.
                            _linkableNiMh.EnableAlarm = ((n.OdStatus.Value & 3u) != 0u);

                            uint val = 0;
                            // This builds a mask with one low bit set per NTC. For example, 3 NTCs
                            // give binary 111 = 7, and 0 NTCs give 0.
                            for (int i = 0; i < _linkableNiMh.AdioNumberOfNtc; i++) val = (val << 1) + 1;
                            if (!CanOpenNode.CheckAndUpdateIfNecessary(val, n.OdNtcUsed)) allConfigIsSaved = false;
                            uint valAdio = val;
                            // When a partial NTC failure is allowed, no sensor is marked mandatory
                            // (mask 0). Otherwise the mandatory mask equals the used mask.
                            if (_linkableNiMh.EntAdioNtcPartialFailureAllowed.Value) valAdio = 0;
                            if (!CanOpenNode.CheckAndUpdateIfNecessary(valAdio, n.OdNtcMandatory)) allConfigIsSaved = false;
                        }
                        else
                        {
                            // The id is known but the node is unavailable or of another type, so
                            // the alarm is enabled.
                            _linkableNiMh.EnableAlarm = true;
                        }
                    }
                    else
                    {
                        // The id is not registered with the CAN manager at all, so the alarm is
                        // enabled.
                        _linkableNiMh.EnableAlarm = true;
                    }
                }
                else
                {
                    // No remote node is configured, so the alarm is disabled.
                    _linkableNiMh.EnableAlarm = false;
                }
            }

            // Boost settings are only sent when the MCU can manage boost. Otherwise these five
            // entries are never checked.
            if (ProxyOptions.McuCanManageBoost)
            {
                if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBoost.EnableAutoEqualize, MyNodeMcuMaster.CoConfBoostBoostAutomatic)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBoost.ArmingLowVoltage, MyNodeMcuMaster.CoConfBoostActivationLowVoltage)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBoost.EqualizeVoltage, MyNodeMcuMaster.CoConfBoostTerminationVoltage)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBoost.TerminationCurrentThreshold, MyNodeMcuMaster.CoConfBoostTerminationCurrent)) allConfigIsSaved = false;
                if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBoost.TerminationTime, MyNodeMcuMaster.CoConfBoostTerminationTime)) allConfigIsSaved = false;
            }

            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTestBat.EndVoltage, MyNodeMcuMaster.CoConfigBatTestEndVoltage)) allConfigIsSaved = false;
            // For a time-based battery test, a fixed ratio of 100 is sent instead of the
            // configured discharge ratio.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTestBat.TestType == BatteryTestType.Time ? 100f : DcSysModel.MyConfigTestBat.DischargeRatioCapacity, MyNodeMcuMaster.CoConfigBatTestDischargeRatioCapacity)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTestBat.DaysPeriod, MyNodeMcuMaster.CoConfigBatTestDaysPeriod)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTestBat.DischargeCurrent, MyNodeMcuMaster.CoConfigBatTestDischargeCurrent)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTestBat.DischargeCurrentMin, MyNodeMcuMaster.CoConfigBatTestDischargeCurrentMin)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTestBat.TimeOutInMinutes, MyNodeMcuMaster.CoConfigBatTestTimeOut)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes, MyNodeMcuMaster.CoConfigBatTestOnlyAfterNoAcFailMinutes)) allConfigIsSaved = false;

            // The digital-input alarm levels and the minimal rectifier count come from proxy
            // members, not from DcSysModel.
            if (!CanOpenNode.CheckAndUpdateIfNecessary(VectorInputsIsNc, MyNodeMcuMaster.CoConfigDigitalInputsAlarmValue)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(ConfMinimalNumberOfRectifiers, MyNodeMcuMaster.CoConfigMinimalNumberOfRectifiers)) allConfigIsSaved = false;

            if (!CanOpenNode.CheckAndUpdateIfNecessary(_temperatureAmbientConfLow, MyNodeMcuMaster.CoConfigAmbTempLow)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_temperatureAmbientConfHigh, MyNodeMcuMaster.CoConfigAmbTempHigh)) allConfigIsSaved = false;
            if (!CanOpenNode.CheckAndUpdateIfNecessary(_temperatureAmbientConfHysteresis, MyNodeMcuMaster.CoConfigAmbTempHysteresis)) allConfigIsSaved = false;

            // The alarm-relay assignments follow the same pattern: a false return from
            // WriteAlarmRelayIfPossibleAndNecessary clears the flag. The relay number in each
            // entry name matches the number in its alarm name.
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl01DcBusExtraLow, Ea01DcBusExtraLow)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl02DcBusLow, Ea02DcBusLow)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl03DcBusHigh, Ea03DcBusHigh)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl04DcBusExtraHigh, Ea04DcBusExtraHigh)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl05BusVoltageSenseFailure, Ea05BusVoltageSenseFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl06MainsFailure, Ea06MainsFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl07PartialMainsFailure, Ea07PartialMainsFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl08MainsLow, Ea08MainsLow)) allConfigIsSaved = false;
            //EA09 is for smart rect control
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl10OneRectifierFailure, Ea10OneRectifierFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl11MoreThanOneRectifierFailure, Ea11MoreThanOneRectifierFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl12MissingRectifiers, Ea12MissingRectifiers)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl13LastBatTestFailed, Ea13BatteryLastTestFailed)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl14BatteryOnDischarge, Ea14BatteryOnDischarge)) allConfigIsSaved = false;
            //EA15 house keeping is grouped in 0xFF02
            //EA16 is for HiIntegrityRecState
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl17LvdOpened, Ea17LvdOpened)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl18BatTempTooHigh, Ea18BatteryTemperatureHigh)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl19BatTempTooLow, Ea19BatteryTemperatureLow)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl20BattTempSensorFailure, Ea20BatteryTemperatureSensorFailure)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl21AmbTempTooHigh, Ea21AmbientTemperatureHigh)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl22AmbTempTooLow, Ea22AmbientTemperatureLow)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl23AmbTempSensorFailure, Ea23AmbientTemperatureSensorFailure)) allConfigIsSaved = false;
            //EA24 is for NiMhToppingState 
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl25DigIn1, Ea25DigitalInput1)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl26DigIn2, Ea26DigitalInput2)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl27DigIn3, Ea27DigitalInput3)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl28DigIn4, Ea28DigitalInput4)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl29DigIn5, Ea29DigitalInput5)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl30DigIn6, Ea30DigitalInput6)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl31DigIn7, Ea31DigitalInput7)) allConfigIsSaved = false;
            if (!WriteAlarmRelayIfPossibleAndNecessary(MyNodeMcuMaster.CoRelAl32DigIn8, Ea32DigitalInput8)) allConfigIsSaved = false;
            // The result is only published after every check has run, so readers never see a
            // partially evaluated value.
            _allConfigIsSavedInMcu = allConfigIsSaved;
        }

        /// <summary>
        /// Essaye de comprendre quel est le model de redrsseur chez le voisin, 
        /// en fonction de la chaine de configuration reçue, cela peu se faire tout de suite
        /// </summary>
        public void TryToUpdateRectifierModel()
        {
            //Si on doit autodétecter le taille de redresseurs chez le voisin
            if (RectifierModelDefinedConfig == "AUTODETECT")
            {
                // theCommonModel stays null until the first rectifier that reports a model is
                // found. Rectifiers without a model are ignored.
                RectifierModel theCommonModel = null;
                foreach (var eqpVoisinRect in DicoOfRectifiers.Values)
                {
                    // Every proxy in DicoOfRectifiers must be a ProxyRectifierCar, or this
                    // explicit cast throws InvalidCastException.
                    RectifierModel rectifierModel = ((ProxyRectifierCar)eqpVoisinRect.Proxy).MyRectifierModel;
                    if (rectifierModel != null)
                    {
                        // The first reported model becomes the reference that all later models are
                        // compared against.
                        if (theCommonModel == null)
                        {
                            theCommonModel = rectifierModel;
                        }
                        else if (theCommonModel != rectifierModel)
                        {
                            // Two rectifiers report different models, so no common model exists.
                            // TheRectifierModel is cleared and the scan stops at once.
                            TheRectifierModel = null;
                            NeedToDetectRectifierModel = false;
                            return;
                        }
                    }
                }
                // If all rectifiers agree, their model is kept. If none reports a model, or there
                // are no rectifiers, this assigns null.
                TheRectifierModel = theCommonModel;
                NeedToDetectRectifierModel = false;
            }
            else
            {
                // With a fixed configuration string, detection is settled immediately, even when
                // GetRectModelFromStringConfig finds no match and returns null.
                TheRectifierModel = GetRectModelFromStringConfig();
                NeedToDetectRectifierModel = false;
            }
        }

        /// <summary>
        /// Retourne le model de redresseur en fonction de la chaine de config reçue
        /// Retourne null si le model est en Autodétect, ou s'il n'a pas été trouvé
        /// </summary>
        public RectifierModel GetRectModelFromStringConfig()
        {
            // With "AUTODETECT", the model comes from the rectifiers themselves, so no string
            // lookup is done.
            if (RectifierModelDefinedConfig=="AUTODETECT") return null;
            foreach (RectifierModel rectifierModel in RectifierModel.ListOfRectifierModels.Values)
            {
                // The match is an ordinal, case-sensitive substring search rather than an equality
                // test. The first model whose name appears anywhere in the string wins, in the
                // enumeration order of ListOfRectifierModels. So if names "A" and "AB" both exist,
                // a config containing "AB" can match either, depending on that order.
                if (RectifierModelDefinedConfig.IndexOf(rectifierModel.Name, StringComparison.Ordinal) != -1)
                {
                    return rectifierModel;
                }
            }
            // No known model name occurs in the configuration string.
            return null;
        }

        /// <summary>
        /// Parse la string de config pour remplir Min et Max des IdRanges
        /// </summary>
        /// <param name="value"> ex "45-60" </param>
        public bool SetRectifierNodeIdRangeFromString(string value)
        {
            // The string is split on every '-', so "45-60" gives two parts, while "45" or "1-2-3"
            // give a different count and are rejected below.
            string[] split = value.Split('-');

            // These defaults are only starting values passed by reference to the parser. On any
            // failure the method returns false without writing to MyDcSystem.
            uint min = 0x01;
            uint max = 0x50;

            // Exactly one '-' is required.
            if (split.Length == 2)
            {
                // Both parts are parsed with bounds 1 and 100. Both parses run before either
                // result is tested.
                bool minOk = SomeFunctions.TryParseAndWriteUInt(split[0], ref min, 1u, 100u);
                bool maxOk = SomeFunctions.TryParseAndWriteUInt(split[1], ref max, 1u, 100u);
                if (minOk && maxOk)
                {
                    // The range must be strictly increasing. "45-60" stores 45 and 60 and returns
                    // true, while "60-45" and "50-50" return false and leave the stored range
                    // unchanged.
                    if (min < max)
                    {
                        MyDcSystem.FirstRectNodeId = min;
                        MyDcSystem.LastRectNodeId = max;
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Donne les prochaines "number" dates des prochains essais batterie.
        /// Les dates sont en heure locale
        /// Cette fonction n'a pas demmandant en temps-processeur.
        /// A n'appeler que sur action utilisateur, pas 
        /// dans le cycle.
        /// </summary>
        /// <param name="number"> combien de dates voulez vous ?</param>
        /// <returns> les prochains essais batteries, triés en ordre croissant </returns>
        public List<DateTime> GetNextBatteryTestScheduledDateTime(uint number)
        {
            // The computation is delegated entirely to the battery-test configuration object,
            // which returns the requested number of dates.
            return DcSysModel.MyConfigTestBat.GetNextBatTestDateTime(number);
        }
        
        #region Smart monitoring

        /// <summary>
        /// cette méthode détermine si on a besoin d'avoir un redresseur de moins (et donc mettre un SetOff sur l'un des redresseurs actifs)
        /// </summary>
        private void SmartMonitoring()
        {
            // Before any decision, ids are removed from the automatic-off list when their
            // rectifier has left the dictionary, is neither alive nor fake, or is downloading
            // software. Such rectifiers no longer count as switched off by this logic.
            ListAutomaticRectifierOffId.RemoveAll(id => DicoOfRectifiers.ContainsKey(id)==false ||
            DicoOfRectifiers[id].AliveOrFake == false || 
            DicoOfRectifiers[id].Proxy.NonOperatingState == RectNonODU.SoftwareDownload);

            if (TheRectifierModel != null)
            {
                // The optimal rectifier count is derived by the model from the current output
                // power and the number of rectifiers present. It is then used as a floor when
                // shedding.
                _numberRectEfficiencyOptimised  = TheRectifierModel.GetOptimalNumberOfRect(MyDcOutput.Power, NumberRectPresent);
                try
                {
                    // _smartRectOn takes its value from evaluating _smartRectOffCondition. Any
                    // exception during evaluation is logged and treated as false, so smart
                    // monitoring stays disabled for this cycle.
                    _smartRectOn = _smartRectOffCondition.GetBoolFromEval();
                }
                catch (Exception ex)
                {
                    CompasGlobals.Debug.DebugStringsExceptions.AddException(ex);
                    _smartRectOn = false;
                }
            }
            else
            {
                // Without a known rectifier model, the feature is disabled and the optimal count
                // is reset to 0.
                _smartRectOn = false;
                _numberRectEfficiencyOptimised = 0u;
            }
            if (_smartRectOn && (TheRectifierModel != null))
            {
                // The active counts are copied to locals so that rescue-mode rectifiers can be
                // subtracted without changing the proxy's own counters.
                uint numberRectActive = NumberRectActive;
                uint numberRectActivePrevious = NumberRectActivePrevious;
                foreach (UInt32 id in DicoOfRectifiers.Keys)
                {
                    // A rectifier in rescue mode is removed from both the current and the previous
                    // active count.
                    if (ProxyCarOf(DicoOfRectifiers[id]).MyCANRectifier.MyState.ModeRescue)
                    {
                        numberRectActive--;
                        numberRectActivePrevious--;
                    }
                }
                // This is the spare capacity: active rectifiers times nominal power, minus the
                // power actually delivered. For example, 4 active at 2000 each with 3000 delivered
                // gives 5000.
                var theoreticalPower = numberRectActive * TheRectifierModel.NominalPower - MyDcOutput.Power;
                // A change in the present or active count since the previous cycle restarts both
                // counters, so a decision always rests on consecutive cycles with a stable
                // population.
                if (NumberRectPresentPrevious != NumberRectPresent || (numberRectActive != numberRectActivePrevious))
                {
                    _counterSetoff = 0;
                    _counterSeton = 0;
                }
                // Shedding needs spare capacity above 1.3 nominal, more than one active rectifier,
                // and more active rectifiers than the optimal count. With nominal 2000, 5000 spare
                // exceeds the 2600 threshold.
                if ((theoreticalPower > TheRectifierModel.NominalPower * 1.3) && (numberRectActive > 1u) && (numberRectActive > _numberRectEfficiencyOptimised))
                {
                    _counterSetoff ++;
                    _counterSeton = 0;
                    // The counter must exceed 5, which takes six consecutive qualifying cycles,
                    // and the previous set-off wait must have elapsed.
                    if (_waitToSetOff.TimeIsUp && _counterSetoff > 5)
                    {
                        SetOneRectifierOff();
                        _counterSetoff = 0;
                        // A new 10-second wait starts after each shed, so at most one rectifier is
                        // dropped per wait period.
                        _waitToSetOff = new WaitForTicks(TimeSpan.FromSeconds(10));
                    }
                }
                else if (theoreticalPower < TheRectifierModel.NominalPower * 0.1)
                {
                    // Spare capacity below 0.1 nominal (200 when nominal is 2000) counts toward
                    // bringing a rectifier back. Five consecutive cycles and an elapsed 4-second
                    // wait are needed.
                    _counterSetoff = 0;
                    _counterSeton ++;
                    if (_waitToSetOn.TimeIsUp && _counterSeton > 4)
                    {
                        SetOneRectifierOn();
                        _counterSeton = 0;
                        // The shorter 4-second wait lets rectifiers return faster than they are
                        // shed.
                        _waitToSetOn = new WaitForTicks(TimeSpan.FromSeconds(4));
                    }
                }
                else
                {
                    // Between the two thresholds, both counters are reset, so neither action can
                    // build up across mixed cycles.
                    _counterSetoff = 0;
                    _counterSeton = 0;
                }

            }
            else
            {
                // When the feature is off or no model is known, SetNoRectifierOff is called on
                // every cycle.
                SetNoRectifierOff();
            }
        }

        /// <summary>
        /// Gestion de la redondance: Met en mode SetOFF un redresseur
        /// </summary>
        private void SetOneRectifierOff()
        {
            // These count, per phase, the rectifiers that are present and not already switched off
            // automatically.
            int phase1 = 0;
            int phase2 = 0;
            int phase3 = 0;

            foreach (UInt32 id in DicoOfRectifiers.Keys)
            {
                ProxyRectifierCar proxyRect = ProxyCarOf(DicoOfRectifiers[id]);
                // Any phase number other than 1 or 2 is counted under phase 3.
                switch (proxyRect.PhaseNumber)
                {
                    case 1:
                        if (DicoOfRectifiers[id].Present && !ListAutomaticRectifierOffId.Contains(id))
                            phase1++;
                        break;
                    case 2:
                        if (DicoOfRectifiers[id].Present && !ListAutomaticRectifierOffId.Contains(id))
                            phase2++;
                        break;
                    // This default branch also covers rectifiers whose phase number is outside 1
                    // to 3.
                    default:
                        if (DicoOfRectifiers[id].Present && !ListAutomaticRectifierOffId.Contains(id))
                            phase3++;
                        break;
                }
            }

            int phase;
            // The phase with the highest count is chosen. Ties between phases 1 and 2 go to phase
            // 2, and phase 3 is only chosen when strictly larger. For example, counts 2,2,2 select
            // phase 2, and 3,1,3 select phase 1.
            if (phase1 > phase2)
            {
                phase = phase3 > phase1 ? 3 : 1;
            }
            else
            {
                phase = phase3 > phase2 ? 3 : 2;
            }

            // Candidates must be present, not already off, and have a phase number exactly equal
            // to the chosen phase.
            List<uint> ids = new List<uint>();
            foreach (UInt32 id in DicoOfRectifiers.Keys)
            {
                if (DicoOfRectifiers[id].Present &&
                    !ListAutomaticRectifierOffId.Contains(id) &&
                    ProxyCarOf(DicoOfRectifiers[id]).PhaseNumber == phase)
                    ids.Add(id);
            }

            // When no candidate exists, nothing is added and the call has no effect.
            if (ids.Count > 0)
            {
                // A random candidate is chosen, so repeated sheds do not always hit the same
                // rectifier.
                uint id = ids[_rand.Next(ids.Count)];
                ListAutomaticRectifierOffId.Add(id);
                // The list is kept in ascending id order after each addition.
                ListAutomaticRectifierOffId.Sort();
            }
        }
        #endregion Smart monitoring
    }
}
