/*
 * Drives a battery management unit that is polled over serial Modbus, and exposes its readings
 * through the smart-battery interface. The constructor builds three register tables. Their entries
 * feed the element tables built in CreateTables. The constructor then hands the device to the
 * shared Modbus driver, unless the platform is in emulation mode. Every second the standard serial
 * refresh updates those entries, and a remaining-capacity value is then derived from nominal
 * capacity and state of charge. Integration into the site is delegated to the battery-string proxy
 * helper.
 */
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Devices.Rs485.Polarium
{
    internal class BatPolarium : SerialModbusDevice, IManageMyIntegration, ISmartBattery
    {
        /// <summary>
        /// Raw status word from input register 0. CreateTables shows it as element 31, with
        /// recording disabled by default.
        /// </summary>
        public ModbusInputRegEntUint EntFaultStatus;
        public ModbusInputRegEntFloat EntBatSoc;
        public ModbusInputRegEntFloat EntBatVoltage;
        public ModbusInputRegEntFloat EntBatCurrent;

        public ModbusInputRegEntFloat EntNominalCapacity;
        public ModbusHoldingRegEntText EntModel;
        public ModbusHoldingRegEntText EntSerial;
        public ModbusInputRegEntUint EntSoftwareTimeStamp;

        /// <summary>
        /// Holds the derived remaining capacity. It is the only entry here that is not read from a
        /// register, and EntSmartRemainingCapacityAh exposes it.
        /// </summary>
        public EntFloatR EntSmartRemainingCapacityAhDel;

        private void InitiateRegisteryData()
        {
            // The first input table spans registers 0 to 11 (start 0, count 12), so SOC at 1,
            // voltage at 4 and current at 6 all fall inside one block.
            var modbusInputRegTable = new ModbusInputRegTable(this, 0, 12, 500);
            EntFaultStatus = modbusInputRegTable.RegisterEntryUint(0, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
            EntBatSoc = modbusInputRegTable.RegisterEntryFloat(1, 1, SomeDelegatesBytesToFloat.FloatDivideBy100FromShort);
            EntBatVoltage = modbusInputRegTable.RegisterEntryFloat(4, 1, SomeDelegatesBytesToFloat.FloatDivideBy100FromShort);
            EntBatCurrent = modbusInputRegTable.RegisterEntryFloat(6, 1, SomeDelegatesBytesToFloat.FloatDivideBy100FromShort);

            // The second table spans registers 45 to 62 (45 + 18 − 1). Its last entry, register
            // 62, sits exactly on that end, so an entry placed beyond it needs a larger count.
            var modbusInputRegTable2 = new ModbusInputRegTable(this, 45, 18, 30000);
            modbusInputRegTable2.RegisterEntryUint(49, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
            EntSoftwareTimeStamp = modbusInputRegTable2.RegisterEntryUint(50, 2, SomeDelegatesBytesToUint.UintNothingFromUint);
            EntNominalCapacity = modbusInputRegTable2.RegisterEntryFloat(56, 1, SomeDelegatesBytesToFloat.FloatDivideBy100FromShort);
            modbusInputRegTable2.RegisterEntryUint(60, 2, SomeDelegatesBytesToUint.UintNothingFromUint);
            modbusInputRegTable2.RegisterEntryUint(62, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);

            // Model takes 16 registers, 0xFF24 to 0xFF33, which is at most 32 bytes. Serial starts
            // right after at 0xFF34 for 11 more and ends at 0xFF3E, so 16 + 11 gives the table's
            // 27 registers.
            var modbusHoldingRegTable = new ModbusHoldingRegTable(this, 0xFF24, 27, 60000);
            EntModel = modbusHoldingRegTable.RegisterEntryText(0xFF24, 16, Encoding.ASCII);
            EntSerial = modbusHoldingRegTable.RegisterEntryText(0xFF34, 11, Encoding.ASCII);
        }

        public override void CreateTables()
        {
            new ElementDescription(EquipmentSimpleLink, 21u, CStrGeneric.Model, CStrGeneric.BMS, null, EntModel);
            new ElementDescription(EquipmentSimpleLink, 22u, CStrGeneric.FirmwareVersion, CStrGeneric.BMS, null, EntSoftwareTimeStamp);
            new ElementDescription(EquipmentSimpleLink, 23u, CStrGeneric.SerialNumber, CStrGeneric.BMS, null, EntSerial);

            ProxyBatteryStringNg.CreateStandardSmartBatElements31To70(EquipmentSimpleLink, this);

            new ElementData(EquipmentSimpleLink, 31u, CStrGeneric.StateRaw, CStrGeneric.BMS, CStrGeneric.State, Unit.NoneNumber,
                EntFaultStatus, RecordMode.DisabledByDefault);

            AddGenericAlarmCommunicationFailure(EquipmentSimpleLink, 1u);
        }

        /// <summary>
        /// Factory check: any type string other than BAT_POLARIUM returns null, so the caller can
        /// try another device class.
        /// </summary>
        public static SerialDevice CreateIfMatchDefault(DeviceInfoRs485 info, CompasGlobals compasGlobals)
        {
            return info.Type == "BAT_POLARIUM" ? new BatPolarium(info, compasGlobals) : null;
        }

        protected BatPolarium(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
            : base(deviceInfo, compasMonitoringGlobals)
        {
            EntSmartRemainingCapacityAhDel = new EntFloatR(null, "CapRemain", "F2");

            // drivers getter
            ModbusDriver = ModbusSerialDriver.CreateOrGetModbusMaster(CompasMonitoringGlobals, compasMonitoringGlobals.SerialMgr.Logger);

            // register entries
            InitiateRegisteryData();

            // driver registering
            if (ModbusDriver != null && !PlatformMgr.IsEmulationMode)
            {
                // Registration happens after InitiateRegisteryData, so the driver receives a
                // device whose tables already exist. In emulation mode the device is never added
                // to the driver.
                ModbusDriver.AddModbusDeviceToDriver(this);
            }
        }

        public override void RefreshDataCalledEverySecond()
        {
            // Runs first so that the SOC and nominal capacity used below are this second's values.
            // Capacity is nominal Ah times SOC percent over 100: 100 Ah at 65 % gives 65 Ah.
            RefreshDataStdForSerialModbus();

            // special case, show capacity
            EntSmartRemainingCapacityAh.Update((EntNominalCapacity.Value * EntBatSoc.Value) / 100);

            // In emulation the SOC is pinned to 65 after capacity was computed, so each capacity
            // figure uses the SOC set on the previous second.
            if (PlatformMgr.IsEmulationMode)
            {
                EntBatSoc.Update(65f);
            }
        }

        public override bool TryToIntegrateInSite(ZalmeMex.Inventory.DeviceInventory inventoryMgr)
        {
            return ProxyBatteryStringNg.HelperTryToIntegrateInSite(this, inventoryMgr);
        }

        /// <summary>
        /// Reports success unconditionally; nothing is released here.
        /// </summary>
        public override bool ManageRemoval()
        {
            return true;
        }

        #region ISmartBattery

        /// <summary>
        /// Only SOC, current, battery voltage and remaining capacity are backed by entries. Every
        /// other member of this interface region returns null.
        /// </summary>
        public IEntryFloatR EntSmartTemperatureInternal => null;

        public IEntryFloatR EntSmartSoc => EntBatSoc;

        public IEntryFloatR EntSmartCurrent => EntBatCurrent;

        public IEntryFloatR EntSmartBatVoltage => EntBatVoltage;

        public IEntryFloatR EntSmartTemperatureCell => null;

        public IEntryFloatR EntSmartRemainingCapacityAh => EntSmartRemainingCapacityAhDel;

        public IEntryFloatR EntSmartSoh => null;

        public IEntryFloatR EntSmartBusVoltage => null;

        public IEntryFloatR EntSmartMaxChargeCurrent => null;

        public IEntryFloatR EntSmartMaxDisChargeCurrent => null;

        public IEntryFloatR EntSmartRequestedChargeVoltage => null;

        public IEntryFloatR EntSmartNominalCapacityAh => null;

        public ISmartBatteryBmsAlarms BmsAlarms => null;

        #endregion
    }
}
