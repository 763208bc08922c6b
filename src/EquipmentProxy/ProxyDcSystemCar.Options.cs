/*
 * Holds the capability flags of a DC system car and the battery data it reports, and maps relay
 * trigger causes and one-shot commands onto the system's elements. A new Options object starts
 * with constructor defaults; Init then overrides them from the MCU model and the master MCU node.
 * BatteryVar and BatteryCustomStatusCalnora hold per-battery readings and decode a packed status
 * word. The private Set/Get pairs forward trigger causes to TrySetRelay/TryGetRelay slots, and
 * forward commands to ECO_ elements through SetModbus with this.MyDcSystem.
 */
using System;
using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Models;
using System.Runtime.CompilerServices;


namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {


        public class Options
        {
            public bool HasV1V2V3;
            public bool HasV1V2For2BatStrings;
            /// <summary>
            /// The constructor sets 4. Init sets 0 when there is no master node, and 4, 6, 8, 11 or
            /// 0 depending on the model.
            /// </summary>
            public int NumberOfDigitalInput;
            /// <summary>
            /// The constructor sets 4. Only Init's no-master branch changes it, to 0.
            /// </summary>
            public int NumberOfRelays;
            public bool SupportMultipleString;
            public bool ShuntRangeIsConfigurable;
            public bool AmbientTemperature;
            public bool HumiditySensor;
            public bool MonitorPhases;
            public bool MainsHighAlarm;
            public bool HasPLD;
            /// <summary>
            /// Init sets this true when there is no master node, and for a known model only for
            /// MCU3048M6, Adio12Mcu and MCU300Vdc.
            /// </summary>
            public bool ModeFullCan;
            public bool McuCanManageBoost;
            public bool McuManageBattery;
            public bool McuManage2BatteryStringWith2LvdsAndOneShunt;
            public bool ModeWithMcu;       // este serveix per saber si el LAN ho genero l'MCU, i per saber si esta properament connectada a un MCU
            public bool McuHasAmbiantTemperature;
            public bool McuHasHumiditySensor;
            public bool McuHasCounter4;
            public bool McuHasAnalogRectifierInfo;
            public bool AllowSmartEnergy;
            public bool SupportRescueBranch;
            public bool ShowAllRectifersNumbers;
            public bool McuSupportNiMh;
            /// <summary>
            /// Must run after the constructor, because it only overwrites some fields and relies on
            /// the defaults for the rest. No field is reset first, so a second call keeps any value
            /// it does not assign again. With a master node but a null model, the method changes
            /// nothing and every constructor default stands.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Init(PellaNor mcuModel, NodeMcu myNodeMcuMaster)
            {
                // The node is checked before the model, so a null node wins even when a model is
                // given: the options become no digital inputs, no relays and no boost or battery
                // management.
                if (myNodeMcuMaster == null)
                {
                    ModeWithMcu = false;                        // aqui nomes entrem quan no hi ha MCU connectada pero s'esta definint un VSS module
                    NumberOfDigitalInput = 0;
                    NumberOfRelays = 0;
                    McuCanManageBoost = false;
                    McuManageBattery = false;
                    ModeFullCan = true;  // aquest parametre representa si fem servir tots els bits Charger1Enabled, Charger2Enabled, etc
                }
                else
                {
                    // In this branch ModeWithMcu, NumberOfRelays and McuManageBattery keep their
                    // constructor values. Each flag below is a membership test of the model
                    // against a fixed list.
                    if (mcuModel != null)
                    {
                        MonitorPhases = mcuModel.IsIn (PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU3048M6, PellaNors.MCU300Vdc);
                        HasV1V2V3 = mcuModel.IsIn (PellaNors.MCU1848M6, PellaNors.MCU_1X6, PellaNors.MCU30125, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU0024, PellaNors.MCU0948M4, PellaNors.MCU0948M4NG, PellaNors.MCU0948Dw, PellaNors.MCU3048M6, PellaNors.Adio12Mcu);
                        HasV1V2For2BatStrings = mcuModel.IsIn (PellaNors.MCU300Vdc);
                        // The branches are checked in order and the first match wins. A model in
                        // none of the lists keeps its current count, which is 4 after the
                        // constructor.
                        if (mcuModel.IsIn (PellaNors.MCU0548M4, PellaNors.MCU0348M4, PellaNors.MCU0348M4NG))
                            NumberOfDigitalInput = 6;
                        else if ((mcuModel == PellaNors.MCU0948M4) || (mcuModel == PellaNors.MCU0948M4NG))
                        {
                            // The count depends on the soft-specific id read from the master node,
                            // not on the model. For example, id 2 gives 6 inputs, id 1 gives 11,
                            // and any other id such as 0 gives 4.
                            if (myNodeMcuMaster.CoConfSoftSpecificId.Value == 2)  // MCU09 Beacon RU
                                NumberOfDigitalInput = 6;
                            else if (myNodeMcuMaster.CoConfSoftSpecificId.Value == 1)  // MCU09 Beacon COW
                                NumberOfDigitalInput = 11;
                            else
                                NumberOfDigitalInput = 4;
                        }
                        else if (mcuModel.IsIn (PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU30125, PellaNors.MCU0024, PellaNors.MCU0948Dw, PellaNors.MCU3048M6, PellaNors.MCU_1X6, PellaNors.MCU300Vdc))
                            NumberOfDigitalInput = 8;
                        else if (mcuModel.IsIn (PellaNors.Adio12Mcu))
                            NumberOfDigitalInput = 0;
                        SupportMultipleString = mcuModel.IsIn (PellaNors.MCU3048M6, PellaNors.Adio12Mcu, PellaNors.MCU300Vdc);
                        ShuntRangeIsConfigurable = mcuModel.IsIn (PellaNors.MCU1848M6, PellaNors.MCU_1X6, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU30125, PellaNors.MCU0024, PellaNors.MCU3048M6, PellaNors.MCU300Vdc);
                        AmbientTemperature = mcuModel.IsIn (PellaNors.MCU1848M6, PellaNors.MCU_1X6, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU30125, PellaNors.MCU0024, PellaNors.MCU0948M4, PellaNors.MCU0948M4NG, PellaNors.MCU0548M4, PellaNors.MCU0348M4, PellaNors.MCU0348M4NG, PellaNors.MCU0948Dw, PellaNors.MCU3048M6, PellaNors.MCU300Vdc);
                        HumiditySensor = mcuModel.IsIn (PellaNors.MCU0548M4);
                        MainsHighAlarm = mcuModel.IsIn (PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU3048M6, PellaNors.MCU300Vdc);
                        HasPLD = mcuModel.IsIn (PellaNors.MCU3048M6);
                        McuCanManageBoost = !mcuModel.IsIn (PellaNors.MCU300Vdc);   // només els MCU 300V han de respondre que no poden fer boost
                        McuManage2BatteryStringWith2LvdsAndOneShunt = mcuModel.IsIn (PellaNors.MCU300Vdc);
                        ModeFullCan = mcuModel.IsIn (PellaNors.MCU3048M6, PellaNors.Adio12Mcu, PellaNors.MCU300Vdc);
                        McuHasAmbiantTemperature = mcuModel.IsIn (PellaNors.MCU1848M6, PellaNors.MCU_1X6, PellaNors.MCU30125, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU0024, PellaNors.MCU0948M4, PellaNors.MCU0948M4NG, PellaNors.MCU0348M4, PellaNors.MCU0348M4NG, PellaNors.MCU0548M4, PellaNors.MCU0948Dw, PellaNors.MCU3048M6, PellaNors.MCU300Vdc);
                        // The list matches the ambient-temperature list except for MCU300Vdc, so
                        // that model reports ambient temperature but no fourth counter.
                        McuHasCounter4 = mcuModel.IsIn (PellaNors.MCU1848M6, PellaNors.MCU_1X6, PellaNors.MCU30125, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU0024, PellaNors.MCU0948M4, PellaNors.MCU0548M4, PellaNors.MCU0948M4NG, PellaNors.MCU0348M4, PellaNors.MCU0348M4NG, PellaNors.MCU0948Dw, PellaNors.MCU3048M6);
                        McuHasAnalogRectifierInfo = ! mcuModel.IsIn (PellaNors.MCU300Vdc);  // per defecte tots els MCU92 i MCU93 tenen aquesta informació, només els MCU 300V no
                        // This and the next two flags test MCU300Vdc alone. That model gets smart
                        // energy and rectifier numbering off and rescue-branch support on, while
                        // every other known model gets the reverse.
                        AllowSmartEnergy = !mcuModel.IsIn (PellaNors.MCU300Vdc);
                        SupportRescueBranch = mcuModel.IsIn (PellaNors.MCU300Vdc);
                        ShowAllRectifersNumbers = ! mcuModel.IsIn (PellaNors.MCU300Vdc); // només un MCU 300V no mostra els nombres dels rectificadors i només informa dels que hi ha, per tant no cap
                        McuSupportNiMh = mcuModel.IsIn (PellaNors.MCU0348M4NG, PellaNors.MCU0948M4NG);
                    }
                }
            }
            /// <summary>
            /// These defaults are what an MCU-connected system keeps for any field Init does not
            /// assign. Every other field starts at false or 0.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Options()
            {
                NumberOfDigitalInput = 4;
                NumberOfRelays = 4;
                McuCanManageBoost = true;
                McuManageBattery = true;
                ModeWithMcu = true;
                McuHasAnalogRectifierInfo = true;
                AllowSmartEnergy = true;
                ShowAllRectifersNumbers = true;
            }
        }
        public class BatteryVar
        {

            public float Current;
            public float Power;
            public float Temperature;

            private bool _forceOpenLvd;
            /// <summary>
            /// Holds the cached tick count taken on each write to ForceOpenLvd, so readers can tell
            /// how long ago the force flag was last written.
            /// </summary>
            public int TickLastForceOpen;
            public bool MustOpenLvd;
            public bool MustUnlockLvd;
            /// <summary>
            /// Nothing in this class sets a default, so the value is 0 until another part of the
            /// program assigns it.
            /// </summary>
            public uint NumberOfString;
            public float CurrentString1;
            public float CurrentString2;
            public float CurrentString3;
            public bool ForceOpenLvd
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return _forceOpenLvd;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    // The tick is stamped on every write, even when the value does not change or
                    // is set to false, so it tracks the last write and not the last opening.
                    TickLastForceOpen = CompasStaticVars.CachedTickCount;
                    _forceOpenLvd = value;
                }
            }

            public BatteryCustomStatusCalnora BatteryCustomStatus;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public BatteryVar()
            {
                // Created here so BatteryCustomStatus is never null after construction, unless
                // someone later assigns null to the public field.
                BatteryCustomStatus = new BatteryCustomStatusCalnora();
            }
        }

        public class BatteryCustomStatusCalnora
        {
            /// <summary>
            /// A packed bit word. The low nibble is read for battery 1 and the next nibble for
            /// battery 2. For example, Value 0x21 makes Bat1Disconnected and Bat2PolAlarm true and
            /// the other two properties false.
            /// </summary>
            public uint Value;
            public bool Bat1PolAlarm
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Bit 0x02 is read here, and bit 0x01 is Bat1Disconnected. The same pair
                    // shifted by four (0x20, 0x10) serves battery 2.
                    return (Value & 0x02) != 0;
                }
            }
            public bool Bat2PolAlarm
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return (Value & 0x20) != 0;
                }
            }
            public bool Bat1Disconnected
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return (Value & 0x01) != 0;
                }
            }
            public bool Bat2Disconnected
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return (Value & 0x10) != 0;
                }
            }
        }


        /// <summary>
        /// Each trigger cause is a relay slot with a numeric index. The uint value is cast to int
        /// before it is stored, so a value above int.MaxValue becomes negative in an unchecked
        /// context. Each getter returns the uint that TryGetRelay gives for its index.
        /// </summary>
        private void SetTriggerCauseForPowerAvail(uint val) { TrySetRelay (21, (int)val); }
        private uint GetTriggerCauseForPowerAvail() { return TryGetRelay (22); }
        private void SetTriggerCauseForT1(uint val) { TrySetRelay (22, (int)val); }
        private uint GetTriggerCauseForT1() { return TryGetRelay (23); }
        private void SetTriggerCauseForT2(uint val) { TrySetRelay (23, (int)val); }
        private uint GetTriggerCauseForT2() { return TryGetRelay (24); }
        private void SetTriggerCauseForT3(uint val) { TrySetRelay (24, (int)val); }
        private uint GetTriggerCauseForT3() { return TryGetRelay (25); }
        private void SetTriggerCauseForDigitalInput1(uint val) { TrySetRelay (25, (int)val); }
        private uint GetTriggerCauseForDigitalInput1() { return TryGetRelay (26); }
        private void SetTriggerCauseForDigitalInput2(uint val) { TrySetRelay (26, (int)val); }
        private uint GetTriggerCauseForDigitalInput2() { return TryGetRelay (27); }
        private void SetTriggerCauseForDigitalInput3(uint val) { TrySetRelay (27, (int)val); }
        private uint GetTriggerCauseForDigitalInput3() { return TryGetRelay (28); }
        private void SetTriggerCauseForDigitalInput4(uint val) { TrySetRelay (28, (int)val); }
        private uint GetTriggerCauseForDigitalInput4() { return TryGetRelay (29); }
        private void SetTriggerCauseForLowMainsAlarm(uint val) { TrySetRelay (29, (int)val); }
        private uint GetTriggerCauseForLowMainsAlarm() { return TryGetRelay (30); }
        private void SetTriggerCauseForHighMainsAlarm(uint val) { TrySetRelay (30, (int)val); }
        private uint GetTriggerCauseForHighMainsAlarm() { return TryGetRelay (31); }
        private void SetTriggerCauseForRectifierAlarm(uint val) { TrySetRelay (31, (int)val); }
        private uint GetTriggerCauseForRectifierAlarm() { return TryGetRelay (32); }
        private void SetTriggerCauseForBatConnStatusAlarm(uint val) { TrySetRelay(32, (int)val); }
        private uint GetTriggerCauseForBatConnStatusAlarm() { return 0; }

        /// <summary>
        /// Every command setter ignores its argument, so writing any value sends the command. If
        /// the target element is null, nothing happens. The matching getter always returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandBackToFloat(uint a)
        {
            if (ECO_BackToFloat != null)
            {
                // The command is sent by writing the text "1" to the element, with this proxy's DC
                // system passed along.
                ECO_BackToFloat.SetModbus("1", this.MyDcSystem);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandBackToFloat()
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandBattTest(uint a)
        {
            if (ECO_StartBattTest != null)
            {
                ECO_StartBattTest.SetModbus("1", this.MyDcSystem);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandBattTest()
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandForceBattTest(uint a)
        {
            if (ECO_ForceBattTest != null)
            {
                ECO_ForceBattTest.SetModbus("1", this.MyDcSystem);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandForceBattTest()
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandBoostMode(uint a)
        {
            if (ECO_StartBoostMode != null)
            {
                ECO_StartBoostMode.SetModbus("1", this.MyDcSystem);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandBoostMode()
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandOpenTheLVD(uint a)
        {
            if (ECO_OpenTheLVD != null)
            {
                ECO_OpenTheLVD.SetModbus("1", this.MyDcSystem);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandOpenTheLVD()
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandCloseTheLVD(uint a)
        {
            if (ECO_CloseTheLVD != null)
            {
                ECO_CloseTheLVD.SetModbus("1", this.MyDcSystem);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandCloseTheLVD()
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandResetLastBatTestState(uint a)
        {
            if (ECO_ResetLastBatTestState != null)
            {
                ECO_ResetLastBatTestState.SetModbus("1", this.MyDcSystem);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandResetLastBatTestState()
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandSaveConfigurationInMCU(uint a)
        {
            if (ECO_SaveConfigurationInMCU != null)
            {
                ECO_SaveConfigurationInMCU.SetModbus("1", this.MyDcSystem);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandSaveConfigurationInMCU()
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandResetBatteryEnergyMeter(uint a)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandResetBatteryEnergyMeter()
        {
            return 0;
        }

        /// <summary>
        /// Uses the same element as SetCommandForceBattTest. It writes "String 1" instead of "1",
        /// so the text picks the string to test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandForceBatt1Test (uint a)
        {
            if (ECO_ForceBattTest != null)
            {
                ECO_ForceBattTest.SetModbus("String 1", this.MyDcSystem);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandForceBatt1Test ()
        {
            return 0;
        }
        /// <summary>
        /// Mirrors the string 1 command with the text "String 2" on the same element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommandForceBatt2Test (uint a)
        {
            if (ECO_ForceBattTest != null)
            {
                ECO_ForceBattTest.SetModbus ("String 2", this.MyDcSystem);
            }
        }

        
        //Returns selected IP in Unsigned format
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandResetIpChangedFlg()
        {
            // Nothing is reset here. The method only reads the current address, as an unsigned
            // integer, from the shared network connection.
            return CompasMonitoringGlobals.NetConnection.MyIpUint();
        }

        //Returns the network mask in Unsigned format
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetCommandResetIpTryConnectedFlg()
        {
            // A read only, like the getter above. It takes the mask from the same shared
            // connection.
            return CompasMonitoringGlobals.NetConnection.MyMaskUint();
        }
    }
}
