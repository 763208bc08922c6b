namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of a group of DC inputs.
    /// </summary>
    public interface IDcInputGroup
    {
    }
}
