/*
 * Models an extension node with 12 digital inputs, 10 output relays, one temperature, two voltages
 * and two 4-20 mA currents. The constructor creates the object-dictionary entries and one boolean
 * entry for each input bit. RefreshSlow packs the relays' evaluated expressions into a bitmask and
 * passes it with the output entry to CheckAndUpdateIfNecessary. AutoCreateEquipmentTables
 * publishes the measurements, relay configuration and inputs to an equipment under fixed numeric
 * ids.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.LinkableObject;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using DigitalInput = ZalmeMex.LinkableObject.DigitalInput;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
    public class NodeExtensionAdio8 : CanOpenNode
    {
        public OdEntUInt OdGpi;
        public OdEntUInt OdGpo;

        public OdEntFloat OdTemp1;

        public OdEntUInt OdVoltage_5V1;

        public OdEntUInt OdVoltage_5V2;
        public OdEntFloat OdCurrent420Ma1;
        public OdEntFloat OdCurrent420Ma2;

        /// <summary>
        /// Relay n (1 to 10) is stored at OutputRelays[n-1] and drives bit n-1 of the mask that
        /// RefreshSlow builds.
        /// </summary>
        public OutputRelay[] OutputRelays = new OutputRelay[10];

        /// <summary>
        /// Keyed by input number 1 to 12. The constructor fills it and AutoCreateEquipmentTables
        /// reads it, so both loops must cover the same range or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        readonly Dictionary<uint, EntBoolDelegate> _digitalInputsEntries = new Dictionary<uint, EntBoolDelegate>();

        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.IsMatchingSoftwareOfProduct(PellaNors.Adio8);
        }

        public NodeExtensionAdio8(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            NodeFullyCreated = true;

            OdGpi = new OdEntUInt(this, "DI", 0x6001, 1, 2, 5000, SomeDelegates.OdUIntDelegateNothing);
            // Each input reads one bit of OdGpi. For i=3 the mask is 1<<2=4, so DI3 is true when
            // bit 2 is set. maski is declared inside the loop, so each lambda captures its own
            // mask. OdGpi.Value is read each time the delegate runs, not when the delegate is
            // built.
            for (uint i = 1; i <= 12; i++)
            {
                var maski = (uint)(1 << ((int)(i - 1)));
                var entBoolDelegate = new EntBoolDelegate(
                    this,
                    "DI" + i,
                    () => SomeFunctions.ByteToBool(OdGpi.Value & maski),
                    null
                    );
                _digitalInputsEntries.Add(i, entBoolDelegate);
            }
            OdGpo = new OdEntUInt(this, "DO", 0x6201, 1, 2, 10000, SomeDelegates.OdUIntDelegateNothing);

            OdTemp1 = new OdEntFloat(this, "T1", 0x6400, 1, 1, 5000, SomeDelegates.FloatFromSint8DivBy1);

            OdVoltage_5V1 = new OdEntUInt(this, "V1", 0x6401, 1, 2, 5000, SomeDelegates.OdUIntDelegateNothing);
            OdVoltage_5V2 = new OdEntUInt(this, "V2", 0x6401, 2, 2, 5000, SomeDelegates.OdUIntDelegateNothing);
            OdCurrent420Ma1 = new OdEntFloat(this, "C1", 0x6401, 3, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
            OdCurrent420Ma2 = new OdEntFloat(this, "C2", 0x6401, 4, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);

            // Relays are numbered from 1, while the array is indexed from 0.
            for (uint i = 0; i < 10; i++)
            {
                OutputRelays[i] = new OutputRelay(i + 1);
            }
        }

        public override void RefreshSlow()
        {
            try
            {
                UInt32 outputAct = 0;
                UInt32 outputDefEnerg = 0;

                // Relay i+1 sets bit i. For example, if only relays 1 and 3 evaluate true,
                // outputAct is 1+4=5.
                uint comparator = 1;
                for (int i = 0; i < 10; i++)
                {
                    if (EquipmentSimpleLink.GetBoolFromEval(ref OutputRelays[i].ExpressionEnabled)) outputAct += comparator;
                    if (OutputRelays[i].EnergizedByDefault) outputDefEnerg += comparator;
                    comparator <<= 1;
                }

                CheckAndUpdateIfNecessary(outputAct, OdGpo);
            }
            catch (Exception)
            {
            }
        }

        public override void AutoCreateEquipmentTables(Equipment equipment)
        {
            // Tables are built in order: description, data, configuration, then digital inputs.
            AddMitraStandardDescriptionTable(equipment);

            #region Add To Table Data

            AddToDataTable(equipment);

            #endregion

            #region Add To Table Config

            AddToConfigTable(equipment);

            #endregion

            #region Add To Table DigitalInput

            var elements = new LinkableElements();
            for (uint i = 1; i <= 12; i++)
            {
                var input = new DigitalInput(i,_digitalInputsEntries[i]);
                // Input i gets the ids 71+i-1 and 71+(i-1)*2. For example, input 3 gets 73 and 75.
                input.AddTableEntriesTo(elements,71+i-1, (uint)71 + ((i - 1) * 2), "Digital Inputs");
            }
            elements.LinkWithEquipment(equipment);

            #endregion

        }

        public void AddToDataTable(Equipment bindedEqu)
        {
            // Each element gets two getters that read the current entry value on every call:
            // formatted text ("F1" for the float values, "F0" for the millivolt values) and the
            // value as a float. The ids are 1 for temperature, 101 and 102 for voltages, and 111
            // and 112 for currents.
            new ElementData(bindedEqu, 1, "Temperature 1", "Temperature Sensor", "", SomeEnum.Unit.DegreeCelcius, () => OdTemp1.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => OdTemp1.Value, true, "Temperature Measurement 1");

            new ElementData(bindedEqu, 101, "Voltage 5V 1", "Voltage Sensor", "", SomeEnum.Unit.mVolt, () => OdVoltage_5V1.Value.ToString("F0", CompasStaticVars.TheNumberFormat), () => (float)OdVoltage_5V1.Value, true, "Voltage Measurement 5V 1");
            new ElementData(bindedEqu, 102, "Voltage 5V 2", "Voltage Sensor", "", SomeEnum.Unit.mVolt, () => OdVoltage_5V2.Value.ToString("F0", CompasStaticVars.TheNumberFormat), () => (float)OdVoltage_5V2.Value, true, "Voltage Measurement 5V 2");

            new ElementData(bindedEqu, 111, "Current 4-20mA 1", "Current 4-20mA Sensor", "", SomeEnum.Unit.mAmpere, () => OdCurrent420Ma1.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => OdCurrent420Ma1.Value, true, "Current 4-20mA Sensor 1");
            new ElementData(bindedEqu, 112, "Current 4-20mA 2", "Current 4-20mA Sensor", "", SomeEnum.Unit.mAmpere, () => OdCurrent420Ma2.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => OdCurrent420Ma2.Value, true, "Current 4-20mA Sensor 2");
        }

        public void AddToConfigTable(Equipment bindedEqu)
        {
            for (uint i = 0; i < 10; i++)
            {
                // Relay entries start at id 121 and step by 2, so relay 1 uses 121 and relay 10
                // uses 139.
                OutputRelays[i].AddTableEntriesTo(bindedEqu, 121 + i * 2, "Digital Outputs");
            }

        }
    }
}
