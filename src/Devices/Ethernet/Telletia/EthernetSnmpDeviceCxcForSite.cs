/*
 * Represents a site-level SNMP device. A static factory creates it only for the matching type
 * string, and the constructor registers twelve string entries, each keyed by its own OID.
 * Integration then creates a new sub-site and binds it to this device through a site proxy. The
 * serial, software and extra-info getters return empty strings, and both refresh hooks do nothing.
 */
namespace ZalmeMex.Devices.Ethernet.Telletia
{
	using System;
	using ZalmeMex.Features.Inventory;
	using ZalmeMex.Features.Ethernet;
	using ZalmeMex.Features.Ethernet.DevSnmp;
	using ZalmeMex.Equipments;

	public class EthernetSnmpDeviceCxcForSite : EthernetSnmpDevice, IManageMyIntegration
	{
		public const string TypeName = "CXC_SITE";
		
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

		public override string GetDevReferenceName()
		{
			return "CXC";
		}

		public static EthernetDevice CreateIfMatchDefault(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
		{
			// Plain string equality, so a Type that differs in case, or a null Type, makes the
			// factory return null.
			if (deviceInfoEth.Type == TypeName)
			{
				return new EthernetSnmpDeviceCxcForSite(deviceInfoEth, ethDevMgr);
			}
			return null;
		}
		
		public EthernetSnmpDeviceCxcForSite(DeviceInfoEth devInfoSNMP, EthDevMgr ethDevMgr)
			: base(devInfoSNMP, ethDevMgr)
		{
			
			// Each entry gets this device as owner, a display name and a scalar OID ending in .0.
			// All twelve sit in one subtree and differ only in the next-to-last arc, 1 through 12.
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
			this.EntSoftwareTimeStamp = new EntryStringSNMP(this, "SoftwareTimeStamp ", "1.3.6.1.4.1.7309.4.1.2.12.0");
		}

		/// <summary>
		/// This is called to allow this EthernetDevice to integrated itself into his parent SiteMonitored
		/// Only usefull for Integrater and SubSite at this point
		/// </summary>
		/// <returns>true if we destroyed ourselves </returns>
		public override bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
		{
			// create site CXC. and created bind with proxy
			Site site = inventoryMgr.GetNewSubSite();
			// Always returns true, which under the contract above signals that this device counts
			// as destroyed once the proxy is bound.
			ProxySiteCxc.BindWithSite(site, this);
			return true;			
		}

		/// <summary>
		/// true si on détruit himself
		/// </summary>
		public override bool ManageRemoval()
		{
			// Always true, whatever the device state, so removal is always reported as
			// self-destruction.
			return true;
		}

		
		public override string GetSerial()
		{
			// Returns an empty string; the EntSystemSerial entry registered in the constructor is
			// not read here.
			return "";
		}

		public override string GetSoftware()
		{
			return "";
		}

		public override string GetExtraInfo()
		{
			return "";
		}

		/// <summary>
		/// Both refresh hooks are empty, so nothing in this class triggers a read of the registered
		/// entries.
		/// </summary>
		public override void RefreshSlow()
		{
			return;
		}

		public override void RefreshData()
		{
		}

	}
}
