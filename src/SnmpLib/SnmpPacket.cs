/*
 * Encodes and decodes SNMP v1 and v2c messages with a small BER codec. Encode builds each nesting
 * level in its own MemoryStream, innermost first, so Ber.Write can put the finished content's
 * definite length in front of it. Decode walks the same nesting with one Ber.Reader per
 * constructed value, each bounded to its parent's content. SnmpVarBind stores a value as raw
 * content bytes plus its tag, and converts to and from text through EncodeValue and DecodeValue,
 * which pick the Ber integer, unsigned or OID routine by tag. Structural problems found while
 * decoding are reported as FormatException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ZalmeMex.SnmpLib
{
    /// <summary>
    /// One variable binding: an object identifier, the BER tag of its value and the value's
    /// content bytes.
    /// </summary>
    public class SnmpVarBind
    {
        /// <summary>
        /// Universal tags 0x02 to 0x06, application tags 0x40 to 0x47 and context-specific
        /// exception tags 0x80 to 0x82; the last three carry no content, and EncodeValue returns an
        /// empty array for them.
        /// </summary>
        public const byte TagInteger = 0x02;
        public const byte TagOctetString = 0x04;
        public const byte TagNull = 0x05;
        public const byte TagObjectId = 0x06;
        public const byte TagIpAddress = 0x40;
        public const byte TagCounter32 = 0x41;
        public const byte TagGauge32 = 0x42;
        public const byte TagTimeTicks = 0x43;
        public const byte TagOpaque = 0x44;
        public const byte TagCounter64 = 0x46;
        public const byte TagUInteger32 = 0x47;
        public const byte TagNoSuchObject = 0x80;
        public const byte TagNoSuchInstance = 0x81;
        public const byte TagEndOfMibView = 0x82;

        public string Oid;
        public byte Type;
        public byte[] Value;

        public SnmpVarBind(string oid, byte type, byte[] value)
        {
            Oid = oid;
            Type = type;
            // A null value becomes an empty array, so Encode and DecodeValue can use Value.Length
            // without a null check; empty content is also what TagNull carries.
            Value = value ?? new byte[0];
        }

        /// <summary>
        /// A binding whose value is given as text: a number for the integer types, dotted arcs for
        /// an object identifier or an IP address, the text itself for an octet string.
        /// </summary>
        public static SnmpVarBind FromText(string oid, byte type, string text)
        {
            return new SnmpVarBind(oid, type, EncodeValue(type, text));
        }

        /// <summary>
        /// The value as text, in the same forms FromText takes.
        /// </summary>
        public string ValueAsText
        {
            get { return DecodeValue(Type, Value); }
        }

        public static byte[] EncodeValue(byte type, string text)
        {
            // Null text is treated as empty; for the numeric and OID types that then fails in
            // parsing, while an octet string becomes empty content.
            text = text ?? string.Empty;
            switch (type)
            {
                case TagInteger:
                    // Signed integers get minimal two's-complement content, e.g. "-129" gives FF
                    // 7F.
                    return Ber.EncodeInteger(long.Parse(text.Trim(), CultureInfo.InvariantCulture));
                case TagCounter32:
                case TagGauge32:
                case TagTimeTicks:
                case TagUInteger32:
                case TagCounter64:
                    // The unsigned application types share one path; ulong.Parse throws on a
                    // negative number, and 128 becomes 00 80 so it does not read as negative.
                    return Ber.EncodeUnsigned(ulong.Parse(text.Trim(), CultureInfo.InvariantCulture));
                case TagObjectId:
                    return Ber.EncodeOid(text);
                case TagIpAddress:
                    var ip = new byte[4];
                    string[] parts = text.Trim().Split('.');
                    for (int i = 0; i < 4 && i < parts.Length; i++)
                    {
                        ip[i] = byte.Parse(parts[i], CultureInfo.InvariantCulture);
                    }
                    return ip;
                case TagNull:
                case TagNoSuchObject:
                case TagNoSuchInstance:
                case TagEndOfMibView:
                    return new byte[0];
                default:
                    // Octet strings, Opaque and any tag not listed above take the text as UTF-8
                    // bytes.
                    return Encoding.UTF8.GetBytes(text);
            }
        }

        public static string DecodeValue(byte type, byte[] value)
        {
            switch (type)
            {
                case TagInteger:
                    return Ber.DecodeInteger(value).ToString(CultureInfo.InvariantCulture);
                case TagCounter32:
                case TagGauge32:
                case TagTimeTicks:
                case TagUInteger32:
                case TagCounter64:
                    return Ber.DecodeUnsigned(value).ToString(CultureInfo.InvariantCulture);
                case TagObjectId:
                    return Ber.DecodeOid(value);
                case TagIpAddress:
                    // Content that is not exactly four bytes yields an empty string rather than an
                    // exception.
                    return value.Length == 4 ? value[0] + "." + value[1] + "." + value[2] + "." + value[3] : string.Empty;
                case TagNull:
                case TagNoSuchObject:
                case TagNoSuchInstance:
                case TagEndOfMibView:
                    return string.Empty;
                default:
                    // Any other tag, including Opaque, is read back as UTF-8 text.
                    return Encoding.UTF8.GetString(value);
            }
        }
    }

    /// <summary>
    /// An SNMP v1 or v2c message (RFC 1157, RFC 3416) and its BER encoding.
    /// </summary>
    public class SnmpPacket
    {
        /// <summary>
        /// Values of the message's version field: 0 for v1 and 1 for v2c; Decode rejects any other.
        /// </summary>
        public const int VersionV1 = 0;
        public const int VersionV2c = 1;

        /// <summary>
        /// Constructed context-specific PDU tags; Decode reads 0xA4 with the v1 trap layout and
        /// every other tag from 0xA0 to 0xA7 with the request/response layout.
        /// </summary>
        public const byte GetRequest = 0xA0;
        public const byte GetNextRequest = 0xA1;
        public const byte GetResponse = 0xA2;
        public const byte SetRequest = 0xA3;
        public const byte TrapV1 = 0xA4;
        public const byte GetBulkRequest = 0xA5;
        public const byte InformRequest = 0xA6;
        public const byte TrapV2 = 0xA7;

        public const int NoError = 0;
        public const int TooBig = 1;
        public const int NoSuchName = 2;
        public const int BadValue = 3;
        public const int ReadOnly = 4;
        public const int GenErr = 5;
        public const int NoAccess = 6;
        public const int WrongType = 7;
        public const int WrongValue = 10;
        public const int NoCreation = 11;
        public const int InconsistentValue = 12;
        public const int ResourceUnavailable = 13;
        public const int CommitFailed = 14;
        public const int AuthorizationError = 16;
        public const int NotWritable = 17;

        public int Version = VersionV2c;
        public string Community = "public";
        public byte PduType = GetRequest;
        public int RequestId;
        /// <summary>
        /// Error status; non-repeaters in a get-bulk request.
        /// </summary>
        public int ErrorStatus;
        /// <summary>
        /// Error index; max-repetitions in a get-bulk request.
        /// </summary>
        public int ErrorIndex;
        /// <summary>
        /// Bindings are encoded and decoded in list order.
        /// </summary>
        public List<SnmpVarBind> VarBinds = new List<SnmpVarBind>();

        // SNMPv1 trap fields.
        public string Enterprise = "0.0";
        /// <summary>
        /// Must be dotted IPv4 text; Encode passes it through EncodeValue, so the same four-part
        /// rules apply.
        /// </summary>
        public string AgentAddress = "0.0.0.0";
        public int GenericTrap;
        public int SpecificTrap;
        /// <summary>
        /// Written as TimeTicks through EncodeUnsigned and read back with a cast to uint.
        /// </summary>
        public uint TimeStamp;

        public byte[] Encode()
        {
            // Built innermost first (PDU fields, then the binding list, then the message and outer
            // sequence), each in its own stream, because Ber.Write needs the whole content length
            // before it writes a header.
            var pdu = new MemoryStream();
            if (PduType == TrapV1)
            {
                // A v1 trap has these five fields in place of request id, error status and error
                // index, in this fixed order, which Decode reads back in the same order.
                Ber.Write(pdu, SnmpVarBind.TagObjectId, Ber.EncodeOid(Enterprise));
                Ber.Write(pdu, SnmpVarBind.TagIpAddress, SnmpVarBind.EncodeValue(SnmpVarBind.TagIpAddress, AgentAddress));
                Ber.Write(pdu, SnmpVarBind.TagInteger, Ber.EncodeInteger(GenericTrap));
                Ber.Write(pdu, SnmpVarBind.TagInteger, Ber.EncodeInteger(SpecificTrap));
                Ber.Write(pdu, SnmpVarBind.TagTimeTicks, Ber.EncodeUnsigned(TimeStamp));
            }
            else
            {
                // Every other PDU type, get-bulk included, writes the same three integers.
                Ber.Write(pdu, SnmpVarBind.TagInteger, Ber.EncodeInteger(RequestId));
                Ber.Write(pdu, SnmpVarBind.TagInteger, Ber.EncodeInteger(ErrorStatus));
                Ber.Write(pdu, SnmpVarBind.TagInteger, Ber.EncodeInteger(ErrorIndex));
            }
            var list = new MemoryStream();
            foreach (SnmpVarBind vb in VarBinds)
            {
                // Each binding is its own sequence of OID then value; the stored value bytes are
                // written under vb.Type without re-encoding, and EncodeOid throws for an OID with
                // fewer than two arcs.
                var one = new MemoryStream();
                Ber.Write(one, SnmpVarBind.TagObjectId, Ber.EncodeOid(vb.Oid));
                Ber.Write(one, vb.Type, vb.Value);
                Ber.Write(list, Ber.TagSequence, one.ToArray());
            }
            Ber.Write(pdu, Ber.TagSequence, list.ToArray());

            var message = new MemoryStream();
            Ber.Write(message, SnmpVarBind.TagInteger, Ber.EncodeInteger(Version));
            // A null Community is written as an empty octet string.
            Ber.Write(message, SnmpVarBind.TagOctetString, Encoding.UTF8.GetBytes(Community ?? string.Empty));
            // PduType itself is the tag of the constructed PDU, whose content is the fields and
            // list written above.
            Ber.Write(message, PduType, pdu.ToArray());

            var packet = new MemoryStream();
            Ber.Write(packet, Ber.TagSequence, message.ToArray());
            return packet.ToArray();
        }

        /// <summary>
        /// Reads a message; throws FormatException when the bytes are no SNMP v1/v2c message.
        /// </summary>
        public static SnmpPacket Decode(byte[] data, int length)
        {
            // Only the first length bytes of data are read; bytes after the outer sequence, and
            // items after the PDU or after the binding list, are never read.
            var reader = new Ber.Reader(data, 0, length);
            var message = reader.ReadChild(Ber.TagSequence);
            var packet = new SnmpPacket();
            packet.Version = (int)Ber.DecodeInteger(message.ReadValue(SnmpVarBind.TagInteger));
            if (packet.Version != VersionV1 && packet.Version != VersionV2c)
            {
                throw new FormatException("Unsupported SNMP version " + packet.Version + ".");
            }
            packet.Community = Encoding.UTF8.GetString(message.ReadValue(SnmpVarBind.TagOctetString));
            byte pduType;
            // ReadChild does not check the PDU tag here; the branches below accept 0xA0 to 0xA7
            // and reject anything else.
            var pdu = message.ReadChild(out pduType);
            packet.PduType = pduType;
            if (pduType == TrapV1)
            {
                packet.Enterprise = Ber.DecodeOid(pdu.ReadValue(SnmpVarBind.TagObjectId));
                packet.AgentAddress = SnmpVarBind.DecodeValue(SnmpVarBind.TagIpAddress, pdu.ReadValue(SnmpVarBind.TagIpAddress));
                packet.GenericTrap = (int)Ber.DecodeInteger(pdu.ReadValue(SnmpVarBind.TagInteger));
                packet.SpecificTrap = (int)Ber.DecodeInteger(pdu.ReadValue(SnmpVarBind.TagInteger));
                packet.TimeStamp = (uint)Ber.DecodeUnsigned(pdu.ReadValue(SnmpVarBind.TagTimeTicks));
            }
            else if (pduType >= GetRequest && pduType <= TrapV2)
            {
                // For get-bulk, non-repeaters and max-repetitions land in ErrorStatus and
                // ErrorIndex here.
                packet.RequestId = (int)Ber.DecodeInteger(pdu.ReadValue(SnmpVarBind.TagInteger));
                packet.ErrorStatus = (int)Ber.DecodeInteger(pdu.ReadValue(SnmpVarBind.TagInteger));
                packet.ErrorIndex = (int)Ber.DecodeInteger(pdu.ReadValue(SnmpVarBind.TagInteger));
            }
            else
            {
                throw new FormatException("Unknown PDU type 0x" + pduType.ToString("X2", CultureInfo.InvariantCulture) + ".");
            }
            var list = pdu.ReadChild(Ber.TagSequence);
            // An empty list gives no bindings; each element must be a sequence that starts with an
            // OID.
            while (!list.AtEnd)
            {
                var vb = list.ReadChild(Ber.TagSequence);
                string oid = Ber.DecodeOid(vb.ReadValue(SnmpVarBind.TagObjectId));
                byte type;
                // The value's tag is not checked, so exception tags 0x80 to 0x82 and unknown types
                // are kept as stored bytes.
                byte[] value = vb.ReadValue(out type);
                packet.VarBinds.Add(new SnmpVarBind(oid, type, value));
            }
            return packet;
        }
    }

    /// <summary>
    /// The Basic Encoding Rules subset SNMP uses: definite lengths, integers, object identifiers.
    /// </summary>
    public static class Ber
    {
        public const byte TagSequence = 0x30;

        /// <summary>
        /// Writes tag, definite length and content; lengths under 128 take one byte, longer ones
        /// take 0x80 plus a byte count followed by big-endian bytes, e.g. 300 gives 82 01 2C.
        /// </summary>
        public static void Write(Stream stream, byte tag, byte[] content)
        {
            stream.WriteByte(tag);
            int length = content.Length;
            if (length < 0x80)
            {
                stream.WriteByte((byte)length);
            }
            else
            {
                var lengthBytes = new List<byte>();
                while (length > 0)
                {
                    lengthBytes.Insert(0, (byte)(length & 0xFF));
                    length >>= 8;
                }
                stream.WriteByte((byte)(0x80 | lengthBytes.Count));
                stream.Write(lengthBytes.ToArray(), 0, lengthBytes.Count);
            }
            stream.Write(content, 0, content.Length);
        }

        public static byte[] EncodeInteger(long value)
        {
            var bytes = new List<byte>();
            // Emits bytes from low to high by prepending, and stops once the rest is pure sign
            // extension of the top byte's bit 7. E.g. 128: 0x80 leaves 0 but has bit 7 set, so 00
            // is added, giving 00 80; -1 stops at FF; 0 gives a single 00.
            do
            {
                bytes.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            }
            while (!((value == 0 && (bytes[0] & 0x80) == 0) || (value == -1 && (bytes[0] & 0x80) != 0)));
            return bytes.ToArray();
        }

        public static byte[] EncodeUnsigned(ulong value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            }
            while (value != 0);
            // A set top bit would read as negative, so a 00 byte is prefixed: 200 gives 00 C8. The
            // do-while also makes 0 encode as one 00 byte.
            if ((bytes[0] & 0x80) != 0)
            {
                bytes.Insert(0, 0);
            }
            return bytes.ToArray();
        }

        public static long DecodeInteger(byte[] content)
        {
            if (content.Length == 0)
            {
                return 0;
            }
            // Starts from -1 when the first byte's top bit is set, so the shifts sign-extend: FF
            // 7F gives -129. Empty content reads as 0.
            long value = (content[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in content)
            {
                value = (value << 8) | b;
            }
            return value;
        }

        public static ulong DecodeUnsigned(byte[] content)
        {
            // Every byte is shifted in as unsigned, so a leading 00 pad drops out: 00 C8 gives
            // 200.
            ulong value = 0;
            foreach (byte b in content)
            {
                value = (value << 8) | b;
            }
            return value;
        }

        public static byte[] EncodeOid(string oid)
        {
            // Blank parts are skipped, so leading, trailing and doubled dots are tolerated; each
            // arc must parse as a uint.
            string[] parts = (oid ?? string.Empty).Trim().Trim('.').Split('.');
            var arcs = new List<uint>();
            foreach (string part in parts)
            {
                if (part.Length > 0)
                {
                    arcs.Add(uint.Parse(part, CultureInfo.InvariantCulture));
                }
            }
            if (arcs.Count < 2)
            {
                throw new FormatException("An object identifier has at least two arcs: '" + oid + "'.");
            }
            var bytes = new List<byte>();
            AppendArc(bytes, arcs[0] * 40 + arcs[1]);
            for (int i = 2; i < arcs.Count; i++)
            {
                AppendArc(bytes, arcs[i]);
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Base-128, big-endian: every byte but the last has bit 7 set, e.g. 200 becomes 81 48; the
        /// low byte is always written, so arc 0 gives 00.
        /// </summary>
        private static void AppendArc(List<byte> bytes, uint arc)
        {
            var arcBytes = new List<byte>();
            arcBytes.Insert(0, (byte)(arc & 0x7F));
            arc >>= 7;
            while (arc != 0)
            {
                arcBytes.Insert(0, (byte)(0x80 | (arc & 0x7F)));
                arc >>= 7;
            }
            bytes.AddRange(arcBytes);
        }

        public static string DecodeOid(byte[] content)
        {
            var sb = new StringBuilder();
            ulong arc = 0;
            bool first = true;
            foreach (byte b in content)
            {
                // Collects 7 bits per byte until a byte with bit 7 clear ends the arc; the bytes
                // of an unfinished last arc are dropped, and empty content gives an empty string.
                arc = (arc << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) == 0)
                {
                    if (first)
                    {
                        // Splits the first subidentifier: below 80 it is X*40+Y with X 0 or 1,
                        // from 80 up X is 2, so 43 gives 1.3 and 1079 gives 2.999.
                        ulong x = arc < 80 ? arc / 40 : 2;
                        sb.Append(x.ToString(CultureInfo.InvariantCulture)).Append('.').Append((arc - x * 40).ToString(CultureInfo.InvariantCulture));
                        first = false;
                    }
                    else
                    {
                        sb.Append('.').Append(arc.ToString(CultureInfo.InvariantCulture));
                    }
                    arc = 0;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads tag-length-value items of one constructed value in turn.
        /// </summary>
        public class Reader
        {
            /// <summary>
            /// All readers for one message share this array; each one reads only its slice from the
            /// start offset up to _end.
            /// </summary>
            private readonly byte[] _data;
            private int _position;
            private readonly int _end;

            public Reader(byte[] data, int offset, int length)
            {
                _data = data;
                _position = offset;
                _end = offset + length;
            }

            public bool AtEnd
            {
                get { return _position >= _end; }
            }

            public byte[] ReadValue(out byte tag)
            {
                int start;
                int length;
                ReadHeader(out tag, out start, out length);
                var value = new byte[length];
                Buffer.BlockCopy(_data, start, value, 0, length);
                return value;
            }

            public byte[] ReadValue(byte expectedTag)
            {
                byte tag;
                byte[] value = ReadValue(out tag);
                if (tag != expectedTag)
                {
                    throw new FormatException("Expected tag 0x" + expectedTag.ToString("X2", CultureInfo.InvariantCulture) + ", found 0x" + tag.ToString("X2", CultureInfo.InvariantCulture) + ".");
                }
                return value;
            }

            public Reader ReadChild(out byte tag)
            {
                int start;
                int length;
                ReadHeader(out tag, out start, out length);
                // The child covers exactly the content, and this reader has already moved past it,
                // so reading the child never changes this reader's position.
                return new Reader(_data, start, length);
            }

            public Reader ReadChild(byte expectedTag)
            {
                byte tag;
                Reader child = ReadChild(out tag);
                if (tag != expectedTag)
                {
                    throw new FormatException("Expected tag 0x" + expectedTag.ToString("X2", CultureInfo.InvariantCulture) + ", found 0x" + tag.ToString("X2", CultureInfo.InvariantCulture) + ".");
                }
                return child;
            }

            private void ReadHeader(out byte tag, out int start, out int length)
            {
                // A tag byte and at least one length byte must remain inside this reader's slice.
                if (_position + 2 > _end)
                {
                    throw new FormatException("Truncated BER item.");
                }
                tag = _data[_position++];
                int first = _data[_position++];
                if ((first & 0x80) == 0)
                {
                    length = first;
                }
                else
                {
                    int count = first & 0x7F;
                    // Indefinite length (0x80 alone) and length fields over four bytes are
                    // rejected.
                    if (count == 0 || count > 4 || _position + count > _end)
                    {
                        throw new FormatException("Unsupported BER length.");
                    }
                    length = 0;
                    for (int i = 0; i < count; i++)
                    {
                        length = (length << 8) | _data[_position++];
                    }
                }
                // A four-byte length with its top bit set turns negative in the int and is caught
                // here, as is content that runs past the slice's end.
                if (length < 0 || _position + length > _end)
                {
                    throw new FormatException("Truncated BER item.");
                }
                start = _position;
                _position += length;
            }
        }
    }
}
