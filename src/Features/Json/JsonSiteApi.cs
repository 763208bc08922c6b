/*
 * Serves the site's equipment tree as JSON, both over HTTP routes and through two MQTT helper
 * methods. RegisterContent binds each route to a handler, and every handler reads the shared
 * CompasGlobals.Site. The handlers either execute set requests, read values by path, or build JSON
 * text by hand in StringBuilders. Equipment listings flow from AppendEquipmentsJson to
 * AppendJsonBaseEqu, which calls one of the two GroupBy methods and then AppendJsonArray, where
 * each element writes its own JSON. GetRecordsJson builds a chart payload with one series per
 * path, one y axis per unit and a time pan range.
 */
using ZalmeMex.Abstractions;
using ZalmeMex.Collections;
using ZalmeMex.CustLibs.jsonCF;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Html;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Features.WebSrv.RouteInfo;
using ZalmeMex.Helpers;
using ZalmeMex.WebSrv.Content.HtmlV2;
using ZalmeMex.Monitoring;
using ZalmeMex.Optimization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using InfoFilteringElem = ZalmeMex.WebSrv.InfoFilteringElem;

#pragma warning disable CA1859
#pragma warning disable CS8321
#pragma warning disable CS8618
#pragma warning disable CS1591

namespace ZalmeMex.Features.Json
{
    /// <summary>
    /// Feature whose handlers all work on CompasGlobals.Site. The route documentation comes from
    /// the RouteInfo methods, and the JSON writers are static so GetData can reuse them outside an
    /// HTTP request.
    /// </summary>
    public class JsonSiteApi : CompasFeature, IGenerateContent
    {
        public override string FeatureDescription()
        {
            return "Generic Json API";
        }

        /// <summary>
        /// Registers two families of routes. Legacy root names end in .json, and newer names sit
        /// under /ws/site. The records, active alarm and equipment names on both sides share the
        /// same handlers. Only the records routes are registered as low priority, and only
        /// equipments, set and get carry schema documentation. Every route requires the Basic
        /// authentication level.
        /// </summary>
        public void RegisterContent()
        {
            AddRoute(HttpRoute.Get("", "records.json", AuthLevel.Basic).InLowPriority(), GetRecordsJson);
            AddRoute(HttpRoute.Get("", "active_alarms.json", AuthLevel.Basic), GetActiveAlarms);
            AddRoute(HttpRoute.Get("", "equipments.json", AuthLevel.Basic), GetEquipments);
            AddRoute(HttpRoute.Get("", "system.json", AuthLevel.Basic), GetGenericSystem);
            AddRoute(HttpRoute.Get("", "elementsByEquGroupSubgroupType.json", AuthLevel.Basic), GetElementsByEquGroupSubgroupType);
            AddRoute(HttpRoute.Get("", "icons.json", AuthLevel.Basic), GetIcons);

            var prefix = "/ws/site";
            AddRoute(HttpRoute.Get(prefix, "records", AuthLevel.Basic).InLowPriority(), GetRecordsJson);
            AddRoute(HttpRoute.Get(prefix, "activeAlarms", AuthLevel.Basic), GetActiveAlarms);
            AddRoute(HttpRoute.Get(prefix, "equipments", AuthLevel.Basic), GetEquipments).WithInfo(RouteInfoEquipments);
            // The set, get and custom_objects routes are POST routes because their handlers read a
            // JSON body from httpReq.DataUtf8 rather than the query string.
            AddRoute(HttpRoute.Post(prefix, "set", AuthLevel.Basic), Set).WithInfo(RouteInfoSet);
            AddRoute(HttpRoute.Post(prefix, "get", AuthLevel.Basic), Get).WithInfo(RouteInfoGet);
            AddRoute(HttpRoute.Post(prefix, "custom_objects", AuthLevel.Basic), GetCustomObjects);
        }

