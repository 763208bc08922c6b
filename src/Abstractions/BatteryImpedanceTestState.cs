namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// State of the battery impedance test, as the MCU reports it.
    /// </summary>
    public enum BatteryImpedanceTestState
    {
        NeverTested,
        OnGoing,
        Success,
        NotReady,
        NotReadyTemp,
        FailedVbusTooLow,
        FailedLoadTooLow,
        FailedACFailure
    }
}
