using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The jobs of the equipment tree, the inventory and the site logic, through the program's own classes joined as
    /// CompasMonitoring.StartApplication joins them (CompasGlobals, EquipmentConfig.LoadAllFilesAtStartup, then
    /// DeviceInventory.LoadInventory), on a flash folder of the test's own.
    /// </summary>
    [Collection("CompasStaticVars")]
    public class EquipmentsInventoryLogicJobTests : FlashFolderTest
    {
        // Job: the inventory loads and saves devices.xml; the default tree is made when there is none.
        [Fact]
        public void DefaultTreeIsMadeThenSavedInDevicesXmlAndReloadedWithItsDcSystem()
        {
            var first = StartFilesAndInventory();
            Assert.NotNull(first.Site);
            Assert.NotNull(first.Site.EnergySystem1);
            Assert.Same(first.Site, first.Site.EnergySystem1.ParentEquipment);
            var dc = DcSystem.CreateOrGetFromDeviceInventory(first, first.Site.EnergySystem1, 1, 0);
            uint dcIndex = dc.Info.Index;
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, first.Site.SetValue("site/control_table/control/60", "1", 0));

            var second = StartFilesAndInventory();
            Assert.True(second.Site.EnergySystem1.DicoDCSystems.ContainsKey(1));
            Assert.Equal(dcIndex, second.Site.EnergySystem1.DicoDCSystems[1].Info.Index);
            Assert.False(second.Site.EnergySystem1.DicoDCSystems[1].Present); // absent until its device is seen again
            Assert.NotEmpty(second.Site.EquNodeEmulator.TableControl); // the reloaded emulator, not a second one
        }

        // Job: the equipments of the energy system (solar, wind, fuel cell and remote DC systems, an energy meter, a DC system's load)
        // and of the site (logger system, EVSE system, group and chargers) are saved in devices.xml and made again
        // by their tags when the inventory loads.
        [Fact]
        public void EquipmentsOfEveryKindAreSavedInDevicesXmlAndMadeAgainByTheirTags()
        {
            var first = StartFilesAndInventory();
            var es = first.Site.EnergySystem1;
            SolarPowerSystem.CreateOrGetFromDeviceInventory(first, es, 1, 0);
            WindPowerSystem.CreateOrGetFromDeviceInventory(first, es, 1, 0);
            FuelCellSystem.CreateOrGetFromDeviceInventory(first, es, 1, 0);
            RemoteDcSystem.CreateOrGetFromDeviceInventory(first, es, 1, 0);
            EnergyMeterEqu.CreateOrGetFromDeviceInventory(first, es, 1);
            Load.CreateOrGetFromDeviceInventory(first, DcSystem.CreateOrGetFromDeviceInventory(first, es, 1, 0), 1, 0);
            LoggerSystem.CreateOrGetFromDeviceInventory(first, first.Site, 1, 0);
            var group = EvseGroup.CreateOrGetFromDeviceInventory(first, EvseSystem.CreateOrGetFromDeviceInventory(first, first.Site, 1, 0), 1, 0);
            EvseEqu.CreateOrGetFromDeviceInventory(first, group, 1, 0);
            EvseEqu.CreateOrGetFromDeviceInventory(first, group, 2, 0);
            Assert.Equal(new uint[] { 1, 2 }, group.DicoOfEvseEqus.Keys.OrderBy(k => k));
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, first.Site.SetValue("site/control_table/control/60", "1", 0));

            var second = StartFilesAndInventory();
            var es2 = second.Site.EnergySystem1;
            Assert.Single(es2.ListOfSubEquipment.OfType<SolarPowerSystem>());
            Assert.Single(es2.ListOfSubEquipment.OfType<WindPowerSystem>());
            Assert.Single(es2.ListOfSubEquipment.OfType<FuelCellSystem>());
            Assert.Single(es2.ListOfSubEquipment.OfType<RemoteDcSystem>());
            Assert.Single(es2.ListOfSubEquipment.OfType<EnergyMeterEqu>());
            var load = Assert.Single(es2.DicoDCSystems[1].ListOfSubEquipment.OfType<Load>());
            Assert.Same(es2.DicoDCSystems[1], load.MyDcSystem);
            Assert.Single(second.Site.ListOfSubEquipment.OfType<LoggerSystem>());
            var evseSystem = Assert.Single(second.Site.ListOfSubEquipment.OfType<EvseSystem>());
            var group2 = Assert.Single(evseSystem.DicoOfEvseGroups.Values);
            Assert.Equal(new uint[] { 1, 2 }, group2.DicoOfEvseEqus.Keys.OrderBy(k => k));
            Assert.False(group2.DicoOfEvseEqus[2].Present); // absent until a device is linked to it again
            // The web tree (treeview.html) lists them.
            var tree = new System.Text.StringBuilder();
            second.Site.AppendHtmlMyTreeView(ref tree, true, "en");
            Assert.Contains("Solar Power System (1)", tree.ToString());
            Assert.Contains("EVSE (2)", tree.ToString());
        }

        // Job: configuration.xml and the events are saved and load at start.
        [Fact]
        public void ConfigurationAndEventsAreSavedAndLoadAtStartFilesAndInventory()
        {
            var first = StartFilesAndInventory();
            Assert.Equal(SomeEnum.SetValueCode.Ok, first.Site.TableConfig[601].Set("250"));
            // An event of each type: each is saved with its type as text and must read back as that type.
            var types = (SomeEnum.EventType[])Enum.GetValues(typeof(SomeEnum.EventType));
            foreach (var type in types)
                first.Site.AddEvent(new ElementEvent(first.Site.GetUniqueEventId(), "Door opened " + type, SomeEnum.SeverityType.Major, type));
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, first.Site.SetValue("site/control_table/control/21", "1", 0));
            first.XMLGenerator.ForceEventsSaveAsync();
            first.XMLGenerator.SaveFilesIfNecessary();

            var second = StartFilesAndInventory();
            Assert.Equal("250", second.Site.TableConfig[601].Get());
            foreach (var type in types)
                Assert.Single(second.Site.TableEvent, e => e.Name == "Door opened " + type && e.EventType == type && e.TheEventSeverityType == SomeEnum.SeverityType.Major);
        }

        // Job: a user expression ("@(data351)*2", the PLC data of an equipment) computes a data.
        [Fact]
        public void PlcDataExpressionComputesFromAnotherDataAndFollowsIt()
        {
            var site = StartFilesAndInventory().Site;
            site.AddStandardEquipmentPlcDataWithConfig(1);
            site.AddStandardEquipmentPlcDataWithConfig(2);
            Assert.Equal(SomeEnum.SetValueCode.Ok, site.TableConfig[1302].Set("21"));
            Assert.Equal(SomeEnum.SetValueCode.Ok, site.TableConfig[1312].Set("@(data351)*2"));
            Assert.Equal("@(data351)*2", site.TableConfig[1312].Get());
            Assert.Equal(42.0, Convert.ToDouble(site.TableData[352].GetObject()), 6);

            site.TableConfig[1302].Set("5");
            Assert.Equal(10.0, Convert.ToDouble(site.TableData[352].GetObject()), 6);

            // The setting form of a user expression (ExpressionEvalEqu, the DC system's dry alarm conditions).
            var condition = new ZalmeMex.EquipmentBase.ExpressionEvalEqu(site, "False");
            Assert.Equal(SomeEnum.SetValueCode.Ok, condition.SetFromString("@(data352)*2"));
            Assert.Equal(20f, condition.GetFloatFromEval());
            Assert.Equal(SomeEnum.SetValueCode.BadArgument, condition.SetFromString("@(data999)*2"));
        }

        // Job: threshold alarms turn into events (Equipment.Paths: set and clear, each an event).
        [Fact]
        public void ThresholdAlarmSetsAndClearsWithAnEventEach()
        {
            var site = StartFilesAndInventory().Site;
            site.AddStandardEquipmentPlcDataWithConfig(1);
            site.AddStandardEquipmentPlcAlarmWithConfig(1);
            site.TableConfig[1302].Set("48");
            site.TableConfig[1002].Set("@(data351) > 50");
            site.TableAlarm[101].SeverityType = SomeEnum.SeverityType.Major;
            int before = site.TableEvent.Count;

            site.TableConfig[1302].Set("53");
            // The set delay counts refresh passes (5 by default): set on the pass after it.
            for (int pass = 0; pass <= site.TableAlarm[101].DelaySet; pass++)
            {
                Assert.False(site.TableAlarm[101].IsOn);
                site.UpdateAlarmTableAndStatus();
            }
            Assert.True(site.TableAlarm[101].IsOn);
            Assert.Equal(SomeEnum.SeverityType.Major, site.MyAlarmSeverityType);
            Assert.Equal(before + 1, site.TableEvent.Count);

            site.TableConfig[1302].Set("49");
            for (int pass = 0; pass <= site.TableAlarm[101].DelayClear; pass++)
            {
                site.UpdateAlarmTableAndStatus();
            }
            Assert.False(site.TableAlarm[101].IsOn);
            Assert.Equal(before + 2, site.TableEvent.Count);
        }

        // Job: records (a recorded data's minutes) export as CSV, are saved in data_records.xml and load at start.
        [Fact]
        public void RecordMinutesExportAsCsvAndReloadFromDataRecordsXml()
        {
            var first = StartFilesAndInventory();
            float value = 0;
            var busVoltage = BusVoltage(first.Site, () => value);
            // Two minutes (CxcHpThreads.CheckProcessDataRecords shifts each second, then each minute).
            for (int minute = 0; minute < 2; minute++)
            {
                for (int second = 0; second < 60; second++)
                {
                    value = 50 + second % 2 * 4; // 50, 54, 50 ... : average 52, min 50, max 54
                    busVoltage.TheElementDataRecord.ShiftSeconds();
                }
                busVoltage.TheElementDataRecord.ShiftMinutes(DateTime.Now.AddMinutes(minute - 1));
            }

            string[] csv = first.Site.GetCSVFile("minute", "").ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Contains("Test Bus Voltage", csv[0]);
            Assert.EndsWith(";52.00", csv[csv.Length - 1]);
            Assert.EndsWith(";54.00", first.Site.GetCSVFile("minute", "max").ToString().TrimEnd());
            Assert.True(first.XMLGenerator.SaveRecords("", false));

            var second2 = StartFilesAndInventory();
            var reloaded = BusVoltage(second2.Site, () => 0f);
            Assert.Equal(new[] { 52f, 52f }, reloaded.TheElementDataRecord.GetArrayLastMinutes());
            Assert.Equal(new[] { 50f, 50f }, reloaded.TheElementDataRecord.GetArrayLastMinutesMin());
        }

        // Job: an RS485 energy meter configured as Rs485EnergyMeterTests does is saved in
        // devices.xml and comes back after a restart, linked into the energy system by the slow refresh.
        [Fact]
        public void AnRs485MeterSavedInDevicesXmlComesBackAfterARestart()
        {
            var first = StartFilesAndInventory();
            Assert.True(first.Devices.UpdateRs485Configuration("PM9C(3)"));
            var es = first.Site.EnergySystem1;
            Assert.Equal("PM9C(3)", es.TableConfig[150].Get()); // the energy system's RS485 configuration setting
            Assert.Equal(SomeEnum.SetValueCode.NeedLicense, es.TableConfig[150].SetIfLicenceIsOk("IEM3150(4)", first.MyLicense));
            uint index = first.Devices.GetRs485ModbusDevice(3).Info.Index;
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, first.Site.SetValue("site/control_table/control/60", "1", 0));

            var second = StartFilesAndInventory();
            var meter = second.Devices.GetRs485ModbusDevice(3);
            Assert.IsType<ZalmeMex.ModbusDevice.ModbusDevicePm9C>(meter);
            Assert.Equal(index, meter.Info.Index);
            second.Devices.ManageUnlinkNodes(true); // CxcHpThreads' slow pass
            Assert.Same(second.Site.EnergySystem1, meter.EquipmentSimpleLink);
            Assert.Contains(second.Site.EnergySystem1.TableData, d => d.Id == 1304 && d.Name == "U12");
            // A meter added later takes a fresh index, not the reloaded one's.
            Assert.True(second.Devices.UpdateRs485Configuration("PM9C(3);IEM3150(4)"));
            Assert.NotEqual(index, second.Devices.GetRs485ModbusDevice(4).Info.Index);
        }

        /// <summary>A recorded data, as the proxies make theirs (a float, recording on).</summary>
        private static ElementData BusVoltage(Equipment equipment, Func<float> value)
        {
            return new ElementData(equipment, 40, "Test Bus Voltage", "DC", "", SomeEnum.Unit.None,
                () => value().ToString(CompasStaticVars.TheCultureInfo), () => value(), true, "");
        }
    }
}
