using System.IO;

namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// The file that a POST request brought (CompasGlobals.WebPostApi; TrustStoreMgr takes an
    /// uploaded certificate through it).
    /// </summary>
    public class WebPostApi
    {
        /// <summary>
        /// The path of the posted file: the first file of a multipart post, else the body that the
        /// request saved as a file; false when the request posted no file.
        /// </summary>
        public bool GetPostedFile(HttpReq httpReq, out string filePath)
        {
            filePath = null;
            if (httpReq.IsMultipartPost && httpReq.MultipartData != null)
            {
                foreach (MultipartEntry entry in httpReq.MultipartData)
                {
                    if (entry.IsFile)
                    {
                        filePath = entry.FilePath;
                        return true;
                    }
                }
                return false;
            }
            if (!string.IsNullOrEmpty(httpReq.ContentFileTemp) && File.Exists(httpReq.ContentFileTemp))
            {
                filePath = httpReq.ContentFileTemp;
                return true;
            }
            return false;
        }
    }
}
