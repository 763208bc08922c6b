using ZalmeMex.Modbus.Data;

namespace ZalmeMex.Equipments
{
    public abstract partial class Equipment
    {
        private DataStore _modbusDataStore;

        /// <summary>
        /// The registers through which the Modbus slave serves this equipment's elements; made on
        /// first use (as EquipmentBase/Equipment.cs, the newer version, does) and filled by
        /// EquipmentModbusSlave.
        /// </summary>
        public DataStore ModbusDataStore
        {
            get { return _modbusDataStore ?? (_modbusDataStore = DataStoreFactory.CreateDefaultDataStore()); }
        }
    }
}
