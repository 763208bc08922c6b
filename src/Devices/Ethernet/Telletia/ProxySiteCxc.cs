/*
 * Presents a monitored site as proxy equipment whose parameter tables are filled from an SNMP
 * device object bound to it. BindWithSite is the only way to build one. The constructor stores the
 * site and wraps it in a DescriptionUser, then InitWithCxc stores the device, initialises the
 * site's tables, logs a cold-start event and points the device back at the site. Description
 * entries either take their value from the DescriptionUser or read it live from the device, and
 * the device-backed ones refuse writes except the site number. RefreshSlow forwards polling to the
 * device and marks the site present.
 */
namespace ZalmeMex.Devices.Ethernet.Telletia {
    using ZalmeMex.CStr;
    using ZalmeMex.Elements;
    using ZalmeMex.EquipmentBase;
    using ZalmeMex.EquipmentProxy;
    using ZalmeMex.Entry;
    using ZalmeMex.Equipments;
    using ZalmeMex.Features.SiteMgr;
    using ZalmeMex.Features.Strings;
    using System;

    /// <summary>
    /// State is shared with the bound device both ways: this proxy holds the device, and
    /// InitWithCxc makes the device hold the site through EquipmentSimpleLink.
    /// </summary>
    public class ProxySiteCxc : ProxyEquipment {
        /// <summary>
        /// Backs the description entries that pass one of its members (short description, info,
        /// street, province, postal code, GPS fields) instead of a getter and setter pair, so it
        /// must exist before InitTableDescription reads those members.
        /// </summary>
        private readonly DescriptionUser _theDescriptionUser;
        /// <summary>
        /// Public and writable; the getter for entry 1 and MySetSite read and write its Id, and
        /// RefreshSlow sets its Present flag.
        /// </summary>
        public Site MySite;
        /// <summary>
        /// Source of every device-backed value; the getters dereference it without a null check, so
        /// they rely on the constructor having stored a non-null device.
        /// </summary>
        private EthernetSnmpDeviceCxcForSite _ethernetSnmpCxcForSite;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ProxySiteCxc(Site site, EthernetSnmpDeviceCxcForSite ethernetSnmpCxcForSite)
            : base(site) {
            MySite = site;

            // Built before InitWithCxc, so it is already set if the table initialisation started
            // there reaches InitTableDescription.
            _theDescriptionUser = new DescriptionUser(MySite);

            // The device argument is stored only through this call; passing null leaves the
            // getters without a source and makes RefreshSlow do nothing.
            InitWithCxc(ethernetSnmpCxcForSite);
        }

        /// <summary>
        /// Factory wrapping the private constructor, so every instance gets its site and device at
        /// creation; _ethernetSnmpCxcForSite is assigned only in InitWithCxc.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ProxySiteCxc BindWithSite(Site site, EthernetSnmpDeviceCxcForSite ethernetSnmpDeviceCxcForSite) {
            return new ProxySiteCxc(site, ethernetSnmpDeviceCxcForSite);
        }

        /// <summary>
        /// Runs once from the constructor. It stores the device first, so anything reached from
        /// InitTableAll that calls the getters below finds it set, then records the event, and
        /// links the device to the site last.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitWithCxc(EthernetSnmpDeviceCxcForSite ethernetSnmpCxcForSite) {
            _ethernetSnmpCxcForSite = ethernetSnmpCxcForSite;
            MySite.InitTableAll();
            // Recorded on every construction, so calling BindWithSite again for the same site adds
            // a further Major cold-start event.
            BindedEqu.AddEvent(ElementEvent.NewColdStart(CStrSpecCxc.CxcSiteIsNowMonitored, CStrGeneric.Controller, null, SomeEnum.SeverityType.Major));
            
