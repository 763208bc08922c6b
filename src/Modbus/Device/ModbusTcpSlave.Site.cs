using System.Net.Sockets;
using ZalmeMex.Equipments;
using ZalmeMex.Modbus.Message;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Modbus.Device
{
    /// <summary>
    /// The controller's Modbus TCP slave: it serves the site's data store, filled from the site's
    /// alarms and data before each request, and runs the controls whose coils a request set.
    /// </summary>
    public partial class ModbusTcpSlave
    {
        private readonly CompasGlobals _compasGlobals;

        public ModbusTcpSlave(CompasGlobals compasGlobals, byte unitId, TcpListener tcpListener) : this(unitId, tcpListener)
        {
            _compasGlobals = compasGlobals;
        }

        partial void OnRequestReceived(IModbusMessage request)
        {
            Equipment site = _compasGlobals != null ? _compasGlobals.Site : null;
            if (site == null)
            {
                return;
            }
            DataStore = site.ModbusDataStore;
            EquipmentModbusSlave.UpdateModbusDatabase(site);
        }

        partial void OnRequestApplied(IModbusMessage request)
        {
            Equipment site = _compasGlobals != null ? _compasGlobals.Site : null;
            if (site != null && (request.FunctionCode == Modbus.WriteSingleCoil || request.FunctionCode == Modbus.WriteMultipleCoils))
            {
                EquipmentModbusSlave.ExecuteModbusCoil(site);
            }
        }
    }
}
