using System.Collections.Generic;
using System.Linq;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The measures of a group of AC inputs, set by the device that reads them; an entry the
    /// device does not give stays null.
    /// </summary>
    public class AcInputGroup : AcInput, IAcInputGroup
    {
        /// <summary>
        /// The groups as a new list of the interface; null groups are left out.
        /// </summary>
        public static List<IAcInputGroup> GetGenericList<T>(IEnumerable<T> groups) where T : IAcInputGroup
        {
            return GroupList.Of<IAcInputGroup, T>(groups);
        }

        /// <summary>
        /// The first count groups (fewer when there are fewer) as a new list of the interface;
        /// null groups are left out.
        /// </summary>
        public static List<IAcInputGroup> GetGenericList<T>(IList<T> groups, int count) where T : IAcInputGroup
        {
            return GroupList.Of<IAcInputGroup, T>(groups == null ? null : groups.Take(count));
        }
    }
}
