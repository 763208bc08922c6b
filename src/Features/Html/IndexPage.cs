using System.Text;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Html
{
    /// <summary>
    /// A page of the Features index (index.html?page=...): it writes its HTML for a request, with
    /// the globals it reads.
    /// </summary>
    public abstract class IndexPage
    {
        public CompasGlobals CompasGlobals;

        public abstract void Process(ref StringBuilder html, RequestInfo requestInfo);
    }
}
