using System;
using System.Collections.Generic;
using ZalmeMex.Authentication;
using ZalmeMex.Can;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// The proxy of the controller's own site (Site.ProxyS): the user description of the site
    /// (name, address, GPS position), the controller's CPU and memory use, the reboot request, the
    /// CAN bus addressing alarm, the CAN node definition and the major/minor status LEDs.
    /// The remote sites copy their address from it (ProxyRemoteSite.CopyPartOfAddressFromSite); the site
    /// description (name, address, GPS position, short description) is the remote site's one.
    /// </summary>
    public class ProxySite : ProxyRemoteSite
    {
        public Site MySite;

        /// <summary>
        /// Set when a configuration change only takes effect after a restart of the monitoring;
        /// raises the alarm "Monitoring Reboot Required".
        /// </summary>
        public bool MustReboot;

        /// <summary>
        /// The CPU load in percent, pushed by the physical CAN channel from its driver statistics.
        /// </summary>
        public float CpuUsage;

        public ElementAlarm EaCANBusAddressingError;
        public ElementConfig EcNodeDefinition;

        /// <summary>
        /// Toggled on every SetLedAndStatus call: the low bit of the status blinks on top of the
        /// severity bits.
        /// </summary>
        private bool _lastValueStatus = true;

        private const int MemoryAverageWindowMs = 60000;
        private readonly Queue<KeyValuePair<int, float>> _memorySamples = new Queue<KeyValuePair<int, float>>();

        /// <summary>
        /// Links both ways, so the site reaches its proxy through ProxyS.
        /// </summary>
        public ProxySite(Site site) : base(site)
        {
            MySite = site;
            MySite.ProxyS = this;
        }

        /// <summary>
        /// Marks the site and its energy system present (the controller itself: no device links them again after
        /// DeviceInventory.LoadInventory has loaded them absent), takes one sample of the memory used by the
        /// monitoring (in units of 1000 bytes) and drops the samples older than one minute.
        /// </summary>
        public override void RefreshSlow()
        {
            MySite.Present = true;
            MySite.EnergySystem1.Present = true;
            int now = Environment.TickCount;
            lock (_memorySamples)
            {
                _memorySamples.Enqueue(new KeyValuePair<int, float>(now, GC.GetTotalMemory(false) / 1000f));
                while (_memorySamples.Count > 0 && now - _memorySamples.Peek().Key > MemoryAverageWindowMs)
                {
                    _memorySamples.Dequeue();
                }
            }
        }

        /// <summary>
        /// The average of the memory samples of the last minute, in units of 1000 bytes; -1 while
        /// no sample was taken.
        /// </summary>
        public float GetLastMinuteMemoryUsageAverage()
        {
            lock (_memorySamples)
            {
                if (_memorySamples.Count == 0)
                {
                    return -1f;
                }

                float sum = 0f;
                foreach (KeyValuePair<int, float> sample in _memorySamples)
                {
                    sum += sample.Value;
                }

                return sum / _memorySamples.Count;
            }
        }

        /// <summary>
        /// Sends the alarm state of the site to the major/minor status output of the CAN channel:
        /// bit 1 for a major or critical alarm, bit 2 for a minor one, bit 0 set on every other
        /// call (blinking). Nothing is sent outside the controller itself (Normal mode).
        /// </summary>
        public void SetLedAndStatus()
        {
            SomeEnum.SeverityType severity = MySite.MyAlarmSeverityType;

            byte val = 0;
            if (severity == SomeEnum.SeverityType.Major || severity == SomeEnum.SeverityType.Critical)
            {
                val += 2;
            }
            else if (severity == SomeEnum.SeverityType.Minor)
            {
                val += 4;
            }

            if (CompasStaticVars.CompasMode == CompasMode.Normal && BindedEqu.CompasMonitoringGlobals.PhysicalCANChannels.Count > 0)
            {
                PhysicalCANChannel channel = BindedEqu.CompasMonitoringGlobals.PhysicalCANChannels[0];
                if (_lastValueStatus)
                {
                    channel.SetMajorMinorStatus((byte)(val + 1));
                    _lastValueStatus = false;
                }
                else
                {
                    channel.SetMajorMinorStatus(val);
                    _lastValueStatus = true;
                }
            }
        }

        /// <summary>
        /// True while a node of a CAN bus answers under a node id that another node also uses.
        /// </summary>
        public bool DuplicateNodeAlarm()
        {
            foreach (LogicalCANChannel channel in BindedEqu.CompasMonitoringGlobals.CANChannels)
            {
                lock (channel.DicoCanOpenNode)
                {
                    foreach (CanOpenNode node in channel.DicoCanOpenNode.Values)
                    {
                        if (node.DuplicationError)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public override void InitTableAlarm()
        {
            new ElementAlarm(BindedEqu, 1, "Monitoring Reboot Required", "Monitoring", SomeEnum.SeverityType.Minor, 0,
                delegate
                {
                    return MustReboot;
                }, "A configuration change takes effect only after a reboot of the monitoring.");

            EaCANBusAddressingError = new ElementAlarm(BindedEqu, 2, "CAN Bus Addressing Error", "CAN Bus", SomeEnum.SeverityType.Major, 0,
                DuplicateNodeAlarm, "Two nodes of a CAN bus use the same node id.");
        }

        public override void InitTableData()
        {
            new ElementData(BindedEqu, 1, "Monitoring Memory Used", "Monitoring", "", SomeEnum.Unit.kiloOctet,
                delegate
                {
                    return (GC.GetTotalMemory(false) / 1000f).ToString("F0", CompasStaticVars.TheNumberFormat);
                },
                delegate
                {
                    return GC.GetTotalMemory(false) / 1000f;
                }, RecordMode.DisabledByDefault, "The memory used by the monitoring, in units of 1000 bytes.");

            new ElementData(BindedEqu, 2, "CPU Percentage Usage", "Monitoring", "", SomeEnum.Unit.Percent,
                delegate
                {
                    return CpuUsage.ToString("F1", CompasStaticVars.TheNumberFormat);
                },
                delegate
                {
                    return CpuUsage;
                }, RecordMode.DisabledByDefault, "The CPU load of the controller, in percent.");
        }

        public override void InitTableConfig()
        {
            // The definition is kept by the device inventory (SystemDefinition), which binds the
            // nodes it names to their equipment when they are found.
            EcNodeDefinition = new ElementConfig(BindedEqu, 93, "CAN Open System Definition", "Inventory", "CAN Bus", SomeEnum.Unit.None,
                delegate
                {
                    return BindedEqu.CompasMonitoringGlobals.Devices.MySystemDefinition.GetConfig();
                },
                delegate(string value)
                {
                    return BindedEqu.CompasMonitoringGlobals.Devices.MySystemDefinition.LoadFromString(value)
                        ? SomeEnum.SetValueCode.Ok
                        : SomeEnum.SetValueCode.BadArgument;
                },
                "Used to define new systems with or without ADIO. Example: dc3(30-100) or es1_dc1(es1_inv1,111). A reboot is required after change of value.", "");

            // The login the web server asks for (Authenticator.TheAuthenticationMode), offered as the
            // two choices the configuration page lists for ECType.WebAuthentification.
            new ElementConfig(BindedEqu, 24, "Web Authentication Method", "Web Server", "", SomeEnum.Unit.None,
                delegate
                {
                    return Authenticator.TheAuthenticationMode == Authenticator.AuthenticationMode.DigestAccess ? "Digest access" : "Basic access";
                },
                delegate(string value)
                {
                    if (value != "Basic access" && value != "Digest access")
                    {
                        return SomeEnum.SetValueCode.BadArgument;
                    }
                    return Authenticator.SetAuthenticationMode(value == "Digest access" ? Authenticator.AuthenticationMode.DigestAccess : Authenticator.AuthenticationMode.BasicAccess)
                        ? SomeEnum.SetValueCode.Ok
                        : SomeEnum.SetValueCode.BadArgument;
                },
                SomeEnum.ECType.WebAuthentification, "The web access security can be managed with 2 authentication methods: Basic Access or Digest Access. Digest Access needs every user's password kept in clear (not as an MD5 hash).", "(Basic access)");

            // The site's own settings of Equipment.Init (event table length, SNMP traps, XML event posting, PLC).
            BindedEqu.AddStandardEquipmentConfig();
        }

        /// <summary>
        /// The site's standard controls, its saves as the web menu writes them ('/site/control_table/control/21'): the
        /// configuration (configuration.xml) and the inventory (devices.xml), both read at start, and the node firmware upgrade.
        /// </summary>
        public override void InitTableControl()
        {
            new ElementControl(BindedEqu, 21, "Save XML User Configuration", "Controller", "Save",
                a => BindedEqu.CompasMonitoringGlobals.XMLGenerator.SaveConfiguration() ? SomeEnum.SetValueCode.CommandExecuted : SomeEnum.SetValueCode.CommandError,
                "Writing a '1' to this control element will save all the configuration of all the connected (or previously connected) equipment in a XML format. This file is read when the monitoring is starting in order to configure the monitoring.", false, null);
            new ElementControl(BindedEqu, 60, "Save", "Inventory", "General",
                a => BindedEqu.CompasMonitoringGlobals.Devices.SaveInventory() ? SomeEnum.SetValueCode.CommandExecuted : SomeEnum.SetValueCode.CommandError,
                "Writing a '1' to this control element will save the inventory in a XML format. This file is read when the monitoring is starting in order to configure the monitoring.", false, null);
            // The firmware upgrade the bootloader's pages start and cancel (site controls 91 and 92).
            new ElementControl(BindedEqu, 91, "Upgrade Node Firmware", "Inventory", "CAN Bus",
                value => BindedEqu.CompasMonitoringGlobals.CANChannels[0].StartBootloadFromString(value),
                "This control element is used to start the firmware upgrade of a CAN bus Node. You need to upload first the firmware trough ftp in the /user/firmware path. Then you need to write the id number of the CAN Node, followed by a coma, followed by the file name. Example : '101,SOFT_0000030_01.txt'.",
                true, () => "0,filename");
            new ElementControl(BindedEqu, 92, "Cancel Firmware Upgrade", "Inventory", "CAN Bus",
                delegate
                {
                    BindedEqu.CompasMonitoringGlobals.CANChannels[0].CancelBootloading();
                    return SomeEnum.SetValueCode.CommandExecuted;
                }, "This control element is used to cancel the running firmware upgrade of a CAN bus Node.");
            // The MQTT link's settings (171..177), state (data 171) and "Apply" control (171), linked with the controls:
            // InitTableAll clears each table before its Init, the controls last.
            BindedEqu.CompasMonitoringGlobals.CompasMqtt.LinkableMqttAgent.InitAndGetCollection(null, 171).LinkWithEquipment(BindedEqu);
            // Last, as the other proxies do: the ids then rise in the order an SNMP walk takes them.
            BindedEqu.AddStandardEquipmentControl();
        }
    }
}
