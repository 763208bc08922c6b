/*
 * Each pair here converts between a raw 32-bit unsigned value and a typed value: the get delegate
 * reads the raw value as an unsigned, signed or float number, and the set delegate turns such a
 * number back into raw bits. The three structs only bundle one get and one set delegate; the
 * static fields are ready-made pairs for identity, sign extension from 8, 16 or 32 bits, fixed
 * scaling by 10, 100 or 1000, a scale with an offset, and IEEE single bit patterns. Casts of
 * non-constant values are unchecked by default in C#, so they keep the low bits rather than
 * throwing.
 */
#region "Imports"
using System;

#endregion


#region delegates defintion

/// <summary>
/// SomeDelegate
/// </summary>
namespace ZalmeMex.CanOpen {
    public static class SomeDelegates {
        #region Types
        /// <summary>
        /// A default instance of any of these structs holds null delegates, so callers need a
        /// constructed pair before invoking either field.
        /// </summary>
        public struct OdUIntDelegate {
            public GetUIntDelegate GetDelegate;
            public SetUIntDelegate SetDelegate;
            public OdUIntDelegate(GetUIntDelegate aGetDelegate, SetUIntDelegate aSetDelegate) {
                this.GetDelegate = aGetDelegate;
                this.SetDelegate = aSetDelegate;
            }

        }
        public struct OdIntDelegate{
            public GetIntDelegate GetDelegate;
            public SetIntDelegate SetDelegate;
            public OdIntDelegate(GetIntDelegate aGetDelegate, SetIntDelegate aSetDelegate) {
                this.GetDelegate = aGetDelegate;
                this.SetDelegate = aSetDelegate;
            }

        }
        public struct OdFloatDelegate {
            public GetFloatDelegate GetDelegate;
            public SetFloatDelegate SetDelegate;
            public OdFloatDelegate(GetFloatDelegate aGetDelegate, SetFloatDelegate aSetDelegate) {
                this.GetDelegate = aGetDelegate;
                this.SetDelegate = aSetDelegate;
            }
        }


        #endregion
        #region Delegate Operators

