/*
 * Connects an up-converter system equipment to up to nine LPS36 nodes, one per slot, and to one
 * MCU node, and publishes their values as description, data, config and alarm elements of the
 * bound equipment. The constructor registers this proxy on the system and starts its table setup,
 * and LinkWithMcuRpfs adds the MCU-backed elements once that node is linked. RefreshSlow writes
 * the MCU heartbeat and relay vector, checks each available LPS node against the parent system's
 * shared configuration, keeps the per-slot linkable objects in step with node availability and
 * rebuilds the site dictionaries. The site dictionaries come from RackSiteRelation, which holds
 * nine rows of four site ids and is edited one row at a time as a comma-separated string.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.EquLinkables;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Monitoring;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public class ProxyUpConverterSystemLps36 : ProxyEquipment
    {
		#region variables

        /// <summary>
        /// The bound system; the constructor points its ProxyLps36 back at this proxy.
        /// </summary>
        readonly UpConverterSystem _myUpConverterSystem;

        /// <summary>
        /// One row per slot index (0..8) and one column per output (0..3); each cell holds the site
        /// id fed by that output, with 0 meaning no site. RefreshDicos and
        /// GetNumberOfPowerLineConnectedToSiteId read it.
        /// </summary>
        public uint[,]          RackSiteRelation;

        public uint             NumberOfUpConverterOk;
        public uint             NumberOfUpConverterFailure;
        public uint             NumberOfSlotWithFailure;
        public uint             NumberOfSlotWithConfigurationProblem;
        public uint             NumberOfMonitoring;

        /// <summary>
        /// Indexed by slot number minus one, so slot 1 is stored at index 0; LinkWithNodeLps fills
        /// it.
        /// </summary>
        public NodeLps36[] LpsNodes;

        /// <summary>
        /// Count of available nodes found by the last RefreshSlow; IsMissingLpsModule compares it
        /// with the configured minimum.
        /// </summary>
        private uint _numberRLPSPresent;

        /// <summary>
        /// Parallel to LpsNodes: SyncLinkableElements keeps an entry only while the node at the
        /// same index is present and available.
        /// </summary>
        public LinkableLps36[] LinkableLps36S;
        public NodeMcuRpfs      MyNodeMcuRpfs;

        private ElementData _edBusVoltage;

        /// <summary>
        /// Minimum module count, edited through config element 1 and limited to 0..100 by its
        /// parser.
        /// </summary>
        private uint _confMinimalNumberOfLPS;
        private ElementConfig _ecMinimalNumberOfLps;

        /// <summary>
        /// Keys are nonzero site ids taken from RackSiteRelation; each value is the number of
        /// outputs assigned to that site. RefreshDicos rebuilds the monitored and powered
        /// dictionaries.
        /// </summary>
        public Dictionary<uint, int> ListOfMonitoredSiteId;
        public Dictionary<uint, int> ListOfPoweredSiteId;
        public Dictionary<uint, int> ListOfPoweredSiteIdWithPossibleFeedProblem;

        public int              TickLastSlotConfigChange;
        public int              TickLastFullRefresh;

        #endregion

		#region construct and destruct
        public ProxyUpConverterSystemLps36(UpConverterSystem upSyst)
            : base(upSyst)
        {
            // Nine slots with four outputs each; every array uses the same zero-based slot index.
            RackSiteRelation                   = new uint[9, 4];
            LpsNodes                           = new NodeLps36[9];
            LinkableLps36S                     = new LinkableLps36[9];

            ListOfMonitoredSiteId              = new Dictionary<uint, int>();
            ListOfPoweredSiteId                = new Dictionary<uint, int>();
            ListOfPoweredSiteIdWithPossibleFeedProblem = new Dictionary<uint, int>();

            TickLastSlotConfigChange           = CompasStaticVars.CachedTickCount;

            _myUpConverterSystem = upSyst;

            _myUpConverterSystem.ProxyLps36      = this;
            _myUpConverterSystem.AutoRemoveIfAbsent = true;

            // The back-reference and the auto-remove flag are set before this call.
            _myUpConverterSystem.InitTableAll();
        }

		#endregion
		#region public functions

        public override void InitTableDescription()
        {
            TableDescription.Clear();

            BindedEqu.AddStandardEquipmentDescriptionReference(1u, 2u, "LPS36");
        }

        public override void InitTableAlarm()
        {
            ElementAlarm alarm;

            // The alarm's condition is IsMissingLpsModule, which compares the present count from
            // RefreshSlow with the configured minimum.
            alarm = new ElementAlarm(BindedEqu, 1u, CStr._Remote.MissingLpsModule, CStr.DcSyst.Rectifiers, SomeEnum.SeverityType.Major, 1, IsMissingLpsModule, "There is not enough LPS Modules according to the configuration parameter : 'Minimal Number Of LPS Module'");
            alarm.Fixing = "Chek all modules are present";

        }
        public override void InitTableData()
        {
        }

        public bool LinkWithNodeLps(NodeLps36 node)
        {
            // A node is accepted only when its shelf id equals this equipment's id and its slot
            // value is valid. Slot 9 is stored at index 8; slot 0 or 10 returns false and nothing
            // is stored.
            if (node.OdShelfId.Value==BindedEqu.Id)
                if (node.OdSlotId.Valid)
                {
                    uint slot = node.OdSlotId.Value;

                    if (slot > 0 && slot < 10)
                    {
                        LpsNodes[slot - 1] = node;

                        // If the node is already available, its linkable is created at once
                        // instead of waiting for the next RefreshSlow.
                        SyncLinkableElements();

                        return true;
                    }
                }

            return false;
        }

        public bool LinkWithMcuRpfs(NodeMcuRpfs node)
        {
            node.EquipmentSimpleLink = BindedEqu;
            MyNodeMcuRpfs = node;

            // These getters read MyNodeMcuRpfs each time they are invoked, so they use whatever
            // node the field holds at that moment.
            new ElementDescription(BindedEqu, 14u, CStr.Gen.SoftwareReference, CStr.Gen.Description, CStr.Gen.McuProductInfo, () => MyNodeMcuRpfs.SwInfo, null, "The software reference of the MCU", LicInfo.Asset);
            new ElementDescription(BindedEqu, 16u, CStr.Gen.SerialNumber, CStr.Gen.Description, CStr.Gen.McuProductInfo, () => MyNodeMcuRpfs.SerialNumber, null, "The serial number of the MCU", LicInfo.Asset);
            new ElementDescription(BindedEqu, 18u, CStr.Gen.ManufacturingDate, CStr.Gen.Description, CStr.Gen.McuProductInfo, () => MyNodeMcuRpfs.MfgDate, null, "The production date of the MCU", LicInfo.Asset);

            // The bus-voltage element is kept in a field; its getters format or return the node's
            // CoVbus value.
            _edBusVoltage = new ElementData(BindedEqu, 11u, CStr.DcSyst.BusVoltage, CStr.Gen.General, null, SomeEnum.Unit.Volt, GetBusVoltageString, GetBusVoltageObject, RecordMode.EnabledByDefault, "The Input DC bus voltage in volt.") { DataType = CStr.DataTypes.Voltage60 };

            new ElementData(BindedEqu, 21u, CStr._Remote.FanTrayState, CStr.Gen.General, null, SomeEnum.Unit.None, GetFanStateString, GetFanStateObject, RecordMode.DisabledByDefault, "The State of the Fan Tray.");

            ElementAlarm alarm;

            // Both fan alarms take their condition from the MCU node and are put in cached mode.
            alarm =         new ElementAlarm(BindedEqu, 11u,         CStr._Remote.OneFANFailure,         CStr._Remote.UpConverters, SomeEnum.SeverityType.Minor, 0, MyNodeMcuRpfs.OneFanFailure, "One FAN has a problem"); alarm.CachedMode = true;
            alarm = new ElementAlarm(BindedEqu, 12u, CStr._Remote.MoreThanOneFanFailure, CStr._Remote.UpConverters, SomeEnum.SeverityType.Major, 0, MyNodeMcuRpfs.MoreThanOneFanFailure, "More Than One FAN has a problem"); alarm.CachedMode = true;

            return true;
        }

        /// <summary>
        /// Goes through all nine indexes. For an available node with no linkable, it creates one
        /// whose id is the slot number and whose collection ids start at slot times 100, so slot 3
        /// gives 300. For a missing or unavailable node, it unlinks and drops any existing
        /// linkable. An available node that already has a linkable is left unchanged, so repeated
        /// calls make no further changes once the arrays are in step.
        /// </summary>
        public void SyncLinkableElements()
        {
            for (uint index = 0; index < LpsNodes.Length; index++)
            {
                if (LpsNodes[index] != null && LinkableLps36S[index] == null && LpsNodes[index].IsAvailable)
                {
                    int anId = (int)index + 1;
                    StrPtrWithParams friendlyNameN = StrPtrWithParams.New(CStr._Remote.SlotX, anId);

                    LinkableLps36S[index] = new LinkableLps36((uint)anId, CStr._Remote.Slots, friendlyNameN, LpsNodes[index], this);

                    LinkableLps36S[index].InitAndGetCollection(null, (uint) anId*100).LinkWithEquipment(BindedEqu);
                }
                else if (LpsNodes[index] == null || !LpsNodes[index].IsAvailable)
                {
                    if (LinkableLps36S[index] != null)
                    {
                        LinkableLps36S[index].UnlinkWithEquipment(false);
                        LinkableLps36S[index] = null;
                    }
                }
            }
        }

        internal string RackSiteRelationGetString(int slot)
        {
            // Joins the four site ids of zero-based row slot with commas, for example "12,0,0,7".
            return RackSiteRelation[slot, 0].ToString(CompasStaticVars.TheCultureInfo) + "," + RackSiteRelation[slot, 1].ToString(CompasStaticVars.TheCultureInfo) + "," + RackSiteRelation[slot, 2].ToString(CompasStaticVars.TheCultureInfo) + "," + RackSiteRelation[slot, 3].ToString(CompasStaticVars.TheCultureInfo);
        }

        public bool RackSiteRelationSetString(int slot, string astring)
        {
            // The input must split into exactly four fields.
            string[] values      = astring.Split(',');
            if (values.Length == 4)
            {
                // Each field must parse as a value in 0..1000 and goes into a temporary array
                // first. A bad field, as in "1,2,x,4", therefore returns false and leaves the row
                // unchanged.
                uint[] tempValues  = new uint[4];

                uint   result;
                for (int index     = 0; index < 4; index++)
                {
                    result = 0;
                    if (SomeFunctions.TryParseAndWriteUInt(values[index], ref result, 0, 1000))
                        tempValues[index] = result;
                    else
                        return false;
                }

                //succesfull conversion
                lock (RackSiteRelation)
                    for (int index = 0; index < 4; index++)
                    {
                        // The row is written only after all four fields have parsed.
                        RackSiteRelation[slot, index] = tempValues[index];
                    }

                // Asks the parent system's LPS proxy to refresh its remote-site dictionary, so it
                // sees the new row.
                _myUpConverterSystem.MyParentConverterSystem.ProxyLps.RefreshRemoteSitesDico();

                return true;
            }

            return false;
        }

        public override void InitTableConfig()
        {
            // The setter accepts only 0..100; IsMissingLpsModule uses the stored value.
            _ecMinimalNumberOfLps = new ElementConfig(BindedEqu, 1u, CStr._Remote.MinimalNumberOfLpsModule, CStr.Gen.General, null, SomeEnum.Unit.NoneNumber, GetMinimalNumberOfLpsString, SetMinimalNumberOfLps, "The minimal number of LPS module which must be present. If there is less present modules, the alarm 'Missing LPS Modules' is set.", SomeFunctions.Range(0, 100, 0));
        }

        public override void InitTableControl()
        {
            _myUpConverterSystem.AddStandardEquipmentControl();
        }

        public static void ResetDicoValues(ref Dictionary<uint, int> dico)
        {
            // The keys are copied out first because writing through the indexer while enumerating
            // Keys would invalidate the enumerator. The result keeps every key but sets its count
            // to 0.
            uint[] cleanDico = new uint[dico.Count];
            dico.Keys.CopyTo(cleanDico, 0);
            foreach (uint value in cleanDico)
            {
                dico[value] = 0;
            }
        } 
        public static void CleanDicoIfZero(ref Dictionary<uint, int> dico)
        {
            // Keys with a count of 0 are collected first and removed afterwards, because removing
            // entries during enumeration throws.
            List<uint> store = new List<uint>();
            foreach (uint key in dico.Keys)
            {
                if (dico[key] == 0)
                    store.Add(key);
            }
            foreach (uint key in store)
            {
                dico.Remove(key);
            }
        }

        /// <summary>
        /// Sets every count to zero, counts each nonzero cell of RackSiteRelation into both
        /// dictionaries, and then drops keys still at zero, which are sites no longer referenced.
        /// For example, site 5 on slot index 0, output 0, and on slot index 2, output 2, ends with
        /// a count of 2. The monitored lock is always taken before the powered lock.
        /// </summary>
        public void RefreshDicos()
        {
            lock (ListOfMonitoredSiteId)
                lock (ListOfPoweredSiteId)
                {
                    ResetDicoValues(ref ListOfMonitoredSiteId);
                    ResetDicoValues(ref ListOfPoweredSiteId);

                    for (int index = 0; index < LpsNodes.Length; index++)
                    {
                        for (int index2 = 0; index2 < 4; index2++)
                        {
                            uint id = RackSiteRelation[index, index2];
                            if (id != 0)
                            {
                                if (!ListOfPoweredSiteId.ContainsKey(id))
                                    ListOfPoweredSiteId.Add(id, 1);
                                else
                                    ListOfPoweredSiteId[id] = ListOfPoweredSiteId[id] + 1;

                                if (!ListOfMonitoredSiteId.ContainsKey(id))
                                    ListOfMonitoredSiteId.Add(id, 1);
                                else
                                    ListOfMonitoredSiteId[id] = ListOfMonitoredSiteId[id] + 1;
                            }
                        }
                    }
                    CleanDicoIfZero(ref ListOfMonitoredSiteId);
                    CleanDicoIfZero(ref ListOfPoweredSiteId);
                }
        }
       
        #endregion
		#region protected functions	
		
		#endregion
		#region public events		
		

		#endregion
		#region private events	
        public override void RefreshSlow()
        {
            //refreshing MCU Rpfs
            if (MyNodeMcuRpfs != null)
            {
                // Writes 0x01 to the MCU heartbeat object on every slow refresh.
                MyNodeMcuRpfs.CoHeartbeatCompas.Write(0x01);
                uint relaysValue = 0;
                // The relay value is 1 for Major or Critical and 2 for Minor. Because the severity
                // holds one value, only 0, 1 or 2 are produced, and CheckAndUpdateIfNecessary is
                // given that value.
                if (BindedEqu.MyAlarmSeverityType == SomeEnum.SeverityType.Major || BindedEqu.MyAlarmSeverityType == SomeEnum.SeverityType.Critical)
                    relaysValue++;                   //at least 1
                if (BindedEqu.MyAlarmSeverityType == SomeEnum.SeverityType.Minor)
                    relaysValue = relaysValue + 2;

                CanOpenNode.CheckAndUpdateIfNecessary(relaysValue, MyNodeMcuRpfs.CoVectorRelays);
            }

            _myUpConverterSystem.Present = true;

            //refreshing Lps
            uint numberOfLpsPresent = 0;
            // Checks each available node against the parent system's GlConfigLps and counts it.
            for (int slot = 0; slot < LpsNodes.Length; slot++)
            {
                if (LpsNodes[slot] != null && LpsNodes[slot].IsAvailable)
                {
                    LpsNodes[slot].CheckConfig(_myUpConverterSystem.MyParentConverterSystem.ProxyLps.GlConfigLps);
                    numberOfLpsPresent++;
                }
                SyncLinkableElements();
            }
            _numberRLPSPresent = numberOfLpsPresent;
            // Invalidated after the new count is stored, since the missing-module alarm depends on
            // that count.
            BindedEqu.InvalidateAlarmCache();

            TickLastFullRefresh = CompasStaticVars.CachedTickCount;

            // Rebuilds the site dictionaries from the current RackSiteRelation.
            RefreshDicos();

            uint nOuCount = 0;
            uint nFailure = 0;
            uint nSlotWithFailure = 0;
            uint nSlotNotConfigured = 0;
            uint nSlotWithFansFailure = 0;

            for (int index2 = 1; index2 < 16; index2++)
            {
                CleanDicoIfZero(ref ListOfPoweredSiteIdWithPossibleFeedProblem);
            }

            NumberOfUpConverterFailure = nFailure;
            NumberOfUpConverterOk = nOuCount;
            NumberOfSlotWithFailure = nSlotWithFailure;
            NumberOfSlotWithConfigurationProblem = nSlotNotConfigured;
            NumberOfMonitoring = nSlotWithFansFailure;

        }

        /// <summary>
        /// Adds up every output of a linked node whose site id equals anid. Power for each output
        /// is current times voltage divided by 1000, so 2000 and 48 give 96. Rows whose node slot
        /// is null are skipped even when they name the site.
        /// </summary>
        public RemInfo GetNumberOfPowerLineConnectedToSiteId(uint anid)
        {
            RemInfo result = new RemInfo();

            for (int index = 0; index < LpsNodes.Length; index++)
            {
                if (LpsNodes[index] != null)
                {
                    for (int index2 = 0; index2 < 4; index2++)
                    {
                        if (RackSiteRelation[index, index2] == anid)
                        {
                            result.NumberOfLine++;
                            result.Power += LpsNodes[index].OutputCurrents[index2].Value * LpsNodes[index].OutputVoltages[index2].Value / 1000f;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Result of GetNumberOfPowerLineConnectedToSiteId: the matching output count and their
        /// summed power.
        /// </summary>
        public class RemInfo
        {
            public uint NumberOfLine;
            public float Power;
        }
		#endregion
		#region private delegates	
		
		#endregion
		#region helpers delegates	
        bool   IsMissingLpsModule()
        {
            // With 3 modules present and a minimum of 4 this is true; with a minimum of 0 it is
            // never true.
            return _numberRLPSPresent < _confMinimalNumberOfLPS;
        }

        string GetBusVoltageString()
        {
            // Formats the bus voltage with one decimal using the shared number format.
            return MyNodeMcuRpfs.CoVbus.Value.ToString("F1", CompasStaticVars.TheNumberFormat);
        }

        object GetBusVoltageObject()
        {
            return MyNodeMcuRpfs.CoVbus.Value;
        }

        string GetFanStateString()
        {
            return MyNodeMcuRpfs.FanState;
        }

        object GetFanStateObject()
        {
            return MyNodeMcuRpfs.FanState;
        }

        string GetMinimalNumberOfLpsString()
        {
            return _confMinimalNumberOfLPS.ToString(CompasStaticVars.TheCultureInfo);
        }

        SomeEnum.SetValueCode SetMinimalNumberOfLps(string value)
        {
            // The parser writes straight into the field through ref, only for values in 0..100,
            // and its success flag is passed to TrySet.
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref _confMinimalNumberOfLPS, 0, 100));
        }
		#endregion
    }
}
