using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The DC output of a system that feeds a battery and a load: the output, battery and load
    /// measures and states. It holds no value of its own: each entry is given by the system (null
    /// where the system has none).
    /// </summary>
    public class DcOutputGroupWithBattAndLoad : IDcOutputGroup
    {
        public IEntryEnum<EPortState> DcOutputPortState { get; set; }

        public IEntryFloat DcOutputVoltage { get; set; }

        public IEntryFloat DcOutputCurrent { get; set; }

        public IEntryFloat DcOutputPowerW { get; set; }

        public IEntryFloat DcOutputInstalledPowerW { get; set; }

        public IEntryFloat DcOutputAvailablePowerW { get; set; }

        public IEntryFloat BatteryInputCurrent { get; set; }

        public IEntryFloat BatteryInputPower { get; set; }

        public IEntryFloat BatteryVoltage { get; set; }

        public IEntryFloat BatteryTemperature { get; set; }

        public IEntryFloat BatterySoc { get; set; }

        public IEntryFloat BatteryAutonomyMin { get; set; }

        public IEntryFloat BatteryRemainingCapacityAh { get; set; }

        public IEntryEnum<ELvdState> BatteryLvdState { get; set; }

        public IEntryEnum<EBatteryState> BatteryState { get; set; }

        public IEntryFloat LoadCurrent { get; set; }

        public IEntryFloat LoadPower { get; set; }

        public IEntryFloat LoadVoltage { get; set; }

        public IEntryEnum<EDcOperatingMode> OperatingMode { get; set; }

        public IEntryEnum<EDcSysTopology> Topology { get; set; }
    }
}
