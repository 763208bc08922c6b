/*
 * Owns one SerialPort per SerialMgr, opened from the manager's port name, baud rate and parity. It
 * provides line, terminator and fixed-count reads, buffer-flushing writes, and a claim-and-release
 * scheme for callers sharing the bus. Instances come only from CreateOrGetSerialMaster, which
 * caches the driver on the SerialMgr. The _isAvailable flag is shared by all methods. A caller
 * that gets true from GetExclusiveAccess holds the bus until ReleaseExlusiveAccess, and Write
 * clears the flag while it sends.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Platform;

namespace ZalmeMex.Features.SerialBus
{
	public class LowLevelSerialDriver
	{

		public SerialPort NativeSerialPort
		{
			get { return _port; }
		}


		private SerialPort _port;

		/// <summary>
		/// Besides marking an opened port, this flag is the claim marker: it is false while a
		/// caller holds exclusive access or a Write is running.
		/// </summary>
		private bool _isAvailable;
		private readonly object _accessLock = new object();

		private string _comNameOrPath = "COM2";
		private int _baudRate = 9600;
		private Parity _parity;


		private int _modbusSilentIntervalMs = 4;

		public int ModbusSilentIntervalMs
		{
			get { return _modbusSilentIntervalMs; }
		}

		private void UpdateModbusSilentIntervalInMs()
		{
			// Above 19200 baud a fixed 2 ms is used. At or below, 35000 / baud ms is the Modbus
			// 3.5-character gap at 10 bits per character: 9600 baud gives 3.65, rounded up to 4
			// ms, and 19200 gives 2.
			if (_baudRate > 19200)
			{
				_modbusSilentIntervalMs = 2;
			}
			else
			{
				_modbusSilentIntervalMs = (int)System.Math.Ceiling((35000.0f / _baudRate));
			}
		}

		public bool SerialPortIsAvailable
		{
			get
			{
				if (_port == null || !_isAvailable)
				{
					return false;
				}

				return _port.IsOpen;
			}
		}

		public bool SerialPortExists
		{
			get
			{
				if (_port == null)
				{
					return false;
				}

				return true;
			}
		}
		private CircularLog _logger;

		private LowLevelSerialDriver(SerialMgr serialMgr)
		{
			_logger = serialMgr.Logger;
			_isAvailable = false;
			CopyConfig(serialMgr);
			InitPort();
			// Set whether or not InitPort opened the port; SerialPortIsAvailable still checks
			// IsOpen.
			_isAvailable = true;
		}

		void CopyConfig(SerialMgr serialMgr)
		{
			_comNameOrPath = serialMgr.EntComPortNameOrPath.Value;
			_baudRate = (int)serialMgr.EntBaudRate.Value;
			_parity = serialMgr.EntParity.Value;
		}

		/// <summary>
		/// Reopens only when there is no open port, so it can be called on every cycle.
		/// </summary>
		public bool TryReinitIfRequired()
		{
			if (_port != null && _port.IsOpen)
			{
				return true;
			}

			return InitPort();
		}

		public void UpdateConfig(SerialMgr serialMgr)
		{
			ClosePort();
			CopyConfig(serialMgr);
			InitPort();
		}

		public static LowLevelSerialDriver CreateOrGetSerialMaster(SerialMgr serialMgr)
		{
			if (serialMgr.SerialDriver == null)
			{
				serialMgr.SerialDriver = new LowLevelSerialDriver(serialMgr);
			}

			return serialMgr.SerialDriver;
		}

		private bool _isFirstPortDoesNotExists = true;

		private bool InitPort()
		{
			bool isAvailable = false;
			// On Linux the port is a device path checked as a file; elsewhere the name must appear
			// in the system port list.
			if (PlatformMgr.IsRunningOnLinux)
			{
				if (File.Exists(_comNameOrPath))
				{
					isAvailable = true;
				}
			}
			else
			{
				string[] allPorts = SerialPort.GetPortNames();
				foreach (var name in allPorts)
				{
					if (name == _comNameOrPath)
					{
						isAvailable = true;
						break;
					}
				}
			}

			if (isAvailable == false)
			{
				// Logs a missing port once; the flag is re-armed only after the port is found
				// again, so repeated retries do not flood the log.
				if (_isFirstPortDoesNotExists)
				{
					_logger.Error("Serial port does not exist: " + _comNameOrPath);
					_isFirstPortDoesNotExists = false;
				}

				return false;
			}

			_isFirstPortDoesNotExists = true;
			_port = new SerialPort(_comNameOrPath)
			{
				BaudRate = _baudRate,
				DataBits = 8,
				Parity = _parity,
				StopBits = StopBits.One,
				WriteTimeout = 1000,
				ReadTimeout = 1000,
				Handshake = Handshake.None
			};

			try
			{
				// Computed before Open, so the interval follows the configured baud rate even if
				// opening fails.
				UpdateModbusSilentIntervalInMs();
				_port.Open();
				_logger.Info("Serial Port Opened: " + _comNameOrPath + " Parity: " + _parity + " baudrate: " + _baudRate + " ModbusSilentMs: " + ModbusSilentIntervalMs);
				_isAvailable = true;
				// Drops bytes already buffered at open, so later reads return only data arriving
				// after this point.
				DiscardAllBufferRx();
				return true;
			}
			catch (System.Exception e)
			{
				_logger.Exception(e);
			}

			return false;
		}

		public void ClosePort()
		{
			if (_port != null)
			{
				try
				{
					_port.Close();
				}
				catch
				{
				}
			}
		}

		public void Write(string str)
		{
			// Clearing the flag makes GetExclusiveAccess fail during the send, and the previous
			// value is restored afterwards. Priority is raised for the send and then set to
			// BelowNormal, not back to its earlier value.
			var wasAvailable = _isAvailable;
			_isAvailable = false;
			System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
			try
			{
				_port.DiscardOutBuffer();
				_port.Write(str);
				// Anything received before or during the send is discarded, so later reads see
				// only bytes arriving after it.
				_port.DiscardInBuffer();
			}
			finally
			{
				System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.BelowNormal;
				_isAvailable = wasAvailable;
			}
		}


		public void Write(byte[] bytes)
		{
			var wasAvailable = _isAvailable;
			_isAvailable = false;
			System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
			try
			{
				_port.DiscardOutBuffer();
				_port.Write(bytes, 0, bytes.Length);
				_port.DiscardInBuffer();
			}
			finally
			{
				System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.BelowNormal;
				_isAvailable = wasAvailable;
			}
		}

		public int BytesToRead
		{
			get
			{
				if (_port != null)
				{
					return _port.BytesToRead;
				}
				else
				{
					return 0;
				}
			}
		}

		public string ReadLineOrReturnNull(int timemoutMs)
		{
			if (_port == null)
			{
				return null;
			}

			_port.ReadTimeout = timemoutMs;
			_port.Encoding = Encoding.UTF8;
			try
			{
				var bytesToReadBefore = _port.BytesToRead;

				// A read starts only when data is already buffered. ReadLine then waits up to the
				// timeout for the newline, and any exception is logged as a timeout and gives
				// null.
				if (bytesToReadBefore > 0)
				{
					return _port.ReadLine();
				}
				else
				{
					return null;
				}
			}
			catch (System.Exception)
			{
				_logger.Debug("Serial Read Timeout");
				return null;
			}
		}

		public byte[] ReadByteToOrReturnNull(int timemoutMs, byte stopvalue)
		{
			if (_port == null)
			{
				return null;
			}

			var cachedStartTimeMs = TimeMgr.CachedTickCount;

			var readBuffer = new List<byte>();
			while (!TimeMgr.CachedTimeIsUp(cachedStartTimeMs, timemoutMs))
			{

				if (_port.BytesToRead > 0)
				{
					var sizeToRead = _port.BytesToRead;
					var bufferTmp = new byte[sizeToRead];
					_port.Read(bufferTmp, 0, sizeToRead);
					readBuffer.AddRange(bufferTmp);
					// Completes only when the last byte of a received chunk equals stopvalue; a
					// stop byte followed by more bytes in the same chunk does not end the read. On
					// timeout every byte read is dropped and null is returned.
					if (readBuffer.Count != 0 && readBuffer[readBuffer.Count - 1] == stopvalue)
					{
						return readBuffer.ToArray();
					}
				}

				Thread.Sleep(10);

			}
			return null;
		}

		public byte[] ReadBytesIfAtLeast(int number)
		{
			byte[] tabToRead = new byte[number];
			int byteRead = 0;
			// Waits up to 100 rounds of 2 ms; it reads only once the rest of the count is buffered.
			for (int i = 100; byteRead != number && i > 0; i--) // si pas en 200ms c'est mort
			{
				if (_port.BytesToRead >= number - byteRead)
				{
					byteRead += _port.Read(tabToRead, byteRead, number - byteRead);
				}
				else
				{
					Thread.Sleep(2);
				}
			}

			if (byteRead != number)
			{
				return null;
			}

			return tabToRead;

		}

		public int RawRead(byte[] inBuffer, int offset, int count)
		{
			// Returns 0 instead of reading when the port is closed.
			if (!_port.IsOpen)
			{
				return 0;
			}

			return _port.Read(inBuffer, offset, count);
		}

		public void DiscardAllBufferRx()
		{
			if (_port != null && _port.IsOpen)
			{
				var alreadyAvailable = _port.BytesToRead;
				if (alreadyAvailable > 0)
				{
					var flushBuffer = new byte[alreadyAvailable];
					_port.Read(flushBuffer, 0, flushBuffer.Length);
				}
			}
		}

		public bool GetExclusiveAccess()
		{
			lock (_accessLock)
			if (_isAvailable)
			{
				_isAvailable = false;
				return true;
			}

			return false;
		}

		private int _lastReleasedTime;

		public bool GetExclusiveAccess(int minimalNumberOfMsSinceLastAccess)
		{
			lock (_accessLock)
			if (_isAvailable)
			{
				// Waits out the rest of the minimum gap since the last release, e.g. a 4 ms
				// minimum with 1 ms elapsed sleeps 3 ms; the sleep happens while the lock is held.
				var msWaitToRespectExtraTime = minimalNumberOfMsSinceLastAccess - (TimeMgr.CachedTickCount - _lastReleasedTime);
				if (msWaitToRespectExtraTime > 0)
				{
					Thread.Sleep(msWaitToRespectExtraTime);
				}
				_isAvailable = false;
				return true;
			}

			return false;
		}

		public bool ReleaseExlusiveAccess()
		{
			// Records the release tick used by the timed GetExclusiveAccess overload.
			_lastReleasedTime = TimeMgr.CachedTickCount;
			_isAvailable = true;
			return true;
		}



	}
}
