/*
 * Provides paired readers and writers that turn raw byte arrays into floats and back, each stored
 * as a public static FloatDelegate value combining a source layout with a scale factor. A caller
 * picks one pair, calls GetDelegate on raw bytes to get a float and SetDelegate on a float to get
 * bytes, and the setter applies the inverse of its getter's scaling. Integer-backed getters check
 * the array length and return float.NaN on a mismatch, while float-backed getters read the first
 * four bytes without checking length. Byte order follows BitConverter, which uses the host's
 * order, except where a pair swaps the two 16-bit halves of a four-byte value.
 */
using System;
using System.Text;

namespace ZalmeMex.Entry
{
    /// <summary>
    /// Every conversion pair is a public static field set once when the class is first used; the
    /// fields are not readonly, so assigning one replaces it for every later reader.
    /// </summary>
    public static class SomeDelegatesBytesToFloat
    {
        
        /// <summary>
        /// Bundles the read and write conversion for one encoding; being a struct, it is copied on
        /// assignment, and the copy keeps the delegates it held at that moment.
        /// </summary>
        public struct FloatDelegate
        {
            /// <summary>
            /// Turns raw bytes into a float; integer-backed pairs yield float.NaN instead of
            /// throwing when the length does not match the integer width.
            /// </summary>
            public GetFloatDelegate GetDelegate;
            /// <summary>
            /// Produces a new byte array in the layout and scale that GetDelegate expects, so
            /// reading back what was written returns the input up to float and rounding error.
            /// </summary>
            public SetFloatDelegate SetDelegate;
            public FloatDelegate(GetFloatDelegate aGetDelegate, SetFloatDelegate aSetDelegate)
            {
                GetDelegate = aGetDelegate;
                SetDelegate = aSetDelegate;
            }

        }
        public delegate float GetFloatDelegate(byte[] value);
        public delegate byte[] SetFloatDelegate(float value);

        /// <summary>
        /// Four-byte float whose 16-bit words are stored in swapped order: bytes {A,B,C,D} are
        /// reordered to {C,D,A,B} before BitConverter.ToSingle reads them; fewer than four bytes
        /// throw IndexOutOfRangeException and bytes after the fourth are ignored.
        /// </summary>
        public static FloatDelegate FloatBadc = new FloatDelegate(delegate(byte[] value)
        { return BitConverter.ToSingle(new byte[] { value[2], value[3], value[0], value[1] }, 0); },
                delegate(float value)
                {
                    byte[] x = BitConverter.GetBytes(value);
                    // Applying the [2,3,0,1] order twice restores the original bytes, so the
                    // setter uses the same swap as the getter to stay symmetric.
                    return new byte[] { x[2], x[3], x[0], x[1] };
                });
        /// <summary>
        /// Same word swap as FloatBadc, with the decoded float divided by 1000; a raw float of
        /// 2500.0 reads as 2.5, and writing 2.5 multiplies back to 2500.0 before swapping.
        /// </summary>
        public static FloatDelegate FloatBadcDivideBy1000 = new FloatDelegate(delegate(byte[] value)
        { return BitConverter.ToSingle(new byte[] { value[2], value[3], value[0], value[1] }, 0) / 1000.0F; },
                delegate(float value)
                {
                    // Scaling has to happen before GetBytes, because afterwards only raw bytes
                    // exist; the next line only reorders them.
                    byte[] x = BitConverter.GetBytes(value * 1000);
                    return new byte[] { x[2], x[3], x[0], x[1] };
                });

