using Xunit;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Tests that set CompasStaticVars (the flash path, the mode, the board) run alone, after the others, so that no
    /// test reading them at the same time sees their values.
    /// </summary>
    [CollectionDefinition("CompasStaticVars", DisableParallelization = true)]
    public class CompasStaticVarsCollection
    {
    }
}
