/*
 * Drives one T2S node on a CANopen bus. It declares the node's object-dictionary entries, copies a
 * set of locally editable settings (Theconfig, shown through ElementConfig rows) to and from the
 * board, and publishes live data, descriptions and alarms on an Equipment. The constructor builds
 * every array and calls InitOd. AddToConfigTable must then run before RefreshDisabledEntries or
 * the load step that copies board values into the config rows, because those rows stay null until
 * then. LoadT2SConfiguration and SaveConfigToGARDERASystem are step machines meant to be called
 * repeatedly, each call advancing as far as the board's replies allow. RefreshAlarmsLists turns
 * the 50 alarm slots read from the board into the active-alarm lists that the alarm elements from
 * AddToAlarmTable read each time they are evaluated.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;
using ZalmeMex.Devices.CanOpen.Gardera;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.SomeEnum.Unit;
using System.Globalization;
using OdEntCollection = ZalmeMex.Features.CanOpen.OdEntries.OdEntCollection;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;
#pragma warning disable 1591
namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// The Driver for the T2S systems
    /// </summary>
    public class NodeT2S : CanOpenNode
    {
        #region constants
        /// <summary>
        /// Passed as the time argument of the configuration entries: 60*60*1000 = 3,600,000.
        /// </summary>
        public const int OneHourInMs = 60*60*1000;
        #endregion

       /// <summary>
        /// Tells if this node is of type NodeT2S
        /// </summary>
        /// <param name="anode"></param>
        /// <returns>True if the node is a T2S</returns>
        public static bool NodeIsOfMyType(CanOpenNode anode) { return LssT2S.IsOfMyType(anode); }

        /// <summary>
        /// Maps a status code to display text. Only 0 to 3 have names; any other value, including
        /// ones past 3, gives "Unknown".
        /// </summary>
        public static string EStatusACOutToString(uint value)
        {
            switch (value)
            {
                case 0:
                    return "Standby Running";
                case 1:
                    return "Standby";
                case 2:
                    return "Standby With Error";
                case 3:
                    return "Standby With Recoverable Error";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Uses the same scheme for the AC input status. Only 0 to 3 are named, so 2 gives "Not
        /// Synchronized" and 7 gives "Unknown".
        /// </summary>
        public static string EStatusACInToString(uint value)
        {
            switch (value)
            {
                case 0:
                    return "OK";
                case 1:
                    return "Safe";
                case 2:
                    return "Not Synchronized";
                case 3:
                    return "Off";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// The DC input status knows only two codes, 0 and 1. Anything else, such as 2, falls to
        /// "Unknown".
        /// </summary>
        public static string EStatusDCInToString(uint value)
        {
            switch (value)
            {
                case 0:
                    return "OK";
                case 1:
                    return "Fail";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="compasMonitoringGlobals"></param>
        /// <param name="localCANOpen"></param>
        /// <param name="dic"></param>
        public NodeT2S(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
            // Theconfig is a struct field, so the member assignments below write into this field
            // in place rather than into a copy. It must be created before them.
            Theconfig = new ConfigurExtT2S();

            // These arrays are sized here and filled by InitOd, so they must exist before InitOd
            // runs further down. The sizes 4 (AC input), 8 (DC input and AC output) and 32
            // (modules) set the loop bounds used throughout the class.
            T2SPhaseGroup = new T2SLiveAcInGroup[4];
            T2SdcGroup = new T2SLiveDCInGroup[8];
            T2SOutputPhaseInfo = new T2SLivePhase[8];
            T2SModule = new T2SInverterModule[32];
            OdEntriesAcOutputPhases = new OdEntriesAcOutputPhase[8];
            OdEntriesAcInputPhases = new OdEntriesAcInputPhase[4];
            OdEntriesDcInputPhases = new OdEntriesDcInputPhase[8];

            // ListOfConfigOd must exist before InitOd, which appends every board configuration
            // entry to it.
            ListOfConfigOd = new List<OdEnt>();
            ManagedAlarmIds = new List<uint>();
            SystemAlarmIdActive = new List<uint>();
            // The 32 per-inverter lists stay null until RefreshAlarmsLists replaces this array, so
            // InverterHasAlarmIdActive needs at least one refresh first.
            InvertersArrayAlarmIdActive = new List<uint>[32];

            // Only the array shells are created here; the ElementConfig items are made in
            // AddToConfigTable. RefreshDisabledEntries and CopyOdConfigToElementConfig dereference
            // those items, so both depend on AddToConfigTable having run.
            ECAcOutputGroupNumberOfModules = new ElementConfig[8];
            ECAcOutputGroupAmountOfRedundancy = new ElementConfig[8];
            ECAcOutputGroupPhaseShift = new ElementConfig[8];
            ECAcOutputGroupNomOutputVoltage = new ElementConfig[8];

            ECACInputGroupsLowStart = new ElementConfig[4];
            ECACInputGroupsLowTransfer = new ElementConfig[4];
            ECACInputGroupsLowStop = new ElementConfig[4];
            ECACInputGroupsHighStart = new ElementConfig[4];
            ECACInputGroupsHighTransfer = new ElementConfig[4];
            ECACInputGroupsHighStop = new ElementConfig[4];
           
            ECDCInputGroupsLowStart = new ElementConfig[8];
            ECDCInputGroupsLowTransfer = new ElementConfig[8];
            ECDCInputGroupsLowStop = new ElementConfig[8];
            ECDCInputGroupsHighStart = new ElementConfig[8];
            ECDCInputGroupsHighTransfer = new ElementConfig[8];
            ECDCInputGroupsHighStop = new ElementConfig[8];

            MaxMsgIn100Ms = 20;
            OneMessageAtTheTime = true;

            // These are the local settings the user edits. CopyElementConfigToOd pushes them to
            // the matching board entries, and CopyOdConfigToElementConfig updates the config rows
            // bound to them from the board. The array helpers take one default per group; in
            // NumberOfModules, for instance, only the first group starts at 1.
            Theconfig.NumberOfACOutGroups = new EntUintCf(this, "NumberOfACOutputGroups", 1, 1, 8);
            Theconfig.NumberOfACInGroups = new EntUintCf(this, "NumberOfACInputGroups", 1, 1, 4);
            Theconfig.NumberOfDCInGroups = new EntUintCf(this, "NumberOfDCInputGroups", 1, 0, 8);
            Theconfig.InputSourceDCRatio = new EntUintCf(this, "ACDCSplit", 0, 0, 100);
            Theconfig.NumberOfModules = EntUintCf.GetArrayEntUintCf(this, "NumberOfModules", new uint[] { 1, 0, 0, 0, 0, 0, 0, 0 }, 0, 32);
            Theconfig.AmountsOfRedundancy = EntUintCf.GetArrayEntUintCf(this, "AmountsOfRedundancy", new uint[8], 0, 32);
            Theconfig.PhaseShifts = EntUintCf.GetArrayEntUintCf(this, "PhaseShifts", new uint[8], 0, 360);
            // All eight output groups default to 120.
            Theconfig.OutputVoltages = EntFloatCf.GetArrayCf(this, "OutputVoltages", new float[] { 120f, 120f, 120f, 120f, 120f, 120f, 120f, 120f }, 0, 250, false, "");
            Theconfig.InputFrequencyFACLowStart = new EntFloatCf(this, "InputFrequencyFACLowStart", 0f, 0f, 1000f, false, "");
            Theconfig.InputFrequencyFACLowStop = new EntFloatCf(this, "InputFrequencyFACLowStop", 0f, 0f, 1000f, false, "");
            Theconfig.InputFrequencyFACHighStart = new EntFloatCf(this, "InputFrequencyFACHighStart", 0f, 0f, 1000f, false, "");
            Theconfig.InputFrequencyFACHighStop = new EntFloatCf(this, "InputFrequencyFACHighStop", 0f, 0f, 1000f, false, "");
            // AC input thresholds are indexed 0 to 3 by CopyElementConfigToOd and
            // AddToConfigTable, and DC thresholds 0 to 7, so these arrays must be at least that
            // long.
            Theconfig.ACInputGroupsLowStart = EntFloatCf.GetArrayCf(this, "ACInputGroupsLowStart", new float[4], 0, 300, false, "");
            Theconfig.ACInputGroupsLowTransfer = EntFloatCf.GetArrayCf(this, "ACInputGroupsLowTransfer", new float[4], 0, 300, false, "");
            Theconfig.ACInputGroupsLowStop = EntFloatCf.GetArrayCf(this, "ACInputGroupsLowStop", new float[4], 0, 300, false, "");
            Theconfig.ACInputGroupsHighStart = EntFloatCf.GetArrayCf(this, "ACInputGroupsHighStart", new float[4], 0, 300, false, "");
            Theconfig.ACInputGroupsHighTransfer = EntFloatCf.GetArrayCf(this, "ACInputGroupsHighTransfer", new float[8], 0, 300, false, "");
            Theconfig.ACInputGroupsHighStop = EntFloatCf.GetArrayCf(this, "ACInputGroupsHighStop", new float[8], 0, 300, false, "");
            Theconfig.DCInputGroupsLowStart = EntFloatCf.GetArrayCf(this, "DCInputGroupsLowStart", new float[8], 0, 80, false, "");
            Theconfig.DCInputGroupsLowTransfer = EntFloatCf.GetArrayCf(this, "DCInputGroupsLowTransfer", new float[8], 0, 80, false, "");
            Theconfig.DCInputGroupsLowStop = EntFloatCf.GetArrayCf(this, "DCInputGroupsLowStop", new float[8], 0, 80, false, "");
            Theconfig.DCInputGroupsHighStart = EntFloatCf.GetArrayCf(this, "DCInputGroupsHighStart", new float[8], 0, 80, false, "");
            Theconfig.DCInputGroupsHighTransfer = EntFloatCf.GetArrayCf(this, "DCInputGroupsHighTransfer", new float[8], 0, 80, false, "");
            Theconfig.DCInputGroupsHighStop = EntFloatCf.GetArrayCf(this, "DCInputGroupsHighStop", new float[8], 0, 80, false, "");

            // NodeFullyCreated is set only after every field above exists and before the
            // dictionary entries and heartbeat are set up.
            MyCanOpenNodeType = CanOpenNodeType.T2S;
            NodeFullyCreated = true;
            // InitOd must follow the array and list creation above, because it fills those arrays
            // and appends to that list.
            InitOd();
            HeartBeatTime100Ms = (ushort)(3 * 60 * 10); //180 seconds
            // Restarts the heartbeat watch using the period just set (3*60*10 = 1800 units of 100
            // ms).
            ResetHeartBeatTimeOut();
        }

        /// <summary>
        /// Returns true only when every board configuration entry reports Valid; an empty list
        /// gives true. Step 3 of LoadT2SConfiguration uses it as its wait condition.
        /// </summary>
        public bool AllOdConfigParametersAreValid()
        {
            foreach (var entConfig in ListOfConfigOd)
            {
                if (!entConfig.Valid) return false;
            }
            return true;
        }

        /// <summary>
        /// Calls AskRefreshSoonerAndInvalidate on every configuration entry. Step 2 of
        /// LoadT2SConfiguration uses it, so the wait in step 3 concerns values requested after this
        /// point.
        /// </summary>
        public void AskRefreshOfAllOdConfigParameters()
        {
            foreach (var entConfig in ListOfConfigOd)
            {
                entConfig.AskRefreshSoonerAndInvalidate();
            }
        }

        /// <summary>
        /// Runs the same check as AllOdConfigParametersAreValid, but first hands every local
        /// setting to CheckAndUpdateIfNecessary. Step 1 of SaveConfigToGARDERASystem polls it, and
        /// the push is repeated on each poll until all entries show as valid.
        /// </summary>
        public bool AllConfigParametersAreTransfered()
        {
            CopyElementConfigToOd();
            foreach (OdEnt entConfig in ListOfConfigOd)
            {
                if (!entConfig.Valid) return false;
            }
            return true;
        }

        /// <summary>
        /// Init da od entities.
        /// </summary>
        public void InitOd()
        {
            // Creates one presence entry per module slot, at index 0x2101 plus the slot number and
            // subindex 28, so slot 31 reads 0x2120. TurnOffAllModules acts only on slots whose
            // entry is Valid and reads 1.
            OdLiveModule0XbPresent = new OdEntUInt[32];
            for (int i = 0; i < 32; i++)
            {
                // Presence entries, like most unsigned entries here, use
                // SomeDelegates.OdUIntDelegateNothing; the float entries use a conversion delegate
                // instead.
                OdLiveModule0XbPresent[i] = new OdEntUInt(this, "ModPresent" + i, (ushort)(0x2101 + i), 28, 1, 30000, SomeDelegates.OdUIntDelegateNothing);
            }
            // Creates 50 active-alarm slots, each under index 0x2501 plus the slot number (slot 49
            // is 0x2532). Column 0 holds the device number (subindex 1) and column 1 the alarm id
            // (subindex 2). RefreshAlarmsLists reads both columns of every slot.
            OdActiveAlarm01WAlarms = new OdEntUInt[50, 2];
            for (uint i = 0; i < 50; i++)
            {
                // The first six slots (0 to 5) get a time of 10000 and all later slots get 30000.
                int time = 10000;
                if (i > 5)
                {
                    time = 30000;
                }
                OdActiveAlarm01WAlarms[i, 0] = new OdEntUInt(this, "AlDev" + i, (ushort)(0x2501 + i), 1, 1, time,
                    SomeDelegates.OdUIntDelegateNothing);
                OdActiveAlarm01WAlarms[i, 1] = new OdEntUInt(this, "AlId" + i, (ushort)(0x2501 + i), 2, 1, time,
                    SomeDelegates.OdUIntDelegateNothing);
            }

            //inputs
            OdNumberOfDcInputGroups = new OdEntUInt(this, "DcInNbr", 0x2611, 2, 2, 30000, SomeDelegates.OdUIntDelegateNothing); ListOfConfigOd.Add(OdNumberOfDcInputGroups);
            // These counts and the AC/DC split, like the DC count just above, go into
            // ListOfConfigOd, so the load and save steps wait on them.
            OdNumberOfAcInputGroups = new OdEntUInt(this, "AcInNbr", 0x2612, 2, 2, 30000, SomeDelegates.OdUIntDelegateNothing); ListOfConfigOd.Add(OdNumberOfAcInputGroups);
            OdInputSource = new OdEntUInt(this, "AcDcSplit", 0x2613, 2, 2, 30000, SomeDelegates.OdUIntDelegateNothing); ListOfConfigOd.Add(OdInputSource);
            OdNumberOfPhases = new OdEntUInt(this, "AcOutNbr", 0x2615, 2, 2, 30000, SomeDelegates.OdUIntDelegateNothing); ListOfConfigOd.Add(OdNumberOfPhases);
            // The per-group collections are built without a node and bound through LinkWithNode
            // before their entries are appended. As a result, every entry of all 8 output groups
            // and all 8 DC groups is in ListOfConfigOd, however many groups are configured.
            for (int i = 0; i < 8; i++)
            {
                // Collection i is stored before LinkWithNode is called on it. The AC output
                // entries come first in ListOfConfigOd, followed by the DC input entries.
                OdEntriesAcOutputPhases[i] = new OdEntriesAcOutputPhase(i);
                OdEntriesAcOutputPhases[i].LinkWithNode(this);
                ListOfConfigOd.AddRange(OdEntriesAcOutputPhases[i]);
            }
            for (int i = 0; i < 8; i++)
            {
                OdEntriesDcInputPhases[i] = new OdEntriesDcInputPhase(i);
                OdEntriesDcInputPhases[i].LinkWithNode(this);
                ListOfConfigOd.AddRange(OdEntriesDcInputPhases[i]);
            }

            // The frequency thresholds sit at 0x2660 to 0x2663 and are converted through
            // FloatDivideBy100FromUint16. The DC input groups end at 0x265F and the AC input
            // groups begin at 0x2664, so the three ranges sit back to back.
            OdGlobalSettingsInputFrequencyFACLowStart = new OdEntFloat(this, "AcFreqLowStart", 0x2660, 2, 2, OneHourInMs, SomeDelegates.FloatDivideBy100FromUint16);
            ListOfConfigOd.Add(OdGlobalSettingsInputFrequencyFACLowStart);
            OdGlobalSettingsInputFrequencyFACLowStop = new OdEntFloat(this, "AcFreqLowStop", 0x2661, 2, 2, OneHourInMs, SomeDelegates.FloatDivideBy100FromUint16);
            ListOfConfigOd.Add(OdGlobalSettingsInputFrequencyFACLowStop);
            OdGlobalSettingsInputFrequencyFACHighStart = new OdEntFloat(this, "AcFreqHighStart", 0x2662, 2, 2, OneHourInMs, SomeDelegates.FloatDivideBy100FromUint16);
            ListOfConfigOd.Add(OdGlobalSettingsInputFrequencyFACHighStart);
            OdGlobalSettingsInputFrequencyFACHighStop = new OdEntFloat(this, "AcFreqHighStop", 0x2663, 2, 2, OneHourInMs, SomeDelegates.FloatDivideBy100FromUint16);
            ListOfConfigOd.Add(OdGlobalSettingsInputFrequencyFACHighStop);
            // AC input groups are added after the frequency entries; 4 groups of 6 entries occupy
            // 0x2664 to 0x267B.
            for (int i = 0; i < 4; i++)
            {
                // AC input collections are linked and appended the same way as the output and DC
                // ones.
                OdEntriesAcInputPhases[i] = new OdEntriesAcInputPhase(i);
                OdEntriesAcInputPhases[i].LinkWithNode(this);
                ListOfConfigOd.AddRange(OdEntriesAcInputPhases[i]);
            }


            // Both step machines poll this configuration control entry. When its low four bits are
            // nonzero they wait, and they write to it to start a load or a save. It is not in
            // ListOfConfigOd, so it plays no part in the validity checks.
            OdConfigurationControl = new OdEntUInt(this, "ConfControl", 0x3451, 1, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            // Written by TurnOnAllModules; it is not part of ListOfConfigOd.
            OdSystemAction = new OdEntUInt(this, "SysAct", 0x3441, 1, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            // The serial number and the two revision entries share index 0x3431 (subindices 6, 15
            // and 16) and feed AddToDescriptionTable.
            OdMiscLSerialNumber = new OdEntUInt(this, "SN", 0x3431, 6, 4, 1000 * 60 * 60, SomeDelegates.OdUIntDelegateNothing);
            // The action table has 32 modules by 5 actions. Each module sits under index 0x3501
            // plus its slot, with subindices 1 to 5, all with a time of 0.
            OdLiveModule01WActionsTable = new OdEntUInt[32, 5];

            for (ushort i = 0; i < 32; i++)
            {
                ushort idx = (ushort)(0x3501 + i);
                // A module slot's five entries share one index and differ only by subindex.
                OdLiveModule01WActionsTable[i, 0] = new OdEntUInt(this, "ModAct0_" + i, idx, 1, 1, 0, SomeDelegates.OdUIntDelegateNothing);
                OdLiveModule01WActionsTable[i, 1] = new OdEntUInt(this, "ModAct1_" + i, idx, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);
                OdLiveModule01WActionsTable[i, 2] = new OdEntUInt(this, "ModAct2_" + i, idx, 3, 1, 0, SomeDelegates.OdUIntDelegateNothing);
                OdLiveModule01WActionsTable[i, 3] = new OdEntUInt(this, "ModAct3_" + i, idx, 4, 1, 0, SomeDelegates.OdUIntDelegateNothing);
                OdLiveModule01WActionsTable[i, 4] = new OdEntUInt(this, "ModAct4_" + i, idx, 5, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            }

            OdMiscWSoftSubRevision = new OdEntUInt(this, "SoftSubRev", 0x3431, 15, 2, 1000 * 60 * 60, SomeDelegates.OdUIntDelegateNothing);
            OdMiscWSoftMainRevision = new OdEntUInt(this, "SoftMainRev", 0x3431, 16, 2, 1000 * 60 * 60, SomeDelegates.OdUIntDelegateNothing);
            // Live group objects receive 1-based numbers, so slot 0 is group 1. AC input groups
            // run 1 to 4, DC and output groups 1 to 8.
            for (int i = 0; i < 4; i++)
            {
                T2SPhaseGroup[i] = new T2SLiveAcInGroup(this, (ushort)(i + 1));
            }
            for (int i = 0; i < 8; i++)
            {
                T2SdcGroup[i] = new T2SLiveDCInGroup(this, (ushort)(i + 1));
            }
            for (ushort i = 0; i < 8; i++)
            {
                T2SOutputPhaseInfo[i] = new T2SLivePhase(this, (ushort)(i + 1));
            }
        }

        /// <summary>
        /// Tries to set a configuration parameter with a boolean
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public SetValueCode TrySet(bool value)
        {
            // Accepts only true: true gives Ok and false gives BadArgument. Nothing is stored.
            if (value) return SetValueCode.Ok;
            else return SetValueCode.BadArgument;
        }

        /// <summary>
        /// Add the Datatable Table to the equipment
        /// </summary>
        /// <param name="BindedEqu"></param>
        public void AddToDataTable(Equipment BindedEqu)
        {
            // Data rows are numbered in blocks. Output phase n (1 to 8) starts at 1 + 50*(n-1), so
            // phase 3 starts at 101 and phase 8 at 351. AC input phase n starts at 401 + 25*(n-1),
            // so phase 4 is at 476. DC input phase n starts at 501 + 25*(n-1), so phase 8 is at
            // 676.
            uint id0 = 1;
            uint phase;
            for (phase = 0; phase < 8; phase++)
            {
                // Each live group object adds its own rows, starting at the base id it is given.
                T2SOutputPhaseInfo[phase].AddToDataTable(BindedEqu, "AC Output Phase " + (phase + 1),
                    id0 + 50 * phase);
            }
            id0 = 401;
            for (phase = 0; phase < 4; phase++)
            {
                // The AC input ids are cast to ushort; they stay below 500, so nothing is cut off.
                T2SPhaseGroup[phase].AddToDataTable(BindedEqu, "AC Input Phase " + (phase + 1), (ushort)(id0 + 25 * phase));
            }
            id0 = 501;
            for (phase = 0; phase < 8; phase++)
            {
                T2SdcGroup[phase].AddToDataTable(BindedEqu, "DC Input Phase " + (phase + 1), id0 + 25 * phase);
            }



            // Both alarm rows read SystemAlarmIdActive each time they are shown, so they follow
            // whichever list RefreshAlarmsLists last installed.
            id0 = 701;
            // Id 701 lists the raw ids and id 702 their names; for both rows the second delegate
            // returns 0.
            new ElementData(BindedEqu, id0, "Alarm Id List", "Error list", "", Unit.None, delegate
            {
                // Builds "a, b, c" by adding a separator after every id except the last. So {229,
                // 300} becomes "229, 300", and an empty list gives an empty string.
                string list = "";
                for (int i = 0; i < SystemAlarmIdActive.Count; i++)
                {
                    list += SystemAlarmIdActive[i];
                    if (i != SystemAlarmIdActive.Count - 1) list += ", ";
                }
                return list;
            }, delegate() { return 0; }, false, "List of active manufacturer specific alarms", LicOptions.Basic);

            new ElementData(BindedEqu, id0+1, "Alarm Name List", "Error list", "", Unit.None, delegate
            {
                string list = "";
                for (int i = 0; i < SystemAlarmIdActive.Count; i++)
                {
                    var alarmId = SystemAlarmIdActive[i];
                    // Ids with no entry in DicoAlarms are skipped. The separator is added only
                    // when text already exists, so a skipped first id leaves no leading comma.
                    if (T2SAlarmDescriptions.DicoAlarms.ContainsKey(alarmId))
                    {
                        if (list.Length > 0) list += ", ";
                        list += (T2SAlarmDescriptions.DicoAlarms[alarmId]).StringId;
                    }
                }
                return list;
            }, delegate() { return 0; }, false, "List of active manufacturer specific alarms", LicOptions.Basic);
        }

        /// <summary>
        /// Add the description table to the equipment (available in the CompasLocal)
        /// </summary>
        /// <param name="equ"></param>
        public void AddToDescriptionTable(Equipment equ)
        {
            // The serial number row gets id 10 and the revision row id 11.
            new ElementDescription(equ, 10, "T2S Serial Number", "Asset Info", "",
                delegate()
                {
                    return OdMiscLSerialNumber.Value.ToString(CompasStaticVars.TheCultureInfo);
                }, null, "T2S Serial Number", LicOptions.Basic);

            new ElementDescription(equ, 11, "T2S Software Revision", "Asset Info", "",
                delegate()
                {
                    // Formats the revision as main.sub; main 3 and sub 12 give "3.12". Each part
                    // is formatted with CompasStaticVars.TheCultureInfo.
                    return OdMiscWSoftMainRevision.Value.ToString(CompasStaticVars.TheCultureInfo) + "." + OdMiscWSoftSubRevision.Value.ToString(CompasStaticVars.TheCultureInfo);
                }, null, "T2S Software Revision", LicOptions.Basic);
        }

        /// <summary>
        /// Creates one alarm element that is active while SystemAlarmIdActive contains the
        /// descriptor's AlarmIndex. It records that index once in ManagedAlarmIds so the catch-all
        /// SpecificAlarm ignores it. The lambda reads the field on each evaluation, so it sees a
        /// list swapped in by RefreshAlarmsLists.
        /// </summary>
        public void AddT2SAlarm(UInt32 alid, Equipment equ, T2SAlarm t2sAlarm, String group)
        {
            // The activation lambda captures t2sAlarm, so each element checks only its own
            // descriptor.
            new ElementAlarm(equ, alid, t2sAlarm.StringId, group, t2sAlarm.SeverityType,  t2sAlarm.SeverityLevel, () => SystemAlarmIdActive.Contains(t2sAlarm.AlarmIndex), t2sAlarm.Help);

            if (!ManagedAlarmIds.Contains(t2sAlarm.AlarmIndex))
            {
                ManagedAlarmIds.Add(t2sAlarm.AlarmIndex);
            }
        }
        /// <summary>
        /// Creates one alarm element for a whole set of descriptors; it is active when any of their
        /// AlarmIndex values is in SystemAlarmIdActive. Each index is also added once to
        /// ManagedAlarmIds, so none of them triggers SpecificAlarm.
        /// </summary>
        public void AddT2SAlarms(UInt32 alid, Equipment equ, T2SAlarm[] t2sAlarm, String name, String group, SeverityType sevType, int seveLevel, String help)
        {
            new ElementAlarm(equ, alid, name, group, sevType, seveLevel, ActivationRuleForT2SAlarms, help);
            foreach (var alrt in t2sAlarm)
            {
                if (!ManagedAlarmIds.Contains(alrt.AlarmIndex))
                {
                    ManagedAlarmIds.Add(alrt.AlarmIndex);
                }
            }

            // This local function captures the t2sAlarm array, checks it in array order and
            // returns at the first active index.
            bool ActivationRuleForT2SAlarms()
            {
                foreach (var alrt in t2sAlarm)
                {
                    if (SystemAlarmIdActive.Contains(alrt.AlarmIndex))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Add the configurable 
        /// </summary>
        /// <param name="equ"></param>
        public void AddToAlarmTable(Equipment equ)
        {
            //Vac in too low
            AddT2SAlarms(161, equ, new T2SAlarm[]{ T2SAlarmDescriptions.Al161_VacInTooLow, T2SAlarmDescriptions.Al165_VacInTooLow, T2SAlarmDescriptions.Al179_VacInTooLow }, "Vac In Too Low", "Ac In", SeverityType.Minor, 4, "");
            //Vac In too high
            AddT2SAlarms(162, equ, new T2SAlarm[] { T2SAlarmDescriptions.Al162_VacInTooHigh, T2SAlarmDescriptions.Al166_VacInTooHigh, T2SAlarmDescriptions.Al180_VacInTooHigh }, "Vac In Too High", "Ac In", SeverityType.Minor, 4, "");
            //Vdc in too low
            AddT2SAlarms(194, equ, new T2SAlarm[] { T2SAlarmDescriptions.Al194_VdcInTooLow, T2SAlarmDescriptions.Al202_VdcInTooLow, T2SAlarmDescriptions.Al203_VdcInTooLow, T2SAlarmDescriptions.Al210_VdcInTooLow }, "Vdc In Too Low", "Dc In", SeverityType.Minor, 4, "");
            //Vdc In too high
            AddT2SAlarms(195, equ, new T2SAlarm[] { T2SAlarmDescriptions.Al195_VdcInTooHigh, T2SAlarmDescriptions.Al204_VdcInTooHigh, T2SAlarmDescriptions.Al211_VdcInTooHigh }, "Vdc In Too High", "Dc In", SeverityType.Minor, 4, "");

            // Single-descriptor alarms. The group string decides where each alarm is listed, and
            // the element ids follow the descriptor names.
            AddT2SAlarm(227, equ, T2SAlarmDescriptions.Al227_DigIn1Failure, "Digital Inputs");
            AddT2SAlarm(228, equ, T2SAlarmDescriptions.Al228_DigIn2Failure, "Digital Inputs");
            AddT2SAlarm(229, equ, T2SAlarmDescriptions.Al229_RedundancyLost, "Redundancy");
            AddT2SAlarm(230, equ, T2SAlarmDescriptions.Al230_RedundancyPlus1Lost, "Redundancy");
            AddT2SAlarm(232, equ, T2SAlarmDescriptions.Al232_MainSourceLost, "Ac In");
            AddT2SAlarm(233, equ, T2SAlarmDescriptions.Al233_SecondarySourceLost, "Dc In");
            AddT2SAlarm(235, equ, T2SAlarmDescriptions.Al235_T2SFailure, "T2S");

            // Catch-all alarm, active when SystemAlarmIdActive holds any id that no call above
            // registered in ManagedAlarmIds. With active ids {x, y} where only x was registered,
            // both x's element and this one turn on. It checks system-level ids only, not the
            // per-inverter lists. The delegate runs later, so the registration order within this
            // method does not matter.
            SpecificAlarm = new ElementAlarm(equ, 255,
                "Specific Alarm", SeverityType.Major, 6, 0,
                delegate()
                {
                    foreach (var id in SystemAlarmIdActive)
                    {
                        // Returns at the first unregistered id.
                        if (!ManagedAlarmIds.Contains(id)) return true;
                    }
                    return false;
                },
                "Specific manufacturer alarm.  Please contact your reseller");
            SpecificAlarm.Fixing = "Contact your reseller, and give him the alarm id (Data > Error List)";
        }

        /// <summary>
        /// Copy the values stored in the elementconfig of CompasLocal to the board
        /// </summary>
        public void CopyElementConfigToOd()
        {
            // Pairs each local setting with its board entry and passes both to
            // CheckAndUpdateIfNecessary from CanOpenNode. Note that NumberOfACOutGroups pairs with
            // OdNumberOfPhases.
            CheckAndUpdateIfNecessary(Theconfig.NumberOfACOutGroups.Value, OdNumberOfPhases);
            CheckAndUpdateIfNecessary(Theconfig.NumberOfACInGroups.Value, OdNumberOfAcInputGroups);
            CheckAndUpdateIfNecessary(Theconfig.NumberOfDCInGroups.Value, OdNumberOfDcInputGroups);
            CheckAndUpdateIfNecessary(Theconfig.InputSourceDCRatio.Value, OdInputSource);
            // The loop bounds come from the collection arrays (8 output, 4 AC input, 8 DC input),
            // so each Theconfig array must be at least that long.
            for (int i = 0; i < OdEntriesAcOutputPhases.Length; i++)
            {
                // Index i names the same group in Theconfig and in the collection, so the first
                // group's settings (index 0) go to CfgNbrOfModule1 and its siblings.
                CheckAndUpdateIfNecessary(Theconfig.NumberOfModules[i].Value, OdEntriesAcOutputPhases[i].OdGlobalSettingsNumberOfModules);
                CheckAndUpdateIfNecessary(Theconfig.AmountsOfRedundancy[i].Value, OdEntriesAcOutputPhases[i].OdGlobalSettingsAmountsOfRedundancy);
                CheckAndUpdateIfNecessary(Theconfig.PhaseShifts[i].Value, OdEntriesAcOutputPhases[i].OdGlobalSettingsPhaseShifts);
                CheckAndUpdateIfNecessary(Theconfig.OutputVoltages[i].Value, OdEntriesAcOutputPhases[i].OdGlobalSettingsOutputVoltages);
            }
            for (int i = 0; i < OdEntriesAcInputPhases.Length; i++)
            {
                CheckAndUpdateIfNecessary(Theconfig.ACInputGroupsLowStart[i].Value, OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsLowStart); 
                CheckAndUpdateIfNecessary(Theconfig.ACInputGroupsLowTransfer[i].Value, OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsLowTransfer); 
                CheckAndUpdateIfNecessary(Theconfig.ACInputGroupsLowStop[i].Value, OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsLowStop); 
                CheckAndUpdateIfNecessary(Theconfig.ACInputGroupsHighStart[i].Value, OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsHighStart);
                CheckAndUpdateIfNecessary(Theconfig.ACInputGroupsHighTransfer[i].Value, OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsHighTransfer); 
                CheckAndUpdateIfNecessary(Theconfig.ACInputGroupsHighStop[i].Value, OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsHighStop); 
            }
            for (int i = 0; i < OdEntriesDcInputPhases.Length; i++)
            {
                CheckAndUpdateIfNecessary(Theconfig.DCInputGroupsLowStart[i].Value, OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsLowStart); 
                CheckAndUpdateIfNecessary(Theconfig.DCInputGroupsLowTransfer[i].Value, OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsLowTransfer); 
                CheckAndUpdateIfNecessary(Theconfig.DCInputGroupsLowStop[i].Value, OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsLowStop); 
                CheckAndUpdateIfNecessary(Theconfig.DCInputGroupsHighStart[i].Value, OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsHighStart); 
                CheckAndUpdateIfNecessary(Theconfig.DCInputGroupsHighTransfer[i].Value, OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsHighTransfer); 
                CheckAndUpdateIfNecessary(Theconfig.DCInputGroupsHighStop[i].Value, OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsHighStop);
            }
            // The four frequency thresholds are pushed last.
            CheckAndUpdateIfNecessary(Theconfig.InputFrequencyFACLowStart.Value, OdGlobalSettingsInputFrequencyFACLowStart);
            CheckAndUpdateIfNecessary(Theconfig.InputFrequencyFACLowStop.Value, OdGlobalSettingsInputFrequencyFACLowStop);
            CheckAndUpdateIfNecessary(Theconfig.InputFrequencyFACHighStart.Value, OdGlobalSettingsInputFrequencyFACHighStart);
            CheckAndUpdateIfNecessary(Theconfig.InputFrequencyFACHighStop.Value, OdGlobalSettingsInputFrequencyFACHighStop);
        }

        public void RefreshAlarmsLists()
        {
            // Fresh lists are built and swapped in at the end. Until then, the alarm delegates
            // that read SystemAlarmIdActive or InvertersArrayAlarmIdActive keep seeing the
            // previous complete lists, not a list being filled.
            List<uint>[] lists = new List<uint>[32];
            for (int i = 0; i < 32; i++)
            {
                lists[i] = new List<uint>();
            }
            List<uint> systemActiveAlarms = new List<uint>();
            for (int i = 0; i < 50; i++)
            {
                // Both columns are read through their current Value, whether or not the entry is
                // Valid.
                var devID = OdActiveAlarm01WAlarms[i, 0].Value;
                var alarmId = OdActiveAlarm01WAlarms[i, 1].Value;
                // Slots whose alarm id is 0xFFFF or whose device number is 0xFF are skipped.
                if (alarmId != 0xFFFF && devID != 0xFF)
                {
                    // Device 0, or any number above 32, counts as system-level. Devices 1 to 32 go
                    // to that inverter's list at index device minus one. For example, device 0
                    // with id 229 lands in the system list, device 5 with id 300 in lists[4], and
                    // device 40 in the system list. Each id is kept once per list.
                    if (devID == 0x0 || devID > 32)
                    {
                        if (!systemActiveAlarms.Contains(alarmId))
                            systemActiveAlarms.Add(alarmId);
                    }
                    else if (!lists[devID-1].Contains(alarmId))
                        lists[devID-1].Add(alarmId);
                }
            }
            // The new lists replace the old ones as a whole; a reference kept from before still
            // points to the old list.
            SystemAlarmIdActive = systemActiveAlarms;
            InvertersArrayAlarmIdActive = lists;
        }

        /// <summary>
        /// inverterId counts from 1, so 1 reads list 0 and 32 reads list 31, and anything above 32
        /// returns false. A value of 0 has no list. RefreshAlarmsLists must have run at least once.
        /// </summary>
        public bool InverterHasAlarmIdActive(UInt32 inverterId, UInt32 alarmId)
        {
            if (inverterId > 32) return false;
            return InvertersArrayAlarmIdActive[inverterId-1].Contains(alarmId);
        }

        /// <summary>
        /// Take into account the number of ac and dc inputs phases to enable/disable elements in config table
        /// </summary>
        public void RefreshDisabledEntries()
        {
            // A group is enabled when its index is below the configured count. With
            // NumberOfACOutGroups at 3, groups 0 to 2 stay enabled and 3 to 7 are disabled, along
            // with their live data rows. A DC count of 0 disables all eight DC groups.
            for (int i = 0; i < 8; i++)
            {
                //Ac output chain
                bool actval = (i < Theconfig.NumberOfACOutGroups.Value);
                // Disabling rows here does not change what CopyElementConfigToOd sends, because
                // that method loops over every group.
                ECAcOutputGroupNumberOfModules[i].Disabled = !actval;
                ECAcOutputGroupAmountOfRedundancy[i].Disabled = !actval;
                ECAcOutputGroupPhaseShift[i].Disabled = !actval;
                ECAcOutputGroupNomOutputVoltage[i].Disabled = !actval;
                T2SOutputPhaseInfo[i].SetDisableAttributesOnDataTableEntries(!actval);

                //Dc input chain
                actval = (i < Theconfig.NumberOfDCInGroups.Value);
                ECDCInputGroupsLowStart[i].Disabled = !actval;
                ECDCInputGroupsLowTransfer[i].Disabled = !actval;
                ECDCInputGroupsLowStop[i].Disabled = !actval;
                ECDCInputGroupsHighStart[i].Disabled = !actval;
                ECDCInputGroupsHighTransfer[i].Disabled = !actval;
                ECDCInputGroupsHighStop[i].Disabled = !actval;
                T2SdcGroup[i].SetDisableAttributesOnDataTableEntries(!actval);
            }
            // Applies the same rule to the four AC input groups, using NumberOfACInGroups.
            for (int i = 0; i < 4; i++)
            {
                bool actval = (i < Theconfig.NumberOfACInGroups.Value);
                ECACInputGroupsLowStart[i].Disabled = !actval;
                ECACInputGroupsLowTransfer[i].Disabled = !actval;
                ECACInputGroupsLowStop[i].Disabled = !actval;
                ECACInputGroupsHighStart[i].Disabled = !actval;
                ECACInputGroupsHighTransfer[i].Disabled = !actval;
                ECACInputGroupsHighStop[i].Disabled = !actval;
                T2SPhaseGroup[i].SetDisableAttributesOnDataTableEntries(!actval);
            }
        }

        public void AddToConfigTable(Equipment bindedEqu, uint startId)
        {
            // Fixed config ids: 1 to 3 for the group counts, 5 for the split and 21 to 24 for the
            // frequencies. Each row is bound to the matching Theconfig member.
            ECNumberOfACOutputGroups = new ElementConfig(bindedEqu, 1, "Number of AC Output Groups To Configure", "Group Config", "", Unit.None, Theconfig.NumberOfACOutGroups, "Number of AC output groups that must be displayed in configuration");
            ECNumberOfACInputGroups = new ElementConfig(bindedEqu, 2, "Number of AC Input Groups To Configure", "Group Config", "", Unit.None, Theconfig.NumberOfACInGroups, "Number of AC input groups that must be displayed in configuration");
            ECNumberOfDCInputGroups = new ElementConfig(bindedEqu, 3, "Number of DC Input Groups To Configure", "Group Config", "", Unit.None, Theconfig.NumberOfDCInGroups, "Number of DC input groups that must be displayed in configuration");
            ECInputSourceDCRatio = new ElementConfig(bindedEqu, 5, "Input Ratio On DC", "Input", "", Unit.None, Theconfig.InputSourceDCRatio, "0-100 : 0 full AC, 100 full AC");
            ECAcInputFrequencyLowStart = new ElementConfig(bindedEqu, 21, "AC Input Frequency Low Start", "Input Frequency", "", Unit.hertz, Theconfig.InputFrequencyFACLowStart, "The AC frequency low start in hertz.");
            ECAcInputFrequencyLowStop = new ElementConfig(bindedEqu, 22, "AC Input Frequency Low Stop", "Input Frequency", "", Unit.hertz, Theconfig.InputFrequencyFACLowStop, "The AC frequency low stop in hertz.");
            ECAcInputFrequencyHighStart = new ElementConfig(bindedEqu, 23, "AC Input Frequency High Start", "Input Frequency", "", Unit.hertz, Theconfig.InputFrequencyFACHighStart, "The AC frequency high start in hertz.");
            ECAcInputFrequencyHighStop = new ElementConfig(bindedEqu, 24, "AC Input Frequency High Stop", "Input Frequency", "", Unit.hertz, Theconfig.InputFrequencyFACHighStop, "The AC frequency high stop in hertz.");
            uint i, j;
            // Output group n (1 to 8) uses ids 10n+91 to 10n+94, so group 3 gets 121 to 124.
            for (i = 0; i < 8; i++)
            {
                j = i;
                // The row is bound to Theconfig.NumberOfModules[j], where j equals i.
                ECAcOutputGroupNumberOfModules[i] = new ElementConfig(bindedEqu, 101 + i * 10, "Number of Modules", "AC Output Group " + (i + 1), "", Unit.None, Theconfig.NumberOfModules[j], "The number of modules in phase " + (i + 1));
                ECAcOutputGroupAmountOfRedundancy[i] = new ElementConfig(bindedEqu, 102 + i * 10, "Amount of Redundancy", "AC Output Group " + (i + 1), "", Unit.None, Theconfig.AmountsOfRedundancy[j], "The amount of redundancy in phase " + (i + 1));
                ECAcOutputGroupPhaseShift[i] = new ElementConfig(bindedEqu, 103 + i * 10, "Phase Shift", "AC Output Group " + (i + 1), "", Unit.Degree, Theconfig.PhaseShifts[j], "The phase shift in degrees in phase " + (i + 1));
                ECAcOutputGroupNomOutputVoltage[i] = new ElementConfig(bindedEqu, 104 + i * 10, "Nominal Output Voltage", "AC Output Group " + (i + 1), "", Unit.Volt, Theconfig.OutputVoltages[j], "The output voltage 1 in volts phase " + (i + 1));
            }
            // AC input group n uses ids 10n+191 to 10n+196, so group 2 gets 211 to 216.
            for (i = 0; i < 4; i++)
            {
                j = i;
                ECACInputGroupsLowStart[i] = new ElementConfig(bindedEqu, 201 + i * 10, "Vac In Low Start", "AC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.ACInputGroupsLowStart[j], "The AC input low start in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECACInputGroupsLowTransfer[i] = new ElementConfig(bindedEqu, 202 + i * 10, "Vac In Low Transfer", "AC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.ACInputGroupsLowTransfer[j], "The AC input low transfer in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECACInputGroupsLowStop[i] = new ElementConfig(bindedEqu, 203 + i * 10, "Vac In Low Stop", "AC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.ACInputGroupsLowStop[j], "The AC input low stop in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECACInputGroupsHighStart[i] = new ElementConfig(bindedEqu, 204 + i * 10, "Vac In High Start", "AC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.ACInputGroupsHighStart[j], "The AC input high start in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECACInputGroupsHighTransfer[i] = new ElementConfig(bindedEqu, 205 + i * 10, "Vac In High Transfer", "AC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.ACInputGroupsHighTransfer[j], "The AC input high transfer in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECACInputGroupsHighStop[i] = new ElementConfig(bindedEqu, 206 + i * 10, "Vac In High Stop", "AC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.ACInputGroupsHighStop[j], "The AC input high stop in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
            }
            // DC input group n uses ids 10n+291 to 10n+296, so group 8 gets 371 to 376.
            for (i = 0; i < 8; i++)
            {
                j = i;
                ECDCInputGroupsLowStart[i] = new ElementConfig(bindedEqu, 301 + i * 10, "Vdc In Low Start", "DC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.DCInputGroupsLowStart[j], "The DC input low start in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECDCInputGroupsLowTransfer[i] = new ElementConfig(bindedEqu, 302 + i * 10, "Vdc In Low Transfer", "DC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.DCInputGroupsLowTransfer[j], "The DC input low transfer in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECDCInputGroupsLowStop[i] = new ElementConfig(bindedEqu, 303 + i * 10, "Vdc In Low Stop", "DC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.DCInputGroupsLowStop[j], "The DC input low stop in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECDCInputGroupsHighStart[i] = new ElementConfig(bindedEqu, 304 + i * 10, "Vdc In High Start", "DC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.DCInputGroupsHighStart[j], "The DC input high start in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECDCInputGroupsHighTransfer[i] = new ElementConfig(bindedEqu, 305 + i * 10, "Vdc In High Transfer", "DC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.DCInputGroupsHighTransfer[j], "The DC input high transfer in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
                ECDCInputGroupsHighStop[i] = new ElementConfig(bindedEqu, 306 + i * 10, "Vdc In High Stop", "DC Input Group " + (i + 1).ToString(CultureInfo.InvariantCulture), "", Unit.Volt, Theconfig.DCInputGroupsHighStop[j], "The DC input high stop in volts group " + (i + 1).ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Does the reverse of CopyElementConfigToOd: each config row is set from the string form
        /// of its board entry. Step 4 of LoadT2SConfiguration calls it once every entry is valid.
        /// It returns true in every case.
        /// </summary>
        private bool CopyOdConfigToElementConfig()
        {
            // Copies the group counts first, then output groups, frequencies, AC input groups and
            // DC input groups. Every group is copied, enabled or not.
            ECNumberOfACOutputGroups.Set(OdNumberOfPhases.GetString);
            ECNumberOfACInputGroups.Set(OdNumberOfAcInputGroups.GetString);
            ECNumberOfDCInputGroups.Set(OdNumberOfDcInputGroups.GetString);
            ECInputSourceDCRatio.Set(OdInputSource.GetString);
            for (int i = 0; i < ECAcOutputGroupNumberOfModules.Length; i++)
            {
                ECAcOutputGroupNumberOfModules[i].Set(OdEntriesAcOutputPhases[i].OdGlobalSettingsNumberOfModules.GetString);
                ECAcOutputGroupAmountOfRedundancy[i].Set(OdEntriesAcOutputPhases[i].OdGlobalSettingsAmountsOfRedundancy.GetString);
                ECAcOutputGroupPhaseShift[i].Set(OdEntriesAcOutputPhases[i].OdGlobalSettingsPhaseShifts.GetString);
                ECAcOutputGroupNomOutputVoltage[i].Set(OdEntriesAcOutputPhases[i].OdGlobalSettingsOutputVoltages.GetString);
            }
            ECAcInputFrequencyLowStart.Set(OdGlobalSettingsInputFrequencyFACLowStart.GetString);
            ECAcInputFrequencyLowStop.Set(OdGlobalSettingsInputFrequencyFACLowStop.GetString);
            ECAcInputFrequencyHighStart.Set(OdGlobalSettingsInputFrequencyFACHighStart.GetString);
            ECAcInputFrequencyHighStop.Set(OdGlobalSettingsInputFrequencyFACHighStop.GetString);
            for (int i = 0; i < ECACInputGroupsLowStart.Length; i++)
            {
                ECACInputGroupsLowStart[i].Set(OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsLowStart.GetString);
                ECACInputGroupsLowTransfer[i].Set(OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsLowTransfer.GetString);
                ECACInputGroupsLowStop[i].Set(OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsLowStop.GetString);
                ECACInputGroupsHighStart[i].Set(OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsHighStart.GetString);
                ECACInputGroupsHighTransfer[i].Set(OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsHighTransfer.GetString);
                ECACInputGroupsHighStop[i].Set(OdEntriesAcInputPhases[i].OdGlobalSettingsACInputGroupsHighStop.GetString);
            }
            for (int i = 0; i < ECDCInputGroupsLowStart.Length; i++)
            {
                ECDCInputGroupsLowStart[i].Set(OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsLowStart.GetString);
                ECDCInputGroupsLowTransfer[i].Set(OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsLowTransfer.GetString);
                ECDCInputGroupsLowStop[i].Set(OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsLowStop.GetString);
                ECDCInputGroupsHighStart[i].Set(OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsHighStart.GetString);
                ECDCInputGroupsHighTransfer[i].Set(OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsHighTransfer.GetString);
                ECDCInputGroupsHighStop[i].Set(OdEntriesDcInputPhases[i].OdGlobalSettingsDCInputGroupsHighStop.GetString);
            }
            return true;
        }

        /// <summary>
        /// Step machine, called repeatedly until it returns true; the steps fall through within a
        /// single call. Step 0 starts; 1 waits for TryToResetActualValidT2SSystemConfiguration; 2
        /// requests a refresh of every config entry; 3 waits until all are Valid; 4 copies them
        /// into the config rows; 5 resets to 0 and returns true. If the control entry already reads
        /// 0xC0, one call runs steps 0 to 3 and returns false unless every entry is already valid;
        /// later calls wait at step 3.
        /// </summary>
        public bool LoadT2SConfiguration()
        {
            // Step 0 only moves to 1, so the same call goes straight on to check the control
            // entry.
            if (StepInLoadingConfiguration == 0)
            {
                StepInLoadingConfiguration = 1;
            }
            if (StepInLoadingConfiguration == 1)
            {
                if (TryToResetActualValidT2SSystemConfiguration())
                    StepInLoadingConfiguration = 2;
            }
            if (StepInLoadingConfiguration == 2)
            {
                // Runs once per load; the machine then advances without waiting.
                AskRefreshOfAllOdConfigParameters();
                StepInLoadingConfiguration = 3;
            }
            if (StepInLoadingConfiguration == 3)
            {
                if (AllOdConfigParametersAreValid())
                    StepInLoadingConfiguration = 4;
            }
            if (StepInLoadingConfiguration == 4)
            {
                // Runs only after step 3 has confirmed every entry valid.
                CopyOdConfigToElementConfig();
                StepInLoadingConfiguration = 5;
            }
            if (StepInLoadingConfiguration == 5)
            {
                // Resets before returning so that the next call begins a new load.
                StepInLoadingConfiguration = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Step machine for saving, polled until it returns something other than Ongoing. Step 1
        /// pushes local settings until all board entries are valid. Step 2 waits while the control
        /// entry's low four bits are set, and step 3 writes 1. Step 4 waits, asking for a fresh
        /// read each call, until the low bits clear. Step 5 resets to 0 and reports
        /// InvalidConfiguration if the control entry reads 0, otherwise ConfigSaved.
        /// </summary>
        public SaveToT2SState SaveConfigToGARDERASystem()
        {
            if (StepInSavingConfiguration == 0)
            {
                StepInSavingConfiguration = 1;
            }
            if (StepInSavingConfiguration == 1)
            {
                // Keeps returning Ongoing, and pushing again, until every configuration entry
                // reads valid.
                if (AllConfigParametersAreTransfered())
                    StepInSavingConfiguration = 2;
                else
                    return SaveToT2SState.Ongoing;
            }
            if (StepInSavingConfiguration == 2)
            {
                if ((OdConfigurationControl.Value & 0xF) != 0)
                    return SaveToT2SState.Ongoing; //an update is already going on, better not disturb it
                StepInSavingConfiguration = 3;
            }
            if (StepInSavingConfiguration == 3)
            {
                // Written once; step 4 only polls after this.
                OdConfigurationControl.Value = 1;
                StepInSavingConfiguration = 4;
            }
            if (StepInSavingConfiguration == 4)
            {
                if (!(((OdConfigurationControl.Value & 0xF) == 0)))
                {
                    // Asks for the control entry to be read again, so that a later call sees the
                    // board's progress.
                    OdConfigurationControl.AskRefreshSoonerAndInvalidate();
                    return SaveToT2SState.Ongoing;
                }
                StepInSavingConfiguration = 5;
            }
            if (StepInSavingConfiguration == 5)
            {
                StepInSavingConfiguration = 0;
                // Both outcomes reset the step to 0 first, so the next call starts a new save.
                if (OdConfigurationControl.Value == 0)
                {
                    // A control value of exactly 0 after the low bits have cleared is reported as
                    // InvalidConfiguration.
                    return SaveToT2SState.InvalidConfiguration;
                }
                else return SaveToT2SState.ConfigSaved;
            }
            return SaveToT2SState.Ongoing;
        }

        /// <summary>
        /// Returns true only when the control entry is valid, its low four bits are 0 and it equals
        /// 0xC0. Any other value with the low bits clear causes 2 to be written and false to be
        /// returned, so the caller retries later. For example, 0x42 (low bits 2) just waits, while
        /// 0x80 (low bits 0, not 0xC0) triggers the write.
        /// </summary>
        public bool TryToResetActualValidT2SSystemConfiguration()
        {
            if (!OdConfigurationControl.Valid) return false;
            // The loop body returns on its first pass, so the loop acts as a single test.
            while ((OdConfigurationControl.Value & 0xF) != 0)
            {
                return false; //we have to wait for it to end before doing anything
            }
            // Reached only when the low four bits are 0.
            uint configStatus = OdConfigurationControl.Value;
            switch (configStatus)
            {
                case 0xC0:
                    return true; //configuration valid;
                default :
                    // After this write, step 1 of LoadT2SConfiguration stays where it is, and the
                    // next call reads the control value again.
                    OdConfigurationControl.Value = 2; //try to load 
                    return false;
            }
        }

        /// <summary>
        /// Visits all 32 slots and calls ActionSetOff only where the presence entry is Valid and
        /// reads 1 and a module object exists. An exception from one module is discarded, so the
        /// remaining slots are still visited.
        /// </summary>
        public void TurnOffAllModules()
        {
            for (int i = 0; i < T2SModule.Length; i++)
            {
                // Presence comes from the stored Value; a slot whose entry is not yet Valid is
                // skipped.
                if (OdLiveModule0XbPresent[i].Valid && OdLiveModule0XbPresent[i].Value == 1)
                {
                    try
                    {
                        if (T2SModule[i] != null)
                        {
                            T2SModule[i].ActionSetOff();
                        }
                    }
                    catch {}
                }
            }
        }

        /// <summary>
        /// Unlike TurnOffAllModules, this writes one system-wide action instead of addressing
        /// modules one by one.
        /// </summary>
        public void TurnOnAllModules()
        {
            OdSystemAction.Value = 0x8;
        }

        /// <summary>
        /// Live data objects are indexed from 0 but were given 1-based numbers by InitOd.
        /// </summary>
        public T2SLiveAcInGroup[] T2SPhaseGroup;
        public T2SLiveDCInGroup[] T2SdcGroup;
        public T2SLivePhase[] T2SOutputPhaseInfo;
        /// <summary>
        /// Entries may be null; TurnOffAllModules checks each one before use.
        /// </summary>
        public T2SInverterModule[] T2SModule;

        /// <summary>
        /// Presence flag per module slot, at index 0x2101 plus the slot.
        /// </summary>
        public OdEntUInt[] OdLiveModule0XbPresent;

        public List<int> NodeT2SActiveSpecificAlarms;

        /// <summary>
        /// Holds the six AC input thresholds of one group. Group i takes six consecutive indexes
        /// from 0x2664 + 6i, so group 1 uses 0x266A to 0x266F and group 3 ends at 0x267B. Entry
        /// names use i as passed, so the first group's names end in 0.
        /// </summary>
        public class OdEntriesAcInputPhase : OdEntCollection
        {
            public OdEntFloat OdGlobalSettingsACInputGroupsLowStart;
            public OdEntFloat OdGlobalSettingsACInputGroupsLowTransfer;
            public OdEntFloat OdGlobalSettingsACInputGroupsLowStop;
            public OdEntFloat OdGlobalSettingsACInputGroupsHighStart;
            public OdEntFloat OdGlobalSettingsACInputGroupsHighTransfer;
            public OdEntFloat OdGlobalSettingsACInputGroupsHighStop;
            public OdEntriesAcInputPhase(int i)
            {
                string ist = i.ToString(CultureInfo.InvariantCulture);
                // Created with a null node; InitOd binds the collection through LinkWithNode right
                // after construction.
                OdGlobalSettingsACInputGroupsLowStart = new OdEntFloat(null, "AcInLowStart" + ist, (ushort)(0x2664 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);          Add(OdGlobalSettingsACInputGroupsLowStart);
                OdGlobalSettingsACInputGroupsLowTransfer = new OdEntFloat(null, "AcInLowTransfer" + ist, (ushort)(0x2665 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);        Add(OdGlobalSettingsACInputGroupsLowTransfer);
                OdGlobalSettingsACInputGroupsLowStop = new OdEntFloat(null, "AcInLowStop" + ist, (ushort)(0x2666 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);                  Add(OdGlobalSettingsACInputGroupsLowStop);
                OdGlobalSettingsACInputGroupsHighStart = new OdEntFloat(null, "AcInHighStart" + ist, (ushort)(0x2667 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);          Add(OdGlobalSettingsACInputGroupsHighStart);
                OdGlobalSettingsACInputGroupsHighTransfer = new OdEntFloat(null, "AcInHighTransfer" + ist, (ushort)(0x2668 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);        Add(OdGlobalSettingsACInputGroupsHighTransfer);
                OdGlobalSettingsACInputGroupsHighStop = new OdEntFloat(null, "AcInHighStop" + ist, (ushort)(0x2669 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);               Add(OdGlobalSettingsACInputGroupsHighStop);
            }
        }

        /// <summary>
        /// Holds six DC input thresholds per group, starting at 0x2630 + 6i. Group 0 covers 0x2630
        /// to 0x2635 and group 7 covers 0x265A to 0x265F, just below the frequency entries at
        /// 0x2660.
        /// </summary>
        public class OdEntriesDcInputPhase : OdEntCollection
        {
            public OdEntFloat OdGlobalSettingsDCInputGroupsLowStart;
            public OdEntFloat OdGlobalSettingsDCInputGroupsLowTransfer;
            public OdEntFloat OdGlobalSettingsDCInputGroupsLowStop;
            public OdEntFloat OdGlobalSettingsDCInputGroupsHighStart;
            public OdEntFloat OdGlobalSettingsDCInputGroupsHighTransfer;
            public OdEntFloat OdGlobalSettingsDCInputGroupsHighStop;
            public OdEntriesDcInputPhase(int i)
            {
                string ist = i.ToString(CultureInfo.InvariantCulture);
                OdGlobalSettingsDCInputGroupsLowStart = new OdEntFloat(null, "DcInLowStart" + ist, (ushort)(0x2630 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);          Add(OdGlobalSettingsDCInputGroupsLowStart);
                OdGlobalSettingsDCInputGroupsLowTransfer = new OdEntFloat(null, "DcInLowTransfer" + ist, (ushort)(0x2631 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);        Add(OdGlobalSettingsDCInputGroupsLowTransfer);
                OdGlobalSettingsDCInputGroupsLowStop = new OdEntFloat(null, "DcInLowStop" + ist, (ushort)(0x2632 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);                  Add(OdGlobalSettingsDCInputGroupsLowStop);
                OdGlobalSettingsDCInputGroupsHighStart = new OdEntFloat(null, "DcInHighStart" + ist, (ushort)(0x2633 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);          Add(OdGlobalSettingsDCInputGroupsHighStart);
                OdGlobalSettingsDCInputGroupsHighTransfer = new OdEntFloat(null, "DcInHighTransfer" + ist, (ushort)(0x2634 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);        Add(OdGlobalSettingsDCInputGroupsHighTransfer);
                OdGlobalSettingsDCInputGroupsHighStop = new OdEntFloat(null, "DcInHighStop" + ist, (ushort)(0x2635 + i * 6), 0x2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);               Add(OdGlobalSettingsDCInputGroupsHighStop);
            }
        }

        /// <summary>
        /// Holds four settings per output group: modules at 0x2601+i and redundancy at 0x2609+i,
        /// with phase shift and voltage interleaved at 0x2620+2i and 0x2621+2i. For i = 2 that
        /// gives 0x2603, 0x260B, 0x2624 and 0x2625; i = 7 ends at 0x262F, just below the DC range.
        /// </summary>
        public class OdEntriesAcOutputPhase : OdEntCollection
        {
            public OdEntUInt OdGlobalSettingsNumberOfModules;
            public OdEntUInt OdGlobalSettingsAmountsOfRedundancy; 
            public OdEntUInt OdGlobalSettingsPhaseShifts;
            public OdEntFloat OdGlobalSettingsOutputVoltages;

            public OdEntriesAcOutputPhase(int i)
            {
                // Unlike the input collections, names here use i + 1, so slot 0 is named with 1.
                string ist = (i + 1).ToString(CultureInfo.InvariantCulture);
                OdGlobalSettingsNumberOfModules = new OdEntUInt(null, "CfgNbrOfModule" + ist, (ushort)(0x2601 + i), 2, 2, OneHourInMs, SomeDelegates.OdUIntDelegateNothing);        Add(OdGlobalSettingsNumberOfModules);
                OdGlobalSettingsAmountsOfRedundancy = new OdEntUInt(null, "CfgNbrRedundancy" + ist, (ushort)(0x2609 + i), 2, 2, OneHourInMs, SomeDelegates.OdUIntDelegateNothing);      Add(OdGlobalSettingsAmountsOfRedundancy);
                OdGlobalSettingsPhaseShifts = new OdEntUInt(null, "CfgPhaseShift" + ist, (ushort)(0x2620 + 2 * i), 2, 2, OneHourInMs, SomeDelegates.OdUIntDelegateNothing);                Add(OdGlobalSettingsPhaseShifts);
                OdGlobalSettingsOutputVoltages = new OdEntFloat(null, "CfgVout" + ist, (ushort)(0x2621 + 2 * i), 2, 2, OneHourInMs, SomeDelegates.FloatDivideBy10FromUint16);          Add(OdGlobalSettingsOutputVoltages);
            }

        }

        /// <summary>
        /// One collection per output group; its indexes match the Theconfig arrays and the
        /// ElementConfig arrays.
        /// </summary>
        public OdEntriesAcOutputPhase[] OdEntriesAcOutputPhases;

        /// <summary>
        /// [slot, 0] is the device number and [slot, 1] the alarm id, for the 50 slots that
        /// RefreshAlarmsLists reads.
        /// </summary>
        public OdEntUInt[,] OdActiveAlarm01WAlarms;

        public OdEntUInt OdActiveAlarm01BDeviceNumber;
        public OdEntUInt OdActiveAlarm01WEventNumber;
        public OdEntUInt OdActiveAlarm01BEventType;

        public OdEntUInt OdNumberOfDcInputGroups;
        public OdEntUInt OdNumberOfAcInputGroups;
        public OdEntUInt OdNumberOfPhases;
        public OdEntUInt OdInputSource;

        public OdEntFloat OdGlobalSettingsInputFrequencyFACLowStart;
        public OdEntFloat OdGlobalSettingsInputFrequencyFACLowStop;
        public OdEntFloat OdGlobalSettingsInputFrequencyFACHighStart;
        public OdEntFloat OdGlobalSettingsInputFrequencyFACHighStop;

        public OdEntriesAcInputPhase[] OdEntriesAcInputPhases;
        public OdEntriesDcInputPhase[] OdEntriesDcInputPhases;

        public OdEntUInt OdMiscEPhaseNumber;
        public OdEntUInt OdMiscLSerialNumber;
        public OdEntUInt OdMiscWTempoMajorAl;
        public OdEntUInt OdMiscWTempoMinorAl;
        public OdEntUInt OdMiscBNbMajor;
        public OdEntUInt OdMiscBNbMinor;
        public OdEntUInt OdMiscBNbTotalAlarmNumber;
        public OdEntUInt OdMiscBacInputPresent;
        public OdEntUInt OdMiscBSaturationThressh;
        public OdEntUInt OdMiscBNbGroupsDC;
        public OdEntUInt OdMiscBNbGroupsAC;
        public OdEntUInt OdMiscBProgRelay;
        public OdEntUInt OdMiscWSoftMainRevision;
        public OdEntUInt OdMiscWSoftSubRevision;
        public OdEntUInt OdMiscBSystemLoadPosition;
        public OdEntUInt OdMiscBt2SMaxKnownParameters;
        public OdEntUInt OdMiscBt2SVersionTestError;

        public OdEntUInt OdSystemAction;
        /// <summary>
        /// Shared by both step machines; each waits for the low four bits to be 0 before writing to
        /// it.
        /// </summary>
        public OdEntUInt OdConfigurationControl;

        public OdEntUInt[,] OdLiveModule01WActionsTable;
        /// <summary>The alarm of the t2s in general</summary>
        public ElementAlarm SpecificAlarm;
        /// <summary>
        /// Holds the local settings. Because it is a struct field, member writes through Theconfig
        /// change this field itself.
        /// </summary>
        public ConfigurExtT2S Theconfig;
        /// <summary>
        /// Hold the OD Entries for all parameters that can be configured in the T2S board.
        /// </summary>
        public List<OdEnt> ListOfConfigOd;


        /// <summary>
        /// AlarmIndex values covered by a dedicated alarm element; SpecificAlarm fires only for
        /// active ids missing from this list.
        /// </summary>
        private List<uint> ManagedAlarmIds;
        /// <summary>
        /// Replaced as a whole by RefreshAlarmsLists, so a reference kept across a refresh points
        /// to the old list.
        /// </summary>
        public List<uint> SystemAlarmIdActive;

        /// <summary>
        /// Indicates if the alarm is activate by modules.
        /// </summary>
        public List<uint>[] InvertersArrayAlarmIdActive;



        /// <summary>
        /// Filled by AddToConfigTable and null until then.
        /// </summary>
        ElementConfig ECNumberOfACOutputGroups;
        ElementConfig ECNumberOfACInputGroups;
        ElementConfig ECNumberOfDCInputGroups;
        ElementConfig ECInputSourceDCRatio;
        ElementConfig ECAcInputFrequencyLowStart;
        ElementConfig ECAcInputFrequencyLowStop;
        ElementConfig ECAcInputFrequencyHighStart;
        ElementConfig ECAcInputFrequencyHighStop;
        ElementConfig[] ECAcOutputGroupNumberOfModules;
        ElementConfig[] ECAcOutputGroupAmountOfRedundancy;
        ElementConfig[] ECAcOutputGroupPhaseShift;
        ElementConfig[] ECAcOutputGroupNomOutputVoltage;
        
        ElementConfig[] ECACInputGroupsLowStart;
        ElementConfig[] ECACInputGroupsLowTransfer;
        ElementConfig[] ECACInputGroupsLowStop;
        ElementConfig[] ECACInputGroupsHighStart;
        ElementConfig[] ECACInputGroupsHighTransfer;
        ElementConfig[] ECACInputGroupsHighStop;

        ElementConfig[] ECDCInputGroupsLowStart;
        ElementConfig[] ECDCInputGroupsLowTransfer;
        ElementConfig[] ECDCInputGroupsLowStop;
        ElementConfig[] ECDCInputGroupsHighStart;
        ElementConfig[] ECDCInputGroupsHighTransfer;
        ElementConfig[] ECDCInputGroupsHighStop;
        /// <summary>
        /// The driver is setting, a plan of actions make in steps across time to not block for too 
        /// long the T2S node.
        /// This is step in the process of loading the configuration
        /// 0: nothing happening
        /// </summary>
        uint StepInLoadingConfiguration;

        /// <summary>
        /// The driver is setting, a plan of actions make in steps across time to not block for too 
        /// long the T2S node.
        /// This is step in the process of saving the configuration
        /// 0: nothing happening
        /// </summary>
        uint StepInSavingConfiguration;

        /// <summary>
        /// Result of each SaveConfigToGARDERASystem call; Ongoing means call again later.
        /// </summary>
        public enum SaveToT2SState
        {
            /// <summary>
            /// Configuration saving is ongoing.
            /// </summary>
            Ongoing,
            /// <summary>
            /// Error, the configuration is invalid nothing has being saved.
            /// </summary>
            InvalidConfiguration,
            /// <summary>
            /// The new configuration of the T2S has being saved.
            /// </summary>
            ConfigSaved,
        };
        /// <summary>
        /// Plain container of settings; the NodeT2S constructor assigns every member.
        /// </summary>
        public struct ConfigurExtT2S
        {
            public EntUintCf NumberOfACOutGroups; //the number of ac out
            public EntUintCf NumberOfACInGroups;
            public EntUintCf NumberOfDCInGroups;
            public EntUintCf InputSourceDCRatio;
            public EntUintCf[] NumberOfModules;
            public EntUintCf[] AmountsOfRedundancy;
            public EntUintCf[] PhaseShifts;
            public EntFloatCf[] OutputVoltages;
            public EntFloatCf InputFrequencyFACLowStart;
            public EntFloatCf InputFrequencyFACLowStop;
            public EntFloatCf InputFrequencyFACHighStart;
            public EntFloatCf InputFrequencyFACHighStop;
            public EntFloatCf[] ACInputGroupsLowStart;
            public EntFloatCf[] ACInputGroupsLowTransfer;
            public EntFloatCf[] ACInputGroupsLowStop;
            public EntFloatCf[] ACInputGroupsHighStart;
            public EntFloatCf[] ACInputGroupsHighTransfer;
            public EntFloatCf[] ACInputGroupsHighStop;
            public EntFloatCf[] DCInputGroupsLowStart;
            public EntFloatCf[] DCInputGroupsLowTransfer;
            public EntFloatCf[] DCInputGroupsLowStop;
            public EntFloatCf[] DCInputGroupsHighStart;
            public EntFloatCf[] DCInputGroupsHighTransfer;
            public EntFloatCf[] DCInputGroupsHighStop;
        }
    }
}
