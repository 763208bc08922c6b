using System.IO;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// An SNMP device configured in devices.xml and read at start (DeviceInventory.LoadInventory) is saved again by the
    /// site's control 60 "Save" (DeviceInventory.SaveInventory), with its link to its equipment.
    /// </summary>
    [Collection("CompasStaticVars")]
    public class DevicesXmlSaveTests : FlashFolderTest
    {
        // The load's five readers left devices.xml open: the save failed (sharing violation) until a garbage collection.
        [Fact]
        public void AnInventoryLoadedFromDevicesXmlIsSavedAgain()
        {
            string file = CompasStaticVars.FlashPath + @"\User\devices.xml";
            File.WriteAllText(file, "<Devices><EquTable>" +
                "<Equ Index=\"1\" Tag=\"site\" Id=\"1\" ParentIndex=\"0\" />" +
                "<Equ Index=\"2\" Tag=\"energy_system\" Id=\"1\" ParentIndex=\"1\" />" +
                "<Equ Index=\"3\" Tag=\"dc_system\" Id=\"1\" ParentIndex=\"2\" /></EquTable>" +
                "<SnmpTable><Snmp Index=\"1\" EquIndex=\"3\" IpAddress=\"127.0.0.1\" Port=\"16100\" ReadCommunity=\"site-ro\" " +
                "Type=\"CXC_DC\" SubType=\"\" /></SnmpTable></Devices>");
            var globals = StartFilesAndInventory();
            try
            {
                Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, globals.Site.SetValue("site/control_table/control/60", "1", 0));
                Assert.Contains("EquIndex=\"3\" IpAddress=\"127.0.0.1\" Port=\"16100\" ReadCommunity=\"site-ro\" Type=\"CXC_DC\"",
                    File.ReadAllText(file));
            }
            finally
            {
                if (globals.SnmpTrapManager.trapmgr1 != null)
                    globals.SnmpTrapManager.trapmgr1.Active = false; // the trap receiver the SNMP device started
            }
        }
    }
}
