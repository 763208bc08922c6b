/*
 * Loads embedded web content into memory once, in the static constructor, and serves it by a
 * path-like name afterwards. Manifest resources whose names contain the Compas marker are renamed
 * to slash-separated paths and stored as byte arrays. Files from an embedded zip are then
 * extracted into the same dictionary. The lookup members only read that dictionary, so they add
 * nothing after type initialization.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.IO;
using ZalmeMex.Monitoring;
using ZalmeMex.Helpers;

namespace ZalmeMex.WebSrv.Content
{
    internal static class EmbeddedRessourcesCached
    {
        /// <summary>
        /// Key : name of the ressource bundle, value : the ressource bundle as a byte array
        /// </summary>
        static private readonly Dictionary<string, Byte[]> TheCachedRessources;

        static public List<string> IconFiles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<string> result = new List<string>();
                foreach (string name in TheCachedRessources.Keys)
                {
                    // Keeps names containing "Compas/icon" with non-empty data and cuts the first
                    // seven characters, the length of "Compas/". For example,
                    // "Compas/icons/a_b.png" becomes "icons/a_b.png".
                    if ((name.IndexOf("Compas/icon", StringComparison.Ordinal) != -1) && (TheCachedRessources[name].Length > 0))
                    {
                        result.Add(name.Substring("Compas/".Length));
                    }
                }
                return result;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String GetInfoAboutRessources()
        {
            Int32 tot = 0;
            foreach (Byte[] res in TheCachedRessources.Values)
                tot += res.Length;
            // The size is the total byte count divided by 1024, with three decimals. Three
            // resources totalling 1536 bytes give "3 Ressources Extracted - 1.500ko".
            return TheCachedRessources.Count + " Ressources Extracted - " + (tot/1024F).ToString("F3") + "ko";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Byte[] GetRessource(String name)
        {
            // Returns null rather than throwing when the name is absent. The returned array is the
            // cached one itself, so changing it changes later results.
            if (TheCachedRessources.ContainsKey(name))
                return TheCachedRessources[name];
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Byte[] GetRessourceFromWebFolder(String name)
        {
            // The name is appended directly to DefaultWebFolder, so any separator must be part of
            // one of the two strings.
            return GetRessource(CompasStaticVars.DefaultWebFolder + name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RessourceExist(String name)
        {
            return TheCachedRessources.ContainsKey(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddCachedResources(string[] resPaths, Assembly assembly)
        {
            Int32 where = -1;
            for (int i = 0; i < resPaths.Length; ++i)
            {
                if (resPaths[i].IndexOf("EmbeddedResources.Compas.", StringComparison.Ordinal) != -1)
                {
                    // Example: "ZalmeMex.EmbeddedResources.Compas.icons.a-b.png" becomes
                    // "Compas/icons/a_b.png". Inner dots become slashes, the last dot keeps the
                    // extension and hyphens become underscores.
                    String[] tab = resPaths[i].Split('.');
                    for (int j = 0; j < tab.Length; ++j)
                    {
                        // The segment right after "EmbeddedResources" becomes the first path part,
                        // and the final segment is kept as the extension.
                        if (tab[j] == "EmbeddedResources")
                        {
                            where = j + 1;
                        }
                    }
                    if (tab.Length > 0 && where >= 0)
                    {
                        string name = tab[where];
                        for (int j = where + 1; j < tab.Length - 1; ++j)
                            name = name + "/" + tab[j];
                        name = name + "." + tab[tab.Length - 1];
                        name = name.Replace('-', '_');
                        Stream stream = assembly.GetManifestResourceStream(resPaths[i]);
                        if (stream != null)
                        {
                            Byte[] data = new byte[stream.Length];
                            stream.Read(data, 0, data.Length);
                            try
                            {
                                // Dictionary.Add throws on a duplicate name; the catch drops the
                                // later resource and keeps the first.
                                TheCachedRessources.Add(name, data);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static EmbeddedRessourcesCached()
        {
            // The dictionary must exist before AddCachedResources and the zip extraction fill it.
            TheCachedRessources = new Dictionary<String, Byte[]>();
            Assembly assembly = Assembly.GetExecutingAssembly();
            string[] resPaths = assembly.GetManifestResourceNames();
            AddCachedResources(resPaths, assembly);

            // on rapatrie aussi les fichiers ressources du ZIP

            Compression.ExtractFilesToDico("ZalmeMex.EmbeddedResources.CompasZipped.zip", TheCachedRessources); 

        }

    }
}
