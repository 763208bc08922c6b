/*
 * Builds and edits a shared SVG drawing and the HTML controls of the drawing page. A posted XML
 * fragment whose root is `text` becomes an SvgText in the shared document, carrying an
 * alpha:textbuilder template. UpdateVars then rewrites each text from its template by resolving
 * `{path}` placeholders through GetStringFor. AppendSelectData writes the equipment navigation
 * buttons and a select of data items whose option values use the same `{path/data/id}` form, so a
 * chosen option can serve as a text template. ModifySvg skips work while no document is set, but
 * UpdateVars expects one.
 */
using System;
using System.Text;
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv;

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    public static class HtmlV2Draw
    {
        /// <summary>
        /// Shared by every method here; null means no drawing is loaded.
        /// </summary>
        private static SvgDoc _svgDocSite = null;

        public static void ModifySvg(Request requ)
        {
            GC.KeepAlive(requ);
            // With no document loaded, the request body is ignored; the result of CreateNewElement
            // is discarded, so a failed parse is not reported to the caller.
            if (_svgDocSite == null)
                return;
            CreateNewElement(requ.DataUtf8);
        }

        /// <summary>
        /// Creates a new element in the document based on the provided XML string.
        /// </summary>
        /// <param name="content">XML string for the new element</param>
        /// <returns>TRUE if operation was successful</returns>
        public static bool CreateNewElement(string content)
        {
            // Only an exception turns this false; root names other than `text` match no case, add
            // nothing and still return true.
            bool returnCode = true;
            try
            {
                var doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external resources referenced by the
                // content.
                doc.XmlResolver = null;
                // Malformed XML throws here and ends in the catch, returning false.
                doc.LoadXml(content);
                var elt = doc.DocumentElement;
                if (elt == null)
                    return false;
                var myNode = elt.Name;
                switch (myNode)
                {
                    case "text":
                        {
                            // Defaults used for any attribute the fragment omits.
                            var x = "0";
                            var y = "0";
                            var fontSize = "20px";
                            var fill = "black";
                            var text = elt.InnerText;
                            if (elt.HasAttribute("x"))
                            {
                                x = elt.Attributes["x"].Value;
                                // Keeps only the text before the first '.', e.g. "12.75" becomes
                                // "12" and "-3.9" becomes "-3"; values without '.' pass unchanged.
                                var indexComa = x.IndexOf('.');
                                if (x.IndexOf(".", StringComparison.Ordinal) != -1)
                                    x = x.Substring(0, indexComa);
                            }
                            if (elt.HasAttribute("y"))
                            {
                                y = elt.Attributes["y"].Value;
                                var indexComa = y.IndexOf('.');
                                if (y.IndexOf(".", StringComparison.Ordinal) != -1)
                                    y = y.Substring(0, indexComa);
                            }
                            if (elt.HasAttribute("font-size"))
                            {
                                fontSize = elt.Attributes["font-size"].Value;
                            }
                            if (elt.HasAttribute("fill"))
                            {
                                fill = elt.Attributes["fill"].Value;
                            }
                            // An empty template makes UpdateVars skip this text, so its value
                            // stays the element's inner text.
                            var textBuilder = "";
                            if (elt.HasAttribute("alphatextbuilder"))
                            {
                                textBuilder = elt.Attributes["alphatextbuilder"].Value;
                            }
                            // The new text goes under the node returned by getChild on the SVG
                            // root; if the document is null this throws and the method returns
                            // false.
                            var parent = _svgDocSite.GetSvgRoot().getChild();
                            // Font size and fill are inserted verbatim, e.g. 14px and red give
                            // "text-anchor: middle;font-size:14px;...;fill:red;".
                            var newChild = new SvgText(_svgDocSite) { X = x, Y = y, Value = text, Style = @"text-anchor: middle;font-size:" + fontSize + @";font-stretch:normal;letter-spacing:0px;word-spacing:0px;fill:" + fill +@";" };
                            // UpdateVars reads this attribute back through attrAlphaTextBuilder.
                            newChild.SetAttributeValue("alpha:textbuilder", textBuilder);
                            _svgDocSite.AddElement(parent, newChild);
                            break;
                        }
                }
            }
            catch
            {
                {
                    // Any failure while parsing or adding the element is reported only as false.
                    returnCode = false;
                }
            }
            return returnCode;
        }

        /// <summary>
        /// <![CDATA[Fonction recursive pour remplacer les balises {Chemin}donnée par leur valeur.
        /// Ex:{AI7/Systeme/AlarmSen/data/0}, retournera la valeur de cette donnée.]]>
        /// </summary>
        public static string GetStringFor(CompasGlobals compasGlobals, string strBuilder)
        {
            // Only the first '{' and the first '}' after it are handled per call; recursion
            // handles the rest, e.g. "A {p} B {q}" becomes "A v1 B {q}" and then "A v1 B v2".
            var index = strBuilder.IndexOf('{');
            if (index != -1)
            {
                var index2 = strBuilder.IndexOf('}', index);
                if (index2 != -1)
                {
                    // The text between the braces is passed to the site unchanged as the lookup
                    // path.
                    var completePath = strBuilder.Substring(index + 1, index2 - index - 1);
                    var vars = "";
                    // If GetValue leaves vars empty, the placeholder simply disappears from the
                    // result.
                    compasGlobals.Site.GetValue(completePath, ref vars, 0);
                    var str = strBuilder.Substring(0, index);
                    str += vars;
                    str += strBuilder.Substring(index2 + 1);
                    strBuilder = str;
                    // A value that itself contains '{' is resolved again on the next pass.
                    if (strBuilder.IndexOf('{') == -1)
                        return strBuilder;

                    return GetStringFor(compasGlobals, strBuilder);
                }
                // A '{' with no later '}' replaces the whole string with ERROR, including any text
                // already resolved by earlier passes.
                strBuilder = "ERROR";
                return strBuilder;
            }
            return strBuilder;
        }

        /// <summary>
        /// Fonction permettant de remplacer les balises de chaque texte du SVG par leur valeur.
        /// Ex:<br>N°d'engin: {AI7/Systeme/AlarmSen/data/0}</br> <br>Devient:</br>
        /// N°d'engin: 8.<br></br>
        /// </summary>
        /// <param name="compasGlobals"></param>
        public static void UpdateVars(CompasGlobals compasGlobals)
        {
            // Requires the shared document to be set.
            var allSvgOfType = _svgDocSite.GetAllSvgOfType<SvgText>();
            foreach (var svgText in allSvgOfType)
            {
                // The template attribute is never overwritten, so every call resolves again from
                // the template rather than from the previous value.
                var attr = (string)svgText.GetAttribute(SvgAttribute._SvgAttribute.attrAlphaTextBuilder).Value;
                if (String.IsNullOrEmpty(attr))
                    continue;
                svgText.Value = GetStringFor(compasGlobals, attr);
            }
        }

        /// <summary>
        /// Append select with data.
        /// </summary>
        public static void AppendSelectData(InfoForResponseGeneration info, ref StringBuilder strb, CompasGlobals compasGlobals)
        {
            // An empty equipment path falls back to the site's relative path.
            var path = info.EquPath;
            if (String.IsNullOrEmpty(path))
                path = compasGlobals.Site.GetRelPath();
            Equipment equ = compasGlobals.Site.GetEquipmentByExactPath(path);
            // The navigation buttons are written first, followed by the data select.
            AppendStructure(equ, ref strb);
            AppendListOfData(equ, ref strb, info);

        }

        /// <summary>
        /// Append HTML to a given string builder for the equipment and its parents.
        ///
        /// It iterate over equipments and append HTML to get a sort of a file explorer.
        /// </summary>
        public static void AppendStructure(Equipment equ, ref StringBuilder html)
        {
            // Recursing before appending puts the root leftmost and the current equipment last.
            var parent = equ.ParentEquipment;
            if (parent != null)
            {
                AppendStructure(parent, ref html);
            }
            var path = equ.FullPath;
            // The button colour follows the equipment's alarm severity.
            var stylebtn = HtmlV2Generic.GetBtnStyleForSeverityType(equ.MyAlarmSeverityType);
            html.Append(@"
            <div class='btn-group btn-group-sm'>
              <a class='btn " + stylebtn + @"' href='drawing.html?equPath=" + path + @"'>" + equ.StdInfo.DisplayName + @"(" + equ.Id.ToString(CompasStaticVars.TheCultureInfo) + @")</a>
              ");
            // The dropdown caret and menu are written only for equipment with children; each child
            // link is built from ParentPath plus GetRelPath.
            if (equ.ListOfSubEquipment.Count > 0)
            {
                html.Append(@"<button type='button' class='btn " + stylebtn + @" dropdown-toggle' data-toggle='dropdown'>
                <span class='caret'></span>
              </button>");
                html.Append(@"<ul class='dropdown-menu' role='menu'>");
                foreach (var eq in equ.ListOfSubEquipment)
                {
                    var subPath = eq.ParentPath + eq.GetRelPath();
                    html.Append(@"<li><a href='drawing.html?equPath=" + subPath + @"'>" + eq.StdInfo.DisplayName + @" (" + eq.Id + @")</a></li>");
                }
                html.Append(@"</ul>");
            }
            html.Append(@"</div>");
        }

        /// <summary>
        /// Append HTML to a given string builder with a select listing the data of the equipment.
        /// </summary>
        public static void AppendListOfData(Equipment equ, ref StringBuilder html, InfoForResponseGeneration info)
        {
            // The absolute path is embedded in each option's template so it resolves independently
            // of the page's path.
            var path = equ.GetAbolutePath();
            html.Append("<select class=\"form-control\" id='strSelectData'>");
            bool isFirst = true;
            String strIdTagClass;
            foreach (var ed in equ.TableData)
            {
                // Produces a template such as "Name: {path/data/3}", followed by the unit text
                // when the item has a unit, in the syntax GetStringFor resolves.
                strIdTagClass = ed.NamePtr.Translate(info.Lang) + ": {" + path + "/data/" + ed.Id + "}";
                if (!ed.HasNoUnit)
                {
                    strIdTagClass += " " + SomeEnum.UnitToString(ed.Unit);
                }

                // Only the first option is marked selected; it also uses " : " before the value
                // where later options use " - ".
                if (isFirst)
                {
                    isFirst = false;
                    html.Append("<option selected=\"selected\" value=\"" + strIdTagClass + "\">" + ed.Id + " - " + ed.NamePtr.Translate(info.Lang) + " : " + ed.GetIfLicenceIsOkWithUnit() + "</option>");
                }
                else
                {
                    html.Append("<option value=\"" + strIdTagClass + "\">" + ed.Id + " - " + ed.NamePtr.Translate(info.Lang) + " - " + ed.GetIfLicenceIsOkWithUnit() + "</option>");
                }
            }
            html.Append("</select>");
        }
    }
}
