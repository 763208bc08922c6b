using System.Linq;
using Xunit;
using ZalmeMex.Equipments;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by starting the program on each emulated site and reading each equipment's elements.
    /// </summary>
    [Collection("Program")]
    public class SitesSweepTests
    {
        [Fact]
        public void TheElementsOfSite11NameTheirMcuInputAndPhase()
        {
            // Site 11: MCU 101 master, 102 and 103 its boards 2 and 3 (data 501-508 and 601-608, "MCU N" texts of two parameters); settings 144-146 per AC phase.
            using (var site = new EmulatedSite("11"))
            {
                DcSystem dcs = null;
                Assert.True(EmulatedSite.Until(() => (dcs = site.Equipment<DcSystem>()) != null && dcs.TableData.Contains(608)));
                Assert.Equal("MCU 2 Digital Input 1", dcs.TableData[501].Name);
                Assert.Equal("MCU 3 Digital Input 8", dcs.TableData[608].Name);
                Assert.Equal("MCU 3", dcs.TableData[608].Group);
                Assert.Equal("AC Phase 3 PLC", dcs.TableConfig[146].Name);
                Assert.Equal(16, Enumerable.Range(0, 16).Select(i => dcs.TableData[(uint)(501 + i % 8 + i / 8 * 100)].Name).Distinct().Count());
            }
        }
    }
}
