namespace ZalmeMex.Devices.Ethernet.Telletia
{
	using System;
	using ZalmeMex.Features.Inventory;
	using ZalmeMex.Features.Ethernet;
	using ZalmeMex.Features.Ethernet.DevSnmp;
	using ZalmeMex.Equipments;

	/// <summary>
	/// Device that reads an inverter system's module count over SNMP and attaches an inverter
	/// system record to every monitored site bound to a ProxySiteCxc.
	/// </summary>
	public class EthernetSnmpDeviceCxcForInverterSystem : EthernetSnmpDevice, IManageMyIntegration
	{
		public const string TypeName = "CXC_INVERTER";

		public EntryIntSNMP NumberOfModule;
		
        public override string GetDevReferenceName()
		{
			return "CXC";
		}

		/// <summary>
		/// Factory hook: returns a device only when the configured type is exactly "CXC_INVERTER"
		/// (case-sensitive), otherwise null so other factories can try.
		/// </summary>
		public static EthernetDevice CreateIfMatchDefault(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
		{
			if (deviceInfoEth.Type == TypeName)
			{
				return new EthernetSnmpDeviceCxcForInverterSystem(deviceInfoEth, ethDevMgr);
			}
			return null;
		}
		
		public EthernetSnmpDeviceCxcForInverterSystem(DeviceInfoEth devInfoSNMP, EthDevMgr ethDevMgr)
			: base(devInfoSNMP, ethDevMgr)
		{
			this.NumberOfModule = new EntryIntSNMP(this, "NumberOfModule", "1.3.6.1.4.1.7309.10.5.1.0");
			
		}

		/// <summary>
		/// This is called to allow this EthernetDevice to integrated itself into his parent SiteMonitored
		/// Only usefull for Integrater and SubSite at this point
		/// </summary>
		/// <returns>true if we destroyed ourselves </returns>
		public override bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
		{
			foreach (Site site in inventoryMgr.Site.DicoMonitoredSites.Values)
			{
				// Only sites already bound to a ProxySiteCxc are touched; all other monitored
				// sites are skipped.
				ProxySiteCxc proxySiteCxc = site.Proxy as ProxySiteCxc;
				if (proxySiteCxc == null)
					continue;
				
				// Energy system 1 is created on demand so the inverter system below has a parent.
				if (site.EnergySystem1 == null)
					EnergySystem.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, site, 1, 0);
				
				// Rechecked because the create call's result is not used; if EnergySystem1 is
				// still null the site is left alone.
				if (site.EnergySystem1 != null)
				{
					// An inverter system is only added while none exists, so repeated calls do not
					// add duplicates.
					if (site.EnergySystem1.DicoInverterSystems.Count == 0)
					{
						// create inverter system
						InverterSystem inverterSystem = InverterSystem.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, site.EnergySystem1, 1, 0);
						// An existing proxy is kept; only an unbound inverter system is bound to
						// this device.
						if (inverterSystem.Proxy == null)
						{
							// create proxy and bind it to inverter system.
							ProxyInverterSystemCxc.BindWithInverterSystem(inverterSystem, this);
							break;
						}
					}
				}
			}
			// Always false: this device stays alive after integration and may be integrated again.
			return false;
		}

		/// <summary>
		/// true si on détruit himself
		/// </summary>
		public override bool ManageRemoval()
		{
			return true;
		}

		
		public override string GetSerial()
		{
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

		public override void RefreshSlow()
		{
			return;
		}

		public override void RefreshData()
		{
		}

	}
}
