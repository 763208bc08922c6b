/*
 * Builds a CompasGlobals with no CAN drivers, lets its device inventory create the default site,
 * and tests the elements hung on energy system 1: settings with range, licence and change log,
 * access by path with a user level, alarm delays with hysteresis, and the record history with its
 * battery analysis and XML round trip. xUnit makes a new instance of the class for each test, so
 * each test starts from a fresh tree. FloatVoltage makes the setting that the path tests reach.
 * RecordADay drives the record's shift methods in the order seconds, minutes, hours, days.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The jobs of the elements on the equipment tree as the program builds it: a CompasGlobals
    /// instance whose device inventory creates site 1 and its energy system 1
    /// (DeviceInventory.InitDefaultIfNoInventory), the elements linked to that energy system.
    /// </summary>
    public class ElementJobTests
    {
        private readonly CompasGlobals _globals;
        private readonly EnergySystem _energySystem;

        /// <summary>
        /// Runs before each test. With no inventory loaded, InitDefaultIfNoInventory makes site 1
        /// and its energy system 1, which _energySystem then holds.
        /// </summary>
        public ElementJobTests()
        {
            _globals = new CompasGlobals(new List<ICanDriverPhy>());
            _globals.Devices.InitDefaultIfNoInventory();
            _energySystem = _globals.Site.EnergySystem1;
        }

        /// <summary>
        /// The path of setting 40. The tests append "value" or "name" to it.
        /// </summary>
        private const string ConfigPath = "site/1/energy_system/1/config_table/config/40/";

        /// <summary>
        /// Setting 40 has a default of 54 and a range of 40 to 60, formatted "F2", so 55.5 reads
        /// back as "55.50". The path tests call it only because making the element registers it in
        /// the energy system's config table.
        /// </summary>
        private ElementConfig FloatVoltage()
        {
            return new ElementConfig(_energySystem, 40, "Float Voltage", "Bus Voltage", "", SomeEnum.Unit.Volt,
                new EntFloatCf(54f, 40f, 60f, "F2"), "Float voltage of the batteries");
        }

        [Fact]
        public void SettingTakesAValueWithinItsRangeRefusesOneOutsideAndLogsTheChange()
        {
            var setting = FloatVoltage();

            Assert.Equal(SomeEnum.SetValueCode.Ok, setting.SetIfLicenceIsOkAndLog("55.5", _energySystem, _globals.MyLicense));
            // 60.5 is above the maximum of 60, so it is refused and the value stays 55.50. The log
            // check below shows that a refused value leaves no event.
            Assert.Equal(SomeEnum.SetValueCode.InvalidData, setting.SetIfLicenceIsOkAndLog("60.5", _energySystem, _globals.MyLicense));

            Assert.Equal("55.50", setting.Get());
            Assert.True(_globals.ConfigurationMustBeSaved);
            var changes = _energySystem.TableEvent.Where(e => e.Name.StartsWith("Configuration Changed")).ToList();
            Assert.Equal(new[] { "Configuration Changed: Float Voltage (40): 54.00 -> 55.50" }, changes.Select(e => e.Name));
        }

        [Fact]
        public void SettingThatNeedsALicenceOptionTheControllerLacksIsRefused()
        {
            var setting = FloatVoltage();
            // The default licence lacks the Battery option, as the next assert checks. Any write
            // is then refused before the range check.
            setting.RequLic = SomeEnum.LicOptions.Battery;
            Assert.False(_globals.MyLicense.HasOption(SomeEnum.LicOptions.Battery));

            Assert.Equal(SomeEnum.SetValueCode.NeedLicense, setting.SetIfLicenceIsOkAndLog("55", _energySystem, _globals.MyLicense));
            Assert.Equal("54.00", setting.Get());

            // A value saved in configuration.xml is restored through the same check when the setting is made.
            _energySystem.EquipmentConfig.TableConfigBase.Add(new ElementConfigBase(41, "Boost Voltage") { stringValue = "56" });
            // The saved "56" for setting 41 would reach the setter only if the licence held
            // Battery. Because it does not, boost keeps "55".
            string boost = "55";
            new ElementConfig(_energySystem, 41, "Boost Voltage", "Bus Voltage", "", SomeEnum.Unit.Volt, () => boost,
                v => { boost = v; return SomeEnum.SetValueCode.Ok; }, "", "", SomeEnum.LicOptions.Battery);
            Assert.Equal("55", boost);
        }

        [Fact]
        public void ElementIsReadAndWrittenByItsPath()
        {
            // Called only to register setting 40 on the tree. The returned element is not needed.
            FloatVoltage();
            string value = null;

            Assert.Equal(SomeEnum.SetValueCode.Ok, _globals.Site.SetValue(ConfigPath + "value", "56", 0));
            Assert.Equal(SomeEnum.SetValueCode.Ok, _globals.Site.SetValue(ConfigPath + "name", "Float", 0));
            Assert.Equal(SomeEnum.SetValueCode.Ok, _globals.Site.GetValue(ConfigPath + "value", ref value, 0));
            // The value written as "56" reads back through the element's "F2" format.
            Assert.Equal("56.00", value);
            Assert.Equal(SomeEnum.SetValueCode.Ok, _globals.Site.GetValue(ConfigPath + "name", ref value, 0));
            Assert.Equal("Float", value);

            // Setting 41 was never made, and the site has no energy system 2, so both paths end in
            // NotFound rather than an exception.
            Assert.Equal(SomeEnum.SetValueCode.NotFound, _globals.Site.GetValue("site/1/energy_system/1/config_table/config/41/value", ref value, 0));
            Assert.Equal(SomeEnum.SetValueCode.NotFound, _globals.Site.SetValue("site/1/energy_system/2/config_table/config/40/value", "55", 0));
        }

        [Fact]
        public void AUserReadsByPathButMayNotWriteUntilGivenTheRight()
        {
            var setting = FloatVoltage();
            string value = null;

            // The last argument is the user level: 0 reads and writes, while 1 reads but gets
            // AccessDenied on a write and leaves the value at its default.
            Assert.Equal(SomeEnum.SetValueCode.Ok, _globals.Site.GetValue(ConfigPath + "value", ref value, 1));
            Assert.Equal("54.00", value);
            Assert.Equal(SomeEnum.SetValueCode.AccessDenied, _globals.Site.SetValue(ConfigPath + "value", "56", 1));
            Assert.Equal("54.00", setting.Get());
        }

        [Fact]
        public void AlarmSetsAndClearsAfterItsDelaysWithHysteresisAndLeavesEvents()
        {
            float busVoltage = 48f;
            const float low = 46f, lowHysteresis = 1f;
            ElementAlarm busLow = null;
            // The rule as the DC proxies write it (ProxyDcSystemCordex.IsDcBusLow): while the alarm is
            // on, the threshold is raised by the hysteresis.
            busLow = new ElementAlarm(_energySystem, 2, "DC Bus Low", "Bus Voltage", "", SomeEnum.SeverityType.Major, 0,
                () => busVoltage < (busLow.IsOn ? low + lowHysteresis : low), "help", 2, 1);

            // With the arguments 2 and 1 and the condition true, the alarm stays off for two
            // passes and comes on at the third.
            busVoltage = 45.5f;
            _energySystem.UpdateAlarmTableAndStatus();
            _energySystem.UpdateAlarmTableAndStatus();
            Assert.False(busLow.IsOn);
            _energySystem.UpdateAlarmTableAndStatus();
            Assert.True(busLow.IsOn);
            Assert.Equal(SomeEnum.SeverityType.Major, _energySystem.MyAlarmSeverityType);

            // While the alarm is on, the threshold is 46 + 1 = 47. At 46.5 the condition still
            // holds, so the alarm stays on.
            busVoltage = 46.5f; // above the threshold, below threshold + hysteresis
            for (var i = 0; i < 3; i++) _energySystem.UpdateAlarmTableAndStatus();
            Assert.True(busLow.IsOn);

            // 47.5 is above 47, so the condition is false. The alarm stays on for one pass and
            // goes off at the second, and the severity falls back to None.
            busVoltage = 47.5f;
            _energySystem.UpdateAlarmTableAndStatus();
            Assert.True(busLow.IsOn);
            _energySystem.UpdateAlarmTableAndStatus();
            Assert.False(busLow.IsOn);
            Assert.Equal(SomeEnum.SeverityType.None, _energySystem.MyAlarmSeverityType);

            // Exactly one set event and one clear event, in that order. The passes that kept the
            // alarm unchanged logged nothing.
            var events = _energySystem.TableEvent.Where(e => e.TheAlarm == busLow).ToList();
            Assert.Equal(new[] { SomeEnum.EventType.AlarmSet, SomeEnum.EventType.AlarmClear }, events.Select(e => e.EventType).ToArray());
        }

        [Fact]
        public void ConditionShorterThanTheSetDelayNeverRaisesTheAlarm()
        {
            var active = false;
            var alarm = new ElementAlarm(_energySystem, 3, "Door Open", "Doors", "", SomeEnum.SeverityType.Minor, 0,
                () => active, "help", 2, 1);

            // The condition is never true on three passes in a row, and each false pass restarts
            // the set delay. The alarm never comes on and leaves no event.
            foreach (var state in new[] { true, true, false, true, true, false, true, true })
            {
                active = state;
                _energySystem.UpdateAlarmTableAndStatus();
            }

            Assert.False(alarm.IsOn);
            Assert.DoesNotContain(_energySystem.TableEvent, e => e.TheAlarm == alarm);
        }

        [Fact]
        public void RecordKeepsSecondMinuteHourAndDayHistory()
        {
            float busVoltage = 0;
            var data = new ElementData(_energySystem, 12, "Bus Voltage", "Bus Voltage", "", SomeEnum.Unit.Volt,
                () => busVoltage.ToString(), () => busVoltage, RecordMode.EnabledByDefault, "help");
            var record = data.TheElementDataRecord;
            Assert.Contains(record, _globals.ElementDataRecords);

            RecordADay(record, v => busVoltage = v);

            // 86,400 seconds and 1,440 minutes were shifted, but each buffer holds only 120
            // entries.
            Assert.Equal(120, record.LastSeconds.Count);
            Assert.Equal(120, record.LastMinutes.Count);
            // One hourly value per hour, 40 to 63, because each hour's samples are constant.
            Assert.Equal(Enumerable.Range(40, 24).Select(h => (float)h), record.GetArrayLastHours());
            // The day's average is (40 + 63) / 2 = 51.5, with a minimum of 40 and a maximum of 63.
            // It is stamped with the time given to ShiftDays, which is 2026-01-02 00:00 after
            // 1,440 minutes.
            Assert.Equal(new[] { 51.5f }, record.GetArrayLastDays());
            Assert.Equal(new[] { 40f }, record.GetArrayLastDaysMin());
            Assert.Equal(new[] { 63f }, record.GetArrayLastDaysMax());
            Assert.Equal(new DateTime(2026, 1, 2), record.GetArrayDateTimeDays()[0]);
        }

        /// <summary>
        /// A day of samples as CxcHpThreads shifts them: every second, then at each minute, hour and
        /// day change, from 2026-01-01 00:00. The value is 40 + the hour.
        /// </summary>
        private static void RecordADay(ElementDataRecord record, Action<float> setValue)
        {
            var time = new DateTime(2026, 1, 1);
            for (var hour = 0; hour < 24; hour++)
            {
                // Set once per hour, so every sample of that hour equals 40 + hour.
                setValue(40 + hour);
                for (var minute = 0; minute < 60; minute++)
                {
                    // Sixty second shifts come before each minute shift. time moves on by one
                    // minute, so the minute timestamps follow the clock.
                    for (var second = 0; second < 60; second++) record.ShiftSeconds();
                    time = time.AddMinutes(1);
                    record.ShiftMinutes(time);
                }
                // Called after the 60th minute of each hour, with time already at the next hour.
                record.ShiftHours(time);
            }
            // Called once, after the 24th hour, with time at 2026-01-02 00:00.
            record.ShiftDays(time);
        }

        [Fact]
        public void BatteryBackInTheChargedBandAfterADischargeCountsAsFull()
        {
            float current = -20;
            var record = new ElementData(_energySystem, 12, "Battery Current", "Battery", "", SomeEnum.Unit.Ampere,
                () => current.ToString(), () => current, RecordMode.EnabledByDefault, "help").TheElementDataRecord;
            // 30 minutes discharging at 20 A, then 10 minutes within the charged band (more than its 5 minutes).
            var time = new DateTime(2026, 1, 1);
            for (var minute = 0; minute < 40; minute++)
            {
                // The first 30 minutes sample -20 A. The last 10 minutes sample 0 A, which is
                // longer than the 5 minutes the charged band needs.
                if (minute == 30) current = 0;
                for (var second = 0; second < 60; second++) record.ShiftSeconds();
                time = time.AddMinutes(1);
                record.ShiftMinutes(time);
            }

            var analyser = new ElementBatteryCurrentAnalyser(record, 10);
            // Called once on the 40 recorded minutes. Coming back into the charged band after the
            // discharge leaves no discharged amp-minutes and no average current, and the remaining
            // capacity equals the 100 passed in.
            analyser.Refresh(new DateTime(1), 100, 1.2f, 100, 0);

            Assert.Equal(0f, analyser.DischargedAminutes);
            Assert.Equal(0f, analyser.AverageAmps);
            Assert.Equal(100f, analyser.RemainingCapacity);
        }

        [Fact]
        public void RecordReadByItsPathLoadsBackWithItsMinutesHoursAndItsOneDay()
        {
            float busVoltage = 0;
            var saved = new ElementData(_energySystem, 12, "Bus Voltage", "Bus Voltage", "", SomeEnum.Unit.Volt,
                () => busVoltage.ToString(), () => busVoltage, RecordMode.EnabledByDefault, "help").TheElementDataRecord;
            RecordADay(saved, v => busVoltage = v);
            string xml = null;
            Assert.Equal(SomeEnum.SetValueCode.Ok,
                _globals.Site.GetValue("site/1/energy_system/1/data_record_table/12/value", ref xml, 0));

            // A second record with id 13, so it does not take the place of data 12 in the energy
            // system's table. It loads the XML of record 12.
            var loaded = new ElementData(_energySystem, 13, "Bus Voltage 2", "Bus Voltage", "", SomeEnum.Unit.Volt,
                () => "0", () => 0f, RecordMode.EnabledByDefault, "help").TheElementDataRecord;
            loaded.LoadFromXml(XmlReader.Create(new StringReader(xml)));

            // The seconds are not compared. The test checks only the minute timestamps, the hourly
            // values, and the day's date and average.
            Assert.Equal(saved.GetArrayDateTimeMinutes(), loaded.GetArrayDateTimeMinutes());
            Assert.Equal(saved.GetArrayLastHours(), loaded.GetArrayLastHours());
            Assert.Equal(saved.GetArrayDateTimeDays(), loaded.GetArrayDateTimeDays());
            Assert.Equal(saved.GetArrayLastDays(), loaded.GetArrayLastDays());
        }
    }
}
