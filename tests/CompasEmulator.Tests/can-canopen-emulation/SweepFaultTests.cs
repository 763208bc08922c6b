using System.IO;
using System.Text;
using Xunit;
using ZalmeMex.Helpers;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by running each site of the catalogue and crawling its web pages.
    /// </summary>
    public class EmulationSweepFaultTests
    {
        [Fact]
        public void ManualPageOfTheUpConverterSystemIsMade()
        {
            // manual_CEM03_Up_Converter_System.xml: the page's fake equipment makes its emulated central on no CAN bus.
            using (MemoryStream page = new Manual(null).GetXmlmanual("manual_CEM03_Up_Converter_System.xml"))
            {
                Assert.Contains("<up_converter_system id=\"1\"", Encoding.UTF8.GetString(page.ToArray()));
            }
        }
    }
}
