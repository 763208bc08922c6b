using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Specific.Galrotec;
using ZalmeMex.Features.Specific.Syneno;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Html
{
    internal static class HtmlV2Dashboards
    {
        /// <summary>
        /// Shared counter behind every dashboard element id. It is static and unsynchronized, so
        /// ids are unique only while pages are built one at a time.
        /// </summary>
        static uint _uidDashBoard;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetUidDashBoard()
        {
            // Pre-increment makes the first id "duid1". A uint wraps to zero after 4294967295
            // calls, and ids then repeat.
            _uidDashBoard++; // pas un id machine, mais on s'en fout
            return "duid" + _uidDashBoard;
        }

        /// <summary>
        /// Appends JavaScript code for dynamically refreshing content using jQuery.
        /// </summary>
        /// <param name="html">The StringBuilder to which the script will be appended.</param>
        /// <param name="pageLink">The URL of the page to be loaded.</param>
        /// <param name="contentId">The HTML element ID where the content will be refreshed.</param>
        /// <param name="period">The interval (in milliseconds) between refreshes.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendJavascriptForDivRefresh(ref StringBuilder html, string pageLink, string contentId, uint period)
        {
            // Append the script tag containing the jQuery code
            html.Append("<script> $(document).ready(function() {" +
                // Define the function to refresh the content
                "function RefreshDiv" + contentId + "(){" +
                "jQuery.ajax({type: 'GET',url: '" + pageLink + "',dataType: 'html'," +
                "success: function(data) {jQuery('#" + contentId + "').html(data);}," +
                "error: function(err) {console.log(err);}})};" +
                // Set an interval to repeatedly call the refresh function
                "var divUpdater" + contentId + " = setInterval(function() { RefreshDiv" + contentId + "(); }, " + period + ");" +
                "});</script>");
        }

        /// <summary>
        /// Appends the standard dashboard layout with equipment panels and data summaries.
        /// </summary>
        /// <param name="html">The StringBuilder to which the dashboard will be appended.</param>
        /// <param name="requestInfo">The current request information.</param>
        /// <param name="compasMonitoringGlobals">The global Compas monitoring state.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboardStandard(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            // Start the container div
            html.Append("<div class ='container'>");
            // Collects panels that are not Site or EnergySystem, so they can be laid out together
            // in a grid after both loops.
            List<SmartPanel> smartPanels = new List<SmartPanel>(); // list of all panels

            // Returns before any markup that closes the container, so the opened div is left
            // unclosed when there is no site.
            if(compasMonitoringGlobals.Site == null)
            {
                return;
            }

            // Loop through all equipment in the site and display them in the dashboard if they are flagged to do this
            List<Equipment> equList = compasMonitoringGlobals.SiteMgr.GetListOfEquipmentOrderedAsTree(); 
            // The tree order from the site manager decides the order in which panels appear.
            foreach (Equipment equ in equList)
            {
                // Display iframe
                if (equ.StdInfo.DisplayInDashboard)
                {
                    string uidDashBoard = GetUidDashBoard();

                    HtmlV2Site.IframeInfo iframe;

                    // A DC system whose rectifier proxy has no MCU model gets no iframe, so it
                    // gets no panel in this loop. Its chart and summary are still added below.
                    if(equ is DcSystem dcSystem && dcSystem.Proxy is Devices.CanOpen.Landatra.ProxyDcSystemRectCar proxyDc && proxyDc.McuModel == null)
                    {
                        // No iframe is set in the case of environment wihtout inverter, we don't want MCU content for this
                        iframe = null;
                    }
                    else
                    {
                        // The "Content" suffix keeps the iframe id apart from the panel's own uid.
                        iframe = HtmlV2Site.GetIframe(equ, uidDashBoard + "Content");
                    }

                    if (iframe != null)
                    {
                        StringBuilder title = new StringBuilder(iframe.Iframe);
                        SmartPanel smartPanel1 = new SmartPanel(ButtonForEqu(equ, requestInfo), title, uidDashBoard, requestInfo, false) { FullScreenUrl = iframe.Url, WithPopupFeature = true };
                        // Site and energy-system panels each take a full row of their own, ahead
                        // of the grid built from the collected panels.
                        if(equ is Site || equ is EnergySystem)
                        {
                            html.Append("<div class='row'>");
                            html.Append(smartPanel1.GetHtmlBlock());
                            html.Append("</div>");
                        }
                        else
                        {
                            smartPanels.Add(smartPanel1);
                        }
                    }
                }
            }

            // Loop again and display data summary
            foreach (Equipment equ in equList)
            {
                // Second pass over the same list, so every chart panel comes after every equipment
                // panel in the grid.
                if (equ.StdInfo.DisplayInDashboard && equ.DataRecordIdsToDisplayInDashboard.Count > 0)
                {
                    List<Elements.ElementData> listDatas = new List<Elements.ElementData>();
                    foreach (uint dataId in equ.DataRecordIdsToDisplayInDashboard)
                    {
                        // Ids not present in TableData are skipped without an error. If none
                        // match, no chart panel is built.
                        if (equ.TableData.Contains(dataId))
                        {
                            listDatas.Add(equ.TableData[dataId]);
                        }
                    }

                    // Display chart for elementsData
                    if (listDatas.Count > 0)
                    {
                        string uidDashBoard = GetUidDashBoard();
                        StringBuilder sbTitleDashboard = new StringBuilder();
                        // The chart refreshes every 5000 ms and gets its own fresh uid, so two
                        // charts never share an element id.
                        HtmlV2Site.AppendChartForElementData(listDatas, sbTitleDashboard, "second", uidDashBoard + "ChartDashboard", false, 5000, true);
                        smartPanels.Add(new SmartPanel(ButtonForEqu(equ,requestInfo), sbTitleDashboard, uidDashBoard, requestInfo, false) { WithPopupFeature = true });
                    }
                }
            }


            // Lays out the collected panels two per row.
            HtmlV2.AppendPanelsInContainer(ref html, smartPanels, 2);

            // Display summaries
            AppendSummaries(ref html, requestInfo, equList, 4);

            // Close container
            html.Append("</div>");
        }

        /// <summary>
        /// Appends the dashboard view, using a custom dashboard if available, otherwise the standard layout.
        /// </summary>
        /// <param name="html">The StringBuilder to which the dashboard will be appended.</param>
        /// <param name="requestInfo">The current request information.</param>
        /// <param name="compasMonitoringGlobals">The global Compas monitoring state.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboard(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            if (compasMonitoringGlobals.ContentMgr.Dashboard != null)
            {
                compasMonitoringGlobals.ContentMgr.Dashboard(ref html, requestInfo, compasMonitoringGlobals);
            }
            else
            {
                AppendDashboardStandard(ref html, requestInfo, compasMonitoringGlobals);
            }
        }

        /// <summary>
        /// Returns an HTML button linking to the specified equipment's page in the Compas UI.
        /// </summary>
        /// <param name="equ">The equipment to link to.</param>
        /// <param name="requestInfo">The current request information.</param>
        /// <returns>An HTML string representing the equipment button.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string ButtonForEqu(Equipment equ, RequestInfo requestInfo)
        {
            // If the equipment is not present, draw an horizontal line on it
            string styleHrLine = "";
            if (!equ.Present)
            {
                styleHrLine = " style='text-decoration:line-through'";
            }

            // Construct the button HTML with a link to the equipment view, using path, language, and status styling
            string btn =
                "<a class='btn btn-sm btn-tree " + HtmlV2Generic.GetBtnStyleForSeverityType(equ.MyAlarmSeverityType) + "' " + styleHrLine + " href=\"index.html?page=site&amp;equPath=" + equ.GetAbolutePath() + "&lang=" + requestInfo.Lang + "\">"
                + equ.StdInfo.DisplayName.Translate(requestInfo.Lang) + " (" + equ.Id.ToString(StringMgr.TheCultureInfo) + ")"
                + EquHtmlHelper.ShortDescriptionIfExist(equ)
                + "</a>";

            // The equipment path and language go into the href unencoded, so characters in them
            // that are special in URLs are passed through as they are.
            return btn;
        }

        /// <summary>
        /// Appends summary HTML blocks for a list of equipment with configurable column sizes.
        /// </summary>
        /// <param name="html">The StringBuilder to which summaries will be appended.</param>
        /// <param name="requestInfo">The current request information.</param>
        /// <param name="list">List of equipment whose summaries should be appended.</param>
        /// <param name="md">The number of bootstrap grid columns for the summary blocks.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendSummaries(ref StringBuilder html, RequestInfo requestInfo, List<Equipment> list, uint md)
        {
            // All summaries share one row. With md=4 that fits three per line, and Bootstrap wraps
            // any extras.
            html.Append("<div class='row'>");
            foreach (Equipment equ in list)
            {
                if (equ.StdInfo.DisplayInDashboard)
                {
                    html.Append("<div class='col-md-" + md.ToString(CultureInfo.InvariantCulture) + "'>");
                    StringBuilder title = new StringBuilder();
                    HtmlV2Site.AppendDashboardSummaryForEqu(equ, ref title, requestInfo);
                    // Each summary reloads itself from divEqu.html with the EquSummary view. The
                    // URL uses FullPath, while the button uses GetAbolutePath.
                    SmartPanel smartPanel2 = new SmartPanel(ButtonForEqu(equ, requestInfo), title, GetUidDashBoard(), requestInfo, false) { LinkForDynamicRefreshOfTheContent = "divEqu.html?equPath=" + equ.FullPath + "&view=" + InternalStr.IntStrViews.EquSummary.Str };
                    StringBuilder html2 = smartPanel2.GetHtmlBlock();
                    html.Append(html2);
                    html.Append("</div>");
                }
            }
            html.Append("</div>");
        }

        /// <summary>
        /// Serves the inner HTML of named dashboard blocks, looked up by the "id" hash entry. An
        /// unknown id or a missing id both produce the same "DIV NOT FOUND" text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashDiv(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            // Checking Contains first avoids a missing key. The cast assumes the stored value is a
            // string.
            if (requestInfo.Hash.Contains("id"))
            {
                string hashId = (string)requestInfo.Hash["id"];
                switch (hashId)
                {
                    case "DashGalrotecSummary":
                        HtmlV2DashboardGalrotec.AppendGalrotecSummary(ref html, requestInfo, compasMonitoringGlobals);
                        break;
                    case "DashSynenoSummary":
                        HtmlV2DashboardSyneno.AppendSynenoSummary(ref html, requestInfo, compasMonitoringGlobals);
                        break;
                    case "DashSynenoSummaryLoad":
                        HtmlV2DashboardSyneno.AppendSynenoSummaryLoad(ref html, requestInfo, compasMonitoringGlobals);
                        break;
                    default:
                        html.Append("DIV NOT FOUND");
                        break;
                }
            }
            else
            {
                html.Append("DIV NOT FOUND");
            }
        }

    }
}
