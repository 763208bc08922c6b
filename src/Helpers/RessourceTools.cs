using System;
using System.IO;
using ZalmeMex.Monitoring;
using System.Reflection;

namespace ZalmeMex.Helpers
{
    /// <summary>
    /// Outils for managing embedded ressources.
    /// </summary>
    public static class RessourceTools
    {
        /// <summary>
        /// Extracts an embedded resource to a given file.
        /// </summary>
        /// <param name="resourceName">Full name of the resource including its namespace.</param>
        /// <param name="filename">Extraction filename.</param>
        /// <param name="debug">The debug.</param>
        public static void ExtractResourceToFile(string resourceName, string filename, CompasDebug debug)
        {
            // Strips a "file:\" prefix so a URI-style path can be used as a local file name.
            if (filename.StartsWith("file:\\")) filename = filename.Substring("file:\\".Length);
            if (File.Exists(filename))
            {
                try
                {
                    // Deleting first makes sure the file is rewritten with the current resource
                    // contents; a locked file is only logged.
                    File.Delete(filename);
                }
                catch (Exception e)
                {
                    if (debug != null) debug.AddToListExceptions(e);
                }
            }
            // If deletion failed the old file is kept and no extraction is attempted.
            if (!File.Exists(filename))
            {
                using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    // The file is created even when the resource is missing, leaving it empty.
                    using (FileStream fs = new FileStream(filename, FileMode.Create))
                    {
                        // copy the embedded ressource to the file
                        if (s != null)
                        {
                            Byte[] bytes = new Byte[s.Length];
                            // A single Read is assumed to fill the whole buffer of s.Length bytes.
                            s.Read(bytes, 0, bytes.Length);
                            fs.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
            }
        }

    }
}
