using System.Collections.Generic;
using System.Linq;
using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of a group of AC outputs, set by the device that reads them; an entry the
    /// device does not give stays null.
    /// </summary>
    public class AcOutputGroup : AcOutput, IAcOutputGroup
    {
        public IEntryUInt AcOutputModConfigured { get; set; }

        public IEntryUInt AcOutputModRedundant { get; set; }

        public IEntryUInt AcOutputModOk { get; set; }

        public IEntryFloat InstalledPowerW { get; set; }

        public IEntryFloat InstalledPowerVA { get; set; }

        public IEntryFloat AvailablePowerW { get; set; }

        public IEntryFloat AvailablePowerVA { get; set; }

        /// <summary>
        /// The groups as a new list of the interface; null groups are left out.
        /// </summary>
        public static List<IAcOutputGroup> GetGenericList<T>(IEnumerable<T> groups) where T : IAcOutputGroup
        {
            return GroupList.Of<IAcOutputGroup, T>(groups);
        }

        /// <summary>
        /// The first count groups (fewer when there are fewer) as a new list of the interface;
        /// null groups are left out.
        /// </summary>
        public static List<IAcOutputGroup> GetGenericList<T>(IList<T> groups, int count) where T : IAcOutputGroup
        {
            return GroupList.Of<IAcOutputGroup, T>(groups == null ? null : groups.Take(count));
        }

        /// <summary>
        /// The standard redundancy rule: of the modules configured, the redundant ones may be
        /// lost; the others are needed. All configured modules delivering output is Ok; more than
        /// the needed ones is LessConvertersThanConfigured; exactly the needed ones is
        /// RedundancyLost; fewer is RedundancyPlusOneLost. Unknown where a count is missing or
        /// not valid, or no module is configured.
        /// </summary>
        public static ERedundancyState GetRedundancyStateStd(IAcOutputGroup group)
        {
            if (group == null)
            {
                return ERedundancyState.Unknown;
            }
            IEntryUInt configured = group.AcOutputModConfigured;
            IEntryUInt redundant = group.AcOutputModRedundant;
            IEntryUInt ok = group.AcOutputModOk;
            if (configured == null || redundant == null || ok == null
                || configured.EntState != EEntState.Valid || redundant.EntState != EEntState.Valid
                || ok.EntState != EEntState.Valid || configured.Value == 0)
            {
                return ERedundancyState.Unknown;
            }
            if (ok.Value >= configured.Value)
            {
                return ERedundancyState.Ok;
            }
            uint needed = redundant.Value >= configured.Value ? 0 : configured.Value - redundant.Value;
            if (ok.Value > needed)
            {
                return ERedundancyState.LessConvertersThanConfigured;
            }
            if (ok.Value == needed)
            {
                return ERedundancyState.RedundancyLost;
            }
            return ERedundancyState.RedundancyPlusOneLost;
        }
    }
}
