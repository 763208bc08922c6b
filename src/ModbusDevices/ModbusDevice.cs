/*
 * Serves as the base for RS-485 devices read over Modbus, keeping the input register entries to
 * read and the timing of the last request and the last reply. Callers add or remove entries
 * through the list methods and read the live list through DicoModbusReadRegisters. Reset methods
 * stamp the cached tick count, and the elapsed-time checks subtract a stamp from the current
 * cached count and compare the gap with a threshold. The Modbus master's table collections exist
 * to satisfy its interface and stay empty, while debug output lists the input register entries
 * instead.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Modbus;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Inventory;

namespace ZalmeMex.ModbusDevices;

public class ModbusDevice : SerialDevice, IModbusDevice
{
    /// <summary>
    /// Set from outside this class; when it is null, UnRegisterFromAllDrivers has nothing to detach
    /// from.
    /// </summary>
    public IModbusDriver ModbusDriver;

    /// <summary>
    /// Entries this device reads, kept free of duplicates by AddModbusInputRegisterEntry through
    /// the entries' own equality.
    /// </summary>
    private List<ModbusInputRegisterEntry> _dicoModbusReadRegisters;

    /// <summary>
    /// Exposed both through LastReadTimeout() for the serial base and through the LastReadTimeOut
    /// property, which is its only setter.
    /// </summary>
    protected bool _lastReadTimeOut;
    private int _tickLastReceveid;

    private int _tickLastRequest;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected ModbusDevice(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals) : base(deviceInfo,
        compasMonitoringGlobals)
    {
        _dicoModbusReadRegisters = new List<ModbusInputRegisterEntry>();
        _tickLastReceveid = CompasStaticVars.CachedTickCount;
        // Back-dated by 60000 so a request looks overdue at once: right after construction
        // DeviceLastRequestMoreThan(5000) sees a gap of 60000 and returns true, while
        // DeviceIsNotRespondingSince stays false until its threshold passes, since the reply stamp
        // starts at now.
        _tickLastRequest = CompasStaticVars.CachedTickCount - 60000;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool LastReadTimeout()
    {
        return _lastReadTimeOut;
    }

    #region Public Properties

    public List<ModbusInputRegisterEntry> DicoModbusReadRegisters
    {
        // Hands out the live list, so changes made through it land in the same list the add and
        // remove methods edit.
        [MethodImpl(MethodImplOptions.NoInlining)] get => _dicoModbusReadRegisters;
    }

    public bool LastReadTimeOut
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => _lastReadTimeOut;

        [MethodImpl(MethodImplOptions.NoInlining)] set => _lastReadTimeOut = value;
    }

    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool UnRegisterFromAllDrivers()
    {
        if (ModbusDriver != null)
        {
            // The driver is told to drop this device, but the field keeps its reference; success
            // is reported with or without a driver.
            ModbusDriver.RemoveModbusDeviceFromDriver(this);
            return true;
        }

        return true;
    }

    /// <summary>
    /// The serial device base asks each device to take itself into the site: this generation is
    /// taken in by the equipment that reads it, not by itself, so it takes nothing. Its removal
    /// asks nothing more, as the newer generation's IsoGen and Flex12 answer.
    /// </summary>
    public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
    {
        return false;
    }

    public override bool ManageRemoval()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ModbusInputRegisterEntry AddModbusInputRegisterEntry(ModbusInputRegisterEntry registerEntryToAdd)
    {
        // An entry with both address and refresh time at zero counts as empty: it is returned to
        // the caller but never stored, whereas address 0 with a refresh of 1000 is stored.
        if (registerEntryToAdd.RegisterAddress == 0 && registerEntryToAdd.RefreshTimeMs == 0)
        {
            return registerEntryToAdd;
        }

        // Contains uses the entry's equality, so adding an equal entry twice keeps one copy; the
        // argument is returned either way.
        if (!_dicoModbusReadRegisters.Contains(registerEntryToAdd))
        {
            _dicoModbusReadRegisters.Add(registerEntryToAdd);
        }

        return registerEntryToAdd;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveModbusInputRegisterEntry(ModbusInputRegisterEntry registeryEntryToDelete)
    {
        // Removing an entry that is not in the list does nothing.
        if (_dicoModbusReadRegisters.Contains(registeryEntryToDelete))
        {
            _dicoModbusReadRegisters.Remove(registeryEntryToDelete);
        }
    }

    public byte DeviceAddress
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => InfoRs485.Rs485Address;
    }

    public int TickLastReceveid
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => _tickLastReceveid;
    }

    public int TickLastRequest
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get => _tickLastRequest;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetTickLastReceveid()
    {
        _tickLastReceveid = CompasStaticVars.CachedTickCount;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetTickLastRequest()
    {
        _tickLastRequest = CompasStaticVars.CachedTickCount;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DeviceIsNotRespondingSince(int timeInMs)
    {
        // The check is strict: with a reply stamp 5000 ticks old, a threshold of 5000 gives false
        // and 4999 gives true.
        int deltaTicks = CompasStaticVars.CachedTickCount - _tickLastReceveid;
        return deltaTicks > timeInMs;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DeviceLastRequestMoreThan(int timeInMs)
    {
        // Same strict comparison, measured from the stamp set by ResetTickLastRequest or from the
        // back-dated constructor value.
        int deltaTicks = CompasStaticVars.CachedTickCount - _tickLastRequest;
        return deltaTicks > timeInMs;
    }

    #region IModbusDevice of the Modbus master

    // This device reads through its list of input register entries (DicoModbusReadRegisters):
    // it has no register tables of the Modbus master.
    private readonly List<ModbusTable> _registerTables = new List<ModbusTable>();
    /// <summary>
    /// Nothing in this class adds to these collections, and each property returns the same instance
    /// on every call.
    /// </summary>
    private readonly List<ModbusHoldingRegTable> _holdingRegisterTables = new List<ModbusHoldingRegTable>();
    private readonly List<ModbusInputRegTable> _inputRegisterTables = new List<ModbusInputRegTable>();
    private readonly Dictionary<uint, ModbusUShortRegEntry> _allEntries = new Dictionary<uint, ModbusUShortRegEntry>();

    public List<ModbusTable> RegisterTables => _registerTables;

    public List<ModbusHoldingRegTable> HoldingRegisterTables => _holdingRegisterTables;

    public List<ModbusInputRegTable> InputRegisterTables => _inputRegisterTables;

    public Dictionary<uint, ModbusUShortRegEntry> AllEntries => _allEntries;

    /// <summary>
    /// One line per input register entry read: its address, length, value and the time since
    /// its last update.
    /// </summary>
    public void AppendDebugInfo(System.Text.StringBuilder strb)
    {
        // An empty entry list appends nothing to the builder.
        foreach (ModbusInputRegisterEntry entry in _dicoModbusReadRegisters)
        {
            strb.Append(entry.RegisterAddress).Append(" (").Append(entry.Length).Append("): ")
                .Append(entry.ValueString).Append(", ").Append(entry.TimeMsSinceLastUpdate).AppendLine(" ms");
        }
    }

    #endregion

    #region Public Methods Commu

    public int DurationSinceLastCommunication
    {
        // The same gap DeviceIsNotRespondingSince tests, returned raw with no threshold.
        [MethodImpl(MethodImplOptions.NoInlining)] get => CompasStaticVars.CachedTickCount - _tickLastReceveid;
    }

    #endregion
}
