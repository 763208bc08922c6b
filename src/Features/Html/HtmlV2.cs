using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.WebSrv.Content.HtmlV2;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using ZalmeMex.Optimization;

namespace ZalmeMex.Features.Html
{
    public static class HtmlV2
    {
        #region Index Pages

        public static class IndexPages
        {
            public static class InventorySubpages
            {
                /// <summary>
                /// These values are used as subpage query values and must match the literals in
                /// AppendInventoryTabs.
                /// </summary>
                public const string CanBusDevices = "can_bus_devices";
                public const string EthernetDevices = "ethernet_devices";
                public const string Rs485Devices = "rs485_devices";
            }
        }

        #endregion

        #region Internal methods
        /// <summary>
        /// A null language becomes an empty lang parameter. Any other value is percent-escaped so
        /// it cannot break the query string it is appended to.
        /// </summary>
        private static string UrlLang(string lang)
        {
            return lang == null ? "" : Uri.EscapeDataString(lang);
        }

        /// <summary>
        /// This is a prefix test, not equality. The tab name is passed as str and the requested
        /// subpage as matchRule, so the tab is marked active when its name starts with the subpage.
        /// Callers replace an empty subpage with a default first, because an empty matchRule would
        /// match every tab.
        /// </summary>
        internal static string TabIsActive(string str, string matchRule)
        {
            if (str.StartsWith(matchRule))
            {
                return " class=\"active\"";
            }
            return "";
        }

        /// <summary>
        /// The group menu lists every non-empty group key. The subgroup menu appears only when the
        /// requested group resolves to a known key with more than one entry. Unknown group or
        /// subgroup names resolve to null and leave the default labels and Warning styles in place.
        /// </summary>
        public static void AppendComboFiltersForAllElements(ref StringBuilder html, Equipment equ, RequestInfo requestInfo, bool recursive)
        {

            // Le choix des listes pré-triées
            var list = recursive ?
                equ.UiGroupsAndSubGroupsForComboboxStringsRecursivePtr(true) :
                equ.UiGroupsAndSubGroupsForComboboxStringsPtr(true);

            // Default dropbox group option style
            string groupBtnStyle = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Warning);
            // Default dropbox subgroup option style
            string subGroupBtnStyle = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Warning);
            // texte des groupes par défaut
            string defaultLabelDropbox = "No Group Filter";
            // texte des sous-groupes par défaut
            string subDefaultLabelDropbox = "No SubGroup Filter";

            // Les variables de slection
            IStrPtr filterGrouPtr = null;
            IStrPtr filterSubGrouPtr = null;

            // nous ne débutons le remplissage du tableau avec cette option seulement
            if (requestInfo.Group != "")
            {
                // nous obtenons au préalable les 2 pointeurs de filtre
                filterGrouPtr = StrPtr.FindOrNull(requestInfo.Group);
                // nous n'obtenons le pointeur de sous groupe seulement si il y a une selection de groupe de base
                if (requestInfo.Subgroup != "")
                    filterSubGrouPtr = StrPtr.FindOrNull(requestInfo.Subgroup);
            }

