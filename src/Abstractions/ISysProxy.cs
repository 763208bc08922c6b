namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// An equipment proxy that shows its system through the generic system abstractions.
    /// </summary>
    public interface ISysProxy
    {
    }
}
