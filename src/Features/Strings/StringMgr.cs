/*
 * Runs the application's string and translation feature. Initialization calls an optional loader
 * delegate, then loads the translation dictionary with StrPtr.LoadDico, and control element 41
 * repeats that load at runtime. RegisterContent publishes four virtual CSV files and two
 * Basic-level routes whose handlers only fill a StringBuilder from StrPtr, InternalStr or
 * DefaultNameGroupSubgroupSubgroup2. Static helpers force the CStr classes to initialize, collect
 * string values from an object's fields, and share one culture whose decimal separator is a dot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Strings
{
    public class StringMgr : CompasFeature, IGenerateContent
    {
        public override string FeatureDescription()
        {
            return "Manage all the strings (text) used inside the application, with translation capabilities";
        }

        static StringMgr()
        {
            // This runs once, before any static member is used. The separator is pinned to "." so
            // numbers formatted with TheNumberFormat read like 12.5.
            TheCultureInfo = new CultureInfo("en-us");
            TheNumberFormat = TheCultureInfo.NumberFormat;
            TheNumberFormat.NumberDecimalSeparator = ".";
        }

        public StringMgr(CompasGlobals compasGlobals) : base(compasGlobals, "String Mgr", null)
        {
        }

        protected override void InitFeature()
        {
            CompasGlobals.LogMgr.Logger.NoticeAccurate("Loading Translation Dictionary");
            // The hook is optional. It must be assigned before the feature initializes, and it
            // runs before the dictionary is loaded.
            if (LoadWebStringDelegate != null)
            {
                LoadWebStringDelegate();
            }
            StrPtr.LoadDico();
        }

        private static void Load(string name, StrPtr item)
        {
            // Only reads item.Str, so a null item throws; passing the argument is what makes the
            // caller read the static member.
            if (string.IsNullOrEmpty(item.Str)) GC.KeepAlive(name);
        }

        /// <summary>
        /// Opens a section of the string table (for example "Equipments"): the returned text
        /// names it and is kept out of the translations.
        /// </summary>
        public static StrPtr StartTag(string sectionName)
        {
            return StrPtr.NewApi(sectionName);
        }

        /// <summary>
        /// Reading one static member from each CStr class makes the runtime run that class's static
        /// initialization if it has not run yet.
        /// </summary>
        public static void CheckAllStringsAreLoaded()
        {
            Load("General", CStrGeneric.CanBus);
            Load("Site", CStrSite.Address);
            Load("Inverter", CStrGeneric.AlarmIdList);
            Load("Energy Meter", CStrEnergyMeter.CurrentTransformerRatio);
            Load("Sensors And Actuators", CStrSensAct.CalibrateVx);
            Load("Remote", CStrRemote.Communication);
            Load("Emulation", CStrEmulation.EnableDisableNodes);
        }
        
        /// <summary>
        /// Scans the public fields of the object's runtime type, static ones included. It returns
        /// the non-empty values of fields typed exactly string or StrPtr, in reflection order; a
        /// null anObject throws.
        /// </summary>
        public static List<string> GetAllVariablesAsArray(object anObject)
        {
            var result = new List<string>();
            var t = anObject.GetType();
            var fields = t.GetFields();

            foreach (var field in fields)
            {
                if (field.FieldType == typeof(string))
                {
                    var value = (string)field.GetValue(anObject);
                    if (!string.IsNullOrEmpty(value)) result.Add(value);
                }
                else if (field.FieldType == typeof(StrPtr))
                {
                    // A StrPtr field holding null throws here, whereas a null string field is
                    // simply skipped.
                    var value = ((IStrPtr)field.GetValue(anObject)).Str;
                    if (!string.IsNullOrEmpty(value)) result.Add(value);
                }
            }
            return result;
        }

        public void BindCt41(Equipment bindedEqu)
        {
            bindedEqu.ElementControl(41, CStrSite.ReloadTranslationFiles,
                                     CStrGeneric.Controller, CStrSite.Translation,
                                     ReloadTranslationFiles, "Writing a '1' to this control element will reload all the csv translation files");
        }
        public void RegisterContent()
        {
            // Four virtual files are built on demand by the static Append handlers below. The two
            // translation CSVs are GET routes that require Basic authentication.
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("user_default_strings.csv", AppendAllUsedStringsAsCsv);
            
            AddRoute(HttpRoute.Get("", "translation.csv", AuthLevel.Basic), ProcessGetTranslationsCsv);
            AddRoute(HttpRoute.Get("", "translation_full.csv", AuthLevel.Basic), ProcessGetTranslationsCsvFull);
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("duplicated.csv", AppendDuplicatedStrings);
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("param_strings.csv", AppendParamStrings);
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("internal_strings.csv", AppendInternaltrings);
        }

        private void ProcessGetTranslationsCsv(HttpReq httpreq)
        {
            var strb = new StringBuilder();
            // Both translation handlers use the request's language and differ only in the last
            // flag: true here, false for translation_full.csv.
            StrPtr.AppendTranslationCsv(strb, httpreq.GetRequestInfo().Lang, true);
            httpreq.TheResponse.ContentStrb = strb;
            httpreq.TheResponse.SetStdContentTypeFor("csv");
        }
        private void ProcessGetTranslationsCsvFull(HttpReq httpreq)
        {
            var strb = new StringBuilder();
            StrPtr.AppendTranslationCsv(strb, httpreq.GetRequestInfo().Lang, false);
            httpreq.TheResponse.ContentStrb = strb;
            httpreq.TheResponse.SetStdContentTypeFor("csv");
        }

        /// <summary>
        /// The written text is not inspected; each call reloads the dictionary and reports the
        /// command as executed.
        /// </summary>
        private SomeEnum.SetValueCode ReloadTranslationFiles(string a)
        {
            StrPtr.LoadDico();
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        private static void AppendAllUsedStringsAsCsv(ref StringBuilder strB, RequestInfo info)
        {
            // The request info, language included, is not used for this file, unlike
            // duplicated.csv, which passes info.Lang.
            DefaultNameGroupSubgroupSubgroup2.AppendAllUsedDefaultStringsAsCsv(ref strB);
        }
        private static void AppendDuplicatedStrings(ref StringBuilder strB, RequestInfo info)
        {
            StrPtr.AppendDuplicatedStrings(strB, info.Lang);
        }
        private static void AppendParamStrings(ref StringBuilder strB, RequestInfo info)
        {
            StrPtr.AppendParamStrings(strB);
        }

        private static void AppendInternaltrings(ref StringBuilder strB, RequestInfo info)
        {
            InternalStr.AppendInternaltrings(strB);
        }
        public delegate void DelLoadWebString();

        /// <summary>
        /// The field is public so the host can plug in a loader; when it is null, InitFeature skips
        /// it.
        /// </summary>
        public DelLoadWebString LoadWebStringDelegate;

        public static readonly CultureInfo TheCultureInfo;
        public static readonly NumberFormatInfo TheNumberFormat;
    }
}
