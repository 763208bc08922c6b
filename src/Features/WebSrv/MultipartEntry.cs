/*
 * Collects one part of a multipart/form-data body from the chunks passed to Write. Bytes are
 * gathered as ASCII header text until a blank line (CRLFCRLF) ends it. The header lines then set
 * Key and ContentType, and open an upload file when a filename is given. The remaining bytes go to
 * that file or are appended to Value as UTF-8. The multipart parser calls TakeBack to drop a CRLF
 * that preceded a boundary, then Complete to close the file before storing the entry.
 */
using System;
using System.IO;
using System.Text;
using ZalmeMex.Collections;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.WebSrv
{
    public class MultipartEntry : IPostParser
    {
        /// <summary>
        /// Byte count after which file data is flushed and the file system committed; 20971520 is
        /// 20 × 1024 × 1024, that is 20 MiB.
        /// </summary>
        private static readonly uint _SYNC_THRESHOLD = 20971520;
        private readonly CompasGlobals _globals;
        private bool _isHeaderDecoded;
        /// <summary>
        /// Header text carried across chunks while no terminating CRLFCRLF has been seen; emptied
        /// once the header is parsed.
        /// </summary>
        private string _headerBuffer;
        private BinaryWriter _binaryWriter;
        private int _writtenSinceLastSync;

        public string Key { get; private set; }
        public string Value { get; private set; }
        public string ContentType { get; set; }
        // info for file
        public bool IsFile { get; private set; }
        public string FileName { get; private set; }
        public string FilePath { get; private set; }

        internal MultipartEntry(CompasGlobals globals)
        {
            _headerBuffer = string.Empty;
            _globals = globals;
        }

        public void Write(byte[] data, int start, int count)
        {
            // BaseWrite passes boundaryIndex - start - 2, which is -1 or -2 when a boundary sits
            // at the very start of a chunk; that is treated as no data.
            if (count < 0)
            {
                count = 0;
            }
            if (_isHeaderDecoded)
            {
                WriteContent(data, start, count);
            }
            else
            {
                WriteHeader(data, start, count);
            }
        }

        private void WriteHeader(byte[] data, int start, int count)
        {
            if (count == 0)
            {
                return;
            }
            int index = data.GetIndexOf(HttpReq.EndHeaderPattern, start, count);
            // When the marker is not inside this chunk, or header text is already pending, the
            // chunk is appended and searched as text, so a marker split across chunks is still
            // found.
            if (index < 0 || _headerBuffer.Length > 0)
            {
                int previousLength = _headerBuffer.Length;
                _headerBuffer += Encoding.ASCII.GetString(data, start, count);
                int end = _headerBuffer.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (end < 0)
                {
                    //no end of HEADER, append and wait for more infos
                    return;
                }
                //end of HEADER spans previous data and this chunk
                _headerBuffer = _headerBuffer.Substring(0, end);
                // Maps the marker position in the joined string back to the chunk: with 10 pending
                // chars, start 100 and end 12, index is 102.
                index = start + end - previousLength;
            }
            else
            {
                //concat with previous data
                _headerBuffer += Encoding.ASCII.GetString(data, start, index - start);
            }
            //now parse the header buffer
            string[] lines = _headerBuffer.Split('\r');
            foreach (string headerLine in lines)
            {
                // Splitting on CR leaves each following line starting with its LF, which is
                // trimmed here.
                ParseHeaderLine(headerLine.TrimStart('\n'));
            }
            _isHeaderDecoded = true;
            _headerBuffer = string.Empty;
            //write the extra content
            WriteContent(data, index + 4, count - (index - start + 4));
        }

        private void ParseHeaderLine(string line)
        {
            //content type
            if (line.StartsWith("Content-Type: "))
            {
                //		--bounVaLWYK27eGZTZGs
                //		Content-Type: multipart/form-data; boundary=bounVaLWYK27eGZTZGs
                ContentType = line.Substring("Content-Type: ".Length);
                return;
            }
            if (line.StartsWith("Content-Disposition: form-data;"))
            {
                string dispose = line.Substring("Content-Disposition: form-data;".Length);
                string[] disposeEntries = dispose.Split(';');
                foreach (string disposeEntry in disposeEntries)
                {
                    // Parameters after each semicolon keep their leading space, so the prefixes
                    // include it; the closing quote is trimmed.
                    if (disposeEntry.StartsWith(" name=\""))
                    {
                        //Content-Disposition: form-data; name="file_name"; filename="welcome.mxml"
                        Key = disposeEntry.Substring(" name=\"".Length).TrimEnd('"');
                        continue;
                    }
                    if (disposeEntry.StartsWith(" filename=\""))
                    {
                        IsFile = true; // hack this might not be a file but a base64 multipart post, but for now it is the only way to distinguish it from a string
                        FilePath = _globals.GetUploadRandomFileName();
                        // The file is created as soon as the filename parameter is parsed, before
                        // any content arrives; Complete closes it.
                        _binaryWriter = new BinaryWriter(File.Open(FilePath, FileMode.Create));
                        string rawName = disposeEntry.Substring(" filename=\"".Length).TrimEnd('"');
                        // A risky client name is replaced with a random one; the path on disk is a
                        // generated name either way.
                        if (FilesApi.IsRisky(rawName))
                        {
                            FileName = _globals.GetRandomFileName();
                        }
                        else
                        {
                            FileName = rawName;
                        }
                    }
                }
            }
        }

        private void WriteContent(byte[] data, int start, int count)
        {
            if (IsFile)
            {
                _binaryWriter.Write(data, start, count);
                _writtenSinceLastSync += count;
                CheckSync();
            }
            else
            {
                Value += Encoding.UTF8.GetString(data, start, count);
            }
        }

        /// <summary>
        /// Takes the last count bytes of the content back out (the CRLF of a boundary found only in the next chunk).
        /// </summary>
        internal void TakeBack(int count)
        {
            if (IsFile)
            {
                _binaryWriter.Flush();
                // The writer is flushed first so buffered bytes reach the stream before its length
                // is cut; the new length is clamped at zero.
                _binaryWriter.BaseStream.SetLength(Math.Max(0, _binaryWriter.BaseStream.Length - count));
            }
            else if (Value != null)
            {
                Value = Value.Substring(0, Math.Max(0, Value.Length - count));
            }
        }

        public void Complete()
        {
            if (_binaryWriter != null)
            {
                _binaryWriter.Close();
            }
            // Nulling the writer makes a second Complete call do nothing.
            _binaryWriter = null;
        }

        private void CheckSync()
        {
            // Syncs only after more than the threshold has accumulated, so uploads below 20 MiB
            // never trigger a commit.
            if (_writtenSinceLastSync <= _SYNC_THRESHOLD)
                return;

            _binaryWriter.Flush();
            // Both the writer and its stream are flushed so the commit covers every written byte.
            _binaryWriter.BaseStream.Flush();
            Sync();
            _writtenSinceLastSync = 0;
        }

        private void Sync()
        {
            PlatformMgr.OsPlatformInterface.CommitFileSystem(true);
        }
    }
}
