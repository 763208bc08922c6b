using System;
using System.IO;
using System.Xml;
using ZalmeMex.Elements.Sys;
using ZalmeMex.Features.Xml;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Files
{
    public static class RemoteFileManager
    {
        private static string[] GetFileListForFolder(string folder, CompasGlobals compasMonitoringGlobals)
        {
            string relPath = folder.Replace('-', '\\');
            relPath = compasMonitoringGlobals.FileMgr.GetFullPath(@"\" + relPath);
            string[] filesInDir = null;
            if (Directory.Exists(relPath))
                filesInDir = Directory.GetFiles(relPath);
            return filesInDir;
        }

        public static string GetListOfAllFilesInFlashDisk(CompasGlobals compasMonitoringGlobals)
        {
            var ret = "";
            try
            {
                var rootPath = compasMonitoringGlobals.FileMgr.GetFullPath(@"\");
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

        public static MemoryStream GetXmlFiles(CompasGlobals compasMonitoringGlobals)
        {
            var ms = new MemoryStream();
            using (var xw = XmlWriter.Create(ms, XmlGenerator.DefaultXmlWriterSettings))
            {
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

        private static void AddFileInfo(XmlWriter xmlWriter, string file, CompasGlobals compasMonitoringGlobals)
        {
            if (File.Exists(file))
            {
                var fileInfo = new FileInfo(file);
                xmlWriter.WriteStartElement("file");
                var rootPath = compasMonitoringGlobals.FileMgr.GetFullPath(@"\");
                var urlStr = "files/" + file.Substring(rootPath.Length);
                urlStr = urlStr.Replace(@"\", "/");
                xmlWriter.WriteAttributeString("path", file);
                xmlWriter.WriteAttributeString("relative_url", urlStr);
                xmlWriter.WriteAttributeString("name", fileInfo.Name);
                xmlWriter.WriteAttributeString("length", fileInfo.Length.ToString(Strings.StringMgr.TheCultureInfo));
                xmlWriter.WriteEndElement();
            }
        }
    }
}
