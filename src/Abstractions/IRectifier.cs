namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// A rectifier module (EntRectifier); no members: nothing reads a rectifier through it yet.
    /// </summary>
    public interface IRectifier
    {
    }
}
