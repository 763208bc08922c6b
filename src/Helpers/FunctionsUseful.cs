/*
 * Creates a directory and every missing ancestor, recursing up to the root first so parents exist
 * before children.
 */
using System.IO;


namespace ZalmeMex.Helpers
{
    internal static class FunctionsUseful
    {


        public static void EnsureDirectory(DirectoryInfo oDirInfo)
        {
            if (oDirInfo.Parent != null)
                EnsureDirectory(oDirInfo.Parent);
            if (!oDirInfo.Exists)
                oDirInfo.Create();
        }


    }
}
