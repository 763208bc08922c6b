/*
 * Builds the HTML for a tabbed dashboard with real-time, records, configuration and
 * advanced-configuration subpages, appending it to a StringBuilder the caller supplies.
 * AppendDashboardGalrotec picks one of four page builders from requestInfo.SubPage. Each builder
 * makes a GalrotecInfo from the globals, opens a container div, writes the tab bar from
 * AppendGalrotecTabs, and adds SmartPanel blocks whose content comes from the table builders
 * further down. Track circuits are handled as twelve slots: indices 0–5 come from
 * Sp151.CvsGalrotec and 6–11 from Sp1512.CvsGalrotec, and rows display the slot as i+1. The
 * real-time page also emits jQuery script that reloads its charts when checkboxes and period radio
 * buttons change.
 */
using ZalmeMex.Elements;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Html;
using ZalmeMex.Features.SiteMgr;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Specific.Galrotec
{
    /// <summary>
    /// HtmlV2DashboardGalrotec static class contains only static method used to generate Html code for Dashboard customized for Galrotec userinterface
    /// </summary>
    internal static class HtmlV2DashboardGalrotec
    {
        /// <summary>
        /// Public method called by webserver import class HtmlV2Pages to AppendDashboardGalrotec
        /// </summary>
        /// <param name="html"></param>
        /// <param name="requestInfo"></param>
        /// <param name="compasMonitoringGlobals"></param>
        public static void AppendDashboardGalrotecAdvancedConfiguration(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            // The advanced page builds its own GalrotecInfo and, unlike the live and records pages,
            // does not check the sensor count first.
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);
            // Handed to AppendPanelsInContainer below with a one-column layout, after the
            // SmartPanel block has already been written through
            // AppendListOfStringBuilderIn2Columns.
            var panels = new List<SmartPanel>();
            // This container div must be closed by the final Append("</div>") below, after every
            // panel has been written.
            html.Append("<div class ='container'>");
            // Passing Subpages.AdvancedConfiguration makes GalrotecTabIsActive mark the fourth tab
            // as active.
            AppendGalrotecTabs(ref html, Subpages.AdvancedConfiguration, requestInfo.Lang);
            //String of link to configuration page
            String linkToConfig = "index.html?page=dashboard&amp;subpage=" + Subpages.AdvancedConfiguration + "&lang=" + WebUtility.UrlEncode(requestInfo.Lang);
            // The list holds one block only, so the two-column helper gets a single panel to lay
            // out.
            var lstCol = new List<StringBuilder>();
            // GetAdvancedConfigurationTable may return a table with an empty body when neither the
            // advanced config nor the site proxy is present; the panel is still shown.
            var strSummary1 = GetAdvancedConfigurationTable(ainfo, requestInfo, compasMonitoringGlobals);
            // The panel id "gi" is the same id used by the General Information panel on the
            // configuration page. BaseLink brings the user back to this subpage.
            var smartPanel1 = new SmartPanel(InternalStr.New("Advanced Configuration"), strSummary1, "gi", requestInfo, true) { BaseLink = linkToConfig };
            // GetHtmlBlock turns the panel into HTML now, so any later change to smartPanel1 would
            // not reach the page.
            lstCol.Add(smartPanel1.GetHtmlBlock());
            // The final false argument is passed through unchanged; its meaning sits in
            // HtmlV2Generic.
            HtmlV2Generic.AppendListOfStringBuilderIn2Columns(lstCol, ref html, false);
            // Appends whatever is in panels inside a one-column container.
            HtmlV2.AppendPanelsInContainer(ref html, panels, 1);
            // Closes the container div opened at the start of the method.
            html.Append("</div>");
        }

        /// <summary>
        /// Public method called by webserver import class HtmlV2Pages to AppendDashboardGalrotec
        /// </summary>
        /// <param name="html"></param>
        /// <param name="requestInfo"></param>
        /// <param name="compasMonitoringGlobals"></param>
        public static void AppendDashboardGalrotecConfiguration(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            // Passed to AppendPanelsInContainer at the end with one column, whether or not Sp151
            // exists.
            var panels = new List<SmartPanel>();
            // The container is opened before the Sp151 check, so the tab bar and an empty
            // container are written even when no device data exists.
            html.Append("<div class ='container'>");
            // Subpages.Configuration makes the third tab render as active.
            AppendGalrotecTabs(ref html, Subpages.Configuration, requestInfo.Lang);
            //list of smart panels
            var lstCol = new List<StringBuilder>();
            //Galrotec device information
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);
            // Without Sp151 no panels are built, and the page shows only the tab bar.
            if (ainfo.Sp151 != null)
            {
                //String of link to configuration page
                String linkToConfig = "index.html?page=dashboard&amp;subpage=" + Subpages.Configuration + "&lang=" + WebUtility.UrlEncode(requestInfo.Lang);

                // General Information: site group labels and values. Because SubPage is
                // Configuration here, GetLineInformationTable leaves out the temperature and
                // humidity rows.
                var strSummary1 = GetLineInformationTable(ainfo, requestInfo);
                // Every panel on this page shares linkToConfig as its BaseLink, so panel links
                // return to the configuration subpage.
                var smartPanel1 = new SmartPanel(InternalStr.New("General Information"), strSummary1, "gi", requestInfo, true) { BaseLink = linkToConfig };
                lstCol.Add(smartPanel1.GetHtmlBlock());
                
                // Lists name, techno post and INES id for each slot, including disabled circuits,
                // because this is the configuration subpage.
                var strSummary2 = GetCvDescInformationTable(ainfo, requestInfo);
                // The panel ids "gi", "cvinf", "cvi" and "cvac" must stay distinct within the
                // page, since each identifies its own panel block.
                var smartPanel2 = new SmartPanel(CStr.CStrSpecAlst.TrackCircuitIdConfiguration, strSummary2, "cvinf", requestInfo, true) { BaseLink = linkToConfig };
                lstCol.Add(smartPanel2.GetHtmlBlock());

                // In configuration mode GetCvInformationTable shows editable Mode and Tc Status
                // columns and leaves out the live RX/TX/alarm columns.
                var strSummary3 = GetCvInformationTable(ainfo, requestInfo);
                // Track circuits configuration panel, added as the third block in lstCol.
                var smartPanel3 = new SmartPanel(CStr.CStrSpecAlst.TrackCircuitsConfiguration, strSummary3, "cvi", requestInfo, true) { BaseLink = linkToConfig };
                // The order of lstCol sets the order in which the panels are spread over the two
                // columns.
                lstCol.Add(smartPanel3.GetHtmlBlock());

                //only static with configuration mode
                if (requestInfo.SubPage == Subpages.Configuration && ainfo.Sp151 != null)
                {
                    // The alarm severity and delay table is added only when the request's subpage
                    // is Configuration; GetCvAlarmConfigTable indexes Sp151 directly, so Sp151
                    // must be non-null here.
                    var strSummary6 = GetCvAlarmConfigTable(ainfo, requestInfo);
                    // Uses its own panel id "cvac" so it stays separate from the other three
                    // panels.
                    var smartPanel6 = new SmartPanel(CStr.CStrSpecAlst.TrackCircuitsAlarmConfiguration, strSummary6, "cvac", requestInfo, true) { BaseLink = linkToConfig };
                    // Added last, so it follows the three information panels in the column layout.
                    lstCol.Add(smartPanel6.GetHtmlBlock());
                }
                // Writes all collected blocks as two columns straight into html, inside the
                // container opened above.
                HtmlV2Generic.AppendListOfStringBuilderIn2Columns(lstCol, ref html, false);

            }
            // Runs even when Sp151 is null, so the container gets its one-column panel area in
            // every case.
            HtmlV2.AppendPanelsInContainer(ref html, panels, 1);
            // Closes the container div opened near the top of the method.
            html.Append("</div>");
        }

        /// <summary>
        /// Method used to compare str with mode
        /// </summary>
        /// <param name="str"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        private static string GalrotecTabIsActive(string str, string mode)
        {
            // C# string == compares values with ordinal rules. Example: the real-time page passes
            // "" as subpage, so GalrotecTabIsActive("", "") returns the active class for the Real
            // Time View tab only.
            if (str == mode)
                return " class=\"active\"";
            // Every tab that does not match gets no class attribute, so exactly one tab is
            // highlighted when subpage equals one of the four tab keys.
            return "";
        }

        /// <summary>
        /// AppendGalrotecTabs is the method used to append tabs for every Galrotec mode on html page header
        /// </summary>
        /// <param name="html"></param>
        /// <param name="subpage"></param>
        public static void AppendGalrotecTabs(ref StringBuilder html, string subpage, string lang)
        {
            // The language is URL-encoded once and reused in every tab link that carries it.
            var encodedLang = WebUtility.UrlEncode(lang);
            // Bootstrap grid row: tabs in the left half, logo in the right half.
            html.Append("<div class = 'row'>");
            // Left half-width column holding the tab list.
            html.Append("<div class='col-md-6'>");
            // Bootstrap nav-tabs list; each li below becomes one tab.
            html.Append("<ul class='nav nav-tabs'>");
            //By default, no specific subpage is called
            html.Append("<li" + GalrotecTabIsActive("", subpage) + "><a href='index.html?page=dashboard'>Real Time View</a></li>");
            // &amp; is the HTML-escaped ampersand, needed because the URL sits inside an href
            // attribute.
            html.Append("<li" + GalrotecTabIsActive(Subpages.Records, subpage) + "><a href='index.html?page=dashboard&amp;subpage=" + Subpages.Records + "&lang=" + encodedLang + "'>Records</a></li>");
            // Configuration tab; active when subpage equals Subpages.Configuration.
            html.Append("<li" + GalrotecTabIsActive(Subpages.Configuration, subpage) + "><a href='index.html?page=dashboard&amp;subpage=" + Subpages.Configuration + "&lang=" + encodedLang + "'>Configuration</a></li>");
            // Advanced Configuration tab; its link uses the same subpage key that
            // AppendDashboardGalrotec dispatches on.
            html.Append("<li" + GalrotecTabIsActive(Subpages.AdvancedConfiguration, subpage) + "><a href='index.html?page=dashboard&amp;subpage=" + Subpages.AdvancedConfiguration + "&lang=" + encodedLang + "'>Advanced Configuration</a></li>");
            // Closes the tab list before the second column opens.
            html.Append("</ul>");
            // Closes the left column.
            html.Append("</div>");
            // Right half-width column, used only for the logo.
            html.Append("<div class='col-md-6'>");
            // Static logo image served from images/, with fixed height and width attributes.
            html.Append("<img class='right' src='images/logoGalrotecAlpha.png'  height=67 width=400 alt = 'Galrotec Logo'>");
            // Closes the right column.
            html.Append("</div>");
            // Closes the row opened at the start; callers append panels after this.
            html.Append("</div>");
        }

        /// <summary>
        /// Method for subpage RealTime
        /// Used to defined all smartpanels composing the subpage
        /// Two Reatime smarpanel exists, one with current alarm
        /// In this case, it provides also all charts of raw data
        /// </summary>
        /// <param name="html"></param>
        /// <param name="requestInfo"></param>
        /// <param name="compasMonitoringGlobals"></param>
        public static void AppendDashboardGalrotecSubPageRealTime(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            //actualize the list of components
            var panels = new List<SmartPanel>();

            //check if unit is healthy, if not, return empty dahsboard
            if (compasMonitoringGlobals.Site.DicoOfSensorsAndActuators.Count == 0)
                return;
            //Galrotec device information
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);
            // When Sp151 is null, no panels are built, but the tab bar and an empty container are
            // still written below.
            if (ainfo.Sp151 != null)
            {
                //String of unique ids of charts
                var uidTempHumidityChart = HtmlV2Site.GetUidChart();
                // Each chart gets its own uid, and the generated script builds per-chart
                // JavaScript variable and function names from it, so the three uids must be
                // different.
                var uidTxChart = HtmlV2Site.GetUidChart();
                // Uid for the Rx chart, which is tied to the Rx path array built in the script
                // below.
                var uidRxChart = HtmlV2Site.GetUidChart();

                // AppendGalrotecSummary builds a second GalrotecInfo of its own and stacks the
                // line, circuit and reference tables in this builder.
                var strSummary = new StringBuilder();
                // Because SubPage is not Configuration here, the summary includes temperature and
                // humidity rows and the live RX/TX/alarm columns, and leaves out the alarm-config
                // table.
                AppendGalrotecSummary(ref strSummary, requestInfo, compasMonitoringGlobals);

                //RealTime
                var smartPanel1 = new SmartPanel(CStr.CStrGeneric.RealTimeData, strSummary, "DashGalrotecSummary", requestInfo, false);
                // The refresh URL id and the target content id follow the DashGalrotecSummary panel
                // id above. Keep all three in step if the panel is renamed.
                IndexPageDashboard.AppendJavascriptForDivRefresh(ref strSummary, "dashDiv.html?id=DashGalrotecSummary", "DashGalrotecSummaryContent", 5000);
                
                // First panel on the page; with a two-column layout it sits beside the charts
                // panel.
                panels.Add(smartPanel1);

                // lstElements and lstElementsTx grow together, one Rx voltage and one Tx level for
                // each non-disabled circuit, with Sp151 first and then Sp1512. Index t in both
                // lists therefore refers to the same circuit.
                var lstElements = new List<ElementData>();
                // Tx list, kept parallel to lstElements.
                var lstElementsTx = new List<ElementData>();

                // Disabled circuits are left out of both lists, so they get no chart path.
                foreach (var cv in ainfo.Sp151.CvsGalrotec)
                    if (cv.Mode != LinkableTcGalrotec.TcMode.Disabled)
                    {
                        // Rx voltage and Tx level are added as a pair so the two lists stay the
                        // same length.
                        lstElements.Add(cv.EdRxVoltage);
                        // Tx entry added alongside the Rx entry for the same circuit.
                        lstElementsTx.Add(cv.EdTxLevel);
                    }
                // Sp1512 is optional; without it only the Sp151 circuits are charted.
                if (ainfo.Sp1512 != null)
                    foreach (var cv in ainfo.Sp1512.CvsGalrotec)
                        if (cv.Mode != LinkableTcGalrotec.TcMode.Disabled)
                        {
                            // Same pairing for the second group, appended after all Sp151 entries.
                            lstElements.Add(cv.EdRxVoltage);
                            // Tx entry for the same Sp1512 circuit.
                            lstElementsTx.Add(cv.EdTxLevel);
                        }

                //RxSumary Panel: main table with active alarm per tc
                var strSummary2 = new StringBuilder();

                // Bootstrap radio group that picks the chart period. The ids pSecond to pDelta are
                // read by the radio change handler in the script below.
                strSummary2.Append("<div class='btn-group btn-sm btn-group-justified' data-toggle='buttons'>");
                // Second is preselected, matching the "second" period given to every chart when it
                // is first emitted.
                strSummary2.Append("<label class='btn btn-default btn-sm active'><input type='radio' name='options' id='pSecond'>Second</label>");
                // Minute period option, handled by id in the radio change handler.
                strSummary2.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pMinute'>Minute</label>");
                // Hour period option.
                strSummary2.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pHour'>Hour</label>");
                // Day period option.
                strSummary2.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pDay'>Day</label>");
                // Delta period option.
                strSummary2.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pDelta'>Delta</label>");
                // Closes the radio group.
                strSummary2.Append("</div>");

                // The temperature/humidity chart is emitted only when Sa101 exists; the script
                // checks the same condition before calling its GetChartData function.
                if (ainfo.Sa101 != null)
                {
                    //chart for tx/rx values
                    var chartArray1 = new List<ElementData>() { ainfo.Sa101.TableData[11], ainfo.Sa101.TableData[12] };
                    // TableData[11] and [12] are the entries GetLineInformationTable labels
                    // Temperature and Humidity. Both are drawn on one chart starting at the
                    // "second" period.
                    HtmlV2Site.AppendChartForElementData(chartArray1, strSummary2, "second", uidTempHumidityChart, false);
                }
                // Checkbox table: one header cell with the circuit name and one checkbox per
                // enabled slot.
                strSummary2.Append("<table class=\"table table-condensed table-responsive\">");
                // Header row holding one th per enabled slot.
                strSummary2.Append("<thead><tr>");
                // Collects the zero-based slot index of every circuit that gets a checkbox, in
                // ascending slot order.
                var lstCheckbox = new List<int>();
                // Walks the fixed twelve slots: 0–5 from Sp151 and 6–11 from Sp1512.
                for (var i = 0; i < 12; i++)
                {
                    // Stays null for slots 6–11 when Sp1512 is absent, so those slots are skipped.
                    LinkableTcGalrotec cv = null;
                    // Slot-to-list mapping used throughout this class: slot i < 6 is Sp151[i], and
                    // otherwise Sp1512[i - 6].
                    if (i < 6)
                        cv = ainfo.Sp151.CvsGalrotec[i];
                    else if (ainfo.Sp1512 != null)
                        cv = ainfo.Sp1512.CvsGalrotec[i - 6];
                    // This uses the same Disabled filter as the lstElements loops, so the
                    // checkboxes match the chart element lists one to one.
                    if (cv != null && cv.Mode != LinkableTcGalrotec.TcMode.Disabled)
                    {
                        // lstCheckbox[t] is the slot of the circuit whose chart paths sit at index
                        // t in strXmlPathRx and strXmlPathTx.
                        lstCheckbox.Add(i);
                        // The name is HTML-encoded because it is written as text inside the header
                        // cell.
                        string si = WebUtility.HtmlEncode(cv.EdName.ValueString);
                        // One centered header cell per enabled slot, in slot order.
                        strSummary2.Append("<th class='text-center'>" + si + "</th>");
                    }
                }
                // Closes the header row; the checkbox row follows in the same order.
                strSummary2.Append("</tr></thead>");

                // Body holding a single row of checkboxes.
                strSummary2.Append("<tbody>");
                // Single row: one cell per entry in lstCheckbox.
                strSummary2.Append("<tr>");
                // Only the first checkbox starts checked, matching the initial charts, which show
                // only the first element of each list.
                var first = true;
                //CheckBox for Rx and Tx TCs
                foreach (var t in lstCheckbox)
                {
                    // Checkbox ids are "cbcv" plus the one-based slot. Example: lstCheckbox [1, 7]
                    // gives cbcv2 (checked) and cbcv8 (unchecked).
                    if (first)
                        strSummary2.Append("<td class='text-center'><input id ='cbcv" + (t + 1).ToString(CultureInfo.InvariantCulture.NumberFormat) + "' type='checkbox' checked></td>");
                    else
                        strSummary2.Append("<td class='text-center'><input id ='cbcv" + (t + 1).ToString(CultureInfo.InvariantCulture.NumberFormat) + "' type='checkbox'></td>");
                    // Cleared after the first pass, so every later checkbox starts unchecked.
                    first = false;
                }
                // Closes the checkbox row.
                strSummary2.Append("</tr>");
                // Closes the checkbox table; the Rx and Tx charts follow it.
                strSummary2.Append("</tbody></table>");

                //Rx Voltage Chart
                HtmlV2Site.AppendChartForElementData(lstElements.GetRange(0, Math.Min(1, lstElements.Count)), strSummary2, "second", uidRxChart, false);
                // Same single-element start for the Tx chart.
                var tempListElements = lstElementsTx.GetRange(0, Math.Min(1, lstElementsTx.Count));
                //Tx Level Chart
                HtmlV2Site.AppendChartForElementData(tempListElements, strSummary2, "second", uidTxChart, false);

                // Inline script run by the browser; it rebuilds the chart path arrays from the
                // checkbox states.
                strSummary2.Append("<script>");
                // RefreshChartArrays is defined inside the jQuery ready handler, so only the
                // change handlers bound below can call it.
                strSummary2.Append("$(document).ready(function () {" +
                                   "function RefreshChartArrays(){" +
                                   "var tempArrayRx = new Array();" +
                                   "var tempArrayTx = new Array();");
                // create paths of data according to checkboxes and modes
                var strXmlPathRx = HtmlV2Site.GetPathForListOfRecordsCharts(lstElements);
                // Tx paths follow lstElementsTx, so index t refers to the same circuit as
                // strXmlPathRx[t].
                var strXmlPathTx = HtmlV2Site.GetPathForListOfRecordsCharts(lstElementsTx);
                // Emits one JavaScript if-block per checkbox, reading the box by its cbcv id at
                // refresh time.
                for (var t = 0; t < lstCheckbox.Count; t++)
                {
                    // i is the slot, used for the checkbox id and to find the circuit's mode; t is
                    // the position in the path arrays.
                    var i = lstCheckbox[t];
                    // tx path don't know if cvs is on tx or rx mode
                    var extraTx = "";
                    // Slots up to 5 look up their mode in Sp151, and the others in Sp1512 at i -
                    // 6.
                    if (lstCheckbox[t] <= 5 && ainfo.Sp151 != null)
                    {
                        // A Tx path is pushed only for Tx or TxRx circuits, while an Rx path is
                        // pushed for every checked circuit. Example: a checked Rx-mode circuit
                        // adds a line to the Rx chart only.
                        if (ainfo.Sp151.CvsGalrotec[i].Mode == LinkableTcGalrotec.TcMode.Tx ||
                            ainfo.Sp151.CvsGalrotec[i].Mode == LinkableTcGalrotec.TcMode.TxRx)
                            extraTx = "tempArrayTx.push('" + strXmlPathTx[t] + "');";
                    }
                    else if (lstCheckbox[t] > 5 && ainfo.Sp1512 != null)
                    {
                        // Same Tx-mode test for the second group, using the shifted index.
                        if (ainfo.Sp1512.CvsGalrotec[i - 6].Mode == LinkableTcGalrotec.TcMode.Tx ||
                            ainfo.Sp1512.CvsGalrotec[i - 6].Mode == LinkableTcGalrotec.TcMode.TxRx)
                            extraTx = "tempArrayTx.push('" + strXmlPathTx[t] + "');";
                    }
                    // Example output for slot 1 in TxRx mode: if
                    // ($('#cbcv2').is(':checked')){tempArrayRx.push(rx path); tempArrayTx.push(tx
                    // path);}.
                    strSummary2.Append("if ($('#cbcv" + (i + 1).ToString(CultureInfo.InvariantCulture.NumberFormat) + "').is(':checked'))" +
                                       "{tempArrayRx.push('" + strXmlPathRx[t] + "');" + extraTx + "}");
                }
                // The JavaScript variable names join "arrayOfPath" with the chart uid, so each
                // chart keeps its own path array.
                strSummary2.Append("arrayOfPath" + uidRxChart + "=tempArrayRx;");
                // Tx chart's path array, replaced with the freshly built list.
                strSummary2.Append("arrayOfPath" + uidTxChart + "=tempArrayTx;");

                // RefreshChartArrays ends by reloading both charts. The checkbox handler matches
                // every checkbox on the page, not only the cbcv ones.
                strSummary2.Append("GetChartData" + uidRxChart + "();" +
                                   "GetChartData" + uidTxChart + "();" + "}" +
                                   "$('input:checkbox').change(function () {RefreshChartArrays();});" +

                                    "$('input:radio').change(function (){" +
                                    "if(this.id == 'pMinute'){period" + uidRxChart + "='minute';period" + uidTxChart + "='minute';period" + uidTempHumidityChart + "='minute';}else " +
                                    "if(this.id == 'pHour'){period" + uidRxChart + "='hour';period" + uidTxChart + "='hour';period" + uidTempHumidityChart + "='hour';}else " +
                                    "if(this.id == 'pDay'){period" + uidRxChart + "='day';period" + uidTxChart + "='day';period" + uidTempHumidityChart + "='day';}else " +
                                    "if(this.id == 'pDelta'){period" + uidRxChart + "='delta';period" + uidTxChart + "='delta';period" + uidTempHumidityChart + "='delta';}else " +
                                    "{period" + uidRxChart + "='second';period" + uidTxChart + "='second';period" + uidTempHumidityChart + "='second';}");

                // The temperature/humidity chart exists only when Sa101 is present (see above), so
                // its GetChartData call is emitted under the same condition.
                if (ainfo.Sa101 != null)
                    strSummary2.Append("GetChartData" + uidTempHumidityChart + "();");

                // Reloads Rx and Tx after a period change. The closing "});});" ends the radio
                // handler first and then the ready handler.
                strSummary2.Append(
                                   "GetChartData" + uidRxChart + "();" +
                                   "GetChartData" + uidTxChart + "();" +
                                   "});});");
                // Closes the script block inside the charts panel content.
                strSummary2.Append("</script>");

                // Second panel; the whole chart area and its script go in as its content.
                var smartPanel2 = new SmartPanel(CStr.CStrGeneric.Charts, strSummary2, "charts", requestInfo, false);
                // Added after the summary panel, so it takes the second column.
                panels.Add(smartPanel2);
            }

            // Container and tabs are written even when Sp151 is null. When the sensor dictionary
            // is empty the method has already returned, so nothing at all is appended.
            html.Append("<div class ='container'>");
            // The empty subpage key marks the Real Time View tab as active.
            AppendGalrotecTabs(ref html, "", requestInfo.Lang);
            // Two columns: summary panel and charts panel side by side.
            HtmlV2.AppendPanelsInContainer(ref html, panels, 2);
            // Closes the container opened above.
            html.Append("</div>");


        }

        /// <summary>
        /// Method for subpage Records
        /// Used to defined all smartpanels composing the subpage
        /// </summary>
        /// <param name="html"></param>
        /// <param name="requestInfo"></param>
        /// <param name="compasMonitoringGlobals"></param>
        public static void AppendDashboardGalrotecSubPageRecords(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            //actualize the list of components
            var panels = new List<SmartPanel>();
            //check if unit is healthy, if not, return empty dashboard
            if (compasMonitoringGlobals.Site.DicoOfSensorsAndActuators.Count == 0)
                return;
            //Galrotec device information
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);
            // Without Sp151 the page still gets tabs and a container, but no chart panel.
            if (ainfo.Sp151 != null)
            {
                //String of unique ids of charts
                var uidTcVoltageChart = HtmlV2Site.GetUidChart();

                //List of Element Data of the charts
                var lstElements = new List<ElementData>();

                // The Sa101 entries labelled Temperature and Humidity elsewhere go first in the
                // chart list when present.
                if (ainfo.Sa101 != null)
                {
                    lstElements.Add(ainfo.Sa101.TableData[11]);
                    lstElements.Add(ainfo.Sa101.TableData[12]);
                }

                // Unlike the real-time page, disabled circuits are also included, so every
                // circuit's Rx voltage and Tx level can be charted.
                foreach (var cv in ainfo.Sp151.CvsGalrotec)
                {
                    // Each circuit adds its Rx voltage and then its Tx level, so entries alternate
                    // Rx, Tx.
                    lstElements.Add(cv.EdRxVoltage);
                    // Tx level, directly after the same circuit's Rx voltage.
                    lstElements.Add(cv.EdTxLevel);
                }
                // Sp1512 circuits are appended after all Sp151 circuits, in the same Rx/Tx
                // pattern.
                if (ainfo.Sp1512 != null)
                    foreach (var cv in ainfo.Sp1512.CvsGalrotec)
                    {
                        // Rx voltage for an Sp1512 circuit.
                        lstElements.Add(cv.EdRxVoltage);
                        // Tx level for the same Sp1512 circuit.
                        lstElements.Add(cv.EdTxLevel);
                    }

                // GetChartsArea builds the full chart UI for every element under one uid; the
                // result becomes the panel content.
                var smartPanel2 = new SmartPanel(CStr.CStrGeneric.Charts, HtmlV2Site.GetChartsArea(lstElements, uidTcVoltageChart, requestInfo, false), "charts", requestInfo, false);
                // Turns on the panel's popup feature for the records charts.
                smartPanel2.WithPopupFeature = true;
                // The only panel on this page.
                panels.Add(smartPanel2);
            }

            // Opened after any early return, so an empty sensor dictionary yields no output at
            // all.
            html.Append("<div class ='container'>");
            // Marks the Records tab as active.
            AppendGalrotecTabs(ref html, Subpages.Records, requestInfo.Lang);
            // Single column, so the charts panel spans the full width.
            HtmlV2.AppendPanelsInContainer(ref html, panels, 1);
            // Closes the container opened above.
            html.Append("</div>");

        }

        /// <summary>
        /// Public method called by webserver import class HtmlV2Pages to AppendDashboardGalrotec
        /// </summary>
        /// <param name="html"></param>
        /// <param name="requestInfo"></param>
        /// <param name="compasMonitoringGlobals"></param>
        public static void AppendDashboardGalrotec(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            //First tab call without mode
            if (string.IsNullOrEmpty(requestInfo.SubPage) || requestInfo.SubPage == Subpages.Realtime)
            {
                //Appendtabs to html
                AppendDashboardGalrotecSubPageRealTime(ref html, requestInfo, compasMonitoringGlobals);
                // Each branch returns right away, so exactly one subpage is built. A subpage that
                // matches none of the four keys appends nothing, not even the tabs.
                return;
            }
            // Records subpage.
            if (requestInfo.SubPage == Subpages.Records)
            {
                // Records page builder.
                AppendDashboardGalrotecSubPageRecords(ref html, requestInfo, compasMonitoringGlobals);
                // Stops here after the records page is built.
                return;
            }
            // Configuration subpage.
            if (requestInfo.SubPage == Subpages.Configuration)
            {
                // Configuration page builder.
                AppendDashboardGalrotecConfiguration(ref html, requestInfo, compasMonitoringGlobals);
                // Stops here after the configuration page is built.
                return;
            }
            // Advanced configuration subpage; the last key checked.
            if (requestInfo.SubPage == Subpages.AdvancedConfiguration)
            {
                // Advanced page builder; unlike the real-time and records builders, it makes no
                // sensor-count check first.
                AppendDashboardGalrotecAdvancedConfiguration(ref html, requestInfo, compasMonitoringGlobals);
                // Stops here after the advanced page is built.
                return;
            }
        }

        /// <summary>
        /// Method return transformed string into <td>
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static String GetdTd(String content)
        {
            // Content is inserted as is, so callers can pass HTML fragments such as value areas or
            // buttons; plain text is not escaped.
            return "<td>" + content + "</td>";
        }

        /// <summary>
        /// Method appends string to  <td>
        /// </summary>
        /// <param name="tds"></param>
        /// <param name="strb"></param>
        public static void AppendTr(List<String> tds, ref StringBuilder strb)
        {
            // Each string in tds becomes one cell, in list order. An empty list gives "<tr></tr>".
            strb.Append("<tr>");
            // Cell contents are not encoded, so HTML fragments from HtmlV2Site render as markup.
            foreach (var td in tds)
                strb.Append("<td>" + td + "</td>");
            // Closes the row; the caller must have opened tbody.
            strb.Append("</tr>");
        }

        /// <summary>
        /// GetLineInformationTable is the method used to create a html String that displays information about equipment like group1, group2, group3, equipment name, configuration and cable length
        /// </summary>
        /// <param name="ainfo"></param>
        /// <param name="requestInfo"></param>
        /// <returns></returns>
        public static StringBuilder GetLineInformationTable(GalrotecInfo ainfo, RequestInfo requestInfo)
        {
            // Two-column Variable/Value table; rows are added only by the two conditional blocks
            // below.
            var sb = new StringBuilder();
            sb.Append("<table class=\"table table-condensed table-responsive\">");
            sb.Append("<thead>");
            sb.Append("<tr>");
            sb.Append("<th>Variable</th>");
            sb.Append("<th>Value</th>");
            sb.Append("</tr>");
            sb.Append("</thead>");
            sb.Append("<tbody>");

            // Without SiteMgr no site rows are written, and the table may be left with only a
            // header.
            if (ainfo.CompasGlobals.SiteMgr != null) //General information must have site manager
            {
                // Local reference to the site manager whose group fields fill the rows below.
                var theSiteMgr = ainfo.CompasGlobals.SiteMgr;
                //specific trad for priledex
                var v1 = "Customer Network:";
                // Label for the second group row.
                var v2 = "Line:";
                // Default label for the third group; Priledex replaces it.
                var v3 = "Station:";
                // Label for the fourth group row.
                var v4 = "Cabinet:";
                // Label for the fifth group row.
                var v5 = "Frame:";
                // Priledex relabels only the first and third groups. Groups 2, 4 and 5 keep their
                // default labels.
                if (ainfo.UiConfig == EUiConfig.Priledex)
                {
                    // Priledex label for the first group.
                    v1 = "Arrondissement:";
                    // Priledex label for the third group.
                    v3 = "EBP Zone:";
                }
                // AppendDescriptionValueArea gets ConfigMode, so the same row can show a plain
                // value or an editable field depending on the request.
                AppendTr(new List<String>() { v1, HtmlV2Site.AppendDescriptionValueArea(theSiteMgr.EdGroup1, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Second group row.
                AppendTr(new List<String>() { v2, HtmlV2Site.AppendDescriptionValueArea(theSiteMgr.EdGroup2, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Third group row, with the label chosen above.
                AppendTr(new List<String>() { v3, HtmlV2Site.AppendDescriptionValueArea(theSiteMgr.EdGroup3, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Fourth group row.
                AppendTr(new List<String>() { v4, HtmlV2Site.AppendDescriptionValueArea(theSiteMgr.EdGroup4, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Fifth group row.
                AppendTr(new List<String>() { v5, HtmlV2Site.AppendDescriptionValueArea(theSiteMgr.EdGroup5, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Site name row, with a fixed label.
                AppendTr(new List<String>() { "Site:", HtmlV2Site.AppendDescriptionValueArea(theSiteMgr.EdSiteName, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
            }

            //For rest of users, which haven't acess to the configuration
            if (ainfo.Sa101 != null && requestInfo.SubPage != Subpages.Configuration)
            {
                // TableData[11] and [12] are shown through GetDataValueArea, as live read-only
                // values, unlike the description areas above.
                AppendTr(new List<String>() { "Temperature:", HtmlV2Site.GetDataValueArea(ainfo.Sa101.TableData[11], requestInfo.Lang) }, ref sb);
                // Humidity row from TableData[12].
                AppendTr(new List<String>() { "Humidity:", HtmlV2Site.GetDataValueArea(ainfo.Sa101.TableData[12], requestInfo.Lang) }, ref sb);
            }

            // Closes the body after the site and sensor rows.
            sb.Append("</tbody>");
            // Table is complete; the caller wraps it in a panel.
            sb.Append("</table>");
            // The builder itself is returned for the caller to wrap in a SmartPanel or
            // concatenate.
            return sb;
        }

        /// <summary>
        /// GetCvDescInformationTable is the method used to create a html String that displays information about TC, NAME, TECHUPÒST, IDT
        /// Used for configuration subpage only
        /// </summary>
        /// <param name="alst"></param>
        /// <param name="requestInfo"></param>
        /// <returns></returns>
        public static StringBuilder GetCvDescInformationTable(GalrotecInfo alst, RequestInfo requestInfo)
        {
            // Table with one row per shown slot: TC number, name, techno post and INES id.
            var sb = new StringBuilder();
            sb.Append("<table class=\"table table-condensed table-responsive\">");
            sb.Append("<thead><tr>");
            sb.Append("<th>TC</th>");
            sb.Append("<th>Name</th>");
            //Specific with priledex
            if (alst != null && alst.UiConfig == EUiConfig.Priledex)
            {
                // Priledex header cells.
                sb.Append("<th>RIAM Techno Post</th>");
                sb.Append("<th>INES ID</th>");
            }
            else
            {
                // Header cells for every other UI configuration.
                sb.Append("<th>RIAM Techno Post</th>");
                sb.Append("<th>INES ID</th>");
            }
            // Closes the header row.
            sb.Append("</tr></thead>");
            // Body rows follow, one per shown slot.
            sb.Append("<tbody>");
            // Walks all twelve slots, using the Sp151/Sp1512 split.
            for (var i = 0; i < 12; i++)
            {
                LinkableTcGalrotec cv = null;
                // A group is used only when it holds exactly six circuits; otherwise its slots get
                // no row.
                if (i < 6 && alst.Sp151.CvsGalrotec.Count == 6)
                    cv = alst.Sp151.CvsGalrotec[i];
                else if (alst.Sp1512 != null && alst.Sp1512.CvsGalrotec.Count == 6)
                    cv = alst.Sp1512.CvsGalrotec[i - 6];
                // Slots without a circuit produce no row, so TC numbers in the output can skip
                // values.
                if (cv != null)
                {
                    //Only configuration is not affected by mode code
                    if (cv.Mode != LinkableTcGalrotec.TcMode.Disabled || requestInfo.SubPage == Subpages.Configuration)
                    {
                        //Class alarm if necessary
                        var alarm = cv.GetHighestSeverityActiveAlarm();
                        // Row class follows the highest-severity active alarm: Critical or Major
                        // gives danger, Minor gives warning, Warning gives active, and anything
                        // else or no alarm leaves it empty.
                        var strClassAlarm = "";
                        // With no active alarm the row keeps an empty class string and is written
                        // as "<tr >".
                        if (alarm != null)
                            switch (alarm.SeverityType)
                            {
                                // Critical shares the danger style with Major.
                                case SeverityType.Critical:
                                // Major alarm.
                                case SeverityType.Major:
                                    // Red Bootstrap row style.
                                    strClassAlarm = "class=\"danger\"";
                                    // Leaves the switch.
                                    break;
                                // Minor alarm.
                                case SeverityType.Minor:
                                    // Yellow Bootstrap row style.
                                    strClassAlarm = "class=\"warning\"";
                                    // Leaves the switch.
                                    break;
                                // Warning severity.
                                case SeverityType.Warning:
                                    // Bootstrap "active" row style.
                                    strClassAlarm = "class=\"active\"";
                                    // Leaves the switch.
                                    break;
                            }
                        // strClassAlarm is placed inside the opening tag as an attribute.
                        sb.Append("<tr " + strClassAlarm + ">");
                        // One-based slot number; the invariant culture keeps the digits free of
                        // local formatting.
                        sb.Append("<td>" + (i + 1).ToString(CultureInfo.InvariantCulture.NumberFormat) + "</td>");

                        // Name cell, opened here.
                        sb.Append("<td>");
                        // Name is editable or read-only according to requestInfo.ConfigMode.
                        sb.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdName, requestInfo.Lang, requestInfo.ConfigMode));
                        // Closes the name cell.
                        sb.Append("</td>");
                        // Techno post cell, opened here.
                        sb.Append("<td>");
                        // Techno post value area.
                        sb.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdTechPost, requestInfo.Lang, requestInfo.ConfigMode));
                        // Closes the techno post cell.
                        sb.Append("</td>");
                        // INES id cell, opened here.
                        sb.Append("<td>");
                        // INES id value area.
                        sb.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdInes, requestInfo.Lang, requestInfo.ConfigMode));
                        // Closes the INES id cell.
                        sb.Append("</td>");
                        // Closes the row for this slot.
                        sb.Append("</tr>");
                    }
                }
            }
            // Closes the body and the table.
            sb.Append("</tbody></table>");
            // Returned unwrapped; the caller puts it into a panel.
            return sb;
        }

        /// <summary>
        /// GetAdvancedConfigurationTable is the method used to create a html String that displays information about advanced settings
        /// </summary>
        /// <param name="ainfo"></param>
        /// <param name="requestInfo"></param>
        /// <param name="compasMonitoringGlobals"></param>
        /// <returns></returns>
        public static StringBuilder GetAdvancedConfigurationTable(GalrotecInfo ainfo, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            // Table without a header; each section starts with a full-width "active" heading row.
            var sb = new StringBuilder();
            sb.Append("<table class=\"table table-condensed table-responsive\">");
            sb.Append("<tbody>");
            // The advanced threshold and UI sections appear only when Sp151 exists and the static
            // AdvTcConfig on NodeExtensionAdioSp0151 is set.
            if (ainfo.Sp151 != null && NodeExtensionAdioSp0151.AdvTcConfig != null)
            {
                // Section heading spanning both columns.
                sb.Append("<tr class='active'><th colspan='2' width='30%'>Advanced Threshold</th></tr>");
                // Local reference to the static advanced configuration, used for every row in this
                // section.
                var advc = NodeExtensionAdioSp0151.AdvTcConfig;
                // Each row label comes from the setting's own NamePtr, so labels follow the
                // configuration objects and are not fixed here.
                AppendTr(new List<string>() { advc.EcA.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(advc.EcA, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Next advanced threshold setting row.
                AppendTr(new List<string>() { advc.EcC.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(advc.EcC, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Next advanced threshold setting row.
                AppendTr(new List<string>() { advc.EcBusy.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(advc.EcBusy, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // This setting's value also decides, through TheFreeOccupiedSource, whether
                // GetCvInformationTable shows a Status column.
                AppendTr(new List<string>() { advc.EcFreeOccupiedSource.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(advc.EcFreeOccupiedSource, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // This row is left out when the setting is disabled.
                if (!advc.EcThresholdFreeOccupiedStatus.Disabled)
                    AppendTr(new List<string>() { advc.EcThresholdFreeOccupiedStatus.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(advc.EcThresholdFreeOccupiedStatus, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Second section heading, for the UI configuration.
                sb.Append("<tr class='active'><th colspan='2' width='30%'>User Interface</th></tr>");
                // The UI configuration setting; GalrotecInfo.UiConfig is compared with Priledex
                // elsewhere in this class.
                AppendTr(new List<string>() { advc.EcUiConfig.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(advc.EcUiConfig, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
            }

            // Network, time and GPS sections are written only when the site has a proxy; otherwise
            // only the advanced sections, if any, appear.
            var proxy = compasMonitoringGlobals.Site.Proxy;
            // The three following sections are all inside this check.
            if (proxy != null)
            {
                // Network section heading.
                sb.Append("<tr class='active'><th colspan='2'>Network Configuration</th></tr>");
                // Network settings use config value areas, so they follow requestInfo.ConfigMode
                // like the other settings.
                AppendTr(new List<String>() { compasMonitoringGlobals.NetworkConfig.DhcpEnabled.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.DhcpEnabled, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // IP address setting row.
                AppendTr(new List<String>() { compasMonitoringGlobals.NetworkConfig.IpAddress.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.IpAddress, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Subnet mask setting row.
                AppendTr(new List<String>() { compasMonitoringGlobals.NetworkConfig.SubnetMask.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.SubnetMask, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Default gateway setting row.
                AppendTr(new List<String>() { compasMonitoringGlobals.NetworkConfig.DefaultGateway.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.DefaultGateway, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // First DNS server setting row.
                AppendTr(new List<String>() { compasMonitoringGlobals.NetworkConfig.Dns1.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.Dns1, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // ApplyNetwork is a control and not a config value, so it is written through
                // AppendControlValueArea with no ConfigMode.
                AppendTr(new List<String>() { compasMonitoringGlobals.NetworkConfig.ApplyNetwork.NamePtr.Str, HtmlV2Site.AppendControlValueArea(compasMonitoringGlobals.NetworkConfig.ApplyNetwork, requestInfo.Lang) }, ref sb);
                // Time section heading.
                sb.Append("<tr class='active'><th colspan='2'>Time Configuration</th></tr>");
                // Time server setting row.
                AppendTr(new List<String>() { compasMonitoringGlobals.TimeMgr.CfTimeServer.NamePtr.Str, HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.TimeMgr.CfTimeServer, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // GPS section heading.
                sb.Append("<tr class='active'><th colspan='2'>GPS Coordinates</th></tr>");
                // Coordinates use description value areas, unlike the network settings above.
                AppendTr(new List<String>() { compasMonitoringGlobals.SiteMgr.CoordinateLatitude.NamePtr.Str, HtmlV2Site.AppendDescriptionValueArea(compasMonitoringGlobals.SiteMgr.CoordinateLatitude, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
                // Longitude row, written the same way as latitude.
                AppendTr(new List<String>() { compasMonitoringGlobals.SiteMgr.CoordinateLongitude.NamePtr.Str, HtmlV2Site.AppendDescriptionValueArea(compasMonitoringGlobals.SiteMgr.CoordinateLongitude, requestInfo.Lang, requestInfo.ConfigMode) }, ref sb);
            }
            // Closes the body after whichever sections were written.
            sb.Append("</tbody>");
            // Table is complete.
            sb.Append("</table>");
            // Returned to the advanced page for its single panel.
            return sb;
        }

        /// <summary>
        /// GetCvReferenceTable is the method used to create a html String that displays information about TCs for reference: Voltage, KTX, KRX, Date reference and operator
        /// Store action.
        /// </summary>
        /// <param name="alst"></param>
        /// <param name="requestInfo"></param>
        /// <returns></returns>
        public static StringBuilder GetCvReferenceTable(GalrotecInfo alst, RequestInfo requestInfo)
        {
            // Reference table: stored reference values for each enabled circuit, plus a button
            // that starts the store wizard.
            var sb = new StringBuilder();
            // Same Bootstrap table classes as the other tables.
            sb.Append("<table class=\"table table-condensed table-responsive\">");
            // Eight header cells, matching the eight cells written for each row below.
            sb.Append("<thead><tr>");
            // TC number column.
            sb.Append("<th>TC</th>");
            // Name column.
            sb.Append("<th>Name</th>");
            // Reference voltage column.
            sb.Append("<th>Ref Voltage</th>");
            // Reference KTX column.
            sb.Append("<th>Ref KTX</th>");
            // Reference KRX column.
            sb.Append("<th>Ref KRX</th>");
            // Reference date and time column.
            sb.Append("<th>Ref DateTime</th>");
            // Reference operator column.
            sb.Append("<th>Ref Operator</th>");
            // Store-reference button column.
            sb.Append("<th>Set Reference</th>");
            // Closes the header row.
            sb.Append("</tr></thead>");
            // Body rows follow, one per enabled circuit.
            sb.Append("<tbody>");
            // Twelve slots, mapped as in the other tables.
            for (var i = 0; i < 12; i++)
            {
                LinkableTcGalrotec cv = null;
                // As in GetCvDescInformationTable, a group is read only when it holds exactly six
                // circuits.
                if (i < 6 && alst.Sp151.CvsGalrotec.Count == 6)
                    cv = alst.Sp151.CvsGalrotec[i];
                else if (alst.Sp1512 != null && alst.Sp1512.CvsGalrotec.Count == 6)
                    cv = alst.Sp1512.CvsGalrotec[i - 6];

                // Disabled circuits never appear here, whatever the subpage.
                if (cv != null && cv.Mode != LinkableTcGalrotec.TcMode.Disabled)
                {
                    //Class alarm if necessary
                    var alarm = cv.GetHighestSeverityActiveAlarm();
                    // Same severity-to-row-class mapping as the other circuit tables.
                    var strClassAlarm = "";
                    // No active alarm leaves the row class empty.
                    if (alarm != null)
                        switch (alarm.SeverityType)
                        {
                            // Critical shares the danger style with Major.
                            case SeverityType.Critical:
                            // Major alarm.
                            case SeverityType.Major:
                                // Red row style.
                                strClassAlarm = "class=\"danger\"";
                                // Leaves the switch.
                                break;
                            // Minor alarm.
                            case SeverityType.Minor:
                                // Yellow row style.
                                strClassAlarm = "class=\"warning\"";
                                // Leaves the switch.
                                break;
                            // Warning severity.
                            case SeverityType.Warning:
                                // Bootstrap "active" row style.
                                strClassAlarm = "class=\"active\"";
                                // Leaves the switch.
                                break;
                        }
                    // Opening row tag with the alarm class.
                    sb.Append("<tr " + strClassAlarm + ">");
                    // One-based slot number.
                    sb.Append("<td>" + (i + 1).ToString(CultureInfo.InvariantCulture.NumberFormat) + "</td>");
                    // Name cell, opened here.
                    sb.Append("<td>");
                    // Name value area, following ConfigMode.
                    sb.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdName, requestInfo.Lang, requestInfo.ConfigMode));
                    // Closes the name cell.
                    sb.Append("</td>");
                    // Reference values are shown as plain strings with their unit, not as editable
                    // areas.
                    sb.Append(GetdTd(cv.EdRefRxVoltage.GetStringWithUnit()));
                    // Reference KTX with unit.
                    sb.Append(GetdTd(cv.EdRefKtx.GetStringWithUnit()));
                    // Reference KRX with unit.
                    sb.Append(GetdTd(cv.EdRefKrx.GetStringWithUnit()));
                    // Date and operator are shown without units through GetString.
                    sb.Append(GetdTd(cv.EdDateRefRxVoltage.GetString()));
                    // Reference operator as plain text.
                    sb.Append(GetdTd(cv.EdOperatorRefVoltage.GetString()));
                    // The wizard button id is the zero-based slot i, while the TC column shows
                    // i+1.
                    sb.Append(GetdTd(HtmlV2Generic.WizardButton(i.ToString(CultureInfo.InvariantCulture.NumberFormat), cv.EcStoreRxVoltage.Wizard, requestInfo.Lang)));
                    // Closes the row for this circuit.
                    sb.Append("</tr>");
                }
            }
            // Closes the body and the table.
            sb.Append("</tbody></table>");
            // Returned to AppendGalrotecSummary, which stacks it after the circuit information
            // table.
            return sb;
        }

        /// <summary>
        /// GetCvInformationTable is the method used to create a html String that display all informaiton and status of TCs
        /// </summary>
        /// <param name="alst"></param>
        /// <param name="requestInfo"></param>
        /// <returns></returns>
        public static StringBuilder GetCvInformationTable(GalrotecInfo alst, RequestInfo requestInfo)
        {
            // The columns depend on the subpage, so each header condition here must match the cell
            // condition below it.
            var sb = new StringBuilder();
            // Same Bootstrap table classes as the other tables.
            sb.Append("<table class=\"table table-condensed table-responsive\">");
            // Header row; its cells depend on the subpage.
            sb.Append("<thead><tr>");
            // The TC column is always present.
            sb.Append("<th>TC</th>");
            // Example: configuration gives 10 columns (TC, Mode, Tc Status, Name, Freq, Code, KTX,
            // KRX, Length, Lk TC); other subpages with source None give 11 (TC, Name, RX, TX, the
            // six common columns, Active Alarm).
            if (requestInfo.SubPage == Subpages.Configuration)
            {
                // Editable Mode column, configuration only.
                sb.Append("<th>Mode</th>");
                // Editable Tc Status column, configuration only.
                sb.Append("<th>Tc Status</th>");
            }

            // The Name column is always present.
            sb.Append("<th>Name</th>");
            // Live operational columns appear only outside configuration.
            if (requestInfo.SubPage != Subpages.Configuration)
            {
                // The Status column depends on the static advanced config's free/occupied source,
                // which is read directly here and again for each row.
                if (NodeExtensionAdioSp0151.AdvTcConfig.TheFreeOccupiedSource != LinkableTcGalrotecAdvancedConfig.FreeOccupiedSource.None)
                    sb.Append("<th>Status</th>");
                // Live Rx value column.
                sb.Append("<th>RX</th>");
                // TX state column.
                sb.Append("<th>TX</th>");
            }
            // Frequency column; the six columns from here to Lk TC are common to all subpages.
            sb.Append("<th>Freq (Hz)</th>");
            // Code column.
            sb.Append("<th>Code</th>");
            // KTX column.
            sb.Append("<th>KTX</th>");
            // KRX column.
            sb.Append("<th>KRX</th>");
            // Length column.
            sb.Append("<th>Length (m)</th>");
            // Linked TC column.
            sb.Append("<th>Lk TC</th>");

            // The Active Alarm column is shown only outside configuration.
            if (requestInfo.SubPage != Subpages.Configuration)
            {
                // Holds the highest-severity alarm's name for each row.
                sb.Append("<th>Active Alarm</th>");
            }

            // Closes the header row.
            sb.Append("</tr></thead>");
            // Body rows follow, one per shown slot.
            sb.Append("<tbody>");
            // Twelve slots with the Sp151/Sp1512 split.
            for (var i = 0; i < 12; i++)
            {
                // Stays null when the group for this slot is missing or does not hold six
                // circuits.
                LinkableTcGalrotec cv = null;
                // Reads a group only when it holds exactly six circuits, as in the other lookup
                // tables.
                if (i < 6 && alst.Sp151.CvsGalrotec.Count == 6)
                    cv = alst.Sp151.CvsGalrotec[i];
                else if (alst.Sp1512 != null && alst.Sp1512.CvsGalrotec.Count == 6)
                    cv = alst.Sp1512.CvsGalrotec[i - 6];
                // Slots without a circuit produce no row.
                if (cv != null)
                {
                    //Only configuration is not affected by mode code
                    if (cv.Mode != LinkableTcGalrotec.TcMode.Disabled || requestInfo.SubPage == Subpages.Configuration)
                    {
                        //Class alarm if necessary
                        var alarm = cv.GetHighestSeverityActiveAlarm();
                        // Same severity-to-row-class mapping; alarm is also reused for the Active
                        // Alarm cell.
                        var strClassAlarm = "";
                        // No active alarm leaves the row class empty.
                        if (alarm != null)
                            switch (alarm.SeverityType)
                            {
                                // Critical shares the danger style with Major.
                                case SeverityType.Critical:
                                // Major alarm.
                                case SeverityType.Major:
                                    // Red row style.
                                    strClassAlarm = "class=\"danger\"";
                                    // Leaves the switch.
                                    break;
                                // Minor alarm.
                                case SeverityType.Minor:
                                    // Yellow row style.
                                    strClassAlarm = "class=\"warning\"";
                                    // Leaves the switch.
                                    break;
                                // Warning severity.
                                case SeverityType.Warning:
                                    // Bootstrap "active" row style.
                                    strClassAlarm = "class=\"active\"";
                                    // Leaves the switch.
                                    break;
                            }
                        // Opening row tag with the alarm class.
                        sb.Append("<tr " + strClassAlarm + ">");
                        // One-based slot number.
                        sb.Append("<td>" + (i + 1).ToString(CultureInfo.InvariantCulture.NumberFormat) + "</td>");
                        // Matches the Mode/Tc Status header condition.
                        if (requestInfo.SubPage == Subpages.Configuration)
                        {
                            // Mode cell, opened here.
                            sb.Append("<td>");
                            // Mode and status-enabled are config values, so they are editable
                            // according to ConfigMode.
                            sb.Append(HtmlV2Site.AppendConfigValueArea(cv.EcMode, requestInfo.Lang, requestInfo.ConfigMode));
                            // Closes the mode cell.
                            sb.Append("</td>");
                            // Tc Status cell, opened here.
                            sb.Append("<td>");
                            // Status-enabled setting for the circuit.
                            sb.Append(HtmlV2Site.AppendConfigValueArea(cv.EcTcStatusEnabled, requestInfo.Lang, requestInfo.ConfigMode));
                            // Closes the Tc Status cell.
                            sb.Append("</td>");
                        }
                        // Name cell, opened here.
                        sb.Append("<td>");
                        // Name value area, following ConfigMode.
                        sb.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdName, requestInfo.Lang, requestInfo.ConfigMode));
                        // Closes the name cell.
                        sb.Append("</td>");
                        //--additional operational information for not configuration subpage
                        if (requestInfo.SubPage != Subpages.Configuration)
                        {
                            // Must use the same test as the Status header, or the cells would
                            // shift out of line with the headers.
                            if (NodeExtensionAdioSp0151.AdvTcConfig.TheFreeOccupiedSource != LinkableTcGalrotecAdvancedConfig.FreeOccupiedSource.None)
                            {
                                // Status cell, opened here.
                                sb.Append("<td>");
                                // Live TC status, read-only.
                                sb.Append(HtmlV2Site.GetDataValueArea(cv.EdTcStatus, requestInfo.Lang));
                                // Closes the status cell.
                                sb.Append("</td>");
                            }
                            // Rx cell, opened here.
                            sb.Append("<td>");
                            // Live Rx voltage, read-only.
                            sb.Append(HtmlV2Site.GetDataValueArea(cv.EdRxVoltage, requestInfo.Lang));
                            // Closes the Rx cell.
                            sb.Append("</td>");
                            // TX cell: an Rx-only circuit shows NI; any other mode shows NOK while
                            // the EaTx alarm is on, and OK otherwise.
                            if (cv.Mode == LinkableTcGalrotec.TcMode.Rx)
                                sb.Append("<td>NI</td>");
                            else
                                sb.Append(cv.EaTx.IsOn ? "<td>NOK</td>" : "<td>OK</td>");
                        }
                        //--now common information

                        sb.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdFreq, requestInfo.Lang, requestInfo.ConfigMode)));
                        // Common columns, wrapped by GetdTd, which does not escape the fragment.
                        sb.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdCode, requestInfo.Lang, requestInfo.ConfigMode)));
                        // KTX value area.
                        sb.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdKtx, requestInfo.Lang, requestInfo.ConfigMode)));
                        // KRX value area.
                        sb.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdKrx, requestInfo.Lang, requestInfo.ConfigMode)));
                        // Length value area.
                        sb.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdLength, requestInfo.Lang, requestInfo.ConfigMode)));
                        // The linked TC id is a config value, so it is editable in config mode,
                        // unlike the description areas before it.
                        sb.Append(GetdTd(HtmlV2Site.AppendConfigValueArea(cv.EcLinkedId, requestInfo.Lang, requestInfo.ConfigMode)));
                        // Matches the Active Alarm header condition.
                        if (requestInfo.SubPage != Subpages.Configuration)
                        {
                            // Shows the name of the highest-severity active alarm, or an empty
                            // cell to keep the column count.
                            if (alarm != null)
                                sb.Append(GetdTd(alarm.NamePtr.Str));
                            else
                                sb.Append(GetdTd(""));
                        }

                        // Closes the row for this circuit.
                        sb.Append("</tr>");
                    }
                }
            }
            // Closes the body and the table.
            sb.Append("</tbody></table>");
            // Returned for use as panel content or in the summary stack.
            return sb;
        }

        /// <summary>
        /// GetCvAlarmConfigTable is the method used to create a html String that displays information about all alarms dispered to all categories, also used to handle 
        /// Alarm delay configuration. Only called during configuration mode
        /// </summary>
        /// <param name="alst"></param>
        /// <param name="requestInfo"></param>
        /// <returns></returns>
        public static StringBuilder GetCvAlarmConfigTable(GalrotecInfo alst, RequestInfo requestInfo)
        {
            // Alarm configuration table: severity settings for five alarms, plus thresholds and
            // delays for each slot.
            var sb = new StringBuilder();
            // Same Bootstrap table classes as the other tables.
            sb.Append("<table class=\"table table-condensed table-responsive\">");
            // Ten header cells, matching the ten GetdTd cells written for each row.
            sb.Append("<thead><tr>");
            // CV number column.
            sb.Append("<th>CV</th>");
            // Name column.
            sb.Append("<th>Name</th>");
            // Overvoltage alarm (A) column.
            sb.Append("<th>Overvoltage (A)</th>");
            // Control level alarm (B) column.
            sb.Append("<th>Control Level (B)</th>");
            // Critical level alarm (C) column.
            sb.Append("<th>Cricital Level (C)</th>");
            // TC occupied alarm (D) column.
            sb.Append("<th>TC Occupied (D)</th>");
            // TX alarm column.
            sb.Append("<th>TX Alarm</th>");
            // Control value level column.
            sb.Append("<th>Control Value Level</th>");
            // Set alarm delay column.
            sb.Append("<th>Set Alarm Delay (0-60s)</th>");
            // Delay time column.
            sb.Append("<th>Delay Time (1-60min)</th>");
            // Closes the header row.
            sb.Append("</tr></thead>");
            // Body rows follow, one per slot.
            sb.Append("<tbody>");
            // Twelve slots; disabled circuits are included here, unlike the reference table.
            for (var i = 0; i < 12; i++)
            {
                // Stays null for slots 6–11 when Sp1512 is absent.
                LinkableTcGalrotec cv = null;
                // Unlike the other tables there is no six-circuit count check here, and Sp151 is
                // read directly, so callers must supply a non-null Sp151.
                if (i < 6)
                    cv = alst.Sp151.CvsGalrotec[i];
                else if (alst.Sp1512 != null)
                    cv = alst.Sp1512.CvsGalrotec[i - 6];

                // Only slots with a circuit get a row.
                if (cv != null)
                {
                    // Rows have no alarm class in this table.
                    sb.Append("<tr>");
                    // One-based slot number.
                    sb.Append(GetdTd((i + 1).ToString(CultureInfo.InvariantCulture.NumberFormat)));
                    // The name is passed with config mode false, so it stays read-only even when
                    // the request is in config mode.
                    sb.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdName, requestInfo.Lang, false)));
                    // Each alarm column shows a severity selector built by
                    // HtmlAlarmSeverityTypeArea, editable according to ConfigMode.
                    sb.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaAlA, requestInfo.Lang, requestInfo.ConfigMode)));
                    // Alarm B severity.
                    sb.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaAlB, requestInfo.Lang, requestInfo.ConfigMode)));
                    // Alarm C severity.
                    sb.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaAlC, requestInfo.Lang, requestInfo.ConfigMode)));
                    // Alarm D severity.
                    sb.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaAlD, requestInfo.Lang, requestInfo.ConfigMode)));
                    // The same EaTx alarm whose IsOn state drives the TX cell in
                    // GetCvInformationTable.
                    sb.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaTx, requestInfo.Lang, requestInfo.ConfigMode)));
                    // Control value level setting.
                    sb.Append(GetdTd(HtmlV2Site.AppendConfigValueArea(cv.EcSeuilB, requestInfo.Lang, requestInfo.ConfigMode)));
                    // The delay setter is a control, written without ConfigMode, like
                    // ApplyNetwork.
                    sb.Append(GetdTd(HtmlV2Site.AppendControlValueArea(cv.EcTcSetTcAlarmsDelays, requestInfo.Lang)));
                    // Delay time setting in minutes.
                    sb.Append(GetdTd(HtmlV2Site.AppendConfigValueArea(cv.EcDeltaTminutes, requestInfo.Lang, requestInfo.ConfigMode)));

                    // Closes the row for this slot.
                    sb.Append("</tr>");
                }
            }
            // Closes the body and the table.
            sb.Append("</tbody></table>");
            // Returned to the configuration page or the summary.
            return sb;
        }

        /// <summary>
        /// AppendGalrotecSummary is the method used to concatenate the summary tables with useful information
        /// </summary>
        /// <param name="strSummary"></param>
        /// <param name="requestInfo"></param>
        /// <param name="compasMonitoringGlobals"></param>
        public static void AppendGalrotecSummary(ref StringBuilder strSummary, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            //Galrotec device information
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);
            // Appends nothing at all when Sp151 is missing, so the caller's builder is left
            // unchanged.
            if (ainfo.Sp151 == null)
                return;
            //list with all summary tables
            var lstStrB = new List<StringBuilder>();

            // Order on screen: line information, circuit information, references, then alarm
            // configuration in configuration mode only.
            var strSummary1 = GetLineInformationTable(ainfo, requestInfo);

            // Line information goes first.
            lstStrB.Add(strSummary1);
            // Follows the request's subpage, so in the real-time view it includes the live
            // RX/TX/alarm columns.
            var strSummary2 = GetCvInformationTable(ainfo, requestInfo);

            // Circuit information goes second.
            lstStrB.Add(strSummary2);

            if (ainfo.Sp151 != null)
            {
                // Reference table with store buttons, only for enabled circuits.
                var strSummary3 = GetCvReferenceTable(ainfo, requestInfo);
                // Reference table goes third.
                lstStrB.Add(strSummary3);
            }

            //only static with configuration mode
            if (requestInfo.SubPage == Subpages.Configuration && ainfo.Sp151 != null)
            {
                // Added only when the request's subpage is Configuration, so the real-time summary
                // never contains it.
                var strSummary4 = GetCvAlarmConfigTable(ainfo, requestInfo);
                // Alarm configuration goes last when present.
                lstStrB.Add(strSummary4);
            }
            //fastest way to return all string builder in only one
            foreach (var sb in lstStrB)
                strSummary.Append(sb);
        }

        /// <summary>
        /// public static class Subpages to use fast the right subpage
        /// </summary>
        public static class Subpages
        {
            /// <summary>
            /// Query-string keys for the subpages, used both in tab links and in the dispatch
            /// comparisons. The dispatcher treats "real_time" and an empty or missing subpage the
            /// same way.
            /// </summary>
            public static string Realtime = "real_time";
            /// <summary>
            /// Key for the records subpage.
            /// </summary>
            public static string Records = "records";
            /// <summary>
            /// Key for the configuration subpage; the table builders also compare
            /// requestInfo.SubPage with it to switch columns.
            /// </summary>
            public static string Configuration = "configuration";
            /// <summary>
            /// Key for the advanced configuration subpage.
            /// </summary>
            public static string AdvancedConfiguration = "advanced_configuration";
        }
    }

}
