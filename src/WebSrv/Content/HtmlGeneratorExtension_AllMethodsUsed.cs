/*
 * Produces the HTML tables for each kind of site element: descriptions, alarms, data,
 * configurations, controls, and names with groups. Each builder walks its collection and skips
 * disabled elements and those whose Group differs from the requested group, unless the group is
 * "*". It then emits one row per remaining element. Editable variants choose per element between
 * plain text, scripted inputs with ModifyValue buttons, and a non-script form that posts path and
 * value to SetValueAndRefresh.cgi, addressing the element as pathToAdd plus a table, kind and id
 * suffix. The Manual variants show help text in place of values, and the static helpers at the end
 * build selects, inputs, buttons and a chart object.
 */
using System;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;

namespace ZalmeMex.WebSrv.Content
{
	using CStr = ZalmeMex.Strings.CStr;

	public partial class HtmlGenerator
	{
		
		/// <summary>
		/// An empty collection yields only the translated notice with no table, while a collection
		/// whose elements are all filtered out still yields an empty table element. Each row shows
		/// the id, the translated name and the raw Help text.
		/// </summary>
		public System.Text.StringBuilder GetTableDescriptionManual(
			CollectionOfElements<ElementDescription> tableDescription,
			string group,
			string language)
		{
			System.Text.StringBuilder html = new System.Text.StringBuilder("");
			if(tableDescription.Count == 0)
			{
				html.Append(CStr.Translate("No description to display", language)); return html;
			}
			html.Append(@"<table class=""centered-table"" summary=""description table"">");
		    foreach(ElementDescription eD in tableDescription) {
    	        if(! eD.Disabled) {
                    if((eD.Group == group) || (group == "*")) {
			            html.Append(@"<tr>");
					    {
						    html.Append(@"<th class=""line_name"">" + eD.Id.ToString(CompasStaticVars.TheCultureInfo) + @"</th>");
						    html.Append(@"<th class=""line_name"">" + CStr.Translate(eD.Name, language) + @"</th>");
						    html.Append(@"<th class=""cell_left"">");
						    html.Append(eD.Help);
						    html.Append(@"</th>");
					    }
					    html.Append(@"</tr>");
			        }
			    }
			 }
		    html.Append(@"</table>");
		    return html;
		}

		
		
