namespace ZalmeMex.Elements {
    /// <summary>
    /// The texts of the battery type, the battery test type and the NiMH battery mode, as their
    /// settings and data show them (read from the string tables).
    /// </summary>
    public static partial class SomeEnum {
        /// <summary>
        /// The text of a battery type, as the battery type setting shows and takes it back.
        /// </summary>
        public static Features.Strings.StrPtr BatteryTypeToStrPtr(Models.DcSystemModel.BatteryType value) {
            if (value == Models.DcSystemModel.BatteryType.NiMh)
                return Strings.CStr.DcSyst.NiMH;
            return Strings.CStr.DcSyst.LeadAcid;
        }
        /// <summary>
        /// The text of a battery test type, as the test type setting shows and takes it back.
        /// </summary>
        public static Features.Strings.StrPtr BatteryTestTypeToStrPtr(BatteryTestType value) {
            if (value == BatteryTestType.Time)
                return Strings.CStr.DcSyst.BatteryTestTypeTime;
            return Strings.CStr.DcSyst.BatteryTestTypeCapacity;
        }
        /// <summary>
        /// The text of a NiMH battery mode; a value outside the enum shows as its number.
        /// </summary>
        public static Features.Strings.StrPtr NiMHBatModeToString(NiMHBatMode value) {
            switch (value) {
                case NiMHBatMode.Idle:
                    return CStr.CStrGeneric.Idle;
                case NiMHBatMode.Charge:
                    return CStr.CStrGeneric.Charge;
                case NiMHBatMode.Discharge:
                    return CStr.CStrGeneric.Discharge;
                default:
                    return Features.Strings.StrPtr.New(((int)value).ToString());
            }
        }
    }
}
