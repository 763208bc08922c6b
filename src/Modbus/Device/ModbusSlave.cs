/*
 * Turns one decoded Modbus request into its response against a DataStore. ApplyRequest raises
 * ModbusSlaveRequestReceived and reads the store once. It then dispatches on the function code to
 * a static read or write helper, and raises WriteComplete after each write that returns. Each
 * helper hands the store's SyncRoot to DataStore.ReadData or WriteData and builds the reply from
 * the request's address and count. Unknown function codes and any InvalidModbusRequestException
 * become a SlaveExceptionResponse. Subclasses supply Listen, and ModbusTcpSlave may swap DataStore
 * before each request.
 */
using System;
using ZalmeMex.Modbus.Data;
using ZalmeMex.Modbus.IO;
using ZalmeMex.Modbus.Message;

namespace ZalmeMex.Modbus.Device
{
    /// <summary>
    /// Serves a data store: answers reads from it and writes masters' values into it.
    /// </summary>
    public abstract class ModbusSlave : ModbusDevice
    {
        /// <summary>
        /// Every slave starts on a fresh default store; a host that serves another store replaces
        /// DataStore afterwards.
        /// </summary>
        internal ModbusSlave(byte unitId, ModbusTransport transport) : base(transport)
        {
            DataStore = DataStoreFactory.CreateDefaultDataStore();
            UnitId = unitId;
        }

        /// <summary>
        /// Raised when a request arrives, before it is applied.
        /// </summary>
        public event EventHandler<ModbusSlaveRequestEventArgs> ModbusSlaveRequestReceived;

        /// <summary>
        /// Raised after a write request was applied to the data store.
        /// </summary>
        public event EventHandler<ModbusSlaveRequestEventArgs> WriteComplete;

        /// <summary>
        /// ApplyRequest reads this once per request, so a replacement takes effect from the next
        /// request on.
        /// </summary>
        public DataStore DataStore { get; set; }

        /// <summary>
        /// ApplyRequest never compares this with the request's SlaveAddress; responses carry the
        /// address taken from the request.
        /// </summary>
        public byte UnitId { get; set; }

        /// <summary>
        /// Starts serving.
        /// </summary>
        public abstract void Listen();

        /// <summary>
        /// The response to a request, taken from or written into DataStore; a request the store
        /// can't serve gets an exception response.
        /// </summary>
        public IModbusMessage ApplyRequest(IModbusMessage request)
        {
            // The delegate is copied to a local before the null test, so a handler removed on
            // another thread between the test and the call can't leave a null to invoke. Handlers
            // run before DataStore is read below, so they can still change the store used for this
            // request.
            EventHandler<ModbusSlaveRequestEventArgs> received = ModbusSlaveRequestReceived;
            if (received != null)
            {
                received(this, new ModbusSlaveRequestEventArgs(request));
            }

            IModbusMessage response;
            try
            {
                // One snapshot of the store for the whole switch, so the data collection and the
                // SyncRoot passed with it come from the same store.
                DataStore dataStore = DataStore;
                switch (request.FunctionCode)
                {
                    case Modbus.ReadCoils:
                        response = ReadDiscretes((ReadCoilsInputsRequest)request, dataStore, dataStore.CoilDiscretes);
                        break;
                    case Modbus.ReadInputs:
                        response = ReadDiscretes((ReadCoilsInputsRequest)request, dataStore, dataStore.InputDiscretes);
                        break;
                    case Modbus.ReadHoldingRegisters:
                        response = ReadRegisters((ReadHoldingInputRegistersRequest)request, dataStore, dataStore.HoldingRegisters);
                        break;
                    case Modbus.ReadInputRegisters:
                        response = ReadRegisters((ReadHoldingInputRegistersRequest)request, dataStore, dataStore.InputRegisters);
                        break;
                    case Modbus.WriteSingleCoil:
                        response = WriteSingleCoil((WriteSingleCoilRequestResponse)request, dataStore, dataStore.CoilDiscretes);
                        // This is reached only when the write returned; a write that throws
                        // InvalidModbusRequestException skips WriteComplete and goes to the catch.
                        OnWriteComplete(request);
                        break;
                    case Modbus.WriteSingleRegister:
                        response = WriteSingleRegister((WriteSingleRegisterRequestResponse)request, dataStore, dataStore.HoldingRegisters);
                        OnWriteComplete(request);
                        break;
                    case Modbus.WriteMultipleCoils:
                        response = WriteMultipleCoils((WriteMultipleCoilsRequest)request, dataStore, dataStore.CoilDiscretes);
                        OnWriteComplete(request);
                        break;
                    case Modbus.WriteMultipleRegisters:
                        response = WriteMultipleRegisters((WriteMultipleRegistersRequest)request, dataStore, dataStore.HoldingRegisters);
                        OnWriteComplete(request);
                        break;
                    default:
                        // Any function code not listed gets IllegalFunction; the reply's function
                        // code is ExceptionOffset plus the request's code, truncated to a byte.
                        response = new SlaveExceptionResponse(request.SlaveAddress, (byte)(Modbus.ExceptionOffset + request.FunctionCode), Modbus.IllegalFunction);
                        break;
                }
            }
            catch (InvalidModbusRequestException ex)
            {
                // Only InvalidModbusRequestException becomes an exception response, carrying the
                // code that was thrown. Any other exception, such as a failed cast when the
                // message type doesn't fit its function code, leaves ApplyRequest to the caller.
                response = new SlaveExceptionResponse(request.SlaveAddress, (byte)(Modbus.ExceptionOffset + request.FunctionCode), ex.ExceptionCode);
            }
            return response;
        }

