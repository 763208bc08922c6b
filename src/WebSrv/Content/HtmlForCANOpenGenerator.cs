/*
 * Builds a debug HTML table of the CANopen nodes on the monitor's CAN channel. GetHtmlCANOpenInfo
 * checks the channel count, adds a header row, then appends one body per logical channel. The
 * header and the bodies take the same flag, so the three extra channel columns appear in both or
 * in neither. Each body reads its channel's nodes under a lock on the channel object, writes one
 * row per node in ascending id, and passes the text to HtmlGenerator.IncludeInHtmlBlock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Monitoring;

namespace ZalmeMex.WebSrv.Content
{
    public class HtmlForCANOpenGenerator
    {
        /// <summary>
        /// For debugging, produces a summary of the cannet and the nodes on it.
        /// </summary>
        /// <param name="compasMonitoringGlobals"></param>
        /// <returns></returns>
        public static StringBuilder GetHtmlCANOpenInfo(CompasGlobals compasMonitoringGlobals)
        {
            // Only a single logical channel is handled; with two or more, an exception is thrown
            // before any HTML is built.
            if (compasMonitoringGlobals.CANChannels.Count > 1)
            {
              throw new Exception("unimplemented: need to make GetHTMLCanInfo work with 1+ logical can channels");   
            }

            StringBuilder sb = new StringBuilder("<table class=\"centered-table\">");
            // The extra columns depend on the physical channel count: with one logical channel
            // over two physical ones, the header and the rows gain Logical Channel, Channel ID and
            // Physical Channel.
            bool supportMultiPhysicalChannels = compasMonitoringGlobals.PhysicalCANChannels.Count > 1;

            sb.Append(GetHtmlCANOpenInfoHeader(supportMultiPhysicalChannels));

            for (int channelIndex = 0; channelIndex < compasMonitoringGlobals.CANChannels.Count; channelIndex++)
            {
                sb.Append(GetHtmlCANOpenInfoBodyForChannel(channelIndex, compasMonitoringGlobals.CANChannels[channelIndex], supportMultiPhysicalChannels));
            }

            return sb;
        }

        public static StringBuilder GetHtmlCANOpenInfoHeader(bool SupportMultiPhysicalChannels)
        {
            var sb = new StringBuilder("<table class=\"centered-table\">");

            sb.Append("<tr>");
            if (SupportMultiPhysicalChannels)
            {
                sb.Append("<th class=\"line_name\">Logical Channel</th>");
                sb.Append("<th class=\"line_name\">Channel ID</th>");
                sb.Append("<th class=\"line_name\">Physical Channel</th>");
            }
            sb.Append("<th class=\"line_name\">Node ID</th>");
            sb.Append("<th class=\"line_name\">Node Available</th>");
            sb.Append("<th class=\"line_name\">HW Info</th>");
            sb.Append("<th class=\"line_name\">SW Info</th>");
            sb.Append("<th class=\"line_name\">Product Name</th>");
            sb.Append("</tr>");
            return sb;
        }

        public static StringBuilder GetHtmlCANOpenInfoBodyForChannel(int channelIndex, Can.LogicalCANChannel CANChannel, bool SupportMultipleLogicalChannels)
        {
            var sb = new StringBuilder();

            // The lock is held while the keys are copied and the rows are built, so code that
            // locks the same channel object cannot interleave with this read.
            lock (CANChannel)
            {
                var nodes = new List<uint>();

                //get all the node ids from the device info dictionary
                foreach (uint nodeId in CANChannel.DicoCanOpenNode.Keys)
                {
                    nodes.Add(nodeId);
                }

                // Sorting the copied ids puts the rows in ascending node id, whatever order the
                // dictionary enumerates them in.
                nodes.Sort();

                //iterate through the different nodes
                foreach (uint nodeId in nodes)
                {
                    CanOpen.Nodes.CanOpenNode node = CANChannel.DicoCanOpenNode[nodeId];

                    sb.Append("<tr>");

                    if (SupportMultipleLogicalChannels)
                    {
                      sb.Append("<th class=\"cell_left\">" + channelIndex + "</th>");
                      sb.Append("<th class=\"cell_left\">" + nodeId + "</th>");
                      // Shows the physical driver as CAN followed by its id, e.g. CANDriverID 1
                      // gives CAN1.
                      sb.Append("<th class=\"cell_left\">CAN" + CANChannel.DicoCanOpenNode[nodeId].CANOpen.CANDriverID + "</th>");  
                    }
                 
                    sb.Append("<th class=\"cell_left\">" + node.MyNodeId.ToString(CompasStaticVars.TheCultureInfo) + "</th>");
                    sb.Append("<th class=\"cell_left\">");

                    if (node.IsAvailable)
                    {
                        // e.g. a MsBetweenHeartBeat of 500 prints "true - Heartbeat(500 ms)"; the
                        // last-communication line below is added in both cases.
                        sb.Append("true - Heartbeat(" + node.MsBetweenHeartBeat.ToString(CompasStaticVars.TheCultureInfo) + " ms)");
                    }
                    else
                    {
                        sb.Append("false");
                    }
                    sb.Append("<br>");
                    sb.Append("Last Comm : " + node.DurationSinceLastCommunication + "ms ago");

                    sb.Append("</th>");

                    sb.Append("<th class=\"cell_left\">" + node.HwInfo + "</th>");
                    sb.Append("<th class=\"cell_left\">" + node.SwInfo + "</th>");
                    sb.Append("<th class=\"cell_left\">" + node.ProductName + "</th>");
                    sb.Append("</tr>");
                }
            }

            // Each channel body closes the table itself, so the outer builder adds no closing tag.
            sb.Append("</table>");

            HtmlGenerator.IncludeInHtmlBlock(ref sb, "CAN Bus Nodes", 1, "canopen");

            return sb;
        }
    }
}
