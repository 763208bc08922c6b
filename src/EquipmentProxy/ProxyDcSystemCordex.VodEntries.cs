/*
 * Binds numbered dictionary entries of the DC system to getter delegates, and to setter delegates
 * where one is given, and supplies alarm predicates and accessor pairs. Each entry is keyed by an
 * index and a subindex and is built against ListVodDcSystem. The alarm predicates compare live
 * readings with limits taken from SysModel configuration or from fields. While the matching alarm
 * is already on, they shift that limit by a hysteresis, so a reading hovering near the limit does
 * not make the alarm flap. Some predicates also read the live state of other alarms, so their
 * result depends on what those alarms last evaluated to.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.CanOpen;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.CanOpen.OdEntries;
namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
    {
        /// <summary>
        /// Creates every entry of the table in one pass. The constructed objects are not kept here,
        /// so ListVodDcSystem, passed first to each constructor, is their only link. Each index and
        /// subindex pair appears once, and nothing here checks for repeats, so a new entry has to
        /// be checked against this list by hand.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitVodDC()
        {
            // Index 0x2000 groups the DC mode values and the rectifier counters, and no write
            // delegate is passed for any of them. Subindex 3 is not used, so subindex 4 follows 2.
            new VodEntry(ListVodDcSystem, 0x2000, 1, TVodType.Unsigned32, new VodEntry.GetValue(GetDcMode), null);
            new VodEntry(ListVodDcSystem, 0x2000, 2, TVodType.Unsigned8, new VodEntry.GetValue(GetPreviousDcMode), null);
            new VodEntry(ListVodDcSystem, 0x2000, 4, TVodType.Unsigned8, new VodEntry.GetValue(GetNumberRectPresent), null);
            new VodEntry(ListVodDcSystem, 0x2000, 5, TVodType.Unsigned8, new VodEntry.GetValue(GetNumberRectAbsent), null);
            new VodEntry(ListVodDcSystem, 0x2000, 6, TVodType.Unsigned8, new VodEntry.GetValue(GetNumberRectActive), null);
            new VodEntry(ListVodDcSystem, 0x2000, 7, TVodType.Unsigned8, new VodEntry.GetValue(GetNumberRectRemoteOff), null);
            new VodEntry(ListVodDcSystem, 0x2000, 8, TVodType.Unsigned8, new VodEntry.GetValue(GetNumberRectDcFail), null);
            new VodEntry(ListVodDcSystem, 0x2000, 9, TVodType.Unsigned8, new VodEntry.GetValue(GetNumberRectOvt), null);
            new VodEntry(ListVodDcSystem, 0x2000, 10, TVodType.Unsigned8, new VodEntry.GetValue(GetNumberRectAcFail), null);
            // Index 0x2001 uses subindices 1, 5, 6 and 7, so subindices 2 to 4 stay unassigned
            // here.
            new VodEntry(ListVodDcSystem, 0x2001, 1, TVodType.Unsigned32, new VodEntry.GetValue(GetOutputVoltage), null);
            new VodEntry(ListVodDcSystem, 0x2001, 5, TVodType.Unsigned32, new VodEntry.GetValue(GetOutputCurrent), null);
            new VodEntry(ListVodDcSystem, 0x2001, 6, TVodType.Unsigned32, new VodEntry.GetValue(GetEcBtAmp), null);
            new VodEntry(ListVodDcSystem, 0x2001, 7, TVodType.Unsigned32, new VodEntry.GetValue(GetEcBtTemp), null);
            new VodEntry(ListVodDcSystem, 0x2002, 1, TVodType.Unsigned32, new VodEntry.GetValue(GetEcAcV1), null);
            new VodEntry(ListVodDcSystem, 0x2002, 2, TVodType.Unsigned32, new VodEntry.GetValue(GetEcAcV2), null);
            new VodEntry(ListVodDcSystem, 0x2002, 3, TVodType.Unsigned32, new VodEntry.GetValue(GetEcAcV3), null);
            new VodEntry(ListVodDcSystem, 0x2004, 1, TVodType.Unsigned32, new VodEntry.GetValue(GetEcDc1Amp), null);
            new VodEntry(ListVodDcSystem, 0x2004, 2, TVodType.Unsigned32, new VodEntry.GetValue(GetEcDc2Amp), null);
            new VodEntry(ListVodDcSystem, 0x2004, 3, TVodType.Unsigned32, new VodEntry.GetValue(GetEcDc3Amp), null);
            new VodEntry(ListVodDcSystem, 0x2004, 4, TVodType.Unsigned32, new VodEntry.GetValue(GetEcDc4Amp), null);
            new VodEntry(ListVodDcSystem, 0x2004, 5, TVodType.Unsigned32, new VodEntry.GetValue(GetEcDc5Amp), null);
            new VodEntry(ListVodDcSystem, 0x2004, 6, TVodType.Unsigned32, new VodEntry.GetValue(GetEcDc6Amp), null);
            new VodEntry(ListVodDcSystem, 0x2006, 1, TVodType.Unsigned8, new VodEntry.GetValue(GetEcDiVect), null);
            // Entries from here through index 0x2027 each pair a getter with the setter of the
            // same name suffix, so a write to one of these pairs reaches a Set method. Index
            // 0x2021 uses only the odd-looking subindex set 1, 2, 4, 6 and 8.
            new VodEntry(ListVodDcSystem, 0x2021, 1, TVodType.Unsigned32, new VodEntry.GetValue(GetEcGdcvC25), new VodEntry.WriteValue(SetEcGdcvC25));
            new VodEntry(ListVodDcSystem, 0x2021, 2, TVodType.Unsigned32, new VodEntry.GetValue(GetEcGdcvEl), new VodEntry.WriteValue(SetEcGdcvEl));
            new VodEntry(ListVodDcSystem, 0x2021, 4, TVodType.Unsigned32, new VodEntry.GetValue(GetEcGdcvL), new VodEntry.WriteValue(SetEcGdcvL));
            new VodEntry(ListVodDcSystem, 0x2021, 6, TVodType.Unsigned32, new VodEntry.GetValue(GetEcGdcvH), new VodEntry.WriteValue(SetEcGdcvH));
            new VodEntry(ListVodDcSystem, 0x2021, 8, TVodType.Unsigned32, new VodEntry.GetValue(GetEcGdcvEh), new VodEntry.WriteValue(SetEcGdcvEh));
            new VodEntry(ListVodDcSystem, 0x2022, 1, TVodType.Unsigned32, new VodEntry.GetValue(GetEcSTempCS), new VodEntry.WriteValue(SetEcSTempCS));
            new VodEntry(ListVodDcSystem, 0x2023, 1, TVodType.Unsigned32, new VodEntry.GetValue(GetEcSBtL), new VodEntry.WriteValue(SetEcSBtL));
            new VodEntry(ListVodDcSystem, 0x2023, 2, TVodType.Unsigned32, new VodEntry.GetValue(GetEcSBtS), new VodEntry.WriteValue(SetEcSBtS));
            new VodEntry(ListVodDcSystem, 0x2023, 3, TVodType.Unsigned32, new VodEntry.GetValue(GetEcSBtTL), new VodEntry.WriteValue(SetEcSBtTL));
            new VodEntry(ListVodDcSystem, 0x2023, 4, TVodType.Unsigned32, new VodEntry.GetValue(GetEcSBtTH), new VodEntry.WriteValue(SetEcSBtTH));
            // Subindex 1 of index 0x2024 is declared Unsigned8, while subindices 2 to 5 of the
            // same index are Unsigned32.
            new VodEntry(ListVodDcSystem, 0x2024, 1, TVodType.Unsigned8, new VodEntry.GetValue(GetEcSEqAtv), new VodEntry.WriteValue(SetEcSEqAtv));
            new VodEntry(ListVodDcSystem, 0x2024, 2, TVodType.Unsigned32, new VodEntry.GetValue(GetEcSEqTelleTia), new VodEntry.WriteValue(SetEcSEqTelleTia));
            new VodEntry(ListVodDcSystem, 0x2024, 3, TVodType.Unsigned32, new VodEntry.GetValue(GetEcSEqATV), new VodEntry.WriteValue(SetEcSEqATV));
            new VodEntry(ListVodDcSystem, 0x2024, 4, TVodType.Unsigned32, new VodEntry.GetValue(GetEcSEqATC), new VodEntry.WriteValue(SetEcSEqATC));
            new VodEntry(ListVodDcSystem, 0x2024, 5, TVodType.Unsigned32, new VodEntry.GetValue(GetEcSEqATT), new VodEntry.WriteValue(SetEcSEqATT));
            new VodEntry(ListVodDcSystem, 0x2025, 1, TVodType.Unsigned32, new VodEntry.GetValue(GetEcBtTPS), new VodEntry.WriteValue(SetEcBtTPS));
            new VodEntry(ListVodDcSystem, 0x2025, 2, TVodType.Unsigned32, new VodEntry.GetValue(GetEcBtTDC), new VodEntry.WriteValue(SetEcBtTDC));
            new VodEntry(ListVodDcSystem, 0x2025, 3, TVodType.Unsigned32, new VodEntry.GetValue(GetEcBtTEV), new VodEntry.WriteValue(SetEcBtTEV));
            new VodEntry(ListVodDcSystem, 0x2025, 4, TVodType.Unsigned32, new VodEntry.GetValue(GetEcBtTRDC), new VodEntry.WriteValue(SetEcBtTRDC));
            new VodEntry(ListVodDcSystem, 0x2025, 5, TVodType.Unsigned32, new VodEntry.GetValue(GetEcBtTMDC), new VodEntry.WriteValue(SetEcBtTMDC));
            new VodEntry(ListVodDcSystem, 0x2025, 6, TVodType.Unsigned32, new VodEntry.GetValue(GetEcBtTTO), new VodEntry.WriteValue(SetEcBtTTO));
            new VodEntry(ListVodDcSystem, 0x2027, 1, TVodType.Unsigned8, new VodEntry.GetValue(GetEcSNoRect), new VodEntry.WriteValue(SetEcSNoRect));
            // Index 0x2030 is a single Real32 entry that gets no write delegate.
            new VodEntry(ListVodDcSystem, 0x2030, 1, TVodType.Real32, new VodEntry.GetValue(GetEcDiAl), null);
            // Index 0x2031 spans subindices 1 to 32, each typed Real32 and each with both a getter
            // and a setter.
            new VodEntry(ListVodDcSystem, 0x2031, 1, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS1), new VodEntry.WriteValue(SetEcRlPS1));
            new VodEntry(ListVodDcSystem, 0x2031, 2, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS2), new VodEntry.WriteValue(SetEcRlPS2));
            new VodEntry(ListVodDcSystem, 0x2031, 3, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS3), new VodEntry.WriteValue(SetEcRlPS3));
            new VodEntry(ListVodDcSystem, 0x2031, 4, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS4), new VodEntry.WriteValue(SetEcRlPS4));
            new VodEntry(ListVodDcSystem, 0x2031, 5, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS5), new VodEntry.WriteValue(SetEcRlPS5));
            new VodEntry(ListVodDcSystem, 0x2031, 6, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS6), new VodEntry.WriteValue(SetEcRlPS6));
            new VodEntry(ListVodDcSystem, 0x2031, 7, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS7), new VodEntry.WriteValue(SetEcRlPS7));
            new VodEntry(ListVodDcSystem, 0x2031, 8, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS8), new VodEntry.WriteValue(SetEcRlPS8));
            new VodEntry(ListVodDcSystem, 0x2031, 9, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS9), new VodEntry.WriteValue(SetEcRlPS9));
            new VodEntry(ListVodDcSystem, 0x2031, 10, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS10), new VodEntry.WriteValue(SetEcRlPS10));
            new VodEntry(ListVodDcSystem, 0x2031, 11, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS11), new VodEntry.WriteValue(SetEcRlPS11));
            new VodEntry(ListVodDcSystem, 0x2031, 12, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS12), new VodEntry.WriteValue(SetEcRlPS12));
            new VodEntry(ListVodDcSystem, 0x2031, 13, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS13), new VodEntry.WriteValue(SetEcRlPS13));
            new VodEntry(ListVodDcSystem, 0x2031, 14, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS14), new VodEntry.WriteValue(SetEcRlPS14));
            new VodEntry(ListVodDcSystem, 0x2031, 15, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS15), new VodEntry.WriteValue(SetEcRlPS15));
            new VodEntry(ListVodDcSystem, 0x2031, 16, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS16), new VodEntry.WriteValue(SetEcRlPS16));
            new VodEntry(ListVodDcSystem, 0x2031, 17, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS17), new VodEntry.WriteValue(SetEcRlPS17));
            new VodEntry(ListVodDcSystem, 0x2031, 18, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS18), new VodEntry.WriteValue(SetEcRlPS18));
            new VodEntry(ListVodDcSystem, 0x2031, 19, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS19), new VodEntry.WriteValue(SetEcRlPS19));
            new VodEntry(ListVodDcSystem, 0x2031, 20, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS20), new VodEntry.WriteValue(SetEcRlPS20));
            new VodEntry(ListVodDcSystem, 0x2031, 21, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS21), new VodEntry.WriteValue(SetEcRlPS21));
            new VodEntry(ListVodDcSystem, 0x2031, 22, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS22), new VodEntry.WriteValue(SetEcRlPS22));
            new VodEntry(ListVodDcSystem, 0x2031, 23, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS23), new VodEntry.WriteValue(SetEcRlPS23));
            new VodEntry(ListVodDcSystem, 0x2031, 24, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS24), new VodEntry.WriteValue(SetEcRlPS24));
            // At subindex 25 the getter keeps the EcRlPS name while the setter takes the Relay
            // name. From subindex 26 on, both delegates use Relay names.
            new VodEntry(ListVodDcSystem, 0x2031, 25, TVodType.Real32, new VodEntry.GetValue(GetEcRlPS25), new VodEntry.WriteValue(SetRelay25));
            new VodEntry(ListVodDcSystem, 0x2031, 26, TVodType.Real32, new VodEntry.GetValue(GetRelay26), new VodEntry.WriteValue(SetRelay26));
            new VodEntry(ListVodDcSystem, 0x2031, 27, TVodType.Real32, new VodEntry.GetValue(GetRelay27), new VodEntry.WriteValue(SetRelay27));
            new VodEntry(ListVodDcSystem, 0x2031, 28, TVodType.Real32, new VodEntry.GetValue(GetRelay28), new VodEntry.WriteValue(SetRelay28));
            new VodEntry(ListVodDcSystem, 0x2031, 29, TVodType.Real32, new VodEntry.GetValue(GetRelay29), new VodEntry.WriteValue(SetRelay29));
            new VodEntry(ListVodDcSystem, 0x2031, 30, TVodType.Real32, new VodEntry.GetValue(GetRelay30), new VodEntry.WriteValue(SetRelay30));
            new VodEntry(ListVodDcSystem, 0x2031, 31, TVodType.Real32, new VodEntry.GetValue(GetRelay31), new VodEntry.WriteValue(SetRelay31));
            new VodEntry(ListVodDcSystem, 0x2031, 32, TVodType.Real32, new VodEntry.GetValue(GetRelay32), new VodEntry.WriteValue(SetRelay32));
            // Index 0x2042 closes the table with two entries that pass no write delegate.
            new VodEntry(ListVodDcSystem, 0x2042, 1, TVodType.Real32, new VodEntry.GetValue(GetMyIp), null);
            new VodEntry(ListVodDcSystem, 0x2042, 2, TVodType.Real32, new VodEntry.GetValue(GetMyMask), null);
        }
        /// <summary>
        /// Looks up alarm a in TableAlarm and returns its RelayNumber cast to uint, or 0 when
        /// TableAlarm does not contain a. A caller therefore cannot tell a missing alarm from one
        /// whose relay number is 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint TryGetRelay(uint a)
        {
            if (TableAlarm.Contains(a))
            {
                return (uint)TableAlarm[a].RelayNumber;
            }
            return 0;
        }
        /// <summary>
        /// Assigns value to the relay number of alarm a only when the alarm exists and value lies
        /// between 0 and 4 inclusive. Anything else, such as 5, -1 or an unknown key, is dropped
        /// without any signal, and the previous relay number stays in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TrySetRelay(uint a, int value)
        {
            if (TableAlarm.Contains(a) && value < 5 && value >= 0)
            {
                TableAlarm[a].RelayNumber = value;
            }
        }
        /// <summary>
        /// Returns the output current of rectifier rectId. It returns 0 when the id is not in
        /// DicoOfRectifiers, or when any exception is thrown while reading it, for example a
        /// NullReferenceException from a null ProxyRectifierCordex. A result of 0 therefore does
        /// not separate an absent or unreadable rectifier from one delivering no current.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float TryGetRectifierCurrent(uint rectId)
        {
            try
            {
                if (DicoOfRectifiers.ContainsKey(rectId))
                {
                    return DicoOfRectifiers[rectId].ProxyRectifierCordex.OutputCurrent;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDcBusExtraLow()
        {
            // While Ea01DCBusExtraLow is off, the check is true below ExtraLow; once it is on, the
            // limit rises by ExtraLowHyst. Example: ExtraLow 44 and ExtraLowHyst 1 give true below
            // 44 while off and below 45 while on, so 44.5 keeps an active alarm but does not raise
            // a new one.
            float v = SysModel.MyConfigVbus.ExtraLow;
            if (Ea01DCBusExtraLow.IsOn)
            {
                v += SysModel.MyConfigVbus.ExtraLowHyst;
            }
            return TheOutput.Voltage < v;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDcBusLow()
        {
            // Same shape as the extra-low check, using Low and LowHyst and gated on Ea02DCBusLow.
            // The comparison is strict, so a voltage exactly at the limit is not low.
            float v = SysModel.MyConfigVbus.Low;
            if (Ea02DCBusLow.IsOn)
            {
                v += SysModel.MyConfigVbus.LowHyst;
            }
            return TheOutput.Voltage < v;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDcBusHigh()
        {
            // On the high side the hysteresis is subtracted. With High 57 and HighHyst 0.5, the
            // check is true above 57 while Ea03DcBusHigh is off and above 56.5 while it is on, so
            // 56.8 keeps an active alarm but does not raise one.
            float v = SysModel.MyConfigVbus.High;
            if (Ea03DcBusHigh.IsOn)
            {
                v -= SysModel.MyConfigVbus.HighHyst;
            }
            return TheOutput.Voltage > v;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDcBusExtraHigh()
        {
            // Mirrors the high check with ExtraHigh and ExtraHighHyst, gated on
            // Ea04DcBusExtraHigh.
            float v = SysModel.MyConfigVbus.ExtraHigh;
            if (Ea04DcBusExtraHigh.IsOn)
            {
                v -= SysModel.MyConfigVbus.ExtraHighHyst;
            }
            return TheOutput.Voltage > v;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsBusVoltageNotValid()
        {
            // True when BusVoltageIsValid is false or the voltage lies outside 10 to 59.5. Both
            // bounds are strict, so exactly 10 or 59.5 still counts as valid, and these fixed
            // bounds take no hysteresis.
            return !BusVoltageIsValid || TheOutput.Voltage < 10 || TheOutput.Voltage > 59.5;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMainsFailure()
        {
            // True only with no active rectifier and at least one AC failure. For example, 0
            // active and 2 AC failed gives true, while 0 active and 0 AC failed gives false. It
            // cannot be true together with IsPartialMainsFailure, which requires a nonzero active
            // count.
            return _numberRectActive == 0 && _numberRectACFail != 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsPartialMainsFailure()
        {
            // True when at least one rectifier reports an AC failure while at least one is still
            // active, for example 3 active and 1 AC failed.
            return _numberRectACFail > 0 && _numberRectActive != 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMainsLow()
        {
            // The low limit rises by _phase123Hysteresis while Ea08MainsLow is on. Any one phase
            // below the limit is enough, and a phase whose voltage equals -1 is left out. Example:
            // limit 200, hysteresis 5, alarm on and phases 203, 230 and -1 give true, since 203 is
            // below 205.
            float limitValColl = _phase123LowLimit;
            if (Ea08MainsLow.IsOn)
            {
                limitValColl += _phase123Hysteresis;
            }
            bool b1 = _phase1Voltage < limitValColl && _phase1Voltage != -1;
            bool b2 = _phase2Voltage < limitValColl && _phase2Voltage != -1;
            bool b3 = _phase3Voltage < limitValColl && _phase3Voltage != -1;
            return (b1 || b2 || b3);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMainsHigh()
        {
            // The high limit drops by the same _phase123Hysteresis while Ea09MainsHigh is on. Here
            // a phase equal to -1 or 0 is left out. Example: limit 250, hysteresis 5, alarm on and
            // phases 247, 230 and 0 give true, since 247 is above 245.
            float limitValColl = _phase123HighLimit;
            if (Ea09MainsHigh.IsOn)
            {
                limitValColl -= _phase123Hysteresis;
            }
            bool b1 = _phase1Voltage > limitValColl && _phase1Voltage != -1 && _phase1Voltage != 0;
            bool b2 = _phase2Voltage > limitValColl && _phase2Voltage != -1 && _phase2Voltage != 0;
            bool b3 = _phase3Voltage > limitValColl && _phase3Voltage != -1 && _phase3Voltage != 0;
            return (b1 || b2 || b3);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRectifierFailure()
        {
            // Reports a single rectifier failure only when at least one DC failure is counted and
            // neither Ea06MainsFailure nor Ea11MoreThanOneRectifierFailure is on. With 2 DC
            // failures and Ea11 on, this is false, so only the broader alarm shows. Because it
            // reads those alarms' live state, evaluating it before they update makes it see their
            // previous state.
            return _numberRectDCFail > 0 && !Ea06MainsFailure.MyAlarmLiveState.AlarmValue() && !Ea11MoreThanOneRectifierFailure.MyAlarmLiveState.AlarmValue();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMoreThanOneRectifierFailure()
        {
            // Needs at least two DC failures. While Ea06MainsFailure is on, it stays false
            // whatever the DC failure count.
            return _numberRectDCFail > 1 && !Ea06MainsFailure.MyAlarmLiveState.AlarmValue();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRectifierCanFail()
        {
            // True when fewer rectifiers are present than ConfMinimalNumberOfRectifiers, or when
            // _numberRectComFail is nonzero. For example, a minimum of 4 with 3 present gives true
            // even when _numberRectComFail is 0.
            return _numberRectPresent < ConfMinimalNumberOfRectifiers || _numberRectComFail != 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsBatteryTestFailed()
        {
            // The test counts as failed for any state other than Success, NeverTested, OnGoing or
            // FailedCanceled. A cancelled test therefore raises no alarm, and a state added to the
            // enum later is treated as a failure unless it is listed here.
            return _myBatteryTestState != SomeEnum.BatteryTestState.Success && _myBatteryTestState != SomeEnum.BatteryTestState.NeverTested && _myBatteryTestState != SomeEnum.BatteryTestState.OnGoing && _myBatteryTestState != SomeEnum.BatteryTestState.FailedCanceled;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsBatteryOnDischarge()
        {
            // The limit is the negated IsDischargingCurrent, so the check is true only for a
            // current below that negative value, and while Ea14BatteryOnDischarge is on the
            // hysteresis moves the limit toward zero. Example: IsDischargingCurrent 2 and
            // hysteresis 0.5 give true below -2 while off and below -1.5 while on.
            float tmp = -SysModel.MyConfigBattery.IsDischargingCurrent;
            if (Ea14BatteryOnDischarge.IsOn)
            {
                tmp += SysModel.MyConfigBattery.IsDischargingCurrentHyst;
            }
            return TheBattery.Current < tmp;
        }
        /// <summary>
        /// The mode accessors come in pairs. The String form goes through SomeEnum.DCModeToString,
        /// while the Value form returns the mode as a boxed int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDcModeString()
        {
            return SomeEnum.DCModeToString(MyDCMode);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDcModeValue()
        {
            // Casting to int before boxing yields the enum's underlying number, so a consumer
            // reading the object gets an int rather than a boxed enum.
            return (int)MyDCMode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPreviousDcModeString()
        {
            // Same pairing as above, applied to MyPreviousDCMode.
            return SomeEnum.DCModeToString(MyPreviousDCMode);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetPreviousDcModeValue()
        {
            return (int)MyPreviousDCMode;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputVoltageString()
        {
            // F2 rounds to two decimals, and CompasStaticVars.TheNumberFormat supplies the
            // separator, so the text does not follow the thread's culture. For example, 53.456
            // becomes 53.46.
            return TheOutput.Voltage.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputVoltageValue()
        {
            // Returns the unrounded float boxed, so it can carry more precision than the matching
            // string.
            return TheOutput.Voltage;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDcSystemLoadString()
        {
            // _dcSystemLoad uses the same two-decimal format as the output voltage.
            return _dcSystemLoad.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDcSystemLoadValue()
        {
            return _dcSystemLoad;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMinutesSinceLastAcFailBeginString()
        {
            // Two decimals here as well, so 7.5 minutes becomes 7.50.
            return _minutesSinceLastAcFailBegin.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetMinutesSinceLastAcFailBeginValue()
        {
            return _minutesSinceLastAcFailBegin;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMinutesSinceLastAcFailEndString()
        {
            return _minutesSinceLastAcFailEnd.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetMinutesSinceLastAcFailEndValue()
        {
            // Returns the field as it is, with no rounding.
            return _minutesSinceLastAcFailEnd;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputPowerString()
        {
            // Power, current and their nominal and maximum variants below all use F1, one decimal.
            // For example, 1234.56 gives 1234.6.
            return TheOutput.Power.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputPowerValue()
        {
            return TheOutput.Power;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputCurrentString()
        {
            return TheOutput.Current.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputCurrentValue()
        {
            // Returns the boxed current without the one-decimal rounding of its string form.
            return TheOutput.Current;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPowerMaxNominalString()
        {
            // The nominal and maximum figures come straight from TheOutput; these methods only
            // format or box them.
            return TheOutput.PowerMaxNominal.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetPowerMaxNominalValue()
        {
            return TheOutput.PowerMaxNominal;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentMaxNominalString()
        {
            return TheOutput.CurrentMaxNominal.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetCurrentMaxNominalValue()
        {
            return TheOutput.CurrentMaxNominal;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPowerMaxString()
        {
            return TheOutput.PowerMax.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetPowerMaxValue()
        {
            return TheOutput.PowerMax;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentMaxString()
        {
            return TheOutput.CurrentMax.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetCurrentMaxValue()
        {
            return TheOutput.CurrentMax;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAverageOutputVoltageString()
        {
            // The average output voltage uses F1, while the instantaneous output voltage uses F2,
            // so similar values differ in decimals. For example, 53.46 shows here as 53.5.
            return _averageOutputVoltage.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetAverageOutputVoltageValue()
        {
            // Returns the stored average boxed, without rounding.
            return _averageOutputVoltage;
        }
    }
}
