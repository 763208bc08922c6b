/*
 * Builds the HTML for the controller part of the web interface and appends it to a StringBuilder
 * supplied by the caller. Views that have their own generator are kept in a static dictionary of
 * delegates, filled once by the static constructor. AppendControllerView runs the delegate whose
 * key text matches the requested view. AppendController draws the tab bar and then picks one
 * section from the requested sub page: group shortcut buttons, the renaming tables, upgrade, user
 * guides, changelog, FTP, web usage or license. The renaming section walks every equipment and
 * lists only the elements whose name, group or subgroup differ from their defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.ChangeLog;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Files;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.OperatingSystem;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    public static class HtmlV2Controller 
    {
                
        /// <summary>
        /// Each view builds and returns its own StringBuilder, and the caller appends that result
        /// into the page, so a view never writes into the page directly.
        /// </summary>
        public delegate StringBuilder StringBuilderForView(CompasGlobals compasGlobals, InfoForResponseGeneration info);
        /// <summary>
        /// Keys are IStrPtr instances, but AppendControllerView matches them by their Str text, so
        /// the dictionary's own hashing plays no part in finding a view.
        /// </summary>
        public static readonly Dictionary<IStrPtr, StringBuilderForView> ControllerViewsDelegates = new();   
 
        /// <summary>
        /// Runs once, before the first use of any static member. Dictionary.Add throws on a
        /// duplicate key, and that would make the type initializer fail, so every view key listed
        /// here must be distinct.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static HtmlV2Controller() {
            #region Build Dictionary
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.BootloaderStatus, GetBootloaderStatus);
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.CanBusInformation, GetCanInformation);
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.CanOpenNodes0, GetCanOpenNodes0);
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.CanOpenNodes1, GetCanOpenNodes1);
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.CanAvailableUpgrades, GetHtmlForAvailableUpgrades);
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.UploadBootloaderFile, GetBootloaderUploadFile);
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.EquipmentsWithActiveAlarms, GetHtmlAllEquipmentWithActiveAlarms);
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.AllActiveAlarms, GetHtmlAllActiveAlarms);
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.LastEventsSummary, GetHtmlAllLastEventSummary);
            ControllerViewsDelegates.Add(InternalStr.IntStrViews.Rs485Information, GetHtmlForRs485SerialDevice);
            #endregion
        }

        private static StringBuilder GetBootloaderStatus(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return compasGlobals.CANChannel.m_Bootloader.GetHtmlBootloaderStatusInfoV2();
        }

        private static StringBuilder GetCanInformation(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return HtmlForCANGenerator.GetHtmlCANInfo(compasGlobals.PhysicalCANChannels);
        }

        /// <summary>
        /// Same generator as GetCanOpenNodes1; only the channel index differs, 0 here.
        /// </summary>
        private static StringBuilder GetCanOpenNodes0(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return HtmlForCanDevicesGenerator.GetHtmlCANOpenInfoV2(compasGlobals, 0);
        }

        private static StringBuilder GetCanOpenNodes1(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return HtmlForCanDevicesGenerator.GetHtmlCANOpenInfoV2(compasGlobals, 1);
        }

        private static StringBuilder GetHtmlForAvailableUpgrades(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return HtmlForCanDevicesGenerator.GetHtmlForAvailableUpgrades(compasGlobals);
        }

        /// <summary>
        /// Both parameters are ignored; the upload form does not depend on site state or language.
        /// </summary>
        private static StringBuilder GetBootloaderUploadFile(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return HtmlForCanDevicesGenerator.GetBootloaderUploadFile();
        }

        private static StringBuilder GetHtmlAllEquipmentWithActiveAlarms(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return HtmlV2.AppendtTableOfAllEquipmentInAlarm(compasGlobals.Site, info.Lang);
        }

        private static StringBuilder GetHtmlAllActiveAlarms(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return HtmlV2.AppendtTableOfAllActiveAlarms(compasGlobals.Site, info.Lang);
        }

        private static StringBuilder GetHtmlAllLastEventSummary(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return HtmlV2.AppendTableOfLastEvents(compasGlobals.Site, info.Lang);
        }

        private static StringBuilder GetHtmlForRs485SerialDevice(CompasGlobals compasGlobals, InfoForResponseGeneration info)
        {
            return HtmlForDeviceGenerator.GetHmltForRs485SerialDevices(compasGlobals.Devices.DicoRs485SerialDevice);
        }

        /// <summary>
        /// Formats with the invariant culture so numbers do not pick up locale separators, then
        /// URL-encodes the text. For example, "Pump A&amp;B" becomes "Pump+A%26B", which keeps the
        /// value from splitting the query string.
        /// </summary>
        private static string QueryValue(object value)
        {
            return WebUtility.UrlEncode(Convert.ToString(value, CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Wraps the user guide entries in a Bootstrap container and row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendUserGuides(ref StringBuilder html)
        {
            html.Append("<div class ='container'><div class = 'row'>");
            html.Append(PellaNors.HmtlListOfTableEntriesV2());
            html.Append("</div></div>");
        }

        /// <summary>
        /// Changes writes straight into html, between the container and row tags opened and closed
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendChangelog(ref StringBuilder html)
        {
            html.Append("<div class ='container'><div class = 'row'>");
            Changes.AppendChangesHtml(html);
            html.Append("</div></div>");
        }


        /// <summary>
        /// Appends a help block, then one table per equipment that has renamed elements. Each row
        /// holds inline inputs that call ModifyValueWithReturn to change the name, group or
        /// subgroup of one element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendRenaming(ref StringBuilder html, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals)
        {
            //Help
            var sb = new StringBuilder();            
            sb.Append("<p>This menu contains all parameters that have been renamed inside your configuration.</p>");
            sb.Append("<p>If you want to rename another parameter, follow the procedure below: ");
            sb.Append(@"<ul><li>Navigate to the parameter</li><li>Click on the edit icon (<a href=""#"" class=""btn btn-xs btn-default""><span class=""glyphicon glyphicon-edit""></span></a>)</li><li>Click on the rename icon (<a href=""#"" class=""btn btn-xs btn-default""><span class=""glyphicon glyphicon-font""></span></a>)</li><li>Rename the desired field and save by clicking on this button (<a href=""#"" class=""btn btn-xs btn-default""><span class=""glyphicon glyphicon-ok""></span></a>)</li></ul> </p>");

            // IncludeInHtmlBlock takes sb by ref, so sb is appended only after the call returns
            // with the wrapped content.
            HtmlV2Generic.IncludeInHtmlBlock(ref sb, "Help","info_renaming", HtmlV2Generic.BootstrapSeverity.Default);
            html.Append(sb);

            //Equipments table           
            foreach (Equipment equ in compasMonitoringGlobals.Devices.DicoEquipments.Values)
            {
                // Empty filter strings with AllButEvent gather the equipment's elements from every
                // table except the event table. The result is three levels of nested dictionaries
                // that end in lists of elements.
                var groupedElements = CollOfElementNameGroupSubGroup.FilterEquipmentElementBy(equ, "","", TablesToLookAt.AllButEvent).GroupByGroupEmptySubGroup();
                // A fresh builder for each equipment, so its length later shows whether this
                // equipment produced any row.
                sb = new StringBuilder();
                //Loop on groups
                foreach (var keyValuePairGroup in groupedElements) {
                    //Loop on subgroups
                    foreach (IStrPtr sG in keyValuePairGroup.Value.Keys) { 
                        var subGroupElements = keyValuePairGroup.Value[sG];
                        foreach (IStrPtr gp in subGroupElements.Keys)
                        {
                            var listOfElements = subGroupElements[gp];
                            foreach (ElementNameGroupSubgroup element in listOfElements) {
                                string elementType, elementName, elementGroup, id;
                                // A row is only emitted when at least one of the three current
                                // strings differs from its default. An element that still has all
                                // three defaults is left out.
                                if (element.NamePtr.Str != element.DefaultStrings.NameDef.Str
                                    || element.GroupPtr.Str != element.DefaultStrings.GroupDef.Str
                                    || element.SubgroupPtr.Str != element.DefaultStrings.SubGroupDef.Str)
                                {
                                    // Elements that do not implement ILinkableToEquipment are
                                    // skipped even if they were renamed, because the edit path is
                                    // built from their equipment.
                                    if (element is ILinkableToEquipment linkable)
                                    {
                                        //Display data
                                        string elenentAbosutePath = linkable.Equip.GetAbolutePath();
                                        // These stay empty, leaving the default columns blank,
                                        // when the element does not implement
                                        // IElementWithDefaultValues.
                                        elementType = "";
                                        elementName = "";
                                        elementGroup = "";
                                        if (element is IElementWithDefaultValues withDefaults)
                                        {
                                            // The variables feed the Name Default, Group Default
                                            // and Subgroup Default columns in that order, which
                                            // matches the header built further down.
                                            elementType = withDefaults.DefaultStrings.NameDef.Str;
                                            elementName = withDefaults.DefaultStrings.GroupDef.Str;
                                            elementGroup = withDefaults.DefaultStrings.SubGroupDef.Str;
                                        }

                                        sb.Append("<tr>");                                        
                                        sb.Append("<td>" + element.SuffixId + "</td>");//ID
                                        sb.Append("<td>" + elementType + "</td>");
                                        sb.Append("<td>");//Set the name
                                        // The DOM id joins element name, field and id, formatted
                                        // with the invariant culture. For ElementName "ana" and Id
                                        // 12 it is "ana_name_12". The same id is read back by
                                        // getElementById in the script below.
                                        id = element.ElementName.Str+"_name_"+element.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                        // The script sends the input's current value to
                                        // "<equipment path>/ana_table/ana/12/name" for the example
                                        // above. The id in this path is formatted with
                                        // CompasStaticVars.TheCultureInfo, not with the invariant
                                        // culture used for the DOM id.
                                        var instJs = "ModifyValueWithReturn('" + elenentAbosutePath + "/" + element.ElementName.Str + "_table/"+ element.ElementName.Str+"/" + element.Id.ToString(Monitoring.CompasStaticVars.TheCultureInfo) +  "/name',document.getElementById('" +id+ "').value,'"+id+"','')";
                                        // The current, possibly renamed, name is passed as the
                                        // third argument of InputModifyGroup.
                                        var cancelJs = element.NamePtr.Str;
                                        sb.Append(HtmlV2Generic.InputModifyGroup( id,  instJs,  cancelJs));
                                        sb.Append("</td>");
                                        

                                        sb.Append("<td>" + elementName + "</td>");
                                        sb.Append("<td>");//Set the group
                                        // Same pattern as the name cell, with the "_group_" id and
                                        // the "/group" path segment.
                                        id = element.ElementName.Str + "_group_" + element.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                        instJs = "ModifyValueWithReturn('" + elenentAbosutePath + "/" + element.ElementName.Str + "_table/" + element.ElementName.Str + "/" + element.Id.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + "/group',document.getElementById('" + id + "').value,'" + id + "','')";
                                        cancelJs = element.GroupPtr.Str;
                                        sb.Append(HtmlV2Generic.InputModifyGroup(id, instJs, cancelJs));
                                        sb.Append("</td>");


                                        sb.Append("<td>" + elementGroup + "</td>");
                                        sb.Append("<td>");//Set the subgroup
                                        // Same pattern again for the subgroup, with the
                                        // "_subgroup_" id and the "/subgroup" path segment.
                                        id = element.ElementName.Str + "_subgroup_" + element.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                        instJs = "ModifyValueWithReturn('" + elenentAbosutePath + "/" + element.ElementName.Str + "_table/" + element.ElementName.Str + "/" + element.Id.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + "/subgroup',document.getElementById('" + id + "').value, '" + id + "','')";
                                        cancelJs = element.SubgroupPtr.Str;
                                        sb.Append(HtmlV2Generic.InputModifyGroup(id, instJs, cancelJs));
                                        sb.Append("</td>");


                                        sb.Append("</tr>");
                                        // A help row is added only when the request asks for help
                                        // and the element implements IHelp; its text is translated
                                        // into the request language.
                                        if (true == info.Help) //Append help if exist
                                        {
                                            if (element is IHelp helpElement)
                                                sb.Append("<tr><td colspan='3' class='td-help'/><td colspan='5' class='td-help'><span class='glyphicon glyphicon-question-sign'></span><em> " + helpElement.Help.Translate(info.Lang) + "</em></td></tr>");
                                        }
                                    }
                                }
                            }                         
                        }
                    }
                }
                // An equipment with no renamed element produces no table and no block at all.
                if (sb.Length > 0)
                {
                    var sb2 = new StringBuilder();
                    sb2.Append("<table class=\"table table-striped table-condensed table-responsive\"><thead>");
                    sb2.Append("<tr><th>Id</th>");
                    sb2.Append("<th>Name Default</th>");
                    sb2.Append("<th>Name</th>");
                    sb2.Append("<th>Group Default</th>");
                    sb2.Append("<th>Group</th>");
                    sb2.Append("<th>Subgroup Default</th>");
                    sb2.Append("<th>Subgroup</th></tr></thead><tbody>");
                    sb2.Append(sb);
                    sb2.Append("</tbody></table>");
                    // The block title is the translated display name, then the equipment id in
                    // parentheses, then the short description if there is one. The equipment's
                    // full path is used as the block identifier.
                    HtmlV2Generic.IncludeInHtmlBlock(ref sb2, StrPtr.Translate(equ.StdInfo.DisplayName, info.Lang) + " (" + equ.Id.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + ")" + EquHtmlHelper.ShortDescriptionIfExist(equ), equ.FullPath);
                    html.Append(sb2);
                }
            }

        }

        /// <summary>
        /// Looks for the view with a linear scan that compares each key's Str with info.View. The
        /// comparison is ordinal and case-sensitive, and the first match wins. The early return
        /// means "View Does Not Exist" is written only when no key matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendControllerView(CompasGlobals compasGlobals, ref StringBuilder html, InfoForResponseGeneration info)
        {
            foreach (IStrPtr viewKey in ControllerViewsDelegates.Keys)
            {
                if (viewKey.Str == info.View)
                {
                    html.Append(ControllerViewsDelegates[viewKey](compasGlobals, info));
                    return;
                }
            }
            html.Append("View Does Not Exist");
        }

        /// <summary>
        /// Opens a container, writes the tab row, then fills a second row with the section chosen
        /// by info.SubPage. An unknown value writes "Subpage Not Found" into the same row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendController(ref StringBuilder html, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals)
        {
            html.Append("<div class ='container'>");
            html.Append("<div class ='row'>");
            HtmlV2.AppendControllerTabs(ref html, info.SubPage,info.Lang);
            html.Append("</div>");
            html.Append("<div class ='row'>");
            // A null or empty sub page is treated the same as "general".
            if (string.IsNullOrEmpty(info.SubPage) ||  ("general" == info.SubPage)) //General
            {
                // Keys are the site's main groups; each maps to its list of subgroups.
                Dictionary<IStrPtr, List<IStrPtr>> groupsAndSubGroups = compasMonitoringGlobals.Site.UiGroupsAndSubGroupsForComboboxStringsPtr(true);
                string siteNamePath = compasMonitoringGlobals.Site.GetAbolutePath();
                var sb = new StringBuilder();
                foreach (IStrPtr mainGroup in groupsAndSubGroups.Keys)
                {
                    // The entry equal to CStr.Gen.Empty gets no column and no button.
                    if (mainGroup != CStr.Gen.Empty)
                    {
                        sb.Append("<div class='col-md-2'>");
                        //Main Group    
                        sb.Append("<a class='btn btn-warning btn-block' href = 'index.html?page=site&amp;equPath=" + QueryValue(siteNamePath) + "&amp;view=all_table&amp;group=" + QueryValue(mainGroup.Str) + "&lang=" + QueryValue(info.Lang) + "'>");
                        sb.Append(mainGroup.Translate(info.Lang));
                        sb.Append("</a>");//End main              
                        foreach (IStrPtr subgroup in groupsAndSubGroups[mainGroup])
                        {
                            // Subgroups equal to CStr.Gen.Empty are skipped in the same way as
                            // main groups.
                            if (subgroup != CStr.Gen.Empty)
                            {
                                //SubGroup
                                sb.Append("<a class='btn btn-success btn-sm btn-block' href = 'index.html?page=site&amp;equPath=" + QueryValue(siteNamePath) + "&amp;view=all_table&amp;group=" + QueryValue(mainGroup.Str) + "&amp;subgroup=" + QueryValue(subgroup.Str) + "&lang=" + QueryValue(info.Lang) + "'>");
                                sb.Append(subgroup.Translate(info.Lang));
                                sb.Append("</a>");
                                //End SUbGroup
                            }
                        }
                        // Adds vertical space below each column of buttons.
                        sb.Append("<p><br/></p>");

                        sb.Append("</div>");//End Column
                    }
                }
                // The whole grid of columns is wrapped in one block, and then that block is
                // appended.
                HtmlV2Generic.IncludeInHtmlBlock(ref sb, "Shortcut To Controller Features (Managed at site level)", "Shortcuts");
                html.Append(sb);
            }
            else if ("renaming" == info.SubPage)
            {
                AppendRenaming(ref html, info, compasMonitoringGlobals);
            }
            else if ("upgrade" == info.SubPage)
            {
                // The upgrade page is built entirely by RemoteFileManager from the globals.
                html.Append(RemoteFileManager.GetUpgradeController(compasMonitoringGlobals));
            }
            else if ("user_guides" == info.SubPage)
            {
                AppendUserGuides(ref html);
            }
            else if ("changelog" == info.SubPage)
            {
                AppendChangelog(ref html);
            }
            else if ("ftp_server" == info.SubPage)
            {
                html.Append(FtpServerManager.GetManagerHtml(compasMonitoringGlobals));
            }
            else if ("web_server_usage" == info.SubPage)
            {
                // The session table comes back as a builder, is wrapped in a block by ref, and is
                // then appended.
                var sb2 = compasMonitoringGlobals.Webserver.GetWebUserInfosHtmlTable(info.Lang);
                HtmlV2Generic.IncludeInHtmlBlock(ref sb2, "Session Summary", "session");
                html.Append(sb2);
            }
            else if ("license" == info.SubPage)
            {
                // The license page is three separate blocks: enabled options, license files on
                // flash, and the upload form.
                var licenseSummary = new StringBuilder("");
                compasMonitoringGlobals.MyLicense.AppendSummaryToHtml(licenseSummary);
                HtmlV2Generic.IncludeInHtmlBlock(ref licenseSummary, "License Options Enabled", "licenseSum");
                html.Append(licenseSummary);
                var licenseFiles = new StringBuilder("");
                compasMonitoringGlobals.MyLicense.AppendFilesToHtml(licenseFiles);
                // The title shows the current MAC address read from the network connection.
                HtmlV2Generic.IncludeInHtmlBlock(ref licenseFiles, "License Files on Flash  - Actual MAC is " + compasMonitoringGlobals.NetConnection.MacAddressString, "licenseOnFlash");
                html.Append(licenseFiles);
                var licenseUpload = compasMonitoringGlobals.MyLicense.GetLicenseUploadFile();
                HtmlV2Generic.IncludeInHtmlBlock(ref licenseUpload, "Upload new License", "licenseUpload");
                html.Append(licenseUpload);
            }
            else
                html.Append("Subpage Not Found");
            // Closes the content row and the container opened at the top. This runs for every sub
            // page, including an unknown one.
            html.Append("</div></div>");
        }

    }
}
