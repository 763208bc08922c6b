using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Equipments;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;

// ReSharper disable once CheckNamespace
namespace ZalmeMex.EquLinkables.Ixdefen
{
    /// <summary>
    /// Class constructor for digital inputs.
    /// </summary>
    public class LinkableDigitalInput : LinkableCollectionWithDifferentStartId
    {
        /// <summary>
        /// Id allows to distinct the diverse collections of input power.
        /// </summary>
        public uint Id;

        /// <summary>
        /// Pointer to the RE of the digital input.
        /// </summary>
        public IEntryBool DiPointer;

        /// <summary>
        /// Config to select the RE's association.
        /// </summary>
        public EntBoolCf NormallyClosed;

        /// <summary>
        /// Alarm raised when the state changes.
        /// </summary>
        public ElementAlarm Ea;

        /// <summary>
        /// The input's alarm is named by the subgroup, "Digital Input {id}" until renamed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LinkableDigitalInput(uint id, IStrPtr group, IEntryBool dIp)
            : base(group, StrPtrWithParams.New(CStr.Sensact.DigitalInputX, id))
        {
            Id = id;
            DiPointer = dIp;
            NormallyClosed = new EntBoolCf(true);
        }

        /// <summary>
        /// The input named by the subgroup its node gives (the RS485 and remote feeding nodes name theirs "D1",
        /// "D2" ...).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LinkableDigitalInput(uint id, IStrPtr group, IStrPtr subgroup, IEntryBool dIp)
            : base(group, subgroup)
        {
            Id = id;
            DiPointer = dIp;
            NormallyClosed = new EntBoolCf(true);
        }

        ///<summary>
        /// Check if there is an alarm
        ///</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool InAlarm()
        {
            // The alarm is active when the raw input equals the configured normally-closed flag,
            // so the configuration flips which input level counts as the alarm state.
            return DiPointer.Value == NormallyClosed.Value;
        }

        /// <summary>
        /// Rename the alarm of the digital input.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SomeEnum.SetValueCode Rename(string value)
        {
            // Rename only works once InitWithoutIdShifts has created the alarm; before that the
            // call returns AccessDenied and nothing is stored.
            if (Ea != null)
            {
                Ea.NamePtr = StrPtr.NewCheckForParams(value);
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.AccessDenied;
        }

        ///<summary>
        ///Init the elements inside the digital input.
        ///<para>Create a state data record element and a configuration record element for the name of the digital input.</para>
        ///</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // Element indexes are counted per element kind, so the data element, the alarm and the
            // first config element can all use index 0 without clashing.
            new ElementData(this, 0, StrPtrWithParams.New(CStr.Sensact.DigitalInputXState, Id), SomeEnum.Unit.NoneNumber, GetStateText, GetStateValue,
                RecordMode.DisabledByDefault, "The state of the digital input");
            // InAlarm is handed over as a callback, so the alarm state is read again each time it
            // is evaluated, not fixed at creation.
            Ea = new ElementAlarm(this, 0, Subgroup, Group, Subgroup, SomeEnum.SeverityType.Warning, 0, InAlarm,
                string.Format(CStr.Sensact.NameOfTheDigitalInputXAlarm.Str, Id));

            // This config element reads its value through GetAlarmName and writes through Rename,
            // so the displayed name and the alarm name stay one and the same value.
            new ElementConfig(this, 0, StrPtrWithParams.New(CStr.Sensact.DigitalInputXName, Id), Group, Subgroup,
                SomeEnum.Unit.NoneString, GetAlarmName, Rename,
                string.Format(CStr.Sensact.NameOfTheDigitalInputX.Str, Id),
                Group.Str);

            new ElementConfig(this, 1, StrPtrWithParams.New(CStr.Sensact.DigitalInputXNormallyClosed, Id), SomeEnum.Unit.None, NormallyClosed,
                string.Format(CStr.Sensact.DigitalInputXNormalStateHelp.Str, Id));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetStateText()
        {
            // A true input is shown as "Open"; GetStateValue must keep the same mapping, with true
            // giving 1.
            return DiPointer.Value ? "Open" : "Closed";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private object GetStateValue()
        {
            return DiPointer.Value ? 1 : 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAlarmName()
        {
            // This callback needs Ea to be set first, so it is only safe after InitWithoutIdShifts
            // has run.
            return Ea.NamePtr.Str;
        }
    }
}
