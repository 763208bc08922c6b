/*
 * Serves five virtual JSON files through the content manager: chart records, active alarms,
 * equipment lists with their grouped elements, and the icon list. RegisterContent binds each file
 * name to a private wrapper. When the file is requested, the wrapper appends its output to a
 * StringBuilder passed by ref, and it gets a RequestInfo holding the query keys. Most JSON is
 * built by hand through string concatenation and the Js helpers. Only active alarms go through a
 * serializer. The records file is an array of chart series followed by an options object. Each
 * series is tied to a per-unit y axis, whose range is collected in AxisMinMax entries and widened
 * by UpdateUnitsWithSpecialRules.
 */
#region Using Directives

using System;
using System.Collections.Generic;                           // List, ...
using System.Diagnostics;
using System.Globalization;
    
  using ZalmeMex.CustLibs.jsonCF;                       
using ZalmeMex.Collections;
using ZalmeMex.Elements;                                 // IElementBase
using Unit = ZalmeMex.Elements.SomeEnum.Unit;            // Unit
using ZalmeMex.EquipmentBase;                            // Equipment
using ZalmeMex.Equipments;
using ZalmeMex.Features.Content;      // ContentMgr
using ZalmeMex.Features.Feature;      // CompasFeature
using ZalmeMex.Features.Files;      // EmbeddedRessourcesCached
using ZalmeMex.Features.Html;      // HtmlV2Site
using ZalmeMex.Features.Strings;                         // InternalStr
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;       // InfoFilteringElem, RequestInfo
using ZalmeMex.Monitoring;                               // CompasGlobals
using System.Text;
#endregion

using System.Runtime.CompilerServices;
using ZalmeMex.Features.Debug;
using InfoFilteringElem = ZalmeMex.WebSrv.InfoFilteringElem;

namespace ZalmeMex.Features.Json {
  public class JsonGenerator : CompasFeature , IGenerateContent{
    /// <summary>
    /// Tick count of 1970-01-01, subtracted in ToDateTimeTickJavascript to turn a DateTime into
    /// milliseconds since 1970.
    /// </summary>
    private static readonly Int64 Ticks1970 = new DateTime(1970, 1, 1).Ticks;

    /// <summary>
    /// Set per virtual file: equipments.json passes None, elementsByEquGroupSubgroupType.json
    /// passes EquGroupSubgroupType.
    /// </summary>
    public enum OrderByOptions { None, EquGroupSubgroupType }

