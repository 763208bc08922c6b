/*
 * Holds the last SNMP object received for one trap OID of a device, with its receive time, and
 * calls an optional callback on each refresh. The constructors register the instance in the
 * device's EntriesSnmpTrap under its OID.
 */
using System;
using ZalmeMex.Features.CanOpen.OdEntries;
using SomeDelegates = ZalmeMex.CanOpen.SomeDelegates;
using ZalmeMex.Features.Time;
using nsoftware.IPWorksSSNMP;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public sealed class SNMPTrapOid : IDisposable
    {
        #region Properties

        public EthernetSnmpDevice EthernetSnmpDev;
        public string Oid;
        public string Name;
        public int LastUpdateTime;
        public bool UpdateReceived;
        public bool Valid;
        public SomeDelegates.OnRefreshedUIntDelegate OnRefreshedUintDelegate;
        public SNMPObject ObjSNMP;
        #endregion
       #region Constructor
        public SNMPTrapOid(EthernetSnmpDevice ethernetSnmpDev, string name, string oid)
        {
            LastUpdateTime = TimeMgr.CachedTickCount;
            ObjSNMP = new SNMPObject();
            EthernetSnmpDev = ethernetSnmpDev;
            Oid = oid;
            // Dictionary.Add throws ArgumentException if the OID is already registered for this
            // device.
            ethernetSnmpDev.EntriesSnmpTrap.Add(oid, this);
            Name = name;
        }

        /// <summary>
        /// This overload leaves EthernetSnmpDev null.
        /// </summary>
        public SNMPTrapOid(SnmpDevices.SnmpDevice snmpDev, string name, string oid)
        {
            LastUpdateTime = TimeMgr.CachedTickCount;
            ObjSNMP = new SNMPObject();
            Oid = oid;
            snmpDev.EntriesSnmpTrap.Add(oid, this);
            Name = name;
        }

        #endregion

        public uint TimeSinceLastUpdateMs
        {
            get
            {
                // Unsigned difference of tick counts: stamped at 10000 and read at 12500, it gives
                // 2500 ms.
                return (uint)(TimeMgr.CachedTickCount - LastUpdateTime);
            }
        }

        public void NewRefresh(SNMPObject newobj)
        {
            // The object is replaced before the flags and time are set, so the callback always
            // sees the new value.
            ObjSNMP = newobj;
            UpdateReceived = true;
            Valid = true;
            LastUpdateTime = TimeMgr.CachedTickCount;
            if (OnRefreshedUintDelegate != null)
            {
                OnRefreshedUintDelegate.Invoke();
            }
        }

        public void Dispose()
        {
            if (ObjSNMP != null)
                ObjSNMP.Dispose();
        }
    }
}
