using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Equipments;
using ZalmeMex.Modbus.Device;

// ReSharper disable once CheckNamespace
namespace ZalmeMex.EthernetDevices
{
    /// <summary>
    /// Ethernet device that communicates via Modbus Ethernet protocol.
    /// </summary>
    public abstract class EthernetModbusDevice : Inventory.IDevice
    {
        /// <summary>
        /// Info of the device.
        /// </summary>
        public Inventory.DeviceInfoEthModbus DeviceInfoEthModbus;
        /// <summary>
        /// Collection of elements. REs and elements of control.
        /// </summary>
        private readonly List<LinkableElements> _collectionOfLinkable;

        /// <summary>
        /// Return the list of LinkableElements.
        /// </summary>
        public List<LinkableElements> CollectionOfLinkable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _collectionOfLinkable; }
        }

        /// <summary>
        /// Refreshes only the data that is refreshed not so often.
        /// </summary>
        public abstract void RefreshSlow();
        /// <summary>
        /// Refreshes the data.
        /// </summary>
        public abstract void RefreshData();

        /// <summary>
        /// Data
        /// </summary>
        public CollectionIEntry<IEntry> Datas;
        /// <summary>
        /// Returns the Datas, RE of the device.
        /// </summary>
        public virtual  CollectionIEntry<IEntry> Entries
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return Datas; }
        }


        protected TcpClient Client;
        protected ModbusIpMaster Master;

        /// <summary>
        /// Constructor, set the Info.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected EthernetModbusDevice(Inventory.DeviceInfoEthModbus deviceInfoEthModbus)
        {
            _collectionOfLinkable = new List<LinkableElements>();
            Datas = new CollectionIEntry<IEntry>();
            DeviceInfoEthModbus = deviceInfoEthModbus;
        }

        protected bool Disconnected;
        /// <summary>
        /// For all protection devices, to distinguish the situation where no communication error due to the device is disconnected in GI.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ForceDisconnection()
        {
            // The flag is set before closing, so the device is already marked as disconnected even
            // when no connection was open.
            Disconnected = true;

            // CloseConnection returns early when Client is null, so a Master on its own would not
            // be released by this call.
            if (Master != null || Client != null)
            {
                CloseConnection();
            }
        }

        private Equipments.Equipment _equ;
        /// <summary>
        /// Id used to sort devices.
        /// </summary>
        public uint IdForSorting
        {
            // The sort key is the device index from its info, not the IP address.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return Info.Index; }
        }

        /// <summary>
        /// Open TCP/IP connection on Modbus Ethernet.
        /// </summary>
        /// <returns>True if connection was well opened.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool InitConnection()
        {
            try
            {
                // Prepare parameters
                var ipAddr = IPAddress.Parse(DeviceInfoEthModbus.IpAddress);

                // Connection to TCP/IP
                Client = new TcpClient();
                // Connect blocks until it succeeds or throws. A failed parse or connect goes to
                // the catch block, which resets both fields.
                Client.Connect(ipAddr, (int)DeviceInfoEthModbus.Port);

                // Choose the protocol
                Master = ModbusIpMaster.CreateIp(Client);

                // This returns true with no Modbus exchange taking place; a successful TCP connect
                // is the only check.
                return true; // The connection succeded.
            }
            catch (Exception f)
            {
                GC.KeepAlive(f); // To check the failure and restart an attempt.
                // A partly created client is closed so its socket is released before the fields
                // are set to null.
                if (Client != null)
                {
                    Client.Close();
                }
                Client = null;
                Master = null;
                return false;
            }
        }

        /// <summary>
        /// Close TCP/IP connection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CloseConnection()
        {
            try
            {
                if (Client == null)// Connection already closed
                {
                    return;
                }
                // Closing connection
                var tcpStream = Client.GetStream();
                // The stream is closed before the client; GetStream throws when the client is not
                // connected, and in that case the catch block still resets both fields.
                tcpStream.Close();
                Client.Close();
                Client = null;

                // Clear master association and closes memory.
                Master.Dispose();
                Master = null;
            }
            catch (Exception)
            {

                // Whatever fails, both references end up null, so IsAvailable reports false and
                // InitConnection can start again.
                Client = null;
                Master = null;
                // Try to manage the devices that we work anyway elsewhere.
            }
        }

        /// <summary>
        /// Returns Info of the device.
        /// </summary>
        public Inventory.DeviceInfo Info
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return DeviceInfoEthModbus; }
        }

        /// <summary>
        /// Returns the linked equipment; if null, the device is not referenced by any equipment.
        /// </summary>
        public Equipment EquipmentSimpleLink
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get
            {
                return _equ;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set
            {
                _equ = value;
            }
        }

        /// <summary>
        /// Returns true if the Modbus master is not null.
        /// </summary>
        public bool IsAvailable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Master != null; }
        }

        /// <summary>
        /// Return Ok.
        /// </summary>
        public SomeEnum.DevStatus DevStatus
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return SomeEnum.DevStatus.Ok; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool EqualTo(Inventory.IDevice idev)
        {
            // Two devices are taken as equal when their IP addresses are equal, whatever their
            // port or concrete type.
            if (((idev as EthernetModbusDevice) == null)) return false;
            var tc = idev as EthernetModbusDevice;
            return tc.DeviceInfoEthModbus.IpAddress == DeviceInfoEthModbus.IpAddress;
        }
    }
}
