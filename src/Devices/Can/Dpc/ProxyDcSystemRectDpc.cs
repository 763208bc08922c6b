/*
 * Binds a DC system equipment to a DPC system object and keeps the two in step. Construction links
 * both objects, and the InitTable overrides register the description, controls, data, alarms and
 * configuration elements with their ids. Each RefreshSlow refreshes the DPC and any measure nodes
 * and pushes the float voltage setpoint. When measure nodes exist, it also copies five
 * configuration values to the master node with key 0. It then sums the rectifier readings into the
 * output, load and counter values that the alarm predicates at the end read. The
 * save-configuration control only raises a flag, and a later refresh with a master node writes the
 * save command.
 */
namespace ZalmeMex.Devices.Can.Dpc
{
    using System;

    using ZalmeMex.EquipmentProxy;
    using ZalmeMex.Elements;
    using ZalmeMex.Entry;
    using ZalmeMex.Equipments;
    using ZalmeMex.EquipmentBase;
    using ZalmeMex.Abstractions;
    using ZalmeMex.CStr;
    using ZalmeMex.Features.Strings;
    using static ZalmeMex.Elements.SomeEnum;
    using ZalmeMex.Features.Log;
    using ZalmeMex.Features.Time;
    using ZalmeMex.Features.CanOpen;
    using ZalmeMex.Models;
    using ZalmeMex.CanOpen.Nodes;
    using DpcSystem = ZalmeMex.Dpc.DpcSystem;
    using Unit = ZalmeMex.Elements.SomeEnum.Unit;
    using ZalmeMex.Features.License;

    public class ProxyDcSystemRectDpc : ProxyDcSystemRectWithAdio
    {
        /// <summary>
        /// Set once in the constructor; RefreshSlow treats a null here as the DC system being
        /// absent and skips all DPC work.
        /// </summary>
        private DpcSystem _dpcForDcSystem = null;

        /// <summary>
        /// Holds the save-configuration control created with id 51 in InitTableControl.
        /// </summary>
        private ElementControl _ecoSaveConfigurationInMcu = null;

        /// <summary>
        /// Raised by the save control and cleared only after CoSaveConfig has been written, so it
        /// stays raised across refreshes until a master node with DpcFeatures is found.
        /// </summary>
        private bool _needSaveConfigInUccAdio = false;
        /// <summary>
        /// True only when none of the five checks in the last full synchronization returned false;
        /// an early return from that method leaves the previous value.
        /// </summary>
        private bool _allConfigIsSavedInMcu = false;

