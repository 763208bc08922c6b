/*
 * Holds the options that decide which sections of an XML element dump are produced and how: depth
 * level, section flags, path, time zone, user, record resolutions and element filters. The request
 * constructor first sets the same defaults as the parameterless one. It then applies a preset
 * chosen by the asked file name and lets individual query keys override flags, so the order of
 * steps in that constructor decides which setting wins. SetTrueFalse is the shared helper that
 * turns a query value into a flag and, for the data key, records a filter. The static properties
 * build fixed presets for internal operations, and each read returns a fresh instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.ElementDataRecord;
using static ZalmeMex.Elements.FastWriterForDateAvMinMax;
using ZalmeMex.Authentication;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;

namespace ZalmeMex.Features.Xml
{
    /// <summary>
    /// Defines the <see cref="EtsiXmlInfo" />.
    /// </summary>
    public class EtsiXmlInfo
    {
        //***************** Constructeur
        /// <summary>
        /// Initializes a new instance of the <see cref="EtsiXmlInfo"/> class.
        /// </summary>
        public EtsiXmlInfo()
        {
            // Defaults ask for every section except data records and control, whose flags are
            // never set and stay false; Level 10 matches the Diagnostic preset.
            Level = 10;
            GetDescription = true;
            GetAlarm = true;
            GetAlarmUnactive = true;
            GetEvent = true;
            GetData = true;
            GetConfiguration = true;
            RequestedPath = "";
            Path = "";
            ETimeZone = ETimeZone.Utc;
            // Both objects are created here so later code can add filters and set resolution flags
            // without null checks; Hour, Day and the other resolution flags keep the defaults of
            // RecordResolutionsToGet.
            ElementFilters = new Dictionary<string, ElementFilter>();
            Resolutions = new RecordResolutionsToGet { Minute = false, Second = false };
            // No user is attached by default; the request constructor and every static preset
            // assign one.
            User = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EtsiXmlInfo"/> class.
        /// </summary>
        /// <param name="requestInfo">The requestInfo<see cref="RequestInfo"/>.</param>
        public EtsiXmlInfo(RequestInfo requestInfo)
        {
            // Same defaults as the parameterless constructor, written out again rather than
            // chained, so a change to one set of defaults has to be copied to the other.
            Level = 10;
            GetDescription = true;
            GetAlarm = true;
            GetAlarmUnactive = true;
            GetEvent = true;
            GetData = true;
            GetConfiguration = true;
            RequestedPath = "";
            Path = "";

            ETimeZone = ETimeZone.Utc;
            ElementFilters = new Dictionary<string, ElementFilter>();
            Resolutions = new RecordResolutionsToGet { Minute = false, Second = false };

            // Only Local switches the time zone; any other value from the request leaves Utc.
            User = requestInfo.User;
            if (requestInfo.TimeZone == ETimeZone.Local) ETimeZone = ETimeZone.Local;
            // A level that does not parse, for example level=abc, makes int.Parse throw; the empty
            // catch swallows it and Level stays 10, while level=3 gives 3.
            if (requestInfo.Hash.Contains("level"))
            {
                try
                {
                    Level = int.Parse(requestInfo.Hash["level"].ToString());
                }
                catch
                { }
            }

            // The asked file name picks a preset of sections. A name that matches none of these
            // keeps the constructor defaults: all sections except data records and control. Query
            // keys read further down can still change every flag set here.
            if (requestInfo.AskedFile == "description.xml")
            {
                GetDescription = true;
                // These single-section presets never touch GetAlarmUnactive, so it stays true from
                // the defaults.
                GetAlarm = false; GetEvent = false; GetData = false; GetDataRecord = false; GetConfiguration = false; GetControl = false;
            }
            else if (requestInfo.AskedFile == "alarm.xml")
            {
                GetDescription = false; GetAlarm = true; GetEvent = false; GetData = false; GetDataRecord = false; GetConfiguration = false; GetControl = false;
            }
            else if (requestInfo.AskedFile == "event.xml")
            {
                GetDescription = false; GetAlarm = false; GetEvent = true; GetData = false; GetDataRecord = false; GetConfiguration = false; GetControl = false;
            }
            else if (requestInfo.AskedFile == "data.xml")
            {
                GetDescription = false; GetAlarm = false; GetEvent = false; GetData = true; GetDataRecord = false; GetConfiguration = false; GetControl = false;
            }
            else if (requestInfo.AskedFile == "data_record.xml")
            {
                GetDescription = false; GetAlarm = false; GetEvent = false; GetData = false; GetDataRecord = true; GetConfiguration = false; GetControl = false;
            }
            else if (requestInfo.AskedFile == "config.xml")
            {
                GetDescription = false; GetAlarm = false; GetEvent = false; GetData = false; GetDataRecord = false; GetConfiguration = true; GetControl = false;
            }
            else if (requestInfo.AskedFile == "control.xml")
            {
                GetDescription = false; GetAlarm = false; GetEvent = false; GetData = false; GetDataRecord = false; GetConfiguration = false; GetControl = true;
            }
            else if (requestInfo.AskedFile == "documentation.xml")
            {
                // This is the widest preset: it is the only one that turns on GetModbusInfo,
                // GetHelp and GetLicInfo, yet it leaves events and data records off.
                GetDescription = true; GetAlarm = true; GetEvent = false; GetData = true; GetDataRecord = false; GetConfiguration = true; GetControl = true; GetModbusInfo = true; GetHelp = true; GetLicInfo = true; GetAlarmUnactive = true;
            }

            // notable is read before the section keys, so it only clears the file preset. With
            // notable=true the seven section flags are cleared, but a later key such as data=true
            // turns data back on. GetAlarmUnactive, GetHelp and the other extra flags keep their
            // values.
            SetTrueFalse("notable", ref requestInfo.Hash, ref Notable);
            if (Notable)
            {// Un client notable ne doit pas avoir ces elements
                GetDescription = false; GetAlarm = false; GetEvent = false; GetData = false; GetDataRecord = false; GetConfiguration = false; GetControl = false;
            }

            SetTrueFalse("value_only", ref requestInfo.Hash, ref ValueOnly);

            // Each pair of keys writes the same flag and the key read later wins:
            // description=true&description_table=false ends with GetDescription false.
            SetTrueFalse("description", ref requestInfo.Hash, ref GetDescription);
            SetTrueFalse("description_table", ref requestInfo.Hash, ref GetDescription);

            SetTrueFalse("alarm", ref requestInfo.Hash, ref GetAlarm);
            SetTrueFalse("alarm_table", ref requestInfo.Hash, ref GetAlarm);

            SetTrueFalse("alarm_unactive", ref requestInfo.Hash, ref GetAlarmUnactive);

            SetTrueFalse("event", ref requestInfo.Hash, ref GetEvent);
            SetTrueFalse("event_table", ref requestInfo.Hash, ref GetEvent);

            // Only the plain data key, given a value other than true or false, adds an entry to
            // ElementFilters (see SetTrueFalse). data_table with such a value just turns the flag
            // on.
            SetTrueFalse("data", ref requestInfo.Hash, ref GetData);
            SetTrueFalse("data_table", ref requestInfo.Hash, ref GetData);

            SetTrueFalse("data_record", ref requestInfo.Hash, ref GetDataRecord);
            SetTrueFalse("data_record_table", ref requestInfo.Hash, ref GetDataRecord);

            // Four keys feed one flag; when several are present, the last one read here,
            // configuration_table, decides.
            SetTrueFalse("config", ref requestInfo.Hash, ref GetConfiguration);
            SetTrueFalse("configuration", ref requestInfo.Hash, ref GetConfiguration);
            SetTrueFalse("config_table", ref requestInfo.Hash, ref GetConfiguration);
            SetTrueFalse("configuration_table", ref requestInfo.Hash, ref GetConfiguration);

            SetTrueFalse("control", ref requestInfo.Hash, ref GetControl);
            SetTrueFalse("control_table", ref requestInfo.Hash, ref GetControl);

            SetTrueFalse("help", ref requestInfo.Hash, ref GetHelp);

            SetTrueFalse("fix", ref requestInfo.Hash, ref GetFix);

            // These keys write straight into the Resolutions instance created above. Absent keys
            // leave Minute and Second false and the other flags at their type defaults.
            SetTrueFalse("second", ref requestInfo.Hash, ref Resolutions.Second);
            SetTrueFalse("minute", ref requestInfo.Hash, ref Resolutions.Minute);
            SetTrueFalse("hour", ref requestInfo.Hash, ref Resolutions.Hour);
            SetTrueFalse("day", ref requestInfo.Hash, ref Resolutions.Day);
            SetTrueFalse("delta", ref requestInfo.Hash, ref Resolutions.Delta);
            SetTrueFalse("distribution", ref requestInfo.Hash, ref Resolutions.Distribution);

            SetTrueFalse("schematic_url", ref requestInfo.Hash, ref GetSchematicUrl);

            // ViewLevelInfo keeps its first member, No, unless the request sets ViewLevel; nothing
            // here chooses OnlyOverride.
            if (requestInfo.ViewLevel)
                ViewLevelInfo = EViewlevelInfo.All;

            if (requestInfo.Hash.ContainsKey("algo"))
            {
                try
                {
                    // The value is cast to string, parsed as an unsigned number and cast to
                    // AlgoToString. A non-string value or a non-number throws and is ignored, so
                    // the existing writer algorithm is kept.
                    Resolutions.WriterAlgo = (AlgoToString)uint.Parse((string)requestInfo.Hash["algo"]);
                }
                catch
                {
                }
            }

            if (requestInfo.HideSecret)
                HideSecret = true;

            if (requestInfo.Hash.ContainsKey("data_record_from"))
            {
                // The value is a count of seconds added to the fixed epoch built below; 86400
                // yields a DateTime exactly one day after it. The DateTime is built without a
                // Kind, so only the field name marks it as UTC.
                string seek = requestInfo.Hash["data_record_from"].ToString();
                uint result = 0;
                // If TryParseAndWriteUInt returns false, nothing is assigned and the request still
                // goes on.
                if (SomeFunctions.TryParseAndWriteUInt(seek, ref result, 0, uint.MaxValue))
                {
                    Resolutions.AllRecordsAfterThisDateUtc = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(result);
                }
            }

            if (requestInfo.Hash.ContainsKey("data_record_id"))
            {
                string seek = requestInfo.Hash["data_record_id"].ToString();
                uint result = 0;
                if (SomeFunctions.TryParseAndWriteUInt(seek, ref result, 0, uint.MaxValue))
                {
                    // Only one id can be given this way, and the new single-item list replaces
                    // whatever list Resolutions held.
                    Resolutions.DataRecordIds = new List<uint>() { result };
                }
            }

            if (requestInfo.Hash.ContainsKey("data_record_next"))
            {
                string seek = requestInfo.Hash["data_record_next"].ToString();
                uint result = 0;
                if (SomeFunctions.TryParseAndWriteUInt(seek, ref result, 0, uint.MaxValue))
                {
                    // Same parse pattern as above; a value that fails the check leaves Next
                    // unchanged.
                    Resolutions.Next = result;
                }
            }

            if (requestInfo.Hash.ContainsKey("newEvents"))
            {
                // The result is written straight into GetOnlyEventToSend, with 0 and 100 passed as
                // bounds. Its return value is ignored, so what the field holds after a bad value
                // depends on that helper.
                SomeFunctions.TryParseAndWriteInt(requestInfo.Hash["newEvents"].ToString(), ref GetOnlyEventToSend, false, 0, 100);
            }
            if (requestInfo.Hash.ContainsKey("path"))
            {
                // The cast is not inside a try, so the stored value has to be a string for this
                // line to succeed.
                RequestedPath = (string)requestInfo.Hash["path"];
            }
            // An empty path, whether the key is absent or given as path=, falls back to a default
            // taken from the file name; any other file name leaves Path empty.
            if (RequestedPath != "")
            {
                Path = RequestedPath;
            }
            else
            {// Si aucun path n'est donné, on crée un path par défaut en fonction du nom du fichier
                // dc_system.xml and dc_system1.xml share the first DC system path. Only the
                // energy_system path has no trailing slash.
                if (requestInfo.AskedFile == "energy_system.xml")
                    Path = "/site/energy_system";
                else if (requestInfo.AskedFile == "dc_system.xml"
                    || requestInfo.AskedFile == "dc_system1.xml")
                    Path = "/site/energy_system/1/dc_system/1/";
                else if (requestInfo.AskedFile == "dc_system2.xml")
                    Path = "/site/energy_system/1/dc_system/2/";
            }
            if (requestInfo.Hash.Contains("equ_type"))
            {
                // equ_type=a,b gives the list a, b. Split keeps empty parts, so a trailing comma
                // adds an empty string, and EquType stays null when the key is absent.
                EquType = new List<string>(((string)requestInfo.Hash["equ_type"]).Split(','));
            }
        }

        #region Static Get
        /// <summary>
        /// Gets the SaveDataRecordDefault.
        /// </summary>
        public static EtsiXmlInfo SaveDataRecordDefault
        {
            // Preset for saving data records: only GetDataRecord is on and depth is limited to 5.
            // The object initializer runs after the parameterless constructor, so unlisted fields
            // such as ETimeZone (Utc) and the empty ElementFilters come from it. Resolutions is
            // replaced, so its unlisted flags take RecordResolutionsToGet's own defaults rather
            // than the constructor's Minute=false.
            get
            {
                return new EtsiXmlInfo
                {
                    User = AuthenticationMgr.UserInternalOperation,
                    Level = 5,// profondeur max
                    GetDescription = false,
                    GetAlarm = false,
                    GetEvent = false,
                    GetConfiguration = false,
                    GetData = false,
                    GetDataRecord = true,
                    GetAlarmUnactive = false,
                    GetControl = false,
                    GetFix = false,
                    GetHelp = false,
                    GetOnlyEventToSend = 0,
                    Notable = false,
                    Path = "",
                    RequestedPath = "",
                    Resolutions = new RecordResolutionsToGet
                    {
                        Second = false,
                        Distribution = true
                    },// Pas de 15S permet de réduire le volume
                    ValueOnly = false
                };
            }
        }
        /// <summary>
        /// Gets the SaveDataRecordOnAlarms
        /// </summary>
        public static EtsiXmlInfo SaveDataRecordOnAlarms
        {
            // Differs from SaveDataRecordDefault only in Resolutions: Hour and Day are switched
            // off, and Second is left at its type default instead of being forced off.
            get
            {
                return new EtsiXmlInfo
                {
                    User = AuthenticationMgr.UserInternalOperation,
                    Level = 5,// profondeur max
                    GetDescription = false,
                    GetAlarm = false,
                    GetEvent = false,
                    GetConfiguration = false,
                    GetData = false,
                    GetDataRecord = true,
                    GetAlarmUnactive = false,
                    GetControl = false,
                    GetFix = false,
                    GetHelp = false,
                    GetOnlyEventToSend = 0,
                    Notable = false,
                    Path = "",
                    RequestedPath = "",
                    Resolutions = new RecordResolutionsToGet
                    {
                        Day = false,
                        Hour = false,
                        Distribution = true
                    },
                    ValueOnly = false
                };
            }
        }

        /// <summary>
        /// Gets the EquManualDef.
        /// </summary>
        public static EtsiXmlInfo EquManualDef
        {
            // Level 0 with description, alarm, inactive alarm, configuration, data, control, help
            // and GetLicInfo on. Resolutions is null here, while both constructors always create
            // one, so code reading this preset cannot assume an instance.
            get
            {
                return new EtsiXmlInfo
                {
                    User = AuthenticationMgr.UserInternalOperation,
                    Level = 0,// profondeur max
                    GetDescription = true,
                    GetAlarm = true,
                    GetEvent = false,
                    GetConfiguration = true,
                    GetData = true,
                    GetDataRecord = false,
                    GetAlarmUnactive = true,
                    GetControl = true,
                    GetFix = false,
                    GetHelp = true,
                    GetOnlyEventToSend = 0,
                    Notable = false,
                    Path = "",
                    RequestedPath = "",
                    Resolutions = null,
                    ValueOnly = false,
                    GetLicInfo = true
                };
            }
        }

        /// <summary>
        /// Gets the Diagnostic.
        /// </summary>
        public static EtsiXmlInfo Diagnostic
        {
            // Like EquManualDef but with Level 10, events on, and help and GetLicInfo off;
            // Resolutions is also null.
            get
            {
                return new EtsiXmlInfo
                {
                    User = AuthenticationMgr.UserInternalOperation,
                    Level = 10,// profondeur max
                    GetDescription = true,
                    GetAlarm = true,
                    GetEvent = true,
                    GetConfiguration = true,
                    GetData = true,
                    GetDataRecord = false,
                    GetAlarmUnactive = true,
                    GetControl = true,
                    GetFix = false,
                    GetHelp = false,
                    GetOnlyEventToSend = 0,
                    Notable = false,
                    Path = "",
                    RequestedPath = "",
                    Resolutions = null,
                    ValueOnly = false,
                    GetLicInfo = false
                };
            }
        }
        #endregion Static Get
        /// <summary>
        /// Reads one query key into a flag. A missing key gives null from the Hashtable indexer and
        /// leaves the flag untouched; false, in any letter case, clears it; any other value sets
        /// it. Because the flag is passed by ref, callers can aim it at fields of Resolutions as
        /// well as at fields of this object.
        /// </summary>
        private void SetTrueFalse(string key, ref Hashtable ahash, ref bool theref)
        {
            if (ahash[key] != null)
            {
                if (ahash[key].ToString().ToLower() == "false")
                    theref = false;
                else
                {
                    theref = true;
                    // Only for the data key, a value that is neither true nor false is kept as an
                    // ElementFilter under the key data: data=abc gives GetData true and a filter
                    // holding abc. Dictionary.Add throws on a duplicate key, and the constructor
                    // makes one such call on a freshly created dictionary.
                    if (ahash[key].ToString().ToLower() != "true" && key == "data")
                    {
                        ElementFilters.Add(key, new ElementFilter(ahash[key].ToString()));
                    }
                }
            }
        }
        /// <summary>
        /// Defines the <see cref="ElementFilter" />.
        /// </summary>
        public class ElementFilter
        {
            /// <summary>
            /// Defines the Filter
            /// </summary>
            public string Filter;
            /// <summary>
            /// Initializes a new instance of the <see cref="ElementFilter"/> class.
            /// </summary>
            /// <param name="str">The str<see cref="string"/></param>
            public ElementFilter(string str)
            {
                // The text is stored as given, with no parsing or checking here.
                Filter = str;
            }
        }

        /// <summary>
        /// Defines the EAdvancedlevelInfo.
        /// </summary>
        public enum EAdvancedlevelInfo
        {// No impose à ne pas envoyer l'advanced level même si en interne il est calculé
            /// <summary>
            /// Defines the No.
            /// </summary>
            No,
            /// <summary>
            /// Defines the OnlyOverride.
            /// </summary>
            OnlyOverride,
            /// <summary>
            /// Defines the All.
            /// </summary>
            All
        }
        /// <summary>
        /// Defines the ViewlevelInfo
        /// </summary>
        public enum EViewlevelInfo
        {// No impose à ne pas envoyer le viewlevel même si en interne il est calculé
            /// <summary>
            /// Defines the No.
            /// </summary>
            No,
            /// <summary>
            /// Defines the OnlyOverride.
            /// </summary>
            OnlyOverride,
            /// <summary>
            /// Defines the All.
            /// </summary>
            All
        }

        /// <summary>
        /// Defines the Level.
        /// </summary>
        public int Level;
        /// <summary>
        /// Defines the GetDescription.
        /// </summary>
        public bool GetDescription;
        /// <summary>
        /// Defines the GetAlarm.
        /// </summary>
        public bool GetAlarm;
        /// <summary>
        /// Defines the GetAlarmUnactive.
        /// </summary>
        public bool GetAlarmUnactive;
        /// <summary>
        /// Defines the GetEvent.
        /// </summary>
        public bool GetEvent;
        /// <summary>
        /// Defines the GetData.
        /// </summary>
        public bool GetData;
        /// <summary>
        /// Defines the GetDataRecord.
        /// </summary>
        public bool GetDataRecord;
        /// <summary>
        /// Defines the GetConfiguration.
        /// </summary>
        public bool GetConfiguration;
        /// <summary>
        /// Defines the GetControl.
        /// </summary>
        public bool GetControl;
        /// <summary>
        /// Defines the GetHelp.
        /// </summary>
        public bool GetHelp;
        /// <summary>
        /// Defines the GetModbusInfo.
        /// </summary>
        public bool GetModbusInfo;
        /// <summary>
        /// Defines the GetFix.
        /// </summary>
        public bool GetFix;
        /// <summary>
        /// Defines the Notable.
        /// </summary>
        public bool Notable;
        /// <summary>
        /// Defines the GetOnlyEventToSend.
        /// </summary>
        public int GetOnlyEventToSend;
        /// <summary>
        /// Defines the RequestedPath.
        /// </summary>
        public string RequestedPath;
        /// <summary>
        /// Defines the ValueOnly.
        /// </summary>
        public bool ValueOnly;
        /// <summary>
        /// Defines the Path.
        /// </summary>
        public string Path;
        /// <summary>
        /// Defines the GetLicInfo.
        /// </summary>
        public bool GetLicInfo;
        /// <summary>
        /// Defines the GetSchematicUrl.
        /// </summary>
        public bool GetSchematicUrl;
        /// <summary>
        /// Defines the HideSecret.
        /// </summary>
        public bool HideSecret;

        /// <summary>
        /// Defines the ETimeZone.
        /// </summary>
        public ETimeZone ETimeZone;
        /// <summary>
        /// Defines the ViewLevelInfo.
        /// </summary>
        public EViewlevelInfo ViewLevelInfo;
        /// <summary>
        /// Defines the advancedlevelInfo.
        /// </summary>
        public EAdvancedlevelInfo advancedlevelInfo;

        /// <summary>
        /// Defines the User.
        /// </summary>
        public UserInfo User;
        /// <summary>
        /// Defines the EquType.
        /// </summary>
        public List<string> EquType;
        /// <summary>
        /// Defines the ElementFilters.
        /// </summary>
        public Dictionary<string, ElementFilter> ElementFilters;

        /// <summary>
        /// Defines the Resolutions.
        /// </summary>
        public RecordResolutionsToGet Resolutions;
    }
}
