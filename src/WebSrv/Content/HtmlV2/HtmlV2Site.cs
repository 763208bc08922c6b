/*
 * Builds the HTML fragments, including inline JavaScript, for an equipment's web pages. These
 * cover summary panels, the schematic iframe, Flot charts with period and series selectors, CSV
 * download lists, and the generic element tables that show or edit descriptions, alarms, events,
 * data, configs and controls. Most builders collect rows in a local StringBuilder first, so an
 * empty result can be replaced by placeholder text before anything reaches the caller's builder.
 * Edit widgets call client-side ModifyValue or ModifyValueWithReturn with a path made from the
 * equipment path, a table name, an element id and an optional field. Chart scripts suffix every
 * function and variable with a chart uid, so several charts can share one page.
 */
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Strings;
using static ZalmeMex.Features.Strings.InternalStr;
using ZalmeMex.Registration;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    using CStr = ZalmeMex.Strings.CStr;

    /// <summary>
    /// Holds only static helpers and static counters, so every request that renders a page shares
    /// the same Random instance and uid counters.
    /// </summary>
    static class HtmlV2Site
    {
        /// <summary>
        /// Pairs the ready-made iframe markup with the bare URL it loads. AppendHtmlMyDashboard
        /// puts Iframe in the schematic panel and Url in the panel's full-screen link.
        /// </summary>
        public class IframeInfo
        {
            public string Iframe;
            public string Url;
        }

        /// <summary>
        /// Shared generator behind GetRandom, whose value goes into the rand parameter of each
        /// schematic iframe URL so that two URLs built for the same equipment differ.
        /// </summary>
        static readonly Random rand = new Random();
        /// <summary>
        /// Backing counter for NewUidInputAreaDiv. Code that needs a fresh id should read the
        /// property, which increments this value under LockUidInputAreaDiv, rather than read this
        /// field directly.
        /// </summary>
        public static int UidInputAreaDiv = 0;
        static readonly object LockUidInputAreaDiv = new object();
        /// <summary>
        /// Counter behind GetUidChart. It starts at 0 and is incremented before use, so the first
        /// uid handed out is "cuid1".
        /// </summary>
        static uint _uidChart = 0;

        /// <summary>
        /// DateTime with zero ticks, the same value as DateTime.MinValue. The alarm rows compare
        /// StartTime, StopTime and AcknowledgementTime against it to mean "not set" and show a dash
        /// instead of a time.
        /// </summary>
        static readonly DateTime Date0 = new DateTime(0);
        /// <summary>
        /// Choices offered by the severity-type select in HtmlAlarmSeverityTypeArea. The current
        /// value passed alongside them comes from SeverityTypeToString, so these strings and that
        /// function's output must stay in step for the select to show the current type.
        /// </summary>
        static private readonly string[] ValuesSeverityType = new string[] {
            CStr.Gen.None.Str,
            CStr.Gen.Warning.Str,
            CStr.Gen.Minor.Str,
            CStr.Gen.Major.Str,
            CStr.Gen.Critical.Str,
            CStr.Gen.Disabled.Str
        };

        /// <summary>
        /// Choices for the severity-level select in the alarm config row: the ten single digits 0
        /// to 9. The alarm's SeverityLevel is formatted with the program culture and passed as the
        /// current value.
        /// </summary>
        static readonly string[] ValuesLevel = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
        /// <summary>
        /// Choices for the relay-number select, 0 to 4. The select is rendered only for alarms
        /// whose equipment is a DcSystem.
        /// </summary>
        static readonly string[] ValuesRelays = new string[] { "0", "1", "2", "3", "4" };

        /// <summary>
        /// HTML-encodes characters such as &lt;, &gt;, &amp; and quotes, so element names and
        /// values appear as text inside table cells rather than being parsed as markup.
        /// </summary>
        private static string HtmlText(string text)
        {
            return System.Net.WebUtility.HtmlEncode(text);
        }

        #region Summary
        /*-------------------------Summary------------------------------------*/
        public static void AppendDataSummaryForEqu(Equipment equ, ref StringBuilder html, string lang)
        {
            // Rows go to a separate builder so that, when no configured id matches, the method can
            // write the placeholder instead of an empty table.
            StringBuilder strB = new StringBuilder();

            // The table object itself is the lock, so enumerating the display ids and indexing
            // TableData happen without other code that locks the same object changing it in
            // between.
            lock (equ.TableData)
            {
                // Rows follow the order of DataIdsToDisplayInSummary, not table order. An id
                // listed there but absent from TableData is skipped without a row or an error.
                foreach (uint enabledDataId in equ.DataIdsToDisplayInSummary)
                {
                    if (equ.TableData.Contains(enabledDataId))
                    {
                        ElementData enabledData = equ.TableData[enabledDataId];
                        strB.Append("<tr>");
                        strB.Append("<td>" + HtmlText(enabledData.NamePtr.Str) + "</td>");
                        strB.Append("<td><b>" + HtmlText(enabledData.GetStringWithUnit()) + "</b></td>");
                        strB.Append("</tr>");
                    }
                }
            }
            // With no matching id, the caller's builder gets plain text and no table wrapper at
            // all.
            if(strB.Length == 0)
            {
                html.Append("Nothing to display");
                return;
            }
            html.Append("<table class=\"table table-condensed table-responsive\">");
            html.Append("<tbody>");
            html.Append(strB);
            html.Append("</tbody></table>");
        }

        /// <summary>
        /// Produces one table that lists summary descriptions first, then summary data, then a
        /// single alarm row. The two table locks are taken one after the other, never nested, so at
        /// most one equipment table is held at a time.
        /// </summary>
        public static void AppendDashboardSummaryForEqu(Equipment equ, ref StringBuilder html, InfoForResponseGeneration info)
        {
            StringBuilder strB = new StringBuilder();

            // Same id filtering as AppendDescriptionSummaryForEqu: an id missing from
            // TableDescription gives no row, and Get() supplies the raw value without a unit.
            lock (equ.TableDescription)
            {
                foreach (uint enabledDataId in equ.DescriptionIdsToDisplayInSummary)
                {
                    if (equ.TableDescription.Contains(enabledDataId))
                    {
                        ElementDescription enabledDescription = equ.TableDescription[enabledDataId];
                        strB.Append("<tr>");
                        strB.Append("<td>" + HtmlText(enabledDescription.NamePtr.Str) + "</td>");
                        strB.Append("<td><b>" + HtmlText(enabledDescription.Get()) + "</b></td>");
                        strB.Append("</tr>");
                    }
                }
            }

            // Same data rows as AppendDataSummaryForEqu, with the unit appended through
            // GetStringWithUnit.
            lock (equ.TableData)
            {
                foreach (uint enabledDataId in equ.DataIdsToDisplayInSummary)
                {
                    if (equ.TableData.Contains(enabledDataId))
                    {
                        ElementData enabledData = equ.TableData[enabledDataId];
                        strB.Append("<tr>");
                        strB.Append("<td>" + HtmlText(enabledData.NamePtr.Str) + "</td>");
                        strB.Append("<td><b>" + HtmlText(enabledData.GetStringWithUnit()) + "</b></td>");
                        strB.Append("</tr>");
                    }
                }
            }
            // The alarm row is always appended, spanning both columns. It holds a button per
            // active alarm, built by HtmlV2Generic.GetBtnForAlarm, or the translated
            // no-active-alarm text when no alarm is on.
            lock (equ.TableAlarm)
            { 
                strB.Append("<tr><td colspan='2'><span class='glyphicon glyphicon-bell'> </span> ");
                // The flag both records that an alarm was found and inserts separators only
                // between buttons. With three active alarms A, B and C the row reads "A - B - C",
                // with no leading or trailing dash.
                bool hasActiveAlarm = false;
                foreach (ElementAlarm alarm in equ.TableAlarm)
                {
                    if (alarm.IsOn)
                    {
                        if (hasActiveAlarm)
                            strB.Append(" - ");
                        strB.Append(HtmlV2Generic.GetBtnForAlarm(alarm, info.Lang));
                        hasActiveAlarm = true;
                    }
                }
                if (!hasActiveAlarm)
                    strB.Append(CStr.Gen.NoActiveAlarm.Translate(info.Lang));
                strB.Append("</td></tr>");
            }
            if (strB.Length == 0)
            {
                html.Append("Nothing to display");
                return;
            }
            html.Append("<table class=\"table table-condensed table-responsive\">");
            // The colgroup gives the name column the td_set3 class and leaves the value column
            // unstyled, so the button row spanning both columns takes the full width.
            html.Append("<colgroup>");
            html.Append("<col class = 'td_set3'>");
            html.Append("<col>");
            html.Append("</colgroup>");
            html.Append("<tbody>");
            html.Append(strB);
            html.Append("</tbody></table>");
        }

        /// <summary>
        /// Lists the descriptions chosen for the summary, in the order of
        /// DescriptionIdsToDisplayInSummary, skipping ids that are not in TableDescription.
        /// </summary>
        public static void AppendDescriptionSummaryForEqu(Equipment equ, ref StringBuilder html, string lang)
        {
            StringBuilder strB = new StringBuilder();
            lock (equ.TableDescription)
            {
                foreach (uint enabledDataId in equ.DescriptionIdsToDisplayInSummary)
                {
                    if (equ.TableDescription.Contains(enabledDataId))
                    {
                        ElementDescription enabledDescription = equ.TableDescription[enabledDataId];
                        strB.Append("<tr>");
                        strB.Append("<td>" + HtmlText(enabledDescription.NamePtr.Str) + "</td>");
                        strB.Append("<td><b>" + HtmlText(enabledDescription.Get()) + "</b></td>");
                        strB.Append("</tr>");
                    }
                }
            }
            if (strB.Length == 0)
            {
                html.Append("Nothing to display");
                return;
            }
            html.Append("<table class=\"table table-condensed table-responsive\">");
            html.Append("<tbody>");
            html.Append(strB);
            html.Append("</tbody></table>");
        }

        /// <summary>
        /// Lists only alarms whose IsOn is true, in table order, with their start time. The row
        /// class follows severity: Major or Critical gives danger, Minor gives warning, Warning
        /// gives active, and any other type gets no class.
        /// </summary>
        public static void AppendtTableOfActiveAlarmsForEqu(Equipment equ, ref StringBuilder html, string lang)
        {
            StringBuilder strB = new StringBuilder();
            string clas;
            lock (equ.TableAlarm)
            {
                foreach (ElementAlarm alarm in equ.TableAlarm)
                {
                    if (alarm.IsOn)
                    {
                        // Reset for every alarm; otherwise a row with no matching severity would
                        // inherit the previous alarm's class.
                        clas = "";
                        if (alarm.SeverityType == SeverityType.Major || alarm.SeverityType == SeverityType.Critical)
                            clas = "class=\"danger\"";
                        else if (alarm.SeverityType == SeverityType.Minor)
                            clas = "class=\"warning\"";
                        else if (alarm.SeverityType == SeverityType.Warning)
                            clas = "class=\"active\"";

                        strB.Append("<tr>");
                        strB.Append("<td " + clas + ">" + HtmlText(alarm.NamePtr.Str) + "</td>");
                        // Format "u" writes the universal sortable pattern, yyyy-MM-dd HH:mm:ssZ,
                        // from the stored value without converting the time zone.
                        strB.Append("<td " + clas + ">" + alarm.StartTime.ToString("u") + "</td>");
                        strB.Append("</tr>");
                    }
                }
            }
            // When no alarm is on, the caller gets the translated no-active-alarm text instead of
            // a table.
            if (strB.Length == 0)
            {
                html.Append(CStr.Gen.NoActiveAlarm.Translate(lang));
                return;
            }
            html.Append("<table class=\"table table-condensed table-responsive\">");
            html.Append("<tbody>");
            html.Append(strB);
            html.Append("</tbody></table>");
        }

        /// <summary>
        /// Random.Next(int.MaxValue) returns a value from 0 to int.MaxValue - 1, which is never
        /// negative, so the cast to uint keeps the same number.
        /// </summary>
        public static uint GetRandom()
        {
            return (uint)rand.Next(int.MaxValue);
        }

        /// <summary>
        /// Returns null when no schematic file is found, and callers must check for it. The found
        /// URL already ends with "?", so the query is appended straight on. Example:
        /// "./custom/view_site.html?" with path "/site", div "d1Content" and random 42 gives
        /// "./custom/view_site.html?path=/site&amp;div_id=d1Content&amp;rand=42".
        /// </summary>
        public static IframeInfo GetIframe(Equipment equ, String divId)
        {
            string httpFolder = GetUrlForIframeSchematic(equ);
            if (string.IsNullOrEmpty(httpFolder))
                return null;
            IframeInfo info = new IframeInfo()
            {
                Url = httpFolder + "path=" + equ.GetAbolutePath() + "&div_id=" + divId + "&rand=" + GetRandom()
            };
            // The iframe is sized to 100% in both directions and has no border, so it fills
            // whatever panel contains it.
            info.Iframe = "<iframe src=\"" + info.Url + "\" width='100%' height='100%' frameborder='0'></iframe>";
            return info;
        }
        
        /// <summary>
        /// Tries file names in list order. For each name it checks every disk folder key and then
        /// the embedded resources, and the first hit wins. A disk hit returns the folder's URL
        /// prefix plus the name plus "?", an embedded hit returns "./name?", and a miss on every
        /// name returns "". Example: with the folder key "X\\" mapped to "./custom/" and
        /// X\view_dc_system.html present, the result is "./custom/view_dc_system.html?".
        /// </summary>
        public static string CheckAndReturnFileIfFound(Dictionary<string, string> folders, List<string> filenames)
        {
            foreach (string filename in filenames)
            {
                foreach (string folder in folders.Keys)
                {
                    // Keys must end with a path separator, because the folder and file name are
                    // joined by plain concatenation; GetUrlForIframeSchematic adds the trailing
                    // backslash for this reason.
                    if (File.Exists(folder + filename))
                        return folders[folder] + filename + "?";
                }
                // The embedded lookup runs inside the file-name loop, so an embedded copy of an
                // earlier name wins over a disk copy of a later name.
                if (Features.Files.EmbeddedRessourcesCached.RessourceExist("Compas", filename))
                    return "./" + filename + "?";
            }
            return "";
        }

        /// <summary>
        /// Collects the disk folders and candidate file names, then lets CheckAndReturnFileIfFound
        /// pick the first one that exists. Custom folders are registered only when the licence has
        /// the checked option or emulation mode is on; otherwise only embedded resources are
        /// searched.
        /// </summary>
        public static string GetUrlForIframeSchematic(Equipment equ)
        {
            List<string> listSchemaPossibilities = new List<string>();
            Dictionary<string, string> dicHttpFolderSource = new Dictionary<string, string>();
            bool hasUltimateLic = equ.CompasMonitoringGlobals.MyLicense.HasOption(LicInfo.Ultimate);
            // In emulation mode the CustomStorage folder is added before the user website folder,
            // so a file in both is served from CustomStorage under ./custom2/.
            if (hasUltimateLic || CompasStaticVars.IsEmulationMode)
            {
                if (CompasStaticVars.IsEmulationMode)
                {
                    dicHttpFolderSource.Add(HttpFileProcessor.CustomStorage + "\\", "./custom2/");
                }
                dicHttpFolderSource.Add(equ.CompasMonitoringGlobals.FlashPathUserWebsite + "\\", "./custom/");

                // In emulation mode a Site can get extra, emulation-specific file names. They are
                // added before the default name, so they take precedence for the two emulation ids
                // tested here.
                if (CompasStaticVars.IsEmulationMode)
                {
                    uint emulationId = equ.CompasMonitoringGlobals.SiteEmulator.EmulationId;
                    if (equ is Site)
                    {
                        if (emulationId == 55)
                            listSchemaPossibilities.Add("view_site_livan.html");
                        if (emulationId == 93)
                            listSchemaPossibilities.Add("view_site_demo1.html");
                    }
                }
            }
            // Default schematic
            listSchemaPossibilities.Add("view_" + equ.StdInfo.TagName + ".html");


            // The type-specific names below are added after the default "view_" + tag name. They
            // are used only when the default file is not found on disk or in the embedded
            // resources.
            if (equ is UpConverterSystem)
            {
                // For this proxy the rack variant is chosen when MyNodeMcuRpfs is set, and the
                // plain variant when it is null.
                if (equ.Proxy is ProxyUpConverterSystemLps36)
                {
                    ProxyUpConverterSystemLps36 proxy = equ.Proxy as ProxyUpConverterSystemLps36;
                    if (proxy.MyNodeMcuRpfs != null)
                        listSchemaPossibilities.Add("view_up_converter_system_lps36_rack_3_slots.html");
                    else
                        listSchemaPossibilities.Add("view_up_converter_system_lps36.html");
                }
                else if (equ.Proxy is ProxyUpConverterSystem)
                {
                    ProxyUpConverterSystem proxy = equ.Proxy as ProxyUpConverterSystem;
                    if (proxy.ShelfType == UpConvShelfType.CP053)
                        listSchemaPossibilities.Add("view_up_converter_system_cp053.html");
                }
            }

            // Both the equipment type and the proxy type must match; a remote power feeding system
            // with another proxy gets only the default candidate. A boolean flag on the proxy
            // picks the rack variant or the plain one.
            if ((equ is RemotePowerFeedingSystem) && (equ.Proxy is ProxyRemotePowerFeedingSystemLps))
            {
                ProxyRemotePowerFeedingSystemLps proxy = equ.Proxy as ProxyRemotePowerFeedingSystemLps;
                if (proxy.IsAlnotra)
                    listSchemaPossibilities.Add("view_remote_power_feeding_system_lps36_rack_3_slots.html");
                else
                    listSchemaPossibilities.Add("view_remote_power_feeding_system_lps36.html");
            }

            return CheckAndReturnFileIfFound(dicHttpFolderSource, listSchemaPossibilities);
        }

        /// <summary>
        /// Lays out the dashboard as an optional full-width schematic row, then a row of
        /// description and data summaries, then a row of active alarms and last events. Every
        /// summary panel carries a divEqu.html link naming the equipment path and view, which the
        /// panel can use to refresh its content.
        /// </summary>
        public static void AppendHtmlMyDashboard(Equipment equ, ref StringBuilder html, InfoForResponseGeneration info)
        {
            // A single dashboard uid serves both as the schematic panel id and, with "Content"
            // appended, as the div id passed in the iframe URL.
            string uidDashBoard = HtmlV2Dashboards.GetUidDashBoard();

            DcSystem dcSystem = equ as DcSystem;
            // The schematic is skipped for a DcSystem whose car proxy exists but has no McuModel.
            // For every other equipment GetIframe decides, and it returns null when no schematic
            // file is found.
            IframeInfo iframeInfo = dcSystem != null && dcSystem.ProxyDCSystemCar != null && dcSystem.ProxyDCSystemCar.McuModel == null ? null : GetIframe(equ, uidDashBoard + "Content");
            if (iframeInfo != null)
            {
                html.Append("<div class='row'>");

                html.Append("<div class='col-md-12'>");
                StringBuilder strB;
                strB = new StringBuilder(iframeInfo.Iframe);
                // FullScreenUrl points at the iframe's own URL, so the schematic can be opened
                // without the surrounding page.
                SmartPanel smartPanel = new SmartPanel("Schematic", strB, uidDashBoard, info, false)
                {
                    FullScreenUrl = iframeInfo.Url,
                    WithPopupFeature = true
                };
                html.Append(smartPanel.GetHtmlBlock());
                html.Append("</div>");

                html.Append("</div>");
            }

            html.Append("<div class='row'>");

            html.Append("<div class='col-md-6'>");
            StringBuilder strSummaryDesc = new StringBuilder();
            // Each panel body is rendered now into its own builder; the refresh link only lets the
            // client fetch a newer version of the same view.
            AppendDescriptionSummaryForEqu(equ, ref strSummaryDesc, info.Lang);
            SmartPanel smartPanelDesc = new SmartPanel(
                (string)CStr.Gen.Description,
                strSummaryDesc,
                "DescriptionSummary",
                info,
                false)
            {
                LinkForDynamicRefreshOfTheContent = "divEqu.html?equPath=" + equ.FullPath + "&view=" + IntStrViews.DescriptionSummary.Str,
            };
            html.Append(smartPanelDesc.GetHtmlBlock());
            html.Append("</div>");

            html.Append("<div class='col-md-6'>");
            StringBuilder strSummaryData = new StringBuilder();
            AppendDataSummaryForEqu(equ, ref strSummaryData, info.Lang);
            SmartPanel smartPanelData = new SmartPanel(
                (string)CStr.Gen.Data,
                strSummaryData,
                "DataSummary",
                info,
                false)
            {
                LinkForDynamicRefreshOfTheContent = "divEqu.html?equPath=" + equ.FullPath + "&view=" + IntStrViews.DataSummary.Str,
            };
            html.Append(smartPanelData.GetHtmlBlock());
            html.Append("</div>");

            html.Append("</div>");

            html.Append("<div class='row'>");
            html.Append("<div class='col-md-6'>");
            StringBuilder strSummaryAlarm = new StringBuilder();
            AppendtTableOfActiveAlarmsForEqu(equ, ref strSummaryAlarm, info.Lang);
            SmartPanel smartPanelAlarm = new SmartPanel(
                (string)CStr.Gen.ActiveAlarms,
                strSummaryAlarm,
                "ActiveAlarmSummary",
                info,
                false)
            {
                LinkForDynamicRefreshOfTheContent = "divEqu.html?equPath=" + equ.FullPath + "&view=" + IntStrViews.ActiveAlarms.Str,
            };
            html.Append(smartPanelAlarm.GetHtmlBlock());
            html.Append("</div>");

            html.Append("<div class='col-md-6'>");
            StringBuilder strSummaryEvent = new StringBuilder();
            // Unlike the three summaries above, the events table reads through GetLastEvents
            // without taking a table lock here.
            AppendtTableOfLastEventsForEqu(equ, ref strSummaryEvent, info.Lang);
            SmartPanel smartPanelEvent = new SmartPanel(
                (string)CStr.Gen.LastEvents,
                strSummaryEvent,
                "LastEventsSummary",
                info,
                false)
            {
                LinkForDynamicRefreshOfTheContent = "divEqu.html?equPath=" + equ.FullPath + "&view=" + IntStrViews.LastEvents.Str,
            };
            html.Append(smartPanelEvent.GetHtmlBlock());
            html.Append("</div>");

            html.Append("</div>");
        }
        /// <summary>
        /// Shows the events returned by GetLastEvents(20) with their time. Severity classes follow
        /// the same mapping as the active-alarm table.
        /// </summary>
        public static void AppendtTableOfLastEventsForEqu(Equipment equ, ref StringBuilder html, string lang)
        {
            List<ElementEvent> _lastEvents = equ.GetLastEvents(20);//don't use instance variables as could be NULL
            // An empty list writes plain text and returns before any table markup.
            if (_lastEvents.Count == 0)
            {
                html.Append("No Events");
                return;
            }
            StringBuilder strB = new StringBuilder();
            foreach (ElementEvent enabledEvent in _lastEvents)
            {
                // Only the class name is kept here, because it is combined with wrap_all in the
                // name cell's class attribute.
                string clas = "";
                if (enabledEvent.TheEventSeverityType == SeverityType.Major || enabledEvent.TheEventSeverityType == SeverityType.Critical)
                    clas = "danger";
                else if (enabledEvent.TheEventSeverityType == SeverityType.Minor)
                    clas = "warning";
                else if (enabledEvent.TheEventSeverityType == SeverityType.Warning)
                    clas = "active";

                strB.Append("<tr>");
                strB.Append("<td class=\"wrap_all " + clas + "\">" + HtmlText(enabledEvent.NamePtr.Str) + "</td>");
                strB.Append("<td class=\"" + clas + "\">" + enabledEvent.Time.ToString("u") + "</td>");
                strB.Append("</tr>");
            }
            html.Append("<table class=\"table table-condensed table-responsive\">");
            html.Append("<tbody>");
            html.Append(strB);
            html.Append("</tbody></table>");
        }
        #endregion Summary



        #region Cell Area
        /// <summary>
        /// Each read increments the shared counter under the lock and returns the new value, so
        /// concurrent readers get distinct ids. Because reading has a side effect, code that needs
        /// the same id twice must store it in a local first. Unchecked int arithmetic wraps to
        /// int.MinValue after int.MaxValue reads.
        /// </summary>
        public static int NewUidInputAreaDiv
        {
            get
            {
                int a;
                lock (LockUidInputAreaDiv)
                {
                    UidInputAreaDiv++;
                    a = UidInputAreaDiv;
                }
                return a;
            }
        }

        /// <summary>
        /// Returns encoded read-only text unless configMode is set and the description is writable.
        /// In edit mode it renders a text input, or a select when MyGetArrayOfAvailableArguments is
        /// set. The edit path is the equipment FullPath plus "/description_table/description/" plus
        /// the id, and the div id adds the next area counter, for example "description_3_17".
        /// </summary>
        public static string AppendDescriptionValueArea(ElementDescription ed, string lang, bool configMode)
        {
            string area = "";
            if (!configMode || !ed.Writable)
            {
                // The read-only value passes through the licence check and includes its unit.
                area += HtmlText(ed.GetIfLicenceIsOkWithUnit(ed.Equip.CompasMonitoringGlobals.MyLicense));
            }
            else
            {

                string equParentPath = ed.Equip.FullPath;
                string divId = "description_" + ed.Id.ToString(CompasStaticVars.TheCultureInfo) + "_" + NewUidInputAreaDiv;
                // With no argument provider, the input is prefilled with the licence-checked value
                // without its unit. The select branch instead preselects the raw Get() value.
                if (ed.MyGetArrayOfAvailableArguments == null)
                {
                    string goToUrl1 = "ModifyValueWithReturn('" + equParentPath
                        + "/description_table/description/" + ed.Id.ToString(CompasStaticVars.TheCultureInfo)
                        + "',document.getElementById('" + divId + "').value,'" + divId + "','')";
                    string value = ed.GetIfLicenceIsOk(ed.Equip.CompasMonitoringGlobals.MyLicense);
                    area += HtmlV2Generic.InputModifyGroup(divId, goToUrl1, value);
                }
                else
                {
                    string[] choices = ed.MyGetArrayOfAvailableArguments();
                    string html1 = HtmlV2Generic.InputSelectModifyGroup(divId, choices, ed.Get(), lang, "ModifyValueWithReturn('" + equParentPath
                        + "/description_table/description/" + ed.Id.ToString(CompasStaticVars.TheCultureInfo)
                        + "',document.getElementById('" + divId + "').value,'" + divId + "','')");
                    area += html1;
                }
            }
            return area;
        }

        /// <summary>
        /// In config mode this returns a select of ValuesSeverityType that posts to the alarm's
        /// "/severity_type" field, with a counter-suffixed div id such as "sevtype_5_12". Otherwise
        /// it returns only the translated severity-type name.
        /// </summary>
        public static string HtmlAlarmSeverityTypeArea(ElementAlarm ea, string lang, bool configMode)
        {
            if (configMode)
            {
                string divId = "sevtype_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo) + "_" + NewUidInputAreaDiv;
                return HtmlV2Generic.InputSelectModifyGroup(divId, ValuesSeverityType,
                    SeverityTypeToString(ea.SeverityType),
                    lang,
                    "ModifyValueWithReturn('" + ea.Equip.FullPath
                    + "/alarm_table/alarm/" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                    + "/severity_type',document.getElementById('" + divId + "').value, '" + divId + "','')");
            }
            // This text is not HTML-encoded; it is the translation of a fixed severity string.
            return StrPtr.Translate(SeverityTypeToString(ea.SeverityType), lang);
        }

        /// <summary>
        /// Reads the value through the licence check with its unit. When the element has no unit,
        /// the value string is passed through translation as a whole before encoding; with a unit
        /// it is only encoded.
        /// </summary>
        public static string GetDataValueArea(ElementData ed, string lang)
        {
            string area = ed.GetIfLicenceIsOkWithUnit(ed.Equip.CompasMonitoringGlobals.MyLicense);
            if (ed.HasNoUnit)
                return HtmlText(StrPtr.Translate(area, lang));
            return HtmlText(area);
        }

        /*Flot and Graphs*/
        public static string GetUidChart()
        {
            // Increments before formatting, so successive calls give "cuid1", "cuid2" and so on.
            _uidChart++;
            return "cuid" + _uidChart;
        }

        /// <summary>
        /// Builds one record path per usable element: parent path plus relative path plus "/drec/"
        /// plus the data id. Null elements and elements without equipment are skipped, so list
        /// positions shift past a skipped entry.
        /// </summary>
        public static List<string> GetPathForListOfRecordsCharts(List<ElementData> elementDatas)
        {
            List<string> listPath = new List<string>();
            foreach (ElementData elementData in elementDatas)
            {
                if (elementData == null || elementData.Equip == null)
                    continue;
                Equipment equ = elementData.Equip;
                listPath.Add(equ.ParentPath + equ.GetRelPath() + "/drec/" + elementData.Id);
            }
            return listPath;
        }
        /// <summary>
        /// Emits the chart containers and a script. When uidc is "Std", the script calls a
        /// page-level GetChartData with a records.json URL built here. Any other uidc gets a
        /// self-contained set of uid-suffixed functions and variables that fetch, draw and
        /// auto-refresh the chart.
        /// </summary>
        public static void AppendChartForElementData(List<ElementData> elementDatas, StringBuilder strB, string period, string uidc, bool height400Px, uint refreshPeriodMs, bool subgroupInLabel)
        {
            StringBuilder path = new StringBuilder();
            bool first = true;
            List<SomeEnum.Unit> listUnit = new List<SomeEnum.Unit>();
            foreach (ElementData elementData in elementDatas)
            {
                if (elementData == null || elementData.Equip == null)
                    continue;
                Equipment equ = elementData.Equip;

                // Paths are joined with "-", the separator between records in the records.json
                // path parameter.
                if (first == false)
                    path.Append("-");

                if(!listUnit.Contains(elementData.Unit))
                    listUnit.Add(elementData.Unit);

                path.Append(equ.ParentPath + equ.GetRelPath() + "/drec/" + elementData.Id);
                first = false;
            }

            // Example: data 4 and 7 of "/site/dc1" with period "second" give
            // "records.json?path=/site/dc1/drec/4-/site/dc1/drec/7&period=second". The period
            // argument is used only by this "Std" URL; the uid branch below always starts at
            // 'second'.
            string pathFull = "records.json?path=" + path + "&period=" + period;
            string labelGroup = "";
            // The same "labelsubgroup=true" text is appended to the Std URL and stored in the uid
            // branch's extra variable.
            if (subgroupInLabel)
            {
                labelGroup = "labelsubgroup=true";
                pathFull += "&" + labelGroup;
            }

            // use uidC
            strB.Append("<div class ='mainFlotContainer' id='mainFlotContainer" + uidc + "'>");
            strB.Append("<div class = 'legendContainer' id='legendContainer" + uidc + "'></div>");
            // height400Px only switches the wrapper class between flotContainerLarge and
            // flotContainer; the actual heights live in the stylesheet.
            if (height400Px)
                strB.Append("<div class = 'flotContainerLarge'>");
            else
                strB.Append("<div class = 'flotContainer'>");
            strB.Append("<div style='position:relative;height:100%;width:100%;'>");
            strB.Append("<div id='flotContainer" + uidc + "' style='height:100%;width:100%;'></div>");
            // The button starts with the pause glyph, matching a chart that refreshes
            // automatically once data arrives.
            strB.Append("<div class='cPlayPause' style='position:absolute;top:5%;right:0px;'><a class='btn btn-default btn-xs' href='javascript:PlayPause" + uidc + "()'><span id='glyphPlay" + uidc + "' class='glyphicon glyphicon-pause'></span></a></div>");
            strB.Append("</div>");
            strB.Append("</div>");
            strB.Append("</div>");

            strB.Append("<script>");
            if (uidc == "Std")
            {
                strB.Append("$(document).ready(function () {GetChartData('" + pathFull + "');});");
            }
            else
            {
                List<string> list = GetPathForListOfRecordsCharts(elementDatas);
                StringBuilder cPath = new StringBuilder();
                StringBuilder cDisplay = new StringBuilder();
                // Turns the record paths into a JavaScript array literal of quoted strings; it
                // becomes the initial arrayOfPath variable, which GetChartsArea can later replace.
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0){ cPath.Append(","); cDisplay.Append(","); }
                    cPath.Append("'" + list[i] + "'");
                    cDisplay.Append("'1'");
                }
                strB.Append("var arrayOfPath" + uidc + "=[" + cPath + "];");
                // A manual reload first clears any pending timer, so a reload during auto-refresh
                // leaves at most one timer armed.
                strB.Append("function GetChartData" + uidc + "() {" +
                    "if(chartTimer" + uidc + "!= null) " +
                    "clearTimeout(chartTimer" + uidc + ");" +
                    "GetChartDataAjax" + uidc + "();" +
                    "};");
                strB.Append("var period" + uidc + "='second';" +
                    "var extra" + uidc + "='" + labelGroup + "';" +
                    "var chartData" + uidc + " = [];" +
                    "var chartOptions" + uidc + ";" +
                    "var chartDataPath" + uidc + " = \"\";" +
                    "var chartTimer" + uidc + ";" +
                    "function GetChartDataAjax" + uidc + "() {" +
                        "chartDataPath" + uidc + " = GetChartJsonRequest(arrayOfPath" + uidc + ",period" + uidc + ",extra" + uidc + "); " +
                        "$.ajax({ " +
                            "url: chartDataPath" + uidc + ", " +
                            "type: 'GET', " +
                            "dataType: 'json', " +
                            "success: onDataReceived" + uidc +
                        " });" +
                    "};" +
                    "function onDataReceived" + uidc + "(response) {" +
                        "response[1].options.legend = {'container':$('#legendContainer" + uidc + "'), noColumns:6}; " +
                        "chartData" + uidc + " = response[0]; " +
                        "chartOptions" + uidc + "=response[1].options; " +
                        "$.plot($('#mainFlotContainer" + uidc + " #flotContainer" + uidc + "'), chartData" + uidc + ", chartOptions" + uidc + ");");
                // Auto-refresh is armed only for periods above one second. Because it uses
                // setTimeout from the success handler, the next request starts only after the
                // previous response has drawn. With 5000 the chart reloads about every 5 seconds;
                // with 1000 or less it loads once.
                if (refreshPeriodMs > 1000)
                    strB.Append("StartRefresh" + uidc + "();");
                strB.Append("};");
                // StopRefresh sets the timer variable to null, and PlayPause uses that null to
                // decide whether to start or stop. Each function also switches the glyph so the
                // icon matches the state.
                strB.Append("function StartRefresh" + uidc + "(){" +
                    "chartTimer" + uidc + " = setTimeout(GetChartDataAjax" + uidc + ", " + refreshPeriodMs + "); " +
                    "document.getElementById('glyphPlay" + uidc + "').className = 'glyphicon glyphicon-pause';};");
                strB.Append("function StopRefresh" + uidc + "(){" +
                    "clearTimeout(chartTimer" + uidc + "); " +
                    "chartTimer" + uidc + "=null; " +
                    "document.getElementById('glyphPlay" + uidc + "').className = 'glyphicon glyphicon-play'; " +
                    "};");
                strB.Append("function PlayPause" + uidc + "(){" +
                    "if(chartTimer" + uidc + " !=null){StopRefresh" + uidc + "();} " +
                    "else {StartRefresh" + uidc + "();}" +
                    "};");
                // One tooltip div is shared by the whole page. It is created only if missing, and
                // later charts merely hide the existing one.
                strB.Append("if ($(\"#tooltipChart\").length <= 0)" +
                    "{$(\"<div id='tooltipChart'></div>\")" +
                    ".css({" +
                        "position: \"absolute\", " +
                        "display: \"none\"," +
                        "border: \"1px solid #fdd\"," +
                        "padding: \"2px\"," +
                        "\"background-color\": \"#fee\"," +
                        "opacity: 0.80" +
                    "})" +
                        ".appendTo(\"body\");}" +
                        "else {$(\"#tooltipChart\").hide();} ");
                // On hover over a data point, the tooltip shows the series label and the y value
                // to two decimals, 5 pixels below and right of the cursor; moving off a point
                // hides it.
                strB.Append("$('#mainFlotContainer" + uidc + " #flotContainer" + uidc + "').bind(\"plothover\", \r\n " + 
                    "function (event, pos, item) {\r\n " +
                        "if (item) {" +
                            "var x = item.datapoint[0].toFixed(2)," +
                            "y = item.datapoint[1].toFixed(2);"+
                            "$(\"#tooltipChart\").html(item.series.label + \" : \" + y)" +
                                ".css({top: item.pageY+5, left: item.pageX+5})" +
                                ".fadeIn(200);" +
                            "} else {" +
                                "$(\"#tooltipChart\").hide();" +
                            "}" +
                    "});");
                // The first fetch waits for document ready, so the container divs written above
                // exist before $.plot targets them.
                strB.Append("$(document).ready(function (){GetChartData" + uidc + "();});");
            }
            strB.Append("</script>");
        }

        /// <summary>
        /// Lists each enabled data element that has a delta data record: its id, translated group
        /// and name, the record's ActualSize, and relative links to ShortName + "_delta.csv" and
        /// its ".zip". The finished table is wrapped by IncludeInHtmlBlock under a translated title
        /// and then appended to html.
        /// </summary>
        public static void AppendHtmlMyDataRecordsCsvListDelta(bool found, Equipment equ, ref StringBuilder html, Hashtable tempHash, string lang)
        {
            StringBuilder strB = new StringBuilder();
            strB.Append("<table class=\"table table-striped table-condensed table-responsive\">");
            strB.Append("<thead>");
            strB.Append("<th>Id</th>");
            strB.Append("<th>Group</th>");
            strB.Append("<th>Name</th>");
            strB.Append("<th>Record Count</th>");
            strB.Append("<th>Download Link</th>");
            strB.Append("</thead>");
            strB.Append("<tbody>");
            for (int i = 0; i < equ.TableData.Count; i++)
            {
                // Disabled elements and elements without a delta record give no row, so the table
                // can be left with headers only.
                if (!equ.TableData[i].Disabled)
                {
                    if (equ.TableData[i].TheElementDataRecord != null && equ.TableData[i].TheElementDataRecord.DeltaDataRecord != null)
                    {
                        strB.Append("<tr>");
                        strB.Append("<td>");
                        strB.Append(equ.TableData[i].Id);
                        strB.Append("</td>");
                        strB.Append("<td>");
                        strB.Append(HtmlText(equ.TableData[i].GroupPtr.Translate(lang)));
                        strB.Append("</td>");
                        strB.Append("<td>");
                        strB.Append(HtmlText(equ.TableData[i].NamePtr.Translate(lang)));
                        strB.Append("</td>");
                        strB.Append("<td>");
                        strB.Append(equ.TableData[i].TheElementDataRecord.DeltaDataRecord.ActualSize);
                        strB.Append("</td>");
                        strB.Append("<td>");
                        strB.Append("<a href=\"" + equ.TableData[i].TheElementDataRecord.DeltaDataRecord.ShortName + "_delta.csv\">CSV</a>");
                        strB.Append(" - <a href=\"" + equ.TableData[i].TheElementDataRecord.DeltaDataRecord.ShortName + "_delta.csv.zip\">Zip</a>");
                        strB.Append("</td>");
                        strB.Append("</tr>");
                    }
                }
            }
            strB.Append("</tbody></table><br/>");
            HtmlV2Generic.IncludeInHtmlBlock(ref strB, CStr.Gen.DownloadDeltaDataRecordsInCsvFormat.Translate(lang), "downloadDeltaInCSV");
            html.Append(strB);//put it last
        }

        /// <summary>
        /// Writes download links for the whole equipment's records via data_record.csv, or the
        /// translated no-record text when found is false. Averages are offered per second, minute,
        /// hour and day; minimum and maximum only per minute, hour and day, through type=min or
        /// type=max.
        /// </summary>
        public static void AppendHtmlMyDataRecordsCsvList(bool found, Equipment equ, ref StringBuilder html, Hashtable tempHash, string lang)
        {
            StringBuilder strB = new StringBuilder();
            if (found == false)
            {
                strB.Append(CStr.Gen.NoRecordToDisplay.Translate(lang));
            }
            else
            {
                strB.Append("<table class=\"table table-striped table-condensed table-responsive\">");
                strB.Append("<tr>");
                strB.Append("<thead>");
                strB.Append("<th></th>");
                strB.Append("<th>" + CStr.Gen.RecordPeriod.Translate(lang) + "</th>");
                strB.Append("</tr>");
                strB.Append("</thead>");
                strB.Append("<tbody>");
                strB.Append("<tr>");
                strB.Append("<td>" + CStr.Gen.RecordsOfAverage.Translate(lang) + "</td>");
                strB.Append("<td>");
                // The &amp; inside the href is the encoded ampersand; the browser decodes it, so
                // the request carries separate period and type parameters.
                strB.Append("<a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=second\">" + CStr.Unit.second.Translate(lang) + "</a>");
                strB.Append("- <a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=minute\">" + CStr.Unit.minute.Translate(lang) + "</a>");
                strB.Append("- <a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=hour\">" + CStr.Unit.hour.Translate(lang) + "</a>");
                strB.Append("- <a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=day\">" + CStr.Unit.day.Translate(lang) + "</a>");
                strB.Append("</td></tr>");
                strB.Append("<tr>");
                strB.Append("<td>" + CStr.Gen.RecordsOfMinimum.Translate(lang) + "</td>");
                strB.Append("<td>");
                strB.Append("<a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=minute&amp;type=min\">" + CStr.Unit.minute.Translate(lang) + "</a>");
                strB.Append("- <a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=hour&amp;type=min\">" + CStr.Unit.hour.Translate(lang) + "</a>");
                strB.Append("- <a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=day&amp;type=min\">" + CStr.Unit.day.Translate(lang) + "</a>");
                strB.Append("</td></tr>");
                strB.Append("<tr>");
                strB.Append("<td>" + CStr.Gen.RecordsOfMaximum.Translate(lang) + "</td>");
                strB.Append("<td>");
                strB.Append("<a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=minute&amp;type=max\">" + CStr.Unit.minute.Translate(lang) + "</a>");
                strB.Append("- <a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=hour&amp;type=max\">" + CStr.Unit.hour.Translate(lang) + "</a>");
                strB.Append("- <a href=\"data_record.csv?path=" + equ.ParentPath + equ.GetRelPath() + "&amp;period=day&amp;type=max\">" + CStr.Unit.day.Translate(lang) + "</a>");
                strB.Append("</td>");
                strB.Append("</tr>");
                strB.Append("</tbody></table><br/>");
            }
            HtmlV2Generic.IncludeInHtmlBlock(ref strB, CStr.Gen.DownloadAllDataRecordsInCsvFormat.Translate(lang), "downloadInCSV");//put it last
            html.Append(strB);//put it last
        }

        /// <summary>
        /// Returns a period button bar, a chart that starts with the first two elements at 'second'
        /// with a 5-second refresh, a script that rebuilds the chart when selections change, and a
        /// two-per-row table of checkboxes. Checkbox cbcvN is tied to the N-th path from
        /// GetPathForListOfRecordsCharts, and the first two start checked to match the initial
        /// chart.
        /// </summary>
        public static System.Text.StringBuilder GetChartsArea(List<ElementData> eds, String uidChart, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals)
        {
            System.Text.StringBuilder strB = new System.Text.StringBuilder();
            strB.Append("<div class='btn-group btn-sm btn-group-justified' data-toggle='buttons'>");
            strB.Append("<label class='btn btn-default btn-sm active'><input type='radio' name='options' id='pSecond'>Second</label>");
            strB.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pMinute'>Minute</label>");
            strB.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pHour'>Hour</label>");
            strB.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pDay'>Day</label>");
            strB.Append("<label class='btn btn-default btn-sm'><input type='radio' name='options' id='pDelta'>Delta</label>");
            strB.Append("</div>");
            // When the licence has this option, the chart request asks for subgroup labels and the
            // table labels include the subgroup, so both show the same naming.
            bool withSubGroupInLabel = compasMonitoringGlobals.MyLicense.HasOption(LicInfo.Galrotec);
            // Math.Min keeps GetRange inside the list: one element gives GetRange(0, 1); two or
            // more give the first two.
            AppendChartForElementData(eds.GetRange(0, Math.Min(eds.Count, 2)), strB, "second", uidChart, true, 5000, withSubGroupInLabel);

            strB.Append("<script>");
            // RefreshChartArrays rebuilds the uid's path array from the checked boxes in cbcv
            // order, then reloads through GetChartData, which also cancels a pending refresh
            // timer.
            strB.Append("$(document).ready(function () {" +
                "function RefreshChartArrays(){" +
                "var tempArray = new Array();");
            List<string> list = GetPathForListOfRecordsCharts(eds);
            for (int i = 0; i < list.Count; i++)
            {
                strB.Append("if ($('#cbcv" + (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + "').is(':checked')){" +
                    "tempArray.push('" + list[i] + "');}");
            }
            strB.Append("arrayOfPath" + uidChart + "=tempArray;");
            strB.Append("GetChartData" + uidChart + "();}");//we need a function to encapsulate GetChartDataAjax. Directly call it won't work.
            // These handlers bind to every checkbox and radio input on the page, not only those
            // inside this area. Any radio other than the four named ids resets the period to
            // 'second'.
            strB.Append("$('input:checkbox').change(function () {RefreshChartArrays();});" +
                "$('input:radio').change(function (){" +
                    "if(this.id == 'pMinute')" +
                    "{period" + uidChart + "='minute';}" +
                    "else if(this.id == 'pHour')" +
                    "{period" + uidChart + "='hour';}" +
                    "else if(this.id == 'pDay')" +
                    "{period" + uidChart + "='day';}" +
                    "else if(this.id == 'pDelta')" +
                    "{period" + uidChart + "='delta';}" +
                    "else " +
                    "{period" + uidChart + "='second';}" +
                    "GetChartData" + uidChart + "();" +
                "});");

            strB.Append("});");
            strB.Append("</script>");
            strB.Append("<table class=\"table table-condensed table-responsive\">");
            strB.Append("<thead><tr>");
            strB.Append("<th class='text-center'>Select</th>");
            strB.Append("<th class='text-center'>Name</th>");
            strB.Append("<th class='text-center'>Select</th>");
            strB.Append("<th class='text-center'>Name</th>");
            strB.Append("</tr></thead>");
            strB.Append("<tbody>");
            for (int i = 0; i < eds.Count; ++i)
            {
                // Two elements share a row: even indexes open a tr and odd indexes close it.
                if (i % 2 == 0) { strB.Append("<tr>"); }
                if (i < 2)
                {
                    strB.Append("<td class='text-center'><input id ='cbcv" + (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + "' type='checkbox' checked></td>");
                }
                else
                {
                    strB.Append("<td class='text-center'><input id ='cbcv" + (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + "' type='checkbox'></td>");
                }

                // On the "site" page the label is just the element name. Elsewhere it is prefixed
                // with the equipment's display name and id, for example "DC System (2) - Voltage",
                // with "subgroup - " inserted before the name when subgroup labels are on.
                if (info.Page == "site") { strB.Append("<td>" + HtmlText(eds[i].NamePtr.Translate(info.Lang)) + "</td>"); }

                else
                {
                    Equipment e = eds[i].Equip;
                    String leftText = StrPtr.Translate((e).StdInfo.DisplayName, info.Lang) + " (" + (e).Id.ToString(CompasStaticVars.TheCultureInfo) + ") - ";
                    strB.Append("<td>");
                    String subGroupInLabel = "";
                    if (withSubGroupInLabel)
                    {
                       subGroupInLabel = eds[i].SubgroupPtr.Translate(info.Lang) + " - ";
                    }
                    strB.Append(HtmlText(leftText + subGroupInLabel + eds[i].NamePtr.Translate(info.Lang)));
                    strB.Append("</td>");
                }
                if (i % 2 != 0) { strB.Append("</tr>"); }
            }
            strB.Append("</tbody></table>");
            return strB;
        }

        /// <summary>
        /// Non-site equipment without the asset licence option gets only a licence notice panel. In
        /// view mode it renders the charts panel, the two CSV lists and, for dc_system, the battery
        /// test records. In config mode it renders a table for editing each numeric data element's
        /// record configuration.
        /// </summary>
        public static void AppendHtmlMyDataRecords(Equipment equ, ref StringBuilder html, InfoForResponseGeneration info)
        {
            // if not site and not asset, modal with license
            if (equ.StdInfo.TagName != "site" && !equ.CompasMonitoringGlobals.MyLicense.HasOption(LicInfo.Asset))
            {
                StringBuilder strErr = new System.Text.StringBuilder("Charts and Data Records are only available if you have purchased the 'asset' License. Please contact your reseller for more information");
                SmartPanel sp = new SmartPanel(CStr.Gen.LicenseRequired.Translate(info.Lang), strErr, "stdChartArea", info, true);
                html.Append(sp.GetHtmlBlock());
                return;
            }
            //ChartMonitoring and Data Records
            if (info.ConfigMode == false)
            {
                // The chart area and both CSV lists are driven by this list; when it is empty the
                // chart panel shows the no-record text and the CSV list is replaced by the same
                // message.
                List<ElementData> eds = equ.GetAllElementDataWithRecords();

                StringBuilder strChart;
                if (eds.Count > 0)
                {
                    strChart = GetChartsArea(eds, "siteRecords", info, equ.CompasMonitoringGlobals);
                }
                else
                {
                    strChart = new StringBuilder(CStr.Gen.NoRecordToDisplay.Translate(info.Lang));
                }

                SmartPanel sp = new SmartPanel(
                    (string)CStr.Gen.ListOfTheAvailableRecordedData,
                    strChart,
                    "stdChartArea",
                    info,
                    true)
                {
                    WithPopupFeature = true
                };
                html.Append(sp.GetHtmlBlock());

                // Both lists are appended straight into html after the chart panel; each is
                // already wrapped in its own titled block.
                AppendHtmlMyDataRecordsCsvList(eds.Count > 0, equ, ref html, info.Hash, info.Lang);
                AppendHtmlMyDataRecordsCsvListDelta(eds.Count > 0, equ, ref html, info.Hash, info.Lang);
                if (equ.StdInfo.TagName == "dc_system")
                { 
                     // The battery test records are looked up by the equipment id and wrapped in
                     // their own titled block.
                     StringBuilder strEvent = ElementBatteryDischargingRecord.GetHTMLRecords(equ.Id, info.Lang);
                     HtmlV2Generic.IncludeInHtmlBlock(ref strEvent, CStr.DcSyst.ListoftheAvailableRecordedBatteryTest.Translate(info.Lang), "downloadBattTest");
                     html.Append(strEvent); 
                }
            }
            else
            {
                StringBuilder strB = new StringBuilder();
                strB.Append("<table class=\"table table-striped table-condensed table-responsive\">");
                strB.Append("<thead><tr>");
                strB.Append("<th>" + CStr.Gen.ID.Translate(info.Lang) + "</th>");
                strB.Append("<th>" + CStr.Gen.Group.Translate(info.Lang) + "</th>");
                strB.Append("<th>" + CStr.Gen.DataName.Translate(info.Lang) + "</th>");
                strB.Append("<th>" + CStr.Gen.RecordParameters.Translate(info.Lang) + "</th>");
                strB.Append("</thead></tr>");
                strB.Append("<tbody>");
                // The loop walks TableData by index without taking the table lock, unlike the
                // summary builders.
                for (int i = 0; i < equ.TableData.Count; i++)
                {
                    ElementData element = equ.TableData[i];
                    if (!equ.TableData[i].Disabled)
                    {
                        // Only elements whose current value is a boxed float get a row; other
                        // value types cannot have a record configuration edited here.
                        object obj = equ.TableData[i].GetObject();
                        if (obj is float)
                        {
                            strB.Append("<tr>");
                            strB.Append("<td>");
                            strB.Append(element.Id);
                            strB.Append("</td>");
                            strB.Append("<td>");
                            strB.Append(HtmlText(element.GroupPtr.Translate(info.Lang)));
                            strB.Append("</td>");
                            strB.Append("<td>");
                            strB.Append(HtmlText(element.NamePtr.Translate(info.Lang)));
                            strB.Append("</td>");
                            strB.Append("<td>");
                            string divId = "data_rec_conf" + element.Id.ToString(CompasStaticVars.TheCultureInfo);
                            // RecordConf is the fallback; when a record object exists, its live
                            // configuration string is shown instead.
                            string actualValue = element.RecordConf;
                            if (element.TheElementDataRecord != null)
                            {
                                actualValue = element.TheElementDataRecord.DataRecordConf.GetRecordConfString();
                            }
                            string goToUrl1 = "ModifyValueWithReturn('" +
                                    equ.ParentPath + equ.GetRelPath() + "/data_table/data/" + element.Id.ToString(CompasStaticVars.TheCultureInfo) + "/record_conf',document.getElementById('data_rec_conf" + element.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                    "').value, '" + divId + "','')";

                            // The wizard is created for every rendered row and stored on the
                            // element. It carries the record_conf path and the current value in
                            // its query, so the ternary below always takes the wizard branch.
                            element.Wizard = new HtmlV2Wizards.WizardInfo(HtmlV2Wizards.WizardPages.RecordInfo, "record_id=" +
                                equ.ParentPath + equ.GetRelPath() + "/data_table/data/" + element.Id.ToString(CompasStaticVars.TheCultureInfo) + "/record_conf"
                                + "&actual_value=" + actualValue);

                            strB.Append(element.Wizard != null ? 
                                HtmlV2Generic.InputModifyGroupWithWizard(divId, goToUrl1, actualValue, element.Wizard, info.Lang)
                                : HtmlV2Generic.InputModifyGroup(divId, goToUrl1, actualValue));
                            strB.Append("</td>");
                            strB.Append("</tr>");
                        }
                    }
                }
                strB.Append("</tbody></table>");
                SmartPanel sp = new SmartPanel((string)CStr.Gen.ListOfTheAvailableRecordedData,
                    strB,
                    "stdChartArea",
                    info,
                    true)
                {
                    WithPopupFeature = true
                };
                html.Append(sp.GetHtmlBlock());
            }
        }
        #endregion Cell Area

        /// <summary>
        /// In config mode this returns an input or select that posts to
        /// "&lt;FullPath&gt;/config_table/config/&lt;id&gt;"; the choice delegate, when present,
        /// decides which. Otherwise it returns the encoded, licence-checked value, translated first
        /// when the element has no unit.
        /// </summary>
        public static string AppendConfigValueArea(ElementConfig ec, string lang, bool configMode)
        {
            string area = "";
            if (configMode)
            {
                string[] choices = null;
                string equParentPath = ec.Equip.FullPath;
                if (ec.GetArrayOfChoices != null)
                    choices = ec.GetArrayOfChoices.Invoke();

                // The fourth JavaScript argument is the quoted literal 'reload' when the element
                // affects other elements, and an empty string literal otherwise, so the client
                // knows whether to reload after a change.
                string reload = "''";
                if (ec.ImpactOtherElements)
                    reload = "'reload'";

                // Every call uses a fresh counter value, so the same config rendered twice on one
                // page gets two distinct input ids, for example "config_8_30" and "config_8_31".
                string divId = "config_" + ec.Id.ToString(CompasStaticVars.TheCultureInfo) + "_" + NewUidInputAreaDiv;
                if (choices == null)
                {
                    string value = ec.Get();
                    string js = "ModifyValueWithReturn('" + equParentPath
                        + "/config_table/config/" + ec.Id.ToString(CompasStaticVars.TheCultureInfo)
                        + "',document.getElementById('" + divId + "').value,'" + divId + "'," + reload + ")";

                    if (ec.Wizard != null)
                        area = HtmlV2Generic.InputModifyGroupWithWizard(divId, js, value, ec.Wizard, lang);
                    else
                        area = HtmlV2Generic.InputModifyGroup(divId, js, value);
                }
                else
                {
                    area = HtmlV2Generic.InputSelectModifyGroup(divId, choices, ec.Get(), lang, "ModifyValueWithReturn('" + equParentPath
                        + "/config_table/config/" + ec.Id.ToString(CompasStaticVars.TheCultureInfo)
                        + "',document.getElementById('" + divId + "').value, '" + divId + "'," + reload + ")");
                }
            }
            else
            {
                // Any exception while reading the value is added to the debug exception list and
                // the method returns an empty cell instead of aborting the whole table.
                try
                {
                    string temp = ec.GetIfLicenceIsOkWithUnit(ec.Equip.CompasMonitoringGlobals.MyLicense);
                    if (ec.HasNoUnit)
                        area += HtmlText(StrPtr.Translate(temp, lang));
                    else
                        area += HtmlText(temp);
                }
                catch (Exception ex)
                {
                    ec.Equip.CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                }
            }
            return area;
        }

        /// <summary>
        /// A control with no arguments becomes an execute button that sends "1". One with a free
        /// argument becomes a text input, or a wizard input when Wizard is set; one with a choice
        /// list becomes a select. All three post through ModifyValue to
        /// "&lt;FullPath&gt;/control_table/control/&lt;id&gt;", and the element id is
        /// "control_&lt;id&gt;" with no counter suffix.
        /// </summary>
        public static string AppendControlValueArea(ElementControl ec, string lang)
        {
            string area = "";
            string equParentPath = ec.Equip.FullPath;
            string[] choices = null;
            // The choice delegate runs even for argument-less controls, although its result is
            // only used in the select branch.
            if (ec.MyGetArrayOfAvailableArguments != null)
                choices = ec.MyGetArrayOfAvailableArguments();

            if (ec.Arguments == false)
            {
                area += HtmlV2Generic.ExecuteButton("control_" + ec.Id.ToString(CompasStaticVars.TheCultureInfo), "ModifyValue('" + equParentPath
                        + "/control_table/control/" + ec.Id.ToString(CompasStaticVars.TheCultureInfo) + "','1')");
            }
            else if (choices == null)
            {
                string divId = "control_" + ec.Id.ToString(CompasStaticVars.TheCultureInfo);
                string value = ec.MyGetArgument();
                string js = "ModifyValue('" + equParentPath
                        + "/control_table/control/" + ec.Id.ToString(CompasStaticVars.TheCultureInfo)
                        + "',document.getElementById('control_" + ec.Id.ToString(CompasStaticVars.TheCultureInfo) + "').value)";
                if (ec.Wizard != null)
                    area += HtmlV2Generic.InputModifyGroupWithWizard(divId, js, value, ec.Wizard, lang);
                else
                    area += HtmlV2Generic.InputModifyGroup(divId, js, value);
            }
            else
            {
                string ht = HtmlV2Generic.InputSelectModifyGroup("control_" + ec.Id.ToString(CompasStaticVars.TheCultureInfo), choices, ec.MyGetArgument(), lang,
                     "ModifyValue('" + equParentPath
                        + "/control_table/control/" + ec.Id.ToString(CompasStaticVars.TheCultureInfo)
                        + "',document.getElementById('control_" + ec.Id.ToString(CompasStaticVars.TheCultureInfo) + "').value)");
                area += ht;
            }
            return area;
        }
        /// <summary>
        /// Builds the rename-mode table for a three-level collection: outer key, group key, then
        /// elements. Only elements linkable to an equipment get a row, with editable name, group
        /// and subgroup next to their defaults. Example: ElementName "alarm" and id 5 give the path
        /// "&lt;equ&gt;/alarm_table/alarm/5/name" and the div id "alarm_name_5".
        /// </summary>
        public static StringBuilder GetGenericRenameElementTable(SortedK2CollOfElementNameGroupSubGroup col, InfoForResponseGeneration info, IStrPtr topKey, bool displayColumnName)
        {
            StringBuilder strB = new System.Text.StringBuilder();
            // An empty outer collection yields only the translated no-elements text.
            if (col.Count == 0)
            {
                strB.Append(CStr.Gen.NoElements.Translate(info.Lang));
                return strB;
            }
            
            strB.Append("<table class=\"table table-striped table-condensed table-responsive\"><thead>");

            strB.Append("<tr><th>Id</th>");
            strB.Append("<th>Name Default</th>");
            strB.Append("<th>Name</th>");
            strB.Append("<th>Group Default</th>");
            strB.Append("<th>Group</th>");
            strB.Append("<th>Subgroup Default</th>");
            strB.Append("<th>Subgroup</th></tr></thead>");

            strB.Append("<tbody>");
            foreach (IStrPtr key1 in col.Keys)//key1 = GQLADD
            {
                SortedK1CollOfElementNameGroupSubGroup col2 = col[key1];
                foreach (IStrPtr key2 in col2.Keys)//key2 = G name
                {
                    CollOfElementNameGroupSubGroup col3 = col2[key2];
                    foreach (ElementNameGroupSubgroup ene in col3)
                    {
                        if (ene is ILinkableToEquipment)
                        {
                            ILinkableToEquipment elemEquip = ene as ILinkableToEquipment;
                            string equPath = elemEquip.Equip.GetAbolutePath();
                            string naDef = "";
                            string grDef = "";
                            string sgDef = "";
                            // Elements without default values leave the three default columns
                            // empty.
                            if (ene is IElementWithDefaultValues)
                            {
                                naDef = (ene as IElementWithDefaultValues).DefaultStrings.NameDef.Str;
                                grDef = (ene as IElementWithDefaultValues).DefaultStrings.GroupDef.Str;
                                sgDef = (ene as IElementWithDefaultValues).DefaultStrings.SubGroupDef.Str;
                            }
                            strB.Append("<tr>");

                            strB.Append("<td>" + ene.SuffixId + "</td>");

                            strB.Append("<td>" + naDef + "</td>");
                            strB.Append("<td>");
                            // The div id uses the invariant culture while the path uses the
                            // program culture; for ordinary integer ids both give the same digits.
                            string divId = ene.ElementName.Str + "_name_" + ene.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            string goToUrl1 = "ModifyValueWithReturn('" + equPath + "/" + ene.ElementName.Str
                                + "_table/" + ene.ElementName.Str + "/" + ene.Id.ToString(CompasStaticVars.TheCultureInfo) + "/name',document.getElementById('" + divId + "').value,'" + divId + "','')";
                            string value = ene.NamePtr.Str;
                            strB.Append(HtmlV2Generic.InputModifyGroup(divId, goToUrl1, value));
                            strB.Append("</td>");

                            strB.Append("<td>" + grDef + "</td>");
                            strB.Append("<td>");
                            divId = ene.ElementName.Str + "_group_" + ene.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            goToUrl1 = "ModifyValueWithReturn('" + equPath + "/" + ene.ElementName.Str
                                + "_table/" + ene.ElementName.Str + "/" + ene.Id.ToString(CompasStaticVars.TheCultureInfo) + "/group',document.getElementById('" + divId + "').value,'" + divId + "','')";
                            value = ene.GroupPtr.Str;
                            strB.Append(HtmlV2Generic.InputModifyGroup(divId, goToUrl1, value));
                            strB.Append("</td>");

                            strB.Append("<td>" + sgDef + "</td>");
                            strB.Append("<td>");
                            divId = ene.ElementName.Str + "_subgroup_" + ene.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);

                            goToUrl1 = "ModifyValueWithReturn('" + equPath + "/" + ene.ElementName.Str + "_table/" + ene.ElementName.Str + "/" + ene.Id.ToString(CompasStaticVars.TheCultureInfo)
                                + "/subgroup',document.getElementById('" + divId + "').value, '" + divId + "','')";
                            value = ene.SubgroupPtr.Str;
                            strB.Append(HtmlV2Generic.InputModifyGroup(divId, goToUrl1, value));
                            strB.Append("</td>");

                            strB.Append("</tr>");
                            // With help on, an extra row follows each element that implements
                            // IHelp: three empty cells and the translated help text spanning five.
                            if (info.Help)
                            {
                                IHelp help = ene as IHelp;
                                if (help != null)
                                {
                                    strB.Append("<tr><td colspan='3' class='td-help'/><td colspan='5' class='td-help'><span class='glyphicon glyphicon-question-sign'></span><em> " + help.Help.Translate(info.Lang) + "</em></td></tr>");
                                }
                            }
                        }
                    }
                }
            }
            strB.Append("</tbody></table>");

            return strB;
        }

        /// <summary>
        /// Rename mode is handed to GetGenericRenameElementTable. Otherwise it builds an
        /// eight-column table whose header depends on the view, then walks the outer keys, the
        /// group keys and the elements, adding a header row for each non-empty key. Each element
        /// gets a row whose cells depend on its runtime type: description, alarm, event, data,
        /// config or control.
        /// </summary>
        public static StringBuilder GetGenericElementTable(SortedK2CollOfElementNameGroupSubGroup col, InfoForResponseGeneration info, IStrPtr topKey, bool displayColumnName)
        {
            if (info.Mode == "rename")
                return GetGenericRenameElementTable(col, info, topKey, displayColumnName);

            StringBuilder str = new StringBuilder("");
            if (col.Count == 0)
            {
                str.Append(CStr.Gen.NoInformationAvailable.Translate(info.Lang));
                return str;
            }
            str.Append("<table class=\"table table-condensed table-responsive\">");

            str.Append("<colgroup>");
            str.Append("<col class = 'td_bl'>");
            str.Append("<col class = 'td_id'>");
            str.Append("<col class = 'td_name'>");
            str.Append("<col class = 'td_name'>");
            // Config mode and view mode use different column width classes for the same eight
            // columns, so the edit widgets get wider cells.
            if (info.ConfigMode)
            {
                str.Append("<col class = 'td_set2'>");
                str.Append("<col class = 'td_set2'>");
                str.Append("<col class = 'td_set1'>");
                str.Append("<col class = 'td_set1'>");
            }
            else
            {
                str.Append("<col class = 'td_id'>");
                str.Append("<col class = 'td_set3'>");
                str.Append("<col class = 'td_set3'>");
                str.Append("<col>");
            }
            str.Append("</colgroup>");
            if (displayColumnName)
            {
                str.Append("<thead><tr>");
                str.Append("<th></th>");
                str.Append("<th>Id</th>");
                // Description, data and config views share the "Name" over "Value" header; the two
                // leading cells plus spans of 2 and 4 make the eight columns.
                bool isControlConfigDesc = (info.EquView == IntStrViews.DescriptionTable || info.EquView == IntStrViews.DataTable || info.EquView == IntStrViews.ConfigTable);
                if (isControlConfigDesc)
                {
                    str.Append("<th colspan='2'>" + CStr.Gen.Name.Translate(info.Lang) + "</th>");
                    str.Append("<th colspan='4'>" + CStr.Gen.Value.Translate(info.Lang) + "</th>");
                }
                else if (info.EquView == IntStrViews.ControlTable)
                {
                    str.Append("<th colspan='2'>" + CStr.Gen.Name.Translate(info.Lang) + "</th>");
                    str.Append("<th colspan='4'>" + CStr.Gen.Execute.Translate(info.Lang) + "</th>");
                }
                else if (info.EquView == IntStrViews.AlarmTable)
                {
                    str.Append("<th>" + CStr.Gen.Name.Translate(info.Lang) + "</th>");
                    // In config mode the alarm header names the five editable settings; in view
                    // mode it names severity, relay, start, stop and an unlabelled acknowledgement
                    // column.
                    if (info.ConfigMode)
                    {
                        str.Append("<th>" + CStr.Gen.SeverityType.Translate(info.Lang) + "</th>");
                        str.Append("<th>" + CStr.Gen.SeverityLevel.Translate(info.Lang) + "</th>");
                        str.Append("<th>" + CStr.Gen.Relay.Translate(info.Lang) + "</th>");
                        str.Append("<th>" + CStr.Gen.SetDelay.Translate(info.Lang) + "</th>");
                        str.Append("<th>" + CStr.Gen.ClearDelay.Translate(info.Lang) + "</th>");
                    }
                    else
                    {
                        str.Append("<th>" + CStr.Gen.Severity.Translate(info.Lang) + "</th>");
                        str.Append("<th>" + CStr.Gen.Relay.Translate(info.Lang) + "</th>");
                        str.Append("<th>" + CStr.Gen.StartTime.Translate(info.Lang) + "</th>");
                        str.Append("<th>" + CStr.Gen.StopTime.Translate(info.Lang) + "</th>");
                        str.Append("<th></th>");
                    }
                }
                else if (info.EquView == IntStrViews.EventTable)
                {
                    str.Append("<th>" + CStr.Gen.DateTime.Translate(info.Lang) + "</th>");
                    str.Append("<th colspan='2'>" + CStr.Gen.Name.Translate(info.Lang) + "</th>");
                    str.Append("<th>" + CStr.Gen.Severity.Translate(info.Lang) + "</th>");
                    str.Append("<th>" + CStr.Gen.Group.Translate(info.Lang) + "</th>");
                    str.Append("<th>" + CStr.Gen.SubGroup.Translate(info.Lang) + "</th>");
                }
                else
                {
                    // Views not listed above get numbered placeholder headings for columns 4 to 8.
                    str.Append("<th>4</th>");
                    str.Append("<th>5</th>");
                    str.Append("<th>6</th>");
                    str.Append("<th>7</th>");
                    str.Append("<th>8</th>");
                }
                str.Append("</tr></thead>");
            }
            str.Append("<tbody>");
            foreach (IStrPtr key1 in col.Keys)//key1 = GQLADD
            {
                SortedK1CollOfElementNameGroupSubGroup col2 = col[key1];
                // Outer keys are compared by reference with CStr.Gen.Empty. A non-empty key gets a
                // warning-styled row whose link filters the page on that key alone.
                if (key1 != CStr.Gen.Empty)
                    str.Append("<tr class='warning'><th colspan='8'><a href = 'javascript:ViewFilteredElements(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(key1.Str) + "\",null)'>" + HtmlText(key1.Translate(info.Lang)) + "</a></th></tr>");
                foreach (IStrPtr key2 in col2.Keys)//key2 = G name
                {
                    if (key2 != CStr.Gen.Empty)
                    {
                        // The filter link needs an element name even when the outer key is empty,
                        // so topKey stands in for it there.
                        string elementName = key1 != CStr.Gen.Empty ? key1.Str : topKey.Str;
                        // In the event table, group headers are plain text; in every other view
                        // they link to a filter on the element name and the group.
                        if (info.EquView == IntStrViews.EventTable)
                            str.Append("<tr class='active'><th colspan='8'>" + HtmlText(key2.Translate(info.Lang)) + "</th></tr>");
                        else
                            str.Append("<tr class='active'><th colspan='8'><a href = 'javascript:ViewFilteredElements(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(elementName) + "\",\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(key2.Str) + "\")'>" + HtmlText(key2.Translate(info.Lang)) + "</a></th></tr>");
                    }
                    CollOfElementNameGroupSubGroup col3 = col2[key2];
                    foreach (IElementNameGroupSubGroup ene in col3)
                    {
                        if (ene is ElementDescription)
                        {
                            ElementDescription ed = (ene as ElementDescription);
                            str.Append("<tr>");
                            str.Append("<td></td>");//empty for alignment
                            str.Append("<td>" + ed.SuffixId + "</td>");
                            str.Append("<td>" + HtmlText(ed.NamePtr.Translate(info.Lang)) + "</td>");
                            str.Append("<td class = 'wrap_all' colspan='5'><strong>");
                            str.Append(AppendDescriptionValueArea(ed, info.Lang, info.ConfigMode));
                            str.Append("</strong></td></tr>");
                        }
                        else if (ene is ElementAlarm)
                        {
                            ElementAlarm ea = (ene as ElementAlarm);
                            bool isDc = (ea.Equip is Equipments.DcSystem);

                            string clas = "";
                            // Row colouring applies only to alarms that are on and only outside
                            // config mode. The three ifs are independent, but a single
                            // SeverityType can match at most one of them.
                            if (ea.IsOn && info.ConfigMode == false)
                            {
                                if (ea.SeverityType == SeverityType.Major || ea.SeverityType == SeverityType.Critical)
                                    clas = "class=\"danger\"";
                                if (ea.SeverityType == SeverityType.Minor)
                                    clas = "class=\"warning\"";
                                if (ea.SeverityType == SeverityType.Warning)
                                    clas = "class=\"active\"";
                            }

                            str.Append("<tr " + clas + ">");
                            str.Append("<td></td>");//empty for alignment
                            str.Append("<td>" + ea.SuffixId + "</td>");
                            str.Append("<td>" + HtmlText(ea.NamePtr.Translate(info.Lang)) + "</td>");

                            if (info.ConfigMode)
                            {
                                string equParentPath = ea.Equip.FullPath;
                                // The severity-level and relay ids use only the alarm id, with no
                                // counter suffix, unlike the severity-type select rendered by
                                // HtmlAlarmSeverityTypeArea.
                                string divId = "sevlevel_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo);
                                string sevLevelHtml = HtmlV2Generic.InputSelectModifyGroup(divId, ValuesLevel,
                                   ea.SeverityLevel.ToString(CompasStaticVars.TheCultureInfo),
                                   info.Lang,
                                   "ModifyValueWithReturn('" + equParentPath
                                   + "/alarm_table/alarm/" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                                   + "/severity_level',document.getElementById('sevlevel_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                                   + "').value, 'sevlevel_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo) + "','')");

                                divId = "relay_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo);
                                string relayHtml = HtmlV2Generic.InputSelectModifyGroup(divId, ValuesRelays,
                                    ea.RelayNumber.ToString(CompasStaticVars.TheCultureInfo),
                                    info.Lang,
                                    "ModifyValueWithReturn('" + equParentPath
                                    + "/alarm_table/alarm/" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                                    + "/relay_number',document.getElementById('relay_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                                    + "').value, 'relay_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo) + "','')");

                                str.Append("<td>" + HtmlAlarmSeverityTypeArea(ea, info.Lang, true) + "</td>");
                                str.Append("<td>" + sevLevelHtml + "</td>");
                                // The relay column is filled only for DcSystem equipment; other
                                // equipment gets an empty cell so the columns stay aligned.
                                if (isDc)
                                    str.Append("<td>" + relayHtml + "</td>");
                                else
                                    str.Append("<td></td>");

                                str.Append("<td>");
                                divId = "setdelay_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo);
                                // Set and clear delays are free text inputs posting to
                                // "/set_delay" and "/clear_delay" under the alarm's path,
                                // prefilled with the current values formatted in the program
                                // culture.
                                string goToUrlB = "ModifyValueWithReturn('" + equParentPath
                                        + "/alarm_table/alarm/" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                                        + "/set_delay',document.getElementById('setdelay_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                                        + "').value,'" + divId + "','')";
                                string val = ea.DelaySet.ToString(CompasStaticVars.TheCultureInfo);
                                str.Append(HtmlV2Generic.InputModifyGroup(divId, goToUrlB, val));
                                str.Append("</td>");
                                str.Append("<td>");
                                divId = "cleardelay_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo);
                                goToUrlB = "ModifyValueWithReturn('" + equParentPath
                                        + "/alarm_table/alarm/" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                                        + "/clear_delay',document.getElementById('cleardelay_" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                                        + "').value, '" + divId + "','')";
                                val = ea.DelayClear.ToString(CompasStaticVars.TheCultureInfo);
                                str.Append(HtmlV2Generic.InputModifyGroup(divId, goToUrlB, val));
                                str.Append("</td>");
                            }
                            else
                            {
                                // View mode shows the translated severity type followed by the
                                // level in parentheses, for example "Major (3)".
                                str.Append("<td>" + StrPtr.Translate(SeverityTypeToString(ea.SeverityType), info.Lang) + " (" + ea.SeverityLevel.ToString(CompasStaticVars.TheCultureInfo) + ")</td>");
                                if (isDc)
                                    str.Append("<td>" + ea.RelayNumber.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
                                else
                                    str.Append("<td></td>");

                                // A start time equal to Date0 is shown as a dash.
                                if (ea.StartTime != Date0)
                                    str.Append("<td><span class='glyphicon glyphicon-arrow-up'></span>&nbsp;" + ea.StartTime.ToString("u") + "</td>");
                                else
                                    str.Append("<td><span class='glyphicon glyphicon-arrow-up'>&nbsp;-</span></td>");

                                // A stop time is preferred. Without one, the cell shows the
                                // acknowledgement time when the alarm was acknowledged, and a dash
                                // when it was not.
                                if (ea.StopTime != Date0)
                                    str.Append("<td><span class='glyphicon glyphicon-arrow-down'></span>" + ea.StopTime.ToString("u") + "</td>");
                                else if (ea.AcknowledgementTime == Date0)
                                    str.Append("<td><span class='glyphicon glyphicon-arrow-down'></span>&nbsp;-</td>");
                                else
                                    str.Append("<td><span class='glyphicon glyphicon-arrow-down'></span>&nbsp; - / Ack: " + ea.AcknowledgementTime.ToString("u") + "</td>");

                                // Active alarms get an acknowledge checkbox that calls
                                // AckAlarmAndReload with the alarm's "/ack" path. The box starts
                                // checked when AcknowledgementTime differs from
                                // ElementAlarm.DateTime0; inactive alarms show an OK glyph
                                // instead.
                                if (ea.IsOn)
                                {
                                    str.Append("<td>");
                                    string equParentPath = ea.Equip.FullPath;
                                    string homeLink = "AckAlarmAndReload('" + equParentPath
                                        + "/alarm_table/alarm/" + ea.Id.ToString(CompasStaticVars.TheCultureInfo)
                                        + "/ack',this,'site')";

                                    if (ea.AcknowledgementTime == ElementAlarm.DateTime0)
                                        str.Append("<div class='input-group input-group-sm'>" +
                                            "<span class='glyphicon glyphicon-bell'> <input type='checkbox' onclick=\"" + homeLink + "\"></span></div>");
                                    else
                                        str.Append("<div class='input-group input-group-sm'>" +
                                            "<span class='glyphicon glyphicon-bell'> <input type='checkbox' onclick=\"" + homeLink + "\" checked></span></div>");
                                    str.Append("</td>");
                                }
                                else
                                {
                                    str.Append("<td><span class='glyphicon glyphicon-ok'></span></td>");
                                }
                            }
                            str.Append("</tr>");
                        }
                        else if (ene is ElementEvent)
                        {
                            ElementEvent el = (ene as ElementEvent);
                            // Event rows put the time in the third column. The event table then
                            // adds name, severity, group and subgroup; other views show severity
                            // and then the name spanning five columns.
                            str.Append("<tr><td></td>");//empty for alignment
                            str.Append("<td>" + el.SuffixId + "</td>");
                            str.Append("<td colspan='1'>" + el.Time.ToString("u") + "</td>");
                            if (info.EquView == IntStrViews.EventTable)
                            {
                                str.Append("<td class = 'wrap_word' colspan='2'>" + HtmlText(el.NamePtr.Translate(info.Lang)) + "</td>");
                                str.Append("<td>" + StrPtr.Translate(SeverityTypeToString(el.TheEventSeverityType), info.Lang) + "</td>");
                                str.Append("<td>" + HtmlText(el.GroupPtr.Translate(info.Lang)) + "</td>");
                                str.Append("<td>" + HtmlText(el.SubgroupPtr.Translate(info.Lang)) + "</td>");
                            }
                            else
                            {
                                str.Append("<td>" + StrPtr.Translate(SeverityTypeToString(el.TheEventSeverityType), info.Lang) + "</td>");
                                str.Append("<td class = 'wrap_word' colspan='5'>" + HtmlText(el.NamePtr.Translate(info.Lang)) + "</td>");
                            }
                            str.Append("</tr>");
                        }
                        else if (ene is ElementData)
                        {
                            // Data rows are read-only in every mode; the value cell spans the last
                            // five columns and comes from GetDataValueArea.
                            ElementData ed = (ene as ElementData);
                            str.Append("<tr>");
                            str.Append("<td></td>");//empty for alignment
                            str.Append("<td>" + ed.SuffixId + "</td>");
                            str.Append("<td>" + HtmlText(ed.NamePtr.Translate(info.Lang)) + "</td>");
                            str.Append("<td class='wrap_all' colspan='5'>");
                            str.Append(GetDataValueArea(ed, info.Lang));
                            str.Append("</td>");
                            str.Append("</tr>");
                        }
                        else if (ene is ElementConfig)
                        {
                            ElementConfig ec = (ene as ElementConfig);
                            str.Append("<tr>");
                            string toAdd = "";
                            str.Append("<td></td>");//empty for alignment
                            str.Append("<td>" + ec.SuffixId + "</td>");
                            // In config mode a config that has a unit shows it after the name, as
                            // "Name (unit)", because the edit box holds the bare value.
                            if (info.ConfigMode == true && !ec.HasNoUnit)
                            {
                                toAdd = " (" + StrPtr.Translate(UnitToString(ec.Unit), info.Lang) + ")";
                            }
                            str.Append("<td>" + HtmlText(ec.NamePtr.Translate(info.Lang) + toAdd) + "</td>");
                            str.Append("<td class='wrap_all' colspan='5'>");
                            str.Append(AppendConfigValueArea(ec, info.Lang, info.ConfigMode));
                            str.Append("</td>");
                            str.Append("</tr>");
                        }
                        else if (ene is ElementControl)
                        {
                            ElementControl ec = (ene as ElementControl);
                            str.Append("<tr>");
                            str.Append("<td></td>");//empty for alignment
                            str.Append("<td>" + ec.SuffixId + "</td>");
                            str.Append("<td>" + HtmlText(ec.NamePtr.Translate(info.Lang)) + "</td>");
                            // Argument-less controls put a right-aligned execute button across the
                            // last six columns; controls with arguments use five columns for the
                            // input group.
                            if (ec.Arguments == false)
                            {
                                str.Append("<td style='text-align: right;' colspan='6'>");
                            }
                            else
                            {
                                str.Append("<td colspan='5'> ");
                            }
                            str.Append(AppendControlValueArea(ec, info.Lang));
                            str.Append("</td>");
                            str.Append("</tr>");
                        }
                        // The help row is checked for every element type in the table, not only
                        // those handled above.
                        if (info.Help)
                        {
                            IHelp help = ene as IHelp;
                            if (help != null)
                            {
                                str.Append("<tr><td colspan='3' class='td-help'/><td colspan='5' class='td-help'><span class='glyphicon glyphicon-question-sign'></span><em> " + help.Help.Translate(info.Lang) + "</em></td></tr>");
                            }
                        }
                    }
                }
            }

            str.Append("</tbody>");
            str.Append("</table>");

            return str;
        }
    }
}
