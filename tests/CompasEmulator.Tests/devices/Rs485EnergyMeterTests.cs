using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.ModbusDevice;
using ZalmeMex.Monitoring;
using ZalmeMex.OsPlatform.Windows;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// An RS485 energy meter given by the RS485 configuration ("PM9C(3)", DeviceInventory.UpdateRs485Configuration)
    /// is made by DeviceInfoRs485.GetCorrespondingDevice and, unlinked, handed by the slow refresh
    /// (ManageUnlinkNodes) to the energy system, which makes its elements and takes them.
    /// The Modbus RTU read itself is not run here: LowLevelSerialDriver opens only a port that
    /// SerialPort.GetPortNames lists as "COM6", a name Mono on Linux never lists (it gives /dev/tty* paths).
    /// </summary>
    [Collection("Program")]
    public class Rs485EnergyMeterTests
    {
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void AConfiguredPm9cMeterGetsItsElementsInTheEnergySystem()
        {
            CompasStaticVars.CompasMode = CompasMode.PcEmulator;
            var monitoring = new CompasMonitoring(new OsPlatformComputer(new List<ICanDriverPhy> { new CanDriverEmulated(0) }));
            monitoring.StartApplication(new[] { FreePort().ToString(), FreePort().ToString(), "0" });
            try
            {
                var globals = monitoring.CompasMonitoringGlobals;
                Assert.True(globals.Devices.UpdateRs485Configuration("PM9C(3)"));
                Rs485ModbusDevice meter = globals.Devices.GetRs485ModbusDevice(3);
                Assert.IsType<ModbusDevicePm9C>(meter);

                var sw = Stopwatch.StartNew();
                while (meter.EquipmentSimpleLink == null && sw.Elapsed < TimeSpan.FromSeconds(30))
                    Thread.Sleep(250);

                var energySystem = globals.Site.EnergySystem1;
                Assert.Same(energySystem, meter.EquipmentSimpleLink);
                // Meter at address 3: ids from 1300 (I1, then I2 ...), its group named after its address.
                ElementData i1 = energySystem.TableData.FirstOrDefault(d => d.Id == 1300);
                Assert.NotNull(i1);
                Assert.Equal("I1", i1.Name);
                Assert.Equal("Energy Meter PM9C 3", i1.Group);
                Assert.Contains(energySystem.TableData, d => d.Id == 1304 && d.Name == "U12");
                Assert.Contains(energySystem.TableAlarm, a => a.Id == 1300 && a.Name == "Communication Lost");
            }
            finally
            {
                monitoring.StopApplication();
            }
        }
    }
}
