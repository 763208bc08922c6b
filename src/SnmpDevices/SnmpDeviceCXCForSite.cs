using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.SnmpDevices
{
	/// <summary>
	/// Device model for the site of a CXC controller: the site's identity strings read over SNMP
	/// (1.3.6.1.4.1.7309.4.1.2 subtree). ProxySiteCxc shows them on the monitored site.
	/// </summary>
	public class SnmpDeviceCXCForSite : SnmpDevice
	{
		public EntryStringSNMP EntSiteName;
		public EntryStringSNMP EntSiteCity;
		public EntryStringSNMP EntSiteRegion;
		public EntryStringSNMP EntSiteCountry;
		public EntryStringSNMP EntContactName;
		public EntryStringSNMP EntPhoneNumber;
		public EntryStringSNMP EntSiteNumber;
		public EntryStringSNMP EntSystemType;
		public EntryStringSNMP EntSystemSerial;
		public EntryStringSNMP EntSystemNumber;
		public EntryStringSNMP EntSoftwareVersion;
		public EntryStringSNMP EntSoftwareTimeStamp;

		static SnmpDeviceCXCForSite()
		{
			MyType = "CXC_SITE";
			MySubType = "";
		}

		public SnmpDeviceCXCForSite(CompasGlobals compasMonitoringGlobals, DeviceInfoSNMP devInfoSNMP)
			: base(compasMonitoringGlobals, devInfoSNMP)
		{
			this.EntSiteName = new EntryStringSNMP(this, "SiteName", "1.3.6.1.4.1.7309.4.1.2.1.0");
			this.EntSiteCity = new EntryStringSNMP(this, "SiteCity", "1.3.6.1.4.1.7309.4.1.2.2.0");
			this.EntSiteRegion = new EntryStringSNMP(this, "SiteRegion", "1.3.6.1.4.1.7309.4.1.2.3.0");
			this.EntSiteCountry = new EntryStringSNMP(this, "SiteCountry", "1.3.6.1.4.1.7309.4.1.2.4.0");
			this.EntContactName = new EntryStringSNMP(this, "ContactName", "1.3.6.1.4.1.7309.4.1.2.5.0");
			this.EntPhoneNumber = new EntryStringSNMP(this, "PhoneNumber", "1.3.6.1.4.1.7309.4.1.2.6.0");
			this.EntSiteNumber = new EntryStringSNMP(this, "SiteNumber", "1.3.6.1.4.1.7309.4.1.2.7.0");
			this.EntSystemType = new EntryStringSNMP(this, "SystemType", "1.3.6.1.4.1.7309.4.1.2.8.0");
			this.EntSystemSerial = new EntryStringSNMP(this, "SystemSerial", "1.3.6.1.4.1.7309.4.1.2.9.0");
			this.EntSystemNumber = new EntryStringSNMP(this, "SystemNumber", "1.3.6.1.4.1.7309.4.1.2.10.0");
			this.EntSoftwareVersion = new EntryStringSNMP(this, "SoftwareVersion", "1.3.6.1.4.1.7309.4.1.2.11.0");
			this.EntSoftwareTimeStamp = new EntryStringSNMP(this, "SoftwareTimeStamp", "1.3.6.1.4.1.7309.4.1.2.12.0");
		}
	}
}
