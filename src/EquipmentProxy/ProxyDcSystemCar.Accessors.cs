/*
 * Exposes a DC system's configuration values as text, with a getter that formats a value and a
 * setter that parses one, for a string-based get/set layer. Getters read fields of `_sysModel` and
 * a few proxy fields, formatting them with the shared `CompasStaticVars` format providers. Most
 * setters pass the target field by `ref` to a `SomeFunctions` parser, together with range values
 * that are usually the same field in the parallel `...Min` and `...Max` config objects, and hand
 * the parser's result to `TrySet` to get a `SetValueCode`. A few setters carry their own logic
 * instead: battery type creates or tears down the NiMH linkable, rectifier settings store strings
 * or lists, and the predefined battery mode blocks some writes. Every accessor is marked
 * `NoInlining`, so the JIT keeps each one as a separate method.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// Store FloatParamConfigUBusHigh property on the DcSystemModel
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusHigh(string value)
        {
            // The field is passed by ref, so the parser writes straight into the live
            // `MyConfigVbus` entry instead of returning a copy. The range comes from the
            // same-named entries of `MyConfigVbusMin` and `MyConfigVbusMax`. `TrySet` turns the
            // parser's result into the code returned to the caller. The numeric setters below
            // follow this same shape unless their own comment says otherwise.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigVbus.High, this._sysModel.MyConfigVbusMin.High, this._sysModel.MyConfigVbusMax.High));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetVbusHighHyst()
        {
            // "F2" always yields two decimals, so a stored 53.5 reads back as "53.50". Formatting
            // goes through `TheNumberFormat` rather than the thread's current culture, so the
            // separator does not change with the machine's locale.
            return this._sysModel.MyConfigVbus.HighHyst.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusHighHyst(string value)
        {
            // Hysteresis has its own range in the Min/Max config objects, separate from the `High`
            // threshold it accompanies.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigVbus.HighHyst, this._sysModel.MyConfigVbusMin.HighHyst, this._sysModel.MyConfigVbusMax.HighHyst));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetVbusExtraHigh()
        {
            return this._sysModel.MyConfigVbus.ExtraHigh.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusExtraHigh(string value)
        {
            // This uses the same pattern as `SetVbusHigh`, but with the `ExtraHigh` entries of the
            // Min/Max objects as the range.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigVbus.ExtraHigh, this._sysModel.MyConfigVbusMin.ExtraHigh, this._sysModel.MyConfigVbusMax.ExtraHigh));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetVbusExtraHighHyst()
        {
            // Two-decimal output, matching the other bus-voltage getters, so values read back with
            // a consistent shape.
            return this._sysModel.MyConfigVbus.ExtraHighHyst.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetVbusExtraHighHyst(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigVbus.ExtraHighHyst, this._sysModel.MyConfigVbusMin.ExtraHighHyst, this._sysModel.MyConfigVbusMax.ExtraHighHyst));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetLvdDisconnectVoltage()
        {
            // The LVD voltage is formatted like the other bus voltages ("F2"), for example 42
            // becomes "42.00".
            return this._sysModel.MyConfigVbus.LVDDisconnectVoltage.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetLvdDisconnectVoltage(string value)
        {
            // This voltage and the delay below share the `MyConfigVbus` object, so both are read
            // and written on the same model entry.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigVbus.LVDDisconnectVoltage, this._sysModel.MyConfigVbusMin.LVDDisconnectVoltage, this._sysModel.MyConfigVbusMax.LVDDisconnectVoltage));
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetLvdDisconnectDelaySeconds()
        {
            // No format string is given, so the integer prints as plain digits with
            // `TheCultureInfo`, for example 30 becomes "30".
            return this._sysModel.MyConfigVbus.LVDDisconnectDelaySeconds.ToString(CompasStaticVars.TheCultureInfo);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetLvdDisconnectDelaySeconds(string value)
        {
            // This uses the unsigned-integer parser instead of the float one, matching the
            // whole-second field, with the range taken from the Min/Max objects' delay entries.
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this._sysModel.MyConfigVbus.LVDDisconnectDelaySeconds, this._sysModel.MyConfigVbusMin.LVDDisconnectDelaySeconds, this._sysModel.MyConfigVbusMax.LVDDisconnectDelaySeconds));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryType()
        {
            // The enum is mapped through `BatteryTypeToStrPtr`, and that result's `ToString()` is
            // returned. Only the two values handled by `SetBatteryType` are mapped in this file.
            return SomeEnum.BatteryTypeToStrPtr(this._sysModel.MyBatteryType).ToString();
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryType(string value)
        {
            // The comparison is an exact, case-sensitive string equality against the `CStr`
            // constant, so "leadacid" or a padded " LeadAcid" does not match here and ends at
            // `BadArgument`.
            if (value == CStr.DcSyst.LeadAcid.Str)
            {
                // The type is assigned before the linkable check, so switching to LeadAcid always
                // updates the model even when no NiMH linkable exists.
                this._sysModel.MyBatteryType = DcSystemModel.BatteryType.LeadAcid;
                // The teardown runs only when a linkable is present, so repeated LeadAcid calls
                // reassign the type and do nothing else.
                if (linkableNiMh != null)
                {
                    this.linkableNiMh.UnlinkWithEquipment(false);
                    // The field is cleared after unlinking so that the NiMH branch's null check
                    // creates a fresh linkable on a later switch back.
                    this.linkableNiMh = null;
                    // This keeps the NiMH mode editor in step with the linkable: it is disabled
                    // exactly when no NiMH linkable is attached.
                    this.EdNimhBatteryMode.Disabled = true;
                }
                return SomeEnum.SetValueCode.Ok;
            }
            if (value == CStr.DcSyst.NiMH.Str)
            {
                this._sysModel.MyBatteryType = DcSystemModel.BatteryType.NiMh;
                // The null guard stops a second linkable from being created and linked when NiMH
                // is set again while already active.
                if (linkableNiMh == null)
                {
                    this.linkableNiMh = new LinkableNiMh(1, this);
                    // The order matters: the linkable is constructed with this proxy,
                    // `InitAndGetCollection` is called with the literal arguments shown, and the
                    // object it returns is linked to `BindedEqu`. The editor is enabled only after
                    // linking.
                    this.linkableNiMh.InitAndGetCollection(null, 0, 220, 44).LinkWithEquipment(BindedEqu);
                    this.EdNimhBatteryMode.Disabled = false;
                }
                return SomeEnum.SetValueCode.Ok;
            }
            // Any other text, including the empty string, returns `BadArgument` and leaves both
            // `MyBatteryType` and `linkableNiMh` unchanged.
            return SomeEnum.SetValueCode.BadArgument;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetTempCompensationSlope()
        {
            // The slope is cast to `Int32` before formatting, so it prints as a whole number
            // without decimals.
            return ((Int32)this._sysModel.MyConfigTempCompensation.Slope).ToString(CompasStaticVars.TheCultureInfo);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetTempCompensationSlope(string value)
        {
            // Unlike the float setters, this integer parser takes an extra literal `true` before
            // the range. The range comes from `MyConfigTempCompensationMin` and
            // `MyConfigTempCompensationMax`.
            return TrySet(SomeFunctions.TryParseAndWriteInt(value, ref this._sysModel.MyConfigTempCompensation.Slope, true, this._sysModel.MyConfigTempCompensationMin.Slope, this._sysModel.MyConfigTempCompensationMax.Slope));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetMaxPositiveTempCompensation()
        {
            // Positive and negative compensation limits both print with two decimals.
            return this._sysModel.MyConfigTempCompensation.MaxPositiveTempCompensation.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetMaxPositiveTempCompensation(string value)
        {
            // This parses into the positive-limit field, with its own Min/Max entries as the
            // range.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigTempCompensation.MaxPositiveTempCompensation, this._sysModel.MyConfigTempCompensationMin.MaxPositiveTempCompensation, this._sysModel.MyConfigTempCompensationMax.MaxPositiveTempCompensation));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetMaxNegativeTempCompensation()
        {
            return this._sysModel.MyConfigTempCompensation.MaxNegativeTempCompensation.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetMaxNegativeTempCompensation(string value)
        {
            // The negative limit has a range that is separate from the positive one, taken from
            // its own Min/Max entries.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigTempCompensation.MaxNegativeTempCompensation, this._sysModel.MyConfigTempCompensationMin.MaxNegativeTempCompensation, this._sysModel.MyConfigTempCompensationMax.MaxNegativeTempCompensation));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetMinimalNumberOfRectifiers()
        {
            // The backing field is cast to `UInt32` before formatting, so the text is always a
            // non-negative integer.
            return ((UInt32)this._confMinimalNumberOfRectifiers).ToString(CompasStaticVars.TheCultureInfo);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetMinimalNumberOfRectifiers(string value)
        {
            // The range here is the literal 0 to 100, not values from a Min/Max model, because
            // this count lives on the proxy (`_confMinimalNumberOfRectifiers`) rather than in
            // `_sysModel`.
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this._confMinimalNumberOfRectifiers, 0, 100));
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetRectifierModelDefinedConfig()
        {
            // The stored string is returned unchanged. Through the setter below it is either
            // "AUTODETECT" or the name of a known rectifier model.
            return this.RectifierModelDefinedConfig;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetRectifierModelDefinedConfig(string value)
        {
            // Both spellings are accepted but stored as "AUTODETECT", so the getter always reports
            // the long form. For example, setting "AUTO" reads back as "AUTODETECT".
            if (value == "AUTODETECT" || value == "AUTO")
            {
                this.RectifierModelDefinedConfig = "AUTODETECT";
                return SomeEnum.SetValueCode.Ok;
            }
            // This is an ordinal substring search over the known models, in the order the
            // collection yields them, and the first hit wins. For example, "XR-2000 rev B" matches
            // a model named "XR-2000". If two names both occur in the text, the earlier one in the
            // collection is chosen.
            foreach (RectifierModel rectModel in Models.RectifierModel.ListOfRectifierModels.Values)
            {
                if (value.IndexOf(rectModel.Name, StringComparison.Ordinal) != -1)
                {
                    // The model's own name is stored, not the caller's text, so extra characters
                    // around the name are dropped.
                    this.RectifierModelDefinedConfig = rectModel.Name;
                    return SomeEnum.SetValueCode.Ok;
                }
            }
            // Text that matches neither AUTO form nor any model name leaves
            // `RectifierModelDefinedConfig` unchanged.
            return SomeEnum.SetValueCode.BadArgument;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetForcedRectifierIds(string value)
        {
            // The parse outcome is not checked, so this setter reports `Ok` for any input and the
            // caller gets no `BadArgument` from it.
            this.ListForcedRectifierIdFromString(value);
            return SomeEnum.SetValueCode.Ok;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetRectifierNodeIdRange()
        {
            // The result is two node IDs joined by a hyphen, for example first 1 and last 24 give
            // "1-24". This is the same shape the setter below receives.
            return this.MyDcSystem.FirstRectNodeId.ToString(CompasStaticVars.TheCultureInfo) + "-" + this.MyDcSystem.LastRectNodeId.ToString(CompasStaticVars.TheCultureInfo);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetRectifierNodeIdRange(string value)
        {
            // The boolean result of the range parser is mapped to the two codes, and no `TrySet`
            // call is involved.
            return this.SetRectifierNodeIdRangeFromString(value) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.BadArgument;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetDeclaredRectifiers()
        {
            // The declared rectifier list is serialised by `UintListToString` and read back as
            // text.
            return UintListToString(ListRectifierDeclared);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetDeclaredRectifiers(string value)
        {
            // The list field is passed by ref, so `UpdateListFromString` can replace the list
            // object itself. The setter returns `Ok` whatever the input.
            UpdateListFromString(value, ref this.ListRectifierDeclared);
            return SomeEnum.SetValueCode.Ok;
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryChargeLimit1()
        {
            // Charge limits 1 is shown with a single decimal ("F1"), while limits 2 and 3 below
            // use two.
            return this._sysModel.MyConfigBattery.ChLim1.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryChargeLimit1(string value)
        {
            // While predefined battery mode is active, the write is refused with `CommandCanceled`
            // before any parsing, so the stored limit stays as it was. Limits 2 and 3 below have
            // no such guard.
            return this.TheBatteryPredefinedConfigurations.IsInPredefinedMode ? SomeEnum.SetValueCode.CommandCanceled : TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.ChLim1, this._sysModel.MyConfigBatteryMin.ChLim1, this._sysModel.MyConfigBatteryMax.ChLim1));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryCapacity()
        {
            // The capacity is printed as a plain integer with `TheCultureInfo`, with no format
            // string.
            return this._sysModel.MyConfigBattery.Capacity.ToString(CompasStaticVars.TheCultureInfo);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryCapacity(string value)
        {
            // The same predefined-mode guard as charge limit 1 applies: nothing is parsed or
            // written while `IsInPredefinedMode` is true.
            return this.TheBatteryPredefinedConfigurations.IsInPredefinedMode ? SomeEnum.SetValueCode.CommandCanceled : TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this._sysModel.MyConfigBattery.Capacity, this._sysModel.MyConfigBatteryMin.Capacity, this._sysModel.MyConfigBatteryMax.Capacity));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryTempLow()
        {
            // The temperature thresholds print with one decimal, for example -5 becomes "-5.0".
            return this._sysModel.MyConfigBattery.TempLow.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryTempLow(string value)
        {
            // This uses the low-temperature entries of `MyConfigBatteryMin` and
            // `MyConfigBatteryMax` as its range, and it is not blocked by predefined mode.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.TempLow, this._sysModel.MyConfigBatteryMin.TempLow, this._sysModel.MyConfigBatteryMax.TempLow));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryTempHigh()
        {
            return this._sysModel.MyConfigBattery.TempHigh.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryTempHigh(string value)
        {
            // The high threshold has its own range entries. The code makes no cross-check against
            // `TempLow`.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.TempHigh, this._sysModel.MyConfigBatteryMin.TempHigh, this._sysModel.MyConfigBatteryMax.TempHigh));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryTempHysteresis()
        {
            // Hysteresis prints with two decimals, one more than the thresholds it accompanies.
            return this._sysModel.MyConfigBattery.TempHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryTempHysteresis(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.TempHysteresis, this._sysModel.MyConfigBatteryMin.TempHysteresis, this._sysModel.MyConfigBatteryMax.TempHysteresis));
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetIsDischargingCurrent()
        {
            // No format string is given, so the float uses general formatting through
            // `TheNumberFormat`, for example 2.5 becomes "2.5" and 3 becomes "3".
            return this._sysModel.MyConfigBattery.IsDischargingCurrent.ToString(CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetIsDischargingCurrent(string value)
        {
            // The same field is used for the range as for the write, through the battery Min/Max
            // objects.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.IsDischargingCurrent, this._sysModel.MyConfigBatteryMin.IsDischargingCurrent, this._sysModel.MyConfigBatteryMax.IsDischargingCurrent));
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetIsDischargingCurrentHyst()
        {
            return this._sysModel.MyConfigBattery.IsDischargingCurrentHyst.ToString(CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetIsDischargingCurrentHyst(string value)
        {
            // The hysteresis has its own Min/Max entries, separate from the discharging-current
            // threshold.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.IsDischargingCurrentHyst, this._sysModel.MyConfigBatteryMin.IsDischargingCurrentHyst, this._sysModel.MyConfigBatteryMax.IsDischargingCurrentHyst));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetPeukertNumber()
        {
            return this._sysModel.MyConfigBattery.PeukertNumber.ToString(CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetPeukertNumber(string value)
        {
            // The range is the literal 1 to 2 here rather than model values. For example, "1.25"
            // lies inside it and "2.5" lies outside it.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.PeukertNumber, 1, 2));
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetMaxDepthOfDischarge()
        {
            return this._sysModel.MyConfigBattery.MaxDepthOfDischarge.ToString(CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetMaxDepthOfDischarge(string value)
        {
            // The range is the literal 10 to 100, not taken from the Min/Max config objects.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.MaxDepthOfDischarge, 10, 100));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetNumberOfBatteryStrings()
        {
            // The string count lives on `TheBatteryVar`, not on `_sysModel`.
            return this.TheBatteryVar.NumberOfString.ToString(CompasStaticVars.TheCultureInfo);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetNumberOfBatteryStrings(string value)
        {
            // This is a reference-identity check against the `PellaNors.MCU300Vdc` instance. Only
            // that exact object gets the 0 to 2 range; every other MCU model, including an equal
            // but distinct object, gets 1 to 3.
            return ReferenceEquals(this.McuModel, PellaNors.MCU300Vdc)
                ? TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this.TheBatteryVar.NumberOfString, 0, 2))
                : TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this.TheBatteryVar.NumberOfString, 1, 3));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetShuntRating()
        {
            // The rating is cast to `float` before formatting, so it prints with float general
            // formatting through `TheNumberFormat`.
            return ((float)this._sysModel.MyConfigBattery.ShuntRatingAt60mV).ToString(CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetShuntRating(string value)
        {
            // Shunt 1 uses its own `ShuntRatingAt60mV` entries as the range.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.ShuntRatingAt60mV, this._sysModel.MyConfigBatteryMin.ShuntRatingAt60mV, this._sysModel.MyConfigBatteryMax.ShuntRatingAt60mV));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryChargeLimit2()
        {
            // Charge limit 2 prints with "F2", for example 0.1 becomes "0.10".
            return this._sysModel.MyConfigBattery.ChLim2.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryChargeLimit2(string value)
        {
            // The write goes to `ChLim2`, but the range is taken from the `ChLim1` entries of the
            // Min/Max objects, so limit 2 shares limit 1's range.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.ChLim2, this._sysModel.MyConfigBatteryMin.ChLim1, this._sysModel.MyConfigBatteryMax.ChLim1));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryCapacity2()
        {
            return this._sysModel.MyConfigBattery.Capacity2.ToString(CompasStaticVars.TheCultureInfo);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryCapacity2(string value)
        {
            // `Capacity2` is written using the range of the `Capacity` entries in the Min/Max
            // objects.
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this._sysModel.MyConfigBattery.Capacity2, this._sysModel.MyConfigBatteryMin.Capacity, this._sysModel.MyConfigBatteryMax.Capacity));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetShunt2Rating()
        {
            // Like shunt 1, the value is cast to `float` before formatting.
            return ((float)this._sysModel.MyConfigBattery.Shunt2RatingAt60mV).ToString(CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetShunt2Rating(string value)
        {
            // Shunt 2 is bounded by the `ShuntRatingAt60mV` Min/Max entries, the same range as
            // shunt 1.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.Shunt2RatingAt60mV, this._sysModel.MyConfigBatteryMin.ShuntRatingAt60mV, this._sysModel.MyConfigBatteryMax.ShuntRatingAt60mV));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryChargeLimit3()
        {
            return this._sysModel.MyConfigBattery.ChLim3.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryChargeLimit3(string value)
        {
            // `ChLim3` likewise takes its range from the `ChLim1` Min/Max entries.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.ChLim3, this._sysModel.MyConfigBatteryMin.ChLim1, this._sysModel.MyConfigBatteryMax.ChLim1));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBatteryCapacity3()
        {
            return this._sysModel.MyConfigBattery.Capacity3.ToString(CompasStaticVars.TheCultureInfo);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBatteryCapacity3(string value)
        {
            // `Capacity3` uses the `Capacity` Min/Max range, the same as capacities 1 and 2.
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref this._sysModel.MyConfigBattery.Capacity3, this._sysModel.MyConfigBatteryMin.Capacity, this._sysModel.MyConfigBatteryMax.Capacity));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetShunt3Rating()
        {
            return ((float)this._sysModel.MyConfigBattery.Shunt3RatingAt60mV).ToString(CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetShunt3Rating(string value)
        {
            // Shunt 3 reuses the `ShuntRatingAt60mV` range, so all three shunts share one range.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBattery.Shunt3RatingAt60mV, this._sysModel.MyConfigBatteryMin.ShuntRatingAt60mV, this._sysModel.MyConfigBatteryMax.ShuntRatingAt60mV));
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetEnableAutoEqualize()
        {
            // `Boolean.ToString` with a provider still yields "True" or "False". The culture
            // passed in does not change the text.
            return ((bool)this._sysModel.MyConfigBoost.EnableAutoEqualize).ToString(CompasStaticVars.TheCultureInfo);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetEnableAutoEqualize(string value)
        {
            // The boolean parser takes no range and writes through the ref into `MyConfigBoost`,
            // with `TrySet` producing the code as usual.
            return TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref this._sysModel.MyConfigBoost.EnableAutoEqualize));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetBoostArmingLowVoltage()
        {
            // The boost voltages print with two decimals, like the bus voltages.
            return this._sysModel.MyConfigBoost.ArmingLowVoltage.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetBoostArmingLowVoltage(string value)
        {
            // The range comes from the `ArmingLowVoltage` entries of `MyConfigBoostMin` and
            // `MyConfigBoostMax`.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBoost.ArmingLowVoltage, this._sysModel.MyConfigBoostMin.ArmingLowVoltage, this._sysModel.MyConfigBoostMax.ArmingLowVoltage));
        }


        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetEqualizeVoltage()
        {
            return this._sysModel.MyConfigBoost.EqualizeVoltage.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetEqualizeVoltage(string value)
        {
            // The equalize voltage has its own boost Min/Max entries as its range.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBoost.EqualizeVoltage, this._sysModel.MyConfigBoostMin.EqualizeVoltage, this._sysModel.MyConfigBoostMax.EqualizeVoltage));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetTerminationCurrentThreshold()
        {
            // The current threshold prints with "F2", for example 1.5 becomes "1.50".
            return this._sysModel.MyConfigBoost.TerminationCurrentThreshold.ToString("F2", CompasStaticVars.TheNumberFormat);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        SomeEnum.SetValueCode SetTerminationCurrentThreshold(string value)
        {
            // This uses the same pattern with the boost Min/Max `TerminationCurrentThreshold`
            // entries as the range.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._sysModel.MyConfigBoost.TerminationCurrentThreshold, this._sysModel.MyConfigBoostMin.TerminationCurrentThreshold, this._sysModel.MyConfigBoostMax.TerminationCurrentThreshold));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GetTerminationTime()
        {
            // No format string is given, so the value uses general formatting through
            // `TheNumberFormat`, unlike the "F2" boost getters above.
            return this._sysModel.MyConfigBoost.TerminationTime.ToString(CompasStaticVars.TheNumberFormat);
        }
    }
}
