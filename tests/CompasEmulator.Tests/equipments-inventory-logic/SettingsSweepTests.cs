using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults the sweep of the settings found in the equipment's own code, through the program's classes joined as the
    /// start chain joins them (CompasGlobals, EquipmentConfig.LoadAllFilesAtStartup, DeviceInventory.LoadInventory).
    /// </summary>
    [Collection("CompasStaticVars")]
    public class SettingsSweepTests : IDisposable
    {
        private readonly string _folder;
        private readonly string _savedFlash;

        public SettingsSweepTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), "sweep-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            _savedFlash = CompasStaticVars.FlashPath;
            CompasStaticVars.FlashPath = Path.Combine(_folder, "flash");
        }

        public void Dispose()
        {
            CompasStaticVars.FlashPath = _savedFlash;
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        // Site 31: the T2S inverter system lists its node's alarms (up to 255, "Specific Alarm") before the proxy's
        // alarms 1 and 2. With alarm 255 on, every event of the equipment (a setting's "Configuration Changed") threw
        // in the SNMP alarm bit vector, sized from the last row's id, and the setting was answered NOT FOUND.
        [Fact]
        public void ASettingIsAnsweredOkWhileAnAlarmWithAnIdAboveTheLastRowsIsOn()
        {
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            EquipmentConfig.LoadAllFilesAtStartup(globals);
            globals.Devices.LoadInventory();
            Equipment site = globals.Site;
            var specific = new ElementAlarm(site, 255, "Specific Alarm", SomeEnum.SeverityType.Major, 0, 0, new ElementAlarm.ActivationRules(() => true));
            new ElementAlarm(site, 3, "One Inverter in Alarm", SomeEnum.SeverityType.Minor, 0, 0, new ElementAlarm.ActivationRules(() => false));
            specific.IsOn = true;

            Assert.Equal(SomeEnum.SetValueCode.Ok, site.SetValue("site/config_table/config/601/value", "150", 0));
            Assert.Equal("150", site.TableConfig[601].Get());
            Assert.Contains(site.TableEvent, e => e.Name.StartsWith("Configuration Changed: Event Table Length", StringComparison.Ordinal));
        }
    }
}
