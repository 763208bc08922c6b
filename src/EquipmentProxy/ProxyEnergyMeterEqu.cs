/*
 * Binds an energy-meter equipment to an emulated meter object, and builds the equipment's data
 * elements from whatever readings that meter exposes. Construction goes through BindProxy. It
 * links the two objects, initializes the equipment's tables, adds the description and reference
 * elements and marks the equipment present. The static builders form a chain: general readings
 * first, then single-phase or three-phase extras chosen by interface type, then per-phase elements
 * numbered by adding a phase index to fixed base numbers. RefreshSlow does nothing, so any live
 * values come through the entries handed to each element, not through polling in this class.
 */
namespace ZalmeMex.EquipmentProxy {
    /// <summary>
    /// Fake driver for energymeters.
    /// Provides entries through abstracted interface.
    /// Implements specific irregular methods for specific types of Equipments.
    /// </summary>
    public class ProxyEnergyMeterEqu : ProxyEquipment, Abstractions.ISysProxy
    {
        /// <summary>
        /// Typed handle to the same object the constructor stores in BindedEqu. It keeps the
        /// specific type so InitTableAll and AddStandardEquipmentDescriptionReference can be called
        /// without a cast.
        /// </summary>
        public Equipments.EnergyMeterEqu MyEnergyMeterEqu;
        /// <summary>
        /// The emulated energymeter
        /// </summary>
        public Abstractions.IEnergyMeter EnergyMeter { get; set; }
        /// <summary>
        /// Value returned by DescriptionSerialNumber. Nothing in this class assigns it after the
        /// initializer, so it stays empty unless outside code sets it.
        /// </summary>
        public string Serial = "";

        /// <summary>
        /// Protected, so code outside derived classes creates instances through BindProxy. A null
        /// meter is accepted: EnergyMeter stays unset, no device back-link or asset links are made,
        /// and SystemInterface then returns null. The tables, the description and reference
        /// elements and the Present flag are set up either way.
        /// </summary>
        protected ProxyEnergyMeterEqu(Equipments.EnergyMeterEqu energyMeterEqu, Abstractions.IEnergyMeter energyMeter)
            : base(energyMeterEqu)
        {
            //bind
            BindedEqu = energyMeterEqu;
            // BindedEqu and MyEnergyMeterEqu refer to the same object after this line.
            MyEnergyMeterEqu = energyMeterEqu;
            // Guards both the assignment and the IDevice check below, so a null meter never
            // reaches them.
            if (energyMeter != null)
            {
                EnergyMeter = energyMeter;
                // Only meters that also implement IDevice receive a link back to the bound
                // equipment; other meters are stored without it.
                if (EnergyMeter is Features.Inventory.IDevice)
                    ((Features.Inventory.IDevice)EnergyMeter).EquipmentSimpleLink = BindedEqu;
            }

            // Create elements.
            MyEnergyMeterEqu.InitTableAll();
            //set description and reference
            MyEnergyMeterEqu.AddStandardEquipmentDescriptionReference(10, 11, "");

            // Set after the tables and reference elements exist, so the equipment is marked
            // present even when no meter was supplied.
            MyEnergyMeterEqu.Present = true;
            // Repeats the null check at the constructor's start: asset links are added only for a
            // real meter, and only after Present is set.
            if (energyMeter != null)
                BindedEqu.AddStandardConnectedAssetLinks();
        }

        /// <summary>
        /// Allow to output the serial number of the device, in a string.
        /// This method is a must because there is a lot of if using serial number for various things.
        /// If empty, everything considers there is no device with the said serial number.
        /// </summary>
        /// <returns>Serial Number</returns>
        public override string DescriptionSerialNumber() { return Serial; }

        /// <summary>
        /// Public factory that wraps the protected constructor; every call builds a new proxy, with
        /// no lookup of an existing one.
        /// </summary>
        public static ProxyEnergyMeterEqu BindProxy(Equipments.EnergyMeterEqu energyMeterEqu, Abstractions.IEnergyMeter em)
        {
            return new ProxyEnergyMeterEqu(energyMeterEqu, em);
        }

