/*
 * Declares named conversion modes only; NotSupported comes first, so it is zero and the default
 * value.
 */
using System.IO.Ports;


namespace ZalmeMex.Elements
{
    public enum ModbusConversion
    {
        NotSupported,
        CastAsShort,
        MultiplyBy10,
        MultiplyBy100,
        DivideBy10,
        DivideBy100,
        AsEnergized,
        Boolean,
        AsPlc
    }
}
