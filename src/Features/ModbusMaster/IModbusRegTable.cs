/*
 * Contracts for a Modbus master. A device holds holding and input register tables and entries
 * keyed by address, tracks the ticks of its last request and last reply, and can unregister from
 * every driver. A driver owns a device list, reads and writes registers by slave address, reports
 * a server id, and says whether it is busy. A float register entry adds raw byte access with an
 * error code.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using ZalmeMex.Modbus.Message;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Csv;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Snmp;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Modbus;

namespace ZalmeMex.Features.ModbusMaster
{
	public interface IModbusDevice : IDevice
	{
		List<ModbusTable> RegisterTables { get; }

		List<ModbusHoldingRegTable> HoldingRegisterTables { get; }

		List<ModbusInputRegTable> InputRegisterTables { get; }

		/// <summary>
		/// Keyed by uint, so each key maps to one register entry.
		/// </summary>
		Dictionary<uint, ModbusUShortRegEntry> AllEntries { get; }

		bool LastReadTimeOut { get; set; }

		int TickLastReceveid { get; }

		int TickLastRequest { get; }

		void ResetTickLastReceveid();

		void ResetTickLastRequest();

		/// <summary>
		/// Takes the duration in milliseconds.
		/// </summary>
		bool DeviceIsNotRespondingSince(int timeInMs);

		bool DeviceLastRequestMoreThan(int timeMs);

		int DurationSinceLastCommunication { get; }

		byte DeviceAddress { get; }

		bool UnRegisterFromAllDrivers();

		void AppendDebugInfo(StringBuilder strb);
	}

	public interface IModbusDriver
	{
		List<IModbusDevice> ListModbusDevices { get; }

		IModbusDriver AddModbusDeviceToDriver(IModbusDevice modbusDeviceToAdd);

		void RemoveModbusDeviceFromDriver(IModbusDevice modbusDeviceToRemove);

		void ForceNecessaryRefresh();

		/// <summary>
		/// Address and data are 16-bit, matching Modbus register width.
		/// </summary>
		bool WriteSingleRegister(byte slaveAddress, ushort startAddress, ushort data);

		bool WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);

		/// <summary>
		/// Returns the registers read as an array of unsigned shorts.
		/// </summary>
		ushort[] ReadMultipleHolidngRegisters(byte slaveAddress, ushort startAddress, ushort size);

		ushort[] ReadMultipleInputRegisters(byte slaveAddress, ushort startAddress, ushort size);

		byte[] ReportServerId(byte slaveAddress);

		bool IsDriverBusy();

		string GetTypeOfCommunication();

		string DriverKey();
	}

	/// <summary>
	/// Joins the Modbus register entry and float entry contracts, so one object serves as both.
	/// </summary>
	public interface IModbusRegEntFloat : IModbusUShortRegEntry, IEntryFloatR, IEntryFloat, IEntryK, IEntry, IKey, IRefresh
	{
		/// <summary>
		/// Stores the raw bytes together with an error code.
		/// </summary>
		void SetRawValue(byte[] value, byte errorCode);

		byte[] GetRawValue();
	}
}
