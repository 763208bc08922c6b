/*
 * Typed view of a Modbus message's payload. Data casts MessageImpl.Data to TData on read and
 * stores the value there on write, so both share one store.
 */
using ZalmeMex.Modbus.Data;

namespace ZalmeMex.Modbus.Message {
    internal abstract class ModbusMessageWithData<TData> : ModbusMessage where TData : IModbusMessageDataCollection {
        public ModbusMessageWithData() {
        }

        public ModbusMessageWithData(byte slaveAddress, byte functionCode)
            : base(slaveAddress, functionCode) {
        }

        public TData Data {
            get {
                return (TData)MessageImpl.Data;
            }
            set {
                MessageImpl.Data = value;
            }
        }
    }
}
