/*
 * Models a CAN node that hosts up to fifteen FOSC units, each with two outputs, and exposes their
 * object-dictionary values, derived states, controls and calibration coefficients. Each unit's
 * entries share object indexes and are told apart by subindex 1 to 15. A completed read of a
 * unit's status word drives OnStatusUpdate, which decodes the per-output bits and enums and tunes
 * the polling of that unit's other entries. Physical-id reads fill a lookup shared with
 * FoscOdEntriesByPhysicalIdClean, and both take a lock on that dictionary. Calibration
 * coefficients sit in OdEntCalib, and LinkableFoscCalibration exposes actions that adjust or save
 * them.
 */
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.ElementControl;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.License;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;
using System;
using ZalmeMex.Collections;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.CanBus;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public class NodeRpfsAlmedexV2 : CanOpenNode, IManageMyIntegration
    {
        #region Members

        /// <summary>
        /// One entry set per unit, index 0 holding subindex 1; the array is filled in the
        /// constructor and never resized.
        /// </summary>
        public readonly FoscOdEntries[] FosOdEntries;
        /// <summary>
        /// Maps a reported physical id to its unit; any access must hold a lock on this dictionary,
        /// as both writers here do.
        /// </summary>
        public readonly Dictionary<uint, FoscOdEntries> FoscOdEntriesByPhysicalId;
        public readonly OdEntSegmented OdSoftwareVersion;
        public readonly OdEntCalib OdEntCalibs;

        #endregion

        /// <summary>
        /// The node type is chosen by matching its reported software against the AdioFoscV2
        /// product.
        /// </summary>
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.IsMatchingSoftwareOfProduct(PellaNors.AdioFoscV2);
        }

        /// <summary>
        /// Drops keys whose unit now reports a different physical id, for example after a failed
        /// status read reset that id to 0, which leaves the old key behind.
        /// </summary>
        public void FoscOdEntriesByPhysicalIdClean()
        {
            // Stays null when nothing is stale, so no list is allocated on the usual path.
            var forremoves = (List<uint>)null;

            lock (FoscOdEntriesByPhysicalId)
            {
                foreach (var pair in FoscOdEntriesByPhysicalId)
                {
                    if (pair.Key != pair.Value.OdPhysicalId.Value)
                    {   //should add in a forremoves list
                        if (forremoves == null)
                            forremoves = new List<uint>();

                        forremoves.Add(pair.Key); //key is not the right physical ID
                    }
                }

                // Removal happens after enumeration ends, because changing a Dictionary while
                // enumerating it throws InvalidOperationException.
                if (forremoves != null)
                {   //remove key (node id) not match anymore
                    foreach (var keyToRemove in forremoves)
                        FoscOdEntriesByPhysicalId.Remove(keyToRemove);
                }
            }
        }

        public NodeRpfsAlmedexV2(CompasGlobals compasGlobals, CanOpenMgr localCanOpenMgr, DeviceInfoCanNode dic)
            : base(compasGlobals, localCanOpenMgr, dic)
        {
            // Subindexes run 1 to 15, so the array length fixes how many units are polled.
            FosOdEntries = new FoscOdEntries[15]; //15 FOSCs maximum
            FoscOdEntriesByPhysicalId = new Dictionary<uint, FoscOdEntries>();
            NodeFullyCreated = true;
            ResetOdEntryValidWhenAbsent = true;
            // OnStatusUpdate handles aborts per unit, and the status entry's own refresh time is
            // never changed, so it keeps being read and its next successful read restores the 5 s
            // polling of the unit's other entries.
            StopPeriodRefreshIfSdoAbort = false; //they don't abort

            OdSoftwareVersion = new OdEntSegmented(this, "devSoft", 0x100A, 0x00, 50, 7200000);

            OdNewFirmwareObject = new OdEntSegmented(this, "Firmware", 0x20FF, 1, 60000, 0, 300000);

            // The loop counter is a byte starting at 1 so it serves directly as the subindex; slot
            // i - 1 holds subindex i.
            for (byte i = 1; i <= FosOdEntries.Length; ++i)
                FosOdEntries[i - 1] = new FoscOdEntries(this, i);

            OdEntCalibs = new OdEntCalib(this);
        }

        public override bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {
            // Only node ids 115 to 120 are accepted; they map to remote DC systems 1 to 6, so node
            // 117 gives system 3.
            if (MyNodeId < 115 || MyNodeId > 120)
                return false; //This should never return false

            //get or create a RemoteDcSystemAlmedexV2
            var remoteDcSystem = inventoryMgr.GetRemoteDcSystem(MyNodeId - 114u);

            // A proxy is bound only when the system has none yet, so an existing binding is
            // reused.
            if (remoteDcSystem.Proxy == null)
                ProxyRemoteDcSystemAlmedexV2.BindWithRemotePowerFeedingSystem(remoteDcSystem);

            // If the existing proxy is of another type the cast gives null and integration fails
            // with false.
            var remotePfsAlmedex = remoteDcSystem.Proxy as ProxyRemoteDcSystemAlmedexV2;
            return remotePfsAlmedex != null && remotePfsAlmedex.LinkWithNodeAlmedex(this);
        }

        public override bool ManageRemoval() { return true; }

        public override LicInfo RequiredLicence() { return LicInfo.EquipmentPackGardera; }

        #region FoscOdEntries

        /// <summary>
        /// Holds every entry for one unit, named from its subindex, and derives per-output state
        /// from its status word.
        /// </summary>
        public class FoscOdEntries
        {
            public readonly OdEntUInt OdFoscStatus;
            public readonly OdEntUInt OdFoscVinicity;
            public readonly OdEntUInt OdSerial;
            public readonly OdEntSegmented OdFwVersion;

            public readonly OdEntFloat OdVearth;
            public readonly OdEntFloat OdVbusInputVoltage;
            public readonly OdEntFloat OdCpuTemperature;
            public readonly OdEntUInt OdPhysicalId;
            public readonly OdEntUInt OdNeedReenumeration;
            public readonly OdEntUInt OdDoReReenumLowV;
            public readonly OdEntUInt OdFoscOutputControl;

            /// <summary>
            /// Index 0 is the first output and index 1 the second; the totals below read both.
            /// </summary>
            public readonly FoscOutputEntries[] Outputs;  //2 elements (2 outputs)

            public readonly EntFloatDel EntTotalPower;
            public readonly EntFloatDel EntTotalCurrent;
            
            /// <summary>
            /// Minutes since the input voltage entry last updated, used as the age of the unit's
            /// last communication.
            /// </summary>
            public EntFloatDel EntDelaySinceLastCommunicationInMinutes;


            /// <summary>
            /// Display strings for each enum value; the derived enum entries below look values up
            /// here.
            /// </summary>
            public static readonly Dictionary<OutputType, IStrPtr> DicoOutputTypes = new Dictionary<OutputType, IStrPtr>()
            {
                {OutputType.Unconnected, CStrGeneric.Unconnected},
                {OutputType.Node, CStrGeneric.Node},
                {OutputType.Trunk, CStrGeneric.Trunk},
                {OutputType.Error, CStrGeneric.Error},
            };

            public static readonly Dictionary<OutputState, IStrPtr> DicoOutputStates = new Dictionary<OutputState, IStrPtr>()
            {
                {OutputState.Unconnected, CStrGeneric.Unconnected},
                {OutputState.Ok, InternalStr.New("Ok")},
                {OutputState.Warning, CStrGeneric.Warning},
                {OutputState.Error, CStrGeneric.Error},
            };

            public static readonly Dictionary<EInternalError, IStrPtr> DicoEInternalError = new Dictionary<EInternalError, IStrPtr>()
            {
                {EInternalError.None, InternalStr.New("None")},
                {EInternalError.Overtemperature, CStrGeneric.OverTemperature},
                {EInternalError.AuxiliarySupplyFault, InternalStr.New("Auxiliary Supply Fault")},
                {EInternalError.InputVoltageOutOfRange, InternalStr.New("Input Voltage Out Of Range")},
                {EInternalError.SwitchClosureFault, InternalStr.New("Switch Closure Fault")},
                {EInternalError.BothConnexionChambersOpen, InternalStr.New("Both Connexion Chambers Open")},
                {EInternalError.Unknown, CStrApi.Unknown},
            };

            public static readonly Dictionary<OutputConfigState, IStrPtr> DicoOutputConfigStates = new Dictionary<OutputConfigState, IStrPtr>()
            {
                {OutputConfigState.Ok, InternalStr.New("Ok")},
                {OutputConfigState.Error, CStrGeneric.Error},
            };

            private NodeRpfsAlmedexV2 _node;

            /// <summary>
            /// subindex 3 gives the prefix "Node03_", so the status entry is named "Node03_Status".
            /// </summary>
            public FoscOdEntries(NodeRpfsAlmedexV2 node, byte subindex)
            {
                _node = node;

                var commonName = "Node" + subindex.ToString("00") + "_";

                OdFoscStatus = new OdEntUInt(node, commonName + "Status", 0x2110, subindex, 3, 3000, SomeDelegates.OdUIntDelegateNothing);
                // Each completed status read runs OnStatusUpdate, which keeps the derived entries
                // in step with the status word.
                OdFoscStatus.OnReadFinished = OnStatusUpdate;

                OdFoscVinicity = new OdEntUInt(node, commonName + "Vicinity", 0x2111, subindex, 4, 5000, SomeDelegates.OdUIntDelegateNothing);
                OdSerial = new OdEntUInt(node, commonName + "Serial", 0x2112, subindex, 4, 5000, SomeDelegates.OdUIntDelegateNothing);
                OdFwVersion = new OdEntSegmented(node, commonName + "Firmware", 0x2113, subindex, 50, 3600000);

                OdVearth = new OdEntFloat(node, commonName + "VEarth", 0x2120, subindex, 4, 5000, SomeDelegates.FloatFromReel);
                OdVbusInputVoltage = new OdEntFloat(node, commonName + "VIn", 0x2121, subindex, 4, 5000, SomeDelegates.FloatFromReel);
                OdCpuTemperature = new OdEntFloat(node, commonName + "TempCpu", 0x212A, subindex, 4, 5000, SomeDelegates.FloatFromReel);
                OdPhysicalId = new OdEntUInt(node, commonName + "PhyId", 0x212B, subindex, 2, 5000, SomeDelegates.OdUIntDelegateNothing);
                // Each completed physical-id read records this unit in the node's lookup.
                OdPhysicalId.OnReadFinished = RefreshDicoByPhysical;

                // These two entries exist only for the first unit; for the others they stay null
                // and must not be dereferenced.
                if (subindex == 1)
                {
                    OdNeedReenumeration = new OdEntUInt(node, commonName + "NeedEnum", 0x212C, subindex, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
                    OdDoReReenumLowV = new OdEntUInt(node, commonName + "DoReEnum", 0x212D, subindex, 1, 0, SomeDelegates.OdUIntDelegateNothing);
                }

                //Output relative entries
                Outputs = new FoscOutputEntries[2];
                Outputs[0] = new FoscOutputEntries(node, 0, subindex, this);
                Outputs[1] = new FoscOutputEntries(node, 1, subindex, this);

                // Refresh time 0 here, and writes go through SendCommand.
                OdFoscOutputControl = new OdEntUInt(node, commonName + "OutputCtl", 0x211F, subindex, 4, 0, SomeDelegates.OdUIntDelegateNothing);

                // Total current is the sum of both outputs' Idc, with a state combined from both
                // entries.
                EntTotalCurrent = new EntFloatDel(delegate { return Outputs[0].OdIdc.Value + Outputs[1].OdIdc.Value; }, () => EntryHelper.CombineEntState(Outputs[0].OdIdc, Outputs[1].OdIdc), "F2");
                // Total power sums each output's Vbus × Idc, shown with no decimals.
                EntTotalPower = new EntFloatDel(delegate { return Outputs[0].EntPower.Value + Outputs[1].EntPower.Value; }, () => EntryHelper.CombineEntState(Outputs[0].EntPower, Outputs[1].EntPower), "F0");

                // 90000 ms since the last update shows as 1.50.
                EntDelaySinceLastCommunicationInMinutes = new EntFloatDel(delegate { return OdVbusInputVoltage.TimeMsSinceLastUpdate / 60000.0f; }, "F2");
            }

            /// <summary>
            /// Id 0 is skipped, so a unit whose id was reset never claims key 0; an entry whose id
            /// changed leaves its old key until FoscOdEntriesByPhysicalIdClean runs.
            /// </summary>
            private void RefreshDicoByPhysical()
            {
                if (OdPhysicalId.Value == 0)
                    return;

                lock (_node.FoscOdEntriesByPhysicalId)
                {
                    // A later unit reporting the same id replaces the earlier one, so each id maps
                    // to one unit.
                    if (_node.FoscOdEntriesByPhysicalId.ContainsKey(OdPhysicalId.Value))
                        _node.FoscOdEntriesByPhysicalId[OdPhysicalId.Value] = this;
                    else
                        _node.FoscOdEntriesByPhysicalId.Add(OdPhysicalId.Value, this);
                }
            }

            private void OnStatusUpdate()
            {
                // Type and state are refreshed first, reading status bits 1 to 8 and 19 to 20.
                Outputs[0].RefreshOutputTypeAndStates();
                Outputs[1].RefreshOutputTypeAndStates();

                // Bits 13 to 15 hold output 0's internal error and bits 16 to 18 output 1's; a
                // status of 0xA000 gives (0xA000 >> 13) & 7 = 5, InputVoltageOutOfRange.
                Outputs[0].EntInternalError.InitFromId((int)((OdFoscStatus.Value >> 13) & 0x07));
                Outputs[1].EntInternalError.InitFromId((int)((OdFoscStatus.Value >> 16) & 0x07));

                // Any SDO abort code on the status read marks the whole unit as not answering.
                var isValid = OdFoscStatus.SdoAbortErrorCode == 0;

                int refreshTimeMs = 5000;   //update every 5s the secondary ods variables

                // A refresh time of 0 is set on the unit's other entries while its status read
                // aborts.
                if (!isValid) refreshTimeMs = 0;

                OdFoscVinicity.RefreshTimeMs = refreshTimeMs;
                OdSerial.RefreshTimeMs = refreshTimeMs;
                OdVearth.RefreshTimeMs = refreshTimeMs;
                OdVbusInputVoltage.RefreshTimeMs = refreshTimeMs;
                OdPhysicalId.RefreshTimeMs = refreshTimeMs;
                // Temperatures poll ten times slower than the other values: 50000 ms against 5000
                // ms.
                OdCpuTemperature.RefreshTimeMs = refreshTimeMs * 10;

                //To spare communication, we disable outputs related values (Idc ... there are in their subEntry) if status function return an abort
                for (var i = 0; i < Outputs.Length; ++i)
                {
                    Outputs[i].OdIdc.RefreshTimeMs = refreshTimeMs;
                    Outputs[i].OdIdiff.RefreshTimeMs = refreshTimeMs;
                    Outputs[i].OdTemperature.RefreshTimeMs = refreshTimeMs * 10;
                    Outputs[i].OdVbus.RefreshTimeMs = refreshTimeMs;
                }

                if (!isValid)
                {
                    OdVbusInputVoltage.Valid = false;
                    OdVearth.Valid = false;
                    OdCpuTemperature.Valid = false;
                    // Resetting the id to 0 keeps the lookup from gaining this unit under a new
                    // id; the old key is removed only by FoscOdEntriesByPhysicalIdClean.
                    OdPhysicalId.Update(0);

                    for (var i = 0; i < Outputs.Length; ++i)
                    {
                        Outputs[i].OdIdc.Valid = false;
                        Outputs[i].OdIdiff.Valid = false;
                        Outputs[i].OdVbus.Valid = false;
                    }
                }
                else if (!OdFwVersion.Valid)
                {	//version FOSC is not refreshed we ask explicitly
                    OdFwVersion.AskRefresh();
                }
            }

            /// <summary>
            /// Command 0 is sent for the local output and command 1 for the trunk.
            /// </summary>
            public void SetOutputLocal(byte psId, bool mustBeOn) { SendCommand(psId, 0, mustBeOn ? 1 : 0); }
            public void SetOutputTrunk(byte psId, bool mustBeOn) { SendCommand(psId, 1, mustBeOn ? 1 : 0); }

            private void SendCommand(byte ps, byte cmd, int value)
            {
                // The PS id sits in bits 0 to 3, the command from bit 4 and the on/off value at
                // bit 10; SetOutputTrunk(2, true) writes 2 + 16 + 1024 = 1042. The fields stay
                // apart only while ps is below 16.
                int outputCtrlValue = ps + (cmd << 4) + (value << 10);

                OdFoscOutputControl.Write((uint)outputCtrlValue);
            }

            //8bit fields 0-7 then 8-15 up to 23
            public uint NodeParent { get { return (OdFoscVinicity.Value & 0xFF); } }
            /// <summary>
            /// A vicinity value of 0x00030201 gives parent 1, child 1 = 2 and child 2 = 3.
            /// </summary>
            public uint NodeChild1 { get { return (OdFoscVinicity.Value >> 8) & 0xFF; } }
            public uint NodeChild2 { get { return (OdFoscVinicity.Value >> 16) & 0xFF; } }

            public enum OutputType
            {
                Unconnected = 0,
                Node = 1,
                Trunk = 2,
                Error = 3,
            }

            public enum OutputState
            {
                Unconnected = 0,
                Ok = 1,
                Warning = 2,
                Error = 3,
            }

            /// <summary>
            /// The three status bits per output give ids 0 to 7; 2 and 3 have no member.
            /// </summary>
            public enum EInternalError
            {
                None = 0,

                Overtemperature = 1,

                AuxiliarySupplyFault = 4,
                InputVoltageOutOfRange = 5,
                SwitchClosureFault = 6,
                BothConnexionChambersOpen = 7,

                Unknown = 10,
            }

            public enum OutputConfigState
            {
                Ok = 1,
                Error = 3,
            }

            /// <summary>
            /// Entries for one output; the status-derived flags read the owning unit's status word
            /// and report that entry's state as their own.
            /// </summary>
            public class FoscOutputEntries
            {
                public readonly OdEntFloat OdVbus;
                public readonly OdEntFloat OdTemperature;
                public readonly OdEntFloat OdIdc;
                public readonly OdEntFloat OdIdiff;

                public readonly EntBoolDelegate CurDiffTripped;
                public readonly EntBoolDelegate CurTripped;
                public readonly EntBoolDelegate EntEnabled;
                public readonly EntBoolDelegate EntIsTrunk;
                public readonly EntBoolDelegate EntContinuityOk;

                public readonly EntStringEnum<OutputType> EntOutputType;
                public readonly EntStringEnum<OutputState> EntGlobalState;
                public readonly EntStringEnum<OutputConfigState> EntOutputConfigState;
                public readonly EntStringEnum<EInternalError> EntInternalError;

                public readonly EntFloatDel EntPower;


                private readonly FoscOdEntries _foscOdEntries;
                public readonly ushort OutputId;

                public FoscOutputEntries(CanOpenNode node, ushort outputId, byte subindex, FoscOdEntries foscOdEntries)
                {
                    // Output 0 yields "Node03_Out1" and output 1 "Node03_Out2".
                    var commonName = "Node" + subindex.ToString("00") + "_Out" + (outputId + 1);    //only 2 output per FOSC (0 and 1), named 1 and 2

                    OutputId = outputId;
                    _foscOdEntries = foscOdEntries;

                    // The output id offsets each index, so output 1's Vbus reads index 0x2123.
                    OdVbus = new OdEntFloat(node, commonName + "Vbus", (ushort)(0x2122 + outputId), subindex, 4, 5000, SomeDelegates.FloatFromReel);
                    OdTemperature = new OdEntFloat(node, commonName + "Temp", (ushort)(0x2124 + outputId), subindex, 4, 5000, SomeDelegates.FloatFromReel);
                    OdIdc = new OdEntFloat(node, commonName + "Idc", (ushort)(0x2126 + outputId), subindex, 4, 5000, SomeDelegates.FloatFromReel);
                    // Idiff alone is converted with FloatFromReelDivideBy1000.
                    OdIdiff = new OdEntFloat(node, commonName + "Idiff", (ushort)(0x2128 + outputId), subindex, 4, 5000, SomeDelegates.FloatFromReelDivideBy1000);

                    // Output 0 uses bits 1, 3, 5, 7 and 19 and output 1 uses bits 2, 4, 6, 8 and
                    // 20.
                    CurDiffTripped = new EntBoolDelegate(() => StatusBitIsSet(1 + outputId), () => _foscOdEntries.OdFoscStatus.EntState);
                    CurTripped = new EntBoolDelegate(() => StatusBitIsSet(3 + outputId), () => _foscOdEntries.OdFoscStatus.EntState);
                    EntEnabled = new EntBoolDelegate(() => StatusBitIsSet(5 + outputId), () => _foscOdEntries.OdFoscStatus.EntState);
                    EntIsTrunk = new EntBoolDelegate(() => StatusBitIsSet(7 + outputId), () => _foscOdEntries.OdFoscStatus.EntState);
                    EntContinuityOk = new EntBoolDelegate(() => StatusBitIsSet(19 + outputId), () => _foscOdEntries.OdFoscStatus.EntState);

                    EntOutputType = new EntStringEnum<OutputType>(OutputType.Unconnected, DicoOutputTypes, () => _foscOdEntries.OdFoscStatus.EntState);
                    EntGlobalState = new EntStringEnum<OutputState>(OutputState.Unconnected, DicoOutputStates, () => _foscOdEntries.OdFoscStatus.EntState);
                    EntInternalError = new EntStringEnum<EInternalError>(EInternalError.None, DicoEInternalError, () => _foscOdEntries.OdFoscStatus.EntState);
                    EntOutputConfigState = new EntStringEnum<OutputConfigState>(OutputConfigState.Ok, DicoOutputConfigStates, () => _foscOdEntries.OdFoscStatus.EntState);

                    // Power is Vbus × Idc; 48 V and 2.5 A give 120.
                    EntPower = new EntFloatDel(delegate { return OdVbus.Value * OdIdc.Value; }, () => EntryHelper.CombineEntState(OdVbus, OdIdc), "F0");
                }

                //uses to remove interrogation on denied output
                public bool IsManuallyDIsabled()
                {
                    // True only for an output with continuity, not enabled and not tripped, which
                    // is the case RefreshOutputTypeAndStates marks as Warning.
                    return EntContinuityOk.Value && !EntEnabled.Value && !CurDiffTripped.Value && !CurTripped.Value;
                }

                /// <summary>
                /// Type: no continuity gives Unconnected, otherwise the trunk bit picks Trunk or
                /// Node.
                /// </summary>
                public void RefreshOutputTypeAndStates()
                {
                    //output type
                    if (!EntContinuityOk.Value)
                        EntOutputType.Value = OutputType.Unconnected;
                    else
                        EntOutputType.Value = EntIsTrunk.Value ? OutputType.Trunk : OutputType.Node;

                    // State checks run in priority order, Error, Unconnected, Warning, Ok, so a
                    // tripped output reads Error even without continuity.
                    if (CurDiffTripped.Value ||
                        CurTripped.Value ||
                        EntOutputConfigState.Value == OutputConfigState.Error)
                    {
                        EntGlobalState.Value = OutputState.Error;
                    }
                    else if (!EntContinuityOk.Value)
                    {
                        EntGlobalState.Value = OutputState.Unconnected;
                    }
                    else if (!EntEnabled.Value)
                    {
                        EntGlobalState.Value = OutputState.Warning;
                    }
                    else
                    {
                        EntGlobalState.Value = OutputState.Ok;
                    }
                }

                /// <summary>
                /// The status value is widened to ulong before masking, so bit numbers up to 63
                /// shift without overflow.
                /// </summary>
                private bool StatusBitIsSet(int bit) { return ((_foscOdEntries.OdFoscStatus.Value & (1UL << bit)) != 0); }
            }
        }

        #endregion FoscOdEntries

        #region Calibration

        /// <summary>
        /// Ten coefficients read from index 0x2019, subindexes 1 to 10.
        /// </summary>
        public class OdEntCalib
        {
            public OdEntFloat V_REF_DIV2_coeff;
            public OdEntFloat I_PS0_coeff;
            public OdEntFloat IDIFF_PS0_coeff;
            public OdEntFloat V_PS0_coeff;
            public OdEntFloat V_EARTH_coeff;
            public OdEntFloat VREF_INTERNAL_coeff;
            public OdEntFloat IDIFF_PS_1_coeff;
            public OdEntFloat I_PS1_coeff;
            public OdEntFloat V_PS1_coeff;
            public OdEntFloat V_BUS_coeff;

            private NodeRpfsAlmedexV2 _node;

            public OdEntCalib(NodeRpfsAlmedexV2 node)
            {
                _node = node;

                //1hour refresh
                int refreshtime = 60 * 60 * 1000;

                V_REF_DIV2_coeff = new OdEntFloat(node, "V_REF_DIV2_coeff", 0x2019, 0x01, 4, refreshtime, SomeDelegates.FloatFromReel);
                I_PS0_coeff = new OdEntFloat(node, "I_PS0_coeff", 0x2019, 0x02, 4, refreshtime, SomeDelegates.FloatFromReel);
                IDIFF_PS0_coeff = new OdEntFloat(node, "IDIFF_PS0_coeff", 0x2019, 0x03, 4, refreshtime, SomeDelegates.FloatFromReel);
                V_PS0_coeff = new OdEntFloat(node, "V_PS0_coeff", 0x2019, 0x04, 4, refreshtime, SomeDelegates.FloatFromReel);
                V_EARTH_coeff = new OdEntFloat(node, "V_EARTH_coeff", 0x2019, 0x05, 4, refreshtime, SomeDelegates.FloatFromReel);
                VREF_INTERNAL_coeff = new OdEntFloat(node, "VREF_INTERNAL_coeff", 0x2019, 0x06, 4, refreshtime, SomeDelegates.FloatFromReel);
                IDIFF_PS_1_coeff = new OdEntFloat(node, "IDIFF_PS_1_coeff", 0x2019, 0x07, 4, refreshtime, SomeDelegates.FloatFromReel);
                I_PS1_coeff = new OdEntFloat(node, "I_PS1_coeff", 0x2019, 0x08, 4, refreshtime, SomeDelegates.FloatFromReel);
                V_PS1_coeff = new OdEntFloat(node, "V_PS1_coeff", 0x2019, 0x09, 4, refreshtime, SomeDelegates.FloatFromReel);
                V_BUS_coeff = new OdEntFloat(node, "V_BUS_coeff", 0x2019, 0x0A, 4, refreshtime, SomeDelegates.FloatFromReel);
            }
        }

        /// <summary>
        /// Control elements for calibration, numbered 0 and 1 from the collection's start id.
        /// </summary>
        public class LinkableFoscCalibration : LinkableCollectionWithSameStartId
        {
            private NodeRpfsAlmedexV2 _node;

            protected override void InitWithoutIdShifts()
            {
                ElementControl(0, InternalStr.New("Save Calibration"), SaveCalibration, "Likely not save Compas configuration, this is stored in the smart isolator");
                // The displayed value is the first unit's input voltage, the same entry
                // SetInputVoltage divides by.
                ElementControl(1, InternalStr.New("Set Measured Input Voltage"), SetInputVoltage, "Set measured input voltage as calibration objective. The value displayed is regularly updated to the voltage currently measured by the remote DC system to enable the user to assess the difference with the actual measurement he may define as calibration objective", _node.FosOdEntries[0].OdVbusInputVoltage);
            }

            private SetValueCode SetInputVoltage(string value)
            {
                var requestedVbusInputVoltage = float.NaN;

                // Any finite float is accepted; unparsable text is rejected.
                if (SomeFunctions.TryParseAndWriteFloat(value, ref requestedVbusInputVoltage, float.MinValue, float.MaxValue))
                {
                    // Scales the bus coefficient by target over measured. Example: coefficient
                    // 1.0, measured 47.5 V, target 48 V gives about 1.0105. A result that is not
                    // finite is not written.
                    var newCoeff = _node.OdEntCalibs.V_BUS_coeff.Value * requestedVbusInputVoltage / _node.FosOdEntries[0].OdVbusInputVoltage.Value;
                    // A measured voltage of 0 gives an infinite or NaN quotient here.
                    if (float.IsNaN(newCoeff) || float.IsInfinity(newCoeff))
                        return SetValueCode.InvalidData;

                    // Only V_BUS_coeff changes; the nine other coefficients keep their values.
                    _node.OdEntCalibs.V_BUS_coeff.Value = newCoeff;

                    return SetValueCode.CommandExecuting;
                }

                return SetValueCode.InvalidData;
            }

            /// <summary>
            /// The text argument is ignored; the only action is a refresh request on OdHw12Nc0 of
            /// TheObjDictStdLandatraEntry, and CommandExecuting is returned without waiting for its
            /// outcome.
            /// </summary>
            private SetValueCode SaveCalibration(string value)
            {
                _node.TheObjDictStdLandatraEntry.OdHw12Nc0.AskRefresh();
                return SetValueCode.CommandExecuting;
            }
        }

        #endregion Calibration


    }
}
