using System.Linq;
using System.Reflection;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.OneWire;
using ZalmeMex.OneWire.DalSemi.Adapter;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The 1-Wire (USB adapter) job through the started program: the controller the slow pass makes once its adapter's
    /// port is found (CxcHpThreads), polled by the "One Wire Device Polling" thread, linked by the slow pass
    /// (ManageUnlinkNodes) to sensors and actuators 101 of the site, whose data get the modules' readings.
    /// The adapter is a stand-in (stubs/DalSemiOneWire.cs) with a DS18B20 on its bus. Mono on Linux never lists a port
    /// "COM6" (OneWireController.ControllerHardwareComId and CheckAdapter), so the test makes the controller as the slow
    /// pass does for COM6 and hands it the adapter through its private field, as the serial tests hand a port.
    /// </summary>
    [Collection("Program")]
    public class OneWireTests
    {
        [Fact]
        public void ADs18b20OnTheAdapterGetsItsTemperatureInSensorsAndActuators101()
        {
            var adapter = new PortAdapter();
            // DS18B20 (family 0x28); scratchpad: 0x0191 = 401 x 1/16 degree = 25.0625, then its CRC8.
            var address = new byte[] { 0x28, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };
            adapter.Devices.Add(new BusDevice(address, new byte[] { 0x91, 0x01, 0x4B, 0x46, 0x7F, 0xFF, 0x0F, 0x10, 0x25 }));
            OneWireController controller = null;
            ElementData temperature = null;
            StartedProgram.Run(g =>
            {
                controller = new OneWireController(6, g);
                typeof(OneWireController).GetField("_adapter", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, adapter);
                g.Devices.OneWireController = controller;
                g.Devices.Manage(controller);
            }, () =>
            {
                var equipment = controller.EquipmentSimpleLink;
                temperature = equipment == null ? null : equipment.TableData.FirstOrDefault(d => d.Id == 11);
                return temperature != null && temperature.GetString() == "25.06";
            }, "0");

            Assert.True(controller.OneWireDevices.ContainsKey("0706050403020128"));
            var sensors = Assert.IsType<SensorsAndActuators>(controller.EquipmentSimpleLink);
            Assert.Equal(101u, sensors.Id);
            Assert.NotNull(temperature);
            Assert.Equal("Temperature Module 1", temperature.Name);
            Assert.Equal("25.06", temperature.GetString());
        }
    }
}

namespace CompasEmulator.Tests
{
    using ZalmeMex.OneWire.DalSemi.Utils;

    /// <summary>
    /// The DS2438 (temperature and humidity module) read of OneWireDevice.RefreshDatas, the path of the 1-Wire job's
    /// humidity: page 0 checked by its CRC8, temperature in 1/32 degree, humidity from the voltage. A DS18B20's
    /// scratchpad is checked by its CRC8 too.
    /// </summary>
    public class OneWireDs2438Tests
    {
        static readonly byte[] Address = { 0x26, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17 };

        static PortAdapter AdapterWithPage0(bool goodCrc)
        {
            // Status 7, temperature 0x1900 >> 3 = 800 x 1/32 = 25.0 degrees, voltage 250 x 10 mV = 2.5 V.
            var page = new byte[] { 0x07, 0x00, 0x19, 0xFA, 0x00, 0x00, 0x00, 0x00, 0x00 };
            page[8] = (byte)CRC8.Compute(page, 0, 8);
            if (!goodCrc)
                page[8] ^= 0x01;
            var adapter = new PortAdapter();
            adapter.Devices.Add(new BusDevice(Address, page));
            return adapter;
        }

        [Fact]
        public void Page0GivesTemperatureAndHumidity()
        {
            var device = new OneWireDevice(Address);
            device.RefreshDatas(AdapterWithPage0(true), null);
            Assert.Equal(25.0f, device.Datas[OneWireDevice.T].Value);
            // (2.5 V - 0.958) / 0.0307 = 50.228 %
            Assert.Equal(50.23f, device.Datas[OneWireDevice.H].Value);
        }

        [Fact]
        public void APageWithAWrongCrcLeavesTheValuesAsTheyWere()
        {
            var device = new OneWireDevice(Address);
            device.RefreshDatas(AdapterWithPage0(false), null);
            Assert.True(float.IsNaN(device.Datas[OneWireDevice.T].Value));
            Assert.True(float.IsNaN(device.Datas[OneWireDevice.H].Value));
        }

        [Fact]
        public void ADisconnectedDs18b20GivesNoTemperature()
        {
            // A sensor that no longer answers reads as all ones (0xFFFF would be -0.06 degree).
            var address = new byte[] { 0x28, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17 };
            var adapter = new PortAdapter();
            adapter.Devices.Add(new BusDevice(address, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }));
            var device = new OneWireDevice(address);
            device.RefreshDatas(adapter, null);
            Assert.True(float.IsNaN(device.Datas[OneWireDevice.T].Value));
        }
    }
}
