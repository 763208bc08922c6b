using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZalmeMex.Features.SerialBus;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The far end of a serial line for the tests: a pseudo-terminal pair (libc posix_openpt, grantpt, unlockpt, ptsname).
    /// The program's side opens the slave (SlavePath); the test reads and writes the master side, with timeouts, until
    /// disposed. PutInto hands a LowLevelSerialDriver a SerialPort opened on the slave path (under Mono on Linux,
    /// no file stands at "COM6", the port the driver of bus 1 (SerialMgr 1) looks for, so it opens no port by itself).
    /// </summary>
    public sealed class SerialPeer : IDisposable
    {
        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const short POLLIN = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int Fd;
            public short Events;
            public short Revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr ptsname(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buf, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buf, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern int close(int fd);

        private int _master;
        private readonly List<SerialPort> _ports = new List<SerialPort>();

        public string SlavePath { get; }

        public SerialPeer()
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_master < 0)
                throw new Win32Exception(Marshal.GetLastWin32Error(), "posix_openpt");
            if (grantpt(_master) != 0 || unlockpt(_master) != 0)
            {
                int error = Marshal.GetLastWin32Error();
                close(_master);
                throw new Win32Exception(error, "grantpt/unlockpt");
            }
            SlavePath = Marshal.PtrToStringAnsi(ptsname(_master));
        }

        /// <summary>
        /// Gives the driver's private port field a SerialPort open on the slave path with the driver's settings (9600 8N1,
        /// 300 ms timeouts); the port is closed when the peer is disposed. SerialPort.Open can't be used: Mono's
        /// SerialPortStream sets DTR in its constructor, an ioctl a pty refuses (ENOTTY); so the stream is made without
        /// its constructor (open_serial, then SetAttributes: raw mode, speed, framing) and set into the SerialPort.
        /// </summary>
        public SerialPort PutInto(LowLevelSerialDriver driver)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            var port = new SerialPort(SlavePath, 9600, Parity.None, 8, StopBits.One)
            {
                Handshake = Handshake.None,
                ReadTimeout = 300,
                WriteTimeout = 300
            };
            Type streamType = typeof(SerialPort).Assembly.GetType("System.IO.Ports.SerialPortStream", true);
            object stream = FormatterServices.GetUninitializedObject(streamType);
            int fd = (int)streamType.GetMethod("open_serial", any).Invoke(null, new object[] { SlavePath });
            if (fd < 0)
                throw new IOException("open_serial " + SlavePath);
            streamType.GetField("fd", any).SetValue(stream, fd);
            streamType.GetField("read_timeout", any).SetValue(stream, port.ReadTimeout);
            streamType.GetField("write_timeout", any).SetValue(stream, port.WriteTimeout);
            streamType.GetMethod("SetAttributes", any).Invoke(stream, new object[] { port.BaudRate, port.Parity, port.DataBits, port.StopBits, port.Handshake });
            typeof(SerialPort).GetField("stream", any).SetValue(port, stream);
            typeof(SerialPort).GetField("is_open", any).SetValue(port, true);
            _ports.Add(port);
            typeof(LowLevelSerialDriver).GetField("_port", any).SetValue(driver, port);
            return port;
        }

        /// <summary>
        /// Reads up to count bytes from the master side, waiting at most timeoutMs in all; gives what came (maybe fewer).
        /// </summary>
        public byte[] Read(int count, int timeoutMs)
        {
            var got = new List<byte>();
            var buffer = new byte[count];
            var sw = Stopwatch.StartNew();
            while (got.Count < count)
            {
                int left = timeoutMs - (int)sw.ElapsedMilliseconds;
                if (left <= 0)
                    break;
                var fds = new[] { new PollFd { Fd = _master, Events = POLLIN } };
                if (poll(fds, 1, left) <= 0 || (fds[0].Revents & POLLIN) == 0)
                    break;
                int n = (int)read(_master, buffer, (IntPtr)(count - got.Count));
                if (n <= 0)
                    break;
                for (int i = 0; i < n; i++)
                    got.Add(buffer[i]);
            }
            return got.ToArray();
        }

        /// <summary>Writes the bytes to the master side (the program's port reads them).</summary>
        public void Write(byte[] bytes)
        {
            if ((int)write(_master, bytes, (IntPtr)bytes.Length) != bytes.Length)
                throw new Win32Exception(Marshal.GetLastWin32Error(), "write");
        }

        public void Dispose()
        {
            foreach (var port in _ports)
                port.Close();
            if (_master >= 0)
                close(_master);
            _master = -1;
        }
    }
}