        /// <summary>
        /// Plain float in host order: reads the first four bytes, so longer arrays are accepted
        /// with trailing bytes ignored, while arrays shorter than four bytes make BitConverter
        /// throw ArgumentException.
        /// </summary>
        public static FloatDelegate FloatNothing = new FloatDelegate(
                delegate(byte[] value) { return BitConverter.ToSingle(value, 0); },
                delegate(float value) { return BitConverter.GetBytes(value); });
        /// <summary>
        /// Float-backed scaled pairs divide the decoded float on read and multiply before encoding
        /// on write; a raw 123.0 reads as 12.3, and because the arithmetic is in float the round
        /// trip can differ from the input in the last bits.
        /// </summary>
        public static FloatDelegate FloatDivideBy10 = new FloatDelegate(
                delegate(byte[] value) { return BitConverter.ToSingle(value, 0) / 10.0F; },
                delegate(float value) { return BitConverter.GetBytes(value * 10); });
        public static FloatDelegate FloatDivideBy100 = new FloatDelegate(
                delegate(byte[] value) { return BitConverter.ToSingle(value, 0) / 100.0F; },
                delegate(float value) { return BitConverter.GetBytes(value * 100); });
        public static FloatDelegate FloatDivideBy1000 = new FloatDelegate(
                delegate(byte[] value) { return BitConverter.ToSingle(value, 0) / 1000.0F; },
                delegate(float value) { return BitConverter.GetBytes(value * 1000); });
        /// <summary>
        /// This family reverses the direction: read multiplies and write divides, so a raw 1.5
        /// reads as 15.
        /// </summary>
        public static FloatDelegate FloatMultipliedBy10 = new FloatDelegate(
                delegate(byte[] value) { return BitConverter.ToSingle(value, 0) * 10; },
                delegate(float value) { return BitConverter.GetBytes(value / 10); });
        public static FloatDelegate FloatMultipliedBy100 = new FloatDelegate(
                delegate(byte[] value) { return BitConverter.ToSingle(value, 0) * 100; },
                delegate(float value) { return BitConverter.GetBytes(value / 100); });
        public static FloatDelegate FloatMultipliedBy1000 = new FloatDelegate(
                delegate(byte[] value) { return BitConverter.ToSingle(value, 0) * 1000; },
                delegate(float value) { return BitConverter.GetBytes(value / 1000); });
        /// <summary>
        /// Integer-backed pairs start here: the getter requires exactly the integer's width (2, 4
        /// or 8 bytes), otherwise returns float.NaN, then widens the integer to float. The setter
        /// goes through Convert, which rounds to the nearest integer with ties to even and throws
        /// OverflowException when the rounded value is outside the target range, for example -1
        /// into ushort.
        /// </summary>
        public static FloatDelegate FloatNothingFromUshort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToUInt16(value, 0) : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt16(value)); });
        /// <summary>
        /// A float holds a 24-bit significand, so uint values above 16,777,216 may not be exact;
        /// 16,777,217 reads back as 16,777,216.
        /// </summary>
        public static FloatDelegate FloatNothingFromUInt = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToUInt32(value, 0) : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt32(value)); });
        /// <summary>
        /// Widening a 64-bit value to float keeps only 24 significant bits, so large readings are
        /// approximate.
        /// </summary>
        public static FloatDelegate FloatNothingFromUint64 = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 8 ? BitConverter.ToUInt64(value, 0) : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt64(value)); });
        public static FloatDelegate FloatNothingFromInt64 = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 8 ? BitConverter.ToInt64(value, 0) : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt64(value)); });
        /// <summary>
        /// Raw 251 reads as 25.1; writing 25.14 gives about 251.4, which Convert rounds to 251.
        /// </summary>
        public static FloatDelegate FloatDivideBy10FromUshort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToUInt16(value, 0) / 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt16(value * 10)); });
        /// <summary>
        /// Read multiplies by 4 and write divides by 4 before rounding, so only multiples of 4
        /// survive a round trip: writing 10 gives 2.5, rounded half to even to 2, which reads back
        /// as 8.
        /// </summary>
        public static FloatDelegate FloatMultiplyBy4FromUshort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToUInt16(value, 0) * 4.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt16(value / 4)); });
        public static FloatDelegate FloatDivideBy10FromUint = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToUInt32(value, 0) / 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt32(value * 10)); });
        public static FloatDelegate FloatDivideBy10FromUint64 = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 8 ? BitConverter.ToUInt64(value, 0) / 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt64(value * 10)); });
        /// <summary>
        /// Raw 7,200,000 reads as 2.0; the setter multiplies by the same factor, so inputs above
        /// about 1193 exceed uint.MaxValue and throw OverflowException.
        /// </summary>
        public static FloatDelegate FloatDivideBy3600000FromUint = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToUInt32(value, 0) / 3600000.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt32(value * 3600000.0F)); });
        public static FloatDelegate FloatMultiplyBy10FromUshort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToUInt16(value, 0) * 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt16(value / 10.0F)); });
        public static FloatDelegate FloatMultiplyBy10FromUint = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToUInt32(value, 0) * 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt32(value / 10.0F)); });
        /// <summary>
        /// Signed sources accept negative floats on write; after division and rounding,
        /// Convert.ToInt16 throws OverflowException outside -32768 to 32767.
        /// </summary>
        public static FloatDelegate FloatMultiplyBy10FromShort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToInt16(value, 0) * 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt16(value / 10.0F)); });
        public static FloatDelegate FloatMultiplyBy10FromInt = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToInt32(value, 0) * 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt32(value / 10.0F)); });
        /// <summary>
        /// Unscaled signed int; magnitudes above 16,777,216 may round when widened to float.
        /// </summary>
        public static FloatDelegate FloatFromInt = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToInt32(value, 0) : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt32(value)); });
        /// <summary>
        /// Negates after decoding, so raw -250 reads as 250 and writing 250 stores -250.
        /// </summary>
        public static FloatDelegate FloatFromIntInvertSign = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? -BitConverter.ToInt32(value, 0) : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt32(-value)); });
        public static FloatDelegate FloatFromShort= new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToInt16(value, 0) : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt16(value)); });
        public static FloatDelegate FloatMultiplyBy100FromShort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToInt16(value, 0) * 100.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt16(value / 100.0F)); });
        public static FloatDelegate FloatMultiplyBy100FromUshort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToUInt16(value, 0) * 100.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt16(value / 100.0F)); });
        public static FloatDelegate FloatMultiplyBy100FromInt = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToInt32(value, 0) * 100.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt32(value / 100.0F)); });
        public static FloatDelegate FloatDivideBy100FromUint64 = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 8 ? BitConverter.ToUInt64(value, 0) / 100.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt64(value * 100)); });
        public static FloatDelegate FloatDivideBy100FromInt64 = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 8 ? BitConverter.ToInt64(value, 0) / 100.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt64(value * 100)); });
        public static FloatDelegate FloatDivideBy100FromUint = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToUInt32(value, 0) / 100.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt32(value * 100)); });
        public static FloatDelegate FloatDivideBy100FromUshort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToUInt16(value, 0) / 100.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt16(value * 100)); });
        public static FloatDelegate FloatDivideBy1000FromUint = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToUInt32(value, 0) / 1000.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt32(value * 1000)); });
        public static FloatDelegate FloatDivideBy1000FromUshort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToUInt16(value, 0) / 1000.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt16(value * 1000)); });
        public static FloatDelegate FloatDivideBy10FromShort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToInt16(value, 0) / 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt16(value * 10)); });
        public static FloatDelegate FloatDivideBy10FromInt = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToInt32(value, 0) / 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt32(value * 10)); });
        /// <summary>
        /// Four-byte signed integer with swapped 16-bit words, scaled by 10: bytes {A,B,C,D} become
        /// {C,D,A,B} before ToInt32, so on a little-endian host the pair at indexes 0 and 1 becomes
        /// the high-order word.
        /// </summary>
        public static FloatDelegate FloatDivideBy10FromReversedWordInt = new FloatDelegate(
                delegate(byte[] value)
                {
                    // Length is checked before indexing, so a short array yields NaN rather than
                    // an IndexOutOfRangeException.
                    if (value.Length != 4) return float.NaN;
                    byte[] newRange = new byte[] { value[2], value[3], value[0], value[1] };
                    return BitConverter.ToInt32(newRange, 0) / 10.0F;
                },
                delegate(float value)
                {
                    // Scale and round first, then swap, which is the getter's steps in reverse;
                    // writing -3.5 gives -35, whose bytes are then swapped.
                    byte[] lValue = BitConverter.GetBytes(Convert.ToInt32(value * 10));
                    byte[] newRange = new byte[] { lValue[2], lValue[3], lValue[0], lValue[1] };
                    return newRange;
                });
        /// <summary>
        /// The cast to float comes before negation and division, so raw 125 reads as -12.5; the
        /// setter negates before scaling and rounding.
        /// </summary>
        public static FloatDelegate FloatDivideBy10FromIntInvertSign = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? -(float)BitConverter.ToInt32(value, 0) / 10.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt32(-value * 10)); });
        public static FloatDelegate FloatDivideBy100FromInt = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToInt32(value, 0) / 100.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt32(value * 100)); });
        public static FloatDelegate FloatDivideBy100FromShort = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToInt16(value, 0) / 100.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt16(value * 100)); });
        public static FloatDelegate FloatDivideBy1000FromShort = new FloatDelegate(
               delegate(byte[] value) { return value.Length == 2 ? BitConverter.ToInt16(value, 0) / 1000.0F : float.NaN; },
               delegate(float value) { return BitConverter.GetBytes(Convert.ToInt16(value * 1000)); });
        public static FloatDelegate FloatDivideBy1000FromInt = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToInt32(value, 0) / 1000.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt32(value * 1000)); });
        /// <summary>
        /// Same layout as FloatDivideBy10FromReversedWordInt with a factor of 1000; raw 12345 reads
        /// as 12.345.
        /// </summary>
        public static FloatDelegate FloatDivideBy1000FromReversedWordInt = new FloatDelegate(
                delegate(byte[] value)
                {
                    if (value.Length != 4) return float.NaN;
                    byte[] newRange = new byte[] { value[2], value[3], value[0], value[1] };
                    return BitConverter.ToInt32(newRange, 0) / 1000.0F;
                },
                delegate(float value)
                {
                    byte[] lValue = BitConverter.GetBytes(Convert.ToInt32(value * 1000));
                    byte[] newRange = new byte[] { lValue[2], lValue[3], lValue[0], lValue[1] };
                    return newRange;
                });
        /// <summary>
        /// Int64 values far from zero are already approximate after widening to float, before the
        /// division is applied.
        /// </summary>
        public static FloatDelegate FloatDivideBy1000FromInt64 = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 8 ? BitConverter.ToInt64(value, 0) / 1000.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt64(value * 1000)); });
        /// <summary>
        /// Raw 3 reads as 3000; writing 3400 divides to 3.4, which rounds to 3 and reads back as
        /// 3000.
        /// </summary>
        public static FloatDelegate FloatMultiplyBy1000FromUint = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToUInt32(value, 0) * 1000.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToUInt32(value / 1000.0F)); });
        /// <summary>
        /// Keeps four decimal places: raw 123456 reads as about 12.3456, and writes whose product
        /// with 10000 leaves the int range throw OverflowException.
        /// </summary>
        public static FloatDelegate FloatDivideBy10000FromInt = new FloatDelegate(
                delegate(byte[] value) { return value.Length == 4 ? BitConverter.ToInt32(value, 0) / 10000.0F : float.NaN; },
                delegate(float value) { return BitConverter.GetBytes(Convert.ToInt32(value *10000)); });
    }
}
