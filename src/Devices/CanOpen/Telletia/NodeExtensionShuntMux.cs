/*
 * Turns a multi-input shunt current-measurement CANopen node into equipment data. It declares
 * object-dictionary entries for identity strings, an input count, sixteen input readings and
 * sixteen shunt sizes, then exposes them as description, data and configuration elements of a
 * sensors-and-actuators equipment. The constructor creates every dictionary and then calls
 * InitObjectDictionary, which fills the entry dictionaries and seeds a local shunt rating for each
 * input. The element getters and setters are lambdas that read those dictionaries only when
 * called, so a current is computed at read time from the raw input value and the local rating.
 * TryToIntegrateInSite attaches the node to site equipment through a proxy.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.CanOpen.Telletia
{
    public class NodeExtensionShuntMux : NodeExtension, IManageMyIntegration
    {
        /// <summary>
        /// The loops step through this enum with ++ and derive input numbers by subtraction, so
        /// I1..I16 and I1ShuntSize..I16ShuntSize must each stay contiguous and in order; a member
        /// inserted inside either run would shift the pairings.
        /// </summary>
        public enum OdId
        {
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
            I16ShuntSize,
        }

        public SensorsAndActuators MySensorsAndActuators;   
        
        /// <summary>
        /// Each entry dictionary holds only the ids added in InitObjectDictionary, so indexing one
        /// with any other id throws KeyNotFoundException. FloatOdEntries holds both the sixteen
        /// inputs and the sixteen shunt sizes.
        /// </summary>
        public Dictionary<OdId, OdEntSegmented> SegmentedOdEntries;  
        public Dictionary<OdId, OdEntUInt> UIntOdEntries;               
        public Dictionary<OdId, OdEntFloat> FloatOdEntries;      

        /// <summary>
        /// DataElements is keyed by NumberofInputs and I1..I16; ConfigElements is keyed by I1..I16
        /// for the name settings and by I1ShuntSize..I16ShuntSize for the rating settings.
        /// </summary>
        public Dictionary<OdId, ElementData> DataElements;
        public Dictionary<OdId, ElementConfig> ConfigElements;

        // Stores local configuration for shunt sizes
        private readonly Dictionary<OdId, float> _shuntSizeConfig;

        public NodeExtensionShuntMux(CanOpenMgr localCanOpenMgr, DeviceInfoCanNode dic)
            : base(localCanOpenMgr, dic)
        {
            GC.KeepAlive(InfoCo);
                                                                                  
            // Specific init
            //=======================

            SegmentedOdEntries = new Dictionary<OdId, OdEntSegmented>();
            UIntOdEntries = new Dictionary<OdId, OdEntUInt>();
            FloatOdEntries = new Dictionary<OdId, OdEntFloat>();

            DataElements = new Dictionary<OdId, ElementData>();
            ConfigElements = new Dictionary<OdId, ElementConfig>();
            // This must exist before InitObjectDictionary runs, because that call seeds it with
            // the default ratings.
            _shuntSizeConfig = new Dictionary<OdId, float>();

            MyCanOpenNodeType = CanOpenNodeType.Extensions;

            NodeFullyCreated = true;

            // Runs last so that all target dictionaries already exist. Because Dictionary.Add
            // rejects duplicate keys, a second call to this public method throws
            // ArgumentException.
            InitObjectDictionary();
        }

        public void InitObjectDictionary()
        {
            // 1st : all types Segmented
            //=============================

            SegmentedOdEntries.Add(OdId.ManufacturerDeviceName,
                new OdEntSegmented(this,
                    "ManufName",  0x1008, 0x00, 32, 86400000));
            SegmentedOdEntries.Add(OdId.ManufacturerSoftwareVersion,
                new OdEntSegmented(this,
                    "DevSoft",   0x100A, 0x00, 32, 86400000));
            SegmentedOdEntries.Add(OdId.TextSerialNumber,
                new OdEntSegmented(this,
                    "DevSerial", 0x2004, 0x00, 32, 86400000));
            SegmentedOdEntries.Add(OdId.DeviceName,
                new OdEntSegmented(this,
                    "DevName", 0x2061, 0x00, 32, 86400000));

            // 2nd all types UInt
            //====================================
            
            UIntOdEntries.Add(OdId.NumberofInputs,
                new OdEntUInt(this,
                             "",
                    0x6402, 0x00, 1, 86400000, 
                    SomeDelegates.OdUIntDelegateNothing));

            // Sub-index 0 of 0x6402 is already used by NumberofInputs, so the inputs start at 1:
            // I1 maps to sub-index 1 and I16 to sub-index 16.
            var nextSubIndex = Convert.ToByte(1);         
            for (var id = OdId.I1; id <= OdId.I16; id++)
            {
                FloatOdEntries.Add(id,
                    new OdEntFloat(this,
                        "", 0x6402, nextSubIndex++, 2, 5000,
                        SomeDelegates.FloatDivideBy100FromSint16));
            }

            // The counter restarts for object 0x2010, so I1ShuntSize maps to 0x2010 sub-index 1
            // and I16ShuntSize to sub-index 16.
            nextSubIndex = Convert.ToByte(1);
            for (var id = OdId.I1ShuntSize; id <= OdId.I16ShuntSize; id++)
            {
                FloatOdEntries.Add(id,
                    new OdEntFloat(this,
                        "", 0x2010, nextSubIndex++, 4, 86400000,
                        SomeDelegates.FloatDivideBy100FromUint16));
            }

            // The current readings and the rating settings use these local values rather than the
            // I*ShuntSize entries.
            InitializeShuntSizeDefaults();
        }

        private void InitializeShuntSizeDefaults()
        {
            for (var id = OdId.I1ShuntSize; id <= OdId.I16ShuntSize; id++)
            {
                _shuntSizeConfig.Add(id, 800); // Default to 800 A
            }
        }

        #region X. Integration in equipment

        /// <summary>
        /// The name getters and setters in the config table index DataElements, so they work only
        /// after AddToDataTable has filled it. Binding a second time would throw on duplicate
        /// dictionary keys.
        /// </summary>
        public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
        {
            AddToDescriptionTable(equipment);
            AddToDataTable(equipment);
            AddToAlarmTable(equipment);
            AddToConfigTable(equipment);
            AddToControlTable(equipment);
        }

            #endregion

        /// <summary>
        /// Only the sixteen shunt-size entries are polled here, through the base class helper.
        /// </summary>
        public override void RefreshSlow()
        {
            for (var shunSizeId = OdId.I1ShuntSize; shunSizeId <= OdId.I16ShuntSize; shunSizeId++)
            {
                CheckAndUpdateIfNecessary(50, FloatOdEntries[shunSizeId]);
            }
        }

        #region X. fill equipment structure

        /// <summary>
        /// The value lambdas read the entries when the description is shown, so they report
        /// whatever has been read from the node by then.
        /// </summary>
        public void AddToDescriptionTable(Equipment equ)
        {
            new ElementDescription(equ, 1,
                CStrGeneric.ProductName,
                CStrGeneric.Description,
                CStrGeneric.ProductInfo,
                () => SegmentedOdEntries[OdId.ManufacturerDeviceName].GetEntryAsString(),
                null, CStrHelp.DeviceProductName.Str);

            new ElementDescription(equ, 2,
                CStrGeneric.HardwareRevision,
                CStrGeneric.Description,
                CStrGeneric.ProductInfo,
                () => TheObjDictStdDeviceEntry.OdRevisionNumber.ValueString,
                null, CStrHelp.DeviceHardwareRevCode.Str);

            new ElementDescription(equ, 3,
                CStrGeneric.FirmwareVersion,
                CStrGeneric.Description,
                CStrGeneric.ProductInfo,
                () => SegmentedOdEntries[OdId.ManufacturerSoftwareVersion].GetEntryAsString(),
                null, CStrHelp.VersionOfFirmwareRunning.Str);

            new ElementDescription(equ, 4,
                CStrGeneric.SerialNumber,
                CStrGeneric.Description,
                CStrGeneric.ProductInfo,
                () => SegmentedOdEntries[OdId.TextSerialNumber].GetEntryAsString(),
                null, CStrHelp.ManufactureSerialNumberOfDevice.Str);           

            // Formats the node id with the application culture, not the thread culture.
            new ElementDescription(equ, 21,
                CStrGeneric.CanOpenNodeId, CStrGeneric.Description,
                CStrGeneric.CanBus,
                () => MyNodeId.ToString(StringMgr.TheCultureInfo), null,
                CStrSensAct.CANBusNodeId.Str);
        }

        public void AddToAlarmTable(Equipment equ)
        {
        }

        /// <summary>
        /// Adds the input count as element 1 and then one current element per input.
        /// </summary>
        public void AddToDataTable(Equipment bindedEqu)
        {
            // elements
            //-----------------
            DataElements.Add(OdId.NumberofInputs,
                new ElementData(bindedEqu, 1, 
                    CStrSensAct.NumberOfAnalogInputs, CStrSensAct.IoInformation, null,
                    Unit.NoneNumber, () => UIntOdEntries[OdId.NumberofInputs].Value.ToString("D",StringMgr.TheNumberFormat),
                    () => UIntOdEntries[OdId.NumberofInputs].Value,
                    RecordMode.DisabledByDefault,"The number of analog inputs on the device."));
            
            // The data elements for I1..I16 are numbered 10 through 25.
            uint elementIndex = 10;
            var shuntSizeId = OdId.I1ShuntSize;
            for (var anaInputId = OdId.I1; anaInputId <= OdId.I16; anaInputId++)
            {
                // These copies give each lambda its own values. A C# for-loop variable is shared
                // across iterations, so capturing anaInputId directly would make every lambda see
                // its final value (I16 + 1, which is I1ShuntSize).
                var index = anaInputId;
                var shuntSizeIndex = shuntSizeId;
                // Gives the 1-based input number. For example, I5 has value 9 and I1 has value 5,
                // so ii = 1 + 9 - 5 = 5.
                int ii = 1 + (int)index - (int)OdId.I1;
                // The current is the raw value times the rating divided by 50. For example, a raw
                // value of 25 with the default rating of 800 gives 25 * 800 / 50 = 400, shown as
                // "400.00". A rating of 0 gives 0.
                DataElements.Add(index,
                    new ElementData(bindedEqu, elementIndex++,
                        StrPtrWithParams.New(CStrSensAct.CurrentN, ii),
                        CStrSensAct.CurrentInputs, null,
                        Unit.Ampere, () => (FloatOdEntries[index].Value * _shuntSizeConfig[shuntSizeIndex]/50).ToString("F2",StringMgr.TheNumberFormat),
                        () => FloatOdEntries[index].Value * _shuntSizeConfig[shuntSizeIndex]/50,
                        RecordMode.DisabledByDefault, CStrSensAct.ShuntInputHelp.Str));

                // Advances together with anaInputId so that input n always pairs with shunt size
                // n.
                shuntSizeId++;
            }
        }

        /// <summary>
        /// Each input gets two consecutive config elements, a name and then a rating, so the
        /// indices run from 10 to 41.
        /// </summary>
        public void AddToConfigTable(Equipment bindedEqu)
        {
            uint elementIndex = 10;

            var shuntSizeId = OdId.I1ShuntSize;

            for (var anaInputId = OdId.I1; anaInputId <= OdId.I16; anaInputId ++)
            {
                var index = anaInputId;
                int ii = 1 + (int)index - (int)OdId.I1;

                // The name getter returns the paired data element's current name. The setter
                // replaces that name through StrPtr.GetUpdatedIfDifferent and always reports Ok.
                ConfigElements.Add(index,
                    new ElementConfig(bindedEqu, elementIndex++,
                        CStrGeneric.Name, 
                        StrPtrWithParams.New(CStrSensAct.CurrentN, ii),
                        null, Unit.NoneString,() => DataElements[index].NamePtr.Str, 
                        (value) => { DataElements[index].NamePtr =
                            StrPtr.GetUpdatedIfDifferent(value, DataElements[index].NamePtr);
                            // No validation happens on this path; any string is accepted.
                            return SomeEnum.SetValueCode.Ok; },
                            CStrSensAct.NameOfTheCurrentInput.Str, null));

                // This copy is captured per iteration for the same reason as index.
                var shuntSizeIndex = shuntSizeId;
                ConfigElements.Add(shuntSizeIndex,
                    new ElementConfig(bindedEqu, elementIndex++,
                        CStrGeneric.RatingAmps, 
                        StrPtrWithParams.New(CStrSensAct.CurrentN, ii),
                        null, Unit.Ampere, 
                        () => _shuntSizeConfig[shuntSizeIndex].ToString("F0", StringMgr.TheNumberFormat),
                        (value) => {
                            // The rating must parse and fall within 0 to 100000. If it does not,
                            // BadArgument is returned and the stored rating stays as it was.
                            float newValue = 0;
                            if (SomeFunctions.TryParseAndWriteFloat(value,
                                    ref newValue,
                                    0,
                                    100000))
                            {
                                // Only the local dictionary changes here. The next current reading
                                // picks up the new rating at once through the data lambdas.
                                _shuntSizeConfig[shuntSizeIndex] = newValue;
                                return SomeEnum.SetValueCode.Ok;
                            }
                            else
                                return SomeEnum.SetValueCode.BadArgument;
                        },
                         "Shunt max",
                        SomeFunctions.Range(0,100000, _shuntSizeConfig)
                        ));

                // Keeps the rating for input n keyed by I(n)ShuntSize.
                shuntSizeId++;
            }
        }

        public void AddToControlTable(Equipment equ)
        {
        }
    
        #endregion

        /// <summary>
        /// The hardware info comes from the standard device entry, not from this node's own
        /// dictionaries.
        /// </summary>
        public override IEntry HwInfo => TheObjDictStdDeviceEntry.OdRevisionNumber;
        public override IEntry SwInfo
        {
            get
            {
                // The key is added in the constructor. The catch falls back to the base default
                // whenever the lookup throws.
                try
                {
                    return SegmentedOdEntries[OdId.ManufacturerSoftwareVersion];
                }
                catch
                {
                    return SwInfoDefault;
                }
            }
        }

        public override IEntry ProductName
        {
            get
            {
                // If the lookup throws, ProductNameDft is returned instead.
                try
                {
                    return SegmentedOdEntries[OdId.ManufacturerDeviceName];
                }
                catch
                {
                    return ProductNameDft;
                }
            }
        }


        #region IManageMyIntegration

        /// <summary>
        /// Looks up or creates the site equipment for this node id, wraps it in a proxy and links
        /// this extension to it. Always returns true; exceptions from these calls propagate to the
        /// caller.
        /// </summary>
        public bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {
            var equ = SensorsAndActuators.CreateOrGetFromDeviceInventory(
                inventoryMgr.CompasGlobalsLink,
                inventoryMgr.Site, MyNodeId);
            
            var proxySens = ProxySensorsAndActuators.BindWithSensorsAndActuators(equ);
            proxySens.LinkWithCanOpenNodeExtension(this);

            return true;
        }
       
        #endregion
    
    }
}
