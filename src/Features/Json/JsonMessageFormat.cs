/*
 * Describes the JSON shapes that the site web API exchanges. Three small classes carry values: a
 * request with an element Id and a path, an Id/value pair, and a flat snapshot of an active alarm
 * built from an ElementAlarm. SchemaObjectJsonSiteApi builds a schema tree out of SoObject,
 * SoArray, SoString, SoNumber and SoBoolean nodes. Each element kind (description, alarm, event,
 * data, configuration, control) starts from a shared set of identity fields and adds its own
 * fields. SoEquipment then nests these element schemas under an equipment object, both flat and
 * grouped by group and sub-group.
 */
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.WebSrv.RouteInfo;

namespace ZalmeMex.Features.Json
{
    /// <summary>
    /// Names an element by Id together with a Path as public fields. Both start as empty strings,
    /// so a new instance never has a null member.
    /// </summary>
    internal class JsonPostRequest
    {
        /// <summary>
        /// Element Id
        /// </summary>
        public string Id;

        /// <summary>
        /// Path
        /// </summary>
        public string Path;

        public JsonPostRequest()
        {
            Id = "";
            Path = "";
        }
    }

    /// <summary>
    /// Pairs an element Id with a value held as a string, whatever the element's real type is. Both
    /// fields start empty rather than null.
    /// </summary>
    internal class JsonIdValue
    {
        /// <summary>
        /// Element Id
        /// </summary>
        public string Id;

        /// <summary>
        /// Value
        /// </summary>
        public string Value;

        public JsonIdValue()
        {
            Id = "";
            Value = "";
        }
    }

    /// <summary>
    /// A flat copy of an alarm that holds only strings and a numeric Id. It does not keep a
    /// reference to the ElementAlarm it came from.
    /// </summary>
    internal class JsonActiveAlarm
    {
        public uint Id;
        public string Name;
        public string Group;
        public string SeverityType;

        /// <summary>
        /// The object initializer runs after the parameterless constructor, so every empty-string
        /// default is overwritten. Group and name are read through the .Str of their pointers, and
        /// the severity enum is turned into text by SeverityTypeToString.
        /// </summary>
        public static JsonActiveAlarm From(ElementAlarm elementAlarm)
        {
            JsonActiveAlarm a = new JsonActiveAlarm
            {
                Id = elementAlarm.Id,
                Group = elementAlarm.GroupPtr.Str,
                Name = elementAlarm.NamePtr.Str,
                SeverityType = SomeEnum.SeverityTypeToString(elementAlarm.SeverityType)
            };

            return a;
        }

        /// <summary>
        /// Id is a uint and is not set here, so it keeps the value 0 until From or a caller assigns
        /// it.
        /// </summary>
        public JsonActiveAlarm()
        {
            Name = "";
            Group = "";
            SeverityType = "";
        }
    }

    /// <summary>
    /// Every public method returns a newly built tree on each call, so callers never share or
    /// change a common schema instance.
    /// </summary>
    public static class SchemaObjectJsonSiteApi
    {
        /// <summary>
        /// Builds the identity fields that every element schema starts with, labelled with
        /// elemName. For example, ("Alarm", true) gives id "Alarm Id" (required), then group "Alarm
        /// Group", subGroup "Alarm Sub-Group", then name "Alarm Name". With false it gives only id
        /// and name. The caller owns the returned list and appends its own fields after these.
        /// </summary>
        private static List<SchemaObject> SoElementBaseObjects(bool withGroupSubgroup, string elemName)
        {
            List<SchemaObject> soElement = new List<SchemaObject>
            {
                new SoNumber("id", elemName + " Id") {Required = true}
            };
            // Group and sub-group are put between id and name, so the field order is id, group,
            // subGroup, name.
            if (withGroupSubgroup)
            {
                soElement.Add(new SoString("group", elemName + " Group"));
                soElement.Add(new SoString("subGroup", elemName + " Sub-Group"));
            }

            soElement.Add(new SoString("name", elemName + " Name"));

            return soElement;
        }

        /// <summary>
        /// A description requires a value and may add a unit reference, a unit symbol for display,
        /// and help text.
        /// </summary>
        public static SchemaObject SoDescription(bool withGroupSubgroup)
        {
            List<SchemaObject> soElement = SoElementBaseObjects(withGroupSubgroup, "Description");
            soElement.Add(new SoString("value", "Description Value") {Required = true});
            soElement.Add(new SoString("unit", "Unit Reference") {Required = false});
            soElement.Add(new SoString("unitSymbol", "Unit Symbol for UI") {Required = false});
            soElement.Add(new SoString("help", "Description Help") {Required = false});

            return new SoObject("description", "", soElement);
        }
        /// <summary>
        /// Active is the only required boolean among the alarm fields. The timing, delay and relay
        /// fields are plain strings with empty descriptions.
        /// </summary>
        public static SchemaObject SoAlarm(bool withGroupSubgroup)
        {
            List<SchemaObject> soElement = SoElementBaseObjects(withGroupSubgroup, "Alarm");

            soElement.Add(new SoBoolean("active", "Alarm active or not") {Required = true});
            soElement.Add(new SoString("severityType", "Alarm Severity Type"));
            soElement.Add(new SoString("severityLevel", "Alarm Severity Level"));
            soElement.Add(new SoString("startTime", ""));
            soElement.Add(new SoString("stopTime", ""));
            soElement.Add(new SoString("setDelay", ""));
            soElement.Add(new SoString("clearDelay", ""));
            soElement.Add(new SoString("relayNumber", ""));
            soElement.Add(new SoString("help", "Alarm Help") {Required = false});

            return new SoObject("alarm", "", soElement);
        }

