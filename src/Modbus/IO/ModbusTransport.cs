/*
 * Base for the framings on an IStreamResource. A master's UnicastMessage calls the subclass's
 * Write and ReadResponse, turns an exception reply into SlaveException, and checks the rest with
 * ValidateResponse. CreateResponse picks the message type from the function code for subclasses'
 * readers. Timeouts go straight through to the stream resource, and Dispose disposes it.
 */
using System;
using System.IO;
using ZalmeMex.Modbus.Message;

namespace ZalmeMex.Modbus.IO
{
    /// <summary>
    /// Frames messages on a stream and carries a master's request to its response.
    /// </summary>
    public abstract class ModbusTransport : IDisposable
    {
        /// <summary>
        /// Held for a whole request and response, so threads sharing one transport can't interleave
        /// their frames or take each other's responses.
        /// </summary>
        private readonly object _syncLock = new object();
        private IStreamResource _streamResource;

        internal ModbusTransport(IStreamResource streamResource)
        {
            if (streamResource == null)
            {
                throw new ArgumentNullException("streamResource");
            }
            _streamResource = streamResource;
        }

        public int ReadTimeout
        {
            get { return _streamResource.ReadTimeout; }
            set { _streamResource.ReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return _streamResource.WriteTimeout; }
            set { _streamResource.WriteTimeout = value; }
        }

        internal IStreamResource StreamResource
        {
            get { return _streamResource; }
        }

        /// <summary>
        /// Sends the request and waits for its response; a slave's exception response throws
        /// SlaveException.
        /// </summary>
        internal virtual T UnicastMessage<T>(IModbusMessage message) where T : IModbusMessage, new()
        {
            lock (_syncLock)
            {
                Write(message);
                IModbusMessage response = ReadResponse<T>();
                // Checked before ValidateResponse, whose function code test would otherwise reject
                // the exception reply with a plain IOException.
                var exceptionResponse = response as SlaveExceptionResponse;
                if (exceptionResponse != null)
                {
                    throw new SlaveException(exceptionResponse);
                }
                ValidateResponse(message, response);
                return (T)response;
            }
        }

        internal static IModbusMessage CreateResponse<T>(byte[] frame) where T : IModbusMessage, new()
        {
            if (frame.Length < 2)
            {
                throw new IOException("Response frame too short.");
            }
            // Index 1, because index 0 of the frame is the slave address.
            byte functionCode = frame[1];
            // A code above ExceptionOffset decodes as SlaveExceptionResponse whatever T is.
            if (functionCode > Modbus.ExceptionOffset)
            {
                return ModbusMessageFactory.CreateModbusMessage<SlaveExceptionResponse>(frame);
            }
            return ModbusMessageFactory.CreateModbusMessage<T>(frame);
        }

        internal virtual void ValidateResponse(IModbusMessage request, IModbusMessage response)
        {
            if (request.FunctionCode != response.FunctionCode)
            {
                throw new IOException("Received response with unexpected Function Code. Expected " + request.FunctionCode + ", received " + response.FunctionCode + ".");
            }
            if (request.SlaveAddress != response.SlaveAddress)
            {
                throw new IOException("Response slave address does not match request. Expected " + request.SlaveAddress + ", received " + response.SlaveAddress + ".");
            }
            // Requests that implement IModbusRequest add their own checks of the response.
            var modbusRequest = request as IModbusRequest;
            if (modbusRequest != null)
            {
                modbusRequest.ValidateResponse(response);
            }
        }

        internal abstract byte[] ReadRequest();

        internal abstract IModbusMessage ReadResponse<T>() where T : IModbusMessage, new();

        internal abstract byte[] BuildMessageFrame(IModbusMessage message);

        internal abstract void Write(IModbusMessage message);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Nulling the field makes a second Dispose do nothing.
            if (disposing && _streamResource != null)
            {
                _streamResource.Dispose();
                _streamResource = null;
            }
        }
    }
}
