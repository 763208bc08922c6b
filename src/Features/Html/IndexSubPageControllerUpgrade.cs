/*
 * Builds the HTML block for uploading a controller upgrade package and appends it to the caller's
 * page builder. It first lists the upgrade steps and reports the free flash space. If that space
 * is under 10 MB and the code is not in emulation mode, it shows a warning instead of the upload
 * form. Otherwise it adds a multipart upload form, a progress bar and jQuery script that checks
 * the chosen file name and drives the upload. The result is wrapped in a titled block.
 */
using ZalmeMex.WebSrv.Content.HtmlV2;

namespace ZalmeMex.Features.Html
{
	public class IndexSubPageControllerUpgrade : IndexSubPage
	{
		public override void Process(ref System.Text.StringBuilder html, ZalmeMex.Features.WebSrv.RequestInfo requestInfo, ZalmeMex.Monitoring.CompasGlobals compasMonitoringGlobals)
		{
			System.Text.StringBuilder localHtml = new System.Text.StringBuilder();
			localHtml.Append("<div class='well well-sm'>");
			localHtml.Append("1&deg;/ The file will be uploaded to the user folder.<br/>");
			localHtml.Append("2&deg;/ The configuration will be saved.<br/>");
			localHtml.Append("3&deg;/ The controller will reboot.<br/>");
			localHtml.Append("4&deg;/ Please refresh after a few minutes.<br/>");
			// The fifth step is listed only when the platform reports running on CF.
			if (ZalmeMex.Features.Platform.PlatformMgr.IsRunningOnCf)
			{
				localHtml.Append("5&deg;/ If necessary, some components will be updated at the first start of the new version.(ex: starter and FTP server).<br/><br/>");
			}
			// Free space is measured on the storage holding the path FileMgr returns for an empty
			// relative path.
			float freeDiskSpace
				= ZalmeMex.Features.Platform
					.PlatformMgr.
					OsPlatformInterface.
					StorageGetFreeDiskSpaceInMegabyte(compasMonitoringGlobals.FileMgr.GetFullPath(""));
			localHtml.Append("!!! Please check that you have enough free space on the flash !!! Actual free space : " + freeDiskSpace.ToString("F2", ZalmeMex.Features.Strings.StringMgr.TheNumberFormat) + "MBytes <br/><br/>");
			localHtml.Append("</div>");
			// For example, 9.5 MB free on a device hides the form, while emulation mode always
			// shows it whatever the free space.
			if (freeDiskSpace < 10 && !ZalmeMex.Features.Platform.PlatformMgr.IsEmulationMode)
			{
				localHtml.Append("<b>You need at least 10 MBytes of free space to upgrade - The upgrade function is disabled to avoid any issue.<br/><br/><b/>");
			}
			else
			{
				// If the executable name were "X.exe", the template becomes "X*.zip" and the base
				// prefix becomes "X".
				string extUpper = ZalmeMex.Features.Platform.PlatformMgr.CompasExeFile;
				string versionedExtUpper = extUpper.Replace(".exe", "*.zip");
				string extLower = extUpper.Replace(".exe", "");
				localHtml.Append("Please select the zip file matching template '" + versionedExtUpper + "'<br/><br/>");
				// The query string asks the upload handler to store the file in the user folder
				// and reboot afterwards.
				localHtml.Append("<form  class = 'form-inline' role = 'form' id = \"uploadForm1\" action=\"upload.cgi?folder=user&reboot=true\" enctype=\"multipart/form-data\" method=\"post\" accept-charset=\"utf-8\">");
				localHtml.Append("<div class='form-group'>");
				localHtml.Append("<input type=\"file\" name=\"datafile\" size=\"45\"/>");
				localHtml.Append("</div>");
				localHtml.Append("<div class='form-group'>");
				localHtml.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
				localHtml.Append("<button id='uploadButton' type=\"submit\" class='btn btn-default'>Upload, Save Actual Configuration and Reboot</button>");
				localHtml.Append("</div>");
				localHtml.Append("</form>");
				localHtml.Append("<br>");
				localHtml.Append("<div class=\"progress\"> <div id='progressBar1' class=\"progress-bar\" role='progressbar' aria-valuenow='0' aria-valuemin='0' aria-valuemax='100' style=\"width: 0%;\"></div ><span class=\"sr-only\">0%</span></div>");
				localHtml.Append("<br>The progress bar shows progress about the file transfer, not about the controller processing (up to 1 minute).");
				localHtml.Append("<br>Please wait until receiving 'COMMAND_EXECUTING' (All ok, will reboot.), 'COMMAND CANCELED' (Bad files or checksum) or 'COMMAND ERROR' message. <br/><br/>");
				// The upload button starts disabled and is enabled only by the file check below.
				// During upload the progress bar width follows the transfer percentage. On
				// completion the server's response text is shown in an alert and the page reloads.
				localHtml.Append("<script> $(document).ready(function() {var bar = $('.bar');var percent = $('.percent');var status = $('#status');$('#uploadButton').attr('disabled', true);$('#uploadForm1').ajaxForm({beforeSend: function() {DisplayWaiting(); status.empty();var percentVal = '0%';bar.width(percentVal);percent.html(percentVal);},uploadProgress: function(event, position, total, percentComplete) {var percentVal = percentComplete + '%'; $('#progressBar1').css('width', percentVal);},success: function() {var percentVal = '100%'; $('#progressBar1').css('width', percentVal);  },complete: function(xhr) {RemoveWaiting(); alert(xhr.responseText); document.location.reload(false);  }});");
				localHtml.Append("$('INPUT[type=\"file\"]').change(function ()");
				// The chosen path is cut after its last slash or backslash and lowercased. It
				// passes if it equals the executable name or starts with the base prefix and
				// contains ".zip" after position 0, as "x_2.zip" does for prefix "x". Any other
				// name triggers an alert and clears the input.
				localHtml.Append("{var t=this.value.replace(/^.*[\\\\\\/]/, '').toLowerCase(); if((t == '" + extUpper.ToLower() + "')||(t.indexOf('" + extLower.ToLower() + "')==0 && t.indexOf('.zip')>0)  ) {$('#uploadButton').attr('disabled', false);} else{$('#uploadButton').attr('disabled', true);alert('File ' + t + ' is not an allowed file type. Upgrade have a file name like " + extUpper + " or " + versionedExtUpper + "'); this.value = ''; }} );");
				localHtml.Append("});</script>");
			}
			// Wrapping happens before appending so the caller's builder receives the finished
			// block in one step.
			HtmlV2Generic.IncludeInHtmlBlock(ref localHtml, "Fast Compas Upgrade", "Upgrade-Compas");
			html.Append(localHtml);
		}
	}
}
