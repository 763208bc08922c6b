namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// State of the battery's low voltage disconnect.
    /// </summary>
    public enum ELvdState
    {
        Unknown,
        NotPresent,
        Open,
        Closed
    }
}
