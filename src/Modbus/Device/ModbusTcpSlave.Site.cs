using System;
using System.Net.Sockets;
using ZalmeMex.Equipments;
using ZalmeMex.Modbus.Message;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Modbus.Device
{
    /// <summary>
    /// The controller's Modbus TCP slave: it serves the data store of the equipment a request's unit
    /// id names, filled from its alarms and data before each request, and runs the controls whose
    /// coils a request set.
    /// </summary>
    public partial class ModbusTcpSlave
    {
        private readonly CompasGlobals _compasGlobals;

        public ModbusTcpSlave(CompasGlobals compasGlobals, byte unitId, TcpListener tcpListener) : this(unitId, tcpListener)
        {
            _compasGlobals = compasGlobals;
        }

        /// <summary>
        /// Units 1 to 4 are the first four DC systems (by id), as the change log of 0.1.0.84 gives
        /// it; any other unit is the site (the RS485 bus's Modbus RTU slave serves the same).
        /// </summary>
        internal static Equipment EquipmentOfUnit(CompasGlobals compasGlobals, byte unitId)
        {
            Site site = compasGlobals != null ? compasGlobals.Site : null;
            DcSystem dcSystem;
            if (site != null && site.EnergySystem1 != null && unitId <= 4 && site.EnergySystem1.DicoDcSystems.TryGetValue(unitId, out dcSystem))
            {
                return dcSystem;
            }
            return site;
        }

        partial void OnRequestReceived(IModbusMessage request)
        {
            Equipment equipment = EquipmentOfUnit(_compasGlobals, request.SlaveAddress);
            if (equipment == null)
            {
                return;
            }
            DataStore = equipment.ModbusDataStore;
            // An update that fails is logged; the request is still answered from the store.
            try
            {
                EquipmentModbusSlave.UpdateModbusDatabase(equipment);
            }
            catch (Exception ex)
            {
                _compasGlobals.Debug.DebugStringsExceptions.AddException(ex);
            }
        }

        partial void OnRequestApplied(IModbusMessage request)
        {
            Equipment equipment = EquipmentOfUnit(_compasGlobals, request.SlaveAddress);
            if (equipment != null && (request.FunctionCode == Modbus.WriteSingleCoil || request.FunctionCode == Modbus.WriteMultipleCoils))
            {
                EquipmentModbusSlave.ExecuteModbusCoil(equipment);
            }
        }
    }
}
