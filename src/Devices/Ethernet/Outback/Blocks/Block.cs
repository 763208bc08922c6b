/*
 * Defines SunSpec-style register blocks as collections of typed data entries, plus one concrete
 * charge-controller block. Block holds the type info, an offset and a list of SubBlock ranges; it
 * computes its register size by summing the entries it contains, and its console and HTML helpers
 * walk those same entries. BlockStd supplies no linkable collection. BlockBasicChargeController
 * creates twenty-five read-only entries at positions 0 to 24, ties each measurement to its
 * scale-factor entry and declares one sub-block covering all of them. It also supplies an element
 * collection that publishes a subset of those entries, with recording enabled on some.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Collections;
using ZalmeMex.EthernetDevices.SunSpec.DataTypes;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Strings;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Devices.Ethernet.Sunspec;

namespace ZalmeMex.Devices.Ethernet.Outback.Blocks
{
    public abstract class Block : CollectionIEntry<IEntry>
    {
        /// <summary>
        /// Supplies the Name and Did printed by DisplayInConsole and AppendBlockToHtml.
        /// </summary>
        public SunSpecTypeInfo Info;
        public List<SubBlock> SubBlocks;
        /// <summary>
        /// Set only by Init, so a block built with the parameterless constructor stays false until
        /// Init is called on it.
        /// </summary>
        public bool Initialised;
        public ushort Offset;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Block(SunSpecTypeInfo info, ushort offset)
        {
            SubBlocks = new List<SubBlock>();
            // Init can also reinitialise an existing block later, and it returns the block so
            // calls can be chained.
            Init(info, offset);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Block Init(SunSpecTypeInfo info, ushort offset)
        {
            Info = info;
            Offset = offset;
            Initialised = true;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Block()
        {
            // This constructor leaves Info null and Initialised false, so Init must run before
            // DisplayInConsole or AppendBlockToHtml, both of which dereference Info.
            SubBlocks = new List<SubBlock>();
        }

        /// <summary>Number of single fields (Count)</summary>
        public ushort Fields
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ushort)Count; }
        }

        /// <summary> Size in number of registers </summary>
        public ushort Size
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Adds up the Size of each entry in the collection. The foreach casts every
                // element to SsData, so any entry of another IEntry type makes the loop throw
                // InvalidCastException.
                ushort size = 0;
                foreach (SsData sdt in this)
                {
                    size += sdt.Size;
                }
                return size;
            }
        }

        /// <summary>
        /// Display block
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisplayInConsole()
        {
            Console.WriteLine("***" + Info.Name + "***");
            // Prints one line per entry, giving its position, name and string value, under a
            // heading line with the block name, and ends with a blank line.
            foreach (SsData sdt in this)
            {
                Console.WriteLine(sdt.Position + " : " + sdt.Name + " : " + sdt.GetString());
            }
            Console.WriteLine("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendBlockToHtml(ref StringBuilder html)
        {
            // Wraps the block in panel markup whose heading shows Info.Name and Info.Did, then
            // writes a table with one row per entry.
            html.Append("<div class='panel panel-default'>");
            html.Append("<div class='panel-heading'>" + Info.Name + " (" + Info.Did + ")</div>");
            html.Append("<div class='panel-body'>");
            html.Append("<table class='table table-striped table-condensed table-responsive'>");
            // Each row holds four cells: position, name, value with unit, and milliseconds since
            // the entry was last updated.
            foreach (SsData sdt in this)
            {
                html.Append("<tr>");
                html.Append("<td>" + sdt.Position.ToString() + "</td>");
                html.Append("<td>" + sdt.Name.Str + "</td>");
                html.Append("<td>" + sdt.ValueStringWithUnit() + "</td>");
                html.Append("<td>" + sdt.TimeMsSinceLastUpdate + "</td>");
                html.Append("</tr>");
            }
            html.Append("</table>");
            html.Append("</div>");
            html.Append("</div>");
        }

        /// <summary>
        /// Each concrete block decides which entries it exposes here: BlockStd returns null, and
        /// BlockBasicChargeController builds a new collection on every read.
        /// </summary>
        public abstract LinkableCollectionWithSameStartId LinkableCollection { get; }


        /// <summary>
        /// A register range inside the block, given as a start position and a length; for example,
        /// (0, 25) covers positions 0 to 24.
        /// </summary>
        public class SubBlock
        {
            public ushort Start;
            public ushort Size;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public SubBlock(ushort start, ushort size)
            {
                Start = start;
                Size = size;
            }
        }
    }

    public class BlockStd : Block
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockStd(SunSpecTypeInfo info, ushort offset)
            :
            base(info, offset)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockStd()
        {
        }

        public override LinkableCollectionWithSameStartId LinkableCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null means the block has no element collection, so callers that read
                // LinkableCollection through a BlockStd must allow for it.
                return null;
            }
        }
    }

    public partial class BlockBasicChargeController : BlockStd
    {
        public SsUint16 CcSunSpecDid;
        public SsUint16 CcSunSpecLength;
        public SsUint16 CcPortNumber;
        public SsInt16 CcVoltageSf;
        public SsInt16 CcCurrentSf;
        public SsInt16 CcPowerSf;
        public SsInt16 CcAhSf;
        public SsInt16 CcKwhSf;
        public SsUint16 CcBattVoltage;
        public SsUint16 CcArrayVoltage;
        public SsUint16 CcBattCurrent;
        public SsUint16 CcArrayCurrent;
        public SsUint16 CcChargerState;
        public SsUint16 CcWatts;
        public SsUint16 CcTodaysMinBatteryVolts;
        public SsUint16 CcTodaysMaxBatteryVolts;
        public SsUint16 CcVoc;
        public SsUint16 CcTodaysPeakVoc;
        public SsUint16 CcTodaysKWh;
        public SsUint16 CcTodaysAh;
        public SsUint16 CcLifetimeKWhHours;
        public SsUint16 CcLifetimeKAmpHours;
        public SsUint16 CcLifetimeMaxWatts;
        public SsUint16 CcLifetimeMaxBatteryVolts;
        public SsUint16 CcLifetimeMaxVoc;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockBasicChargeController(SunSpecTypeInfo info, ushort offset) : base(info, offset)
        {
            // Positions 0 to 7 hold the model id, the length, the port and the five scale factors.
            // These entries have no scale factor of their own and are referenced by the
            // measurements below.
            CcSunSpecDid = new SsUint16("SunSpec_DID", 0, SomeEnum.Unit.None, SsPerm.RO) { InList = this };
            CcSunSpecLength = new SsUint16("SunSpec_Length", 1, SomeEnum.Unit.None, SsPerm.RO) { InList = this };
            CcPortNumber = new SsUint16("Port_Number", 2, SomeEnum.Unit.None, SsPerm.RO) { InList = this };
            CcVoltageSf = new SsInt16("Voltage_SF", 3, SomeEnum.Unit.None, SsPerm.RO) { InList = this };
            CcCurrentSf = new SsInt16("Current_SF", 4, SomeEnum.Unit.None, SsPerm.RO) { InList = this };
            CcPowerSf = new SsInt16("Power_SF", 5, SomeEnum.Unit.None, SsPerm.RO) { InList = this };
            CcAhSf = new SsInt16("AH_SF", 6, SomeEnum.Unit.None, SsPerm.RO) { InList = this };
            CcKwhSf = new SsInt16("KWH_SF", 7, SomeEnum.Unit.None, SsPerm.RO) { InList = this };
            // Each measurement points at the scale-factor entry for its unit: volts use
            // Voltage_SF, amperes Current_SF, watts Power_SF and kWh KWH_SF; Charger_State, at
            // position 12, has none.
            CcBattVoltage = new SsUint16("Batt_Voltage", 8, SomeEnum.Unit.Volt, SsPerm.RO)
                { InList = this, ScaleFactor = CcVoltageSf };
            CcArrayVoltage = new SsUint16("Array_Voltage", 9, SomeEnum.Unit.Volt, SsPerm.RO)
                { InList = this, ScaleFactor = CcVoltageSf };
            CcBattCurrent = new SsUint16("Batt_Current", 10, SomeEnum.Unit.Ampere, SsPerm.RO)
                { InList = this, ScaleFactor = CcCurrentSf };
            CcArrayCurrent = new SsUint16("Array_Current", 11, SomeEnum.Unit.Ampere, SsPerm.RO)
                { InList = this, ScaleFactor = CcCurrentSf };
            CcChargerState = new SsUint16("Charger_State", 12, SomeEnum.Unit.None, SsPerm.RO) { InList = this };
            CcWatts = new SsUint16("Watts", 13, SomeEnum.Unit.Watt, SsPerm.RO) { InList = this, ScaleFactor = CcPowerSf };
            CcTodaysMinBatteryVolts = new SsUint16("Todays_Min_Battery_Volts", 14, SomeEnum.Unit.Volt, SsPerm.RO)
                { InList = this, ScaleFactor = CcVoltageSf };
            CcTodaysMaxBatteryVolts = new SsUint16("Todays_Max_Battery_Volts", 15, SomeEnum.Unit.Volt, SsPerm.RO)
                { InList = this, ScaleFactor = CcVoltageSf };
            CcVoc = new SsUint16("VOC", 16, SomeEnum.Unit.Volt, SsPerm.RO)
                { InList = this, ScaleFactor = CcVoltageSf };
            CcTodaysPeakVoc = new SsUint16("Todays_Peak_VOC", 17, SomeEnum.Unit.Volt, SsPerm.RO)
                { InList = this, ScaleFactor = CcVoltageSf };
            CcTodaysKWh = new SsUint16("Todays_kWH", 18, SomeEnum.Unit.kWh, SsPerm.RO)
                { InList = this, ScaleFactor = CcKwhSf };
            CcTodaysAh = new SsUint16("Todays_AH", 19, SomeEnum.Unit.AmpereHour, SsPerm.RO)
                { InList = this, ScaleFactor = CcAhSf };
            // Lifetime_kAmp_Hours below uses the Ah scale factor, as Todays_AH does.
            CcLifetimeKWhHours = new SsUint16("Lifetime_kWH_Hours", 20, SomeEnum.Unit.kWh, SsPerm.RO)
                { InList = this, ScaleFactor = CcKwhSf };
            CcLifetimeKAmpHours = new SsUint16("Lifetime_kAmp_Hours", 21, SomeEnum.Unit.kAh, SsPerm.RO)
                { InList = this, ScaleFactor = CcAhSf };
            CcLifetimeMaxWatts = new SsUint16("Lifetime_Max_Watts", 22, SomeEnum.Unit.Watt, SsPerm.RO)
                { InList = this, ScaleFactor = CcPowerSf };
            CcLifetimeMaxBatteryVolts = new SsUint16("Lifetime_Max_Battery_Volts", 23, SomeEnum.Unit.Volt, SsPerm.RO)
                { InList = this, ScaleFactor = CcVoltageSf };
            CcLifetimeMaxVoc = new SsUint16("Lifetime_Max_VOC", 24, SomeEnum.Unit.Volt, SsPerm.RO)
                { InList = this, ScaleFactor = CcVoltageSf };

            // One contiguous range starting at position 0 with length 25 covers CcSunSpecDid
            // through CcLifetimeMaxVoc, the same entries created above.
            SubBlocks.Add(new SubBlock(0, 25));
        }

        public override LinkableCollectionWithSameStartId LinkableCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The returned collection is bound to this block, and a new one is built on every
                // get rather than cached.
                BlockBasicChargeController parent = this;
                return new BlockBasicChargeControllerElements(parent);
            }
        }

        public partial class BlockBasicChargeControllerElements : LinkableCollectionWithSameStartId
        {
            /// <summary>
            /// Block whose entries InitWithoutIdShifts appends to this collection.
            /// </summary>
            private readonly BlockBasicChargeController _bspi;

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override void InitWithoutIdShifts()
            {
                // Appends twenty-two entries in this order, leaving out the DID, length and port
                // number at positions 0 to 2. Recording is enabled on eight of them: Voltage_SF,
                // Watts, Todays_Max_Battery_Volts, Todays_kWH, Todays_AH, both lifetime energy
                // totals and Lifetime_Max_Watts.
                _bspi.CcVoltageSf.AppendElementData(this).EnableRecords();
                _bspi.CcCurrentSf.AppendElementData(this);
                _bspi.CcPowerSf.AppendElementData(this);
                _bspi.CcAhSf.AppendElementData(this);
                _bspi.CcKwhSf.AppendElementData(this);
                _bspi.CcBattVoltage.AppendElementData(this);
                _bspi.CcArrayVoltage.AppendElementData(this);
                _bspi.CcBattCurrent.AppendElementData(this);
                _bspi.CcArrayCurrent.AppendElementData(this);
                _bspi.CcChargerState.AppendElementData(this);
                _bspi.CcWatts.AppendElementData(this).EnableRecords();
                _bspi.CcTodaysMinBatteryVolts.AppendElementData(this);
                _bspi.CcTodaysMaxBatteryVolts.AppendElementData(this).EnableRecords();
                _bspi.CcVoc.AppendElementData(this);
                _bspi.CcTodaysPeakVoc.AppendElementData(this);
                _bspi.CcTodaysKWh.AppendElementData(this).EnableRecords();
                _bspi.CcTodaysAh.AppendElementData(this).EnableRecords();
                _bspi.CcLifetimeKWhHours.AppendElementData(this).EnableRecords();
                _bspi.CcLifetimeKAmpHours.AppendElementData(this).EnableRecords();
                _bspi.CcLifetimeMaxWatts.AppendElementData(this).EnableRecords();
                _bspi.CcLifetimeMaxBatteryVolts.AppendElementData(this);
                _bspi.CcLifetimeMaxVoc.AppendElementData(this);
            }
        }
    }
}