        /// <summary>
        /// Returns CommandExecuting rather than CommandExecuted because the save itself is written
        /// later, inside RefreshSlow; the string argument is ignored.
        /// </summary>
        private SetValueCode PbSaveConfigurationInMcu(string dummy)
        {
            _needSaveConfigInUccAdio = true;
            return SetValueCode.CommandExecuting;
        }
        /// <summary>
        /// Clearing the locate is done at once through the DPC, so the command reports itself as
        /// already executed.
        /// </summary>
        private SetValueCode PbBlinkCancel(string dummy)
        {
            ClearLocateRectifiers();
            return SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Private so that instances come only from BindWithDcSystem. The default configuration
        /// takes 48.0 and 250.0, and the mode starts as Safe.
        /// </summary>
        private ProxyDcSystemRectDpc(ZalmeMex.Equipments.DcSystem dcsystem, DpcSystem dpcForDcSystem)
                : base(dcsystem)
        {
            // Default specific type.
            this.DcSysConfiguration = new DcSystemConfiguration(48.0f, 250.0f);
            this.MyDcMode.Value = EDcOperatingMode.Safe;
            // When an evaluator's Expression is empty, UpdateAndCalculateDcSystemVariables reads
            // the bus voltage or battery temperature from measure node 0 instead of evaluating it.
            this.EvalBusVoltage = new ExpressionEvalEqu(this.BindedEqu);
            this.EvalBatCurrent = new ExpressionEvalEqu(this.BindedEqu);
            this.EvalBatTemperature = new ExpressionEvalEqu(this.BindedEqu);

            this._dpcForDcSystem = dpcForDcSystem;
            // Links the DPC back to this proxy and to its equipment, so the DPC side can reach
            // both.
            this._dpcForDcSystem.EquipmentSimpleLink = this.MyDcSystem;
            this._dpcForDcSystem.ProxyDcSystemRectDpc = this;

            // A fake DC system gets no locate-clear command sent to the DPC.
            if (!dcsystem.IsFake)
                dpcForDcSystem.ClearLocate();

            // Runs last, after the configuration, evaluators and DPC link that the table methods
            // of this class read have been set.
            this.MyDcSystem.InitTableAll();
        }

        /// <summary>
        /// The only way to create this proxy, since the constructor is private; each call builds a
        /// new instance and relinks the given DPC to it.
        /// </summary>
        public static ProxyDcSystemRectDpc BindWithDcSystem(ZalmeMex.Equipments.DcSystem dcsystem, DpcSystem dpcForDcSystem)
        {
            return new ProxyDcSystemRectDpc(dcsystem, dpcForDcSystem);
        }

        public override void InitTableDescription()
        {
            this.MyDcSystem.AddStandardEquipmentDescriptionReference(1u, 2u, "ECOR3048");
        }

        private void ClearLocateRectifiers()
        {
            this._dpcForDcSystem.ClearLocate();
        }

        /// <summary>
        /// Ids that are not in DicoOfRectifiers are ignored without error, so only known rectifiers
        /// reach the DPC.
        /// </summary>
        public void Locate(uint rectifierId)
        {
            if (!this.DicoOfRectifiers.ContainsKey(rectifierId))
                return;

            this._dpcForDcSystem.Locate(rectifierId);
        }

        /// <summary>
        /// Same guard as Locate: an unknown id does nothing, and a known one passes setOff straight
        /// to the DPC.
        /// </summary>
        public void SetOnOff(uint rectifierId, bool setOff)
        {
            if (!this.DicoOfRectifiers.ContainsKey(rectifierId))
                return;

            this._dpcForDcSystem.SetOnOff(rectifierId, setOff);
        }

        public override void InitTableControl()
        {
            // Control 51 calls PbSaveConfigurationInMcu, which only raises the save flag for the
            // next refresh.
            this._ecoSaveConfigurationInMcu = this.BindedEqu.ElementControl(51u, CStrDcSys.SaveConfigurationInMCU, CStrSite.Save, null, this.PbSaveConfigurationInMcu, "Save configuration parameters in the ADIO microcontroller. If compas is not present, the system will be correctly managed.");

            // Control 21 clears locate on every rectifier through the DPC, not on a single one.
            this.BindedEqu.ElementControl(21u, CStrGeneric.BlinkCancel, CStrGeneric.Converters, CStrGeneric.Blink, this.PbBlinkCancel, "");

            // The standard equipment controls are added after the two specific ones.
            this.MyDcSystem.AddStandardEquipmentControl();
        }

        /// <summary>
        /// Data elements 23 to 26 and 27 are bound directly to the output values that
        /// UpdateAndCalculateDcSystemVariables rewrites on each slow refresh, so they show the last
        /// computed sums.
        /// </summary>
        public override void InitTableData()
        {
            this.BindDa01DcMode();
            this.BindDa02PreviousDcMode();
            this.BindDa03SecondsSinceLastModeChange();

            this.BindDa11BusVoltage();

            this.BindaDa12RatioDeliveredOnAvailablePower();
            this.BindDa13MinutesSinceLastAcFailureBegin();
            this.BindaDa14MinutesSinceLastAcFailureEnd();

            this.BindDa21RectifiersOutputPower();
            this.BindaDa22RectifiersOutputCurrent();
            new ElementData(this.BindedEqu, 23u, CStrGeneric.InstalledPower.Str, CStrGeneric.Converters.Str, CStrGeneric.Output.Str, Unit.Watt, this.MyDcOutput.PowerMaxNominal, RecordMode.DisabledByDefault, "The sum of the deliverable rectifier nominal power.");

            new ElementData(this.BindedEqu, 24u, CStrGeneric.InstalledCurrent.Str, CStrGeneric.Converters.Str, CStrGeneric.Output.Str, Unit.Ampere, this.MyDcOutput.CurrentMaxNominal, RecordMode.DisabledByDefault, "The sum of the deliverable nominal rectifier current.");

            new ElementData(this.BindedEqu, 25u, CStrGeneric.PowerMax.Str, CStrGeneric.Converters.Str, CStrGeneric.Output.Str, Unit.Watt, this.MyDcOutput.PowerMax, RecordMode.DisabledByDefault, "The sum of the deliverable rectifier power, taking into account any rectifier power limitation due to temperature, manual defined limitation, etc.");

            new ElementData(this.BindedEqu, 26u, CStrGeneric.CurrentMax.Str, CStrGeneric.Converters.Str, CStrGeneric.Output.Str, Unit.Ampere, this.MyDcOutput.CurrentMax, RecordMode.DisabledByDefault, "The sum of the deliverable rectifier current. If the system is in battery test, in battery current limitation or in temperature de-rating, that value will be lower that the nominal.");

            ElementData elemTmp;

            // The element is kept in a variable only so that its DataType can be set after
            // construction.
            elemTmp = new ElementData(this.BindedEqu, 27u, CStrDcSys.AverageOutputVoltage.Str, CStrGeneric.Converters.Str, CStrGeneric.Output.Str, Unit.Volt, this.AverageOutputVoltage, RecordMode.DisabledByDefault, CStrHelp.AverageOutputVoltageHelp.Str);
            elemTmp.DataType = InternalDataTypes.Voltage60;

            this.BindaDa32NumberOfPresentRectifier();
            this.BindDa34NumberOfActiveRectifier();
            this.BindDa35NumberOfACFailRectifier();
            this.BindDa36NumberOfDCFailRectifier();
            this.BindDa37NumberOfRemoteOffRectifier();
            this.BindDa38NumberOfOverTemperatureRectifier();
            this.BindaDa39NumberOfCommFailRectifier();

            this.BindDa44AverageInputVoltage();

            this.BindDa51LoadPower();
            this.BindDa52LoadCurrent();

            this.BindDa61BatteryInputCurrent();
            this.BindDa62BatteryInputPower();

            this.BindDa71BatteryTemperature();

            this.BindDa91BatteryStateOfCharge();
            this.BindaDa92CalculatedAutonomy();
            this.BindDa94BatteryCurrentIntegration();
        }

        /// <summary>
        /// Each alarm is given a predicate; the non-standard ones are the private Pb methods at the
        /// end of this class, which read values computed during the last slow refresh.
        /// </summary>
        public override void InitTableAlarm()
        {
            this.BindEa01DcBusExtraLow(this.StdAlarmDcBusExtraLow);
            this.BindEa02DcBusLow(this.StdAlarmDcBusLow);
            this.BindEa03DcBusHigh(this.StdAlarmDcBusHigh);
            this.BindEa04DcBusExtraHigh(this.StdAlarmDcBusExtraHigh);
            this.BindEa05DcBusVoltageSenseFailure(this.PbEaAlarmDcBusSenseFailure);
            this.BindEa06MainsFailure(this.PbEaAlarmMainsFailure);
            this.Bind10OneRectifierFailure();
            this.BindEa11MoreThanOneRectifierFailure();
            this.Ea12MissingRectifiers = new ElementAlarm(this.BindedEqu, 12u, CStrGeneric.MissingConvertersCommLost, CStrGeneric.Converters, SeverityType.Major, 1, this.PbEaAlarmMissingRectifiers, "There is not enough rectifier according to the minimal number of rectifier configuration element. It can also a problem of communication with some rectifiers");
            this.Ea13BatteryLastTestFailed = new ElementAlarm(this.BindedEqu, 13u, CStrGeneric.Failure, CStrGeneric.Battery, CStrGeneric.Test, SeverityType.Minor, 3, this.PbEaAlarmBatteryTestFailed, "The last battery test did not succeed. Maybe the battery should be replaced.");
            this.Ea14BatteryOnDischarge = new ElementAlarm(this.BindedEqu, 14u, CStrGeneric.Discharging, CStrGeneric.Battery, CStrGeneric.State, SeverityType.Minor, 3, this.PbEaAlarmBatteryOnDischarge, "The battery is discharging. This means that the load is too high for the installed rectifiers. This alarm is inactive when the system in AC Failure or during a battery test.");
            // The Fixing text is set on the temperature alarms 18, 19 and 20 after construction.
            this.Ea18BatteryTemperatureHigh = new ElementAlarm(this.BindedEqu, 18u, CStrGeneric.TooHigh, CStrGeneric.Battery, CStrGeneric.Temperature, SeverityType.Minor, 0, this.StdAlarmBatteryTemperatureHighAlarm, "The temperature of the battery is too high.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.");
            this.Ea18BatteryTemperatureHigh.Fixing = "Check battery temperature";
            this.Ea19BatteryTemperatureLow = new ElementAlarm(this.BindedEqu, 19u, CStrGeneric.TooLow, CStrGeneric.Battery, CStrGeneric.Temperature, SeverityType.Minor, 0, this.StdAlarmBatteryTemperatureLowAlarm, "The temperature of the battery is too low.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.");
            this.Ea19BatteryTemperatureLow.Fixing = "Check battery temperature";
            this.Ea20BatteryTemperatureSensorFailure = new ElementAlarm(this.BindedEqu, 20u, CStrGeneric.SensorFailure, CStrGeneric.Battery, CStrGeneric.Temperature, SeverityType.Minor, 0, this.StdAlarmBatteryTemperatureSenseError, "The battery temperature sensor (NTC) is not working properly.");
            this.Ea20BatteryTemperatureSensorFailure.Fixing = "Check battery sensor";
        }

        public override void InitTableConfig()
        {
            this.BindCf01DcBusVotageAt25();
            this.BindCf02DcBusVoltageExtraLow();
            this.BindCf03DcBusVoltageExtraLowHyst();
            this.BindCf04DcBusVoltageLow();
            this.BindCf05DcBusVoltageLowHyst();
            this.BindCf06DcBusVoltageHigh();
            this.BindCf07DcBusVoltageHighHyst();
            this.BindCf08DcBusVoltageExtraHigh();
            this.BindCf09DcBusVoltageExtraHighHyst();

            this.Ec21TemperatureCompensationSlope();
            this.Ec22MaximumPositiveTemperatureCompensation();
            this.Ec23MaximumNegativeTemperatureCompensation();
            // Config 24 is bound to the float-mode temperature compensation switch and is tied to
            // the Battery license.
            new ElementConfig(this.BindedEqu, 24u, CStrDcSys.EnableTemperatureCompensationInFloatMode.Str, CStrGeneric.TemperatureCompensation.Str, null, Unit.NoneBool, this.DcSysConfiguration.TempCompensation.EnableInFloatMode, "", LicInfo.Battery);

            this.Ec30NumberOfBatteryString();
            this.Ec31BatteryChargeCurrentLimit();
            this.Ec32BatteryStringCapacity();
            this.Ec33BatteryTemperatureLow();
            this.Ec34BatteryTemperatureHigh();
            this.Ec35BatteryTemperatureHysteresis();
            this.Ec36MinimalCurrentForDischargingAlarm();
            this.Ec37CurrentHysteresisForDischargingAlarm();
            this.Ec38PeukertNumber();

            this.Ec91MinimalNumberOfPresentRectifiers();

            this.BindCf141AcVoltageLow();
            this.BindCf142AcVoltageHigh();
            this.BindCf143AcVoltageHysteris();

            this.BindCf151BusVoltageVariablePointer();
            this.BindCf152BatteryTemperatureVariablePointer();

            this.MyDcSystem.AddStandardEquipmentConfig();
        }

        /// <summary>
        /// Order matters: the DPC and measure nodes are refreshed and the configuration is
        /// synchronized before the values are aggregated, and the standard refresh runs last on
        /// those fresh values.
        /// </summary>
        public override void RefreshSlow()
        {
            if (this._dpcForDcSystem == null)
            {
                this.MyDcSystem.Present = false;
                return;
            }

            this._dpcForDcSystem.RefreshSlow();
            this.MyDcSystem.Present = true;
            // The MPPT voltage setpoint is sent on every refresh, whatever the measure node count,
            // using the float voltage at 25.
            this._dpcForDcSystem.SetVoltageMppt(this.DcSysConfiguration.Vbus.Float25.Value);

            // With no measure node, the float voltage is sent straight to the DPC; otherwise it
            // reaches the master node through SynchronizeConfigWithMcuMaster instead.
            if (this.DcSystemMeasures.Values.Count == 0)
            {
                this._dpcForDcSystem.SetVoltage(this.DcSysConfiguration.Vbus.Float25.Value);
            }
            else
            {
                // The foreach cast requires every value in DcSystemMeasures to be a
                // NodeExtensionAdio10Mcu, or it throws InvalidCastException.
                foreach (NodeExtensionAdio10Mcu uext in this.DcSystemMeasures.Values)
                    uext.RefreshSlow();

                this.SynchronizeConfigWithMcuMaster();
            }

            this.UpdateAndCalculateDcSystemVariables();

            this.RefreshSlowStandard();
        }

        /// <summary>
        /// Node key 0 is the master. The five checks are not short-circuited, so every mismatched
        /// value is handled in one pass, even after an earlier check has failed.
        /// </summary>
        private void SynchronizeConfigWithMcuMaster()
        {
            if (this.DcSystemMeasures.Count == 0)
                return;

            NodeExtensionAdio10Mcu nexpcsmester = this.DcSystemMeasures[(uint)0] as NodeExtensionAdio10Mcu;

            // A master of another node type, or one without DpcFeatures, skips the synchronization
            // and leaves both flags unchanged.
            if (nexpcsmester == null || nexpcsmester.DpcFeatures == null)
                return;

            bool allIsSaved = true;

            if (!CanOpenNode.CheckAndUpdateIfNecessary(this.DcSysConfiguration.Vbus.Float25.Value, nexpcsmester.DpcFeatures.CoConfVbusFloat25))
                allIsSaved = false;

            // The slope is checked through an instance method on its object, while the other four
            // values go through the static CanOpenNode helper.
            if (!nexpcsmester.DpcFeatures.CoConfTempCompensationSlope.CheckAndUpdateIfNecessary(this.DcSysConfiguration.TempCompensation.Slope.Value))
                allIsSaved = false;

            if (!CanOpenNode.CheckAndUpdateIfNecessary(this.DcSysConfiguration.TempCompensation.MaxPositiveTempCompensation.Value, nexpcsmester.DpcFeatures.CoConfTempCompensationMaxPositiveTempCompensation))
                allIsSaved = false;

            if (!CanOpenNode.CheckAndUpdateIfNecessary(this.DcSysConfiguration.TempCompensation.MaxNegativeTempCompensation.Value, nexpcsmester.DpcFeatures.CoConfTempCompensationMaxNegativeTempCompensation))
                allIsSaved = false;

            if (!CanOpenNode.CheckAndUpdateIfNecessary(this.DcSysConfiguration.BatteryCfg.ChLim1.Value, nexpcsmester.DpcFeatures.CoConfBatIChargeLim))
                allIsSaved = false;

            this._allConfigIsSavedInMcu = allIsSaved;

            // The save command is written after the five checks, so it follows any value updates
            // issued in the same pass; the flag is then cleared so that 1 is written only once per
            // request.
            if (this._needSaveConfigInUccAdio)
            {
                nexpcsmester.DpcFeatures.CoSaveConfig.Write(1);
                this._needSaveConfigInUccAdio = false;
            }
        }

        /// <summary>
        /// Recomputes the rectifier sums, counters, load, averages, battery currents, bus voltage,
        /// battery current and temperature, and the mains-failure timers from the latest readings.
        /// </summary>
        private void UpdateAndCalculateDcSystemVariables()
        {
            // For rectifier
            uint numPresent = 0;
            uint numActive = 0;
            uint numAcFail = 0;
            uint numDcFail = 0;
            uint numRemoteOff = 0;
            uint numOvt = 0;
            uint numComFail = 0;
            uint numMinorAlarm = 0;
            uint numFanFail = 0;
            uint numInAlim = 0;
            uint numInPlim = 0;

            float outputCurrentRect = 0.0f;
            float outputCurrentRectPhase0 = 0.0f;
            float outputCurrentRectPhase1 = 0.0f;
            float outputCurrentRectPhase2 = 0.0f;
            float outputCurrentRectPhase3 = 0.0f;
            float outputCurrentMaxNominal = 0.0f;
            float outputPowerMaxNominal = 0.0f;
            float outputCurrentMaxNominalOnlyActive = 0.0f;
            float outputCurrentMax = 0.0f;
            float outputPowerMax = 0.0f;
            float averageOutVoltage = 0.0f;
            uint numOutVoltage = 0;

            uint numInVoltage = 0;
            float averageInVoltage = 0.0f;

            float outputCurrentMaxTmp = 0.0f;
            float outputNominalCurrentMinTmp = float.MaxValue;

            // Calcul output power & current
            foreach (Rectifier rect in this.DicoOfRectifiers.Values)
            {
                // Only present rectifiers are counted. A present rectifier whose proxy is not a
                // ProxyRectifierDpc counts as present but not active and adds nothing to the sums.
                if (rect.Present)
                {
                    numPresent++;

                    ProxyRectifierDpc proxyRectDpc = rect.Proxy as ProxyRectifierDpc;

                    if (proxyRectDpc != null)
                    {
                        numActive++;
                        outputCurrentMax += proxyRectDpc.OutputCurrentMax;
                        outputPowerMax += proxyRectDpc.OutputPowerMax;
                        outputCurrentRect += proxyRectDpc.OutputCurrent;
                        outputCurrentMaxNominal += proxyRectDpc.OutputCurrentMaxNominal;
                        outputPowerMaxNominal += proxyRectDpc.OutputPowerMaxNominal;

                        if (proxyRectDpc.InAlarm)
                        {
                            numDcFail++;
                        }

                        // A true StatusOnOff is counted as remote off.
                        if (proxyRectDpc.MyDpcRectifier.StatusOnOff)
                        {
                            numRemoteOff++;
                        }

                        // A rectifier limiting power for temperature is counted as
                        // over-temperature.
                        if (proxyRectDpc.MyDpcRectifier.StatusTempLimitPower)
                        {
                            numOvt++;
                        }

                        if (proxyRectDpc.MyDpcRectifier.StatusModulePowerLimit)
                        {
                            numInPlim++;
                        }

                        if (proxyRectDpc.MyDpcRectifier.AlarmFanFailure)
                        {
                            numFanFail++;
                        }

                        // Both averages are taken over active rectifiers only, so the divisors
                        // equal numActive.
                        averageOutVoltage += proxyRectDpc.OutputVoltage;
                        numOutVoltage++;

                        averageInVoltage += proxyRectDpc.ACInputVoltage;
                        numInVoltage++;
                    }
                }
            }

            this.MyDcOutput.PowerMax.Value = outputPowerMax;
            this.MyDcOutput.PowerMaxNominal.Value = outputPowerMaxNominal;
            this.MyDcOutput.CurrentMax.Value = outputCurrentMax;
            this.MyDcOutput.CurrentMaxNominal.Value = outputCurrentMaxNominal;
            this.MyDcOutput.CurrentMaxNominalOnlyActive.Value = outputCurrentMaxNominalOnlyActive;

            // A negative total rectifier current is stored as 0.
            if (outputCurrentRect < 0.0f)
                this.MyDcOutput.Current.Value = 0.0f;
            else
                this.MyDcOutput.Current.Value = outputCurrentRect;

            this.MyDcOutput.CurrentPhase0.Value = outputCurrentRectPhase0;
            this.MyDcOutput.CurrentPhase1.Value = outputCurrentRectPhase1;
            this.MyDcOutput.CurrentPhase2.Value = outputCurrentRectPhase2;
            this.MyDcOutput.CurrentPhase3.Value = outputCurrentRectPhase3;

            // These products use the bus voltage and battery current left by the previous call,
            // because both are updated further down. For example, 53.5 V times 20 A gives 1070 W.
            this.MyDcOutput.Power.Value = this.MyDcOutput.Voltage.Value * this.MyDcOutput.Current.Value;
            this.MyDcOutput.PowerPhase0.Value = this.MyDcOutput.Voltage.Value * this.MyDcOutput.CurrentPhase0.Value;
            this.MyDcOutput.PowerPhase1.Value = this.MyDcOutput.Voltage.Value * this.MyDcOutput.CurrentPhase1.Value;
            this.MyDcOutput.PowerPhase2.Value = this.MyDcOutput.Voltage.Value * this.MyDcOutput.CurrentPhase2.Value;
            this.MyDcOutput.PowerPhase3.Value = this.MyDcOutput.Voltage.Value * this.MyDcOutput.CurrentPhase3.Value;
            this.MyBattery.Power.Value = this.MyDcOutput.Voltage.Value * this.MyBattery.Current.Value;

            // For ADIO 1.0
            float loadCurrent = this.MyDcOutput.Current.Value - this.MyBattery.Current.Value;

            if (loadCurrent < 0.0f)
                loadCurrent = 0.0f;

            this.MyDcOutput.CurrentLoad.Value = loadCurrent;
            this.MyDcOutput.PowerLoad.Value = this.MyDcOutput.Voltage.Value * this.MyDcOutput.CurrentLoad.Value;

            // The guard avoids dividing by a near-zero maximum; in that case both loads read 100.
            // Otherwise, 1070 W out of 2000 W gives 53.5.
            if (Math.Abs(this.MyDcOutput.PowerMax.Value) > 0.1f)
            {
                this.DcSystemLoad.Value = 100.0f * this.MyDcOutput.Power.Value / this.MyDcOutput.PowerMax.Value;
                this.DcSystemLoadNominal.Value = 100.0f * this.MyDcOutput.Power.Value / this.MyDcOutput.PowerMaxNominal.Value;
            }
            else
            {
                this.DcSystemLoad.Value = 100.0f;
                this.DcSystemLoadNominal.Value = 100.0f;
            }

            // The old counts are saved before they are overwritten, so the previous and current
            // values can be compared after this call.
            this.NumberRectPresentPrevious.Value = this.NumberRectPresent.Value;
            this.NumberRectActivePrevious.Value = this.NumberRectActive.Value;

            this.NumberRectPresent.Value = numPresent;
            this.NumberRectActive.Value = numActive;
            this.NumberRectAcFail.Value = numAcFail;
            this.NumberRectDcFail.Value = numDcFail;
            this.NumberRectRemoteOff.Value = numRemoteOff;
            this.NumberRectOvt.Value = numOvt;
            this.NumberRectComFail.Value = numComFail;
            this.NumberRectMinorAlarm.Value = numMinorAlarm;
            this.NumberRectFanFail.Value = numFanFail;
            this.NumberRectInCurrentLimitation.Value = numInAlim;
            this.NumberRectInPowerLimitation.Value = numInPlim;

            this.RectNominalCurrentMin.Value = outputNominalCurrentMinTmp;
            this.RectNominalCurrentMax.Value = outputCurrentMaxTmp;

            // average output voltage
            if (numOutVoltage > 0)
                this.AverageOutputVoltage.Value = averageOutVoltage / numOutVoltage;

            if (numInVoltage > 0)
                this.AverageAcMainsVoltage.Value = averageInVoltage / numInVoltage;

            uint numberBatteryModuleEntryId;
            uint numberMpcEntryBatIndex;

            foreach (uint batteryNumber in this.MyDcSystem.DicoOfBattery.Keys)
            {
                numberBatteryModuleEntryId = batteryNumber;

                // Two battery modules share one measure node: the index is (id - 1) / 2. Ids 1
                // and 2 give 0, ids 3 and 4 give 1. Even ids read Currents[1] and odd ids read
                // Currents[0]. So id 2 is node 0 current 1, and id 3 is node 1 current 0. A
                // battery whose node is missing keeps its old current.
                numberMpcEntryBatIndex = (numberBatteryModuleEntryId - 1) / 2;

                if (this.DcSystemMeasures.ContainsKey(numberMpcEntryBatIndex))
                {
                    this.MyDcSystem.DicoOfBattery[numberBatteryModuleEntryId].ProxyBat.EntCurrent.Update((numberBatteryModuleEntryId % 2) == 0 ? this.DcSystemMeasures[numberMpcEntryBatIndex].Currents[1].Value : this.DcSystemMeasures[numberMpcEntryBatIndex].Currents[0].Value);
                }
            }

            // For bus voltage
            if (string.IsNullOrEmpty(this.EvalBusVoltage.Expression) && DcSystemMeasures.Count > 0)
            {
                this.MyDcOutput.Voltage.Value = this.DcSystemMeasures[(uint)0].Voltages[0].Value;

                if (this.DcSystemMeasures[(uint)0].Voltages[0].TimeMsSinceLastUpdate < 2000)
                    this.BusVoltageIsValid = true;
                else
                    this.BusVoltageIsValid = false;
            }
            else
            {
                try
                {
                    float floatValue = this.EvalBusVoltage.GetFloatFromEval();

                    if (!float.IsNaN(floatValue))
                    {
                        this.MyDcOutput.Voltage.Value = floatValue;
                        this.BusVoltageIsValid = true;
                    }
                    else
                    {
                        this.MyDcOutput.Voltage.Value = 0.0f;
                        this.BusVoltageIsValid = false;
                    }
                }
                catch
                {
                    this.MyDcOutput.Voltage.Value = 0.0f;
                    this.BusVoltageIsValid = false;
                }
            }

            // For battery current
            if (DcSystemMeasures.ContainsKey((uint)0))
            {
                this.MyBattery.Current.Value = this.DcSystemMeasures[(uint)0].Currents[0].Value;
                this.BatteryCurrentIsValid = true;
            }
            else
            {
                this.MyBattery.Current.Value = 0.0f;
                this.BatteryCurrentIsValid = false;
            }

            // For battery temperature
            if (string.IsNullOrEmpty(this.EvalBatTemperature.Expression) && DcSystemMeasures.Count > 0)
            {
                this.MyBattery.Temperature.Value = this.DcSystemMeasures[(uint)0].Temperatures[1].Value;
                this.BatteryTemperatureIsValid = true;
            }
            else
            {
                try
                {
                    float floatValue = this.EvalBatTemperature.GetFloatFromEval();

                    if (!float.IsNaN(floatValue))
                    {
                        this.MyBattery.Temperature.Value = floatValue;
                        this.BatteryTemperatureIsValid = true;
                    }
                    else
                    {
                        this.MyBattery.Temperature.Value = 0.0f;
                        this.BatteryTemperatureIsValid = false;
                    }
                }
                catch
                {
                    this.MyBattery.Temperature.Value = 0.0f;
                    this.BatteryTemperatureIsValid = false;
                }
            }

            //DcStateMachine
            this.MinutesSinceLastAcFailBegin = (TimeMgr.CachedTickCount - TickstampLastMainsFailStart) / 60000.0f;
            this.MinutesSinceLastAcFailEnd = (TimeMgr.CachedTickCount - TickstampLastMainsFailEnd) / 60000.0f;
        }

        // standard pbs

        private bool PbEaAlarmDcBusSenseFailure()
        {
            // The alarm is raised when the bus reading is invalid or outside 10 to 59.5 V, so 9 V
            // and 60 V both raise it.
            return this.BusVoltageIsValid == false
                || this.MyDcOutput.Voltage.Value < 10f
                || this.MyDcOutput.Voltage.Value > 59.5f;
        }

        private bool PbEaAlarmMainsFailure()
        {
            // Zero active rectifiers means no present rectifier with a DPC proxy was seen during
            // the last aggregation.
            return this.NumberRectActive.Value == 0;
        }

        private bool PbEaAlarmMissingRectifiers()
        {
            // Raised when fewer rectifiers are present than the configured minimum, or when the
            // comm-fail count is not zero.
            return this.NumberRectPresent.Value < this.ConfMinimalNumberOfRectifiers
                || this.NumberRectComFail.Value != 0;
        }

        private bool PbEaAlarmBatteryTestFailed()
        {
            // Any state other than the four listed ones, including other failure states, raises
            // the alarm; a failure the user canceled does not.
            return this.MyBatteryTestState.Value != BatteryTestState.Success
                && this.MyBatteryTestState.Value != BatteryTestState.Unknown
                && this.MyBatteryTestState.Value != BatteryTestState.OnGoing
                && this.MyBatteryTestState.Value != BatteryTestState.FailedCanceledUser;
        }

        private bool PbEaAlarmBatteryOnDischarge()
        {
            // The threshold is the negated discharge current, and while the alarm is on it is
            // raised by the hysteresis. With 2 A and 1 A of hysteresis, the alarm turns on below
            // -2 A and clears only once the current reaches -1 A.
            float currentIsDischarging = -this.DcSysConfiguration.BatteryCfg.IsDischargingCurrent.Value;

            if (Ea14BatteryOnDischarge.IsOn)
                currentIsDischarging += this.DcSysConfiguration.BatteryCfg.IsDischargingCurrentHyst.Value;

            return this.MyBattery.Current.Value < currentIsDischarging;
        }
    }
}
