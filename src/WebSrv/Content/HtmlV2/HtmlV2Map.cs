/*
 * Renders the site map SVG into one panel titled "Map" and appends its HTML to the builder. The
 * panel uses the fixed id "mapuid" rather than an id from the dashboard counter.
 */
#region using

using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv.Content.svg;

#endregion

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    public static class HtmlV2Map
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendHtml(StringBuilder strb, CompasGlobals cg, InfoForResponseGeneration info)
        {
            var svgMap = SvgStandards.GetSvgMap(cg, "site_map");
            var map = svgMap.GetHtmlCode(true);
            var smartPanel = new SmartPanel("Map", map, "mapuid", info, false);
            strb.Append(smartPanel.GetHtmlBlock());
        }
    }
}
