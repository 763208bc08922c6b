/*
 * Carries out file commands that arrive as comma-separated string values: moving an uploaded file,
 * extracting a zip inside the upload folder, deleting a file from a named folder, and starting a
 * background download from a URL. Each command first passes its argument through IsRisky and
 * cancels with an info message when that returns true. Disk paths are built as virtual paths that
 * start with a backslash and are resolved by FileMgr.GetFullPath. After a change on disk, the
 * platform's CommitFileSystem is called. Outcomes are reported as SetValueCode values.
 */
using System;
using System.IO;
using System.Web;
using Ionic.Zip;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ZalmeMex.WebClient;

namespace ZalmeMex.Features.Files
{
    internal static class FilesApi
    {
        /// <summary>
        /// This is a plain ordinal substring search for "..", "./", "--" or "~". Example:
        /// "a..b.txt" is rejected even though it names no parent folder. "dir--sub" is also
        /// rejected, which matters where callers turn "-" into "\". A "..\" sequence is caught by
        /// the ".." test.
        /// </summary>
        public static bool IsRisky(string path)
        {
            return path.IndexOf("..", StringComparison.Ordinal) != -1 || path.IndexOf("./", StringComparison.Ordinal) != -1 ||
                   path.IndexOf("--", StringComparison.Ordinal) != -1 || (path.IndexOf("~", StringComparison.Ordinal) != -1);
        }

