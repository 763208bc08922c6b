/*
 * Models an ADIO input/output extension node on the CANopen bus whose set of channels depends on
 * its LSS revision number. The constructor first asks DetectOptionsOfAdio for channel counts and
 * feature flags, then creates only the object-dictionary entries that revision has.
 * BindWithSensorsAndActuators later wraps those entries in linkable sensor and relay objects and
 * element descriptions for an equipment. RefreshSlow pushes relay, ground-fault-enable and LVD
 * mapping states back to the node, using objects that only exist once binding has run. The analog
 * entries share one array filled in voltage, temperature, current order, and binding walks the
 * same order, so both places must change together.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using ZalmeMex.Registration;
using ZalmeMex.Strings;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CanOpen.Nodes
{
    using CStr = ZalmeMex.Strings.CStr;
    /// <summary>
    /// Counts and flags are fixed for the life of the node because they come from the revision read
    /// once at construction.
    /// </summary>
    public class NodeAdioCordex : CanOpenNode
    {
        // Contain for each dig input the entries.
        readonly Dictionary<uint, EntBoolDelegate> digitalInputsEntries;
        /// <summary>
        /// Null unless the revision has digital inputs; one value holds every input bit.
        /// </summary>
        readonly OdEntUInt odGpi;
        readonly uint numberCurrent;

        readonly uint numberVoltageInput;
        readonly uint numberDigitalInput;
        readonly uint numberRelay;
        readonly uint numberTemperatureInput;
        /// <summary>
        /// Sum of the current, voltage and temperature inputs, and the length of odAnalogInput.
        /// </summary>
        readonly uint numberOfAnalogInput;


        readonly bool lvdMappingIsPresent;
        readonly bool lvdOverridedIsPresent;

        readonly LinkableOutputRelay[] linkableOutputRelays;
        /// <summary>
        /// One entry per group of eight relays, each carrying the state bits of those eight relays.
        /// </summary>
        readonly OdEntUInt[] odGpo;

        /// <summary>
        /// Voltage entries first, then temperature, then current, indexed by a running counter in
        /// both the constructor and BindWithSensorsAndActuators.
        /// </summary>
        readonly OdEntFloat[] odAnalogInput;
        readonly LinkableAnalogTemperature[] linkableAnalogTemparatures;
        readonly LinkableShunt[] linkableShunts;

        readonly uint numberOfHallSensors;

        /// <summary>
        /// Created during binding; RefreshSlow sends its MappingValue.
        /// </summary>
        LinkableLvdMapping lvdMapping;
        readonly OdEntUInt odLvdMapping;
        readonly OdEntBool odLvdOverrideIsActive;


        readonly bool gfdReadIsPresent;
        /// <summary>
        /// Created during binding; RefreshSlow sends its IsEnabled result.
        /// </summary>
        LinkableGroundFaultDetection linkableGroundFaultDetection;
        readonly OdEntFloat odGfdMinimalResistance;
        readonly OdEntFloat odGfdCurrent;
        readonly OdEntBool odGfdEnabled;

        /// <summary>
        /// These three use the standard CANopen identity indices 0x1008, 0x1009 and 0x100A and back
        /// ProductName, HwInfo and SwInfo.
        /// </summary>
        readonly OdEntSegmented odManufacturerDeviceName;
        readonly OdEntSegmented odManufacturerHardwareVersion;
        readonly OdEntSegmented odManufacturerSoftwareVersion;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeAdioCordex(CompasGlobals compasMonitoringGlobals ,CANOpen localCANOpen, DeviceInfoCanOpenNode dictionaryOfDevices)
            : base(compasMonitoringGlobals ,localCANOpen, dictionaryOfDevices)
        {
            digitalInputsEntries = new Dictionary<uint, EntBoolDelegate>();
            // An unrecognised revision leaves every count at zero and every flag false, so the
            // blocks below create nothing and only the manufacturer entries exist.
            DetectOptionsOfAdio(InfoCO.LssInfo.RevisionNumber, out numberCurrent, out numberVoltageInput, out numberDigitalInput, out numberRelay, out numberTemperatureInput, out numberOfHallSensors, out lvdMappingIsPresent, out lvdOverridedIsPresent, out gfdReadIsPresent);

            numberOfAnalogInput = numberCurrent + numberVoltageInput + numberTemperatureInput;

            //Building of digital input entries
            if (numberDigitalInput > 0)
            {
                odGpi = new OdEntUInt(this, "DI", 0x6000, 1, 1, 1000);

                for (uint i = 1; i <= numberDigitalInput; i++)
                {
                    uint localI = i;
                    // mask is declared inside the loop so each delegate captures its own bit; the
                    // for-loop variable is shared across iterations and would be read at its final
                    // value when the delegate runs. For input 3 the mask is 1 << 2 = 4, so DI3 is
                    // true when bit 2 of odGpi.Value is set.
                    uint mask = ((uint)1) << (int)(i - 1);
                    var  en = new EntBoolDelegate(this, "DI" + localI, delegate { return ((odGpi.Value & mask) != 0); });
                    digitalInputsEntries.Add(i, en);
                }
            }
            //Building of stuffs linked to the relays
            if (numberRelay != 0)
            {
                // Slots stay null here; BindWithSensorsAndActuators fills them.
                linkableOutputRelays = new LinkableOutputRelay[numberRelay];
                // Rounds up to whole groups of eight: 6 relays give 1 entry, 12 relays give 2.
                var numberOfRelayStatus = (uint)Math.Ceiling(numberRelay / 8f);
                odGpo = new OdEntUInt[numberOfRelayStatus];
                for (int i = 0; i < numberOfRelayStatus; i++)
                {
                    // Group i uses subindex i + 1, so relays 1-8 go to subindex 1 and relays 9-12
                    // to subindex 2.
                    odGpo[i] = new OdEntUInt(this, "DO" + i, 0x6200, (byte)(i + 1), 1, 10000);
                }
            }

            //les flag lvd
            if (lvdMappingIsPresent)
            {
                if (lvdOverridedIsPresent)
                {
                    // Only created when the override flag is present as well; in the recognised
                    // revisions both flags are set together.
                    odLvdOverrideIsActive = new OdEntBool(this, "alLvdOverride", 0x2100, 0, 1, 10000);
                }
                odLvdMapping = new OdEntUInt(this, "LvdMap", 0x2101, 1, 4, 15000);
            }

            //Analog input
            if (numberOfAnalogInput > 0)
            {
                odAnalogInput = new OdEntFloat[numberOfAnalogInput];
                // w keeps counting across the three loops, so subindex and name number run on: on
                // revision 40 voltages use subindices 1-4 (V1-V4), temperatures 5-8 (T5-T8) and
                // currents 9-12 (I9-I12).
                int w = 0;
                if (numberVoltageInput > 0)
                {
                    for (var i = 0; i < numberVoltageInput; i++)
                    {
                        odAnalogInput[w] = new OdEntFloat(this, "V" + (w + 1), 0x6403, (byte)(w + 1), 4, 10000, SomeDelegates.FloatFromReel);
                        w++;
                    }
                }

                if (numberTemperatureInput > 0)
                {
                    // Only the analog entries are made here; the temperature objects are created
                    // during binding.
                    linkableAnalogTemparatures = new LinkableAnalogTemperature[numberTemperatureInput];
                    for (var i = 0; i < numberTemperatureInput; i++)
                    {
                        odAnalogInput[w] = new OdEntFloat(this, "T" + (w + 1), 0x6403, (byte)(w + 1), 4, 10000, SomeDelegates.FloatFromReel);
                        w++;
                    }
                }

                if (numberCurrent > 0)
                {
                    linkableShunts = new LinkableShunt[numberCurrent];
                    for (var i = 0; i < numberCurrent; i++)
                    {
                        odAnalogInput[w] = new OdEntFloat(this, "I" + (w + 1), 0x6403, (byte)(w + 1), 4, 10000, SomeDelegates.FloatFromReel);
                        w++;
                    }
                }
                // The ground-fault entries are built only inside the analog-input block; revision
                // 41, the one revision with the flag, has five analog inputs, so they exist there,
                // and its current is read from subindex 0xA, past those five.
                if (gfdReadIsPresent)
                {
                    odGfdMinimalResistance = new OdEntFloat(this, "GfdmRes", 0x2030, 5, 4, 15000, SomeDelegates.FloatFromReelDivideBy1000);
                    odGfdCurrent = new OdEntFloat(this, "GfdmRes", 0x6403, 0xA, 4, 15000, SomeDelegates.FloatFromReel);
                    odGfdEnabled = new OdEntBool(this, "GfdEnabled", 0x2040, 1, 1, 15000);

                }

            }

            odManufacturerDeviceName = new OdEntSegmented(this, 0x1008, 0, 32, 7200000);
            odManufacturerHardwareVersion = new OdEntSegmented(this, 0x1009, 0, 32, 7260000);
            odManufacturerSoftwareVersion = new OdEntSegmented(this, 0x100A, 0, 32, 7320000);

            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            // Set last, after every entry of this revision exists.
            NodeFullyCreated = true;
        }
        /// <summary>
        /// Must run before RefreshSlow can do its work, because it creates the relay, ground-fault
        /// and LVD objects that RefreshSlow reads; each linkable is registered in
        /// CollectionOfLinkable and linked to the given equipment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
        {
            foreach (var i in digitalInputsEntries.Keys)
            {
               // The identifiers depend on the input number: input 1 gives 71 and 71, input 2
               // gives 72 and 73.
               new LinkableDigitalInput(i, CStr.Sensact.DigitalInputs, digitalInputsEntries[i]).InitAndGetCollection(CollectionOfLinkable, 0, 70 + i, 0, 69 + (i * 2), 0).LinkWithEquipment(equipment);
            }
            

            uint j;
            if (numberRelay > 0)
            {
                for (j = 0; j < numberRelay; j++)
                {
                    linkableOutputRelays[j] = new LinkableOutputRelay(equipment, j + 1, CStr.Sensact.Relays);
                    // Each relay uses one identifier in all five slots, stepping by two: relay 1
                    // is 0x79, relay 2 is 0x7B.
                    var idOd = (uint)0x79 + (j * 2);
                    linkableOutputRelays[j].InitAndGetCollection(CollectionOfLinkable, idOd, idOd, idOd, idOd, idOd).LinkWithEquipment(equipment);
                }
            }
           
            // w must follow the voltage, temperature, current order used to fill odAnalogInput, or
            // a linkable would be bound to another channel's entry.
            int w = 0;
            if (numberVoltageInput > 0)
            {
                for (var i = 0; i < numberVoltageInput; i++)
                {
                    AddVoltageData(equipment, i + 1, odAnalogInput[w]);
                    w++;
                }
            }
            if (numberTemperatureInput > 0)
            {
                for (var i = 0; i < numberTemperatureInput; i++)
                {
                    // Temperatures are numbered from i + 1, while their entries are named from w +
                    // 1, so on revision 40 temperature 1 reads entry T5.
                    linkableAnalogTemparatures[i] = new LinkableAnalogTemperature(100f, 273f, 2.33f, 3.83f, true, i + 1, odAnalogInput[w]);
                    linkableAnalogTemparatures[i].InitAndGetCollection(CollectionOfLinkable, 0, (ushort)(i + 1), (ushort)(i + 1), 0, 0).LinkWithEquipment(equipment);
                    w++;
                }
            }

            if (numberCurrent > 0)
            {
                for (var i = 0; i < numberCurrent; i++)
                {
                    linkableShunts[i] = new LinkableShunt((uint)(i + 1), odAnalogInput[w]);
                   // Shunt identifiers step by one from 0x47 and from 0x29.
                   linkableShunts[i].InitAndGetCollection(CollectionOfLinkable, 0, 0, (uint)(0x47 + i), (uint)(0x29 + i), 0).LinkWithEquipment(equipment);
                    w++;
                }
            }

           if (gfdReadIsPresent)
           {
               // Wraps the minimum-resistance and current entries; its enable state is what
               // RefreshSlow writes to odGfdEnabled.
               linkableGroundFaultDetection = new LinkableGroundFaultDetection(odGfdMinimalResistance, odGfdCurrent);
               linkableGroundFaultDetection.InitAndGetCollection(CollectionOfLinkable, 0, 160, 160, 160, 0).LinkWithEquipment(equipment);

           }

            if (lvdMappingIsPresent)
            {
                // Receives the relay count and the override entry, which is null when the override
                // flag is absent.
                lvdMapping= new LinkableLvdMapping(numberRelay, odLvdOverrideIsActive);
                lvdMapping.InitAndGetCollection(CollectionOfLinkable, 0, 180, 0, 180, 0).LinkWithEquipment(equipment);
            }

            // Values are supplied as getter delegates over this node's entries and LSS info.
            new ElementDescription(equipment, 1, CStr.Gen.ProductName, CStr.Gen.ProductInfo, null, GetProductNameString, null,
                "The product name of the ADIO.", LicInfo.Asset);
            new ElementDescription(equipment, 4, CStr.Gen.SoftwareVersion, CStr.Gen.ProductInfo, null, GetSoftwareVersionString, null, "The firmware version of the ADIO.", LicInfo.Asset);
            new ElementDescription(equipment, 5, CStr.Gen.SerialNumber, CStr.Gen.ProductInfo, null, GetSerialNumberString, null, "The Serial number version of the ADIO.", LicInfo.Asset);
            new ElementDescription(equipment, 0x15, CStr.Gen.CanNodeId, CStr.Gen.CanBus, null, GetNodeIdString , null, CStr.Gen.CanNodeIdHelp.Str, LicInfo.Basic);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddVoltageData(Equipment equipmentProxy, int voltageId, OdEntFloat odVoltage)
        {
            // Element identifiers start above 0x5A: voltage 1 gets 0x5B, voltage 4 gets 0x5E.
            var n = 0x5A + voltageId;
            StrPtrWithParams nPlusParams = StrPtrWithParams.New(CStr.Sensact.VoltageX, voltageId);
            var elementData = new ElementData(equipmentProxy, (uint)n, nPlusParams, CStr.Sensact.VoltageSensors, null, SomeEnum.Unit.Volt, odVoltage, RecordMode.DisabledByDefault, "Voltage Measurement Calibrated and filtred from ADIO");
            elementData.DataType = CStr.DataTypes.Voltage60;
        }
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshSlow()
        {
            // Nothing is sent until EquipmentSimpleLink is set.
            if (EquipmentSimpleLink != null)
            {
            
                if (numberRelay != 0)
                {
                    for (int i = 0; i < odGpo.Length; i++)
                    {
                        uint gpoVector = 0;
                        uint currentValue = 1;
                        // k walks the relays of group i and currentValue doubles to pick the next
                        // bit: for group 1 with 12 relays, j = min(16, 12) = 12, so relays at
                        // indices 8-11 fill bits 0-3.
                        for (int j = Math.Min(i * 8 + 8, linkableOutputRelays.Length), k = i * 8; k < j; k++)
                        {
                            // The bit is set when the enabled state differs from
                            // EnergizedByDefault: enabled and not energized by default gives 1,
                            // enabled and energized by default gives 0.
                            if (linkableOutputRelays[k].EnabledConditionWithPulse ^ linkableOutputRelays[k].EnergizedByDefault)
                            {
                                gpoVector += currentValue;
                            }
                            currentValue *= 2;
                        }
                        //send only if value change.
                        CheckAndUpdateIfNecessary(gpoVector, odGpo[i]);
                    }
                }

                if(gfdReadIsPresent)
                {
                    // Reads the ground-fault object created during binding.
                    CheckAndUpdateIfNecessary(linkableGroundFaultDetection.IsEnabled(), odGfdEnabled);
                }

                if (lvdMappingIsPresent)
                {
                    CheckAndUpdateIfNecessary(lvdMapping.MappingValue, odLvdMapping);
                }
            }
        }

        //The number of STS2,DIO2, and so on, is determined by the number of Input/Output of the ADIO.
        //we are able to know the number of each type from the revisionNumber of the LSS protocol.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DetectOptionsOfAdio(uint adioRevisionNumber,
            out uint currentNumber, out uint voltageInputNumber, out uint digitalInputNumber,
            out uint relayNumber, out uint temperatureInputNumber, out uint gallSensorsNumber, out bool lvdMappingPresent, out bool lvdOverridedPresent, out bool gfdReadPresent)
        {
            // Every output starts at zero or false, so a revision without a case reports no
            // channels and no features.
            currentNumber = 0;
            voltageInputNumber = 0;
            digitalInputNumber = 0;
            relayNumber = 0;
            temperatureInputNumber = 0;
            gallSensorsNumber = 0;
            gfdReadPresent = false;
            lvdMappingPresent = false;
            lvdOverridedPresent = false;
            

                // Only revisions 39, 40 and 41 are recognised; GetDefaultProductNameWithRevision
                // maps the same numbers to names, so the two switches must be kept in step.
                switch (adioRevisionNumber)
                {
                    case 39: // 39
                        // Revision 39 has six current inputs and nothing else.
                        currentNumber = 6;
                        // Dex, no galv sensors
                        break;

                    case 41: // 533m
                        currentNumber = 1;
                        voltageInputNumber = 2;
                        digitalInputNumber = 4;
                        relayNumber = 6;
                        temperatureInputNumber = 2;
                        gallSensorsNumber = 0;
                        gfdReadPresent = true;
                        // HV-ADIO, no galv sensors
                        break;

                    case 40: // 500m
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

        //liste des goodies

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDefaultProductNameWithRevision(NodeAdioCordex adio)
        {
            // Any other revision gives an empty string.
            switch (adio.InfoCO.LssInfo.RevisionNumber)
            {
                case 39:
                    return "6I-ADIO";
                case 41:
                    return "HV-ADIO";
                case 40:
                    return "L-ADIO";
                default:
                    return string.Empty;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return LssCordexAdio.IsOfMyType(anode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetProductNameString()
        {
            return ProductName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetSoftwareVersionString()
        {
            return SwInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetSerialNumberString()
        {
            // Falls back to the Unknown string when no LSS info is stored.
            return InfoCO.LssInfo == null ? CStr.Gen.Unknown.Str : InfoCO.LssInfo.SerialNumber.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetNodeIdString()
        {
            // Formats with the shared culture held in CompasStaticVars.
            return InfoCO.NodeId.ToString(CompasStaticVars.TheCultureInfo);
        }

        public override string HwInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return odManufacturerHardwareVersion.ValueString; }
        }

        public override string SwInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return odManufacturerSoftwareVersion.ValueString; }
        }

        public override string ProductName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return odManufacturerDeviceName.ValueString; }
        }
    }
}
