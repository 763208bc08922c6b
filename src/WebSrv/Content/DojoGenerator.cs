/*
 * Builds the HTML fragments of the Dojo pages of the equipments. SetUpWebServer registers three
 * virtual files whose callbacks resolve the equipment path from the request and let the site
 * render it, in monitoring or configuration mode. Most table getters forward to the shared
 * HtmlGenerator. The event table, the recorded-data list and the file and upload boxes are written
 * here, and the file listing reads the flash disk directly.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;

namespace ZalmeMex.WebSrv.Content
{
    using CStr = ZalmeMex.Strings.CStr;

    /// <summary>
    /// Generates the HTML of the Dojo pages of the equipments (Equipment.AppendHtmlDojo and the
    /// AppendHtmlMy...Dojo views): the element tables, the file boxes and the buttons they hold.
    /// The element tables are those of HtmlGenerator, written for the javascript page.
    /// </summary>
    public class DojoGenerator
    {
        private readonly CompasGlobals _compasMonitoringGlobals;

        public DojoGenerator(CompasGlobals compasMonitoringGlobals)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }

        /// <summary>
        /// Registers the Dojo pages: dojo_content.html and dojo_config.html show the equipment of
        /// ?path= (the site when absent) in monitoring and configuration mode, dojo_footer.html its
        /// footer.
        /// </summary>
        public void SetUpWebServer()
        {
            WebServer oWebserver = _compasMonitoringGlobals.Webserver;
            // The anonymous delegates fix the configuration flag, so the two pages share one
            // renderer and differ only in that flag.
            oWebserver.AddVirtualFileStringBuilder("dojo_content.html", delegate(ref StringBuilder html, InfoForResponseGeneration info) { AppendHtmlDojo(ref html, false, info); });
            oWebserver.AddVirtualFileStringBuilder("dojo_config.html", delegate(ref StringBuilder html, InfoForResponseGeneration info) { AppendHtmlDojo(ref html, true, info); });
            oWebserver.AddVirtualFileStringBuilder("dojo_footer.html", AppendFooterDojo);
        }

        /// <summary>
        /// The content and footer callbacks both use this, so they resolve the same equipment for
        /// the same request.
        /// </summary>
        private string GetPath(InfoForResponseGeneration info)
        {
            string path = "";
            // An absent path parameter and an empty one both fall back to the site's own relative
            // path.
            if (info.Hash.Contains("path"))
            {
                path = info.Hash["path"].ToString();
            }
            if (path == "")
            {
                path = _compasMonitoringGlobals.Site.GetRelPath();
            }
            return path;
        }

        private void AppendHtmlDojo(ref StringBuilder html, bool configMode, InfoForResponseGeneration info)
        {
            string path = GetPath(info);
            // Every path the site renders starts with the site's relative path, so any other path
            // is answered with an error text, and the requested path is HTML-encoded before it is
            // echoed.
            if (!path.StartsWith(_compasMonitoringGlobals.Site.GetRelPath()))
            {
                html.Append("error, can't find " + WebUtility.HtmlEncode(path));
                return;
            }
            // The site finds the equipment under the path and renders it, and it also gets the
            // request parameters, the authorization id and the language.
            _compasMonitoringGlobals.Site.AppendHtmlDojo(ref html, path, info.Hash, info.AuthID, configMode, info.Lang);
        }

        private void AppendFooterDojo(ref StringBuilder html, InfoForResponseGeneration info)
        {
            // The footer goes through the same path resolution and is always rendered with the
            // configuration flag false.
            _compasMonitoringGlobals.Site.AppendFooterDojo(ref html, GetPath(info), info.Hash, info.AuthID, false, info.Lang);
        }

        /// <summary>
        /// A button that runs the given javascript.
        /// </summary>
        public static string DojoButton(string caption, string javascript)
        {
            // The javascript sits inside a double-quoted attribute, so it is HTML-encoded as well;
            // the browser decodes the entities before running it, so quotes in the script arrive
            // intact.
            return "<button dojoType=\"dijit.form.Button\" type=\"button\" onclick=\"" + WebUtility.HtmlEncode(javascript) + "\">" + WebUtility.HtmlEncode(caption) + "</button>";
        }

        public StringBuilder GetAlarmConfiguration(CollectionOfElements<ElementAlarm> tableAlarm, string shortName, string pathToAdd, bool configMode, bool onlyActive, string lang)
        {
            // HtmlGenerator builds the alarm table; this wrapper supplies "*" as the group and a
            // fixed false as the last argument.
            return _compasMonitoringGlobals.HtmlGenerator.GetTableAlarm(tableAlarm, "*", pathToAdd, configMode, true, lang, onlyActive, false);
        }

        /// <summary>
        /// The events, one line each: time, name and severity.
        /// </summary>
        public StringBuilder GetTableEvent(CollectionOfElements<ElementEvent> tableEvent, string pathToAdd, bool configMode, string lang)
        {
            StringBuilder html = new StringBuilder(@"<table class=""centered-table"" summary=""event table"">");
            html.Append(@"<tr>");
            html.Append(@"<th class=""line_title"">" + CStr.Translate("Date-Time", lang) + @"</th>");
            html.Append(@"<th class=""line_title"">" + CStr.Translate("Name", lang) + @"</th>");
            html.Append(@"<th class=""line_title"">" + CStr.Translate("Severity", lang) + @"</th>");
            html.Append(@"</tr>");
            // Rows follow the order of ListOfKeys, and an empty table still yields the header row.
            // The s format writes the time as yyyy-MM-ddTHH:mm:ss.
            foreach (uint key in tableEvent.ListOfKeys)
            {
                ElementEvent anEvent = tableEvent[key];
                html.Append(@"<tr>");
                html.Append(@"<td class=""cell_center"">" + anEvent.Time.ToString("s", CompasStaticVars.TheCultureInfo) + @"</td>");
                // Event names are translated first and HTML-encoded after, so the encoding applies
                // to the text actually shown.
                html.Append(@"<td class=""cell_left"">" + WebUtility.HtmlEncode(CStr.Translate(anEvent.Name, lang)) + @"</td>");
                html.Append(@"<td class=""cell_center"">" + CStr.Translate(SomeEnum.SeverityTypeToString(anEvent.TheEventSeverityType), lang) + @"</td>");
                html.Append(@"</tr>");
            }
            html.Append(@"</table>");
            return html;
        }

        public StringBuilder GetTableDescription(CollectionOfElements<ElementDescription> tableDescription, string group, string pathToAdd, bool configMode, string lang)
        {
            // Like the configuration and control wrappers, this passes true right after configMode
            // (right after pathToAdd for controls) and forwards its other arguments unchanged.
            return _compasMonitoringGlobals.HtmlGenerator.GetTableDescription(tableDescription, group, pathToAdd, configMode, true, lang);
        }

        public StringBuilder GetTableData(CollectionOfElements<ElementData> tableData, string group, string lang)
        {
            return _compasMonitoringGlobals.HtmlGenerator.GetTableData(tableData, group, lang);
        }

        public StringBuilder GetTableConfiguration(CollectionOfElements<ElementConfig> tableConfiguration, string group, string pathToAdd, bool configMode, string lang)
        {
            return _compasMonitoringGlobals.HtmlGenerator.GetTableConfiguration(tableConfiguration, group, pathToAdd, configMode, true, lang);
        }

        public StringBuilder GetTableControl(CollectionOfElements<ElementControl> tableControl, string group, string pathToAdd, string lang)
        {
            return _compasMonitoringGlobals.HtmlGenerator.GetTableControl(tableControl, group, pathToAdd, true, lang);
        }

        /// <summary>
        /// The recorded data of an equipment, each a link to its chart; when str names one
        /// (/data_record_table/ID), its chart over ?period= (second when absent) comes first.
        /// </summary>
        public StringBuilder AppendHtmlMyDataRecords(uint equipmentId, CollectionOfElements<ElementData> tableData, string str, string tagName, Hashtable tempHash, string pathToAdd, string lang)
        {
            StringBuilder html = new StringBuilder();
            // Only a path that names one record gets a chart, placed above the list and built for
            // the whole pathToAdd plus str at 500 by 300 pixels.
            if (str.StartsWith("/data_record_table/"))
            {
                string period = "second";
                if (tempHash["period"] != null)
                {
                    period = tempHash["period"].ToString();
                }
                html.Append(HtmlGenerator.GetHtmlChart(pathToAdd + str, period, 500, 300, "#4c5e6f", lang));
            }
            html.Append(@"<table class=""centered-table"" summary=""data record table"">");
            html.Append(@"<tr>");
            html.Append(@"<th class=""line_title"">" + CStr.Translate("ID", lang) + @"</th>");
            html.Append(@"<th class=""line_title"">" + CStr.Translate("Group", lang) + @"</th>");
            html.Append(@"<th class=""line_title"">" + CStr.Translate("Data Name", lang) + @"</th>");
            html.Append(@"</tr>");
            for (int i = 0; i < tableData.Count; i++)
            {
                ElementData data = tableData[i];
                // Disabled data and data with no record attached are left out, so the list can
                // hold only its header.
                if (data.Disabled || data.TheElementDataRecord == null)
                {
                    continue;
                }
                // The whole path is URL-encoded into one query value: with pathToAdd /site and id
                // 7 the link is content.html?path=%2Fsite%2Fdata_record_table%2F7.
                string link = "content.html?path=" + WebUtility.UrlEncode(pathToAdd + "/data_record_table/" + data.Id.ToString(CompasStaticVars.TheCultureInfo));
                html.Append(@"<tr>");
                html.Append(@"<td class=""cell_center"">" + data.Id.ToString(CompasStaticVars.TheCultureInfo) + @"</td>");
                html.Append(@"<td class=""cell_left"">" + WebUtility.HtmlEncode(CStr.Translate(data.Group, lang)) + @"</td>");
                html.Append(@"<td class=""cell_left""><a href=""" + link + @""">" + WebUtility.HtmlEncode(CStr.Translate(data.Name, lang)) + @"</a></td>");
                html.Append(@"</tr>");
            }
            html.Append(@"</table>");
            return html;
        }

        /// <summary>
        /// The form that sends a file to upload.cgi (saved in the user upload folder).
        /// </summary>
        public static StringBuilder GetHtmlForFolderUpload(CompasGlobals compasMonitoringGlobals, bool javascript)
        {
            StringBuilder html = new StringBuilder();
            // The form posts multipart data, with the chosen file in a field named datafile.
            html.Append("<form id=\"uploadForm\" action=\"upload.cgi\" enctype=\"multipart/form-data\" method=\"post\" accept-charset=\"utf-8\">");
            html.Append("<input type=\"file\" name=\"datafile\" size=\"45\"/>");
            html.Append("<input type=\"submit\" value=\"Upload\"/>");
            html.Append("</form>");
            return html;
        }

        /// <summary>
        /// The files of a folder of the flash disk (user-upload, user-firmware, user, factory: a
        /// dash is a sub-folder), each a link to its download under /files/.
        /// </summary>
        public static StringBuilder GetHtmlForFolder(string folder, CompasGlobals compasMonitoringGlobals, bool javascript)
        {
            StringBuilder html = new StringBuilder(@"<table class=""centered-table"" summary=""file table"">");
            string relPath = folder.Replace('-', '/');
            string fullPath = CompasStaticVars.FlashPath + "\\" + relPath.Replace('/', '\\');
            try
            {
                if (Directory.Exists(fullPath))
                {
                    // Only files directly in the folder are listed, one row each with its size in
                    // bytes; a missing folder gives an empty table.
                    foreach (string file in Directory.GetFiles(fullPath))
                    {
                        string name = Path.GetFileName(file);
                        // The file name is URL-encoded in the link and HTML-encoded as text, while
                        // relPath goes into the link as written.
                        html.Append(@"<tr><td class=""cell_left""><a href=""/files/" + relPath + "/" + WebUtility.UrlEncode(name) + @""">" + WebUtility.HtmlEncode(name) + @"</a></td>");
                        html.Append(@"<td class=""cell_right"">" + new FileInfo(file).Length.ToString(CompasStaticVars.TheCultureInfo) + @"</td></tr>");
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while listing is logged and the rows written so far are kept, so the
                // table is still closed and returned.
                compasMonitoringGlobals.Debug.AddToListExceptions(e);
            }
            html.Append(@"</table>");
            return html;
        }
    }
}