            // Si le pointeur n'est pas nul
            if (filterGrouPtr != null)
            {

                defaultLabelDropbox = "Filter: " + filterGrouPtr.Translate(requestInfo.Lang);

                // A resolved group switches both buttons to the Minor style. A resolved subgroup
                // also replaces the subgroup label.
                groupBtnStyle = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Minor);
                if (filterSubGrouPtr != null)
                {
                    subGroupBtnStyle = HtmlV2Generic.GetBtnStyleForSeverityType(SomeEnum.SeverityType.Minor);
                    subDefaultLabelDropbox = filterSubGrouPtr.Translate(requestInfo.Lang);
                }
            }

            html.Append("<div class='btn-group btn-group-sm' id='dropGroup'>" +
            "<a class='btn " + groupBtnStyle + "' href='Javascript:FilterWithGroupSubgroup(null,null)'>" + defaultLabelDropbox + "</a>");
            html.Append("<button type='button'  class='btn " + groupBtnStyle + " dropdown-toggle' data-toggle='dropdown'>\r\n                <span class='caret'></span>\r\n              </button>");

            html.Append("<ul id='select_group' class='dropdown-menu' role='menu'>");
            html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(null,null)'>View All - No Filter</a></li>");
            foreach (var group in list.Keys)
            {
                if (group != CStrApi.Empty)
                    html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + IndexPageSite.JsString(group.Str) + "\",null)'> -> " + group.Translate(requestInfo.Lang) + "</a></li>");
            }
            html.Append("</ul>");
            html.Append("</div>");

            //Si pas de groupes, nous ne continuons pas
            if (filterGrouPtr != null && list.ContainsKey(filterGrouPtr) && list[filterGrouPtr].Count > 1)
            {
                // Clicking the main subgroup button keeps the current group and clears only the
                // subgroup.
                html.Append("\r\n            <div class='btn-group btn-group-sm' id='dropSubGroup'>\r\n              <a class='btn " + subGroupBtnStyle + "' href='Javascript:FilterWithGroupSubgroup(\"" + IndexPageSite.JsString(filterGrouPtr.Str) + "\",null)'>" + subDefaultLabelDropbox + "</a>");
                html.Append("<button type='button' class='btn " + subGroupBtnStyle + " dropdown-toggle' data-toggle='dropdown'>\r\n                <span class='caret'></span>\r\n              </button>");
                html.Append("<ul id='select_subgroup'  class='dropdown-menu' role='menu'>");
                html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + IndexPageSite.JsString(filterGrouPtr.Str) + "\",null)'>No Subgroup Filter</a></li>");
                foreach (var subGroup in list[filterGrouPtr])
                {
                    if (subGroup != CStrApi.Empty)
                        html.Append("<li><a href='Javascript:FilterWithGroupSubgroup(\"" + IndexPageSite.JsString(filterGrouPtr.Str) + "\",\"" + IndexPageSite.JsString(subGroup.Str) + "\")'> -> " + subGroup.Translate(requestInfo.Lang) + "</a></li>");
                }
                html.Append("</ul>");
                html.Append("</div>");
            }
            html.Append("<a class='btn btn-danger' href='Javascript:RefreshAllElements()'>Refresh</a>");
            html.Append("<script>");
            html.Append(
                  "function RefreshAllElements(){" +
                  //Lien depuis la page View All vers la page View All, pour avoir la mise à jour des groupes selectionnés - menu View All
                  "var lnk = 'index.html?page=summary&amp;subpage=all_elements&lang=" + UrlLang(requestInfo.Lang) + "';" +
                  "var gr=$('#select_group').val();" +
                  "var sgr=$('#select_subgroup').val();" +
                  "alert(gr + sgr);" +
                  "}");
            html.Append("</script>");
        }



        /// <summary>
        /// The table has no header row, only one equipment button per row.
        /// </summary>
        public static StringBuilder AppendtTableOfAllEquipmentInAlarm(Equipment equ, string lang)
        {
            // Nous appelons la méthode qui remplira les informations du tableau au bout du binôme
            StringBuilder sb = new StringBuilder();
            sb.Append("<table class=\"table table-condensed table-responsive\"><tbody>");
            sb.Append(GetHtmlListEquipmentInAlarm(equ, lang));
            sb.Append("</tbody></table>");
            return sb;
        }

        ///<summary>
        /// Public Method to return the html Representation of the table of last events
        /// </summary>
        /// <param name="equ">Equipement</param>
        /// <param name="lang">Language used for all strings</param>
        /// <returns>A Html content</returns>
        public static StringBuilder AppendTableOfLastEvents(Equipment equ, string lang)
        {
            // Nous appelons la méthode qui remplira les informations du tableau au bout du binôme
            StringBuilder sb = new StringBuilder();
            // The header order must match the cells written by GetHtmlTableLastEvents. The table
            // is limited to the 20 most recent events.
            sb.Append("<table class=\"table table-condensed table-responsive\">");
            sb.Append("<thead><tr>");
            sb.Append("<th class='td_datetime'>Date-Time</th>");
            sb.Append("<th>From</th>");
            sb.Append("<th>Name</th>");
            sb.Append("</tr></thead><tbody>");
            sb.Append(GetHtmlTableLastEvents(equ, 20, lang));
            sb.Append("</tbody></table>");
            return sb;
        }
        /// <summary>
        /// Internal method that returns the html repesentation of last events
        /// </summary>
        /// <param name="equ">Equipement</param>
        /// <param name="size">amount of elements to return</param>
        /// <param name="lang">Language used for all strings</param>
        /// <returns>return a Html table of last events</returns>
        private static StringBuilder GetHtmlTableLastEvents(Equipment equ, int size, string lang)
        {
            // notre chaine a retourner
            StringBuilder rsb = new StringBuilder("");
            // notre list d'events
            var list = new List<EquipmentElementEvent>();
            // nous appelons la methode recursive de l'équipement
            equ.GetLastEvents(ref list, size);

            foreach (var evt in list)
            {
                rsb.Append("<tr>");
                rsb.Append("<td>" + DateTimeOptimized.WebToString(evt.ElementEvent.Time) + "</td>");
                rsb.Append("<td>" + HtmlV2Generic.GetBtnForEquipment(evt.Equipment, lang) + "</td>");
                rsb.Append("<td>" + HtmlV2Generic.GetBtnForEvent(evt, lang) + "</td>");
                rsb.Append("</tr>");
            }
            return rsb;
        }
        /// <summary>
        /// Internal method that returns the html repesentation of active alarms
        /// </summary>
        /// <param name="equ">Equipement</param>
        /// <param name="lang">Language used for all strings</param>
        /// <returns>return a Html table of active alarms</returns>
        private static StringBuilder GetHtmlTableActiveAlarms(Equipment equ, string lang)
        {
            // notre chaine a retourner
            StringBuilder rsb = new StringBuilder("");
            //table d'alarmes
            lock (equ.TableAlarm)
            {
                foreach (ElementAlarm alarm in equ.TableAlarm)
                {
                    if (alarm.IsOn)
                    {
                        // The cells follow the header in AppendtTableOfAllActiveAlarms: From,
                        // Name, Start Date-Time, Acknowledge.
                        rsb.Append("<tr><td>" + HtmlV2Generic.GetBtnForEquipment(equ, lang) + "</td>");
                        rsb.Append("<td>" + HtmlV2Generic.GetBtnForAlarm(alarm, lang) + "</td>");
                        rsb.Append("<td>" + DateTimeOptimized.WebToString(alarm.StartTime) + "</td>");
                        rsb.Append("<td>");
                        var s = alarm.Equip.FullPath;
                        // An alarm counts as unacknowledged while its acknowledgement time equals
                        // ElementAlarm.DateTime0. Both branches post the same ack URL built from
                        // the alarm's own equipment path. The acknowledged one is rendered already
                        // checked and followed by its acknowledgement time.
                        if (alarm.AcknowledgementTime == ElementAlarm.DateTime0)
                        {
                            var action = "AckAlarmAndReload('" + s + "/alarm_table/alarm/" + alarm.Id.ToString(StringMgr.TheCultureInfo) + "/ack',this,'alarm_event')";
                            rsb.Append("<div class='input-group input-group-sm'>" +
                            "<span class='glyphicon glyphicon-bell'> " +
                            "<input type='checkbox' onclick=\"" + action + "\">" +
                            "</span></div>");
                        }
                        else
                        {
                            var action = "AckAlarmAndReload('" + s + "/alarm_table/alarm/" + alarm.Id.ToString(StringMgr.TheCultureInfo) + "/ack',this,'alarm_event')";
                            rsb.Append("<div class='input-group input-group-sm'>" +
                            "<span class='glyphicon glyphicon-bell'> " +
                            "<input type='checkbox' onclick=\"" + action + "\" checked>" +
                            "</span></div>");
                            rsb.Append(DateTimeOptimized.WebToString(alarm.AcknowledgementTime));
                        }
                        rsb.Append("</td></tr>");
                    }
                }
            }
            foreach (Equipment equip in equ.ListOfSubEquipment)
            {
                rsb.Append(GetHtmlTableActiveAlarms(equip, lang));
            }
            return rsb;
        }
        /// <summary>
        /// Will match all equipment that is in active alarms
        /// </summary>
        /// <param name="equ">Equipement highest level</param>
        /// <param name="lang">Language used for strings</param>
        /// <returns>Html Odered list of equipment tablw with alarms active</returns>
        private static StringBuilder GetHtmlListEquipmentInAlarm(Equipment equ, string lang)
        {
            StringBuilder rsb = new StringBuilder("");
            bool bInAlarm = false;
            lock (equ.TableAlarm)
            {
                foreach (var alarm in equ.TableAlarm)
                {
                    if (alarm.IsOn)
                    {
                        bInAlarm = true;
                        break;
                    }
                }
            }
            if (bInAlarm)
            {
                rsb.Append("<tr>");
                rsb.Append("<td>" + HtmlV2Generic.GetBtnForEquipment(equ, lang) + "</td>");
                rsb.Append("</tr>");
            }
            foreach (Equipment equip in equ.ListOfSubEquipment)
            {
                rsb.Append(GetHtmlListEquipmentInAlarm(equip, lang));
            }
            return rsb;
        }

        /// <summary>
        /// The four col-md-3 headings fill the 12-column grid. They line up with the equipment
        /// button column and the three col-md-4 cells inside the col-md-9 body of each row.
        /// </summary>
        internal static void AppendHtmlSiteOverview(Equipment equ, ref StringBuilder html, string lang)
        {
            html.Append("<div class=\"panel panel-default\">");
            html.Append("<div class='panel-heading'>");

            html.Append("<div class='row'>");
            html.Append("<div class='col-md-3'>");
            html.Append("<h3>" + CStrGeneric.Equipment.Translate(lang) + "</h3>");
            html.Append("</div>");

            html.Append("<div class='col-md-3'>");
            html.Append("<h3>" + CStrGeneric.Description.Translate(lang) + "</h3>");
            html.Append("</div>");

            html.Append("<div class='col-md-3'>");
            html.Append("<h3>" + CStrGeneric.Data.Translate(lang) + "</h3>");
            html.Append("</div>");

            html.Append("<div class='col-md-3'>");
            html.Append("<h3>" + CStrGeneric.ActiveAlarms.Translate(lang) + "</h3>");
            html.Append("</div>");
            html.Append("</div>");

            html.Append("</div>");
            html.Append("<div class=\"panel-body\">");

            // A maxLevel of 2 draws equipment down to MyLevel 2 and stops expanding there.
            AppendHtmlSiteOverviewRecursive(equ, ref html, lang, 2);
            html.Append("</div>");
            html.Append("</div>");
        }



        internal static void AppendHtmlSummaryRecords(CompasGlobals compasGlobals, ref StringBuilder html, RequestInfo requestInfo)
        {
            // Without the Record licence option, only a notice panel is returned and the data
            // recorder is never read.
            if (!compasGlobals.MyLicense.HasOption(LicInfo.Record))
            {
                StringBuilder sb = new StringBuilder("Charts and Data Records are only available if you have the 'record' License. Please contact your reseller for more information");
                SmartPanel sp = new SmartPanel(CStrGeneric.LicenseRequired.Translate(requestInfo.Lang), sb, "stdChartArea", requestInfo, true);
                html.Append(sp.GetHtmlBlock());
                return;
            }

            // récupère la liste des éléments pour la création de graphiques
            // NOTE de ce code: cela semble lourd pour représenter des graphiques, mais cela permet de valider l'élément tout en rapatriant une classe comprenant l'heure de l'archivage
            // MAIS il peut y avoir un problème: la liste est triée mais ne prend pas en compte des logiques susceptible de complexifier l'historique:
            // et si l'on change le graphique ? on aura une même variable en historique issue du premier graphique mais avec des heure en historique complètement différente...
            var dl = new List<ElementData>();
            // The chart list keeps the order of ElementDataRecords, and records without related
            // data are dropped.
            foreach (var edr in compasGlobals.DataRecorder.ElementDataRecords)
            {
                if (edr.RelatedData != null) //Filtre les pas trouvés ou dupliqués
                {
                    dl.Add(edr.RelatedData);
                }
                else
                {
                    GC.KeepAlive(edr);
                }
            }

            // Nous créons le contenu des graphiques
            html.Append(HtmlV2Site.GetChartsArea(dl, "summaryRecords", requestInfo, true));
        }
        #endregion

        /// <summary>
        /// Every div opened for an equipment is closed before its children are drawn. Children
        /// therefore become sibling rows, and the tree shape is shown only by the left margin.
        /// </summary>
        private static void AppendHtmlSiteOverviewRecursive(Equipment equ, ref StringBuilder html, string lang, int maxLevel)
        {
            string path = equ.ParentPath + equ.GetRelPath();
            html.Append("<div class='row'>");
            html.Append("<div class='col-md-3'>");
            // Ajustement du décallage horizontal en fonction du niveau atteint
            var paddingLeftLevel = equ.MyLevel * 18;
            html.Append("<div style='margin-left:" + paddingLeftLevel + "px;'>");
            string linethrou = "";
            // Equipment that is not present is still listed, but struck through.
            if (!equ.Present)
            {
                linethrou = " style='text-decoration:line-through'";
            }
            string equBtn = "<a class='btn btn-sm btn-tree " +
                 HtmlV2Generic.GetBtnStyleForSeverityType((equ.MyAlarmSeverityType)) + "' " + linethrou + " href=\"index.html?page=site&amp;equPath=" + path + "&lang=" + UrlLang(lang) + "\">" + equ.StdInfo.DisplayName.Translate(lang) + " (" + equ.Id.ToString(StringMgr.TheCultureInfo) + ")" +
                 EquHtmlHelper.ShortDescriptionIfExist(equ) + "</a>";
            html.Append(equBtn);
            html.Append("</div>");
            html.Append("</div>");

            html.Append("<div class='col-md-9'>");
            html.Append("<div class='row'>");
            html.Append("<div class='panel panel-default'>");
            html.Append("<div class='panel-body'>");
            html.Append("<div class='col-md-4'>");
            HtmlV2Site.AppendDescriptionSummaryForEqu(equ, ref html, lang);
            html.Append("</div>");
            html.Append("<div class='col-md-4'>");
            HtmlV2Site.AppendDataSummaryForEqu(equ, ref html, lang);
            html.Append("</div>");
            html.Append("<div class='col-md-4'>");
            HtmlV2Site.AppendtTableOfActiveAlarmsForEqu(equ, ref html, lang);
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");
            // Children are visited only while the current MyLevel is below maxLevel. The casts
            // require ListOfSubEquipment to actually be a Collection<Equipment>; otherwise they
            // throw InvalidCastException.
            if (equ.MyLevel < maxLevel && equ.ListOfSubEquipment.Count > 0)
            {
                // En cas d'ajout de row div à l'intérieur de la boucle, les colonnes sont limites à 12
                // l'ajout de col-md-9 à l'intérieur de la boucle sera donc impossible
                for (int i = 0; i < ((Collection<Equipment>)equ.ListOfSubEquipment).Count; i++)
                {
                    AppendHtmlSiteOverviewRecursive(((Collection<Equipment>)equ.ListOfSubEquipment)[i], ref html, lang, maxLevel);
                }
            }
        }
        // front
        internal static string ClassEqualActiveIfMatch(string str, string pattern)
        {
            if (str == pattern)
            {
                return " class='active'";
            }
            return "";
        }

        // front
        internal static string ActiveIfMatch(string str, string pattern)
        {
            if (str == pattern)
            {
                return " active";
            }
            return "";
        }
        //Html en test (grid nouvelle version web)
        public static void AppendPanelsInContainer(ref StringBuilder html, List<SmartPanel> list, uint columns)
        {
            int i;
            // Integer division into the 12-column grid: columns 3 gives "col-md-4", and columns 5
            // gives "col-md-2". columns must not be zero, or this throws DivideByZeroException.
            string colString = (12 / columns).ToString(CultureInfo.InvariantCulture);

            for (i = 0; i < list.Count; i++)
            {
                var panel = list[i];
                // A new row is opened at the first panel and then after every columns panels.
                if (i % columns == 0) html.Append("<div class='row'>");
                html.Append("<div class='col-md-" + colString + "'>");
                html.Append(panel.GetHtmlBlock());
                html.Append("</div>");

                if (i % columns == columns - 1)
                    html.Append("</div>");
            }
            if (i % columns != 0)
                html.Append("</div>");
        }

        //Site.master
        internal static void AppendSummaryTabs(ref StringBuilder html, string subpage, string lang)
        {
            // With no subpage, the site overview tab is shown as active.
            if (String.IsNullOrEmpty(subpage))
            {
                subpage = "site_overview"; // default subpage
            }
            html.Append("<div class = 'row'>");
            html.Append("<div class='col-md-12'>");
            html.Append("<ul class='nav nav-tabs'>");
            html.Append("<li" + TabIsActive("site_overview", subpage) + "><a href='index.html?page=reporting&amp;subpage=site_overview&lang=" + UrlLang(lang) + "'>" + CStrGeneric.SiteOverview.Translate(lang) + "</a></li>");
            html.Append("<li" + TabIsActive("all_records", subpage) + "><a href='index.html?page=reporting&amp;subpage=all_records&lang=" + UrlLang(lang) + "'>" + CStrGeneric.DataRecords.Translate(lang) + "</a></li>");
            html.Append("</ul>");
            html.Append("</div>");
            html.Append("</div>");
        }

        //Site.master
        internal static void AppendInventoryTabs(ref StringBuilder html, string subpage, string lang)
        {
            // The default and the tab names must stay equal to the IndexPages.InventorySubpages
            // values, or no tab is marked active.
            if (String.IsNullOrEmpty(subpage))
            {
                subpage = "can_bus_devices"; // default subpage
            }
            html.Append("<div class = 'row'>");
            html.Append("<div class='col-md-12'>");
            html.Append("<ul class='nav nav-tabs'>");
            html.Append("<li" + TabIsActive("can_bus_devices", subpage) + "><a href='index.html?page=inventory&amp;subpage=can_bus_devices&lang=" + UrlLang(lang) + "'>Can Bus Devices</a></li>");
            html.Append("<li" + TabIsActive("ethernet_devices", subpage) + "><a href='index.html?page=inventory&amp;subpage=ethernet_devices&lang=" + UrlLang(lang) + "'>Ethernet Devices</a></li>");
            html.Append("<li" + TabIsActive("rs485_devices", subpage) + "><a href='index.html?page=inventory&amp;subpage=rs485_devices&lang=" + UrlLang(lang) + "'>RS485 Devices</a></li>");
            html.Append("</ul>");
            html.Append("</div><br/>");
            html.Append("</div>");
        }


        #region Summary

        /// <summary>
        /// The four header cells must match the cells written per alarm by
        /// GetHtmlTableActiveAlarms.
        /// </summary>
        public static StringBuilder AppendtTableOfAllActiveAlarms(ZalmeMex.Equipments.Equipment equ, string lang)
        {
            // Nous appelons la méthode qui remplira les informations du tableau au bout du binôme
            StringBuilder sb = new StringBuilder();
            sb.Append("<table class=\"table table-condensed table-responsive\">");
            sb.Append("<thead><tr>");
            sb.Append("<th>From</th>");
            sb.Append("<th>Name</th>");
            sb.Append("<th class='td_datetime'>Start Date-Time</th>");
            sb.Append("<th class='td_datetime'>Acknowledge</th>");
            sb.Append("</tr></thead><tbody>");
            sb.Append(GetHtmlTableActiveAlarms(equ, lang));
            sb.Append("</tbody></table>");
            return sb;
        }

        #endregion
    }
}
