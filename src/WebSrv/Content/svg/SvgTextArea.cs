/*
 * Binds one SVG element id to a data path and a display format. It produces the request entry, the
 * response-variable declaration and the jQuery update line that SvgDiv joins into its script.
 */
using System;

namespace ZalmeMex.WebSrv.Content.svg
{
    #region Public Classes

    public class SvgTextArea
    {
        public string Id;
        public string Path;
        public string Format;
        public string Script;


        #region Public Constructors

        public SvgTextArea(string id, string path, string format)
        {
            Script = "";
            Id = id;
            Path = path;
            Format = format;
        }
        #endregion Public Constructors

        #region Public Methods

        public string GetJsonPostData()
        {
            return "{'Id':'" + Id + "', 'Path':'" + Path + "'}";
        }

        public string GetSvgUpdateJquery(string divName)
        {
            // With Id "AC1", div "Dc1" and format "{0} V", this gives
            // jQuery('#AC1').html(jQuery.parseHTML('' + vDc1AC1+ ' V')); and SvgDiv later rewrites
            // the selector to '#Dc1AC1'.
            return "jQuery('#" + Id + "').html(jQuery.parseHTML('" + Format.Replace("{0}", "' + v" + divName + Id + "+ '") + "'));\n";
        }

        public string GetStringDecodeVar(string divName)
        {
            // Only the first response object whose Id matches is used. If none matches, reading
            // .Value of undefined throws in the browser.
            return "var v" + divName + Id + " = getObjects(jsonObj,'Id','" + Id + "')[0].Value;\n";
        }

        #endregion Public Methods
    }

    #endregion Public Classes
}
