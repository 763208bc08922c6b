// Stands in for nsoftware.IPWorksSSNMP (the IPWorks SNMP library's Snmpmgr and Snmptrapmgr
// components, their objects, enums and event arguments), which no package registry serves. Only
// the members the program calls are here. They do real SNMP v1/v2c over UDP with the messages of
// ZalmeMex.SnmpLib.SnmpPacket; SNMPv3 settings are kept but not used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZalmeMex.SnmpLib;

namespace nsoftware.IPWorksSSNMP
{
    /// <summary>
    /// The receive of the managers' loops: the next datagram on udp and its sender; null once udp
    /// is closed or no longer the one in use (a socket error while in use is passed over).
    /// </summary>
    internal static class UdpReceive
    {
        internal static byte[] Next(UdpClient udp, Func<bool> inUse, ref IPEndPoint remote)
        {
            while (true)
            {
                try
                {
                    return udp.Receive(ref remote);
                }
                catch (ObjectDisposedException)
                {
                    return null;
                }
                catch (SocketException)
                {
                    if (!inUse())
                    {
                        return null;
                    }
                }
            }
        }
    }

    public enum SNMPObjectTypes
    {
        otInteger = 2,
        otOctetString = 4,
        otNull = 5,
        otObjectID = 6,
        otIPAddress = 64,
        otCounter32 = 65,
        otGauge32 = 66,
        otTimeTicks = 67,
        otOpaque = 68,
        otNSAP = 69,
        otCounter64 = 70,
        otUnsignedInteger32 = 71,
        otNoSuchObject = 128,
        otNoSuchInstance = 129,
        otEndOfMibView = 130
    }

    public enum SnmpmgrSNMPVersions
    {
        snmpverV1 = 1,
        snmpverV2c = 2,
        snmpverV3 = 3
    }

    public enum SnmpmgrEncryptionAlgorithms
    {
        encraDES = 1,
        encraAES = 2,
        encra3DES = 3
    }

    public enum SnmpmgrAuthenticationProtocols
    {
        authpHMACMD596 = 1,
        authpHMACSHA96 = 2
    }

    public class IPWorksSSNMPException : Exception
    {
        public IPWorksSSNMPException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    /// <summary>
    /// One SNMP variable: its OID, value (as text) and type.
    /// </summary>
    public class SNMPObject : IDisposable
    {
        public SNMPObject()
        {
            Oid = string.Empty;
            Value = string.Empty;
            ObjectType = SNMPObjectTypes.otNull;
        }

        public SNMPObject(string oid) : this()
        {
            Oid = oid;
        }

        public SNMPObject(string oid, byte[] value, SNMPObjectTypes objectType) : this(oid)
        {
            ObjectType = objectType;
            Value = value == null ? string.Empty : System.Text.Encoding.UTF8.GetString(value);
        }

        public string Oid { get; set; }

        public string Value { get; set; }

        public SNMPObjectTypes ObjectType { get; set; }

        internal SnmpVarBind ToVarBind()
        {
            return SnmpVarBind.FromText(Oid, (byte)ObjectType, Value);
        }

        internal static SNMPObject FromVarBind(SnmpVarBind vb)
        {
            return new SNMPObject(vb.Oid) { ObjectType = (SNMPObjectTypes)vb.Type, Value = vb.ValueAsText };
        }

        public void Dispose()
        {
        }
    }

    public class SNMPObjectList : IEnumerable<SNMPObject>
    {
        private readonly List<SNMPObject> _list = new List<SNMPObject>();

        public int Count
        {
            get { lock (_list) { return _list.Count; } }
        }

        public SNMPObject this[int index]
        {
            get { lock (_list) { return _list[index]; } }
            set { lock (_list) { _list[index] = value; } }
        }

        public void Add(SNMPObject item)
        {
            lock (_list)
            {
                _list.Add(item);
            }
        }

        public void Clear()
        {
            lock (_list)
            {
                _list.Clear();
            }
        }

        internal List<SNMPObject> Snapshot()
        {
            lock (_list)
            {
                return new List<SNMPObject>(_list);
            }
        }

        internal void ReplaceWith(IEnumerable<SNMPObject> items)
        {
            lock (_list)
            {
                _list.Clear();
                _list.AddRange(items);
            }
        }

