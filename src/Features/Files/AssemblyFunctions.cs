/*
 * Reads the entry assembly's version once, in the static constructor, and keeps it as a string.
 */
using System.Reflection;

namespace ZalmeMex.Features.Files
{
    public static class AssemblyFunctions
    {
        public static string AssemblyVersion;

        static AssemblyFunctions()
        {
            AssemblyVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
        }
    }
}
