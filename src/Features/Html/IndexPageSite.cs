/*
 * Builds the HTML of the site index page. It has a left column holding the tree of all equipment
 * under CompasGlobals.Site, and a main column showing the equipment picked by the request's path.
 * For the main column, the path is resolved to an Equipment, then AddMenuSite draws a breadcrumb,
 * group filter dropdowns and view tabs, and AppendEquipmentView dispatches on the requested view.
 * Grouped tables are each wrapped by IncludeInHtmlBlockWithButtons into a panel whose body id ties
 * it to its collapse button. All methods write into one StringBuilder passed by ref, so the order
 * of calls is the order of markup in the page.
 */
using ZalmeMex.CStr;
using System.Collections.Generic;
using System.Net;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Collections;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Equipments;
using ZalmeMex.Authentication;
using ZalmeMex.WebSrv;
using ZalmeMex.WebSrv.Content;
using ZalmeMex.WebSrv.Content.HtmlV2;
namespace ZalmeMex.Features.Html
{
    public class IndexPageSite:IndexPage
    {
        /// <summary>
        /// Opens a container and a row, puts the equipment tree into a col-md-3 column and the
        /// selected equipment into a col-md-9 column, then closes the row and the container. The
        /// last two Appends close the two divs opened first.
        /// </summary>
        override public void Process(ref StringBuilder html, RequestInfo requestInfo)
        {
            html.Append("<div class ='container'>"
                        + "<div class = 'row'>");
            html.Append("<div class ='col-md-3'>"
                        + "<div  id = 'lefttree' class='fixme'>");
            // The tree always starts at the site root, whatever path the request selects, so the
            // whole hierarchy appears on every page.
            AppendLeftMenu(ref html, requestInfo.User, true, requestInfo.Lang);
            html.Append("</div>");
            html.Append("</div>");

            html.Append("<div  id = 'content' class ='col-md-9' role = 'main'>");
            FindEquipmentAndAppendHtml(CompasGlobals.Site,ref html, requestInfo);
            html.Append("</div>");

            html.Append("</div>");
            html.Append("</div>");
        }
        #region LEFT MENU
        /// <summary>        
        /// Menu hypert
        /// </summary>
        public void AppendLeftMenu(ref StringBuilder html, UserInfo user, bool javascript, string lang)
        {
            html.Append("<div id=\"list-menu\">");
            AppendHtmlMyTreeView(CompasGlobals.Site, ref html, lang);
            html.Append("<br/><br/><br/><br/><br/><br/><br/>");
            html.Append("</div>");
        }
        /// <summary>
        /// Renders one equipment node and then, recursively and depth-first in list order, all its
        /// sub-equipment. Each node is a div holding a link row and, only when it has children, an
        /// indented div with their nodes, so markup nesting mirrors the hierarchy. The recursion
        /// has no depth limit and needs the equipment tree to have no cycles.
        /// </summary>
        private void AppendHtmlMyTreeView(Equipment equ, ref StringBuilder html, string lang)
        {
            // The path passed to ChangeEquPath is the parent's path followed by this node's
            // relative path; AddMenuSite builds its tab links the same way.
            string equPath = equ.ParentPath + equ.GetRelPath();
            html.Append("<div>"
                        + "<div>");
            // The label is the translated display name, then the id in parentheses formatted with
            // the shared culture, then any short description; for example, a pump with id 12 shows
            // as "Pump (12)" followed by its description when one exists.
            string displayName = StrPtr.Translate(equ.StdInfo.DisplayName, lang)+ " (" + equ.Id.ToString(StringMgr.TheCultureInfo) + ")" + EquHtmlHelper.ShortDescriptionIfExist(equ);

            // The button colour class follows this equipment's own alarm severity, so the tree
            // shows alarm state per node.
            var style = HtmlV2Generic.GetBtnStyleForSeverityType(equ.MyAlarmSeverityType);

            // Equipment that is not present keeps its working link but is drawn struck through.
            if (equ.Present)
            {
                html.Append("<a class='btn btn-sm btn-tree " + style + "' href=\"Javascript:ChangeEquPath('" + equPath + "')\">" + displayName + "</a>");
            }
            else
            {
                html.Append("<a class='btn btn-sm btn-tree " + style + "' style=\"text-decoration:line-through;\" href=\"Javascript:ChangeEquPath('" + equPath + "')\">" + displayName + "</a>");
            }
            html.Append("</div>");

            // Leaf equipment gets no child div at all rather than an empty one.
            if (equ.ListOfSubEquipment.Count > 0)
            {
                html.Append("<div class='' style='margin-left:18px;'>");
                for (int i = 0; i < equ.ListOfSubEquipment.Count; i++)
                {
                    AppendHtmlMyTreeView(equ.ListOfSubEquipment[i], ref html, lang);
                }
                html.Append("</div>");
            }
            html.Append("</div>");
        }
        #endregion

