/*
 * Wraps a transport handed in at construction for the modbus device classes, exposes it through
 * Transport and releases it when the device is disposed. After disposal Transport returns null.
 */
using System;

namespace ZalmeMex.Modbus.Device
{
    /// <summary>
    /// Provides an abstract base class for all modbus device classes.
    /// </summary>
    public abstract class ModbusDevice : IDisposable
    {
        private IO.ModbusTransport _transport;

        internal ModbusDevice(IO.ModbusTransport transport)
        {
            _transport = transport;
        }

        public IO.ModbusTransport Transport
        {
            get { return _transport; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Dispose(bool) does all the releasing. Suppressing finalization stops a finalizer in
            // a derived type from running that path again.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The transport is released only on explicit disposal. Setting the field to null makes
            // a second Dispose call do nothing.
            if (disposing && _transport != null)
            {
                _transport.Dispose();
                _transport = null;
            }
        }
        #endregion
    }
}
