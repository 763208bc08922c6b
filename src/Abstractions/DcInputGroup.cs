using System.Collections.Generic;
using ZalmeMex.Entry;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of a group of DC inputs, set by the device that reads them; an entry the
    /// device does not give stays null.
    /// </summary>
    public class DcInputGroup : IDcInputGroup
    {
        public IEntryFloat DcInputVoltage { get; set; }

        public IEntryFloat DcInputCurrent { get; set; }

        public IEntryFloat DcInputPowerW { get; set; }

        /// <summary>
        /// The groups as a new list of the interface; null groups are left out.
        /// </summary>
        public static List<IDcInputGroup> GetGenericList<T>(IEnumerable<T> groups) where T : IDcInputGroup
        {
            return GroupList.Of<IDcInputGroup, T>(groups);
        }
    }
}