            // Back-link that gives the device object a reference to this site as its equipment.
            ethernetSnmpCxcForSite.EquipmentSimpleLink = MySite;
        }

        /// <summary>
        /// Registers each site parameter under a fixed number on BindedEqu, with a name, a group
        /// and a help text. The numbers are not contiguous (1 to 4, 7, 8, 11 to 16, 31 to 33, 51 to
        /// 54) and each is used once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void InitTableDescription() {
            #region Automatic Code

				// Start of Automatic Region of Code
				new ElementDescription(BindedEqu, 1, CStrSite.SiteNumber, CStrGeneric.Site, null,
                    (EntryDelegates.MyGetDelegate) get96_100, MySetSite,
                    "The identification number of the site");
				new ElementDescription(BindedEqu, 2, CStrSite.SiteName, CStrGeneric.Site, null,
                    (EntryDelegates.MyGetDelegate) get96_51, MySetName,
                    "The name of the site");
				// Here and for street, province, postal code and the GPS fields, a DescriptionUser
				// member is passed in place of a getter and setter, so the value comes from the
				// DescriptionUser rather than from the device.
				new ElementDescription(BindedEqu, 3, CStrSite.ShortDescription, CStrGeneric.Site, null,
                    _theDescriptionUser.ShortDescription,
                    "A short description of the site");
				new ElementDescription(BindedEqu, 4, CStrSite.Info, CStrGeneric.Site, null,
                    _theDescriptionUser.Info,
                    "Some more information about the site");
				// The contact, city, region and country entries read from the device, and their
				// setters return ReadOnlyVariable, so edits through the table are rejected.
				new ElementDescription(BindedEqu, 7, CStrSite.ContactName, CStrSite.Contact, null,
                    (EntryDelegates.MyGetDelegate) get96_99, MySetContactName,
                    "Contact Name");
				new ElementDescription(BindedEqu, 8, CStrSite.PhoneNumber, CStrSite.Contact, null,
                    (EntryDelegates.MyGetDelegate) get96_98, MySetPhoneNumber,
                    "Phone Number");
                new ElementDescription(BindedEqu, 11, CStrSite.Street, CStrSite.Address, null,
                    _theDescriptionUser.TheAddress.Street,
                    "Street part of the site address");
                new ElementDescription(BindedEqu, 12, CStrSite.City, CStrSite.Address, null,
                    (EntryDelegates.MyGetDelegate) get96_97, MySetAddress,
                    "City part of the site address");
                new ElementDescription(BindedEqu, 13, CStrSite.Province, CStrSite.Address, null,
                    _theDescriptionUser.TheAddress.Province,
                    "Province part of the site address");
                new ElementDescription(BindedEqu, 14, CStrSite.PostalCode, CStrSite.Address, null,
                     _theDescriptionUser.TheAddress.PostalCode,
                    "Postal Code part of the site address");
				new ElementDescription(BindedEqu, 15, CStrSite.Region, CStrSite.Address, null,
                    (EntryDelegates.MyGetDelegate) get96_95, MySetRegion,
                    "Region part of the site address");
				new ElementDescription(BindedEqu, 16, CStrSite.Country, CStrSite.Address, null,
                    (EntryDelegates.MyGetDelegate) get96_94, MySetCountry,
                    "Country part of the site address");
                new ElementDescription(BindedEqu, 31, CStrSite.Latitude, CStrGeneric.Site, CStrSite.GpsPosition,
                    _theDescriptionUser.TheGpsPosition.Latitude,
                    "The latitude of the site");
                new ElementDescription(BindedEqu, 32, CStrSite.Longitude, CStrSite.GpsPosition, null,
                    _theDescriptionUser.TheGpsPosition.Longitude,
                    "The longitude of the site");
                new ElementDescription(BindedEqu, 33, CStrSite.Altitude, CStrSite.GpsPosition, null,
                    _theDescriptionUser.TheGpsPosition.Altitude, 
                    "The altitude of the site");
				// The name is built with InternalStr.New from a literal rather than taken from
				// CStrGeneric or CStrSite like the other entries; entry 54 does the same.
				new ElementDescription(BindedEqu, 51, InternalStr.New("System Type"), CStrGeneric.General, null,
                    (EntryDelegates.MyGetDelegate) get96_71, MySetSystemType,
                    "The type of system being monitored by the agent");
				new ElementDescription(BindedEqu, 52, CStrGeneric.Reference, CStrGeneric.General, null,
                    (EntryDelegates.MyGetDelegate) get96_70, MySetSystemSerial,
                    "The serial number of the monitored system");
				new ElementDescription(BindedEqu, 53, CStrGeneric.SoftwareVersion, CStrGeneric.Software, null,
                    (EntryDelegates.MyGetDelegate) get96_69, MySetSoftwareVersion,
                    "The version of software running on the monitored system");
				new ElementDescription(BindedEqu, 54, InternalStr.New("Software Time Stamp"), CStrGeneric.Software, null,
                    (EntryDelegates.MyGetDelegate) get96_68,  MySetSoftwareTimeStamp,
                    "The time stamp of the software running on the monitored system");
				// End of Automatic Region of Code

            #endregion
        }

        /// <summary>
        /// Declares the only data entry: the device's IPv4 address as text, with no unit, with Get0
        /// passed after the getter, and with recording disabled by default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void InitTableData() {
            #region Automatic Code

				// Start of Automatic Region of Code
				new ElementData(BindedEqu, 1, CStrSite.Ipv4Address, CStrSite.Network, null,
                    Unit.None,
                    (EntryDelegates.MyGetDelegate) get96_65, Get0, RecordMode.DisabledByDefault,
                    "This is the actual IP address of the Compas platform. If the Ethernet cable is not correctly connected, the address will be 0.0.0.0.");
				// End of Automatic Region of Code

            #endregion
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void RefreshSlow() {
            // When no device is bound, nothing is refreshed and Present is left as it was.
            if (_ethernetSnmpCxcForSite != null) {
                _ethernetSnmpCxcForSite.RefreshSlow();
                // Set after every device refresh that returns normally, whatever the device read;
                // a refresh that throws leaves Present unchanged.
                MySite.Present = true;
            }
        }
        
        #region Automatic Callback Code
		/// <summary>
		/// Value of entry 1; formatting uses StringMgr.TheCultureInfo rather than the thread
		/// culture, so the text follows that shared culture.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_100()
		{
			return MySite.Id.ToString(StringMgr.TheCultureInfo);
		}

		/// <summary>
		/// The only writable device-side entry. It parses the text and stores it as the site Id:
		/// "42" sets Id to 42 and returns Ok, while text that TryParseAndWriteUInt rejects leaves
		/// Id unchanged and returns InvalidData.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private SomeEnum.SetValueCode MySetSite(string value)
        {
            uint dummy = 0;

            // The bounds passed are 0 and int.MaxValue, narrower than the full uint range that
            // dummy could hold.
            if(SomeFunctions.TryParseAndWriteUInt(value, ref dummy, 0, int.MaxValue)) {
            MySite.Id = dummy;
            return SomeEnum.SetValueCode.Ok;
            }

            return SomeEnum.SetValueCode.InvalidData;
		}

		/// <summary>
		/// Reads the device's site name through ValueString; the getters down to the country one
		/// all use ValueString.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_51()
		{
			return _ethernetSnmpCxcForSite.EntSiteName.ValueString;
		}

		/// <summary>
		/// Static because it ignores both the instance and the text; the site name cannot be
		/// changed through this table.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetName(string a)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_99()
		{
			return _ethernetSnmpCxcForSite.EntContactName.ValueString;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetContactName(string a)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_98()
		{
			return _ethernetSnmpCxcForSite.EntPhoneNumber.ValueString;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetPhoneNumber(string a)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_97()
		{
			return _ethernetSnmpCxcForSite.EntSiteCity.ValueString;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetAddress(string value)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_95()
		{
			return _ethernetSnmpCxcForSite.EntSiteRegion.ValueString;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetRegion(string value)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_94()
		{
			return _ethernetSnmpCxcForSite.EntSiteCountry.ValueString;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetCountry(string a)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}
		
		/// <summary>
		/// From here the getters return the device entry's Value instead of its ValueString.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_71()
		{
			return _ethernetSnmpCxcForSite.EntSystemType.Value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetSystemType(string a)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_70()
		{
			return _ethernetSnmpCxcForSite.EntSystemSerial.Value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetSystemSerial(string a)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_69()
		{
			return _ethernetSnmpCxcForSite.EntSoftwareVersion.Value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetSoftwareVersion(string a)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_68()
		{
			return _ethernetSnmpCxcForSite.EntSoftwareTimeStamp.Value;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SomeEnum.SetValueCode MySetSoftwareTimeStamp(string a)
		{
			return SomeEnum.SetValueCode.ReadOnlyVariable;
		}

		/// <summary>
		/// Source of the data entry: the IP address text held in the device's DeviceInfoEth.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string get96_65()
		{
			return _ethernetSnmpCxcForSite.DeviceInfoEth.IpAddress;
		}

		/// <summary>
		/// Returns a boxed int 0 on every call, whatever the state of the site or device.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static object Get0()
		{
			return 0;
		}
		#endregion Automatic Callback Code
	}
}
