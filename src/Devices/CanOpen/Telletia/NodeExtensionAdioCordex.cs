/*
 * Sets up a CANopen extension node whose inputs and outputs depend on the revision number reported
 * through LSS. The constructor turns that revision into channel counts and feature flags, then
 * creates one object-dictionary entry per channel plus the device name and version entries.
 * BindWithSensorsAndActuators wraps those entries in linkable objects and attaches them to the
 * equipment, with read-only description elements. RefreshSlow writes back the packed relay states,
 * the ground-fault enable and the LVD mapping. RefreshSlow uses relay, ground-fault and LVD
 * objects that only BindWithSensorsAndActuators creates, so binding has to happen first.
 */
using System;
using ZalmeMex.Equipments;
using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;
using System.Collections.Generic;
using ZalmeMex.EquLinkables.Ixdefen;

namespace ZalmeMex.Devices.CanOpen.Telletia {
    public class NodeExtensionAdioCordex:NodeExtension {
        public NodeExtensionAdioCordex(CanOpenMgr localCanOpenMgr, DeviceInfoCanNode dictionaryOfDevices)
            : base(localCanOpenMgr, dictionaryOfDevices) {

            _digitalInputsEntries = new Dictionary<uint, EntBoolCfDelegateK>();
            // A revision not handled by DetectOptionsOfAdio leaves every count at zero and every
            // flag false, so only the name and version entries below get created.
            DetectOptionsOfAdio(InfoCo.LssInfo.RevisionNumber, out _numberCurrent, out _numberVoltageInput, out _numberDigitalInput, out _numberRelay, out _numberTemperatureInput, out _numberOfHallSensors, out _lvdMappingIsPresent, out _lvdOverridedIsPresent, out _gfdReadIsPresent);

            // For revision 40 this is 4 current + 4 voltage + 4 temperature = 12 analog entries.
            _numberOfAnalogInput = _numberCurrent + _numberVoltageInput + _numberTemperatureInput;
            if (_numberDigitalInput > 0) {
                // A single one-byte entry at 0x6000 sub 1 carries all digital inputs, one bit per
                // input.
                _odGpi = new OdEntUInt(this, "DI", 0x6000, 1, 1, 1000, SomeDelegates.OdUIntDelegateNothing);
                for (uint i = 1; i <= _numberDigitalInput; i++) {
                    // Input i reads bit i-1, so DI3 uses mask 1 << 2 = 4; mask is declared inside
                    // the loop, so each lambda captures its own value.
                    uint mask = ((uint)1 << ((int)i - 1));


                    // The lambda reads _odGpi.Value on every evaluation, so the entry follows the
                    // latest received byte rather than a snapshot.
                    EntBoolCfDelegateK entBoolCfDelegateK = new EntBoolCfDelegateK(this, "DI" + i, () => (SomeFunctions.ByteToBool(_odGpi.Value & mask)), null);

                    // Keys run from 1 to the input count and are reused in
                    // BindWithSensorsAndActuators to build the linkable IDs.
                    _digitalInputsEntries.Add(i, entBoolCfDelegateK);

                }
            }

            if (_numberRelay > 0) {
                _linkableOutputRelays = new LinkableOutputRelay[_numberRelay];

                // One status byte per started group of eight relays: 12 relays give 2 entries, 6
                // relays give 1.
                uint numberOfRelayStatus = (uint)Math.Ceiling(((float)_numberRelay) / 8);
                _odGpo = new OdEntUInt[numberOfRelayStatus];
                for (int i = 0; i < numberOfRelayStatus; i++) {
                    // Byte i goes to 0x6200 sub i+1, named DO0, DO1 and so on.
                    _odGpo[i] = new OdEntUInt(this, "DO" + i, 0x6200, (byte)(i + 1), 1, 10000, SomeDelegates.OdUIntDelegateNothing);
                }
            }
            if (_lvdMappingIsPresent) {
                
                // The override entry exists only together with the mapping; otherwise
                // _odLvdOverrideIsActive stays null and is passed as such to LinkableLvdMapping.
                if (_lvdOverridedIsPresent) {
                    _odLvdOverrideIsActive = new OdEntBool(this, "alLvdOverride", 0x2100, 0, 1, 10000);
                    
                }

                _odLvdMapping = new OdEntUInt(this, "LvdMap", 0x2101, 1, 4, 15000, SomeDelegates.OdUIntDelegateNothing);
                    
            }

            // Analog entries share index 0x6403 with one running subindex across voltage, then
            // temperature, then current; for revision 41 that gives V1, V2 at sub 1-2, T3, T4 at
            // sub 3-4 and I5 at sub 5. BindWithSensorsAndActuators reads the array back in the
            // same order, so both orders must change together.
            if (_numberOfAnalogInput > 0) {
                int indexForInputs = 0;
                _odAnalogInput = new OdEntFloat[_numberOfAnalogInput];
                if (_numberVoltageInput > 0) {
                    for (int i = 0; i < _numberVoltageInput; i++) {
                        _odAnalogInput[indexForInputs] = new OdEntFloat(this, "V" + (indexForInputs + 1), 0x6403, (byte)(indexForInputs + 1), 4, 10000, SomeDelegates.FloatFromReel);
                        indexForInputs++;
                    }

                }
                if (_numberTemperatureInput > 0) {
                    // Only the array is allocated here; its elements are created during binding.
                    _linkableAnalogTemparatures = new LinkableAnalogTemperature[_numberTemperatureInput];
                    for (int i = 0; i < _numberTemperatureInput; i++) {
                        _odAnalogInput[indexForInputs] = new OdEntFloat(this, "T" + (indexForInputs + 1), 0x6403, (byte)(indexForInputs + 1), 4, 10000, SomeDelegates.FloatFromReel);
                        indexForInputs++;
                    }

                }
                if (_numberCurrent > 0) {
                    _linkableShunts = new LinkableShunt[_numberCurrent];
                    for (int i = 0; i < _numberCurrent; i++) {
                        _odAnalogInput[indexForInputs] = new OdEntFloat(this, "I" + (indexForInputs + 1), 0x6403, (byte)(indexForInputs + 1), 4, 10000, SomeDelegates.FloatFromReel);
                        indexForInputs++;
                    }

                }

                // The ground-fault entries are created only inside the analog block, so the flag
                // has an effect only on a revision that also has analog inputs.
                if (_gfdReadIsPresent) {
                    _odGfdMinimalResistance = new OdEntFloat(this, "GfdmRes", 0x2030, 5, 4, 15000, SomeDelegates.FloatFromReelDivideBy1000);
                    _odGfdCurrent = new OdEntFloat(this, "GfdmRes", 0x6403, 10, 4, 15000, SomeDelegates.FloatFromReel);
                    _odGfdEnabled = new OdEntBool(this, "GfdEnabled", 0x2040, 1, 1, 15000);

                }
            }

            // Indices 0x1008, 0x1009 and 0x100A are the standard CANopen manufacturer device name,
            // hardware version and software version objects.
            _odManufacturerDeviceName = new OdEntSegmented(this, "DevName", 0x1008, 0, 32, 7200000);
            _odManufacturerHardwareVersion = new OdEntSegmented(this, "HwVer", 0x1009, 0, 32, 7260000);
            _odManufacturerSoftwareVersion = new OdEntSegmented(this, "SwVer", 0x100a, 0, 32, 7320000);
            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            // Set after every entry above exists.
            NodeFullyCreated = true;
        }



