using Xunit;
using ZalmeMex.Equipments;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by reading the records of the equipments nested under the site (sites 4 and 33).
    /// </summary>
    [Collection("Program")]
    public class WebRecordsNestedSweepTests
    {
        [Fact]
        public void RecordOfTheTenthModuleIsFoundByItsPath()
        {
            // chart_data.xml finds its record through Site.GetElementDataRecord; "/rectifier/10/..." was sent into
            // rectifier 1 (a plain prefix test), which answered nothing, so modules 10 and up showed an empty chart.
            using (var site = new EmulatedSite("33"))
            {
                const string path = "/site/1/energy_system/1/dc_system/1/rectifier/10";
                Equipment rectifier = null;
                Assert.True(EmulatedSite.Until(() => (rectifier = site.Globals.Site.GetEquipment(path)) != null
                    && rectifier.TableData.GetByKeyNullIfNotFound(1) != null));
                Assert.Same(rectifier.TableData.GetByKeyNullIfNotFound(1), site.Globals.Site.GetElementDataRecord(path + "/data_record_table/1"));
            }
        }

        [Fact]
        public void DataRecordXmlOfTheTenthModuleShowsThatModule()
        {
            // The ETSI files follow the path down the tree; "/rectifier/10" was sent into rectifier 1 (a plain prefix
            // test), which wrote itself in place of the one asked for.
            using (var site = new EmulatedSite("33"))
            {
                const string path = "/site/1/energy_system/1/dc_system/1/rectifier/10";
                Assert.True(EmulatedSite.Until(() => site.Globals.Site.GetEquipment(path) != null));
                var answer = WebServerFixture.Send(WebServerFixture.Request(site.Globals.Webserver.Port, "/data_record.xml?path=" + path));
                Assert.Contains("<rectifier id=\"10\"", answer.Text);
            }
        }
    }
}
