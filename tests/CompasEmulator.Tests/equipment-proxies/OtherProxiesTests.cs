using System.Linq;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The proxies of the other systems fill their equipment, each on the catalogue site that has it.
    /// </summary>
    [Collection("Program")]
    public class OtherProxiesTests
    {
        [Fact]
        public void CordexProxiesFillTheDcSystemOfSite21()
        {
            using (var site = new EmulatedSite("21"))                          // 75 Cordex 4kW rectifiers
            {
                // The emulated Cordex 4kW answers its name and product code only: the rectifiers are counted present.
                // (The tables may stand before the DC system holds its proxy: its constructor builds them.)
                DcSystem dc = null;
                Assert.True(EmulatedSite.Until(() => (dc = site.Equipment<DcSystem>()) != null && dc.ProxyDCSystemCor != null
                    && dc.Proxy == dc.ProxyDCSystemCor && EmulatedSite.Data(dc, 32) == "75"));
                Assert.Equal("Cordex", EmulatedSite.Description(dc, 2));
                Rectifier first = dc.DicoOfRectifiers[1];
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Description(first, 1) == "Cordex 4KW"));
                Assert.NotNull(dc.TableConfig.GetByKeyNullIfNotFound(1));         // float voltage at 25 degC
                Assert.NotNull(dc.TableControl.GetByKeyNullIfNotFound(1));

                // The DC mode state machine (ProxyDcSystemWithDcMode, the one piece the DPC proxy has too): equalize by
                // control 4, back to float by control 1, each change an event of the DC system.
                ZalmeMex.EquipmentProxy.ProxyDcSystemCordex cordex = dc.ProxyDCSystemCor;
                Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, dc.TableControl.GetByKeyNullIfNotFound(4).ExecuteIfLicenceIsOk("1", site.Globals.MyLicense));
                Assert.Equal(SomeEnum.DCMode.Equalize, cordex.MyDCMode);
                Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, dc.TableControl.GetByKeyNullIfNotFound(1).ExecuteIfLicenceIsOk("1", site.Globals.MyLicense));
                Assert.Equal(SomeEnum.DCMode.Float, cordex.MyDCMode);
                Assert.Equal(SomeEnum.DCMode.Equalize, cordex.MyPreviousDCMode);
                lock (dc.TableEvent)
                {
                    Assert.Contains(dc.TableEvent, e => e.Name.StartsWith("DC Mode Changed") && e.Name.Contains("Equalize"));
                }
            }
        }

        [Fact]
        public void RemoteSiteProxiesFillTheRemoteSitesOfSite41()
        {
            using (var site = new EmulatedSite("41"))                          // 6 CEM03 up-converter shelves
            {
                RemotePowerFeedingSystem feeding = null;
                Assert.True(EmulatedSite.Until(() => (feeding = site.Globals.Site.EnergySystem1.MyRemotePowerFeedingSystem) != null
                    && feeding.DicoRemoteSite.ContainsKey(5)
                    && feeding.DicoRemoteSite[5].TableData.Count > 0));
                RemoteSite remote = feeding.DicoRemoteSite[5];
                UpConverterSystem shelf = feeding.DicoUpConverterSystem[1];

                Assert.Equal("CEM03", EmulatedSite.Description(shelf, 11));
                Assert.Equal("5,6,7,8", EmulatedSite.Data(shelf, 52));            // monitored sites of shelf 1
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(remote, 12) != "0")); // input voltage from the remote
                Assert.Equal("True", EmulatedSite.Data(remote, 2));               // line configured for monitoring

                // The site description rows of the remote site are the controller site's (one piece serves both).
                Assert.Equal(site.Globals.Site.TableDescription.Select(d => d.Id), remote.TableDescription.Select(d => d.Id));
            }
        }

        [Fact]
        public void RemoteSiteAlarmsComeBackWhenItsRemoteTypeChangesFromModuleToSubRack()
        {
            using (var site = new EmulatedSite("41"))
            {
                RemotePowerFeedingSystem feeding = null;
                RemoteSite remote = null;
                Assert.True(EmulatedSite.Until(() => (feeding = site.Globals.Site.EnergySystem1.MyRemotePowerFeedingSystem) != null
                    && (remote = feeding.DicoRemoteSite.Values.FirstOrDefault(r => r.ProxyRS != null && r.ProxyRS.RemoteType == 1 && r.TableAlarm.Contains(25))) != null));
                ElementAlarm digitalInput1 = remote.TableAlarm.GetByKeyNullIfNotFound(25);
                Assert.False(digitalInput1.Disabled);

                // A module 120 W (type 4) has no digital inputs; the shelf's next pass gives the sub-rack type (1) again.
                remote.ProxyRS.RemoteType = 4;
                Assert.True(EmulatedSite.Until(() => remote.ProxyRS.RemoteType == 1));
                Assert.False(digitalInput1.Disabled);
                Assert.False(remote.TableAlarm.GetByKeyNullIfNotFound(2).Disabled);   // more than one down converter failure
            }
        }

        [Fact]
        public void ConverterProxiesFillTheConverterSystemOfSite22()
        {
            using (var site = new EmulatedSite("22"))                          // 10 Cordex converters CXDF 48-24
            {
                DCSystemConverter system = site.Equipment<DCSystemConverter>();
                Assert.NotNull(system);

                // The system's totals come from its converters once each is seen present.
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(system, 70) == "10"));
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(system, 60) == "27.00"));
                Converter first = system.DicoOfConverters[1];
                Assert.Equal("CXDF 48-24", EmulatedSite.Description(first, 1));
                Assert.Equal("27.0", EmulatedSite.Data(first, 2));
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(system, 61) != "0"));
                float sum = system.DicoOfConverters.Values.Sum(c => float.Parse(EmulatedSite.Data(c, 1), System.Globalization.CultureInfo.InvariantCulture));
                Assert.Equal(sum, float.Parse(EmulatedSite.Data(system, 61), System.Globalization.CultureInfo.InvariantCulture), 0);
            }
        }

        [Fact]
        public void ConverterWithLostCommsIsLeftOutOfTheAverageVoltageOfSite22()
        {
            using (var site = new EmulatedSite("22"))
            {
                DCSystemConverter system = site.Equipment<DCSystemConverter>();
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(system, 70) == "10" && EmulatedSite.Data(system, 60) == "27.00"));

                // One emulated converter stops answering: present still, comms lost after 10 s.
                var emulation = site.Globals.CANChannels[0].EmulationOfNodes;
                emulation.SetEnableTo(emulation.ListOfNodes.First(n => n.Value.MyCanOpenNode is ZalmeMex.CanOpen.Nodes.NodeConverterCordex).Key, false);
                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(system, 74) == "1"));
                Assert.Equal("10", EmulatedSite.Data(system, 70));
                Assert.Equal("27.00", EmulatedSite.Data(system, 60));         // the 9 answering, not 9 x 27 V / 10
            }
        }

        [Fact]
        public void InverterProxyFillsTheInverterSystemOfSite31()
        {
            using (var site = new EmulatedSite("31"))                          // one T2S with 10 inverter modules
            {
                InverterSystem system = site.Equipment<InverterSystem>();
                Assert.NotNull(system);

                Assert.True(EmulatedSite.Until(() => EmulatedSite.Data(system, 19) == "10")); // modules seen by the T2S
                Assert.Equal("205", EmulatedSite.Description(system, 10));      // T2S serial number
                Assert.Equal("221", EmulatedSite.Data(system, 1));              // output voltage
                Assert.Equal("50", EmulatedSite.Data(system, 5));               // output frequency
            }
        }

        [Fact]
        public void ConverterAlarmsFollowTheirOwnBitsAndNotTheInputVoltageLowBitOfSite22()
        {
            using (var site = new EmulatedSite("22"))
            {
                DCSystemConverter system = site.Equipment<DCSystemConverter>();
                ZalmeMex.EquipmentProxy.ProxyConverterCordex proxy = null;
                Assert.True(EmulatedSite.Until(() => (proxy = system.DicoOfConverters[1].ProxyConverterCordex).MyCANConverter != null && proxy.FanFailAlarm != null));
                ZalmeMex.CanOpen.Nodes.NodeConverterCordex node = proxy.MyCANConverter;
                ElementAlarm[] alarms = { proxy.FanFailAlarm, proxy.OutputFuseOpenAlarm, proxy.FuseVoltageInvalidAlarm, proxy.AuxillaryInputAlarm, proxy.HeatsinkTemperatureInvalidAlarm };

                // The converter's alarm bytes: input voltage low (byte 1, 16) alone raises none of these.
                node.AlarmByte1.NewRefresh(16);
                Assert.True(proxy.VoltageInputLowAlarm.MyActivationRules());
                Assert.Equal(new[] { false, false, false, false, false }, alarms.Select(a => a.MyActivationRules()));

                // Fan fail (byte 1, 64), output fuse open (byte 4, 1), fuse voltage, aux voltage and heatsink temperature invalid (byte 6, 1, 8, 16).
                node.AlarmByte1.NewRefresh(64);
                node.AlarmByte4.NewRefresh(1);
                node.AlarmByte6.NewRefresh(1 | 8 | 16);
                Assert.Equal(new[] { true, true, true, true, true }, alarms.Select(a => a.MyActivationRules()));
            }
        }

        [Fact]
        public void SecondBatteryStringReadsTheSecondShuntOfTheFirstMeasurementNodeOfSite21()
        {
            using (var site = new EmulatedSite("21"))
            {
                DcSystem dc = null;
                Assert.True(EmulatedSite.Until(() => (dc = site.Equipment<DcSystem>()) != null && dc.ProxyDCSystemCor != null));
                // The DC system takes the measurement node 111 (as a system definition listing it gives it), its one
                // node: two strings a node, string 2 is its shunt 2 (-104 A on the emulated node).
                ZalmeMex.CanOpen.Nodes.NodeExtensionAdio10Mcu node = null;
                Assert.True(EmulatedSite.Until(() => (node = site.Globals.Devices.DicoCanOpenNode.Values
                    .OfType<ZalmeMex.CanOpen.Nodes.NodeExtensionAdio10Mcu>().FirstOrDefault(n => n.MyNodeId == 111)) != null && node.OdShunt2.Value == -104f));
                Assert.True(dc.NotifyNewIDevice(node));
                Assert.Equal(SomeEnum.SetValueCode.Ok, dc.TableConfig.GetByKeyNullIfNotFound(40).SetIfLicenceIsOkAndLog("2", dc, site.Globals.MyLicense));
                Assert.True(EmulatedSite.Until(() => dc.DicoOfBattery[2].ProxyBs.Current == -104f));
            }
        }

        [Fact]
        public void CordexSettingsEachShowTheirOwnValueAsDefault()
        {
            using (var site = new EmulatedSite("21"))
            {
                DcSystem dc = null;
                Assert.True(EmulatedSite.Until(() => (dc = site.Equipment<DcSystem>()) != null && dc.ProxyDCSystemCor != null));
                // System start delay (16) at 5 s, module start delay (17) left at 1 s, equalize current terminated
                // duration (60) at 30 min (its minimum model's is 20): the table built then offers each one's own value
                // as its default.
                Assert.Equal(SomeEnum.SetValueCode.Ok, dc.TableConfig.GetByKeyNullIfNotFound(16).SetIfLicenceIsOkAndLog("5", dc, site.Globals.MyLicense));
                Assert.Equal(SomeEnum.SetValueCode.Ok, dc.TableConfig.GetByKeyNullIfNotFound(60).SetIfLicenceIsOkAndLog("30", dc, site.Globals.MyLicense));
                dc.ProxyDCSystemCor.InitTableConfig();
                Assert.Equal("0/300 (5)", dc.TableConfig.GetByKeyNullIfNotFound(16).HelpRange);
                Assert.Equal("0/300 (1)", dc.TableConfig.GetByKeyNullIfNotFound(17).HelpRange);
                Assert.Equal("5/1000 (30)", dc.TableConfig.GetByKeyNullIfNotFound(60).HelpRange);
            }
        }
    }
}
