/*
 * Defines the B21 energy meter on the RS485 Modbus bus. Both constructors fill the inherited meter
 * entries with holding-register tables. Site integration later builds the elements over those
 * entries and links the device to its energy-meter equipment. Because the tables are filled in the
 * constructor, they already exist when CreateTables runs during integration.
 */
using ZalmeMex.Inventory;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Monitoring;
using ZalmeMex.Devices.Rs485.EnergyMeter;
using ZalmeMex.Elements;
using ZalmeMex.Entry;

namespace ZalmeMex.Devices.Rs485.ABB
{
	public class SerialModbusDeviceEnergyMeterB21 : SerialModbusDeviceEnergyMeter, IManageMyIntegration
	{
		public SerialModbusDeviceEnergyMeterB21(DeviceInfoRs485 info, CompasGlobals compasMonitoringGlobals) : base(info, compasMonitoringGlobals)
		{
			InitiateRegisteryData();
		}



		public SerialModbusDeviceEnergyMeterB21(IModbusDriver aConode, byte address, CompasGlobals compasMonitoringGlobals) : base(aConode, address, "B21", compasMonitoringGlobals)
		{
			InitiateRegisteryData();
		}



		private void InitiateRegisteryData()
		{
			// The start and length match the entries. Frequency sits at 0x5B2C, which is offset 44
			// from 0x5B00 and takes one register, so 45 registers reach it.
			ModbusHoldingRegTable coHold = new ModbusHoldingRegTable(this, 0x5B00, 45, 10000);
			MeterEntries.U1N = coHold.RegisterEntryFloat(0x5B00, 2, SomeDelegatesBytesToFloat.FloatDivideBy10FromUint);
			MeterEntries.I1 = coHold.RegisterEntryFloat(0x5B0C, 2, SomeDelegatesBytesToFloat.FloatDivideBy100FromUint);
			MeterEntries.Ptoti = coHold.RegisterEntryFloat(0x5B14, 2, SomeDelegatesBytesToFloat.FloatDivideBy100FromUint);
			MeterEntries.Frequencyi = coHold.RegisterEntryFloat(0x5B2C, 1, SomeDelegatesBytesToFloat.FloatDivideBy100FromUshort);

			ModbusHoldingRegTable coHoldSlow = new ModbusHoldingRegTable(this, 0x5000, 4, 10000);
			MeterEntries.EnergyActiveImportGlobal = coHoldSlow.RegisterEntryFloat(0x5000, 4, SomeDelegatesBytesToFloat.FloatDivideBy100FromUint64);


			// create Device Table form Modbus
			ModbusHoldingRegTable coHoldDevice = new ModbusHoldingRegTable(this, 0x8900, 102, 30000);
			// This table keeps its own period when the user changes the update period or a mode
			// switch re-applies the fast period, because SetNewRefreshTimeForAllowed skips it.
			coHoldDevice.AllowChangeRefreshSpeed = false;
			MeterEntries.MeterSerialNumber = coHoldDevice.RegisterEntryUint(0x8900, 2, SomeDelegatesBytesToUint.UintNothingFromUint);
			MeterEntries.MeterFirmware = coHoldDevice.RegisterEntryText(0x8908, 8, SomeEnum.Encoding.ASCII);
			// The model at 0x8960 is offset 96 and takes 6 registers, so it ends exactly at the
			// table's 102 registers.
			MeterEntries.MeterModel = coHoldDevice.RegisterEntryText(0x8960, 6, SomeEnum.Encoding.ASCII);
		}



		/// <summary>
		/// Left empty because the B21 adds nothing beyond the tables built in its constructor.
		/// </summary>
		protected override void AddDeviceSpecificTables()
		{
		}


		/// <summary>
		/// This is to manage integration with CANopen Energy meter!
		/// </summary>
		public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
		{
			// create the new equipment and linked it to the device
			EnergyMeterEqu equ = inventoryMgr.GetEnergyMeterFromDevInfo(InfoRs485);

			// Create the table
			CreateTables();

			//Finalize LinkBetween Dev<->Equipement
			LinkWithEquipment(equ);

			// add element of the equipment
			equ.AddStandardEquipmentDescriptionReference(0, 0, "B21");

			// The steps run in order: the equipment is fetched, the elements are created, the
			// device is linked, and then the model description is added. The result is true
			// whenever none of these calls throws.
			return true;
		}


	}
}
