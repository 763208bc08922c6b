/*
 * Manages a serial 1-Wire bus adapter and the sensors found on it, or simulates one sensor when
 * `_comId` is -1. `RefreshData` is the periodic entry point. It reopens the adapter if needed,
 * searches the bus on every tenth call, starts conversions and reads each device's values, then
 * links newly found devices to `EquipmentSimpleLink`. The shared `_adapter` is set to null after a
 * conversion failure so the next `CheckAdapter` reopens it. `OneWireDevices` and `Collections` are
 * both keyed by the reversed-hex address string, and that shared key keeps a device from being
 * linked twice.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Helpers;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Platform;
using ZalmeMex.OneWire.DalSemi;
using ZalmeMex.OneWire.DalSemi.Adapter;
using ZalmeMex.OneWire.DalSemi.Utils;
using ZalmeMex.Strings;
using Microsoft.Win32;

namespace ZalmeMex.OneWire
{
    public class OneWireController : IDevice
    {
        /// <summary>
        /// Constructed only after `CheckAdapter` has run, so adapter setup does not depend on this
        /// entry.
        /// </summary>
        private readonly Entry.EntUintCf _numberOfModule;
        private readonly CompasGlobals _compasGlobals;
        /// <summary>
        /// -1 selects the simulated bus, 0 means no adapter is ever opened, and any other value is
        /// replaced by the port number that `ControllerHardwareComId` finds.
        /// </summary>
        private int _comId;
        /// <summary>
        /// Filled by `AutoCreateSensorsAndActuatorsTables` through each module's
        /// `InitAndGetCollection`, and exposed read-only as `CollectionOfLinkable`.
        /// </summary>
        private readonly List<LinkableElements> _collectionOfLinkable = new List<LinkableElements>();
        public List<LinkableElements> CollectionOfLinkable => _collectionOfLinkable;
        /// <summary>
        /// When set, `ControllerHardwareComId` also accepts COM2 or COM6 in the PC modes, not only
        /// COM6 in the CF modes.
        /// </summary>
        public static bool SearchForComOnEmulation;
        public OneWireController(int comId, CompasGlobals compasGlobals)
        {
            _compasGlobals = compasGlobals;
            _comId = comId;

            CheckAdapter();

            _numberOfModule = new Entry.EntUintCf(this, "NbrOfModule", 0u, 0u, 100u);
        }

        /// <summary>
        /// Writes a header and then each serial port name the system reports, one per
        /// CRLF-terminated line; with no ports only the header is written.
        /// </summary>
        public static void AppendInfoForWeb(StringBuilder str)
        {
            string[] ports = SerialPort.GetPortNames();
          
            str.Append("Comm Ports:\r\n");
            foreach (var port in ports)
            {
                str.Append(port + "\r\n");
            }
        }
        public uint IdForSorting => Info.Index;
        /// <summary>
        /// Returns the number of the first listed port that fits the current mode, or 0 when none
        /// fits, so the order of `GetPortNames` decides between COM2 and COM6.
        /// </summary>
        public static int ControllerHardwareComId
        {
            get
            {
                string[] ports = SerialPort.GetPortNames();
                foreach (var port in ports)
                {
                    if (port == "COM6") // emulator "real" hardware controller
                        if (CompasStaticVars.CompasMode == CompasMode.Cf || CompasStaticVars.CompasMode == CompasMode.CfEmulator)
                            return 6;

                    if (SearchForComOnEmulation)
                    {
                        if (CompasStaticVars.CompasMode == CompasMode.Pc || CompasStaticVars.CompasMode == CompasMode.PcEmulator)
                        {
                            if (port == "COM2") return 2; // nethercom emulator
                            if (port == "COM6") return 6; // emulator "real" hardware controller
                        }
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// Writes the bytes from last to first as two uppercase hex digits each. For example, {
        /// 0x26, 0x01, …, 0x07 } becomes "0706050403020126". This string is the key used in
        /// `OneWireDevices` and `Collections`.
        /// </summary>
        public static string Print1WireHexAddress(byte[] buff)
        {
            StringBuilder hex = new StringBuilder(buff.Length * 3);
            for (int i = buff.Length - 1; i > -1; i--)
                hex.Append(buff[i].ToString("X2"));
            return hex.ToString();

        }
        /// <summary>
        /// Opens or creates each needed registry key and has `RegistryHelper.UpdateKeyIfNecessary`
        /// write the values, then returns the flag those calls leave behind, which starts as false.
        /// Each root path whose key cannot be opened is skipped entirely.
        /// </summary>
        public static bool InstallRegistryDriver()
        {
            var registryValuesHaveChanged = false;

            // Under this root, two chains are ensured: "1027_24577\Default\FTDI_DEVICE" and
            // "Default\Default\255\FTDI_DEVICE", and each final key gets the same DLL string.
            using (var keyLocalMachineClient = Registry.LocalMachine.OpenSubKey(@"\Drivers\USB\LoadClients\", true))
            {
                if (keyLocalMachineClient != null)
                {
                    var key1027 = keyLocalMachineClient.OpenSubKey("1027_24577", true);
                    if (key1027 == null)
                    {
                        key1027 = keyLocalMachineClient.CreateSubKey("1027_24577");
                    }
                    var key1027Default = key1027.OpenSubKey("Default", true);
                    if (key1027Default == null)
                    {
                        key1027Default = key1027.CreateSubKey("Default");
                    }
                    var key1027Default1027 = key1027Default.OpenSubKey("FTDI_DEVICE", true);
                    if (key1027Default1027 == null)
                    {
                        key1027Default1027 = key1027Default.CreateSubKey("FTDI_DEVICE");
                    }
                    RegistryHelper.UpdateKeyIfNecessary(key1027Default1027, "DLL", "ftdiser", RegistryValueKind.String, ref registryValuesHaveChanged);
                    key1027Default1027.Close();
                    key1027Default.Close();
                    key1027.Close();


                    key1027 = keyLocalMachineClient.OpenSubKey("Default", true);
                    key1027Default = key1027.OpenSubKey(@"Default", true);
                    if (key1027Default == null)
                    {
                        key1027Default = key1027.CreateSubKey("Default");
                    }
                    key1027Default1027 = key1027Default.OpenSubKey("255", true);
                    if (key1027Default1027 == null)
                    {
                        key1027Default1027 = key1027Default.CreateSubKey("255");
                    }
                    var key1027Default1027FTDI_DEVICE = key1027Default1027.OpenSubKey("FTDI_DEVICE", true);
                    if (key1027Default1027FTDI_DEVICE == null)
                    {
                        key1027Default1027FTDI_DEVICE = key1027Default1027.CreateSubKey("FTDI_DEVICE");
                    }
                    RegistryHelper.UpdateKeyIfNecessary(key1027Default1027FTDI_DEVICE, "DLL", "ftdiser", RegistryValueKind.String, ref registryValuesHaveChanged);
                    key1027Default1027FTDI_DEVICE.Close();
                    key1027Default1027.Close();
                    key1027Default.Close();
                    key1027.Close();
                }

            }
            // The client driver key gets five values: two DWORDs and three strings.
            using (var keyLocalMachineClientDrivers = Registry.LocalMachine.OpenSubKey(@"\Drivers\USB\ClientDrivers\", true))
            {
                if (keyLocalMachineClientDrivers != null)
                {
                    var keyLocalMachineClientDriversFTDI_DEVICE = keyLocalMachineClientDrivers.OpenSubKey("FTDI_DEVICE", true);
                    if (keyLocalMachineClientDriversFTDI_DEVICE == null)
                    {
                        keyLocalMachineClientDriversFTDI_DEVICE = keyLocalMachineClientDrivers.CreateSubKey("FTDI_DEVICE");
                    }
                    RegistryHelper.UpdateKeyIfNecessary(keyLocalMachineClientDriversFTDI_DEVICE, "DeviceArrayIndex", 0, RegistryValueKind.DWord, ref registryValuesHaveChanged);
                    RegistryHelper.UpdateKeyIfNecessary(keyLocalMachineClientDriversFTDI_DEVICE, "Dll", "ftdiser", RegistryValueKind.String, ref registryValuesHaveChanged);
                    RegistryHelper.UpdateKeyIfNecessary(keyLocalMachineClientDriversFTDI_DEVICE, "InitialIndex", 6, RegistryValueKind.DWord, ref registryValuesHaveChanged);
                    RegistryHelper.UpdateKeyIfNecessary(keyLocalMachineClientDriversFTDI_DEVICE, "Prefix", "COM", RegistryValueKind.String, ref registryValuesHaveChanged);
                    RegistryHelper.UpdateKeyIfNecessary(keyLocalMachineClientDriversFTDI_DEVICE, "Version", "1.1.0.13", RegistryValueKind.String, ref registryValuesHaveChanged);

                    keyLocalMachineClientDriversFTDI_DEVICE.Close();
                }
            }
            return registryValuesHaveChanged;
        }

        /// <summary>
        /// Broadcasts a temperature conversion start to every device on the bus. On any exception
        /// `_adapter` is set to null, so `AdapterIsOk` turns false and the next `CheckAdapter`
        /// opens a fresh adapter.
        /// </summary>
        void InitTemperaturesConversion()
        {
            if (_adapter == null) return;
            try
            {
                _adapter.BeginExclusive(true);  // No INS on LAN with TINI
                _adapter.Reset();           // No INS on LAN with TINI
                _adapter.PutByte(0xCC);     // Skip Address
                _adapter.PutByte(0x44);     // Initiates temperatures conversion
                _adapter.EndExclusive();
            }
            catch (Exception exception)
            {
                string tmp = "Failure: " + exception.Message + "\n" + exception.StackTrace + "\n" + (exception.InnerException != null ? exception.InnerException.Message : "");
                _adapter = null;
            }
        }
        /// <summary>
        /// Same as the temperature request, but starts the voltage and humidity conversion, and
        /// also drops the adapter on failure.
        /// </summary>
        void InitVoltageConversion()
        {
            if (_adapter == null) return;
            try
            {
                _adapter.BeginExclusive(true);  // No INS on LAN with TINI
                _adapter.Reset();           // No INS on LAN with TINI
                _adapter.PutByte(0xCC);     // Skip Address
                _adapter.PutByte(0xB4);     // Initiates voltage & humidity conversion
                _adapter.EndExclusive();

            }
            catch (Exception exception)
            {
                string tmp = "Failure: " + exception.Message + "\n" + exception.StackTrace + "\n" + (exception.InnerException != null ? exception.InnerException.Message : "");
                _adapter = null;
            }
        }
        /// <summary>
        /// Does nothing in simulation, when an adapter is already open, or when `_comId` is 0.
        /// Otherwise it looks up the port again, so the number stored in `_comId` is the discovered
        /// one rather than the one given to the constructor. Lookup or open failures are logged and
        /// leave `_adapter` null.
        /// </summary>
        public void CheckAdapter()
        {
            if (_comId == -1)
                return;
            if (_adapter != null)
                return;
            if (_comId == 0)
                return;
            try
            {
                var newCom = ControllerHardwareComId;
                if (newCom == 0)
                {
                    _adapter = null;
                    return;
                }

                _comId = newCom;
                _adapter = AccessProvider.GetAdapter("DS9097U", "COM" + _comId);
            }
            catch (Exception exception)
            {
                _compasGlobals.Debug.DebugStringsExceptions.AddException(exception);
                _adapter = null;
            }
        }
        /// <summary>
        /// True in simulation even though `_adapter` is null there; every real-bus call is guarded
        /// by this.
        /// </summary>
        public bool AdapterIsOk => _comId == -1 || _adapter != null;
        PortAdapter _adapter;
        public Dictionary<string, OneWireDevice> OneWireDevices = new Dictionary<string, OneWireDevice>();
        public Dictionary<string, LinkableOneWireModule> Collections = new Dictionary<string, LinkableOneWireModule>();

        /// <summary>
        /// Set by `RefreshDevices` when an unseen address appears; `RefreshData` clears it after
        /// linking.
        /// </summary>
        public bool NewDevicesDetected;
        /// <summary>
        /// In simulation it creates one 0x26-family device with T = 25 and H = 52, and only once,
        /// while the dictionary is empty. On a real bus it runs a full search over all families at
        /// regular speed and adds unknown addresses. It also stamps the last communication time of
        /// every address seen.
        /// </summary>
        public void RefreshDevices()
        {
            if (_comId == -1)
            {
                if (OneWireDevices.Count == 0)
                {
                    OneWireDevice owd = new OneWireDevice(new byte[] { 0x26, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 });
                    OneWireDevices.Add(owd.IdentifierString, owd);
                    owd.UpdateOrCreateData(OneWireDevice.T, 25.0f);
                    owd.UpdateOrCreateData(OneWireDevice.H, 52);
                }
            }
            else
            {
                CheckAdapter();
                if (!AdapterIsOk) return;
                try
                {
                    _adapter.BeginExclusive(true);  // No INS on LAN with TINI
                    _adapter.SetSearchAllDevices(); // No INS on LAN with TINI
                    _adapter.TargetAllFamilies();   // No INS on LAN with TINI
                    _adapter.Speed = OWSpeed.SPEED_REGULAR;
                    // One buffer is reused for the whole search; this works because the
                    // `OneWireDevice` constructor copies the address.
                    byte[] DevAddr = new byte[8];
                    if (_adapter.GetFirstDevice(DevAddr, 0))  // No INS on LAN with TINI
                    {
                        do
                        {
                            var identifier = Print1WireHexAddress(DevAddr);
                            if (!OneWireDevices.ContainsKey(identifier))
                            {
                                OneWireDevice owd = new OneWireDevice(DevAddr);
                                OneWireDevices.Add(owd.IdentifierString, owd);
                                NewDevicesDetected = true;
                            }
                            OneWireDevices[identifier].ResetLastCommunication();
                        }
                        while (_adapter.GetNextDevice(DevAddr, 0));  // No INS on LAN with TINI
                    }

                    _adapter.EndExclusive();
                }
                catch (Exception exception)
                {
                    _compasGlobals.Debug.DebugStringsExceptions.AddException(exception);
                    _adapter.EndExclusive();
                }
            }
        }
        /// <summary>
        /// Holds the adapter exclusively while every known device reads its own registers in turn.
        /// </summary>
        public void ReadDatas()
        {
            _adapter.BeginExclusive(true);  // No INS on LAN with TINI
            foreach (var owd in OneWireDevices.Values)
            {
                owd.RefreshDatas(_adapter, _compasGlobals);
            }
            _adapter.EndExclusive();
        }
        /// <summary>
        /// Sends the temperature request and then the voltage request, each followed by a 100 ms
        /// wait before the values are read. The adapter is copied to a local first because either
        /// request may set `_adapter` to null on failure, and the outer `EndExclusive` still needs
        /// the adapter it began on.
        /// </summary>
        public void RequestStartConversionRespectTiming()
        {
            var adapter = _adapter;
            adapter.BeginExclusive(true);  // No INS on LAN with TINI
            InitTemperaturesConversion();       //send request
            Thread.Sleep(100);
            InitVoltageConversion();            //send request
            Thread.Sleep(100);
            adapter.EndExclusive();
        }
        /// <summary>
        /// Runs one search, conversion and read cycle directly.
        /// </summary>
        public void Test()
        {
            RefreshDevices();
            RequestStartConversionRespectTiming();
            ReadDatas();
            GC.KeepAlive(OneWireDevices);
        }
        private int _counter;
        System.Random rand = new System.Random();
        private DeviceInfo _info;
        /// <summary>
        /// Created on first read and cached; `Index` 1 is also what `IdForSorting` returns.
        /// </summary>
        public DeviceInfo Info => _info ?? (_info = new DeviceInfo
        {
            TypePrefix = "OneWire",
            Index = 1
        });

        public Dictionary<string, Entry.IEntry> Entries => new Dictionary<string, Entry.IEntry>();

        public void RefreshSlow()
        {
        }

        /// <summary>
        /// `_counter` starts at 0, so the bus is searched on the first call and then every tenth
        /// call (10, 20, …). The read after the conversions is skipped if a conversion failure
        /// dropped the adapter.
        /// </summary>
        public void RefreshData()
        {
            if (!AdapterIsOk)
            {
                CheckAdapter();
            }

            if (!AdapterIsOk)
                return;

            if (_counter % 10 == 0)
            {
                RefreshDevices();
            }
            if (_comId != -1)
            {
                RequestStartConversionRespectTiming();
                if (AdapterIsOk)
                    ReadDatas();
            }
            else
            {
                // Simulation random walk: `Next(4)` yields 0 to 3, so each step moves by -2 to +1.
                // Temperature above 45 drops by 15 and below -20 rises by 20; humidity above 90
                // drops by 15 and below 5 rises by 20. For example, 25 with `Next` returning 3
                // becomes 26.
                foreach (OneWireDevice owd in OneWireDevices.Values)
                {
                    OneWireData dt = owd.Datas[OneWireDevice.T];
                    float val = dt.Value + rand.Next(4) - 2;
                    if (val > 45)
                        val -= 15;
                    if (val < -20)
                        val += 20;
                    owd.UpdateOrCreateData(OneWireDevice.T, val);
                    OneWireData dt2 = owd.Datas[OneWireDevice.H];
                    float hum = dt2.Value + rand.Next(4) - 2;
                    if (hum > 90)
                        hum -= 15;
                    if (hum < 5)
                        hum += 20;
                    owd.UpdateOrCreateData(OneWireDevice.H, hum);
                }
            }
            // Only devices not linked before are linked, so the summary ids are added once per
            // sensor.
            if(NewDevicesDetected == true)
            {
                AutoCreateSensorsAndActuatorsTables(EquipmentSimpleLink);
                NewDevicesDetected = false;
            }
            _counter++;
        }

        public void UpdateEquipmentElements()
        {
            var eq = EquipmentSimpleLink;
        }

        /// <summary>
        /// `i` counts every device in enumeration order, including those already linked. A device's
        /// number and its offset `i * 10` therefore depend on its position: the third device gets 3
        /// and 30. Only data elements of each new module are added to the equipment summary.
        /// </summary>
        public void AutoCreateSensorsAndActuatorsTables(Equipment equipment)
        {
            uint i = 0;
            foreach (OneWireDevice owd in OneWireDevices.Values)
            {
                i++;
                if (Collections.ContainsKey(owd.IdentifierString))
                    continue;
                LinkableOneWireModule ixdefen = new LinkableOneWireModule(i, owd);
                Collections.Add(owd.IdentifierString, ixdefen);
                ixdefen.InitAndGetCollection(CollectionOfLinkable, i * 10).LinkWithEquipment(equipment);
                foreach (IElementNameGroupSubGroupWithDefault linked in ixdefen.ElementCollection)
                {
                    if(linked is ElementData)
                    {
                        equipment.DataIdsToDisplayInSummary.Add(linked.Id);
                    }
                }

            }
        }

        private Equipments.Equipment _equipmentSimpleLink;
        public Equipment EquipmentSimpleLink { get => _equipmentSimpleLink; set => _equipmentSimpleLink = value; }
        public bool IsAvailable => AdapterIsOk;
        public DevStatus DevStatus => DevStatus.Ok;
        public bool EqualTo(IDevice idev)
        {
            // Compares the two `Info.Key` values by reference identity, using the cached `_info`
            // that the `Info` getter creates.
            return (object)idev.Info.Key == (object)_info.Key;
        }
    }
}
