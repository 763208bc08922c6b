namespace ZalmeMex.Devices.Ethernet.Outback.DataTypes
{
    /// <summary>
    /// Access of a SunSpec register (the SunSpec model's access attribute); Ro: read only.
    /// </summary>
    public enum SsPerm
    {
        Ro
    }
}
