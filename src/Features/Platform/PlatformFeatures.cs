namespace ZalmeMex.Features.Platform
{
    /// <summary>
    /// What the hardware of the platform offers; each platform fills it when it is built.
    /// </summary>
    public class PlatformFeatures
    {
        public bool ApWifi { get; set; }
        public bool Buzzer { get; set; }
        public bool Ethernet0 { get; set; }
        public bool Ethernet1 { get; set; }
        public bool TouchScreen { get; set; }
        public bool RedudantPowerSupply { get; set; }
        public bool Leds { get; set; }
        public bool GreenLed { get; set; }
    }

    /// <summary>
    /// The state wanted on the status LEDs (IOsPlatform.SetLedsMajorMinorStatus).
    /// </summary>
    public class LedsConfig
    {
        public bool StatusGreenOn { get; set; }
        public bool MajorRedOn { get; set; }
        public bool MinorYellowOn { get; set; }
    }
}
