/*
 * Read-only measures of an AC output, each an entry with its own state. IAcOutputGroup extends it
 * with the module counts behind redundancy.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of an AC output.
    /// </summary>
    public interface IAcOutput
    {
        IEntryFloat AcOutputVoltage { get; }

        IEntryFloat AcOutputVoltageBtwPhase { get; }

        IEntryFloat AcOutputCurrent { get; }

        IEntryFloat AcOutputPowerW { get; }

        IEntryFloat AcOutputPowerVA { get; }

        IEntryFloat AcOutputFrequency { get; }

        IEntryFloat AcOutputPowerFactor { get; }

        IEntryFloat AcOutputSaturationLevel { get; }

        /// <summary>
        /// Its text comes from EnumHelper.DicoEPortState.
        /// </summary>
        IEntryEnum<EPortState> AcOutputPortState { get; }
    }
}
