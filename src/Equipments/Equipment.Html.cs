/*
 * Renders the web pages of one equipment node as HTML fragments built in StringBuilders.
 * AppendHtml, AppendManualHtml and AppendRenameHtml each take a path and strip this equipment's
 * relative path from its front. The remainder either picks one of this node's tables or is handed
 * to the sub-equipment whose relative path prefixes it, so a request walks down the equipment tree
 * until one node answers. AppendHtml wraps the content it renders with AddMenu, which puts a title
 * and a row of tab links above it and highlights the tab matching the route.
 * GetHtmlTableLastEvents and GetHtmlTableActiveAlarms produce bare table rows coloured by
 * severity, and the alarm rows are gathered from the whole subtree.
 */
namespace ZalmeMex.Equipments
{
    using CStr = ZalmeMex.Strings.CStr;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;

    using Monitoring;

    using Helpers;
    using Strings;
    using Elements;

    using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

    public abstract partial class Equipment : IDevice
    {
        /// <summary>
        /// Add the menu on the top of an html page
        /// </summary>
        /// <param name="html">a StringBuilder of the html</param>
        /// <param name="str">the path</param>
        /// <param name="javascriptMode">the mode for the navigation link</param>
        /// <param name="lang">the language</param>
        public void AddMenu(ref StringBuilder html, string str, bool javascriptMode, string lang)
        {
            // A new builder gets the title and tabs first, and the caller's content is copied in
            // afterwards, so the menu always comes before the content in the page.
            StringBuilder htmlMenu = new StringBuilder("");
            // Link target shared by every tab: the equipment's full path (parent path plus
            // relative path), to which each tab appends its own table route.
            string strr = ParentPath + GetRelPath();
            // Only the language is URL-encoded for the query string; the path part is inserted as
            // it is.
            string langQuery = WebUtility.UrlEncode(lang);
            // Title text: the parent path prefix, the translated display name, the numeric Id in
            // parentheses, the translated status and any short description; for example, an Id of
            // 7 appears as "(7)" in the title.
            string st = GetMyParentPathForWeb()
                + CStr.Translate(StdInfo.DisplayName, lang)
                + " (" + Id.ToString(CompasStaticVars.TheCultureInfo) + ") - "
                + CStr.Translate("Status is", lang) + " "
                + CStr.Translate(SomeEnum.StatusToString(Status), lang)
                + ShortDescriptionIfExist;

            // The title block comes first, then the tab bar as an unordered list inside the tabs
            // div.
            htmlMenu.Append("<div class = \"title0\">" + st + "</div>");
            htmlMenu.Append("<div id=\"tabs\"><ul>");
            // Each of the seven tabs follows this pattern: it gets id "selected" when the route
            // str begins with its table name, and its link is either a GetContentHTML script call
            // (javascriptMode) or a plain index2.html link carrying path and lang. Because this is
            // a prefix test, a route such as "/alarm_table/3" still selects the Alarm tab.
            if (str.StartsWith("/description_table"))
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"Javascript:GetContentHTML('" + strr + "/description_table',5)\">" + CStr.Translate("Description", lang) + "</a></li>");
                }
                else
                {
                    // "&amp;" is the HTML-escaped ampersand, so the browser follows
                    // index2.html?path=...&lang=... with both query values.
                    htmlMenu.Append("<li id=\"selected\"><a href=\"index2.html?path=" + strr + "/description_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Description", lang) + "</a></li>");
                }
            }
            else
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li><a href=\"Javascript:GetContentHTML('" + strr + "/description_table',5)\">" + CStr.Translate("Description", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li><a href=\"index2.html?path=" + strr + "/description_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Description", lang) + "</a></li>");
                }
            }

            if (str.StartsWith("/alarm_table"))
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"Javascript:GetContentHTML('" + strr + "/alarm_table',5)\">" + CStr.Translate("Alarm", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"index2.html?path=" + strr + "/alarm_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Alarm", lang) + "</a></li>");
                }
            }
            else
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li><a href=\"Javascript:GetContentHTML('" + strr + "/alarm_table',5)\">" + CStr.Translate("Alarm", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li><a href=\"index2.html?path=" + strr + "/alarm_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Alarm", lang) + "</a></li>");
                }
            }

            if (str.StartsWith("/event_table"))
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"Javascript:GetContentHTML('" + strr + "/event_table',5)\">" + CStr.Translate("Event", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"index2.html?path=" + strr + "/event_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Event", lang) + "</a></li>");
                }
            }
            else
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li><a href=\"Javascript:GetContentHTML('" + strr + "/event_table',5)\">" + CStr.Translate("Event", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li><a href=\"index2.html?path=" + strr + "/event_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Event", lang) + "</a></li>");
                }
            }

            // "/data_table" is not a prefix of "/data_record_table", because they differ at the
            // seventh character ("t" against "r"), so the Data and Record tabs are never selected
            // together.
            if (str.StartsWith("/data_table"))
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"Javascript:GetContentHTML('" + strr + "/data_table',5)\">" + CStr.Translate("Data", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"index2.html?path=" + strr + "/data_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Data", lang) + "</a></li>");
                }
            }
            else
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li><a href=\"Javascript:GetContentHTML('" + strr + "/data_table',5)\">" + CStr.Translate("Data", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li><a href=\"index2.html?path=" + strr + "/data_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Data", lang) + "</a></li>");
                }
            }

            if (str.StartsWith("/data_record_table"))
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"Javascript:GetContentHTML('" + strr + "/data_record_table',5)\">" + CStr.Translate("Record", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"index2.html?path=" + strr + "/data_record_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Record", lang) + "</a></li>");
                }
            }
            else
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li><a href=\"Javascript:GetContentHTML('" + strr + "/data_record_table',5)\">" + CStr.Translate("Record", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li><a href=\"index2.html?path=" + strr + "/data_record_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Record", lang) + "</a></li>");
                }
            }

            if (str.StartsWith("/config_table"))
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"Javascript:GetContentHTML('" + strr + "/config_table',5)\">" + CStr.Translate("Configuration", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"index2.html?path=" + strr + "/config_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Configuration", lang) + "</a></li>");
                }
            }
            else
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li><a href=\"Javascript:GetContentHTML('" + strr + "/config_table',5)\">" + CStr.Translate("Configuration", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li><a href=\"index2.html?path=" + strr + "/config_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Configuration", lang) + "</a></li>");
                }
            }

            if (str.StartsWith("/control_table"))
            {
                if (javascriptMode)
                {
                    // Control is the only tab whose script call passes 0 instead of 5 as the
                    // second argument to GetContentHTML.
                    htmlMenu.Append("<li id=\"selected\"><a href=\"Javascript:GetContentHTML('" + strr + "/control_table',0)\">" + CStr.Translate("Control", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li id=\"selected\"><a href=\"index2.html?path=" + strr + "/control_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Control", lang) + "</a></li>");
                }
            }
            else
            {
                if (javascriptMode)
                {
                    htmlMenu.Append("<li><a href=\"Javascript:GetContentHTML('" + strr + "/control_table',0)\">" + CStr.Translate("Control", lang) + "</a></li>");
                }
                else
                {
                    htmlMenu.Append("<li><a href=\"index2.html?path=" + strr + "/control_table&amp;lang=" + langQuery + "\">" + CStr.Translate("Control", lang) + "</a></li>");
                }
            }

            // Close the tab list, then put the original content inside the innercontent container
            // below it.
            htmlMenu.Append("</ul></div>");
            htmlMenu.Append("<div id=\"innercontent\">");
            htmlMenu.Append(html);
            htmlMenu.Append("</div>");

            // The ref parameter is rebound to the new builder. Code that still holds a reference
            // to the old builder sees only the content without the menu.
            html = htmlMenu;
        }

        /// <summary>
        /// Builds one table row per event that GetLastEvents returns for the given size, with no
        /// enclosing table tag, so the caller must supply the table and any header. Each row shows
        /// the path of the equipment recorded on the event, the event name translated into lang,
        /// the event time in the "u" universal sortable format, and the severity name followed by
        /// its numeric level. Cell colour follows severity: red for Major and Critical, orange for
        /// Minor, yellow for Warning, plain otherwise.
        /// </summary>
        public StringBuilder GetHtmlTableLastEvents(int size, string lang)
        {
            StringBuilder html = new StringBuilder("");

            List<EquipmentElementEvent> events = new List<EquipmentElementEvent>();

            // GetLastEvents fills the list through ref; it decides how many events are returned
            // for a given size.
            GetLastEvents(ref events, size);

            foreach (EquipmentElementEvent evt in events)
            {
                // Default cell class, kept for any severity that none of the branches below
                // matches.
                string colDef = "class=\"cell_center\"";

                if (evt.ElementEvent.TheEventSeverityType == SomeEnum.SeverityType.Major ||
                    evt.ElementEvent.TheEventSeverityType == SomeEnum.SeverityType.Critical)
                {
                    colDef = "class=\"cell_center_red\"";
                }
                else if (evt.ElementEvent.TheEventSeverityType == SomeEnum.SeverityType.Minor)
                {
                    colDef = "class=\"cell_center_orange\"";
                }
                else if (evt.ElementEvent.TheEventSeverityType == SomeEnum.SeverityType.Warning)
                {
                    colDef = "class=\"cell_center_yellow\"";
                }

                html.Append("<tr>");
                // The path comes from evt.Equipment rather than from this equipment, so each row
                // names the equipment stored on its event.
                html.Append("<th " + colDef + ">" + evt.Equipment.GetAbolutePath() + "</th>");
                html.Append("<th " + colDef + ">" + evt.ElementEvent.NameTranslation(lang) + "</th>");
                html.Append("<th " + colDef + ">" + evt.ElementEvent.Time.ToString("u") + "</th>");
                // Severity shows as its name followed by the level in parentheses; for example, a
                // level of 3 ends the cell with "(3)".
                html.Append("<th " + colDef + ">" + SomeEnum.SeverityTypeToString(evt.ElementEvent.TheEventSeverityType) +
                            "(" + evt.ElementEvent.TheEventSeverityLevel.ToString(CompasStaticVars.TheCultureInfo) + ")" + "</th>");
                html.Append("</tr>");
            }

            return html;
        }

        /// <summary>
        /// Get All Active Alarms of All Equipments As Sorted By Time
        /// </summary>
        /// <returns>All Active Alarms Sorted By Time as a string</returns>
        public StringBuilder GetHtmlTableActiveAlarms()
        {
            // Rows only, with no table element; alarms whose IsOn is false are skipped.
            StringBuilder html = new StringBuilder("");

            // The alarm table is locked while it is enumerated, so other code that also locks on
            // TableAlarm cannot change it during the loop. The lock is released before the
            // recursion into sub-equipment below, so this method holds only one equipment's lock
            // at a time.
            lock (TableAlarm)
            {
                foreach (ElementAlarm alarm in TableAlarm)
                {
                    if (alarm.IsOn)
                    {
                        string colDef = "class=\"cell_center\"";

                        // Same colour mapping as for events: Major and Critical red, Minor orange,
                        // Warning yellow, anything else plain.
                        if (alarm.SeverityType == SomeEnum.SeverityType.Major ||
                            alarm.SeverityType == SomeEnum.SeverityType.Critical)
                        {
                            colDef = "class=\"cell_center_red\"";
                        }
                        else if (alarm.SeverityType == SomeEnum.SeverityType.Minor)
                        {
                            colDef = "class=\"cell_center_orange\"";
                        }
                        else if (alarm.SeverityType == SomeEnum.SeverityType.Warning)
                        {
                            colDef = "class=\"cell_center_yellow\"";
                        }

                        html.Append("<tr>");
                        // Every row uses this equipment's absolute path, since the alarms come
                        // from its own table; the alarm name is written untranslated.
                        html.Append("<th " + colDef + ">" + GetAbolutePath() + "</th>");
                        html.Append("<th " + colDef + ">" + alarm.Name + "</th>");
                        // The alarm's start time, not the current time, is shown in "u" format.
                        html.Append("<th " + colDef + ">" + alarm.StartTime.ToString("u") + "</th>");
                        html.Append("<th " + colDef + ">" + SomeEnum.SeverityTypeToString(alarm.SeverityType) +
                                    "(" + alarm.SeverityLevel.ToString(CompasStaticVars.TheCultureInfo) + ")" + "</th>");
                        html.Append("</tr>");
                    }
                }
            }

            // Rows come out depth-first: this equipment's active alarms in table order, then each
            // sub-equipment's whole subtree in list order. Nothing in this method sorts the rows
            // by time.
            foreach (Equipment eq in ListOfSubEquipment)
            {
                html.Append(eq.GetHtmlTableActiveAlarms());
            }

            return html;
        }

        /// <summary>
        /// Add on an html the Renaming Manual of a specific path of the equipment and sub Equipment
        /// </summary>
        /// <param name="html">the StringBuilder of the current html</param>
        /// <param name="path">the path</param>
        /// <param name="lang">the language</param>
        public void AppendRenameHtml(ref StringBuilder html, string path, string lang)
        {
            StringBuilder htmlStr = new StringBuilder("");

            // Only paths beginning with this equipment's relative path are handled; any other path
            // leaves html unchanged.
            if (path.StartsWith(GetRelPath()))
            {
                // The remainder after the relative path is the route; for instance, with a
                // relative path of "/pump1", the path "/pump1/alarm_table" leaves "/alarm_table".
                string newStr = path.Substring(GetRelPath().Length);

                // An empty route, meaning the equipment itself, is treated as its description
                // table. Event and record routes have no case here and fall through to the
                // sub-equipment search.
                if (newStr == "" || newStr.StartsWith("/description_table"))
                {
                    // Rename output is written straight into the caller's html rather than into a
                    // separate builder.
                    AppendHtmlMyTableRename(TableDescription.BaseNameGroupSubgroup, ref html, true, lang);
                }
                else if (newStr.StartsWith("/alarm_table"))
                {
                    AppendHtmlMyTableRename(TableAlarm.BaseNameGroupSubgroup, ref html, true, lang);
                }
                else if (newStr.StartsWith("/data_table"))
                {
                    AppendHtmlMyTableRename(TableData.BaseNameGroupSubgroup, ref html, true, lang);
                }
                else if (newStr.StartsWith("/config_table"))
                {
                    AppendHtmlMyTableRename(TableConfig.BaseNameGroupSubgroup, ref html, true, lang);
                }
                else if (newStr.StartsWith("/control_table"))
                {
                    AppendHtmlMyTableRename(TableControl.BaseNameGroupSubgroup, ref html, true, lang);
                }
                else
                {
                    // Sub-equipment are tried from last to first, and the first one whose relative
                    // path prefixes the route takes over with that route as its path. When several
                    // prefixes match, the one latest in the list wins. If none matches, nothing is
                    // appended.
                    for (int i = ListOfSubEquipment.Count - 1; i >= 0; i--)
                    {
                        if (newStr.StartsWith(ListOfSubEquipment[i].GetRelPath()))
                        {
                            ListOfSubEquipment[i].AppendRenameHtml(ref html, newStr, lang);
                            // Returning here ends the work once a sub-equipment has handled the
                            // path.
                            return;
                        }
                    }
                }
            }

            html.Append(htmlStr);
        }


        /// <summary>
        /// Concatenate to the html StringBuilder specific the manual of the selected path
        /// </summary>
        /// <param name="html">the StringBuilder of the manual</param>
        /// <param name="path">the path</param>
        /// <param name="lang">the language</param>
        public void AppendManualHtml(ref StringBuilder html, string path, string lang)
        {
            StringBuilder htmlStr = new StringBuilder("");

            // Same prefix test as for renaming: any path outside this equipment appends nothing.
            if (path.StartsWith(GetRelPath()))
            {
                string newStr = path.Substring(GetRelPath().Length);

                // The bare equipment path shows the description manual, the same as
                // "/description_table".
                if (newStr == "")
                {
                    AppendHtmlMyDescriptionManual(ref html, true, lang);
                }
                else if (newStr.StartsWith("/description_table"))
                {
                    AppendHtmlMyDescriptionManual(ref html, true, lang);
                }
                else if (newStr.StartsWith("/alarm_table"))
                {
                    AppendHtmlMyAlarmsManual(ref html, lang);
                }
                else if (newStr.StartsWith("/event_table"))
                {
                    // Event and record routes have no manual, and the fixed text appended here is
                    // not translated.
                    html.Append("Not Available");
                }
                else if (newStr.StartsWith("/data_table"))
                {
                    AppendHtmlMyDatasManual(ref html, true, lang);
                }
                else if (newStr.StartsWith("/data_record_table"))
                {
                    html.Append("Not Available");
                }
                else if (newStr.StartsWith("/config_table"))
                {
                    AppendHtmlMyConfigsManual(ref html, true, lang);
                }
                else if (newStr.StartsWith("/control_table"))
                {
                    AppendHtmlMyControlsManual(ref html, true, true, lang);
                }
                else if (newStr.StartsWith("/logical_table"))
                {
                    // Logical and physical routes are served here, although AddMenu offers no tab
                    // for them.
                    AppendHtmlMyLogicalDojoManual(ref html, true, true, lang);
                }
                else if (newStr.StartsWith("/physical_table"))
                {
                    AppendHtmlMyPhysicalDojoManual(ref html, true, true, lang);
                }
                else
                {
                    // Same last-to-first prefix search as in AppendRenameHtml; the matching
                    // sub-equipment receives the remaining route.
                    for (int i = ListOfSubEquipment.Count - 1; i >= 0; i--)
                    {
                        if (newStr.StartsWith(ListOfSubEquipment[i].GetRelPath()))
                        {
                            ListOfSubEquipment[i].AppendManualHtml(ref html, newStr, lang);
                            return;
                        }
                    }
                }
            }

            html.Append(htmlStr);
        }

        /// <summary>
        /// Renders into html the page addressed by path. When path starts with this equipment's
        /// relative path, the remainder selects one of the tables, and each table first checks
        /// IsReadAllowed for theAuthId, showing a translated "Access Denied" instead of the table
        /// when that fails. Any other remainder goes to the last-listed sub-equipment whose
        /// relative path prefixes it, and that sub-equipment writes its own complete page, menu
        /// included, straight into html. configMode and javascriptMode are passed on to the table
        /// renderers, and tempHash is used only for the record table.
        /// </summary>
        public void AppendHtml(
            ref StringBuilder html, string path, bool configMode,
            Hashtable tempHash, bool javascriptMode, int theAuthId, string lang)
        {
            // Table content goes into htmlStr, not html, so that AddMenu can wrap it before it is
            // appended.
            StringBuilder htmlStr = new StringBuilder("");
            string newStr = "";

            if (path.StartsWith(GetRelPath()))
            {
                // remove the Equipment relative path (to get the route)
                newStr = path.Substring(GetRelPath().Length);

                if (newStr == "")
                {
                    // The route is rewritten so that AddMenu later highlights the Description tab
                    // for the bare equipment path.
                    newStr = "/description_table";
                    // A denied read still produces text, so the page keeps its menu and shows the
                    // message inside it.
                    if (!IsReadAllowed(theAuthId))
                    {
                        htmlStr.Append(CStr.Translate("Access Denied", lang));
                    }
                    else
                    {
                        AppendHtmlMyDescription(ref htmlStr, true, configMode, javascriptMode, lang);
                    }
                }
                else if (newStr.StartsWith("/description_table"))
                {
                    if (!IsReadAllowed(theAuthId))
                    {
                        htmlStr.Append(CStr.Translate("Access Denied", lang));
                    }
                    else
                    {
                        AppendHtmlMyDescription(ref htmlStr, true, configMode, javascriptMode, lang);
                    }
                }
                else if (newStr.StartsWith("/alarm_table"))
                {
                    if (!IsReadAllowed(theAuthId))
                    {
                        htmlStr.Append(CStr.Translate("Access Denied", lang));
                    }
                    else
                    {
                        AppendHtmlMyAlarms(ref htmlStr, true, configMode, false, javascriptMode, lang);
                    }
                }
                else if (newStr.StartsWith("/event_table"))
                {
                    if (!IsReadAllowed(theAuthId))
                    {
                        htmlStr.Append(CStr.Translate("Access Denied", lang));
                    }
                    else
                    {
                        AppendHtmlMyEvents(ref htmlStr, lang);
                    }
                }
                else if (newStr.StartsWith("/data_table"))
                {
                    if (!IsReadAllowed(theAuthId))
                    {
                        htmlStr.Append(CStr.Translate("Access Denied", lang));
                    }
                    else
                    {
                        AppendHtmlMyDatas(ref htmlStr, true, lang);
                    }
                }
                else if (newStr.StartsWith("/data_record_table"))
                {
                    if (!IsReadAllowed(theAuthId))
                    {
                        htmlStr.Append(CStr.Translate("Access Denied", lang));
                    }
                    else
                    {
                        // The route itself is passed as the path, e.g. "/data_record_table/12",
                        // and the record id is read from it.
                        AppendHtmlMyDataRecords(ref htmlStr, newStr, tempHash, lang);
                    }
                }
                else if (newStr.StartsWith("/config_table"))
                {
                    if (!IsReadAllowed(theAuthId))
                    {
                        htmlStr.Append(CStr.Translate("Access Denied", lang));
                    }
                    else
                    {
                        AppendHtmlMyConfigs(ref htmlStr, true, configMode, javascriptMode, lang);
                    }
                }
                else if (newStr.StartsWith("/control_table"))
                {
                    if (!IsReadAllowed(theAuthId))
                    {
                        htmlStr.Append(CStr.Translate("Access Denied", lang));
                    }
                    else
                    {
                        AppendHtmlMyControls(ref htmlStr, true, javascriptMode, lang);
                    }
                }
                else
                {
                    for (int i = ListOfSubEquipment.Count - 1; i >= 0; i--)
                    {
                        if (newStr.StartsWith(ListOfSubEquipment[i].GetRelPath()))
                        {
                            // The sub-equipment receives html directly and this method returns, so
                            // this equipment adds neither a menu nor a "Path Not Found" message.
                            ListOfSubEquipment[i].AppendHtml(ref html, newStr, configMode, tempHash, javascriptMode, theAuthId, lang);
                            return;
                        }
                    }
                }
            }

            // Content of one character or less counts as nothing found. This happens when the path
            // is not under this equipment or when no sub-equipment matched the route.
            if (htmlStr.Length > 1)
            {
                AddMenu(ref htmlStr, newStr, javascriptMode, lang);
            }
            else
            {
                // No menu is added for a path that was not found.
                htmlStr.Append(CStr.Translate("Path Not Found", lang));
            }

            // The finished page, with its menu or the not-found message, is appended after
            // whatever html already holds.
            html.Append(htmlStr);
        }

        /// <summary>
        /// Concatenate to the specific html StringBuilder the html content of a data record of a specific str. 
        /// </summary>
        /// <param name="html">the StringBuilder of the current html</param>
        /// <param name="tempHash">A Hashtable containing the values read on the url</param>
        /// <param name="str">the path</param> 
        /// <param name="lang">the language</param>
        /// <seealso cref="StringBuilder"/>
        ///  <seealso cref="Elements.ElementDataRecord" />
        public void AppendHtmlMyDataRecords(ref StringBuilder html, string str, Hashtable tempHash, string lang)
        {
            StringBuilder htmlStr = new StringBuilder("");
            // Default statistics period when the query gives none.
            string period = "second";
            // Chart and statistics are rendered only for a route that names a record id; the bare
            // "/data_record_table" shows just the lists below.
            if (str.StartsWith("/data_record_table/"))
            {
                // tempHash holds the values read from the URL, and a present "period" entry
                // replaces the default.
                if ((string)tempHash["period"] != null)
                {
                    period = tempHash["period"].ToString();
                }

                // Any exception from here on, such as a non-numeric id, is added to the debug
                // exception list and reported as "Invalid path"; the lists below are still built
                // afterwards.
                try
                {
                    // The id is the text after the route prefix; for example,
                    // "/data_record_table/12" gives 12, while text or a negative number fails to
                    // parse.
                    uint id = UInt32.Parse(str.Substring("/data_record_table/".Length));
                    // The id is looked up only in this equipment's own data table.
                    ElementData data = TableData.GetByKeyNullIfNotFound(id);

                    // Statistics are fetched before the license test, so a bad id gives "Invalid
                    // path" even when the license option is missing.
                    ZalmeMex.Elements.ElementDataRecord.Statistic stat = data.TheElementDataRecord.GetStatistics(period);

                    // Without the Asset license option only a notice is shown. With the option, a
                    // record whose queue length is 0 shows a notice that it has not been running
                    // long enough.
                    if (!CompasMonitoringGlobals.MyLicense.HasOption(SomeEnum.LicOptions.Asset))
                    {
                        htmlStr.Append("<table class=\"centered-table\">");
                        htmlStr.Append("<tr>");
                        htmlStr.Append("<th class=\"cell_left\">" + CStr.Translate("License Required", lang) + "</th>");
                        htmlStr.Append("</tr>");
                        htmlStr.Append("</table><br/>");
                    }
                    else if (stat.QueueLength == 0)
                    {
                        htmlStr.Append("<table class=\"centered-table\">");
                        htmlStr.Append("<tr>");
                        htmlStr.Append("<th class=\"cell_left\">" + CStr.Translate("Not Available, Not Running For Enough Time", lang) + "</th>");
                        htmlStr.Append("</tr>");
                        htmlStr.Append("</table><br/>");
                    }
                    else
                    {
                        // The chart is requested for the full record path (parent path, relative
                        // path and route) and the chosen period, with the fixed arguments that
                        // follow.
                        htmlStr.Append(WebSrv.Content.HtmlGenerator.GetHtmlChart(ParentPath + GetRelPath() + str,
                                                                                  period,
                                                                                  500,
                                                                                  300,
                                                                                  "#4c5e6f",
                                                                                  lang));

                        htmlStr.Append("<table class=\"centered-table\">");

                        htmlStr.Append("<tr>");
                        // Each statistic is formatted with two decimals using the shared number
                        // format; for example, 3.14159 becomes 3.14, written with that format's
                        // decimal separator.
                        htmlStr.Append("<th class=\"cell_left\">" + CStr.Translate("Minimum", lang) + ": " + stat.Minimum.ToString("F2", CompasStaticVars.TheNumberFormat) + "</th>");
                        htmlStr.Append("<th class=\"cell_left\">" + CStr.Translate("Maximum", lang) + ": " + stat.Maximum.ToString("F2", CompasStaticVars.TheNumberFormat) + "</th>");
                        htmlStr.Append("<th class=\"cell_left\">" + CStr.Translate("Average", lang) + ": " + stat.Average.ToString("F2", CompasStaticVars.TheNumberFormat) + "</th>");
                        htmlStr.Append("<th class=\"cell_left\">" + CStr.Translate("Standard Deviation", lang) + ": " + stat.EcartType.ToString("F2", CompasStaticVars.TheNumberFormat) + "</th>");
                        htmlStr.Append("</tr>");

                        htmlStr.Append("</table><br/>");
                    }
                }
                catch (Exception ex)
                {
                    CompasMonitoringGlobals.Debug.AddToListExceptions(ex);

                    htmlStr.Append("Invalid path");
                }
            }

            // The list of available records follows whatever chart, notice or error was written
            // above.
            htmlStr.Append("<br/>" + CStr.Translate("List Of The Available Recorded Data", lang) + ":<br/>");
            htmlStr.Append("<table class=\"centered-table\">");
            htmlStr.Append("<tr>");
            htmlStr.Append("<th class=\"line_name\">" + CStr.Translate("ID", lang) + "</th>");
            htmlStr.Append("<th class=\"line_name\">" + CStr.Translate("Group", lang) + "</th>");
            htmlStr.Append("<th class=\"line_name\">" + CStr.Translate("Data Name", lang) + "</th>");
            htmlStr.Append("<th class=\"line_name\">" + CStr.Translate("Record Period", lang) + "</th>");
            htmlStr.Append("</tr>");

            // Set once at least one enabled data item has a record. It decides whether anything
            // built in htmlStr, including the chart above, is shown at all.
            bool htask = false;
            for (int i = 0; i < TableData.Count; i++)
            {
                // Disabled data and data without a record are left out of the list.
                if (!TableData[i].Disabled && TableData[i].TheElementDataRecord != null)
                {
                    htask = true;
                    // We search for data id and name
                    htmlStr.Append("<tr>");

                    // Id
                    htmlStr.Append("<th class=\"cell_left\">");
                    htmlStr.Append(TableData[i].Id);
                    htmlStr.Append("</th>");

                    htmlStr.Append("<th class=\"cell_left\">");
                    htmlStr.Append(CStr.Translate(TableData[i].Group, lang));
                    htmlStr.Append("</th>");

                    // Name
                    htmlStr.Append("<th class=\"cell_left\">");
                    htmlStr.Append(CStr.Translate(TableData[i].Name, lang));
                    htmlStr.Append("</th>");

                    // Each row links the record at four periods (second, minute, hour, day)
                    // through GetContentHTML, with the period added after the id.
                    htmlStr.Append("<th class=\"cell_left\">" + "<a href=\"Javascript:GetContentHTML('" + ParentPath + GetRelPath() + "/data_record_table/" + TableData[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "&amp;period=second',0)\">" + CStr.Translate("second", lang) + "</a>");
                    htmlStr.Append(" - " + "<a href=\"Javascript:GetContentHTML('" + ParentPath + GetRelPath() + "/data_record_table/" + TableData[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "&amp;period=minute',0)\">" + CStr.Translate("minute", lang) + "</a>");
                    htmlStr.Append(" - " + "<a href=\"Javascript:GetContentHTML('" + ParentPath + GetRelPath() + "/data_record_table/" + TableData[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "&amp;period=hour',0)\">" + CStr.Translate("hour", lang) + "</a>");
                    htmlStr.Append(" - " + "<a href=\"Javascript:GetContentHTML('" + ParentPath + GetRelPath() + "/data_record_table/" + TableData[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "&amp;period=day',0)\">" + CStr.Translate("day", lang) + "</a></th>");
                    htmlStr.Append("</tr>");
                }
            }

            htmlStr.Append("</table>");


            htmlStr.Append("<br/>");


            // CSV download links: averages are offered for all four periods, while minimum and
            // maximum records are offered only for minute, hour and day, selected with type=min or
            // type=max.
            htmlStr.Append("<table class=\"centered-table\">");
            htmlStr.Append("<tr>");
            htmlStr.Append("<th class=\"line_name\">" + CStr.Translate("Download All Data Records In CSV Format", lang) + "</th>");
            htmlStr.Append("<th class=\"line_name\">" + CStr.Translate("Record Period", lang) + "</th>");
            htmlStr.Append("</tr>");

            htmlStr.Append("<tr>");
            htmlStr.Append("<th class=\"cell_left\">" + CStr.Translate("Records Of Average", lang) + "</th>");
            htmlStr.Append("<th class=\"cell_left\">");
            // These links carry the equipment path, not a data id, so each download covers this
            // equipment's records as a whole.
            htmlStr.Append("<a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=second\">" + CStr.Translate("second", lang) + "</a>");
            htmlStr.Append("- <a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=minute\">" + CStr.Translate("minute", lang) + "</a>");
            htmlStr.Append("- <a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=hour\">" + CStr.Translate("hour", lang) + "</a>");
            htmlStr.Append("- <a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=day\">" + CStr.Translate("day", lang) + "</a>");
            htmlStr.Append("</th></tr>");

          
            htmlStr.Append("<tr>");
            htmlStr.Append("<th class=\"cell_left\">" + CStr.Translate("Records Of Minimum", lang) + "</th>");

            htmlStr.Append("<th class=\"cell_left\">");
            htmlStr.Append("<a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=minute&amp;type=min\">" + CStr.Translate("minute", lang) + "</a>");
            htmlStr.Append("- <a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=hour&amp;type=min\">" + CStr.Translate("hour", lang) + "</a>");
            htmlStr.Append("- <a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=day&amp;type=min\">" + CStr.Translate("day", lang) + "</a>");
            htmlStr.Append("</th></tr>");

            htmlStr.Append("<tr>");
            htmlStr.Append("<th class=\"cell_left\">" + CStr.Translate("Records Of Maximum", lang) + "</th>");
            htmlStr.Append("<th class=\"cell_left\">");
            htmlStr.Append("<a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=minute&amp;type=max\">" + CStr.Translate("minute", lang) + "</a>");
            htmlStr.Append("- <a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=hour&amp;type=max\">" + CStr.Translate("hour", lang) + "</a>");
            htmlStr.Append("- <a href=\"data_record.csv?path=" + ParentPath + GetRelPath() + "&amp;period=day&amp;type=max\">" + CStr.Translate("day", lang) + "</a>");
            htmlStr.Append("</th>");
            htmlStr.Append("</tr>");
            htmlStr.Append("</table>");

            htmlStr.Append("<br/>");

            // With no recorded data, the whole section built above, including any chart or error,
            // is replaced by a single message.
            if (htask)
            {
                html.Append(htmlStr);
            }
            else
            {
                html.Append(CStr.Translate("No Record To Display", lang));
            }

            // A line break is appended in every case.
            html.Append("\r\n");

            // Equipment whose tag name is "dc_system" also list their battery test records,
            // whether or not any data record was listed above.
            if (StdInfo.TagName == "dc_system")
            {
                html.Append("<br/>" + CStr.Translate("List of the Available Recorded Battery Test", lang) + ":<br/>");
                html.Append(ElementBatteryDischargingRecord.GetHTMLRecords(Id, lang));
            }
        }
    }
}
