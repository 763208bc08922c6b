using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of a group of AC outputs (a phase fed by several converters): the output's
    /// measures and the module counts its redundancy state is worked out from.
    /// </summary>
    public interface IAcOutputGroup : IAcOutput
    {
        /// <summary>
        /// Modules configured in the group, the redundant ones included.
        /// </summary>
        IEntryUInt AcOutputModConfigured { get; }

        /// <summary>
        /// Modules of the configured ones that are redundant.
        /// </summary>
        IEntryUInt AcOutputModRedundant { get; }

        /// <summary>
        /// Modules delivering output.
        /// </summary>
        IEntryUInt AcOutputModOk { get; }
    }
}
