using System.Collections.Generic;
using ZalmeMex.Entry;
using ZalmeMex.Features.Log;

namespace ZalmeMex.OsPlatform
{
    /// <summary>
    /// The firewall of the operating system: set up once for the given interfaces (Init), then one
    /// rule per served TCP port, opened or closed (ConfigureTcpPort).
    /// </summary>
    public abstract class OsFirewall
    {
        public bool InitDone { get; protected set; }

        /// <summary>
        /// The ports opened for the served protocols, by rule name (the cybersecurity elements list
        /// them).
        /// </summary>
        public readonly Dictionary<string, uint> OpenedTcpPorts = new Dictionary<string, uint>();
        public readonly Dictionary<string, uint> OpenedUdpPorts = new Dictionary<string, uint>();

        /// <summary>
        /// The settings of the firewall beside the served ports: ping and traceroute, the secured
        /// shell, plain HTTP, and the addresses the MQTT broker accepts (where the firewall filters
        /// by address, HasFeatureFilterIp).
        /// </summary>
        public readonly EntBoolCf EntAllowPing = new EntBoolCf(true);
        public readonly EntBoolCf EntAllowSsh = new EntBoolCf(false);
        public readonly EntBoolCf EntAllowHttp = new EntBoolCf(true);
        public readonly EntStringCf EntMqttBrokerAllowedIps = new EntStringCf("");

        public virtual bool HasFeatureFilterIp()
        {
            return false;
        }

        public abstract void Init(CircularLog logger, List<string> interfaces, List<string> otherInterfaces);

        public abstract void ConfigureTcpPort(string ruleName, uint port, bool open);
    }

    /// <summary>
    /// The firewall of a platform that has none: nothing is configured, and the ports stay as
    /// the operating system has them. Platforms without a firewall return FakeOsFirewall.
    /// </summary>
    public class OsFirewallNotAvailable : OsFirewall
    {
        public static readonly OsFirewallNotAvailable FakeOsFirewall = new OsFirewallNotAvailable();

        public override void Init(CircularLog logger, List<string> interfaces, List<string> otherInterfaces)
        {
            if (logger != null)
            {
                logger.Notice("No firewall on this platform");
            }
            InitDone = true;
        }

        public override void ConfigureTcpPort(string ruleName, uint port, bool open)
        {
            lock (OpenedTcpPorts)
            {
                if (open)
                {
                    OpenedTcpPorts[ruleName] = port;
                }
                else
                {
                    OpenedTcpPorts.Remove(ruleName);
                }
            }
        }
    }
}
