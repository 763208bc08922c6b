using System.Collections.Generic;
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
        }
    }
}
