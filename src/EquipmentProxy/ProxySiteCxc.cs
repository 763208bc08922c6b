/*
 * Presents a Site monitored through an SNMP CXC device as a set of numbered description and data
 * entries on the base proxy's BindedEqu. The constructor links the site and this proxy both ways
 * and builds a DescriptionUser for the site's locally edited fields. InitWithCxc then attaches the
 * SNMP device, initialises the site's tables, logs a cold-start event and points the device back
 * at the site. Most getters read live values from that device without a null check, so they need
 * InitWithCxc to have run first. RefreshSlow forwards slow polling to the device and marks the
 * site present.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.SnmpDevices;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.SiteMgr;

namespace ZalmeMex.EquipmentProxy {
    using CStr = ZalmeMex.Strings.CStr;

    /// <summary>
    /// Proxy exposing a site monitored through a CXC controller.
    /// </summary>
    public class ProxySiteCxc : ProxyEquipment {
        /// <summary>
        /// Built once from the site in the constructor; supplies the editable short description,
        /// info, street, province, postal code and GPS entries that are not read from the device.
        /// </summary>
        readonly DescriptionUser TheDescriptionUser;
        public Site MySite;
        /// <summary>
        /// Stays null until InitWithCxc; RefreshSlow checks for that, but the getters below do not.
        /// </summary>
        SnmpDeviceCXCForSite _snmpCxcForSite;
        /// <summary>
        /// Constructor of the ProxySiteCxc class.
        /// </summary>
        public ProxySiteCxc(Site site) : base(site) {
            MySite = site;
            // Stores a back-reference to this proxy on the site, so the site and proxy can reach
            // each other.
            site.ProxyCXC = this;
            // Must follow the MySite assignment because it is built from MySite.
            TheDescriptionUser = new DescriptionUser(MySite);
        }

        /// <summary>
        /// Always returns true; there is no failure path.
        /// </summary>
        public bool InitWithCxc(SnmpDeviceCXCForSite snmpCxcForSite) {

            // The device is stored before MySite.InitTableAll runs, so it is already set during
            // that call.
            _snmpCxcForSite = snmpCxcForSite;
            MySite.InitTableAll();

            // Records a Major-severity ColdStart event on the bound equipment, marking the moment
            // the site becomes monitored.
            BindedEqu.AddEvent(new ElementEvent( 0, CStr.Cxc.CxcSiteIsNowMonitored , CStr._site.Controller, null, SomeEnum.SeverityType.Major, SomeEnum.EventType.ColdStart));
            // Completes the link in the other direction: the device now refers to this site.
            snmpCxcForSite.EquipmentSimpleLink = MySite;
            return true;
        }

        /// <summary>
        /// Initialise the table of description of the site.
        /// </summary>
        public override void InitTableDescription() {
            #region ElementDescription
            // Each entry is constructed and its reference discarded, so it takes effect only
            // through what its constructor does with BindedEqu. Entry numbers are not consecutive:
            // 1–4, 7–8, 11–16, 31–33 and 51–54. This is the only entry here with an explicit
            // setter, SetId.
            new ElementDescription(BindedEqu, 1,
                                   CStr._site.SiteNumber,
                                   CStr._site.Site,
                                   null,
                                   GetId,
                                   SetId,
                                   "The identification number of the site");
            // Read-only pattern used throughout: the value comes live from the SNMP device and the
            // setter delegate always answers ReadOnlyVariable.
            new ElementDescription(BindedEqu, 2,
                                   CStr._site.SiteName,
                                   CStr._site.Site,
                                   null,
                                   GetName,
                                   delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                                   "The name of the site");
            // Passes a DescriptionUser member in place of a getter and setter pair, so this value
            // is kept locally rather than read from the device.
            new ElementDescription(BindedEqu, 3,
                                   CStr._site.ShortDescription,
                                   CStr._site.Site,
                                   null,
                                   TheDescriptionUser.ShortDescription,
                                   "A short description of the site");
            new ElementDescription(BindedEqu, 4,
                                   CStr._site.Info,
                                   CStr._site.Site,
                                   null,
                                   TheDescriptionUser.Info,
                                   "Some more information about the site");
            new ElementDescription(BindedEqu, 7,
                                   CStr._site.ContactName,
                                   CStr._site.Contact,
                                   null,
                                   GetContactName,
                                   delegate {return SomeEnum.SetValueCode.ReadOnlyVariable;},
                                   "Contact Name");
            new ElementDescription(BindedEqu, 8,
                                   CStr._site.PhoneNumber,
                                   CStr._site.Contact,
                                   null,
                                   GetPhoneNumber,
                                   delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                                   "Phone Number");
            // The address is split by source: street, province and postal code come from
            // DescriptionUser, while city, region and country are read-only values from the
            // device.
            new ElementDescription(BindedEqu, 11,
                                   CStr._site.Street,
                                   CStr._site.Address,
                                   null,
                                   TheDescriptionUser.TheAddress.Street,
                                   "Street part of the site address");
            new ElementDescription(BindedEqu, 12,
                                   CStr._site.City,
                                   CStr._site.Address,
                                   null,
                                   GetCity,
                                   delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                                   "City part of the site address");
            new ElementDescription(BindedEqu, 13,
                                   CStr._site.Province,
                                   CStr._site.Address,
                                   null,
                                   TheDescriptionUser.TheAddress.Province,
                                   "Province part of the site address");
            new ElementDescription(BindedEqu, 14,
                                   CStr._site.PostalCode,
                                   CStr._site.Address,
                                   null,
                                   TheDescriptionUser.TheAddress.PostalCode,
                                   "Postal Code part of the site address");
            new ElementDescription(BindedEqu, 15,
                                   CStr._site.Region,
                                   CStr._site.Address,
                                   null,
                                   GetRegion,
                                   delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                                   "Region part of the site address");
            new ElementDescription(BindedEqu, 16,
                                   CStr._site.Country,
                                   CStr._site.Address,
                                   null,
                                   GetCountry,
                                   delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                                   "Country part of the site address");
            // The three GPS entries end with LicInfo.Asset as an extra argument, unlike the other
            // entries.
            new ElementDescription(BindedEqu, 31,
                                   CStr._site.Latitude,
                                   CStr._site.Site,
                                   CStr._site.GPSPosition,
                                   TheDescriptionUser.TheGpsPosition.Latitude,
                                   "The latitude of the site",LicInfo.Asset);
            new ElementDescription(BindedEqu, 32,
                                   CStr._site.Longitude,
                                   CStr._site.GPSPosition,
                                   null,
                                   TheDescriptionUser.TheGpsPosition.Longitude,
                                   "The longitude of the site", LicInfo.Asset);
            new ElementDescription(BindedEqu, 33,
                                   CStr._site.Altitude,
                                   CStr._site.GPSPosition,
                                   null,
                                   TheDescriptionUser.TheGpsPosition.Altitude,
                                   "The altitude of the site", LicInfo.Asset);
            // Labelled with a literal via StrPtr.New instead of a CStr constant; entry 54 does the
            // same.
            new ElementDescription(BindedEqu, 51,
                                   StrPtr.New("System Type"),
                                   CStr.Gen.General,
                                   null,
                                   GetSystemType,
                                   delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                                   "The type of system being monitored by the agent");
            // Entries 51–54 read the device objects' Value, whereas the site and contact getters
            // read ValueString.
            new ElementDescription(BindedEqu, 52,
                                   CStr.DcSyst.Reference,
                                   CStr.Gen.General,
                                   null,
                                   GetSystemSerial,
                                   delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                                   "The serial number of the monitored system");
            new ElementDescription(BindedEqu, 53,
                                   CStr.Gen.SoftwareVersion,
                                   CStr.Gen.Software,
                                   null,
                                   GetSoftwareVersion,
                                   delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                                   "The version of software running on the monitored system");
            new ElementDescription(BindedEqu, 54,
                                   StrPtr.New("Software Time Stamp"),
                                   CStr.Gen.Software,
                                   null,
                                   GetSoftwareTimeStamp,
                                   delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                                   "The time stamp of the software running on the monitored system");
            #endregion
        }
        /// <summary>
        /// Initialise the table of data of the site.
        /// </summary>
        public override void InitTableData() {
            #region ElementData
            // The only data entry: the device's current IP address. Its second delegate always
            // returns 0, and recording is disabled by default.
            new ElementData(BindedEqu, 1,
                            CStr._site.CurrentIPAddress,
                            CStr._site.Network,
                            null,
                            SomeEnum.Unit.opValue,
                            GetIpAddress,
                            delegate {return 0;} ,
                            RecordMode.DisabledByDefault,
                            "This is the actual IP address of the Comp@s platform. If the Ethernet cable is not correctly connected, the address will be 0.0.0.0.");
            #endregion
        }
        /// <summary>
        /// A slow interval has passed for the site... perform slow updates.
        /// </summary>
        public override void RefreshSlow() {
            // Before InitWithCxc this does nothing, and Present keeps whatever value it had.
            if (_snmpCxcForSite != null) {
               _snmpCxcForSite.RefreshSlow();
                // Set only after the device refresh returns. It is set to true on every slow tick
                // once a device is attached and is never cleared here.
                MySite.Present = true;
            }
        }

        /// <summary>
        /// Formats the Id with the shared culture from CompasStaticVars, so the text does not
        /// depend on the thread's culture.
        /// </summary>
        string GetId() { return MySite.Id.ToString(CompasStaticVars.TheCultureInfo); }
        SomeEnum.SetValueCode SetId(string value) {
            uint temp = 0;
            // The bounds passed are 0 and int.MaxValue, which is narrower than uint's range.
            // MySite.Id is written only when the parse succeeds. For example, "42" sets Id to 42
            // and returns Ok, while text that fails leaves Id unchanged and returns InvalidData.
            bool isOk = SomeFunctions.TryParseAndWriteUInt(value, ref temp, 0, int.MaxValue);
            if(isOk) {
                MySite.Id = temp;
                return  SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.InvalidData;
        }
        /// <summary>
        /// Like every device getter below, this dereferences _snmpCxcForSite directly. If it is
        /// called before InitWithCxc, it throws NullReferenceException.
        /// </summary>
        string GetName() {
            return  _snmpCxcForSite.EntSiteName.ValueString;
        }
        string GetContactName() {
            return _snmpCxcForSite.EntContactName.ValueString;
        }
        string GetPhoneNumber() {
            return _snmpCxcForSite.EntPhoneNumber.ValueString;
        }
        string GetCity() {
            return _snmpCxcForSite.EntSiteCity.ValueString;
        }
        string GetRegion() {
            return _snmpCxcForSite.EntSiteRegion.ValueString;
        }
        string GetCountry() {
            return _snmpCxcForSite.EntSiteCountry.ValueString;
        }
        /// <summary>
        /// Returns the raw Value of the device object rather than its ValueString.
        /// </summary>
        string GetSystemType() {
            return _snmpCxcForSite.EntSystemType.Value;
        }
        string GetSystemSerial() {
            return _snmpCxcForSite.EntSystemSerial.Value;
        }
        string GetSoftwareVersion() {
            return _snmpCxcForSite.EntSoftwareVersion.Value;
        }
        string GetSoftwareTimeStamp() {
            return _snmpCxcForSite.EntSoftwareTimeStamp.Value;
        }
        /// <summary>
        /// Read from the device's DeviceInfoSnmp rather than from a site-specific device field.
        /// </summary>
        string GetIpAddress() {
            return _snmpCxcForSite.DeviceInfoSnmp.IpAddress;
        }
    }
}
