/*
 * Builds the measurement elements for one AC phase, or for the whole group when the id is 0. The
 * data comes from the AC output source, or else from the AC input source. The constructor fixes
 * the subgroup from the phase id. InitAndGetCollection clears the collection and calls
 * InitWithoutIdShifts. It then adds its start id to every element's id, so the ids chosen here (0
 * to 16) are only offsets. For example, with a start id of 100, voltage becomes 100 and power
 * factor becomes 114.
 */
using System.Globalization;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// 	2 classes derived from LinkableCollection: 
    ///   - Input and Output 
    ///   	Common sub objects for : 
    ///     -	amperes
    ///     -	volts
    ///     -	watts,
    ///     -	volt ampere
    ///     -  frequency
    ///     -	voltage btw phase
    ///     {	LinkableCollectionWithSameStartId  Used at the bottom of the Linkable objects tree structure}
    /// </summary>
    public class LinkableAcPhaseBase : LinkableCollectionWithSameStartId
    {
        /// <summary>
        /// Phase number; 0 stands for the group as a whole. It appears in every help text and
        /// builds the between-phase voltage label.
        /// </summary>
        protected readonly uint Id;
        /// <summary>
        /// A derived class must assign one of these two before the collection is initialised; if
        /// both are set, only AcOutput is read.
        /// </summary>
        protected IAcOutput AcOutput;
        protected IAcInput AcInput;

        #region ElemData

        /// <summary>
        /// Kept so derived classes can reach the main measurements; each stays null when its source
        /// entry is null.
        /// </summary>
        protected ElementData EdVoltage;
        protected ElementData EdCurrent;
        protected ElementData EdActivePower;
        protected ElementData EdApparentPower;
        protected ElementData EdFrequency;

        #endregion

        /// <summary>
        /// The phase of that id in the group: its subgroup follows from the id (see GetSubGroup);
        /// the derived class sets AcOutput or AcInput before the collection is initialised.
        /// </summary>
        protected LinkableAcPhaseBase(IStrPtr group, uint id)
            : base(group, GetSubGroup(id))
        {
            Id = id;
        }

        /// <summary>
        /// Static because the constructor calls it as a base-constructor argument, before the
        /// instance exists. Example: id 0 gives the Global subgroup, while id 2 gives PhaseX with
        /// parameter 2.
        /// </summary>
        public static IStrPtr GetSubGroup(uint id)
        {
            if (id == 0)
            {
                return CStrGeneric.Global;
            }
            return StrPtrWithParams.New(CStrGeneric.PhaseX, id);
        }

        /// <summary>
        /// Every element is optional: it is created only when the matching source entry exists, so
        /// its id offset is skipped otherwise.
        /// </summary>
        protected override void InitWithoutIdShifts()
        {
            // Default activation when the Instrument is itself grouped
            RecordMode recordModeDefault = RecordMode.DisabledByDefault;
            if (AcOutput != null)
            {
                // For a grouped instrument, voltage, current and active power start with recording
                // enabled; every other element starts disabled whatever the instrument.
                if (AcOutput is AcOutputGroup)
                {
                    recordModeDefault = RecordMode.EnabledByDefault;
                }
                if (AcOutput.AcOutputVoltage != null)
                {
                    EdVoltage = new ElementData(this, 0, CStrGeneric.Voltage, Unit.Volt, AcOutput.AcOutputVoltage, recordModeDefault,
                        "Voltage in volts group " + Id.ToString(CultureInfo.InvariantCulture));
                }
                if (AcOutput.AcOutputCurrent != null)
                {
                    EdCurrent = new ElementData(this, 1, CStrGeneric.Current, Unit.Ampere, AcOutput.AcOutputCurrent, recordModeDefault,
                        "Current in amperes group " + Id.ToString(CultureInfo.InvariantCulture));
                }
                if (AcOutput.AcOutputPowerW != null)
                {
                    EdActivePower = new ElementData(this, 2, CStrGeneric.ActivePower, Unit.Watt, AcOutput.AcOutputPowerW, recordModeDefault,
                        "Power in watts group " + Id.ToString(CultureInfo.InvariantCulture));
                }
                if (AcOutput.AcOutputPowerVA != null)
                {
                    // Apparent power starts with recording disabled but appears on the dashboard
                    // by default.
                    EdApparentPower = new ElementData(this, 3, CStrGeneric.ApparentPower, Unit.VotAmpere, AcOutput.AcOutputPowerVA,
                        RecordMode.DisabledByDefault, "Apparent power in VA group " + Id.ToString(CultureInfo.InvariantCulture))
                    {
                        InDashboardDefault = true
                    };
                }
                if (AcOutput.AcOutputFrequency != null)
                {
                    EdFrequency = new ElementData(this, 4, CStrGeneric.Frequency, Unit.Hertz, AcOutput.AcOutputFrequency,
                        RecordMode.DisabledByDefault, "Output Frequency in hertz group " + Id.ToString(CultureInfo.InvariantCulture));
                }
                if (AcOutput.AcOutputPortState != null)
                {
                    // Offset 6 is never used, so offsets stay fixed whichever entries exist.
                    new ElementData(this, 5, CStrGeneric.Status, Unit.NoneNumber, AcOutput.AcOutputPortState,
                        RecordMode.DisabledByDefault, "");
                }

                string k; string l;
                if (AcOutput.AcOutputVoltageBtwPhase != null)
                {
                    // The label pairs this phase with the next one. For example, Id 1 gives "1 and
                    // 2" and Id 2 gives "2 and 3".
                    k = Id.ToString(CultureInfo.InvariantCulture); l = (Id + 1).ToString(CultureInfo.InvariantCulture);
                    // Wraps the third phase back to the first, giving "3 and 1"; any other id
                    // simply uses Id + 1.
                    if (Id == 3) l = "1";
                    new ElementData(this, 7, InternalStr.New("Voltage between phase " + k + " and " + l), Unit.Volt,
                    AcOutput.AcOutputVoltageBtwPhase, RecordMode.DisabledByDefault,
                    "Voltage between phase " + k + " and " + l + " in volts group " + k);
                }
                if (AcOutput.AcOutputPowerFactor != null)
                {
                    // Offsets 8 to 13 and 15 are not used here.
                    var tempId = new ElementData(this, 14, CStrGeneric.PowerFactor, Unit.NoneNumber, AcOutput.AcOutputPowerFactor,
                        RecordMode.DisabledByDefault, "Power Factor Phase " + Id.ToString(CultureInfo.InvariantCulture));
                    // The power factor goes to Modbus multiplied by 100, so a factor of 0.95 is
                    // sent as 95.
                    tempId.TheModbusConversion = Features.ModbusAgent.ModbusConversion.MultiplyBy100;
                }
                // Holds the larger of the two usage ratios, one by apparent power and one by
                // active power, each taken against installed power.
                if (AcOutput.AcOutputSaturationLevel != null)
                {
                    new ElementData(this, 16, CStrGeneric.SaturationLevel, Unit.Percent, AcOutput.AcOutputSaturationLevel,
                        RecordMode.DisabledByDefault, "The max of the ratio Used Power/Installed Power in VA and W");
                }
            }
            else if (AcInput != null)
            { // Default activation when the Instrument is itself grouped
                // The input branch mirrors offsets 0 to 5 of the output branch. It has no
                // between-phase voltage, power factor or saturation level.
                if (AcInput is AcInputGroup)
                {
                    recordModeDefault = RecordMode.EnabledByDefault;
                }
                if (AcInput.AcInputVoltage != null)
                {
                    EdVoltage = new ElementData(this, 0, CStrGeneric.Voltage, Unit.Volt, AcInput.AcInputVoltage, recordModeDefault,
                        "Voltage in volts group " + Id.ToString(CultureInfo.InvariantCulture));
                }
                if (AcInput.AcInputCurrent != null)
                {
                    EdCurrent = new ElementData(this, 1, CStrGeneric.Current, Unit.Ampere, AcInput.AcInputCurrent, recordModeDefault,
                        "Current in amperes group " + Id.ToString(CultureInfo.InvariantCulture));
                }
                if (AcInput.AcInputPowerW != null)
                {
                    EdActivePower = new ElementData(this, 2, CStrGeneric.ActivePower, Unit.Watt, AcInput.AcInputPowerW, recordModeDefault,
                        "Power in watts group " + Id.ToString(CultureInfo.InvariantCulture));
                }
                if (AcInput.AcInputPowerVA != null)
                {
                    EdApparentPower = new ElementData(this, 3, CStrGeneric.ApparentPower, Unit.VotAmpere, AcInput.AcInputPowerVA,
                        RecordMode.DisabledByDefault, "Apparent power in VA group " + Id.ToString(CultureInfo.InvariantCulture))
                    {
                        InDashboardDefault = true
                    };
                }
                if (AcInput.AcInFrequency != null)
                {
                    // Uses the same offset 4 and the same help text as the output frequency.
                    EdFrequency = new ElementData(this, 4, CStrGeneric.Frequency, Unit.Hertz, AcInput.AcInFrequency,
                        RecordMode.DisabledByDefault, "Output Frequency in hertz group " + Id.ToString(CultureInfo.InvariantCulture));
                }

                if (AcInput.AcInputPortState != null)
                {
                    new ElementData(this, 5, CStrGeneric.Status, Unit.NoneNumber, AcInput.AcInputPortState,
                        RecordMode.DisabledByDefault, "");
                }
            }
        }
    }
}
