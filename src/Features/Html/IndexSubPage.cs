/*
 * Defines the base class for sub-pages of an index page, plus one sub-page that renders a
 * changelog. Each sub-page carries a display name, id and glyphicon, writes its navigation bar
 * entry through AppendNavBarLi, and writes its body through Process, which receives the shared
 * globals.
 */
using System.Net;
using System.Text;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using HtmlV2 = ZalmeMex.WebSrv.Content.HtmlV2.HtmlV2;
namespace ZalmeMex.Features.Html
{

    public abstract class IndexSubPage
    {
        /// <summary>
        /// A public field, so callers can switch a sub-page off after it is built; both
        /// constructors set it to true.
        /// </summary>
        public bool Enabled;

        public IStrPtr DisplayName { get; private set; }
        public string InternalId { get; private set; }
        public string Glyphicon { get; private set; }

        /// <summary>
        /// The form the sub-pages call (they pass nothing): enabled, with no name, id or glyphicon.
        /// </summary>
        protected IndexSubPage()
        {
            Enabled = true;
        }

        public IndexSubPage(IStrPtr displayName, string internalId, string glyphicon)
        {
            Enabled = true;
            DisplayName = displayName;
            InternalId = internalId;
            Glyphicon = glyphicon;
        }

        public abstract void Process(ref  StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals);

        public void AppendNavBarLi(ref StringBuilder html, RequestInfo requestInfo, string indexInternalId)
        {
            // The link carries the index page id, the URL-encoded language and this sub-page's id.
            // ActiveIfMatch compares the request's SubPage with InternalId to mark the current
            // entry.
            html.Append("<li" + HtmlV2.ActiveIfMatch(requestInfo.SubPage, InternalId) + "><a href='index.html?page=" + indexInternalId + "&lang=" + WebUtility.UrlEncode(requestInfo.Lang) + "&amp;subpage=" + InternalId + "'><span class='glyphicon " + Glyphicon + "'></span> " + DisplayName.Translate(requestInfo.Lang) + "</a></li>");
        }
    }

    // for Monitoring

    public class IndexSubPageControllerChangelog : IndexSubPage
    {
        public override void Process(ref  StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            html.Append("<div class ='container'><div class = 'row'>");
            // Without a changelog delegate, only a fixed, untranslated notice is shown. Otherwise
            // the delegate is called on each request and its consolidated changelog is rendered.
            if (compasMonitoringGlobals.GetChangelogDelegate == null)
            {

                html.Append("<br><br>Changelog is not available");

            }
            else
            {
                ChangeLog.Changelog curCl = compasMonitoringGlobals.GetChangelogDelegate();
                ChangeLog.Changelog.AppendChangesHtml(html, curCl.GetConsolidatedChangelog());
            }

            html.Append("</div></div>");
        }
    }
}
