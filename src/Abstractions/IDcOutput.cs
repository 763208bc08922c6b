/*
 * Read-only measures of a DC output, each an entry, with the port state and a sign convention flag
 * for its power.
 */
using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of a DC output.
    /// </summary>
    public interface IDcOutput
    {
        IEntryEnum<EPortState> DcOutputPortState { get; }

        IEntryFloat DcOutputVoltage { get; }

        IEntryFloat DcOutputCurrent { get; }

        IEntryFloat DcOutputPowerW { get; }

        IEntryFloat DcOutputPowerWNominal { get; }

        bool PassiveSignConvention { get; }
    }
}
