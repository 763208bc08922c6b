/*
 * Models a device read over serial Modbus that reports three line-to-line voltages and a total
 * active power. Its constructor registers four two-register float entries from register 123 and
 * adds a product-name description. CreateTables later turns each non-null entry into an element on
 * LinkableElements. Integration binds it through a proxy to a sensors-and-actuators equipment. The
 * per-second refresh either fabricates a power value in emulation mode or sends at most one
 * pending register write and updates the read-timeout flag.
 */
using System;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Inventory;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Devices.Rs485.Outback
{
	public class SerialModbusDeviceFlex12 : SerialModbusDevice, IManageMyIntegration
	{
		#region Const
		public const string TypeIdentifier = "FLEX12";
		#endregion

		#region Reg
		// Daily measures
		protected ModbusUShortRegEntry U12;

        protected ModbusUShortRegEntry U23;

        protected ModbusUShortRegEntry U31;

        protected ModbusUShortRegEntry Ptoti;

		#endregion

		#region field
		/// <summary>
		/// Register 0 means no write is pending, so register 0 itself cannot be targeted through
		/// this slot.
		/// </summary>
		private ushort _nextModbusRequestRegister;
		private ushort[] _nextModbusRequestData; 

		private ElementData _edU12;
		private ElementData _edU23;
		private ElementData _edU31;
		private ElementData _edPtoti;
		#endregion

        /// <summary>
        /// Also used by the timeout check; changing it after construction does not change the table
        /// already built from it.
        /// </summary>
        public int RefreshSpeedMs;

		#region factory

        public static SerialDevice CreateIfMatchDefault(DeviceInfoRs485 info, CompasGlobals compasGlobals)
        {
            if (info.Type == TypeIdentifier) return new SerialModbusDeviceFlex12(info, compasGlobals);
            return null;
        }
		#endregion factory

		#region Create/Destroy/Init
		public SerialModbusDeviceFlex12(DeviceInfoRs485 info, CompasGlobals compasMonitoringGlobals) : base(info, compasMonitoringGlobals)
		{
            // Set before InitiateRegisteryData because that method reads it for the table;
            // assigning it later would leave the table built with 0.
            RefreshSpeedMs = 10000;
			ModbusDriver = ModbusSerialDriver.CreateOrGetModbusMaster(CompasMonitoringGlobals, CompasMonitoringGlobals.SerialMgr.Logger);

			InitiateRegisteryData();
			#region enreg table
			// The lambda reads InfoRs485.Type each time, so the product name shows the inventory
			// type string, for example FLEX12.
			new ElementDescription(LinkableElements, 1, CStrGeneric.ProductName, CStrGeneric.ProductInfo, null, () => InfoRs485.Type, null, "System Model");

			#endregion

			if (ModbusDriver != null && !PlatformMgr.IsEmulationMode) ModbusDriver.AddModbusDeviceToDriver(this);
		} 
		#endregion Create/Destroy/Init

		#region Tables init
        /// <summary>
        /// A null entry yields no element, and AddModbusRegisterEntryToPoll is called only for
        /// entries that get one.
        /// </summary>
        public override void CreateTables()
		{
			if (U12 != null)
			{
				_edU12 = new ElementData(LinkableElements, 14, CStrEnergyMeter.V12.Str, CStrGeneric.Voltage, null, Unit.Volt, AddModbusRegisterEntryToPoll(U12), RecordMode.EnabledByDefault, "Voltage between line 1 and 2");
			}
			if (U23 != null)
			{
				_edU23 = new ElementData(LinkableElements, 15, CStrEnergyMeter.V23.Str, CStrGeneric.Voltage, null, Unit.Volt, AddModbusRegisterEntryToPoll(U23), RecordMode.EnabledByDefault, "Voltage between line 2 and 3");
			}
			if (U31 != null)
			{
				_edU31 = new ElementData(LinkableElements, 16, CStrEnergyMeter.V31.Str, CStrGeneric.Voltage, null, Unit.Volt, AddModbusRegisterEntryToPoll(U31), RecordMode.EnabledByDefault, "Voltage between line 3 and 1");
			}
			if (Ptoti != null)
			{
				_edPtoti = new ElementData(LinkableElements, 31, CStrGeneric.Total, CStrGeneric.Power, CStrGeneric.Active, Unit.Watt, AddModbusRegisterEntryToPoll(Ptoti), RecordMode.DisabledByDefault, "Active power on all lines");
			}
		}
		#endregion Tables init

		#region RegistryEntry

		private void InitiateRegisteryData()
		{
            // Ten registers from 123 cover the floats at 123, 125, 127 and 129, the last ending at
            // 130.
            ModbusHoldingRegTable reqTableMeasures = new ModbusHoldingRegTable(this, 123, 10, (uint)RefreshSpeedMs);
            U12 = reqTableMeasures.RegisterEntryFloat(123, 2, SomeDelegatesBytesToFloat.FloatNothing);   //Rs485_OutbackFlex12_U12
            U23 = reqTableMeasures.RegisterEntryFloat(125, 2, SomeDelegatesBytesToFloat.FloatNothing);   // Rs485_OutbackFlex12_U23
            U31 = reqTableMeasures.RegisterEntryFloat(127, 2, SomeDelegatesBytesToFloat.FloatNothing);   // Rs485_OutbackFlex12_U31
            // Total power uses a different decode delegate from the three voltages.
            Ptoti = reqTableMeasures.RegisterEntryFloat(129, 2, SomeDelegatesBytesToFloat.FloatDivideBy100FromUint);     // Rs485_OutbackFlex12_ATotal
           
        }

		#endregion RegistryEntry

		#region methods

		public override void RefreshDataCalledEverySecond()
		{
			// Emulation fills only Ptoti; the voltages get no simulated value.
			if (PlatformMgr.IsEmulationMode)
			{
			    Random rand = new Random();
                // 0400 is decimal 400 in C#, and Next(-50, +50) returns -50..49, so Th falls in
                // 350..449.
                ulong Th = (ulong)(0400 + rand.Next(-50, +50));
                ulong currentAmp = Th; //0.4
                // Integer arithmetic: Th 400 gives 220*400/10 = 8800, and the full range is
                // 7700..9878.
                ulong voltageCent = 220 * currentAmp / 10;
                if (Ptoti != null)
			    {
                    // Passes the ulong's 8 bytes, in machine byte order, to Ptoti as its raw value
                    // from offset 0.
                    Ptoti.SetRawValue(BitConverter.GetBytes(voltageCent), 0);
                }
			}
			else
			{
				// At most one queued write goes out per call, and the slot is then cleared so it
				// is not repeated.
				if (_nextModbusRequestRegister != 0 && _nextModbusRequestData != null)
				{
					// A one-value array uses the single-register write; a longer array uses the
					// multi-register write from the same start register.
					if (_nextModbusRequestData.Length == 1) ModbusDriver.WriteSingleRegister(DeviceAddress, _nextModbusRequestRegister, _nextModbusRequestData[0]);
					else ModbusDriver.WriteMultipleRegisters(DeviceAddress, _nextModbusRequestRegister, _nextModbusRequestData);

					_nextModbusRequestRegister = 0;
					_nextModbusRequestData = null;
				}
				// With the default 10000 refresh, the flag turns true once
				// DurationSinceLastCommunication exceeds 20000.
				LastReadTimeOut = (DurationSinceLastCommunication > RefreshSpeedMs + 10000);
			}
		}
		#endregion methods

        #region IManageMyIntegration Members
		public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
		{
			// Offsets a free sensors-and-actuators id by 110 for the equipment it creates or
			// fetches.
			uint mpNextId = Equipment.GetFreeTypedEquipmentIDInCollection<SensorsAndActuators>(inventoryMgr.Site.DicoOfSensorsAndActuators);
			SensorsAndActuators sensorsAndActuators = SensorsAndActuators.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, inventoryMgr.Site, mpNextId + 110, 0);
			// Links this device as a node through the proxy; unlike IsoGen it does not call
			// CreateTables here, and it always reports true.
			ProxySensorsAndActuators.BindWithSensorsAndActuators(sensorsAndActuators).LinkWithNode(this);
			return true;
		}
		public override bool ManageRemoval() { return true; }
		#endregion

    }
}
