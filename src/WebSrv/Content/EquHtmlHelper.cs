using ZalmeMex.Equipments;

namespace ZalmeMex.WebSrv.Content
{ 
    internal static class EquHtmlHelper
    {
        /// <summary>
        /// Used in an html, returns the equipment short description separated by a tiret with a space in front of it.
        /// </summary>
        public static string ShortDescriptionIfExist(Equipment equ)
        {
            // Returning "" for missing equipment or proxy lets callers concatenate the result
            // unconditionally.
            if ((equ == null) || (equ.Proxy == null))
                return "";

            string result = equ.Proxy.MyShortDescription();

            // E.g. "Rectifier" becomes " - Rectifier"; an empty description stays empty, so no
            // dangling dash appears.
            if (result != "")
                result = " - " + result; 

            return result;
        }
    }
}
