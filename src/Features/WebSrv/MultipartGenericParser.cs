/*
 * Multipart parser that passes every chunk to the base boundary scanning, so each part is split
 * the same way.
 */
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.WebSrv
{
    public class MultipartGenericParser : MultipartParserBase
    {
        public MultipartGenericParser(HttpReq request, CompasGlobals globals)
            : base(request, globals)
        {
        }

        public override void Complete()
        {
            BaseComplete();
        }

        public override void Write(byte[] data, int start, int count)
        {
            BaseWrite(data, start, count);
        }
    }
}
