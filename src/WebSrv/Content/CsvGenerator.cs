/*
 * Registers four virtual CSV files on the web server kept in the shared globals. Each file is a
 * callback that fills a StringBuilder whenever that file is requested. Registration happens once
 * in SetUpWebServer. The handlers read the site and license from the globals at request time, not
 * when they are registered.
 */
using System.Text;
using System.Linq;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using ZalmeMex.WebSrv.Content;
using ZalmeMex.Elements;
using ZalmeMex.Csv;
using ZalmeMex.Strings;
using ZalmeMex.Registration;
using ZalmeMex.Features.Strings;
using static ZalmeMex.Strings.CStr.Gen;

namespace ZalmeMex.WebSrv.Content
{
    public class CsvGenerator
    {
        public void SetUpWebServer()
        {
            WebServer webServer = _compasMonitoringGlobals.Webserver;

            webServer.AddVirtualFileStringBuilder("user_default_strings.csv", (ref StringBuilder strB, InfoForResponseGeneration info) =>
            {
                DefaultNameGroupSubgroupSubgroup2.AppendAllUsedDefaultStringsAsCsv(ref strB);
            });

            webServer.AddVirtualFileStringBuilder("translation.csv", (ref StringBuilder strB, InfoForResponseGeneration info) =>
            {
                StrPtr.AppendTranslationCsv(strB, info.Lang, true);
            });

            webServer.AddVirtualFileStringBuilder("data_record.csv", (ref StringBuilder strB, InfoForResponseGeneration info) =>
            { 
                Equipment equipment = null;
                // Looks up the equipment named by the "path" query value. If that value is missing
                // or does not resolve, it falls back to the entry with key 1 in
                // EnergySystem1.DicoDcSystems, provided both exist.
                if (info.Hash["path"] != null)
                    equipment = _compasMonitoringGlobals.Site.GetEquipment(info.Hash["path"].ToString());
                if (equipment == null)
                {
                    if (_compasMonitoringGlobals.Site.EnergySystem1 != null && _compasMonitoringGlobals.Site.EnergySystem1.DicoDcSystems.ContainsKey(1))
                        equipment = _compasMonitoringGlobals.Site.EnergySystem1.DicoDcSystems[1];
                }

                // A missing "period" or "type" value becomes an empty string before being passed
                // to CsvEquipment.GetCsvFile.
                string period = "";
                if (info.Hash["period"] != null)
                    period = info.Hash["period"].ToString();

                string type = "";
                if (info.Hash["type"] != null)
                    type = info.Hash["type"].ToString();
                
                // Without the LicInfo.Asset option, the response is the LicenseRequired text
                // translated to the request language. With the option but no equipment found, the
                // file is empty.
                if (_compasMonitoringGlobals.MyLicense.HasOption(LicInfo.Asset))
                {
                    if (equipment!=null)
                        strB.Append(CsvEquipment.GetCsvFile(equipment, period, type));
                }
                else
                    strB.Append(LicenseRequired.Translate(info.Lang));
            });

             webServer.AddVirtualFileStringBuilder("alpha_products.csv", (ref StringBuilder html, InfoForResponseGeneration info) =>
             {
                  html.Append(PellaNors.GetAllProductInfoCSV());
             });
        }

        /// <summary>
        /// Supplies the web server, the site and the license read by every handler; it is set once
        /// in the constructor.
        /// </summary>
        private readonly CompasGlobals _compasMonitoringGlobals;

        public CsvGenerator(CompasGlobals compasMonitoringGlobals)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }
    }
}