        /// <summary>
        /// An event carries a dateTime and the same severity type and level fields as an alarm, but
        /// it has no required field besides id.
        /// </summary>
        public static SchemaObject SoEvent(bool withGroupSubgroup)
        {
            List<SchemaObject> soElement = SoElementBaseObjects(withGroupSubgroup, "Event");
            soElement.Add(new SoString("dateTime", ""));
            soElement.Add(new SoString("severityType", "Alarm Severity Type"));
            soElement.Add(new SoString("severityLevel", "Alarm Severity Level"));
            
             return new SoObject("event", "", soElement);
        }

        /// <summary>
        /// Data has the same fields as a description plus recordConf, which holds the time-series
        /// configuration.
        /// </summary>
        public static SchemaObject SoData(bool withGroupSubgroup)
        {
            List<SchemaObject> soElement = SoElementBaseObjects(withGroupSubgroup, "Data");
            soElement.Add(new SoString("value", "Data Value") {Required = true});
            soElement.Add(new SoString("unit", "Unit Reference") { Required = false });
            soElement.Add(new SoString("unitSymbol", "Unit Symbol for UI") { Required = false });
            soElement.Add(new SoString("help", "Help") { Required = false });
            soElement.Add(new SoString("recordConf", "configuration of the time series") {Required = false});

            return new SoObject("data", "", soElement);
        }

        public static SchemaObject SoConfiguration(bool withGroupSubgroup)
        {
            List<SchemaObject> soElement = SoElementBaseObjects(withGroupSubgroup, "Configuration");
            soElement.Add(new SoString("value", "Config Value") {Required = true});
            soElement.Add(new SoString("unit", "Unit Reference") {Required = false});
            soElement.Add(new SoString("unitSymbol", "Unit Symbol for UI") {Required = false});
            soElement.Add(new SoString("help", "Help") {Required = false});

            return new SoObject("configuration", "", soElement);
        }

        /// <summary>
        /// Unlike data and configuration, the control's value is optional, because a control need
        /// not have a live value.
        /// </summary>
        public static SchemaObject SoControl(bool withGroupSubgroup)
        {
            List<SchemaObject> soElement = SoElementBaseObjects(withGroupSubgroup, "Control");
            soElement.Add(new SoString("value", "Actual live value of the control if relevant") { Required = false });
            soElement.Add(new SoString("unit", "Unit Reference") { Required = false });
            soElement.Add(new SoString("unitSymbol", "Unit Symbol for UI") { Required = false });
            soElement.Add(new SoString("help", "Help") { Required = false });

            return new SoObject("control", "", soElement);
        }

        /// <summary>
        /// The top-level arrays use element schemas built with group and sub-group fields, because
        /// those elements are listed flat. Inside groups, then subGroups, the same six arrays are
        /// built without them, because the enclosing group and subGroup entries already name them.
        /// Each group and sub-group also carries a count. Status, severityType and severityLevel
        /// are limited by EnumList; severityLevel lists the numbers 0 to 9 even though it is
        /// declared as a string node.
        /// </summary>
        public static SchemaObject SoEquipment()
        {
            return new SoObject("equipment", "Equipment Element",
                new List<SchemaObject>()
                {
                    new SoString("type", "Type of the equipment") { Required = true },
                    new SoNumber("id", "Id of the equipment type, relative to parent") { Required = true },
                    new SoString("parent", "Path of the parent equipment") { Required = true },
                    new SoString("status", "Status of the equipment") { EnumList = new List<object> { "normal", "alarms", "absent" }, Required = true },
                    new SoString("severityType", "If in alarm, severity type") { EnumList = new List<object> { "none", "", "warning", "minor", "major", "critical" }, Required = false },
                    new SoString("severityLevel", "If in alarm, severity level") { EnumList = new List<object> { 0, 1,2,3,4,5,6,7,8,9 }, Required = false },
                    new SoString("name", "Name of the equipment") { Required = true },
                    new SoNumber("level", "Level in the equipment structure. Site level is 0, Energy System is 1, etc.") { Required = true },
                    new SoString("reference", "Equipment custom reference") { Required = true },
                    new SoString("schematic_url", "Url of the javascript schematic of the equipment") { Required = false },
                    new SoArray("descriptions", "Description elements of the equipment",SoDescription(true)),
                    new SoArray("alarms", "Alarm elements of the equipment",SoAlarm(true)),
                    new SoArray("events", "Event elements of the equipment",SoEvent(true)),
                    new SoArray("datas", "Data elements of the equipment",SoData(true)),
                    new SoArray("configs", "Config elements of the equipment",SoConfiguration(true)),
                    new SoArray("controls", "Control elements of the equipment",SoControl(true)),
                    new SoArray("groups", "Group of elements of the equipment",
                        new SoObject("groups","",new List<SchemaObject>()
                        {
                            new SoString("group","Group"),
                            new SoNumber("count","Number of element in this group"),
                            new SoArray("subGroups","SubgGroup of elements in the group",
                                new SoObject("subGroups","",new List<SchemaObject>()
                                {
                                    new SoString("subGroup","Sub-Group"),
                                    new SoNumber("count","Number of element in this sub-group"),
                                    new SoArray("descriptions", "Description elements of the equipment",SoDescription(false)), 
                                    new SoArray("alarms", "Alarm elements of the equipment",SoAlarm(false)),
                                    new SoArray("events", "Event elements of the equipment",SoEvent(false)),
                                    new SoArray("datas", "Data elements of the equipment",SoData(false)),
                                    new SoArray("configs", "Config elements of the equipment",SoConfiguration(false)),
                                    new SoArray("controls", "Control elements of the equipment",SoControl(false)),
                                })
                                )

                        })
                        )
                });
        }



    }
}
