/*
 * Builds Bootstrap-styled HTML fragments as plain strings: panels that wrap existing markup, one-
 * or two-column row layouts, table rows, select and text inputs paired with a confirm button,
 * wizard popups, and colored link buttons for equipment, alarms and events. Some methods write
 * into a StringBuilder passed by ref, and others return a string for the caller to append. One
 * severity switch sets the button color for all three link builders. User-facing labels pass
 * through Translate with the request language. Each input's onchange handler adds the btn-warning
 * class, so an edited control is highlighted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.Strings;


namespace ZalmeMex.Features.Html
{
	//HTML

    public static class HtmlV2Generic
    {
        

        /// <summary>
        /// Holds a complete attribute, including the class= prefix, so it can be placed straight
        /// inside an opening table tag.
        /// </summary>
        public const string DefaultTableClass = "class=\"table table-condensed table-responsive\"";

        /// <summary>
        /// When doIt is false, every builder goes into one full-width row. Otherwise items are
        /// paired into rows of two half-width columns. For example, five items give the rows (0,1),
        /// (2,3) and a last row holding item 4 alone. An empty list produces nothing when doIt is
        /// true, and an empty full-width row when it is false.
        /// </summary>
        public static void AppendListOfStringBuilderIn2Columns(List<StringBuilder> list, ref StringBuilder html, bool doIt)
        {
            if (!doIt)
            {
                html.Append("<div class='row'>");
                html.Append("<div class='col-md-12'>");
                foreach (StringBuilder str in list)
                {
                    html.Append(str);
                }
                html.Append("</div>");
                html.Append("</div>");
                return;
            }


            // i is declared outside the loop because its final value, list.Count, is checked
            // afterwards to see whether the last row was left open.
            int i;
            for (i = 0; i < list.Count; i++)
            {
                // Even indices open a row and the following odd index closes it, so each row holds
                // at most two columns.
                if (i % 2 == 0)
                {
                    html.Append("<div class='row'>");
                }

                html.Append("<div class='col-md-6'>");
                html.Append(list[i]);
                html.Append("</div>");

                if (i % 2 == 1)
                {
                    html.Append("</div>");
                }
            }
            // An odd count leaves the last row open with a single column. For example, with 5
            // items i ends at 5, 5 % 2 is 1, and the row is closed here. With 4 items the row was
            // already closed inside the loop at i = 3.
            if(i % 2 == 1)
            {
                html.Append("</div>");
            }

        }

        /// <summary>
        /// Uses the default panel type, which gives the panel-default class.
        /// </summary>
        public static void IncludeInHtmlBlock(ref StringBuilder html, String title, String divId)
        {
            IncludeInHtmlBlock(ref html, title, divId, BootstrapSeverity.Default);
        }
        /// <summary>
        /// Each string becomes one cell and is inserted exactly as given.
        /// </summary>
        public static void AppendTr(List<String> tds, ref StringBuilder strb)
        {
            strb.Append("<tr>");
            foreach (String s in tds)
            {
                strb.Append("<td>" + s + "</td>");
            }
            strb.Append("</tr>");
        }


        /// <summary>
        /// Wraps the current contents of html in a panel and then points the caller's variable at
        /// the new builder, which is why html is passed by ref. A non-empty divId gives the body
        /// that id and turns the title into a link that calls ReverseDisplay with the same id. An
        /// empty title leaves out the heading in both branches.
        /// </summary>
        public static void IncludeInHtmlBlock(ref StringBuilder html, String title, String divId, string panelType)
        {
            StringBuilder h = new StringBuilder("");

            h.Append("<div class = 'panel panel-" + panelType + "'>");
            if (divId != "")
            {
                if (title != "")
                {
                    h.Append("<div class = \"panel-heading\"><a href=\"javascript:ReverseDisplay('" + divId + "')\">" + title + "</a></div>");
                }
                h.Append("<div class ='panel-body' id=\"" + divId + "\">");
            }
            else
            {
                if (title != "")
                {
                    h.Append("<div class = \"panel-heading\">" + title + "</div>");
                }
                h.Append("<div class ='panel-body'>");
            }
            // The old content is appended after the opening tags, so it ends up inside the panel
            // body.
            h.Append(html);
            h.Append("</div>");
            h.Append("</div>");

            // Only the caller's reference changes. The builder passed in keeps its original
            // content.
            html = h;

        }

        /// <summary>
        /// Renders a dropdown followed by a confirm button whose onclick runs onModify. Each option
        /// shows the translated text but submits the raw value. A null value array produces an
        /// empty select that still has its button.
        /// </summary>
        public static string InputSelectModifyGroup(string id, string[] value, string selected, string lang, string onModify)
        {
            StringBuilder selectFormHtml = new StringBuilder();
            selectFormHtml.Append("<div class='input-group input-group-sm'>");
            selectFormHtml.Append("<select class=\"form-control\"  onchange=\"$(this).addClass('btn-warning')\" id=\"" + id + "\">");


            if (value != null)
            {
                foreach (string attr in value)
                {
                    // Every entry equal to selected gets the selected attribute, so duplicate
                    // values can mark more than one option.
                    if (attr == selected)
                        selectFormHtml.Append("<option selected=\"selected\" value=\"" + attr + "\">" + attr.Translate(lang) + "</option>");
                    else
                        selectFormHtml.Append("<option value=\"" + attr + "\">" + attr.Translate(lang) + "</option>");
                }
            }

            selectFormHtml.Append("</select>");
            selectFormHtml.Append("<span class='input-group-btn'>");
            selectFormHtml.Append("<button class='btn btn-default' type='button' onclick=\"" + onModify + "\" >" + "<span class='glyphicon glyphicon-ok'></span></button>");
            selectFormHtml.Append("</span></div>");

            return selectFormHtml.ToString();
        }
        /// <summary>
        /// Works like InputSelectModifyGroup, except that the label for value[i] is taken from
        /// valueString[i]. If either array is null or their lengths differ, the method returns the
        /// plain text "Error" instead of markup, so the two arrays must stay index-aligned.
        /// </summary>
        public static string InputSelectModifyGroupWithValueString(string id, string[] value,string[] valueString, string selected, string lang, string onModify)
        {
            StringBuilder selectFormHtml = new StringBuilder();

            if (value == null || valueString == null || value.Length != valueString.Length)
                return "Error";

            selectFormHtml.Append("<div class='input-group input-group-sm'>");
            selectFormHtml.Append("<select class=\"form-control\"  onchange=\"$(this).addClass('btn-warning')\" id=\"" + id + "\">");


            for (int i = 0; i < value.Length; i++) {
                    if (value[i] == selected)
                        selectFormHtml.Append("<option selected=\"selected\" value=\"" + value[i] + "\">" + valueString[i].Translate(lang) + "</option>");
                    else
                        selectFormHtml.Append("<option value=\"" + value[i] + "\">" + valueString[i].Translate(lang) + "</option>");
            }
            selectFormHtml.Append("</select>");
            selectFormHtml.Append("<span class='input-group-btn'>");
            selectFormHtml.Append("<button class='btn btn-default' type='button' onclick=\"" + onModify + "\" >" + "<span class='glyphicon glyphicon-ok'></span></button>");
            selectFormHtml.Append("</span></div>");

            return selectFormHtml.ToString();
        }

        /// <summary>
        /// A null value becomes empty. Double quotes are turned into &amp;quot; because the value
        /// is written inside a double-quoted value attribute; for example, 5" becomes 5&amp;quot;.
        /// </summary>
        public static string InputModifyGroup(string id, string onclick, string actualValue)
        {
            if (actualValue == null)
            {
                actualValue = "";
            }

            actualValue = actualValue.Replace("\"", "&quot;");
            return "<div class='input-group input-group-sm'>" +
            "<input type='text' class='form-control' onchange=\"$(this).addClass('btn-warning')\" id = '" + id + "' value = \"" + actualValue + "\">" +
            "<span class='input-group-btn'>" +
                "<button class='btn btn-default' type='button' onclick=\"" + onclick + "\" >" +
                    "<span class='glyphicon glyphicon-ok'></span>" +
                "</button>" +
            "</span>" +
            "</div>";
        }

        /// <summary>
        /// Builds the same text box and confirm button as InputModifyGroup. In front of them it
        /// adds a hidden popup holding an empty iframe and a Close button, plus a wizard button
        /// that calls ShowModal with the translated title and the wizard's link.
        /// </summary>
        public static string InputModifyGroupWithWizard(string id, string onclick, string actualValue, ZalmeMex.Features.Html.HtmlV2Wizards.WizardInfo wizardInfo,string lang)
        {

            if (actualValue == null)
            {
                actualValue = "";
            }

            actualValue = actualValue.Replace("\"", "&quot;");
            // The popup and iframe ids are built from id (a conf_wiz_ prefix and an _iframe
            // suffix). The Close handler hides the popup by that same id and then calls
            // ModeConfig.
            string div = "<div class = 'wizardPopup' style = 'display: none;' id = \"conf_wiz_" + id + "\"> <iframe id=\"" + id + "_iframe\" width = '98%' height='95%' src=''></iframe> " + ActionButton("Close", "document.getElementById('conf_wiz_" + id + "').style.display = 'none'; ModeConfig();", "Close") + "</div>";

            // The title goes into a single-quoted JavaScript string. Backslashes are doubled
            // before quotes are escaped, because the reverse order would also double the
            // backslashes added for the quotes. For example, it's becomes it\'s.
            string wizHtml = "ShowModal('" + wizardInfo.BaseInfo.Title.Translate(lang).Replace("\\", "\\\\").Replace("'", "\\'") +"','" + wizardInfo.GetLink() + "')";

            // If no button title is set, the button is labeled Wizard.
            string buttonName = wizardInfo.BaseInfo.ButtonTitle == null ? "Wizard" : wizardInfo.BaseInfo.ButtonTitle.Translate(lang);

            return div + "<div class='input-group input-group-sm'>" +
            "<input type='text' class='form-control'  onchange=\"$(this).addClass('btn-warning')\" id = '" + id + "' value = \"" + actualValue + "\">" +
            "<span class='input-group-btn'>" +
                    "<button class='btn btn-default btn-sm' type='button' onclick=\"" + wizHtml + "\" >" + buttonName + "</button>" +
                    "<button class='btn btn-default btn-sm' type='button' onclick=\"" + onclick + "\" >" +
                        "<span class='glyphicon glyphicon-ok'></span>" +
                    "</button>" +
                "</span>" +
            "</div>";
        }

        /// <summary>
        /// Builds only the popup and the wizard button, with no text box. Its Close handler hides
        /// the popup without calling ModeConfig.
        /// </summary>
        public static string WizardButton(string id, HtmlV2Wizards.WizardInfo wizardInfo, string lang)
        {



            string div = "<div class = 'wizardPopup' style = 'display: none;' id = \"conf_wiz_" + id + "\"> <iframe id=\"" + id + "_iframe\" width = '98%' height='95%' src=''></iframe> " +
                            ActionButton("Close", "document.getElementById('conf_wiz_" + id + "').style.display = 'none';", "Close") + "</div>";

            string wizHtml = "ShowModal('" + wizardInfo.BaseInfo.Title.Translate(lang).Replace("\\", "\\\\").Replace("'", "\\'") + "','" + wizardInfo.GetLink() + "')";

            string buttonName = wizardInfo.BaseInfo.ButtonTitle == null ? "Wizard" : wizardInfo.BaseInfo.ButtonTitle.Translate(lang);

            return div + "<div class='input-group input-group-sm'>" +
            "<span class='input-group-btn'>" +
                   "<button class='btn btn-default btn-sm' type='button' onclick=\"" + wizHtml + "\" >" + buttonName + "</button>" +
                "</span>" +
            "</div>";
        }

        /// <summary>
        /// Returns a right-aligned button with a play icon that runs onclick.
        /// </summary>
        public static string ExecuteButton(string id, string onclick)
        {
            return  "<div class='input-group input-group-sm'>" +
                        "<button class='btn btn-default btn-sm pull-right' type='button' onclick=\"" + onclick + "\" >" +
                            "<span class='glyphicon glyphicon-play'></span>" +
                        "</button>" +
                    "</div>";
        }

        /// <summary>
        /// Returns a right-aligned button labeled with buttonName. The wizard builders also use it
        /// for their Close button.
        /// </summary>
        public static string ActionButton(string id, string onclick, string buttonName)
        {
            return  "<div class='input-group input-group-sm'>" +
                        "<button class='btn btn-default btn-sm pull-right' type='button' onclick=\"" + onclick + "\" >" +
                           buttonName +
                        "</button>" +
                     "</div>";
        }



        /// <summary>
        /// Holds the panel type used by the three-argument IncludeInHtmlBlock overload. The value
        /// becomes the suffix of the panel- class.
        /// </summary>
        public static class BootstrapSeverity
        {
            public static string Default = "default";
        }

        /// <summary>
        /// Returns a link to the equipment's site page, colored by the equipment's alarm severity
        /// and struck through when Present is false. The label combines the translated display
        /// name, the Id formatted with the shared culture, and any short description.
        /// </summary>
        public static string GetBtnForEquipment(Equipment equ, string lang)
        {
            string styleText = "";
            if(! equ.Present)
            {
                styleText = " style='text-decoration:line-through'";
            }
            string absPath = equ.GetAbsolutePath();
            string quotedAbsPath = absPath;
            string html = "<a class='btn btn-xs btn-tree " + GetBtnStyleForSeverityType(equ.MyAlarmSeverityType) + "' " + styleText + " href=\"index.html?page=site&amp;equPath=" + quotedAbsPath + "&lang=" + EncodeQueryValue(lang) + "\">" + equ.StdInfo.DisplayName.Translate(lang) + " (" + equ.Id.ToString(StringMgr.TheCultureInfo) + ")" + EquHtmlHelper.ShortDescriptionIfExist(equ) + "</a>";

            return html;
        }

        /// <summary>
        /// Links to the alarm_table view of the alarm's equipment. The color comes from the alarm's
        /// own severity, not the equipment's, and the label is the alarm's translated group and
        /// subgroup name.
        /// </summary>
        public static string GetBtnForAlarm(ElementAlarm ea, string lang)
        {
            string styleText = "";
            Equipment eq = ea.Equip;
            if (!eq.Present)
            {
                styleText = " style='text-decoration:line-through'";
            }
            string absPath = eq.GetAbsolutePath();
            string quotedAbsPath = absPath;
            string html = "<a class='btn btn-xs " + GetBtnStyleForSeverityType(ea.SeverityType) + "' " + styleText + " href=\"index.html?page=site&amp;equPath=" + quotedAbsPath + "&amp;view=alarm_table&lang=" + EncodeQueryValue(lang) + "\">" + ea.GroupSubgroupNameConcatTranslatedForWeb(lang) + "</a>";

            return html;
        }

        /// <summary>
        /// Links to the event_table view of the event's equipment, colored by the event's severity.
        /// It adds the btn-multi and wrap_word classes so long names can wrap.
        /// </summary>
        public static string GetBtnForEvent(EquipmentElementEvent ee, string lang)
        {
            string styleText = "";
            Equipment eq = ee.Equipment;
            ElementEvent el = ee.ElementEvent;
            if (!eq.Present)
            {
                styleText = " style='text-decoration:line-through'";
            }
            string absPath = eq.GetAbsolutePath();
            string quotedAbsPath = absPath;
            string html = "<a class='btn btn-xs btn-multi wrap_word " + GetBtnStyleForSeverityType(el.TheEventSeverityType) + "' " + styleText + " href=\"index.html?page=site&amp;equPath=" + quotedAbsPath + "&amp;view=event_table&lang=" + EncodeQueryValue(lang) + "\">" + el.GroupSubgroupNameConcatTranslatedForWeb(lang) + "</a>";

            return html;
        }

        /// <summary>
        /// Returns an empty string for null. Otherwise it percent-encodes the value, so "en US"
        /// becomes "en%20US".
        /// </summary>
        private static string EncodeQueryValue(string value)
        {
            return value == null ? "" : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Major and Critical share btn-danger, Minor maps to btn-warning, and Warning maps to
        /// btn-info. Any other value falls back to btn-primary.
        /// </summary>
        public static string GetBtnStyleForSeverityType(SomeEnum.SeverityType sev)
        {
            switch (sev)
            {
                case SomeEnum.SeverityType.Major:
                case SomeEnum.SeverityType.Critical: return "btn-danger";
                case SomeEnum.SeverityType.Minor: return "btn-warning";
                case SomeEnum.SeverityType.Warning: return "btn-info";
                default: return "btn-primary";
            }

        }
    }

}