        /// <summary>
        /// Returns at once on a null meter, creating nothing. For each non-null entry it creates
        /// one ElementData on equ with a fixed element number. The new object is not kept here.
        /// Totals take numbers ending in 1 (1, 31, 51, 101, 121, 141), which leaves the slots just
        /// above each for the per-phase elements built later.
        /// </summary>
        public static void CreateStandardEnergyMeterElements(Equipments.Equipment equ, Abstractions.IEnergyMeter energyMeter)
        {
            if (energyMeter == null) return;
            // Changes only the power element's record mode: EventProductionOnly when equ is an
            // EvseEqu, DisabledByDefault otherwise; every other element here uses
            // DisabledByDefault.
            bool isEvse = equ is Equipments.EvseEqu;

            //create elements from the interface
            if (energyMeter.EntCurrent != null)
                new Elements.ElementData(equ, 31u,
                    CStr.CStrGeneric.Average,
                    CStr.CStrGeneric.Current,
                    null,
                    Elements.Unit.Ampere,
                    energyMeter.EntCurrent, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntVoltage != null)
                new Elements.ElementData(equ, 1u,
                    CStr.CStrGeneric.Average,
                    CStr.CStrGeneric.Voltage,
                    null,
                    Elements.Unit.Volt,
                    energyMeter.EntVoltage, Elements.RecordMode.DisabledByDefault);
            // The one element whose record mode depends on the equipment type, through isEvse
            // above.
            if (energyMeter.EntPower != null)
                new Elements.ElementData(equ, 51u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.Power,
                    CStr.CStrGeneric.Active,
                    Elements.Unit.Watt,
                    energyMeter.EntPower, isEvse ? Elements.RecordMode.EventProductionOnly : Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntNetEnergy != null)
                new Elements.ElementData(equ, 101u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.EnergyNet,
                    CStr.CStrGeneric.Active,
                    Elements.Unit.KiloWattHour,
                    energyMeter.EntNetEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntImportEnergy != null)
                new Elements.ElementData(equ, 121u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.EnergyImport,
                    CStr.CStrGeneric.Active,
                    Elements.Unit.KiloWattHour,
                    energyMeter.EntImportEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntExportEnergy != null)
                new Elements.ElementData(equ, 141u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.EnergyExport,
                    CStr.CStrGeneric.Active,
                    Elements.Unit.KiloWattHour,
                    energyMeter.EntExportEnergy, Elements.RecordMode.DisabledByDefault);

            // The two type checks are independent. A meter implementing both interfaces gets both
            // the single-phase and the three-phase extras.
            if (energyMeter is Abstractions.IEnergyMeterSinglePhase)
                CreateStandardSinglePhaseEnergyMeterElements(equ, energyMeter as Abstractions.IEnergyMeterSinglePhase);

            // The cast cannot give null here because the 'is' check just passed.
            if (energyMeter is Abstractions.IEnergyMeterThreePhase)
                CreateStandardThreePhaseEnergyMeterElements(equ, energyMeter as Abstractions.IEnergyMeterThreePhase);
        }

