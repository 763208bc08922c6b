/*
 * Runs one process-wide trap receiver on UDP port 162. Each trap goes to every polled SNMP device,
 * across all monitoring instances, whose IP address matches the sender. Init must run before traps
 * can arrive. The remaining handlers accept every engine and give security level 0.
 */
using System;
using ZalmeMex.Collections;
using ZalmeMex.Monitoring;
using nsoftware.IPWorksSSNMP;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public static class SnmpTrapMgr
    {
        public static Snmptrapmgr Trapmgr1;
        /// <summary>
        /// True as soon as Trapmgr1 is assigned in Init, even if a later step of Init threw.
        /// </summary>
        public static bool IsActive { get { return !(Trapmgr1 == null); } }

        public static void Init()
        {
            try
            {
                Trapmgr1 = new Snmptrapmgr()
                {
                    RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE"
                };
                Trapmgr1.LocalPort = 162;
                Trapmgr1.OnCheckEngine += trapmgr1_OnCheckEngine;
                Trapmgr1.OnGetUserSecurityLevel += trapmgr1_OnGetUserSecurityLevel;
                Trapmgr1.OnTrap += trapmgr1_OnTrap;
                Trapmgr1.OnBadPacket += trapmgr1_OnBadPacket;
                Trapmgr1.Active = true;
                CompasMonitoring.LoggerGlobal.Notice("Trap Receiver Started");

            }
            catch (Exception e)
            {
                CompasMonitoring.LoggerGlobal.Exception(e);
            }
        }

        private static void trapmgr1_OnTrap(object sender, SnmptrapmgrTrapEventArgs e)
        {
            CompasMonitoring.LoggerGlobal.Notice("Trap received from: " + e.SourceAddress + ":" + e.TrapOID);
            string sourceAddress = e.SourceAddress;
            // The varbinds are read from the receiver's Objects list, not from the event
            // arguments, and the same list is handed to each matching device.
            SNMPObjectList objlist = Trapmgr1.Objects;

            foreach (CompasMonitoring m in CompasMonitoring.CompasMonitorings)
            {
                DeviceCollection<EthernetSnmpDevice> dico = m.CompasGlobals.EthDevMgr.DicoSnmpDevice;
                foreach (EthernetSnmpDevice snmpdev in dico)
                {
                    // Matching is an exact string comparison of IP addresses; a device listed
                    // under several monitoring instances receives the trap once per instance.
                    if (snmpdev.DeviceInfoEth.IpAddress == sourceAddress)
                    {
                        try
                        {
                            snmpdev.ManageTrap(e, objlist);
                        }
                        catch (Exception e1)
                        {
                            // Each device's exception is logged on its own, so the remaining
                            // devices still get the trap.
                            CompasMonitoring.LoggerGlobal.Exception(e1);
                        }
                    }
                }
            }
        }

        private static void trapmgr1_OnBadPacket(object sender, SnmptrapmgrBadPacketEventArgs e)
        {
        }

        private static void trapmgr1_OnGetUserSecurityLevel(object sender, SnmptrapmgrGetUserSecurityLevelEventArgs e)
        {
            e.SecurityLevel = 0;
        }

        private static void trapmgr1_OnCheckEngine(object sender, SnmptrapmgrCheckEngineEventArgs e)
        {
            e.Accept = true;
        }
    }

}
