using System;
using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of an AC input.
    /// </summary>
    public interface IAcInput
    {
        IEntryFloat AcInputVoltage { get; }

        IEntryFloat AcInputCurrent { get; }

        IEntryFloat AcInputPowerW { get; }

        IEntryFloat AcInputPowerVA { get; }

        IEntryFloat AcInFrequency { get; }

        IEntryEnum<EPortState> AcInputPortState { get; }

        /// <summary>
        /// True when a power flowing in is counted as positive.
        /// </summary>
        Boolean PassiveSignConvention { get; }
    }
}
