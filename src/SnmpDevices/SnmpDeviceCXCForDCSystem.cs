/*
 * Models a DC power system polled over SNMP. The constructor registers scalar battery and load
 * readings, trap identifiers, nine alarm tables and a block of rectifier summary values against
 * this device. Each alarm row pairs a string entry holding the alarm's name with an int entry
 * holding its active flag, and wraps the pair in an ElementAlarm. That alarm is active while the
 * flag is nonzero and takes the device's name text whenever the name entry refreshes. The 80
 * alarms built this way collect in a private table, which AddToAlarmTableDcSystemRelated links to
 * an equipment in one pass.
 */
using ZalmeMex.Elements;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.SnmpDevices
{
  /// <summary>
  /// All entries, traps and alarms are created once in the constructor; the class has no refresh or
  /// polling logic of its own.
  /// </summary>
  public class SnmpDeviceCXCForDCSystem : SnmpDevice
  {
    public EntryFloatSnmp EntVBat;
    public EntryFloatSnmp EntVLoad;
    public EntryFloatSnmp EntIbat;
    public EntryFloatSnmp EntILoad;
    public EntryIntSNMP EntSysMajorAlarm;
    public EntryIntSNMP EntSysMinorAlarm;
    /// <summary>
    /// In each Name/Active list pair filled below, both lists get one Add per loop iteration, so
    /// index i in the name list and index i in the active list describe the same table row, i + 1.
    /// </summary>
    public System.Collections.Generic.List<EntryStringSNMP> EntRectifierAlarmName;
    public System.Collections.Generic.List<EntryIntSNMP> EntRectifierAlarmActive;
    public System.Collections.Generic.List<EntryStringSNMP> EntDigAlarmName;
    public System.Collections.Generic.List<EntryIntSNMP> EntDigAlarmActive;
    public System.Collections.Generic.List<EntryStringSNMP> EntCurrAlarmName;
    public System.Collections.Generic.List<EntryIntSNMP> EntCurrAlarmActive;
    public System.Collections.Generic.List<EntryStringSNMP> EntVoltageAlarmName;
    public System.Collections.Generic.List<EntryIntSNMP> EntVoltageAlarmActive;
    public System.Collections.Generic.List<EntryStringSNMP> EntBattAlarmName;
    public System.Collections.Generic.List<EntryIntSNMP> EntBattAlarmActive;
    public System.Collections.Generic.List<EntryStringSNMP> SysCntrlName;
    public System.Collections.Generic.List<EntryIntSNMP> SysCntrlValue;
    public EntryFloatSnmp RectTotalRectifierCurrent;
    public EntryFloatSnmp RectAvgDCVoltage;
    public EntryFloatSnmp RectAvgACVoltage;
    public EntryIntSNMP RectNbrAcquiredRectifiers;
    public EntryIntSNMP RectNbrSourcingRectifiers;
    public EntryIntSNMP RectNbrFailedRectifiers;
    public EntryIntSNMP RectNbrMinorAlarmRectifiers;
    public EntryIntSNMP RectNbrComLostRectifiers;
    public EntryIntSNMP RectNbrACFailedRectifiers;
    public EntryIntSNMP RectNbrOutOfTolerance;
    public EntryIntSNMP RectNbrLockedOutRectifiers;
    public EntryIntSNMP RectNbrEqualizeRectifiers;
    public EntryIntSNMP RectNbrCurrentLimitRectifiers;
    public EntryIntSNMP RectNbrPowerLimitRectifiers;
    public EntryIntSNMP RectNbrFanFailedRectifiers;
    public EntryIntSNMP RectNbrPowerSavingRectifiers;
    public EntryFloatSnmp RectAvgACPhaseR;
    public EntryFloatSnmp RectAvgACPhaseS;
    public EntryFloatSnmp RectAvgACPhaseT;
    /// <summary>
    /// Holds every ElementAlarm the constructor builds, in loop order. Readonly only fixes the
    /// reference; the loops add to the collection, and AddToAlarmTableDcSystemRelated only reads
    /// it.
    /// </summary>
    private readonly Elements.CollectionOfElements<ElementAlarm> _tableAlarmDevice;

    /// <summary>
    /// Runs once, before the first instance or static member of this class is used, and sets the
    /// type and subtype strings for this device kind.
    /// </summary>
    static SnmpDeviceCXCForDCSystem()
    {
      MyType = "CXC_DC";
      MySubType = "";
    }
    
    public SnmpDeviceCXCForDCSystem(CompasGlobals compasMonitoringGlobals, DeviceInfoSNMP devInfoSNMP)
      : base(compasMonitoringGlobals, devInfoSNMP)
    {
      // The lists must exist before the loops below, which call Add on them; a null list there
      // would throw on the first iteration.
      EntRectifierAlarmName = new System.Collections.Generic.List<EntryStringSNMP>();
      EntRectifierAlarmActive = new System.Collections.Generic.List<EntryIntSNMP>();
      EntDigAlarmName = new System.Collections.Generic.List<EntryStringSNMP>();
      EntDigAlarmActive = new System.Collections.Generic.List<EntryIntSNMP>();
      EntCurrAlarmName = new System.Collections.Generic.List<EntryStringSNMP>();
      EntCurrAlarmActive = new System.Collections.Generic.List<EntryIntSNMP>();
      EntVoltageAlarmName = new System.Collections.Generic.List<EntryStringSNMP>();
      EntVoltageAlarmActive = new System.Collections.Generic.List<EntryIntSNMP>();
      EntBattAlarmName = new System.Collections.Generic.List<EntryStringSNMP>();
      EntBattAlarmActive = new System.Collections.Generic.List<EntryIntSNMP>();
      SysCntrlName = new System.Collections.Generic.List<EntryStringSNMP>();
      SysCntrlValue = new System.Collections.Generic.List<EntryIntSNMP>();
      _tableAlarmDevice = new Elements.CollectionOfElements<ElementAlarm>();

      // Scalar readings: each takes a key, an OID whose last arc is .0 (the scalar instance), and
      // a conversion delegate applied to the raw SNMP value.
      EntVBat = new EntryFloatSnmp(this, "VBAT", "1.3.6.1.4.1.7309.4.1.1.1.0", EntryFloatSnmp.FloatToIntDivideBy100);
      EntVLoad = new EntryFloatSnmp(this, "VLOAD", "1.3.6.1.4.1.7309.4.1.1.2.0", EntryFloatSnmp.FloatToIntDivideBy100);
      EntIbat = new EntryFloatSnmp(this, "IBAT", "1.3.6.1.4.1.7309.4.1.1.3.0", EntryFloatSnmp.FloatToIntDivideBy100);
      EntILoad = new EntryFloatSnmp(this, "ILOAD", "1.3.6.1.4.1.7309.4.1.1.4.0", EntryFloatSnmp.FloatToIntDivideBy100);
      EntSysMajorAlarm = new EntryIntSNMP(this, "MajorAlarm", "1.3.6.1.4.1.7309.4.1.1.5.0", EntryIntSNMP.IntToIntNoConversion);
      EntSysMinorAlarm = new EntryIntSNMP(this, "MinorAlarm", "1.3.6.1.4.1.7309.4.1.1.6.0", EntryIntSNMP.IntToIntNoConversion);
      
      // Trap identifiers are created against this device by OID; the constructor keeps no
      // reference to any of them after this point.
      SNMPTrapOid GDcPwrSysAlarmActiveTrap = new SNMPTrapOid(this, "dcPwrSysAlarmActiveTrap", "1.3.6.1.4.1.7309.4.1.3.0.1");
      SNMPTrapOid GDcPwrSysAlarmClearedTrap = new SNMPTrapOid(this, "dcPwrSysAlarmClearedTrap", "1.3.6.1.4.1.7309.4.1.3.0.2");
      new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.3");
      new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.4");
      new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.5");
      new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.6");
      new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.7");
      new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.8");
      new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.9");
      new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.10");
      new SNMPTrapOid(this, "", "1.3.6.1.4.1.7309.4.1.3.0.11");

      
      // Each alarm block sets a base value, and an alarm's number is base + row index. With a = 0
      // the rectifier alarms get numbers 1 to 8.
      uint a = 0;
      //##################################################################################
      for (uint ind = 1; ind <= 8; ind++)
      {
        // Name and active flag come from the same table row: column 4 holds the name, column 3 the
        // flag, and ind is appended as the row index. For example, ind = 3 gives ...5.1.2.1.4.3
        // for the name and ...5.1.2.1.3.3 for the flag.
        var alname = new EntryStringSNMP(this, "RectAlName" + ind, "1.3.6.1.4.1.7309.4.1.5.1.2.1.4." + ind);
        EntRectifierAlarmName.Add(alname);
        var alactive = new EntryIntSNMP(this, "RectAltActive" + ind, "1.3.6.1.4.1.7309.4.1.5.1.2.1.3." + ind);
        EntRectifierAlarmActive.Add(alactive);
        // The alarm starts with the entry's key as its name, for example "RectAlName3", with
        // category "Rectifiers" and Warning severity. alactive is declared inside the loop body,
        // so each activation lambda captures that iteration's own entry, not one shared across all
        // rows.
        var ea = new ElementAlarm(LinkableElements,
                                    a + ind, alname.Key.Str,
                                    "Rectifiers", SomeEnum.SeverityType.Warning, 0,
                                    new ElementAlarm.ActivationRules(() => alactive.Value != 0), "");
        _tableAlarmDevice.Add(ea);
        // Once the name entry refreshes, the alarm is renamed to the text read from the device.
        // Until then it keeps the key-based name set above.
        alname.OnRefreshedUintDelegate = () => ea.Name = alname.ValueString;
      }
      //##################################################################################
      a = 20;
      // Digital alarms get numbers 21 to 28. Each block's base must stay above the previous
      // block's highest number, or two alarms would share a number.
      for (uint ind = 1; ind <= 8; ind++)
      {
        var alname = new EntryStringSNMP(this, "DigAlName" + ind, "1.3.6.1.4.1.7309.4.1.5.2.2.1.4." + ind);
        EntDigAlarmName.Add(alname);
        var alactive = new EntryIntSNMP(this, "DigAlActive" + ind, "1.3.6.1.4.1.7309.4.1.5.2.2.1.3." + ind);
        EntDigAlarmActive.Add(alactive);
        var ea = new ElementAlarm(LinkableElements, 
                                    a + ind, alname.Key.Str, 
                                    "Digital", SomeEnum.SeverityType.Warning, 0, 
                                    new ElementAlarm.ActivationRules(() => alactive.Value != 0), "");
        _tableAlarmDevice.Add(ea);
        alname.OnRefreshedUintDelegate = () => ea.Name = alname.ValueString;
      }
      //##################################################################################
      a = 30;
      // Current alarms: only two rows, so their numbers are 31 and 32.
      for (uint ind = 1; ind <= 2; ind++)
      {
        var alname = new EntryStringSNMP(this, "CurrAlName" + ind, "1.3.6.1.4.1.7309.4.1.5.3.2.1.4." + ind);
        EntCurrAlarmName.Add(alname);
        var alactive = new EntryIntSNMP(this, "CurrAlActive" + ind, "1.3.6.1.4.1.7309.4.1.5.3.2.1.3." + ind);
        EntCurrAlarmActive.Add(alactive);
        var ea = new ElementAlarm(LinkableElements, a + ind, alname.Key.Str, 
                                   "Current", SomeEnum.SeverityType.Warning, 0, 
                                   new ElementAlarm.ActivationRules(() => alactive.Value != 0), "");
        _tableAlarmDevice.Add(ea);
        alname.OnRefreshedUintDelegate = () => ea.Name = alname.ValueString;
      }
      //##################################################################################
      a = 40;
      // Voltage alarms: 11 rows give numbers 41 to 51. That stays below the next base of 60, so
      // adding up to 19 more rows here would still keep the numbers distinct.
      for (uint ind = 1; ind <= 11; ind++)
      {
        var alname = new EntryStringSNMP(this, "VoltAlName" + ind, "1.3.6.1.4.1.7309.4.1.5.4.2.1.4." + ind);
        EntVoltageAlarmName.Add(alname);
        var alactive = new EntryIntSNMP(this, "VoltAltActive" + ind, "1.3.6.1.4.1.7309.4.1.5.4.2.1.3." + ind);
        EntVoltageAlarmActive.Add(alactive);
        var ea = new ElementAlarm(LinkableElements, a + ind, alname.Key.Str, 
                                  "Voltage", SomeEnum.SeverityType.Warning, 0,
                                  new ElementAlarm.ActivationRules(() => alactive.Value != 0), "");
        _tableAlarmDevice.Add(ea);
        alname.OnRefreshedUintDelegate = () => ea.Name = alname.ValueString;
      }
      //##################################################################################
      a = 60;
      // Battery alarms use table 5.5 and get numbers 61 to 66, each in category "Battery".
      for (uint ind = 1; ind <= 6; ind++)
      {
        var alname = new EntryStringSNMP(this, "SysBattAlName" + ind, "1.3.6.1.4.1.7309.4.1.5.5.2.1.4." + ind);
        EntVoltageAlarmName.Add(alname);
        var alactive = new EntryIntSNMP(this, "SysBattAlActive" + ind, "1.3.6.1.4.1.7309.4.1.5.5.2.1.3." + ind);
        EntVoltageAlarmActive.Add(alactive);
        var ea = new ElementAlarm(LinkableElements, a + ind, alname.Key.Str, 
                                   "Battery",SomeEnum.SeverityType.Warning, 0, 
                                   new ElementAlarm.ActivationRules(() => alactive.Value != 0), "");
        _tableAlarmDevice.Add(ea);
        alname.OnRefreshedUintDelegate = () => ea.Name = alname.ValueString;
      }
      //##################################################################################
      a = 70;
      // Temperature alarms use table 5.6 and get numbers 71 to 75.
      for (uint ind = 1; ind <= 5; ind++)
      {
        var alname = new EntryStringSNMP(this, "SysTempAlName" + ind, "1.3.6.1.4.1.7309.4.1.5.6.2.1.4." + ind);
        EntVoltageAlarmName.Add(alname);
        var alactive = new EntryIntSNMP(this, "SysTempAlActive" + ind, "1.3.6.1.4.1.7309.4.1.5.6.2.1.3." + ind);
        EntVoltageAlarmActive.Add(alactive);
        var ea = new ElementAlarm(LinkableElements, a + ind, alname.Key.Str, "Temperature",
                                  SomeEnum.SeverityType.Warning, 0, new ElementAlarm.ActivationRules(() => alactive.Value != 0), "");
        _tableAlarmDevice.Add(ea);
        alname.OnRefreshedUintDelegate = () => ea.Name = alname.ValueString;
      }
      //##################################################################################
      a = 80;
      // Custom alarms form the largest block: 20 rows give numbers 81 to 100. That leaves 101 to
      // 110 unused before the next base.
      for (uint ind = 1; ind <= 20; ind++)
      {
        var alname = new EntryStringSNMP(this, "SysCustomAlName" + ind, "1.3.6.1.4.1.7309.4.1.5.7.2.1.4." + ind);
        EntVoltageAlarmName.Add(alname);
        var alactive = new EntryIntSNMP(this, "SysCustomAlActive" + ind, "1.3.6.1.4.1.7309.4.1.5.7.2.1.3." + ind);
        EntVoltageAlarmActive.Add(alactive);
        var ea = new ElementAlarm(LinkableElements, a + ind, alname.Key.Str, 
                                  "Custom", SomeEnum.SeverityType.Warning, 0, 
                                  new ElementAlarm.ActivationRules(() => alactive.Value != 0), "");
        _tableAlarmDevice.Add(ea);
        alname.OnRefreshedUintDelegate = () => ea.Name = alname.ValueString;
      }
      //##################################################################################
      a = 110;
      // Misc alarms use table 5.8 and get numbers 111 to 117.
      for (uint ind = 1; ind <= 7; ind++)
      {
        var alname = new EntryStringSNMP(this, "SysMiscAlName" + ind, "1.3.6.1.4.1.7309.4.1.5.8.2.1.4." + ind);
        EntVoltageAlarmName.Add(alname);
        var alactive = new EntryIntSNMP(this, "SysMiscAlActive" + ind, "1.3.6.1.4.1.7309.4.1.5.8.2.1.3." + ind);
        EntVoltageAlarmActive.Add(alactive);
        var ea = new ElementAlarm(LinkableElements, a + ind, alname.Key.Str,
                                  "Misc", SomeEnum.SeverityType.Warning, 0,
                                  new ElementAlarm.ActivationRules(() => alactive.Value != 0), "");
        _tableAlarmDevice.Add(ea);
        alname.OnRefreshedUintDelegate = () => ea.Name = alname.ValueString;
      }
      //##################################################################################
      a = 120;
      // Ctrl alarms: 13 rows give numbers 121 to 133, the highest alarm number on this device.
      for (uint ind = 1; ind <= 13; ind++)
      {
        var alname = new EntryStringSNMP(this, "SysCtrlAlName" + ind, "1.3.6.1.4.1.7309.4.1.5.9.2.1.4." + ind);
        EntVoltageAlarmName.Add(alname);
        var alactive = new EntryIntSNMP(this, "SysCtrlAlActive" + ind, "1.3.6.1.4.1.7309.4.1.5.9.2.1.3." + ind);
        EntVoltageAlarmActive.Add(alactive);
        var ea = new ElementAlarm(LinkableElements, a + ind, alname.Key.Str,
                                   "Ctrl", SomeEnum.SeverityType.Warning, 0,
                                   new ElementAlarm.ActivationRules(() => alactive.Value != 0), "");
        _tableAlarmDevice.Add(ea);
        alname.OnRefreshedUintDelegate = () => ea.Name = alname.ValueString;
      }
      //##################################################################################
      RectTotalRectifierCurrent = new EntryFloatSnmp(this, "TotRectCurr", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.1", EntryFloatSnmp.FloatToIntDivideBy100);
      RectAvgDCVoltage = new EntryFloatSnmp(this, "AvgDCVoltage", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.2", EntryFloatSnmp.FloatToIntDivideBy100);
      RectAvgACVoltage = new EntryFloatSnmp(this, "AvgAcVoltage", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.3", EntryFloatSnmp.FloatToIntDivideBy100);
      RectNbrAcquiredRectifiers = new EntryIntSNMP(this, "NbrAcquRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.4");
      RectNbrSourcingRectifiers = new EntryIntSNMP(this, "NbrSourcingRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.5");
      RectNbrFailedRectifiers = new EntryIntSNMP(this, "NbrFailRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.6");
      RectNbrMinorAlarmRectifiers = new EntryIntSNMP(this, "NbrMinAlRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.7");
      RectNbrComLostRectifiers = new EntryIntSNMP(this, "NbrComLostRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.8");
      RectNbrACFailedRectifiers = new EntryIntSNMP(this, "NbrACFailRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.9");
      RectNbrOutOfTolerance = new EntryIntSNMP(this, "NbrOutOfTolRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.10");
      RectNbrLockedOutRectifiers = new EntryIntSNMP(this, "NbrLockedOutRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.11");
      RectNbrEqualizeRectifiers = new EntryIntSNMP(this, "NbrEqualizeRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.12");
      RectNbrCurrentLimitRectifiers = new EntryIntSNMP(this, "NbrCurrentLimitRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.13");
      RectNbrPowerLimitRectifiers = new EntryIntSNMP(this, "NbrPowerLimitRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.14");
      RectNbrFanFailedRectifiers = new EntryIntSNMP(this, "NbrFanFailedRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.15");
      RectNbrPowerSavingRectifiers = new EntryIntSNMP(this, "NbrPowerSavingRect", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.16");
      // The three phase averages pass FloatToIntNoConversion, unlike the DC and AC voltage
      // averages above, so the raw value is not scaled the same way.
      RectAvgACPhaseR = new EntryFloatSnmp(this, "AvgACPhaseR", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.17", EntryFloatSnmp.FloatToIntNoConversion);
      RectAvgACPhaseS = new EntryFloatSnmp(this, "AvgACPhaseS", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.18", EntryFloatSnmp.FloatToIntNoConversion);
      RectAvgACPhaseT = new EntryFloatSnmp(this, "AvgACPhaseT", "1.3.6.1.4.1.7309.4.1.6.3.2.1.3.19", EntryFloatSnmp.FloatToIntNoConversion);
    }

    /// <summary>
    /// Links every alarm this device built to the given equipment. The constructor has already
    /// filled the table, so the full set of 80 alarms is linked on every call.
    /// </summary>
    public void AddToAlarmTableDcSystemRelated(Equipments.Equipment equ)
    {
      // Calling this more than once links each alarm again; what a repeated link does is up to
      // LinkWithEquipment.
      foreach (var compasMonitoringAlarm in _tableAlarmDevice)
      {
        compasMonitoringAlarm.LinkWithEquipment(equ);
      }
    }
  }
}