        /// <summary>
        /// Dereferences energyMeter without a null check. The call at the type check above never
        /// passes null, but a direct call with null would throw a NullReferenceException.
        /// </summary>
        public static void CreateStandardSinglePhaseEnergyMeterElements(Equipments.Equipment equ, Abstractions.IEnergyMeterSinglePhase energyMeter)
        {
            //create elements from the interface
            if (energyMeter.EntReactivePower != null)
                new Elements.ElementData(equ, 71u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.Power,
                    CStr.CStrGeneric.Reactive,
                    Elements.Unit.VoltAmpereReactive,
                    energyMeter.EntReactivePower, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntApparentPower != null)
                new Elements.ElementData(equ, 61u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.Power,
                    CStr.CStrGeneric.Apparent,
                    Elements.Unit.VotAmpere,
                    energyMeter.EntApparentPower, Elements.RecordMode.DisabledByDefault);
            // Frequency and power factor use the Global label where the other single-phase
            // readings use Total.
            if (energyMeter.EntFrequency != null)
                new Elements.ElementData(equ, 21u,
                    CStr.CStrGeneric.Global,
                    CStr.CStrGeneric.Frequency,
                    null,
                    Elements.Unit.Hertz,
                    energyMeter.EntFrequency, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntCosPhi != null)
                new Elements.ElementData(equ, 81u,
                    CStr.CStrGeneric.Global,
                    CStr.CStrGeneric.Power,
                    CStr.CStrGeneric.Factor,
                    Elements.Unit.NoneNumber,
                    energyMeter.EntCosPhi, Elements.RecordMode.DisabledByDefault);
            // Apparent energies take numbers 5 above the matching active totals (101 to 106, 121
            // to 126, 141 to 146). The reactive energies below take numbers 10 above (111, 131,
            // 151).
            if (energyMeter.EntNetApparentEnergy != null)
                new Elements.ElementData(equ, 106u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.EnergyNet,
                    CStr.CStrGeneric.Apparent,
                    Elements.Unit.KiloVoltAmpereHour,
                    energyMeter.EntNetApparentEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntImportApparentEnergy != null)
                new Elements.ElementData(equ, 126u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.EnergyImport,
                    CStr.CStrGeneric.Apparent,
                    Elements.Unit.KiloVoltAmpereHour,
                    energyMeter.EntImportApparentEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntExportApparentEnergy != null)
                new Elements.ElementData(equ, 146u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.EnergyExport,
                    CStr.CStrGeneric.Apparent,
                    Elements.Unit.KiloVoltAmpereHour,
                    energyMeter.EntExportApparentEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntNetReactiveEnergy != null)
                new Elements.ElementData(equ, 111u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.EnergyNet,
                    CStr.CStrGeneric.Reactive,
                    Elements.Unit.KiloVoltAmpereHourReactive,
                    energyMeter.EntNetReactiveEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntImportReactiveEnergy != null)
                new Elements.ElementData(equ, 131u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.EnergyImport,
                    CStr.CStrGeneric.Reactive,
                    Elements.Unit.KiloVoltAmpereHourReactive,
                    energyMeter.EntImportReactiveEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntExportReactiveEnergy != null)
                new Elements.ElementData(equ, 151u,
                    CStr.CStrGeneric.Total,
                    CStr.CStrGeneric.EnergyExport,
                    CStr.CStrGeneric.Reactive,
                    Elements.Unit.KiloVoltAmpereHourReactive,
                    energyMeter.EntExportReactiveEnergy, Elements.RecordMode.DisabledByDefault);
        }

        /// <summary>
        /// Adds the readings that belong to the whole three-phase meter, then hands each phase
        /// present to the per-phase builder. Neutral current takes 35 and average line-to-line
        /// voltage takes 5, just past the per-phase slots 32 to 34 and 2 to 4 used by phases A to
        /// C.
        /// </summary>
        public static void CreateStandardThreePhaseEnergyMeterElements(Equipments.Equipment equ, Abstractions.IEnergyMeterThreePhase energyMeter)
        {
            if (energyMeter.EntCurrentN != null)
                new Elements.ElementData(equ, 35u,
                    CStr.CStrGeneric.Neutral,
                    CStr.CStrGeneric.Current,
                    null,
                    Elements.Unit.Ampere,
                    energyMeter.EntCurrentN, Elements.RecordMode.DisabledByDefault);
            // This label is built from a literal through InternalStr.New instead of a CStrGeneric
            // constant.
            if (energyMeter.EntVoltageLL != null)
                new Elements.ElementData(equ, 5u,
                    Features.Strings.InternalStr.New("Average L-L"),
                    CStr.CStrGeneric.Voltage,
                    null,
                    Elements.Unit.Volt,
                    energyMeter.EntVoltageLL, Elements.RecordMode.DisabledByDefault);
            // Phases A, B and C are passed indexes 0, 1 and 2. A null phase skips only its own
            // elements; the other phases are still created.
            if (energyMeter.AcPhaseA != null)
                CreateStandardThreePhaseEnergyMeterElementsByPhase(equ, energyMeter.AcPhaseA, 0);
            if (energyMeter.AcPhaseB != null)
                CreateStandardThreePhaseEnergyMeterElementsByPhase(equ, energyMeter.AcPhaseB, 1);
            if (energyMeter.AcPhaseC != null)
                CreateStandardThreePhaseEnergyMeterElementsByPhase(equ, energyMeter.AcPhaseC, 2);
        }

