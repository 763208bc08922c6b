/*
 * Builds the controller's set of licensed options and exposes it to features, monitoring elements
 * and web pages. The options come from licence key XML files in the factory and user folders, or
 * from a configurable fake option string. UpdateLicence reads the files, hands each to LicenseKey
 * with the MAC address, clears the option lists and refills them through AddOptions and
 * AddLicIfNotExist, which resolve names in LicInfo.LicInfos and expand packs along IncludeAlso.
 * Two lists are kept side by side: _listOptions holds options named directly, while
 * _listOptionsExtended also holds everything they include, and HasOption checks the latter.
 * UpdateLicence runs at start-up, from the reload control element and from the delete route, and
 * ends by asking the feature manager to re-evaluate features.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Schema;
using ZalmeMex.Elements;
using ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Json;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.License
{
    public class LicenseMgr : CompasFeature, IGenerateContent
    {
        /// <summary>
        /// Static, so shared by all instances. A non-empty value makes UpdateLicence fall back to
        /// the fake licence string when no key file loads, and makes OnChange apply the fake string
        /// even when that string is empty.
        /// </summary>
        public static string DefaultFakeLicenseOptions = "";
        /// <summary>
        /// Computed from _listOptions on every read, so it reflects the last reload without any
        /// explicit refresh; OptionsCsvExtended does the same for the extended list.
        /// </summary>
        public EntStringDelegate OptionsCsv;
        public EntStringDelegate OptionsCsvExtended;
        /// <summary>
        /// Starts from DefaultFakeLicenseOptions as it is at construction time, and is built with
        /// PreCheck as its pre-check and OnChange as its trigger.
        /// </summary>
        readonly EntStringCfWithTrigger EntFakeLicenseCf;

        /// <summary>
        /// Every option held, whether named directly or reached through IncludeAlso, each at most
        /// once.
        /// </summary>
        private readonly List<LicInfo> _listOptionsExtended;
        /// <summary>
        /// Holds only options passed to AddLicIfNotExist from a key or fake string, the Basic or
        /// Gold fallback, or the emulator option. An option already in the extended list when it is
        /// named is not added here, so "premium,professional" lists only premium while
        /// "professional,premium" lists both.
        /// </summary>
        private readonly List<LicInfo> _listOptions;
        /// <summary>
        /// Replaced by UpdateLicence and cleared by OnChange when a fake string applies. It holds
        /// every file whose LicenseKey constructor did not throw, valid or not.
        /// </summary>
        private List<LicenseKey> _licenseKeys;

        public override string FeatureDescription()
        {
            return "Manage the COMPAS license and the activation of features";
        }


        public LicenseMgr(CompasGlobals compasMonitoringGlobals) : base(compasMonitoringGlobals, "Licensing")
        {
            _listOptionsExtended = new List<LicInfo>();
            _listOptions = new List<LicInfo>();
            _licenseKeys = new List<LicenseKey>();
            OptionsCsv = new EntStringDelegate(() => GetOptionsAsCsv(_listOptions));
            OptionsCsvExtended = new EntStringDelegate(() => GetOptionsAsCsv(_listOptionsExtended));
            EntFakeLicenseCf = new EntStringCfWithTriggerAndValidation(DefaultFakeLicenseOptions, OnChange).WithPreCheck(PreCheck);
        }

        /// <summary>
        /// Accepts the value only if every comma-separated token is a registered name. For example,
        /// "basic, foo ,Plc" yields ["foo"] and is rejected as "Invalid License [foo]"; a trailing
        /// comma yields an empty token and "Invalid License []".
        /// </summary>
        private SetValueCode PreCheck(string value)
        {
            var lic = CheckOptions(value);
            if (lic.Count != 0)
            {
                return SetValueCode.BadArgument.WithInfo($"Invalid License [{String.Join(",", lic.ToArray())}]");
            }
            return SetValueCode.Ok;
        }

        /// <summary>
        /// With both the value and the static default empty, the licence files are reloaded.
        /// Otherwise the loaded keys and both lists are dropped and only the fake string applies;
        /// an empty value with a non-empty default therefore leaves no options at all.
        /// </summary>
        private void OnChange()
        {
            if (EntFakeLicenseCf.Value == "" && DefaultFakeLicenseOptions == "")
            {
                UpdateLicence();
                return;
            }
            _licenseKeys.Clear();
            _listOptionsExtended.Clear();
            _listOptions.Clear();
            AddOptions(EntFakeLicenseCf.Value);
        }

        /// <summary>
        /// The emulator option must be added after UpdateLicence, which clears both lists before
        /// refilling them.
        /// </summary>
        protected override void InitFeature()
        {
            InitLogger("License", 30);
            Logger.NoticeAccurate("Loading License");
            UpdateLicence();
            AddOptionForEmulatorMode(LicInfo.Emulator);
        }

        /// <summary>
        /// Shows every loaded key, including invalid ones, with the Valid column telling them
        /// apart.
        /// </summary>
        public void AppendFilesToHtml(StringBuilder strb)
        {
            strb.Append("<table class='table'><tbody>");
            strb.Append("<tr>");
            strb.Append("<th>License File</td>");
            strb.Append("<th>Options</td>");
            strb.Append("<th>MAC Address</td>");
            strb.Append("<th>Key Valid</td>");
            strb.Append("</tr>");
            foreach (var k in _licenseKeys)
            {
                strb.Append("<tr>");
                strb.Append("<td>" + k.FilePath + " / " + k.FileName + "</td>");
                strb.Append("<td>" + k.Options + "</td>");
                strb.Append("<td>" + k.MacAddress + "</td>");
                strb.Append("<td>" + k.Valid + "</td>");
                strb.Append("</tr>");
            }
            strb.Append("</tbody></table>");
        }

        /// <summary>
        /// Lists only directly named options, not those reached through IncludeAlso.
        /// </summary>
        public void AppendSummaryToHtml(StringBuilder strb)
        {
            strb.Append("<table class='table'><tbody>");
            strb.Append("<tr>");
            strb.Append("<th>Option</td>");
            strb.Append("<th>Info</td>");
            strb.Append("</tr>");
            foreach (var o in _listOptions)
            {
                strb.Append("<tr>");
                strb.Append("<td>" + o.Name + "</td>");
                strb.Append("<td>" + o.Info + "</td>");
                strb.Append("</tr>");
            }
            strb.Append("</tbody></table>");
        }

        /// <summary>
        /// The upload must keep "licenseKey" in the file name, because GetLicenceFile picks up only
        /// .xml files whose path contains that text.
        /// </summary>
        internal StringBuilder GetLicenseUploadFile()
        {

            var strb = new StringBuilder();
            strb.Append("<div class='well well-sm'>");
            strb.Append("The file will be uploaded to the user folder.<br/>");
            strb.Append("Select the file to upload (*licenseKey*.xml ) <br/>");
            strb.Append("</div>");
            strb.Append("Please select the License file<br/><br/>");
            strb.Append("<form  class = 'form-inline' role = 'form' id = \"uploadForm1\" action=\"upload.cgi?folder=user&reload_license=true\" enctype=\"multipart/form-data\" method=\"post\" accept-charset=\"utf-8\">");
            strb.Append("<div class='form-group'>");
            strb.Append("<input type=\"file\" name=\"datafile\" size=\"45\"/>");
            strb.Append("</div>");
            strb.Append("<div class='form-group'>");
            strb.Append("<button id ='uploadButton' type=\"submit\" class='btn btn-default'>Upload License File</button>");
            strb.Append("</div>");
            strb.Append("</form>");
            strb.Append("<div class=\"progress\"> <div id='progressBar1' class=\"progress-bar\" role='progressbar' aria-valuenow='0' aria-valuemin='0' aria-valuemax='100' style=\"width: 0%;\"></div ><span class=\"sr-only\">0%</span></div>");
            strb.Append("<script> $(document).ready(function() {var bar = $('.bar');var percent = $('.percent');var status = $('#status');$('#uploadForm1').ajaxForm({beforeSend: function() {status.empty();var percentVal = '0%';bar.width(percentVal);percent.html(percentVal);},uploadProgress: function(event, position, total, percentComplete) {var percentVal = percentComplete + '%'; $('#progressBar1').css('width', percentVal);},success: function() {var percentVal = '100%'; $('#progressBar1').css('width', percentVal);},complete: function(xhr) {alert(xhr.responseText); document.location.reload(false);  }});");
            strb.Append("$('INPUT[type=\"file\"]').change(function ()");
            strb.Append("{var ext = this.value.split('.').pop();");
            // The check takes the text after the last dot and is case-sensitive, so "key.XML" is
            // refused in the browser.
            strb.Append("switch (ext) {case 'xml': $('#uploadButton').attr('disabled', false); break; default: $('#uploadButton').attr('disabled', true); alert('This is not an allowed file type. License files have .xml extension'); this.value = ''; } });");
            strb.Append("});</script>");
            return strb;
        }

        /// <summary>
        /// Builds a new list on each read, so callers may change it without affecting the manager.
        /// </summary>
        public List<string> LicensedOptionsExtended
        {
            get
            {
                var l = new List<string>();
                foreach (var o in _listOptionsExtended)
                {
                    l.Add(o.Name);
                }
                return l;
            }
        }
        public List<string> LicensedOptions
        {
            get
            {
                var l = new List<string>();
                foreach (var o in _listOptions)
                {
                    l.Add(o.Name);
                }
                return l;
            }
        }

        /// <summary>
        /// For example, [Premium, Emulator] gives "premium,emulator" and an empty list gives "".
        /// </summary>
        private string GetOptionsAsCsv(List<LicInfo> list)
        {
            var sb = "";
            foreach (var o in list)
            {
                if (sb.Length > 0)
                {
                    sb += ",";
                }
                sb += o.Name;
            }
            return sb;
        }

        /// <summary>
        /// Checks the extended list by reference, so an option granted only through a pack still
        /// counts.
        /// </summary>
        public bool HasOption(LicInfo aLicOption)
        {
            return _listOptionsExtended.Contains(aLicOption);
        }

        /// <summary>
        /// True only for Emulator or UnderDev while it is not held; any other licence gives false.
        /// </summary>
        public bool MustBeFullyDisabled(LicInfo lic)
        {
            return (lic == LicInfo.Emulator || lic == LicInfo.UnderDev) && !HasOption(lic);

        }

        /// <summary>
        /// Has an effect only in the PC and CF emulator modes.
        /// </summary>
        public void AddOptionForEmulatorMode(LicInfo option)
        {
            if (PlatformMgr.CompasMode == CompasMode.PcEmulator || PlatformMgr.CompasMode == CompasMode.CfEmulator)
            {
                AddLicIfNotExist(option);
            }
        }
        private List<string> CheckOptions(string options)
        {
            var lic = new List<string>();
            // The sentinel strings are compared exactly, before any trimming or lower-casing, so
            // "None" is checked token by token and reported as unknown.
            if (options != "none" && !String.IsNullOrEmpty(options) && options != "none, invalid key")
            {
                var opts = options.Split(',');
                if (opts.Length > 0)
                {
                    foreach (var o in opts)
                    {
                        // Lower-casing lets "PLC" match the registered name "plc".
                        var key = o.Trim().ToLower();
                        if (!LicInfo.LicInfos.ContainsKey(key))
                        {
                            lic.Add(key);
                        }
                    }
                }
            }
            return lic;
        }


        /// <summary>
        /// Unlike CheckOptions, unknown names are skipped silently here.
        /// </summary>
        private void AddOptions(string options)
        {
            if (options == "none") return;

            if (!String.IsNullOrEmpty(options))
            {
                if (options == "none, invalid key") return;
                var opts = options.Split(',');
                if (opts.Length > 0)
                {
                    foreach (var o in opts)
                    {
                        var key = o.Trim().ToLower();
                        if (LicInfo.LicInfos.ContainsKey(key))
                        {
                            AddLicIfNotExist(LicInfo.LicInfos[key]);
                        }
                        // Set only when the token is literally "modbus", not when Modbus arrives
                        // through a pack such as Premium, Inview or Utl.
                        if (key == LicInfo.Modbus.Name)
                        {
                            ModbusLicenseExplicitelyRequested = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only AddOptions sets this, and nothing in this class resets it, so it stays true across
        /// later reloads.
        /// </summary>
        public bool ModbusLicenseExplicitelyRequested { get; private set; }

        /// <summary>
        /// Adds newLic to both lists if it is not yet held, then adds each included option to the
        /// extended list only. It recurses into any included option that has its own IncludeAlso;
        /// since that option is by then in the extended list, the recursive call adds nothing to
        /// _listOptions.
        /// </summary>
        private void AddLicIfNotExist(LicInfo newLic)
        {
            if (!_listOptionsExtended.Contains(newLic))
            {
                _listOptions.Add(newLic);
                _listOptionsExtended.Add(newLic);
            }
            if (newLic.IncludeAlso != null)
            {
                foreach (var licSub in newLic.IncludeAlso)
                {
                    if (!_listOptionsExtended.Contains(licSub))
                    {
                        _listOptionsExtended.Add(licSub);
                    }
                    if (licSub.IncludeAlso != null)
                    {
                        // The recursion is not guarded by a visited check; it ends only because
                        // IncludeAlso links never form a cycle.
                        AddLicIfNotExist(licSub);
                    }
                }
            }
        }

        private List<string> GetLicenceFile(string path)
        {
            var lic = new List<string>();
            // A missing folder yields an empty list rather than an exception.
            if (Directory.Exists(path))
            {
                var files = Directory.GetFiles(path, "*.xml");
                if (files.Length > 0)
                {
                    for (var i = 0; i < files.Length; i++)
                    {
                        // The ordinal match is case-sensitive and runs on the full path returned
                        // by GetFiles, so the text in a folder name also matches.
                        if (files[i].IndexOf("licenseKey", StringComparison.Ordinal) != -1)
                        {
                            lic.Add(files[i]);
                        }
                    }
                }
            }
            return lic;
        }



        public void UpdateLicence()
        {
            var mac = "";
            var glops = 0;
            var stop = false;
            // Waits up to 20 attempts, sleeping one second after each empty or all-zero MAC.
            // Twenty failures block for about twenty seconds, and the last value read is then used
            // anyway.
            while (!stop & glops < 20)
            {
                glops++;
                mac = CompasGlobals.NetworkConfig.MacAddressString;
                Logger.Notice("MAC is " + mac + " at tick " + Environment.TickCount);
                if (String.IsNullOrEmpty(mac) || mac == "00-00-00-00-00-00")
                {
                    Thread.Sleep(1000);
                    continue;
                }
                stop = true;
            }
            _licenseKeys = new List<LicenseKey>();
            try
            {
                // Factory files are read before user files, which sets the order in which their
                // options and suppliers are applied.
                var files = GetLicenceFile(CompasGlobals.FileMgr.GetFullPathFactory("\\"));
                files.AddRange(GetLicenceFile(CompasGlobals.FileMgr.GetFullPathUser("\\")));
                foreach (var f in files)
                {
                    try
                    {
                        // Each file is parsed on its own, so one unreadable file is logged and
                        // skipped while the others still load.
                        var lk = new LicenseKey(f, mac);
                        _licenseKeys.Add(lk);
                    }
                    catch (Exception x)
                    {
                        Logger.Exception(x);
                    }
                }
            }
            catch (Exception x)
            {
                Logger.Exception(x);
            }

            // The lists are cleared only after the files are read, which also drops any emulator
            // or fake options added earlier.
            _listOptionsExtended.Clear();
            _listOptions.Clear();

            if (_licenseKeys.Count == 0)
            {
                // The fake string is applied here only when the static default is non-empty.
                if (DefaultFakeLicenseOptions != "")
                {
                    AddOptions(EntFakeLicenseCf.Value);
                }
                else
                {
                    if (PlatformMgr.TheSomBoard == PlatformMgr.SomBord.PXA270)
                    {
                        AddLicIfNotExist(LicInfo.Gold);
                    }
                }
                // Basic is always held when no key file loaded, in addition to Gold on PXA270
                // boards or any fake options.
                AddLicIfNotExist(LicInfo.Basic);
            }
            else
            {
                // If keys loaded but none is valid, both lists stay empty and LicFailure reports
                // true.
                foreach (var lic in _licenseKeys)
                {
                    if (lic.Valid)
                    {
                        AddOptions(lic.Options);
                        if (!string.IsNullOrEmpty(lic.ProductSupplier))
                        {
                            // Each valid key with a supplier overwrites the previous one, so the
                            // last such file wins.
                            CompasGlobals.ContentMgr.EntSupplier.SetFromString(lic.ProductSupplier);
                        }

                    }
                }
            }
            CompasGlobals.FeatureMgr.RequestFeatureUpdate();
        }

        public bool LicFailure()
        {
            // True when no option was named directly or when the inventory manager reports a
            // licensing issue.
            if (_listOptions.Count == 0 || CompasGlobals.InventoryMgr.LicensingIssue)
            {
                return true;

            }
            return false;
        }

        public void BindDa11(Equipment bindedEqu)
        {
            // Publishes OptionsCsv, the direct options only, not the extended list.
            new ElementData(bindedEqu, 11, CStr.CStrSite.LicensedOptions, CStr.CStrGeneric.Controller, CStr.CStrGeneric.License, Unit.NoneString, OptionsCsv,
                    RecordMode.DisabledByDefault, "This is the options of the actual licenses.");
        }
        public void BindEa51LicFailureAlarm(Equipment bindeEqu)
        {
            new ElementAlarm(bindeEqu, 51, CStr.CStrGeneric.Failure, CStr.CStrGeneric.Controller, CStr.CStrGeneric.License, SeverityType.Major, 0, LicFailure, 
                "There is no installed license or you configured devices requiring an extra pack");
        }

        public void BindCt51(Equipment bindedEqu)
        {
            // The written value is not inspected; any write triggers a reload.
            bindedEqu.ElementControl(51, CStr.CStrSite.ReloadLicense, CStr.CStrGeneric.Controller, CStr.CStrGeneric.License, value =>
            {
                UpdateLicence();


                return SetValueCode.CommandExecuted;
            }, "Writing a '1' to this control element will reload the license file");
        }
        public void BindCf10000FakeLicenseIfMatchSpecificConditions(Equipment bindEqu)
        {
            // Outside emulation mode the fake licence string gets no configuration element.
            if (PlatformMgr.IsEmulationMode)
            { 
                new ElementConfig(bindEqu, 10000, InternalStr.New("Fake License String"),
                    CStr.CStrGeneric.Controller, CStr.CStrGeneric.License, Unit.NoneString, EntFakeLicenseCf ,
                    "");
            }
        }


        public void RegisterContent()
        {
            // Reading the summary needs expert level; deleting all keys needs admin level.
            AddRoute(HttpRoute.Get("/ws/license", "summary", Authentication.AuthLevel.Expert), ProcessRequestGetLicenseSummary);
            AddRoute(HttpRoute.Delete("/ws/license", "all", Authentication.AuthLevel.Admin), ProcessRequestDeleteAll);
        }

        private void ProcessRequestDeleteAll(HttpReq httpreq)
        {
            // Only files that parsed into a LicenseKey are deleted, from both folders; failures
            // are ignored, and the reload then falls back as when no key exists.
            foreach (var lic in _licenseKeys)
            {
                try
                {
                    System.IO.File.Delete(lic.FileFullPath);
                }
                catch { }
            }
            UpdateLicence();
            // Answers 202 Accepted once the reload has finished.
            httpreq.TheResponse.StatusCode = HttpStatusCode.Accepted;
        }


        private void ProcessRequestGetLicenseSummary(HttpReq httpreq)
        {
            var jroot = new JsonSimple();
            // The MAC is read again here and may differ from the one used when the keys were
            // checked.
            jroot.Add("macAddress", CompasGlobals.NetworkConfig.MacAddressString);

            var options = new List<JsonSimple>();
            foreach (var opt in _listOptions)
            {
                var jso = new JsonSimple();
                jso.Add("name", opt.Name);
                jso.Add("info", opt.Info);
                options.Add(jso);
            }
            jroot.Add("options", options);

            // Includes options reached through packs, unlike the options array above.
            var optionsExtended = new List<JsonSimple>();
            foreach (var opt in _listOptionsExtended)
            {
                var jso = new JsonSimple();
                jso.Add("name", opt.Name);
                jso.Add("info", opt.Info);
                optionsExtended.Add(jso);
            }
            jroot.Add("optionsExtended", optionsExtended);

            var files = new List<JsonSimple>();
            foreach (var f in _licenseKeys)
            {
                var jso = new JsonSimple();
                jso.Add("fileName", f.FileName);
                jso.Add("fileStore", f.FilePath);
                jso.Add("valid", f.Valid);
                jso.Add("signValid", f.SignatureValid);
                jso.Add("macAddress", f.MacAddress);
                jso.Add("options", f.Options);
                jso.Add("productName", f.ProductName);
                jso.Add("productVersion", f.ProductVersion);
                jso.Add("productSupplier", f.ProductSupplier);
                jso.Add("productPN", f.ProductPN);
                jso.Add("productSN", f.ProductSN);
                jso.Add("licCreated", f.LicCreated);
                jso.Add("licVersion", f.LicVersion);
                jso.Add("authHash", f.AuthHash);
                files.Add(jso);
            }
            jroot.Add("files", files);

            httpreq.TheResponse.ContentStrb = jroot.GetStringBuilder(true);

        }


    }
}
