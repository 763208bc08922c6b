/*
 * Writes a standalone SVG document that holds one empty group into the given builder. Its viewBox
 * is sized from the optional height and width request parameters, which default to 300 and 600.
 */
using System.Security;
using System.Text;

namespace ZalmeMex.WebSrv.Content.svg
{
    internal static class SvgDashStd
    {
        #region Public Methods

        public static void DashStd(StringBuilder str, InfoForResponseGeneration info)
        {
            string height = "300";
            if (info.Hash.ContainsKey("height"))
            {
                // The cast throws if the hash holds a non-string value under this key.
                height = (string) info.Hash["height"];
            }
            string width = "600";
            if (info.Hash.ContainsKey("width"))
            {
                width = (string)info.Hash["width"];
            }
            // Escaping turns &, <, >, quotes and apostrophes into entities, so each parameter
            // stays inside the viewBox attribute value.
            height = SecurityElement.Escape(height);
            width = SecurityElement.Escape(width);
            
            str.Append(@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""no""?>");
            // Width and height are fixed at 100%, so the parameters only set the coordinate space
            // and aspect ratio.
            str.Append(@"<svg xmlns:svg=""http://www.w3.org/2000/svg"" xmlns=""http://www.w3.org/2000/svg"" id=""svg1"" viewBox=""0 0 "+width+@" " + height + @""" height=""100%"" width=""100%"" version=""1.1""><g id=""layer1""/></svg>");
        }

        #endregion Public Methods
    }
}
