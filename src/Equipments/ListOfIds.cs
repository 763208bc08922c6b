/*
 * Keeps uint ids without duplicates: Add skips existing ids, Remove ignores absent ones.
 */
using System.Collections.Generic;

namespace ZalmeMex.Equipments
{
    public class ListOfIds : List<uint>
    {
        public void Add(uint a)
        {
            if (!Contains(a)) base.Add(a);
        }

        public void Remove(uint a)
        {
            if (Contains(a)) base.Remove(a);
        }
    }
}
