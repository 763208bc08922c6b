/*
 * Holds the NiMH battery charge settings and the ADIO temperature sensor settings for a DC system,
 * and publishes them as configuration elements. Most values are entry objects bound directly to
 * elements. The end-of-charge mode, NTC type and ADIO id/count are stored in fields and handled by
 * custom getter and setter lambdas. GetNtcConfig packs the NTC count, NTC type and end-of-charge
 * mode into one number. A single alarm reports the internal EnableAlarm flag.
 */
using System;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    public class LinkableNiMh : LinkableCollectionWithDifferentStartId
    {
        public enum EndOfChargeMode
        {
            AbsoluteRate = 0,
            RelativeToAmbiant = 1
        }
        public enum NtcType
        {
            Ntc10Kb3977Vishay = 0,
            Ntc10Kb3435Semitec = 1
        }

        //DC
        private readonly ProxyDcSystemRectCar _dcSysProxy;
        /// <summary>
        /// Stored as enum values here; element 16 maps the strings "10k-B3977" and "10k-B3435" to
        /// these values.
        /// </summary>
        private NtcType _niMhNtcType = NtcType.Ntc10Kb3977Vishay;
        private EndOfChargeMode _nmihEndOfChargeMode = EndOfChargeMode.AbsoluteRate;
        public readonly EntBoolCf EntAdioNtcPartialFailureAllowed;

        #region Config entries

        public readonly EntFloatKCf DTdt;
        public readonly EntFloatKCf PlusDI;
        public readonly EntFloatKCf OverchargeCounter;
        public readonly EntFloatKCf ToppingCurrent;
        public readonly EntUintCfK ToppingPulsePeriod;
        public readonly EntFloatKCf ToppingTime;
        public readonly EntFloatKCf TrickleCurrentT30;
        public readonly EntFloatKCf TrickleCurrent30T40;
        public readonly EntFloatKCf TrickleCurrent40T50;
        public readonly EntFloatKCf TrickleCurrent50T60;
        public readonly EntFloatKCf TrickleCurrentT60;
        public readonly EntUintCfK TricklePulsePeriod;
        #endregion

        //ADIO
        public uint AdioId = 0;
        public uint AdioNumberOfNtc = 0;
        private readonly EntUintCfK _numberOfNtc;

        /// <summary>
        /// This class only reads this flag, through IsInAlarm; it stays false unless other code
        /// sets it.
        /// </summary>
        internal bool EnableAlarm = false;

        /// <summary>
        /// Builds the same "id,count" form that the element 17 setter parses, so a value read back
        /// can be written again.
        /// </summary>
        private string GetAdioConfig()
        {
            return AdioId + "," + AdioNumberOfNtc;
        }

        /// <summary>
        /// Adds 2 for one NTC, 3 for two, and nothing for any other count; then adds 128 for the
        /// Vishay type and 64 for absolute rate mode. Example: two NTCs, Vishay, AbsoluteRate give
        /// 3 + 128 + 64 = 195 (0xC3).
        /// </summary>
        public uint GetNtcConfig()
        {
            uint value = 0;
            if (_numberOfNtc.Value == 1)
            {
                value += 0x0002;
            }
            else if (_numberOfNtc.Value == 2)
            {
                value += 0x0003;
            }
            if (_niMhNtcType == NtcType.Ntc10Kb3977Vishay)
            {
                value += (1 << 7);
            }
            if (_nmihEndOfChargeMode == EndOfChargeMode.AbsoluteRate)
            {
                value += (1 << 6);
            }
            return value;
        }

        private bool IsInAlarm()
        {
            return EnableAlarm;
        }

        private static StrPtr EndOfChargeModeToStrPtr(EndOfChargeMode endOfChargeMode)
        {
            switch (endOfChargeMode)
            {
                case EndOfChargeMode.RelativeToAmbiant:
                    return CStrBattery.RelativeToAmbient;
                case EndOfChargeMode.AbsoluteRate:
                    return CStrBattery.AbsoluteRate;
                // Any other value falls back to the absolute rate text.
                default:
                    return CStrBattery.AbsoluteRate;
            }
        }

        protected override void InitWithoutIdShifts()
        {
            new ElementConfig(this, 1, CStrBattery.DtOverdt, Unit.DegreePerMinute, DTdt, "");
            new ElementConfig(this, 2, CStrBattery.PlusDI, Unit.Percent, PlusDI, "");
            new ElementConfig(this, 3, CStrBattery.OverChargeSecurity, Unit.Percent, OverchargeCounter, "");
            new ElementConfig(this, 4, CStrBattery.ToppingCurrent, Unit.NoneNumber, ToppingCurrent, "");
            new ElementConfig(this, 5, CStrBattery.ToppingPeriod, Unit.Minute, ToppingPulsePeriod, "");
            new ElementConfig(this, 6, CStrBattery.ToppingTime, Unit.Hour, ToppingTime, "");
            new ElementConfig(this, 7, StrPtrWithParams.New(CStrBattery.TrickleCurrentUnderXdegC, 30), Unit.None, TrickleCurrentT30, "");
            new ElementConfig(this, 8, StrPtrWithParams.New(CStrBattery.TrickleCurrentUnderXdegC, 40), Unit.None, TrickleCurrent30T40, "");
            new ElementConfig(this, 9, StrPtrWithParams.New(CStrBattery.TrickleCurrentUnderXdegC, 50), Unit.None, TrickleCurrent40T50, "");
            new ElementConfig(this, 10, StrPtrWithParams.New(CStrBattery.TrickleCurrentUnderXdegC, 60), Unit.None, TrickleCurrent50T60, "");
            new ElementConfig(this, 11, StrPtrWithParams.New(CStrBattery.TrickleCurrentOverXdegC, 60), Unit.None, TrickleCurrentT60, "");
            new ElementConfig(this, 12, CStrBattery.TricklePeriod, Unit.Minute, TricklePulsePeriod, "");
            var element13 = new ElementConfig(this, 14, CStrBattery.NimhDtDetectionMode, Unit.None,
                 () => EndOfChargeModeToStrPtr(_nmihEndOfChargeMode).ToString(),
                 (value) =>
                 {
                     // The setter compares against the same strings the getter returns, so the
                     // displayed value round-trips; any other text is rejected without changing
                     // the mode.
                     if (value == CStrBattery.RelativeToAmbient.Str)
                     {
                         _nmihEndOfChargeMode = EndOfChargeMode.RelativeToAmbiant;
                         return SomeEnum.SetValueCode.Ok;
                     }
                     if (value == CStrBattery.AbsoluteRate.Str)
                     {
                         _nmihEndOfChargeMode = EndOfChargeMode.AbsoluteRate;
                         return SomeEnum.SetValueCode.Ok;
                     }
                     return SomeEnum.SetValueCode.BadArgument;
                 },
                 "", "");
            element13.GetArrayOfChoices = ArraysOfChoices.NiMhEndOfChargeModes;

            new ElementConfig(this, 15, CStrBattery.NumberOfBattteryNtc, Unit.None, _numberOfNtc, "");

            var element16 = new ElementConfig(this, 16, CStrBattery.NtcType, Unit.None,
                () => SomeEnum.NtcTypeToString(_niMhNtcType),
                (value) =>
                {
                    // The switch matches exactly these two strings, case-sensitively; anything
                    // else returns BadArgument and keeps the current type.
                    switch (value)
                    {
                        case "10k-B3977":
                            _niMhNtcType = NtcType.Ntc10Kb3977Vishay;
                            return SomeEnum.SetValueCode.Ok;
                        case "10k-B3435":
                            _niMhNtcType = NtcType.Ntc10Kb3435Semitec;
                            return SomeEnum.SetValueCode.Ok;
                    }
                    return SomeEnum.SetValueCode.BadArgument;
                }, "", string.Empty);

            element16.GetArrayOfChoices = ArraysOfChoices.NtcType;

            new ElementConfig(this, 17, CStrBattery.AdioNtcConfig, Unit.None, GetAdioConfig,
            (value) =>
            {
                try
                {
                    string[] strtab = value.Split(',');
                    uint id = 0;
                    uint nbrOfNtc = 0;

                    // A value without a comma makes strtab[1] throw; the catch below turns that
                    // into BadArgument.
                    if (!strtab[0].TryParseAndWriteUInt(ref id, 0, 127) ||
                        !strtab[1].TryParseAndWriteUInt(ref nbrOfNtc, 0, 10))
                    {
                        return SomeEnum.SetValueCode.BadArgument;
                    }
                    // Ids 1 to 110 are refused, so only 0 or 111 to 127 pass. Example: "119,4" is
                    // stored; "50,2" is rejected and the fields keep their old values.
                    if (id > 0 && id < 111)
                    {
                        return SomeEnum.SetValueCode.BadArgument;
                    }
                    // Both fields are written only after both parts have passed their checks, so a
                    // rejected value never leaves one field changed.
                    AdioId = id;
                    AdioNumberOfNtc = nbrOfNtc;
                    return SomeEnum.SetValueCode.Ok;
                }
                catch (Exception)
                {
                }
                return SomeEnum.SetValueCode.BadArgument;
            }, "Syntax: CAN ID of the ADIO, Number of NTC used for battery monitoring. Example: 119,4", string.Empty);
            new ElementConfig(this, 18, CStrBattery.AdioNtcPartialFailureAllowed, Unit.None, EntAdioNtcPartialFailureAllowed, "Allow Partial Failure of NTC on ADIO - If one is disconnected for instance");

            // alarm
            new ElementAlarm(this, 1, CStrBattery.AdioNtcAlarm, SomeEnum.SeverityType.Minor, 0, () => IsInAlarm(), @"Enabled when the ADIO is not connected, or if some declared sense is not connected");
        }
    }
}