        public static SetValueCode MoveUserUploadedFile(CompasGlobals compasMonitoringGlobals, string value)
        {
            try
            {
                if (IsRisky(value))
                {
                    compasMonitoringGlobals.FileMgr.Logger.Notice("Risky move request - cancelling: " + value);
                    return SetValueCode.CommandCanceled.WithInfo("Risky move request - cancelling: " + value);
                }

                var dstPath = value.Split(',');
                var src = @"user\upload";
                if (dstPath.Length != 3)
                    return SetValueCode.BadArgument;
                var file = dstPath[0];
                var path = dstPath[1].Replace("-", @"\");
                var dstFile = dstPath[2];
                string errStr;
                // All four conditions must hold to refuse the move. The destination name must
                // contain the program's executable name (case-insensitive), IsRunningOnInview must
                // be true, the assembly revision must be 3, and the license must lack the Advanced
                // option.
                if (dstFile.ToLower().IndexOf(PlatformMgr.CompasExeFile.ToLower()) != -1 && PlatformMgr.IsRunningOnInview &&
                    (PlatformMgr.CompasAssemblyVersion.Revision == 3) && (!compasMonitoringGlobals.MyLicense.HasOption(LicInfo.Advanced)))
                {
                    errStr = PlatformMgr.CompasExeFile + " replacement is prohibited.";
                    compasMonitoringGlobals.FileMgr.Logger.Notice(errStr);
                    return SetValueCode.CommandCanceled.WithInfo(errStr);
                }
                // The destination folder must already exist. It is not created, and a missing
                // folder gives CommandError.
                var dstPathFull = compasMonitoringGlobals.FileMgr.GetFullPath(@"\" + path);
                var dstFileFull = compasMonitoringGlobals.FileMgr.GetFullPath(@"\" + path + @"\" + dstFile);
                var srcFileFull = compasMonitoringGlobals.FileMgr.GetFullPath(@"\" + src + @"\" + file);
                if (File.Exists(srcFileFull) && Directory.Exists(dstPathFull))
                {
                    // An existing target is deleted first because File.Move throws when the
                    // destination already exists.
                    if (File.Exists(dstFileFull))
                        File.Delete(dstFileFull);
                    File.Move(srcFileFull, dstFileFull);
                    PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
                }
                else
                    return SetValueCode.CommandError;
            }
            catch
            {
                // Any exception, such as a malformed path or an IO failure, becomes CommandError
                // without being logged.
                return SetValueCode.CommandError;
            }
            return SetValueCode.CommandExecuted;
        }

        public static SetValueCode ExtractZipFileInUserUpload(CompasGlobals compasMonitoringGlobals, string value)
        {
            try
            {
                if (IsRisky(value))
                {
                    compasMonitoringGlobals.FileMgr.Logger.Notice("Risky extract request - cancelling: " + value);
                    return SetValueCode.CommandCanceled.WithInfo("Risky extract request - cancelling: " + value);
                }

                string folder = compasMonitoringGlobals.FileMgr.GetFullPath(@"\user\upload");
                string fileName = compasMonitoringGlobals.FileMgr.GetFullPath(@"\user\upload" + "\\" + value);
                if (File.Exists(fileName))
                {
                    compasMonitoringGlobals.FileMgr.Logger.Notice("PathForExtract: " + fileName + " in " + folder);
                    // ExtractZipFile reports its outcome as a bool. A false result is logged as an
                    // error and returned as CommandError.
                    if (CompressionHelper.ExtractZipFile(fileName, folder, compasMonitoringGlobals.FileMgr.Logger))
                    {
                        return SetValueCode.CommandExecuted;
                    }
                    compasMonitoringGlobals.FileMgr.Logger.Error("ExtractZip: Failed to extract");
                    return SetValueCode.CommandError;
                }
                compasMonitoringGlobals.FileMgr.Logger.Notice("ExtractZip: File not found: " + fileName + " in " + folder);
                return SetValueCode.CommandError;
            }
            catch (Exception ex)
            {
                compasMonitoringGlobals.FileMgr.Logger.Exception(ex);
                return SetValueCode.CommandError;
            }
        }

        public static SetValueCode DeleteFile(CompasGlobals compasMonitoringGlobals, string value)
        {
            if (IsRisky(value))
            {
                compasMonitoringGlobals.FileMgr.Logger.Notice("Risky delete request - cancelling: " + value);
                return SetValueCode.CommandCanceled.WithInfo("Risky delete request - cancelling: " + value);
            }

            string filePath = "";
            try
            {
                string folder = @"\user\upload";
                var fileFolder = value.Split(',');
                // Only the first two parts are used. A fixed key maps to its folder, an empty key
                // maps to the root, and any other key must be found in DicoSpecificFileVirtualPath
                // or the command ends with CommandError. Example: "log.txt,records" targets
                // \records\log.txt.
                if (fileFolder.Length > 1)
                {
                    var folderName = fileFolder[1];
                    if (folderName == "user")
                    {
                        folder = @"\user";
                    }
                    else if (folderName == "user-upload")
                    {
                        folder = @"\user\upload";
                    }
                    else if (folderName == "user-firmware")
                    {
                        folder = @"\user\firmware";
                    }
                    else if (folderName == "user-scripts")
                    {
                        folder = @"\user\scripts";
                    }
                    else if (folderName == "user-website")
                    {
                        folder = @"\user\website";
                    }
                    else if (folderName == "user-certificate")
                    {
                        folder = @"\user\certificate";
                    }
                    else if (folderName == "user-trust_store")
                    {
                        folder = @"\user\trust_store";
                    }
                    else if (folderName == "user-translation")
                    {
                        folder = @"\user\translation";
                    }
                    else if (folderName == "user-vpn")
                    {
                        folder = @"\user\vpn";
                    }
                    else if (folderName == "records")
                    {
                        folder = @"\records";
                    }
                    else if (folderName == "")
                    {
                        // With an empty key, the virtual path becomes "\" followed by the name,
                        // which is the root of FileMgr's tree.
                        folder = @"";
                    }
                    else if (compasMonitoringGlobals.FileMgr.DicoSpecificFileVirtualPath.ContainsKey(folderName))
                    {
                        folder = compasMonitoringGlobals.FileMgr.DicoSpecificFileVirtualPath[folderName];
                    }
                    else
                    {
                        return SetValueCode.CommandError;
                    }
                    // From here on, value holds only the bare file name. That bare name is also
                    // what FileIsInUse receives.
                    value = fileFolder[0];
                }
                filePath = compasMonitoringGlobals.FileMgr.GetFullPath(folder + @"\" + value);
                if (File.Exists(filePath))
                {
                    // FileIsInUse is asked with the bare name, not the full path. A file in use is
                    // left in place and the command is canceled.
                    if (compasMonitoringGlobals.FileMgr.FileIsInUse(value))
                    {
                        return SetValueCode.CommandCanceled;
                    }
                    File.Delete(filePath);
                    PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
                }
                else
                {
                    // A missing file is logged and reported as an error, not as success.
                    compasMonitoringGlobals.LogMgr.LogStringsExceptions.Error("Could not delete file that don't exist: " + filePath);
                    return SetValueCode.CommandError;
                }
            }
            catch (Exception ex)
            {
                // filePath is declared before the try block so this log can show it. It is still
                // "" if the failure happened before the path was built.
                compasMonitoringGlobals.LogMgr.LogStringsExceptions.Error("Could not delete file: " + filePath);
                compasMonitoringGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                return SetValueCode.CommandError;
            }
            return SetValueCode.CommandExecuted;
        }

        public static SetValueCode DownloadFileFromUrl(CompasGlobals compasMonitoringGlobals, string value)
        {
            // Decoding happens before the split, so an encoded comma (%2C) also acts as a
            // separator.
            value = HttpUtility.UrlDecode(value);
            var hfd = new HttpFileDownloader(compasMonitoringGlobals);
            var urlFilenameArgs = value.Split(',');
            if (value.Length > 0)
            {
                hfd.Url = urlFilenameArgs[0];
            }
            if (urlFilenameArgs.Length > 1)
            {
                hfd.DestinationFileName = urlFilenameArgs[1];
            }
            else
            {
                var split = hfd.Url.Split('/');
                if (split.Length > 2)
                {
                    hfd.DestinationFileName = split[split.Length - 1];
                }
            }
            // Only the destination name is checked. The URL itself is not passed through IsRisky.
            if (IsRisky(hfd.DestinationFileName))
            {
                compasMonitoringGlobals.FileMgr.Logger.Notice("Risky file download target - cancelling: " + value);
                return SetValueCode.CommandCanceled.WithInfo("Risky file download target - cancelling: " + value);
            }
            hfd.LogInEvents = true;
            // StartDownloadInThread starts the work in the background. True means the download has
            // started, not finished, which is why CommandExecuting is returned. False is reported
            // as an invalid URL.
            if (hfd.StartDownloadInThread())
            {
                return SetValueCode.CommandExecuting.WithInfo("File is being downloaded from " + value + " in background task. A site event will be created when finished and the file will be stored in upload folder.");
            }
            return SetValueCode.BadArgument.WithInfo("The url is invalid, task canceled");
        }
    }
}
