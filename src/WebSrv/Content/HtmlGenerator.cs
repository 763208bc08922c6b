/*
 * Builds the pages of the embedded web server that show and edit the monitoring state.
 * SetUpWebServer maps each virtual file name to a callback. For each request the server passes a
 * StringBuilder by reference plus request info (query hash, user id, language), and the small
 * private adapters unpack that info and forward it to the public Append methods. Most page bodies
 * come from the Site object in the shared globals, which this class wraps in headers, tabs, menus
 * and footers. index.html emits only placeholder divs and script-driven header links, whereas
 * index2.html renders menu and content in one server-side pass using plain links and forms.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Helpers;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.OperatingSystem;
using ZalmeMex.Strings;
using ZalmeMex.WebSrv.Content;
using ZalmeMex.Authentication;
using ZalmeMex.Features.Files;


namespace ZalmeMex.WebSrv.Content {
		using CStr = ZalmeMex.Strings.CStr;

		//a helperclass which is used to generate all the HTML for displaying and managing the monitoring state
		public partial class HtmlGenerator {
			/// <summary>
			/// Shared application state read by every generator: site model, web server, clock, CAN
			/// channels, license and debug log. It is assigned once in the constructor and never
			/// replaced.
			/// </summary>
			readonly CompasGlobals _compasMonitoringGlobals;
			
			/// <summary>
			/// The constructor only stores the globals. The virtual files exist only after
			/// SetUpWebServer has been called on this instance.
			/// </summary>
			public HtmlGenerator(CompasGlobals compasMonitoringGlobals) {
				_compasMonitoringGlobals = compasMonitoringGlobals;
			}
			#region for webserver
			
			/// <summary>
			/// The title starts as the translated product title. It gets the site's user-given name
			/// as a prefix only when a site and its proxy exist and the name differs from the
			/// literal "Compas Site". For example, a site named "North Hub" yields "North Hub - "
			/// followed by the translated title.
			/// </summary>
			public string WebPageTitle(string lang) {
				string pageTitle = CStr.Translate("Comp@s : the FendaZo Monitoring System", lang);
				if (_compasMonitoringGlobals.Site != null
				    && _compasMonitoringGlobals.Site.ProxyS != null
				    && _compasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.Name.Value !="Compas Site"
				   ) {
					pageTitle = _compasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.Name.Value +" - " + pageTitle;
				}
				return pageTitle;
			}

			/// <summary>
			/// Registers every page this class serves, keyed by virtual file name. The callbacks
			/// run on each request, so the output reflects live state at request time rather than
			/// state at registration.
			/// </summary>
			public void SetUpWebServer() {
				WebServer oWebserver = _compasMonitoringGlobals.Webserver;
				oWebserver.AddVirtualFileStringBuilder("content.html", AppendHtmlContent);
				oWebserver.AddVirtualFileStringBuilder("config.html", AppendHtmlConfig);
				oWebserver.AddVirtualFileStringBuilder("index.html", AppendHtmlIndexSB);
				oWebserver.AddVirtualFileStringBuilder("redirect.html", AppendRedirectSB);
				oWebserver.AddVirtualFileStringBuilder("index2.html", AppendHtmlIndex2SB);
				oWebserver.AddVirtualFileStringBuilder("head.html", AppendHtmlIndexHeadSB);
				oWebserver.AddVirtualFileStringBuilder("treeview.html", AppendTreeViewHtmlSB);
				oWebserver.AddVirtualFileStringBuilder("leftmenu.html", AppendHtmlLeftMenu);
				oWebserver.AddVirtualFileStringBuilder("summary.html", AppendHtmlSummary);
				oWebserver.AddVirtualFileStringBuilder("advanced.html", AppendHtmlAdvanced);
				oWebserver.AddVirtualFileStringBuilder("rename.html", AppendHtmlRename);
				oWebserver.AddVirtualFileStringBuilder("manual.html", AppendManualSB);
				// The inline delegates forward to other generators. Among these six delegates,
				// only efficiency_analysis.html reads the request info, passing on the query hash.
				oWebserver.AddVirtualFileStringBuilder("manuals.html", delegate(ref StringBuilder html, InfoForResponseGeneration info) { html.Append(PellaNors.HmtlListOfTableEntries()); });
				oWebserver.AddVirtualFileStringBuilder("rectifier_efficiency.html", delegate(ref StringBuilder html, InfoForResponseGeneration info) { html.Append(PellaNors.HmtlRectifierEfficiencies()); });
				oWebserver.AddVirtualFileStringBuilder("manage_files.html", delegate(ref StringBuilder html, InfoForResponseGeneration info) { html.Append(RemoteFileManager.GetHtml(_compasMonitoringGlobals)); });
				oWebserver.AddVirtualFileStringBuilder("efficiency_analysis.html", delegate(ref StringBuilder html, InfoForResponseGeneration info) { RectifierModel.AppendAdvancedHtml(ref html, true, info.Hash); });
				oWebserver.AddVirtualFileStringBuilder("logout.html", delegate(ref StringBuilder html, InfoForResponseGeneration info) { GetLogout(ref html); });
				// The .csv name shows that the builder mechanism is not limited to HTML. The
				// response body is whatever text GetAllProductInfoCSV returns.
				oWebserver.AddVirtualFileStringBuilder("alpha_products.csv", delegate(ref StringBuilder html, InfoForResponseGeneration info) { html.Append(PellaNors.GetAllProductInfoCSV()); });
			}

			/// <summary>
			/// content.html and config.html differ only in the configMode argument, which turns the
			/// element tables from read-only values into editable controls. Both request scripted
			/// controls.
			/// </summary>
			private void AppendHtmlContent(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendHTML(ref html, false, info.Hash, true, info.AuthID, info.Lang);
			}

			private void AppendHtmlConfig(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendHTML(ref html, true, info.Hash, true, info.AuthID, info.Lang);
			}

			/// <summary>
			/// The head.html adapter below uses the same WebPageTitle call, so the standalone
			/// header and the full index page always show the same title.
			/// </summary>
			private void AppendHtmlIndexSB(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendHtmlIndex(ref html, info.Lang, WebPageTitle(info.Lang));
			}

			private void AppendRedirectSB(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendRedirect(ref html, info.Lang);
			}

			private void AppendHtmlIndex2SB(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendHtmlIndex2(ref html, info.Hash, info.AuthID, info.Lang);
			}

			private void AppendHtmlIndexHeadSB(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendHtmlIndexHead(ref html, info.Lang, WebPageTitle(info.Lang));
			}

			/// <summary>
			/// The tree is rendered in scripted form, so its links rely on page script rather than
			/// full reloads.
			/// </summary>
			private void AppendTreeViewHtmlSB(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendTreeViewHtml(ref html, true, info.Lang);
			}

			private void AppendHtmlLeftMenu(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendLeftMenu(ref html, info.AuthID, true, info.Lang);
			}

			private void AppendHtmlSummary(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendSummary(ref html, info.Lang);
			}

			/// <summary>
			/// true requests the scripted variant of the bootloader section, which is the only part
			/// of the advanced page that takes the flag.
			/// </summary>
			private void AppendHtmlAdvanced(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendAdvancedHtml(ref html, true);
			}

			private void AppendHtmlRename(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendRename(ref html, true, info.Hash, info.AuthID, info.Lang);
			}

			private void AppendManualSB(ref StringBuilder html, InfoForResponseGeneration info) {
				AppendManual(ref html, true, info.Hash, info.AuthID, info.Lang);
			}
			
	/// <summary>
	/// Emits a complete standalone document whose zero-second meta refresh immediately sends the
	/// browser to ./index.html.
	/// </summary>
	public void AppendRedirect(ref StringBuilder html, string lang) {
		html.Append(@"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01//EN"" ""http://www.w3.org/TR/html4/strict.dtd"" >");
		html.Append(@"<html xmlns = ""http://www.w3.org/1999/xhtml"" >");
		html.Append(@"<head><meta HTTP-EQUIV = ""REFRESH"" content = ""0; url=./index.html"" ></head><body></body></html>");
	}

	/// <summary>
	/// Builds two tabbed tables: active alarms and recent events. The fragments returned by the
	/// site go between a header row written here and the closing table tag, so their cells must
	/// follow the From, Name, time and Severity column order.
	/// </summary>
	public void AppendSummary(ref StringBuilder html, string lang) {
		#region table active alarms
		html.Append(@"<div class = ""title0"">Site Summary</div>");
		html.Append(@"<div id=""tabs""><ul><li><a href="""">Active Alarms</a></li></ul></div>");
		html.Append(@"<div id=""innercontent"">");
		html.Append(@"<table class=""centered-table"">");
		html.Append(@"<tr>");
		html.Append(@"<th class=""line_title"">From</th>");
		html.Append(@"<th class=""line_title"">Name</th>");
		html.Append(@"<th class=""line_title"">Start Date-Time</th>");
		html.Append(@"<th class=""line_title"">Severity</th>");
		html.Append(@"</tr>");

		html.Append(_compasMonitoringGlobals.Site.GetHtmlTableActiveAlarms());
		html.Append(@"</table>");
		html.Append(@"</div>");
		#endregion
		#region table last events
		html.Append(@"<div id=""tabs""><ul><li><a href="""">Last Events</a></li></ul></div>");
		html.Append(@"<div id=""innercontent"">");
		html.Append(@"<table class=""centered-table"">");
		html.Append(@"<tr>");
		html.Append(@"<th class=""line_title"">From</th>");
		html.Append(@"<th class=""line_title"">Name</th>");
		html.Append(@"<th class=""line_title"">Date-Time</th>");
		html.Append(@"<th class=""line_title"">Severity</th>");
		html.Append(@"</tr>");

		// 10 is the number of last events requested from the site, rendered in the caller's
		// language.
		html.Append(_compasMonitoringGlobals.Site.GetHtmlTableLastEvents(10, lang));
		html.Append(@"</table>");
		html.Append(@"</div>");
		#endregion
		html.Append("<br/><br/><br/>");
	}

	/// <summary>
	/// Concatenates the diagnostic sections in a fixed order: CANopen info, bootloader info,
	/// physical CAN info, probe table entries, then the links block, followed by spacing.
	/// </summary>
	public void AppendAdvancedHtml(ref StringBuilder html, bool javascript) {
		#region canopen
		html.Append(HtmlForCANOpenGenerator.GetHtmlCANOpenInfo(_compasMonitoringGlobals));
		#endregion
		#region table of CAN bootloader infos
		// Indexing element 0 requires CANChannels to hold at least one channel; otherwise the
		// indexer fails before any later section is appended.
		html.Append(_compasMonitoringGlobals.CANChannels[0].GetHTMLBootloaderInfo(javascript));
		#endregion
		#region CAN info
		html.Append(HtmlForCANGenerator.GetHtmlCANInfo(_compasMonitoringGlobals.PhysicalCANChannels));
		#endregion
		#region probe infos
		html.Append(PellaNors.HmtlListOfTableEntries());
		#endregion
		#region advanced functions
		html.Append(HmtlAdvancedLinks());
		html.Append("<br/><br/><br/>");
		#endregion

	}
	
    /// <summary>
    /// Builds a one-row table linking to the file manager in a new window. It then wraps the table
    /// as a foldable level-1 block with div id adv_functions and returns the wrapped builder.
    /// </summary>
    public StringBuilder HmtlAdvancedLinks() {
		var html = new StringBuilder(@"<br/><table class=""centered-table"">");

		#region files
		html.Append(@"<tr>");
		html.Append(@"<td class=""line_name"">Comp@s File Manager</td>");
		html.Append(@"<td class=""cell_left""><a href=""manage_files.html"" TARGET=""_blank"">manage_files.html</a></td>");
		html.Append(@"<td class=""cell_left""> </td>");
		html.Append(@"</tr>");
		#endregion

		html.Append(@"</table>");

		IncludeInHtmlBlock(ref html, "Advanced Functions Links", 1, "adv_functions");
		return html;
	}

	//wraps the given html into a block with a title; with a div id the block can be folded by clicking the title
	public static void IncludeInHtmlBlock(ref StringBuilder html, string title, int level, string divID) {
		// The wrap builds a fresh builder around the old content and then reassigns the ref
		// parameter, so the caller's variable ends up on the new builder. Any other reference to
		// the original builder still sees the unwrapped content.
		var block = new StringBuilder("");
		string levelStr = level.ToString(CompasStaticVars.TheCultureInfo);
		block.Append(@"<div class = ""block" + levelStr + @""">");
		// With a div id, the title becomes a ReverseDisplay link and the content gets its own div,
		// which needs the extra closing tag appended after the content. For example, level 1 and
		// id x give block1, a title1 link calling ReverseDisplay('x'), then div id x around the
		// content.
		if (divID != "") {
			block.Append(@"<div class = ""title" + levelStr + @"""><a href=""javascript:ReverseDisplay('" + divID + @"')"">" + title + @"</a></div>");
			block.Append(@"<div id=""" + divID + @""" style=""display:block;"">");
		}
		else {
			block.Append(@"<div class = ""title" + levelStr + @""">" + title + @"</div>");
		}
		block.Append(html);
		if (divID != "") { block.Append(@"</div>"); }
		block.Append(@"</div>");
		html = block;
	}

	/// <summary>
	/// The list-menu wrapper matches the one AppendLeftMenu puts around the same tree, so both
	/// renderings share styling.
	/// </summary>
	public void AppendTreeViewHtml(ref StringBuilder html, bool javascript, string lang) {
		html.Append( @"<div id=""list-menu"">");
		_compasMonitoringGlobals.Site.AppendHtmlMyTreeView(ref html, javascript, lang);
		html.Append(@"</div>");
	}

	/// <summary>
	/// Writes a JSON object with identifier and label keys naming the item fields. The site fills
	/// the items array between the opening bracket and the closing text.
	/// </summary>
	public void AppendTreeViewJSON(ref StringBuilder json, bool javascript, string lang) {
		json.Append( "{\n\t\"identifier\": \"id\", \n\t\"label\": \"label\", \n\t\"items\": [\n");
		_compasMonitoringGlobals.Site.AppendJSONMyTreeView(ref json, lang);
		json.Append( "\n\t]\n}");
	}

	/// <summary>
	/// Builds the left column in this order: last refresh time and uptime, an optional map link,
	/// the logged-in user, language links, then the site tree. userid is the key into
	/// Authenticator.CompasUsers, and the lookup happens before anything is written.
	/// </summary>
	public void AppendLeftMenu(ref StringBuilder html, int userid, bool javascript, string lang) {
		string user = Authenticator.CompasUsers[userid].Username;
		TimeSpan ts = _compasMonitoringGlobals.Time.GetUptime();

		html.Append(@"<div class=""leftblock"">" + CStr.Translate("Last Refresh", lang) + " : " + DateTime.Now.ToString("s") + @"<br/>");
		// Uptime is printed component by component. For example, 1 day, 2 hours, 3 minutes and 4
		// seconds prints "1d 2h 3m 4s ". Days are not capped, so long uptimes show large day
		// counts.
		html.Append(CStr.Translate("Uptime", lang) + " : " + ts.Days.ToString(CompasStaticVars.TheCultureInfo) + "d "
		            + ts.Hours.ToString(CompasStaticVars.TheCultureInfo) + "h "
		            + ts.Minutes.ToString(CompasStaticVars.TheCultureInfo) + "m "
		            + ts.Seconds.ToString(CompasStaticVars.TheCultureInfo) + "s "
				   + @"</div>");


		NumberFormatInfo nfi;
		// A custom NumberFormatInfo fixes "." as the decimal separator, so the coordinates form a
		// valid query value whatever the culture. For example, 48.85 stays "48.85" rather than
		// "48,85".
		nfi = new NumberFormatInfo();
		nfi.NumberDecimalSeparator = ".";
		string siteLatitude = _compasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheGpsPosition.Latitude.Value.ToString(nfi);
		string siteLongitude = _compasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheGpsPosition.Longitude.Value.ToString(nfi);
		// The map link appears only when neither coordinate formats as "0". A position with either
		// axis left at zero therefore produces no link.
		if ((siteLatitude != "0") && (siteLongitude != "0")) {
			html.Append(@"<div class=""leftblock""><a href=""http://maps.google.com/maps?f=q&amp;hl=fr&amp;q="
			            + siteLatitude + "," + siteLongitude
			            + @"&amp;ie=UTF8&amp;ll="
			            + siteLatitude + "," + siteLongitude
			            + @"+&amp;spn=0.01965,0.057206&amp;z=15&amp;om=1"">" +
			            @" View site on map</a>" +
			            @"</div>");
		}

		if (_compasMonitoringGlobals.WebSecurityEnabled) {
			html.Append(@"<div class=""leftblock"">" + CStr.Translate("Logged as", lang) + " : " + user
			            + @"      <a href=""logout.html"">(" + CStr.Translate("Logout", lang) + @")</a></div>");
		}

		#region language
		// The language row is built only if both arrays exist and are non-empty. English with code
		// EN is always listed first. The loop stops at the shorter array so that codes and display
		// names stay paired by index.
		if (Dicoline.LangArray != null && Dicoline.LanguageArray != null
		    && Dicoline.LangArray.Length > 0 && Dicoline.LanguageArray.Length > 0
		   ) {
			string stringLangs = "";
			// Scripted pages switch language through a SetLang call. The plain variant reloads
			// index2.html with a lang query parameter, which keeps the user in the non-script page
			// family.
			if (javascript) {
				stringLangs = @"<a href=""Javascript:SetLang('EN')"">English</a>";
				for (int i = 0; i < Dicoline.LangArray.Length && i < Dicoline.LanguageArray.Length; i++) {
					stringLangs = stringLangs + @" - <a href=""Javascript:SetLang('"
					              + Dicoline.LangArray[i] + @"')"">" + Dicoline.LanguageArray[i] + @"</a>";
				}
			}
			else {
				stringLangs = @"<a href=""index2.html?lang=EN"">English</a>";
				for (int i = 0; i < Dicoline.LangArray.Length && i < Dicoline.LanguageArray.Length; i++) {
					stringLangs = stringLangs + @" - <a href=""index2.html?lang="
					              + Dicoline.LangArray[i] + @""">" + Dicoline.LanguageArray[i] + @"</a>";
				}
			}
			html.Append(@"<div class=""leftblock"">" + stringLangs + @"</div>");
		}
		#endregion

		// The tree comes last, so the info blocks above always stay visible at the top of the
		// column.
		html.Append(@"<div id=""list-menu"">");
		_compasMonitoringGlobals.Site.AppendHtmlMyTreeView(ref html, javascript, lang);
		html.Append(@"</div>");
		html.Append("<br/><br/><br/>");
	}

	/// <summary>
	/// Reads path from the query hash and falls back to the site's relative root when path is
	/// absent or empty. The manual is rendered only when the path starts with that root; otherwise
	/// the HTML-encoded path is echoed in an error line. The header and footer are written in both
	/// cases.
	/// </summary>
	public void AppendManual(ref StringBuilder html, bool configMode, Hashtable tempHash, int theAuthID, string language) {
		String path = "";
		if (tempHash.Contains("path")) { path = tempHash["path"].ToString(); }
		html.Append(
			@"<div id=""head"">" +
			@"<div id=""header1"">" +
			@"<div id=""header_middle1"">" +
			CStr.Translate("Comp@s Online Help", language) +
			@"</div></div></div>"
			);
		if (path == "") { path = _compasMonitoringGlobals.Site.GetRelPath(); }

		if (!path.StartsWith(_compasMonitoringGlobals.Site.GetRelPath())) {
			html.Append("error, can't find " + System.Net.WebUtility.HtmlEncode(path));
		}
		else {
			html.Append(@"<div id=""manual"">");
			_compasMonitoringGlobals.Site.AppendManualHtml(ref html, path, language);
			html.Append(@"</div>");
		}
		html.Append(
			@"<div id=""foot"">" +
			@"<div id=""footer""><p><a href=""http://www.monitoring-vendor.example/"">FendaZo</a> | Copyright &#169; 2010 FendaZo | Comp@s " +
			AssemblyFunctions.AssemblyVersion + @"</p></div></div>");
	}

	/// <summary>
	/// Uses the same path resolution and root-prefix check as AppendManual. The body here is the
	/// site's rename form, preceded by two line breaks.
	/// </summary>
	public void AppendRename(ref StringBuilder html, bool configMode, Hashtable tempHash, int theAuthID, String language) {
		String path = "";
		if (tempHash.Contains("path")) { path = tempHash["path"].ToString(); }
		html.Append(
			@"<div id=""head"">" +
			@"<div id=""header1"">" +
			@"<div id=""header_middle1"">" +
			CStr.Translate("Comp@s Element Rename Tool", language) +
			@"</div></div></div>"
			);
		if (path == "") { path = _compasMonitoringGlobals.Site.GetRelPath(); }

		if (!path.StartsWith(_compasMonitoringGlobals.Site.GetRelPath())) {
			html.Append("error, can't find " + System.Net.WebUtility.HtmlEncode(path));
		}
		else {
			html.Append(@"<div id=""manual"">");
			html.Append(@"<br><br>");
			_compasMonitoringGlobals.Site.AppendRenameHtml(ref html, path, language);
			html.Append(@"</div>");
		}
		html.Append(
			@"<div id=""foot"">" + @"<div id=""footer""><p><a href=""http://www.monitoring-vendor.example/"">FendaZo</a> | Copyright &#169; 2010 FendaZo | Comp@s " +
			AssemblyFunctions.AssemblyVersion + @"</p></div></div>");
	}

	//append html to a string builder
	public void AppendHTML(ref StringBuilder html, bool configMode, Hashtable tempHash, bool javascriptMode, int theAuthID, string language) {
		// Shared renderer for the element pages. It resolves path exactly as AppendManual does,
		// then hands everything else to Site.AppendHtml, including read versus edit mode, scripted
		// versus form controls and the full query hash. Trailing breaks are appended on both the
		// error and normal paths.
		String path = "";
		if (tempHash.Contains("path")) { path = tempHash["path"].ToString(); }
		if (path == "") { path = _compasMonitoringGlobals.Site.GetRelPath(); }

		if (!path.StartsWith(_compasMonitoringGlobals.Site.GetRelPath())) {
			html.Append("error, can't find " + System.Net.WebUtility.HtmlEncode(path));
			html.Append("<br/><br/><br/>");
			return;
		}
		_compasMonitoringGlobals.Site.AppendHtml(ref html, path, configMode, tempHash, javascriptMode, theAuthID, language);
		html.Append("<br/><br/><br/>");
	}
	
	/// <summary>
	/// Static skeleton of the scripted main page: the header from AppendHtmlIndexHead, two divs
	/// holding only loading text for the tree and content, and a footer carrying the assembly
	/// version. Being static, it reads no site state.
	/// </summary>
	public static void AppendHtmlIndex(ref StringBuilder html, string lang, string pageTitle) {
		#region header
		html.Append("<div id=\"head\">");
		AppendHtmlIndexHead(ref html, lang, pageTitle);
		html.Append("</div>");
		#endregion

		#region left_menu& right_page
		html.Append(@"<div id=""lefttree"">Loading Tree ...</div>");

		html.Append(@"<div id=""content"">Loading Content ...</div>");
		#endregion

		#region foot
		html.Append(@"<div id=""foot""><div id=""footer""><p><a href=""http://www.monitoring-vendor.example/"">FendaZo</a> | Copyright &#169; 2010 FendaZo | Comp@s "
		            + AssemblyFunctions.AssemblyVersion + "</p></div></div>");
		#endregion
	}
	
		/// <summary>
		/// Writes two header bars: the page title, and a link row. In that row, Summary, Normal
		/// Mode, Edit Mode and Advanced call page script functions, while the XML and MIB entries
		/// are plain file links. The same fragment is served alone as head.html.
		/// </summary>
		public static void AppendHtmlIndexHead(ref StringBuilder html, string lang, string pageTitle) {
		#region header1
		html.Append("<div id=\"header1\">");
		html.Append("<div id=\"header_middle1\">");
		html.Append(pageTitle);
		html.Append("</div>");
		html.Append("</div>");
		#endregion

		#region header2
		html.Append("<div id=\"header2\">");
		html.Append("<div id=\"header_middle2\">");
		html.Append("<a href=\"index.html\">" + CStr.Translate("Main Page", lang) + "</a>"
		+ " | <a href=\"index2.html\">" + CStr.Translate("Main Page Without JavaScript" , lang) + "</a>"
		+ " | <a href=\"Javascript:ChangeContent('summary.html',5)\">" + CStr.Translate("Summary", lang) + "</a>"
		+ "| <a href=\"Javascript:ModeMonitoring()\">" + CStr.Translate("Normal Mode", lang) + "</a>"
		+ " | <a href=\"Javascript:ModeConfig()\">" + CStr.Translate("Edit Mode", lang) + "</a>"
		+ " | <a href=\"site.xml\">site.xml</a>"
		+ " | <a href=\"configuration.xml\">configuration.xml</a>"
		+ " | <a href=\"Compas.mib\">SNMP MIB</a>"
		+ " | <a href=\"Javascript:ChangeContent('advanced.html',0)\">" + CStr.Translate("Advanced", lang) + "</a>");
		html.Append("</div>");
		html.Append("</div>");
		#endregion
	}
	
	/// <summary>
	/// Server-side page for browsers without scripting, driven by three query parameters. path
	/// defaults to the site's absolute path plus /description_table. config turns edit mode on.
	/// file picks advanced.html or summary.html, and any other value renders the element page.
	/// </summary>
	public void AppendHtmlIndex2(ref StringBuilder html, Hashtable tempHash, int theAuthID, string lang) {
		string path = "";
		string file = "";
		bool configmode = false;

		if (tempHash.Contains("path")) { path = tempHash["path"].ToString(); }
		else { path = _compasMonitoringGlobals.Site.GetAbolutePath() + "/description_table"; }
		// Only the exact string "true" enables edit mode; for example, config=True or config=1
		// leave it off.
		if (tempHash.Contains("config") && tempHash["config"].ToString() == "true") { configmode = true; }
		
		if (tempHash.Contains("file")) { file = tempHash["file"].ToString(); }
		
		#region header1
		html.Append(@"<div id=""header1"">");
		html.Append(@"<div id=""header_middle1"">" + CStr.Translate("Comp@s : the FendaZo Monitoring System", lang) + @"</div>");
		html.Append(@"</div>");
		#endregion

		#region header2
		html.Append(@"<div id=""header2"">");
		html.Append(@"<div id=""header_middle2"">");
		// The mode links carry the current path, so switching between normal and edit mode keeps
		// the same element. The path is HTML-encoded for the attribute.
		html.Append(@"<a href=""index.html"">" + CStr.Translate("Main Page", lang) + @"</a>"
		            + @" | <a href=""index2.html"">" + CStr.Translate("Main Page Without JavaScript", lang) + @"</a>"
		            + @" | <a href=""index2.html?file=summary.html"">" + CStr.Translate("Summary", lang) + @"</a>"
		            + @"| <a href=""index2.html?path=" + System.Net.WebUtility.HtmlEncode(path) + @""">" + CStr.Translate("Normal Mode", lang) + @"</a>"
		            + @" | <a href=""index2.html?path=" + System.Net.WebUtility.HtmlEncode(path) + @"&amp;config=true"">Edit Mode</a>"
		            + @" | <a href=""site.xml"">site.xml</a>"
		            + @" | <a href=""configuration.xml"">configuration.xml</a>"
		            + @" | <a href=""Compas.mib"">SNMP MIB</a>"
		            + @" | <a href=""index2.html?file=advanced.html"">" + CStr.Translate("Advanced", lang) + @"</a>");
		html.Append(@"</div>");
		html.Append(@"</div>");
		#endregion
 
		#region left_menu
		html.Append(@"<div id=""lefttree"">");
		// false makes the left menu emit index2.html language links instead of script calls, which
		// keeps navigation on this page family.
		AppendLeftMenu(ref html, theAuthID, false, lang);
		html.Append(@"</div>");
		#endregion

		#region right_page
		html.Append(@"<div id=""content"">");
		// AppendHTML receives the whole hash and reads path itself. When path was absent, it falls
		// back to the relative root, not to the description_table default computed above, which is
		// used only in the header links.
		if (file == "advanced.html") { AppendAdvancedHtml(ref html, false); }
		else if (file == "summary.html") { AppendSummary(ref html, lang); }
		else {AppendHTML(ref html, configmode, tempHash, false, theAuthID, lang);}
		html.Append(@"</div>");
		#endregion

		#region foot
		html.Append(@"<div id=""foot"">");
		html.Append(@"<div id=""footer"">");
		html.Append(@"<div id=""labfooter"">");
		html.Append(@"<p><a href=""http://www.monitoring-vendor.example/"">FendaZo</a> | Copyright &#169; 2010 FendaZo | Comp@s "
		            + AssemblyFunctions.AssemblyVersion + "</p>");
		html.Append(@"</div>");
		html.Append(@"</div>");
		html.Append(@"</div>");
		#endregion
	}
	
	//used to append the logout page. called if the user chooses to log out of the site
	//also this little javascript will try to interact with IEs and other browsers' built in authcaches which if successfull
	//will log out the user. otherwise login and logout isnt going to work.
	public static void GetLogout(ref StringBuilder html) {
		// Writes a complete standalone document rather than a fragment. The script picks the
		// cache-clearing route by inspecting the user agent. Otherwise it opens a request with a
		// dummy logout user and immediately aborts it; any thrown error raises an alert.
		html.Append(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd""><html xmlns=""http://www.w3.org/1999/xhtml""><head><title>logged_out.html</title>"+
			@"<link rel=""stylesheet"" href=""style.css"" /></head>" +
			@"<script language=""javascript"" type=""text/javascript"">try{var agt=navigator.userAgent.toLowerCase();"+
			@"if (agt.indexOf(""msie"") != -1) {document.execCommand(""ClearAuthenticationCache"");}else {var xmlhttp = createXMLObject();"+
			@"xmlhttp.open(""GET"","".force_logout_offer_login_mozilla"",true,""logout"","""");xmlhttp.send("""");xmlhttp.abort();}} catch(e) {alert(""there was an error"");}"+
			@"function createXMLObject() {"+
			@"try {if (window.XMLHttpRequest) {xmlhttp = new XMLHttpRequest();}"+
			@"else if (window.ActiveXObject) {"+
			@"xmlhttp=new ActiveXObject(""Microsoft.XMLHTTP"");}} catch (e) {xmlhttp=false}return xmlhttp;}</script>"+
			@"<br/><br/><br/><br/>To go back to the main page click here <a href=""index.html"">Back to main page</a></body></html>");
	}
	#endregion
}
}
