/*
 * Builds the HTML of the monitoring web interface as strings, from the full index page down to
 * single equipment views and alarm and event tables. AppendHtmlIndex writes the head and the
 * navigation bar, then switches on the page name to a section builder such as AppendSite,
 * AppendSummary, AppendInventory or AppendAlarmEvent, and finally adds the modal, the footer and
 * the page scripts. On the site page, FindEquipmentAndAppendHTML resolves an equipment by path,
 * AddMenuSite draws its breadcrumb, filters and tabs, and AppendEquipmentView picks the view by
 * reference comparison against the shared view objects. Alarm and event helpers walk the equipment
 * tree recursively and lock each alarm table while reading it. Most builders append to the
 * caller's StringBuilder, so the order of calls is the order of the markup.
 */
namespace ZalmeMex.WebSrv.Content.HtmlV2 {
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using ZalmeMex.Collections;
    using ZalmeMex.Devices;
    using ZalmeMex.Elements;
    using ZalmeMex.Features.Ethernet.DevModbus;
    using ZalmeMex.Devices.Ethernet.Outback;
    using ZalmeMex.EthernetDevices.SunSpec.DataTypes;
    using ZalmeMex.EthernetDevices.SunSpec;
    using ZalmeMex.Equipments;
    using ZalmeMex.Helpers;
    using ZalmeMex.Monitoring;
    using ZalmeMex.OperatingSystem;
    using ZalmeMex.Registration;
    using ZalmeMex.Strings;
    using ZalmeMex.WebSrv;
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Mail;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Linq;
    using ZalmeMex.Features.Strings;
    using ZalmeMex.Features.Files;

    /// <summary>
    /// Has no fields of its own. Every method works only on its arguments and on the shared objects
    /// those reach, such as equipment tables and the global settings.
    /// </summary>
    internal static class HtmlV2 {
        /// <summary>
        /// Resolves the equipment for the site page and writes its menu and view. An empty or null
        /// EquPath falls back to the site's own relative path, so a request without a path shows
        /// the root equipment. The lookup needs an exact path match. AddMenuSite leaves its outer
        /// 'row' div open, and the "&lt;br/&gt;&lt;/div&gt;" appended after it closes that row
        /// before the innercontent div opens. When nothing matches, only the translated not-found
        /// text and three line breaks are written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FindEquipmentAndAppendHTML(Site site, ref StringBuilder html, InfoForResponseGeneration info) {
            string equPath = info.EquPath;
            if (string.IsNullOrEmpty(equPath)) {
                equPath = site.GetRelPath();
            }
            Equipment equ = site.GetEquipmentByExactPath(equPath);
            if (equ != null) {
                AddMenuSite(equ, ref html, info);
                html.Append("<br/></div>");
                html.Append("<div id=\"innercontent\">");
                AppendEquipmentView(equ, ref html, info);
                html.Append("</div>");
            }
            else {
                html.Append(CStr.Gen.PathNotFound.Translate(info.Lang));
                html.Append("<br/><br/><br/>");
            }
        }

