/*
 * Fetches the site map SVG for cg under the id site_map, wraps its markup in a SmartPanel titled
 * Map with the id mapuid and the current request, and appends that panel's HTML to strb.
 */
using System.Text;
using System.Diagnostics.CodeAnalysis;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Elements;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.Html;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Html
{
    public static class HtmlV2Map
    {


        public static void AppendHtml(StringBuilder strb, CompasGlobals cg, RequestInfo requestInfo)
        {
            Svg.SvgDiv map = Svg.SvgStandards.GetSvgMap(cg, "site_map");
            StringBuilder mapHtml = map.GetHtmlCode(true);
            
            SmartPanel tmpSmart = new SmartPanel("Map",mapHtml,"mapuid", requestInfo,false);

            strb.Append(tmpSmart.GetHtmlBlock());
        }
    }
}
