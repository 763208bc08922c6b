/*
 * Builds the dashboard and its refreshable fragments as HTML by appending markup to a caller's
 * StringBuilder. AppendDashboard chooses a licence-specific dashboard and otherwise falls back to
 * AppendDashboardStandard. The standard dashboard walks the tree-ordered equipment list three
 * times: once for iframe panels, once for chart panels, and once for a row of summary panels.
 * Panel ids come from a static counter shared by every call. AppendDashDiv serves named fragments
 * by id so that pages can fetch a single block again later.
 */
#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Registration;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;

#endregion

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    internal static class HtmlV2Dashboards
    {
        #region Variables

        /// <summary>
        /// Shared by all calls and changed only by GetUidDashBoard, so ids keep increasing for as
        /// long as the process runs and are never reset here.
        /// </summary>
        private static uint _uidDashBoard;

        #endregion

        #region GetUidDashBoard

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetUidDashBoard()
        {
            // The counter is incremented before it is read, so the first id returned is "duid1"
            // and no two calls get the same id until the counter wraps.
            _uidDashBoard++;
            return "duid" + _uidDashBoard;
        }

        #endregion

        #region AppendJavascriptForDivRefresh

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendJavascriptForDivRefresh(ref StringBuilder html, string pageLink, string contentId,
                                                         uint period)
        {
            // The script names a function and an interval variable after contentId, so contentId
            // must be usable both in a JavaScript identifier and in a jQuery id selector. Every
            // period milliseconds it fetches pageLink with a GET request and replaces the inner
            // HTML of that element, logging any error to the console. Because setInterval does not
            // fire at once, the first refresh happens only after one period.
            html.Append("<script> $(document).ready(function() {" +
                        "function RefreshDiv" + contentId + "(){jQuery.ajax({type: 'GET',url: '" + pageLink +
                        "',dataType: 'html',success: function(data) {jQuery('#" + contentId +
                        "').html(data);},error: function(err) {console.log(err);}})};var divUpdater" + contentId +
                        " = setInterval(function() { RefreshDiv" + contentId + "(); }, " + period +
                        ");});</script>");
        }

        #endregion

        #region HtmlV2Dashboards Standard

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboardStandard(ref StringBuilder html, InfoForResponseGeneration info,
                                                   CompasGlobals compasMonitoringGlobals)
        {
            html.Append("<div class ='container'>");

            var list = new List<SmartPanel>();
            // When there is no site, nothing after the opening container tag is written.
            if (compasMonitoringGlobals.Site == null)
            {
                return;
            }

            // The same ordered list feeds both panel passes and AppendSummaries, so every section
            // shows equipment in the same order.
            var dataList = compasMonitoringGlobals.Devices.GetListOfEquipmentOrderedAsTree();

            foreach (var equipment in dataList)
            {
                if (equipment.StdInfo.DisplayInDashboard)
                {
                    var uidContent = GetUidDashBoard();
                    var dcSystem = equipment as DcSystem;
                    // A DC system that has a car proxy with no MCU model gets no iframe panel. All
                    // other equipment asks GetIframe, and a null result also skips the panel. The
                    // iframe targets the element with id uidContent + "Content".
                    var iframeInfo = dcSystem != null && dcSystem.ProxyDCSystemCar != null &&
                                     dcSystem.ProxyDCSystemCar.McuModel == null
                                         ? null
                                         : HtmlV2Site.GetIframe(equipment, uidContent + "Content");
                    if (iframeInfo != null)
                    {
                        var strb = new StringBuilder(iframeInfo.Iframe);
                        var smartPanel = new SmartPanel(ButtonForEqu(equipment, info), strb, uidContent, info, false)
                        {
                            FullScreenUrl = iframeInfo.Url, WithPopupFeature = true
                        };
                        // A Site panel is written straight away in a full-width row. Every other
                        // panel waits in list and is laid out later in the grid.
                        if (equipment is Site)
                        {
                            html.Append("<div class='row'>");
                            html.Append(smartPanel.GetHtmlBlock());
                            html.Append("</div>");
                        }
                        else
                        {
                            list.Add(smartPanel);
                        }
                    }
                }
            }

            foreach (var equ in dataList)
            {
                // Record ids missing from TableData are skipped silently. If none of them match,
                // no chart panel is added and no uid is used.
                if (equ.StdInfo.DisplayInDashboard && equ.DataRecordIdsToDisplayInDashboard.Count != 0)
                {
                    var elementDataList = new List<ElementData>();
                    foreach (var recordId in equ.DataRecordIdsToDisplayInDashboard)
                    {
                        if (equ.TableData.Contains(recordId))
                        {
                            elementDataList.Add(equ.TableData[recordId]);
                        }
                    }

                    if (elementDataList.Count > 0)
                    {
                        var uidContent = GetUidDashBoard();
                        var strb = new StringBuilder();
                        // The chart is rendered into its own builder with the element id
                        // uidContent + "ChartDashboard", so each chart id comes from a fresh uid.
                        HtmlV2Site.AppendChartForElementData(elementDataList, strb, "second",
                                                             uidContent + "ChartDashboard", false, 5000, true);

                        var smartPanel = new SmartPanel(ButtonForEqu(equ, info), strb, uidContent, info, false)
                        {WithPopupFeature = true};
                        list.Add(smartPanel);
                    }
                }
            }

            // All iframe panels come before all chart panels in list, because the first pass
            // finishes before the second pass starts.
            HtmlV2.AppendPanelsInContainer(ref html, list, 2);

            // With md set to 4, each summary gets col-md-4, which places three summaries per row
            // in the 12-column Bootstrap grid.
            AppendSummaries(ref html, info, dataList, 4);
            html.Append("</div>");
        }

        #endregion

        #region AppendDashboard

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboard(ref StringBuilder html, InfoForResponseGeneration info,
                                           CompasGlobals compasMonitoringGlobals)
        {
            // Galrotec is checked first, so a licence with both options gets the Galrotec dashboard.
            if (compasMonitoringGlobals.MyLicense.HasOption(LicInfo.Galrotec))
            {
                HtmlV2DashboardGalrotec.AppendDashboardGalrotec(ref html, info, compasMonitoringGlobals);
            }
            else if (compasMonitoringGlobals.MyLicense.HasOption(LicInfo.Syneno))
            {
                HtmlV2DashboardSyneno.AppendDashboardSyneno(ref html, info, compasMonitoringGlobals);
            }
            else
            {
                // Used when the licence has neither the Galrotec nor the Syneno option.
                AppendDashboardStandard(ref html, info, compasMonitoringGlobals);
            }
        }

        #endregion

        #region HtmlV2Dashboards Tools

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ButtonForEqu(Equipment equ, InfoForResponseGeneration info)
        {
            var textDecorationLineThrought = "";

            // Equipment that is not present keeps its link, but the label is drawn struck through.
            if (!equ.Present)
            {
                textDecorationLineThrought = " style='text-decoration:line-through'";
            }
            // The link opens the site page for this equipment. The button colour class comes from
            // the equipment's alarm severity. The label is the translated display name, then the
            // id in parentheses, then the short description if there is one.
            var button = "<a class='btn btn-sm btn-tree " + HtmlV2Generic.GetBtnStyleForSeverityType(equ.MyAlarmSeverityType) + "' " +
                              textDecorationLineThrought + " href=\"index.html?page=site&amp;equPath=" + equ.GetAbolutePath() +
                              "&lang=" + WebUtility.UrlEncode(Convert.ToString(info.Lang, CultureInfo.InvariantCulture)) + "\">" +
                              StrPtr.Translate(equ.StdInfo.DisplayName, info.Lang) + " (" + equ.Id.ToString(CompasStaticVars.TheCultureInfo) + ")" + EquHtmlHelper.ShortDescriptionIfExist(equ) + "</a>";
            
            return button;
        }

        #endregion

        #region AppendSummaries

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendSummaries(ref StringBuilder html, InfoForResponseGeneration info,
                                           List<Equipment> list, uint md)
        {
            html.Append("<div class='row'>");
            foreach (var equipment in list)
            {
                if (equipment.StdInfo.DisplayInDashboard)
                {
                    // md is the Bootstrap column span out of 12, written with the invariant
                    // culture so the class name is always digits.
                    html.Append("<div class='col-md-" + md.ToString(CultureInfo.InvariantCulture) + "'>");
                    var strb = new StringBuilder();
                    HtmlV2Site.AppendDashboardSummaryForEqu(equipment, ref strb, info);

                    // Each summary uses a fresh uid, and its content can be reloaded from
                    // divEqu.html with the EquSummary view. That URL uses FullPath, while the
                    // header link uses GetAbolutePath.
                    var smartPanel = new SmartPanel(ButtonForEqu(equipment, info), strb, GetUidDashBoard(), info, false)
                    {
                        LinkForDynamicRefreshOfTheContent =
                            "divEqu.html?equPath=" + equipment.FullPath + "&view=" +
                            InternalStr.IntStrViews.EquSummary.Str
                    };

                    var htmlBlock = smartPanel.GetHtmlBlock();
                    html.Append(htmlBlock);

                    html.Append("</div>");
                }
            }
            html.Append("</div>");
        }

        #endregion

        #region AppendDashDiv

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashDiv(ref StringBuilder html, InfoForResponseGeneration info,
                                         CompasGlobals compasMonitoringGlobals)
        {
            // The "id" entry of the request hash picks the fragment. A missing or unknown id
            // writes the plain text "DIV NOT FOUND" in place of markup.
            if (info.Hash.Contains("id"))
            {
                // The value must be a string for this cast to succeed. A null value passes the
                // cast and falls to the default case of the switch.
                var divId = (string) info.Hash["id"];
                switch (divId)
                {
                    case "DashGalrotecSummary":
                        HtmlV2DashboardGalrotec.AppendGalrotecSummary(ref html, info, compasMonitoringGlobals);
                        break;
                    case "DashSynenoSummary":
                        HtmlV2DashboardSyneno.AppendSynenoSummary(ref html, info, compasMonitoringGlobals);
                        break;
                    case "DashSynenoSummaryLoad":
                        HtmlV2DashboardSyneno.AppendSynenoSummaryLoad(ref html, info, compasMonitoringGlobals);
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

        #endregion
    }
}
