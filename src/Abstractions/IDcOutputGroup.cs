namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of a group of DC outputs (the converters' common output).
    /// </summary>
    public interface IDcOutputGroup
    {
    }
}
