/*
 * Models one CANopen extension node and publishes its values to an Equipment. The constructor
 * builds all the object-dictionary entries: the digital-input word at 0x6000, temperatures at
 * 0x6400, shunt currents and one voltage at 0x6401, pulse counters at 0x6402 and counter setpoints
 * at 0x2040. It also derives eight boolean views, one per bit of the input word.
 * AutoCreateEquipmentTables then exposes these entries as description, data, control and linkable
 * digital-input elements. The constructor must run first, because every element lambda and the bit
 * dictionary read fields that it assigns.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using System.Windows.Forms;

using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;
using ZalmeMex.Inventory;
using ZalmeMex.Equipments;
using ZalmeMex.LinkableObject;
using ZalmeMex.Models;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// Node class for the ADIO9 LordaDor extension module. It owns one OD entry per measured value
    /// and eight per-bit views of the digital-input word.
    /// </summary>
    public class NodeExtensionAdio9LordaDor : CanOpenNode
    {
        /// <summary>
        /// Source word for the eight DI views built in the constructor; only bits 0 to 7 are ever
        /// tested.
        /// </summary>
        public OdEntUInt OdGpi;  //Global Digital Inputs

        /// <summary>
        /// The four temperatures share index 0x6400 and differ only in subindex 1 to 4; each raw
        /// value is decoded by the delegate passed as the last constructor argument.
        /// </summary>
        public OdEntFloat OdTemp1; //Temperature
        public OdEntFloat OdTemp2; //Temperature
        public OdEntFloat OdTemp3; //Temperature
        public OdEntFloat OdTemp4; //Temperature

        /// <summary>
        /// The shunts use subindexes 1 to 8 of 0x6401, and the voltage continues on the same index
        /// at subindex 9.
        /// </summary>
        public OdEntFloat OdShunt1; //Current
        public OdEntFloat OdShunt2; //Current
        public OdEntFloat OdShunt3; //Current
        public OdEntFloat OdShunt4; //Current
        public OdEntFloat OdShunt5; //Current
        public OdEntFloat OdShunt6; //Current
        public OdEntFloat OdShunt7; //Current
        public OdEntFloat OdShunt8; //Current
        public OdEntFloat OdVoltage1; //Voltage

        /// <summary>
        /// These are read back from 0x6402 and shown as data elements 131 to 134 and as the current
        /// value of the control elements.
        /// </summary>
        public OdEntUInt OdDigCounter1;
        public OdEntUInt OdDigCounter2;
        public OdEntUInt OdDigCounter3;
        public OdEntUInt OdDigCounter4;

        /// <summary>
        /// These setpoint entries are only written, through WriteDirectly in the control lambdas;
        /// the displayed counter value comes from OdDigCounterN, not from these fields.
        /// </summary>
        public OdEntUInt OdSetCounter1;
        public OdEntUInt OdSetCounter2;
        public OdEntUInt OdSetCounter3;
        public OdEntUInt OdSetCounter4;

        /// <summary>
        /// Maps input number 1 to 8 to its bit view. It is filled once in the constructor and
        /// indexed with [i] in AutoCreateEquipmentTables, so every key from 1 to 8 must be present
        /// or that lookup throws.
        /// </summary>
        private readonly Dictionary<uint, EntBoolDelegate> _digitalInputsEntries;

        /// <summary>
        /// Delegates the type check to the base class's product/software match, so it can run on
        /// any generic node before this subclass is built.
        /// </summary>
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.IsMatchingSoftwareOfProduct(PellaNors.Adio9Lordador);
        }
        public NodeExtensionAdio9LordaDor(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
            // Created before the bit loop below, which adds to it.
            _digitalInputsEntries = new Dictionary<uint, EntBoolDelegate>();

            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            NodeFullyCreated = true;

            //All addresses of OD initialized here
            OdGpi = new OdEntUInt(this, "DI", 0x6000, 0x01, 0X01, 5000, SomeDelegates.OdUIntDelegateNothing);
            // The loop runs over i = 1 to 8, which matches the eight keys that
            // AutoCreateEquipmentTables expects.
            for (uint i = 1; i <= 8; i++)
            {
                // Subtraction binds tighter than shift, so this is 1u << (i - 1): i = 1 gives 0x01
                // and i = 8 gives 0x80.
                var x = 1u << (int)i - 1;
                var di = new EntBoolDelegate(this, "DI" + i, IsInputSet, null);
                _digitalInputsEntries.Add(i, di);
                // The local function captures its own x, because x is declared inside the loop
                // body. It reads OdGpi at call time, so each view follows live updates of the
                // input word. For example, with OdGpi.Value = 0x05, DI1 masks to 0x01, DI3 masks
                // to 0x04 and DI2 masks to 0.
                bool IsInputSet()
                {
                    // Only the single masked bit reaches ByteToBool, so the other inputs cannot
                    // affect this view's result.
                    return SomeFunctions.ByteToBool(OdGpi.Value & x);
                }
            }
            OdTemp1 = new OdEntFloat(this, "T1", 0x6400, 0x01, 0X01, 5000, SomeDelegates.FloatFromSint8DivBy1);
            OdTemp2 = new OdEntFloat(this, "T2", 0x6400, 0x02, 0X01, 5000, SomeDelegates.FloatFromSint8DivBy1);
            OdTemp3 = new OdEntFloat(this, "T3", 0x6400, 0x03, 0X01, 5000, SomeDelegates.FloatFromSint8DivBy1);
            OdTemp4 = new OdEntFloat(this, "T4", 0x6400, 0x04, 0X01, 5000, SomeDelegates.FloatFromSint8DivBy1);

            // C1 passes 200 as its fifth numeric argument, while C2 to C8 pass 5000; V1 also
            // passes 200.
            OdShunt1 = new OdEntFloat(this, "C1", 0x6401, 0x01, 0X02, 200, SomeDelegates.FloatFromSint16DivBy10);
            OdShunt2 = new OdEntFloat(this, "C2", 0x6401, 0x02, 0X02, 5000, SomeDelegates.FloatFromSint16DivBy10);
            OdShunt3 = new OdEntFloat(this, "C3", 0x6401, 0x03, 0X02, 5000, SomeDelegates.FloatFromSint16DivBy10);
            OdShunt4 = new OdEntFloat(this, "C4", 0x6401, 0x04, 0X02, 5000, SomeDelegates.FloatFromSint16DivBy10);
            OdShunt5 = new OdEntFloat(this, "C5", 0x6401, 0x05, 0X02, 5000, SomeDelegates.FloatFromSint16DivBy10);
            OdShunt6 = new OdEntFloat(this, "C6", 0x6401, 0x06, 0X02, 5000, SomeDelegates.FloatFromSint16DivBy10);
            OdShunt7 = new OdEntFloat(this, "C7", 0x6401, 0x07, 0X02, 5000, SomeDelegates.FloatFromSint16DivBy10);
            OdShunt8 = new OdEntFloat(this, "C8", 0x6401, 0x08, 0X02, 5000, SomeDelegates.FloatFromSint16DivBy10);
            OdVoltage1 = new OdEntFloat(this, "V1", 0x6401, 0x09, 0X02, 200, SomeDelegates.FloatFromSint16DivBy10);

            // The counter entries pass 0X04 where the temperatures pass 0X01 and the shunts pass
            // 0X02.
            OdDigCounter1 = new OdEntUInt(this, "DI1C", 0x6402, 0x01, 0X04, 10000, SomeDelegates.OdUIntDelegateNothing);
            OdDigCounter2 = new OdEntUInt(this, "DI2C", 0x6402, 0x02, 0X04, 10000, SomeDelegates.OdUIntDelegateNothing);
            OdDigCounter3 = new OdEntUInt(this, "DI3C", 0x6402, 0x03, 0X04, 10000, SomeDelegates.OdUIntDelegateNothing);
            OdDigCounter4 = new OdEntUInt(this, "DI4C", 0x6402, 0x04, 0X04, 10000, SomeDelegates.OdUIntDelegateNothing);

            // The setpoints pass 0 where the readable entries pass 5000 or 10000.
            OdSetCounter1 = new OdEntUInt(this, "DI1CSet", 0x2040, 0x01, 0X04, 0, SomeDelegates.OdUIntDelegateNothing);
            OdSetCounter2 = new OdEntUInt(this, "DI2CSet", 0x2040, 0x02, 0X04, 0, SomeDelegates.OdUIntDelegateNothing);
            OdSetCounter3 = new OdEntUInt(this, "DI3CSet", 0x2040, 0x03, 0X04, 0, SomeDelegates.OdUIntDelegateNothing);
            OdSetCounter4 = new OdEntUInt(this, "DI4CSet", 0x2040, 0x04, 0X04, 0, SomeDelegates.OdUIntDelegateNothing);

        }

        /// <summary>
        /// Tables are added in a fixed order: description, then data (ids 1 to 134), then control
        /// (ids 101 to 104), then the eight linkable digital inputs.
        /// </summary>
        public override void AutoCreateEquipmentTables(Equipment equipment)
        {
            AddMitraStandardDescriptionTable(equipment);
            AddToDataTable(equipment);
            AddToControlTable(equipment);

            var linkableElements = new LinkableElements();

            for (uint i = 1; i <= 8; i++)
            {
                // The [i] lookup relies on the constructor having added keys 1 to 8.
                var LinkableDigitalInput = new DigitalInput(i, _digitalInputsEntries[i]);
                // The two numbers are 71 + (i - 1) and 71 + (i - 1) * 2. For i = 1 both are 71;
                // for i = 3 they are 73 and 75; for i = 8 they are 78 and 85.
                LinkableDigitalInput.AddTableEntriesTo(linkableElements, 71 + (i - 1), 71 + (i - 1) * 2, "Digital Inputs");
            }

            // Linking happens only after all eight inputs have been added to the collection, so the
            // equipment receives them as one set.
            linkableElements.LinkWithEquipment(equipment);
        }
        /// <summary>
        /// Public wrapper that adds only the standard description table; AutoCreateEquipmentTables
        /// calls the base method directly rather than this one.
        /// </summary>
        public void AddToDescriptionTable(Equipment equ)
        {
            AddMitraStandardDescriptionTable(equ);
        }
        /// <summary>
        /// Each ElementData is constructed with the Equipment and then not stored here. Both
        /// lambdas read the OD entry when they are invoked, so displayed values stay current
        /// without any refresh code in this class.
        /// </summary>
        public void AddToDataTable(Equipment BindedEqu)
        {
            // "F1" gives one decimal digit in the project's number format, so 23.456 renders as
            // 23.5, with the separator chosen by that format.
            new ElementData(BindedEqu, 1, "Temperature 1", "Temperature Sensor", "", SomeEnum.Unit.DegreeCelcius, () => { return this.OdTemp1.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdTemp1.Value; }, true, "Temperature Measurement 1");
            new ElementData(BindedEqu, 2, "Temperature 2", "Temperature Sensor", "", SomeEnum.Unit.DegreeCelcius, () => { return this.OdTemp2.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdTemp2.Value; }, true, "Temperature Measurement  2");
            new ElementData(BindedEqu, 3, "Temperature 3", "Temperature Sensor", "", SomeEnum.Unit.DegreeCelcius, () => { return this.OdTemp3.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdTemp3.Value; }, true, "Temperature Measurement  3");
            new ElementData(BindedEqu, 4, "Temperature 4", "Temperature Sensor", "", SomeEnum.Unit.DegreeCelcius, () => { return this.OdTemp4.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdTemp4.Value; }, true, "Temperature Measurement  4");

            // The shunt data ids run from 71 to 78 for shunts 1 to 8.
            new ElementData(BindedEqu, 71, "Shunt 1", "Current Sensor", "", SomeEnum.Unit.Ampere, () => { return this.OdShunt1.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdShunt1.Value; }, true, "Shunt Measurement 1");
            new ElementData(BindedEqu, 72, "Shunt 2", "Current Sensor", "", SomeEnum.Unit.Ampere, () => { return this.OdShunt2.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdShunt2.Value; }, true, "Shunt Measurement 2");
            new ElementData(BindedEqu, 73, "Shunt 3", "Current Sensor", "", SomeEnum.Unit.Ampere, () => { return this.OdShunt3.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdShunt3.Value; }, true, "Shunt Measurement 3");
            new ElementData(BindedEqu, 74, "Shunt 4", "Current Sensor", "", SomeEnum.Unit.Ampere, () => { return this.OdShunt4.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdShunt4.Value; }, true, "Shunt Measurement 4");
            new ElementData(BindedEqu, 75, "Shunt 5", "Current Sensor", "", SomeEnum.Unit.Ampere, () => { return this.OdShunt5.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdShunt5.Value; }, true, "Shunt Measurement 5");
            new ElementData(BindedEqu, 76, "Shunt 6", "Current Sensor", "", SomeEnum.Unit.Ampere, () => { return this.OdShunt6.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdShunt6.Value; }, true, "Shunt Measurement 6");
            new ElementData(BindedEqu, 77, "Shunt 7", "Current Sensor", "", SomeEnum.Unit.Ampere, () => { return this.OdShunt7.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdShunt7.Value; }, true, "Shunt Measurement 7");
            new ElementData(BindedEqu, 78, "Shunt 8", "Current Sensor", "", SomeEnum.Unit.Ampere, () => { return this.OdShunt8.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdShunt8.Value; }, true, "Shunt Measurement 8");

            // The single voltage is given id 91.
            new ElementData(BindedEqu, 91, "Voltage 1", "Voltage Sensor", "", SomeEnum.Unit.Volt, () => { return this.OdVoltage1.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return this.OdVoltage1.Value; }, true, "Voltage Measurement 1");

            // The counters are uint: "F0" prints them with no decimals, and the numeric getter
            // casts them to float. Above 2^24 the cast rounds, for example 16777217 becomes
            // 16777216.
            new ElementData(BindedEqu, 131, "Pulse Counter 1", "Pulse Counter", "", SomeEnum.Unit.None, () => { return this.OdDigCounter1.Value.ToString("F0", CompasStaticVars.TheNumberFormat); }, () => { return (float)this.OdDigCounter1.Value; }, false, "Energy Consumption Counter 1");
            new ElementData(BindedEqu, 132, "Pulse Counter 2", "Pulse Counter", "", SomeEnum.Unit.None, () => { return this.OdDigCounter2.Value.ToString("F0", CompasStaticVars.TheNumberFormat); }, () => { return (float)this.OdDigCounter2.Value; }, false, "Energy Consumption Counter 2");
            new ElementData(BindedEqu, 133, "Pulse Counter 3", "Pulse Counter", "", SomeEnum.Unit.None, () => { return this.OdDigCounter3.Value.ToString("F0", CompasStaticVars.TheNumberFormat); }, () => { return (float)this.OdDigCounter3.Value; }, false, "Energy Consumption Counter 3");
            new ElementData(BindedEqu, 134, "Pulse Counter 4", "Pulse Counter", "", SomeEnum.Unit.None, () => { return this.OdDigCounter4.Value.ToString("F0", CompasStaticVars.TheNumberFormat); }, () => { return (float)this.OdDigCounter4.Value; }, false, "Energy Consumption Counter 4");

        }
        /// <summary>
        /// Adds four control elements, ids 101 to 104. Each one parses the user's text and writes
        /// it to the matching 0x2040 setpoint. Its read-back lambda shows the live 0x6402 count, so
        /// the shown value changes only once the node reports a new count.
        /// </summary>
        public void AddToControlTable(Equipment equ)
        {
            // The lambda returns CommandExecuted only after a successful parse and write. A failed
            // parse, and any exception, returns BadArgument.
            new ElementControl(equ, 101, "Set Pulse Counter 1", "Pulse Counters", "", (string value) =>
            {
                UInt32 argVal = 0;
                try
                {
                    // The bounds 0 and 0xFFFFFFFF cover the whole UInt32 range, so any text that
                    // parses as a UInt32 is accepted.
                    if (SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, 0xFFFFFFFF))
                    {
                        // Writes the setpoint entry, not OdDigCounter1, which is only read.
                        this.OdSetCounter1.WriteDirectly(argVal);
                        return SomeEnum.SetValueCode.CommandExecuted;
                    }
                    return SomeEnum.SetValueCode.BadArgument;
                }
                catch { }
                // Reached only when the parse or the write throws, because both non-throwing paths
                // return inside the try.
                return SomeEnum.SetValueCode.BadArgument;
            }, "Set Counter 1 Value", true, () => { return this.OdDigCounter1.Value.ToString(CompasStaticVars.TheCultureInfo); });

            // Same parse-and-write steps as counter 1, but writes OdSetCounter2 and reads back
            // OdDigCounter2.
            new ElementControl(equ, 102, "Set Pulse Counter 2", "Pulse Counters", "", (string value) =>
            {
                UInt32 argVal = 0;
                try
                {
                    if (SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, 0xFFFFFFFF))
                    {
                        this.OdSetCounter2.WriteDirectly(argVal);
                        return SomeEnum.SetValueCode.CommandExecuted;
                    }
                    return SomeEnum.SetValueCode.BadArgument;
                }
                catch { }
                return SomeEnum.SetValueCode.BadArgument;
            }, "Set Counter 2 Value", true, () => { return this.OdDigCounter2.Value.ToString(CompasStaticVars.TheCultureInfo); });

            // Same steps again for the third counter, using OdSetCounter3 and OdDigCounter3.
            new ElementControl(equ, 103, "Set Pulse Counter 3", "Pulse Counters", "", (string value) =>
            {
                UInt32 argVal = 0;
                try
                {
                    if (SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, 0xFFFFFFFF))
                    {
                        this.OdSetCounter3.WriteDirectly(argVal);
                        return SomeEnum.SetValueCode.CommandExecuted;
                    }
                    return SomeEnum.SetValueCode.BadArgument;
                }
                catch { }
                return SomeEnum.SetValueCode.BadArgument;
            }, "Set Counter 3 Value", true, () => { return this.OdDigCounter3.Value.ToString(CompasStaticVars.TheCultureInfo); });

            // Same steps for the fourth counter, using OdSetCounter4 and OdDigCounter4; when
            // adding more counters, the element ids, setpoint field and read-back field must all
            // be changed together.
            new ElementControl(equ, 104, "Set Pulse Counter 4", "Pulse Counters", "", (string value) =>
            {
                UInt32 argVal = 0;
                try
                {
                    if (SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, 0xFFFFFFFF))
                    {
                        this.OdSetCounter4.WriteDirectly(argVal);
                        return SomeEnum.SetValueCode.CommandExecuted;
                    }
                    return SomeEnum.SetValueCode.BadArgument;
                }
                catch { }
                return SomeEnum.SetValueCode.BadArgument;
            }, "Set Counter 4 Value", true, () => { return this.OdDigCounter4.Value.ToString(CompasStaticVars.TheCultureInfo); });

        }


    }
}
