namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The numbers of converters of a system in each state.
    /// </summary>
    public interface IConvertersState
    {
    }
}
