using System.Collections.Generic;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The list form the group classes' GetGenericList give: the groups as a new list of their interface,
    /// null groups left out.
    /// </summary>
    internal static class GroupList
    {
        public static List<TGroup> Of<TGroup, T>(IEnumerable<T> groups) where T : TGroup
        {
            var list = new List<TGroup>();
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
    }
}
