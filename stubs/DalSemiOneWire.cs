// Stands in for the Dallas Semiconductor 1-Wire API for .NET (access provider, port adapter, CRC8),
// which no package registry serves. Only the members the program calls are here: the DS9097U
// adapter (a DS2480B serial 1-Wire line driver) opened on a serial port, reset, byte and block
// transfers, device selection and the 1-Wire ROM search, done with the DS2480B's command and data
// modes at regular speed; and the 1-Wire CRC8.

namespace ZalmeMex.OneWire.DalSemi
{
    using System;
    using ZalmeMex.OneWire.DalSemi.Adapter;

    /// <summary>
    /// Gives the port adapter of the given type opened on the given port.
    /// </summary>
    public static class AccessProvider
    {
        public static PortAdapter GetAdapter(string adapterName, string portName)
        {
            if (adapterName != "DS9097U")
            {
                throw new ArgumentException("Unknown 1-Wire adapter " + adapterName);
            }
            return new PortAdapter(portName);
        }
    }
}

namespace ZalmeMex.OneWire.DalSemi.Adapter
{
    using System;
    using System.IO.Ports;
    using System.Threading;

    public enum OWSpeed
    {
        SPEED_REGULAR = 0,
        SPEED_FLEX = 1,
        SPEED_OVERDRIVE = 2
    }

    /// <summary>
    /// A DS2480B on a serial port. The driver starts in command mode; bytes sent in data mode go
    /// on the 1-Wire bus and the byte read back is what the bus carried.
    /// </summary>
    public class PortAdapter
    {
        public const int RESET_SHORT = 0;
        public const int RESET_PRESENCE = 1;
        public const int RESET_ALARM = 2;
        public const int RESET_NOPRESENCE = 3;

        private const byte ModeData = 0xE1;
        private const byte ModeCommand = 0xE3;
        private const byte CmdReset = 0xC1;
        private const byte CmdBit = 0x81;

        private readonly SerialPort _port;
        private readonly object _exclusive = new object();
        private bool _dataMode;
        private bool _alarmOnly;

        // ROM search state (application note 187 algorithm)
        private readonly byte[] _rom = new byte[8];
        private int _lastDiscrepancy;
        private bool _lastDevice;

        public OWSpeed Speed { get; set; }

        public PortAdapter(string portName)
        {
            _port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
            _port.ReadTimeout = 500;
            _port.WriteTimeout = 500;
            _port.Open();
            // A break resets the DS2480B; the first reset command then sets its baud timing.
            _port.BreakState = true;
            Thread.Sleep(2);
            _port.BreakState = false;
            Thread.Sleep(2);
            _port.DiscardInBuffer();
            _port.Write(new[] { CmdReset }, 0, 1);
            Thread.Sleep(5);
            _port.DiscardInBuffer();
            Speed = OWSpeed.SPEED_REGULAR;
        }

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
            _alarmOnly = false;
        }

        public void TargetAllFamilies()
        {
            // The search takes every family: no family code is included or excluded.
        }

        /// <summary>
        /// Sends a reset pulse; gives RESET_PRESENCE, RESET_ALARM, RESET_SHORT or RESET_NOPRESENCE.
        /// </summary>
        public int Reset()
        {
            return ResetPresence();
        }

        public void PutByte(int value)
        {
            SetDataMode();
            byte b = (byte)value;
            if (b == ModeCommand)
                _port.Write(new[] { b }, 0, 1);
            Exchange(b);
        }

        public int GetByte()
        {
            SetDataMode();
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
            SetDataMode();
            for (int i = 0; i < len; i++)
            {
                byte b = buffer[off + i];
                if (b == ModeCommand)
                    _port.Write(new[] { b }, 0, 1);
                buffer[off + i] = Exchange(b);
            }
        }

        /// <summary>
        /// Resets the bus and addresses one device with Match ROM. False when no device answers
        /// the reset.
        /// </summary>
        public bool SelectDevice(byte[] address, int off)
        {
            if (ResetPresence() == RESET_NOPRESENCE)
                return false;
            byte[] block = new byte[9];
            block[0] = 0x55;
            Array.Copy(address, off, block, 1, 8);
            DataBlock(block, 0, 9);
            return true;
        }

        public bool GetFirstDevice(byte[] address, int off)
        {
            _lastDiscrepancy = 0;
            _lastDevice = false;
            return Search(address, off);
        }

        public bool GetNextDevice(byte[] address, int off)
        {
            return Search(address, off);
        }

        private int ResetPresence()
        {
            SetCommandMode();
            byte r = Exchange(CmdReset);
            switch (r & 0x03)
            {
                case 0: return RESET_SHORT;
                case 1: return RESET_PRESENCE;
                case 2: return RESET_ALARM;
                default: return RESET_NOPRESENCE;
            }
        }

        private bool Search(byte[] address, int off)
        {
            if (_lastDevice)
                return false;
            if (ResetPresence() == RESET_NOPRESENCE)
            {
                _lastDiscrepancy = 0;
                return false;
            }
            PutByte(_alarmOnly ? 0xEC : 0xF0);

            int lastZero = 0;
            for (int bit = 1; bit <= 64; bit++)
            {
                int byteIndex = (bit - 1) / 8;
                byte mask = (byte)(1 << ((bit - 1) % 8));
                bool idBit = ReadBit();
                bool cmpBit = ReadBit();
                if (idBit && cmpBit)
                {
                    // No device took part in this bit: the search ends without a device.
                    _lastDiscrepancy = 0;
                    return false;
                }
                bool direction;
                if (idBit != cmpBit)
                {
                    direction = idBit;
                }
                else
                {
                    if (bit < _lastDiscrepancy)
                        direction = (_rom[byteIndex] & mask) != 0;
                    else
                        direction = bit == _lastDiscrepancy;
                    if (!direction)
                        lastZero = bit;
                }
                if (direction)
                    _rom[byteIndex] |= mask;
                else
                    _rom[byteIndex] &= (byte)~mask;
                WriteBit(direction);
            }
            _lastDiscrepancy = lastZero;
            if (_lastDiscrepancy == 0)
                _lastDevice = true;
            if (Utils.CRC8.Compute(_rom, 0, 8) != 0)
                return false;
            Array.Copy(_rom, 0, address, off, 8);
            return true;
        }

        private bool ReadBit()
        {
            return WriteBit(true);
        }

        private bool WriteBit(bool value)
        {
            SetCommandMode();
            byte r = Exchange((byte)(CmdBit | (value ? 0x10 : 0x00)));
            return (r & 0x01) != 0;
        }

        private void SetDataMode()
        {
            if (_dataMode)
                return;
            _port.Write(new[] { ModeData }, 0, 1);
            _dataMode = true;
        }

        private void SetCommandMode()
        {
            if (!_dataMode)
                return;
            _port.Write(new[] { ModeCommand }, 0, 1);
            _dataMode = false;
        }

        private byte Exchange(byte b)
        {
            _port.Write(new[] { b }, 0, 1);
            return (byte)_port.ReadByte();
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
