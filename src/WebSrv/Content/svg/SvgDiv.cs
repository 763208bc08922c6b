/*
 * Builds an HTML div that embeds an SVG drawing and a jQuery script that keeps text in the drawing
 * filled with live values. The SVG source is loaded from embedded resources first and from a file
 * second. Every id, href and url reference in it is then prefixed with DivName, so several
 * diagrams can share one page. Each SvgTextArea in ListArea adds three pieces of script: an
 * Id/Path entry in the get.json request, a variable read from the response, and a jQuery line that
 * writes that variable into its element. Script holds extra code that runs after those lines and
 * must be set before GetHtmlCode.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZalmeMex.WebSrv.Content.svg
{
    #region Public Classes

    public class SvgDiv
    {
        #region Public Constructors

        public SvgDiv(string divName, string svgPath)
        {
            ListArea = new List<SvgTextArea>();
            DivName = divName;
            SvgPath = svgPath;
        }

        #endregion Public Constructors

        /// <summary>
        /// DivName is joined into JavaScript function and variable names as well as into element
        /// ids, so it must also be valid inside an identifier.
        /// </summary>
        public string DivName;
        public List<SvgTextArea> ListArea;
        /// <summary>
        /// Script is appended to the success handler after its `&lt;![div]&gt;` placeholders are
        /// replaced by DivName. GetHtmlCode calls Replace on it, so it must not be null at that
        /// point.
        /// </summary>
        public string Script;
        public string SvgPath;

        #region Public Methods

        /// <summary>
        /// Joins the text areas' entries with ", " inside brackets. For example, areas A and B give
        /// "[{'Id':'A', 'Path':'p'}, {'Id':'B', 'Path':'q'}]", and an empty list gives "[]".
        /// </summary>
        public StringBuilder GetJsonPostData()
        {
            StringBuilder postDataString = new StringBuilder("[");
            bool first = true;
            foreach (SvgTextArea svgTextArea in ListArea)
            {
                if (!first)
                {
                    postDataString.Append(", ");
                }
                postDataString.Append(svgTextArea.GetJsonPostData());
                first = false;
            }
            postDataString.Append("]");
            return postDataString;
        }

        /// <summary>
        /// Produces one var declaration per text area. These must come before the update lines that
        /// read the variables.
        /// </summary>
        public StringBuilder GetVarDecoded()
        {
            StringBuilder varDecodedString = new StringBuilder("");
            foreach (SvgTextArea svgTextArea in ListArea)
            {
                varDecodedString.Append(svgTextArea.GetStringDecodeVar(DivName));
            }
            return varDecodedString;
        }

        /// <summary>
        /// Produces one jQuery update line per text area, in ListArea order.
        /// </summary>
        public StringBuilder GetSvgUpdateJquery()
        {
            StringBuilder svgUpdateJqueryString = new StringBuilder("");
            foreach (SvgTextArea svgTextArea in ListArea)
            {
                svgUpdateJqueryString.Append(svgTextArea.GetSvgUpdateJquery(DivName));
            }
            return svgUpdateJqueryString;
        }

        /// <summary>
        /// Looks up "svg/" plus the path among the cached embedded resources of the default web
        /// folder. A miss returns "" so that the caller falls back to the file system.
        /// </summary>
        public static string GetSvgSourceFromRessources(string path)
        {
            byte[] finalBytes = Features.Files.EmbeddedRessourcesCached.GetRessource(Monitoring.CompasStaticVars.DefaultWebFolder, "svg/" + path, false);
            if (finalBytes == null)
            {
                return "";
            }
            return Encoding.UTF8.GetString(finalBytes, 0, finalBytes.Length);
        }

        public static string GetSvgSourceFromFile(string path)
        {
            string returnSt = "";
            // With OpenOrCreate, a missing file in an existing folder is read as an empty string
            // instead of throwing FileNotFoundException. GetHtmlCode then reports that empty
            // string as not found.
            using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Read))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    returnSt = sr.ReadToEnd();
                }
            }
            return returnSt;
        }

        /// <summary>
        /// The resource is tried before the file. The same SvgPath is used for both lookups.
        /// </summary>
        public StringBuilder GetHtmlCode(bool autoRefresh)
        {
            string svgSource = GetSvgSourceFromRessources(SvgPath);

            if (string.IsNullOrEmpty(svgSource))
            {
                svgSource = GetSvgSourceFromFile(SvgPath);
            }

            if (string.IsNullOrEmpty(svgSource))
            {
                return new StringBuilder("Error - SVG NOT FOUND");
            }
            // The XML declaration is removed because it may not appear inside an HTML div. Only
            // this exact form of the declaration is matched.
            string svgFinalSourceOriginal = svgSource.Replace(@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""no""?>", "");
            // With DivName "Dc1", id="BattUp" becomes id="Dc1BattUp". The href and url(#
            // replacements keep internal references pointing at the renamed ids.
            string svgFinalSourceImportant = svgFinalSourceOriginal.Replace("id=\"", "id=\"" + DivName);
            string svgFinalSourceImportantSup = svgFinalSourceImportant.Replace("href=\"#", "href=\"#" + DivName);
            string svgFinalSourceImportantSup2 = svgFinalSourceImportantSup.Replace("url(#", "url(#" + DivName);

            StringBuilder divContent = new StringBuilder(@"<div id=""" + DivName + @""" style ='max-height:200px;'"">"
                                                         + svgFinalSourceImportantSup2 + "</div>");

            divContent.Append(@"        <script>       $(document).ready(function() {                                                                                       ");
            divContent.Append(@"        function callServerSideMethods" + DivName + @"() {                                               ");
            divContent.Append(@"            jQuery.ajax({                                                                                     ");
            divContent.Append(@"                type: ""POST"",                                                                               ");
            divContent.Append(@"                url: ""get.json"",                                             ");
            divContent.Append(@"                contentType: ""application/json; charset=utf-8"",                                             ");
            divContent.Append(@"                dataType: ""json"",                                             ");
            // The post data sits inside a double-quoted JavaScript string. This works only because
            // GetJsonPostData quotes with apostrophes.
            divContent.Append(@"                data: """ + GetJsonPostData() + @""",                                             ");
            divContent.Append(@"                success: OnSuccess" + DivName + @",                                                          ");
            divContent.Append(@"                error: function(response) {                                                                   ");
            divContent.Append(@"                }                                                                                             ");
            divContent.Append(@"            });                                                                                               ");
            divContent.Append(@"        }                                                                                                     ");

            // The handler opens with jsonObj bound to the response, and the decode lines read from
            // it.
            string onSuccessFunction = "if(response != null)\r\n                           {\r\n                                    var jsonObj = response;\n";
            onSuccessFunction += GetVarDecoded();
            onSuccessFunction += GetSvgUpdateJquery();
            // The replaced text is stored back into Script, so a second call finds no placeholders
            // left to replace.
            Script = Script.Replace("<![div]>", DivName);
            onSuccessFunction += Script;
            onSuccessFunction += "}";
            // Every "#" in the handler is prefixed, including the selectors in the update lines
            // and in Script. For example, '#BattDown' becomes '#Dc1BattDown' to match the renamed
            // ids.
            onSuccessFunction = onSuccessFunction.Replace("#", "#" + DivName);
            divContent.Append(@"       function OnSuccess" + DivName + @"(response) {                                                    ");
            divContent.Append(onSuccessFunction);
            divContent.Append(@"       }                                                                                                      ");

            // One request is sent as soon as the page is ready, whether or not autoRefresh is set.
            divContent.Append(@"        callServerSideMethods" + DivName + @"();                                                ");
            if (autoRefresh)
            {
                // Polling repeats every 5000 ms. Each div assigns the same global svgUpdater, so
                // it holds only the most recent interval handle.
                divContent.Append(@"       svgUpdater = setInterval(function () {                                                                              ");
                divContent.Append(@"                 callServerSideMethods" + DivName + @"();                                                ");
                divContent.Append(@"       }, 5000);                                                                                              ");
            }
            divContent.Append(@"    });    </script>                                                                                             ");
            return divContent;
        }

        #endregion Public Methods
    }

    #endregion Public Classes
}
