/*
 * Describes a B21 energy meter to the shared energy-meter base. Each constructor passes the fixed
 * model string "B21" to the base and then fills the inherited entry fields with Modbus
 * input-register entries. This meter adds no device-specific controls.
 */
using ZalmeMex.Modbus;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Strings;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.ModbusDevices
{
    public class ModbusDeviceEnergyMeterB21 : ModbusDeviceEnergyMeter
    {		 
        public ModbusDeviceEnergyMeterB21(byte address, CompasGlobals compasMonitoringGlobals) : base(address, "B21", compasMonitoringGlobals) { InitiateRegisteryData(); }
        public ModbusDeviceEnergyMeterB21(NodeExtensionSam aConode, byte address, CompasGlobals compasMonitoringGlobals)
            : base(aConode, address, "B21", compasMonitoringGlobals) { InitiateRegisteryData(); }
        /// <summary>
        /// Runs after the base constructor, so DeviceAddress and RefreshSpeedMs already hold the
        /// base's values. Only the two text entries use RefreshSpeedMs; the serial number and the
        /// float readings use a fixed 10000. Fields not set here, such as _I2 or _ModeMapping, keep
        /// whatever the base gives them.
        /// </summary>
        private void InitiateRegisteryData()
        {
			_MeterModel = new ModbusInputRegisterEntryText(DeviceAddress, 35168, 6, 1, RefreshSpeedMs, SomeEnum.Encoding.ASCII);
			_MeterSerialNumber = new ModbusInputRegisterEntryUint(DeviceAddress, 35072, 2, 1, 10000, SomeDelegatesBytes.UintNothing);	
            _MeterFirmware = new ModbusInputRegisterEntryText(DeviceAddress, 35080, 8, 1, RefreshSpeedMs, SomeEnum.Encoding.ASCII);	
            _I1 = new ModbusInputRegisterEntryFloat(DeviceAddress,   23308, 2, 2, 10000, SomeDelegatesBytes.FloatDivideBy100FromUint);
            _U1n = new ModbusInputRegisterEntryFloat(DeviceAddress,  23296, 2, 2, 10000, SomeDelegatesBytes.FloatDivideBy10FromUint);
            // _Frequencyi is the only float entry here built with a third argument of 1, and _Ptot
            // is the only one with 4 and 3.
            _Frequencyi = new ModbusInputRegisterEntryFloat(DeviceAddress, 23340, 1, 2, 10000, SomeDelegatesBytes.FloatDivideBy100FromUint);
            _Ptoti = new ModbusInputRegisterEntryFloat(DeviceAddress, 23316, 2, 2, 10000, SomeDelegatesBytes.FloatDivideBy100FromUint);
            _Ptot = new ModbusInputRegisterEntryFloat(DeviceAddress, 20480, 4, 3, 10000, SomeDelegatesBytes.FloatDivideBy100FromUint);
        }
        /// <summary>
        /// Left empty, so a B21 offers no reset or configuration controls of its own.
        /// </summary>
        protected override void AddDeviceSpecificTables() { }
    }
}
