/*
 * Enables a licensed feature that, on initialisation, replaces the content manager's dashboard and
 * branding. The dashboard delegate copies each request's fields into the structure the Galrotec
 * dashboard generator takes. It uses an empty login when none is given and an auth id of 0 when no
 * user is attached.
 */
using System.Text;
using System.Windows.Forms;
using ZalmeMex.Devices;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.License;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv;
using ZalmeMex.WebSrv.Content.HtmlV2;

namespace ZalmeMex.Features.Specific.Galrotec
{
    /// <summary>
    /// Galrotec service management
    /// </summary>
    public class GalrotecMgr : CompasFeature
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="compasGlobals">CompasGlobals</param>
        public GalrotecMgr(CompasGlobals compasGlobals)
            : base(compasGlobals, "Galrotec", null)
        {
            // Ties the feature to the Galrotec license entry.
            RequiredLicense = LicInfo.Galrotec;
        }

        /// <summary>
        /// Initializes the feature.
        /// </summary>
        protected override void InitFeature()
        {
            // dashboard
            CompasGlobals.ContentMgr.Dashboard = (ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasGlobals) => HtmlV2DashboardGalrotec.AppendDashboardGalrotec(ref html, new InfoForResponseGeneration { Hash = requestInfo.Hash, AskedFile = requestInfo.AskedFile, AskedFileWithPath = requestInfo.AskedFileWithPath, formatIsXls = requestInfo.FormatIsXls, Login = requestInfo.Login ?? "", AuthID = requestInfo.User != null ? requestInfo.User.Id : 0 }, compasGlobals);
            // Branding settings on the shared content manager: the application name, no footer
            // logo, and a specific footer CSS class.
            CompasGlobals.ContentMgr.ApplicationName = "UCC";
            CompasGlobals.ContentMgr.RemoveFooterLogo = true;
            CompasGlobals.ContentMgr.FooterClass = "footerJALBELIO";
        }
    }
}