        public override void BindWithSensorsAndActuators(SensorsAndActuators equipment) {



            // IDs follow 70+n and 69+2n: DI1 gets 71 and 71, DI2 gets 72 and 73, DI3 gets 73 and
            // 75.
            foreach (uint idInList in _digitalInputsEntries.Keys) {
                new LinkableDigitalInput(idInList, CStrGeneric.DigitalInput,
                    InternalStr.New("D" + idInList), _digitalInputsEntries[idInList]).InitAndGetCollection(
                    CollectionOfLinkable, 0, (uint)(10 * 7 + idInList), 0, (uint)(10 * 6 + 9 + idInList * 2), 0).LinkWithEquipment(equipment);
            }

            for (uint i = 0; i < _numberRelay; i++) {
                // Relays are numbered from 1; the array slots filled here are what RefreshSlow
                // reads.
                _linkableOutputRelays[i] = new LinkableOutputRelay(equipment, i + 1, CStrGeneric.Relay);


                uint idOd;

                // Odd IDs from 121, so relay 1 uses 121, relay 2 uses 123, and the same ID fills
                // all five positions below.
                idOd = (uint)(121 + i * 2);

                _linkableOutputRelays[i].InitAndGetCollection(CollectionOfLinkable, idOd, idOd, idOd, idOd, idOd).
                    LinkWithEquipment(equipment);


            }

            // aiCount walks _odAnalogInput in the constructor's voltage, temperature, current
            // order so each wrapper gets its own entry.
            int aiCount = 0;
            for (int i = 0; i < _numberVoltageInput; i++) {
                AddVoltageData(equipment, i + 1, _odAnalogInput[aiCount]);
                aiCount++;
            }

            for (int i = 0; i < _numberTemperatureInput; i++) {
                // Every temperature input gets the same fixed conversion parameters; only its
                // number and entry differ.
                _linkableAnalogTemparatures[i] = new LinkableAnalogTemperature(100, 273, 2.33f, 3.83f, true, i + 1, _odAnalogInput[aiCount]);
                _linkableAnalogTemparatures[i].InitAndGetCollection(CollectionOfLinkable, 0, (uint)(i + 1), (uint)(i + 1), 0, 0).LinkWithEquipment(equipment);
                aiCount++;

            }

            for (int i = 0; i < _numberCurrent; i++) {
                _linkableShunts[i] = new LinkableShunt((uint)(i + 1), _odAnalogInput[aiCount]);

                // Shunt n (from 1) uses IDs 70+n and 40+n.
                _linkableShunts[i].InitAndGetCollection(CollectionOfLinkable, 0, 0, (uint)(70 + 1 + i), (uint)(40 + 1 + i), 0).LinkWithEquipment(equipment);
                aiCount++;
            }

            if (_gfdReadIsPresent) {
                // Pairs the minimum-resistance and current entries in one object whose IsEnabled
                // result RefreshSlow sends to the device.
                _linkableGroundFaultDetection = new LinkableGroundFaultDetection(_odGfdMinimalResistance, _odGfdCurrent);
                _linkableGroundFaultDetection.InitAndGetCollection(CollectionOfLinkable, 0, 160, 160, 160, 0).LinkWithEquipment(equipment);
            }
            if (_lvdMappingIsPresent) {
                // Gets the relay count and the override entry, which is null unless the override
                // flag was set.
                _lvdMapping = new LinkableLvdMapping(_numberRelay, _odLvdOverrideIsActive);
                _lvdMapping.InitAndGetCollection(CollectionOfLinkable, 0, 180, 0, 180, 0).LinkWithEquipment(equipment);
            }


            // The lambdas are evaluated when the element is read, so values received later are
            // shown.
            new ElementDescription(equipment, 01, CStrGeneric.ProductName, CStrGeneric.ProductInfo, null,
                () => ProductName.ValueString, null, "The product name of the ADIO.");

            new ElementDescription(equipment, 04, CStrGeneric.SoftwareVersion,
                CStrGeneric.ProductInfo, null,
                () => SwInfo.ValueString, null, "The firmware version of the ADIO.");

            // Falls back to the unknown string when no LSS information is available.
            new ElementDescription(equipment, 05, CStrGeneric.SerialNumber, CStrGeneric.ProductInfo, null,
                () => (InfoCo.LssInfo==null ) ? CStrApi.Unknown.Str : InfoCo.LssInfo.SerialNumber.ToString(), null, "The Serial number version of the ADIO.");

            // Node ID is formatted with the application culture and tied to the Basic license
            // level.
            new ElementDescription(equipment, 21, CStrGeneric.CanOpenNodeId, CStrGeneric.CanBus, null,
                () => (InfoCo.NodeId.ToString(StringMgr.TheCultureInfo)), null, CStrHelp.CanNodeIdHelp.Str, LicInfo.Basic);

        }


