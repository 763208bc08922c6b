/*
 * Drives a gateway that is reached over HTTP at the device's IP address and also fed by MQTT
 * messages. RefreshData is the periodic entry point. It runs Init once to read the version and
 * serial, register with the shared broker and point the gateway at the broker address, then pushes
 * the module configuration and afterwards the live set points. CBOR "Update" messages create and
 * fill GarderaConverter entries, and RefreshInternalDatas sums them into the group objects. The
 * converter type picks the system kind, which steers both the configuration call and
 * TryToIntegrateInSite. An address starting with "EMU" skips HTTP and fakes four converters.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using PeterO.Cbor;
using ZalmeMex.CustLibs.jsonCF;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    public class EthernetInviewGw : EthernetDevice, IManageMyIntegration
    {
        #region Fields
        /// <summary>
        /// Shared globals that supply the MQTT broker, the network configuration and the debug logs
        /// used by every method here.
        /// </summary>
        private readonly CompasGlobals _compasMonitoringGlobals;
        public readonly EntString BusState;
        public readonly EntString ConfigState;
        public readonly EntString InviewSerial;
        public readonly EntString InviewSoftware;

        /// <summary>
        /// Fixed-size group arrays, filled in the constructor. RefreshInternalDatas only writes
        /// index 0 of each.
        /// </summary>
        public readonly LinkableGarderaAcInGroup[] AcInGroups = new LinkableGarderaAcInGroup[8];
        public readonly LinkableGarderaDcInGroup[] DcInOutGroups = new LinkableGarderaDcInGroup[4];
        public readonly LinkableGarderaAcOutGroup[] AcOutGroups = new LinkableGarderaAcOutGroup[8];
        public readonly LinkableGarderaDcOutGroup[] DcOutGroups = new LinkableGarderaDcOutGroup[8];

        /// <summary>
        /// Gates Init in RefreshData. It is reset to false when the connection drops, so the whole
        /// Init sequence runs again on the next refresh.
        /// </summary>
        private bool _initDone;
        private bool _connectionOk;
        /// <summary>
        /// Makes the emulated values be written only once, on the second ManageEmulation call.
        /// </summary>
        private bool _done;
        /// <summary>
        /// Incremented for each command so every request carries a fresh triggerId string. The
        /// configuration calls use the value before incrementing and the other commands use it
        /// after, so starting from 1 the first SetParameters sends "1".
        /// </summary>
        private int _triggerId = 1;
        public readonly LiveSetPoint SystemLiveSetPoint = new LiveSetPoint();
        /// <summary>
        /// RefreshData only considers pushing the configuration while this is true.
        /// </summary>
        public bool ConfigOk;
        /// <summary>
        /// Starts true so the first configuration push happens even when the gateway is not
        /// reporting "wait_push". It is cleared only after a response that carries a state.
        /// </summary>
        public bool MustSendConfig = true;
        /// <summary>
        /// Keyed by module id (catMod). Entries are added by MQTT updates or by emulation and are
        /// never removed here.
        /// </summary>
        public readonly Dictionary<int, GarderaConverter> DicoConverters = new Dictionary<int, GarderaConverter>();
        public readonly GarderaConfig GarderaConfiguration = new GarderaConfig();

        private bool _fullDebug;

        #endregion

        /// <summary>
        /// Group numbers passed to the groups are 1-based (i + 1), while the array slots are
        /// 0-based.
        /// </summary>
        public EthernetInviewGw(CompasGlobals compasMonitoringGlobals, DeviceInfoEth devInfo)
            : base(devInfo)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
            BusState = new EntString(this, "BusState", "Init");
            ConfigState = new EntString(this, "ConfigState", "Unknown");
            InviewSerial = new EntString(this, "serial", "");
            InviewSoftware = new EntString(this, "Software", "Unknown");

            for (int i = 0; i < 4; i++) DcInOutGroups[i] = new LinkableGarderaDcInGroup((ushort)(i + 1));
            for (int i = 0; i < 8; i++)
            {
                AcInGroups[i] = new LinkableGarderaAcInGroup((ushort)(i + 1));
                AcOutGroups[i] = new LinkableGarderaAcOutGroup((ushort)(i + 1));
                DcOutGroups[i] = new LinkableGarderaDcOutGroup((ushort)(i + 1));
            }
        }

        #region Connection
        /// <summary>
        /// On any failure this returns before _initDone is set, so RefreshData marks the connection
        /// down and retries on the next cycle. RestGet itself sets ConnectionOk. The broker is
        /// initialised before the registration at the end, which needs the serial already stored.
        /// </summary>
        private void Init()
        {
            _compasMonitoringGlobals.CompasMqttBroker.InitIfnot();
            if (DeviceInfoEth.IpAddress.StartsWith("EMU"))
            {
                InviewSerial.Value = DeviceInfoEth.IpAddress;
                ConnectionOk = true;
            }
            else
            {
                string r = RestGet("/version");
                if (r == null) return;
                InviewSoftware.Value = r;

                r = RestGet("/serialnumber");
                if (r == null)
                {
                    // On Linux a missing serial is replaced by a placeholder so initialisation can
                    // still finish. On other modes it aborts until the next retry.
                    if (PlatformMgr.CompasMode == CompasMode.Linux) r = "INVIEW_UNDEF";
                    else return;
                }
                InviewSerial.Value = r;
            }
            _compasMonitoringGlobals.CompasMqttBroker.RegisterEthernetInviewGw(InviewSerial.Value, this);
            ConfigureInviewMqttBroker();
            _initDone = true;

        }

        public override void RefreshSlow()
        {
        }

        /// <summary>
        /// The setter mirrors the flag into DevStatus: true gives Ok and false gives Absent. Each
        /// REST helper writes it after a request.
        /// </summary>
        private bool ConnectionOk
        {
            get { return _connectionOk; }
            set
            {
                _connectionOk = value;
                if (_connectionOk)
                {
                    DevStatus = DevStatus.Ok;
                }
                else DevStatus = DevStatus.Absent;
            }
        }

        public bool ConnectionFailure { get { return !ConnectionOk; } }

        /// <summary>
        /// First call: creates four converters with ids typ*1000+1 to +4. An address containing
        /// "SIERRA" gives typ 3 and ids 3001–3004. "IRIS" gives typ 4, which GetTypeOfSystem reads
        /// as DcDc. Neither gives typ 0 and ids 1–4. Later calls fill fixed values once.
        /// </summary>
        private void ManageEmulation()
        {
            if (DicoConverters.Count == 0)
            {
                int typ = 0;
                if (DeviceInfoEth.IpAddress.IndexOf("SIERRA", StringComparison.Ordinal) != -1) typ = 3;
                else if (DeviceInfoEth.IpAddress.IndexOf("IRIS", StringComparison.Ordinal) != -1) typ = 4;
                int catMod = typ * 1000;
                for (int i = 1; i <= 4; i++) DicoConverters.Add(catMod + i, new GarderaConverter(this, catMod + i, typ));

            }
            else
            {
                if (!_done)
                {
                    _done = true;
                    int offset = 0;
                    foreach (GarderaConverter infoConverter in DicoConverters.Values)
                    {
                        // offset % 3 + 1 cycles phase and AC group through 1, 2, 3, 1 across the
                        // four converters.
                        infoConverter.CbPhase.Value = (uint)(offset % 3 + 1);
                        infoConverter.CbGroupAc.Value = (uint)(offset % 3 + 1);
                        infoConverter.CbGroupDc.Value = 1;
                        infoConverter.CbFrequencyAcIn.Value = 50.1f;
                        infoConverter.CbFrequencyAcOut.Value = 50.1f;
                        infoConverter.CbTemperature.Value = 45f;
                        infoConverter.CbPowerOutput.Value = 1018f;
                        infoConverter.CbVoltageOutput.Value = 223;
                        // Current is derived from power over voltage: 1018 / 223 ≈ 4.57.
                        infoConverter.CbCurrentOutput.Value = infoConverter.CbPowerOutput.Value / infoConverter.CbVoltageOutput.Value;
                        infoConverter.CbPowerDc.Value = -200f;
                        infoConverter.CbVoltageDc.Value = 54;
                        // Negative power gives negative DC current: -200 / 54 ≈ -3.70.
                        infoConverter.CbCurrentDc.Value = infoConverter.CbPowerDc.Value / infoConverter.CbVoltageDc.Value;
                        infoConverter.CbPowerAcIn.Value = 1242;
                        infoConverter.CbVoltageAcIn.Value = 220;
                        // 1242 / 220 ≈ 5.65.
                        infoConverter.CbCurrentAcIn.Value = infoConverter.CbPowerAcIn.Value / infoConverter.CbVoltageAcIn.Value;
                        infoConverter.CbErrorRecoverable.Value = 192;
                        infoConverter.CbSoftMajor.Value = 0xB;
                        infoConverter.CbSoftMinor.Value = 1;
                        infoConverter.CbVoltageNominalDc.Value = 230f;
                        infoConverter.CbPowerNominalWatt.Value = 2400f;
                        infoConverter.CbPowerNominalVoltAmpere.Value = 3000f;
                        infoConverter.CbFrequencyNominalAc.Value = 50;
                        infoConverter.CbStatusCharger.Value = 0xC1;
                        offset++;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Order per cycle: ensure Init has run, bail out and force re-initialisation if the last
        /// request failed, hand emulated devices to ManageEmulation, push the configuration when
        /// needed, then send the set points. A configuration push returns early, so set points are
        /// never sent in the same cycle.
        /// </summary>
        public override void RefreshData()
        {
            if (!_initDone)
            {
                Init();
                if (!_initDone)
                {
                    ConnectionOk = false;
                    return;
                }
            }
            if (!ConnectionOk)
            {
                _initDone = false;
                return;
            }
            if (DeviceInfoEth.IpAddress.StartsWith("EMU"))
            {
                ManageEmulation();
                return;
            }
            if (ConfigOk)
            {
                // The push happens when the gateway reports "wait_push" or when a push is still
                // pending locally.
                if (ConfigState.ValueString == "wait_push" || MustSendConfig)
                {
                    HydraObject.InviewCommandResponse resp;
                    // For DcDc the live voltage is folded into the configuration, because set
                    // points are not sent for that system type further down.
                    if (GetTypeOfSystem() == GarderaTypeOfSystem.DcDc)
                        resp = SetParametersWithHackForOutputVoltage(SystemLiveSetPoint.Voltage);
                    else
                        resp = SetParameters();
                    // A null response, from a network or parse failure, keeps MustSendConfig set,
                    // so the push is retried next cycle.
                    if (resp != null && resp.state != null)
                    {
                        ConfigState.Value = resp.state;
                        MustSendConfig = false;
                    }
                    return;
                }
            }
            // Set points go only once the configuration state starts with "ok". A null state is
            // skipped before StartsWith is called.
            if (ConfigState.ValueString != null && ConfigState.ValueString.StartsWith("ok")
                && (GetTypeOfSystem() != GarderaTypeOfSystem.DcDc))
            {
                SendLiveSetPoints();
            }
        }

        #region InviewSetParam
        /// <summary>
        /// Sends the whole configuration array built by GarderaConfiguration to the modules
        /// configuration endpoint.
        /// </summary>
        private HydraObject.InviewCommandResponse SetParameters()
        {
            var o = new HydraObject.InviewSetConfigParameters
            {
                parameters = GarderaConfiguration.GetConfigArray(),
                triggerId = (_triggerId++).ToString()
            };
            return RestPostInview<HydraObject.InviewCommandResponse>("/api/configuration/modules", o);
        }
        
        /// <summary>
        /// Same request as SetParameters, but the array is built with the given output voltage
        /// substituted.
        /// </summary>
        private HydraObject.InviewCommandResponse SetParametersWithHackForOutputVoltage(float voltage)
        {
            var o = new HydraObject.InviewSetConfigParameters
            {
                parameters = GarderaConfiguration.GetConfigArrayWithModifiedOutputVoltage(voltage),
                triggerId = (_triggerId++).ToString()
            };
            return RestPostInview<HydraObject.InviewCommandResponse>("/api/configuration/modules",o);
        }


        /// <summary>
        /// Builds the request from SystemLiveSetPoint. RefreshData ignores the returned response.
        /// </summary>
        private HydraObject.InviewCommandResponse SendLiveSetPoints()
        {
            var wantedSetpoint = SystemLiveSetPoint.GetInviewSetPoint();
            wantedSetpoint.triggerId = (++_triggerId).ToString();
            HydraObject.InviewCommandResponse resp = RestPostInview<HydraObject.InviewCommandResponse>("/api/updateSetPoints",wantedSetpoint);
            return resp;
        }
        #endregion
        
        /// <summary>
        /// Sends the broker host and the new address, with a fixed /24 mask and zero gateway. Only
        /// a non-null response updates the stored address, so later requests go to the new address
        /// only after the gateway has answered.
        /// </summary>
        public bool SetIpAddress(string address)
        {
            try
            {
                var o = RestPostInview<HydraObject.InviewCommandResponse>("/api/configuration/supervisor", new HydraObject.InviewMqttHostFull
                {
                    mqttHost = GetIpBroker(),
                    ipAddr = address,
                    ipSubnet = "255.255.255.0",
                    ipGateway = "0.0.0.0"
                });
                if (o != null)
                {
                    DeviceInfoEth.IpAddress = address;
                    return true;
                }
                return false;
            }
            catch
            {
                return true;
            }
        }

        #region Rest
        /// <summary>
        /// Each module command wraps the given module list with a fresh triggerId. The result is
        /// null when the request fails.
        /// </summary>
        public HydraObject.InviewCommandResponse Blink(HydraObject.InviewModule[] serials)
        {
            var sn = new HydraObject.InviewModuleSerials { triggerId = (++_triggerId).ToString(), modules = serials };
            HydraObject.InviewCommandResponse resp = RestPostInview<HydraObject.InviewCommandResponse>("/api/modules/blink",sn);
            return resp;
        }

        /// <summary>
        /// SetOn and SetOff post to the same endpoint and differ only in the enable flag.
        /// </summary>
        public HydraObject.InviewCommandResponse SetOn(HydraObject.InviewModule[] serials)
        {
            var sn = new HydraObject.InviewModuleSerialsOnOff { triggerId = (++_triggerId).ToString(), modules = serials, enable = true };
            HydraObject.InviewCommandResponse resp = RestPostInview<HydraObject.InviewCommandResponse>("/api/modules/setState",sn);
            return resp;
        }

        public HydraObject.InviewCommandResponse SetOff(HydraObject.InviewModule[] serials)
        {
            var sn = new HydraObject.InviewModuleSerialsOnOff { triggerId = (++_triggerId).ToString(), modules = serials, enable = false };
            HydraObject.InviewCommandResponse resp = RestPostInview<HydraObject.InviewCommandResponse>("/api/modules/setState",sn);
            return resp;
        }

        public HydraObject.InviewCommandResponse ResetFanAlarm(HydraObject.InviewModule[] serials)
        {
            var sn = new HydraObject.InviewModuleSerials { triggerId = (++_triggerId).ToString(), modules = serials };
            HydraObject.InviewCommandResponse resp = RestPostInview<HydraObject.InviewCommandResponse>("/api/modules/resetFanAlarm",sn);
            return resp;
        }


        /// <summary>
        /// Emulator, Linux and PC modes return fixed broker addresses. Otherwise the broker is the
        /// configured wanted address, or the second wanted address when the second IP is enabled.
        /// </summary>
        private string GetIpBroker()
        {
            if (PlatformMgr.CompasMode == CompasMode.PcEmulator) return "10.200.200.10";
            if (PlatformMgr.CompasMode == CompasMode.Linux) return "10.200.200.2";
            if (PlatformMgr.CompasMode == CompasMode.Pc) return "10.200.200.10";

            if (_compasMonitoringGlobals.NetworkConfig.EnableSecondIp.Value)
                return _compasMonitoringGlobals.NetworkConfig.SecondWantedIpAddress;
            return _compasMonitoringGlobals.NetworkConfig.WantedIpAddress;
        }

        /// <summary>
        /// BusState takes the state returned by the gateway, or "Connection Timeout" when no
        /// response comes back. Later "State" MQTT messages overwrite it.
        /// </summary>
        private void ConfigureInviewMqttBroker()
        {
            if (DeviceInfoEth.IpAddress.StartsWith("EMU"))
            {
                BusState.Value = "OK";
                return;
            }

            var resp = RestPostInview<HydraObject.InviewCommandResponse>("/api/configuration/supervisor",
                new HydraObject.InviewMqttHost { mqttHost = GetIpBroker() });
            if (resp == null)
            {
                BusState.Value = "Connection Timeout";
                return;
            }

            BusState.Value = resp.state;

        }

        public void LoadDefaultConfig()
        {
            GarderaConfiguration.LoadDefaultConfig(GetTypeOfSystem());
        }

        /// <summary>
        /// The result is decided by whichever converter is enumerated first, since the loop returns
        /// on its first pass. Typ 2, 3 and 4 map to Bravo, Sierra and DcDc, and anything else maps
        /// to Unknown. With no converters yet the result is Unknown, which RefreshData treats like
        /// a non-DcDc system.
        /// </summary>
        private GarderaTypeOfSystem GetTypeOfSystem()
        {
            if (DicoConverters.Count == 0) return GarderaTypeOfSystem.Unknown;
            foreach (GarderaConverter infoConverter in DicoConverters.Values)
            {
                if (infoConverter.Typ == 2) return GarderaTypeOfSystem.Bravo;
                if (infoConverter.Typ == 3) return GarderaTypeOfSystem.Sierra;
                if (infoConverter.Typ == 4) return GarderaTypeOfSystem.DcDc;
                return GarderaTypeOfSystem.Unknown;
            }
            return GarderaTypeOfSystem.Unknown;
        }
        #endregion

        /// <summary>
        /// Fewer than four topic segments are ignored. The subtopic is segment 2, with segment 3
        /// appended when there are more than four. For example, "a/b/Command/Response/x" gives
        /// "Command/Response", while "a/b/State/x" gives "State".
        /// </summary>
        public void ProcessMqttMessageType(string[] splitTopic, byte[] payload)
        {
            if (splitTopic.Length < 4)
                return;
            string subTopic = splitTopic[2];
            if (splitTopic.Length > 4) subTopic = subTopic + "/" + splitTopic[3];
            switch (subTopic)
            {
                case "State":
                    {
                        var o = System.Text.Encoding.UTF8.GetString(payload, 0, payload.Length);
                        // A payload that deserialises to null leaves both states untouched.
                        var ss = JsonConverter.Deserialize<HydraObject.InviewState>(o);
                        if (ss == null) break;
                        BusState.Value = ss.bus;
                        ConfigState.Value = ss.config;
                        break;
                    }
                case "Command/Response":
                    {
                        var r = Encoding.UTF8.GetString(payload, 0, payload.Length);
                        _compasMonitoringGlobals.Debug.DebugRd.AddString("MQTT Command Response: " + r);
                    }
                    break;
                case "Update":
                {
                    var bytes = payload;
                    // The payload must decode to two items: a key and a map. Each map key is a
                    // [type, moduleId] pair, and each value is a map of field id to value, handed
                    // to that converter's Update. A first-seen pair such as [3, 3001] creates
                    // converter 3001 with type 3.
                    CBORObject co = CBORObject.DecodeFromBytes(bytes);
                    if (_fullDebug)
                        _compasMonitoringGlobals.Debug.DebugMqtt.AddString("CBOR:" + co);
                    if (co.Count != 2) break;
                    CBORObject key = co[0];
                    GC.KeepAlive(key);
                    CBORObject value = co[1];
                    foreach (CBORObject cat in value.Keys)
                    {
                        int catMod = -1;
                        // Map keys that are not two-element pairs leave catMod at -1 and are
                        // skipped.
                        if (cat.Count == 2)
                        {
                            int catIntType = cat[0].AsInt32();
                            CBORObject catModObject = cat[1];
                            catMod = catModObject.AsInt32();
                            if (!DicoConverters.ContainsKey(catMod)) DicoConverters.Add(catMod, new GarderaConverter(this, catMod, catIntType));
                        }
                        if (catMod != -1)
                        {
                            CBORObject o2 = value[cat];
                            foreach (CBORObject key2 in o2.Keys)
                            {
                                CBORObject cVal = o2[key2];
                                DicoConverters[catMod].Update(key2.AsInt32(), cVal);
                            }
                        }
                    }
                    break;
                }
                default:
                    _compasMonitoringGlobals.Debug.DebugMqtt.AddString("Unsupported subTopic" + subTopic);
                    break;
            }
        }

        /// <summary>
        /// Only group index 0, group number 1, is computed. Converters are matched to the output
        /// group by CbPhase, to AC input by CbGroupAc and to DC input by CbGroupDc. One converter
        /// can count in all three. The temporary objects hold raw sums and counts, which are passed
        /// to UpdateFromTemp.
        /// </summary>
        public void RefreshInternalDatas(bool isDcDc)
        {
            for (int invGpId = 0; invGpId < 1; invGpId++)
            {
                GarderaAcOutVars inv = new GarderaAcOutVars();
                GarderaDcInVars dcIn = new GarderaDcInVars();
                GarderaAcInVars acIn = new GarderaAcInVars();
                foreach (GarderaConverter infoConverter in DicoConverters.Values)
                {
                    int groupTested = invGpId + 1;
                    // The value is converted to ulong and then uint before being compared with the
                    // 1-based group number.
                    if ((uint)(ulong)infoConverter.CbPhase.Value == groupTested)
                    {
                        inv.CountInvSeen++;
                        // Status 82 or 83 counts as manually off, any other non-zero status as
                        // faulty, and zero as OK.
                        if (infoConverter.CbStatusOutput.Value == 82u) inv.CountInvManuallyOff++;
                        else if (infoConverter.CbStatusOutput.Value == 83u) inv.CountInvManuallyOff++;
                        else if (infoConverter.CbStatusOutput.Value != 0u) inv.CountInvKo++;
                        else inv.CountInvOk++;
                        // DC input power is computed as voltage times current, while AC input is
                        // accumulated both as current times voltage (PinAcVa) and as reported
                        // power (PinAcW).
                        inv.PinDc += infoConverter.CbVoltageDc.Value * infoConverter.CbCurrentDc.Value;
                        inv.Iout += infoConverter.CbCurrentOutput.Value;
                        inv.Vout += infoConverter.CbVoltageOutput.Value;
                        inv.OutPowerInW += infoConverter.CbPowerOutput.Value;
                        inv.InstalledPowerInVa += infoConverter.CbPowerNominalVoltAmpere.Value;
                        inv.InstalledPowerInW += infoConverter.CbPowerNominalWatt.Value;
                        inv.AcOutFreq += infoConverter.CbFrequencyAcOut.Value;
                        // Ends up equal to the number of converters counted in this group.
                        inv.CountOndCfg = inv.CountInvSeen;
                        inv.PinAcVa += infoConverter.CbCurrentAcIn.Value * infoConverter.CbVoltageAcIn.Value;
                        inv.PinAcW += infoConverter.CbPowerAcIn.Value;
                    }
                    if ((uint)(ulong)infoConverter.CbGroupAc.Value == groupTested)
                    {
                        acIn.CountSeen++;
                        acIn.VinAc += infoConverter.CbVoltageAcIn.Value;
                        acIn.PinAcW += infoConverter.CbPowerAcIn.Value;
                        acIn.IinAc += infoConverter.CbCurrentAcIn.Value;
                        acIn.AcInFreq += infoConverter.CbFrequencyAcIn.Value;
                    }
                    if ((uint)(ulong)infoConverter.CbGroupDc.Value == groupTested)
                    {
                        dcIn.CountSeen++;
                        // A converter counts as having AC present when its AC input voltage is
                        // above 10.
                        if (infoConverter.CbVoltageAcIn.Value > 10) dcIn.CountOkAc++;
                        dcIn.VinDc += infoConverter.CbVoltageDc.Value;
                        dcIn.IinDc += infoConverter.CbCurrentDc.Value;
                        dcIn.PinDc += infoConverter.CbPowerDc.Value;
                        dcIn.InstalledPowerInW += infoConverter.CbPowerNominalWatt.Value;
                        dcIn.OutPowerInW += infoConverter.CbPowerOutput.Value;
                    }
                }
                // isDcDc chooses whether the output totals go to DcOutGroups or AcOutGroups.
                if (!isDcDc)
                {
                    if (invGpId < AcOutGroups.Length)
                        AcOutGroups[invGpId].AcOut.UpdateFromTemp(inv);
                }
                else
                {
                    if (invGpId < DcOutGroups.Length)
                        DcOutGroups[invGpId].AcOut.UpdateFromTemp(inv);
                }
                if (invGpId < AcInGroups.Length)
                    AcInGroups[invGpId].AcIn.UpdateFromTemp(acIn);
                if (invGpId < DcInOutGroups.Length)
                    DcInOutGroups[invGpId].DcIn.UpdateFromTemp(dcIn);
            }
        }

        /// <summary>
        /// An empty WebProxy makes the requests below connect directly, without any system proxy.
        /// </summary>
        private static readonly WebProxy NoProxy = new WebProxy();

        private T RestPostInview<T>(string api, object obj) where T : HydraObject
        {
            string s = "";
            try
            {
                s = JsonConverter.Serialize(obj);
                string url = "http://" + DeviceInfoEth.IpAddress + api;
                string res = RestPost(url, s);
                if (res == null) return null;
                T o = JsonConverter.Deserialize<T>(res);
                ConnectionOk = true;
                _compasMonitoringGlobals.Debug.DebugRd.AddString("Url: " + url + "  Req: " + s + " Resp: " + res);
                return o;
            }
            catch (Exception e)
            {
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(e);
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddString("Api Request error : " + api + " content: " + s);
                ConnectionOk = false;
                return null;
            }
        }
        
        /// <summary>
        /// Exceptions are not caught here and propagate to RestPostInview. The 1000 ms timeout
        /// bounds the response wait. ContentLength is set before the request stream is opened and
        /// the body written.
        /// </summary>
        private static string RestPost(string url, string content)
        {
             HttpWebRequest r2 = (HttpWebRequest)WebRequest.Create(url);
            r2.Timeout = 1000;
            r2.ContentType = "application/json";
            r2.Accept = "application/json";
            r2.Method = "POST";
            r2.Proxy = NoProxy;
            var data = Encoding.UTF8.GetBytes(content);
            r2.ContentLength = data.Length;
            using (var s = r2.GetRequestStream())
            {
                s.Write(data, 0, data.Length);
            }

            using (HttpWebResponse power_response = (HttpWebResponse)r2.GetResponse())
            {
                var stream = power_response.GetResponseStream();
                if (stream == null)
                    return null;
                using (var powerReader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                {
                    return powerReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Returns the body text, or null when the response has no stream or the request throws.
        /// Success sets ConnectionOk and failure clears it, which feeds Init's early returns.
        /// </summary>
        private string RestGet(string api)
        {
            string url = "http://" + DeviceInfoEth.IpAddress + api;
            try
            {
                HttpWebRequest r = (HttpWebRequest)WebRequest.Create(url);
                r.Proxy = NoProxy;
                r.Timeout = 1000;
                r.Method = "GET";

                string res = null;
                using (HttpWebResponse power_response = (HttpWebResponse)r.GetResponse())
                {
                    var stream = power_response.GetResponseStream();
                    if (stream != null)
                    {
                        using (var powerReader = new System.IO.StreamReader(stream, Encoding.UTF8))
                        {
                            res = powerReader.ReadToEnd();
                            ConnectionOk = true;
                        }
                    }
                }
                return res;
            }
            catch (Exception e)
            {
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(e);
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddString(url);
                ConnectionOk = false;
                return null;
            }
        }

        /// <summary>
        /// Takes a full URL and sets no timeout, so the HttpWebRequest default applies. Every
        /// failure is swallowed into null, and ConnectionOk is not touched.
        /// </summary>
        public static T RestGet<T>(string url) where T : HydraObject
        {
            try
            {
                HttpWebRequest r = (HttpWebRequest)WebRequest.Create(url);
                r.ContentType = "application/json";
                r.Accept = "application/json";
                r.Method = "GET";
                r.Proxy = NoProxy;
                using (HttpWebResponse power_response = (HttpWebResponse)r.GetResponse())
                {
                    var stream = power_response.GetResponseStream();
                    if (stream != null)
                    {
                        using (var powerReader = new System.IO.StreamReader(stream, Encoding.UTF8))
                        {
                            string value = powerReader.ReadToEnd();
                            T o = JsonConverter.Deserialize<T>(value);
                            return o;
                        }
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Defaults: 53 V, power 12000 and peak shaving -1. GetInviewSetPoint rounds the voltage to
        /// two decimals, so 53.456 becomes 53.46, and always sets DC group 1.
        /// </summary>
        public class LiveSetPoint
        {
            public float Voltage = 53;
            public int Power = 12000;
            public int PeakShaving = -1;
            #region GET REST

            public HydraObject.InviewSetPoint GetInviewSetPoint()
            {
                return new HydraObject.InviewSetPoint
                {
                    voltage = (float)Math.Round(Voltage, 2), dcGroup = 1,
                    peakShaving = PeakShaving, power = Power
                };
            }

            #endregion
        }

        /// <summary>
        /// Numeric values equal the converter Typ codes tested in GetTypeOfSystem.
        /// </summary>
        public enum GarderaTypeOfSystem
        {
            Unknown = 0,
            Bravo = 2,
            Sierra = 3,
            DcDc = 4
        };

        /// <summary>
        /// DcDc binds the device to a new DC system converter, and Sierra or Bravo bind it to a new
        /// inverter system. Unknown returns false, for example before any MQTT update has created a
        /// converter.
        /// </summary>
        public bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {
            GarderaTypeOfSystem garderaType = GetTypeOfSystem();
            if (garderaType == GarderaTypeOfSystem.DcDc)
            {
                DCSystemConverter converter = inventoryMgr.GetNewDCSystemConverter();
                ProxyDcSystemConverterInviewGw.BindWithDcSystem(converter, this);
                return true;
            }

            if (garderaType == GarderaTypeOfSystem.Sierra || garderaType == GarderaTypeOfSystem.Bravo)
            {
                InverterSystem converter = inventoryMgr.GetNewInverterSystem();
                ProxyInverterSystemInviewGw.BindWithInverterSystem(converter, this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Always reports success and does no cleanup.
        /// </summary>
        public bool ManageRemoval()
        {
            return true;
        }
    }
}
