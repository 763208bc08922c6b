/*
 * Adds the user guide list, built by PellaNors, to the page inside container and row divs.
 */
namespace ZalmeMex.Features.Html
{
	public class IndexSubPageControllerUserGuides : IndexSubPage
	{
		public override void Process(ref System.Text.StringBuilder html, ZalmeMex.Features.WebSrv.RequestInfo requestInfo, ZalmeMex.Monitoring.CompasGlobals compasMonitoringGlobals)
		{
				html.Append("<div class ='container'><div class = 'row'>");
				html.Append(ZalmeMex.Models.PellaNors.HmtlListOfTableEntriesV2());
				html.Append("</div></div>");

		}
	}
}
