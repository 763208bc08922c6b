using System;

namespace ZalmeMex.Features.CanOpen.OdEntries
{
    /// <summary>
    /// Some usefull delegates to use in the OdEntries initialization
    /// </summary>
    public static class SomeDelegates
    {
        #region Delegates

        public delegate void OnRefreshedUIntDelegate();

        /// <summary>
        /// Delegate to get a value
        /// </summary>
        /// <param name="value">The <seealso cref="uint"/> representing the od value</param>
        /// <returns>The value</returns>
        public delegate float GetFloatDelegate(uint value);

        /// <summary>
        /// Delegate to get a value
        /// </summary>
        /// <param name="value">The <seealso cref="uint"/> representing the od value</param>
        /// <returns>The <seealso cref="int"/> value</returns>
        public delegate int GetIntDelegate(uint value);

        /// <summary>
        /// Delegate to get a value
        /// </summary>
        /// <param name="value">The <seealso cref="uint"/> representing the od value</param>
        /// <returns>The <seealso cref="uint"/> value</returns>
        public delegate uint GetUIntDelegate(uint value);

        /// <summary>
        /// Delegate to set a value
        /// </summary>
        /// <param name="avalue">The value</param>
        /// <returns>The <seealso cref="uint"/> representing the od value</returns>
        public delegate uint SetFloatDelegate(float avalue);

        /// <summary>
        /// Delegate to set a value
        /// </summary>
        /// <param name="avalue">The <seealso cref="int"/></param>
        /// <returns>The representing the od value</returns>
        public delegate uint SetIntDelegate(int avalue);

        /// <summary>
        /// Delegate to set a value
        /// </summary>
        /// <param name="avalue">The <seealso cref="uint"/></param>
        /// <returns>The <seealso cref="uint"/> representing the od value</returns>
        public delegate uint SetUIntDelegate(uint avalue);
        #endregion

        #region Structs
        /// <summary>
        /// Struct used to return the handlers by the init function
        /// </summary>
        public struct OdUIntDelegate
        {
            /// <summary>
            /// Handler for the get method
            /// </summary>
            public GetUIntDelegate GetDelegate;

            /// <summary>
            /// Handler for the set method
            /// </summary>
            public SetUIntDelegate SetDelegate;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="aGetDelegate">Get <seealso cref="GetUIntDelegate"/></param>
            /// <param name="aSetDelegate">Set <seealso cref="SetUIntDelegate"/></param>
            public OdUIntDelegate(GetUIntDelegate aGetDelegate, SetUIntDelegate aSetDelegate)
            {
                GetDelegate = aGetDelegate;
                SetDelegate = aSetDelegate;
            }
        }

        /// <summary>
        /// Struct used to return the handlers by the init function
        /// </summary>
        public struct OdIntDelegate
        {
            /// <summary>
            /// Handler for the get method
            /// </summary>
            public GetIntDelegate GetDelegate;

            /// <summary>
            /// Handler for the set method
            /// </summary>
            public SetIntDelegate SetDelegate;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="aGetDelegate">Get <seealso cref="GetIntDelegate"/></param>
            /// <param name="aSetDelegate">Set <seealso cref="SetIntDelegate"/></param>
            public OdIntDelegate(GetIntDelegate aGetDelegate, SetIntDelegate aSetDelegate)
            {
                GetDelegate = aGetDelegate;
                SetDelegate = aSetDelegate;
            }
        }

        /// <summary>
        /// Struct used to return the handlers by the init function
        /// </summary>
        public struct OdFloatDelegate
        {
            /// <summary>
            /// Handler for the get method
            /// </summary>
            public GetFloatDelegate GetDelegate;

            /// <summary>
            /// Handler for the set method
            /// </summary>
            public SetFloatDelegate SetDelegate;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="aGetDelegate">Get <seealso cref="GetFloatDelegate"/></param>
            /// <param name="aSetDelegate">Set <seealso cref="SetFloatDelegate"/></param>
            public OdFloatDelegate(GetFloatDelegate aGetDelegate, SetFloatDelegate aSetDelegate)
            {
                GetDelegate = aGetDelegate;
                SetDelegate = aSetDelegate;
            }
        }
        #endregion


        /// <summary>
        /// Definition for a get/set methods for UIntVariable, do nothing
        /// </summary>
        public static OdUIntDelegate OdUIntDelegateNothing;

        /// <summary>
        /// Definition for a get/set methods for IntVariable, int = sint8
        /// </summary>
        public static OdIntDelegate OdIntDelegateIntFromSint8;

