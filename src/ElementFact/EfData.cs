/*
 * Factory methods that each wrap a sensor entry in an ElementData. Each pairs a localized name
 * carrying the sensor number with a sensor group string, a unit, a recording default and an
 * English description ending in the same number.
 */
namespace ZalmeMex.ElementFact
{
    using ZalmeMex.Elements;
    using ZalmeMex.Entry;
    using ZalmeMex.Features.Strings;
    using ZalmeMex.Strings;

    internal static class EfData
    {
        #region public static ElementData

        public static ElementData TemperatureX(uint id, uint number, IEntryFloat entryTemperature)
        {
            StrPtrWithParams strPtrName = StrPtrWithParams.New(CStr.Sensact.TemperatureX, number);

            ElementData data = new(
                id,
                strPtrName,
                CStr.Sensact.TemperatureSensors,
                strPtrName,
                SomeEnum.Unit.DegreeCelcius,
                entryTemperature,
                RecordMode.EnabledByDefault,
                "Temperature Measurement " + number);

            return data;
        }

        public static ElementData TemperatureXGradient(uint id, uint number, IEntryFloat entryTemperatureGradient)
        {
            // The fourth argument is the plain TemperatureX name, the same value TemperatureX
            // passes for that number. The gradient and temperature of one sensor therefore share
            // it, while their second arguments differ.
            StrPtrWithParams strPtrName = StrPtrWithParams.New(CStr.Sensact.TemperatureX, number);
            StrPtrWithParams strPtrGradientName = StrPtrWithParams.New(CStr.Sensact.TemperatureXGradient, number);

            ElementData data = new(
                id,
                strPtrGradientName,
                CStr.Sensact.TemperatureSensors,
                strPtrName,
                Unit.DegreePerMinute,
                entryTemperatureGradient,
                RecordMode.EnabledByDefault,
                "Temperature Gradient " + number);

            return data;
        }

        /// <summary>
        /// This builds the same VoltageX name as VoltageSensor, so a 5V sensor and a regular sensor
        /// with the same number share a display name. The 5V variant differs in reporting
        /// millivolts, passing null as the fourth argument, and having its own description.
        /// </summary>
        public static ElementData VoltageSensor5V(uint id, uint number, IEntryUInt entryUInt)
        {
            ElementData data = new(
                id,
                StrPtrWithParams.New(CStr.Sensact.VoltageX, number),
                CStr.Sensact.VoltageSensors,
                null,
                SomeEnum.Unit.mVolt,
                entryUInt,
                RecordMode.EnabledByDefault,
                "Voltage Measurement 5V " + number);

            return data;
        }

        public static ElementData VoltageSensor(uint id, uint number, IEntryUInt entryUInt)
        {
            StrPtrWithParams nam = StrPtrWithParams.New(CStr.Sensact.VoltageX, number);

            ElementData data = new(
                id,
                nam,
                CStr.Sensact.VoltageSensors,
                nam,
                SomeEnum.Unit.Volt,
                entryUInt,
                RecordMode.EnabledByDefault,
                "Voltage Measurement " + number);

            return data;
        }

        public static ElementData Current420mASensor(uint id, uint number, IEntryFloat entryFloat)
        {
            // Declared as IStrPtr, but it is used in the same two positions as in TemperatureX, so
            // both name arguments carry the same 4-20 mA label.
            IStrPtr strPtrName = StrPtrWithParams.New(CStr.Sensact.Current420MaX, number);

            ElementData data = new(
                id,
                strPtrName,
                CStr.Sensact.Current420MaSensor,
                strPtrName,
                SomeEnum.Unit.mAmpere,
                entryFloat,
                RecordMode.EnabledByDefault,
                "Current 4-20mA Sensor " + number);

            return data;
        }

        public static ElementData PulseCounter(uint id, uint number, uint digitalInputId, IEntryUInt entryUInt)
        {
            // The counter number and the digital input number are independent: counter 2 can be
            // listed under DigitalInputX for input 5. It is the only element here created with
            // RecordMode.DisabledByDefault.
            ElementData data = new(
                id,
                StrPtrWithParams.New(CStr.Sensact.PulseCounterX, number),
                CStr.Sensact.DigitalInputs,
                StrPtrWithParams.New(CStr.Sensact.DigitalInputX, digitalInputId),
                SomeEnum.Unit.None,
                entryUInt,
                RecordMode.DisabledByDefault,
                "Energy Consumption Counter " + number);

            return data;
        }
        #endregion
    }
}
