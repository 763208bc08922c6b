using System.Xml;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Inventory.Physical
{
    /// <summary>
    /// The racks and shelves of the controller (CompasGlobals.Physical), kept in devices.xml
    /// beside the devices.
    /// </summary>
    public class PhysicalInventory
    {
        private readonly CompasGlobals m_Globals;
        public readonly ChassisCollection Collection = new ChassisCollection();

        public PhysicalInventory(CompasGlobals globals)
        {
            m_Globals = globals;
        }

        public void Add(Chassis chassis)
        {
            Collection.Add(chassis);
        }

        public Chassis Add(ChassisInformation chassisInformation)
        {
            Chassis chassis = new Chassis(chassisInformation);
            Collection.Add(chassis);
            return chassis;
        }

        /// <summary>
        /// Reads the chassis of devices.xml.
        /// </summary>
        public void LoadInventory()
        {
            new XmlGeneratorPhysicalInventory(this).LoadInventory();
        }

        public void AddXmlOfChassis(XmlWriter xmlwriter)
        {
            new XmlGeneratorPhysicalInventory(this).AddXmlOfChassis(xmlwriter);
        }
    }
}
