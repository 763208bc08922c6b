namespace ZalmeMex.WebSrv.Content
{
  using System.Collections;
  using System;
  using System.Linq;
  using System.IO;
  using System.Reflection;
  using System.Threading;
  using ZalmeMex.Monitoring;
  using ZalmeMex.Helpers;
  using ZalmeMex.Features.Files;
  using ZalmeMex.Features.Platform;
  using Microsoft.Win32;

  static class EmbeddedRessources
  {
    private static readonly Hashtable TheRessources;

    /// <summary>
    /// Dojo resources are added first. Duplicate names are ignored in AddResources, so a Dojo
    /// resource wins over a same-named one in this assembly.
    /// </summary>
    static EmbeddedRessources()
    {
      TheRessources = new Hashtable();
      EmbeddDojoResources();
      //embedd all ressourcx of this compas_em
      string[] resPaths = Assembly.GetExecutingAssembly().GetManifestResourceNames();
      AddResources(resPaths, Assembly.GetExecutingAssembly());
    }

    /// <summary>
    /// Returns null when the name is absent. Callers must check.
    /// </summary>
    public static byte[] GetRessource(string name)
    {
      if (TheRessources.Contains(name))
      {
        return ((byte[])TheRessources[name]);
      }
      return null;
    }
    public static bool RessourceExist(string name)
    {
      return TheRessources.Contains(name);
    }

    static private void AddResources(string[] resPaths, Assembly assembly)
    {
      // Maps a manifest name to a path after the last "EmbeddedResources" segment. Example:
      // "X.EmbeddedResources.js.app-main.js" becomes "js/app_main.js".
      int resPathLevelStart = -1;
      //look for res path start
      for (int i = 0; i < resPaths.Length; i++)
      {
        resPathLevelStart = -1;
        string[] levels = resPaths[i].Split(".".ToCharArray());
        for (int lvl = 0; lvl < levels.Length; lvl++)
        {
          if (levels[lvl] == "EmbeddedResources")
          {
            resPathLevelStart = lvl + 1;
          }
        }

        if (levels.Length > 0 && resPathLevelStart >= 0)
        {
          string resName = levels[resPathLevelStart];
          // Inner segments become folders. The last segment is kept as the extension.
          for (int idLvl = resPathLevelStart + 1; idLvl < levels.Length - 1; idLvl++)
          {
            resName += ("/" + levels[idLvl]);
          }
          resName += ("." + levels[levels.Length - 1]);
          // Lookups must use '_' where the resource name had '-'.
          resName = resName.Replace('-', '_');


          //load it
          Stream stream = assembly.GetManifestResourceStream(resPaths[i]);
          if (stream != null)
          {
            byte[] byteArray = new byte[stream.Length];
            stream.Read(byteArray, 0, byteArray.Length);

            // dojo.js is stored compressed, so GetRessource returns compressed bytes for it.
            if (resName.EndsWith("dojo.js"))
            {
              byteArray = Compression.GetCompressedZipOf(byteArray);
            }

            // Adding a key that already exists throws. Catching it keeps the first entry and
            // continues with the rest.
            try
            {
              TheRessources.Add(resName, byteArray);
            }
            catch (Exception)
            {
            }
          }
        }
      }
    }

    /// <summary>
    /// Search order: a file in the current directory, then the PC relative path (non-Terminal
    /// mode), then FlashPath\User (Terminal mode). When none is found, no Dojo resources are
    /// loaded.
    /// </summary>
    private static void EmbeddDojoResources()
    {
      //Look for Dojo.dll, either in the executable directory (PC), or under \\Flash\\USER\\Dojo.dll
      Assembly dojoAssembly = null;
      string dojoDLL = "ZalmeMex.Dojo.dll"; //PC build
      string dojoPathPC = @"..\..\..\ZalmeMex.Dojo";

      string dojoPath = CompasStaticVars.FlashPath + @"\User";
      try
      {
        string dojoFile = "";
        //this is a dirty hack, because when runing from its location, dojo is loaded twice, the second time with assemblyNamecoming from file, and this is different from the first time and this cause compas_em not to see dojo ressources... when loaded from assembly, the second time, in the same location.... Very dirty weird hack, but not curret time to investigate C# assembly weird behaviors.
        string dojoPath2 = ".\\Compas\\" + dojoDLL;

        // Relative paths resolve against the process current directory.
        if (File.Exists(dojoDLL))
        {
          dojoFile = dojoDLL;
        }
        else if (CompasStaticVars.CompasMode != CompasMode.Cf && Directory.Exists(dojoPathPC) && File.Exists(dojoPathPC + @"\" + dojoDLL))
        {
          dojoFile = dojoPathPC + @"\" + dojoDLL;
        }
        else if (CompasStaticVars.CompasMode == CompasMode.Cf && Directory.Exists(dojoPath) && File.Exists(dojoPath + @"\" + dojoDLL))
        {
          File.Copy(dojoPath + @"\" + dojoDLL, dojoPath2, true);
          dojoFile = dojoDLL;
          System.Threading.Thread.Sleep(1000);
        }
        else
        {
          return;
        }

        dojoAssembly = Assembly.LoadFrom(dojoFile);
        string[] resPaths = dojoAssembly.GetManifestResourceNames();

        AddResources(resPaths, dojoAssembly);
      }
      catch (Exception) { }

    }

  }
}
