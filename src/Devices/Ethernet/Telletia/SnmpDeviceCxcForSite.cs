/*
 * Models a CXC site SNMP device that exposes twelve string entries for site location, contact,
 * system identity and software. Their OIDs run consecutively from 1.3.6.1.4.1.7309.4.1.2.1.0 to
 * 1.3.6.1.4.1.7309.4.1.2.12.0. Integration takes a sub-site from the inventory and wraps it in a
 * ProxySiteCXC initialised from this device, so the proxy can read the entries created here.
 */
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Ethernet.DevSnmp;
using ZalmeMex.Features.Inventory;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Inventory;
using ZalmeMex.SnmpDevices;
using ZalmeMex.Monitoring;


namespace ZalmeMex.Devices.Ethernet.Telletia
{
    /// <summary>
    /// is an actual instance of a SnmpDevice
    /// </summary>
    public class SnmpDeviceCxcForSite : SnmpDevice, IManageMyIntegration
    {
        /// <summary>
        /// our object types
        /// </summary>
        public EntryStringSNMP EntSiteName, EntSiteCity, EntSiteRegion, EntSiteCountry, 
                               EntContactName, EntPhoneNumber, EntSiteNumber,
                               EntSystemType, EntSystemSerial, EntSystemNumber,
                               EntSoftwareVersion, EntSoftwareTimeStamp;
        
        /// <summary>
        /// Runs once, before the first instance or static member use, setting the type tag
        /// "CXC_SITE" with an empty subtype.
        /// </summary>
        static SnmpDeviceCxcForSite() 
        {
            MyType = "CXC_SITE";
            MySubType = "";
        }
        
        /// <summary>
        /// Each entry is tied to this device under the name given, and its OID differs from the
        /// others only in the second-to-last number, 1 to 12.
        /// </summary>
        public SnmpDeviceCxcForSite(CompasGlobals compasMonitoringGlobals, DeviceInfoSNMP devInfoSnmp)
           : base(compasMonitoringGlobals, devInfoSnmp) 
        {
            EntSiteName   = new EntryStringSNMP(this, "SiteName",   "1.3.6.1.4.1.7309.4.1.2.1.0");
            EntSiteCity    = new EntryStringSNMP(this, "SiteCity",    "1.3.6.1.4.1.7309.4.1.2.2.0");
            EntSiteRegion  = new EntryStringSNMP(this, "SiteRegion",  "1.3.6.1.4.1.7309.4.1.2.3.0");
            EntSiteCountry = new EntryStringSNMP(this, "SiteCountry", "1.3.6.1.4.1.7309.4.1.2.4.0");
            EntContactName = new EntryStringSNMP(this, "ContactName", "1.3.6.1.4.1.7309.4.1.2.5.0");
            EntPhoneNumber = new EntryStringSNMP(this, "PhoneNumber", "1.3.6.1.4.1.7309.4.1.2.6.0");
            EntSiteNumber  = new EntryStringSNMP(this, "SiteNumber",  "1.3.6.1.4.1.7309.4.1.2.7.0");
            EntSystemType    = new EntryStringSNMP(this, "SystemType",    "1.3.6.1.4.1.7309.4.1.2.8.0");
            EntSystemSerial  = new EntryStringSNMP(this, "SystemSerial",  "1.3.6.1.4.1.7309.4.1.2.9.0");
            EntSystemNumber  = new EntryStringSNMP(this, "SystemNumber",  "1.3.6.1.4.1.7309.4.1.2.10.0");
            EntSoftwareVersion   = new EntryStringSNMP(this, "SoftwareVersion",    "1.3.6.1.4.1.7309.4.1.2.11.0");
            // This is the last entry, at index 12.
            EntSoftwareTimeStamp = new EntryStringSNMP(this, "SoftwareTimeStamp ", "1.3.6.1.4.1.7309.4.1.2.12.0");
        }


        #region    /* Compas Management (from IManageMyIntegration) *//*****************************************************************************************************/
        public bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
        
        { 
            // Each call requests a new sub-site, so calling twice asks for two sub-sites.
            Site newSite = inventoryMgr.GetNewSubSite();
            // The proxy is not kept in a local; InitWithCXC receives this device so the proxy can
            // use its string entries.
            new ProxySiteCXC(newSite).InitWithCXC(this);
            // Reports success without checking the sub-site or the proxy.
            return true;
        }
        #endregion /**************************************************************************************************************************************/

        /// <summary>
        /// Removal does nothing and reports true.
        /// </summary>
        public bool ManageRemoval()
        {
            return true;
        }
    }
}
