/*
 * Sends a device's batched SNMP gets without waiting and feeds the replies back into its entries.
 * SnmpDevMgr holds the per-device timing and counters that EthernetSnmpDevice reads.
 * SnmpDevMgrNsoftware builds its IPWorks manager on the first request and marks a request in
 * flight with the busy flag and a non-empty object list. It clears both either in the response
 * handler or when Busy finds the request timed out. The response handler ignores replies to older
 * request ids, refreshes entries by OID, then asks the device for the next batch.
 */
using System.Collections.Generic;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using nsoftware.IPWorksSSNMP;
using System;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public abstract class SnmpDevMgr
    {
        public int TickStartRequest;
        public int TickLastResponse;
        public uint LastGetDuration;
        public uint GetRequestCounter;
        public uint GetResponseCounter;
        public uint GetTimeoutCounter;
        /// <summary>
        /// Counts consecutive timeouts: Busy increments it and every accepted response sets it back
        /// to 0. The device counts as available while it is below 2.
        /// </summary>
        public uint CommFailureCounter;

        public abstract bool MakeSnmpRequest(List<string> oids);

        public abstract bool Busy { get; }

        public abstract bool SetSynchronous(EntryIntSNMP entry, int val);

        protected EthernetSnmpDevice _snmpDev;

        public SnmpDevMgr(EthernetSnmpDevice snmpDev)
        {
            // Both ticks start at construction, so the device's first minimal-gap check measures
            // from here.
            TickStartRequest = TimeMgr.CachedTickCount;
            TickLastResponse = TimeMgr.CachedTickCount;
            _snmpDev = snmpDev;
        }

        public CircularLog Logger
        {
            get { return _snmpDev.Logger; }
        }
    }

    public class SnmpDevMgrNsoftware : SnmpDevMgr //Only once per device, Global message handler for SNMP device
    {
        private nsoftware.IPWorksSSNMP.Snmpmgr _snmpmgr1;
        private int _lastRequestId;

        private bool busy;

        public override bool MakeSnmpRequest(List<string> oids)
        {
            if (_snmpmgr1 == null) InitManager();
            // Refuses a second request while one is pending, either by the flag or by objects left
            // in the list. The caller then keeps its batch and retries.
            if (busy || _snmpmgr1.Objects.Count > 0)
            {
                Console.WriteLine("STRANGE - REQUEST BUT BUSY");
                return false;
            }
            busy = true;
            foreach (string oid in oids)
            {
                // Each OID goes in with a null value; the response handler reads the reply values
                // back from this same Objects list.
                _snmpmgr1.Objects.Add(new SNMPObject(oid, null, SNMPObjectTypes.otOctetString));
            }
            try
            {
                TickStartRequest = TimeMgr.CachedTickCount;
                GetRequestCounter++;
                // The id is captured before sending so snmpmgr1_OnResponse can drop a late reply
                // to an earlier, timed-out request.
                _lastRequestId = _snmpmgr1.RequestId;
                _snmpmgr1.SendGetRequest();
            }
            catch (Exception e)
            {
                _snmpmgr1.Objects.Clear();
                Logger.Exception(e);
                return false;
            }
            return true;
        }
        public override bool Busy //Timeout is cached only once when starting the request to avoid additional timeout.
        {
            get
            {
                if (_snmpmgr1 == null)
                {
                    return false;
                }
                bool requestInProgress = busy || _snmpmgr1.Objects.Count > 0;
                if (!requestInProgress)
                {
                    return false;
                }
                // Example: with TimeoutMs 100 and a request started at tick 1000, a check at tick
                // 1150 clears the request and counts a timeout and a failure. It then reports not
                // busy so the device can send again.
                bool reqTimeoutExpired = TimeMgr.CachedTimeIsUp(TickStartRequest, (int)_snmpDev.TimeoutMs);
                if (reqTimeoutExpired)
                {
                    Console.WriteLine("TIMEOUT");
                    _snmpmgr1.Objects.Clear();
                    busy = false;
                    GetTimeoutCounter++;
                    CommFailureCounter++;
                    return false;
                }
                return true;
            }
        }

        public override bool SetSynchronous(EntryIntSNMP entry, int val)
        {
            return false;
        }

        public SnmpDevMgrNsoftware(EthernetSnmpDevice snmpDev) : base(snmpDev)
        {

        }
        private nsoftware.IPWorksSSNMP.SnmpmgrSNMPVersions ConvertSnmpVersion(ESnmpVersion ver)
        {
            switch (ver)
            {
                case ESnmpVersion.V1:
                    return SnmpmgrSNMPVersions.snmpverV1;
                case ESnmpVersion.V2c:
                    return SnmpmgrSNMPVersions.snmpverV2c;
                case ESnmpVersion.V3:
                    return SnmpmgrSNMPVersions.snmpverV3;
                default:
                    // Unrecognised versions fall back to v2c, the device default.
                    return SnmpmgrSNMPVersions.snmpverV2c;
            }
        }

        private void InitManager()
        {
            try
            {
                // Host, port, version and community are read once here, so later changes on the
                // device do not reach this manager.
                _snmpmgr1 = new Snmpmgr
                {
                    RemoteHost = _snmpDev.DeviceInfoEth.IpAddress,
                    RemotePort = (int)_snmpDev.DeviceInfoEth.Port,
                    RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE",
                    SNMPVersion = ConvertSnmpVersion(_snmpDev.SnmpVersion),
                    Community = _snmpDev.EntReadCommunity.Value
                };
                _snmpmgr1.Config("GUIAvailable=False");
                _snmpmgr1.OnResponse += snmpmgr1_OnResponse;
                _snmpmgr1.OnError += Snmpmgr1_OnOnError;
                _snmpmgr1.OnBadPacket += Snmpmgr1_OnOnBadPacket;
            
                _snmpmgr1.Objects.Clear();
                // The component's own timeout is 0; the wait is enforced instead by Busy using the
                // device's TimeoutMs.
                _snmpmgr1.Timeout = 0;
                _snmpmgr1.Active = true;
                busy = false;
            }
            catch (Exception e)
            {
                _snmpDev.Logger.Exception(e);
                Console.WriteLine(e);
            }
        }

        private void Snmpmgr1_OnOnBadPacket(object sender, SnmpmgrBadPacketEventArgs e)
        {
            Logger.Error("BadPacket:" + e.ToString());
        }

        private void Snmpmgr1_OnOnError(object sender, SnmpmgrErrorEventArgs e)
        {
            Logger.Error("SnmpError:" + e.ToString());
        }

        private void snmpmgr1_OnResponse(object sender, SnmpmgrResponseEventArgs e)
        {
            if (_lastRequestId != e.RequestId)
            {
                return;
            }
            CommFailureCounter = 0;
            TickLastResponse = TimeMgr.CachedTickCount;
            // The time from the send to this reply, shown in the device's debug output.
            LastGetDuration = TimeMgr.TimeMsSinceTick(TickStartRequest);
            GetResponseCounter++;
            try
            {
                if (_snmpmgr1.Objects.Count > 0)
                {
                    foreach (SNMPObject objSnmp in _snmpmgr1.Objects)
                    {
                        if (_snmpDev.EntriesSnmp.ContainsKey(objSnmp.Oid))
                        {
                            _snmpDev.EntriesSnmp[objSnmp.Oid].NewRefresh(objSnmp.Value);
                        }
                        else if (objSnmp.Oid.EndsWith(".0")) //if ends with .0, try to remove but only once
                        {
                            // Example: a reply for "1.3.6.1.2.1.1.5.0" with no entry is retried
                            // once as "1.3.6.1.2.1.1.5".
                            if (_snmpDev.EntriesSnmp.ContainsKey(objSnmp.Oid.Substring(0, objSnmp.Oid.Length - 2)))
                            {
                                _snmpDev.EntriesSnmp[objSnmp.Oid.Substring(0, objSnmp.Oid.Length - 2)].NewRefresh(objSnmp.Value);
                            }
                            else
                            {
                                if (PlatformMgr.IsEmulationMode)
                                {
                                    Console.WriteLine("SNMP update not in dico: " + objSnmp.Oid);
                                }
                            }
                        }
                        else
                        {
                            if (PlatformMgr.IsEmulationMode)
                            {
                                Console.WriteLine("SNMP update not in dico: " + objSnmp.Oid);
                            }
                        }
                    }
                    //when finished
                    _snmpmgr1.Objects.Clear();
                    // busy must be cleared before ContinueIfAny, or the device's Busy check would
                    // stop the next batch from being sent.
                    busy = false;
                    _snmpDev.ContinueIfAny();
                }
                else if (PlatformMgr.CompasMode == CompasMode.Pc)
                {
                    // A reply with no objects leaves busy set, so the request stays in flight
                    // until Busy times it out.
                    Console.WriteLine(e.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }
    }
}
