/*
 * Builds an HTML table of RS485 serial devices with one row per device. Each row shows the bus,
 * the Modbus address, the model, and whether the device's last read timed out.
 */
using System;
using System.Linq;
using System.Text;

using ZalmeMex.Features.SerialBus;
using ZalmeMex.Collections;

namespace ZalmeMex.WebSrv.Content
{
    internal class HtmlForDeviceGenerator
    {
        public static StringBuilder GetHmltForRs485SerialDevices(DeviceCollection<SerialDevice> listOfDevices)
        {
            StringBuilder strB = new StringBuilder(@"<table class=""table table-condensed table-responsive"">");
            strB.Append("<thead><tr>");
            strB.Append(@"<th class=""line_name"">Bus</th>");
            strB.Append(@"<th class=""line_name"">Modbus Address</th>");
            strB.Append(@"<th class=""line_name"">Model</th>");
            strB.Append(@"<th class=""line_name"">Time-out</th>");
            strB.Append("</tr></thead><tbody>");
            foreach (SerialDevice dev in listOfDevices)
            {
                SerialDevice rs485 = dev;
                // Null entries in the collection are skipped rather than producing an empty row.
                // An empty collection still yields the header and an empty tbody.
                if (rs485 != null)
                {
                    // The Bus column shows InfoRs485.SubType and the Model column shows
                    // InfoRs485.Type.
                    strB.Append("<tr><td>" + rs485.InfoRs485.SubType + "</td><td>" + rs485.InfoRs485.Rs485Address + "</td><td>" + rs485.InfoRs485.Type + "</td>");
                    strB.Append("<td>" + (rs485.LastReadTimeout() ? "yes" : "no") + "</td></tr>");
                }
            }
            strB.Append("</tbody></table>");
            return strB;
        }
    }
}
