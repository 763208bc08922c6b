/*
 * Wraps the register mapping of ModbusSchneiderIem3Xxx in a serial Modbus energy-meter device.
 * Both constructors call InitiateRegisteryData, which builds the mapper over the base class's
 * MeterEntries and registers its tables against this device. The power-tag constructor sets
 * PowerTagMode first so the mapper picks the matching layout. The device also adds a reset control
 * and integrates itself with its inventory equipment, and every IEnergyMeterThreePhase member
 * forwards to the mapper.
 */
using ZalmeMex.Inventory;
using System.Windows.Forms;

using ZalmeMex.Abstractions;
using ZalmeMex.Devices.Rs485;
using ZalmeMex.Devices.Rs485.EnergyMeter;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

using ZalmeMex.CStr;

namespace ZalmeMex.Devices.Rs485.Schneider
{
	public class SerialModbusDeviceEnergyMeterIem3150 : SerialModbusDeviceEnergyMeter, IManageMyIntegration, IEnergyMeterThreePhase
	{
		public ModbusSchneiderIem3Xxx iem3xxx;
		public bool PowerTagMode = false;

		public SerialModbusDeviceEnergyMeterIem3150(DeviceInfoRs485 info, CompasGlobals compasMonitoringGlobals, bool powerTag) : base(info, compasMonitoringGlobals)
		{
			// Must come before InitiateRegisteryData, which passes this flag to the mapper.
			PowerTagMode = powerTag;
			InitiateRegisteryData();
		}

		/// <summary>
		/// This constructor leaves PowerTagMode false, so the standard register layout is used.
		/// </summary>
		public SerialModbusDeviceEnergyMeterIem3150(IModbusDriver aConode, byte address, CompasGlobals compasMonitoringGlobals) 
			: base(aConode, address, "IEM3150", compasMonitoringGlobals)
		{
			InitiateRegisteryData();
		}

		void InitiateRegisteryData()
		{
			iem3xxx = new ModbusSchneiderIem3Xxx(MeterEntries);
			iem3xxx.InitiateRegisteryData(this, PowerTagMode);
		}

		protected override void AddDeviceSpecificTables()
		{
			// Adds the control that resets the partial active-energy counter.
			// ResetActiveEnergyPartialCounter runs when the control is triggered.
			LinkableElements.ElementControl(10, InternalStr.New("Reset Active Energy Partial Counter") , CStrEnergyMeter.GroupConfigReset, null, ResetActiveEnergyPartialCounter, "Reset active energy partial counter");
		}
		/// <summary>
		/// Queues a write of two register values to 0x1481 for the next update instead of writing
		/// now, so it reports CommandExecuting rather than a final result; eventText is not used.
		/// </summary>
		SetValueCode ResetActiveEnergyPartialCounter(string eventText)
		{
			ushort regAdre = 0x1481;

			ushort[] regValues = { 0x7E4, 0 };
			SendRequestOnNextUpdate(regAdre, regValues);
			return SetValueCode.CommandExecuting;
		}

		/// <summary>
		/// Binds the proxy to this device before creating tables and linking to the equipment, and
		/// returns true in every case.
		/// </summary>
		public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
		{
			var energyMeterEqu = inventoryMgr.GetEnergyMeterFromDevInfo(InfoRs485);
			ProxyEnergyMeterEqu.BindProxy(energyMeterEqu, this);
			CreateTables();
			LinkWithEquipment(energyMeterEqu);
			return true;
		}

		/// <summary>
		/// Every interface member forwards to iem3xxx, which both constructors create, so each
		/// returns null wherever the mapper does.
		/// </summary>
		public IEntryFloatR EntCurrent => iem3xxx.EntCurrent;

		public IEntryFloatR EntVoltage => iem3xxx.EntVoltage;

		public IEntryFloatR EntPower => iem3xxx.EntPower;

		public IEntryFloatR EntNetEnergy => iem3xxx.EntNetEnergy;

		public IEntryFloatR EntImportEnergy => iem3xxx.EntImportEnergy;

		public IEntryFloatR EntExportEnergy => iem3xxx.EntExportEnergy;

		public IEntryFloatR EntReactivePower => iem3xxx.EntReactivePower;

		public IEntryFloatR EntApparentPower => iem3xxx.EntApparentPower;

		public IEntryFloatR EntFrequency => iem3xxx.EntFrequency;

		public IEntryFloatR EntCosPhi => iem3xxx.EntCosPhi;

		public IEntryFloatR EntNetApparentEnergy => iem3xxx.EntNetApparentEnergy;

		public IEntryFloatR EntImportApparentEnergy => iem3xxx.EntImportApparentEnergy;

		public IEntryFloatR EntExportApparentEnergy => iem3xxx.EntExportApparentEnergy;

		public IEntryFloatR EntNetReactiveEnergy => iem3xxx.EntNetReactiveEnergy;

		public IEntryFloatR EntImportReactiveEnergy => iem3xxx.EntImportReactiveEnergy;

		public IEntryFloatR EntExportReactiveEnergy => iem3xxx.EntExportReactiveEnergy;

		public IEntryFloatR EntCurrentN => iem3xxx.EntCurrentN;

		public IEntryFloatR EntVoltageLL => iem3xxx.EntVoltageLL;

		public AcPhase AcPhaseA => iem3xxx.AcPhaseA;

		public AcPhase AcPhaseB => iem3xxx.AcPhaseB;

		public AcPhase AcPhaseC => iem3xxx.AcPhaseC;

	}
}