        /// <summary>
        /// Builds the schema description for the POST get route. The request is an array of {key,
        /// path} objects. The response is an array of {key, status, value, value_num}, where
        /// value_num is optional and status is limited to the four codes listed.
        /// </summary>
        private OperationObjectInfo RouteInfoGet()
        {
            var info = OperationObjectInfo.Init("Site, Equipments and Elements", "Generic json interface to get multiple element values or attributes, based on ETSI ES-202-336 site structure")
                 .AddRequestBody("application/json", new SoArray("", "", new SoObject("", "", new List<SchemaObject>()
                     {
                         new SoString("key", "user defined uid/key"){ Required = true },
                         new SoString("path", "the 'etsi' path"){ Required = true },
                     })));

            return info.AddResponse(HttpStatusCode.OK, "application/json", new SoArray("", "", new SoObject("", "", new List<SchemaObject>()
            {
                    new SoString("key", "copy of the user defined uid/key"){ Required = true },
                    new SoString("status", "Information about the success of the get request"){ Required = true, EnumList=new List<object>
                    {
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.Ok),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.AccessDenied),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.NotFound),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.NeedLicense),
                    }},
                    new SoString("value", "the retrieved value"){ Required = true },
                    new SoNumber("value_num", "the value as number if applicable"){ Required = false },
            }))).AddResponseUnauthorizedHtml();
        }

        /// <summary>
        /// Builds the schema description for the POST set route. The request is an array of {key,
        /// path, value}, and the response pairs each key with one of the listed status codes.
        /// </summary>
        private OperationObjectInfo RouteInfoSet()
        {
            var info = OperationObjectInfo.Init("Site, Equipments and Elements", "Generic json interface to set multiple element values or attributes, based on ETSI ES-202-336 site structure")
                 .AddRequestBody("application/json", new SoArray("", "", new SoObject("", "", new List<SchemaObject>()
                     {
                         new SoString("key", "user defined uid/key"){ Required = true },
                         new SoString("path", "the 'etsi' path"){ Required = true },
                         new SoString("value", "the value"){ Required = true },
                     })));

            return info.AddResponse(HttpStatusCode.OK, "application/json", new SoArray("", "", new SoObject("", "", new List<SchemaObject>()
            {
                    new SoString("key", "copy of the user defined uid/key"){ Required = true },
                    new SoString("status", "Information about the success of the get request"){ Required = true, EnumList=new List<object>
                    {
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.Ok),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.AccessDenied),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.BadArgument),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.CommandError),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.CommandExecuted),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.CommandExecuting),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.CommandCanceled),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.InvalidData),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.NotFound),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.NeedLicense),
                        SomeEnum.SetValueCodeToString(SomeEnum.SetValueCode.ReadOnlyVariable),
                    }},
            }))).AddResponseUnauthorizedHtml();
        }

        /// <summary>
        /// Executes each set element in order with the Mqtt originator and no HTTP request info,
        /// then returns a compact JSON array of {key, status}. Any exception, including one thrown
        /// by a null list, returns null for the whole batch. Requests that ran before the failure
        /// have already taken effect, even though their status lines are discarded.
        /// </summary>
        public string? MqttSet(List<SetElem> setElems)
        {
            try
            {
                var jsonlist = new List<JsonSimple>();

                foreach (var setElem in setElems)
                {
                    // Builds the request from the site path and the new value. Options are copied
                    // over afterwards, so they ride on the same request object that Execute
                    // receives.
                    var setApi = EquApi.SetRequest.FromApiPath(CompasGlobals.Site, setElem.path, setElem.value);
                    setApi.Originator = EquApi.RequestOriginator.Mqtt;
                    setApi.Options = setElem.options;
                    var setStatus = setApi.Execute(CompasGlobals);

                    var line = new JsonSimple();
                    line.Add("key", setElem.key);
                    line.Add("status", SomeEnum.SetValueCodeToString(setStatus));
                    jsonlist.Add(line);
                }

                return JsonSimple.GetStringBuilderFromList(jsonlist, false).ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Handles POST set. It deserializes the body as a list of SetElem and executes each
        /// element with the WebApi originator and the caller's request info. The reply is a line
        /// per element with key, status and, when present, info. An exception is logged and ends
        /// the loop, but the response is still 200 with the lines built so far. For example, if the
        /// third element throws, only two lines are returned, and a body that fails to parse yields
        /// the list built from no lines.
        /// </summary>
        private void Set(HttpReq httpReq)
        {
            var jsonlist = new List<JsonSimple>();

            try
            {
                using var reader = new JsonReader(httpReq.DataUtf8);
                var setElems = JsonDeserializer.Deserialize<List<SetElem>>(reader);

                foreach (var setElem in setElems)
                {
                    var setApi = EquApi.SetRequest.FromApiPath(CompasGlobals.Site, setElem.path, setElem.value);
                    setApi.Originator = EquApi.RequestOriginator.WebApi;
                    // Passes the HTTP request info into the set request so that Execute sees which
                    // caller made it.
                    setApi.HttpRequestInfo = httpReq.GetRequestInfo();
                    setApi.Options = setElem.options;
                    var setStatus = setApi.Execute(CompasGlobals);

                    var line = new JsonSimple();
                    line.Add("key", setElem.key);
                    line.Add("status", SomeEnum.SetValueCodeToString(setStatus));

                    // The info field is added only when the request filled it, so clients must
                    // treat it as optional.
                    if (setApi.Info != null)
                    {
                        line.Add("info", setApi.Info);
                    }

                    jsonlist.Add(line);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }

            // Status 200 is set even after an exception, so failures show up as missing lines
            // rather than as an HTTP error code.
            httpReq.TheResponse.ContentStrb = JsonSimple.GetStringBuilderFromList(jsonlist, true);
            httpReq.TheResponse.StatusCode = HttpStatusCode.OK;
        }

        /// <summary>
        /// Reads each path with the UserNoSecurity user id rather than a caller's id. A per-element
        /// try means one failing path is logged and skipped while the remaining paths are still
        /// returned. The outer catch covers the loop itself and the final serialization, and
        /// returns null after logging.
        /// </summary>
        public string? MqttGet(List<GetElem> getElems)
        {
            try
            {
                var jsonlist = new List<JsonSimple>();

                foreach (var getElem in getElems)
                {
                    try
                    {
                        // GetValue fills value through the ref parameter, and the returned code
                        // becomes the status text.
                        var value = "";
                        var getStatus = CompasGlobals.Site.GetValue(getElem.path, ref value, AuthenticationMgr.UserNoSecurity.Id);
                        var line = new JsonSimple();
                        line.Add("key", getElem.key);
                        line.Add("status", SomeEnum.SetValueCodeToString(getStatus));
                        line.Add("value", value);

                        // NaN is only a placeholder; value_num is written only when the parse
                        // succeeds, so non-numeric values such as text states produce no value_num
                        // field.
                        var tmpValue = float.NaN;

                        if (SomeFunctions.TryParseAndWriteFloat(value, ref tmpValue))
                        {
                            line.Add("value_num", tmpValue);
                        }

                        jsonlist.Add(line);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                    }
                }

                return JsonSimple.GetStringBuilderFromList(jsonlist, false).ToString();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// Handles POST get. It deserializes an array of {key, path} and reads each value with the
        /// id of the requesting user, so access checks apply per caller. Unlike MqttGet, there is
        /// no per-element try: one exception stops the loop, and the lines already built are still
        /// sent with status 200. For example, "12.5" gives value "12.5" and value_num 12.5.
        /// </summary>
        private void Get(HttpReq httpReq)
        {
            var jsonlist = new List<JsonSimple>();

            try
            {
                using var reader = new JsonReader(httpReq.DataUtf8);
                var getElems = JsonDeserializer.Deserialize<GetElem[]>(reader);

                foreach (var getElem in getElems)
                {
                    var value = "";
                    var getStatus = CompasGlobals.Site.GetValue(getElem.path, ref value, httpReq.GetRequestInfo().User.Id);
                    var line = new JsonSimple();
                    line.Add("key", getElem.key);
                    line.Add("status", SomeEnum.SetValueCodeToString(getStatus));
                    line.Add("value", value);

                    var tmpValue = float.NaN;

                    // Distinguishes three cases. The not-available marker gives an explicit null
                    // value_num, a numeric value gives a number, and any other text leaves
                    // value_num out entirely.
                    if (value == EntryHelper.NotAvailable)
                    {
                        line.Add("value_num", null);
                    }
                    else if (SomeFunctions.TryParseAndWriteFloat(value, ref tmpValue))
                    {
                        line.Add("value_num", tmpValue);
                    }

                    jsonlist.Add(line);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }

            httpReq.TheResponse.ContentStrb = JsonSimple.GetStringBuilderFromList(jsonlist, true);
            httpReq.TheResponse.StatusCode = HttpStatusCode.OK;
        }

        /// <summary>
        /// Handles POST custom_objects. From the body it finds the parent equipment and walks only
        /// its direct sub-equipment, keeping those whose TagName equals equ_type. For each match it
        /// emits an object mapping attributes[i] to the value resolved from rel_paths[i].
        /// attributes must be at least as long as rel_paths; otherwise indexing throws, the empty
        /// catch ends the loop, and the lines so far are returned with 200.
        /// </summary>
        private void GetCustomObjects(HttpReq httpReq)
        {
            var jsonlist = new List<JsonSimple>();

            try
            {
                using var reader = new JsonReader(httpReq.DataUtf8);
                var getObjInfo = JsonDeserializer.Deserialize<GetObjectsInfo>(reader);

                var equ = CompasGlobals.Site.GetEquipment(getObjInfo.parent_path);
                // Iterates over an array copy of the sub-equipment list, so changes to the live
                // list during the loop cannot disturb enumeration.
                var equsCopy = equ.ListOfSubEquipment.ToArray();
                // Each relative path is parsed once into a TypeIdTxt and reused for every matching
                // equipment.
                var types = new TypeIdTxt[getObjInfo.rel_paths.Length];

                for (var i = 0; i < getObjInfo.rel_paths.Length; i++)
                {
                    var theType = new TypeIdTxt(getObjInfo.rel_paths[i]);
                    types[i] = theType;
                }

                foreach (var theEqu in equsCopy)
                {
                    // The comparison is exact and case-sensitive, so an equ_type that differs from
                    // TagName only in case matches nothing.
                    if (theEqu.StdInfo.TagName != getObjInfo.equ_type)
                    {
                        continue;
                    }

                    var line = new JsonSimple();

                    for (var i = 0; i < types.Length; i++)
                    {
                        line.Add(getObjInfo.attributes[i], types[i].GetForEqu(theEqu));
                    }

                    jsonlist.Add(line);
                }
            }
            catch
            {
            }

            httpReq.TheResponse.ContentStrb = JsonSimple.GetStringBuilderFromList(jsonlist, true);
            httpReq.TheResponse.StatusCode = HttpStatusCode.OK;
        }

        /// <summary>
        /// Body item for the get route and the MqttGet helper. The field names match the JSON
        /// property names key and path documented in RouteInfoGet.
        /// </summary>
        public class GetElem
        {
            public string key;
            public string path;
        }

        /// <summary>
        /// Body of the custom_objects route. attributes and rel_paths are parallel arrays: the
        /// output property name comes from the first, and the element address comes from the second
        /// at the same index.
        /// </summary>
        private class GetObjectsInfo
        {
            public string parent_path;
            public string equ_type;
            public string name;
            public string[] attributes;
            public string[] rel_paths;
        }

        /// <summary>
        /// Parses a relative element path of the form kind/id/subtype and later resolves it against
        /// an equipment. For example, "/config/7/group" loses its leading slash, splits into
        /// ["config", "7", "group"], and yields Config, id 7, subtype Group. "data/5" yields Data,
        /// id 5, subtype Value.
        /// </summary>
        public class TypeIdTxt
        {
            public EElemType ElemType;
            public uint ElemId;
            public EElemSubType ElemSubType;

            public TypeIdTxt(string relPath)
            {
                // Value is set before parsing so that paths with fewer than three segments, or
                // with an unrecognised third segment, read the element's value.
                ElemSubType = EElemSubType.Value;

                if (relPath.StartsWith("/"))
                {
                    relPath = relPath.Substring(1);
                }

                var split = relPath.Split('/');

                if (split.Length == 0)
                {
                    return;
                }

                var firstPart = split[0];

                // An unrecognised first segment leaves ElemType at its default, Unknown, for which
                // GetForEqu returns null. Status, SeverityType and SeverityLevel are parsed here,
                // but GetForEqu has no case for them and also returns null.
                switch (firstPart)
                {
                    case "description":
                        ElemType = EElemType.Description;
                        break;

                    case "alarm":
                        ElemType = EElemType.Alarm;
                        break;

                    case "data":
                        ElemType = EElemType.Data;
                        break;

                    case "data_record":
                        ElemType = EElemType.DataRecord;
                        break;

                    case "config":
                        ElemType = EElemType.Config;
                        break;

                    case "event":
                        ElemType = EElemType.Event;
                        break;

                    case "control":
                        ElemType = EElemType.Control;
                        break;

                    case "status":
                        ElemType = EElemType.Status;
                        break;

                    case "severity_type":
                        ElemType = EElemType.SeverityType;
                        break;

                    case "severity_level":
                        ElemType = EElemType.SeverityLevel;
                        break;

                    default:
                        break;
                }

                if (split.Length < 2)
                {
                    return;
                }

                // The id segment is parsed into ElemId by reference; all later lookups in
                // GetForEqu use this number.
                SomeFunctions.TryParseAndWriteUInt(split[1], ref ElemId);

                if (split.Length < 3)
                {
                    return;
                }

                // Only name and group change the subtype. Anything else, such as "data/5/unit",
                // returns with the subtype still Value.
                switch (split[2])
                {
                    case "name":
                        ElemSubType = EElemSubType.Name;
                        break;

                    case "group":
                        ElemSubType = EElemSubType.Group;
                        break;

                    default:
                        return;
                }
            }

            /// <summary>
            /// Maps the subtype to the element's name, group, subgroup or combined text. Value,
            /// ValueNum and Unit fall through and return null, so the callers handle Value before
            /// calling this method.
            /// </summary>
            public string? GetBaseSubType(IElementNameGroupSubGroup elem)
            {
                switch (ElemSubType)
                {
                    case EElemSubType.Name:
                        return elem.NamePtr.ValueString;

                    case EElemSubType.Group:
                        return elem.GroupPtr.ValueString;

                    case EElemSubType.SuGroup:
                        return elem.SubgroupPtr.ValueString;

                    case EElemSubType.GroupSubgroupName:
                        return elem.GroupSubgroupNameConcat;

                    default:
                        break;
                }

                return null;
            }

            /// <summary>
            /// Resolves the parsed address against one equipment. A null equipment, an id missing
            /// from the table, or a kind without a case all return null; Contains is checked first
            /// so a missing id never throws. Description, Data, DataRecord and Config return
            /// ValueString for the Value subtype. Alarm and Event go straight to GetBaseSubType, so
            /// the Value subtype yields null for them.
            /// </summary>
            public string? GetForEqu(Equipment? equ)
            {
                if (equ == null)
                {
                    return null;
                }

                switch (ElemType)
                {
                    case EElemType.Description:
                        if (equ.TableDescription.Contains(ElemId))
                        {
                            var elem = equ.TableDescription[ElemId];

                            if (ElemSubType == EElemSubType.Value)
                            {
                                return elem.ValueString;
                            }

                            return GetBaseSubType(elem);
                        }
                        break;

                    case EElemType.Alarm:
                        if (equ.TableAlarm.Contains(ElemId))
                        {
                            var elem = equ.TableAlarm[ElemId];
                            return GetBaseSubType(elem);
                        }
                        break;

                    case EElemType.Event:
                        if (equ.TableEvent.Contains(ElemId))
                        {
                            var elem = equ.TableEvent[ElemId];
                            return GetBaseSubType(elem);
                        }
                        break;

                    case EElemType.Data:
                    // DataRecord addresses are looked up in TableData with the same id, so
                    // "data/3" and "data_record/3" resolve to the same element.
                    case EElemType.DataRecord:
                        if (equ.TableData.Contains(ElemId))
                        {
                            var elem = equ.TableData[ElemId];

                            if (ElemSubType == EElemSubType.Value)
                            {
                                return elem.ValueString;
                            }

                            return GetBaseSubType(elem);
                        }
                        break;

                    case EElemType.Config:
                        if (equ.TableConfig.Contains(ElemId))
                        {
                            var elem = equ.TableConfig[ElemId];

                            if (ElemSubType == EElemSubType.Value)
                            {
                                return elem.ValueString;
                            }

                            return GetBaseSubType(elem);
                        }
                        break;

                    case EElemType.Control:
                        if (equ.TableControl.Contains(ElemId))
                        {
                            var elem = equ.TableControl[ElemId];

                            // For controls, the Value subtype uses the MyGetArgument delegate when
                            // it is set. Otherwise the code falls through to GetBaseSubType, which
                            // returns null for Value.
                            if (ElemSubType == EElemSubType.Value)
                            {
                                if (elem.MyGetArgument != null)
                                {
                                    return elem.MyGetArgument();
                                }
                            }

                            return GetBaseSubType(elem);
                        }
                        break;

                    default:
                        break;
                }

                return null;
            }

            /// <summary>
            /// Unknown is 0, the field default, which is what an unmatched first path segment
            /// leaves in ElemType.
            /// </summary>
            public enum EElemType : int
            {
                Unknown = 0,
                Description = 1,
                Alarm = 2,
                Event = 3,
                Data = 4,
                DataRecord = 5,
                Config = 6,
                Control = 7,
                Status = 8,
                SeverityType = 9,
                SeverityLevel = 10
            };

            /// <summary>
            /// Name is 0 and so is the field default; the constructor overrides it with Value
            /// before parsing.
            /// </summary>
            public enum EElemSubType : int
            {
                Name = 0,
                Group = 1,
                SuGroup = 2,
                GroupSubgroupName = 3,
                Value = 4,
                ValueNum = 5,
                Unit = 6
            }
        }

        /// <summary>
        /// Chosen per route: equipments.json and /ws/site/equipments pass None, and
        /// elementsByEquGroupSubgroupType.json passes EquGroupSubgroupType.
        /// </summary>
        public enum OrderByOptions : int
        {
            None = 0,
            EquGroupSubgroupType = 1
        }

        /// <summary>
        /// Running min and max for one y axis in GetRecordsJson, with one instance per unit; Id is
        /// the 1-based axis number. Min starts at float.MaxValue and Max at float.MinValue, the
        /// most negative finite float, so the first update sets both. Min greater than Max later
        /// means the axis never received data.
        /// </summary>
        public class AxisMinMax
        {
            public float Min;
            public float Max;
            public int Id;

            public AxisMinMax(int id)
            {
                Min = float.MaxValue;
                Max = float.MinValue;
                Id = id;
            }

            /// <summary>
            /// Only widens the range. For example, Min 3 and Max 8 updated with (5, 12) become Min
            /// 3 and Max 12.
            /// </summary>
            public void UpdateWith(float newMin, float newMax)
            {
                if (newMin < Min)
                {
                    Min = newMin;
                }

                if (newMax > Max)
                {
                    Max = newMax;
                }
            }
        }

        /// <summary>
        /// Writes a JSON array of the cached icon file names. This handler sets neither a status
        /// code nor a content type.
        /// </summary>
        private void GetIcons(HttpReq httpReq)
        {
            var strB = new StringBuilder();
            AppendIcons(ref strB);
            httpReq.TheResponse.ContentStrb = strB;
        }

        /// <summary>
        /// Looks up the equipment at the exact EquPath of the request. When its proxy implements
        /// ISysProxy, the reply is that system's JSON; otherwise it is the empty JsonSimple created
        /// first. The content type is set explicitly because the content is a raw builder.
        /// </summary>
        private void GetGenericSystem(HttpReq httpReq)
        {
            var json = new JsonSimple();
            var equPath = httpReq.GetRequestInfo().EquPath;
            var equ = CompasGlobals.Site.GetEquipmentByExactPath(equPath);

            if (equ != null && equ.Proxy is ISysProxy sysProxy)
            {
                json = SystemJsonGenerator.GetJsonFor(sysProxy, true);
            }

            httpReq.TheResponse.ContentStrb = json.GetStringBuilder(true);
            httpReq.TheResponse.StatusCode = HttpStatusCode.OK;
            httpReq.TheResponse.ContentType = "application/json";
        }

        /// <summary>
        /// Lists equipment with the None order option; AppendEquipmentsJson does all the work.
        /// </summary>
        private void GetEquipments(HttpReq httpReq)
        {
            var strB = new StringBuilder();
            AppendEquipmentsJson(ref strB, httpReq.GetRequestInfo(), OrderByOptions.None);
            httpReq.TheResponse.ContentStrb = strB;
        }

        /// <summary>
        /// Same listing as GetEquipments but with the EquGroupSubgroupType order option.
        /// </summary>
        private void GetElementsByEquGroupSubgroupType(HttpReq httpReq)
        {
            var strB = new StringBuilder();
            AppendEquipmentsJson(ref strB, httpReq.GetRequestInfo(), OrderByOptions.EquGroupSubgroupType);
            httpReq.TheResponse.ContentStrb = strB;
        }

        /// <summary>
        /// Collects every alarm that is on across the whole tree, starting at the site, and wraps
        /// each one as a JsonActiveAlarm. It hands the list to ContentObject, so serialization is
        /// left to the response. A parent's alarms come before those of its sub-equipment.
        /// </summary>
        private void GetActiveAlarms(HttpReq httpReq)
        {
            var allAlarms = new List<ElementAlarm>();
            AddActiveAlarmsRecursive(allAlarms, CompasGlobals.Site);

            var list = new List<JsonActiveAlarm>();

            foreach (var alm in allAlarms)
            {
                var jalm = JsonActiveAlarm.From(alm);
                list.Add(jalm);
            }

            httpReq.TheResponse.ContentObject = list;
        }

        /// <summary>
        /// Passes the shared globals and the feature name to the base class, then initialises the
        /// logger that the handlers use for exceptions.
        /// </summary>
        public JsonSiteApi(CompasGlobals compasMonitoringGlobals) : base(compasMonitoringGlobals, "Json Site Api", null)
        {
            InitLogger("JsonApi", 200);
        }

        /// <summary>
        /// Depth-first walk of the equipment tree. Each alarm table is enumerated under a lock on
        /// the table itself, so it is read while holding the same monitor as any other code that
        /// locks it. The sub-equipment list is enumerated without that lock, and the recursion
        /// depth equals the depth of the tree.
        /// </summary>
        private static void AddActiveAlarmsRecursive(List<ElementAlarm> list, Equipment equ)
        {
            lock (equ.TableAlarm)
            {
                foreach (var alm in equ.TableAlarm)
                {
                    if (alm.IsOn)
                    {
                        list.Add(alm);
                    }
                }
            }

            foreach (var subequ in equ.ListOfSubEquipment)
            {
                AddActiveAlarmsRecursive(list, subequ);
            }
        }

        #region Json Dynamic Site Output

        /// <summary>
        /// Writes "attribute": followed by the value escaped by Sanitize.JavaScriptStringEncode.
        /// The attribute name is written as given. None of the Js overloads write a separator, so
        /// callers add ", " between pairs.
        /// </summary>
        public static void Js(StringBuilder str, string attribute, string val)
        {
            str.Append("\"" + attribute + "\":");
            str.Append(Sanitize.JavaScriptStringEncode(val, true));
        }

        /// <summary>
        /// The numeric overloads append the number directly after the colon, unquoted.
        /// </summary>
        public static void Js(StringBuilder str, string attribute, uint val)
        {
            str.Append("\"" + attribute + "\":" + val);
        }

        public static void Js(StringBuilder str, string attribute, int val)
        {
            str.Append("\"" + attribute + "\":" + val);
        }

        /// <summary>
        /// Writes a JSON boolean literal in lowercase, with a space after the colon.
        /// </summary>
        public static void Js(StringBuilder str, string attribute, bool val)
        {
            if (val)
            {
                str.Append("\"" + attribute + "\": true");
            }
            else
            {
                str.Append("\"" + attribute + "\": false");
            }
        }

        /// <summary>
        /// Buckets the equipment's elements by kind for the flat output. A kind is processed only
        /// if its key is present in ElementFilters, and disabled elements are skipped. The general
        /// Match comes first, then the kind's own filter. When infoElem.Elements is false, buckets
        /// are created but no elements are added.
        /// </summary>
        private static SortedK1CollOfElementNameGroupSubGroup GroupByElementType(Equipment equipment, InfoFilteringElem infoElem)
        {
            var result = new SortedK1CollOfElementNameGroupSubGroup();

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Description))
            {
                foreach (var element in equipment.TableDescription)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    // The bucket for this element's kind is ensured before any filtering, so a
                    // requested kind is present even when none of its elements pass.
                    result.EnsureElemTypeEntriesExists(element);

                    if (infoElem.Match(element))
                    {
                        // The keyword summary replaces the kind's own filter: only elements marked
                        // InDashboard are kept, and the kind filter's Match is not called.
                        if (infoElem.ElementFilters[InternalStr.Description].Filter == "summary")
                        {
                            if (!element.InDashboard)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!infoElem.ElementFilters[InternalStr.Description].Match(element))
                            {
                                continue;
                            }
                        }

                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Alarm))
            {
                foreach (var element in equipment.TableAlarm)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    result.EnsureElemTypeEntriesExists(element);

                    if (infoElem.Match(element))
                    {
                        // For alarms the keyword is active instead: only alarms that are on pass,
                        // and the alarm filter's Match is skipped.
                        if (infoElem.ElementFilters[InternalStr.Alarm].Filter == "active")
                        {
                            if (!element.IsOn)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!infoElem.ElementFilters[InternalStr.Alarm].Match(element))
                            {
                                continue;
                            }
                        }

                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Event))
            {
                // Any event filter that starts with "last" takes the 20 latest events. These
                // bypass the Disabled check, the general Match and the event filter, and are added
                // in the order GetLastEvents returns them.
                if (infoElem.ElementFilters[InternalStr.Event].Filter.StartsWith("last"))
                {
                    var last = equipment.GetLastEvents(20);

                    foreach (var element in last)
                    {
                        result.EnsureElemTypeEntriesExists(element);

                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
                else
                {
                    foreach (var element in equipment.TableEvent)
                    {
                        if (element.Disabled)
                        {
                            continue;
                        }

                        result.EnsureElemTypeEntriesExists(element);

                        // Ordinary event filtering needs both the general Match and the event
                        // filter's Match.
                        if (infoElem.Match(element) && infoElem.ElementFilters[InternalStr.Event].Match(element))
                        {
                            if (infoElem.Elements)
                            {
                                result.AddElem(element);
                            }
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Data))
            {
                foreach (var element in equipment.TableData)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    result.EnsureElemTypeEntriesExists(element);

                    if (infoElem.Match(element))
                    {
                        if (infoElem.ElementFilters[InternalStr.Data].Filter == "summary")
                        {
                            if (!element.InDashboard)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!infoElem.ElementFilters[InternalStr.Data].Match(element))
                            {
                                continue;
                            }
                        }

                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Config))
            {
                foreach (var element in equipment.TableConfig)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    result.EnsureElemTypeEntriesExists(element);

                    // Config has no keyword form; both Match calls must pass.
                    if (infoElem.Match(element) && infoElem.ElementFilters[InternalStr.Config].Match(element))
                    {
                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Control))
            {
                foreach (var element in equipment.TableControl)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    result.EnsureElemTypeEntriesExists(element);

                    if (infoElem.Match(element))
                    {
                        // Unlike description and data, the summary keyword for controls adds to
                        // the control filter instead of replacing it: an element must be
                        // InDashboard and must also pass the control filter's Match.
                        if (infoElem.ElementFilters[InternalStr.Control].Filter == "summary")
                        {
                            if (!element.InDashboard)
                            {
                                continue;
                            }
                        }

                        if (infoElem.ElementFilters[InternalStr.Control].Match(element))
                        {
                            if (infoElem.Elements)
                            {
                                result.AddElem(element);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies exactly the same per-kind filters as GroupByElementType, but it files results in
        /// a three-level collection keyed by group, subgroup and element kind. AppendJsonBaseEqu
        /// reads this when grouping is GroupSubgroup. A change to the filter rules must be made in
        /// both methods to keep the two output formats consistent.
        /// </summary>
        private static SortedK3CollOfElementNameGroupSubGroup GroupByGroupSubGroupTypeAndFilter(Equipment equipment, InfoFilteringElem infoElem)
        {
            var result = new SortedK3CollOfElementNameGroupSubGroup();

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Description))
            {
                foreach (var element in equipment.TableDescription)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    // Ensuring the group, subgroup and kind entries before filtering is what lets
                    // groups with a count of 0 appear when only counts are requested.
                    result.EnsureGroupSubgroupTypeEntriesExists(element);

                    if (infoElem.Match(element))
                    {
                        if (infoElem.ElementFilters[InternalStr.Description].Filter == "summary")
                        {
                            if (!element.InDashboard)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!infoElem.ElementFilters[InternalStr.Description].Match(element))
                            {
                                continue;
                            }
                        }

                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Alarm))
            {
                foreach (var element in equipment.TableAlarm)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    result.EnsureGroupSubgroupTypeEntriesExists(element);

                    if (infoElem.Match(element))
                    {
                        if (infoElem.ElementFilters[InternalStr.Alarm].Filter == "active")
                        {
                            if (!element.IsOn)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!infoElem.ElementFilters[InternalStr.Alarm].Match(element))
                            {
                                continue;
                            }
                        }

                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Event))
            {
                if (infoElem.ElementFilters[InternalStr.Event].Filter.StartsWith("last"))
                {
                    var last = equipment.GetLastEvents(20);

                    foreach (var element in last)
                    {
                        result.EnsureGroupSubgroupTypeEntriesExists(element);

                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
                else
                {
                    foreach (var element in equipment.TableEvent)
                    {
                        if (element.Disabled)
                        {
                            continue;
                        }

                        result.EnsureGroupSubgroupTypeEntriesExists(element);

                        if (infoElem.Match(element) && infoElem.ElementFilters[InternalStr.Event].Match(element))
                        {
                            if (infoElem.Elements)
                            {
                                result.AddElem(element);
                            }
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Data))
            {
                foreach (var element in equipment.TableData)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    result.EnsureGroupSubgroupTypeEntriesExists(element);

                    if (infoElem.Match(element))
                    {
                        if (infoElem.ElementFilters[InternalStr.Data].Filter == "summary")
                        {
                            if (!element.InDashboard)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!infoElem.ElementFilters[InternalStr.Data].Match(element))
                            {
                                continue;
                            }
                        }

                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Config))
            {
                foreach (var element in equipment.TableConfig)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    result.EnsureGroupSubgroupTypeEntriesExists(element);

                    if (infoElem.Match(element) && infoElem.ElementFilters[InternalStr.Config].Match(element))
                    {
                        if (infoElem.Elements)
                        {
                            result.AddElem(element);
                        }
                    }
                }
            }

            if (infoElem.ElementFilters.ContainsKey(InternalStr.Control))
            {
                foreach (var element in equipment.TableControl)
                {
                    if (element.Disabled)
                    {
                        continue;
                    }

                    result.EnsureGroupSubgroupTypeEntriesExists(element);

                    if (infoElem.Match(element))
                    {
                        if (infoElem.ElementFilters[InternalStr.Control].Filter == "summary")
                        {
                            if (!element.InDashboard)
                            {
                                continue;
                            }
                        }

                        if (infoElem.ElementFilters[InternalStr.Control].Match(element))
                        {
                            if (infoElem.Elements)
                            {
                                result.AddElem(element);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Appends the optional descriptors from the equipment's proxy. Each is preceded by ", ",
        /// so at least one pair must already be written. Empty or null texts are left out, and a
        /// null equipment or proxy appends nothing.
        /// </summary>
        public static void AppendJsonEquShortDescription(StringBuilder str, Equipment? equ)
        {
            if (equ == null || equ.Proxy == null)
            {
                return;
            }

            var txt = equ.Proxy.DescriptionReference();

            if (!string.IsNullOrEmpty(txt))
            {
                str.Append(", ");
                // Every "//" in the reference is doubled before escaping; for example "a//b" is
                // written from "a////b".
                Js(str, "reference", txt.Replace("//", "////"));
            }

            var txt2 = equ.Proxy.DescriptionSerialNumber();

            if (!string.IsNullOrEmpty(txt2))
            {
                str.Append(", ");
                Js(str, "serial", txt2);
            }

            var txt3 = equ.Proxy.DescriptionPhase();

            if (!string.IsNullOrEmpty(txt3))
            {
                str.Append(", ");
                Js(str, "phase", txt3);
            }

            var txt4 = equ.Proxy.DescriptionAcGroup();

            if (!string.IsNullOrEmpty(txt4))
            {
                str.Append(", ");
                Js(str, "acgroup", txt4);
            }

            var txt5 = equ.Proxy.DescriptionDcLine();

            if (!string.IsNullOrEmpty(txt5))
            {
                str.Append(", ");
                Js(str, "dcline", txt5);
            }

            var txt6 = equ.Proxy.DescriptionViewModel();

            if (!string.IsNullOrEmpty(txt6))
            {
                str.Append(", ");
                Js(str, "model", txt6);
            }
        }

        /// <summary>
        /// Writes the body of one equipment object without its braces, which the caller adds. It
        /// always writes type, id, parent, status, name and level, and severity fields only for
        /// Alarms or Absent status. Optional extras depend on request flags. When withDetail is
        /// true, the elements follow, either nested by group and subgroup or flat by kind.
        /// </summary>
        private static void AppendJsonBaseEqu(StringBuilder str, Equipment equ, RequestInfo requestInfo, bool withDetail, OrderByOptions order)
        {
            Js(str, "type", equ.StdInfo.TagName);
            str.Append(", ");
            Js(str, "id", equ.Id);
            str.Append(", ");
            Js(str, "parent", equ.ParentPath);
            str.Append(", ");
            Js(str, "status", SomeEnum.StatusToString(equ.Status));

            if (equ.Status == SomeEnum.Status.Alarms || equ.Status == SomeEnum.Status.Absent)
            {
                str.Append(", ");
                Js(str, "severityType", SomeEnum.SeverityTypeToString(equ.MyAlarmSeverityType));
                str.Append(", ");
                // The severity level and the level are written as invariant-culture strings
                // through the string overload, so they appear as quoted JSON strings rather than
                // numbers.
                Js(str, "severityLevel", equ.MyAlarmSeverityLevel.ToString(CultureInfo.InvariantCulture));
            }

            str.Append(", ");
            // The display name is translated into the request language before it is escaped.
            Js(str, "name", StrPtr.Translate(equ.StdInfo.DisplayName, requestInfo.Lang));

            str.Append(", ");
            Js(str, "level", equ.MyLevel.ToString(CultureInfo.InvariantCulture));

            AppendJsonEquShortDescription(str, equ);

            // Only the presence of the query key is checked, so schematic_url=false still adds the
            // field. The field is also left out when no URL is available.
            if (requestInfo.Hash.ContainsKey("schematic_url"))
            {
                var schematicUrl = HtmlV2Site.GetUrlForIframeSchematic(equ);

                if (!string.IsNullOrEmpty(schematicUrl))
                {
                    str.Append(", ");
                    Js(str, "schematic_url", schematicUrl);
                }
            }

            if (requestInfo.Hash.ContainsKey("isystem") && equ.Proxy is ISysProxy sysProxy)
            {
                var jsonSimple = SystemJsonGenerator.GetJsonFor(sysProxy, true);
                // The system JSON is embedded as a nested object, not as an escaped string.
                str.Append(", \"isystem\":");
                jsonSimple.AppendOnStringBuilder(str, false);
            }

            if (requestInfo.ModbusInfo)
            {
                str.Append(", ");
                // The Modbus id is written through the int overload as an unquoted number.
                Js(str, "modbusDeviceId", (int)equ.ModbusId);
            }

            if (withDetail)
            {
                if (requestInfo.Grouping == RequestInfo.EElemGrouping.GroupSubgroup)
                {
                    var gSGSubType = GroupByGroupSubGroupTypeAndFilter(equ, requestInfo.InfoFilteringElem);

                    // The top-level count comes from the whole collection. Each group object then
                    // carries its own count and a subGroups array.
                    str.Append(", \"count\":" + gSGSubType.CountElem + ", \"groups\":[\r\n");
                    var isFirstGroup = true;

                    foreach (var group in gSGSubType.Keys)
                    {
                        var subGSGSubType = gSGSubType[group];

                        // Empty groups are skipped only when elements are being listed. With
                        // counts only, every ensured group still appears with count 0.
                        if (subGSGSubType.CountElem == 0 && requestInfo.InfoFilteringElem.Elements)
                        {
                            continue;
                        }

                        // The separator flag is cleared only after a group is written, so skipped
                        // groups never produce a stray leading comma.
                        if (!isFirstGroup)
                        {
                            str.Append(", ");
                        }

                        str.Append("{\"group\":\"" + group.Translate(requestInfo.Lang) + "\", \"count\":" + subGSGSubType.CountElem);
                        str.Append(", \"subGroups\":[\r\n");

                        var isFirstSubGroup = true;

                        // Subgroups are not filtered by count, so an empty subgroup inside a
                        // listed group still appears.
                        foreach (var subGroup in subGSGSubType.Keys)
                        {
                            if (!isFirstSubGroup)
                            {
                                str.Append(", ");
                            }

                            var items = subGSGSubType[subGroup];

                            str.Append("{\"subGroup\":\"" + subGroup.Translate(requestInfo.Lang) + "\", \"count\":" + items.CountElem);

                            // AppendJsonArray writes nothing for an empty list, so a subgroup
                            // object may carry only subGroup and count.
                            if (items.ContainsKey(InternalStr.Description))
                            {
                                AppendJsonArray("descriptions", str, items[InternalStr.Description], requestInfo);
                            }

                            if (items.ContainsKey(InternalStr.Alarm))
                            {
                                AppendJsonArray("alarms", str, items[InternalStr.Alarm], requestInfo);
                            }

                            if (items.ContainsKey(InternalStr.Event))
                            {
                                AppendJsonArray("events", str, items[InternalStr.Event], requestInfo);
                            }

                            if (items.ContainsKey(InternalStr.Data))
                            {
                                AppendJsonArray("datas", str, items[InternalStr.Data], requestInfo);
                            }

                            if (items.ContainsKey(InternalStr.Config))
                            {
                                AppendJsonArray("configs", str, items[InternalStr.Config], requestInfo);
                            }

                            if (items.ContainsKey(InternalStr.Control))
                            {
                                AppendJsonArray("controls", str, items[InternalStr.Control], requestInfo);
                            }

                            isFirstSubGroup = false;

                            str.Append("}");
                        }

                        str.Append("]");

                        isFirstGroup = false;

                        str.Append("}");
                    }

                    str.Append("]");
                }
                else
                {
                    // Flat form: each kind bucket becomes a plural array property on the equipment
                    // object, in the collection's key order. A kind with no matching elements
                    // writes nothing.
                    var elemType = GroupByElementType(equ, requestInfo.InfoFilteringElem);

                    foreach (var elemKvp in elemType)
                    {
                        if (elemKvp.Key == InternalStr.Description)
                        {
                            AppendJsonArray("descriptions", str, elemKvp.Value, requestInfo);
                        }
                        else if (elemKvp.Key == InternalStr.Alarm)
                        {
                            AppendJsonArray("alarms", str, elemKvp.Value, requestInfo);
                        }
                        else if (elemKvp.Key == InternalStr.Event)
                        {
                            AppendJsonArray("events", str, elemKvp.Value, requestInfo);
                        }
                        else if (elemKvp.Key == InternalStr.Data)
                        {
                            AppendJsonArray("datas", str, elemKvp.Value, requestInfo);
                        }
                        else if (elemKvp.Key == InternalStr.Config)
                        {
                            AppendJsonArray("configs", str, elemKvp.Value, requestInfo);
                        }
                        else if (elemKvp.Key == InternalStr.Control)
                        {
                            AppendJsonArray("controls", str, elemKvp.Value, requestInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes ", \"name\":[...]", so a pair must already precede it. An empty list writes
        /// nothing at all, leaving the property absent rather than []. Each element formats itself
        /// through AppendJson with the request info. Three items produce a, b and c separated by ",
        /// " and each followed by a line break.
        /// </summary>
        private static void AppendJsonArray(string name, StringBuilder str, List<IElementNameGroupSubGroup> list, RequestInfo requestInfo)
        {
            if (list.Count > 0)
            {
                str.Append(", \"" + name + "\":[\r\n");

                for (var i = 0; i < list.Count; i++)
                {
                    list[i].AppendJson(str, requestInfo);

                    if (i < list.Count - 1)
                    {
                        str.Append(", ");
                    }

                    str.Append("\r\n");
                }

                str.Append("]");
            }
        }

        #endregion Json Dynamic Site Output

        /// <summary>
        /// Builds the top-level equipment array. With all_equ_notable, every equipment in the tree
        /// is listed, but only those that pass the equipment filter get their element detail.
        /// Otherwise only the filtered equipment is listed, each with detail. Objects are separated
        /// by "}," and each one ends with a line break.
        /// </summary>
        private void AppendEquipmentsJson(ref StringBuilder strB, RequestInfo requestInfo, OrderByOptions order)
        {
            strB.Append("[\r\n");
            // HideSecret is set before any element writes itself, because AppendJson receives this
            // same requestInfo.
            requestInfo.HideSecret = CompasGlobals.CoreOptions.IsPasswordRecoveryDisabled;

            var filteredEquipmentList = new List<Equipment>();
            CollOfElementNameGroupSubGroup.FilterAllEquipmentWithParameters(CompasGlobals.Site, requestInfo.InfoFilteringEqu, filteredEquipmentList);

            if (requestInfo.Hash.ContainsKey("all_equ_notable"))
            {
                var all = new List<Equipment>();
                CollOfElementNameGroupSubGroup.AddEquipmentRecursive(CompasGlobals.Site, all);

                for (var i = 0; i < all.Count; i++)
                {
                    strB.Append("{");
                    // filteredEquipmentList.Contains is a linear search, so each of the equipment
                    // costs a scan of the filtered list.
                    AppendJsonBaseEqu(strB, all[i], requestInfo, filteredEquipmentList.Contains(all[i]), order);

                    if (i < all.Count - 1)
                    {
                        strB.Append("},");
                    }
                    else
                    {
                        strB.Append("}");
                    }

                    strB.Append("\r\n");
                }
            }
            else
            {
                for (var i = 0; i < filteredEquipmentList.Count; i++)
                {
                    strB.Append("{");
                    AppendJsonBaseEqu(strB, filteredEquipmentList[i], requestInfo, true, order);

                    if (i < filteredEquipmentList.Count - 1)
                    {
                        strB.Append("},");
                    }
                    else
                    {
                        strB.Append("}");
                    }

                    strB.Append("\r\n");
                }
            }

            strB.Append("]");
        }

        /// <summary>
        /// Writes the cached icon file names as a JSON array, each name quoted and separated by a
        /// comma and a line break. An empty cache yields [].
        /// </summary>
        private void AppendIcons(ref StringBuilder strB)
        {
            strB.Append("[\r\n");
            var iconList = EmbeddedRessourcesCached.IconFiles;

            for (var i = 0; i < iconList.Count; i++)
            {
                if (i > 0)
                {
                    strB.Append(", \r\n");
                }

                strB.Append("\"" + iconList[i] + "\"");
            }

            strB.Append("]");
        }

        /// <summary>
        /// Widens the axis for the element's unit using the series' overall min and max.
        /// Temperature widens to at least 0..25 and relative humidity to at least 0..100. Binary
        /// always contributes exactly 0..1. Voltage60 ranges narrower than 10 are padded by 5, so
        /// 52..54 becomes 47..59. Watt ranges narrower than 100 are padded by 50, so 200..250
        /// becomes 150..300. The data type rules are checked before the Watt unit rule. The
        /// dictionary must already hold the unit's entry.
        /// </summary>
        private void UpdateUnitsWithSpecialRules(Dictionary<SomeEnum.Unit, AxisMinMax> units, float min, float max, ElementData theElementData)
        {
            //specific rule for temperature/ humidity: 0-25/100
            if (theElementData.DataType == InternalDataTypes.Temperature)
            {
                units[theElementData.Unit].UpdateWith(Math.Min(0, min), Math.Max(25, max));
            }
            else if (theElementData.DataType == InternalDataTypes.RelativeHumidity)
            {
                units[theElementData.Unit].UpdateWith(Math.Min(0, min), Math.Max(100, max));
            }
            else if (theElementData.DataType == InternalDataTypes.Binary)
            {
                units[theElementData.Unit].UpdateWith(0, 1);
            }
            else if (theElementData.DataType == InternalDataTypes.Voltage60)
            {
                var delta = max - min;

                if (delta < 10)
                {
                    units[theElementData.Unit].UpdateWith(min - 5, max + 5);
                }
                else
                {
                    units[theElementData.Unit].UpdateWith(min, max);
                }
            }
            else if (theElementData.Unit == Unit.Watt)
            {
                var delta = max - min;

                if (delta < 100)
                {
                    units[theElementData.Unit].UpdateWith(min - 50, max + 50);
                }
                else
                {
                    units[theElementData.Unit].UpdateWith(min, max);
                }
            }
            else
            {
                units[theElementData.Unit].UpdateWith(min, max);
            }
        }

        /// <summary>
        /// Builds a bar-chart payload for one element's distribution record. The label optionally
        /// starts with the equipment name and id when label_equ is present. The data comes from the
        /// record's key-pair writer, and the bar width is the record's step, or 1 when there is no
        /// record. GetRecordsJson only calls this method when the record exists.
        /// </summary>
        private StringBuilder GetDistribution(ElementData theElementData, HttpReq httpReq)
        {
            var sb = new StringBuilder();
            var yAxesStr = "";
            if (!theElementData.HasNoUnit)
            {
                yAxesStr = " (" + SomeEnum.UnitToString(theElementData.Unit) + ")";
            }

            string name = "";
            if (httpReq.QueryHash["label_equ"] != null)
            {
                name = StrPtr.Translate(theElementData.Equip.StdInfo.DisplayName, httpReq.GetRequestInfo().Lang) + " (" + theElementData.Equip.Id.ToString(StringMgr.TheCultureInfo) + ") - ";
            }

            sb.Append("[[{\"label\":\"" + name + theElementData.GroupSubgroupNameConcatTranslatedForWeb(httpReq.GetRequestInfo().Lang) + yAxesStr + "\", \"data\":");

            var distributionDataRecord = theElementData.TheElementDataRecord.DistributionDataRecord;
            uint step = 1;

            if (distributionDataRecord != null)
            {
                distributionDataRecord.AppendJsonKeyPairArray(sb);
                step = distributionDataRecord.Step;
            }

            // The leading "}" closes the series object opened with the label, after the data has
            // been written.
            sb.Append("}],{\"options\":{\"bars\": { \"show\": true, \"barWidth\":" + step + ", \"align\":\"center\" }}}]");
            return sb;
        }

        /// <summary>
        /// Serves chart data for the records routes. The path query holds element record paths
        /// separated by '-', and period selects the source: delta, second, minute, hour, day or
        /// distribution. The reply is [[series...], {options}], with one y axis per distinct unit.
        /// Distribution requests are answered by GetDistribution for the first path that has a
        /// distribution record, or by {} when none does.
        /// </summary>
        private void GetRecordsJson(HttpReq httpReq)
        {
            bool useLabelEquipment = false;
            var sb = new StringBuilder();

            // With no path in the query, a fixed default record path is added together with the
            // second period, so the handler still returns a chart.
            if (httpReq.QueryHash["path"] == null)
            {
                httpReq.QueryHash.Add("path", "/site/1/data_record_table/31");
                httpReq.QueryHash.Add("period", "second");
            }

            var period = "";
            string[]? path = null;

            if (httpReq.QueryHash["period"] != null)
            {
                period = (string)httpReq.QueryHash["period"];
            }

            if (httpReq.QueryHash["path"] != null)
            {
                // Paths are split on '-', so "a-b" yields two series, and an individual path
                // cannot contain a dash.
                path = ((string)httpReq.QueryHash["path"]).Split('-');
            }

            if (httpReq.QueryHash["label_equ"] != null)
            {
                useLabelEquipment = true;
            }

            if (path == null || path.Length == 0)
            {
                httpReq.TheResponse.StatusCode = HttpStatusCode.BadRequest;
                return;
            }

            if (period == "distribution")
            {
                for (var i = 0; i < path.Length; i++)
                {
                    var theElementData = CompasGlobals.Site.GetElementDataRecord(path[i]);

                    if (theElementData != null && theElementData.TheElementDataRecord != null && theElementData.TheElementDataRecord.DistributionDataRecord != null)
                    {
                        httpReq.TheResponse.ContentStrb = GetDistribution(theElementData, httpReq);
                        return;
                    }
                }

                httpReq.TheResponse.ContentStrb = new StringBuilder("{}");
                return;
            }

            sb.Append("[[");


            // With a single path, extra min and max series are written for that path when its data
            // has them.
            var oneKpiOnly = path.Length <= 1;
            var yAxes = new Dictionary<SomeEnum.Unit, AxisMinMax>();
            var chartInfos = new List<ChartInfo>();

            for (var j = 0; j < path.Length; j++)
            {
                var pathIndividual = path[j];

                // A path whose segment after "/site/" starts with a letter, rather than an id,
                // gets "/site" replaced by the site's absolute path. For example,
                // "/site/energy_system/1/..." is rewritten, while "/site/1/..." is left as is.
                if (pathIndividual.StartsWith("/site/") && pathIndividual.Length > 6 && char.IsLetter(pathIndividual[6]))
                {
                    path[j] = path[j].Replace("/site", CompasGlobals.Site.GetAbsolutePath());
                }

                var theElementData = CompasGlobals.Site.GetElementDataRecord(path[j]);

                if (theElementData != null)
                {
                    var theElementDataRecord = theElementData.TheElementDataRecord;

                    if (theElementDataRecord != null)
                    {
                        DateValMinMaxOptimisedCopy? optimized = null;

                        var minSB = new StringBuilder();
                        var maxSB = new StringBuilder();

                        //unit mapping
                        if (!yAxes.ContainsKey(theElementData.Unit))
                        {
                            // Axis ids are handed out in order of the first appearance of each
                            // unit, starting at 1. If the first series is temperature and the
                            // second is in watts, they get axes 1 and 2.
                            yAxes.Add(theElementData.Unit, new AxisMinMax(yAxes.Count + 1));
                        }

                        // The builder starts with "[[" (length 2), so any greater length means a
                        // series has already been written and needs a comma first. Paths without
                        // element data or without a record write no series.
                        if (sb.Length > 2)
                        {
                            sb.Append(",");
                        }

                        var yAxesStr = "";
                        if (!theElementData.HasNoUnit)
                        {
                            yAxesStr = " (" + SomeEnum.UnitToString(theElementData.Unit) + ")";
                        }

                        string name = "";
                        if (useLabelEquipment)
                        {
                            name = StrPtr.Translate(theElementData.Equip.StdInfo.DisplayName, httpReq.GetRequestInfo().Lang) + " (" + theElementData.Equip.Id.ToString(StringMgr.TheCultureInfo) + ") - ";
                        }

                        sb.Append("{\"label\":\"" + name + theElementData.GroupSubgroupNameConcatTranslatedForWeb(httpReq.GetRequestInfo().Lang) + yAxesStr + "\", \"data\":[");

                        switch (period)
                        {
                            case "delta":
                                {
                                    if (theElementData.TheElementDataRecord.DeltaDataRecord != null)
                                    {
                                        // Delta data is used only when the record has a delta data
                                        // record; otherwise optimized stays null and the series is
                                        // written with empty data.
                                        optimized = theElementData.TheElementDataRecord.DeltaDataRecord.AsOptimisedCopy(400);
                                    }
                                    break;
                                }

                            case "second":
                                {
                                    // The k-th of n last-second values is stamped at the cached
                                    // now minus (n - k) seconds. With 3 values, the stamps are
                                    // now-3 s, now-2 s and now-1 s.
                                    var val = theElementData.TheElementDataRecord.GetArrayLastSeconds();
                                    optimized = new DateValMinMaxOptimisedCopy(val.Length, false);

                                    var time = TimeMgr.CachedNow;
                                    for (var k = 0; k < val.Length; k++)
                                    {
                                        var add = new DateAvMinMax
                                        {
                                            Time = time.AddSeconds(-val.Length + k),
                                            Average = val[k]
                                        };
                                        optimized.Values.AddS(add);
                                    }

                                    break;
                                }

                            case "minute":
                                {
                                    optimized = theElementData.TheElementDataRecord.LastMinutes.AsOptimisedCopy();
                                    break;
                                }

                            case "hour":
                                {
                                    optimized = theElementData.TheElementDataRecord.LastHours.AsOptimisedCopy();
                                    break;
                                }

                            case "day":
                                {
                                    optimized = theElementData.TheElementDataRecord.LastDays.AsOptimisedCopy();
                                    break;
                                }

                            // An unrecognised period leaves optimized null, so the label and axis
                            // are still written with an empty data array.
                            default:
                                break;
                        }

                        // Only non-empty data contributes to the time range and the axis range;
                        // empty series keep their axis at the initial inverted min and max.
                        if (optimized != null && optimized.Size != 0)
                        {
                            chartInfos.Add(optimized.GetChartInfo());

                            // Reserves room in advance, estimated at roughly 10 characters per
                            // point plus 500, to limit growth of the builder.
                            sb.EnsureCapacity(500 + optimized.Size * 10);
                            var format = theElementData.TheElementDataRecord.GetFormat();
                            // The min and max builders are filled only when the data carries min
                            // and max values; they are read back only for the single-path series
                            // below.
                            optimized.AppendJson(sb, format, optimized.HasMinMax ? minSB : null, optimized.HasMinMax ? maxSB : null);
                            UpdateUnitsWithSpecialRules(yAxes, optimized.MinOffAll, optimized.MaxOffAll, theElementData);
                        }

                        var yAxesNo = yAxes[theElementData.Unit].Id;

                        sb.Append("],\"yaxis\":" + yAxesNo + "}");

                        if (oneKpiOnly && optimized != null && optimized.HasMinMax)
                        {
                            // These two extra series use the untranslated element name, unlike the
                            // main label, and are plotted on the same axis as the main series.
                            sb.Append(",{\"label\":\"" + theElementData.NamePtr.Str + " (Min)\", \"data\":[" + minSB + "],\"yaxis\":" + yAxesNo + "}");
                            sb.Append(",{\"label\":\"" + theElementData.NamePtr.Str + " (Max)\", \"data\":[" + maxSB + "],\"yaxis\":" + yAxesNo + "}");
                        }
                    }
                }
            }

            sb.Append("],");

            // Sentinel dates are narrowed by the chart infos. With no data at all, the pan range
            // is written as the 2100 sentinel followed by the 1980 sentinel.
            var minDate = new DateTime(2100, 1, 1);
            var maxDate = new DateTime(1980, 1, 1);

            foreach (var chartInfo in chartInfos)
            {
                if (chartInfo.MinDate < minDate)
                {
                    minDate = chartInfo.MinDate;
                }

                if (chartInfo.MaxDate > maxDate)
                {
                    maxDate = chartInfo.MaxDate;
                }
            }

            var minMaxString = DateTimeOptimized.ToDateTimeLocalTickJavascript(minDate) + ", " + DateTimeOptimized.ToDateTimeLocalTickJavascript(maxDate);
            sb.Append("{\"options\":{\"grid\":{\"hoverable\": true,\"clickable\": true, \"backgroundColor\": { \"colors\": [\"#D1D1D1\", \"#7A7A7A\"] }},\"lines\": {\"show\": true}, \"points\": {\"show\": true}, \"xaxis\": {\"mode\" : \"time\",\"ticks\": 5,\"zoomRange\":[1000, 60480000000], \"panRange\": [" + minMaxString + "]},\"yaxis\": {\"zoomRange\": false, \"panRange\": false},\"yaxes\":[");

            foreach (var key in yAxes.Keys)
            {
                // An axis that never received data, where Min is greater than Max, is written as
                // 0..0 and padded to -1..1. Otherwise the bounds are floored and ceiled and padded
                // by a tenth of the span plus 1, using integer division. For example, 47.3..59
                // becomes 47..59 with a margin of 2, giving 45..61.
                var minInt = yAxes[key].Min <= yAxes[key].Max ? (int)Math.Floor(yAxes[key].Min) : 0;
                var maxInt = yAxes[key].Min <= yAxes[key].Max ? (int)Math.Ceiling(yAxes[key].Max) : 0;

                var margin = (maxInt - minInt) / 10 + 1;

                var minMargin = minInt - margin;
                var maxMargin = maxInt + margin;

                // Axis 1 goes on the left and the others on the right, each with a leading comma.
                // This comma logic relies on the axis with Id 1 being enumerated first.
                if (yAxes[key].Id == 1)
                {
                    sb.Append("{\"position\": \"left\", \"color\": \"gray\", \"axisLabel\" : \"" + SomeEnum.UnitToString(key) + "\", \"min\":" + minMargin + ",\"max\":" + maxMargin + "}");
                }
                else
                {
                    sb.Append(",");
                    sb.Append("{\"position\": \"right\", \"color\": \"gray\", \"axisLabel\" : \"" + SomeEnum.UnitToString(key) + "\", \"min\":" + minMargin + ",\"max\":" + maxMargin + "}");
                }
            }

            sb.Append("],\"zoom\":{\"interactive\":\"true\"},\"pan\":{\"interactive\":\"true\"}}}"); //end of options

            sb.Append("]");
            httpReq.TheResponse.ContentStrb = sb;
        }

        /// <summary>
        /// Builds the full equipment listing without an HTTP request, using a RequestInfo whose
        /// query hash holds only data=true and the None order option.
        /// </summary>
        public StringBuilder GetData()
        {
            var strB = new StringBuilder();

            var info = new RequestInfo
            {
                Hash = { { "data", "true" } }
            };

            AppendEquipmentsJson(ref strB, info, OrderByOptions.None);
            return strB;
        }

        /// <summary>
        /// Documents the query parameters of the equipments route: grouping, per-kind table
        /// switches, help and record_conf attributes, equipment path, type and depth filters, and
        /// the schematic URL flag. It also declares an array of equipment objects as the 200
        /// response.
        /// </summary>
        private static OperationObjectInfo RouteInfoEquipments()
        {
            var response = OperationObjectInfo.Init("Site, Equipments and Elements", "Return json with information about all equipments")
            .AddRequestQueryParams(new List<SchemaObject> {
                new SoString("grouping", "Option to disable the grouping of elements in the json structure"){ EnumList = new List<object> { "none", "" } },
                new SoBoolean(InternalStr.Description.ValueString, "get description_tables"),
                new SoString(InternalStr.Alarm.ValueString, "get alarm_tables"){ EnumList = new List<object> { "true", "false", "active" } },
                new SoBoolean(InternalStr.Event.ValueString, "get event_tables"),
                new SoBoolean(InternalStr.Data.ValueString, "get data_tables"),
                new SoBoolean(InternalStr.Config.ValueString, "get config_tables"),
                new SoBoolean(InternalStr.Control.ValueString, "control_tables"),
                new SoBoolean("help", "get help attribute for elements"),
                new SoBoolean("record_conf", "get record_conf attribute of the data elements"),
                new SoString("equ_path", "filter equipment with specific path. Example : /site/1/energy_system/1/dc_system/1"),
                new SoString("equ_type", "csv list of equipment type used as filter (site,energy_system,dc_system for example)"),
                new SoNumber("equ_max_level", "Restrict the depth of the equipment tree. Site level is 0, Energy System is 1, etc."),
                new SoBoolean("schematic_url", "get schematic url of equipment element when available "),
            }).AddResponse(HttpStatusCode.OK, "application/json", new SoArray("", "", SchemaObjectJsonSiteApi.SoEquipment())).AddResponseUnauthorizedHtml();

            return response;
        }
    }
}
