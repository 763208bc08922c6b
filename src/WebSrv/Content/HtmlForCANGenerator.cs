/*
 * Builds the HTML for the CAN information block. For each physical channel it adds a line break, a
 * table header cell naming the channel, and the channel's own HTML. It then wraps the whole
 * content in a titled block.
 */
using ZalmeMex.Can;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalmeMex.WebSrv.Content
{
    public class HtmlForCANGenerator
    {
        public static StringBuilder GetHtmlCANInfoHeader()
        {
            // Opens a table and a row but closes neither; the caller appends the rest.
            StringBuilder returnhtml = new StringBuilder(@"<table class=""centered-table"">");
            returnhtml.Append(@"<tr>");
            return returnhtml;
        }

        public static StringBuilder GetHtmlCANInfo(List<PhysicalCANChannel> physicalCANChannels)
        {
            StringBuilder returnhtml = new StringBuilder();

            foreach(PhysicalCANChannel physicalCANChannel in physicalCANChannels)
            {
                returnhtml.Append("<br>");
                returnhtml.Append(GetHtmlCANInfoHeader());
                returnhtml.Append(@"<th class=""line_name"">Physical Channel: CAN" + physicalCANChannel.CANDriverID + "</th>");
                returnhtml.Append(physicalCANChannel.GetHTMLCanInfo());
            }
            // With an empty list, the block is wrapped around empty content.
            HtmlGenerator.IncludeInHtmlBlock(ref returnhtml, "CAN Information", 1, "caninformation");

            return returnhtml;

        }
    }
}
