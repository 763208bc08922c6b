namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The entries of a module (EntRectifier); no members: nothing reads a module's entries through it yet.
    /// </summary>
    public interface IModuleEntries
    {
    }
}
