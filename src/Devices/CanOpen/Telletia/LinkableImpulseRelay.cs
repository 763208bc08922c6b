/*
 * Drives an impulse relay from a PLC expression and checks the relay's real state through a
 * digital input. EnabledConditionWithPulse evaluates PlcExpression to get the desired state, and a
 * pulse counter loaded by a control element can invert it. The last desired state is cached, so
 * the mismatch alarm compares the input with it without evaluating the expression again. The input
 * reads as Closed when !DiPointer.Value ^ DiImpulseRelayReversed is true, and the status display
 * and the alarm both use that formula. InitWithoutIdShifts must run before the condition getter or
 * setter is used, since both dereference _ecCondition.
 */
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Strings;
using ZalmeMex.Elements;
using ZalmeMex.Entry;

namespace ZalmeMex.Devices.CanOpen.Telletia
{
    public class LinkableImpulseRelay : LinkableCollectionWithDifferentStartId
    {
        #region Implementation
        public uint Id;
        public ExpressionEvalEqu PlcExpression; 
        ElementConfig _ecCondition;

        /// <summary>
        /// A single value of 5 shared by every instance, given to the invert control as its preset.
        /// </summary>
        static readonly EntUInt Ent5 = new EntUInt(5);
        public EntBoolCf IsEnable;
        /// <summary>
        /// Number of remaining reads of EnabledConditionWithPulse that will be inverted;
        /// MySetCounterPulse loads it.
        /// </summary>
        uint _counterPulse;
        public IEntryBool DiPointer;
        public bool DiImpulseRelayReversed;
        public EntBoolCf DefaultDeasiredState;

        public LinkableImpulseRelay(Equipment equ, uint id, IStrPtr group, IStrPtr subGroup, IEntryBool dIp)
            : base(group, subGroup)
        {
            Id = id;
            DiPointer = dIp;
            IsEnable = new EntBoolCf(false);
            DiImpulseRelayReversed = false;
            DefaultDeasiredState = new EntBoolCf(false);

            PlcExpression = new ExpressionEvalEqu(equ, "False");
        }

        protected override void InitWithoutIdShifts()
        {
            new ElementData(this, 0, StrPtrWithParams.New(CStrSensAct.ImpulseRelayXState, Id),
                            Unit.NoneNumber, GetStateString, GetStateObject, RecordMode.DisabledByDefault,
                            "Status of the impulse relay. Open or Closed.");
            new ElementConfig(this, 0, StrPtrWithParams.New(CStrSensAct.ImpulseRelayXEnabled, Id), Unit.None, IsEnable,
                              "If the impulse relay is disable, the controler do not try to impose the state.");

            // Kept in a field because EnabledConditionWithPulse and MySetCondition check its Equip
            // to see whether the element is attached. The default value shown wraps the initial
            // expression in brackets, giving (False).
            _ecCondition = new ElementConfig(this, 1,
                                             StrPtrWithParams.New(CStrSensAct.ImpulseRelayXDesiredState, Id), Group,
                                             Subgroup, Unit.None, MyGetCondition, MySetCondition,
                                             "PCL equation for the impulse relay. See Manual to know the syntax to use in order to link the impulse relay with a data or alarms.", "(" + PlcExpression.Expression + ")");
            new ElementConfig(this, 2,
                             StrPtrWithParams.New(CStrSensAct.ImpulseRelayXDefaultDesiredState, Id), Unit.None,
                             DefaultDeasiredState, "The desired state of the impulse relay when communication is lost (10 min) between Compas and the ADIO.");

            new ElementConfig(this, 3, StrPtrWithParams.New(CStrSensAct.ImpulseRelayXAuxContactRevered, Id), Unit.None, GetDiImpulseRelayReversed, MySetDiImpulseRelayReversed, "On wich contact type is the digital input recorded: NO or NC", string.Empty) { GetArrayOfChoices = GetArrayOfChoicesForImpulseRelayReversed };
            new ElementAlarm(this, 0, StrPtrWithParams.New(CStrSensAct.ImpulseRelayXStateMismatch, Id), Group, Subgroup, SomeEnum.SeverityType.Warning, 0, InAlarm, "This alarm happens when there is a defect inside the impulse relay or when it is not well connected. The status is not corresponding to the desired status.");

            ElementControl(0, CStrGeneric.InvertStateForXSeconds, Group, Subgroup, MySetCounterPulse, "Invert the state of the impulse relay for X seconds", Ent5);
        }