        #region CONTENT
        /// <summary>
        /// Find equipment for current path and then append its html view
        /// </summary>
        public void FindEquipmentAndAppendView(Site site, ref StringBuilder html, RequestInfo requestInfo)
        {

            string equPath = requestInfo.EquPath;

            // An empty or null path falls back to the site's own relative path, so a request
            // without a path shows the site root.
            if (string.IsNullOrEmpty(equPath))
            {
                equPath = site.GetRelPath();
            }

            // Only an exact path match is accepted; an unknown path writes the translated "path
            // not found" text instead of any view.
            Equipment equ = site.GetEquipmentByExactPath(equPath);
            if (equ != null)
            {
                AppendEquipmentView(equ, ref html, requestInfo);
            }
            else
            {
                html.Append(CStrGeneric.PathNotFound.Translate(requestInfo.Lang));
            }
        }
        /// <summary>
        /// Versionn with css for page.
        /// Find equipment for current path and then append its html view
        /// </summary>
        public void FindEquipmentAndAppendHtml(Site site, ref StringBuilder html, RequestInfo requestInfo)
        {

            string equPath = requestInfo.EquPath;

            if (string.IsNullOrEmpty(equPath))
            {
                equPath = site.GetRelPath();
            }

            // The lookup matches FindEquipmentAndAppendView. The difference is the menu written
            // above the view and, on failure, the extra line breaks.
            Equipment equ = site.GetEquipmentByExactPath(equPath);
            if (equ != null)
            {
                AddMenuSite(equ, ref html, requestInfo);
                // This "</div>" closes the 'row' div that AddMenuSite opens but leaves open. The
                // view itself then goes into its own 'innercontent' div.
                html.Append("<br/></div>");
                html.Append("<div id=\"innercontent\">");
                AppendEquipmentView(equ, ref html, requestInfo);
                html.Append("</div>");
            }
            else
            {
                html.Append(CStrGeneric.PathNotFound.Translate(requestInfo.Lang));
                html.Append("<br/><br/><br/>");
            }
        }
        /// <summary>
        /// Turns each group of a grouped collection into its own table panel and lays the panels
        /// out in two columns; an empty collection writes only the translated "no information"
        /// text. Each panel id is divuid plus the group string with spaces removed; for example,
        /// "pump_al_" with group "Main Power" gives "pump_al_MainPower".
        /// </summary>
        public void AppendHtmlGroupedTableForSite(SortedK3CollOfElementNameGroupSubGroup groupedCollections, ref StringBuilder html, RequestInfo requestInfo, string divuid, bool editable)
        {
            if (groupedCollections.Count == 0)
            {
                html.Append(CStrGeneric.NoInformationAvailable.Translate(requestInfo.Lang));
                return;
            }
            var list = new List<StringBuilder>();
            // Only the first panel can get a true display flag, and not even that one in the
            // AllTable view; every later panel gets false.
            bool firstOuterPanelToBeDisplayed = requestInfo.EquView != InternalStr.IntStrViews.AllTable;
            foreach (var currentGroup in groupedCollections.Keys)
            {
                // Each group is rendered into its own StringBuilder so
                // IncludeInHtmlBlockWithButtons can replace it with a wrapped copy before it joins
                // the list.
                StringBuilder outPanel = HtmlV2Site.GetGenericElementTable(groupedCollections[currentGroup], new InfoForResponseGeneration { Hash = requestInfo.Hash, AskedFile = requestInfo.AskedFile }, currentGroup, firstOuterPanelToBeDisplayed);
                firstOuterPanelToBeDisplayed = false;

                IncludeInHtmlBlockWithButtons(ref outPanel, currentGroup, divuid + currentGroup.Str.Replace(" ", ""), requestInfo, editable);             
                list.Add(outPanel);
            }

            // The panels keep the key order of the sorted grouped collection when they are split
            // into the two columns.
            HtmlV2Generic.AppendListOfStringBuilderIn2Columns(list, ref html, false);
        }

