using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using nsoftware.IPWorksSSNMP;
using ZalmeMex.Authentication;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace ZalmeMex.SnmpLib
{
    /// <summary>
    /// The SNMP agent of the controller: answers get, get-next, get-bulk and set requests (SNMP v1
    /// and v2c over UDP) on the equipment tree under RootOid, and sends the cold-start,
    /// authentication-failure and alarm traps to the site's trap targets. The community is
    /// "user:password" of one of the controller's users (Authenticator.AuthenticateSNMPLogPass);
    /// the user's rights then apply.
    /// </summary>
    public class Snmp
    {
        /// <summary>
        /// Enterprise subtree of the equipments; the site's relative OIDs follow it.
        /// </summary>
        public const string RootOid = "1.3.6.1.4.1.26854.3.2.1.";

        /// <summary>
        /// The maker's enterprise OID, the agent's sysObjectID.
        /// </summary>
        public const string CompanyObjId = "1.3.6.1.4.1.26854";

        private const string SysUpTimeOid = "1.3.6.1.2.1.1.3.0";
        private const string SnmpTrapOidOid = "1.3.6.1.6.3.1.1.4.1.0";
        private const string TrapColdStartOid = "1.3.6.1.6.3.1.1.5.1";
        private const string TrapAuthenticationFailureOid = "1.3.6.1.6.3.1.1.5.5";
        private const int MaxWalkSteps = 100000;

        private readonly CompasGlobals _compasGlobals;
        private readonly object _usersLock = new object();
        private Dictionary<string, int> _communities = new Dictionary<string, int>();
        private readonly int _startTick = Environment.TickCount;
        private UdpClient _udpAgent;
        private volatile bool _keepRunning;
        private readonly object _sortedOidsLock = new object();
        private List<string> _sortedOids;
        private int _sortedOidsTick;

        /// <summary>
        /// UDP port the agent listens on.
        /// </summary>
        public int AgentPort = 161;

        /// <summary>
        /// UDP port traps are sent to on each target.
        /// </summary>
        public int TrapPort = 162;

        /// <summary>
        /// Community of the traps sent.
        /// </summary>
        public string TrapCommunity = "public";

        /// <summary>
        /// Set when a request came with an unknown community; the scheduled functions send the
        /// authentication-failure trap and clear it.
        /// </summary>
        public bool AuthenticationFailure;

        /// <summary>
        /// Requests received (snmpInPkts).
        /// </summary>
        public uint TotalCounter;

        /// <summary>
        /// Requests refused for their community (snmpInBadCommunityNames).
        /// </summary>
        public readonly EntUInt EntAuthFailureCounter = new EntUInt(0) { EntState = EEntState.Valid };

        /// <summary>
        /// Get requests answered with noSuchName (snmpOutNoSuchNames).
        /// </summary>
        public readonly EntUInt EntNoSuchNames = new EntUInt(0) { EntState = EEntState.Valid };

        public Snmp(CompasGlobals compasGlobals)
        {
            _compasGlobals = compasGlobals;
        }

        /// <summary>
        /// Time since the agent was made, in hundredths of a second.
        /// </summary>
        public uint SysUpTime
        {
            get { return (uint)(Environment.TickCount - _startTick) / 10; }
        }

        #region Agent

        /// <summary>
        /// Body of the "Snmp Agent" thread: listens on AgentPort and answers requests until Stop; returns at once
        /// (the exception in the debug list) when the port can't be bound.
        /// </summary>
        public void Init()
        {
            RefreshUsers();
            _keepRunning = true;
            try
            {
                _udpAgent = new UdpClient(new IPEndPoint(IPAddress.Any, AgentPort));
            }
            catch (SocketException ex)
            {
                // The port is taken or not allowed (below 1024 without rights): the agent stays off,
                // the rest of the program runs on (the thread runs once, an exception would end the program).
                _compasGlobals.Debug.AddToListExceptions(ex);
                return;
            }
            while (_keepRunning)
            {
                IPEndPoint remote = null;
                byte[] request;
                try
                {
                    request = _udpAgent.Receive(ref remote);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (NullReferenceException)
                {
                    break;
                }
                try
                {
                    byte[] response = ProcessRequest(request);
                    if (response != null)
                    {
                        _udpAgent.Send(response, response.Length, remote);
                    }
                }
                catch (Exception ex)
                {
                    _compasGlobals.Debug.AddToListExceptions(ex);
                }
            }
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Stop()
        {
            _keepRunning = false;
            if (_udpAgent != null)
            {
                _udpAgent.Close();
                _udpAgent = null;
            }
        }

        /// <summary>
        /// Forgets the communities already checked, after the users' table changed.
        /// </summary>
        public void RefreshUsers()
        {
            lock (_usersLock)
            {
                _communities = new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// The answer to one request datagram, or null when nothing is to be answered (not SNMP,
        /// no request, or an unknown community).
        /// </summary>
        public byte[] ProcessRequest(byte[] datagram)
        {
            SnmpPacket request;
            try
            {
                request = SnmpPacket.Decode(datagram, datagram.Length);
            }
            catch (FormatException)
            {
                return null;
            }
            if (request.PduType != SnmpPacket.GetRequest && request.PduType != SnmpPacket.GetNextRequest
                && request.PduType != SnmpPacket.SetRequest && request.PduType != SnmpPacket.GetBulkRequest)
            {
                return null;
            }

            TotalCounter++;
            int authId;
            lock (_usersLock)
            {
                if (!_communities.TryGetValue(request.Community, out authId))
                {
                    authId = Authenticator.AuthenticateSNMPLogPass(request.Community);
                    _communities[request.Community] = authId;
                }
            }
            if (authId < 0)
            {
                AuthenticationFailure = true;
                EntAuthFailureCounter.Value++;
                return null;
            }

            bool v1 = request.Version == SnmpPacket.VersionV1;
            var response = new SnmpPacket { Version = request.Version, Community = request.Community, PduType = SnmpPacket.GetResponse, RequestId = request.RequestId };

            switch (request.PduType)
            {
                case SnmpPacket.GetRequest:
                    for (int i = 0; i < request.VarBinds.Count && response.ErrorStatus == SnmpPacket.NoError; i++)
                    {
                        string oid = request.VarBinds[i].Oid;
                        int error;
                        SnmpVarBind vb = Get(oid, authId, out error);
                        if (vb == null)
                        {
                            if (error == SnmpPacket.NoSuchName)
                            {
                                EntNoSuchNames.Value++;
                            }
                            if (v1 || error != SnmpPacket.NoSuchName)
                            {
                                response.ErrorStatus = v1 ? SnmpPacket.NoSuchName : error;
                                response.ErrorIndex = i + 1;
                            }
                            else
                            {
                                vb = new SnmpVarBind(oid, SnmpVarBind.TagNoSuchObject, null);
                            }
                        }
                        response.VarBinds.Add(vb ?? new SnmpVarBind(oid, SnmpVarBind.TagNull, null));
                    }
                    break;

                case SnmpPacket.GetNextRequest:
                    for (int i = 0; i < request.VarBinds.Count && response.ErrorStatus == SnmpPacket.NoError; i++)
                    {
                        string oid = request.VarBinds[i].Oid;
                        SnmpVarBind vb = GetNext(oid, authId);
                        if (vb == null)
                        {
                            if (v1)
                            {
                                response.ErrorStatus = SnmpPacket.NoSuchName;
                                response.ErrorIndex = i + 1;
                                vb = new SnmpVarBind(oid, SnmpVarBind.TagNull, null);
                            }
                            else
                            {
                                vb = new SnmpVarBind(oid, SnmpVarBind.TagEndOfMibView, null);
                            }
                        }
                        response.VarBinds.Add(vb);
                    }
                    break;

                case SnmpPacket.GetBulkRequest:
                    {
                        int nonRepeaters = Math.Max(0, request.ErrorStatus);
                        int maxRepetitions = Math.Max(0, request.ErrorIndex);
                        for (int i = 0; i < request.VarBinds.Count && i < nonRepeaters; i++)
                        {
                            string oid = request.VarBinds[i].Oid;
                            response.VarBinds.Add(GetNext(oid, authId) ?? new SnmpVarBind(oid, SnmpVarBind.TagEndOfMibView, null));
                        }
                        var cursors = new List<string>();
                        for (int i = nonRepeaters; i < request.VarBinds.Count; i++)
                        {
                            cursors.Add(request.VarBinds[i].Oid);
                        }
                        for (int r = 0; r < maxRepetitions && cursors.Count > 0; r++)
                        {
                            bool anyLeft = false;
                            for (int c = 0; c < cursors.Count; c++)
                            {
                                SnmpVarBind vb = cursors[c] == null ? null : GetNext(cursors[c], authId);
                                if (vb == null)
                                {
                                    response.VarBinds.Add(new SnmpVarBind(cursors[c] ?? RootOid + "0", SnmpVarBind.TagEndOfMibView, null));
                                    cursors[c] = null;
                                }
                                else
                                {
                                    response.VarBinds.Add(vb);
                                    cursors[c] = vb.Oid;
                                    anyLeft = true;
                                }
                            }
                            if (!anyLeft)
                            {
                                break;
                            }
                        }
                        break;
                    }

                case SnmpPacket.SetRequest:
                    for (int i = 0; i < request.VarBinds.Count && response.ErrorStatus == SnmpPacket.NoError; i++)
                    {
                        SnmpVarBind vb = request.VarBinds[i];
                        int error = Set(vb.Oid, vb.ValueAsText, authId);
                        if (error != SnmpPacket.NoError)
                        {
                            response.ErrorStatus = v1 ? ToV1ErrorStatus(error) : error;
                            response.ErrorIndex = i + 1;
                        }
                    }
                    response.VarBinds.AddRange(request.VarBinds);
                    break;
            }

            if (response.ErrorStatus != SnmpPacket.NoError)
            {
                // An error answer carries the request's bindings (RFC 1157 4.1.2, RFC 3416 4.2.1).
                response.VarBinds = request.VarBinds;
            }
            byte[] encoded = response.Encode();
            // A get-bulk answer is cut to the bindings that fit (RFC 3416 4.2.3); the others get tooBig.
            while (request.PduType == SnmpPacket.GetBulkRequest && encoded.Length > 1472 && response.VarBinds.Count > 1)
            {
                response.VarBinds.RemoveAt(response.VarBinds.Count - 1);
                encoded = response.Encode();
            }
            if (encoded.Length > 1472 && response.VarBinds.Count > 1)
            {
                // A response that does not fit one datagram: tooBig, with the request's bindings.
                response.ErrorStatus = SnmpPacket.TooBig;
                response.ErrorIndex = 0;
                response.VarBinds = request.VarBinds;
                encoded = response.Encode();
            }
            return encoded;
        }

        /// <summary>
        /// The binding of one OID, or null with the error status that tells why.
        /// </summary>
        private SnmpVarBind Get(string oid, int authId, out int error)
        {
            error = SnmpPacket.NoSuchName;
            Equipment site = _compasGlobals.Site;
            if (site == null || !oid.StartsWith(RootOid, StringComparison.Ordinal))
            {
                return null;
            }
            string relOid = oid.Substring(RootOid.Length);
            SomeEnum.SetValueCode status = SomeEnum.SetValueCode.Ok;
            SnmpObjectCompas obj = site.SNMPGet(relOid, authId, ref status);
            if (obj == null)
            {
                if (status == SomeEnum.SetValueCode.AccessDenied)
                {
                    error = SnmpPacket.NoAccess;
                }
                return null;
            }
            try
            {
                return SnmpVarBind.FromText(oid, (byte)obj.ObjType, obj.ObjValue);
            }
            catch (FormatException)
            {
                // A number column holding text goes out as text.
                return SnmpVarBind.FromText(oid, SnmpVarBind.TagOctetString, obj.ObjValue);
            }
            catch (OverflowException)
            {
                return SnmpVarBind.FromText(oid, SnmpVarBind.TagOctetString, obj.ObjValue);
            }
        }

        /// <summary>
        /// The first readable binding after oid, or null at the end of the tree.
        /// </summary>
        private SnmpVarBind GetNext(string oid, int authId)
        {
            Equipment site = _compasGlobals.Site;
            if (site == null)
            {
                return null;
            }
            string root = RootOid.TrimEnd('.');
            string next;
            if (CompareOids(oid, root) <= 0 || !oid.StartsWith(RootOid, StringComparison.Ordinal))
            {
                if (CompareOids(oid, root) > 0)
                {
                    return null;
                }
                next = RootOid + "1.0";
            }
            else
            {
                // Also for an oid the tree doesn't hold (the prefix of a subtree, as a walk of one table starts).
                next = NextOid(site, oid);
            }
            for (int step = 0; step < MaxWalkSteps && next != null; step++)
            {
                int error;
                SnmpVarBind vb = Get(next, authId, out error);
                if (vb != null)
                {
                    return vb;
                }
                next = NextOid(site, next);
            }
            return null;
        }

        /// <summary>
        /// The first OID of the equipment tree after oid, or null when none follows.
        /// </summary>
        private string NextOid(Equipment site, string oid)
        {
            List<string> oids = SortedOids(site);
            int index = oids.BinarySearch(oid, Comparer<string>.Create(CompareOids));
            index = index < 0 ? ~index : index + 1;
            string next = index < oids.Count ? oids[index] : null;
            // In an equipment the chain from the first OID doesn't enter (level 3: a DC system's rectifiers, the
            // converters, a remote power feeding's CEMs and remote sites), the tree's own get-next goes on.
            string treeNext = TreeNextOid(site, oid);
            return treeNext != null && CompareOids(treeNext, oid) > 0 && (next == null || CompareOids(treeNext, next) < 0) ? treeNext : next;
        }

        /// <summary>
        /// The tree's get-next of oid (Equipment.SNMPGetNextOid), or null when it gives none.
        /// </summary>
        private static string TreeNextOid(Equipment site, string oid)
        {
            try
            {
                string nextRel = site.SNMPGetNextOid(oid.Substring(RootOid.Length));
                return string.IsNullOrEmpty(nextRel) ? null : RootOid + nextRel;
            }
            catch (FormatException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        /// <summary>
        /// Every OID of the equipment tree in OID order, made again after a second. The tree gives each
        /// table's ids in the order they were made (an id made after a higher one comes after it), so
        /// its chain from the first OID is sorted here.
        /// </summary>
        private List<string> SortedOids(Equipment site)
        {
            lock (_sortedOidsLock)
            {
                if (_sortedOids == null || Environment.TickCount - _sortedOidsTick > 1000)
                {
                    var oids = new List<string>();
                    var seen = new HashSet<string>();
                    string next = RootOid + "1.0";
                    for (int step = 0; step < MaxWalkSteps && seen.Add(next); step++)
                    {
                        oids.Add(next);
                        next = TreeNextOid(site, next);
                        if (next == null)
                        {
                            break;
                        }
                    }
                    oids.Sort(CompareOids);
                    _sortedOids = oids;
                    _sortedOidsTick = Environment.TickCount;
                }
                return _sortedOids;
            }
        }

        private static int CompareOids(string a, string b)
        {
            string[] x = a.Trim('.').Split('.');
            string[] y = b.Trim('.').Split('.');
            for (int i = 0; i < x.Length && i < y.Length; i++)
            {
                uint ux;
                uint uy;
                uint.TryParse(x[i], NumberStyles.None, CultureInfo.InvariantCulture, out ux);
                uint.TryParse(y[i], NumberStyles.None, CultureInfo.InvariantCulture, out uy);
                if (ux != uy)
                {
                    return ux < uy ? -1 : 1;
                }
            }
            return x.Length.CompareTo(y.Length);
        }

        /// <summary>
        /// Sets one value; the SNMP error status of the equipment tree's answer.
        /// </summary>
        private int Set(string oid, string value, int authId)
        {
            Equipment site = _compasGlobals.Site;
            if (site == null || !oid.StartsWith(RootOid, StringComparison.Ordinal))
            {
                return SnmpPacket.NoSuchName;
            }
            try
            {
                return site.SNMPSet(oid.Substring(RootOid.Length), value, authId);
            }
            catch (FormatException)
            {
                return SnmpPacket.NoSuchName;
            }
            catch (OverflowException)
            {
                return SnmpPacket.NoSuchName;
            }
        }

        /// <summary>
        /// RFC 3584 section 4.4: the v2 error statuses an SNMPv1 manager understands.
        /// </summary>
        private static int ToV1ErrorStatus(int error)
        {
            switch (error)
            {
                case SnmpPacket.NoError:
                case SnmpPacket.TooBig:
                case SnmpPacket.NoSuchName:
                case SnmpPacket.BadValue:
                case SnmpPacket.ReadOnly:
                case SnmpPacket.GenErr:
                    return error;
                case SnmpPacket.WrongValue:
                case SnmpPacket.WrongType:
                case SnmpPacket.InconsistentValue:
                    return SnmpPacket.BadValue;
                case SnmpPacket.ResourceUnavailable:
                case SnmpPacket.CommitFailed:
                    return SnmpPacket.GenErr;
                default:
                    return SnmpPacket.NoSuchName;
            }
        }

        #endregion Agent

        #region Traps

        public void SendTrapColdStart()
        {
            SendTrap(TrapColdStartOid, new List<SNMPObject>(), SiteTrapTargets);
        }

        public void SendTrapAuthenticationfailure()
        {
            SendTrap(TrapAuthenticationFailureOid, new List<SNMPObject>(), SiteTrapTargets);
        }

        /// <summary>
        /// Sends the alarm trap relTrapOid (relative to RootOid) with its objects to the targets,
        /// a comma-separated list of IP addresses.
        /// </summary>
        public void SendAlarmTrap(string relTrapOid, List<SNMPObject> objects, string targets)
        {
            SendTrap(RootOid + relTrapOid, objects, targets);
        }

        private string SiteTrapTargets
        {
            get { return _compasGlobals.Site != null ? _compasGlobals.Site.TrapTargetIPsMod : null; }
        }

        private void SendTrap(string trapOid, List<SNMPObject> objects, string targets)
        {
            if (string.IsNullOrEmpty(targets))
            {
                return;
            }
            var trap = new SnmpPacket { Version = SnmpPacket.VersionV2c, Community = TrapCommunity, PduType = SnmpPacket.TrapV2, RequestId = Environment.TickCount & 0x7FFFFFFF };
            trap.VarBinds.Add(SnmpVarBind.FromText(SysUpTimeOid, SnmpVarBind.TagTimeTicks, SysUpTime.ToString(CultureInfo.InvariantCulture)));
            trap.VarBinds.Add(SnmpVarBind.FromText(SnmpTrapOidOid, SnmpVarBind.TagObjectId, trapOid));
            foreach (SNMPObject obj in objects)
            {
                trap.VarBinds.Add(SnmpVarBind.FromText(obj.Oid, (byte)obj.ObjectType, obj.Value));
            }
            byte[] data = trap.Encode();
            using (var udp = new UdpClient())
            {
                foreach (string target in targets.Split(','))
                {
                    IPAddress address;
                    if (IPAddress.TryParse(target.Trim(), out address))
                    {
                        try
                        {
                            udp.Send(data, data.Length, new IPEndPoint(address, TrapPort));
                        }
                        catch (SocketException ex)
                        {
                            _compasGlobals.Debug.AddToListExceptions(ex);
                        }
                    }
                }
            }
        }

        #endregion Traps

        #region MIB

        /// <summary>
        /// Appends the MIB module of the equipment tree: the nodes down to RootOid, then each
        /// equipment's definitions.
        /// </summary>
        public void AddMibToStringBuilder(ref StringBuilder mib)
        {
            mib.Append("COMPAS-MIB DEFINITIONS ::= BEGIN\n\n");
            mib.Append("IMPORTS\n");
            mib.Append("    MODULE-IDENTITY, OBJECT-TYPE, NOTIFICATION-TYPE, Integer32, enterprises FROM SNMPv2-SMI\n");
            mib.Append("    DisplayString, RowStatus FROM SNMPv2-TC\n");
            mib.Append("    MODULE-COMPLIANCE, OBJECT-GROUP, NOTIFICATION-GROUP FROM SNMPv2-CONF;\n\n");
            mib.Append("compasMib MODULE-IDENTITY\n");
            mib.Append("    LAST-UPDATED \"201001010000Z\"\n");
            mib.Append("    ORGANIZATION \"\"\n");
            mib.Append("    CONTACT-INFO \"\"\n");
            mib.Append("    DESCRIPTION \"The equipments of the controller.\"\n");
            mib.Append("    ::= { enterprises 26854 }\n\n");
            mib.Append("compasProducts OBJECT IDENTIFIER ::= { compasMib 3 }\n");
            mib.Append("compasController OBJECT IDENTIFIER ::= { compasProducts 2 }\n\n");
            Equipment site = _compasGlobals.Site;
            if (site != null)
            {
                site.GetMyMib(ref mib, "site", "compasController", 1);
                AddSubEquipmentsMib(ref mib, site, "site");
            }
            mib.Append("END\n");
        }

        private static void AddSubEquipmentsMib(ref StringBuilder mib, Equipment equipment, string identifier)
        {
            var typeNodes = new HashSet<uint>();
            foreach (Equipment sub in equipment.ListOfSubEquipment)
            {
                string tag = sub.StdInfo.TagName;
                string typeNode = identifier + char.ToUpperInvariant(tag[0]) + tag.Substring(1);
                if (typeNodes.Add(sub.StdInfo.SNMPRelOid))
                {
                    mib.Append(typeNode + " OBJECT IDENTIFIER ::= { " + identifier + " " + sub.StdInfo.SNMPRelOid.ToString(CultureInfo.InvariantCulture) + " }\n\n");
                }
                string subIdentifier = typeNode + sub.Id.ToString(CultureInfo.InvariantCulture);
                sub.GetMyMib(ref mib, subIdentifier, typeNode, (int)sub.Id);
                AddSubEquipmentsMib(ref mib, sub, subIdentifier);
            }
        }

        #endregion MIB
    }
}
