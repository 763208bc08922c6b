/*
 * Streams the whole POST body, unparsed, into the request's temp file.
 */
using System;
using System.IO;
using ZalmeMex.Features.Platform;

namespace ZalmeMex.Features.WebSrv
{
    internal class SingleFileParser : PostParserBase
    {
        private readonly BinaryWriter _binaryWriter;

        public SingleFileParser(HttpReq request)
            : base(request)
        {
            // A null or empty temp path throws before any file is opened.
            if (string.IsNullOrEmpty(request.ContentFileTemp))
            {
                throw new ArgumentException("No temp file defined to store request data");
            }

            // FileMode.Create overwrites an existing file. The writer stays open until Complete
            // closes it.
            _binaryWriter = new BinaryWriter(File.Open(request.ContentFileTemp, FileMode.Create));
        }

        public override void Write(byte[] data, int start, int count)
        {
            _binaryWriter.Write(data, start, count);
        }

        public override void Complete()
        {
            _binaryWriter.Close();
        }
    }
}
