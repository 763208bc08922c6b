/*
 * Downloads one file over plain HTTP on a background thread into the upload folder under
 * CompasStaticVars.FlashPath. A caller sets Url and DestinationFileName, plus Username and
 * Password when the server needs them, and calls StartDownloadInThread. It then reads Downloading,
 * Success and LastException as the thread sets them. StartDownloadFile streams the response to
 * disk, deletes a file it opened when the download fails, and posts start and result events to the
 * site's event list. GetDestinationFilePath keeps the target name from resolving outside the
 * upload folder.
 */
using System;
using System.Net;
using System.Threading;
using System.IO;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.WebClient
{
    public class HttpFileDownloader
    {
        public string Url;
        public string DestinationFileName;
        public string DestinationPath;
        public bool Success;
        public bool Downloading;
        private Thread _threadDownload;
        public string LastException;
        public bool LogInEvents = true;
        public String Username = "";
        public String Password = "";

        // Global log of Compas site
        private readonly CompasGlobals _compasMonitoringGlobals;

        public HttpFileDownloader(CompasGlobals compasMonitoringGlobals)
        {
            this.Url = "";
            this.DestinationFileName = "";
            this.DestinationPath = "";
            this.LastException = "";

            // Global log of Compas site
            this._compasMonitoringGlobals = compasMonitoringGlobals;
        }

        public bool StartDownloadInThread()
        {
            if (DestinationFileName == "")
            {
                return false;
            }
            if (!Url.StartsWith(@"http://"))
            {
                return false;
            }
            _threadDownload = new Thread(StartDownloadFile);
            _threadDownload.Priority = System.Threading.ThreadPriority.BelowNormal;
            _threadDownload.Start();
            return true;
        }

        public void StartDownloadFile()
        {
            Downloading = true;
            Success = false;
            WebResponse response = null;
            Stream st          = null;
            FileStream so      = null;
            try
            {
                string eventStr = "File Download Started: " + DestinationFileName;
                this._compasMonitoringGlobals.Site.AddEvent(new ElementEvent(this._compasMonitoringGlobals.Site.GetUniqueEventId(), eventStr, Elements.SomeEnum.SeverityType.None));
                //Copy response stream to file
                HttpWebRequest theInitialRequest = (HttpWebRequest)WebRequest.Create(this.Url);
                theInitialRequest.Method = "GET";
                // Credentials are attached only when a user name is given; the password is sent as
                // it stands, even when empty.
                if (this.Username != "")
                {
                    theInitialRequest.Credentials = new NetworkCredential(this.Username, this.Password);
                }
                // HttpWebRequest.Timeout is in milliseconds, so the request waits up to 100
                // seconds for the response.
                theInitialRequest.Timeout = 100000;
                response = theInitialRequest.GetResponse();
                st       = response.GetResponseStream();
                // Any DestinationPath the caller set is replaced here, so the file is written
                // under the upload folder.
                this.DestinationPath = CompasStaticVars.FlashPath + @"\user\upload";
                string destinationFile = GetDestinationFilePath();
                // A null path means the name was empty, invalid or resolved outside the folder.
                // The IOException lands in the general catch, so LastException reads just Error.
                if (destinationFile == null)
                {
                    throw new IOException("Invalid destination file name");
                }
                // FileMode.Create truncates an existing file of the same name, so an earlier
                // download with that name is overwritten.
                so       = File.Open(destinationFile, FileMode.Create, FileAccess.Write, FileShare.None);
                
                //We fill a byte array with 10240 bytes. Then we fill the file with those bytes. We do 
                //this until we write 0 bytes because we reached end of the stream.
                byte[] by = new byte[10240];
                int lReadSize = 0;
                while (st != null && (lReadSize = st.Read(by, 0, 10240)) > 0)
                {
                    so.Write(by, 0, lReadSize);
                }
                this.Success = true;
            }
            catch (WebException e)
            {
                this.Success = false;
                this.Downloading = false;
                this.LastException = e.Message;
            }
            catch
            {
                this.Success = false;
                this.Downloading = false;
                this.LastException = "Error";
            }
            finally
            {
                //Close all streams
                if (st != null)
                {
                    st.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
                if (so != null)
                {
                    so.Close();
                }
                this.Downloading = false;
                
            }
            // The file is removed only when it was opened, so a failure before File.Open leaves
            // any existing file of that name untouched. The path is recomputed from the same
            // DestinationPath and name.
            if (!this.Success && so != null)
            {
                string destinationFile = GetDestinationFilePath();
                if (destinationFile != null && File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                }
            }
            this.Downloading = false;
            
            if (this.LogInEvents && _compasMonitoringGlobals != null)
            {
                string eventStr = "";
                if (this.Success)
                {
                    eventStr = "File Download Success: " + DestinationFileName;
                }
                else
                {
                    eventStr = "File Download Error: " + this.LastException;
                }
                this._compasMonitoringGlobals.Site.AddEvent(new ElementEvent(this._compasMonitoringGlobals.Site.GetUniqueEventId(), eventStr, Elements.SomeEnum.SeverityType.None));
            }
        }

        private string GetDestinationFilePath()
        {
            try
            {
                // Both paths are normalised by Path.GetFullPath, and the target must start with
                // the base folder and be longer than it. A name of ..\x.bin resolves beside the
                // upload folder and fails the prefix test; an empty name resolves to the folder
                // itself and fails the length test.
                string baseDir = Path.GetFullPath(this.DestinationPath + @"\");
                string fullPath = Path.GetFullPath(this.DestinationPath + @"\" + DestinationFileName);
                if (fullPath.Length <= baseDir.Length || !fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                return fullPath;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
