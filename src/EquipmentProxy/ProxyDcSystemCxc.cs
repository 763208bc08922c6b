/*
 * Connects a DC system to a CXC controller polled over SNMP. The constructor keeps the DcSystem,
 * and InitWithCxc stores the SNMP device before calling InitTableAll. The table overrides here
 * describe the equipment, register its measurements against device fields and hand alarm setup to
 * the device. RefreshSlow then polls the device and marks the system present. The device field is
 * the shared state: the table overrides dereference it, so it must be set before any of them runs.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.SnmpDevices;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
  using CStr = ZalmeMex.Strings.CStr;

  public class ProxyDcSystemCxc : ProxyDcSystem
  {
    /// <summary>
    /// Stays null until InitWithCxc is called; RefreshSlow checks for that, but InitTableData and
    /// InitTableAlarm do not.
    /// </summary>
    SnmpDeviceCXCForDCSystem _snmpCxcForDcSystem;

    /// <summary>
    /// The same DcSystem passed to the base constructor, kept here so this class can set Present on
    /// it and link the SNMP device back to it.
    /// </summary>
    public DcSystem DcSystem;

    /// --------------------------------------------------

    [MethodImpl (MethodImplOptions.NoInlining)]
    public ProxyDcSystemCxc (DcSystem dcsystem) : base (dcsystem)
    {
      DcSystem = dcsystem;
    }

    /// --------------------------------------------------

    [MethodImpl (MethodImplOptions.NoInlining)]
    public bool InitWithCxc (SnmpDeviceCXCForDCSystem snmpCxcForDcSystem)
    {
      // Assigned before InitTableAll so that any table builder reaching the device sees it set,
      // since the overrides below use it without a null check.
      _snmpCxcForDcSystem = snmpCxcForDcSystem;
      MyDcSystem.InitTableAll ();

      // Logs a major cold-start event under the controller heading to announce that the CXC system
      // is now monitored.
      BindedEqu.AddEvent (new ElementEvent (0,
                                            CStr.Cxc.CxcSystemIsNowMonitored,
                                            CStr._site.Controller,
                                            null,
                                            SomeEnum.SeverityType.Major,
                                            SomeEnum.EventType.ColdStart));

      // Links the device back to this DcSystem; the method never reports failure and always
      // returns true.
      snmpCxcForDcSystem.EquipmentSimpleLink = DcSystem;

      return true;
    }

    [MethodImpl (MethodImplOptions.NoInlining)]
    public override void InitTableDescription ()
    {
      MyDcSystem.AddStandardEquipmentDescriptionReference (1, 2, "CXC");
    }

    [MethodImpl (MethodImplOptions.NoInlining)]
    public override void InitTableData ()
    {
      // Each ElementData is built with BindedEqu, an id, a label, a group, a unit and the device
      // field it reads, and the new objects are not stored here. Ids are grouped by kind: 11 for
      // bus voltage, 61 for battery current, 71 to 79 for rectifier totals and counts, and 81 to
      // 83 for the per-phase AC averages.
      new ElementData (BindedEqu,
                                11,
                                CStr.DcSyst.BusVoltage,
                                CStr.Gen.General,
                                null,
                                SomeEnum.Unit.Volt,
                                _snmpCxcForDcSystem.EntVBat,
                                RecordMode.EnabledByDefault, "");

      // The sign carries meaning: per the description, a reading of -12 A is a battery discharging
      // at 12 A. Only this element and bus voltage are recorded by default, and every element
      // below starts disabled.
      new ElementData (BindedEqu,
                                61,
                                CStr.DcSyst.BatteryInputCurrent,
                                CStr.DcSyst.Battery,
                                null,
                                SomeEnum.Unit.Ampere,
                                _snmpCxcForDcSystem.EntIbat,
                                RecordMode.EnabledByDefault, "Measurement of the battery input current. A negative value means that the battery is discharging");

      // Rectifier labels are built from literals with StrPtr.New, unlike the first two elements,
      // which use shared CStr entries.
      new ElementData (BindedEqu,
                                71,
                                StrPtr.New ("Total Rectifier Current"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.Ampere,
                                _snmpCxcForDcSystem.RectTotalRectifierCurrent,
                                RecordMode.DisabledByDefault, "");

      new ElementData (BindedEqu,
                                72,
                                StrPtr.New ("Rectifier Average DC Voltage"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.Volt,
                                _snmpCxcForDcSystem.RectAvgDCVoltage,
                                RecordMode.DisabledByDefault, "");

      new ElementData (BindedEqu,
                                73,
                                StrPtr.New ("Rectifier Average AC Voltage"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.Volt,
                                _snmpCxcForDcSystem.RectAvgACVoltage,
                                RecordMode.DisabledByDefault, "");

      // The count elements from here through id 79 use Unit.None because they are plain counts of
      // rectifiers.
      new ElementData (BindedEqu,
                                74,
                                StrPtr.New ("Number Of Acquired Rectifiers"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.None,
                                _snmpCxcForDcSystem.RectNbrAcquiredRectifiers,
                                RecordMode.DisabledByDefault, "");
      
      new ElementData (BindedEqu,
                                75,
                                StrPtr.New ("Number Of Failed Rectifiers"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.None,
                                _snmpCxcForDcSystem.RectNbrFailedRectifiers,
                                RecordMode.DisabledByDefault, "");

      new ElementData (BindedEqu,
                                76,
                                StrPtr.New ("Number Of Minor Alarm Rectifiers"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.None,
                                _snmpCxcForDcSystem.RectNbrMinorAlarmRectifiers,
                                RecordMode.DisabledByDefault, "");

      new ElementData (BindedEqu,
                                77,
                                StrPtr.New ("Number Of Com Lost Rectifiers"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.None,
                                _snmpCxcForDcSystem.RectNbrComLostRectifiers,
                                RecordMode.DisabledByDefault, "");

      new ElementData (BindedEqu,
                                78,
                                StrPtr.New ("Number Of ACFailed Rectifiers"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.None,
                                _snmpCxcForDcSystem.RectNbrACFailedRectifiers,
                                RecordMode.DisabledByDefault, "");

      new ElementData (BindedEqu,
                                79,
                                StrPtr.New ("Number Of Rect Out Of Tolerance"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.None,
                                _snmpCxcForDcSystem.RectNbrOutOfTolerance,
                                RecordMode.DisabledByDefault, "");

      // R, S and T name the three AC phases, and each phase reading comes from its own device
      // field.
      new ElementData (BindedEqu,
                                81,
                                StrPtr.New ("Average AC Voltage Phase R"),
                                CStr.DcSyst.Rectifiers,
                                null,
                                SomeEnum.Unit.Volt,
                                _snmpCxcForDcSystem.RectAvgACPhaseR,
                                RecordMode.DisabledByDefault, "");

      new ElementData (BindedEqu,
                               82,
                               StrPtr.New ("Average AC Voltage Phase S"),
                               CStr.DcSyst.Rectifiers,
                               null,
                               SomeEnum.Unit.Volt,
                               _snmpCxcForDcSystem.RectAvgACPhaseS,
                               RecordMode.DisabledByDefault, "");

      new ElementData (BindedEqu,
                               83,
                               StrPtr.New ("Average AC Voltage Phase T"),
                               CStr.DcSyst.Rectifiers,
                               null,
                               SomeEnum.Unit.Volt,
                               _snmpCxcForDcSystem.RectAvgACPhaseT,
                               RecordMode.DisabledByDefault, "");
    }

    [MethodImpl (MethodImplOptions.NoInlining)]
    public override void InitTableAlarm ()
    {
      // Alarm setup is left entirely to the SNMP device, which is given the DcSystem.
      _snmpCxcForDcSystem.AddToAlarmTableDcSystemRelated (DcSystem);
    }

    [MethodImpl (MethodImplOptions.NoInlining)]
    public override void RefreshSlow ()
    {
      // Guards against a call before InitWithCxc has stored the device; with no device, the
      // presence flag is left untouched.
      if (_snmpCxcForDcSystem != null)
      {
        _snmpCxcForDcSystem.RefreshSlow ();
        // No result of the refresh is checked, so Present is set to true after every refresh,
        // whatever it found.
        DcSystem.Present = true;
      }
    }
  }
}