        /// <summary>
        /// Definition for a get/set methods for IntVariable, int = sint16
        /// </summary>
        public static OdIntDelegate OdIntDelegateIntFromSint16;

        /// <summary>
        /// Definition for a get/set methods for IntVariable, int = sint32
        /// </summary>
        public static OdIntDelegate OdIntDelegateIntFromSint32;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 100, from unsigned16
        /// </summary>
        public static OdFloatDelegate FloatDivideBy100FromUint16;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 100 and interpret as reel, from unsigned32
        /// </summary>
        public static OdFloatDelegate FloatFromReelDivideBy100;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, interpret as reel, from unsigned32
        /// </summary>
        public static OdFloatDelegate FloatFromReel;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 1000 and interpret as reel, from unsigned32
        /// </summary>
        public static OdFloatDelegate FloatFromReelDivideBy1000;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, do nothing, from unsigned32
        /// </summary>
        public static OdFloatDelegate FloatNothing;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, do nothing, from unsigned16
        /// </summary>
        public static OdFloatDelegate FloatNothingSint16;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 1000, from unsigned16
        /// </summary>
        public static OdFloatDelegate FloatDivideBy1000FromUint16;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 10000, from unsigned16
        /// </summary>
        public static OdFloatDelegate FloatDivideBy10000FromUint16;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 100, from signed16
        /// </summary>
        public static OdFloatDelegate FloatDivideBy100FromSint16;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 1000, from signed16
        /// </summary>
        public static OdFloatDelegate FloatDivideBy1000FromSint16;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 10, from unsigned16
        /// </summary>
        public static OdFloatDelegate FloatDivideBy10FromUint16;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 100 minus 60, from unsigned16
        /// </summary>
        public static OdFloatDelegate FloatDivideBy100Less60FromUint16;

        //Divide by 10 from sint16
        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 10, from sign16
        /// </summary>
        public static OdFloatDelegate FloatFromSint16DivBy10;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 1, from signed8
        /// </summary>
        public static OdFloatDelegate FloatFromSint8DivBy1;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 100, from sign16
        /// </summary>
        public static OdFloatDelegate FloatFromSint16DivBy100;

        /// <summary>
        /// Definition for a get/set methods for FloatVariable, divide by 50, from sign16
        /// </summary>
        public static OdFloatDelegate FloatFromSint16DivBy50;

        /// <summary>
        /// Definition for a get/set methods for UIntVariable, divide by 1000
        /// </summary>
        public static OdUIntDelegate UintDivBy1000;

        #region GetSetFunctions
        //Do Nothing
        private static uint EchoUint(uint value) { return value; }
        private static uint EchoUintSet(uint value) { return value; }

        //Interpret as Int
        /// <summary>
        /// Function to be used to interpret the byte from the OD as an int
        /// </summary>
        /// <param name="value">The intel message to interpret</param>
        /// <returns>The int</returns>
        static int GetIntFromSint8(uint value)
        {
            // The sbyte cast keeps only the low 8 bits and sign-extends them, so 0xFF gives -1 and
            // 0x80 gives -128.
            return (sbyte) value;
        }

        /// <summary>
        /// Function to be used to set the od value from int
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns></returns>
        private static uint GetIntFromSint8Set(int value)
        {
            // The byte cast keeps only the low 8 bits, so -1 becomes 0xFF, which the getter reads
            // back as -1.
            return (byte) value;
        }

        //Interpret as Int
        /// <summary>
        /// Function to be used to interpret the bytes from the OD as an int
        /// </summary>
        /// <param name="value">The intel message to interpret</param>
        /// <returns>The int</returns>
        static int GetIntFromSint16(uint value)
        {
            // The Int16 cast keeps the low 16 bits and sign-extends them, so 0xFFFF gives -1.
            return (Int16) value;
        }

        /// <summary>
        /// Function to be used to set the od value from int
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns></returns>
        static uint GetIntFromSint16Set(int value)
        {
            // The UInt16 cast keeps the low 16 bits without sign extension, so -2 becomes 0xFFFE.
            return (UInt16) value;
        }

        //Interpret as Int
        /// <summary>
        /// Function to be used to interpret the bytes from the OD as an int
        /// </summary>
        /// <param name="value">The intel message to interpret</param>
        /// <returns>The int</returns>
        private static int GetIntFromSint32(uint value)
        {
            // This reinterprets the bits in an unchecked context, so 0xFFFFFFFF gives -1.
            return (int) value;
        }

