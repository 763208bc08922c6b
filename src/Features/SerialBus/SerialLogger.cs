/*
 * Runs a background loop that takes raw bytes from the bus's shared LowLevelSerialDriver and
 * groups them into frames by the driver's Modbus silent interval. Start creates and starts the
 * thread, and Stop clears the flag that the loop checks on each pass. While the port cannot be
 * reinitialised, the loop waits a second and tries again.
 */
using System;
using System.Text;
using System.Threading;

namespace ZalmeMex.Features.SerialBus
{
    /// <summary>
    /// SerialMgr's LOGGER mode: every frame heard on the bus (the bytes received up to a silence of
    /// three and a half characters) goes to the bus's log in hexadecimal, and nothing is sent.
    /// </summary>
    public class SerialLogger
    {
        private readonly SerialMgr _serialMgr;
        private Thread _thread;
        private volatile bool _mustRun;

        public SerialLogger(SerialMgr serialMgr)
        {
            _serialMgr = serialMgr;
        }

        public void Start()
        {
            _mustRun = true;
            _thread = new Thread(Run) { IsBackground = true, Name = "SerialLogger " + _serialMgr.DriverId };
            _thread.Start();
        }

        public void Stop()
        {
            // This does not wait for the thread; it ends after finishing its current pass.
            _mustRun = false;
        }

        private void Run()
        {
            var frame = new StringBuilder();
            int lastByteTick = Environment.TickCount;
            var buffer = new byte[256];
            while (_mustRun)
            {
                try
                {
                    // The driver is fetched on every pass, so the loop uses the one the SerialMgr
                    // currently has.
                    LowLevelSerialDriver serial = LowLevelSerialDriver.CreateOrGetSerialMaster(_serialMgr);
                    if (!serial.TryReinitIfRequired())
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    if (serial.BytesToRead > 0)
                    {
                        // At most 256 bytes are read per pass; any bytes left over are read on the
                        // next pass and join the same frame.
                        int read = serial.RawRead(buffer, 0, Math.Min(buffer.Length, serial.BytesToRead));
                        for (int i = 0; i < read; i++)
                        {
                            // Each byte becomes two hex digits and a space, so 0x0A becomes "0A ".
                            frame.Append(buffer[i].ToString("X2")).Append(' ');
                        }
                        lastByteTick = Environment.TickCount;
                    }
                    else if (frame.Length > 0 && Environment.TickCount - lastByteTick >= serial.ModbusSilentIntervalMs)
                    {
                        _serialMgr.Logger.Notice("RS485 " + _serialMgr.DriverId + ": " + frame.ToString().TrimEnd());
                        frame.Clear();
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
                catch (Exception e)
                {
                    _serialMgr.Logger.Exception(e);
                    // The partial frame is dropped after a fault, so it is not joined to the next
                    // frame.
                    frame.Clear();
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
