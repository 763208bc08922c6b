/*
 * Represents one extension-module node on the CANopen bus and publishes its readings to an
 * equipment. The constructor creates the object-dictionary entries up front: one packed
 * digital-input word, eight temperatures, six pulse counters and six counter-set entries, plus 24
 * boolean views that each test one bit of the packed word. AutoCreateEquipmentTables, called with
 * an equipment afterwards, wraps those entries in data, control and linkable digital-input
 * elements; the wrappers read the entries through lambdas, so they show each entry's value at the
 * moment they are called.
 */
namespace ZalmeMex.CanOpen.Nodes
{
  using System.Collections.Generic;
  using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
  using System;
  using Elements;
  using ZalmeMex.Equipments;
  using System.CodeDom;
  using Entry;
  using ZalmeMex.LinkableObject;
  using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;
  //////////////////////////////////////////////////////////////////////////////////
  //24 points OD objects description
  //////////////////////////////////////////////////////////////////////////////////
  //digital inputs available as boolean words and as asynchronous pulse counters

  public class NodeExtensionAdio7 : CanOpenNode
  {
    /// <summary>
    /// Packed input word from 0x6001; bits 0 to 23 are exposed one by one through the 24 entries in
    /// _digitalInputsEntries.
    /// </summary>
    public OdEntUInt OdGpi;
    /// <summary>
    /// Eight temperature entries, all on 0x6400, converted with FloatFromSint8DivBy1 and shown with
    /// one decimal in AddToDataTable.
    /// </summary>
    public OdEntFloat OdTemp1;
    public OdEntFloat OdTemp2;
    public OdEntFloat OdTemp3;
    public OdEntFloat OdTemp4;
    public OdEntFloat OdTemp5;
    public OdEntFloat OdTemp6;
    public OdEntFloat OdTemp7;
    public OdEntFloat OdTemp8;
    /// <summary>
    /// Pulse counters on 0x6402; AddToDataTable and the control getters both display these.
    /// </summary>
    public OdEntUInt OdDigCounter1;
    public OdEntUInt OdDigCounter2;
    public OdEntUInt OdDigCounter3;
    public OdEntUInt OdDigCounter4;
    public OdEntUInt OdDigCounter5;
    public OdEntUInt OdDigCounter6;
    /// <summary>
    /// Counter-set entries on 0x2040; in this class they are only written, by the control with the
    /// same number in AddToControlTable, and never read.
    /// </summary>
    public OdEntUInt OdSetCounter1;
    public OdEntUInt OdSetCounter2;
    public OdEntUInt OdSetCounter3;
    public OdEntUInt OdSetCounter4;
    public OdEntUInt OdSetCounter5;
    public OdEntUInt OdSetCounter6;
    /// <summary>
    /// Maps input numbers 1 to 24 to their boolean entries; filled in the constructor and read in
    /// AutoCreateEquipmentTables, which indexes every key from 1 to 24.
    /// </summary>
    private readonly Dictionary<uint, EntBoolDelegate> _digitalInputsEntries;

