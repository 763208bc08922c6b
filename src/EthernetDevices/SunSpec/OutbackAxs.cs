/*
 * Adapts a Modbus SunSpec device to the equipment model. RefreshSlow links each discovered block
 * to a typed field. Depending on which blocks are present, it then registers either an inverter
 * set or a solar charge-controller set of description, data and alarm elements on the attached
 * equipment. Elements are given methods of this class as delegates, so derived figures, status
 * texts and alarm states are read from the linked blocks whenever those delegates are invoked.
 * Warning and error alarms go through FxWarningFlag and FxErrorFlag, each of which tests one bit
 * of a 16-bit flag word. The value delegates read block fields without a null check, so linking
 * must come before any of them runs.
 */
namespace ZalmeMex.EthernetDevices.SunSpec
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Net.NetworkInformation;

    using ZalmeMex.Inventory;
    using ZalmeMex.Elements;
    using ZalmeMex.Equipments;
    using ZalmeMex.Strings;
    using ZalmeMex.Entry;

    using ZalmeMex.EthernetDevices;

    using ZalmeMex.EthernetDevices.SunSpec.Blocks;

    // Invert + ChargeCtrl + System Control

    /// <summary>
    /// Each Object represents a physical Device
    /// </summary>
    public class OutbackAxs : ModbusSunSpecDevice
    {
        /// <summary>
        /// Typed references to the discovered blocks, filled by TryToLinkBlocks from the base
        /// Blocks list. Each stays null until a block of that type is found, and nothing here
        /// resets one to null.
        /// </summary>
        public BlockCommon                                BCommon;
        /// <summary>
        /// Besides holding the Outback block, this field acts as the link marker: RefreshSlow
        /// relinks only while it is still null.
        /// </summary>
        public BlockOutback                               BOutback;
        public BlockOutbackFxInverter                     BOutbackFxInverter;
        public BlockOutbackFxInverterConfiguration        BOutbackFxInverterConfiguration;
        /// <summary>
        /// Source of DC input current and DC power. It is required, with the common, Outback and FX
        /// inverter blocks, before the inverter element set is created.
        /// </summary>
        public BlockSinglePhaseInverter                   BSinglePhaseInverter;
        /// <summary>
        /// Read by ControlStatus and ControlStatusObject, but not part of either presence check in
        /// RefreshSlow.
        /// </summary>
        public BlockSysControl                            BSysControl;

        /// <summary>
        /// Together with BOutbackFMChargeController, this block selects the solar charge-controller
        /// element set, and its array voltage and watts are the live values that set shows.
        /// </summary>
        public BlockBasicChargeController                 BBasicChargeController;
        /// <summary>
        /// Only checked for presence in RefreshSlow; none of its values are bound to elements here.
        /// </summary>
        public BlockOutbackFMChargeController             BOutbackFMChargeController;

        // SunSpec Model 103
        // Phases = PHASEA

        // These Blocks will be discovered
        //  Block  1 common(L = 66) - this block contains manufacturer information

        //  Block  2 OutBackSunSpecConfig(L = 44) - this block contains product information for the Outback module
        //  Block  3
        //      103 float single phase inverter(L = 50) - this block contains the AC power, voltage, frequency, current
        //  Block  7
        //      64110 OutBack_FM_AGS(L = 96) - this block contains information about AGS setting ( this block only exists when the GS function is enabled)
        //  Block  1106
        //      64120 OutBack_FX_Config(L = 56) - this block contains information about the state of the inverter
        //  Block  1168
        //      802 OutBackFxInverter(L = 70) - this block contains information about the state of the inverter and the AC loads and source
        //  Block  1244
        //      704 OutBackFmChargeController(L = 45)
        //  Block  1295
        //      160 multiple MPPT(L = 74)
        //  Block  1375 
        //      101 integer single phase inverter(L = 50) - this block contains the AC power, voltage, frequency, current
        //  Block  1433
        //      64000 OutBack_Control_CFG(L = 100) - this block contains the system control configuration settings
        //  Block  1541
        //      64521 OutBack_Sys_Control(L = 80) - this block contains the system control settings
        //  Block  1629 - end - of - map(L = 0)

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceInfoEthModbus">a DeviceInfo rich description.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public OutbackAxs(DeviceInfoEthModbus deviceInfoEthModbus)
            : base(deviceInfoEthModbus)
        {
        }

        /// <summary>
        /// RefreshSlow
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void RefreshSlow()
        {
            // Linking and element creation run only once the device reports IsOk and an equipment
            // is attached.
            if (IsOk)
            {
                // A null BOutback means linking has not yet found an Outback block. Once it has,
                // later calls skip this branch, so elements are registered a single time.
                if ( (EquipmentSimpleLink!= null)
                    &&
                     (BOutback == null) )
                {
                    // While no Outback block is in the list, this relinks on every slow refresh
                    // until one appears.
                    TryToLinkBlocks();
                    // The inverter test comes first, so a device that has both the FX inverter
                    // blocks and the charge-controller blocks gets only the inverter elements. If
                    // the Outback block links but neither set is complete, no elements are
                    // created, and since BOutback is now set, no later call tries again.
                    if ( (BCommon != null) && (BOutback != null) && (BOutbackFxInverter != null) && (BSinglePhaseInverter != null))
                    {
                        // this is an inverter description
                        InitElementsInverterSystem(EquipmentSimpleLink);
                    }
                    else if ( (BCommon != null) && (BOutback != null) && (BBasicChargeController != null) && (BOutbackFMChargeController != null ))
                    {
                        // this is a solar system 
                        InitElementSolarSys(EquipmentSimpleLink);
                    }
                }
            }
        }

        /// <summary>
        /// Links the discovered blocks to their fields
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TryToLinkBlocks()
        {
            // Walks every discovered block and stores it in the field of its type; when two blocks
            // share a type, the later one in the list wins. The else-if chain puts a block into at
            // most one field, the first whose type test it passes, which matters if one block
            // class derives from another.
            foreach (Block b in Blocks)
            {
                if (b is BlockCommon)
                {
                    BCommon = b as BlockCommon;
                }
                else if (b is BlockOutback)
                {
                    BOutback = b as BlockOutback;
                }
                else if (b is BlockOutbackFxInverter)
                {
                    BOutbackFxInverter = b as BlockOutbackFxInverter;
                }
                else if (b is BlockOutbackFxInverterConfiguration)
                {
                    BOutbackFxInverterConfiguration = b as BlockOutbackFxInverterConfiguration;
                }
                else if (b is BlockSinglePhaseInverter)
                {
                    BSinglePhaseInverter = b as BlockSinglePhaseInverter;
                }
                else if (b is BlockSysControl)
                {
                    BSysControl = b as BlockSysControl;
                }
                else if (b is BlockBasicChargeController)
                {
                    BBasicChargeController = b as BlockBasicChargeController;
                }
                else if (b is BlockOutbackFMChargeController)
                {
                    BOutbackFMChargeController = b as BlockOutbackFMChargeController;
                }

            }
        }

        /// <summary>
        /// InitElementSolarSys
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitElementSolarSys(Equipment equ)
        {
            //  equipment, elementIndex, caption, family, description, data, meaning, power, isSecondLevel, optionalLabel = null

            new ElementDescription(equ, 11, CStr.Invert.AxsSerialNumber , CStr.Gen.AssetInfo, null,
                             BCommon.C_SerialNumber, "AXS Serial Number");
            // Descriptions 11 to 13 carry the same identifiers with the same indices as in the
            // inverter set, so both layouts expose serial, revision and MAC at the same positions.
            new ElementDescription(equ, 12, CStr.Invert.AxsSoftwareRevision, CStr.Gen.AssetInfo, null,
                             BCommon.C_Version, "AXS Software Revision");
            new ElementDescription(equ, 13, CStr.Invert.AxsMacAddress, CStr.Gen.AssetInfo, null,
                             BOutback.OutBack_MAC_Address, "AXS Ethernet MAC Address");

            // Array voltage is bound straight to the basic charge-controller register and recorded
            // by default.
            new ElementData(equ, 21, CStr.Solar.ArrayVoltage, CStr.Solar.Array, null, SomeEnum.Unit.Volt,
                   BBasicChargeController.CC_Array_Voltage , RecordMode.EnabledByDefault, "Array Voltage");
            // Output power here is the controller's own watts register, unlike the inverter set,
            // where output power is computed from current and voltage.
            new ElementData(equ, 31, CStr.Rect.OutputPower, CStr.Conv.Converter, null, SomeEnum.Unit.Watt,
                            BBasicChargeController.CC_Watts, RecordMode.EnabledByDefault, "Output Power");
        }

        /// <summary>
        /// InitElementsInverterSystem
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitElementsInverterSystem(Equipment equ)
        {
            //  equipment, elementIndex, caption, family, description, data, meaning, power, isSecondLevel, optionalLabel = null

            new ElementDescription(equ, 11, CStr.Invert.AxsSerialNumber , CStr.Gen.AssetInfo, null, 
                             BCommon.C_SerialNumber, "AXS Serial Number");
            // Same asset-info descriptions as the solar set, followed by description 21 for the FX
            // firmware version.
            new ElementDescription(equ, 12, CStr.Invert.AxsSoftwareRevision, CStr.Gen.AssetInfo, null, 
                             BCommon.C_Version, "AXS Software Revision");
            new ElementDescription(equ, 13, CStr.Invert.AxsMacAddress, CStr.Gen.AssetInfo, null, 
                             BOutback.OutBack_MAC_Address, "AXS Ethernet MAC Address");
            // FirmwareRevision is passed as a method, so BOutbackFxInverterConfiguration is read
            // each time the element invokes it.
            new ElementDescription(equ, 21, CStr.Invert.GtiSoftwareRevision, CStr.Gen.AssetInfo, null, 
                     FirmwareRevision, null, "GTI Software Revision");


            // Data indices reuse numbers already taken by descriptions (11 and 21 appear in both),
            // so each element kind keeps its own index space. Status elements take two delegates,
            // one for display text and one for the raw value, and these three are not recorded by
            // default.
            ElementData eOpMode = new ElementData(equ, 11, CStr.Invert.InverterMode, CStr.Invert.Inverter, null, SomeEnum.Unit.None, 
                    OpMode, OpModeObject, RecordMode.DisabledByDefault, "Operating Status");

            new ElementData(equ, 12, CStr.Invert.SellStatus, CStr.Invert.Inverter, null, SomeEnum.Unit.None,
                         FX_Sell_Status, FX_Sell_StatusObject, RecordMode.DisabledByDefault, "Sell Status");

            new ElementData(equ, 13, CStr.Invert.ControlStatus, CStr.Invert.Inverter, null, SomeEnum.Unit.None,
                ControlStatus, ControlStatusObject, RecordMode.DisabledByDefault, "Control Status");

            // Data indices are grouped by tens: 2x for AC output, 3x for AC input, 4x for DC input
            // and 5x for temperatures. Register fields are bound directly, while derived values go
            // through the delegate pairs further down.
            new ElementData(equ, 21, CStr.Rect.OutputVoltage , CStr.Invert.ACOutput, null, SomeEnum.Unit.Volt,
                            BOutbackFxInverter.FX_AC_Output_Voltage, RecordMode.EnabledByDefault, "AC Output Voltage");
            new ElementData(equ, 22, CStr.Rect.OutputCurrent, CStr.Invert.ACOutput, null, SomeEnum.Unit.Ampere,
                            BOutbackFxInverter.FX_Inverter_Output_Current, RecordMode.EnabledByDefault, "AC Output Current");
            new ElementData(equ, 23, CStr.Invert.OutputTruePower, CStr.Invert.ACOutput, null, SomeEnum.Unit.Watt,
                            TruePowerOut , TruePowerOutObject, RecordMode.EnabledByDefault, "AC Output Current");
            new ElementData(equ, 31, CStr.Rect.InputVoltage , CStr.Invert.ACInput, null, SomeEnum.Unit.Volt,
                            BOutbackFxInverter.FX_AC_Input_Voltage , RecordMode.EnabledByDefault, "AC Input Voltage");
            // Grid current is the sum of charger and buy currents, computed by BuyCurrentFromGrid;
            // both parts are also listed on their own as 34 and 35.
            new ElementData(equ, 32, CStr.Invert.InputCurrentFromTheGrid, CStr.Invert.ACInput, null,
                SomeEnum.Unit.Ampere, BuyCurrentFromGrid, BuyCurrentFromGridObject, RecordMode.EnabledByDefault, "Input Current From TheGrid : Charge+Buy");
            new ElementData(equ, 33, CStr.Invert.InputFrequency , CStr.Invert.ACInput, null, SomeEnum.Unit.Hertz,
                            BOutbackFxInverter.FX_AC_Input_Frequency, RecordMode.EnabledByDefault, "Input Frequency");
            new ElementData(equ, 34, CStr.Invert.InverterChargerCurrent, CStr.Invert.ACInput, null, SomeEnum.Unit.Ampere,
                            BOutbackFxInverter.FX_Inverter_Charge_Current, RecordMode.EnabledByDefault, "Inverter Charger Current");
            new ElementData(equ, 35, CStr.Invert.InverterBuyCurrent, CStr.Invert.ACInput, null, SomeEnum.Unit.Ampere,
                            BOutbackFxInverter.FX_Inverter_Buy_Current, RecordMode.EnabledByDefault, "Inverter Buy Current");
            new ElementData(equ, 36, CStr.Invert.InverterSellCurrent, CStr.Invert.ACInput, null, SomeEnum.Unit.Ampere,
                            BOutbackFxInverter.FX_Inverter_Sell_Current, RecordMode.EnabledByDefault, "Inverter Sell Current");

            // DC input current and power come from the single-phase inverter block, while battery
            // voltage comes from the FX inverter block.
            new ElementData(equ, 41, CStr.Invert.InputCurrent, CStr.Invert.DCInput, null, SomeEnum.Unit.Ampere,
                            BSinglePhaseInverter.I_DC_Current, RecordMode.EnabledByDefault, "Input Current");
            new ElementData(equ, 42, CStr.Invert.InputPower, CStr.Invert.DCInput, null, SomeEnum.Unit.Watt,
                            TruePowerIn, TruePowerInObject, RecordMode.EnabledByDefault, "Input Power");
            new ElementData(equ, 43, CStr.Invert.BatteryVoltage, CStr.Invert.DCInput, null, SomeEnum.Unit.Volt,
                            BOutbackFxInverter.FX_Battery_Voltage, RecordMode.EnabledByDefault, "The Battery Voltage");

            // Battery and ambient temperatures come from the Outback block, whereas 53 to 56 come
            // from the FX inverter block and are not recorded by default.
            new ElementData(equ, 51, CStr.DcSyst.BatteryTemperature, CStr.Sensact.Temperature, null, SomeEnum.Unit.DegreeCelcius,
                            BOutback.OutBack_Temp_Batt, RecordMode.EnabledByDefault, "Battery Temperature");
            new ElementData(equ, 52, CStr.Sensact.AmbiantTemperature, CStr.Sensact.Temperature, null, SomeEnum.Unit.DegreeCelcius,
                            BOutback.OutBack_Temp_Ambient, RecordMode.EnabledByDefault, "Ambiant Temperature");
            new ElementData(equ, 53, CStr.Invert.TemperatureCompensatedTargetBatteryVoltage, CStr.Sensact.Temperature, null, SomeEnum.Unit.DegreeCelcius,
                            BOutbackFxInverter.FX_Temp_Comp_Target_Voltage, RecordMode.DisabledByDefault, "Temperature Compensated Target Battery Voltage");
            new ElementData(equ, 54, CStr.Invert.TransformerTemperature, CStr.Sensact.Temperature, null, SomeEnum.Unit.DegreeCelcius,
                            BOutbackFxInverter.FX_Transformer_Temp, RecordMode.DisabledByDefault, "Transformer Temperature");
            new ElementData(equ, 55, CStr.Invert.CapacitorTemperature, CStr.Sensact.Temperature, null, SomeEnum.Unit.DegreeCelcius,
                            BOutbackFxInverter.FX_Capacitor_Temp, RecordMode.DisabledByDefault, "Capacitor Temperature");
            new ElementData(equ, 56, CStr.Invert.FetTemperature, CStr.Sensact.Temperature, null, SomeEnum.Unit.DegreeCelcius,
                            BOutbackFxInverter.FX_FET_Temp, RecordMode.DisabledByDefault, "FET Temperature");

            // Alarm indices 11 to 18 map in order to warning bits 0 to 7 through the wrappers
            // below, all at minor severity.
            new ElementAlarm(equ, 11, CStr.Invert.AcInputFrequencyTooHigh, CStr.Invert.GTIWarnings, SomeEnum.SeverityType.Minor, 0,
                AC_Input_Frequency_Too_High, "");
            new ElementAlarm(equ, 12, CStr.Invert.AcInputFrequencyTooLow, CStr.Invert.GTIWarnings, SomeEnum.SeverityType.Minor, 0,
                AC_Input_Frequency_Too_Low, "");
            new ElementAlarm(equ, 13, CStr.Invert.AcInputVoltageTooLow, CStr.Invert.GTIWarnings, SomeEnum.SeverityType.Minor, 0,
                AC_Input_Voltage_Too_Low, "");
            new ElementAlarm(equ, 14, CStr.Invert.AcInputVoltageTooHigh, CStr.Invert.GTIWarnings, SomeEnum.SeverityType.Minor, 0,
                AC_Input_Voltage_Too_High, "");
            new ElementAlarm(equ, 15, CStr.Invert.AcInputCurrentExceedsMax, CStr.Invert.GTIWarnings, SomeEnum.SeverityType.Minor, 0,
                AC_Input_Current_Exceeds_Max, "");
            new ElementAlarm(equ, 16, CStr.Invert.TemperatureSensorBad, CStr.Invert.GTIWarnings, SomeEnum.SeverityType.Minor, 0,
                Temperature_Sensor_Bad, "");
            new ElementAlarm(equ, 17, CStr.Gen.CommunicationError, CStr.Invert.GTIWarnings, SomeEnum.SeverityType.Minor, 0,
                Communication_Error, "");
            new ElementAlarm(equ, 18, CStr.Invert.CoolingFanFault, CStr.Invert.GTIWarnings, SomeEnum.SeverityType.Minor, 0,
                Cooling_Fan_Fault, "");

            // Alarm indices 31 to 38 map in order to error bits 0 to 7, all at major severity.
            new ElementAlarm(equ, 31, CStr.Invert.LowACOutputvoltage, CStr.Invert.GTIErrors, SomeEnum.SeverityType.Major, 0,
                Low_AC_Output_Voltage, "");
            new ElementAlarm(equ, 32, CStr.Invert.StackingError, CStr.Invert.GTIErrors, SomeEnum.SeverityType.Major, 0,
                Stacking_Error, "");
            new ElementAlarm(equ, 33, CStr.Invert.OverTemperatureError, CStr.Invert.GTIErrors, SomeEnum.SeverityType.Major, 0,
                Over_Temperature_Error, "");
            new ElementAlarm(equ, 34, CStr.Invert.LowBatteryVoltage, CStr.Invert.GTIErrors, SomeEnum.SeverityType.Major, 0,
                Low_Battery_Voltage, "");
            new ElementAlarm(equ, 35, CStr.Invert.PhaseLoss, CStr.Invert.GTIErrors, SomeEnum.SeverityType.Major, 0,
                Phase_Loss, "");
            new ElementAlarm(equ, 36, CStr.Invert.HighBatteryVoltage, CStr.Invert.GTIErrors, SomeEnum.SeverityType.Major, 0,
                High_Battery_Voltage, "");
            new ElementAlarm(equ, 37, CStr.Invert.ACOutputShorted, CStr.Invert.GTIErrors, SomeEnum.SeverityType.Major, 0,
                AC_Output_Shorted, "");
            new ElementAlarm(equ, 38, CStr.Invert.ACBackfeed, CStr.Invert.GTIErrors, SomeEnum.SeverityType.Major, 0,
                AC_Backfeed, "");

        }

        /// <summary>
        /// Bit 0 True Alert AC input frequency too high
        /// Bit 1 True Alert AC input frequency too low
        /// Bit 2 True Alert AC input voltage too low
        /// Bit 3 True Alert AC input voltage too high
        /// Bit 4 True Alert AC input current exceeds 8 kW
        /// Bit 5 True Temperature sensor bad
        /// Bit 6 True Communication error
        /// Bit 7 True Cooling fan fault
        /// Bit 8-15 Reserved </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool FxWarningFlag(int id) // 1..8
        {
           // With no FX inverter block linked, every warning reads as inactive instead of
           // throwing.
           if (BOutbackFxInverter == null)
           {
               return false;
           }

           // Subtraction binds tighter than shift, so the mask is 1 << (id - 1): id 3 gives mask
           // 4, and a flag word of 0x0005 ANDed with 4 is nonzero, so that warning is active. The
           // int shift count is taken modulo 32, so id 0 tests bit 31, and ids 17 to 32 test bits
           // a 16-bit value never has; all of these return false.
           if ((BOutbackFxInverter.FX_Warning_Flags.AsUInt16 & (int)(1 << id-1)) != 0)
           {
               return true;
           }
           return false;
        }

        /// <summary>
        /// Bit 0 True Error Low AC output voltage
        /// Bit 1 True Error Stacking error
        /// Bit 2 True Error FET temperature too high
        /// Bit 3 True Error Low battery voltage
        /// Bit 4 True Error Phase loss
        /// Bit 5 True Error High battery voltage
        /// Bit 6 True Error AC output shorted
        /// Bit 7 True Error Backfeed
        /// Bit 8-15 Reserved</summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool FxErrorFlag(int id) // 1..8
        {
            // Same null handling as FxWarningFlag, applied to the error flag word.
            if (BOutbackFxInverter == null)
            {
                return false;
            }

            // Same 1-based mapping: id 8 tests mask 0x80, and a flag word of 0x0041 makes ids 1
            // and 7 return true.
            if ((BOutbackFxInverter.FX_Error_Flags.AsUInt16 & (int)(1 << id-1)) != 0)
            {
                return true;
            }
            return false;
        }


        #region Tests

        /// <summary>
        /// Console check of block discovery for one device. No equipment is attached, so
        /// RefreshSlow would create no elements for this object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Testjp()
        {
            string ipnum = "203.0.113.70";
            // 502 is the standard Modbus TCP port.
            ushort port = 502;
            uint index = 1; // not important

            // The device info carries only index, address and port, and no equipment link is set
            // afterwards.
            OutbackAxs OutbackAxs = new OutbackAxs(new DeviceInfoEthModbus() { Index = index, IpAddress = ipnum, Port = port });

            OutbackAxs.RefreshBlocks();
            OutbackAxs.DislplayBlocksInConsole();

            return;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the FX firmware version as major.mid.minor from three configuration registers; if
        /// they read 1, 6 and 2, the text is "1.6.2". There is no null check, so the configuration
        /// block must be linked before the element calls this.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string FirmwareRevision()
        {
            string t = BOutbackFxInverterConfiguration.FXconfig_Major_firmware_number.GetString() + "." +
                       BOutbackFxInverterConfiguration.FXconfig_Mid_firmware_number.GetString() + "." +
                BOutbackFxInverterConfiguration.FXconfig_Minor_firmware_number.GetString();           
            return t;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string OpMode()
        {
            // The mode register is read as an unsigned 16-bit code, so only non-negative codes
            // reach the cases.
            switch (BOutbackFxInverter.FX_Inverter_Operating_Mode.AsUInt16)
            {
                // Codes 0 to 10 and 14 have labels, so, for example, 9 yields "Selling".
                case 0: return "Off";
                case 1: return "Searching";
                case 2: return "Inverting";
                case 3: return "Charging";
                case 4: return "Silent";
                case 5: return "Float";
                case 6: return "EQ";
                case 7: return "Charger Off";
                case 8: return "Support";
                case 9: return "Selling";
                case 10: return "Pass Through";
                case 14: return "Offsetting";
            }
            // Codes 11 to 13, and any code above 14, fall through to this text.
            return "Unknown State";
        }

        /// <summary>
        /// Numeric partner of OpMode: returns the raw code boxed as an object, so the element holds
        /// both the label and the number.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Object OpModeObject()
        {
            return BOutbackFxInverter.FX_Inverter_Operating_Mode.AsUInt16;
        }


        /// <summary>
        /// Sell status is shown only as its decimal code, formatted with the invariant culture, so
        /// a code of 3 becomes "3" on any machine.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string FX_Sell_Status()
        {
            UInt16 S =  BOutbackFxInverter.FX_Sell_Status.AsUInt16;

            return  BOutbackFxInverter.FX_Sell_Status.AsUInt16.ToString(CultureInfo.InvariantCulture);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Object FX_Sell_StatusObject()
        {
            // Raw sell status code as a boxed number, the numeric partner of FX_Sell_Status.
            return BOutbackFxInverter.FX_Sell_Status.AsUInt16;
        }

        /// <summary>
        /// Control status from the system-control block, shown as its plain decimal code in the
        /// same way as FX_Sell_Status. BSysControl must be linked before this runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ControlStatus()
        {
            UInt16 CS =  BSysControl.OB_Control_Status.AsUInt16;

            return  BSysControl.OB_Control_Status.AsUInt16.ToString(CultureInfo.InvariantCulture);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Object ControlStatusObject()
        {
            // Raw control status code for numeric use.
            return BSysControl.OB_Control_Status.AsUInt16;
        }

        /// <summary>
        /// Output power is scaled output current times scaled AC output voltage: 12.5 A at 240 V
        /// gives 3000, shown as "3000.00". The "F2" format has no culture argument, so it uses the
        /// current culture's decimal separator.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string TruePowerOut()
        {
            return  (BOutbackFxInverter.FX_Inverter_Output_Current.AsFloatWithScale *
                  BOutbackFxInverter.FX_AC_Output_Voltage.AsFloatWithScale).ToString("F2");
        }

        /// <summary>
        /// Same product as TruePowerOut, returned unformatted as a number.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Object TruePowerOutObject()
        {
            return BOutbackFxInverter.FX_Inverter_Output_Current.AsFloatWithScale * 
                BOutbackFxInverter.FX_AC_Output_Voltage.AsFloatWithScale;
        }

        /// <summary>
        /// Grid current is charger current plus buy current; 4.2 A plus 10.5 A gives 14.7, shown as
        /// "14.70".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string BuyCurrentFromGrid()
        {
            return (BOutbackFxInverter.FX_Inverter_Charge_Current.AsFloatWithScale +
                  BOutbackFxInverter.FX_Inverter_Buy_Current.AsFloatWithScale).ToString("F2");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Object BuyCurrentFromGridObject()
        {
            // Same sum as BuyCurrentFromGrid, returned as a number.
            return BOutbackFxInverter.FX_Inverter_Charge_Current.AsFloatWithScale +
                BOutbackFxInverter.FX_Inverter_Buy_Current.AsFloatWithScale;
        }

        /// <summary>
        /// The text comes from the DC power register's own GetString, while TruePowerInObject
        /// returns its scaled value, so the two read the same register through different paths.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string TruePowerIn()
        {
            return   BSinglePhaseInverter.I_DC_Power.GetString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Object TruePowerInObject()
        {
            // Scaled DC input power as a number for the element's numeric value.
            return  BSinglePhaseInverter.I_DC_Power.AsFloatWithScale;
        }

        /// <summary>
        /// Each wrapper binds one alarm element to one flag bit; the argument is 1-based, so 1 here
        /// tests bit 0 of the warning word.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AC_Input_Frequency_Too_High()
        {
            return FxWarningFlag(1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AC_Input_Frequency_Too_Low()
        {
            return FxWarningFlag(2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AC_Input_Voltage_Too_Low()
        {
            return FxWarningFlag(3);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AC_Input_Voltage_Too_High()
        {
            return FxWarningFlag(4);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AC_Input_Current_Exceeds_Max()
        {
            return FxWarningFlag(5);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Temperature_Sensor_Bad()
        {
            return FxWarningFlag(6);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Communication_Error()
        {
            return FxWarningFlag(7);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Cooling_Fan_Fault()
        {
            // 8 tests bit 7, the highest warning bit bound; bits 8 to 15 feed no alarm.
            return FxWarningFlag(8);
        }
        /// <summary>
        /// Error wrappers follow the same 1-based scheme over the error word, so 1 tests bit 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Low_AC_Output_Voltage()
        {
            return FxErrorFlag(1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Stacking_Error()
        {
            return FxErrorFlag(2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Over_Temperature_Error()
        {
            // Argument 3 tests bit 2 of the error word.
            return FxErrorFlag(3);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Low_Battery_Voltage()
        {
            return FxErrorFlag(4);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Phase_Loss()
        {
            return FxErrorFlag(5);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool High_Battery_Voltage()
        {
            return FxErrorFlag(6);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AC_Output_Shorted()
        {
            return FxErrorFlag(7);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AC_Backfeed()
        {
            // Argument 8 tests bit 7, the highest error bit bound to an alarm.
            return FxErrorFlag(8);
        }

        #endregion
    }
}
