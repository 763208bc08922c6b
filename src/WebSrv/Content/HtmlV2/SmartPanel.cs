/*
 * Builds the HTML for a panel with Bootstrap-style classes around a block of content the caller
 * supplies. The panel has a heading with a title and a small button group, a body div that can be
 * collapsed, and optionally a jQuery script that reloads the body on a timer. Constructors fill
 * the public fields, and callers may set BaseLink, FullScreenUrl, WithPopupFeature or the refresh
 * link afterwards. GetHtmlBlock then renders everything in one pass. ControllerView builds a panel
 * from a registered view delegate and points its refresh link back at that same view.
 */
using System;
using System.Linq;
using System.Text;

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    /// <summary>
    /// Encapsulates a content with a header including a title and buttons 
    /// </summary>
    public class SmartPanel
    {
        public Features.Strings.IStrPtr NamePtr;  // Title 
        public StringBuilder Content;    // Div tag content is here
        /// <summary>
        /// Each panel on a page needs its own DivId. The body's id and the script's Busy,
        /// RefreshDiv and divUpdater names are all built from it.
        /// </summary>
        public string DivId;             // Used to build the id of the content div
        public InfoForResponseGeneration Info;            // User info 

        // Edit button will refer to a different link (by default: Javascript:ModeConfig())
        public string BaseLink;

        // With Edit button 
        public bool WithEdit;

        // With a button to open in full screen 
        public string FullScreenUrl;

        // With a button to open in popup window 
        public bool WithPopupFeature;

        // string link for automatic content updating in DIV tag 
        // Does not work with well in case of Popups or embedded windows (such kind of windows don't allow to autorefresh)
        public string LinkForDynamicRefreshOfTheContent;
        /// <summary>
        /// This value is static, so it is shared by every panel. It is read each time GetHtmlBlock
        /// renders a refresh script.
        /// </summary>
        public static int DynamicRefreshTimeTimeMs = 5000;

        /// <summary>
        /// When this is not null it is written verbatim as the heading and takes priority over
        /// NamePtr.
        /// </summary>
        public string ManualHead = null;

        public SmartPanel(Features.Strings.IStrPtr namePtr, StringBuilder content, InfoForResponseGeneration info)
        {
            NamePtr = namePtr;
            Content = content;
            // Spaces are removed from the title to form the id. For example, "Power Meter" gives
            // DivId "PowerMeter" and a body id of "PowerMeterContent".
            DivId = NamePtr.Str.Replace(" ", "");
            Info = info;
        }

        public SmartPanel(Features.Strings.IStrPtr namePtr, StringBuilder content, string divid, InfoForResponseGeneration info, bool withEdit)
        {
            NamePtr = namePtr;
            Content = content;
            DivId = divid;
            Info = info;
            WithEdit = withEdit;
        }

        /// <summary>
        /// A panel of that title and content div, with no edit button (the Galrotec dashboard's real-time panels).
        /// </summary>
        public SmartPanel(Features.Strings.IStrPtr namePtr, StringBuilder content, string divid, InfoForResponseGeneration info)
            : this(namePtr, content, divid, info, false)
        {
        }

        /// <summary>
        /// This constructor leaves NamePtr null, so the heading comes only from head. A null head
        /// makes GetHtmlBlock return an empty builder.
        /// </summary>
        public SmartPanel(string head, StringBuilder content, string divid, InfoForResponseGeneration info, bool withEdit)
        {
            ManualHead = head;
            Content = content;
            DivId = divid;
            Info = info;
            WithEdit = withEdit;
        }

        public static SmartPanel ControllerView(Monitoring.CompasGlobals compasGlobals, Features.Strings.InternalStr viewLink, Features.Strings.IStrPtr namePtr, InfoForResponseGeneration info, string divId)
        {
            StringBuilder content;
            // An unknown viewLink produces placeholder text and no refresh link, so nothing polls
            // for a view that does not exist.
            if (WebSrv.Content.HtmlV2.HtmlV2Controller.ControllerViewsDelegates.ContainsKey(viewLink))
            {
                content = WebSrv.Content.HtmlV2.HtmlV2Controller.ControllerViewsDelegates[viewLink](compasGlobals, info);
                // The refresh URL reuses the view's string, so each poll fetches the same view
                // through divController.html.
                return new SmartPanel(namePtr, content, divId, info, false) { LinkForDynamicRefreshOfTheContent = "divController.html?view=" + viewLink.Str };
            }
            else
            {
                content = new StringBuilder("View Not Found");
                return new SmartPanel(namePtr, content, divId, info, false);
            }
        }

        public StringBuilder GetHtmlBlock()
        {
            StringBuilder html = new StringBuilder();

            // Nothing is rendered without a title source or a DivId, because the ids and the
            // script below are built from them.
            if ((ManualHead == null && NamePtr == null) || string.IsNullOrEmpty(DivId))
                return html;

            html.Append("<div class = 'panel panel-default'>");
            html.Append("<div class = \"panel-heading\">");
            if(ManualHead != null)
                html.Append(ManualHead);
            else
                html.Append(NamePtr.Translate(Info.Lang));

            html.Append("<div class='btn-group btn-group-xs pull-right'>");
            if (WithPopupFeature)
                html.Append("<a href='#' class='btn btn-default btn-expand'><span class='glyphicon glyphicon-resize-full'></span></a>");
            if (!string.IsNullOrEmpty(FullScreenUrl))
                html.Append("<a href='" + FullScreenUrl + "' class='btn btn-default'><span class='glyphicon glyphicon-fullscreen'></span></a>");
            // The edit button switches modes. Outside config mode it calls ModeConfig, or links to
            // BaseLink plus "&mode=config", which expects BaseLink to already contain a query
            // string. In config mode a red btn-danger button returns either to ModeMonitoring or
            // to the plain BaseLink.
            if (WithEdit)
            {
                if (BaseLink == null)
                {
                    if (!Info.ConfigMode)
                        html.Append("<a href='Javascript:ModeConfig()' class='btn btn-default'><span class='glyphicon glyphicon-edit'></span></a>");
                    else
                        html.Append("<a href='Javascript:ModeMonitoring()' class='btn btn-danger'><span class='glyphicon glyphicon-edit'></span></a>");
                }
                else
                {
                    if (!Info.ConfigMode)
                        html.Append("<a href='" + BaseLink + "&mode=config' class='btn btn-default'><span class='glyphicon glyphicon-edit'></span></a>");
                    else
                        html.Append("<a href='" + BaseLink +  "' class='btn btn-danger'><span class='glyphicon glyphicon-edit'></span></a>");
                }                 
            }
            // The collapse button is always added. It targets DivId + "Content", the same id given
            // to the body div below.
            html.Append("<a href=\"javascript:ReverseDisplay('" + DivId + "Content')\" class='btn btn-default'><span class='glyphicon glyphicon-minus'></span></a>");
            html.Append("</div>");
            html.Append("<div class='clearfix'></div>");
            html.Append("</div>");
            html.Append("<div class ='panel-body' id=\"" + DivId + "Content\">");
            // The content is appended exactly as built by the caller, so it must already be valid
            // HTML.
            html.Append(Content);
            html.Append("</div>");
            html.Append("</div>");
            // While a request is in flight, the Busy flag makes the timer skip that tick, so slow
            // responses do not pile up. A successful response replaces the body's HTML, and an
            // error is logged; both clear the flag. The interval handle is passed to AddTempTimer.
            // For DivId "PowerMeter", this yields BusyPowerMeter, RefreshDivPowerMeter and
            // divUpdaterPowerMeter, polling every 5000 ms by default.
            if (LinkForDynamicRefreshOfTheContent != null)
            {
                html.Append("<script> $(document).ready(function() {" +
                    "var Busy" + DivId + " = false;" +
                    "function RefreshDiv" + DivId + "(){Busy" + DivId + "=true; jQuery.ajax({" +
                    "type: 'GET'," +
                    "url: '" + LinkForDynamicRefreshOfTheContent + "'," +
                    "dataType: 'html'," +

                    "success: function(data) {" +
                    "jQuery('#" + DivId + "Content').html(data);Busy" + DivId + " = false;},error: function(err) {console.log(err);Busy" + DivId + " = false;}" +
                    "})};" +
                    "var divUpdater" + DivId + " = setInterval(function() {if(Busy" + DivId + ") return; RefreshDiv" + DivId + "(); }, " + DynamicRefreshTimeTimeMs + ");AddTempTimer(divUpdater" + DivId + ");" +
                    "});</script>");
            }
            return html;
        }
    }
}
