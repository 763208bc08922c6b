namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The base of the entry holders of a module (EntRectifier); no members: nothing reads a module through it
    /// yet.
    /// </summary>
    public abstract class EntModulesEntries
    {
    }
}
