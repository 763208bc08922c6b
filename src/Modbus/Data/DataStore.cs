/*
 * Holds a slave's four tables as collections tagged with their table type. ReadData and WriteData
 * check the requested range against the collection, copy items while holding the lock they are
 * given, then raise DataStoreReadFrom or DataStoreWrittenTo once that lock is released. Both map
 * Modbus address a to collection index a + 1, so index 0 of a table is never reached through them.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.Modbus.Data
{
    /// <summary>
    /// The four tables a slave serves: coils and holding registers can be written by a master,
    /// discrete inputs and input registers are only read.
    /// </summary>
    public class DataStore
    {
        /// <summary>
        /// Handed out by SyncRoot; ReadData and WriteData lock whichever object they receive as
        /// syncRoot, not this field directly.
        /// </summary>
        private readonly object _syncRoot = new object();

        internal DataStore()
        {
            // Tables start empty, so any read or write fails the range check until items exist:
            // with Count 0, index 1 + count already exceeds 0.
            CoilDiscretes = new ModbusDataCollection<bool> { ModbusDataType = ModbusDataType.Coil };
            InputDiscretes = new ModbusDataCollection<bool> { ModbusDataType = ModbusDataType.Input };
            HoldingRegisters = new ModbusDataCollection<ushort> { ModbusDataType = ModbusDataType.HoldingRegister };
            InputRegisters = new ModbusDataCollection<ushort> { ModbusDataType = ModbusDataType.InputRegister };
        }

        internal DataStore(IList<bool> coilDiscretes, IList<bool> inputDiscretes, IList<ushort> holdingRegisters, IList<ushort> inputRegisters)
        {
            CoilDiscretes = new ModbusDataCollection<bool>(coilDiscretes) { ModbusDataType = ModbusDataType.Coil };
            InputDiscretes = new ModbusDataCollection<bool>(inputDiscretes) { ModbusDataType = ModbusDataType.Input };
            HoldingRegisters = new ModbusDataCollection<ushort>(holdingRegisters) { ModbusDataType = ModbusDataType.HoldingRegister };
            InputRegisters = new ModbusDataCollection<ushort>(inputRegisters) { ModbusDataType = ModbusDataType.InputRegister };
        }

        /// <summary>
        /// Raised after a request wrote into the store.
        /// </summary>
        public event EventHandler<DataStoreEventArgs> DataStoreWrittenTo;

        /// <summary>
        /// Raised after a request read from the store.
        /// </summary>
        public event EventHandler<DataStoreEventArgs> DataStoreReadFrom;

        public ModbusDataCollection<bool> CoilDiscretes { get; private set; }

        public ModbusDataCollection<bool> InputDiscretes { get; private set; }

        public ModbusDataCollection<ushort> HoldingRegisters { get; private set; }

        public ModbusDataCollection<ushort> InputRegisters { get; private set; }

        /// <summary>
        /// Locked while a request reads or writes the store.
        /// </summary>
        public object SyncRoot
        {
            get { return _syncRoot; }
        }

        /// <summary>
        /// Reads count items from Modbus address startAddress on (collection index startAddress + 1).
        /// </summary>
        internal static T ReadData<T, U>(DataStore dataStore, ModbusDataCollection<U> dataSource, ushort startAddress, ushort count, object syncRoot) where T : System.Collections.ObjectModel.Collection<U>, new()
        {
            // Computed as int so address 65535 becomes 66536-free 65536 instead of wrapping to 0.
            int startIndex = startAddress + 1;

            // Example: a 10-item table, address 5, count 4 gives index 6 and 6 + 4 = 10, so
            // indexes 6 to 9 are read; count 5 gives 11 > 10 and throws before any lock or event.
            if (startIndex < 0 || dataSource.Count < startIndex + count)
            {
                throw new InvalidModbusRequestException(Modbus.IllegalDataAddress);
            }

            var result = new T();
            lock (syncRoot)
            {
                for (int i = 0; i < count; i++)
                {
                    result.Add(dataSource[startIndex + i]);
                }
            }

            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate to invoke.
            EventHandler<DataStoreEventArgs> handler = dataStore.DataStoreReadFrom;
            if (handler != null)
            {
                handler(dataStore, DataStoreEventArgs.CreateDataStoreEventArgs(startAddress, dataSource.ModbusDataType, result));
            }
            return result;
        }

        /// <summary>
        /// Writes the items from Modbus address startAddress on (collection index startAddress + 1).
        /// </summary>
        internal static void WriteData<TData>(DataStore dataStore, IEnumerable<TData> items, ModbusDataCollection<TData> destination, ushort startAddress, object syncRoot)
        {
            int startIndex = startAddress + 1;
            // Taken into a list once, so a lazy sequence is enumerated only once and the same
            // items are counted, written and reported.
            var data = new List<TData>(items);

            // The whole range is checked before writing, so a request that runs past the table
            // writes nothing. With 65535 items, address 65534 and one item gives 65535 + 1 > 65535
            // and is refused.
            if (startIndex < 0 || destination.Count < startIndex + data.Count)
            {
                throw new InvalidModbusRequestException(Modbus.IllegalDataAddress);
            }

            lock (syncRoot)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    destination[startIndex + i] = data[i];
                }
            }

            EventHandler<DataStoreEventArgs> handler = dataStore.DataStoreWrittenTo;
            if (handler != null)
            {
                handler(dataStore, DataStoreEventArgs.CreateDataStoreEventArgs(startAddress, destination.ModbusDataType, data));
            }
        }
    }
}
