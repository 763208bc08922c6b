/*
 * Runs blocking SNMP v2c GET requests against one host through an IPWorks Snmpmgr. The constructor
 * configures and activates the manager; MakeSnmpRequest loads the OIDs, sends the request and
 * spins until the OnResponse handler raises _resultAvailable, then returns the manager's objects.
 * That flag and the start tick are the only state shared between the calling thread and the
 * handler.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;
using nsoftware.IPWorksSSNMP;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public class SnmpRequest
    {
        private readonly Snmpmgr _snmpmgr1;
        /// <summary>
        /// Set only by snmpmgr1_OnResponse and polled by MakeSnmpRequest, which waits on nothing
        /// else.
        /// </summary>
        private bool _resultAvailable;
        int tickStartRequest;

        public SnmpRequest(string ip, uint port, string community){
            try
            {
                _snmpmgr1 = new Snmpmgr
                {
                    RemoteHost = ip,
                    RemotePort = (int) port,
                    RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE",
                    SNMPVersion = SnmpmgrSNMPVersions.snmpverV2c,
                    Community =  community
                };
                _snmpmgr1.Config("GUIAvailable=False");
                _snmpmgr1.OnResponse += snmpmgr1_OnResponse;

                _snmpmgr1.Objects.Clear();
                _snmpmgr1.Active = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public List<SNMPObject> MakeSnmpRequest(List<string> oids,  CircularLog log = null)
        {
             _resultAvailable = false;

            _snmpmgr1.Objects.Clear();

            // Each call replaces the previous OID list, so objects from an earlier request are not
            // returned.
            foreach (var oid in oids)
                _snmpmgr1.Objects.Add(new SNMPObject(oid, null, SNMPObjectTypes.otOctetString));

            _resultAvailable = false;

            _snmpmgr1.Timeout = 2; // 2 seconds

            var result = new List<SNMPObject>();

            try
            {
                tickStartRequest = CompasStaticVars.CachedTickCount;

                _snmpmgr1.SendGetRequest();

                // The loop ends only when the handler sets the flag, which it does in both its
                // success and its error branch.
                while (!_resultAvailable)
                {
                    System.Threading.Thread.Sleep(1);
                }

                foreach (SNMPObject obj in _snmpmgr1.Objects)
                {
                    result.Add(obj);
                }
            }
            catch (Exception e)
            {
                // On failure the list returned is whatever was collected, possibly empty, never
                // null.
                if (log != null)
                    log.Exception(e);
                if (CompasStaticVars.CompasMode == CompasMode.Pc)
                    Console.WriteLine(e);
            }
            return result;
        }

        /// <summary>
        /// Elapsed time is the tick difference from tickStartRequest; a reply with no objects is
        /// reported through ErrorDescription instead. The flag is set last, after logging.
        /// </summary>
        void snmpmgr1_OnResponse(object sender, SnmpmgrResponseEventArgs e)
        {
            if (_snmpmgr1.Objects.Count > 0)
            {
                if (CompasStaticVars.CompasMode == CompasMode.Pc)
                    Console.WriteLine(@"updated " + _snmpmgr1.Objects.Count + @"objects in {0} ms", CompasStaticVars.CachedTickCount - tickStartRequest);
            }
            else
            {
                if (CompasStaticVars.CompasMode == CompasMode.Pc)
                    Console.WriteLine(e.ErrorDescription);
            }
            _resultAvailable = true;
        }
        ~SnmpRequest()
        {
            try
            {
                if (_snmpmgr1 != null)
                    _snmpmgr1.Dispose();
            }
            catch (Exception){
            }
        }
    }
}
