/*
 * Defines a fixed catalogue of measurement units as static instances of a class whose constructor
 * is private, so no other instances can be created. Each unit carries a display name, an
 * abbreviation, a legacy builder name and a default Modbus conversion. Constructing a unit adds it
 * to the shared AllUnits list, and FromString searches that list by text. An implicit operator
 * maps a unit to the matching SomeEnum.Unit value by comparing references. Static helpers convert
 * temperatures between Celsius, Fahrenheit and Kelvin, and one of them formats an entry's Celsius
 * value as text with the target unit's abbreviation.
 */
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.Features.ModbusAgent;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Elements
{
    /// <summary>
    /// Unit overrides neither Equals nor ==, so units are compared by reference, and the static
    /// fields below are the only instances that exist.
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// The unit of the elements for this unit: the SomeEnum.Unit of the same quantity; a unit
        /// the elements do not know shows as no unit.
        /// </summary>
        public static implicit operator SomeEnum.Unit(Unit unit)
        {
            // A null unit is handled first, so the reference checks below never see null.
            if (unit == null) return SomeEnum.Unit.None;
            // Each check is a reference comparison against a static instance. Units not listed
            // here, such as DegreeFahrenheit, Meter or NoneTime, reach the final return and map to
            // None.
            if (unit == DegreeCelsius) return SomeEnum.Unit.DegreeCelcius;
            if (unit == DegreeKelvin) return SomeEnum.Unit.DegreeKelvin;
            if (unit == Degree) return SomeEnum.Unit.Degree;
            if (unit == Volt) return SomeEnum.Unit.Volt;
            if (unit == VotAmpere) return SomeEnum.Unit.VA;
            if (unit == MilliVolt) return SomeEnum.Unit.mVolt;
            if (unit == Ampere) return SomeEnum.Unit.Ampere;
            if (unit == MilliAmpere) return SomeEnum.Unit.mAmpere;
            if (unit == Watt) return SomeEnum.Unit.Watt;
            if (unit == RotationPerMinute) return SomeEnum.Unit.RPM;
            if (unit == Percent) return SomeEnum.Unit.Percent;
            if (unit == Day) return SomeEnum.Unit.day;
            if (unit == Hour) return SomeEnum.Unit.hour;
            if (unit == Minute) return SomeEnum.Unit.minute;
            if (unit == Second) return SomeEnum.Unit.second;
            if (unit == Millisecond) return SomeEnum.Unit.millisecond;
            if (unit == KiloJoule) return SomeEnum.Unit.kJ;
            if (unit == AmpereSecond) return SomeEnum.Unit.AmpereSecond;
            if (unit == AmpereHour) return SomeEnum.Unit.AmpereHour;
            if (unit == KiloAmpereHour) return SomeEnum.Unit.kAh;
            if (unit == KiloByte) return SomeEnum.Unit.kiloOctet;
            if (unit == MilliVoltPerDegreeCelsius) return SomeEnum.Unit.mVbyDegreeC;
            if (unit == KiloWattHour) return SomeEnum.Unit.kWh;
            if (unit == KiloWatt) return SomeEnum.Unit.kW;
            if (unit == KiloVoltAmpereReactive) return SomeEnum.Unit.kvar;
            if (unit == KiloVoltAmpereHourReactive) return SomeEnum.Unit.kvarh;
            if (unit == KiloVoltAmpere) return SomeEnum.Unit.kVA;
            if (unit == Hertz) return SomeEnum.Unit.hertz;
            if (unit == MegaByte) return SomeEnum.Unit.MB;
            // Both string-like units collapse onto the single NoneString value.
            if (unit == NoneString || unit == NoneStringEnum) return SomeEnum.Unit.NoneString;
            if (unit == NoneNumber) return SomeEnum.Unit.NoneNumber;
            if (unit == NoneBool) return SomeEnum.Unit.NoneBool;
            if (unit == plc) return SomeEnum.Unit.plc;
            return SomeEnum.Unit.None;
        }

        /// <summary>
        /// Holds CStrApi.Empty when the constructor gets a null or empty name. HasNoUnit tests for
        /// that exact object by reference.
        /// </summary>
        public StrPtr Name;
        /// <summary>
        /// Appended after a space by ConvertFromCelsiusToAndReturnStringWithUnit, for example "°F".
        /// </summary>
        public string Abreviation;
        /// <summary>
        /// FromString matches text against this field as well as against Name.Str.
        /// </summary>
        public string LegacyBuilderName;
        /// <summary>
        /// Stored as given for each unit. Nothing in this class reads it.
        /// </summary>
        public ModbusConversion DefaultModbusConversion;

        /// <summary>
        /// Set only through DoNotDisplay while a static field is being initialized. It makes
        /// HasNoUnit return true.
        /// </summary>
        private bool _doNotDisplay;

        /// <summary>
        /// Static field initializers run in textual order, so this list must stay declared above
        /// every unit field. Otherwise Register would run before the list exists. Entries appear in
        /// declaration order, and FromString relies on that order.
        /// </summary>
        public static List<Unit> AllUnits = new List<Unit> ();

        /// <summary>
        /// DoNotDisplay runs after the constructor, so these placeholder units are still registered
        /// in AllUnits but report no unit.
        /// </summary>
        public static readonly Unit None = new Unit ("none", "", "none", ModbusConversion.NotSupported).DoNotDisplay ();
        public static readonly Unit NoneString = new Unit ("string", "", "string", ModbusConversion.NotSupported).DoNotDisplay ();
        public static readonly Unit NoneNumber = new Unit ("number", "", "number", ModbusConversion.CastAsShort).DoNotDisplay ();
        public static readonly Unit NoneStringEnum = new Unit ("stringEnum", "", "stringEnum", ModbusConversion.CastAsShort).DoNotDisplay ();
        public static readonly Unit NoneBool = new Unit ("bool", "", "bool", ModbusConversion.Boolean).DoNotDisplay ();
        public static readonly Unit NoneTime = new Unit ("time", "", "time", ModbusConversion.NotSupported).DoNotDisplay ();
        public static readonly Unit Second = new Unit ("second", "s", "s", ModbusConversion.CastAsShort);
        public static readonly Unit Meter = new Unit ("meter", "m", "meter", ModbusConversion.CastAsShort);
        public static readonly Unit Kilogram = new Unit ("kilogram", "kg", "kg", ModbusConversion.CastAsShort);
        public static readonly Unit Ampere = new Unit ("ampere", "A", "A", ModbusConversion.MultiplyBy10);
        public static readonly Unit Hertz = new Unit ("hertz", "Hz", "Hz", ModbusConversion.MultiplyBy10);
        public static readonly Unit Joule = new Unit ("joule", "J", "J", ModbusConversion.NotSupported);
        public static readonly Unit Watt = new Unit ("watt", "W", "W", ModbusConversion.DivideBy100);
        public static readonly Unit Volt = new Unit ("volt", "V", "V", ModbusConversion.MultiplyBy10);
        public static readonly Unit Ohm = new Unit ("ohm", "ohm", "ohm", ModbusConversion.CastAsShort);
        public static readonly Unit Siemens = new Unit ("siemens", "S", "S", ModbusConversion.CastAsShort);
        public static readonly Unit DegreeCelsius = new Unit ("degree Celsius", "°C", "degreeCelsius", ModbusConversion.MultiplyBy10);
        public static readonly Unit DegreeFahrenheit = new Unit ("degree Fahrenheit", "°F", "degreeFahrenheit", ModbusConversion.MultiplyBy10);
        public static readonly Unit DegreeKelvin = new Unit ("degree Kelvin", "°K", "degreeKelvin", ModbusConversion.MultiplyBy10);
        public static readonly Unit Degree = new Unit ("degree", "°", "degree", ModbusConversion.CastAsShort);
        public static readonly Unit VotAmpere = new Unit ("volt-ampere", "VA", "VA", ModbusConversion.DivideBy100);
        public static readonly Unit VoltPerAmpere = new Unit ("volt-per-ampere", "V/A", "V/A", ModbusConversion.MultiplyBy10);
        public static readonly Unit VoltAmpereReactive = new Unit ("volt-ampere reactive", "VAR", "var", ModbusConversion.DivideBy100);
        public static readonly Unit MilliVolt = new Unit ("millivolt", "mV", "mV", ModbusConversion.DivideBy100);
        public static readonly Unit MilliAmpere = new Unit ("milliampere", "mA", "mA", ModbusConversion.CastAsShort);
        public static readonly Unit RotationPerMinute = new Unit ("rotation per minute", "RPM", "RPM", ModbusConversion.CastAsShort);
        public static readonly Unit Percent = new Unit ("percent", "%", "percent", ModbusConversion.MultiplyBy100);
        public static readonly Unit PercentPerSecond = new Unit ("percent-per-second", "%/s", "percentpersecond", ModbusConversion.MultiplyBy100);
        public static readonly Unit Day = new Unit ("day", "d", "d", ModbusConversion.CastAsShort);
        public static readonly Unit Hour = new Unit ("hour", "h", "h", ModbusConversion.CastAsShort);
        public static readonly Unit Minute = new Unit ("minute", "min", "m", ModbusConversion.CastAsShort);
        public static readonly Unit Millisecond = new Unit ("millisecond", "ms", "ms", ModbusConversion.DivideBy100);
        public static readonly Unit Microsecond = new Unit ("microsecond", "µs", "us", ModbusConversion.CastAsShort);
        public static readonly Unit KiloJoule = new Unit ("kilojoule", "kJ", "Kj", ModbusConversion.CastAsShort);
        public static readonly Unit AmpereSecond = new Unit ("ampere-second", "As", "As", ModbusConversion.DivideBy100);
        public static readonly Unit AmpereHour = new Unit ("ampere-hour", "Ah", "Ah", ModbusConversion.CastAsShort);
        public static readonly Unit KiloByte = new Unit ("kilobyte", "kB", "ko", ModbusConversion.DivideBy100);
        public static readonly Unit KiloBitsPerSecond = new Unit ("kilobits-per-second", "Kbps", "Kbps", ModbusConversion.CastAsShort);
        public static readonly Unit MilliVoltPerDegreeCelsius = new Unit ("milliVolt per degree Celsius", "mV/°C", "mVbyDegC", ModbusConversion.CastAsShort);
        public static readonly Unit KiloWattHour = new Unit ("kilowatt-hour", "kWh", "kWh", ModbusConversion.CastAsShort);
        public static readonly Unit WattHour = new Unit ("watt-hour", "Wh", "Wh", ModbusConversion.DivideBy100);
        public static readonly Unit MegaWattHour = new Unit ("megawatt-hour", "MWh", "MWh", ModbusConversion.CastAsShort);
        public static readonly Unit KiloWatt = new Unit ("kilowatt", "kW", "kW", ModbusConversion.CastAsShort);
        public static readonly Unit KiloVoltAmpereReactive = new Unit ("kilovolt-ampere reactive", "kVAR", "kVAR", ModbusConversion.CastAsShort);
        public static readonly Unit KiloVoltAmpereHourReactive = new Unit ("kilovolt-ampere-hour reactive", "kVARh", "kVARh", ModbusConversion.CastAsShort);
        public static readonly Unit VoltAmpereHourReactive = new Unit ("volt-ampere-hour reactive", "VARh", "VARh", ModbusConversion.CastAsShort);
        public static readonly Unit KiloVoltAmpere = new Unit ("kilovolt-ampere", "kVA", "kVA", ModbusConversion.CastAsShort);
        public static readonly Unit MegaByte = new Unit ("megabyte", "MB", "MB", ModbusConversion.CastAsShort);
        /// <summary>
        /// These units have a null name, so their Name is CStrApi.Empty and HasNoUnit returns true
        /// for them. The same holds for plc below.
        /// </summary>
        public static readonly Unit ADDR_U = new Unit (null, "", "", ModbusConversion.NotSupported);
        public static readonly Unit BitVector = new Unit (null, "", "", ModbusConversion.NotSupported);
        public static readonly Unit Enumerated = new Unit (null, "", "", ModbusConversion.NotSupported);
        public static readonly Unit Cycles = new Unit (null, "", "", ModbusConversion.NotSupported);
        public static readonly Unit MeterPerSecond = new Unit ("meter per second", "m/s", "meterpersecond", ModbusConversion.CastAsShort);
        public static readonly Unit KiloVoltAmpereHour = new Unit ("kilovolt-ampere-hour", "kVAh", "kVAh", ModbusConversion.CastAsShort);
        public static readonly Unit VoltAmpereHour = new Unit ("volt-ampere-hour", "VAh", "VAh", ModbusConversion.CastAsShort);
        public static readonly Unit KiloOhm = new Unit ("kiloohm", "kOhm", "kOhm", ModbusConversion.CastAsShort);
        public static readonly Unit DegreePerMinute = new Unit ("degree per minute", "°C/min", "degreePerMinute", ModbusConversion.MultiplyBy10);
        public static readonly Unit MilliOhm = new Unit ("milliohm", "mΩ", "mohm", ModbusConversion.CastAsShort);
        public static readonly Unit MilliHenry = new Unit ("millihenry", "mHenry", "mHenry", ModbusConversion.CastAsShort);
        public static readonly Unit plc = new Unit (null, "", "", ModbusConversion.AsPlc);
        public static readonly Unit KiloAmpereHour = new Unit ("kiloampere-hour", "kAh", "kAh", ModbusConversion.CastAsShort);
        public static readonly Unit WattPerVolt = new Unit ("watt per volt", "W/V", "WattPerVolt", ModbusConversion.CastAsShort);
        public static readonly Unit WattPerSecond = new Unit ("watt per second", "W/s", "WattPerSecond", ModbusConversion.CastAsShort);
        public static readonly Unit VoltPerSecond = new Unit ("volt per second", "V/s", "VoltPerSecond", ModbusConversion.CastAsShort);
        public static readonly Unit VoltPerMillisecond = new Unit ("volt per millisecond", "V/ms", "VoltPerMillisecond", ModbusConversion.CastAsShort);
        public static readonly Unit cVoltPerMin = new Unit ("cvolt per minute", "cV/min", "cVoltPerMinute", ModbusConversion.CastAsShort);
        public static readonly Unit AmperePerSecond = new Unit ("ampere per second", "A/s", "AmperePerSecond", ModbusConversion.CastAsShort);
        public static readonly Unit HertzPerSecond = new Unit ("hertz per second", "Hz/s", "HertzPerSecond", ModbusConversion.MultiplyBy10);
        public static readonly Unit PercentPerVolt = new Unit ("percent per volt", "%/V", "PercentPerVolt", ModbusConversion.CastAsShort);
        public static readonly Unit MegaHertz = new Unit ("megahertz", "MHz", "Mhz", ModbusConversion.CastAsShort);
        public static readonly Unit KiloMeterPerHour = new Unit ("kilometer per hour", "km/h", "kmh", ModbusConversion.CastAsShort);
        public static readonly Unit Decibel = new Unit ("decibel", "dB", "dB", ModbusConversion.MultiplyBy10);
        public static readonly Unit DecibelMeter = new Unit ("decibel-meter", "dBm", "dBm", ModbusConversion.MultiplyBy10);
        public static readonly Unit Pascal = new Unit ("pascal", "Pa", "Pa", ModbusConversion.CastAsShort);
        public static readonly Unit Bar = new Unit ("bar", "Bar", "Bar", ModbusConversion.CastAsShort);
        public static readonly Unit Ppm = new Unit("parts-per million", "ppm", "partsPerMillion", ModbusConversion.CastAsShort);
        public static readonly Unit Lux = new Unit ("lux", "lx", "lux", ModbusConversion.CastAsShort);
        public static readonly Unit MeterCubic = new Unit("meter3", "m³", "meter3", ModbusConversion.CastAsShort);
        public static readonly Unit MeterCubicPerHour = new Unit("meter3 per hour", "m³/h", "meter3PerHour", ModbusConversion.CastAsShort);
        public static readonly Unit MeterPerMin = new Unit("meter per minute", "m/min", "meterPerMinute", ModbusConversion.MultiplyBy10);
        public static readonly Unit GramPerSquareMeter = new Unit("gram per square meter", "g/m²", "grPerSquareMeter", ModbusConversion.MultiplyBy10);
        public static readonly Unit KilogramPerHour = new Unit("kilogram per hour", "kg/h", "kgPerHour", ModbusConversion.MultiplyBy10);
        public static readonly Unit Centimeter = new Unit("centimeter", "cm", "centimeter", ModbusConversion.CastAsShort);
        public static readonly Unit CountsPerSecond = new Unit("CPS", "CPS", "CPS", ModbusConversion.CastAsShort);

        /// <summary>
        /// Returns this so the call can be chained onto the constructor inside a static
        /// initializer.
        /// </summary>
        private Unit DoNotDisplay()
        {
            _doNotDisplay = true;
            return this;
        }

        /// <summary>
        /// Returns true for units marked with DoNotDisplay and for units built without a name. It
        /// does not look at Abreviation.
        /// </summary>
        public bool HasNoUnit ()
        {
            return _doNotDisplay || ReferenceEquals (Name, CStrApi.Empty);
        }

        private Unit (string name, string abreviation, string legacyBuilderName, ModbusConversion defaultModbusConversion)
        {
            // A null or empty name yields the shared empty pointer instead of a new unit string,
            // which is what HasNoUnit checks for.
            if (string.IsNullOrEmpty(name))
            {
                Name = CStrApi.Empty;
            }
            else
            {
                Name = StrPtr.NewUnit(name);
            }

            Abreviation = abreviation;
            LegacyBuilderName = legacyBuilderName;
            DefaultModbusConversion = defaultModbusConversion;
            // Registration is the last step, so every static unit is added to AllUnits as soon as
            // its field is initialized.
            Register (this);
        }

        /// <summary>
        /// Contains uses reference equality here, so registering the same instance twice adds it
        /// only once.
        /// </summary>
        public static void Register(Unit unit)
        {
            if (!AllUnits.Contains(unit))
            {
                AllUnits.Add(unit);
            }
        }

        /// <summary>
        /// Fahrenheit uses (t − 32) × 5 / 9, so 212 gives 100. Kelvin subtracts 273.15, so 300
        /// gives 26.85.
        /// </summary>
        public static float ConvertToCelsiusFrom (float temperature, TemperatureUnit tempUnit)
        {
            switch (tempUnit)
            {
                case TemperatureUnit.Fahrenheit:
                    return (temperature - 32f) * 5f / 9f;
                case TemperatureUnit.Kelvin:
                    return temperature - 273.15f;
                // Celsius, and any value outside the enum (such as 0, the enum's default), returns
                // the input unchanged.
                default:
                    return temperature;
            }
        }

        /// <summary>
        /// Inverse of ConvertToCelsiusFrom, returned as a double. The Fahrenheit case is computed
        /// in float and then widened, so 100 gives 212. The Kelvin case adds the double 273.15, so
        /// 26.85 gives about 300.
        /// </summary>
        public static double ConvertFromCelsiusTo (float valCelsius, TemperatureUnit tempUnit)
        {
            switch (tempUnit)
            {
                case TemperatureUnit.Fahrenheit:
                    return valCelsius * 9f / 5f + 32f;
                case TemperatureUnit.Kelvin:
                    return valCelsius + 273.15;
                default:
                    return valCelsius;
            }
        }

        /// <summary>
        /// Gives one decimal place in the culture held by CompasStaticVars.TheCultureInfo. When the
        /// entry's state is not Valid, the text from EntryHelper.NotAvailable replaces the number,
        /// but the abbreviation is still appended.
        /// </summary>
        public static string ConvertFromCelsiusToAndReturnStringWithUnit (IEntryFloat valCelsius, TemperatureUnit tempUnit)
        {
            switch (tempUnit)
            {
                case TemperatureUnit.Fahrenheit:
                    // Example: a valid entry holding 25 with Fahrenheit becomes 77.0, then " °F"
                    // is added, giving "77.0 °F" (the decimal separator follows the culture).
                    return (valCelsius.EntState == EEntState.Valid
                               ? (valCelsius.Value * 9f / 5f + 32f).ToString ("F1", CompasStaticVars.TheCultureInfo)
                               : EntryHelper.NotAvailable) + " " + DegreeFahrenheit.Abreviation;
                case TemperatureUnit.Kelvin:
                    return (valCelsius.EntState == EEntState.Valid
                               ? (valCelsius.Value + 273.15).ToString ("F1", CompasStaticVars.TheCultureInfo)
                               : EntryHelper.NotAvailable) + " " + DegreeKelvin.Abreviation;
                default:
                    return (valCelsius.EntState == EEntState.Valid
                               ? valCelsius.Value.ToString ("F1", CompasStaticVars.TheCultureInfo)
                               : EntryHelper.NotAvailable) + " " + DegreeCelsius.Abreviation;
            }
        }

        /// <summary>
        /// Sets theUnit to None before searching, so the out value is defined even when nothing
        /// matches.
        /// </summary>
        public static bool FromString (string unitString, out Unit theUnit)
        {
            theUnit = None;
            foreach (var unit in AllUnits)
            {
                // The first registered unit whose legacy name or name text equals the input wins.
                // For example, "degreeCelsius" returns DegreeCelsius unless an earlier unit
                // matches first.
                if (unit.LegacyBuilderName == unitString || unit.Name.Str == unitString)
                {
                    theUnit = unit;
                    return true;
                }
            }
            // No unit matched: the result is false and theUnit remains None.
            return false;
        }

        /// <summary>
        /// Values start at 1, so an unset TemperatureUnit (0) falls into the default branches above
        /// and is treated as Celsius.
        /// </summary>
        public enum TemperatureUnit
        {
            Celsius = 1,
            Fahrenheit = 2,
            Kelvin = 3
        }
    }
}
