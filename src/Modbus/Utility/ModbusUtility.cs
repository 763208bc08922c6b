/*
 * Converts between host ushort values and Modbus's high-byte-first order, and computes the CRC of
 * RTU frames.
 */
using System;
using System.Net;

namespace ZalmeMex.Modbus.Utility
{
    public static class ModbusUtility
    {
        /// <summary>
        /// Big-endian words of the bytes; an odd last byte is ignored.
        /// </summary>
        public static ushort[] NetworkBytesToHostUInt16(byte[] networkBytes)
        {
            if (networkBytes == null)
            {
                throw new ArgumentNullException("networkBytes");
            }
            // Example: bytes 12 34 56 give one word, 0x1234; the odd 56 is dropped.
            var result = new ushort[networkBytes.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (ushort)((networkBytes[i * 2] << 8) | networkBytes[i * 2 + 1]);
            }
            return result;
        }

        public static ushort NetworkToHostUInt16(byte[] bytes, int offset)
        {
            // BitConverter reads in host order, and NetworkToHostOrder swaps the bytes on a
            // little-endian host, so bytes 00 10 give 0x0010. An offset within two bytes of the
            // end throws.
            return (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(bytes, offset));
        }

        public static byte[] HostToNetworkBytes(ushort value)
        {
            // The cast to short keeps the bit pattern, and the result is high byte first: 0x0102
            // gives 01 02.
            return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)value));
        }

        /// <summary>
        /// The CRC-16 of a Modbus RTU frame (polynomial 0xA001, start 0xFFFF), low byte first.
        /// </summary>
        public static byte[] CalculateCrc(byte[] data, int length)
        {
            // Covers only the first length bytes, so a buffer can hold room for the CRC itself;
            // ModbusRtuSerialLight passes 6 for an 8-byte request.
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                    {
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
            }
            // Low byte first, as the two CRC bytes are placed at the end of an RTU frame.
            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}
