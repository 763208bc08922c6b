/*
 * Supplies the default behaviour shared by devices on an RS-485 serial bus: it holds the device's
 * RS-485 info, the monitoring globals and an optional link to one equipment. The constructor gives
 * the info a typed unique index when it has none. Linking hands the equipment to this object and
 * to its linkable elements, with a virtual hook in between. Most other members are fixed answers
 * or empty virtual methods for subclasses such as the Modbus device to override.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Serial;

public class SerialDevice : CountObject, IDevice
{
    protected readonly CompasGlobals CompasMonitoringGlobals;

    /// <summary>
    /// Created with the object, so it is never null; linking and unlinking forward to it.
    /// </summary>
    public readonly LinkableElements LinkableElements = new();

    private readonly List<LinkableElements> _collectionOfLinkable = new();
    private DeviceInfoRs485 _infoRs485;

    private Equipment _equipmentSimpleLink;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected SerialDevice(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
    {
        InfoRs485 = deviceInfo;
        CompasMonitoringGlobals = compasMonitoringGlobals;
        // An index of zero marks an unassigned device; Info reads back InfoRs485, so the info must
        // be stored before asking the device registry for a uid with its type prefix.
        if (InfoRs485.Index == 0u)
        {
            InfoRs485.Index = CompasMonitoringGlobals.Devices.GetTypedUid(Info.TypePrefix);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LinkWithEquipment(Equipment equipment)
    {
        // The link is stored before the hook runs, so an override of EquipmentIsBinded can already
        // read EquipmentSimpleLink.
        EquipmentSimpleLink = equipment;
        EquipmentIsBinded();
        LinkableElements.LinkWithEquipment(equipment);
    }

    /// <summary>
    ///     Mets à jour les infos des équipements
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void EquipmentIsBinded()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UnLinkWithEquipment()
    {
        // Elements are unlinked while the equipment link is still set, then the link is cleared.
        LinkableElements.UnlinkWithEquipment(false);
        EquipmentSimpleLink = null;
    }

    public DeviceInfoRs485 InfoRs485
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => _infoRs485;
        [MethodImpl(MethodImplOptions.NoInlining)] private set => _infoRs485 = value;
    }

    public DeviceInfo Info
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => InfoRs485;
    }

    public Dictionary<string, IEntry> Entries
    {
        // Builds a new empty dictionary on each read, so anything added to it is lost.
        [MethodImpl(MethodImplOptions.NoInlining)] get => new();
    }

    public List<LinkableElements> CollectionOfLinkable
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => _collectionOfLinkable;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshSlow()
    {
    }

    public Equipment EquipmentSimpleLink
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => _equipmentSimpleLink;

        [MethodImpl(MethodImplOptions.NoInlining)] set => _equipmentSimpleLink = value;
    }

    public bool IsAvailable
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => true;
    }

    public Elements.SomeEnum.DevStatus DevStatus
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => Elements.SomeEnum.DevStatus.Ok;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool EqualTo(IDevice idev)
    {
        // Returns false even when given this same device.
        return false;
    }

    public uint IdForSorting
    {
        // Sorting follows the RS-485 bus address.
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => InfoRs485.Rs485Address;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void RefreshData()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void CreateTables()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool UnRegisterFromAllDrivers()
    {
        // The default reports success with nothing to detach; ModbusDevice overrides it to leave
        // its driver.
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool LastReadTimeout()
    {
        return false;
    }
}
