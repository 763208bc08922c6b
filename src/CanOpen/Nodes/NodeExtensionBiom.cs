/*
 * Models one CANopen extension node that reads twelve digital inputs and two temperatures from the
 * bus and drives four relays. The constructor registers the object-dictionary entries and sets
 * every relay condition to the literal expression "False". RefreshSlow evaluates the four relay
 * expressions, packs them into a bitmask for the output entry, and writes the heartbeat entry.
 * AutoCreateEquipmentTables attaches data, alarm and config elements to an equipment. The alarms
 * compare each input bit with a configurable normally-closed flag, and the config table reads the
 * alarms' names, so the alarm table must exist before the config table is built.
 */
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using ZalmeMex.Elements;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using System;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.SomeEnum.Unit;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// Node class for the extension product matched by NodeIsOfMyType. Its state is the bus
    /// entries, twelve input polarity flags, twelve alarms and four relay expressions, all owned
    /// per instance.
    /// </summary>
    public class NodeExtensionBiom : CanOpenNode
    {

        #region My variables for expressions

        /// <summary>
        /// Static predicate that asks the base class's software-matching check whether the given
        /// node runs PellaNors.SysBiom. It reads only the node passed in, so it can run before any
        /// instance of this class exists.
        /// </summary>
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.IsMatchingSoftwareOfProduct(PellaNors.SysBiom);
        }

        /// <summary>
        /// Relay conditions, one per output bit. The constructor sets each to "False", config
        /// entries 121–124 replace them through PrepareExpressionEval by reference, and RefreshSlow
        /// reads them every cycle.
        /// </summary>
        private ExpressionEval _evalRelay1Energized;
        private ExpressionEval _evalRelay2Energized;
        private ExpressionEval _evalRelay3Energized;
        private ExpressionEval _evalRelay4Energized;
        #endregion

        #region My variables for CanOpen on bus OD entries
        /// <summary>
        /// Input word at index 0x2005 subindex 1. Bits 0 to 11 carry inputs 1 to 12 and are read by
        /// the DigInput properties; higher bits are never read.
        /// </summary>
        public OdEntUInt OdGpi;
        /// <summary>
        /// Output word at index 0x2006 subindex 1. RefreshSlow writes it with relay 1 in bit 0 up
        /// to relay 4 in bit 3.
        /// </summary>
        public OdEntUInt OdGpo;
        /// <summary>
        /// Heartbeat entry at index 0x2041 subindex 2. RefreshSlow writes the value 1 to it on
        /// every call.
        /// </summary>
        public OdEntUInt COHeartBeatCompas;
        /// <summary>
        /// Two temperatures sharing index 0x2001 at subindices 1 and 2, decoded through the
        /// FloatFromSint16DivBy10 delegate and shown in the data table with one decimal.
        /// </summary>
        public OdEntFloat OdTemp1;
        public OdEntFloat OdTemp2;
        #endregion
        // these digital inputs must be TRUE in normal condition. Some digital inputs have opposed logic (no presence when '1')
        private bool _digin1NormallyClosed;
        /// <summary>
        /// Polarity flags for inputs 1 to 12, all true after construction and editable through the
        /// config table. An alarm is raised when the input bit differs from its flag. For example,
        /// with the flag true a cleared bit raises the alarm; with the flag false a set bit raises
        /// it.
        /// </summary>
        private bool _digin2NormallyClosed;
        private bool _digin3NormallyClosed;
        private bool _digin4NormallyClosed;
        private bool _digin5NormallyClosed;
        private bool _digin6NormallyClosed;
        private bool _digin7NormallyClosed;
        private bool _digin8NormallyClosed;
        private bool _digin9NormallyClosed;
        private bool _digin10NormallyClosed;
        private bool _digin11NormallyClosed;
        private bool _digin12NormallyClosed;
        /// <summary>
        /// Each DigInput property masks one bit of the current input word and converts the result
        /// with ByteToBool. The value is read live on every access, so alarms always see the latest
        /// word. Example: for a word of 0b101, DigInput1 is true, DigInput2 is false and DigInput3
        /// is true.
        /// </summary>
        private bool DigInput1
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000000000000001);
            }
        }
        /// <summary>
        /// Bit 1 of the input word.
        /// </summary>
        private bool DigInput2
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000000000000010);
            }
        }
        private bool DigInput3
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000000000000100);
            }
        }
        private bool DigInput4
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000000000001000);
            }
        }

        /// <summary>
        /// Bit 4 of the input word; the pattern continues one bit per input.
        /// </summary>
        private bool DigInput5
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000000000010000);
            }
        }
        private bool DigInput6
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000000000100000);
            }
        }
        private bool DigInput7
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000000001000000);
            }
        }
        private bool DigInput8
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000000010000000);
            }
        }
        private bool DigInput9
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000000100000000);
            }
        }
        private bool DigInput10
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000001000000000);
            }
        }
        private bool DigInput11
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000010000000000);
            }
        }
        /// <summary>
        /// Bit 11, the highest input bit that is read.
        /// </summary>
        private bool DigInput12
        {
            get
            {
            return SomeFunctions.ByteToBool(OdGpi.Value & 0b0000100000000000);
            }
        }

        #region The alarms and other info section
        /// <summary>
        /// One alarm per digital input, ids 71 to 82. They stay null until AddToAlarmTable runs,
        /// and the config table's name getters, setters and defaults dereference them.
        /// </summary>
        private ElementAlarm _eaGInput1;
        private ElementAlarm _eaGInput2;
        private ElementAlarm _eaGInput3;
        private ElementAlarm _eaGInput4;
        private ElementAlarm _eaGInput5;
        private ElementAlarm _eaGInput6;
        private ElementAlarm _eaGInput7;
        private ElementAlarm _eaGInput8;
        private ElementAlarm _eaGInput9;
        private ElementAlarm _eaGInput10;
        private ElementAlarm _eaGInput11;
        private ElementAlarm _eaGInput12;

        #endregion

        /// <summary>
        /// Sets up defaults, expressions and bus entries. No equipment elements are created here;
        /// AutoCreateEquipmentTables does that later.
        /// </summary>
        public NodeExtensionBiom(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic) : base(compasMonitoringGlobals, localCANOpen,dic)
        {
            // Every input starts as normally closed, so each alarm fires when its bit is 0 until a
            // config write changes the flag.
            _digin1NormallyClosed = true;
            _digin2NormallyClosed = true;
            _digin3NormallyClosed = true;
            _digin4NormallyClosed = true;
            _digin5NormallyClosed = true;
            _digin6NormallyClosed = true;
            _digin7NormallyClosed = true;
            _digin8NormallyClosed = true;
            _digin9NormallyClosed = true;
            _digin10NormallyClosed = true;
            _digin11NormallyClosed = true;
            _digin12NormallyClosed = true;



            // Marks the node as an extension type and sets the fully-created flag on the base
            // node.
            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            this.NodeFullyCreated = true;

            // "False" expressions keep all relays de-energized until a condition is configured.
            // They also let RefreshSlow evaluate valid objects from the first cycle.
            _evalRelay1Energized = new ExpressionEval("False", CompasMonitoringGlobals);
            _evalRelay2Energized = new ExpressionEval("False", CompasMonitoringGlobals);
            _evalRelay3Energized = new ExpressionEval("False", CompasMonitoringGlobals);
            _evalRelay4Energized = new ExpressionEval("False", CompasMonitoringGlobals);

            // The input, output and heartbeat entries use the do-nothing UInt delegate, so their
            // raw values are used as read. The temperatures instead go through their own
            // conversion delegate.
            OdGpi = new OdEntUInt(this, "DI", 0x2005, 1, 2, 2000, SomeDelegates.OdUIntDelegateNothing);
            OdGpo = new OdEntUInt(this, "DO", 0x2006, 1, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            COHeartBeatCompas = new OdEntUInt(this, "HB", 0x2041, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            // Both temperatures read the same index and differ only by subindex, 1 and 2.
            OdTemp1 = new OdEntFloat(this, "T1", 0x2001, 1, 1, 5000, SomeDelegates.FloatFromSint16DivBy10);
            OdTemp2 = new OdEntFloat(this, "T2", 0x2001, 2, 1, 5000, SomeDelegates.FloatFromSint16DivBy10);
        }


        /// <summary>
        /// Runs on the slow refresh cycle. It turns the four relay expressions into one output word
        /// and then writes the heartbeat.
        /// </summary>
        public override void RefreshSlow()
        {
            // Relay bits are summed as powers of two. For example, relays 1 and 3 energized give 1
            // + 4 = 5, which is 0b0101.
            UInt32 SumOfGpo = 0;
            // Any exception while evaluating an expression or updating the output is swallowed.
            // That cycle's output update is then skipped, but execution continues to the heartbeat
            // write.
            try
            {
                if (EquipmentSimpleLink.GetBoolFromEval(ref _evalRelay1Energized)) { SumOfGpo++; }
                if (EquipmentSimpleLink.GetBoolFromEval(ref _evalRelay2Energized)) { SumOfGpo += 2; }
                if (EquipmentSimpleLink.GetBoolFromEval(ref _evalRelay3Energized)) { SumOfGpo += 4; }
                if (EquipmentSimpleLink.GetBoolFromEval(ref _evalRelay4Energized)) { SumOfGpo += 8; }


                // The final sum and the output entry are handed to the base helper together, so
                // the output word always reflects all four conditions from this cycle.
                CheckAndUpdateIfNecessary(SumOfGpo, OdGpo);
            }
            catch (Exception)
            { }

            // Sits outside the try block, so the heartbeat is written even when relay evaluation
            // throws.
            COHeartBeatCompas.WriteDirectly(1);
        }



        #region here we create automatically equipment for each node
        /// <summary>
        /// Builds all equipment tables for this node. Alarms must be created before the config
        /// table, because its constructor calls read _eaGInputN.Name immediately and would
        /// dereference null otherwise.
        /// </summary>
        public override void AutoCreateEquipmentTables(Equipments.Equipment equipment)
        {
            AddMitraStandardDescriptionTable(equipment);
            AddToDataTable(equipment);
            AddToAlarmTable(equipment);
            AddToConfigTable(equipment);
            // The control table is passed directly instead of the whole equipment.
            AddToControlTable(equipment.TableControl);
        }

        #region Here we create 4 tables individually

        /// <summary>
        /// Creates the twelve input alarms with ids 71 to 82, all at Warning severity. Each lambda
        /// captures the class fields rather than copying their values, so later changes to a
        /// polarity flag or to the input word change the alarm's result.
        /// </summary>
        public void AddToAlarmTable(Equipments.Equipment equ)
        {

            #region alarms on digital inputs

            // The condition is true when the input differs from its normally-closed flag. For
            // example, with the flag true and bit 0 set, the expression is !(true == true), which
            // is false, so there is no alarm.
            _eaGInput1 = new ElementAlarm(equ, 71, "General Input 1", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput1 == _digin1NormallyClosed);
            },"Alarm related to digital input 1" );

            _eaGInput2 = new ElementAlarm(equ, 72, "General Input 2", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput2 == _digin2NormallyClosed);
            }, "Alarm related to digital input 2");

            _eaGInput3 = new ElementAlarm(equ, 73, "General Input 3", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput3 == _digin3NormallyClosed);
            },"Alarm related to digital input 3");

            _eaGInput4 = new ElementAlarm(equ, 74, "General Input 4", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput4 == _digin4NormallyClosed);
            }, "Alarm related to digital input 4");

            _eaGInput5 = new ElementAlarm(equ, 75, "General Input 5", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput5 == _digin5NormallyClosed);
            },"Alarm related to digital input 5" );

            _eaGInput6 = new ElementAlarm(equ, 76, "General Input 6", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput6 == _digin6NormallyClosed);
            }, "Alarm related to digital input 6");

            _eaGInput7 = new ElementAlarm(equ, 77, "General Input 7", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput7 == _digin7NormallyClosed);
            },"Alarm related to digital input 7" );

            _eaGInput8 = new ElementAlarm(equ, 78, "General Input 8", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput8 == _digin8NormallyClosed);
            },"Alarm related to digital input 8" );

            _eaGInput9 = new ElementAlarm(equ, 79, "General Input 9", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput9 == _digin9NormallyClosed);
            },"Alarm related to digital input 9" );

            _eaGInput10 = new ElementAlarm(equ, 80, "General Input 10", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput10 == _digin10NormallyClosed);
            }, "Alarm related to digital input 10");

            _eaGInput11 = new ElementAlarm(equ, 81, "General Input 11", SomeEnum.SeverityType.Warning, 0, () =>
            {
                return !(DigInput11 == _digin11NormallyClosed);
            }, "Alarm related to digital input 11");

            _eaGInput12 = new ElementAlarm(equ, 82, "General Input 12", SomeEnum.SeverityType.Warning, 0, () =>
            {
                // Last alarm, for input 12, reading bit 11 through DigInput12.
                return !(DigInput12 == _digin12NormallyClosed);
            }, "Alarm related to digital input 12");
            #endregion

        }

        /// <summary>
        /// Adds the two temperature readings as data elements 1 and 2 in the "Sensors" group, in
        /// degrees Celsius. Each element has a text getter and a numeric getter.
        /// </summary>
        public void AddToDataTable(Equipments.Equipment BindedEqu)
        {

            // The first getter formats with "F1" using the shared number format, so 23.46 is shown
            // as 23.5. The second getter returns the unrounded value.
            new ElementData(BindedEqu, 1,
                "Temperature 1",
                "Sensors", "", Unit.DegreeCelcius,
                () => this.OdTemp1.Value.ToString("F1", CompasStaticVars.TheNumberFormat),
                () => this.OdTemp1.Value,
                true,
                "The temperature 1");

            // Same layout as temperature 1, reading subindex 2.
            new ElementData(BindedEqu, 2,
                "Temperature 2",
                "Sensors", "", Unit.DegreeCelcius,
                () => OdTemp2.Value.ToString("F1", CompasStaticVars.TheNumberFormat),
                () => OdTemp2.Value,
                true,
                "The temperature 2");



        }

        /// <summary>
        /// Adds a name entry and a polarity entry for each input, pairing input N with ids 69+2N
        /// and 70+2N, so input 1 gets 71 and 72 and input 12 gets 93 and 94. Relay conditions
        /// follow at 121–124.
        /// </summary>
        public void AddToConfigTable(Equipments.Equipment bindedEqu)
        {
            // The name getter and setter act on the alarm itself, so renaming an input renames its
            // alarm. The last argument is the alarm's name at construction time.
            new ElementConfig(bindedEqu, 71, "Digital Input 1 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput1.Name; },
           (string value) => { _eaGInput1.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 1", _eaGInput1.Name);

            // The getter formats the flag with the shared culture. The setter writes the field by
            // reference through TryParseAndWriteBoolean, and the alarm lambda reads that field on
            // its next check. The setter always reports Ok. The range argument is computed once
            // from the flag's value at construction.
            new ElementConfig(bindedEqu, 72, "Digital Input 1 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin1NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin1NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 1 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin1NormallyClosed));

            new ElementConfig(bindedEqu, 73, "Digital Input 2 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput2.Name; },
           (string value) => { _eaGInput2.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 2", _eaGInput2.Name);

            new ElementConfig(bindedEqu, 74, "Digital Input 2 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin2NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin2NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 2 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin2NormallyClosed));
            new ElementConfig(bindedEqu, 75, "Digital Input 3 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput3.Name; },
           (string value) => { _eaGInput3.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 3", _eaGInput3.Name);

            new ElementConfig(bindedEqu, 76, "Digital Input 3 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin3NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin3NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 3 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin3NormallyClosed));
            new ElementConfig(bindedEqu, 77, "Digital Input 4 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput4.Name; },
           (string value) => { _eaGInput4.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 4", _eaGInput4.Name);

            new ElementConfig(bindedEqu, 78, "Digital Input 4 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin4NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin4NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 4 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin4NormallyClosed));
            new ElementConfig(bindedEqu, 79, "Digital Input 5 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput5.Name; },
           (string value) => { _eaGInput5.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 5", _eaGInput5.Name);

            new ElementConfig(bindedEqu, 80, "Digital Input 5 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin5NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin5NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 5 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin5NormallyClosed));
            new ElementConfig(bindedEqu, 81, "Digital Input 6 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput6.Name; },
           (string value) => { _eaGInput6.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 6", _eaGInput6.Name);

            new ElementConfig(bindedEqu, 82, "Digital Input 6 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin6NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin6NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 6 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin6NormallyClosed));

            new ElementConfig(bindedEqu, 83, "Digital Input 7 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput7.Name; },
           (string value) => { _eaGInput7.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 7", _eaGInput7.Name);

            new ElementConfig(bindedEqu, 84, "Digital Input 7 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin7NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin7NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 7 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin7NormallyClosed));
            new ElementConfig(bindedEqu, 85, "Digital Input 8 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput8.Name; },
           (string value) => { _eaGInput8.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 8", _eaGInput8.Name);

            new ElementConfig(bindedEqu, 86, "Digital Input 8 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin8NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin8NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 8 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin8NormallyClosed));
            new ElementConfig(bindedEqu, 87, "Digital Input 9 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput9.Name; },
           (string value) => { _eaGInput9.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 9", _eaGInput9.Name);

            new ElementConfig(bindedEqu, 88, "Digital Input 9 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin9NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin9NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 9 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin9NormallyClosed));
            new ElementConfig(bindedEqu, 89, "Digital Input 10 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput10.Name; },
           (string value) => { _eaGInput10.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 10", _eaGInput10.Name);

            new ElementConfig(bindedEqu, 90, "Digital Input 10 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin10NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin10NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 10 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin10NormallyClosed));
            new ElementConfig(bindedEqu, 91, "Digital Input 11 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput11.Name; },
           (string value) => { _eaGInput11.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 11", _eaGInput11.Name);

            new ElementConfig(bindedEqu, 92, "Digital Input 11 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin11NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin11NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 11 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin11NormallyClosed));
            new ElementConfig(bindedEqu, 93, "Digital Input 12 Name", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _eaGInput12.Name; },
           (string value) => { _eaGInput12.Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the digital input 12", _eaGInput12.Name);

            // Last polarity entry, for input 12; its flag feeds the alarm created with id 82.
            new ElementConfig(bindedEqu, 94, "Digital Input 12 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None, () => { return _digin12NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
           (string value) => { SomeFunctions.TryParseAndWriteBoolean(value, ref _digin12NormallyClosed); return SomeEnum.SetValueCode.Ok; }, SomeEnum.ECType.Boolean,
           "True/False value defining if the digital input 12 is normally closed. If this digital input is not in this default state, the related alarm is set.",
           SomeFunctions.TrueFalseRange(_digin12NormallyClosed));
            // Relay condition entries. The getter returns the current expression text. The setter
            // passes the field by reference so PrepareExpressionEval can replace the evaluator
            // that RefreshSlow reads. The default text is captured at construction in parentheses,
            // for example "(False)".
            new ElementConfig(bindedEqu, 121,
                "Digital Output Relay 1 Energized Boolan Condition", "Digital Outputs", "", Unit.None,
                () => { return _evalRelay1Energized.Expression; },
                value => EquipmentSimpleLink.PrepareExpressionEval(ref _evalRelay1Energized, value),
                "PLC Boolean condition to energize the relay 1", "(" + _evalRelay1Energized.Expression + ")");

            new ElementConfig(bindedEqu, 122,
                "Digital Output Relay 2 Energized Boolan Condition", "Digital Outputs", "", Unit.None,
                () => { return _evalRelay2Energized.Expression; },
                value => EquipmentSimpleLink.PrepareExpressionEval(ref _evalRelay2Energized, value),
                "PLC Boolean condition to energize the relay 2", "(" + _evalRelay2Energized.Expression + ")");

            new ElementConfig(bindedEqu, 123,
                "Digital Output Relay 3 Energized Boolan Condition", "Digital Outputs", "", Unit.None,
                () => { return _evalRelay3Energized.Expression; },
                value => EquipmentSimpleLink.PrepareExpressionEval(ref _evalRelay3Energized, value),
                "PLC Boolean condition to energize the relay 3", "(" + _evalRelay3Energized.Expression + ")");
            // Relay 4's condition drives bit 3 of the output word, value 8 in RefreshSlow's sum.
            new ElementConfig(bindedEqu, 124,
                "Digital Output Relay 4 Energized Boolan Condition", "Digital Outputs", "", Unit.None,
                () => { return _evalRelay4Energized.Expression; },
                value => EquipmentSimpleLink.PrepareExpressionEval(ref _evalRelay4Energized, value),
                "PLC Boolean condition to energize the relay 4", "(" + _evalRelay4Energized.Expression + ")");
        }

        /// <summary>
        /// Adds no elements, so this node contributes no entries to the control table.
        /// </summary>
        public void AddToControlTable(CollectionOfElements<ElementControl> tableControl)
        {
        }

        #endregion
        #endregion
    }
}
