using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Ionic.Zip;
using Ionic.Zlib;
using ZalmeMex.Features.Log;

namespace ZalmeMex.Features.Files
{
    public static class CompressionHelper
    {
        /// <summary>
        /// Limit applied to each entry and to the sum of all entries. Exceeding it aborts the whole
        /// extraction before anything is written.
        /// </summary>
        static long maxZipExtractSize = 51558400L;

        /// <summary>
        /// files, filesNames and folders are matched by index. If the counts differ, the entry's
        /// own name is used unless a match is found. An empty folder means the application folder.
        /// Returns false only when the resource is missing.
        /// </summary>
        public static bool ExtractFilesToFolderAndRenameIt(string embeddedRessources, List<string> files, List<string> filesNames, List<string> folders, bool overWrite)
        {
            //First make sure destinations folders are created
            foreach (var folder in folders)
            {
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
            }

            var thisExe = Assembly.GetExecutingAssembly();
            var ressource = thisExe.GetManifestResourceStream(embeddedRessources);

            if (ressource == null) return false;
            // The ZipFile and the resource stream are never disposed here.
            var zip = ZipFile.Read(ressource);
            {
                foreach (var zipEntry in zip.Entries)
                {
                    if (!files.Contains(zipEntry.FileName)) continue;

                    var destinationName = "";
                    var destinationFolder = "";
                    
                    if (files.Count != filesNames.Count || files.Count != folders.Count)
                    {
                        destinationName = zipEntry.FileName;
                    }

                    // When the same name appears more than once, the last matching index wins.
                    for (var i = 0; i < files.Count; i++)
                    {
                        if (files[i] == zipEntry.FileName)
                        {
                            if (i < filesNames.Count) destinationName = filesNames[i];
                            if (i < folders.Count) destinationFolder = folders[i];
                        }
                    }

                    if (string.IsNullOrEmpty(destinationName))
                    {
                        destinationName = zipEntry.FileName;
                    }

                    if (string.IsNullOrEmpty(destinationFolder))
                    {
                        destinationFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    }

                    var destFile = destinationFolder + "\\" + destinationName;
                    // Extraction always uses the entry's own name, then renames to destFile. A
                    // leftover temp file is deleted on overwrite, or replaced when destFile is
                    // missing.
                    var tempFile = destinationFolder + "\\" + zipEntry.FileName;

                    if (File.Exists(destFile))
                    {
                        if (!overWrite) continue;
                        try
                        {
                            File.Delete(destFile);
                            if (zipEntry.FileName != destinationName && File.Exists(tempFile))
                            {
                                File.Delete(tempFile);
                            }
                        }
                        catch
                        {
                            // A file that cannot be deleted, for example because it is locked, is
                            // skipped without being reported.
                            continue;
                        }
                    }

                    // Only trigger copy if destination file doesn't exist or overwrite
                    if (!File.Exists(destFile))
                    {
                        zipEntry.Extract(destinationFolder, ExtractExistingFileAction.OverwriteSilently);
                        if (zipEntry.FileName != destinationName)
                        {
                            // destFile is missing here, so the move does not collide with it.
                            File.Move(tempFile, destFile);
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Function extract given embedded ressource into folder.
        /// </summary>
        /// <param name="embeddedRessources"></param>
        /// <param name="files"> Only files in the list will be extracted </param>
        /// <param name="folder"> destination folder </param>
        /// <param name="overWrite"> will overwrite existing or not </param>
        /// <returns> true of succed </returns>
        public static bool ExtractFilesToFolder(string embeddedRessources, List<string> files, string folder, bool overWrite)
        {
            var folders = new List<string>();
            for (var i = 0; i < files.Count; i++)
            {
                folders.Add(folder);
            }
            // Passes files as filesNames so that nothing is renamed.
            return ExtractFilesToFolderAndRenameIt(embeddedRessources, files, files, folders, overWrite);
        }

        /// <summary>
        /// Compress the specified data
        /// </summary>
        /// <param name="inputdata"></param>
        /// <returns></returns>
        public static byte[] GetCompressedZipOf(byte[] inputdata)
        {
            // Gzip format, not a zip archive. Null input gives null.
            return inputdata == null ? null : GZipStream.CompressBuffer(inputdata);
        }

        public static byte[] GenerateZipFileOf(byte[] inputdata, string name)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (ZipFile zip = new ZipFile())
                {
                    zip.AddEntry(name, inputdata);
                    zip.Save(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Generates a memory stream containing a zipped version of a file as stream
        /// </summary>
        /// <param name="inputdata">File to zip as stream</param>
        /// <param name="name">Name of the file inside zip</param>
        /// <returns>Memory stream containing zipped data</returns>
        public static MemoryStream GenerateZipFileOf(MemoryStream inputdata, string name)
        {
            // Rewinds the input so the whole stream is archived. The caller owns the returned
            // stream, which is left at its end.
            inputdata.Seek(0, SeekOrigin.Begin);
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry(name, inputdata);
                MemoryStream zipMemoryStream = new MemoryStream();
                zip.Save(zipMemoryStream);
                return zipMemoryStream;
            }
        }

        /// <summary>
        /// Generates a memory stream containing a zipped version of a file as stream
        /// </summary>
        /// <param name="inputdata">File to zip as stream</param>
        /// <param name="name">Name of the file inside zip</param>
        /// <returns>Memory stream containing zipped data</returns>
        public static MemoryStream GenerateZipFileOf(Stream inputdata, string name)
        {
            inputdata.Seek(0, SeekOrigin.Begin);
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry(name, inputdata);
                MemoryStream zipMemoryStream = new MemoryStream();
                zip.Save(zipMemoryStream);
                return zipMemoryStream;
            }
        }

        /// <summary>
        /// Get the list of files in the archive
        /// </summary>
        /// <param name="archFile"></param>
        /// <returns></returns>
        public static List<string> GetListOfFilesInZip(string archFile)
        {
            // A read failure is swallowed and returns the entries collected so far, which may be
            // none.
            var toreturn = new List<string>();
            ZipFile zip = null;
            try
            {
                zip = ZipFile.Read(archFile);
                foreach (var zipEntry in zip.Entries)
                {
                    toreturn.Add(zipEntry.FileName);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (zip != null)
                {
                    zip.Dispose();
                }
            }
            return toreturn;
        }

        /// <summary>
        /// Secure zip extraction which check for directory traversal and unzip size
        /// </summary>
        /// <param name="archFile"></param>
        /// <param name="extractPath"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public static bool ExtractZipFile(string archFile, string extractPath, CircularLog logger)
        {
            ZipFile zip = null;
            try
            {
                zip = ZipFile.Read(archFile);

                // Check archive size
                long uncompressedDataSize = 0;

                foreach (ZipEntry entry in zip.Entries)
                {
                    string path = entry.FileName;

                    // check if we may extract outside the specified folder
                    if (path.IndexOf("..", StringComparison.Ordinal) != -1 || path.StartsWith("/"))
                    {
                        throw new Exception("Risky zip - directory traversal - cancelling unzip operation");
                    }

                    // Check if single file exceeds the maximum size
                    if (entry.UncompressedSize > maxZipExtractSize)
                    {
                        throw new Exception("Risky zip - Content > 25Mb - cancelling unzip operation");
                    }

                    // The sum is checked as well as each entry, so many small entries cannot add
                    // up past the limit.
                    uncompressedDataSize += entry.UncompressedSize;
                }

                if (uncompressedDataSize > maxZipExtractSize)
                {
                    throw new Exception("Risky zip - Content > 25Mb - cancelling unzip operation");
                }

                // Only runs after every entry has passed both checks. Any failure is logged when a
                // logger is given, and returns false.
                zip.ExtractAll(extractPath);
            }
            catch (Exception e)
            {
                if(logger!=null)
                {
                    logger.Exception(e);
                }
                return false;
            }
            finally
            {
                if (zip != null)
                {
                    zip.Dispose();
                }
            }
            return true;
        }

    }
}
