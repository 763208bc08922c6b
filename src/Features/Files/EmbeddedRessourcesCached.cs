/*
 * Keeps a static registry of zipped web resource bundles embedded in the assembly, keyed by
 * internal name, and answers existence checks and byte requests against them. The static
 * constructor fills PreCachedByDefault before loading the core bundle, so the list is complete
 * when that bundle decides which entries to compress at load. The Swagger bundle is loaded only on
 * the first CheckSwaggerInit call. Lookups strip one leading '/' from the name and then defer to
 * the bundle's own dictionary and cache.
 */
using System.Collections.Generic;
using System.Reflection;
using Ionic.Zip;
using Ionic.Zlib;

namespace ZalmeMex.Features.Files
{
    /// <summary>
    /// This class allow to precache ressources from a assembly ressource, avoiding countless disk access
    /// </summary>
    public static class EmbeddedRessourcesCached
    {
        /// <summary>
        /// Manifest resource names of the embedded archives; only the second and third are loaded
        /// in this class.
        /// </summary>
        public const string BinariesZippedWinCE = "ZalmeMex.EmbeddedResources.BinariesZipped.zip";
        public const string CompasZipped = "ZalmeMex.EmbeddedResources.CompasZipped.zip";
        public const string SwaggerZipped = "ZalmeMex.EmbeddedResources.SwaggerZipped.zip";

        /// <summary>
        /// Internal names, used as keys in ZippedRessources and as the holder argument of
        /// GetRessource and RessourceExist.
        /// </summary>
        public const string CompasCoreName = "Compas";
        public const string SwaggerName = "Swagger";

        /// <summary>
        /// Bundles keyed by InternalName; AddExtraZippedRessources keeps the first bundle
        /// registered for a name.
        /// </summary>
        static readonly Dictionary<string, EmbeddedZippedRessourceAssemblyHelper> ZippedRessources =
            new Dictionary<string, EmbeddedZippedRessourceAssemblyHelper>();

        public static EmbeddedZippedRessourceAssemblyHelper CoreWebRessources;
        public static EmbeddedZippedRessourceAssemblyHelper SwaggerWebRessources;

        #region PreCache settings

        /// <summary>
        /// This properties contains ressources which are loaded into memory by default (uncompressed and gz compressed)
        /// </summary>
        public static List<string> PreCachedByDefault = new List<string>();

        static EmbeddedRessourcesCached()
        {
            PreCachedByDefault.Add("css/bootstrap.min.css");
            PreCachedByDefault.Add("css/styler.css");
            PreCachedByDefault.Add("js/jquery.js");
            PreCachedByDefault.Add("js/bootstrap.min.js");
            PreCachedByDefault.Add("js/functionsV14.js");
            PreCachedByDefault.Add("fonts/bootstrap/glyphicons-halflings-regular.woff2");
            PreCachedByDefault.Add("js/jquery_flot_min.js");
            PreCachedByDefault.Add("js/jquery_flot_axislabels.js");
            PreCachedByDefault.Add("js/jquery_flot_time_min.js");
            PreCachedByDefault.Add("js/spin_min.js");
            PreCachedByDefault.Add("js/jquery_fileDownload_min.js");
            PreCachedByDefault.Add("js/find_in_json.js");
            PreCachedByDefault.Add("images/wavegrid.png");
            PreCachedByDefault.Add("images/logo.png");


            // Built only after the list above is complete, because the bundle's constructor reads
            // PreCachedByDefault while discovering entries.
            var assembly = Assembly.GetExecutingAssembly();
            CoreWebRessources = new EmbeddedZippedRessourceAssemblyHelper(assembly, CompasZipped, CompasCoreName);
            AddExtraZippedRessources(CoreWebRessources);
        }
        #endregion

        /// <summary>
        /// NET435 Graphmgr limitation fix, this function only initialize Swagger content when needed,
        /// using monoBehaviour limitation (export to liveGraph Dll) doesn't worked due to duplicated resources
        /// </summary>
        /// <returns></returns>
        public static bool CheckSwaggerInit()
        {
            // Loads the Swagger bundle on the first call only; later calls do no work, and the
            // result is always true.
            if (SwaggerWebRessources == null)
            {
                var assembly = Assembly.GetExecutingAssembly();
                SwaggerWebRessources = new EmbeddedZippedRessourceAssemblyHelper(assembly, SwaggerZipped, SwaggerName);
                AddExtraZippedRessources(SwaggerWebRessources);
            }
            return true;
        }

        /// <summary>
        /// Return string info about web ressources in binaries
        /// </summary>
        /// <returns></returns>
        public static string GetInfoAboutRessources()
        {
            var totalSize = 0;
            var totalNb = 0;
            foreach (var zipRessources in ZippedRessources.Values)
            {
                foreach (var r in zipRessources.Values)
                {
                    // Length is each entry's uncompressed size, so the total counts uncompressed
                    // bytes: three entries of 1024 bytes give "3 Resources Discovered - 3.000ko".
                    totalSize += r.Length;
                    totalNb++;
                }
            }
            return totalNb + " Resources Discovered - " + (totalSize / 1024f).ToString("F3") + "ko";
        }

        /// <summary>
        /// Get bytes of a ressource, with eventual gz compression
        /// </summary>
        public static byte[] GetRessource(string holder, string name, bool gzip)
        {
            if (ZippedRessources.ContainsKey(holder))
            {
                var zipRes = ZippedRessources[holder];
                // "/js/jquery.js" becomes "js/jquery.js"; only one leading slash is removed.
                if (name.StartsWith("/"))
                {
                    name = name.Substring(1);
                }
                return zipRes.GetRessource(name, gzip);
            }
            // An unknown holder gives null, the same result as an unknown name in a known holder.
            return null;
        }

        /// <summary>
        /// Returns true if ressource exist
        /// </summary>
        public static bool RessourceExist(string holder, string name)
        {
            // A null or empty holder or name returns false before any lookup.
            if (string.IsNullOrEmpty(holder) || string.IsNullOrEmpty(name))
            {
                return false;
            }
            if (ZippedRessources.ContainsKey(holder))
            {
                if (name.StartsWith("/"))
                {
                    name = name.Substring(1);
                }

                return ZippedRessources[holder].ContainsKey(name);
            }
            return false;
        }

        /// <summary>
        /// Get the content as icon
        /// </summary>
        public static List<string> IconFiles
        {
            get
            {
                var toReturn = new List<string>();
                // Only the core bundle is searched.
                foreach (var ress in CoreWebRessources)
                {
                    // Entries whose name starts with "icon" and whose length is non-zero are
                    // returned; zero-length entries are skipped.
                    if (ress.Key.StartsWith("icon") && ress.Value.Length > 0)
                    {
                        toReturn.Add(ress.Key);
                    }
                }
                return toReturn;
            }
        }

        public static void AddExtraZippedRessources(EmbeddedZippedRessourceAssemblyHelper embeddedZippedRessourceAssemblyHelper)
        {
            // A second bundle with the same InternalName is ignored without error.
            if (!ZippedRessources.ContainsKey(embeddedZippedRessourceAssemblyHelper.InternalName))
            {
                ZippedRessources.Add(embeddedZippedRessourceAssemblyHelper.InternalName, embeddedZippedRessourceAssemblyHelper);
            }
        }

    }
}
