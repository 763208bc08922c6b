/*
 * Publishes the platform firewall's state and switches as elements of the site equipment, grouped
 * under Network and Firewall. The constructor builds two string entries whose delegates run ToCsv
 * over the open TCP and UDP port tables each time they are read. InitFeature then binds those
 * entries as data elements 340 and 341. It also binds the firewall's own boolean and IP-list
 * entries as config elements 350 to 353. The config elements are created only in emulation mode or
 * when the platform reports a firewall other than OsFirewallNotAvailable.FakeOsFirewall.
 */
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.Cybersecurity
{
    public class CyberSecurityMgr : CompasFeature
    {
        public EntStringDelegate EntOpenedTcp;
        public EntStringDelegate EntOpenedUdp;

        /// <summary>
        /// Looked up on every access rather than cached, so the port delegates read whichever
        /// firewall the platform reports at the moment they run.
        /// </summary>
        private OsPlatform.OsFirewall _osFirewall
        {
            get { return PlatformMgr.OsPlatformInterface.OsFirewall; }
        }

        /// <summary>
        /// Joins entries as key(value), separated by commas, in dictionary enumeration order:
        /// {"22":1, "80":2} gives "22(1),80(2)", and an empty dictionary gives an empty string.
        /// </summary>
        public string ToCsv(Dictionary<string, uint> list)
        {
            string str = "";

            foreach (KeyValuePair<string, uint> kp in list)
            {
                if (str.Length > 0)
                    str += ",";

                str += kp.Key + "(" + kp.Value + ")";
            }

            return str;
        }

        public CyberSecurityMgr(Monitoring.CompasGlobals compasGlobals)
            : base(compasGlobals, "cybersecurity", null)
        {
            InitLogger("Cybersecurity", 100);
            EntOpenedTcp = new EntStringDelegate(() => ToCsv(_osFirewall.OpenedTcpPorts));
            EntOpenedUdp = new EntStringDelegate(() => ToCsv(_osFirewall.OpenedUdpPorts));
        }

        protected override void InitFeature()
        {
            BindElements(CompasGlobals.Site);
        }

        private void BindElements(Equipments.Equipment equ)
        {
            new ElementData(equ, 340, CStrGeneric.ListeningTcpPorts.Str, CStrSite.Network, CStrGeneric.Firewall, Unit.NoneString,
                            EntOpenedTcp, RecordMode.DisabledByDefault, "");

            new ElementData(equ, 341, CStrGeneric.ListeningUdpPorts.Str, CStrSite.Network, CStrGeneric.Firewall, Unit.NoneString,
                            EntOpenedUdp, RecordMode.DisabledByDefault, "");

            if (PlatformMgr.IsEmulationMode || PlatformMgr.OsPlatformInterface.OsFirewall != OsPlatform.OsFirewallNotAvailable.FakeOsFirewall)
            {
                new ElementConfig(equ, 350, CStrGeneric.AllowIcmp.Str, CStrSite.Network, CStrGeneric.Firewall, Unit.NoneBool,
                                  _osFirewall.EntAllowPing, "Enable support for Ping and Traceroute");

                new ElementConfig(equ, 351, CStrGeneric.AllowDebugConnection.Str, CStrSite.Network, CStrGeneric.Firewall, Unit.NoneBool,
                                  _osFirewall.EntAllowSsh, "Enable Secured Shell");

                new ElementConfig(equ, 352, CStrGeneric.AllowHttp.Str, CStrSite.Network, CStrGeneric.Firewall, Unit.NoneBool,
                                  _osFirewall.EntAllowHttp, "Enable Http");

                // The MQTT source-address list is offered only when the firewall reports IP
                // filtering support, and only inside the branch above.
                if (_osFirewall.HasFeatureFilterIp())
                {
                    new ElementConfig(equ, 353, InternalStr.New("Allowed Ip Source by Mqtt Broker"), CStrSite.Network, CStrGeneric.Firewall, Unit.NoneString,
                                  _osFirewall.EntMqttBrokerAllowedIps, "Allows MQTT connections to internal broker (unsecured). Can be used to connect Inview GW, or to test python scripting from a computer. This is an advanced feature");
                }
            }
        }
    }
}
