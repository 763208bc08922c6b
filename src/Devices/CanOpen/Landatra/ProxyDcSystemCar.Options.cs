/*
 * Holds the feature flags and I/O counts that describe what a DC system's controller supports,
 * plus a decoder for a packed battery status word. The Options constructor sets defaults, and Init
 * then overwrites them based on whether a master MCU node exists and on the MCU model, so Init
 * must run after construction for the flags to match the hardware. Init only writes the fields
 * tied to the branch it takes, so any field it skips keeps its constructor or earlier value.
 * BatteryCustomStatusCalnora reads single bits of its Value word through read-only properties.
 */
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// Capability set for one system; all fields are public and mutable, filled first by the
        /// constructor and then by Init.
        /// </summary>
        public class Options
        {
            public bool HasV1V2V3;
            public bool HasV1V2For2BatStrings;
            public int NumberOfDigitalInput;
            public int NumberOfRelays;
            public bool SupportMultipleString;
            public bool ShuntRangeIsConfigurable;
            public bool AmbientTemperature;
            public bool HumiditySensor;
            public bool MonitorPhases;
            public bool MainsHighAlarm;
            public bool HasPld;
            public bool ModeFullCan;
            public bool McuCanManageBoost;
            public bool McuManageBattery;
            public bool McuManage2BatteryStringWith2LvdsAndOneShunt;
            public bool ModeWithMcu;
            public bool McuHasAmbiantTemperature;
            public bool McuHasHumiditySensor;
            public bool McuHasCounter4;
            public bool McuHasAnalogRectifierInfo;
            public bool AllowSmartEnergy;
            //Allow to manage a low voltage rescue dry contact
            public bool SupportRescueBranch;
            public bool ShowAllRectifersNumbers;
            public bool McuSupportNiMh;
            /// <summary>
            /// Without a master node, the system is treated as CAN-only with no MCU inputs, relays,
            /// boost or battery management, and the method returns early so the model-based flags
            /// keep their earlier values; with a master but a null model, nothing is changed at
            /// all.
            /// </summary>
            public void Init(PellaNor mcuModel, NodeMcu myNodeMcuMaster)
            {
                if (myNodeMcuMaster == null)
                {
                    ModeWithMcu = false;
                    NumberOfDigitalInput = 0;
                    NumberOfRelays = 0;
                    McuCanManageBoost = false;
                    McuManageBattery = false;
                    ModeFullCan = true;
                    return;
                }
                
                if (mcuModel != null)
                {
                    MonitorPhases = mcuModel.IsIn(new[] { PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU3048M6, PellaNors.MCU300Vdc });
                    HasV1V2V3 = mcuModel.IsIn(new[] { PellaNors.MCU1848M6, PellaNors.MCU1X6, PellaNors.MCU30125, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU0024, PellaNors.MCU0948M4, PellaNors.MCU0948M4Ng, PellaNors.MCU0948Dw, PellaNors.MCU3048M6, PellaNors.Adio12Mcu });
                    HasV1V2For2BatStrings = mcuModel.IsIn(new[] { PellaNors.MCU300Vdc });
                    
                    // The digital input count is chosen per model; a model found in none of these
                    // lists keeps its prior count, which is 4 after the constructor.
                    if (mcuModel.IsIn(new[]{PellaNors.MCU0548M4, PellaNors.MCU0348M4, PellaNors.MCU0348M4Ng}))
                    {
                        NumberOfDigitalInput = 6;
                    }
                    else if (mcuModel == PellaNors.MCU0948M4 || mcuModel == PellaNors.MCU0948M4Ng)
                    {
                        // The count also depends on the master's specific id, which is read here
                        // without a null check: for MCU0948M4, id 1 gives 11 inputs, id 2 gives 6,
                        // and any other value such as 0 gives 4.
                        switch (myNodeMcuMaster.CoConfSoftSpecificId.Value)
                        {
                            case 2:
                                NumberOfDigitalInput = 6;
                                break;
                            case 1:
                                NumberOfDigitalInput = 11;
                                break;
                            default:
                                NumberOfDigitalInput = 4;
                                break;
                        }
                    }
                    else if (mcuModel.IsIn(new[]{PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU30125, PellaNors.MCU0024, PellaNors.MCU0948Dw, PellaNors.MCU3048M6, PellaNors.MCU1X6, PellaNors.MCU300Vdc}))
                    {
                        NumberOfDigitalInput = 8;
                    }
                    else if (mcuModel.IsIn(new[]{PellaNors.Adio12Mcu}))
                    {
                        NumberOfDigitalInput = 0;
                    }

                    SupportMultipleString = mcuModel.IsIn(new[] { PellaNors.MCU3048M6,PellaNors.Adio12Mcu,PellaNors.MCU300Vdc });
                    ShuntRangeIsConfigurable = mcuModel.IsIn(new[] { PellaNors.MCU1848M6, PellaNors.MCU1X6, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU30125, PellaNors.MCU0024, PellaNors.MCU3048M6, PellaNors.MCU300Vdc });
                    AmbientTemperature = mcuModel.IsIn(new[] { PellaNors.MCU1848M6, PellaNors.MCU1X6, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU30125, PellaNors.MCU0024, PellaNors.MCU0948M4, PellaNors.MCU0948M4Ng, PellaNors.MCU0548M4, PellaNors.MCU0348M4, PellaNors.MCU0348M4Ng, PellaNors.MCU0948Dw, PellaNors.MCU3048M6, PellaNors.MCU300Vdc });
                    HumiditySensor = mcuModel.IsIn(new[] { PellaNors.MCU0548M4 });
                    MainsHighAlarm = mcuModel.IsIn(new[] { PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU3048M6, PellaNors.MCU300Vdc });
                    
                    HasPld = mcuModel.IsIn(new[] { PellaNors.MCU3048M6 });

                    // MCU300Vdc is the one model here that turns off boost management, analog
                    // rectifier info, smart energy and showing every rectifier number, while
                    // turning on the rescue branch and the two-string, two-LVD, one-shunt layout.
                    McuCanManageBoost = !mcuModel.IsIn(new[] { PellaNors.MCU300Vdc });
                    McuManage2BatteryStringWith2LvdsAndOneShunt = mcuModel.IsIn(new[] { PellaNors.MCU300Vdc });
                    
                    // Only these three models get true; any other model gets false, even if an
                    // earlier Init call had set it to true.
                    ModeFullCan = mcuModel.IsIn(new[] { PellaNors.MCU3048M6, PellaNors.Adio12Mcu,PellaNors.MCU300Vdc });
                    
                    McuHasAmbiantTemperature = mcuModel.IsIn(new []{PellaNors.MCU1848M6, PellaNors.MCU1X6, PellaNors.MCU30125, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU0024, PellaNors.MCU0948M4, PellaNors.MCU0948M4Ng, PellaNors.MCU0348M4, PellaNors.MCU0348M4Ng, PellaNors.MCU0548M4, PellaNors.MCU0948Dw, PellaNors.MCU3048M6, PellaNors.MCU300Vdc });
                    McuHasCounter4 = mcuModel.IsIn(new[]{PellaNors.MCU1848M6, PellaNors.MCU1X6, PellaNors.MCU30125, PellaNors.MCU30110M6, PellaNors.MCU3096, PellaNors.MCU0024, PellaNors.MCU0948M4, PellaNors.MCU0548M4, PellaNors.MCU0948M4Ng,PellaNors.MCU0348M4, PellaNors.MCU0348M4Ng, PellaNors.MCU0948Dw, PellaNors.MCU3048M6});
                    McuHasAnalogRectifierInfo = !mcuModel.IsIn(new []{PellaNors.MCU300Vdc});
                    AllowSmartEnergy = !mcuModel.IsIn(new[] { PellaNors.MCU300Vdc });
                    SupportRescueBranch = mcuModel.IsIn(new [] { PellaNors.MCU300Vdc });
                    ShowAllRectifersNumbers = !mcuModel.IsIn(new[] { PellaNors.MCU300Vdc });
                    McuSupportNiMh = mcuModel.IsIn(new[] { PellaNors.MCU0348M4Ng, PellaNors.MCU0948M4Ng});
                }
                
            }

            /// <summary>
            /// Defaults assume an MCU with 4 inputs and 4 relays and all MCU features on;
            /// NumberOfRelays stays at 4 unless Init finds no master node.
            /// </summary>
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
        
        /// <summary>
        /// Decodes a 32-bit battery status word: bits 0 and 1 describe battery 1, and bits 4 and 5
        /// describe battery 2.
        /// </summary>
        public class BatteryCustomStatusCalnora
        {
            /// <summary>
            /// Raw word set by the caller; each property re-reads it on every access, so the
            /// properties follow later changes without any refresh.
            /// </summary>
            public uint Value;

            /// <summary>
            /// Example: Value 0x21 sets bit 5 and bit 0, so Bat2PolAlarm and Bat1Disconnected are
            /// true while Bat1PolAlarm and Bat2Disconnected are false.
            /// </summary>
            public bool Bat1PolAlarm
            {
                get { return (Value & 0x00000002) > 0; }
            }

            public bool Bat2PolAlarm
            {
                get { return (Value & 0x00000020) > 0; }
            }

            public bool Bat1Disconnected
            {
                get { return (Value & 0x00000001) > 0; }
            }

            public bool Bat2Disconnected
            {
                get { return (Value & 0x00000010) > 0; }
            }
        }
    }
}