        /// <summary>
        /// id picks the phase labels and is added to every base number. For phase B (id 1): current
        /// 32+1=33, line-to-neutral voltage 2+1=3, line-to-line voltage 6+1=7, active power
        /// 52+1=53, net active energy 102+1=103.
        /// </summary>
        public static void CreateStandardThreePhaseEnergyMeterElementsByPhase(Equipments.Equipment equ, Abstractions.AcPhase energyMeter, uint id)
        {
            // phase0 labels the line-to-neutral voltage, phase1 labels the line-to-line voltage,
            // and phase2 labels every other reading of the phase.
            Features.Strings.StrPtrWithParams phase0, phase1, phase2;
            if (id == 0)
            {
                phase0 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, "AN");
                // Line-to-line pairs run in cycle order AB, BC, CA, so each phase is paired with
                // the next one.
                phase1 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, "AB");
                phase2 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, "A");
            }
            else if(id == 1)
            {
                phase0 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, "BN");
                phase1 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, "BC");
                phase2 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, "B");
            }
            else if(id == 2)
            {
                phase0 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, "CN");
                phase1 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, "CA");
                phase2 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, "C");
            }
            else
            {
                // For any id other than 0, 1 or 2, all three labels get the number itself as their
                // parameter, and the base numbers are still offset by id. For example, id 3 gives
                // current number 35 and line-to-neutral voltage number 5.
                phase0 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, id);
                phase1 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, id);
                phase2 = Features.Strings.StrPtrWithParams.New(CStr.CStrGeneric.PhaseX, id);
            }

            //create elements from the interface
            if (energyMeter.EntCurrent != null)
                new Elements.ElementData(equ, 32u + id,
                    phase2,
                    CStr.CStrGeneric.Current,
                    null,
                    Elements.Unit.Ampere,
                    energyMeter.EntCurrent, Elements.RecordMode.DisabledByDefault);
            // Uses phase0, the phase-to-neutral label.
            if (energyMeter.EntVoltageLN != null)
                new Elements.ElementData(equ, 2u + id,
                    phase0,
                    CStr.CStrGeneric.Voltage,
                    null,
                    Elements.Unit.Volt,
                    energyMeter.EntVoltageLN, Elements.RecordMode.DisabledByDefault);
            // Uses phase1, the phase-pair label; base 6 puts phase A at 6, next to the average at
            // 5.
            if (energyMeter.EntVoltageLL != null)
                new Elements.ElementData(equ, 6u + id,
                    phase1,
                    CStr.CStrGeneric.Voltage,
                    null,
                    Elements.Unit.Volt,
                    energyMeter.EntVoltageLL, Elements.RecordMode.DisabledByDefault);
            // Per-phase active power always uses DisabledByDefault, unlike the total power
            // element, whose mode depends on the EVSE check.
            if (energyMeter.EntPower != null)
                new Elements.ElementData(equ, 52u + id,
                    phase2,
                    CStr.CStrGeneric.Power,
                    CStr.CStrGeneric.Active,
                    Elements.Unit.Watt,
                    energyMeter.EntPower, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntReactivePower != null)
                new Elements.ElementData(equ, 72u + id,
                    phase2,
                    CStr.CStrGeneric.Power,
                    CStr.CStrGeneric.Reactive,
                    Elements.Unit.VoltAmpereReactive,
                    energyMeter.EntReactivePower, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntApparentPower != null)
                new Elements.ElementData(equ, 62u + id,
                    phase2,
                    CStr.CStrGeneric.Power,
                    CStr.CStrGeneric.Apparent,
                    Elements.Unit.VotAmpere,
                    energyMeter.EntApparentPower, Elements.RecordMode.DisabledByDefault);
            // Per-phase frequency bases at 22, so phases A to C take 22 to 24 beside the
            // single-phase frequency number 21.
            if (energyMeter.EntFrequency != null)
                new Elements.ElementData(equ, 22u + id,
                    phase2,
                    CStr.CStrGeneric.Frequency,
                    null,
                    Elements.Unit.Hertz,
                    energyMeter.EntFrequency, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntCosPhi != null)
                new Elements.ElementData(equ, 82u + id,
                    phase2,
                    CStr.CStrGeneric.Power,
                    CStr.CStrGeneric.Factor,
                    Elements.Unit.NoneNumber,
                    energyMeter.EntCosPhi, Elements.RecordMode.DisabledByDefault);
            // Per-phase energies keep the totals' layout shifted by one: net, import and export
            // active energy base at 102, 122 and 142.
            if (energyMeter.EntNetEnergy != null)
                new Elements.ElementData(equ, 102u + id,
                    phase2,
                    CStr.CStrGeneric.EnergyNet,
                    CStr.CStrGeneric.Active,
                    Elements.Unit.KiloWattHour,
                    energyMeter.EntNetEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntImportEnergy != null)
                new Elements.ElementData(equ, 122u + id,
                    phase2,
                    CStr.CStrGeneric.EnergyImport,
                    CStr.CStrGeneric.Active,
                    Elements.Unit.KiloWattHour,
                    energyMeter.EntImportEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntExportEnergy != null)
                new Elements.ElementData(equ, 142u + id,
                    phase2,
                    CStr.CStrGeneric.EnergyExport,
                    CStr.CStrGeneric.Active,
                    Elements.Unit.KiloWattHour,
                    energyMeter.EntExportEnergy, Elements.RecordMode.DisabledByDefault);
            // Apparent energies base at 107, 127 and 147, each 5 above the matching active base.
            if (energyMeter.EntNetApparentEnergy != null)
                new Elements.ElementData(equ, 107u + id,
                    phase2,
                    CStr.CStrGeneric.EnergyNet,
                    CStr.CStrGeneric.Apparent,
                    Elements.Unit.KiloVoltAmpereHour,
                    energyMeter.EntNetApparentEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntImportApparentEnergy != null)
                new Elements.ElementData(equ, 127u + id,
                    phase2,
                    CStr.CStrGeneric.EnergyImport,
                    CStr.CStrGeneric.Apparent,
                    Elements.Unit.KiloVoltAmpereHour,
                    energyMeter.EntImportApparentEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntExportApparentEnergy != null)
                new Elements.ElementData(equ, 147u + id,
                    phase2,
                    CStr.CStrGeneric.EnergyExport,
                    CStr.CStrGeneric.Apparent,
                    Elements.Unit.KiloVoltAmpereHour,
                    energyMeter.EntExportApparentEnergy, Elements.RecordMode.DisabledByDefault);
            // Reactive energies base at 112, 132 and 152, each 10 above the matching active base.
            if (energyMeter.EntNetReactiveEnergy != null)
                new Elements.ElementData(equ, 112u + id,
                    phase2,
                    CStr.CStrGeneric.EnergyNet,
                    CStr.CStrGeneric.Reactive,
                    Elements.Unit.KiloVoltAmpereHourReactive,
                    energyMeter.EntNetReactiveEnergy, Elements.RecordMode.DisabledByDefault);
            if (energyMeter.EntImportReactiveEnergy != null)
                new Elements.ElementData(equ, 132u + id,
                    phase2,
                    CStr.CStrGeneric.EnergyImport,
                    CStr.CStrGeneric.Reactive,
                    Elements.Unit.KiloVoltAmpereHourReactive,
                    energyMeter.EntImportReactiveEnergy, Elements.RecordMode.DisabledByDefault);
            // Phase C (id 2) ends at 154, the highest number this builder gives for ids 0 to 2.
            if (energyMeter.EntExportReactiveEnergy != null)
                new Elements.ElementData(equ, 152u + id,
                    phase2,
                    CStr.CStrGeneric.EnergyExport,
                    CStr.CStrGeneric.Reactive,
                    Elements.Unit.KiloVoltAmpereHourReactive,
                    energyMeter.EntExportReactiveEnergy, Elements.RecordMode.DisabledByDefault);
        }

        /// <summary>
        /// This method will be called every single second if the equipment is loaded.
        /// The charge of the refresh slow is completely managed in this method.
        /// </summary>
        public override void RefreshSlow()
        {
            //nothing to do: we get everything from the emulated energymeter
        }

        #region ISysProxy
        /// <summary>
        /// Implement the property SystemInterface
        /// </summary>
        public Abstractions.ISystem SystemInterface { get { return EnergyMeter; } }

        #endregion //ISysProxy

    }
}
