/*
 * Keeps the wanted network settings (static IPv4 address, mask, gateway, two DNS servers, DHCP
 * flag, MTU, Ethernet speed/duplex mode and an optional secondary address) as validated config
 * entries, plus a name-keyed map of interface details that the OS platform interface fills in. The
 * Bind methods, called by an equipment, wrap these entries and live readings into numbered config,
 * data and control elements. Edits only change stored values until the apply control passes this
 * whole object to the platform's ApplyNetworkConfig. InitFeature schedules a statistics refresh
 * and serves a text listing of all interfaces. Readers go through RefreshInfoIfNecessary, which
 * asks the platform for fresh details at most once per 1500 ms, and the shared map is locked when
 * it is added to, listed, or given a primary placeholder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.TimeLib;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using System.Threading;
using ZalmeMex.Features.Authentication;
using ZalmeMex.CStr;

namespace ZalmeMex.Features.Network
{
    /// <summary>
    /// Feature for managing monitoring network interfaces.
    /// This Feature provide Configurations elements for setting:
    /// - MTU,
    /// - Speed Duplex Mode,
    /// - Ip address ConfigurationTable,
    /// - Mask ConfigurationTable,
    /// - DHCP enable bit and statistics like bytes and so on:
    /// -  bytes received,
    /// -  bytes transmitted,
    /// - MAC address.
    /// Alongside features manages statistics
    /// </summary>
    public class NetworkConfig : CompasFeature
    {

        // Enumeration of the different Ethernet modes.
        public enum NetworkMode : int
        {
            /// <summary>
            /// Values start at 1, not 0; NetworkModeDelegates converts each value to and from a
            /// text such as full_100M, and MyNetworkMode passes a newly set value to the platform.
            /// </summary>
            Auto = 1,
            Full100M = 2,
            Half100M = 3,
            Full10M = 4,
            Half10M = 5,
        }

        #region Names

        // defaults
        public readonly EntBoolCf WantedDhcpEnabled;
        /// <summary>
        /// Defaults for the wanted static settings: the constructor uses them as the entries'
        /// initial values, and BindCf1T5 shows them as help ranges.
        /// </summary>
        public static InternalStr StrDefaultIpAddress = InternalStr.New("192.168.45.2");
        public static InternalStr StrDefaultSubnetMask = InternalStr.New("255.255.255.0");
        public static InternalStr StrDefaultGateway = InternalStr.New("192.168.45.1");
        public static InternalStr StrDefaultDns = InternalStr.New("192.168.45.1");
        /// <summary>
        /// Keyed by interface name; Dictionary.Add throws on a name that is already present, so
        /// each name can be added only once.
        /// </summary>
        public readonly Dictionary<string, NetworkInterfaceInfo> NetworkInterfaces = new Dictionary<string, NetworkInterfaceInfo>();
        /// <summary>
        /// Looked up only on the first read of NetworkInterfaceInfoPrimary; after that the cached
        /// object is used and a new name here has no effect.
        /// </summary>
        public string NetworkInterfaceEthPrimaryName = "eth0";
        /// <summary>
        /// Null until NetworkInterfaceInfoPrimary is first read, then fixed for the life of this
        /// object.
        /// </summary>
        private NetworkInterfaceInfo _networkInterfaceInfoPrimary; // Primary configuration for ethernet
        // ConfigurationTable

        public EntStringCfWithTriggerAndValidation EntWantedIpAddress;
        public EntStringCfWithTriggerAndValidation EntWantedSubNetMask;
        public EntStringCfWithTriggerAndValidation EntWantedGateway;
        public EntStringCfWithTriggerAndValidation EntWantedDns1;
        public EntStringCfWithTriggerAndValidation EntWantedDns2;

       
        /// <summary>
        /// When false, both secondary-IP bind methods return at once and the secondary elements
        /// stay null.
        /// </summary>
        public bool SecondaryIpSupported = true;
        /// <summary>
        /// Created without a change handler; BindCf215To219ForSecondaryIp assigns OnChange later.
        /// </summary>
        public readonly EntBoolCf EnableSecondIp = new EntBoolCf(false, (DelOnChange)null);
        /// <summary>
        /// Plain strings that change only through the validated setters of config elements 216 and
        /// 217.
        /// </summary>
        public string SecondWantedIpAddress = "10.200.200.100";
        public string SecondWantedSubNetMask = "255.255.255.0";


        // Ethernet Mode
        private NetworkMode _myNetworkMode = NetworkMode.Auto;
        // MTU Value Store.
        private int _mtuValue = -1;
        /// <summary>
        /// Reads go through MtuGet and writes through SetMtu, so the text form and the int field
        /// stay in step.
        /// </summary>
        public readonly EntStringCfDelegates Mtu;

        public bool WaitForWanMgr;
        /// <summary>
        /// Null until the first refresh, so the first call to RefreshInfoIfNecessary always queries
        /// the platform.
        /// </summary>
        private WaitForTicks _waitTimeOut;

        #endregion

        #region Elements

        // ConfigurationTable
        public ElementConfig DhcpEnabled; // Config Table.
        /// <summary>
        /// Config elements are created by the Bind methods and stay null until the matching method
        /// runs.
        /// </summary>
        public ElementConfig IpAddress; // Config Table.
        public ElementConfig SubnetMask; // Config Table.
        public ElementConfig DefaultGateway; // Config Table.
        public ElementConfig Dns1;
        public ElementConfig Dns2;
        /// <summary>
        /// Created only when SecondaryIpSupported is true; the EnableSecondIp handler checks two of
        /// these for null before using them.
        /// </summary>
        public ElementConfig SecondIpEnabled;
        public ElementConfig SecondIpAddress;
        public ElementConfig SecondSubnetMask;

        // Metrology
        // Mac Address.
        public ElementData EdMacAddress;

        // Secondary Ip address.
        private ElementData _ed215SecondaryCurrentIpAddress; // Metro : 215
        private ElementData _ed216SecondaryCurrentIpMask; // Metro : 216

        // Command
        public ElementControl ApplyNetwork;

        #endregion

        // Constructors

        public NetworkConfig(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals, "Network Config", null)
        {
            // Each entry starts at its default and validates new text through a pre-check delegate
            // that returns Ok or BadArgument.
            EntWantedIpAddress = new EntStringCfWithTriggerAndValidation(StrDefaultIpAddress.ValueString, null).WithPreCheck(new DelPreCheck<string>(CheckIpV4));
            EntWantedSubNetMask = new EntStringCfWithTriggerAndValidation(StrDefaultSubnetMask.ValueString, null).WithPreCheck(new DelPreCheck<string>(CheckNetMask));
            EntWantedGateway = new EntStringCfWithTriggerAndValidation(StrDefaultGateway.ValueString, null).WithPreCheck(new DelPreCheck<string>(CheckIpv4OrEmpty));
            EntWantedDns1 = new EntStringCfWithTriggerAndValidation(StrDefaultDns.ValueString, null).WithPreCheck(new DelPreCheck<string>(CheckIpV4));
            // DNS2 starts empty, which CheckIpv4OrEmpty accepts.
            EntWantedDns2 = new EntStringCfWithTriggerAndValidation("", null).WithPreCheck(new DelPreCheck<string>(CheckIpv4OrEmpty));
            WantedDhcpEnabled = new EntBoolCf(false);
            // Built here because it binds instance methods; a set of "AUTO" stores -1 and a get
            // returns "auto".
            Mtu = new EntStringCfDelegates(MtuGet, SetMtu);
        }

        public override string FeatureDescription()
        {
            return "Implement generic monitoring network interfaces management";
        }

        /// <summary>
        /// Uses the same lock as the listing page and the primary lookup. If
        /// NetworkInterfaceInfoPrimary has already added a placeholder under this name, Add throws.
        /// </summary>
        public void AddNetworkInterface(string name, NetworkInterfaceInfo networkInterfaceInfo)
        {
            lock (NetworkInterfaces)
            {
                NetworkInterfaces.Add(name, networkInterfaceInfo);
            }
        }

        // Meth
        public ZalmeMex.Elements.SomeEnum.SetValueCode CheckNetMask(string mask)
        {
            // Turns the boolean helper result into the SetValueCode that pre-checks and setters
            // return.
            if (ZalmeMex.Elements.SomeFunctions.CheckNetmask(mask))
            {
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        public ZalmeMex.Elements.SomeEnum.SetValueCode CheckIpV4(string ip)
        {
            if (ZalmeMex.Elements.SomeFunctions.CheckIp(ip))
            {
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        public ZalmeMex.Elements.SomeEnum.SetValueCode CheckIpv4OrEmpty(string value)
        {
            // An empty string clears the optional gateway or DNS2. A null value is not equal to ""
            // and goes on to CheckIp.
            if(value == "")
            {
                return SomeEnum.SetValueCode.Ok;
            }
            if (ZalmeMex.Elements.SomeFunctions.CheckIp(value))
            {
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        // Feature Init
        protected override void InitFeature()
        {
            // Statistics come from the scheduled RefreshEthStats, passed 10000 on the slow
            // scheduler; interface details come from RefreshInfoIfNecessary. The text listing is
            // admin-only.
            CompasGlobals.ScheduledFunctionsSlow.RegisterScheduledFunction("Network Stat", RefreshEthStats , 10000);
            AddRoute(HttpRoute.Get("", "interfaces.txt", AuthLevel.Admin), ProcessGetNetwork);
        }

        private void RefreshEthStats()
        {
            // With no platform interface set, nothing is refreshed and the statistics readers keep
            // returning their old values or 0.
            if (ZalmeMex.Features.Platform.PlatformMgr.OsPlatformInterface != null)
            {
                ZalmeMex.Features.Platform.PlatformMgr.OsPlatformInterface.EthernetRefreshStatistics(this);
            }
        }

        // Gets / Sets

        /// <summary>
        /// Config table StdCfW Mode
        /// </summary>
        public NetworkMode MyNetworkMode
        {
            get => _myNetworkMode;
            // The mode is stored before the platform call. If that call throws, for example
            // because no platform interface is set, the exception is swallowed and the stored mode
            // stays changed.
            set
            {
                _myNetworkMode = value;
                try
                {
                    ZalmeMex.Features.Platform.PlatformMgr.OsPlatformInterface.UpdateSpeedDuplexConfig(_myNetworkMode);
                }
                catch { } // ignore
            }
        }

        /// <summary>
        /// Config table StdCfW MTU
        /// </summary>
        public int MtuAsInt => _mtuValue;

        /// <summary>
        /// Accepts "auto" in any case, which stores -1, or an integer from 68 to int.MaxValue. For
        /// example, "1500" stores 1500, while "60" returns InvalidData and leaves the old value. A
        /// null value throws from ToUpper.
        /// </summary>
        private SomeEnum.SetValueCode SetMtu(string val)
        {
            if (val.ToUpper() == "AUTO")
            {
                _mtuValue = -1;
            }
            else
            {
                int result = 0;
                if (SomeFunctions.TryParseAndWriteInt(val, ref result, false, 68, int.MaxValue) == false )
                {
                    return SomeEnum.SetValueCode.InvalidData;
                }

                _mtuValue = result;
            }
            return SomeEnum.SetValueCode.Ok;
        }

        private string MtuGet()
        {
            // Inverse of SetMtu: -1 gives "auto" and 1500 gives "1500", formatted with the
            // invariant culture so the digits do not depend on the locale.
            return _mtuValue == -1 ? "auto" : _mtuValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// False only on the Vf50 board; BindCf1To9 then creates no Ethernet-mode element 9.
        /// </summary>
        public bool SupportNetworkModeConfiguration => ZalmeMex.Features.Platform.PlatformMgr.TheSomBoard != SomBoard.Vf50;

        /// <summary>
        /// Each read builds a new delegate pair. The getter writes an uppercase M (full_100M) and
        /// the setter lowercases its input, so a value read back is accepted again. Unknown text
        /// returns BadArgument and leaves the mode unchanged, and a mode outside the enum reads as
        /// "ERROR".
        /// </summary>
        public EntStringCfDelegates NetworkModeDelegates => new EntStringCfDelegates(
            delegate { switch (MyNetworkMode) {
                case NetworkMode.Auto:{ return "auto";}
                case NetworkMode.Full100M:{ return "full_100M";}
                case NetworkMode.Full10M:{ return "full_10M";}
                case NetworkMode.Half100M:{ return "half_100M";}
                case NetworkMode.Half10M:{ return "half_10M";}
                default :{return "ERROR";}
            }},
            delegate(string value)
            {
                switch (value.ToLower())
                {
                           case "auto": { MyNetworkMode = NetworkMode.Auto; return SomeEnum.SetValueCode.Ok;}
                           case "full_100m" : { MyNetworkMode = NetworkMode.Full100M; return SomeEnum.SetValueCode.Ok; }
                           case "full_10m" :{ MyNetworkMode = NetworkMode.Full10M; return SomeEnum.SetValueCode.Ok;}
                           case "half_100m" :{ MyNetworkMode = NetworkMode.Half100M; return SomeEnum.SetValueCode.Ok;}
                           case "half_10m" :{ MyNetworkMode = NetworkMode.Half10M; return SomeEnum.SetValueCode.Ok;}
                }
                return SomeEnum.SetValueCode.BadArgument;
            });

        // WebPage
        private void ProcessGetNetwork(HttpReq req)
        {
            // Refresh Info from OS.
            RefreshInfoIfNecessary();

            // Create StringBuilder
            StringBuilder strb = new StringBuilder();

            // Enumerate interfaces
            NetworkInterfaceInfo nic;

            // The lock keeps AddNetworkInterface and the primary placeholder from changing the
            // dictionary during the foreach, which would throw.
            lock (NetworkInterfaces)
            {
                foreach (KeyValuePair<string, ZalmeMex.Features.Network.NetworkInterfaceInfo> kvp in NetworkInterfaces)
                {
                    // Each interface gets a "-= name =-" header, then one CRLF line per field and
                    // a blank line after it.
                    strb.Append("-= " + kvp.Key + " =-\r\n");
                    // Obtain infos about the NetworkInterface
                    nic = kvp.Value;

                    // Display all parameters
                    AppendTabular(strb, "Description", nic.Description);
                    AppendTabular(strb, "Status", nic.OperationalStatus);
                    AppendTabular(strb, "Type", nic.InterfaceType);
                    AppendTabular(strb, "Speed", nic.Speed.ToString());
                    AppendTabular(strb, "MAC", nic.MacBytesAsString());
                    AppendTabular(strb, "Ipv4 Address", nic.Ipv4Address);
                    AppendTabular(strb, "Ipv4 Mask", nic.Ipv4Mask);
                    AppendTabular(strb, "Ipv6 Address", nic.Ipv6SiteLocalAddress);

                    // Statistics can still be null, for example before the first statistics
                    // refresh; the two byte rows are then left out.
                    if (nic.Ipv4Statistics != null)
                    {
                        AppendTabular(strb, "Bytes RX", nic.Ipv4Statistics.BytesReceived.ToString());
                        AppendTabular(strb, "Bytes TX", nic.Ipv4Statistics.BytesSent.ToString());
                    }

                    strb.Append("\r\n");
                }
            }
            req.TheResponse.ContentStrb = strb;
        }

        // Append to the Page
        private void AppendTabular(StringBuilder strb, string label, string value)
        {
            // The label is padded to 20 characters, so "MAC" gets 17 spaces before its value and
            // the values line up.
            strb.Append(label.PadRight(20) + value + "\r\n");
        }

        // Interface Getters
        public string GetIpv4Address(string iface)
        {
            // The refresh is rate-limited; the lookup runs without the lock, and an unknown
            // interface name gives "".
            RefreshInfoIfNecessary();

            if (NetworkInterfaces.ContainsKey(iface))
            {
                return NetworkInterfaces[iface].Ipv4Address;
            }
            return "";
        }

        public string GetIpv6SiteLocalAddress(string iface)
        {
            RefreshInfoIfNecessary();

            if (NetworkInterfaces.ContainsKey(iface))
            {
                return NetworkInterfaces[iface].Ipv6SiteLocalAddress;
            }
            return "";
        }

        public string GetIpv6LinkLocalAddress(string iface)
        {
            RefreshInfoIfNecessary();

            if (NetworkInterfaces.ContainsKey(iface))
            {
                return NetworkInterfaces[iface].Ipv6LinkLocalAddress;
            }
            return "";
        }


        /// <summary>
        /// Write Actual Values off DhcpEnabled, StaticIpAddress, StaticSubnetMask to Operating System.
        /// </summary>
        /// <returns></returns>
        public bool ApplyChanges()
        {
            // The platform reads the wanted values from this object. Any exception, including a
            // null platform interface, is logged and reported as false, which the apply control
            // turns into CommandError.
            try
            {
                ZalmeMex.Features.Platform.PlatformMgr.OsPlatformInterface.ApplyNetworkConfig(this);
                return true;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return false;
            }
        }

        #region OS Network Monitor

        // Mac string
        public string MacAddressString
        {
            get
            {
                // In the emulator the MAC is built from the 32-bit emulation id, high byte first,
                // each byte as two uppercase hex digits after a prefix chosen by FromArmada. For
                // example, id 0x01020304 gives AB-CD-01-02-03-04. The & 0xFF mask keeps each byte
                // in range even for a negative id.
                if (PlatformMgr.CompasMode == CompasMode.PcEmulator)
                {
                    // Mac address looks like uniqueNetworkId of CompasClient plus a prefix.
                    int systemIdVal = (int)CompasGlobals.SiteEmulator.UniqueIdForEmulation;

                    string strPrefix = "AB-CD-";
                    if (CompasGlobals.SiteEmulator.FromArmada == false)
                    {
                        strPrefix = "BC-DE-";
                    }

                    return strPrefix + ((systemIdVal >> 24) & 0xFF).ToString("X2") + "-" +
                           ((systemIdVal >> 16) & 0xFF).ToString("X2") + "-" +
                           ((systemIdVal >> 8) & 0xFF).ToString("X2") + "-" + ((systemIdVal & 0xFF).ToString("X2"));
                }
                else
                {
                    // On a real platform the MAC comes from the primary interface, which may be
                    // the empty placeholder if the primary was never added.
                    return NetworkInterfaceInfoPrimary.MyMacBytesAsString;
                }
            }
        }

        public NetworkInterfaceInfo NetworkInterfaceInfoPrimary
        {
            get
            {
                // Local pointer, shortcut
                if (_networkInterfaceInfoPrimary == null)
                {
                    // On the first read the primary name is looked up under the lock. If it is
                    // missing, a placeholder is created and added, so this getter never returns
                    // null and later lookups by that name find the same object.
                    lock (NetworkInterfaces)
                    {
                        // Check for PRIMARY
                        if (NetworkInterfaces.ContainsKey(NetworkInterfaceEthPrimaryName))
                        {
                            _networkInterfaceInfoPrimary = NetworkInterfaces[NetworkInterfaceEthPrimaryName];
                        }
                        else
                        {
                            // Not found, may be always true, but lets make a fault tolerant not exception code.
                            _networkInterfaceInfoPrimary = new NetworkInterfaceInfo(this, NetworkInterfaceEthPrimaryName);
                            NetworkInterfaces.Add(NetworkInterfaceEthPrimaryName, _networkInterfaceInfoPrimary);
                        }
                    }

                }
                return _networkInterfaceInfoPrimary;

            }
        }



        public void RefreshInfoIfNecessary()
        {
            try
            {
                if (ZalmeMex.Features.Platform.PlatformMgr.OsPlatformInterface != null)
                {
                    // Queries the platform when no timer exists yet or it has expired, then starts
                    // a new 1500 ms timer. If EthernetRefreshInfos throws, the timer is not
                    // restarted, so the next call retries.
                    if (_waitTimeOut == null || _waitTimeOut.TimeIsUp)
                    {
                        ZalmeMex.Features.Platform.PlatformMgr.OsPlatformInterface.EthernetRefreshInfos(this);
                        _waitTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(1500));
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only logged; callers go on with the interface data they already
                // have.
                CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            }
        }


        #endregion

        #region Init

        // These 5 Method are called only by the Equipment Site, in order to init Element and Config Table
        // Config Table 1 to 5
        // Only needs to be bind once if there are two IP interfaces.
        public void BindCf1T5(Equipment bindedEqu)
        {
            // Static Dhcp Enabled
            DhcpEnabled = new ElementConfig(bindedEqu, anid: 1, // Index 1
                    aName: CStrSite.DhcpEnabled, // DhcpEnabled
                    agroup: CStrSite.Network, // Network
                    asubgroup: null, aunit: Unit.None, // None
                    iconfig: WantedDhcpEnabled, // 0 -> False_1 -> True
                    ahelp:
                    "The monitoring will try to get an IP with the DHCP protocol if this parameter is set to True. By default, this parameter is set to False."
                ); // Help
            IpAddress = new ElementConfig(bindedEqu, anid: 2, // Index 2
                aName: CStrSite.IpAddressIfStatic, // IpAddressIfStatic
                agroup: CStrSite.Network, // Network
                asubgroup: null, aunit: Unit.None, // None
                iconfig: EntWantedIpAddress, // StaticIpAddress
                ahelp: "The static IP address of the monitoring. This configuration parameter is not used if the DHCP is enabled. The default IP is " + StrDefaultIpAddress +
                ".") // Help
            {
                HelpRange = StrDefaultIpAddress
            }; // Help Range
            SubnetMask = new ElementConfig(bindedEqu, anid: 3, // Index 3
                    aName: CStrSite.SubnetMaskIfStatic, // SubnetMaskIfStatic
                    agroup: CStrSite.Network, // Network
                    asubgroup: null, aunit: Unit.None, // None
                    iconfig: EntWantedSubNetMask, // StaticSubnetMask
                    ahelp: "The static Subnet Mask of the monitoring. This configuration parameter is not used if the DHCP is enabled. The default mask is " + StrDefaultSubnetMask + ".")
            {
                HelpRange = StrDefaultSubnetMask
            }; // Help Range
            DefaultGateway = new ElementConfig(bindedEqu, anid: 4, // Index 4
                    aName: CStrSite.DefaultGatewayIfStatic, // DefaultGatewayIfStatic
                    agroup: CStrSite.Network, // Network
                    asubgroup: null, aunit: Unit.None, // None
                    iconfig: EntWantedGateway, // StaticDefaultGateway
                    ahelp:
                    "The static Default Gateway of the monitoring. This configuration parameter is not used if DHCP is enabled. This is only useful if the monitoring have to use a gateway, this is generally not necessary.")
            {
                HelpRange = StrDefaultGateway
            }; // Help Range among

            // Same arguments as the named form above, given in order: id 5, name, group, no
            // subgroup, unit, entry, help.
            Dns1 = new ElementConfig(bindedEqu, 5u, CStrSite.DnsIfStatic, CStrSite.Network, null, Unit.None, EntWantedDns1,
            "The static DNS of the monitoring. This configuration parameter is used to resolve URI and server name. This is not necessary if you are using only IP address as target server.")
            { HelpRange = StrDefaultDns };
        }

        public void BindCf6(Equipment bindedEqu)
        {
            // Binds the optional second DNS as config id 6, separate from ids 1 to 5.
            Dns2 = new ElementConfig(bindedEqu, 6u, CStrSite.Dns2IfStatic, CStrSite.Network, null, Unit.None, EntWantedDns2,
            "The secondary static DNS of the monitoring. This configuration parameter is used to resolve URI and server name.")
            {
                HelpRange = StrDefaultDns
            };
        }
        public void BindCf1To9(Equipment bindedEqu)
        {
            // Binds ids 1 to 5, then id 8 for MTU and id 9 for Ethernet mode when the board
            // supports it; it binds nothing for ids 6 or 7, and it keeps no field for elements 8
            // or 9.
            BindCf1T5(bindedEqu);

            new ElementConfig(bindedEqu, 8u, CStrSite.MaximumTransmissionUnit,
                CStrSite.Network, null, Unit.None, Mtu, "Specifies the TCP/IP MTU for the network interface");

            if (SupportNetworkModeConfiguration)
            {
                ElementConfig cfEthMode = new ElementConfig(bindedEqu, 9u, CStrSite.EthernetMode,
                    CStrSite.Network, null, Unit.None, NetworkModeDelegates,
                    "You can choose the ethernet network mode if needed. By default this option is set to automatic.");
                // Offers the mode choices; the setter accepts their texts in any letter case.
                cfEthMode.GetArrayOfChoices = ArraysOfChoices.EthernetMode;
            }
        }

        /// <summary>
        /// Binds data ids 1 to 3, plus 5 and 6 when ipv6 is true. Each lambda reads the primary
        /// interface at read time, so binding before the primary is added creates a placeholder on
        /// the first read. Only the IPv4 address is on the dashboard by default.
        /// </summary>
        public void BindDa1To7(Equipment bindedEqu, bool ipv6)
        {
            //  IP
            _ = new ElementData(bindedEqu, 1, CStrSite.Ipv4Address, CStrSite.Network,
                        null, Unit.NoneString,
                        () => NetworkInterfaceInfoPrimary.MyIp,
                        () => 0, RecordMode.DisabledByDefault, "This is the actual IP address of the Compas platform. If the Ethernet cable is not correctly connected, the address will be 0.0.0.0.")
            { InDashboardDefault = true }; // 1 -> IP Address RO
            //  Mask
            _ = new ElementData(bindedEqu, 2, CStrSite.Ipv4Mask, CStrSite.Network,
                        null, Unit.NoneString,
                        () => NetworkInterfaceInfoPrimary.MyMask,
                        () => 0, RecordMode.DisabledByDefault,
                        "This is the actual Network Mask of the Compas platform.");

            //  MAC
            EdMacAddress = new ElementData(bindedEqu, 3, CStrSite.MacAddress, CStrSite.Network,
                        null, Unit.NoneString,
                        () => MacAddressString,
                        () => 0, RecordMode.DisabledByDefault,
                        "This is the MAC address of IP interface.");

            if (ipv6)
            {
                _ = new ElementData(bindedEqu, 5, CStrSite.Ipv6SiteLocalAddress, CStrSite.Network,
                            null, Unit.NoneString,
                            () => NetworkInterfaceInfoPrimary.MyIpV6SiteLocalAddress,
                            () => 0, RecordMode.DisabledByDefault, "") { InDashboardDefault = false }; // IP Address RO

                _ = new ElementData(bindedEqu, 6, CStrSite.Ipv6LinkLocalAddress, CStrSite.Network,
                            null, Unit.NoneString,
                            () => NetworkInterfaceInfoPrimary.MyIpV6LinkLocalAddress,
                            () => 0, RecordMode.DisabledByDefault, "") { InDashboardDefault = false }; // IP Address RO
            }
        }


        /// <summary>
        /// Gives 0 until statistics exist; the megabyte value comes from the statistics object.
        /// </summary>
        private float StatPrimaryEthRx()
        {
            if (NetworkInterfaceInfoPrimary == null ||
                NetworkInterfaceInfoPrimary.Ipv4Statistics == null) return 0;
            return NetworkInterfaceInfoPrimary.Ipv4Statistics.BytesReceivedMb;
        }

        private float StatPrimaryEthTx()
        {
            if (NetworkInterfaceInfoPrimary == null ||
                NetworkInterfaceInfoPrimary.Ipv4Statistics == null) return 0;
            return NetworkInterfaceInfoPrimary.Ipv4Statistics.BytesSentMb;
        }

        /// <summary>
        /// Binds only data ids 15 and 16, as two-decimal floats in megabytes read through the
        /// primary-interface helpers.
        /// </summary>
        public void BindDa15To20(Equipment bindedEqu)
        {
            EntFloatDel entR = new EntFloatDel(StatPrimaryEthRx, "F2");
            EntFloatDel entT = new EntFloatDel(StatPrimaryEthTx, "F2");

            new ElementData(bindedEqu, 15, InternalStr.New("Megabytes Received"),
                CStrSite.Network, null, Unit.MegaByte, entR, RecordMode.DisabledByDefault, "");
            new ElementData(bindedEqu, 16, InternalStr.New("Megabytes Sent"),
                CStrSite.Network, null, Unit.MegaByte, entT, RecordMode.DisabledByDefault, "");
        }

        /// <summary>
        /// Creates data ids 215 and 216 disabled. This must run before
        /// BindCf215To219ForSecondaryIp, whose change handler, invoked at its end, sets Disabled on
        /// both without a null check once the secondary config elements exist.
        /// </summary>
        public void BindeDa215To216ForSecondaryIp(Equipment bindedEqu)
        {
            if (SecondaryIpSupported == false) { return; }

            _ed215SecondaryCurrentIpAddress = new ElementData(bindedEqu,
                 215,
                 CStrSite.Ipv4SecondaryIpAddress,
                 CStrSite.Network,
                 null, Unit.NoneString,
                 delegate () { return NetworkInterfaceInfoPrimary.MyIp2; },
                 delegate () { return 0; },
                RecordMode.DisabledByDefault,
                 "This is the actual secondary IP address of the Compas platform. If the Ethernet cable is not correctly connected, the address will be 0.0.0.0.")
            { Disabled = true };

            _ed216SecondaryCurrentIpMask = new ElementData(bindedEqu,
                 216,
                 CStrSite.Ipv4SecondaryMask,
                 CStrSite.Network,
                 null, Unit.NoneString,
                 delegate () { return NetworkInterfaceInfoPrimary.MyMask2; },
                 delegate () { return 0; },
                RecordMode.DisabledByDefault,
                 "This is the actual secondary network Mask.")
            { Disabled = true };
        }


        /// <summary>
        /// Binds config ids 215 to 217. ImpactOtherElements is set on the enable flag because
        /// changing it enables or disables other elements.
        /// </summary>
        public void BindCf215To219ForSecondaryIp(Equipment bindedEqu)
        {
            if (SecondaryIpSupported == false) { return; }

            // Static Secondary Dhcp Enabled
            SecondIpEnabled = new ElementConfig(bindedEqu, anid: 215, // Index 215
                aName: CStrSite.SecondaryIpAddressEnabled, // StaticSecondIp
                agroup: CStrSite.Network, // Network
                asubgroup: null, aunit: Unit.None, // None
                iconfig: EnableSecondIp, // 0 -> False_1 -> True
                ahelp: "The monitoring will try to get an IP with the DHCP protocol if this parameter is set to True. By default, this parameter is set to False.") // Help
            { ImpactOtherElements = true }; // Will catch config change

            // OnChange Handler. Set all static ConfigurationTable to disable.
            EnableSecondIp.OnChange = delegate
            {
                // Disabled follows the inverse of the flag. For example, flag false sets Disabled
                // = true on config 216 and 217 and on data 215 and 216, and flag true re-enables
                // all four.
                if (SecondIpAddress != null && SecondSubnetMask != null)
                {
                    bool disable = !EnableSecondIp.Value;
                    SecondIpAddress.Disabled = disable;
                    SecondSubnetMask.Disabled = disable;

                    _ed215SecondaryCurrentIpAddress.Disabled = disable;
                    _ed216SecondaryCurrentIpMask.Disabled = disable;
                }
            };

            SecondIpAddress = new ElementConfig(bindedEqu, anid: 216, // Index 216
                aName: CStrSite.SecondaryIpAddress, // SecondaryIpIfStatic
                agroup: CStrSite.Network, // Network
                asubgroup: null, aunit: Unit.None, // None
                gd: delegate { return SecondWantedIpAddress; },
                sd: delegate (string value)
                {
                    // Stores the value only if it is a valid IP; otherwise it returns BadArgument
                    // and keeps the old string. Nothing reaches the OS until the apply control
                    // runs.
                    if (ZalmeMex.Elements.SomeFunctions.CheckIp(value))
                    {
                        SecondWantedIpAddress = value;
                        return SomeEnum.SetValueCode.Ok;
                    }
                    return SomeEnum.SetValueCode.BadArgument;
                },
                ahelp: "The second static IP address of the monitoring. This configuration parameter is not used if the DHCP is enabled. The default IP is 10.200.200.100",
                ahelpRange: "10.200.200.100")

            { Disabled = true }; // Config Table
            SecondSubnetMask = new ElementConfig(bindedEqu, anid: 217, // Index 217
                aName: CStrSite.SecondarySubnetMask, // SecondarySubnetMask
                agroup: CStrSite.Network, // Network
                asubgroup: null, aunit: Unit.None, // None
                gd: delegate { return SecondWantedSubNetMask; },
                sd: delegate (string value)
                {
                    // The same pattern as the address setter, using the netmask check instead.
                    if (ZalmeMex.Elements.SomeFunctions.CheckNetmask(value))
                    {
                        SecondWantedSubNetMask = value;
                        return SomeEnum.SetValueCode.Ok;
                    }
                    return SomeEnum.SetValueCode.BadArgument;
                },
                ahelp: "The static Subnet Mask of the monitoring. This configuration parameter is not used if the DHCP is enabled. The default mask is 255.255.255.0.",
                ahelpRange: "255.255.255.0")

            { Disabled = true }; // Config Table

            // Runs the handler once so the new elements, created disabled, match the current flag
            // value.
            EnableSecondIp.OnChange.Invoke();
        }
              
        public void BindCt6(Equipment bindedEqu)
        {
            // Control id 6. The delegate ignores the written text and calls ApplyChanges,
            // reporting CommandExecuting on success and CommandError on failure.
            ApplyNetwork = bindedEqu.ElementControl(6, // Index = 6
                    CStrSite.ApplyNetworkConfiguration, // ApplyNetworkConfiguration
                    CStrSite.Network, // Network
                    null, // None
                    delegate(string value) { return  ApplyChanges() ? SomeEnum.SetValueCode.CommandExecuting : SomeEnum.SetValueCode.CommandError; }, "Writing a '1' to this control element will reconfigure the ethernet according to the Network Configuration. If you change the IP address in the config table without using this command after, the configuration is not applied.",
                    null); // Help
        }

        /// <summary>
        /// Input stat
        /// </summary>
        /// <param name="iface"></param>
        /// <returns></returns>
        public float StatEthRxMb(string iface)
        {
            // Reads without the lock or a refresh of its own; it returns 0 for an unknown
            // interface or missing statistics.
            if (NetworkInterfaces.ContainsKey(iface) == false) return 0;
            NetworkInterfaceInfo nif = NetworkInterfaces[iface];
            if (nif.Ipv4Statistics == null) return 0;
            return nif.Ipv4Statistics.BytesReceivedMb;
        }

        /// <summary>
        /// Output stat
        /// </summary>
        /// <param name="iface"></param>
        /// <returns></returns>
        public float StatEthTxMb(string iface)
        {
            // Same lookup as StatEthRxMb, but returns the megabytes sent.
            if (NetworkInterfaces.ContainsKey(iface) == false) return 0;
            NetworkInterfaceInfo nif = NetworkInterfaces[iface];
            if (nif.Ipv4Statistics == null) return 0;
            return nif.Ipv4Statistics.BytesSentMb;
        }

        #endregion

    }
}
