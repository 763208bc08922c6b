/*
 * Base for POST parsers: it keeps the request, and subclasses take body chunks in Write and finish
 * in Complete.
 */
namespace ZalmeMex.Features.WebSrv
{
    public abstract class PostParserBase : IPostParser
    {
        protected HttpReq _request;

        public abstract void Write(byte[] data, int start, int count);

        public abstract void Complete();

        protected PostParserBase(HttpReq request)
        {
            _request = request;
        }
    }
}