		/// <summary>
		/// Columns depend on the flags. Read mode shows start, stop, severity and Is Set. Config
		/// mode shows severity type and level plus set and clear delays. The relay column appears
		/// in either mode when DisplayRelayColumn is true. The header row is written even when no
		/// alarm passes the filters, so the result is then a table holding only headers.
		/// </summary>
		public StringBuilder GetTableAlarm(
			CollectionOfElements<ElementAlarm> TableAlarm, 
			string group, 
			string pathToAdd, 
			bool configMode,
			bool javascript,
			string lang,
            bool onlyActive,
		    bool DisplayRelayColumn)
		{
			System.Text.StringBuilder html = new System.Text.StringBuilder("");
			html.Append(@"<table class=""aligned-left-table"" summary=""alarm table"">");
			{
				html.Append(@"<tr>");
				{
					html.Append(@"<th class=""line_title"">" + CStr.Translate("ID", lang) + @"</th>");
					html.Append(@"<th class=""line_title"">" + CStr.Translate("Name", lang) + @"</th>");

					// Header cells are appended in the same conditional order as the row cells
					// further down; changing one side without the other shifts every column.
					if (!configMode) { html.Append(@"<th class=""line_title"">" + CStr.Translate("Start Time", lang) + @"</th>"); }
					if (!configMode) { html.Append(@"<th class=""line_title"">" + CStr.Translate("Stop Time", lang) + @"</th>"); }
					if (configMode) {
						html.Append(@"<th class=""line_title"">" + CStr.Translate("Severity Type", lang) + @"</th>");
						html.Append(@"<th class=""line_title"">" + CStr.Translate("Severity Level", lang) + @"</th>");
					}
					else { html.Append(@"<th class=""line_title"">" + CStr.Translate("Severity", lang) + @"</th>"); }

					if (DisplayRelayColumn) { html.Append(@"<th class=""line_title"">" + CStr.Translate("Relay", lang) + @"</th>"); }
					if (!configMode) { html.Append(@"<th class=""line_title"">" + CStr.Translate("Is Set", lang) + @"</th>"); }

					if (configMode) { html.Append(@"<th class=""line_title"">" + CStr.Translate("Set Delay", lang) + @"</th>"); }
					if (configMode) { html.Append(@"<th class=""line_title"">" + CStr.Translate("Clear Delay", lang) + @"</th>"); }
				}
				html.Append(@"</tr>");
				
				// Translated once before the loop and reused for every Modify button and submit
				// label in the table.
				string lastModifystr = CStr.Translate("Modify", lang);
				for (int i = 0; i < TableAlarm.Count; i++) {
					if (!TableAlarm[i].Disabled) {
						if ((TableAlarm[i].Group == @group) || (group == "*")) {
							// With onlyActive set, only alarms whose IsOn is true are listed;
							// otherwise every enabled alarm in the group gets a row.
							if (!onlyActive || TableAlarm[i].IsOn) {
								String cellClass = @"class=""cell_center""";
								// Only active alarms in read mode are colored: Major and Critical
								// red, Minor orange, Warning yellow. Any other severity type,
								// inactive alarms and all config rows keep the plain centered
								// class. For example, an active Minor alarm in read mode gets
								// cell_center_orange on every cell of its row.
								if (TableAlarm[i].IsOn && !configMode) 
								{
				                    if(TableAlarm[i].SeverityType == SomeEnum.SeverityType.Major ||
					                   TableAlarm[i].SeverityType == SomeEnum.SeverityType.Critical) 
				                    {
										cellClass = @"class=""cell_center_red""";
									}
					                if(TableAlarm[i].SeverityType == SomeEnum.SeverityType.Minor ) 
					                {
										cellClass = @"class=""cell_center_orange""";
									}
                                    if(TableAlarm[i].SeverityType == SomeEnum.SeverityType.Warning ) 
                                    {
										cellClass = @"class=""cell_center_yellow""";
									}
								}

								html.Append(@"<tr>");
								html.Append(@"<th " + cellClass + @">" + TableAlarm[i].Id + @"</th>");
								html.Append(@"<th " + cellClass + @">" + CStr.Translate(TableAlarm[i].Name, lang) + @"</th>");

								if (!configMode)
								{
									// A zero-tick DateTime is shown as *** in place of a time. Any
									// other value uses the "u" universal sortable pattern,
									// yyyy-MM-dd HH:mm:ssZ.
									if(TableAlarm[i].StartTime != new DateTime(0))
								        { html.Append(@"<th " + cellClass + @">" + TableAlarm[i].StartTime.ToString("u") + @"</th>"); }
									else
								        { html.Append(@"<th " + cellClass + @"> *** </th>"); }
									if(TableAlarm[i].StopTime != new DateTime(0))
								        { html.Append(@"<th " + cellClass + @">" + TableAlarm[i].StopTime.ToString("u") + @"</th>"); }
									else
								        { html.Append(@"<th " + cellClass + @"> *** </th>"); }
								}
								if (configMode)
								{
									// Option lists for the selects. The current value is compared
									// as a string against these entries: the severity name, the
									// level as 0 to 9, and the relay as 0 to 4. A current value
									// outside a list leaves no option preselected.
									string[] sevtypelist = new string[] {"none", "warning", "minor", "major", "critical", "disabled"};
									string[] sevlevellist = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" }; 
									string[] relaylist = new string[] { "0", "1", "2", "3", "4" };
									if(javascript) 
									{
				                        // The select and input ids embed the loop index i rather
				                        // than the alarm Id, which keeps them unique within this
				                        // table. The ModifyValue target uses the alarm Id, for
				                        // example pathToAdd/alarm_table/alarm/7/severity_type.
				                        string sevTypeSelect = HtmlSelectList("sevtype_" + i.ToString(CompasStaticVars.TheCultureInfo), 
				                                    		sevtypelist, 
				                                    		SomeEnum.SeverityTypeToString(TableAlarm[i].SeverityType), 
				                                    		lang);
				                        string sevLevelSelect = HtmlSelectList("sevlevel_" + i.ToString(CompasStaticVars.TheCultureInfo), 
				                                    		sevlevellist, 
				                                    		TableAlarm[i].SeverityLevel.ToString(CompasStaticVars.TheCultureInfo), 
				                                    		lang);
				                        string relaySelect = HtmlSelectList("relay_" + i.ToString(CompasStaticVars.TheCultureInfo), relaylist, TableAlarm[i].RelayNumber.ToString(CompasStaticVars.TheCultureInfo), lang);
				                        // Each button reads its select's current value through
				                        // getElementById at click time, so the user's choice is
				                        // sent and not the value rendered here.
				                        string sevTypeModify = HtmlButton(lastModifystr, "ModifyValue('" + @pathToAdd + "/alarm_table/alarm/" + TableAlarm[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "/severity_type',document.getElementById('sevtype_" + i.ToString(CompasStaticVars.TheCultureInfo) +"').value)" );
				                        string sevLevelModify = HtmlButton(lastModifystr, "ModifyValue('" + @pathToAdd + "/alarm_table/alarm/" + TableAlarm[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "/severity_level',document.getElementById('sevlevel_" + i.ToString(CompasStaticVars.TheCultureInfo) +"').value)" );
				                        string relayModify = HtmlButton(lastModifystr, "ModifyValue('" + @pathToAdd + "/alarm_table/alarm/" + TableAlarm[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "/relay_number',document.getElementById('relay_" + i.ToString(CompasStaticVars.TheCultureInfo) +"').value)" );
				                        html.Append(@"<th " + cellClass + @">" + sevTypeSelect + sevTypeModify + @"</th>");
				                        html.Append(@"<th " + cellClass + @">" + sevLevelSelect + sevLevelModify + @"</th>");
				                        if(DisplayRelayColumn) { html.Append(@"<th " + cellClass + @">" + relaySelect + relayModify + @"</th>"); }
				                        html.Append(@"<th " + cellClass + @">");
				                        html.Append(HtmlInput("setdelay_" + i.ToString(CompasStaticVars.TheCultureInfo), TableAlarm[i].DelaySet.ToString(CompasStaticVars.TheCultureInfo), 4));
				                        html.Append(HtmlButton(lastModifystr, "ModifyValue('" + @pathToAdd + "/alarm_table/alarm/" + TableAlarm[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "/set_delay',document.getElementById('setdelay_" + i.ToString(CompasStaticVars.TheCultureInfo) + "').value)"));
				                        html.Append(@"</th>");
				                        html.Append(@"<th " + cellClass + @">");
				                        html.Append(HtmlInput("cleardelay_" + i.ToString(CompasStaticVars.TheCultureInfo), TableAlarm[i].DelayClear.ToString(CompasStaticVars.TheCultureInfo), 4));
				                        html.Append(HtmlButton(lastModifystr, "ModifyValue('" + @pathToAdd + "/alarm_table/alarm/" + TableAlarm[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "/clear_delay',document.getElementById('cleardelay_" + i.ToString(CompasStaticVars.TheCultureInfo) + "').value)"));
				                        html.Append(@"</th>");
				                    }
				                    else
				                    {


					                    // Non-script variant: every editable field gets its own
					                    // form holding a hidden path and a control named value, so
					                    // a submit changes exactly one field.
					                    StringBuilder sevTypeSelect = HtmlPostSelectList("value", sevtypelist, TableAlarm[i].SeverityType.ToString());
					                    StringBuilder sevLevelSelect = HtmlPostSelectList("value", sevlevellist, TableAlarm[i].SeverityLevel.ToString(CompasStaticVars.TheCultureInfo));
					                    StringBuilder relaySelect = HtmlPostSelectList("value", relaylist, TableAlarm[i].RelayNumber.ToString(CompasStaticVars.TheCultureInfo));
					
					                    // Common path prefix for this alarm's fields; each form
					                    // appends its field name, for example /severity_level.
					                    var muiPathToAdd = pathToAdd + "/alarm_table/alarm/" + TableAlarm[i].Id.ToString(CompasStaticVars.TheCultureInfo);

					                    html.Append(@"<th " + cellClass + @">");
					                    html.Append(@"<form action=""SetValueAndRefresh.cgi"" method=""post"" enctype=""text/plain""><div>");
					                    html.Append(@"<input type=""hidden"" name=""path"" value=""" + muiPathToAdd + @"/severity_type""/>");
						                html.Append(sevTypeSelect);
						                html.Append(@"<input type=""submit"" value=""Modify""/>");
						                html.Append(@"</div></form>");
					                    html.Append(@"</th>");

					                    html.Append(@"<th " + cellClass + @">");
						                html.Append(@"<form action=""SetValueAndRefresh.cgi"" method=""post"" enctype=""text/plain""><div>");
						                html.Append(@"<input type=""hidden"" name=""path"" value=""" + muiPathToAdd + @"/severity_level""/>");
						                html.Append(sevLevelSelect);
						                html.Append(@"<input type=""submit"" value=""Modify""/>");
						                html.Append(@"</div></form>");
						                html.Append(@"</th>");

					                    if (DisplayRelayColumn) {
					                        html.Append(@"<th " + cellClass + @">");
						                    html.Append(@"<form action=""SetValueAndRefresh.cgi"" method=""post"" enctype=""text/plain""><div>");
						                    html.Append(@"<input type=""hidden"" name=""path"" value=""" + muiPathToAdd + @"/relay_number""/>");
						                    html.Append(relaySelect);
						                    html.Append(@"<input type=""submit"" value=""Modify""/>");
						                    html.Append(@"</div></form>");
						                    html.Append(@"</th>");
					                    }

					                    html.Append(@"<th " + cellClass + @">");
					                    html.Append(@"<form action=""SetValueAndRefresh.cgi"" method=""post"" enctype=""text/plain""><div>");
					                    html.Append(@"<input type=""hidden"" name=""path"" value=""" + muiPathToAdd + @"/set_delay""/>");
					                    html.Append(@"<input type=""text"" name=""value"" size=""3"" value=""" + TableAlarm[i].DelaySet.ToString(CompasStaticVars.TheCultureInfo) + @"""/>");
						                html.Append(@"<input type=""submit"" value=""" + lastModifystr + @"""/>");
						                html.Append(@"</div></form>");
						                html.Append(@"</th>");

						                html.Append(@"<th " + cellClass + @">");
						                html.Append(@"<form action=""SetValueAndRefresh.cgi"" method=""post"" enctype=""text/plain""><div>");
						                html.Append(@"<input type=""hidden"" name=""path"" value=""" + muiPathToAdd + @"/clear_delay""/>");
						                html.Append(@"<input type=""text"" name=""value"" size=""3"" value=""" + TableAlarm[i].DelayClear.ToString(CompasStaticVars.TheCultureInfo) + @"""/>");
						                html.Append(@"<input type=""submit"" value=""" + lastModifystr + @"""/>");
						                html.Append(@"</div></form>");
						                html.Append(@"</th>");
				                    }
								}
								else
								{
									// Read mode shows the severity as its translated type name
									// followed by the level in parentheses, for example "major
									// (3)" when the type string is major.
									html.Append(@"<th " + cellClass + @">" + CStr.Translate( SomeEnum.SeverityTypeToString(TableAlarm[i].SeverityType),lang) + " (" + TableAlarm[i].SeverityLevel.ToString(CompasStaticVars.TheCultureInfo) + ")</th>");
	                                if(DisplayRelayColumn) { html.Append(@"<th " + cellClass + @">" + TableAlarm[i].RelayNumber.ToString(CompasStaticVars.TheCultureInfo) + @"</th>"); }
								}
								// IsOn is printed as its Boolean string and passed through
								// translation, so True and False can be localized.
								if (!configMode) { html.Append(@"<th " + cellClass + @">" + CStr.Translate(TableAlarm[i].IsOn.ToString(CompasStaticVars.TheCultureInfo), lang) + @"</th>"); }
								html.Append(@"</tr>");
							}
						}
					}
				}
			}
			html.Append(@"</table>");
			return html;
		}
		
		/// <summary>
		/// Lists the id, default name, current name, default group and current group, with text
		/// inputs for name and group. ElementName drives both the input ids and the target path.
		/// For example, ElementName "alarm" with Id 2 gives input alarm_name_2 and path
		/// pathToAdd/alarm_table/alarm/2/name. Only scripted buttons are produced here.
		/// </summary>
		public StringBuilder GetTableNameGroupSubgroupRename(CollectionOfElements<IElementNameGroupSubGroupWithDefault> table, string group, string pathToAdd, string language) {
			StringBuilder html = new StringBuilder(@"");
			// An empty collection yields only the translated notice and no table.
			if (table.Count == 0) { html.Append(CStr.Translate("No Elements", language)); return html; }
			html.Append(@"<table class=""centered-table"" summary=""description table"">");
			html.Append(@"<tr><th class=""line_title"">Id</th>");
			html.Append(@"<th class=""line_title"">Name Default</th>");
			html.Append(@"<th class=""line_title"">Name</th>");
			html.Append(@"<th class=""line_title"">Group Default</th>");
			html.Append(@"<th class=""line_title"">Group</th></tr>");
			foreach (IElementNameGroupSubGroupWithDefault iEl in table) {
				if (!iEl.Disabled) {
					if ((iEl.Group == @group) || (group == "*")) {
						html.Append(@"<tr>");
						html.Append(@"<th class=""line_name"">" + iEl.Id.ToString(CompasStaticVars.TheCultureInfo) + @"</th>");
						html.Append(@"<th class=""cell_left"">" + iEl.NameDef + @"</th>");
						html.Append(@"<th class=""cell_left"">");
						html.Append(HtmlInput(iEl.ElementName + "_name_" + iEl.Id.ToString(CompasStaticVars.TheCultureInfo), iEl.Name, 50));
						html.Append(HtmlButton("Modify", "ModifyValue('" + @pathToAdd + @"/" + iEl.ElementName + @"_table/" + iEl.ElementName + @"/" + iEl.Id.ToString(CompasStaticVars.TheCultureInfo) + @"/name',document.getElementById('" + iEl.ElementName + @"_name_" + iEl.Id.ToString(CompasStaticVars.TheCultureInfo) + @"').value)"));
						html.Append(@"</th>");
						html.Append(@"<th class=""cell_left"">" + iEl.GroupDef + @"</th>");
						html.Append(@"<th class=""cell_left"">");
						html.Append(HtmlInput(iEl.ElementName + "_group_" + iEl.Id.ToString(CompasStaticVars.TheCultureInfo), iEl.Group, 30));
						html.Append(HtmlButton("Modify", "ModifyValue('" + @pathToAdd + @"/" + iEl.ElementName + @"_table/" + iEl.ElementName + @"/" + iEl.Id.ToString(CompasStaticVars.TheCultureInfo) + @"/group',document.getElementById('" + iEl.ElementName + @"_group_" + iEl.Id.ToString(CompasStaticVars.TheCultureInfo) + @"').value)"));
						html.Append(@"</th>");
						html.Append(@"</tr>");
					}
				}
			}
			html.Append(@"</table>");
			return html;
		}
				
		//return an html snipper with a table containing description settings
		public System.Text.StringBuilder GetTableDescription(
			CollectionOfElements<ElementDescription> tableDescription,
			string group,
			string pathToAdd,
			bool configMode,
			bool javascript,
			string language)
		{
			// Values come from GetIfLicenceIsOk with the current license. A row is editable only
			// in config mode and when the element's Set is non-null; otherwise the value is plain
			// text even in config mode. An empty collection gives the notice, and a fully filtered
			// one gives an empty table.
			System.Text.StringBuilder html = new System.Text.StringBuilder("");
			if(tableDescription.Count == 0)
			{
				html.Append(CStr.Translate("No description to display", language)); return html;
			}
			html.Append(@"<table class=""centered-table"" summary=""description table"">");
			foreach(ElementDescription eD in tableDescription) {
    	        if(! eD.Disabled) {
                    if((eD.Group == group) || (group == "*")) {
			            html.Append(@"<tr>");
		                    html.Append(@"<th class=""line_name"">" + eD.Id.ToString(CompasStaticVars.TheCultureInfo) + @"</th>");
		                    html.Append(@"<th class=""line_name"">" + CStr.Translate(eD.Name, language) + @"</th>");
		                    html.Append(@"<th class=""cell_left"">");
                            if(!configMode || eD.Set == null) {
                                  		html.Append(eD.GetIfLicenceIsOk(_compasMonitoringGlobals.MyLicense));
		                    }
		                    else if(javascript) {
								// Scripted editing uses input id description_<Id>, and the button
								// sends its value to pathToAdd/description_table/description/<Id>.
								html.Append(HtmlInput("description_" + eD.Id.ToString(CompasStaticVars.TheCultureInfo), eD.GetIfLicenceIsOk(_compasMonitoringGlobals.MyLicense), 30));
						        html.Append(HtmlButton("Modify",
						        "ModifyValue('" + @pathToAdd + @"/description_table/description/" +
						        eD.Id.ToString(CompasStaticVars.TheCultureInfo) + @"',document.getElementById('description_" +
						        eD.Id.ToString(CompasStaticVars.TheCultureInfo) + @"').value)"));
			                }
			                else {
								//Post with no javascript
								html.Append(@"<form action=""SetValueAndRefresh.cgi"" method=""post"" enctype=""text/plain""><div>");
								// The form variant posts the same path used by the scripted
								// button, so both routes update the same element.
								html.Append(@"<input type=""hidden"" name=""path"" value=""" + @pathToAdd + @"/description_table/description/" + eD.Id.ToString(CompasStaticVars.TheCultureInfo) + @"""/>");
						        html.Append(@"<input type=""text"" name=""value"" size=""15"" value=""" + eD.GetIfLicenceIsOk(_compasMonitoringGlobals.MyLicense) + @"""/>");
						        html.Append(@"<input type=""submit"" value=""Modify""/>");
                                html.Append(@"</div></form>");
			                }
						    html.Append(@"</th>");
                        html.Append(@"</tr>");
			        }
			    }
			 }
		    html.Append(@"</table>");
		    return html;
		}
		
		//return an html snipper with a table containing data
		public System.Text.StringBuilder GetTableDataManual(
			CollectionOfElements<ElementData> tableData,
			string group,
			string lang)
		{
			// This builder has no empty-collection check, so it always returns a table with at
			// least the header row. Rows show the id, the translated name and the raw Help text.
			System.Text.StringBuilder html = new System.Text.StringBuilder(@"<table class=""centered-table"" summary=""data table"">");
			{
				html.Append(@"<tr>");
				{
					html.Append(@"<th class=""line_name"">" + CStr.Translate("ID", lang) + @"</th>");
					html.Append(@"<th class=""line_name"">" + CStr.Translate("Data Name", lang) + @"</th>");
					html.Append(@"<th class=""line_name"">" + CStr.Translate("Value", lang) + @"</th>");
				}
				html.Append(@"</tr>");

				for (int i = 0; i < tableData.Count; i++) {
					if (!tableData[i].Disabled) {
						if ((tableData[i].Group == group) || (group == "*")) {
							html.Append(@"<tr>");
							html.Append(@"<th class=""cell_left"">" + tableData[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"</th>");
							// A unit whose numeric value is 0 gets no suffix. Otherwise the
							// translated unit name from UnitToString follows the name in
							// parentheses, giving "Name (unit)".
							if ((int) tableData[i].Unit == 0) { html.Append(@"<th class=""cell_left"">" + CStr.Translate(tableData[i].Name, lang) + @"</th>"); }
							else { html.Append(@"<th class=""cell_left"">" + CStr.Translate(tableData[i].Name, lang) + @" (" + CStr.Translate(SomeEnum.UnitToString(tableData[i].Unit), lang) + ")</th>"); }
							html.Append(@"<th class=""cell_left"">");
							html.Append(tableData[i].Help);
							html.Append(@"</th>");
							html.Append(@"</tr>");
						}
					}
				}
			}
			html.Append(@"</table>");
			return html;
		}
		
		//return an html snipper with a table containing data
		public System.Text.StringBuilder GetTableData(
			CollectionOfElements<ElementData> tableData,
			string group,
			string lang)
		{
			// Same layout as GetTableDataManual, except the third column shows the licensed value,
			// translated.
			System.Text.StringBuilder html = new System.Text.StringBuilder(@"<table class=""centered-table"" summary=""data table"">");
			bool nothinggettodisplay = true;
			{
				html.Append(@"<tr>");
				{
					html.Append(@"<th class=""line_name"">" + CStr.Translate("ID", lang) + @"</th>");
					html.Append(@"<th class=""line_name"">" + CStr.Translate("Data Name", lang) + @"</th>");
					html.Append(@"<th class=""line_name"">" + CStr.Translate("Value", lang) + @"</th>");
				}
				html.Append(@"</tr>");

				for (int i = 0; i < tableData.Count; i++) {
					if (!tableData[i].Disabled) {
						if ((tableData[i].Group == group) || (group == "*")) {
							// The flag is cleared on the first row that passes both filters, so it
							// is still set at the end only when no row was written.
							nothinggettodisplay = false;
							html.Append(@"<tr>");
							html.Append(@"<th class=""cell_left"">" + tableData[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"</th>");

							if ((int) tableData[i].Unit == 0) { html.Append(@"<th class=""cell_left"">" + CStr.Translate(tableData[i].Name, lang) + @"</th>"); }
							else { html.Append(@"<th class=""cell_left"">" + CStr.Translate(tableData[i].Name, lang) + @" (" + CStr.Translate(SomeEnum.UnitToString(tableData[i].Unit), lang) + ")</th>"); }

							html.Append(@"<th class=""cell_left"">");
							html.Append(CStr.Translate(tableData[i].GetIfLicenceIsOk(_compasMonitoringGlobals.MyLicense),lang));
							html.Append(@"</th>");
							html.Append(@"</tr>");
						}
					}
				}
			}
			html.Append(@"</table>");

			// When nothing matched, including an empty collection, an empty builder replaces the
			// table, so the caller receives no markup at all.
			if (nothinggettodisplay) { return new System.Text.StringBuilder(""); }
			return html;
		}

		//return an html snipper with a table containing configurations
		public System.Text.StringBuilder GetTableConfigurationManual(
			CollectionOfElements<ElementConfig> tableConfiguration,
			string group,
			string lang)
		{
			// Four columns: id, name with unit suffix, Help and HelpRange. An empty collection
			// yields the translated notice, while a fully filtered collection yields an empty
			// table element.
			System.Text.StringBuilder html = new System.Text.StringBuilder("");
			if(tableConfiguration.Count == 0)
			{
				html.Append(CStr.Translate("No configuration to display", lang)); return html;
			}

			html.Append(@"<table class=""centered-table"" summary=""configuration table"">");
			for (int i = 0; i < tableConfiguration.Count; ++i)
			{
				if(! tableConfiguration[i].Disabled) {
					if((tableConfiguration[i].Group == group) || (group == "*")) {
						html.Append(@"<tr>");
						string unitString = "";
						html.Append(@"<th class=""line_name"">" + tableConfiguration[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"</th>");
						if((int)tableConfiguration[i].Unit != 0) {
						unitString = " (" + CStr.Translate(SomeEnum.UnitToString(tableConfiguration[i].Unit), lang) + ")";
						}
						html.Append(@"<th class=""line_name"">" + CStr.Translate(tableConfiguration[i].Name, lang) + unitString + @"</th>");
						html.Append(@"<th class=""cell_left"">"); html.Append(tableConfiguration[i].Help);
						html.Append(@"</th>");
						html.Append(@"<th class=""cell_left"">"); html.Append(tableConfiguration[i].HelpRange);
						html.Append(@"</th>");
						html.Append(@"</tr>");
					}
				}
			}
			html.Append( @"</table>");
			return html;
		}

		//return an html snipper with a table containing configurations
		public System.Text.StringBuilder GetTableConfiguration(
			CollectionOfElements<ElementConfig> tableConfiguration,
			string group,
			string pathToAdd,
			bool configMode,
			bool javascript,
			string lang )
		{
			// An empty collection returns the translated notice, but a collection filtered down to
			// nothing returns an empty builder, so these two cases render differently.
			System.Text.StringBuilder html = new System.Text.StringBuilder("");
			if(tableConfiguration.Count == 0)
			{
				html.Append(CStr.Translate("No configuration to display",lang));
				return html;
			}

			string lastModifystr = CStr.Translate("Modify", lang);

			html.Append( @"<table class=""centered-table"" summary=""configuration table"">");
			bool nothingtodisplay = true;
			for (int i = 0; i < tableConfiguration.Count; ++i)
			{
				if(! tableConfiguration[i].Disabled) {
					if((tableConfiguration[i].Group == group) || (group == "*")) {
						nothingtodisplay = false;
						html.Append(@"<tr>");
						string unitString = "";
						html.Append(@"<th class=""line_name"">" + tableConfiguration[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"</th>");
						if((int)tableConfiguration[i].Unit != 0) {
						unitString = " (" + CStr.Translate(SomeEnum.UnitToString(tableConfiguration[i].Unit),lang) + ")";
						}
						html.Append(@"<th class=""line_name"">" + CStr.Translate(tableConfiguration[i].Name, lang) + unitString + @"</th>");

						html.Append(@"<th class=""cell_left"">");
						// In read mode, Get() is wrapped in try/catch. A failing getter is logged
						// to the debug exception list and leaves that cell empty, while the
						// remaining rows are still built.
						if(!configMode) {
							try {html.Append(CStr.Translate(tableConfiguration[i].Get(), lang));}
							catch(Exception e) {
							    _compasMonitoringGlobals.Debug.AddToListExceptions(e);
							}
						}
						else {
						    // The list decides between a select and a free text input. Types with
						    // fixed choices map to constant lists, and Custom uses the element's
						    // own argument provider when one is set. Any other type, or Custom
						    // without a provider, keeps list null.
						    string[] list = null;
						    if(tableConfiguration[i].MyECType == SomeEnum.ECType.Boolean) {list = new string[] {"True","False"};}
						    else if(tableConfiguration[i].MyECType == SomeEnum.ECType.SevType) {list = new string[] {"critical","major","minor","warning","none"};}
						    else if(tableConfiguration[i].MyECType == SomeEnum.ECType.SNMPTrapVersion) {list = new string[] {"V1","V2c","V3"};}
						    else if(tableConfiguration[i].MyECType == SomeEnum.ECType.SNMPMinSecurity) {list = new string[] {"No Authentication","V1 Community","V2c Community","V3"};}
						    else if(tableConfiguration[i].MyECType == SomeEnum.ECType.Snmpv3AuthAlgorithm) {list = new string[] {"MD5","SHA","Any"};}
						    else if(tableConfiguration[i].MyECType == SomeEnum.ECType.Snmpv3AuthtrapAlgorithm) {list = new string[] {"MD5","SHA"};}
							else if(tableConfiguration[i].MyECType == SomeEnum.ECType.Snmpv3EncAlgorithm) {list = new string[] {"DES","AES","3DES"};}
							else if(tableConfiguration[i].MyECType == SomeEnum.ECType.WebAuthentification) {list = new string[] {"Basic access","Digest access"};}
							else if(tableConfiguration[i].MyECType == SomeEnum.ECType.Pm9CSystemType) {
						        list = new string[] {"4-3 Ct","3-3 Ct","3-2 Ct","2-1 Ct"};
					        }
					        else if(tableConfiguration[i].MyECType == SomeEnum.ECType.Pm9CTypeOfPowerDemand) {
						        list = new string[] {"Active Power","Reactive Power","Apparent Power"};
					        }
						    else if(tableConfiguration[i].MyECType == SomeEnum.ECType.EthernetMode) {list = new string[] {"auto","full_100M","half_100M","full_10M","half_10M"};}
						    else if(tableConfiguration[i].MyECType == SomeEnum.ECType.Custom && tableConfiguration[i].MyGetArrayOfAvailableArguments != null) {list = tableConfiguration[i].MyGetArrayOfAvailableArguments();}

						    // Scripted editing names the select or input config_<Id>, and the
						    // Modify button sends its value to pathToAdd/config_table/config/<Id>.
						    if(javascript) {
						        if(list == null) {
						            string namestr = "config_" + tableConfiguration[i].Id.ToString(CompasStaticVars.TheCultureInfo);
						    	    html.Append(HtmlInput(namestr, tableConfiguration[i].Get(), 15));
						    	    html.Append(HtmlButton(lastModifystr, "ModifyValue('" + @pathToAdd + @"/config_table/config/" + tableConfiguration[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"',document.getElementById('" + namestr + @"').value)"));
						        }
						        else {
						            string namestr = "config_" + tableConfiguration[i].Id.ToString(CompasStaticVars.TheCultureInfo);
						    	    html.Append(HtmlSelectList(namestr, list, tableConfiguration[i].Get(), lang));
						    	    html.Append(HtmlButton(lastModifystr, "ModifyValue('" + @pathToAdd + @"/config_table/config/" + tableConfiguration[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"',document.getElementById('" + namestr + @"').value)"));
						        }
						    }
						    else {
						 		// The form variant uses a text field for every type; the list is
						 		// consulted only on the scripted route.
						 		html.Append(@"<form action=""SetValueAndRefresh.cgi"" method=""post"" enctype=""text/plain""><div>");
						        html.Append(@"<input type=""hidden"" name=""path"" value=""" + pathToAdd + @"/config_table/config/" + tableConfiguration[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"""/>");
						        html.Append(@"<input type=""text"" name=""value"" size=""15"" value=""" + tableConfiguration[i].Get() + @"""/>");
						        html.Append(@"<input type=""submit"" value=""" + lastModifystr + @"""/>");
                                html.Append(@"</div></form>");
						    }
						}
						html.Append(@"</th>");
						html.Append(@"</tr>");
					}
				}
			}
			html.Append(@"</table>");

			// Rows exist only when the flag was cleared; otherwise the built table, which holds no
			// rows, is discarded in favor of an empty builder.
			if(nothingtodisplay) {
			    return new System.Text.StringBuilder("");
			}
			return html;
		}

		//return an html snipper with a table containing controls
		public System.Text.StringBuilder GetTableControl(
			CollectionOfElements<ElementControl> tableControl,
			string group,
			string pathToAdd,
			bool javascript,
			string language)
		{
			// Controls without Arguments get a bare Execute button that sends 1. Controls with
			// arguments get a text input, or a select when a Custom provider supplies the choices.
			// Either way, the field is prefilled from MyGetArgument.
			System.Text.StringBuilder html = new System.Text.StringBuilder("");
			if(tableControl.Count == 0)
			{
				html.Append("No control function to display"); return html;
			}
			html.Append(@"<table class=""centered-table"" summary=""control table"">");
			for (int i = 0; i < tableControl.Count; ++i) 
			{
				if(! tableControl[i].Disabled) {
					if((tableControl[i].Group == group) || (group == "*")) {

						{
						    string[] list = null;
						    // The list is filled only for Custom controls with a provider and
						    // matters only for controls that take arguments on the scripted route.
						    if(tableControl[i].MyECType == SomeEnum.ECType.Custom && tableControl[i].MyGetArrayOfAvailableArguments != null) {list = tableControl[i].MyGetArrayOfAvailableArguments();}

						    html.Append(@"<tr>");
						    html.Append(@"<th class=""line_name"">" + tableControl[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"</th>");
						    html.Append(@"<th class=""line_name"">" + CStr.Translate(tableControl[i].Name, language) + @"</th>");
						    html.Append(@"<th class=""cell_left"">");
						    if(javascript) {
						        if(! tableControl[i].Arguments) {
						    	    html.Append(HtmlButton(CStr.Translate("Execute", language), "ModifyValue('" + @pathToAdd + @"/control_table/control/" + tableControl[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"','1')"));
						        }
						        else if(list == null) {
						            string namestr = "control_" + tableControl[i].Id.ToString(CompasStaticVars.TheCultureInfo);
						    	    html.Append(HtmlInput(namestr, tableControl[i].MyGetArgument(), 15));
						    	    html.Append(HtmlButton(CStr.Translate("Execute", language), "ModifyValue('" + @pathToAdd + @"/control_table/control/" + tableControl[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"',document.getElementById('" + namestr + @"').value)"));
						        }
						        else {
						            string namestr = "control_" + tableControl[i].Id.ToString(CompasStaticVars.TheCultureInfo);
						    	    html.Append(HtmlSelectList(namestr, list, tableControl[i].MyGetArgument(), language));
						    	    html.Append(HtmlButton(CStr.Translate("Execute", language), "ModifyValue('" + @pathToAdd + @"/control_table/control/" + tableControl[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"',document.getElementById('" + namestr + @"').value)"));
						        }
						    }
						    else {
						 		// The form variant posts to the same control path. A control
						 		// without arguments submits a hidden value of 1, matching what the
						 		// scripted Execute button sends.
						 		html.Append(@"<form action=""SetValueAndRefresh.cgi"" method=""post"" enctype=""text/plain""><div>");
						        html.Append(@"<input type=""hidden"" name=""path"" value=""" + pathToAdd + @"/control_table/control/" + tableControl[i].Id.ToString(CompasStaticVars.TheCultureInfo) + @"""/>");
						        if(! tableControl[i].Arguments) {
						            html.Append(@"<input type=""hidden"" name=""value"" value=""1""/>");
						        }
						        else { 
						            html.Append(@"<input type=""text"" name=""value"" size=""15"" value=""" + tableControl[i].MyGetArgument() + @"""/>");
						        }
						        html.Append(@"<input type=""submit"" value=""Execute""/>");
                                html.Append(@"</div></form>");
						    }
						    html.Append(@"</th>");
						    html.Append(@"</tr>");
						}
					}
				}
			}
			html.Append( @"</table>");
			return html;
		}

		//return an html snipper with a table containing controls
		public System.Text.StringBuilder GetTableControlManual(
			CollectionOfElements<ElementControl> tableControl,
			string group,
			string language)
		{
			// Two columns per row, the translated name and the raw Help text, with no id column.
			// An empty collection yields the untranslated notice.
			System.Text.StringBuilder html = new System.Text.StringBuilder("");
			if(tableControl.Count == 0)
			{
				html.Append("No control function to display"); return html;
			}
			html.Append(@"<table class=""centered-table"" summary=""control table"">");
			for (int i = 0; i < tableControl.Count; ++i)
			{
				if(! tableControl[i].Disabled) {
					if((tableControl[i].Group == group) || (group == "*")) {
						{
						    string[] list = null;
						    if(tableControl[i].MyECType == SomeEnum.ECType.Custom && tableControl[i].MyGetArrayOfAvailableArguments != null) {list = tableControl[i].MyGetArrayOfAvailableArguments();}

						    html.Append(@"<tr>");
						    html.Append(@"<th class=""line_name"">" + CStr.Translate(tableControl[i].Name, language) + @"</th>");
						    html.Append(@"<th class=""cell_left"">");
						    html.Append(tableControl[i].Help);
						    html.Append(@"</th>");
						    html.Append(@"</tr>");
						}
					}
				}
			}
			html.Append( @"</table>");
			return html;
		}
		
		//****** MACROS ******//

		//Return a string containing html code 
		public static string HtmlSelectList(string id,string[] value, string selected, string lang)
		{
			// Builds a select with the given id. Each option's value is the raw string and its
			// label is translated, and the option exactly equal to selected is marked selected.
			// For example, {"True","False"} with selected "False" marks the second option. The
			// element has an id but no name, so it is read through getElementById rather than
			// submitted by a form.
			string html = @"<select id=""" + id + @""">";
			for (int i=0;i<value.Length;i++)
				if (value[i]==selected)
					html += @"<option selected=""selected"" value="""+value[i]+@""">"+ CStr.Translate(value[i],lang) +"</option>";
				else
    				html += @"<option value="""+value[i]+@""">"+ CStr.Translate(value[i],lang) +"</option>";
			html += "</select>";
			return html;
		}

		//Return a string builder containing html code 
		public static StringBuilder HtmlPostSelectList(string name, string[] value, string selected) {
			// Form counterpart of HtmlSelectList: the select carries a name, and the table
			// builders pass "value" so a submitted form posts it as value. Its labels are
			// untranslated, and matching is an exact string comparison.
			StringBuilder html = new StringBuilder(@"<select name=""" + name + @""">");
			for (int i=0;i<value.Length;i++)
				if (value[i]==selected) {
					html.Append(@"<option selected=""selected"" value="""+value[i]+@""">"+ value[i] +"</option>");
    				}
				else {
    				html.Append(@"<option value="""+value[i]+@""">"+ value[i] +"</option>");
    				}
			html.Append("</select>");
			return html;
		}
		
		//Return a string containing html code 
		public static string HtmlInput(string id, string value, int size)
		{
			// Text input with the given id and size. The name is fixed to txtName for every input,
			// so the buttons address each input through its id. The value is inserted verbatim
			// into the double-quoted attribute.
			return "<input type=\"text\" size=\"" + size.ToString(CompasStaticVars.TheCultureInfo)
			+ "\" name=\"txtName\" id=\"" + id
      		+ "\" value=\"" + value
				+ "\"/>";
		}

		//Return a string containing html code 
		public static string HtmlButton(string value, string onclick)
		{
			// Button labeled with value that runs the given script on click. The table builders
			// pass ModifyValue calls whose second argument reads another element's value.
			return "<input type='button' value='" + value
			+ "' onclick=" + onclick
				+ " />";
		}

		//return an html snipper with a chart.
		public static System.Text.StringBuilder GetHtmlChart(string path, string period, int width, int height, string bgcolor, string lang)
		{
			// Emits an object and embed pair for a browser chart plugin loaded from
			// Compas/charts.swf, with the same source in both tags. Its xml_source points at
			// chart_data.xml with path, period and lang. Those inner separators are written as %26
			// rather than &, so they stay inside xml_source instead of becoming parameters of the
			// outer URL. Width, height and bgcolor are written into both tags.
			string charts= "charts.swf";
			string charts_library= "charts_library";

			System.Text.StringBuilder html = new System.Text.StringBuilder();

			html.Append("<object classid=\"clsid:D27CDB6E-AE6D-11cf-96B8-444553540000\" codebase=\"http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,0,0\" id=\"charts\" align=\"\" height=\"" + height.ToString(CompasStaticVars.TheCultureInfo) + "\" width=\"" + width.ToString(CompasStaticVars.TheCultureInfo) + "\">");
			html.Append("<param name=\"movie\" value=\"Compas/"+charts+"?library_path="+charts_library+"&xml_source=chart_data.xml?path=" + path + "%26period=" + period + "%26lang=" + lang + "\">");
			html.Append("<param name=\"quality\" value=\"high\">"+
			" <param name=\"bgcolor\" value=\"" + bgcolor + "\"><param name=\"wmode\" value=\"transparent\">" +
			" <embed src=\"Compas/"+charts+"?library_path="+charts_library+"&xml_source=chart_data.xml?path=" + path + "%26period=" + period + "%26lang=" + lang + "\" quality=\"high\" bgcolor=\"" + bgcolor + "\" wmode=transparent name=\"charts\" type=\"application/x-shockwave-flash\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\" align=\"\" height=\"" + height.ToString(CompasStaticVars.TheCultureInfo) + "\" width=\"" + width.ToString(CompasStaticVars.TheCultureInfo) + "\">");
			html.Append("</object>");
			return html;
		}
	}
}
