using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// The call forms of the newer equipment (EquipmentBase/Equipment.cs) that the proxies, devices
    /// and pages of this version use, on this version's tables and paths.
    /// </summary>
    public abstract partial class Equipment
    {
        /// <summary>
        /// The severity of this equipment's own active alarms, without its children's (the LEDs'
        /// and buzzer's site-only view); set with MyAlarmSeverityType by UpdateEquSeverityAndStatus.
        /// </summary>
        public SomeEnum.SeverityType MyDeviceSeverity;

        /// <summary>
        /// MyDeviceSeverity and MyAlarmSeverityType counting only the alarms not acknowledged
        /// (ElementAlarm.AcknowledgementTime still DateTime0).
        /// </summary>
        public SomeEnum.SeverityType MyDeviceSeverityWithoutAcked;
        public SomeEnum.SeverityType MyAlarmSeverityTypeWithoutAcked;

        private SomeEnum.SeverityType GetHighestNotAcknowledgedAlarmSeverityType()
        {
            SomeEnum.SeverityType highest = SomeEnum.SeverityType.None;
            for (int i = 0; i < TableAlarm.Count; i++)
            {
                if (TableAlarm[i].IsOn && TableAlarm[i].AcknowledgementTime == ElementAlarm.DateTime0 && TableAlarm[i].SeverityType > highest)
                {
                    highest = TableAlarm[i].SeverityType;
                }
            }
            return highest;
        }

        /// <summary>
        /// The data and description ids shown in the summary of the equipment (web page, mail), and
        /// the data records shown in the dashboard; set by the proxy that fills the tables.
        /// </summary>
        public ListOfIds DataIdsToDisplayInSummary = new ListOfIds();
        public ListOfIds DescriptionIdsToDisplayInSummary = new ListOfIds();
        public ListOfIds DataRecordIdsToDisplayInDashboard = new ListOfIds();

        /// <summary>
        /// Whether the dashboard shows this equipment whatever its type says (the PMS features set it on the
        /// energy system they drive).
        /// </summary>
        public EquipmentBase.EDisplayInDashboard DisplayInDashboardOverride;

        /// <summary>
        /// Asks for the alarms of the equipment to be evaluated again (the LPS shelf proxy calls it
        /// after its module count changed). This version keeps no alarm cache: every alarm is
        /// evaluated on each refresh, so there is nothing to drop.
        /// </summary>
        public void InvalidateAlarmCache()
        {
        }

        /// <summary>
        /// Links the equipment to the assets connected to it; as in the newer equipment, there is
        /// nothing to link (ProxyEnergyMeterEqu calls it once a meter is bound).
        /// </summary>
        public void AddStandardConnectedAssetLinks()
        {
        }

        /// <summary>
        /// The complete path to this equipment from the site down ("/site/1/energy_system/1").
        /// </summary>
        public string FullPath
        {
            get { return GetAbolutePath(); }
        }

        /// <summary>
        /// The short names of the equipment and its parents, e.g. "s1_es1_dc1_".
        /// </summary>
        public string GetCompleteShortName()
        {
            if (ParentEquipment != null)
            {
                return ParentEquipment.GetCompleteShortName() + GetRelShortName();
            }

            return GetRelShortName();
        }

        /// <summary>
        /// The complete path to this equipment ("/site/1/energy_system/1"), under the newer name.
        /// </summary>
        public string GetAbsolutePath()
        {
            return GetAbolutePath();
        }

        /// <summary>
        /// The short path of this equipment below the site, as the Ethernet and RS485 configuration
        /// strings name the linked equipment: its parents' short names and ids, then its own, e.g.
        /// "es1_dc1" (DeviceInventory.ConvertShortPathToFullPath reads it back).
        /// </summary>
        public string GetEquShortPathWithoutSite()
        {
            string path = StdInfo.TagName == "site" ? "" : StdInfo.Shortname + Id.ToString(CompasStaticVars.TheCultureInfo);
            for (Equipment parent = ParentEquipment; parent != null; parent = parent.ParentEquipment)
            {
                if (parent.StdInfo.TagName != "site")
                {
                    path = parent.GetRelShortName() + path;
                }
            }
            return path;
        }

        /// <summary>
        /// Asks the equipment to be removed at the next pass over the equipments (a device that
        /// leaves the inventory takes its equipment with it).
        /// </summary>
        public void ForceRemoval()
        {
            MustBeRemoved = true;
        }

        /// <summary>
        /// Links an element made without an equipment (EfControl's controls ...) with this one, as
        /// EquipmentBase/Equipment.cs's Add does.
        /// </summary>
        public void Add(ILinkableToEquipment elem)
        {
            elem.LinkWithEquipment(this);
        }

        /// <summary>
        /// A control element of this equipment with names given as string pointers; a control
        /// with a getter for its argument takes an argument.
        /// </summary>
        public ElementControl ElementControl(uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup,
                                             ElementControl.AFunction afunction, string ahelp, IEntry myGetArg = null)
        {
            return new ElementControl(this, anid, aName == null ? null : aName.Str, agroup == null ? null : agroup.Str,
                                      asubgroup == null ? string.Empty : asubgroup.Str, afunction, ahelp, myGetArg != null,
                                      myGetArg == null ? null : new ElementControl.GetArgument(() => myGetArg.ValueString));
        }

        /// <summary>
        /// The description and customer reference of the equipment, the reference starting as defReference (the
        /// product name the proxy knows) while no value was written or loaded from the configuration.
        /// </summary>
        public void AddStandardEquipmentDescriptionReference(uint descriptionId, uint referenceId, string defReference)
        {
            AddStandardEquipmentDescriptionReference(descriptionId, referenceId);
            if (referenceId != 0 && CustomerReference == "undefined" && defReference != "")
            {
                CustomerReference = defReference;
            }
        }

        /// <summary>
        /// The active alarms of major or critical severity of this equipment, and of its children when it
        /// includes their severity (as its own severity does).
        /// </summary>
        public uint AlarmCountMajorOrCritical
        {
            get { return CountActiveAlarms(SomeEnum.SeverityType.Major, SomeEnum.SeverityType.Critical); }
        }

        public uint AlarmCountMinor
        {
            get { return CountActiveAlarms(SomeEnum.SeverityType.Minor, SomeEnum.SeverityType.Minor); }
        }

        public uint AlarmCountWarning
        {
            get { return CountActiveAlarms(SomeEnum.SeverityType.Warning, SomeEnum.SeverityType.Warning); }
        }

        private uint CountActiveAlarms(SomeEnum.SeverityType severity, SomeEnum.SeverityType otherSeverity)
        {
            uint count = 0;
            foreach (ElementAlarm alarm in TableAlarm.ItemsCopyCached)
            {
                if (alarm.IsOn && (alarm.SeverityType == severity || alarm.SeverityType == otherSeverity))
                {
                    count++;
                }
            }
            if (IncludeSeverityOfChilds)
            {
                foreach (Equipment equ in ListOfSubEquipment)
                {
                    count += equ.CountActiveAlarms(severity, otherSeverity);
                }
            }
            return count;
        }

        /// <summary>
        /// The relay vector (GetRelayVector) of this equipment and of the equipments below it down to
        /// maxLevel, or-ed together.
        /// </summary>
        public void GetRelayVectorRecursive(uint numberOfRelay, ref uint actualValue, uint maxLevel)
        {
            actualValue |= GetRelayVector(numberOfRelay);

            if (maxLevel > MyLevel)
            {
                foreach (Equipment equ in ListOfSubEquipment)
                {
                    equ.GetRelayVectorRecursive(numberOfRelay, ref actualValue, maxLevel);
                }
            }
        }
    }
}