        /// <summary>
        /// Does the same path resolution as FindEquipmentAndAppendHTML, with the same fallback to
        /// the site's relative path. It appends only the view body, with no menu, no wrapper divs
        /// and no trailing breaks after the not-found text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FindEquipmentAndAppendView(Site site, ref StringBuilder html, InfoForResponseGeneration info) {
            string equPath = info.EquPath;
            if (string.IsNullOrEmpty(equPath)) {
                equPath = site.GetRelPath();
            }
            Equipment equ = site.GetEquipmentByExactPath(equPath);
            if (equ != null) {
                AppendEquipmentView(equ, ref html, info);
            }
            else {
                html.Append(CStr.Gen.PathNotFound.Translate(info.Lang));
            }
        }

        /// <summary>
        /// Turns the group-keyed collections into one HTML table per group, wraps each table in a
        /// block with buttons, and lays the blocks out in two columns. An empty collection writes
        /// only the translated no-information text. Tables are built into a list first, because
        /// AppendListOfStringBuilderIn2Columns needs all blocks at once to split them between the
        /// columns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendHtmlGroupedTableForSite(SortedK3CollOfElementNameGroupSubGroup groupedCollections , ref StringBuilder html, InfoForResponseGeneration info , string divuid, bool editable) {
            if (groupedCollections.Count == 0) {
                html.Append(CStr.Gen.NoInformationAvailable.Translate(info.Lang));
                return;
            }
            List<StringBuilder> coll = new List<StringBuilder>();
            // Only the first table gets a title, because the flag is cleared after the first pass.
            // In the all-tables view no table gets one, since the flag starts false there.
            bool ApppendTitle = !ReferenceEquals(info.EquView, InternalStr.IntStrViews.AllTable);
            foreach (IStrPtr gr in groupedCollections.Keys) {
                StringBuilder tableHtml = HtmlV2Site.GetGenericElementTable(groupedCollections[gr], info, gr, ApppendTitle);
                ApppendTitle = false;
                // The block id is the caller's prefix followed by the group text with spaces
                // removed. For example, prefix "bat_de_" and group "Cell Info" give
                // "bat_de_CellInfo", which keeps the id free of spaces.
                HtmlV2Generic.IncludeInHtmlBlockWithButtons(ref tableHtml, gr , divuid+gr.Str.Replace(" ", ""), info, editable);
                coll.Add(tableHtml);
            }
            HtmlV2Generic.AppendListOfStringBuilderIn2Columns(coll, ref html, false);
        }

        /// <summary>
        /// Writes one view of an equipment, chosen by info.EquView. Read access is checked first,
        /// so a user without read rights gets only the translated access-denied text and no data.
        /// Each matching branch appends its output and returns at once, so the order of the checks
        /// does not change the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendEquipmentView(Equipment equ, ref StringBuilder html, InfoForResponseGeneration info) {
            if (!equ.IsReadAllowed(info.AuthID)) {
                html.Append(CStr.Gen.AccessDenied.Translate(info.Lang));
                return;
            }
            // Views are matched with ReferenceEquals against the shared objects in
            // InternalStr.IntStrViews. A view object that holds the same text but is a different
            // instance matches nothing and ends in the unknown-view message.
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.Dashboard)) {
                HtmlV2Site.AppendHtmlMyDashboard(equ, ref html, info);
                return;
            }
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.DescriptionTable)) {
                // The description, alarm, data, config and control branches share one pattern. The
                // table is filtered by group and subgroup, grouped with GroupByGroupEmptySubGroup,
                // and passed on with an id prefix that differs per table, such as "_de_" or
                // "_al_". MustSaveAndLoadConfig decides whether the blocks are editable.
                SortedK3CollOfElementNameGroupSubGroup groupedCollections = equ.TableDescription.FilterBy(info.Group,info.Subgroup).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections,ref html, info,equ.StdInfo.Shortname+"_de_",equ.StdInfo.MustSaveAndLoadConfig);
                return;
            }
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.AlarmTable)) {
                SortedK3CollOfElementNameGroupSubGroup groupedCollections = equ.TableAlarm.FilterBy(info.Group, info.Subgroup).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections,ref html, info, equ.StdInfo.Shortname + "_al_", equ.StdInfo.MustSaveAndLoadConfig);
                return;
            }
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.EventTable)) {
                // Events follow a different path from the other tables. At most
                // TableEventMaxLength recent events are taken, filtered, then sorted by time
                // period into a single table with a title. That table is wrapped in a plain block
                // with no title, no id and no buttons.
                CollOfElementNameGroupSubGroup groupedCollections = equ.GetLastEvents(equ.TableEventMaxLength).FilterBy(info.Group, info.Subgroup);
                SortedK2CollOfElementNameGroupSubGroup sortedGroupedCollections = groupedCollections.SortEventByTimePeriod();
                StringBuilder info2 = 
                    HtmlV2Site.GetGenericElementTable(sortedGroupedCollections, info, CStr.Gen.Empty, true);
                HtmlV2Generic.IncludeInHtmlBlock(ref info2, "" , "");
                html.Append(info2.ToString());
                return;
            }
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.DataTable)) {
                SortedK3CollOfElementNameGroupSubGroup groupedCollections = equ.TableData.FilterBy(info.Group, info.Subgroup).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections,ref html, info, equ.StdInfo.Shortname + "_da_", equ.StdInfo.MustSaveAndLoadConfig);
                return;
            }
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.DataRecordTable)) {
                HtmlV2Site.AppendHtmlMyDataRecords(equ, ref html, info);
                return;
            }
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.ConfigTable)) {
                SortedK3CollOfElementNameGroupSubGroup groupedCollections = equ.TableConfig.FilterBy(info.Group, info.Subgroup).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections, ref html, info, equ.StdInfo.Shortname + "_co_", equ.StdInfo.MustSaveAndLoadConfig);
                return;
            }
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.ControlTable)) {
                SortedK3CollOfElementNameGroupSubGroup groupedCollections = equ.TableControl.FilterBy(info.Group, info.Subgroup).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections,ref html, info, equ.StdInfo.Shortname + "_con_", equ.StdInfo.MustSaveAndLoadConfig);
                return;
            }
            // The all-tables branch gathers elements from every table of this equipment through
            // FilterEquipmentElementBy with TablesToLookAt.All, then groups them as the
            // single-table views do.
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.AllTable)) {
                SortedK3CollOfElementNameGroupSubGroup groupedCollections = CollOfElementNameGroupSubGroup.FilterEquipmentElementBy(equ, info.Group, info.Subgroup, TablesToLookAt.All).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections,ref html, info, equ.StdInfo.Shortname + "_all_", equ.StdInfo.MustSaveAndLoadConfig);
                return;
            }

            // The summary views below take only the language, not the whole request info. Group
            // and subgroup filters therefore do not apply to them.
            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.DescriptionSummary)) {
                HtmlV2Site.AppendDescriptionSummaryForEqu(equ, ref html, info.Lang);
                return;
            }

            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.DataSummary)) {
                HtmlV2Site.AppendDataSummaryForEqu(equ, ref html, info.Lang);
                return;
            }

            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.ActiveAlarms)) {
                HtmlV2Site.AppendtTableOfActiveAlarmsForEqu(equ, ref html, info.Lang);
                return;
            }

            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.LastEvents)) {
                HtmlV2Site.AppendtTableOfLastEventsForEqu(equ, ref html, info.Lang);
                return;
            }

            if (ReferenceEquals(info.EquView, InternalStr.IntStrViews.EquSummary)) {
                HtmlV2Site.AppendDashboardSummaryForEqu(equ, ref html, info);
                return;
            }

            // A view text that matched no branch is HTML-encoded before it is echoed back. For
            // example, "<b>" appears as "&lt;b&gt;".
            html.Append("View does not exist: "+WebUtility.HtmlEncode(info.View));
        }

        /// <summary>
        /// Returns the Bootstrap active class attribute when str starts with matchRule. The tab
        /// builders pass the tab name as str and the current subpage as matchRule. With subpage
        /// "general" the "general" tab matches, and a subpage that no tab name starts with leaves
        /// every tab inactive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string TabIsActive(string str, string matchRule) {
            if (str.StartsWith(matchRule)) {
                return " class=\"active\"";
            }
            return "";
        }

        /// <summary>
        /// Marks a tab active only when the current view is the same object as the tab's view.
        /// Equal text held in another object does not count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string TabIsActive(InternalStr str, InternalStr str2) {
            if (ReferenceEquals(str, str2))
                return " class=\"active\"";
            else return "";
        }

        /// <summary>
        /// Same reference test as the two-argument overload, but with two candidate views.
        /// AddMenuSite uses it to mark a table tab active both for its own view and for the
        /// all-tables view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string TabIsActive(InternalStr str, InternalStr str2, InternalStr str3) {
            if (ReferenceEquals(str, str2) || ReferenceEquals(str, str3))
                return " class=\"active\"";
            else return "";
        }

        /// <summary>
        /// Writes a breadcrumb of button groups from the root equipment down to equ. The recursion
        /// on ParentEquipment runs before anything is appended, so ancestors come first, left to
        /// right. Each button takes the colour of the equipment's alarm severity and calls
        /// ChangeEquPath with its FullPath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendStructure(Equipment equ, ref StringBuilder html) {
            if (equ.ParentEquipment != null) {
                AppendStructure(equ.ParentEquipment, ref html);
            }
            string str = equ.FullPath;
            string col = HtmlV2Generic.GetBtnStyleForSeverityType(equ.MyAlarmSeverityType);

            html.Append("\r\n            <div class='btn-group btn-group-sm'>\r\n              <a class='btn " + col + "' href='Javascript:ChangeEquPath(\"" + str + "\")'>" + equ.StdInfo.DisplayName + "(" + equ.Id.ToString(CompasStaticVars.TheCultureInfo) + ")</a>\r\n              ");
            // A dropdown of direct children is added only when the equipment has sub-equipment.
            // Child links are built from ParentPath plus the relative path, not from FullPath.
            if (equ.ListOfSubEquipment.Count > 0) {
                html.Append("<button type='button' class='btn " + col + " dropdown-toggle' data-toggle='dropdown'>\r\n                <span class='caret'></span>\r\n              </button>");
                html.Append("<ul class='dropdown-menu' role='menu'>");
                foreach (Equipment p in equ.ListOfSubEquipment) {
                    string str2 = p.ParentPath + p.GetRelPath();
                    html.Append("<li><a href='Javascript:ChangeEquPath(\"" + str2 + "\")'>" + p.StdInfo.DisplayName + " (" + p.Id + ")</a></li>");
                }
                html.Append("</ul>");
            }
            html.Append("</div>");
        }

        /// <summary>
        /// Builds the group and subgroup filter dropdowns for the reporting all-elements page. The
        /// recursive flag picks whether groups come from this equipment only or from its whole
        /// subtree. It differs from AppendComboFilterByGroup in three ways: its lists carry the ids
        /// select_group and select_subgroup, subgroup links take the group text from the resolved
        /// group object, and it adds a Refresh button with its script.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendComboFiltersForAllElements(ref StringBuilder html, Equipment equ, InfoForResponseGeneration info, bool recursive) {
            Dictionary<IStrPtr, List<IStrPtr>> Dico = recursive ? equ.UiGroupsAndSubGroupsForComboboxStringsRecursivePtr(true) : equ.UiGroupsAndSubGroupsForComboboxStringsPtr(true);
            string btnTypeGroup = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Warning);

            string btnTypeSubGroup = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Warning);

            string GroupFILTER = "No Group Filter";
            string SubGroupFILTER = "No SubGroup Filter";
            IStrPtr filteredGroup = null;
            IStrPtr filteredSubGroup = null;
            // A subgroup is looked up only when a group is given. An empty group text means no
            // filter at all, whatever the subgroup holds. FindOrNull returns null for text it does
            // not know, and such a group is then treated as unfiltered.
            if (info.Group != "") {
                filteredGroup = StrPtr.FindOrNull(info.Group);
                if (info.Subgroup != "") {
                    filteredSubGroup = StrPtr.FindOrNull(info.Subgroup);
                }
            }
            // Buttons use the Warning style while no filter is active and switch to the Minor
            // style once a known group, or a group and subgroup, is filtered. The label then shows
            // the translated filter name instead of "No Group Filter".
            if (filteredGroup != null) {
                GroupFILTER = "Filter: " + filteredGroup.Translate(info.Lang);
                btnTypeGroup = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Minor);
                if (filteredSubGroup != null) {
                    btnTypeSubGroup =
                       HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Minor);
                    SubGroupFILTER = filteredSubGroup.Translate(info.Lang);
                }
            }
            //Group
            html.Append("<div class='btn-group btn-group-sm' id='dropGroup'>" +
                        "<a class='btn " + btnTypeGroup + "' href='Javascript:FilterWithGroupSubgroup(null,null)'>" + GroupFILTER + "</a>");
            html.Append("<button type='button'  class='btn " + btnTypeGroup + " dropdown-toggle' data-toggle='dropdown'>\r\n" +
            "                <span class='caret'></span>\r\n" +
            "              </button>");
            html.Append("<ul id='select_group' class='dropdown-menu' role='menu'>");
            html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(null,null)'>View All - No Filter</a></li>");
            // Every group key becomes a menu entry calling FilterWithGroupSubgroup with the group
            // text, JavaScript-escaped by JsString, and a null subgroup. The empty group is
            // skipped, so elements without a group get no entry of their own.
            foreach (IStrPtr group in Dico.Keys) {
                if (group != CStr.Gen.Empty)
                    html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(group.Str) + "\",null)'> -> " + group.Translate(info.Lang) + "</a></li>");
            }
            html.Append("</ul>");
            html.Append("</div>");
            //SubGroup
            if (filteredGroup != null && Dico.ContainsKey(filteredGroup) && Dico[filteredGroup].Count > 1) //Si group selected and sub-group > 1
            {
                html.Append("\r\n" +
                            "            <div class='btn-group btn-group-sm' id='dropSubGroup'>\r\n" +
                            "              <a class='btn " + btnTypeSubGroup + "' href='Javascript:FilterWithGroupSubgroup(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(filteredGroup.Str) + "\",null)'>" + SubGroupFILTER + "</a>");
                html.Append("<button type='button' class='btn " + btnTypeSubGroup + " dropdown-toggle' data-toggle='dropdown'>\r\n" +
                "                <span class='caret'></span>\r\n" +
                "              </button>");
                html.Append("<ul id='select_subgroup'  class='dropdown-menu' role='menu'>");
                html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(filteredGroup.Str) + "\",null)'>No Subgroup Filter</a></li>");
                foreach (IStrPtr subgroup in Dico[filteredGroup]) {
                    if (subgroup != CStr.Gen.Empty)
                        html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(filteredGroup.Str) + "\",\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(subgroup.Str) + "\")'> -> " + subgroup.Translate(info.Lang) + "</a></li>");
                }
                html.Append("</ul>");

                html.Append("</div>");
            }
            // The Refresh button calls RefreshAllElements. That inline function builds a reporting
            // link with the URL-encoded language and reads the current values of the select_group
            // and select_subgroup elements.
            html.Append("<a class='btn btn-danger' href='Javascript:RefreshAllElements()'>Refresh</a>");
            html.Append("<script>");
            html.Append("function RefreshAllElements(){" +
                        "var lnk = 'index.html?page=summary&amp;subpage=all_elements&lang = " + WebUtility.UrlEncode(info.Lang) + "';" +
                        "var gr=$('#select_group').val();var sgr=$('#select_subgroup').val();" +
                        "alert(gr + sgr);}");
            html.Append("</script>");
        }

        /// <summary>
        /// Builds the same group and subgroup dropdowns as AppendComboFiltersForAllElements, for
        /// the equipment menu. Its lists carry no ids and it adds no Refresh button or script.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendComboFilterByGroup(ref StringBuilder html, Equipment equ, InfoForResponseGeneration info, bool recursive) {
            Dictionary<IStrPtr, List<IStrPtr>> Dico = recursive ? equ.UiGroupsAndSubGroupsForComboboxStringsRecursivePtr(true) : equ.UiGroupsAndSubGroupsForComboboxStringsPtr(true);
            string btnTypeGroup = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Warning);
            string btnTypeSubGroup = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Warning);
            string GroupFILTER = "No Group Filter";
            string SubGroupFILTER = "No SubGroup Filter";
            IStrPtr filteredGroup = null;
            IStrPtr filteredSubGroup = null;
            if (info.Group != "") {
                filteredGroup = StrPtr.FindOrNull(info.Group);
                if (info.Subgroup != "") {
                    filteredSubGroup = StrPtr.FindOrNull(info.Subgroup);
                }
            }
            if (filteredGroup != null) {
                GroupFILTER = "Filter: " + filteredGroup.Translate(info.Lang);
                btnTypeGroup = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Minor);
                if (filteredSubGroup != null) {
                    btnTypeSubGroup =
                        HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Minor);
                    SubGroupFILTER = filteredSubGroup.Translate(info.Lang);
                }
            }
            //Group
            html.Append("<div class='btn-group btn-group-sm' id='dropGroup'>" +
                        "<a class='btn " + btnTypeGroup + "' href='Javascript:FilterWithGroupSubgroup(null,null)'>" + GroupFILTER + "</a>");
            html.Append("<button type='button'  class='btn " + btnTypeGroup + " dropdown-toggle' data-toggle='dropdown'>\r\n" +
            "                <span class='caret'></span>\r\n" +
            "              </button>");
            html.Append("<ul class='dropdown-menu' role='menu'>");
            html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(null,null)'>View All - No Filter</a></li>");
            foreach (IStrPtr group in Dico.Keys) {
                if (group != CStr.Gen.Empty)
                    html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(group.Str) + "\",null)'> -> " + group.Translate(info.Lang) + "</a></li>");

            }
            html.Append("</ul>");
            html.Append("</div>");
            //SubGroup
            if (filteredGroup != null && Dico.ContainsKey(filteredGroup) && Dico[filteredGroup].Count > 1) //Si group selected and sub-group > 1
            {
                // Subgroup links here escape the raw info.Group text instead of the resolved
                // group's Str, so the group value sent back is exactly what the request held.
                html.Append("\r\n" +
                            "            <div class='btn-group btn-group-sm' id='dropSubGroup'>\r\n" +
                            "              <a class='btn " + btnTypeSubGroup + "' href='Javascript:FilterWithGroupSubgroup(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(info.Group) + "\",null)'>" + SubGroupFILTER + "</a>");
                html.Append("<button type='button' class='btn " + btnTypeSubGroup + " dropdown-toggle' data-toggle='dropdown'>\r\n" +
                "                <span class='caret'></span>\r\n" +
                "              </button>");
                html.Append("<ul class='dropdown-menu' role='menu'>");

                html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(info.Group) + "\",null)'>No Subgroup Filter</a></li>");
                foreach (IStrPtr subgroup in Dico[filteredGroup]) {
                    if (subgroup != CStr.Gen.Empty)
                        html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(info.Group) + "\",\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(subgroup.Str) + "\")'> -> " + subgroup.Translate(info.Lang) + "</a></li>");
                }
                html.Append("</ul>");
                html.Append("</div>");
            }
        }

        /// <summary>
        /// Wraps the rows from GetHtmlListEquipmentInAlarm in a condensed table and returns a new
        /// builder, leaving any caller buffer untouched. A tree with no active alarm yields a table
        /// with an empty body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder AppendtTableOfAllEquipmentInAlarm(Equipment equ, string lang) {
            StringBuilder html = new StringBuilder("");
            html.Append("<table class=\"table table-condensed table-responsive\"><tbody>");
            html.Append(GetHtmlListEquipmentInAlarm(equ, lang));
            html.Append("</tbody></table>");
            return html;
        }

        /// <summary>
        /// Returns a new table with Date-Time, From and Name headers. It asks
        /// GetHtmlTableLastEvents for at most 20 events of this equipment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder AppendTableOfLastEvents(Equipment equ, string lang) {
            StringBuilder html = new StringBuilder("");
            html.Append("<table class=\"table table-condensed table-responsive\">");
            html.Append("<thead><tr>");
            html.Append("<th class='td_datetime'>Date-Time</th>");
            html.Append("<th>From</th>");
            html.Append("<th>Name</th>");
            html.Append("</tr></thead><tbody>");
            html.Append(GetHtmlTableLastEvents(equ, 20, lang));
            html.Append("</tbody></table>");
            return html;
        }

        /// <summary>
        /// Fills a list through equ.GetLastEvents with a size limit and writes one row per event.
        /// Each row holds the event time in the "u" pattern (for example 2024-01-31 08:15:00Z), a
        /// button for the source equipment, and a button for the event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static StringBuilder GetHtmlTableLastEvents(Equipment equ, int size, string lang) {
            StringBuilder html = new StringBuilder("");
            List<EquipmentElementEvent> theList = new List<EquipmentElementEvent>();
            equ.GetLastEvents(ref theList, size);
            foreach (EquipmentElementEvent EE in theList) {
                html.Append("<tr>");
                html.Append("<td>" + EE.ElementEvent.Time.ToString("u") + "</td>");
                html.Append("<td>" + HtmlV2Generic.GetBtnForEquipment(EE.Equipment, lang) + "</td>");
                html.Append("<td>" + HtmlV2Generic.GetBtnForEvent(EE, lang) + "</td>");
                html.Append("</tr>");
            }
            return html;
        }

        /// <summary>
        /// Returns one row per active alarm of equ, then appends the rows of every sub-equipment by
        /// recursion, so the output is the whole subtree in depth-first order. Each row holds the
        /// equipment button, the alarm button, the start time and an acknowledge checkbox.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static StringBuilder GetHtmlTableActiveAlarms(Equipment equ, string lang) {
            StringBuilder html = new StringBuilder("");
            // The alarm table is locked while it is enumerated, so the set of alarms cannot change
            // under the loop. The lock covers only this equipment's table and is released before
            // the recursion below, so no two tables are ever locked at once.
            lock (equ.TableAlarm) {
                foreach (ElementAlarm alarm in equ.TableAlarm) {
                    if (alarm.IsOn) {
                        html.Append("<tr><td>" + HtmlV2Generic.GetBtnForEquipment(equ, lang) + "</td>");
                        html.Append("<td>" + HtmlV2Generic.GetBtnForAlarm(alarm, lang) + "</td>");
                        html.Append("<td>" + alarm.StartTime.ToString("u") + "</td>");
                        html.Append("<td>");
                        string uri = alarm.Equip.FullPath;
                        // An AcknowledgementTime equal to ElementAlarm.DateTime0 marks an alarm
                        // that is not yet acknowledged. It gets an unchecked box. An acknowledged
                        // alarm gets a checked box followed by its acknowledgement time.
                        if (alarm.AcknowledgementTime == ElementAlarm.DateTime0) {
                            // The acknowledge call targets the alarm's own path plus
                            // "/alarm_table/alarm/{id}/ack". For example, FullPath "/site/bat1"
                            // and Id 7 give "/site/bat1/alarm_table/alarm/7/ack". The Id is
                            // formatted with TheCultureInfo.
                            string script = "AckAlarmAndReload('" + uri + "/alarm_table/alarm/" + alarm.Id.ToString(CompasStaticVars.TheCultureInfo) + "/ack',this,'alarm_event')";
                            html.Append("<div class='input-group input-group-sm'><span class='glyphicon glyphicon-bell'> <input type='checkbox' onclick=\"" + script + "\"></span></div>");
                        }
                        else {
                            string script = "AckAlarmAndReload('" + uri + "/alarm_table/alarm/" + alarm.Id.ToString(CompasStaticVars.TheCultureInfo) + "/ack',this,'alarm_event')";                            html.Append("<div class='input-group input-group-sm'><span class='glyphicon glyphicon-bell'> <input type='checkbox' onclick=\"" + script + "\" checked></span></div>");
                            html.Append(alarm.AcknowledgementTime.ToString("u"));
                        }
                        html.Append("</td></tr>");
                    }
                }
            }
            foreach (Equipment item in equ.ListOfSubEquipment) {
                html.Append(GetHtmlTableActiveAlarms(item, lang));
            }
            return html;
        }

        /// <summary>
        /// Returns one row per equipment in the subtree that has at least one active alarm, in
        /// depth-first order. The scan stops at the first alarm that is on, so a piece of equipment
        /// is listed once however many of its alarms are active. The lock is released before the
        /// children are visited.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static StringBuilder GetHtmlListEquipmentInAlarm(Equipment equ, string lang) {
            StringBuilder html = new StringBuilder("");
            bool foundAlarm = false;
            lock (equ.TableAlarm) {
                foreach (ElementAlarm alarm in equ.TableAlarm) {
                    if (alarm.IsOn) {
                        foundAlarm = true;
                        break;
                    }
                }
            }
            if (foundAlarm) {
                html.Append("<tr>");
                html.Append("<td>" + HtmlV2Generic.GetBtnForEquipment(equ, lang) + "</td>");
                html.Append("</tr>");
            }
            foreach (Equipment item in equ.ListOfSubEquipment) {
                html.Append(GetHtmlListEquipmentInAlarm(item, lang));
            }
            return html;
        }



        /// <summary>
        /// Writes the top menu of an equipment: the breadcrumb, the group filter and one tab per
        /// view. Each tab calls ChangeEquPath with this equipment's path and a view name such as
        /// 'alarm_table'. The outer 'row' div is left open here and is closed by
        /// FindEquipmentAndAppendHTML.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddMenuSite(Equipment equ, ref StringBuilder html, InfoForResponseGeneration info) {
            string uri = equ.ParentPath + equ.GetRelPath();
            InternalStr pageView = info.EquView;
            html.Append("<div class='row'>");
            html.Append("<div class='topcontent'>");
            html.Append("<div class='btn-group btn-group-sm'>");
            AppendStructure(equ, ref html);
            html.Append("</div>");

            html.Append("<div class='btn-group pull-right'>");
            // The dashboard view has no group filter, so the filter dropdowns are left out there
            // and the pull-right group stays empty.
            if (!ReferenceEquals(pageView, InternalStr.IntStrViews.Dashboard)) {

                AppendComboFilterByGroup(ref html, equ, info, false);

            }
            html.Append("</div>");
            html.Append("<p><br/></p>");
            html.Append("<div id='tabs'><ul class='nav nav-tabs'>");
            html.Append("<li" + TabIsActive(pageView, InternalStr.IntStrViews.Dashboard) + "><a href=\"Javascript:ChangeEquPath('" + uri + "','dashboard')\">" + CStr.Gen.Dashboard.Translate(info.Lang) + "</a></li>");
            // Each table tab passes AllTable as a second match, so in the all-tables view the
            // description, alarm, event, data, config, control and All tabs are all marked active
            // together. Dashboard and Records are never matched by it.
            html.Append("<li" + TabIsActive(pageView, InternalStr.IntStrViews.DescriptionTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + uri + "','description_table')\">" + CStr.Gen.Description.Translate(info.Lang) + "</a></li>");
            html.Append("<li" + TabIsActive(pageView, InternalStr.IntStrViews.AlarmTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + uri + "','alarm_table')\">" + CStr.Gen.Alarm.Translate(info.Lang) + "</a></li>");
            html.Append("<li" + TabIsActive(pageView, InternalStr.IntStrViews.EventTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + uri + "','event_table')\">" + CStr.Gen.Event.Translate(info.Lang) + "</a></li>");
            html.Append("<li" + TabIsActive(pageView, InternalStr.IntStrViews.DataTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + uri + "','data_table')\">" + CStr.Gen.Data.Translate(info.Lang) + "</a></li>");
            html.Append("<li" + TabIsActive(pageView, InternalStr.IntStrViews.DataRecordTable) + "><a href=\"Javascript:ChangeEquPath('" + uri + "','data_record_table')\">" + CStr.Gen.Record.Translate(info.Lang) + "</a></li>");
            html.Append("<li" + TabIsActive(pageView, InternalStr.IntStrViews.ConfigTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + uri + "','config_table')\">" + CStr.Gen.Configuration.Translate(info.Lang) + "</a></li>");
            html.Append("<li" + TabIsActive(pageView, InternalStr.IntStrViews.ControlTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + uri + "','control_table')\">" + CStr.Gen.Control.Translate(info.Lang) + "</a></li>");
            html.Append("<li" + TabIsActive(pageView, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + uri + "','all_table')\">" + CStr.Gen.All.Translate(info.Lang) + "</a></li>");
            html.Append("</ul></div>");
            html.Append("</div>");
        }

        /// <summary>
        /// Wraps the equipment tree of the whole site in the list-menu div. The line breaks at the
        /// end pad the bottom of the menu.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendLeftMenu(CompasGlobals compasGlobals, ref StringBuilder html, int userid, bool javascript, string lang) {
            html.Append("<div id=\"list-menu\">");
            AppendHtmlMyTreeView(compasGlobals.Site, ref html, javascript, lang);
            html.Append("<br/><br/><br/><br/><br/><br/><br/>" +
                           "</div>");
        }

        /// <summary>
        /// Writes one tree node per equipment, then its children inside a div indented by 18px.
        /// Nesting those divs makes each level sit 18px further right than its parent. Every node
        /// shows the translated display name, the Id and any short description, and is coloured by
        /// alarm severity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendHtmlMyTreeView(Equipment equ, ref StringBuilder html, bool javascript, string lang) {
            string uri = equ.ParentPath + equ.GetRelPath();
            html.Append("<div><div>");
            string dispName = StrPtr.Translate(equ.StdInfo.DisplayName, lang) + " (" + equ.Id.ToString(CompasStaticVars.TheCultureInfo) + ")" + EquHtmlHelper.ShortDescriptionIfExist(equ);
            string LinkClass = HtmlV2Generic.GetBtnStyleForSeverityType(equ.MyAlarmSeverityType);
            // Equipment that is not Present keeps its link, but the name is struck through.
            if (equ.Present)
                html.Append("<a class='btn btn-sm btn-tree " + LinkClass + "' href=\"Javascript:ChangeEquPath('" + uri + "')\">" + dispName + "</a>");
            else html.Append("<a class='btn btn-sm btn-tree " + LinkClass + "' style=\"text-decoration:line-through;\" href=\"Javascript:ChangeEquPath('" + uri + "')\">" + dispName + "</a>");
            html.Append("</div>");
            if (equ.ListOfSubEquipment.Count > 0) {
                html.Append("<div class='' style='margin-left:18px;'>");
                for (int i = 0; i < equ.ListOfSubEquipment.Count; i++) {
                    AppendHtmlMyTreeView(equ.ListOfSubEquipment[i], ref html, javascript, lang);
                }
                html.Append("</div>");
            }
            html.Append("</div>");
        }

        /// <summary>
        /// Writes the site overview panel. A header row names four columns, and each equipment row
        /// then shows its link, description summary, data summary and active alarms.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendHtmlSiteOverview(Equipment equ, ref StringBuilder html, bool javascript, string lang) {
            html.Append("<div class=\"panel panel-default\">");
            html.Append("<div class='panel-heading'>" +
                            "<div class='row'>");
            html.Append("<div class='col-md-3'>" +
                        "<h3>Equipment</h3>" +
                        "</div>");
            html.Append("<div class='col-md-3'>" +
                        "<h3>Description</h3>" +
                        "</div>");
            html.Append("<div class='col-md-3'>" +
                        "<h3>Data</h3>" +
                        "</div>");
            html.Append("<div class='col-md-3'>" +
                        "<h3>Active Alarms</h3>" +
                        "</div>");
            html.Append("</div>" +
                        "</div>");
            html.Append("<div class=\"panel-body\">");
            // The depth limit of 2 keeps the overview short. Equipment below that level appears
            // only in the tree menu and on its own page.
            AppendHtmlSiteOverviewRecursive(equ, ref html, javascript, lang, 2);
            html.Append("</div>");
            html.Append("</div>");
        }

        /// <summary>
        /// Writes the charts for every data record on the controller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendHtmlSummaryRecords(CompasGlobals compasGlobals, ref StringBuilder html,InfoForResponseGeneration info) {
            // Without the asset option, only a license-required panel is shown and no records are
            // read.
            if (!compasGlobals.MyLicense.HasOption(LicInfo.Asset)) {
                StringBuilder txt2 = new StringBuilder("Charts and Data Records are only available if you have purchased the 'asset' License. Please contact your reseller for more information");
                SmartPanel smartPanel2 = new SmartPanel(CStr.Gen.LicenseRequired.Translate(info.Lang), txt2,"stdChartArea",info,true);
                html.Append(smartPanel2.GetHtmlBlock());
                return;
            }
            List<ElementData> stdDataList = new List<ElementData>();
            // Only records whose RelatedData is not null are charted, so a record without data
            // adds nothing to the chart list.
            foreach (ElementDataRecord record in compasGlobals.ElementDataRecords) {
                if (record.RelatedData != null) {
                    stdDataList.Add(record.RelatedData);
                }
                else {
                    GC.KeepAlive(record);
                }
            }
            html.Append(HtmlV2Site.GetChartsArea(stdDataList, "summaryRecords", info, compasGlobals ));
        }

        /// <summary>
        /// Writes one overview row for equ and then, within the depth limit, for its children in
        /// list order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendHtmlSiteOverviewRecursive(Equipment equ, ref StringBuilder html, bool javascript, string lang, int maxLevel) {
            string uri = equ.ParentPath + equ.GetRelPath();
            html.Append("<div class='row'>");
            html.Append("<div class='col-md-3'>");
            // The indent is 18px per level. For example, MyLevel 2 gives margin-left:36px.
            int sp = equ.MyLevel * 18;
            html.Append("<div style='margin-left:" + sp + "px;'>");


            string descanker = "";
            if (!equ.Present) descanker = " style='text-decoration:line-through;'";
            // The link opens the site page for this equipment through equPath and keeps the
            // URL-encoded language, unlike the tree menu, which uses ChangeEquPath.
            string AnkerToSite = "<a class='btn btn-sm btn-tree " + HtmlV2Generic.GetBtnStyleForSeverityType(equ.MyAlarmSeverityType) + "' " + descanker +
                " href=\"index.html?page=site&amp;equPath=" + uri + "&lang=" + WebUtility.UrlEncode(lang) + "\">" +
                StrPtr.Translate(equ.StdInfo.DisplayName, lang) + " (" + equ.Id.ToString(CompasStaticVars.TheCultureInfo) + ")" + EquHtmlHelper.ShortDescriptionIfExist(equ) + "</a>";

            html.Append(AnkerToSite);
            html.Append("</div>");
            html.Append("</div>");

            html.Append("<div class='col-md-9'>" +
                            "<div class='row'>" +
                                "<div class='panel panel-default'>" +
                                    "<div class='panel-body'>");
            html.Append("<div class='col-md-4'>");
            HtmlV2Site.AppendDescriptionSummaryForEqu(equ, ref html, lang);
            html.Append("</div>");
            html.Append("<div class='col-md-4'>");
            HtmlV2Site.AppendDataSummaryForEqu(equ, ref html, lang);
            html.Append("</div>");
            html.Append("<div class='col-md-4'>");
            HtmlV2Site.AppendtTableOfActiveAlarmsForEqu(equ, ref html, lang);
            html.Append("</div>");
            html.Append("</div></div></div>");
            html.Append("</div>");
            html.Append("</div>");

            // Children are visited only while equ.MyLevel is below maxLevel. The children of an
            // item at level 2 or deeper are therefore never written when maxLevel is 2.
            if (equ.MyLevel < maxLevel && equ.ListOfSubEquipment.Count > 0) {
                for (int i = 0; i < equ.ListOfSubEquipment.Count; i++) {
                    AppendHtmlSiteOverviewRecursive(equ.ListOfSubEquipment[i], ref html, javascript, lang, maxLevel);
                }
            }
        }

        /// <summary>
        /// Returns the active class when str equals pattern exactly. This is stricter than the
        /// prefix test in TabIsActive(string, string).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ActiveIfMatch(string str, string pattern) {
            if (str == pattern)
                return " class='active'";
            else
                return "";
        }

        /// <summary>
        /// Writes the doctype, the head and the opening body tag. The head holds the title from
        /// HtmlGenerator, the stylesheets, jQuery and its plugins, and conditional script blocks
        /// that only old Internet Explorer versions run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendHeadAndBodyTag(ref StringBuilder html,InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals) {
            html.Append("<!DOCTYPE html>\n");
            html.Append("<html lang=\"en\" class='no-js'>");
            // The inline script at the end of the head swaps the html element's "no-js" class for
            // "js" before the body renders. Stylesheets can then tell whether scripts run.
            html.Append(
                "<head>" +
                   "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=Edge\"/>" +
                   "<meta charset=\"utf-8\">" +
                   "<link rel=\"shortcut icon\" type=\"image/png\" href=\"images/favicon.png\" />" +
                   "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">" +
                   "<meta name=\"description\" content=\"\">" +
                 "<meta name=\"author\" content=\"\">" +

                "<title>" + compasMonitoringGlobals.HtmlGenerator.WebPageTitle(info.Lang) + "</title>" +
                "<link href=\"bootstrap_min.css\" rel=\"stylesheet\"/>" +
                "<link href=\"styler.css\" rel=\"stylesheet\"/>" +
                " <script src='jquery.js' type='text/javascript'></script>" +
                " <script src='spin_min.js' type='text/javascript'></script>" +
                " <script src='jquery_fileDownload_min.js' type='text/javascript'></script>" +
                    "<!--[if lt IE 9 ]>" + "<script src=\"html5shiv.js\"></script>" + "<script src=\"respond_min.js\"></script>" +
                    "<script src=\"excanvas_min.js\"></script>" +
                    "<![endif]-->" +
                    "<!--[if lte IE 9 ]>" + "<script> $(document).ready(function() {jQuery('.navbar-inverse .nav li.dropdown.open > .dropdown-toggle,.navbar-inverse .nav li.dropdown.active > .dropdown-toggle,.navbar-inverse .nav li.dropdown.open.active > .dropdown-toggle,.navbar,.navbar-inverse .navbar-inner').css('filter','none');});</script>" +
                    "<![endif]-->" +
                    "<script>(function(e,t,n){var r=e.querySelectorAll(\"html\")[0];r.className=r.className.replace(/(^|\\s)no-js(\\s|$)/,\"$1js$2\")})(document,window,0);</script>" +
                "</head><body>");
        }

        /// <summary>
        /// Closes the body and html elements. It must be the last thing appended to a full page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendEndBodyHtml(ref StringBuilder html) {
            html.Append("</body></html>");
        }

        /// <summary>
        /// Builds a complete index page. In order it writes the head, the navigation bar unless the
        /// view is full screen, the content for info.Page, the modal, the footer unless full
        /// screen, the scripts, and the closing tags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendHtmlIndex(ref StringBuilder html, InfoForResponseGeneration info, string pageTitle, CompasGlobals compasMonitoringGlobals) {
            // A missing page name means the site page. On the files page a missing subpage means
            // the file manager, so that menu item shows as active.
            string page = info.Page;
            if (string.IsNullOrEmpty(page)) {
                page = "site";
            }
            string subpage = info.SubPage;
            if (page=="files" && string.IsNullOrEmpty(subpage)) {
                subpage = "file_manager";
            }
            AppendHeadAndBodyTag(ref html, info, compasMonitoringGlobals);

            // Full-screen mode skips the navigation bar and the footer but keeps the page content,
            // the modal and the scripts.
            if (!info.FullScreen) {
                html.Append("<div class = 'IndexPage'>");
                html.Append("<div class='navbar navbar-default navbar-inverse navbar-fixed-top'>\r\n" +
                        "                        <div class='container'>\r\n" +
                            "                            <div class='navbar-header'>\r\n" +
                            "                                <button type='button' class='navbar-toggle' data-toggle='collapse' data-target='.navbar-collapse'>\r\n" +
                                    "                                    <span class='icon-bar'></span>\r\n" +
                                    "                                    <span class='icon-bar'></span>\r\n" +
                                    "                                    <span class='icon-bar'></span>\r\n" +
                                "                                </button>\r\n" +
                                "                                <a class='navbar-brand' href='javascript:window.location.reload(true)'>");
                html.Append(compasMonitoringGlobals.ContentMgr.ApplicationName);
                html.Append("</a></div><div class='collapse navbar-collapse'>");
                // An empty map URL hides the Site Location entry further down.
                string googleMapUrl = compasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheGpsPosition.UrlForGoogleMap;
                string langParam = WebUtility.UrlEncode(info.Lang);
                // Each main entry links to index.html with its page name and the URL-encoded
                // language. ActiveIfMatch marks the entry equal to the current page.
                html.Append("<ul class='nav navbar-nav'>\r\n" +
                                  "                                      <li" + ActiveIfMatch(page, "dashboard") + "><a href='index.html?page=dashboard&lang=" + langParam + "'><span class='glyphicon glyphicon-home'></span> " + CStr.Gen.Dashboard.Translate(info.Lang) + "</a></li>\r\n" +
                                  "                                      <li" + ActiveIfMatch(page, "site") + "><a href='index.html?page=site&lang=" + langParam + "'><span class='glyphicon glyphicon-flag'> </span> " + CStr._site.Site.Translate(info.Lang) + "</a></li>\r\n" +
                                  "                                      <li" + ActiveIfMatch(page, "reporting") + "><a href='index.html?page=reporting&lang=" + langParam + "'><span class='glyphicon glyphicon-list'></span> " + CStr.Gen.Reporting.Translate(info.Lang) + "</a></li>\r\n" +
                                  "                                      <li" + ActiveIfMatch(page, "alarm_event") + "><a href='index.html?page=alarm_event&lang=" + langParam + "'><span class='glyphicon glyphicon-bell'></span> " + CStr.Gen.AlarmsSlashEvents.Translate(info.Lang) + "</a></li>");

                    html.Append("<li"+ActiveIfMatch(page,"inventory")+"><a href='index.html?page=inventory&lang="+langParam+ "'><span class='glyphicon glyphicon-asterisk'></span> "+ CStr.Gen.Inventory.Translate(info.Lang) + "</a></li>");
                    // The Files menu mixes subpage links with fixed download links. Links with the
                    // compasDownload class are caught by the download handler added at the end of
                    // the page.
                    html.Append(
                                             "<li" + ActiveIfMatch(page, "files") + " class='dropdown'>" +
                                    "<a class='dropdown-toggle' data-toggle='dropdown'><span class='glyphicon glyphicon-paperclip'></span> " + CStr.Gen.Files.Translate(info.Lang) + "<b class='caret'></b></a>" +
                                    "<ul class='dropdown-menu'>" +
                                        "<li" + ActiveIfMatch(subpage, "file_manager") + "><a href='index.html?page=files&lang=" + langParam + "'>" + CStr.Gen.FileManager.Translate(info.Lang) + "</a></li>\r\n" +
                                "                                <li"+ActiveIfMatch(subpage,"scripting") + "><a href='index.html?page=files&subpage=scripting&lang="+langParam+"'>"+CStr._site.Scripting.Translate(info.Lang)+"</a></li>\r\n" +
                                "                                <li"+ActiveIfMatch(subpage,"custom_website") + "><a href='index.html?page=files&subpage=custom_website&lang="+langParam+"'>"+CStr.Gen.CustomWebsite.Translate(info.Lang)+"</a></li>\r\n" +
                                          "                                          <li class='divider'></li>\r\n" +
                                          "                                          <li class='dropdown-header'>SNMP</li>\r\n" +
                                          "                                          <li><a href='Compas.mib'>"+CStr.Gen.ControllerMib+"</a></li>\r\n" +
                                          "                                          <li class='divider'></li>\r\n" +
                                          "                                          <li class='dropdown-header'>ETSI XML</li>\r\n" +
                                          "                                          <li><a href='site.xml'>site.xml</a></li>\r\n" +
                                          "                                          <li><a href='configuration.xml'>configuration.xml</a></li>\r\n" +
                                          "                                          <li><a href='data_record.xml'>data_record.xml</a></li>\r\n" +
                                          "                                          <li class='divider'></li>\r\n" +
                                          "                                          <li class='dropdown-header'>ETSI XML Compressed</li>\r\n" +
                                          "                                          <li><a class='compasDownload' href='site.xml.zip'>site.xml.zip</a></li>\r\n" +
                                          "                                          <li><a class='compasDownload' href='configuration.xml.zip'>configuration.xml.zip</a></li>\r\n" +
                                          "                                          <li><a class='compasDownload' href='data_record.xml.zip'>data_record.xml.zip</a></li>\r\n" +
                                          "                                          <li class='divider'></li>\r\n" +
                                          "                                          <li class='dropdown-header'>Excel Export</li>\r\n" +
                                          "                                          <li><a class='compasDownload' href='site.xml.xls'>site.xml.xls</a></li>\r\n" +
                                          "                                          <li class='divider'></li>\r\n" +
                                          "                                          <li class='dropdown-header'>Support</li>\r\n" +
                                          "                                          <li><a class='compasDownload' href='diagnostics.zip'>diagnostics.zip</a></li>\r\n" +
                                          "                                          <li><a href='mailto:support@vendor.example?subject=Support for Compas&body=Dear Support team,%0D%0AI have a problem with Compas " + AssemblyFunctions.AssemblyVersion + ".%0D%0A%0D%0ADescribe your problem and give us the maximum of information.%0D%0A%0D%0ADo not forget to join the file diagnostics.zip.'>Request support</a></li>\r\n" +
                                        "                                        </ul>\r\n" +
                                      "                                      </li>");
                html.Append("<li" + ActiveIfMatch(page, "controller") + " class='dropdown'>\r\n" +
                        "                        <a class='dropdown-toggle' data-toggle='dropdown'><span class='glyphicon glyphicon-th-large'></span> Controller<b class='caret'></b></a>\r\n" +
                        "                        <ul class='dropdown-menu'>");

                html.Append("<li" + ActiveIfMatch(subpage, "general") + "><a href='index.html?page=controller&lang=" + langParam + "'><span class='glyphicon glyphicon-th-large'></span> " + CStr.Gen.General.Translate(info.Lang) + "</a></li>");
                html.Append("<li" + ActiveIfMatch(subpage, "upgrade") + "><a href='index.html?page=controller&lang=" + langParam + "&amp;subpage=upgrade'><span class='glyphicon glyphicon-upload'></span> " + CStr.Gen.Upgrade.Translate(info.Lang) + "</a></li>");
                html.Append("<li" + ActiveIfMatch(subpage, "renaming") + "><a href='index.html?page=controller&amp;lang=" + langParam + "&amp;subpage=renaming'><span class='glyphicon glyphicon-font'></span> " + CStr.Gen.Renaming.Translate(info.Lang) + "</a></li>");
                html.Append("<li" + ActiveIfMatch(subpage, "user_guides") + "><a href='index.html?page=controller&amp;subpage=user_guides&lang=" + langParam + "'><span class='glyphicon glyphicon-book'></span>&nbsp;" + CStr.Gen.UserGuides.Translate(info.Lang) + "</a></li>");
                html.Append("<li" + ActiveIfMatch(subpage, "ftp_server") + "><a href='index.html?page=controller&amp;subpage=ftp_server&lang=" + langParam + "'><span class='glyphicon glyphicon-file'></span>&nbsp;" + CStr.Gen.FtpServer.Translate(info.Lang) + "</a></li>");
                html.Append("<li" + ActiveIfMatch(subpage, "web_server_usage") + "><a href='index.html?page=controller&amp;subpage=web_server_usage&lang=" + langParam + "'><span class='glyphicon glyphicon-globe'></span>&nbsp;" + CStr.Gen.WebServerUsage.Translate(info.Lang) + "</a></li>");
                html.Append("<li" + ActiveIfMatch(subpage, "license") + "><a href='index.html?page=controller&amp;subpage=license&lang=" + langParam + "'><span class='glyphicon glyphicon-shopping-cart'></span>&nbsp;" + CStr.Gen.License.Translate(info.Lang) + "</a></li>");
                html.Append("<li" + ActiveIfMatch(subpage, "changelog") + "><a href='index.html?page=controller&amp;subpage=changelog&lang=" + langParam + "'><span class='glyphicon glyphicon-road'></span>&nbsp;" + CStr.Gen.ChangeLog.Translate(info.Lang) + "</a></li>");
                // The quick links call ModifyValue with fixed control paths under
                // /site/control_table/control and the value '1'. Each is labelled with a
                // translated action name.
                html.Append("<li class='divider'></li><li class='dropdown-header'>Quick Links</li>\r\n" +
                            "                                  <li><a href=\"javascript:ModifyValue('/site/control_table/control/21','1');\"><span class='glyphicon glyphicon-floppy-disk'></span>&nbsp;" + CStr._site.SaveConfiguration.Translate(info.Lang) +
                            "</a></li>" + "<li><a href=\"javascript:ModifyValue('/site/control_table/control/1','1');\"><span class='glyphicon glyphicon-off'></span>&nbsp;" + CStr._site.RebootController.Translate(info.Lang) +
                            "</a></li>" + "<li><a href=\"javascript:ModifyValue('/site/control_table/control/2','1');\"><span class='glyphicon glyphicon-off'></span>&nbsp;" + CStr._site.SaveConfigurationAndRebootController.Translate(info.Lang) + "</a></li>");
                if (googleMapUrl != "")
                    html.Append("\r\n" +
                                          "                                          <li class='divider'></li>\r\n" +
                                          "                                          <li class='dropdown-header'>Site Location</li>\r\n" +
                                          "                                          <li><a href='" + compasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheGpsPosition.UrlForGoogleMap + "'><span class='glyphicon glyphicon-globe'></span>&nbsp;" + CStr.Gen.ViewSiteOnGoogleMap.Translate(info.Lang) + "</a></li>");
                html.Append(       "\r\n" +
                                    "                                        </ul>\r\n" +
                                  "                                      </li>\r\n" +
                                  "\r\n" +
                                  "                                      </ul>");

                html.Append(
                            "\r\n" +
                            "                            </div></div><!--/.nav-collapse -->\r\n" +
                        "                        </div>");
            }


            // Dispatches on the page name to the section builder. An unknown name writes a short
            // message and the rest of the page is still built.
            switch (page) {
                case "dashboard":
                    HtmlV2Dashboards.AppendDashboard(ref html, info,compasMonitoringGlobals);
                    break;
                case "site":
                    AppendSite(ref html, info, compasMonitoringGlobals);
                    break;
                case "reporting":
                    AppendSummary(ref html, info, compasMonitoringGlobals);
                    break;
                case "alarm_event":
                    AppendAlarmEvent(ref html, info, compasMonitoringGlobals);
                    break;
                case "inventory":
                    AppendInventory(ref html, info, compasMonitoringGlobals);
                    break;
                case "files":
                    html.Append(RemoteFileManager.GetHtml(compasMonitoringGlobals));
                    break;
                case "controller":
                    HtmlV2Controller.AppendController(ref html, info, compasMonitoringGlobals);
                    break;
                default:
                    html.Append("Page does not exist !");
                    break;
            }




            // The modal is added on every page, full screen or not, so any section can open it.
            AppendModals(ref html);

            if (!info.FullScreen) {
                html.Append("<div id='footer' class='hidden-xs " + compasMonitoringGlobals.ContentMgr.FooterClass + "'>");
                AppendFooterContent(ref html, info, compasMonitoringGlobals);
                html.Append("</div>");
            }

            // Bootstrap and the shared functions script load after the content. The plugins below
            // are added only on the pages that list them.
            html.Append("<script src='bootstrap_min.js' type='text/javascript'></script>\r\n" +
                  "                  <script type='text/javascript' src='functionsV12.js'></script>");

            // The chart plotting scripts load only on the dashboard, site and reporting pages.
            if (page == "dashboard" || page == "site" || page=="reporting") {
                html.Append("<script src='find_in_json.js' type='text/javascript'></script>\r\n" +
                    "                    <script type='text/javascript' src='jquery_flot_min.js'></script>\r\n" +
	                "\t                <script type='text/javascript' src='jquery_flot_time_min.js'></script>\r\n" +
	                "\t                <script type='text/javascript' src='jquery_flot_axislabels.js'></script>\r\n" +
                    "                    <script type='text/javascript' src='jquery_flot_navigate_min.js'></script>");
            }
            if (page == "files" || page=="controller" || page=="inventory" || page=="dashboard") {
                html.Append("<script type='text/javascript' src='jquery_form_min.js'></script>");
            }
            // The site page hands the current equipment path, tab, group and subgroup to the page
            // script as JavaScript string literals. Each value goes through JsStringEncode, and
            // empty values are left out.
            if (page == "site") {
                string o = "";
                if (info.EquPath != "")
                    o += "actual_equ_path='" + JsStringEncode(info.EquPath) + "';";
                if (info.View != "")
                    o += "actual_tab='" + JsStringEncode(info.View) + "';";
                if (info.Group != "")
                    o += "actual_group='" + JsStringEncode(info.Group) + "';";
                if (info.Subgroup != "")
                    o += "actual_subgroup='" + JsStringEncode(info.Subgroup) + "';";

                html.Append("<script type='text/javascript'>(function ($) {" +
                            "InitSiteRefresh();" +
                            o +
                            "})(jQuery);</script>");
            }
            else if (page == "dashboard") {
                html.Append("<script type='text/javascript'>(function ($) {" +
                            "InitDashBoard();" +
                            "})(jQuery);</script>");
            }
            // One delegated click handler serves every compasDownload link. It shows a waiting
            // indicator, downloads through fileDownload, removes the indicator on success or
            // failure, and returns false so the browser does not also follow the link.
            html.Append(""+
                 "<script type='text/javascript'>" +
                "(function ($)" +
                  "{$(document).on('click', 'a.compasDownload', function () {" +
                  "DisplayWaiting(); " +
                  " $.fileDownload($(this).prop('href'))" +
                  ".done(function () { RemoveWaiting(); })" +
                  ".fail(function () { RemoveWaiting(); alert('File download failed!'); });" +
                  " return false;" +
                  "});" +
                  "})(jQuery);</script>");
            html.Append("</div>");
            AppendEndBodyHtml(ref html);
        }

        /// <summary>
        /// Writes one hidden wide modal with the id myModal. Its body is an empty iframe,
        /// myModalIframe, and its title is a placeholder "--".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendModals(ref StringBuilder html)
        {
            html.Append("<div class='modal fade modal-wide' id='myModal' tabindex='-1' role='dialog' aria-labelledby='myModalLabel' aria-hidden='true'>");
            html.Append("<div class='modal-dialog'><div class='modal-content'><div class='modal-header'>");
            html.Append("<button type='button' class='close' data-dismiss='modal' aria-hidden='true'>&times;</button>");
            html.Append("<h4 class='modal-title' id='myModalLabel'>--</h4></div>");
            html.Append("<div class='modal-body'>");
            html.Append("<iframe  id='myModalIframe' src='' frameborder='0' height='500' width='99%'></iframe>");
            html.Append("</div>");
            html.Append("</div></div></div>");

        }

        /// <summary>
        /// Writes the footer table. It holds an optional logo cell, the application name and
        /// version, the current time and uptime, and the user and language links.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendFooterContent(ref StringBuilder html, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals) {
            html.Append("<div class='container'>");
            html.Append("<div class = 'row'>");
            html.Append("<div class='panel panel-primary no-padding'><div class = 'panel-body no-padding'>");
            html.Append("<div class='close_box'><a href='javascript:CloseFooter()'>X</a></div>");
            html.Append("<table class = 'tFWC table-no-margin'><tbody>");

            html.Append("<tr>");
            if (!compasMonitoringGlobals.ContentMgr.RemoveFooterLogo) {
                html.Append("<td class='hidden-xs'>");
                html.Append("<a href='http://www.vendor.example/' id='logo-alpha'></a>");
                html.Append("</td>");
            }
            html.Append("<td>");
            int lastVer = 0;
            AssemblyFunctions.AssemblyVersion.Split('.')[3].TryParseAndWriteInt(ref lastVer, false, 0, 500);
            html.Append(compasMonitoringGlobals.ContentMgr.ApplicationName + " " + AssemblyFunctions.AssemblyVersion + "<br />");
            if (lastVer < 3)
                html.Append(" <span class='hidden-xs badge' style='background-color: #d43f3a;'>! BETA VERSION !</span>");
            else
                html.Append((compasMonitoringGlobals.ContentMgr.RemoveFooterLogo ? "<span class='glyphicon glyphicon-copyright-mark'></span> 2016" :
                    "<span class='glyphicon glyphicon-copyright-mark'></span> 2016 <a class=\"hidden-xs visible-sm-inline visible-md-inline visible-lg-inline footer-inline\" href=\"http://www.vendor.example/\">Example Vendor</a>"));
            html.Append("</td>");
            html.Append("<td>");
            // Uptime is written as whole days plus the hour, minute and second parts. For example,
            // 1 day 3 h 4 min 5 s gives "1d 3h 4m 5s". The clock uses CachedNow in the "T" long
            // time and "d" short date patterns.
            TimeSpan utime = compasMonitoringGlobals.Time.GetUptime();
            html.Append("<span class='glyphicon glyphicon-time'></span>  " + 
                        CompasStaticVars.CachedNow.ToString("T")+
                        " <span class='hidden-xs visible-sm-inline visible-md-inline visible-lg-inline footer-inline'>" + 
                        CompasStaticVars.CachedNow.ToString("d")+
                        "</span> <br/>");
            html.Append("<span class='glyphicon glyphicon-repeat'></span> " + 
                        ((int)utime.TotalDays).ToString(CompasStaticVars.TheCultureInfo) + "d " +
                        utime.Hours.ToString(CompasStaticVars.TheCultureInfo) + "h " + 
                        utime.Minutes.ToString(CompasStaticVars.TheCultureInfo) + "m " + 
                        utime.Seconds.ToString(CompasStaticVars.TheCultureInfo) + "s");
            html.Append("</td>");


            html.Append("<td>");
            if (compasMonitoringGlobals.WebSecurityEnabled) {
                html.Append("<span class='glyphicon glyphicon-user'></span> " + info.Login+" <a href='#' id='ForceLougOut'>(Logout)</a><script>$('#ForceLougOut').click(function() { jQuery.ajax({\r\n            type: 'GET',\r\n            url: '',\r\n            async: false,\r\n            username: 'logmeout',\r\n            password: '123456',\r\n            headers: { 'Authorization': 'Basic xxx' }});\r\n            location.reload(true);\r\n            });</script>");
            }
            html.Append("<br/>Language: ");
            html.Append("<a href='javascript:SetLang(\"EN\")'>English</a>");
            // English is always offered. Other languages are added only when both arrays exist and
            // have the same length, pairing LangArray[i] (the code passed to SetLang) with
            // LanguageArray[i] (the label).
            if (StrPtr.LangArray != null && StrPtr.LanguageArray != null && StrPtr.LangArray.Length == StrPtr.LanguageArray.Length) {
                for (int i = 0; i < StrPtr.LangArray.Length; i++) {
                    html.Append(" - <a href='javascript:SetLang(\"" + StrPtr.LangArray[i] + "\")'>" + StrPtr.LanguageArray[i] + "</a>");
                }
            }
            html.Append("</td>");

            html.Append("</tr></tbody></table>");
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");

        }

        /// <summary>
        /// Lays panels out in Bootstrap rows of 'columns' panels each. columns must be non-zero,
        /// since it is used as a divisor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendPanelsInContainer(ref StringBuilder html, List<SmartPanel> list, uint columns) {
            // The grid width is 12 divided by columns, using integer division. For example, 3
            // columns give "col-md-4", and 5 columns give "col-md-2".
            string colClass = "col-md-" + (12 / columns).ToString(CultureInfo.InvariantCulture);
            int i;
            for (i = 0; i < list.Count; i++) {
                SmartPanel panel = list[i];
                // Rows are opened and closed every 'columns' panels.
                if (i % columns == 0) {
                    html.Append("<div class='row'>");
                }
                html.Append("<div class='" + colClass + "'>");
                html.Append(panel.GetHtmlBlock());
                html.Append("</div>");
                if (i % columns == columns - 1) {
                    html.Append("</div>");
                }
            }
            // After the loop i equals list.Count. A count that is not a multiple of columns leaves
            // the last row open, so it is closed here. An empty list appends nothing.
            if (i % columns != 0) {
                html.Append("</div>");
            }
        }

        /// <summary>
        /// Writes the site page. The equipment tree sits in a left col-md-3 column and the selected
        /// equipment's menu and view in a col-md-9 column.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendSite(ref StringBuilder html, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals) {
            html.Append("<div class ='container'>" +
                            "<div class = 'row'>" +
                                "<div class ='col-md-3'>" +
                                    "<div  id = 'lefttree' class='fixme'>");
            AppendLeftMenu(compasMonitoringGlobals, ref html, info.AuthID, true, info.Lang);
            html.Append("</div>");
            html.Append("</div>");
            html.Append("<div  id = 'content' class ='col-md-9' role = 'main'>");
            FindEquipmentAndAppendHTML(compasMonitoringGlobals.Site , ref html, info);
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");
        }

        /// <summary>
        /// Writes the inventory tabs and the device list for the chosen subpage. A missing subpage
        /// shows the CAN bus devices, and an unknown one writes "Subpage Not Found".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendInventory(ref StringBuilder html, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals) {
            html.Append("<div class ='container'>");

            AppendInventoryTabs(ref html, info.SubPage, info.Lang);

            if (string.IsNullOrEmpty(info.SubPage) || info.SubPage == "can_bus_devices") {
                HtmlForCanDevicesGenerator.AppendInventoryCanDevices(ref html, info, compasMonitoringGlobals);
            }
            else if (info.SubPage == "ethernet_devices") {
                html.Append("<div class = 'row'>");
                html.Append("<div class = 'col-md-12'>");
                if (compasMonitoringGlobals.Devices.DicoModbusEthDevice.Count == 0) {
                    html.Append("No Ethernet Device is monitored");
                }
                else {
                    // A SunSpec device writes its own HTML blocks. Any other Ethernet Modbus
                    // device gets one line per data item: key, value text and milliseconds since
                    // the last update, formatted with the invariant culture.
                    foreach (EthernetModbusDevice dev in compasMonitoringGlobals.Devices.DicoModbusEthDevice) {
                        SunSpecDevice dev2 = dev as SunSpecDevice;
                        if (dev2 != null) {
                            dev2.AppendHtmlBlocks(html);
                        }
                        else {
                            EthernetModbusDevice dev3 = dev;
                            if (dev3 != null) {
                                foreach (SsData item in dev3.Datas) {
                                    html.Append(item.Key.Str + " - " + item.ValueString + " - " + item.TimeMsSinceLastUpdate.ToString(CultureInfo.InvariantCulture) + "ms<br/>");
                                }
                            }
                        }



                    }
                }
                html.Append("</div>");
                html.Append("</div>");
            }
            else if (info.SubPage == "rs485_devices") {
                html.Append("<div class = 'row'>");
                html.Append("<div class = 'col-md-12'>");
                if (compasMonitoringGlobals.Devices.DicoRs485SerialDevice.Count == 0) {
                    html.Append("No RS485 Device is monitored");
                }
                else {
                    // RS485 devices are shown through one controller-level panel, not device by
                    // device.
                    html.Append(SmartPanel.ControllerView(compasMonitoringGlobals, InternalStr.IntStrViews.Rs485Information, CStr.Gen.Rs485ModbusDevice, info, "RS485Nodes").GetHtmlBlock());
                }
                html.Append("</div>");
                html.Append("</div>");
            }
            else {
                html.Append("Subpage Not Found");
            }


            html.Append("</div>");//container

        }

        /// <summary>
        /// Writes the reporting page: the tabs row, then the content for the subpage. A missing
        /// subpage shows the site overview. AppendSummaryTabs has no tab for "all_elements" or
        /// "map", so no tab is marked active on those subpages.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendSummary(ref StringBuilder html, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals) {
            html.Append("<div class ='container'>");
            {//site overview
                html.Append("<div class ='row'>");
                AppendSummaryTabs(ref html, info.SubPage, info.Lang);
                html.Append("</div>");
                html.Append("<div class ='row'>");
                if (string.IsNullOrEmpty(info.SubPage) || info.SubPage == "site_overview") {
                    AppendHtmlSiteOverview(compasMonitoringGlobals.Site, ref html, true, info.Lang);
                }
                else if (info.SubPage == "all_records") {
                    AppendHtmlSummaryRecords(compasMonitoringGlobals, ref html,info);
                }
                else if (info.SubPage == "all_elements") {
                    AppendSummaryAllElements(ref html, info, compasMonitoringGlobals);
                }
                else if (info.SubPage == "map") {
                    HtmlV2Map.AppendHtml(html, compasMonitoringGlobals, info);
                }
                else {
                    html.Append("Subpage Not Found");
                }
            }
            html.Append("</div></div>");//row and container

        }
        /// <summary>
        /// Writes the filter dropdowns for the whole site tree, then grouped tables of the matching
        /// elements from every equipment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendSummaryAllElements(ref StringBuilder html, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals) {
            AppendComboFiltersForAllElements(ref html, compasMonitoringGlobals.Site, info, true);
            {//all table
                Site equ = compasMonitoringGlobals.Site;

                // Event and control elements are turned off in the table selection, so the
                // all-elements list leaves them out.
                TablesToLookAt tablesToLookAt = new TablesToLookAt();
                tablesToLookAt.Event = false;
                tablesToLookAt.Control = false;
                SortedK3CollOfElementNameGroupSubGroup groupedCollections = CollOfElementNameGroupSubGroup.FilterEquipmentRecursiveElementBy(equ, info.Group, info.Subgroup, "", tablesToLookAt).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections, ref html, info, equ.StdInfo.Shortname + "_all_", equ.StdInfo.MustSaveAndLoadConfig);
            }
        }

        /// <summary>
        /// Writes the two reporting tabs. A missing subpage counts as "site_overview", so the first
        /// tab is active by default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendSummaryTabs(ref StringBuilder html, string subpage, string lang) {
            if (string.IsNullOrEmpty(subpage)) {
                subpage = "site_overview";
            }
            string langParam = WebUtility.UrlEncode(lang);
            html.Append("<div class = 'row'>");
            html.Append("<div class='col-md-12'>");
            html.Append("<ul class='nav nav-tabs'>");
            html.Append(
                        "<li" + TabIsActive("site_overview", subpage) + "><a href='index.html?page=reporting&amp;subpage=site_overview&lang=" + langParam + "'>Site Overview</a></li>" +
                        "<li" + TabIsActive("all_records", subpage) + "><a href='index.html?page=reporting&amp;subpage=all_records&lang=" + langParam + "'>Data Records</a></li>"
                        );
            html.Append("</ul>");
            html.Append("</div>");
            html.Append("</div>");
        }
        /// <summary>
        /// Writes the three inventory tabs. A missing subpage counts as "can_bus_devices", matching
        /// the default that AppendInventory shows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendInventoryTabs(ref StringBuilder html, string subpage, string lang) {
            if (string.IsNullOrEmpty(subpage)) {
                subpage = "can_bus_devices";
            }
            string langParam = WebUtility.UrlEncode(lang);
            html.Append("<div class = 'row'>");
            html.Append("<div class='col-md-12'>");
            html.Append("<ul class='nav nav-tabs'>");
            html.Append(
                        "<li" + TabIsActive("can_bus_devices", subpage) + "><a href='index.html?page=inventory&amp;subpage=can_bus_devices&lang=" + langParam + "'>Can Bus Devices</a></li>" +
                        "<li" + TabIsActive("ethernet_devices", subpage) + "><a href='index.html?page=inventory&amp;subpage=ethernet_devices&lang=" + langParam + "'>Ethernet Devices</a></li>" +
                        "<li" + TabIsActive("rs485_devices", subpage) + "><a href='index.html?page=inventory&amp;subpage=rs485_devices&lang=" + langParam + "'>RS485 Devices</a></li>"
                        );
            html.Append("</ul>");
            html.Append("</div><br/>");
            html.Append("</div>");
        }
        /// <summary>
        /// Writes the eight controller tabs with translated labels. A missing subpage counts as
        /// "general".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendControllerTabs(ref StringBuilder html, string subpage, string lang) {
            if (string.IsNullOrEmpty(subpage)) {
                subpage = "general";
            }
            string langParam = WebUtility.UrlEncode(lang);
            html.Append("<div class = 'row'>");
            html.Append("<div class='col-md-12'>");
            html.Append("<ul class='nav nav-tabs'>");
            html.Append(
                        "<li" + TabIsActive("general", subpage) + "><a href='index.html?page=controller&amp;subpage=general&lang=" + langParam + "'>"+CStr.Gen.General.Translate(lang)+"</a></li>" +
                        "<li" + TabIsActive("renaming", subpage) + "><a href='index.html?page=controller&amp;subpage=renaming&lang=" + langParam + "'>" + CStr.Gen.Renaming.Translate(lang) + "</a></li>" +
                        "<li" + TabIsActive("upgrade", subpage) + "><a href='index.html?page=controller&amp;subpage=upgrade&lang=" + langParam + "'>" + CStr.Gen.Upgrade.Translate(lang) + "</a></li>" +
                        "<li" + TabIsActive("user_guides", subpage) + "><a href='index.html?page=controller&amp;subpage=user_guides&lang=" + langParam + "'>" + CStr.Gen.UserGuides.Translate(lang) + "</a></li>" +
                        "<li" + TabIsActive("changelog", subpage) + "><a href='index.html?page=controller&amp;subpage=changelog&lang=" + langParam + "'>" + CStr.Gen.ChangeLog.Translate(lang) + "</a></li>" +
                        "<li" + TabIsActive("license", subpage) + "><a href='index.html?page=controller&amp;subpage=license&lang=" + langParam + "'>" + CStr.Gen.License.Translate(lang) + "</a></li>" +
                        "<li" + TabIsActive("web_server_usage", subpage) + "><a href='index.html?page=controller&amp;subpage=web_server_usage&lang=" + langParam + "'>" + CStr.Gen.WebServerUsage.Translate(lang) + "</a></li>" +
                        "<li" + TabIsActive("ftp_server", subpage) + "><a href='index.html?page=controller&amp;subpage=ftp_server&lang=" + langParam + "'>" + CStr.Gen.FtpServer.Translate(lang) + "</a></li>"
                        );
            html.Append("</ul>");
            html.Append("</div><br/>");
            html.Append("</div>");
        }
        /// <summary>
        /// Returns a new table with From, Name, Start Date-Time and Acknowledge headers. The rows
        /// are every active alarm in the equipment subtree, from GetHtmlTableActiveAlarms.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder AppendtTableOfAllActiveAlarms(Equipment equ, string lang) {
            StringBuilder html = new StringBuilder("");
            html.Append("<table class=\"table table-condensed table-responsive\">");
            html.Append("<thead><tr>");
            html.Append("<th>From</th>");
            html.Append("<th>Name</th>");
            html.Append("<th class='td_datetime'>Start Date-Time</th>");
            html.Append("<th class='td_datetime'>Acknowledge</th>");
            html.Append("</tr></thead><tbody>");
            html.Append(GetHtmlTableActiveAlarms(equ, lang));
            html.Append("</tbody></table>");
            return html;
        }


        /// <summary>
        /// Writes the alarms and events page from three controller panels. Equipment with active
        /// alarms fills a narrow column beside the active alarms list, and the last events take a
        /// full-width row below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendAlarmEvent(ref StringBuilder html, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals) {
            html.Append("<div class ='container'>\r\n" +
                        "                        <div class = 'row'>\r\n" +
                           "                           <div class ='col-md-4'>");
            html.Append(SmartPanel.ControllerView(compasMonitoringGlobals, InternalStr.IntStrViews.EquipmentsWithActiveAlarms, CStr.Gen.EquipmentsWithActiveAlarms, info, "EquipmentWithActiveAlarms").GetHtmlBlock());
            html.Append("</div>\r\n" +
                           "                           <div class ='col-md-8'>");
            html.Append(SmartPanel.ControllerView(compasMonitoringGlobals, InternalStr.IntStrViews.AllActiveAlarms, CStr.Gen.ActiveAlarms, info, "ActiveAlarms").GetHtmlBlock());
            html.Append("</div></div>"
                        + "<div class='row'><div class ='col-md-12'>");
            html.Append(SmartPanel.ControllerView(compasMonitoringGlobals, InternalStr.IntStrViews.LastEventsSummary, CStr.Gen.LastEvents, info, "LastEventsSummary").GetHtmlBlock());
            html.Append("</div></div>"
                + "</div>");//container
        }

        /// <summary>
        /// Makes a value safe to place inside a quoted JavaScript string in an inline script. A
        /// null value returns an empty string.
        /// </summary>
        private static string JsStringEncode(string value) {
            if (value == null) {
                return "";
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value) {
                if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c < ' ' || c == '\u2028' || c == '\u2029') {
                    sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                }
                else {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
