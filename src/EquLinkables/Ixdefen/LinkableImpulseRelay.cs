/*
 * Models an impulse relay whose desired state comes from an evaluated PLC expression and whose
 * actual state is read from a boolean entry, optionally inverted by the auxiliary contact type.
 * InitWithoutIdShifts registers the data, config, alarm and control elements, each wired to the
 * private callbacks below. Each read of EnabledConditionWithPulse evaluates the expression, flips
 * the result while the pulse counter set by InvertState is above zero, and caches it. InAlarm
 * compares the actual state only with that cached value, so the alarm follows the most recent read
 * of the property. InitWithoutIdShifts must run before EnabledConditionWithPulse or
 * SetPlcExpression is used, since both dereference ecCondition.
 */
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Equipments;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;
using ZalmeMex.EquipmentBase;
// ReSharper disable LocalizableElement

// ReSharper disable once CheckNamespace
namespace ZalmeMex.EquLinkables.Ixdefen
{

    /// <summary>
    /// Class constructor for impulse relays.
    /// </summary>
    public class LinkableImpulseRelay : LinkableCollectionWithDifferentStartId
    {
        /// <summary>
        /// Public attributes
        /// <para>Id allows to know the the impulse relay's number.</para>
        /// </summary>
        public uint Id;

        /// <summary>
        /// PCL Expression.
        /// </summary>
        public ExpressionEvalEqu PlcExpression;

        /// <summary>
        /// Enable or disable the device.
        /// </summary>
        public EntBoolCf IsEnable;

        /// <summary>
        /// Pointer to RE feedbacking the state of impulse relay.
        /// </summary>
        public IEntryBool DiPointer;

        /// <summary>
        /// Reversed feedback.
        /// </summary>
        public bool DiImpulseRelayReversed;

        /// <summary>
        ///  State to impose when the communication is lost for 10 mins.
        /// </summary>
        public EntBoolCf DefaultDeasiredState;



        /// <summary>
        /// Kept so the property getter and SetPlcExpression can check whether the condition element
        /// is attached to an equipment.
        /// </summary>
        private ElementConfig ecCondition;
        /// <summary>
        /// Number of remaining reads of EnabledConditionWithPulse that invert the evaluated
        /// expression; zero means no inversion.
        /// </summary>
        private uint _counterPulse;
        /// <summary>
        /// Last result of EnabledConditionWithPulse; InAlarm reads this instead of re-evaluating,
        /// so checking the alarm never consumes pulse counts. It stays false until the property is
        /// first read while attached.
        /// </summary>
        private bool _enabledConditionWithPulseCache;

        ///<summary>
        ///Constructor
        ///</summary> 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LinkableImpulseRelay(Equipment equ, uint id, IStrPtr group, IStrPtr subGroup, IEntryBool dIp)
            : base(group, subGroup)
        {
            Id = id;
            DiPointer = dIp;
            IsEnable = new EntBoolCf(false);
            DiImpulseRelayReversed = false;
            DefaultDeasiredState = new EntBoolCf(false);
            // The expression text starts as "False" until a new one is set through
            // SetPlcExpression.
            PlcExpression = new ExpressionEvalEqu(equ, "False");
        }

        ///<summary>
        ///Init diverse elements including data, config and alarms.  
        ///</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // Both the state text and the state value callbacks apply the contact-type inversion
            // to the feedback.
            new ElementData(this, 0, StrPtrWithParams.New(CStr.Sensact.ImpulseRelayXState, Id), SomeEnum.Unit.NoneNumber, GetStateText, GetStateValue,
                RecordMode.DisabledByDefault,
                "Status of the impulse relay. Open or Closed.");

            new ElementConfig(this, 0, StrPtrWithParams.New(CStr.Sensact.ImpulseRelayXEnabled, Id), SomeEnum.Unit.None, IsEnable,
                "If the impulse relay is disable, the controler do not try to impose the state.");

            // The default value shown is the initial expression wrapped in parentheses.
            ecCondition = new ElementConfig(this, 1, StrPtrWithParams.New(CStr.Sensact.ImpulseRelayXDesiredState, Id), Group, Subgroup,
                SomeEnum.Unit.None, GetPlcExpression, SetPlcExpression,
                "PCL equation for the impulse relay. See Manual to know the syntax to use in order to link the impulse relay with a data or alarms.",
                "(" + PlcExpression.Expression + ")");

            new ElementConfig(this, 2, StrPtrWithParams.New(CStr.Sensact.ImpulseRelayXDefaultDesiredState, Id),
                SomeEnum.Unit.None, DefaultDeasiredState,
                "The desired state of the impulse relay when communication is lost (10 min) between Compas and the ADIO.");