        #endregion
        /// <summary>
        /// Append the complete html view of the equipment
        /// </summary>
        private void AppendEquipmentView(Equipment equ, ref StringBuilder html, RequestInfo requestInfo)
        {
            // Read permission is checked before any view is chosen, so a user without it sees only
            // the translated "access denied" text, whatever view was asked for.
            if (!equ.IsReadAllowed(requestInfo.User.Id))
            {
                html.Append(CStrGeneric.AccessDenied.Translate(requestInfo.Lang));
                return;
            }

            // Picks the view by comparing EquView with each known view in turn. Every table view
            // uses one pattern: filter that table by the request's group and subgroup, group by
            // group with an empty subgroup, and render through AppendHtmlGroupedTableForSite.
            if (requestInfo.EquView == InternalStr.IntStrViews.Dashboard)
            {
                HtmlV2Site.AppendHtmlMyDashboard(equ, ref html, new InfoForResponseGeneration { Hash = requestInfo.Hash, AskedFile = requestInfo.AskedFile });

            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.DescriptionTable)
            {
                var groupedCollections = equ.TableDescription.FilterBy(requestInfo.Group, requestInfo.Subgroup).GroupByGroupEmptySubGroup();
                // The suffix after Shortname ("_de_", "_al_", "_da_", "_co_", "_con_", "_all_")
                // keeps panel ids of different views apart. The editable flag is the equipment's
                // MustSaveAndLoadConfig, which decides whether panels offer the config-mode
                // button.
                AppendHtmlGroupedTableForSite(groupedCollections, ref html, requestInfo, equ.StdInfo.Shortname + "_de_", equ.EquipmentConfig.MustSaveAndLoadConfig);

            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.AlarmTable)
            {
                //generate  alarms

                var groupedCollections = equ.TableAlarm.FilterBy(requestInfo.Group, requestInfo.Subgroup).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections, ref html, requestInfo, equ.StdInfo.Shortname +"_al_", equ.EquipmentConfig.MustSaveAndLoadConfig);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.EventTable)
            {
                //generate  events
                CollOfElementNameGroupSubGroup events = equ.GetLastEvents(equ.TableEventMaxLength).FilterBy(requestInfo.Group,requestInfo.Subgroup);

                // At most TableEventMaxLength events are taken first and filtered afterwards, so a
                // filter can leave fewer rows than the maximum. The events are then grouped by
                // time period rather than by group.
                SortedK2CollOfElementNameGroupSubGroup groupedEvents = events.SortEventByTimePeriod();

                // Unlike the other tables, all events go into one table with an empty title and a
                // plain block without mode or help buttons.
                StringBuilder divContainer = HtmlV2Site.GetGenericElementTable(groupedEvents, new InfoForResponseGeneration { Hash = requestInfo.Hash, AskedFile = requestInfo.AskedFile }, CStrApi.Empty, true ); 

                HtmlV2Generic.IncludeInHtmlBlock(ref divContainer, "", "");
                html.Append(divContainer);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.DataTable)
            {
                var groupedCollections = equ.TableData.FilterBy(requestInfo.Group, requestInfo.Subgroup).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections, ref html, requestInfo, equ.StdInfo.Shortname +"_da_", equ.EquipmentConfig.MustSaveAndLoadConfig);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.DataRecordTable)
            {
                HtmlV2Site.AppendHtmlMyDataRecords(equ, ref html, new InfoForResponseGeneration { Hash = requestInfo.Hash, AskedFile = requestInfo.AskedFile });
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.ConfigTable)
            {
                var groupedCollections = equ.TableConfig.FilterBy(requestInfo.Group, requestInfo.Subgroup).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections, ref html, requestInfo, equ.StdInfo.Shortname + "_co_", equ.EquipmentConfig.MustSaveAndLoadConfig);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.ControlTable)
            {
                var groupedCollections = equ.TableControl.FilterBy(requestInfo.Group, requestInfo.Subgroup).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections, ref html, requestInfo, equ.StdInfo.Shortname + "_con_", equ.EquipmentConfig.MustSaveAndLoadConfig);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.AllTable)
            {
                // The All view draws its elements through TablesToLookAt.All instead of from one
                // table, then groups them like the single-table views.
                var groupedCollections = CollOfElementNameGroupSubGroup.FilterEquipmentElementBy(equ, requestInfo.Group,requestInfo.Subgroup, TablesToLookAt.All).GroupByGroupEmptySubGroup();
                AppendHtmlGroupedTableForSite(groupedCollections, ref html, requestInfo, equ.StdInfo.Shortname + "_all_", equ.EquipmentConfig.MustSaveAndLoadConfig);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.DescriptionSummary)
            {
                HtmlV2Site.AppendDescriptionSummaryForEqu(equ, ref html, requestInfo.Lang);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.DataSummary)
            {
                HtmlV2Site.AppendDataSummaryForEqu(equ, ref html, requestInfo.Lang);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.ActiveAlarms)
            {
                HtmlV2Site.AppendtTableOfActiveAlarmsForEqu(equ, ref html, requestInfo.Lang);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.LastEvents)
            {
                HtmlV2Site.AppendtTableOfLastEventsForEqu(equ, ref html, requestInfo.Lang);
            }
            else if (requestInfo.EquView == InternalStr.IntStrViews.EquSummary)
            {
                HtmlV2Site.AppendDashboardSummaryForEqu(equ, ref html, new InfoForResponseGeneration { Hash = requestInfo.Hash, AskedFile = requestInfo.AskedFile });
            }
            else 
            {
                // An unknown view is echoed HTML-encoded and untranslated. The message shows
                // requestInfo.View, while the dispatch above compared requestInfo.EquView.
                html.Append("View does not exist: " + WebUtility.HtmlEncode(requestInfo.View));
            }
        }
        /// <summary>
        /// Display the structure above and below a device
        /// </summary>
		private void AddMenuSite(Equipment equ, ref StringBuilder html, RequestInfo requestInfo)
        {
            // This path has the same ParentPath-plus-relative-path form as the left tree. Each tab
            // passes it to ChangeEquPath with its view name as a second argument.
            string equPath = equ.ParentPath + equ.GetRelPath();
            InternalStr viewCurrentUi = requestInfo.EquView;


            html.Append("<div class='row'>");//row
                html.Append("<div class='topcontent'>");// topcontent
                    html.Append("<div class='btn-group btn-group-sm'>"); //group
                    AppendStructure(equ, ref html);
                    html.Append("</div>");

                html.Append("<div class='btn-group pull-right'>"); //group
                // The group filter is left out on the dashboard, and it lists only the groups
                // returned by the non-recursive variant.
                if (viewCurrentUi != InternalStr.IntStrViews.Dashboard)
                {
					AppendComboFilterByGroup(ref html, equ, requestInfo, false);
                }
                html.Append("</div>");
                html.Append("<p><br/></p>");

			    html.Append("<div id='tabs'><ul class='nav nav-tabs'>");
                // A tab gets the active class when it matches the current view. The three-argument
                // TabIsActive also lights up the Description, Alarm, Event, Data, Configuration
                // and Control tabs in the AllTable view, next to the All tab; Dashboard and Record
                // light up only for themselves.
                html.Append("<li" + TabIsActive(viewCurrentUi, InternalStr.IntStrViews.Dashboard) + "><a href=\"Javascript:ChangeEquPath('" + equPath + "','dashboard')\">" + CStrGeneric.Dashboard.Translate(requestInfo.Lang) + "</a></li>");
                html.Append("<li" + TabIsActive(viewCurrentUi, InternalStr.IntStrViews.DescriptionTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + equPath + "','description_table')\">" + CStrGeneric.Description.Translate(requestInfo.Lang) + "</a></li>");
                html.Append("<li" + TabIsActive(viewCurrentUi, InternalStr.IntStrViews.AlarmTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + equPath + "','alarm_table')\">" + CStrGeneric.Alarm.Translate(requestInfo.Lang) + "</a></li>");
                html.Append("<li" + TabIsActive(viewCurrentUi, InternalStr.IntStrViews.EventTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + equPath + "','event_table')\">" + CStrGeneric.Event.Translate(requestInfo.Lang) + "</a></li>");
                html.Append("<li" + TabIsActive(viewCurrentUi, InternalStr.IntStrViews.DataTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + equPath + "','data_table')\">" + CStrGeneric.Data.Translate(requestInfo.Lang) + "</a></li>");
                html.Append("<li" + TabIsActive(viewCurrentUi, InternalStr.IntStrViews.DataRecordTable) + "><a href=\"Javascript:ChangeEquPath('" + equPath + "','data_record_table')\">" + CStrGeneric.Record.Translate(requestInfo.Lang) + "</a></li>");
                html.Append("<li" + TabIsActive(viewCurrentUi, InternalStr.IntStrViews.ConfigTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + equPath + "','config_table')\">" + CStrGeneric.Configuration.Translate(requestInfo.Lang) + "</a></li>");
                html.Append("<li" + TabIsActive(viewCurrentUi, InternalStr.IntStrViews.ControlTable, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + equPath + "','control_table')\">" + CStrGeneric.Control.Translate(requestInfo.Lang) + "</a></li>");
                html.Append("<li" + TabIsActive(viewCurrentUi, InternalStr.IntStrViews.AllTable) + "><a href=\"Javascript:ChangeEquPath('" + equPath + "','all_table')\">" + CStrGeneric.All.Translate(requestInfo.Lang) + "</a></li>");
			    html.Append("</ul></div>");
		
			// Closes 'topcontent' only; the 'row' opened above stays open for the caller to close.
			html.Append("</div>");    
        }
        /// <summary>
        /// Dropdown Menu that shows every group with the corresponding subgroups detected under this eqp
        /// </summary>
		private void AppendComboFilterByGroup(ref StringBuilder html,  Equipment equ, RequestInfo requestInfo, bool recursive)
		{

            // dictOfGroup maps each group to its collection of subgroups, taken from the recursive
            // variant when recursive is true.
            var dictOfGroup = recursive? equ.UiGroupsAndSubGroupsForComboboxStringsRecursivePtr(true):equ.UiGroupsAndSubGroupsForComboboxStringsPtr(true);

            // Both buttons start with the Warning style and the "No ... Filter" labels. They
            // switch to the Minor style only when the requested group, and then the subgroup, is
            // resolved below.
            string classButtonIfNoFilter = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Warning);
		    string classSubButtonIfNoFilter = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Warning);

			string selectName     = "No Group Filter";
		    string selectSubGroup = "No SubGroup Filter";

			IStrPtr groupToFilter = null;
		    IStrPtr subgroupToFilter = null; 
		    // A group name is looked up first among StrPtr strings and then among InternalStr
		    // strings. A subgroup is looked up only when a group was given. A name that resolves
		    // to nothing leaves its filter null, so the button shows as unfiltered.
		    if (requestInfo.Group != "")
			{
		        groupToFilter = StrPtr.FindOrNull(requestInfo.Group);
                if (groupToFilter == null)
		        {
                    groupToFilter = InternalStr.FindOrNull(requestInfo.Group);
		        }
		        if (requestInfo.Subgroup != "")
		        {
                    subgroupToFilter = StrPtr.FindOrNull(requestInfo.Subgroup);
                    if (subgroupToFilter == null)
                    {
                        subgroupToFilter = InternalStr.FindOrNull(requestInfo.Subgroup);
                    }
		        }
			}

			if (groupToFilter != null)
			{
				// The group label is "Filter: " plus the translated group, while the subgroup
				// label is the translated subgroup name alone.
				selectName = "Filter: " + groupToFilter.Translate(requestInfo.Lang);
				classButtonIfNoFilter = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Minor);
			    if (subgroupToFilter != null)
			    {
                    classSubButtonIfNoFilter = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Minor);
					selectSubGroup = subgroupToFilter.Translate(requestInfo.Lang);
			    }
			}


		    html.Append("<div class='btn-group btn-group-sm' id='dropGroup'>" +
                        "<a class='btn " + classButtonIfNoFilter + "' href='Javascript:FilterWithGroupSubgroup(null,null)'>" + selectName + "</a>" +
                        "<button type='button'  class='btn " + classButtonIfNoFilter + " dropdown-toggle' data-toggle='dropdown'>\r\n                <span class='caret'></span>\r\n              </button>");
		    html.Append("<ul class='dropdown-menu' role='menu'>");

            html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(null,null)'>View All - No Filter</a></li>");
		    foreach (IStrPtr groupPtr in dictOfGroup.Keys)
		    {
                if (groupPtr != CStrApi.Empty)
                {
                    html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + JsString(groupPtr.Str) + "\",null)'> -> " + groupPtr.Translate(requestInfo.Lang) + "</a></li>");
                }
		    }

		    html.Append("</ul>");
		    html.Append("</div>");

            // The subgroup dropdown appears only when the resolved group is a key of dictOfGroup
            // and has more than one subgroup entry; a group with a single entry gets no second
            // dropdown.
            if (groupToFilter != null && dictOfGroup.ContainsKey(groupToFilter) && dictOfGroup[groupToFilter].Count>1)
			{
			    html.Append(@"
            <div class='btn-group btn-group-sm' id='dropSubGroup'>
              <a class='btn "+classSubButtonIfNoFilter+@"' href='Javascript:FilterWithGroupSubgroup(""" + JsString(requestInfo.Group) + @""",null)'>" + selectSubGroup + @"</a>" +
                 "<button type='button' class='btn " + classSubButtonIfNoFilter +
                 @" dropdown-toggle' data-toggle='dropdown'>
                <span class='caret'></span>
              </button>");

			    html.Append("<ul class='dropdown-menu' role='menu'>");
			    html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + JsString(requestInfo.Group) + "\",null)'>No Subgroup Filter</a></li>");

			    // As in the group list, empty entries are skipped. Each entry keeps the current
			    // group and sets the subgroup.
			    foreach (IStrPtr subGroupPtr in dictOfGroup[groupToFilter])
			    {
			        if (subGroupPtr != CStrApi.Empty)
			        {
			            html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + JsString(requestInfo.Group) + "\",\"" + JsString(subGroupPtr.Str) + "\")'> -> " + subGroupPtr.Translate(requestInfo.Lang) + "</a></li>");
			        }
			    }

			    html.Append("</ul>");
			    html.Append("</div>");
			}

		}
        internal static string JsString(string value)
        {
            if (value == null)
            {
                return "";
            }
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns the attribute with a leading space so it can follow "&lt;li" directly, or an
        /// empty string so the tag stays "&lt;li&gt;".
        /// </summary>
        private static string TabIsActive(InternalStr str, InternalStr str2)
        {
            if (str == str2)
            {
                return " class=\"active\"";
            }
            return "";
        }
        /// <summary>
        /// A variant that also matches a second view; the tab list uses it for tabs that light up
        /// in the AllTable view too.
        /// </summary>
        private static string TabIsActive(InternalStr str, InternalStr str2, InternalStr str3)
        {
            if (str == str2||str == str3)
            {
                return " class=\"active\"";
            }
            return "";
        }
        /// <summary>
        /// Writes one button group per ancestor, root first. The recursion on ParentEquipment runs
        /// before this equipment's own button is appended, so a chain site, room, pump appears left
        /// to right in that order. Each group links to its equipment by FullPath and, when that
        /// equipment has children, adds a dropdown of its direct sub-equipment.
        /// </summary>
        private static void AppendStructure(Equipment equ, ref StringBuilder html)
        {
            if (equ.ParentEquipment != null)
            {
                AppendStructure(equ.ParentEquipment, ref html);  
            }

            string equPath = equ.FullPath;

            var style = HtmlV2Generic.GetBtnStyleForSeverityType(equ.MyAlarmSeverityType);


            // Unlike the left tree, names here are not translated and carry no short description.
            html.Append(@"
            <div class='btn-group btn-group-sm'>
              <a class='btn "+style+@"' href='Javascript:ChangeEquPath(""" + equPath + @""")'>" + equ.StdInfo.DisplayName + "(" + @equ.Id.ToString(StringMgr.TheCultureInfo) + @")</a>
              ");


            if (equ.ListOfSubEquipment.Count > 0)
            {
                html.Append("<button type='button' class='btn " + style + @" dropdown-toggle' data-toggle='dropdown'>
                <span class='caret'></span>
              </button>");

                html.Append("<ul class='dropdown-menu' role='menu'>");

                foreach (Equipment subEquipment in equ.ListOfSubEquipment)
                {

                    // Child links use ParentPath plus the relative path, while the equipment's own
                    // button above uses FullPath.
                    string subPath = subEquipment.ParentPath + subEquipment.GetRelPath();

                    html.Append("<li><a href='Javascript:ChangeEquPath(\"" + subPath + "\")'>" + subEquipment.StdInfo.DisplayName + " (" + @subEquipment.Id + ")</a></li>");
                }
                html.Append("</ul>");
            }
            html.Append("</div>");
        }
        /// <summary>
        /// Wraps the given content in a panel. The heading holds the translated title, which links
        /// to filtering by that title, plus mode, help and collapse buttons; the body has id divId
        /// and holds the original content. The ref parameter is replaced by the new builder. A null
        /// title or empty divId returns at once, leaving the content unwrapped.
        /// </summary>
        public void IncludeInHtmlBlockWithButtons(ref StringBuilder html,IStrPtr titlePtr,  string divId, RequestInfo requestInfo, bool editable)
        {
            if (titlePtr == null || string.IsNullOrEmpty(divId))
            {
                return;
            }

            StringBuilder divContainer = new StringBuilder("");
            divContainer.Append("<div class = 'panel panel-default'>" );
            divContainer.Append("<div class = \"panel-heading\">");


			divContainer.Append("<h4 class='panel-title'><a href = 'javascript:ViewFilteredElements(\"" + JsString(titlePtr.Str) + "\",null)'>");
            divContainer.Append(titlePtr.Translate(requestInfo.Lang));
			divContainer.Append(@"</a><div class='btn-group btn-group-xs pull-right'>");

            // In any of the three edit modes the edit button is red and leads back to monitoring.
            // The font and home buttons are red in their own mode and then lead back to plain
            // config mode; otherwise they switch into that mode. Outside these modes, only an
            // editable panel gets a button, and it enters config mode.
            if (requestInfo.Mode == "config" || requestInfo.Mode == "rename" || requestInfo.Mode == "config_dashboard")
            {
                divContainer.Append("<a href='Javascript:ModeMonitoring()' class='btn btn-danger'><span class='glyphicon glyphicon-edit'></span></a>");
                if(requestInfo.Mode == "rename")
                {
                    divContainer.Append("<a href='Javascript:ModeConfig()' class='btn btn-danger'><span class='glyphicon glyphicon-font'></span></a>");
                }
                else
                {
                    divContainer.Append("<a href='Javascript:ModeRename()' class='btn btn-default'><span class='glyphicon glyphicon-font'></span></a>");
                }
                if (requestInfo.Mode == "config_dashboard")
                {
                    divContainer.Append("<a href='Javascript:ModeConfig()' class='btn btn-danger'><span class='glyphicon glyphicon-home'></span></a>");
                }
                else
                {
                    divContainer.Append("<a href='Javascript:ModeConfigDashboard()' class='btn btn-default'><span class='glyphicon glyphicon-home'></span></a>");
                }
            }
            else if(editable)
            {
                divContainer.Append("<a href='Javascript:ModeConfig()' class='btn btn-default'><span class='glyphicon glyphicon-edit'></span></a>");
            }
            // The help button toggles: it is red and calls HideHelp while help is on, and uses the
            // info style and calls ShowHelp otherwise.
            if (requestInfo.Help)
            {
                divContainer.Append("<a href='javascript:HideHelp()' class='btn btn-danger'><span class='glyphicon glyphicon-question-sign'></span></a>");
            }
            else
            {
                divContainer.Append("<a href='javascript:ShowHelp()' class='btn btn-info'><span class='glyphicon glyphicon-question-sign'></span></a>");
            }

            // The collapse button passes divId to ReverseDisplay, and the panel body below carries
            // the same id.
            divContainer.Append("<a href=\"javascript:ReverseDisplay('" + divId +"')\" class='btn btn-default'><span class='glyphicon glyphicon-minus'></span></a>");
            
			
			divContainer.Append("</div>");
			divContainer.Append("</h4>");
            divContainer.Append("<div class='clearfix'></div>");


            divContainer.Append("</div>");
            divContainer.Append("<div class ='panel-body' id=\"" + divId + "\">");
            // Appending the old builder copies its content into the new one before html is
            // reassigned to the new builder.
            divContainer.Append(html);
            divContainer.Append("</div>");

            divContainer.Append("</div>");

            html = divContainer;
        }

        /// <summary>
        /// Renders the site through HtmlV2 with the request converted by ToResponseInfo, instead of
        /// through this class's own methods.
        /// </summary>
        private void AppendSiteHtml(ref StringBuilder html, RequestInfo info)
        {
            HtmlV2.FindEquipmentAndAppendHTML(CompasGlobals.Site, ref html, ToResponseInfo(info));
        }


        private void AppendSiteView(ref StringBuilder html, RequestInfo info)
        {
            // The view-only counterpart of AppendSiteHtml, also handled by HtmlV2.
            HtmlV2.FindEquipmentAndAppendView(CompasGlobals.Site, ref html, ToResponseInfo(info));
        }

        /// <summary>
        /// The request as the site page reads it: its parameters, file, login and user id (0, full
        /// access, where the request carries no user, as the running server when web security is off).
        /// </summary>
        private static InfoForResponseGeneration ToResponseInfo(RequestInfo info)
        {
            // A null Login becomes an empty string, and FormatIsXls is copied into formatIsXls.
            return new InfoForResponseGeneration
            {
                Hash = info.Hash,
                AskedFile = info.AskedFile,
                AskedFileWithPath = info.AskedFileWithPath,
                formatIsXls = info.FormatIsXls,
                Login = info.Login ?? "",
                AuthID = info.User != null ? info.User.Id : 0
            };
        }


        private void AppendLeftMenuForRequest(ref StringBuilder html, RequestInfo info)
        {
            // Draws the left tree for a request, taking the user and language from it.
            AppendLeftMenu(ref html, info.User, true, info.Lang); 
        }
    }
}
