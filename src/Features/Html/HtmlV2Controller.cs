/*
 * Renders the HTML for the controller section of the web interface in two ways.
 * AppendControllerView answers a single named view. It matches the request's view string against a
 * table of view names, built once in the static constructor, and appends the StringBuilder
 * returned by the delegate registered for that name; most delegates only forward to a generator
 * elsewhere. AppendController builds a full tab page: a tab bar, then one body chosen by the
 * request's subpage, such as site shortcut buttons, the table of renamed parameters, license
 * blocks or session data. Both write into a builder owned by the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.Files;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Collections;
using ZalmeMex.Entry;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.Html
{
    public static class HtmlV2Controller
    {

        #region Html Controller View

        /// <summary>
        /// Maps each view name to its renderer. It is filled once in the static constructor and
        /// read by AppendControllerView, which compares the text of each key with the requested
        /// view instead of doing a key lookup.
        /// </summary>
        public static readonly Dictionary<IStrPtr, StringBuilderForView> ControllerViewsDelegates;
        /// <summary>
        /// One cached delegate field per view. Each is set during the static constructor and holds
        /// the same delegate that the table stores for its view.
        /// </summary>
        private static StringBuilderForView bootloaderStatusView;
        private static StringBuilderForView canBusInformationView;
        private static StringBuilderForView can0OpenNodesView;
        private static StringBuilderForView can1OpenNodesView;
        private static StringBuilderForView availableUpgradesView;
        private static StringBuilderForView uploadBootloaderFileView;
        private static StringBuilderForView equipmentsInAlarmView;
        private static StringBuilderForView allActiveAlarmsView;
        private static StringBuilderForView lastEventsView;
        private static StringBuilderForView rs485InformationView;
        private static StringBuilderForView ethernetView;

        /// <summary>
        /// Shape of every view renderer: it reads what it needs from the globals and the request
        /// and returns a new builder for the caller to append. Several renderers ignore the request
        /// argument.
        /// </summary>
        public delegate StringBuilder StringBuilderForView(CompasGlobals compasGlobals, RequestInfo requestInfo);

        /// <summary>
        /// Runs once, before the first use of the class. Dictionary.Add throws on a key already
        /// present, so two view names that compare equal under the key type's equality would make
        /// the type initializer fail and leave the whole class unusable. In each line, the ??
        /// assigns the field while it is still null and then uses it as the value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static HtmlV2Controller()
        {
            ControllerViewsDelegates = new Dictionary<IStrPtr, StringBuilderForView>();            
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.BootloaderStatus,      bootloaderStatusView ?? (bootloaderStatusView = AppendBootloaderStatus));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.CanBusInformation,     canBusInformationView ?? (canBusInformationView = AppendCanBusInformation));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.CanOpenNodes0,         can0OpenNodesView ?? (can0OpenNodesView = AppendCan0OpenNodes));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.CanOpenNodes1,         can1OpenNodesView ?? (can1OpenNodesView = AppendCan1OpenNodes));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.CanAvailableUpgrades,  availableUpgradesView ?? (availableUpgradesView = AppendAvailableUpgrades));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.UploadBootloaderFile,  uploadBootloaderFileView ?? (uploadBootloaderFileView = AppendInputFileForBootloader));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.EquipmentsWithActiveAlarms, equipmentsInAlarmView ?? (equipmentsInAlarmView = AppendTableOfAllEquipmentsInAlarm));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.AllActiveAlarms,       allActiveAlarmsView ?? (allActiveAlarmsView = AppendTableOfAallActiveAlarms));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.LastEventsSummary,     lastEventsView ?? (lastEventsView = AppendTableOfLastEvents));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.Rs485Information,      rs485InformationView ?? (rs485InformationView = AppendRs485Information));
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.EthernetDevices,       ethernetView ?? (ethernetView = AppendEthernet));

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendBootloaderStatus(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Returns the bootloader's own status HTML; the request is not read.
            return compasGlobals.CanBootloader.GetHtmlBootloaderStatusInfoV2();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendCanBusInformation(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Only the physical CAN channels reach the generator, not the rest of the CAN manager.
            return HtmlForCANGenerator.GetHtmlCANInfoV2(compasGlobals.CanMgr.PhysicalCANChannels);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendCan0OpenNodes(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Same generator as the bus 1 view; the argument 0u selects bus index 0.
            return HtmlForCanDevicesGenerator.GetHtmlCANOpenInfoV2(compasGlobals, 0u);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendCan1OpenNodes(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Passes 1u where the bus 0 view passes 0u; otherwise identical.
            return HtmlForCanDevicesGenerator.GetHtmlCANOpenInfoV2(compasGlobals, 1u);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendAvailableUpgrades(CompasGlobals compasGlobals, RequestInfo info)
        {
            // The upgrade listing is built from the whole globals object; no request data is
            // needed.
            return HtmlForCanDevicesGenerator.GetHtmlForAvailableUpgrades(compasGlobals);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendInputFileForBootloader(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Returns the upload form for a bootloader file; neither argument is read.
            return HtmlForCanDevicesGenerator.GetBootloaderUploadFile();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendTableOfAllEquipmentsInAlarm(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Passes the site together with the request language, so the table text follows the
            // language chosen by the request.
            return HtmlV2.AppendtTableOfAllEquipmentInAlarm(compasGlobals.Site, info.Lang);
        }
       
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendTableOfAallActiveAlarms(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Same site and language arguments as the equipment alarm view, handed to the
            // active-alarm table builder.
            return HtmlV2.AppendtTableOfAllActiveAlarms(compasGlobals.Site, info.Lang);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendTableOfLastEvents(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Also driven by the site and the request language only.
            return HtmlV2.AppendTableOfLastEvents(compasGlobals.Site, info.Lang);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendRs485Information(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Only the serial manager's RS485 device dictionary reaches the generator.
            return HtmlForDeviceGenerator.GetHmltForRs485SerialDevices(compasGlobals.SerialMgr.DicoRs485SerialDevice);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static StringBuilder AppendEthernet(CompasGlobals compasGlobals, RequestInfo info)
        {
            // Only the Ethernet device manager's device dictionary reaches the generator.
            return HtmlForEthernetGenerator.GetHtmlEthernetInfo(compasGlobals.EthDevMgr.DicoEthDevice);
        }

        /// <summary>
        /// Converts any value to text with the invariant culture, so numbers keep a '.' decimal
        /// separator whatever the thread culture. It then escapes characters such as &amp;, &lt;,
        /// &gt; and quotes, including the single quote, so the result fits inside the single-quoted
        /// href attributes built below. A null value becomes an empty string.
        /// </summary>
        private static string HtmlEncode(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Wraps the user guide list in a Bootstrap container and row. The ref only lets this
        /// method append to the caller's builder; the reference itself is never replaced.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AppendUserGuides(ref StringBuilder html)
        {
            html.Append("<div class ='container'><div class = 'row'>");
            html.Append(PellaNors.HmtlListOfTableEntriesV2());
            html.Append("</div></div>");
        }

        /// <summary>
        /// The change log writes straight into the caller's builder between the opening and closing
        /// divs, so this order of the three calls keeps its markup inside the row.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AppendChangelog(ref StringBuilder html)
        {
            html.Append("<div class ='container'><div class = 'row'>");
            Compas.ChangeLog.Changes.AppendChangesHtml(html);
            html.Append("</div></div>");
        }

        /// <summary>
        /// Builds the renaming subpage: a help block first, then one table per equipment. Each
        /// table lists every element whose name, group or subgroup differs from its default, with
        /// inline edit inputs. Rows are collected in a buffer for each equipment, and an equipment
        /// whose buffer stays empty gets no table at all.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AppendRenaming(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            // html2 first holds the help text, which IncludeInHtmlBlock wraps in place through ref
            // before it is appended; the variable is then reused for rows.
            StringBuilder html2 = new StringBuilder();
            html2.Append("<p>This menu contains all parameters that have been renamed inside your configuration.</p>"
                + "<p>If you want to rename another parameter, follow the procedure below: "
                + "<ul><li>Navigate to the parameter</li>"
                + "<li>Click on the edit icon (<a href=\"#\" class=\"btn btn-xs btn-default\">"
                + "<span class=\"glyphicon glyphicon-edit\"></span></a>)</li>"
                + "<li>Click on the rename icon (<a href=\"#\" class=\"btn btn-xs btn-default\">"
                + "<span class=\"glyphicon glyphicon-font\"></span></a>)</li>"
                + "<li>Rename the desired field and save by clicking on this button (<a href=\"#\" class=\"btn btn-xs btn-default\">"
                + "<span class=\"glyphicon glyphicon-ok\"></span></a>)</li></ul> </p>"
                );
            HtmlV2Generic.IncludeInHtmlBlock(ref html2, "Help", "info_renaming", HtmlV2Generic.BootstrapSeverity.Default);
            html.Append(html2);

            // Loop variables declared once and reassigned for each element.
            SortedK3CollOfElementNameGroupSubGroup globalKsCollection;
            SortedK1CollOfElementNameGroupSubGroup groupCourtCollection;
            CollOfElementNameGroupSubGroup groupRecordsCollection;
            String path;
            ILinkableToEquipment elementWithPath;
            String labelDefName;
            String labelDefGroup;
            String labelDefSubGroup;
            String id;
            String eventHandlerAttr;
            String labelName;
            IHelp helpableElt;

            foreach (Equipment equ in compasMonitoringGlobals.SiteMgr.DicoEquipments)
            {
                // Takes every element table except events for this equipment, with empty filter
                // strings. It then nests them by group, subgroup and name, so the rows come out in
                // that sorted order.
                globalKsCollection = CollOfElementNameGroupSubGroup.FilterEquipmentElementBy(equ, "", "", TablesToLookAt.AllButEvent).GroupByGroupEmptySubGroup();
                // A fresh row buffer for each equipment; its length later decides whether this
                // equipment gets a table.
                html2 = new StringBuilder();
                foreach (KeyValuePair<IStrPtr, SortedK2CollOfElementNameGroupSubGroup> groupKValCol in globalKsCollection)
                {
                    foreach (IStrPtr subGroupPtr in groupKValCol.Value.Keys)
                    {
                        groupCourtCollection = groupKValCol.Value[subGroupPtr];
                        foreach (IStrPtr namePtr in groupCourtCollection.Keys)
                        {
                            groupRecordsCollection = groupCourtCollection[namePtr];
                            foreach (ElementNameGroupSubgroup elt in groupRecordsCollection)
                            {
                                // if no custom strings, continue to next item
                                if ((elt.NamePtr.Str == elt.DefaultStrings.NameDef.Str) &&
                                    (elt.GroupPtr.Str == elt.DefaultStrings.GroupDef.Str) &&
                                    (elt.SubgroupPtr.Str == elt.DefaultStrings.SubGroupDef.Str))
                                {
                                    continue;
                                }

                                // Elements that cannot reach their equipment have no path for the
                                // edit call, so they are skipped.
                                if (!(elt is ILinkableToEquipment))
                                    continue;

                                elementWithPath = (ILinkableToEquipment)elt;
                                // Absolute path of the owning equipment, the root of every edit
                                // URL built below.
                                path = elementWithPath.Equip.GetAbolutePath();
                                // The default labels stay empty unless the element exposes its
                                // defaults through the interface checked next.
                                labelDefName = "";
                                labelDefGroup = "";
                                labelDefSubGroup = "";

                                if (elt is IElementWithDefaultValues)
                                {
                                    labelDefName = ((IElementWithDefaultValues)elt).DefaultStrings.NameDef.Str;
                                    labelDefGroup = ((IElementWithDefaultValues)elt).DefaultStrings.GroupDef.Str;
                                    labelDefSubGroup = ((IElementWithDefaultValues)elt).DefaultStrings.SubGroupDef.Str;
                                }

                                // Each row has seven cells: the id, then the default and current
                                // value for name, group and subgroup in turn.
                                html2.Append("<tr>");

                                /*** ID ***/
                                html2.Append("<td>" + elt.SuffixId + "</td>");

                                /*** Default name ***/
                                html2.Append("<td>" + labelDefName + "</td>");

                                /*** Same level menu for edition of name ***/
                                html2.Append("<td>");
                                // The DOM id ties the input to its handler. For an element named
                                // alarm with Id 5 it is alarm_name_5, and the handler reads that
                                // input's value through the same id.
                                id = elt.ElementName.Str + "_name_" + elt.Id.ToString(CultureInfo.InvariantCulture);
                                // With path /site/equ1 and the same element, the URL passed to
                                // ModifyValueWithReturn is /site/equ1/alarm_table/alarm/5/name,
                                // where the last segment names the field. The Id here is formatted
                                // with StringMgr.TheCultureInfo, while the DOM id uses the
                                // invariant culture.
                                eventHandlerAttr = "ModifyValueWithReturn('" + path + "/" + elt.ElementName.Str + "_table/" + elt.ElementName.Str + "/" + elt.Id.ToString(StringMgr.TheCultureInfo) + "/name',document.getElementById('" + id + "').value,'" + id + "','')";
                                labelName = elt.NamePtr.Str;
                                // The input starts with the current, possibly renamed, name.
                                html2.Append(HtmlV2Generic.InputModifyGroup(id, eventHandlerAttr, labelName));
                                html2.Append("</td>");

                                /*** Default group ***/
                                html2.Append("<td>" + labelDefGroup + "</td>");

                                /*** Same level menu for edition of group ***/
                                html2.Append("<td>");
                                // Same pattern as the name cell, with _group_ in the id and /group
                                // at the end of the URL.
                                id = elt.ElementName.Str + "_group_" + elt.Id.ToString(CultureInfo.InvariantCulture);
                                eventHandlerAttr = "ModifyValueWithReturn('" + path + "/" + elt.ElementName.Str + "_table/" + elt.ElementName.Str + "/" + elt.Id.ToString(StringMgr.TheCultureInfo) + "/group',document.getElementById('" + id + "').value,'" + id + "','')";
                                labelName = elt.GroupPtr.Str;
                                html2.Append(HtmlV2Generic.InputModifyGroup(id, eventHandlerAttr, labelName));
                                html2.Append("</td>");

                                /*** Default subgroup ***/
                                html2.Append("<td>" + labelDefSubGroup + "</td>");

                                /*** Same level menu for edition of subgroup ***/
                                html2.Append("<td>");
                                // The subgroup cell follows the same pattern and ends the URL with
                                // /subgroup.
                                id = elt.ElementName.Str + "_subgroup_" + elt.Id.ToString(CultureInfo.InvariantCulture);
                                eventHandlerAttr = "ModifyValueWithReturn('" + path + "/" + elt.ElementName.Str + "_table/" + elt.ElementName.Str + "/" + elt.Id.ToString(StringMgr.TheCultureInfo) + "/subgroup',document.getElementById('" + id + "').value, '" + id + "','')";
                                labelName = elt.SubgroupPtr.Str;
                                html2.Append(HtmlV2Generic.InputModifyGroup(id, eventHandlerAttr, labelName));
                                html2.Append("</td>");
                                html2.Append("</tr>");

                                // When help is requested, an extra row after the data row carries
                                // the element's help text in the request language. Elements
                                // without IHelp get no such row.
                                if (requestInfo.Help)
                                {
                                    helpableElt = elt as IHelp;
                                    if (helpableElt != null)
                                    {
                                        html2.Append("<tr><td colspan='3' class='td-help'/><td colspan='5' class='td-help'><span class='glyphicon glyphicon-question-sign'></span><em> " + helpableElt.Help.Translate(requestInfo.Lang) + "</em></td></tr>");
                                    }
                                }
                            }
                        }
                    }
                }

                // The header and body are built only when at least one row was written for this
                // equipment.
                if (html2.Length > 0)
                {
                    StringBuilder sb;
                    sb = new StringBuilder();
                    sb.Append("<table class=\"table table-striped table-condensed table-responsive\"><thead>");
                    sb.Append("<tr><th>Id</th>");
                    sb.Append("<th>Name Default</th>");
                    sb.Append("<th>Name</th>");
                    sb.Append("<th>Group Default</th>");
                    sb.Append("<th>Group</th>");
                    sb.Append("<th>Subgroup Default</th>");
                    sb.Append("<th>Subgroup</th></tr></thead><tbody>");
                    sb.Append(html2);
                    sb.Append("</tbody></table>");

                    // The block title joins the translated display name, the numeric id in
                    // parentheses and any short description. The full path is passed as the
                    // block's identifier.
                    HtmlV2Generic.IncludeInHtmlBlock(ref sb, equ.StdInfo.DisplayName.Translate(requestInfo.Lang) + " (" + equ.Id.ToString(StringMgr.TheCultureInfo) + ")" + EquHtmlHelper.ShortDescriptionIfExist(equ), equ.FullPath);
                    html.Append(sb);
                }
            }
        }

        #endregion
        

        /// <summary>
        /// Finds the renderer whose key text equals the requested view name, using the ordinal,
        /// case-sensitive string ==. It appends that renderer's output and stops at the first
        /// match. A view name not in the table appends the plain text View Does Not Exist instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AppendControllerView(CompasGlobals compasGlobals, ref StringBuilder html, RequestInfo requestInfo)
        {
            foreach (IStrPtr iview in ControllerViewsDelegates.Keys)
            {
                if (iview.Str == requestInfo.View)
                {
                    // The delegate builds its own builder; only its content is copied into html.
                    html.Append(ControllerViewsDelegates[iview](compasGlobals, requestInfo));
                    return;
                }
            }

            html.Append("View Does Not Exist");
        }


       


        /// <summary>
        /// Writes a container holding two rows: the tab bar, built from the current subpage and
        /// language, then the body for that subpage. The subpage string picks exactly one branch. A
        /// missing or empty subpage shows the general tab, and an unknown one shows Subpage Not
        /// Found. Every branch appends inside the second row, which the final line closes together
        /// with the container.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AppendController(ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasMonitoringGlobals)
        {
            //--------------------------------------------------------------
            // Controller Tabs
            //--------------------------------------------------------------
            html.Append("<div class ='container'>");
            html.Append("<div class ='row'>");
            HtmlV2.AppendControllerTabs(ref html, requestInfo.SubPage, requestInfo.Lang);
            html.Append("</div>");
            html.Append("<div class ='row'>");
            // Null or empty counts as general, so the bare controller page lands on the shortcuts.
            if (string.IsNullOrEmpty(requestInfo.SubPage) || (requestInfo.SubPage == "general"))
            {
                //--------------------------------------------------------------
                // General tab of Controller with shorcuts to user manuals
                //--------------------------------------------------------------
                Dictionary<IStrPtr, List<IStrPtr>> groupAndSubGroupAssocList = compasMonitoringGlobals.Site.UiGroupsAndSubGroupsForComboboxStringsPtr;
                string path = compasMonitoringGlobals.Site.GetAbolutePath();


                StringBuilder html2 = new StringBuilder();
                foreach (IStrPtr group in groupAndSubGroupAssocList.Keys)
                {
                    /**********************************************/
                    /*** For site - Add group buttons             */
                    /**********************************************/
                    if (group != CStr.CStrGeneral.Empty)
                    {
                        /* <div class='col-md-2'> */
                        html2.Append("<div class='col-md-2'>");
                        // Group button link to the site's all_table view. The path, the group's
                        // untranslated string and the language are HTML-encoded before being
                        // placed in the single-quoted href. The button text is the group
                        // translated into the request language.
                        html2.Append("<a class='btn btn-warning btn-block' href = 'index.html?page=site&amp;equPath=" + HtmlEncode(path) + "&amp;view=all_table&amp;group=" + HtmlEncode(group.Str) + "&lang=" + HtmlEncode(requestInfo.Lang) +"'>");
                        html2.Append(HtmlEncode(group.Translate(requestInfo.Lang)));
                        html2.Append("</a>");

                        // Subgroup buttons sit under their group's button in the same column. The
                        // empty subgroup is skipped, just as the empty group is.
                        foreach (IStrPtr subGroup in groupAndSubGroupAssocList[group])
                        {
                            if (subGroup != CStr.CStrGeneral.Empty)
                            {
                                // Same link as the group button with an extra subgroup parameter
                                // carrying the subgroup's untranslated string.
                                html2.Append("<a class='btn btn-success btn-sm btn-block' href = 'index.html?page=site&amp;equPath=" + HtmlEncode(path) + "&amp;view=all_table&amp;group=" + HtmlEncode(group.Str) + "&amp;subgroup=" + HtmlEncode(subGroup.Str) + "&lang=" + HtmlEncode(requestInfo.Lang) + "'>");
                                html2.Append(HtmlEncode(subGroup.Translate(requestInfo.Lang)));
                                html2.Append("</a>");
                            }
                        }
                        html2.Append("<p><br/></p>");
                        html2.Append("</div>");
                    }
                }

                // The whole set of columns is wrapped in one titled block, even when no group
                // produced a button.
                HtmlV2Generic.IncludeInHtmlBlock(ref html2, "Shortcut To Controller Features (Managed at site level)", "Shortcuts");
                html.Append(html2);
            }
            else if (requestInfo.SubPage == "renaming")
            {
                // Renaming writes straight into html, including its own help block and its tables
                // for each equipment.
                AppendRenaming(ref html, requestInfo, compasMonitoringGlobals);
            }
            else if (requestInfo.SubPage == "upgrade")
            {
                //--------------------------------------------------------------
                // Display upgrade tab
                //--------------------------------------------------------------
                html.Append(RemoteFileManager.GetUpgradeController(compasMonitoringGlobals));
            }
            else if (requestInfo.SubPage == "user_guides")
            {
                AppendUserGuides(ref html);
            }
            else if (requestInfo.SubPage == "changelog")
            {
                AppendChangelog(ref html);
            }
            else if (requestInfo.SubPage == "ftp_server")
            {
                //--------------------------------------------------------------
                // Display FTP server tab
                //--------------------------------------------------------------
                html.Append(FtpServerManager.GetManagerHtml(compasMonitoringGlobals));
            }
            else if (requestInfo.SubPage == "web_server_usage")
            {
                //--------------------------------------------------------------
                // Session Summary
                //--------------------------------------------------------------
                StringBuilder html2 = compasMonitoringGlobals.WebServer.GetWebUserInfosHtmlTable(requestInfo.Lang);
                // The session table comes already built from the web server; it is only wrapped
                // and appended here.
                HtmlV2Generic.IncludeInHtmlBlock(ref html2, "Session Summary", "session");
                html.Append(html2);
            }
            else if (requestInfo.SubPage == "license")
            {
                //--------------------------------------------------------------
                // License Summary
                //--------------------------------------------------------------
                StringBuilder html2 = new StringBuilder("");
                // Three license blocks in fixed order: enabled options, license files on flash
                // with the current MAC address in the title, and the upload form for a new key.
                // html2 is replaced before each block, so each wrap covers only its own content.
                compasMonitoringGlobals.MyLicense.AppendSummaryToHtml(html2);
                HtmlV2Generic.IncludeInHtmlBlock(ref html2, "License Options Enabled", "licenseSum");
                html.Append(html2);

                //--------------------------------------------------------------
                // Files on flash
                //--------------------------------------------------------------
                html2 = new StringBuilder("");
                compasMonitoringGlobals.MyLicense.AppendFilesToHtml(html2);
                HtmlV2Generic.IncludeInHtmlBlock(ref html2, "License Files on Flash  - Actual MAC is " + compasMonitoringGlobals.NetworkConfig.MacAddressString, "licenseOnFlash");
                html.Append(html2);


                //--------------------------------------------------------------
                // Upload new key
                //--------------------------------------------------------------
                html2 = compasMonitoringGlobals.MyLicense.GetLicenseUploadFile();
                HtmlV2Generic.IncludeInHtmlBlock(ref html2, "Upload new License", "licenseUpload");
                html.Append(html2);
            }
            else
            {
                //--------------------------------------------------------------
                // All other tabs missing
                //--------------------------------------------------------------
                html.Append("Subpage Not Found");
            }

            // Closes the body row opened before the branch and the container opened first; every
            // branch, including the not-found text, ends up inside them.
            html.Append("</div></div>");
        }
    }
}
