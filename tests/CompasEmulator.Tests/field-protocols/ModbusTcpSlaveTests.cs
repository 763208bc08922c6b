using System;
using System.Net;
using System.Net.Sockets;
using Xunit;
using ZalmeMex.Modbus;
using ZalmeMex.Modbus.Device;

namespace CompasEmulator.Tests
{
    public class ModbusTcpSlaveTests : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly ModbusTcpSlave _slave;
        private readonly TcpClient _client;
        private readonly ModbusIpMaster _master;

        public ModbusTcpSlaveTests()
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _slave = ModbusTcpSlave.CreateTcp(1, _listener);
            _slave.Listen();
            _client = new TcpClient();
            _client.Connect(IPAddress.Loopback, ((IPEndPoint)_listener.LocalEndpoint).Port);
            _client.ReceiveTimeout = 5000;
            _master = ModbusIpMaster.CreateIp(_client);
        }

        public void Dispose()
        {
            _master.Dispose();
            _slave.Dispose();
        }

        [Fact]
        public void MasterReadsAlarmsAndDataAndWritesACoil()
        {
            // As EquipmentModbusSlave fills it: alarm id 3 is discrete input 3, data id 5 is input register 5.
            _slave.DataStore.InputDiscretes[3] = true;
            _slave.DataStore.InputRegisters[5] = 535;
            bool written = false;
            _slave.WriteComplete += (s, e) => written = true;

            bool[] alarms = _master.ReadInputs(1, 0, 10);
            ushort[] data = _master.ReadInputRegisters(1, 4, 2);
            _master.WriteSingleCoil(1, 6, true);

            Assert.Equal(new[] { false, false, true, false, false, false, false, false, false, false }, alarms);
            Assert.Equal(new ushort[] { 535, 0 }, data);
            Assert.True(_slave.DataStore.CoilDiscretes[7]);
            Assert.True(written);
        }

        [Fact]
        public void RegistersGoOnTheWireBigEndianAfterTheMbapHeader()
        {
            _slave.DataStore.InputRegisters[1] = 0x1234;
            var stream = _client.GetStream();
            // Transaction 0x0102, protocol 0, length 6, unit 1, function 4, address 0, one register.
            var request = new byte[] { 1, 2, 0, 0, 0, 6, 1, 4, 0, 0, 0, 1 };
            stream.Write(request, 0, request.Length);

            var response = new byte[11];
            int read = 0;
            while (read < response.Length)
            {
                int n = stream.Read(response, read, response.Length - read);
                Assert.True(n > 0);
                read += n;
            }

            Assert.Equal(new byte[] { 1, 2, 0, 0, 0, 5, 1, 4, 2, 0x12, 0x34 }, response);
        }

        [Fact]
        public void ReadingPastTheTableIsAnIllegalDataAddress()
        {
            var ex = Assert.Throws<SlaveException>(() => _master.ReadInputRegisters(1, 65530, 10));

            Assert.Equal(2, ex.SlaveExceptionCode);
            Assert.Equal(0x84, ex.FunctionCode);
        }
    }
}
