/*
 * Base for Ethernet devices polled over SNMP, whose entries are looked up in EntriesSnmp by OID.
 * Each call to RefreshSnmpEntries collects the entries whose refresh time has passed and sends
 * them in batches of at most MaxGetInOneRequest through the per-device request manager. When a
 * reply arrives, the manager refreshes the matching entries and calls ContinueIfAny, which sends
 * the next batch, so one poll cycle is a chain of gets with one request in flight at a time. All
 * batch bookkeeping happens under _lockEntriesToUpdate. Traps from the device's address update the
 * same entries through ManageTrap.
 */
using System;
using System.Text;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.Entry;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;
using System.Collections.Generic;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public abstract class EthernetSnmpDevice : EthernetDevice
    {
        #region Property

        protected readonly LinkableElements LinkableElements;
        public readonly Dictionary<string, EntrySNMP> EntriesSnmp;
        public readonly Dictionary<string, SNMPTrapOid> EntriesSnmpTrap;
        public readonly EntStringCf EntReadCommunity;
        public readonly EntStringCf EntWriteCommunity;
        public ESnmpVersion SnmpVersion;
        public int MaxGetInOneRequest;
        /// <summary>
        /// The constructor leaves this at 0, which disables the gap check in ContinueUpdate.
        /// Otherwise a new batch waits this many ms after the last response.
        /// </summary>
        public uint MinimalTimeMsBetweenRequests;
        public int RefSpeedMsDef;
        public string BaseOid;
        public EntryStringSNMP EntSysDesc;
        public EntryStringSNMP EntSysName;
        public EntryStringSNMP EntSysObjectId;
        public EntryStringSNMP EntSysLocation;
        public EntStringDelegate EntIpAddress;
        public EntStringDelegate EntType;
        private SnmpDevMgr _snmpDevMgr;
        #endregion

        /// <summary>
        /// SNMP v2c with the read community "public" and the write community "private", up to ten
        /// OIDs a request, entries polled every 10 s; the system group's description, object id,
        /// name and location are read from every device; one request manager per device.
        /// </summary>
        protected EthernetSnmpDevice(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
            : base(deviceInfoEth, ethDevMgr)
        {
            LinkableElements = new LinkableElements();
            EntriesSnmp = new Dictionary<string, EntrySNMP>();
            EntriesSnmpTrap = new Dictionary<string, SNMPTrapOid>();
            EntReadCommunity = new EntStringCf("public");
            EntWriteCommunity = new EntStringCf("private");
            SnmpVersion = ESnmpVersion.V2c;
            MaxGetInOneRequest = 10;
            RefSpeedMsDef = 10000;
            BaseOid = "";
            EntSysDesc = new EntryStringSNMP(this, "SysDescr", "1.3.6.1.2.1.1.1.0");
            EntSysObjectId = new EntryStringSNMP(this, "SysObjectId", "1.3.6.1.2.1.1.2.0");
            EntSysName = new EntryStringSNMP(this, "SysName", "1.3.6.1.2.1.1.5.0");
            EntSysLocation = new EntryStringSNMP(this, "SysLocation", "1.3.6.1.2.1.1.6.0");
            EntIpAddress = new EntStringDelegate(() => DeviceInfoEth.IpAddress);
            EntType = new EntStringDelegate(() => DeviceInfoEth.Type);
            _snmpDevMgr = new SnmpDevMgrNsoftware(this);
        }

        #region SnmpGet Management

        /// <summary>
        /// Pending batch for the current cycle. Entries are taken from the front and removed only
        /// once their get has been sent.
        /// </summary>
        private readonly List<EntrySNMP> _entriesToUpdate = new List<EntrySNMP>(); //in General used if not enough space for one request
        private readonly object _lockEntriesToUpdate = new object();
        /// <summary>
        /// Read by the request manager's Busy check, where a request older than this many ms is
        /// dropped as a timeout.
        /// </summary>
        public uint TimeoutMs = 100;
        /// <summary>
        /// Earliest tick at which UpdateEntriesToUpdate will scan the entries again; it starts at
        /// 0, so the first scan runs at once.
        /// </summary>
        private int _globalNextTick;

        public void ContinueIfAny() // used after a SNMPGET response to see if another request has to be done
        {
            // Reached from the response handler after the previous request is cleared. When the
            // batch is used up, it tries to start a new cycle, and that cycle only fills if some
            // entry is due.
            lock (_lockEntriesToUpdate)
            {
                if (_entriesToUpdate.Count == 0)
                {
                    UpdateEntriesToUpdate();
                }
                if (_entriesToUpdate.Count>0)
                {
                    ContinueUpdate();
                }
            }
        }

        private void ContinueUpdate()
        {
            #region << If a request is ongoing return >>
            // Reading Busy also expires a timed-out request, so this check is what lets a stuck
            // request be abandoned.
            if (_snmpDevMgr.Busy) return;
            #endregion

            #region << If too much request for one device recently, wait >>
            // The gap is measured from TickLastResponse, so it spaces a new batch after the
            // previous reply rather than after the previous send.
            if (MinimalTimeMsBetweenRequests > 0 && !Features.Time.TimeMgr.CachedTimeIsUp(_snmpDevMgr.TickLastResponse, (int)MinimalTimeMsBetweenRequests)) return;
            #endregion

            #region << create request >>
            List<string> reqOids = new List<string>();

            int howManyDone = 0;
            lock (_lockEntriesToUpdate)
            {
                // A null slot still counts toward howManyDone, so it is dropped with the batch
                // instead of blocking the front of the list.
                for (int i = 0; i < _entriesToUpdate.Count && i < MaxGetInOneRequest; i++) //get the first MaxGetInOneRequest entries
                {
                    EntrySNMP entSnmp = _entriesToUpdate[i];
                    if (entSnmp != null)
                    {
                        reqOids.Add(entSnmp.Oid);
                        // Entries are marked before the send. If the send is refused or fails,
                        // they stay in the list and are picked up again on the next call.
                        entSnmp.AskRefreshOnGoing();
                    }
                    else
                    {
                        Console.WriteLine("STRANGE ent is null");
                    }
                    howManyDone++;
                }
                if (reqOids.Count > 0)
                {
                    if (_snmpDevMgr.MakeSnmpRequest(reqOids))
                    {
                        // Example: 23 pending entries with MaxGetInOneRequest 10 give gets of 10,
                        // 10 and 3, each removed from the front after its send succeeds.
                        for (int i = 0; i < howManyDone; i++)
                        {
                            _entriesToUpdate.RemoveAt(0);
                        }
                    }
                }
            }
            #endregion
        }

        protected void RefreshSnmpEntries()
        {
            // Returns without touching the batch while a request is in flight; the response path
            // continues the cycle itself.
            if (_snmpDevMgr.Busy) return;

            try
            {
                lock (_lockEntriesToUpdate)
                {
                    // An unfinished batch is continued before any new entries are collected, so a
                    // cycle finishes before the next scan begins.
                    if (_entriesToUpdate.Count != 0)
                    {
                        ContinueUpdate();
                        return;
                    }
                    if (_entriesToUpdate.Count == 0)
                    {
                        UpdateEntriesToUpdate();
                        if (_entriesToUpdate.Count > 0)
                        {
                            ContinueUpdate();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        #endregion

        #region SnmpSet Management
        /// <summary>
        /// With the SnmpDevMgrNsoftware manager created in the constructor, this returns false
        /// without sending anything.
        /// </summary>
        public bool SetSynchronous(EntryIntSNMP entry, int val)
        {
            return _snmpDevMgr.SetSynchronous(entry, val);
        }
        #endregion

        #region Trap Management
        public void ManageTrap(nsoftware.IPWorksSSNMP.SnmptrapmgrTrapEventArgs trap, nsoftware.IPWorksSSNMP.SNMPObjectList objlist)
        {
            Logger.Notice("Trap received:" + trap.TrapOID + "content(" + objlist.Count + "):");

            foreach (nsoftware.IPWorksSSNMP.SNMPObject objsnmp in objlist)
            {
                Logger.Notice(objsnmp.Oid + ":" + objsnmp.Value);
            }
            // Only varbinds whose OID is itself an EntriesSnmp key are refreshed. Unlike the get
            // response path, there is no retry without a trailing ".0".
            foreach (nsoftware.IPWorksSSNMP.SNMPObject objsnmp in objlist)
            {
                if (EntriesSnmp.ContainsKey(objsnmp.Oid))
                {
                    EntriesSnmp[objsnmp.Oid].NewRefresh(objsnmp.Value);
                }
            }
        }
        #endregion

        private void UpdateEntriesToUpdate() //Optimize the Get 
        {
            lock (_lockEntriesToUpdate)
            {
                if (_entriesToUpdate.Count > 0) return;     
                int now = Features.Time.TimeMgr.CachedTickCount;
                // Scans at most once a second. Comparing by difference keeps the order correct
                // when the tick counter wraps.
                if (this._globalNextTick - now > 0) return;
                this._globalNextTick = Features.Time.TimeMgr.CachedTickCount + 1000; //one second
                foreach (EntrySNMP entSnmp in EntriesSnmp.Values)
                {
                    int nextTick = entSnmp.NextTick;
                    // A RefreshTimems of 0 means the entry is never polled and only changes
                    // through NewRefresh, for example from a trap.
                    if (entSnmp.RefreshTimems == 0) continue;
                    // Example: at now 50000 with the next scan set to 51000, an entry due at 49000
                    // is queued and rearmed, while one due at 50400 pulls the next scan forward to
                    // 50400.
                    if (nextTick - now < 0)
                    {
                        _entriesToUpdate.Add(entSnmp);
                        entSnmp.ResetWaitTick();
                    }
                    else if ((nextTick - this._globalNextTick) < 0)
                    {
                        this._globalNextTick = nextTick;
                    }
                }
            }
        }

        public override bool IsAvailable
        {
            get
            {
                // Two consecutive timeouts mark the device unavailable; any accepted response
                // resets the counter to 0.
                return _snmpDevMgr.CommFailureCounter < 2;
            }
        }
        /// <summary>
        /// Writes one fixed-width row per entry (columns of 30, 50, 35, 8, 10 and 10 characters).
        /// Null values print as "null", and int entries get their parsed value appended.
        /// </summary>
        public void AppendDebugInfo(StringBuilder strb)
        {
            strb.Append("## " + DeviceInfoEth.IpAddress + ":" + DeviceInfoEth.Port + " - " + DeviceInfoEth.Type + " ##\r\n");
            strb.Append("There are " + EntriesSnmp.Count + " entries\r\n");
            strb.Append("Last Get Duration: " + _snmpDevMgr.LastGetDuration + " ms\r\n");
            strb.Append("Get Counter Response/Request: " + _snmpDevMgr.GetResponseCounter + "/" + _snmpDevMgr.GetRequestCounter + "  Timeout: " + _snmpDevMgr.GetTimeoutCounter + "\r\n");
            strb.Append("Key".PadRight(30) + "Oid".PadRight(50) + "ValueConv".PadRight(35) + "RateMs".PadRight(8) + "AgeUpd".PadRight(10) + "EntState".PadRight(10) + "\r\n");

            foreach (EntrySNMP ent in EntriesSnmp.Values)
            {
                strb.Append(
                    ent.Key.Str.PadRight(30) +
                    ent.Oid.PadRight(50) +
                    (ent.ValueString == null ? "null".PadRight(35) : ent.ValueString.PadRight(35)) +
                    ent.RefreshTimems.ToString().PadRight(8) +
                    ent.TimeSinceLastUpdateMs.ToString().PadRight(10) +
                    ent.EntState.ToString().PadRight(10));
                if (ent is EntryIntSNMP)
                {
                    strb.Append(" as int: " + ((EntryIntSNMP)ent).Value);
                }
                strb.Append("\r\n");
            }
            strb.Append("\r\n");
            strb.Append("\r\n");
        }
    
        /// <summary>
        /// Uses five consecutive element ids, startId to startId + 4, so the caller must leave that
        /// range free; startId 100 gives 100 to 104.
        /// </summary>
        public void BindGenericSnmpDevDescription(Equipment equ, uint startId)
        {
            InternalStr grpNameDesc = InternalStr.New("Snmp Device Info");
            new ElementDescription(equ, startId, (InternalStr.New("Declared Type")), grpNameDesc, null, EntType, "");
            new ElementDescription(equ, startId + 1, CStrGeneric.IpAddress, grpNameDesc, null, EntIpAddress, "");
            new ElementDescription(equ, startId + 2, InternalStr.New("System Name"), grpNameDesc, null, EntSysName, "");
            new ElementDescription(equ, startId + 3, InternalStr.New("System Description"), grpNameDesc, null, EntSysDesc, "");
            new ElementDescription(equ, startId + 4, InternalStr.New("System Location"), grpNameDesc, null, EntSysLocation, "");
        }
    }

    /// <summary>
    /// Concrete device with no model-specific data. Its identity getters return empty strings, its
    /// refresh hooks do nothing, and site integration and removal always report success.
    /// </summary>
    public class GenericEthernetSnmpDevice : EthernetSnmpDevice
    {

        public GenericEthernetSnmpDevice(DeviceInfoEth devInfoSNMP, EthDevMgr ethDevMgr) : base(devInfoSNMP, ethDevMgr)
        {

        }

        public override string GetDevReferenceName()
        {
            return "";
        }

        public override string GetSerial()
        {
            return "";
        }

        public override string GetSoftware()
        {
            return "";
        }

        public override string GetExtraInfo()
        {
            return "";
        }


        public override void RefreshSlow()
        {
        }

        public override void RefreshData()
        {
        }

        public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
        {
            return true;
        }

        public override bool ManageRemoval()
        {
            return true;
        }
    }
}
