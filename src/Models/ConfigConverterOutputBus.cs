namespace ZalmeMex.Models
{
    /// <summary>
    /// Output bus settings of a DC/DC converter system (setpoint, voltage and load current alarm
    /// thresholds with hysteresis, failed converter counts), with the standard, minimum and maximum
    /// sets DCConverterSystemModel takes. Members are those ProxyDcSystemConverterCordex reads.
    /// The voltage figures are the 24 V bus ones of ConfigVBus.Std24V/Std24VMin/Std24VMax (float
    /// voltage as setpoint). No file gives a load current or failed converter count figure: those
    /// thresholds start at their maximum, so their alarms stay off until a threshold is configured.
    /// </summary>
    public class ConfigConverterOutputBus
    {
        public float OutputVoltageSetpoint;
        public float OutputVoltageHighThreshold;
        public float OutputVoltageHighHysteresis;
        public float OutputVoltageLowThreshold;
        public float OutputVoltageLowHysteresis;
        public float LoadCurrentHighThreshold;
        public float LoadCurrentHighHysteresis;
        public uint MajorFailCountThreshold;
        public uint MinorFailCountThreshold;

        public ConfigConverterOutputBus(float outputVoltageSetpoint, float outputVoltageHighThreshold, float outputVoltageHighHysteresis, float outputVoltageLowThreshold, float outputVoltageLowHysteresis,
            float loadCurrentHighThreshold, float loadCurrentHighHysteresis, uint majorFailCountThreshold, uint minorFailCountThreshold)
        {
            OutputVoltageSetpoint = outputVoltageSetpoint;
            OutputVoltageHighThreshold = outputVoltageHighThreshold;
            OutputVoltageHighHysteresis = outputVoltageHighHysteresis;
            OutputVoltageLowThreshold = outputVoltageLowThreshold;
            OutputVoltageLowHysteresis = outputVoltageLowHysteresis;
            LoadCurrentHighThreshold = loadCurrentHighThreshold;
            LoadCurrentHighHysteresis = loadCurrentHighHysteresis;
            MajorFailCountThreshold = majorFailCountThreshold;
            MinorFailCountThreshold = minorFailCountThreshold;
        }

        public static ConfigConverterOutputBus Standard24VOutput
        {
            get { return new ConfigConverterOutputBus(27F, 28.25F, 0.25F, 24F, 0.25F, float.MaxValue, 0F, uint.MaxValue, uint.MaxValue); }
        }

        public static ConfigConverterOutputBus Standard24VOutputMin
        {
            get { return new ConfigConverterOutputBus(20F, 20F, 0F, 20F, 0F, 0F, 0F, 0u, 0u); }
        }

        public static ConfigConverterOutputBus Standard24VOutputMax
        {
            get { return new ConfigConverterOutputBus(30F, 30F, 2F, 30F, 2F, float.MaxValue, float.MaxValue, uint.MaxValue, uint.MaxValue); }
        }
    }
}
