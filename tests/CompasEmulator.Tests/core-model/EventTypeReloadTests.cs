using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The events of an equipment are saved in events_flat.xml with their type as text and read back
    /// at start (EquipmentConfig.LoadAllFilesAtStartup, then DeviceInventory.LoadInventory, as
    /// CompasMonitoring.StartApplication joins them), on a flash folder of the test's own.
    /// </summary>
    [Collection("CompasStaticVars")]
    public class EventTypeReloadTests : IDisposable
    {
        private readonly string _folder;
        private readonly string _savedFlash;

        public EventTypeReloadTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), "core-model-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            _savedFlash = CompasStaticVars.FlashPath;
            CompasStaticVars.FlashPath = Path.Combine(_folder, "flash");
        }

        public void Dispose()
        {
            CompasStaticVars.FlashPath = _savedFlash;
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private static CompasGlobals Start()
        {
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            EquipmentConfig.LoadAllFilesAtStartup(globals);
            globals.Devices.LoadInventory();
            return globals;
        }

        [Fact]
        public void EveryEventTypeIsTheSameAfterTheEventsAreSavedAndLoaded()
        {
            var first = Start();
            var types = (SomeEnum.EventType[])Enum.GetValues(typeof(SomeEnum.EventType));
            foreach (var type in types)
            {
                first.Site.AddEvent(new ElementEvent(first.Site.GetUniqueEventId(), "Test event " + type, SomeEnum.SeverityType.Minor, type));
            }
            first.XMLGenerator.ForceEventsSaveAsync();
            first.XMLGenerator.SaveFilesIfNecessary();

            var second = Start();
            foreach (var type in types)
            {
                var reloaded = second.Site.TableEvent.Single(e => e.Name == "Test event " + type);
                Assert.Equal(type, reloaded.EventType);
            }
        }
    }
}
