/*
 * Wraps one digital input of an IO module as a linkable collection. The constructor stores the
 * module id and a boolean entry that holds the live input. InitWithoutIdShifts then registers four
 * elements: a state data element, an alarm, a name config and a normally-closed config. The alarm
 * polls InAlarm, which compares the live input with the user-set NormallyClosed flag. The name
 * config reads the alarm's name and writes it through Rename. Ea stays null until
 * InitWithoutIdShifts runs, so Rename refuses any request before that.
 */
using ZalmeMex.Features.Strings;
using ZalmeMex.Collections;

using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using static ZalmeMex.Entry.EntryDelegates;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public class LinkableDigitalInput : LinkableCollectionWithDifferentStartId
    {
        //-------------------------------------------------------------------------------------------
        // ID in the DIGITAL IO module.
        //-------------------------------------------------------------------------------------------
        public uint Id;

        //-------------------------------------------------------------------------------------------
        // Pointer to the value of the digital input. True if the switch is closed.
        //-------------------------------------------------------------------------------------------
        public IEntryBool DiPointer;

        //-------------------------------------------------------------------------------------------
        // This variable express the normally closed state. This variable can configured by the user.
        //-------------------------------------------------------------------------------------------
        public EntBoolCf NormallyClosed;
        /// <summary>
        /// Alarm created in InitWithoutIdShifts. Its name also serves as the custom name of the
        /// input, which the name config element reads and writes.
        /// </summary>
        public ElementAlarm Ea;

        //-------------------------------------------------------------------------------------------
        // Constructor.
        //-------------------------------------------------------------------------------------------
        public LinkableDigitalInput(uint id, IStrPtr group, IStrPtr subgroup, IEntryBool dIp) : base(group, subgroup)
        {
            Id = id;
            DiPointer = dIp;
            // Starts as true, so with a fresh instance InAlarm reports an alarm whenever DiPointer
            // is true.
            NormallyClosed = new EntBoolCf(true);
        }

        //-------------------------------------------------------------------------------------------
        // Evaluets if the digital input is in alarm.
        //-------------------------------------------------------------------------------------------
        protected bool InAlarm()
        {
            // The alarm is on when the input equals NormallyClosed. With NormallyClosed true,
            // DiPointer true raises the alarm and DiPointer false clears it; setting
            // NormallyClosed to false reverses both cases.
            return DiPointer.Value == NormallyClosed.Value;
        }

        //-------------------------------------------------------------------------------------------
        // Method to rename an additional alarm.
        //-------------------------------------------------------------------------------------------
        public SomeEnum.SetValueCode Rename(string value)
        {
            // Ea is null until InitWithoutIdShifts has run, so there is no alarm to rename yet and
            // the request gets AccessDenied.
            if (Ea == null)
                return SomeEnum.SetValueCode.AccessDenied;

            // The new text goes through StrPtr.NewCheckForParams and replaces the alarm's name
            // pointer, which is the same pointer the name config element reads back.
            Ea.NamePtr = StrPtr.NewCheckForParams(value);
            return SomeEnum.SetValueCode.Ok;
        }

        //-------------------------------------------------------------------------------------------
        // Elements initialization.
        //-------------------------------------------------------------------------------------------
        protected override void InitWithoutIdShifts()
        {
            //-------------------------------------------------------------------------------------------
            // Create Element's digital input state.
            //-------------------------------------------------------------------------------------------
            ElementData elt0 = new ElementData(this,
                                               0,
                                               CStrGeneric.State.StrPtr,
                                               Unit.NoneNumber,
                                               () => DiPointer.Value == false ? "Closed" : "Open",
                                               () => DiPointer.Value == false ? 0 : 1,
                                               RecordMode.DisabledByDefault,
                                               "The state of the digital input");
            // The display lambdas map DiPointer false to "Closed" and 0, and true to "Open" and 1.
            // Recording is disabled by default.
            elt0.SetAllowRenaming();

            // Create additional alarm to notify detect the change of the input state.
            Ea = new ElementAlarm(this,
                                  0,
                                  Subgroup,
                                  Group,
                                  Subgroup,
                                  SomeEnum.SeverityType.Warning,
                                  0,
                                  InAlarm,
                                  "The digital input is not in the normal state");
            // The alarm built above polls InAlarm with Warning severity. Renaming it changes the
            // same name that the name config below shows and sets through Rename.
            Ea.SetAllowRenaming();

            // Add the configuration name element.
            ElementConfig elt0F5 = new ElementConfig(this,
                                                     0,
                                                     CStrGeneric.Name.StrPtr,
                                                     Group,
                                                     Subgroup,
                                                     Unit.NoneString,
                                                     () => Ea.NamePtr.Str,
                                                     Rename,
                                                     CStrHelp.TheCustomNameOfTheDigitalInputHelp.Str,
                                                     Group.Str);

            // Config index 1 binds the NormallyClosed entry directly, and InAlarm reads its Value
            // on every evaluation, so a user change applies at the next poll.
            ElementConfig elt1 = new ElementConfig(this,
                                                   1,
                                                   CStrGeneric.NormallyClosed.StrPtr,
                                                   Unit.NoneBool,
                                                   NormallyClosed,
                                                   CStrHelp.DigitalInputNormalStateHelp.Str);
        }
    }
}
