using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;

namespace ZalmeMex.WebSrv.Content.HtmlV2
{
    /// <summary>
    /// The dashboard of the Syneno licence (HtmlV2Dashboards shows it in place of the standard one): the
    /// summary of the energy system the power planning drives and the summary of its loads, each in a panel
    /// that dashDiv.html refreshes every 5 seconds.
    /// </summary>
    internal static class HtmlV2DashboardSyneno
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendDashboardSyneno(ref StringBuilder html, InfoForResponseGeneration info,
                                                 CompasGlobals compasMonitoringGlobals)
        {
            var panels = new List<SmartPanel>();

            var strSummary = new StringBuilder();
            AppendSynenoSummary(ref strSummary, info, compasMonitoringGlobals);
            // The panel id "DashSynenoSummary" is the one HtmlV2Dashboards.AppendDashDiv answers.
            panels.Add(new SmartPanel((Features.Strings.IStrPtr)CStr.Gen.RealTimeData, strSummary, "DashSynenoSummary", info, false));
            HtmlV2Dashboards.AppendJavascriptForDivRefresh(ref strSummary, "dashDiv.html?id=DashSynenoSummary",
                                                           "DashSynenoSummaryContent", 5000);

            var strLoad = new StringBuilder();
            AppendSynenoSummaryLoad(ref strLoad, info, compasMonitoringGlobals);
            panels.Add(new SmartPanel(EquStdInfo.InfoLoad.DisplayName, strLoad, "DashSynenoSummaryLoad", info, false));
            HtmlV2Dashboards.AppendJavascriptForDivRefresh(ref strLoad, "dashDiv.html?id=DashSynenoSummaryLoad",
                                                           "DashSynenoSummaryLoadContent", 5000);

            html.Append("<div class ='container'>");
            HtmlV2.AppendPanelsInContainer(ref html, panels, 2);
            html.Append("</div>");
        }

        /// <summary>
        /// The dashboard summary (the values shown in summary and the active alarms) of energy system 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendSynenoSummary(ref StringBuilder html, InfoForResponseGeneration info,
                                               CompasGlobals compasMonitoringGlobals)
        {
            EnergySystem energySystem = compasMonitoringGlobals.Site.EnergySystem1;
            if (energySystem == null)
            {
                html.Append("Nothing to display");
                return;
            }
            HtmlV2Site.AppendDashboardSummaryForEqu(energySystem, ref html, info);
        }

        /// <summary>
        /// The dashboard summary of each load of the site, in tree order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendSynenoSummaryLoad(ref StringBuilder html, InfoForResponseGeneration info,
                                                   CompasGlobals compasMonitoringGlobals)
        {
            bool anyLoad = false;
            foreach (Equipment equipment in compasMonitoringGlobals.Devices.GetListOfEquipmentOrderedAsTree())
            {
                if (equipment is Load)
                {
                    anyLoad = true;
                    HtmlV2Site.AppendDashboardSummaryForEqu(equipment, ref html, info);
                }
            }
            if (!anyLoad)
            {
                html.Append("Nothing to display");
            }
        }
    }
}
