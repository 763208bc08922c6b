using System.Collections.Generic;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;
using ZalmeMex.Devices.Ethernet.Telletia;
using ZalmeMex.SnmpDevices;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// Root of the equipment tree ("/site/1"). Its energy system, node emulator, sensors and
    /// actuators and the sites it monitors hang below it.
    /// </summary>
    public partial class Site : Equipment
    {
        /// <summary>
        /// The energy system of id 1 below this site; set again each time the sub-equipments change.
        /// </summary>
        public EnergySystem EnergySystem1;

        public EquipmentNodeEmulator EquNodeEmulator;

        /// <summary>
        /// Set by the ProxySiteCXC constructor, for a site monitored through a CXC.
        /// </summary>
        public ProxySiteCXC ProxyCXC;

        /// <summary>
        /// The proxy of the controller's own site (the root site); set by the ProxySite constructor.
        /// </summary>
        public ProxySite ProxyS;

        /// <summary>
        /// The other sites below this one, monitored through it (e.g. by SNMP), by id.
        /// </summary>
        public Dictionary<uint, Site> DicoMonitoredSites;

        public Site(CompasGlobals compasGlobals, Equipment parent, uint anID, uint equUid)
            : base(compasGlobals, parent, EquStdInfo.InfoSite, anID, equUid)
        {
            DicoOfSensorsAndActuators = new Dictionary<uint, SensorsAndActuators>();
            DicoMonitoredSites = new Dictionary<uint, Site>();
            // The root site is the controller's own; the sites below it are monitored ones. Its
            // proxy builds its tables at once, as ProxySiteCxc does for a monitored site.
            if (parent == null)
            {
                new ProxySite(this);
                InitTableAll();
            }
        }

        /// <summary>
        /// Returns the site already held in the device inventory for this parent and id, or builds
        /// a new one (parent null for the root site).
        /// </summary>
        public static Site CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            Site site = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoSite, anID, equUid) as Site;
            if (site == null)
                site = new Site(compasGlobal, parent, anID, equUid);
            return site;
        }

        /// <summary>
        /// A site outside the device inventory, for the equipment tree of a product shown on its
        /// own (Models/PellaNor.GetFakeEquipment).
        /// </summary>
        public static Site CreateOrGetFake(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            return new Site(compasGlobal, parent, anID, equUid);
        }

        /// <summary>
        /// A CXC site read over SNMP (DeviceInventory.ManageUnlinkNodes hands it to a new monitored
        /// site): the site gets its CXC proxy, which builds its tables and polls the device.
        /// </summary>
        public override bool NotifyNewIDevice(IDevice devNew)
        {
            SnmpDeviceCxcForSite cxc = devNew as SnmpDeviceCxcForSite;
            if (cxc == null || ParentEquipment == null)
                return false;
            return new ProxySiteCXC(this).InitWithCXC(cxc);
        }

        public override void ExecuteOnSubEquipmentListChanged()
        {
            UpdateDicoOfType(ref DicoOfSensorsAndActuators);
            UpdateDicoOfType(ref DicoMonitoredSites);

            Dictionary<uint, EnergySystem> energySystems = new Dictionary<uint, EnergySystem>();
            UpdateDicoOfType(ref energySystems);
            EnergySystem energySystem1;
            if (energySystems.TryGetValue(1, out energySystem1))
                EnergySystem1 = energySystem1;
        }
    }
}
