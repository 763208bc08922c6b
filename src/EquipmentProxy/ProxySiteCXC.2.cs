/*
 * Binds a CXC SNMP device to a Site equipment. It exposes site description fields and one network
 * data item. The constructor registers the proxy on the site as ProxyCXC. InitWithCXC then stores
 * the device, builds the site's tables, logs a monitoring event and links the device back to the
 * site. The description table mixes two kinds of value: read-only ones fetched live from SNMP
 * entries each time they are read, and editable ones held in a local DescriptionUser. The GPS
 * setters pass bounds to the stored value. RefreshSlow is inert until the device has been stored.
 */
using System;


using ZalmeMex.Elements;
using ZalmeMex.Helpers;
using ZalmeMex.Devices.Ethernet.Telletia;
using ZalmeMex.SnmpDevices;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;
using ZalmeMex.Models;


namespace ZalmeMex.EquipmentProxy
{
    public class ProxySiteCXC: ProxyEquipment
    {
        /// <summary>
        /// This holds the user-editable values: short description, info, street, province, postal
        /// code and GPS position. It is created once per proxy with a null argument, and the
        /// setters below write only into it.
        /// </summary>
        readonly Features.SiteMgr.DescriptionUser TheDescriptionUser = new Features.SiteMgr.DescriptionUser(null);

        public string Rs485ExtensionsConfig = "";

        public Site MySite;
        


        /// <summary>
        /// This is null until InitWithCXC runs. Every read-only description getter and the IP data
        /// getter dereference it, so they must not be invoked before then.
        /// </summary>
        private SnmpDeviceCxcForSite _snmpCxcForSite;




        public ProxySiteCXC(Site site)
            : base(site)
        {
            MySite = site;

            // The back-reference lets code holding the site reach this proxy.
            MySite.ProxyCXC = this;
        }






        /// <summary>
        /// The device is stored before InitTableAll so that the delegates created while the tables
        /// are built capture a proxy whose device is already set. The method always returns true.
        /// </summary>
        public bool InitWithCXC(SnmpDeviceCxcForSite snmpCxcForSite)
        {
            _snmpCxcForSite = snmpCxcForSite;


            MySite.InitTableAll();

            BindedEqu.AddEvent(new ElementEvent(BindedEqu.GetUniqueEventId(), "CXC Site Is Now Monitored", SomeEnum.SeverityType.Major, SomeEnum.EventType.ColdStart));

            // This back-links the device to the site it feeds.
            snmpCxcForSite.EquipmentSimpleLink = MySite;

            return true;
        }







        public override void InitTableDescription()
        {
            
            // The getter formats the id with the shared culture. The setter accepts only values
            // from 0 to 2147483647, which is int.MaxValue, even though Id is a uint. On success it
            // returns Ok; on failure Id is left untouched and InvalidData is returned.
            new ElementDescription(BindedEqu, 1, "Site Number", "Site", "",
                delegate { return MySite.Id.ToString(CompasStaticVars.TheCultureInfo); }
                , delegate(string value)
                    {
                        uint tempId = 0;

                        if (SomeFunctions.TryParseAndWriteUInt(value, ref tempId, 0, 2147483647))
                        {
                            MySite.Id = tempId;
                            return SomeEnum.SetValueCode.Ok;
                        }

                        return SomeEnum.SetValueCode.InvalidData;
                    
                    }
                , "The identification number of the site"
                );

            // The name comes from the device on every read. Writes are refused with
            // ReadOnlyVariable.
            new ElementDescription(BindedEqu, 2, "Site Name", "Site", "",
                delegate { return _snmpCxcForSite.EntSiteName.ValueString; }
                , delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; }
                , "The name of the site"
                );

            // The text is stored in DescriptionUser as given and accepted with Ok. It is not
            // checked or limited.
            new ElementDescription(BindedEqu, 3, "Short Description", "Site", ""


                , delegate
                {
                    return TheDescriptionUser.ShortDescription.Value;
                }
                , delegate(string value)
                {
                    TheDescriptionUser.ShortDescription.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                }
                , "A short description of the site"
                );

            new ElementDescription(BindedEqu, 4, "Info", "Site", ""
                , delegate
                {
                    return TheDescriptionUser.Info.Value;
                }
                , delegate(string value)
                {
                    TheDescriptionUser.Info.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                }
                , "Some more information about the site"
                );

            // The contact fields are read live from the device and cannot be written through this
            // table.
            new ElementDescription(BindedEqu, 7, "Contact Name", "Contact", ""
                , delegate { return _snmpCxcForSite.EntContactName.ValueString; }
                , delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; }
                , "Contact Name"
                );

