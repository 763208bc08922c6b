namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
    {
        /// <summary>
        /// Element ids of the DC system data table. The ids are the ones the CAR, DPC and rectifier
        /// DC system proxies give the same data, so a DC system keeps its element ids whichever
        /// controller feeds it. EqualizeLiveStatus and EqualizeRemainingTime have no counterpart
        /// there and take the next free ids of the battery group.
        /// </summary>
        public enum Pid : uint
        {
            DCMode = 1,
            PreviousDCMode = 2,
            BusVoltage = 11,
            RatioDeliveredOnAvailablePower = 12,
            MinutesSinceLastACFailureBegin = 13,
            MinutesSinceLastACFailureEnd = 14,
            RectifiersOutputPower = 21,
            RectifiersOutputCurrent = 22,
            RectifiersOutputPowerMaxNominal = 23,
            RectifiersOutputCurrentMaxNominal = 24,
            RectifiersOutputPowerMaxLive = 25,
            RectifiersOutputCurrentMaxLive = 26,
            AverageOutputVoltage = 27,
            NumberOfPresentRectifier = 32,
            NumberOfActiveRectifier = 34,
            NumberOfACFailRectifier = 35,
            NumberOfDCFailRectifier = 36,
            NumberOfRemoteOffRectifier = 37,
            NumberOfOverTemperatureRectifier = 38,
            NumberOfCommFailRectifier = 39,
            MainsPhase1Voltage = 41,
            MainsPhase2Voltage = 42,
            MainsPhase3Voltage = 43,
            AverageInputVoltage = 44,
            LoadPower = 51,
            LoadCurrent = 52,
            BatteryInputCurrent = 61,
            BatteryInputPower = 62,
            BatteryTemperature = 71,
            BatteryTestState = 72,
            BatteryTestDischargedCapacityRatio = 73,
            BatteryTestDischargedCapacity = 74,
            BatteryTestFinalVoltage = 75,
            PreviousBatteryTestState = 81,
            DaysSinceLastTestBattery = 82,
            NextScheduledBatteryTest = 84,
            BatteryChargeCapacity = 91,
            CalculatedAutonomy = 92,
            BatteryCurrentIntegrationAh = 94,
            EqualizeLiveStatus = 95,
            EqualizeRemainingTime = 96,
            EfficiencyOptimizedNumberOfRectifier = 121,
        }

        /// <summary>
        /// Element ids of the DC system configuration table, the same ids the CAR DC system proxy
        /// gives the same settings (its Boost settings are the Cordex Equalize ones). Settings only
        /// the Cordex has (periodic and current-terminated equalize, start delays, safe voltage,
        /// temperature compensation in equalize) take free ids next to their group.
        /// </summary>
        public enum DcSystTableColumns : uint
        {
            DCBusFloatVoltageat25DegC = 1,
            DCBusVoltageExtraLow = 2,
            DCBusVoltageExtraLowHysteresis = 3,
            DCBusVoltageLow = 4,
            DCBusVoltageLowHysteresis = 5,
            DCBusVoltageHigh = 6,
            DCBusVoltageHighHysteresis = 7,
            DCBusVoltageExtraHigh = 8,
            DCBusVoltageExtraHighHysteresis = 9,
            SystemStartDelay = 16,
            ModuleStartDelay = 17,
            SafeVoltage = 18,
            EnableTemperatureCompensationInEqualizeMode = 20,
            TemperatureCompensationSlope = 21,
            MaximumPositiveTemperatureCompensation = 22,
            MaximumNegativeTemperatureCompensation = 23,
            EnableTemperatureCompensationInFloatMode = 24,
            MinimalNumberOfPresentRectifiers = 25,
            ForcedRemoteOffRectifiers = 27,
            BatteryChargeCurrentLimit = 31,
            BatteryStringCapacity = 32,
            BatteryTemperatureLow = 33,
            BatteryTemperatureHigh = 34,
            BatteryTemperatureHysteresis = 35,
            MinimalCurrentForDischargingAlarm = 36,
            CurrentHysteresisForDischargingAlarm = 37,
            PeukertNumber = 38,
            NumberOfBatteryString = 40,
            EqualizeAutomatic = 51,
            EqualizeActivationLowVoltage = 52,
            EqualizeTerminationVoltage = 53,
            EqualizeTerminationCurrentThreshold = 54,
            EqualizeTerminationTime = 55,
            EnablePeriodicEqualize = 56,
            PeriodicEqualizeInterval = 57,
            EqualizeActivationVoltage = 58,
            EqualizeCurrentTerminated = 59,
            EqualizeCurrentTerminatedDuration = 60,
            BatteryTestEndVoltage = 70,
            BatteryTestDischargeRatio = 71,
            BatteryTestInterval = 72,
            BatteryTestRegulatedDischargeCurrentSetpoint = 73,
            BatteryTestMinimalDischargeCurrent = 74,
            BatteryTestTimeOut = 75,
            BatteryTestRequiredMinutesWithoutMainsFailure = 76,
            BatteryTestScheduler = 77,
            ExtraRedundantRectifiers = 81,
            MaximumPowerUsage = 82,
            PowerSaveBooleanCondition = 83,
            ACVoltageLow = 141,
            ACVoltageHigh = 142,
            ACVoltageHysteresis = 143,
            BusVoltageVariablePointer = 151,
            BatteryTemperatureVariablePointer = 152,
        }
    }
}
