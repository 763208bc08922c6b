/*
 * Keeps the wanted network settings and writes them into the registry under Comm, the Ethernet
 * chip name and Parms. It then flushes the registry and rebinds the adapter so the settings take
 * effect. ApplyChanges runs the whole sequence: it chooses DHCP or static addressing, sets
 * LinkProbeInterval, flushes and rebinds. Setting MyNetworkMode writes speed and duplex at once,
 * but only when running on the Compact Framework. A missing registry key makes each write step do
 * nothing instead of failing.
 */
using System.Diagnostics;
using Microsoft.Win32;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using ZalmeMex.TimeLib;

namespace ZalmeMex.OperatingSystem
{
    public class NetworkConfig
    {
        private readonly CompasGlobals _compasMonitoringGlobals;
        /// <summary>
        /// Read by ApplyChanges: true selects SetDhcp, false selects SetStaticIp.
        /// </summary>
        public bool WantedDhcpEnabled;
        /// <summary>
        /// Filled with defaults by the constructor. Only SetStaticIp writes these values.
        /// </summary>
        public string WantedIpAddress,WantedSubNetMask,WantedDefaultGateway,WantedDns;
        public const string Dm90001 = "DM90001";
        public const string Ax887961 = "AX887961";

        public enum NetworkMode
        {
            Auto = 1,
            Full100M = 2,
            Half100M = 3,
            Full10M = 4,
            Half10M = 5
        };

        NetworkMode _myNetworkMode;

        public NetworkMode MyNetworkMode
        {
            get { return _myNetworkMode; }
            // Every assignment writes the registry, even when the value is unchanged. The
            // constructor sets the backing field directly, so building an instance writes nothing.
            set
            {
                _myNetworkMode = value;
                UpdateSpeedDuplexConfig();
            }
        }


        public NetworkConfig(CompasGlobals compasMonitoringGlobals)
        {
            WantedIpAddress = "192.168.45.2";
            WantedSubNetMask = "255.255.255.0";
            WantedDefaultGateway = "192.168.45.1";
            WantedDns = "192.168.45.1";
            _myNetworkMode = NetworkMode.Auto;
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }

        /// <summary>
        /// Writes the four wanted values into the TcpIp subkey and sets EnableDHCP to 0. It neither
        /// flushes nor rebinds, so the caller must do that afterwards, as ApplyChanges does.
        /// </summary>
        public void SetStaticIp()
        {
            string keyname = "\\Comm\\" + CompasStaticVars.EthChipName + "\\Parms\\TcpIp";
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyname, true);
            if(key!=null)
            {
                key.SetValue("DefaultGateway", WantedDefaultGateway);
                key.SetValue("SubNetmask", WantedSubNetMask);
                key.SetValue("IpAddress", WantedIpAddress);
                key.SetValue("DNS",WantedDns );
                key.SetValue("EnableDHCP", 0);
                key.Close();
            }
        }




        //voir http://support.microsoft.com/default.aspx?scid=KB;EN-US;q273620&

        public void UpdateSpeedDuplexConfig()
        {
            // Outside the Compact Framework this is a no-op, so the Speed and Duplex values are
            // left alone.
            if (!CompasStaticVars.IsRunningOnCf)
                return;
            string keyname = "\\Comm\\" + CompasStaticVars.EthChipName + "\\Parms";
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyname, true);
            // Speed is 100 or 10. Duplex is 1 for full duplex and 0 for half.
            if (_myNetworkMode == NetworkMode.Full100M)
            {
                if (key != null)
                {
                    key.SetValue("Speed", 100);
                    key.SetValue("Duplex", 1);
                }
            }
            else if (_myNetworkMode == NetworkMode.Full10M)
            {
                if (key != null)
                {
                    key.SetValue("Speed",10);
                    key.SetValue("Duplex", 1);
                }
            }
            else if (_myNetworkMode == NetworkMode.Half100M)
            {
                if (key != null)
                {
                    key.SetValue("Speed",100);
                    key.SetValue("Duplex", 0);
                }
            }
            else if (_myNetworkMode == NetworkMode.Half10M)
            {
                if (key != null)
                {
                    key.SetValue("Speed", 10);
                    key.SetValue("Duplex", 0);
                }
            }
            else
            {
                // Auto, or any value not listed above, deletes both values. Passing false lets a
                // missing value pass without an exception.
                if (key != null)
                {
                    key.DeleteValue("Speed", false);
                    key.DeleteValue("Duplex", false);
                }
            }
            if (key != null)
                key.Close();
            //"REGSAVE - save in flash"
            Time.RegFlushKey(0x80000002);
        }


        public void ApplyChanges()
        {
            // In any mode other than Normal, nothing is written and the adapter is not rebound.
            if (CompasStaticVars.CompasMode != CompasMode.Normal)
                return;
            if(WantedDhcpEnabled)
                SetDhcp();
            else SetStaticIp();
     
            string keyname = "\\Comm\\" + CompasStaticVars.EthChipName + "\\Parms";
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyname, true);
            if(key!=null)
                key.SetValue("LinkProbeInterval", 0);
            if (key!=null)
                key.Close();
            //"REGSAVE - save in flash"
            Time.RegFlushKey(0x80000002);
            // Runs last, after the flush, so the rebound adapter picks up the values just written.
            // It runs even when no key was found.
            UpdateLan();
        }

        static void UpdateLan()
        {
            // Starts ndisconfig and returns without waiting for it to finish.
            Process.Start("\\windows\\ndisconfig.exe", "adapter rebind " + CompasStaticVars.EthChipName);
        }

        /// <summary>
        /// Turns DHCP on and zeroes the address and mask. It leaves the gateway and DNS values as
        /// they were.
        /// </summary>
        public static void SetDhcp()
        {
            string keyname = "\\Comm\\" + CompasStaticVars.EthChipName + "\\Parms\\TcpIp";
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyname, true);
            if(key!=null)
            {
                key.SetValue("EnableDHCP", 1);
                key.SetValue("SubNetmask", "0.0.0.0");
                key.SetValue("IpAddress", "0.0.0.0");
                key.Close();
            }
        }
    }
}
