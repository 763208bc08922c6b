/*
 * Shared base for Modbus energy meters on RS485. It builds the bus, address, alarm and
 * update-period elements over the meter entries, then lets subclasses add their own through
 * AddDeviceSpecificTables. Every second, RefreshDataCalledEverySecond sends the one queued write
 * if there is one, follows the meter mode read from its register, and sets the communication
 * timeout flag. Writes are queued through two fields until that tick. The fast refresh speed is
 * pushed to each table that allows it whenever the user changes it or the mode changes.
 */
using ZalmeMex.Inventory;
using System;
using System.Globalization;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.License;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;

namespace ZalmeMex.Devices.Rs485.EnergyMeter
{
	public abstract class SerialModbusDeviceEnergyMeter : SerialModbusDevice
	{
		public readonly EntMeterEntries MeterEntries;
		/// <summary>
		/// A register of 0 means nothing is pending, since HasToWrite requires a nonzero address as
		/// well as data.
		/// </summary>
		private UInt16 _nextModbusRequestRegister = 0;
		private ushort[] _nextModbusRequestData = null;
		/// <summary>
		/// Starts as NoCurrentMode, so the first mapped mode other than NoCurrentMode triggers a
		/// switch.
		/// </summary>
		private MeterMode _lastmode = MeterMode.NoCurrentMode;
		private ElementConfig _edRefreshSpeedMs;

		public bool Temp5;
		public bool HasToWrite => (_nextModbusRequestRegister != 0 && _nextModbusRequestData != null);

		protected SerialModbusDeviceEnergyMeter(DeviceInfoRs485 info, CompasGlobals compasMonitoringGlobals) : base(info, compasMonitoringGlobals)
		{
			MeterEntries = new EntMeterEntries();
		}

		/// <summary>
		/// A meter behind a SAM extension node: its subtype is the node's driver key, so the base
		/// creates no serial driver, and the node, which is the Modbus driver, polls it.
		/// </summary>
		protected SerialModbusDeviceEnergyMeter(IModbusDriver aConode, byte address, string type, CompasGlobals compasMonitoringGlobals)
			: base(new DeviceInfoRs485(0, address, type, aConode.DriverKey()), compasMonitoringGlobals)
		{
			MeterEntries = new EntMeterEntries();
			SetModbusDriverIfNot(aConode);
		}

		/// <summary>
		/// This function is called after addressing with all valid registers
		/// </summary>
		public override void CreateTables()
		{
			// create all registers values
			MeterEntries.InitEquTables(LinkableElements);

			// Device Info
			new ElementDescription(LinkableElements, 21,
					aName: CStrSite.Rs485Bus,
					agroup: CStrGeneric.Rs485Configuration,
					asubgroup: null,
					gd: () => InfoRs485.BusInfo,
					ahelp: CStrHelp.Rs485NodeIdHelp.ToString()
				);
			ElementDescription edModbusAddress = new ElementDescription(LinkableElements, 22,
					aName: CStrGeneric.Rs485ModbusNodeId,
					agroup: CStrGeneric.Rs485Configuration,
					asubgroup: null,
					gd: () => DeviceAddress.ToString(CultureInfo.InvariantCulture),
					ahelp: CStrHelp.Rs485NodeIdHelp.ToString()
				);
			edModbusAddress.InDashboardDefault = true;

			// Device Alarm
			new ElementAlarm(LinkableElements, 1,
				CStrGeneric.CommunicationFailure,
				SeverityType.Minor, 1, () => LastReadTimeOut, "Communication is lost with " + InfoRs485.Type + " on " + InfoRs485.SubType + " with the address " + DeviceAddress);


			// The getter shows the fast period in seconds, so 1500 ms appears as "1.50". The
			// setter accepts a value between 0.2 s and 86400 s, stores it truncated to
			// milliseconds ("2.5" gives 2500), and applies it to the allowed tables.
			_edRefreshSpeedMs = new ElementConfig(LinkableElements, 15, CStrGeneric.UpdatePeriod, CStrGeneric.Miscellaneous, null, Unit.Second,
				() => (MeterEntries.RefreshSpeedMsFast / 1000f).ToString("F2", StringMgr.TheNumberFormat),
				value =>
				{
					float refreshInSec = 0;
					if (SomeFunctions.TryParseAndWriteFloat(value, ref refreshInSec, 200 * 0.001f, 1000 * 60 * 60 * 24 * 0.001f))
					{
						MeterEntries.RefreshSpeedMsFast = (int)(refreshInSec * 1000);
						SetNewRefreshTimeForAllowed(MeterEntries.RefreshSpeedMsFast);

						return SetValueCode.Ok;
					}
					return SetValueCode.CommandError;
				},
				"Refresh speed in second (minimum 1 second and maximum a day i.e. 86400 sec)",
				SomeFunctions.Range(200 * 0.001f, 24 * 3600, MeterEntries.RefreshSpeedMsSlow / 1000)
			);
			// Meter Info (model)
			if (MeterEntries.MeterModel == null)
			{
				MeterEntries.EdMeterModel = new ElementDescription(LinkableElements, 1, CStrGeneric.ProductName, CStrGeneric.ProductInfo, null, () => InfoRs485.Type, null, "System Model");
				MeterEntries.EdMeterModel.InDashboardDefault = true;
			}
			AddDeviceSpecificTables();
		}

