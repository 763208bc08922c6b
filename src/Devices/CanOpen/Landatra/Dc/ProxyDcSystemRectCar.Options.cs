#region

using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Elements;


using ZalmeMex.Products;
using ZalmeMex.CanOpen.Nodes;
#endregion

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    /// <summary>
    ///     Description résumée de ProxyDcSystemRectCar.
    /// </summary>
    public partial class ProxyDcSystemRectCar
    {
        /// <summary>
        ///     Options sitchable depending on mcu's model
        /// </summary>
        public partial class Options
        {
            /// <summary>
            /// Only set to Sp0123 when the soft specific id is 3 on the 0948M4 family or the 1000W
            /// dip setting. Nothing in Options resets it, so once set it stays set across later
            /// Init calls.
            /// </summary>
            private ESpecificConfig _specificConfig = ESpecificConfig.None;

            /// <summary>
            /// Sp0123 selects a reduced feature set that Init applies last, over the model-based
            /// flags.
            /// </summary>
            public enum ESpecificConfig
            {
                None,
                Sp0123
            }

            /// <summary>
            ///     Has V1 V2 V3 bounds defined depending on mcu's dip switch values
            /// </summary>
            public bool HasV1V2V3;

            /// <summary>
            ///     Has V1 V2 bounds defined depending on mcu's dip switch values
            /// </summary>
            public bool HasV1V2For2BatStrings;

            /// <summary>
            ///     Nombre d'entrées logiques de la MCU
            /// </summary>
            public int NumberOfDigitalInput;

            /// <summary>
            ///     Nombre de relais de la MCU
            /// </summary>
            public int NumberOfRelays;

            /// <summary>
            ///     RectCar supports monitoring more than one string
            ///     Valid for MCU3048 & FullCan
            /// </summary>
            public bool SupportMultipleString;

            /// <summary>
            ///     The can alarm to forbid the boost imax for the lead batteries because of Alkaline Mcu card shunt has a fixed
            ///     range.
            /// </summary>
            public bool ShuntRangeIsConfigurable;

            /// <summary>
            ///     I has an humidity sensor
            /// </summary>
            public bool HumiditySensor;

            /// <summary>
            ///     Supports mcu alarms Vn,Wn,Vw1,Vw2,(Vw3)
            /// </summary>
            public bool MonitorPhases;

            /// <summary>
            ///     Supports mcu alarms VL1,VL2,VL3
            /// </summary>
            public bool MainsHighAlarm;

            /// <summary>
            ///     Pld may be updated
            ///     To read pld version and to update pld
            /// </summary>
            public bool HasPld;

            /// <summary>
            ///     Rectcar may monitor Module V2 Power & SWAC via Can
            /// </summary>
            public bool ModeFullCan;

            /// <summary>
            ///     Mcu may manage boost
            /// </summary>
            public bool McuCanManageBoost;

            /// <summary>
            ///     Mcu has VBat, VBat2, VBat3, Tbat, Ibat, StatBat1, StatBat2,
            /// </summary>
            public bool McuManageBattery;

            /// <summary>
            ///     Mcu to manage 2 batt strings but with 2 LVD on same battery and it is a special configuration
            /// </summary>
            public bool McuManage2BatteryStringWith2LvdsAndOneShunt;

            /// <summary>
            ///     Mode where rectifiers are controlled by a MCU
            /// </summary>
            public bool ModeWithMcu;

            /// <summary>
            ///     Mcu may read ambiant temperature
            /// </summary>
            public bool McuHasAmbientTemperature;

            /// <summary>
            ///     Peut lire et écrire 4ème compteur
            ///     4 éme compteur n'existe que sur Mcu1X6 et Mcu30XX et mcu6004
            /// </summary>
            public bool McuHasCounter4;

            /// <summary>
            ///     YmodMCU sends analog measures about Rectifier numbers 2,3 4 and 5 ?
            /// </summary>
            public bool McuHasAnalogRectifierInfo;

            /// <summary>
            ///     Mcu is on net of smart energy
            /// </summary>
            public bool AllowSmartEnergy;

            /// <summary>
            ///     Mcu manage Rescue Branch
            /// </summary>
            public bool SupportRescueBranch;

            /// <summary>
            /// True by default. Init turns it off only for Mcu300Vdc.
            /// </summary>
            public bool ShowAllRectifiersNumbers;

            /// <summary>
            /// Mcu maanage NiMh
            /// No alarms Vw, no burden and TBatAlarm can subst
            /// </summary>
            public bool McuSupportNiMh;

            /// <summary>
            ///     Fills the options depending on the type of mcu we are working with
            /// </summary>
            /// <param name="mcuModel"></param>
            /// <param name="myNodeMcuMaster"></param>
            public void Init(CompatibleProduct mcuModel, NodeMcu myNodeMcuMaster,
                EMcuDipSwitchConfig mcuModelWithDipSwitchConfig)
            {
                // Without a master node the system runs as full CAN with no MCU: no inputs,
                // relays, boost or battery management. Every other flag keeps its constructor
                // value, so AllowSmartEnergy stays true.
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
                // A null model with a master node skips all model checks and leaves the
                // constructor defaults, including 4 inputs and 4 relays.
                if (mcuModel != null)
                {
                    MonitorPhases = mcuModel.IsIn(
                        CompatibleProducts.Mcu30110M6, CompatibleProducts.Mcu3096, CompatibleProducts.Mcu3048M6,
                        CompatibleProducts.Mcu300Vdc);
                    // The 1000W dip setting enables V1V2V3 even for a model outside this list.
                    HasV1V2V3 = mcuModel.IsIn(
                                CompatibleProducts.Mcu1848M6, CompatibleProducts.Mcu1X6, CompatibleProducts.Mcu30125, CompatibleProducts.Mcu30110M6,
                                CompatibleProducts.Mcu3096, CompatibleProducts.Mcu0024, CompatibleProducts.Mcu0948M4,
                                CompatibleProducts.Mcu0948M4Ng, CompatibleProducts.Mcu0948Dw, CompatibleProducts.Mcu3048M6,
                                CompatibleProducts.Adio12Mcu)
                                || mcuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_1000W; 
                    HasV1V2For2BatStrings = mcuModel.IsIn(CompatibleProducts.Mcu300Vdc);

                    // The 300W dip setting forces 6 inputs for any model. It is tested before the
                    // 1000W branch, so it wins when both could apply.
                    if (mcuModel.IsIn(CompatibleProducts.Mcu0548M4, CompatibleProducts.Mcu0348M4, CompatibleProducts.Mcu0348M4Ng) ||
                        mcuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_300W)
                    {
                        NumberOfDigitalInput = 6;
                    }
                    else
                    {
                        if (mcuModel == CompatibleProducts.Mcu0948M4 || mcuModel == CompatibleProducts.Mcu0948M4Ng || mcuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_1000W)
                        {
                            // Soft specific id 1 gives 11 inputs and 2 gives 6. Id 3 leaves the
                            // count alone here and marks Sp0123, which later sets it to 0. Any
                            // other id gives 4.
                            switch (myNodeMcuMaster.CoConfSoftSpecificId.Value)
                            {
                                case 1:
                                    NumberOfDigitalInput = 11;
                                    break;
                                case 2:
                                    NumberOfDigitalInput = 6;
                                    break;
                                case 3:
                                    _specificConfig = ESpecificConfig.Sp0123;
                                    break;
                                default:
                                    NumberOfDigitalInput = 4;
                                    break;
                            }
                        }
                        else if (
                            mcuModel.IsIn(
                                CompatibleProducts.Mcu30110M6, CompatibleProducts.Mcu3096, CompatibleProducts.Mcu30125, CompatibleProducts.Mcu0024,
                                 CompatibleProducts.Mcu0948Dw,CompatibleProducts.Mcu3048M6, CompatibleProducts.Mcu1X6, CompatibleProducts.Mcu300Vdc))
                        {

                            NumberOfDigitalInput = 8;
                        }
                        else if (mcuModel.IsIn(CompatibleProducts.Adio12Mcu))
                        {
                            NumberOfDigitalInput = 0;
                        }
                    }

                    SupportMultipleString = mcuModel.IsIn(CompatibleProducts.Mcu3048M6, CompatibleProducts.Adio12Mcu, CompatibleProducts.Mcu300Vdc);

                    ShuntRangeIsConfigurable = mcuModel.IsIn(
                        CompatibleProducts.Mcu1848M6, CompatibleProducts.Mcu1X6, CompatibleProducts.Mcu30110M6, CompatibleProducts.Mcu3096, CompatibleProducts.Mcu30125,
                        CompatibleProducts.Mcu0024, CompatibleProducts.Mcu3048M6, CompatibleProducts.Mcu300Vdc);

                    HumiditySensor = mcuModel.IsIn(CompatibleProducts.Mcu0548M4);

                    MainsHighAlarm = mcuModel.IsIn(CompatibleProducts.Mcu30110M6, CompatibleProducts.Mcu3096, CompatibleProducts.Mcu3048M6,CompatibleProducts.Mcu300Vdc);

                    HasPld = mcuModel.IsIn(CompatibleProducts.Mcu3048M6);

                    // Boost, analog rectifier info, smart energy and showing all rectifier numbers
                    // are on for every model except Mcu300Vdc.
                    McuCanManageBoost = !mcuModel.IsIn(CompatibleProducts.Mcu300Vdc);

                    McuManage2BatteryStringWith2LvdsAndOneShunt = mcuModel.IsIn(CompatibleProducts.Mcu300Vdc);

                    ModeFullCan = mcuModel.IsIn(CompatibleProducts.Mcu3048M6, CompatibleProducts.Adio12Mcu, CompatibleProducts.Mcu300Vdc);

                    McuHasAmbientTemperature = mcuModel.IsIn(
                        CompatibleProducts.Mcu1848M6, CompatibleProducts.Mcu1X6, CompatibleProducts.Mcu30125, CompatibleProducts.Mcu30110M6, CompatibleProducts.Mcu3096, CompatibleProducts.Mcu0024,
                        CompatibleProducts.Mcu0948M4, CompatibleProducts.Mcu0948M4Ng, CompatibleProducts.Mcu0348M4, CompatibleProducts.Mcu0348M4Ng,
                        CompatibleProducts.Mcu0X48, CompatibleProducts.Mcu0548M4, CompatibleProducts.Mcu0948Dw, CompatibleProducts.Mcu3048M6,CompatibleProducts.Mcu300Vdc);

                    McuHasCounter4 = mcuModel.IsIn(
                        CompatibleProducts.Mcu1848M6,
                        CompatibleProducts.Mcu1X6, CompatibleProducts.Mcu30125, CompatibleProducts.Mcu30110M6, CompatibleProducts.Mcu3096, CompatibleProducts.Mcu0024,
                        CompatibleProducts.Mcu0948M4, CompatibleProducts.Mcu0548M4, CompatibleProducts.Mcu0948M4Ng, CompatibleProducts.Mcu0348M4,
                        CompatibleProducts.Mcu0348M4Ng,
                        CompatibleProducts.Mcu0X48, CompatibleProducts.Mcu0948Dw, CompatibleProducts.Mcu3048M6);

                    McuHasAnalogRectifierInfo = !mcuModel.IsIn(CompatibleProducts.Mcu300Vdc);

                    AllowSmartEnergy = !mcuModel.IsIn(CompatibleProducts.Mcu300Vdc);

                    SupportRescueBranch = mcuModel.IsIn(CompatibleProducts.Mcu300Vdc);

                    ShowAllRectifiersNumbers = !mcuModel.IsIn(CompatibleProducts.Mcu300Vdc);

                    McuSupportNiMh = mcuModel.IsIn(CompatibleProducts.Mcu0348M4Ng, CompatibleProducts.Mcu0948M4Ng);

                    // This must stay after the model flags so it overrides them. It is also the
                    // only place in Init that changes NumberOfRelays when a master node exists.
                    if (_specificConfig == ESpecificConfig.Sp0123)
                    {
                        NumberOfDigitalInput = 0;
                        McuManageBattery = false;
                        NumberOfRelays = 0;
                        AllowSmartEnergy = false;
                        McuHasCounter4 = false;
                        McuCanManageBoost = false;
                        McuHasAmbientTemperature = false;
                        HasV1V2V3 = false;
                    }

                }
            }

            /// <summary>
            /// Defaults assume a mode with an MCU, 4 inputs and 4 relays. Every other bool stays
            /// false until Init sets it. McuManageBattery is only ever set true here.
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
                ShowAllRectifiersNumbers = true;
            }
        }
    }
}