        /// <summary>
        /// Every output starts at zero or false, so only revisions 39, 40 and 41 produce channels;
        /// the hall sensor count stays zero for all three.
        /// </summary>
        private static void DetectOptionsOfAdio(uint adioRevisionNumber, out uint currentNumber, out uint voltageInputNumber, out uint digitalInputNumber, out uint relayNumber, out uint temperatureInputNumber, out uint gallSensorsNumber, out bool lvdMappingPresent, out bool lvdOverridedPresent, out bool gfdReadPresent) {
            currentNumber = 0;
            voltageInputNumber = 0;
            digitalInputNumber = 0;
            relayNumber = 0;
            temperatureInputNumber = 0;
            gallSensorsNumber = 0;
            lvdMappingPresent = false;
            lvdOverridedPresent = false;
            gfdReadPresent = false;
            switch (adioRevisionNumber) {
                case 39:
                    currentNumber = 6;
                    break;
                case 41:
                    currentNumber = 1;
                    voltageInputNumber = 2;
                    digitalInputNumber = 4;
                    relayNumber = 6;
                    temperatureInputNumber = 2;
                    gallSensorsNumber = 0;
                    gfdReadPresent = true;
                    break;
                case 40:
                    currentNumber = 4;
                    voltageInputNumber = 4;
                    digitalInputNumber = 8;
                    relayNumber = 12;
                    temperatureInputNumber = 4;
                    lvdMappingPresent = true;
                    lvdOverridedPresent = true;
                    break;
            }
        }