		/// <summary>
		/// This function is called after addressing with all valid registers
		/// </summary>
		protected virtual void AddDeviceSpecificTables()
		{
		}

		public override void RefreshDataCalledEverySecond()
		{
			// Only one write is held, so a second request queued before this tick replaces the
			// first. A single register is sent with a single write and more with a multiple write,
			// and the queue is cleared after either call.
			if (HasToWrite)
			{
				if (_nextModbusRequestData.Length == 1)
					ModbusDriver.WriteSingleRegister(DeviceAddress, _nextModbusRequestRegister, _nextModbusRequestData[0]);
				else
					ModbusDriver.WriteMultipleRegisters(DeviceAddress, _nextModbusRequestRegister, _nextModbusRequestData);

				_nextModbusRequestRegister = 0;
				_nextModbusRequestData = null;
			}

			// The mode is used only if it was read within the last 10 s. Its first raw byte is the
			// mapping key, and bytes with no mapping are ignored.
			if ((MeterEntries.Mode != null) && (MeterEntries.Mode.TimeMsSinceLastUpdate<10000) && (MeterEntries.ModeMapping != null))
			{
				byte mode = MeterEntries.Mode.GetRawValue()[0];
				if (MeterEntries.ModeMapping.ContainsKey(mode))
				{
					MeterMode newmode = MeterEntries.ModeMapping[mode];
					if (_lastmode != newmode)
					{
						MeterEntries.SwitchMode(newmode);
						_lastmode = newmode;
						SetNewRefreshTimeForAllowed(MeterEntries.RefreshSpeedMsFast);
					}
				}
			}

			// A timeout is flagged after the slow period plus 10 s without traffic; for example, a
			// slow period of 30000 ms gives 40000 ms.
			LastReadTimeOut = DurationSinceLastCommunication > MeterEntries.RefreshSpeedMsSlow + 10000;
		}

		private void SetNewRefreshTimeForAllowed(int aRefresh)
		{
			foreach (var coTable in RegisterTables)
			{
				if (coTable.AllowChangeRefreshSpeed)
					coTable.RefreshMs = (uint)aRefresh;
			}
		}


		protected void SendWriteRequestOnNextUpdate(ModbusHoldingRegEntFloat regEntry, float value)
		{
			// The entry's set delegate turns the value into bytes, which are packed into registers
			// and queued at the entry's address.
			ushort[] arr = ModbusHoldingRegTable.ByteArrayToUshortArray(regEntry.OnGetSetDelegate.SetDelegate(value));
			SendRequestOnNextUpdate(regEntry.RegisterAddress, arr);
		}



		protected void SendRequestOnNextUpdate(ushort address, ushort[] bytes)
		{
			_nextModbusRequestRegister = address;
			_nextModbusRequestData = bytes;
		}





		public override LicInfo RequiredLicence()
		{
			return LicInfo.Metering;
		}



		public override bool ManageRemoval()
		{
			// Forces removal of the linked equipment when there is one, and reports the removal as
			// handled.
			EquipmentSimpleLink?.ForceRemoval();

			return true;
		}

	}
}
