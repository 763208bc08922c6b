using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// A fault of configuration.xml's reload found by a persistence sweep (site 11 saved, stopped and started again),
    /// through the start chain's steps on a flash folder of the test's own.
    /// </summary>
    [Collection("CompasStaticVars")]
    public class ConfigurationPersistenceSweepTests : FlashFolderTest
    {
        /// <summary>CompasMonitoring.StartApplication's steps for the files, the licence and the inventory.</summary>
        private static CompasGlobals Start()
        {
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            EquipmentConfig.LoadAllFilesAtStartup(globals);
            globals.MyLicense.UpdateLicence(); // the emulator's licence, which holds the PLC option
            globals.Devices.LoadInventory();
            globals.Devices.ManageUnlinkNodes(false);
            return globals;
        }

        // Site 11: a setting restored from configuration.xml as its element is made, whose setter reads that element in
        // its equipment's table (the PLC data's name and expression), threw: the site's tables stopped halfway and the
        // whole inventory load failed.
        [Fact]
        public void PlcDataSavedInConfigurationXmlComeBackAfterARestart()
        {
            var first = Start();
            Assert.Equal(SomeEnum.SetValueCode.Ok, first.Site.TableConfig[901].Set("1"));
            Assert.Equal(SomeEnum.SetValueCode.Ok, first.Site.TableConfig[1301].Set("Twice Bus"));
            Assert.Equal(SomeEnum.SetValueCode.Ok, first.Site.TableConfig[1302].Set("21"));
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, first.Site.SetValue("site/control_table/control/21", "1", 0));

            var site = Start().Site;
            Assert.Equal("Twice Bus", site.TableConfig[1301].Get());
            Assert.Equal("Twice Bus", site.TableData[351].Name);
            Assert.Equal(21.0, Convert.ToDouble(site.TableData[351].GetObject()), 6);
            Assert.True(site.TableConfig.Contains(902)); // the settings made after the PLC data's
        }
    }
}
