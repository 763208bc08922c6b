/*
 * Provides an energy meter with the model string "Generic" that builds no register entries and
 * adds no controls. Any readings or controls it has come from what the ModbusDeviceEnergyMeter
 * base sets up.
 */
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Modbus;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ModbusDevices
{
    public class ModbusDeviceEnergyMeterGeneric : ModbusDeviceEnergyMeter
    {
        public ModbusDeviceEnergyMeterGeneric(byte address, CompasGlobals compasMonitoringGlobals) : base(address, "Generic", compasMonitoringGlobals) { InitiateRegisteryData(); }
        public ModbusDeviceEnergyMeterGeneric(NodeExtensionSam aConode, byte address, CompasGlobals compasMonitoringGlobals)
            : base(aConode, address, "Generic", compasMonitoringGlobals) { InitiateRegisteryData(); }
        private void InitiateRegisteryData() { }
        protected override void AddDeviceSpecificTables() { }
    }
}
