namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// Global state of a DC system's battery.
    /// </summary>
    public enum EBatteryState
    {
        Unknown,
        Charge,
        Discharge,
        Disconnected
    }
}
