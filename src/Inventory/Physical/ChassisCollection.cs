/*
 * Keeps the chassis in a list and locks that list for every add, remove and snapshot, so calls
 * from several threads do not interleave.
 */
using System.Collections.Generic;

namespace ZalmeMex.Inventory.Physical
{
    /// <summary>
    /// The chassis of the physical inventory, a chassis once.
    /// </summary>
    public class ChassisCollection
    {
        private readonly List<Chassis> m_Chassis = new List<Chassis>();

        public void Add(Chassis chassis)
        {
            lock (m_Chassis)
            {
                // Chassis does not override Equals, so this skips only the same instance; two
                // chassis with an equal Id are both kept.
                if (!m_Chassis.Contains(chassis))
                    m_Chassis.Add(chassis);
            }
        }

        public bool Remove(Chassis chassis)
        {
            lock (m_Chassis)
            {
                return m_Chassis.Remove(chassis);
            }
        }

        public List<Chassis> GetAll()
        {
            lock (m_Chassis)
            {
                return new List<Chassis>(m_Chassis);
            }
        }

        public int Count
        {
            get { return m_Chassis.Count; }
        }
    }
}
