/*
 * Multipart parser that, once the current part is a file, writes all further bytes straight into
 * it without looking for boundaries. Because the closing delimiter then lands in the file,
 * Complete finishes the part and trims the file's tail.
 */
using System.IO;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Platform;

namespace ZalmeMex.Features.WebSrv
{
    public class MultipartOptimizedFileParser : MultipartParserBase
    {
        public MultipartOptimizedFileParser(HttpReq request, CompasGlobals globals)
            : base(request, globals)
        {
        }

        public override void Write(byte[] data, int start, int count)
        {
            if (_actualEntry != null && _actualEntry.IsFile)
            {
                _actualEntry.Write(data, start, count);
            }
            else
            {
                BaseWrite(data, start, count);
            }
        }

        public override void Complete()
        {
            BaseComplete();
            if (_actualEntry != null && _actualEntry.IsFile)
            {
                PostProcess(_actualEntry.FilePath);
            }
        }

        private void PostProcess(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileInfo info = new FileInfo(filePath);
                long size = info.Length;
                // Cuts CRLF, the boundary, "--" and CRLF off the end. With boundary abc, _boundary
                // is --abc (5 bytes), so 5 + 6 = 11 bytes go, matching \r\n--abc--\r\n.
                PlatformMgr.OsPlatformInterface.Truncate(filePath, size - _boundary.Length - "\r\n--\r\n".Length);
            }
            else
            {
                PlatformMgr.OsPlatformInterface.Logger.Debug("This should not happen, file does not exist: " + filePath);
            }
        }
    }
}
