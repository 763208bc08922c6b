/*
 * Exposes one analog temperature probe, read through an IEntryFloat, as a measurement element and
 * a probe-failure alarm. No temperature is cached: the display getters and the alarm check each
 * read rawValue.Value when they are called and run it through the same linear conversion.
 * InitWithoutIdShifts builds both elements with local index 0. The base class then offsets ids by
 * element kind, so the shared index does not clash.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Strings;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Collections;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquLinkables.Ixdefen
{
    /// <summary>
    /// Cette classe fait l'assemblage entre une liste d'élément linkable temperature sur ADIO.
    /// </summary>
    public class LinkableAnalogTemperature : LinkableCollectionWithDifferentStartId
    {
        /// <summary>
        /// Source of the raw reading; it is read again on every getter call and every alarm
        /// evaluation.
        /// </summary>
        readonly IEntryFloat rawValue;
        int id;

        /// <summary>
        /// Stock the temperature conversion slope, when transforming the Raw value to the temperature in degreeCelsius for display.
        /// </summary>
        private float slope;
        /// <summary>
        /// Stock the temperature conversion offset, when transforming the Raw value to the temperature in degreeCelsius for display.
        /// </summary>
        private float offset;
        /// <summary>
        /// The alarm bounds are exclusive, so a value exactly on a bound does not raise the alarm.
        /// </summary>
        private float maxBeforeAlarm;
        private float minBeforeAlarm;
        private bool minMaxOnRaw;

        /// <summary>
        /// The temperature is rawValue * slope - offset; the alarm bounds are raw values when
        /// minMaxOnRaw is set, degrees Celsius otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableAnalogTemperature(float slope, float offset, float minBeforeAlarm, float maxBeforeAlarm, bool minMaxOnRaw, int id, IEntryFloat rawValue)
            : base(CStr.Sensact.TemperatureSensors, StrPtrWithParams.New(CStr.Sensact.TemperatureX, id))
        {
            this.slope = slope;
            this.offset = offset;
            this.minBeforeAlarm = minBeforeAlarm;
            this.maxBeforeAlarm = maxBeforeAlarm;
            this.minMaxOnRaw = minMaxOnRaw;
            this.id = id;
            this.rawValue = rawValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInAlarm()
        {
            // With raw bounds the conversion is skipped. Example with slope 0.1, offset 50 and
            // bounds -20 to 80 °C: raw 600 gives 10 °C and no alarm, while raw 1400 gives 90 °C
            // and raises the alarm. A NaN reading fails both comparisons and so reports no alarm.
            if (minMaxOnRaw)
            {
                if (rawValue.Value < minBeforeAlarm || rawValue.Value > maxBeforeAlarm)
                {
                    return true;
                }
            }
            else
            {
                float temperature = GetTemperature(rawValue.Value);
                if (temperature < minBeforeAlarm || temperature > maxBeforeAlarm)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetTemperature(float rawValue)
        {
            // A plain linear map; a zero slope makes every reading equal -offset.
            return rawValue * slope - offset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // The description embeds the slope and offset, so the conversion in use can be read
            // from the element itself.
            var eleData = new ElementData(this, 0, StrPtrWithParams.New(CStr.Sensact.TemperatureX, id), Group, Subgroup,
                SomeEnum.Unit.DegreeCelcius, GetTemperatureString, GetTemperatureObject,
                RecordMode.DisabledByDefault, $"Temperature Measurement which is done directly on the ADIO. Slope: {slope}, Offset: {offset}");
            eleData.DataType = CStr.DataTypes.Temperature;

            // The alarm text shows the accepted range in degrees Celsius in both modes, because
            // raw bounds are converted first. For example, raw 100 with slope 0.1 and offset 50 is
            // shown as -40.
            new ElementAlarm(this, 0, StrPtrWithParams.New(CStr.Sensact.TemperatureSensorFailX, id), Group, Subgroup,
                    SomeEnum.SeverityType.Minor, SomeFunctions.DefaultConvertSeverityTypeToLevel(SomeEnum.SeverityType.Minor), IsInAlarm,
                        $"The temperature probe has a problem. Maybe it is not connected or shorted. Minimal accepted value: {(minMaxOnRaw ? GetTemperature(minBeforeAlarm) : minBeforeAlarm)}, " +
                        $"Maximal accepted value: {(minMaxOnRaw ? GetTemperature(maxBeforeAlarm) : maxBeforeAlarm)}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTemperatureString()
        {
            // Rounded to one decimal by "F1", so 10.04 is shown as "10.0".
            return GetTemperature(rawValue.Value).ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetTemperatureObject()
        {
            // Returns the unrounded float, boxed as object.
            return GetTemperature(rawValue.Value);
        }
    }
}
