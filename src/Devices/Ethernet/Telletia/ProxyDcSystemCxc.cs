/*
 * Connects a DC system equipment to an SNMP device that supplies its readings. A static factory
 * builds the proxy. Its constructor stores the device, initialises the system's tables, logs a
 * cold-start event and links the device back to the system. The table overrides describe the
 * system, register bus voltage, battery current and rectifier readings taken from the device's
 * entries, and hand alarm setup to the device. RefreshSlow polls the device and marks the system
 * present.
 */
using ZalmeMex.Elements;
using ZalmeMex.Equipments;

using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.Ethernet.Telletia
{
	public class ProxyDcSystemCxc : ProxyDcSystem
	{
		/// <summary>
		/// Assigned only in InitWithCxc; the table overrides and RefreshSlow all read it.
		/// </summary>
		SnmpDeviceCxcForDCSystem _snmpCxcForDcSystem = null;
		public DcSystem DcSystem;

		#region binding and init
		/// <summary>
		/// Private, so instances come only from BindWithDcSystem; DcSystem is set before
		/// InitWithCxc because that method reads it.
		/// </summary>
		ProxyDcSystemCxc(DcSystem dcsystem, SnmpDeviceCxcForDCSystem snmpCxcForDcSystem) : base(dcsystem)
		{
			this.DcSystem = dcsystem;
			InitWithCxc(snmpCxcForDcSystem);
		}
		public static ProxyDcSystemCxc BindWithDcSystem(DcSystem dcSystem, SnmpDeviceCxcForDCSystem snmpCxcForDcSystem)
		{
			ProxyDcSystemCxc atlnx = new ProxyDcSystemCxc(dcSystem, snmpCxcForDcSystem);
			return atlnx;
		}
		void InitWithCxc(SnmpDeviceCxcForDCSystem snmpCxcForDcSystem)
		{
			// Stored first so that InitTableData and InitTableAlarm, which dereference it, find it
			// set if InitTableAll reaches them.
			this._snmpCxcForDcSystem = snmpCxcForDcSystem;
			MyDcSystem.InitTableAll();
			BindedEqu.AddEvent(0, CStrSpecCxc.CxcSystemIsNowMonitored, CStrGeneral.Controller, null, SeverityType.Major, EventType.ColdStart);
			snmpCxcForDcSystem.EquipmentSimpleLink = DcSystem;
		}
		public override void InitTableDescription()
		{
			MyDcSystem.AddStandardEquipmentDescriptionReference(1, 2, "CXC");
		}
		#endregion
		#region telletia nx specific
		public override void InitTableData()
		{
			// Each element binds one of the device's source entries to BindedEqu with its own
			// numeric identifier, label, group and unit; only bus voltage and battery current are
			// recorded by default, and the rectifier figures are not.
			new ElementData(BindedEqu, 11, CStrDcSys.BusVoltage, CStrGeneral.General, null, Unit.Volt, _snmpCxcForDcSystem.EntVBat, RecordMode.EnabledByDefault);
			new ElementData(BindedEqu, 61, CStrDcSys.BatteryInputCurrent, CStrEquipments.Battery, null, Unit.Ampere, _snmpCxcForDcSystem.EntIbat, RecordMode.EnabledByDefault, "Measurement of the battery input current. A negative value means that the battery is discharging");
			// From here on, labels are built with InternalStr.New from literal text, unlike the
			// first two, which use predefined strings.
			new ElementData(BindedEqu, 71, InternalStr.New("Total Rectifier Current"), CStrEquipments.Rectifiers, null, Unit.Ampere, _snmpCxcForDcSystem.RectTotalRectifierCurrent, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 72, InternalStr.New("Rectifier Average DC Voltage"), CStrEquipments.Rectifiers, null, Unit.Volt, _snmpCxcForDcSystem.RectAvgDCVoltage, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 73, InternalStr.New("Rectifier Average AC Voltage"), CStrEquipments.Rectifiers, null, Unit.Volt, _snmpCxcForDcSystem.RectAvgACVoltage, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 74, InternalStr.New("Number Of Acquired Rectifiers"), CStrEquipments.Rectifiers, null, Unit.None, _snmpCxcForDcSystem.RectNbrAcquiredRectifiers, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 75, InternalStr.New("Number Of Failed Rectifiers"), CStrEquipments.Rectifiers, null, Unit.None, _snmpCxcForDcSystem.RectNbrFailedRectifiers, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 76, InternalStr.New("Number Of Minor Alarm Rectifiers"), CStrEquipments.Rectifiers, null, Unit.None, _snmpCxcForDcSystem.RectNbrMinorAlarmRectifiers, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 77, InternalStr.New("Number Of Com Lost Rectifiers"), CStrEquipments.Rectifiers, null, Unit.None, _snmpCxcForDcSystem.RectNbrComLostRectifiers, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 78, InternalStr.New("Number Of ACFailed Rectifiers"), CStrEquipments.Rectifiers, null, Unit.None, _snmpCxcForDcSystem.RectNbrACFailedRectifiers, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 79, InternalStr.New("Number Of Rect Out Of Tolerance"), CStrEquipments.Rectifiers, null, Unit.None, _snmpCxcForDcSystem.RectNbrOutOfTolerance, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 81, InternalStr.New("Average AC Voltage Phase R"), CStrEquipments.Rectifiers, null, Unit.Volt, _snmpCxcForDcSystem.RectAvgACPhaseR, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 82, InternalStr.New("Average AC Voltage Phase S"), CStrEquipments.Rectifiers, null, Unit.Volt, _snmpCxcForDcSystem.RectAvgACPhaseS, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, 83, InternalStr.New("Average AC Voltage Phase T"), CStrEquipments.Rectifiers, null, Unit.Volt, _snmpCxcForDcSystem.RectAvgACPhaseT, RecordMode.DisabledByDefault);
		}
		public override void InitTableAlarm()
		{
			// Alarm entries come from the device, which is passed the DcSystem they relate to.
			_snmpCxcForDcSystem.AddToAlarmTableDcSystemRelated(DcSystem);
		}
		public override void RefreshSlow()
		{
			// Present is set only after the device's own refresh returns, so an exception there
			// leaves it unchanged.
			if (_snmpCxcForDcSystem != null)
			{
				_snmpCxcForDcSystem.RefreshSlow();
				DcSystem.Present = true;
			}
		}
		#endregion
	}
}
