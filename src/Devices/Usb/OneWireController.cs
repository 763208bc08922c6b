/*
 * Drives a one-wire bus through a serial port adapter. It finds the port and opens the adapter,
 * then on a schedule searches the bus, starts conversions and reads each known device. It also
 * builds linkable element tables for devices it has not seen before. A port id of -1 selects
 * emulation, in which a single fake device's temperature and humidity drift at random. RefreshData
 * is the periodic entry point and ties these steps together. A failed bus command drops the
 * adapter, so the next refresh tries to open it again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.IO.Ports;

using ZalmeMex.Entry;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Features.Usb;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Platform;
using ZalmeMex.OneWire.DalSemi.Adapter;
using ZalmeMex.OneWire.DalSemi;
using ZalmeMex.Monitoring;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.OneWire;

namespace ZalmeMex.Devices.Usb
{
    public class OneWireController : IDevice, IManageMyIntegration
    {
        /// <summary>
        /// Configuration entry built after the constructor's first adapter check, from the values
        /// 0, 0 and 100.
        /// </summary>
        private readonly EntUintCfK _numberOfModule;

        private readonly CompasGlobals _compasGlobals;

        /// <summary>
        /// Holds -1 for the emulated bus and 0 when no port is wanted. Any other value is replaced
        /// by the port number found once the adapter opens.
        /// </summary>
        private int _comId;

        readonly List<LinkableElements> _collectionOfLinkable;

        /// <summary>
        /// When set, PC and PC emulator modes also accept COM2 or COM6 in port detection.
        /// </summary>
        public static bool SearchForComOnEmulation = false;

        #region properties


        /// <summary>
        /// Always true in emulation, whatever the adapter; otherwise true only while an adapter is
        /// held. With a port id of 0 no adapter is ever opened, so this stays false.
        /// </summary>
        public bool AdapterIsOk
        {
            get
            {
                if (_comId == -1)
                {
                    return true;
                }

                return !(_adapter == null);
            }
        }


        public List<LinkableElements> CollectionOfLinkable
        {
            get
            {
                return _collectionOfLinkable;
            }
        }
        #endregion

        private PortAdapter _adapter;

        /// <summary>
        /// Devices keyed by their address in hex, most significant byte first, as built by
        /// Print1WireHexAddress.
        /// </summary>
        public Dictionary<string, OneWireDevice> OneWireDevices = new Dictionary<string, OneWireDevice>();

        /// <summary>
        /// Uses the same keys as OneWireDevices and records which devices already have element
        /// tables, so they are not built twice.
        /// </summary>
        public Dictionary<string, LinkableOneWireModule> Collections = 
            new Dictionary<string, LinkableOneWireModule>();

        /// <summary>
        /// Set by RefreshDevices when a new address turns up; RefreshData clears it after the
        /// tables for it are built.
        /// </summary>
        public bool NewDevicesDetected = false;

        /// <summary>
        /// The adapter check runs at once, so a usable port is opened during construction.
        /// </summary>
        public OneWireController(int comId, CompasGlobals compasGlobals)
        {
            _collectionOfLinkable = new List<LinkableElements>();
            _compasGlobals = compasGlobals;
            _comId = comId;
            CheckAdapter();
            _numberOfModule = new EntUintCfK(this, "NbrOfModule", 0, 0, 100);
           
        }

        /// <summary>
        /// Appends every serial port name the system reports, one per line with CRLF endings.
        /// </summary>
        public static void AppendInfoForWeb(StringBuilder str)
        {
            string[] ports = SerialPort.GetPortNames();
            str.Append("Comm Ports:\r\n");
            foreach (string port in ports)
            {
                str.Append(port + "\r\n");
            }
        }

        public uint IdForSorting
        {
            get
            {
                return Info.Index;
            }
        }

        /// <summary>
        /// Goes through the port names in the order reported and returns the first match. COM6
        /// gives 6 in the Cf modes; in the PC modes, with SearchForComOnEmulation set, COM2 gives 2
        /// and COM6 gives 6. It returns 0 when nothing matches. Example: ports COM1 and COM2 in
        /// PcEmulator mode with the flag set return 2.
        /// </summary>
        public static int ControllerHardwareComId
        {
            get
            {
                string[] ports = SerialPort.GetPortNames();

                foreach (string port in ports)
                {
                    if (port == "COM6"
                       &&  (PlatformMgr.CompasMode == CompasMode.Cf
                       || PlatformMgr.CompasMode == CompasMode.CfEmulator))
                    {
                        return 6;
                    }


                    if (SearchForComOnEmulation)
                    {
                        if ((PlatformMgr.CompasMode == CompasMode.Pc
                           || PlatformMgr.CompasMode == CompasMode.PcEmulator))
                        {
                            if (port == "COM2")
                            {
                                return 2;
                            }
                            if (port == "COM6")
                            {
                                return 6;
                            }
                        }
                    }

                }
                return 0;
            }
        }

        /// <summary>
        /// Writes the bytes from last to first as two uppercase hex digits each, with no
        /// separators. The bytes 0x26,1,2,3,4,5,6,7 give "0706050403020126".
        /// </summary>
        public static string Print1WireHexAddress(byte[] buff)
        {
            StringBuilder str = new StringBuilder(buff.Length * 3);
            for (int i = buff.Length-1; i > -1; i--)
            {
                str.Append(buff[i].ToString("X2"));
            }

            return str.ToString();
        }

        /// <summary>
        /// With an adapter held, sends a bus reset and two command bytes under exclusive access. On
        /// any exception it drops the adapter, so AdapterIsOk turns false until CheckAdapter opens
        /// it again.
        /// </summary>
        private void InitTemperaturesConversion()
        {
            if (_adapter == null)
            {
                return;
            }

            try
            {
                _adapter.BeginExclusive(true);
                _adapter.Reset();
                _adapter.PutByte(0xCC);
                _adapter.PutByte(0x44);
                _adapter.EndExclusive();
            }
            catch(Exception ex)
            {
                string mess = "Failure: " + ex.Message + "\n" + ex.StackTrace + "\n"
                            + (ex.InnerException != null ? ex.InnerException.Message : "");

                GC.KeepAlive(mess);
                _adapter = null;
            }
        }

        /// <summary>
        /// Same sequence and failure handling as the temperature step, with a different second
        /// command byte.
        /// </summary>
        private void InitVoltageConversion()
        {
            if (_adapter == null)
            {
                return;
            }
            try
            {
                _adapter.BeginExclusive(true);
                _adapter.Reset();
                _adapter.PutByte(0xCC);
                _adapter.PutByte(0xB4);
                _adapter.EndExclusive();
            }
            catch (Exception ex)
            {
                string mess = "Failure: " + ex.Message + "\n" + ex.StackTrace + "\n"
                            + (ex.InnerException != null ? ex.InnerException.Message : "");

                GC.KeepAlive(mess);
                _adapter = null;
            }
        }

        /// <summary>
        /// The guards run in order: emulation, adapter already open, no port wanted. After them the
        /// port is detected again, so the constructor's id only decides whether to try. If
        /// detection finds nothing, the adapter stays null and _comId is left as it was; exceptions
        /// are logged.
        /// </summary>
        public void CheckAdapter()
        {
            if (_comId == -1)
            {
                return;
            }


            if (_adapter != null)
            {
                return;
            }

            if (_comId == 0)
            {
                return;
            }

            try
            {
                int comId = ControllerHardwareComId;
                if (comId == 0)
                {
                    _adapter = null;
                    return;
                }

                _comId = comId;
                _adapter = AccessProvider.GetAdapter("DS9097U", "COM" + _comId);
            }
            catch (Exception ex)
            {
                _compasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                _adapter = null;
            }
        }


        /// <summary>
        /// Counts RefreshData calls that got past the adapter check; the bus search runs when it is
        /// a multiple of 10, including the first call.
        /// </summary>
        private int _counter;

        /// <summary>
        /// In emulation it creates, once only, a fake device with a fixed address and starting
        /// values 25 and 52, then returns. Otherwise it searches every family at regular speed.
        /// Each address not yet known is added and flags NewDevicesDetected, and every device found
        /// gets its last-communication time reset. Devices that stop answering stay in the
        /// dictionary.
        /// </summary>
        public void RefreshDevices()
        {
            if (_comId == -1)
            {
                if (OneWireDevices.Count==0)
                {
                    OneWireDevice device = new OneWireDevice(new byte[] { 0x26,1,2,3,4,5,6,7 });

                    OneWireDevices.Add(device.IdentifierString, device);
                    device.UpdateOrCreateData(OneWireDevice.T, 25);
                    device.UpdateOrCreateData(OneWireDevice.H, 52);
                }
                return;
            }

            CheckAdapter();
            if (!AdapterIsOk)
            {
                return;
            }

            try
            {
                _adapter.BeginExclusive(true);
                _adapter.SetSearchAllDevices();
                
                _adapter.TargetAllFamilies();
                _adapter.Speed = OWSpeed.SPEED_REGULAR;
                // One buffer receives each address in turn; its key is computed before the next
                // search step refills it.
                byte[] device = new byte[8];
               

                if (_adapter.GetFirstDevice(device, 0))
                {
                  
                    do
                    {
                       
                        string str = Print1WireHexAddress(device);
                        if (!OneWireDevices.ContainsKey(str))
                        {
                            OneWireDevice oneWireDevice = new OneWireDevice(device);
                            OneWireDevices.Add(oneWireDevice.IdentifierString, oneWireDevice);

                            NewDevicesDetected = true;
                        }
                        OneWireDevices[str].ResetLastCommunication();
                    }
                    while (_adapter.GetNextDevice(device, 0));

                }

                _adapter.EndExclusive();
            }
            catch (Exception ex)
            {
                _compasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                _adapter.EndExclusive();
            }
        }

        /// <summary>
        /// Holds exclusive access for the whole loop so each device's read is not interleaved with
        /// other bus traffic. It needs a non-null adapter; RefreshData calls it only outside
        /// emulation and while AdapterIsOk holds.
        /// </summary>
        public void ReadDatas()
        {
            
            _adapter.BeginExclusive(true);
            foreach (OneWireDevice oneWireDevice in OneWireDevices.Values)
            {
                oneWireDevice.RefreshDatas(_adapter, _compasGlobals);
            }
       
            _adapter.EndExclusive();
        }


        /// <summary>
        /// Starts the temperature and then the voltage conversion, waiting 100 ms after each, so
        /// the caller is blocked for about 200 ms. The adapter is copied to a local first because
        /// either step may clear _adapter on failure; EndExclusive is still called on the same
        /// adapter that BeginExclusive was.
        /// </summary>
        public void RequestStartConversionRespectTiming()
        {
            PortAdapter adapter = _adapter;
            adapter.BeginExclusive(true);

            InitTemperaturesConversion();
            Thread.Sleep(100);
            InitVoltageConversion();
            Thread.Sleep(100);
            adapter.EndExclusive();
        }

        /// <summary>
        /// Runs one full cycle in order: search, start conversions, read.
        /// </summary>
        public void Test()
        {
            RefreshDevices();

            RequestStartConversionRespectTiming();

            ReadDatas();

            GC.KeepAlive(OneWireDevices);
        }


        #region IDevice

        private DeviceInfo _info;

        /// <summary>
        /// Created on first access with Index 1, so the key becomes one_wire_001.
        /// </summary>
        public DeviceInfo Info
        {
            get
            {
                if (_info == null)
                {
                    _info = new DeviceInfoOneWire()
                    {
                        Index = 1
                    };
                }
                return _info;
            }
        }

        /// <summary>
        /// Returns a new, empty collection on each call.
        /// </summary>
        public CollectionIEntry<IEntryK> Entries
        {
            get
            {
                return new CollectionIEntry<IEntryK>();
            }
        }

        public void RefreshSlow()
        {
        }

        readonly Random rand = new Random();
        /// <summary>
        /// Tries to reopen a missing adapter and gives up for this cycle if that fails. In
        /// emulation the values follow a random walk: rand.Next(4) yields 0 to 3, so each step is
        /// -2 to +1. Values are pulled back into range, for example a temperature of 45.5 plus 1
        /// gives 46.5, above 45, and becomes 31.5.
        /// </summary>
        public void RefreshData()
        {
            if (!AdapterIsOk)
            {
                CheckAdapter();
            }

            if (!AdapterIsOk)
            {
                return;
            }

            if (_counter % 10 == 0)
            {
                RefreshDevices();
            }

            if (_comId != -1)
            {
                RequestStartConversionRespectTiming();
                if (AdapterIsOk)
                {
                    ReadDatas();
                }
            }
            else
            {
                // Both T and H must exist on each device; the emulated device is created with
                // both.
                foreach (OneWireDevice oneWireDevice in OneWireDevices.Values)
                {
                    OneWireData temp = oneWireDevice.Datas[OneWireDevice.T];
                    float tempFloat = temp.Value + rand.Next(4) - 2;
                    if (tempFloat > 45)
                    {
                        tempFloat = tempFloat - 15; 
                    }

                    if (tempFloat < -20)
                    {
                        tempFloat = tempFloat + 20;
                    }
               
                    oneWireDevice.UpdateOrCreateData(OneWireDevice.T, tempFloat);

                    OneWireData hum =  oneWireDevice.Datas[OneWireDevice.H];
                    // Humidity above 90 loses 15 and below 5 gains 20; for example 5.5 minus 2
                    // gives 3.5, which becomes 23.5.
                    float temoHumFloat = hum.Value + rand.Next(4) - 2;

                    if(temoHumFloat > 90)
                    {
                        temoHumFloat = temoHumFloat - 15;
                    }

                    if (temoHumFloat < 5)
                    {
                        temoHumFloat = temoHumFloat + 20;
                    }
                    
                    oneWireDevice.UpdateOrCreateData(OneWireDevice.H, temoHumFloat);
                }
            }

            // Tables for newly found devices are linked to EquipmentSimpleLink, which must be set
            // by then.
            if (NewDevicesDetected)
            {
                AutoCreateSensorsAndActuatorsTables(EquipmentSimpleLink);
                NewDevicesDetected = false;
            }

            _counter++;
        }

        /// <summary>
        /// Modules are numbered from 1 in dictionary order, with element bases at 10, 20, 30 and so
        /// on. Only devices not linked before get their tables.
        /// </summary>
        public void AutoCreateSensorsAndActuatorsTables(Equipment equipment)
        {
            uint nbrOfFoundModule = 0;
            foreach (OneWireDevice oneWireDevice in OneWireDevices.Values)
            {
                nbrOfFoundModule++;
                // The number keeps counting over devices that are skipped, so a device's number
                // depends on its position in the dictionary's enumeration.
                if (Collections.ContainsKey(oneWireDevice.IdentifierString))
                    continue;
                LinkableOneWireModule collect = new LinkableOneWireModule(nbrOfFoundModule, oneWireDevice);
                Collections.Add(oneWireDevice.IdentifierString, collect);
                collect.InitAndGetCollection(CollectionOfLinkable, nbrOfFoundModule * 10).LinkWithEquipment(equipment);


                // Every data element in the new module is shown on the dashboard by default.
                foreach (ILinkableToEquipment link in collect)
                {
                    if (link is ElementData)
                    {
                        ((ElementData)link).InDashboardDefault = true;
                    }

                }

            }
        }

        public Equipment EquipmentSimpleLink { get; set; }

        public bool IsAvailable
        {
            get
            {
                return AdapterIsOk;
            }
        }

        /// <summary>
        /// Reports Ok whatever the adapter state; IsAvailable gives the adapter state.
        /// </summary>
        public SomeEnum.DevStatus DevStatus
        {
            get
            {
                return SomeEnum.DevStatus.Ok;
            }
        }

        /// <summary>
        /// Compares keys, which come from the type prefix and index, so two controllers that both
        /// have Index 1 compare equal.
        /// </summary>
        public bool EqualTo(IDevice idev)
        {

            return idev.Info.Key == Info.Key;


        }

        /// <summary>
        /// Gets or creates the sensors-and-actuators equipment with the arguments 101 and 0, binds
        /// a proxy to it and lets the proxy link this controller; it returns true in every case.
        /// </summary>
        public bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {
            SensorsAndActuators equ = SensorsAndActuators.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, inventoryMgr.Site, 101, 0);
            ProxySensorsAndActuators proxy = ProxySensorsAndActuators.BindWithSensorsAndActuators(equ);
            proxy.LinkWithOneWireController(this);
            return true;
        }

        public bool ManageRemoval()
        {
            return true;
        }


        public Features.License.LicInfo RequiredLicence()
        {
            return Features.License.LicInfo.Basic;
        }

        #endregion
    }
}
