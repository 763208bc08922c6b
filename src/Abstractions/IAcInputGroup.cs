namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of a group of AC inputs.
    /// </summary>
    public interface IAcInputGroup
    {
    }
}
