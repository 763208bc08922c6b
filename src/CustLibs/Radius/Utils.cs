/*
 * Byte helpers for the RADIUS code: uppercase hex text of a byte array, and an int written as a
 * 2-byte big-endian field.
 */
namespace ZalmeMex.CustLibs.Radius
{
    using System;

    internal static class Utils
    {
        private static readonly char[] hexDigits = new[]
                                                   {
                                                       '0',
                                                       '1',
                                                       '2',
                                                       '3',
                                                       '4',
                                                       '5',
                                                       '6',
                                                       '7',
                                                       '8',
                                                       '9',
                                                       'A',
                                                       'B',
                                                       'C',
                                                       'D',
                                                       'E',
                                                       'F'
                                                   };

        public static string ToHexString(byte[] bytes)
        {
            // Two chars per byte, high nibble first: 0xAB becomes "AB", so a 16-byte digest gives
            // 32 chars.
            var chars = new char[bytes.Length * 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                int b = bytes[i];
                chars[i * 2] = hexDigits[b >> 4];
                chars[i * 2 + 1] = hexDigits[b & 0xF];
            }

            return new string(chars);
        }

        public static byte[] IntToByteArray(int value)
        {
            // Only the low 16 bits are kept. Swapping BitConverter's two bytes gives big-endian
            // order on a little-endian host: 300 (0x012C) becomes 0x01, 0x2C.
            var bytes = BitConverter.GetBytes((short)value);
            var toReturn = new byte[2];
            toReturn[1] = bytes[0];
            toReturn[0] = bytes[1];

            return toReturn;
        }
    }
}
