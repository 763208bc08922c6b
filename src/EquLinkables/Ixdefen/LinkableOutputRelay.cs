/*
 * Models an output relay as a collection of elements: a read-only state, a configurable boolean
 * condition backed by an expression, a configurable normal state, and a control that inverts the
 * relay for a number of counts. EnabledConditionWithPulse evaluates the expression and forces true
 * while LinkedAlarmIsEnabled is set. While CounterPulse is non-zero it also inverts the result,
 * consuming one count per read, and it stores the outcome in a cache. StateIsEnergized reports
 * only that cached outcome. InitWithoutIdShifts must run before the getter is read, because the
 * getter dereferences ecCondition.
 */
using System;
using ZalmeMex.Strings;
using ZalmeMex.Entry;

using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.ExpressionEvaluation;
using System.Runtime.CompilerServices;
using ZalmeMex.Collections;
using ZalmeMex.Features.Strings;
using ZalmeMex.EquipmentBase;

namespace ZalmeMex.EquLinkables.Ixdefen
{
    public class LinkableOutputRelay : LinkableCollectionWithDifferentStartId
    {
        public uint Id;
        private readonly Equipment _equ;

        /// <summary>
        /// Pending inversion count. The pulse control writes the parsed number here, and each read
        /// of EnabledConditionWithPulse consumes one count while the value is above 0.
        /// </summary>
        public uint CounterPulse;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableOutputRelay(Equipment equ, uint id, IStrPtr group)
            : base(group, StrPtrWithParams.New(CStr.CStrSensAct.RelayX, id))
        {
            _equ = equ;
            Id = id;
        }

        /// <summary>
        /// Last result of EnabledConditionWithPulse, and the only input StateIsEnergized uses; it
        /// stays false until the first read.
        /// </summary>
        private bool _enabledConditionWithPulseCache = false;

        public bool EnabledConditionWithPulse
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Without equipment on the condition element, the getter returns false and leaves
                // both the cache and CounterPulse untouched.
                if (ecCondition.Equip == null)
                    return false;

                bool enabledCondition = ExpressionEnabled.GetBoolFromEval();

                // A linked alarm overrides the expression result, but a pending pulse still
                // inverts the forced true.
                if (LinkedAlarmIsEnabled)
                {
                    enabledCondition = true;
                }

                // With CounterPulse = 3 and a true condition, the next three reads return false
                // and the fourth returns true, because each read decrements the counter once.
                if (CounterPulse > 0)
                {
                    CounterPulse--;
                    enabledCondition = !enabledCondition;
                }

                _enabledConditionWithPulseCache = enabledCondition;

                return _enabledConditionWithPulseCache;
            }
        }

        public bool StateIsEnergized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // An energized normal state inverts the mapping. With EnergizedByDefault true, a
                // cached condition of true reports de-energized.
                if (EnergizedByDefault)
                {
                    return (!_enabledConditionWithPulseCache);
                }
                else
                {
                    return (_enabledConditionWithPulseCache);
                }
            }
        }

        public bool EnergizedByDefault;
        public bool LinkedAlarmIsEnabled;

        Elements.ElementConfig ecCondition;

        private Elements.ElementControl ECO_GeneratePulseForXSecondsOnDryAlarm;

        public ExpressionEvalEqu ExpressionEnabled;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // The state element has id 0 and is not recorded by default. Its text is derived from
            // StateIsEnergized, and its numeric value is always 0.
            new ElementData(
                this,
                0, // id
                StrPtrWithParams.New(CStr.Sensact.RelayXState, Id),
                Group,
                Subgroup,
                SomeEnum.Unit.None,
                delegate()
                {
                    return (StateIsEnergized == true) ? CStr.Sensact.Energized.Str : CStr.Sensact.Deenergized.Str;
                },
                delegate() { return 0;},
                RecordMode.DisabledByDefault,
                "Actual state of the Relay"
                );



            // The expression starts as "False", so the condition stays false until a new
            // expression is set. The same text fills the condition element's last argument as
            // "(False)".
            this.ExpressionEnabled = new ExpressionEvalEqu(_equ, "False");

            ecCondition = new Elements.ElementConfig(
                            this,
                            0,
                            StrPtrWithParams.New(CStr.Sensact.RelayXBooleanCondition, Id),
                            this.Group,
                            this.Subgroup,
                            SomeEnum.Unit.None,
                            delegate()
                            {
                                // get
                                return this.ExpressionEnabled.Expression;
                            },
                            delegate(string value)
                            {
                                // set
                                if (value.StartsWith("0b"))
                                    return SomeEnum.SetValueCode.CommandCanceled;

                                // This check runs after the "0b" prefix test; both refusals return
                                // CommandCanceled and leave the expression unchanged.
                                if (ecCondition.Equip == null)
                                {
                                    // cannot set value
                                    return SomeEnum.SetValueCode.CommandCanceled;
                                }

                                return ExpressionEnabled.PrepareExpressionEval(value);
                            },
                            "Relay " + Id + " Boolean Condition",
                            "(" + ExpressionEnabled.Expression + ")"
                            );

            ElementConfig emlNormalState = new ElementConfig(
                            this,
                            1,
                            StrPtrWithParams.New(CStr.Sensact.RelayXNormalState, Id),
                            this.Group,
                            this.Subgroup,
                            SomeEnum.Unit.None,
                            delegate()
                            {
                                return (EnergizedByDefault == false) ? "De-energized" : "Energized";
                            },
                            delegate(string value)
                            {
                                // The comparison is case-insensitive through ToLower, so
                                // "ENERGIZED" is accepted. Any other text leaves
                                // EnergizedByDefault unchanged and returns BadArgument.
                                if (value.ToLower() == "energized")
                                {
                                    EnergizedByDefault = true;
                                    return SomeEnum.SetValueCode.Ok;
                                }
                                else if (value.ToLower() == "de-energized")
                                {
                                    EnergizedByDefault = false;
                                    return SomeEnum.SetValueCode.Ok;
                                }
                                else
                                {
                                    return SomeEnum.SetValueCode.BadArgument;
                                }
                            },
                            "Relay " + Id + " Normal State",
                            "(Energized / De-energized)"
                            );

            emlNormalState.GetArrayOfChoices = ArraysOfChoices.EnergizedDeEnergiezed;

            ECO_GeneratePulseForXSecondsOnDryAlarm = new Elements.ElementControl(
                            this,
                            0,
                            StrPtrWithParams.New(CStr.Sensact.InvertRelayYStateForXSeconds, Id),
                            this.Group,
                            this.Subgroup,
                            delegate(string value)
                            {
                                try
                                {
                                    uint seconds = 0;

                                    // Only values that TryParseAndWriteUInt accepts within 0 to
                                    // 3600 reach CounterPulse; otherwise the result is InvalidData
                                    // and the counter keeps its value.
                                    if (SomeFunctions.TryParseAndWriteUInt(value, ref seconds, 0, 3600) == false)
                                        return SomeEnum.SetValueCode.InvalidData;

                                    // Writing 0 ends a pulse in progress, since the getter only
                                    // inverts while the counter is above 0.
                                    CounterPulse = seconds;

                                    // The inversion plays out over later reads of
                                    // EnabledConditionWithPulse, so the code reports
                                    // CommandExecuting rather than Ok.
                                    return SomeEnum.SetValueCode.CommandExecuting;
                                }
                                catch
                                {

                                }

                                // This return is reached only when the try block throws.
                                return SomeEnum.SetValueCode.BadArgument;

                            },
                            "Generate Pulse on relay",
                            true,
                            delegate() { return "5"; }
                            );
        }
    }
}
