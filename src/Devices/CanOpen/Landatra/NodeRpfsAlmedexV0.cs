/*
 * Models one CANopen extension node whose software matches PellaNors.AdioFoscV0, and exposes its
 * bus measurements, digital inputs, output switches and 16 per-board readings to an equipment. The
 * constructor builds every object-dictionary entry the class reads or writes: scaled measurements,
 * raw ADC counts, command and GPIO words, a bus-command word and one FoscOdEntries set per board.
 * BindWithSensorsAndActuators forwards to InitElements, which wraps those entries in data elements
 * and controls and creates one LinkableAlmedexV0 per board. RefreshSlow only refreshes boards once
 * InitElements has stored them, so the constructor must run first and binding must follow.
 * Commands reach the device only as writes to OdCmdSet, OdCmdClear and OdSendBusCmdMsg.
 */
#region Using Directives


using ZalmeMex.Collections;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Models;
using ZalmeMex;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.ElementControl;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

#endregion // Using Directives

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    /// <summary>
    /// Node class that owns the object-dictionary entries and turns them into equipment elements;
    /// it also takes part in site integration through TryToIntegrateInSite and ManageRemoval.
    /// </summary>
    public class NodeRpfsAlmedexV0 : CanOpenNode, IManageMyIntegration
    {
        #region Static

        /// <summary>
        /// Type test used to pick this class for a discovered node; the answer depends only on
        /// IsMatchingSoftwareOfProduct for PellaNors.AdioFoscV0.
        /// </summary>
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            if (anode.IsMatchingSoftwareOfProduct(PellaNors.AdioFoscV0))
                return true;

            return false;
        }

        #endregion // Static

        #region RefreshSlow

        /// <summary>
        /// Periodic slow refresh: each board linkable updates its enabled element first, and then
        /// the base node refresh runs.
        /// </summary>
        public override void RefreshSlow()
        {
            // Slots stay null until InitElements fills them, so a refresh that comes before
            // binding skips every board and only runs the base refresh.
            foreach (LinkableAlmedexV0 lFosc in _linkableFoscs)
                if (lFosc != null)
                    lFosc.RefreshEnabledElement();
            base.RefreshSlow();
        }

        #endregion // RefreshSlow

        /// <summary>
        /// Sizes the arrays to 4 digital inputs and 16 boards, then creates every entry; all later
        /// members assume these arrays and entries exist.
        /// </summary>
        public NodeRpfsAlmedexV0(CompasGlobals compasGlobals, CanOpenMgr localCanOpenMgr, DeviceInfoCanNode dic)
            : base(compasGlobals, localCanOpenMgr, dic)
        {
            _digitalInputsEntries = new EntBoolCfDelegateK[4];
            FosOdEntries = new FoscOdEntries[16];
            _linkableFoscs = new LinkableAlmedexV0[16];

            MyCanOpenNodeType = CanOpenNodeType.Extensions;

            NodeFullyCreated = true;

            // Segmented entry at 0x20FF, presumably used for firmware transfer, with the large
            // numeric arguments as given.
            OdNewFirmwareObject = new OdEntSegmented(this, "Firmware", 0x20FF, 1, 60000, 0, 300000);

            // Scaled measurements share index 0x6401 and differ by subindex 1 to 7; each goes
            // through FloatFromSint16DivBy10.
            OdVbus = new OdEntFloat(this, "VBus", 0x6401, 1, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            OdDiffCur1 = new OdEntFloat(this, "DiffCur1", 0x6401, 2, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            OdDiffCur2 = new OdEntFloat(this, "DiffCur2", 0x6401, 3, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            OdDiffCur3 = new OdEntFloat(this, "DiffCur3", 0x6401, 4, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            OdVearth = new OdEntFloat(this, "Vearth", 0x6401, 5, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            OdIOut1 = new OdEntFloat(this, "IOut1", 0x6401, 6, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            OdIOut2 = new OdEntFloat(this, "IOut2", 0x6401, 7, 2, 800, SomeDelegates.FloatFromSint16DivBy10);

            // Same subindex order under 0x6402, but raw values with no conversion delegate, so
            // they hold unscaled counts.
            OdVbusAdc = new OdEntUInt(this, "VbusAdc", 0x6402, 1, 2, 800, SomeDelegates.OdUIntDelegateNothing);
            OdDiffCur1Adc = new OdEntUInt(this, "DiffCur1Adc", 0x6402, 2, 2, 800, SomeDelegates.OdUIntDelegateNothing);
            OdDiffCur2Adc = new OdEntUInt(this, "DiffCur2Adc", 0x6402, 3, 2, 800, SomeDelegates.OdUIntDelegateNothing);
            OdDiffCur3Adc = new OdEntUInt(this, "DiffCur3Adc", 0x6402, 4, 2, 800, SomeDelegates.OdUIntDelegateNothing);
            OdVearthAdc = new OdEntUInt(this, "VearthAdc", 0x6402, 5, 2, 800, SomeDelegates.OdUIntDelegateNothing);
            OdIOut1Adc = new OdEntUInt(this, "IOut1Adc", 0x6402, 6, 2, 800, SomeDelegates.OdUIntDelegateNothing);
            OdIOut2Adc = new OdEntUInt(this, "IOut2Adc", 0x6402, 7, 2, 800, SomeDelegates.OdUIntDelegateNothing);

            /////////////////////////////////////////////////////////////
            // GENERIC

            OdCmdSet = new OdEntUInt(this, "CMD_SET", 0x6403, 1, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            // OdCmdSet and OdCmdClear are one-byte command words; the output controls in
            // InitElements write bit masks into them.
            OdCmdClear = new OdEntUInt(this, "CMD_CLEAR", 0x6403, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);

            // OdGpi feeds the four digital-input entries built below; OdGpo is read by
            // Output1Enabled and Output2Enabled.
            OdGpi = new OdEntUInt(this, "DI", 0x6403, 3, 3, 1000, SomeDelegates.OdUIntDelegateNothing);
            OdGpo = new OdEntUInt(this, "DO", 0x6403, 4, 3, 1000, SomeDelegates.OdUIntDelegateNothing);

            // Four-byte word written by SendBusCommand; it carries node id, command and parameter
            // packed together.
            OdSendBusCmdMsg = new OdEntUInt(this, "BUS_CMD", 0x6403, 6, 4, 0, SomeDelegates.OdUIntDelegateNothing);

            // Builds one entry set per board. Each kind of value has its own index (0x6404 to
            // 0x6407 and 0x6409), and the board selects the subindex.
            for (byte lBoard = 0; lBoard < FosOdEntries.Length; lBoard++)
            {
                // Board 0 takes subindex 31 and the other boards use their own number. For
                // example, board 0 reads subindex 31 and board 5 reads subindex 5.
                byte lSubIdx = lBoard;
                if (lSubIdx == 0)
                    lSubIdx = 31;

                // Entry names are numbered from 1, so board 0 is "Status1".
                FosOdEntries[lBoard] = new FoscOdEntries();

                FosOdEntries[lBoard].OdFoscStatus
                    = new OdEntUInt(this, "Status" + (lBoard + 1), 0x6404, lSubIdx, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
                FosOdEntries[lBoard].OdFoscVinicity
                    = new OdEntUInt(this, "Vinicity" + (lBoard + 1), 0x6405, lSubIdx, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
                FosOdEntries[lBoard].OdCurrentLocal
                    = new OdEntUInt(this, "Current Local" + (lBoard + 1), 0x6406, lSubIdx, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
                FosOdEntries[lBoard].OdCurrentTrunk
                    = new OdEntUInt(this, "Current Trunk" + (lBoard + 1), 0x6407, lSubIdx, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
                FosOdEntries[lBoard].OdVoltages
                    = new OdEntUInt(this, "Voltages" + (lBoard + 1), 0x6409, lSubIdx, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
            }

            /////////////////////////////////////////////////////////////

            for (uint lIdx = 0; lIdx < 4; lIdx++)
            {
                // Mask for one input bit: lIdx 0 to 3 gives 1, 2, 4, 8, covering bits 0 to 3 of
                // OdGpi.
                uint lMask = (uint)(1 << (int)lIdx);

                // Declared inside the loop, so the delegate captures this iteration's lMask rather
                // than a shared variable.
                EntBoolCfDelegateK lTempEntForDI;

                lTempEntForDI = new EntBoolCfDelegateK(this,
                                                       "DI" + lIdx + 1,
                                                       delegate
                                                           {
                                                               // The read is evaluated each time the entry is
                                                               // queried: the current OdGpi value is masked with
                                                               // the captured bit and the result goes to
                                                               // ByteToBool.
                                                               return SomeFunctions.ByteToBool(OdGpi.Value & lMask);
                                                           },
                                                       null
                                                       );

                _digitalInputsEntries[lIdx] = lTempEntForDI;
            }
        }

        /// <summary>
        /// Command codes placed in the second byte of the bus-command word by SendBusCommand.
        /// </summary>
        public enum FoscCmd
        {
            MsgMConnectMain = 0x10,
            MsgMDisconnectMain = 0x11,
            MsgMConnectSlave = 0x12,
            MsgMDisconnectSlave = 0x13,
            Connect = 0x14,
            Disconnect = 0x15,
            /// <summary>
            /// Used by both reboot controls, which differ only in the parameter they pass.
            /// </summary>
            MsgMReboot = 0x23,
        }

        /// <summary>
        /// True when bit 0 of the last OdGpo value is set, the same bit that OdCmdSet.Write(1) and
        /// OdCmdClear.Write(1) target.
        /// </summary>
        public bool Output1Enabled
        {
            get { return (OdGpo.Value & 0x01) != 0; }
        }

        /// <summary>
        /// True when bit 1 of OdGpo is set, the bit targeted by writes of 2.
        /// </summary>
        public bool Output2Enabled
        {
            get { return (OdGpo.Value & 0x02) != 0; }
        }

        /// <summary>
        /// Packs a bus command into one 32-bit word and writes it through OdSendBusCmdMsg.
        /// </summary>
        public void SendBusCommand(FoscCmd cmd, byte nodeId, uint param)
        {
            // Node id 0 is sent as 0x1F, and 255 is sent as 0, which is how the reboot controls
            // address every node.
            if (nodeId == 0)
                nodeId = 0x1f;
            else if (nodeId == 255)
                nodeId = 0;

            // Layout: node id in bits 0 to 7, command in bits 8 to 15, parameter shifted into bits
            // 16 and up. A parameter bit above 15 drops out of the uint during the shift.
            uint lMsg = (uint)nodeId;

            // Example: MsgMReboot with nodeId 255 and param 1 becomes 0 + 0x2300 + 0x10000 =
            // 0x00012300, which is logged as "00012300".
            lMsg += (((uint)cmd) << 8);
            lMsg += (param << 16);

            OdSendBusCmdMsg.Write(lMsg);
            CompasGlobals.CanMgr.Logger.Debug("ALMEDEX CMD SENT: 0x" + lMsg.ToString("x8"));
        }

        /// <summary>
        /// Registers everything this node offers on the equipment: node description, reboot
        /// controls, 16 board linkables, 4 digital inputs, bus and output data, and output
        /// switches. The constructor must have run, because every delegate reads its entries.
        /// </summary>
        public void InitElements(Equipment equipment)
        {
            // Adds the generic node description linkable to CollectionOfLinkable with the base
            // numbers as given.
            new LinkableIxdefenStdCanOpenNodeDesc(this).
                InitAndGetCollection(CollectionOfLinkable, 1, 0, 0, 0, 0).
                LinkWithEquipment(equipment);

            // Both reboot controls broadcast with nodeId 0xFF, which SendBusCommand turns into 0.
            // This one passes parameter 0 and the next passes 1.
            equipment.ElementControl(20, InternalStr.New("Reboot All Slave"), LinkableAlmedexV0.Almedex,
                                     LinkableAlmedexV0.AlmedexAll,
                                     (val) =>
                                         {
                                             SendBusCommand(FoscCmd.MsgMReboot, 0xff, 0);
                                             return SomeEnum.SetValueCode.CommandExecuted;
                                         }, 
                                     "", null);
            equipment.ElementControl(21, InternalStr.New("Reboot All"), LinkableAlmedexV0.Almedex,
                                     LinkableAlmedexV0.AlmedexAll,
                                     (val) =>
                                     {
                                         SendBusCommand(FoscCmd.MsgMReboot, 0xff, 1);
                                         return SomeEnum.SetValueCode.CommandExecuted;
                                     }, 
                                     "", null);

            // Creates one linkable per board, given its own entry set, and stores it in
            // _linkableFoscs so that RefreshSlow can reach it.
            for (uint lCurN = 0; lCurN <= 15; lCurN++)
            {
                LinkableAlmedexV0 lFosc = new LinkableAlmedexV0(equipment.CompasMonitoringGlobals, lCurN, FosOdEntries[lCurN], this);
                _linkableFoscs[lCurN] = lFosc;
                // Board collections start at 100 and step by 20: board 0 at 100, board 1 at 120,
                // up to board 15 at 400.
                lFosc.
                    InitAndGetCollection(CollectionOfLinkable, 100 + (lCurN * 20)).
                    LinkWithEquipment(equipment);
            }

            // Wraps each digital-input entry as a linkable input numbered and labelled from 1
            // ("D1" to "D4").
            for (uint lIdx = 0; lIdx < _digitalInputsEntries.Length; lIdx++)
            {
                LinkableDigitalInput lTmp2 = new LinkableDigitalInput((lIdx + 1), CStrGeneric.DigitalInput,
                                                                      InternalStr.New("D" + (lIdx + 1)),
                                                                      _digitalInputsEntries[lIdx]);

                // Alarm numbers derive from the index: input 0 uses 571, 571, 571, input 3 uses
                // 574, 574, 577.
                LinkableElements lColl2 = lTmp2.InitAndGetCollection(CollectionOfLinkable, 0, 571 + lIdx, 571 + lIdx, 571 + (lIdx * 2), 0);
                // Inputs raise no severity and have zero set and clear delays, so a state change
                // is reported at once.
                lTmp2.Ea.SeverityType = SomeEnum.SeverityType.None;
                lTmp2.Ea.DelayClear = 0;
                lTmp2.Ea.DelaySet = 0;
                lColl2.LinkWithEquipment(equipment);
            }

            // Shared labels for output 1 and output 2, used by the data elements and controls for
            // each output.
            StrPtrWithParams lOutput1 =
                StrPtrWithParams.New(CStrGeneric.DcOutputX, 1);
            StrPtrWithParams lOutput2 =
                StrPtrWithParams.New(CStrGeneric.DcOutputX, 2);

            // Each data element takes two delegates: one gives display text with one decimal in
            // StringMgr.TheNumberFormat, and the other gives the numeric value.
            new ElementData(equipment, 510,
                               CStrGeneric.Voltage,
                               CStrGeneric.DCBus,
                               CStrGeneric.General, 
                               Unit.Volt,
                               delegate
                               {
                                   return OdVbus.Value.ToString("F1", StringMgr.TheNumberFormat);
                               },
                               delegate
                                   {
                                       return OdVbus.Value;
                                   },
                               RecordMode.EnabledByDefault,
                               "The 380V DC bus voltage in volt.");
            new ElementData(equipment, 511,
                               InternalStr.New("Earth Mid Point Voltage"),
                               CStrGeneric.DCBus,
                               null, 
                               Unit.Volt,
                               delegate
                               {
                                   return OdVearth.Value.ToString("F1", StringMgr.TheNumberFormat);
                               },
                               delegate
                               {
                                   return OdVearth.Value;
                               },
                               RecordMode.EnabledByDefault,
                               "The earth mid point");
            // The enabled state shows as text only; its numeric delegate always returns 0, and
            // recording is off by default.
            new ElementData(equipment, 520,
                               InternalStr.New("Output 1 Enabled"),
                               CStrGeneric.DCBus,
                               lOutput1, Unit.NoneBool,
                               delegate
                               {
                                   return Output1Enabled.ToString();
                               },
                               delegate
                                   {
                                       return 0;
                                   }, RecordMode.DisabledByDefault, "");

            // Differential current of output 1 from OdDiffCur1, in milliamperes.
            new ElementData(equipment, 521,
                               InternalStr.New("Differential Current Output 1"),
                               CStrGeneric.DCBus,
                               lOutput1, Unit.MilliAmpere,
                               delegate
                               {
                                   return OdDiffCur1.Value.ToString("F1", StringMgr.TheNumberFormat);
                               },
                               delegate
                               {
                                   return OdDiffCur1.Value;
                               },
                               RecordMode.EnabledByDefault,
                               "Differential Current 1");

            // Output 1 current from OdIOut1, in amperes.
            new ElementData(equipment, 522,
                               InternalStr.New("Output Current 1"),
                               CStrGeneric.DCBus,
                               lOutput1, Unit.Ampere,
                               delegate
                               {
                                   return OdIOut1.Value.ToString("F1", StringMgr.TheNumberFormat);
                               },
                               delegate
                               {
                                   return OdIOut1.Value;
                               },
                               RecordMode.EnabledByDefault,
                               "Current 1");

            // Output 2 counterpart of element 520; the numeric delegate again returns 0.
            new ElementData(equipment, 530,
                               InternalStr.New("Output 2 Enabled"),
                               CStrGeneric.DCBus,
                               lOutput2, Unit.NoneBool,
                               delegate
                               {
                                   return Output2Enabled.ToString();
                               },
                               delegate
                                   {
                                       return 0;
                                   }, RecordMode.DisabledByDefault, "");

            // Differential current of output 2 from OdDiffCur2, in milliamperes.
            new ElementData(equipment, 531,
                               InternalStr.New("Differential Current Output 2"),
                               CStrGeneric.DCBus,
                               lOutput2, Unit.MilliAmpere,
                               delegate
                               {
                                   return OdDiffCur2.Value.ToString("F1", StringMgr.TheNumberFormat);
                               },
                               delegate
                               {
                                   return OdDiffCur2.Value;
                               },
                               RecordMode.EnabledByDefault,
                               "Differential Current 1");

            // Output 2 current from OdIOut2, in amperes.
            new ElementData(equipment, 532,
                               InternalStr.New("Output Current 2"),
                               CStrGeneric.DCBus,
                               lOutput2, Unit.Ampere,
                               delegate
                               {
                                   return OdIOut2.Value.ToString("F1", StringMgr.TheNumberFormat);
                               },
                               delegate
                               {
                                   return OdIOut2.Value;
                               },
                               RecordMode.EnabledByDefault,
                               "Current 2");

            // Output controls write bit masks: 7 sets bits 0 to 2 together, 1 targets output 1 and
            // 2 targets output 2. OdCmdSet switches outputs on and OdCmdClear switches them off.
            equipment.ElementControl(510, InternalStr.New("Enable All Output"), CStrGeneric.DCBus, CStrGeneric.DcOutputs,
                                     (val) =>
                                         {
                                             OdCmdSet.Write(7);
                                             return SomeEnum.SetValueCode.CommandExecuted;
                                         }, "", null);
            equipment.ElementControl(511, InternalStr.New("Disable All Output"), CStrGeneric.DCBus, 
                CStrGeneric.DcOutputs,
                                     (val) =>
                                         {
                                             OdCmdClear.Write(7);
                                             return SomeEnum.SetValueCode.CommandExecuted;
                                         }, "", null);
            // Writes bit 0, the bit that Output1Enabled reads back from OdGpo.
            equipment.ElementControl(512, InternalStr.New("Enable Output 1"), CStrGeneric.DCBus, lOutput1,
                                     (val) =>
                                         {
                                             OdCmdSet.Write(1);
                                             return SomeEnum.SetValueCode.CommandExecuted;
                                         }, "", null);
            equipment.ElementControl(513, InternalStr.New("Disable Output 1"), CStrGeneric.DCBus, lOutput1,
                                     (val) =>
                                         {
                                             OdCmdClear.Write(1);
                                             return SomeEnum.SetValueCode.CommandExecuted;
                                         }, "", null);
            // Writes bit 1, the bit that Output2Enabled reads back.
            equipment.ElementControl(514, InternalStr.New("Enable Output 2"), CStrGeneric.DCBus, lOutput2,
                                     (val) =>
                                         {
                                             OdCmdSet.Write(2);
                                             return SomeEnum.SetValueCode.CommandExecuted;
                                         }, "", null);
            equipment.ElementControl(515, InternalStr.New("Disable Output 2"), CStrGeneric.DCBus, lOutput2,
                                     (val) =>
                                         {
                                             OdCmdClear.Write(2);
                                             return SomeEnum.SetValueCode.CommandExecuted;
                                         }, "", null);
        }

        /// <summary>
        /// Entry set for one board. Each 32-bit value packs two 16-bit readings, and the properties
        /// below split them into floats in tenths.
        /// </summary>
        public class FoscOdEntries
        {
            /// <summary>
            /// Read with no conversion delegate, so the raw value is what callers get.
            /// </summary>
            public OdEntUInt OdFoscStatus;
            public OdEntUInt OdFoscVinicity;

            public OdEntUInt OdCurrentTrunk;
            public OdEntUInt OdCurrentLocal;
            public OdEntUInt OdVoltages;

            /// <summary>
            /// The low half of OdVoltages gives VBus, and the high half gives VEarth.
            /// </summary>
            public float VBus
            {
                get
                {
                    return ParseLSBDivBy10(OdVoltages);
                }
            }
            public float VEarth
            {
                get
                {
                    return ParseMSBDivBy10(OdVoltages);
                }
            }
            /// <summary>
            /// The low half of OdCurrentTrunk gives the trunk current, and the high half gives its
            /// differential current.
            /// </summary>
            public float CurrentTrunk
            {
                get
                {
                    return ParseLSBDivBy10(OdCurrentTrunk);
                }
            }
            public float CurrentDiffTrunk
            {
                get
                {
                    return ParseMSBDivBy10(OdCurrentTrunk);
                }
            }

            /// <summary>
            /// Same split for OdCurrentLocal: local current in the low half, local differential
            /// current in the high half.
            /// </summary>
            public float CurrentLocal
            {
                get
                {
                    return ParseLSBDivBy10(OdCurrentLocal);
                }
            }
            public float CurrentDiffLocal
            {
                get
                {
                    return ParseMSBDivBy10(OdCurrentLocal);
                }
            }

            /// <summary>
            /// Returns -1 when the entry is missing; otherwise the upper 16 bits divided by 10. For
            /// example, 0x00C80FA0 gives 0x00C8 = 200, which is 20.0.
            /// </summary>
            private float ParseMSBDivBy10(OdEntUInt od)
            {
                if (od == null)
                    return -1;
                return (float)(((od.CoEntValue >> 16))) / 10.0f;
            }

            /// <summary>
            /// Returns -1 when the entry is missing; otherwise the lower 16 bits divided by 10. For
            /// 0x00C80FA0 that is 0x0FA0 = 4000, which is 400.0.
            /// </summary>
            private float ParseLSBDivBy10(OdEntUInt od)
            {
                if (od == null)
                    return -1;
                return (float)(((od.CoEntValue & 0xffff))) / 10.0f;
            }
        }

        /// <summary>
        /// Binding entry point for the base class; all registration work happens in InitElements.
        /// </summary>
        public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
        {
            InitElements(equipment);
        }

        /// <summary>
        /// Looks up remote DC system 1 and binds an ProxyRemoteDcSystemAlmedexV1 proxy to it when
        /// none exists, then always reports false.
        /// </summary>
        public override bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {
            RemoteDcSystem lRPFS = inventoryMgr.GetRemoteDcSystem(1);

            // Binds a proxy only when none is present, so repeated calls do not bind a second one.
            if (lRPFS.Proxy == null)
                ProxyRemoteDcSystemAlmedexV1.BindWithRemotePowerFeedingSystem(lRPFS);
            
            ProxyRemoteDcSystemAlmedexV1 lProxy = lRPFS.Proxy as ProxyRemoteDcSystemAlmedexV1;

            return false;
        }

        /// <summary>
        /// Always returns true for removal, and does no cleanup of its own.
        /// </summary>
        public override bool ManageRemoval()
        {
            return true;
        }

        /// <summary>
        /// Always 16 sets, indexed by board 0 to 15 and created in the constructor; InitElements
        /// hands each set to the matching board linkable.
        /// </summary>
        public readonly FoscOdEntries[] FosOdEntries;

        /// <summary>
        /// General-purpose input and output words; each bit is one input or output.
        /// </summary>
        public OdEntUInt OdGpi;
        public OdEntUInt OdGpo;

        public OdEntFloat OdVbus;

        public OdEntFloat OdDiffCur1;
        public OdEntFloat OdDiffCur2;
        public OdEntFloat OdDiffCur3;

        public OdEntFloat OdVearth;

        public OdEntFloat OdIOut1;
        public OdEntFloat OdIOut2;

        public OdEntUInt OdVbusAdc;

        public OdEntUInt OdDiffCur1Adc;
        public OdEntUInt OdDiffCur2Adc;
        public OdEntUInt OdDiffCur3Adc;

        public OdEntUInt OdVearthAdc;

        public OdEntUInt OdIOut1Adc;
        public OdEntUInt OdIOut2Adc;

        /// <summary>
        /// Write-only command words; the value written is a bit mask of outputs to switch on or
        /// off.
        /// </summary>
        public OdEntUInt OdCmdSet;
        public OdEntUInt OdCmdClear;

        /// <summary>
        /// Target of SendBusCommand; it has no read path in this class.
        /// </summary>
        public OdEntUInt OdSendBusCmdMsg;

        /// <summary>
        /// Filled by InitElements with one entry per board; slots stay null before that.
        /// </summary>
        private readonly LinkableAlmedexV0[] _linkableFoscs;
        /// <summary>
        /// Four input entries built in the constructor, each bound to one OdGpi bit, and later
        /// wrapped by InitElements.
        /// </summary>
        private readonly EntBoolCfDelegateK[] _digitalInputsEntries;
    }
}