        /// <summary>
        /// The element ID is 90 plus the voltage number, so voltage 1 becomes 91; recording is
        /// disabled by default.
        /// </summary>
        private static void AddVoltageData(Equipment equipmentProxy, int voltageId, OdEntFloat odVoltage) {
            StrPtrWithParams stPtrWithParams = StrPtrWithParams.New(CStrSensAct.VoltageX, voltageId);
            ElementData voltageData = new ElementData(equipmentProxy, (uint)(90 + voltageId), stPtrWithParams, CStrSensAct.VoltageSensors, null, Unit.Volt, odVoltage, RecordMode.DisabledByDefault, "Voltage Measurement Calibrated and filtred from ADIO");




            // Set after construction to mark the value as a Voltage60 type.
            voltageData.DataType = InternalDataTypes.Voltage60;
        }

        /// <summary>
        /// Sends nothing until EquipmentSimpleLink is set.
        /// </summary>
        public override void RefreshSlow() {
            if (EquipmentSimpleLink != null) {
                if (_numberRelay > 0) {
                    //Les états active des relais sont encodés sur 8 bits == 8 relais
                    for (int i = 0; i < _odGpo.Length; i++) {
                        // Bits are built from the lowest relay of the byte upward by doubling mask
                        // each step.
                        uint valueForAllRelay = 0;
                        uint mask = (uint)1;
                        // The end bound stops the last byte at the real relay count: with 12
                        // relays byte 1 covers indices 8 to 11 and leaves its upper four bits
                        // clear.
                        for (int j = i * 8, end = Math.Min(i * 8 + 8, _linkableOutputRelays.Length); j < end; j++) {
                            // The XOR inverts the logic for relays energized by default: an
                            // enabled relay with default energizing leaves its bit clear.
                            if (_linkableOutputRelays[j].EnabledConditionWithPulse ^ _linkableOutputRelays[j].EnergizedByDefault) {
                                valueForAllRelay += mask;
                            }
                            mask = mask * 2;
                        }
                        // The packed byte goes to the DO entry at the same index.
                        CheckAndUpdateIfNecessary(valueForAllRelay, _odGpo[i]);
                    }
                }

                if (_gfdReadIsPresent) {
                    // Sends the ground-fault enable state taken from the linkable object created
                    // during binding.
                    _odGfdEnabled.CheckAndUpdateIfNecessary(this._linkableGroundFaultDetection.IsEnabled());
                }

                if (_lvdMappingIsPresent) {
                    // Sends the current mapping value from the linkable LVD object to the 0x2101
                    // entry.
                    CheckAndUpdateIfNecessary(_lvdMapping.MappingValue, _odLvdMapping);
                }
            }
        }



