namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// A DC system seen as a generic system.
    /// </summary>
    public interface IDcSystem : ISystem
    {
    }
}
