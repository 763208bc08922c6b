/*
 * Models a CXC inverter SNMP device that polls one integer, the module count, and attaches itself
 * to a monitored site's inverter system. Integration walks the inventory's monitored sites and
 * acts only on sites whose proxy is a ProxySiteCxc. For such a site it ensures energy system 1
 * exists and, while that system has no inverter systems, creates or fetches inverter system 1 and
 * binds it to this device through ProxyInverterSystemCxc.
 */
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;


namespace ZalmeMex.Devices.Ethernet.Telletia
{
    /// <summary>
    /// is an actual instance of a SnmpDevice
    /// </summary>
    public class SnmpDeviceCxcForInverterSystem : SnmpDevice, IManageMyIntegration
    {
        /// <summary>
        /// our object types
        /// </summary>
        public EntryIntSNMP NumberOfModule;
        
        /// <summary>
        /// Runs once, before the first instance or static member use, setting the type tag
        /// "CXC_INVERTER" with an empty subtype.
        /// </summary>
        static SnmpDeviceCxcForInverterSystem() 
        {
            MyType = "CXC_INVERTER";
            MySubType = "";
        }
        
        public SnmpDeviceCxcForInverterSystem(CompasGlobals compasMonitoringGlobals, DeviceInfoSnmp devInfoSNMP)
           : base(compasMonitoringGlobals, devInfoSNMP) 
        {
            // The entry is tied to this device under the name "NumberOfModule"; the trailing .0
            // addresses the scalar instance of the OID.
            NumberOfModule = new EntryIntSNMP(this, "NumberOfModule", "1.3.6.1.4.1.7309.10.5.1.0");
        }


        #region    /* Compas Management (from IManageMyIntegration) *//*****************************************************************************************************/
        public bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        { 
            ProxySiteCxc proxySiteCxc;
            foreach(Site site in inventoryMgr.Site.DicoMonitoredSites.Values)
            {
                // The assignment inside the test both casts and filters, so sites with any other
                // proxy type are skipped.
                if((proxySiteCxc = site.Proxy as ProxySiteCxc) != null)
                {
                    if(site.EnergySystem1 == null)
                    {
                        // The result is not used; the check below re-reads site.EnergySystem1, so
                        // the site is skipped if it is still null.
                        EnergySystem.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, site, 1, 0);
                    }

                    if(site.EnergySystem1 != null && site.EnergySystem1.DicoInverterSystems.Count == 0)
                    {
                        InverterSystem inverterSystem = InverterSystem.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, site.EnergySystem1,1,0);
                        if(inverterSystem.Proxy == null) //to avoid creating a second proxy for one inverter system
                        {
                            ProxyInverterSystemCxc.BindWithInverterSystem(inverterSystem,this);
                            // Leaves the loop after the first binding, so one call binds this
                            // device to at most one inverter system.
                            break;
                        }
                    }

                }
            }
            // Returns false whether or not a binding was made.
            return false;
        }

        public bool ManageRemoval()
        {
            // Removal does nothing and reports true.
            return true;
        }
        #endregion /**************************************************************************************************************************************/


    }
}