        /// <summary>
        /// Function to be used to set the od value from int
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns></returns>
        static uint GetIntFromSint32Set(int value)
        {
            return (uint) value;
        }

        //Int to float
        static float IntDivideBy100(uint value)
        {
            return ((float)value) / 100f;
        }

        static uint IntDivideBy100Set(float value)
        {
            // The value is rounded before truncation, so 12.345 becomes 1235 and not 1234. A
            // negative result wraps when cast to uint in an unchecked context.
            return (uint) Math.Round(value*100);
        }

        static float IntPosDivideBy100(uint value)
        {
            // The 32 bits are reinterpreted as an IEEE single, not converted. For example,
            // 0x42C80000 is 100.0f, and dividing by 100 gives 1.0.
            byte[] buffer = BitConverter.GetBytes(value);
            float f = BitConverter.ToSingle(buffer, 0);
            return f / 100f;
        }

        static uint IntPosDivideBy100Set(float value)
        {
            // The value is scaled before its bits are taken, so 1.0 becomes 100.0f, which is
            // stored as 0x42C80000.
            byte[] buffer = BitConverter.GetBytes(value * 100);
            uint toret = BitConverter.ToUInt32(buffer, 0);
            return toret;
        }

        static float IntAsFloat(uint value)
        {
            byte[] buffer = BitConverter.GetBytes(value);
            float f = BitConverter.ToSingle(buffer, 0);
            return f;
        }

        static uint BackToInt(float value)
        {
            // Both conversions use the same machine byte order, so this is a pure bit copy that
            // reverses IntAsFloat.
            byte[] buffer = BitConverter.GetBytes(value);
            uint toret = BitConverter.ToUInt32(buffer, 0);
            return toret;
        }

        static float IntPosDivideBy1000(uint value)
        {
            byte[] buffer = BitConverter.GetBytes(value);
            float f = BitConverter.ToSingle(buffer, 0);
            return f / 1000f;
        }

        static uint BackToIntX1000(float value)
        {
            // The value is scaled by 1000 before its bits are taken, so 0.5 becomes the bits of
            // 500.0f.
            byte[] buffer = BitConverter.GetBytes(value*1000);
            uint toret = BitConverter.ToUInt32(buffer, 0);
            return toret;
        }

        static float FromU32(uint value)
        {
            return value;
        }

        static uint ToU32(float value)
        {
            // The fractional part is truncated, so 3.9 becomes 3.
            return (uint) value;
        }

        static float Sint16(uint value)
        {
            // Despite the setter's name, this getter sign-extends the low 16 bits, so 0xFFFF gives
            // -1.
            return (Int16) value;
        }

        static uint Uint16(float value)
        {
            // The setter truncates through Int16 to UInt16, so a negative input such as -1 gives
            // 0xFFFF.
            return (UInt16)((Int16) value);
        }

        static float FromU16Div1000(uint value)
        {
            return ((float)value) / 1000f;
        }

        static uint ToU16Times1000(float value)
        {
            // This setter truncates without rounding, so a float product such as 1.2345*1000 can
            // land just below the whole number and lose one unit.
            return (uint) (value * 1000);
        }

        static float FromU16Div10000(uint value)
        {
            return ((float)value) / 10000f;
        }

        static uint ToU16Times10000(float value)
        {
            return (uint)(value * 10000);
        }

        static float FromU16Div100(uint value)
        {
            // Although the setter is named for unsigned 16-bit values, this getter sign-extends,
            // so 0xFF9C gives -1.00.
            return ((Int16)value) / 100f;
        }

        static uint ToU16Times100(float value)
        {
            // The product goes through Int16 first so that negatives are stored in two's complement.
            return (UInt16)(((Int16)(value * 100)));
        }

        static float FromU16Div1000Sign(uint value)
        {
            return ((Int16)value) / 1000f;
        }

        static uint ToU16Times1000Sign(float value)
        {
            return (UInt16)(((Int16)(value * 1000)));
        }

        static float FromU16Div10(uint value)
        {
            return ((float)value) / 10f;
        }

        static uint ToU16Times10(float value)
        {
            // The value is rounded, so 2.35 becomes 24 or 23 depending on float representation and
            // banker's rounding (Math.Round rounds halves to the even number).
            return (uint)Math.Round(value*10);
        }

        static float FromU16Div100Less60(uint value)
        {
            // There is an offset of -60 after scaling. For example, raw 6000 gives 0.0, and raw 0
            // gives -60.0.
            return ((float)value) / 100f - 60;
        }

