/*
 * Exposes the car DC system's settings and one-shot operations as text get and set handlers.
 * Getters format stored values: floats with two decimals through the shared number format,
 * integers through the shared culture. Setters parse the text into fields of _sysModel, private
 * fields or MyDcSystem, passing them by ref with min and max bounds, and most hand the helper's
 * bool to TrySet, which yields the SetValueCode reply. Action setters are gated by ApplicationOk
 * and ignore their argument. Several handlers depend on MyNodeMcuMaster being present.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Helpers;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        #region Commands

        /// <summary>
        /// Parses the text as an unsigned integer straight into the boost TerminationTime, bounded
        /// by the matching fields of the boost min and max structs. The helper's bool is turned
        /// into the reply code by TrySet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTerminationTime(string value)
        {
            return TrySet(value.TryParseAndWriteUInt(ref _sysModel.MyConfigBoost.TerminationTime, _sysModel.MyConfigBoostMin.TerminationTime, _sysModel.MyConfigBoostMax.TerminationTime));
        }

        /// <summary>
        /// Serialises ListRectifierRescueBranchDeclared through UintListToString. The setter below
        /// is the reverse path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDeclaredRescueBranchRectifiers()
        {
            return UintListToString(ListRectifierRescueBranchDeclared);
        }

        /// <summary>
        /// UpdateListFromString rewrites the declared list in place through the ref argument. The
        /// reply is Ok for any text, so no content check is made here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDeclaredRescueBranchRectifiers(string value)
        {
            UpdateListFromString(value, ref ListRectifierRescueBranchDeclared);
            return SomeEnum.SetValueCode.Ok;
        }

        /// <summary>
        /// Maps the stored enum to its string pointer and returns that pointer's text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTestType()
        {

            return SomeEnum.BatteryTestTypeToStrPtr(_sysModel.MyConfigTestBat.TestType).ToString();
        }

        /// <summary>
        /// Accepts only two texts, compared with string ==, which is ordinal and case-sensitive. A
        /// value that differs only in case falls through to BadArgument, and TestType keeps its
        /// previous value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTestType(string value)
        {
            if (value == CStr.DcSyst.BatteryTestTypeCapacity.Str)
            {
                _sysModel.MyConfigTestBat.TestType = SomeEnum.BatteryTestType.Capacity;
                return SomeEnum.SetValueCode.Ok;
            }

            if (value == CStr.DcSyst.BatteryTestTypeTime.Str)
            {
                _sysModel.MyConfigTestBat.TestType = SomeEnum.BatteryTestType.Time;
                return SomeEnum.SetValueCode.Ok;
            }

            return SomeEnum.SetValueCode.BadArgument;
        }

        /// <summary>
        /// Two decimal places, so a stored 48.5 is returned as 48.50 with the separator taken from
        /// the shared number format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTestEndVoltage()
        {
            return _sysModel.MyConfigTestBat.EndVoltage.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// The lower bound is the larger of the configured test minimum and the LVD disconnect
        /// voltage, so the test end voltage can't be set below the disconnect threshold. For
        /// example, with a minimum of 40.0 and an LVD voltage of 43.2, the lower bound passed is
        /// 43.2, so 42.0 lies outside the range. The upper bound is the test maximum alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTestEndVoltage(string value)
        {

            return TrySet(value.TryParseAndWriteFloat(ref _sysModel.MyConfigTestBat.EndVoltage, Math.Max(_sysModel.MyConfigTestBatMin.EndVoltage, _sysModel.MyConfigVbus.LVDDisconnectVoltage), _sysModel.MyConfigTestBatMax.EndVoltage));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTestDischargeRatioCapacity()
        {
            return _sysModel.MyConfigTestBat.DischargeRatioCapacity.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// Bounds come from the same field in the test min and max structs, so changing those
        /// structs moves the accepted range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTestDischargeRatioCapacity(string value)
        {
            return TrySet(
                value.TryParseAndWriteFloat(ref _sysModel.MyConfigTestBat.DischargeRatioCapacity,
                    _sysModel.MyConfigTestBatMin.DischargeRatioCapacity,
                    _sysModel.MyConfigTestBatMax.DischargeRatioCapacity));
        }

        /// <summary>
        /// An integer value, formatted with the shared culture and no format string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTestDaysPeriod()
        {
            return _sysModel.MyConfigTestBat.DaysPeriod.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Parsed as an unsigned integer, so negative or fractional text can't be a valid period.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTestDaysPeriod(string value)
        {
            return TrySet(
                value.TryParseAndWriteUInt(ref _sysModel.MyConfigTestBat.DaysPeriod,
                    _sysModel.MyConfigTestBatMin.DaysPeriod, _sysModel.MyConfigTestBatMax.DaysPeriod));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTestDischargeCurrent()
        {
            return _sysModel.MyConfigTestBat.DischargeCurrent.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// Both discharge current fields use the same float parse-and-write pattern, each with its
        /// own min and max pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTestDischargeCurrent(string value)
        {
            return TrySet(
                value.TryParseAndWriteFloat(ref _sysModel.MyConfigTestBat.DischargeCurrent,
                    _sysModel.MyConfigTestBatMin.DischargeCurrent, _sysModel.MyConfigTestBatMax.DischargeCurrent));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTestDischargeCurrentMin()
        {
            return _sysModel.MyConfigTestBat.DischargeCurrentMin.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// DischargeCurrentMin is a configuration value with its own bounds in the min and max
        /// structs. It is not compared with DischargeCurrent here, so the two can be set in any
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTestDischargeCurrentMin(string value)
        {
            return TrySet(
                value.TryParseAndWriteFloat(ref _sysModel.MyConfigTestBat.DischargeCurrentMin,
                    _sysModel.MyConfigTestBatMin.DischargeCurrentMin,
                    _sysModel.MyConfigTestBatMax.DischargeCurrentMin));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTestTimeOutInMinutes()
        {
            return _sysModel.MyConfigTestBat.TimeOutInMinutes.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Timeout stored as whole minutes within the test min and max bounds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTestTimeOutInMinutes(string value)
        {
            return TrySet(
                value.TryParseAndWriteUInt(ref _sysModel.MyConfigTestBat.TimeOutInMinutes, _sysModel.MyConfigTestBatMin.TimeOutInMinutes, _sysModel.MyConfigTestBatMax.TimeOutInMinutes));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTestOnlyAfterNoAcFailMinutes()
        {
            return _sysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Unsigned minute count, bounded by the min and max structs, using the same TrySet path as
        /// the other test fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTestOnlyAfterNoAcFailMinutes(string value)
        {
            return TrySet(
                value.TryParseAndWriteUInt(ref _sysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes,
                    _sysModel.MyConfigTestBatMin.OnlyAfterNoACfailMinutes,
                    _sysModel.MyConfigTestBatMax.OnlyAfterNoACfailMinutes));
        }

        /// <summary>
        /// Returns the stored rule text exactly as it was kept by SetCronRule.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTestCronRule()
        {
            return _sysModel.MyConfigTestBat.CronRule;
        }

        /// <summary>
        /// Validation is left to SetCronRule. A false result becomes InvalidData and true becomes
        /// Ok.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTestCronRule(string value)
        {
            return !_sysModel.MyConfigTestBat.SetCronRule(value)
                ? SomeEnum.SetValueCode.InvalidData
                : SomeEnum.SetValueCode.Ok;
        }

        /// <summary>
        /// Each digital input name getter returns the text of that input's NamePtr. Inputs 1 to 11
        /// map onto Ea25 to Ea35 in order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput1Name()
        {
            return Ea25DigitalInput1.NamePtr.Str;
        }

        /// <summary>
        /// Replaces NamePtr with the pointer returned by GetUpdatedIfDifferent, given the new text
        /// and the current pointer. The reply is always Ok, with no length or content check here.
        /// The handlers for inputs 2 to 11 repeat this pattern on their own element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput1Name(string value)
        {
            Ea25DigitalInput1.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea25DigitalInput1.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput2Name()
        {
            return Ea26DigitalInput2.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput2Name(string value)
        {
            // Input 2 maps to Ea26. The numbering offset of 24 holds through input 11 on Ea35.
            Ea26DigitalInput2.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea26DigitalInput2.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput3Name()
        {
            return Ea27DigitalInput3.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput3Name(string value)
        {
            Ea27DigitalInput3.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea27DigitalInput3.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput4Name()
        {
            return Ea28DigitalInput4.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput4Name(string value)
        {
            Ea28DigitalInput4.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea28DigitalInput4.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput5Name()
        {
            return Ea29DigitalInput5.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput5Name(string value)
        {
            Ea29DigitalInput5.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea29DigitalInput5.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput6Name()
        {
            return Ea30DigitalInput6.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput6Name(string value)
        {
            Ea30DigitalInput6.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea30DigitalInput6.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput7Name()
        {
            return Ea31DigitalInput7.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput7Name(string value)
        {
            Ea31DigitalInput7.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea31DigitalInput7.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput8Name()
        {
            return Ea32DigitalInput8.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput8Name(string value)
        {
            Ea32DigitalInput8.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea32DigitalInput8.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput9Name()
        {
            return Ea33DigitalInput9.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput9Name(string value)
        {
            Ea33DigitalInput9.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea33DigitalInput9.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput10Name()
        {
            return Ea34DigitalInput10.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput10Name(string value)
        {
            Ea34DigitalInput10.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea34DigitalInput10.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigitalInput11Name()
        {
            return Ea35DigitalInput11.NamePtr.Str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetDigitalInput11Name(string value)
        {
            Ea35DigitalInput11.NamePtr = StrPtr.GetUpdatedIfDifferent(value, Ea35DigitalInput11.NamePtr);
            return SomeEnum.SetValueCode.Ok;
        }

        /// <summary>
        /// Reads the private ambient low limit field rather than a _sysModel struct.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAmbientTemperatureLow()
        {
            return _temperatureAmbientConfLow.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// Low limit bounds are the literals -50 and 20 rather than min and max structs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetAmbientTemperatureLow(string value)
        {
            return TrySet(value.TryParseAndWriteFloat(ref _temperatureAmbientConfLow, -50, 20));
        }

        /// <summary>
        /// The high limit has a range of 5 to 100, which overlaps the low limit's range of -50 to
        /// 20 between 5 and 20. Neither setter checks the two limits against each other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAmbientTemperatureHigh()
        {
            return _temperatureAmbientConfHigh.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetAmbientTemperatureHigh(string value)
        {
            // Text that fails or falls outside 5..100 leaves the high limit unchanged and is
            // reported through TrySet.
            return TrySet(value.TryParseAndWriteFloat(ref _temperatureAmbientConfHigh, 5, 100));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAmbientTemperatureHysteresis()
        {
            return _temperatureAmbientConfHysteresis.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// The hysteresis setter keeps the Set prefix with TemperatureAmbientConf, while its getter
        /// is named GetAmbientTemperatureHysteresis, so lookups by name must use each exact name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTemperatureAmbientConfHysteresis(string value)
        {
            // Hysteresis accepted in 0..10; a failed parse is reported through TrySet.
            return TrySet(value.TryParseAndWriteFloat(ref _temperatureAmbientConfHysteresis, 0, 10)); 
        }

        /// <summary>
        /// Humidity values are returned with two decimals, like the temperature limits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMaxHumidity()
        {
            return _maxHumidity.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// Unlike the setters above, the parse helper's bool isn't passed to TrySet, so the reply
        /// is Ok whatever the text. Whether _maxHumidity changes is decided inside the helper
        /// alone, with bounds 0 and 100.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetMaxHumidity(string value)
        {
            value.TryParseAndWriteFloat(ref _maxHumidity, 0, 100);
            return SomeEnum.SetValueCode.Ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMinHumidity()
        {
            return _minHumidity.ToString("F2", CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// Same pattern as the maximum, with bounds 0 and 100 and an Ok reply for any input.
        /// Minimum and maximum are not compared with each other here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetMinHumidity(string value)
        {
            value.TryParseAndWriteFloat(ref _minHumidity, 0, 100);
            return SomeEnum.SetValueCode.Ok;
        }

        /// <summary>
        /// Reads the per-rectifier event table length from MyDcSystem, formatted with the shared
        /// culture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTableEventMaxLengthByRectifier()
        {
            return MyDcSystem.TableEventMaxLengthByRectifier.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// The length is bounded to 10 through 1000. CleanRectifierEvents runs after the parse
        /// whether or not it succeeded, and the reply is Ok either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetTableEventMaxLengthByRectifier(string value)
        {
            value.TryParseAndWriteUInt(ref MyDcSystem.TableEventMaxLengthByRectifier, 10, 1000);
            // We clean the array if the length is lower
            MyDcSystem.CleanRectifierEvents();
            return SomeEnum.SetValueCode.Ok;
        }


        /// <summary>
        /// The command pattern used by the following handlers ignores the argument text. If
        /// ApplicationOk is false, the reply is CommandCanceled and nothing runs. Otherwise the
        /// command method runs and the reply is CommandExecuted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetBackToFloat(string value)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            CmdBackToFloat();
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Static and independent of instance state, returning a literal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetStringName1()
        {
            return "String 1";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetStringName2()
        {
            return "String 1";
        }

        /// <summary>
        /// Runs CmdStartBoost only when ApplicationOk holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetStartBoost(string value)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            CmdStartBoost();
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Sets ForceOpenLvd on the battery variables, then records a manual open request event on
        /// the DC system with id 0, Major severity and Information type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetOpenLvd(string value)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            TheBatteryVar.ForceOpenLvd = true;
            DCsyst.AddEvent(new ElementEvent(0, CStr.Event.ManualLVDOpenRequest, CStr.DcSyst.LVD, null, SomeEnum.SeverityType.Major, SomeEnum.EventType.Information));
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Clears ForceOpenLvd and records the cancel event. This runs even if no open was
        /// requested before, so the event log can hold a cancel with no matching request.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetRearmLvd(string value)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            TheBatteryVar.ForceOpenLvd = false;
            DCsyst.AddEvent(new ElementEvent(0, CStr.Event.ManualLVDOpenRequestCanceled, CStr.DcSyst.LVD, null, SomeEnum.SeverityType.Major, SomeEnum.EventType.Information));
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Runs the battery current offset correction once, gated by ApplicationOk.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetCorrectIbatOffset(string value)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            CmdCorrectIbatOffset();
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Runs the battery current integration reset, gated like the other commands.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetResetBatCurrentIntegration(string value)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            CmdResetBatCurrentIntegration();
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Same gate, then resets the stored state of the last battery test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetResetLastBatTestState(string value)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            CmdResetLastBatTestState();
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// There are three outcomes: CommandCanceled when ApplicationOk is false, CommandExecuted
        /// when CmdSaveConfig returns true, and CommandError when it returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetSaveConfig(string value)
        {

            return !ApplicationOk ? SomeEnum.SetValueCode.CommandCanceled :
                CmdSaveConfig() ? SomeEnum.SetValueCode.CommandExecuted : SomeEnum.SetValueCode.CommandError;
        }

        /// <summary>
        /// Writes a new soft specific id to the master node. It cancels when the application isn't
        /// ready or no node is attached. Text is accepted only in the range 0 to 100; anything else
        /// gives BadArgument. Any exception in the sequence is caught and also gives BadArgument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetSoftSpecificId(string value)
        {
            try
            {
                if (!ApplicationOk)
                {
                    return SomeEnum.SetValueCode.CommandCanceled;
                }
                uint theValue = 0;
                if (MyNodeMcuMaster == null)
                {
                    return SomeEnum.SetValueCode.CommandCanceled;
                }
                if (value.TryParseAndWriteUInt(ref theValue, 0, 100))
                {
                    // The access write comes before the id write, and the config save and the
                    // reboot flag follow. If an exception interrupts the sequence partway, the
                    // earlier writes are not undone.
                    MyNodeMcuMaster.CoSetFactoryAccess.Write(4660u);
                    MyNodeMcuMaster.CoConfSoftSpecificId.Write(theValue);
                    // The save result isn't checked, and the reboot flag is raised on the site
                    // proxy afterwards either way.
                    CmdSaveConfig();
                    CompasMonitoringGlobals.Site.ProxyS.MustReboot = true;
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.BadArgument;
            }
            catch
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSoftSpecificId()
        {
            // Returns "0" when no master node is attached, otherwise the node's current id in
            // invariant culture.
            return MyNodeMcuMaster != null ? MyNodeMcuMaster.CoConfSoftSpecificId.Value.ToString(CultureInfo.InvariantCulture) : "0";
        }

        /// <summary>
        /// The value is read with uint.Parse under the current culture. Null text, non-numeric
        /// text, a negative number or a value above uint.MaxValue throws. Those exceptions, and any
        /// thrown by CmdSetCounterDig4, are swallowed and reported as BadArgument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetCounterDig4(string value)
        {
            if (!ApplicationOk)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }
            try
            {
                uint localValue = uint.Parse(value);
                CmdSetCounterDig4(localValue);
                return SomeEnum.SetValueCode.CommandExecuted;
            }
            catch { }
            return SomeEnum.SetValueCode.BadArgument;

        }

        /// <summary>
        /// Returns an empty string when no master node is attached, unlike the soft id getter,
        /// which returns "0".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCounterDig4()
        {
            return MyNodeMcuMaster != null
                ?
                MyNodeMcuMaster.CoCounterDig4.Value.ToString(CompasStaticVars.TheCultureInfo)
                : "";
        }

        /// <summary>
        /// Text outside 0 to 3600, or text that doesn't parse, gives InvalidData. A valid value
        /// with no master node also gives InvalidData, and CounterRelayPulse1 is left unchanged. On
        /// success the value is stored and the reply is CommandExecuting rather than
        /// CommandExecuted. BadArgument comes only from a caught exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetCounterPulse1(string value)
        {
            try
            {
                if (!ApplicationOk)
                {
                    return SomeEnum.SetValueCode.CommandCanceled;
                }
                uint localValue = 0;
                if (value.TryParseAndWriteUInt(ref localValue, 0, 3600))
                {
                    if (MyNodeMcuMaster != null)
                    {
                        CounterRelayPulse1 = localValue;
                        return SomeEnum.SetValueCode.CommandExecuting;
                    }
                    else { return SomeEnum.SetValueCode.InvalidData; }
                }
                return SomeEnum.SetValueCode.InvalidData;
            }
            catch { }
            return SomeEnum.SetValueCode.BadArgument;
        }

        /// <summary>
        /// Static, returning a literal rather than reading CounterRelayPulse1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetCounterPulse1()
        {
            return "5";
        }

        #endregion
    }
}
