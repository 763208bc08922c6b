using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Security;
using ZalmeMex.Can;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Inventory;
using static ZalmeMex.Models.LssDevs;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// Node for the shunt multiplexer module: identity strings, the input count, 16 input readings
    /// and 16 shunt-size readings, each published through equipment tables.
    /// </summary>
    public class NodeExtensionShuntMux : CanOpenNode
    {
        /// <summary>
        ///  Lookup table to identify differnt OD entries within this type of
        ///  CANopen node
        ///  e.g., I1..I16 allow getting the input current value, as
        ///  measured/reported by this node, in /mA, while I1ShuntSize..I16ShuntSize
        ///  represent the shunt sizes of those inputs.
        /// </summary>
        public enum OdId
        {
            /// <summary>
            /// The loops rely on I1..I16 and I1ShuntSize..I16ShuntSize staying contiguous and in
            /// this order, because they step with id++ and pair the two ranges by position.
            /// </summary>
            ManufacturerDeviceName,
            ManufacturerSoftwareVersion,
            TextSerialNumber,
            DeviceName,
            NumberofInputs,
            I1,
            I2,
            I3,
            I4,
            I5,
            I6,
            I7,
            I8,
            I9,
            I10,
            I11,
            I12,
            I13,
            I14,
            I15,
            I16,
            I1ShuntSize,
            I2ShuntSize,
            I3ShuntSize,
            I4ShuntSize,
            I5ShuntSize,
            I6ShuntSize,
            I7ShuntSize,
            I8ShuntSize,
            I9ShuntSize,
            I10ShuntSize,
            I11ShuntSize,
            I12ShuntSize,
            I13ShuntSize,
            I14ShuntSize,
            I15ShuntSize,
            I16ShuntSize
        }

        /// <summary>
        /// Shunt sizes in amps are held per input here, keyed by the I*ShuntSize ids; they start at
        /// 800 and are scaled against the 50 A per 50 mV reference below.
        /// </summary>
        public Equipments.SensorsAndActuators MySensorsAndActuators;

        /// <summary>
        /// OD Entry Objects 
        /// For use to collect data from the node or set parameters
        /// </summary>
        public Dictionary<OdId, OdEntSegmented> SegmentedOdEntries;
        public Dictionary<OdId, OdEntUInt> UIntOdEntries;
        public Dictionary<OdId, OdEntFloat> FloatOdEntries;

        //Auto creation of Equipment
        //data
        public Dictionary<OdId, ElementData> DataElements;
        //configuration
        public Dictionary<OdId, ElementConfig> ConfigElements;

        //Nodes configuration objects
        private Dictionary<OdId, float> ShuntSizeConfig;

        /// <summary>
        /// One shunt
        /// </summary>

        private const float shuntConfigAmpsPer50mV = 50.0f; //e.g., 50A shunt provides 50mV



        public NodeExtensionShuntMux(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
            //Declare Object Dictionary
            SegmentedOdEntries = new Dictionary<OdId, OdEntSegmented>();
            UIntOdEntries = new Dictionary<OdId, OdEntUInt>();
            FloatOdEntries = new Dictionary<OdId, OdEntFloat>();

            //Initialize data elements
            DataElements = new Dictionary<OdId, ElementData>();
            //Initialize configuration elements
            ConfigElements = new Dictionary<OdId, ElementConfig>();

            //Initialize config
            ShuntSizeConfig = new Dictionary<OdId, float>();

            // InitInfo is kept reachable through the end of the constructor.
            GC.KeepAlive(InfoCO);
            MyCanOpenNodeType = CanOpenNodeType.ShuntMux;


            //Can update this boolean value
            NodeFullyCreated = true;
            // Called after NodeFullyCreated is set, so the flag is already true while the
            // dictionaries are still empty.
            InitObjectDictionary();

        }

        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return LssAdioShuntMuxType.IsOfMyType(anode);
        }

        public void InitObjectDictionary()
        {
            //  USERS
            // For each parameter to be read from the OD should be included in
            // the appropriate OdEnt* dictionary.  Each entry has a human-readable OdId,
            // the equivalent 16-bit index, the subindex byte, and whatever delegate
            // function can be used to extract/convert/combine/create a value
            // for the equivalent variable once it 'arrives' from the node.
            //

            SegmentedOdEntries.Add(OdId.ManufacturerDeviceName, new OdEntSegmented(this, 0x1008, 0x00, 32, 24 * 3600 * 1000));
            // Identity strings use a refresh period of 24 h (24*3600*1000 = 86 400 000 ms), since
            // they do not change at run time.
            SegmentedOdEntries.Add(OdId.ManufacturerSoftwareVersion, new OdEntSegmented(this, 0x100A, 0x00, 32, 24 * 3600 * 1000));
            SegmentedOdEntries.Add(OdId.TextSerialNumber, new OdEntSegmented(this, 0x2004, 0x00, 32, 24 * 3600 * 1000));

            SegmentedOdEntries.Add(OdId.DeviceName, new OdEntSegmented(this, 0x2061, 00, 32, 24 * 3600 * 1000));

            // Subindex 0 of 0x6404 holds the input count; subindexes 1..16 of the same index hold
            // the readings below.
            UIntOdEntries.Add(OdId.NumberofInputs, new OdEntUInt(this, "", 0x6404, 0x00, 1, 24*3600*1000,SomeDelegates.OdUIntDelegateNothing));

            //loop to create the 16 od instances
            byte subind = 1;
            // Input readings refresh every 5000 ms and arrive as a signed 16-bit value divided by
            // 100, so a raw value of -1234 gives -12.34.
            for (OdId id = OdId.I1; id <= OdId.I16; id++)
            {
                FloatOdEntries.Add(id,
                                   new OdEntFloat(this, "", 0x6404, subind++, 2, 5000, SomeDelegates.FloatDivideBy100FromSint16));

            }

            //loop to create the 16 od instances
            subind = 1;
            // Shunt readings come from 0x2010 subindexes 1..16 as unsigned 16-bit values divided
            // by 100, refreshed daily.
            for (OdId id = OdId.I1ShuntSize; id <= OdId.I16ShuntSize; id++)
            {
                FloatOdEntries.Add(id,
                                   new OdEntFloat(this, "", 0x2010, subind++, 4, 24 * 3600 * 1000, SomeDelegates.FloatDivideBy100FromUint16));

            }

            //Initialize config
            InitializeShuntSizeDefaults();
        }

        private void InitializeShuntSizeDefaults()
        {
            for (OdId id = OdId.I1ShuntSize; id <= OdId.I16ShuntSize; id++)
            {
                // Default shunt size of 800 A for every input until it is set through the config
                // table.
                ShuntSizeConfig.Add(id, 800.0f);
            }
        }

        public override void AutoCreateEquipmentTables(Equipment equipment)
        {
            AddToDescriptionTable(equipment);
            AddToDataTable(equipment);
            AddToAlarmTable(equipment);
            AddToConfigTable(equipment);
            AddToControlTable(equipment);
        }

        /// <summary>
        /// When fast refreshes aren't needed, this is periodically called
        /// to update the data the monitor holds.
        /// </summary>
        public override void RefreshSlow()
        {
            // only manually-configured reads and any auto 'regular' background reads are needed
            for (OdId id = OdId.I1ShuntSize; id <= OdId.I16ShuntSize; id++)
            {
                // Only the shunt-size entries are checked here; the input readings are not
                // refreshed by this method.
                CheckAndUpdateIfNecessary(shuntConfigAmpsPer50mV, FloatOdEntries[id]);
            }
        }

        #region Description Table

        /// <summary>
        /// Add description data elements to the description data table of the equipment.
        /// </summary>
        /// <param name="equ"></param>
        public void AddToDescriptionTable(Equipment equ)
        {
            new ElementDescription(equ, 1, "Product Name", "Product Info", "",
                                   () => SegmentedOdEntries[OdId.ManufacturerDeviceName].GetEntryAsString(),
                                   null, "The device product name", SomeEnum.LicOptions.Asset);
            new ElementDescription(equ, 2, "Hardware Revision", "Product Info", "",
                                   () => TheObjDictStdDeviceEntry.OdRevisionNumber.ValueString,
                                   null, "The device hardware revision code.", SomeEnum.LicOptions.Asset);
            new ElementDescription(equ, 3, "Firmware Version", "Product Info", "",
                                   () => SegmentedOdEntries[OdId.ManufacturerSoftwareVersion].GetEntryAsString(),
                                   null, "The version of the firmware running on the device.", SomeEnum.LicOptions.Asset);
            new ElementDescription(equ, 4, "Serial Number", "Product Info", "",
                                   () => SegmentedOdEntries[OdId.TextSerialNumber].GetEntryAsString(),
                                   null, "The manufacturer serial number of the device.", SomeEnum.LicOptions.Asset);

            // Description index 21 sits apart from the product-info group at 1..4.
            new ElementDescription(equ, 21, "CAN Node Id", "CAN Bus", "",
                                   () => MyNodeId.ToString(CompasStaticVars.TheCultureInfo),
                                   null, "The CAN Bus Node ID", SomeEnum.LicOptions.Basic);
        }
        #endregion

        #region Alarm Table

        /// <summary>
        /// Add alarm data elements to the alarm table of the equipment.
        /// </summary>
        /// <param name="equ"></param>
        public void AddToAlarmTable(Equipment equ)
        {
        }

        #endregion

        #region Data Table

        /// <summary>
        /// Add Data Elements to the data table of the equipment.
        /// </summary>
        /// <param name="bindedEqu"></param>
        public void AddToDataTable(Equipment bindedEqu)
        {
            DataElements.Add(OdId.NumberofInputs,
                             new ElementData(bindedEqu, 1, "The number of current inputs.", "I/O Information", "",
                                             SomeEnum.Unit.None,
                                             () =>
                                             UIntOdEntries[OdId.NumberofInputs].Value.ToString("D",
                                                                                               CompasStaticVars.
                                                                                                   TheNumberFormat),
                                             () => UIntOdEntries[OdId.NumberofInputs].Value, false,
                                             "The number of analog inputs on the device."));

            //base index
            uint index = 10;
            // shuntSizeOD advances in step with id, so input In is paired with InShuntSize.
            OdId shuntSizeOD = OdId.I1ShuntSize;
            //Loop
            for (OdId id = OdId.I1; id <= OdId.I16; id++)
            {
                //Save index in local variable, because it's local to loop 
                //and you cannot put an anonymous function into loop !!!!
                //Use for delegation
                OdId id2 = id;
                //name
                //element index must be between 1 and num inputs, not between 0 and num-1
                int name = 1 + (int)id2 - (int)OdId.I1;

                // The copy is captured by the lambdas below, so each one keeps its own shunt id
                // rather than the final value of the loop variable.
                OdId localShuntSize = shuntSizeOD;


                // Current = reading × shunt size / 50. A reading of 25.00 with an 800 A shunt
                // gives 25 × 800 / 50 = 400 A.
                DataElements.Add(id2,
                                 new ElementData(bindedEqu, index++, "Current " + name.ToString(), "Current Inputs", "",
                                                 SomeEnum.Unit.Ampere,
                                                 () =>
                                                 //NB: value in millivolts will be shunt-equivalent x 50mV
                                                 (FloatOdEntries[id2].Value * ShuntSizeConfig[localShuntSize] / shuntConfigAmpsPer50mV).ToString("F2",CompasStaticVars.TheNumberFormat),
                                                 () =>
                                                 { return (object)(FloatOdEntries[id2].Value * ShuntSizeConfig[localShuntSize] / shuntConfigAmpsPer50mV); },
                                                 false, "Current Input for shunts up to +/-50mV."));

                // Data indexes run from 10 to 25, one per input.
                shuntSizeOD++;
             }
        }
        #endregion

        #region Config Table

        /// <summary>
        /// Add config data elements to the config table of the equipment.
        /// </summary>
        /// <param name="bindedEqu"></param>
        public void AddToConfigTable(Equipment bindedEqu)
        {
            //base index
            uint index = 10;
            OdId shuntSizeOD = OdId.I1ShuntSize;
            // Each input takes two config indexes, Name then Shunt Size, so they run from 10 to
            // 41.
            for (OdId id = OdId.I1; id <= OdId.I16; id++)
            {
                //Save index in local variable, because it's local to loop 
                //and you cannot put an anonymous function into loop !!!!
                //Use for delegation
                OdId id2 = id;

                //element index must be between 1 and num inputs, not between 0 and num-1
                int name = 1 + (int)id2 - (int)OdId.I1;


                // Reads and writes the name of the DataElements entry, so AddToDataTable has to
                // run before this table is used.
                ConfigElements.Add(id2,
                                   new ElementConfig(bindedEqu, index++, "Name", "Current " + name, "",
                                                     SomeEnum.Unit.None, 
                                                     () => DataElements[id2].Name, 
                                                     value =>
                                                                 {
                                                                     DataElements[id2].Name = value;
                                                                     return SomeEnum.SetValueCode.Ok;
                                                                 },
                                                     "The name of the current input.", null));
                OdId localShuntSize = shuntSizeOD;
                ConfigElements.Add(shuntSizeOD,
                                   new ElementConfig(bindedEqu, index++, "Shunt Size", "Current " + name, "",
                                                     SomeEnum.Unit.Ampere,
                                                     () => ShuntSizeConfig[localShuntSize].ToString("F0",CompasStaticVars.TheNumberFormat),
                                                     value =>
                                                     {
                                                         float floatVal = 0;
                                                         // Values outside 0..100000 are rejected with
                                                         // BadArgument and leave the stored size unchanged. A
                                                         // size of 0 makes the reported current 0.
                                                         if (SomeFunctions.TryParseAndWriteFloat(value, ref floatVal,
                                                                                                 0, 100000))
                                                         {
                                                             ShuntSizeConfig[localShuntSize] = floatVal;
                                                             return SomeEnum.SetValueCode.Ok;
                                                         }
                                                         return SomeEnum.SetValueCode.BadArgument;
                                                     },
                                                     "Shunt max",
                                                     SomeFunctions.Range(0, 100000, ShuntSizeConfig[localShuntSize])));
                shuntSizeOD++;
             }
        }

        #endregion

        #region Control Table

        public void AddToControlTable(Equipment equ)
        {
        }

        #endregion

        #region Public Method

        #region HWInfo
        /// <summary>
        /// Falls back to the default text if the revision entry cannot be read.
        /// </summary>
        public override string HwInfo
        {
            get
            {
                try
                {
                    return TheObjDictStdDeviceEntry.OdRevisionNumber.ToString();
                }
                catch
                {
                    return HwInfoDefault;
                }
            }
        }
        #endregion
        #region SW Info

        /// <summary>
        /// Any read failure gives SwInfoDefault rather than an exception to callers such as the
        /// node HTML page.
        /// </summary>
        public override string SwInfo
        {
            get
            {
                try
                {
                    return SegmentedOdEntries[OdId.ManufacturerSoftwareVersion].GetEntryAsString();
                }
                catch
                {
                    return SwInfoDefault;
                }
            }
        }
        #endregion

        #region Product Name

        public override string ProductName
        {
            get
            {
                try
                {
                    return SegmentedOdEntries[OdId.ManufacturerDeviceName].GetEntryAsString();
                }
                catch
                {
                    return ProductNameDefault;
                }
            }
        }
        #endregion

        #endregion

    }
}