        #region OdUIntDelegate Delegate Operators
        /// <summary>
        /// Passes the raw value through unchanged in both directions.
        /// </summary>
        public static OdUIntDelegate OdUIntDelegateNothing = new OdUIntDelegate(

            // Get delegate
            delegate(UInt32 value) {
                return value;
            },
	        // Set delegate
            delegate(UInt32 value) {
                return value;
            }
        );
        #endregion
        #region IntDelegate Delegate Operators
        public static OdIntDelegate OdIntDelegateIntFromSint8 = new OdIntDelegate(

            // Get delegate
            delegate(UInt32 value) {
                // Keeps only the low 8 bits as a signed byte: raw 0xFF reads as -1 and 0x80 as
                // -128.
                sbyte signed = (sbyte)value;
                return signed;
            },
	        // Set delegate
            delegate(Int32 value) {
                // Set reverses the get: -1 keeps its low byte and writes 0xFF (255), with the
                // upper 24 bits zero.
                byte unsigned = (byte)value;
                return unsigned;
            }
        );
        public static OdIntDelegate OdIntDelegateIntFromSint16 = new OdIntDelegate(

            // Get delegate
            delegate(UInt32 value) {
                // Low 16 bits read as signed: raw 0xFFFE gives -2; any upper bits are dropped.
                Int16 signed = (Int16)value;
                return signed;
            },
	        // Set delegate
            delegate(Int32 value) {
                // -2 writes 0xFFFE, so get followed by set returns the same 16 bits.
                UInt16 unsigned = (UInt16)value;
                return unsigned;
            }
        );
        public static OdIntDelegate OdIntDelegateIntFromSint32 = new OdIntDelegate(

            // Get delegate
            delegate(UInt32 value) {
                // The same 32 bits read as signed: 0xFFFFFFFF gives -1, and set writes it back as
                // 0xFFFFFFFF.
                Int32 signed = (Int32)value;
                return signed;
            },
	        // Set delegate
            delegate(Int32 value) {
                UInt32 unsigned = (UInt32)value;
                return unsigned;
            }
        );
        #endregion
        #region Float Delegate Operators
        public static OdFloatDelegate FloatDivideBy100FromUint16 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                // The whole raw value is converted to float with no 16-bit mask; raw 2345 reads as
                // 23.45. Above 2^24 a float can no longer hold every integer exactly.
                float valueSigned = value;
                float valueFloat = valueSigned / 100;
                return valueFloat;
            },
	        // Set delegate
            delegate(float value) {
                // The cast truncates the fraction: 23.459 writes 2345.
                UInt32 valueUnsigned = (UInt32)(value * 100);
                return valueUnsigned;
            }
        );
        public static OdFloatDelegate FloatNothing = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                float valueFloat = (float)value;
                return valueFloat;
            },
	        // Set delegate
            delegate(float value) {
                // Truncates toward zero: 1.9 writes 1.
                UInt32 valueUnsigned = (UInt32)value;
                return valueUnsigned;
            }
        );

        public static OdFloatDelegate FloatDivideBy1000FromUint16 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                float valueSigned = value;
                // Raw 1500 reads as 1.5; set writes 1.5 * 1000 = 1500.
                float valueFloat = valueSigned / 1000;
                return valueFloat;
            },
	        // Set delegate
            delegate(float value) {
                UInt32 valueUnsigned = (UInt32)(value * 1000);
                return valueUnsigned;
            }
        );
        public static OdFloatDelegate FloatDivideBy100FromSint16 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                // Sign-extends the low 16 bits before scaling: raw 0xFF38 is -200 and reads as
                // -2.00.
                float valueSigned = (Int16)value;
                float valueFloat = valueSigned / 100;
                return valueFloat;
            },
	        // Set delegate
            delegate(float value) {
                // The Int16 then UInt16 casts keep the upper 16 bits of the raw value at zero:
                // -2.00 becomes -200, then 0xFF38 (65336).
                UInt32 valueUnsigned = (UInt32)(UInt16)(Int16)(value * 100);
                return valueUnsigned;
            }
        );
        public static OdFloatDelegate FloatDivideBy10FromUint16 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                float valueSigned = value;
                // Raw 125 reads as 12.5.
                float valueFloat = valueSigned / 10;
                return valueFloat;
            },
	        // Set delegate
            delegate(float value) {
                UInt32 valueUnsigned = (UInt32)(value * 10);
                return valueUnsigned;
            }
        );
        public static OdFloatDelegate FloatDivideBy100Less60FromUint16 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                float valueSigned = value;
                float valueFloat = valueSigned / 100;
                // The offset lets a raw unsigned value express negatives: raw 8000 reads as 80.00
                // - 60 = 20.0, and raw 0 reads as -60.0.
                return valueFloat - 60;
            },
	        // Set delegate
            delegate(float value) {
                // Adds the offset back before scaling: 20.0 writes (20 + 60) * 100 = 8000.
                UInt32 valueUnsigned = (UInt32)((value + 60) * 100);
                return valueUnsigned;
            }
        );
        public static OdFloatDelegate FloatFromSint16DivBy10 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                // Raw 0xFFF6 sign-extends to -10 and reads as -1.0.
                float valueSigned = (Int16)value;
                float valueFloat = valueSigned / 10;
                return valueFloat;
            },
	        // Set delegate
            delegate(float value) {
                // -1.0 becomes -10 as Int16, then 0xFFF6 through UInt16, matching the get.
                Int16 valueShortSigned = (Int16)(value * 10);
                UInt32 valueUnsigned = (UInt32)(UInt16)valueShortSigned;
                return valueUnsigned;
            }
        );

        public static OdFloatDelegate FloatFromSint8DivBy1 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                // The low byte is read as signed: raw 0xFE reads as -2.0, and the division by 1.0f
                // leaves the value unchanged.
                float valueSigned = (SByte)value;
                float valueFloat = valueSigned / 1.0f;
                return valueFloat;
            },
	        // Set delegate
            delegate(float value) {
                // The value passes through Int16 and keeps only its low byte: -2.0 writes 0xFE
                // (254).
                Int16 valueShortSigned = (Int16)(value * 1);
                UInt32 valueUnsigned = (UInt32)(byte)valueShortSigned;
                return valueUnsigned;
            }
        );

        public static OdFloatDelegate FloatFromSint16DivBy100 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                // Raw 0xFF9C sign-extends to -100 and reads as -1.00.
                float valueSigned = (Int16)value;
                float valueFloat = valueSigned / 100.0f;
                return valueFloat;
            },
	        // Set delegate
            delegate(float value) {
                // -1.00 becomes -100, then 0xFF9C, so the upper 16 bits stay zero.
                Int16 valueShortSigned = (Int16)(value * 100);
                UInt32 valueUnsigned = (UInt32)(UInt16)valueShortSigned;
                return valueUnsigned;
            }
        );

        /// <summary>
        /// The 32 bits are an IEEE single (a "reel"): 0x42C80000 reads as 100.0, and 100.0 writes
        /// 0x42C80000. As Features.CanOpen.OdEntries.SomeDelegates.FloatFromReel.
        /// </summary>
        public static OdFloatDelegate FloatFromReel = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                // GetBytes and ToSingle use the same machine byte order, so the 32 bits carry over
                // unchanged rather than being converted numerically.
                return BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
            },
            // Set delegate
            delegate(float value) {
                return BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            }
        );
        /// <summary>
        /// IEEE single divided by 100: the bits of 100.0f read as 1.0; 1.0 writes the bits of
        /// 100.0f. As Features.CanOpen.OdEntries.SomeDelegates.FloatFromReelDivideBy100.
        /// </summary>
        public static OdFloatDelegate FloatFromReelDivideBy100 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                return BitConverter.ToSingle(BitConverter.GetBytes(value), 0) / 100f;
            },
            // Set delegate
            delegate(float value) {
                // The scaling is applied to the float before its bits are taken, so the stored
                // pattern is that of value * 100.
                return BitConverter.ToUInt32(BitConverter.GetBytes(value * 100), 0);
            }
        );
        /// <summary>
        /// IEEE single divided by 1000: the bits of 500.0f read as 0.5; 0.5 writes the bits of
        /// 500.0f. As Features.CanOpen.OdEntries.SomeDelegates.FloatFromReelDivideBy1000.
        /// </summary>
        public static OdFloatDelegate FloatFromReelDivideBy1000 = new OdFloatDelegate(

            // Get delegate
            delegate(UInt32 value) {
                return BitConverter.ToSingle(BitConverter.GetBytes(value), 0) / 1000f;
            },
            // Set delegate
            delegate(float value) {
                return BitConverter.ToUInt32(BitConverter.GetBytes(value * 1000), 0);
            }
        );
        #endregion
        #region Delegates
        /// <summary>
        /// The set delegates return the raw 32-bit value to store; the get delegates take that raw
        /// value and return the typed one.
        /// </summary>
        public delegate UInt32 SetUIntDelegate(UInt32 avalue);
        public delegate UInt32 GetUIntDelegate(UInt32 value);
        public delegate UInt32 SetIntDelegate(Int32 avalue);
        public delegate Int32 GetIntDelegate(UInt32 value);
        public delegate UInt32 SetFloatDelegate(float avalue);
        public delegate float GetFloatDelegate(UInt32 value);
        public delegate void OnRefreshedUIntDelegate();
        #endregion

        #endregion
    }
}
#endregion