        /// <summary>
        /// The three identity properties return the segmented entries read from 0x1009, 0x100A and
        /// 0x1008; the description elements use SwInfo and ProductName.
        /// </summary>
        public override IEntry HwInfo { get { return _odManufacturerHardwareVersion; } }
        public override IEntry SwInfo { get { return _odManufacturerSoftwareVersion; } }
        public override IEntry ProductName { get { return _odManufacturerDeviceName; } }

        /// <summary>
        /// Counts and flags are fixed once DetectOptionsOfAdio has run in the constructor.
        /// </summary>
        private readonly uint _numberCurrent;
        private readonly uint _numberVoltageInput;
        private readonly uint _numberDigitalInput;
        private readonly uint _numberRelay;
        private readonly uint _numberTemperatureInput;


        private readonly uint _numberOfAnalogInput;
        private readonly uint _numberOfHallSensors;
        private readonly bool _lvdMappingIsPresent;
        private readonly bool _lvdOverridedIsPresent;
        private readonly bool _gfdReadIsPresent;


        /// <summary>
        /// Maps the same three revisions as DetectOptionsOfAdio to a default product name and
        /// returns an empty string for any other.
        /// </summary>
        public static string GetDefaultProductNameWithRevision(NodeExtensionAdioCordex extensionAdio) {

            switch ((extensionAdio.InfoCo.LssInfo.RevisionNumber)) {
                case 39:
                    return "6I-ADIO";
                case 41:
                    return "HV-ADIO";
                case 40:
                    return "L-ADIO";

            }

            return String.Empty;
        }
   

        /// <summary>
        /// Keyed by 1-based input number; empty when the revision has no digital inputs.
        /// </summary>
        private readonly Dictionary<uint, EntBoolCfDelegateK> _digitalInputsEntries;
        private readonly OdEntUInt _odGpi;


        /// <summary>
        /// One slot per relay, while _odGpo has one entry per eight relays.
        /// </summary>
        private readonly LinkableOutputRelay[] _linkableOutputRelays;
        private readonly OdEntUInt[] _odGpo;



        //Analog Input
        private readonly OdEntFloat[] _odAnalogInput;

        private readonly LinkableAnalogTemperature[] _linkableAnalogTemparatures;
        private readonly LinkableShunt[] _linkableShunts;

        /// <summary>
        /// Not readonly because it is assigned during binding rather than in the constructor.
        /// </summary>
        private LinkableGroundFaultDetection _linkableGroundFaultDetection;
        private readonly OdEntFloat _odGfdMinimalResistance;
        private readonly OdEntFloat _odGfdCurrent;
        private readonly OdEntBool _odGfdEnabled;

        /// <summary>
        /// Also assigned during binding; RefreshSlow reads its MappingValue.
        /// </summary>
        private LinkableLvdMapping _lvdMapping;
        private readonly OdEntUInt _odLvdMapping;
        private readonly OdEntBool _odLvdOverrideIsActive;




        //General Information
        private readonly OdEntSegmented _odManufacturerDeviceName;
        private readonly OdEntSegmented _odManufacturerHardwareVersion;
        private readonly OdEntSegmented _odManufacturerSoftwareVersion;





    }


}
