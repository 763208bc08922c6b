/*
 * Publishes a virtual file named "alpha_products.csv" through the content manager. The delegate
 * fetches PellaNors.GetAllProductInfoCsv each time the content manager calls it, so the CSV is
 * built then, not at registration.
 */
using System.Text;

using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ZalmeMex.Models;

namespace ZalmeMex.Features.Csv
{
    public class CsvGenerator: CompasFeature, IGenerateContent 
    {
        public void RegisterContent()
        {
            const string csvFileName = "alpha_products.csv";
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder(
                csvFileName,
                delegate(ref StringBuilder html, RequestInfo info) { html.Append(PellaNors.GetAllProductInfoCsv()); }
                );
        }
        /// <summary>
        /// Registers under the feature name "CSV Generator", passing null as the third argument.
        /// </summary>
        public CsvGenerator(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals, "CSV Generator", null)
        {
        }
    }
}