            new ElementDescription(BindedEqu, 8, "Phone Number", "Contact", ""
                , delegate { return _snmpCxcForSite.EntPhoneNumber.ValueString; }
                , delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; }
                , "Phone Number"
                );





            // In the address group, street, province and postal code are editable and stored
            // locally. City, region and country are read-only and come from the device.
            new ElementDescription(BindedEqu, 11, "Street", "Address", ""
                , delegate { return TheDescriptionUser.TheAddress.Street.Value;}
                , delegate(string value) { TheDescriptionUser.TheAddress.Street.Value = value; return SomeEnum.SetValueCode.Ok; }
                , "Street part of the site address"
                );

            new ElementDescription(BindedEqu, 12, "City", "Address", ""
                , delegate { return _snmpCxcForSite.EntSiteCity.ValueString; }
                , delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; }
                , "City part of the site address"
                );

            new ElementDescription(BindedEqu, 13, "Province", "Address", ""
                , delegate { return TheDescriptionUser.TheAddress.Province.Value;}
                , delegate(string value) { TheDescriptionUser.TheAddress.Province.Value = value; return SomeEnum.SetValueCode.Ok; }
                , "Province part of the site address"
                );

            new ElementDescription(BindedEqu, 14, "Postal Code", "Address", ""
                , delegate { return TheDescriptionUser.TheAddress.PostalCode.Value;}
                , delegate(string value) { TheDescriptionUser.TheAddress.PostalCode.Value = value; return SomeEnum.SetValueCode.Ok; }
                , "Postal Code part of the site address"
                );

            new ElementDescription(BindedEqu, 15, "Region", "Address", ""
                , delegate { return _snmpCxcForSite.EntSiteRegion.ValueString; }
                , delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; }
                , "Region part of the site address"
                );
            new ElementDescription(BindedEqu, 16, "Country", "Address", ""
                , delegate { return _snmpCxcForSite.EntSiteCountry.ValueString; }
                , delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; }
                , "Country part of the site address"
                );




            // The getter formats with the shared number format. The setter passes the bounds -90
            // to 90 to SetValue and hands TrySet whether that returned Ok. This item and the next
            // two carry the LicOptions.Asset option, unlike the other descriptions.
            new ElementDescription(BindedEqu, 31, "Latitude", "GPS Position", "", 
                delegate { return TheDescriptionUser.TheGpsPosition.Latitude.Value.ToString(CompasStaticVars.TheNumberFormat); }
                , delegate(string value) { return TrySet(TheDescriptionUser.TheGpsPosition.Latitude.SetValue(value, -90, 90) == SomeEnum.SetValueCode.Ok); }
                , "The latitude of the site"
                , SomeEnum.LicOptions.Asset
                );

            // This works like latitude, but SetValue is given the bounds -180 to 180.
            new ElementDescription(BindedEqu, 32, "Longitude", "GPS Position", "", 
                delegate { return TheDescriptionUser.TheGpsPosition.Longitude.Value.ToString(CompasStaticVars.TheNumberFormat); }
                , delegate(string value) { return TrySet(TheDescriptionUser.TheGpsPosition.Longitude.SetValue(value, -180, 180) == SomeEnum.SetValueCode.Ok); }
                , "The longitude of the site"
                , SomeEnum.LicOptions.Asset
                );

            // This works like latitude, but SetValue is given the bounds -6000 to 6000.
            new ElementDescription(BindedEqu, 33, "Altitude", "GPS Position", "", 
                delegate { return TheDescriptionUser.TheGpsPosition.Altitude.Value.ToString(CompasStaticVars.TheNumberFormat); }
                , delegate(string value) { return TrySet(TheDescriptionUser.TheGpsPosition.Altitude.SetValue(value, -6000, 6000) == SomeEnum.SetValueCode.Ok); }
                , "The altitude of the site"
                , SomeEnum.LicOptions.Asset
                );


            // From here on the getters return the entries' Value instead of ValueString. All four
            // are read-only.
            new ElementDescription(
                BindedEqu,
                51,
                "System Type",
                "General",
                "",
                delegate { return _snmpCxcForSite.EntSystemType.Value; },
                delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                "The type of system being monitored by the agent"
                );

            new ElementDescription(
                BindedEqu,
                52,
                "Reference",
                "General",
                "",
                delegate { return _snmpCxcForSite.EntSystemSerial.Value; },
                delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                "The serial number of the monitored system"
                );

            new ElementDescription(
                BindedEqu,
                53,
                "Software Version",
                "Software",
                "",
                delegate { return _snmpCxcForSite.EntSoftwareVersion.Value; },
                delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                "The version of software running on the monitored system"
                );

            new ElementDescription(
                BindedEqu,
                54,
                "Software Time Stamp",
                "Software",
                "",
                delegate { return _snmpCxcForSite.EntSoftwareTimeStamp.Value; },
                delegate { return SomeEnum.SetValueCode.ReadOnlyVariable; },
                "The time stamp of the software running on the monitored system"
                );
        }


        public override void InitTableData()
        {
            

            // This is the only data item. Its value is the device's current IP address, and the
            // second delegate always returns 0.
            new ElementData(
                BindedEqu,
                1,
                "Current IP Address",
                "Network",
                "",
                SomeEnum.Unit.None,
                delegate { return _snmpCxcForSite.DeviceInfoSnmp.IpAddress; },
                delegate { return 0; },
                false,
                "This is the actual IP address of the Comp@s platform. If the Ethernet cable is not correctly connected, the address will be 0.0.0.0."
                );
        }




        /// <summary>
        /// Does nothing until InitWithCXC has run; after each slow refresh the site, and its energy system if it
        /// has one (no device links it again after DeviceInventory.LoadInventory has loaded it absent), are marked
        /// present.
        /// </summary>
        public override void RefreshSlow()
        {
            if (_snmpCxcForSite == null)
                return;

            _snmpCxcForSite.RefreshSlow();

            MySite.Present = true;
            if (MySite.EnergySystem1 != null)
                MySite.EnergySystem1.Present = true;
        }








    }
}
