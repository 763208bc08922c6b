/*
 * Builds the HTML for a dashboard with four subpages (real time, records, configuration and
 * advanced configuration), all drawn from one CompasGlobals snapshot. AppendDashboardGalrotec
 * picks the subpage from info.SubPage. Each subpage method opens a container div, adds the shared
 * tab strip from AppendGalrotecTabs, and fills it with SmartPanel blocks or table blocks laid out
 * by the HtmlV2 helpers. The table builders read a GalrotecInfo made from the globals and walk
 * twelve TC slots: slots 0 to 5 come from Sp151 and slots 6 to 11 from Sp1512 when it exists. The
 * real-time page also writes jQuery script that links the checkboxes and period buttons to chart
 * variables named by per-chart uids. Every method appends to a StringBuilder passed by ref, so
 * output order follows call order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    /// <summary>
    /// Provide tools and method for the HTML production of Galrotec page
    /// </summary>
    internal static class HtmlV2DashboardGalrotec
    {
        #region Types
        /// <summary>
        /// HtmlV2DashBoard subpages
        /// </summary>
        public static class Subpages
        {
            /// <summary>
            /// Main page real time
            /// </summary>
            public static string Realtime = "real_time";
            /// <summary>
            /// Records subpage
            /// </summary>
            public static string Records = "records";
            /// <summary>
            /// Configuration subpage
            /// </summary>
            public static string Configuration = "configuration";
            /// <summary>
            /// Advanced configuration subpage
            /// </summary>
            public static string AdvancedConfiguration = "advanced_configuration";
        }
        #endregion

        #region Members

        #region Public functions
        /// <summary>
        /// Append Panels for the Advanced configuration subpage
        /// </summary>
        /// <param name="html"></param>
        /// <param name="info"></param>
        /// <param name="compasMonitoringGlobals"></param>
#pragma warning disable 0618
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboardGalrotecAdvancedConfiguration(
            ref StringBuilder html,
            InfoForResponseGeneration info,
            CompasGlobals compasMonitoringGlobals)
        {
            // Built before anything is appended, because the advanced configuration table reads
            // its Sp151 reference.
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);

            // Nothing is added to this list here, so the closing AppendPanelsInContainer call
            // receives it empty; the visible content comes from tabsGeneral.
            var panels = new List<SmartPanel>();

            // The container opened here is closed by the last Append of this method, so the tabs
            // and the panel block both sit inside it.
            html.Append("<div class ='container'>");

            // Passing the AdvancedConfiguration key makes GalrotecTabIsActive mark that tab as the
            // active one.
            AppendGalrotecTabs(ref html, Subpages.AdvancedConfiguration, info.Lang);

            const string generalInfos = "Advanced Configuration";
            // With info.Lang "fr" this gives
            // "index.html?page=dashboard&amp;subpage=advanced_configuration&lang=fr"; the subpage
            // key and the language are the same ones the tab links carry.
            var baseLink = "index.html?page=dashboard&amp;subpage=" + Subpages.AdvancedConfiguration + "&lang=" + LangParam(info.Lang);



            var tabsGeneral = new List<StringBuilder>();
            // The globals are passed as well as ainfo because the network and GPS rows read
            // compasMonitoringGlobals directly rather than through GalrotecInfo.
            var advancedConfigurationTable = GetAdvancedConfigurationTable(ainfo, info, compasMonitoringGlobals);
            // The panel id "gi" and the BaseLink set in the initializer go into the panel's
            // rendered HTML block.
            var panelAdvancedConfiguration = new SmartPanel((IStrPtr)InternalStr.New(generalInfos), advancedConfigurationTable, "gi", info, true)
                {
                    BaseLink = baseLink
                };
            // GetHtmlBlock turns the panel into a StringBuilder so that it can go into the
            // two-column layout helper.
            tabsGeneral.Add(panelAdvancedConfiguration.GetHtmlBlock());
            // There is only one block here, so the two-column helper places a single panel.
            HtmlV2Generic.AppendListOfStringBuilderIn2Columns(tabsGeneral, ref html, false);

            HtmlV2.AppendPanelsInContainer(ref html, panels, 1);
            html.Append("</div>");
        }
#pragma warning restore 0618
        /// <summary>
        /// Generate HTML for Configuration subpage
        /// </summary>
        /// <param name="html">StringBuilder text</param>
        /// <param name="info">Information about the HTML</param>
        /// <param name="compasMonitoringGlobals">Get resource from monitoring globals objectn</param>
#pragma warning disable 0618
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboardGalrotecConfiguration(
            ref StringBuilder html,
            InfoForResponseGeneration info,
            CompasGlobals compasMonitoringGlobals)
        {
            
            // Like the advanced page, this list is never filled and the closing container call
            // gets it empty.
            var panels = new List<SmartPanel>();

            html.Append("<div class ='container'>");
            AppendGalrotecTabs(ref html, Subpages.Configuration, info.Lang);

            var tabsGeneral = new List<StringBuilder>();
            // Every table builder below dereferences ainfo.Sp151, which is why all of them sit
            // inside the null check that follows.
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);

            // When Sp151 is null the page shows only the tab strip inside an empty container.
            if (ainfo.Sp151 != null)
            {
                const string generalInfos = "General Information";
                // Same link shape as the advanced page but with the configuration key, for example
                // "index.html?page=dashboard&amp;subpage=configuration&lang=en".
                var baseLink = "index.html?page=dashboard&amp;subpage=" + Subpages.Configuration + "&lang=" + LangParam(info.Lang);
                // Because the configuration flow has SubPage set to Configuration, this table
                // leaves out its temperature and humidity rows.
                var lineInformationTable = GetLineInformationTable(ainfo, info);
                var panelGeneral = new SmartPanel((IStrPtr)InternalStr.New(generalInfos), lineInformationTable, "gi", info, true)
                    {
                        BaseLink = baseLink
                    };
                tabsGeneral.Add(panelGeneral.GetHtmlBlock());


                // On the Configuration subpage this table also lists disabled slots, since its
                // filter lets every row through for that subpage.
                var cvDescInformationTable = GetCvDescInformationTable(ainfo, info);
                var panelCvDescInf = new SmartPanel((Features.Strings.IStrPtr)CStr.Specific.TrackCircuitIDConfiguration, cvDescInformationTable, "cvinf", info, true)
                {
                    BaseLink = baseLink
                };
                tabsGeneral.Add(panelCvDescInf.GetHtmlBlock());
                // In configuration form this table adds the Mode and Tc Status columns and drops
                // the live Status, RX, TX and Active Alarm columns.
                var cvInformationTable = GetCvInformationTable(ainfo, info);
                var panelCvInf = new SmartPanel((Features.Strings.IStrPtr)CStr.Specific.TrackCircuitsConfiguration, cvInformationTable, "cvi", info, true)
                {
                    BaseLink = baseLink
                };
                tabsGeneral.Add(panelCvInf.GetHtmlBlock());

                // Through the dispatcher this method runs only when SubPage is Configuration, so
                // this panel is added on that path; a caller with another SubPage would get three
                // panels.
                if ((info.SubPage == Subpages.Configuration) && ainfo.Sp151 != null)
                {
                    // Lists every slot with its five alarm severity settings and delay controls,
                    // whatever each slot's mode.
                    var cvAlarmConfigTable = GetCvAlarmConfigTable(ainfo, info);
                    var panelCvAlarmConfigTable = new SmartPanel((Features.Strings.IStrPtr)CStr.Specific.TrackCircuitsAlarmConfiguration, cvAlarmConfigTable, "cvac", info, true)
                    {
                        BaseLink = baseLink
                    };
                    tabsGeneral.Add(panelCvAlarmConfigTable.GetHtmlBlock());
                }

                // The blocks keep the order in which they were added: general information, TC
                // descriptions, TC configuration, then alarm configuration.
                HtmlV2Generic.AppendListOfStringBuilderIn2Columns(tabsGeneral, ref html,false);

            }
            
            // Closes the page with the same empty-panel call and closing div as the advanced page.
            HtmlV2.AppendPanelsInContainer(ref html, panels, 1);
            html.Append("</div>");
        }
#pragma warning restore 0618



        /// <summary>
        /// Turns a language code into a value that can go into an href query: it is URL-escaped
        /// first, then HTML-encoded for the attribute. A null language gives "", so the link ends
        /// with "&amp;lang=". A value such as "a b" becomes "a%20b".
        /// </summary>
        private static string LangParam(string lang)
        {
            return lang == null ? "" : WebUtility.HtmlEncode(Uri.EscapeDataString(lang));
        }

        /// <summary>
        /// Returns the text to put right after "&lt;li": for example,
        /// GalrotecTabIsActive("records", "records") yields " class=\"active\"", which gives &lt;li
        /// class="active"&gt;, and any other pair yields nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GalrotecTabIsActive(string str, string mode)
        {
            if (str == mode)
            {
                // The leading space is needed because the result is joined directly to "<li" with
                // no separator.
                return " class=\"active\"";
            }
            return "";
        }



        /// <summary>
        /// Append Galrotec tabs
        /// </summary>
        /// <param name="html"></param>
        /// <param name="subpage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendGalrotecTabs(ref StringBuilder html, string subpage, string lang )
        {

            // One bootstrap row split into two half-width columns: the tab list on the left and
            // the logo on the right.
            html.Append("<div class = 'row'>");
            
            html.Append("<div class='col-md-6'>");
            html.Append("<ul class='nav nav-tabs'>");
            // The real-time tab is active only when subpage is "", which is the value
            // AppendDashboardGalrotecSubPageRealTime passes. Its link has no subpage or lang
            // parameter, so the dispatcher sees an empty SubPage and renders the real-time view.
            html.Append("<li" + GalrotecTabIsActive("", subpage) + "><a href='index.html?page=dashboard'>Real Time View</a></li>");
            // Each of the other tabs links with its Subpages key and the escaped language, and the
            // dispatcher compares that key with info.SubPage.
            html.Append("<li" + GalrotecTabIsActive(Subpages.Records, subpage) + "><a href='index.html?page=dashboard&amp;subpage=" + Subpages.Records + "&lang=" + LangParam(lang) + "'>Records</a></li>");
            html.Append("<li" + GalrotecTabIsActive(Subpages.Configuration, subpage) + "><a href='index.html?page=dashboard&amp;subpage=" + Subpages.Configuration + "&lang=" + LangParam(lang) + "'>Configuration</a></li>");
            html.Append("<li" + GalrotecTabIsActive(Subpages.AdvancedConfiguration, subpage) + "><a href='index.html?page=dashboard&amp;subpage=" + Subpages.AdvancedConfiguration + "&lang=" + LangParam(lang) + "'>Advanced Configuration</a></li>");
            html.Append("</ul>");
            html.Append("</div>");

            html.Append("<div class='col-md-6'>");
            // A fixed logo image with set dimensions, placed in the right-hand column.
            html.Append("<img class='right' src='images/logoGalrotecAlpha.png'  height=67 width=400 alt = 'Galrotec Logo'>");
            html.Append("</div>");

            html.Append("</div>");
        }
#pragma warning restore 0618
        /// <summary>
        /// Append Panels for Galrotec's real time subpage
        /// </summary>
        /// <param name="html"></param>
        /// <param name="info"></param>
        /// <param name="compasMonitoringGlobals"></param>
#pragma warning disable 0618
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboardGalrotecSubPageRealTime(
            ref StringBuilder html,
            InfoForResponseGeneration info,
            CompasGlobals compasMonitoringGlobals)
        {
            // This list receives at most two panels, the summary and the charts, and both depend
            // on Sp151.
            var panels = new List<SmartPanel>();
            // An empty sensor and actuator dictionary makes the method return before the container
            // or tabs are written, so it adds nothing to html.
            if (compasMonitoringGlobals.Site.DicoOfSensorsAndActuators.Count == 0)
            {
                //Do nothing (waiting for Reload)
                return;
            }
            // Every read of Sp151 below depends on the null check that follows.
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);

            if (ainfo.Sp151 != null)
            {

                // Three separate uids, one for each of the temperature, RX and TX charts. The
                // script below builds JavaScript names such as "period" + uid, "arrayOfPath" + uid
                // and "GetChartData" + uid from them, so the charts do not share variables.
                var uidChartThermometer = HtmlV2Site.GetUidChart();
                var uidChartRx = HtmlV2Site.GetUidChart();
                var uidChartTx = HtmlV2Site.GetUidChart();

                // The summary tables are built into their own builder, which becomes the body of
                // the real-time panel.
                var strSummary = new StringBuilder();
                AppendGalrotecSummary(ref strSummary, info, compasMonitoringGlobals);
                // The panel id "DashGalrotecSummary" matches the id in the refresh URL below.
                var realTime = new SmartPanel(CStr.Gen.RealTimeData, strSummary, "DashGalrotecSummary", info);

                // Adds to the summary builder the refresh script for a URL whose id matches the
                // panel id.
                HtmlV2Dashboards.AppendJavascriptForDivRefresh(
                    ref strSummary,
                    "dashDiv.html?id=DashGalrotecSummary",
                    "DashGalrotecSummaryContent",
                    5000);
                // The summary panel is added first, so it comes before the charts panel in the
                // layout.
                panels.Add(realTime);


                // Each list gets one entry per enabled slot: the RX list takes the RX voltage
                // element and the TX list takes the TX level element.
                var listOfRx = new List<ElementData>();
                var listOftx = new List<ElementData>();

                // The Rx and Tx lists take one entry per enabled circuit, in node order. Their
                // index k must match listArf[k] built below, because the script loop reads
                // pathTempDataRx[k] and pathTempDataTx[k] for slot listArf[k]. That match holds
                // only while each CvsGalrotec has exactly six entries, the same six the slot loop
                // reads.
                foreach (var cv in ainfo.Sp151.CvsGalrotec)
                {
                    // Disabled slots are skipped here and also in the slot loop below, which keeps
                    // both sequences in the same order.
                    if (cv.Mode == LinkableTcGalrotec.TcMode.Disabled) continue;
                    listOfRx.Add(cv.EdRxVoltage);
                    listOftx.Add(cv.EdTxLevel);
                }
                // The second node is optional; without it only slots 0 to 5 can appear.
                if (ainfo.Sp1512 != null)
                {
                    foreach (var cv in ainfo.Sp1512.CvsGalrotec)
                    {
                        if (cv.Mode == LinkableTcGalrotec.TcMode.Disabled) continue;
                        listOfRx.Add(cv.EdRxVoltage);
                        listOftx.Add(cv.EdTxLevel);
                    }
                }
                
                // Holds the whole charts panel body: the period buttons, an optional temperature
                // chart, the TC checkbox table, the RX chart, the TX chart and the script.
                var base840 = new StringBuilder();
                base840.Append("<div class='btn-group btn-sm btn-group-justified' data-toggle='buttons'>");
                // The input ids pSecond, pMinute, pHour, pDay and pDelta are what the radio change
                // handler tests to choose a period; Second starts active to match the "second"
                // period the charts are created with.
                base840.Append("<label class='btn btn-default btn-sm active'><input type='radio' name='options' id='pSecond'>Second</label>");
                base840.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pMinute'>Minute</label>");
                base840.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pHour'>Hour</label>");
                base840.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pDay'>Day</label>");
                base840.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pDelta'>Delta</label>");
                base840.Append("</div>");
                

                // The temperature and humidity chart exists only when Sa101 is present, and its
                // reload call in the script is emitted under the same check.
                if (ainfo.Sa101 != null)
                {
                    var edTtempandHum = new List<ElementData>();
                    // Entries 11 and 12 of Sa101.TableData are the elements that
                    // GetLineInformationTable shows as Temperature and Humidity.
                    edTtempandHum.Add(ainfo.Sa101.TableData[11]);
                    edTtempandHum.Add(ainfo.Sa101.TableData[12]);


                    // The initial period is "second", the same as the Second button that starts
                    // active.
                    HtmlV2Site.AppendChartForElementData(edTtempandHum, base840, "second", uidChartThermometer,
                        false, 5000, true);
                }

                // A table with one header cell and one checkbox per enabled slot; the checkboxes
                // decide which slot paths the script sends to the RX and TX charts.
                base840.Append("<table class=\"table table-condensed table-responsive\">");
                base840.Append("<thead><tr>");
                // Collects the slot numbers (0 to 11) of the enabled TCs in ascending order; the
                // header row, the checkbox row and the script loop all iterate it.
                var listArf = new List<int>();
                // Slots 0 to 5 map to Sp151 and slots 6 to 11 to Sp1512.
                for (var i = 0; i < 12; i++)
                {
                    LinkableTcGalrotec
                        cv = null;
                    if (i < 6)
                    {
                        // This indexes Sp151 without a count check, so Sp151.CvsGalrotec needs at
                        // least six entries here.
                        cv = ainfo.Sp151.CvsGalrotec[i];
                    }
                    else if (ainfo.Sp1512 != null && i < 12)
                    {
                        // Slot i maps to entry i - 6 of the second node, so slot 8 reads
                        // Sp1512.CvsGalrotec[2]; this index has no count check either.
                        cv = ainfo.Sp1512.CvsGalrotec[i - 6];
                    }
                    // A null cv happens for slots 6 to 11 when Sp1512 is missing; those slots and
                    // disabled ones get no header cell and no checkbox.
                    if (cv == null || cv.Mode == LinkableTcGalrotec.TcMode.Disabled) continue;
                    listArf.Add(i);
                    // Header labels are one-based and two digits wide: slot 0 is shown as TC01 and
                    // slot 11 as TC12.
                    base840.Append("<th class='text-center'>TC" + (i + 1).ToString("00") + "</th>");
                }
                base840.Append("</tr></thead>");
                base840.Append("<tbody>");
                base840.Append("<tr>");
                // Marks the first enabled slot, the only checkbox that starts checked, to match
                // the single RX and TX series charted at load.
                var one = true;
                foreach (var i in listArf)
                {
                    if (one)
                    {
                        // Checkbox ids are one-based, so slot 7 gets id cbcv8; the script loop
                        // builds the same id from the same slot number.
                        base840.Append("<td class='text-center'><input id ='cbcv" + (i + 1).ToString(CultureInfo.InvariantCulture) + "' type='checkbox' checked></td>");
                    }
                    else
                    {
                        base840.Append("<td class='text-center'><input id ='cbcv" + (i + 1).ToString(CultureInfo.InvariantCulture) + "' type='checkbox'></td>");
                    }
                    one = false;
                }
                base840.Append("</tr>");

                base840.Append("</tbody></table>");
                
                // Only the first enabled circuit is charted at load, which is why only its
                // checkbox starts checked. The range is empty when every circuit is disabled.
                HtmlV2Site.AppendChartForElementData(listOfRx.GetRange(0, Math.Min(1, listOfRx.Count)),
                    base840, "second", uidChartRx,
                    false, 5000, true);

                // Takes the first TX element in the same way as the RX chart, so both charts start
                // on the same slot.
                var listOfTxToDisplay = listOftx.GetRange(0, Math.Min(1, listOftx.Count));
                HtmlV2Site.AppendChartForElementData(listOfTxToDisplay,
                    base840, "second", uidChartTx,
                    false, 5000, true);
                // The script defines RefreshChartArrays, which rebuilds the RX and TX path arrays
                // from the checked boxes and reloads both charts. It binds that function to
                // checkbox changes and binds a period switch to radio changes.
                base840.Append("<script>");
                base840.Append("$(document).ready(function () {");
                base840.Append("function RefreshChartArrays(){");
                base840.Append("var tempArrayRx = new Array();var tempArrayTx = new Array();");
                // The loop below reads these arrays by position k, so it relies on one path per
                // list element in list order.
                var pathTempDataRx = HtmlV2Site.GetPathForListOfRecordsCharts(listOfRx);
                var pathTempDataTx = HtmlV2Site.GetPathForListOfRecordsCharts(listOftx);


                for (var k = 0; k < listArf.Count; k++)
                {
                    // Holds the slot number (0 to 11) behind position k; it is used to pick the
                    // node entry and to build the checkbox id.
                    var all = listArf[k];
                    var addToTx = "";
                    // Slots 0 to 5 index Sp151 directly, and higher slots index Sp1512 at slot
                    // minus 6.
                    if (listArf[k] <= 5 && ainfo.Sp151 != null)
                    {
                        // A TX path is added only for TxRx or Tx mode, so a checked Rx-only slot
                        // adds a series to the RX chart and nothing to the TX chart.
                        if (ainfo.Sp151.CvsGalrotec[all].Mode == LinkableTcGalrotec.TcMode.TxRx || ainfo.Sp151.CvsGalrotec[all].Mode == LinkableTcGalrotec.TcMode.Tx)
                        {
                            addToTx = "tempArrayTx.push('" + pathTempDataTx[k] + "');";
                        }
                    }
                    else if (listArf[k] > 5 && ainfo.Sp1512 != null)
                    {
                        if (ainfo.Sp1512.CvsGalrotec[all - 6].Mode == LinkableTcGalrotec.TcMode.TxRx || ainfo.Sp1512.CvsGalrotec[all - 6].Mode == LinkableTcGalrotec.TcMode.Tx)
                        {
                            addToTx = "tempArrayTx.push('" + pathTempDataTx[k] + "');";
                        }
                    }
                    // For slot 0 in TxRx mode this writes: if
                    // ($('#cbcv1').is(':checked')){tempArrayRx.push('<rx
                    // path>');tempArrayTx.push('<tx path>');}.
                    base840.Append("if ($('#cbcv" + (all + 1).ToString(CultureInfo.InvariantCulture) + "').is(':checked')){tempArrayRx.push('" + pathTempDataRx[k] + "');" + addToTx + "}");
                }
                // The rebuilt arrays replace the per-chart path variables, and the GetChartData
                // calls that follow reload both charts with them.
                base840.Append("arrayOfPath" + uidChartRx + "=tempArrayRx;");
                base840.Append("arrayOfPath" + uidChartTx + "=tempArrayTx;");

                base840.Append("GetChartData" + uidChartRx + "();GetChartData" + uidChartTx + "();}");
                // The selector matches every checkbox in the document, so any checkbox change
                // reruns RefreshChartArrays.
                base840.Append("$('input:checkbox').change(function () {RefreshChartArrays();});");
                // Maps the clicked button id to one period for all three charts: pMinute, pHour,
                // pDay and pDelta set their own value, and any other id, including pSecond, sets
                // 'second'. The handler body stays open for the reload calls appended next.
                base840.Append("$('input:radio').change(function (){if(this.id == 'pMinute'){period" + uidChartRx + "='minute';period" + uidChartTx + "='minute';period" + uidChartThermometer + "='minute';}else if(this.id == 'pHour'){period" + uidChartRx + "='hour';period" + uidChartTx + "='hour';period" + uidChartThermometer + "='hour';}else if(this.id == 'pDay'){period" + uidChartRx + "='day';period" + uidChartTx + "='day';period" + uidChartThermometer + "='day';}else if(this.id == 'pDelta'){period" + uidChartRx + "='delta';period" + uidChartTx + "='delta';period" + uidChartThermometer + "='delta';}else {period" + uidChartRx + "='second';period" + uidChartTx + "='second';period" + uidChartThermometer + "='second';}");
                if (ainfo.Sa101 != null)
                {
                    // Emitted only when the temperature chart was appended above, which is the
                    // same Sa101 check.
                    base840.Append("GetChartData" + uidChartThermometer + "();");
                }
                // Reloads the RX and TX charts after a period change, then closes the radio
                // handler and the ready function.
                base840.Append("GetChartData" + uidChartRx + "();GetChartData" + uidChartTx + "();});});");
                base840.Append("</script>");
                // The charts panel comes second, after the real-time summary panel.
                panels.Add(new SmartPanel(CStr.Gen.Charts, base840, "charts", info));
            }

            // The container is opened only after both panels are built, so the output order is
            // tabs first, then panels.
            html.Append("<div class ='container'>");
            // tabs
            AppendGalrotecTabs(ref html, "", info.Lang);

            // This subpage passes 2 to the container helper, where the other subpages pass 1.
            HtmlV2.AppendPanelsInContainer(ref html, panels, 2);
            html.Append("</div>");
        }
#pragma warning restore 0618

        /// <summary>
        /// Append Panels for Galrotec's records subpage
        /// </summary>
        /// <param name="html"></param>
        /// <param name="info"></param>
        /// <param name="compasMonitoringGlobals"></param>
#pragma warning disable 0618
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboardGalrotecSubPageRecords(
            ref StringBuilder html,
            InfoForResponseGeneration info,
            CompasGlobals compasMonitoringGlobals)
        {
            // This page adds at most one panel, the charts area.
            var panels = new List<SmartPanel>();
            // As on the real-time page, an empty dictionary means nothing at all is appended, not
            // even the tabs.
            if (compasMonitoringGlobals.Site.DicoOfSensorsAndActuators.Count == 0)
            {
                //Do nothing (waiting for Reload)
                return;
            }
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);

            if (ainfo.Sp151 != null)
            {
                // One uid is enough here because every series goes into a single charts area.
                var uidChart = HtmlV2Site.GetUidChart();


                // Unlike the real-time lists, this one has no mode filter: disabled slots are
                // included too. The order is temperature and humidity when present, then an RX and
                // TX pair per slot, Sp151 first.
                var chartArea = new List<ElementData>();
                if (ainfo.Sa101 != null)
                {
                    chartArea.Add(ainfo.Sa101.TableData[11]);
                    chartArea.Add(ainfo.Sa101.TableData[12]);
                }

                foreach (var cv in ainfo.Sp151.CvsGalrotec)
                {
                    chartArea.Add(cv.EdRxVoltage);
                    chartArea.Add(cv.EdTxLevel);
                }
                if (ainfo.Sp1512 != null)
                {
                    foreach (var cv in ainfo.Sp1512.CvsGalrotec)
                    {
                        chartArea.Add(cv.EdRxVoltage);
                        chartArea.Add(cv.EdTxLevel);
                    }
                }


                // The charts area is built by HtmlV2Site from the element list and the globals;
                // WithPopupFeature is set only on this panel.
                panels.Add(new SmartPanel(CStr.Gen.Charts, HtmlV2Site.GetChartsArea(chartArea, uidChart, info, compasMonitoringGlobals), "charts", info)
                {
                    WithPopupFeature = true
                });
            }


            // Same layout order as the other subpages: container, tabs with the Records key marked
            // active, then the panels.
            html.Append("<div class ='container'>");
            // tabs
            AppendGalrotecTabs(ref html, Subpages.Records, info.Lang);

            // panels
            HtmlV2.AppendPanelsInContainer(ref html, panels, 1);
            html.Append("</div>");
        }
#pragma warning restore 0618
        /// <summary>
        /// Append HTML for Galrotec's Dashboards
        /// </summary>
        /// <param name="html"></param>
        /// <param name="info"></param>
        /// <param name="compasMonitoringGlobals"></param>
#pragma warning disable 0618
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboardGalrotec(
            ref StringBuilder html,
            InfoForResponseGeneration info,
            CompasGlobals compasMonitoringGlobals)
        {
            // A null or empty SubPage, or "real_time", renders the real-time view. Any value that
            // matches none of the four keys returns without appending anything.
            if (string.IsNullOrEmpty(info.SubPage) || (info.SubPage == Subpages.Realtime))
            {
                AppendDashboardGalrotecSubPageRealTime(ref html, info, compasMonitoringGlobals);
                return;
            }
            if (info.SubPage == Subpages.Records)
            {
                AppendDashboardGalrotecSubPageRecords(ref html, info, compasMonitoringGlobals);
                return;
            }

            if (info.SubPage == Subpages.Configuration)
            {
                AppendDashboardGalrotecConfiguration(ref html, info, compasMonitoringGlobals);
                return;
            }
            if (info.SubPage == Subpages.AdvancedConfiguration)
            {
                AppendDashboardGalrotecAdvancedConfiguration(ref html, info, compasMonitoringGlobals);
                return;
            }
        }
        #endregion


#pragma warning restore 0618
        #region MainTable
        /// <summary>
        /// Wraps the content in a cell without encoding it, so callers must pass HTML that is
        /// already safe to insert as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetdTd(string content)
        {
            return "<td>" + content + "</td>";
        }

        /// <summary>
        /// Writes one table row with a cell for each string, in list order; an empty list gives
        /// "&lt;tr&gt;&lt;/tr&gt;". Cell contents are inserted without encoding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendTr(List<string> tds, ref StringBuilder strb)
        {
            strb.Append("<tr>");
            foreach (var td in tds)
            {
                strb.Append("<td>" + td + "</td>");
            }
            strb.Append("</tr>");
        }


        #region LineInformationTable

        /// <summary>
        /// Builds a two-column table of the site's location fields, with the five proxy group rows
        /// first and then temperature and humidity where they apply.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder GetLineInformationTable(GalrotecInfo ainfo, InfoForResponseGeneration info)
        {
            var str = new StringBuilder();
            str.Append("<table class=\"table table-condensed table-responsive\">");
            str.Append("<thead>");
            str.Append("<tr>");
            str.Append("<th>Variable</th>");
            str.Append("<th>Value</th>");
            str.Append("</tr>");
            str.Append("</thead>");
            str.Append("<tbody>");
            
            // Without a proxy site the five location rows are left out; the table can then contain
            // only headers.
            if (ainfo.ProxySite != null)
            {
                var proxySite = ainfo.ProxySite;
                // The value cells come from AppendDescriptionValueArea with info.ConfigMode, so
                // the same rows serve both the read-only and the config-mode rendering.
                AppendTr(
                    new List<string>
                    {
                        "Customer Network:",  HtmlV2Site.AppendDescriptionValueArea(proxySite.EdGroup1, info.Lang,info.ConfigMode)
                     },
                    ref str);
                AppendTr(
                    new List<string>
                    {
                        "Line:",HtmlV2Site.AppendDescriptionValueArea(proxySite.EdGroup2, info.Lang, info.ConfigMode)
                    },
                    ref str);
                AppendTr(
                    new List<string>
                    {
                        "Station:",
                        HtmlV2Site.AppendDescriptionValueArea(proxySite.EdGroup3, info.Lang, info.ConfigMode)
                        
                    },
                    ref str);
                AppendTr(
                    new List<string>
                    {
                        "Cabinet:",
                        HtmlV2Site.AppendDescriptionValueArea(proxySite.EdGroup4, info.Lang, info.ConfigMode)
                    },
                    ref str);
                AppendTr(
                    new List<string>
                    {
                        "Frame:",
                        HtmlV2Site.AppendDescriptionValueArea(proxySite.EdGroup5, info.Lang, info.ConfigMode)
                    },
                    ref str);
            }
            // Temperature and humidity rows appear only outside the Configuration subpage, which
            // is how the real-time summary gets them and the configuration panel does not.
            if (ainfo.Sa101 != null && info.SubPage != Subpages.Configuration)
            {
                AppendTr(
                    new List<string>
                    {
                        "Temperature:",
                        HtmlV2Site.GetDataValueArea(ainfo.Sa101.TableData[11], info.Lang)
                    },
                    ref str);
                AppendTr(
                    new List<string>
                    {
                        "Humidity:",
                        HtmlV2Site.GetDataValueArea(ainfo.Sa101.TableData[12], info.Lang)
                    },
                    ref str);
            }
            str.Append("</tbody>");
            str.Append("</table>");
            return str;
        }
        #endregion

        #region ConfigCvDescTable

        /// <summary>
        /// Builds one row per TC slot with its name, technical post and INES/RIAM identifier. Sp151
        /// must be non-null, because it is dereferenced without a check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder GetCvDescInformationTable(GalrotecInfo alst, InfoForResponseGeneration info)
        {
            var strConfig = new StringBuilder();
            strConfig.Append("<table class=\"table table-condensed table-responsive\">");
            strConfig.Append("<thead><tr>");
            strConfig.Append("<th>TC</th>");
            strConfig.Append("<th>Name</th>");
            strConfig.Append("<th>Technical Post</th>");
            strConfig.Append("<th>INES/RIAM ID</th>");
            strConfig.Append("</tr></thead>");
            strConfig.Append("<tbody>");
                // Walks the twelve slots in the same 0 to 5 and 6 to 11 split as the other slot
                // tables.
                for (int i = 0; i < 12; i++)
                {
                    LinkableTcGalrotec cv = null;
                    // The Count == 6 test skips a node's slots when it does not hold exactly six
                    // entries, instead of indexing past its end.
                    if (i < 6 && alst.Sp151.CvsGalrotec.Count == 6)
                    {
                        cv = alst.Sp151.CvsGalrotec[i];
                    }
                    else if (alst.Sp1512 != null && i < 12 && alst.Sp1512.CvsGalrotec.Count == 6)
                    {
                        // Slot i maps to entry i - 6, so slot 11 reads Sp1512.CvsGalrotec[5].
                        cv = alst.Sp1512.CvsGalrotec[i - 6];
                    }

                    // Null means the second node is missing or its count is not six.
                    if (cv == null) continue;

                    // Disabled slots are shown only on the Configuration subpage; elsewhere only
                    // active ones are listed.
                    if (cv.Mode != LinkableTcGalrotec.TcMode.Disabled || info.SubPage == Subpages.Configuration)
                    {
                        // Row colour comes from the most severe active alarm: Warning gives
                        // "active", Minor gives "warning", Major and Critical give "danger". No
                        // alarm, or any other severity, leaves the row unstyled.
                        var highestAlarmElt = cv.GetHighestSeverityActiveAlarm();
                        var strClass = "";
                        if (highestAlarmElt != null)
                        {
                            switch (highestAlarmElt.SeverityType)
                            {
                                case SeverityType.Warning:
                                    strClass = "class=\"active\"";
                                    break;
                                case SeverityType.Minor:
                                    strClass = "class=\"warning\"";
                                    break;
                                case SeverityType.Major:
                                case SeverityType.Critical:
                                    strClass = "class=\"danger\"";
                                    break;
                            }
                        }
                        // With no alarm class this writes "<tr >", which is still a valid tag.
                        strConfig.Append("<tr " + strClass + ">");

                        // The TC column is one-based, matching the TCnn labels on the real-time
                        // page.
                        strConfig.Append(GetdTd((i + 1).ToString(CultureInfo.InvariantCulture)));

                        strConfig.Append("<td>");
                        strConfig.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdName, info.Lang, info.ConfigMode));
                        strConfig.Append("</td>");

                        strConfig.Append("<td>");
                        strConfig.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdTechPost, info.Lang, info.ConfigMode));
                        strConfig.Append("</td>");

                        strConfig.Append("<td>");
                        strConfig.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdInes, info.Lang, info.ConfigMode));
                        strConfig.Append("</td>");

                        strConfig.Append("</tr>");
                    }
                }

            strConfig.Append("</tbody></table>");
            return strConfig;
        }
        #endregion

        #region AdvancedConfigurationTable
        /// <summary>
        /// Builds a sectioned table with threshold settings, then network settings, then GPS
        /// coordinates; each section starts with a full-width "active" header row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder GetAdvancedConfigurationTable(GalrotecInfo ainfo, InfoForResponseGeneration info,CompasGlobals compasMonitoringGlobals)
        {
            var strConfig = new StringBuilder();
            strConfig.Append("<table class=\"table table-condensed table-responsive\">");
            strConfig.Append("<tbody>");



            if (ainfo.Sp151 != null)
            {
                // The threshold settings come from a static on NodeExtensionAdioSp0151, not from
                // ainfo, so they are shared process-wide; ainfo.Sp151 only decides whether this
                // section is shown.
                if (NodeExtensionAdioSp0151.AdvTcConfig != null)
                {
                    strConfig.Append("<tr class='active'><th colspan='2' width='30%'>Advanced Threshold</th></tr>");
                    var advTcConfig = NodeExtensionAdioSp0151.AdvTcConfig;
                    // Each row pairs an element's display name with its value area rendered in the
                    // current config mode.
                    AppendTr(
                        new List<string>
                    {
                        advTcConfig.EcA.NamePtr.Str,
                        HtmlV2Site.AppendConfigValueArea(advTcConfig.EcA, info.Lang, info.ConfigMode)
                    },
                        ref strConfig);
                    AppendTr(
                        new List<string>
                    {
                        advTcConfig.EcC.NamePtr.Str,
                        HtmlV2Site.AppendConfigValueArea(advTcConfig.EcC, info.Lang, info.ConfigMode)
                    },
                        ref strConfig);
                    AppendTr(
                        new List<string>
                    {
                        advTcConfig.EcBusy.NamePtr.Str,
                        HtmlV2Site.AppendConfigValueArea(advTcConfig.EcBusy, info.Lang, info.ConfigMode)
                    },
                        ref strConfig);
                    AppendTr(
                        new List<string>
                    {
                        advTcConfig.EcFreeOccupiedSource.NamePtr.Str,
                        HtmlV2Site.AppendConfigValueArea(advTcConfig.EcFreeOccupiedSource, info.Lang, info.ConfigMode)
                    },
                        ref strConfig);
                    // The threshold row is left out while that element is Disabled; the four rows
                    // above are always written.
                    if (!advTcConfig.EcThresholdFreeOccupiedStatus.Disabled)
                    {
                        AppendTr(
                            new List<string>
                            {
                                advTcConfig.EcThresholdFreeOccupiedStatus.NamePtr.Str,
                                HtmlV2Site.AppendConfigValueArea(advTcConfig.EcThresholdFreeOccupiedStatus,
                                    info.Lang, info.ConfigMode)
                            },
                            ref strConfig);
                    }
                }
            }

            // Both the network and GPS sections depend on ProxyS, even though the network rows
            // read NetworkConfig.
            if (compasMonitoringGlobals.Site.ProxyS != null)
            {

                var proxySite = compasMonitoringGlobals.Site.ProxyS;
                strConfig.Append("<tr class='active'><th colspan='2'>Network Configuration</th></tr>");
                AppendTr(
                    new List<string>
                    {
                        compasMonitoringGlobals.NetworkConfig.DhcpEnabled.NamePtr.Str,
                        HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.DhcpEnabled, info.Lang, info.ConfigMode)
                    },
                    ref strConfig);
                AppendTr(
                    new List<string>
                    {
                        compasMonitoringGlobals.NetworkConfig.IpAddress.NamePtr.Str,
                        HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.IpAddress, info.Lang, info.ConfigMode)
                    },
                    ref strConfig);
              

                AppendTr(
                    new List<string>
                    {
                        compasMonitoringGlobals.NetworkConfig.SubnetMask.NamePtr.Str,
                        HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.SubnetMask, info.Lang, info.ConfigMode)
                    },
                    ref strConfig);
                AppendTr(
                    new List<string>
                    {
                        compasMonitoringGlobals.NetworkConfig.DefaultGateway.NamePtr.Str,
                        HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.DefaultGateway, info.Lang, info.ConfigMode)
                    },
                    ref strConfig);
                AppendTr(
                    new List<string>
                    {
                        compasMonitoringGlobals.NetworkConfig.Dns1.NamePtr.Str,
                        HtmlV2Site.AppendConfigValueArea(compasMonitoringGlobals.NetworkConfig.Dns1, info.Lang, info.ConfigMode)
                    },
                    ref strConfig);
                // ApplyNetwork goes through AppendControlValueArea rather than the config area
                // that the other network rows use.
                AppendTr(
                    new List<string>
                    {
                        compasMonitoringGlobals.NetworkConfig.ApplyNetwork.NamePtr.Str,
                        HtmlV2Site.AppendControlValueArea(compasMonitoringGlobals.NetworkConfig.ApplyNetwork, info.Lang)
                    },
                    ref strConfig);

                //GPS Coordinate
                strConfig.Append("<tr class='active'><th colspan='2'>GPS Coordinates</th></tr>");
                // Latitude and longitude use the description value area with the config mode, like
                // the location fields in the line information table.
                AppendTr(
                    new List<string>
                    {
                        proxySite.CoordinateLatitude.NamePtr.Str,
                        HtmlV2Site.AppendDescriptionValueArea(proxySite.CoordinateLatitude, info.Lang, info.ConfigMode)
                    },
                    ref strConfig);
                AppendTr(
                    new List<string>
                    {
                        proxySite.CoordinateLongitude.NamePtr.Str,
                        HtmlV2Site.AppendDescriptionValueArea(proxySite.CoordinateLongitude, info.Lang, info.ConfigMode)
                    },
                    ref strConfig);
            }

            strConfig.Append("</tbody>");
            strConfig.Append("</table>");
            return strConfig;
        }
        #endregion

        #region ConfigCvParametersTable

        /// <summary>
        /// Builds one row per enabled TC slot with its reference RX voltage, when and by whom it
        /// was set, and a wizard button to store a new reference. Disabled slots are left out on
        /// every subpage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder GetCvReferenceTable(GalrotecInfo alst, InfoForResponseGeneration info)
        {
            var strConfig = new StringBuilder();
            strConfig.Append("<table class=\"table table-condensed table-responsive\">");
            strConfig.Append("<thead><tr>");
            strConfig.Append("<th>TC</th>");
            strConfig.Append("<th>Name</th>");
            strConfig.Append("<th>Ref Voltage</th>");
            strConfig.Append("<th>Ref DateTime</th>");
            strConfig.Append("<th>Ref Operator</th>");
            strConfig.Append("<th>Set Reference</th>");
            strConfig.Append("</tr></thead>");
            strConfig.Append("<tbody>");

            for (int i = 0; i < 12; i++)
            {
                LinkableTcGalrotec cv = null;
                // Uses the same Count == 6 guard as the description table, and Sp151 must be
                // non-null.
                if (i < 6 && alst.Sp151.CvsGalrotec.Count == 6)
                {
                    cv = alst.Sp151.CvsGalrotec[i];
                }
                else if (alst.Sp1512 != null && i < 12 && alst.Sp1512.CvsGalrotec.Count == 6)
                {
                    cv = alst.Sp1512.CvsGalrotec[i - 6];
                }
                if (cv != null)
                {
                    if (cv.Mode != LinkableTcGalrotec.TcMode.Disabled)
                    {
                        var highestAlarmElt = cv.GetHighestSeverityActiveAlarm();
                        var strClass = "";
                        if (highestAlarmElt != null)
                        {
                            switch (highestAlarmElt.SeverityType)
                            {
                                case SeverityType.Warning:
                                    strClass = "class=\"active\"";
                                    break;
                                case SeverityType.Minor:
                                    strClass = "class=\"warning\"";
                                    break;
                                case SeverityType.Major:
                                case SeverityType.Critical:
                                    strClass = "class=\"danger\"";
                                    break;
                            }
                        }
                        strConfig.Append("<tr " + strClass + ">");

                        strConfig.Append(GetdTd((i + 1).ToString(CultureInfo.InvariantCulture)));

                        strConfig.Append("<td>");
                        strConfig.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdName, info.Lang, info.ConfigMode));
                        strConfig.Append("</td>");
                        // The reference values are shown as plain text: voltage with its unit,
                        // then the date and operator strings.
                        strConfig.Append(GetdTd(cv.EdRefRxVoltage.GetStringWithUnit()));
                        strConfig.Append(GetdTd(cv.EdDateRefRxVoltage.GetString()));
                        strConfig.Append(GetdTd(cv.EdOperatorRefVoltage.GetString()));
                        // The wizard button identifier is the zero-based slot while the TC column
                        // is one-based, so the TC3 row gets button id "2".
                        strConfig.Append(
                            GetdTd(HtmlV2Generic.WizardButton(i.ToString(CultureInfo.InvariantCulture), cv.EcStoreRxVoltage.Wizard,
                                info.Lang)));
                        strConfig.Append("</tr>");
                    }
                }
            }

            strConfig.Append("</tbody></table>");
            return strConfig;
        }
        #endregion


        #region CvInformationTable

        /// <summary>
        /// Builds the TC table in two shapes: on Configuration it adds Mode and Tc Status, and on
        /// other subpages it adds live Status, RX, TX and Active Alarm. The header and row
        /// conditions must change together, or the cells drift under the wrong headers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder GetCvInformationTable(GalrotecInfo alst, InfoForResponseGeneration info)
        {
            var str = new StringBuilder();
            str.Append("<table class=\"table table-condensed table-responsive\">");
            str.Append("<thead><tr>");
            str.Append("<th>TC</th>");
            // The Mode and Tc Status header cells go before Name, matching the order of the cells
            // in each row.
            if (info.SubPage == Subpages.Configuration)
            {
                str.Append("<th>Mode</th>");
                str.Append("<th>Tc Status</th>");
            }
            str.Append("<th>Name</th>");
            if (info.SubPage != Subpages.Configuration)
            {
                // The Status column depends on an advanced configuration existing with a
                // free/occupied source other than None; each row tests the same condition.
                if (NodeExtensionAdioSp0151.AdvTcConfig != null && NodeExtensionAdioSp0151.AdvTcConfig.TheFreeOccupiedSource != LinkableTcGalrotecAdvancedConfig.FreeOccupiedSource.None)
                {
                    str.Append("<th>Status</th>");
                }
                str.Append("<th>RX</th>");
                str.Append("<th>TX</th>");
            }
            str.Append("<th>Freq (Hz)</th>");
            str.Append("<th>Code</th>");
            str.Append("<th>Length (m)</th>");
            str.Append("<th>Lk TC</th>");
            if (info.SubPage != Subpages.Configuration)
            {
                str.Append("<th>Active Alarm</th>");
            }
            str.Append("</tr></thead>");
            str.Append("<tbody>");
            // Uses the same twelve-slot walk and Count == 6 guard as the other slot tables.
            for (int i = 0; i < 12; i++)
            {
                LinkableTcGalrotec cv = null;
                if (i < 6 && alst.Sp151.CvsGalrotec.Count == 6)
                {
                    cv = alst.Sp151.CvsGalrotec[i];
                }
                else if (alst.Sp1512 != null && i < 12 && alst.Sp1512.CvsGalrotec.Count == 6)
                {
                    cv = alst.Sp1512.CvsGalrotec[i - 6];
                }

                if (cv == null) continue;

                // Disabled slots are listed only on Configuration, where their mode can still be
                // changed.
                if (cv.Mode != LinkableTcGalrotec.TcMode.Disabled || info.SubPage == Subpages.Configuration)
                {
                    var highestAlarmElt = cv.GetHighestSeverityActiveAlarm();
                    var strClass = "";
                    if (highestAlarmElt != null)
                    {
                        switch (highestAlarmElt.SeverityType)
                        {
                            case SeverityType.Warning:
                                strClass = "class=\"active\"";
                                break;
                            case SeverityType.Minor:
                                strClass = "class=\"warning\"";
                                break;
                            case SeverityType.Major:
                            case SeverityType.Critical:
                                strClass = "class=\"danger\"";
                                break;
                        }
                    }
                    str.Append("<tr " + strClass + ">");
                    // The TC number is one-based, the same as GetdTd gives in the other slot
                    // tables.
                    str.Append("<td>" + (i + 1).ToString(CultureInfo.InvariantCulture) + "</td>");


                    if (info.SubPage == Subpages.Configuration)
                    {
                        // Mode and the status-enabled flag are config value areas, so they follow
                        // info.ConfigMode.
                        str.Append("<td>");
                        str.Append(HtmlV2Site.AppendConfigValueArea(cv.EcMode, info.Lang, info.ConfigMode));
                        str.Append("</td>");
                        str.Append("<td>");
                        str.Append(HtmlV2Site.AppendConfigValueArea(cv.EcTcStatusEnabled, info.Lang, info.ConfigMode));
                        str.Append("</td>");
                    }
                    str.Append("<td>");
                    str.Append(HtmlV2Site.AppendDescriptionValueArea(cv.EdName, info.Lang, info.ConfigMode));
                    str.Append("</td>");

                    if (info.SubPage != Subpages.Configuration)
                    {
                        // CV STATUS
                        if (NodeExtensionAdioSp0151.AdvTcConfig != null && NodeExtensionAdioSp0151.AdvTcConfig.TheFreeOccupiedSource != LinkableTcGalrotecAdvancedConfig.FreeOccupiedSource.None)
                        {
                            // Only present when the matching Status header was written.
                            str.Append("<td>");
                            str.Append(HtmlV2Site.GetDataValueArea(cv.EdTcStatus, info.Lang));
                            str.Append("</td>");
                        }

                        //CV RX
                        str.Append("<td>");
                        str.Append(HtmlV2Site.GetDataValueArea(cv.EdRxVoltage, info.Lang));
                        str.Append("</td>");
                        // An Rx-only slot shows "NI" for TX; other modes show "NOK" when the EaTx
                        // alarm is on and "OK" when it is off.
                        if (cv.Mode == LinkableTcGalrotec.TcMode.Rx)
                        {
                            str.Append("<td>NI</td>");
                        }
                        else
                        {
                            str.Append(cv.EaTx.IsOn ? "<td>NOK</td>" : "<td>OK</td>");
                        }
                    }

                    // These four columns appear on every subpage; frequency, code and length use
                    // description areas and the linked TC uses a config area.
                    str.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdFreq, info.Lang, info.ConfigMode)));
                    str.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdCode, info.Lang, info.ConfigMode)));
                    str.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdLength, info.Lang, info.ConfigMode)));
                    str.Append(GetdTd(HtmlV2Site.AppendConfigValueArea(cv.EcLinkedId, info.Lang, info.ConfigMode)));
                    if (info.SubPage != Subpages.Configuration)
                    {
                        // Shows the name of the alarm that set the row colour, or an empty cell
                        // when none is active.
                        if (highestAlarmElt != null)
                        {
                            str.Append(GetdTd(highestAlarmElt.NamePtr.Str));
                        }
                        else
                        {
                            str.Append(GetdTd(""));
                        }
                    }
                    str.Append("</tr>");
                }
            }
            str.Append("</tbody></table>");
            return str;
        }
        #endregion

        #region CvAlarmConfigTable
        /// <summary>
        /// Get html table with CV ALarm Config
        /// </summary>
        /// <param name="alst"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder GetCvAlarmConfigTable(GalrotecInfo alst, InfoForResponseGeneration info)
        {
            // Builds one row per slot with the five alarm severity settings (A, B, C, D and TX),
            // the control level value, the delay control and the delay time.
            var strCvAlarmConfigTable = new StringBuilder();
            strCvAlarmConfigTable.Append("<table class=\"table table-condensed table-responsive\">");
            strCvAlarmConfigTable.Append("<thead><tr>");
            strCvAlarmConfigTable.Append("<th>CV</th>");
            strCvAlarmConfigTable.Append("<th>Name</th>");
            strCvAlarmConfigTable.Append("<th>Overvoltage (A)</th>");
            strCvAlarmConfigTable.Append("<th>Control Level (B)</th>");
            strCvAlarmConfigTable.Append("<th>Cricital Level (C)</th>");
            strCvAlarmConfigTable.Append("<th>TC Occupied (D)</th>");
            strCvAlarmConfigTable.Append("<th>TX Alarm</th>");
            strCvAlarmConfigTable.Append("<th>Control Value Level</th>");
            strCvAlarmConfigTable.Append("<th>Set Alarm Delay (0-60s)</th>");
            strCvAlarmConfigTable.Append("<th>Delay Time (1-60min)</th>");
            strCvAlarmConfigTable.Append("</tr></thead>");
            strCvAlarmConfigTable.Append("<tbody>");

            for (var i = 0; i < 12; i++)
            {
                LinkableTcGalrotec cv = null;
                // This table has no Count == 6 guard and no mode filter, so it indexes Sp151
                // directly and lists disabled slots as well.
                if (i < 6)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    cv = alst.Sp151.CvsGalrotec[i];
                }
                else if (alst.Sp1512 != null)
                {
                    // With Sp1512 present, slots 6 to 11 read its entries 0 to 5.
                    cv = alst.Sp1512.CvsGalrotec[i - 6];
                }

                if (cv != null)
                {
                    strCvAlarmConfigTable.Append("<tr>");
                    strCvAlarmConfigTable.Append(GetdTd((i + 1).ToString(CultureInfo.InvariantCulture)));
                    // The name cell passes false rather than info.ConfigMode, so it always renders
                    // as it does outside config mode.
                    strCvAlarmConfigTable.Append(GetdTd(HtmlV2Site.AppendDescriptionValueArea(cv.EdName, info.Lang, false)));
                    // Each of the five alarm columns renders an alarm element's severity setting
                    // through HtmlAlarmSeverityTypeArea.
                    strCvAlarmConfigTable.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaAlA, info.Lang, info.ConfigMode)));
                    strCvAlarmConfigTable.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaAlB, info.Lang, info.ConfigMode)));
                    strCvAlarmConfigTable.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaAlC, info.Lang, info.ConfigMode)));
                    strCvAlarmConfigTable.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaAlD, info.Lang, info.ConfigMode)));
                    strCvAlarmConfigTable.Append(GetdTd(HtmlV2Site.HtmlAlarmSeverityTypeArea(cv.EaTx, info.Lang, info.ConfigMode)));
                    strCvAlarmConfigTable.Append(GetdTd(HtmlV2Site.AppendConfigValueArea(cv.EcSeuilB, info.Lang, info.ConfigMode)));
                    // The delay setting is rendered as a control area, not a config area, and does
                    // not take the config mode.
                    strCvAlarmConfigTable.Append(
                        GetdTd(HtmlV2Site.AppendControlValueArea(cv.EcTcSetTcAlarmsDelays, info.Lang)));
                    strCvAlarmConfigTable.Append(
                        GetdTd(HtmlV2Site.AppendConfigValueArea(cv.EcDeltaTminutes, info.Lang, info.ConfigMode)));
                    strCvAlarmConfigTable.Append("</tr>");
                }
            }

            strCvAlarmConfigTable.Append("</tbody></table>");
            return strCvAlarmConfigTable;
        }
        #endregion

        /// <summary>
        /// Get "str" with panel content
        /// </summary>
        /// <param name="strSummary"></param>
        /// <param name="info"></param>
        /// <param name="compasMonitoringGlobals"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendGalrotecSummary(ref StringBuilder strSummary,
            InfoForResponseGeneration info,
            CompasGlobals compasMonitoringGlobals)
        {
            // Builds its own GalrotecInfo from the globals instead of taking the caller's, so it
            // can also be called on its own.
            var ainfo = new GalrotecInfo(compasMonitoringGlobals);
            // Without Sp151 the builder is left unchanged.
            if (ainfo.Sp151 == null) return;
            var tabsGeneral = new List<StringBuilder>();

            // Summary
            var lineInformationTable = GetLineInformationTable(ainfo, info);
            tabsGeneral.Add(lineInformationTable);
            // On the real-time summary SubPage is not Configuration, so this table takes its live
            // Status, RX, TX and Active Alarm form.
            var cvInformationTable = GetCvInformationTable(ainfo, info);
            tabsGeneral.Add(cvInformationTable);

            if (ainfo.Sp151 != null)
            {
                // The reference table is always part of the summary once Sp151 exists.
                var cvReferenceTable = GetCvReferenceTable(ainfo, info);
                tabsGeneral.Add(cvReferenceTable);
            }
            // The alarm configuration table is added only on the Configuration subpage.
            if ((info.SubPage == Subpages.Configuration) && ainfo.Sp151 != null)
            {
                var cvAlarmConfigTable = GetCvAlarmConfigTable(ainfo, info);
                tabsGeneral.Add(cvAlarmConfigTable);
            }

            // The tables are joined one after another with no panel wrapper; the caller supplies
            // the surrounding panel.
            foreach (var builder in tabsGeneral)
            {
                strSummary.Append(builder);
            }
        }
        #endregion
        #endregion
    }
}