            // The choices are limited to "NO" and "NC" through GetArrayOfChoices.
            new ElementConfig(this, 3, StrPtrWithParams.New(CStr.Sensact.ImpulseRelayXAuxContactRevered, Id),
                SomeEnum.Unit.None, GetAuxContactType, SetAuxContactType,
                "On wich contact type is the digital input recorded: NO or NC", string.Empty)
            { GetArrayOfChoices = GetAuxContactChoices };

            new ElementAlarm(this, 0, StrPtrWithParams.New(CStr.Sensact.ImpulseRelayXStateMismatch, Id), Group, Subgroup, SomeEnum.SeverityType.Warning, 0, InAlarm,
                "This alarm happens when there is a defect inside the impulse relay or when it is not well connected. The status is not corresponding to the desired status.");

            // The duration is passed to InvertState; GetDefaultInvertDuration proposes "5".
            new ElementControl(this, 0,
                StrPtrWithParams.New(CStr.Sensact.InvertImpulseRelayXState, Id), Group, Subgroup, InvertState,
                "Invert the state of the impulse relay for X seconds",
                true, GetDefaultInvertDuration);
        }

        ///<summary>
        /// When this is true, the PCL will cause the desired state to be opposed to the current state. The counter exist in order to inform "counter seconds" to the PCL.
        ///</summary>
        public bool EnabledConditionWithPulse
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // While unattached it returns false without evaluating, without decrementing the
                // counter and without updating the cache.
                if (ecCondition.Equip == null) return false;

                bool enabled = PlcExpression.GetBoolFromEval();
                // Example: after InvertState("5"), the next five reads return the inverse of the
                // expression as the counter goes 5 to 0; the sixth read returns the expression
                // unchanged.
                if (_counterPulse > 0)
                {
                    _counterPulse--;
                    enabled = !enabled;
                }

                _enabledConditionWithPulseCache = enabled;
                return _enabledConditionWithPulseCache;
            }
        }

        /// <summary>
        /// Is there an alarm or not?
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool InAlarm()
        {
            // The actual closed state is !DiPointer.Value XOR DiImpulseRelayReversed. Example:
            // input false, contact NO gives closed true, which matches a cached desired state of
            // true; with contact NC the same input reads open and raises the alarm if the relay is
            // enabled.
            return ((!DiPointer.Value ^ DiImpulseRelayReversed) != _enabledConditionWithPulseCache) // Desired state and current state are different
                   && IsEnable.Value; // and device is enabled
        }

        #region CallBacks
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetStateText()
        {
            // Example: input true with contact NO gives !true ^ false = false, so "Open".
            return (!DiPointer.Value ^ DiImpulseRelayReversed) ? "Closed" : "Open";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private object GetStateValue()
        {
            // Returns the same text as GetStateText rather than a number.
            return (!DiPointer.Value ^ DiImpulseRelayReversed) ? "Closed" : "Open";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetPlcExpression()
        {
            return PlcExpression.Expression;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetPlcExpression(string value)
        {
            // Unattached, the change is refused with CommandCanceled; otherwise the code from
            // PrepareExpressionEval is returned.
            return ecCondition.Equip == null ? SomeEnum.SetValueCode.CommandCanceled : PlcExpression.PrepareExpressionEval(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAuxContactType()
        {
            return DiImpulseRelayReversed ? "NC" : "NO";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetAuxContactType(string value)
        {
            // Any value other than exactly "NO", including lowercase or empty text, selects NC;
            // the method always returns Ok.
            DiImpulseRelayReversed = !(value == "NO");

            return SomeEnum.SetValueCode.Ok;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string[] GetAuxContactChoices()
        {
            return new[] { "NO", "NC" };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode InvertState(string value)
        {
            try
            {
                uint duration = 0;
                // Accepts 0 to 3600; an unparsable or out-of-range value returns InvalidData and
                // leaves the counter unchanged. A value of 0 stops an inversion in progress.
                if (!SomeFunctions.TryParseAndWriteUInt(value, ref duration, 0, 3600)) return SomeEnum.SetValueCode.InvalidData;
                _counterPulse = duration;
                // Reported as executing because the inversion is applied over later reads of
                // EnabledConditionWithPulse.
                return SomeEnum.SetValueCode.CommandExecuting;
            }
            catch (System.Exception)
            {

            }

            // Reached only when an exception is thrown inside the try block.
            return SomeEnum.SetValueCode.BadArgument;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetDefaultInvertDuration()
        {
            return "5";
        }
        #endregion


    }
}
