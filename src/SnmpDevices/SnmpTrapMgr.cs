/*
 * Listens for SNMP traps through an IPWorks Snmptrapmgr component. Init creates the component,
 * attaches the handlers and only then activates it, so IsActive is false until Init has run. The
 * handlers accept every engine and answer security level 0. Each trap goes to every SNMP device
 * whose configured IP address equals the trap's source address. Bad packets are ignored.
 */
using System;
using nsoftware.IPWorksSSNMP;

namespace ZalmeMex.SnmpDevices
{
    public class SnmpTrapMgr
    {
        /// <summary>
        /// Null until Init is called.
        /// </summary>
        public Snmptrapmgr trapmgr1;
        readonly Monitoring.CompasGlobals CompasMonitoringGlobals;



        public SnmpTrapMgr(Monitoring.CompasGlobals compasMonitoringGlobals)
        {
            CompasMonitoringGlobals = compasMonitoringGlobals;
        }


        public bool IsActive
        {
            get { return trapmgr1 != null; }
        }


        public void Init()
        {
            trapmgr1 = new Snmptrapmgr();
            trapmgr1.OnCheckEngine += new Snmptrapmgr.OnCheckEngineHandler(trapmgr1_OnCheckEngine);
            trapmgr1.OnGetUserSecurityLevel += new Snmptrapmgr.OnGetUserSecurityLevelHandler(trapmgr1_OnGetUserSecurityLevel);
            trapmgr1.OnTrap += new Snmptrapmgr.OnTrapHandler(trapmgr1_OnTrap);
            trapmgr1.OnBadPacket += new Snmptrapmgr.OnBadPacketHandler(trapmgr1_OnBadPacket);
            // Activated after every handler is attached, so no event can arrive without a handler.
            trapmgr1.Active = true;

        }

        void trapmgr1_OnCheckEngine(object sender, SnmptrapmgrCheckEngineEventArgs e)
        {
            e.Accept = true;
        }

        void trapmgr1_OnGetUserSecurityLevel(object sender, SnmptrapmgrGetUserSecurityLevelEventArgs e)
        {
            e.SecurityLevel = 0;
        }


        void trapmgr1_OnTrap(object sender, SnmptrapmgrTrapEventArgs e)
        {
            string ipAdress = e.SourceAddress;

            string enterpriseOID = e.TrapOID;

            // The variable bindings of the current trap, read from the component while the event
            // is running.
            SNMPObjectList objects = trapmgr1.Objects;

            // Each device with a matching address gets the same trap. A trap from an address no
            // device has is dropped.
            foreach (SnmpDevice s in CompasMonitoringGlobals.Devices.DicoSnmpDevice.Values)
            {
                if (s.DeviceInfoSnmp.IpAddress == ipAdress)
                    s.ManageTrap(e, objects);
            }

            // Keeps the object list reachable until every device has handled it.
            GC.KeepAlive(objects);
        }


        void trapmgr1_OnBadPacket(object sender, SnmptrapmgrBadPacketEventArgs e)
        {
        }

        string oidToName(string oid)
        {
            switch (oid)
            {
                case "1.3.6.1.6.3.1.1.5.1":
                    return "coldStart";
                case "1.3.6.1.6.3.1.1.5.2":
                    return "warmStart";
                case "1.3.6.1.6.3.1.1.5.3":
                    return "linkDown";
                case "1.3.6.1.6.3.1.1.5.4":
                    return "linkUp";
                case "1.3.6.1.6.3.1.1.5.5":
                    return "authenticationFailure";
                case "1.3.6.1.6.3.1.1.5.6":
                    return "egpnloss";
                case "1.3.6.1.6.3.1.1.5.7":
                    return "enterprise";
                default:
                    return oid;
            }
        }

    }     

}
