/*
 * Provides getter and setter pairs that turn raw byte arrays into float or ulong values and back,
 * with a fixed scale of 10, 100 or 1000, a swap of 16-bit halves, or an integer width picked from
 * the array length. The static constructor fills every public static field once, each a
 * FloatDelegate or UintDelegate holding a GetDelegate (bytes to value) and a SetDelegate (value to
 * bytes). Every conversion goes through BitConverter, so byte order follows the platform's.
 * Callers pick a field, pass incoming bytes to its GetDelegate and pass values to its SetDelegate
 * to get bytes back.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Entry
{
    /// <summary>
    /// The static fields are public and writable, so assigning a new pair to one replaces it for
    /// every later caller in the process.
    /// </summary>
    public static class SomeDelegatesBytes
    {
        /// <summary>
        /// Reads 2, 4 or 8 byte unsigned integers as ulong, and writes any ulong as 8 bytes through
        /// the ulong overload of BitConverter.GetBytes.
        /// </summary>
        public static SomeDelegatesBytes.UintDelegate UintNothing;

        /// <summary>
        /// Reads and writes a 4-byte float whose two 16-bit halves are swapped relative to
        /// BitConverter's layout.
        /// </summary>
        public static SomeDelegatesBytes.FloatDelegate FloatBadc;

        /// <summary>
        /// Plain 4-byte float with no scaling in either direction.
        /// </summary>
        public static SomeDelegatesBytes.FloatDelegate FloatNothing;

        /// <summary>
        /// The stored float is ten times the value callers see: stored 123 reads as 12.3.
        /// </summary>
        public static SomeDelegatesBytes.FloatDelegate FloatDivideBy10;

        public static SomeDelegatesBytes.FloatDelegate FloatDivideBy100;

        public static SomeDelegatesBytes.FloatDelegate FloatDivideBy1000;

        /// <summary>
        /// The stored float is a tenth of the value callers see: stored 4.5 reads as 45.
        /// </summary>
        public static SomeDelegatesBytes.FloatDelegate FloatMultipliedBy10;

        public static SomeDelegatesBytes.FloatDelegate FloatMultipliedBy100;

        public static SomeDelegatesBytes.FloatDelegate FloatMultipliedBy1000;

        /// <summary>
        /// Reads an unsigned integer of 2, 4 or 8 bytes as a float, but writes a 2-byte ushort
        /// only.
        /// </summary>
        public static SomeDelegatesBytes.FloatDelegate FloatNothingFromUint;

        /// <summary>
        /// Reads an unsigned integer divided by ten and writes a rounded 2-byte ushort of the value
        /// times ten.
        /// </summary>
        public static SomeDelegatesBytes.FloatDelegate FloatDivideBy10FromUint;

        public static SomeDelegatesBytes.FloatDelegate FloatMultiplyBy10FromUint;

        /// <summary>
        /// Signed integer getter scaled up by ten; its setter writes a 4-byte float, not an
        /// integer.
        /// </summary>
        public static SomeDelegatesBytes.FloatDelegate FloatMultiplyBy10FromInt;

        /// <summary>
        /// Reads a signed integer of 2, 4 or 8 bytes and writes a rounded 2-byte short.
        /// </summary>
        public static SomeDelegatesBytes.FloatDelegate FloatFromInt;

        public static SomeDelegatesBytes.FloatDelegate FloatMultiplyBy100FromInt;

        public static SomeDelegatesBytes.FloatDelegate FloatDivideBy100FromUint;

        public static SomeDelegatesBytes.FloatDelegate FloatDivideBy1000FromUint;

        public static SomeDelegatesBytes.FloatDelegate FloatDivideBy10FromInt;

        public static SomeDelegatesBytes.FloatDelegate FloatDivideBy100FromInt;

        public static SomeDelegatesBytes.FloatDelegate FloatDivideBy1000FromInt;

        public static SomeDelegatesBytes.FloatDelegate FloatMultiplyBy1000FromUint;

        /// <summary>
        /// Runs once, before any field of the class is first read, so every field is assigned
        /// before callers can reach it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SomeDelegatesBytes()
        {
            
            // The BitConverter.GetBytes method group resolves to its ulong overload because
            // SetUintDelegate takes a ulong.
            SomeDelegatesBytes.UintNothing = new SomeDelegatesBytes.UintDelegate(SomeDelegatesBytes.GetUlong, new SomeDelegatesBytes.SetUintDelegate(BitConverter.GetBytes));
           
            // The same swapping method serves both directions because swapping the halves twice
            // restores the original order.
            SomeDelegatesBytes.FloatBadc = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatBadc, SomeDelegatesBytes.SetFloatBadc);
           
            // GetBytes resolves to its float overload here because SetFloatDelegate takes a float,
            // giving 4 bytes.
            SomeDelegatesBytes.FloatNothing = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatNothing, new SomeDelegatesBytes.SetFloatDelegate(BitConverter.GetBytes));
           
            SomeDelegatesBytes.FloatDivideBy10 = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatDivideBy10, SomeDelegatesBytes.SetFloatDivideBy10);
           
            SomeDelegatesBytes.FloatDivideBy100 = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatDivideBy100, SomeDelegatesBytes.SetFloatDivideBy100);
           
            SomeDelegatesBytes.FloatDivideBy1000 = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatDivideBy1000, SomeDelegatesBytes.SetFloatDivideBy1000);
           
            SomeDelegatesBytes.FloatMultipliedBy10 = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatMultipliedBy10, SomeDelegatesBytes.SetFloatMultipliedBy10);
           
            SomeDelegatesBytes.FloatMultipliedBy100 = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatMultipliedBy100, SomeDelegatesBytes.SetFloatMultipliedBy100);
           
            SomeDelegatesBytes.FloatMultipliedBy1000 = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatMultipliedBy1000, SomeDelegatesBytes.SetFloatMultipliedBy1000);
           
            SomeDelegatesBytes.FloatNothingFromUint = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatNothingFromUint, SomeDelegatesBytes.SetFloatNothingFromUint);
           
            SomeDelegatesBytes.FloatDivideBy10FromUint = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatDivideBy10FromUint, SomeDelegatesBytes.SetFloatDivideBy10FromUint);
           
            SomeDelegatesBytes.FloatMultiplyBy10FromUint = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatMultiplyBy10FromUint, SomeDelegatesBytes.SetFloatMultiplyBy10FromUint);
           
            SomeDelegatesBytes.FloatMultiplyBy10FromInt = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatMultiplyBy10FromInt, SomeDelegatesBytes.SetFloatMultiplyBy10FromInt);
           
            SomeDelegatesBytes.FloatFromInt = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatFromInt, SomeDelegatesBytes.SetFloatFromInt);
           
            SomeDelegatesBytes.FloatMultiplyBy100FromInt = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatMultiplyBy100FromInt, SomeDelegatesBytes.SetFloatMultiplyBy100FromInt);
           
            SomeDelegatesBytes.FloatDivideBy100FromUint = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatDivideBy100FromUint, SomeDelegatesBytes.SetFloatDivideBy100FromUint);
           
            SomeDelegatesBytes.FloatDivideBy1000FromUint = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatDivideBy1000FromUint, SomeDelegatesBytes.SetFloatDivideBy1000FromUint);
           
            SomeDelegatesBytes.FloatDivideBy10FromInt = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatDivideBy10FromInt, SomeDelegatesBytes.SetFloatDivideBy10FromInt);
           
            SomeDelegatesBytes.FloatDivideBy100FromInt = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatDivideBy100FromInt, SomeDelegatesBytes.SetFloatDivideBy100FromInt);
           
            SomeDelegatesBytes.FloatDivideBy1000FromInt = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatDivideBy1000FromInt, SomeDelegatesBytes.SetFloatDivideBy1000FromInt);
           
            SomeDelegatesBytes.FloatMultiplyBy1000FromUint = new SomeDelegatesBytes.FloatDelegate(SomeDelegatesBytes.GetFloatMultiplyBy1000FromUint, SomeDelegatesBytes.SetFloatMultiplyBy1000FromUint);
        }

        /// <summary>
        /// Widens an unsigned integer to ulong, with its width taken from the array length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ulong GetUlong(byte[] value)
        {
            ulong result;
            // Only lengths 2 and 4 get their own width; any other length is read as 8 bytes.
            switch (value.Length)
            {
                case 2:
                    result = BitConverter.ToUInt16(value, 0);
                    return result;
                case 4:
                    result = BitConverter.ToUInt32(value, 0);
                    return result;
            }
            // Reads the first 8 bytes, so an array longer than 8 ignores the rest, and one shorter
            // than 8 that is not 2 or 4 long makes BitConverter throw.
            result = BitConverter.ToUInt64(value, 0);
            return result;
        }

        /// <summary>
        /// Needs at least 4 bytes; only the first 4 are used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatBadc(byte[] value)
        {
            // Input [a, b, c, d] becomes [c, d, a, b] before decoding, swapping the two 16-bit
            // halves.
            return BitConverter.ToSingle(new byte[]
            {
                value[2],
                value[3],
                value[0],
                value[1]
            }, 0);
        }

        /// <summary>
        /// Applies the same half swap to the float's own bytes, so GetFloatBadc(SetFloatBadc(x))
        /// returns x.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatBadc(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            return new byte[]
            {
                bytes[2],
                bytes[3],
                bytes[0],
                bytes[1]
            };
        }

        /// <summary>
        /// Decodes the first 4 bytes as a float; more bytes are ignored and fewer make BitConverter
        /// throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatNothing(byte[] value)
        {
            return BitConverter.ToSingle(value, 0);
        }

        /// <summary>
        /// Example: stored bytes of 250f give 25.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatDivideBy10(byte[] value)
        {
            return BitConverter.ToSingle(value, 0) / 10f;
        }

        /// <summary>
        /// Inverse of GetFloatDivideBy10: 25 is written as the bytes of 250f. Float multiplication
        /// can leave a small rounding error, so a round trip may not match exactly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatDivideBy10(float value)
        {
            return BitConverter.GetBytes(value * 10f);
        }

        /// <summary>
        /// Example: stored 1234f reads as 12.34.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatDivideBy100(byte[] value)
        {
            return BitConverter.ToSingle(value, 0) / 100f;
        }

        /// <summary>
        /// Multiplies by 100 before encoding so that GetFloatDivideBy100 recovers the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatDivideBy100(float value)
        {
            return BitConverter.GetBytes(value * 100f);
        }

        /// <summary>
        /// Example: stored 1500f reads as 1.5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatDivideBy1000(byte[] value)
        {
            return BitConverter.ToSingle(value, 0) / 1000f;
        }

        /// <summary>
        /// Multiplies by 1000 before encoding so that GetFloatDivideBy1000 recovers the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatDivideBy1000(float value)
        {
            return BitConverter.GetBytes(value * 1000f);
        }

        /// <summary>
        /// Example: stored 4.5f reads as 45.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatMultipliedBy10(byte[] value)
        {
            return BitConverter.ToSingle(value, 0) * 10f;
        }

        /// <summary>
        /// Divides before encoding so that GetFloatMultipliedBy10 recovers the value; 45 becomes
        /// 4.5f.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatMultipliedBy10(float value)
        {
            return BitConverter.GetBytes(value / 10f);
        }

        /// <summary>
        /// Example: stored 0.25f reads as 25.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatMultipliedBy100(byte[] value)
        {
            return BitConverter.ToSingle(value, 0) * 100f;
        }

        /// <summary>
        /// Divides by 100 before encoding so that GetFloatMultipliedBy100 recovers the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatMultipliedBy100(float value)
        {
            return BitConverter.GetBytes(value / 100f);
        }

        /// <summary>
        /// Example: stored 0.002f reads as about 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatMultipliedBy1000(byte[] value)
        {
            return BitConverter.ToSingle(value, 0) * 1000f;
        }

        /// <summary>
        /// Divides by 1000 before encoding so that GetFloatMultipliedBy1000 recovers the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatMultipliedBy1000(float value)
        {
            return BitConverter.GetBytes(value / 1000f);
        }

        /// <summary>
        /// Picks the unsigned width from the array length in the same way GetUlong does, then
        /// converts it to float.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatNothingFromUint(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToUInt16(value, 0);
                    return result;
                case 4:
                    result = BitConverter.ToUInt32(value, 0);
                    return result;
            }
            // A float holds integers exactly only up to 2^24 (16777216), so larger 4- or 8-byte
            // values are rounded to the nearest float.
            result = BitConverter.ToUInt64(value, 0);
            return result;
        }

        /// <summary>
        /// Always yields 2 bytes, whatever width the value was read from.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatNothingFromUint(float value)
        {
            // The cast drops any fraction toward zero, so 250.7 becomes 250; values outside 0 to
            // 65535 do not fit a ushort.
            return BitConverter.GetBytes((ushort)value);
        }

        /// <summary>
        /// Width is chosen by array length as in GetUlong; the division is done in float, so 2-byte
        /// 1234 reads as 123.4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatDivideBy10FromUint(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToUInt16(value, 0) / 10f;
                    return result;
                case 4:
                    result = BitConverter.ToUInt32(value, 0) / 10f;
                    return result;
            }
            result = BitConverter.ToUInt64(value, 0) / 10f;
            return result;
        }

        /// <summary>
        /// Always yields 2 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatDivideBy10FromUint(float value)
        {
            // Math.Round works on the value widened to double and rounds halves to even: 12.34
            // gives 123.4 and then 123, while 0.25 gives 2.5 and then 2.
            return BitConverter.GetBytes((ushort)Math.Round(value * 10f));
        }

        /// <summary>
        /// Unsigned integer of the array's width times ten: 2-byte 7 reads as 70.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatMultiplyBy10FromUint(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToUInt16(value, 0) * 10f;
                    return result;
                case 4:
                    result = BitConverter.ToUInt32(value, 0) * 10f;
                    return result;
            }
            result = BitConverter.ToUInt64(value, 0) * 10f;
            return result;
        }

        /// <summary>
        /// Produces the 4 bytes of a float, value / 10, not an integer encoding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatMultiplyBy10FromUint(float value)
        {
            return BitConverter.GetBytes(value / 10f);
        }

        /// <summary>
        /// Signed counterpart of GetFloatMultiplyBy10FromUint: 2-byte -7 reads as -70.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatMultiplyBy10FromInt(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToInt16(value, 0) * 10f;
                    return result;
                case 4:
                    result = BitConverter.ToInt32(value, 0) * 10f;
                    return result;
            }
            result = BitConverter.ToInt64(value, 0) * 10f;
            return result;
        }

        /// <summary>
        /// Produces the 4 bytes of a float, value / 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatMultiplyBy10FromInt(float value)
        {
            return BitConverter.GetBytes(value / 10f);
        }

        /// <summary>
        /// Reads a signed integer of 2, 4 or 8 bytes; lengths other than 2 or 4 are read as 8
        /// bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatFromInt(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = BitConverter.ToInt16(value, 0);
                    return result;
                case 4:
                    result = BitConverter.ToInt32(value, 0);
                    return result;
            }
            result = BitConverter.ToInt64(value, 0);
            return result;
        }

        /// <summary>
        /// Always yields 2 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatFromInt(float value)
        {
            // Rounds halves to even before the cast: 2.5 gives 2, -3.5 gives -4, 2.6 gives 3;
            // results outside -32768 to 32767 do not fit a short.
            return BitConverter.GetBytes((short)Math.Round(value));
        }

        /// <summary>
        /// Signed integer times 100: 2-byte -3 reads as -300.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatMultiplyBy100FromInt(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToInt16(value, 0) * 100f;
                    return result;
                case 4:
                    result = BitConverter.ToInt32(value, 0) * 100f;
                    return result;
            }
            result = BitConverter.ToInt64(value, 0) * 100f;
            return result;
        }

        /// <summary>
        /// Produces the 4 bytes of a float, value / 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatMultiplyBy100FromInt(float value)
        {
            return BitConverter.GetBytes(value / 100f);
        }

        /// <summary>
        /// Unsigned integer divided by 100: 2-byte 1234 reads as 12.34.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatDivideBy100FromUint(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToUInt16(value, 0) / 100f;
                    return result;
                case 4:
                    result = BitConverter.ToUInt32(value, 0) / 100f;
                    return result;
            }
            result = BitConverter.ToUInt64(value, 0) / 100f;
            return result;
        }

        /// <summary>
        /// Produces the 4 bytes of a float, value * 100, with no rounding or integer conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatDivideBy100FromUint(float value)
        {
            return BitConverter.GetBytes(value * 100f);
        }

        /// <summary>
        /// Unsigned integer divided by 1000: 2-byte 2500 reads as 2.5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatDivideBy1000FromUint(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToUInt16(value, 0) / 1000f;
                    return result;
                case 4:
                    result = BitConverter.ToUInt32(value, 0) / 1000f;
                    return result;
            }
            result = BitConverter.ToUInt64(value, 0) / 1000f;
            return result;
        }

        /// <summary>
        /// Produces the 4 bytes of a float, value * 1000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatDivideBy1000FromUint(float value)
        {
            return BitConverter.GetBytes(value * 1000f);
        }

        /// <summary>
        /// Signed integer divided by ten: 2-byte -125 reads as -12.5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatDivideBy10FromInt(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToInt16(value, 0) / 10f;
                    return result;
                case 4:
                    result = BitConverter.ToInt32(value, 0) / 10f;
                    return result;
            }
            result = BitConverter.ToInt64(value, 0) / 10f;
            return result;
        }

        /// <summary>
        /// Produces the 4 bytes of a float, value * 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatDivideBy10FromInt(float value)
        {
            return BitConverter.GetBytes(value * 10f);
        }

        /// <summary>
        /// Signed integer divided by 100: 4-byte -1234 reads as -12.34.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatDivideBy100FromInt(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToInt16(value, 0) / 100f;
                    return result;
                case 4:
                    result = BitConverter.ToInt32(value, 0) / 100f;
                    return result;
            }
            result = BitConverter.ToInt64(value, 0) / 100f;
            return result;
        }

        /// <summary>
        /// Produces the 4 bytes of a float, value * 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatDivideBy100FromInt(float value)
        {
            return BitConverter.GetBytes(value * 100f);
        }

        /// <summary>
        /// Signed integer divided by 1000: 2-byte 1500 reads as 1.5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatDivideBy1000FromInt(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToInt16(value, 0) / 1000f;
                    return result;
                case 4:
                    result = BitConverter.ToInt32(value, 0) / 1000f;
                    return result;
            }
            result = BitConverter.ToInt64(value, 0) / 1000f;
            return result;
        }

        /// <summary>
        /// Produces the 4 bytes of a float, value * 1000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatDivideBy1000FromInt(float value)
        {
            return BitConverter.GetBytes(value * 1000f);
        }

        /// <summary>
        /// Unsigned integer times 1000: 2-byte 3 reads as 3000; large products lose precision as
        /// floats.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetFloatMultiplyBy1000FromUint(byte[] value)
        {
            float result;
            switch (value.Length)
            {
                case 2:
                    result = (float)BitConverter.ToUInt16(value, 0) * 1000f;
                    return result;
                case 4:
                    result = BitConverter.ToUInt32(value, 0) * 1000f;
                    return result;
            }
            result = BitConverter.ToUInt64(value, 0) * 1000f;
            return result;
        }

        /// <summary>
        /// Produces the 4 bytes of a float, value / 1000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] SetFloatMultiplyBy1000FromUint(float value)
        {
            return BitConverter.GetBytes(value / 1000f);
        }

        /// <summary>
        /// Decodes a byte array into a float; implementations here read from index 0.
        /// </summary>
        public delegate float GetFloatDelegate(byte[] value);


        /// <summary>
        /// Pairs a decoder with its encoder. As a struct it is copied on assignment, so changing a
        /// copy's delegates leaves the static field unchanged.
        /// </summary>
        public struct FloatDelegate
        {
            /// <summary>
            /// Turns incoming bytes into the value callers work with.
            /// </summary>
            public SomeDelegatesBytes.GetFloatDelegate GetDelegate;

            /// <summary>
            /// Turns a caller's value back into bytes.
            /// </summary>
            public SomeDelegatesBytes.SetFloatDelegate SetDelegate;

            /// <summary>
            /// Stores both delegates as given; nulls are accepted without a check.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public FloatDelegate(SomeDelegatesBytes.GetFloatDelegate aGetDelegate, SomeDelegatesBytes.SetFloatDelegate aSetDelegate)
            {
                this.GetDelegate = aGetDelegate;
                this.SetDelegate = aSetDelegate;
            }
        }

        /// <summary>
        /// Decodes a byte array into an unsigned 64-bit value.
        /// </summary>
        public delegate ulong GetUintDelegate(byte[] value);

        /// <summary>
        /// Encodes a float into bytes; the length depends on the implementation (2 or 4 bytes
        /// here).
        /// </summary>
        public delegate byte[] SetFloatDelegate(float avalue);

        /// <summary>
        /// Encodes a ulong into bytes.
        /// </summary>
        public delegate byte[] SetUintDelegate(ulong avalue);

        /// <summary>
        /// Same getter and setter pairing as FloatDelegate, for ulong values.
        /// </summary>
        public struct UintDelegate
        {
            public SomeDelegatesBytes.GetUintDelegate GetDelegate;

            public SomeDelegatesBytes.SetUintDelegate SetDelegate;

            /// <summary>
            /// Stores both delegates as given, with no null check.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public UintDelegate(SomeDelegatesBytes.GetUintDelegate aGetDelegate, SomeDelegatesBytes.SetUintDelegate aSetDelegate)
            {
                this.GetDelegate = aGetDelegate;
                this.SetDelegate = aSetDelegate;
            }
        }
    }
}