        /// <summary>
        /// Each read uses up one count of the pulse counter, so the inversion lasts for as many
        /// reads as were requested. With a counter of 2 and an expression that is true, three reads
        /// give false, false, true. Each result is also stored for InAlarm.
        /// </summary>
        public bool EnabledConditionWithPulse //relais normal+pulse
        {
            get
            {
                // With no attached equipment, nothing is evaluated and false is returned, and the
                // cache keeps its old value.
                if (this._ecCondition.Equip == null)
                    return false;

                bool ret = PlcExpression.GetBoolFromEval();

                if (_counterPulse > 0)
                {
                    _counterPulse--;
                    ret = !ret;
                }
                _enabledConditionWithPulseCache = ret;
                return _enabledConditionWithPulseCache;
            }
        }

        bool _enabledConditionWithPulseCache;
        /// <summary>
        /// Compares the contact state with the desired state cached at the last read of
        /// EnabledConditionWithPulse, not with a fresh evaluation; a disabled relay never alarms.
        /// Example: an input of false with no reversal gives Closed (true), so the alarm is on when
        /// the cached desired state is false.
        /// </summary>
        private bool InAlarm()
        {
            return (! DiPointer.Value ^ DiImpulseRelayReversed) != _enabledConditionWithPulseCache
                 && IsEnable.Value;
        }


        private string GetStateString()
        {
            return (!DiPointer.Value ^ DiImpulseRelayReversed) ? "Closed" : "Open";
        }

        /// <summary>
        /// Same text as GetStateString, returned as an object to serve as the element's raw value.
        /// </summary>
        private object GetStateObject()
        {
              return (!DiPointer.Value ^ DiImpulseRelayReversed) ? "Closed" : "Open";
        }

        private string MyGetCondition()
        {
            return PlcExpression.Expression;
        }

        private SomeEnum.SetValueCode MySetCondition(string value)
        {
            if (_ecCondition.Equip == null)
                return SomeEnum.SetValueCode.CommandCanceled;

            return PlcExpression.PrepareExpressionEval(value);
        }

        private string GetDiImpulseRelayReversed()
        {
            return DiImpulseRelayReversed ? "NC" : "NO";
        }

        private SomeEnum.SetValueCode MySetDiImpulseRelayReversed(string value)
        {
            // Any text other than exactly "NO" selects NC, including lowercase or unknown values,
            // and the setter always reports Ok.
            DiImpulseRelayReversed = (value != "NO");
            return SomeEnum.SetValueCode.Ok;
        }

        static string[] GetArrayOfChoicesForImpulseRelayReversed()
        {
            return new[] { "NO", "NC" };
        }

        private SomeEnum.SetValueCode MySetCounterPulse(string value)
        {
            try
            {
                uint val = 0;
                // Accepts 0 to 3600, and 0 stops any pending inversion. Text that is out of range
                // or cannot be parsed returns InvalidData, while an exception thrown during
                // parsing falls through to BadArgument.
                if (!SomeFunctions.TryParseAndWriteUInt(value, ref val, 0, 3600))
                    return SomeEnum.SetValueCode.InvalidData;
                _counterPulse = val;
                return SomeEnum.SetValueCode.CommandExecuting;
            }
            catch { }
            return SomeEnum.SetValueCode.BadArgument;
        }
        #endregion
    }
}
