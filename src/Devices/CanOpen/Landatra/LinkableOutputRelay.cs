/*
 * Drives one relay output from either a boolean expression or an LVD setting, and exposes it
 * through data, config and control elements. EnabledConditionWithPulse computes the enabled state
 * each time it is read. It applies any pending pulse by inverting that state and decrementing
 * CounterPulse, then caches the result. StateIsEnergized only reads that cache, flipping it when
 * EnergizedByDefault is set, so it reflects the most recent getter call. The boolean-condition
 * config switches between expression mode and LVD mode and notifies a DcSystem owner when an LVD
 * is added or removed. The pulse control loads CounterPulse from a seconds value.
 */
#region Using directives

using System;

using ZalmeMex.Features.Strings;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Elements;
using static ZalmeMex.Entry.EntryDelegates;

#endregion

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public class LinkableOutputRelay : LinkableCollectionWithDifferentStartId
    {
        /// <summary>
        /// When non-null, the relay follows this LVD setting and the expression is not evaluated;
        /// null means expression mode.
        /// </summary>
        public LvdInfo MyLvdInfo = null;

        //-------------------------------------------------------------------------------------------
        // UI members.
        //-------------------------------------------------------------------------------------------
        public uint Id; // Digital Output #1 to #32.
        /// <summary>
        /// Number of remaining reads of EnabledConditionWithPulse during which the output is
        /// inverted. LVD latch handling sets it to 5, and the pulse control sets it to the
        /// requested value.
        /// </summary>
        public uint CounterPulse;
        public bool EnergizedByDefault; // The relay is energized when boolean condition is true.
        public bool LinkedAlarmIsEnabled; // The enable state set to true when the additional alarm is enabled.
        /// <summary>
        /// Evaluated only in expression mode; InitWithoutIdShifts creates it with the text "False".
        /// </summary>
        public ExpressionEvalEqu ExpressionEnabled;

        //-------------------------------------------------------------------------------------------
        // Member variables and their local reference.
        //-------------------------------------------------------------------------------------------
        private readonly Equipment _equ;
        /// <summary>
        /// Last value computed by EnabledConditionWithPulse. StateIsEnergized reads this cache, so
        /// reading the state does not use up a pulse step.
        /// </summary>
        private bool _enabledConditionWithPulseCache = false;
        /// <summary>
        /// Kept as a field so the getter and the setter lambda can check whether the element has an
        /// equipment yet.
        /// </summary>
        private ElementConfig _ecCondition;
        private ElementControl _ecoGeneratePulseForXSecondsOnDryAlarm;
        /// <summary>
        /// Shared entry holding 5, passed as the last argument of the pulse control element.
        /// </summary>
        private static readonly EntUInt Ent5 = new EntUInt(5);

        //-------------------------------------------------------------------------------------------
        // The enabled condition is true when the boolean condition is enable, additional alarm generation is enabled or if a pulse is generated.
        //-------------------------------------------------------------------------------------------
        public bool EnabledConditionWithPulse
        {
            get
            {
                // Until the condition element has an equipment, the relay reports false without
                // updating the cache or decrementing CounterPulse.
                if (_ecCondition.Equip == null)
                    return false;

                bool enabled = false;
                if (MyLvdInfo == null)
                {
                    enabled = ExpressionEnabled.GetBoolFromEval();
                }
                else
                {
                    switch (MyLvdInfo.MyLvdType)
                    {
                        case LvdInfo.LvdType.Std:
                            // Std LVD: the relay is enabled while the LVD must not be in the open
                            // state.
                            enabled = (MyLvdInfo.MustBeInOpenState == false);
                            break;
                        case LvdInfo.LvdType.LatchOpen:
                            // A latched LVD sets no enabled state of its own. When it must open, it
                            // starts a 5-cycle inverted pulse and clears the change flag so the
                            // pulse starts only once.
                            if (MyLvdInfo.MustBeInOpenState == true && MyLvdInfo.MustBeEnabledHasChanged == true)
                            {
                                // Clearing the change flag makes the 5-read pulse start once per
                                // change, not on every read while the LVD must stay open.
                                MyLvdInfo.MustBeEnabledHasChanged = false;
                                CounterPulse = 5;
                            }
                            break;
                        case LvdInfo.LvdType.LatchClose:
                            // LinkableLvd drives a latch close contact inverted: it is in the open state when
                            // the LVD must close, so the close coil pulses then.
                            if (MyLvdInfo.MustBeInOpenState == true && MyLvdInfo.MustBeEnabledHasChanged == true)
                            {
                                MyLvdInfo.MustBeEnabledHasChanged = false;
                                CounterPulse = 5;
                            }
                            break;
                    }


                }

                // An enabled linked alarm forces enabled before the pulse step, so a pending pulse
                // still inverts it.
                if (LinkedAlarmIsEnabled == true) enabled = true;

                if (CounterPulse > 0)
                {
                    // Example: enabled is false and CounterPulse is 2. The first read returns true
                    // and leaves 1, the second returns true and leaves 0, and the third returns
                    // false.
                    CounterPulse--;
                    enabled = !enabled;
                }

                _enabledConditionWithPulseCache = enabled;
                return _enabledConditionWithPulseCache;
            }
        }

        //-------------------------------------------------------------------------------------------
        // The actual state of the digital output. The state is set when the boolean expression is true.
        //-------------------------------------------------------------------------------------------
        public bool StateIsEnergized
        {
            get
            {
                // Example: with EnergizedByDefault true and a cached false, the relay reports
                // energized. The cache changes only when EnabledConditionWithPulse is read.
                return EnergizedByDefault
                           ? !_enabledConditionWithPulseCache
                           : _enabledConditionWithPulseCache;
            }
        }

        //-------------------------------------------------------------------------------------------
        // Method to convert relay state into integer.
        //-------------------------------------------------------------------------------------------
        private int GetRelayStateInt(bool state)
        {
            if (state == true)
                return 1;

            return 0;
        }

        //-------------------------------------------------------------------------------------------
        // Elements initialization.
        //-------------------------------------------------------------------------------------------
        protected override void InitWithoutIdShifts()
        {
            // Create Element's digital output state.
            ElementData elt0 = new ElementData(this,
                                               0,
                                               CStrGeneric.State.StrPtr,
                                               Group,
                                               Subgroup,
                                               Unit.None,
                                               () => StateIsEnergized
                                                         ? CStrGeneric.Energized.Str
                                                         : CStrGeneric.Deenergized.Str,
                                               () => GetRelayStateInt(StateIsEnergized),
                                               RecordMode.DisabledByDefault,
                                               "Actual state of the Relay");
            // The state element shows Energized or Deenergized text and the value 1 or 0, both
            // from StateIsEnergized. Recording is disabled by default.
            elt0.SetAllowRenaming();
            ExpressionEnabled = new ExpressionEvalEqu(_equ, "False");

            // Reading this element returns the expression text in expression mode, or the LVD's
            // configuration string in LVD mode.
            _ecCondition = new ElementConfig(this,
                                             0,
                                             CStrGeneric.BooleanExpression.StrPtr,
                                             Group,
                                             Subgroup,
                                             Unit.None,
                                             () =>
                                             {
                                                 return MyLvdInfo == null ? ExpressionEnabled.Expression
                                                            : MyLvdInfo.GetStringConfig();
                                             },
                                             value =>
                                             {
                                                 // Any value starting with "0b" is refused outright,
                                                 // before the equipment check.
                                                 if (value.StartsWith("0b"))
                                                     return SomeEnum.SetValueCode.CommandCanceled;

                                                 // Without an equipment, every other value falls
                                                 // through to CommandCanceled.
                                                 if (_ecCondition.Equip != null)
                                                 {
                                                     if (value.StartsWith("LVD("))
                                                     {
                                                         // LVD(...) text is parsed into a new LvdInfo. If
                                                         // parsing yields null, the code falls through to
                                                         // CommandCanceled and the current mode is kept.
                                                         LvdInfo newInfo = LvdInfo.GetFromStringConfig(value);
                                                         if (newInfo != null)
                                                         {
                                                             MyLvdInfo = newInfo;
                                                             ExpressionEnabled.PrepareExpressionEval("False");

                                                             // Only a DcSystem owner is told of the new LVD;
                                                             // other equipment types get no notification.
                                                             if (_equ is DcSystem)
                                                                 ((DcSystem)_equ).NotifyNewLvd(MyLvdInfo);

                                                             return SomeEnum.SetValueCode.Ok;
                                                         }
                                                     }
                                                     else
                                                     {//Not a LVD.
                                                         // Leaving LVD mode: the DcSystem owner is told of
                                                         // the removal before MyLvdInfo is cleared. The
                                                         // return code is whatever preparing the new
                                                         // expression reports.
                                                         if (MyLvdInfo != null)
                                                         {
                                                             if (_equ is DcSystem)
                                                                 ((DcSystem)_equ).NotifyLvdRemoval(MyLvdInfo);
                                                             MyLvdInfo = null;
                                                         }

                                                         return
                                                             ExpressionEnabled.PrepareExpressionEval(value);
                                                     }
                                                 }

                                                 return SomeEnum.SetValueCode.CommandCanceled;
                                             },
                                             string.Format("Relay {0} Boolean Condition", Id),
                                             "(" + ExpressionEnabled.Expression + ")");
            ElementConfig elt3 = new ElementConfig(this,
                                                   1,
                                                   CStrGeneric.DefaultState.StrPtr,
                                                   Group,
                                                   Subgroup,
                                                   Unit.None,
                                                   () => EnergizedByDefault ? "Energized" : "De-energized",
                                                   value =>
                                                   {
                                                       // Matching ignores case, so "ENERGIZED" or
                                                       // "De-Energized" are accepted; any other text
                                                       // returns BadArgument.
                                                       switch (value.ToLower())
                                                       {
                                                           case "energized":
                                                               EnergizedByDefault = true;
                                                               break;
                                                           case "de-energized":
                                                               EnergizedByDefault = false;
                                                               break;
                                                           default:
                                                               return SomeEnum.SetValueCode.BadArgument;
                                                       }

                                                       return SomeEnum.SetValueCode.Ok;
                                                   },
                                                   string.Format("Relay {0} Normal State", Id),
                                                   "(Energized / De-energized)")
                              {
                                  GetArrayOfChoices = ArraysOfChoices.EnergizedDeEnergiezed
                              };

            // Each read of EnabledConditionWithPulse uses up one count of the value stored here.
            _ecoGeneratePulseForXSecondsOnDryAlarm = ElementControl(0, CStrGeneric.InvertStateForXSeconds, Group, Subgroup,
                                                                    value =>
                                                                    {
                                                                        try
                                                                        {
                                                                            uint seconds = 0;
                                                                            //We limit it to 1 hour.
                                                                            if (
                                                                                !
                                                                                 SomeFunctions.TryParseAndWriteUInt(
                                                                                     value, ref seconds, 0, 3600))
                                                                                return
                                                                                    SomeEnum.SetValueCode.
                                                                                        InvalidData;

                                                                            // The parse allows 0 to 3600. A value of 0 is
                                                                            // accepted and cancels any pending pulse, including
                                                                            // one started by LVD latch handling.
                                                                            CounterPulse = (uint)seconds;
                                                                            return SomeEnum.SetValueCode.
                                                                                       CommandExecuting;
                                                                        }
                                                                        catch { }

                                                                        // Reached only when the parse throws, since the
                                                                        // exception is swallowed by the empty catch.
                                                                        return SomeEnum.SetValueCode.BadArgument;
                                                                    },
                                                                    "Generate Pulse on relay", Ent5);
        }
    }
}
