using System.Globalization;
using System.Linq;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Models;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Site 1 (MCU0948 + 4 CAR0948 rectifiers + SAM0948), started once for the tests of this class.
    /// </summary>
    public sealed class Site1 : EmulatedSite
    {
        public Site1() : base("1")
        {
        }
    }

    /// <summary>
    /// The jobs of the CAR DC system proxy (ProxyDcSystemCar) on site 1: the DC system equipment is filled from the
    /// emulated MCU and rectifiers, its settings reach the MCU, its DC bus high alarm keeps its hysteresis, and its
    /// battery test, LVD and rectifier remote-off commands reach the node.
    /// </summary>
    [Collection("Program")]
    public class DcSystemCarProxyTests : IClassFixture<Site1>
    {
        private readonly Site1 _site;
        private readonly DcSystem _dc;

        public DcSystemCarProxyTests(Site1 site)
        {
            _site = site;
            _dc = site.Equipment<DcSystem>();
            Assert.NotNull(_dc);
        }

        private EmulatedMcu0948 EmulatedMcu()
        {
            return _site.Globals.CANChannels[0].EmulationOfNodes.ListOfNodes.Values.OfType<EmulatedMcu0948>().Single();
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void DcSystemShowsTheLiveValuesOfTheEmulatedMcuAndRectifiers()
        {
            EmulatedMcu0948 mcu = EmulatedMcu();
            Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(_dc, 32) == "4"));

            Assert.Equal("MCU0948M4", EmulatedSite.Description(_dc, 11));
            // The bus voltage follows the MCU's (54 V, 49 V while the emulated site is in mains failure).
            Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(_dc, 11) == ((NodeMcu)mcu.MyCanOpenNode).CoVbus.Value.ToString("F1", CultureInfo.InvariantCulture)));
            Assert.Equal("4", EmulatedSite.Data(_dc, 31));                    // rectifiers max
            Assert.True(EmulatedSite.Until(() => Number(EmulatedSite.Data(_dc, 61)) > 0)); // out of the site's mains failure (10 s of each ~50 s)
            float rectifiers = Number(EmulatedSite.Data(_dc, 22));
            float battery = Number(EmulatedSite.Data(_dc, 61));
            float load = Number(EmulatedSite.Data(_dc, 52));
            Assert.True(battery > 0);
            Assert.Equal(rectifiers - battery, load, 1);                      // the load takes what the battery does not
            Assert.Equal(4, _dc.ListOfSubEquipment.OfType<Rectifier>().Count());
            Assert.NotNull(_dc.TableAlarm.GetByKeyNullIfNotFound(3));          // DC Bus High
            Assert.Equal("56.50", _dc.TableConfig.GetByKeyNullIfNotFound(6).ValueString);
            Assert.NotNull(_dc.TableControl.GetByKeyNullIfNotFound(3));        // Force Battery Test
        }

        [Fact]
        public void SettingWrittenThroughTheProxyReachesTheMcu()
        {
            ElementConfig extraLow = _dc.TableConfig.GetByKeyNullIfNotFound(2);
            EmulatedMcu0948 mcu = EmulatedMcu();
            Assert.True(EmulatedSite.Until(() => ((NodeMcu)mcu.MyCanOpenNode).CoConfVbusExtraLow.Value == 45f)); // the model's value, synchronised

            Assert.Equal(SomeEnum.SetValueCode.Ok, extraLow.SetIfLicenceIsOkAndLog("44.00", _dc, _site.Globals.MyLicense));
            Assert.True(EmulatedSite.Until(() => ((NodeMcu)mcu.MyCanOpenNode).CoConfVbusExtraLow.Value == 44f));

            // Outside the model's range (40..60): refused, the node keeps its value.
            Assert.NotEqual(SomeEnum.SetValueCode.Ok, extraLow.SetIfLicenceIsOkAndLog("12", _dc, _site.Globals.MyLicense));
            Assert.Equal("44.00", extraLow.ValueString);
        }

        [Fact]
        public void AmbientTemperatureHighOutsideItsRangeIsRefused()
        {
            // Setting 132 takes 5..100: 150 is refused and the limit keeps its value.
            ElementConfig high = _dc.TableConfig.GetByKeyNullIfNotFound(132);
            string before = high.ValueString;
            Assert.NotEqual(SomeEnum.SetValueCode.Ok, high.SetIfLicenceIsOkAndLog("150", _dc, _site.Globals.MyLicense));
            Assert.Equal(before, high.ValueString);
        }

        [Fact]
        public void DcBusHighRaisesAndClearsWithItsHysteresis()
        {
            // With an MCU the alarm is the MCU's own (its alarm vector); the proxy compares the bus voltage with the
            // threshold and its hysteresis itself when no MCU manages the system, as here.
            ProxyDcSystemCar car = _dc.ProxyDCSystemCar;
            ElementAlarm high = _dc.TableAlarm.GetByKeyNullIfNotFound(3);
            ElementConfig threshold = _dc.TableConfig.GetByKeyNullIfNotFound(6);
            ElementConfig hysteresis = _dc.TableConfig.GetByKeyNullIfNotFound(7);
            car.ProxyOptions.ModeWithMcu = false;
            try
            {
                // The bus voltage is now the rectifiers' mean output, 54 V.
                Assert.True(EmulatedSite.Until(() => car.TheOutput.Voltage == 54f));
                Assert.Equal(SomeEnum.SetValueCode.Ok, hysteresis.Set("1.00"));
                Assert.Equal(SomeEnum.SetValueCode.Ok, threshold.Set("53.00"));
                Assert.True(EmulatedSite.Until(() => high.IsOn));

                Assert.Equal(SomeEnum.SetValueCode.Ok, threshold.Set("54.50"));   // 54 > 54.5 - 1: stays on
                Assert.True(car.DcBusHigh());

                Assert.Equal(SomeEnum.SetValueCode.Ok, threshold.Set("55.50"));   // 54 < 55.5 - 1: clears
                Assert.True(EmulatedSite.Until(() => !high.IsOn));
                Assert.False(car.DcBusHigh());
            }
            finally
            {
                car.ProxyOptions.ModeWithMcu = true;
                threshold.Set("56.50");
                hysteresis.Set("0.50");
            }
        }

        // The emulated MCU takes writes of its bus voltage settings (0x2021) only: the commands below are seen on the
        // MCU's entries as the program sent them on the CAN bus.

        [Fact]
        public void ForcedBatteryTestIsSentToTheMcu()
        {
            ElementControl force = _dc.TableControl.GetByKeyNullIfNotFound(3);
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, force.ExecuteIfLicenceIsOk("1", _site.Globals.MyLicense));

            Assert.Equal(1u, _dc.ProxyDCSystemCar.MyNodeMcuMaster.CoForceBatteryTest.Value);
            lock (_dc.TableEvent)
            {
                Assert.Contains(_dc.TableEvent, e => e.Name == "Battery Test Requested");
            }
        }

        [Fact]
        public void StandardControlsStandWithoutBatteryManagement()
        {
            // Without an MCU the battery is not managed: no battery controls, but the equipment's standard ones.
            ProxyDcSystemCar car = _dc.ProxyDCSystemCar;
            car.ProxyOptions.McuManageBattery = false;
            try
            {
                _dc.TableControl.Clear();
                car.InitTableControl();
                Assert.Null(_dc.TableControl.GetByKeyNullIfNotFound(3));          // Force Battery Test
                Assert.NotNull(_dc.TableControl.GetByKeyNullIfNotFound(501));     // Clear My Events
            }
            finally
            {
                car.ProxyOptions.McuManageBattery = true;
                _dc.TableControl.Clear();
                car.InitTableControl();
            }
        }

        [Fact]
        public void LvdOpensAndClosesByControl()
        {
            ZalmeMex.CanOpen.Nodes.NodeMcu mcu = _dc.ProxyDCSystemCar.MyNodeMcuMaster;
            ElementControl open = _dc.TableControl.GetByKeyNullIfNotFound(11);
            ElementControl close = _dc.TableControl.GetByKeyNullIfNotFound(12);

            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, open.ExecuteIfLicenceIsOk("1", _site.Globals.MyLicense));
            Assert.Equal("Forced Opened", EmulatedSite.Data(_dc, 101));
            Assert.True(EmulatedSite.Until(() => mcu.MustOpenLvd));   // the LVD command of the MCU, open bit set

            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, close.ExecuteIfLicenceIsOk("1", _site.Globals.MyLicense));
            Assert.True(EmulatedSite.Until(() => !mcu.MustOpenLvd));
            Assert.Equal("Closed", EmulatedSite.Data(_dc, 101));
        }

        [Fact]
        public void RectifierIsSwitchedOffByTheForcedRemoteOffList()
        {
            Rectifier second = null;
            Assert.True(EmulatedSite.Until(() => (second = _dc.ListOfSubEquipment.OfType<Rectifier>().FirstOrDefault(r => r.Id == 2)) != null));
            ElementAlarm remoteOff = second.TableAlarm.GetByKeyNullIfNotFound(4);
            Assert.False(remoteOff.IsOn);

            Assert.Equal(SomeEnum.SetValueCode.Ok, _dc.TableConfig.GetByKeyNullIfNotFound(27).SetIfLicenceIsOkAndLog("2", _dc, _site.Globals.MyLicense));
            try
            {
                Assert.True(EmulatedSite.Until(() => remoteOff.IsOn));
                Assert.False(_dc.ListOfSubEquipment.OfType<Rectifier>().Single(r => r.Id == 1).TableAlarm.GetByKeyNullIfNotFound(4).IsOn);
            }
            finally
            {
                _dc.TableConfig.GetByKeyNullIfNotFound(27).Set("");
            }
            Assert.True(EmulatedSite.Until(() => !remoteOff.IsOn));
        }

        [Fact]
        public void RemoteOffListWithAnMcuGivingNoRackSizeLeavesTheRefreshGoing()
        {
            // The MCU gives 0 rectifiers per rack while rectifier 2 is in the forced remote-off list: no rack slot,
            // so no bit is sent, and the rest of the pass (here the settings written to the MCU) still runs.
            EmulatedMcu0948 mcu = EmulatedMcu();
            ElementConfig offList = _dc.TableConfig.GetByKeyNullIfNotFound(27);
            ElementConfig extraLow = _dc.TableConfig.GetByKeyNullIfNotFound(2);
            string before = extraLow.ValueString;
            mcu.NumberOfRectMax = 0;
            try
            {
                Assert.True(EmulatedSite.Until(() => _dc.ProxyDCSystemCar.NumberRectMaxByRack == 0));
                Assert.Equal(SomeEnum.SetValueCode.Ok, offList.SetIfLicenceIsOkAndLog("2", _dc, _site.Globals.MyLicense));
                Assert.Equal(SomeEnum.SetValueCode.Ok, extraLow.SetIfLicenceIsOkAndLog("43.00", _dc, _site.Globals.MyLicense));
                Assert.True(EmulatedSite.Until(() => ((NodeMcu)mcu.MyCanOpenNode).CoConfVbusExtraLow.Value == 43f));
            }
            finally
            {
                mcu.NumberOfRectMax = 4;
                offList.Set("");
                extraLow.Set(before);
            }
            Assert.True(EmulatedSite.Until(() => _dc.ProxyDCSystemCar.NumberRectMaxByRack == 4));
        }

        [Fact]
        public void RackOf3X1800WControllerIsSetUpWithItsOwn48VRectifiers()
        {
            // An MCU1X6M3 master with its configuration inputs at 1, the 24 V choice of the MCU1X6 only, taken by
            // the DC system of the manual page: its rack takes 1800 W 48 V rectifiers whatever the inputs read.
            PellaNorMCU product = PellaNors.MCU_1X6M3;
            DcSystem dc = (DcSystem)product.GetFakeEquipment();
            NodeMcu mcu = new NodeMcu(dc.CompasMonitoringGlobals, null, ZalmeMex.Inventory.DeviceInfoCanOpenNode.DevDefault(101, false));
            mcu.TheObjDictStdIxdefenEntry.EmulateInfo(product.SoftwareReference, product.HardwareReference, product.Name);
            mcu.CoDigitalInputs.EmulValue(0x2000);
            dc.ProxyDCSystemCar.InitWithNodeMcu(mcu);
            Assert.Same(product, dc.ProxyDCSystemCar.McuModel);
            Assert.Same(RectifierModel.CAR1848TN, dc.ProxyDCSystemCar.TheRectifierModel);
        }

        [Fact]
        public void RectifierUnlinkedFromItsCanNodeKeepsNoAlarmOfTheNode()
        {
            Rectifier first = null;
            Assert.True(EmulatedSite.Until(() => (first = _dc.ListOfSubEquipment.OfType<Rectifier>().FirstOrDefault(r => r.Id == 1)) != null
                && first.ProxyRectifierCar.MyCANRectifier != null));
            ProxyRectifierCar proxy = first.ProxyRectifierCar;
            NodeRectifierCar node = proxy.MyCANRectifier;
            Assert.NotNull(first.TableAlarm.GetByKeyNullIfNotFound(11));         // Short Error, the node's
            proxy.UnlinkWithCANNodeRectifier(node);
            try
            {
                Assert.Null(first.TableAlarm.GetByKeyNullIfNotFound(11));
                Assert.Same(proxy.EaAcFail, first.TableAlarm.GetByKeyNullIfNotFound(1));
            }
            finally
            {
                proxy.LinkWithCANNodeRectifier(node);
            }
            Assert.NotNull(first.TableAlarm.GetByKeyNullIfNotFound(11));
        }
    }
}