        static uint ToU16Times100Plus60(float value)
        {
            // The setter applies the inverse, so -60 maps to 0 and 25.5 maps to 8550. The result
            // is truncated, not rounded.
            return (uint)((value + 60)*100);
        }

        static float FromU16Div10Sign(uint value)
        {
            return ((Int16)value) / 10f;
        }

        static uint ToU16Times10Sign(float value)
        {
            // The value goes through Int16 first so that negatives are stored in two's complement.
            // For example, -1.5 becomes -15, which is stored as 0xFFF1.
            return (UInt16)(((Int16)(value * 10)));
        }

        static float FromU16Div1Sign(uint value)
        {
            // Despite the name, this reads a signed 8-bit value: 0xFE gives -2.
            return ((sbyte)value) / 1f;
        }

        static uint ToU16Times1Sign(float value)
        {
            // Only the low 8 bits are kept, so -2 becomes 0xFE.
            return (byte)((Int16)(value * 1));
        }

        static float FromU16Div100Sign(uint value)
        {
            return ((Int16)value) / 100f;
        }

        static uint ToU16Times100Sign(float value)
        {
            return (UInt16)(((Int16)(value * 100)));
        }

        static float FromU16Div50Sign(uint value)
        {
            // For example, raw 0x0064 (100) gives 2.0, and 0xFF9C (-100) gives -2.0.
            return ((Int16)value) / 50f;
        }

        static uint ToU16Times50Sign(float value)
        {
            return (UInt16)(((Int16)(value * 50)));
        }

        static uint U32Div1000(uint value)
        {
            // Integer division truncates, so 1999 gives 1. The setter therefore does not restore
            // the original value.
            return value / 1000;
        }
        static uint U32Times1000(uint value)
        {
            // Values above uint.MaxValue / 1000 wrap in an unchecked context.
            return value * 1000;
        }

        #endregion
        //Static constructor of the class
        static SomeDelegates()
        {
            // Each field pairs a getter that turns the raw OD value into a typed value with a
            // setter that does the reverse. Every field is assigned here, so none of them is a
            // default struct with null delegates after the type is initialized.
            OdUIntDelegateNothing = new OdUIntDelegate(EchoUint, EchoUintSet);

            OdIntDelegateIntFromSint8 = new OdIntDelegate(GetIntFromSint8, GetIntFromSint8Set);

            OdIntDelegateIntFromSint16 = new OdIntDelegate(GetIntFromSint16, GetIntFromSint16Set);

            OdIntDelegateIntFromSint32 = new OdIntDelegate(GetIntFromSint32, GetIntFromSint32Set);

            FloatDivideBy100FromUint16 = new OdFloatDelegate(IntDivideBy100, IntDivideBy100Set);

            FloatFromReelDivideBy100 = new OdFloatDelegate(IntPosDivideBy100, IntPosDivideBy100Set);

            FloatFromReel = new OdFloatDelegate(IntAsFloat, BackToInt);

            FloatFromReelDivideBy1000 = new OdFloatDelegate(IntPosDivideBy1000, BackToIntX1000);

            FloatNothing = new OdFloatDelegate(FromU32, ToU32);

            FloatNothingSint16 = new OdFloatDelegate(Sint16, Uint16);

            FloatDivideBy1000FromUint16 = new OdFloatDelegate(FromU16Div1000, ToU16Times1000);

            FloatDivideBy10000FromUint16 = new OdFloatDelegate(FromU16Div10000, ToU16Times10000);

            FloatDivideBy100FromSint16 = new OdFloatDelegate(FromU16Div100, ToU16Times100);

            FloatDivideBy1000FromSint16 = new OdFloatDelegate(FromU16Div1000Sign, ToU16Times1000Sign);

            FloatDivideBy10FromUint16 = new OdFloatDelegate(FromU16Div10, ToU16Times10);

            FloatDivideBy100Less60FromUint16 = new OdFloatDelegate(FromU16Div100Less60, ToU16Times100Plus60);

            FloatFromSint16DivBy10 = new OdFloatDelegate(FromU16Div10Sign, ToU16Times10Sign);

            FloatFromSint8DivBy1 = new OdFloatDelegate(FromU16Div1Sign, ToU16Times1Sign);

            FloatFromSint16DivBy100 = new OdFloatDelegate(FromU16Div100Sign, ToU16Times100Sign);

            FloatFromSint16DivBy50 = new OdFloatDelegate(FromU16Div50Sign, ToU16Times50Sign);

            UintDivBy1000 = new OdUIntDelegate(U32Div1000, U32Times1000);
        }
    }
}
