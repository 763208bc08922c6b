/*
 * Builds the HTML for an equipment's web pages and sends SNMP traps for its events. AppendHtmlDojo
 * takes a request path and strips this equipment's relative path from it. It picks a page by the
 * prefix that remains and checks read permission before writing that page into a local builder,
 * which is then added to the caller's. A path that matches no page is passed on to a
 * sub-equipment, which writes straight into the caller's builder. Most page builders wrap their
 * boxes in a container_16 div holding a grid div, with box bodies from DojoGenerator.
 * SendEventTrap packs event fields into SNMP objects and hands them to the shared Snmp sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using nsoftware.IPWorksSSNMP;
using System.Net.NetworkInformation;

using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.WebSrv.Content;

namespace ZalmeMex.Equipments
{
    using CStr = ZalmeMex.Strings.CStr;
    public abstract partial class Equipment : IDevice
    {
        /// <summary>
        /// Writes a help link and a fixed label; nothing here depends on the equipment's state.
        /// </summary>
        public void AppendHtmlMyPhysicalDojo(ref StringBuilder html, string lang)
        {
            html.Append("<span class=\"help\"><a href=\"javascript:GetHelp()\">Show Help</a></span>");
            html.Append("Physical view page");
        }
        /// <summary>
        /// Builds one box with the upload form, then four folder listings (user-upload,
        /// user-firmware, user, factory), each from DojoGenerator with the shared globals. The
        /// boxes go into a grid_14 div, which is nested in the container div.
        /// </summary>
        public void AppendHtmlMyFilesDojo(ref StringBuilder html, string lang)
        {
            StringBuilder sbContent = new StringBuilder("<div class=\"grid_14\">");

            html.Append("<div id=\"content\" class=\"container_16\">");

            //install and maintenance data upload/download window
            AppendBox(CStr.Translate("File upload to user-upload folder", lang), ref sbContent, DojoGenerator.GetHtmlForFolderUpload(CompasMonitoringGlobals, true));
            
            //User upload file window
            AppendBox(CStr.Translate("List of files in user-upload folder", lang), ref sbContent, DojoGenerator.GetHtmlForFolder("user-upload", CompasMonitoringGlobals, true));

            //User Firmware file window
            AppendBox(CStr.Translate("List of files in user-firmware folder", lang), ref sbContent, DojoGenerator.GetHtmlForFolder("user-firmware", CompasMonitoringGlobals, true));

            //User file window
            AppendBox(CStr.Translate("List of files in user folder", lang), ref sbContent, DojoGenerator.GetHtmlForFolder("user", CompasMonitoringGlobals, true));
            
            //Factory File window
            AppendBox(CStr.Translate("List of files in factory folder", lang), ref sbContent, DojoGenerator.GetHtmlForFolder("factory", CompasMonitoringGlobals, true));

            // The grid div must be closed before it is added, so that it sits fully inside the
            // container div that is closed last.
            sbContent.Append("</div>");
            
            html.Append(sbContent);
            html.Append("</div>");
        }
        /// <summary>
        /// Builds the configuration page as one box for the whole table, or one box per group when
        /// grouped is true.
        /// </summary>
        public void AppendHtmlMyConfigsDojo(ref StringBuilder html, bool grouped, bool configMode, string lang)
        {            
            List<string> groupList = new List<string>();
            
            // Config mode widens the grid from 14 to 16 columns.
            int grid = 14;
            if (configMode == true) { grid = 16; }
            
            StringBuilder sbContent = new StringBuilder("<div class=\"grid_" + grid + "\">");
            
            html.Append("<div id=\"content\" class=\"container_16\">");

            // With no configuration rows, only the message follows the container opening tag, and
            // the grid builder is dropped.
            if (TableConfig.Count == 0)
            {
                html.Append(CStr.Translate("No configuration to display", lang));
                return;
            }

            if (!grouped)
            {
                // The "*" group is passed so the generator receives the whole table under a single
                // Configuration title.
                AppendBox(CStr.Translate("Configuration", lang), ref sbContent, CompasMonitoringGlobals.DojoGenerator.GetTableConfiguration(TableConfig, "*", ParentPath + GetRelPath(), configMode, lang));
            }
            else
            {
                // The inner while moves i past each run of adjacent rows that share a group, so
                // one pass of the for loop handles a whole run. groupList stops a second box when
                // a group shows up again later. Example with groups A,A,B,A: i=0 reads A, moves to
                // i=1 and adds box A; i=2 adds box B; i=3 reads A, which is already listed, so it
                // is skipped.
                for (int i = 0; i < TableConfig.Count; i++)
                {
                    string group = TableConfig[i].Group;
                    Boolean grpSearching = true;
                    while (grpSearching) 
                    {
                        if (TableConfig.Count > i + 1)
                        {
                            if (TableConfig[i + 1].Group == group)
                            {
                                i++;
                            }
                            else
                            {
                                grpSearching = false;
                            }
                        }
                        else
                        {
                            grpSearching = false;
                        }
                    }
                    if (!groupList.Contains(group))
                    {
                        // The generator gets the full table plus the group name, and the
                        // translated group name is used as the box title.
                        AppendBox(CStr.Translate(group, lang), ref sbContent, CompasMonitoringGlobals.DojoGenerator.GetTableConfiguration(TableConfig, group, ParentPath + GetRelPath(), configMode, lang));
                        groupList.Add(group);
                    }
                }
            }
            
            sbContent.Append("</div>");
            
            html.Append(sbContent);
            html.Append("</div>");
        }
        /// <summary>
        /// Builds the control page in the same way as the configuration page, but with a fixed
        /// grid_12 width.
        /// </summary>
        public void AppendHtmlMyControlsDojo(ref StringBuilder html, bool grouped, bool configMode, string lang)
        {
            StringBuilder sbContent = new StringBuilder("<div class=\"grid_12\">");
            
            html.Append("<div id=\"content\" class=\"container_16\">");

            if (TableControl.Count == 0)
            {
                html.Append(CStr.Translate("No Control functions to display", lang));
                return;
            }

            if (!grouped)
            {
                AppendBox(CStr.Translate("Controls", lang), ref sbContent, CompasMonitoringGlobals.DojoGenerator.GetTableControl(TableControl, "*", ParentPath + GetRelPath(), lang));
            }
            else
            {
                // This loop also skips runs of adjacent rows with the same group, but it keeps no
                // list of groups already seen. So groups A,A,B,A give three boxes (A, B, A), and
                // every box has the title Controls.
                for (int i = 0; i < TableControl.Count; i++)
                {
                    string group = TableControl[i].Group;
                    Boolean grpSearching = true;
                    while (grpSearching)
                    {
                        if (TableControl.Count > i + 1)
                        {
                            if (TableControl[i + 1].Group == group)
                            {
                                i++;
                            }
                            else
                            {
                                grpSearching = false;
                            }
                        }
                        else
                        {
                            grpSearching = false;
                        }
                    }
                    AppendBox(CStr.Translate("Controls", lang), ref sbContent, CompasMonitoringGlobals.DojoGenerator.GetTableControl(TableControl, group, ParentPath + GetRelPath(), lang));
                }
            }
            
            sbContent.Append("</div>");
            
            html.Append(sbContent);
            html.Append("</div>");
        }
        /// <summary>
        /// Writes the footer through AppendHtmlMyFooterDojo when read access is granted, and
        /// otherwise writes the translated Access Denied text.
        /// </summary>
        public void AppendFooterDojo(ref StringBuilder html, string path, Hashtable tempHash, int theAuthID, bool configMode, string lang)
        {
            StringBuilder sbContent = new StringBuilder("");

            string strPath = "/" + path;
            
            // If the relative path appears anywhere in path, that many leading characters are cut
            // off. Otherwise "/" is put in front of path.
            if (path.IndexOf(GetRelPath()) >= 0)
            {
                strPath = path.Substring(GetRelPath().Length);
            }
        
            if (IsReadAllowed(theAuthID))
            {
                AppendHtmlMyFooterDojo(ref sbContent, theAuthID, true, configMode, lang);
            }
            else
            {
                sbContent.Append(CStr.Translate("Access Denied", lang));
            }

            html.Append(sbContent);
        }
        /// <summary>
        /// Routes a path to one page builder or to a sub-equipment. Each page goes through the same
        /// read check; a denied page shows translated Access Denied text in place of the page.
        /// </summary>
        public void AppendHtmlDojo(ref StringBuilder html, string path, Hashtable tempHash, int theAuthID, bool configMode, string lang)
        {
            StringBuilder sbContent = new StringBuilder("");

            string strPath = "/" + path;
            
            // Example: with relative path "/eq1", the path "/eq1/alarm_table" becomes
            // "/alarm_table". With an empty relative path, IndexOf returns 0 and the path stays as
            // it is.
            if (path.IndexOf(GetRelPath()) >= 0)
            {
                strPath = path.Substring(GetRelPath().Length);
            }

            // An empty remainder means the equipment's own root, which shows the description page.
            if (strPath == "")
            {
				strPath = "/description_table";

                if (IsReadAllowed(theAuthID))
                {                    
                    AppendHtmlMyDescriptionDojo(ref sbContent, true, configMode, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/summary_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlSummaryDojo(ref sbContent, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/home_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlHomeDojo(ref sbContent, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/advanced_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlAdvancedDojo(ref sbContent, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/description_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyDescriptionDojo(ref sbContent, true, configMode, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/alarm_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyAlarmsDojo(ref sbContent, configMode, false, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/event_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyEventsDojo(ref sbContent, configMode, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/data_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyDatasDojo(ref sbContent, true, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/data_record_table"))
            {
                // The whole remainder is passed on, so the record builder can read anything that
                // comes after the page name.
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyDataRecordsDojo(ref sbContent, strPath, tempHash, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/config_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyConfigsDojo(ref sbContent, true, configMode, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/control_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyControlsDojo(ref sbContent, true, configMode, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/logical_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyLogicalDojo(ref sbContent, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else if (strPath.StartsWith("/physical_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyPhysicalDojo(ref sbContent, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            } 
            else if (strPath.StartsWith("/files_table"))
            {
                if (IsReadAllowed(theAuthID))
                {
                    AppendHtmlMyFilesDojo(ref sbContent, lang);
                }
                else
                {
                    sbContent.Append(CStr.Translate("Access Denied", lang));
                }
            }
            else
            {
                // The list is scanned from last to first, and the first sub-equipment whose
                // relative path starts strPath gets the request. For example, if "/s1" and "/s10"
                // both match "/s10/alarm_table", the entry later in the list wins.
                for (int i = ListOfSubEquipment.Count - 1; i >= 0; i--)
                {
                    if (strPath.StartsWith(ListOfSubEquipment[i].GetRelPath()))
                    {
                        // The sub-equipment writes into the caller's html and strips its own
                        // relative path from strPath. The return skips the Path Not Found check
                        // below.
                        ListOfSubEquipment[i].AppendHtmlDojo(ref html, strPath, tempHash, theAuthID, configMode, lang);
                        return;
                    }
                }
            }

            // Shows Path Not Found when no sub-equipment matched, or when the chosen page builder
            // wrote nothing.
            if (sbContent.Length <= 0)
            {
                sbContent.Append(CStr.Translate("Path Not Found", lang));
            }

            html.Append(sbContent);
        }     
        /// <summary>
        /// Builds one Data Records box. The generator gets the equipment Id, the data table, the
        /// path remainder, the tag name and the temp hash.
        /// </summary>
        public void AppendHtmlMyDataRecordsDojo(ref StringBuilder html, string str, Hashtable tempHash, string lang)
        {
            StringBuilder sbContent = new StringBuilder("<div class=\"grid_12\">");
            
            html.Append("<div id=\"content\" class=\"container_16\">");

            // Returns early when there are no data rows, with only the message after the container
            // opening tag.
            if (TableData.Count == 0)
            {
                html.Append(CStr.Translate("No configuration to display", lang));
                return;
            }

            AppendBox(CStr.Translate("Data Records", lang), ref sbContent, CompasMonitoringGlobals.DojoGenerator.AppendHtmlMyDataRecords(Id, TableData, str, StdInfo.TagName, tempHash, ParentPath + GetRelPath(), lang)); 
            
            sbContent.Append("</div>");
            
            html.Append(sbContent);

            html.Append("</div>");
        }
        
        /// <summary>
        /// Sends one trap with six varbinds, all sent as octet strings: the event's id, name, time,
        /// severity type and severity level, then the alarm bit vector.
        /// </summary>
        private void SendEventTrap(ElementEvent anEvent)
		{
			List<SNMPObject> lstObject = new List<SNMPObject>();

			SNMPObject obj = new SNMPObject();
			// SNMPRelOid is joined with no separator on either side. So for a well-formed OID, it
			// must carry its own trailing dot unless it is empty.
			obj.Oid = "1.3.6.1.4.1.26854.3.2.1." + SNMPRelOid + "12.2.1.2";
			// Numbers are formatted with the shared culture, so the text stays the same whatever
			// the server's locale.
			obj.Value = anEvent.Id.ToString(CompasStaticVars.TheCultureInfo);
			obj.ObjectType = SNMPObjectTypes.otOctetString;
			lstObject.Add(obj);
			
			obj = new SNMPObject();
			obj.Oid = "1.3.6.1.4.1.26854.3.2.1." + SNMPRelOid + "12.2.1.3";
			obj.Value = anEvent.Name;
			obj.ObjectType = SNMPObjectTypes.otOctetString;
			lstObject.Add(obj);
			
			obj = new SNMPObject();
			obj.Oid = "1.3.6.1.4.1.26854.3.2.1." + SNMPRelOid + "12.2.1.4";
			// The "s" format gives the sortable pattern yyyy-MM-ddTHH:mm:ss, with no offset.
			obj.Value = anEvent.Time.ToString("s");
			obj.ObjectType = SNMPObjectTypes.otOctetString;
			lstObject.Add(obj);
			
			obj = new SNMPObject();
			obj.Oid = "1.3.6.1.4.1.26854.3.2.1." + SNMPRelOid + "12.2.1.5";
			obj.Value = SomeEnum.SeverityTypeToString(anEvent.TheEventSeverityType);
			obj.ObjectType = SNMPObjectTypes.otOctetString;
			lstObject.Add(obj);
			
			obj = new SNMPObject();
			obj.Oid = "1.3.6.1.4.1.26854.3.2.1." + SNMPRelOid + "12.2.1.6";
			obj.Value = anEvent.TheEventSeverityLevel.ToString(CompasStaticVars.TheCultureInfo);
			obj.ObjectType = SNMPObjectTypes.otOctetString;
			lstObject.Add(obj);
			
            //used for RCS alarm-only Fault Bit Vector
			obj = new SNMPObject();
			obj.Oid = "1.3.6.1.4.1.26854.3.2.1." + SNMPRelOid + "11.3.0";
			obj.Value = GetSNMPAlarmBitVector();
			obj.ObjectType = SNMPObjectTypes.otOctetString;
			lstObject.Add(obj);

            // The trap id is built from the same relative OID. The list goes to the send targets
            // held in TrapTargetIPsMod.
            CompasMonitoringGlobals.Snmp.SendAlarmTrap(SNMPRelOid + "18.0.1", lstObject, TrapTargetIPsMod);
		}
    }
}
