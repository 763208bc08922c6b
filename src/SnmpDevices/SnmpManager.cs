/*
 * Sends SNMP v2c get and set requests through one IPWorks Snmpmgr instance that is created and
 * activated once. Each request writes host, port, community, timeout and the object list into that
 * shared instance and then sends. The Synchronized attribute locks on the SnmpManager instance, so
 * these calls run one at a time. Exceptions never escape: they go to the caller's CircularDebug,
 * and the method reports the failure through its return value.
 */
using System;
using System.Collections.Generic;
using nsoftware.IPWorksSSNMP;
using ZalmeMex.Monitoring;
using System.Threading;
using System.Runtime.CompilerServices;

namespace ZalmeMex.SnmpDevices
{
    public class SnmpManager
    {
        /// <summary>
        /// One manager instance is shared by every request, so the request methods are
        /// synchronized to keep concurrent calls from overwriting each other's target and object list.
        /// </summary>
        private readonly Snmpmgr _snmpmgr1;

        public SnmpManager()
        {
            _snmpmgr1 = new Snmpmgr
            {
                RuntimeLicense = "YOUR_IPWORKS_SNMP_RUNTIME_LICENSE",
                SNMPVersion = SnmpmgrSNMPVersions.snmpverV2c,
                User = "",
                EncryptionAlgorithm = SnmpmgrEncryptionAlgorithms.encraDES,
                EncryptionPassword = "",
                AuthenticationProtocol = SnmpmgrAuthenticationProtocols.authpHMACMD596,
                AuthenticationPassword = ""
            };

            _snmpmgr1.Objects.Clear();
            _snmpmgr1.Active = true;
            
        }

        /// <summary>
        /// meant to be done on a task
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool SnmpRequestSet(string ip, string community, int port, int timeout, string oid, string value, SNMPObjectTypes type, CircularDebug debugger)
        {
            _snmpmgr1.RemotePort = port;
            _snmpmgr1.RemoteHost = ip;
            _snmpmgr1.Community = community;
            _snmpmgr1.Timeout = timeout;

            _snmpmgr1.Objects.Clear();
            // The collection is cleared first, so exactly one object, at index 0, carries the OID,
            // value and type for this set.
            _snmpmgr1.Objects.Add(new SNMPObject(oid));
            _snmpmgr1.Objects[0].Value = value;
            _snmpmgr1.Objects[0].ObjectType = type;

            try
            {
                // Returns true only when the send completes without throwing; otherwise the
                // exception is logged and the method returns false.
                _snmpmgr1.SendSetRequest();
                return true;
            }
            catch (Exception ex)
            {
                debugger.AddException(ex);
            }
            return false;
        }

        /// <summary>
        /// meant to be done on a task
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<SNMPObject> MakeSnmpRequest(string ip, string community, int port, int timeout, List<string> oids, CircularDebug debugger)
        {
            _snmpmgr1.RemotePort = port;
            _snmpmgr1.RemoteHost = ip;
            _snmpmgr1.Community = community;
            _snmpmgr1.Timeout = timeout;

            _snmpmgr1.Objects.Clear();

            foreach (string oid in oids)
            {
                // Each OID goes in with no value. After the send, the code reads the same Objects
                // collection to gather what came back.
                _snmpmgr1.Objects.Add(new SNMPObject(oid, (byte[])null, SNMPObjectTypes.otOctetString));
            }
            List<SNMPObject> snmpObjList = new List<SNMPObject>();

            try
            {
                // If the send throws, nothing has been copied yet, so the caller receives an empty
                // list.
                _snmpmgr1.SendGetRequest();
                foreach (SNMPObject so in _snmpmgr1.Objects)
                {
                    snmpObjList.Add(so);
                }
            }
            catch (Exception ex)
            {
                debugger.AddException(ex);
            }
            return snmpObjList;
        }

        /// <summary>
        /// Disposes the shared instance when the manager is collected; exceptions are swallowed so
        /// the finalizer cannot throw.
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
