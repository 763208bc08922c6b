/*
 * Abstract base for a device whose values are read over SNMP. Its entries are kept in EntriesSnmp,
 * keyed by OID. UpdateEntriesToUpdate queues the entries whose NextTick has passed. RefreshSlow
 * then sends up to ten of the queued OIDs per call through one reused SnmpRequest and hands each
 * result to the matching entry. ManageTrap feeds trap values into the same entries, and
 * GlobalNextTick limits how often the queue is rebuilt.
 */
namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    using System;
    using System.Collections.Generic;
    using ZalmeMex.Collections;
    using static ZalmeMex.Elements.SomeEnum;
    using ZalmeMex.EquipmentBase;
    using ZalmeMex.Entry;
    using ZalmeMex.Features.Inventory;
    using ZalmeMex.Features.Time;
    using ZalmeMex.Monitoring;
    using nsoftware.IPWorksSSNMP;

    public abstract class SnmpDevice : IDevice
    {
        protected readonly LinkableElements LinkableElements = new LinkableElements();
        public static string MyType = "undefined";
        public static string MySubType = "undefined";
        public Dictionary<string, EntrySNMP> EntriesSnmp = new Dictionary<string, EntrySNMP>();
        public CollectionIEntry<IEntryK> DicoEntries = new CollectionIEntry<IEntryK>();
        public Dictionary<string, SNMPTrapOid> EntriesSnmpTrap = new Dictionary<string, SNMPTrapOid>();
        public DeviceInfoSnmp DeviceInfoSnmp;
        public List<EntrySNMP> EntriesToUpdate = new List<EntrySNMP>();
        private SnmpRequest _snmpRequest;
        public int GlobalNextTick;
        private DeviceInfo _info;
        private Equipment _equipmentSimpleLink;
        private readonly List<LinkableElements> _collectionOfLinkable = new List<LinkableElements>();

        /// <summary>
        /// GlobalNextTick starts at the current tick, so the first scan is not delayed. Info and
        /// DeviceInfoSnmp refer to the same object. The shared trap manager is initialised only if
        /// it is not already active.
        /// </summary>
        public SnmpDevice(CompasGlobals compasMonitoringGlobals, DeviceInfoSnmp deviceInfoSnmp)
        {
            GlobalNextTick = TimeMgr.CachedTickCount;
            this.DeviceInfoSnmp = deviceInfoSnmp;
            this.Info = this.DeviceInfoSnmp;
            if (!compasMonitoringGlobals.SnmpTrapManager.IsActive)
            {
                compasMonitoringGlobals.SnmpTrapManager.Init();
            }
        }

        public List<LinkableElements> CollectionOfLinkable
        {
            get { return this._collectionOfLinkable; }
        }

        public uint IdForSorting
        {
            get { return (this.Info.Index); }
        }

        /// <summary>
        /// Sends at most ten OIDs per call, taken from the front of the queue. For example, 23
        /// queued entries go out as 10, then 10, then 3; once the queue is empty, a rescan is
        /// attempted.
        /// </summary>
        private void RefreshEntries()
        {
            List<string> lstreq = new List<string>();
            int i = 0;

            for (int k = 0; k < this.EntriesToUpdate.Count && k < 10; k++)
            {
                EntrySNMP entri = this.EntriesToUpdate[k];
                lstreq.Add(entri.Oid);
                i++;
                entri.AskRefreshOnGoing();
            }

            // The taken entries are removed after the loop, because removing them inside it would
            // shift the indexes being read.
            for (int j = 0; j < i; j++)
            {
                this.EntriesToUpdate.RemoveAt(0);
            }

            // New SnmpRequest
            if (this._snmpRequest == null)
            {
                // The request is created on first use from the address, port and read community,
                // then reused as long as it exists.
                this._snmpRequest = new SnmpRequest(this.DeviceInfoSnmp.IpAddress, this.DeviceInfoSnmp.Port, this.DeviceInfoSnmp.ReadCommunity);
            }

            if (lstreq.Count > 0)
            {
                // Make snmp request
                List<SNMPObject> result = this._snmpRequest.MakeSnmpRequest(lstreq);
                foreach (SNMPObject snmpObject in result)
                {
                    // The lookup uses the indexer, so every OID in the result must be a key in
                    // EntriesSnmp.
                    this.EntriesSnmp[snmpObject.Oid].NewRefresh(snmpObject);
                }
            }

            if (this.EntriesToUpdate.Count == 0)
            {
                this.UpdateEntriesToUpdate();
            }
        }

        public void ManageTrap(SnmptrapmgrTrapEventArgs trap, SNMPObjectList objlist)
        {
            foreach (SNMPObject snmpObject in objlist)
            {
                // Trap values for OIDs this device does not hold are ignored.
                if (this.EntriesSnmp.ContainsKey(snmpObject.Oid))
                {
                    this.EntriesSnmp[snmpObject.Oid].NewRefresh(snmpObject);
                }
            }
        }


        /// <summary>
        /// Does nothing while entries are still queued or while GlobalNextTick lies in the future.
        /// Ticks are compared by subtracting them, which keeps the order right when the int counter
        /// wraps around.
        /// </summary>
        public void UpdateEntriesToUpdate()
        {
            if (this.EntriesToUpdate.Count > 0)
            {
                return;
            }

            int currenttick = TimeMgr.CachedTickCount;

            if (this.GlobalNextTick - currenttick > 0)
            {
                return;
            }

            // The next scan happens at most 1000 ticks later, or earlier if an entry is due
            // sooner. For example, with the current tick at 5000, the limit becomes 6000. An entry
            // due at 5400 lowers it to 5400, and an entry due at 4990 is queued.
            this.GlobalNextTick = TimeMgr.CachedTickCount + 1000;

            foreach (var entry in this.EntriesSnmp.Values)
            {
                int newnexttick = entry.NextTick;
                // Entries with a RefreshTimems of 0 are never queued by this scan.
                if (entry.RefreshTimems == 0)
                {
                    continue;
                }

                if (newnexttick - currenttick < 0)
                {
                    this.EntriesToUpdate.Add(entry);
                    entry.ResetWaitTick();
                }
                else if (newnexttick - this.GlobalNextTick < 0)
                {
                    this.GlobalNextTick = newnexttick;
                }
            }
        }

        #region APICard

        public DeviceInfo Info
        {
            get { return (this._info); }
            set { this._info = value; }
        }

        public CollectionIEntry<IEntryK> Entries
        {
            get { return (this.DicoEntries); }
        }

        public void RefreshSlow()
        {
            this.RefreshEntries();
        }

        public Equipment EquipmentSimpleLink
        {
            get { return this._equipmentSimpleLink; }
            // Copies the linked equipment's index into DeviceInfoSnmp.EquIndex, or 0 when the link
            // is cleared.
            set
            {
                this._equipmentSimpleLink = value;
                if (this._equipmentSimpleLink != null)
                {
                    this.DeviceInfoSnmp.EquIndex = this._equipmentSimpleLink.Info.Index;
                }
                else
                {
                    this.DeviceInfoSnmp.EquIndex = 0;
                }
            }
        }

        public bool IsAvailable
        {
            get { return (true); }
        }

        public DevStatus DevStatus
        {
            get { return DevStatus.Ok; }
        }

        /// <summary>
        /// Always returns false, so no device compares equal to another, not even to itself.
        /// </summary>
        public bool EqualTo(IDevice idev)
        {
            return false;
        }

        #endregion
    }
}
