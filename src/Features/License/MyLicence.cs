/*
 * Decides which licence options are active and renders them as HTML. UpdateLicence gathers licence
 * XML files from the user and factory folders under FlashPath, builds a LicenseKey for each
 * against the unit's MAC address, then rebuilds _listOptions: Basic always, then either built-in
 * defaults when no key loaded or the options of each valid key, with IncludeAlso expanded. The
 * HasOption overloads read that list, the HTML methods render the keys and options, and BindDa11
 * and BindCt51 expose the options string and a reload command on an equipment. In emulator modes
 * InitFeature adds UnderDev and Drawing after reloading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalmeMex.CStr;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Feature;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.License;


namespace ZalmeMex.Registration
{
    public class MyLicence : CompasFeature
    {
        /// <summary>
        /// Active options, kept free of duplicates by a Contains check before every Add; cleared
        /// and rebuilt by each UpdateLicence.
        /// </summary>
        readonly List<LicInfo> _listOptions;
        /// <summary>
        /// One entry per licence file that loaded, user folder first then factory; replaced, not
        /// appended, on each reload.
        /// </summary>
        List<LicenseKey> _licenseKeys;
        public override string FeatureDescription(){
            return "Manage the Compas license and the activation of features";
        }

        public MyLicence(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals, "Licensing", null)
        {
            _listOptions = new List<LicInfo>();
            _licenseKeys = new List<LicenseKey>();
        }

        protected override void InitFeature()
        {
            InitLogger("License",10);
            Logger.NoticeAccurate("Loading License");
            // Reload goes through the global licence object before the emulator extras are added
            // to this instance's list.
            CompasGlobals.MyLicense.UpdateLicence();
            AddOptionForEmulatorMode(LicInfo.UnderDev);
            AddOptionForEmulatorMode(LicInfo.Drawing);
        }

        /// <summary>
        /// One table row per loaded key file, including files whose key is not valid.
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
                foreach(var lk in _licenseKeys){
                    strb.Append ("<tr>");
                    strb.Append("<td>" + lk.FileName + "</td>");
                    strb.Append("<td>" + lk.Options + "</td>");
                    strb.Append("<td>" + lk.MacAddress + "</td>");
                    strb.Append("<td>" + lk.Valid + "</td>");
                    strb.Append ("</tr>");
                }
            strb.Append ("</tbody></table>");
        }
        public void AppendSummaryToHtml(StringBuilder strb){
            strb.Append("<table class='table'><tbody>");
                strb.Append("<tr>");
                strb.Append("<th>Option</td>");
                strb.Append("<th>Info</td>");
                strb.Append("</tr>");
                foreach(var lic in _listOptions){
                    strb.Append ("<tr>");
                    strb.Append("<td>" + lic.Name + "</td>");
                    strb.Append("<td>" + lic.Info + "</td>");
                    strb.Append ("</tr>");
                }
            strb.Append ("</tbody></table>");
        }

        /// <summary>
        /// The form posts to upload.cgi with folder=user and reload_license=true; the script draws
        /// upload progress, shows the server reply in an alert and reloads the page.
        /// </summary>
        internal StringBuilder GetLicenseUploadFile(){
            var strb = new StringBuilder();
            strb.Append ("<div class='well well-sm'>");
            strb.Append ("The file will be uploaded to the user folder.<br/>");
            strb.Append ("Select the file to upload (*licenseKey*.xml ) <br/>");
            strb.Append ("</div>");
            strb.Append ("Please select the License file<br/><br/>");
            strb.Append ("<form  class = 'form-inline' role = 'form' id = \"uploadForm1\" action=\"upload.cgi?folder=user&reload_license=true\" enctype=\"multipart/form-data\" method=\"post\" accept-charset=\"utf-8\">");
            strb.Append("<div class='form-group'>");
            strb.Append ("<input type=\"file\" name=\"datafile\" size=\"45\"/>");
            strb.Append ("</div>");
            strb.Append("<div class='form-group'>");
            strb.Append ("<button id ='uploadButton' type=\"submit\" class='btn btn-default'>Upload License File</button>");
            strb.Append("</div>");

            strb.Append ("</form>");

            strb.Append (@"<div class=""progress""> <div id='progressBar1' class=""progress-bar"" role='progressbar' aria-valuenow='0' aria-valuemin='0' aria-valuemax='100' style=""width: 0%;""></div ><span class=""sr-only"">0%</span></div>");
            strb.Append (@"<script> $(document).ready(function() {var bar = $('.bar');var percent = $('.percent');var status = $('#status');$('#uploadForm1').ajaxForm({beforeSend: function() {status.empty();var percentVal = '0%';bar.width(percentVal);percent.html(percentVal);},uploadProgress: function(event, position, total, percentComplete) {var percentVal = percentComplete + '%'; $('#progressBar1').css('width', percentVal);},success: function() {var percentVal = '100%'; $('#progressBar1').css('width', percentVal);},complete: function(xhr) {alert(xhr.responseText); document.location.reload(false);  }});");
            strb.Append (@"$('INPUT[type=""file""]').change(function ()");
            strb.Append (@"{var ext = this.value.split('.').pop();");
            // Only a final extension of exactly "xml" re-enables the button; anything else
            // disables it, alerts and clears the chosen file.
            strb.Append (@"switch (ext) {case 'xml': $('#uploadButton').attr('disabled', false); break; default: $('#uploadButton').attr('disabled', true); alert('This is not an allowed file type. License files have .xml extension'); this.value = ''; } });");
            strb.Append (@"});</script>");
            return strb;
        }

        /// <summary>
        /// Joins the active option names with commas and no spaces, in list order; options a and b
        /// give "a,b", and an empty list gives "".
        /// </summary>
        internal string Options
        {
            get
            {
                var str = "";
                foreach (var lic in _listOptions)
                {
                    if (str.Length > 0)
                        str += ",";
                    str +=lic.Name;
                }
                return str;
            }
        }

        /// <summary>
        /// True only for options in the list from the last reload, plus emulator extras added
        /// since.
        /// </summary>
        public bool HasOption(LicInfo aLicOption){
            return _listOptions.Contains(aLicOption);
        }

        /// <summary>
        /// The option of the enum is the licence of the same name (SomeEnum.LicOptionsToString); one
        /// that this version's licences do not know (powermanagement, equipment) is never held.
        /// </summary>
        public bool HasOption(SomeEnum.LicOptions aLicOption)
        {
            LicInfo lic;
            return LicInfo.LicInfos.TryGetValue(SomeEnum.LicOptionsToString(aLicOption), out lic) && HasOption(lic);
        }

        /// <summary>
        /// An option named by the Features version's LicInfo is the licence of the same name; one
        /// that this version does not know is never held.
        /// </summary>
        public bool HasOption(ZalmeMex.Features.License.LicInfo aLicOption)
        {
            LicInfo lic;
            return LicInfo.LicInfos.TryGetValue(aLicOption.Name, out lic) && HasOption(lic);
        }

        /// <summary>
        /// Only the PC and CF emulator modes get the option; outside them, or if it is already
        /// present, nothing changes.
        /// </summary>
        internal void AddOptionForEmulatorMode(LicInfo option)
        {
            if (CompasStaticVars.CompasMode == CompasMode.PcEmulator || CompasStaticVars.CompasMode == CompasMode.CfEmulator)
            {
                if (!_listOptions.Contains(option))
                    _listOptions.Add(option);
            }
        }

        /// <summary>
        /// Parses a key's comma-separated option names. Null, empty, "none" and exactly "none,
        /// invalid key" add nothing; each entry is trimmed and lower-cased, so " Modbus " is looked
        /// up as "modbus", and names missing from LicInfo.LicInfos are skipped.
        /// </summary>
        void AddOptions(string options)
        {
            if (options != "none" && !string.IsNullOrEmpty(options))
            {
                if (options == "none, invalid key")
                    return;
                var options1 = options.Split(',');
                if (options1.Length > 0)
                {
                    foreach (var opt in options1)
                    {
                        var o = opt.Trim().ToLower();
                        if (LicInfo.LicInfos.ContainsKey(o))
                        {
                            AddLicIfNotExist (LicInfo.LicInfos [o]);
                        }
                        // Set only when a trimmed, lower-cased entry equals LicInfo.Modbus.Name,
                        // not when Modbus arrives through IncludeAlso, and nothing clears it on
                        // later reloads.
                        if (o == LicInfo.Modbus.Name)
                            ModbusLicenseExplicitelyRequested = true;
                    }
                }
            }
        }

        public bool ModbusLicenseExplicitelyRequested { get; private set; }

        /// <summary>
        /// Adds the option and everything it includes: if a includes b and b includes c, adding a
        /// yields a, b and c. Recursion happens even for options already listed, so IncludeAlso
        /// chains must not loop back.
        /// </summary>
        void AddLicIfNotExist(LicInfo newLic)
        {
            if (!_listOptions.Contains(newLic))
                _listOptions.Add(newLic);
            if (newLic.IncludeAlso != null)
            {
                foreach (var lic in newLic.IncludeAlso)
                {
                    if (!_listOptions.Contains(lic))
                        _listOptions.Add(lic);
                    if (lic.IncludeAlso != null)
                        AddLicIfNotExist(lic);
                }
            }
        }

        /// <summary>
        /// Returns every *.xml file whose full path contains "licenseKey", compared
        /// case-sensitively; a missing folder gives an empty list.
        /// </summary>
        List<string> GetLicenceFile(string path)
        {
            var fileXml = new List<string>();
            if (Directory.Exists(path))
            {
                string[] licenceFiles = Directory.GetFiles(path, "*.xml");
                if (licenceFiles.Length > 0)
                {
                    for (int i = 0; i < licenceFiles.Length; i++)
                    {
                        if (licenceFiles[i].IndexOf ("licenseKey", StringComparison.Ordinal) != -1) {
                            fileXml.Add (licenceFiles [i]);
                        }
                    }
                }
            }
            return fileXml;
        }

        public void UpdateLicence()
        {
             _licenseKeys = new List<LicenseKey>();

            try{

                // User files come before factory files, which sets the row order of
                // AppendFilesToHtml.
                var licenseFiles = GetLicenceFile(CompasStaticVars.FlashPath + "\\user");
                licenseFiles.AddRange(GetLicenceFile(CompasStaticVars.FlashPath + "\\factory"));

                foreach (var file in licenseFiles)
                {
                    try
                    {
                        // A file whose key cannot be built is logged and skipped; the others still
                        // load.
                        var licenceKey = new LicenseKey(file, CompasGlobals.NetConnection.MacAddressString);
                        _licenseKeys.Add(licenceKey);
                    }
                    catch (Exception e)
                    {
                        Logger.Exception(e);
                    }
                }
               
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }

            // Clearing here also drops the emulator extras added by InitFeature.
            _listOptions.Clear ();
            AddLicIfNotExist (LicInfo.Basic);
            // Defaults apply only when no key file loaded at all; keys that loaded but are all
            // invalid leave just Basic.
            if(_licenseKeys.Count == 0){
                // Any mode other than the enum's default value gets Battery, Asset and Ultimate;
                // in the default mode only a PXA270 gets Gold, and others keep only Basic.
                if(CompasStaticVars.CompasMode != default(CompasMode)){
                    AddLicIfNotExist (LicInfo.Battery);
                    AddLicIfNotExist (LicInfo.Asset);
                    AddLicIfNotExist (LicInfo.Ultimate);
                }else if(CompasStaticVars.ThePXA == CompasStaticVars.PXA.PXA270){
                    AddLicIfNotExist (LicInfo.Gold);
                }
            }else{
                // Keys that failed validation contribute nothing.
                foreach(var key in _licenseKeys){
                    if(key.Valid)
                        AddOptions (key.Options);
                }
            }

        }
        public void BindDa11(Equipment bindedEqu){
            
            // Data element 11 reports Options as its string value and 0 as its number.
            new ElementData(bindedEqu, 11, CStrSite.LicensedOptions, CStrGeneric.Controller, CStrGeneric.License, Unit.NoneString, () => { return Options; }, ()=>{return 0;}, RecordMode.DisabledByDefault, "This is the options of the actual license.");   
        }
        public void BindCt51(Equipment bindedEqu){
            // The written string is not inspected: every write reloads the licences and returns
            // CommandExecuted.
            bindedEqu.ElementControl(51, CStrSite.ReloadLicense, CStrGeneric.Controller, CStrGeneric.License, (string a)=>{
                UpdateLicence();
                return SomeEnum.SetValueCode.CommandExecuted;}, "Writing a '1' to this control element will reload the license file", null);
        }
    }
}
