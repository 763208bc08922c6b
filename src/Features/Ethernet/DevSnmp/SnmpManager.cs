/*
 * Performs SNMP gets and sets against any host through one shared IPWorks manager, reconfiguring
 * host, port, community and timeout on every call. Both calls are marked Synchronized, so
 * concurrent callers take turns and cannot mix their settings on the single component. Unlike
 * SnmpDevMgrNsoftware, it keeps no per-device state, request ids or counters.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Features.Log;
using ZalmeMex.Monitoring;
using nsoftware.IPWorksSSNMP;

namespace ZalmeMex.Features.Ethernet.DevSnmp
{
    public class SnmpManager
    {
        private readonly nsoftware.IPWorksSSNMP.Snmpmgr _snmpmgr1;

        public SnmpManager()
        {
            try
            {
                _snmpmgr1 = new nsoftware.IPWorksSSNMP.Snmpmgr
                {
                    RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE",
                    SNMPVersion = nsoftware.IPWorksSSNMP.SnmpmgrSNMPVersions.snmpverV2c
                };
                Console.WriteLine("Created");
                _snmpmgr1.Config("GUIAvailable=False");
                _snmpmgr1.Objects.Clear();                
                _snmpmgr1.Active = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            Console.WriteLine("Created 2");
        }

        /// <summary>
        /// Sends one object with the given value and type. Returns true when the send raised no
        /// exception, and false after logging the exception to debugger.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public bool SnmpRequestSet(string ip, string community, int port, int timeout,string oid, string value, nsoftware.IPWorksSSNMP.SNMPObjectTypes type, CircularLog debugger)
        {
            _snmpmgr1.RemotePort = port;
            _snmpmgr1.RemoteHost = ip;
            _snmpmgr1.Community = community;

            // Timeout is set on every call, so each caller's value applies to its own request.
            _snmpmgr1.Timeout = timeout;

            _snmpmgr1.Objects.Clear();
            _snmpmgr1.Objects.Add(new nsoftware.IPWorksSSNMP.SNMPObject(oid));
            _snmpmgr1.Objects[0].Value = value;
            _snmpmgr1.Objects[0].ObjectType = type;
	
            try
            {
                _snmpmgr1.SendSetRequest();
                return true;
            }
            catch (Exception e)
            {
                debugger.Exception(e);
                return false;
            }

        }
        /// <summary>
        /// Returns the objects the manager holds after the send, one per requested OID on success.
        /// On an exception the error is logged to debugger, and the list comes back empty or partly
        /// filled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public List<nsoftware.IPWorksSSNMP.SNMPObject> MakeSnmpRequest(string ip, string community, int port, int timeout, List<string> oids, CircularLog debugger)
        {
            _snmpmgr1.RemotePort = port;
            _snmpmgr1.RemoteHost = ip;
            _snmpmgr1.Community = community;
            _snmpmgr1.Timeout = timeout;
            _snmpmgr1.Objects.Clear();

            foreach (string oid in oids)
            {
                _snmpmgr1.Objects.Add(new SNMPObject(oid, null, SNMPObjectTypes.otOctetString));
            }
            List<SNMPObject> ObjValue = new List<SNMPObject>();
            try
            {
                _snmpmgr1.SendGetRequest();
                foreach (SNMPObject objsnmp in _snmpmgr1.Objects)
                {
                    ObjValue.Add(objsnmp);
                }
            }
            catch (Exception e)
            {
                debugger.Exception(e);
            }
            return ObjValue;
        }

        /// <summary>
        /// Disposes the component on finalization and ignores any exception, as a finalizer has no
        /// caller to report to.
        /// </summary>
        ~SnmpManager()
        {
            try
            {
                if (_snmpmgr1 != null)
                {
                    _snmpmgr1.Dispose();
                }
            }
            catch (Exception)
            {

            }
        }
    }

}
