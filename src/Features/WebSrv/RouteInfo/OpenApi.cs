/*
 * Models an OpenAPI 3.0.1 document as serializable objects and dictionaries whose keys are the
 * specification's field names. OpenApi fills the top level with API info and security schemes, and
 * its paths map to OpenApiPath, which maps lowercase HTTP method names to OpenApiOperation. An
 * operation is first described with the fluent OperationObjectInfo builder, whose methods return
 * the same instance. OpenApiOperation then translates the summary, query parameters, request
 * bodies and responses into specification maps. Each parameter or body is a SchemaObject subclass
 * that writes its own schema fields.
 */
using System.Collections.Generic;
using System.Net;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.WebSrv.RouteInfo
{
    [System.Serializable]
    public class OpenApi
    {
        public string openapi;
        public OpenApiInfo info;
        /// <summary>
        /// Keyed by route path. The constructor only creates the empty map; entries are added
        /// elsewhere.
        /// </summary>
        public Dictionary<string, OpenApiPath> paths;
        public Dictionary<string, object> components;
        public List<object> security;

        public OpenApi(CompasGlobals compasGlobals)
        {
            openapi = "3.0.1";
            paths = new Dictionary<string, OpenApiPath>();
            components = new Dictionary<string, object>();
            security = new List<object>();

            info = new OpenApiInfo(compasGlobals);
            
            // Basic authentication is always advertised; the API-key scheme is added conditionally
            // below.
            var basicAuth = new Dictionary<string, object>
            {
                {"type", "http"},
                {"description", "Basic Authorization header."},
                {"scheme", "basic"}
            };
            
            var securitySchemes = new Dictionary<string, object>
            {
                { "basicAuth", basicAuth }
            };
            
            // The API-key scheme, a GARDERA-TOKEN header, is only advertised on Inview platforms.
            if (PlatformMgr.IsRunningOnInview)
            {
                var varApiKey = new Dictionary<string, object>
                {
                    {"type", "apiKey"},
                    {"description", "API key to authorize requests."},
                    {"name", "GARDERA-TOKEN"},
                    {"in", "header"}
                };
                securitySchemes.Add("api_key", varApiKey);
            }

            components.Add("securitySchemes", securitySchemes);

            // Each scheme name maps to an empty scope array, and all the names sit in one
            // requirement object.
            var dico = new Dictionary<string, object>
            {
                {"basicAuth", new object[] {}}
            };
            if (PlatformMgr.IsRunningOnInview)
            {
                dico.Add("api_key", new object[] { });
            }
            security.Add(dico);
        }
    }

    [System.Serializable]
    public class OpenApiInfo
    {
        private string title;
        private string version;

        public OpenApiInfo(CompasGlobals compasGlobals)
        {
            // The fixed title is always replaced by the application name plus " API", so an
            // application named X gives "X API". The version comes from the assembly version.
            title = "Compas API";
            version = "";

            title = compasGlobals.ContentMgr.ApplicationName + " API";
            version = PlatformMgr.EntCompasAssemblyVersion.ValueString;
        }
    }

    [System.Serializable]
    public class OpenApiOperation : Dictionary<string, object>
    {
        /// <summary>
        /// Keys are OpenAPI operation fields. The route's authorization level is appended to the
        /// summary, e.g. "List items (AuthPolicy: Expert)".
        /// </summary>
        public OpenApiOperation(OperationObjectInfo routeInfo, AuthLevel authLevel)
        {
            var authLevelStr = authLevel.ToString();

            Add("tags", routeInfo.Tags);
            Add("summary", routeInfo.Summary + " (AuthPolicy: " + authLevelStr + ")");
            Add("description", routeInfo.Description);

            #region Query Parameters
            // QueryParameters is null-checked here, while the other lists come from the builder
            // constructor. An empty list emits no key at all.
            if (routeInfo.QueryParameters != null && routeInfo.QueryParameters.Count > 0)
            {
                var parameters = new List<object>();
                foreach (var schemaObject in routeInfo.QueryParameters)
                {
                    var schema = new Dictionary<string, object>();

                    // Each parameter writes its own type, description, enum and format into a
                    // fresh schema map.
                    schemaObject.AddSchemaInfo(schema);

                    var dico = new Dictionary<string, object>
                    {
                        {"in", "query"},
                        {"required", schemaObject.Required},
                        {"name", schemaObject.Name},
                        {"description", schemaObject.Description},
                        {"schema", schema}
                    };
                    parameters.Add(dico);
                }
                Add("parameters", parameters);
            }
            #endregion

            #region Request Body
            if (routeInfo.RequestBodyInfos.Count > 0)
            {
                var content = new Dictionary<string, object>();
                foreach (var requestBodyInfo in routeInfo.RequestBodyInfos)
                {
                    var schema = new Dictionary<string, object>();

                    requestBodyInfo.param.AddSchemaInfo(schema);

                    var contentType = new Dictionary<string, object>
                    {
                        {"schema", schema}
                    };
                    // Bodies are keyed by media type, so two bodies with the same content type
                    // make Dictionary.Add throw ArgumentException.
                    content.Add(requestBodyInfo.contentType, contentType);
                }
                var requestBody = new Dictionary<string, object>
                {
                    {"content", content}
                };
                Add("requestBody", requestBody);
            }
            #endregion

            #region Responses
            if (routeInfo.ResponseInfos.Count > 0)
            {
                var responses = new Dictionary<string, object>();
                foreach (var rInfo in routeInfo.ResponseInfos)
                {
                    var param = new Dictionary<string, object>();
                    // A null Param, as from AddResponseUnauthorizedHtml, leaves an empty schema
                    // object.
                    if (rInfo.Param != null) rInfo.Param.AddSchemaInfo(param);

                    var contentType = new Dictionary<string, object>();

                    contentType.Add("schema", param);

                    var content = new Dictionary<string, object>();
                    content.Add(rInfo.ContentType, contentType);

                    // A missing description falls back to the status name, e.g. "Unauthorized".
                    var desc = string.IsNullOrEmpty(rInfo.Description) ? rInfo.StatusCode.ToString() : rInfo.Description;

                    var response = new Dictionary<string, object>
                    {
                        {"description", desc},
                        {"content", content}
                    };
                    // Keyed by the numeric code as text, e.g. "401", so a repeated status code
                    // throws on Add.
                    responses.Add(((int)rInfo.StatusCode).ToString(), response);
                }
                Add("responses", responses);
            }
            #endregion
        }
    }

    [System.Serializable]
    public class OpenApiPath : Dictionary<string, OpenApiOperation>
    {
        /// <summary>
        /// The same placeholder text is set for every path.
        /// </summary>
        public string summary;

        public OpenApiPath()
        {
            summary = "todo";
        }

        private string ToMethod(HttpMethod method)
        {
            switch (method)
            {
                case HttpMethod.Get:
                    return "get";
                case HttpMethod.Post:
                    return "post";
                case HttpMethod.Put:
                    return "put";
                case HttpMethod.Delete:
                    return "delete";
                default:
                    // Methods other than these four map to "error", which then becomes the
                    // operation key.
                    return "error";
            }
        }

        public void AddOperation(HttpRoute route, OperationObjectInfo routeInfo)
        {
            // One operation per method: adding a second GET to the same path throws
            // ArgumentException.
            Add(ToMethod(route._httpMethod), new OpenApiOperation(routeInfo, route.AuthLevel));
        }
    }

#region Operation Infos
    public class OperationObjectInfo
    {
        public string Summary;
        public string Description;
        public List<string> Tags;
        public List<SchemaObject> QueryParameters;
        public List<RequestBodyInfo> RequestBodyInfos;
        public List<ResponseInfo> ResponseInfos;

        /// <summary>
        /// Private, so instances come only from the Init factories. It creates the three lists, so
        /// the Add methods and OpenApiOperation can use them straight away.
        /// </summary>
        OperationObjectInfo(string firstTag, string summary, string description)
        {
            QueryParameters = new List<SchemaObject>();
            RequestBodyInfos = new List<RequestBodyInfo>();
            ResponseInfos = new List<ResponseInfo>();

            Summary = summary;
            Description = description;
            Tags = new List<string> {firstTag};
        }

        public static OperationObjectInfo Init(string firstTag, string summary, string description)
        {
            return new OperationObjectInfo(firstTag, summary, description);
        }

        /// <summary>
        /// An operation with no description (the form JsonSiteApi calls).
        /// </summary>
        public static OperationObjectInfo Init(string firstTag, string summary)
        {
            return Init(firstTag, summary, "");
        }

        public OperationObjectInfo AddRequestQueryParams(List<SchemaObject> queryParams)
        {
            // Appends, so two calls accumulate both lists; a null argument makes AddRange throw
            // ArgumentNullException.
            QueryParameters.AddRange(queryParams);
            return this;
        }

        public OperationObjectInfo AddRequestBody(string contentType, SchemaObject contentParam)
        {
            RequestBodyInfos.Add(new RequestBodyInfo
            {
                contentType = contentType,
                param = contentParam
            });
            return this;
        }

        public OperationObjectInfo AddRequestBody(RequestBodyInfo requestBodyInfo)
        {
            RequestBodyInfos.Add(requestBodyInfo);
            return this;
        }

        public OperationObjectInfo AddResponse(HttpStatusCode httpStatusCode, string contentType, SchemaObject param, string description)
        {
            ResponseInfos.Add(new ResponseInfo(httpStatusCode, contentType, param, description));
            return this;
        }

        /// <summary>
        /// A response with no description (the form JsonSiteApi calls).
        /// </summary>
        public OperationObjectInfo AddResponse(HttpStatusCode httpStatusCode, string contentType, SchemaObject param)
        {
            return AddResponse(httpStatusCode, contentType, param, "");
        }

        public OperationObjectInfo AddResponseUnauthorizedHtml()
        {
            ResponseInfos.Add(new ResponseInfo(HttpStatusCode.Unauthorized, "text/html", null, ""));
            return this;
        }
    }

    public class RequestBodyInfo
    {
        public string contentType;
        public SchemaObject param;

        /// <summary>
        /// Builds a new instance on each read, so changing one does not affect the next. It
        /// describes a multipart form with one binary string field named "datafile".
        /// </summary>
        public static RequestBodyInfo MultiPartFileUploadDefault
        {
            get
            {
                return new RequestBodyInfo
                {
                    contentType = "multipart/form-data",
                    param = new SoObject("", "", new List<SchemaObject>
                    {
                        new SoString("datafile", "") { Format = "binary"}
                    })
                };
            }
        }
    }

    public class ResponseInfo
    {
        public HttpStatusCode StatusCode;
        public string ContentType;
        public SchemaObject Param;
        public string Description;

        public ResponseInfo(HttpStatusCode statusCode, string contentType, SchemaObject param, string description)
        {
            StatusCode = statusCode;
            ContentType = contentType;
            Param = param;
            Description = description;
        }
    }
#endregion

#region Schema Objects
    /// <summary>
    /// Base for parameter and body schemas. The constructor is protected, so instances come from
    /// subclasses such as SoObject and SoString.
    /// </summary>
    public class SchemaObject
    {
        public string Name;
        public string Description;
        public EParamType Type;
        public bool Required;
        /// <summary>
        /// Optional; when non-null it is emitted as the schema's enum list.
        /// </summary>
        public List<object> EnumList;
        public string Format;

        public string TypeStr
        {
            get
            {
                return EParamTypeToString(Type);
            }
        }

        protected SchemaObject(string name, string description, EParamType paramType)
        {
            Name = name;
            Type = paramType;
            Description = description;
        }

        public static string EParamTypeToString(EParamType type)
        {
            switch (type)
            {
                case EParamType.Boolean:
                    return "boolean";
                case EParamType.String:
                    return "string";
                case EParamType.Number:
                    return "number";
                case EParamType.Object:
                    return "object";
                case EParamType.Array:
                    return "array";
                default:
                    // Any value outside the five handled types yields "undefined".
                    return "undefined";
            }
        }

        /// <summary>
        /// Type is always written, description only when non-empty, and enum and format only when
        /// non-null. Virtual, so subclasses can add fields of their own.
        /// </summary>
        public virtual void AddSchemaInfo(Dictionary<string, object> dico)
        {
            dico.Add("type", TypeStr);
            if (!string.IsNullOrEmpty(Description))
                dico.Add("description", Description);
            if (EnumList != null)
                dico.Add("enum", EnumList);
            if (Format != null)
                dico.Add("format", Format);
        }
    }
#endregion
}
