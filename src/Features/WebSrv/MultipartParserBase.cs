using System;
using System.Text;
using ZalmeMex.Collections;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.WebSrv
{
    public abstract class MultipartParserBase : PostParserBase
    {
        protected readonly CompasGlobals _globals;
        protected readonly byte[] _boundary;
        protected MultipartEntry _actualEntry;

        protected MultipartParserBase(HttpReq request, CompasGlobals globals)
            : base(request)
        {
            if (!request.IsMultipartPost)
            {
                throw new ArgumentException("Request is not a multipart/form-data");
            }
            _boundary = Encoding.ASCII.GetBytes("--" + _request.Boundary);
            _globals = globals;
        }

        public void BaseComplete()
        {
            if (_actualEntry != null)
            {
                _actualEntry.Complete();
                _request.MultipartData.Add(_actualEntry);
            }
        }

        protected void BaseWrite(byte[] data, int start, int count)
        {
            int boundaryIndex = data.GetIndexOf(_boundary, start, count);
            if (boundaryIndex < 0 && _actualEntry != null)
            {
                //no boundary in our data, it all belongs to the current entry
                _actualEntry.Write(data, start, count);
                return;
            }
            if (boundaryIndex < 0)
            {
                //no boundary and no open entry, nothing to collect
                return;
            }
            if (_actualEntry != null)
            {
                // A boundary at the start of this chunk: the CRLF before it ended the previous chunk and is in the entry already.
                if (boundaryIndex - start < 2)
                {
                    _actualEntry.TakeBack(2 - (boundaryIndex - start));
                }
                _actualEntry.Write(data, start, boundaryIndex - start - 2);
                CompleteEntry();
            }
            //find if we have another multipart entry
            int end = start + count;
            int index = boundaryIndex + _boundary.Length + 2;
            if (data.Length <= index || index >= end) return;
            //we got one !
            if (data[index - 2] == '-' && data[index - 1] == '-')
            {
                // This means it is the end of the multipart body Content-Type: multipart/form-data; boundary=bounVaLWYK27eGZTZGs
                //	--bounVaLWYK27eGZTZGs--
                return;
            }
            _actualEntry = new MultipartEntry(_globals);
            Write(data, index, end - index);
        }

        protected void CompleteEntry()
        {
            _actualEntry.Complete();
            _request.MultipartData.Add(_actualEntry);
            _actualEntry = null;
        }
    }
}