        public IEnumerator<SNMPObject> GetEnumerator()
        {
            return Snapshot().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SnmpmgrResponseEventArgs : EventArgs
    {
        public int RequestId { get; internal set; }

        public int ErrorStatus { get; internal set; }

        public int ErrorIndex { get; internal set; }

        public string ErrorDescription { get; internal set; }

        public string SourceAddress { get; internal set; }

        public int SourcePort { get; internal set; }
    }

    public class SnmpmgrErrorEventArgs : EventArgs
    {
        public int ErrorCode { get; internal set; }

        public string Description { get; internal set; }

        public override string ToString()
        {
            return ErrorCode + ": " + Description;
        }
    }

    public class SnmpmgrBadPacketEventArgs : EventArgs
    {
        public byte[] Packet { get; internal set; }

        public string SourceAddress { get; internal set; }

        public int SourcePort { get; internal set; }

        public string ErrorDescription { get; internal set; }

        public override string ToString()
        {
            return SourceAddress + ":" + SourcePort + " " + ErrorDescription;
        }
    }

    /// <summary>
    /// SNMP manager: sends get/get-next/set requests to RemoteHost:RemotePort. With Timeout above 0
    /// a send waits up to Timeout seconds for the response (OnResponse is raised before it returns)
    /// and throws when none comes; with Timeout 0 it returns at once and OnResponse comes later.
    /// </summary>
    public class Snmpmgr : IDisposable
    {
        private readonly object _lock = new object();
        private UdpClient _udp;
        private Thread _receiver;
        private int _requestId = new Random().Next(1, 100000);
        private int _pendingRequestId = -1;
        private readonly AutoResetEvent _responseArrived = new AutoResetEvent(false);

        public Snmpmgr()
        {
            Objects = new SNMPObjectList();
            RemotePort = 161;
            Community = "public";
            SNMPVersion = SnmpmgrSNMPVersions.snmpverV2c;
            Timeout = 60;
        }

        public event EventHandler<SnmpmgrResponseEventArgs> OnResponse;

        public event EventHandler<SnmpmgrErrorEventArgs> OnError;

        public event EventHandler<SnmpmgrBadPacketEventArgs> OnBadPacket;

        /// <summary>
        /// Set but never read in this stub, while the IPWorks components use it as their runtime
        /// license.
        /// </summary>
        public string RuntimeLicense { get; set; }

        public string RemoteHost { get; set; }

        public int RemotePort { get; set; }

        public string Community { get; set; }

        public SnmpmgrSNMPVersions SNMPVersion { get; set; }

        /// <summary>
        /// Seconds a send waits for the response; 0 sends without waiting.
        /// </summary>
        public int Timeout { get; set; }

        public string User { get; set; }

        public SnmpmgrEncryptionAlgorithms EncryptionAlgorithm { get; set; }

        public string EncryptionPassword { get; set; }

        public SnmpmgrAuthenticationProtocols AuthenticationProtocol { get; set; }

        public string AuthenticationPassword { get; set; }

        public SNMPObjectList Objects { get; private set; }

        /// <summary>
        /// The id the next request takes.
        /// </summary>
        public int RequestId
        {
            get { lock (_lock) { return _requestId; } }
            set { lock (_lock) { _requestId = value; } }
        }

        /// <summary>
        /// Ignores the setting and always returns an empty string, unlike the IPWorks Config, which
        /// applies the setting or returns the value it asks for.
        /// </summary>
        public string Config(string configurationString)
        {
            return string.Empty;
        }

        /// <summary>
        /// True opens the UDP socket and starts receiving responses.
        /// </summary>
        public bool Active
        {
            get { return _udp != null; }
            set
            {
                if (value && _udp == null)
                {
                    _udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                    _receiver = new Thread(ReceiveLoop) { IsBackground = true, Name = "Snmpmgr" };
                    _receiver.Start(_udp);
                }
                else if (!value && _udp != null)
                {
                    _udp.Close();
                    _udp = null;
                }
            }
        }

        public void SendGetRequest()
        {
            Send(SnmpPacket.GetRequest);
        }

        public void SendGetNextRequest()
        {
            Send(SnmpPacket.GetNextRequest);
        }

        public void SendSetRequest()
        {
            Send(SnmpPacket.SetRequest);
        }

        private void Send(byte pduType)
        {
            Active = true;
            // Any version other than snmpverV1, snmpverV3 included, is sent here as a v2c message
            // with the community string, and User, encryption and authentication are not used,
            // unlike the IPWorks manager, which sends SNMPv3 with those settings.
            var packet = new SnmpPacket
            {
                Version = SNMPVersion == SnmpmgrSNMPVersions.snmpverV1 ? SnmpPacket.VersionV1 : SnmpPacket.VersionV2c,
                Community = Community,
                PduType = pduType
            };
            foreach (SNMPObject obj in Objects)
            {
                packet.VarBinds.Add(pduType == SnmpPacket.SetRequest ? obj.ToVarBind() : new SnmpVarBind(obj.Oid, SnmpVarBind.TagNull, null));
            }
            lock (_lock)
            {
                packet.RequestId = _requestId;
                _pendingRequestId = _requestId;
                _requestId++;
            }
            _responseArrived.Reset();
            byte[] data = packet.Encode();
            _udp.Send(data, data.Length, RemoteHost, RemotePort);

            if (Timeout > 0)
            {
                if (!_responseArrived.WaitOne(Timeout * 1000))
                {
                    throw new IPWorksSSNMPException(301, "Timeout: no response from " + RemoteHost + ":" + RemotePort + ".");
                }
                lock (_lock)
                {
                    if (_lastErrorStatus != SnmpPacket.NoError)
                    {
                        throw new IPWorksSSNMPException(_lastErrorStatus, "SNMP error status " + _lastErrorStatus + " at index " + _lastErrorIndex + ".");
                    }
                }
            }
        }

        private int _lastErrorStatus;
        private int _lastErrorIndex;

        private void ReceiveLoop(object state)
        {
            var udp = (UdpClient)state;
            while (true)
            {
                IPEndPoint remote = null;
                byte[] data = UdpReceive.Next(udp, () => _udp == udp, ref remote);
                if (data == null)
                {
                    return;
                }

                SnmpPacket packet;
                try
                {
                    packet = SnmpPacket.Decode(data, data.Length);
                }
                catch (Exception e)
                {
                    EventHandler<SnmpmgrBadPacketEventArgs> bad = OnBadPacket;
                    if (bad != null)
                    {
                        bad(this, new SnmpmgrBadPacketEventArgs { Packet = data, SourceAddress = remote.Address.ToString(), SourcePort = remote.Port, ErrorDescription = e.Message });
                    }
                    continue;
                }
                if (packet.PduType != SnmpPacket.GetResponse)
                {
                    continue;
                }

                bool awaited;
                lock (_lock)
                {
                    awaited = packet.RequestId == _pendingRequestId;
                    if (awaited)
                    {
                        _pendingRequestId = -1;
                        _lastErrorStatus = packet.ErrorStatus;
                        _lastErrorIndex = packet.ErrorIndex;
                    }
                }
                if (!awaited)
                {
                    continue;
                }

                var objects = new List<SNMPObject>();
                foreach (SnmpVarBind vb in packet.VarBinds)
                {
                    objects.Add(SNMPObject.FromVarBind(vb));
                }
                Objects.ReplaceWith(objects);

                if (packet.ErrorStatus != SnmpPacket.NoError)
                {
                    EventHandler<SnmpmgrErrorEventArgs> error = OnError;
                    if (error != null)
                    {
                        error(this, new SnmpmgrErrorEventArgs { ErrorCode = packet.ErrorStatus, Description = "SNMP error status " + packet.ErrorStatus + " at index " + packet.ErrorIndex + "." });
                    }
                }
                EventHandler<SnmpmgrResponseEventArgs> response = OnResponse;
                if (response != null)
                {
                    response(this, new SnmpmgrResponseEventArgs
                    {
                        RequestId = packet.RequestId,
                        ErrorStatus = packet.ErrorStatus,
                        ErrorIndex = packet.ErrorIndex,
                        ErrorDescription = packet.ErrorStatus == SnmpPacket.NoError ? string.Empty : "SNMP error status " + packet.ErrorStatus + ".",
                        SourceAddress = remote.Address.ToString(),
                        SourcePort = remote.Port
                    });
                }
                _responseArrived.Set();
            }
        }

        public void Dispose()
        {
            Active = false;
        }
    }

    public class SnmptrapmgrTrapEventArgs : EventArgs
    {
        public string SourceAddress { get; internal set; }

        public int SourcePort { get; internal set; }

        public string TrapOID { get; internal set; }

        public long TimeStamp { get; internal set; }

        public string Community { get; internal set; }

        public string User { get; internal set; }

        public int SecurityLevel { get; internal set; }
    }

    public class SnmptrapmgrCheckEngineEventArgs : EventArgs
    {
        public string RemoteAddress { get; internal set; }

        public int RemotePort { get; internal set; }

        public bool Accept { get; set; }
    }

    public class SnmptrapmgrGetUserSecurityLevelEventArgs : EventArgs
    {
        public string User { get; internal set; }

        public int SecurityLevel { get; set; }
    }

    public class SnmptrapmgrBadPacketEventArgs : EventArgs
    {
        public byte[] Packet { get; internal set; }

        public string SourceAddress { get; internal set; }

        public int SourcePort { get; internal set; }

        public string ErrorDescription { get; internal set; }
    }

    /// <summary>
    /// SNMP trap receiver: listens on LocalPort (162 by default) and raises OnTrap for each v1 or
    /// v2c trap, with Objects holding the trap's variables.
    /// </summary>
    public class Snmptrapmgr : IDisposable
    {
        public delegate void OnCheckEngineHandler(object sender, SnmptrapmgrCheckEngineEventArgs e);

        public delegate void OnGetUserSecurityLevelHandler(object sender, SnmptrapmgrGetUserSecurityLevelEventArgs e);

        public delegate void OnTrapHandler(object sender, SnmptrapmgrTrapEventArgs e);

        public delegate void OnBadPacketHandler(object sender, SnmptrapmgrBadPacketEventArgs e);

        private const string SnmpTrapOid = "1.3.6.1.6.3.1.1.4.1.0";
        private const string SysUpTime = "1.3.6.1.2.1.1.3.0";

        private UdpClient _udp;

        public Snmptrapmgr()
        {
            Objects = new SNMPObjectList();
            LocalPort = 162;
            LocalHost = "0.0.0.0";
        }

        /// <summary>
        /// Neither this event nor OnGetUserSecurityLevel is ever raised in this stub, which takes
        /// no SNMPv3 traps, while the IPWorks trap manager raises them for SNMPv3 packets.
        /// </summary>
        public event OnCheckEngineHandler OnCheckEngine;

        public event OnGetUserSecurityLevelHandler OnGetUserSecurityLevel;

        public event OnTrapHandler OnTrap;

        public event OnBadPacketHandler OnBadPacket;

        public string RuntimeLicense { get; set; }

        public int LocalPort { get; set; }

        public string LocalHost { get; set; }

        public SNMPObjectList Objects { get; private set; }

        public bool Active
        {
            get { return _udp != null; }
            set
            {
                if (value && _udp == null)
                {
                    _udp = new UdpClient(new IPEndPoint(IPAddress.Parse(LocalHost), LocalPort));
                    new Thread(ReceiveLoop) { IsBackground = true, Name = "Snmptrapmgr" }.Start(_udp);
                }
                else if (!value && _udp != null)
                {
                    _udp.Close();
                    _udp = null;
                }
            }
        }

        private void ReceiveLoop(object state)
        {
            var udp = (UdpClient)state;
            while (true)
            {
                IPEndPoint remote = null;
                byte[] data = UdpReceive.Next(udp, () => _udp == udp, ref remote);
                if (data == null)
                {
                    return;
                }

                SnmpPacket packet = null;
                string error = null;
                try
                {
                    packet = SnmpPacket.Decode(data, data.Length);
                    if (packet.PduType != SnmpPacket.TrapV1 && packet.PduType != SnmpPacket.TrapV2 && packet.PduType != SnmpPacket.InformRequest)
                    {
                        error = "Not a trap.";
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                if (error != null)
                {
                    OnBadPacketHandler bad = OnBadPacket;
                    if (bad != null)
                    {
                        bad(this, new SnmptrapmgrBadPacketEventArgs { Packet = data, SourceAddress = remote.Address.ToString(), SourcePort = remote.Port, ErrorDescription = error });
                    }
                    continue;
                }

                var args = new SnmptrapmgrTrapEventArgs { SourceAddress = remote.Address.ToString(), SourcePort = remote.Port, Community = packet.Community };
                var objects = new List<SNMPObject>();
                if (packet.PduType == SnmpPacket.TrapV1)
                {
                    // RFC 3584: a generic trap maps to snmpTraps.(generic + 1), an enterprise trap
                    // to enterprise.0.specific.
                    args.TrapOID = packet.GenericTrap == 6 ? packet.Enterprise + ".0." + packet.SpecificTrap : "1.3.6.1.6.3.1.1.5." + (packet.GenericTrap + 1);
                    args.TimeStamp = packet.TimeStamp;
                    foreach (SnmpVarBind vb in packet.VarBinds)
                    {
                        objects.Add(SNMPObject.FromVarBind(vb));
                    }
                }
                else
                {
                    foreach (SnmpVarBind vb in packet.VarBinds)
                    {
                        if (vb.Oid == SnmpTrapOid)
                        {
                            args.TrapOID = vb.ValueAsText;
                        }
                        else if (vb.Oid == SysUpTime)
                        {
                            args.TimeStamp = (long)Ber.DecodeUnsigned(vb.Value);
                        }
                        else
                        {
                            objects.Add(SNMPObject.FromVarBind(vb));
                        }
                    }
                    if (packet.PduType == SnmpPacket.InformRequest)
                    {
                        packet.PduType = SnmpPacket.GetResponse;
                        byte[] answer = packet.Encode();
                        udp.Send(answer, answer.Length, remote);
                    }
                }
                Objects.ReplaceWith(objects);
                OnTrapHandler trap = OnTrap;
                if (trap != null)
                {
                    trap(this, args);
                }
            }
        }

        public void Dispose()
        {
            Active = false;
        }
    }
}
