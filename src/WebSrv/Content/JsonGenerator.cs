/*
 * Produces the JSON bodies behind several virtual files of the embedded web server: chart series
 * for data records, the list of active alarms, equipment objects with their grouped elements, and
 * the list of icon names. SetUpWebServer binds each file name to a callback that appends text to
 * the response StringBuilder, so the constructor must have stored the globals before it runs.
 * Equipment output flows from AppendEquipmentsJson through AppendJsonBaseEqu into
 * GroupByGroupSubGroupTypeAndFilter and AppendJsonArray, with request options read from info.Hash
 * and the filters carried by info. Most JSON is assembled by hand with string concatenation and
 * the Js helpers; only the alarm list goes through JsonConverter.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Runtime.CompilerServices;

using ZalmeMex.Collections;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Files;
using ZalmeMex.CustLibs.jsonCF;
using ZalmeMex.WebSrv.Content.json;
using ZalmeMex.WebSrv.Content.json.Vars;
using JsonActiveAlarm = ZalmeMex.Features.Json.JsonActiveAlarm;
using ZalmeMex.WebSrv.Content.HtmlV2;


#endregion

namespace ZalmeMex.WebSrv.Content
{
	public class JsonGenerator
	{
		/// <summary>
		/// Set once by the constructor; every instance method reads the site, the web server or the
		/// debug log from it.
		/// </summary>
		CompasGlobals _compasMonitoringGlobals;

		/// <summary>
		/// Each lambda adapts the server's (ref StringBuilder, info) callback to one Append method;
		/// the two equipment files share a generator and differ only in the OrderByOptions value
		/// passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetUpWebServer()
		{
			WebServer ws = _compasMonitoringGlobals.Webserver;
			ws.AddVirtualFileStringBuilder("records.json", (ref StringBuilder strB, InfoForResponseGeneration info) => { AppendRecordsJson(ref strB, info); });
			ws.AddVirtualFileStringBuilder("active_alarms.json", (ref StringBuilder strB, InfoForResponseGeneration info) => { AppendActiveAlarms(ref strB, info); });
			ws.AddVirtualFileStringBuilder("equipments.json", (ref StringBuilder strB, InfoForResponseGeneration info) => { AppendEquipmentsJson(ref strB, info, OrderByOptions.None); });
			ws.AddVirtualFileStringBuilder("elementsByEquGroupSubgroupType.json", (ref StringBuilder strB, InfoForResponseGeneration info) => { AppendEquipmentsJson(ref strB, info, OrderByOptions.EquGroupSubgroupType); });
			ws.AddVirtualFileStringBuilder("icons.json", (ref StringBuilder strB, InfoForResponseGeneration info) => { AppendIcons(ref strB, info); });
		}

		/// <summary>
		/// Walks the equipment tree depth-first, adding this equipment's alarms that are on before
		/// those of its sub-equipment, so a parent's alarms precede its children's in the list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddActiveAlarmsRecursive(List<Elements.ElementAlarm> list, Equipment equ)
		{
			// The alarm table is locked only while it is enumerated; the sub-equipment list is
			// walked without a lock.
			lock (equ.TableAlarm)
				foreach (ElementAlarm ealarm in equ.TableAlarm)
					if (ealarm.IsOn)
						list.Add(ealarm);

			foreach (Equipment subEqu in equ.ListOfSubEquipment)
				AddActiveAlarmsRecursive(list, subEqu);
		}

		/// <summary>
		/// DateTime ticks at the Unix epoch; ToDateTimeTickJavascript subtracts it so timestamps
		/// count from 1970 as JavaScript dates do.
		/// </summary>
		const long Ticks1970 = 621355968000000000;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public JsonGenerator(CompasGlobals compasMonitoringGlobals)
		{
			this._compasMonitoringGlobals = compasMonitoringGlobals;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendActiveAlarms(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			// Collects every alarm that is on across the whole site tree, converts each to its
			// JSON shape and serializes the whole list in one call.
			List<ElementAlarm> list = new List<ElementAlarm>();
			AddActiveAlarmsRecursive(list, _compasMonitoringGlobals.Site);
			List<JsonActiveAlarm> jlist = new List<JsonActiveAlarm>();
			foreach (ElementAlarm ea in list)
			{
				JsonActiveAlarm json = JsonActiveAlarm.From(ea);
				jlist.Add(json);
			}
			strB.Append(JsonConverter.Serialize(jlist));
		}

		/// <summary>
		/// Writes one "attribute":"value" pair with no surrounding comma, leaving separators to the
		/// caller. Double quotes in the value are backslash-escaped; the attribute name is written
		/// as given.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Js(StringBuilder str, string attribute, String val)
		{
			str.Append("\"" + attribute + "\":\"" + val.Replace("\"", "\\\"") + "\"");
		}


		/// <summary>
		/// Numbers are written unquoted, for example "id":42.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Js(StringBuilder str, string attribute, uint val)
		{
			str.Append("\"" + attribute + "\":" + val);
		}

		/// <summary>
		/// Booleans come out as the quoted strings "true" or "false", not as JSON literals.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Js(StringBuilder str, string attribute, bool val)
		{
			if (val)
				str.Append("\"" + attribute + "\":\"true\"");
			else
				str.Append("\"" + attribute + "\":\"false\"");
		}

		/// <summary>
		/// Builds the group, subgroup and element-kind tree for one equipment, visiting only the
		/// element kinds that have an entry in ElementFilters. For each kind, disabled elements are
		/// skipped, then the group and subgroup entries are created before any filter runs, so
		/// groups can appear in the output even when none of their elements match. An element is
		/// added only if it passes both the general Match and the kind-specific filter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static SortedK3CollOfElementNameGroupSubGroup GroupByGroupSubGroupTypeAndFilter(Equipment equipment, InfoFilteringElem infoElem)
		{
			SortedK3CollOfElementNameGroupSubGroup retval = new SortedK3CollOfElementNameGroupSubGroup();

			if (infoElem.ElementFilters.ContainsKey(InternalStr.Description))
			{
				foreach (ElementDescription ed in equipment.TableDescription)
				{
					if (ed.Disabled)
						continue;
					retval.EnsureGroupSubgroupTypeEntriesExists(ed);
					if (infoElem.Match(ed))
					{
						// A "summary" filter replaces the description filter's own Match with the
						// equipment's list of description ids chosen for the summary.
						if (infoElem.ElementFilters[InternalStr.Description].Filter == "summary")
						{
							if (!equipment.DescriptionIdsToDisplayInSummary.Contains(ed.Id))
								continue;
						}
						else if (!infoElem.ElementFilters[InternalStr.Description].Match(ed))
							continue;
						retval.AddElem(ed);
					}
				}
			}
			if (infoElem.ElementFilters.ContainsKey(InternalStr.Alarm))
			{
				foreach (ElementAlarm ea in equipment.TableAlarm)
				{
					if (ea.Disabled)
						continue;
					retval.EnsureGroupSubgroupTypeEntriesExists(ea);
					if (infoElem.Match(ea))
					{
						// An "active" alarm filter keeps only alarms currently on instead of
						// calling the alarm filter's Match.
						if (infoElem.ElementFilters[InternalStr.Alarm].Filter == "active")
						{
							if (!ea.IsOn)
								continue;
						}
						else if (!infoElem.ElementFilters[InternalStr.Alarm].Match(ea))
							continue;
						retval.AddElem(ea);
					}
				}
			}
			if (infoElem.ElementFilters.ContainsKey(InternalStr.Event))
			{
				// Any event filter starting with "last" takes the 20 most recent events from
				// GetLastEvents and adds them without the Disabled, general Match or event Match
				// checks.
				if (infoElem.ElementFilters[InternalStr.Event].Filter.StartsWith("last"))
				{
					List<ElementEvent> list = equipment.GetLastEvents(20);
					foreach (ElementEvent elemEvent in list)
					{
						retval.EnsureGroupSubgroupTypeEntriesExists(elemEvent);
						retval.AddElem(elemEvent);
					}
				}
				else
				{
					foreach (ElementEvent ee in equipment.TableEvent)
					{
						if (ee.Disabled)
							continue;
						retval.EnsureGroupSubgroupTypeEntriesExists(ee);
						if (infoElem.Match(ee))
							if (infoElem.ElementFilters[InternalStr.Event].Match(ee))
								retval.AddElem(ee);
					}
				}
			}
			if (infoElem.ElementFilters.ContainsKey(InternalStr.Data))
			{
				foreach (ElementData ed in equipment.TableData)
				{
					if (ed.Disabled)
						continue;
					retval.EnsureGroupSubgroupTypeEntriesExists(ed);
					if (infoElem.Match(ed))
					{
						// Same summary rule as for descriptions, using DataIdsToDisplayInSummary.
						if (infoElem.ElementFilters[InternalStr.Data].Filter == "summary")
						{
							if (!equipment.DataIdsToDisplayInSummary.Contains(ed.Id))
								continue;
						}
						else if (!infoElem.ElementFilters[InternalStr.Data].Match(ed))
							continue;
						retval.AddElem(ed);
					}
				}
			}
			// Config and control elements have no special filter word; both the general filter and
			// the kind filter must match.
			if (infoElem.ElementFilters.ContainsKey(InternalStr.Config))
			{
				foreach (ElementConfig ec in equipment.TableConfig)
				{
					if (ec.Disabled)
						continue;
					retval.EnsureGroupSubgroupTypeEntriesExists(ec);
					if (infoElem.Match(ec))
						if (infoElem.ElementFilters[InternalStr.Config].Match(ec))
							retval.AddElem(ec);
				}
			}
			if (infoElem.ElementFilters.ContainsKey(InternalStr.Control))
			{
				foreach (ElementControl ec in equipment.TableControl)
				{
					if (ec.Disabled)
						continue;
					retval.EnsureGroupSubgroupTypeEntriesExists(ec);
					if (infoElem.Match(ec))
						if (infoElem.ElementFilters[InternalStr.Control].Match(ec))
							retval.AddElem(ec);
				}
			}
			return retval;

		}


		/// <summary>
		/// Distinguishes the two equipment virtual files registered in SetUpWebServer.
		/// </summary>
		public enum OrderByOptions { None, EquGroupSubgroupType };

		/// <summary>
		/// Writes the members of one equipment object without the enclosing braces, which the
		/// caller supplies, so the first member has no leading comma and every later one starts
		/// with ", ". With withDetail the object gains a total count and a groups array shaped as
		/// {group, count, subGroups:[{subGroup, count, descriptions, alarms, ...}]}, built from
		/// GroupByGroupSubGroupTypeAndFilter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendJsonBaseEqu(StringBuilder str, Equipment equ, InfoForResponseGeneration info, bool withDetail, OrderByOptions order)
		{
			Js(str, "type", equ.StdInfo.TagName);
			str.Append(", ");
			Js(str, "id", equ.Id);
			str.Append(", ");
			Js(str, "parent", equ.ParentPath);
			str.Append(", ");
			Js(str, "status", SomeEnum.StatusToString(equ.Status));
			// Severity fields are present only when the equipment status is Alarms; the severity
			// level is formatted with the invariant culture.
			if (equ.Status == SomeEnum.Status.Alarms)
			{
				str.Append(", ");
				Js(str, "severityType", SomeEnum.SeverityTypeToString(equ.MyAlarmSeverityType));
				str.Append(", ");
				Js(str, "severityLevel", equ.MyAlarmSeverityLevel.ToString(CultureInfo.InvariantCulture));
			}
			str.Append(", ");
			Js(str, "name", equ.StdInfo.DisplayName);
			str.Append(", ");
			Js(str, "level", equ.MyLevel.ToString(CultureInfo.InvariantCulture));

			// The schematic URL is looked up only when the request carries a schematic_url key,
			// and it is omitted when the lookup returns null or empty.
			if (info.Hash.ContainsKey("schematic_url"))
			{
				string url = HtmlV2Site.GetUrlForIframeSchematic(equ);
				if (!string.IsNullOrEmpty(url))
				{
					str.Append(", ");
					Js(str, "schematic_url", url);
				}
			}

			if (withDetail)
			{
				SortedK3CollOfElementNameGroupSubGroup collGroupedSorted = GroupByGroupSubGroupTypeAndFilter(equ, info.InfoFilteringElem);
				str.Append(", \"count\":" + collGroupedSorted.CountElem + ", \"groups\":[\r\n");
				bool firstGroup = true;
				// firstGroup and firstSubGroup put ", " before every entry but the first; each
				// group and subgroup object is closed only after all its arrays are written.
				foreach (IStrPtr theGroup in collGroupedSorted.Keys)
				{
					if (!firstGroup)
						str.Append(", ");
					SortedK2CollOfElementNameGroupSubGroup coll2GroupedSorted = collGroupedSorted[theGroup];
					str.Append("{\"group\":\"" + theGroup.Str + "\", \"count\":" + coll2GroupedSorted.CountElem);
					str.Append(", \"subGroups\":[\r\n");
					bool firstSubGroup = true;
					foreach (IStrPtr theSubGroup in coll2GroupedSorted.Keys)
					{
						if (!firstSubGroup)
							str.Append(", ");
						SortedK1CollOfElementNameGroupSubGroup coll1Grouped = coll2GroupedSorted[theSubGroup];
						str.Append("{\"subGroup\":\"" + theSubGroup.Str + "\", \"count\":" + coll1Grouped.CountElem);
						// Kinds absent from this subgroup produce no key at all, and
						// AppendJsonArray likewise skips empty lists.
						if (coll1Grouped.ContainsKey(InternalStr.Description))
							AppendJsonArray("descriptions", str, coll1Grouped[InternalStr.Description], info);
						if (coll1Grouped.ContainsKey(InternalStr.Alarm))
							AppendJsonArray("alarms", str, coll1Grouped[InternalStr.Alarm], info);
						if (coll1Grouped.ContainsKey(InternalStr.Event))
							AppendJsonArray("events", str, coll1Grouped[InternalStr.Event], info);
						if (coll1Grouped.ContainsKey(InternalStr.Data))
							AppendJsonArray("datas", str, coll1Grouped[InternalStr.Data], info);
						if (coll1Grouped.ContainsKey(InternalStr.Config))
							AppendJsonArray("configs", str, coll1Grouped[InternalStr.Config], info);
						if (coll1Grouped.ContainsKey(InternalStr.Control))
							AppendJsonArray("controls", str, coll1Grouped[InternalStr.Control], info);
						firstSubGroup = false;
						str.Append("}");
					}
					str.Append("]");
					firstGroup = false;
					str.Append("}");
				}
				str.Append("]");
			}


		}


		/// <summary>
		/// Appends , "name":[...] after existing members, delegating each element's object to its
		/// own AppendJson; an empty list writes nothing, not an empty array. Items are separated by
		/// ", " and CRLF, with no comma after the last.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendJsonArray(string name, StringBuilder str, List<IElementNameGroupSubGroup> list, InfoForResponseGeneration info)
		{
			if (list.Count > 0)
			{

				str.Append(", \"" + name + "\":[\r\n");
				for (int i = 0; i < list.Count; i++)
				{
					list[i].AppendJson(str, info);
					if (i < list.Count - 1)
						str.Append(", ");
					str.Append("\r\n");
				}
				str.Append("]");
			}
		}


		/// <summary>
		/// Produces a JSON array of equipment objects, one per line. The filtered list decides
		/// which equipment gets detail; when the request has an all_equ_notable key, the array
		/// instead lists every equipment in the site tree, with groups only for those in the
		/// filtered list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendEquipmentsJson(ref StringBuilder strB, InfoForResponseGeneration info, OrderByOptions order)
		{
			strB.Append("[\r\n");


			List<Equipment> list = new List<Equipment>();
			CollOfElementNameGroupSubGroup.FilterAllEquipmentWithParameters(_compasMonitoringGlobals.Site, info.InfoFilteringEqu, list);

			if (info.Hash.ContainsKey("all_equ_notable"))
			{
				List<Equipment> subEqList = new List<Equipment>();
				CollOfElementNameGroupSubGroup.AddEquipmentRecursive(_compasMonitoringGlobals.Site, subEqList);

				for (int i = 0; i < subEqList.Count; i++)
				{
					strB.Append("{");
					// Detail is requested only when the equipment also passed the equipment
					// filter; the Contains check scans the filtered list once per equipment.
					AppendJsonBaseEqu(strB, subEqList[i], info, list.Contains(subEqList[i]), order);
					// The last object closes without a trailing comma, keeping the array valid.
					if (i < subEqList.Count - 1)
						strB.Append("},");
					else
						strB.Append("}");
					strB.Append("\r\n");
				}

			}
			else
			{
				for (int i = 0; i < list.Count; i++)
				{
					strB.Append("{");
					AppendJsonBaseEqu(strB, list[i], info, true, order);
					if (i < list.Count - 1)
						strB.Append("},");
					else
						strB.Append("}");
					strB.Append("\r\n");
				}
			}

			strB.Append("]");
		}



		/// <summary>
		/// Writes the cached icon file names as a JSON array of strings, comma-separated with no
		/// trailing comma.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendIcons(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			strB.Append("[\r\n");

			List<string> icons = EmbeddedRessourcesCached.IconFiles;

			for (int i = 0; i < icons.Count; i++)
			{
				if (i > 0)
					strB.Append(", \r\n");
				strB.Append("\"" + icons[i] + "\"");
			}
			strB.Append("]");
		}



		/// <summary>
		/// Widens the axis range kept for the element's unit using per-type rules. Temperature
		/// always spans at least 0..25 and relative humidity 0..100, binary is fixed to 0..1
		/// regardless of the values, and Voltage60 and Watt spans narrower than 10 and 100 are
		/// padded by 5 and 50 on each side; for example, a voltage seen between 228 and 232 spans
		/// 4, so the axis is widened with 223..237. Data types are compared by reference, so only
		/// the shared CStr instances match. The unit must already be a key in units.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateUnitsWithSpecialRules(Dictionary<SomeEnum.Unit, AxisMinMax> units, float min, float max, ElementData theElementData)
		{
			if (ReferenceEquals(theElementData.DataType, CStr.DataTypes.Temperature))
				units[theElementData.Unit].UpdateWith(Math.Min(0, min), Math.Max(25, max));
			else if (ReferenceEquals(theElementData.DataType, CStr.DataTypes.RelativeHumidity))
				units[theElementData.Unit].UpdateWith(Math.Min(0, min), Math.Max(100, max));
			else if (ReferenceEquals(theElementData.DataType, CStr.DataTypes.Binary))
				units[theElementData.Unit].UpdateWith(0, 1);
			else if (ReferenceEquals(theElementData.DataType, CStr.DataTypes.Voltage60))
			{
				float diff = max - min;
				if (diff < 10)
					units[theElementData.Unit].UpdateWith(min - 5, max + 5);
				else
					units[theElementData.Unit].UpdateWith(min, max);
			}
			else if (theElementData.Unit == SomeEnum.Unit.Watt)
			{
				float diff = max - min;
				if (diff  < 100)
					units[theElementData.Unit].UpdateWith(min - 50, max + 50);
				else
				units[theElementData.Unit].UpdateWith(min, max);
			}
			else
				units[theElementData.Unit].UpdateWith(min, max);

		}

		/// <summary>
		/// Builds a two-element JSON array for a chart: first an array of series, one per
		/// dash-separated path in the path parameter, then an options object whose y axes, one per
		/// distinct unit, are sized from the values written. The period parameter chooses the
		/// source of each series: the delta record, the per-second array, or the minute, hour or
		/// day logs. Min and Max companion series are added only when a single path was requested
		/// and the chosen copy carries them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendRecordsJson(ref StringBuilder strB, InfoForResponseGeneration info)
		{
			#region logs info
			// Without a path parameter, a fixed default record and the per-second period are used.
			if (info.Hash["path"] == null)
			{
				info.Hash.Add("path", "/site/1/data_record_table/31");
				info.Hash.Add("period", "second");
			}
			#endregion

			string period = "";
			string[] pathArray = null;

			if (info.Hash["period"] != null)
				period = (string)info.Hash["period"];


			if (info.Hash["path"] != null)
				pathArray = ((string)info.Hash["path"]).Split('-');



			if (pathArray == null || pathArray.Length == 0)
				return;

			strB.Append("[[");
			bool isTheFirst = pathArray.Length <= 1;
			bool firstSeries = true;


			Dictionary<SomeEnum.Unit, AxisMinMax> units = new Dictionary<SomeEnum.Unit, AxisMinMax>();
			List<ChartInfo> listOfChartInfo = new List<ChartInfo>();

			for (int i = 0; i < pathArray.Length; i++)
			{
				string path = pathArray[i];
				// A path such as "/site/x..." whose seventh character is a letter is rewritten to
				// begin with the site's absolute path; Replace changes every "/site" occurrence,
				// not only the prefix.
				if (path.StartsWith("/site/") && (path.Length > 6) && char.IsLetter(path[6]))
					pathArray[i] = pathArray[i].Replace("/site", _compasMonitoringGlobals.Site.GetAbolutePath());
				ElementData elemData = _compasMonitoringGlobals.Site.GetElementDataRecord(pathArray[i]);
				// Unknown paths and data without a record are skipped before any output, so
				// firstSeries still places the commas correctly.
				if (elemData == null)
					continue;
				ElementDataRecord dataRecord = elemData.TheElementDataRecord;
				if (dataRecord == null)
					continue;
				DateValMinMaxOptimisedCopy copy = null;
				StringBuilder strBRecordMin = new StringBuilder();
				StringBuilder strBRecordMax = new StringBuilder();

				// Axis ids are assigned in first-seen order starting at 1, and the unit is
				// registered even if the series ends up with no points.
				if (!units.ContainsKey(elemData.Unit))
					units.Add(elemData.Unit, new AxisMinMax(units.Count + 1));



				if (!firstSeries)
					strB.Append(",");
				firstSeries = false;

				string unitString = "";
				if (!elemData.HasNoUnit)
					unitString = "(" + SomeEnum.UnitToString(elemData.Unit) + ")";
				string groupStr = "";
				if (info.Hash.ContainsKey("labelsubgroup"))
					groupStr = elemData.SubgroupPtr.Translate(info.Lang) + " - ";
				strB.Append("{\"label\":\"" + groupStr + elemData.NamePtr.Str + unitString + "\", \"data\":[");

				#region choose the right copy of the log

				// In delta mode copy stays null, so no Min/Max series follow even for a single
				// path; the read time is logged in the debug strings.
				if (period == "delta")
				{
					if (elemData.TheElementDataRecord.DeltaDataRecord != null)
					{

						int deltaBefore = CompasStaticVars.CachedTickCount;
						ChartInfo chartInfo = elemData.TheElementDataRecord.DeltaDataRecord.AppendToStringBuilderJsonAndGetInfo(strB, 400);
						UpdateUnitsWithSpecialRules(units, chartInfo.MinValue, chartInfo.MaxValue, elemData);

						listOfChartInfo.Add(chartInfo);
						int deltaDur = CompasStaticVars.CachedTickCount - deltaBefore;
						_compasMonitoringGlobals.Debug.DebugStrings.AddString("delta_log_read_duration:" + deltaDur + "ms");
					}
				}
				else
				{
					if (period == "second")
					{
						// Each sample k of n is stamped n−k seconds before the cached now; with 3
						// samples the times are now−3s, now−2s and now−1s.
						float[] array = elemData.TheElementDataRecord.GetArrayLastSeconds();
						copy = new DateValMinMaxOptimisedCopy(array.Length, false, false);
						DateTime rounded = CompasStaticVars.CachedNow;
						for (int k = 0; k < array.Length; k++)
						{
							copy.Values.AddS(new DateAvMinMax { Time = rounded.AddSeconds(-array.Length + k), Average = array[k] });
						}
					}
					else if (period == "minute")
						copy = elemData.TheElementDataRecord.LastMinutes.AsOptimisedCopy(null);
					else if (period == "hour")
						copy = elemData.TheElementDataRecord.LastHours.AsOptimisedCopy(null);
					else if (period == "day")
						copy = elemData.TheElementDataRecord.LastDays.AsOptimisedCopy(null);

					// An unrecognized period or an empty copy leaves the data array empty and adds
					// no chart info.
					if (copy != null)
						if (copy.Size != 0)
						{
							listOfChartInfo.Add(copy.GetChartInfo());
							strB.EnsureCapacity(500 + copy.Size * 10);
							int count = copy.Size;
							for (int k = 0; k < count; k++)
							{
								if (k != 0)
									strB.Append(",");

								// Each point is [milliseconds since 1970, value] with two decimals
								// in the shared number format; min and max points go to separate
								// builders so they can be appended as their own series afterwards.
								strB.Append("[" + ToDateTimeTickJavascript(copy.Values[k].Time) + "," + copy.Values[k].Average.ToString("F2", CompasStaticVars.TheNumberFormat) + "]");
								if (copy.HasMinMax)
								{
									strBRecordMin.EnsureCapacity(count * 20);
									if (k != 0)
										strBRecordMin.Append(",");
									strBRecordMin.Append("[" + ToDateTimeTickJavascript(copy.Values[k].Time) + "," + copy.Values[k].Min.ToString("F2", CompasStaticVars.TheNumberFormat) + "]");
								}
								if (copy.HasMinMax)
								{
									strBRecordMax.EnsureCapacity(count * 20);
									if (k != 0)
										strBRecordMax.Append(",");
									strBRecordMax.Append("[" + ToDateTimeTickJavascript(copy.Values[k].Time) + "," + copy.Values[k].Max.ToString("F2", CompasStaticVars.TheNumberFormat) + "]");
								}
							}
							UpdateUnitsWithSpecialRules(units, copy.MinOffAll, copy.MaxOffAll, elemData);
						}

				}
				#endregion
				// The series ends with the id of its unit's axis, which matches the order of the
				// yaxes list below.
				int unitIdYaxis = units[elemData.Unit].Id;
				strB.Append("],\"yaxis\":" + unitIdYaxis + "}");
				if (isTheFirst)
				{
					if (copy != null && copy.HasMinMax)
						strB.Append(",{\"label\":\"" + elemData.NamePtr.Str + " (Min)\", \"data\":[" + strBRecordMin + "],\"yaxis\":" + unitIdYaxis + "}");
					if (copy != null && copy.HasMinMax)
						strB.Append(",{\"label\":\"" + elemData.NamePtr.Str + " (Max)\", \"data\":[" + strBRecordMax + "],\"yaxis\":" + unitIdYaxis + "}");
				}
			}

			strB.Append("],");
			// The pan range spans the earliest and latest dates over all series; if no chart info
			// was gathered, the start stays DateTime.MaxValue and the end DateTime.MinValue.
			DateTime min0 = DateTime.MaxValue;
			DateTime max0 = DateTime.MinValue;
			foreach (ChartInfo setting in listOfChartInfo)
			{
				if (setting.MinDate < min0)
					min0 = setting.MinDate;
				if (setting.MaxDate > max0)
					max0 = setting.MaxDate;
			}
			string minmaxNowStr = ToDateTimeTickJavascript(min0) + ", " + ToDateTimeTickJavascript(max0);

			// Grid, line, point and zoom settings are fixed; only the pan range and the y axes
			// depend on the data.
			strB.Append("{\"options\":{\"grid\":{\"hoverable\": true,\"clickable\": true, \"backgroundColor\": { \"colors\": [\"#D1D1D1\", \"#7A7A7A\"] }},\"lines\": {\"show\": true}, \"points\": {\"show\": true}, \"xaxis\": {\"mode\" : \"time\",\"ticks\": 5,\"zoomRange\":[1000, 60480000000], \"panRange\": [" + minmaxNowStr + "]},\"yaxis\": {\"zoomRange\": false, \"panRange\": false},\"yaxes\":[");

			// An axis never updated keeps Min above Max and falls back to 0..0. A margin of a
			// tenth of the integer span plus one is added on both sides, so 0..25 gives margin 3
			// and bounds −3..28, and 0..0 gives −1..1.
			foreach (SomeEnum.Unit unit in units.Keys)
			{
				int min = units[unit].Min <= units[unit].Max ? (int)Math.Floor(units[unit].Min) : 0;
				int max = units[unit].Min <= units[unit].Max ? (int)Math.Ceiling(units[unit].Max) : 0;
				int margin = (max - min) / 10 + 1;
				int minwithmargin = min - margin;
				int maxwithmargin = max + margin;
				// Axis 1 goes on the left with no leading comma; every other axis is written on
				// the right after a comma.
				if (units[unit].Id == 1)
					strB.Append("{\"position\": \"left\", \"color\": \"gray\", \"axisLabel\" : \"" + SomeEnum.UnitToString(unit) + "\", \"min\":" + minwithmargin + ",\"max\":" + maxwithmargin + "}");
				else
				{
					strB.Append(",");
					strB.Append("{\"position\": \"right\", \"color\": \"gray\", \"axisLabel\" : \"" + SomeEnum.UnitToString(unit) + "\", \"min\":" + minwithmargin + ",\"max\":" + maxwithmargin + "}");
				}
			}

			strB.Append("],\"zoom\":{\"interactive\":\"true\"},\"pan\":{\"interactive\":\"true\"}}}");

			strB.Append("]");
		}

		/// <summary>
		/// Running range of values for one unit's y axis. Starting from Min = float.MaxValue and
		/// Max = float.MinValue means the first UpdateWith sets both, and Min still above Max
		/// afterwards marks an axis that received no values. Id is the 1-based axis number written
		/// into each series.
		/// </summary>
		public class AxisMinMax
		{
			public float Min;
			public float Max;
			public int Id;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public AxisMinMax(int id)
			{
				Min = float.MaxValue;
				Max = float.MinValue;
				this.Id = id;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void UpdateWith(float newMin, float newMax)
			{
				if (newMin < this.Min)
					this.Min = newMin;
				if (newMax > this.Max)
					this.Max = newMax;
			}
		}

		/// <summary>
		/// Converts a DateTime to whole milliseconds since the Unix epoch, as JavaScript time axes
		/// expect. Ticks are 100 ns, so subtracting Ticks1970 and dividing by 10000 yields
		/// milliseconds, truncated toward zero. The Kind of the value is not examined.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToDateTimeTickJavascript(DateTime dateTime)
		{
			return ((dateTime.Ticks - Ticks1970) / 10000).ToString("#");
		}
	}

}
