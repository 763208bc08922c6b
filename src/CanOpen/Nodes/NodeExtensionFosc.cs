using ZalmeMex.Elements;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CanOpen.Nodes
{
    using CStr = ZalmeMex.Strings.CStr;
    /// <summary>
    /// A structure that defines the OD entries of user command for the FOSC
    /// </summary>
    public class NodeExtensionFosc : CanOpenNode
    {
        // GPI Entry at index 0x6403
        public OdEntUInt OdGpi;
        // GPO Entry at index 0x6403
        public OdEntUInt OdGpo;
        // Vbus Entry at index 0x6401
        public OdEntFloat OdVbus;
        // Differential Current 1 Entry at index 0x6401
        public OdEntFloat OdDiffCur1;
        // Differential Current 2 Entry at index 0x6401
        public OdEntFloat OdDiffCur2;
        // Differential Current 3 Entry at index 0x6401
        public OdEntFloat OdDiffCur3;
        // Earth Mid Point Voltage Entry at index 0x6401
        public OdEntFloat OdVearth;
        // I Out 1 Entry at index 0x6401
        public OdEntFloat OdIOut1;
        // I Out 2 Entry at index 0x6401
        public OdEntFloat OdIOut2;
        // Vbus Entry at index 0x6402
        public OdEntUInt OdVbusAdc;
        // Differential Current 1 Entry at index 0x6402
        public OdEntUInt OdDiffCur1Adc;
        // Differential Current 2 Entry at index 0x6402
        public OdEntUInt OdDiffCur2Adc;
        // Differential Current 3 Entry at index 0x6402
        public OdEntUInt OdDiffCur3Adc;
        // Earth Mid Point Voltage Entry at index 0x6402
        public OdEntUInt OdVearthAdc;
        // I Out 1 Entry at index 0x6402
        public OdEntUInt OdIOut1Adc;
        // I Out 2 Entry at index 0x6402
        public OdEntUInt OdIOut2Adc;
        // Command Set Entry at index 0x6403
        public OdEntUInt OdCmdSet;
        // Command Clear Entry at index 0x6403
        public OdEntUInt OdCmdClear;

        // Entry read by Gpi sub 1 to sub 4
        readonly EntBoolDelegate[] _digitalInputsEntries;
        // Entries of each Fosc channel
        public FoscOdEntries[] foscOdEntries;

        private LinkableFosc[] linkableFoscs;

        /// <summary>
        /// Look if the provided node is a of the type of this class
        /// </summary>
        /// <param name="anode">The node to test for</param>
        /// <returns>True if the node is of the type of this class, false otherwise</returns>
        // ReSharper disable once RedundantNameQualifier
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static new bool NodeIsOfMyType(ZalmeMex.CanOpen.Nodes.CanOpenNode anode)
        {   // ReSharper disable once RedundantNameQualifier
            // This decides whether this extension is used for a node, based on matching the
            // product software.
            return anode.IsMatchingSoftwareOfProduct(PellaNors.AdioFosc);
        }

        /// <summary>
        /// Creates a new FOSC node extension
        /// </summary>
        /// <param name="compasMonitoringGlobals">All classes reference to the CompasMonitoringGlobals</param>
        /// <param name="localCanOpen">The local canopen node</param>
        /// <param name="dic">Device info to process</param>
        // ReSharper disable once RedundantNameQualifier
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NodeExtensionFosc(CompasGlobals compasMonitoringGlobals, ZalmeMex.CanOpen.CANOpen localCanOpen, ZalmeMex.Inventory.DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCanOpen, dic)
        {
            _digitalInputsEntries = new EntBoolDelegate[4];
            // This length sets how many channel entries are built. The linking loop in
            // BindWithSensorsAndActuators uses a hard-coded 16, so both must be changed together.
            foscOdEntries = new FoscOdEntries[16];
            linkableFoscs = new LinkableFosc[16];

            // The node is classified as an extension before any of its entries are created.
            MyCanOpenNodeType = CanOpenNodeType.Extensions;

            NodeFullyCreated = true;

            // The scaled readings are decoded from 2-byte values by the given delegate. The raw
            // ADC readings at 0x6402 below share the same sub indexes 1 to 7, in the same order.
            OdVbus = new OdEntFloat(this, "VBus", 0x6401, 1, 2, 0x320, SomeDelegates.FloatFromSint16DivBy10);
            OdDiffCur1 = new OdEntFloat(this, "DiffCur1", 0x6401, 2, 2, 0x320, SomeDelegates.FloatFromSint16DivBy10);
            OdDiffCur2 = new OdEntFloat(this, "DiffCur2", 0x6401, 3, 2, 0x320, SomeDelegates.FloatFromSint16DivBy10);
            OdDiffCur3 = new OdEntFloat(this, "DiffCur3", 0x6401, 4, 2, 0x320, SomeDelegates.FloatFromSint16DivBy10);
            OdVearth = new OdEntFloat(this, "Vearth", 0x6401, 5, 2, 0x320, SomeDelegates.FloatFromSint16DivBy10);
            OdIOut1 = new OdEntFloat(this, "IOut1", 0x6401, 6, 2, 0x320, SomeDelegates.FloatFromSint16DivBy10);
            OdIOut2 = new OdEntFloat(this, "IOut2", 0x6401, 7, 2, 0x320, SomeDelegates.FloatFromSint16DivBy10);

            OdVbusAdc = new OdEntUInt(this, "VbusAdc", 0x6402, 1, 2, 0x320, SomeDelegates.OdUIntDelegateNothing);
            OdDiffCur1Adc = new OdEntUInt(this, "DiffCur1Adc", 0x6402, 2, 2, 0x320, SomeDelegates.OdUIntDelegateNothing);
            OdDiffCur2Adc = new OdEntUInt(this, "DiffCur2Adc", 0x6402, 3, 2, 0x320, SomeDelegates.OdUIntDelegateNothing);
            OdDiffCur3Adc = new OdEntUInt(this, "DiffCur3Adc", 0x6402, 4, 2, 0x320, SomeDelegates.OdUIntDelegateNothing);
            OdVearthAdc = new OdEntUInt(this, "VearthAdc", 0x6402, 5, 2, 0x320, SomeDelegates.OdUIntDelegateNothing);
            OdIOut1Adc = new OdEntUInt(this, "IOut1Adc", 0x6402, 6, 2, 0x320, SomeDelegates.OdUIntDelegateNothing);
            OdIOut2Adc = new OdEntUInt(this, "IOut2Adc", 0x6402, 7, 2, 0x320, SomeDelegates.OdUIntDelegateNothing);

            // ReSharper disable once RedundantArgumentDefaultValue
            OdCmdSet = new OdEntUInt(this, "CMD_SET", 0x6403, 1, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            // ReSharper disable once RedundantArgumentDefaultValue
            OdCmdClear = new OdEntUInt(this, "CMD_CLEAR", 0x6403, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);

            OdGpi = new OdEntUInt(this, "DI", 0x6403, 3, 3, 0x3E8, SomeDelegates.OdUIntDelegateNothing);
            OdGpo = new OdEntUInt(this, "DO", 0x6403, 4, 3, 0x3E8, SomeDelegates.OdUIntDelegateNothing);

            byte j;
            for (byte i = 0; i < foscOdEntries.Length; i++)
            {
                j = (byte)(i + 1);
                // Sub-channels 1 to 15 sit at the sub index equal to their number, but channel 16
                // is read from sub index 31. The same sub index is then used for all five
                // per-channel entries (0x6404 to 0x6409), so a change here moves every entry of
                // that channel.
                if (j == 16) // the last entry is at sub index 31
                    j = 31;
                foscOdEntries[i] = new FoscOdEntries { OdFoscStatus = new OdEntUInt(this, "Status" + (i + 1), 0x6404, j, 4, 0xbb8, SomeDelegates.OdUIntDelegateNothing),
                    OdFoscVinicity = new OdEntUInt(this, "Vinicity" + (i + 1), 0x6405, j, 4, 0xbb8, SomeDelegates.OdUIntDelegateNothing),
                    OdCurrentLocal = new OdEntUInt(this, "Current Local" + (i + 1), 0x6406, j, 4, 0xbb8, SomeDelegates.OdUIntDelegateNothing),
                    OdCurrentTrunk = new OdEntUInt(this, "Current Trunk" + (i + 1), 0x6407, j, 4, 0xbb8, SomeDelegates.OdUIntDelegateNothing),
                    OdVoltages = new OdEntUInt(this, "Voltages" + (i + 1), 0x6409, j, 4, 0xbb8, SomeDelegates.OdUIntDelegateNothing) };
            }

            // Digital  Inputs
            for (uint chnum = 0; chnum < 4; chnum++)
            {
                // ReSharper disable once RedundantAssignment
                EntBoolDelegate entBoolDelegate = null;
                // The mask is copied into a variable declared inside the loop so that each lambda
                // captures its own value. The lambda runs later, when the input is read, and by
                // then the shared for-loop counter has reached 4. Input 0 tests bit 0 of GPI,
                // input 3 tests bit 3.
                uint mask = 1u << (int)chnum;
                // OdGpi.Value is read on every call, so the flag follows the latest GPI value
                // rather than the value at construction.
                entBoolDelegate = new EntBoolDelegate(this, "DI" + chnum + 1, () => SomeFunctions.ByteToBool(OdGpi.Value & mask), null);
                _digitalInputsEntries[chnum] = entBoolDelegate;
            }
        } //end of constructor


        /// <summary>
        /// Gets a flag that states whether or not the output one shall work
        /// </summary>
        // ReSharper disable InconsistentNaming
        public bool Output1Enabled
        // ReSharper restore InconsistentNaming
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Bit 0 of the GPO value is output 1. The set and clear commands use the same bit.
                return (OdGpo.Value & 0x01) != 0; // 0000 0001
            }
        }

        /// <summary>
        /// Gets a flag that states whether or not the output two shall work
        /// </summary>
        // ReSharper disable InconsistentNaming
        public bool Output2Enabled
        // ReSharper restore InconsistentNaming
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Bit 1 of the GPO value is output 2.
                return (OdGpo.Value & 0x02) != 0; // 0000 0010
            }
        }


        /// <summary>
        /// Bind a Canopen node to any equipment
        /// </summary>
        /// <param name="equipment">The equipment to bond the Canopen node on</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
        {
            LinkableIxdefenStdCanOpenNodeDesc linkableIxdefenStdCanOpenNodeDesc = new LinkableIxdefenStdCanOpenNodeDesc(this);
            // The node description is linked first and takes collection offset 1. The digital
            // inputs and channels follow it.
            linkableIxdefenStdCanOpenNodeDesc.InitAndGetCollection(CollectionOfLinkable, 1).LinkWithEquipment(equipment);

            // Link the digital inputs
            for (uint uindex = 0; uindex < _digitalInputsEntries.Length; uindex++)
            {
                // Digital inputs are numbered 1 to 4 for display, while the array is indexed 0 to
                // 3.
                var ldIpn = new LinkableDigitalInput(uindex + 1, CStr.Sensact.DigitalInputs, _digitalInputsEntries[uindex]);
                // The last three ids come from the input index. Input index 0 gives 71, 71, 71,
                // and index 3 gives 74, 74, 77.
                var collection = ldIpn.InitAndGetCollection(CollectionOfLinkable, 0, 71 + uindex, 71 + uindex, 71 + uindex * 2, 0);
                // The digital inputs carry no severity and apply no set or clear delay.
                ldIpn.Ea.SeverityType = SomeEnum.SeverityType.None;
                ldIpn.Ea.DelayClear = 0;
                ldIpn.Ea.DelaySet = 0;
                collection.LinkWithEquipment(equipment);
            }

            // ReSharper disable once InconsistentNaming
            var DcOutputX1 = StrPtrWithParams.New(CStr.Custom.DcOutputX, 1);
            // ReSharper disable once InconsistentNaming
            var DcOutputX2 = StrPtrWithParams.New(CStr.Custom.DcOutputX, 2);

            // Data element ids must be unique within the equipment: 10 to 11 for the bus, 20 to 22
            // for output 1, and 30 to 32 for output 2. Controls use their own numbering, 10 to 15.
            new ElementData(equipment, 10, CStr.DcSyst.BusVoltage, CStr.DcSyst.DCBus, CStr.Gen.General, SomeEnum.Unit.Volt, () => OdVbus.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => OdVbus.Value, RecordMode.EnabledByDefault, "The 380V DC bus voltage in volt.");
            new ElementData(equipment, 11, StrPtr.New("Earth Mid Point Voltage"), CStr.DcSyst.DCBus, null, SomeEnum.Unit.Volt, () => OdVearth.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => OdVearth.Value, RecordMode.EnabledByDefault, "The earth mid point");

            // The enabled state is shown as text only. Its numeric value is always 0 and recording
            // is off by default, so nothing useful would be logged.
            new ElementData(equipment, 20, StrPtr.New("Output 1 Enabled"), CStr.DcSyst.DCBus, DcOutputX1, SomeEnum.Unit.None, () => Output1Enabled.ToString(), () => 0, RecordMode.DisabledByDefault, "");
            new ElementData(equipment, 21, StrPtr.New("Differential Current Output 1"), CStr.DcSyst.DCBus, DcOutputX1, SomeEnum.Unit.mAmpere, () => OdDiffCur1.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => OdDiffCur1.Value, RecordMode.EnabledByDefault, "Differential Current 1");
            new ElementData(equipment, 22, StrPtr.New("Output Current 1"), CStr.DcSyst.DCBus, DcOutputX1, SomeEnum.Unit.Ampere, () => OdIOut1.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => OdIOut1.Value, RecordMode.EnabledByDefault, "Current 1");

            new ElementData(equipment, 30, StrPtr.New("Output 2 Enabled"), CStr.DcSyst.DCBus, DcOutputX2, SomeEnum.Unit.None, () => Output2Enabled.ToString(), () => 0, RecordMode.DisabledByDefault, "");
            new ElementData(equipment, 31, StrPtr.New("Differential Current Output 2"), CStr.DcSyst.DCBus, DcOutputX2, SomeEnum.Unit.mAmpere, () => OdDiffCur2.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => OdDiffCur2.Value, RecordMode.EnabledByDefault, "Differential Current 2");
            new ElementData(equipment, 32, StrPtr.New("Output Current 2"), CStr.DcSyst.DCBus, DcOutputX2, SomeEnum.Unit.Ampere, () => OdIOut2.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => OdIOut2.Value, RecordMode.EnabledByDefault, "Current 2");


            // Every control ignores its input value and always reports the command as executed.
            // The result of the write is not checked.
            new ElementControl(equipment, 10, StrPtr.New("Enable All Output"), CStr.DcSyst.DCBus, CStr.Custom.DcOutputs, value =>
            {
                // Enabling and disabling go through two separate entries, CMD_SET and CMD_CLEAR.
                // Each is written with a bit mask, so the same mask means "on" through one entry
                // and "off" through the other.
                OdCmdSet.Write(0x07); // All outputs in binaries
                return SomeEnum.SetValueCode.CommandExecuted;
            }, "");

            new ElementControl(equipment, 11, StrPtr.New("Disable All Output"), CStr.DcSyst.DCBus, CStr.Custom.DcOutputs, value =>
            {
                OdCmdClear.Write(0x07); // All outputs in binaries
                return SomeEnum.SetValueCode.CommandExecuted;
            }, "");

            // Mask 0x01 is the bit that Output1Enabled reads back from GPO.
            new ElementControl(equipment, 12, StrPtr.New("Enable Output 1"), CStr.DcSyst.DCBus, DcOutputX1, value =>
            {
                OdCmdSet.Write(0x01); // 001
                return SomeEnum.SetValueCode.CommandExecuted;
            }, "");

            new ElementControl(equipment, 13, StrPtr.New("Disable Output 1"), CStr.DcSyst.DCBus, DcOutputX1, value =>
            {
                OdCmdClear.Write(0x01); // 001
                return SomeEnum.SetValueCode.CommandExecuted;
            }, "");

            // Mask 0x02 is the bit that Output2Enabled reads back from GPO.
            new ElementControl(equipment, 14, StrPtr.New("Enable Output 2"), CStr.DcSyst.DCBus, DcOutputX2, value =>
            {
                OdCmdSet.Write(0x02); // 010
                return SomeEnum.SetValueCode.CommandExecuted;
            }, "");

            new ElementControl(equipment, 15, StrPtr.New("Disable Output 2"), CStr.DcSyst.DCBus, DcOutputX2, value =>
            {
                OdCmdClear.Write(0x02); // 010
                return SomeEnum.SetValueCode.CommandExecuted;
            }, "");

            // create the FOSC node
            for (uint i = 1; i <= 16; i++)
            {
                uint j = i - 1; // i from 1 to 16, j from 0 to 15
                // foscOdEntries is indexed from 0, while the channel number passed on starts at 1.
                LinkableFosc linkableFosc = new LinkableFosc(equipment.CompasMonitoringGlobals, i, foscOdEntries[j]);
                // Each channel gets a block of ten offsets starting at 100: channel 1 starts at
                // 100, channel 2 at 110, and channel 16 at 250. These blocks start above the ids
                // the digital inputs use.
                linkableFosc.InitAndGetCollection(CollectionOfLinkable, (100 + (j * 10))).LinkWithEquipment(equipment);
            }

        }

        #region// Other nested class
        /// <summary>A structure that defines the OD entries for FoscOdEntries</summary>
        public class FoscOdEntries
        {
            /// <summary>Status Entry at index 0x6404 </summary>
            public OdEntUInt OdFoscStatus;
            /// <summary> Vinicity Entry at index 0x6405 </summary>
            public OdEntUInt OdFoscVinicity;
            /// <summary> Current Trunk Entry at index 0x6407 </summary>
            public OdEntUInt OdCurrentTrunk;
            /// <summary> Current Local Entry at index 0x6406 </summary>
            public OdEntUInt OdCurrentLocal;
            /// <summary> Voltages Entry at index 0x6409 </summary>
            public OdEntUInt OdVoltages;

            /// <summary>
            /// Parses value from most significant bytes of od divided by 10
            /// </summary>
            /// <returns>Float value based on parsing</returns>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private float ParseMSBDivBy10(OdEntUInt od)
            {
                // A missing entry returns -1 instead of throwing, so the getters stay usable
                // before the entries are assigned.
                if (od == null) return -1f;
                // The upper 16 bits are in tenths and unsigned. For example, CoEntValue 0x00FA0DAC
                // gives 0x00FA = 250, which becomes 25.0. Parsed values are never negative, so -1
                // can only mean the entry is missing.
                return (od.CoEntValue >> 16) / 10f;
            }

            /// <summary>
            /// Parses value from least significant bytes of od divided by 10
            /// </summary>
            /// <returns>Float value based on parsing</returns>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private float ParseLSBDivBy10(OdEntUInt od)
            {
                if (od == null) return -1f;
                // The lower 16 bits are in tenths. For example, 0x00FA0DAC gives 0x0DAC = 3500,
                // which becomes 350.0. The upper half is masked off, so it never leaks into the
                // result.
                return (od.CoEntValue & 0xFFFFu) / 10f;
            }

            /// <summary> Gets VBUS on the trunk </summary>
            public float VBus
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return ParseLSBDivBy10(OdVoltages); }
            }

            /// <summary> Gets VEARTH on the trunk </summary>
            public float VEarth
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return ParseMSBDivBy10(OdVoltages); }
            }

            /// <summary> Gets current of the trunk </summary>
            public float CurrentTrunk
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return ParseLSBDivBy10(OdCurrentTrunk); }
            }

            /// <summary> Gets differential current of the trunk </summary>
            public float CurrentDiffTrunk
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return ParseMSBDivBy10(OdCurrentTrunk); }
            }

            /// <summary> Gets current of local side </summary>
            public float CurrentLocal
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return ParseLSBDivBy10(OdCurrentLocal); }
            }

            /// <summary> Gets differential current of local side </summary>
            public float CurrentDiffLocal
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return ParseMSBDivBy10(OdCurrentLocal); }
            }
        }
        #endregion
    } //end of class
} //end of namespace
