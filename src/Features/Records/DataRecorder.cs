/*
 * Keeps the list of element data records, drives their periodic shifting and consolidation, and
 * exposes totals, commands, configuration and a CSV download for them. A scheduled callback
 * registered in InitFeature passes the cached record array and current time to a
 * DataRecordsShifter, then archives or saves through the XML generator depending on the shifter's
 * counters and flags. The Bind methods attach data, control and config elements to an equipment,
 * each backed by a delegate or entry defined here. ProcessCsvRequest turns query parameters into a
 * resolution, aggregate type, header style and grouping interval for EquipmentCsv. The static
 * helpers merge several records into one time-sorted table with one column per record, then
 * optionally bucket rows by a floored time.
 */
namespace ZalmeMex.Features.Records
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using ZalmeMex.CStr;
  using ZalmeMex.Collections;
  using ZalmeMex.Elements;
  using ZalmeMex.Entry;
  using ZalmeMex.Equipments;
  using ZalmeMex.EquipmentBase;
  using ZalmeMex.Features.Content;
  using ZalmeMex.Emulation.Site;
  using ZalmeMex.Features.Feature;
  using ZalmeMex.Features.License;
  using ZalmeMex.Features.Scheduler;
  using ZalmeMex.Features.Strings;
  using ZalmeMex.Features.Time;
  using ZalmeMex.Features.WebSrv;
  using ZalmeMex.Monitoring;
  using ZalmeMex.Optimization;

  /// <summary>
  /// Shares ElementDataRecords, the shifter and AutoArchivePeriodInHour between the scheduler
  /// callback, the element handlers and the HTTP handler.
  /// </summary>
  public class DataRecorder : CompasFeature, IGenerateContent
  {
    #region StandardFunctions
    public DataRecorder( CompasGlobals compasGlobals )
      : base( compasGlobals, "Data Record", null )
    {
      this.ElementDataRecords = new CachedCollection<ElementDataRecord>();
      // InitLogger runs before the shifter is built so that this.Logger is already set when it is
      // handed to DataRecordsShifter.
      this.InitLogger( "Data Recorder", 10 );
      this._dataRecordsShifter = new DataRecordsShifter( this.Logger, TimeMgr.CachedNow );
      // Each of the four entries calls back into a Get method on every read, so the published
      // totals always reflect the current record sizes rather than a stored value.
      this._entTotalSizeRecordsSeconds = new EntUintDelegate( new EntUintDelegate.ReadUintDelegate( this.GetSizeRecordsSeconds ) );
      this._entTotalSizeRecordsMinutes = new EntUintDelegate( new EntUintDelegate.ReadUintDelegate( this.GetSizeRecordsMinutes ) );
      this._entTotalSizeRecordsHours = new EntUintDelegate( new EntUintDelegate.ReadUintDelegate( this.GetSizeRecordsHours ) );
      this._entTotalSizeRecordsDays = new EntUintDelegate( new EntUintDelegate.ReadUintDelegate( this.GetSizeRecordsDays ) );
      // The archive-on-alarm flag starts from the core option and can later be changed through
      // config element 85.
      this._entArchiveOnAlarms = new EntBoolCf( compasGlobals.CoreOptions.EnableArchiveRecordsOnAlarmByDefault );
    }

    public override string FeatureDescription()
    {
      return "Generic data logger, with second or delta polling, with minute/hour/day consolidation.";
    }

    /// <summary>
    /// Pass-through to the shifter, which holds all timing state; this class keeps no copy.
    /// </summary>
    public DateTime InitDateTime
    {
      get
      {
        return this._dataRecordsShifter.InitDateTime;
      }
    }

    public DateTime LastShiftMinuteCompleted
    {
      get
      {
        return this._dataRecordsShifter.RecordsLastShiftMinutesUtcFinished;
      }
    }

    public DateTime LastShiftSecondCompleted
    {
      get
      {
        return this._dataRecordsShifter.RecordsLastShiftSecondsUtcFinished;
      }
    }

    /// <summary>
    /// Copies the shifter's last completed second and minute shift times into the request as
    /// cutoffs, so a reader's view stops at the last finished shift. A null request is ignored.
    /// </summary>
    public void SnapshotLastProcessedDateTime( ElementDataRecord.RecordResolutionsToGet info )
    {
      if( info == null )
      {
        return;
      }
      info.OnlySecondRecordsBeforeThisDateUtc = this._dataRecordsShifter.RecordsLastShiftSecondsUtcFinished;
      info.OnlyMinuteRecordsBeforeThisDateUtc = this._dataRecordsShifter.RecordsLastShiftMinutesUtcFinished;
    }

    protected override void InitFeature()
    {
      // Without this registration nothing ever calls CheckProcessDataRecords, so no shifting,
      // auto-archiving or auto-saving happens.
      this.CompasGlobals.ScheduledFunctions.RegisterScheduledFunction( "Manage Data Records", new ScheduledFunction.TheFunction( this.CheckProcessDataRecords ), 250 );
    }
    #endregion

    #region ElementUtilities
    public ElementControl Ec40EmulateRecords { get; private set; }

    /// <summary>
    /// Passes the bounds 0 and 366 to the parse helper and stores the value only when the helper
    /// reports success, returning false otherwise. For example "24" sets a 24-hour period; 0 turns
    /// auto-archiving off because CheckProcessDataRecords requires a positive period.
    /// </summary>
    public bool SetAutoSaveDataRecordPeriod( string text )
    {
      uint periodUInt = 0;
      if( SomeFunctions.TryParseAndWriteUInt( text, ref periodUInt, 0, 366 ) )
      {
        this.AutoArchivePeriodInHour = (int)periodUInt;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Sets to zero the counter that CheckProcessDataRecords compares against
    /// AutoArchivePeriodInHour.
    /// </summary>
    public void ResetAutoArchiveCounter()
    {
      this._dataRecordsShifter.AutoArchivePeriodInHourCounter = 0;
    }
    #endregion

    #region ElementDataRecords
    public readonly CachedCollection<ElementDataRecord> ElementDataRecords;
    private readonly DataRecordsShifter _dataRecordsShifter;

    /// <summary>
    /// Called by the scheduler; all follow-up work is gated on the shifter reporting that it
    /// processed something on this tick.
    /// </summary>
    private void CheckProcessDataRecords()
    {
      // is there a new minute record or a new day record
      bool isAlarmPresent = false;
      // The shifter gets the cached snapshot array and cached time, and reports through the ref
      // flag whether an alarm was seen while processing.
      if( this._dataRecordsShifter.ProcessIfNecessary( TimeMgr.CachedNow, this.ElementDataRecords.CachedArray, ref isAlarmPresent ) )
      {
        // With a period of 24, archiving happens once the shifter's counter reaches 24; with a
        // period of 0 this branch never runs.
        if( ( this.AutoArchivePeriodInHour > 0 ) && ( this._dataRecordsShifter.AutoArchivePeriodInHourCounter >= this.AutoArchivePeriodInHour ) )
        {
          this.CompasGlobals.XmlGenerator.ArchiveRecords();
        }
        // Independent of the periodic check, so a tick that meets both conditions calls
        // ArchiveRecords twice.
        if( isAlarmPresent && this._entArchiveOnAlarms.Value )
        {
          this.CompasGlobals.XmlGenerator.ArchiveRecords();
        }
        if( this._dataRecordsShifter.NeedToSaveRecords )
        {
          // A failing save is logged instead of thrown, so the scheduler keeps running. The flag
          // is cleared even after a failure, so the save waits until the shifter sets the flag
          // again.
          try
          {
            this.CompasGlobals.XmlGenerator.SaveRecords( "", true );
          }
          catch( Exception ex )
          {
            this.CompasGlobals.LogMgr.LogStringsExceptions.Exception( ex );
          }
          this._dataRecordsShifter.NeedToSaveRecords = false;
        }
      }
    }
    #endregion

    #region EntryFunctions
    private readonly EntUintDelegate _entTotalSizeRecordsSeconds;
    private readonly EntUintDelegate _entTotalSizeRecordsMinutes;
    private readonly EntUintDelegate _entTotalSizeRecordsHours;
    private readonly EntUintDelegate _entTotalSizeRecordsDays;

    /// <summary>
    /// Sums the per-record second FIFO sizes in an int and returns them as uint. For example, three
    /// records of sizes 60, 60 and 0 give 120. An empty collection gives 0.
    /// </summary>
    private UInt32 GetSizeRecordsSeconds()
    {
      int total = 0;
      for( int index = 0 ; index < this.ElementDataRecords.Count ; index++ )
      {
        total += this.ElementDataRecords[index].DataRecordConf.SizeLastSeconds;
      }
      return (uint)total;
    }

    /// <summary>
    /// Same summation as the seconds total, over the minute FIFO sizes.
    /// </summary>
    private UInt32 GetSizeRecordsMinutes()
    {
      int total = 0;
      for( int index = 0 ; index < this.ElementDataRecords.Count ; index++ )
      {
        total += this.ElementDataRecords[index].DataRecordConf.SizeLastMinutes;
      }
      return (uint)total;
    }

    /// <summary>
    /// Same summation over the hour FIFO sizes.
    /// </summary>
    private UInt32 GetSizeRecordsHours()
    {
      int total = 0;
      for( int index = 0 ; index < this.ElementDataRecords.Count ; index++ )
      {
        total += this.ElementDataRecords[index].DataRecordConf.SizeLastHours;
      }
      return (uint)total;
    }

    /// <summary>
    /// Same summation over the day FIFO sizes.
    /// </summary>
    private UInt32 GetSizeRecordsDays()
    {
      int total = 0;
      for( int index = 0 ; index < this.ElementDataRecords.Count ; index++ )
      {
        total += this.ElementDataRecords[index].DataRecordConf.SizeLastDays;
      }
      return (uint)total;
    }
    #endregion

    #region Binging
    /// <summary>
    /// Creates data elements 41 to 44 on the given equipment, each reading one of the total-size
    /// entries, with recording disabled by default. The created objects are not kept in this class.
    /// </summary>
    public void BindDa41To44( Equipment bindedEqu )
    {
      new ElementData( bindedEqu, 41, CStrSite.TotalFifoSizeOfSecondRecords, CStrSite.DataRecords, null, Elements.Unit.NoneNumber, this._entTotalSizeRecordsSeconds, RecordMode.DisabledByDefault, string.Empty );
      new ElementData( bindedEqu, 42, CStrSite.TotalFifoSizeOfMinuteRecords, CStrSite.DataRecords, null, Elements.Unit.NoneNumber, this._entTotalSizeRecordsMinutes, RecordMode.DisabledByDefault, string.Empty );
      new ElementData( bindedEqu, 43, CStrSite.TotalFifoSizeOfHourRecords, CStrSite.DataRecords, null, Elements.Unit.NoneNumber, this._entTotalSizeRecordsHours, RecordMode.DisabledByDefault, string.Empty );
      new ElementData( bindedEqu, 44, CStrSite.TotalFifoSizeOfDayRecords, CStrSite.DataRecords, null, Elements.Unit.NoneNumber, this._entTotalSizeRecordsDays, RecordMode.DisabledByDefault, string.Empty );
    }

    /// <summary>
    /// The written value is ignored; any write runs the save and maps its bool result to an
    /// executed or error code.
    /// </summary>
    private SomeEnum.SetValueCode Ec33SaveRecords( string value )
    {
      return !this.SaveRecords() ? SomeEnum.SetValueCode.CommandError : SomeEnum.SetValueCode.CommandExecuted;
    }

    private SomeEnum.SetValueCode Ec34SaveCsvRecords( string value )
    {
      return !this.SaveCsvRecords() ? SomeEnum.SetValueCode.CommandError : SomeEnum.SetValueCode.CommandExecuted;
    }

    /// <summary>
    /// As with the save command, the value is ignored and the archive result decides the returned
    /// code.
    /// </summary>
    private SomeEnum.SetValueCode Ec35ArchiveRecords( string value )
    {
      return !this.ArchiveRecords() ? SomeEnum.SetValueCode.CommandError : SomeEnum.SetValueCode.CommandExecuted;
    }

    /// <summary>
    /// Success means every in-memory queue was cleared and the record files were deleted; any
    /// exception reports an error.
    /// </summary>
    private SomeEnum.SetValueCode Ec36ClearAllDataRecords( string value )
    {
      return !this.ClearAllDataRecords() ? SomeEnum.SetValueCode.CommandError : SomeEnum.SetValueCode.CommandExecuted;
    }

    /// <summary>
    /// Runs emulation over the cached record array and always reports the command as executed.
    /// </summary>
    private SomeEnum.SetValueCode Ec40EmulateRecordsFunction( string value )
    {
      SiteEmulation.EmulateRecords( this.CompasGlobals.DataRecorder.ElementDataRecords.CachedArray );
      return SomeEnum.SetValueCode.CommandExecuted;
    }

    /// <summary>
    /// Controls 33 to 36 run their handlers in a low-priority thread. Controls 33 to 35 require the
    /// Record license, 36 sets no license requirement here, and 40 requires the Emulator license.
    /// </summary>
    public void BindCt33To40( Equipment bindedEqu )
    {
      //--- Te33 ---
      ElementControl ec33SaveDataRecords = bindedEqu.ElementControl( 33, CStrSite.SaveDataRecords, CStrSite.DataRecords, null, this.Ec33SaveRecords, "Writing a '1' to this control element will force the monitoring to save all the data records. This is useful if you want to un-power the Compas monitoring. This function is called automatically everyday.", null );
      ec33SaveDataRecords.RunInLowPriorityThread = true;
      ec33SaveDataRecords.RequLic = LicInfo.Record;
      //--- Te34 ---
      ElementControl ec34SaveCsvDataRecords = bindedEqu.ElementControl( 34, CStrSite.ExportDataRecordsInCsv, CStrSite.DataRecords, null, this.Ec34SaveCsvRecords, "Writing a '1' to this control element will force the monitoring to save all the CVS records files. The CSV files are stored in the records folder.", null );
      ec34SaveCsvDataRecords.RunInLowPriorityThread = true;
      ec34SaveCsvDataRecords.RequLic = LicInfo.Record;
      //--- Te35 ---
      ElementControl ec35ArchiveDataRecords = bindedEqu.ElementControl( 35, CStrSite.ArchiveDataRecords, CStrSite.DataRecords, null, this.Ec35ArchiveRecords, "Writing a '1' to this control element will force the monitoring to archive in CSV all the data records.", null );
      ec35ArchiveDataRecords.RunInLowPriorityThread = true;
      ec35ArchiveDataRecords.RequLic = LicInfo.Record;
      //--- Te36 ---
      ElementControl ec36ClearDataRecords = bindedEqu.ElementControl( 36, CStrSite.DeleteAllDataRecords, CStrSite.DataRecords, null, this.Ec36ClearAllDataRecords, "Writing a '1' to this control element will force the monitoring to delete all the data records.", null );
      ec36ClearDataRecords.RunInLowPriorityThread = true;
      //--- Te40 ---
      this.Ec40EmulateRecords = bindedEqu.ElementControl( 40, CStrSite.EmulateRecords, CStrGeneric.DataRecords, CStrSite.Emulation, this.Ec40EmulateRecordsFunction, null, null );
      this.Ec40EmulateRecords.RequLic = LicInfo.Emulator;
    }

    /// <summary>
    /// Reads the period through CompasGlobals.DataRecorder and formats it with the shared culture
    /// so the text matches what the setter parses.
    /// </summary>
    private string Ee82GetAutoArchivePeriodHour()
    {
      return this.CompasGlobals.DataRecorder.AutoArchivePeriodInHour.ToString( StringMgr.TheCultureInfo );
    }

    /// <summary>
    /// A value the parse helper rejects is reported as BadArgument and the stored period is left
    /// unchanged.
    /// </summary>
    private SomeEnum.SetValueCode Ee82SetAutoArchivePeriodHour( string value )
    {
      return !this.SetAutoSaveDataRecordPeriod( value ) ? SomeEnum.SetValueCode.BadArgument : SomeEnum.SetValueCode.Ok;
    }

    /// <summary>
    /// Read by CheckProcessDataRecords on each processed tick and edited through config element 85.
    /// </summary>
    private readonly EntBoolCf _entArchiveOnAlarms;
    /// <summary>
    /// A period in hours; values of 0 or less disable the periodic archive check.
    /// </summary>
    public int AutoArchivePeriodInHour = 0;

    /// <summary>
    /// Element 82 goes through the getter/setter pair above so input is range-checked. Element 85
    /// binds the bool entry directly.
    /// </summary>
    public void BindCf82( Equipment bindedEqu )
    {
      //--- Ee82 ---
      new ElementConfig( bindedEqu, 82, CStrSite.AutoArchivePeriodDataRecord, CStrSite.DataRecords, null, Unit.Hour, this.Ee82GetAutoArchivePeriodHour, this.Ee82SetAutoArchivePeriodHour, "Period in hour to auto save records (when detailed and long duration records are needed). 0 means disabled.", string.Empty, LicInfo.Record );
      //--- Ee 85 ---
      new ElementConfig( bindedEqu, 85, InternalStr.New( "Archive on Alarms" ), CStrSite.DataRecords, null, Unit.NoneBool, this._entArchiveOnAlarms, "", LicInfo.Record );
    }
    #endregion

    #region ActionFunctions
    /// <summary>
    /// Passes false as the second argument, whereas the scheduled path passes true. An information
    /// event is added on both success and failure, and the bool feeds the control's result code.
    /// </summary>
    private bool SaveRecords()
    {
      if( this.CompasGlobals.XmlGenerator.SaveRecords( "", false ) )
      {
        this.CompasGlobals.Site.AddEvent( ElementEvent.NewInformation( CStrSite.RecordsSaved, CStrGeneric.Controller, null, SomeEnum.SeverityType.None ) );
        return true;
      }
      this.CompasGlobals.Site.AddEvent( ElementEvent.NewInformation( CStrSite.ErrorWhileSavingRecords, CStrGeneric.Controller, null, SomeEnum.SeverityType.None ) );
      return false;
    }

    /// <summary>
    /// Adds an information event for both outcomes, then returns the generator's result so the
    /// control can report it.
    /// </summary>
    private bool ArchiveRecords()
    {
      if( this.CompasGlobals.XmlGenerator.ArchiveRecords() )
      {
        this.CompasGlobals.Site.AddEvent( ElementEvent.NewInformation( CStrSite.RecordsArchived, CStrGeneric.Controller, null, SomeEnum.SeverityType.None ) );
        return true;
      }
      this.CompasGlobals.Site.AddEvent( ElementEvent.NewInformation( CStrSite.ErrorWhileSavingRecords, CStrGeneric.Controller, null, SomeEnum.SeverityType.None ) );
      return false;
    }

    /// <summary>
    /// Queues are cleared first and files deleted afterwards. An exception partway through leaves
    /// earlier queues cleared, later ones intact and the files in place, and returns false.
    /// </summary>
    private bool ClearAllDataRecords()
    {
      bool res;
      try
      {
        foreach( ElementDataRecord elementDataRecord in this.ElementDataRecords )
        {
          elementDataRecord.ClearAllQueues();
        }
        this.CompasGlobals.FileMgr.DeleteDataRecordFiles();
        res = true;
      }
      catch( Exception )
      {
        res = false;
      }
      return res;
    }

    /// <summary>
    /// Writes six files per equipment, for hour and day crossed with average, max and min. For
    /// example, DC system 2 produces es1dc2_records_hour_max.csv and sensor equipment 5 produces
    /// sa5_records_day.csv. DC systems are skipped when EnergySystem1 is null. The first exception
    /// stops further files, keeps the ones already written and returns false.
    /// </summary>
    private bool SaveCsvRecords()
    {
      bool res;
      try
      {
        if( this.CompasGlobals.Site.EnergySystem1 != null )
        {
          foreach( DcSystem dcSystem in this.CompasGlobals.Site.EnergySystem1.DicoDcSystems.Values )
          {
            EquipmentCsv.SaveCsvRecordsFile( dcSystem, "es1dc" + dcSystem.Id.ToString( StringMgr.TheCultureInfo ) + "_records_hour.csv", "hour", "", 4000, 200 );
            EquipmentCsv.SaveCsvRecordsFile( dcSystem, "es1dc" + dcSystem.Id.ToString( StringMgr.TheCultureInfo ) + "_records_hour_max.csv", "hour", "max", 4000, 200 );
            EquipmentCsv.SaveCsvRecordsFile( dcSystem, "es1dc" + dcSystem.Id.ToString( StringMgr.TheCultureInfo ) + "_records_hour_min.csv", "hour", "min", 4000, 200 );
            EquipmentCsv.SaveCsvRecordsFile( dcSystem, "es1dc" + dcSystem.Id.ToString( StringMgr.TheCultureInfo ) + "_records_day.csv", "day", "", 4000, 200 );
            EquipmentCsv.SaveCsvRecordsFile( dcSystem, "es1dc" + dcSystem.Id.ToString( StringMgr.TheCultureInfo ) + "_records_day_max.csv", "day", "max", 4000, 200 );
            EquipmentCsv.SaveCsvRecordsFile( dcSystem, "es1dc" + dcSystem.Id.ToString( StringMgr.TheCultureInfo ) + "_records_day_min.csv", "day", "min", 4000, 200 );
          }
        }
        foreach( SensorsAndActuators sensorsAndActuators in this.CompasGlobals.Site.DicoOfSensorsAndActuators.Values )
        {
          EquipmentCsv.SaveCsvRecordsFile( sensorsAndActuators, "sa" + sensorsAndActuators.Id.ToString( StringMgr.TheCultureInfo ) + "_records_hour.csv", "hour", "", 4000, 200 );
          EquipmentCsv.SaveCsvRecordsFile( sensorsAndActuators, "sa" + sensorsAndActuators.Id.ToString( StringMgr.TheCultureInfo ) + "_records_hour_max.csv", "hour", "max", 4000, 200 );
          EquipmentCsv.SaveCsvRecordsFile( sensorsAndActuators, "sa" + sensorsAndActuators.Id.ToString( StringMgr.TheCultureInfo ) + "_records_hour_min.csv", "hour", "min", 4000, 200 );
          EquipmentCsv.SaveCsvRecordsFile( sensorsAndActuators, "sa" + sensorsAndActuators.Id.ToString( StringMgr.TheCultureInfo ) + "_records_day.csv", "day", "", 4000, 200 );
          EquipmentCsv.SaveCsvRecordsFile( sensorsAndActuators, "sa" + sensorsAndActuators.Id.ToString( StringMgr.TheCultureInfo ) + "_records_day_max.csv", "day", "max", 4000, 200 );
          EquipmentCsv.SaveCsvRecordsFile( sensorsAndActuators, "sa" + sensorsAndActuators.Id.ToString( StringMgr.TheCultureInfo ) + "_records_day_min.csv", "day", "min", 4000, 200 );
        }
        res = true;
      }
      catch
      {
        res = false;
      }
      return res;
    }
    #endregion

    #region Content
    /// <summary>
    /// Publishes a text debug view of the records and a low-priority GET route that serves the CSV
    /// export.
    /// </summary>
    public void RegisterContent()
    {
      this.AddVirtualFileWithInfo( "delta_records_info.txt", this.MyTxtContent );
      this.AddRoute( HttpRoute.Get( "", "data_record.csv" ).InLowPriority(), this.ProcessCsvRequest );
    }

    private void MyTxtContent( ref StringBuilder strB, RequestInfo info )
    {
      // Uses the cached array so the dump works on a snapshot of the record list.
      DeltaDataRecord.AppendDebugInfo( strB, this.ElementDataRecords.CachedArray );
    }

    /// <summary>
    /// Reads the query keys path, period, type, header and groupByInterval. Absent or unrecognised
    /// values fall back to defaults instead of failing the request.
    /// </summary>
    private void ProcessCsvRequest( HttpReq httpReq )
    {
      var info = httpReq.GetRequestInfo();
      var strb = new StringBuilder();

      string compStr = null;
      var equs = new List<Equipment>();
      if( info.Hash["path"] != null )
      {
        compStr = info.Hash["path"].ToString();
        // "all" selects every known equipment. Any other value is looked up as a single equipment,
        // and an unknown name selects nothing.
        if( compStr == "all" )
        {
          // Iterates over a fresh list copy of the dictionary values, so the loop does not
          // enumerate the live dictionary.
          foreach( Equipment equ in new List<Equipment>( this.CompasGlobals.Devices.DicoEquipments.Values ) )
          {
            equs.Add( equ );
          }
        }
        else
        {
          var equ = this.CompasGlobals.Site.GetEquipment( compStr );
          if( equ != null )
          {
            equs.Add( equ );
          }
        }
      }
      // The DC system with key 1 is used only when no path was given at all. A path that matched
      // nothing leaves the list empty and the response body empty.
      if( ( compStr == null ) && ( equs.Count == 0 ) && ( this.CompasGlobals.Site.EnergySystem1 != null ) && this.CompasGlobals.Site.EnergySystem1.DicoDcSystems.ContainsKey( 1 ) && ( this.CompasGlobals.Site.EnergySystem1.DicoDcSystems[1] != null ) )
      {
        equs.Add( this.CompasGlobals.Site.EnergySystem1.DicoDcSystems[1] );
      }

      // Minute is both the default and the result for an unknown period string.
      DateTimeOptimized.EResolution resolution = DateTimeOptimized.EResolution.Minute;
      if( info.Hash["period"] != null )
      {
        string str = info.Hash["period"].ToString();
        switch( str )
        {
          case "day":
            resolution = DateTimeOptimized.EResolution.Day;
            break;

          case "hour":
            resolution = DateTimeOptimized.EResolution.Hour;
            break;

          case "minute":
            resolution = DateTimeOptimized.EResolution.Minute;
            break;

          case "second":
            resolution = DateTimeOptimized.EResolution.Second;
            break;
        }
      }
      // Only "min" and "max" change the aggregate; anything else keeps Average.
      var recType = ERecType.Average;
      if( info.Hash["type"] != null )
      {
        string typeStr = info.Hash["type"].ToString();
        switch( typeStr )
        {
          case "min":
            recType = ERecType.Min;
            break;

          case "max":
            recType = ERecType.Max;
            break;
        }
      }
      var headerCsv = EquipmentCsv.EheaderCsv.GroupSubgroupName;
      // Licenses with the Tornenia option default to name-only headers. An explicit header
      // parameter still overrides this.
      if( this.CompasGlobals.MyLicense.HasOption( LicInfo.Tornenia ) )
      {
        headerCsv = EquipmentCsv.EheaderCsv.NameOnly;
      }
      if( info.Hash["header"] != null )
      {
        string typeStr = info.Hash["header"].ToString();
        switch( typeStr )
        {
          case "id":
            headerCsv = EquipmentCsv.EheaderCsv.Id;
            break;

          case "group-subgroup-name":
            headerCsv = EquipmentCsv.EheaderCsv.GroupSubgroupName;
            break;

          case "name":
            headerCsv = EquipmentCsv.EheaderCsv.NameOnly;
            break;
        }
      }
      // Stays 0 when the key is absent. The helper is given bounds 1 to 1000, and the grouping
      // code treats any value of 1 or less as no grouping.
      uint groupByInterval = 0;
      if( info.Hash["groupByInterval"] != null )
      {
        string typeStr = info.Hash["groupByInterval"].ToString();
        SomeFunctions.TryParseAndWriteUInt( typeStr, ref groupByInterval, 1, 1000 );
      }

      // Without the Record option the body is the translated license message. With the option but
      // no equipment, the body stays empty.
      if( this.CompasGlobals.MyLicense.HasOption( LicInfo.Record ) )
      {
        if( equs.Count > 0 )
        {
          strb.Append( EquipmentCsv.GetCsvFileV2( equs, resolution, recType, headerCsv, info.TimeZone, groupByInterval ) );
        }
      }
      else
        strb.Append( CStrGeneric.LicenseRequired.Translate( info.Lang ) );
      // Assigned on every path, so the response always carries this builder, even when it is
      // empty.
      httpReq.TheResponse.ContentStrb = strb;
    }
    #endregion

    #region relocated from consolidation class
    /// <summary>
    /// Chooses which field of a DateAvMinMax item, or which aggregate across a group, fills a
    /// column.
    /// </summary>
    public enum ERecType
    {
      Average,
      Min,
      Max
    }

    /// <summary>
    /// Subtracts the remainder of the second, minute or hour field modulo the interval; other
    /// fields stay as they were. For example, Minute with interval 15 turns 10:37:00 into 10:30:00,
    /// and interval 7 turns 10:59 into 10:56 because buckets restart every hour. Day resolution is
    /// returned unchanged, and an interval of 0 would divide by zero, which the grouping caller
    /// avoids by only calling with intervals above 1.
    /// </summary>
    public static DateTime FloorDateTime( DateTime dt, DateTimeOptimized.EResolution resolution, uint interval )
    {
      switch( resolution )
      {
        case DateTimeOptimized.EResolution.Second:
          return dt.AddSeconds( -( dt.Second % (long)interval ) );

        case DateTimeOptimized.EResolution.Minute:
          return dt.AddMinutes( -( dt.Minute % (long)interval ) );

        case DateTimeOptimized.EResolution.Hour:
          return dt.AddHours( -( dt.Hour % (long)interval ) );
      }
      // day resolution is not floored
      return dt;
    }

    /// <summary>
    /// Rows later than to are dropped only in the grouping pass; the two early returns hand back
    /// every row from from onward.
    /// </summary>
    public static Dictionary<DateTime, float[]> ConsolidateRecordsAndGroupByInterval( List<ElementDataRecord> records, DateTimeOptimized.EResolution resolution, List<ERecType> recTypes, DateTime from, DateTime to, uint groupByInterval )
    {
      var recordsByDateTime = ConsolidateRecords( records, resolution, recTypes, from );
      // shortcut if not needed
      if( recordsByDateTime.Count == 0 )
      {
        return recordsByDateTime;
      }
      if( groupByInterval <= 1 )
      {
        return recordsByDateTime;
      }

      // floor the time
      var recordsByDateTimeGrouped = new Dictionary<DateTime, List<float[]>>();
      // Rows sharing a floored time are collected together, so each group keeps the column arrays
      // of all its source rows.
      foreach( var kvp in recordsByDateTime )
      {
        DateTime dt = kvp.Key;
        if( dt > to )
        {
          continue;
        }
        dt = FloorDateTime( dt, resolution, groupByInterval );
        if( !recordsByDateTimeGrouped.ContainsKey( dt ) )
        {
          recordsByDateTimeGrouped.Add( dt, new List<float[]>() );
        }
        recordsByDateTimeGrouped[dt].Add( kvp.Value );
      }

      // Group the values with the correct recType
      var recordsByDateTimeGroupedValues = new Dictionary<DateTime, float[]>();
      foreach( var kvp in recordsByDateTimeGrouped )
      {
        // Every group received at least one array when it was created, and every array has one
        // slot per record, so the first array gives the column count.
        int valuesCount = kvp.Value[0].Length;
        var newValues = new float[valuesCount];
        recordsByDateTimeGroupedValues.Add( kvp.Key, newValues );
        for( int i = 0 ; i < valuesCount ; i++ )
        {
          float valueMax = float.MinValue;
          float valueMin = float.MaxValue;
          bool someRecords = false;
          int count = 0;
          float valueSum = 0;
          // NaN cells are skipped, so a gap in one row does not poison the group. For example, an
          // Average column with 2, NaN and 4 gives 6 / 2 = 3.
          foreach( float[] value in kvp.Value )
          {
            float v = value[i];
            if( float.IsNaN( v ) )
            {
              continue;
            }
            if( valueMax < v )
            {
              valueMax = v;
            }
            if( valueMin > v )
            {
              valueMin = v;
            }
            valueSum += v;
            count++;
            someRecords = true;
          }
          // A column that is NaN in every row of the group stays NaN instead of showing the
          // float.MinValue or float.MaxValue seeds.
          if( someRecords )
          {
            // Uses the caller's recTypes even at second resolution, where ConsolidateRecords took
            // averages, so a Min column there is the minimum of averages.
            switch( recTypes[i] )
            {
              case ERecType.Average:
                newValues[i] = valueSum / count;
                break;

              case ERecType.Min:
                newValues[i] = valueMin;
                break;

              case ERecType.Max:
                newValues[i] = valueMax;
                break;
            }
          }
          else
          {
            newValues[i] = float.NaN;
          }
        }
      }
      return recordsByDateTimeGroupedValues;
    }

    /// <summary>
    /// Builds one row per distinct timestamp at or after from, with one column per record in list
    /// order and NaN where a record has no item. Throws when recTypes and records differ in count.
    /// </summary>
    static Dictionary<DateTime, float[]> ConsolidateRecords( List<ElementDataRecord> records, DateTimeOptimized.EResolution resolution, List<ERecType> recTypes, DateTime from )
    {
      int recordsCount = records.Count;
      var recordsByDateTime = new Dictionary<DateTime, float[]>();
      if( recTypes.Count != recordsCount )
      {
        throw new Exception( "Records count does not match RecTypes" );
      }
      for( int recordIndex = 0 ; recordIndex < recordsCount ; recordIndex++ )
      {
        var record = records[recordIndex];
        var recType = recTypes[recordIndex];
        // Get list
        QueueOfDateAvMinMax list = null;
        // A resolution outside these four cases leaves list null.
        switch( resolution )
        {
          case DateTimeOptimized.EResolution.Day:
            list = record.LastDays;
            break;

          case DateTimeOptimized.EResolution.Hour:
            list = record.LastHours;
            break;

          case DateTimeOptimized.EResolution.Minute:
            list = record.LastMinutes;
            break;

          case DateTimeOptimized.EResolution.Second:
            // convert seconds to a queue of DateAvMinMax
            list = record.LastSeconds.ToQueueOfDateAvMinMax();
            recType = ERecType.Average;
            break;
        }

        // add missing dates in the final data
        foreach( DateAvMinMax item in list )
        {
          // For example, if record A has 10:00 and 10:01 and record B has only 10:01, the rows
          // become 10:00 = [a, NaN] and 10:01 = [a, b].
          if( item.Time < from )
          {
            continue;
          }
          if( !recordsByDateTime.ContainsKey( item.Time ) )
          {
            var newValues = new float[recordsCount];
            for( int i = 0 ; i < recordsCount ; i++ )
            {
              newValues[i] = float.NaN;
            }
            recordsByDateTime.Add( item.Time, newValues );
          }
          switch( recType )
          {
            case ERecType.Average:
              recordsByDateTime[item.Time][recordIndex] = item.Average;
              break;

            case ERecType.Min:
              recordsByDateTime[item.Time][recordIndex] = item.Min;
              break;

            case ERecType.Max:
              recordsByDateTime[item.Time][recordIndex] = item.Max;
              break;
          }
        }
      }

      // sort the records
      var recordsByDateTimeOrderedByDateTime = new Dictionary<DateTime, float[]>();
      var recordsByDateTimeOrderedByDateTimeKeys = new List<DateTime>();
      foreach( DateTime key in recordsByDateTime.Keys )
      {
        recordsByDateTimeOrderedByDateTimeKeys.Add( key );
      }
      recordsByDateTimeOrderedByDateTimeKeys.Sort();
      foreach( DateTime key in recordsByDateTimeOrderedByDateTimeKeys )
      {
        recordsByDateTimeOrderedByDateTime.Add( key, recordsByDateTime[key] );
      }

      return recordsByDateTimeOrderedByDateTime;
    }
    #endregion
  }
}
