using System;
using System.Collections.Generic;

namespace ZalmeMex.Modbus.Data
{
    /// <summary>
    /// Tells which part of a data store a request read or wrote.
    /// </summary>
    public class DataStoreEventArgs : EventArgs
    {
        private DataStoreEventArgs(ushort startAddress, ModbusDataType modbusDataType)
        {
            StartAddress = startAddress;
            ModbusDataType = modbusDataType;
        }

        public ModbusDataType ModbusDataType { get; private set; }

        public ushort StartAddress { get; private set; }

        /// <summary>
        /// The discretes read or written, or null for registers.
        /// </summary>
        public IList<bool> Discretes { get; private set; }

        /// <summary>
        /// The registers read or written, or null for discretes.
        /// </summary>
        public IList<ushort> Registers { get; private set; }

        internal static DataStoreEventArgs CreateDataStoreEventArgs<T>(ushort startAddress, ModbusDataType modbusDataType, IEnumerable<T> data)
        {
            var args = new DataStoreEventArgs(startAddress, modbusDataType);
            if (typeof(T) == typeof(bool))
            {
                args.Discretes = new List<bool>((IEnumerable<bool>)data);
            }
            else if (typeof(T) == typeof(ushort))
            {
                args.Registers = new List<ushort>((IEnumerable<ushort>)data);
            }
            else
            {
                throw new ArgumentException("Generic type T should be of type bool or ushort");
            }
            return args;
        }
    }
}
