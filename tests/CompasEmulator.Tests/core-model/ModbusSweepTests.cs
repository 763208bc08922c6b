using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Modbus.Device;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by a sweep of the Modbus TCP slave, on the site the program builds (a CompasGlobals whose device
    /// inventory makes site 1) served by the program's slave on 127.0.0.1.
    /// </summary>
    public class ModbusSweepTests
    {
        [Fact]
        public void AMeasureIsServedAsItsUnitsDefaultConversion()
        {
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            globals.Devices.InitDefaultIfNoInventory();
            // A measure in volts, made as the proxies make theirs (no conversion of its own): 53.5 V is register 535.
            new ElementData(globals.Site, 12, "Bus Voltage", "DC Bus", "", SomeEnum.Unit.Volt,
                () => "53.5", () => 53.5f, RecordMode.DisabledByDefault, "");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            using (var slave = new ModbusTcpSlave(globals, 1, listener))
            {
                slave.Listen();
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    client.ReceiveTimeout = 5000;
                    // Unit 100 is the site; data 12 is input register 12 (address 11).
                    Assert.Equal(535, ModbusIpMaster.CreateIp(client).ReadInputRegisters(100, 11, 1)[0]);
                }
            }
        }
    }
}
