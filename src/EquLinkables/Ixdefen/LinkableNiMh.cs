/*
 * Holds the NiMH charge settings for one DC system and exposes them as editable configuration
 * elements plus one alarm. Most settings live in public entry fields that other code assigns.
 * InitWithoutIdShifts binds each of these fields to an ElementConfig, so the fields must be set
 * before it runs. The end-of-charge mode, NTC type and ADIO link are plain fields, edited through
 * get/set delegate pairs that parse text and answer Ok or BadArgument. GetNtcConfig folds the NTC
 * count, NTC type and end-of-charge mode into one bit-packed number. The alarm mirrors the
 * internal EnableAlarm flag.
 */
using System;
using System.Runtime.CompilerServices;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquLinkables.Ixdefen
{
    using CStr = ZalmeMex.Strings.CStr;
    /// <summary>
    /// This class describes the NiMH battery charging equipment, including linkable entries, alarms..
    /// </summary>
    public class LinkableNiMh : Elements.LinkableElements
    {
        private readonly uint id;
        private readonly ProxyDcSystemCar _dcSysProxy;

        public EntBoolCf EntAdioNtcPartialFailureAllowed;

        // Parameters
        // For big picture, see "CDiagnostic_NiMh.pptx"
        public EntFloatCf DTdt;
        /// <summary>
        /// Each of these entries is passed to one ElementConfig in InitWithoutIdShifts, at indices
        /// 1 to 12. The element receives the field's value as it is at that moment.
        /// </summary>
        public EntFloatCf PlusDI;
        public EntFloatCf OverchargeCounter;
        public EntFloatCf ToppingCurrent;    // 0.02*C10
        public EntUintCf ToppingPulsePeriod;
        public EntFloatCf ToppingTime;       // Part of the DOD that is coverred by the Toping mode
        public EntFloatCf TrickleCurrentT30;  // 0.005*C10
        public EntFloatCf TrickleCurrent30T40;
        public EntFloatCf TrickleCurrent40T50;
        public EntFloatCf TrickleCurrent50T60;
        public EntFloatCf TrickleCurrentT60;
        public EntUintCf TricklePulsePeriod;

        /// <summary>
        /// Also read by GetNtcConfig, where only the values 1 and 2 change the low bits.
        /// </summary>
        public EntUintCf NumberOfNtc;

        /// <summary>
        /// Plain fields with no entry wrapper; they are edited through the text delegates of config
        /// elements 14 and 16 and read by GetNtcConfig.
        /// </summary>
        public NTCType NiMhNtcType;
        public EndOfChargeMode NmihEndOfChargeMode;

        public enum EndOfChargeMode
        {
            AbsoluteRate,
            RelativeToAmbiant
        }

        public enum NTCType
        {
            /// <summary>
            /// NTC 10K - B3977 - Vishay - Resistance between 100°C and 25°C is the lowest, resistance from 100°C to -40°C the highest.
            /// </summary>
            NTC10KB3977Vishay,
            NTC10KB3435Semitec
        }

        /// <summary>
        /// Written together by SetAdioConfig and shown by GetAdioConfig as "id,count", for example
        /// "119,4".
        /// </summary>
        public uint AdioId;
        public uint AdioNumberOfNtc;

        /// <summary>
        /// The NiMH settings of the DC system the proxy describes (ProxyDcSystemCar makes it when the battery type
        /// becomes NiMH); the elements are made by InitAndGetCollection.
        /// </summary>
        public LinkableNiMh(uint id, ProxyDcSystemCar dcSysProxy)
        {
            this.id = id;
            _dcSysProxy = dcSysProxy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetAdioConfig() { return AdioId + "," + AdioNumberOfNtc; }

        /// <summary>
        /// Adds flag values: 0x02 for one NTC, 0x03 for two and nothing for any other count, then
        /// 0x80 for the Vishay type and 0x40 for the absolute-rate mode. Example: two NTCs, Vishay
        /// and absolute rate give 0x03 + 0x80 + 0x40 = 0xC3 (195). One NTC, Semitec and relative to
        /// ambient give 0x02.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint GetNtcConfig()
        {
            uint returnedValue = 0;
            if (NumberOfNtc.Value == 1)
            {
                returnedValue += 0x02;
            }
            else if (NumberOfNtc.Value == 2)
            {
                returnedValue += 0x03;
            }
            if (NiMhNtcType == NTCType.NTC10KB3977Vishay)
                returnedValue += 0x80;
            if (NmihEndOfChargeMode == EndOfChargeMode.AbsoluteRate)
                returnedValue += 0x40;

            return returnedValue;
        }

        /// <summary>
        /// IsInAlarm returns this value unchanged as the whole alarm state; no member of this class
        /// sets it.
        /// </summary>
        internal bool EnableAlarm = false;
        #region Alarms

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsInAlarm() { return EnableAlarm; }

        #endregion

        #region Texts

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StrPtr EndOfChargeModeToStrPtr(EndOfChargeMode endOfChargeMode)
        {
            // Any value outside the two defined modes, such as (EndOfChargeMode)5, falls back to
            // the absolute-rate text.
            switch (endOfChargeMode)
            {
                case EndOfChargeMode.RelativeToAmbiant: return CStr.Batt.RelativeToAmbiant;
                case EndOfChargeMode.AbsoluteRate: return CStr.Batt.AbsoluteRate;
                default: return CStr.Batt.AbsoluteRate;
            }
        }

        #endregion

        /// <summary>
        /// Config indices 1 to 12 and 14 to 18 are used and 13 is skipped. The alarm reuses number
        /// 1, but it is a different element kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitWithoutIdShifts()
        {
            // Parameters
            new ElementConfig(this, 1, CStr.Batt.Dtdt, Unit.DegreePerMinute, DTdt);
            new ElementConfig(this, 2, CStr.Batt.PlusDI, SomeEnum.Unit.Percent, PlusDI);
            new ElementConfig(this, 3, CStr.Batt.OverChargeSecurity, SomeEnum.Unit.Percent, OverchargeCounter);
            new ElementConfig(this, 4, CStr.Batt.ToppingCurrent, SomeEnum.Unit.None, ToppingCurrent);
            new ElementConfig(this, 5, CStr.Batt.ToppingPeriod, SomeEnum.Unit.minute, ToppingPulsePeriod);
            new ElementConfig(this, 6, CStr.Batt.ToppingTime, SomeEnum.Unit.hour, ToppingTime);
            new ElementConfig(this, 7, CStr.Batt.TrickleCurrentT30, SomeEnum.Unit.None, TrickleCurrentT30);
            new ElementConfig(this, 8, CStr.Batt.TrickleCurrent30T40, SomeEnum.Unit.None, TrickleCurrent30T40);
            new ElementConfig(this, 9, CStr.Batt.TrickleCurrent40T50, SomeEnum.Unit.None, TrickleCurrent40T50);
            new ElementConfig(this, 10, CStr.Batt.TrickleCurrent50T60, SomeEnum.Unit.None, TrickleCurrent50T60);
            new ElementConfig(this, 11, CStr.Batt.TrickleCurrentT60, SomeEnum.Unit.None, TrickleCurrentT60);
            new ElementConfig(this, 12, CStr.Batt.TricklePeriod, SomeEnum.Unit.minute, TricklePulsePeriod);

            // The delegate-backed configs pair a getter with a setter. For the mode and the NTC
            // type they also attach a list of allowed choices from ArraysOfChoices.
            ElementConfig eleConfNitDt = new ElementConfig(this, 14, CStr.Batt.NimhDtDetectionMode, SomeEnum.Unit.None,
                        GetNiMhDtdtDo, SetNiMhDtdtDo);
            eleConfNitDt.GetArrayOfChoices = ArraysOfChoices.NiMhEndOfChargeModes;
            new ElementConfig(this, 15, CStr.Batt.NumberOfBattteryNtc, SomeEnum.Unit.None, NumberOfNtc);
            ElementConfig eleConfNtcType = new ElementConfig(this, 16, CStr.Batt.NTCType, SomeEnum.Unit.None,
                                    GetNtcType, SetNtcType);
            eleConfNtcType.GetArrayOfChoices = ArraysOfChoices.NtcType;
            new ElementConfig(this, 17, CStr.Batt.AdioNtcConfig, SomeEnum.Unit.None, GetAdioConfig, SetAdioConfig,
                        "Syntax: CAN ID of the ADIO, Number of NTC used for battery monitoring. Example: 119,4");
            new ElementConfig(this, 18, CStr.Batt.AdioNtcPartialFailureAllowed, SomeEnum.Unit.None,
                        EntAdioNtcPartialFailureAllowed, "Allow Partial Failure of NTC on ADIO - If one is disconnected for instance");

            // Alarms
            new ElementAlarm(this, 1, CStr.Batt.AdioNtcAlarm, SomeEnum.SeverityType.Minor, 0,
                        IsInAlarm, "Enabled when the ADIO is not connected, or if some declared sense is not connected");
        }

        #region ElementDelegates

        /// <summary>
        /// The text is the StrPtr of the current mode. SetNiMhDtdtDo accepts the Str of either mode
        /// text and nothing else.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNiMhDtdtDo() { return EndOfChargeModeToStrPtr(NmihEndOfChargeMode).ToString(); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetNiMhDtdtDo(string value)
        {
            // The comparison is exact, so any difference in case or spacing gives BadArgument and
            // leaves the mode unchanged.
            if (value == CStr.Batt.RelativeToAmbiant.Str) { NmihEndOfChargeMode = EndOfChargeMode.RelativeToAmbiant; return SomeEnum.SetValueCode.Ok; }
            if (value == CStr.Batt.AbsoluteRate.Str) { NmihEndOfChargeMode = EndOfChargeMode.AbsoluteRate; return SomeEnum.SetValueCode.Ok; }
            return SomeEnum.SetValueCode.BadArgument;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNtcType() { return SomeEnum.NtcTypeToString(NiMhNtcType); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetNtcType(string value)
        {
            // Only these two exact strings are accepted. Any other input, null included, returns
            // BadArgument and keeps the current type.
            if (value == "10k-B3977")
            {
                NiMhNtcType = NTCType.NTC10KB3977Vishay;
                return SomeEnum.SetValueCode.Ok;
            }
            if (value == "10k-B3435")
            {
                NiMhNtcType = NTCType.NTC10KB3435Semitec;
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetAdioConfig(string value)
        {
            // Any exception is swallowed and reported as BadArgument. Examples are an
            // IndexOutOfRangeException when the text has no comma, or a NullReferenceException on
            // null input. AdioId and AdioNumberOfNtc are written only after every check passes.
            try
            {
                // String separated with a comma.
                string[] items = value.Split(',');
                UInt32 id = 0;
                UInt32 ntcNumber = 0;

                // The parser is given bounds 0 to 127 for the id and 0 to 10 for the count. Items
                // after the second are ignored, so "119,4,9" is stored as 119 and 4.
                if (!SomeFunctions.TryParseAndWriteUInt(items[0], ref id, 0, 127) ||
                    !SomeFunctions.TryParseAndWriteUInt(items[1], ref ntcNumber, 0, 10))
                {
                    return SomeEnum.SetValueCode.BadArgument;
                }
                // Ids 1 to 110 are refused, while 0 and 111 to 127 pass. So "50,2" returns
                // BadArgument, and "119,4" and "0,0" are stored.
                if (id > 0 && id < 111)
                {
                    return SomeEnum.SetValueCode.BadArgument;
                }
                AdioId = id;
                AdioNumberOfNtc = ntcNumber;
                return SomeEnum.SetValueCode.Ok;
            }
            catch (Exception)
            {
            }
            return SomeEnum.SetValueCode.BadArgument;
        }

        #endregion

    }

}
