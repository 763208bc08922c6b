/*
 * Connects a DC system equipment to a CXC SNMP device, so that the device's readings fill the
 * system's data, alarm and rectifier tables. The static factory is the only way to build it.
 * Building it stores the device, runs the system's table setup, logs a cold-start event, links the
 * device back to the system, and then binds each DA value in a fixed order. Each slow refresh
 * marks the system present and has the device update its proxy variables. It then adds a proxied
 * rectifier for each device rectifier key that the system does not have yet.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Abstractions;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.Ethernet.Telletia
{
	public class ProxyDcSystemRectCxc : ProxyDcSystemRect
	{
		private EthernetSnmpDeviceCxcForDCSystem snmpDev;

		public DcSystem DcSystem;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ProxyDcSystemRectCxc(DcSystem dcsystem, EthernetSnmpDeviceCxcForDCSystem ethernetSnmpCxcForDCSystem)
			: base(dcsystem)
		{
			// Assigned before InitWithCxc, because that method links the device to DcSystem and
			// InitTableAlarm passes it on.
			DcSystem = dcsystem;
			InitWithCxc(ethernetSnmpCxcForDCSystem);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ProxyDcSystemRectCxc BindWithDcSystem(DcSystem dcSystem, EthernetSnmpDeviceCxcForDCSystem ethernetSnmpCxcForDCSystem)
		{
			// The constructor is private, so this is the only way to create and bind the proxy.
			return new ProxyDcSystemRectCxc(dcSystem, ethernetSnmpCxcForDCSystem);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitWithCxc(EthernetSnmpDeviceCxcForDCSystem ethernetSnmpCxcForDCSystem)
		{
			// Must be set before any table override runs, because InitTableData and InitTableAlarm
			// both read snmpDev.
			snmpDev = ethernetSnmpCxcForDCSystem;
			MyDcSystem.InitTableAll();
			BindedEqu.AddEvent(ElementEvent.NewColdStart(CStrSpecCxc.CxcSystemIsNowMonitored, CStrGeneric.Controller, null, Elements.SomeEnum.SeverityType.Major));
			ethernetSnmpCxcForDCSystem.EquipmentSimpleLink = DcSystem;
			BindDa01DcMode();
			BindDa11BusVoltage();
			BindaDa22RectifiersOutputCurrent();
			BindDa21RectifiersOutputPower();
			BindaDa32NumberOfPresentRectifier();
			BindDa33NumberOfAbsentRectifier();
			BindDa34NumberOfActiveRectifier();
			BindDa35NumberOfACFailRectifier();
			BindaDa39NumberOfCommFailRectifier();
			BindDa41MainsPhase1Voltage();
			BindDa42MainsPhase2Voltage();
			BindDa43MainsPhase3Voltage();
			BindDa44AverageInputVoltage();
			BindDa51LoadPower();
			BindDa52LoadCurrent();
			BindDa61BatteryInputCurrent();
			BindDa62BatteryInputPower();
			BindDa71BatteryTemperature();
			BindaDa92CalculatedAutonomy();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void InitTableDescription()
		{
			MyDcSystem.AddStandardEquipmentDescriptionReference(1u, 2u, "CXC");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void InitTableData()
		{
			// Ids are baseId plus an offset, so the six rectifier counters below get ids 103
			// through 108. Each counter starts with recording disabled.
			uint baseId = 100u;
			new ElementData(BindedEqu, baseId + 3u, InternalStr.New("Number Of Acquired Rectifiers"), CStrGeneric.Converters, CStrGeneric.Global, Unit.None, snmpDev.RectNbrAcquiredRectifiers, RecordMode.DisabledByDefault, "");
			new ElementData(BindedEqu, baseId + 4u, InternalStr.New("Number Of Failed Rectifiers"), CStrGeneric.Converters, CStrGeneric.Global, Unit.None, snmpDev.RectNbrFailedRectifiers, RecordMode.DisabledByDefault, "");
			new ElementData(BindedEqu, baseId + 5u, InternalStr.New("Number Of Minor Alarm Rectifiers"), CStrGeneric.Converters, CStrGeneric.Global, Unit.None, snmpDev.RectNbrMinorAlarmRectifiers, RecordMode.DisabledByDefault, "");
			new ElementData(BindedEqu, baseId + 6u, InternalStr.New("Number Of Com Lost Rectifiers"), CStrGeneric.Converters, CStrGeneric.Global, Unit.None, snmpDev.RectNbrComLostRectifiers, RecordMode.DisabledByDefault, "");
			new ElementData(BindedEqu, baseId + 7u, InternalStr.New("Number Of ACFailed Rectifiers"), CStrGeneric.Converters, CStrGeneric.Global, Unit.None, snmpDev.RectNbrACFailedRectifiers, RecordMode.DisabledByDefault, "");
			new ElementData(BindedEqu, baseId + 8u, InternalStr.New("Number Of Rect Out Of Tolerance"), CStrGeneric.Converters, CStrGeneric.Global, Unit.None, snmpDev.RectNbrOutOfTolerance, RecordMode.DisabledByDefault, "");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void InitTableAlarm()
		{
			snmpDev.AddToAlarmTableDcSystemRelated(DcSystem);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RefreshSlow()
		{
			// Presence is set again on every slow refresh, before the device variables are
			// updated.
			DcSystem.Present = true;
			snmpDev.UpdateDcSystemProxyVars();
			SyncRectifiers();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SyncRectifiers()
		{
			// Rectifiers are only ever added here. A key that later leaves the device dictionary
			// keeps its rectifier in the system.
			foreach (System.Collections.Generic.KeyValuePair<uint, EthernetSnmpDeviceCxcForDCSystem.EntCxcRect> keyValuePair in snmpDev.DicoRectiers)
			{
				if (!MyDcSystem.DicoOfRectifiers.ContainsKey(keyValuePair.Key))
				{
					// The device key is used as the rectifier's key, so on the next refresh the
					// ContainsKey check finds it and skips it.
					Rectifier rectifier = Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, keyValuePair.Key, 0u);
					ProxyRectifierGeneric.BindWithRectifier(rectifier, keyValuePair.Value);
				}
			}
		}
	}
}
