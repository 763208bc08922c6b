using ZalmeMex.Entry;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// A battery that reports its own measurements (a BMS read over Modbus). A member that
    /// returns null is a quantity this battery does not provide, and
    /// ProxyBatteryStringNg.CreateStandardSmartBatElements31To70 then makes no element for it.
    /// </summary>
    public interface ISmartBattery
    {
        IEntryFloatR EntSmartBusVoltage { get; }

        IEntryFloatR EntSmartBatVoltage { get; }

        IEntryFloatR EntSmartCurrent { get; }

        IEntryFloatR EntSmartTemperatureCell { get; }

        IEntryFloatR EntSmartTemperatureInternal { get; }

        IEntryFloatR EntSmartSoh { get; }

        IEntryFloatR EntSmartSoc { get; }

        IEntryFloatR EntSmartRemainingCapacityAh { get; }

        IEntryFloatR EntSmartNominalCapacityAh { get; }

        IEntryFloatR EntSmartMaxChargeCurrent { get; }

        IEntryFloatR EntSmartMaxDisChargeCurrent { get; }

        IEntryFloatR EntSmartRequestedChargeVoltage { get; }

        /// <summary>
        /// The alarms raised by the BMS itself; null when the battery reports none.
        /// </summary>
        ISmartBatteryBmsAlarms BmsAlarms { get; }
    }

    /// <summary>
    /// The BMS alarm flags of a smart battery. A null member is an alarm this BMS does not report.
    /// </summary>
    public interface ISmartBatteryBmsAlarms
    {
        IEntryBoolR EntGlobalCommunicationFailure { get; }

        IEntryBoolR EntGlobalTrippedBreaker { get; }

        IEntryBoolR EntGlobalShortCircuit { get; }

        IEntryBoolR EntGlobalChargeBlocked { get; }

        IEntryBoolR EntGlobalDischargeBlocked { get; }

        IEntryBoolR EntGlobalAntiTheftDeviceTriggered { get; }

        IEntryBoolR EntChargeStopped { get; }

        IEntryBoolR EntContactorOpen { get; }

        IEntryBoolR EntOverCurrentCharge { get; }

        IEntryBoolR EntOverCurrentDischarge { get; }

        IEntryBoolR EntTemperatureTooHigh { get; }

        IEntryBoolR EntTemperatureTooLow { get; }

        IEntryBoolR EntVoltageTooHigh { get; }

        IEntryBoolR EntVoltageTooLow { get; }
    }
}
