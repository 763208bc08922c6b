using System.Linq;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.ModbusDevice;
using ZalmeMex.Monitoring;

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
        [Fact]
        public void AConfiguredPm9cMeterGetsItsElementsInTheEnergySystem()
        {
            CompasGlobals globals = null;
            bool configured = false;
            Rs485ModbusDevice meter = null;
            StartedProgram.Run(g =>
            {
                globals = g;
                configured = g.Devices.UpdateRs485Configuration("PM9C(3)");
                meter = g.Devices.GetRs485ModbusDevice(3);
            }, () => meter == null || meter.EquipmentSimpleLink != null, "0");

            Assert.True(configured);
            Assert.IsType<ModbusDevicePm9C>(meter);
            EnergySystem energySystem = globals.Site.EnergySystem1;
            Assert.Same(energySystem, meter.EquipmentSimpleLink);
            // Meter at address 3: ids from 1300 (I1, then I2 ...), its group named after its address.
            ElementData i1 = energySystem.TableData.FirstOrDefault(d => d.Id == 1300);
            Assert.NotNull(i1);
            Assert.Equal("I1", i1.Name);
            Assert.Equal("Energy Meter PM9C 3", i1.Group);
            Assert.Contains(energySystem.TableData, d => d.Id == 1304 && d.Name == "U12");
            Assert.Contains(energySystem.TableAlarm, a => a.Id == 1300 && a.Name == "Communication Lost");
        }
    }
}
