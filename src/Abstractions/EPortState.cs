namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// State of a power port (an AC input, an AC or DC output).
    /// </summary>
    public enum EPortState
    {
        Ok,
        Warning,
        SourceMissing
    }
}