        /// <summary>
        /// Runs on the thread that applied the request, after the store write.
        /// </summary>
        private void OnWriteComplete(IModbusMessage request)
        {
            EventHandler<ModbusSlaveRequestEventArgs> handler = WriteComplete;
            if (handler != null)
            {
                handler(this, new ModbusSlaveRequestEventArgs(request));
            }
        }

        internal static ReadCoilsInputsResponse ReadDiscretes(ReadCoilsInputsRequest request, DataStore dataStore, ModbusDataCollection<bool> dataSource)
        {
            // Address and count come straight from the request, with the store's SyncRoot passed
            // along as in every read and write here.
            DiscreteCollection data = DataStore.ReadData<DiscreteCollection, bool>(dataStore, dataSource, request.StartAddress, request.NumberOfPoints, dataStore.SyncRoot);
            // The byte count field comes from the collection read, not from NumberOfPoints.
            return new ReadCoilsInputsResponse(request.FunctionCode, request.SlaveAddress, data.ByteCount, data);
        }

        internal static ReadHoldingInputRegistersResponse ReadRegisters(ReadHoldingInputRegistersRequest request, DataStore dataStore, ModbusDataCollection<ushort> dataSource)
        {
            RegisterCollection data = DataStore.ReadData<RegisterCollection, ushort>(dataStore, dataSource, request.StartAddress, request.NumberOfPoints, dataStore.SyncRoot);
            return new ReadHoldingInputRegistersResponse(request.FunctionCode, request.SlaveAddress, data);
        }

        internal static WriteSingleCoilRequestResponse WriteSingleCoil(WriteSingleCoilRequestResponse request, DataStore dataStore, ModbusDataCollection<bool> dataSource)
        {
            // Data[0] is compared with CoilOn alone: that value writes true and every other value
            // writes false, as a one-element collection at StartAddress.
            DataStore.WriteData(dataStore, new DiscreteCollection(request.Data[0] == Modbus.CoilOn), dataSource, request.StartAddress, dataStore.SyncRoot);
            // A single write answers by echoing the request itself.
            return request;
        }

        internal static WriteSingleRegisterRequestResponse WriteSingleRegister(WriteSingleRegisterRequestResponse request, DataStore dataStore, ModbusDataCollection<ushort> dataSource)
        {
            DataStore.WriteData(dataStore, request.Data, dataSource, request.StartAddress, dataStore.SyncRoot);
            return request;
        }

        internal static WriteMultipleCoilsResponse WriteMultipleCoils(WriteMultipleCoilsRequest request, DataStore dataStore, ModbusDataCollection<bool> dataSource)
        {
            DataStore.WriteData(dataStore, request.Data, dataSource, request.StartAddress, dataStore.SyncRoot);
            // Multiple writes answer with only the address and count, not the data written.
            return new WriteMultipleCoilsResponse(request.SlaveAddress, request.StartAddress, request.NumberOfPoints);
        }

        internal static WriteMultipleRegistersResponse WriteMultipleRegisters(WriteMultipleRegistersRequest request, DataStore dataStore, ModbusDataCollection<ushort> dataSource)
        {
            DataStore.WriteData(dataStore, request.Data, dataSource, request.StartAddress, dataStore.SyncRoot);
            return new WriteMultipleRegistersResponse(request.SlaveAddress, request.StartAddress, request.NumberOfPoints);
        }
    }

    /// <summary>
    /// The request a slave received.
    /// </summary>
    public class ModbusSlaveRequestEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor is internal, so code outside this assembly can't create these args; here
        /// ApplyRequest and OnWriteComplete do.
        /// </summary>
        internal ModbusSlaveRequestEventArgs(IModbusMessage message)
        {
            Message = message;
        }

        public IModbusMessage Message { get; private set; }
    }
}
