/*
 * Describes a SunSpec basic charge controller model as 25 read-only 16-bit registers at positions
 * 0 to 24, from the model id and length through battery and array readings to daily and lifetime
 * totals. The constructor builds every field, links each measured value to the signed scale factor
 * register of its quantity, and records one sub block covering all 25 positions. The nested
 * collection then publishes 22 of these fields as elements, leaving out the id, length and port
 * number, and turns on records for eight of them.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.EthernetDevices.SunSpec;
using ZalmeMex.EthernetDevices.SunSpec.DataTypes;
using ZalmeMex.Collections;

namespace ZalmeMex.EthernetDevices.SunSpec.Blocks
{
    public partial class BlockBasicChargeController : BlockStd
    {
        /// <summary>
        /// Positions 0 and 1 hold the model id and its length; neither gets a scale factor or an
        /// element.
        /// </summary>
        public SsUint16 CC_SunSpec_DID;
        public SsUint16 CC_SunSpec_Length;
        public SsUint16 CC_port_number;
        /// <summary>
        /// Scale factors are signed: under SunSpec each is a power-of-ten exponent applied to the
        /// fields that point to it, so a raw Batt_Voltage of 2456 with Voltage_SF -2 reads as 24.56
        /// V.
        /// </summary>
        public SsInt16 CC_Voltage_SF;
        public SsInt16 CC_Current_SF;
        public SsInt16 CC_Power_SF;
        public SsInt16 CC_AH_SF;
        public SsInt16 CC_KWH_SF;
        public SsUint16 CC_Batt_Voltage;
        public SsUint16 CC_Array_Voltage;
        public SsUint16 CC_Batt_Current;
        public SsUint16 CC_Array_Current;
        /// <summary>
        /// Charger state carries no unit and no scale factor.
        /// </summary>
        public SsUint16 CC_Charger_State;
        public SsUint16 CC_Watts;

        public SsUint16 CC_Todays_Min_Battery_Volts;
        public SsUint16 CC_Todays_Max_Battery_Volts;
        public SsUint16 CC_VOC;
        public SsUint16 CC_Todays_Peak_VOC;

        public SsUint16 CC_Todays_kWH;
        public SsUint16 CC_Todays_AH;

        public SsUint16 CC_Lifetime_kWH_Hours;
        public SsUint16 CC_Lifetime_kAmp_Hours;
        public SsUint16 CC_Lifetime_Max_Watts;
        public SsUint16 CC_Lifetime_Max_Battery_Volts;
        public SsUint16 CC_Lifetime_Max_VOC;

        /// <summary>
        /// Info and Offset are already set by the base constructor before any of these fields are
        /// built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockBasicChargeController(SunSpecTypeInfo info, ushort offset) : base(info, offset)
        {
            // Fields are created in register order, and the five scale factors at positions 3 to 7
            // are built before any field that refers to them. A ScaleFactor assigned before its
            // scale factor field existed would capture a null reference.
            CC_SunSpec_DID = new SsUint16("SunSpec_DID", 0, SomeEnum.Unit.None, SsPerm.RO)
            {
                InList = this,
            };

            CC_SunSpec_Length = new SsUint16("SunSpec_Length", 1, SomeEnum.Unit.None, SsPerm.RO)
            {
                InList = this,
            };

            CC_port_number = new SsUint16("Port_Number", 2, SomeEnum.Unit.None, SsPerm.RO)
            {
                InList = this,
            };

            CC_Voltage_SF = new SsInt16("Voltage_SF", 3, SomeEnum.Unit.None, SsPerm.RO)
            {
                InList = this,
            };

            CC_Current_SF = new SsInt16("Current_SF", 4, SomeEnum.Unit.None, SsPerm.RO)
            {
                InList = this,
            };

            CC_Power_SF = new SsInt16("Power_SF", 5, SomeEnum.Unit.None, SsPerm.RO)
            {
                InList = this,
            };

            CC_AH_SF = new SsInt16("AH_SF", 6, SomeEnum.Unit.None, SsPerm.RO)
            {
                InList = this,
            };

            CC_KWH_SF = new SsInt16("KWH_SF", 7, SomeEnum.Unit.None, SsPerm.RO)
            {
                InList = this,
            };

            // Voltage_SF is shared by eight fields: battery and array voltage, today's minimum and
            // maximum, VOC, today's peak VOC and the two lifetime voltage maxima.
            CC_Batt_Voltage = new SsUint16("Batt_Voltage", 8, SomeEnum.Unit.Volt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Voltage_SF,
            };

            CC_Array_Voltage = new SsUint16("Array_Voltage", 9, SomeEnum.Unit.Volt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Voltage_SF,
            };

            // Current_SF covers only the battery and array currents; the amp-hour fields use AH_SF
            // instead.
            CC_Batt_Current = new SsUint16("Batt_Current", 10, SomeEnum.Unit.Ampere, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Current_SF,
            };

            CC_Array_Current = new SsUint16("Array_Current", 11, SomeEnum.Unit.Ampere, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Current_SF,
            };

            CC_Charger_State = new SsUint16("Charger_State", 12, SomeEnum.Unit.None, SsPerm.RO)
            {
                InList = this,
            };

            // Power_SF serves both this field and Lifetime_Max_Watts.
            CC_Watts = new SsUint16("Watts", 13, SomeEnum.Unit.Watt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Power_SF,
            };

            CC_Todays_Min_Battery_Volts = new SsUint16("Todays_Min_Battery_Volts", 14, SomeEnum.Unit.Volt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Voltage_SF,
            };

            CC_Todays_Max_Battery_Volts = new SsUint16("Todays_Max_Battery_Volts", 15, SomeEnum.Unit.Volt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Voltage_SF,
            };

            CC_VOC = new SsUint16("VOC", 16, SomeEnum.Unit.Volt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Voltage_SF,
            };

            // Like the other voltage fields, this one uses the voltage scale factor.
            CC_Todays_Peak_VOC = new SsUint16("Todays_Peak_VOC", 17, SomeEnum.Unit.Volt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Voltage_SF,
            };

            CC_Todays_kWH = new SsUint16("Todays_kWH", 18, SomeEnum.Unit.kWh, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_KWH_SF,
            };

            CC_Todays_AH = new SsUint16("Todays_AH", 19, SomeEnum.Unit.AmpereHour, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_AH_SF,
            };

            // The lifetime energy uses the same kWh scale factor as today's energy.
            CC_Lifetime_kWH_Hours = new SsUint16("Lifetime_kWH_Hours", 20, SomeEnum.Unit.kWh, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_KWH_SF,
            };

            // This kAh field takes the AH scale factor, as today's AH does.
            CC_Lifetime_kAmp_Hours = new SsUint16("Lifetime_kAmp_Hours", 21, SomeEnum.Unit.kAh, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_AH_SF,
            };

            CC_Lifetime_Max_Watts = new SsUint16("Lifetime_Max_Watts", 22, SomeEnum.Unit.Watt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Power_SF,
            };

            CC_Lifetime_Max_Battery_Volts = new SsUint16("Lifetime_Max_Battery_Volts", 23, SomeEnum.Unit.Volt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Voltage_SF,
            };

            CC_Lifetime_Max_VOC = new SsUint16("Lifetime_Max_VOC", 24, SomeEnum.Unit.Volt, SsPerm.RO)
            {
                InList = this,
                ScaleFactor = CC_Voltage_SF,
            };


            // One sub block starting at position 0 with size 25 spans every field above; adding or
            // removing a field means changing this size too.
            SubBlocks.Add(new SubBlock(0, 25));
        }

        /// <summary>
        /// Each read builds a new elements collection over this block, so a caller that wants a
        /// single instance should keep the result.
        /// </summary>
        public override LinkableCollectionWithSameStartId LinkableCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new BlockBasicChargeControllerElements(this);
            }
        }

        public partial class BlockBasicChargeControllerElements : LinkableCollectionWithSameStartId
        {
            private readonly BlockBasicChargeController _bspi = null;

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override void InitWithoutIdShifts()
            {
                // Elements are appended in register order from position 3; the id, length and port
                // fields at positions 0 to 2 get none. EnableRecords is chained on the element
                // returned by AppendElementData, and among the scale factors only Voltage_SF gets
                // it.
                _bspi.CC_Voltage_SF.AppendElementData(this).EnableRecords();
                _bspi.CC_Current_SF.AppendElementData(this);
                _bspi.CC_Power_SF.AppendElementData(this);
                _bspi.CC_AH_SF.AppendElementData(this);
                _bspi.CC_KWH_SF.AppendElementData(this);
                _bspi.CC_Batt_Voltage.AppendElementData(this);
                _bspi.CC_Array_Voltage.AppendElementData(this);
                _bspi.CC_Batt_Current.AppendElementData(this);
                _bspi.CC_Array_Current.AppendElementData(this);
                _bspi.CC_Charger_State.AppendElementData(this);
                // Records are also on for Watts, today's maximum battery voltage, today's kWh and
                // Ah, both lifetime totals and lifetime maximum watts; the other fields have them
                // off.
                _bspi.CC_Watts.AppendElementData(this).EnableRecords();
                _bspi.CC_Todays_Min_Battery_Volts.AppendElementData(this);
                _bspi.CC_Todays_Max_Battery_Volts.AppendElementData(this).EnableRecords();
                _bspi.CC_VOC.AppendElementData(this);
                _bspi.CC_Todays_Peak_VOC.AppendElementData(this);
                _bspi.CC_Todays_kWH.AppendElementData(this).EnableRecords();
                _bspi.CC_Todays_AH.AppendElementData(this).EnableRecords();
                _bspi.CC_Lifetime_kWH_Hours.AppendElementData(this).EnableRecords();
                _bspi.CC_Lifetime_kAmp_Hours.AppendElementData(this).EnableRecords();
                _bspi.CC_Lifetime_Max_Watts.AppendElementData(this).EnableRecords();
                _bspi.CC_Lifetime_Max_Battery_Volts.AppendElementData(this);
                _bspi.CC_Lifetime_Max_VOC.AppendElementData(this);
            }
        }
    }
}
