/*
 * Pairs of string getters and setters expose the DC system's configuration as text. The settings
 * covered are LVD thresholds, battery type, per-string battery values, boost and equalize
 * settings, rectifier lists and ranges, digital input names and ambient temperature limits.
 * Getters format a field with StringMgr's culture or number format. Most numeric setters pass the
 * target field by ref, with bounds taken mostly from the MyConfig*Min and MyConfig*Max models, to
 * a SomeFunctions parse-and-write helper and turn its result into a SetValueCode through
 * ProxyEquipment.TrySet. The other setters change state directly and return Ok or BadArgument
 * themselves.
 */
using System;
using System.Runtime.CompilerServices;
using ZalmeMex;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar: ProxyDcSystem 
    {
        /// <summary>
        /// Each accessor is marked NoInlining, which keeps it a separate, non-inlined method at run
        /// time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRectifierIdFree(uint rectifierId)
        {
            // A rectifier id counts as free only while it is not a key in DicoOfRectifiers. Any
            // registered id makes this false.
            return !DicoOfRectifiers.ContainsKey(rectifierId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLvdDisconnectVoltage()
        {
            // Formats with two decimals using StringMgr.TheNumberFormat, so 46.5 becomes "46.50"
            // with that format's decimal separator.
            return DcSysModel.MyConfigVbus.LvdDisconnectVoltage.ToString("F2",StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetLvdDisconnectVoltage(string value)
        {
            // The field is passed by ref together with the Vbus min and max models, so the parse
            // helper can bound and store the value in one step. TrySet maps the helper's outcome
            // to the returned code.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigVbus.LvdDisconnectVoltage, DcSysModel.MyConfigVbusMin.LvdDisconnectVoltage, DcSysModel.MyConfigVbusMax.LvdDisconnectVoltage));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLvdDisconnectDelay()
        {
            // The delay is a whole number of seconds, so it is formatted without a fixed decimal
            // count.
            return DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds.ToString(StringMgr.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetLvdDisconnectDelay(string value)
        {
            // Integer counterpart of the voltage setter, bounded by the LvdDisconnectDelaySeconds
            // entries of the Vbus min and max models.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds, DcSysModel.MyConfigVbusMin.LvdDisconnectDelaySeconds, DcSysModel.MyConfigVbusMax.LvdDisconnectDelaySeconds));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryType()
        {
            // The enum is turned into a shared string pointer first, and that pointer's text is
            // returned.
            return SomeEnum.BatteryTypeToStrPtr(DcSysModel.MyBatteryType).ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetBatteryType(string value)
        {
            // Matching uses string equality, so it is exact and case-sensitive. Only the two known
            // battery names are accepted.
            if (value == CStrDcSys.LeadAcid.Str)
            {
                DcSysModel.MyBatteryType = DcSystemModel.BatteryType.LeadAcid;
                // Switching to lead acid tears down the NiMh link only if one exists, so repeating
                // LeadAcid is harmless. Nulling the field afterwards lets a later NiMh selection
                // build a fresh link.
                if (_linkableNiMh != null)
                {
                    _linkableNiMh.UnlinkWithEquipment(false);
                    _linkableNiMh = null;
                    _edNimhBatteryMode.Disabled = true;
                }
                return SetValueCode.Ok;
            }
            if (value == CStrDcSys.NiMh.Str)
            {
                DcSysModel.MyBatteryType = DcSystemModel.BatteryType.NiMh;
                // A link is created only when none exists, so setting NiMh twice does not build a
                // second LinkableNiMh or link the equipment again. The battery type is still
                // written on every call.
                if (_linkableNiMh == null)
                {
                    _linkableNiMh = new LinkableNiMh(this);

                    // The collection returned by InitAndGetCollection is linked to BindedEqu
                    // immediately. The NiMh mode editor is enabled only after the link exists.
                    _linkableNiMh.InitAndGetCollection(null, 0u, 220u, 44u).LinkWithEquipment(BindedEqu);
                    _edNimhBatteryMode.Disabled = false;
                }
                return SetValueCode.Ok;
            }
            // Any other text leaves the battery type and the NiMh link untouched.
            return SetValueCode.BadArgument;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetRectifierModelConfig()
        {
            return RectifierModelDefinedConfig;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetRectifierModelConfig(string value)
        {
            // "AUTO" is stored as "AUTODETECT", so the getter reports a single spelling for
            // automatic detection.
            if (value == "AUTODETECT" || value == "AUTO")
            {
                RectifierModelDefinedConfig = "AUTODETECT";
                return SetValueCode.Ok;
            }
            // Input is matched by ordinal substring search, not equality, and the first model in
            // the collection's enumeration order whose Name occurs anywhere in the value wins. For
            // example, with a model named M1, both "M1" and "type M1 v2" store "M1".
            foreach (var t in RectifierModel.ListOfRectifierModels.Values)
            {
                if (value.IndexOf(t.Name, StringComparison.Ordinal) != -1)
                {
                    RectifierModelDefinedConfig = t.Name;
                    return SetValueCode.Ok;
                }
            }
            // When no model name occurs in the value, the stored config is left as it was.
            return SetValueCode.BadArgument;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetForcedRectifierIds(string value)
        {
            // The result is Ok whatever the string contains, because
            // ListForcedRectifierIdFromString reports nothing back here.
            ListForcedRectifierIdFromString(value);

            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetRectifierNodeIdRange()
        {
            // Produces "first-last". For example, FirstRectNodeId 10 and LastRectNodeId 20 give
            // "10-20", the same dash-separated form the setter receives.
            return MyDcSystem.FirstRectNodeId.ToString(StringMgr.TheCultureInfo) + "-" + MyDcSystem.LastRectNodeId.ToString(StringMgr.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetRectifierNodeIdRange(string value)
        {
            // The parse helper's bool is the only failure signal. True maps to Ok and false to
            // BadArgument.
            return SetRectifierNodeIdRangeFromString(value) ? SetValueCode.Ok : SetValueCode.BadArgument;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDeclaredRectifiers()
        {
            return UintListToString(ListRectifierDeclared);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDeclaredRectifiers(string value)
        {
            // The declared list is replaced as a whole by the list built from the string rather
            // than merged with the old one, and the result is always Ok.
            ListRectifierDeclared = UpdateListFromString(value);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryChargeLimit1()
        {
            // String 1's charge limit uses one decimal while strings 2 and 3 use two, so 0.14
            // reads "0.1" here but "0.14" for the others.
            return DcSysModel.MyConfigBattery.ChLim1.ToString("F1", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetBatteryChargeLimit1(string value)
        {
            // While predefined battery configurations are active, the value is not parsed and the
            // field is untouched. CommandCanceled is returned instead.
            return !TheBatteryPredefinedConfigurations.IsInPredefinedMode ? ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBattery.ChLim1, DcSysModel.MyConfigBatteryMin.ChLim1, DcSysModel.MyConfigBatteryMax.ChLim1)) : SetValueCode.CommandCanceled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryCapacity1()
        {
            return DcSysModel.MyConfigBattery.Capacity.ToString(StringMgr.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetBatteryCapacity1(string value)
        {
            // Same predefined-mode gate as charge limit 1. Only string 1's capacity and charge
            // limit are gated in this way.
            return !TheBatteryPredefinedConfigurations.IsInPredefinedMode ? ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBattery.Capacity, DcSysModel.MyConfigBatteryMin.Capacity, DcSysModel.MyConfigBatteryMax.Capacity)) : SetValueCode.CommandCanceled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberOfBatteryStrings()
        {
            return MyBattery.NumberOfString.ToString(StringMgr.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetNumberOfBatteryStrings(string value)
        {
            // The accepted count depends on the MCU model. MCU300Vdc accepts 0 to 2 strings, every
            // other model accepts 1 to 3.
            if (McuModel != PellaNors.MCU300Vdc)
                return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref MyBattery.NumberOfString, 1, 3));
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref MyBattery.NumberOfString, 0, 2));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetShunt1Rating()
        {
            return DcSysModel.MyConfigBattery.ShuntRatingAt60Mv.ToString(StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetShunt1Rating(string value)
        {
            // The shunt rating is bounded by the battery min and max models' ShuntRatingAt60Mv
            // entries.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBattery.ShuntRatingAt60Mv, DcSysModel.MyConfigBatteryMin.ShuntRatingAt60Mv, DcSysModel.MyConfigBatteryMax.ShuntRatingAt60Mv));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryChargeLimit2()
        {
            return DcSysModel.MyConfigBattery.ChLim2.ToString("F2", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetBatteryChargeLimit2(string value)
        {
            // String 2's charge limit is bounded by the ChLim1 entries of the battery min and max
            // models, so all three strings share one range.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBattery.ChLim2, DcSysModel.MyConfigBatteryMin.ChLim1, DcSysModel.MyConfigBatteryMax.ChLim1));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryCapacity2()
        {
            return DcSysModel.MyConfigBattery.Capacity2.ToString(StringMgr.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetBatteryCapacity2(string value)
        {
            // String 2's capacity reuses the Capacity bounds of string 1. Unlike string 1, it is
            // not refused in predefined mode.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBattery.Capacity2, DcSysModel.MyConfigBatteryMin.Capacity, DcSysModel.MyConfigBatteryMax.Capacity));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetShunt2Rating()
        {
            return DcSysModel.MyConfigBattery.Shunt2RatingAt60Mv.ToString(StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetShunt2Rating(string value)
        {
            // Shunt 2 shares shunt 1's ShuntRatingAt60Mv range.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBattery.Shunt2RatingAt60Mv, DcSysModel.MyConfigBatteryMin.ShuntRatingAt60Mv, DcSysModel.MyConfigBatteryMax.ShuntRatingAt60Mv));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryChargeLimit3()
        {
            return DcSysModel.MyConfigBattery.ChLim3.ToString("F2", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetBatteryChargeLimit3(string value)
        {
            // String 3 follows string 2: ChLim1 bounds and no predefined-mode check.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBattery.ChLim3, DcSysModel.MyConfigBatteryMin.ChLim1, DcSysModel.MyConfigBatteryMax.ChLim1));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBatteryCapacity3()
        {
            return DcSysModel.MyConfigBattery.Capacity3.ToString(StringMgr.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetBatteryCapacity3(string value)
        {
            // Capacity 3 is bounded by the same Capacity min and max as the other strings.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBattery.Capacity3, DcSysModel.MyConfigBatteryMin.Capacity, DcSysModel.MyConfigBatteryMax.Capacity));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetShunt3Rating()
        {
            return DcSysModel.MyConfigBattery.Shunt3RatingAt60Mv.ToString(StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetShunt3Rating(string value)
        {
            // Shunt 3 is again bounded by ShuntRatingAt60Mv of the min and max models.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBattery.Shunt3RatingAt60Mv, DcSysModel.MyConfigBatteryMin.ShuntRatingAt60Mv, DcSysModel.MyConfigBatteryMax.ShuntRatingAt60Mv));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetEnableAutoEqualize()
        {
            // Boolean.ToString ignores the format provider, so this always yields "True" or
            // "False".
            return DcSysModel.MyConfigBoost.EnableAutoEqualize.ToString(StringMgr.TheCultureInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetEnableAutoEqualize(string value)
        {
            // Booleans carry no bounds, so the helper receives only the text and the field.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteBoolean(value, ref DcSysModel.MyConfigBoost.EnableAutoEqualize));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBoostArmingLowVoltage()
        {
            return DcSysModel.MyConfigBoost.ArmingLowVoltage.ToString("F2", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetBoostArmingLowVoltage(string value)
        {
            // Boost settings follow the same pattern, drawing their limits from the
            // MyConfigBoostMin and MyConfigBoostMax models.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBoost.ArmingLowVoltage, DcSysModel.MyConfigBoostMin.ArmingLowVoltage, DcSysModel.MyConfigBoostMax.ArmingLowVoltage));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetEqualizeVoltage()
        {
            return DcSysModel.MyConfigBoost.EqualizeVoltage.ToString("F2", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetEqualizeVoltage(string value)
        {
            // Written only when the parsed value lies within the EqualizeVoltage entries of the
            // boost min and max models.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBoost.EqualizeVoltage, DcSysModel.MyConfigBoostMin.EqualizeVoltage, DcSysModel.MyConfigBoostMax.EqualizeVoltage));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTerminationCurrentThreshold()
        {
            return DcSysModel.MyConfigBoost.TerminationCurrentThreshold.ToString("F2", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetTerminationCurrentThreshold(string value)
        {
            // Bounded by the TerminationCurrentThreshold entries of the boost min and max models.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref DcSysModel.MyConfigBoost.TerminationCurrentThreshold, DcSysModel.MyConfigBoostMin.TerminationCurrentThreshold, DcSysModel.MyConfigBoostMax.TerminationCurrentThreshold));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTerminationTime()
        {
            // TerminationTime is written through the UInt helper, so it is formatted as an integer
            // with no decimals.
            return DcSysModel.MyConfigBoost.TerminationTime.ToString(StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetTerminationTime(string value)
        {
            // Integer parse of the termination time, bounded by the boost min and max models.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref DcSysModel.MyConfigBoost.TerminationTime, DcSysModel.MyConfigBoostMin.TerminationTime, DcSysModel.MyConfigBoostMax.TerminationTime));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDeclaredRescueBranchRectifiers()
        {
            // Uses the same list-to-text conversion as the main declared rectifier list, so both
            // read back in one format.
            return UintListToString(ListRectifierRescueBranchDeclared);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDeclaredRescueBranchRectifiers(string value)
        {
            // Same wholesale replacement as SetDeclaredRectifiers, applied to the rescue-branch
            // list.
            ListRectifierRescueBranchDeclared = UpdateListFromString(value);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput1Name()
        {
            // The digital input accessors map inputs 1 to 11 onto the fields Ea25 through Ea35 in
            // order, each exposing its name pointer's text.
            return Ea25DigitalInput1.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput1Name(string value)
        {
            // GetUpdatedIfDifferent is given the current pointer along with the new text, and its
            // return value becomes the new NamePtr. Renaming always reports Ok.
            Ea25DigitalInput1.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea25DigitalInput1.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput2Name()
        {
            return Ea26DigitalInput2.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput2Name(string value)
        {
            // Same rename pattern for input 2.
            Ea26DigitalInput2.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea26DigitalInput2.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput3Name()
        {
            return Ea27DigitalInput3.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput3Name(string value)
        {
            // Same rename pattern for input 3.
            Ea27DigitalInput3.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea27DigitalInput3.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput4Name()
        {
            return Ea28DigitalInput4.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput4Name(string value)
        {
            // Same rename pattern for input 4.
            Ea28DigitalInput4.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea28DigitalInput4.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput5Name()
        {
            return Ea29DigitalInput5.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput5Name(string value)
        {
            // Same rename pattern for input 5.
            Ea29DigitalInput5.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea29DigitalInput5.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput6Name()
        {
            return Ea30DigitalInput6.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput6Name(string value)
        {
            // Same rename pattern for input 6.
            Ea30DigitalInput6.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea30DigitalInput6.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput7Name()
        {
            return Ea31DigitalInput7.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput7Name(string value)
        {
            // Same rename pattern for input 7.
            Ea31DigitalInput7.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea31DigitalInput7.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput8Name()
        {
            return Ea32DigitalInput8.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput8Name(string value)
        {
            // Same rename pattern for input 8.
            Ea32DigitalInput8.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea32DigitalInput8.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput9Name()
        {
            return Ea33DigitalInput9.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput9Name(string value)
        {
            // Same rename pattern for input 9.
            Ea33DigitalInput9.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea33DigitalInput9.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput10Name()
        {
            return Ea34DigitalInput10.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput10Name(string value)
        {
            // Same rename pattern for input 10.
            Ea34DigitalInput10.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea34DigitalInput10.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput11Name()
        {
            return Ea35DigitalInput11.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetDigitalInput11Name(string value)
        {
            // Same rename pattern for input 11.
            Ea35DigitalInput11.NamePtr =
                StrPtr.GetUpdatedIfDifferent(value, Ea35DigitalInput11.NamePtr);
            return SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAmbientTemperatureLow()
        {
            // Ambient temperature limits are stored in fields of this class rather than in
            // DcSysModel.
            return _temperatureAmbientConfLow.ToString("F2", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetAmbientTemperatureLow(string value)
        {
            // The low limit has fixed literal bounds of -50 to 20. These bounds are not taken from
            // a min or max model.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref _temperatureAmbientConfLow, -50.0f, 20.0f));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAmbientTemperatureHigh()
        {
            return _temperatureAmbientConfHigh.ToString("F2", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode SetAmbientTemperatureHigh(string value)
        {
            // The high limit accepts 5 to 100, which overlaps the low limit's range between 5 and
            // 20. Neither setter compares the two limits with each other.
            return ProxyEquipment.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref _temperatureAmbientConfHigh, 5.0f, 100.0f));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAmbientTemperatureHysteresis()
        {
            // The hysteresis is formatted with two decimals like the other ambient values.
            return _temperatureAmbientConfHysteresis.ToString("F2", StringMgr.TheNumberFormat);
        }
    }
}
