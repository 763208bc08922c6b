using System.Diagnostics;
using System.Linq;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by a sweep of the alarms of equipments nested under the site (sites 4, 33, 42).
    /// </summary>
    [Collection("Program")]
    public class AlarmsNestedSweepTests
    {
        [Fact]
        public void SetDelayOfANestedAlarmCountsSeconds()
        {
            // Site 42: the last remote site of each up-converter system has "Output 1 Off" (9) on. Re-enabled through its
            // severity (as the web's SetValue does), it is set again only after its set delay of 12 slow passes of 1 s.
            using (var site = new EmulatedSite("42"))
            {
                ElementAlarm alarm = null;
                Assert.True(EmulatedSite.Until(() =>
                {
                    lock (site.Globals.Devices.DicoEquipments)
                    {
                        alarm = site.Globals.Devices.DicoEquipments.Values.OfType<RemoteSite>()
                            .Select(r => r.TableAlarm.GetByKeyNullIfNotFound(9)).FirstOrDefault(a => a != null && a.IsOn);
                    }
                    return alarm != null;
                }));
                Assert.Equal(SomeEnum.SetValueCode.Ok, alarm.RestPut("set_delay", "12"));
                Assert.Equal(SomeEnum.SetValueCode.Ok, alarm.RestPut("severity_type", "disabled"));
                Assert.True(EmulatedSite.Until(() => !alarm.IsOn));
                Assert.Equal(SomeEnum.SetValueCode.Ok, alarm.RestPut("severity_type", "major"));
                var sw = Stopwatch.StartNew();
                Assert.True(EmulatedSite.Until(() => alarm.IsOn));
                Assert.True(sw.Elapsed.TotalSeconds > 10, "set after " + sw.Elapsed.TotalSeconds + " s");
            }
        }
    }
}
