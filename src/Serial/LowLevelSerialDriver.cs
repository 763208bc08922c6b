/*
 * Owns one serial port, chosen by CompasMode (COM2 for GateEntry, COM6 otherwise) and opened at
 * 9600 baud, 8N1, with 300 ms timeouts. CreateOrGetSerialMaster shares one instance through the
 * globals. _isAvailable serves both as "port found" and as a busy flag. Callers take
 * GetExclusiveAccess, then Write and ReadBytesIfAtLeast, then ReleaseExlusiveAccess, which stamps
 * the release time so the spacing overload can delay the next user.
 */
using System;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Threading;

using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using CompasGlobals = ZalmeMex.Monitoring.CompasGlobals;

namespace ZalmeMex.Serial
{
    public class LowLevelSerialDriver
    {
        private SerialPort _port;
        /// <summary>
        /// Also works as the exclusive-access flag: it is false while a caller holds access, as
        /// well as when no port was found.
        /// </summary>
        private bool _isAvailable;
        private string _comName;
        private readonly object _accessLock = new object();
        /// <summary>
        /// CachedTickCount value at the last release, read by GetExclusiveAccess(int) to enforce
        /// spacing between users.
        /// </summary>
        private int _lastReleasedTime;

        public bool SerialPortIsAvailable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Also returns false while someone holds exclusive access, since that clears
                // _isAvailable.
                if (_port == null || !_isAvailable)
                    return false;

                return _port.IsOpen;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LowLevelSerialDriver()
        {
            // Overwritten by InitPort from the current CompasMode.
            _comName = "COM2";
            _isAvailable = false;
            // If the port name is not listed, the driver stays unavailable. If Open fails, the
            // driver is still marked available; writes later fail on a closed port.
            InitPort();
            _isAvailable = _port != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LowLevelSerialDriver CreateOrGetSerialMaster(CompasGlobals compasMonitoringGlobals)
        {

            // Kept in the globals so every protocol driver uses this same instance and the same
            // access flag.
            return compasMonitoringGlobals.Devices.SerialDriver ??
                   (compasMonitoringGlobals.Devices.SerialDriver = new LowLevelSerialDriver());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitPort()
        {
            _comName = CompasStaticVars.CompasMode == CompasMode.GateEntry
                           ? "COM2"
                           : "COM6";

            // Compared with == below, which is an exact, case-sensitive match against the names
            // the system lists.
            var portNames = SerialPort.GetPortNames();

            bool exist = false;
            foreach(var name in portNames)
            {
                if(name == _comName)
                {
                    exist = true;
                    break;
                }
            }
            if (!exist)
            {
                return;
            }

            _port = new SerialPort(_comName)
                {
                    BaudRate = 9600,
                    DataBits = 8,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    WriteTimeout = 300,
                    ReadTimeout = 300,
                    Handshake = Handshake.None
                };
            try
            {
                _port.Open();
            }
            catch(Exception e)
            {
                // Keeps the caught exception referenced; the failure itself is not acted on.
                GC.KeepAlive(e);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClosePort()
        {
            if (_port != null)
                _port.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Write(string str)
        {
            var wasAvailable = _isAvailable;
            // Cleared for the send and restored afterwards, so GetExclusiveAccess reports the port
            // busy while the write runs.
            _isAvailable = false;

            // The finally sets BelowNormal rather than the priority the thread had before.
            Thread.CurrentThread.Priority = ThreadPriority.Highest;
            try
            {
                _port.DiscardOutBuffer();

                _port.Write(str);
                // Input is discarded right after sending, so only bytes that arrive after the
                // frame are read as the reply.
                _port.DiscardInBuffer();
            }
            finally
            {
                Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                _isAvailable = wasAvailable;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Write(byte[] bytes)
        {
            // Restores the previous availability at the end, so exclusive access is kept.
            var wasAvailable = _isAvailable;
            _isAvailable = false;

            Thread.CurrentThread.Priority = ThreadPriority.Highest;            
            try
            {
                // The output buffer is cleared first so nothing queued earlier goes out ahead of
                // this frame.
                _port.DiscardOutBuffer();

                _port.Write(bytes, 0, bytes.Length);
                _port.DiscardInBuffer();
            }
            finally
            {
                Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                _isAvailable = wasAvailable;
            }
        }

        public int BytesToRead
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns 0 when no port was created.
                if(_port!=null)
                    return _port.BytesToRead;
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] ReadBytesIfAtLeast(int number)
        {
            var inBuffer = new byte[number];
            int offset = 0;


            // Runs up to 100 passes. It reads only once the whole remainder is buffered and sleeps
            // 2 ms otherwise, so sleeping totals at most about 200 ms. Example: asking for 4 with
            // 2 buffered keeps sleeping until 4 are there, then reads them; if Read returns fewer,
            // the loop continues from offset.
            for(var i = 100; offset != number && i > 0; i--)
            {
                if (_port.BytesToRead >= number - offset)
                    offset += _port.Read(inBuffer, offset, number - offset);
                else
                    System.Threading.Thread.Sleep( 2 );
            }

            if (offset != number)
            {
                // Partial data is dropped, so callers get null rather than a short array.
                return null;
            }
            return inBuffer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int RawRead(byte[] inBuffer, int offset, int count)
        {
            // A closed port reads as zero bytes instead of throwing.
            if (!_port.IsOpen)
                return 0;
            return _port.Read(inBuffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetExclusiveAccess()
        {
            // Check then set under a lock, so only one thread gains access.
            lock (_accessLock)
            {
                if (_isAvailable)
                {
                    _isAvailable = false;

                    return true;
                }
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetExclusiveAccess( int minimalNumberOfMsSinceLastAccess )
        {

            lock (_accessLock)
            if ( _isAvailable )
            {
                // Remaining gap since the last release. Example: with 200 requested, release at
                // 1000 and now 1150, it sleeps 50; after 200 or more have passed, it does not
                // sleep.
                int sleepTime = minimalNumberOfMsSinceLastAccess -
                    ( CompasStaticVars.CachedTickCount - _lastReleasedTime );
                // Sleeps while holding _accessLock, so other callers wait here too.
                if( sleepTime > 0 )
                    System.Threading.Thread.Sleep( sleepTime );

                _isAvailable = false;
                return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReleaseExlusiveAccess()
        {
            // Marks the port available without checking its prior state and records when, for the
            // next spacing check.
            _lastReleasedTime = CompasStaticVars.CachedTickCount;
            _isAvailable = true;
            return true;
        }
    }
}
