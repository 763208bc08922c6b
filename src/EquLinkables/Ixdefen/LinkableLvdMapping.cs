using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Strings;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquLinkables.Ixdefen
{
	/// <summary>
	/// Turns the configured list of relay numbers into a bit mask, one bit per relay, exposed
	/// through MappingValue.
	/// </summary>
	public class LinkableLvdMapping : LinkableCollectionWithDifferentStartId
    {
        /// <summary>
        /// Number of relay available on the Ixdefen-equipment
        /// </summary>
        private readonly uint numberOfRelay;
        /// <summary>
        /// used to ensure that the setting of mapping could not be good
        /// </summary>
        private uint mapping;

        /// <summary>
        /// if someting happen to change the system, this pointer is true
        /// </summary>
        private readonly IEntryBool lvdOverrideIsActive;
		/// <summary>
		/// Defines the mapping numbers of relays that are simoultaneously switched
		/// </summary>
		private readonly EntStringCfWithRangeOfIntWithTrigger cfLvdMapping;

        /// <summary>
        /// Relay 1 is mapped at first (the setting's text names at least one relay); the setting
        /// takes relay numbers 1 to numberOfRelay.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableLvdMapping(uint numberOfRelay, IEntryBool lvdOverrideIsActive)
            : base(CStr.Sensact.LvdMapping, CStr.Gen.Empty)
        {
            this.numberOfRelay = numberOfRelay;
            this.lvdOverrideIsActive = lvdOverrideIsActive;
            cfLvdMapping = new EntStringCfWithRangeOfIntWithTrigger("1", 1, (int)numberOfRelay, RecalculateMapping);
        }

        /// <summary>
        /// Mapping with the = sum 2^i -1
        /// </summary>
        public uint MappingValue
        {
            // Returns the mask computed at the last RecalculateMapping; it is zero until
            // initialisation has run.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mapping;
            }
        }

        /// <summary>
        /// Relay numbers are 1-based: relay n sets bit n-1. For the list 1,2,3 and 5 the mask is
        /// 1+2+4+16 = 23. Bits are OR-ed, so a number listed twice sets its bit
        /// only once. The shift count for uint uses only its low five bits, so
        /// relay 0 or numbers above 32 wrap onto other bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RecalculateMapping(ReadOnlyCollection<int> listOfMappedRelay)
        {
            UInt32 calculatedVal = 0;
            foreach (int item in listOfMappedRelay)
            {
                calculatedVal |= 1u << (item - 1);
            }

            mapping = calculatedVal;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            new Elements.ElementConfig(this, 0, CStr.Sensact.LvdMapping, Elements.SomeEnum.Unit.NoneString,
            cfLvdMapping, @"When enabling the lvd mapping, you are able to use the override button allowing you to prevent a switch of the relay to an inappropriate state For example, when you have to change the controller and that the configuration of relays is not done. Enter the relay number separated by a coma. you can use an hyphen to validate date. For Example: 1-5,10");

            // The override alarm is created only when an override input exists; without one the
            // collection exposes the mapping setting alone.
            if (lvdOverrideIsActive != null)
            new Elements.ElementAlarm(this, 0, CStr.Sensact.LvdOverrideAlarm, Group, Subgroup,
                                          Elements.SomeEnum.SeverityType.Minor, SomeFunctions.DefaultConvertSeverityTypeToLevel(Elements.SomeEnum.SeverityType.Minor), () => lvdOverrideIsActive.Value,
                                          "Relay mapped as LVD are currently overrided by the push button on the ADIO. This means that the system cannot change the state of the relays which are mapped as LVD. Please configure your relays output then disable the override by pushing 3 seconds on the ADIO.");
            // The mask is computed once here from the current setting, after the config element is
            // registered.
            RecalculateMapping(cfLvdMapping.ListOfNumbers);
		}
    }
}
