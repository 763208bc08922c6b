using System.Collections.Generic;

namespace ZalmeMex.Modbus.Data
{
    /// <summary>
    /// Makes data stores.
    /// </summary>
    public static class DataStoreFactory
    {
        private const int DefaultSize = ushort.MaxValue;

        /// <summary>
        /// A store whose four tables hold 65535 items each, all false or 0.
        /// </summary>
        public static DataStore CreateDefaultDataStore()
        {
            return CreateDefaultDataStore(DefaultSize, DefaultSize, DefaultSize, DefaultSize);
        }

        public static DataStore CreateDefaultDataStore(ushort coilsCount, ushort inputsCount, ushort holdingRegistersCount, ushort inputRegistersCount)
        {
            return new DataStore(new bool[coilsCount], new bool[inputsCount], new ushort[holdingRegistersCount], new ushort[inputRegistersCount]);
        }

        /// <summary>
        /// A store whose tables hold copies of the given values.
        /// </summary>
        public static DataStore CreateDataStore(IList<bool> coilDiscretes, IList<bool> inputDiscretes, IList<ushort> holdingRegisters, IList<ushort> inputRegisters)
        {
            return new DataStore(coilDiscretes, inputDiscretes, holdingRegisters, inputRegisters);
        }
    }
}
