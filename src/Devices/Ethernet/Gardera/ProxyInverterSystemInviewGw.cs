/*
 * Wraps an inverter system equipment around an Ethernet gateway object. It exposes AC output, AC
 * input and DC in/out groups, plus live voltage, power and peak shaving setpoints.
 * BindWithInverterSystem builds the proxy, and its constructor runs LinkWithInview to attach the
 * gateway, load defaults and link the info and configuration collections. Controls parse operator
 * text and either write it into the gateway's SystemLiveSetPoint or change its IP address; here
 * only the apply control raises MustSendConfig. RefreshSlow refreshes the gateway, then adds,
 * marks present or marks absent one inverter per gateway channel, each bound through
 * ProxyInverterInview.
 */
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Collections;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    public class ProxyInverterSystemInviewGw : ProxyInverterSystem
    {
        /// <summary>
        /// Shared by every entry getter and control handler; it is set once, in LinkWithInview.
        /// </summary>
        public EthernetInviewGw EthInviewGw;
        
        private LinkableInviewGwInfo _linkableInviewGwInfo;  
        private LinkableGarderaConfig _config;

        /// <summary>
        /// Private; linking happens during construction, so the proxy returned by
        /// BindWithInverterSystem is already attached.
        /// </summary>
        private ProxyInverterSystemInviewGw(InverterSystem invs, EthernetInviewGw ethernetInviewGw)
            : base(invs)
        {
            LinkWithInview(ethernetInviewGw);
        }

        public static ProxyInverterSystemInviewGw BindWithInverterSystem(InverterSystem inverterSystem, EthernetInviewGw ethernetInviewGw)
        {
            ProxyInverterSystemInviewGw proxyInverterSys = new ProxyInverterSystemInviewGw(inverterSystem,ethernetInviewGw);

            return proxyInverterSys;
        }


        private void LinkWithInview(EthernetInviewGw inviewGw)
        {
            EthInviewGw = inviewGw;
            // The back link to the equipment is set before the gateway loads its defaults.
            EthInviewGw.EquipmentSimpleLink = BindedEqu;

            EthInviewGw.LoadDefaultConfig();
            
            BindedEqu.AddStandardEquipmentDescriptionReference(1u, 2u, "SIERRA");
            // The summary ids reuse the collection ranges: 1 and 3 under the AC output group from
            // 1, 503 under the DC in/out group from 501, and 1000 and 1001 under the gateway info
            // from 1000.
            BindedEqu.DescriptionIdsToDisplayInSummary = new ListOfIds { 1000u, 1001u, 1002u };
            BindedEqu.DataIdsToDisplayInSummary = new ListOfIds { 1u, 3u, 503u, 1000u, 1001u };
            BindedEqu.InitTableAll();

            _linkableInviewGwInfo = new LinkableInviewGwInfo(EthInviewGw);
            // Info entries start at 1000 and configuration entries at 100, apart from the group
            // ranges 1, 401 and 501 set in InitTableData.
            _linkableInviewGwInfo.InitAndGetCollection(null, 1000u).LinkWithEquipment(BindedEqu);

            _config = new LinkableGarderaConfig(EthInviewGw.GarderaConfiguration);
            _config.InitAndGetCollection(null, 100u).LinkWithEquipment(BindedEqu);

            // Unlike the DC converter proxy, this class copies no live voltage from the
            // configuration before setting the flag.
            EthInviewGw.ConfigOk = true;
        }

        public override void InitTableAlarm()
        {
        }

        public override void InitTableData()
        {
            // Cleared first, so a repeated build does not keep entries from an earlier one.
            BindedEqu.TableData.Clear();

            // Entries 1005 to 1007 read the live setpoint on each call: voltage with two decimals,
            // power and peak shaving with default formatting.
            var dataLiveSetpointVoltage = new ElementData(BindedEqu, 1005u,InternalStr.New("Live Setpoint DC Bus 1 Voltage"),CStrInverter.InviewGateway,
                                                null, SomeEnum.Unit.Volt, () => EthInviewGw.SystemLiveSetPoint.Voltage.ToString("F2"), () => EthInviewGw.SystemLiveSetPoint.Voltage, RecordMode.EnabledByDefault,"The Live Setpoint of DC Bus Voltage");

            var dataLiveSetpointPower = new ElementData(BindedEqu, 1006u, InternalStr.New("Live Setpoint DC Bus 1 Power"), CStrInverter.InviewGateway,
                                                null, SomeEnum.Unit.Watt, () => EthInviewGw.SystemLiveSetPoint.Power.ToString(), () => EthInviewGw.SystemLiveSetPoint.Power,RecordMode.EnabledByDefault, "The Live Setpoint of DC Bus 1 Power");
            
            
            var dataLiveSetpointPeakShaving = new ElementData(BindedEqu, 1007u,InternalStr.New("Live Setpoint Peak Shaving"),CStrInverter.InviewGateway,
                                                null, SomeEnum.Unit.None, () => EthInviewGw.SystemLiveSetPoint.PeakShaving.ToString(), () => EthInviewGw.SystemLiveSetPoint.PeakShaving, RecordMode.EnabledByDefault, "The Live Setpoint of Peak Shaving");

            // Each loop runs only for i = 0, so the offsets 50 * i and 25 * i add nothing and the
            // first ids are 1, 401 and 501. A second group would start at 51, 426 and 526.
            uint idm = 1u;

            for (int i = 0; i < 1;i++)
                EthInviewGw.AcOutGroups[i].InitAndGetCollection(null, (uint)( idm + 50 * i)).LinkWithEquipment(BindedEqu);
            
            idm = 401u;

            for (int i = 0; i < 1; i++)
                EthInviewGw.AcInGroups[i].InitAndGetCollection(null, (uint)(idm + 25 * i)).LinkWithEquipment(BindedEqu);

            idm = 501u;

            for (int i = 0; i < 1; i++)
                EthInviewGw.DcInOutGroups[i].InitAndGetCollection(null, (uint)(idm + 25 * i)).LinkWithEquipment(BindedEqu);
        }

        /// <summary>
        /// These empty overrides add no description or configuration entries from this class.
        /// </summary>
        public override void InitTableDescription()
        {
        }

        public override void InitTableConfig()
        {
        }

        private bool SetPointVoltage(string volt)
        {
            float voltvalue = 0f;

            // The value is written only when the helper accepts it with the limits 40 and 60.
            // Unlike the DC converter proxy, this method applies no change threshold and does not
            // raise MustSendConfig.
            if (SomeFunctions.TryParseAndWriteFloat(volt, out voltvalue, 40f, 60f))
            {
                EthInviewGw.SystemLiveSetPoint.Voltage = voltvalue;
                return true;
            }

            return false;
        }

        private bool SetPointPower(string power)
        {
            int intpower = 0;

            // Parses an integer, passing the limits -1000000 and 1000000 and a true flag to the
            // helper; on success the power setpoint is replaced.
            if (SomeFunctions.TryParseAndWriteInt(power, out intpower,true, -1000000, 1000000))
            {
                EthInviewGw.SystemLiveSetPoint.Power = intpower;
                return true;
            }

            return false;
        }

        private bool SetIpAddress(string address)
        {
            // Success depends entirely on the gateway's SetIpAddress, whose result is passed back
            // unchanged.
            bool result = EthInviewGw.SetIpAddress(address);
            
            return result;
        }

        public override void InitTableControl()
        {
            // Control 51 ignores its argument and only raises MustSendConfig through ctrApply.
            new ElementControl(BindedEqu, 51u, CStrInverter.ApplyConfiguration,
                              CStrEquipments.InverterSystem, null, ctrApply, "Force send of parameters",false,null);

            new ElementControl(BindedEqu, 101u, CStrInverter.SetDcVoltagePoint,
                              CStrEquipments.InverterSystem, null, ctrSetPointVoltage, "Set DC regulation voltage", true, () => { return EthInviewGw.SystemLiveSetPoint.Voltage.ToString("F2"); });

            // Control 102 shows the current power formatted with "F2", so 1500 gives "1500.00".
            new ElementControl(BindedEqu, 102u, CStrInverter.SetDcPowerPoint,
                              CStrEquipments.InverterSystem, null, ctrSetPointPower, "Set DC regulation power", true, () => { return EthInviewGw.SystemLiveSetPoint.Power.ToString("F2"); });

            // Control 201 shows the gateway's current IP address, taken from DeviceInfoEth.
            new ElementControl(BindedEqu, 201u, CStrInverter.MofifyIpAddress,
                              CStrEquipments.InverterSystem, null, ctrModifyIpAddress, "Modify the ip address", true, () => { return EthInviewGw.DeviceInfoEth.IpAddress; });

            MyInverterSystem.AddStandardEquipmentControl();
        }

        public override void RefreshSlow()
        {
            MyInverterSystem.Present = true;

            // Passes false where the DC converter proxy passes true; the list below is then
            // rebuilt from the refreshed DicoConverters.
            EthInviewGw.RefreshInternalDatas(false);

            RefreshListofInverterModule();
        }

        private void RefreshListofInverterModule()
        {
            // For each channel, a non-null converter with no inverter yet gets one created or
            // fetched from the inventory and bound to it; if an inverter already exists, it is
            // marked present. A null converter marks a known inverter absent and is skipped
            // otherwise.
            foreach (int indexChannel in EthInviewGw.DicoConverters.Keys)
            {
                if (EthInviewGw.DicoConverters[indexChannel] != null)
                {
                    GarderaConverter garderaConv = EthInviewGw.DicoConverters[indexChannel];

                    if (!MyInverterSystem.DicoInverter.ContainsKey((uint)indexChannel))
                    {

                        // The int channel index becomes the uint key used in DicoInverter.
                        Inverter inv = Inverter.CreateOrGetFromDeviceInventory(CompasGlobals,MyInverterSystem, (uint)indexChannel,0);
    

                        // The new ProxyInverterInview builds the inverter's tables from this
                        // channel's converter module.
                        ProxyInverterInview.BindWithInverter(inv,garderaConv);                       
                    }
                    else
                        MyInverterSystem.DicoInverter[(uint)indexChannel].Present = true;
                }
                else if (MyInverterSystem.DicoInverter.ContainsKey((uint)indexChannel))
                    MyInverterSystem.DicoInverter[(uint)indexChannel].Present = false;
            }
            
        }

        private SomeEnum.SetValueCode ctrApply(string a)
        {
            EthInviewGw.MustSendConfig = true;

            return SomeEnum.SetValueCode.CommandExecuting;
        }

        #region Controls
        private SomeEnum.SetValueCode ctrSetPointVoltage(string value)
        {
            // Each handler maps a false from its setter to CommandCanceled and a true to
            // CommandExecuting.
            if (!SetPointVoltage(value))
                return SomeEnum.SetValueCode.CommandCanceled;
            
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        private SomeEnum.SetValueCode ctrSetPointPower(string value)
        {
            if (!SetPointPower(value))
                return SomeEnum.SetValueCode.CommandCanceled;

            return SomeEnum.SetValueCode.CommandExecuting;
        }

        private SomeEnum.SetValueCode ctrModifyIpAddress(string value)
        {
            if (!SetIpAddress(value))
                return SomeEnum.SetValueCode.CommandCanceled;

            return SomeEnum.SetValueCode.CommandExecuting;
        }
        #endregion
    }
}
