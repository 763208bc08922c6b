/*
 * Builds the HTML fragments for an equipment's web pages: active-alarm and last-event tables, a
 * CAN bus summary, firmware upgrade lists with action buttons, a footer, and description and data
 * views. Page-level methods wrap each section with AppendBox and place the table builders' output
 * between their own header and closing tags, so every builder must close the tags it opens.
 * Several builders read global state from CompasMonitoringGlobals (the site root, CAN channels,
 * physical channels) rather than this instance. Shared collections (the alarm table, CAN node
 * dictionaries, a channel send queue) are locked while they are read. Text that comes from
 * devices, files or translations is passed through EncodeHtmlText or EncodeJsText before it goes
 * into markup.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;

//Namespace of my Solution
using ZalmeMex.Monitoring;

//Namespace of my Assembly
using ZalmeMex.Entry;
using ZalmeMex.WebSrv;
using ZalmeMex.CanOpen;
using ZalmeMex.Can;
using ZalmeMex.Helpers;

using ZalmeMex.Elements;
using ZalmeMex.Strings;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Models;
using ZalmeMex.Authentication;
using ZalmeMex.WebSrv.Content;
using Bootloader = ZalmeMex.Can.Bootloader.Bootloader;
using AssemblyFunctions = ZalmeMex.Features.Files.AssemblyFunctions;


namespace ZalmeMex.Equipments
{
    using CStr = ZalmeMex.Strings.CStr;
	public abstract partial class Equipment : IDevice
	{
		/// <summary>
		/// Returns the table rows for recent events, one &lt;tr&gt; per event. The size argument
		/// goes to GetLastEvents, which fills the list, and the rows keep the list's order. Each
		/// row has four cells: the source equipment path, the translated event name, the time, and
		/// the severity. The caller supplies the surrounding &lt;table&gt;, header and
		/// &lt;tbody&gt;.
		/// </summary>
		public StringBuilder GetDojoTableLastEvents(int size, string lang)
		{
			StringBuilder result = new StringBuilder("");
			List<EquipmentElementEvent> lastEvents = new List<EquipmentElementEvent>();
			GetLastEvents(ref lastEvents, size);

			foreach (EquipmentElementEvent tempEquipmentEvent in lastEvents)
			{
				// Severity picks the cell class: Major and Critical give red, Minor orange,
				// Warning blue. Any other severity leaves the string empty, so the cell renders as
				// "<td >" with no class.
				string currentColor = "";
				if ((tempEquipmentEvent.ElementEvent.TheEventSeverityType == SomeEnum.SeverityType.Major)
					|| (tempEquipmentEvent.ElementEvent.TheEventSeverityType == SomeEnum.SeverityType.Critical))
				{
					currentColor = "class=\"cell_red\"";
				}
				else if (tempEquipmentEvent.ElementEvent.TheEventSeverityType == SomeEnum.SeverityType.Minor)
				{
					currentColor = "class=\"cell_orange\"";
				}
				else
				{
					if (tempEquipmentEvent.ElementEvent.TheEventSeverityType == SomeEnum.SeverityType.Warning)
					{
						currentColor = "class=\"cell_blue\"";
					}
				}

				result.Append("<tr>");
					// The path is taken from the event's own equipment, not from this one, so
					// events raised by sub-equipment show where they came from.
					result.Append("<td " + currentColor + ">" + EncodeHtmlText(tempEquipmentEvent.Equipment.GetAbolutePath()) + "</td>");
					result.Append("<td " + currentColor + ">" + EncodeHtmlText(tempEquipmentEvent.ElementEvent.NameTranslation(lang)) + "</td>");
					// The "u" format writes the stored DateTime as yyyy-MM-dd HH:mm:ssZ without
					// converting it to UTC, so the trailing Z does not by itself mean the value is
					// UTC.
					result.Append("<td " + currentColor + ">" + tempEquipmentEvent.ElementEvent.Time.ToString("u") + "</td>");
					// The severity cell reads as type name then level in parentheses, for example
					// "name(3)" for level 3. It is not HTML-encoded because both parts come from
					// code, not from text.
					result.Append("<td " + currentColor + ">" + SomeEnum.SeverityTypeToString(tempEquipmentEvent.ElementEvent.TheEventSeverityType) + "(" + tempEquipmentEvent.ElementEvent.TheEventSeverityLevel.ToString(CompasStaticVars.TheCultureInfo) + ")" + "</td>");

				result.Append("</tr>");

			}
			return result;
		}

		/// <summary>
		/// Builds active-alarm rows for this equipment and then, recursively, for every
		/// sub-equipment, so calling it on the site root covers the whole tree. Only alarms with
		/// IsOn set produce a row. Columns and colours match GetDojoTableLastEvents, so both tables
		/// can share one header layout.
		/// </summary>
		public StringBuilder GetDojoTableActiveAlarms()
		{
			StringBuilder result = new StringBuilder("");
			string currentColor;
			// TableAlarm is locked for the whole loop so that other threads cannot change it while
			// it is being enumerated. The lock is released before the children are visited, so
			// each level holds only its own table's lock.
			lock (TableAlarm)
			{
				foreach (ElementAlarm theElementAlarm in TableAlarm)
				{
					if (theElementAlarm.IsOn)
					{
						currentColor = "";
						if ((theElementAlarm.SeverityType == SomeEnum.SeverityType.Major)
							|| (theElementAlarm.SeverityType == SomeEnum.SeverityType.Critical))
						{
							currentColor = "class=\"cell_red\"";
						}
						else if (theElementAlarm.SeverityType == SomeEnum.SeverityType.Minor)
						{
							currentColor = "class=\"cell_orange\"";
						}
						else
						{
							if (theElementAlarm.SeverityType == SomeEnum.SeverityType.Warning)
							{
								currentColor = "class=\"cell_blue\"";
							}
						}

						result.Append("<tr>");
						// Every alarm row at this level shows this equipment's path. Child alarms
						// get their own path when the recursion below reaches them.
						result.Append("<td " + currentColor + ">" + EncodeHtmlText(GetAbolutePath()) + "</td>");
						result.Append("<td " + currentColor + ">" + EncodeHtmlText(theElementAlarm.Name) + "</td>");
						result.Append("<td " + currentColor + ">" + theElementAlarm.StartTime.ToString("u") + "</td>");
						result.Append("<td " + currentColor + ">" + SomeEnum.SeverityTypeToString(theElementAlarm.SeverityType) + "(" + theElementAlarm.SeverityLevel.ToString(CompasStaticVars.TheCultureInfo) + ")" + "</td>");
						result.Append("</tr>");
					}
				}

			}
			// The children's rows are appended after this level's rows, so the output is
			// depth-first in ListOfSubEquipment order.
			foreach (Equipment child in ListOfSubEquipment)
			{
				result.Append(child.GetDojoTableActiveAlarms());
			}

			return result;
		}

		/// <summary>
		/// Appends one fixed block of markup: a three-column grid of boxes. Nothing in it depends
		/// on this equipment or on lang.
		/// </summary>
		public void AppendHtmlHomeDojo(ref StringBuilder html, string lang)
		{
			StringBuilder localInfo = new StringBuilder();
			localInfo.Append("<div id='content' class='container_16'>"
			+ "<div class='grid_5'>" + "<div class='box'>" + "<h2>Sample User</h2>" + "<div class='utils'><a href='#'>View More</a></div>"
			+ "<p><strong>Last Signed In : </strong> Wed 11 Nov, 7:31<br /><strong>IP Address : </strong> 192.168.1.101</p>"
			+ "</div>" + "<div class='box'>" + "<h2>Files</h2>" + "<div class='utils'><a href='#'>View More</a></div>"
			+ "<table class='boxtable'>" + "<tbody>" + "<tr>" + "<td>Newton 2</td>" + "<td>8/10</td>" + "</tr>"
			+ "<tr>" + "<td>Wicked Twister</td>" + "<td>9/10</td>" + "</tr>" + "<tr>" + "<td>Forester</td>" + "<td>9.12/10</td>" + "</tr>" + "<tr>" + "<td>Sabertooth</td>" + "<td>8.9/10</td>" + "</tr>" + "</tbody>"
			+ "</table>" + "</div>" + "<div class='box'>" + "<h2>Messages</h2>"
			+ "<div class='utils'><a href='#'>Inbox</a></div>"
			+ "<p class='center'>Have have <a href='#'>10</a> unread messages.</p>" + "</div>" + "<div class='box'>"
			+ "<h2>CMS Updates</h2>" + "<div class='utils'><a href='#'>Check</a></div>"
			+ "<p class='center'>You are running the latest version.</p>" + "</div>" + "</div>" + "<div class='grid_6'>"
			+ "<div class='box'>" + "<h2>At a Glance</h2>" + "<div class='utils'><a href='#'>View More</a></div>"
			+ "<table class='boxtable'>" + "<tbody>" + "<tr>" + "<td>1 Post</td>" + "<td>2 Comments</td>"
			+ "</tr>" + "<tr>" + "<td>1 Page</td>" + "<td>2 Approved</td>" + "</tr>" + "<tr>" + "<td>1 Categories</td>"
			+ "<td>0 Pending</td>" + "</tr>" + "<tr>" + "<td>0 Tags</td>" + "<td>0 Spam</td>" + "</tr>" + "</tbody>"
			+ "</table>" + "</div>" + "<div class='box'>" + "<h2>Quick Post</h2>" + "<div class='utils'>"
			+ "<a href='#'>Advanced</a>" + "</div>" + "<form action='#' method='post'>" + "<p><label for='title'>Title"
			+ " <small>Alpha-numeric characters only.</small> </label><input type='text' name='title' /></p>"
			+ "<p><label for='post'>Post <small>Parsed by Markdown.</small> </label>"
			+ "<textarea name='post'></textarea></p>" + "<p><input type='submit' value='post' /></p>" + "</form>"
			+ "</div>" + "</div>" + "<div class='grid_5'>" + "<div class='box'>" + "<h2>Statistics</h2>"
			+ "<div class='utils'><a href='#'>View More</a></div>" + "<table class='boxtable'>" + "<tbody>"
			+ "<tr>" + "<td>News</td>" + "<td>+ 120%</td>" + "</tr>" + "<tr>" + "<td>Downloads</td>" + "<td>+ 220%</td>" + "</tr>" +
			 "<tr>" + "<td>Users</td>" + "<td>- 10%</td>" + "</tr>" + "</tbody>" + "</table>" + "</div>" + "</div>" + "</div>");

			html.Append(localInfo);
		}

		/// <summary>
		/// Builds the summary page: an outer container holding a grid_18 column with two boxes,
		/// "Site Summary" with the active alarms of the whole site, and "Last Events" with up to
		/// ten recent events. Both tables are taken from CompasMonitoringGlobals.Site, whichever
		/// equipment this method is called on.
		/// </summary>
		public void AppendHtmlSummaryDojo(ref StringBuilder html, string lang)
		{
			StringBuilder localInfo = new StringBuilder("<div class=\"grid_18\">");

			// The outer container goes straight into html while the column is built separately in
			// localInfo. The column is appended and then the container is closed at the end, which
			// keeps the nesting correct.
			html.Append("<div id=\"content\" class=\"container_16\">");

			StringBuilder localHtmlActiveAlarms = new StringBuilder();

			localHtmlActiveAlarms.Append("<table class=\"boxtable\">");
			localHtmlActiveAlarms.Append("<thead>");
			localHtmlActiveAlarms.Append("<th>From</th>");
			localHtmlActiveAlarms.Append("<th>Name</th>");
			localHtmlActiveAlarms.Append("<th>Start Date-Time</th>");
			localHtmlActiveAlarms.Append("<th>Severity</th>");
			localHtmlActiveAlarms.Append("</thead><tbody>");
			// The rows start from the site root, and GetDojoTableActiveAlarms recurses into every
			// sub-equipment from there.
			localHtmlActiveAlarms.Append(CompasMonitoringGlobals.Site.GetDojoTableActiveAlarms());
			localHtmlActiveAlarms.Append("</tbody></table>");


			AppendBox(CStr.Translate("Site Summary", lang), ref localInfo, localHtmlActiveAlarms);

			StringBuilder localHtmlTableLastEvents = new StringBuilder();

			localHtmlTableLastEvents.Append("<table class=\"boxtable\">");
			localHtmlTableLastEvents.Append("<thead>");
			localHtmlTableLastEvents.Append("<th>From</th>");
			localHtmlTableLastEvents.Append("<th>Name</th>");
			localHtmlTableLastEvents.Append("<th>Date-Time</th>");
			localHtmlTableLastEvents.Append("<th>Severity</th>");
			localHtmlTableLastEvents.Append("</thead><tbody>");

			// The value 10 is passed to GetLastEvents as its size, which limits the Last Events
			// box to that many entries.
			localHtmlTableLastEvents.Append(CompasMonitoringGlobals.Site.GetDojoTableLastEvents(10, lang));
			localHtmlTableLastEvents.Append("</tbody></table>");

			AppendBox(CStr.Translate("Last Events", lang), ref localInfo, localHtmlTableLastEvents);

		    /* end - Last Events*/

			localInfo.Append("</div>");
			html.Append(localInfo);
			html.Append("</div>");
		}

		/// <summary>
		/// Builds the advanced page with four boxes in a grid_14 column: the CAN node table for
		/// every logical channel, firmware upgrade choices, physical channel counters, and links to
		/// product table manuals. CANChannels must hold at least one entry, because the firmware
		/// box indexes element 0 directly.
		/// </summary>
		public void AppendHtmlAdvancedDojo(ref StringBuilder html, string lang /* Language */)
		{
			StringBuilder localBody = new StringBuilder("<div class=\"grid_14\">");

			html.Append("<div id=\"content\" class=\"container_16\">");

			StringBuilder localHtmlTable = new StringBuilder();

			localHtmlTable.Append("<table class=\"boxtable\">");
			localHtmlTable.Append("<thead>");
			// More than one physical channel adds three leading columns. The same flag goes to
			// every GetDojoCANOpenInfoBodyForChannel call so that each body row has the same
			// number of cells as the header.
			bool supportMultipleLogicalChannels = CompasMonitoringGlobals.PhysicalCANChannels.Count > 1;
			if (supportMultipleLogicalChannels)
			{
				localHtmlTable.Append("<th>Logical Channel</th>");
				localHtmlTable.Append("<th>Channel ID</th>");
				localHtmlTable.Append("<th>Physical Channel</th>");
			}
			localHtmlTable.Append("<th>Node ID</th>");
			localHtmlTable.Append("<th>Node Available</th>");
			localHtmlTable.Append("<th>HW Info</th>");
			localHtmlTable.Append("<th>SW Info</th>");
			localHtmlTable.Append("<th>Product Name</th>");
			localHtmlTable.Append("</thead><tbody>");

			// The loop index is passed along and shown as the "Logical Channel" value when the
			// extra columns are on.
			for (int index = 0; index < CompasMonitoringGlobals.CANChannels.Count; index++)
			{
				localHtmlTable.Append(GetDojoCANOpenInfoBodyForChannel(index, CompasMonitoringGlobals.CANChannels[index], supportMultipleLogicalChannels));

			}

			localHtmlTable.Append("</tbody></table>");

			AppendBox(CStr.Translate("CAN Bus Nodes",lang), ref localBody, localHtmlTable);

			localHtmlTable = new StringBuilder();
			// Upgrade choices use the bootloader and CANOpen list of the first logical channel
			// only, with the site root's path as the base for the control URL.
			localHtmlTable.Append(GetDojoBootloaderInfo(CompasMonitoringGlobals.CANChannels[0].m_Bootloader, CompasMonitoringGlobals.CANChannels[0].m_CANOpens, CompasMonitoringGlobals.Site.GetAbolutePath()));

			AppendBox(CStr.Translate("Possible Firmware Upgrade", lang), ref localBody, localHtmlTable);

			localHtmlTable = new StringBuilder();
			localHtmlTable.Append(GetDojoCANInfo(CompasMonitoringGlobals.PhysicalCANChannels));

			AppendBox(CStr.Translate("CAN Information", lang), ref localBody, localHtmlTable);

			localHtmlTable = new StringBuilder();
			localHtmlTable.Append(DojoListOfTableEntries());

			AppendBox(CStr.Translate("Table Entries User Guide", lang), ref localBody, localHtmlTable);


			localBody.Append("</div>");
			html.Append(localBody);
			html.Append("</div>");
		}

		/// <summary>
		/// Lists every product in PellaNors.ListProduct with its name, short description and a link
		/// to "manual_" + NameWithUnderScore + ".xml". The link opens in a new window. Unlike the
		/// other builders, it returns a complete table including its closing tags.
		/// </summary>
		public static StringBuilder DojoListOfTableEntries()
		{
			StringBuilder result = new StringBuilder("<table class=\"boxtable\"><thead><th>System</th><th>Description</th><th>Link</th></thead><tbody>");
			foreach (PellaNor actualProduct in PellaNors.ListProduct)
			{
				result.Append("<tr>");
				result.Append("<td>" + actualProduct.Name + "</td>");
				result.Append("<td>" + actualProduct.ShortDescription + "</td>");
				result.Append("<td><a href=\"manual_" + actualProduct.NameWithUnderScore + ".xml\" TARGET=\"_blank\">" + "View Tables" + "</a></td>");
				result.Append("</tr>");
			}
			result.Append("</tbody></table>");
			return result;
		}

		/// <summary>
		/// Emits one table per physical channel. Its title row reads "CAN" + CANDriverID, followed
		/// by a Name/Value header. The rows and the closing &lt;/tbody&gt;&lt;/table&gt; come from
		/// GetDojoCanInfo, so each table is closed only by that call.
		/// </summary>
		public static StringBuilder GetDojoCANInfo(List<PhysicalCANChannel> physicalCANChannels)
		{
			StringBuilder result = new StringBuilder();
			foreach (PhysicalCANChannel tempPhysicalChannel in physicalCANChannels)
			{
				result.Append("<table class=\"boxtable\"><thead>");
				result.Append("<th>Physical Channel: CAN" + tempPhysicalChannel.CANDriverID + "</th><tr><th>Name</th><th>Value</th></thead><tbody>");

				result.Append(GetDojoCanInfo(tempPhysicalChannel));

			}
			return result;
		}
		/// <summary>
		/// Returns the name/value rows for one physical channel, followed by the table's closing
		/// tags. The queue length is the sum of the low- and medium-priority send queues. The sent
		/// and received rows show the driver count and the Comp@s count as "driver / compas", for
		/// example "120 / 118".
		/// </summary>
		public static StringBuilder GetDojoCanInfo(PhysicalCANChannel channel)
		{
			StringBuilder result = new StringBuilder();

			result.Append("<tr>");
			result.Append("<td>To Send Message Queue Length</td>");
			// The two queue counts are read while the low-priority queue's lock is held.
			lock (channel._theLowPrioritySendCanMsgQueue)
			{
				result.Append("<td>" + (channel._theLowPrioritySendCanMsgQueue.Count + channel._theMediumPrioritySendCanMsgQueue.Count) + "</td>");
			}
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>Sent Msg</td>");
			result.Append("<td>" + channel._sentCounterDriver.ToString(CompasStaticVars.TheCultureInfo) + " / " + channel._sentCounterCompas.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>Received Msg</td>");
			result.Append("<td>" + channel._receivedCounterDriver.ToString(CompasStaticVars.TheCultureInfo) + " / " + channel._receivedCounterCompas.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>RX1OVR counter</td>");
			// The flag counters from here down are read from static fields of PhysicalCANChannel.
			// Every channel's table therefore shows the same values for them.
			result.Append("<td>" + PhysicalCANChannel._theEflgCounter.Rx1Ovr.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>RX0OVR counter</td>");
			result.Append("<td>" + PhysicalCANChannel._theEflgCounter.Rx0Ovr.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>TXB0 counter</td>");
			result.Append("<td>" + PhysicalCANChannel._theEflgCounter.Txb0.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>TXEP counter</td>");
			result.Append("<td>" + PhysicalCANChannel._theEflgCounter.Txep.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>RXEP counter</td>");
			result.Append("<td>" + PhysicalCANChannel._theEflgCounter.Rxep.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>TXWAR counter</td>");
			result.Append("<td>" + PhysicalCANChannel._theEflgCounter.Txwar.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>RXWAR counter</td>");
			result.Append("<td>" + PhysicalCANChannel._theEflgCounter.Rxwar.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("<tr>");
			result.Append("<td>EWARN counter</td>");
			result.Append("<td>" + PhysicalCANChannel._theEflgCounter.Ewarn.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			result.Append("</tr>");

			result.Append("</tbody></table>");

			return result;
		}

		/// <summary>
		/// Joins three sections into one fragment: the bootloader status table, one node table per
		/// CANOpen in canChannels, and the table of OS and bootloader images. pathToAdd is the
		/// equipment path placed in the buttons' control URLs.
		/// </summary>
		public StringBuilder GetDojoBootloaderInfo(Bootloader bootloader, List<CANOpen> canChannels , string pathToAdd)
		{
			StringBuilder localBuilder = new StringBuilder();

			localBuilder =  GetDojoBootloaderStatusInfo(bootloader);

			foreach (CANOpen localCANOpen in canChannels)
			{
				localBuilder.Append(  GetDojoBootloaderNodeInfo(bootloader,localCANOpen, pathToAdd) );
			}

			localBuilder.Append(GetDojoBootloaderOtherInfo(bootloader, pathToAdd));

			return localBuilder;
		}
		/// <summary>
		/// Returns a closed two-column table of the bootloader's state: active flag, target node,
		/// progress as lines sent over total lines (for example "120/450"), file name and state. A
		/// &lt;br/&gt; follows the table. Only the file name is HTML-encoded, because it is the
		/// only free text.
		/// </summary>
		public StringBuilder GetDojoBootloaderStatusInfo(Bootloader bootloader)
		{
			StringBuilder localBuilder = new StringBuilder("<table class=\"boxtable\">");
			localBuilder.Append("<thead><th>Name</th><th>Bootloader Status</th></thead><tbody>");

			localBuilder.Append("<tr>");
			localBuilder.Append("<td>Bootloader Actif</td>");
			localBuilder.Append("<td>" + bootloader.IsActive.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			localBuilder.Append("</tr>");

			localBuilder.Append("<tr>");
			localBuilder.Append("<td>Node</td>");
			localBuilder.Append("<td>" + bootloader.TheNodeId.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			localBuilder.Append("</tr>");


			localBuilder.Append("<tr>");
			localBuilder.Append("<td>Line Sent /Total Line </td>");
			localBuilder.Append("<td>" + bootloader.LineToSend.ToString(CompasStaticVars.TheCultureInfo) + "/" + bootloader.TheListStrucDataHex.Count.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			localBuilder.Append("</tr>");

			localBuilder.Append("<tr>");
			localBuilder.Append("<td>File Name</td>");
			localBuilder.Append("<td>" + EncodeHtmlText(bootloader.Filename) + "</td>");
			localBuilder.Append("</tr>");

			localBuilder.Append("<tr>");
			localBuilder.Append("<td>State</td>");
			localBuilder.Append("<td>" + bootloader.State.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
			localBuilder.Append("</tr>");

			localBuilder.Append("</tbody></table>"); /* END - Software Info Table */
			localBuilder.Append("<br/>");

			return localBuilder;
		}
		/// <summary>
		/// Lists which CAN nodes on one CANOpen could take a firmware file found in the flash
		/// firmware folder, with an Execute button for each compatible file. If the folder does not
		/// exist, no file is listed, so no node rows appear and only the header and closing tags
		/// are emitted. If anything throws, the exception is logged and "Error, No file" is
		/// appended after whatever markup was already built.
		/// </summary>
		public StringBuilder GetDojoBootloaderNodeInfo(Bootloader bootloader, CANOpen localCANOpen, string pathToAdd)
		{
			StringBuilder localBuilder = new StringBuilder();
			try
			{

				String BinaryFileNameSearch;
				BinaryFileNameSearch = CompasStaticVars.FlashPath + @"\user\firmware\";

				string[] localArrayOfBinaryFile = null;

				if (Directory.Exists(BinaryFileNameSearch) == true)
				{
					// Directory.GetFiles returns full paths that begin with the searched folder.
					localArrayOfBinaryFile = Directory.GetFiles(BinaryFileNameSearch);
				}

				localBuilder.Append("<table class=\"boxtable\">");
				localBuilder.Append("<thead><th>Physical Channel: CAN" + localCANOpen.CANDriverID + "</th>"); /* BEGIN - Software Info Table */
				localBuilder.Append("<tr>");
				localBuilder.Append("<th>Node ID</th>");
				localBuilder.Append("<th>Actual SW 12NC</th>");
				localBuilder.Append("<th>Available Upgrade File</th>");

				localBuilder.Append("</tr></thead>");

				if (localArrayOfBinaryFile != null)
				{
					for (int a = 0; a < localArrayOfBinaryFile.Length; a++)
					{
						// Strips the folder prefix so that only the file name is left, both for
						// compatibility checks and for display. For example, the prefix followed
						// by "node.hex" becomes "node.hex".
						localArrayOfBinaryFile[a] = localArrayOfBinaryFile[a].Substring((CompasStaticVars.FlashPath + @"\user\firmware\").Length);
					}
				}
				// The node dictionary is locked while its keys are enumerated and its entries are
				// read.
				lock (localCANOpen.DicoCanOpenNode)
				{
					foreach (uint NodeId in localCANOpen.DicoCanOpenNode.Keys)
					{
						// This flag makes sure a node's row, node ID and current SW cells are
						// written once, on the first compatible file. Later compatible files only
						// add another name and button to the same cell. A node with no compatible
						// file gets no row at all.
						bool NodeUpdateIsPossible = false;
						if (localArrayOfBinaryFile != null)
						{
							for (int a = 0; a < localArrayOfBinaryFile.Length; a++)
							{
								if (localCANOpen.DicoCanOpenNode[NodeId].IsCompatibleWithSoftware(localArrayOfBinaryFile[a]) == true)
								{
									if (NodeUpdateIsPossible == false)
									{

										NodeUpdateIsPossible = true;
										localBuilder.Append("<tr>");

										localBuilder.Append("<td>" + NodeId.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
										localBuilder.Append("<td>" + EncodeHtmlText(localCANOpen.DicoCanOpenNode[NodeId].SwInfo) + "</td>");
										localBuilder.Append("<td>");

										//**********************************************
										//BEGIN - INIT BOOTLOADER SEQUENCE BUTTON
										//**********************************************

									}

									localBuilder.Append(EncodeHtmlText(localArrayOfBinaryFile[a]) + "  ");
									// The button calls ModifyValue on the control_table/control/91
									// entry under pathToAdd. The value is "CAN" + driver ID, the
									// node ID and the file name, joined by commas, for example
									// "CAN1,5,node.hex". Each text part is JS-escaped because the
									// value sits inside single quotes.
									localBuilder.Append(DojoGenerator.DojoButton("Execute", "ModifyValue('" + EncodeJsText(pathToAdd) + "/control_table/control/91','CAN" + EncodeJsText(localCANOpen.CANDriverID) + "," + NodeId.ToString(CompasStaticVars.TheCultureInfo) + "," + EncodeJsText(localArrayOfBinaryFile[a]) + "')"));
									localBuilder.Append("<br/>");
								}
							}

						}

						// The cell and row are closed only when the flag shows they were opened,
						// which keeps the markup balanced for nodes that were skipped.
						if (NodeUpdateIsPossible == true)
						{
							localBuilder.Append("</td>");
							localBuilder.Append("</tr>");
						}
						//**********************************************
						//END - INIT BOOTLOADER SEQUENCE BUTTON
						//**********************************************
					}

					localBuilder.Append("</tbody></table>");
					localBuilder.Append("<br/>");
				}

			}
			catch (Exception ex)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
				localBuilder.Append("Error, No file");
			}

			return localBuilder;
		}

		/// <summary>
		/// Lists images in the firmware folder that update the system itself. A name matches if it
		/// starts with COMPAS_OS, ignoring case, with any extension. It also matches if it starts
		/// with COMPAS_EBOOT, ignoring case, and ends with ".bin" in exactly that case. Each match
		/// gets a labelled row with an Execute button. Errors are logged and replaced by "Error, No
		/// file".
		/// </summary>
		public StringBuilder GetDojoBootloaderOtherInfo(Bootloader bootloader, string pathToAdd)
		{
			StringBuilder localBuilder = new StringBuilder();

			localBuilder.Append("<table class=\"boxtable\">");
			localBuilder.Append("<thead>");

			localBuilder.Append("<th>Update Type</th>");

			localBuilder.Append("<th>Related File</th>");

			localBuilder.Append("</thead><tbody>");


			try
			{

				String BinaryFileNameSearch;
				BinaryFileNameSearch = CompasStaticVars.FlashPath + @"\user\firmware\";

				string[] localArrayOfBinaryFile = null;

				if (Directory.Exists(BinaryFileNameSearch) == true)
				{
					localArrayOfBinaryFile = Directory.GetFiles(BinaryFileNameSearch);
				}

				if (localArrayOfBinaryFile != null)
				{
					for (int a = 0; a < localArrayOfBinaryFile.Length; a++)
					{
						localArrayOfBinaryFile[a] = localArrayOfBinaryFile[a].Substring((CompasStaticVars.FlashPath + @"\user\firmware\").Length);
					}

					for (int a = 0; a < localArrayOfBinaryFile.Length; a++)
					{
						// The ".bin" test is case-sensitive. A name such as "compas_eboot_a.BIN"
						// therefore passes the prefix test but is skipped.
						if ((localArrayOfBinaryFile[a].ToUpper().StartsWith("COMPAS_OS") == true) || (localArrayOfBinaryFile[a].ToUpper().StartsWith("COMPAS_EBOOT") == true && localArrayOfBinaryFile[a].EndsWith(".bin") == true))
						{
							localBuilder.Append("<tr>");

							// The OS prefix is checked first, so any name that passes it is
							// labelled as the operating system even if it also ends in ".bin".
							if (localArrayOfBinaryFile[a].ToUpper().StartsWith("COMPAS_OS") == true)
							{
								localBuilder.Append("<td>Comp@s Operating System</td>");
							}
							else
							{
								localBuilder.Append("<td>Comp@s Bootloader</td>");
							}
							localBuilder.Append("<td>");
							localBuilder.Append(EncodeHtmlText(localArrayOfBinaryFile[a]) + "  ");
							// The button targets control 103 under pathToAdd with the bare file
							// name as its value, JS-escaped for the single-quoted argument.
							localBuilder.Append(DojoGenerator.DojoButton("Execute", "ModifyValue('" + EncodeJsText(pathToAdd) + "/control_table/control/103','" + EncodeJsText(localArrayOfBinaryFile[a]) + "')"));
							localBuilder.Append("</td>");
							localBuilder.Append("</tr>");

						}
					}
				}

				localBuilder.Append("</tbody></table>"); /* END - Software Info Table */
				localBuilder.Append("<br/>");

			}
			catch (Exception ex)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
				localBuilder.Append("Error, No file");
			}

			return localBuilder;
		}


		/// <summary>
		/// Returns one table row per CANOpen node on a logical channel. The channel is locked while
		/// its node dictionary is read. The cells must match the header built in
		/// AppendHtmlAdvancedDojo: three extra leading cells when SupportMultipleLogicalChannels is
		/// true, then node ID, availability, HW, SW and product name.
		/// </summary>
		public StringBuilder GetDojoCANOpenInfoBodyForChannel(int channelIndex, LogicalCANChannel CANChannel, bool SupportMultipleLogicalChannels)
		{
			StringBuilder result = new StringBuilder();

			lock (CANChannel)
			{
				// The keys are copied and sorted so that rows come out in ascending key order
				// whatever the dictionary's enumeration order is.
				List<uint> channelIDs = new List<uint>();
				foreach (uint tempChannelID in CANChannel.DicoCanOpenNode.Keys)
				{
					channelIDs.Add(tempChannelID);
				}
				channelIDs.Sort();
				foreach (uint tempChannelID in channelIDs)
				{
					CanOpenNode tempCanOpenNode = CANChannel.DicoCanOpenNode[tempChannelID];
					{
						result.Append("<tr>");
						if (SupportMultipleLogicalChannels)
						{
							result.Append("<td>" + channelIndex + "</td>");
							result.Append("<td>" + tempChannelID + "</td>");
							result.Append("<td>CAN" + CANChannel.DicoCanOpenNode[tempChannelID].CANOpen.CANDriverID + "</td>");
						}
						result.Append("<td>" + tempCanOpenNode.MyNodeId.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
						result.Append("<td>");
						// Availability is "true" with the heartbeat period while no heartbeat
						// timeout is flagged, otherwise "false". In both cases the time since the
						// last communication is shown below it, in milliseconds.
						if (tempCanOpenNode.HeartBeatTimeOut == false)
						{
							result.Append("true - Heartbeat(" + tempCanOpenNode.MsBetweenHeartBeat.ToString(CompasStaticVars.TheCultureInfo) + " ms)");
						}
						else { result.Append("false"); }
						result.Append("<br>");
						result.Append("Last Comm : " + tempCanOpenNode.DurationSinceLastCommunication.ToString() + "ms ago");
						result.Append("</td>");
						result.Append("</td>");
						result.Append("<td>" + EncodeHtmlText(tempCanOpenNode.HwInfo) + "</td>");
						result.Append("<td>" + EncodeHtmlText(tempCanOpenNode.SwInfo) + "</td>");
						result.Append("<td>" + EncodeHtmlText(tempCanOpenNode.ProductName) + "</td>");
						result.Append("</tr>");
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Wraps a fragment in a titled box: the name as an &lt;h2&gt;, a Help link that calls
		/// GetHelp(), then newHtml appended unchanged. The name is not encoded, so callers pass
		/// translated text. The fragment must be complete markup, because the box is closed
		/// immediately after it.
		/// </summary>
		public void AppendBox(string name, ref StringBuilder targetHtml, StringBuilder newHtml)
		{
			targetHtml.Append("<div class = \"box\">");
			targetHtml.Append("<h2>" + name + "</h2>");
			targetHtml.Append("<div class=\"utils\">");
			targetHtml.Append("<a href=\"javascript:GetHelp()\">Help</a>");
			targetHtml.Append("</div>");

			targetHtml.Append(newHtml);

			targetHtml.Append("</div>");
		}

		/// <summary>
		/// Appends the page footer: a vendor and version line on the left, and on the right the
		/// logged-in user (only when web security is enabled), the last refresh time and the
		/// uptime. The user is looked up by theAuthID before the security check, so the ID must be
		/// valid in Authenticator.CompasUsers even when security is off.
		/// </summary>
		public void AppendHtmlMyFooterDojo(ref StringBuilder html, int theAuthID, bool grouped, bool configMode /* Mode */, string lang /*Language */)
		{

			string username = Authenticator.CompasUsers[theAuthID].Username;
			TimeSpan localUptime;
			localUptime = CompasMonitoringGlobals.Time.GetUptime();

			html.Append("<div class='footer_left'><a href=\"http://www.vendor.example/Default.aspx\">Example Vendor</a> | Copyright &#169; 2012 Example Vendor | Comp@s " + AssemblyFunctions.AssemblyVersion + "</p></div>");
			html.Append("<small><div class='footer_right'>");

			if (CompasMonitoringGlobals.WebSecurityEnabled == true)
			{
				html.Append("<b>" + CStr.Translate("Logged as", lang) + " :</b> " + EncodeHtmlText(username) + "      <a href=\"logout.html\">(" + CStr.Translate("Logout", lang) + ")</a><br/>");
			}
			// The "s" format gives local time as yyyy-MM-ddTHH:mm:ss with no zone marker.
			html.Append("<b>" + CStr.Translate("Last Refresh", lang) + " :</b> " + DateTime.Now.ToString("s") + "<br/>");

			// Whole days come from TotalDays truncated to an int, then the hour, minute and second
			// parts. For example, 93784 seconds of uptime shows "1d 2h 3m 4s".
			html.Append("<b>" + CStr.Translate("Uptime", lang) + " :</b> " + ((int)localUptime.TotalDays).ToString(CompasStaticVars.TheCultureInfo) + "d " + localUptime.Hours.ToString(CompasStaticVars.TheCultureInfo) + "h " + localUptime.Minutes.ToString(CompasStaticVars.TheCultureInfo) + "m " + localUptime.Seconds.ToString(CompasStaticVars.TheCultureInfo) + "s");
			html.Append("</div></small>");
		}

		/// <summary>
		/// Builds the description view in a grid column 8 wide, or 10 in configuration mode.
		/// Ungrouped, one "Description" box holds every entry, with "*" passed as the group.
		/// Grouped, there is one box per distinct group, titled with the translated group name.
		/// Rows come from the global DojoGenerator, with the path built from ParentPath and
		/// GetRelPath().
		/// </summary>
		public void AppendHtmlMyDescriptionDojo(ref StringBuilder html, bool grouped, bool configMode /* Configuration table */, string lang)
		{
			int size = 8;

			if (configMode == true)
			{
				size = 10;
			}
			StringBuilder localInfo = new StringBuilder("<div class=\"grid_" + size + "\">");

			html.Append("<div id=\"content\" class=\"container_16\">");
			// An empty description list only adds a message before the column; the boxes are still
			// built below.
			if (TableDescription.Count == 0)
			{
				html.Append(CStr.Translate("No description to display", lang));
			}

			/* BEGIN - FOR GROUP */

			if (grouped == false)
			{
				AppendBox(CStr.Translate("Description", lang), ref localInfo, CompasMonitoringGlobals.DojoGenerator.GetTableDescription(TableDescription, "*", (ParentPath + GetRelPath()), configMode, lang));
			}
			else
			{
				// Groups are collected in first-seen order without duplicates. An entry list with
				// groups A, B, A yields boxes A then B.
				List<string> groupList = new List<string>();
				foreach (ElementDescription actualDescription in TableDescription)
				{
					if (groupList.Contains(actualDescription.Group) == false)
					{
						groupList.Add(actualDescription.Group);
					}
				}

				foreach (string actualGroup in groupList)
				{
					AppendBox(CStr.Translate(actualGroup, lang), ref localInfo, CompasMonitoringGlobals.DojoGenerator.GetTableDescription(TableDescription, actualGroup, (ParentPath + GetRelPath()), configMode, lang));
				}
			}

			localInfo.Append("</div>");
			html.Append(localInfo);
			html.Append("</div>");
		}

		/// <summary>
		/// Builds the data view in a grid_10 column. Ungrouped, a single box gets every entry via
		/// "*". Grouped, one box is built per run of consecutive entries that share a group. An
		/// empty TableData returns right after the message, before any box is built.
		/// </summary>
		public void AppendHtmlMyDatasDojo(ref StringBuilder html, bool grouped, string lang)
		{
			StringBuilder localInfo = new StringBuilder("<div class=\"grid_10\">");

			html.Append("<div id=\"content\" class=\"container_16\">");
			if (TableData.Count == 0)
			{
				html.Append(CStr.Translate("No data to display", lang));
				return;
			}

			/* BEGIN - FOR GROUP */

			if (grouped == false)
			{
				AppendBox(CStr.Translate("Description", lang), ref localInfo, CompasMonitoringGlobals.DojoGenerator.GetTableData(TableData, "*", lang));
			}
			else
			{
				// The inner loop moves index to the last entry of the current run, and the for
				// step then moves it to the start of the next run. Groups A, A, B, A therefore
				// give three boxes, for A, B and A, so a group that is split across runs appears
				// more than once.
				for (int index = 0; index < TableData.Count; index++)
				{
					string currentGroup = TableData[index].Group;
					bool wasInIt = true;
					while (wasInIt == true)
					{
						if (TableData.Count > index + 1)
						{
							if (TableData[index + 1].Group == currentGroup)
							{
								index++;
							}
							else
							{
								wasInIt = false;
							}
						}
						else
						{
							wasInIt = false;
						}
					}
					AppendBox(CStr.Translate("Description", lang), ref localInfo, CompasMonitoringGlobals.DojoGenerator.GetTableData(TableData, currentGroup, lang));
				}
			}

			localInfo.Append("</div>");
			html.Append(localInfo);
			html.Append("</div>");
		}

		/// <summary>
		/// Appends only a fixed label; the parameters do not change the output.
		/// </summary>
		public void AppendHtmlMyLogicalDojoManual(ref StringBuilder html, bool grouped, bool javascript, string lang /* Language */)
		{
			html.Append("Logical View Help page");
		}

		public void AppendHtmlMyPhysicalDojoManual(ref StringBuilder html, bool grouped, bool javascript, string lang /* Language */)
		{
			html.Append("Physical View Help page");
		}
		/// <summary>
		/// Appends a Help link, a fixed label and an inline script that shows a browser alert when
		/// the page loads.
		/// </summary>
		public void AppendHtmlMyLogicalDojo(ref StringBuilder html, string lang)
		{
			html.Append("<span class=\"help\"><a href=\"javascript:GetHelp()\">Show Help</a></span>");
			html.Append("Logical view page");
			html.Append("<script type=\"text/javascript\"> alert(\"outside dojo\"); </script>");
		}

		/// <summary>
		/// Turns any value into text that is safe for an HTML element body or attribute. Null gives
		/// an empty string. Otherwise, the ToString() result has &amp;, &lt;, &gt;, " and '
		/// replaced by entities, so "a&lt;b" becomes "a&amp;lt;b".
		/// </summary>
		private static string EncodeHtmlText(object value)
		{
			if (value == null)
			{
				return "";
			}
			StringBuilder encoded = new StringBuilder();
			foreach (char c in value.ToString())
			{
				switch (c)
				{
					case '&': encoded.Append("&amp;"); break;
					case '<': encoded.Append("&lt;"); break;
					case '>': encoded.Append("&gt;"); break;
					case '"': encoded.Append("&quot;"); break;
					case '\'': encoded.Append("&#39;"); break;
					default: encoded.Append(c); break;
				}
			}
			return encoded.ToString();
		}

		/// <summary>
		/// Escapes a value for a JavaScript string literal, such as the single-quoted ModifyValue
		/// arguments. Backslash, both quote marks, &lt;, &gt;, &amp; and every control character
		/// below a space become \x followed by two uppercase hex digits. For example, "a'b" becomes
		/// "a\x27b" and a tab becomes "\x09". Null gives an empty string, and all other characters
		/// pass through unchanged.
		/// </summary>
		private static string EncodeJsText(object value)
		{
			if (value == null)
			{
				return "";
			}
			StringBuilder encoded = new StringBuilder();
			foreach (char c in value.ToString())
			{
				if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c < ' ')
				{
					encoded.Append("\\x" + ((int)c).ToString("X2", CompasStaticVars.TheCultureInfo));
				}
				else
				{
					encoded.Append(c);
				}
			}
			return encoded.ToString();
		}
	} //end of class Equipment
}	//end of namespace ZalmeMex.Equipments
