/*
 * Lists the files in fixed folders of the flash disk and presents them in three forms:
 * newline-separated "files/..." URLs, an HTML page with links and an upload form, and an XML
 * document in a memory stream. Folder keys use "-" as the separator, which is turned into "\"
 * under CompasStaticVars.FlashPath. Directory.GetFiles is called without a search option, so only
 * the files directly inside each folder are listed.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Files
{
    public static class RemoteFileManager
    {
        /// <summary>
        /// Returns null, not an empty array, when the folder does not exist. Callers check for both
        /// null and an empty array.
        /// </summary>
        private static string[] GetFileListForFolder(string folder, CompasGlobals compasMonitoringGlobals)
        {
            // Example: "user-trust_store" becomes "user\trust_store", with underscores kept.
            string relPath = folder.Replace('-', '\\');
            relPath = CompasStaticVars.FlashPath + @"\" + relPath;
            string[] filesInDir = null;
            if (Directory.Exists(relPath))
                filesInDir = Directory.GetFiles(relPath);
            return filesInDir;
        }

        /// <summary>
        /// Each file becomes one line ending in CRLF. The method returns "No Files" when nothing is
        /// found and "" on any exception. Because listing is top-level only, the "user" folder does
        /// not repeat the files of "user-upload".
        /// </summary>
        public static string GetListOfAllFilesInFlashDisk(CompasGlobals compasMonitoringGlobals)
        {
            var ret = "";
            try
            {
                var rootPath = CompasStaticVars.FlashPath + @"\";
                var folders = new string[] { "user", "user-firmware", "user-upload", "user-scripts",
                    "user-website", "user-certificate", "user-trust_store", "user-vpn", "factory", "records" };
                for (var i = 0; i < folders.Length; i++)
                {
                    var filesInDir = RemoteFileManager.GetFileListForFolder(folders[i], compasMonitoringGlobals);
                    if ((filesInDir != null) && (filesInDir.Length > 0))
                    {
                        for (var j = 0; j < filesInDir.Length; j++)
                        {
                            var urlStr = "files/" + filesInDir[j].Substring(rootPath.Length);
                            urlStr = urlStr.Replace(@"\", "/");
                            ret += urlStr + "\r\n";
                        }
                    }
                }
                if (ret.Length == 0)
                    ret += "No Files";

            }
            catch
            {
                return "";
            }
            return ret;
        }

        /// <summary>
        /// The page of the files of the flash disk (manage_files.html): a download link for each
        /// file of GetListOfAllFilesInFlashDisk, and the form that uploads a file to the
        /// user\upload folder (upload.cgi).
        /// </summary>
        public static string GetHtml(CompasGlobals compasMonitoringGlobals)
        {
            var html = new StringBuilder();
            html.Append("<h3>Files</h3><ul>");
            // RemoveEmptyEntries drops the empty piece after the final CRLF. An exception result
            // of "" yields no items. "No Files" does not start with "files/", so it is shown as
            // plain text.
            var files = GetListOfAllFilesInFlashDisk(compasMonitoringGlobals).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var url in files)
            {
                if (url.StartsWith("files/"))
                    html.Append("<li><a href=\"" + url + "\">" + System.Web.HttpUtility.HtmlEncode(url.Substring("files/".Length)) + "</a></li>");
                else
                    html.Append("<li>" + System.Web.HttpUtility.HtmlEncode(url) + "</li>");
            }
            html.Append("</ul>");
            html.Append("<h3>Upload a file to the user upload folder</h3>");
            html.Append("<form action=\"upload.cgi\" enctype=\"multipart/form-data\" method=\"post\" accept-charset=\"utf-8\">");
            html.Append("<input type=\"file\" name=\"datafile\" size=\"45\"/> ");
            html.Append("<input type=\"submit\" value=\"Upload\"/>");
            html.Append("</form>");
            return html.ToString();
        }

        /// <summary>
        /// The controller's upgrade page (the steps, the free flash space and the upload form of the upgrade
        /// file), as the Features index's upgrade subpage writes it.
        /// </summary>
        public static StringBuilder GetUpgradeController(CompasGlobals compasMonitoringGlobals)
        {
            var html = new StringBuilder();
            new Html.IndexSubPageControllerUpgrade().Process(ref html, null, compasMonitoringGlobals);
            return html;
        }

        /// <summary>
        /// CloseOutput=false keeps the MemoryStream open after the writer is disposed. The stream
        /// is returned positioned after the XML, so a reader must seek to 0 first. The text is
        /// UTF-8 without a byte order mark.
        /// </summary>
        public static MemoryStream GetXmlFiles(CompasGlobals compasMonitoringGlobals)
        {
            var ms = new MemoryStream();
            using (var xw = XmlWriter.Create(ms, new XmlWriterSettings { CloseOutput = false, Encoding = new UTF8Encoding(false), Indent = true }))
            {
                // The argument true writes standalone="yes" in the XML declaration.
                xw.WriteStartDocument(true);
                AddXmlFilesInfo(xw, compasMonitoringGlobals);
                xw.WriteEndDocument();
                xw.Flush();
            }
            return ms;
        }

        private static void AddXmlFilesInfo(XmlWriter xmlWriter, CompasGlobals compasMonitoringGlobals)
        {
            xmlWriter.WriteStartElement("files");
            // Covers fewer folders than the text listing: only user, user-firmware, user-upload
            // and factory.
            var folders = new string[] { "user", "user-firmware", "user-upload", "factory" };
            for (var i = 0; i < folders.Length; i++)
            {
                var filesInDir = RemoteFileManager.GetFileListForFolder(folders[i], compasMonitoringGlobals);
                if ((filesInDir != null) && (filesInDir.Length > 0))
                {
                    for (var j = 0; j < filesInDir.Length; j++)
                        AddFileInfo(xmlWriter, filesInDir[j], compasMonitoringGlobals);
                }
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one file element carrying the absolute path, the "files/..." URL, the name and
        /// the size in bytes. A file that vanished after listing is skipped.
        /// </summary>
        private static void AddFileInfo(XmlWriter xmlWriter, string file, CompasGlobals compasMonitoringGlobals)
        {
            if (File.Exists(file))
            {
                var fileInfo = new FileInfo(file);
                xmlWriter.WriteStartElement("file");
                var rootPath = CompasStaticVars.FlashPath + @"\";
                var urlStr = "files/" + file.Substring(rootPath.Length);
                urlStr = urlStr.Replace(@"\", "/");
                xmlWriter.WriteAttributeString("path", file);
                xmlWriter.WriteAttributeString("relative_url", urlStr);
                xmlWriter.WriteAttributeString("name", fileInfo.Name);
                xmlWriter.WriteAttributeString("length", fileInfo.Length.ToString(CompasStaticVars.TheCultureInfo));
                xmlWriter.WriteEndElement();
            }
        }
    }
}
