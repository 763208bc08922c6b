/*
 * Loads one embedded zip archive into a dictionary of entry names to CachedRessource and keeps the
 * archive open to extract entries on demand. Entries listed in
 * EmbeddedRessourcesCached.PreCachedByDefault get their gzip bytes computed at load. Every other
 * byte array is filled the first time GetRessource asks for it and reused afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Ionic.Zip;
using Ionic.Zlib;

namespace ZalmeMex.Features.Files
{
    public class EmbeddedZippedRessourceAssemblyHelper : Dictionary<string, CachedRessource>
    {
        public readonly Assembly Assembly;
        public readonly string AssemblyPath;
        public readonly string InternalName;
        /// <summary>
        /// Left open after discovery; GetRessource extracts from it later and uses it as the lock
        /// object.
        /// </summary>
        ZipFile _zipFile;

        public EmbeddedZippedRessourceAssemblyHelper(Assembly assembly, string assemblyPath, string internalName)
        {
            Assembly = assembly;
            AssemblyPath = assemblyPath;
            InternalName = internalName;
            DiscoverAllRessources();
        }

        void DiscoverAllRessources()
        {
            _zipFile = ZipFile.Read(Assembly.GetManifestResourceStream(AssemblyPath));
            foreach (var zipEntry in _zipFile.Entries)
            {
                var name = zipEntry.FileName;
                // If the archive holds a name twice, only the first entry is kept.
                if (!ContainsKey(name))
                {
                    // The archive's UncompressedSize is cast to int for Length.
                    var cachedRessource = new CachedRessource((int)zipEntry.UncompressedSize);
                    Add(name, cachedRessource);
                    if (EmbeddedRessourcesCached.PreCachedByDefault.Contains(name))
                    {
                        using (var ms = new MemoryStream())
                        {
                            zipEntry.Extract(ms);
                            var bytesGz = GZipStream.CompressBuffer(ms.ToArray());
                            // Only the gzip form is cached at load; Bytes stays null until the
                            // first non-gzip request.
                            cachedRessource.BytesGz = bytesGz;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get bytes of a ressource, with eventual gz compression
        /// </summary>
        public byte[] GetRessource(string name, bool gzip)
        {
            if (!ContainsKey(name))
            {
                return null;
            }

            // Cached arrays are returned as they are, so every caller gets the same array.
            if (!gzip && this[name].Bytes != null)
            {
                return this[name].Bytes;
            }

            if (gzip && this[name].BytesGz != null)
            {
                return this[name].BytesGz;
            }

            // Extraction and cache filling run under a lock on the archive, one entry at a time.
            lock (_zipFile)
            {
                if (_zipFile.ContainsEntry(name))
                {
                    using (var ms = new MemoryStream())
                    {
                        var entry = _zipFile[name];
                        if (gzip)
                        {
                            entry.Extract(ms);
                            // The gzip form is compressed from freshly extracted bytes and cached;
                            // the raw bytes extracted here are not stored.
                            var bytesGznew = GZipStream.CompressBuffer(ms.ToArray());
                            this[name].BytesGz = bytesGznew;
                            return bytesGznew;
                        }
                        entry.Extract(ms);
                        var bytesNew = ms.ToArray();
                        this[name].Bytes = bytesNew;
                        return bytesNew;
                    }
                }
                return null;
            }
        }
    }

}
