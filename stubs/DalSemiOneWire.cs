// Stands in for the Dallas Semiconductor 1-Wire API for .NET (access provider, port adapter, CRC8) and the
// adapter behind it, a device (a DS9097U on a serial port) that no package registry serves. A plain stand-in:
// no adapter is plugged into this computer, so GetAdapter finds none; a caller (a test) may make a PortAdapter
// with the 1-Wire devices it sets on its bus. Only the members the program calls are here; the CRC8 is the
// real 1-Wire one.

namespace ZalmeMex.OneWire.DalSemi
{
    using System.IO;
    using ZalmeMex.OneWire.DalSemi.Adapter;

    /// <summary>
    /// Gives the port adapter of the given type on the given port: none is plugged in.
    /// </summary>
    public static class AccessProvider
    {
        public static PortAdapter GetAdapter(string adapterName, string portName)
        {
            throw new IOException("No 1-Wire adapter " + adapterName + " on " + portName);
        }
    }
}

namespace ZalmeMex.OneWire.DalSemi.Adapter
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public enum OWSpeed
    {
        SPEED_REGULAR = 0,
        SPEED_FLEX = 1,
        SPEED_OVERDRIVE = 2
    }

    /// <summary>
    /// A 1-Wire device on the stand-in bus: its 8-byte ROM address (family code first, CRC8 last) and the bytes it
    /// sends after a read command (0xBE), one for each 0xFF the master writes.
    /// </summary>
    public class BusDevice
    {
        public byte[] Address;
        public byte[] ReadBytes;

        public BusDevice(byte[] address, byte[] readBytes)
        {
            Address = address;
            ReadBytes = readBytes;
        }
    }

    /// <summary>
    /// A port adapter with the devices set on its bus. After a reset, Skip ROM (0xCC) or Match ROM (0x55 and an
    /// address) addresses the devices; after a read command (0xBE) each 0xFF written reads the addressed device's
    /// next byte; every other byte written is read back as it was sent.
    /// </summary>
    public class PortAdapter
    {
        public const int RESET_SHORT = 0;
        public const int RESET_PRESENCE = 1;
        public const int RESET_ALARM = 2;
        public const int RESET_NOPRESENCE = 3;

        public readonly List<BusDevice> Devices = new List<BusDevice>();

        private readonly object _exclusive = new object();
        private readonly List<byte> _romCommand = new List<byte>();
        private BusDevice _selected;
        private bool _romDone;
        private bool _reading;
        private int _readIndex;
        private int _searchIndex;

        public OWSpeed Speed { get; set; }

        public void BeginExclusive(bool blocking)
        {
            if (blocking)
                Monitor.Enter(_exclusive);
            else if (!Monitor.TryEnter(_exclusive))
                throw new InvalidOperationException("1-Wire adapter in use");
        }

        public void EndExclusive()
        {
            if (Monitor.IsEntered(_exclusive))
                Monitor.Exit(_exclusive);
        }

        public void SetSearchAllDevices()
        {
        }

        public void TargetAllFamilies()
        {
        }

        public int Reset()
        {
            _romCommand.Clear();
            _selected = null;
            _romDone = false;
            _reading = false;
            _readIndex = 0;
            return Devices.Count > 0 ? RESET_PRESENCE : RESET_NOPRESENCE;
        }

        public void PutByte(int value)
        {
            Exchange((byte)value);
        }

        public int GetByte()
        {
            return Exchange(0xFF);
        }

        public void GetBlock(byte[] buffer, int len)
        {
            GetBlock(buffer, 0, len);
        }

        public void GetBlock(byte[] buffer, int off, int len)
        {
            for (int i = 0; i < len; i++)
                buffer[off + i] = (byte)GetByte();
        }

        /// <summary>
        /// Sends each byte of the block and puts back in its place the byte read from the bus.
        /// </summary>
        public void DataBlock(byte[] buffer, int off, int len)
        {
            for (int i = 0; i < len; i++)
                buffer[off + i] = Exchange(buffer[off + i]);
        }

        /// <summary>
        /// Resets the bus and addresses one device with Match ROM. False when no device answers the reset.
        /// </summary>
        public bool SelectDevice(byte[] address, int off)
        {
            if (Reset() == RESET_NOPRESENCE)
                return false;
            Exchange(0x55);
            for (int i = 0; i < 8; i++)
                Exchange(address[off + i]);
            return true;
        }

        public bool GetFirstDevice(byte[] address, int off)
        {
            _searchIndex = 0;
            return GetNextDevice(address, off);
        }

        public bool GetNextDevice(byte[] address, int off)
        {
            Reset();
            if (_searchIndex >= Devices.Count)
                return false;
            Array.Copy(Devices[_searchIndex++].Address, 0, address, off, 8);
            return true;
        }

        private byte Exchange(byte written)
        {
            if (!_romDone)
            {
                _romCommand.Add(written);
                if (_romCommand[0] == 0xCC)
                {
                    _romDone = true;
                }
                else if (_romCommand[0] == 0x55 && _romCommand.Count == 9)
                {
                    _romDone = true;
                    _selected = Devices.Find(d => SameAddress(d.Address, _romCommand));
                }
                return written;
            }
            if (_reading && written == 0xFF && _selected != null && _readIndex < _selected.ReadBytes.Length)
                return _selected.ReadBytes[_readIndex++];
            if (written == 0xBE)
                _reading = true;
            return written;
        }

        private static bool SameAddress(byte[] address, List<byte> matchRom)
        {
            for (int i = 0; i < 8; i++)
            {
                if (address[i] != matchRom[i + 1])
                    return false;
            }
            return true;
        }
    }
}

namespace ZalmeMex.OneWire.DalSemi.Utils
{
    /// <summary>
    /// The 1-Wire CRC8 (polynomial x^8 + x^5 + x^4 + 1). Over data followed by its CRC byte the
    /// result is 0.
    /// </summary>
    public static class CRC8
    {
        public static uint Compute(byte[] data, int off, int len)
        {
            uint crc = 0;
            for (int i = off; i < off + len; i++)
            {
                uint b = data[i];
                for (int j = 0; j < 8; j++)
                {
                    uint mix = (crc ^ b) & 0x01;
                    crc >>= 1;
                    if (mix != 0)
                        crc ^= 0x8C;
                    b >>= 1;
                }
            }
            return crc;
        }
    }
}
