/*
 * Adds the licensed Syneno feature. It starts a power-planning component, swaps in a Syneno
 * dashboard and serves HTTP routes that pass requests on to that component. POST bodies go to the
 * component as JSON or XML, depending on their first character, together with the request path.
 * GET routes return its health check as XML or JSON.
 */
using System;
using System.IO;
using System.Text;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.License;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ZalmeMex.PmsFeatures.PowerPlan;
using ZalmeMex.WebSrv;
using ZalmeMex.WebSrv.Content.HtmlV2;

namespace ZalmeMex.Features.Specific.Syneno
{
     /**
      * SynenoMgr
      * @class SynenoMgr
      */
     public class SynenoMgr : CompasFeature, IGenerateContent
     {
          public PmsPowerPlanning PmsPowerPlanning;

          public SynenoMgr(CompasGlobals compasGlobals) : base(compasGlobals, "Syneno", null)
          {
               // The feature runs only with the Syneno license.
               RequiredLicense = LicInfo.Syneno;
          }

          protected override void InitFeature()
          {
               InitLogger("syneno", 100);

               PmsPowerPlanning = new PmsPowerPlanning();
               // Init receives the PMS manager and runs before Start.
               PmsPowerPlanning.Init(CompasGlobals.PmsMgr);
               EnergySystem energySys = CompasGlobals.Site.EnergySystem1;

               PmsPowerPlanning.Start();
               // Forces the site's first energy system to be shown on the dashboard.
               energySys.DisplayInDashboardOverride = EDisplayInDashboard.OverrideTrue;
               // The dashboard delegate copies the request fields it needs; a null Login becomes
               // "" and a request with no user gets AuthID 0.
               CompasGlobals.ContentMgr.Dashboard = new ContentMgr.SpecificDashboard((ref StringBuilder html, RequestInfo requestInfo, CompasGlobals compasGlobals) => HtmlV2DashboardSyneno.AppendDashboardSyneno(ref html, new InfoForResponseGeneration { Hash = requestInfo.Hash, AskedFile = requestInfo.AskedFile, AskedFileWithPath = requestInfo.AskedFileWithPath, formatIsXls = requestInfo.FormatIsXls, Login = requestInfo.Login ?? "", AuthID = requestInfo.User != null ? requestInfo.User.Id : 0 }, compasGlobals));

               Logger.Notice("Started Syneno Feature");
          }

          public void RegisterContent()
          {
               // Every POST under /Syneno goes to ProcessPost, so the request path has to be
               // passed along for dispatch.
               AddRoute(HttpRoute.Post("/Syneno", "*", AuthLevel.Admin), ProcessPost);
               AddRoute(HttpRoute.Get("/Syneno", "HealthCheck.xml", AuthLevel.Admin), GetHealthCheckXml);
               // The same JSON handler serves "measurements" under both /Syneno and
               // /ws/power_planning.
               AddRoute(HttpRoute.Get("/Syneno", "measurements", AuthLevel.Admin), GetHealthCheckJson);
               AddRoute(HttpRoute.Get("/ws/power_planning", "measurements", AuthLevel.Admin), GetHealthCheckJson);
          }

          private void GetHealthCheckXml(HttpReq httpReq)
          {
               // The using block disposes the stream after its bytes are copied into the response.
               using (MemoryStream xmlStream = PmsPowerPlanning.GetHealthCheckMessageXml())
               {
                    byte[] xmlMsg = xmlStream.ToArray();
                    httpReq.TheResponse.ContentBytes = xmlMsg;
               }
          }

          private void GetHealthCheckJson(HttpReq httpReq)
          {
               httpReq.TheResponse.SetStdContentTypeFor("json");
               httpReq.TheResponse.ContentStrb = PmsPowerPlanning.GetHealthCheckMessageJson();
          }

          private void ProcessPost(HttpReq httpReq)
          {
               try
               {
                    string dataUtf8 = httpReq.DataUtf8;

                    // The log line is the path followed by the content size in parentheses; the
                    // body is added only at full-debug level.
                    string strlog = httpReq.Path + " (" + httpReq.ContentSize + ")";
                    if (Logger.IsFullDebug)
                    {
                         Logger.Notice(strlog + ": " + dataUtf8);
                    }
                    else
                    {
                         Logger.Notice(strlog);
                    }

                    // The format is judged only by the first character, so a body with leading
                    // whitespace, or anything other than an array or object, takes the XML branch.
                    bool isJson = dataUtf8.StartsWith("[") || dataUtf8.StartsWith("{");

                    if (PmsPowerPlanning != null)
                    {
                         if (!isJson)
                         {
                              // The path is passed along so the planning component can tell which
                              // command was posted.
                              httpReq.TheResponse.ContentStr = PmsPowerPlanning.UpdateCommandRequestXml(httpReq.Path, dataUtf8);
                              httpReq.TheResponse.SetStdContentTypeFor("xml");
                         }
                         else
                         {
                              httpReq.TheResponse.ContentStr = PmsPowerPlanning.UpdateCommandRequestJson(httpReq.Path, dataUtf8);
                              httpReq.TheResponse.SetStdContentTypeFor("json");
                         }

                         Logger.Notice(httpReq.TheResponse.ContentStr);
                    }
                    else
                    {
                         // Without a planning component the reply is the plain text "error".
                         httpReq.TheResponse.ContentStr = "error";
                         httpReq.TheResponse.SetStdContentTypeFor("txt");
                    }
               }
               catch (Exception ex)
               {
                    // Exceptions are logged and not rethrown, so the response keeps whatever was
                    // set before the failure.
                    Logger.Exception(ex);
               }
          }
     }
}
