/*
 * Turns a configured list of relay numbers into a bitmask of the relays mapped as LVD, published
 * through MappingValue. It also raises a minor alarm while the override entry reports active. At
 * the end of InitWithoutIdShifts, after the config element is registered, the mask is rebuilt from
 * the configuration's parsed list.
 */
using System.Collections.ObjectModel;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.CanOpen.Telletia
{
    public class LinkableLvdMapping : LinkableCollectionWithDifferentStartId
    {
        uint _mapping = 0;
        public uint MappingValue { get { return this._mapping; } }

        readonly IEntryBool _lvdOverrideIsActive;

        readonly EntStringCfWithRangeOfIntWithTrigger _cfLvdMapping;

        void RecalculateMapping(ReadOnlyCollection<int> listOfMappedRelay)
        {
            // Starting from zero means an empty list gives a mapping of 0, with no relay marked as
            // LVD. A relay number of 0 shifts by -1, which a 32-bit shift treats as 31, so it sets
            // bit 31.
            uint numRelayMapping = 0;

            // Relay n sets bit n-1. For example, relays 1, 2 and 5 give 1+2+16 = 19. Bits are
            // OR-ed, so a repeated relay number sets its own bit once. The shift is a 32-bit int
            // shift, so relay 33 lands back on bit 0.
            foreach (int relay in listOfMappedRelay)
                numRelayMapping |= (uint)(1 << (relay - 1));

            this._mapping = numRelayMapping;
        }

        protected override void InitWithoutIdShifts()
        {
            new ElementConfig(this, 0, CStrSensAct.LvdMapping, Unit.NoneString, _cfLvdMapping, "When enabling the lvd mapping, you are able to use the override button allowing you to prevent a switch of the relay to an inappropriate state For example, when you have to change the controller and that the configuration of relays is not done. Enter the relay number separated by a coma. you can use an hyphen to validate date. For Example: 1-5,10");
            // The override alarm is created only when an override entry exists; without one, the
            // collection holds just the mapping configuration.
            if (_lvdOverrideIsActive != null)
                new ElementAlarm(this, 0, CStrSensAct.LvdOverrideAlarm, Group, Subgroup, SomeEnum.SeverityType.Minor, SomeFunctions.DefaultConvertSeverityTypeToLevel(SomeEnum.SeverityType.Minor), () => (_lvdOverrideIsActive.Value), "Relay mapped as LVD are currently overrided by the push button on the ADIO. This means that the system cannot change the state of the relays which are mapped as LVD. Please configure your relays output then disable the override by pushing 3 seconds on the ADIO.");
            RecalculateMapping(this._cfLvdMapping.ListOfNumbers);
        }
    }
}
