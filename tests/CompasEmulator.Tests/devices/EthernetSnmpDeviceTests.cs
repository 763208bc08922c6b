using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalmeMex.Devices.Ethernet.Outback.Blocks;
using ZalmeMex.Devices.Ethernet.Sunspec;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.SnmpLib;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// An Ethernet device configured by IP and port in devices.xml (a CXC DC system read over SNMP)
    /// is polled by the running program and fills its equipment: DeviceInventory.LoadInventory ->
    /// DeviceInfoSNMP.GetCorrespondingDevice -> SnmpDeviceCXCForDCSystem, linked by its EquIndex to
    /// the DC system (ProxyDcSystemCxc), polled from the slow refresh. The SNMP agent is the test's,
    /// on 127.0.0.1.
    /// </summary>
    [Collection("Program")]
    public class EthernetSnmpDeviceTests : IDisposable
    {
        private const string OidVBat = "1.3.6.1.4.1.7309.4.1.1.1.0";
        private const string OidIBat = "1.3.6.1.4.1.7309.4.1.1.3.0";
        private const string OidRectAlarm1Active = "1.3.6.1.4.1.7309.4.1.5.1.2.1.3.1";
        private const string OidRectAlarm1Name = "1.3.6.1.4.1.7309.4.1.5.1.2.1.4.1";

        private readonly SnmpTestAgent _agent = new SnmpTestAgent();
        // The inventory file of a PC emulator run (CompasGlobals.UpdateFlashPath: "c:\\COMPAS_FLASH", then
        // DeviceInventory.LoadInventory: FlashPath + "\\User\\devices.xml"), relative to the working folder on Mono.
        private const string DevicesXml = "c:\\COMPAS_FLASH\\User\\devices.xml";

        public void Dispose()
        {
            _agent.Dispose();
            File.Delete(DevicesXml);
        }

        [Fact]
        public void ACxcDcSystemOfDevicesXmlIsPolledOverSnmpAndFillsItsDcSystem()
        {
            // The inventory as the program saves it: site 1 / energy system 1 / DC system 1 (index 3), and the SNMP
            // device linked to index 3.
            File.WriteAllText(DevicesXml,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Devices>\n" +
                "<EquTable><Equ Index=\"1\" Tag=\"site\" Id=\"1\" ParentIndex=\"0\" />" +
                "<Equ Index=\"2\" Tag=\"energy_system\" Id=\"1\" ParentIndex=\"1\" />" +
                "<Equ Index=\"3\" Tag=\"dc_system\" Id=\"1\" ParentIndex=\"2\" /></EquTable>\n" +
                "<SnmpTable><Snmp Index=\"1\" EquIndex=\"3\" IpAddress=\"127.0.0.1\" Port=\"" + _agent.Port +
                "\" ReadCommunity=\"site-ro\" Type=\"CXC_DC\" SubType=\"\" /></SnmpTable>\n</Devices>\n");
            // Battery voltage and current in hundredths (EntryFloatSnmp.FloatToIntDivideBy100).
            _agent.Set(OidVBat, SnmpVarBind.TagInteger, "5412");
            _agent.Set(OidIBat, SnmpVarBind.TagInteger, "-250");
            // Row 1 of the controller's rectifier alarm table: active, with its name.
            _agent.Set(OidRectAlarm1Active, SnmpVarBind.TagInteger, "1");
            _agent.Set(OidRectAlarm1Name, SnmpVarBind.TagOctetString, "Rectifier Fail");

            CompasGlobals globals = null;
            Func<DcSystem> dcSystem = () =>
            {
                EnergySystem es = globals == null ? null : globals.Site.EnergySystem1;
                return es != null && es.DicoDCSystems.ContainsKey(1) ? es.DicoDCSystems[1] : null;
            };
            Func<uint, ElementData> data = id =>
            {
                DcSystem dc = dcSystem();
                return dc == null ? null : dc.TableData.FirstOrDefault(d => d.Id == id);
            };
            Func<ElementAlarm> alarm1 = () =>
            {
                DcSystem dc = dcSystem();
                return dc == null ? null : dc.TableAlarm.FirstOrDefault(a => a.Id == 1);
            };
            try
            {
                StartedProgram.Run(g => globals = g, () => data(11) != null && Equals(data(11).GetObject(), 54.12f)
                                                          && alarm1() != null && alarm1().IsOn, "0");
            }
            finally
            {
                StopTrapReceiver(globals);
            }

            Assert.NotNull(dcSystem());
            Assert.Single(globals.Devices.DicoSnmpDevice);
            Assert.Same(dcSystem(), globals.Devices.DicoSnmpDevice.Values.First().EquipmentSimpleLink);
            Assert.Equal(54.12f, data(11).GetObject());
            Assert.Equal(-2.5f, data(61).GetObject());
            Assert.True(dcSystem().Present);
            // The controller's alarm rows become the DC system's alarms, named as the controller names them.
            Assert.True(alarm1().IsOn);
            Assert.Equal("Rectifier Fail", alarm1().Name);
            Assert.False(dcSystem().TableAlarm.First(a => a.Id == 2).IsOn);
            Assert.True(_agent.Requests > 0);
            Assert.Equal("site-ro", _agent.Community); // the read community of devices.xml
        }

        /// <summary>
        /// The trap receiver the SNMP devices start (SnmpTrapMgr, UDP 162) is not stopped by the program.
        /// </summary>
        private static void StopTrapReceiver(CompasGlobals globals)
        {
            if (globals != null && globals.SnmpTrapManager.trapmgr1 != null)
                globals.SnmpTrapManager.trapmgr1.Active = false;
        }

        // The SunSpec charge controller block (model 64111) of an Ethernet Modbus device scales its lifetime kAh by
        // the block's AH_SF, as today's Ah, not by its KWH_SF.
        [Fact]
        public void TheChargeControllerBlockScalesItsLifetimeAmpHoursByTheAmpHourScaleFactor()
        {
            var block = (BlockBasicChargeController)SunSpecTypeInfos.GetBlockForDid(64111, 0);
            block.CcAhSf.LastRead = new ushort[] { 0 };
            block.CcKwhSf.LastRead = new ushort[] { unchecked((ushort)-1) };
            block.CcLifetimeKAmpHours.LastRead = new ushort[] { 123 };
            Assert.Equal(123f, block.CcLifetimeKAmpHours.AsFloatWithScale);
        }
    }
}
