/*
 * Builds the dashboard HTML: a container with three grid columns, each holding one titled box. All
 * three boxes currently receive a separately built active-alarm table. Each table walks the
 * equipment tree from the site root depth first, adding one row per active alarm coloured by
 * severity.
 */
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;

namespace ZalmeMex.WebSrv.Content
{
	internal class DashBoardHtmlGenerator
	{
		private readonly CompasGlobals _compasMonitoringGlobals;

        public DashBoardHtmlGenerator(CompasGlobals compasMonitoringGlobals)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }



        /// <summary>
        /// Appends the outer container, then the left, middle and right columns in that order. Each
        /// GetBoxAlarmSummary call walks the whole tree again.
        /// </summary>
        public void AppendPanelDashBoard(ref StringBuilder html, InfoForResponseGeneration info)
        {
            StringBuilder boxGauche = new StringBuilder("<div class=\"grid_6\">");  //Only Alarmes
            StringBuilder boxMiddle = new StringBuilder("<div class=\"grid_6\">");
            StringBuilder boxDroite = new StringBuilder("<div class=\"grid_6\">");
            
            html.Append("<div id=\"content\" class=\"container_16\">");

            AppendBox("Active Alarms", ref boxGauche, GetBoxAlarmSummary());
            AppendBox("TEST1", ref boxMiddle, GetBoxAlarmSummary());
            AppendBox("TEST2", ref boxDroite, GetBoxAlarmSummary());


            boxGauche.Append("</div>");
            boxMiddle.Append("</div>");
            boxDroite.Append("</div>");


            html.Append(boxGauche);
            html.Append(boxMiddle);
            html.Append(boxDroite);

            html.Append("</div>");
        }

        /// <summary>
        /// Box layout is a heading, a "View More" link pointing at "#", and then newHtml.
        /// </summary>
        public void AppendBox(string name, ref StringBuilder targetHtml, StringBuilder newHtml)
        {
            targetHtml.Append("<div class = \"box\">");
            targetHtml.Append("<h2>" + name + "</h2>");
            targetHtml.Append("<div class=\"utils\">");
            targetHtml.Append("<a href=\"#\">View More</a>");
            targetHtml.Append("</div>");
            targetHtml.Append(newHtml);
            targetHtml.Append("</div>");
        }




        public StringBuilder GetBoxAlarmSummary()
        {
            StringBuilder html = new StringBuilder();
            html.Append("<table class=\"boxtable\">");
            html.Append("<thead>");
            html.Append("<th class=\"line_title\">From</th>");
            html.Append("<th class=\"line_title\">Name</th>");
            html.Append("</thead><tbody>");

            // Starts at the site root; nested equipment is reached by recursion.
            AppendEquipmentAlarms(_compasMonitoringGlobals.Site, ref html);

            html.Append("</tbody></table>");


            return html;

        }

        public void AppendEquipmentAlarms(Equipment equ, ref StringBuilder html)
        {
            string alarmClass;
            // The lock is held only while this equipment's alarms are read and is released before
            // recursing, so locks on sub-equipment are never nested inside it.
            lock (equ.TableAlarm)
            {
                foreach (ElementAlarm alarm in equ.TableAlarm)
                {
                    if (alarm.IsOn)
                    {
                        alarmClass = @"class=""cell_none""";
                        // Major and Critical show red, Minor orange and Warning blue; every other
                        // severity keeps cell_none.
                        if ((alarm.SeverityType == SomeEnum.SeverityType.Major) || (alarm.SeverityType == SomeEnum.SeverityType.Critical))
                            alarmClass = @"class=""cell_red""";
                        else if (alarm.SeverityType == SomeEnum.SeverityType.Minor)
                            alarmClass = @"class=""cell_orange""";
                        else if (alarm.SeverityType == SomeEnum.SeverityType.Warning)
                            alarmClass = @"class=""cell_blue""";

                        html.Append(@"<tr>");
                        // Each row shows the owning equipment's display name, then the alarm name.
                        html.Append(@"<td " + alarmClass + ">" + equ.StdInfo.DisplayName + "</td>");
                        html.Append(@"<td " + alarmClass + ">" + alarm.Name + "</td>");
                        html.Append(@"</tr>");
                    }
                }
            }

            // Recursive call
            foreach (Equipment subEqu in equ.ListOfSubEquipment)
            {
                // Depth first, so a parent's rows come before those of its sub-equipment.
                AppendEquipmentAlarms(subEqu, ref html);
            }
        }
    }
}
