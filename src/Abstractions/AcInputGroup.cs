using System.Collections.Generic;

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
            var list = new List<IAcInputGroup>();
            if (groups == null)
            {
                return list;
            }
            foreach (T group in groups)
            {
                if (group != null)
                {
                    list.Add(group);
                }
            }
            return list;
        }

        /// <summary>
        /// The first count groups (fewer when there are fewer) as a new list of the interface;
        /// null groups are left out.
        /// </summary>
        public static List<IAcInputGroup> GetGenericList<T>(IList<T> groups, int count) where T : IAcInputGroup
        {
            var list = new List<IAcInputGroup>();
            if (groups == null)
            {
                return list;
            }
            for (int i = 0; i < count && i < groups.Count; i++)
            {
                if (groups[i] != null)
                {
                    list.Add(groups[i]);
                }
            }
            return list;
        }
    }
}
