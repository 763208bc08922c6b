/*
 * Builds Bootstrap-styled HTML for the web server's pages: panels that wrap existing content,
 * two-column grids of blocks, text and select inputs with a confirm button, wizard popups, and
 * link buttons for equipment, alarms and events. The panel wrappers take the content by ref. They
 * copy it into a new builder after the panel's opening markup and then point the caller's variable
 * at that builder, so callers must keep using the variable after the call. The equipment, alarm
 * and event buttons share one mapping from severity to a Bootstrap button class. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;
using ZalmeMex.WebSrv.Content.HtmlV2;
using System.Runtime.CompilerServices;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Monitoring;
using ZalmeMex.Helpers;
using static ZalmeMex.WebSrv.Content.HtmlV2.HtmlV2Wizards;

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    /// <summary>
    /// Every member is static and returns or appends markup strings. The markup calls page
    /// JavaScript functions by name, such as ReverseDisplay, ModeConfig, ShowHelp and ShowModal, so
    /// these names must match what the page defines.
    /// </summary>
    static class HtmlV2Generic
    {


        /// <summary>
        /// Appends the blocks to html in place and never replaces the builder. When doIt is false,
        /// every block goes into one full-width col-md-12 cell, and an empty list still produces an
        /// empty row. When doIt is true, the blocks are paired into rows of two col-md-6 cells, and
        /// an empty list appends nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendListOfStringBuilderIn2Columns(List<StringBuilder> list, ref StringBuilder html, bool doIt)
        {
            if (doIt == false)
            {
                html.Append("<div class='row'>");
                html.Append("<div class='col-md-12'>");
                foreach (StringBuilder sb in list)
                {
                    html.Append(sb);
                }
                html.Append("</div>");
                html.Append("</div>");
                return;
            }
            // Even indexes open a row and odd indexes close it. With three blocks, i=0 opens a row
            // and cell, i=1 adds a cell and closes the row, and i=2 opens a second row holding one
            // cell.
            for (int i = 0; i < list.Count; i++)
            {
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
            // An odd count leaves the last row open after the loop, so it is closed here.
            if ((list.Count % 2) == 1)
            {
                html.Append("</div>");
            }
        }

        /// <summary>
        /// Holds the suffix appended to "panel-" by IncludeInHtmlBlock. Default yields the class
        /// "panel panel-default".
        /// </summary>
        public static class BootstrapSeverity
        {
            public static string Default = "default";

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void IncludeInHtmlBlock(ref StringBuilder html, string title, string divId)
        {
            // Delegates with the default panel style, so the result is identical to passing
            // BootstrapSeverity.Default explicitly.
            IncludeInHtmlBlock(ref html, title, divId, BootstrapSeverity.Default);
        }

        /// <summary>
        /// Wraps html in a panel whose heading holds the title and a right-aligned group of mode,
        /// help and collapse buttons. When titlePtr is null or divId is null or empty, it returns
        /// at once and leaves html untouched, so the content stays unwrapped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void IncludeInHtmlBlockWithButtons(ref StringBuilder html, IStrPtr titlePtr, string divId, InfoForResponseGeneration info, bool editable)
        {

            if (titlePtr == null || String.IsNullOrEmpty(divId))
            {
                return;
            }

            StringBuilder h = new StringBuilder("");
            h.Append("<div class = 'panel panel-default'>");
            h.Append("<div class = \"panel-heading\">");
            // The link passes the untranslated string, escaped for JavaScript, to
            // ViewFilteredElements. The visible text on the next line is translated to info.Lang
            // and then HTML-encoded.
            h.Append("<h4 class='panel-title'><a href = 'javascript:ViewFilteredElements(\"" + ZalmeMex.Features.Html.IndexPageSite.JsString(titlePtr.Str) + "\",null)'>");
            h.Append(System.Net.WebUtility.HtmlEncode(titlePtr.Translate(info.Lang)));
            h.Append("</a><div class='btn-group btn-group-xs pull-right'>");

            // In config or rename mode, a red edit button switches back to monitoring. The font
            // button is red in rename mode and returns to config, and is plain in config mode,
            // where it enters rename. In any other mode, the edit button appears only when
            // editable is true.
            if ((info.Mode == "config") || (info.Mode == "rename"))
            {
                h.Append("<a href='Javascript:ModeMonitoring()' class='btn btn-danger'><span class='glyphicon glyphicon-edit'></span></a>");
                if (info.Mode == "rename")
                {
                    h.Append("<a href='Javascript:ModeConfig()' class='btn btn-danger'><span class='glyphicon glyphicon-font'></span></a>");
                }
                else
                {
                    h.Append("<a href='Javascript:ModeRename()' class='btn btn-default'><span class='glyphicon glyphicon-font'></span></a>");
                }
            }
            else if (editable)
            {
                h.Append("<a href='Javascript:ModeConfig()' class='btn btn-default'><span class='glyphicon glyphicon-edit'></span></a>");
            }
            // The help button turns red while help is shown and then hides it. Otherwise it is
            // shown as an info button that turns help on.
            if (info.Help)
            {
                h.Append("<a href='javascript:HideHelp()' class='btn btn-danger'><span class='glyphicon glyphicon-question-sign'></span></a>");

            }
            else
            {
                h.Append("<a href='javascript:ShowHelp()' class='btn btn-info'><span class='glyphicon glyphicon-question-sign'></span></a>");
            }

            // The collapse button toggles the element whose id is divId, which must be the same
            // value written into the panel body below.
            h.Append("<a href=\"javascript:ReverseDisplay('" + divId + "')\" class='btn btn-default'><span class='glyphicon glyphicon-minus'></span></a>");

            h.Append("</div>");
            h.Append("</h4>");

            // The button group is floated right with pull-right, and the clearfix keeps the
            // heading tall enough to contain it.
            h.Append("<div class='clearfix'></div>");


            h.Append("</div>");
            h.Append("<div class ='panel-body' id=\"" + divId + "\">");

            // The original content is copied after the heading and body opening tags. The builder
            // is then swapped into the caller's variable on the last line.
            h.Append(html);

            h.Append("</div>");
            h.Append("</div>");
            html = h;
        }

        /// <summary>
        /// The panelType value is appended to "panel-", so "default" produces "panel
        /// panel-default". The title and divId are written as given without encoding, so a title
        /// may carry its own markup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void IncludeInHtmlBlock(ref StringBuilder html, string title, string divId, string panelType)
        {

            StringBuilder h = new StringBuilder("");
            h.Append("<div class = 'panel panel-" + panelType + "'>");
            // With a non-empty divId, the title becomes a link that collapses the body, and the
            // body gets that id. With an empty divId, the heading is plain text and the body has
            // no id. An empty title omits the heading in both cases.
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
                    h.Append("<div class = \"panel-heading\">" + title + "</a></div>");
                }
                h.Append("<div class ='panel-body'>");
            }

            h.Append(html);

            h.Append("</div>");
            h.Append("</div>");
            html = h;
        }


        /// <summary>
        /// Builds a select box followed by a confirm button that runs onModify. Changing the
        /// selection adds btn-warning to the select, which marks it as not yet confirmed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string InputSelectModifyGroup(string id, string[] value, string selected, string lang, string onModify)
        {
            string s = "<select class=\"form-control\"  onchange=\"$(this).addClass('btn-warning')\" id=\"" + id + "\">";
            // Each option's value is the raw entry, HTML-encoded, and its text is that entry
            // translated to lang. Every entry equal to selected is marked selected, and an empty
            // array gives an empty select.
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == selected)
                {
                    s += "<option selected=\"selected\" value=\"" + System.Net.WebUtility.HtmlEncode(value[i]) + "\">" + System.Net.WebUtility.HtmlEncode(ZalmeMex.Features.Strings.StrPtr.Translate(value[i], lang)) + "</option>";
                }
                else
                {
                    s += "<option value=\"" + System.Net.WebUtility.HtmlEncode(value[i]) + "\">" + System.Net.WebUtility.HtmlEncode(ZalmeMex.Features.Strings.StrPtr.Translate(value[i], lang)) + "</option>";
                }
            }

            s += "</select>";
            return "<div class='input-group input-group-sm'>" + s + "<span class='input-group-btn'><button class='btn btn-default' type='button' onclick=\"" + onModify + "\" ><span class='glyphicon glyphicon-ok'></span></button></span></div>";
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string InputModifyGroup(string id, string onclick, string actualValue)
        {
            // Only double quotes are replaced, because the value attribute is double-quoted. For
            // example, 5" becomes 5&quot;. A null actualValue throws here.
            actualValue = actualValue.Replace("\"", "&quot;");
            return "<div class='input-group input-group-sm'><input type='text' class='form-control' onchange=\"$(this).addClass('btn-warning')\" id = '" + id + "' value = \"" + actualValue + "\"><span class='input-group-btn'><button class='btn btn-default' type='button' onclick=\"" + onclick + "\" ><span class='glyphicon glyphicon-ok'></span></button></span></div>";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string InputModifyGroupWithWizard(string id, string onclick, string actualValue, WizardInfo wizardInfo, string lang)
        {
            actualValue = actualValue.Replace("\"", "&quot;");
            // The popup div conf_wiz_{id} is hidden at first and contains an iframe with the id
            // {id}_iframe. Its Close button hides the popup and calls ModeConfig.
            string link = "<div class = 'wizardPopup' style = 'display: none;' id = \"conf_wiz_" + id + "\"> <iframe id=\"" + id + "_iframe\" width = '98%' height='95%' src=''></iframe> " + ActionButton("Close", "document.getElementById('conf_wiz_" + id + "').style.display = 'none'; ModeConfig();", "Close") + "</div>";
            // Backslashes are escaped before single quotes so that the backslashes added for
            // quotes are not doubled. For example, O'Neil becomes O\'Neil inside the single-quoted
            // JavaScript argument.
            string onclickWizard = "ShowModal('" + wizardInfo.BaseInfo.Title.Translate(lang).Replace("\\", "\\\\").Replace("'", "\\'") + "','" + wizardInfo.GetLink() + "')";
            // The label falls back to "Wizard" when no ButtonTitle is set.
            string button = wizardInfo.BaseInfo.ButtonTitle == null ? "Wizard" : wizardInfo.BaseInfo.ButtonTitle.Translate(lang);
            return link + "<div class='input-group input-group-sm'><input type='text' class='form-control'  onchange=\"$(this).addClass('btn-warning')\" id = '" + id + "' value = \"" + actualValue + "\"><span class='input-group-btn'><button class='btn btn-default btn-sm' type='button' onclick=\"" + onclickWizard + "\" >" + button + "</button><button class='btn btn-default btn-sm' type='button' onclick=\"" + onclick + "\" ><span class='glyphicon glyphicon-ok'></span></button></span></div>";
        }



        /// <summary>
        /// Produces the same popup and wizard button as InputModifyGroupWithWizard but with no text
        /// input or confirm button. Its Close button only hides the popup and does not call
        /// ModeConfig.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string WizardButton(string id, WizardInfo wizardInfo, string lang)
        {
            string link = "<div class = 'wizardPopup' style = 'display: none;' id = \"conf_wiz_" + id + "\"> <iframe id=\"" + id + "_iframe\" width = '98%' height='95%' src=''></iframe> " + ActionButton("Close", "document.getElementById('conf_wiz_" + id + "').style.display = 'none';", "Close") + "</div>";
            string onclickWizard = "ShowModal('" + wizardInfo.BaseInfo.Title.Translate(lang).Replace("\\", "\\\\").Replace("'", "\\'") + "','" + wizardInfo.GetLink() + "')";
            string button = wizardInfo.BaseInfo.ButtonTitle == null ? "Wizard" : wizardInfo.BaseInfo.ButtonTitle.Translate(lang);
            return link + "<div class='input-group input-group-sm'><span class='input-group-btn'><button class='btn btn-default btn-sm' type='button' onclick=\"" + onclickWizard + "\" >" + button + "</button></span></div>";
        }


        /// <summary>
        /// A right-aligned button with a play icon that runs onclick. The id argument does not
        /// appear in the returned markup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExecuteButton(string id, string onclick)
        {
            return "<div class='input-group input-group-sm'><button class='btn btn-default btn-sm pull-right' type='button' onclick=\"" + onclick + "\" ><span class='glyphicon glyphicon-play'></span></button></div>";
        }

        /// <summary>
        /// A right-aligned button whose buttonName is inserted as given and which runs onclick when
        /// clicked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ActionButton(string id, string onclick, string buttonName)
        {
            return "<div class='input-group input-group-sm'><button class='btn btn-default btn-sm pull-right' type='button' onclick=\"" + onclick + "\" >" + buttonName + "</button></div>";
        }

        /// <summary>
        /// Links to the site page for the equipment's absolute path, colored by the equipment's
        /// alarm severity. Equipment that is not present is shown struck through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBtnForEquipment(Equipment equ, string lang)
        {
            string style = "";
            if (!equ.Present)
            {
                style = " style='text-decoration:line-through'";
            }
            string path = equ.GetAbolutePath();
            // The label is the translated display name, then the numeric id formatted with the
            // shared culture in parentheses, then any short description.
            string ret = "<a class='btn btn-xs btn-tree " + GetBtnStyleForSeverityType(equ.MyAlarmSeverityType) + "' "
                + style
                + " href=\"index.html?page=site&amp;equPath="
                + System.Net.WebUtility.HtmlEncode(path) + "&lang=" + System.Net.WebUtility.HtmlEncode(lang) + "\">"
                + System.Net.WebUtility.HtmlEncode(ZalmeMex.Features.Strings.StrPtr.Translate(equ.StdInfo.DisplayName, lang))
                + " (" + equ.Id.ToString(CompasStaticVars.TheCultureInfo) + ")" + EquHtmlHelper.ShortDescriptionIfExist(equ) + "</a>";
            return ret;
        }

        /// <summary>
        /// Links to the alarm table view of the alarm's equipment. The color comes from the alarm's
        /// own severity, while the strike-through depends on whether its equipment is present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBtnForAlarm(ElementAlarm ea, string lang)
        {
            string style = "";
            var equ = ea.Equip;
            if (!equ.Present)
            {
                style = " style='text-decoration:line-through'";
            }
            string path = equ.GetAbolutePath();
            string ret = "<a class='btn btn-xs " + GetBtnStyleForSeverityType(ea.SeverityType) + "' "
                + style
                + " href=\"index.html?page=site&amp;equPath="
                + System.Net.WebUtility.HtmlEncode(path) + "&amp;view=alarm_table&lang = " + System.Net.WebUtility.HtmlEncode(lang) + "\">"
                + System.Net.WebUtility.HtmlEncode(ea.NamePtr.Translate(lang))
                + "</a>";
            return ret;
        }

        /// <summary>
        /// Works like GetBtnForAlarm but targets the event table view and takes its color from the
        /// event's severity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBtnForEvent(EquipmentElementEvent ee, string lang)
        {
            string style = "";
            var equ = ee.Equipment;
            var element = ee.ElementEvent;
            if (!equ.Present)
            {
                style = " style='text-decoration:line-through'";
            }
            string path = equ.GetAbolutePath();
            string ret = "<a class='btn btn-xs btn-multi " + GetBtnStyleForSeverityType(element.TheEventSeverityType) + "' "
                    + style
                    + " href=\"index.html?page=site&amp;equPath="
                    + System.Net.WebUtility.HtmlEncode(path) + "&amp;view=event_table&lang = " + System.Net.WebUtility.HtmlEncode(lang) + "\">"
                    + System.Net.WebUtility.HtmlEncode(element.NamePtr.Translate(lang))
                    + "</a>";
            return ret;
        }


        /// <summary>
        /// Maps severity to a Bootstrap button class. Critical and Major give btn-danger, Minor
        /// gives btn-warning, Warning gives btn-info, and None or any other value gives
        /// btn-primary.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBtnStyleForSeverityType(ZalmeMex.Elements.SomeEnum.SeverityType sev)
        {
            switch (sev)
            {
                case ZalmeMex.Elements.SomeEnum.SeverityType.Critical:
                case ZalmeMex.Elements.SomeEnum.SeverityType.Major:
                    return "btn-danger";
                case ZalmeMex.Elements.SomeEnum.SeverityType.Minor:
                    return "btn-warning";
                case ZalmeMex.Elements.SomeEnum.SeverityType.Warning:
                    return "btn-info";
                case ZalmeMex.Elements.SomeEnum.SeverityType.None:
                default:
                    return "btn-primary";
            }
        }
    }
}
