namespace ZalmeMex.Devices.CanOpen.Landatra
{
    /// <summary>
    /// State of the power unit feeding a remote DC trunk, as ProxyRemoteDcSystemAlmedexV2 tracks it:
    /// Startup, Operating and Service feed the trunk; Disconnected and Unknown do not, and a move from
    /// one of them to a feeding state starts the trunk again.
    /// </summary>
    public enum EStateDpu
    {
        Unknown,
        Disconnected,
        Startup,
        Operating,
        Service
    }
}
