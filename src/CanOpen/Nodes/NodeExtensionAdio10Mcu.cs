/*
 * Models an ADIO 10 MCU CANopen extension node. The constructor creates object-dictionary entries
 * for eight digital inputs, two temperatures, two shunt currents, four voltages, their calibration
 * and the output relay vectors. These entries are then published as data, config, alarm and
 * control elements, either on a standalone Equipment (AutoCreateEquipmentTables) or for a DC
 * system (GetLinkableElementsForDcSystem). RefreshSlow is the periodic path back to the node: it
 * combines relay expressions, DCAlarmRelay and the stored defaults into bit vectors and passes
 * them, with the shunt ratings, to CheckAndUpdateIfNecessary. Table setters reach the node only
 * through the private rating and default-vector fields that RefreshSlow reads.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.LinkableObject;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// Each public entry is created once in the constructor and shared by every table built later,
    /// so both table paths read and write the same dictionary objects.
    /// </summary>
    public class NodeExtensionAdio10Mcu : CanOpenNode
    {
        // Digital Output elment
        public OdEntUInt OdGpoDefault;
        public OdEntUInt OdGpoEnergizedByDefault;
        // Digital Input elments
        public OdEntUInt OdGpi;
        /// <summary>
        /// Keyed 1 to 8, not 0 to 7; AutoCreateEquipmentTables and GetLinkableElementsForDcSystem
        /// look entries up by input number, so changing the keys breaks both.
        /// </summary>
        private readonly Dictionary<uint, EntBoolDelegate> _digitalInputsEntries = new Dictionary<uint, EntBoolDelegate>();
        // Measurement element
        public OdEntUInt OdGpo;
        public OdEntFloat OdTemp1;
        public OdEntFloat OdTemp2;
        public OdEntFloat OdShunt1;
        public OdEntFloat OdShunt2;
        /// <summary>
        /// Index 0 to 3 holds V1 to V4, and the calibration controls use the same index to pair
        /// OdVoltageX[i] with OdCalibrateVx[i].
        /// </summary>
        public OdEntFloat[] OdVoltageX;
        public OdEntFloat CoConfConfShuntCurrentMax1;
        public OdEntFloat CoConfConfShuntCurrentMax2;
        // Calibration element
        public OdEntFloat[] OdCalibrateVx;
        // Output Relay elements
        public OutputRelay[] OutputRelays = new OutputRelay[8];
        /// <summary>
        /// Bit mask ORed into the output vector on every slow refresh, so any bit set here is
        /// written as on whatever the matching relay's expression gives.
        /// </summary>
        public uint DCAlarmRelay;
        /// <summary>
        /// The DC system settings an ADIO 10 MCU keeps for a DPC system (the DPC proxies read and write
        /// them); null until InitDpcFeatures.
        /// </summary>
        public DpcFeaturesEntries DpcFeatures;
        /// <summary>
        /// Default output vector, one bit per relay; 255 sets all eight bits, shown by
        /// GetBinaryVector as "0b11111111".
        /// </summary>
        private uint _gpoVectorDefault = 255;
        /// <summary>
        /// Shunt rating at 60 mV for shunt 1, settable from 0 to 100000 through the config tables
        /// and pushed to CoConfConfShuntCurrentMax1 in RefreshSlow.
        /// </summary>
        private float _shuntRatingAt60mV1 = 100f;
        private float _shuntRatingAt60mV2 = 100f;
        /// <summary>
        /// The six entries of the DPC system settings, at the addresses and with the conversions of the
        /// MCU's dictionary (NodeMcu: 0x2021/1, 0x2022/1-3, 0x2023/1, 0x2040/5).
        /// </summary>
        public class DpcFeaturesEntries
        {
            public readonly OdEntFloat CoConfVbusFloat25;
            public readonly OdEntInt CoConfTempCompensationSlope;
            public readonly OdEntFloat CoConfTempCompensationMaxPositiveTempCompensation;
            public readonly OdEntFloat CoConfTempCompensationMaxNegativeTempCompensation;
            public readonly OdEntFloat CoConfBatIChargeLim;
            public readonly OdEntUInt CoSaveConfig;

            /// <summary>
            /// Builds all six entries on the given node at once; the node keeps them through the
            /// DpcFeatures field.
            /// </summary>
            public DpcFeaturesEntries(CanOpenNode node)
            {
                CoConfVbusFloat25 = new OdEntFloat(node, "CfVbusFloat", 0x2021, 0x01, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
                CoConfTempCompensationSlope = new OdEntInt(node, "CfTempCompSlope", 0x2022, 1, 2, 20000, SomeDelegates.OdIntDelegateIntFromSint16);
                CoConfTempCompensationMaxPositiveTempCompensation = new OdEntFloat(node, "CfTempCompMax", 0x2022, 2, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
                CoConfTempCompensationMaxNegativeTempCompensation = new OdEntFloat(node, "CfTempCompMin", 0x2022, 3, 2, 20000, SomeDelegates.FloatDivideBy100FromSint16);
                CoConfBatIChargeLim = new OdEntFloat(node, "CfgBatChargeLim", 0x2023, 1, 2, 20000, SomeDelegates.FloatDivideBy10FromUint16);
                // Unlike the five settings above, this entry is one byte wide and has 0 where they
                // have 20000.
                CoSaveConfig = new OdEntUInt(node, "FctSaveCfg", 0x2040, 5, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            }
        }

        /// <summary>
        /// Called by the DPC proxies on the measure node of a DPC system: the node gets its DPC entries.
        /// </summary>
        public void InitDpcFeatures()
        {
            // Creates the entries only on the first call, so repeated calls from several proxies
            // keep the same instances.
            if (DpcFeatures == null)
                DpcFeatures = new DpcFeaturesEntries(this);
        }

        /// <summary>
        /// Decides by the node's software identification, matched against PellaNors.Adio10, not by
        /// node id.
        /// </summary>
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.IsMatchingSoftwareOfProduct(PellaNors.Adio10);
        }

        /// <summary>
        /// Returns a node built from default device info for nodeid and flagged IsEmulated, with
        /// its four software identification entries preset.
        /// </summary>
        public static NodeExtensionAdio10Mcu GetEmulatedNode(CompasGlobals comp, CANOpen localCANOpen, uint nodeid)
        {
            var node = new NodeExtensionAdio10Mcu(comp, localCANOpen, DeviceInfoCanOpenNode.DevDefault(nodeid, false));

#pragma warning disable 612, 618
            // Warnings 612 and 618 are the compiler's obsolete-member warnings; they are
            // suppressed around these four EmulValue calls only.
            node.TheObjDictStdIxdefenEntry.OdSw12Nc0.EmulValue((uint)SomeFunctions.Convert4Chars('S', 'O', 'F', 'T'));
            node.TheObjDictStdIxdefenEntry.OdSw12Nc1.EmulValue((uint)SomeFunctions.Convert4Chars(' ', '0', '0', '0'));
            node.TheObjDictStdIxdefenEntry.OdSw12Nc2.EmulValue((uint)SomeFunctions.Convert4Chars('0', '9', '9', ' '));
            node.TheObjDictStdIxdefenEntry.OdSw12Nc3.EmulValue((uint)SomeFunctions.Convert4Chars('0', '1', '\0', '\0'));
#pragma warning restore 612, 618
            // Set after the emulated values, so the node is not marked emulated until its
            // identification is filled in.
            node.IsEmulated = true;
            return node;
        }

        // Constructor
        public NodeExtensionAdio10Mcu(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
            // Set before any entry is created, so it is already true while the entries below
            // register with this node.
            this.NodeFullyCreated = true;
            this.MyCanOpenNodeType = CanOpenNodeType.Extensions;

            // Initialize Digital Inputs
            this.OdGpi = new OdEntUInt(this, "DI", 0x6000, 1, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            for (uint i = 1; i <= 8; i++)
            {
                // Input i maps to bit i-1: for i = 3 the mask is 1 << 2 = 4, so DI3 is true when
                // bit 2 of OdGpi is set.
                var mask = (uint)(1 << ((int)i - 1));
                // The lambda reads OdGpi.Value each time it runs, so the boolean follows the
                // latest input byte without its own refresh.
                var entry = new EntBoolDelegate(this, "DI" + i, () => { return SomeFunctions.ByteToBool(this.OdGpi.Value & mask); }, null);
                this._digitalInputsEntries.Add(i, entry);
            }

            // Initialize Calibration 
            this.OdCalibrateVx = new OdEntFloat[4];
            for (byte i = 0; i < 4; i++)
            {
                // Subindex is 1 + i, so CalV1 to CalV4 sit at subindexes 1 to 4 of 0x2041.
                this.OdCalibrateVx[i] = new OdEntFloat(this, "CalV" + (i + 1), 0x2041, (byte)(1 + i), 2, 0, SomeDelegates.FloatFromSint16DivBy10);
            }

            // 6.2 OD Tables
            // 6.2.1 Measurements OD table, 0x6400,0x6501
            this.OdGpo = new OdEntUInt(this, "DO", 25089, 1, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            // 8224 is 0x2020; the default and energized-by-default vectors use subindexes 11 and
            // 12 of the same object that holds the shunt maxima at subindexes 1 and 2.
            this.OdGpoDefault = new OdEntUInt(this, "DODef", 8224, 11, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            this.OdGpoEnergizedByDefault = new OdEntUInt(this, "DOEnDef", 8224, 12, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            // 25600 is 0x6400 and 25601 is 0x6401; the two temperatures are one byte each, while
            // the shunt and voltage values are two bytes.
            this.OdTemp1 = new OdEntFloat(this, "T1", 25600, 1, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);
            this.OdTemp2 = new OdEntFloat(this, "T2", 25600, 2, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);
            this.OdShunt1 = new OdEntFloat(this, "C1", 25601, 1, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            this.OdShunt2 = new OdEntFloat(this, "C2", 25601, 2, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            this.OdVoltageX = new OdEntFloat[4];
            this.OdVoltageX[0] = new OdEntFloat(this, "V1", 25601, 3, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
            this.OdVoltageX[1] = new OdEntFloat(this, "V2", 25601, 4, 2, 2000, SomeDelegates.FloatFromSint16DivBy10);
            this.OdVoltageX[2] = new OdEntFloat(this, "V3", 25601, 5, 2, 2000, SomeDelegates.FloatFromSint16DivBy10);
            this.OdVoltageX[3] = new OdEntFloat(this, "V4", 25601, 6, 2, 2000, SomeDelegates.FloatFromSint16DivBy10);

            // OD Config tables
            this.CoConfConfShuntCurrentMax1 = new OdEntFloat(this, "C1Max", 8224, 1, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            // Both maxima are written only from the shunt ratings in RefreshSlow, not directly
            // from any table.
            this.CoConfConfShuntCurrentMax2 = new OdEntFloat(this, "C2Max", 8224, 2, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            // Relays are numbered 1 to 8 while the array is indexed 0 to 7, matching the bit order
            // in RefreshSlow.
            for (uint i = 0; i < 8; i++)
            {
                this.OutputRelays[i] = new OutputRelay(i + 1);
            }
        }

        /// <summary>
        /// Each call rewrites the shunt maxima and, when an equipment link exists, the three output
        /// vectors from current relay settings.
        /// </summary>
        public override void RefreshSlow()
        {
            // These two calls sit outside the try block, so an exception here is not swallowed by
            // the catch below.
            CheckAndUpdateIfNecessary(this._shuntRatingAt60mV1, this.CoConfConfShuntCurrentMax1);
            CheckAndUpdateIfNecessary(this._shuntRatingAt60mV2, this.CoConfConfShuntCurrentMax2);
            // Update OutputRelays
            uint myGpo = 0;
            uint myGpoEnergizedByDefault = 0;
            // Any exception thrown while evaluating expressions or writing vectors is caught and
            // dropped, ending this pass with no further writes.
            try
            {
                if (EquipmentSimpleLink != null)
                {
                    // Doubles each loop to weight relay i by 2^i: if relays 1 and 3 are enabled,
                    // myGpo = 1 + 4 = 5.
                    uint multiplier = 1;
                    for (int i = 0; i < 8; i++)
                    {
                        // The expression is passed by ref, so the evaluation can update the
                        // relay's stored expression.
                        if (this.EquipmentSimpleLink.GetBoolFromEval(ref this.OutputRelays[i].ExpressionEnabled))
                        {
                            myGpo += multiplier;
                        }
                        if (this.OutputRelays[i].EnergizedByDefault)
                        {
                            myGpoEnergizedByDefault += multiplier;
                        }
                        multiplier *= 2;
                    }

                    // Example: with myGpo = 5 and DCAlarmRelay = 0x80, the written vector is 0x85.
                    myGpo |= this.DCAlarmRelay; // Put the alarm relay in the vector of LinkEnabled even if it is attached to LinkParameter -> but still linkable by the user
                    CheckAndUpdateIfNecessary(myGpo, this.OdGpo);
                    // The default vector changes only through the config setters, so this writes
                    // whatever was last set.
                    CheckAndUpdateIfNecessary(this._gpoVectorDefault, this.OdGpoDefault);
                    CheckAndUpdateIfNecessary(myGpoEnergizedByDefault, this.OdGpoEnergizedByDefault);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Standalone path: fills the standard description, data, config and control tables, then
        /// adds the eight digital inputs.
        /// </summary>
        public override void AutoCreateEquipmentTables(Equipment equipment)
        {
            base.AddMitraStandardDescriptionTable(equipment);
            this.AddToDataTable(equipment);
            this.AddToConfigTable(equipment);
            this.AddToControlTable(equipment);

            var linkableElements = new LinkableElements();
            // alarmId runs 0 to 7 for inputs 1 to 8; alarm ids become 71 to 78.
            for (uint alarmId = 0; alarmId <= 7; alarmId++)
            {
                var digitalInput = new DigitalInput(alarmId + 1, this._digitalInputsEntries[alarmId + 1]);

                // Config ids step by two, 71, 73, up to 85, leaving a gap after each input.
                digitalInput.AddTableEntriesTo(linkableElements, 71 + alarmId, 71 + alarmId * 2, "Digital Inputs");
            }
            linkableElements.LinkWithEquipment(equipment);
        }

        /// <summary>
        /// DC system path: ids are offsets from the caller's start ids, so one system can hold
        /// several modules. Alarms take startAlarmId to +7, data startDataId to +7, controls
        /// startControlId to +3, and config startConfigId to +34.
        /// </summary>
        public LinkableElements GetLinkableElementsForDcSystem(DcSystem dcSystem, uint moduleId, string group, uint startAlarmId, uint startDataId, uint startConfigId, uint startControlId)
        {
            var linkableElements = new LinkableElements();

            // Alarms
            for (uint i = 1; i <= 8; i++)
            {
                var digitalInput = new DigitalInput(i, this._digitalInputsEntries[i]);
                // Input config ids are startConfigId+2, +4, up to +16, after the two shunt ratings
                // at +0 and +1.
                digitalInput.AddTableEntriesTo(linkableElements, startAlarmId + i - 1, startConfigId + 2 + (i - 1) * 2, group);
            }

            // Data
            new ElementData(linkableElements, startDataId, "Voltage 1", group, "", SomeEnum.Unit.Volt, this.OdVoltageX[0], true, "Module " + moduleId + " Voltage Measurement 1");
            // Each ElementData is created only for its effect of registering with
            // linkableElements; the returned object is not kept.
            new ElementData(linkableElements, startDataId + 1, "Voltage 2", group, "", SomeEnum.Unit.Volt, this.OdVoltageX[1], true, "Module " + moduleId + " Voltage Measurement 2");
            new ElementData(linkableElements, startDataId + 2, "Voltage 3", group, "", SomeEnum.Unit.Volt, this.OdVoltageX[2], true, "Module " + moduleId + " Voltage Measurement 3");
            new ElementData(linkableElements, startDataId + 3, "Voltage 4", group, "", SomeEnum.Unit.Volt, this.OdVoltageX[3], true, "Module " + moduleId + " Voltage Measurement 4");
            new ElementData(linkableElements, startDataId + 4, "Shunt 1", group, "", SomeEnum.Unit.Ampere, this.OdShunt1, true, "Module " + moduleId + " Shunt Measurement 1");
            new ElementData(linkableElements, startDataId + 5, "Shunt 2", group, "", SomeEnum.Unit.Ampere, this.OdShunt2, true, "Module " + moduleId + " Shunt Measurement 2");
            new ElementData(linkableElements, startDataId + 6, "Temperature 1", group, "", SomeEnum.Unit.DegreeCelcius, this.OdTemp1, true, "Module " + moduleId + " Temperature Measurement 1");
            new ElementData(linkableElements, startDataId + 7, "Temperature 2", group, "", SomeEnum.Unit.DegreeCelcius, this.OdTemp2, true, "Module " + moduleId + " Temperature Measurement 2");

            // Config
            new ElementConfig(linkableElements, startConfigId, "Shunt 1 Rating At 60mV", group, "", SomeEnum.Unit.Ampere,
                              () => { return this._shuntRatingAt60mV1.ToString(CompasStaticVars.TheNumberFormat); },
                              (value) => { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._shuntRatingAt60mV1, 0, 100000)); },
                              "The rating of the shunt 1 at 60mV.", "");
            // Shares _shuntRatingAt60mV2 with the standalone config table, so both paths edit the
            // same stored value.
            new ElementConfig(linkableElements, startConfigId + 1, "Shunt 2 Rating At 60mV", group, "", SomeEnum.Unit.Ampere,
                              () => { return this._shuntRatingAt60mV2.ToString(CompasStaticVars.TheNumberFormat); },
                              (value) => { return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._shuntRatingAt60mV2, 0, 100000)); },
                              "The rating of the shunt 2 at 60mV.", "");
            // For i = 7 the id is startConfigId + 18 + 14 = +32, so relays fill +18 to +32 and the
            // default vector follows at +34.
            for (uint i = 0; i < 8; i++)
            {
                // Relays receive dcSystem, not linkableElements, so their entries are not part of
                // the returned collection.
                this.OutputRelays[i].AddTableEntriesTo(dcSystem, startConfigId + 18 + i * 2, group);
            }

            // The text form comes from GetBinaryVector, so only the lowest eight bits are shown
            // even though up to 32 can be set.
            new ElementConfig(linkableElements, startConfigId + 34, "Default Output Relay Binary Vector", group, "", SomeEnum.Unit.None,
                              () => { return GetBinaryVector(this._gpoVectorDefault); },
                              (value) =>
                              {
                                  uint myval = 0;
                                  // On a bad string the stored default is left unchanged and
                                  // BadArgument is returned.
                                  if (GetBinaryVector(value, ref myval))
                                  {
                                      this._gpoVectorDefault = myval;
                                      return SomeEnum.SetValueCode.Ok;
                                  }
                                  return SomeEnum.SetValueCode.BadArgument;
                              }, "This configuration is stored inside the module in case of communication failure", "(0b11111111)");

            // Control parameters
            for (uint i = 0; i < 4; i++)
            {
                // A for-loop variable is a single variable shared by all iterations in C#, so each
                // lambda needs its own copy to keep its index after the loop.
                var copyOfI = (int)i;
                new ElementControl(linkableElements, startControlId + i, "Calibrate V" + (copyOfI + 1), group, "", ControlCode =>
                {
                    try
                    {
                        float result = 0;
                        // This path accepts any value from 0 to 60 and writes it, without the
                        // within-one-volt check of the standalone control table.
                        if (SomeFunctions.TryParseAndWriteFloat(ControlCode, ref result, 0, 60))
                        {
                            this.OdCalibrateVx[copyOfI].Value = result;
                            return SomeEnum.SetValueCode.CommandExecuted;
                        }
                    }
                    catch (Exception err)
                    {
                        this.CompasMonitoringGlobals.Debug.AddToListExceptions(err);
                    }
                    return SomeEnum.SetValueCode.BadArgument;
                }, "", true, () => this.OdVoltageX[copyOfI].Value.ToString("F2", CompasStaticVars.TheNumberFormat));
            }
            // Caller is responsible for linking the returned elements; this method links nothing
            // itself.
            return linkableElements;
        }
        /// <summary>
        /// Ids are fixed, not offsets: temperatures at 0x01 and 0x02, shunts at 0x47 and 0x48,
        /// voltages at 0x5B to 0x5E.
        /// </summary>
        public void AddToDataTable(Equipment bindedEqu)
        {
            new ElementData(bindedEqu, 0x0001, "Temperature 1", "Temperature Sensor", "", SomeEnum.Unit.DegreeCelcius, this.OdTemp1, true, "Temperature Measurement 1");                                      //Temperature Measurement 1
            new ElementData(bindedEqu, 0x0002, "Temperature 2", "Temperature Sensor", "", SomeEnum.Unit.DegreeCelcius, this.OdTemp2, true, "Temperature Measurement  2");                                      //Temperature Measurement  2
            new ElementData(bindedEqu, 0x0047, "Shunt 1", "Current Sensor", "", SomeEnum.Unit.Ampere, this.OdShunt1, true, "Shunt Measurement 1");                                                                 //Shunt Measurement 1
            new ElementData(bindedEqu, 0x0048, "Shunt 2", "Current Sensor", "", SomeEnum.Unit.Ampere, this.OdShunt2, true, "Shunt Measurement 2");                                                                 //Shunt Measurement 2
            new ElementData(bindedEqu, 0x005B, "Voltage 1", "Voltage Sensor", "", SomeEnum.Unit.Volt, this.OdVoltageX[0], true, "Voltage Measurement 1");                                                          //Voltage Measurement 1
            new ElementData(bindedEqu, 0x005C, "Voltage 2", "Voltage Sensor", "", SomeEnum.Unit.Volt, this.OdVoltageX[1], true, "Voltage Measurement 2");                                                          //Voltage Measurement 2
            new ElementData(bindedEqu, 0x005D, "Voltage 3", "Voltage Sensor", "", SomeEnum.Unit.Volt, this.OdVoltageX[2], true, "Voltage Measurement 3");                                                          //Voltage Measurement 3
            new ElementData(bindedEqu, 0x005E, "Voltage 4", "Voltage Sensor", "", SomeEnum.Unit.Volt, this.OdVoltageX[3], true, "Voltage Measurement 4");                                                          //Voltage Measurement 4
        }
        /// <summary>
        /// Turns a parse result into a set code, so the config setters return Ok on success and
        /// BadArgument otherwise.
        /// </summary>
        public SomeEnum.SetValueCode TrySet(bool value)
        {
            if (value)
            {
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }
        /// <summary>
        /// Always returns "0b" plus exactly eight digits, most significant first: 5 gives
        /// "0b00000101", and bits above 7 are dropped, so 256 gives "0b00000000".
        /// </summary>
        public static string GetBinaryVector(uint vector)
        {
            string myVector = "0b";
            // IMPORTANT to check the bits from highest to lowest to keep binary order
            for (int i = 7; i >= 0; i--)
            {
                // Walking i downward puts bit 7 first, so the string reads the way the parser
                // rebuilds it.
                if ((vector & (1 << i)) == (1 << i))
                {
                    myVector += "1";
                }
                else
                {
                    myVector += "0";
                }
            }
            return myVector;
        }
        /// <summary>
        /// Parses "0b" followed by up to 32 binary digits; "0b101" gives 5, and "0b" alone succeeds
        /// with 0.
        /// </summary>
        public static bool GetBinaryVector(string str, ref uint val)
        {
            val = 0;
            // Without the prefix the value stays 0 and false is returned.
            if (!str.StartsWith("0b"))
            {
                return false;
            }
            str = str.Substring(2);
            var myText = str.ToCharArray();
            // The length check runs after stripping "0b", so up to 34 characters in total are
            // accepted and the result fits in a uint.
            if (str.Length > 32)
            {
                return false;
            }
            for (int i = 0; i < myText.Length; i++)
            {
                // Shifts left by doubling before each new digit: "101" goes 1, then 2, then 5.
                if (i > 0)
                    val *= 2;
                if (myText[i] == '1')
                {
                    val += 1;
                }
                else if (myText[i] != '0')
                {
                    // Any other character fails, leaving val partly built; callers use val only
                    // when true is returned.
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Shares the rating and default-vector fields with the DC system tables, so a change made
        /// through one is read by the other.
        /// </summary>
        public void AddToConfigTable(Equipment bindedEqu)
        {

            new ElementConfig(bindedEqu, 0x0029, "Shunt 1 Rating At 60mV", "Battery", "", SomeEnum.Unit.Ampere,
                              () =>
                              {
                                  return this._shuntRatingAt60mV1.ToString(CompasStaticVars.TheNumberFormat);
                              }, (value) =>
                              {
                                  return this.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._shuntRatingAt60mV1, 0, 100000));
                              }, "The rating of the shunt 1 at 60mV.", "");

            new ElementConfig(bindedEqu, 0x002A, "Shunt 2 Rating At 60mV", "Battery", "", SomeEnum.Unit.Ampere,
                              () =>
                              {
                                  return this._shuntRatingAt60mV2.ToString(CompasStaticVars.TheNumberFormat);
                              }, (value) =>
                              {
                                  return this.TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref this._shuntRatingAt60mV2, 0, 100000));
                              }, "The rating of the shunt 2 at 60mV.", "");

            // Relay config ids start at 121 and step by two, up to 135 for the eighth relay.
            for (uint i = 0; i < 8; i++)
            {
                this.OutputRelays[i].AddTableEntriesTo(bindedEqu, 121 + i * 2, "Digital Outputs");
            }

            // 0x0089 is 137, the next free id after the relay range ending at 135.
            new ElementConfig(bindedEqu, 0x0089, "Default Digital Output Binary Vector", "Digital Outputs", "", SomeEnum.Unit.None,
                              () =>
                              {
                                  return GetBinaryVector(this._gpoVectorDefault);
                              }, (value) =>
                              {
                                  uint myval = 0;
                                  if (GetBinaryVector(value, ref myval))
                                  {
                                      this._gpoVectorDefault = myval;
                                      return SomeEnum.SetValueCode.Ok;
                                  }
                                  return SomeEnum.SetValueCode.BadArgument;
                              }, "This configuration is stored inside the module in case of configuration failure", "(0b00000000)");
        }
        /// <summary>
        /// Calibration controls sit at ids 0x0B to 0x0E, one for each voltage input.
        /// </summary>
        public void AddToControlTable(Equipment bindedEqu)
        {
            for (uint i = 0; i < 4; i++)
            {
                // Copied for the same reason as in the DC system controls: each lambda must keep
                // its own index.
                var copyOfI = (int)i;
                new ElementControl(bindedEqu, 0x0B + i, "Calibrate V" + (copyOfI + 1), "Calibration", "", ControlCode =>
                {
                    try
                    {
                        float result = 0;
                        if (SomeFunctions.TryParseAndWriteFloat(ControlCode, ref result, 0, 60))
                        {
                            // Accepts only a value within one volt of the live reading: with V1 at
                            // 48.3, 48.9 is written, but 50 returns CommandCanceled.
                            if (Math.Abs(this.OdVoltageX[copyOfI].Value - result) <= 1)
                            {
                                this.OdCalibrateVx[copyOfI].Value = result;
                                return SomeEnum.SetValueCode.CommandExecuted;
                            }
                            // Canceled differs from BadArgument: the number parsed but was too far
                            // from the measurement.
                            return SomeEnum.SetValueCode.CommandCanceled;
                        }
                    }
                    catch (Exception err)
                    {
                        this.CompasMonitoringGlobals.Debug.AddToListExceptions(err);
                    }
                    return SomeEnum.SetValueCode.BadArgument;
                }, "", true, () => this.OdVoltageX[copyOfI].Value.ToString("F2", CompasStaticVars.TheNumberFormat));
            }
        }
    }
}
