/*
 * Base SNMP entry: keeps the last received value as text together with its polling timestamps. At
 * construction each entry registers itself under its OID in the owning device. The device marks a
 * request with AskRefreshOnGoing and stores the reply with NewRefresh, and subclasses parse the
 * text into typed values.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Entry;
using ZalmeMex.Features.CanOpen.OdEntries;
using SomeDelegates = ZalmeMex.CanOpen.SomeDelegates;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public class EntrySNMP : IEntryK
    {
        /// <summary>
        /// Set only by the Ethernet-device constructor; null for inventory entries.
        /// </summary>
        public readonly EthernetSnmpDevice EthernetSnmpDev;
        private IStrPtr _key;
        public string Oid;

        /// <summary>
        /// Polling period in ms, 10000 by default; EnableOrNot(false) sets it to 0.
        /// </summary>
        public int RefreshTimems;
        /// <summary>
        /// Tick at which the next request is due; ResetWaitTick moves it one period ahead.
        /// </summary>
        public int NextTick;

        public int LastRequestTime;
        public int LastUpdateTime;
        public bool UpdateReceived;
        public bool Valid;
        protected string ObjSNMPAsString;
        public SomeDelegates.OnRefreshedUIntDelegate OnRefreshedUintDelegate;

        /// <summary>
        /// Write-only: assigning a list appends this entry to it, which works inside an object
        /// initializer.
        /// </summary>
        public List<EntrySNMP> AddInList
        {
            set { value.Add(this); }
        }

        public EntrySNMP(EthernetSnmpDevice ethernetSnmpDev, string key, string oid)
        {
            RefreshTimems = 10000;

            NextTick = TimeMgr.CachedTickCount;
            LastRequestTime = TimeMgr.CachedTickCount;
            LastUpdateTime = TimeMgr.CachedTickCount;

            EthernetSnmpDev = ethernetSnmpDev;
            Oid = oid;

            ObjSNMPAsString = null;

            _key = InternalStr.New(key);

            // A repeated OID replaces the earlier entry in the device's dictionary instead of
            // throwing; in emulation mode the duplicate is printed.
            if (EthernetSnmpDev.EntriesSnmp.ContainsKey(Oid))
            {
                EthernetSnmpDev.EntriesSnmp[Oid] = this;

                if (PlatformMgr.IsEmulationMode)
                {
                    Console.WriteLine("Duplicated id:" + Oid);
                }
            }
            else
            {
                EthernetSnmpDev.EntriesSnmp.Add(Oid, this);
            }
        }

        /// <summary>
        /// An entry of an SNMP device of the inventory (SnmpDevices.SnmpDevice, the CXC devices of
        /// DeviceInfoSNMP): that device polls it by OID and lists it under its key.
        /// </summary>
        public EntrySNMP(SnmpDevices.SnmpDevice snmpDev, string key, string oid)
        {
            RefreshTimems = 10000;

            NextTick = TimeMgr.CachedTickCount;
            LastRequestTime = TimeMgr.CachedTickCount;
            LastUpdateTime = TimeMgr.CachedTickCount;

            Oid = oid;
            _key = InternalStr.New(key);

            // Dictionary.Add throws ArgumentException on a repeated OID or key, so duplicates make
            // this constructor fail.
            snmpDev.EntriesSnmp.Add(oid, this);
            snmpDev.DicoEntries.Add(key, this);
        }

        /// <summary>
        /// Sets the text and Valid without touching UpdateReceived or LastUpdateTime.
        /// </summary>
        public void EmulValue(int val)
        {
            ObjSNMPAsString = val.ToString("");
            Valid = true;
        }

        public void EmulValue(string val)
        {
            ObjSNMPAsString = val;
            Valid = true;
        }

        public EEntState EntState
        {
            get
            {
                if (!Valid) return EEntState.Invalid;
                return EEntState.Valid;
            }
        }

        public void ResetWaitTick()
        {
            // At tick 50000 with the default period, the next request becomes due at 60000.
            NextTick = TimeMgr.CachedTickCount + RefreshTimems;
        }

        public int TimeMsSinceLastRequest
        {
            // Int subtraction stays correct when the tick counter wraps.
            get { return TimeMgr.CachedTickCount - LastRequestTime; }
        }

        public uint TimeSinceLastUpdateMs
        {
            get { return (uint)(TimeMgr.CachedTickCount - LastUpdateTime); }
        }

        /// <summary>
        /// Enabling only sets the period; Valid becomes true again only when a value arrives.
        /// </summary>
        public void EnableOrNot(bool enable, int refreshSpeed)
        {
            if (enable)
            {
                RefreshTimems = refreshSpeed;
            }
            else
            {
                RefreshTimems = 0;
                Valid = false;
            }
        }

        /// <summary>
        /// Stores a reply: it marks the entry valid and received, stamps the update time, then
        /// calls the refresh callback if one is set.
        /// </summary>
        public void NewRefresh(string val)
        {
            ObjSNMPAsString = val;
            UpdateReceived = true;
            Valid = true;
            LastUpdateTime = TimeMgr.CachedTickCount;
            if (OnRefreshedUintDelegate != null) OnRefreshedUintDelegate.Invoke();
        }

        /// <summary>
        /// Clears UpdateReceived so the next NewRefresh shows that a reply came, and schedules the
        /// following request one period ahead.
        /// </summary>
        public void AskRefreshOnGoing()
        {
            UpdateReceived = false;
            ResetWaitTick();
            LastRequestTime = TimeMgr.CachedTickCount;
        }

        #region IEntryK Members

        public IStrPtr Key
        {
            get { return _key; }
        }

        #endregion

        #region IEntry Members
        /// <summary>
        /// Raw text as received; null until the first value arrives.
        /// </summary>
        public virtual string ValueString
        {
            get { return ObjSNMPAsString; }
        }

        public virtual object Obj
        {
            get { return ObjSNMPAsString; }
        }

        #endregion
    }
}
