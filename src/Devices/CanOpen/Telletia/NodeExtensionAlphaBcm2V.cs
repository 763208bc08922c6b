/*
 * Models a CANopen extension node that measures battery strings and publishes its
 * object-dictionary entries as elements in an equipment's description, data and configuration
 * tables. The constructor fixes the variant to Bcm2V and builds the entries straight away, so the
 * string 1 values, the shunt entry and the identity entries exist before
 * BindWithSensorsAndActuators creates any element that reads them. Each data and configuration
 * element holds delegates that read an entry's Value, or the Shunt1Config field, each time they
 * are called, so they always show the current value rather than a copy taken at bind time.
 * RefreshSlow hands the locally held shunt rating and its matching entry to the base-class
 * CheckAndUpdateIfNecessary. The identity entries also back the HwInfo, SwInfo and ProductName
 * overrides.
 */
using System;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Elements;
using ZalmeMex.Collections;

namespace ZalmeMex.Devices.CanOpen.Telletia
{
    using CStr = ZalmeMex.CStr.CStrGeneric;

    /// <summary>
    /// Extension node for the Bcm2V variant. It owns one OdEntFloat per measured value: bus
    /// voltage, current and temperature for strings 1 to 4, with 24 cells for string 1 and four
    /// cells for each other string. It also holds the shunt rating as a plain float, which the
    /// configuration element edits.
    /// </summary>
    public class NodeExtensionAlphaBcm2V : NodeExtension
    {
        public SensorsAndActuators MySensorsAndActuators;
        /// <summary>
        /// Chooses which elements AddToDataTable and AddToConfigTable create and whether
        /// RefreshSlow does anything. Changing it after binding leaves elements that were already
        /// created as they are.
        /// </summary>
        public BcmType MyBcmType;

        /// <summary>
        /// Per-string summary values. InitExentsionBcm2V builds the string 1 set; the Bcm12V data
        /// branch reads the sets for all four strings.
        /// </summary>
        public OdEntFloat CoStr1Vbus;
        public OdEntFloat CoStr1Temperature;
        public OdEntFloat CoStr1Ibat;
        public OdEntFloat CoStr2Vbus;
        public OdEntFloat CoStr2Temperature;
        public OdEntFloat CoStr2Ibat;
        public OdEntFloat CoStr3Vbus;
        public OdEntFloat CoStr3Temperature;
        public OdEntFloat CoStr3Ibat;
        public OdEntFloat CoStr4Vbus;
        public OdEntFloat CoStr4Temperature;
        public OdEntFloat CoStr4Ibat;
        /// <summary>
        /// String 1 cell voltages. In the Bcm2V layout, cell n is read from subindex n of 0x6404.
        /// </summary>
        public OdEntFloat CoStr1VoltageCell01;
        public OdEntFloat CoStr1VoltageCell02;
        public OdEntFloat CoStr1VoltageCell03;
        public OdEntFloat CoStr1VoltageCell04;
        public OdEntFloat CoStr1VoltageCell05;
        public OdEntFloat CoStr1VoltageCell06;
        public OdEntFloat CoStr1VoltageCell07;
        public OdEntFloat CoStr1VoltageCell08;
        public OdEntFloat CoStr1VoltageCell09;
        public OdEntFloat CoStr1VoltageCell10;
        public OdEntFloat CoStr1VoltageCell11;
        public OdEntFloat CoStr1VoltageCell12;
        public OdEntFloat CoStr1VoltageCell13;
        public OdEntFloat CoStr1VoltageCell14;
        public OdEntFloat CoStr1VoltageCell15;
        public OdEntFloat CoStr1VoltageCell16;
        public OdEntFloat CoStr1VoltageCell17;
        public OdEntFloat CoStr1VoltageCell18;
        public OdEntFloat CoStr1VoltageCell19;
        public OdEntFloat CoStr1VoltageCell20;
        public OdEntFloat CoStr1VoltageCell21;
        public OdEntFloat CoStr1VoltageCell22;
        public OdEntFloat CoStr1VoltageCell23;
        public OdEntFloat CoStr1VoltageCell24;
        /// <summary>
        /// Strings 2 to 4 have four cells each, which matches the four cell elements per string in
        /// the Bcm12V data branch.
        /// </summary>
        public OdEntFloat CoStr2VoltageCell01;
        public OdEntFloat CoStr2VoltageCell02;
        public OdEntFloat CoStr2VoltageCell03;
        public OdEntFloat CoStr2VoltageCell04;
        public OdEntFloat CoStr3VoltageCell01;
        public OdEntFloat CoStr3VoltageCell02;
        public OdEntFloat CoStr3VoltageCell03;
        public OdEntFloat CoStr3VoltageCell04;
        public OdEntFloat CoStr4VoltageCell01;
        public OdEntFloat CoStr4VoltageCell02;
        public OdEntFloat CoStr4VoltageCell03;
        public OdEntFloat CoStr4VoltageCell04;
        /// <summary>
        /// The trailing note writes the location in hex: subindex 25 is 0x19, under index 0x2010.
        /// </summary>
        public OdEntFloat CoConfigShunt;     //2010.19  //Shunt max

