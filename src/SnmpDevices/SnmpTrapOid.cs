/*
 * Tracks the latest SNMP object received for one trap OID of a device, keeps the time of the last
 * refresh, and runs an optional callback after each refresh.
 */
using System;
using static ZalmeMex.CanOpen.SomeDelegates;
using nsoftware.IPWorksSSNMP;

namespace ZalmeMex.SnmpDevices
{
    public class SNMPTrapOid
    {
        public SnmpDevice SnmpDev;
        public string Oid;
        public string Name = "Undefined";
        public int LastUpdateTime = Environment.TickCount;
        public bool UpdateReceived;
        public bool Valid;
        public OnRefreshedUIntDelegate OnRefreshedUintDelegate = null;
        public SNMPObject ObjSNMP = new SNMPObject();

        /// <summary>
        /// Registers itself in the device's EntriesSnmpTrap keyed by OID, before Name is assigned.
        /// </summary>
        public SNMPTrapOid(SnmpDevice snmpDev, string name, string oid)
        {
            SnmpDev = snmpDev;
            Oid = oid;
            SnmpDev.EntriesSnmpTrap.Add(oid, this);
            Name = name;
        }

        /// <summary>
        /// Before the first refresh, this measures the time since the object was created, because
        /// LastUpdateTime starts at the creation tick.
        /// </summary>
        public uint TimeSinceLastUpdateMs
        {
            get { return (uint)(Environment.TickCount - LastUpdateTime); }
        }

        /// <summary>
        /// All state is updated before the callback runs, so the callback sees Valid set and the
        /// new ObjSNMP.
        /// </summary>
        public void NewRefresh(SNMPObject newobj)
        {
            ObjSNMP = newobj;
            UpdateReceived = true;
            Valid = true;
            LastUpdateTime = Environment.TickCount;

            if (OnRefreshedUintDelegate != null)
            {
                OnRefreshedUintDelegate();
            }           
        }

    }
}
