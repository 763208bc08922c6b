/*
 * Describes a Modbus device reached over Ethernet at device address 240. It declares three input
 * register entries and registers itself with the Ethernet Modbus driver. Each data refresh forces
 * a driver refresh. The device never integrates into a site and always accepts removal.
 */
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Ethernet.DevModbus;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.ModbusMaster;

namespace ZalmeMex.Devices.Ethernet.Ideal
{
    public class Stability : EthernetModbusDevice, IManageMyIntegration
    {
        private readonly ModbusInputRegisterEntryUint _modbusRtuValue;
        private ModbusInputRegisterEntryUint _firmwareVersion;
        private ModbusInputRegisterEntryUint _buildVersion;

        public Stability(DeviceInfoEth deviceInfoEth)
            : base(deviceInfoEth)
        {
            // Set before the register entries are created and before the device is added to the
            // driver.
            DeviceAddress = 240;

            // Entries for registers 296, 297 and 2026 share the same remaining arguments: 1, 1,
            // 5000 and the UintNothing delegate.
            _firmwareVersion = new ModbusInputRegisterEntryUint(this, 296, 1, 1, 5000, SomeDelegatesBytes.UintNothing);
            _buildVersion = new ModbusInputRegisterEntryUint(this, 297, 1, 1, 5000, SomeDelegatesBytes.UintNothing);

            _modbusRtuValue = new ModbusInputRegisterEntryUint(this, 2026, 1, 1, 5000, SomeDelegatesBytes.UintNothing);

            // Added to the driver last, once all register entries exist.
            EthernetModbusDriver.AddModbusDeviceToDriver(this);
        }

        public override void RefreshSlow()
        {
        }

        public override void RefreshData()
        {
            // Every data refresh asks the driver to refresh, while the slow refresh above does
            // nothing.
            EthernetModbusDriver.ForceNecessaryRefresh();
        }

        /// <summary>
        /// Integration in Site Manager
        /// </summary>
        public bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {
            // Always false, so this class never integrates the device into the inventory.
            return false;
        }

        public bool ManageRemoval()
        {
            return true;
        }
    }
}