        /// <summary>
        /// These three use the CANopen standard identity objects 0x1008 (device name), 0x1009
        /// (hardware version) and 0x100A (software version).
        /// </summary>
        public OdEntSegmented OdManufacturerDeviceName;        //1008
        public OdEntSegmented OdManufacturerHardwareVersion;   //1009
        public OdEntSegmented OdManufacturerSoftwareVersion;   //100A

        /// <summary>
        /// Local shunt rating, read and written through configuration element 1. As a float field
        /// it starts at 0 until a value is written.
        /// </summary>
        public float Shunt1Config;

        /// <summary>
        /// The base constructor runs first. The entries are then built last, so they exist before
        /// any caller can bind this node to an equipment.
        /// </summary>
        public NodeExtensionAlphaBcm2V(CanOpenMgr localCanOpenMgr, DeviceInfoCanNode dic) :
            base(localCanOpenMgr, dic)
        {
            MyBcmType = BcmType.Bcm2V;
            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            NodeFullyCreated = true;
            InitExentsionBcm2V();
        }

        /// <summary>
        /// Builds the entries, each owned by this node. Under 0x6404 the subindex layout is: cells
        /// at 1 to 24, current at 25, temperature at 26 and bus voltage at 27. Every element
        /// delegate reads these fields at call time, so calling this method again makes existing
        /// elements read the new entry objects.
        /// </summary>
        public void InitExentsionBcm2V()
        {
            // Temperature and current share the FloatFromSint16DivBy10 converter. Bus voltage and
            // the cells each use a different SomeDelegates converter.
            CoStr1Temperature = new OdEntFloat(this, "T1", 0x6404, 26, 2, 5000, SomeDelegates.FloatFromSint16DivBy10);
            CoStr1Vbus = new OdEntFloat(this, "V1", 0x6404, 27, 2, 2000, SomeDelegates.FloatDivideBy100FromUint16);
            CoStr1Ibat = new OdEntFloat(this, "C1", 0x6404, 25, 2, 2000, SomeDelegates.FloatFromSint16DivBy10);
            // Each cell entry uses its cell number as both the subindex and the short-name suffix,
            // for example VC7 at subindex 7. All 24 cells share one converter.
            CoStr1VoltageCell01 = new OdEntFloat(this, "VC1", 0x6404, 1, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell02 = new OdEntFloat(this, "VC2", 0x6404, 2, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell03 = new OdEntFloat(this, "VC3", 0x6404, 3, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell04 = new OdEntFloat(this, "VC4", 0x6404, 4, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell05 = new OdEntFloat(this, "VC5", 0x6404, 5, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell06 = new OdEntFloat(this, "VC6", 0x6404, 6, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell07 = new OdEntFloat(this, "VC7", 0x6404, 7, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell08 = new OdEntFloat(this, "VC8", 0x6404, 8, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell09 = new OdEntFloat(this, "VC9", 0x6404, 9, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell10 = new OdEntFloat(this, "VC10", 0x6404, 10, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell11 = new OdEntFloat(this, "VC11", 0x6404, 11, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell12 = new OdEntFloat(this, "VC12", 0x6404, 12, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell13 = new OdEntFloat(this, "VC13", 0x6404, 13, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell14 = new OdEntFloat(this, "VC14", 0x6404, 14, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell15 = new OdEntFloat(this, "VC15", 0x6404, 15, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell16 = new OdEntFloat(this, "VC16", 0x6404, 16, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell17 = new OdEntFloat(this, "VC17", 0x6404, 17, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell18 = new OdEntFloat(this, "VC18", 0x6404, 18, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell19 = new OdEntFloat(this, "VC19", 0x6404, 19, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell20 = new OdEntFloat(this, "VC20", 0x6404, 20, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell21 = new OdEntFloat(this, "VC21", 0x6404, 21, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell22 = new OdEntFloat(this, "VC22", 0x6404, 22, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell23 = new OdEntFloat(this, "VC23", 0x6404, 23, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            CoStr1VoltageCell24 = new OdEntFloat(this, "VC24", 0x6404, 24, 2, 20000, SomeDelegates.FloatDivideBy1000FromUint16);
            // This entry lives in the 0x2010 area and is the one RefreshSlow pairs with
            // Shunt1Config. Its size argument is 4, where the measurement entries pass 2.
            CoConfigShunt = new OdEntFloat(this, "CMax", 0x2010, 25, 4, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            // Segmented entries carry the identity text. Each one reads subindex 0 of its standard
            // object.
            OdManufacturerDeviceName = new OdEntSegmented(this, "DevName", 0x1008, 0x00, 0u, 3600000);
            OdManufacturerHardwareVersion = new OdEntSegmented(this, "HwVer", 0x1009, 0x00, 0u, 3600000);
            OdManufacturerSoftwareVersion = new OdEntSegmented(this, "SwVer", 0x100A, 0x00, 0u, 3600000);


        }

        /// <summary>
        /// Fills the tables in a fixed order. The description, data and configuration adders
        /// receive the equipment itself, while the alarm and control adders receive only the
        /// equipment's tables and add nothing to them.
        /// </summary>
        public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
        {
            AddToDescriptionTable(equipment);
            AddToDataTable(equipment);
            AddToAlarmTable(equipment.TableAlarm);
            AddToConfigTable(equipment);
            AddToControlTable(equipment.TableControl);
        }

        /// <summary>
        /// Acts only for Bcm2V, the same condition under which AddToConfigTable creates the shunt
        /// element.
        /// </summary>
        public override void RefreshSlow()
        {
            if (MyBcmType == BcmType.Bcm2V)
            {
                // Shunt1Config is a float passed by value, so CheckAndUpdateIfNecessary receives
                // the rating as it stands at this call.
                CheckAndUpdateIfNecessary(Shunt1Config, CoConfigShunt);
            }
        }

        /// <summary>
        /// Creates four description elements with IDs 1, 3, 4 and 21. The first three take their
        /// text from the segmented identity entries. ID 21 has no entry behind it, so it uses a
        /// delegate instead.
        /// </summary>
        public void AddToDescriptionTable(Equipment equ)
        {
            new ElementDescription(equ, 1u, CStr.ProductName, (StrPtr)CStr.ProductInfo, null, OdManufacturerDeviceName, "The rectifier product name");
            new ElementDescription(equ, 3u, CStr.HardwareRevision, (StrPtr)CStr.ProductInfo, null, OdManufacturerHardwareVersion, "The hardware revision.");
            new ElementDescription(equ, 4u, CStr.SoftwareReference, (StrPtr)CStr.ProductInfo, null, OdManufacturerSoftwareVersion, "The software reference.");
            // The node ID is formatted with StringMgr.TheCultureInfo each time the delegate runs.
            // For example, node 5 yields "5", and a change to MyNodeId shows up on the next read.
            new ElementDescription(equ, 21u, CStr.CanOpenNodeId, (StrPtr)CStr.CanBus, null, delegate () { return MyNodeId.ToString(StringMgr.TheCultureInfo); }, null, "The CAN Bus Node ID");
        }

        public void AddToAlarmTable(IdKeyedCollectionOfElements<ElementAlarm> tableAlarm)
        {
            // no alarm
        }
        /// <summary>
        /// The two variants use different ID schemes and labels. The branches are exclusive, so IDs
        /// repeated between them never meet within one call. Each ElementData gets a text delegate
        /// and a numeric delegate that read the same entry.
        /// </summary>
        public void AddToDataTable(Equipment bindedEqu)
        {
            if (MyBcmType == BcmType.Bcm2V)
            {
                // With only one string, the label uses plain CStr.String. IDs 11 to 13 hold bus
                // voltage, current and temperature, formatted with one decimal; for example, 53.27
                // shows as "53.3".
                new ElementData(bindedEqu, 11, CStr.Voltage, CStr.String, null, Unit.Volt, () => { return CoStr1Vbus.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1Vbus.Value; }, RecordMode.EnabledByDefault, "String Bus Voltage");
                new ElementData(bindedEqu, 12, CStr.Current, CStr.String, null, Unit.Ampere, () => { return CoStr1Ibat.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1Ibat.Value; }, RecordMode.EnabledByDefault, "String Current");
                new ElementData(bindedEqu, 13, CStr.Temperature, CStr.String, null, Unit.DegreeCelsius, () => { return CoStr1Temperature.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1Temperature.Value; }, RecordMode.EnabledByDefault, "String Temperature");

                // Cell n gets ID 20+n, so cell 24 is ID 44. Cells use two decimals, so 3.456 V
                // shows as "3.46", with the decimal separator taken from
                // StringMgr.TheNumberFormat.
                new ElementData(bindedEqu, 21, StrPtrWithParams.New(CStr.CellX, 1), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell01.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell01.Value; }, RecordMode.EnabledByDefault, "String Cell 1 voltage");
                new ElementData(bindedEqu, 22, StrPtrWithParams.New(CStr.CellX, 2), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell02.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell02.Value; }, RecordMode.EnabledByDefault, "String Cell 2 voltage");
                new ElementData(bindedEqu, 23, StrPtrWithParams.New(CStr.CellX, 3), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell03.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell03.Value; }, RecordMode.EnabledByDefault, "String Cell 3 voltage");
                new ElementData(bindedEqu, 24, StrPtrWithParams.New(CStr.CellX, 4), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell04.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell04.Value; }, RecordMode.EnabledByDefault, "String Cell 4 voltage");
                new ElementData(bindedEqu, 25, StrPtrWithParams.New(CStr.CellX, 5), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell05.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell05.Value; }, RecordMode.EnabledByDefault, "String Cell 5 voltage");
                new ElementData(bindedEqu, 26, StrPtrWithParams.New(CStr.CellX, 6), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell06.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell06.Value; }, RecordMode.EnabledByDefault, "String Cell 6 voltage");
                new ElementData(bindedEqu, 27, StrPtrWithParams.New(CStr.CellX, 7), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell07.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell07.Value; }, RecordMode.EnabledByDefault, "String Cell 7 voltage");
                new ElementData(bindedEqu, 28, StrPtrWithParams.New(CStr.CellX, 8), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell08.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell08.Value; }, RecordMode.EnabledByDefault, "String Cell 8 voltage");
                new ElementData(bindedEqu, 29, StrPtrWithParams.New(CStr.CellX, 9), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell09.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell09.Value; }, RecordMode.EnabledByDefault, "String Cell 9 voltage");
                new ElementData(bindedEqu, 30, StrPtrWithParams.New(CStr.CellX, 10), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell10.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell10.Value; }, RecordMode.EnabledByDefault, "String Cell 10 voltage");
                new ElementData(bindedEqu, 31, StrPtrWithParams.New(CStr.CellX, 11), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell11.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell11.Value; }, RecordMode.EnabledByDefault, "String Cell 11 voltage");
                new ElementData(bindedEqu, 32, StrPtrWithParams.New(CStr.CellX, 12), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell12.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell12.Value; }, RecordMode.EnabledByDefault, "String Cell 12 voltage");
                new ElementData(bindedEqu, 33, StrPtrWithParams.New(CStr.CellX, 13), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell13.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell13.Value; }, RecordMode.EnabledByDefault, "String Cell 13 voltage");
                new ElementData(bindedEqu, 34, StrPtrWithParams.New(CStr.CellX, 14), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell14.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell14.Value; }, RecordMode.EnabledByDefault, "String Cell 14 voltage");
                new ElementData(bindedEqu, 35, StrPtrWithParams.New(CStr.CellX, 15), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell15.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell15.Value; }, RecordMode.EnabledByDefault, "String Cell 15 voltage");
                new ElementData(bindedEqu, 36, StrPtrWithParams.New(CStr.CellX, 16), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell16.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell16.Value; }, RecordMode.EnabledByDefault, "String Cell 16 voltage");
                new ElementData(bindedEqu, 37, StrPtrWithParams.New(CStr.CellX, 17), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell17.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell17.Value; }, RecordMode.EnabledByDefault, "String Cell 17 voltage");
                new ElementData(bindedEqu, 38, StrPtrWithParams.New(CStr.CellX, 18), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell18.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell18.Value; }, RecordMode.EnabledByDefault, "String Cell 18 voltage");
                new ElementData(bindedEqu, 39, StrPtrWithParams.New(CStr.CellX, 19), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell19.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell19.Value; }, RecordMode.EnabledByDefault, "String Cell 19 voltage");
                new ElementData(bindedEqu, 40, StrPtrWithParams.New(CStr.CellX, 20), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell20.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell20.Value; }, RecordMode.EnabledByDefault, "String Cell 20 voltage");
                new ElementData(bindedEqu, 41, StrPtrWithParams.New(CStr.CellX, 21), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell21.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell21.Value; }, RecordMode.EnabledByDefault, "String Cell 21 voltage");
                new ElementData(bindedEqu, 42, StrPtrWithParams.New(CStr.CellX, 22), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell22.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell22.Value; }, RecordMode.EnabledByDefault, "String Cell 22 voltage");
                new ElementData(bindedEqu, 43, StrPtrWithParams.New(CStr.CellX, 23), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell23.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell23.Value; }, RecordMode.EnabledByDefault, "String Cell 23 voltage");
                new ElementData(bindedEqu, 44, StrPtrWithParams.New(CStr.CellX, 24), CStr.String, null, Unit.Volt, () => { return CoStr1VoltageCell24.Value.ToString("F2", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell24.Value; }, RecordMode.EnabledByDefault, "String Cell 24 voltage");
            }
            else if (MyBcmType == BcmType.Bcm12V)
            {
                // The constructor sets Bcm2V, so this branch runs only if MyBcmType has been set
                // to Bcm12V before binding. String s uses IDs 10*s+1 to 10*s+3 for voltage,
                // current and temperature, and 10*s+3+c for cell c. For example, string 3 cell 2
                // is 30+3+2 = 35.
                new ElementData(bindedEqu, 11, CStr.Voltage, StrPtrWithParams.New(CStr.StringX, 1), null, Unit.Volt, () => { return CoStr1Vbus.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1Vbus.Value; }, RecordMode.EnabledByDefault, "String 1 Bus Voltage");
                new ElementData(bindedEqu, 12, CStr.Current, StrPtrWithParams.New(CStr.StringX, 1), null, Unit.Ampere, () => { return CoStr1Ibat.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1Ibat.Value; }, RecordMode.EnabledByDefault, "String 1 Current");
                new ElementData(bindedEqu, 13, CStr.Temperature, StrPtrWithParams.New(CStr.StringX, 1), null, Unit.DegreeCelsius, () => { return CoStr1Temperature.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1Temperature.Value; }, RecordMode.EnabledByDefault, "String 1 Temperature");

                // Each label carries StringX with the string number so that cells with the same
                // number on different strings are told apart. This branch formats cells with one
                // decimal, so 3.456 shows as "3.5".
                new ElementData(bindedEqu, 14, StrPtrWithParams.New(CStr.CellX, 1), StrPtrWithParams.New(CStr.StringX, 1), null, Unit.Volt, () => { return CoStr1VoltageCell01.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell01.Value; }, RecordMode.EnabledByDefault, "String 1 Cell 1 voltage");
                new ElementData(bindedEqu, 15, StrPtrWithParams.New(CStr.CellX, 2), StrPtrWithParams.New(CStr.StringX, 1), null, Unit.Volt, () => { return CoStr1VoltageCell02.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell02.Value; }, RecordMode.EnabledByDefault, "String 1 Cell 2 voltage");
                new ElementData(bindedEqu, 16, StrPtrWithParams.New(CStr.CellX, 3), StrPtrWithParams.New(CStr.StringX, 1), null, Unit.Volt, () => { return CoStr1VoltageCell03.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell03.Value; }, RecordMode.EnabledByDefault, "String 1 Cell 3 voltage");
                new ElementData(bindedEqu, 17, StrPtrWithParams.New(CStr.CellX, 4), StrPtrWithParams.New(CStr.StringX, 1), null, Unit.Volt, () => { return CoStr1VoltageCell04.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr1VoltageCell04.Value; }, RecordMode.EnabledByDefault, "String 1 Cell 4 voltage");

                // String 2 takes IDs 21 to 27, numbers the Bcm2V branch gives to cells 1 to 7. The
                // two never coexist from one call.
                new ElementData(bindedEqu, 21, CStr.Voltage, StrPtrWithParams.New(CStr.StringX, 2), null, Unit.Volt, () => { return CoStr2Vbus.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr2Vbus.Value; }, RecordMode.EnabledByDefault, "String 2 Bus Voltage");
                new ElementData(bindedEqu, 22, CStr.Current, StrPtrWithParams.New(CStr.StringX, 2), null, Unit.Ampere, () => { return CoStr2Ibat.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr2Ibat.Value; }, RecordMode.EnabledByDefault, "String 2 Current");
                new ElementData(bindedEqu, 23, CStr.Temperature, StrPtrWithParams.New(CStr.StringX, 2), null, Unit.DegreeCelsius, () => { return CoStr2Temperature.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr2Temperature.Value; }, RecordMode.EnabledByDefault, "String 2 Temperature");

                new ElementData(bindedEqu, 24, StrPtrWithParams.New(CStr.CellX, 1), StrPtrWithParams.New(CStr.StringX, 2), null, Unit.Volt, () => { return CoStr2VoltageCell01.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr2VoltageCell01.Value; }, RecordMode.EnabledByDefault, "String 2 Cell 1 voltage");
                new ElementData(bindedEqu, 25, StrPtrWithParams.New(CStr.CellX, 2), StrPtrWithParams.New(CStr.StringX, 2), null, Unit.Volt, () => { return CoStr2VoltageCell02.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr2VoltageCell02.Value; }, RecordMode.EnabledByDefault, "String 2 Cell 2 voltage");
                new ElementData(bindedEqu, 26, StrPtrWithParams.New(CStr.CellX, 3), StrPtrWithParams.New(CStr.StringX, 2), null, Unit.Volt, () => { return CoStr2VoltageCell03.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr2VoltageCell03.Value; }, RecordMode.EnabledByDefault, "String 2 Cell 3 voltage");
                new ElementData(bindedEqu, 27, StrPtrWithParams.New(CStr.CellX, 4), StrPtrWithParams.New(CStr.StringX, 2), null, Unit.Volt, () => { return CoStr2VoltageCell04.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr2VoltageCell04.Value; }, RecordMode.EnabledByDefault, "String 2 Cell 4 voltage");

                // String 3 takes IDs 31 to 37 and reads the CoStr3 entries.
                new ElementData(bindedEqu, 31, CStr.Voltage, StrPtrWithParams.New(CStr.StringX, 3), null, Unit.Volt, () => { return CoStr3Vbus.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr3Vbus.Value; }, RecordMode.EnabledByDefault, "String 3 Bus Voltage");
                new ElementData(bindedEqu, 32, CStr.Current, StrPtrWithParams.New(CStr.StringX, 3), null, Unit.Ampere, () => { return CoStr3Ibat.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr3Ibat.Value; }, RecordMode.EnabledByDefault, "String 3 Current");
                new ElementData(bindedEqu, 33, CStr.Temperature, StrPtrWithParams.New(CStr.StringX, 3), null, Unit.DegreeCelsius, () => { return CoStr3Temperature.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr3Temperature.Value; }, RecordMode.EnabledByDefault, "String 3 Temperature");

                new ElementData(bindedEqu, 34, StrPtrWithParams.New(CStr.CellX, 1), StrPtrWithParams.New(CStr.StringX, 3), null, Unit.Volt, () => { return CoStr3VoltageCell01.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr3VoltageCell01.Value; }, RecordMode.EnabledByDefault, "String 3 Cell 1 voltage");
                new ElementData(bindedEqu, 35, StrPtrWithParams.New(CStr.CellX, 2), StrPtrWithParams.New(CStr.StringX, 3), null, Unit.Volt, () => { return CoStr3VoltageCell02.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr3VoltageCell02.Value; }, RecordMode.EnabledByDefault, "String 3 Cell 2 voltage");
                new ElementData(bindedEqu, 36, StrPtrWithParams.New(CStr.CellX, 3), StrPtrWithParams.New(CStr.StringX, 3), null, Unit.Volt, () => { return CoStr3VoltageCell03.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr3VoltageCell03.Value; }, RecordMode.EnabledByDefault, "String 3 Cell 3 voltage");
                new ElementData(bindedEqu, 37, StrPtrWithParams.New(CStr.CellX, 4), StrPtrWithParams.New(CStr.StringX, 3), null, Unit.Volt, () => { return CoStr3VoltageCell04.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr3VoltageCell04.Value; }, RecordMode.EnabledByDefault, "String 3 Cell 4 voltage");

                // String 4 takes IDs 41 to 47. Its last cell, ID 47, is the highest data ID either
                // branch creates.
                new ElementData(bindedEqu, 41, CStr.Voltage, StrPtrWithParams.New(CStr.StringX, 4), null, Unit.Volt, () => { return CoStr4Vbus.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr4Vbus.Value; }, RecordMode.EnabledByDefault, "String 4 Bus Voltage");
                new ElementData(bindedEqu, 42, CStr.Current, StrPtrWithParams.New(CStr.StringX, 4), null, Unit.Ampere, () => { return CoStr4Ibat.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr4Ibat.Value; }, RecordMode.EnabledByDefault, "String 4 Current");
                new ElementData(bindedEqu, 43, CStr.Temperature, StrPtrWithParams.New(CStr.StringX, 4), null, Unit.DegreeCelsius, () => { return CoStr4Temperature.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr4Temperature.Value; }, RecordMode.EnabledByDefault, "String 4 Temperature");

                new ElementData(bindedEqu, 44, StrPtrWithParams.New(CStr.CellX, 1), StrPtrWithParams.New(CStr.StringX, 4), null, Unit.Volt, () => { return CoStr4VoltageCell01.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr4VoltageCell01.Value; }, RecordMode.EnabledByDefault, "String 4 Cell 1 voltage");
                new ElementData(bindedEqu, 45, StrPtrWithParams.New(CStr.CellX, 2), StrPtrWithParams.New(CStr.StringX, 4), null, Unit.Volt, () => { return CoStr4VoltageCell02.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr4VoltageCell02.Value; }, RecordMode.EnabledByDefault, "String 4 Cell 2 voltage");
                new ElementData(bindedEqu, 46, StrPtrWithParams.New(CStr.CellX, 3), StrPtrWithParams.New(CStr.StringX, 4), null, Unit.Volt, () => { return CoStr4VoltageCell03.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr4VoltageCell03.Value; }, RecordMode.EnabledByDefault, "String 4 Cell 3 voltage");
                new ElementData(bindedEqu, 47, StrPtrWithParams.New(CStr.CellX, 4), StrPtrWithParams.New(CStr.StringX, 4), null, Unit.Volt, () => { return CoStr4VoltageCell04.Value.ToString("F1", StringMgr.TheNumberFormat); }, delegate () { return CoStr4VoltageCell04.Value; }, RecordMode.EnabledByDefault, "String 4 Cell 4 voltage");

            }
        }

        /// <summary>
        /// Only the Bcm2V variant gets a configuration element: ID 1, the shunt rating.
        /// </summary>
        public void AddToConfigTable(Equipment bindedEqu)
        {
            if (MyBcmType == BcmType.Bcm2V)
            {
                // The getter formats Shunt1Config with two decimals. The setter passes the field
                // by ref to TryParseAndWriteFloat with bounds 0 and 100000, then returns Ok
                // whatever the parse outcome. The final Range argument receives Shunt1Config's
                // value at bind time, because a float field passed as an argument is copied.
                new ElementConfig(bindedEqu, 1, CStr.RatingAmps, CStr.Current, null, Unit.Ampere, () => { return Shunt1Config.ToString("F2", StringMgr.TheNumberFormat); }, delegate (string value) { value.TryParseAndWriteFloat(ref Shunt1Config, 0.0f, 100000.0f); return Elements.SomeEnum.SetValueCode.Ok; }, "Shunt max", SomeFunctions.Range(0, 10000, Shunt1Config));
            }
        }

        public void AddToControlTable(IdKeyedCollectionOfElements<ElementControl> tableControl)
        {
            // no control
        }

        /// <summary>
        /// Hardware information comes straight from the 0x1009 entry built in InitExentsionBcm2V.
        /// </summary>
        public override IEntry HwInfo => OdManufacturerHardwareVersion;
        public override IEntry SwInfo
        {
            // Returns the 0x100A entry. The catch branch falls back to the base default
            // SwInfoDefault.
            get { try { return OdManufacturerSoftwareVersion; } catch { return SwInfoDefault; } }
        }
        public override IEntry ProductName {
            // Returns the 0x1008 device-name entry, with ProductNameDft as the catch fallback.
            get { try { return OdManufacturerDeviceName; } catch { return ProductNameDft; } }
        }
    }
}
