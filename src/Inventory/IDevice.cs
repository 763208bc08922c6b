using System.Collections.Generic;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;

namespace ZalmeMex.Inventory
{
    /// <summary>
    /// A device of the inventory (CAN node, SNMP or Modbus device, equipment): what the
    /// DeviceInventory keeps by Info.Key, saves in devices.xml and links to its equipment.
    /// </summary>
    public interface IDevice
    {
        DeviceInfo Info { get; }

        Dictionary<string, IEntry> Entries { get; }

        void RefreshSlow();

        Equipment EquipmentSimpleLink { get; set; }

        bool IsAvailable { get; }

        Elements.SomeEnum.DevStatus DevStatus { get; }

        bool EqualTo(IDevice idev);
    }
}