    /// <summary>
    /// Lets the caller decide whether a generic node should be handled as this type, by matching
    /// the node's software against the Adio7 product model.
    /// </summary>
    public static bool NodeIsOfMyType(CanOpenNode anode)
    {
      return anode.IsMatchingSoftwareOfProduct(global::ZalmeMex.Models.PellaNors.Adio7);
    }
    public NodeExtensionAdio7(Monitoring.CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, Inventory.DeviceInfoCanOpenNode dic):base (compasMonitoringGlobals, localCANOpen, dic)
    {
      // Created before the loop below fills it, so it is never null when AutoCreateEquipmentTables
      // runs.
      _digitalInputsEntries = new Dictionary<uint, EntBoolDelegate>();
      MyCanOpenNodeType = CanOpenNodeType.Extensions;
      NodeFullyCreated = true;

      OdGpi = new OdEntUInt(this, "DI", 0x6001, 1, 3, 5000, SomeDelegates.OdUIntDelegateNothing);
      for (uint i = 1; i <= 24; i++)
      {
        // Bit for input i: i = 1 gives 0x1, i = 9 gives 0x100, i = 24 gives 0x800000; the shift
        // stays inside a positive int because i never exceeds 24.
        uint mask = ((uint)(1 << ((int)i - 1)));
        // mask is declared inside the loop, so each lambda captures its own bit; OdGpi.Value is
        // read at call time, and the masked word is nonzero only when that input's bit is set.
        EntBoolDelegate b = new EntBoolDelegate(this, "DI" + i, () => SomeFunctions.ByteToBool(OdGpi.Value & mask), null);
        _digitalInputsEntries.Add(i, b);
      }

      // The eight temperatures differ only in the number after 0x6400 (1 to 8) and in their name.
      OdTemp1 = new OdEntFloat(this, "T1", 0x6400, 1, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);
      OdTemp2 = new OdEntFloat(this, "T2", 0x6400, 2, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);
      OdTemp3 = new OdEntFloat(this, "T3", 0x6400, 3, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);
      OdTemp4 = new OdEntFloat(this, "T4", 0x6400, 4, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);
      OdTemp5 = new OdEntFloat(this, "T5", 0x6400, 5, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);
      OdTemp6 = new OdEntFloat(this, "T6", 0x6400, 6, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);
      OdTemp7 = new OdEntFloat(this, "T7", 0x6400, 7, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);
      OdTemp8 = new OdEntFloat(this, "T8", 0x6400, 8, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);

      // Counter n uses 0x6402 with n as the following argument, and pairs with set entry n on
      // 0x2040 below and with control 100 + n.
      OdDigCounter1 = new OdEntUInt(this, "DIC1", 0x6402, 1, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
      OdDigCounter2 = new OdEntUInt(this, "DIC2", 0x6402, 2, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
      OdDigCounter3 = new OdEntUInt(this, "DIC3", 0x6402, 3, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
      OdDigCounter4 = new OdEntUInt(this, "DIC4", 0x6402, 4, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
      OdDigCounter5 = new OdEntUInt(this, "DIC5", 0x6402, 5, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
      OdDigCounter6 = new OdEntUInt(this, "DIC6", 0x6402, 6, 4, 10000, SomeDelegates.OdUIntDelegateNothing);

      OdSetCounter1 = new OdEntUInt(this, "DIC1Set", 0x2040, 1, 4, 0, SomeDelegates.OdUIntDelegateNothing);
      OdSetCounter2 = new OdEntUInt(this, "DIC2Set", 0x2040, 2, 4, 0, SomeDelegates.OdUIntDelegateNothing);
      OdSetCounter3 = new OdEntUInt(this, "DIC3Set", 0x2040, 3, 4, 0, SomeDelegates.OdUIntDelegateNothing);
      OdSetCounter4 = new OdEntUInt(this, "DIC4Set", 0x2040, 4, 4, 0, SomeDelegates.OdUIntDelegateNothing);
      OdSetCounter5 = new OdEntUInt(this, "DIC5Set", 0x2040, 5, 4, 0, SomeDelegates.OdUIntDelegateNothing);
      OdSetCounter6 = new OdEntUInt(this, "DIC6Set", 0x2040, 6, 4, 0, SomeDelegates.OdUIntDelegateNothing);

    }

    /// <summary>
    /// Builds the equipment's tables in a fixed order: standard description, data, config (empty
    /// here), control, then the 24 digital inputs, which are collected in linkableElements and
    /// linked in one call at the end.
    /// </summary>
    public override void AutoCreateEquipmentTables(Equipment equipment)
    {
      AddMitraStandardDescriptionTable(equipment);
      AddToDataTable(equipment);
      AddToConfigTable(equipment);
      AddToControlTable(equipment);

      LinkableElements linkableElements = new LinkableElements();

      for (uint i = 1; i <= 24; i++)
      {
        // The lookup throws if a key from 1 to 24 were missing, so these loop bounds must match
        // the constructor's loop.
        DigitalInput input = new DigitalInput(i, this._digitalInputsEntries[i]);
        // Both numbers follow from i: i = 1 gives 71 and 71, i = 3 gives 73 and 75, i = 24 gives
        // 94 and 117.
        input.AddTableEntriesTo(linkableElements, 71 + i - 1, 71 + (i - 1) * 2, "Digital Inputs");
      }

      linkableElements.LinkWithEquipment(equipment);
    }

    public void AddToDataTable(Equipment bindedEqu)
    {
      // Each element gets an id (1 to 8 here), a name, a group, a unit, a text getter with one
      // decimal in the program's number format, and a float getter; both getters read the entry
      // when called.
      var e000 = new ElementData(bindedEqu, 1, "Temperature 1", "Temperature Sensor", "", Elements.SomeEnum.Unit.DegreeCelcius, () => OdTemp1.Value.ToString("F1", Monitoring.CompasStaticVars.TheNumberFormat), () => OdTemp1.Value, true, "Temperature Measurement 1");
      var e011 = new ElementData(bindedEqu, 2, "Temperature 2", "Temperature Sensor", "", Elements.SomeEnum.Unit.DegreeCelcius, () => OdTemp2.Value.ToString("F1", Monitoring.CompasStaticVars.TheNumberFormat), () => OdTemp2.Value, true, "Temperature Measurement  2");
      var e022 = new ElementData(bindedEqu, 3, "Temperature 3", "Temperature Sensor", "", Elements.SomeEnum.Unit.DegreeCelcius, () => OdTemp3.Value.ToString("F1", Monitoring.CompasStaticVars.TheNumberFormat), () => OdTemp3.Value, true, "Temperature Measurement  3");
      var e033 = new ElementData(bindedEqu, 4, "Temperature 4", "Temperature Sensor", "", Elements.SomeEnum.Unit.DegreeCelcius, () => OdTemp4.Value.ToString("F1", Monitoring.CompasStaticVars.TheNumberFormat), () => OdTemp4.Value, true, "Temperature Measurement  4");
      var e044 = new ElementData(bindedEqu, 5, "Temperature 5", "Temperature Sensor", "", Elements.SomeEnum.Unit.DegreeCelcius, () => OdTemp5.Value.ToString("F1", Monitoring.CompasStaticVars.TheNumberFormat), () => OdTemp5.Value, true, "Temperature Measurement 5");
      var e055 = new ElementData(bindedEqu, 6, "Temperature 6", "Temperature Sensor", "", Elements.SomeEnum.Unit.DegreeCelcius, () => OdTemp6.Value.ToString("F1", Monitoring.CompasStaticVars.TheNumberFormat), () => OdTemp6.Value, true, "Temperature Measurement  6");
      var e066 = new ElementData(bindedEqu, 7, "Temperature 7", "Temperature Sensor", "", Elements.SomeEnum.Unit.DegreeCelcius, () => OdTemp7.Value.ToString("F1", Monitoring.CompasStaticVars.TheNumberFormat), () => OdTemp7.Value, true, "Temperature Measurement  7");
      var e077 = new ElementData(bindedEqu, 8, "Temperature 8", "Temperature Sensor", "", Elements.SomeEnum.Unit.DegreeCelcius, () => OdTemp8.Value.ToString("F1", Monitoring.CompasStaticVars.TheNumberFormat), () => OdTemp8.Value, true, "Temperature Measurement  8");

      // Counters take ids 131 to 136 and are shown with no decimals; the float getter casts the
      // uint, so counts above 16,777,216 can round there while the text stays exact.
      var e127 = new ElementData(bindedEqu, 131, "Pulse Counter 1", "Pulse Counter", "", Elements.SomeEnum.Unit.None, () => OdDigCounter1.Value.ToString("F0", Monitoring.CompasStaticVars.TheNumberFormat), () => (float)OdDigCounter1.Value, true, "Energy Consumption Counter 1");
      var e128 = new ElementData(bindedEqu, 132, "Pulse Counter 2", "Pulse Counter", "", Elements.SomeEnum.Unit.None, () => OdDigCounter2.Value.ToString("F0", Monitoring.CompasStaticVars.TheNumberFormat), () => (float)OdDigCounter2.Value, true, "Energy Consumption Counter 2");
      var e129 = new ElementData(bindedEqu, 133, "Pulse Counter 3", "Pulse Counter", "", Elements.SomeEnum.Unit.None, () => OdDigCounter3.Value.ToString("F0", Monitoring.CompasStaticVars.TheNumberFormat), () => (float)OdDigCounter3.Value, true, "Energy Consumption Counter 3");
      var e134 = new ElementData(bindedEqu, 134, "Pulse Counter 4", "Pulse Counter", "", Elements.SomeEnum.Unit.None, () => OdDigCounter4.Value.ToString("F0", Monitoring.CompasStaticVars.TheNumberFormat), () => (float)OdDigCounter4.Value, true, "Energy Consumption Counter 4");
      var e135 = new ElementData(bindedEqu, 135, "Pulse Counter 5", "Pulse Counter", "", Elements.SomeEnum.Unit.None, () => OdDigCounter5.Value.ToString("F0", Monitoring.CompasStaticVars.TheNumberFormat), () => (float)OdDigCounter5.Value, true, "Energy Consumption Counter 5");
      var e136 = new ElementData(bindedEqu, 136, "Pulse Counter 6", "Pulse Counter", "", Elements.SomeEnum.Unit.None, () => OdDigCounter6.Value.ToString("F0", Monitoring.CompasStaticVars.TheNumberFormat), () => (float)OdDigCounter6.Value, true, "Energy Consumption Counter 6");
    }

    /// <summary>
    /// Adds no elements; AutoCreateEquipmentTables still calls it in sequence.
    /// </summary>
    public void AddToConfigTable(Equipment equ)
    {

    }

    /// <summary>
    /// Adds controls 101 to 106, one per counter. Each setter parses the text with
    /// TryParseAndWriteUInt over the full uint range, writes the result straight to set entry n and
    /// returns CommandExecuted; a failed parse, or any exception from parsing or writing, returns
    /// BadArgument. Each getter shows the counter from 0x6402, not the set entry.
    /// </summary>
    public void AddToControlTable(Equipment equ)
    {
      // Both branches inside try return, so the final return is reached only after an exception.
      // Example: if TryParseAndWriteUInt accepts "1500", argVal becomes 1500 and that is written
      // to OdSetCounter1.
      var c101 = new ElementControl(equ, 101, "Set Pulse Counter 1", "Pulse Counters", "", value => { try { uint argVal = 0; if (Elements.SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, UInt32.MaxValue)) { OdSetCounter1.WriteDirectly(argVal); return Elements.SomeEnum.SetValueCode.CommandExecuted; } else { return Elements.SomeEnum.SetValueCode.BadArgument; } } catch { } return Elements.SomeEnum.SetValueCode.BadArgument; }, "Set Counter 1 Value", true, () => OdDigCounter1.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo));
      var c102 = new ElementControl(equ, 102, "Set Pulse Counter 2", "Pulse Counters", "", value => { try { uint argVal = 0; if (Elements.SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, UInt32.MaxValue)) { OdSetCounter2.WriteDirectly(argVal); return Elements.SomeEnum.SetValueCode.CommandExecuted; } else { return Elements.SomeEnum.SetValueCode.BadArgument; } } catch { } return Elements.SomeEnum.SetValueCode.BadArgument; }, "Set Counter 2 Value", true, () => OdDigCounter2.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo));
      var c103 = new ElementControl(equ, 103, "Set Pulse Counter 3", "Pulse Counters", "", value => { try { uint argVal = 0; if (Elements.SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, UInt32.MaxValue)) { OdSetCounter3.WriteDirectly(argVal); return Elements.SomeEnum.SetValueCode.CommandExecuted; } else { return Elements.SomeEnum.SetValueCode.BadArgument; } } catch { } return Elements.SomeEnum.SetValueCode.BadArgument; }, "Set Counter 3 Value", true, () => OdDigCounter3.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo));
      var c104 = new ElementControl(equ, 104, "Set Pulse Counter 4", "Pulse Counters", "", value => { try { uint argVal = 0; if (Elements.SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, UInt32.MaxValue)) { OdSetCounter4.WriteDirectly(argVal); return Elements.SomeEnum.SetValueCode.CommandExecuted; } else { return Elements.SomeEnum.SetValueCode.BadArgument; } } catch { } return Elements.SomeEnum.SetValueCode.BadArgument; }, "Set Counter 4 Value", true, () => OdDigCounter4.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo));
      var c105 = new ElementControl(equ, 105, "Set Pulse Counter 5", "Pulse Counters", "", value => { try { uint argVal = 0; if (Elements.SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, UInt32.MaxValue)) { OdSetCounter5.WriteDirectly(argVal); return Elements.SomeEnum.SetValueCode.CommandExecuted; } else { return Elements.SomeEnum.SetValueCode.BadArgument; } } catch { } return Elements.SomeEnum.SetValueCode.BadArgument; }, "Set Counter 5 Value", true, () => OdDigCounter5.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo));
      var c106 = new ElementControl(equ, 106, "Set Pulse Counter 6", "Pulse Counters", "", value => { try { uint argVal = 0; if (Elements.SomeFunctions.TryParseAndWriteUInt(value, ref argVal, 0, UInt32.MaxValue)) { OdSetCounter6.WriteDirectly(argVal); return Elements.SomeEnum.SetValueCode.CommandExecuted; } else { return Elements.SomeEnum.SetValueCode.BadArgument; } } catch { } return Elements.SomeEnum.SetValueCode.BadArgument; }, "Set Counter 6 Value", true, () => OdDigCounter6.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo));
    }
  }
}
