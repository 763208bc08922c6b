namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// What a DC system's output feeds: the load and a battery, or the load only.
    /// </summary>
    public enum EDcSysTopology
    {
        LoadAndBattery,
        Load
    }
}
