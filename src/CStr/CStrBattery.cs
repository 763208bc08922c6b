/*
 * Fixed display names of the battery settings, each a static StrPtr made once with StrPtr.New.
 * Unlike the converter texts, none has a Help sentence beside it.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// Texts of the battery settings. Texts whose field names end in X carry a
    /// "{0}" slot for an index.
    /// </summary>
    public static class CStrBattery
    {
        public readonly static StrPtr AbsoluteRate = StrPtr.New("Absolute Rate");
        public readonly static StrPtr AdioNtcAlarm = StrPtr.New("Adio Ntc Alarm");
        public readonly static StrPtr AdioNtcConfig = StrPtr.New("Adio Ntc Config");
        public readonly static StrPtr AdioNtcPartialFailureAllowed = StrPtr.New("Adio Ntc Partial Failure Allowed");
        public readonly static StrPtr BatteryType = StrPtr.New("Battery Type");
        public readonly static StrPtr DtOverdt = StrPtr.New("Dt Overdt");
        public readonly static StrPtr NimhDtDetectionMode = StrPtr.New("Nimh Dt Detection Mode");
        public readonly static StrPtr NtcType = StrPtr.New("Ntc Type");
        public readonly static StrPtr NumberOfBattteryNtc = StrPtr.New("Number Of Batttery Ntc");
        public readonly static StrPtr OverChargeSecurity = StrPtr.New("Over Charge Security");
        public readonly static StrPtr PlusDI = StrPtr.New("Plus DI");
        public readonly static StrPtr RelativeToAmbient = StrPtr.New("Relative To Ambient");
        /// <summary>
        /// The three topping texts name a current, a period and a time, and the trickle texts below
        /// follow the same pattern. No field name ends in X, so none takes a {0} slot.
        /// </summary>
        public readonly static StrPtr ToppingCurrent = StrPtr.New("Topping Current");
        public readonly static StrPtr ToppingPeriod = StrPtr.New("Topping Period");
        public readonly static StrPtr ToppingTime = StrPtr.New("Topping Time");
        /// <summary>
        /// The X in "Xdeg C" is literal text, not a slot: these field names end in C, not X, so the
        /// text is shown exactly as written.
        /// </summary>
        public readonly static StrPtr TrickleCurrentOverXdegC = StrPtr.New("Trickle Current Over Xdeg C");
        public readonly static StrPtr TrickleCurrentUnderXdegC = StrPtr.New("Trickle Current Under Xdeg C");
        public readonly static StrPtr TricklePeriod = StrPtr.New("Trickle Period");
    }
}