      /// <summary>
      /// Running value range of one y axis of the records chart. Id is the 1-based axis number
      /// written as "yaxis" in each series of that unit.
      /// </summary>
      public class AxisMinMax {
        public float Min;
        public float Max;
        public int Id;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AxisMinMax(int id) {
          // Starts inverted so the first UpdateWith sets both bounds. Min greater than Max
          // afterwards means the axis was never updated.
          Min = Single.MaxValue;
          Max = Single.MinValue;
          Id = id;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateWith(float newMin, float newMax) {
          if (newMin < Min)
            Min = newMin;
          if (newMax > Max)
            Max = newMax;
        }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
    public void RegisterContent() {
      // Each handler has the signature (ref StringBuilder, RequestInfo), and the string is the
      // virtual file name it answers.
      CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("records.json", AppendRecordsJsonFile);
      CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("active_alarms.json", AppendActiveAlarmsJsonFile);
      CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("equipments.json", AppendEquipmentsJsonFile);
      CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("elementsByEquGroupSubgroupType.json", AppendElementsByEquGroupSubgroupTypeJsonFile);
      CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("icons.json", AppendIconsJsonFile);

    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AddActiveAlarmsRecursive(List<ElementAlarm> list, Equipment equ) {
      lock (equ.TableAlarm) {
        foreach (ElementAlarm elementAlarm in equ.TableAlarm) {
          if (elementAlarm.IsOn)
            list.Add(elementAlarm);
        }
      }
      foreach (Equipment equSub in equ.ListOfSubEquipment) {
        AddActiveAlarmsRecursive(list, equSub);
      }
    }



    [MethodImpl(MethodImplOptions.NoInlining)]
    public JsonGenerator(CompasGlobals compasMonitoringGlobals)
      : base(compasMonitoringGlobals, "Json Generator", null) {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendActiveAlarms(ref StringBuilder strB) {
      // Collects every alarm with IsOn from the whole site tree, converts each to JsonActiveAlarm
      // and serializes the list as one JSON array. With no active alarms, the serializer gets an
      // empty list.
      List<ElementAlarm> activeAlarms = new List<ElementAlarm>();
      AddActiveAlarmsRecursive(activeAlarms, CompasGlobals.Site);

      List<JsonActiveAlarm> alarms = new List<JsonActiveAlarm>();
      foreach (ElementAlarm elementAlarm in activeAlarms) {
        JsonActiveAlarm jsonActiveAlarm = JsonActiveAlarm.From(elementAlarm);
        alarms.Add(jsonActiveAlarm);

      }
      strB.Append(JsonConverter.Serialize(alarms));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Js(StringBuilder str, string attribute, string val) {
      // Writes "attribute":"value" with no surrounding comma. Double quotes in the value get a
      // backslash prefix, and the attribute name is written as given. Callers add separators
      // themselves.
      str.Append("\"" + attribute + "\":\"" + val.Replace("\"", "\\\"") + "\"");
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Js(StringBuilder str, string attribute, uint val) {
      // The number is written unquoted.
      str.Append("\"" + attribute + "\":" + val);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Js(StringBuilder str, string attribute, bool val) {
      // Booleans come out as the quoted strings "true" and "false", not JSON literals, so readers
      // must compare strings.
      if (val)
        str.Append("\"" + attribute + "\":\"" + "true" + "\"");
      else
        str.Append("\"" + attribute + "\":\"" + "false" + "\"");
    }

    /// <summary>
    /// Builds a sorted group, subgroup and type collection of the equipment's elements, one table
    /// per element type requested in infoElem.ElementFilters. For each enabled element,
    /// EnsureGroupSubgroupTypeEntriesExists runs before filtering, so it is called whether or not
    /// the element is then added. Adding needs infoElem.Match (the general selectors) and then the
    /// per-type filter.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static SortedK3CollOfElementNameGroupSubGroup
      GroupByGroupSubGroupTypeAndFilter(Equipment equipment, InfoFilteringElem infoElem) {
      SortedK3CollOfElementNameGroupSubGroup result = new SortedK3CollOfElementNameGroupSubGroup();

      if (infoElem.ElementFilters.ContainsKey(InternalStr.Description)) {
        foreach (ElementDescription elem in equipment.TableDescription) {
          if (!elem.Disabled) {
            result.EnsureGroupSubgroupTypeEntriesExists(elem);

            if (infoElem.Match(elem)) {                                 //filter selectors
              // The filter value "summary" keeps only descriptions whose id is in
              // DescriptionIdsToDisplayInSummary. Any other value uses the filter's own Match.
              if (infoElem.ElementFilters[InternalStr.Description].Filter == "summary") {
                if (!equipment.DescriptionIdsToDisplayInSummary.Contains(elem.Id)) {
                  continue;
                }
              } else {
                if (!infoElem.ElementFilters[InternalStr.Description].Match(elem)) {  //select what elements are wanted
                  continue;
                }
              }
              result.AddElem(elem);
            }
          }
        }
      }
      if (infoElem.ElementFilters.ContainsKey(InternalStr.Alarm)) {
        foreach (ElementAlarm elem in equipment.TableAlarm) {
          if (!elem.Disabled) {
            result.EnsureGroupSubgroupTypeEntriesExists(elem);

            if (infoElem.Match(elem)) {                                 //filter selectors
              // "active" keeps only alarms that are on. Any other value goes through the alarm
              // filter's Match.
              if (infoElem.ElementFilters[InternalStr.Alarm].Filter == "active") {
                if (!elem.IsOn) {
                  continue;
                }
              } else {
                if (!infoElem.ElementFilters[InternalStr.Alarm].Match(elem)) {  //select what elements are wanted
                  continue;
                }
              }
              result.AddElem(elem);
            }
          }
        }
      }

      if (infoElem.ElementFilters.ContainsKey(InternalStr.Event)) {
        // A filter starting with "last" takes equipment.GetLastEvents(20) whatever follows the
        // prefix. These events skip the Disabled check and both Match calls.
        if (infoElem.ElementFilters[InternalStr.Event].Filter.StartsWith("last")) {
          IdKeyedCollectionOfElements<ElementEvent> lastEvents = equipment.GetLastEvents(20);
          foreach (ElementEvent elem in lastEvents) {
            result.EnsureGroupSubgroupTypeEntriesExists(elem);
            result.AddElem(elem);
          }
        } else {
          foreach (ElementEvent elem in equipment.TableEvent) {
            if (!elem.Disabled) {
              result.EnsureGroupSubgroupTypeEntriesExists(elem);

              if (infoElem.Match(elem)) {                                 //filter main filters
                if (infoElem.ElementFilters[InternalStr.Event].Match(elem)) {  //filter collection filters
                  result.AddElem(elem);
                }
              }
            }
          }
        }
      }
      if (infoElem.ElementFilters.ContainsKey(InternalStr.Data)) {
        foreach (ElementData elem in equipment.TableData) {
          if (!elem.Disabled) {
            result.EnsureGroupSubgroupTypeEntriesExists(elem);

            if (infoElem.Match(elem)) {                                 //filter main filters
              // Same "summary" rule as descriptions, using DataIdsToDisplayInSummary.
              if (infoElem.ElementFilters[InternalStr.Data].Filter == "summary") {
                if (!equipment.DataIdsToDisplayInSummary.Contains(elem.Id)) {
                  continue;
                }
              } else {
                if (!infoElem.ElementFilters[InternalStr.Data].Match(elem)) {  //filter collection filters
                  continue;
                }
              }

              result.AddElem(elem);
            }
          }
        }
      }
      // Config and control elements have no keyword filters: only the general and then the
      // per-type Match.
      if (infoElem.ElementFilters.ContainsKey(InternalStr.Config)) {
        foreach (ElementConfig elem in equipment.TableConfig) {
          if (!elem.Disabled) {
            result.EnsureGroupSubgroupTypeEntriesExists(elem);

            if (infoElem.Match(elem)) {                                 //filter main filters
              if (infoElem.ElementFilters[InternalStr.Config].Match(elem)) {  //filter collection filters
                result.AddElem(elem);
              }
            }
          }
        }
      }
      if (infoElem.ElementFilters.ContainsKey(InternalStr.Control)) {
        foreach (ElementControl elem in equipment.TableControl) {
          if (!elem.Disabled) {
            result.EnsureGroupSubgroupTypeEntriesExists(elem);

            if (infoElem.Match(elem)) {                                 //filter main filters
              if (infoElem.ElementFilters[InternalStr.Control].Match(elem)) {  //filter collection filters
                result.AddElem(elem);
              }
            }
          }
        }
      }
      return result;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendJsonBaseEqu(StringBuilder str, Equipment equ, RequestInfo requestInfo, bool withDetail, OrderByOptions order) {

      Js(str, "type", equ.StdInfo.TagName);
      str.Append(", "); Js(str, "id", equ.Id);
      str.Append(", "); Js(str, "parent", equ.ParentPath);

      str.Append(", "); Js(str, "status", SomeEnum.StatusToString(equ.Status).Str);
      if (equ.Status == SomeEnum.Status.Alarms) {
        str.Append(", "); Js(str, "severityType", SomeEnum.SeverityTypeToString(equ.MyAlarmSeverityType).Str);
        str.Append(", "); Js(str, "severityLevel", equ.MyAlarmSeverityLevel.ToString(CultureInfo.InvariantCulture));
      }

      str.Append(", "); Js(str, "name", equ.StdInfo.DisplayName.Str);

      str.Append(", "); Js(str, "level", equ.MyLevel.ToString(CultureInfo.InvariantCulture));
      // schematic_url is written only when the query has that key and a non-empty URL comes back.
      if (requestInfo.Hash.ContainsKey("schematic_url")) {
        string url = HtmlV2Site.GetUrlForIframeSchematic(equ);
        if (!string.IsNullOrEmpty(url)) {
          str.Append(", "); Js(str, "schematic_url", url);
        }
      }
      // With detail, the shape is "count", then
      // "groups":[{group,count,"subGroups":[{subGroup,count, per-type arrays}]}]. The first and
      // first2 flags put ", " before every entry but the first. Group and subgroup names are
      // written as given.
      if (withDetail) {
        SortedK3CollOfElementNameGroupSubGroup dic = GroupByGroupSubGroupTypeAndFilter(equ, requestInfo.InfoFilteringElem);
        str.Append(", \"count\":" + dic.CountElem + ", \"groups\":[\r\n");
        bool first = true;
        foreach (IStrPtr group in dic.Keys) {
          if (!first)
            str.Append(", ");
          SortedK2CollOfElementNameGroupSubGroup subGroups = dic[group];
          str.Append("{\"group\":\"" + group.Str + "\", \"count\":" + subGroups.CountElem);
          str.Append(", \"subGroups\":[\r\n");
          bool first2 = true;
          foreach (IStrPtr groSub in subGroups.Keys) {
            if (!first2)
              str.Append(", ");
            SortedK1CollOfElementNameGroupSubGroup types = subGroups[groSub];
            str.Append("{\"subGroup\":\"" + groSub.Str + "\", \"count\":" + types.CountElem);

            // The arrays always come in this order: descriptions, alarms, events, datas, configs,
            // controls. A type that is absent or has an empty list writes nothing.
            if (types.ContainsKey(InternalStr.Description))
              AppendJsonArray("descriptions", str, types[InternalStr.Description], requestInfo);
            if (types.ContainsKey(InternalStr.Alarm))
              AppendJsonArray("alarms", str, types[InternalStr.Alarm], requestInfo);
            if (types.ContainsKey(InternalStr.Event))
              AppendJsonArray("events", str, types[InternalStr.Event], requestInfo);
            if (types.ContainsKey(InternalStr.Data))
              AppendJsonArray("datas", str, types[InternalStr.Data], requestInfo);
            if (types.ContainsKey(InternalStr.Config))
              AppendJsonArray("configs", str, types[InternalStr.Config], requestInfo);
            if (types.ContainsKey(InternalStr.Control))
              AppendJsonArray("controls", str, types[InternalStr.Control], requestInfo);
            first2 = false;
            str.Append("}");
          }
          str.Append("]");
          first = false;
          str.Append("}");
        }
        str.Append("]");
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AppendJsonArray(string name, StringBuilder str, List<IElementNameGroupSubGroup> list, RequestInfo requestInfo) {
      if (list.Count > 0) {
        str.Append(", \"" + name + "\":[\r\n");
        for (int i = 0; i < list.Count; i++) {
          list[i].AppendJson(str, requestInfo);
          if (i < list.Count - 1)
            str.Append(", ");
          str.Append("\r\n");
        }
        str.Append("]");
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendEquipmentsJson(ref StringBuilder strB, RequestInfo requestInfo, OrderByOptions order) {
      strB.Append("[\r\n");
      List<Equipment> equs= new List<Equipment>();
      CollOfElementNameGroupSubGroup.FilterAllEquipmentWithParameters(CompasGlobals.Site, requestInfo.InfoFilteringEqu, equs);
      if (requestInfo.Hash.ContainsKey("all_equ_notable")) {
        var all = new List<Equipment>();
        CollOfElementNameGroupSubGroup.AddEquipmentRecursive(CompasGlobals.Site, all);
        for (int i = 0; i < all.Count; i++) {
          strB.Append("{");
          AppendJsonBaseEqu(strB, all[i], requestInfo, equs.Contains(all[i]), order);
          // Objects are closed with "}," except the last, so the array never ends with a trailing
          // comma.
          if (i < all.Count - 1)
            strB.Append("},");
          else
            strB.Append("}");
          strB.Append("\r\n");
        }
      } else {
        for (int i = 0; i < equs.Count; i++) {
          strB.Append("{");
          AppendJsonBaseEqu(strB, equs[i], requestInfo, true, order);
          if (i < equs.Count - 1)
            strB.Append("},");
          else
            strB.Append("}");
          strB.Append("\r\n");
        }
      }

      strB.Append("]");
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendIcons(ref StringBuilder strB) {
      // Writes a JSON array of the cached icon file names, each quoted as given.
      strB.Append("[\r\n");
      var fileList = EmbeddedRessourcesCached.IconFiles;
      for (int i = 0; i < fileList.Count; i++) {
        if (i > 0)
          strB.Append(", \r\n");
        strB.Append("\"" + fileList[i] + "\"");
      }
      strB.Append("]");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateUnitsWithSpecialRules(Dictionary<Unit, AxisMinMax> units, float min, float max, ElementData theElementData) {
      if (theElementData.DataType == InternalDataTypes.Temperature) {
        // The range always includes 0 to 25. For example, 18 to 22 becomes 0 to 25, and 18 to 30
        // becomes 0 to 30.
        units[theElementData.Unit].UpdateWith(Math.Min(0f, min), Math.Max(25f, max));
        return;
      }
      if (theElementData.DataType == InternalDataTypes.RelativeHumidity) {
        // The range always includes 0 to 100, so 40 to 60 becomes 0 to 100.
        units[theElementData.Unit].UpdateWith(Math.Min(0f, min), Math.Max(100f, max));
        return;
      }
      if (theElementData.DataType == InternalDataTypes.Binary) {
        units[theElementData.Unit].UpdateWith(0f, 1f);
        return;
      }
      if (theElementData.DataType == InternalDataTypes.Voltage60) {
        // Narrow ranges get 5 on each side: 228 to 231 (diff 3) becomes 223 to 236. A diff of 10
        // or more is used unchanged.
        float diff = max - min;
        if (diff < 10f) {
          units[theElementData.Unit].UpdateWith(min - 5f, max + 5f);
          return;
        }
        units[theElementData.Unit].UpdateWith(min, max);
        return;
      }
      // Checked after the data type rules, so it only covers Watt data that matched none of them.
      // A diff under 100 gets 50 on each side: 400 to 450 becomes 350 to 500.
      if (theElementData.Unit == Unit.Watt) {
        float diff = max - min;
        if (diff < 100f) {
          units[theElementData.Unit].UpdateWith(min - 50f, max + 50f);
          return;
        }
        units[theElementData.Unit].UpdateWith(min, max);
        return;
      }
      units[theElementData.Unit].UpdateWith(min, max);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendRecordsJson(ref StringBuilder strB, RequestInfo requestInfo) {
      if (requestInfo.Hash["path"] == null) {
        // With no path, a default path and period "second" are added to the request's own hash
        // before reading.
        requestInfo.Hash.Add("path", "/site/1/data_record_table/31"); //generate
        requestInfo.Hash.Add("period", "second");
      }

      string period = "";
      string[] paths = null;

      // If period is missing or unknown, no branch below matches, and each series is written with
      // an empty data array.
      if (requestInfo.Hash["period"] != null)
        period = (string)requestInfo.Hash["period"];

      if (requestInfo.Hash["path"] != null)
        paths = ((string)requestInfo.Hash["path"]).Split('-');

      if (paths == null || paths.Length == 0)
        return;

      strB.Append("[[");
      // Only a single-path request gets the extra Min and Max companion series.
      bool bIsFirstElement = paths.Length <= 1;
      bool firstSeries = true;

      Dictionary<Unit, AxisMinMax> axis = new Dictionary<Unit, AxisMinMax>();
      List<ChartInfo> chartInfos = new List<ChartInfo>();

      for (int j = 0; j < paths.Length; j++) {
        string path = paths[j];

        // A path like "/site/name..." (a letter after "/site/") is made absolute with the site
        // path. "/site/1/..." is left unchanged.
        if (path.StartsWith("/site/") && path.Length > 6 && Char.IsLetter(path[6])) {
          paths[j] = paths[j].Replace("/site", CompasGlobals.Site.GetAbolutePath());
        }

        ElementData theElementData = CompasGlobals.Site.GetElementDataRecord(paths[j]);
        // A path with no data element or no record writes nothing. The firstSeries comma rule
        // keeps the JSON valid when this happens.
        if (theElementData == null) {
          continue;
        }
        ElementDataRecord theElementDataRecord = theElementData.TheElementDataRecord;
        if (theElementDataRecord == null) {
          continue;
        }

        DateValMinMaxOptimisedCopy copyElementDataRecords = null;
        StringBuilder strBLabelMin = new StringBuilder();
        StringBuilder strBLabelMax = new StringBuilder();
        // Axis ids follow the order units first appear: the first unit gets 1, the next new unit
        // 2, and so on.
        if (!axis.ContainsKey(theElementData.Unit))
          axis.Add(theElementData.Unit, new AxisMinMax(axis.Count + 1));

        // The comma goes before every series written but the first, so a skipped path (null
        // element or record) leaves none.
        if (!firstSeries)
          strB.Append(",");
        firstSeries = false;

        string unit = "";
        if (!theElementData.HasNoUnit) {
          unit = "(" + SomeEnum.UnitToString(theElementData.Unit) + ")";
        }
        string labelSubGroup = "";
        // With "labelsubgroup" in the query, the label starts with the subgroup translated into
        // the request language.
        if (requestInfo.Hash.ContainsKey("labelsubgroup")) { labelSubGroup = theElementData.SubgroupPtr.Translate(requestInfo.Lang) + " - "; }
        strB.Append("{\"label\":\"" + labelSubGroup + theElementData.NamePtr.Str + unit + "\", \"data\":[");



        if (period == "delta") {
          if (theElementData.TheElementDataRecord.DeltaDataRecord != null) {
            // The delta record writes its own points and returns the ChartInfo used for the date
            // range and axis. The read time, in tick-count milliseconds, goes to the debug
            // strings.
            int ticksStart = TimeMgr.CachedTickCount;

            ChartInfo chartInfo = theElementData.TheElementDataRecord.DeltaDataRecord.AppendToStringBuilderJsonAndGetInfo(strB, 400);
            UpdateUnitsWithSpecialRules(axis, chartInfo.MinValue, chartInfo.MaxValue, theElementData);
            chartInfos.Add(chartInfo);

            int ticksStop = TimeMgr.CachedTickCount - ticksStart;
            CompasGlobals.Debug.DebugStrings.AddString("delta_log_read_duration:" + ticksStop + "ms");
          }

        } else {
          if (period == "second") {
            // Dates are built backwards from now, one second apart. A 3-value array gets now-3s,
            // now-2s and now-1s.
            float[] recordArray = theElementData.TheElementDataRecord.GetArrayLastSeconds();
            copyElementDataRecords = new DateValMinMaxOptimisedCopy(recordArray.Length, false, false);
            DateTime current = TimeMgr.CachedNow;
            for (int k = 0; k < recordArray.Length; k++) {
              copyElementDataRecords.Dates.Add(current.AddSeconds((-recordArray.Length + k)));
              copyElementDataRecords.Values.AddS(recordArray[k]);
            }
          } else if (period == "minute") {
            copyElementDataRecords = theElementData.TheElementDataRecord.LastMinutes.AsOptimisedCopy(); //minutes
          } else if (period == "hour") {
            copyElementDataRecords = theElementData.TheElementDataRecord.LastHours.AsOptimisedCopy(); //hours
          } else if (period == "day") {
            copyElementDataRecords = theElementData.TheElementDataRecord.LastDays.AsOptimisedCopy(); //day
          }

          #region add values and consider min and max values
          // Each point is [ms since 1970, value with two decimals]. When min or max arrays exist,
          // matching points are collected in separate builders for the companion series.
          if (copyElementDataRecords != null && copyElementDataRecords.Size != 0) {
            chartInfos.Add(copyElementDataRecords.GetChartInfo());
            strB.EnsureCapacity(500 + copyElementDataRecords.Size * 10);
            int size = copyElementDataRecords.Size;
            for (int i = 0; i < size; i++) {
              if (i != 0)
                strB.Append(",");
              strB.Append("[" + ToDateTimeTickJavascript(copyElementDataRecords.Dates[i]) + "," + copyElementDataRecords.Values[i].ToString("F2", Strings.StringMgr.TheNumberFormat) + "]");
              //cache min if available
              if (copyElementDataRecords.ValuesMin != null) {
                strBLabelMin.EnsureCapacity(size*20);
                if (i != 0)
                  strBLabelMin.Append(",");
                strBLabelMin.Append("[" + ToDateTimeTickJavascript(copyElementDataRecords.Dates[i]) + "," + copyElementDataRecords.ValuesMin[i].ToString("F2", Strings.StringMgr.TheNumberFormat) + "]");
              }
              if (copyElementDataRecords.ValuesMax != null) {
                strBLabelMax.EnsureCapacity(size*20);
                if (i != 0)
                  strBLabelMax.Append(",");
                strBLabelMax.Append("[" + ToDateTimeTickJavascript(copyElementDataRecords.Dates[i]) + "," + copyElementDataRecords.ValuesMax[i].ToString("F2", Strings.StringMgr.TheNumberFormat) + "]");
              }
            }
            // The unit's axis is widened with the overall minimum and maximum of this record.
            UpdateUnitsWithSpecialRules(axis, copyElementDataRecords.MinOffAll, copyElementDataRecords.MaxOffAll, theElementData);
          }
          #endregion
        }
        int id = axis[theElementData.Unit].Id;
        // Closes the data array and ties the series to its unit's axis.
        strB.Append("],\"yaxis\":" + id + "}");

        if (bIsFirstElement) {
          if (copyElementDataRecords != null && copyElementDataRecords.ValuesMin != null) {
            // The companion series reuse the main series' axis id, and their label is the element
            // name plus " (Min)" or " (Max)".
            strB.Append(",{\"label\":\"" + theElementData.NamePtr.Str + " (Min)\", \"data\":[" + strBLabelMin + "],\"yaxis\":" + id + "}");
          }
          if (copyElementDataRecords != null && copyElementDataRecords.ValuesMax != null) {
            strB.Append(",{\"label\":\"" + theElementData.NamePtr.Str + " (Max)\", \"data\":[" + strBLabelMax + "],\"yaxis\":" + id + "}");
          }
        }
      }

      // Ends the series array. The options object follows as the second item of the outer array.
      strB.Append("],");

      // The earliest and latest dates across all ChartInfos form the x pan range. With none
      // collected, minDate stays MaxValue and maxDate MinValue, so the range is written reversed.
      DateTime minDate = DateTime.MaxValue;
      DateTime maxDate = DateTime.MinValue;
      foreach (ChartInfo chartInfo in chartInfos) {
        if (chartInfo.MinDate < minDate) {
          minDate = chartInfo.MinDate;
        }
        if (chartInfo.MaxDate > maxDate) {
          maxDate = chartInfo.MaxDate;
        }
      }

      string minDatetickJs = ToDateTimeTickJavascript(minDate);
      string maxDatetickJs = ToDateTimeTickJavascript(maxDate);
      string dateInterval = minDatetickJs + ", " + maxDatetickJs;


      strB.Append("{\"options\":{\"grid\":{\"hoverable\": true,\"clickable\": true, \"backgroundColor\": { \"colors\": [\"#D1D1D1\", \"#7A7A7A\"] }},");
      // The x axis is in time mode, and its pan range is the date interval found above.
      strB.Append("\"lines\": {\"show\": true}, \"points\": {\"show\": true}, \"xaxis\": {\"mode\" : \"time\",\"ticks\": 5,\"zoomRange\":[1000, 60480000000], \"panRange\": [" + dateInterval + "]},");
      strB.Append("\"yaxis\": {\"zoomRange\": false, \"panRange\": false},\"yaxes\":[");
      // One y axis per unit. The Id 1 axis goes on the left with no leading comma, and every other
      // axis goes on the right after a comma. The comma placement relies on the Id 1 axis being
      // written first.
      foreach (Unit unit in axis.Keys) {
        // An axis whose unit received no UpdateWith call still holds Single.MaxValue/MinValue
        // here, and is written around 0.
        int min = axis[unit].Min <= axis[unit].Max ? (int)Math.Floor(axis[unit].Min) : 0;
        int max = axis[unit].Min <= axis[unit].Max ? (int)Math.Ceiling(axis[unit].Max) : 0;
        // Pads the axis by a tenth of its integer span plus one. Min 18 and max 25 give 1, so 17
        // to 26. Min 0 and max 100 give 11, so -11 to 111.
        int plusminus = (max - min) / 10 + 1;
        int min2 = min - plusminus;
        int max2 = max + plusminus;
        if (axis[unit].Id == 1) {
          strB.Append("{\"position\": \"left\", \"color\": \"gray\", \"axisLabel\" : \"" + SomeEnum.UnitToString(unit) + "\", \"min\":" + min2 + ",\"max\":" + max2 + "}");
          continue;
        }
        strB.Append(",");
        strB.Append("{\"position\": \"right\", \"color\": \"gray\", \"axisLabel\" : \"" + SomeEnum.UnitToString(unit) + "\", \"min\":" + min2 + ",\"max\":" + max2 + "}");
      }
      strB.Append("],\"zoom\":{\"interactive\":\"true\"},\"pan\":{\"interactive\":\"true\"}}}");

      strB.Append("]");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToDateTimeTickJavascript(DateTime dateTime) {
      // Converts ticks to milliseconds (10000 ticks each) since 1970. The "#" format writes an
      // empty string for a result of exactly 0.
      return ((dateTime.Ticks - Ticks1970) / 10000).ToString("#");
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendRecordsJsonFile(ref StringBuilder strB, RequestInfo info) {
      AppendRecordsJson(ref strB, info);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendActiveAlarmsJsonFile(ref StringBuilder strB, RequestInfo info) {
      AppendActiveAlarms(ref strB);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendEquipmentsJsonFile(ref StringBuilder strB, RequestInfo info) {
      AppendEquipmentsJson(ref strB, info, OrderByOptions.None);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendElementsByEquGroupSubgroupTypeJsonFile(ref StringBuilder strB, RequestInfo info) {
      AppendEquipmentsJson(ref strB, info, OrderByOptions.EquGroupSubgroupType);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AppendIconsJsonFile(ref StringBuilder strB, RequestInfo info) {
      AppendIcons(ref strB);
    }
  }
}
