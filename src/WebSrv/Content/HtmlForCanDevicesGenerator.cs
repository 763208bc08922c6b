/*
 * Builds the HTML for the CAN devices page. AppendInventoryCanDevices lays out Bootstrap grid rows
 * of panels, one panel per view, while the other methods return self-contained StringBuilder
 * fragments for the firmware upload form, the bootloader upgrade lists and the per-bus node table.
 * Panels for a CAN bus are emitted only when that bus object exists on the logical CAN channel,
 * and bus 0 output always comes before bus 1. The node table reads the node dictionary under its
 * lock and appends extension rectifier rows after the nodes.
 */
using System.Collections.Generic;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv.Content.HtmlV2;

namespace ZalmeMex.WebSrv.Content
{
  public static class HtmlForCanDevicesGenerator
  {
    //==========================================
    #region Cleaned





    [System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void AppendInventoryCanDevices(ref System.Text.StringBuilder html, InfoForResponseGeneration info, CompasGlobals compasMonitoringGlobals)
    {
      // Each row splits the 12 grid columns as 8 + 4. Every opening div here is closed below in
      // the same order, so any inserted panel must keep the Append pairs balanced.
      html.Append("<div class = 'row'>");
      html.Append("<div class = 'col-md-8'>");

      //CANOPEN NODES
      if (compasMonitoringGlobals.CANChannel.CanOpenBus0 != null)
      {
        // Each ControllerView call gets a view id, a display title and a distinct key. When
        // neither bus exists, the left column is still emitted, but it is empty.
        html.Append(SmartPanel.ControllerView(compasMonitoringGlobals, Features.Strings.InternalStr.IntStrViews.CanOpenNodes0, Strings.CStr.Gen.CanOpenNodesCAN0, info, "CanOpenNodes0").GetHtmlBlock());
      }
      if (compasMonitoringGlobals.CANChannel.CanOpenBus1 != null)
      {
        html.Append(SmartPanel.ControllerView(compasMonitoringGlobals, Features.Strings.InternalStr.IntStrViews.CanOpenNodes1, Strings.CStr.Gen.CanOpenNodesCAN1, info, "CanOpenNodes1").GetHtmlBlock());
      }
      html.Append("</div>");
      //CAN BUS INFORMATION
      html.Append("<div class = 'col-md-4'>");
      // The bus information panel is added whatever buses exist.
      html.Append(SmartPanel.ControllerView(compasMonitoringGlobals, Features.Strings.InternalStr.IntStrViews.CanBusInformation, Strings.CStr.Gen.CanBusInformation, info, "CanBusInformation").GetHtmlBlock());
      html.Append("</div>");
      html.Append("</div>");

      html.Append("<div class = 'row'>");
      html.Append("<div class = 'col-md-8'>");
      //Available upgrades
      html.Append(SmartPanel.ControllerView(compasMonitoringGlobals, Features.Strings.InternalStr.IntStrViews.CanAvailableUpgrades, Strings.CStr.Gen.AvailableUpgrades, info, "AvailableUpgrades").GetHtmlBlock());
      html.Append("</div>");

      //Bootloader status
      html.Append("<div class = 'col-md-4'>");
      html.Append(SmartPanel.ControllerView(compasMonitoringGlobals, Features.Strings.InternalStr.IntStrViews.BootloaderStatus, Strings.CStr.Gen.CanBusInformation, info, "BootloaderStatus").GetHtmlBlock());
      html.Append("</div>");
      html.Append("</div>");



      html.Append("<div class = 'row'>");
      html.Append("<div class = 'col-md-12'>");
      //Manual firmware update
      html.Append(new SmartPanel(Strings.CStr.Gen.UploadBootloaderFile, HtmlForCanDevicesGenerator.GetBootloaderUploadFile(), info).GetHtmlBlock());
      html.Append("</div>");
      html.Append("</div>");


    }


    /// <summary>
    /// Returns the upload form, a progress bar and a jQuery script as one fragment. The script
    /// finds the form and the bar by the ids uploadForm1 and progressBar1, so those ids must stay
    /// in step with the markup.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static System.Text.StringBuilder GetBootloaderUploadFile()
    {
      System.Text.StringBuilder html = new System.Text.StringBuilder();
      html.Append("<div class='well well-sm'>");
      html.Append("The file will be uploaded to the user/firmware folder.<br/>");
      html.Append("Select the file to upload (SOFT_XXXXXX_YY.txt - *.acan - *.hex ) <br/>");
      html.Append("</div>");
      html.Append("Please select the firmware file<br/><br/>");
      // Posts multipart data to upload.cgi with the target folder passed in the query string; the
      // file travels under the field name datafile.
      html.Append("<form  class = 'form-inline' role = 'form' id = \"uploadForm1\" action=\"upload.cgi?folder=user-firmware\" enctype=\"multipart/form-data\" method=\"post\" accept-charset=\"utf-8\">");
      html.Append("<div class='form-group'>");
      html.Append("<input type=\"file\" name=\"datafile\" size=\"45\"/>");
      html.Append("</div>");
      html.Append("<div class='form-group'>");
      html.Append("<button id ='uploadButton' type=\"submit\" class='btn btn-default'>Upload Firmware File</button>");
      html.Append("</div>");


      html.Append("</form>");
      html.Append("<div class=\"progress\"> <div id='progressBar1' class=\"progress-bar\" role='progressbar' aria-valuenow='0' aria-valuemin='0' aria-valuemax='100' style=\"width: 0%;\"></div ><span class=\"sr-only\">0%</span></div>");
      
      // ajaxForm submits the form without leaving the page and widens progressBar1 as upload
      // progress is reported. When the upload completes, it shows the server's response text in an
      // alert and reloads the page.
      html.Append("<script> $(document).ready(function() {var bar = $('.bar');var percent = $('.percent');var status = $('#status');$('#uploadForm1').ajaxForm({beforeSend: function() {status.empty();var percentVal = '0%';bar.width(percentVal);percent.html(percentVal);},uploadProgress: function(event, position, total, percentComplete) {var percentVal = percentComplete + '%'; $('#progressBar1').css('width', percentVal);},success: function() {var percentVal = '100%'; $('#progressBar1').css('width', percentVal);},complete: function(xhr) {alert(xhr.responseText); document.location.reload(false);  }});");
      html.Append("$('INPUT[type=\"file\"]').change(function ()");
        // The extension is the text after the last dot. For example, 'fw.v2.HEX' gives 'HEX',
        // which is accepted. The match is case-sensitive, so 'fw.ACAN' disables the button, raises
        // an alert and clears the chosen file.
        html.Append("{var ext = this.value.split('.').pop();");
            html.Append("switch (ext) {case 'txt': case 'TXT': case 'hex': case 'HEX': case 'acan': $('#uploadButton').attr('disabled', false); break; default: $('#uploadButton').attr('disabled', true); alert('This is not an allowed file type. Bootloader files have .txt, .hex or .acan extension'); this.value = ''; } });");

      // Closes the ready handler opened in the first script Append. The script is one string split
      // across several calls, so their order matters.
      html.Append("});</script>");
      return html;
    }


    /// <summary>
    /// Appends node information for bus 0 and then bus 1, and only afterwards the
    /// compatible-upgrade blocks for each bus, so all info blocks come before all compatible
    /// blocks. With no bus present, the builder is returned empty.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static System.Text.StringBuilder GetHtmlForAvailableUpgrades(CompasGlobals compasGlobals)
    {
      Can.LogicalCANChannel logChannel = compasGlobals.CANChannel;
      System.Text.StringBuilder html = new System.Text.StringBuilder();

      if (logChannel.CanOpenBus0 != null)
      {
        html.Append(logChannel.m_Bootloader.GetHtmlBootloaderNodeInfoV2(logChannel.CanOpenBus0));
      }
      if (logChannel.CanOpenBus1 != null)
      {
        html.Append(logChannel.m_Bootloader.GetHtmlBootloaderNodeInfoV2(logChannel.CanOpenBus1));
      }

      //ALLOW update devices to be updated
      if (logChannel.CanOpenBus0 != null)
      {
        html.Append(logChannel.m_Bootloader.GetHtmlBootloaderAllCompatibleInfoV2(logChannel.CanOpenBus0));
      }
      if (logChannel.CanOpenBus1 != null)
      {
        html.Append(logChannel.m_Bootloader.GetHtmlBootloaderAllCompatibleInfoV2(logChannel.CanOpenBus1));
      }
      return html;
    }

    /// <summary>
    /// Wraps one bus's node rows in a table with a fixed header. An id of 0 selects bus 0 and an id
    /// of 1 selects bus 1; any other id, or a missing bus, yields a table with the header only.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static System.Text.StringBuilder GetHtmlCANOpenInfoV2(CompasGlobals compasMonitoringGlobals, uint id)
    {
      // Create ReportCanBus
      System.Text.StringBuilder html = new System.Text.StringBuilder("<table class=\"table table-condensed table-responsive\">");

      html.Append("<thead><tr>");
      html.Append("<th class=\"line_name\">Node ID</th>");
      html.Append("<th class=\"line_name\">Node Available</th>");
      html.Append("<th class=\"line_name\">HW Info</th>");
      html.Append("<th class=\"line_name\">SW Info</th>");
      html.Append("<th class=\"line_name\">Product Name</th>");
      html.Append("</tr></thead><tbody>");



      // Duplicate warnings are shown by default. They are suppressed only when the site's CAN
      // addressing alarm exists and its severity is Disabled; a null site, proxy or alarm keeps
      // the default.
      bool iCheckForDuplicate = true;
      if (compasMonitoringGlobals.Site != null && compasMonitoringGlobals.Site.ProxyS != null && compasMonitoringGlobals.Site.ProxyS.EaCANBusAddressingError != null)
      {
        iCheckForDuplicate = !(compasMonitoringGlobals.Site.ProxyS.EaCANBusAddressingError.SeverityType == Elements.SomeEnum.SeverityType.Disabled);
      }
      if (id == 0 && compasMonitoringGlobals.CANChannel.CanOpenBus0 != null)
      {
        html.Append(GetHtmlCANOpenInfoBodyForChannelV2(compasMonitoringGlobals.CANChannel.CanOpenBus0, iCheckForDuplicate, compasMonitoringGlobals));
      }
      else if (id == 1 && compasMonitoringGlobals.CANChannel.CanOpenBus1 != null)
      {
        html.Append(GetHtmlCANOpenInfoBodyForChannelV2(compasMonitoringGlobals.CANChannel.CanOpenBus1, iCheckForDuplicate, compasMonitoringGlobals));
      }
      html.Append("</tbody></table>");

      return html;
    }



    /// <summary>
    /// Emits one table row per CAN node and then one per extension rectifier, all while holding the
    /// node dictionary's lock. The lock keeps other code that locks the same object from changing
    /// the dictionary during enumeration.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static System.Text.StringBuilder GetHtmlCANOpenInfoBodyForChannelV2(CanOpen.CANOpen canOpen, bool checkForDuplicate, CompasGlobals compasMonitoringGlobals)
    {
      System.Text.StringBuilder html = new System.Text.StringBuilder();

      lock (canOpen.DicoCanOpenNode)
      {
        foreach (CanOpen.Nodes.CanOpenNode c in canOpen.DicoCanOpenNode.Values)
        {
          html.Append("<tr>");
          html.Append("<td>" + c.MyNodeId.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + "</td>");
          html.Append("<td>");
          html.Append(c.IsAvailable + " - Heartbeat(");
          // A zero heartbeat period prints 'Inactive)'; otherwise the measured interval is
          // printed. IsAvailable is concatenated as a bool, so a cell reads, for example, 'True -
          // Heartbeat(250 ms)'.
          html.Append(c.HeartBeatTime100Ms == 0 ? "Inactive)" : c.MsBetweenHeartBeat.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + " ms)");
          html.Append("<br/>");
          html.Append("Last Comm : " + c.DurationSinceLastCommunication.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + "ms ago");
          // The warning needs both the caller's check flag and the node's own DuplicationError.
          if (checkForDuplicate && c.DuplicationError)
          {
            html.Append("<br/>");
            html.Append("<b>DUPLICATED NODE - Please remove all nodes with id " + c.MyNodeId + " and replug when equipments have been detected as removed." +
            "After, reboot Compas and the problem should be solved." +
            "More information avalable in CAN Bus Addressing Error alarm on site level.</b>");
          }
          html.Append("</td>");
          html.Append("<td>" + c.HwInfo + "</td>");
          html.Append("<td>" + c.SwInfo + "</td>");
          html.Append("<td>" + c.ProductName + "</td>");
          html.Append("</tr>");
        }

        // Rectifier rows are added only when the DPC system and its dictionary both exist. Each
        // key becomes a label such as 'EXT3' for key 3.
        if (compasMonitoringGlobals.Devices.dpcSystem != null && compasMonitoringGlobals.Devices.dpcSystem._dicoDpcRect != null)
        {
          Dictionary<byte, Dpc.DpcRect> iDict = compasMonitoringGlobals.Devices.dpcSystem._dicoDpcRect;
          foreach (byte d in iDict.Keys)
          {
            Dpc.DpcRect rect = iDict[d];
            html.Append("<tr>");
            html.Append("<td>EXT" + d.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + "</td>");
            html.Append("<td>");
            html.Append(rect.IsAvailable);
            html.Append("<br/>");
            html.Append("Last Comm : " + rect.DurationSinceLastCommunication.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + "ms ago");
            html.Append("</td>");
            // The three info columns hold the same fixed model text for every rectifier.
            html.Append("<td>ECOR3048TN</td>");
            html.Append("<td>ECOR3048TN</td>");
            html.Append("<td>ECOR3048TN</td>");

            html.Append("</tr>");
          }
        }
      }
      return html;
    }


    #endregion

  }

}
