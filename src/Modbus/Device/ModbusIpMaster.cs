/*
 * Wraps a connected TcpClient in an adapter and a Modbus IP transport and hands that to
 * ModbusMaster. The overloads here take no slave address and all pass Modbus.DefaultIpSlaveUnitId
 * to the base methods. Instances come only from CreateIp.
 */
using System;
using System.Net.Sockets;
using ZalmeMex.Features.Log;
using ZalmeMex.Modbus.IO;

namespace ZalmeMex.Modbus.Device
{
    /// <summary>
    /// A Modbus TCP master on a connected TcpClient.
    /// </summary>
    public class ModbusIpMaster : ModbusMaster
    {
        /// <summary>
        /// Private, so every instance goes through CreateIp and has a transport over a TcpClient.
        /// </summary>
        private ModbusIpMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            // Rejects null before any adapter or transport is built.
            if (tcpClient == null)
            {
                throw new ArgumentNullException("tcpClient");
            }
            return new ModbusIpMaster(new ModbusIpTransport(new TcpClientAdapter(tcpClient)));
        }

        /// <summary>
        /// The same, noting the connection in the driver's log.
        /// </summary>
        public static ModbusIpMaster CreateIp(TcpClient tcpClient, CircularLog logger)
        {
            ModbusIpMaster master = CreateIp(tcpClient);
            if (logger != null)
            {
                // The RemoteEndPoint of the client's socket names the slave in the log; a null
                // logger just skips the note.
                logger.Notice("Modbus TCP master on " + tcpClient.Client.RemoteEndPoint);
            }
            return master;
        }

        /// <summary>
        /// The unit id 0 of Modbus TCP, for one slave behind an address.
        /// </summary>
        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort numberOfPoints)
        {
            return ReadHoldingRegisters(Modbus.DefaultIpSlaveUnitId, startAddress, numberOfPoints);
        }

        /// <summary>
        /// Like the holding register form, this and the reads and writes below forward to the
        /// ModbusMaster overloads that take a slave address.
        /// </summary>
        public ushort[] ReadInputRegisters(ushort startAddress, ushort numberOfPoints)
        {
            return ReadInputRegisters(Modbus.DefaultIpSlaveUnitId, startAddress, numberOfPoints);
        }

        public bool[] ReadCoils(ushort startAddress, ushort numberOfPoints)
        {
            return ReadCoils(Modbus.DefaultIpSlaveUnitId, startAddress, numberOfPoints);
        }

        public bool[] ReadInputs(ushort startAddress, ushort numberOfPoints)
        {
            return ReadInputs(Modbus.DefaultIpSlaveUnitId, startAddress, numberOfPoints);
        }

        public void WriteSingleCoil(ushort coilAddress, bool value)
        {
            WriteSingleCoil(Modbus.DefaultIpSlaveUnitId, coilAddress, value);
        }

        public void WriteSingleRegister(ushort registerAddress, ushort value)
        {
            WriteSingleRegister(Modbus.DefaultIpSlaveUnitId, registerAddress, value);
        }
    }
}
