/*
 * Models a CANopen extension node that reads, for each string, a bus voltage, a current, a
 * temperature and cell voltages from object 0x6404. It also reads a shunt setting from 0x2010 and
 * the standard identity strings from 0x1008 to 0x100A. The constructor fixes the type to Bcm2V and
 * then builds the object-dictionary entries. AutoCreateEquipmentTables then registers description,
 * data and config elements whose delegates read those entries each time they are evaluated. The
 * data layout follows MyBcmType: Bcm2V shows one string of 24 cells, and Bcm12V shows four strings
 * of four cells each. A shunt value entered through the config table is held in Shunt1Config and
 * passed, together with its device entry, to the base-class helper on each RefreshSlow call.
 */
using BcmType = ZalmeMex.Devices.CanOpen.Telletia.BcmType;
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using static ZalmeMex.Models.LssDevs;
using System.Xml.Serialization;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes {
  /// <summary>
  /// Adds BCM-specific entries and equipment elements on top of CanOpenNode, and overrides the
  /// identity properties and RefreshSlow. All of its readings are public fields, so other code can
  /// read the entries directly as well as through the elements.
  /// </summary>
  public class NodeExtensionAlphaBcm2V : CanOpenNode {

     #region Public data members
     public SensorsAndActuators MySensorsAndActuators;
     /// <summary>
     /// Selects which layout AddToDataTable, AddToConfigTable, RefreshSlow and TotalBatteryCurrent
     /// use. The constructor sets it to Bcm2V. Because it is a public field it can be changed
     /// later, but the data and config rows are built from whatever value it holds when
     /// AutoCreateEquipmentTables runs.
     /// </summary>
     public BcmType MyBcmType;

     #region Object Dictionary
     /// <summary>
     /// Summary readings for strings 1 to 4. InitExentsionBcm2V creates only the string 1 entries,
     /// at sub-indices 27, 26 and 25 of 0x6404.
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
     /// Cell voltages of string 1, one entry for each of sub-indices 1 to 24 of 0x6404. The Bcm2V
     /// layout shows all 24, while the Bcm12V layout shows only the first four.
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
     /// Cells 1 to 4 of strings 2 to 4. They are referenced only by the Bcm12V layout of
     /// AddToDataTable.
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
     /// Device-side entry for the shunt setting at 0x2010, sub-index 25. RefreshSlow pairs it with
     /// Shunt1Config.
     /// </summary>
     public OdEntFloat CoConfigShunt;


     /// <summary>
     /// Identity strings from the standard CANopen objects 0x1008 (device name), 0x1009 (hardware
     /// version) and 0x100A (software version). They are held as segmented entries because a
     /// visible string can be longer than the 4 bytes that an expedited SDO transfer carries.
     /// </summary>
     public OdEntSegmented OdManufacturerDeviceName;
     public OdEntSegmented OdManufacturerHardwareVersion;
     public OdEntSegmented OdManufacturerSoftwareVersion;
     /// <summary>
     /// Locally held shunt value. As a float field it starts at 0 until the config-table setter
     /// writes it. It is passed by value to CheckAndUpdateIfNecessary in RefreshSlow.
     /// </summary>
     public float Shunt1Config;


     #endregion
     #endregion

     #region Constructor
     /// <summary>
     /// The base constructor runs first with the globals, the bus and the device info. The type is
     /// then fixed to Bcm2V and NodeFullyCreated is set before InitExentsionBcm2V builds the
     /// entries. Until that last call returns, every entry field is still null, so nothing that
     /// reads them may run earlier in this constructor.
     /// </summary>
     public NodeExtensionAlphaBcm2V(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
        : base(compasMonitoringGlobals, localCANOpen, dic) {
        MyBcmType = BcmType.Bcm2V;
        MyCanOpenNodeType = CanOpenNodeType.Extensions;
        NodeFullyCreated = true;
        InitExentsionBcm2V();
     }
     #endregion

     /// <summary>
     /// The whole decision is delegated to LssBcm.IsOfMyType, which comes in through the static
     /// import of LssDevs. This method adds no check of its own.
     /// </summary>
     public static bool NodeIsOfMyType(CanOpenNode anode) {
         return LssBcm.IsOfMyType(anode);
     }

     /// <summary>
     /// Creates one OdEntFloat for each reading. Each is tied to this node and given a short tag,
     /// the object index, a sub-index, two further numbers and a delegate that converts the raw
     /// value. Adding a reading means another line in the same pattern with its own tag and
     /// sub-index. The method is public, and calling it again replaces every entry field with a new
     /// object.
     /// </summary>
     public void InitExentsionBcm2V() {
                // String 1 summary values sit after the 24 cell sub-indices: current at 25,
                // temperature at 26 and bus voltage at 27. The delegates chosen for temperature
                // and current name a signed 16-bit source, while the one for bus voltage names an
                // unsigned source.
                CoStr1Temperature = new OdEntFloat(this, "T1", 0x6404, 26, 2, 5000, SomeDelegates.FloatFromSint16DivBy10);
                CoStr1Vbus = new OdEntFloat(this, "V1", 0x6404, 27, 2, 2000, SomeDelegates.FloatDivideBy100FromUint16);
                CoStr1Ibat = new OdEntFloat(this, "C1", 0x6404, 25, 2, 2000, SomeDelegates.FloatFromSint16DivBy10);

                // Cell n of string 1 maps to sub-index n of 0x6404 with tag VCn. For example, VC17
                // reads sub-index 17. Every cell uses the same delegate and the same two numeric
                // arguments.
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

                // The shunt setting lives in a separate object, 0x2010, at sub-index 25 with the
                // tag CMax. That sub-index coincides with string 1's current under 0x6404, but the
                // two entries do not clash because their object index differs.
                CoConfigShunt = new OdEntFloat(this, "CMax", 0x2010, 25, 4, 20000, SomeDelegates.FloatDivideBy100FromUint16);


        // Identity objects read at sub-index 0 with the same numeric arguments. Each line fills
        // its own field, so the order of the three lines does not matter.
        OdManufacturerHardwareVersion = new OdEntSegmented(this, 0x1009, 0, 0u, 3600000);
        OdManufacturerDeviceName = new OdEntSegmented(this, 0x1008, 0, 0u, 3600000);
        OdManufacturerSoftwareVersion = new OdEntSegmented(this, 0x100A, 0, 0u, 3600000);
     }

     #region Interface to public
     /// <summary>
     /// Adds up only the current readings whose Valid flag is set, and gives 0.0 when none is
     /// valid. For example, in Bcm12V with string currents of 1.5, invalid, 2.0 and -0.5, the
     /// result is 1.5 + 2.0 - 0.5 = 3.0. Negative currents reduce the total rather than being
     /// skipped.
     /// </summary>
     public double TotalBatteryCurrent {
         get {
             double ret = 0.0;

             if (CoStr1Ibat.Valid)
                 ret += CoStr1Ibat.Value;

             // Strings 2 to 4 are consulted only for Bcm12V. For Bcm2V the result is string 1's
             // current alone, or 0.0 if that reading is not valid.
             if (MyBcmType == BcmType.Bcm12V) {
                 if (CoStr2Ibat.Valid)
                     ret += CoStr2Ibat.Value;

                 if (CoStr3Ibat.Valid)
                     ret += CoStr3Ibat.Value;

                 if (CoStr4Ibat.Valid)
                     ret += CoStr4Ibat.Value;
             }

             return ret;
         }
     }
     /// <summary>
     /// Registers this node's elements on the equipment in a fixed order: description, data, alarm,
     /// config, control. The alarm and control steps add nothing, so only the description, data and
     /// config tables receive elements.
     /// </summary>
     public override void AutoCreateEquipmentTables(Equipment equipment) {
        AddToDescriptionTable(equipment);
        AddToDataTable(equipment);
        AddToAlarmTable(equipment.TableAlarm);
        AddToConfigTable(equipment);
        AddToControlTable(equipment.TableControl);
     }
     /// <summary>
     /// Only the Bcm2V layout has a shunt setting to keep in step, so for any other type this
     /// override does nothing. Shunt1Config is passed by value, so the helper cannot change the
     /// field itself.
     /// </summary>
     public override void RefreshSlow() {
        if (MyBcmType == BcmType.Bcm2V) {
           CheckAndUpdateIfNecessary(Shunt1Config, CoConfigShunt);
        }
     }
     /// <summary>
     /// Adds four identity rows with ids 1, 3, 4 and 21. Each lambda reads its entry when the
     /// element calls it, not when the row is created, so a string that arrives from the device
     /// later still appears. The argument after each getter is passed as null.
     /// </summary>
     public void AddToDescriptionTable(Equipment equ) {
           new ElementDescription(equ,
                   1, ("Product Name"), "Product Info", "",
                   () => {
                                 return OdManufacturerDeviceName.GetEntryAsString();
                   },
                   null,
                   "The rectifier product name", SomeEnum.LicOptions.Asset);

           new ElementDescription(equ,
                   3, ("Hardware Revision"), "Product Info", "",
                           () => {
                                 return OdManufacturerHardwareVersion.GetEntryAsString();
                           },
                           null,
                   "The rectifier hardware revision. (With CAN capable Rectifiers)", SomeEnum.LicOptions.Asset);

           new ElementDescription(equ,
                   4, ("Software Reference"), "Product Info", "",
                           () => {
                                 return OdManufacturerSoftwareVersion.GetEntryAsString();
                           },
                           null,
                   "The rectifier software reference. This corresponds to the Mitra 12NC (With CAN capable rectifiers)", SomeEnum.LicOptions.Asset);


           // The node id is formatted with the program's shared culture rather than the thread's
           // culture, so the text does not change with the machine's locale.
           new ElementDescription(equ, 21,
                   "CAN Node Id", "CAN Bus", "",
                           () => {
                                return MyNodeId.ToString(CompasStaticVars.TheCultureInfo);
                           },
                           null,
                   "The CAN Bus Node ID", SomeEnum.LicOptions.Basic);

     }
     /// <summary>
     /// Adds no alarm elements. AutoCreateEquipmentTables still calls it as one of its five steps.
     /// </summary>
     public void AddToAlarmTable(CollectionOfElements<ElementAlarm> tableAlarm) {

     }

     /// <summary>
     /// Builds the data rows for the current MyBcmType. Every lambda captures this node and reads
     /// the entry field when it is evaluated. If MyBcmType is neither Bcm2V nor Bcm12V, no data
     /// rows are added.
     /// </summary>
     public void AddToDataTable(Equipment bindedEqu) {

        if (MyBcmType == BcmType.Bcm2V) {
            // Bcm2V layout: the summary rows use ids 11 to 13. Each row gets a text getter with
            // one decimal and a numeric getter for the raw float. For example, a bus voltage of
            // 53.46 shows as 53.5.
            new ElementData(bindedEqu, 11, "String Bus Voltage", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1Vbus.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1Vbus.Value; }, true , "String Bus Voltage");
            new ElementData(bindedEqu, 12, "String Current", "String", "", SomeEnum.Unit.Ampere, () => { return CoStr1Ibat.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1Ibat.Value; }, true , "String Current");
            new ElementData(bindedEqu, 13, "String Temperature", "String", "", SomeEnum.Unit.DegreeCelcius, () => { return CoStr1Temperature.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1Temperature.Value; }, true , "String Temperature");



            // Cell k of the single string gets id 20 + k, so cell 1 is id 21 and cell 24 is id 44.
            // Cell text uses two decimals, so 2.231 shows as 2.23, while the numeric getter keeps
            // the full float.
            new ElementData(bindedEqu, 21, "String Cell 1", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell01.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell01.Value; }, true , "String Cell 1 voltage");
            new ElementData(bindedEqu, 22, "String Cell 2", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell02.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell02.Value; }, true , "String Cell 2 voltage");
            new ElementData(bindedEqu, 23, "String Cell 3", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell03.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell03.Value; }, true , "String Cell 3 voltage");
            new ElementData(bindedEqu, 24, "String Cell 4", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell04.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell04.Value; }, true , "String Cell 4 voltage");
            new ElementData(bindedEqu, 25, "String Cell 5", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell05.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell05.Value; }, true , "String Cell 5 voltage");
            new ElementData(bindedEqu, 26, "String Cell 6", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell06.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell06.Value; }, true , "String Cell 6 voltage");
            new ElementData(bindedEqu, 27, "String Cell 7", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell07.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell07.Value; }, true , "String Cell 7 voltage");
            new ElementData(bindedEqu, 28, "String Cell 8", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell08.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell08.Value; }, true , "String Cell 8 voltage");
            new ElementData(bindedEqu, 29, "String Cell 9", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell09.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell09.Value; }, true , "String Cell 9 voltage");
            new ElementData(bindedEqu, 30, "String Cell 10", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell10.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell10.Value; }, true , "String Cell 10 voltage");
            new ElementData(bindedEqu, 31, "String Cell 11", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell11.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell11.Value; }, true , "String Cell 11 voltage");
            new ElementData(bindedEqu, 32, "String Cell 12", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell12.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell12.Value; }, true , "String Cell 12 voltage");
            new ElementData(bindedEqu, 33, "String Cell 13", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell13.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell13.Value; }, true , "String Cell 13 voltage");
            new ElementData(bindedEqu, 34, "String Cell 14", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell14.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell14.Value; }, true , "String Cell 14 voltage");
            new ElementData(bindedEqu, 35, "String Cell 15", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell15.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell15.Value; }, true , "String Cell 15 voltage");
            new ElementData(bindedEqu, 36, "String Cell 16", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell16.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell16.Value; }, true , "String Cell 16 voltage");
            new ElementData(bindedEqu, 37, "String Cell 17", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell17.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell17.Value; }, true , "String Cell 17 voltage");
            new ElementData(bindedEqu, 38, "String Cell 18", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell18.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell18.Value; }, true , "String Cell 18 voltage");
            new ElementData(bindedEqu, 39, "String Cell 19", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell19.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell19.Value; }, true , "String Cell 19 voltage");
            new ElementData(bindedEqu, 40, "String Cell 20", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell20.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell20.Value; }, true , "String Cell 20 voltage");
            new ElementData(bindedEqu, 41, "String Cell 21", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell21.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell21.Value; }, true , "String Cell 21 voltage");
            new ElementData(bindedEqu, 42, "String Cell 22", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell22.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell22.Value; }, true , "String Cell 22 voltage");
            new ElementData(bindedEqu, 43, "String Cell 23", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell23.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell23.Value; }, true , "String Cell 23 voltage");
            new ElementData(bindedEqu, 44, "String Cell 24", "String", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell24.Value.ToString("F2", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell24.Value; }, true , "String Cell 24 voltage");
            return;
        }

        // Bcm12V layout: string n has its bus voltage, current and temperature at ids n*10+1 to
        // n*10+3, and cells 1 to 4 at n*10+4 to n*10+7. For example, string 3 cell 2 is id 35. All
        // text here, cells included, uses one decimal, so 2.231 shows as 2.2.
        if (MyBcmType == BcmType.Bcm12V) {
            new ElementData(bindedEqu, 11, "String 1 Bus Voltage", "String 1", "", SomeEnum.Unit.Volt, () => { return CoStr1Vbus.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1Vbus.Value; }, true , "String 1 Bus Voltage");
            new ElementData(bindedEqu, 12, "String 1 Current", "String 1", "", SomeEnum.Unit.Ampere, () => { return CoStr1Ibat.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1Ibat.Value; }, true , "String 1 Current");
            new ElementData(bindedEqu, 13, "String 1 Temperature", "String 1", "", SomeEnum.Unit.DegreeCelcius, () => { return CoStr1Temperature.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1Temperature.Value; }, true , "String 1 Temperature");

            new ElementData(bindedEqu, 14, "String 1 Cell 1", "String 1", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell01.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell01.Value; }, true , "String 1 Cell 1 voltage");
            new ElementData(bindedEqu, 15, "String 1 Cell 2", "String 1", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell02.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell02.Value; }, true, "String 1 Cell 2 voltage");
            new ElementData(bindedEqu, 16, "String 1 Cell 3", "String 1", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell03.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell03.Value; }, true, "String 1 Cell 3 voltage");
            new ElementData(bindedEqu, 17, "String 1 Cell 4", "String 1", "", SomeEnum.Unit.Volt, () => { return CoStr1VoltageCell04.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr1VoltageCell04.Value; }, true, "String 1 Cell 4 voltage");

            // String 2 starts at id 21. These ids reuse numbers that the Bcm2V layout gives to
            // cells, which works because a single call builds only one layout.
            new ElementData(bindedEqu, 21, "String 2 Bus Voltage", "String 2", "", SomeEnum.Unit.Volt, () => { return CoStr2Vbus.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr2Vbus.Value; }, true, "String 2 Bus Voltage");
            new ElementData(bindedEqu, 22, "String 2 Current", "String 2", "", SomeEnum.Unit.Ampere, () => { return CoStr2Ibat.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr2Ibat.Value; }, true, "String 2 Current");
            new ElementData(bindedEqu, 23, "String 2 Temperature", "String 2", "", SomeEnum.Unit.DegreeCelcius, () => { return CoStr2Temperature.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr2Temperature.Value; }, true, "String 2 Temperature");

            new ElementData(bindedEqu, 24, "String 2 Cell 1", "String 2", "", SomeEnum.Unit.Volt, () => { return CoStr2VoltageCell01.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr2VoltageCell01.Value; }, true, "String 2 Cell 1 voltage");
            new ElementData(bindedEqu, 25, "String 2 Cell 2", "String 2", "", SomeEnum.Unit.Volt, () => { return CoStr2VoltageCell02.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr2VoltageCell02.Value; }, true, "String 2 Cell 2 voltage");
            new ElementData(bindedEqu, 26, "String 2 Cell 3", "String 2", "", SomeEnum.Unit.Volt, () => { return CoStr2VoltageCell03.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr2VoltageCell03.Value; }, true, "String 2 Cell 3 voltage");
            new ElementData(bindedEqu, 27, "String 2 Cell 4", "String 2", "", SomeEnum.Unit.Volt, () => { return CoStr2VoltageCell04.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr2VoltageCell04.Value; }, true, "String 2 Cell 4 voltage");


            new ElementData(bindedEqu, 31, "String 3 Bus Voltage", "String 3", "", SomeEnum.Unit.Volt, () => { return CoStr3Vbus.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr3Vbus.Value; }, true, "String 3 Bus Voltage");
            new ElementData(bindedEqu, 32, "String 3 Current", "String 3", "", SomeEnum.Unit.Ampere, () => { return CoStr3Ibat.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr3Ibat.Value; }, true, "String 3 Current");
            new ElementData(bindedEqu, 33, "String 3 Temperature", "String 3", "", SomeEnum.Unit.DegreeCelcius, () => { return CoStr3Temperature.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr3Temperature.Value; }, true, "String 3 Temperature");

            new ElementData(bindedEqu, 34, "String 3 Cell 1", "String 3", "", SomeEnum.Unit.Volt, () => { return CoStr3VoltageCell01.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr3VoltageCell01.Value; }, true, "String 3 Cell 1 voltage");
            new ElementData(bindedEqu, 35, "String 3 Cell 2", "String 3", "", SomeEnum.Unit.Volt, () => { return CoStr3VoltageCell02.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr3VoltageCell02.Value; }, true, "String 3 Cell 2 voltage");
            new ElementData(bindedEqu, 36, "String 3 Cell 3", "String 3", "", SomeEnum.Unit.Volt, () => { return CoStr3VoltageCell03.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr3VoltageCell03.Value; }, true, "String 3 Cell 3 voltage");
            new ElementData(bindedEqu, 37, "String 3 Cell 4", "String 3", "", SomeEnum.Unit.Volt, () => { return CoStr3VoltageCell04.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr3VoltageCell04.Value; }, true, "String 3 Cell 4 voltage");


            new ElementData(bindedEqu, 41, "String 4 Bus Voltage", "String 4", "", SomeEnum.Unit.Volt, () => { return CoStr4Vbus.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr4Vbus.Value; }, true, "String 4 Bus Voltage");
            new ElementData(bindedEqu, 42, "String 4 Current", "String 4", "", SomeEnum.Unit.Ampere, () => { return CoStr4Ibat.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr4Ibat.Value; }, true, "String 4 Current");
            new ElementData(bindedEqu, 43, "String 4 Temperature", "String 4", "", SomeEnum.Unit.DegreeCelcius, () => { return CoStr4Temperature.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr4Temperature.Value; }, true, "String 4 Temperature");

            new ElementData(bindedEqu, 44, "String 4 Cell 1", "String 4", "", SomeEnum.Unit.Volt, () => { return CoStr4VoltageCell01.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr4VoltageCell01.Value; }, true, "String 4 Cell 1 voltage");
            new ElementData(bindedEqu, 45, "String 4 Cell 2", "String 4", "", SomeEnum.Unit.Volt, () => { return CoStr4VoltageCell02.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr4VoltageCell02.Value; }, true, "String 4 Cell 2 voltage");
            new ElementData(bindedEqu, 46, "String 4 Cell 3", "String 4", "", SomeEnum.Unit.Volt, () => { return CoStr4VoltageCell03.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr4VoltageCell03.Value; }, true, "String 4 Cell 3 voltage");
            new ElementData(bindedEqu, 47, "String 4 Cell 4", "String 4", "", SomeEnum.Unit.Volt, () => { return CoStr4VoltageCell04.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return CoStr4VoltageCell04.Value; }, true, "String 4 Cell 4 voltage");
        }

     }

     /// <summary>
     /// Only Bcm2V nodes get a config row. The getter shows Shunt1Config with two decimals. The
     /// setter parses the text into Shunt1Config by reference, passing 0 and 100000 to the parse
     /// helper, and reports Ok. RefreshSlow later passes the stored value to
     /// CheckAndUpdateIfNecessary with CoConfigShunt. The Range argument is evaluated once, when
     /// this method runs, using Shunt1Config's value at that moment.
     /// </summary>
     public void AddToConfigTable(Equipment bindedEqu) {
        if (MyBcmType == BcmType.Bcm2V) {
           new ElementConfig(bindedEqu, 1, "String Shunt Calibration", "Shunt", "", SomeEnum.Unit.Ampere,
              () => { return Shunt1Config.ToString("F2", CompasStaticVars.TheNumberFormat); },
              (value) => { SomeFunctions.TryParseAndWriteFloat(value, ref Shunt1Config, 0.0f, 100000.0f); return SomeEnum.SetValueCode.Ok; }, "Shunt max" , SomeFunctions.Range(0, 10000, Shunt1Config));
        }
     }
     /// <summary>
     /// Adds no control elements. It is the last of the five steps in AutoCreateEquipmentTables.
     /// </summary>
     public void AddToControlTable(CollectionOfElements<ElementControl> tableControl) {

     }

     /// <summary>
     /// Reads the hardware version string from object 0x1009. Any exception from reading the entry
     /// is caught by the bare catch, and the base class's HwInfoDefault is returned instead, so a
     /// failed read does not reach the caller.
     /// </summary>
     public override string HwInfo {
        get {
           try {
              return OdManufacturerHardwareVersion.GetEntryAsString();
           } catch {
              return HwInfoDefault;
           }
        }
     }
     /// <summary>
     /// Same pattern as HwInfo, for the software version at 0x100A, falling back to SwInfoDefault
     /// on any exception.
     /// </summary>
     public override string SwInfo {
        get {
           try {
              return OdManufacturerSoftwareVersion.GetEntryAsString();
           } catch {
              return SwInfoDefault;
           }
        }
     }
     /// <summary>
     /// Same pattern for the device name at 0x1008, falling back to ProductNameDefault. The
     /// description table's Product Name row reads the same entry, but it has no such fallback.
     /// </summary>
     public override string ProductName {
        get {
           try {
              return OdManufacturerDeviceName.GetEntryAsString();
           } catch {
              return ProductNameDefault;
           }
        }
     }
     #endregion
  }
}
