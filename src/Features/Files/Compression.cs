/*
 * Unpacks zip archives embedded as manifest resources of the running assembly, either to disk with
 * optional per-file renaming and target folders or into an in-memory map of byte arrays keyed by
 * path. It also builds zip or GZip byte arrays from a buffer, and lists or fully extracts zip
 * archives on disk, all through the DotNetZip (Ionic) library. ExtractFilesToFolder feeds
 * ExtractFilesToFolderAndRenameIt the same list as both file and name list and one folder
 * repeated, so both disk paths share its overwrite and rename logic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Ionic.Zip;
using Ionic.Zlib;
using ZalmeMex.Features.Files;

namespace ZalmeMex.Features.Files
{
    public static class Compression
    {
        /// <summary>
        /// Resource names that can be passed as the embeddedRessources argument of the extraction
        /// methods.
        /// </summary>
        public const string BinariesZipped = "ZalmeMex.EmbeddedResources.BinariesZipped.zip";
        public const string CompasZipped = "ZalmeMex.EmbeddedResources.CompasZipped.zip";

        #region ZIP

        #region With real files
        /// <summary>
        /// The three lists are parallel by index: files[i] is an entry name in the archive,
        /// filesNames[i] its new name and folders[i] its target folder. Returns false only when the
        /// resource is not found. Entries whose target exists are skipped when overWrite is false
        /// or when deleting the target throws, and the method still returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ExtractFilesToFolderAndRenameIt(string embeddedRessources, List<string> files, List<string> filesNames, List<string> folders, bool overWrite)
        {
            // Every non-empty folder is created up front, even for names that turn out to be
            // absent from the archive.
            foreach (string folder in folders)
            {
                if (!String.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
            }

            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedRessources))
            {
                if (s == null)
                    return false;
                using (ZipFile zip = ZipFile.Read(s))
                {
                    foreach (ZipEntry entry in zip.Entries)
                    {
                        // Entries not listed in files are ignored, and matching is exact on the
                        // zip entry name, including any path inside the archive.
                        if (files.Contains(entry.FileName))
                        {
                            string nameToConsider = "";
                            string folderToConsider = "";
                            if (files.Count != filesNames.Count || files.Count != folders.Count)
                                nameToConsider = entry.FileName;
                            // If an entry name appears more than once in files, the last matching
                            // index wins. For example, files ["a.dll","a.dll"] with filesNames
                            // ["x","y"] extracts a.dll as y. Indices past the end of filesNames or
                            // folders keep the defaults.
                            for (int i = 0; i < files.Count; i++)
                            {
                                 if (files[i] == entry.FileName)
                                {
                                    if (i < filesNames.Count)
                                        nameToConsider = filesNames[i];
                                    if (i < folders.Count)
                                        folderToConsider = folders[i];
                                }
                            }
                            if (String.IsNullOrEmpty(nameToConsider))
                                nameToConsider = entry.FileName;
                            // An empty or missing folder falls back to the directory of the
                            // executing assembly.
                            if (String.IsNullOrEmpty(folderToConsider))
                                folderToConsider = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                            // Paths are joined with a backslash. For example, folder "C:\out",
                            // name "b.dll" and entry "a.dll" give newfileName "C:\out\b.dll" and
                            // tempFileName "C:\out\a.dll".
                            var newfileName = folderToConsider + "\\" + nameToConsider;
                            var tempFileName = folderToConsider + "\\" + entry.FileName;
    
                            if (File.Exists(newfileName))
                            {
                                if (!overWrite)
                                    continue;
                                try
                                {
                                    // Both the target and any leftover copy under the original
                                    // name are removed.
                                    File.Delete(newfileName);
                                    if (entry.FileName != nameToConsider)
                                        if (File.Exists(tempFileName))
                                            File.Delete(tempFileName);
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            // Only a missing target is extracted; a file left under the entry's own
                            // name is replaced on the way to a renamed target.
                            if (!File.Exists(newfileName))
                            {
                                // The entry is first written under its own name, then moved to the
                                // new name when the two differ. The earlier deletion of
                                // tempFileName keeps that move from hitting an existing file.
                                entry.Extract(folderToConsider,ExtractExistingFileAction.OverwriteSilently);
                                if (entry.FileName != nameToConsider)
                                    File.Move(tempFileName, newfileName);
                            }
                        }
                    }
                    return true;
                }
            }
        }
         
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ExtractFilesToFolder(string embeddedRessources, List<string> files, string folder, bool overWrite)
        {
            List<string> folders = new List<string>();
            for (int i = 0; i < files.Count; i++)
                folders.Add(folder);
            // Passing files as the name list makes every entry keep its own name, so no move
            // happens.
            return ExtractFilesToFolderAndRenameIt(embeddedRessources, files, files, folders, overWrite);
        }
        #endregion

        #region In memory extraction
        /// <summary>
        /// Adds every entry of the named resource in the given assembly to dicoToExtract, keyed by
        /// extraPath plus the entry name. extraPath is concatenated as is, so it needs its own
        /// trailing separator. Keys already present keep their value, so the first value stored for
        /// a path wins. Returns true whenever it completes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ExtractFilesToDico(Assembly assembly, string embeddedRessources, string extraPath, Dictionary<string, byte[]> dicoToExtract)
        {
            Stream s = assembly.GetManifestResourceStream(embeddedRessources);
            ZipFile zip = ZipFile.Read(s);
            foreach (ZipEntry entry in zip.Entries)
            {
                string fullPath = extraPath + entry.FileName;
                if (!dicoToExtract.ContainsKey(fullPath))
                {
                    var mstr = new MemoryStream();
                    entry.Extract(mstr);
                    dicoToExtract.Add(fullPath, mstr.ToArray());
                }
            }
            return true;
        }
        #endregion

        #region Zip In memory creation
        /// <summary>
        /// Produces GZip data, not a zip archive, from the whole buffer; null in gives null out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] GetCompressedZipOf(byte[] inputdata)
        {
            if (inputdata == null)
                return null;
            return GZipStream.CompressBuffer(inputdata);
        }

        /// <summary>
        /// Builds a one-entry zip archive in memory, with inputdata stored under the entry name,
        /// and returns the archive bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] GenerateZipFileOf(byte[] inputdata,string name)
        {
            using (var zip = new ZipFile())
            {
                zip.AddEntry(name, inputdata);
                MemoryStream mem = new MemoryStream();
                zip.Save(mem);
                return mem.ToArray();
            }
        }
        #endregion

        #endregion

        #region Native files
        /// <summary>
        /// Read or enumeration failures are swallowed, so an unreadable or missing archive yields
        /// an empty list, or only the names gathered before the failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetListOfFilesInZip(string archFile)
        {
            List<string> fileList = new List<string>();
            ZipFile zFile = null;
            try
            {
                zFile = ZipFile.Read(archFile);
                foreach (ZipEntry entry in zFile.Entries)
                    fileList.Add(entry.FileName);
            }
            catch (Exception) { }
            finally
            {
                if (zFile != null)
                    zFile.Dispose();
            }
            return fileList;
        }

        /// <summary>
        /// Extracts every entry under extractPath. Any exception is printed to the console and
        /// reported as false; the archive is disposed in both cases.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ExtractZipFile(string archFile, string extractPath)
        {
            ZipFile zFile = null;
            try
            {
                zFile = ZipFile.Read(archFile);
                zFile.ExtractAll(extractPath);
            }
            catch(Exception e) 
            {
                Console.WriteLine("ZIP ERROR:" + e);
                return false;
            }    
            finally
            {
                if (zFile != null)
                    zFile.Dispose();
            }
            return true;
        }
        #endregion
    }
}
