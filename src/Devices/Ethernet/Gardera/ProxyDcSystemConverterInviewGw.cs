/*
 * Wraps a DC system converter equipment around an Ethernet gateway object, so the gateway's
 * groups, configuration and live setpoint appear as the equipment's tables and controls.
 * BindWithDcSystem builds the proxy, and its constructor runs LinkWithInview to attach the
 * gateway, load its defaults and link the info and configuration collections. The InitTable
 * methods then register data entries and controls whose getters and handlers read and write the
 * gateway's SystemLiveSetPoint. The voltage handler raises MustSendConfig only when the value
 * really changes. RefreshSlow refreshes the gateway and keeps the converter list in step with the
 * gateway's DicoConverters.
 */
using System;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    public class ProxyDcSystemConverterInviewGw : ProxyDcSystemConverter
    {
        /// <summary>
        /// Shared by every getter and control handler below; it is set once, in LinkWithInview.
        /// </summary>
        public EthernetInviewGw EthInviewGw;
        
        private LinkableInviewGwInfo _linkableInviewGwInfo;
        private LinkableGarderaConfig _config;

        /// <summary>
        /// Private, so instances come only from BindWithDcSystem; linking runs during construction,
        /// so a returned proxy is already attached to the gateway.
        /// </summary>
        private ProxyDcSystemConverterInviewGw(DCSystemConverter dcsystem, EthernetInviewGw ethInviewGw)
            : base(dcsystem)
        {
            LinkWithInview(ethInviewGw);
        }

        public static ProxyDcSystemConverterInviewGw BindWithDcSystem(DCSystemConverter dcSystemConverter,EthernetInviewGw ethernetInviewGw)
        {
            ProxyDcSystemConverterInviewGw proxyDcSystemConverter = new ProxyDcSystemConverterInviewGw(dcSystemConverter,ethernetInviewGw);

            return proxyDcSystemConverter;
        }

        private void LinkWithInview(EthernetInviewGw inviewGw)
        {
            EthInviewGw = inviewGw;
            // The gateway gets its back link to the bound equipment before it loads its defaults.
            EthInviewGw.EquipmentSimpleLink = BindedEqu;

            EthInviewGw.LoadDefaultConfig();

            BindedEqu.AddStandardEquipmentDescriptionReference(1u, 2u, "IRIS");
            // The summary ids reuse the collection ranges: 1 under the DC output group from 1, 503
            // under the DC in/out group from 501, and 1000 and 1001 under the gateway info from
            // 1000.
            BindedEqu.DescriptionIdsToDisplayInSummary = new ListOfIds { 1000u, 1001u, 1002u };
            BindedEqu.DataIdsToDisplayInSummary = new ListOfIds { 1u, 3u, 503u, 1000u, 1001u };
            BindedEqu.InitTableAll();

            _linkableInviewGwInfo = new LinkableInviewGwInfo(EthInviewGw);
            // Gateway info entries are numbered from 1000 and configuration entries from 100,
            // which keeps them apart from the data ids 1 and 501 used in InitTableData.
            _linkableInviewGwInfo.InitAndGetCollection(null, 1000u).LinkWithEquipment(BindedEqu);

            _config = new LinkableGarderaConfig(EthInviewGw.GarderaConfiguration);
            _config.InitAndGetCollection(null, 100u).LinkWithEquipment(BindedEqu);

            // Read only after LoadDefaultConfig has run, so the live voltage setpoint starts from
            // the loaded Cf26 value.
            EthInviewGw.SystemLiveSetPoint.Voltage = EthInviewGw.GarderaConfiguration.Cf26.Value;

            // Set last, once the defaults, tables and collections are in place.
            EthInviewGw.ConfigOk = true;
        }

        public override void InitTableData()
        {
            uint idm = 1u;
            // DC output entries are numbered from 1 and DC in/out entries from 501; only group
            // index 0 of each is linked.
            EthInviewGw.DcOutGroups[0].InitAndGetCollection(null, idm).LinkWithEquipment(BindedEqu);

            idm = 501u;
            EthInviewGw.DcInOutGroups[0].InitAndGetCollection(null, idm).LinkWithEquipment(BindedEqu);

            // Entry 1005 reads the live voltage on each call and shows it with two decimals, so 48
            // gives "48.00".
            var dataLiveSetpointVoltage = new ElementData(BindedEqu, 1005u,InternalStr.New("Live Setpoint DC Bus 1 Voltage"),CStrInverter.InviewGateway,
                                                null, SomeEnum.Unit.Volt, () => EthInviewGw.SystemLiveSetPoint.Voltage.ToString("F2"), () => EthInviewGw.SystemLiveSetPoint.Voltage, RecordMode.EnabledByDefault,"The Live Setpoint of DC Bus Voltage");
        }

        public override void InitTableConfig()
        {
        }

        public override void InitTableControl()
        {
            // Control 51 ignores its argument: ctrApply only raises MustSendConfig.
            new ElementControl(BindedEqu, 51u, CStrInverter.ApplyConfiguration,
                          CStrEquipments.DcConverterSystem, null, ctrApply, "Force send of parameters",false, null);

            // Control 101 passes the entered text to ctrSetPointVoltage and shows the current live
            // voltage with two decimals.
            new ElementControl(BindedEqu, 101u, CStrInverter.SetDcVoltagePoint,
                              CStrEquipments.InverterSystem, null, ctrSetPointVoltage, "Set DC regulation voltage", true, () => { return EthInviewGw.SystemLiveSetPoint.Voltage.ToString("F2"); });

            MyDcSystemConverter.AddStandardEquipmentControl();
        }

        private bool SetPointVoltage(string volt)
        {
            float voltvalue = 0f;

            // The text is used only if the helper succeeds with the limits 20 and 400; otherwise
            // nothing changes and false is returned.
            if (SomeFunctions.TryParseAndWriteFloat(volt, out voltvalue, 20f, 400f))
            {
                // Changes of 0.1 or less are ignored. With a live value of 48.0, entering 48.05
                // keeps 48.0 and sets no send flag, yet the method still returns true.
                if (Math.Abs(voltvalue - EthInviewGw.SystemLiveSetPoint.Voltage) > 0.1)
                {
                    EthInviewGw.SystemLiveSetPoint.Voltage = voltvalue;
                    // Flags the gateway to send the new setpoint, and only when the value actually
                    // changed.
                    EthInviewGw.MustSendConfig = true; 
                }

                return true;
            }

            return false;
        }

        public override void RefreshSlow()
        {
            MyDcSystemConverter.Present = true;

            // The gateway is refreshed first, so the list below is built from the refreshed
            // DicoConverters.
            EthInviewGw.RefreshInternalDatas(true);

            RefreshListofInverterModule();
        }

        private void RefreshListofInverterModule()
        {
            // For each gateway channel, a non-null converter either gets a new converter equipment
            // bound to it, when the channel is unknown, or marks the existing one present. A null
            // entry marks a known converter absent and is skipped otherwise.
            foreach (int indexChannel in EthInviewGw.DicoConverters.Keys)
            {
                if (EthInviewGw.DicoConverters[indexChannel] != null)
                {
                    GarderaConverter garderaConv = EthInviewGw.DicoConverters[indexChannel];

                    if (!MyDcSystemConverter.DicoOfConverters.ContainsKey((uint)indexChannel))
                    {
                        // The int channel index becomes the uint key used in DicoOfConverters.
                        Converter conv = Converter.CreateOrGetFromDeviceInventory(CompasGlobals,MyDcSystemConverter,(uint)indexChannel,0);

                        ProxyConverterInview.BindWithConverter(conv, garderaConv);
                    }
                    else
                        MyDcSystemConverter.DicoOfConverters[(uint)indexChannel].Present = true;
                }
                else if (MyDcSystemConverter.DicoOfConverters.ContainsKey((uint)indexChannel))
                    MyDcSystemConverter.DicoOfConverters[(uint)indexChannel].Present = false;
            }
        }

        private SomeEnum.SetValueCode ctrApply(string a)
        {
            EthInviewGw.MustSendConfig = true;

            // Reports CommandExecuting without looking at the argument.
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        #region Controls
        private SomeEnum.SetValueCode ctrSetPointVoltage(string value)
        {
            // A value that SetPointVoltage rejects yields CommandCanceled. An accepted value
            // yields CommandExecuting, even one dropped as a change of 0.1 or less.
            if (!SetPointVoltage(value))
                return SomeEnum.SetValueCode.CommandCanceled;

            return SomeEnum.SetValueCode.CommandExecuting;
        }
        #endregion
    }
}
