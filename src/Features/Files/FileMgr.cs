/*
 * Keeps every path the program uses under one flash root, chosen once at start-up from the
 * platform mode, the command-line flash path, a static override folder and the emulation id. All
 * other folder and file paths are built from that root by plain string concatenation, with
 * separators switched for Linux. The class serves stored files and embedded web resources to HTTP
 * requests and builds a diagnostics zip from many independent sources. On its worker thread it
 * flushes site XML and delta data records to storage. It also keeps a locked list of paths marked
 * as in use, and builds per-file action descriptors that point at the control elements bound in
 * BindCt110To113.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using ZalmeMex.Can;
using ZalmeMex.CanOpen;
using ZalmeMex.Elements;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.Xml;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv.Content;
using RouteInfo = ZalmeMex.Features.WebSrv.RouteInfo;


namespace ZalmeMex.Features.Files
{
   /// <summary>
   /// Manage files 
   /// </summary>
   public class FileMgr : CompasFeatureWithThread, IGenerateContent
   {

      #region FlashPath

      //paths
      

      private readonly List<string> _filesInUseThatCannotBeDeleted;

#pragma warning disable 1591
      public string TempFolderOverride;
      // ReSharper disable InconsistentNaming
      public Dictionary<string, string> DicoSpecificFileVirtualPath;

      // ReSharper restore InconsistentNaming
      private readonly byte[] _eventsRootOpen;
      /// <summary>
      /// Together with _eventsRootOpen, these are UTF-8 bytes that GetValidEventsFlatXml puts
      /// around the raw events_flat.xml content, so the zipped copy has a single root element. They
      /// are encoded once in the constructor and reused for every diagnostics zip.
      /// </summary>
      private readonly byte[] _eventsRootClose;

      /// <summary>
      /// Null until InitFlashPath runs. GetFullPath concatenates onto it, and in C# null plus a
      /// string gives just the string, so a call made before initialisation returns only the
      /// corrected sub-path, which is a relative path.
      /// </summary>
      private string _flashPath;
      /// <summary>
      /// When non-empty, and no flash path was given in the arguments in Pc, PcEmulator or UnitTest
      /// mode, UpdateFlashPath uses this folder verbatim as the root and appends no emulation id to
      /// it.
      /// </summary>
      public static string OverrideLocalFolder = "";

      /// <summary>
      /// Extra entries for the diagnostics zip. Each key becomes the entry name and the delegate
      /// supplies the bytes. A null result is skipped and an exception is logged for that entry
      /// only, so one failing delegate does not stop the others.
      /// </summary>
      public Dictionary<string, GetFilesBytesDelegate> DiagnosticsExtraFilesBytesDelegates;
      
      #endregion

      /// <summary>
      /// When true, AppendToFlashDebug and ThreadFunction return at once, so neither the boot debug
      /// log nor the periodic record flush touches storage.
      /// </summary>
      public bool DisableFlashUsageForNow;
      /// <summary>
      /// Root folder that replaces the user website folder for "custom2" requests, but only in Pc
      /// and PcEmulator modes (see ProcessFileRequest).
      /// </summary>
      public static string CustomStorage = @"C:\test";

      /// <summary>
      /// Only allocates the collections and pre-encodes the events root markers. No path is
      /// resolved here: _flashPath stays null until InitFeature calls InitFlashPath.
      /// </summary>
      public FileMgr(CompasGlobals compasGlobals)
         : base(compasGlobals, "File Manager", null, 1000, ThreadPriority.BelowNormal)
      {
         _filesInUseThatCannotBeDeleted = new List<string>();
         DicoSpecificFileVirtualPath = new Dictionary<string, string>();
         DiagnosticsExtraFilesBytesDelegates = new Dictionary<string, GetFilesBytesDelegate>();
         _eventsRootOpen = Encoding.UTF8.GetBytes("<events>");
         _eventsRootClose = Encoding.UTF8.GetBytes("</events>");
      }

      public override string FeatureDescription()
      {
         return "Generic feature for file management: application paths, move, copy, delete, compress, extract, ...";
      }

      /// <summary>
      /// The order matters: the flash path must be resolved first, because AppendToFlashDebug and
      /// DetectSoftwareRevisionOfComponents both build their paths with GetFullPath.
      /// </summary>
      protected override void InitFeature()
      {
         CompasGlobals.LogMgr.Logger.NoticeAccurate("Detecting Flash Folder");
         InitFlashPath();
         
         AppendToFlashDebug("Starting Compas ...");

         DetectSoftwareRevisionOfComponents();

         //need to do that somewhere where the config used is on ...
         CompasGlobals.LogMgr.Logger.NoticeAccurate("Extracting Cached Resources");
         CompasGlobals.LogMgr.Logger.Notice(EmbeddedRessourcesCached.GetInfoAboutRessources());
      }

      /// <summary>
      /// Drops every in-use mark at once under the same lock that ManageFileIsUse and FileIsInUse
      /// take.
      /// </summary>
      public void ClearFilesInUse()
      {
         lock (_filesInUseThatCannotBeDeleted)
         {
            System.Console.WriteLine("Clear all locks");
            _filesInUseThatCannotBeDeleted.Clear();
         }
      }

      /// <summary>
      /// Adds the path when avoidDeletion is true and removes it when false. The Contains checks
      /// stop duplicates, so a single false call always clears a path however many times it was
      /// marked. Matching is exact, case-sensitive string equality, so the same file written two
      /// ways counts as two entries.
      /// </summary>
      public void ManageFileIsUse(string path, bool avoidDeletion)
      {

         lock (_filesInUseThatCannotBeDeleted)
         {
            if (avoidDeletion)
            {
               if (!_filesInUseThatCannotBeDeleted.Contains(path))
               {
                  _filesInUseThatCannotBeDeleted.Add(path);
               }
            }
            else
            {
               if (_filesInUseThatCannotBeDeleted.Contains(path))
               {
                  _filesInUseThatCannotBeDeleted.Remove(path);
               }
            }
         }
      }

      /// <summary>
      /// Reads membership under the lock, so the result reflects a consistent moment even while
      /// other threads add or remove entries.
      /// </summary>
      public bool FileIsInUse(string path)
      {
         bool value;
         lock (_filesInUseThatCannotBeDeleted)
         {
            value = _filesInUseThatCannotBeDeleted.Contains(path);
         }
         return value;
      }

      //extract a file from the EmbeddedRessources to the user location
      public bool ExtractWebStdToCustom(string file, string target)
      {
         // Looks up the file in the "Compas" embedded resources. When it is absent, returns false
         // and writes nothing. Otherwise it writes to the user website folder, which the
         // FlashPathUserWebsite getter creates if needed.
         if (EmbeddedRessourcesCached.RessourceExist("Compas", file))
         {
            byte[] data = EmbeddedRessourcesCached.GetRessource("Compas", file, false);
            return SaveData(FlashPathUserWebsite + "\\" + target, data);
         }
         return false;
      }

      //extract a file from the EmbeddedRessources to the user location
      public bool ExtractUserFile(string file, string target)
      {
         if (EmbeddedRessourcesCached.RessourceExist("Compas", file))
         {
            byte[] data = EmbeddedRessourcesCached.GetRessource("Compas", file, false);

            return SaveData(GetFullPathUser("\\" + target), data);
         }
         return false;
      }

      //extract a file from the embedded ressources to the user location
      public bool ExtractScriptFile(string file, bool enable)
      {
         // Unlike the other Extract methods, the resource existence is not checked first. The file
         // is read from the embedded "Lua/" prefix.
         byte[] data = EmbeddedRessourcesCached.GetRessource("Compas", "Lua/" + file, false);

         string path = GetScriptPath(file);
         if (enable)
         {
            // Enabling changes the target name, for example "alarm.lua" becomes
            // "alarm_active.lua". Replace acts on every ".lua" occurrence in the full path.
            path = path.Replace(".lua", "_active.lua");
         }

         //delete previously version
           if (File.Exists(path))
           {
               // Only the file at the chosen name is removed. The other variant (with or without
               // "_active") is left in the scripts folder.
               File.Delete(path);
           }

         return SaveData(path, data);
      }

      /// <summary>
      /// File.Create creates the file or truncates an existing one. Any exception, including one
      /// from the file system commit, is swallowed and reported as false, so callers cannot tell a
      /// write failure from a commit failure.
      /// </summary>
      private bool SaveData(string fileName, byte[] data)
      {
         try
         {
            using (
               BinaryWriter writerFile = new BinaryWriter(File.Create(fileName))
               )
            {
               writerFile.Write(data);
               writerFile.Flush();
               writerFile.Close();
            }

            PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
         }
         catch
         {
            return false;
         }
         return true;
      }

      /// <summary>
      /// Called from ThreadFunction. Each record's flash write has its own try, so one failing
      /// record is logged and the loop goes on. An exception from SaveFilesIfNecessary is not
      /// caught here.
      /// </summary>
      private void SaveNecessaryFiles()
      {
         // Save the site.xml file
         CompasGlobals.XmlGenerator.SaveFilesIfNecessary();
         // but also save all the data and delta records and throughput files
         for (int i = 0; i < CompasGlobals.ElementDataRecords.Count; i++)
         {
            ElementDataRecord rec = CompasGlobals.ElementDataRecords[i];
            if (rec.DeltaDataRecord != null)
            {
               try
               {
                  rec.DeltaDataRecord.ManageFlashWrite();
               }
               catch (Exception ex)
               {
                  CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
               }
            }
         }
      }


      private string CorrectPathFormat(string path)
      {
         if (PlatformMgr.IsRunningOnLinux)
         {
            return path.Replace('\\', '/');
         }

         return path;
      }

      public static string FolderSeparator
      {
         get
         {
            if (PlatformMgr.IsRunningOnLinux)
            {
               return "/";
            }

            return "\\";
         }
      }

      /// <summary>
      /// Converts the executing assembly's CodeBase URI to a local file path and returns its
      /// directory.
      /// </summary>
      public static string GetApplicationFolder
      {
         get
         {
            String codeBase = System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase;
            string path = Path.GetDirectoryName(new Uri(codeBase).LocalPath);
            return path;
         }
      }

      /// <summary>
      /// By default _flashPath is null 
      /// </summary>
      /// <param name="subPath"></param>
      /// <returns></returns>
      public string GetFullPath(string subPath)
      {
         return _flashPath + CorrectPathFormat(subPath);
      }

      public string GetFullPathUser(string subPath)
      {
         return _flashPath + CorrectPathFormat("\\user" + subPath);
      }

      public string GetFullPathFactory(string subPath)
      {
         return _flashPath + CorrectPathFormat("\\factory" + subPath);
      }

      public string FlashPathUserTranslation
      {
         get
         {
            // The Flash path properties call Directory.CreateDirectory on every get, so reading
            // one always makes sure the folder exists. An I/O failure there is thrown to the
            // caller.
            return EnsureDirectoryExists(GetFullPath("\\user\\translation"));
         }
      }

       public string GetTranslationFilePath(string file)
       {
           // Unlike FlashPathUserTranslation, this builds the path without creating the folder.
           return GetFullPath("\\user\\translation\\" + file);
       }

      public string FlashPathUserScripts
      {
         get
         {
            return EnsureDirectoryExists(GetFullPath("\\user\\scripts"));
         }
      }

      public string GetScriptPath(string script)
      {
         // Builds the path without creating the scripts folder. ExtractScriptFile relies on
         // CheckFoldersExists having created it at start-up.
         return GetFullPath("\\user\\scripts\\" + script);
      }

      public string FlashPathUserWebsite
      {
         get
         {
            return EnsureDirectoryExists(GetFullPath("\\user\\website"));
         }
      }

      public string FlashPathUserCertificate
      {
         get
         {
            return EnsureDirectoryExists(GetFullPath("\\user\\certificate"));
         }
      }

       public string FlashPathUserTrustStore
       {
           get
           {
               return EnsureDirectoryExists(GetFullPath("\\user\\trust_store"));
           }
       }

      public string FlashPathSystem
      {
         get
         {
            return EnsureDirectoryExists(GetFullPath("\\system"));
         }
      }

      public string FlashPathTemp
      {
         get
         {
            return EnsureDirectoryExists(GetFullPath("\\temp"));
         }
      }

      public string FlashPathRecords
      {
         get
         {
            return EnsureDirectoryExists(GetFullPath("\\records"));
         }
      }

      /// <summary>
      /// Deletes only the files directly in the temp folder; subfolders are left. The first failure
      /// ends the loop and is logged, so the remaining files stay, and the commit is then skipped.
      /// </summary>
      public void EmptyFlashPathTemp()
      {
         try
         {
            string[] files = Directory.GetFiles(FlashPathTemp);
            foreach (string file in files)
            {
               File.Delete(file);
            }

            PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
         }
         catch (Exception e)
         {
            CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
         }
      }

      /// <summary>
      /// CreateDirectory does nothing when the folder already exists. Its exceptions are not
      /// caught, so the path properties above throw on failure.
      /// </summary>
      private string EnsureDirectoryExists(string a)
      {
         Directory.CreateDirectory(a);
         return a;
      }

      /// <summary>
      /// Both paths are normalised with Path.GetFullPath, which resolves ".." segments, and the
      /// folder gets exactly one trailing separator. For example, folder "root/user" does not
      /// contain "root/user2/x", and "root/user/../system/a" resolves outside it. The folder itself
      /// is not counted as inside. Comparison is case-sensitive only on Linux, and any exception
      /// from an invalid path gives false.
      /// </summary>
      private static bool IsPathInsideFolder(string folder, string path)
      {
         try
         {
            string root = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            StringComparison comparison = PlatformMgr.IsRunningOnLinux ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return Path.GetFullPath(path).StartsWith(root, comparison);
         }
         catch (Exception)
         {
            return false;
         }
      }

      #region Specific files

      /// <summary>
      /// Prefers user/configuration.xml. Otherwise it returns the first file in the factory folder,
      /// in the order Directory.GetFiles gives, whose full path contains "configuration" (ordinal)
      /// and ends with ".xml". It returns an empty string when nothing matches or on any error.
      /// </summary>
      public string GetXmlConfigurationFilePath()
      {
         string conf = GetFullPath("\\user\\configuration.xml");
         try
         {
            if (File.Exists(conf))
            {
               return conf;
            }

            //Find one file depending on copmass version
            if (Directory.Exists(GetFullPath("\\factory")))
            {
               try
               {
                  string[] files = Directory.GetFiles(GetFullPath("\\factory"));
                  for (int i = 0; i < files.Length; ++i)
                  {
                     if (files[i].IndexOf("configuration", StringComparison.Ordinal) != -1 &&
                         files[i].EndsWith(".xml"))
                     {
                        return files[i];
                     }
                  }
                  return "";
               }
               catch
               {
                  return "";
               }
            }
            return "";
         }
         catch (Exception e)
         {
            CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            return "";
         }
      }

      /// <summary>
      /// Returns the path only when the file exists and an empty string when it does not. On an
      /// exception it logs and returns null, so callers must handle both empty and null.
      /// </summary>
      public string GetFilePathEventsFlat()
      {
         string conf = GetFullPath("\\user\\events_flat.xml");
         try
         {
            if (File.Exists(conf))
            {
               return conf;
            }
            return "";
         }
         catch (Exception e)
         {
            CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            return null;
         }
      }

      /// <summary>
      /// Same contract as GetFilePathEventsFlat for user/events.xml: the path, an empty string when
      /// missing, or null after a logged exception.
      /// </summary>
      public string GetFilePathEventsOld()
      {
         string conf = GetFullPath("\\user\\events.xml");
         try
         {
            if (File.Exists(conf))
            {
               return conf;
            }
            return "";
         }
         catch (Exception e)
         {
            CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            return null;
         }
      }

      /// <summary>
      /// Same contract for user/data_records.xml: the path, an empty string when missing, or null
      /// after a logged exception.
      /// </summary>
      public string GetXmlDocDataRecordsUserFilePath()
      {
         string conf = GetFullPath("\\user\\data_records.xml");
         try
         {
            if (File.Exists(conf))
            {
               return conf;
            }
            return "";
         }
         catch (Exception e)
         {
            CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            return null;
         }
      }

      #endregion Specific files

      /// <summary>
      /// Deletes only user/data_records.xml. The IsNullOrEmpty check covers both the missing-file
      /// and the error results of the getter. The user data_records folder that goes into the
      /// diagnostics zip is not touched.
      /// </summary>
      public void DeleteDataRecordFiles()
      {
         string path = GetXmlDocDataRecordsUserFilePath();
         if (!string.IsNullOrEmpty(path))
         {
            try
            {
               File.Delete(path);
               PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
            }
            catch (Exception e)
            {
               CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            }

         }
      }

      #region Infrastructure
      /// <summary>
      /// In PcEmulator mode the terminal's selected emulation id is passed through. Every other
      /// mode uses id 0.
      /// </summary>
      private void InitFlashPath()
      {
         if (PlatformMgr.CompasMode == CompasMode.PcEmulator)
         {
            UpdateFlashPath(CompasGlobals.TerminalMgr.SelectedEmulationId);
         }
         else
         {
            UpdateFlashPathDefault();
         }
      }

      private void UpdateFlashPathDefault()
      {
         UpdateFlashPath(0);
      }
      /// <summary>
      /// Worked example in Pc mode with no flash argument, no override and a UniqueIdForEmulation
      /// of 0: the root becomes the platform base followed by "COMPAS_FLASH", the unique id is set
      /// to 0, and "\\0" is appended. In other modes the platform base path is used as it is, and
      /// an empty base becomes "..". The standard folder tree is created last in every case.
      /// </summary>
      private void UpdateFlashPath(uint emulationId)
      {
         _flashPath = PlatformMgr.OsPlatformInterface.BaseFlashPath;

         //Do not start with mass qemu emulation (without id)
         if (PlatformMgr.CompasMode == CompasMode.Pc || PlatformMgr.CompasMode == CompasMode.PcEmulator ||
             PlatformMgr.CompasMode == CompasMode.UnitTest)
         {
            //no arguments
            if (CompasGlobals.TerminalMgr.FlashPathInArgs == null)
            {
               if (!string.IsNullOrEmpty(OverrideLocalFolder))
               {
                  _flashPath = OverrideLocalFolder;
               }
               else if (CompasGlobals.SiteEmulator.UniqueIdForEmulation != 0)
               //detect mode
               {
                  if (PlatformMgr.CompasIsVirtual)
                  {
                     _flashPath = _flashPath + "COMPAS_VIRTUAL_FLASH";
                  }
                  else
                  {
                     _flashPath = _flashPath + "COMPAS_MASS_EMULATION_FLASH";
                     // This branch covers a non-zero emulation id when the program is not virtual.
                     // It also sets SiteEmulator.FromArmada, so path resolution changes shared
                     // emulator state here.
                     CompasGlobals.SiteEmulator.FromArmada = true;
                  }
               }
               else
               {
                  _flashPath = _flashPath + "COMPAS_FLASH";
               }
            }
            else
            {
               // A flash argument that is present but empty means the current directory.
               _flashPath = string.IsNullOrEmpty(CompasGlobals.TerminalMgr.FlashPathInArgs) ? "./" : CompasGlobals.TerminalMgr.FlashPathInArgs;
            }

            if (!Directory.Exists(_flashPath))
            {
               try
               {
                  Directory.CreateDirectory(_flashPath);
               }
               catch (Exception exception)
               {
                  CompasGlobals.LogMgr.LogStringsExceptions.Exception(exception);
                  Console.WriteLine("INVALID PATH !!!!");
                  // The root folder must exist for everything that follows, so a creation failure
                  // is logged and rethrown, which ends initialisation.
                  throw;
               }
            }

            // An id that is already non-zero is kept. Only 0 is replaced by the emulationId passed
            // in.
            if (CompasGlobals.SiteEmulator.UniqueIdForEmulation == 0)
            {
               CompasGlobals.SiteEmulator.UniqueIdForEmulation = emulationId;
            }

            // Only when no override folder is set is the emulation id appended as a subfolder, so
            // several emulated units get separate trees under one base.
            if (string.IsNullOrEmpty(OverrideLocalFolder))
            {
               _flashPath = _flashPath + "\\" + CompasGlobals.SiteEmulator.UniqueIdForEmulation;
            }

         }
         else if (_flashPath == "")
         {
            _flashPath = "..";
         }

         CheckFoldersExists();
      }


      /// <summary>
      /// The starter and FTP server revisions are only probed when running on CF, while both Compas
      /// executables are probed always. A missing file leaves the matching PlatformMgr field
      /// unchanged, so the logged line can show earlier or default values.
      /// </summary>
      public void DetectSoftwareRevisionOfComponents()
      {
         //starter
         if (PlatformMgr.IsRunningOnCf)
         {
            DetectSoftwareRevision(GetFullPath("\\AutoRun\\Compas_Starter.exe"), ref PlatformMgr.StarterRevision);
            DetectSoftwareRevision(GetFullPath("\\factory\\Compas_FtpServer.exe"),
               ref PlatformMgr.FtpServerFactoryRevision);
            DetectSoftwareRevision(GetFullPathUser("\\Compas_FtpServer.exe"), ref PlatformMgr.FtpServerUserRevision);
         }
         DetectSoftwareRevision(GetFullPath("\\factory\\" + PlatformMgr.CompasExeFile), ref PlatformMgr.CompasFactoryRevision);
         DetectSoftwareRevision(GetFullPathUser("\\" + PlatformMgr.CompasExeFile), ref PlatformMgr.CompasUserRevision);

         //Log that in boot.log
         CompasGlobals.LogMgr.Logger.Notice(String.Format(
            "Detected Revision of Components: Starter {0}, FtpServer ({1}/{2}), Compas ({3}/{4})",
            PlatformMgr.StarterRevision,
            PlatformMgr.FtpServerFactoryRevision, PlatformMgr.FtpServerUserRevision,
            PlatformMgr.CompasFactoryRevision, PlatformMgr.CompasUserRevision));
      }

      /// <summary>
      /// Empty folder are not loaded by git and many are necessary
      /// </summary>
      private void CheckFoldersExists()
      {
         // Creates the fixed folder tree under the root. CreateDirectory also creates missing
         // parents, so the order of these checks does not matter. Exceptions are not caught and
         // will abort UpdateFlashPath.
         if (!Directory.Exists(_flashPath))
         {
            Directory.CreateDirectory(_flashPath);
         }

         if (!Directory.Exists(GetFullPath("\\user")))
         {
            Directory.CreateDirectory(GetFullPath("\\user"));
         }

         if (!Directory.Exists(GetFullPath("\\user\\upload")))
         {
            Directory.CreateDirectory(GetFullPath("\\user\\upload"));
         }

         if (!Directory.Exists(GetFullPath("\\user\\certificate")))
         {
            Directory.CreateDirectory(GetFullPath("\\user\\certificate"));
         }

         if (!Directory.Exists(GetFullPath("\\user\\scripts")))
         {
            Directory.CreateDirectory(GetFullPath("\\user\\scripts"));
         }

         if (!Directory.Exists(GetFullPath("\\user\\firmware")))
         {
            Directory.CreateDirectory(GetFullPath("\\user\\firmware"));
         }

         if (!Directory.Exists(GetFullPath("\\user\\translation")))
         {
            Directory.CreateDirectory(GetFullPath("\\user\\translation"));
         }

         if (!Directory.Exists(GetFullPath("\\user\\website")))
         {
            Directory.CreateDirectory(GetFullPath("\\user\\website"));
         }

         if (!Directory.Exists(GetFullPath("\\factory")))
         {
            Directory.CreateDirectory(GetFullPath("\\factory"));
         }

         if (!Directory.Exists(GetFullPath("\\records\\")))
         {
            Directory.CreateDirectory(GetFullPath("\\records\\"));
         }

      }

      /// <summary>
      /// Mostly used to save a little bit of Boot Log, not really accurate due to time setup not initialized
      /// </summary>
      /// <param name="str"></param>
      public void AppendToFlashDebug(string str)
      {
         if (DisableFlashUsageForNow)
         {
            return;
         }
         // GetFullPath("") is the root itself. When the root is missing the method returns, so it
         // never creates the flash folder on its own.
         string path = GetFullPath("");
         if (!Directory.Exists(path))
         {
            return;
         }

         path = GetFullPath("\\debug.txt");
         // File.AppendText creates debug.txt when absent. Each line is prefixed with the current
         // time in local ISO form.
         using (StreamWriter sw = File.AppendText(path))
         {
            sw.WriteLine(Optimization.DateTimeOptimized.ToStringKindUtcToIso(Time.TimeMgr.DateTimeProvider.UtcNow, Time.ETimeZone.Local) + ": " + str);
         }
      }

      /// <summary>
      /// A missing file returns early and leaves result untouched. Otherwise the version info's
      /// string form is stored, or "Unknown" when the platform returns none.
      /// </summary>
      public static void DetectSoftwareRevision(string filePath, ref string result)
      {
         if (!File.Exists(filePath))
         {
            return;
         }

         FileVersionInfo versionInfo = PlatformMgr.OsPlatformInterface.GetVersionInfo(filePath);
         if (versionInfo != null)
         {
            result = versionInfo.ToString();
         }
         else
         {
            result = "Unknown";
         }
      }


      #endregion Infrastructure

      #region Website

      /// <summary>
      /// The whole zip is built in memory before it is sent. The attachment name is taken from the
      /// requested file name.
      /// </summary>
      private void RequestDiagnosticsZip(HttpReq req)
      {
         req.TheResponse.ContentMemoryStream = GetDiagnosticsZipAsMemoryStream();
         req.TheResponse.ExtraHeader += "Content-Disposition: attachment; filename=" + req.FileName + "\r\n";
         req.TheResponse.ExtraHeader += "Set-Cookie: fileDownload=true; path=/\r\n";
      }

      /// <summary>
      /// Each source has its own try, so a failure only drops that source's entries. Sources that
      /// share a try are lost together: if site.xml fails, the xslt and ps1 entries are skipped
      /// too. The zip is finished and returned only after every source has been tried.
      /// </summary>
      public MemoryStream GetDiagnosticsZipAsMemoryStream()
      {
         ZipMultipleFile zip = new ZipMultipleFile();

         try
         {
            zip.Add("site.xml", CompasGlobals.XmlGenerator.GetSiteXmlMemoryStream(EtsiXmlInfo.Diagnostic, XmlGenerator.EXmlStyleSheet.None));
            zip.Add("ES202336_ToXLS.xslt", EmbeddedRessourcesCached.GetRessource("Compas", "ES202336_ToXLS.xslt", false));
            if (!PlatformMgr.IsRunningOnInview)
            {
               //is currently not integrated into inview firmware
               zip.Add("ScriptCreateXmlForExcel.ps1", EmbeddedRessourcesCached.GetRessource("Compas", "ScriptCreateXmlForExcel.ps1", false));
            }
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            zip.Add("data_record.xml", CompasGlobals.XmlGenerator.GetSiteXmlMemoryStream(EtsiXmlInfo.SaveDataRecordDefault, XmlGenerator.EXmlStyleSheet.None));
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            zip.Add("inventory.xml", CompasGlobals.XmlGenerator.GetXmlTextWriterDevices());
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            // Secrets are hidden in the zipped configuration exactly when password recovery is
            // disabled.
            zip.Add("configuration.xml", CompasGlobals.XmlGenerator.GetConfigurationXmlMemoryStream(new EtsiXmlInfo { HideSecret = CompasGlobals.CoreOptions.IsPasswordRecoveryDisabled }));
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         UTF8Encoding enc = new UTF8Encoding();
         // One builder is reused for several entries, so every block clears it first to avoid
         // carrying text into the next entry.
         StringBuilder strb = new StringBuilder();


         try
         {
            strb.Clear();
            CompasGlobals.LogMgr.AppendListCirc(strb, Time.ETimeZone.Utc);
            zip.Add("log_all.txt", enc.GetBytes(strb.ToString()));
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }


         try
         {
            //WARNING: the diagnostics (and the whole) page can take a few seconds to execute
            //the list of files contain also a lot of verification
            zip.Add("files.txt", enc.GetBytes(RemoteFileManager.GetListOfAllFilesInFlashDisk(CompasGlobals)));
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            strb.Clear();
            // Object dictionary info from every CANopen channel of every CAN channel is gathered
            // into a single ods.txt.
            foreach (LogicalCANChannel canChannel in CompasGlobals.CANChannels) foreach (CANOpen canOpen in canChannel.CANOpenChannels) canOpen.AppendOdsInfo(strb);
            zip.Add("ods.txt", enc.GetBytes(strb.ToString()));
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            zip.Add("web_users.txt", enc.GetBytes(CompasGlobals.WebServer.GetWebUserInfosTxt().ToString()));
            // web_users.txt and threads.txt share one try, so a failure building the first also
            // drops the second.
            zip.Add("threads.txt", enc.GetBytes(CompasGlobals.Threads.GetTextThreads().ToString()));
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            strb.Clear();
            CountObject.AppendSummary(strb, false);
            CountableEventHandler.AppendSummary(strb);
            zip.Add("object_count.txt", enc.GetBytes(strb.ToString()));
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            strb.Clear();
            foreach (LogicalCANChannel canChannel in CompasGlobals.CANChannels) strb.Append(canChannel.GetBandwithStat());
            zip.Add("bandwidth.txt", enc.GetBytes(strb.ToString()));

         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            strb.Clear();
            strb.Append(HelperInventory.GenerateTxtInfoForInventoryEntries(CompasGlobals.Devices));
            zip.Add("entries.txt", enc.GetBytes(strb.ToString()));
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            if (CompasGlobals.LuaScripting != null)
            {
               zip.Add("debug_lua.txt", enc.GetBytes(CompasGlobals.LuaScripting.GetStatistics().ToString()));
            }

            // Only top-level *.lua files in the scripts folder are included, under "lua/" in the
            // zip. A failure reading one script also skips the scripts after it.
            string[] filesScript = Directory.GetFiles(CompasGlobals.FileMgr.FlashPathUserScripts, "*.lua");

            foreach (string file in filesScript)
            {
               var path = "lua/" + Path.GetFileName(file);
               // put the binary data from the recorded file into the buffer
               using (var fsFile = File.OpenRead(file))
               {
                  // Create a byte array of file stream length
                  byte[] bytes = new byte[fsFile.Length];
                  //Read block of bytes from stream into the byte array
                  fsFile.Read(bytes, 0, Convert.ToInt32(fsFile.Length));
                  //Close the File Stream
                  fsFile.Close(); // close the file
                  // The file length is cast to int and read with a single Read call, and the bytes
                  // are added as they were read.
                  zip.Add(path, bytes);
               }
            }
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            string statesPath = CompasGlobals.FileMgr.GetFullPathUser("\\states_flat.xml");
            if (File.Exists(statesPath))
            {
               // put the binary data from the recorded file into the buffer
               using (var fsFile = File.OpenRead(statesPath))
               {
                  // Create a byte array of file stream length
                  byte[] bytes = new byte[fsFile.Length];
                  //Read block of bytes from stream into the byte array
                  fsFile.Read(bytes, 0, Convert.ToInt32(fsFile.Length));
                  // states_flat.xml is copied without changes, unlike events_flat.xml, which is
                  // wrapped below.
                  zip.Add("states_flat.xml", bytes);
               }
            }
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            string eventsPath = CompasGlobals.FileMgr.GetFullPathUser("\\events_flat.xml");
            if (File.Exists(eventsPath))
            {
               // Added in wrapped form so the zipped copy parses as one XML document.
               zip.Add("events_flat.xml", GetValidEventsFlatXml(eventsPath));
            }
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            string debugPath = CompasGlobals.FileMgr.GetFullPath("\\debug.txt");
            if (File.Exists(debugPath))
            {
               // put the binary data from the recorded file into the buffer
               using (var fsFile = File.OpenRead(debugPath))
               {
                  // Create a byte array of file stream length
                  byte[] bytes = new byte[fsFile.Length];
                  //Read block of bytes from stream into the byte array
                  fsFile.Read(bytes, 0, Convert.ToInt32(fsFile.Length));
                  // The boot debug log from AppendToFlashDebug is stored under the name
                  // boot_debug.txt.
                  zip.Add("boot_debug.txt", bytes);
               }
            }
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         try
         {
            string dataRecordFilesFolder = CompasGlobals.FileMgr.GetFullPathUser("\\data_records");
            if (Directory.Exists(dataRecordFilesFolder))
            {
               // The whole user data_records folder is added under a "data_records" prefix in the
               // zip.
               zip.AddFolder(dataRecordFilesFolder, "data_records");
            }
         }
         catch (Exception ex)
         {
            Logger.Exception(ex);
         }

         // Extra providers are added after all built-in entries, in dictionary enumeration order.
         foreach (KeyValuePair<string, GetFilesBytesDelegate> dele in DiagnosticsExtraFilesBytesDelegates)
         {
            try
            {
               byte[] bytes = dele.Value();
               if (bytes != null)
               {
                  zip.Add(dele.Key, bytes);
               }
            }
            catch (Exception ex)
            {
               Logger.Exception(ex);
            }
         }

         // Compresses the collected entries into a stream and closes the streams the zip holds.
         return zip.GetCompressedStreamAndCloseStreams();
      }

      /// <summary>
      /// Ensure that the events flat has an xml root element. Required if you want a valid file.
      /// </summary>
      /// <param name="file"></param>
      /// <returns></returns>
      private byte[] GetValidEventsFlatXml(string file)
      {
         // The buffer size is open marker plus file plus close marker. For a 100-byte file that is
         // 8 + 100 + 9 = 117 bytes, with the file content placed at offset 8. The length is cast
         // to int and filled by one Read call.
         using (FileStream fsFile = File.OpenRead(file))
         {
            int fsLen = (int)fsFile.Length;
            byte[] allBytes = new byte[_eventsRootOpen.Length + fsLen + _eventsRootClose.Length];

            Buffer.BlockCopy(_eventsRootOpen, 0, allBytes, 0, _eventsRootOpen.Length);
            fsFile.Read(allBytes, _eventsRootOpen.Length, fsLen);
            Buffer.BlockCopy(_eventsRootClose, 0, allBytes, _eventsRootOpen.Length + fsLen, _eventsRootClose.Length);

            return allBytes;
         }
      }
      /// <summary>
      /// Each run does nothing while DisableFlashUsageForNow is set. Otherwise it flushes the site
      /// XML and the delta data records.
      /// </summary>
      public override void ThreadFunction()
      {
         if (DisableFlashUsageForNow)
         {
            return;
         }

         SaveNecessaryFiles();
      }

      /// <summary>
      /// Exposes a files.txt virtual file, a low-priority diagnostics.zip GET, and raw flash access
      /// for paths one, two and three folders below "files".
      /// </summary>
      public void RegisterContent()
      {
         AddVirtualFileSimple("files.txt", strB => strB.Append(RemoteFileManager.GetListOfAllFilesInFlashDisk(CompasGlobals)));

         AddRoute(HttpRoute.Get(string.Empty, "diagnostics.zip").InLowPriority(), RequestDiagnosticsZip)
            .WithInfo(() => RouteInfo.OperationObjectInfo.Init("Files", "Get diagnostic file for support request", "")
               .AddResponse(
                  System.Net.HttpStatusCode.OK,
                  "application/zip",
                  new RouteInfo.SoObject("Zip File", "", null),
                  "")
               .AddResponseUnauthorizedHtml()
            );

         //file access
         AddRoute(HttpRoute.Get("files/**", "*"), ProcessFlashFileRequestWithFileInfo);
         AddRoute(HttpRoute.Get("files/**/**", "*"), ProcessFlashFileRequestWithFileInfo);
         AddRoute(HttpRoute.Get("files/**/**/**", "*"), ProcessFlashFileRequestWithFileInfo);
      }

      /// <summary>
      /// Binds control elements 110 to 113 to wrappers around FilesApi. GetFileSpecificInfo builds
      /// its delete, move and extract URLs against controls 111, 112 and 113 registered here.
      /// </summary>
      public void BindCt110To113(Equipments.Equipment bindedEqu)
      {
         bindedEqu.ElementControl(110, CStr.CStrSite.DownloadFileFromUrl, CStr.CStrGeneric.Files, null,
          DownloadFileFromUrl, "This control element is used to download a file with HTTP get, the argument is an url. The file is saved in the upload folder", CStr.CStrApi.Empty);
         bindedEqu.ElementControl(111, CStr.CStrSite.DeleteUserUploadedFile, CStr.CStrGeneric.Files, null, DeleteFile,
          "This control element is used to delete a file in the user-upload folder. This is riskless as these files are not used, they are temporary files. ", CStr.CStrApi.Empty);
         bindedEqu.ElementControl(112, CStr.CStrSite.MoveUserUploadedFile, CStr.CStrGeneric.Files, null, MoveUserUploadedFile,
          "This control element is used to copy a file from the user-upload folder to another one. Be aware of what your are doing !", CStr.CStrApi.Empty);
         bindedEqu.ElementControl(113, CStr.CStrSite.ExtractZipFileInUserUpload, CStr.CStrGeneric.Files, null,
          ExtractZipFileInUserUpload,
          "This control element is used to delete a file in the user-upload folder. This is risk-less as these files are not used, they are temporary files. ", CStr.CStrApi.Empty);
      }

      //raw access to files
      private void ProcessFlashFileRequestWithFileInfo(HttpReq httpReq)
      {
         try
         {
            string path = GetFullPath("\\" + httpReq.Directory.Substring("files\\".Length).Replace("/", "\\") + "\\" + httpReq.FileName);
            // Certificates are refused both by the literal request prefix and by the resolved
            // path, so a path that reaches the certificate folder through ".." segments is also
            // answered with 403.
            if (httpReq.Directory.StartsWith("files/user/certificate") || IsPathInsideFolder(GetFullPath("\\user\\certificate"), path))
            {
               httpReq.TheResponse.StatusCode = System.Net.HttpStatusCode.Forbidden;
               httpReq.TheResponse.ContentStr = "Certificates cannot be downloaded for security reasons";
               httpReq.TheResponse.SetStdContentTypeFor("txt");
               return;
            }

            // Anything that resolves outside the flash root, or does not exist, gets 404 and no
            // content.
            if (!IsPathInsideFolder(GetFullPath("\\"), path) || !File.Exists(path))
            {
               httpReq.TheResponse.StatusCode = System.Net.HttpStatusCode.NotFound;
            }
            else
            {
               // Over MQTT the content is read into a byte array, because a FileInfo cannot be
               // carried. Other requests get a FileInfo and the server reads the file itself.
               if (httpReq.IsOverMqtt)
               {
                  // RemoteFileManager can not sent instance of FileInfo
                  // Remote request need to transfer the data over a byte[]
                  using (FileStream fsFile = new FileStream(path, FileMode.Open, FileAccess.Read))
                  {
                     using (BinaryReader binReader = new BinaryReader(fsFile))
                     {
                        long length = new FileInfo(path).Length;
                        httpReq.TheResponse.ContentBytes = binReader.ReadBytes((int)length);
                     }
                  }
               }
               else
               {
                  FileInfo info = new FileInfo(path);
                  httpReq.TheResponse.ContentFileInfo = info;
               }

            }
         }
         catch (Exception e)
         {
            httpReq.TheResponse.StatusCode = System.Net.HttpStatusCode.InternalServerError;
            CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
         }


      }

      /// <summary>
      /// count is incremented before use, so the custom-website branch runs only when the caller
      /// passes 0. Lookup order outside "files": custom folders, primary resource, its .gz, default
      /// web folder, its .gz, swagger, then CSV. When nothing sets content, the end of the method
      /// picks the logout, single-page-app or 404 response.
      /// </summary>
      public void ProcessFileRequest(HttpReq httpReq, int count)
      {
         count++;
         byte[] buffer = null;
         bool compressed = false;
         string[] directorySplit = httpReq.DirectorySplit;
         if (directorySplit.Length > 0 && directorySplit[0] == "files")
         {
            string path = "";
            // Replace removes every "files" in the directory, not only the leading segment, before
            // the separators are converted to backslashes.
            string path1 = GetFullPath("\\" + httpReq.Directory.Replace("files", "").Replace("/", "\\") + "\\" + httpReq.FileName);
            if (!IsPathInsideFolder(GetFullPath("\\"), path1) || IsPathInsideFolder(GetFullPath("\\user\\certificate"), path1))
            {
               // A rejected path returns at once, so the not-found handling at the end of the
               // method is not reached for it.
               return;
            }
            // The plain file is preferred. Only when it is missing is "name.gz" served, and then
            // it is flagged as compressed.
            if (File.Exists(path1))
            {
               path = path1;
            }
            else if (File.Exists(path1 + ".gz"))
            {
               path = path1 + ".gz";
            }

            if (path == "")
            {
               return;
            }


            using (FileStream fsFile = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
               using (BinaryReader binReader = new BinaryReader(fsFile))
               {
                  long length = new FileInfo(path).Length;
                  buffer = binReader.ReadBytes((int)length);
               }
            }

            httpReq.TheResponse.ContentBytes = buffer;
            if (path.EndsWith(".gz"))
            {
               compressed = true;
            }
         }
         //web site
         else
         {
            if (count == 1 && (directorySplit[0] == "custom" || directorySplit[0] == "custom2"))
            {
               httpReq.TheResponse.ExpiresInXDays = 2;
               try
               {
                  string path = GetFullPathUser("\\website" + httpReq.Directory.Replace("custom", "").Replace("/", "\\") + "\\" + httpReq.FileName);
                  string baseFolder = GetFullPathUser("\\website");
                  // Only in Pc and PcEmulator modes does "custom2" switch to CustomStorage.
                  // Elsewhere "custom2" is served from the user website folder, like "custom".
                  if (PlatformMgr.CompasMode == CompasMode.PcEmulator || PlatformMgr.CompasMode == CompasMode.Pc)
                  {
                     if (directorySplit[0] == "custom2")
                     {
                        httpReq.CheckCustomStorage();
                        path = CustomStorage + httpReq.Directory.Replace("custom2", "").Replace("/", "\\") + "\\" + httpReq.FileName;
                        baseFolder = CustomStorage;
                     }
                  }

                  // The containment check uses whichever base folder was chosen, so custom2 paths
                  // are confined to CustomStorage.
                  if (!IsPathInsideFolder(baseFolder, path))
                  {
                     return;
                  }

                  string path1 = "";
                  if (File.Exists(path))
                  {
                     path1 = path;
                  }
                  else if (File.Exists(path + ".gz"))
                  {
                     path1 = path + ".gz";
                  }

                  if (path1 == "")
                  {
                     return;
                  }

                  using (FileStream fsFile = new FileStream(path1, FileMode.Open, FileAccess.Read))
                  {
                     using (BinaryReader binReader = new BinaryReader(fsFile))
                     {
                        long length = new FileInfo(path1).Length;
                        buffer = binReader.ReadBytes((int)length);
                     }
                  }

                  if (path1.EndsWith(".gz"))
                  {
                     compressed = true;
                  }
               }
               catch (Exception e)
               {
                  CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
               }
               // After a logged exception, buffer is still null, so the response gets null content
               // bytes.
               httpReq.TheResponse.ContentBytes = buffer;
            }
            else
            {
               if (CompasGlobals.WebServer.PrimaryRessource != null &&
                   EmbeddedRessourcesCached.RessourceExist(CompasGlobals.WebServer.PrimaryRessource, httpReq.Path))
               {
                  httpReq.TheResponse.ContentBytes =
                     EmbeddedRessourcesCached.GetRessource(CompasGlobals.WebServer.PrimaryRessource, httpReq.Path, httpReq.CanCompressGzip);
                  httpReq.TheResponse.ExpiresInXDays = 2; httpReq.TheResponse.Unprotected = true;
                  // GetRessource was asked for gzip exactly when the client accepts it, so the
                  // compressed flag follows CanCompressGzip.
                  compressed = httpReq.CanCompressGzip;
               }
               //if gzipped is available we'll serve the pre-compressed
               else
               {
                  if (CompasGlobals.WebServer.PrimaryRessource != null &&
                      EmbeddedRessourcesCached.RessourceExist(CompasGlobals.WebServer.PrimaryRessource, httpReq.Path + ".gz"))
                  {
                     httpReq.TheResponse.ContentBytes =
                        EmbeddedRessourcesCached.GetRessource(CompasGlobals.WebServer.PrimaryRessource, httpReq.Path + ".gz", false);
                     compressed = true;
                     httpReq.TheResponse.ExpiresInXDays = 2; httpReq.TheResponse.Unprotected = true;
                  }
                  else if (EmbeddedRessourcesCached.RessourceExist(CompasStaticVars.DefaultWebFolder, httpReq.Path))
                  {
                     httpReq.TheResponse.ContentBytes = EmbeddedRessourcesCached.GetRessource(CompasStaticVars.DefaultWebFolder, httpReq.Path, httpReq.CanCompressGzip);
                     httpReq.TheResponse.ExpiresInXDays = 2; httpReq.TheResponse.Unprotected = true;
                     compressed = httpReq.CanCompressGzip;
                  }
                  else if (EmbeddedRessourcesCached.RessourceExist(CompasStaticVars.DefaultWebFolder, httpReq.Path + ".gz"))
                  {
                     httpReq.TheResponse.ContentBytes = EmbeddedRessourcesCached.GetRessource(CompasStaticVars.DefaultWebFolder, httpReq.Path + ".gz", false);
                     compressed = true;
                     httpReq.TheResponse.ExpiresInXDays = 2; httpReq.TheResponse.Unprotected = true;
                  }
                  else if (CompasGlobals.CoreOptions.EnableSwaggerUI && httpReq.Path.StartsWith("/swagger"))
                  {
                     // Swagger resources are prepared on first need before they are looked up.
                     EmbeddedRessourcesCached.CheckSwaggerInit();
                     if (EmbeddedRessourcesCached.RessourceExist("Swagger", httpReq.Path))
                     {
                        httpReq.TheResponse.ContentBytes = EmbeddedRessourcesCached.GetRessource("Swagger", httpReq.Path, httpReq.CanCompressGzip);
                        httpReq.TheResponse.ExpiresInXDays = 2; httpReq.TheResponse.Unprotected = true;
                        compressed = httpReq.CanCompressGzip;
                     }
                     else
                     {
                        // Unknown swagger paths redirect to the swagger index instead of returning
                        // 404.
                        httpReq.Redirect("../swagger/index.html");
                     }

                  }
                  else if (httpReq.FileName.EndsWith(".csv") || httpReq.FileName.EndsWith(".csv.zip"))
                  {
                     if (httpReq.FileName == "delta.csv")
                     {
                        string path = "";
                        // The "path" query is URL-decoded and split on '/' so Site.DecodePath can
                        // resolve the equipment, type and id.
                        if (httpReq.QueryHash.Contains("path"))
                        {
                           path = httpReq.QueryHash["path"].ToString();
                        }
                        Equipments.Equipment.EquTypeIdTxt targetSource = new Equipments.Equipment.EquTypeIdTxt();
                        path = HttpUtility.UrlDecode(path);
                        CompasGlobals.Site.DecodePath(path.Split(new[] { '/' }), targetSource);

                        // CSV is produced only for a data_record with a non-zero id present in the
                        // equipment's TableData and only when that record has delta data.
                        // Otherwise no content is set here.
                        if (targetSource.AnEqu != null &&
                            targetSource.Atype == "data_record" &&
                            targetSource.Anid != 0 &&
                            targetSource.AnEqu.TableData.Contains((uint)targetSource.Anid))
                        {
                           ElementDataRecord rec = targetSource.AnEqu.TableData[(uint)targetSource.Anid].TheElementDataRecord;
                           if (rec.DeltaDataRecord != null)
                           {
                              httpReq.TheResponse.ContentStrb = rec.DeltaDataRecord.GetCsvRecordsAsStringBuilder(httpReq.GetRequestInfo().TimeZone);
                           }
                        }
                     }
                     else if (httpReq.FileName.EndsWith("_delta.csv"))
                     {
                        // The first record whose ShortName occurs anywhere in the file name
                        // (ordinal) is used. For example, "pump_delta.csv" matches a record named
                        // "pump", and a shorter name that occurs inside it would match too.
                        int startTime = Time.TimeMgr.CachedTickCount;
                        foreach (ElementDataRecord rec in CompasGlobals.ElementDataRecords)
                        {

                           if (rec.DeltaDataRecord != null)
                           {
                              int compare = httpReq.FileName.IndexOf(rec.DeltaDataRecord.ShortName, StringComparison.Ordinal);
                              if (compare != -1)
                              {
                                 httpReq.TheResponse.ContentStrb = rec.DeltaDataRecord.GetCsvRecordsAsStringBuilder(httpReq.GetRequestInfo().TimeZone);
                                 break;
                              }

                           }
                        }
                        // The generation time is printed only in CfEmulator mode.
                        if (PlatformMgr.CompasMode == CompasMode.CfEmulator)
                        {
                           Console.WriteLine("CSV generation time : {0}ms",
                              (Time.TimeMgr.CachedTickCount - startTime).ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                     }
                     else
                     {
                        // Any other CSV name is served from the records folder, and only if it
                        // resolves inside that folder and exists.
                        string recordPath = CompasGlobals.FileMgr.GetFullPath("\\records\\" + httpReq.FileName);
                        if (IsPathInsideFolder(CompasGlobals.FileMgr.GetFullPath("\\records"), recordPath) && File.Exists(recordPath))
                        {
                           httpReq.TheResponse.ContentFileInfo = new FileInfo(recordPath);
                        }
                     }
                  }
               }
            }
         }
         // The gzip Content-Encoding header is added here only when a ContentMemoryStream is
         // present and the compressed flag is set.
         if (httpReq.TheResponse.ContentMemoryStream != null)
         {
            //csv are compressed on creation
            if (compressed)
            {
               httpReq.TheResponse.ExtraHeader += "Content-Encoding: gzip\r\n";
            }
         }

         //In case, file/virtual file are not reached
         else
         {
            // A request for logout.html that reached here produces the logout response with 401
            // Unauthorized.
            if (httpReq.FileName == "logout.html")
            {
               HttpErrors.Logout(httpReq.TheResponse, "Unauthorized", System.Net.HttpStatusCode.Unauthorized);
            }
            else if (!httpReq.TheResponse.ResponseContentExists)
            {
               //folder -> single app
               if (!string.IsNullOrEmpty(CompasGlobals.WebServer.SinglePageAppIndex) && httpReq.FileNameExtension == "")
               {
                  // A path with no file extension gets the single-page-app index, marked as not
                  // expiring in days, as HTML, and gzip when the client accepts it. A path with an
                  // extension gets 404.
                  httpReq.TheResponse.ContentBytes = EmbeddedRessourcesCached.GetRessource(CompasGlobals.WebServer.PrimaryRessource, CompasGlobals.WebServer.SinglePageAppIndex, httpReq.CanCompressGzip);
                  httpReq.TheResponse.ExpiresInXDays = 0;
                  httpReq.TheResponse.SetStdContentTypeFor("html");
                  httpReq.TheResponse.Unprotected = true;
                  compressed = httpReq.CanCompressGzip;
                  if (compressed)
                  {
                     httpReq.TheResponse.ExtraHeader += "Content-Encoding: gzip\r\n";
                  }
               }
               else
               {
                  httpReq.TheResponse.StatusCode = System.Net.HttpStatusCode.NotFound;
               }
            }
         }
      }

      #endregion

      #region RemoteFileApi


      /// <summary>
      /// Builds the extra text and the offered actions for one file. Executables show their
      /// version, and zip files show their first entry names. A delete action is added outside the
      /// factory and Autorun folders. Move and extract actions are added only in user-upload, and
      /// upgrade actions only in user-firmware.
      /// </summary>
      public FileSpecificInfo GetFileSpecificInfo(string folder, string fname, string fullPath)
      {

         FileSpecificInfo finfo = new FileSpecificInfo();
         try
         {
            string file;

            //detect file usage
            file = "";

            //read exe for revision
            if (fname.EndsWith(".exe"))
            {
               try
               {
                  FileVersionInfo versionInfo = PlatformMgr.OsPlatformInterface.GetVersionInfo(fullPath);
                  if (versionInfo != null)
                  {
                     // Version text is appended after a leading space. A read failure puts "WRONG
                     // FILE" instead.
                     file = file + " " + versionInfo;
                  }
                  else
                  {
                     file = file ?? "";
                  }
               }
               catch
               {
                  file += "WRONG FILE";
               }
            }
            //read zip file
            else if (fname.EndsWith(".zip"))
            {
               try
               {
                  List<string> list;
                  list = CompressionHelper.GetListOfFilesInZip(fullPath);
                  // At most two entry names are listed. For example, entries a, b and c give "a,
                  // b, ...", while a single entry gives just "a".
                  for (int i = 0; i < list.Count && i < 2; i++)
                  {
                     if (i > 0)
                     {
                        file += ", ";
                     }
                     file += list[i];
                  }
                  if (list.Count > 2)
                  {
                     file += ", ...";
                  }
               }
               catch
               {
                  file += "Invalid Zip";
               }
            }


            finfo.OtherInfo = file;
         }
         catch
         {
         }

         //standard commands


         if (folder != "factory" && folder != "Autorun")
         {
            // The folder names are compared exactly, so only "factory" and "Autorun" spelled that
            // way are excluded. The control 111 argument is "name,folder".
            finfo.StandardActions.Add(
                              new FileSpecificInfo.FileAction("delete", "Delete",
                                 CompasGlobals.Site.GetAbolutePath() + "/control_table/control/111",
                                 fname + "," + folder));
         }

         //specifics
         string nameOfActions = "";
         string param = "";
         string type = "";

         //only if relevant
         if (fname.EndsWith(".exe") && fname.ToLower().IndexOf("compas_ftpserver", StringComparison.Ordinal) != -1)
         {
            // The first matching branch wins. The FTP server and starter names are tested before
            // the generic "compas" test, so for example "Compas_Starter_v2.exe" is moved to
            // AutoRun and not treated as the main executable.
            nameOfActions = "Replace/Move Compas_FtpServer.exe to user folder";
            param = fname + ",user,Compas_FtpServer.exe";
            type = "Move";
         }
         else if (fname.EndsWith(".exe") && fname.ToLower().IndexOf("compas_starter", StringComparison.Ordinal) != -1)
         {
            nameOfActions = "Replace/Move Compas_Starter.exe to AutoRun folder";
            param = fname + ",AutoRun,Compas_Starter.exe";
            type = "Move";
         }
         else if (fname.EndsWith(".exe") && fname.ToLower().IndexOf("compas", StringComparison.Ordinal) != -1)
         {
            nameOfActions = "Replace/Move Compas.exe to user folder";
            param = fname + ",user," + PlatformMgr.CompasExeFile;
            type = "Move";
         }
         else if (fname.EndsWith(".json") && fname.ToLower().IndexOf("energis_config", StringComparison.Ordinal) != -1)
         {
            nameOfActions = "Replace/Move energis_config.json to user folder";
            param = fname + ",user,energis_config.json";
            type = "Move";
         }
         else if (fname.EndsWith(".xml") && fname.IndexOf("licenseKey", StringComparison.Ordinal) != -1)
         {
            nameOfActions = "Replace/Move Compas License to user folder";
            // The Move parameters have the form "source,targetFolder,targetName" and are passed to
            // control 112 by the move action below.
            param = fname + ",user," + fname;
            type = "Move";
         }
         else if (fname.EndsWith(".pem"))
         {
            nameOfActions = "Replace/Move Certificate to user certificate folder";
            param = fname + ",user-certificate," + fname;
            type = "Move";
         }
         else if (fname.EndsWith(".txt") || fname.EndsWith(".TXT") || fname.EndsWith(".eafu") || PlatformMgr.OsPlatformInterface.FileIsValidForOsUpgrade(fname))
         {
            // Text, .eafu and platform-approved upgrade files are all sent to the user firmware
            // folder under their own name.
            nameOfActions = "Move To User Firmware Folder";
            param = fname + ",user-firmware," + fname;
            type = "Move";
         }
         else if (fname.EndsWith(".zip"))
         {
            nameOfActions = "Extract File";
            param = fname;
            type = "Extract";
         }
         else if (fname.StartsWith("inventory") && fname.EndsWith(".csv"))
         {
            nameOfActions = "Move To User Folder";
            param = fname + ",user," + fname;
            type = "Move";
         }


         // Move and extract actions are offered only for files in user-upload. Elsewhere the
         // specific action chosen above is built but not added.
         if (folder == "user-upload")
         {


            if (type == "Move")
            {

               finfo.SpecificActions.Add(new FileSpecificInfo.FileAction("move", nameOfActions,
                  CompasGlobals.Site.GetAbolutePath() + "/control_table/control/112", param));
            }

            if (type == "Extract")
            {
               finfo.SpecificActions.Add(new FileSpecificInfo.FileAction("extract", nameOfActions,
                  CompasGlobals.Site.GetAbolutePath() + "/control_table/control/113", param));
            }

         }

         //Specific OS Upgrade handling on inview
         if (folder == "user-firmware" && PlatformMgr.OsPlatformInterface.FileIsValidForOsUpgrade(fname))
         {

            // Names starting with "COMPAS_OS" (in any case) are labelled as an OS upgrade, and
            // others as a bootloader upgrade. The .upg and .swu extensions override the label, and
            // for those the bootloader hint is not attached.
            string nameOfAction = fname.ToUpper().StartsWith("COMPAS_OS") ? "Upgrade OS" : "Upgrade Bootloader";
            if (fname.EndsWith(".upg"))
            {
               nameOfAction = "Full Inview Upgrade";
            }
            else if (fname.EndsWith(".swu"))
            {
               nameOfAction = "Start full OS Upgrade";
            }

            // Points at control element 103, which is not among the controls bound by
            // BindCt110To113.
            FileSpecificInfo.FileAction upgradeAction = new FileSpecificInfo.FileAction("upgradeOS", nameOfAction,
               CompasGlobals.Site.GetAbolutePath()+ "/control_table/control/103", fname);
            if (!fname.EndsWith(".upg") && !fname.EndsWith(".swu"))
            {
               upgradeAction.CmdInfo = "Upgrade bootloader before OS";
            }

            finfo.SpecificActions.Add(upgradeAction);

         }

         return finfo;

      }

      #endregion

      #region callbacks

      /// <summary>
      /// The four callbacks pass the control value string unchanged to FilesApi, together with the
      /// shared CompasGlobals.
      /// </summary>
      private SomeEnum.SetValueCode DownloadFileFromUrl(string value)
      {
         return FilesApi.DownloadFileFromUrl(CompasGlobals, value);
      }

      private SomeEnum.SetValueCode DeleteFile(string value)
      {
         return FilesApi.DeleteFile(CompasGlobals, value);
      }

      private SomeEnum.SetValueCode MoveUserUploadedFile(string value)
      {
         return FilesApi.MoveUserUploadedFile(CompasGlobals, value);
      }

      private SomeEnum.SetValueCode ExtractZipFileInUserUpload(string value)
      {
         return FilesApi.ExtractZipFileInUserUpload(CompasGlobals, value);
      }

      #endregion

      /// <summary>
      /// Signature of the providers in DiagnosticsExtraFilesBytesDelegates. Returning null leaves
      /// the entry out of the zip.
      /// </summary>
      public delegate byte[] GetFilesBytesDelegate();
   }
}
