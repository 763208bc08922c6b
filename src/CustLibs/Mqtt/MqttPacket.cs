/*
 * Encodes and decodes MQTT control packets for the client. Read turns the byte stream into a type,
 * flags and body, and ToBytes does the reverse. The static helpers build and parse bodies from
 * big-endian 16-bit integers and length-prefixed UTF-8 strings. MakePublish and WithId build
 * outgoing packets, while ParsePublish splits an incoming PUBLISH and picks the acknowledgement
 * its QoS asks for. The flag properties read the PUBLISH bits in the low nibble of the first byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZalmeMex.CustLibs.Mqtt
{
    /// <summary>
    /// One MQTT 3.1.1 control packet: the type and flags of its first byte and the bytes after its
    /// remaining length.
    /// </summary>
    internal class MqttPacket
    {
        public const byte Connect = 1;
        public const byte ConnAck = 2;
        public const byte Publish = 3;
        public const byte PubAck = 4;
        public const byte PubRec = 5;
        public const byte PubRel = 6;
        public const byte PubComp = 7;
        public const byte Subscribe = 8;
        public const byte SubAck = 9;
        public const byte Unsubscribe = 10;
        public const byte UnsubAck = 11;
        public const byte PingReq = 12;
        public const byte PingResp = 13;
        public const byte Disconnect = 14;

        /// <summary>
        /// Type is the high nibble of the first byte and Flags the low one. ToBytes does not mask
        /// them, so a Flags value above 15 would spill into the type bits.
        /// </summary>
        public byte Type;
        public byte Flags;
        public byte[] Body;

        public MqttPacket(byte type, byte flags, byte[] body)
        {
            Type = type;
            Flags = flags;
            // A null body becomes empty, so ToBytes and the parsers can read Length without a
            // check.
            Body = body ?? new byte[0];
        }

        /// <summary>
        /// Reads one packet; null when the stream ended before its first byte.
        /// </summary>
        public static MqttPacket Read(Stream stream)
        {
            // -1 here means the stream ended cleanly between packets.
            int first = stream.ReadByte();
            if (first < 0)
            {
                return null;
            }
            int length = 0;
            int multiplier = 1;
            // Remaining length is base-128, low digit first, with bit 0x80 marking another byte,
            // and it has at most four bytes; a fifth byte or an early end throws. Example: 0xC1
            // 0x02 gives 65 + 2 × 128 = 321.
            for (int i = 0; ; i++)
            {
                int b = stream.ReadByte();
                if (b < 0 || i > 3)
                {
                    throw new IOException("Bad MQTT remaining length.");
                }
                length += (b & 0x7F) * multiplier;
                multiplier *= 128;
                if ((b & 0x80) == 0)
                {
                    break;
                }
            }
            var body = new byte[length];
            int read = 0;
            // Stream.Read may return fewer bytes than asked, so this loops until the body is full;
            // a return of 0 means the stream ended inside the packet.
            while (read < length)
            {
                int n = stream.Read(body, read, length - read);
                if (n <= 0)
                {
                    throw new IOException("MQTT connection closed in the middle of a packet.");
                }
                read += n;
            }
            return new MqttPacket((byte)(first >> 4), (byte)(first & 0x0F), body);
        }

        public byte[] ToBytes()
        {
            var bytes = new List<byte>();
            bytes.Add((byte)((Type << 4) | Flags));
            // Writes the same base-128 form: 321 gives 321 % 128 = 65 with 0x80 set (0xC1), then 2
            // (0x02). The do-while writes a single 0x00 for an empty body.
            int length = Body.Length;
            do
            {
                byte b = (byte)(length % 128);
                length /= 128;
                if (length > 0)
                {
                    b |= 0x80;
                }
                bytes.Add(b);
            }
            while (length > 0);
            bytes.AddRange(Body);
            return bytes.ToArray();
        }

        /// <summary>
        /// Writes a 16-bit big-endian byte count, then the UTF-8 bytes; null is written as an empty
        /// string.
        /// </summary>
        public static void AddString(List<byte> bytes, string text)
        {
            byte[] utf8 = Encoding.UTF8.GetBytes(text ?? string.Empty);
            AddUInt16(bytes, (ushort)utf8.Length);
            bytes.AddRange(utf8);
        }

        public static void AddUInt16(List<byte> bytes, ushort value)
        {
            bytes.Add((byte)(value >> 8));
            bytes.Add((byte)(value & 0xFF));
        }

        /// <summary>
        /// Reads big-endian, so bytes 0x01 0x02 give 258. It advances offset by two and throws when
        /// fewer than two bytes remain.
        /// </summary>
        public static ushort ReadUInt16(byte[] body, ref int offset)
        {
            if (offset + 2 > body.Length)
            {
                throw new IOException("Truncated MQTT packet.");
            }
            ushort value = (ushort)((body[offset] << 8) | body[offset + 1]);
            offset += 2;
            return value;
        }

        /// <summary>
        /// Reads the two-byte length, then that many UTF-8 bytes, and leaves offset just past the
        /// string.
        /// </summary>
        public static string ReadString(byte[] body, ref int offset)
        {
            int length = ReadUInt16(body, ref offset);
            if (offset + length > body.Length)
            {
                throw new IOException("Truncated MQTT packet.");
            }
            string text = Encoding.UTF8.GetString(body, offset, length);
            offset += length;
            return text;
        }

        /// <summary>
        /// A PUBLISH packet; QoS 1 and 2 carry the message id.
        /// </summary>
        public static MqttPacket MakePublish(string topic, byte[] message, byte qosLevel, bool retain, ushort messageId)
        {
            var body = new List<byte>();
            AddString(body, topic);
            if (qosLevel > 0)
            {
                AddUInt16(body, messageId);
            }
            body.AddRange(message ?? new byte[0]);
            // The flags hold QoS in bits 1–2 and retain in bit 0, so QoS 1 retained gives 0x03;
            // DUP stays clear.
            return new MqttPacket(Publish, (byte)((qosLevel << 1) | (retain ? 1 : 0)), body.ToArray());
        }

        /// <summary>
        /// Reads a received publish (its topic and message); returns the answer its QoS asks (1: PubAck, 2: PubRec), null
        /// for QoS 0.
        /// </summary>
        public MqttPacket ParsePublish(out string topic, out byte[] message)
        {
            // The id is present only when the packet's QoS is above 0, and the message is
            // everything after it, possibly empty. A QoS value of 3 reads an id but gets no
            // acknowledgement.
            int offset = 0;
            topic = ReadString(Body, ref offset);
            ushort messageId = QosLevel > 0 ? ReadUInt16(Body, ref offset) : (ushort)0;
            message = new byte[Body.Length - offset];
            Buffer.BlockCopy(Body, offset, message, 0, message.Length);
            return QosLevel == 1 ? WithId(PubAck, 0, messageId) : QosLevel == 2 ? WithId(PubRec, 0, messageId) : null;
        }

        /// <summary>
        /// A packet whose body is a message id alone (the acknowledgements).
        /// </summary>
        public static MqttPacket WithId(byte type, byte flags, ushort messageId)
        {
            // Writes the id big-endian as the only two body bytes.
            var body = new List<byte>();
            AddUInt16(body, messageId);
            return new MqttPacket(type, flags, body.ToArray());
        }

        public byte QosLevel
        {
            get { return (byte)((Flags >> 1) & 0x03); }
        }

        public bool Retain
        {
            get { return (Flags & 0x01) != 0; }
        }

        public bool Dup
        {
            get { return (Flags & 0x08) != 0; }
        }

        /// <summary>
        /// Whether a topic matches a subscription filter with its + and # wildcards.
        /// </summary>
        public static bool TopicMatches(string filter, string topic)
        {
            // Compares level by level after splitting on '/'. '+' matches any one level and '#'
            // matches the rest, including no levels, so 'a/#' matches both 'a' and 'a/b/c'.
            // Otherwise both sides must have the same number of levels, so 'a/+' matches 'a/b' but
            // not 'a/b/c'.
            string[] f = filter.Split('/');
            string[] t = topic.Split('/');
            for (int i = 0; i < f.Length; i++)
            {
                if (f[i] == "#")
                {
                    return true;
                }
                if (i >= t.Length)
                {
                    return false;
                }
                if (f[i] != "+" && f[i] != t[i])
                {
                    return false;
                }
            }
            return f.Length == t.Length;
        }
    }
}
