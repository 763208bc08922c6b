namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// Operating mode of a DC system. The values follow SomeEnum.DCMode (the MCU's CodcMode is read
    /// as either), 4 being a slave MCU, which has no mode of its own here.
    /// </summary>
    public enum EDcOperatingMode
    {
        Float = 0,
        Boost = 1,
        Test = 2,
        MainsFailure = 3,
        Safe = 5
    }
}
