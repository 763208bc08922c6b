/*
 * Holds the options for one XML response: which sections to include (description, alarms, events,
 * data, data records, configuration, control and others), the detail level, the element path and
 * the data-record resolutions. The request constructor starts from defaults and applies a preset
 * chosen by the requested file name. It then lets notable clear all sections and lets individual
 * query flags switch sections back on or off. Finally it reads the record parameters, event count,
 * path and equipment types. Because later steps overwrite earlier ones, this order decides the
 * result. Three static properties return fixed presets built on the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using ZalmeMex.Elements;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv.Content;
using ZalmeMex.Xml;

namespace ZalmeMex.WebSrv
{
  public class EtsiXmlInfo
  {
    /// <summary>
    /// Wraps a raw query value. SetTrueFalse creates one only for the data key, and only when its
    /// value is neither true nor false.
    /// </summary>
    public class ElementFilter
    {
      public string Filter;
      public ElementFilter(string str)
      {
        this.Filter = str;
      }
    }

    /// <summary>
    /// The defaults include every section whose flag is set here. DataRecord, Control, Help,
    /// ModbusInfo, Fix, LicInfo and Notable stay false as field defaults, and EquType stays null.
    /// </summary>
    public EtsiXmlInfo()
    {
      this.Level = 10;
      this.GetDescription = true;
      this.GetAlarm = true;
      this.GetAlarmUnactive = true;
      this.GetEvent = true;
      this.GetData = true;
      this.GetConfiguration = true;
      this.RequestedPath = "";
      this.Path = "";
      this.ElementFilters = new Dictionary<string, ElementFilter>();
      this.Resolutions = new Elements.ElementDataRecord.RecordResolutionsToGet() { Minute = false, Second = false };
      this.AuthId = 0;
    }

    public EtsiXmlInfo(InfoForResponseGeneration info)
    {
      // Repeats the parameterless constructor's defaults before reading the request.
      this.Level = 10;
      this.GetDescription = true;
      this.GetAlarm = true;
      this.GetAlarmUnactive = true;
      this.GetEvent = true;
      this.GetData = true;
      this.GetConfiguration = true;
      this.RequestedPath = "";
      this.Path = "";
      this.ElementFilters = new Dictionary<string, ElementFilter>();
      this.Resolutions = new Elements.ElementDataRecord.RecordResolutionsToGet() { Minute = false, Second = false };
      this.AuthId = 0;

      this.AuthId = info.AuthId;

      //level
      if (info.Hash.Contains("level"))
      {
        try
        {
          // A level that does not parse as an int throws, and the exception is swallowed, so Level
          // keeps 10.
          this.Level = int.Parse(info.Hash["level"].ToString());
        }
        catch { }

      }

      // Each known file name leaves exactly one of the seven section flags on. The exception is
      // documentation.xml, which turns on most sections plus GetModbusInfo, GetHelp and
      // GetLicInfo. An unknown name keeps the defaults.
      if (info.AskedFile == "description.xml") {
        this.GetDescription = true;
        this.GetAlarm = false;
        this.GetEvent = false;
        this.GetData = false;
        this.GetDataRecord = false;
        this.GetConfiguration = false;
        this.GetControl = false;
      }
      else if (info.AskedFile == "alarm.xml") {
        this.GetDescription = false;
        this.GetAlarm = true;
        this.GetEvent = false;
        this.GetData = false;
        this.GetDataRecord = false;
        this.GetConfiguration = false;
        this.GetControl = false;
      }
      else if (info.AskedFile == "event.xml") {
        this.GetDescription = false;
        this.GetAlarm = false;
        this.GetEvent = true;
        this.GetData = false;
        this.GetDataRecord = false;
        this.GetConfiguration = false;
        this.GetControl = false;
      }
      else if (info.AskedFile == "data.xml") {
        this.GetDescription = false;
        this.GetAlarm = false;
        this.GetEvent = false;
        this.GetData = true;
        this.GetDataRecord = false;
        this.GetConfiguration = false;
        this.GetControl = false;
      }
      else if (info.AskedFile == "data_record.xml") {
        this.GetDescription = false;
        this.GetAlarm = false;
        this.GetEvent = false;
        this.GetData = false;
        this.GetDataRecord = true;
        this.GetConfiguration = false;
        this.GetControl = false;
      }
      else if (info.AskedFile == "config.xml") {
        this.GetDescription = false;
        this.GetAlarm = false;
        this.GetEvent = false;
        this.GetData = false;
        this.GetDataRecord = false;
        this.GetConfiguration = true;
        this.GetControl = false;
      }
      else if (info.AskedFile == "control.xml") {
        this.GetDescription = false;
        this.GetAlarm = false;
        this.GetEvent = false;
        this.GetData = false;
        this.GetDataRecord = false;
        this.GetConfiguration = false;
        this.GetControl = true;
      }
      else if (info.AskedFile == "documentation.xml") {
        this.GetDescription = true;
        this.GetAlarm = true;
        this.GetEvent = false;
        this.GetData = true;
        this.GetDataRecord = false;
        this.GetConfiguration = true;
        this.GetControl = true;
        this.GetModbusInfo = true;
        this.GetHelp = true;
        this.GetLicInfo = true;
        this.GetAlarmUnactive = true;
      }

      // flags : Notable, GetDescription, GetAlarm, GetEvent, GetData, GetConfiguration
      this.SetTrueFalse("notable", ref info.Hash, ref this.Notable);
      // Notable clears the seven section flags but not GetAlarmUnactive. Because the flags below
      // are read afterwards, notable=true&alarm=true still returns alarms.
      if (this.Notable == true)
      {
        this.GetDescription = false;
        this.GetAlarm = false;
        this.GetEvent = false;
        this.GetData = false;
        this.GetDataRecord = false;
        this.GetConfiguration = false;
        this.GetControl = false;
      }
      this.SetTrueFalse("value_only", ref info.Hash, ref this.ValueOnly);

      // Each flag can be set by two or four keys read in sequence, so the last key present wins.
      // For example, description=false&description_table=true leaves GetDescription true.
      this.SetTrueFalse("description", ref info.Hash, ref this.GetDescription);
      this.SetTrueFalse("description_table", ref info.Hash, ref this.GetDescription);
      
      this.SetTrueFalse("alarm", ref info.Hash, ref this.GetAlarm);
      this.SetTrueFalse("alarm_table", ref info.Hash, ref this.GetAlarm);

      this.SetTrueFalse("alarm_unactive", ref info.Hash, ref this.GetAlarmUnactive);

      this.SetTrueFalse("event", ref info.Hash, ref this.GetEvent);
      this.SetTrueFalse("event_table", ref info.Hash, ref this.GetEvent);

      this.SetTrueFalse("data", ref info.Hash, ref this.GetData);
      this.SetTrueFalse("data_table", ref info.Hash, ref this.GetData);

      this.SetTrueFalse("data_record", ref info.Hash, ref this.GetDataRecord);
      this.SetTrueFalse("data_record_table", ref info.Hash, ref this.GetDataRecord);

      this.SetTrueFalse("config", ref info.Hash, ref this.GetConfiguration);
      this.SetTrueFalse("configuration", ref info.Hash, ref this.GetConfiguration);
      this.SetTrueFalse("config_table", ref info.Hash, ref this.GetConfiguration);
      this.SetTrueFalse("configuration_table", ref info.Hash, ref this.GetConfiguration);
      this.SetTrueFalse("control", ref info.Hash, ref this.GetControl);
      this.SetTrueFalse("control_table", ref info.Hash, ref this.GetControl);
      this.SetTrueFalse("help", ref info.Hash, ref this.GetHelp);
      this.SetTrueFalse("fix", ref info.Hash, ref this.GetFix);

      // The resolution flags follow the same rule: a key absent from the query keeps its prior
      // value.
      this.SetTrueFalse("second", ref info.Hash, ref this.Resolutions.Second);
      this.SetTrueFalse("minute", ref info.Hash, ref this.Resolutions.Minute);
      this.SetTrueFalse("hour", ref info.Hash, ref this.Resolutions.Hour);
      this.SetTrueFalse("day", ref info.Hash, ref this.Resolutions.Day);
      this.SetTrueFalse("delta", ref info.Hash, ref this.Resolutions.Delta);


      // The value is taken as seconds since the Unix epoch in UTC and converted to local time; for
      // example, 86400 gives the moment one day after the epoch, shown in local time. An
      // unparsable value leaves the date unset.
      if (info.Hash.ContainsKey("data_record_from"))
      {
        string str = info.Hash["data_record_from"].ToString();
        uint ret = 0;
        if (SomeFunctions.TryParseAndWriteUInt(str, ref ret, 0, uint.MaxValue))
        {
          this.Resolutions.AllRecordsAfterThisDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(ret).ToLocalTime();
        }
      }

      if (info.Hash.ContainsKey("data_record_id"))
      {
        string str = info.Hash["data_record_id"].ToString();
        uint ret = 0;
        if (SomeFunctions.TryParseAndWriteUInt(str, ref ret, 0, uint.MaxValue))
        {
          // Only a single record id can be requested, and it replaces any list already in
          // Resolutions.
          this.Resolutions.DataRecordIds = new List<uint>() { ret };
        }
      }

      if (info.Hash.ContainsKey("data_record_next"))
      {
        string str = info.Hash["data_record_next"].ToString();
        uint ret = 0;
        if (SomeFunctions.TryParseAndWriteUInt(str, ref ret, 0, uint.MaxValue))
        {
          this.Resolutions.Next = ret;
        }
      }


      // Event filter
      if (info.Hash.ContainsKey("newEvents"))
      {
        // Parsed directly into GetOnlyEventToSend, with the bounds 0 and 100 passed to the helper.
        // Without the key, the field stays 0.
        SomeFunctions.TryParseAndWriteInt(info.Hash["newEvents"].ToString(), ref this.GetOnlyEventToSend, false, 0, 100);
      }

      //Path
      if (info.Hash.ContainsKey("path"))
      {
        this.RequestedPath = (string)info.Hash["path"];
      }
      // An explicit path wins. Otherwise a few file names map to fixed paths, with dc_system.xml
      // and dc_system1.xml sharing one, and any other request leaves Path empty.
      if (this.RequestedPath != "")
      {
        this.Path = this.RequestedPath;
      }
      else if (info.AskedFile == "energy_system.xml")
      {
        this.Path = "/site/energy_system";
      }
      else if (info.AskedFile == "dc_system.xml" || info.AskedFile =="dc_system1.xml" )
      {
        this.Path = "/site/energy_system/1/dc_system/1/";
      }
      else if (info.AskedFile == "dc_system2.xml")
      {
        this.Path = "/site/energy_system/1/dc_system/2/";
      }

      if (info.Hash.Contains("equ_type"))
      {
        // Splits on commas without trimming, so 'a, b' yields 'a' and ' b'.
        this.EquType = new List<string>(((string)info.Hash["equ_type"]).Split(','));
      }
    }

    /// <summary>
    /// A missing key, which the Hashtable returns as null, leaves the flag unchanged; 'false' in
    /// any case clears it, and every other value sets it. For data only, a value other than 'true'
    /// is also kept as an element filter. For example, data=battery turns GetData on and stores
    /// 'battery'. Since data is read once per request, the Add never meets an existing key.
    /// </summary>
    private void SetTrueFalse(string key, ref Hashtable ahash, ref bool theref)
    {
     
      if (ahash[key] != null)
      {

        if (ahash[key].ToString().ToLower() == "false")
        {
          theref = false;
        }
        else
        {
          theref = true;
          if (ahash[key].ToString().ToLower() != "true")
          {
            if (key == "data")
            {
              this.ElementFilters.Add(key, new ElementFilter(ahash[key].ToString()));
            }
          }
        }
      }
    }



    public int Level;
    public bool GetDescription;
    public bool GetAlarm;
    public bool GetAlarmUnactive;
    public bool GetEvent;
    public bool GetData;
    public bool GetDataRecord;
    public bool GetConfiguration;
    public bool GetControl;
    public bool GetHelp;
    public bool GetModbusInfo;
    public bool GetFix;
    public bool Notable;
    /// <summary>
    /// Number of new events requested through newEvents; 0 when not given.
    /// </summary>
    public int GetOnlyEventToSend;

    public string RequestedPath;
    public bool ValueOnly;
    public string Path;
    public bool GetLicInfo;
    public int AuthId;
    public List<string> EquType;
    public Dictionary<string, ElementFilter> ElementFilters;
    public Elements.ElementDataRecord.RecordResolutionsToGet Resolutions;


    /// <summary>
    /// Preset at level 0 with most sections on, except events, data records and fixes. Resolutions
    /// is null here, unlike after either constructor.
    /// </summary>
    static public EtsiXmlInfo EquManualDef
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        EtsiXmlInfo info = new EtsiXmlInfo();
        info.Level = 0;
        info.GetDescription = true;
        info.GetAlarm = true;
        info.GetEvent = false;
        info.GetConfiguration = true;
        info.GetData = true;
        info.GetDataRecord = false;
        info.GetAlarmUnactive = true;
        info.GetControl = true;
        info.GetFix = false;
        info.GetHelp = true;
        info.GetOnlyEventToSend = 0;
        info.Notable = false;
        info.Path = "";
        info.RequestedPath = "";
        info.Resolutions = null;
        info.ValueOnly = false;
        info.GetLicInfo = true;
        return info;
      }
    }



    /// <summary>
    /// Preset at level 10 with every section on except data records, fixes, help and GetLicInfo,
    /// and with null Resolutions.
    /// </summary>
    static public EtsiXmlInfo Diagnostic
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        EtsiXmlInfo info = new EtsiXmlInfo();
        info.Level = 10;
        info.GetDescription = true;
        info.GetAlarm = true;
        info.GetEvent = true;
        info.GetConfiguration = true;
        info.GetData = true;
        info.GetDataRecord = false;
        info.GetAlarmUnactive = true;
        info.GetControl = true;
        info.GetFix = false;
        info.GetHelp = false;
        info.GetOnlyEventToSend = 0;
        info.Notable = false;
        info.Path = "";
        info.RequestedPath = "";
        info.Resolutions = null;
        info.ValueOnly = false;
        info.GetLicInfo = false;
        return info;
      }
    }


    /// <summary>
    /// Preset at level 5 that requests only data records. Only Second is set in the new
    /// Resolutions, so the other resolution flags keep the type's defaults, and GetLicInfo and
    /// GetModbusInfo stay false.
    /// </summary>
    static public EtsiXmlInfo SaveDataRecordDefault
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        EtsiXmlInfo info = new EtsiXmlInfo();
        info.Level = 5;
        info.GetDescription = false;
        info.GetAlarm = false;
        info.GetEvent = false;
        info.GetConfiguration = false;
        info.GetData = false;
        info.GetDataRecord = true;
        info.GetAlarmUnactive = false;
        info.GetControl = false;
        info.GetFix = false;
        info.GetHelp = false;
        info.GetOnlyEventToSend = 0;
        info.Notable = false;
        info.Path = "";
        info.RequestedPath = "";
        info.Resolutions = new ElementDataRecord.RecordResolutionsToGet() { Second = false };
        info.ValueOnly = false;
        return info;
      }
    }


  }
}
