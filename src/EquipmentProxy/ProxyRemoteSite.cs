/*
 * Presents a remote site as tables of description, alarm, data, config and control elements bound
 * to the site equipment, and decodes a packed status word (AlarmVector) into alarm states.
 * Description entries read and write fields of a user description object, and the address fields
 * can be copied from the top-level site. Alarms, most data entries and all config entries exist
 * only while remote monitoring is available, a flag that RefreshSlow switches from the feeding
 * system's list of monitored sites before asking the site to rebuild all its tables. The meaning
 * of AlarmVector's bits depends on RemoteType, whose setter enables or disables elements per type.
 * That setter only takes effect after the alarm and data tables have built the elements it
 * touches.
 */
using System;
using System.Windows.Forms;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// Each Init* method clears its table (except InitTableControl) and fills it with new elements
    /// whose delegates read or write this proxy's fields, so the values shown always come from the
    /// fields at read time.
    /// </summary>
    public class ProxyRemoteSite : ProxyEquipment
    {
        /// <summary>
        /// Set only by the public constructor, which also links the site back to this proxy; it
        /// stays null for the protected constructor.
        /// </summary>
        public Equipments.RemoteSite MyRemoteSite;
        /// <summary>
        /// Created with a null argument in both constructors, before any table is built, so the
        /// description delegates always have an object to read and write.
        /// </summary>
        public Features.SiteMgr.DescriptionUser TheDescriptionUser;
        /// <summary>
        /// Only RefreshSlow changes this flag. It decides whether the alarm, monitoring data and
        /// config elements are created at all.
        /// </summary>
        public bool RemoteMonitoringAvailable = false;

        /// <summary>
        /// The site's latitude and longitude descriptions (ids 31 and 32), kept for the pages that
        /// show them beside the site's settings (the Galrotec dashboard).
        /// </summary>
        public ElementDescription CoordinateLatitude, CoordinateLongitude;

        /// <summary>
        /// The site's five grouping descriptions (ids 34 to 38: customer network, line, station,
        /// cabinet, frame), on the user description's Group1..Group5, for the pages that show them
        /// (the Galrotec dashboard's configuration table).
        /// </summary>
        public ElementDescription EdGroup1, EdGroup2, EdGroup3, EdGroup4, EdGroup5;

        // Table Alarm
        private ElementAlarm _ea25DigitalInput1, _ea26DigitalInput2, _ea27DigitalInput3, _ea28DigitalInput4, _ea29DigitalInput5, _ea30DigitalInput6, ea02MoreThanOneUpConverterFailure, ea03OneFanFailure, ea04MultipleFanFailure, ea08OneConverterOVT, ea09Output1Off, ea10Output2Off;
        /// <summary>
        /// Cleared by InitTableAlarm so that the next RemoteType assignment reapplies the enable
        /// and disable set to the freshly built elements, even when the type value has not changed.
        /// </summary>
        private bool _detectionTypeDone = false;
        /// <summary>
        /// Stored only when the RemoteType setter completes. While it is 0, every alarm property
        /// falls to its default branch and returns false.
        /// </summary>
        private uint _remoteType;

        /// <summary>
        /// Shown as whole numbers through the "F0" format by data elements 12 and 13.
        /// </summary>
        public int InputVoltage, InputCommonModeVoltage;
        public float OutputVoltage, Temperature;
        /// <summary>
        /// Packed status bits. Their meaning is chosen per RemoteType in the alarm properties
        /// below. Bit 24 is the communication failure, bits 19 to 21 count the declared down
        /// converters, and bits 3 to 8 hold the six digital inputs.
        /// </summary>
        public uint AlarmVector;

        /// <summary>
        /// Shown by data element 1, which exists whether or not monitoring is available.
        /// </summary>
        public uint NumberOfConfiguredPowerLine;

        /// <summary>
        /// The power the feeding system sends to this site over its lines, summed by the LPS proxy.
        /// </summary>
        public float InputPower;

        /// <summary>
        /// Kept so the RemoteType setter can disable them. They remain null until InitTableData
        /// runs with monitoring available.
        /// </summary>
        private ElementData _ed12InputVoltage, _ed13InputCommonModeVoltage;

        /// <summary>
        /// Wraps a real remote site. It marks that site for automatic removal when absent and
        /// stores this proxy on it, so the site can reach its proxy.
        /// </summary>
        public ProxyRemoteSite(Equipments.RemoteSite rs) : base(rs)
        {
            TheDescriptionUser = new Features.SiteMgr.DescriptionUser(null);
            MyRemoteSite = rs;
            MyRemoteSite.ProxyRS = this;
            MyRemoteSite.AutoRemoveIfAbsent = true;
        }

        /// <summary>
        /// For the controller's own site (ProxySite), which shares the site description: no remote
        /// site stands behind it, so the address is not copied.
        /// </summary>
        protected ProxyRemoteSite(Equipment equ) : base(equ)
        {
            // MyRemoteSite stays null here, so CopyPartOfAddressFromSite returns without copying
            // and InitTableControl, which uses MyRemoteSite, is not usable from this path.
            TheDescriptionUser = new Features.SiteMgr.DescriptionUser(null);
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so only the exact default text is replaced
        /// by an empty string.
        /// </summary>
        public override string MyShortDescription()
        {
            // The default name "Compas Site" is shown as an empty short description.
            if(TheDescriptionUser.Name.Value != "Compas Site") return TheDescriptionUser.Name.Value;
            return "";
        }

        /// <summary>
        /// Copies city, country, postal code, province, region and zip code from the top-level
        /// site's description user, leaving the street untouched. It does nothing if this
        /// description user, the remote site or the top site's proxy is null.
        /// </summary>
        public void CopyPartOfAddressFromSite()
        {
            if (TheDescriptionUser == null || MyRemoteSite == null || MyRemoteSite.CompasMonitoringGlobals.Site.ProxyS == null) return;

            TheDescriptionUser.TheAddress.City.Value = MyRemoteSite.CompasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheAddress.City.Value;
            TheDescriptionUser.TheAddress.Country.Value = MyRemoteSite.CompasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheAddress.Country.Value;
            TheDescriptionUser.TheAddress.PostalCode.Value = MyRemoteSite.CompasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheAddress.PostalCode.Value;
            TheDescriptionUser.TheAddress.Province.Value = MyRemoteSite.CompasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheAddress.Province.Value;
            TheDescriptionUser.TheAddress.Region.Value = MyRemoteSite.CompasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheAddress.Region.Value;
            TheDescriptionUser.TheAddress.ZipCode.Value = MyRemoteSite.CompasMonitoringGlobals.Site.ProxyS.TheDescriptionUser.TheAddress.ZipCode.Value;
        }

        /// <summary>
        /// Runs the address copy first, then rebuilds the table: ids 2 to 4 for the site name and
        /// texts, 11 to 16 for the address, 31 to 33 for GPS, and 34 to 38 for the groups. Text
        /// setters accept any string and always return Ok.
        /// </summary>
        public override void InitTableDescription()
        {
            // Done before the elements are created, so every rebuild of this table overwrites the
            // six copied address fields with the top site's values; only Street keeps a locally
            // written value.
            CopyPartOfAddressFromSite();

            TableDescription.Clear();

            new ElementDescription(BindedEqu, 2, "Site Name", "Site", "",
                delegate
                {
                    return TheDescriptionUser.Name.Value;
                },
                delegate(string value)
                {
                    TheDescriptionUser.Name.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                "The name of the site");

            new ElementDescription(BindedEqu, 3, "Short Description", "Site", "",
                delegate
                {
                    return TheDescriptionUser.ShortDescription.Value;
                },
                delegate(string value)
                {
                    TheDescriptionUser.ShortDescription.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                "A short description of the site");

            new ElementDescription(BindedEqu, 4, "Info", "Site", "",
                delegate
                {
                    return TheDescriptionUser.Info.Value;
                },
                delegate(string value)
                {
                    TheDescriptionUser.Info.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                "Some more information about the site");
            #region TheAddress

            // Street (id 11) is the only address field that CopyPartOfAddressFromSite never
            // overwrites.
            new ElementDescription(BindedEqu, 11, "Street", "Address", "",
                delegate
                {
                    return TheDescriptionUser.TheAddress.Street.Value;
                },
                delegate(string value)
                {
                    TheDescriptionUser.TheAddress.Street.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                "Street part of the site address");

            new ElementDescription(BindedEqu, 12, "City", "Address", "",
                delegate
                {
                    return TheDescriptionUser.TheAddress.City.Value;
                },
                delegate(string value)
                {
                    TheDescriptionUser.TheAddress.City.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                "City part of the site address");

            new ElementDescription(BindedEqu, 13, "Province", "Address", "",
                delegate
                {
                    return TheDescriptionUser.TheAddress.Province.Value;
                },
                delegate(string value)
                {
                    TheDescriptionUser.TheAddress.Province.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                "Province part of the site address");

            new ElementDescription(BindedEqu, 14, "Postal Code", "Address", "",
                delegate
                {
                    return TheDescriptionUser.TheAddress.PostalCode.Value;
                },
                delegate(string value)
                {
                    TheDescriptionUser.TheAddress.PostalCode.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                "Postal Code part of the site address");

            new ElementDescription(BindedEqu, 15, "Region", "Address", "",
                delegate
                {
                    return TheDescriptionUser.TheAddress.Region.Value;
                },
                delegate(string value)
                {
                    TheDescriptionUser.TheAddress.Region.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                "Region part of the site address");

            new ElementDescription(BindedEqu, 16, "Country", "Address", "",
                delegate
                {
                    return TheDescriptionUser.TheAddress.Country.Value;
                },
                delegate(string value)
                {
                    TheDescriptionUser.TheAddress.Country.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                "Country part of the site address");

            #endregion
            #region TheGpsPosition

            // GPS values are formatted with the shared number format. Setters pass the text and a
            // range to SetValue and report through TrySet whether it returned Ok. For example,
            // "95" for latitude is outside -90 to 90 and is not reported as Ok.
            CoordinateLatitude = new ElementDescription(BindedEqu, 31, "Latitude", "GPS Position", "",
                delegate
                {
                    return TheDescriptionUser.TheGpsPosition.Latitude.Value.ToString(Monitoring.CompasStaticVars.TheNumberFormat);
                },
                delegate(string value)
                {
                    return TrySet(TheDescriptionUser.TheGpsPosition.Latitude.SetValue(value, -90, 90) == SomeEnum.SetValueCode.Ok);
                },
                "The latitude of the site", SomeEnum.LicOptions.Asset);

            // Same pattern as latitude, with a range of -180 to 180.
            CoordinateLongitude = new ElementDescription(BindedEqu, 32, "Longitude", "GPS Position", "",
                delegate
                {
                    return TheDescriptionUser.TheGpsPosition.Longitude.Value.ToString(Monitoring.CompasStaticVars.TheNumberFormat);
                },
                delegate(string value)
                {
                    return TrySet(TheDescriptionUser.TheGpsPosition.Longitude.SetValue(value, -180, 180) == SomeEnum.SetValueCode.Ok);
                },
                "The longitude of the site", SomeEnum.LicOptions.Asset);

            // Altitude is accepted from -6000 to 10000.
            new ElementDescription(BindedEqu, 33, "Altitude", "GPS Position", "",
                delegate
                {
                    return TheDescriptionUser.TheGpsPosition.Altitude.Value.ToString(Monitoring.CompasStaticVars.TheNumberFormat);
                },
                delegate(string value)
                {
                    return TrySet(TheDescriptionUser.TheGpsPosition.Altitude.SetValue(value, -6000, 10000) == SomeEnum.SetValueCode.Ok);
                },
                "The altitude of the site", SomeEnum.LicOptions.Asset);

            #endregion
            #region TheGroups

            // Each group element reads and writes the entry object passed here. If the description
            // user's Group entries were later replaced, these elements would keep the old entries
            // until the table is rebuilt.
            EdGroup1 = NewGroupDescription(34, "Customer Network", TheDescriptionUser.Group1, "The customer network the site belongs to");
            EdGroup2 = NewGroupDescription(35, "Line", TheDescriptionUser.Group2, "The line the site belongs to");
            EdGroup3 = NewGroupDescription(36, "Station", TheDescriptionUser.Group3, "The station the site belongs to");
            EdGroup4 = NewGroupDescription(37, "Cabinet", TheDescriptionUser.Group4, "The cabinet of the site");
            EdGroup5 = NewGroupDescription(38, "Frame", TheDescriptionUser.Group5, "The frame of the site");

            #endregion
        }

        /// <summary>
        /// One of the site's grouping descriptions (group "Site"), read and written on its entry of
        /// the user description.
        /// </summary>
        private ElementDescription NewGroupDescription(uint id, string name, Entry.EntStringCf entry, string help)
        {
            // The delegates capture the entry parameter, so each element is tied to the entry
            // instance given at table build time. The setter accepts any string.
            return new ElementDescription(BindedEqu, id, name, "Site", "",
                delegate
                {
                    return entry.Value;
                },
                delegate(string value)
                {
                    entry.Value = value;
                    return SomeEnum.SetValueCode.Ok;
                },
                help);
        }

        /// <summary>
        /// Bit 12 signals a down converter over temperature, but only for types 4 and 5. Every
        /// other type returns false.
        /// </summary>
        private bool OneDownConverterOVT
        {
            get
            {
                switch (RemoteType)
                {
                    case 4: case 5:
                        return (AlarmVector & (1 << 12)) != 0;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Types 1 and 3 count the failure bits 0 to 2 and report true only when exactly one is
        /// set. Types 2, 4 and 5 read bit 10 directly. For example, with type 1 and AlarmVector
        /// 0b101 the count is 2, so this is false and MoreThanOneDownConverterFailure is true.
        /// </summary>
        private bool OneDownConverterFailure
        {
            get
            {
                switch (RemoteType)
                {
                    case 1:
                        uint count1 = (AlarmVector & 1) + ((AlarmVector >> 1) & 1) + ((AlarmVector >> 2) & 1);
                        return count1 == 1;
                    case 2: case 4: case 5:
                        return (AlarmVector & (1 << 10)) != 0;
                    case 3:
                        uint count3 = (AlarmVector & 1) + ((AlarmVector >> 1) & 1) + ((AlarmVector >> 2) & 1);
                        return count3 == 1;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Types 1 and 3 are true when two or three of bits 0 to 2 are set, and type 2 reads bit
        /// 11. Types 4 and 5 always give false, so for them only the single-failure alarm can
        /// trigger.
        /// </summary>
        private bool MoreThanOneDownConverterFailure
        {
            get
            {
                switch (RemoteType)
                {
                    case 1:
                        uint count1 = (AlarmVector & 1) + ((AlarmVector >> 1) & 1) + ((AlarmVector >> 2) & 1);
                        return count1 > 1;
                    case 2:
                        return (AlarmVector & (1 << 11)) != 0;
                    case 3:
                        uint count3 = (AlarmVector & 1) + ((AlarmVector >> 1) & 1) + ((AlarmVector >> 2) & 1);
                        return count3 > 1;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Type 1 counts bits 9 and 10 and is true for exactly one. Type 3 reads bit 10, but only
        /// while bit 9 is clear. For example, with type 3 and both bits set, MoreThanOneFanFailure
        /// is true and this is false. Type 2 never reports.
        /// </summary>
        private bool OneFanFailure
        {
            get 
            {
                switch (RemoteType)
                {
                    case 1:
                        uint count1 = ((AlarmVector >> 9) & 1) + ((AlarmVector >> 10) & 1);
                        return count1 == 1;
                    case 2:
                        return false;
                    case 3:
                        uint count3 = (AlarmVector >> 10) & 1;
                        return (count3 == 1) && !MoreThanOneFanFailure;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Type 1 is true only when both bits 9 and 10 are set. Type 3 is true whenever bit 9 alone
        /// is set.
        /// </summary>
        private bool MoreThanOneFanFailure
        {
            get 
            {
                switch (RemoteType)
                {
                    case 1:
                        uint count1 = ((AlarmVector >> 9) & 1) + ((AlarmVector >> 10) & 1);
                        return count1 > 1;
                    case 2:
                        return false;
                    case 3:
                        uint count3  = (AlarmVector >> 9) & 1;
                        return (count3 == 1);
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Type 1 raises the alarm when bit 18 is clear, so a set bit means the output is on. Type
        /// 3 raises it when bit 14 is set. Every other type gives false.
        /// </summary>
        private bool OutputRelay1Alarm
        {
            get
            {
                switch (RemoteType)
                {
                    case 1:
                        uint count1 = (AlarmVector >> 18) & 1;
                        return (count1 != 1);
                    case 2:
                        return false;
                    case 3:
                        uint count3 = (AlarmVector >> 14) & 1;
                        return (count3 == 1);//Should be (count3 != 1) but the graph says otherwise
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Only type 3 can raise this alarm, when bit 11 is set.
        /// </summary>
        private bool OutputRelay2Alarm
        {
            get
            {
                switch (RemoteType)
                {
                    case 1:
                        return false;
                    case 2:
                        return false;
                    case 3:
                        uint count3 = (AlarmVector >> 11) & 1;
                        return (count3 == 1);//Should be (count3 != 1) but the graph says otherwise
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the alarm table. When monitoring is unavailable the table stays empty and the
        /// stored alarm fields keep whatever elements a previous build created.
        /// </summary>
        public override void InitTableAlarm()
        {
            TableAlarm.Clear();
            // Forces the next RemoteType assignment to run the full enable and disable pass on the
            // new elements.
            _detectionTypeDone = false;
            if (RemoteMonitoringAvailable)
            {
                // The trailing numbers 10 and 30 passed to some alarms are left as they stand; the
                // output, communication and input alarms omit them.
                new ElementAlarm(BindedEqu, 1, "One Down Converter Failure", "Converters", SomeEnum.SeverityType.Major, 0,
                    delegate
                    {
                        return OneDownConverterFailure;
                    }, "", 10);

                ea02MoreThanOneUpConverterFailure = new ElementAlarm(BindedEqu, 2, "More Than One Down Converter Failure", "Converters", SomeEnum.SeverityType.Critical, 0,
                    delegate
                    {
                        return MoreThanOneDownConverterFailure;
                    }, "", 10);

                ea03OneFanFailure = new ElementAlarm(BindedEqu, 3, "One Fan Failure", "Converters", SomeEnum.SeverityType.Major, 0,
                    delegate
                    {
                        return OneFanFailure;
                    }, "", 30);

                ea04MultipleFanFailure = new ElementAlarm(BindedEqu, 4, "More Than One FAN Failure", "Converters", SomeEnum.SeverityType.Critical, 0,
                    delegate
                    {
                        return MoreThanOneFanFailure;
                    }, "", 30);



                // True when the feeding system's list of powered sites with a possible feed
                // problem contains this site's id. The alarm therefore needs MyRemoteSite and its
                // converter system to be set.
                new ElementAlarm(BindedEqu, 5, "Possible Power Feed Reduced", "Converters", SomeEnum.SeverityType.Warning, 0,
                    delegate
                    {
                        return MyRemoteSite.MyUPConverterSystem.ProxyRfs.ListOfPoweredSiteIdWithPossibleFeedProblem.Contains(MyRemoteSite.Id);
                    }, "");

                ea08OneConverterOVT = new ElementAlarm(BindedEqu, 8, "One Down Converter Over Temperature", "Converters", SomeEnum.SeverityType.Major, 0,
                    delegate
                    {
                        return OneDownConverterOVT;
                    }, "", 10);

                ea09Output1Off = new ElementAlarm(BindedEqu, 9, "Output 1 Off", "Outputs", SomeEnum.SeverityType.Critical, 0,
                    delegate
                    {
                        return OutputRelay1Alarm;
                    }, "");
                ea10Output2Off = new ElementAlarm(BindedEqu, 10, "Output 2 Off", "Outputs", SomeEnum.SeverityType.Critical, 0,
                    delegate
                    {
                        return OutputRelay2Alarm;
                    }, "");

                // Reads bit 24 of AlarmVector through CommunicationFailure, whatever the remote
                // type.
                new ElementAlarm(BindedEqu, 15, "Communication Failure", "Communication", SomeEnum.SeverityType.Critical, 0,
                    delegate
                    {
                        return CommunicationFailure;
                    }, "");

                // Digital inputs 1 to 3 are Critical and 4 to 6 are Major. Their names can be
                // edited through config ids 91 to 101.
                _ea25DigitalInput1 = new ElementAlarm(BindedEqu, 25, "Digital Input 1", "Digital Inputs", SomeEnum.SeverityType.Critical, 0, 
                    delegate
                    {
                        return DiginAlarm(1);
                    }, "This alarm is related to digital input 1");
                _ea26DigitalInput2 = new ElementAlarm(BindedEqu, 26, "Digital Input 2", "Digital Inputs", SomeEnum.SeverityType.Critical, 0, 
                    delegate
                    {
                        return DiginAlarm(2);
                    }, "This alarm is related to digital input 2");
                _ea27DigitalInput3 = new ElementAlarm(BindedEqu, 27, "Digital Input 3", "Digital Inputs", SomeEnum.SeverityType.Critical,0, 
                    delegate
                    {
                        return DiginAlarm(3);
                    }, "This alarm is related to digital input 3");
                _ea28DigitalInput4 = new ElementAlarm(BindedEqu, 28, "Digital Input 4", "Digital Inputs", SomeEnum.SeverityType.Major, 0,
                    delegate
                    {
                        return DiginAlarm(4);
                    }, "This alarm is related to digital input 4");
                _ea29DigitalInput5 = new ElementAlarm(BindedEqu, 29, "Digital Input 5", "Digital Inputs", SomeEnum.SeverityType.Major, 0, 
                    delegate
                    {
                        return DiginAlarm(5);
                    }, "This alarm is related to digital input 5");
                _ea30DigitalInput6 = new ElementAlarm(BindedEqu, 30, "Digital Input 6", "Digital Inputs", SomeEnum.SeverityType.Major, 0, 
                    delegate
                    {
                        return DiginAlarm(6);
                    }, "This alarm is related to digital input 6");
            }
        }

        /// <summary>
        /// The getter returns the last value the setter completed. The setter enables or disables
        /// the type-dependent elements and then stores the value.
        /// </summary>
        public uint RemoteType
        {
            get { return _remoteType; }
            set
            {
                // Work is skipped only when the same type is assigned again after a completed
                // pass.
                if (RemoteType != value || !_detectionTypeDone)
                {
                    _detectionTypeDone = false;
                    // If any checked element is still null (the tables were not yet built with
                    // monitoring available), the setter returns without storing the value. The
                    // getter then keeps the old type, and a later assignment retries.
                    if (_ed12InputVoltage == null) return;
                    else if (ea03OneFanFailure == null) return;
                    else if (ea04MultipleFanFailure == null) return;
                    else if (ea09Output1Off == null) return;
                    else if (ea10Output2Off == null) return;
                    else if (ea02MoreThanOneUpConverterFailure == null) return;

                    // Types 2, 4 and 5 disable the fan and output alarms. Types 4 and 5 also
                    // disable the multiple-converter alarm, all six digital inputs and both input
                    // voltage data, and they enable the over-temperature alarm. Type 2 disables
                    // over-temperature instead.
                    if (value == 2 || value == 4 || value == 5)
                    {
                        ea03OneFanFailure.Disabled = true;
                        ea04MultipleFanFailure.Disabled = true;
                        if (ea09Output1Off != null) ea09Output1Off.Disabled = true;
                        if (ea10Output2Off != null) ea10Output2Off.Disabled = true;
                        if (value == 4 || value == 5) //Should be disabled also for type 2 but not shown in other Compas versions (no specification available)
                        {
                            ea02MoreThanOneUpConverterFailure.Disabled = true;
                            _ea25DigitalInput1.Disabled = true;//Dignin should only be disabled in case of ConValCom
                            _ea26DigitalInput2.Disabled = true;//Dignin should only be disabled in case of ConValCom
                            _ea27DigitalInput3.Disabled = true;//Dignin should only be disabled in case of ConValCom
                            _ea28DigitalInput4.Disabled = true;//Dignin should only be disabled in case of ConValCom
                            _ea29DigitalInput5.Disabled = true;//Dignin should only be disabled in case of ConValCom
                            _ea30DigitalInput6.Disabled = true;//Dignin should only be disabled in case of ConValCom
                            _ed12InputVoltage.Disabled = true;
                            _ed13InputCommonModeVoltage.Disabled = true;
                            ea08OneConverterOVT.Disabled = false;
                        }
                        else ea08OneConverterOVT.Disabled = true;
                       
                    }//Xtra2300
                    else
                    {
                        // Every other value, including 0, 1 and 3, enables all of these elements
                        // except over-temperature. Output 2 stays enabled except for type 1, which
                        // has no second output alarm.
                        ea08OneConverterOVT.Disabled = true;
                        ea03OneFanFailure.Disabled = false;
                        ea04MultipleFanFailure.Disabled = false;
                        ea09Output1Off.Disabled = false;
                        ea02MoreThanOneUpConverterFailure.Disabled = false;
                        _ea25DigitalInput1.Disabled = false;
                        _ea26DigitalInput2.Disabled = false;
                        _ea27DigitalInput3.Disabled = false;
                        _ea28DigitalInput4.Disabled = false;
                        _ea29DigitalInput5.Disabled = false;
                        _ea30DigitalInput6.Disabled = false;
                        _ed12InputVoltage.Disabled = false;
                        _ed13InputCommonModeVoltage.Disabled = false;
                        if (value == 1) ea10Output2Off.Disabled = true;
                        else ea10Output2Off.Disabled = false;
                    } //Xtra1200

                    // The value is stored only after the elements are updated, so it always
                    // matches the enable state applied.
                    _detectionTypeDone = true;
                    _remoteType = value;
                }
            }
        }

        public bool CommunicationFailure { get { return ((AlarmVector & (1 << 24)) != 0); } }

        /// <summary>
        /// After a shift right by 3, input num is tested at bit (6 - num), so input 1 maps to
        /// AlarmVector bit 8 and input 6 to bit 3. For example, AlarmVector 0x100 shifts to 0x20,
        /// which matches the mask 1 &lt;&lt; 5 for num 1. Any num outside 1 to 6 returns false.
        /// </summary>
        public bool DiginAlarm(int num)
        {
            // with num from 1 to 6
            return (num > 0 && num <= 6)
            ? (((int)AlarmVector >> 3) & (1 << (6 - num))) == (1 << (6 - num)) : false;
        }

        /// <summary>
        /// Ids 1 and 2 are always present. Ids 11 to 15 and 21 exist only with monitoring. Each
        /// element has a text delegate and a numeric delegate; most numeric delegates return 0, and
        /// only temperature returns its value and passes true as the last argument.
        /// </summary>
        public override void InitTableData()
        {
            TableData.Clear();

            new ElementData(BindedEqu, 1, "Number of Configured Power Lines", "Lines", "", SomeEnum.Unit.None, 
                delegate
                {
                    return NumberOfConfiguredPowerLine.ToString(CompasStaticVars.TheCultureInfo);
                }, delegate
                {
                    return NumberOfConfiguredPowerLine;
                }, false);

            new ElementData(BindedEqu, 2, "Line Configured for Monitoring", "Lines", "", SomeEnum.Unit.None, 
                delegate
                {
                    return RemoteMonitoringAvailable.ToString(CompasStaticVars.TheCultureInfo);
                }, delegate
                {
                    return 0;
                }, false);

            if (RemoteMonitoringAvailable)
            {
                // Maps the remote type codes 1 to 5 to display names. Code 0, before detection,
                // and any other code show the fallback text.
                new ElementData(BindedEqu, 11, "Remote Type", "Remote DC System", "", SomeEnum.Unit.None, 
                    delegate
                    {
                        switch (RemoteType)
                        {
                            case 1: return "Sub-rack 3x120W";
                            case 2: return "Module(s) 60W";
                            case 3: return "Sub-rack 3x500W/600W";
                            case 4: return "Module 120W";
                            case 5: return "Module 90W";
                            default: return "Unkown";
                        }
                    }, delegate
                    {
                        return 0;
                    }, false);

                _ed12InputVoltage = new ElementData(BindedEqu, 12, "Input Voltage", "Remote DC System", "", SomeEnum.Unit.V, 
                    delegate
                    {
                        return InputVoltage.ToString("F0");
                    }, delegate
                    {
                        return 0;
                    }, false);

                _ed13InputCommonModeVoltage = new ElementData(BindedEqu, 13, "Input Common Mode Voltage", "Remote DC System", "", SomeEnum.Unit.V, 
                    delegate
                    {
                        return InputCommonModeVoltage.ToString("F0");
                    }, delegate
                    {
                        return 0;
                    }, false, "Input Common Mode Voltage with respect to ground");

                new ElementData(BindedEqu, 14, "Output Voltage", "Remote DC System", "", SomeEnum.Unit.V, 
                    delegate
                    {
                        return OutputVoltage.ToString("F1", CompasStaticVars.TheNumberFormat);
                    }, delegate
                    {
                        return 0;
                    }, false);

                new ElementData(BindedEqu, 15, "Temperature", "Remote DC System", "", SomeEnum.Unit.DegC, 
                    delegate
                    {
                        return Temperature.ToString("F0");
                    }, delegate
                    {
                        return Temperature;
                    }, true);

                new ElementData(BindedEqu, 21, "Number Of Declared Down Converters", "Remote DC System", "", SomeEnum.Unit.None, 
                    delegate
                    {
                        return NumberOfDeclaredDownConverters.ToString(CompasStaticVars.TheCultureInfo);
                    }, delegate
                    {
                        return 0;
                    }, false);

            }
        }
        /// <summary>
        /// Counts how many of bits 19, 20 and 21 are set, giving 0 to 3. For example, with bits 19
        /// and 21 set the result is 2.
        /// </summary>
        private uint NumberOfDeclaredDownConverters
        {
            get
            {
                uint val = (AlarmVector >> 19) & 1;
                val += (AlarmVector >> 20) & 1;
                val += (AlarmVector >> 21) & 1;
                return val;
            }
        }
        /// <summary>
        /// Builds name entries for the six digital input alarms at odd ids 91 to 101. Each reads
        /// and writes the alarm's Name and passes the current name as the last argument, so
        /// InitTableAlarm must already have built those alarms under the same monitoring state.
        /// </summary>
        public override void InitTableConfig()
        {
            TableConfig.Clear();

                  
            if (RemoteMonitoringAvailable)
            {
                new ElementConfig(BindedEqu, 91, "Digital Input 1 Name", "Digital Inputs", "", SomeEnum.Unit.None, 
                    delegate
                    {
                        return _ea25DigitalInput1.Name;
                    },
                    delegate(string value)
                    {
                        _ea25DigitalInput1.Name = value;
                        return SomeEnum.SetValueCode.Ok;
                    },
                    "The name of the digital input 1", _ea25DigitalInput1.Name);

                new ElementConfig(BindedEqu, 93, "Digital Input 2 Name", "Digital Inputs", "", SomeEnum.Unit.None, 
                    delegate
                    {
                        return _ea26DigitalInput2.Name;
                    },
                    delegate(string value)
                    {
                        _ea26DigitalInput2.Name = value;
                        return SomeEnum.SetValueCode.Ok;
                    },
                    "The name of the digital input 2", _ea26DigitalInput2.Name);


                new ElementConfig(BindedEqu, 95, "Digital Input 3 Name", "Digital Inputs", "", SomeEnum.Unit.None, 
                    delegate
                    {
                        return _ea27DigitalInput3.Name;
                    },
                    delegate(string value)
                    {
                        _ea27DigitalInput3.Name = value;
                        return SomeEnum.SetValueCode.Ok;
                    },
                    "The name of the digital input 3", _ea27DigitalInput3.Name);

                new ElementConfig(BindedEqu, 97, "Digital Input 4 Name", "Digital Inputs", "", SomeEnum.Unit.None, 
                    delegate
                    {
                        return _ea28DigitalInput4.Name;
                    },
                    delegate(string value)
                    {
                        _ea28DigitalInput4.Name = value;
                        return SomeEnum.SetValueCode.Ok;
                    },
                    "The name of the digital input 4", _ea28DigitalInput4.Name);

                new ElementConfig(BindedEqu, 99, "Digital Input 5 Name", "Digital Inputs", "", SomeEnum.Unit.None, 
                    delegate
                    {
                        return _ea29DigitalInput5.Name;
                    },
                    delegate(string value)
                    {
                        _ea29DigitalInput5.Name = value;
                        return SomeEnum.SetValueCode.Ok;
                    },
                    "The name of the digital input 5", _ea29DigitalInput5.Name);

                new ElementConfig(BindedEqu, 101, "Digital Input 6 Name", "Digital Inputs", "", SomeEnum.Unit.None, 
                    delegate
                    {
                        return _ea30DigitalInput6.Name;
                    },
                    delegate(string value)
                    {
                        _ea30DigitalInput6.Name = value;
                        return SomeEnum.SetValueCode.Ok;
                    },
                    "The name of the digital input 6", _ea30DigitalInput6.Name);
            }
            
        }

        /// <summary>
        /// This table is not cleared before the elements are added. The copy control does not read
        /// the written string, so any write runs the copy and reports CommandExecuted. MyRemoteSite
        /// must be set for the standard controls to be added.
        /// </summary>
        public override void InitTableControl()
        {
            new ElementControl(BindedEqu, 11, "Copy Address From Top Site Level", "Address", "", delegate(string a)
            {
                CopyPartOfAddressFromSite();
                return SomeEnum.SetValueCode.CommandExecuted;
            }, "Writing a '1' to this control element will copy the Address from the Site level, except the Street Name");

            MyRemoteSite.AddStandardEquipmentControl();
        }

        /// <summary>
        /// Compares the feeding system's monitored-site list with the current flag. Only on a
        /// change does it flip the flag and ask the remote site to rebuild all its tables, so the
        /// monitoring-only elements appear or disappear without being rebuilt on every slow
        /// refresh.
        /// </summary>
        public override void RefreshSlow()
        {
            if (MyRemoteSite.MyUPConverterSystem.ProxyRfs.ListOfMonitoredSites.Contains(MyRemoteSite.Id))
            {
                if (!RemoteMonitoringAvailable)
                {
                    RemoteMonitoringAvailable = true;
                    MyRemoteSite.InitTableAll();
                }
            }
            else if (RemoteMonitoringAvailable)
            {
                RemoteMonitoringAvailable = false;
                MyRemoteSite.InitTableAll();
            }
        }
    }
}
