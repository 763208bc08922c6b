/*
 * Creates rack and shelf chassis from their chassis information, adds each one to the Physical
 * collection of the globals given at construction, and returns the new chassis.
 */
using ZalmeMex.Monitoring;

namespace ZalmeMex.Inventory.Physical
{
    public class ChassisFactory
    {
        private static uint m_LastProvidedId = 0;

        private CompasGlobals m_Globals = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ChassisFactory(CompasGlobals globals)
        {
            m_Globals = globals;
        }

        /// <summary>
        /// The id is passed to ChassisInformation.Rack as given; the factory does not compare it
        /// with ids already added.
        /// </summary>
        public Chassis CreateRack(uint id)
        {
            ChassisInformation myInfo = ChassisInformation.Rack(id);
            Chassis myChassis = new Chassis(myInfo);
            m_Globals.Physical.Add(myChassis);
            return myChassis;
        }

        public Chassis CreateShelf(uint id)
        {
            ChassisInformation myInfo = ChassisInformation.Shelf(id);
            Chassis myChassis = new Chassis(myInfo);

            m_Globals.Physical.Add(myChassis);
            return myChassis;
        }
    }
}
