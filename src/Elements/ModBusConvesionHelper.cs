/*
 * Turns a Modbus conversion setting into the text shown to users, describing how a register value
 * is scaled or read. Each of the eight listed values has a fixed label; any other value falls
 * through to "--".
 */
using ZalmeMex.Features.ModbusAgent;

namespace ZalmeMex.Elements
{
    public static class ModBusConvesionHelper
    {
        public static string GetInfo(ModbusConversion modbusConversion)
        {
            switch (modbusConversion)
            {
                case ModbusConversion.DivideBy100:
                    return "Divided By 100";

                case ModbusConversion.DivideBy10:
                    return "Divided By 10";

                case ModbusConversion.MultiplyBy10:
                    return "Multiplied by 10";

                case ModbusConversion.NotSupported:
                    return "Not Available";

                case ModbusConversion.CastAsShort:
                    return "No Conversion - Signed Short";

                case ModbusConversion.AsPlc:
                    return "PLC - No Conversion - Trying Signed Short";

                case ModbusConversion.AsEnergized:
                    return "1 = Energized, 0 = DeEnergized, -1 = Unknown";

                case ModbusConversion.MultiplyBy100:
                    return "Multiplied by 100";

                // Any enum value not listed above gets "--" instead of a description.
                default:
                    return "--";
            }
        }
    }
}
