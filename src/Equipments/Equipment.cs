/*
 * Turns one equipment's state into HTML fragments for the embedded web server. It renders a
 * recursive tree view of this equipment and its sub-equipment, a right-floated help/rename menu,
 * and tables of alarms, events, descriptions, data, configurations and controls. Every Append
 * method writes into a StringBuilder owned by the caller and passed by ref. Most of them hand row
 * building to CompasMonitoringGlobals.HtmlGenerator, then wrap the result with
 * HtmlGenerator.IncludeInHtmlBlock, either once for all rows (group "*") or once per group. Link
 * targets come from ParentPath + GetRelPath(), and GetMyParentPathForWeb walks the ParentEquipment
 * chain upward to build an ancestor prefix string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Elements;
using ZalmeMex.Strings;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;
using ZalmeMex.WebSrv.Content;
using ZalmeMex.Equipments.Parts;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
    using CStr = ZalmeMex.Strings.CStr;
    /// <summary>
    /// Abstract base class of all Compas Equipment
    /// </summary>
    public abstract partial class Equipment : IDevice
    {
        #region variables

        /// <summary>
        /// Null for a top-level equipment. GetMyParentPathForWeb climbs this chain until it reaches
        /// a null parent, and the parent's StdInfo and Id supply each step of the prefix.
        /// </summary>
        public Equipment ParentEquipment;
        
        ///<summary>
        ///Reference the proxy object linked to this device.
        ///</summary>
        public ProxyEquipment Proxy;
        
        /// <summary>
        /// Must be set before any rendering. DisplayName is the translated label in the tree view.
        /// Shortname prefixes the grouped block ids and the parent path strings, and the value "dc"
        /// turns on the hidden ung field in the alarm tables.
        /// </summary>
        public EquStdInfo StdInfo;
        
        public string SNMPRelOid;
        
        private EquipmentConfig _equipmentConfig;
        
        /// <summary>
        /// If the equipment is just a fake when parameters are wrong (not created)
        /// </summary>
        public bool IsFake;
        
        /// <summary>
        /// to supervise the output from the protocol that are in table mode.
        /// </summary>
        public List<ZalmeMex.Elements.ElementDataRecord> TableDataRecords;
        
        private SomeEnum.Status _status;
        
        /// <summary>
        /// Chooses the background colour of this equipment's tree-view link while Present is true.
        /// Critical and Major both give red, Minor a darker yellow, Warning a light yellow, and any
        /// other value light grey.
        /// </summary>
        public SomeEnum.SeverityType MyAlarmSeverityType;
        
        public int MyAlarmSeverityLevel;
        
        /// <summary>
        /// Five permission slots. Every read slot starts out true, while every write slot starts
        /// out false because a new bool array is zero-filled.
        /// </summary>
        protected bool[] AllowedReadUsers = new bool[] { true, true, true, true, true };
        protected bool[] AllowedWriteUsers = new bool[5];
        
        protected bool SeeParentForSecurity;

        // List of Ip address to send trap (more than one can be specify)
        public string TrapTargetIPs = "inherit";
        
        // Severity minimum that will provoke a new trap (if XML alarm definition include "sendtrap")
        public SomeEnum.SeverityType MinimalSeverityForTraps;
        
        public bool EquipmentSendTraps = true;
        
        // Post XML
        public bool EquipmentPostXML = true;
        
        public bool NewEventsToPostToPrimary;

        public bool NewEventsToPostToSecondary;

        public bool NewEventsToSendByMail;

        public bool NeedRefreshSub = false;

        /// <summary>
        /// Upper bound on how many events AppendHtmlMyEvents asks GetLastEvents for, so the events
        /// table shows at most 100 rows unless this is changed.
        /// </summary>
        public uint _tableEventMaxLength = 100;

        public bool AutoRemoveIfAbsent = false;
        private Dictionary<string, IEntry> _entries = new Dictionary<string, IEntry>();
        /// <summary>
        /// Selects how the tree view draws this equipment. When true, the link gets a severity
        /// background colour; when false, the link is struck through and has no colour.
        /// </summary>
        public bool Present = true;
        public int MyLevel;
        private uint _id;
        private bool _mustBeRemoved;
        public string CustomerDescription = "undefined";
        public string CustomerReference = "undefined";
        public uint PlcDataNum = 0;
        public uint PlcAlarmNum = 0;
        /// <summary>
        /// Starts out empty, so a newly built equipment has no children to nest in the tree view.
        /// </summary>
        private List<Equipment> _listOfSubEquipment = new List<Equipment>();

        /// <summary>
        /// Every table method except AppendHtmlMyAlarmsManual, AppendHtmlMyEvents and
        /// AddTopShowMenu calls HtmlGenerator through this reference, so it has to be assigned
        /// before those methods run.
        /// </summary>
        public CompasGlobals CompasMonitoringGlobals;

        public bool IncludeSeverityOfChilds = false;

        // holds the Equipment status and information status (depend on StdInfo)
        public Dictionary<uint, SensorsAndActuators> DicoOfSensorsAndActuators;

        private PartsCollectionEquipment m_Parts;

        private PartElementsRange m_CustomPartElementsIdRange;

        /// <summary>
        /// Within this file the suffix is appended only in the javascript branches of
        /// AppendHtmlMyTreeView. Plain index2.html links never show the short description.
        /// </summary>
        public string ShortDescriptionIfExist
        {
            get
            {
                // Gives "" when there is no proxy (an equipment reloaded from devices.xml before its
                // device is seen again) or no short description, otherwise " - " followed by it, so
                // the result can be appended straight after the display name.
                string shortDescription = Proxy == null ? "" : Proxy.MyShortDescription();
                if (shortDescription != "")
                {
                    return " - " + shortDescription;
                }

                return "";
            }
        }

        #endregion

        #region Tool functions

        /// <summary>
        /// Writes a &lt;ul&gt;&lt;li&gt; for this equipment and recurses into each child before
        /// closing the &lt;/li&gt;&lt;/ul&gt;, so the children's lists nest inside this item. For
        /// example, a parent with two children yields
        /// &lt;ul&gt;&lt;li&gt;parent&lt;ul&gt;&lt;li&gt;child1&lt;/li&gt;&lt;/ul&gt;&lt;ul&gt;&lt;li&gt;child2&lt;/li&gt;&lt;/ul&gt;&lt;/li&gt;&lt;/ul&gt;.
        /// Each label is the translated display name followed by the Id in parentheses.
        /// </summary>
        public void AppendHtmlMyTreeView(ref StringBuilder html, bool javascript, string lang)
        {
            // The same path string serves both link styles: it is the first argument of
            // GetContentHTML in JavaScript mode, and the path query parameter of index2.html
            // otherwise.
            string fullpath = ParentPath + GetRelPath();

            if (Present)
            {
                string style;
                // Critical and Major share red, so the colour alone cannot tell those two
                // severities apart.
                switch (MyAlarmSeverityType)
                {
                    case SomeEnum.SeverityType.Critical:
                        style = "rgb(255, 0, 0)"; // red
                        break;
                    case SomeEnum.SeverityType.Major:
                        style = "rgb(255, 0, 0)";
                        break;
                    case SomeEnum.SeverityType.Minor:
                        style = "rgb(255, 204, 51)"; // yellow
                        break;
                    case SomeEnum.SeverityType.Warning:
                        style = "rgb(255, 255, 51)";
                        break;
                    default:
                        style = "#DCDCDC";
                        break;
                }

                // JavaScript mode loads the content in place through GetContentHTML with a second
                // argument of 5 and adds ShortDescriptionIfExist. The other branch navigates to
                // index2.html and leaves the short description off.
                if (javascript)
                {
                    html.Append("<ul>" + "<li>" + "<a style=\"background-color: " + style + "\" href=\"Javascript:GetContentHTML('" + fullpath + "',5)\">" +
                    CStr.Translate(StdInfo.DisplayName, lang) + " (" + Id.ToString(CompasStaticVars.TheCultureInfo) + ")" + ShortDescriptionIfExist + "</a>");
                }
                else
                {
                    html.Append("<ul>" + "<li>" + "<a style=\"background-color: " + style + "\" href=\"index2.html?path=" + fullpath + "\">" +
                                CStr.Translate(StdInfo.DisplayName, lang) + " (" + Id.ToString(CompasStaticVars.TheCultureInfo) + ")" +"</a>");
                }
            }
            else
            {
                // An absent equipment keeps the same link targets but is drawn with line-through
                // instead of a severity colour.
                if (javascript)
                {
                    html.Append("<ul>" + "<li>" + "<a style=\"text-decoration:line-through;\" href=\"Javascript:GetContentHTML('" + fullpath + "',5)\">" + 
                    CStr.Translate(StdInfo.DisplayName, lang) + " (" + Id.ToString(CompasStaticVars.TheCultureInfo) + ")" + ShortDescriptionIfExist + "</a>");
                }
                else
                {
                    html.Append("<ul>" + "<li>" + "<a style=\"text-decoration:line-through;\" href=\"index2.html?path=" + fullpath + "\">" +
                                CStr.Translate(StdInfo.DisplayName, lang) + " (" + Id.ToString(CompasStaticVars.TheCultureInfo) + ")" + "</a>");
                }
            }

            // Recursion depth equals the depth of the sub-equipment tree, and children appear in
            // list order.
            for (int i = 0; i < ListOfSubEquipment.Count; i++)
            {
                ListOfSubEquipment[i].AppendHtmlMyTreeView(ref html, javascript, lang);
            }
            
            // The closing tags come only after all children are appended, so the nested lists stay
            // inside this list item.
            html.Append("</li>");
            html.Append("</ul>");
        }

        /// <summary>
        /// The menu is written first, so it appears even when the alarm table is empty and the
        /// method returns early. In ungrouped mode, one untitled block holds every alarm. In
        /// grouped mode, each entry of TableAlarm.Groups gets its own titled block.
        /// </summary>
        public void AppendHtmlMyAlarms(ref StringBuilder html, bool grouped, bool configMode, bool onlyActive, bool javascript, string lang)
        {
            AddTopShowMenu(ref html);

            if (TableAlarm.Count == 0)
            {
                html.Append(CStr.Translate("No alarm to display", lang));
                return;
            }

            // Only the equipment whose Shortname is exactly "dc" passes true for the hidden ung
            // field. Every other Shortname passes false.
            bool hiddenFieldUng = StdInfo.Shortname == "dc"; // show ung
            
                if (!grouped)
                {
                    // Group "*" is passed to request the whole table, and the wrapping block gets
                    // an empty title and an empty id.
                    StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableAlarm(TableAlarm, "*", ParentPath + GetRelPath(),
                                                                                                  configMode, javascript, lang, onlyActive, hiddenFieldUng);
                    HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                    html.Append(html_temp);
                }
                else
                {
                    List<string> groups = TableAlarm.Groups;
                    foreach (string group in groups)
                    {
                        StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableAlarm(TableAlarm, @group,
                                                                                                      ParentPath + GetRelPath(),
                                                                                                      configMode, javascript,
                                                                                                      lang, onlyActive,
                                                                                                      hiddenFieldUng);
                        string groupTranslated = group;
                        // An empty group name is relabelled only when other groups exist. For
                        // example, groups ["", "Power"] give blocks titled "No Group" and "Power",
                        // while a lone [""] keeps an empty title and the id Shortname + "_al_".
                        if (groupTranslated == "" && groups.Count > 1)
                        {
                            groupTranslated = "No Group";
                        }
                        // The block id is the Shortname, "_al_", and the group label with its
                        // spaces removed, e.g. "No Group" becomes Shortname_al_NoGroup.
                        HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(groupTranslated, lang), 2, StdInfo.Shortname + "_al_" + groupTranslated.Replace(" ", ""));
                        html.Append(html_temp);
                    }
                }
            
        }

        /// <summary>
        /// Builds the table directly rather than through HtmlGenerator, with no grouping or links.
        /// Each alarm row shows Id, translated Name, untranslated Help, severity as type plus level
        /// such as "Major(3)", and set/clear delays such as "5/10". Cells use th elements
        /// throughout.
        /// </summary>
        public void AppendHtmlMyAlarmsManual(ref StringBuilder html, string lang)
        {
            if (TableAlarm.Count == 0)
            {
                html.Append(CStr.Translate("No alarm to display", lang));
                return;
            }

            html.Append("<table class=\"centered-table\" summary=\"alarm table\">");

            html.Append("<tr>");
            html.Append("<th class=\"line_title\">" + CStr.Translate("ID", lang) + "</th>");
            html.Append("<th class=\"line_title\">" + CStr.Translate("Name", lang) + "</th>");
            html.Append("<th class=\"line_title\">" + CStr.Translate("Description", lang) + "</th>");
            html.Append("<th class=\"line_title\">" + CStr.Translate("Default Severity", lang) + "</th>");
            html.Append("<th class=\"line_title\">" + CStr.Translate("Default Set/Clear Delay", lang) + "</th>");
            html.Append("</tr>");

            for (int i = 0; i < TableAlarm.Count; i++)
            {
                html.Append("<tr>");
                html.Append("<th class=\"cell_center\">" + TableAlarm[i].Id + "</th>");
                html.Append("<th class=\"cell_center\">" + CStr.Translate(TableAlarm[i].Name, lang) + "</th>");
                html.Append("<th class=\"cell_center\">" + TableAlarm[i].Help + "</th>");
                html.Append("<th class=\"cell_center\">" + SomeEnum.SeverityTypeToString(TableAlarm[i].SeverityType) + "(" + TableAlarm[i].SeverityLevel + ")</th>");
                html.Append("<th class=\"cell_center\">" + TableAlarm[i].DelaySet + "/" + TableAlarm[i].DelayClear + "</th>");
                html.Append("</tr>");
            }
            html.Append("</table>");
        }

        /// <summary>
        /// Fetches at most _tableEventMaxLength recent events and emits one row per event, in the
        /// order GetLastEvents returns them.
        /// </summary>
        public void AppendHtmlMyEvents(ref StringBuilder html, string lang)
        {
             List<ElementEvent> events = GetLastEvents(_tableEventMaxLength);

            if (events.Count == 0)
            {
                html.Append(CStr.Translate("No Event To Display", lang));
                return;
            }
            
            html.Append("<table class=\"centered-table\" summary=\"description table\">");

            html.Append("<tr>");
            html.Append("<th class=\"line_name\">" + CStr.Translate("ID", lang) + "</th>");
            html.Append("<th class=\"line_name\">" + CStr.Translate("DateTime", lang) + "</th>");
            html.Append("<th class=\"line_name\">" + CStr.Translate("Severity", lang) + "</th>");
            html.Append("<th class=\"line_name\">" + CStr.Translate("Event", lang) + "</th>");
            html.Append("</tr>");

            for (int i = 0; i < events.Count; i++)
            {
                html.Append("<tr>");
                html.Append("<th class=\"cell_left\">" + events[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
                // The "u" format gives the universal sortable pattern yyyy-MM-dd HH:mm:ssZ, so the
                // times sort correctly as text.
                html.Append("<th class=\"cell_left\">" + events[i].Time.ToString("u") + "</th>");
                // The severity is turned into text first and then translated. The event name comes
                // from the event's own NameTranslation for the requested language.
                html.Append("<th class=\"cell_left\">" + CStr.Translate(SomeEnum.SeverityTypeToString(events[i].TheEventSeverityType), lang) + "</th>");
                html.Append("<th class=\"cell_left\">" + events[i].NameTranslation(lang) + "</th>");
                html.Append("</tr>");
            }

            html.Append("</table>");
        }

        /// <summary>
        /// Unlike the alarm, data, configuration and control variants, the empty-table message does
        /// not return, so the ungrouped or grouped blocks are still built after it. Grouped blocks
        /// here get titles but empty ids.
        /// </summary>
        public void AppendHtmlMyDescriptionManual(ref StringBuilder html, bool grouped, string lang)
        {
            if (TableDescription.Count == 0)
            {
                html.Append(CStr.Translate("No description to display", lang));
            }

            if (!grouped)
            {
                StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableDescriptionManual(TableDescription, "*", lang);
                HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                html.Append(html_temp);
            }
            else
            {
                List<string> groups = TableDescription.Groups;
                foreach (string group in groups)
                {
                    StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableDescriptionManual(TableDescription, @group, lang);
                    HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(@group, lang), 2, "");
                    html.Append(html_temp);
                }
            }
        }

        /// <summary>
        /// Works on any collection of name/group/subgroup elements and passes this equipment's path
        /// so the generated rename rows can address it. Like the manual description method, it
        /// writes the empty message and then still builds the blocks.
        /// </summary>
        public void AppendHtmlMyTableRename(CollectionOfElements<IElementNameGroupSubGroupWithDefault> coll, ref StringBuilder html, bool grouped, string lang)
        {
            if (coll.Count == 0)
            {
                html.Append(CStr.Translate("Empty Table", lang));
            }

            if (!grouped)
            {
                StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableNameGroupSubgroupRename(coll, "*", ParentPath + GetRelPath(), lang);
                HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                html.Append(html_temp);
            }
            else
            {
                List<string> groups = coll.Groups;
                foreach (string group in groups)
                {
                    StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableNameGroupSubgroupRename(coll, @group, ParentPath + GetRelPath(), lang);
                    HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(@group, lang), 2, "");
                    html.Append(html_temp);
                }
            }
        }

        /// <summary>
        /// Writes a right-floated div with two JavaScript links, GetHelp and GetRename.
        /// AppendHtmlMyAlarms and AppendHtmlMyDescription call it before their empty-table check,
        /// while AppendHtmlMyDatas, AppendHtmlMyConfigs and AppendHtmlMyControls call it only after
        /// confirming the table has rows.
        /// </summary>
        public void AddTopShowMenu(ref StringBuilder html)
        {
            html.Append("<div style=\"float: right\">");
            html.Append("<a href=\"javascript:GetHelp()\">Show Help</a>");
            html.Append("&nbsp;&nbsp;");
            html.Append("<a href=\"javascript:GetRename()\">Rename Tool</a>");
            html.Append("</div>");
        }

        /// <summary>
        /// Shows the menu, then the description table through GetTableDescription with the path,
        /// config mode and JavaScript flag. Grouped block ids take the form Shortname + "_d_" +
        /// group without spaces, and an empty table still reaches the block building below the
        /// message.
        /// </summary>
        public void AppendHtmlMyDescription(ref StringBuilder html, bool grouped, bool configMode, bool javascript, string lang)
        {
            AddTopShowMenu(ref html);

            if (TableDescription.Count == 0)
            {
                html.Append(CStr.Translate("No description to display", lang));
            }

            if (!grouped)
            {
                StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableDescription(TableDescription, "*", ParentPath + GetRelPath(), configMode, javascript, lang);
                HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                html.Append(html_temp);
            }
            else
            {
                List<string> groups = TableDescription.Groups;
                foreach (string group in groups)
                {
                    StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableDescription(TableDescription, @group, ParentPath + GetRelPath(), configMode, javascript, lang);
                    HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(group, lang), 2, StdInfo.Shortname + "_d_" + group.Replace(" ", ""));
                    html.Append(html_temp);
                }
            }
        }
        
        /// <summary>
        /// To display a "regular" equipment  i.e. to display the equipment part inside the the Web server
        /// </summary>
        public void AppendHtmlMyDatasManual(ref StringBuilder html, bool grouped, string lang)
        {
            if (TableData.Count == 0)
            {
                html.Append(CStr.Translate("No data to display", lang));
                return;
            }
    
            if (!grouped)
            {
                StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableDataManual(TableData, "*", lang);
                HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                html.Append(html_temp);
            }
            else
            {
                // Groups by runs of adjacent rows. The while loop advances i to the last row of
                // the current run, one block is emitted, and the for loop's i++ moves to the first
                // row of the next run. For groups A,A,B,A, this builds blocks for A, B and then A
                // again, because only adjacent rows merge.
                for (int i = 0; i < TableData.Count; i++)
                {
                    string grName = TableData[i].Group;
                    bool found = true;
                    while (found)
                    {
                        if (TableData.Count > i + 1)
                            if (TableData[i + 1].Group == grName)
                                i++;
                            else
                                found = false;
                        else
                            found = false;
                    }
                    StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableDataManual(TableData, grName, lang);
                    HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(grName, lang), 2,
                                                        StdInfo.Shortname + "_da_" + grName.Replace(" ", ""));
                    html.Append(html_temp);
                }
            }
        }

        /// <summary>
        /// Returns before the menu when there is no data, so an empty table shows only the message.
        /// GetTableData receives no path, config mode or JavaScript flag, unlike the configuration
        /// and control tables.
        /// </summary>
        public void AppendHtmlMyDatas(ref StringBuilder html, bool grouped, string lang)
        {
            if (TableData.Count == 0)
            {
                html.Append(CStr.Translate("No data to display", lang));
                return;
            }

            AddTopShowMenu(ref html);

            if (!grouped)
            {
                StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableData(TableData, "*", lang);
                HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                html.Append(html_temp);
            }
            else
            {
                // Here the groups come from TableData.Groups, not from row runs as in
                // AppendHtmlMyDatasManual, so the two methods can lay out blocks differently for
                // the same table.
                List<string> groups = TableData.Groups;
                foreach (string group in groups)
                {
                    StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableData(TableData, group, lang);
                    HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(group, lang), 2,
                                                        StdInfo.Shortname + "_da_" + group.Replace(" ", ""));
                    html.Append(html_temp);
                }
            }
        }
        
        public void AppendHtmlMyConfigsManual(ref StringBuilder html, bool grouped, string lang)
        {
            // Records which group names have already produced a block. The run scan below can meet
            // the same group again after a different group, and this list stops a second block
            // from being built.
            List<string> alreadyDone = new List<string>();

            if (TableConfig.Count == 0)
            {
                html.Append(CStr.Translate("No configuration to display", lang));
                return;
            }

            if (!grouped)
            {
                StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableConfigurationManual(TableConfig, "*", lang);
                HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                html.Append(html_temp);
            }
            else
            {
                // Same adjacent-run scan as in AppendHtmlMyDatasManual. For groups A,A,B,A, the
                // final A run is skipped by the alreadyDone check, so only blocks A and B are
                // built.
                for (int i = 0; i < TableConfig.Count; i++)
                {
                    string grName = TableConfig[i].Group;
                    bool found = true;
                    while (found)
                    {
                        if (TableConfig.Count > i + 1)
                            if (TableConfig[i + 1].Group == grName)
                                i++;
                            else
                                found = false;
                        else
                            found = false;
                    }
                    if (!alreadyDone.Contains(grName))
                    {
                        StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableConfigurationManual(
                            TableConfig, grName, lang);
                        HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(grName, lang), 2,
                                                         StdInfo.Shortname + "_c_" + grName.Replace(" ", ""));
                        alreadyDone.Add(grName);
                        html.Append(html_temp);
                    }
                }
            }
        }

        /// <summary>
        /// Passes configmode and javascript through to GetTableConfiguration, together with the
        /// path. Grouped block ids use Shortname + "_c_" + group without spaces, the same prefix as
        /// the manual variant.
        /// </summary>
        public void AppendHtmlMyConfigs(ref StringBuilder html, bool grouped, bool configmode, bool javascript, string lang)
        {
            if (TableConfig.Count == 0)
            {
                html.Append(CStr.Translate("No configuration to display", lang));
                return;
            }

            AddTopShowMenu(ref html);

            if (!grouped)
            {
                StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableConfiguration(TableConfig, "*", ParentPath + GetRelPath(), configmode,
                                                        javascript, lang);
                HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                html.Append(html_temp);
            }
            else
            {
                List<string> groups = TableConfig.Groups;
                foreach (string group in groups)
                {
                    StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableConfiguration(TableConfig, @group, ParentPath + GetRelPath(),
                                                                                                          configmode, javascript, lang);
                    HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(@group, lang), 2,
                                                        StdInfo.Shortname + "_c_" + group.Replace(" ", ""));
                    html.Append(html_temp);
                }
            }
        }
        
        ///<summary>
        ///Safe copy-paste of AppendHtmlMyControls
        ///</summary>
        public void AppendHtmlMyControlsManual(ref StringBuilder html, bool grouped, bool javascript, string lang)
        {
            if (TableControl.Count == 0)
            {
                html.Append(CStr.Translate("No Control functions to display", lang));
                return;
            }

            if (!grouped)
            {
                StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableControlManual(TableControl, "*", lang);
                HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                html.Append(html_temp);
            }
            else
            {
                // Uses the adjacent-run scan with no alreadyDone list, so a group that reappears
                // after another group gets a second block. For groups A,B,A, this gives blocks A,
                // B, A.
                for (int i = 0; i < TableControl.Count; i++)
                {
                    string grName = TableControl[i].Group;
                    bool found = true;
                    while (found)
                    {
                        if (TableControl.Count > i + 1)
                            if (TableControl[i + 1].Group == grName)
                                i++;
                            else
                                found = false;
                        else
                            found = false;
                    }
                    StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableControlManual(TableControl, grName, lang);
                    HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(grName, lang), 2,
                                                        StdInfo.Shortname + "_co_" + grName.Replace(" ", ""));
                    html.Append(html_temp);
                }
            }
        }

        ///<summary>
        ///To display a "regular" equipment  i.e. to display the equipment part inside the the Web server
        ///</summary>
        public void AppendHtmlMyControls(ref StringBuilder html, bool grouped, bool javascript, string lang)
        {
            if (TableControl.Count == 0)
            {
                html.Append(CStr.Translate("No Control functions to display", lang));
                return;
            }
            
            AddTopShowMenu(ref html);

            if (!grouped)
            {
                StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableControl(TableControl, "*", ParentPath + GetRelPath(), javascript, lang);
                HtmlGenerator.IncludeInHtmlBlock(ref html_temp, "", 2, "");
                html.Append(html_temp);
            }
            else
            {
                List<string> groups = TableControl.Groups;
                foreach (string group in groups)
                {
                    StringBuilder html_temp = CompasMonitoringGlobals.HtmlGenerator.GetTableControl(TableControl, @group, ParentPath + GetRelPath(), javascript, lang);
                    HtmlGenerator.IncludeInHtmlBlock(ref html_temp, CStr.Translate(@group, lang), 2,
                                                        StdInfo.Shortname + "_co_" + group.Replace(" ", ""));
                    html.Append(html_temp);
                }
            }
        }

        // used for getting a proper string to send for AlarmTraps.
        public string GetMyParentPathForWeb()
        {
            // Stays empty for a top-level equipment, which therefore gets no prefix.
            string s = "";
            if (ParentEquipment != null)
            {
                // Each ancestor contributes "Shortname(Id) - ", with the Id formatted using the
                // shared culture.
                s = ParentEquipment.StdInfo.Shortname + "(" + ParentEquipment.Id.
                                                                   ToString(CompasStaticVars.TheCultureInfo) + ") - ";
                // The ancestors' part is prepended, so the result reads from the root down. For
                // example, an equipment under shelf(4), itself under rack(1), gets "rack(1) -
                // shelf(4) - ".
                if (ParentEquipment.ParentEquipment != null)
                    s = ParentEquipment.GetMyParentPathForWeb() + s;
            }
            return s;
        }
        #endregion
    }
}
