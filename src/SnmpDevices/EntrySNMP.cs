/*
 * Tracks one SNMP value of a device. The constructor registers the entry in the device's
 * EntriesSnmp by OID, and in DicoEntries by key under a lock. AskRefreshOnGoing marks a request as
 * sent and sets when the next one is due. NewRefresh stores the answer, marks the entry valid and
 * calls the refresh delegate. All times are Environment.TickCount values, so the elapsed-time
 * properties are plain subtractions.
 */
using nsoftware.IPWorksSSNMP;
using ZalmeMex.Entry;
using static ZalmeMex.CanOpen.SomeDelegates;

namespace ZalmeMex.SnmpDevices
{
    public class EntrySNMP : IEntry
    {
        public SnmpDevice SnmpDev;
        string _key;
        public string Oid;
        public int RefreshTimems;
        /// <summary>
        /// Set to the current tick in the constructor, so the first refresh is due at once. After
        /// each request it moves RefreshTimems ahead.
        /// </summary>
        public int NextTick;

        public int LastRequestTime;
        public int LastUpdateTime;
        /// <summary>
        /// Cleared when a request is sent and set when an answer arrives. Valid stays true across
        /// requests, so the last value keeps being reported.
        /// </summary>
        public bool UpdateReceived;
        public bool Valid;

        public OnRefreshedUIntDelegate OnRefreshedUintDelegate;
        public SNMPObject ObjSNMP;

        public EntrySNMP(SnmpDevice snmpDev, string key, string oid)
        {
            RefreshTimems = 10000;
            NextTick = System.Environment.TickCount;
            LastRequestTime = System.Environment.TickCount;
            LastUpdateTime = System.Environment.TickCount;
            ObjSNMP = new SNMPObject();

            SnmpDev = snmpDev;
            Oid = oid;
            this._key = key;
            snmpDev.EntriesSnmp.Add(oid, this);
            lock (snmpDev.DicoEntries) snmpDev.DicoEntries.Add(Key, this);

        }

        public void ResetWaitTick()
        {
            NextTick = System.Environment.TickCount + RefreshTimems;
        }

        public int TimeMsSinceLastRequest
        {
            // The subtraction is done in int, so the result stays correct when TickCount wraps
            // from int.MaxValue to negative values.
            get { return System.Environment.TickCount - LastRequestTime; }
        }

        public uint TimeSinceLastUpdateMs
        {
            // The same difference cast to uint. For example, 5000 ticks after an update it gives
            // 5000.
            get { return (uint)(System.Environment.TickCount - LastUpdateTime); }
        }

        /// <summary>
        /// The object, flags and time are updated before the delegate runs, so the handler reads
        /// the new value.
        /// </summary>
        public void NewRefresh(SNMPObject newobj)
        {
            ObjSNMP = newobj;
            UpdateReceived = true;
            Valid = true;
            LastUpdateTime = System.Environment.TickCount;
            if (OnRefreshedUintDelegate != null)
                OnRefreshedUintDelegate();
        }

        /// <summary>
        /// With the default RefreshTimems of 10000, the next request falls due ten seconds after
        /// this one.
        /// </summary>
        public void AskRefreshOnGoing()
        {
            UpdateReceived = false;
            ResetWaitTick();
            LastRequestTime = System.Environment.TickCount;
        }

        #region IEntry Members

        public string Key
        {
            get { return _key; }
        }

        public virtual string ValueString
        {
            get { return ObjSNMP.Value; }
        }

        public virtual object Obj
        {
            get { return ObjSNMP.Value; }
        }

        /// <summary>
        /// Valid once a response or trap brought a value.
        /// </summary>
        public EEntState EntState
        {
            // Unknown until NewRefresh has run at least once.
            get { return Valid ? EEntState.Valid : EEntState.Unknown; }
        }

        #endregion
    }
}
